/*
 * Hosts one chat conversation: a read-only transcript above an editor with send and attach
 * buttons. Typed text goes out through SendMessage, which echoes it into the transcript at once
 * and posts it to sendmessage.pl on a BackgroundWorker, so a server failure shows up later as a
 * dark red line. Files go through UploadFile and a FileUploader on the same script. Every
 * transcript write ends in AppendColoredText, which colors the new text and scrolls to the bottom.
 * Token and Secret are read at each request, not at construction, and links in either box become
 * attachment downloads or external openings.
 */
using RLACommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

#pragma warning disable IDE0079
namespace RLAChat {

    #region ChatControl

    internal sealed partial class ChatControl : UserControl {

        #region Fields

        private RLAWebClient fWebCl;
        private ChatWindow fChatWindow;
        private bool fIsAdmin;

        #endregion

        #region Constructor

        public ChatControl(RLAWebClient rlaWebClient, ChatWindow chatWindow, string targetGuid, string targetName,
            string senderGuid, string senderName, bool isAdmin) {

            InitializeComponent();

            // Runs after InitializeComponent, so the child controls already exist with the
            // ~-prefixed texts set there.
            ASLang.Translate(this);

            fWebCl = rlaWebClient;
            fChatWindow = chatWindow;

            SenderGuid = senderGuid;
            SenderName = senderName;
            TargetGuid = targetGuid;
            TargetName = targetName;

            // When true, SendMessage and UploadFile put SenderName into the query; otherwise they
            // pass null for it.
            fIsAdmin = isAdmin;

            // the size needed to display the FlowLayoutPanel
            splitContainer1.Panel2MinSize =
                buttonPanel.PreferredSize.Height + 1;
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Token and Secret are passed with every server request, so their values at send time are
        /// what count.
        /// </summary>
        public string Token { get; set; }

        public string Secret { get; set; }

        public string SenderGuid { get; private set; }

        public string SenderName { get; set; }

        public string TargetGuid { get; private set; }

        public string TargetName { get; set; }

        #region AppendMessage

        /// <summary>
        /// Adds a header line of "name (local short time):" in brown for incoming or blue for
        /// outgoing, then the message in the default color. A blank line separates entries, except
        /// before the very first one.
        /// </summary>
        public void AppendMessage(string message, bool isIncoming) {
            if (chatOutput.TextLength > 0) {
                chatOutput.AppendText("\n\n");
            }

            StringBuilder strBld;
            Color color;
            if (isIncoming) {
                strBld = new StringBuilder(TargetName);
                color = Color.Brown;
            } else {
                strBld = new StringBuilder(SenderName);
                color = Color.Blue;
            }
            DateTime time = DateTime.Now;
            strBld.Append(" (");
            strBld.Append(time.ToLocalTime().ToString("g"));
            strBld.Append("):\n");

            AppendColoredText(strBld.ToString(), color);
            AppendColoredText(message, chatOutput.ForeColor);
        }

        #endregion

        #region AppendStatusMessage

        public void AppendStatusMessage(string statusMessage) {
            if (chatOutput.TextLength > 0) {
                chatOutput.AppendText("\n\n");
            }

            AppendColoredText(statusMessage, Color.DarkGreen);
        }

        #endregion

        #region AppendFileAttachment

        /// <summary>
        /// Uses AppendMessage with empty text to write the incoming sender's header first. The
        /// attachment line then follows in slate gray.
        /// </summary>
        public void AppendFileAttachment(ChatWindow.AttachmentLink link) {
            AppendMessage("", true);
            StringBuilder strBld = new StringBuilder();
            // The native byte-size formatter writes its text into strBld, and strBld's capacity is
            // passed as the buffer length.
            _ = NativeMethods.StrFormatByteSize(link.File.Size, strBld, strBld.Capacity);
            string text = string.Format(ASLang.Translate("~File_attachment_0_1_2"),
                link.Link, strBld.ToString(), link.File.Name) + Environment.NewLine;
            AppendColoredText(text, Color.SlateGray);
        }

        #endregion

        #region UploadFile, Cut(), Copy(), Paste(), SelectAll()

        /// <summary>
        /// Returns without doing anything when both the trimmed editor text and filePath are empty.
        /// This means a file can be sent without text and text without a file.
        /// </summary>
        public void UploadFile(string filePath) {
            string text = chatEditor.Text.Trim();
            if (text.Length == 0 && string.IsNullOrEmpty(filePath)) {
                return;
            }

            FileUploader uploader = FileUploader.Create(fWebCl, Token, Secret, "sendmessage.pl", ParentForm);
            if (uploader == null) {
                return;
            }

            (string result, long size) = uploader.CheckFileAndGetFileInfo(filePath);
            // A null result stops the send before anything is shown. A non-empty result is written
            // in brown under the outgoing header.
            if (result == null) {
                return;
            }

            AppendMessage(text, false);
            if (!string.IsNullOrEmpty(result)) {
                AppendColoredText(result, Color.Brown);
            }

            // With no TargetGuid the query carries a null recipient list instead of an empty one.
            List<string> recipients = null;
            if (!string.IsNullOrEmpty(TargetGuid)) {
                recipients = new List<string> {
                    TargetGuid
                };
            }

            JsonSendChatAttachmentQuery chatMessage = new JsonSendChatAttachmentQuery(recipients,
                fIsAdmin ? SenderName : null, text, result, filePath, size);

            // Once sent, the text leaves the editor as in SendMessage; after a failed upload it
            // stays there to be sent again.
            if (uploader.UploadFile(chatMessage, true, filePath)) {
                // Assigning 1.0 first makes the next assignment differ from the stored value. Only
                // then is the saved zoom applied again to the cleared editor.
                float zoomFactor = chatEditor.ZoomFactor;
                chatEditor.Clear();
                chatEditor.ZoomFactor = 1.0f;
                chatEditor.ZoomFactor = zoomFactor;
            }
        }

        public void Cut() {
            chatEditor.Cut();
        }

        public void Copy() {
            // A selection in the editor wins. Without one, the transcript's selection is copied.
            if (!string.IsNullOrEmpty(chatEditor.SelectedText)) {
                chatEditor.Copy();
            } else {
                chatOutput.Copy();
            }
        }

        public void Paste() {
            chatEditor.Select();
            // Selecting the editor first makes the paste land there even when the transcript had
            // focus.
            chatEditor.PastePlainText();
        }

        public void SelectAll() {
            // Selects the whole transcript only if part of it is already selected. Otherwise it
            // selects the editor's text.
            if (chatOutput.SelectedText.Length > 0) {
                chatOutput.SelectAll();
            } else {
                chatEditor.SelectAll();
            }
        }

        #pragma warning restore IDE0079
        #endregion

        #endregion

        #region Event Handlers

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Interface

        private void AppendError(string error) {
            if (chatOutput.TextLength > 0) {
                chatOutput.AppendText("\n\n");
            }

            AppendColoredText(error, Color.DarkRed);
        }

        /// <summary>
        /// The caret is moved to the end with zero length so SelectionColor applies to the text
        /// appended next. The color is then reset so later appends don't inherit it.
        /// </summary>
        private void AppendColoredText(string text, Color color) {
            chatOutput.SelectionStart = chatOutput.TextLength;
            chatOutput.SelectionLength = 0;

            chatOutput.SelectionColor = color;
            chatOutput.AppendText(text);
            chatOutput.SelectionColor = chatOutput.ForeColor;

            // Sends WM_VSCROLL with SB_BOTTOM so the newest entry is in view.
            _ = NativeMethods.SendMessage(chatOutput.Handle,
                Globals.WM_VSCROLL, (IntPtr)Globals.SB_BOTTOM, IntPtr.Zero);
        }

        #region SendMessage

        private void SendMessage() {
            string text = chatEditor.Text.Trim();
            if (text.Length == 0) {
                return;
            }

            // The text is shown as sent before the server answers. A failure is only reported
            // afterwards by the completed handler.
            AppendMessage(text, false);

            List<string> recipients = null;
            if (!string.IsNullOrEmpty(TargetGuid)) {
                recipients = new List<string> {
                    TargetGuid
                };
            }

            BackgroundWorker chatMsgBgWorker = new BackgroundWorker();
            JsonSendChatQuery chatMessage = new JsonSendChatQuery(recipients,
                fIsAdmin ? SenderName : null, text);
            chatMsgBgWorker.DoWork += new DoWorkEventHandler(fChatMsgBgWorker_DoWork);
            chatMsgBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(fChatMsgBgWorker_RunWorkerCompleted);
            // Each message gets its own worker, which its completed handler disposes.
            chatMsgBgWorker.RunWorkerAsync(chatMessage);

            // Prevents that "Paste()" affects the ZoomFactor
            float zoomFactor = chatEditor.ZoomFactor;

            chatEditor.Clear();
            chatEditor.ZoomFactor = 1.0f;
            chatEditor.ZoomFactor = zoomFactor;
        }

        private void fChatMsgBgWorker_DoWork(object sender, DoWorkEventArgs e) {
            string errorString = null;

            JsonSendChatQuery chatMessage = (JsonSendChatQuery)e.Argument;
            // Runs on the worker thread. Only a null reply is treated as failure, and any
            // errorString text is not used.
            object result = fWebCl.QueryServer<JsonReply>(ParentForm, chatMessage, "sendmessage.pl",
                Token, Secret, null, true, ref errorString);

            if (result == null) {
                // A string Result is the only error signal. On success Result stays null and
                // nothing is appended.
                e.Result = ASLang.Translate("~_Message_could_not_be_sent_due_to_a_server_communication_error_");
            }
        }

        private void fChatMsgBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Runs after DoWork finishes. Any error line it appends comes after whatever the
            // transcript holds by then.
            if (e.Result is string error) {
                AppendError(error);
            }

            // https://docs.microsoft.com/en-us/dotnet/api/system.componentmodel.backgroundworker?view=netframework-4.7.2#remarks
            ((BackgroundWorker)sender).Dispose();
        }

