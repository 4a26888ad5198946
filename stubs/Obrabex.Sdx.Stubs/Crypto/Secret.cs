// Stand-in for the maker's crypto library (Obrabex.Common.Crypto): a key buffer and the AES sector
// encryption of disc images, built on System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace Obrabex.Common.Crypto
{
    public enum SecretProtection
    {
        None,
    }

    public enum EncryptionAlgorithmId
    {
        Aes256Cbc,
    }

    public enum SectorEncryptionAlgorithm
    {
        AesCbc,
        AES256_CBC,
    }

    /// <summary>
    /// A key buffer. While protected, the bytes are held masked with a pad of this process, so
    /// that the key does not lie in memory as it is.
    /// </summary>
    public sealed class Secret : IDisposable
    {
        private static readonly byte[] Pad = RandomBytes(64);

        private readonly byte[] _data;
        private bool _protected;

        private Secret(byte[] data, bool isProtected)
        {
            _data = (byte[])data.Clone();
            _protected = isProtected;
        }

        public static Secret FromByteArray(byte[] data, SecretProtection protection)
        {
            return new Secret(data, false);
        }

        public static void Zeroize(byte[] data)
        {
            Array.Clear(data, 0, data.Length);
        }

        internal static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        public Secret Copy()
        {
            return new Secret(_data, _protected);
        }

        public Secret Protect()
        {
            if (!_protected)
            {
                Mask();
                _protected = true;
            }
            return this;
        }

        public Secret Unprotect()
        {
            if (_protected)
            {
                Mask();
                _protected = false;
            }
            return this;
        }

        /// <summary>
        /// The bytes as they are held, masked while the secret is protected.
        /// </summary>
        public byte[] DataToArray()
        {
            return (byte[])_data.Clone();
        }

        /// <summary>
        /// The plain bytes, whether or not the secret is protected.
        /// </summary>
        public byte[] ToArray()
        {
            var plain = DataToArray();
            if (_protected)
            {
                for (int i = 0; i < plain.Length; i++)
                    plain[i] ^= Pad[i % Pad.Length];
            }
            return plain;
        }

        /// <summary>
        /// The AES key: 32 bytes, after the leading format byte of a 33-byte key.
        /// </summary>
        internal byte[] KeyBytes()
        {
            var plain = ToArray();
            var key = new byte[32];
            Array.Copy(plain, plain.Length == 33 ? 1 : 0, key, 0, Math.Min(32, plain.Length));
            Zeroize(plain);
            return key;
        }

        public void Dispose()
        {
            Zeroize(_data);
        }

        private void Mask()
        {
            for (int i = 0; i < _data.Length; i++)
                _data[i] ^= Pad[i % Pad.Length];
        }
    }

    public interface ISectorTransformer : IDisposable
    {
        /// <summary>Transforms one sector in place; offset is its byte offset in the stream.</summary>
        void Transform(ulong offset, byte[] sector);
    }

    public class SectorEncryptionProvider
    {
        public ISectorTransformer CreateEncryptor(Secret key)
        {
            return new AesSectorTransformer(key, true);
        }

        public ISectorTransformer CreateDecryptor(Secret key)
        {
            return new AesSectorTransformer(key, false);
        }

        /// <summary>
        /// AES-256 in CBC mode over one sector, its IV the sector's byte offset.
        /// </summary>
        private sealed class AesSectorTransformer : ISectorTransformer
        {
            private readonly Aes _aes = Aes.Create();
            private readonly bool _encrypt;

            public AesSectorTransformer(Secret key, bool encrypt)
            {
                _aes.Key = key.KeyBytes();
                _aes.Mode = CipherMode.CBC;
                _aes.Padding = PaddingMode.None;
                _encrypt = encrypt;
            }

            public void Transform(ulong offset, byte[] sector)
            {
                var iv = new byte[16];
                BitConverter.GetBytes(offset).CopyTo(iv, 0);
                using (var transform = _encrypt ? _aes.CreateEncryptor(_aes.Key, iv) : _aes.CreateDecryptor(_aes.Key, iv))
                {
                    transform.TransformFinalBlock(sector, 0, sector.Length).CopyTo(sector, 0);
                }
            }

            public void Dispose()
            {
                _aes.Dispose();
            }
        }
    }
}
