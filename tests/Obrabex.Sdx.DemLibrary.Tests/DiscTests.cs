using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Burn;
using Obrabex.Sdx.DemLibrary.Packagers;
using Obrabex.Sdx.DemLibrary.Tasks;
using Xunit;

namespace Obrabex.Sdx.DemLibrary.Tests
{
    public class DiscTests
    {
        [Fact]
        public void Send_EncryptedDisc_WritesTheEncryptedImageAndErasesAUsedDiscFirst()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Encrypted disc");
                var project = environment.Project("minutes of the meeting");
                Directory.CreateDirectory(environment.Folder + "share");
                File.WriteAllText(environment.Folder + "share/budget.txt", "budget on the network");
                project.AddFile(environment.Folder + "share/budget.txt", "budget.txt");

                Assert.Equal(DialogResult.OK, User.Run(() => DemWizard.Send(project, DEMApplication.FileTransfer)));

                byte[] image = File.ReadAllBytes(environment.Folder + "disc0/Obrabex.switch");
                string text = Encoding.ASCII.GetString(image);
                Assert.StartsWith("SDXH", text);
                Assert.Contains("Quarterly report", text.Substring(0, 2048));
                Assert.Equal(0, (image.Length - 2048) % 2048);
                Assert.DoesNotContain("CD001", text);
                Assert.DoesNotContain("minutes of the meeting", text);
                Assert.DoesNotContain("budget on the network", text);
                Assert.Contains("Disc verified successfully.", User.Seen);

                // The disc now holds a package, so the next one erases it first.
                File.WriteAllText(environment.Folder + "disc0/old.txt", "old");
                Assert.Equal(DialogResult.OK, User.Run(() => DemWizard.Send(environment.Project("second"), DEMApplication.FileTransfer)));
                Assert.False(File.Exists(environment.Folder + "disc0/old.txt"));
                Assert.True(File.Exists(environment.Folder + "disc0/Obrabex.switch"));

                // A used write-once disc in the first drive: the erasable disc in the second drive
                // is the one erased and written, and the first is left as it is.
                environment.Settings.Recorders[0].DiscType = DiscType.CD_R;
                environment.Settings.Recorders.Add(Recorder(environment, 1, DiscType.DVD_RW, true));
                Assert.Equal(DialogResult.OK, User.Run(() => DemWizard.Send(environment.Project("third"), DEMApplication.FileTransfer)));
                Assert.Contains("Disc verified successfully.", User.Seen);
                Assert.False(File.Exists(environment.Folder + "disc1/old.txt"));
                Assert.True(File.Exists(environment.Folder + "disc0/Obrabex.switch"));

                // The write-once disc cannot be erased: the erase fails.
                var erase = new EraseDiscTask { DeviceId = 0 };
                var flow = new WorkFlow();
                flow.Elements.Add(erase);
                User.Run(() => new WizardForm(flow).ShowDialog());
                Assert.NotNull(erase.Error);
            }
        }

        [Fact]
        public void DiscSearcher_PrefersABlankDiscThenAnErasableOneAndSaysWhenThereIsNone()
        {
            using (var environment = new TestEnvironment())
            {
                var recorders = environment.Settings.Recorders;
                recorders.Clear();
                recorders.Add(Recorder(environment, 0, DiscType.CD_R, true));
                recorders.Add(Recorder(environment, 1, DiscType.DVD_RW, true));
                recorders.Add(Recorder(environment, 2, DiscType.DVD_R, false));

                var found = Search();
                Assert.Equal(2, found.Disc.DeviceId);
                Assert.False(found.Erase);

                recorders.RemoveAt(2);
                found = Search();
                Assert.Equal(1, found.Disc.DeviceId);
                Assert.True(found.Erase);

                recorders.RemoveAt(1);
                Assert.Null(Search().Disc);
                Assert.Contains("The disc in Drive 0 cannot be written", User.Seen);

                // A drive without a disc, and a blank disc too small for the package.
                recorders[0] = Recorder(environment, 3, DiscType.None, false);
                recorders.Add(Recorder(environment, 4, DiscType.DVD_RW, false));
                recorders[1].Size = 10;
                Assert.Null(Search().Disc);
                Assert.Contains("No disc found", User.Seen);

                // A search cancelled while it asks the drives ends with no result.
                Assert.Equal(1, User.Run(() =>
                {
                    int changes = 0;
                    var form = new Form();
                    var searcher = new DiscSearcher();
                    form.Controls.Add(searcher);
                    searcher.DiscChanged += (o, e) => changes++;
                    var closing = new Timer { Interval = 1000 };
                    closing.Tick += (o, e) => form.Close();
                    form.Shown += (o, e) =>
                    {
                        lock (typeof(DiscSearcher).GetField("_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(searcher))
                        {
                            searcher.Search(100);
                            searcher.Cancel();
                        }
                        closing.Start();
                    };
                    form.ShowDialog();
                    closing.Dispose();
                    return changes;
                }));
            }
        }

        private static Recorder Recorder(TestEnvironment environment, int id, DiscType type, bool used)
        {
            string folder = environment.Folder + "disc" + id;
            Directory.CreateDirectory(folder);
            if (used)
                File.WriteAllText(folder + "/old.txt", "old");
            return new Recorder { Id = id, DisplayName = "Drive " + id, DiscType = type, Folder = folder, Size = 1000000 };
        }

        /// <summary>
        /// What a search for a disc with room for 100 bytes ends with; the texts it shows go to Seen.
        /// </summary>
        private static DiscChangedEventArgs Search()
        {
            return User.Run(() =>
            {
                DiscChangedEventArgs found = null;
                int changes = 0;
                var form = new Form();
                var searcher = new DiscSearcher();
                form.Controls.Add(searcher);
                searcher.DiscChanged += (o, e) =>
                {
                    if (++changes == 2)
                    {
                        found = e;
                        User.Seen.AddRange(User.All(searcher).Select(c => c.Text));
                        form.Close();
                    }
                };
                form.Shown += (o, e) => searcher.Search(100);
                form.ShowDialog();
                return found;
            });
        }

        [Fact]
        public void LockedFileChoices_ReachTheDiscImage()
        {
            using (var environment = new TestEnvironment())
            {
                var task = CreateImage(environment, "&Ignore");
                Assert.Null(task.Error);
                Assert.True(File.Exists(task.Project.ContainerSettings.FileName));
                task.Packager.Dispose();

                task = CreateImage(environment, "&Abort");
                Assert.IsType<OperationCanceledException>(task.Error);
                task.Packager.Dispose();

                // Disposed before it made its own folder, the packager leaves the folder it was given.
                new UDFPackager(task.Project, environment.Folder, null).Dispose();
                Assert.True(Directory.Exists(environment.Folder));
            }
        }

        /// <summary>
        /// Builds the disc image of a project whose second file cannot be read.
        /// </summary>
        private static CreateDiscImageTask CreateImage(TestEnvironment environment, string choice)
        {
            var project = environment.Project("kept", "locked");
            var tray = TrayServiceFactory.CreateService();
            var resolver = new ActiveDemResolver(tray.DEMPolicy, tray.ClassificationPolicy, project);
            resolver.Resolve();
            project.DemMechanism = tray.DEMPolicy.Mechanisms.Last();
            File.Delete(environment.Folder + "files/b.txt");
            var task = new CreateDiscImageTask { Project = project, DemResolver = resolver };
            var flow = new WorkFlow();
            flow.Elements.Add(task);
            User.Run(() => new WizardForm(flow).ShowDialog(), choice);
            return task;
        }
    }
}
