/*
 * Shows the licenses of the applied ticket in a five-column grid, finds in the background which
 * container host holds each one, and turns a click on a row's action button into the next wizard
 * page. Each time the page becomes visible, the grid is refilled from five lists of
 * WizardFrame.ticketInfo and a background worker is started. That worker first waits for
 * WizardFrame.findServersWorker, then queries the local host and each found server for the
 * license's first container and records matches in the static serverOfLicenseTable. On completion
 * the table is copied into the server column, and found licenses get their action labels, which
 * makes those rows clickable. Clicks write the chosen license, server and container into
 * WizardFrame's static fields before showing the next page.
 */
using CodeMeterApi_AS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VellaZo
{
    /// <summary>
    /// Wizard page whose grid rows each carry their AggregatedLicenses object in column 0. Columns
    /// 1 to 4 hold the count, the container, the server (a WizardFrame.Server or a host name
    /// string) and the action button, and every handler addresses cells by these fixed indices.
    /// </summary>
    public class LicensesPage : WizardPage
    {
        /// <summary>
        /// Set by fillLicensesInGridView when a not-activated row gets an Activate button.
        /// LicensesPage_VisibleChanged resets it to false before each refill, so its starting value
        /// true is overwritten before that method reads it.
        /// </summary>
        bool freeLicenseAvailable = true;
        /// <summary>
        /// Set when the ticket holds any replacement license. It makes LicensesPage_VisibleChanged
        /// show the update notice, which takes precedence over the no-free-licenses notice.
        /// </summary>
        bool replacementLicenseAvailable = false;
        /// <summary>
        /// Set when any row offers to restore a license. Together with freeLicenseAvailable, it
        /// suppresses the no-free-licenses notice.
        /// </summary>
        bool licenseToReactivatedAvailable = false;
        /// <summary>
        /// Set when the rows are refilled while waitingForServersWorker runs; the search then
        /// starts again when it completes.
        /// </summary>
        bool searchServersAgain = false;
        /// <summary>
        /// Maps each license, by the same AggregatedLicenses object stored in column 0, to the
        /// server whose container list includes that license's first container. It is static, so it
        /// is shared by all instances and replaced with an empty table by each constructor. The
        /// worker thread writes it in waitingForServersWorker_DoWork, and setServersInGridView
        /// reads it after that worker completes.
        /// </summary>
        public static Dictionary<CodeMeterWrapper.AggregatedLicenses, WizardFrame.Server> serverOfLicenseTable;

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.DataGridView licensesGridView;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label searchingServersLabel;
        /// <summary>
        /// Runs the server search off the UI thread; its completion handler either restarts it or
        /// copies the results into the grid.
        /// </summary>
        private System.ComponentModel.BackgroundWorker waitingForServersWorker;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewButtonColumn Column5;
        /// <summary>
        /// Shows either the update-available notice or the no-free-licenses notice below the grid.
        /// </summary>
        private System.Windows.Forms.Label licencensesInfoLabel;

        public LicensesPage()
        {
            this.headerLabel.Text = "~SelectLicense";
            this.infoLabel.Text = "~LicenseActionInfo";

            this.helpId = "activation-wizard-licenses";

            InitializeComponent();

            // Created in the constructor, so the table exists before the first search can start
            // from fillLicensesInGridView.
            serverOfLicenseTable = new Dictionary<CodeMeterWrapper.AggregatedLicenses, WizardFrame.Server>();
        }

        /// executes actions depending on button and row
        private void licensesGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // return if not button cell
            if (e == null || e.ColumnIndex != 4 || e.RowIndex < 0)
            {
                return;
            }
            // Cleared first and set again only in a branch that leaves the page. Any path that
            // falls through, including an exception, ends with currentLicense null again.
            WizardFrame.currentLicense = null;
            // Marks the move as forward navigation, the flag LicensesPage_VisibleChanged consults
            // before showing its message boxes.
            WizardFrame.isNavigationDirNext = true;
            try
            {
                CodeMeterWrapper.AggregatedLicenses aggLic = null;
                DataGridViewRow clickedRow = licensesGridView.Rows[e.RowIndex];
                // identify aggregated license to activate
                aggLic = clickedRow.Cells[0].Value as CodeMeterWrapper.AggregatedLicenses;
                // Column 0 holds the license object itself, so a row without one, or with another
                // value, does nothing.
                if (aggLic == null)
                {
                    return;
                }
                // The flags are tested in a fixed order, so a license with several flags set takes
                // the first matching branch: not activated, then reactivatable, deactivatable,
                // replacement, and finally not confirmed.
                if (aggLic.notActivated)
                {
                    WizardFrame.currentLicense = aggLic;
                    WizardFrame.numOfLicsToActivatePage.licenseNameLabel.Text = aggLic.name;
                    WizardFrame.numOfLicsToActivatePage.licenseCountLabel.Text = aggLic.licenseCount.ToString();
                    // Maximum is set before Value because NumericUpDown rejects a Value above its
                    // current Maximum. Both equal the full count, e.g. a license with 5 seats
                    // starts at 5 and cannot be raised above it.
                    WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Maximum = aggLic.licenseCount;
                    WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Value = aggLic.licenseCount;
                    WizardFrame.numOfLicsToActivatePage.Show(); this.Hide();
                    return;
                }
                else if (aggLic.canBeReactivated)
                {
                    // Restoring asks for confirmation first, with No as the default button.
                    // Answering No leaves the page with currentLicense null.
                    String title = WizardFrame.GetTranslation("~RestoreLicensesMessageTitle");
                    String message = WizardFrame.GetTranslation("~RestoreLicensesMessage");
                    if (DialogResult.No == MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button2))
                    {
                        return;
                    }
                    WizardFrame.currentLicense = aggLic;
                    WizardFrame.numOfLicsToActivatePage.licenseNameLabel.Text = aggLic.name;
                    WizardFrame.numOfLicsToActivatePage.licenseCountLabel.Text = aggLic.licenseCount.ToString();
                    WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Maximum = aggLic.licenseCount;
                    WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Value = aggLic.licenseCount;
                    WizardFrame.numOfLicsToActivatePage.Show(); this.Hide();
                    return;
                }
                else if (aggLic.canBeDeactivated)
                {
                    // The action text stays empty until setServersInGridView has found a server
                    // for this license. A click before the search ends, or for a license on no
                    // found server, therefore does nothing.
                    DataGridViewButtonCell BtnCell = clickedRow.Cells[4] as DataGridViewButtonCell;
                    if (BtnCell != null && BtnCell.Value != null && BtnCell.Value.ToString() != "")
                    {
                        WizardFrame.currentLicense = aggLic;
                        WizardFrame.currentServer = null;
                        // overwrite currentServer if found server is not local 
                        WizardFrame.Server licServer = clickedRow.Cells[3].Value as WizardFrame.Server;
                        if (licServer != null && !licServer.local)
                        {
                            WizardFrame.currentServer = licServer;
                        }

                        WizardFrame.numOfLicsToDeActivatePage.licenseNameLabel.Text = aggLic.name;
                        WizardFrame.numOfLicsToDeActivatePage.licenseCountLabel.Text = aggLic.licenseCount.ToString();
                        WizardFrame.numOfLicsToDeActivatePage.numOfChosenlicensesNumUD.Maximum = aggLic.licenseCount;
                        WizardFrame.numOfLicsToDeActivatePage.numOfChosenlicensesNumUD.Value = aggLic.licenseCount;
                        // Deactivation fills the labels of numOfLicsToDeActivatePage but shows
                        // borrowOrDeactivatePage instead.
                        WizardFrame.borrowOrDeactivatePage.Show(); this.Hide();
                        return;
                    }
                }
                else if (aggLic.isReplacementLicense)
                {
                    DataGridViewButtonCell BtnCell = clickedRow.Cells[4] as DataGridViewButtonCell;
                    if (BtnCell != null && BtnCell.Value != null && BtnCell.Value.ToString() != "")
                    {
                        WizardFrame.currentLicense = aggLic;
                        WizardFrame.currentServer = null;
                        // overwrite currentServer if found server is not local 
                        WizardFrame.Server licServer = clickedRow.Cells[3].Value as WizardFrame.Server;
                        if (licServer != null && !licServer.local)
                        {
                            WizardFrame.currentServer = licServer;
                        }

                        // Replacement skips choosing a count: numOfChosenLics is set to the full
                        // count and the activation page opens directly. Its container is built
                        // from the license's first container and the server read from column 3.
                        WizardFrame.numOfChosenLics = aggLic.licenseCount;
                        WizardFrame.numOfLicsToActivatePage.licenseNameLabel.Text = aggLic.name;
                        WizardFrame.numOfLicsToActivatePage.licenseCountLabel.Text = aggLic.licenseCount.ToString();
                        WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Maximum = aggLic.licenseCount;
                        WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Value = aggLic.licenseCount;
                        WizardFrame.currentContainer = new WizardFrame.CmContainer(aggLic.containers[0], licServer);
                        WizardFrame.activationPage.Show(); this.Hide();
                        return;
                    }
                }
                else if (aggLic.notConfirmed)
                {
                    DataGridViewButtonCell BtnCell = clickedRow.Cells[4] as DataGridViewButtonCell;
                    if (BtnCell != null && BtnCell.Value != null && BtnCell.Value.ToString() != "")
                    {
                        WizardFrame.currentLicense = aggLic;
                        WizardFrame.currentServer = null;
                        // overwrite currentServer if found server is not local 
                        WizardFrame.Server licServer = clickedRow.Cells[3].Value as WizardFrame.Server;
                        if (licServer != null && !licServer.local)
                        {
                            WizardFrame.currentServer = licServer;
                        }
                        // A not yet confirmed activation continues on the confirmation page with
                        // the full license count and the license's first container.
                        WizardFrame.numOfChosenLics = aggLic.licenseCount;
                        WizardFrame.currentContainer = new WizardFrame.CmContainer(aggLic.containers[0], licServer);
                        WizardFrame.confirmActivationPage.Show(); this.Hide();
                        return;
                    }
                }
            }
            catch
            {
            }
            // Reached when a branch's action text was empty, when no flag matched, or after an
            // exception swallowed by the empty catch.
            WizardFrame.currentLicense = null;
        }

        /// fills the DataGridView <see cref="licensesGridView"/> according to the licenses of <see cref="WizardFrame.ticketInfo"/>
        public void fillLicensesInGridView()
        {
            // return if DataGridView is null or #Collumns!=5
            if (licensesGridView == null || licensesGridView.Columns.Count != 5) return;

            // clear if there are any rows yet
            this.SuspendLayout();
            // Rows are rebuilt from scratch each time. The order of the five loops below fixes the
            // row order, and the colour marks the group: green for not activated, light blue for
            // reactivatable and replacement, default for activated, yellow for not confirmed.
            licensesGridView.Rows.Clear();

            licensesGridView.Columns[0].HeaderText = WizardFrame.GetTranslation("~FrmTxtName");
            licensesGridView.Columns[1].HeaderText = WizardFrame.GetTranslation("~LicenseCount");
            licensesGridView.Columns[2].HeaderText = "CmContainer";
            licensesGridView.Columns[3].HeaderText = WizardFrame.GetTranslation("~TableColumnLicenseServer");
            licensesGridView.Columns[4].HeaderText = WizardFrame.GetTranslation("~Action");

            // fill DataGridView with license names of nonActivatedLicenses
            foreach (CodeMeterWrapper.AggregatedLicenses aggLic in WizardFrame.ticketInfo.nonActivatedLicenses)
            {
                DataGridViewRow row = licensesGridView.Rows[licensesGridView.Rows.Add()];
                row.DefaultCellStyle.BackColor = Color.LawnGreen;
                row.Cells[0].Value = aggLic;
                row.Cells[1].Value = aggLic.licenseCount;
                // Not activated licenses show no container. Every later group reads containers[0],
                // so each of those licenses must hold at least one container.
                row.Cells[2].Value = "";
                DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                if (buttonCell != null)
                {
                    freeLicenseAvailable = true;
                    // The label is set at once because the click handler's not-activated branch
                    // does not depend on the server search.
                    buttonCell.Value = WizardFrame.GetTranslation("~Activate");
                }
            }

            // fill DataGridView with license names of activatedLicenses, be cause of unknown container these must be activated licenses which must be reactivated (because of missing container)
            foreach (CodeMeterWrapper.AggregatedLicenses aggLic in WizardFrame.ticketInfo.activatedAndCanBeReactivatedLicenses)
            {
                DataGridViewRow row = licensesGridView.Rows[licensesGridView.Rows.Add()];
                row.DefaultCellStyle.BackColor = Color.LightBlue;
                row.Cells[0].Value = aggLic;
                row.Cells[1].Value = aggLic.licenseCount;
                row.Cells[2].Value = aggLic.containers[0];
                DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                if (buttonCell != null)
                {
                    licenseToReactivatedAvailable = true;
                    // Set at once for the same reason; the restore branch of the click handler
                    // does not check the action text.
                    buttonCell.Value = WizardFrame.GetTranslation("~RestoreLicenses");
                }
            }

            // fill DataGridView with license names of replacementLicenses, be cause of unknown container these must be activated licenses which can be replaced (because of missing of action)
            foreach (CodeMeterWrapper.AggregatedLicenses aggLic in WizardFrame.ticketInfo.replacementLicenses)
            {
                DataGridViewRow row = licensesGridView.Rows[licensesGridView.Rows.Add()];
                row.DefaultCellStyle.BackColor = Color.LightBlue;
                row.Cells[0].Value = aggLic;
                row.Cells[1].Value = aggLic.licenseCount;
                row.Cells[2].Value = aggLic.containers[0];
                DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                if (buttonCell != null)
                {
                    replacementLicenseAvailable = true;
                    // Replacement, activated and not confirmed rows start with an empty action.
                    // setServersInGridView fills it in only for licenses whose server was found,
                    // and the click handler ignores empty action cells.
                    buttonCell.Value = "";
                }
            }

            // fill DataGridView with license names of activatedLicenses
            foreach (CodeMeterWrapper.AggregatedLicenses aggLic in WizardFrame.ticketInfo.activatedLicenses)
            {
                DataGridViewRow row = licensesGridView.Rows[licensesGridView.Rows.Add()];
                row.Cells[0].Value = aggLic;
                row.Cells[1].Value = aggLic.licenseCount;
                row.Cells[2].Value = aggLic.containers[0];
                DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                if (buttonCell != null)
                {
                    buttonCell.Value = "";
                }
            }

            // fill DataGridView with license names of activatedButNotConfirmedLicenses
            foreach (CodeMeterWrapper.AggregatedLicenses aggLic in WizardFrame.ticketInfo.activatedButNotConfirmedLicenses)
            {
                DataGridViewRow row = licensesGridView.Rows[licensesGridView.Rows.Add()];
                row.DefaultCellStyle.BackColor = Color.Yellow;
                row.Cells[0].Value = aggLic;
                row.Cells[1].Value = aggLic.licenseCount;
                row.Cells[2].Value = aggLic.containers[0];
                DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                if (buttonCell != null)
                {
                    buttonCell.Value = "";
                }
            }

            // adjust width of all columns and their headers to fit the content
            licensesGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            // Layout is resumed before the worker starts, so the grid shows the rows while the
            // search runs.
            this.ResumeLayout(true);
            // RunWorkerAsync throws while the worker is still busy; a search already running read
            // the replaced rows, so it starts again when it completes.
            if (!waitingForServersWorker.IsBusy)
            {
                // set components visible
                searchingServersLabel.Visible = true;
                // The label and bar stay visible until waitingForServersWorker_RunWorkerCompleted
                // hides them after the last restart.
                progressBar.Visible = true;

                // Starts the waitingForServersWorker to databind the Server column of the licensesGridView after all CmContainers have been found.
                waitingForServersWorker.RunWorkerAsync();
            }
            else
            {
                searchServersAgain = true;
            }
        }

        /// sets releasable name of server in grid view, <see cref="LicensesPage.serverOfLicenseTable"/> must be filled before
        public void setServersInGridView()
        {
            // return if DataGridView is null or #Collumns!=5 or Rows is null
            if (licensesGridView == null || licensesGridView.Columns.Count != 5 || licensesGridView.Rows == null) return;
            // Set when a replacement license has no server in serverOfLicenseTable. After the
            // loop, it switches the info label to the not-accessible notice.
            bool replacementNotAccessible = false;

            this.SuspendLayout();
            try
            {
                // iterate over alls rows of licensesGridView
                foreach (DataGridViewRow row in licensesGridView.Rows)
                {
                    CodeMeterWrapper.AggregatedLicenses aggLic = row.Cells[0].Value as CodeMeterWrapper.AggregatedLicenses;
                    if (aggLic != null)
                    {
                        // Reactivatable rows skip the server search: their reference container is
                        // looked up in ticketInfo.hostOfContainer, and column 3 gets a plain
                        // string. The click handler's "as WizardFrame.Server" casts read that
                        // string as null.
                        if (aggLic.canBeReactivated)
                        {
                            string host;
                            if (WizardFrame.ticketInfo.hostOfContainer.TryGetValue(aggLic.referenceLicense.cmcontainer, out host))
                            {
                                row.Cells[3].Value = host;
                            }
                        }
                        else
                        {
                            // set servername or container if no material
                            WizardFrame.Server host;
                            // Only a license present in the table gets a server object in column
                            // 3. For the three flags below it also gets a non-empty action label,
                            // and that label is what enables those rows in
                            // licensesGridView_CellMouseClick.
                            if (serverOfLicenseTable.TryGetValue(aggLic, out host))
                            { // container(s) found
                                row.Cells[3].Value = host;
                                if (aggLic.canBeDeactivated)
                                {
                                    DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                                    if (buttonCell != null)
                                    {
                                        buttonCell.Value = WizardFrame.GetTranslation("~DeactivateReHostLicense");
                                    }
                                }
                                else if (aggLic.isReplacementLicense)
                                {
                                    DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                                    if (buttonCell != null)
                                    {
                                        buttonCell.Value = WizardFrame.GetTranslation("~UpdateLicense");
                                    }
                                }
                                else if (aggLic.notConfirmed)
                                {
                                    DataGridViewButtonCell buttonCell = row.Cells[4] as DataGridViewButtonCell;
                                    if (buttonCell != null)
                                    {
                                        buttonCell.Value = WizardFrame.GetTranslation("~ContinueActivation");
                                    }
                                }
                            }
                            else // container not found
                            {
                                if (aggLic.isReplacementLicense)
                                {
                                    replacementNotAccessible = true;
                                }

                                string hostName;
                                // container hosting a license to be reactivated
                                if (WizardFrame.ticketInfo.hostOfContainer.TryGetValue(aggLic.referenceLicense.cmcontainer, out hostName))
                                {
                                    // When the reference container has a known host, column 2
                                    // shows the container with the translated remark appended. For
                                    // example, container C on host H gives "C (<remark>)" in
                                    // column 2 and "H" in column 3. The action stays empty, so the
                                    // row cannot be clicked.
                                    row.Cells[2].Value = aggLic.referenceLicense.cmcontainer + " (" + WizardFrame.GetTranslation("~RemarkNotFound") + ")";
                                    row.Cells[3].Value = hostName;
                                }
                            }
                        }
                    }
                }

                licensesGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
                if (replacementNotAccessible)
                {
                    licencensesInfoLabel.Visible = true;
                    licencensesInfoLabel.Text = WizardFrame.GetTranslation("~LicenseUpdateAvailableButNotAccessible");
                }
            }
            catch { }
            // An exception in the loop is swallowed and leaves the rows already updated as they
            // are; layout is resumed either way.
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Compares names with ordinal, case-sensitive string equality; a null list counts as not
        /// found.
        /// </summary>
        private static bool isContainerInList(string containerName, string[] list)
        {
            if (list == null) return false;
            foreach (string containerInList in list)
            {
                if (containerInList == containerName)
                {
                    return true;
                }
            }
            return false;
        }

        /// returns the server with the license in its containers
        public static WizardFrame.Server FindServerOfLicense(CodeMeterWrapper.AggregatedLicenses lic)
        {
            // Tries each container type of the license in index order and returns the first hit,
            // checking the local host before any entry of WizardFrame.foundServers. Only
            // containers[0] is searched for, using the firm code of type i and, for CmAct, its
            // CmAct id. A local hit returns a new default Server and a remote hit the found Server
            // itself. Null means no host listed the container or a call threw. With 2 container
            // types and 3 found servers, up to 8 container list queries are made.
            try
            {
                // iterate over containerTypes of license (cmActs and dongles)
                for (int i = 0; i < lic.numOfcontainerTypes; i++)
                {
                    String[] cmContainerList;
                    if (lic.IsCmAct(i))
                    {
                        // return local server if localhost has cmAct
                        cmContainerList = CodeMeterWrapper.GetCmContainerList(null, true, false, lic.GetFirmCode(i), lic.GetCmActId(i));

                        if (isContainerInList(lic.containers[0], cmContainerList))
                        {
                            return new WizardFrame.Server();
                        }
                        // iterate over foundServers to search for the one with the cmAct
                        if (WizardFrame.foundServers != null)
                        {
                            foreach (WizardFrame.Server srvr in WizardFrame.foundServers)
                            {
                                // check if this server has the cmAct, if so return it
                                cmContainerList = CodeMeterWrapper.GetCmContainerList(srvr.ipAddress, true, false, lic.GetFirmCode(i), lic.GetCmActId(i));
                                if (isContainerInList(lic.containers[0], cmContainerList))
                                {
                                    return srvr;
                                }
                            }
                        }
                    }
                    else if (lic.IsCmDongle(i))
                    {
                        // return local server if localhost has the dongle
                        cmContainerList = CodeMeterWrapper.GetCmContainerList(null, false, true, lic.GetFirmCode(i), null);
                        if (isContainerInList(lic.containers[0], cmContainerList))
                        {
                            return new WizardFrame.Server();
                        }
                        // iterate over foundServers to search for the one with the dongle
                        if (WizardFrame.foundServers != null)
                        {
                            foreach (WizardFrame.Server srvr in WizardFrame.foundServers)
                            {
                                cmContainerList = CodeMeterWrapper.GetCmContainerList(srvr.ipAddress, false, true, lic.GetFirmCode(i), null);
                                if (isContainerInList(lic.containers[0], cmContainerList))
                                {
                                    return srvr;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Clearing on every selection change keeps any row from staying selected.
        /// </summary>
        private void licensesGridView_SelectionChanged(object sender, EventArgs e)
        {
            licensesGridView.ClearSelection();
        }

        /// waits till findServersWorker has finished and stores they releasable name of the server of each license in <see cref="LicensesPage.serverOfLicenseTable"/>
        private void waitingForServersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // wait till worker has finished
            while (WizardFrame.findServersWorker.IsBusy)
            {
                // Polls every 100 ms on this worker thread, so the server search starts only after
                // findServersWorker has stopped.
                System.Threading.Thread.Sleep(100);
            }
            
            try
            {
                // Cleared on each run, so a restarted search drops entries for rows that are gone.
                // Licenses without a found server simply have no entry.
                serverOfLicenseTable.Clear();
                // iterate over rows of licensesGridView
                foreach (DataGridViewRow row in licensesGridView.Rows)
                {
                    CodeMeterWrapper.AggregatedLicenses aggLic = row.Cells[0].Value as CodeMeterWrapper.AggregatedLicenses;
                    if (aggLic != null)
                    {
                        // Each row may cost several container list queries. An exception inside
                        // FindServerOfLicense yields null there, while one outside it ends the
                        // loop with the table partly filled.
                        WizardFrame.Server server = FindServerOfLicense(aggLic);
                        // store found server in serverOfLicenseTable
                        if (server != null)
                        {
                            serverOfLicenseTable[aggLic] = server;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork. If the rows were refilled during the search, the
        /// search runs again on the new rows, and the grid is left untouched until that later run
        /// completes.
        /// </summary>
        private void waitingForServersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (searchServersAgain)
            {
                searchServersAgain = false;
                waitingForServersWorker.RunWorkerAsync();
                return;
            }
            setServersInGridView();
            // hide components
            searchingServersLabel.Visible = false;
            progressBar.Visible = false;
        }

        /// <summary>
        /// VisibleChanged fires on both showing and hiding; only showing refills the grid, and
        /// hiding changes nothing.
        /// </summary>
        private void LicensesPage_VisibleChanged(object sender, EventArgs e)
        {
            LicensesPage lp = sender as LicensesPage;
            if (lp == null)
            {
                return;
            }
            // fill DataGridView with all licenses from applied ticket
            try
            {
                if (lp.Visible)
                {
                    WizardFrame.moveLicenseIntoLocalCmActContainer = false;
                    searchingServersLabel.Text = WizardFrame.GetTranslation("~TitleWaitWhileSearchingLicenseServers");
                    // The three flags are cleared before the refill so they reflect only the rows
                    // built now.
                    freeLicenseAvailable = false;
                    replacementLicenseAvailable = false;
                    licenseToReactivatedAvailable = false;

                    fillLicensesInGridView();

                    // The notices have a fixed priority: the replacement update comes first.
                    // Otherwise no notice appears when anything can be activated or restored, and
                    // the no-free-licenses notice appears only when nothing can. Message boxes
                    // appear only on forward navigation, while the label is set either way.
                    if (replacementLicenseAvailable)
                    {
                        if (WizardFrame.isNavigationDirNext)
                        {
                            // Message Box, first page for ticket management; user is now informed about unaccessible license server containing
                            // the license which is (hopefully) to be replaced
                            String caption = WizardFrame.GetTranslation("~LicenseActivationWizard");
                            MessageBox.Show(WizardFrame.GetTranslation("~LicenseUpdateAvailable"),
                                caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        licencensesInfoLabel.Visible = true;
                        licencensesInfoLabel.Text = WizardFrame.GetTranslation("~LicenseUpdateAvailable");
                    }
                    else
                    {
                        if (freeLicenseAvailable || licenseToReactivatedAvailable)
                        {
                            licencensesInfoLabel.Visible = false;
                            licencensesInfoLabel.Text = "";
                        }
                        else
                        {
                            // Message Box, first page for ticket management; user is now informed about
                            // the fact that there are NO licenses at all in the ticket which can be activated (free)
                            if (WizardFrame.isNavigationDirNext)
                            {
                                String caption = WizardFrame.GetTranslation("~LicenseActivationWizard");
                                MessageBox.Show(WizardFrame.GetTranslation("~NoFreeLicensesAvailable"),
                                    caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            licencensesInfoLabel.Visible = true;
                            licencensesInfoLabel.Text = WizardFrame.GetTranslation("~NoFreeLicensesAvailable");
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// inhalt wird in _VisibleChanged ausgeführt,
        /// wenn er Load-Event anstatt VisibleChanged macht, dann wird <see cref="licensesGridView"/> in Methode <see cref="fillLicensesInGridView"/> inhaltlich gelöscht (Fehler: Der Abbonnement hat keine Lizenzen)
        private void LicensesPage_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer's component container, if any, before the base page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid with its five fixed columns, the hidden search label and marquee bar,
        /// the info label and the worker. It wires the click, selection, worker, Load and
        /// VisibleChanged handlers. The five columns added here are what the column-count guards in
        /// fillLicensesInGridView and setServersInGridView check.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle alternatingCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.licensesGridView = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.searchingServersLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.waitingForServersWorker = new System.ComponentModel.BackgroundWorker();
            this.licencensesInfoLabel = new System.Windows.Forms.Label();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.licensesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.licencensesInfoLabel);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.searchingServersLabel);
            this.mainPanel.Controls.Add(this.licensesGridView);
            // 
            // previousButton
            // 
            this.previousButton.Text = "~ButtonPrevious";
            // 
            // licensesGridView
            // 
            this.licensesGridView.AllowUserToAddRows = false;
            this.licensesGridView.AllowUserToDeleteRows = false;
            alternatingCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.licensesGridView.AlternatingRowsDefaultCellStyle = alternatingCellStyle;
            this.licensesGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.licensesGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.licensesGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.licensesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.licensesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5});
            this.licensesGridView.Location = new System.Drawing.Point(12, 6);
            this.licensesGridView.MultiSelect = false;
            this.licensesGridView.Name = "licensesGridView";
            this.licensesGridView.ReadOnly = true;
            this.licensesGridView.RowHeadersVisible = false;
            this.licensesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.licensesGridView.Size = new System.Drawing.Size(602, 157);
            this.licensesGridView.TabIndex = 0;
            this.licensesGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.licensesGridView_CellMouseClick);
            this.licensesGridView.SelectionChanged += new System.EventHandler(this.licensesGridView_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "* LicenseName *";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "* LicenseCount *";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "* Container *";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "* Found Server *";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "* Action *";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // searchingServersLabel
            // 
            this.searchingServersLabel.AutoSize = true;
            this.searchingServersLabel.Location = new System.Drawing.Point(12, 268);
            this.searchingServersLabel.Name = "searchingServersLabel";
            this.searchingServersLabel.Size = new System.Drawing.Size(108, 13);
            this.searchingServersLabel.TabIndex = 1;
            this.searchingServersLabel.Text = "* Searching Servers *";
            this.searchingServersLabel.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(308, 262);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(304, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 2;
            this.progressBar.Visible = false;
            // 
            // waitingForServersWorker
            // 
            this.waitingForServersWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.waitingForServersWorker_DoWork);
            this.waitingForServersWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.waitingForServersWorker_RunWorkerCompleted);
            // 
            // licencensesInfoLabel
            // 
            this.licencensesInfoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.licencensesInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.licencensesInfoLabel.Location = new System.Drawing.Point(12, 179);
            this.licencensesInfoLabel.Name = "licencensesInfoLabel";
            this.licencensesInfoLabel.Size = new System.Drawing.Size(602, 67);
            this.licencensesInfoLabel.TabIndex = 11;
            this.licencensesInfoLabel.Text = "* Info *";
            // 
            // LicensesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "LicensesPage";
            this.Text = "LicensesPage";
            this.Load += new System.EventHandler(this.LicensesPage_Load);
            this.VisibleChanged += new System.EventHandler(this.LicensesPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.licensesGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
