/*
 * Shows a modal progress dialog while a file is uploaded through the web client's server query,
 * and reports whether the upload finished with neither an error nor a cancellation. Create checks
 * its inputs. UploadFile checks the file's size against the client's maximum, then opens the
 * dialog, whose Load handler starts a BackgroundWorker that runs QueryServer. Web-client progress
 * events update the dialog's speed message, progress bar and title. The completion event sets the
 * shared _uploadSuccess flag, which UploadFile returns once the modal dialog closes. Closing the
 * dialog cancels the upload, and the handlers attached for each send are removed when the worker
 * completes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.ComponentModel;

using RLACommon.Properties;
using System.Runtime.InteropServices;
using static RLACommon.RLAWebClient;

namespace RLACommon
{
    public class FileUploader
    {
        /// <summary>
        /// Packs the send parameters into the single object that RunWorkerAsync accepts;
        /// FileUpload_DoWork casts it back.
        /// </summary>
        private class UploadWorkerArg
        {
            public object JsonQuery { get; private set; }
            public bool IsChatQuery { get; private set; }
            public string FilePath { get; private set; }
            public long FileSize { get; private set; }
            public UploadWorkerArg(object jsonQuery, bool isChatQuery, string filePath, long fileSize)
            {
                JsonQuery = jsonQuery;
                IsChatQuery = isChatQuery;
                FilePath = filePath;
                FileSize = fileSize;
            }
        }
        private RLAWebClient fWebCl = null;
        private Form _parentForm = null;
        /// <summary>
        /// Assigned on each UploadFile call; the worker uses it to close the dialog, and the
        /// progress handler uses it to update the dialog.
        /// </summary>
        private ProgressDialog fProgressDlg = null;
        /// <summary>
        /// The start time is the base for the average speed; the last-update time limits
        /// speed-message refreshes to one per second or less.
        /// </summary>
        private DateTime fUploadStartTime;
        private DateTime fUploadLastUpdateTime;

        private string _serverToken = null;
        private string _serverSecret = null;
        private string _serverScript = null;
        /// <summary>
        /// Reset to false at the start of each UploadFile and set to true only by
        /// FWebCl_FileUploadCompleted, so the value returned reflects the current upload alone.
        /// </summary>
        private bool _uploadSuccess = false;

        /// <summary>
        /// Returns null instead of throwing when the web client or the parent form is null, or when
        /// any of the three server strings is null, empty or whitespace.
        /// </summary>
        public static FileUploader Create(RLAWebClient baseWebClient, string serverToken, string serverSecret, string serverScript,
            Form parentForm)
        {
            if (baseWebClient == null || parentForm == null)
                return null;

            if (string.IsNullOrWhiteSpace(serverToken)
                || string.IsNullOrWhiteSpace(serverSecret)
                || string.IsNullOrWhiteSpace(serverScript))
                return null;

            return new FileUploader(baseWebClient, serverToken, serverSecret, serverScript, parentForm);
        }


        private FileUploader(RLAWebClient baseWebClient, string serverToken, string serverSecret, string serverScript, Form parentForm)
        {
            fWebCl = baseWebClient;

            _serverToken = serverToken;
            _serverSecret = serverSecret;
            _serverScript = serverScript;

            _parentForm = parentForm;
        }

        /// <summary>
        /// When CheckFileAndGetFileInfo rejects the file, this returns false without showing a
        /// dialog. ShowDialog blocks until the dialog closes, so the result is whatever the
        /// completion event had set by then.
        /// </summary>
        public bool UploadFile(object jsonQuery, bool isChatQuery, string filePath)
        {
            (string fileName, long fileSize) = CheckFileAndGetFileInfo(filePath);
            if (fileName == null)
                return false;

            _uploadSuccess = false;

            // The range 0 to 1000 gives tenth-of-a-percent steps, matching the percentage times 10
            // computed in the progress handler.
            using (fProgressDlg = new ProgressDialog(_parentForm.Icon, 0, 1000, fileName))
            {
                fProgressDlg.Tag = fileName;
                fProgressDlg.Text = string.Format(ASLang.Translate("~Sending_file_0_"), 0);

                // Starting the send from Load means the dialog's window already exists before the
                // worker or the progress handler calls Invoke on it.
                fProgressDlg.Load += delegate(object s, EventArgs e2)
                {
                    Send(jsonQuery, isChatQuery, filePath, fileSize);
                };

                // Every close, including the worker setting DialogResult to OK, calls CancelUpload
                // on the client.
                fProgressDlg.FormClosed += delegate (object s, FormClosedEventArgs e2)
                {
                    if (fWebCl != null)
                        fWebCl.CancelUpload();
                };
                fProgressDlg.ShowDialog(_parentForm);
            }

            return _uploadSuccess;
        }

        /// <summary>
        /// Returns (null, -1) after showing a message box when the file's info cannot be read or
        /// its length is above GetMaxUploadSize. Otherwise it returns the file name without its
        /// directory and the length in bytes.
        /// </summary>
        public (string fileName, long fileSize) CheckFileAndGetFileInfo(string filePath)
        {
            FileInfo fileInfo;
            long length;
            string fileName;
            try
            {
                fileInfo = new FileInfo(filePath);
                length = fileInfo.Length;
                fileName=fileInfo.Name;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_parentForm, ex.Message, ASLang.Translate("~Upload_file"));
                return (null, -1);
            }

            long maxSize = fWebCl.GetMaxUploadSize();
            if (length > maxSize)
            {
                var sb = new StringBuilder();
                // Formats the limit as a human-readable size inside the builder's buffer, for use
                // in the message.
                NativeMethods.StrFormatByteSize(maxSize, sb, sb.Capacity);
                MessageBox.Show(_parentForm, string.Format(ASLang.Translate("~File_is_too_large_The_maximum_file_size_is_0_"), sb.ToString()),
                    ASLang.Translate("~Upload_file"));

                return (null, -1);
            }

            return (fileName, length);
        }
        private void Send(object jsonQuery, bool isChatQuery, string filePath, long fileSize)
        {
            // When the query or the path is missing, no worker starts and the dialog stays open
            // until the user closes it.
            if (jsonQuery == null)
                return;

            if (string.IsNullOrEmpty(filePath))
                return;

            UploadWorkerArg arg = new UploadWorkerArg(jsonQuery, isChatQuery, filePath, fileSize);

            // Start upload worker.
            BackgroundWorker fileUploadBgWorker = new BackgroundWorker();

            fileUploadBgWorker.DoWork += FileUpload_DoWork;
            fileUploadBgWorker.RunWorkerCompleted += FileUpload_RunWorkerCompleted;

            // Subscribed before the worker starts so that no progress or completion event is
            // missed; FileUpload_RunWorkerCompleted removes them again.
            fWebCl.FileUploadProgressChanged += FWebCl_FileUploadProgressChanged;
            fWebCl.FileUploadCompleted += FWebCl_FileUploadCompleted;


            fileUploadBgWorker.RunWorkerAsync(arg);
        }


        /// <summary>
        /// Runs on a worker thread. When QueryServer returns a reply, the dialog is closed with OK;
        /// when it returns null, the dialog stays open for the user to close.
        /// </summary>
        private void FileUpload_DoWork(object sender, DoWorkEventArgs e)
        {
            UploadWorkerArg arg = e.Argument as UploadWorkerArg;


            string urlToken = null;


            // Both timestamps are reset here, so the speed and the throttling are measured from
            // the start of this upload.
            fUploadStartTime = DateTime.UtcNow;
            fUploadLastUpdateTime = fUploadStartTime;
            var res = fWebCl.QueryServer<JsonReply>(_parentForm, arg.JsonQuery, _serverScript,
                _serverToken, _serverSecret, arg.FilePath, arg.IsChatQuery, ref urlToken);
            if (res != null)
            {                
                // Wait for a while to let the progress bar reach 100%.
                System.Threading.Thread.Sleep(1000);
                // Setting DialogResult on a modal form closes it. Invoke runs that assignment on
                // the UI thread that owns the dialog.
                fProgressDlg.Invoke(new MethodInvoker(() =>
                {fProgressDlg.DialogResult = DialogResult.OK;}));
            }
        }


        /// <summary>
        /// Removes the handlers so that a later send on the same web client does not invoke them
        /// twice, then disposes the worker.
        /// </summary>
        private void FileUpload_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unregister progress and completed events
            fWebCl.FileUploadProgressChanged -= FWebCl_FileUploadProgressChanged;
            fWebCl.FileUploadCompleted -= FWebCl_FileUploadCompleted;
          
            string replyTicketStatus = e.Result as string;

            (sender as BackgroundWorker).Dispose();
        }

        /// <summary>
        /// The flag is set only when the upload was neither cancelled nor failed, so a cancel
        /// caused by closing the dialog early leaves it false.
        /// </summary>
        private void FWebCl_FileUploadCompleted(object sender, RLAWebClient.FileUploadCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                _uploadSuccess = true;
            }
        }

        /// <summary>
        /// Example: 5,000,000 bytes sent after 2.5 s gives 2,000,000 B/s, which is at least 1024 ×
        /// 1024, so the message shows 1.9 MiB/s. Sending 512 of 2048 bytes gives 25 %, which sets
        /// the bar to 250.
        /// </summary>
        private void FWebCl_FileUploadProgressChanged(object sender, RLAWebClient.FileUploadProgressChangedEventArgs e)
        {
            if (fProgressDlg == null)
                return;

            double percentage;
            try
            {
                DateTime currTime = DateTime.UtcNow;
                TimeSpan timeInterval = currTime - fUploadStartTime;
                double bytesPerSecond = 0;
                // During the first second the speed stays 0. Since the last-update time starts
                // equal to the start time, the first message also appears only after one second.
                if (timeInterval.TotalSeconds > 1.0)
                    bytesPerSecond = e.BytesSent / timeInterval.TotalSeconds;

                if ((currTime - fUploadLastUpdateTime).TotalSeconds > 1.0)
                {
                    string fileName = (string)fProgressDlg.Tag;
                    if (bytesPerSecond < 1024) // B/s
                        fProgressDlg.Message = string.Format("{0}: {1:0} B/s", fileName, bytesPerSecond);
                    else if (bytesPerSecond < 1024.0 * 1024.0) // KiB/s
                        fProgressDlg.Message = string.Format("{0}: {1:0} KiB/s", fileName, bytesPerSecond / 1024.0);
                    else // MiB/s
                        fProgressDlg.Message = string.Format("{0}: {1:0.0} MiB/s", fileName, bytesPerSecond / 1024.0 / 1024.0);
                    fUploadLastUpdateTime = currTime;
                }

                if (e.TotalBytesToSend > 0)
                {
                    percentage = e.BytesSent / (double)e.TotalBytesToSend * 100;
                    int progress = (int)(percentage * 10.0);
                    // Rounding can overshoot, so the bar value is capped at the dialog's maximum
                    // of 1000.
                    fProgressDlg.ProgressValue = (progress > 1000) ? 1000 : progress;
                    // The title is rebuilt on the UI thread and assigned only when the
                    // whole-number percentage has changed.
                    fProgressDlg.Invoke(new MethodInvoker(() =>
                    {
                        string text = string.Format(ASLang.Translate("~Sending_file_0_"), percentage.ToString("F0"));
                        if (text != fProgressDlg.Text)
                            fProgressDlg.Text = text;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any exception from updating the dialog is written to the trace and swallowed, so
                // it does not leave the event handler.
                System.Diagnostics.Trace.WriteLine("Exception in FileUploader.FileUpload_ProgressChanged: " + ex.Message);
            }
        }

    }

}
