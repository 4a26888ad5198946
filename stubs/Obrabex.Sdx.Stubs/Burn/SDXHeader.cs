// Stand-in for the maker's burning library (Obrabex.Sdx.Burn): the header of an encrypted disc
// image, which says which key and server open it.
using System;
using System.IO;
using System.Text;

namespace Obrabex.Sdx.Burn
{
    /// <summary>
    /// The header fills the first sector of the image file: the magic "SDXH", the key id, the
    /// sector size, the server, the label and the offline data. The encrypted sectors follow.
    /// </summary>
    public class SDXHeader
    {
        private readonly Guid _keyId;

        public SDXHeader(Guid keyId)
        {
            _keyId = keyId;
        }

        public string mediaURL;
        public int sectorSize;
        public string mediaLabel;
        public byte[] OfflineData;

        /// <summary>
        /// Puts the header in front of the image in the file.
        /// </summary>
        public void WriteToFile(string path)
        {
            var header = new MemoryStream();
            var writer = new BinaryWriter(header);
            writer.Write(Encoding.ASCII.GetBytes("SDXH"));
            writer.Write(_keyId.ToByteArray());
            writer.Write(sectorSize);
            writer.Write(mediaURL ?? string.Empty);
            writer.Write(mediaLabel ?? string.Empty);
            writer.Write(OfflineData == null ? 0 : OfflineData.Length);
            writer.Write(OfflineData ?? new byte[0]);
            header.SetLength((header.Length + sectorSize - 1) / sectorSize * sectorSize);

            string image = path + ".image";
            File.Move(path, image);
            using (var output = File.Create(path))
            using (var input = File.OpenRead(image))
            {
                header.WriteTo(output);
                input.CopyTo(output);
            }
            File.Delete(image);
        }
    }
}
