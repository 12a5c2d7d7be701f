/*
 * Construction builds the controls, runs the translation step on them, and then sets the caller's
 * title and activity message. The reply itself is rendered only when the Load event fires. The
 * copy button and the link handler read the stored ServerResponse and the link label's current
 * text.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// Dialog that shows a raw server reply as text, lets the user copy it and links to a help page
    /// whose language follows the UI language.
    /// </summary>
    public class ServerResponseViewer : Form
    {
        private string _appTitle;

        private IContainer components = null;
        private Button buttonOK;
        private Button buttonCopyToClipboard;
        private WebBrowser webBrowser;
        private Label labelMessage;
        private Label labelForFutherAssistance;
        private LinkLabel linkLabelInternetRequirements;
        private Label labelServerResponse;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerResponse ServerResponse { get; private set; }

        public ServerResponseViewer(ServerResponse serverResponse, string appTitle, string activityMessage)
        {
            InitializeComponent();
            ASLang.Translate(this);

            _appTitle = appTitle;
            // Set after the translation call, so the caller's title is what the window finally
            // shows.
            Text = _appTitle;
            labelMessage.Text = activityMessage;

            // Only stored here. The browser content, the content-type suffix and the help link are
            // filled in ServerResponseViewer_Load.
            ServerResponse = serverResponse;
        }

        private void ServerResponseViewer_Load(object sender, EventArgs e)
        {
            // With no reply, only the copy button is disabled. The browser and the link keep their
            // initial state, so the link shows its English default address without the title
            // suffix.
            if (ServerResponse == null)
            {
                buttonCopyToClipboard.Enabled = false;
                return;
            }
            try
            {
                buttonCopyToClipboard.Enabled = true;
                webBrowser.Visible = true;
                // The reply content is shown as text in the page, so markup in it is not
                // interpreted.
                webBrowser.DocumentText = "<pre>" + WebUtility.HtmlEncode(ServerResponse.Content) + "</pre>";
                if (!string.IsNullOrEmpty(ServerResponse.ContentType))
                    labelServerResponse.Text += string.Format(" ({0})", ServerResponse.ContentType);
                // "DE" selects the German help address and any other language selects the English
                // one. The app title is appended after the "?".
                if (ASLang.TargetLanguage == "DE")
                    linkLabelInternetRequirements.Text = "https://www.vendor.example/support/de/internet-requirements.html?" + _appTitle;
                else
                    linkLabelInternetRequirements.Text = "https://www.vendor.example/support/en/internet-requirements.html?" + _appTitle;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in ServerResponseViewer.ServerResponseViewer_Load: " + exception.Message);
            }
        }

        private void buttonCopyToClipboard_Click(object sender, EventArgs e)
        {
            if (ServerResponse == null) return;
            try
            {
                // Null content skips the clipboard but still shows the confirmation.
                // Whitespace-only content trims to an empty string, which Clipboard.SetText
                // rejects with an exception, so that case is traced and no confirmation appears.
                if (ServerResponse.Content != null)
                    Clipboard.SetText(ServerResponse.Content.Trim());
                MessageBox.Show(ASLang.Translate("~TextCopiedToClipboard"), _appTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in ServerResponseViewer.buttonCopyToClipboard_Click: " + exception.Message);
            }
        }

        private void linkLabelInternetRequirements_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link label's current text is escaped and handed to Process.Start, which
                // opens it with the shell's default handler.
                Process.Start(Uri.EscapeUriString(linkLabelInternetRequirements.Text));
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in ServerResponseViewer.linkLabelInternetRequirements_LinkClicked: " + exception.Message);
            }
        }

        /// <summary>
        /// Only the components container is disposed here. Controls in the form's Controls
        /// collection are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts beginning with "~" are the keys handed to the translation step. buttonOK carries
        /// DialogResult.OK and is the AcceptButton, so clicking it or pressing Enter closes the
        /// dialog with OK. The Load handler is attached here, so this method must run before the
        /// form is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCopyToClipboard = new System.Windows.Forms.Button();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.labelMessage = new System.Windows.Forms.Label();
            this.labelForFutherAssistance = new System.Windows.Forms.Label();
            this.linkLabelInternetRequirements = new System.Windows.Forms.LinkLabel();
            this.labelServerResponse = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(622, 476);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "~ButtonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCopyToClipboard
            // 
            this.buttonCopyToClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCopyToClipboard.Location = new System.Drawing.Point(12, 418);
            this.buttonCopyToClipboard.Name = "buttonCopyToClipboard";
            this.buttonCopyToClipboard.Size = new System.Drawing.Size(200, 23);
            this.buttonCopyToClipboard.TabIndex = 2;
            this.buttonCopyToClipboard.Text = "~ButtonCopyToClipboard";
            this.buttonCopyToClipboard.UseVisualStyleBackColor = true;
            this.buttonCopyToClipboard.Click += new System.EventHandler(this.buttonCopyToClipboard_Click);
            // 
            // webBrowser
            // 
            this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowser.Location = new System.Drawing.Point(12, 71);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(710, 341);
            this.webBrowser.TabIndex = 4;
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(660, 35);
            this.labelMessage.TabIndex = 5;
            this.labelMessage.Text = "Response from the server:";
            // 
            // labelForFutherAssistance
            // 
            this.labelForFutherAssistance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelForFutherAssistance.AutoSize = true;
            this.labelForFutherAssistance.Location = new System.Drawing.Point(12, 463);
            this.labelForFutherAssistance.Name = "labelForFutherAssistance";
            this.labelForFutherAssistance.Size = new System.Drawing.Size(244, 13);
            this.labelForFutherAssistance.TabIndex = 6;
            this.labelForFutherAssistance.Text = "~LabelForFurtherInformationHowFluidsimConnects";
            // 
            // linkLabelInternetRequirements
            // 
            this.linkLabelInternetRequirements.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabelInternetRequirements.AutoSize = true;
            this.linkLabelInternetRequirements.Location = new System.Drawing.Point(12, 481);
            this.linkLabelInternetRequirements.Name = "linkLabelInternetRequirements";
            this.linkLabelInternetRequirements.Size = new System.Drawing.Size(343, 13);
            this.linkLabelInternetRequirements.TabIndex = 7;
            this.linkLabelInternetRequirements.TabStop = true;
            this.linkLabelInternetRequirements.Text = "https://www.vendor.example/support/en/internet-requirements.html";
            this.linkLabelInternetRequirements.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelInternetRequirements_LinkClicked);
            // 
            // labelServerResponse
            // 
            this.labelServerResponse.AutoSize = true;
            this.labelServerResponse.Location = new System.Drawing.Point(12, 55);
            this.labelServerResponse.Name = "labelServerResponse";
            this.labelServerResponse.Size = new System.Drawing.Size(94, 13);
            this.labelServerResponse.TabIndex = 8;
            this.labelServerResponse.Text = "~Server_response";
            // 
            // ServerResponseViewer
            // 
            this.AcceptButton = this.buttonOK; 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(734, 511);
            this.Controls.Add(this.labelServerResponse);
            this.Controls.Add(this.linkLabelInternetRequirements);
            this.Controls.Add(this.labelForFutherAssistance);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.buttonCopyToClipboard);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "ServerResponseViewer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~Server_response";
            this.Load += new System.EventHandler(this.ServerResponseViewer_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
