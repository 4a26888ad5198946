using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Project;
using Xunit;

namespace Obrabex.Sdx.DemLibrary.Tests
{
    /// <summary>
    /// Sends packages through the library's entry, as the desktop client does, with a user who
    /// takes the choices that the wizards offer.
    /// </summary>
    public class DeliveryTests
    {
        private static DialogResult Send(SDXProject project, DEMApplication application, params string[] presses)
        {
            return User.Run(() => DemWizard.Send(project, application), presses);
        }

        [Fact]
        public void Send_EmailAttachment_OpensAMessageWithThePackageAttached()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("E-mail attachment");
                var project = environment.Project("minutes");
                project.Recipients.Add(new MediaRecipient { Filter = "bob@example.test" });

                Assert.Equal(DialogResult.OK, Send(project, DEMApplication.FileTransfer));

                string message = File.ReadAllText(Directory.GetFiles(environment.Folder + "mail").Single());
                Assert.Contains("To: bob@example.test", message);
                Assert.Contains("Subject: Quarterly report: secure package from Alice Example", message);
                Assert.Contains("filename=\"Quarterly report.switch\"", message);
                Assert.Contains("X-Obrabex-MediaId: " + project.MediaInfo.Id.MediaGuid, message);
                Assert.Contains("Package id " + project.MediaInfo.Id.MediaGuid.ToString("N"), message);
                Assert.Contains("A new mail message was opened for sending", User.Seen);
                Assert.True(File.Exists(environment.Folder + "server/" + project.MediaInfo.Id.MediaGuid + ".package.xml"));
                Assert.Single(Directory.GetFiles(environment.Folder + "server", "*.properties.xml"));
                Assert.False(File.Exists(project.ContainerSettings.FileName));
            }
        }

        [Fact]
        public void Send_ServerUpload_LeavesThePackageAtTheConfiguredServer()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Upload to the file server");
                var project = environment.Project("minutes");

                Assert.Equal(DialogResult.OK, Send(project, DEMApplication.FileTransfer));

                string uploaded = environment.Folder + "upload/files/Quarterly report.switch";
                Assert.True(File.Exists(uploaded));
                Assert.Equal(new Uri(uploaded).AbsoluteUri, project.MediaInfo.Properties.DownloadUrl);
                Assert.Contains("Download from " + project.MediaInfo.Properties.DownloadUrl, User.Seen);
                Assert.Contains("The package upload to site file://" + environment.Folder + "upload/files/ has started", User.Seen);
            }
        }

        [Fact]
        public void Send_ServerUploadWithAMailClient_OpensTheNotificationToTheRecipientsOnFinish()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Upload to the file server");
                var project = environment.Project("minutes");
                project.Recipients.Add(new MediaRecipient { Filter = "bob@example.test" });
                project.Recipients.Add(new MediaRecipient { Filter = "*@*" });
                // The box is shown ticked where a mailto handler is registered; Mono cannot open the
                // address, and the workflow traces it with the reason.
                var trace = new StringWriter();
                var listener = new TextWriterTraceListener(trace);
                Trace.Listeners.Add(listener);
                Registry.ClassesRoot.CreateSubKey(@"mailto\shell\open\command").SetValue(null, "mail-client %1");
                try
                {
                    Assert.Equal(DialogResult.OK, Send(project, DEMApplication.FileTransfer));
                }
                finally
                {
                    Registry.ClassesRoot.DeleteSubKeyTree("mailto");
                    Trace.Listeners.Remove(listener);
                }

                Assert.Contains("mailto:bob@example.test?subject=" + Uri.EscapeDataString("Quarterly report: secure package from Alice Example")
                                + "&body=" + Uri.EscapeDataString("Alice Example sent you a secure package"), trace.ToString());
                Assert.Contains(Uri.EscapeDataString("Download it from " + project.MediaInfo.Properties.DownloadUrl), trace.ToString());
            }
        }

        [Fact]
        public void Send_AutoClose_EndsWithoutTheSummaryOnceDelivered()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("E-mail attachment");
                var project = environment.Project("minutes");
                project.Recipients.Add(new MediaRecipient { Filter = "bob@example.test" });

                Assert.Equal(DialogResult.OK, User.Run(() => DemWizard.Send(project, DEMApplication.FileTransfer, true)));

                Assert.Single(Directory.GetFiles(environment.Folder + "mail"));
                Assert.DoesNotContain("A new mail message was opened for sending", User.Seen);
            }
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Upload to the file server");

                Assert.Equal(DialogResult.OK, User.Run(() => DemWizard.Send(environment.Project("minutes"), DEMApplication.FileTransfer, true)));

                Assert.True(File.Exists(environment.Folder + "upload/files/Quarterly report.switch"));
                Assert.DoesNotContain(User.Seen, t => t != null && t.StartsWith("The package upload to site"));
            }
        }

        [Fact]
        public void Send_ChosenServer_LeavesThePackageAtTheServerChosen()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Upload to a server of your choice");
                var project = environment.Project("minutes");

                Assert.Equal(DialogResult.OK, Send(project, DEMApplication.FileTransfer));

                Assert.True(File.Exists(environment.Folder + "upload/team/Quarterly report.switch"));
            }
        }

        [Fact]
        public void Send_PlainTextFromTheMailClient_TakesTheLabelAndClosesTheWizard()
        {
            using (var environment = new TestEnvironment())
            {
                environment.Offer("Plain-text e-mail");
                var project = environment.Project("minutes");

                Assert.Equal(DialogResult.OK, Send(project, DEMApplication.Explicit));

                Assert.Equal("INTERNAL", project.Info.Properties.SecurityLabelId);
                Assert.Equal("Plain-text e-mail", project.DemMechanism.Name);
                Assert.Null(project.ContainerSettings.FileName);
            }
        }

        [Fact]
        public void Send_StopsWhenCancelledOrThePackageIsInvalid()
        {
            using (var environment = new TestEnvironment())
            {
                var project = environment.Project("minutes");
                Assert.Equal(DialogResult.Cancel, Send(project, DEMApplication.FileTransfer, "Cancel"));
                Assert.Null(project.DemMechanism);

                // A failed validation says why in a message box before the run ends.
                Assert.Equal(DialogResult.Cancel, Send(environment.Project(), DEMApplication.FileTransfer, "OK"));
                Assert.Contains("The package holds no files.", User.Seen);

                project = environment.Project("minutes");
                File.Delete(environment.Folder + "files/a.txt");
                Assert.Equal(DialogResult.Cancel, Send(project, DEMApplication.FileTransfer, "OK"));
                Assert.Contains(User.Seen, t => t != null && t.StartsWith("The file a.txt cannot be read: "));
                Assert.Null(project.DemMechanism);
            }
        }
    }
}
