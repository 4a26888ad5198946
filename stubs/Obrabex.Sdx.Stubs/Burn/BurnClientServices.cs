// Stand-in for the burn service and its optical drives (Obrabex.Sdx.Burn): the drives and the disc
// in each come from the stubs settings file, and a disc is a folder. A write copies the image into
// that folder, a verify compares it, an erase empties the folder of a rewritable disc.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Obrabex.Sdx.Common;

namespace Obrabex.Sdx.Burn
{
    public class BurnClientServices
    {
        private const int BlockSize = 2048;
        private static readonly List<Guid> Aborted = new List<Guid>();

        public static BurnClientServices Create()
        {
            return new BurnClientServices();
        }

        public BurnClientServices Service
        {
            get { return this; }
        }

        public IBurnProgress Progress { get; set; }

        public bool Ping()
        {
            return true;
        }

        public bool HasBurner()
        {
            return StubSettings.Current.Recorders.Count > 0;
        }

        public IEnumerable<OpticalDevice> GetRecorders()
        {
            return StubSettings.Current.Recorders.Select(r => new OpticalDevice { Id = r.Id, DisplayName = r.DisplayName });
        }

        public DiscInRecorder GetDiscInRecorder(int deviceId)
        {
            var recorder = Find(deviceId);
            bool blank = recorder.DiscType != DiscType.None && IsEmpty(recorder.Folder);
            bool rewritable = IsRewritable(recorder.DiscType);
            return new DiscInRecorder
            {
                DeviceId = deviceId,
                DiscType = recorder.DiscType,
                Blank = blank,
                Writeable = blank,
                Eraseable = rewritable && !blank,
                Size = recorder.Size
            };
        }

        /// <summary>
        /// Starts the job on a thread of its own; completion is reported to Progress.
        /// </summary>
        public Guid Start(RecorderControlJob job)
        {
            var id = Guid.NewGuid();
            new Thread(() => Run(id, job)) { IsBackground = true }.Start();
            return id;
        }

        public void AbortOperation(Guid id)
        {
            lock (Aborted)
            {
                Aborted.Add(id);
            }
        }

        private void Run(Guid id, RecorderControlJob job)
        {
            var recorder = Find(job.Device);
            if (job.Action == RecorderAction.Erase)
            {
                Progress.StatusUpdate(new BurnStatus { DeviceState = DeviceState.Erasing });
                Directory.CreateDirectory(recorder.Folder);
                // A write-once disc cannot be erased: the erase fails and leaves it as it is.
                bool rewritable = IsRewritable(recorder.DiscType);
                if (rewritable)
                {
                    foreach (var file in Directory.GetFiles(recorder.Folder))
                    {
                        File.Delete(file);
                    }
                }
                Progress.EraseComplete(id, !rewritable);
                return;
            }

            Progress.StatusUpdate(new BurnStatus { DeviceState = DeviceState.PendingBurn });
            string image = job.Project.ContainerSettings.FileName;
            string disc = Path.Combine(recorder.Folder, Path.GetFileName(image.Replace('\\', Path.DirectorySeparatorChar)));
            Directory.CreateDirectory(recorder.Folder);
            bool failed = !Copy(id, image, disc);
            Progress.WriteComplete(id, failed);
            if (!failed && job.Verify)
            {
                Progress.VerifyComplete(id, !Compare(image, disc));
            }
        }

        private bool Copy(Guid id, string from, string to)
        {
            using (var source = File.OpenRead(from))
            using (var target = File.Create(to))
            {
                var buffer = new byte[64 * BlockSize];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (Aborted)
                    {
                        if (Aborted.Contains(id))
                            return false;
                    }
                    target.Write(buffer, 0, read);
                    Progress.StatusUpdate(new BurnStatus { DeviceState = DeviceState.Writing, BlocksWritten = target.Length / BlockSize, ImageSize = source.Length / BlockSize });
                }
            }
            return true;
        }

        private bool Compare(string image, string disc)
        {
            var expected = File.ReadAllBytes(image);
            var written = File.ReadAllBytes(disc);
            Progress.StatusUpdate(new BurnStatus { DeviceState = DeviceState.VerifyingWriting, VerifyProgress = written.Length / BlockSize, VerifyDataSize = expected.Length / BlockSize });
            return expected.SequenceEqual(written);
        }

        private static Recorder Find(int deviceId)
        {
            return StubSettings.Current.Recorders.First(r => r.Id == deviceId);
        }

        private static bool IsRewritable(DiscType type)
        {
            return type == DiscType.CD_RW || type == DiscType.DVD_RW || type == DiscType.BD_RE;
        }

        private static bool IsEmpty(string folder)
        {
            return !Directory.Exists(folder) || !Directory.EnumerateFileSystemEntries(folder).Any();
        }
    }
}
