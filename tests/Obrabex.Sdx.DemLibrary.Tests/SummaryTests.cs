/*
 * Tests the texts of the summary page for recipients, credits, date restrictions and duration.
 * They also test the message that GetDemText builds from the policy's mechanism text, the project
 * and the package's hash. The summary page is built on User's UI thread, and its rows are the
 * non-empty texts of all its controls. TraySession.Billing is static. TestEnvironment resets it to
 * a prepaid account without a balance, and one test raises the balance to cover its two
 * recipients.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Project;
using Xunit;

namespace Obrabex.Sdx.DemLibrary.Tests
{
    public class SummaryTests
    {
        /// <summary>
        /// The rows that the summary page shows for a project.
        /// </summary>
        private static string[] Rows(SDXProject project)
        {
            // The page's controls are made on User's shared UI thread.
            return User.Run(() =>
            {
                var page = new SummaryPage();
                // 75 seconds is passed, which the page shows as "1 minute 15 seconds".
                page.AddDefaultSummaryItems(TimeSpan.FromSeconds(75), project);
                return User.All(page).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
            });
        }

        private static SDXProject WithRecipients(TestEnvironment environment, params string[] filters)
        {
            var project = environment.Project("minutes");
            // Each filter becomes one recipient.
            project.Recipients.AddRange(filters.Select(f => new MediaRecipient { Filter = f }));
            return project;
        }

        [Fact]
        public void SummaryPage_ShowsRecipientsDatesAndMissingCredits()
        {
            using (var environment = new TestEnvironment())
            {
                var rows = Rows(WithRecipients(environment, "bob@example.test", "Anonymous@User"));
                // "minutes" is 7 bytes in one file.
                Assert.Contains("Package Quarterly report with 7 bytes in 1 file was created successfully", rows);
                Assert.Contains("Package creation took 1 minute 15 seconds", rows);
                Assert.Contains("Package can be accessed by anyone", rows);
                // The balance that TestEnvironment sets is not given, so it cannot cover the named
                // recipient and the page adds the credits warning and link.
                Assert.Contains("You have insufficient credits on your account for the number of recipients defined to access your package", rows);
                Assert.Contains("Add credits to your account", rows);

                // The filter "*@*" means any authenticated user, where "Anonymous@User" above
                // meant anyone.
                Assert.Contains("Package can be accessed by any authenticated user", Rows(WithRecipients(environment, "*@*")));

                // Enough credits for the two recipients, and a date restriction.
                TraySession.Billing = new BillingInfo { BillingLevel = BillingLevel.Prepaid, CurrencyCode = "CCC", Balance = 2 };
                var project = WithRecipients(environment, "bob@example.test", "carol@example.test");
                // Any NotBeforeUtc counts as a date restriction.
                project.NotBeforeUtc = DateTime.UtcNow;
                rows = Rows(project);
                Assert.Contains("Package can be accessed by 2 recipients", rows);
                Assert.Contains("Package has date and time restrictions", rows);
                Assert.DoesNotContain("Add credits to your account", rows);
            }
        }

        [Fact]
        public void GetDemText_ExpandsTheMechanismTextWithTheSha1GuidOfThePackage()
        {
            using (var environment = new TestEnvironment())
            {
                var project = environment.Project("minutes");
                // The angle brackets show the description kept as-is in the plain text and escaped
                // in the HTML.
                project.Description = "Q3 <draft>";
                project.DemMechanism = environment.Settings.DEMPolicy.Mechanisms[0];
                project.ContainerSettings.FileName = environment.Folder + "package.switch";
                File.WriteAllText(project.ContainerSettings.FileName, "package bytes");
                // The expected check value is computed from the written file, so the text must
                // hash the package when the project has no hash of its own.
                var sha1 = SHA1.Create().ComputeHash(File.ReadAllBytes(project.ContainerSettings.FileName));

                var text = DemUtilities.GetDemText(project, environment.Settings.DEMPolicy);

                Assert.Equal("Quarterly report: secure package from Alice Example", text.Subject);
                Assert.Contains("secure package: Q3 <draft>", text.PlainTextMessage);
                Assert.Contains("secure package: Q3 &lt;draft&gt;", text.HtmlMessage);
                // Only the first 16 of SHA-1's 20 bytes form the guid shown.
                Assert.Contains("check " + new Guid(sha1.Take(16).ToArray()), text.PlainTextMessage);
                // Format "N" gives 32 hex digits without hyphens.
                Assert.Contains("Package id " + project.Id.ToString("N"), text.PlainTextMessage);
                Assert.Equal("archive@example.test", text.Bcc);

                // A hash the package already has is used; no user signed in leaves the sender out.
                var known = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
                project.MediaInfo.Contents.HashInfo = new[] { new HashInfo { Algorithm = DEMHashAlgorithms.SHA1, Value = known } };
                environment.Settings.User = null;

                text = DemUtilities.GetDemText(project, environment.Settings.DEMPolicy);

                // The check comes from the stored hash, not from the file, whose SHA-1 differs.
                Assert.Contains("check " + new Guid(known.Take(16).ToArray()), text.PlainTextMessage);
                // With no user, the sender placeholder is left unexpanded at the start of the
                // message.
                Assert.StartsWith("{FROM.DISPLAYNAME} sent you", text.PlainTextMessage);
            }
        }
    }
}
