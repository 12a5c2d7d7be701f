/*
 * Shows the license tickets tied to the current license and lets the administrator add, remove or
 * activate them. The list is filled by a refresh that asks the ticket access object to identify
 * tickets and stores each ticket object in its row's Tag; the selection, remove and activation
 * handlers read the ticket back from that Tag. Adding, removing and a successful activation each
 * end with a refresh, and the first activation of the form triggers the initial one. Server errors
 * show a warning with status code and message, while exceptions in handlers are swallowed.
 */
using System;
using System.Windows.Forms;
using VellaZo;
using RLACommon;

namespace AdminTool
{
    public class ManageLicensesDialog
        : System.Windows.Forms.Form
    {
        /// <summary>
        /// Activated fires every time the form regains focus; this flag limits the automatic
        /// refresh to the first time.
        /// </summary>
        private bool firstActivation = true;
        private readonly RlaCmTicketAccess _ticketAccess;
        private readonly string _currentRlaLicense;

        #region WindowsFormDesigner

        private System.ComponentModel.IContainer components;
        private ListView listViewTickets;
        private ColumnHeader columnHeaderTicketNumber;
        private ColumnHeader columnHeaderProduct;
        private Button buttonRefreshTicketList;
        private Button buttonAddTicket;
        private Button buttonExit;
        private Button buttonRemoveTicket;
        private ColumnHeader columnHeaderLicenseType;
        private ColumnHeader columnHeaderLicenseCount;
        private Button buttonStartActivationWizzard;
        private ColumnHeader columnHeaderInfo;
        private Label labelAddTichetInfo;

        #endregion WindowsFormDesigner

        public ManageLicensesDialog(RlaCmTicketAccess ticketAccess, string currentRlaLicense)
        {
            InitializeComponent();
            ASLang.Translate(this);
            _ticketAccess = ticketAccess;
            _currentRlaLicense = currentRlaLicense;
            // Without a ticket access object or a license, adding and manual refreshing are
            // disabled; remove and activation already start disabled from the designer.
            if (_ticketAccess == null || string.IsNullOrEmpty(currentRlaLicense))
            {
                buttonAddTicket.Enabled = false;
                buttonRefreshTicketList.Enabled = false;
            }
        }

        #region Event Handlers

        private void ManageLicensesDialog_Activated(object sender, EventArgs e)
        {
            if (!firstActivation)
                return;

            // Cleared before the refresh so a reactivation after the refresh's warning dialog
            // closes does not start a second one.
            firstActivation = false;

            buttonRefreshTicketList_Click(sender, e);
        }

        private void buttonRefreshTicketList_Click(object sender, EventArgs e)
        {
            try
            {
                // A null response leaves the current list untouched.
                var response = _ticketAccess.IdentifyTickets(_currentRlaLicense);
                if (response == null)
                    return;
                // Any non-zero status is an error; the list keeps its previous rows.
                if (response.StatusCode != 0)
                {
                    ErrorDialog.ShowWarning(
                        ASLang.Translate("~RequestProcessingErrorOccurred_0_1"),
                        response.StatusCode,
                        response.ErrorMessage);
                    return;
                }

                // Tooltips are enabled so each row's tooltip shows the ticket information, which
                // may be longer than its column.
                listViewTickets.ShowItemToolTips = true;
                listViewTickets.SuspendLayout();

                // Clearing the rows drops any selection, so the selection-dependent buttons are
                // disabled to match.
                listViewTickets.Items.Clear();
                buttonRemoveTicket.Enabled = false;
                buttonStartActivationWizzard.Enabled = false;

                // A null and an empty ticket array both lead to the placeholder row.
                if (response.Tickets != null && response.Tickets.Length > 0)
                {
                    foreach (var ticket in response.Tickets)
                    {
                        var view = listViewTickets.Items.Add(ticket.CmTicket);
                        // The ticket object is kept on the row so the selection, remove and
                        // activation handlers can read its flags.
                        view.Tag = ticket;
                        view.SubItems.Add(ticket.ProductName);

                        var licenseType = ticket.LicenseType;
                        view.SubItems.Add(licenseType);

                        var licenseCount = string.Format("{0} {1}",
                                                         ticket.LicenseCount,
                                                         ASLang.Translate("~Licenses"));
                        // Example: 3 licenses of 5 in total gives "3/5 Licenses", and if the
                        // ticket is activateable " ( 2 Activated locally )" is appended in
                        // translated form; when the total is not larger, only "3 Licenses" is
                        // shown.
                        if (ticket.TotalLicenseCount > ticket.LicenseCount)
                        {
                            licenseCount = string.Format("{0}/{1} {2}",
                                                         ticket.LicenseCount,
                                                         ticket.TotalLicenseCount,
                                                         ASLang.Translate("~Licenses"));
                            if (ticket.Activateable)
                                licenseCount += string.Format(" ( {0} {1} )",
                                                              ticket.TotalLicenseCount - ticket.LicenseCount,
                                                              ASLang.Translate("~ActivatedLocally"));
                        }
                        view.SubItems.Add(licenseCount);

                        view.SubItems.Add(ticket.Information);
                        view.ToolTipText = ticket.Information;
                    }
                }
                else
                {
                    // The placeholder row has no Tag, so selecting it leaves remove and activation
                    // disabled.
                    listViewTickets.Items.Add(string.Format("< {0} >", ASLang.Translate("~NoLicenseTicketsFound")));
                }
            }
            catch (Exception)
            {
            }
            // The early returns happen before SuspendLayout, and an exception after it is caught,
            // so every suspend is matched here.
            listViewTickets.ResumeLayout();
        }

        private void buttonAddTicket_Click(object sender, EventArgs e)
        {
            try
            {
                AddTicketDialog dialog = new AddTicketDialog(_ticketAccess, _currentRlaLicense);
                try
                {
                    // Any result other than Cancel counts as a possible change and reloads the
                    // list.
                    if (dialog.ShowDialog(this) != DialogResult.Cancel)
                        buttonRefreshTicketList_Click(sender, e);
                }
                finally
                {
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // disposed here.
                    dialog.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonRemoveTicket_Click(object sender, EventArgs e)
        {
            try
            {
                // Removal needs exactly one selected row that carries a removable ticket; every
                // other case does nothing.
                if (listViewTickets.SelectedItems == null)
                    return;
                if (listViewTickets.SelectedItems.Count != 1)
                    return;
                var ticket = listViewTickets.SelectedItems[0].Tag as RlaCmTicketAccess.IdentifyTicketsResponse.Ticket;
                if (ticket == null)
                    return;
                if (!ticket.Removeable)
                    return;
                var promt = string.Format(ASLang.Translate("~DoYouWantToRemoveTicket_0_with_1_Licenses"),
                                          ticket.CmTicket, ticket.LicenseCount);
                // Only Yes removes; No and Cancel both leave the ticket in place.
                if (MessageBox.Show(this, promt, buttonRemoveTicket.Text,
                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    var response = _ticketAccess.RemoveTicket(this, ticket.CmTicket, _currentRlaLicense);
                    if (response == null)
                        return;
                    if (response.StatusCode != 0)
                    {
                        ErrorDialog.ShowWarning(
                            ASLang.Translate("~RequestProcessingErrorOccurred_0_1"),
                            response.StatusCode,
                            response.ErrorMessage);
                        return;
                    }
                    buttonRefreshTicketList_Click(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }

        private void buttonStartActivationWizzard_Click(object sender, EventArgs e)
        {
            try
            {
                if (listViewTickets.SelectedItems == null)
                    return;
                if (listViewTickets.SelectedItems.Count != 1)
                    return;
                var ticket = listViewTickets.SelectedItems[0].Tag as RlaCmTicketAccess.IdentifyTicketsResponse.Ticket;
                if (ticket == null)
                    return;
                if (!ticket.Activateable)
                    return;

                // The wizard receives the ticket as a single "ticket=<number>" argument.
                var args = new string[] { "ticket=" + ticket.CmTicket };
                using (WizardFrame dialog = new WizardFrame(args))
                {
                    dialog.StartPosition = FormStartPosition.CenterScreen;
                    dialog.HelpDelegate = ActivationWizardHelpCallback;
                    dialog.CalledFromFluidSIM = true;

                    // After a completed wizard the current license is checked and updated first,
                    // and the list reloads only if that call reports status 0.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        var refreshResponse = _ticketAccess.CheckAndUpdateRlaLicense(_currentRlaLicense);
                        if (refreshResponse != null && refreshResponse.StatusCode == 0)
                            buttonRefreshTicketList_Click(sender, e);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The wizard's help ids are in no help table, so its help requests open the tickets topic.
        /// </summary>
        private void ActivationWizardHelpCallback(string lang, string helpId)
        {
            ASHtmlHelp.OpenHelp(this, "manage-tickets", true);
        }

        private void listViewTickets_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The buttons follow the flags of the single selected ticket; no selection, the
                // placeholder row or an exception all disable both.
                if (listViewTickets.SelectedItems != null && listViewTickets.SelectedItems.Count == 1)
                {
                    var ticket =
                        listViewTickets.SelectedItems[0].Tag as RlaCmTicketAccess.IdentifyTicketsResponse.Ticket;
                    if (ticket != null)
                    {
                        buttonRemoveTicket.Enabled = ticket.Removeable;
                        buttonStartActivationWizzard.Enabled = ticket.Activateable;
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            buttonRemoveTicket.Enabled = false;
            buttonStartActivationWizzard.Enabled = false;
        }

        #endregion Event Handlers

        #region Key Handlers

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape with no modifier keys closes the form and is reported as handled; with Shift,
            // Ctrl or Alt held, or for any other key, default processing applies.
            if (Control.ModifierKeys == Keys.None)
            {
                if (keyData == Keys.Escape)
                {
                    this.Close();
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        #endregion Key Handlers

        #region Help

        private void ManageLicensesDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the default context-help mode of the title-bar help button.
            e.Cancel = true;
            ShowHelp();
        }

        private void ManageLicensesDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            try
            {
                // Errors from opening help are swallowed so the dialog stays usable.
                ASHtmlHelp.OpenHelp(this, "manage-tickets-detail", true);
            }
            catch (Exception)
            {
            }
        }

        #endregion Help

        #region Windows Form designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on explicit disposal, not from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageLicensesDialog));
            this.listViewTickets = new System.Windows.Forms.ListView();
            this.columnHeaderTicketNumber = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderProduct = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLicenseType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLicenseCount = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderInfo = new System.Windows.Forms.ColumnHeader();
            this.buttonRefreshTicketList = new System.Windows.Forms.Button();
            this.buttonAddTicket = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonRemoveTicket = new System.Windows.Forms.Button();
            this.buttonStartActivationWizzard = new System.Windows.Forms.Button();
            this.labelAddTichetInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listViewTickets
            // 
            this.listViewTickets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewTickets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTicketNumber,
            this.columnHeaderProduct,
            this.columnHeaderLicenseType,
            this.columnHeaderLicenseCount,
            this.columnHeaderInfo});
            this.listViewTickets.FullRowSelect = true;
            this.listViewTickets.GridLines = true;
            this.listViewTickets.HideSelection = false;
            this.listViewTickets.Location = new System.Drawing.Point(15, 12);
            this.listViewTickets.MultiSelect = false;
            this.listViewTickets.Name = "listViewTickets";
            this.listViewTickets.Size = new System.Drawing.Size(857, 184);
            this.listViewTickets.TabIndex = 3;
            this.listViewTickets.UseCompatibleStateImageBehavior = false;
            this.listViewTickets.View = System.Windows.Forms.View.Details;
            this.listViewTickets.SelectedIndexChanged += new System.EventHandler(this.listViewTickets_SelectedIndexChanged);
            // 
            // columnHeaderTicketNumber
            // 
            this.columnHeaderTicketNumber.Text = "~TicketNumber";
            this.columnHeaderTicketNumber.Width = 210;
            // 
            // columnHeaderProduct
            // 
            this.columnHeaderProduct.Text = "~Product";
            this.columnHeaderProduct.Width = 150;
            // 
            // columnHeaderLicenseType
            // 
            this.columnHeaderLicenseType.Text = "~LicenseType";
            this.columnHeaderLicenseType.Width = 100;
            // 
            // columnHeaderLicenseCount
            // 
            this.columnHeaderLicenseCount.Text = "~Licenses";
            this.columnHeaderLicenseCount.Width = 180;
            // 
            // columnHeaderInfo
            // 
            this.columnHeaderInfo.Text = "~ColumnHeaderInformation";
            this.columnHeaderInfo.Width = 200;
            // 
            // buttonRefreshTicketList
            // 
            this.buttonRefreshTicketList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRefreshTicketList.Location = new System.Drawing.Point(721, 202);
            this.buttonRefreshTicketList.Name = "buttonRefreshTicketList";
            this.buttonRefreshTicketList.Size = new System.Drawing.Size(151, 23);
            this.buttonRefreshTicketList.TabIndex = 5;
            this.buttonRefreshTicketList.Text = "~ButtonRefresh";
            this.buttonRefreshTicketList.UseVisualStyleBackColor = true;
            this.buttonRefreshTicketList.Click += new System.EventHandler(this.buttonRefreshTicketList_Click);
            // 
            // buttonAddTicket
            // 
            this.buttonAddTicket.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddTicket.Location = new System.Drawing.Point(15, 202);
            this.buttonAddTicket.Name = "buttonAddTicket";
            this.buttonAddTicket.Size = new System.Drawing.Size(151, 23);
            this.buttonAddTicket.TabIndex = 10;
            this.buttonAddTicket.Text = "~ButtonAddTicket";
            this.buttonAddTicket.UseVisualStyleBackColor = true;
            this.buttonAddTicket.Click += new System.EventHandler(this.buttonAddTicket_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(781, 246);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(91, 23);
            this.buttonExit.TabIndex = 14;
            this.buttonExit.Text = "~ButtonExit";
            this.buttonExit.UseVisualStyleBackColor = true;
            // 
            // buttonRemoveTicket
            // 
            this.buttonRemoveTicket.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRemoveTicket.Enabled = false;
            this.buttonRemoveTicket.Location = new System.Drawing.Point(172, 202);
            this.buttonRemoveTicket.Name = "buttonRemoveTicket";
            this.buttonRemoveTicket.Size = new System.Drawing.Size(151, 23);
            this.buttonRemoveTicket.TabIndex = 16;
            this.buttonRemoveTicket.Text = "~ButtonRemoveTicket";
            this.buttonRemoveTicket.UseVisualStyleBackColor = true;
            this.buttonRemoveTicket.Click += new System.EventHandler(this.buttonRemoveTicket_Click);
            // 
            // buttonStartActivationWizzard
            // 
            this.buttonStartActivationWizzard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStartActivationWizzard.Enabled = false;
            this.buttonStartActivationWizzard.Location = new System.Drawing.Point(329, 202);
            this.buttonStartActivationWizzard.Name = "buttonStartActivationWizzard";
            this.buttonStartActivationWizzard.Size = new System.Drawing.Size(203, 23);
            this.buttonStartActivationWizzard.TabIndex = 17;
            this.buttonStartActivationWizzard.Text = "~ButtonStartActivationWizard";
            this.buttonStartActivationWizzard.UseVisualStyleBackColor = true;
            this.buttonStartActivationWizzard.Click += new System.EventHandler(this.buttonStartActivationWizzard_Click);
            // 
            // labelAddTichetInfo
            // 
            this.labelAddTichetInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelAddTichetInfo.Location = new System.Drawing.Point(17, 234);
            this.labelAddTichetInfo.Name = "labelAddTichetInfo";
            this.labelAddTichetInfo.Size = new System.Drawing.Size(601, 38);
            this.labelAddTichetInfo.TabIndex = 18;
            this.labelAddTichetInfo.Text = "~HomeUseLicenseUpgradeInfo";
            // 
            // ManageLicensesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(884, 281);
            this.Controls.Add(this.labelAddTichetInfo);
            this.Controls.Add(this.buttonStartActivationWizzard);
            this.Controls.Add(this.buttonRemoveTicket);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonAddTicket);
            this.Controls.Add(this.buttonRefreshTicketList);
            this.Controls.Add(this.listViewTickets);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(750, 280);
            this.Name = "ManageLicensesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~TitleManageLicenses";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ManageLicensesDialog_HelpButtonClicked);
            this.Activated += new System.EventHandler(this.ManageLicensesDialog_Activated);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ManageLicensesDialog_HelpRequested);
            this.ResumeLayout(false);
        }

        #endregion Windows Form designer generated code
    }
}
