/*
 * Lets the user either deactivate licenses or move a single license. Deactivation follows the
 * normal base navigation. Moving sets WizardFrame.numOfChosenLics to 1 and raises the local CmAct
 * container flag, then shows WizardFrame.deActivationPage directly in place of this page. The
 * radio button texts are translated again on each visibility change.
 */
using System;

namespace VellaZo
{
    public partial class BorrowOrDeactivatePage : WizardPage
    {
        public BorrowOrDeactivatePage()
        {
            headerLabel.Text = "~DeactivateOrBorrowLicenses";
            infoLabel.Text = "~DeactivateOrBorrowLicensesInfoText";

            helpId = "activation-wizard-deact-or-move1";

            InitializeComponent();

        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = true;

            if (deacivateRadioButton.Checked)
            {
                base.nextButton_Click(sender, e);
            }
            else
            {
                WizardFrame.numOfChosenLics = 1;
                WizardFrame.moveLicenseIntoLocalCmActContainer = true;
                WizardFrame.deActivationPage.Show();
                this.Hide();
            }
        }

        private void BorrowOrDeactivatePage_VisibleChanged(object sender, EventArgs e)
        {
            deacivateRadioButton.Text = WizardFrame.GetTranslation("~DeactivateLicenses");
            borrowRadioButton.Text = WizardFrame.GetTranslation("~MoveSingleLicense");
        }
    }
}
