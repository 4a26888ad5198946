/*
 * Workflow holding a single empty action that closes the wizard as soon as the action completes,
 * so the workflow ends right after its only step.
 */
using Obrabex.Sdx.Controls.Wizard;

namespace Obrabex.Sdx.DemLibrary.WorkFlows
{
  using System;

  internal class PlainTextEmailWorkFlow : DemWizardWorkFlow
  {
    private readonly ActionElement _emptyAction = new ActionElement();

    public PlainTextEmailWorkFlow()
    {
      Elements.Add(_emptyAction);
      _emptyAction.Complete += ActionComplete;
    }

    private void ActionComplete(object sender, EventArgs e)
    {
      // ReSharper disable PossibleNullReferenceException
      Wizard.Close();
      // ReSharper restore PossibleNullReferenceException
    }
  }
}
