// Stand-in for the maker's container library (Obrabex.Sdx.Container): writes the files of a
// package, encrypted, into one stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Obrabex.Common.Crypto;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.Container
{
    /// <summary>
    /// The layout of a written container: the magic "SDXC", the media id in plain, then the
    /// header and each file as blocks. A block is its length (8 bytes) followed by a random IV and
    /// the AES-256-CBC ciphertext; the header block is encrypted with the header key, each file
    /// block (its name, then its data) with the data key.
    /// </summary>
    public class SdxContainer : IContainer
    {
        private const int ChunkSize = 64 * 1024;

        public SdxContainer()
        {
            Files = new List<FileNode>();
            Extensions = new List<byte[]>();
        }

        public List<FileNode> Files { get; private set; }

        /// <summary>Data added to the header, so that it is covered by the header key.</summary>
        public List<byte[]> Extensions { get; private set; }

        public SDXParameters SDXParameters { get; set; }
        public FileSystemInfoProvider InfoProvider { get; set; }
        public IKeyRetrieval KeyRetrieval { get; set; }
        public IProgressUpdate ProgressUpdate { get; set; }
        public string MediaLabel { get; set; }

        /// <summary>
        /// Writes every file into the stream. Throws OperationCanceledException when the progress
        /// callback asks to cancel.
        /// </summary>
        public void Write(object transaction, Stream output, ContainerWriteOptions options)
        {
            output.Write(Encoding.ASCII.GetBytes("SDXC"), 0, 4);
            output.Write(SDXParameters.MediaId.ToByteArray(), 0, 16);

            var header = new TransactionHeader { Parameters = SDXParameters, MediaLabel = MediaLabel, FileCount = Files.Count };
            using (var key = KeyRetrieval.GetHeaderKey(this, KeyOperation.Encrypt, EncryptionAlgorithmId.Aes256Cbc, header))
            {
                var plain = new MemoryStream();
                var writer = new BinaryWriter(plain);
                writer.Write(header.Parameters.OrganizationId.ToByteArray());
                writer.Write(header.Parameters.ServerName ?? string.Empty);
                writer.Write(header.MediaLabel ?? string.Empty);
                writer.Write(header.FileCount);
                writer.Write(Extensions.Count);
                foreach (var extension in Extensions)
                {
                    writer.Write(extension.Length);
                    writer.Write(extension);
                }
                WriteBlock(output, key, plain.ToArray(), null, null);
            }

            foreach (var file in Files.ToArray())
            {
                Report(ContainerOperationState.Create, file, 0);
                using (var source = InfoProvider.OpenRead(file))
                {
                    if (source == null)
                    {
                        Report(ContainerOperationState.Rollback, file, 0);
                        continue;
                    }
                    Report(ContainerOperationState.StreamOpen, file, 0);
                    using (var key = KeyRetrieval.GetDataKey(this, KeyOperation.Encrypt, EncryptionAlgorithmId.Aes256Cbc, file))
                    {
                        var name = new MemoryStream();
                        new BinaryWriter(name).Write(file.Name);
                        WriteBlock(output, key, name.ToArray(), source, file);
                    }
                }
                Report(ContainerOperationState.HeaderCompletePayload, file, 0);
                Report(ContainerOperationState.Commit, file, 0);
            }
        }

        /// <summary>
        /// Writes the prefix and then the source, encrypted, as one block.
        /// </summary>
        private void WriteBlock(Stream output, Secret key, byte[] prefix, Stream source, FileNode file)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key.KeyBytes();
                aes.GenerateIV();
                var cipher = new MemoryStream();
                using (var crypto = new CryptoStream(cipher, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(prefix, 0, prefix.Length);
                    var buffer = new byte[ChunkSize];
                    int read;
                    while (source != null && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        Report(ContainerOperationState.ReadingPayload, file, read);
                        crypto.Write(buffer, 0, read);
                        Report(ContainerOperationState.WritingPayload, file, 0);
                    }
                }
                byte[] block = cipher.ToArray();
                output.Write(BitConverter.GetBytes(16L + block.Length), 0, 8);
                output.Write(aes.IV, 0, 16);
                output.Write(block, 0, block.Length);
            }
        }

        private void Report(ContainerOperationState state, FileNode file, long bytes)
        {
            if (file != null && ProgressUpdate != null && ProgressUpdate.ShouldCancel(new ProgressInfo { State = state, StreamInfo = file, BytesRead = bytes }))
            {
                throw new OperationCanceledException();
            }
        }
    }
}
