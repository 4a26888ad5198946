/*
 * Builds an encrypted disc image for a project and, in a second class, drives a disc burn through
 * a burn service. UDFPackager.Create generates a key, builds a header, prepares the sector
 * encryptor and optionally adds offline data. It then creates a unique temporary folder that fixes
 * the container file name, starts a recorder job and blocks until WriteComplete signals an event.
 * The recorder calls back into the packager for progress, locked files, each buffer to encrypt and
 * completion; on success WriteComplete writes the header into the image file. DiscBurner starts
 * its BurnTask and turns the service's callbacks into progress, locked-file and OperationComplete
 * events.
 */
using System;
using System.IO;
using System.Text;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.Project;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.ClientServer.CSLib;
using Obrabex.Sdx.Micro;
using Obrabex.Sdx.Project.Container;
using Obrabex.Sdx.Transfers;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Common.Crypto;
using Obrabex.Sdx.Container;
using System.Threading;
using Obrabex.Sdx.Common;

namespace Obrabex.Sdx.DemLibrary.Packagers
{
    class UDFPackager : BasePackager, IBurnProgress
    {
        public const string SwitchTempRoot = "SwitchTemp";
        public const string SwitchFolder = "Switch";
        public const string SwitchPackageFileName = "Obrabex.switch";

        /// <summary>
        /// Starts as the base temp folder with a trailing backslash. GenerateSwitchFolder appends
        /// to it, so afterwards it names the unique GUID folder that DeleteSwitchFolder removes.
        /// </summary>
        private readonly StringBuilder _tempPath;
        private RecorderControl discWriter;
        /// <summary>
        /// Blocks Create until WriteComplete runs, whether the recorder calls it or an aborted
        /// locked file does.
        /// </summary>
        private readonly AutoResetEvent _event = new AutoResetEvent(false);
        private readonly UDFContainerCrypto _ContainerCrypto = new UDFContainerCrypto();
        private SDXHeader _Header;

