/*
 * Base for workflows that create a package container. It owns one creation task, passes the task's
 * Starting and Complete events on to overridable hooks, and offers a handler that copies the
 * finished package to a file the user chooses. The base starting hook hands the task the current
 * project and resolver, so an override that needs them set calls the base first.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Obrabex.Sdx.DemLibrary.Tasks;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
  using System;

  using CSData = Obrabex.Sdx.ClientServer.CommonData;

  internal abstract class SdxContainerCreationWorkFlowBase : DemWizardWorkFlow
  {
    private readonly CreateSdxContainerTask _task = new CreateSdxContainerTask();

    protected SdxContainerCreationWorkFlowBase()
    {
      _task.Starting += TaskStarting;
      _task.Complete += TaskComplete;
    }

    private void TaskComplete(object sender, EventArgs e)
    {
      OnCreationTaskComplete(e);
    }

    private void TaskStarting(object sender, CancelEventArgs e)
    {
      OnCreationTaskStarting(e);
    }

    protected virtual void OnCreationTaskStarting(CancelEventArgs e)
    {
      // Assigned each time the task starts, so the task gets whichever project and resolver the
      // workflow holds at that moment.
      _task.Project = Project;
      _task.DemResolver = DemResolver;
    }

    protected virtual void OnCreationTaskComplete(EventArgs e)
    {
    }

    /// <summary>
    /// Lets the user choose a file name and copies the package there.
    /// </summary>
    protected void OnSavePackage(object sender, EventArgs args)
    {
      // The dialog proposes the current container's file name and filters for .switch files.
      using (var dialog = new SaveFileDialog { FileName = Path.GetFileName(Project.ContainerSettings.FileName), Filter = "Packages (*.switch)|*.switch" })
      {
        if (dialog.ShowDialog(Wizard) == DialogResult.OK)
        {
          // The copy overwrites any existing file at the chosen path, and the original container
          // stays where it is.
          File.Copy(Project.ContainerSettings.FileName, dialog.FileName, true);
        }
      }
    }

    public CreateSdxContainerTask CreateContainerTask
    {
      get { return _task; }
    }
  }
}
