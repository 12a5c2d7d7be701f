namespace RLAChat
{
	partial class SendMessageDialog
	{
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendMessageDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.editor = new RLACommon.ChatRichTextBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Enabled = false;
			this.okButton.Location = new System.Drawing.Point(184, 194);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "~ButtonOK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// editor
			// 
			this.editor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.editor.Location = new System.Drawing.Point(0, 0);
			this.editor.Margin = new System.Windows.Forms.Padding(0);
			this.editor.MaxLength = 2000;
			this.editor.Name = "editor";
			this.editor.Size = new System.Drawing.Size(352, 191);
			this.editor.TabIndex = 0;
			this.editor.Text = "";
			this.editor.ZoomFactor = 1.4F;
			this.editor.TextChanged += new System.EventHandler(this.message_TextChanged);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(265, 194);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "~ButtonCancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// SendMessageDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(352, 229);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.editor);
			this.Controls.Add(this.okButton);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 180);
			this.Name = "SendMessageDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "~Send_Message";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SendMessageDialog_HelpButtonClicked);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SendMessageDialog_HelpRequested);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Button okButton;
		private RLACommon.ChatRichTextBox editor;
		private System.Windows.Forms.Button cancelButton;
	}
}
