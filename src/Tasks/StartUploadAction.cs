using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.ClientServer.CommonData.Common;
using Obrabex.Sdx.ClientServer.CSLib.cp.v1;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Transfers;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
  using System;
  using System.IO;

  /// <summary>
  /// Hands the container to the transfer service, which uploads it to the location's server; the
  /// progress is shown in the outbox.
  /// </summary>
  internal sealed class StartUploadAction : ActionElement
  {
    public bool Cancelled { get; set; }
    public Exception Error { get; private set; }
    public MediaInfo MediaInfo { get; set; }
    public DataExchangeMechanism DataExchangeMechanism { get; set; }
    public FileInfo ContainerFile { get; set; }
    public UploadLocation UploadLocation { get; set; }

    protected override void OnDoAction(EventArgs args)
    {
      try
      {
        TransferService.StartUpload(ContainerFile, MediaInfo, DataExchangeMechanism, UploadLocation.Server.Uri);
      }
      catch (Exception ex)
      {
        // A failure to start is kept in Error and reported on the summary page.
        Error = ex;
      }
      base.OnDoAction(args);
    }
  }
}