        public UDFPackager(SDXProject project, string baseTempLocation, IActiveDemResolver demResolver)
            : base(project, demResolver)
        {
            // A null or empty location falls back to the system temp folder.
            _tempPath = string.IsNullOrEmpty(baseTempLocation) ? new StringBuilder(Path.GetTempPath()) : new StringBuilder(baseTempLocation);

            // Guarantees a trailing backslash so later code can append folder names directly; for
            // example, D:\Work becomes D:\Work\.
            if (!_tempPath.ToString().EndsWith(@"\"))
            {
                _tempPath.Append(@"\");
            }
        }

        public bool Failed { get; private set; }

        public string BurnPath
        {
            get { return _tempPath.ToString(); }
        }

        #region IBurnProgress Members

        public void StatusUpdate(BurnStatus status)
        {
            // Block counts become byte counts using 2048-byte sectors; for example, 10 blocks
            // written of 500 reports 20480 of 1024000 bytes.
            ProgressEventArgs evt = new ProgressEventArgs
            {
                State = status.DeviceState.ToString(),
                BytesDone = status.BlocksWritten * 2048L,
                TotalBytes = status.ImageSize * 2048L
            };
            OnReportProgress(evt);
        }

        public int OnLockedFile(System.Guid guid, string file)
        {
            LockedFileEventArgs e = new LockedFileEventArgs(file);
            if (this.LockedFile != null)
            {
                this.LockedFile(this, e);
            }

            // On Abort the error is recorded and the recorder stopped. WriteComplete is then
            // called as failed, which releases the wait in Create without writing the header.
            if (e.Result == LockedFileResult.Abort)
            {
                this.Error = new OperationCanceledException(Resources.LockedFileOperationAbortedMsg);
                discWriter.AbortOperation();
                WriteComplete(guid, true);
            }

            // The chosen result goes back to the recorder as its integer value; with no handler
            // attached it stays Retry.
            return (int)e.Result;
        }

        public void WriteComplete(System.Guid guid, bool failed)
        {
            Failed = failed;
            // On success the header must already exist, which Create ensures by building it before
            // the recorder starts. The header is written into the finished image file before the
            // event releases Create.
            if (!failed)
            {
                if (_Header == null)
                {
                    throw new NullReferenceException("Failed to write SDXHeader object is null");
                }
                _Header.WriteToFile(_project.ContainerSettings.FileName);
            }
            _event.Set();
        }

        public void EraseComplete(System.Guid guid, bool failed)
        {
        }

        public void VerifyComplete(System.Guid guid, bool failed)
        {
        }

        #endregion

        public event EventHandler<LockedFileEventArgs> LockedFile;

        /// <summary>
        /// Create a UDF package
        /// </summary>
        public override unsafe void Create()
        {
            //generate keys for container to be burned
            this.GenerateKeyIdentifier(KeyType.AES_128_128);

            // The key identifier must be generated first, because both the header and
            // GetEncryptionKey use it.
            _Header = new SDXHeader(this._keyIdentifier.ObjectId);
            _Header.mediaURL = _project.Info.Id.ServerName;
            _Header.sectorSize = 2048;
            _Header.mediaLabel = _project.MediaLabel;

            // The encryptor must be ready before the recorder starts, because every image buffer
            // passes through it in 2048-byte sectors matching the header.
            _ContainerCrypto.Setup(2048, this.GetEncryptionKey());

            // Offline data is built only when the project's mechanism has offline settings. It
            // uses an unprotected copy of the key, disposed when the using block ends, and is
            // stored both in the project's media contents and in the header.
            if (this.Project.DemMechanism != null && this.Project.DemMechanism.Offline != null)
            {
                using (Secret rawUnprotectedKey = _ContainerCrypto.KeyData.Copy().Unprotect())
                {
                    var serviceClient = TrayServiceFactory.CreateService();

                    var offlineInfo =
                        new MediaOfflineInformation(
                            serviceClient.UserAccountInfo, this.Project.DemMechanism.Offline, this.Project.MediaInfo.Id,
                            rawUnprotectedKey, this.Project.Info.Properties);

                    this.Project.MediaInfo.Contents.OfflineData = offlineInfo.GetOfflineData().ToArray(rawUnprotectedKey);
                    _Header.OfflineData = offlineInfo.ToArray();

                }
            }

            //generate package message and send to data source
            GenerateSwitchFolder();

            //create media
            discWriter = new RecorderControl(this);
            // Each buffer the recorder produces is encrypted in place by this handler before it is
            // written.
            discWriter.OnEncryptBuffer += new BinaryMagic.EncryptBufferEvent(discWriter_OnEncryptBuffer);

            RecorderControlJob burnTask = new RecorderControlJob
            {
                Action = RecorderAction.CreateImage,
                BurnProof = true,
                DiscFormat = DiscFormatType.ISO9660_UDF,
                File = _project.ContainerSettings.FileName,
                Project = this._project
            };
            discWriter.Start(burnTask);
            // Start returns before the job ends, so the wait is released only by WriteComplete,
            // and BurningUtc is set only after that.
            _event.WaitOne();
            _project.BurningUtc = DateTime.UtcNow;
        }

        #region IDisposable Members

        private bool _disposed = false;

        /// <summary>
        /// Cleanup runs once. When disposing, it releases the recorder if Create made one, and
        /// removes the temporary folder.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (discWriter != null)
                    {
                        discWriter.Dispose();
                    }
                    DeleteSwitchFolder();
                }
                _disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Generates a unique temporary folder to store the files in
        /// </summary>
        private void GenerateSwitchFolder()
        {
            // Example: base C:\Temp\ becomes C:\Temp\SwitchTemp\<guid>\, and the folder
            // C:\Temp\SwitchTemp\<guid>\Switch is created. The container file name then points to
            // the switch package file inside that folder.
            _tempPath.AppendFormat(@"{0}\{1}\", SwitchTempRoot, Guid.NewGuid());
            Directory.CreateDirectory(string.Format(@"{0}{1}", _tempPath, SwitchFolder));
            _project.ContainerSettings.FileName = string.Format(@"{0}{1}\{2}", _tempPath, SwitchFolder, SwitchPackageFileName);
        }

        /// <summary>
        /// Copy the specified file into the base folder
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destFileName"></param>
        public void CopyFileToRoot(string source, string destFileName)
        {
            // The destination is the Switch folder under the current temp path, so this belongs
            // after GenerateSwitchFolder. File.Copy without overwrite throws if the name already
            // exists there.
            File.Copy(source, string.Format(@"{0}{1}\{2}", _tempPath, SwitchFolder, destFileName));
        }

        

        private Secret GetEncryptionKey()
        {
            // AES-CBC is used unless the project's configuration is an encrypted CD configuration
            // that lists algorithms; in that case the first listed one is used.
            SectorEncryptionAlgorithm encryptionAlgorithm = SectorEncryptionAlgorithm.AesCbc;
            EncryptedCD_DEMConfiguration currentCfg;

            if (this.Project.DemMechanism != null && this.Project.DemMechanism.Configuration != null)
            {
                currentCfg = this.Project.DemMechanism.Configuration as EncryptedCD_DEMConfiguration;
                if (currentCfg != null)
                {
                    if (currentCfg.Algorithms != null && currentCfg.Algorithms.Length > 0)
                        encryptionAlgorithm = currentCfg.Algorithms[0];
                }
            }

            var tray = TrayServiceFactory.CreateService();

            // The temporary key is created for the identifier generated in Create, so
            // GenerateKeyIdentifier must have run first.
            AnnouncedKey localKey = tray.KeyManager.CreateTemporaryKey(this._keyIdentifier, encryptionAlgorithm);

            return localKey.Secret;
        }

        unsafe bool discWriter_OnEncryptBuffer(byte* buffer, uint size)
        {
            // Encrypts the buffer in place at the crypto's running offset; the buffer changes only
            // when its size is a multiple of 2048.
            _ContainerCrypto.EncryptBlock(buffer, (int)size);

            return true;
        }

        public void DeleteSwitchFolder()
        {
            try
            {
                // Deletes the GUID folder under the temp path once it exists. Before that the
                // temp path is still the base folder, such as the system temp folder, which stays.
                if (this._tempPath.ToString().Contains(SwitchTempRoot))
                    Directory.Delete(this._tempPath.ToString(), true);
            }
            catch
            {
                // Ignore errors on folder delete
            }
        }

        /// <summary>
        /// Abort cd writing
        /// </summary>
        internal void Abort()
        {
            // Stops the recorder that Create started, then removes the temporary folder.
            this.discWriter.AbortOperation();
            this.DeleteSwitchFolder();
        }
    }

    #region Burn task

    class DiscBurner : BasePackager, IBurnProgress
    {
        private readonly BurnClientServices _burnClientServices;
        /// <summary>
        /// The job that Create starts; it must be assigned before Create is called.
        /// </summary>
        public RecorderControlJob BurnTask;
        /// <summary>
        /// Id returned when the job starts; both progress cancellation and locked-file aborts
        /// target this operation.
        /// </summary>
        private Guid _currentOperationId;

        public DiscBurner(SDXProject project, IActiveDemResolver demResolver)
            : base(project, demResolver)
        {
            _burnClientServices = BurnClientServices.Create();
            // The service reports progress and completion back through this object's IBurnProgress
            // methods.
            _burnClientServices.Progress = this;
        }

        public event EventHandler<DiscBurnerEventArgs> OperationComplete;

        public event EventHandler<LockedFileEventArgs> LockedFile;

        #region IBurnProgress Members

        public void StatusUpdate(BurnStatus status)
        {
            ProgressEventArgs evt;

            // During verification, progress comes from the verify counters instead of the write
            // counters; both count 2048-byte blocks.
            if (status.DeviceState == DeviceState.VerifyingWriting)
            {
                evt = new ProgressEventArgs
                          {
                              State = status.DeviceState.ToString(),
                              BytesDone = status.VerifyProgress * 2048L,
                              TotalBytes = status.VerifyDataSize * 2048L
                          };
            }
            else
            {
                evt = new ProgressEventArgs
                      {
                          State = status.DeviceState.ToString(),
                          BytesDone = status.BlocksWritten * 2048L,
                          TotalBytes = status.ImageSize * 2048L
                      };
            }

            this.OnReportProgress(evt);

            // A progress handler may set Cancel, in which case the current operation is aborted
            // through the service.
            if (evt.Cancel)
            {
                _burnClientServices.Service.AbortOperation(_currentOperationId);
            }
        }

        public int OnLockedFile(System.Guid guid, string file)
        {
            LockedFileEventArgs evt = new LockedFileEventArgs(file);
            if (this.LockedFile != null)
            {
                this.LockedFile(this, evt);
            }

            // On Abort the current operation is aborted, the error recorded and a failed Burn
            // completion raised.
            if (evt.Result == LockedFileResult.Abort)
            {
                BurnClientServices.Create().Service.AbortOperation(this._currentOperationId);
                this.Error = new OperationCanceledException(Resources.LockedFileOperationAbortedMsg);
                this.WriteComplete(guid, true);
            }

            return (int)evt.Result;
        }

        public void WriteComplete(System.Guid guid, bool failed)
        {
            // Each completion callback raises OperationComplete, tagged with the kind of operation
            // that finished.
            this.OnOperationComplete(failed, guid, DiscOperation.Burn);
        }

        public void EraseComplete(System.Guid guid, bool failed)
        {
            this.OnOperationComplete(failed, guid, DiscOperation.Erase);
        }

        public void VerifyComplete(System.Guid guid, bool failed)
        {
            this.OnOperationComplete(failed, guid, DiscOperation.Verify);
        }

        #endregion

        public override void Create()
        {
            // Starts the job and returns at once; results arrive later through the IBurnProgress
            // callbacks.
            _currentOperationId = _burnClientServices.Start(this.BurnTask);
        }

        private void OnOperationComplete(bool failed, Guid id, DiscOperation operation)
        {
            if (this.OperationComplete != null)
            {
                this.OperationComplete(this, new DiscBurnerEventArgs(failed, id, operation));
            }
        }


    }

    #endregion
}
