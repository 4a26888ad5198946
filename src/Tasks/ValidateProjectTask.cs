using System;
using System.IO;
using System.Windows.Forms;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	/// <summary>
	/// Checks the project before the delivery mechanisms are fetched: it must hold files, and each
	/// source must still be readable. A failure says why on the page and in a message box.
	/// </summary>
	internal sealed class ValidateProjectTask : TaskElement
	{
		private readonly SDXProject _project;
		private readonly ProgressPage _progressPage = new ProgressPage();

		public ValidateProjectTask(SDXProject project)
		{
			_project = project;
			Page = _progressPage;
			_progressPage.ProgressBarStyle = ProgressBarStyle.Marquee;
			_progressPage.WizardTitle = "Verifying Package";
			_progressPage.WizardDescription = "Please wait while your files are checked...";
		}

		public ValidateResult Result { get; private set; }

		protected override void RunTask()
		{
			Result = Validate();
		}

		private ValidateResult Validate()
		{
			if (_project.FileCount == 0)
				return Fail("The package holds no files.");

			foreach (var file in _project.Files)
			{
				if (Cancelled)
					return ValidateResult.Cancelled;

				_progressPage.Information = "Checking file " + file.Name;
				try
				{
					using (File.OpenRead(SourceFileInfo.Load(file.Extra).SourceLocation))
					{
					}
				}
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					return Fail(string.Format("The file {0} cannot be read: {1}", file.Name, ex.Message));
				}
			}
			return Cancelled ? ValidateResult.Cancelled : ValidateResult.Succeeded;
		}

		private ValidateResult Fail(string reason)
		{
			_progressPage.Information = reason;
			// The wizard leaves the page as soon as the task ends, so the reason is told in a message
			// box over it too.
			_progressPage.Invoke(new Action(() => MessageBox.Show(_progressPage.Wizard, reason, "Verifying Package", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
			return ValidateResult.Failed;
		}
	}
}
