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

        public static void Send(MailMessage message)
        {
            System.IO.Directory.CreateDirectory(StubSettings.Current.MailFolder);
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = StubSettings.Current.MailFolder })
            {
                client.Send(message);
            }
        }
    }
}
