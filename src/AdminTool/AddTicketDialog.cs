/*
 * Takes a ticket number and sends it, trimmed, through RlaCmTicketAccess.AddTicket for the licence
 * given at construction. OK stays disabled while the box is blank. A reply with status 0 closes
 * the dialog with OK; any other outcome keeps it open and shows the status and error in the red
 * message line.
 */
using System;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Takes a ticket number and asks the RLA server to add it to the current licence. The dialog
    /// closes with OK only when the server accepts the ticket; otherwise it shows the server's reply.
    /// </summary>
    public class AddTicketDialog : Form
    {
        private readonly RlaCmTicketAccess _ticketAccess;
        private readonly string _currentRlaLicense;

        private Label labelTicketNumber;
        private TextBox textBoxTicketNumber;
        private Label labelMessage;
        private Button okButton;
        private Button cancelButton;

        public AddTicketDialog(RlaCmTicketAccess ticketAccess, string currentRlaLicense)
        {
            InitializeComponent();
            ASLang.Translate(this);
            _ticketAccess = ticketAccess;
            _currentRlaLicense = currentRlaLicense;
        }

        private void textBoxTicketNumber_TextChanged(object sender, EventArgs e)
        {
            okButton.Enabled = !string.IsNullOrWhiteSpace(textBoxTicketNumber.Text);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var response = _ticketAccess.AddTicket(this, textBoxTicketNumber.Text.Trim(), _currentRlaLicense);
            // A null reply counts as a failure, the same as a non-zero status. The ?. operators
            // below then format both placeholders as empty.
            if (response != null && response.StatusCode == 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            labelMessage.Text = string.Format(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"),
                                              response?.StatusCode, response?.ErrorMessage);
        }

        private void InitializeComponent()
        {
            this.labelTicketNumber = new System.Windows.Forms.Label();
            this.textBoxTicketNumber = new System.Windows.Forms.TextBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTicketNumber
            // 
            this.labelTicketNumber.AutoSize = true;
            this.labelTicketNumber.Location = new System.Drawing.Point(12, 15);
            this.labelTicketNumber.Name = "labelTicketNumber";
            this.labelTicketNumber.TabIndex = 0;
            this.labelTicketNumber.Text = "~TicketNumber";
            // 
            // textBoxTicketNumber
            // 
            this.textBoxTicketNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTicketNumber.Location = new System.Drawing.Point(130, 12);
            this.textBoxTicketNumber.Name = "textBoxTicketNumber";
            this.textBoxTicketNumber.Size = new System.Drawing.Size(250, 20);
            this.textBoxTicketNumber.TabIndex = 1;
            this.textBoxTicketNumber.TextChanged += new System.EventHandler(this.textBoxTicketNumber_TextChanged);
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.ForeColor = System.Drawing.Color.Red;
            this.labelMessage.Location = new System.Drawing.Point(12, 40);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(368, 40);
            this.labelMessage.TabIndex = 2;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(224, 88);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "~ButtonOK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(305, 88);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AddTicketDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(392, 123);
            this.Controls.Add(this.labelTicketNumber);
            this.Controls.Add(this.textBoxTicketNumber);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddTicketDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~TitleAddTicket";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
