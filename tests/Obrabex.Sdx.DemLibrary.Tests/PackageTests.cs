/*
 * Tests that the create-package task writes a package file that starts with a magic and the media
 * id, keeps each file's contents and name out of plain sight, and records the package's length and
 * SHA-1 hash on the project. They also test how the user's choice on an unreadable file reaches
 * the packager, and how the save command copies the package file. Each test resolves a project
 * first, because the task is given the resolver that holds the container copy. Then it drives the
 * wizard through User, which presses the named buttons and otherwise Next or Finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Tasks;
using Obrabex.Sdx.DemLibrary.WorkFlows;
using Obrabex.Sdx.Project;
using Xunit;

namespace Obrabex.Sdx.DemLibrary.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Builds the package of a resolved project for e-mail, as a wizard runs the task.
        /// </summary>
        private static CreateSdxContainerTask CreatePackage(TestEnvironment environment, SDXProject project, ActiveDemResolver resolver, params string[] presses)
        {
            // A fresh tray service is created here, so the mechanism comes from the stub settings
            // as they stand at this call.
            var tray = TrayServiceFactory.CreateService();
            project.DemMechanism = tray.DEMPolicy.Mechanisms[0];
            // The package goes in the test's own folder, so disposing the environment deletes it.
            project.ContainerSettings.FileName = environment.Folder + "package.switch";
            var task = new CreateSdxContainerTask { Project = project, DemResolver = resolver };
            var flow = new WorkFlow();
            flow.Elements.Add(task);
            // ShowDialog blocks until the wizard closes, so the task has finished or failed by the
            // time it is returned and its Error is read.
            User.Run(() => new WizardForm(flow).ShowDialog(), presses);
            return task;
        }

        /// <summary>
        /// Resolves with the resolver's own default application and mail client setting, unlike
        /// ResolverTests, which sets both.
        /// </summary>
        private static ActiveDemResolver Resolved(SDXProject project)
        {
            var tray = TrayServiceFactory.CreateService();
            var resolver = new ActiveDemResolver(tray.DEMPolicy, tray.ClassificationPolicy, project);
            resolver.Resolve();
            return resolver;
        }

        /// <summary>
        /// The blocks of a package after its magic and media id: the header, then one a file.
        /// </summary>
        private static int Blocks(byte[] package)
        {
            int count = 0;
            // Block lengths are read as 8-byte prefixes, starting at offset 20, which is 4 magic
            // bytes plus 16 guid bytes. For example, a block at 20 with a length of 100 puts the
            // next block at 20 + 8 + 100 = 128.
            for (long at = 20; at < package.Length; at += 8 + BitConverter.ToInt64(package, (int)at))
                count++;
            return count;
        }

        [Fact]
        public void CreateSdxContainerTask_WritesEveryFileEncryptedWithHashesAndMediaId()
        {
            using (var environment = new TestEnvironment())
            {
                var project = environment.Project("first file text", "second file text");

                var task = CreatePackage(environment, project, Resolved(project));

                Assert.Null(task.Error);
                byte[] package = File.ReadAllBytes(project.ContainerSettings.FileName);
                // ASCII decoding turns the bytes into a string that can be searched for the magic
                // and for any plain text that leaked into the package.
                string text = Encoding.ASCII.GetString(package);
                Assert.StartsWith("SDXC", text);
                // Bytes 4 to 19 are read back as the media guid.
                Assert.Equal(project.MediaInfo.Id.MediaGuid, new Guid(package.Skip(4).Take(16).ToArray()));
                // Guards against both sides being Guid.Empty, which would make the previous check
                // pass trivially.
                Assert.NotEqual(Guid.Empty, project.MediaInfo.Id.MediaGuid);
                // One header block plus one block for each of the two files.
                Assert.Equal(1 + 2, Blocks(package));
                Assert.DoesNotContain("file text", text);
                Assert.DoesNotContain("a.txt", text);
                Assert.True(project.ContainerSettings.Complete);
                // The recorded length must match the size of the written file.
                Assert.Equal(package.Length, project.ContainerSettings.Length);
                var hash = project.MediaInfo.Contents.HashInfo.Single();
                Assert.Equal(DEMHashAlgorithms.SHA1, hash.Algorithm);
                // Single requires exactly one hash, and its value must be the SHA-1 of the whole
                // package file.
                Assert.Equal(SHA1.Create().ComputeHash(package), hash.Value);
            }
        }

        [Fact]
        public void PackageErrorChoices_ReachThePackager()
        {
            using (var environment = new TestEnvironment())
            {
                // Skip All: one question for both unreadable files, which leave the package.
                var project = environment.Project("kept", "gone", "gone too");
                var resolver = Resolved(project);
                // The files are deleted after resolving, so the project still lists them and the
                // packager is the one that finds them unreadable.
                File.Delete(environment.Folder + "files/b.txt");
                File.Delete(environment.Folder + "files/c.txt");

                // The texts include the ampersand mnemonic because Act matches button text
                // exactly.
                var task = CreatePackage(environment, project, resolver, "&Skip All");

                Assert.Null(task.Error);
                Assert.Equal(1 + 1, Blocks(File.ReadAllBytes(project.ContainerSettings.FileName)));
                // The skipped files must also be dropped from the resolver's container copy, not
                // only from the package.
                Assert.Equal(new[] { "a.txt" }, resolver.ContainerCopy.Container.Files.Select(f => f.Name));

                // Abort: the task fails and no package is left.
                project = environment.Project("kept", "gone");
                resolver = Resolved(project);
                File.Delete(environment.Folder + "files/b.txt");

                task = CreatePackage(environment, project, resolver, "&Abort");

                // Choosing Abort turns into an OperationCanceledException on the task, a deleted
                // package file and Complete left false.
                Assert.IsType<OperationCanceledException>(task.Error);
                Assert.False(File.Exists(project.ContainerSettings.FileName));
                Assert.False(project.ContainerSettings.Complete);
            }
        }

        [Fact]
        public void SavePackage_CopiesThePackageWhereTheUserSays()
        {
            using (var environment = new TestEnvironment())
            {
                var workFlow = new EmailAttachmentWorkflow { Project = environment.Project("minutes") };
                workFlow.Project.ContainerSettings.FileName = environment.Folder + "package.switch";
                File.WriteAllText(workFlow.Project.ContainerSettings.FileName, "package bytes");
                string target = environment.Folder + "saved.switch";

                User.Run(() =>
                {
                    // The user types the file name into the dialog and presses Save.
                    var typing = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
                    typing.Tick += (o, e) =>
                    {
                        var dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().SelectMany(User.All).ToList();
                        foreach (var name in dialog.OfType<System.Windows.Forms.ComboBox>().Where(c => c.Text.EndsWith(".switch")))
                        {
                            name.Text = target;
                            dialog.OfType<System.Windows.Forms.Button>().First(b => b.Text == "Save").PerformClick();
                        }
                    };
                    // OnSavePackage is a non-public event handler on the base workflow, so it is
                    // called by reflection with a null sender and EventArgs.Empty. It returns only
                    // after the dialog closes.
                    typeof(SdxContainerCreationWorkFlowBase).GetMethod("OnSavePackage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(workFlow, new object[] { null, EventArgs.Empty });
                    // Disposing the timer stops it from ticking against later dialogs on the
                    // shared UI thread.
                    typing.Dispose();
                    return 0;
                });

                // The saved file must hold exactly the bytes of the package file.
                Assert.Equal("package bytes", File.ReadAllText(target));
            }
        }
    }
}
