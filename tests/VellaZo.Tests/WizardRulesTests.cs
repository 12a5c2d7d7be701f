/*
 * Checks three wizard rules with xUnit theories: command-line parsing into WizardFrame's static
 * cl_ fields, how a pasted ticket is split over five boxes and whether it enables the buttons, and
 * which translated text each error code's dialog shows. Every test clears WizardFrame's statics
 * with WizardUi.Reset first, because one case's parsed or shown state would otherwise carry into
 * the next. Tests that build windows run on WizardUi's single STA thread through Run, and private
 * members are reached by reflection through Get and Call.
 */
using System.Windows.Forms;
using VellaZo;
using Xunit;

namespace VellaZo.Tests
{
    public class WizardRulesTests
    {
        /// <summary>
        /// Expected results per case: "/qn" and "/Quiet" both set silent regardless of case, and
        /// the ticket is upper-cased; an empty ticket value stays "" while empty logfile and blank
        /// targetip stay null; a doubled trailing slash on gateways becomes one; unknown words and
        /// "ticket=a=b" leave their fields null.
        /// </summary>
        [Theory]
        [InlineData(new[] { "/qn", "ticket=abcde-fghij-klmno-pqrst-uvwxy" }, true, "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", null, null, null)]
        [InlineData(new[] { "/Quiet", "TICKET=", "targetip=10.0.0.5", "logfile=/tmp/VZ.log" }, true, "", null, "10.0.0.5", "/tmp/VZ.log")]
        [InlineData(new[] { "gateways=http://127.0.0.1:18795/Gw//", "targetip= ", "bogus", "ticket=a=b", "logfile=" }, false, null, "http://127.0.0.1:18795/Gw/", null, null)]
        public void CommandLineIsParsed(string[] args, bool silent, string ticket, string gateways, string targetIp, string logFile)
        {
            WizardUi.Reset();
            // The cast makes the string array one argument of the params array; without it the
            // array would itself become the argument list.
            WizardUi.Call(typeof(WizardFrame), "ParseCommandLine", (object)args);
            Assert.Equal(silent, WizardFrame.cl_silent);
            Assert.Equal(ticket, WizardFrame.cl_ticket);
            Assert.Equal(gateways, WizardFrame.cl_user_gateways);
            Assert.Equal(targetIp, WizardFrame.cl_targetIp);
            Assert.Equal(logFile, WizardFrame.cl_logFile);
            // Resets again because this test runs off the UI thread and leaves cl_silent and the
            // other fields set.
            WizardUi.Reset();
        }

        /// <summary>
        /// The spaces are dropped and a sixth group is ignored; two groups leave three empty boxes
        /// joined by dashes; a four-letter first group keeps both buttons disabled.
        /// </summary>
        [Theory]
        [InlineData(" ABCDE - FGHIJ-KLMNO-PQRST-UVWXY-ZZZZZ", "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", true)]
        [InlineData("ABCDE-FGHIJ", "ABCDE-FGHIJ---", false)]
        [InlineData("ABCD-FGHIJ-KLMNO-PQRST-UVWXY", "ABCD-FGHIJ-KLMNO-PQRST-UVWXY", false)]
        public void PastedTicketIsSplitIntoFiveBoxesAndChecked(string pasted, string combined, bool complete)
        {
            WizardUi.Run(() =>
            {
                WizardUi.Reset();
                using (WelcomePage page = new WelcomePage())
                {
                    WizardUi.Get<TextBox>(page, "ticket1_tb").Text = pasted;
                    Assert.Equal(combined, WizardUi.Call(page, "combineTicketFromTextboxes"));
                    Assert.Equal(complete, WizardUi.Get<Button>(page, "nextButton").Enabled);
                    Assert.Equal(complete, WizardUi.Get<Button>(page, "openBrowserButton").Enabled);
                }
            });
        }

        [Theory]
        [InlineData(WizardFrame.ErrorCode.CannotDownloadLif, "~CannotDownloadEmptyCodemeterContainer")]
        [InlineData(WizardFrame.ErrorCode.CannotImportLif, "~CannotImportEmptyCodemeterContainer")]
        [InlineData(WizardFrame.ErrorCode.CannotImportLifInVM, "~CannotImportEmptyCodemeterContainerInVM")]
        [InlineData(WizardFrame.ErrorCode.CannotReadRac, "~CannotGetCodemeterContainerRac")]
        [InlineData(WizardFrame.ErrorCode.ActivationOnServerFailed, "~CodemeterActivationOnServerFailed")]
        [InlineData(WizardFrame.ErrorCode.CannotDownloadRau, "~CodemeterCannotDownloadRau")]
        [InlineData(WizardFrame.ErrorCode.CannotImportRau, "~CodemeterCannotImportUpdate")]
        [InlineData(WizardFrame.ErrorCode.CannotReadReceiptAsRac, "~CannotGetCodemeterContainerReceipt")]
        [InlineData(WizardFrame.ErrorCode.CannotUploadReceiptAsRac, "~CodemeterReceiptUploadFailed")]
        [InlineData(WizardFrame.ErrorCode.NoCompatibleContainerFound, "~NoCompatibleCodemeterContainerFound")]
        [InlineData(WizardFrame.ErrorCode.DeActivationOnServerFailed, "~CodemeterDeActivationOnServerFailed")]
        [InlineData(WizardFrame.ErrorCode.UnknownError, "~MessageAnUnknownErrorHasOccurred")]
        public void ErrorDialogShowsTheTextOfItsCode(WizardFrame.ErrorCode code, string key)
        {
            WizardUi.Run(() =>
            {
                WizardUi.Reset();
                // The table must be built before GetTranslation can resolve the key.
                WizardUi.Call(typeof(WizardFrame), "InitTranslationTable");
                string text = WizardFrame.GetTranslation(key);
                // A result equal to the key would mean the key is untranslated, so the dialog
                // comparison below would prove nothing.
                Assert.NotEqual(key, text);
                // The box timer has to be answering before the dialog opens, since showErrorDialog
                // waits for the modal box to close.
                WizardUi.AnswerBoxes(DialogResult.OK);
                WizardFrame.showErrorDialog(code);
                // Exactly one box must have appeared, carrying exactly the translated text.
                Assert.Equal(new[] { text }, WizardUi.Boxes);
            });
        }
    }
}
