/*
 * Runs the wizard step that removes the chosen licenses from a container. It moves its UI through
 * a form view, a progress view and a result view, and tells them apart by whether the next button
 * is visible. The next button starts deActivationWorker, whose DoWork picks the CmAct path or the
 * cmDongle path. Each path runs five steps against the server: context read, gateway deactivation,
 * import of the returned update, receipt read and receipt confirmation. Every step writes its
 * state into the shared ActivationProgressData and reports it, so the UI thread can color the
 * three step labels. The completion handler either shows the stored error code or, when
 * WizardFrame.moveLicenseIntoLocalCmActContainer is set, hands over to the activation page;
 * VisibleChanged pressing next by itself lets such a move start without a click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VellaZo {
    /// <summary>
    /// Summary description for DeActivationPage.
    /// </summary>
    public class DeActivationPage : WizardPage {
        /// <summary>
        /// One progress object is created per page and handed to every run of deActivationWorker.
        /// The worker overwrites its state and errorCode. DoWork resets errorCode to Ok before each
        /// run, while state keeps its last value.
        /// </summary>
        public WizardFrame.ActivationProgressData deActivationProgressData;

        private System.ComponentModel.IContainer components;

        public System.Windows.Forms.Label serialLabel;

        private System.Windows.Forms.Label containerTitelLabel;

        private System.Windows.Forms.ProgressBar progressBar;

        public System.Windows.Forms.Label serverNameLabel;

        private System.Windows.Forms.Label serverTitelLabel;

        private System.Windows.Forms.Label progressLabel;

        public System.Windows.Forms.Label sendReceiptLabel;

        public System.Windows.Forms.Label importRauLabel;

        public System.Windows.Forms.Label readRacLabel;

        private System.Windows.Forms.Label licensesToDeActivateTitleLabel;

        public System.Windows.Forms.Label licenseCountLabel;

        public System.Windows.Forms.Label licenseNameLabel;

        private System.Windows.Forms.Label licenseNameTitleLabel;

        /// <summary>
        /// Runs the deactivation off the UI thread. Its IsBusy flag gates the next, previous and
        /// quit buttons, so none of them acts while a run is in progress.
        /// </summary>
        private BackgroundWorker deActivationWorker;

        /// <summary>
        /// Looks up the runtime location after the user agrees to the version warning in
        /// nextButton_Click; next stays disabled until this worker completes.
        /// </summary>
        private BackgroundWorker getAttributeValueFromServerWorker;

        /// <summary>
        /// headerLabel and infoLabel belong to the base page, so they can be set before
        /// InitializeComponent builds this page's own controls.
        /// </summary>
        public DeActivationPage() {
            headerLabel.Text = "~ExecutingDeActivation";
            infoLabel.Text = "~ExecutingDeActivationInfo";

            helpId = "activation-wizard-deactivation";

            deActivationProgressData = new WizardFrame.ActivationProgressData();

            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Next being visible means the form view before a run. Next being hidden means a finished
        /// run, because nextButton_Click hides it and the completion handler does not bring it
        /// back. Clicks while the worker is busy match neither branch and do nothing.
        /// </summary>
        protected override void previousButton_Click(object sender, System.EventArgs e) {
            WizardFrame.isNavigationDirNext = false;

            //if next button is visible we are after activation and before deactivation progress
            if (this.nextButton.Visible && !deActivationWorker.IsBusy) {
                base.previousButton_Click(sender, e);
            } else if (!this.nextButton.Visible &&
                !deActivationWorker.IsBusy) //we are on the deactivation result page
            {
                // From the result view the wizard restarts at the welcome page with autoNext set,
                // and the button texts changed by nextButton_Click are put back.
                WizardFrame.welcomePage.autoNext = true;
                WizardFrame.welcomePage.Show();
                this.Hide();

                this.previousButton.Text = WizardFrame.GetTranslation("~ButtonPrevious");
                this.nextButton.Visible = false;
                this.nextButton.Text = WizardFrame.GetTranslation("~ButtonNext");
            }
        }

        /// <summary>
        /// Starts a deactivation only from the form view with no run in progress. VisibleChanged
        /// also calls it, with null EventArgs, when a move is pending. An exception here clears the
        /// move flag so the chained activation does not start.
        /// </summary>
        protected override void nextButton_Click(object sender, System.EventArgs e) {
            try {
                WizardFrame.isNavigationDirNext = true;

                if (!deActivationWorker.IsBusy && this.nextButton.Visible) {
                    // A server below the required runtime version blocks the run. Answering Yes
                    // starts the background lookup of the runtime location, and both answers
                    // return without deactivating.
                    if (!WizardFrame.isMinimumCodemeterRuntimeInstalled(WizardFrame.currentServer?.ipAddress)) {
                        string messageText = WizardFrame.GetTranslation("~WrongCodemeterRuntimeVersionOnServer");
                        string titleText = WizardFrame.GetTranslation("~LicenseActivationWizard");
                        DialogResult result =
                            MessageBox.Show(messageText, titleText, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (result == DialogResult.Yes) {
                            // The IsBusy check keeps a repeated click from calling RunWorkerAsync
                            // on a running worker, which throws InvalidOperationException.
                            if (!getAttributeValueFromServerWorker.IsBusy) {
                                this.nextButton.Enabled = false;
                                this.progressBar.Visible = true;
                                this.progressBar.Enabled = true;
                                getAttributeValueFromServerWorker.RunWorkerAsync();
                            }
                        }

                        return;
                    }

                    // Switches to the progress view: quit is disabled, and next and previous are
                    // hidden until the completion handler restores quit and previous. Previous is
                    // relabelled now so it already reads as a return to the overview when it
                    // reappears.
                    this.quitButton.Enabled = false;
                    this.nextButton.Visible = false;
                    this.previousButton.Visible = false;
                    this.previousButton.Text = WizardFrame.GetTranslation("~ButtonBackToLicenseOverview");
                    this.progressLabel.Visible = true;
                    this.progressBar.Visible = true;
                    this.progressBar.Enabled = true;
                    this.readRacLabel.Visible = true;
                    this.importRauLabel.Visible = true;
                    this.sendReceiptLabel.Visible = true;
                    // The shared progress object becomes e.Argument in DoWork.
                    deActivationWorker.RunWorkerAsync(deActivationProgressData);
                }
            } catch {
                WizardFrame.moveLicenseIntoLocalCmActContainer = false;
            }
        }

        /// <summary>
        /// Closing is ignored while a run is in progress, so the wizard stays open until the worker
        /// completes.
        /// </summary>
        protected override void quitButton_Click(object sender, System.EventArgs e) {
            if (!deActivationWorker.IsBusy) {
                base.quitButton_Click(sender, e);
            }
        }

        /// <summary>
        /// This method is used to deactivate the license on the cmDongle container type.
        /// If the container content cannot be read, an exit value of -1000 is returned, which is used to query the old cmDongle containers.
        /// </summary>
        private int deActivateCmDongleLicense(int containerTypeIndex,
            BackgroundWorker worker,
            WizardFrame.ActivationProgressData data) {
            // Returns 0 on success and -1 when any step after the first context read fails,
            // setting data.errorCode in each case. The steps run in a fixed order, each needing
            // the output of the one before.
            CodeMeterApi_AS.CodeMeterWrapper.AggregatedLicenses license = WizardFrame.currentLicense;
            string container = WizardFrame.currentLicense.GetContainer();
            string server = WizardFrame.currentServer?.ipAddress;

            string rac = null;
            // Firm code and id come from the container type at containerTypeIndex, so the caller's
            // choice of index decides the firm code used by every server call below.
            uint firmCode = license.GetFirmCode(containerTypeIndex);
            string id = license.GetCmActId(containerTypeIndex);

            data.state = WizardFrame.ActivationProgressData.STATE_RAC;
            worker.ReportProgress(0, data);
            rac = CodeMeterApi_AS.CodeMeterWrapper.GetRemoteContext(server, container, firmCode);

            if (rac == null) {
                // A null context on this first read returns -1000 instead of -1. The two-argument
                // overload treats only -1000 as "try the container type with the old firm code";
                // every other failure ends the deactivation.
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return -1000;
            }

            //Read and transfer RAC to the gateway server
            data.state = WizardFrame.ActivationProgressData.STATE_RAU;
            worker.ReportProgress(0, data);

            //store license ids for deactivation
            var licenseIds = new System.Collections.Generic.List<uint>();

            int lic;
            // Takes the first numOfChosenLics entries in order; with numOfChosenLics 2 the list is
            // licenseIds[0] and licenseIds[1]. A count larger than the array throws, which DoWork
            // turns into UnknownError.
            for (lic = 0; lic < WizardFrame.numOfChosenLics; lic++) {
                licenseIds.Add(license.licenseIds[lic]);
            }

            //sending RAC data
            string rau;

            // A non-Ok return and an Ok return with a null update are both treated as a server
            // failure.
            if (CodeMeterApi_AS.CodeMeterWrapper.DoDeactivation(WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, firmCode, rac, licenseIds, id,
                    container, out rau) !=
                CodeMeterApi_AS.CodeMeterWrapper.ReturnCode
                    .Ok || rau == null)
            {
                data.errorCode = WizardFrame.ErrorCode.DeActivationOnServerFailed;
                return -1;
            }

            // The import writes the container name back through the out parameter. The receipt
            // read and the confirmation that follow use that value instead of the one taken from
            // the license.
            if (!CodeMeterApi_AS.CodeMeterWrapper.SetRemoteUpdate(server, rau, out container)) {
                data.errorCode = WizardFrame.ErrorCode.CannotImportRau;
                return -1;
            }

            //Read answer RAC from server and transmit it to FluidDraw
            data.state = WizardFrame.ActivationProgressData.STATE_UPLOAD;
            worker.ReportProgress(0, data);
            // This second read, taken after the import, is what gets sent as the receipt.
            rac = CodeMeterApi_AS.CodeMeterWrapper.GetRemoteContext(server, container, firmCode);

            if (rac == null) {
                data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                return -1;
            }

            if (CodeMeterApi_AS.CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, rac,
                    WizardFrame.ticketInfo
                        .ticket, container) !=
                CodeMeterApi_AS.CodeMeterWrapper.ReturnCode.Ok) {
                data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                return -1;
            }

            // Reaching here sets errorCode back to Ok. This also clears the
            // NoCompatibleContainerFound left by a failed first attempt in the two-argument
            // overload.
            data.errorCode = WizardFrame.ErrorCode.Ok;
            data.state = WizardFrame.ActivationProgressData.STATE_RECEIPT;
            worker.ReportProgress(0, data);

            return 0;
        }

        /// <summary>
        /// This method is used to deactivate the license on any cmDongle container type. It first tries to find a supporting container type,
        /// if that is not found the menthod searches for a container with the "old evvivan firm code".
        /// </summary>
        private bool deActivateCmDongleLicense(BackgroundWorker worker, WizardFrame.ActivationProgressData data) {
            // Returns true only when an attempt returns 0. Example: with container types 0
            // cmDongle, 1 old firm code and 2 cmDongle, evviVanContainerTypeIndex is 1 and the
            // loop picks 0. Type 0 is tried first, and type 1 only if that attempt returns -1000.
            CodeMeterApi_AS.CodeMeterWrapper.AggregatedLicenses aggLic = WizardFrame.currentLicense;

            int evviVanContainerTypeIndex = aggLic.GetFirstContainerTypeIndexWithOldEvviVanDongleFirmCode();
            int cmDongleContainerTypeIndex = -1;

            // With no old-firm-code type, HasCmDongleContainerType decides the index. Otherwise
            // the loop takes the first cmDongle type that is not the old-firm-code one, so the
            // same type is never tried twice.
            if (evviVanContainerTypeIndex < 0) {
                cmDongleContainerTypeIndex = aggLic.HasCmDongleContainerType();
            } else {
                for (int i = 0; i < aggLic.numOfcontainerTypes; i++) {
                    if (i != evviVanContainerTypeIndex) {
                        if (aggLic.IsCmDongle(i)) {
                            cmDongleContainerTypeIndex = i;
                            break;
                        }
                    }
                }
            }

            if ((evviVanContainerTypeIndex < 0) && (cmDongleContainerTypeIndex < 0)) {
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return false;
            }

            if (cmDongleContainerTypeIndex >= 0) {
                //first we try with the container with the supporting firm code
                int ret = deActivateCmDongleLicense(cmDongleContainerTypeIndex, worker, data);
                if (ret == 0) {
                    return true;
                }

                // Any result other than 0 or -1000 means the container was read and a later step
                // failed and set its error code, so the other container type is not tried.
                if (ret != -1000) //not even try it again
                {
                    return false;
                }
            }

            // Reached when no cmDongle type exists or when the first attempt returned -1000.
            // Without an old-firm-code type there is nothing left to try.
            if (evviVanContainerTypeIndex < 0) {
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return false;
            }

            //Now try again to remove the license with "old evvivan firm code"
            data.state = 4;
            // The progress handler receives this state before the retry reports its own steps.
            worker.ReportProgress(0, data);

            return deActivateCmDongleLicense(evviVanContainerTypeIndex, worker, data) == 0;
        }

        /// <summary>
        /// Follows the same five-step order as the cmDongle overload but returns bool. When the
        /// license has no container it fails with UnknownError before reporting any state.
        /// </summary>
        private bool deActivateCmActLicense(BackgroundWorker worker, WizardFrame.ActivationProgressData data) {
            CodeMeterApi_AS.CodeMeterWrapper.AggregatedLicenses license = WizardFrame.currentLicense;

            string container = WizardFrame.currentLicense.GetContainer();
            if (container == null) {
                data.errorCode = WizardFrame.ErrorCode.UnknownError;
                return false;
            }

            string server = WizardFrame.currentServer?.ipAddress;

            string rac = null;
            string cmActId = "";
            uint firmCode = 0;

            data.state = WizardFrame.ActivationProgressData.STATE_RAC;
            worker.ReportProgress(0, data);

            // Tries each CmAct container type in index order and stops at the first whose firm
            // code gives a readable context. firmCode and cmActId keep that type's values for
            // every later call. If every read fails they hold the last type tried, and
            // CannotReadRac is set.
            for (int i = 0; i < license.numOfcontainerTypes; i++) {
                if (license.IsCmAct(i)) {
                    firmCode = license.GetFirmCode(i);
                    cmActId = license.GetCmActId(i);
                    //Read and transfer RAC to the gateway server
                    rac = CodeMeterApi_AS.CodeMeterWrapper.GetRemoteContext(server,
                        container, firmCode);
                    if (rac != null) {
                        break;
                    }
                }
            }

            if (rac == null) {
                data.errorCode = WizardFrame.ErrorCode.CannotReadRac;
                return false;
            }

            //Read and transfer RAC to the gateway server
            data.state = WizardFrame.ActivationProgressData.STATE_RAU;
            worker.ReportProgress(0, data);

            //store license ids for deactivation
            var licenseIds = new System.Collections.Generic.List<uint>();

            int lic;
            for (lic = 0; lic < WizardFrame.numOfChosenLics; lic++) {
                licenseIds.Add(license.licenseIds[lic]);
            }

            //sending RAC data
            string rau;

            if (CodeMeterApi_AS.CodeMeterWrapper.DoDeactivation(WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, firmCode, rac,
                licenseIds, cmActId, container,
                    out rau) != CodeMeterApi_AS.CodeMeterWrapper.ReturnCode.Ok ||
                rau == null)
            {
                data.errorCode = WizardFrame.ErrorCode.DeActivationOnServerFailed;
                return false;
            }

            if (!CodeMeterApi_AS.CodeMeterWrapper.SetRemoteUpdate(server, rau, out container)) {
                data.errorCode = WizardFrame.ErrorCode.CannotImportRau;
                return false;
            }

            //Read answer RAC from server and transmit it to FluidDraw
            data.state = WizardFrame.ActivationProgressData.STATE_UPLOAD;
            worker.ReportProgress(0, data);
            rac = CodeMeterApi_AS.CodeMeterWrapper.GetRemoteContext(server, container, firmCode);

            if (rac == null) {
                data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                return false;
            }

            if (CodeMeterApi_AS.CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, rac,
                    WizardFrame.ticketInfo.ticket, container) !=
                CodeMeterApi_AS.CodeMeterWrapper.ReturnCode.Ok) {
                data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                return false;
            }

            // errorCode is Ok only on this path; every early return leaves the code of the step
            // that failed.
            data.errorCode = WizardFrame.ErrorCode.Ok;
            data.state = WizardFrame.ActivationProgressData.STATE_RECEIPT;
            worker.ReportProgress(0, data);

            return true;
        }

        /// <summary>
        /// Runs on a worker thread. The early returns for a missing worker, argument or license
        /// leave e.Result null, so the completion handler shows no error dialog for them.
        /// </summary>
        private void deActivationWorker_DoWork(object sender,
            DoWorkEventArgs e) {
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
                var server = WizardFrame.currentServer?.ipAddress;
                // IsCmActContainer is called only when the license has a CmAct type. ret starts at
                // -1, so a license without one, or a call that does not return 1, takes the
                // cmDongle path.
                int cmActIndex = WizardFrame.currentLicense.HasCmActContainerType();

                String id = null;
                int ret = -1;
                if (cmActIndex >= 0) {
                    ret = CodeMeterApi_AS.CodeMeterWrapper.IsCmActContainer(server,
                        WizardFrame.currentLicense.GetContainer(),
                        WizardFrame.currentLicense.GetFirmCode(cmActIndex),
                        out id);
                }

                // The bool results are not needed, because each path leaves its outcome in
                // data.errorCode, which e.Result carries.
                if (ret == 1) {
                    deActivateCmActLicense(worker, data);
                } else {
                    deActivateCmDongleLicense(worker, data);
                }
            } catch {
                // Any exception from either path is reported as UnknownError instead of reaching
                // RunWorkerCompleted as e.Error.
                data.errorCode = WizardFrame.ErrorCode.UnknownError;
            }

            e.Result = data;
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. The current step's label turns
        /// yellow and the finished one green, so STATE_RAC, STATE_RAU, STATE_UPLOAD and
        /// STATE_RECEIPT walk the labels from read to receipt. Any other state resets all three
        /// labels to disabled and the control color.
        /// </summary>
        private void deActivationWorker_ProgressChanged(object sender,
            ProgressChangedEventArgs e) {
            if (!(e.UserState is
                WizardFrame.ActivationProgressData data)) {
                return;
            }

            try {
                if (data.state == WizardFrame.ActivationProgressData.STATE_RAC) {
                    this.readRacLabel.Enabled = true;
                    this.readRacLabel.BackColor = Color.Yellow;
                } else if (data.state == WizardFrame.ActivationProgressData.STATE_RAU) {
                    this.readRacLabel.BackColor = Color.LawnGreen;
                    this.importRauLabel.Enabled = true;
                    this.importRauLabel.BackColor = Color.Yellow;
                } else if (data.state == WizardFrame.ActivationProgressData.STATE_UPLOAD) {
                    this.importRauLabel.BackColor = Color.LawnGreen;
                    this.sendReceiptLabel.Enabled = true;
                    this.sendReceiptLabel.BackColor = Color.Yellow;
                } else if (data.state == WizardFrame.ActivationProgressData.STATE_RECEIPT) {
                    this.sendReceiptLabel.BackColor = Color.LawnGreen;
                } else {
                    this.readRacLabel.Enabled = false;
                    this.importRauLabel.Enabled = false;
                    this.sendReceiptLabel.Enabled = false;
                    this.readRacLabel.BackColor = SystemColors.Control;
                    this.importRauLabel.BackColor = SystemColors.Control;
                    this.sendReceiptLabel.BackColor = SystemColors.Control;
                }
            } catch {
            }
        }

        /// <summary>
        /// Restores quit and previous but leaves next hidden, which previousButton_Click reads as
        /// the result view.
        /// </summary>
        private void deActivationWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e) {
            progressBar.Visible = false;
            progressBar.Enabled = false;

            this.quitButton.Enabled = true;
            this.previousButton.Visible = true;

            // A result that is not a progress object, as after DoWork's early returns, skips the
            // error dialog.
            if (e.Result is
                WizardFrame.ActivationProgressData data && data.errorCode != WizardFrame.ErrorCode.Ok) {
                WizardFrame.moveLicenseIntoLocalCmActContainer = false;
                WizardFrame.showErrorDialog(data.errorCode);
            } else if (WizardFrame.moveLicenseIntoLocalCmActContainer) //start licenseeActivation
            {
                // For a move, the activation page starts with one license and with the server and
                // container selections cleared.
                WizardFrame.numOfChosenLics = 1;
                WizardFrame.currentServer = null;
                WizardFrame.currentContainer = null;
                WizardFrame.activationPage.Show();
                this.Hide();
            }
        }

        /// <summary>
        /// Fires on both show and hide. Without a current license or a container nothing is reset,
        /// and the page keeps its previous state.
        /// </summary>
        private void DeActivationPage_VisibleChanged(object sender,
            EventArgs e) {
            if (WizardFrame.currentLicense == null ||
                WizardFrame.currentLicense.GetContainer() == null) {
                return;
            }

            try {
                Form form = sender as Form;
                // Labels are retranslated each time the page becomes visible; when the page is
                // hidden, or the sender is not a Form, this block is skipped.
                if (form != null && form.Visible) {
                    //id reload translations
                    this.licenseNameTitleLabel.Text = WizardFrame.GetTranslation("~FrmTxtName");
                    this.licensesToDeActivateTitleLabel.Text =
                        WizardFrame.GetTranslation("~TitleNumberOfLicensesToBeDeactivated");
                    this.serverTitelLabel.Text = WizardFrame.GetTranslation("~TableColumnLicenseServer");
                    this.containerTitelLabel.Text = WizardFrame.GetTranslation("~CodemeterContainer");
                    this.nextButton.Text = WizardFrame.GetTranslation("~DeactivateReHostLicense");
                    this.progressLabel.Text = WizardFrame.GetTranslation("~ActivationProgress");
                    this.readRacLabel.Text = WizardFrame.GetTranslation("~ReadContainerContent");
                    this.importRauLabel.Text = WizardFrame.GetTranslation("~DeleteLicenseFromContainer");
                    this.sendReceiptLabel.Text = WizardFrame.GetTranslation("~SendReceipt");
                }

                // Puts the page back into the form view. Next becomes visible, and the progress
                // bar and step labels are hidden, disabled and returned to the control color,
                // undoing what a previous run left.
                quitButton.Enabled = true;
                previousButton.Visible = true;
                nextButton.Visible = true;

                licenseNameLabel.Text = WizardFrame.currentLicense.name;
                licenseCountLabel.Text = WizardFrame.numOfChosenLics.ToString();
                // A null currentServer stands for the local computer.
                serverNameLabel.Text = WizardFrame.currentServer == null
                    ? WizardFrame.GetLocalComputerString()
                    : WizardFrame.currentServer.ToString();

                containerTitelLabel.Visible = true;

                serialLabel.Visible = true;
                serialLabel.Text = WizardFrame.currentLicense.GetContainer();

                progressLabel.Visible = false;
                progressBar.Visible = false;
                progressBar.Enabled = false;

                readRacLabel.Visible = false;
                importRauLabel.Visible = false;
                sendReceiptLabel.Visible = false;

                readRacLabel.Enabled = false;
                importRauLabel.Enabled = false;
                sendReceiptLabel.Enabled = false;

                readRacLabel.BackColor = SystemColors.Control;
                importRauLabel.BackColor = SystemColors.Control;
                sendReceiptLabel.BackColor = SystemColors.Control;

                // With a pending move the deactivation starts at once and goes through the same
                // checks as a user click.
                if (WizardFrame.moveLicenseIntoLocalCmActContainer) {
                    nextButton_Click(this, null);
                }
            } catch {
                // Any failure here also cancels the pending move.
                WizardFrame.moveLicenseIntoLocalCmActContainer = false;
            }
        }

        /// <summary>
        /// Runs off the UI thread; the completion handler reads the outcome from
        /// WizardFrame.codemeterRuntimeUrl.
        /// </summary>
        private void getAttributeValueFromServerWorker_DoWork(object sender, DoWorkEventArgs e) {
            WizardFrame.FindCodemeterRuntimeUrl();
        }

        /// <summary>
        /// Re-enables next, which nextButton_Click disabled. An empty or whitespace URL is reported
        /// as an unreachable license server; otherwise the URL is handed to Process.Start.
        /// </summary>
        private void getAttributeValueFromServerWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e) {
            progressBar.Visible = false;
            progressBar.Enabled = false;

            nextButton.Enabled = true;

            if (string.IsNullOrWhiteSpace(WizardFrame.codemeterRuntimeUrl)) {
                string messageText = WizardFrame.GetTranslation("~MessageCannotAccessLicenseServer");
                string titleText = WizardFrame.GetTranslation("~LicenseActivationWizard");
                MessageBox.Show(messageText, titleText, MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else {
                try { System.Diagnostics.Process.Start(WizardFrame.codemeterRuntimeUrl); } catch { } // Mono throws when no URL handler (xdg-open) is installed
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The designer container is disposed only on explicit disposal, not from a finalizer,
            // before the base page releases its own resources.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            this.readRacLabel = new System.Windows.Forms.Label();
            this.licensesToDeActivateTitleLabel = new System.Windows.Forms.Label();
            this.licenseCountLabel = new System.Windows.Forms.Label();
            this.licenseNameLabel = new System.Windows.Forms.Label();
            this.licenseNameTitleLabel = new System.Windows.Forms.Label();
            this.deActivationWorker = new System.ComponentModel.BackgroundWorker();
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
            this.mainPanel.Controls.Add(this.readRacLabel);
            this.mainPanel.Controls.Add(this.licensesToDeActivateTitleLabel);
            this.mainPanel.Controls.Add(this.licenseCountLabel);
            this.mainPanel.Controls.Add(this.licenseNameLabel);
            this.mainPanel.Controls.Add(this.licenseNameTitleLabel);
            //
            // serialLabel
            //
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new System.Drawing.Point(225, 105);
            this.serialLabel.Name = "serialLabel";
            this.serialLabel.Size = new System.Drawing.Size(72, 13);
            this.serialLabel.TabIndex = 34;
            this.serialLabel.Text = "* 1-1234567 *";
            this.serialLabel.Visible = false;
            //
            // containerTitelLabel
            //
            this.containerTitelLabel.AutoSize = true;
            this.containerTitelLabel.Location = new System.Drawing.Point(14, 105);
            this.containerTitelLabel.Name = "containerTitelLabel";
            this.containerTitelLabel.Size = new System.Drawing.Size(66, 13);
            this.containerTitelLabel.TabIndex = 33;
            this.containerTitelLabel.Text = "* Container *";
            this.containerTitelLabel.Visible = false;
            //
            // progressBar
            //
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(9, 268);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(607, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 32;
            this.progressBar.Visible = false;
            //
            // serverNameLabel
            //
            this.serverNameLabel.AutoSize = true;
            this.serverNameLabel.Location = new System.Drawing.Point(225, 77);
            this.serverNameLabel.Name = "serverNameLabel";
            this.serverNameLabel.Size = new System.Drawing.Size(76, 13);
            this.serverNameLabel.TabIndex = 31;
            this.serverNameLabel.Text = "* Server XYZ *";
            //
            // serverTitelLabel
            //
            this.serverTitelLabel.AutoSize = true;
            this.serverTitelLabel.Location = new System.Drawing.Point(14, 77);
            this.serverTitelLabel.Name = "serverTitelLabel";
            this.serverTitelLabel.Size = new System.Drawing.Size(52, 13);
            this.serverTitelLabel.TabIndex = 30;
            this.serverTitelLabel.Text = "* Server *";
            //
            // progressLabel
            //
            this.progressLabel.AutoSize = true;
            this.progressLabel.Location = new System.Drawing.Point(14, 148);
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
            this.sendReceiptLabel.Location = new System.Drawing.Point(222, 218);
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
            this.importRauLabel.Location = new System.Drawing.Point(222, 194);
            this.importRauLabel.Name = "importRauLabel";
            this.importRauLabel.Size = new System.Drawing.Size(175, 13);
            this.importRauLabel.TabIndex = 27;
            this.importRauLabel.Text = "* Remove License From Container *";
            this.importRauLabel.Visible = false;
            //
            // readRacLabel
            //
            this.readRacLabel.AutoSize = true;
            this.readRacLabel.BackColor = System.Drawing.SystemColors.Control;
            this.readRacLabel.Enabled = false;
            this.readRacLabel.Location = new System.Drawing.Point(222, 170);
            this.readRacLabel.Name = "readRacLabel";
            this.readRacLabel.Size = new System.Drawing.Size(190, 13);
            this.readRacLabel.TabIndex = 26;
            this.readRacLabel.Text = "* Read CodeMeter Container Content *";
            this.readRacLabel.Visible = false;
            //
            // licensesToDeActivateTitleLabel
            //
            this.licensesToDeActivateTitleLabel.AutoSize = true;
            this.licensesToDeActivateTitleLabel.Location = new System.Drawing.Point(14, 49);
            this.licensesToDeActivateTitleLabel.Name = "licensesToDeActivateTitleLabel";
            this.licensesToDeActivateTitleLabel.Size = new System.Drawing.Size(117, 13);
            this.licensesToDeActivateTitleLabel.TabIndex = 24;
            this.licensesToDeActivateTitleLabel.Text = "* Licenses to Activate *";
            //
            // licenseCountLabel
            //
            this.licenseCountLabel.AutoSize = true;
            this.licenseCountLabel.Location = new System.Drawing.Point(225, 49);
            this.licenseCountLabel.Name = "licenseCountLabel";
            this.licenseCountLabel.Size = new System.Drawing.Size(33, 13);
            this.licenseCountLabel.TabIndex = 23;
            this.licenseCountLabel.Text = "* 10 *";
            //
            // licenseNameLabel
            //
            this.licenseNameLabel.AutoSize = true;
            this.licenseNameLabel.Location = new System.Drawing.Point(225, 21);
            this.licenseNameLabel.Name = "licenseNameLabel";
            this.licenseNameLabel.Size = new System.Drawing.Size(138, 13);
            this.licenseNameLabel.TabIndex = 22;
            this.licenseNameLabel.Text = "* FluidDraw P5 Permanent *";
            //
            // licenseNameTitleLabel
            //
            this.licenseNameTitleLabel.AutoSize = true;
            this.licenseNameTitleLabel.Location = new System.Drawing.Point(14, 21);
            this.licenseNameTitleLabel.Name = "licenseNameTitleLabel";
            this.licenseNameTitleLabel.Size = new System.Drawing.Size(89, 13);
            this.licenseNameTitleLabel.TabIndex = 21;
            this.licenseNameTitleLabel.Text = "* License Name *";

            this.quitButton.Text = "~MenuItemQuit";

            this.nextButton.Text = "~ButtonNext";

            this.previousButton.Text = "~ButtonPrevious";

            //
            // deActivationWorker
            //
            this.deActivationWorker.WorkerReportsProgress = true;
            this.deActivationWorker.WorkerSupportsCancellation = true;
            this.deActivationWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(this.deActivationWorker_DoWork);
            this.deActivationWorker.ProgressChanged +=
                new System.ComponentModel.ProgressChangedEventHandler(this.deActivationWorker_ProgressChanged);
            this.deActivationWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(this.deActivationWorker_RunWorkerCompleted);
            //
            // getAttributeValueFromServerWorker
            //
            this.getAttributeValueFromServerWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(this.getAttributeValueFromServerWorker_DoWork);
            this.getAttributeValueFromServerWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(this
                    .getAttributeValueFromServerWorker_RunWorkerCompleted);
            //
            // DeActivationPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "DeActivationPage";
            this.Text = "DeActivationPage";
            this.VisibleChanged += new System.EventHandler(this.DeActivationPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
