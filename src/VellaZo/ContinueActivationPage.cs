/*
 * Carries on a license activation for the license, server and container chosen earlier in the
 * wizard, which it reads from static WizardFrame fields. Pressing next first checks the CodeMeter
 * runtime on the server. If that check fails, the user may start a second worker that looks up a
 * runtime download URL, which is then opened. Otherwise confirmationWorker runs continueActivation
 * off the UI thread: it repeatedly fetches a license update, imports it, reads a receipt and
 * uploads it, reporting each step as a numeric state that the progress handler turns into label
 * colours. While that worker is busy, next, previous and quit do nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using static VellaZo.WizardFrame;
using CodeMeterApi_AS;

namespace VellaZo {
    public class ContinueActivationPage : WizardPage {
        /// <summary>
        /// Shared between threads: passed as the worker argument, changed in continueActivation
        /// (state, errorCode) and handed back through ReportProgress and e.Result, so the UI and
        /// the worker see the same instance.
        /// </summary>
        public WizardFrame.ActivationProgressData activationProgressData;
        private IContainer components;
        public System.Windows.Forms.Label serialLabel;
        private System.Windows.Forms.Label containerTitelLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        public System.Windows.Forms.Label serverNameLabel;
        private System.Windows.Forms.Label serverTitelLabel;
        private System.Windows.Forms.Label progressLabel;
        public System.Windows.Forms.Label sendReceiptLabel;
        public System.Windows.Forms.Label importRauLabel;
        public System.Windows.Forms.Label getRauLabel;
        private System.Windows.Forms.Label licensesToActivateTitleLabel;
        public System.Windows.Forms.Label licenseCountLabel;
        public System.Windows.Forms.Label licenseNameLabel;
        private System.Windows.Forms.Label licenseNameTitleLabel;
        /// <summary>
        /// Runs continueActivationWorker_DoWork; its IsBusy flag gates the next, previous and quit
        /// buttons.
        /// </summary>
        private System.ComponentModel.BackgroundWorker confirmationWorker;
        /// <summary>
        /// Runs only the lookup of the CodeMeter runtime download URL; its handlers are attached in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.BackgroundWorker getAttributeValueFromServerWorker;

        public ContinueActivationPage() {
            this.headerLabel.Text = "~ContinueActivation";
            this.infoLabel.Text = "~ContinueActivationInfoText";
            this.helpId = "license-activation";
            this.activationProgressData = new WizardFrame.ActivationProgressData();
            this.InitializeComponent();
        }

        /// <summary>
        /// Has two modes, chosen by nextButton.Visible. Before activation starts it behaves like
        /// the base previous button. After a start (next hidden) it returns to welcomePage with
        /// autoNext set and resets the captions for the next visit. While the confirmation worker
        /// is busy neither branch runs, so the click only flips the navigation direction.
        /// </summary>
        protected override void previousButton_Click(object sender, EventArgs e) {
            WizardFrame.isNavigationDirNext = false;
            if (this.nextButton.Visible && !this.confirmationWorker.IsBusy) {
                base.previousButton_Click(sender, e);
                return;
            }
            if (!this.nextButton.Visible && !this.confirmationWorker.IsBusy) {
                welcomePage.autoNext = true;
                welcomePage.Show();
                this.Hide();
                this.previousButton.Text = WizardFrame.GetTranslation("~ButtonPrevious");
                this.nextButton.Visible = false;
                this.nextButton.Text = WizardFrame.GetTranslation("~ButtonNext");
            }
        } // method previousButton_Click()

        /// <summary>
        /// Acts only when the confirmation worker is idle and next is shown, so clicking again
        /// during activation does nothing; any exception is swallowed by the surrounding catch.
        /// </summary>
        protected override void nextButton_Click(object sender, EventArgs e) {

            try {
                WizardFrame.isNavigationDirNext = true; // normal forward navigation, may be reverted by pressing the previous button.
                if (!this.confirmationWorker.IsBusy && this.nextButton.Visible == true) {

                    // check if the minimum codemeter runtime is installed
                    if (!isMinimumCodemeterRuntimeInstalled(WizardFrame.currentServer?.ipAddress)) {
                        // The runtime check failed for the selected server's address, which is
                        // null when no server is selected. The user is offered the runtime
                        // download lookup instead of activation.
                        String message = WizardFrame.GetTranslation("~WrongCodemeterRuntimeVersionOnServer");
                        String messageBoxTitle = WizardFrame.GetTranslation("~LicenseActivationWizard");
                        DialogResult dialogOpenGatewayLicenseServer = MessageBox.Show(message, messageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (dialogOpenGatewayLicenseServer == DialogResult.Yes) {
                            if (!this.getAttributeValueFromServerWorker.IsBusy) {
                                // Next stays disabled until
                                // getAttributeValueFromServerWorker_RunWorkerCompleted re-enables
                                // it, which blocks a second lookup meanwhile.
                                this.nextButton.Enabled = false;
                                this.progressBar.Visible = true;
                                this.progressBar.Enabled = true;

                                // get the attribute value from the CodeMeter license server
                                getAttributeValueFromServerWorker.RunWorkerAsync();
                            }
                        }
                        // Returns whatever the answer, so activation never starts from a click
                        // whose runtime check failed.
                        return;
                    }
                    // start the confirmation worker

                    this.quitButton.Enabled                 = false;
                    // Hiding next switches previousButton_Click to its return-to-welcome branch
                    // once the worker is done. Previous stays hidden until RunWorkerCompleted
                    // shows it again with the new caption.
                    this.nextButton.Visible                 = false;
                    this.previousButton.Visible             = false;
                    this.previousButton.Text                = GetTranslation("~ButtonBackToLicenseOverview");

                    this.progressLabel.Visible              = true;
                    this.progressBar.Visible                = true;

                    this.progressBar.Enabled                = true;


                    // The three step labels become visible but stay disabled and uncoloured until
                    // ProgressChanged reports state 0.
                    this.getRauLabel.Visible                = true;
                    this.importRauLabel.Visible             = true;
                    this.sendReceiptLabel.Visible           = true;

                    // fill the progress data
                    this.activationProgressData.container   = WizardFrame.currentContainer;


                    // The same ActivationProgressData instance is reused on every run; DoWork
                    // resets errorCode and the first progress report sets state.
                    confirmationWorker.RunWorkerAsync(this.activationProgressData);


                }

            } catch { }
        } // method nextButton_Click()

        /// <summary>
        /// Quit is ignored while the confirmation worker runs, so the activation cannot be left
        /// from here midway.
        /// </summary>
        protected override void quitButton_Click(object sender, EventArgs e) {
            if (!this.confirmationWorker.IsBusy) {
                base.quitButton_Click(sender, e);
            }
        } // method quitButton_Click()

        /// <summary>
        /// Runs on the worker thread. It returns false with data.errorCode set at the first failing
        /// step, and otherwise true with ErrorCode.Ok; the caller ignores the bool and reads
        /// errorCode. Progress goes out as data.state: 0 fetching, 1 update fetched, 2 imported, 3
        /// receipt confirmed, 4 no further update.
        /// </summary>
        private bool continueActivation(System.ComponentModel.BackgroundWorker worker, WizardFrame.ActivationProgressData data) {
            // Step 1: find an active aligned container
            // check all existing CmActs that are plausible for this firm
            CodeMeterWrapper.AggregatedLicenses license = WizardFrame.currentLicense;
            string    containerSerial = WizardFrame.currentLicense.GetContainer();
            // Both the license and its container serial are required before any server call.
            if (license == null || containerSerial == null) {
                data.errorCode = WizardFrame.ErrorCode.UnknownError;
                return false;
            }
            string serverIpAddress = WizardFrame.currentServer?.ipAddress;


            uint firmCode = 0;
            string containerName;

            // Takes the first container type whose firm code passes the container check on this
            // server with a non-negative result. A failing entry resets firmCode to 0, so running
            // off the end leaves 0. Example: with two types where only the second passes, firmCode
            // ends as GetFirmCode(1).
            for (int i = 0; i < license.numOfcontainerTypes; ++i) {
                firmCode = license.GetFirmCode(i);
                string cmActId = license.GetCmActId(i);
                int resultCode = CodeMeterWrapper.IsCmActContainer(serverIpAddress, containerSerial, firmCode, out containerName);
                if (resultCode >= 0) {
                    break;
                } else {
                    firmCode = 0;
                }
            }
            // Zero serves as the not-found marker for the search above.
            if (firmCode == 0) {
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return false; // no active aligned container found here.
            }

            string receipt = null;
            // Keeps the last serial known to be good. SetRemoteUpdate assigns containerSerial
            // through its out parameter even on failure, so that value is restored below.
            string originalContainerSerial = containerSerial;
            bool confirmationWasSuccessful = false;

            // Runs at most licenseCount rounds. Example: licenseCount 3 with two updates
            // available. Rounds 0 and 1 import and confirm; round 2 finds no update, reports state
            // 4 and stops with success. A download failure already in round 0 is an error instead.
            for (int k = 0; k < license.licenseCount; k++) {
                // get a remote license update files (RAUs), import and confirm them until no more license is available.

                data.state = 0;
                worker.ReportProgress(0, data);
                string rau;
                var returnCode = CodeMeterWrapper.GetLicenseUpdateAgain(WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, containerSerial, out rau);
                // A non-zero return or a null update ends the loop normally only if an earlier
                // round confirmed a receipt.
                if (returnCode != 0 || rau == null) {
                    if (confirmationWasSuccessful) {
                        // no more RAU's available -> done
                        data.state = 4;
                        worker.ReportProgress(0, data);
                        break;
                    } else {
                        // first call was not successful
                        data.errorCode = WizardFrame.ErrorCode.CannotDownloadRau;
                        return false;
                    }
                }

                data.state = 1;
                worker.ReportProgress(0, data);

                // import the RAU to the container
                if (CodeMeterWrapper.SetRemoteUpdate(serverIpAddress, rau, out containerSerial)) {
                    originalContainerSerial = containerSerial;
                } else {
                    containerSerial = originalContainerSerial; // restore the original value
                }


                data.state = 2;
                worker.ReportProgress(0, data);

                // transform the Receipt into a remote attribute container (RAC)
                receipt = CodeMeterWrapper.GetRemoteContext(serverIpAddress, containerSerial, firmCode);
                // The receipt is read with the firm code found by the container search.
                if (receipt == null) { 
                    data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                    return false;
                }

                // confirm the receipt (send the receipt to the Gateway)
                if (CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, receipt, WizardFrame.ticketInfo.ticket, containerSerial) == 0) {
                    confirmationWasSuccessful = true;
                } else {
                    data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                    return false;
                }

                data.state = 3;
                worker.ReportProgress(0, data);

            }

            // Also reached when all rounds confirmed without meeting the no-update case, so no
            // state 4 is reported, or when licenseCount is 0 and nothing was reported at all.
            data.errorCode = WizardFrame.ErrorCode.Ok;
            return true;
        }

        /// <summary>
        /// Worker-thread entry. The early returns leave e.Result null, so RunWorkerCompleted shows
        /// no error for them. An exception inside continueActivation becomes UnknownError rather
        /// than failing the worker.
        /// </summary>
        private void continueActivationWorker_DoWork(object sender, DoWorkEventArgs e) {

            // do the work
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker == null) {
                return;
            }
            WizardFrame.ActivationProgressData data = e.Argument as WizardFrame.ActivationProgressData;
            if (data == null) {
                return;
            }

            data.errorCode = WizardFrame.ErrorCode.Ok;

            if (WizardFrame.currentLicense == null) {
                return;
            }


            try {
                continueActivation(worker, data);
            } catch {
                data.errorCode = WizardFrame.ErrorCode.UnknownError;
            }

            e.Result = data;
        }

        private void continueActivationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Runs on the UI thread for each report, colouring the current step yellow and
            // finished steps green. Any state outside 0 to 3 (only 4 is sent) marks all three
            // steps enabled and green.
            WizardFrame.ActivationProgressData data = e.UserState as WizardFrame.ActivationProgressData;
            if (data == null) {
                return;
            }

            try {

                // data.container is the container captured in nextButton_Click; its serial labels
                // are shown once it has a serial.
                if (!string.IsNullOrEmpty(data.container.serial)) {
                    this.containerTitelLabel.Visible = true; // now show the container label
                    this.serialLabel.Visible         = true; // and the serial label
                    this.serialLabel.Text            = data.container.serial;
                }

                if (data.state == 0) {
                    getRauLabel.Enabled     = true;
                    importRauLabel.Enabled  = false;
                    sendReceiptLabel.Enabled= false;

                    getRauLabel.BackColor    = System.Drawing.Color.Yellow;
                    importRauLabel.BackColor = System.Drawing.SystemColors.Control;
                    sendReceiptLabel.BackColor = System.Drawing.SystemColors.Control;

                } else if (data.state == 1) {
                    getRauLabel.BackColor       = System.Drawing.Color.LawnGreen;
                    importRauLabel.Enabled      = true;
                    importRauLabel.BackColor    = System.Drawing.Color.Yellow;
                } else if (data.state == 2) {
                    importRauLabel.BackColor    = System.Drawing.Color.LawnGreen;
                    sendReceiptLabel.Enabled    = true;
                    sendReceiptLabel.BackColor  = System.Drawing.Color.Yellow;
                } else if (data.state == 3) {
                    sendReceiptLabel.BackColor  = System.Drawing.Color.LawnGreen;
                } else {
                    getRauLabel.Enabled         = true;
                    getRauLabel.BackColor       = System.Drawing.Color.LawnGreen;
                    importRauLabel.Enabled      = true;
                    importRauLabel.BackColor    = System.Drawing.Color.LawnGreen;
                    sendReceiptLabel.Enabled    = true;
                    sendReceiptLabel.BackColor  = System.Drawing.Color.LawnGreen;
                }
            } catch { }

        }

        /// <summary>
        /// Restores quit and previous, but next stays hidden, so the next previous click returns to
        /// the welcome page. An error dialog appears only when DoWork put data into e.Result with a
        /// code other than Ok.
        /// </summary>
        private void continueActivationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {

            progressBar.Visible   = false;
            progressBar.Enabled   = false;
            this.quitButton.Enabled = true;
            this.previousButton.Visible = true;

            WizardFrame.ActivationProgressData data = e.Result as WizardFrame.ActivationProgressData;

            if (data != null && data.errorCode != WizardFrame.ErrorCode.Ok) {
                WizardFrame.showErrorDialog(data.errorCode); 
            }

            
        }

        /*
         * 
         *  GUI
         *  
         */

        private void ConfirmActivationPage_VisibleChanged(object sender, EventArgs e) {
            try {

                // Runs on both show and hide; without a license and container serial nothing below
                // is reset.
                if (WizardFrame.currentLicense == null || WizardFrame.currentLicense.GetContainer() == null) {
                    return;
                }


                // Captions are translated only when the sender is a visible Form, while the reset
                // after this block runs on every visibility change.
                if (sender is System.Windows.Forms.Form form) {
                    if (form.Visible) {
                        licenseNameTitleLabel.Text = GetTranslation("~FrmTxtName");
                        licensesToActivateTitleLabel.Text = GetTranslation("~TitleNumberOfLicensesToBeActivated");

                        serverTitelLabel.Text           = GetTranslation("~TableColumnLicenseServer");
                        containerTitelLabel.Text        = GetTranslation("~CodemeterContainer");
                        
                        nextButton.Text                 = WizardFrame.GetTranslation("~ContinueActivation");
                        progressLabel.Text              = WizardFrame.GetTranslation("~ActivationProgress");
                        getRauLabel.Text                = WizardFrame.GetTranslation("~ReceiveLicenseFromLicenseProvider");
                        importRauLabel.Text             = WizardFrame.GetTranslation("~ImportLicenseIntoContainer");
                        sendReceiptLabel.Text           = WizardFrame.GetTranslation("~SendReceipt");
                    }
                }

                // enable/disable navigation
                this.quitButton.Enabled     = true;
                this.previousButton.Visible = true;
                this.nextButton.Visible     = true;

                this.licenseNameLabel.Text  = WizardFrame.currentLicense.name;
                this.licenseCountLabel.Text = WizardFrame.numOfChosenLics.ToString();

                // A null currentServer is shown as the local computer.
                this.serverNameLabel.Text   = WizardFrame.currentServer == null ? GetLocalComputerString() : WizardFrame.currentServer.ToString();

                this.containerTitelLabel.Visible = true;
                this.serialLabel.Visible         = true;
                this.serialLabel.Text            = WizardFrame.currentContainer.serial;
                
                // Returns the page to its pre-activation layout: progress hidden and step labels
                // hidden, disabled and uncoloured, matching their designer defaults.
                this.progressLabel.Visible = false; 
                this.progressBar.Visible   = false;
                this.progressBar.Enabled   = false;

                this.getRauLabel.Visible = false;
                this.importRauLabel.Visible   = false;
                this.sendReceiptLabel.Visible = false;

                this.getRauLabel.Enabled = false;
                this.importRauLabel.Enabled   = false;
                this.sendReceiptLabel.Enabled = false;

                this.getRauLabel.BackColor      = System.Drawing.SystemColors.Control;
                this.importRauLabel.BackColor   = System.Drawing.SystemColors.Control;
                this.sendReceiptLabel.BackColor = System.Drawing.SystemColors.Control;
            } catch { }
        }

        /*
         * 
         *  CodemeterRuntime specific functions
         * 
         */
        private void getAttributeValueFromServerWorker_DoWork(object sender, DoWorkEventArgs e) {
            // FindCodemeterRuntimeUrl() will modify the global (class) variable codemeterRuntimeUrl
            WizardFrame.FindCodemeterRuntimeUrl(); 
        }

        /// <summary>
        /// UI-thread completion of the URL lookup. The URL comes from the static
        /// codemeterRuntimeUrl that FindCodemeterRuntimeUrl sets, not from e.Result. A blank URL
        /// shows an error; otherwise the URL is handed to the system's default handler.
        /// </summary>
        private void getAttributeValueFromServerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {

            // always release GUI elements
            this.progressBar.Visible    = false;
            this.progressBar.Enabled    = false;
            this.nextButton.Enabled     = true;

            if (string.IsNullOrWhiteSpace(WizardFrame.codemeterRuntimeUrl)) {
                String theMessage       = WizardFrame.GetTranslation("~MessageCannotAccessLicenseServer");
                String theMessageBoxTitle= WizardFrame.GetTranslation("~LicenseActivationWizard");
                _ = MessageBox.Show(theMessage, theMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // open the browser to download the codemeter Runtime from the received URL.

            try { Process.Start(WizardFrame.codemeterRuntimeUrl); } catch { } // Mono throws when no URL handler (xdg-open) is installed
        }

        /// <summary>
        /// Disposes the designer component container before the base page.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the controls, adds them to mainPanel and wires the two workers
        /// and VisibleChanged. The captions set here are replaced by translated text in
        /// VisibleChanged and nextButton_Click.
        /// </summary>
        private void InitializeComponent() {
            this.serialLabel = new System.Windows.Forms.Label();
            this.containerTitelLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.serverNameLabel = new System.Windows.Forms.Label();
            this.serverTitelLabel = new System.Windows.Forms.Label();
            this.progressLabel = new System.Windows.Forms.Label();
            this.sendReceiptLabel = new System.Windows.Forms.Label();
            this.importRauLabel = new System.Windows.Forms.Label();
            this.getRauLabel = new System.Windows.Forms.Label();
            this.licensesToActivateTitleLabel = new System.Windows.Forms.Label();
            this.licenseCountLabel = new System.Windows.Forms.Label();
            this.licenseNameLabel = new System.Windows.Forms.Label();
            this.licenseNameTitleLabel = new System.Windows.Forms.Label();
            this.confirmationWorker = new System.ComponentModel.BackgroundWorker();
            this.getAttributeValueFromServerWorker = new System.ComponentModel.BackgroundWorker();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.serialLabel);
            this.mainPanel.Controls.Add(this.containerTitelLabel);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.serverNameLabel);
            this.mainPanel.Controls.Add(this.serverTitelLabel);
            this.mainPanel.Controls.Add(this.progressLabel);
            this.mainPanel.Controls.Add(this.sendReceiptLabel);
            this.mainPanel.Controls.Add(this.importRauLabel);
            this.mainPanel.Controls.Add(this.getRauLabel);
            this.mainPanel.Controls.Add(this.licensesToActivateTitleLabel);
            this.mainPanel.Controls.Add(this.licenseCountLabel);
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
            // serialLabel
            // 
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new System.Drawing.Point(225, 104);
            this.serialLabel.Name = "serialLabel";
            this.serialLabel.Size = new System.Drawing.Size(69, 13);
            this.serialLabel.TabIndex = 34;
            this.serialLabel.Text = "*1-1234567 *";
            this.serialLabel.Visible = false;
            // 
            // containerTitelLabel
            // 
            this.containerTitelLabel.AutoSize = true;
            this.containerTitelLabel.Location = new System.Drawing.Point(14, 104);
            this.containerTitelLabel.Name = "containerTitelLabel";
            this.containerTitelLabel.Size = new System.Drawing.Size(66, 13);
            this.containerTitelLabel.TabIndex = 33;
            this.containerTitelLabel.Text = "* Container *";
            this.containerTitelLabel.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(9, 267);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(607, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 32;
            this.progressBar.Visible = false;
            // 
            // serverNameLabel
            // 
            this.serverNameLabel.AutoSize = true;
            this.serverNameLabel.Location = new System.Drawing.Point(225, 76);
            this.serverNameLabel.Name = "serverNameLabel";
            this.serverNameLabel.Size = new System.Drawing.Size(76, 13);
            this.serverNameLabel.TabIndex = 31;
            this.serverNameLabel.Text = "* Server XYZ *";
            // 
            // serverTitelLabel
            // 
            this.serverTitelLabel.AutoSize = true;
            this.serverTitelLabel.Location = new System.Drawing.Point(14, 76);
            this.serverTitelLabel.Name = "serverTitelLabel";
            this.serverTitelLabel.Size = new System.Drawing.Size(52, 13);
            this.serverTitelLabel.TabIndex = 30;
            this.serverTitelLabel.Text = "* Server *";
            // 
            // progressLabel
            // 
            this.progressLabel.AutoSize = true;
            this.progressLabel.Location = new System.Drawing.Point(14, 147);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(62, 13);
            this.progressLabel.TabIndex = 29;
            this.progressLabel.Text = "* Progress *";
            this.progressLabel.Visible = false;
            // 
            // sendReceiptLabel
            // 
            this.sendReceiptLabel.AutoSize = true;
            this.sendReceiptLabel.Enabled = false;
            this.sendReceiptLabel.Location = new System.Drawing.Point(225, 195);
            this.sendReceiptLabel.Name = "sendReceiptLabel";
            this.sendReceiptLabel.Size = new System.Drawing.Size(126, 13);
            this.sendReceiptLabel.TabIndex = 28;
            this.sendReceiptLabel.Text = "* Send License Receipt *";
            this.sendReceiptLabel.Visible = false;
            // 
            // importRauLabel
            // 
            this.importRauLabel.AutoSize = true;
            this.importRauLabel.BackColor = System.Drawing.SystemColors.Control;
            this.importRauLabel.Enabled = false;
            this.importRauLabel.Location = new System.Drawing.Point(225, 171);
            this.importRauLabel.Name = "importRauLabel";
            this.importRauLabel.Size = new System.Drawing.Size(159, 13);
            this.importRauLabel.TabIndex = 27;
            this.importRauLabel.Text = "* Import License Into Container *";
            this.importRauLabel.Visible = false;
            // 
            // getRauLabel
            // 
            this.getRauLabel.AutoSize = true;
            this.getRauLabel.BackColor = System.Drawing.SystemColors.Control;
            this.getRauLabel.Enabled = false;
            this.getRauLabel.Location = new System.Drawing.Point(225, 147);
            this.getRauLabel.Name = "getRauLabel";
            this.getRauLabel.Size = new System.Drawing.Size(143, 13);
            this.getRauLabel.TabIndex = 26;
            this.getRauLabel.Text = "* Get License From Internet *";
            this.getRauLabel.Visible = false;
            // 
            // licensesToActivateTitleLabel
            // 
            this.licensesToActivateTitleLabel.AutoSize = true;
            this.licensesToActivateTitleLabel.Location = new System.Drawing.Point(14, 48);
            this.licensesToActivateTitleLabel.Name = "licensesToActivateTitleLabel";
            this.licensesToActivateTitleLabel.Size = new System.Drawing.Size(117, 13);
            this.licensesToActivateTitleLabel.TabIndex = 24;
            this.licensesToActivateTitleLabel.Text = "* Licenses to Activate *";
            // 
            // licenseCountLabel
            // 
            this.licenseCountLabel.AutoSize = true;
            this.licenseCountLabel.Location = new System.Drawing.Point(225, 48);
            this.licenseCountLabel.Name = "licenseCountLabel";
            this.licenseCountLabel.Size = new System.Drawing.Size(33, 13);
            this.licenseCountLabel.TabIndex = 23;
            this.licenseCountLabel.Text = "* 10 *";
            // 
            // licenseNameLabel
            // 
            this.licenseNameLabel.AutoSize = true;
            this.licenseNameLabel.Location = new System.Drawing.Point(225, 20);
            this.licenseNameLabel.Name = "licenseNameLabel";
            this.licenseNameLabel.Size = new System.Drawing.Size(138, 13);
            this.licenseNameLabel.TabIndex = 22;
            this.licenseNameLabel.Text = "* FluidDraw P5 Permanent *";
            // 
            // licenseNameTitleLabel
            // 
            this.licenseNameTitleLabel.AutoSize = true;
            this.licenseNameTitleLabel.Location = new System.Drawing.Point(14, 20);
            this.licenseNameTitleLabel.Name = "licenseNameTitleLabel";
            this.licenseNameTitleLabel.Size = new System.Drawing.Size(89, 13);
            this.licenseNameTitleLabel.TabIndex = 21;
            this.licenseNameTitleLabel.Text = "* License Name *";
            // 
            // confirmationWorker
            // 
            this.confirmationWorker.WorkerReportsProgress = true;
            this.confirmationWorker.WorkerSupportsCancellation = true;
            this.confirmationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.continueActivationWorker_DoWork);
            this.confirmationWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.continueActivationWorker_ProgressChanged);
            this.confirmationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.continueActivationWorker_RunWorkerCompleted);
            // 
            // getAttributeValueFromServerWorker
            // 
            this.getAttributeValueFromServerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.getAttributeValueFromServerWorker_DoWork);
            this.getAttributeValueFromServerWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.getAttributeValueFromServerWorker_RunWorkerCompleted);
            // 
            // ContinueActivationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "ContinueActivationPage";
            this.Text = "ContinueActivationPage";
            this.VisibleChanged += new System.EventHandler(this.ConfirmActivationPage_VisibleChanged);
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
