/*
 * Wizard workflow that builds a package container, registers it with the tray service, opens an
 * email message carrying it, and ends on a summary page. The steps are added in that order, and
 * each step's BeforeActive handler decides from the creation task's outcome and the DEM
 * application whether the step runs. In FileTransfer mode the sent message's recipients and
 * subject are written back to the project and pushed to the tray service. A container written to a
 * temporary path is deleted when the workflow unloads.
 */
using System.ComponentModel;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.DemLibrary.Tasks;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.Project;
using System.Windows.Forms;
using Obrabex.Sdx.Common;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using CSData = Obrabex.Sdx.ClientServer.CommonData;

  internal class EmailAttachmentWorkflow : SdxContainerCreationWorkFlowBase
  {
    /// <summary>
    /// Set only when GetTempContainerPath picked the file name, so OnUnloaded deletes only
    /// containers that this workflow placed in the temporary location.
    /// </summary>
    private bool _temporaryFile;
    private readonly RegisterPackageAction _registerPackage = new RegisterPackageAction();
    private readonly SendEmailMessageTask _sendMessage = new SendEmailMessageTask();
    private readonly PageElement _summaryPage = new PageElement(new SummaryPage());

    public EmailAttachmentWorkflow()
    {
      _sendMessage.Sent += OnMessageSent;

      Initialize();
    }

    private void OnMessageSent(object sender, DEMMailSentEventArgs e)
    {
      // Only the FileTransfer application writes the recipients and subject back onto the project.
      // For other applications the sent event changes nothing.
      if (DemApplication == CSData.ClientPolicies.DEMApplication.FileTransfer)
      {
        MediaRecipients recipients = new MediaRecipients();
        recipients.AddRange(e.Recipients);
        Project.Recipients = recipients;
        
        // Use the subject line as the description, for tracking purposes
        Project.Description = e.Subject;
        try
        {
          var trayService = TrayServiceFactory.CreateService();
          // Update message tracking, via updating Media Properties in CP
          trayService.ServiceConnection.UpdateProperties(Project.MediaInfo.Id, Project.MediaInfo.Properties, null);
        }
        catch (Exception ex)
        {
          // This is non-critical
          Trace.WriteLine("[EmailAttachmentWorkflow:OnMessageSent] Failed to update properties");
          Trace.WriteLine(ex.ToString());
        }
      }
    }

    private string GetTempContainerPath()
    {
      // The file is named after the project label with a .switch extension, in a location the
      // creation task picks from the project size. For example, the label Report gives
      // Report.switch.
      string path = Path.Combine(CreateContainerTask.GetTempLocation(Wizard, Project.Size), Project.ProjectLabel + ".switch");
      _temporaryFile = true;

      return path;
    }

    private void Initialize()
    {
      Elements.Add(CreateContainerTask);
      Elements.Add(_registerPackage);
      Elements.Add(_sendMessage);
      Elements.Add(_summaryPage);

      _registerPackage.BeforeActive += RegisterBeforeActive;
      _sendMessage.BeforeActive += SendMessageBeforeActive;
      _summaryPage.BeforeActive += SummaryPageBeforeActive;
    }

    private void RegisterBeforeActive(object sender, CancelEventArgs e)
    {
      // Registration is skipped in Download mode, and SendMessageBeforeActive applies the same
      // test to the message step.
      e.Cancel = DemApplication == CSData.ClientPolicies.DEMApplication.Download;
    }

    private void SummaryPageBeforeActive(object sender, CancelEventArgs e)
    {
      PageElement element = sender as PageElement;

      // When AutoClose is on and creation neither failed nor was cancelled, the summary page is
      // skipped and the wizard closes with OK.
      if (AutoClose && AllTaskComplete())
      {
        e.Cancel = true;
        Wizard.DialogResult = DialogResult.OK;
        // close wizard
        Wizard.Close();
        return;
      }

      UpdateSummaryPage(element.Page as SummaryPage);
    }

    protected override void OnCreationTaskStarting(CancelEventArgs e)
    {
      base.OnCreationTaskStarting(e);

      // The base hook runs first and hands the project to the task. A file name chosen earlier is
      // kept; only an empty name is replaced by a temporary path, which also marks the file for
      // deletion on unload.
      if (string.IsNullOrEmpty(Project.ContainerSettings.FileName))
      {
        Project.ContainerSettings.FileName = GetTempContainerPath();
      }
    }

    protected override void OnCreationTaskComplete(EventArgs e)
    {
      // Registration counts as cancelled when creation was cancelled or failed. In that case its
      // OnDoAction returns without contacting the tray service.
      _registerPackage.Cancelled = CreateContainerTask.Cancelled || (CreateContainerTask.Error != null);
      if (!CreateContainerTask.Cancelled)
      {
        // After a failure without a cancel the project is still assigned, but the Cancelled flag
        // set above already stops registration.
        _registerPackage.Project = Project;
      }
    }

    private void SendMessageBeforeActive(object sender, CancelEventArgs e)
    {
      // The message step is dropped when creation was cancelled or failed, when registration was
      // cancelled, or when the application is Download.
      if (CreateContainerTask.Cancelled
        || _registerPackage.Cancelled
        || DemApplication == CSData.ClientPolicies.DEMApplication.Download
        || CreateContainerTask.Error != null)
      {
        e.Cancel = true;
        return;
      }

      // When the container exceeds the size limit, the step is not cancelled but none of its
      // inputs are set here. The summary page then offers to save the file instead.
      if (CreateContainerTask.ContainerSizeValid)
      {
        _sendMessage.ContainerPath = Project.ContainerSettings.FileName;
        _sendMessage.MediaId = Project.MediaInfo.Id;
        _sendMessage.Recipients = Project.Recipients.ToArray();

        // Get the message from the DEM policy
        var trayService = TrayServiceFactory.CreateService();
        // The subject, both bodies and Bcc come from the DEM policy text for this project.
        var textParameters = DemUtilities.GetDemText(Project, trayService.DEMPolicy);
        _sendMessage.HtmlBody = textParameters.HtmlMessage;
        _sendMessage.PlainBody = textParameters.PlainTextMessage;
        _sendMessage.Bcc = textParameters.Bcc;
        _sendMessage.Subject = textParameters.Subject;
      }
    }

    private void UpdateSummaryPage(SummaryPage page)
    {
      page.DownloadControl.Visible = false;
      page.ShowSendEmailNotification = false;

      // Checks run from creation error to registration error to size limit. The first one that
      // applies fills the page and returns, so at most one failure is listed.
      if (CreateContainerTask.Error != null)
      {
        page.AddSummaryItem(Resources.error1616, "There was a problem creating the container");
        page.AddSummaryItem(Resources.error1616, CreateContainerTask.Error.Message);
        return;
      }

      if (_registerPackage.Error != null)
      {
        page.AddSummaryItem(Resources.error1616, "There was a problem creating the container");
        page.AddSummaryItem(Resources.error1616, _registerPackage.Error.Message);
        return;
      }

      // An oversized container gets a save action, which copies the file through OnSavePackage.
      if (!CreateContainerTask.ContainerSizeValid)
      {
        page.AddSummaryItem(Resources.error1616, "Unable to send message");
        page.AddSummaryItem(Resources.error1616, "Message size exceeds email attachment limit");
        page.AddActionItem(Resources.disk_blue_edit, "Save package as file", OnSavePackage);
        return;
      }

      page.AddDefaultSummaryItems(CreateContainerTask.Duration, Project);

      if (_sendMessage.Created)
      {
        page.AddSummaryItem(Resources.check1616, "A new mail message was opened for sending");
      }
    }

    private bool AllTaskComplete()
    {
      // Only the creation task's outcome is checked here.
      return (CreateContainerTask.Error == null && !CreateContainerTask.Cancelled);
    }

    protected override void OnUnloaded(EventArgs args)
    {
      // Deletes only a container placed at the temporary path, and does so before the base unload
      // runs.
      if (_temporaryFile)
      {
        //Remove temporary file
        DeleteContainerFile();
      }

      base.OnUnloaded(args);
    }
  }
}
