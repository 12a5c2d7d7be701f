/*
 * Lets the user choose whether the current license goes into a software container or onto a
 * dongle, and records that choice in the shared static WizardFrame state. When the page becomes
 * visible, it skips itself if the license has no dongle container type. Otherwise it starts
 * findDonglesWorker, which collects dongle serials off the UI thread, and the completion handler
 * fills the checked list. Picking a list entry forces dongle mode and keeps exactly that entry
 * checked. Next writes the checked dongle, or null for the software choice, to
 * WizardFrame.currentContainer before the base navigation runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CodeMeterApi_AS;

namespace VellaZo
{
    public partial class ActOrDonglePage : WizardPage
    {
        public ActOrDonglePage()
        {
            headerLabel.Text = "~SelectLicenseType";
            infoLabel.Text = "~SelectLicenseTypeInfo";

            helpId = "activation-wizard-container";
            
            InitializeComponent();
        }
        
        private void dongleLicenseRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (softwareRadioButton.Checked)
                {
                    dongleListBox.Enabled = false;
                    // Setting -1 also raises dongleListBox_SelectedIndexChanged, but that handler
                    // ignores -1, so the software choice is not switched back.
                    dongleListBox.SelectedIndex = -1;
                }
                else
                {
                    dongleListBox.Enabled = true;
                    // Reselects the checked entry when dongle mode is turned on. The resulting
                    // SelectedIndexChanged keeps the dongle radio checked and all other entries
                    // unchecked.
                    for (int i = 0; i < dongleListBox.Items.Count; i++)
                    {
                        if (dongleListBox.GetItemCheckState(i) == CheckState.Checked)
                        {
                            dongleListBox.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        protected override void nextButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                WizardFrame.isNavigationDirNext = true;
                // Cleared first so that the software choice moves on with a null container.
                WizardFrame.currentContainer = null;
                if (dongleLicenseRadioButton.Checked)
                {
                    // If several entries were checked, the last one in list order is kept.
                    for (int i = 0; i < dongleListBox.Items.Count; i++)
                    {
                        if (dongleListBox.GetItemCheckState(i) == CheckState.Checked)
                        {
                            WizardFrame.currentContainer = (WizardFrame.CmContainer)dongleListBox.Items[i];
                        }
                    }
                    // Dongle mode with no checked entry stays on this page.
                    if (WizardFrame.currentContainer == null)
                        return;
                }

                base.nextButton_Click(sender, e);
            }
            catch { }
        }

        /// <summary>
        /// Linear search by serial; a null list counts as not found.
        /// </summary>
        private bool isSerialInContainerList(string serial, List<WizardFrame.CmContainer> list)
        {
            if (list == null)
                return false;

            foreach (WizardFrame.CmContainer cont in list)
                if (serial == cont.serial)
                    return true;

            return false;
        }

        /// <summary>
        /// For every container type index of lic that IsCmDongle accepts, asks CodeMeterWrapper for
        /// serials matching that index's firm code (read from WizardFrame.currentLicense) and
        /// CmActId. A serial reported for two types is added once. Returns null for a null lic, and
        /// otherwise an array that may be empty.
        /// </summary>
        private WizardFrame.CmContainer[] getDonglesOfLicense(CodeMeterWrapper.AggregatedLicenses lic, WizardFrame.Server server)
        {
            if (lic == null)
                return null;

            List<WizardFrame.CmContainer> list = new List<WizardFrame.CmContainer>();
            // Without a server, the host is null.
            string host = server != null ? server.ipAddress : null;
            for (int i = 0; i < lic.numOfcontainerTypes; i++)
            {
                if (!lic.IsCmDongle(i)) continue;
                string[] serials = CodeMeterWrapper.GetCmContainerList(host, false, true, WizardFrame.currentLicense.GetFirmCode(i), lic.GetCmActId(i));
                if (serials == null || serials.Length == 0) continue;

                foreach (string serial in serials)
                    if (!isSerialInContainerList(serial, list))
                        list.Add(new WizardFrame.CmContainer(serial, server));
            }

            return list.ToArray();

        }

        /// <summary>
        /// Runs on the worker thread. e.Result stays null when there is no current license or the
        /// lookup throws.
        /// </summary>
        private void findDonglesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (WizardFrame.currentLicense == null)
                return;
            
            WizardFrame.CmContainer[] result = null;
            try
            {
                result = getDonglesOfLicense(WizardFrame.currentLicense, WizardFrame.currentServer);
            }
            catch { }
            e.Result = result;
        }

        /// <summary>
        /// Runs after DoWork finishes and hides the search indicators. An empty or null result
        /// leaves the list empty and the dongle radio disabled from the visibility handler.
        /// </summary>
        private void findDonglesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            searchingDonglesLabel.Visible = false;
            progressBar.Visible = false;

            WizardFrame.CmContainer[] dongles = e.Result as WizardFrame.CmContainer[];
            try
            {
                dongleListBox.Items.Clear();
                
                if (dongles == null || dongles.Length == 0)
                    return;

                dongleListBox.Items.AddRange(dongles);
                // The first dongle is pre-checked. It is also selected only in dongle mode, so in
                // software mode nothing is highlighted.
                dongleListBox.SetItemCheckState(0, CheckState.Checked);
                dongleLicenseRadioButton.Enabled = true;
                if (softwareRadioButton.Checked)
                {
                    dongleListBox.SelectedIndex = -1;
                }
                else
                {
                    dongleListBox.SelectedIndex = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// Makes the checked state follow the selection. For example, with three entries, selecting
        /// index 1 checks entry 1 and unchecks 0 and 2, and selecting any entry switches the page
        /// to dongle mode.
        /// </summary>
        private void dongleListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckedListBox listBox = sender as CheckedListBox;
            if (listBox == null)
                return;

            try
            {
                if (listBox.SelectedIndex != -1)
                {
                    softwareRadioButton.Checked = false;
                    dongleLicenseRadioButton.Checked = true; 
                    for (int i = 0; i < listBox.Items.Count; i++)
                    {
                        if (listBox.SelectedIndex == i)
                        {
                            dongleListBox.SetItemCheckState(i, CheckState.Checked);
                        }
                        else
                        {
                            dongleListBox.SetItemCheckState(i, CheckState.Unchecked);
                        }
                    }
                }
            }
            catch { }
        }

        private void ActOrDonglePage_VisibleChanged(object sender, EventArgs e)
        {
            ActOrDonglePage page = sender as ActOrDonglePage;
            if (page == null)
                return;

            try
            {
                if (page.Visible)
                {
                    // A negative result means the license has no dongle container type, so no
                    // container is chosen and the page is skipped.
                    if (WizardFrame.currentLicense.HasCmDongleContainerType() < 0)
                    {
                        WizardFrame.currentContainer = null;
                        skipPage();
                        return;
                    }

                    // Without a software container type, the software option is cleared and
                    // disabled.
                    if (WizardFrame.currentLicense.HasCmActContainerType() < 0)
                    {
                        softwareRadioButton.Checked = false;
                        softwareRadioButton.Enabled = false;
                    }

                    searchingDonglesLabel.Text = WizardFrame.GetTranslation("~SearchingForDongles");
                    softwareRadioButton.Text = WizardFrame.GetTranslation("~ActivateCmActLicenseInfo");
                    dongleLicenseRadioButton.Text = WizardFrame.GetTranslation("~ActivateCmDongleLicenseInfo"); 
                    
                    // RunWorkerAsync must not be called while the worker is still busy. Showing
                    // the page again during a search reuses the running search.
                    if (!findDonglesWorker.IsBusy)
                    {
                        // Stays disabled until the search result enables it.
                        dongleLicenseRadioButton.Enabled = false;
                        dongleListBox.Items.Clear();
                        // With no software option, dongle mode is preselected while the search
                        // runs.
                        if (WizardFrame.currentLicense.HasCmActContainerType() < 0)
                        {
                            dongleLicenseRadioButton.Checked = true;
                        }

                        searchingDonglesLabel.Visible = true;
                        progressBar.Visible = true;
                        findDonglesWorker.RunWorkerAsync();
                    }
                }
            }
            catch { }
        }

    }
}
