namespace VellaZo
{
    partial class BorrowOrDeactivatePage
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
            this.borrowRadioButton = new System.Windows.Forms.RadioButton();
            this.deacivateRadioButton = new System.Windows.Forms.RadioButton();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.borrowRadioButton);
            this.mainPanel.Controls.Add(this.deacivateRadioButton);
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
            // borrowRadioButton
            // 
            this.borrowRadioButton.AutoSize = true;
            this.borrowRadioButton.Location = new System.Drawing.Point(42, 147);
            this.borrowRadioButton.Name = "borrowRadioButton";
            this.borrowRadioButton.Size = new System.Drawing.Size(112, 17);
            this.borrowRadioButton.TabIndex = 3;
            this.borrowRadioButton.Text = "* Borrow License *";
            this.borrowRadioButton.UseVisualStyleBackColor = true;
            // 
            // deacivateRadioButton
            // 
            this.deacivateRadioButton.AutoSize = true;
            this.deacivateRadioButton.Checked = true;
            this.deacivateRadioButton.Location = new System.Drawing.Point(42, 103);
            this.deacivateRadioButton.Name = "deacivateRadioButton";
            this.deacivateRadioButton.Size = new System.Drawing.Size(131, 17);
            this.deacivateRadioButton.TabIndex = 2;
            this.deacivateRadioButton.TabStop = true;
            this.deacivateRadioButton.Text = "* Deactivate License *";
            this.deacivateRadioButton.UseVisualStyleBackColor = true;
            // 
            // BorrowOrDeactivatePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "BorrowOrDeactivatePage";
            this.VisibleChanged += new System.EventHandler(this.BorrowOrDeactivatePage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RadioButton borrowRadioButton;
        private System.Windows.Forms.RadioButton deacivateRadioButton;
    }
}