        private void fFileUploadBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Result is string error) {
                AppendError(error);
            }

            // https://docs.microsoft.com/en-us/dotnet/api/system.componentmodel.backgroundworker?view=netframework-4.7.2#remarks
            ((BackgroundWorker)sender).Dispose();
        }

        #endregion

        private void chatEditor_KeyDown(object sender, KeyEventArgs e) {
            // KeyData includes modifiers, so only a plain Enter sends. Shift+Enter has KeyData
            // Enter|Shift, fails both tests and reaches the editor. SuppressKeyPress keeps the
            // plain Enter from inserting a line break.
            if ((e.KeyData == Keys.Return) || (e.KeyData == Keys.Enter)) {
                e.SuppressKeyPress = true;
                e.Handled = true;
                SendMessage();
            }
        }

        private void ChatControl_Load(object sender, EventArgs e) {
            chatEditor.Select();
        }

        private void chatOutput_MouseUp(object sender, MouseEventArgs e) {
            // Hides the caret in the read-only transcript after clicks.
            NativeMethods.HideCaret(chatOutput.Handle);

            // Mono's RichTextBox detects no "file:" links, so there a click on an attachment's
            // line opens it, as LinkClicked does on Windows.
            if (e.Button == MouseButtons.Left && chatOutput.SelectionLength == 0 && Type.GetType("Mono.Runtime") != null) {
                int line = chatOutput.GetLineFromCharIndex(chatOutput.GetCharIndexFromPosition(e.Location));
                // The line index is checked against Lines because a click below the last line can
                // return an index past the end. A line containing "file:#42" passes "file:#42" on.
                var link = line < chatOutput.Lines.Length ? System.Text.RegularExpressions.Regex.Match(chatOutput.Lines[line], "file:#[0-9]+") : null;
                if (link != null && link.Success) {
                    fChatWindow.DownloadFileAttachment(link.Value);
                }
            }

            if (e.Button == MouseButtons.Right) {
                // The menu position is the screen mouse position converted to this control's
                // client coordinates.
                ContextMenuStrip.Show(this, PointToClient(MousePosition));
            }
        }

        private void chatOutput_MouseDown(object sender, MouseEventArgs e) {
            NativeMethods.HideCaret(chatOutput.Handle);
        }

        private void fOnLinkClick(object sender, LinkClickedEventArgs e) {
            // Attachment links go to ChatWindow regardless of leading spaces and are not opened as
            // URIs.
            if (e.LinkText.TrimStart().StartsWith("file:#")) {
                fChatWindow.DownloadFileAttachment(e.LinkText);
                return;
            }

            string url = null;
            try {
                Uri uri = new Uri(e.LinkText);
                // File URIs and any scheme other than http, https or mailto are ignored.
                if (uri.IsFile) {
                    return;
                } else if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps
                    && uri.Scheme != Uri.UriSchemeMailto) {
                    return;
                } else {
                    url = uri.AbsoluteUri;
                }
            } catch (UriFormatException) {
                url = "http://" + e.LinkText;
            }

            try {
                // Failures to start the handler are swallowed, so a bad link does nothing.
                _ = Process.Start(url);
            } catch (Exception ex) when (ex is Win32Exception || ex is ObjectDisposedException || ex is FileNotFoundException) {
            }
        }

        private void sendButton_Click(object sender, EventArgs e) {
            SendMessage();
            chatEditor.Select();
        }

        private void sendFileButton_Click(object sender, EventArgs e) {
            chatEditor.Select();

            string filePath;
            using (OpenFileDialog fileDlg = new OpenFileDialog()) {
                fileDlg.RestoreDirectory = true;
                // A cancelled dialog returns before UploadFile. RestoreDirectory puts the working
                // directory back after browsing.
                if (fileDlg.ShowDialog(this) != DialogResult.OK) {
                    return;
                }

                filePath = fileDlg.FileName;
            }

            UploadFile(filePath);
        }

        private void chatOutput_SelectionChanged(object sender, EventArgs e) {
            // A selection change in one box clears the other box's selection. Copy and SelectAll
            // decide by which box has a selection.
            chatEditor.SelectionLength = 0;
        }

        private void chatEditor_SelectionChanged(object sender, EventArgs e) {
            chatOutput.SelectionLength = 0;
        }

        private void chatEditor_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                ContextMenuStrip.Show(this, PointToClient(MousePosition));
            }
        }

        private void cutContextMenuItem_Click(object sender, EventArgs e) {
            Cut();
        }

        private void copyContextMenuItem_Click(object sender, EventArgs e) {
            Copy();
        }

        private void pasteContextMenuItem_Click(object sender, EventArgs e) {
            Paste();
        }

        private void selectAllMenuItem_Click(object sender, EventArgs e) {
            SelectAll();
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e) {
            // Cut needs an editor selection, and Copy needs a selection in either box. Paste needs
            // text on the clipboard, and a null data object counts as none.
            cutContextMenuItem.Enabled = chatEditor.SelectionLength > 0;
            copyContextMenuItem.Enabled = chatOutput.SelectionLength > 0 || chatEditor.SelectionLength > 0;
            pasteContextMenuItem.Enabled = Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true;
        }

        #endregion
    }

    #endregion
}
