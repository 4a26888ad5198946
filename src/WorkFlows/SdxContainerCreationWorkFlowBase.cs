using System.ComponentModel;
using Obrabex.Sdx.DemLibrary.Tasks;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
  using System;

  using CSData = Obrabex.Sdx.ClientServer.CommonData;

  internal abstract class SdxContainerCreationWorkFlowBase : DemWizardWorkFlow
  {
    /// <summary>
    /// Each workflow has one task instance, and its Starting and Complete events are forwarded to
    /// the virtual hooks below.
    /// </summary>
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

    /// <summary>
    /// This runs as the task is about to start, so the task gets the workflow's Project and
    /// DemResolver as they are at that moment, not at construction.
    /// </summary>
    protected virtual void OnCreationTaskStarting(CancelEventArgs e)
    {
      _task.Project = Project;
      _task.DemResolver = DemResolver;
    }

    protected virtual void OnCreationTaskComplete(EventArgs e)
    {
    }

    protected void OnSavePackage(object sender, EventArgs args)
    {
    }

    public CreateSdxContainerTask CreateContainerTask
    {
      get { return _task; }
    }
  }
}
