// Stand-in for the maker's client-server library (Obrabex.Sdx.ClientServer.CSLib): the media
// information that the server keeps for a package, its hashes and its offline data.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Obrabex.Common.Crypto;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Container;

namespace Obrabex.Sdx.ClientServer.CSLib
{
    public class AuthServerProfile
    {
        public static AuthServerProfile Current
        {
            get { return new AuthServerProfile { AuthenticationServer = StubSettings.Current.ServerName }; }
        }

        public string AuthenticationServer { get; private set; }
    }

    /// <summary>
    /// What a package needs to be opened without the server: who sent it, its media id, its label
    /// and until when it may be opened.
    /// </summary>
    public class MediaOfflineInformation
    {
        private readonly byte[] _data;

        public MediaOfflineInformation(UserAccountInfo user, OfflineAccess offline, MediaId mediaId, Secret key, MediaProperties properties)
        {
            _data = Encoding.UTF8.GetBytes(string.Join("\n", user.UserPrincipalName, mediaId.MediaGuid,
                properties.SecurityLabelId, DateTime.UtcNow.AddDays(offline.Days).ToString("o")));
        }

        /// <summary>
        /// Adds the hash of the offline data to the container's header, so that it cannot be changed.
        /// </summary>
        public void AddExtensions(SdxContainer container)
        {
            using (var sha = SHA256.Create())
            {
                container.Extensions.Add(sha.ComputeHash(_data));
            }
        }

        public MediaOfflineInformation GetOfflineData()
        {
            return this;
        }

        public byte[] ToArray()
        {
            return (byte[])_data.Clone();
        }

        /// <summary>
        /// The offline data encrypted with the key: a random IV, then the AES-256-CBC ciphertext.
        /// </summary>
        public byte[] ToArray(Secret key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key.KeyBytes();
                using (var encryptor = aes.CreateEncryptor())
                {
                    return aes.IV.Concat(encryptor.TransformFinalBlock(_data, 0, _data.Length)).ToArray();
                }
            }
        }
    }
}

namespace Obrabex.Sdx.ClientServer.CSLib.cp.v1
{
    public enum BillingLevel
    {
        Pseudo,
        Prepaid,
    }

    public class BillingInfo
    {
        public BillingLevel BillingLevel { get; set; }
        /// <summary>"CCC" means credits.</summary>
        public string CurrencyCode { get; set; }
        public decimal? Balance { get; set; }
    }

    public class MediaId
    {
        public Guid MediaGuid { get; set; }
        public Guid OrganizationId { get; set; }
        public string ServerName { get; set; }
    }

    public class MediaProperties
    {
        public string SecurityLabelId { get; set; }
        public string SecurityLabelName { get; set; }
        public string DownloadUrl { get; set; }
    }

    public class HashInfo
    {
        public DEMHashAlgorithms Algorithm { get; set; }
        public byte[] Value { get; set; }
    }

    public class MediaContents
    {
        public HashInfo[] HashInfo { get; set; }
        public byte[] OfflineData { get; set; }

        /// <summary>
        /// Hashes the stream from its position with each algorithm asked for.
        /// </summary>
        public void CalculateHashes(Stream stream, DEMHashAlgorithms algorithms, object progress = null)
        {
            var algorithmsAskedFor = new[] { DEMHashAlgorithms.SHA1, DEMHashAlgorithms.SHA256 }.Where(a => (algorithms & a) == a).ToArray();
            var hashes = algorithmsAskedFor.Select(a => a == DEMHashAlgorithms.SHA1 ? (HashAlgorithm)SHA1.Create() : SHA256.Create()).ToArray();
            var buffer = new byte[64 * 1024];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                foreach (var hash in hashes)
                    hash.TransformBlock(buffer, 0, read, null, 0);
            }
            HashInfo = algorithmsAskedFor.Select((a, i) =>
            {
                hashes[i].TransformFinalBlock(buffer, 0, 0);
                return new HashInfo { Algorithm = a, Value = hashes[i].Hash };
            }).ToArray();
        }
    }

    public class MediaInfo
    {
        public MediaInfo()
        {
            Id = new MediaId();
            Properties = new MediaProperties();
            Contents = new MediaContents();
        }

        public MediaId Id { get; set; }
        public MediaProperties Properties { get; set; }
        public MediaContents Contents { get; set; }
    }
}
