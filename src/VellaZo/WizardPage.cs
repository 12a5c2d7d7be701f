using System;
using System.Drawing;
using System.Windows.Forms;

namespace VellaZo
{
    /// <summary>
    /// Base of every wizard page. Its constructor makes the shared controls (header, info panel,
    /// main panel, footer with the navigation buttons) before the page's own InitializeComponent,
    /// so a page can set headerLabel, infoLabel and helpId first. WizardFrame embeds the pages
    /// (TopLevel = false) and shows one at a time.
    /// </summary>
    public class WizardPage : Form
    {
        public WizardPage previousPage;
        public WizardPage nextPage;
        public string helpId;

        public Label infoLabel;
        protected Label headerLabel;
        protected Panel header;
        protected Panel infoPanel;
        protected Panel mainPanel;
        protected Panel footer;
        protected Button previousButton;
        protected Button nextButton;
        protected Button quitButton;
        protected Button helpButton;

        public WizardPage()
        {
            this.header = new Panel();
            this.headerLabel = new Label();
            this.infoPanel = new Panel();
            this.infoLabel = new Label();
            this.mainPanel = new Panel();
            this.footer = new FlowLayoutPanel();
            this.previousButton = new Button();
            this.nextButton = new Button();
            this.quitButton = new Button();
            this.helpButton = new Button();
            this.SuspendLayout();

            this.header.BackColor = Color.White;
            this.header.Location = new Point(0, 0);
            this.header.Size = new Size(624, 50);
            this.headerLabel.AutoSize = true;
            this.headerLabel.Font = new Font(this.Font.FontFamily, 11.25F, FontStyle.Bold);
            this.headerLabel.Location = new Point(12, 15);
            this.headerLabel.Text = "* Header *";
            this.header.Controls.Add(this.headerLabel);

            this.infoPanel.Location = new Point(0, 50);
            this.infoPanel.Size = new Size(624, 55);
            this.infoLabel.Location = new Point(12, 6);
            this.infoLabel.Size = new Size(600, 45);
            this.infoLabel.Text = "* Info *";
            this.infoPanel.Controls.Add(this.infoLabel);

            this.mainPanel.Location = new Point(0, 105);
            this.mainPanel.Size = new Size(624, 295);

            ((FlowLayoutPanel)this.footer).FlowDirection = FlowDirection.RightToLeft;
            this.footer.Location = new Point(0, 400);
            this.footer.Size = new Size(624, 44);
            this.footer.Padding = new Padding(6, 8, 6, 0);
            foreach (Button b in new Button[] { this.quitButton, this.nextButton, this.previousButton, this.helpButton })
            {
                b.AutoSize = true;
                b.MinimumSize = new Size(75, 23);
                b.UseVisualStyleBackColor = true;
                this.footer.Controls.Add(b);
            }
            this.quitButton.Text = "~MenuItemQuit";
            this.nextButton.Text = "~ButtonNext";
            this.previousButton.Text = "~ButtonPrevious";
            // The title-bar "?" of the frame is not drawn under every window manager, so the page
            // offers its own help button whenever the host program gave a help delegate.
            this.helpButton.Text = "?";
            this.helpButton.Visible = WizardFrame.helpDelegate != null;
            this.quitButton.Click += new EventHandler(this.quitButton_Click);
            this.nextButton.Click += new EventHandler(this.nextButton_Click);
            this.previousButton.Click += new EventHandler(this.previousButton_Click);
            this.helpButton.Click += new EventHandler(this.helpButton_Click);

            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.ClientSize = new Size(624, 444);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.infoPanel);
            this.Controls.Add(this.header);
            this.ResumeLayout(false);
        }

        protected virtual void nextButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = true;
            if (nextPage != null)
            {
                nextPage.Show();
                this.Hide();
            }
        }

        protected virtual void previousButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = false;
            if (previousPage != null)
            {
                previousPage.Show();
                this.Hide();
            }
        }

        /// <summary>
        /// Closes the frame; WizardFrame_FormClosing asks for confirmation.
        /// </summary>
        protected virtual void quitButton_Click(object sender, EventArgs e)
        {
            if (WizardFrame.frame != null)
            {
                WizardFrame.frame.Close();
            }
        }

        public virtual void helpButton_Click(object sender, EventArgs e)
        {
            if (WizardFrame.helpDelegate != null)
            {
                WizardFrame.helpDelegate(WizardFrame.translationTable.currentLanguage.langXmlCode, helpId);
            }
        }

        /// <summary>
        /// Leaves this page in the current direction of navigation, for pages with nothing to ask.
        /// It is called from the page's VisibleChanged, so the switch runs after that event: under
        /// Mono a page hidden inside its own VisibleChanged stays on screen.
        /// </summary>
        protected void skipPage()
        {
            WizardPage target = WizardFrame.isNavigationDirNext ? nextPage : previousPage;
            if (target != null)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    target.Show();
                    this.Hide();
                });
            }
        }
    }
}
