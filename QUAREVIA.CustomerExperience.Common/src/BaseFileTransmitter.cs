/*
 * Sends files on a BackgroundWorker through a transmission step that subclasses supply.
 * TransmitAsync hands the file data to the worker, whose DoWork handler names the thread and calls
 * TransmitInternal. Subclasses report progress through ReportProgress and check
 * IsCancellationPending, throwing OperationCanceledException to stop. Subscribers to
 * TransmissionProgressChanged and TransmissionCompleted are attached directly to the worker's own
 * events.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using log4net;

using QUAREVIA.Framework.Core.Utility;


namespace QUAREVIA.CustomerExperience.Common.Upload
{
	/// <summary>
	/// Template that can  send files asynchronously with progress reporting.
	/// </summary>
	public abstract class BaseFileTransmitter : Component
	{
		/// <summary>
		/// BackgroundWorker throws on ReportProgress or CancelAsync unless these flags are set.
		/// </summary>
		protected BaseFileTransmitter()
		{
			_worker.WorkerSupportsCancellation = true;
			_worker.WorkerReportsProgress = true;

			_worker.DoWork += workerDoWork;
		}

		public event ProgressChangedEventHandler TransmissionProgressChanged
		{
			add { _worker.ProgressChanged += value; }
			remove { _worker.ProgressChanged -= value; }
		}

		public event RunWorkerCompletedEventHandler TransmissionCompleted
		{
			add { _worker.RunWorkerCompleted += value; }
			remove { _worker.RunWorkerCompleted -= value; }
		}

		public bool IsBusy { [DebuggerStepThrough] get { return _worker.IsBusy; } }
		protected bool IsCancellationPending { [DebuggerStepThrough] get { return _worker.CancellationPending; } }

		/// <summary>
		/// Throws InvalidOperationException if a transmission is still running.
		/// </summary>
		public void TransmitAsync(object fileData)
		{
			_worker.RunWorkerAsync(fileData);
		}

		public void CancelTransmissionAsync()
		{
			if (IsBusy)
				_worker.CancelAsync();
		}

		/// <summary>
		/// A cancellation exception sets e.Cancel so completion handlers see Cancelled; any other
		/// exception reaches them as Error.
		/// </summary>
		private void workerDoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				Util.TrySetCurrentThreadName("File Transmitter");

				TransmitInternal(e.Argument);
			}
			catch (OperationCanceledException)
			{
				e.Cancel = true;

				Log.Info("File transmission cancelled.");
			}
		}

		protected void ReportProgress(int percentProgress, object item = null)
		{
			_worker.ReportProgress(percentProgress, item);
		}

		protected void ReportCompleted()
		{
			ReportProgress(100);
		}

		protected abstract void TransmitInternal(object fileData);

		protected override void Dispose(bool isDisposing)
		{
			if (_isDisposed)
				return;

			if (isDisposing)
			{
				_worker.DoWork -= workerDoWork;
				_worker.Dispose();
			}

			base.Dispose(isDisposing);

			_isDisposed = true;
		}

		#region -- Data --

		private readonly BackgroundWorker _worker = new BackgroundWorker();
		private bool _isDisposed;
		#endregion
	}
}
