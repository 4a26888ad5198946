/*
 * Base for tasks that build a container with a packager while a progress page shows bytes done,
 * the current file, the state and the time remaining. OnStarting sets TotalSize from Project.Size,
 * creates the CountdownTimer and starts the 500 ms UI timer. The packager's ReportProgress handler
 * writes _done, _currentFile, _currentState and timer marks into fields that UpdateUiTimerTick
 * reads on every tick. OnCancel sets _cancel, which goes back to the packager in the next report,
 * and both OnCancel and OnTaskComplete stop the two timers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Obrabex.Sdx.Common;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.ControlsLibrary;
using Obrabex.Sdx.DemLibrary.Packagers;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	internal abstract class CreateContainerTask : TaskElement
	{
		public SDXProject Project { get; set; }
		private Stopwatch _currentFileTimer = new Stopwatch();
		protected long _totalSize;
		public TimeSpan Duration
		{
			get { return _CountDownTimer.Elapsed; }
		}
		/// <summary>
		/// True when the configured container length is within the limit of the project's DEM
		/// mechanism.
		/// </summary>
		public bool ContainerSizeValid
		{
			get
			{
				var length = Project.ContainerSettings.Length;
				return length <= Project.DemMechanism.MaxContainerLength;
			}
		}

		public string GetTempLocation(IWin32Window parent, long size)
		{
			return SDXTempLocation.GetTempLocation(parent, size);
		}

		public long TotalSize
		{
			get
			{
				return _totalSize;
			}
			set
			{
				if (_totalSize != value)
				{
					_totalSize = value;
				}
			}
		}

		public IActiveDemResolver DemResolver { get; set; }

		protected bool _cancel;

		protected string _currentFile;
		protected string _currentState;

		protected long _done;
		protected CountdownTimer _CountDownTimer;

		protected readonly Timer _updateTimer;

		protected CreateContainerTask()
		{
			Page = _progressPage;
			_updateTimer = new Timer { Interval = 500 };
			_updateTimer.Tick += UpdateUiTimerTick;
		}

		protected readonly ProgressPage _progressPage = new ProgressPage();

		/// <summary>
		/// Clamps BytesDone to TotalBytes. A zero or negative BytesDone leaves _done unchanged.
		/// Create marks the countdown, Commit sets its done count and Rollback hands back the
		/// reported bytes. An empty filename keeps the last one shown.
		/// </summary>
		protected void packager_ReportProgress(object sender, ProgressEventArgs e)
		{
			TotalSize = e.TotalBytes;

			if (e.BytesDone > e.TotalBytes)
				_done = e.TotalBytes;
			else if (e.BytesDone > 0)
				_done = e.BytesDone;

			switch(e.Operation)
			{
				case ContainerOperationState.Create:
					_CountDownTimer.Mark();
					break;

				case ContainerOperationState.Commit:
					_CountDownTimer.Done = _done;
					break;

				case ContainerOperationState.Rollback:
					_CountDownTimer.Rollback(e.BytesDone);
					break;
			}

			if (!string.IsNullOrEmpty(e.Filename))
				_currentFile = e.Filename;

			_currentState = e.State;
			e.Cancel = _cancel;
		}

		/// <summary>
		/// The result is set to Retry before the dialog, which receives these event args, is shown
		/// on the UI thread.
		/// </summary>
		protected void packager_LockedFile(object sender, LockedFileEventArgs e)
		{
			e.Result = LockedFileResult.Retry;
			var errorDialog = new FileLockedForm(e);
			_progressPage.InvokeOnUIThread(errorDialog);
		}

		/// <summary>
		/// Example: 4 MB done of 10 MB sets a maximum of 10240 and a value of 4096. Once _done
		/// reaches the total, the bar switches to marquee and shows the completing message.
		/// </summary>
		protected virtual void UpdateUiTimerTick(object sender, EventArgs e)
		{
			int progress = (int)(_done / 1024);
			if (_totalSize <= _done)
			{
				_progressPage.ProgressBar.Style = ProgressBarStyle.Marquee;
				_progressPage.Information = "Completing package creation. This will only take a few moments...";
				_progressPage.Filename = string.Empty;
			}
			else
			{
				_progressPage.ProgressBar.Maximum = (int)(_totalSize / 1024);
				_progressPage.ProgressBar.Value = progress;
				_progressPage.Filename = _currentFile;
				_progressPage.State = _currentState;
				_progressPage.Information = GetEstimatedTime();
			}
		}

		protected static string FormattedTime(TimeSpan remaining)
		{
			return string.Format("About {0} remaining.", CommonToolBox.FormatTimeSpan(remaining));
		}

		/// <summary>
		/// Gives an estimate only after some bytes are done and more than one second remains, and
		/// it adds one second to the shown time. Otherwise it returns the wait message.
		/// </summary>
		public string GetEstimatedTime()
		{
			if (_done > 0)
			{
				var span = _CountDownTimer.Remaining;
				if(span.TotalSeconds > 1)
					return FormattedTime(_CountDownTimer.Remaining.Add(TimeSpan.FromSeconds(1)));
			}
			return "Please wait...";
		}
		#region Events

		protected override void OnCancel(WorkFlowElementCancelEventArgs args)
		{
			_cancel = true;
			_updateTimer.Stop();
			_CountDownTimer.Stop();
			base.OnCancel(args);
		}
		/// <summary>
		/// Does nothing if a base handler cancelled. _CountDownTimer is created here, so the
		/// progress handler and GetEstimatedTime rely on this having run.
		/// </summary>
		protected override void OnStarting(CancelEventArgs args)
		{
			base.OnStarting(args);
			if (args.Cancel) return;
			TotalSize = Project.Size;
			_CountDownTimer = CountdownTimer.StartNew(TotalSize);
			_progressPage.ProgressBar.Minimum = _progressPage.ProgressBar.Value = 0;
			_progressPage.ProgressBar.Maximum = (int)(TotalSize / 1024);
			_updateTimer.Start();
		}
		protected override void OnTaskComplete(EventArgs args)
		{
			base.OnTaskComplete(args);
			_updateTimer.Stop();
			_CountDownTimer.Stop();
		}
		#endregion
	}
}
