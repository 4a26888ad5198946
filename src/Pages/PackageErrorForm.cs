/*
 * Shows the message of a failed container-creation item and lets the user choose how to go on.
 * Each button writes its choice into the args object the caller passed in, and every button also
 * closes the form with an OK result, so the choice travels back through that shared object.
 */
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Pages
{
  using System;
  using System.Windows.Forms;

  internal partial class PackageErrorForm : Form
  {
    private readonly ContainerCreateCancelEventArgs _eventArgs;

    public PackageErrorForm(ContainerCreateCancelEventArgs args)
    {
      InitializeComponent();

      _eventArgs = args;
      labelFileName.Text = _eventArgs.Exception.Message;
      // The tooltip repeats the full message because the label cuts long text off with an
      // ellipsis.
      toolTip.SetToolTip(labelFileName, labelFileName.Text);
    }

    private void buttonAbort_Click(object sender, EventArgs e)
    {
      _eventArgs.Result = CancelEventResult.Abort;
    }

    private void buttonSkip_Click(object sender, EventArgs e)
    {
      // The Skip button reports Cancel rather than a separate skip value.
      _eventArgs.Result = CancelEventResult.Cancel;
    }

    private void buttonRetry_Click(object sender, EventArgs e)
    {
      _eventArgs.Result = CancelEventResult.Retry;
    }

    private void buttonSkipAll_Click(object sender, EventArgs e)
    {
      _eventArgs.Result = CancelEventResult.SkipAll;
    }
  }
}
