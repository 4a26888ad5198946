// Stand-in for the tray service (Obrabex.Sdx.Common): the desktop client's sign-in and server
// client. The user, the server, the policies and the folders come from the stubs settings file;
// what it is asked to send to the server it records in the settings' RecordFolder.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Obrabex.Common.Crypto;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Transfers;

namespace Obrabex.Sdx.Common
{
    public interface ITrayServices
    {
        TraySession Session { get; }
        /// <summary>The signed-in user, or null.</summary>
        UserAccountInfo UserAccountInfo { get; }
        KeyManagerService KeyManager { get; }
        ServiceConnection ServiceConnection { get; }
        ClassificationPolicy ClassificationPolicy { get; }
        DEMPolicy DEMPolicy { get; }
        /// <summary>Shows the queue of uploads.</summary>
        void ShowOutbox();
    }

    public static class TrayServiceFactory
    {
        public static ITrayServices CreateService()
        {
            return new TrayServices();
        }

        private sealed class TrayServices : ITrayServices
        {
            public TraySession Session
            {
                get { return new TraySession(); }
            }

            public UserAccountInfo UserAccountInfo
            {
                get { return StubSettings.Current.User; }
            }

            public KeyManagerService KeyManager
            {
                get { return new KeyManagerService(); }
            }

            public ServiceConnection ServiceConnection
            {
                get { return new ServiceConnection(); }
            }

            public ClassificationPolicy ClassificationPolicy
            {
                get { return StubSettings.Current.ClassificationPolicy; }
            }

            public DEMPolicy DEMPolicy
            {
                get { return StubSettings.Current.DEMPolicy; }
            }

            public void ShowOutbox()
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(TransferService.Uploads.ToArray());
                var form = new Form { Text = "Outbox", Width = 600, Height = 300 };
                form.Controls.Add(list);
                form.Show();
            }
        }
    }

    public class UserAccountInfo
    {
        public string DisplayName;
        public string GivenName;
        public string Surname;
        public string UserPrincipalName;
        public Guid OrganizationId;
    }

    public class UserEntropy
    {
        public Secret Secret { get; set; }
    }

    public class TraySession
    {
        /// <summary>
        /// The account's billing: unpaid, a prepaid account in credits with no balance, unless a
        /// test sets another.
        /// </summary>
        public static BillingInfo Billing = new BillingInfo { BillingLevel = BillingLevel.Prepaid, CurrencyCode = "CCC" };

        public bool IsUserSignedIn()
        {
            return StubSettings.Current.User != null;
        }

        public UserEntropy GetUserEntropy()
        {
            return new UserEntropy { Secret = Secret.FromByteArray(Secret.RandomBytes(32), SecretProtection.None) };
        }

        public BillingInfo GetBillingInfo()
        {
            return Billing;
        }
    }

    public enum KeyType
    {
        MediaKey,
        AES_128_128,
    }

    public class KeyIdentifier
    {
        public KeyIdentifier(KeyType type)
        {
            Type = type;
            ObjectId = Guid.NewGuid();
        }

        public KeyType Type { get; private set; }
        public Guid ObjectId { get; private set; }
    }

    public class AnnouncedKey
    {
        public Secret Secret { get; set; }
    }

    public class KeyManagerService
    {
        /// <summary>
        /// A new key of random bytes: a leading format byte, then the 32 key bytes.
        /// </summary>
        public AnnouncedKey CreateTemporaryKey(KeyIdentifier kid, SectorEncryptionAlgorithm algorithm)
        {
            var data = Secret.RandomBytes(33);
            data[0] = 1;
            return new AnnouncedKey { Secret = Secret.FromByteArray(data, SecretProtection.None).Protect() };
        }
    }

    public class PackageTask
    {
        public MediaInfo MediaInfo { get; set; }
    }

    /// <summary>
    /// Records what it is sent, as XML files in the settings' RecordFolder.
    /// </summary>
    public class ServiceConnection
    {
        public void ProcessPackage(PackageTask task)
        {
            Record(task.MediaInfo.Id.MediaGuid + ".package.xml", task.MediaInfo);
        }

        public void UpdateProperties(MediaId mediaId, MediaProperties properties, object changes)
        {
            Record(mediaId.MediaGuid + ".properties.xml", properties);
        }

        private static void Record(string name, object sent)
        {
            string folder = StubSettings.Current.RecordFolder;
            Directory.CreateDirectory(folder);
            using (var writer = File.CreateText(Path.Combine(folder, name)))
            {
                new XmlSerializer(sent.GetType()).Serialize(writer, sent);
            }
        }
    }

    public static class SwitchUrlHandler
    {
        public static string BillingURL
        {
            get { return StubSettings.Current.BillingURL; }
        }
    }
}
