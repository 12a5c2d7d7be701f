namespace RLAChat
{
	partial class ChatConfigControl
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
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.soundOnChatMsgCheckBox = new System.Windows.Forms.CheckBox();
			this.soundOnConversationCheckBox = new System.Windows.Forms.CheckBox();
			this.bringToForegroundCheckBox = new System.Windows.Forms.CheckBox();
			this.windowedConversationsCheckBox = new System.Windows.Forms.CheckBox();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel1.Controls.Add(this.soundOnChatMsgCheckBox);
			this.flowLayoutPanel1.Controls.Add(this.soundOnConversationCheckBox);
			this.flowLayoutPanel1.Controls.Add(this.bringToForegroundCheckBox);
			this.flowLayoutPanel1.Controls.Add(this.windowedConversationsCheckBox);
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(295, 94);
			this.flowLayoutPanel1.TabIndex = 0;
			this.flowLayoutPanel1.WrapContents = false;
			// 
			// soundOnChatMsgCheckBox
			// 
			this.soundOnChatMsgCheckBox.AutoSize = true;
			this.soundOnChatMsgCheckBox.Name = "soundOnChatMsgCheckBox";
			this.soundOnChatMsgCheckBox.TabIndex = 0;
			this.soundOnChatMsgCheckBox.Text = "~PlaySoundOnChatMessage";
			this.soundOnChatMsgCheckBox.UseVisualStyleBackColor = true;
			// 
			// soundOnConversationCheckBox
			// 
			this.soundOnConversationCheckBox.AutoSize = true;
			this.soundOnConversationCheckBox.Name = "soundOnConversationCheckBox";
			this.soundOnConversationCheckBox.TabIndex = 1;
			this.soundOnConversationCheckBox.Text = "~PlaySoundOnNewConversation";
			this.soundOnConversationCheckBox.UseVisualStyleBackColor = true;
			// 
			// bringToForegroundCheckBox
			// 
			this.bringToForegroundCheckBox.AutoSize = true;
			this.bringToForegroundCheckBox.Name = "bringToForegroundCheckBox";
			this.bringToForegroundCheckBox.TabIndex = 2;
			this.bringToForegroundCheckBox.Text = "~BringChatToForegroundOnMessage";
			this.bringToForegroundCheckBox.UseVisualStyleBackColor = true;
			// 
			// windowedConversationsCheckBox
			// 
			this.windowedConversationsCheckBox.AutoSize = true;
			this.windowedConversationsCheckBox.Name = "windowedConversationsCheckBox";
			this.windowedConversationsCheckBox.TabIndex = 3;
			this.windowedConversationsCheckBox.Text = "~OpenConversationsInSeparateWindows";
			this.windowedConversationsCheckBox.UseVisualStyleBackColor = true;
			// 
			// ChatConfigControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "ChatConfigControl";
			this.Size = new System.Drawing.Size(295, 94);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.CheckBox soundOnChatMsgCheckBox;
		private System.Windows.Forms.CheckBox soundOnConversationCheckBox;
		private System.Windows.Forms.CheckBox bringToForegroundCheckBox;
		private System.Windows.Forms.CheckBox windowedConversationsCheckBox;
	}
}
