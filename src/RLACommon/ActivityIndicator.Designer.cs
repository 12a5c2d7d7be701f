namespace RLACommon
{
  partial class ActivityIndicator
  {
    private void InitializeComponent()
    {
      this.messageLabel = new System.Windows.Forms.Label();
      this.activityPictureBox = new System.Windows.Forms.PictureBox();
      this.cancelButton = new System.Windows.Forms.Button();
      this.panel2 = new System.Windows.Forms.Panel();
      this.buttonShowDetails = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.activityPictureBox)).BeginInit();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // messageLabel
      // 
      this.messageLabel.Dock = System.Windows.Forms.DockStyle.Right;
      this.messageLabel.Location = new System.Drawing.Point(92, 0);
      this.messageLabel.Name = "messageLabel";
      this.messageLabel.Size = new System.Drawing.Size(229, 82);
      this.messageLabel.TabIndex = 1;
      this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // activityPictureBox
      // 
      this.activityPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
      this.activityPictureBox.Image = global::RLACommon.Properties.Resources.progress_spin_tr;
      this.activityPictureBox.Location = new System.Drawing.Point(0, 0);
      this.activityPictureBox.Name = "activityPictureBox";
      this.activityPictureBox.Size = new System.Drawing.Size(86, 82);
      this.activityPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.activityPictureBox.TabIndex = 0;
      this.activityPictureBox.TabStop = false;
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(234, 88);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 0;
      this.cancelButton.Text = "~ButtonCancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // panel2
      // 
      this.panel2.BackColor = System.Drawing.SystemColors.Window;
      this.panel2.Controls.Add(this.activityPictureBox);
      this.panel2.Controls.Add(this.messageLabel);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(321, 82);
      this.panel2.TabIndex = 3;
      // 
      // buttonShowDetails
      // 
      this.buttonShowDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonShowDetails.Location = new System.Drawing.Point(12, 88);
      this.buttonShowDetails.Name = "buttonShowDetails";
      this.buttonShowDetails.Size = new System.Drawing.Size(80, 23);
      this.buttonShowDetails.TabIndex = 4;
      this.buttonShowDetails.Text = "~ButtonShowDetails";
      this.buttonShowDetails.UseVisualStyleBackColor = true;
      this.buttonShowDetails.Visible = false;
      this.buttonShowDetails.Click += new System.EventHandler(this.buttonShowDetails_Click);
      // 
      // ActivityIndicator
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(321, 123);
      this.Controls.Add(this.buttonShowDetails);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.panel2);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ActivityIndicator";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "~ActivityIndicator";
      this.Load += new System.EventHandler(this.ActivityIndicator_Load);
      ((System.ComponentModel.ISupportInitialize)(this.activityPictureBox)).EndInit();
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
