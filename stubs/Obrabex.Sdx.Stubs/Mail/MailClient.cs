// Stand-in for the desktop e-mail client: a new message is written as an .eml file into the stubs
// settings' MailFolder, as if the user had sent it from the message window.
using System.Net.Mail;
using Obrabex.Sdx.Common;

namespace Obrabex.Sdx.Mail
{
    public static class MailClient
    {
        /// <summary>
        /// Whether an e-mail client is installed: the settings name a MailFolder.
        /// </summary>
        public static bool IsInstalled
        {
            get { return !string.IsNullOrEmpty(StubSettings.Current.MailFolder); }
        }

        /// <summary>
        /// Sends the message from the signed-in user's account.
        /// </summary>
        public static void Send(MailMessage message)
        {
            var user = StubSettings.Current.User;
            message.From = new MailAddress(user != null ? user.UserPrincipalName : "me@localhost");
            System.IO.Directory.CreateDirectory(StubSettings.Current.MailFolder);
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = StubSettings.Current.MailFolder })
            {
                client.Send(message);
            }
        }
    }
}
