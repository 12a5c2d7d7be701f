/*
 * Downloads a file through a shared RLAWebClient while a modal progress dialog is shown.
 * DownloadFile opens the dialog, and the dialog's Load event starts a BackgroundWorker that runs
 * the blocking download. The web client's progress and completion events update the dialog and
 * record success. On success the worker closes the dialog by setting its DialogResult, and closing
 * the dialog in any way asks the client to cancel. Handlers are attached to the client for each
 * download and detached when the worker completes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace RLACommon
{
	public class FileDownloader
	{
		#region Private things

		/// <summary>
		/// Bundles the download parameters into one object because BackgroundWorker.RunWorkerAsync
		/// takes a single argument.
		/// </summary>
		private class DownloadWorkerArg
		{
			public object JsonQuery { get; private set; }
			public bool IsChatQuery { get; private set; }
			public string FilePath { get; private set; }

			public DownloadWorkerArg(object jsonQuery, bool isChatQuery, string filePath)
			{
				JsonQuery = jsonQuery;
				IsChatQuery = isChatQuery;
				FilePath = filePath;
			}
		}

		private RLAWebClient fWebCl;
		private Form _parentForm;
		private ProgressDialog fProgressDlg;
		private DateTime fDownloadStartTime;
		private DateTime fDownloadLastUpdateTime;

		private string _serverToken;
		private string _serverSecret;
		private string _serverScript;
		private bool _downloadSuccess;

		#endregion

		/// <summary>
		/// Returns null instead of throwing when the client, the form or any server value is
		/// missing, so callers must check the result.
		/// </summary>
		public static FileDownloader Create(RLAWebClient baseWebClient, string serverToken, string serverSecret, string serverScript, Form parentForm)
		{
			if (baseWebClient == null || parentForm == null)
				return null;
			if (string.IsNullOrWhiteSpace(serverToken))
				return null;
			if (string.IsNullOrWhiteSpace(serverSecret))
				return null;
			if (string.IsNullOrWhiteSpace(serverScript))
				return null;
			return new FileDownloader(baseWebClient, serverToken, serverSecret, serverScript, parentForm);
		}

		private FileDownloader(RLAWebClient baseWebClient, string serverToken, string serverSecret, string serverScript, Form parentForm)
		{
			fWebCl = baseWebClient;
			_serverToken = serverToken;
			_serverSecret = serverSecret;
			_serverScript = serverScript;
			_parentForm = parentForm;
		}

		/// <summary>
		/// Blocks until the dialog closes. It returns the flag set by FileDownloadCompleted, not
		/// the dialog result.
		/// </summary>
		public bool DownloadFile(object jsonQuery, bool isChatQuery, string filePath)
		{
			string fileDesc = Path.GetFileName(filePath);
			_downloadSuccess = false;
			using (fProgressDlg = new ProgressDialog(_parentForm.Icon, 0, 1000, fileDesc))
			{
				fProgressDlg.Tag = fileDesc;					// store fileDesc here, it's needed in event routines
				fProgressDlg.Text = string.Format(ASLang.Translate("~Downloading_file_0_0_"), 0);

				// Starting the download from Load ties it to the dialog being shown, and the modal
				// loop keeps the UI responsive while the worker runs.
				fProgressDlg.Load += (a, b) =>
				{
					Download(jsonQuery, isChatQuery, filePath);
				};
				fProgressDlg.FormClosed += (a, b) =>
				{
					fWebCl?.CancelDownload();
				};

				fProgressDlg.ShowDialog(_parentForm);
			}
			// Clearing the field makes progress events that arrive after the dialog is gone return
			// early.
			fProgressDlg = null;
			return _downloadSuccess;
		}

		private void Download(object jsonQuery, bool isChatQuery, string filePath)
		{
			if (jsonQuery == null)
				return;
			if (string.IsNullOrEmpty(filePath))
				return;

			BackgroundWorker downloadWorker = new BackgroundWorker();
			downloadWorker.DoWork += FileDownload_DoWork;
			downloadWorker.RunWorkerCompleted += FileDownload_RunWorkerCompleted;

			fWebCl.FileDownloadProgressChanged += FileDownloadProgressChanged;
			fWebCl.FileDownloadCompleted += FileDownloadCompleted;

			downloadWorker.RunWorkerAsync(new DownloadWorkerArg(jsonQuery, isChatQuery, filePath));
		}

		private void FileDownload_DoWork(object sender, DoWorkEventArgs e)
		{
			DownloadWorkerArg arg = e.Argument as DownloadWorkerArg;
			string errorMsg = null;

			this.fDownloadStartTime = DateTime.UtcNow;
			this.fDownloadLastUpdateTime = fDownloadStartTime;

			// This call blocks the worker thread for the whole transfer.
			bool success = fWebCl.DownloadFile(arg.JsonQuery, _serverScript, _serverToken, _serverSecret, arg.IsChatQuery, arg.FilePath, ref errorMsg);

			Thread.Sleep(1000);

			// Only success closes the dialog here. After a failure, nothing in this class closes
			// it, so it stays open until the user closes it.
			if (success && (fProgressDlg != null))
			{
				fProgressDlg.Invoke(
					(MethodInvoker)(() =>
					{
						// Setting DialogResult on a modal form closes it, which also raises
						// FormClosed and so calls CancelDownload.
						fProgressDlg.DialogResult = DialogResult.OK;
					})
				);
			}
		}

		private void FileDownload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Detaching here keeps handlers from piling up on the shared client over repeated
			// downloads.
			fWebCl.FileDownloadProgressChanged -= FileDownloadProgressChanged;
			fWebCl.FileDownloadCompleted -= FileDownloadCompleted;

			((BackgroundWorker)sender).Dispose();
		}

		private void FileDownloadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (!e.Cancelled && e.Error == null)
				_downloadSuccess = true;
		}

		/// <summary>
		/// Speed is the average since the download started and is shown at most once per second;
		/// for example, 3 MiB in 2 s shows "1.5 MiB/s". Progress is in tenths of a percent, from 0
		/// to 1000, to match the dialog's range; 512 of 1024 bytes gives 50 % and a value of 500.
		/// </summary>
		private void FileDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			double percentage;
			if (fProgressDlg == null)
				return;
			try
			{
				int progress;
				DateTime now = DateTime.UtcNow;
				var timeElapsed = now - fDownloadStartTime;
				double speed = 0;
				if (timeElapsed.TotalSeconds > 1)
					speed = e.BytesReceived / timeElapsed.TotalSeconds;

				if ((now - fDownloadLastUpdateTime).TotalSeconds > 1)
				{
					string fileDesc = (string)fProgressDlg.Tag;
					if (speed < 1024)
						fProgressDlg.Message = string.Format("{0}: {1:0} B/s", fileDesc, speed);
					else if (speed < (1024 * 1024))
						fProgressDlg.Message = string.Format("{0}: {1:0} KiB/s", fileDesc, speed / 1024);
					else
					{
						fProgressDlg.Message = string.Format("{0}: {1:0.0} MiB/s", fileDesc, speed / (1024 * 1024));
					}
					fDownloadLastUpdateTime = now;
				}

				if (e.TotalBytesToReceive > 0)
				{
					percentage = (((double)e.BytesReceived) / ((double)e.TotalBytesToReceive)) * 100;
					progress = (int)(percentage * 10);
					fProgressDlg.ProgressValue = (progress > 1000) ? 1000 : progress;

					// The title is set on the dialog's thread, and only when the rounded
					// percentage changes the text.
					fProgressDlg.Invoke(
						(MethodInvoker)(() =>
						{
							var text = string.Format(ASLang.Translate("~Downloading_file_0_0_"), percentage.ToString("F0"));
							if (text != fProgressDlg.Text)
								fProgressDlg.Text = text;
						})
					);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FileDownloader.FileDownloadProgressChanged: " + ex.Message);
			}
		}
	}
}
