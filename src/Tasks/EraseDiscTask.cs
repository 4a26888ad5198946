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

		public EraseDiscTask()
		{
			Page = _progressPage;
		}

		protected override void RunTask()
		{
			// No project is involved. The job always targets device 0 and uses a quick erase.
			var packager = new DiscBurner(null, null)
			{
				BurnTask = new RecorderControlJob
				{
					Device = 0,
					Action = RecorderAction.Erase,
					Quick = true
				}
			};

			packager.OperationComplete += Erase_OperationComplete;
			packager.Create();
			_progressPage.ProgressBarStyle = System.Windows.Forms.ProgressBarStyle.Marquee;
			_progressPage.State = "Erasing...";
			// Any completion from the burner releases the wait. The event args are not inspected.
			_event.WaitOne();
		}

		void Erase_OperationComplete(object sender, DiscBurnerEventArgs e)
		{
			_event.Set();
		}
	}
}
