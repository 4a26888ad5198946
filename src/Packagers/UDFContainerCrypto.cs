/*
 * Encrypts or decrypts raw memory buffers in place, one fixed-size sector at a time, using a
 * sector transformer built from a copied key. Setup must run before either block method does any
 * work, either directly or through the two-argument constructor. Until then the sector size is
 * zero and both methods return 0. Both methods share one running byte offset. It is passed to the
 * transformer with each sector and then advanced by the sector size, so each sector is transformed
 * according to its position in the stream.
 */
using System;
using Obrabex.Common.Crypto;
using System.Runtime.InteropServices;

namespace Obrabex.Sdx.DemLibrary.Packagers
{
    class UDFContainerCrypto
    {
        private int _SectorSize;
        private Secret _KeyData;
        /// <summary>
        /// Byte offset of the next sector. Encryption and decryption share it, and it only grows
        /// except through ResetOffset, which sets it to zero.
        /// </summary>
        private ulong _WriteOffset;
        private ISectorTransformer _transformer;

        private readonly SectorEncryptionProvider _Provider;

        public Secret KeyData
        {
            get { return _KeyData; }
        }

        public UDFContainerCrypto()
        {
            _WriteOffset = 0;
            _Provider = new SectorEncryptionProvider();
        }

        public UDFContainerCrypto(int sectorSize, Secret keyData)
            : this()
        {
            this.Setup(sectorSize, keyData);
        }

        public void Setup(int sectorSize, Secret keyData)
        {
            _SectorSize = sectorSize;
            // Keeps its own copy of the key; KeyData returns this copy and each decryptor is built
            // from it.
            _KeyData = keyData.Copy();
            _transformer = _Provider.CreateEncryptor(_KeyData);
        }

        public void ResetOffset(ulong offset)
        {
            _WriteOffset = 0;
        }

        public unsafe int EncryptBlock(byte* buffer, int size)
        {
            if (_SectorSize == 0)
                return 0; // Not set?
            // Example: with 2048-byte sectors, a 6144-byte buffer is handled as three sectors at
            // offsets 0, 2048 and 4096, leaving the offset 6144 higher. A 5000-byte buffer returns
            // 0 and is left unchanged.
            if ((size % _SectorSize) != 0)
                return 0; // Not X bytes
            
            byte[] tmp = new byte[_SectorSize];
            for (int ptr = 0; ptr < size; ptr += _SectorSize)
            {
                // Copy into temporary buffer
                Marshal.Copy(new IntPtr(buffer + ptr), tmp, 0, _SectorSize);
                _transformer.Transform(_WriteOffset, tmp);
                // Write it back
                Marshal.Copy(tmp, 0, new IntPtr(buffer + ptr), _SectorSize);
                _WriteOffset += (uint)_SectorSize;
            }

            return 1;
        }

        public unsafe int DecryptBlock(byte* buffer, int size)
        {
            if (_SectorSize == 0)
                return 0; // Not set?
            if ((size % _SectorSize) != 0)
                return 0; // Not X bytes
            byte[] tmp = new byte[_SectorSize];
            for (int ptr = 0; ptr < size; ptr += _SectorSize)
            {
                // copy bytes to buffer
                Marshal.Copy(new IntPtr(buffer + ptr), tmp, 0, _SectorSize);
                using (ISectorTransformer transformer = _Provider.CreateDecryptor(_KeyData))
                {
                    transformer.Transform(_WriteOffset, tmp);
                }
                // Write back to buffer
                Marshal.Copy(tmp, 0, new IntPtr(buffer+ptr), _SectorSize);
                _WriteOffset += (uint)_SectorSize;
            }

            return 1;
        }
    }
}
