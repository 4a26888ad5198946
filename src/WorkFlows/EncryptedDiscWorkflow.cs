/*
 * Builds the encrypted-disc delivery as one fixed chain of wizard elements and wires their events,
 * so that the choices made on the disc page and the project reach each task just as it becomes
 * active or starts. BeforeActive handlers decide whether a step runs; Starting handlers copy in
 * its inputs. Failure is not stored but read back from the four disc tasks each time, so the skip
 * decisions and the summary always agree. OnLoaded is the only place the cache task gets its
 * project, and OnUnloaded releases the packager and the cached copies.
 */
using System.ComponentModel;
using System.Linq;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.DemLibrary.Tasks;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
  using System;

  /// <summary>
  /// The steps run in the order they are added: find a disc, erase it when it must be, copy the
  /// network files, build the encrypted image, burn it, register the package, then show the
  /// summary. A failed or cancelled step skips the steps that build on it.
  /// </summary>
  internal class EncryptedDiscWorkflow : DemWizardWorkFlow
  {
    private readonly DiscSelectionPage _discPage = new DiscSelectionPage();
    private readonly EraseDiscTask _eraseDisc = new EraseDiscTask();
    private readonly CacheNetworkFilesTask _cacheFiles = new CacheNetworkFilesTask();
    private readonly CreateDiscImageTask _createImage = new CreateDiscImageTask();
    private readonly BurnDiscTask _burnDisc = new BurnDiscTask();
    private readonly RegisterPackageAction _registerPackage = new RegisterPackageAction();
    private readonly SummaryPage _summaryPage = new SummaryPage();

    public EncryptedDiscWorkflow()
    {
      Elements.Add(new PageElement(_discPage));
      Elements.Add(_eraseDisc);
      Elements.Add(_cacheFiles);
      Elements.Add(_createImage);
      Elements.Add(_burnDisc);
      Elements.Add(_registerPackage);
      Elements.Add(new PageElement(_summaryPage));

      // Erasing is skipped unless it was ticked on the disc page.
      _eraseDisc.BeforeActive += (o, e) => e.Cancel = !_discPage.Erase;
      _cacheFiles.BeforeActive += SkipAfterFailure;
      _createImage.BeforeActive += SkipAfterFailure;
      _burnDisc.BeforeActive += SkipAfterFailure;
      _registerPackage.BeforeActive += RegisterBeforeActive;
      // The drive is read when the task starts, because the disc is chosen on the page only while
      // the wizard runs.
      _eraseDisc.Starting += (o, e) => _eraseDisc.DeviceId = _discPage.Disc.DeviceId;
      _createImage.Starting += CreateImageStarting;
      _burnDisc.Starting += BurnDiscStarting;
      _summaryPage.PageActive += SummaryPageActive;
    }

    /// <summary>
    /// The order matters: the summary reports the first task in this order that was cancelled or
    /// failed.
    /// </summary>
    private TaskElement[] Tasks
    {
      get { return new TaskElement[] { _eraseDisc, _cacheFiles, _createImage, _burnDisc }; }
    }

    private bool Failed
    {
      get { return Tasks.Any(t => t.Cancelled || t.Error != null); }
    }

    protected override void OnLoaded(EventArgs args)
    {
      base.OnLoaded(args);

      _discPage.ProjectSize = Project.Size;
      _cacheFiles.Project = Project;
    }

    private void SkipAfterFailure(object sender, CancelEventArgs e)
    {
      // Each later disc task checks again, so one failure skips all the rest: an error in the
      // cache task skips the image and the burn.
      e.Cancel = Failed;
    }

    private void RegisterBeforeActive(object sender, CancelEventArgs e)
    {
      _registerPackage.Project = Project;
      // The action is still activated; its own Cancelled flag is set instead, and its project is
      // set again on each activation.
      _registerPackage.Cancelled = Failed;
    }

    private void CreateImageStarting(object sender, CancelEventArgs e)
    {
      _createImage.Project = Project;
      _createImage.DemResolver = DemResolver;
    }

    private void BurnDiscStarting(object sender, CancelEventArgs e)
    {
      _burnDisc.Project = Project;
      // The disc is read from the page again, so the burn uses the drive that the erase used
      // unless the selection changed in between.
      _burnDisc.DeviceId = _discPage.Disc.DeviceId;
      _burnDisc.VerifyOnCompletion = _discPage.VerifyOnCompletion;
      _burnDisc.EjectOnCompletion = _discPage.EjectOnCompletion;
    }

    private void SummaryPageActive(object sender, EventArgs e)
    {
      // A disc carries no download address, so that control stays hidden in every case.
      _summaryPage.DownloadControl.Visible = false;

      // With the erase cancelled and the burn failed, the erase comes first, so the summary says
      // cancelled.
      var failure = Tasks.FirstOrDefault(t => t.Cancelled || t.Error != null);
      if (failure != null && failure.Cancelled)
      {
        _summaryPage.AddSummaryItem(Resources.error1616, "Writing the disc was cancelled");
      }
      else if (failure != null)
      {
        _summaryPage.AddSummaryItem(Resources.error1616, "Writing the disc failed");
        _summaryPage.AddSummaryItem(Resources.error1616, failure.Error.Message);
      }
      else
      {
        // An error in registering is only listed here: the register action is not in Tasks, so it
        // never makes Failed true.
        _summaryPage.AddDefaultSummaryItems(_createImage.Duration, Project);
        _burnDisc.UpdateSummaryPage(_summaryPage);
        if (_registerPackage.Error != null)
        {
          _summaryPage.AddSummaryItem(Resources.error1616, _registerPackage.Error.Message);
        }
      }
    }

    /// <summary>
    /// The image and the network copies are deleted once the wizard closes.
    /// </summary>
    protected override void OnUnloaded(EventArgs args)
    {
      // The packager is null when the image step never got to create one.
      if (_createImage.Packager != null)
      {
        _createImage.Packager.Dispose();
      }
      _cacheFiles.Dispose();

      base.OnUnloaded(args);
    }
  }
}
