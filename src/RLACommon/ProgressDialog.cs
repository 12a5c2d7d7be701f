/*
 * The caller creates the dialog with a bar range and a first message, shows it modally and updates
 * it while the transfer runs. Both setters apply their value on the UI thread and go through
 * Invoke when called from any other thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// Modal progress dialog of a file transfer. Message and ProgressValue may be set from worker
    /// threads; the cancel button closes the dialog, and the caller's FormClosed handler cancels
    /// the transfer.
    /// </summary>
    public class ProgressDialog : Form
    {
        private Label messageLabel;
        private ProgressBar progressBar;
        private Button cancelButton;

        public ProgressDialog(Icon icon, int minimum, int maximum, string message)
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the controls it works on already exist.
            ASLang.Translate(this);

            if (icon != null)
                Icon = icon;
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
            messageLabel.Text = message;
        }

        public string Message
        {
            set
            {
                // Invoke blocks the worker thread until the UI thread has applied the value.
                if (InvokeRequired)
                    Invoke((MethodInvoker)delegate { messageLabel.Text = value; });
                else
                    messageLabel.Text = value;
            }
        }

        public int ProgressValue
        {
            set
            {
                if (InvokeRequired)
                    Invoke((MethodInvoker)delegate { SetProgress(value); });
                else
                    SetProgress(value);
            }
        }

        private void SetProgress(int value)
        {
            // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped: with a
            // range of 0..100, 150 sets 100 and -5 sets 0.
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
        }

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // messageLabel
            //
            this.messageLabel.AutoEllipsis = true;
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(360, 20);
            this.messageLabel.TabIndex = 0;
            //
            // progressBar
            //
            this.progressBar.Location = new System.Drawing.Point(12, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(360, 20);
            this.progressBar.TabIndex = 1;
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 68);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // ProgressDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 101);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
