namespace RLAChat
{
	partial class MessageControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.senderLabel = new System.Windows.Forms.Label();
			this.closeButton = new System.Windows.Forms.Button();
			this.messageBox = new System.Windows.Forms.RichTextBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.senderLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.closeButton, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.messageBox, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(296, 100);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// senderLabel
			// 
			this.senderLabel.AutoSize = true;
			this.senderLabel.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.senderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.senderLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.senderLabel.Location = new System.Drawing.Point(0, 0);
			this.senderLabel.Margin = new System.Windows.Forms.Padding(0);
			this.senderLabel.Name = "senderLabel";
			this.senderLabel.Size = new System.Drawing.Size(270, 23);
			this.senderLabel.TabIndex = 0;
			this.senderLabel.Text = "senderLabel";
			this.senderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.closeButton.FlatAppearance.BorderSize = 0;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.closeButton.Location = new System.Drawing.Point(270, 0);
			this.closeButton.Margin = new System.Windows.Forms.Padding(0);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(26, 23);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "X";
			this.closeButton.UseVisualStyleBackColor = false;
			// 
			// messageBox
			// 
			this.messageBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.messageBox.BackColor = System.Drawing.SystemColors.Window;
			this.messageBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tableLayoutPanel1.SetColumnSpan(this.messageBox, 2);
			this.messageBox.Location = new System.Drawing.Point(8, 31);
			this.messageBox.Margin = new System.Windows.Forms.Padding(8);
			this.messageBox.Name = "messageBox";
			this.messageBox.ReadOnly = true;
			this.messageBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.messageBox.Size = new System.Drawing.Size(280, 61);
			this.messageBox.TabIndex = 0;
			this.messageBox.Text = "";
			this.messageBox.ZoomFactor = 1.4F;
			this.messageBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.messageBox_ContentsResized);
			// 
			// MessageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "MessageControl";
			this.Size = new System.Drawing.Size(296, 150);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label senderLabel;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.RichTextBox messageBox;
	}
}
