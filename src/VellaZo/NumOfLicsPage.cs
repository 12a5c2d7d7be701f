/*
 * Lets the user choose how many units of the current license to activate and stores the result in
 * the shared WizardFrame.numOfChosenLics. When the page becomes visible with a license count of 1,
 * it sets the count to 1 and skips itself. On Next, the number in the up-down control is clamped
 * to the range 1 to the license count before the base navigation runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace VellaZo
{
    public class NumOfLicsPage : WizardPage
    {
        private System.ComponentModel.IContainer components;
        public Label licensesToActivateTitleLabel;
        private Label licenseCountTitleLabel;
        private Label licenseNameTitleLabel;
        public NumericUpDown numOfChosenlicensesNumUD;
        public Label licenseCountLabel;
        public Label licenseNameLabel;

        public NumOfLicsPage()
        {
            headerLabel.Text = "~TitleSelectNumberOfLicenses";
            infoLabel.Text = "~NumberOfLicensesToActivateInfo";
            helpId = "license-managment";


            InitializeComponent();


            // Must come after InitializeComponent, because that is where the label is created;
            // before it, the field is still null.
            licensesToActivateTitleLabel.Text = "~TitleNumberOfLicensesToBeActivated";
        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {

            WizardFrame.isNavigationDirNext = true;

            if (WizardFrame.currentLicense == null)
            {
                return;
            }


            try
            {
                // This first value is overwritten at once by the control's value and only stands
                // if reading the control throws.
                WizardFrame.numOfChosenLics = WizardFrame.currentLicense.licenseCount;
                WizardFrame.numOfChosenLics = (int)this.numOfChosenlicensesNumUD.Value;
                // Clamps to the range 1 to licenseCount: with licenseCount 4, a control value of
                // 10 becomes 4, and a value of 0 becomes 1.
                if (WizardFrame.numOfChosenLics < 1)
                {
                    WizardFrame.numOfChosenLics = 1;
                }
                else if (WizardFrame.numOfChosenLics > WizardFrame.currentLicense.licenseCount)
                {
                    WizardFrame.numOfChosenLics = WizardFrame.currentLicense.licenseCount;
                }

                // Reached only if nothing above throws. Any exception is swallowed and the page
                // stays put.
                base.nextButton_Click(sender, e);
            }
            catch { }
        }

        private void NumOfLicsPage_VisibleChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Form form = sender as System.Windows.Forms.Form;
            try
            {
                if (form != null && form.Visible == true)
                {
                    // With one license there is nothing to choose, so the count is fixed at 1 and
                    // the labels are not translated.
                    if (WizardFrame.currentLicense.licenseCount == 1)
                    {
                        WizardFrame.numOfChosenLics = 1;
                        this.skipPage();
                        return;
                    }
                    licenseNameTitleLabel.Text = WizardFrame.GetTranslation("~FrmTxtName");
                    licenseCountTitleLabel.Text = WizardFrame.GetTranslation("~TitleAvailableNumberOfLicenses");
                    
                }
            }
            catch { }
        }

        private void NumOfLicsPage_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the labels and up-down control. The up-down control starts at 10 with a minimum
        /// of 1, and the Load and VisibleChanged handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.licenseNameTitleLabel = new System.Windows.Forms.Label();
            this.licenseNameLabel = new System.Windows.Forms.Label();
            this.licenseCountTitleLabel = new System.Windows.Forms.Label();
            this.licenseCountLabel = new System.Windows.Forms.Label();
            this.licensesToActivateTitleLabel = new System.Windows.Forms.Label();
            this.numOfChosenlicensesNumUD = new System.Windows.Forms.NumericUpDown();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOfChosenlicensesNumUD)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.numOfChosenlicensesNumUD);
            this.mainPanel.Controls.Add(this.licensesToActivateTitleLabel);
            this.mainPanel.Controls.Add(this.licenseCountLabel);
            this.mainPanel.Controls.Add(this.licenseCountTitleLabel);
            this.mainPanel.Controls.Add(this.licenseNameLabel);
            this.mainPanel.Controls.Add(this.licenseNameTitleLabel);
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
            // licenseNameTitleLabel
            // 
            this.licenseNameTitleLabel.AutoSize = true;
            this.licenseNameTitleLabel.Location = new System.Drawing.Point(12, 75);
            this.licenseNameTitleLabel.Name = "licenseNameTitleLabel";
            this.licenseNameTitleLabel.Size = new System.Drawing.Size(89, 13);
            this.licenseNameTitleLabel.TabIndex = 0;
            this.licenseNameTitleLabel.Text = "* License Name *";
            // 
            // licenseNameLabel
            // 
            this.licenseNameLabel.AutoSize = true;
            this.licenseNameLabel.Location = new System.Drawing.Point(223, 75);
            this.licenseNameLabel.Name = "licenseNameLabel";
            this.licenseNameLabel.Size = new System.Drawing.Size(138, 13);
            this.licenseNameLabel.TabIndex = 1;
            this.licenseNameLabel.Text = "* FluidDraw P5 Permanent *";
            // 
            // licenseCountTitleLabel
            // 
            this.licenseCountTitleLabel.AutoSize = true;
            this.licenseCountTitleLabel.Location = new System.Drawing.Point(12, 120);
            this.licenseCountTitleLabel.Name = "licenseCountTitleLabel";
            this.licenseCountTitleLabel.Size = new System.Drawing.Size(89, 13);
            this.licenseCountTitleLabel.TabIndex = 2;
            this.licenseCountTitleLabel.Text = "* License Count *";
            // 
            // licenseCountLabel
            // 
            this.licenseCountLabel.AutoSize = true;
            this.licenseCountLabel.Location = new System.Drawing.Point(223, 120);
            this.licenseCountLabel.Name = "licenseCountLabel";
            this.licenseCountLabel.Size = new System.Drawing.Size(33, 13);
            this.licenseCountLabel.TabIndex = 3;
            this.licenseCountLabel.Text = "* 10 *";
            // 
            // licensesToActivateTitleLabel
            // 
            this.licensesToActivateTitleLabel.AutoSize = true;
            this.licensesToActivateTitleLabel.Location = new System.Drawing.Point(12, 165);
            this.licensesToActivateTitleLabel.Name = "licensesToActivateTitleLabel";
            this.licensesToActivateTitleLabel.Size = new System.Drawing.Size(117, 13);
            this.licensesToActivateTitleLabel.TabIndex = 4;
            this.licensesToActivateTitleLabel.Text = "* Licenses to Activate *";
            // 
            // numOfChosenlicensesNumUD
            // 
            this.numOfChosenlicensesNumUD.Location = new System.Drawing.Point(226, 163);
            this.numOfChosenlicensesNumUD.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numOfChosenlicensesNumUD.Name = "numOfChosenlicensesNumUD";
            this.numOfChosenlicensesNumUD.Size = new System.Drawing.Size(66, 20);
            this.numOfChosenlicensesNumUD.TabIndex = 6;
            this.numOfChosenlicensesNumUD.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // NumOfLicsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "NumOfLicsPage";
            this.Text = "NumOfLicsPage";
            this.Load += new System.EventHandler(this.NumOfLicsPage_Load);
            this.VisibleChanged += new System.EventHandler(this.NumOfLicsPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOfChosenlicensesNumUD)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
