/*
 * Burns the project to the disc in one recorder and blocks the task thread until the burner
 * reports the end. RunTask builds a finalized, burn-proof ISO write job for DeviceId, hooks up the
 * progress, locked-file and completion handlers, starts DiscBurner and waits on _event.
 * Packager_OperationComplete records the failure flags and signals _event at the right point. A
 * failed write throws, while a failed verify only shows in UpdateSummaryPage.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.DemLibrary.Packagers;
using Obrabex.Sdx.DemLibrary.Pages;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	sealed class BurnDiscTask : CreateContainerTask
	{
		public bool WriteFailed { get; private set; }
		public bool VerifyFailed { get; private set; }
		public int BurnCount { get; private set; }

		/// <summary>
		/// These are set by the caller before the task runs and are copied into the
		/// RecorderControlJob.
		/// </summary>
		public bool EjectOnCompletion;
		public bool VerifyOnCompletion;
		public int DeviceId;

		/// <summary>
		/// Auto-reset, so one Set releases the single WaitOne in RunTask and the event then returns
		/// to unsignalled.
		/// </summary>
		readonly AutoResetEvent _event = new AutoResetEvent(false);

		protected override void RunTask()
		{
			using (var packager = new DiscBurner(Project, null))
			{
				packager.BurnTask = new RecorderControlJob
				{
					Project = Project,
					Action = RecorderAction.Write,
					BurnProof = true,
					Device = DeviceId,
					Finalize = true,
					DiscFormat = DiscFormatType.Iso,
					EjectOnCompletion = EjectOnCompletion,
					Verify = VerifyOnCompletion
				};

				packager.ReportProgress += packager_ReportProgress;
				packager.LockedFile += packager_LockedFile;
				packager.OperationComplete += Packager_OperationComplete;
				packager.Create();
				// Blocks until Packager_OperationComplete signals. BurnCount grows only after a
				// write that did not fail.
				_event.WaitOne();

				if(WriteFailed)
					throw new Exception("Burning Failed");
				BurnCount++;

			}
		}

		/// <summary>
		/// Clamps _done to TotalSize before converting to KB. Example: 3 MB done of 2 MB gives a
		/// value of 2048 with a maximum of 2048. _currentState must hold a DeviceState name,
		/// because Enum.Parse is applied to it. Underscores become spaces for display.
		/// </summary>
		protected override void UpdateUiTimerTick(object sender, EventArgs e)
		{
			int progress = (int)((_done > TotalSize ? TotalSize : _done) / 1024);
			_progressPage.ProgressBar.Maximum = (int)(TotalSize / 1024);
			_progressPage.ProgressBar.Value = progress >= 0 ? progress : 0;
			_progressPage.Filename = _currentFile;

			if(!string.IsNullOrEmpty(_currentState) && DeviceState.PendingBurn == (DeviceState)Enum.Parse(typeof(DeviceState), _currentState))
			{
				_progressPage.ProgressBar.Style = ProgressBarStyle.Marquee;
				_progressPage.Information = "Please wait...";
			}
			else
			{
				_progressPage.ProgressBar.Style = ProgressBarStyle.Blocks;
				_progressPage.Information = GetEstimatedTime();
			}
			if (!string.IsNullOrEmpty(_currentState))
				_progressPage.State = _currentState.Replace("_", " ");
		}

		/// <summary>
		/// With verify requested, a successful burn does not release the wait. The Verify
		/// completion releases it instead, and a failed burn releases it at once.
		/// </summary>
		void Packager_OperationComplete(object sender, DiscBurnerEventArgs e)
		{
			switch(e.Operation)
			{
				case DiscOperation.Burn:
					WriteFailed = e.Failed;
					if (WriteFailed)
						_event.Set();
					else
						if (VerifyOnCompletion == false)
							_event.Set();
					break;
				case DiscOperation.Verify:
					VerifyFailed = e.Failed;
					_event.Set();
					break;
			}
		}

		/// <summary>
		/// Adds an item only when verify was requested.
		/// </summary>
		public void UpdateSummaryPage(SummaryPage summaryPage)
		{
			if(VerifyOnCompletion == true)
			{
				if (!VerifyFailed)
					summaryPage.AddSummaryItem(global::Obrabex.Sdx.DemLibrary.Properties.Resources.check1616, "Disc verified successfully.");
				else
					summaryPage.AddSummaryItem(global::Obrabex.Sdx.DemLibrary.Properties.Resources.warning1616, "Disc verification failed.");
			}
		}
	}
}
