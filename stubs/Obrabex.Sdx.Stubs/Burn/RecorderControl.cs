// Stand-in for the vendor's recorder wrapper, as the maker's burning library (Obrabex.Sdx.Burn)
// uses it: builds an ISO 9660 image of a project's files with DiscUtils, passing every buffer
// through OnEncryptBuffer before it is written to the job's file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DiscUtils.Iso9660;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.Burn
{
    public class RecorderControl : IDisposable
    {
        private const int BlockSize = 2048;
        private readonly IBurnProgress _progress;
        private volatile bool _aborted;

        public RecorderControl(IBurnProgress progress)
        {
            _progress = progress;
        }

        public event BinaryMagic.EncryptBufferEvent OnEncryptBuffer;

        /// <summary>
        /// Starts the image on a thread of its own; it ends with WriteComplete, unless the answer to
        /// a locked file was to abort.
        /// </summary>
        public void Start(RecorderControlJob job)
        {
            new Thread(() => CreateImage(Guid.NewGuid(), job)) { IsBackground = true }.Start();
        }

        public void AbortOperation()
        {
            _aborted = true;
        }

        public void Dispose()
        {
            _aborted = true;
        }

        private void CreateImage(Guid id, RecorderControlJob job)
        {
            var sources = new List<Stream>();
            try
            {
                var builder = new CDBuilder { UseJoliet = true, VolumeIdentifier = "SDX" };
                foreach (var file in job.Project.Files)
                {
                    var source = OpenSource(id, SourceFileInfo.Load(file.Extra).SourceLocation);
                    if (_aborted)
                        return;
                    if (source != null)
                    {
                        sources.Add(source);
                        builder.AddFile(file.Name.Replace('/', '\\'), source);
                    }
                }

                using (var image = builder.Build())
                using (var output = File.Create(job.File))
                {
                    var buffer = new byte[64 * BlockSize];
                    int read;
                    while ((read = ReadBlocks(image, buffer)) > 0)
                    {
                        if (_aborted)
                            break;
                        Encrypt(buffer, read);
                        output.Write(buffer, 0, read);
                        _progress.StatusUpdate(new BurnStatus { DeviceState = DeviceState.Creating_Image, BlocksWritten = output.Length / BlockSize, ImageSize = image.Length / BlockSize });
                    }
                }
            }
            finally
            {
                sources.ForEach(s => s.Dispose());
            }
            _progress.WriteComplete(id, _aborted);
        }

        /// <summary>
        /// Opens a file, asking what to do while it cannot be: null when it is to be left out.
        /// </summary>
        private Stream OpenSource(Guid id, string path)
        {
            while (true)
            {
                try
                {
                    return File.OpenRead(path);
                }
                catch (IOException)
                {
                    switch (_progress.OnLockedFile(id, path))
                    {
                        case 1:
                            _aborted = true;
                            return null;
                        case 2:
                            return null;
                    }
                }
            }
        }

        private unsafe void Encrypt(byte[] buffer, int count)
        {
            if (OnEncryptBuffer != null)
            {
                fixed (byte* data = buffer)
                {
                    OnEncryptBuffer(data, (uint)count);
                }
            }
        }

        /// <summary>
        /// Fills the buffer as far as the image goes, so that it always holds whole blocks.
        /// </summary>
        private static int ReadBlocks(Stream image, byte[] buffer)
        {
            int total = 0;
            int read;
            while (total < buffer.Length && (read = image.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            return total;
        }
    }
}
