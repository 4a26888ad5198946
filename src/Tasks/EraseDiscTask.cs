using System;
using System.Threading;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.DemLibrary.Packagers;
using Obrabex.Sdx.DemLibrary.Pages;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	sealed class EraseDiscTask : TaskElement
	{
		private readonly ProgressPage _progressPage = new ProgressPage();
		private readonly AutoResetEvent _event = new AutoResetEvent(false);
		private bool _failed;

		public int DeviceId;

		public EraseDiscTask()
		{
			Page = _progressPage;
		}

		protected override void RunTask()
		{
			// No project is involved. The job targets the chosen device and uses a quick erase.
			var packager = new DiscBurner(null, null)
			{
				BurnTask = new RecorderControlJob
				{
					Device = DeviceId,
					Action = RecorderAction.Erase,
					Quick = true
				}
			};

			packager.OperationComplete += Erase_OperationComplete;
			packager.Create();
			_progressPage.ProgressBarStyle = System.Windows.Forms.ProgressBarStyle.Marquee;
			_progressPage.State = "Erasing...";
			// Any completion from the burner releases the wait. A failed erase fails the task.
			_event.WaitOne();
			packager.Dispose();
			if (_failed)
				throw new Exception("Erasing Failed");
		}

		void Erase_OperationComplete(object sender, DiscBurnerEventArgs e)
		{
			_failed = e.Failed;
			_event.Set();
		}
	}
}
