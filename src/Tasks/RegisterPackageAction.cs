/*
 * Wizard action that sends the project's media info to the tray service connection, unless
 * Cancelled was set beforehand. Project must be set before the action runs. Any failure is caught
 * and kept in Error instead of being thrown, so callers check Error afterwards.
 */
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;
using Obrabex.Sdx.Common;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
  using System;
  using System.Diagnostics;

  internal sealed class RegisterPackageAction : ActionElement
  {
    public SDXProject Project { get; set; }
    public bool Cancelled { get; set; }
    public Exception Error { get; private set; }

    protected override void OnDoAction(EventArgs args)
    {
      if (Cancelled)
      {
        // Returning here also skips base.OnDoAction.
        return;
      }
      Register();
      base.OnDoAction(args);
    }

    private void Register()
    {
      Trace.WriteLine(string.Format("[RegisterPackage] {0}", Project.MediaInfo.Id.MediaGuid));
      try
      {
        var mediaTask = new PackageTask()
                          {
                            MediaInfo = Project.MediaInfo,
                          };
        var trayService = TrayServiceFactory.CreateService();
        // Notify CP of package Media Id
        trayService.ServiceConnection.ProcessPackage(mediaTask);
      }
      catch (Exception ex)
      {
        // Error stays null when the call succeeds.
        Error = ex;
      }
    }
  }
}
