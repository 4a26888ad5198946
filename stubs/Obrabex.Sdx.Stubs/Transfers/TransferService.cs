// Stand-in for the upload server and the client's transfer queue (Obrabex.Sdx.Transfers): an
// upload copies the package to the folder that a file: Uri names, and is listed in the outbox.
using System;
using System.Collections.Generic;
using System.IO;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;

namespace Obrabex.Sdx.Transfers
{
    public static class TransferService
    {
        public static readonly List<string> Uploads = new List<string>();

        /// <summary>
        /// Uploads the package to the target and sets the media's download address.
        /// </summary>
        public static void StartUpload(FileInfo container, MediaInfo mediaInfo, DataExchangeMechanism mechanism, Uri target)
        {
            if (!target.IsFile)
                throw new InvalidOperationException(string.Format("The upload server {0} cannot be reached", target));

            string folder = target.LocalPath;
            Directory.CreateDirectory(folder);
            string uploaded = Path.Combine(folder, container.Name);
            container.CopyTo(uploaded, true);
            mediaInfo.Properties.DownloadUrl = new Uri(uploaded).AbsoluteUri;
            lock (Uploads)
            {
                Uploads.Add(string.Format("{0:u}  {1}  {2}  uploaded to {3}", DateTime.Now, mechanism.Name, container.Name, mediaInfo.Properties.DownloadUrl));
            }
        }
    }
}
