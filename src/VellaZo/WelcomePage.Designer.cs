namespace VellaZo
{
	partial class WelcomePage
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
			this.languageComboBox = new System.Windows.Forms.ComboBox();
			this.languageslabel = new System.Windows.Forms.Label();
			this.ticket1_tb = new System.Windows.Forms.TextBox();
			this.ticket2_tb = new System.Windows.Forms.TextBox();
			this.ticket3_tb = new System.Windows.Forms.TextBox();
			this.ticket5_tb = new System.Windows.Forms.TextBox();
			this.ticket4_tb = new System.Windows.Forms.TextBox();
			this.dash1 = new System.Windows.Forms.Label();
			this.dash2 = new System.Windows.Forms.Label();
			this.dash3 = new System.Windows.Forms.Label();
			this.dash4 = new System.Windows.Forms.Label();
			this.enterTicketLabel = new System.Windows.Forms.Label();
			this.enterTicketInfoLabel = new System.Windows.Forms.Label();
			this.getTicketInfoWorker = new System.ComponentModel.BackgroundWorker();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.openBrowserButton = new System.Windows.Forms.Button();
			this.getAttributeValueFromServerWorker = new System.ComponentModel.BackgroundWorker();
			this.header.SuspendLayout();
			this.footer.SuspendLayout();
			this.infoPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoPanel
			// 
			this.infoPanel.Controls.Add(this.languageslabel);
			this.infoPanel.Controls.Add(this.languageComboBox);
			this.infoPanel.Controls.SetChildIndex(this.infoLabel, 0);
			this.infoPanel.Controls.SetChildIndex(this.languageComboBox, 0);
			this.infoPanel.Controls.SetChildIndex(this.languageslabel, 0);
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.openBrowserButton);
			this.mainPanel.Controls.Add(this.progressBar);
			this.mainPanel.Controls.Add(this.enterTicketInfoLabel);
			this.mainPanel.Controls.Add(this.enterTicketLabel);
			this.mainPanel.Controls.Add(this.dash4);
			this.mainPanel.Controls.Add(this.dash3);
			this.mainPanel.Controls.Add(this.dash2);
			this.mainPanel.Controls.Add(this.dash1);
			this.mainPanel.Controls.Add(this.ticket4_tb);
			this.mainPanel.Controls.Add(this.ticket5_tb);
			this.mainPanel.Controls.Add(this.ticket3_tb);
			this.mainPanel.Controls.Add(this.ticket2_tb);
			this.mainPanel.Controls.Add(this.ticket1_tb);
			// 
			// previousButton
			// 
			this.previousButton.Text = "~ButtonPrevious";
			// 
			// languageComboBox
			// 
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.FormattingEnabled = true;
			this.languageComboBox.Location = new System.Drawing.Point(12, 23);
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Size = new System.Drawing.Size(211, 21);
			this.languageComboBox.TabIndex = 0;
			this.languageComboBox.SelectedValueChanged += new System.EventHandler(this.languageComboBox_SelectedValueChanged);
			// 
			// languageslabel
			// 
			this.languageslabel.AutoSize = true;
			this.languageslabel.Location = new System.Drawing.Point(241, 26);
			this.languageslabel.Name = "languageslabel";
			this.languageslabel.Size = new System.Drawing.Size(0, 13);
			this.languageslabel.TabIndex = 2;
			// 
			// ticket1_tb
			// 
			this.ticket1_tb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.ticket1_tb.Location = new System.Drawing.Point(84, 51);
			this.ticket1_tb.Name = "ticket1_tb";
			this.ticket1_tb.Size = new System.Drawing.Size(75, 20);
			this.ticket1_tb.TabIndex = 0;
			this.ticket1_tb.TextChanged += new System.EventHandler(this.ticket1_tb_TextChanged);
			// 
			// ticket2_tb
			// 
			this.ticket2_tb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.ticket2_tb.Location = new System.Drawing.Point(176, 51);
			this.ticket2_tb.Name = "ticket2_tb";
			this.ticket2_tb.Size = new System.Drawing.Size(75, 20);
			this.ticket2_tb.TabIndex = 1;
			this.ticket2_tb.TextChanged += new System.EventHandler(this.ticket2_tb_TextChanged);
			// 
			// ticket3_tb
			// 
			this.ticket3_tb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.ticket3_tb.Location = new System.Drawing.Point(268, 51);
			this.ticket3_tb.Name = "ticket3_tb";
			this.ticket3_tb.Size = new System.Drawing.Size(75, 20);
			this.ticket3_tb.TabIndex = 2;
			this.ticket3_tb.TextChanged += new System.EventHandler(this.ticket3_tb_TextChanged);
			// 
			// ticket5_tb
			// 
			this.ticket5_tb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.ticket5_tb.Location = new System.Drawing.Point(452, 51);
			this.ticket5_tb.Name = "ticket5_tb";
			this.ticket5_tb.Size = new System.Drawing.Size(75, 20);
			this.ticket5_tb.TabIndex = 4;
			this.ticket5_tb.TextChanged += new System.EventHandler(this.ticket5_tb_TextChanged);
			// 
			// ticket4_tb
			// 
			this.ticket4_tb.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.ticket4_tb.Location = new System.Drawing.Point(360, 51);
			this.ticket4_tb.Name = "ticket4_tb";
			this.ticket4_tb.Size = new System.Drawing.Size(75, 20);
			this.ticket4_tb.TabIndex = 3;
			this.ticket4_tb.TextChanged += new System.EventHandler(this.ticket4_tb_TextChanged);
			// 
			// dash1
			// 
			this.dash1.AutoSize = true;
			this.dash1.Location = new System.Drawing.Point(163, 54);
			this.dash1.Name = "dash1";
			this.dash1.Size = new System.Drawing.Size(10, 13);
			this.dash1.TabIndex = 5;
			this.dash1.Text = "-";
			this.dash1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// dash2
			// 
			this.dash2.AutoSize = true;
			this.dash2.Location = new System.Drawing.Point(255, 54);
			this.dash2.Name = "dash2";
			this.dash2.Size = new System.Drawing.Size(10, 13);
			this.dash2.TabIndex = 6;
			this.dash2.Text = "-";
			this.dash2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// dash3
			// 
			this.dash3.AutoSize = true;
			this.dash3.Location = new System.Drawing.Point(347, 54);
			this.dash3.Name = "dash3";
			this.dash3.Size = new System.Drawing.Size(10, 13);
			this.dash3.TabIndex = 7;
			this.dash3.Text = "-";
			this.dash3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// dash4
			// 
			this.dash4.AutoSize = true;
			this.dash4.Location = new System.Drawing.Point(439, 54);
			this.dash4.Name = "dash4";
			this.dash4.Size = new System.Drawing.Size(10, 13);
			this.dash4.TabIndex = 8;
			this.dash4.Text = "-";
			this.dash4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// enterTicketLabel
			// 
			this.enterTicketLabel.AutoSize = true;
			this.enterTicketLabel.Location = new System.Drawing.Point(12, 23);
			this.enterTicketLabel.Name = "enterTicketLabel";
			this.enterTicketLabel.Size = new System.Drawing.Size(79, 13);
			this.enterTicketLabel.TabIndex = 9;
			this.enterTicketLabel.Text = "* Enter Ticket *";
			// 
			// enterTicketInfoLabel
			// 
			this.enterTicketInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.enterTicketInfoLabel.Location = new System.Drawing.Point(12, 88);
			this.enterTicketInfoLabel.Name = "enterTicketInfoLabel";
			this.enterTicketInfoLabel.Size = new System.Drawing.Size(599, 103);
			this.enterTicketInfoLabel.TabIndex = 10;
			this.enterTicketInfoLabel.Text = "* Enter Ticket Info *";
			// 
			// getTicketInfoWorker
			// 
			this.getTicketInfoWorker.WorkerReportsProgress = true;
			this.getTicketInfoWorker.WorkerSupportsCancellation = true;
			this.getTicketInfoWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.GetTicketInfoWorker_DoWork);
			this.getTicketInfoWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.getTicketInfoWorker_RunWorkerCompleted);
			// 
			// progressBar
			// 
			this.progressBar.Enabled = false;
			this.progressBar.Location = new System.Drawing.Point(12, 268);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(599, 20);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar.TabIndex = 11;
			this.progressBar.Visible = false;
			// 
			// openBrowserButton
			// 
			this.openBrowserButton.AutoSize = true;
			this.openBrowserButton.Location = new System.Drawing.Point(12, 218);
			this.openBrowserButton.Name = "openBrowserButton";
			this.openBrowserButton.Size = new System.Drawing.Size(98, 23);
			this.openBrowserButton.TabIndex = 12;
			this.openBrowserButton.Text = "* Open Browser *";
			this.openBrowserButton.UseVisualStyleBackColor = true;
			this.openBrowserButton.Click += new System.EventHandler(this.OpenBrowserButton_Click);
			// 
			// getAttributeValueFromServerWorker
			// 
			this.getAttributeValueFromServerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.getAttributeValueFromServerWorker_DoWork);
			this.getAttributeValueFromServerWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.getAttributeValueFromServerWorker_RunWorkerCompleted);
			// 
			// WelcomePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(624, 444);
			this.Name = "WelcomePage";
			this.Load += new System.EventHandler(this.WelcomePage_Load);
			this.VisibleChanged += new System.EventHandler(this.WelcomePage_VisibleChanged);
			this.header.ResumeLayout(false);
			this.header.PerformLayout();
			this.footer.ResumeLayout(false);
			this.footer.PerformLayout();
			this.infoPanel.ResumeLayout(false);
			this.infoPanel.PerformLayout();
			this.mainPanel.ResumeLayout(false);
			this.mainPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Label languageslabel;
		private System.Windows.Forms.ComboBox languageComboBox;
		private System.Windows.Forms.TextBox ticket1_tb;
		private System.Windows.Forms.TextBox ticket4_tb;
		private System.Windows.Forms.TextBox ticket5_tb;
		private System.Windows.Forms.TextBox ticket3_tb;
		private System.Windows.Forms.TextBox ticket2_tb;
		private System.Windows.Forms.Label dash1;
		private System.Windows.Forms.Label dash4;
		private System.Windows.Forms.Label dash3;
		private System.Windows.Forms.Label dash2;
		private System.Windows.Forms.Label enterTicketInfoLabel;
		private System.Windows.Forms.Label enterTicketLabel;
		private System.ComponentModel.BackgroundWorker getTicketInfoWorker;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button openBrowserButton;
		private System.ComponentModel.BackgroundWorker getAttributeValueFromServerWorker;
	}
}
