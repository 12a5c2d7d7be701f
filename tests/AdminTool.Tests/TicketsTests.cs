/*
 * Drives the licence ticket jobs of ManageLicensesDialog, opened from the logged-in main window,
 * and checks the result in the ticket list, in modal forms and in the server's private _tickets
 * list. Confirmations and the add and activation forms are answered through Steps. The server log
 * is captured to show which call the activation wizard makes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// The licence ticket jobs of ManageLicensesDialog, opened from the main window, through
    /// RlaCmTicketAccess against the stand-in.
    /// </summary>
    public class TicketsTests : ProfilesAndTicketsSession
    {
        /// <summary>
        /// The two seeded tickets. As the last theory shows, the first can be removed but not
        /// activated, and the second the other way round.
        /// </summary>
        private const string Removeable = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
        private const string Activateable = "FFFFF-GGGGG-HHHHH-JJJJJ-KKKKK";

        private void ManageLicenses(Action<ManageLicensesDialog> act)
        {
            WithDialog(() => Call(Window, "fManageLicenses"), act);
        }

        private static ListViewItem[] Rows(ManageLicensesDialog dialog)
        {
            return List(dialog, "listViewTickets").Items.Cast<ListViewItem>().ToArray();
        }

        private int ServerTicketCount()
        {
            return ((IList)ServerState("_tickets")).Count;
        }

        [Fact]
        public void TicketsOfTheLicenceAreListedWhenTheDialogOpens()
        {
            ManageLicenses(dialog =>
            {
                Call(dialog, "OnActivated", EventArgs.Empty); // as a window manager would (Xvfb has none)
                var rows = Rows(dialog);
                Assert.Equal(new[] { Removeable, Activateable }, rows.Select(r => r.Text));
                // Column 3 is built from the translated "~Licenses" and "~ActivatedLocally" texts,
                // so the expectations are built the same way and hold in any language.
                Assert.Equal("20 " + ASLang.Translate("~Licenses"), rows[0].SubItems[3].Text);
                Assert.Equal(string.Format("10/15 {0} ( 5 {1} )", ASLang.Translate("~Licenses"), ASLang.Translate("~ActivatedLocally")),
                             rows[1].SubItems[3].Text);
            });
        }

        [Fact]
        public void RemovingATicketTakesItOffTheLicence()
        {
            ManageLicenses(dialog =>
            {
                // The list is refreshed first, so the rows exist before one is selected.
                Click(dialog, "buttonRefreshTicketList_Click");
                Select(List(dialog, "listViewTickets"), Removeable);
                // Removal asks for confirmation, and "Yes" goes ahead.
                Steps(() => Click(dialog, "buttonRemoveTicket_Click"), Press("Yes"));
                Assert.Equal(new[] { Activateable }, Rows(dialog).Select(r => r.Text));
            });
            Assert.Equal(1, ServerTicketCount());
        }

        [Fact]
        public void AddingATicketShowsTheServersRefusal()
        {
            string message = null;
            // The server refuses this number, so OK leaves the add dialog open with a DialogResult
            // of None and shows the refusal in its label. Steps cancels the dialog afterwards.
            ManageLicenses(dialog => Steps(() => Click(dialog, "buttonAddTicket_Click"), form =>
            {
                if (!(form is AddTicketDialog))
                    return false;
                ((TextBox)Field(form, "textBoxTicketNumber")).Text = "LLLLL-MMMMM-NNNNN-PPPPP-QQQQQ";
                Click(form, "okButton_Click");
                Assert.Equal(DialogResult.None, form.DialogResult);
                message = ((Label)Field(form, "labelMessage")).Text;
                return true;
            }));
            Assert.Contains("licence decision", message);
            // The refusal leaves the server's two tickets unchanged.
            Assert.Equal(2, ServerTicketCount());
        }

        [Fact]
        public void TheActivationWizardStartsForTheSelectedTicket()
        {
            string ticket = null;
            var log = new StringWriter();
            // A thread-safe wrapper around the writer, so the server can log while the dialog
            // runs.
            Server.Log = TextWriter.Synchronized(log);
            ManageLicenses(dialog =>
            {
                Click(dialog, "buttonRefreshTicketList_Click");
                Select(List(dialog, "listViewTickets"), Activateable);
                Steps(() => Click(dialog, "buttonStartActivationWizzard_Click"), form =>
                {
                    if (!(form is VellaZo.WizardFrame))
                        return false;
                    // The wizard's static cl_ticket is read while the wizard is open.
                    ticket = VellaZo.WizardFrame.cl_ticket;
                    return true;
                }, Press("Yes")); // leave the wizard: it then ends with OK
            });
            Assert.Equal(Activateable, ticket);
            // The log shows that the wizard reached the server with this call.
            Assert.Contains("CheckAndUpdateRlaLicense", log.ToString());
        }

        [Theory]
        [InlineData(Removeable, true, false)]
        [InlineData(Activateable, false, true)]
        [InlineData(null, false, false)] // no tickets: the placeholder row
        public void ASelectedTicketOffersWhatItsStatesAllow(string ticket, bool remove, bool activate)
        {
            // With no tickets on the server, the list shows only the placeholder row. The First
            // call below then takes it, because a null ticket matches any row.
            if (ticket == null)
                ((IList)ServerState("_tickets")).Clear();
            ManageLicenses(dialog =>
            {
                Click(dialog, "buttonRefreshTicketList_Click");
                Rows(dialog).First(r => ticket == null || r.Text == ticket).Selected = true;
                Assert.Equal(remove, ((Button)Field(dialog, "buttonRemoveTicket")).Enabled);
                Assert.Equal(activate, ((Button)Field(dialog, "buttonStartActivationWizzard")).Enabled);
            });
        }
    }
}
