/*
 * Lets the user pick one license target: a local entry that always sits first in the list, plus
 * any servers found by the shared search in WizardFrame. If that search is still running when the
 * page loads, a worker waits for it in the background and fills the list when it ends. Changing
 * the selection keeps exactly one item checked. Next copies the checked item into
 * WizardFrame.currentServer, or null for the local entry, and checks the server's runtime version.
 * If the version check fails and the user agrees, a second worker looks up a URL and opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Net.Sockets;
using System.Threading;

using System.ComponentModel;

using System.Diagnostics;
using System.Management;

namespace VellaZo
{
    public class LocalOrLanPage : WizardPage
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label searchingServersLabel;
        private System.ComponentModel.BackgroundWorker waitingForServersWorker;
        private System.Windows.Forms.CheckedListBox serversCheckedListBox;
        private System.ComponentModel.BackgroundWorker getAttributeValueFromServerWorker;

        public LocalOrLanPage()
        {
            headerLabel.Text = "~SelectLocationOfLicense";
            infoLabel.Text = "~LocationOfLicenseInfoText";
            helpId = "activation-wizard-target";

            InitializeComponent();
        }

        private void LocalOrLanPage_Load(object sender, EventArgs e)
        {

            // The list is rebuilt on each load, so the local entry is always at index 0 and
            // checked by default, and found servers are appended after it without duplicates from
            // an earlier load.
            this.serversCheckedListBox.Items.Clear();
            this.serversCheckedListBox.Items.AddRange(new object[] { new WizardFrame.Server() });
            this.serversCheckedListBox.SelectedIndex = 0;
            serversCheckedListBox.SetItemCheckState(0, CheckState.Checked);

            // While the shared search is busy, the list is filled by the waiting worker's
            // completion handler instead of here.
            if (WizardFrame.findServersWorker.IsBusy)
            {
                searchingServersLabel.Visible = true;
                progressBar.Visible = true;
                waitingForServersWorker.RunWorkerAsync();
            }
            else
            {
                fillServerList();
            }
        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {
            // Set before the null-license return, so the direction is recorded even when the page
            // refuses to advance.
            WizardFrame.isNavigationDirNext = true;

            if (WizardFrame.currentLicense == null)
            {
                return;
            }


            // Cleared first so a server from an earlier visit cannot survive. The loop keeps the
            // last checked item, and the selection handler keeps that to one item.
            WizardFrame.currentServer = null;
            try
            {
                for (int i = 0; i < this.serversCheckedListBox.Items.Count; i++)
                {
                    if (serversCheckedListBox.GetItemCheckState(i) == CheckState.Checked)
                    {
                        WizardFrame.currentServer = (WizardFrame.Server)serversCheckedListBox.Items[i];
                    }
                }

                if (WizardFrame.currentServer == null)
                {
                    return;
                }

                // The local choice reaches later pages as a null currentServer and still goes on
                // to the base navigation.
                if (WizardFrame.currentServer.local)
                {
                    WizardFrame.currentServer = null;
                }
                else if (!WizardFrame.isMinimumCodemeterRuntimeInstalled(WizardFrame.currentServer.ipAddress))
                {
                    string msg = WizardFrame.GetTranslation("~WrongCodemeterRuntimeVersionOnServer");
                    string title = WizardFrame.GetTranslation("~LicenseActivationWizard");
                    var result = MessageBox.Show(msg, title,
                                                 MessageBoxButtons.YesNo,
                                                 MessageBoxIcon.Warning);

                    // Whether or not the user answers Yes, the page stays put because of the
                    // return below. On Yes, Next stays disabled until the lookup finishes.
                    if (result == DialogResult.Yes)
                    {
                        // RunWorkerAsync throws if the worker is already running, so a second
                        // click during a lookup does nothing.
                        if(getAttributeValueFromServerWorker.IsBusy == false)
                        {
                            nextButton.Enabled = false;
                            progressBar.Visible = true;
                            progressBar.Enabled = true;
                            getAttributeValueFromServerWorker.RunWorkerAsync();
                        }
                    }

                    return;
                }
            }
            catch
            {
                // Any failure, such as an item that does not cast to Server, leaves the page
                // without advancing.
                return;
            }

            base.nextButton_Click(sender, e);

        }

        /// <summary>
        /// Appends found servers after the local entry. A null or empty list leaves only the local
        /// entry, and any exception is swallowed.
        /// </summary>
        public void fillServerList()
        {
            try
            {
                if (WizardFrame.foundServers != null && WizardFrame.foundServers.Count > 0)
                {
                    WizardFrame.Server[] serverList = WizardFrame.foundServers.ToArray();

                    this.serversCheckedListBox.Items.AddRange(serverList);
                }
            }
            catch
            {
            }
        }

        private void waitingForServersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Polls the shared search every 300 ms on a pool thread and touches no controls here.
            while (WizardFrame.findServersWorker.IsBusy)
            {
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Runs after the polling loop ends, hiding the searching indicators before the list is
        /// filled.
        /// </summary>
        private void waitingForServersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            searchingServersLabel.Visible = false;
            progressBar.Visible = false;

            fillServerList();
        }

        /// <summary>
        /// Makes the checked list act like radio buttons: with three items, selecting index 2
        /// checks item 2 and unchecks items 0 and 1. With no selection (index -1), the checks stay
        /// as they are.
        /// </summary>
        private void serversCheckedListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckedListBox checkedListBox = sender as CheckedListBox;
            if (checkedListBox == null) { return; }

            try
            {
                if (checkedListBox.SelectedIndex != -1)
                {
                    for (int i = 0; i < checkedListBox.Items.Count; i++)
                    {
                        if (checkedListBox.SelectedIndex == i)
                        {
                            serversCheckedListBox.SetItemCheckState(i, CheckState.Checked);
                        }
                        else
                        {
                            serversCheckedListBox.SetItemCheckState(i, CheckState.Unchecked);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The sender is the page itself, so the label is translated each time the page is shown.
        /// </summary>
        private void LocalOrLanPage_VisibleChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Form form = sender as System.Windows.Forms.Form;
            if (form != null && form.Visible == true)
            {
                searchingServersLabel.Text = WizardFrame.GetTranslation("~TitleWaitWhileSearchingLicenseServers");
            }
        }

        /// <summary>
        /// The result is not returned through the event args. It is left in
        /// WizardFrame.codemeterRuntimeUrl, where the completion handler reads it.
        /// </summary>
        private void getAttributeValueFromServerWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            WizardFrame.FindCodemeterRuntimeUrl();
        }

        /// <summary>
        /// Restores the controls that Next disabled before reporting. An empty or whitespace URL
        /// counts as a failed lookup; otherwise the URL is opened with the system's default
        /// handler.
        /// </summary>
        private void getAttributeValueFromServerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Visible = false;
            progressBar.Enabled = false;
            nextButton.Enabled = true;
            if (string.IsNullOrWhiteSpace(WizardFrame.codemeterRuntimeUrl))
            {
                string msg = WizardFrame.GetTranslation("~MessageCannotAccessLicenseServer");
                string title = WizardFrame.GetTranslation("~LicenseActivationWizard");

                MessageBox.Show(msg, title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
            else
            {
                try { Process.Start(WizardFrame.codemeterRuntimeUrl); } catch { } // Mono throws when no URL handler (xdg-open) is installed
            }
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
        /// Places the controls and wires both workers and the Load and VisibleChanged handlers. The
        /// progress bar uses marquee style because no progress amount is reported.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.searchingServersLabel = new System.Windows.Forms.Label();
            this.waitingForServersWorker = new System.ComponentModel.BackgroundWorker();
            this.serversCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.getAttributeValueFromServerWorker = new System.ComponentModel.BackgroundWorker();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.serversCheckedListBox);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.searchingServersLabel);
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
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(308, 262);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(304, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 4;
            this.progressBar.Visible = false;
            // 
            // searchingServersLabel
            // 
            this.searchingServersLabel.AutoSize = true;
            this.searchingServersLabel.Location = new System.Drawing.Point(12, 268);
            this.searchingServersLabel.Name = "searchingServersLabel";
            this.searchingServersLabel.Size = new System.Drawing.Size(108, 13);
            this.searchingServersLabel.TabIndex = 3;
            this.searchingServersLabel.Text = "* Searching Servers *";
            this.searchingServersLabel.Visible = false;
            // 
            // waitingForServersWorker
            // 
            this.waitingForServersWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.waitingForServersWorker_DoWork);
            this.waitingForServersWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.waitingForServersWorker_RunWorkerCompleted);
            // 
            // serversCheckedListBox
            // 
            this.serversCheckedListBox.FormattingEnabled = true;
            this.serversCheckedListBox.Location = new System.Drawing.Point(60, 46);
            this.serversCheckedListBox.Name = "serversCheckedListBox";
            this.serversCheckedListBox.Size = new System.Drawing.Size(507, 124);
            this.serversCheckedListBox.TabIndex = 5;
            this.serversCheckedListBox.SelectedIndexChanged += new System.EventHandler(this.serversCheckedListBox_SelectedIndexChanged);
            // 
            // getAttributeValueFromServerWorker
            // 
            this.getAttributeValueFromServerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.getAttributeValueFromServerWorker_DoWork);
            this.getAttributeValueFromServerWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.getAttributeValueFromServerWorker_RunWorkerCompleted);
            // 
            // LocalOrLanPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "LocalOrLanPage";
            this.Text = "LocalOrLanPage";
            this.Load += new System.EventHandler(this.LocalOrLanPage_Load);
            this.VisibleChanged += new System.EventHandler(this.LocalOrLanPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
