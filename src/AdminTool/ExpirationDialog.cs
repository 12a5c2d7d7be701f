/*
 * Builds a fixed dialog in code that edits a group's expiry date and whether its expiration period
 * runs; the caller reads both back after OK. The date picker's check box says whether the group
 * expires at all. The constructor checks it only for a positive incoming time, and ExpirationTime
 * turns an unchecked picker into 0 and a checked one into the last second of the chosen day. F1
 * and the title bar help button both open the topic in HelpKey.
 */
using System;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Plain dialog for a group's expiry: the date (unchecked: the group does not expire) and
    /// whether the expiration period runs.
    /// </summary>
    internal sealed class ExpirationDialog : Form
    {
        private readonly DateTimePicker fDatePicker = new DateTimePicker { ShowCheckBox = true, Width = 280 };
        private readonly CheckBox fRunningCheckBox = new CheckBox { Text = "~ExpirationPeriodRunning", AutoSize = true };

        /// <summary>
        /// The help topic (EvviVan key) of the job the dialog serves.
        /// </summary>
        public string HelpKey { get; set; }

        /// <summary>
        /// The expiry as unix seconds (UTC, end of the chosen day), 0 when the group does not
        /// expire.
        /// </summary>
        public uint ExpirationTime
        {
            get
            {
                if (!fDatePicker.Checked)
                    return 0;
                // The date plus one day minus one second gives 23:59:59 of the chosen day. It is
                // read as UTC whatever the local time zone is, so the stored value is the end of
                // that day in UTC.
                var endOfDay = DateTime.SpecifyKind(fDatePicker.Value.Date.AddDays(1).AddSeconds(-1), DateTimeKind.Utc);
                return (uint)new DateTimeOffset(endOfDay).ToUnixTimeSeconds();
            }
        }

        public bool StartExpiration { get { return fRunningCheckBox.Checked; } }

        public ExpirationDialog(string groupName, int expirationTime, int periodRunning)
        {
            Text = "~ExpirationDate";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The Unix time is turned into its UTC date, the same way ExpirationTime writes it
            // back. A time of 0 or below shows today with the box unchecked.
            fDatePicker.Value = expirationTime > 0 ? DateTimeOffset.FromUnixTimeSeconds(expirationTime).UtcDateTime.Date : DateTime.Today;
            fDatePicker.Checked = expirationTime > 0;
            fRunningCheckBox.Checked = periodRunning != 0;

            var okButton = new Button { Text = "~ButtonOK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "~ButtonCancel", DialogResult = DialogResult.Cancel };
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
            var groupLabel = new Label { AutoSize = true };
            panel.Controls.Add(groupLabel);
            panel.Controls.Add(fDatePicker);
            panel.Controls.Add(fRunningCheckBox);
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            panel.Controls.Add(buttons);
            Controls.Add(panel);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            HelpButton = true;
            HelpRequested += (s, e) => ASHtmlHelp.OpenHelp(this, HelpKey, true);
            // Cancelling the click skips the default help cursor mode, so the button opens help
            // directly, just like F1.
            HelpButtonClicked += (s, e) => { e.Cancel = true; ASHtmlHelp.OpenHelp(this, HelpKey, true); };
            ASLang.Translate(this);
            // The name is set after ASLang.Translate, so it is shown exactly as given and not
            // passed through translation.
            groupLabel.Text = groupName;
        }
    }
}
