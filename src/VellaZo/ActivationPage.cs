/*
 * Drives the activation step of a license wizard. Clicking next starts a BackgroundWorker, and on
 * its worker thread one of three flows is chosen from shared WizardFrame state: a
 * replacement-license update, a CmAct activation when no container was selected, or a dongle
 * activation. Every flow follows the same order: read a RAC from the container, request a RAU from
 * the gateway server with the ticket, import the RAU, read a second RAC as a receipt and confirm
 * it with the server. A single ActivationProgressData object carries the current step and the
 * error code between the worker thread and the UI thread. Each time the page's visibility changes
 * it resets its step labels, and it can start the activation itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using CodeMeterApi_AS;

namespace VellaZo
{
    /// <summary>
    /// Navigation and quitting check activationWorker.IsBusy, so these buttons do nothing while an
    /// activation is running.
    /// </summary>
    public class ActivationPage : WizardPage
    {
        /// <summary>
        /// The same instance goes to RunWorkerAsync as the argument, comes back to ProgressChanged
        /// as UserState and to RunWorkerCompleted as Result. The worker thread writes it and the UI
        /// thread reads it.
        /// </summary>
        public WizardFrame.ActivationProgressData activationProgressData;

        /// <summary>
        /// Create an instance of a ActivationPage
        /// </summary>
        public ActivationPage()
        {
            headerLabel.Text = "~ExecutingActivation";

            infoLabel.Text = "~ExecutingActivationInfo";

            helpId = "activation-wizard-activation";            

            // Created once per page and reused for every run; nextButton_Click replaces only its
            // container, and ActivationThread_DoWork resets its errorCode.
            activationProgressData = new WizardFrame.ActivationProgressData();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Handle the activation of the previous button
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        protected override void previousButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = false;
            // First branch: next is hidden, which is the state after a run because
            // RunWorkerCompleted does not show it again, or a replacement license is active; in
            // both cases the worker must be idle, and the wizard returns to the welcome page.
            // Second branch: the activation has not started yet, so the base class handles normal
            // back navigation. While the worker is busy neither branch runs and the click is
            // ignored.
            if ((!nextButton.Visible && !activationWorker.IsBusy) || (WizardFrame.currentLicense.isReplacementLicense && nextButton.Visible && !activationWorker.IsBusy))
            {
                // Go to LicenseOverview page
                WizardFrame.welcomePage.autoNext = true;
                WizardFrame.welcomePage.Show();
                this.Hide();
                // The button texts are restored after hiding the page, so they are correct if the
                // page is shown again; VisibleChanged makes next visible again.
                this.previousButton.Text = WizardFrame.GetTranslation("~ButtonPrevious");
                this.nextButton.Visible = false;
                this.nextButton.Text = WizardFrame.GetTranslation("~ButtonNext");
            }
            else if (nextButton.Visible && !activationWorker.IsBusy)
            {
                base.previousButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Handle the activation of the next button
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        protected override void nextButton_Click(object sender, EventArgs e)
        {
            // The navigation direction is recorded even when the guard below stops the activation
            // from starting.
            WizardFrame.isNavigationDirNext = true;

            try
            {
                // Only one run at a time is possible: RunWorkerAsync throws
                // InvalidOperationException on a busy worker, and next is hidden as soon as a run
                // starts, so a second click finds nextButton.Visible false.
                if (!activationWorker.IsBusy && nextButton.Visible)
                {
                    // The controls stay locked until RunWorkerCompleted enables quit again and
                    // shows previous. The previous caption changes to the back-to-overview text
                    // because, after a run, previousButton_Click takes its first branch.
                    quitButton.Enabled = false;
                    this.nextButton.Visible = false;
                    this.previousButton.Visible = false;
                    this.previousButton.Text = WizardFrame.GetTranslation("~ButtonBackToLicenseOverview");
                    this.progressLabel.Visible = true;
                    this.progressBar.Visible = true;
                    this.progressBar.Enabled = true;
                    this.readRacLabel.Visible = true;
                    this.importRauLabel.Visible = true;
                    this.sendReceiptLabel.Visible = true;
                    // Each run gets a new container with a null serial on the current server.
                    // ProgressChanged dereferences data.container, so it must be set before the
                    // worker starts; the CmAct flow writes the serial it finds into it.
                    activationProgressData.container = new WizardFrame.CmContainer(null, WizardFrame.currentServer);
                    // data arrives in ActivationThread_DoWork as e.Argument.
                    activationWorker.RunWorkerAsync(activationProgressData);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Handle the activation of the quit button
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        protected override void quitButton_Click(object sender, EventArgs e)
        {
            // While an activation runs, quitting is ignored here as well as blocked by the
            // disabled button.
            if (!activationWorker.IsBusy)
            {
                base.quitButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Try to activate a CmDongle license in a certain container type.
        /// Necessary for Dual License which may have more than one container type.
        /// </summary>
        /// <param name="containerTypeIndex">Type index of container in which the license will be activated</param>
        /// <param name="worker">the background worker that will do the actual activation</param>
        /// <param name="data">the context of the activation process</param>
        /// <returns>
        /// 0 if activation was successful
        /// -1000 if activation failed because of incompatible CM containers or container types
        /// error code if activation failed otherwise
        /// </returns>
        private int ActivateCmDongleLicense(int containerTypeIndex, System.ComponentModel.BackgroundWorker worker, WizardFrame.ActivationProgressData data)
        {
            // The states are reported in the order RAC, RAU, UPLOAD, RECEIPT. The percentage is
            // always 0, and ProgressChanged looks only at data.state.
            data.state = WizardFrame.ActivationProgressData.STATE_RAC;
            worker.ReportProgress(0, data);
            // The firm code of this container type is used for both RAC reads and for the server
            // request.
            uint firmCode = WizardFrame.currentLicense.GetFirmCode(containerTypeIndex);
            // ip is read with null checks, but the next line dereferences currentContainer
            // directly; ActivationThread_DoWork calls this flow only when currentContainer is not
            // null.
            string ip = WizardFrame.currentContainer?.server?.ipAddress;
            string serial = WizardFrame.currentContainer.serial;
            // Read RAC from container with separate request - as required for older activation servers
            string racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
            // -1000 is returned without setting errorCode. The caller reads it as "this container
            // type does not fit" and can still try the other type.
            if (racXml == null)
            {
                return -1000;
            }            

            // Request activation at server
            data.state = WizardFrame.ActivationProgressData.STATE_RAU;
            worker.ReportProgress(0, data);
            // Only the first numOfChosenLics ids are sent. For example, numOfChosenLics 2 with
            // licenseIds [a, b, c] sends [a, b]. A count larger than licenseIds would throw, and
            // ActivationThread_DoWork turns that into UnknownError.
            List<uint> licenses = new List<uint>();
            for (int i = 0; i < WizardFrame.numOfChosenLics; ++i)
            {
                licenses.Add(WizardFrame.currentLicense.licenseIds[i]);
            }
            // Both a non-OK status and a missing rauXml count as a server failure.
            if (CodeMeterWrapper.DoActivation(WizardFrame.currentLicense.canBeReactivated, WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, firmCode, racXml, licenses, WizardFrame.currentLicense.GetCmActId(containerTypeIndex), out string rauXml) != ErrorCodes.OK || rauXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.ActivationOnServerFailed;
                return -1;
            }

            // Import RAU  data into container
            data.state = WizardFrame.ActivationProgressData.STATE_UPLOAD;
            worker.ReportProgress(0, data);

            // SetRemoteUpdate returns the container serial in serial, and the receipt RAC and the
            // confirmation below use that returned value.
            if (!CodeMeterWrapper.SetRemoteUpdate(ip, rauXml, out serial))
            {
                // Failed -> ERROR
                data.errorCode = WizardFrame.ErrorCode.CannotImportRau;
                return -1;
            }

            // Read RAC for receipt - this time after importing RAU
            racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
            // Unlike the first read, a failure here is a real error, because the RAU has already
            // been imported.
            if (racXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                return -1;
            }

            // Send receipt to server
            if (CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, racXml, WizardFrame.ticketInfo.ticket, serial) != ErrorCodes.OK)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                return -1;
            }

            // Reporting RECEIPT makes ProgressChanged take its final branch and mark the
            // send-receipt step as done.
            data.errorCode = WizardFrame.ErrorCode.Ok;
            data.state = WizardFrame.ActivationProgressData.STATE_RECEIPT;
            worker.ReportProgress(0, data);

            return 0;
        }

        /// <summary>
        /// Activate a CodeMeter dongle license
        /// </summary>
        /// <param name="worker">the background worker that will do the actual activation</param>
        /// <param name="data">the context of the activation process</param>
        private bool ActivateCmDongleLicense(System.ComponentModel.BackgroundWorker worker, WizardFrame.ActivationProgressData data)
        {
            // Negative when no container type uses the old dongle firm code.
            int containerTypeIndexOfEvviVanDongle = WizardFrame.currentLicense.GetFirstContainerTypeIndexWithOldEvviVanDongleFirmCode();
            int cmDongleContainerTypeIndex = -1;
            // If no old-dongle type exists, HasCmDongleContainerType supplies the index, negative
            // if there is none. Otherwise a different CmDongle type is searched for. Example:
            // types [old dongle, CmDongle] give containerTypeIndexOfEvviVanDongle 0, and the loop
            // picks 1.
            if (containerTypeIndexOfEvviVanDongle < 0)
            {
                cmDongleContainerTypeIndex = WizardFrame.currentLicense.HasCmDongleContainerType();
            }
            else
            {
                // Find another container type index, not the same as containerTypeIndexOfEvviVanDongle
                for (int cmDongleIdx = 0; cmDongleIdx < WizardFrame.currentLicense.numOfcontainerTypes; ++cmDongleIdx)
                {
                    if (cmDongleIdx != containerTypeIndexOfEvviVanDongle && WizardFrame.currentLicense.IsCmDongle(cmDongleIdx))
                    {
                        cmDongleContainerTypeIndex = cmDongleIdx;
                        break;
                    }
                }
            }

            // Both indexes are negative only when the license has no usable container type at all.
            if (containerTypeIndexOfEvviVanDongle < 0 && cmDongleContainerTypeIndex < 0)
            {
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return false;
            }

            // Activate in CmDongle container if available
            if (cmDongleContainerTypeIndex >= 0)
            {
                // The CmDongle type is tried first. -1000 means no RAC could be read for its firm
                // code, so the code falls through to the old-dongle type; any other nonzero result
                // ends the method with false.
                int result = ActivateCmDongleLicense(cmDongleContainerTypeIndex, worker, data);
                if (result == 0)
                {
                    // Success
                    return true;
                }
                else if (result != -1000) // Contrary to -1000 a real error can not be circumvented
                {
                    data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                    return false;
                }
            }

            // No CmDongle container available; try in the container type of the old dongle
            if (containerTypeIndexOfEvviVanDongle < 0)
            {
                // Reached when the CmDongle attempt returned -1000 and there is no old-dongle type
                // to try instead.
                data.errorCode = WizardFrame.ErrorCode.NoCompatibleContainerFound;
                return false;
            }
            // Any nonzero result, including -1000, becomes false.
            return ActivateCmDongleLicense(containerTypeIndexOfEvviVanDongle, worker, data) == 0;
        }

        private bool UpdateLicense(System.ComponentModel.BackgroundWorker worker, WizardFrame.ActivationProgressData data)
        {
            // Replacement licenses are updated in the container the user already selected. A blank
            // serial returns false without setting errorCode.
            string serial = WizardFrame.currentContainer.serial;
            if (string.IsNullOrWhiteSpace(serial))
            {
                return false;
            }

            // Read RAC
            string racXml = null;
            string CmActId = "";
            uint firmCode = 0;
            // When no server is selected, this flow passes an empty string as the address, while
            // the other flows pass null.
            string ip = WizardFrame.currentServer?.ipAddress ?? "";
            data.state = WizardFrame.ActivationProgressData.STATE_RAC;
            worker.ReportProgress(0, data);
            // The container types are tried in order. The first firm code whose RAC can be read
            // wins, and firmCode and CmActId keep the values from that iteration for every later
            // call. If no type yields a RAC, racXml stays null.
            for (int actIndex = 0; actIndex < WizardFrame.currentLicense.numOfcontainerTypes; ++actIndex)
            {
                firmCode = WizardFrame.currentLicense.GetFirmCode(actIndex);
                CmActId = WizardFrame.currentLicense.GetCmActId(actIndex);
                racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
                if (racXml != null)
                {
                    break;
                }
            }
            if (racXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotReadRac;
                return false;
            }                    

            // Request activation at server
            data.state = WizardFrame.ActivationProgressData.STATE_RAU;
            worker.ReportProgress(0, data);
            // DoActivation2 receives the complete licenseIds list and the serial, not the
            // numOfChosenLics prefix that the other flows send.
            if (CodeMeterWrapper.DoActivation2(WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, firmCode, racXml, WizardFrame.currentLicense.licenseIds, CmActId, serial, out string rauXml) != ErrorCodes.OK || rauXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.ActivationOnServerFailed;
                return false;
            }

            // Import RAU  data into container
            data.state = WizardFrame.ActivationProgressData.STATE_UPLOAD;            
            worker.ReportProgress(0, data);                            
            // serial is replaced by the value SetRemoteUpdate returns, and that value is used for
            // the receipt.
            if (!CodeMeterWrapper.SetRemoteUpdate(ip, rauXml, out serial))
            {
                // Failed -> ERROR
                data.errorCode = WizardFrame.ErrorCode.CannotImportRau;
                return false;
            }

            // Read RAC for receipt - this time after importing RAU
            racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
            // A failure after the import is reported separately from the first RAC read, because
            // the container has already changed.
            if (racXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                return false;
            }

            // Send receipt to server
            if (CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, racXml, WizardFrame.ticketInfo.ticket, serial) != ErrorCodes.OK)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                return false;
            }

            data.errorCode = WizardFrame.ErrorCode.Ok;
            data.state = WizardFrame.ActivationProgressData.STATE_RECEIPT;
            worker.ReportProgress(0, data);

            return true;
        }

        /// <summary>
        /// This flow runs when no container was selected. It first looks for an existing CmAct
        /// container that can supply a RAC, and creates a new one from a downloaded LIF only if
        /// none does.
        /// </summary>
        private bool ActivateCmActLicense(System.ComponentModel.BackgroundWorker worker, WizardFrame.ActivationProgressData data)
        {
            uint firmCode = 0;
            string CmActId = "";
            string serial = null;
            string ip = WizardFrame.currentServer?.ipAddress;
            CodeMeterWrapper.AggregatedLicenses license = WizardFrame.currentLicense;
            string racXml = null;

            // try to find compatible local container
            for (int actIndex = 0; actIndex < license.numOfcontainerTypes; ++actIndex)
            {
                // Container types that are not CmAct are skipped in both searches.
                if (!license.IsCmAct(actIndex)) { continue; }
                firmCode = license.GetFirmCode(actIndex);
                CmActId = license.GetCmActId(actIndex);
                // A null or empty list means no container exists for this firm code and CmActId,
                // and the next type is tried.
                string[] serials = CodeMeterWrapper.GetCmContainerList(ip, true, false, firmCode, CmActId);
                // no container found?
                if (serials == null || serials.Length <= 0) { continue; }
                // iterate over found containers - any one can read the RAC
                foreach (string aSerial in serials)
                {
                    // serial holds the last serial tried even if no RAC was read; the creation
                    // path below resets it.
                    serial = aSerial;
                    racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
                    if (racXml != null)
                    {
                        break;
                    }
                }
                // leave the outer loop as well once a RAC was read
                if (racXml != null)
                {
                    break;
                }
            }

            // activation on new CmAct container
            if (racXml == null)
            {
                // Download LIF - HTTP(s) only
                serial = null;
                // Reached when no existing container produced a RAC. firmCode is reset, and the
                // loop assigns firmCode and CmActId from the first CmAct type whose LIF download
                // succeeds; those values are used for the rest of the flow.
                firmCode = 0;
                string lifXml = null;
                {
                    // STATE_CREATE_CONTAINER is reported only on this path, so the
                    // create-container step appears only when a new CmAct container is made.
                    data.state = WizardFrame.ActivationProgressData.STATE_CREATE_CONTAINER;
                    worker.ReportProgress(0, data);
                    for (int actIndex = 0; actIndex < license.numOfcontainerTypes; ++actIndex)
                    {
                        if (!license.IsCmAct(actIndex)) { continue; }
                        firmCode = license.GetFirmCode(actIndex);
                        CmActId = license.GetCmActId(actIndex);
                        if (CodeMeterWrapper.GetLicenseInformationFile(WizardFrame.urlGatewayServer, firmCode, CmActId, out lifXml) == ErrorCodes.OK && lifXml != null)
                        {
                            data.state = WizardFrame.ActivationProgressData.STATE_RAC;
                            worker.ReportProgress(0, data);
                            break;
                        }
                        else
                        {
                            // A failed download is cleared, so only a successful one counts as a
                            // LIF after the loop.
                            lifXml = null;
                        }
                    }
                }
                // activation on server
                if (lifXml == null)
                {
                    // No CmAct type returned a LIF, so nothing can be registered.
                    data.errorCode = WizardFrame.ErrorCode.CannotDownloadLif;
                    return false;
                }

                // Activate LIF in container, check if serial is already set
                if (!CodeMeterWrapper.RegisterCmActLicense(ip, lifXml, out serial))
                {
                    // lastErrorCode is read right after the failed registration, so a
                    // virtual-machine refusal can get its own error code.
                    data.errorCode = CodeMeterWrapper.lastErrorCode == CodeMeter.ErrorCodes2.CmActVirtualMachineNotAllowed ? WizardFrame.ErrorCode.CannotImportLifInVM : WizardFrame.ErrorCode.UnknownError;
                    return false;
                }

                // Read RAC
                racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
            }

            // broken container?
            if (racXml == null)
            {
                // This covers both paths: an existing container whose RAC could not be read, and a
                // newly registered one that gives no RAC.
                data.errorCode = WizardFrame.ErrorCode.CannotReadRac;
                return false;
            }

            // this is where we will write any licenses to
            data.container.serial = serial;

            // Request activation at server
            data.state = WizardFrame.ActivationProgressData.STATE_RAU;            
            // The serial was stored in data.container just before this report, so ProgressChanged
            // shows it in the container row from this step on.
            worker.ReportProgress(0, data);
            List<uint> licenses = new List<uint>();
            for (int i = 0; i < WizardFrame.numOfChosenLics; ++i)
            {
                // As in the dongle flow, only the first numOfChosenLics ids are requested.
                licenses.Add(license.licenseIds[i]);
            }
            // canBeReactivated comes from the aggregated license and is passed on unchanged to the
            // server request.
            if (CodeMeterWrapper.DoActivation(license.canBeReactivated, WizardFrame.urlGatewayServer, WizardFrame.ticketInfo.ticket, firmCode, racXml, licenses, CmActId, out string rauXml) != ErrorCodes.OK || rauXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.ActivationOnServerFailed;
                return false;
            }

            // Import RAU  data into container
            data.state = WizardFrame.ActivationProgressData.STATE_UPLOAD;
            worker.ReportProgress(0, data);
            // serial is overwritten with the serial that SetRemoteUpdate reports.
            if (!CodeMeterWrapper.SetRemoteUpdate(ip, rauXml, out serial))
            {
                // Failed -> ERROR
                data.errorCode = WizardFrame.ErrorCode.CannotImportRau;
                return false;
            }

            // might have changed during SetRemoteUpdate
            racXml = CodeMeterWrapper.GetRemoteContext(ip, serial, firmCode);
            if (racXml == null)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotReadReceiptAsRac;
                return false;
            }

            // The container row shows the serial read after the update when the RECEIPT state is
            // reported.
            data.container.serial = serial;

            // Send receipt to server
            if (CodeMeterWrapper.ConfirmLicenseUpdate(WizardFrame.urlGatewayServer, racXml, WizardFrame.ticketInfo.ticket, serial) != ErrorCodes.OK)
            {
                data.errorCode = WizardFrame.ErrorCode.CannotUploadReceiptAsRac;
                return false;
            }

            data.errorCode = WizardFrame.ErrorCode.Ok;
            data.state = WizardFrame.ActivationProgressData.STATE_RECEIPT;
            worker.ReportProgress(0, data);

            return true;
        }



        /// <summary>
        /// This is the actual activation code that we execute inside of a background worker thread
        /// </summary>
        /// <param name="sender">the background worker that does the activation</param>
        /// <param name="e">the event argument contains the activation object</param>
        private void ActivationThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it must not touch controls; it passes information to the
            // UI only through ReportProgress and e.Result.
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker == null)
            {
                return;
            }

            WizardFrame.ActivationProgressData data = e.Argument as WizardFrame.ActivationProgressData;
            // The early returns leave e.Result null, so RunWorkerCompleted shows no error dialog.
            if (data == null)
            {
                return;
            }

            // Reset because data is reused across runs and may still hold the previous run's
            // error.
            data.errorCode = WizardFrame.ErrorCode.Ok;
            if (WizardFrame.currentLicense == null)
            {
                return;
            }

            try
            {
                // A replacement license is checked first, whatever container is selected; with no
                // container the CmAct flow runs, and otherwise the dongle flow. Their bool results
                // are ignored; the outcome travels in data.errorCode.
                if (WizardFrame.currentLicense.isReplacementLicense)
                {
                    UpdateLicense(worker, data);
                }
                else if (WizardFrame.currentContainer == null)
                {
                    // CM ACT activation
                    ActivateCmActLicense(worker, data);
                }
                else
                {
                    ActivateCmDongleLicense(worker, data);
                }
            }
            catch
            {
                // Any exception thrown inside a flow is reported as UnknownError.
                data.errorCode = WizardFrame.ErrorCode.UnknownError;
            }

            // Set in every path that passed the checks, so RunWorkerCompleted can read errorCode.
            e.Result = data;
        }

        /// <summary>
        /// This is the handling for the elements that are displayed by the progress ui
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        private void ActivationThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // BackgroundWorker raises this on the synchronization context that was current when
            // RunWorkerAsync was called, here the UI thread, so controls can be changed directly.
            WizardFrame.ActivationProgressData data = e.UserState as WizardFrame.ActivationProgressData;

            if (data == null)
            {
                return;
            }

            try
            {

                // The container row appears as soon as a flow has stored a serial.
                if (!string.IsNullOrEmpty(data.container.serial))
                {
                    containerTitelLabel.Visible = true;
                    serialLabel.Visible = true;
                    serialLabel.Text = data.container.serial;
                }

                // Each state marks the previous step LawnGreen and the current step Yellow.
                // Example: RAU turns read-RAC green and import-RAU yellow. Only the
                // CREATE_CONTAINER state makes its label visible, so recolouring it in the RAC
                // state has no visible effect in the other flows.
                if (data.state == WizardFrame.ActivationProgressData.STATE_CREATE_CONTAINER)
                {
                    // Create container label
                    createContainerLabel.Visible = true;
                    createContainerLabel.Enabled = true;
                    createContainerLabel.BackColor = System.Drawing.Color.Yellow;

                }
                else if (data.state == WizardFrame.ActivationProgressData.STATE_RAC)
                {
                    // Read RAC
                    createContainerLabel.BackColor = System.Drawing.Color.LawnGreen;

                    readRacLabel.Enabled = true;
                    readRacLabel.BackColor = System.Drawing.Color.Yellow;

                }
                else if (data.state == WizardFrame.ActivationProgressData.STATE_RAU)
                {
                    // RAU
                    readRacLabel.BackColor = System.Drawing.Color.LawnGreen;

                    importRauLabel.Enabled = true;
                    importRauLabel.BackColor = System.Drawing.Color.Yellow;

                }
                else if (data.state == WizardFrame.ActivationProgressData.STATE_UPLOAD)
                {
                    // Upload RAU
                    importRauLabel.BackColor = System.Drawing.Color.LawnGreen;

                    sendReceiptLabel.Enabled = true;
                    sendReceiptLabel.BackColor = System.Drawing.Color.Yellow;

                }
                else
                {
                    // Any other state, in practice RECEIPT, marks the last step as done.
                    sendReceiptLabel.BackColor = System.Drawing.Color.LawnGreen;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This handles the completion of the activation background worker thread
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        private void ActivationThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Next stays hidden after a run, so previousButton_Click later takes its first branch.
            this.progressBar.Visible = false;
            this.progressBar.Enabled = false;
            quitButton.Enabled = true;
            this.previousButton.Visible = true;

            // When ActivationThread_DoWork returned early, Result is null, the pattern does not
            // match and no dialog appears.
            if (e.Result is WizardFrame.ActivationProgressData data)
            {
                if (data.errorCode != WizardFrame.ErrorCode.Ok)
                {
                    WizardFrame.showErrorDialog(data.errorCode);
                }
            }
        }

        /// <summary>
        /// show this page detail information
        /// </summary>
        /// <param name="sender">the object that called the event</param>
        /// <param name="e">the event argument that contains the event data</param>
        private void ActivationPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Translated texts are set only when the page becomes visible, but the reset below
                // runs when it is hidden as well.
                if (sender is Form form && form.Visible == true)
                {
                    this.licenseNameTitleLabel.Text = WizardFrame.GetTranslation("~FrmTxtName");
                    this.licensesToActivateTitleLabel.Text = WizardFrame.GetTranslation("~TitleNumberOfLicensesToBeActivated");
                    this.serverTitelLabel.Text = WizardFrame.GetTranslation("~TableColumnLicenseServer");
                    this.containerTitelLabel.Text = WizardFrame.GetTranslation("~CodemeterContainer");
                    this.nextButton.Text = WizardFrame.GetTranslation("~Activate"); // next inside activate already -> do not use ~ButtonNext
                    this.progressLabel.Text = WizardFrame.GetTranslation("~ActivationProgress");
                    this.createContainerLabel.Text = WizardFrame.GetTranslation("~CreateEmptyCodeMeterContainer");
                    this.readRacLabel.Text = WizardFrame.GetTranslation("~ReadContainerContent");
                    this.importRauLabel.Text = WizardFrame.GetTranslation("~ImportLicenseIntoContainer");
                    this.sendReceiptLabel.Text = WizardFrame.GetTranslation("~SendReceipt");

                }

                // Returns the page to its pre-activation state: buttons available and all step
                // labels hidden, disabled and uncoloured.
                quitButton.Enabled = true;
                this.previousButton.Visible = true;
                this.nextButton.Visible = true;

                licenseNameLabel.Text = WizardFrame.currentLicense == null ? "na" : WizardFrame.currentLicense.name;
                licenseCountLabel.Text = WizardFrame.numOfChosenLics.ToString();
                // With no server selected, the local computer text is shown.
                serverNameLabel.Text = WizardFrame.currentServer == null ? WizardFrame.GetLocalComputerString() : WizardFrame.currentServer.ToString();

                // The container row is shown from the start only for a selected container; in the
                // CmAct flow ProgressChanged reveals it once a serial is known.
                if (WizardFrame.currentContainer == null)
                {
                    containerTitelLabel.Visible = false;
                    serialLabel.Visible = false;
                }
                else
                {
                    containerTitelLabel.Visible = true;
                    serialLabel.Visible = true;
                    serialLabel.Text = WizardFrame.currentContainer.serial;
                }

                this.progressLabel.Visible = false;
                this.progressBar.Visible = false;
                this.progressBar.Enabled = false;

                this.createContainerLabel.Visible = false;
                this.readRacLabel.Visible = false;
                this.importRauLabel.Visible = false;
                this.sendReceiptLabel.Visible = false;

                this.createContainerLabel.Enabled = false;
                this.readRacLabel.Enabled = false;
                this.importRauLabel.Enabled = false;
                this.sendReceiptLabel.Enabled = false;

                this.createContainerLabel.BackColor = System.Drawing.SystemColors.Control;
                this.readRacLabel.BackColor = System.Drawing.SystemColors.Control;
                this.importRauLabel.BackColor = System.Drawing.SystemColors.Control;
                this.sendReceiptLabel.BackColor = System.Drawing.SystemColors.Control;

                // A one-shot flag: it is cleared before starting, so showing the page again does
                // not start a second run. next was made visible just above, so the guard in
                // nextButton_Click lets the run start.
                if (WizardFrame.moveLicenseIntoLocalCmActContainer)
                {
                    WizardFrame.moveLicenseIntoLocalCmActContainer = false;
                    this.nextButton_Click(this, null);
                }
            }
            catch
            {
                // The flag is also cleared when an exception occurs, so the automatic start is not
                // repeated.
                WizardFrame.moveLicenseIntoLocalCmActContainer = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.licensesToActivateTitleLabel = new System.Windows.Forms.Label();
            this.licenseCountLabel = new System.Windows.Forms.Label();
            this.licenseNameLabel = new System.Windows.Forms.Label();
            this.licenseNameTitleLabel = new System.Windows.Forms.Label();
            this.createContainerLabel = new System.Windows.Forms.Label();
            this.readRacLabel = new System.Windows.Forms.Label();
            this.importRauLabel = new System.Windows.Forms.Label();
            this.sendReceiptLabel = new System.Windows.Forms.Label();
            this.progressLabel = new System.Windows.Forms.Label();
            this.serverTitelLabel = new System.Windows.Forms.Label();
            this.serverNameLabel = new System.Windows.Forms.Label();
            this.activationWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.containerTitelLabel = new System.Windows.Forms.Label();
            this.serialLabel = new System.Windows.Forms.Label();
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
            this.mainPanel.Controls.Add(this.createContainerLabel);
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
            // licensesToActivateTitleLabel
            // 
            this.licensesToActivateTitleLabel.AutoSize = true;
            this.licensesToActivateTitleLabel.Location = new System.Drawing.Point(12, 51);
            this.licensesToActivateTitleLabel.Name = "licensesToActivateTitleLabel";
            this.licensesToActivateTitleLabel.Size = new System.Drawing.Size(117, 13);
            this.licensesToActivateTitleLabel.TabIndex = 8;
            this.licensesToActivateTitleLabel.Text = "* Licenses to Activate *";
            // 
            // licenseCountLabel
            // 
            this.licenseCountLabel.AutoSize = true;
            this.licenseCountLabel.Location = new System.Drawing.Point(223, 51);
            this.licenseCountLabel.Name = "licenseCountLabel";
            this.licenseCountLabel.Size = new System.Drawing.Size(33, 13);
            this.licenseCountLabel.TabIndex = 7;
            this.licenseCountLabel.Text = "* 10 *";
            // 
            // licenseNameLabel
            // 
            this.licenseNameLabel.AutoSize = true;
            this.licenseNameLabel.Location = new System.Drawing.Point(223, 23);
            this.licenseNameLabel.Name = "licenseNameLabel";
            this.licenseNameLabel.Size = new System.Drawing.Size(138, 13);
            this.licenseNameLabel.TabIndex = 6;
            this.licenseNameLabel.Text = "* FluidDraw P5 Permanent *";
            // 
            // licenseNameTitleLabel
            // 
            this.licenseNameTitleLabel.AutoSize = true;
            this.licenseNameTitleLabel.Location = new System.Drawing.Point(12, 23);
            this.licenseNameTitleLabel.Name = "licenseNameTitleLabel";
            this.licenseNameTitleLabel.Size = new System.Drawing.Size(89, 13);
            this.licenseNameTitleLabel.TabIndex = 5;
            this.licenseNameTitleLabel.Text = "* License Name *";
            // 
            // createContainerLabel
            // 
            this.createContainerLabel.AutoSize = true;
            this.createContainerLabel.BackColor = System.Drawing.SystemColors.Control;
            this.createContainerLabel.Enabled = false;
            this.createContainerLabel.ForeColor = System.Drawing.Color.Black;
            this.createContainerLabel.Location = new System.Drawing.Point(223, 172);
            this.createContainerLabel.Name = "createContainerLabel";
            this.createContainerLabel.Size = new System.Drawing.Size(187, 13);
            this.createContainerLabel.TabIndex = 10;
            this.createContainerLabel.Text = "* Create Empty CodeMeter Container *";
            this.createContainerLabel.Visible = false;
            // 
            // readRacLabel
            // 
            this.readRacLabel.AutoSize = true;
            this.readRacLabel.BackColor = System.Drawing.SystemColors.Control;
            this.readRacLabel.Enabled = false;
            this.readRacLabel.Location = new System.Drawing.Point(223, 196);
            this.readRacLabel.Name = "readRacLabel";
            this.readRacLabel.Size = new System.Drawing.Size(190, 13);
            this.readRacLabel.TabIndex = 11;
            this.readRacLabel.Text = "* Read CodeMeter Container Content *";
            this.readRacLabel.Visible = false;
            // 
            // importRauLabel
            // 
            this.importRauLabel.AutoSize = true;
            this.importRauLabel.BackColor = System.Drawing.SystemColors.Control;
            this.importRauLabel.Enabled = false;
            this.importRauLabel.Location = new System.Drawing.Point(223, 220);
            this.importRauLabel.Name = "importRauLabel";
            this.importRauLabel.Size = new System.Drawing.Size(159, 13);
            this.importRauLabel.TabIndex = 12;
            this.importRauLabel.Text = "* Import License Into Container *";
            this.importRauLabel.Visible = false;
            // 
            // sendReceiptLabel
            // 
            this.sendReceiptLabel.AutoSize = true;
            this.sendReceiptLabel.Enabled = false;
            this.sendReceiptLabel.Location = new System.Drawing.Point(223, 244);
            this.sendReceiptLabel.Name = "sendReceiptLabel";
            this.sendReceiptLabel.Size = new System.Drawing.Size(126, 13);
            this.sendReceiptLabel.TabIndex = 13;
            this.sendReceiptLabel.Text = "* Send License Receipt *";
            this.sendReceiptLabel.Visible = false;
            // 
            // progressLabel
            // 
            this.progressLabel.AutoSize = true;
            this.progressLabel.Location = new System.Drawing.Point(12, 150);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(62, 13);
            this.progressLabel.TabIndex = 15;
            this.progressLabel.Text = "* Progress *";
            this.progressLabel.Visible = false;
            // 
            // serverTitelLabel
            // 
            this.serverTitelLabel.AutoSize = true;
            this.serverTitelLabel.Location = new System.Drawing.Point(12, 79);
            this.serverTitelLabel.Name = "serverTitelLabel";
            this.serverTitelLabel.Size = new System.Drawing.Size(52, 13);
            this.serverTitelLabel.TabIndex = 16;
            this.serverTitelLabel.Text = "* Server *";
            // 
            // serverNameLabel
            // 
            this.serverNameLabel.AutoSize = true;
            this.serverNameLabel.Location = new System.Drawing.Point(223, 79);
            this.serverNameLabel.Name = "serverNameLabel";
            this.serverNameLabel.Size = new System.Drawing.Size(76, 13);
            this.serverNameLabel.TabIndex = 17;
            this.serverNameLabel.Text = "* Server XYZ *";
            // 
            // activationWorker
            // 
            this.activationWorker.WorkerReportsProgress = true;
            this.activationWorker.WorkerSupportsCancellation = true;
            this.activationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ActivationThread_DoWork);
            this.activationWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.ActivationThread_ProgressChanged);
            this.activationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ActivationThread_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(7, 270);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(607, 18);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 18;
            this.progressBar.Visible = false;
            // 
            // containerTitelLabel
            // 
            this.containerTitelLabel.AutoSize = true;
            this.containerTitelLabel.Location = new System.Drawing.Point(12, 107);
            this.containerTitelLabel.Name = "containerTitelLabel";
            this.containerTitelLabel.Size = new System.Drawing.Size(66, 13);
            this.containerTitelLabel.TabIndex = 19;
            this.containerTitelLabel.Text = "* Container *";
            this.containerTitelLabel.Visible = false;
            // 
            // serialLabel
            // 
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new System.Drawing.Point(223, 107);
            this.serialLabel.Name = "serialLabel";
            this.serialLabel.Size = new System.Drawing.Size(69, 13);
            this.serialLabel.TabIndex = 20;
            this.serialLabel.Text = "*1-1234567 *";
            this.serialLabel.Visible = false;
            // 
            // ActivationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 444);
            this.Name = "ActivationPage";
            this.Text = "ActivationPage";
            this.VisibleChanged += new System.EventHandler(this.ActivationPage_VisibleChanged);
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

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label licensesToActivateTitleLabel;
        public System.Windows.Forms.Label licenseCountLabel;
        public System.Windows.Forms.Label licenseNameLabel;
        private System.Windows.Forms.Label licenseNameTitleLabel;
        private System.Windows.Forms.Label progressLabel;
        /// <summary>
        /// The four step labels are coloured by ProgressChanged: Yellow for the current step,
        /// LawnGreen for done, and SystemColors.Control after a reset.
        /// </summary>
        public System.Windows.Forms.Label createContainerLabel;
        public System.Windows.Forms.Label sendReceiptLabel;
        public System.Windows.Forms.Label importRauLabel;
        public System.Windows.Forms.Label readRacLabel;
        public System.Windows.Forms.Label serverNameLabel;
        private System.Windows.Forms.Label serverTitelLabel;
        /// <summary>
        /// WorkerReportsProgress must stay true, because ReportProgress throws
        /// InvalidOperationException otherwise. Its three handlers are connected in
        /// InitializeComponent.
        /// </summary>
        private System.ComponentModel.BackgroundWorker activationWorker;
        /// <summary>
        /// Marquee style, so the progress value that is always 0 does not matter and the bar only
        /// shows that work is going on.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar;
        public System.Windows.Forms.Label serialLabel;
        private System.Windows.Forms.Label containerTitelLabel;
    }
}
