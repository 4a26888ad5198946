using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
                Assert.Contains("A new mail message was opened for sending", User.Seen);
                Assert.Single(Directory.GetFiles(environment.Folder + "server", "*.package.xml"));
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

                Assert.Equal(DialogResult.Cancel, Send(environment.Project(), DEMApplication.FileTransfer));

                project = environment.Project("minutes");
                File.Delete(environment.Folder + "files/a.txt");
                Assert.Equal(DialogResult.Cancel, Send(project, DEMApplication.FileTransfer));
                Assert.Null(project.DemMechanism);
            }
        }
    }
}
