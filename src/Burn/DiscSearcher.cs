/*
 * Searches the optical recorders on a background worker and shows in this control the best disc it
 * finds for a project of a given size, telling subscribers through DiscChanged. Search raises
 * DiscChanged with empty args, shows a progress state and starts a BackgroundWorker. The worker's
 * Get_Discs fills _devices and _discs under _lock, and UpdateUI then applies a fixed order of
 * preference. When it finds a write-once disc or no disc at all, it enables timerRefresh, which
 * ticks every 3500 ms and searches again. The search therefore repeats until a writable or
 * erasable disc is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obrabex.Sdx.Burn;
using Obrabex.Sdx.DemLibrary.Properties;
using Obrabex.Sdx.Project;

namespace Obrabex.Sdx.DemLibrary.Burn
{
	#region DiscChangedEventArgs Class

	/// <summary>
	/// Carries the result of a search. Empty args, with Disc null, mean that no usable disc is
	/// chosen. Erase marks a disc that must be erased before use, and ShowRefresh is set only when
	/// a disc was chosen.
	/// </summary>
	public class DiscChangedEventArgs : EventArgs
	{
		public DiscInRecorder Disc;
		public bool Erase;
		public bool ShowRefresh;
	}

	#endregion
}

namespace Obrabex.Sdx.DemLibrary.Burn
{
	public partial class DiscSearcher : UserControl
	{
		/// <summary>
		/// Backing delegate for DiscChanged. It is null while nobody subscribes, so every raise
		/// checks it first.
		/// </summary>
		private EventHandler<DiscChangedEventArgs> _discChanged;
		public event EventHandler<DiscChangedEventArgs> DiscChanged
		{
			add { _discChanged += value; }
			remove { _discChanged -= value; }
		}

		public DiscSearcher()
		{
			InitializeComponent();
		}

		private readonly List<DiscInRecorder> _discs = new List<DiscInRecorder>();
		private readonly object _lock = new object();
		private readonly List<OpticalDevice> _devices = new List<OpticalDevice>();
		private BackgroundWorker _worker;
		private long _projectSize;

		/// <summary>
		/// Stores the size that UpdateUI compares against and formats into its messages. Searches
		/// started later by the timer reuse this stored value.
		/// </summary>
		public void Search(long projectSize)
		{
			_projectSize = projectSize;
			Search();
		}

		/// <summary>
		/// Needs a prior Search, because _worker is only created there. Get_Discs checks the
		/// request only after every recorder has been queried, so a cancel throws the result away
		/// rather than cutting the query short.
		/// </summary>
		public void Cancel()
		{
			_worker.CancelAsync();
		}

		/// <summary>
		/// The empty event comes first so that subscribers drop any previously chosen disc while
		/// the new search runs. Each call builds a fresh worker and replaces the reference to the
		/// old one.
		/// </summary>
		private void Search()
		{
			if (_discChanged != null)
				_discChanged(this, new DiscChangedEventArgs());

			pictureBoxDisc.Image = Resources.progress_indicator_big;
			labelTitle.Text = Resources.Searching;
			labelAdditional.Text = Resources.PleaseWait;
			_worker = new BackgroundWorker { WorkerSupportsCancellation = true };
			_worker.DoWork += Get_Discs;
			_worker.RunWorkerCompleted += UpdateUI;
			_worker.RunWorkerAsync();
		}

		/// <summary>
		/// Picks one disc in three passes, and each pass returns at its first match. Example: for a
		/// 4000 MB project with an erasable 8000 MB disc listed before a blank writable 4700 MB
		/// disc, the writable disc wins because its pass runs first. The comparisons are strict, so
		/// a disc exactly the project's size is rejected.
		/// </summary>
		private void UpdateUI(object sender, RunWorkerCompletedEventArgs e)
		{
			// A cancelled search leaves the control showing the searching state set by Search.
			if (e.Cancelled)
				return;

			foreach (var disc in _discs)
				if (disc.Writeable && disc.Blank && disc.Size > _projectSize)
				{
					SetWritableDisc(disc);
					return;
				}

			foreach (var disc in _discs)
				if (disc.Eraseable && disc.Size > _projectSize)
				{
					SetEraseableDisc(disc);
					return;
				}

			// Reached only when no disc passed the size checks. The first disc of a write-once
			// type is reported whatever its size or contents, and any other leftover disc falls
			// through to SetNoDiscs.
			foreach (var disc in _discs)
				switch (disc.DiscType)
				{
					case DiscType.BD_R:
					case DiscType.BD_R_DL:
					case DiscType.CD_R:
					case DiscType.DVD_R:
					case DiscType.DVD_R_DL:
					case DiscType.DVD_PLUS_R:
					case DiscType.DVD_PLUS_R_DL:
						SetNonWritableDisc(disc);
						return;
				}
			SetNoDiscs();
		}

		/// <summary>
		/// Gets the recorder's display name by matching the disc's DeviceId against _devices. The
		/// labels and the event run inside Invoke, on the control's thread.
		/// </summary>
		private void SetWritableDisc(DiscInRecorder disc)
		{
			var device = _devices.Find(x => x.Id == disc.DeviceId).DisplayName;
			this.Invoke(delegate
			            	{
			            		labelTitle.Text = Resources.WritableDiscFoundTitle;
			            		pictureBoxDisc.Image = Resources.cd_burn3232;
			            		labelAdditional.Text = string.Format(Resources.WritableDiscFoundMsg, device);
								if (_discChanged != null)
									_discChanged(this, new DiscChangedEventArgs{ Disc = disc, ShowRefresh = true });
			            	});
		}

		private void SetEraseableDisc(DiscInRecorder disc)
		{
			var device = _devices.Find(x => x.Id == disc.DeviceId).DisplayName;
			this.Invoke(delegate
			            	{
			            		labelTitle.Text = Resources.EraseableDiscFoundTitle;
			            		pictureBoxDisc.Image = Resources.cd_burn3232;
			            		labelAdditional.Text = string.Format(Resources.EraseableDiscFoundMsg, device);
								// Erase is set here so that subscribers know the disc must be
								// erased before burning.
								if (_discChanged != null)
									_discChanged(this, new DiscChangedEventArgs { Disc = disc, Erase=true, ShowRefresh = true });
			            	});
		}

		private void SetNonWritableDisc(DiscInRecorder disc)
		{
			var device = _devices.Find(x => x.Id == disc.DeviceId).DisplayName;
			this.Invoke(delegate
			            	{
			            		labelTitle.Text = string.Format(Resources.NonWritableDiscsFoundTitle, device);
			            		pictureBoxDisc.Image = Resources.cd_delete;
			            		labelAdditional.Text = string.Format(Resources.NonWritableDiscsFoundMsg, SDXProject.FormatSize(_projectSize));
			            	});

			if (_discChanged != null)
				_discChanged(this, new DiscChangedEventArgs());

			// Restarts polling. timerRefresh_Tick will search again after the interval.
			timerRefresh.Enabled = true;
		}

		private void SetNoDiscs()
		{
			this.Invoke(delegate
			            	{
			            		labelTitle.Text = Resources.NoDiscsFoundTitle;
			            		pictureBoxDisc.Image = Resources.cd_delete;
			            		labelAdditional.Text = string.Format(Resources.NoDiscsFoundMsg, SDXProject.FormatSize(_projectSize));
			            	});

			if (_discChanged != null)
				_discChanged(this, new DiscChangedEventArgs());

			timerRefresh.Enabled = true;
		}

		/// <summary>
		/// Runs on the worker thread. The lock stops two overlapping searches from interleaving
		/// their clearing and filling of the shared lists. One disc is queried per recorder, so
		/// _discs follows the order of _devices.
		/// </summary>
		private void Get_Discs(object sender, DoWorkEventArgs e)
		{
			lock (_lock)
			{
				_discs.Clear();
				_devices.Clear();
				var service = BurnClientServices.Create();
				_devices.AddRange(service.Service.GetRecorders());
				_discs.Clear();
				foreach (var opticalDevice in _devices)
					_discs.Add(service.Service.GetDiscInRecorder(opticalDevice.Id));
				// A search cancelled meanwhile completes as cancelled, so UpdateUI shows no result.
				e.Cancel = ((BackgroundWorker) sender).CancellationPending;
			}
		}

		/// <summary>
		/// The timer is disabled before searching so that it cannot tick during the new search.
		/// Only a write-once or no-disc outcome enables it again.
		/// </summary>
		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			timerRefresh.Enabled = false;
			Search();
		}
	}
}
