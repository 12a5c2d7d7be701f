namespace VellaZo
{
    partial class ActOrDonglePage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.softwareRadioButton = new System.Windows.Forms.RadioButton();
            this.dongleLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this.dongleListBox = new System.Windows.Forms.CheckedListBox();
            this.findDonglesWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.searchingDonglesLabel = new System.Windows.Forms.Label();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.searchingDonglesLabel);
            this.mainPanel.Controls.Add(this.dongleListBox);
            this.mainPanel.Controls.Add(this.dongleLicenseRadioButton);
            this.mainPanel.Controls.Add(this.softwareRadioButton);
            // 
            // quitButton
            // 
            this.quitButton.Text = "~MenuItemQuit";
            // 
            // nextButton
            // 
            this.nextButton.Text = "~ButtonNext";
            // 
            // previousButton
            // 
            this.previousButton.Text = "~ButtonPrevious";
            // 
            // softwareRadioButton
            // 
            this.softwareRadioButton.AutoSize = true;
            this.softwareRadioButton.Checked = true;
            this.softwareRadioButton.Location = new System.Drawing.Point(76, 43);
            this.softwareRadioButton.Name = "softwareRadioButton";
            this.softwareRadioButton.Size = new System.Drawing.Size(347, 17);
            this.softwareRadioButton.TabIndex = 0;
            this.softwareRadioButton.TabStop = true;
            this.softwareRadioButton.Text = "* Import Licenses Into CodeMeter Act Container (Software License) *";
            this.softwareRadioButton.UseVisualStyleBackColor = true;
            // 
            // dongleLicenseRadioButton
            // 
            this.dongleLicenseRadioButton.AutoSize = true;
            this.dongleLicenseRadioButton.Location = new System.Drawing.Point(76, 93);
            this.dongleLicenseRadioButton.Name = "dongleLicenseRadioButton";
            this.dongleLicenseRadioButton.Size = new System.Drawing.Size(252, 17);
            this.dongleLicenseRadioButton.TabIndex = 1;
            this.dongleLicenseRadioButton.TabStop = true;
            this.dongleLicenseRadioButton.Text = "* Import Licenses Into CodeMeter CmContainer *";
            this.dongleLicenseRadioButton.UseVisualStyleBackColor = true;
            this.dongleLicenseRadioButton.CheckedChanged += new System.EventHandler(this.dongleLicenseRadioButton_CheckedChanged);
            // 
            // dongleListBox
            // 
            this.dongleListBox.Enabled = false;
            this.dongleListBox.FormattingEnabled = true;
            this.dongleListBox.Location = new System.Drawing.Point(99, 128);
            this.dongleListBox.Name = "dongleListBox";
            this.dongleListBox.Size = new System.Drawing.Size(347, 94);
            this.dongleListBox.TabIndex = 6;
            this.dongleListBox.SelectedIndexChanged += new System.EventHandler(this.dongleListBox_SelectedIndexChanged);
            // 
            // findDonglesWorker
            // 
            this.findDonglesWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.findDonglesWorker_DoWork);
            this.findDonglesWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.findDonglesWorker_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(220, 270);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(392, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 8;
            this.progressBar.Visible = false;
            // 
            // searchingDonglesLabel
            // 
            this.searchingDonglesLabel.AutoSize = true;
            this.searchingDonglesLabel.Location = new System.Drawing.Point(12, 276);
            this.searchingDonglesLabel.Name = "searchingDonglesLabel";
            this.searchingDonglesLabel.Size = new System.Drawing.Size(111, 13);
            this.searchingDonglesLabel.TabIndex = 7;
            this.searchingDonglesLabel.Text = "* Searching Dongles *";
            this.searchingDonglesLabel.Visible = false;
            // 
            // ActOrDonglePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "ActOrDonglePage";
            this.Text = "ActOrDonglePage";
            this.VisibleChanged += new System.EventHandler(this.ActOrDonglePage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RadioButton dongleLicenseRadioButton;
        private System.Windows.Forms.RadioButton softwareRadioButton;
        private System.Windows.Forms.CheckedListBox dongleListBox;
        private System.ComponentModel.BackgroundWorker findDonglesWorker;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label searchingDonglesLabel;
    }
}
