/*
 * Drives the license wizard's pages through the WizardUi helpers, calling handlers by name and
 * letting the UI thread process messages until a condition holds. Message box answers are queued
 * with AnswerBoxes, and the texts shown are compared, as read from WizardUi.Boxes, with the
 * translations. A gateway server on port 18795 and an attribute server on port 18796 are started
 * once; the gateway refuses everything, so each job is expected to end in its refusal message.
 * Most tests skip the ticket lookup by giving the welcome page's completion handler a prepared
 * TicketInfo, then click down to one page. Tests that call static entry points outside a wizard
 * window call WizardUi.Reset before and after.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CodeMeterApi_AS;
using VellaZo;
using Xunit;
using Lic = CodeMeterApi_AS.CodeMeterWrapper.License;

namespace VellaZo.Tests
{
    /// <summary>
    /// One test per job of the wizard, against the licence gateway stand-in (which refuses every
    /// request), the attribute server stand-in and the CodeMeter runtime stand-in (runtime.json).
    /// </summary>
    public class WizardJobsTests
    {
        const string Ticket = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
        /// <summary>
        /// Lazy starts both servers only on the first read of Value, once for the whole class, and
        /// hands back the attribute server's base URL; the attribute server is told the gateway's
        /// BaseUrl.
        /// </summary>
        static readonly Lazy<string> standIns = new Lazy<string>(() =>
        {
            LicenseServers.LicenseGatewayStandIn gateway = new LicenseServers.LicenseGatewayStandIn(18795);
            LicenseServers.AttributeServerStandIn attributes = new LicenseServers.AttributeServerStandIn(18796, gateway.BaseUrl);
            gateway.Start();
            attributes.Start();
            return attributes.BaseUrl;
        });

        /// <summary>
        /// Expected texts go through the same lookup as the wizard, so they follow whichever
        /// language is active.
        /// </summary>
        static string Text(string key) { return WizardFrame.GetTranslation(key); }

        /// <summary>
        /// Both container types use firm code 100002: one is cmAct with cmActId "1000", the other a
        /// dongle. Deactivatable and the other flags are left unset.
        /// </summary>
        static Lic NewLic(uint id, string name, string state, string container = null)
        {
            return new Lic { licenseId = id, name = name, state = state, cmcontainer = container, containerTypes = {
                new CodeMeterWrapper.ContainerType { firmCode = 100002, cmActId = "1000" }, new CodeMeterWrapper.ContainerType { firmCode = 100002, dongle = true } } };
        }

        /// <summary>
        /// Past the refused lookup: a ticket of five products (free, lost container, update,
        /// activated on the LAN server, unconfirmed) is handed to the welcome page's completion
        /// handler as a successful lookup hands it, and the licences page is shown.
        /// </summary>
        static DataGridView OpenLicensesPage()
        {
            // Reads Value only to make sure both servers are running.
            standIns.Value.ToString();
            Lic lost = NewLic(3, "Lost", "Activated", "1-9999999"), update = NewLic(4, "Renewal", "Activated", "1-1000001"), lan = NewLic(5, "InLan", "Activated", "1-1000002");
            lost.reactivatable = true;
            lost.host = "OLDPC";
            update.replacement = true;
            lan.deactivatable = true;
            WizardUi.Open();
            // Set after Open so that the gateway URL points at the server on port 18795.
            WizardFrame.urlGatewayServer = "http://127.0.0.1:18795/lc-prod/gateways/";
            // The two "Free" licences aggregate into a single row with a count of 2, so the grid
            // ends up with five rows for six licences.
            HandOver(new[] { NewLic(1, "Free", "NotActivated"), NewLic(2, "Free", "NotActivated"), lost, update, lan, NewLic(6, "Pending", "NotConfirmed", "1-1000001") });
            // The update-available notice is the only box; HandOver answers it with OK.
            Assert.Equal(new[] { Text("~LicenseUpdateAvailable") }, WizardUi.Boxes);
            return WizardFrame.licensesPage.licensesGridView;
        }

        /// <summary>Hands the ticket's licences to the welcome page as a successful lookup does.</summary>
        static void HandOver(Lic[] licenses)
        {
            // Fills the page's own worker data, so the completion handler reads it exactly as it
            // would after a finished lookup.
            WelcomePage.WorkerData data = WizardFrame.welcomePage.workerData;
            data.ticket = Ticket;
            data.ticketInfo = new CodeMeterWrapper.TicketInfo(Ticket, licenses);
            data.returnValue = CodeMeterWrapper.ReturnType.Ok;
            WizardUi.AnswerBoxes(DialogResult.OK);
            // The error argument is null and cancelled is false, the case of a lookup that
            // succeeded.
            WizardUi.Call(WizardFrame.welcomePage, "getTicketInfoWorker_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(data, null, false));
            BackgroundWorker search = WizardUi.Get<BackgroundWorker>(WizardFrame.licensesPage, "waitingForServersWorker");
            // The licences page starts a server search; its rows only get their server names once
            // that worker is finished.
            Assert.True(WizardUi.PumpUntil(() => !search.IsBusy));
            // The condition never holds, so this only processes messages for a fixed 300, which
            // lets completion work queued after the search run.
            WizardUi.PumpUntil(() => false, 300);
        }

        static void ClickAction(int row)
        {
            // Column 4 is the action column, the fifth value of each row in the grid test; a
            // single left click.
            WizardUi.Call(WizardFrame.licensesPage, "licensesGridView_CellMouseClick", null,
                new DataGridViewCellMouseEventArgs(4, row, 1, 1, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
        }

        /// <summary>Runs the page's action and returns the error dialog's text when it is done.</summary>
        static string RunUntilErrorDialog(WizardPage page)
        {
            // The OK answer is queued before the click, so the error box the action ends with is
            // closed at once.
            WizardUi.AnswerBoxes(DialogResult.OK);
            WizardUi.Click(page, "nextButton_Click");
            Assert.True(WizardUi.PumpUntil(() => WizardUi.Boxes.Count > 0));
            // Single fails if the action showed more than one box.
            return WizardUi.Boxes.Single();
        }

        [Fact]
        public void LicensesPageShowsEachLicenseWithCountServerAndAction()
        {
            WizardUi.Run(() =>
            {
                DataGridView grid = OpenLicensesPage();
                string local = WizardFrame.GetLocalComputerString();
                // Unactivated licences show no container or server. The lost licence shows the
                // host stored with it, the local containers show this computer, and container
                // 1-1000002 shows the LAN server found by the search.
                Assert.Equal(new[]
                {
                    "Free|2|||Activate",
                    "Lost|1|1-9999999|OLDPC|Restore",
                    "Renewal|1|1-1000001|" + local + "|Update",
                    "InLan|1|1-1000002|LICSERVER1 (127.0.0.2)|Deactivate / Re-host",
                    "Pending|1|1-1000001|" + local + "|Continue activation",
                }, grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void NoFreeLicenseWarningDoesNotDependOnAnEarlierTicket()
        {
            WizardUi.Run(() =>
            {
                OpenLicensesPage();
                WizardUi.Click(WizardFrame.licensesPage, "previousButton_Click");
                Lic lan = NewLic(7, "InLan", "Activated", "1-1000002");
                lan.deactivatable = true;
                HandOver(new[] { lan });
                // Only this box appears, so neither the update notice nor any other result of the
                // first ticket carries over.
                Assert.Equal(new[] { Text("~NoFreeLicensesAvailable") }, WizardUi.Boxes);
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void LicensesShownAgainDuringTheServerSearchGetTheirServers()
        {
            standIns.Value.ToString();
            WizardUi.Run(() =>
            {
                WizardUi.Open();
                HandOver(new[] { NewLic(1, "Free", "NotActivated") });
                // Hiding and showing the page again happens while the first server search is still
                // running.
                WizardFrame.licensesPage.Hide();
                WizardFrame.licensesPage.Show();
                // the search ends, its completion waits for the message loop
                System.Threading.Thread.Sleep(500);
                WizardUi.Click(WizardFrame.licensesPage, "previousButton_Click");
                Lic lan = NewLic(7, "InLan", "Activated", "1-1000002");
                lan.deactivatable = true;
                HandOver(new[] { lan });
                // Column 3 holds the server; the licence of the second ticket must still get its
                // server name.
                Assert.Equal("LICSERVER1 (127.0.0.2)", WizardFrame.licensesPage.licensesGridView.Rows[0].Cells[3].Value?.ToString());
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void ActivationOnALanServerEndsInTheGatewayRefusal()
        {
            WizardUi.Run(() =>
            {
                OpenLicensesPage();
                // Row 0 holds the two free licences, so a count page asks how many to activate.
                ClickAction(0);
                Assert.True(WizardFrame.numOfLicsToActivatePage.Visible);
                WizardFrame.numOfLicsToActivatePage.numOfChosenlicensesNumUD.Value = 1;
                WizardUi.Click(WizardFrame.numOfLicsToActivatePage, "nextButton_Click");
                CheckedListBox servers = WizardUi.Get<CheckedListBox>(WizardFrame.localOrLanPage, "serversCheckedListBox");
                // Three entries are listed, and index 1 is the LAN server "LICSERVER1".
                Assert.True(WizardUi.PumpUntil(() => servers.Items.Count == 3));
                servers.SelectedIndex = 1;
                WizardUi.Click(WizardFrame.localOrLanPage, "nextButton_Click");
                CheckedListBox dongles = WizardUi.Get<CheckedListBox>(WizardFrame.actOrDonglePage, "dongleListBox");
                Assert.True(WizardUi.PumpUntil(() => dongles.Items.Count == 1));
                // The only dongle on that server is the one GetCmContainerList reports for its
                // host.
                Assert.Equal("2-2000001 / LICSERVER1 (127.0.0.2)", dongles.Items[0].ToString());
                // Choosing software activation selects the cmAct container, whose serial the
                // activation page shows.
                WizardUi.Get<RadioButton>(WizardFrame.actOrDonglePage, "softwareRadioButton").Checked = true;
                WizardUi.Click(WizardFrame.actOrDonglePage, "nextButton_Click");
                Assert.True(WizardFrame.activationPage.Visible);
                Assert.Equal(1, WizardFrame.numOfChosenLics);
                Assert.Equal(Text("~CodemeterActivationOnServerFailed"), RunUntilErrorDialog(WizardFrame.activationPage));
                Assert.Equal("1-1000002", WizardUi.Get<Label>(WizardFrame.activationPage, "serialLabel").Text);
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void NextAndBackPassOverTheCountPageOfASingleLicense()
        {
            standIns.Value.ToString();
            WizardUi.Run(() =>
            {
                WizardUi.Open();
                WizardFrame.urlGatewayServer = "http://127.0.0.1:18795/lc-prod/gateways/";
                // With one free licence the count page has no choice to offer.
                HandOver(new[] { NewLic(1, "Single", "NotActivated") });
                ClickAction(0);
                // The wizard goes straight from the licences page to the local-or-LAN page with
                // one licence chosen, and back again without showing the count page.
                Assert.True(WizardUi.PumpUntil(() => WizardFrame.localOrLanPage.Visible && !WizardUi.OnScreen(WizardFrame.numOfLicsToActivatePage)));
                Assert.Equal(1, WizardFrame.numOfChosenLics);
                WizardUi.Click(WizardFrame.localOrLanPage, "previousButton_Click");
                Assert.True(WizardUi.PumpUntil(() => WizardFrame.licensesPage.Visible && !WizardUi.OnScreen(WizardFrame.numOfLicsToActivatePage)));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void UpdateOfAReplacementLicenseEndsInTheGatewayRefusal()
        {
            WizardUi.Run(() =>
            {
                OpenLicensesPage();
                // Row 2 is the replacement licence; an update needs no further choices and opens
                // the activation page for its container.
                ClickAction(2);
                Assert.True(WizardFrame.activationPage.Visible);
                Assert.Equal("1-1000001", WizardFrame.currentContainer.serial);
                Assert.Equal(Text("~CodemeterActivationOnServerFailed"), RunUntilErrorDialog(WizardFrame.activationPage));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void DeactivationOnTheLanServerEndsInTheGatewayRefusal()
        {
            WizardUi.Run(() =>
            {
                OpenLicensesPage();
                // Row 3 is the licence on container 1-1000002, which the server search placed on
                // LICSERVER1.
                ClickAction(3);
                Assert.True(WizardFrame.borrowOrDeactivatePage.Visible);
                WizardUi.Click(WizardFrame.borrowOrDeactivatePage, "nextButton_Click");
                Assert.True(WizardUi.PumpUntil(() => WizardFrame.deActivationPage.Visible));
                Assert.Equal("127.0.0.2", WizardFrame.currentServer.ipAddress);
                Assert.Equal(Text("~CodemeterDeActivationOnServerFailed"), RunUntilErrorDialog(WizardFrame.deActivationPage));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void DongleDeactivationReportsAContainerThatNeitherFirmCodeReads()
        {
            WizardUi.Run(() =>
            {
                WizardUi.Open();
                // Neither firm code 100003 nor OldEvviVanDongleFirmCode reads container 1-1000001,
                // so no container the page can use exists.
                Lic dongle = new Lic { licenseId = 8, name = "Dongle", state = "Activated", cmcontainer = "1-1000001", deactivatable = true, containerTypes = {
                    new CodeMeterWrapper.ContainerType { firmCode = 100003, dongle = true }, new CodeMeterWrapper.ContainerType { firmCode = CodeMeterWrapper.OldEvviVanDongleFirmCode, dongle = true } } };
                // Sets the current licence directly and shows the page, without going through the
                // licences page.
                WizardFrame.currentLicense = new CodeMeterWrapper.TicketInfo(Ticket, new[] { dongle }).activatedLicenses[0];
                WizardFrame.deActivationPage.Show();
                Assert.Equal(Text("~NoCompatibleCodemeterContainerFound"), RunUntilErrorDialog(WizardFrame.deActivationPage));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void ContinuingAnUnconfirmedActivationEndsInTheGatewayRefusal()
        {
            WizardUi.Run(() =>
            {
                OpenLicensesPage();
                // Row 4 is the licence in state NotConfirmed.
                ClickAction(4);
                Assert.True(WizardFrame.confirmActivationPage.Visible);
                Assert.Equal(Text("~CodemeterCannotDownloadRau"), RunUntilErrorDialog(WizardFrame.confirmActivationPage));
                WizardUi.Close(WizardFrame.frame);
            });
        }

        [Fact]
        public void LanguageChoiceTranslatesTheWizard()
        {
            WizardUi.Run(() =>
            {
                WizardFrame frame = WizardUi.Open();
                // Index 0 of the language list is German.
                WizardUi.Get<ComboBox>(WizardFrame.welcomePage, "languageComboBox").SelectedIndex = 0;
                Assert.Equal("DE", WizardFrame.translationTable.currentLanguage.langXmlCode);
                Assert.Equal("Lizenzaktivierungs-Assistent", frame.Text);
                Assert.Equal("Weiter >", WizardUi.Get<Button>(WizardFrame.welcomePage, "nextButton").Text);
                // The header of a page not yet shown is translated as well, so the language change
                // reaches every page.
                Assert.Equal("Lizenz auswählen", WizardUi.Get<Label>(WizardFrame.licensesPage, "headerLabel").Text);
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void LanServersAreDiscoveredWithoutTheLocalHost()
        {
            WizardUi.Run(() =>
            {
                WizardFrame frame = WizardUi.Open();
                // Only the two LAN servers are listed, in this order; the local host is left out.
                Assert.Equal(new[] { "LICSERVER1 (127.0.0.2)", "OLDSERVER (127.0.0.3)" }, WizardFrame.foundServers.Select(s => s.ToString()));
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void QuitAsksAndClosesWithOkOnlyOnYes()
        {
            WizardUi.Run(() =>
            {
                WizardFrame frame = WizardUi.Open();
                // With the answer No the frame must stay open; only the Yes below closes it with
                // OK.
                WizardUi.AnswerBoxes(DialogResult.No);
                WizardUi.Click(WizardFrame.welcomePage, "quitButton_Click");
                Assert.Equal(new[] { Text("~QuestionExitActivationWizard") }, WizardUi.Boxes);
                Assert.True(frame.Visible);
                WizardUi.AnswerBoxes(DialogResult.Yes);
                WizardUi.Click(WizardFrame.welcomePage, "quitButton_Click");
                Assert.False(frame.Visible);
                Assert.Equal(DialogResult.OK, frame.DialogResult);
            });
        }

        [Fact]
        public void HelpGoesToTheHostWithLanguageAndPageId()
        {
            WizardUi.Run(() =>
            {
                List<string> asked = new List<string>();
                // The second argument receives the help requests as language and page id; the
                // welcome page's id comes from the current language "ENUS".
                WizardFrame frame = WizardUi.Open(new string[0], (lang, id) => asked.Add(lang + " " + id));
                WizardUi.Call(frame, "WizardFrame_HelpButtonClicked", frame, new CancelEventArgs());
                Assert.Equal(new[] { "ENUS activation-wizard-welcome" }, asked);
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void TicketLookupRefusedByTheGatewayIsReported()
        {
            standIns.Value.ToString();
            WizardUi.Run(() =>
            {
                // The ticket comes from the "ticket=" argument, so Next starts the lookup at once.
                WizardFrame frame = WizardUi.Open("ticket=" + Ticket);
                WizardUi.AnswerBoxes(DialogResult.OK);
                WizardUi.Click(WizardFrame.welcomePage, "nextButton_Click");
                // the browser button leaves the running lookup alone
                WizardUi.Click(WizardFrame.welcomePage, "OpenBrowserButton_Click");
                Assert.True(WizardUi.PumpUntil(() => WizardUi.Boxes.Count > 0));
                Assert.Equal(new[] { Text("~MessageCannotAccessLicenseServer") }, WizardUi.Boxes);
                // After the refusal the wizard stays on the welcome page and lets the ticket be
                // edited again.
                Assert.False(WizardFrame.licensesPage.Visible);
                Assert.True(WizardUi.Get<TextBox>(WizardFrame.welcomePage, "ticket1_tb").Enabled);
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void WebDepotOfTheTicketIsLookedUp()
        {
            string attributeServer = standIns.Value;
            WizardUi.Run(() =>
            {
                WizardFrame frame = WizardUi.Open("ticket=" + Ticket);
                WizardUi.AnswerBoxes(DialogResult.OK);
                Button open = WizardUi.Get<Button>(WizardFrame.welcomePage, "openBrowserButton");
                WizardUi.Click(WizardFrame.welcomePage, "OpenBrowserButton_Click");
                // Both the button and the lookup worker must be idle before the URL is read.
                Assert.True(WizardUi.PumpUntil(() => open.Enabled && !WizardUi.Get<BackgroundWorker>(WizardFrame.welcomePage, "getTicketInfoWorker").IsBusy));
                // the depot of the gateway pair that the probe (always refused) left remembered
                Assert.Contains(WizardFrame.urlLicenseCentralForTicket, new[] { attributeServer + "depot/get?id=%ID%", attributeServer + "depotfd/get?id=%ID%" });
                // No box at all, although the probe was refused.
                Assert.Empty(WizardUi.Boxes);
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void OutdatedRuntimeOnTheChosenServerOffersItsDownloadLink()
        {
            string attributeServer = standIns.Value;
            WizardUi.Run(() =>
            {
                WizardFrame frame = WizardUi.Open();
                // Only the name and the count are set, enough for the local-or-LAN page to run on
                // its own.
                WizardFrame.currentLicense = new CodeMeterWrapper.AggregatedLicenses { name = "P", licenseCount = 1 };
                LocalOrLanPage page = WizardFrame.localOrLanPage;
                page.Show();
                CheckedListBox servers = WizardUi.Get<CheckedListBox>(page, "serversCheckedListBox");
                Assert.True(WizardUi.PumpUntil(() => servers.Items.Count == 3));
                // Index 2 is the third entry, the server whose runtime is outdated.
                servers.SelectedIndex = 2;
                // Yes answers the box offering the runtime download.
                WizardUi.AnswerBoxes(DialogResult.Yes);
                WizardUi.Click(page, "nextButton_Click");
                Assert.Equal(new[] { Text("~WrongCodemeterRuntimeVersionOnServer") }, WizardUi.Boxes);
                Assert.True(WizardUi.PumpUntil(() => WizardUi.Get<Button>(page, "nextButton").Enabled));
                // The download link comes from the attribute server, with "en" for the English
                // language.
                Assert.Equal(attributeServer + "runtime/download?lang=en", WizardFrame.codemeterRuntimeUrl);
                // The wizard stays on this page, so another server can be chosen.
                Assert.True(page.Visible);
                WizardUi.Close(frame);
            });
        }

        [Fact]
        public void SilentModeEndsInTheGatewayRefusalAndWritesItsLog()
        {
            standIns.Value.ToString();
            // File.Delete does nothing for a missing file, and the old log cannot make the later
            // check pass.
            string log = "/tmp/vellazo_silent_test.log";
            File.Delete(log);
            WizardUi.Reset();
            // "/qn" runs without a wizard window; the log records the gateway's refusal.
            typeof(WizardFrame).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/qn", "ticket=" + Ticket, "logfile=" + log } });
            Assert.Null(WizardFrame.frame);
            Assert.Contains("refuse", File.ReadAllText(log), StringComparison.OrdinalIgnoreCase);
            WizardUi.Reset();
        }

        [Theory]
        [InlineData(" ,;\t", 0)]
        [InlineData(Ticket + ", " + Ticket, -2)]
        public void UpdateSubscriptionsLicensesReturnsItsCode(string tickets, int code)
        {
            standIns.Value.ToString();
            WizardUi.Reset();
            Assert.Equal(code, WizardFrame.UpdateSubscriptionsLicenses(tickets, null, "DE"));
            WizardUi.Reset();
        }
    }
}
