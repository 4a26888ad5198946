/*
 * Derives one data encryption key from a temporary key issued by the tray key manager and gives it
 * to the container as both the data key and the header key. The constructor takes bytes 1 through
 * 32 of the temporary key's data into a protected Secret. GetOfflineKey rebuilds a 33-byte form
 * that starts with a 1 byte. Disposing releases the held key once, however often Dispose is
 * called.
 */
namespace Obrabex.Sdx.DemLibrary.Packagers
{
    using System;
    using Obrabex.Common.Crypto;
    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.Container;

    internal sealed class KeyManager : IKeyRetrieval, IDisposable
    {
        readonly Secret _dek;
        readonly KeyIdentifier _kid;
        bool _disposed;

        public KeyManager (KeyIdentifier kid)
        {
            _kid = kid;

            ITrayServices services = TrayServiceFactory.CreateService();

            // Only a copy of the temporary key is unprotected, and both the key and its copy are
            // disposed when the blocks end, so _dek is the only key kept.
            using (var masterkey = services.KeyManager.CreateTemporaryKey(_kid, SectorEncryptionAlgorithm.AES256_CBC).Secret)
            {
                using (var k = masterkey.Copy())
                {
                    var rawkey = new byte[32];
                    k.Unprotect();
                    // Skips the first byte of the unprotected data, so the data must hold at least
                    // 33 bytes or Array.Copy throws.
                    Array.Copy(k.DataToArray(), 1, rawkey, 0, 32);
                    _dek = Secret.FromByteArray(rawkey, SecretProtection.None).Protect();
                    // Clears the plain buffer once its bytes are in the protected Secret.
                    Secret.Zeroize(rawkey);
                }
            }
        }
        
        /// <summary>
        /// Returns a new protected Session Key (the Data Encryption Key)
        /// </summary>
        /// <returns></returns>
        public Secret GetOfflineKey()
        {
            using (var copy = _dek. Copy ())
            {
                var rawKey = copy.Unprotect().ToArray();
                var rawKeyDs = new byte[33];
                // Example: key bytes K0..K31 become 1, K0..K31, which reverses the constructor's
                // slice.
                rawKeyDs[0] = 1;
                Array.Copy(rawKey, 0, rawKeyDs, 1, 32);
                return Secret.FromByteArray(rawKeyDs, SecretProtection.None).Protect();
            }
        }

        // Callback:

        public Secret GetDataKey ( IContainer container, KeyOperation operation, EncryptionAlgorithmId encrAlgorithm, IStreamInfo streamInfo )
        {
            // Hands out the result of Copy rather than the _dek field itself, so callers can
            // dispose what they receive.
            return _dek.Copy();
        }

        /// <summary>
        /// Returns a copy of the Header Key.
        /// </summary>
        public Secret GetHeaderKey ( IContainer container, KeyOperation operation, EncryptionAlgorithmId encrAlgorithm, TransactionHeader transactionHeader )
        {
            return _dek.Copy();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _dek?.Dispose();
                }

                _disposed = true;
            }
        }
    }
}
