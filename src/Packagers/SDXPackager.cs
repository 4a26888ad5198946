/*
 * Writes a container file from the project and reports progress while the container writes it.
 * Create stamps a new media identity and gives a copied container a file-system info provider, the
 * KeyManager as key source and this object as progress sink. It then optionally adds offline data,
 * writes the file, optionally hashes it, and pushes the media parameters back to the resolver's
 * container copy. ShouldCancel serves as the progress callback: it turns container states into
 * ProgressEventArgs and returns the handlers' Cancel choice.
 */
namespace Obrabex.Sdx.DemLibrary.Packagers
{
    using System;
    using System.IO;

    using Obrabex.Common.Crypto;
    using Obrabex.Sdx.Common;
    using Obrabex.Sdx.Container;
    using Obrabex.Sdx.Project;
    using Obrabex.Sdx.ClientServer.CSLib;

    internal class SDXPackager : BasePackager, IProgressUpdate
    {
        #region Constructors

        /// <summary>
        /// Total for the progress bar. It starts as the project size and drops by the uncompressed
        /// length of each removed file node.
        /// </summary>
        private long _totalBytes;
        private long _totalBytesDone;

        public SDXPackager ( SDXProject project, IActiveDemResolver demResolver )
            : base ( project, demResolver )
        {
        }

        #endregion
        #region Methods

        public bool ShouldCancel ( ProgressInfo progressInfo )
        {
            var args = new ProgressEventArgs
            {
                TotalBytes = _totalBytes,
            };

            args.Operation = progressInfo.State;

            // Extra == 0 means we are a main file not a manifest or meta or whatever
            if (progressInfo.StreamInfo != null && progressInfo.StreamInfo.Extra == 0 )
            {
                // Only HeaderCompletePayload and ReadingPayload add to _totalBytesDone. Example:
                // with 1,000 bytes done, a WritingPayload chunk of 200 reports 1,200 but leaves
                // the count at 1,000; a later ReadingPayload of 500 raises it to 1,500.
                switch (progressInfo.State)
                {
                    case ContainerOperationState.StreamOpen:
                        // send the current filename to the progress bar
			            // multi select Transfer used to use Project.FileName 
                        args.Filename = progressInfo.StreamInfo.Node.Name;
                        break;

                    case ContainerOperationState.HeaderCompletePayload:
                        // File closed
                        _totalBytesDone += progressInfo.BytesRead;
                        break;

                    case ContainerOperationState.ReadingPayload:
                        // Normal
                        _totalBytesDone += progressInfo.BytesRead;
                        break;

                    case ContainerOperationState.WritingPayload:
                        // Each chunk
                        args.BytesDone = _totalBytesDone + progressInfo.BytesRead;
                        break;
                }

                OnReportProgress(args);
            }
            // Handlers ask for cancellation through args.Cancel. When the event is not raised, the
            // result is whatever a fresh ProgressEventArgs holds.
            return args.Cancel;
        }

        public event EventHandler<ContainerCreateCancelEventArgs> CreateError;

