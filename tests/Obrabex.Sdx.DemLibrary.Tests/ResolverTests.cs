/*
 * Tests how the resolver picks a project's security label and the delivery mechanisms it offers.
 * The inputs are the stub policy, the file contents, the calling application, whether a mail
 * client is present, date restrictions, recorder drives and a mechanism's size limit. Changes to
 * environment.Settings reach the resolver because each Resolve call builds a new tray service.
 */
using System.Linq;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Project;
using Xunit;

namespace Obrabex.Sdx.DemLibrary.Tests
{
    public class ResolverTests
    {
        private static ActiveDemResolver Resolve(SDXProject project, DEMApplication application, bool hasEmailClient)
        {
            var tray = TrayServiceFactory.CreateService();
            // The application and the mail-client flag are set before Resolve, because both change
            // which mechanisms are kept.
            var resolver = new ActiveDemResolver(tray.DEMPolicy, tray.ClassificationPolicy, project) { DemApplication = application, HasEmailClient = hasEmailClient };
            resolver.Resolve();
            return resolver;
        }

        private static string[] Names(ActiveDemResolver resolver)
        {
            // The names keep the resolver's order, and Assert.Equal on arrays checks that order as
            // well as the members.
            return resolver.ActiveDEMInfo.Mechanisms.Select(m => m.Name).ToArray();
        }

        [Fact]
        public void Resolve_GivesTheDefaultLabelAndTheMechanismsThatFit()
        {
            using (var environment = new TestEnvironment())
            {
                var project = environment.Project("minutes of the meeting");

                var resolver = Resolve(project, DEMApplication.FileTransfer, true);

                // Plain content gets the default label, which is written back into the project's
                // properties.
                Assert.Equal("INTERNAL", project.Info.Properties.SecurityLabelId);
                Assert.Equal("Internal", project.Info.Properties.SecurityLabelName);
                Assert.Equal(new[] { "E-mail attachment", "Upload to the file server", "Upload to a server of your choice", "Plain-text e-mail", "Encrypted disc" }, Names(resolver));
            }
        }

        [Fact]
        public void Resolve_ContentScoreRaisesTheLabel()
        {
            using (var environment = new TestEnvironment())
            {
                var project = environment.Project("minutes", "the new Salary scale");

                var resolver = Resolve(project, DEMApplication.FileTransfer, true);

                Assert.Equal("CONFIDENTIAL", resolver.ActiveDEMInfo.SecurityLabelId);
                Assert.Equal("Confidential", project.Info.Properties.SecurityLabelName);
                // The raised label removes the plain-text e-mail mechanism.
                Assert.DoesNotContain("Plain-text e-mail", Names(resolver));

                // A policy without terms scores nothing, and nothing was cancelled.
                environment.Settings.DEMPolicy.Terms.Clear();
                resolver = Resolve(environment.Project("the new Salary scale"), DEMApplication.FileTransfer, true);
                Assert.Equal("INTERNAL", resolver.ActiveDEMInfo.SecurityLabelId);
                Assert.False(resolver.UserCancelled);
            }
        }

        [Fact]
        public void Resolve_LeavesOutWhatTheMachineOrPackageDoesNotAllow()
        {
            using (var environment = new TestEnvironment())
            {
                // No mail client: no attachment. Date restrictions: no plain text.
                var project = environment.Project("minutes");
                // Any NotAfterUtc is enough for a date restriction, and it drops plain-text
                // e-mail; passing false for the mail client drops the attachment.
                project.NotAfterUtc = System.DateTime.UtcNow.AddDays(7);
                Assert.Equal(new[] { "Upload to the file server", "Upload to a server of your choice", "Encrypted disc" }, Names(Resolve(project, DEMApplication.FileTransfer, false)));

                // From the e-mail client the burner is not looked for; a label the user chose stays.
                project = environment.Project("minutes");
                // A label already set on the project is kept instead of being replaced by the
                // default.
                project.Info.Properties.SecurityLabelId = "PUBLIC";
                Assert.DoesNotContain("Encrypted disc", Names(Resolve(project, DEMApplication.Explicit, false)));
                Assert.Equal("PUBLIC", project.Info.Properties.SecurityLabelId);

                // No drive, and a package over the attachment limit.
                environment.Settings.Recorders.Clear();
                // Mechanism 0 is the attachment mechanism, as the expected names show. A 3-byte
                // limit is below the size of any package holding "minutes", so the attachment is
                // left out, while plain-text e-mail returns because this project has no date
                // restriction.
                environment.Settings.DEMPolicy.Mechanisms[0].MaxContainerLength = 3;
                Assert.Equal(new[] { "Upload to the file server", "Upload to a server of your choice", "Plain-text e-mail" }, Names(Resolve(environment.Project("minutes"), DEMApplication.FileTransfer, true)));
            }
        }
    }
}
