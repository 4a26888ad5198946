/*
 * Copies the project's network files to a local temporary location and reports the copy on its
 * progress page through the INetworkCacheProgress callbacks. RunTask picks a location with room
 * for Project.Size and passes this task as the progress receiver. Disposal deletes the cache.
 */
using System;
using System.Windows.Forms;
using Obrabex.Sdx.Container;
using Obrabex.Sdx.Controls.Wizard;
using Obrabex.Sdx.ControlsLibrary;
using Obrabex.Sdx.DemLibrary.Pages;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Tasks
{
	sealed class CacheNetworkFilesTask : TaskElement, INetworkCacheProgress
	{
		public SDXProject Project;
		int _totalFiles;
		long _totalBytes;
		bool _disposed;
		private readonly ProgressPage _progressPage = new ProgressPage();

		public CacheNetworkFilesTask()
		{
			Page = _progressPage;
		}

		/// <summary>
		/// Stores the totals that UpdateProgess divides by and shows, so it has to be called before
		/// any progress update.
		/// </summary>
		public void Started(int totalFiles, long totalBytes)
		{
			_totalFiles = totalFiles;
			_totalBytes = totalBytes;
		}

		public void Complete() { }

		/// <summary>
		/// Turns bytes into a percentage and a status line, and returns the task's Cancelled flag
		/// to the caller.
		/// </summary>
		public bool UpdateProgess(int done, long bytesComplete)
		{
			//calculate progress
			// For example, 512 MB of 2 GB gives 0.25, which is shown as 25.
			double progress = (double)bytesComplete / _totalBytes;

			_progressPage.Progress = (int) (progress * 100);
			_progressPage.State = string.Format("{0} {1} of {2}",
				Resources.CachingMsg, SDXProject.FormatSize(bytesComplete), SDXProject.FormatSize(_totalBytes));
			_progressPage.Filename = string.Format(Resources.CachedFilesMsg, done, _totalFiles);
			_progressPage.ProgressBarStyle = ProgressBarStyle.Blocks;
			return Cancelled;
		}

		protected override void RunTask()
		{
			var tempLocation = SDXTempLocation.GetTempLocation(_progressPage, Project.Size);
			if (string.IsNullOrEmpty(tempLocation))
				throw new Exception(Resources.NoSuitableTempLocationMsg);
			Project.CacheNetworkFiles(tempLocation, this);
		}

		/// <summary>
		/// Deletes the network cache at most once, and only on an explicit Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
					if (Project != null)
						Project.DeleteNetworkCache();
				_disposed = true;
			}
		}
	}
}
