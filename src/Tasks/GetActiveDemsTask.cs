/*
 * Wizard task that shows a marquee progress page while an injected resolver scans the project's
 * files, then exposes the resolver's result as Dems. The resolver's ScanFile event rewrites the
 * page text with each file name, and RunTask calls Resolve. Cancelling the task passes the cancel
 * on to the resolver before the base handling runs.
 */
using System.ComponentModel;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
  using System;

  internal sealed class GetActiveDemsTask : TaskElement
  {
    private readonly SDXProject _project;
    private readonly IActiveDemResolver _demResolver;
    private readonly ProgressPage _progressPage = new ProgressPage();

    public GetActiveDemsTask(SDXProject project, IActiveDemResolver demResolver)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }
      if (demResolver == null)
      {
        throw new ArgumentNullException("demResolver");
      }
      _demResolver = demResolver;
      // Subscribed in the constructor, so scan updates reach the progress page whenever this
      // resolver raises them.
      _demResolver.ScanFile += OnScanFile;
      _project = project;

      Page = _progressPage;
      _progressPage.ProgressBarStyle = System.Windows.Forms.ProgressBarStyle.Marquee;
      _progressPage.Information = "Scanning files. Please wait...";
      _progressPage.WizardTitle = "Verifying Package";
      _progressPage.WizardDescription = "Please wait while your files are verified and scanned...";
    }

    private void OnScanFile(object sender, ScanFileEventArgs e)
    {
      _progressPage.Information = "Scanning file " + e.FileNode.Name;
    }

    public ActiveDEMInfo Dems
    {
      // Reads straight from the resolver, so the value reflects whatever Resolve has produced by
      // the time it is read.
      get { return _demResolver.ActiveDEMInfo; }
    }

    protected override void RunTask()
    {
      _demResolver.Resolve();
    }

    protected override void OnProcessChanged(ProgressChangedEventArgs args)
    {
      base.OnProcessChanged(args);
    }

    protected override void OnCancel(WorkFlowElementCancelEventArgs args)
    {
      if (_demResolver != null)
      {
        _demResolver.Cancel();
      }

      base.OnCancel(args);
    }
  }
}