        public override void Create ()
        {
            // Must come first, because it sets _keyIdentifier and Project.Info.Id, which the
            // KeyManager and the SDXParameters below read.
            GenerateKeyIdentifier ( KeyType.MediaKey );
            using (var keyManager = new KeyManager(_keyIdentifier))
            {
                try
                {
                    _totalBytes = _project.Size;

                    var cc = _project.CopyContainer (false, true);
                    var container = cc.Container;

                    container.SDXParameters = new SDXParameters
                    {
                        MediaId = _project.Info.Id.MediaGuid,
                        OrganizationId = _project.Info.Id.OrganizationId, 
                        ServerName = _project.Info.Id.ServerName
                    };

                    var infoProv = new FileSystemInfoProvider();
                    infoProv.OpenError += Project_CreateError;
                    // Keeps the resolver's container copy in step by removing the matching source
                    // node. It also lowers the progress total, for example 10,000 less a removed
                    // 2,000-byte file gives 8,000; a node with no uncompressed length leaves the
                    // total alone.
                    infoProv.NodeRemoved += (o, a) =>
                        {
                            DemResolver.ContainerCopy.RemoveNode(
                                cc.GetSourceNodeId(a.Node.NodeId));

                            if(a.Node is IFileNode node)
                            {
                                if(node.LengthUncompressed != null)
                                {
                                    _totalBytes -= node.LengthUncompressed.Value;
                                }
                            }
                        };

                    container.InfoProvider = infoProv;
                    container.KeyRetrieval = keyManager;
                    container.ProgressUpdate = this;

                    container.MediaLabel = _project.ProjectLabel;

                    //Need to add the OfflineExtension to the extensions for the container so that the offline data is hashed and cannot be modified
                    if (this.Project.DemMechanism != null && this.Project.DemMechanism.Offline != null )
                    {
                        // The unprotected offline key is disposed when this block ends, after it
                        // has built the offline information and serialized the offline data.
                        using (Secret key = keyManager.GetOfflineKey().Unprotect())
                        {
                            ITrayServices services = TrayServiceFactory.CreateService ();
                            var offlineInfo = new MediaOfflineInformation (services.UserAccountInfo, this.Project.DemMechanism.Offline, this.Project.MediaInfo.Id, key, this.Project.Info.Properties);

                            offlineInfo.AddExtensions(container);
                            Project.MediaInfo.Contents.OfflineData = offlineInfo.GetOfflineData ().ToArray (key);
                        }
                    }

                    using (var fs = File.Create(_project.ContainerSettings.FileName))
                    {
                        container.Write(null, fs, ContainerWriteOptions.None);
                        _project.ContainerSettings.Length = fs.Length;
                        _project.ContainerSettings.Complete = true;

                        if (this.Project.DemMechanism != null && this.Project.DemMechanism.HashAlgorithms != ClientServer.CommonData.ClientPolicies.DEMHashAlgorithms.None )
                        {
                            // Rewinds the stream so hashing reads the file from its first byte,
                            // wherever Write left the position.
                            fs.Position = 0;
                            this.Project.MediaInfo.Contents.CalculateHashes(fs, this.Project.DemMechanism.HashAlgorithms);
                        }
                    }

                    // Runs only after a successful write, so the resolver's copy receives the
                    // parameters of a finished container.
                    UpdateMediaContents(container.SDXParameters);

                    _project.BurningUtc = DateTime.UtcNow;
                }
                catch (OperationCanceledException)
                {
                    // On cancellation or I/O failure the partly written file is deleted. Other
                    // exceptions keep the file but still mark it incomplete, and every case
                    // rethrows.
                    File.Delete(_project.ContainerSettings.FileName);
                    _project.ContainerSettings.Complete = false;
                    throw;
                }
                catch (IOException)
                {
                    File.Delete(_project.ContainerSettings.FileName);
                    _project.ContainerSettings.Complete = false;
                    throw;
                }
                catch (Exception)
                {
                    _project.ContainerSettings.Complete = false;
                    throw;
                }
            }
        }

        private void UpdateMediaContents(SDXParameters parameters)
        {
            System.Diagnostics.Trace.WriteLine("UpdateMediaContents");
            // The user entropy secret lives only for this call and is disposed after the project's
            // media contents are updated with it.
            using (Obrabex.Common.Crypto.Secret entropy = TrayServiceFactory.CreateService().Session.GetUserEntropy().Secret)
            {
                DemResolver.ContainerCopy.Container.SDXParameters = parameters;
                _project.UpdateMediaContents(DemResolver.ContainerCopy.Container, entropy);
            }
        }
        #endregion

        /// <summary>
        /// Forwards file-open errors from the info provider with their original sender; nothing
        /// happens when CreateError has no handlers.
        /// </summary>
        private void Project_CreateError ( object sender, ContainerCreateCancelEventArgs e )
        {
            if ( CreateError != null )
            {
                CreateError ( sender, e );
            }
        }
    }
}
