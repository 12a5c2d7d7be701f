/*
 * Builds a dialog in code with up to two labelled text boxes in a two-column table, with OK and
 * Cancel spanning the row below them. A row is added only when its label is not null, so a caller
 * gets a one-field dialog by passing null for the other label. FirstValue is trimmed, SecondValue
 * is returned as typed, and the second box can mask its input. F1 and the help button open the
 * HelpKey topic.
 */
using System;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Plain dialog asking for one or two values, e.g. licence ID and password for the login, or a
    /// group's name and first password. A field whose label is null is not shown.
    /// </summary>
    internal sealed class InputDialog : Form
    {
        private readonly TextBox fFirstBox = new TextBox { Width = 260 };
        private readonly TextBox fSecondBox = new TextBox { Width = 260 };

        /// <summary>
        /// The help topic (EvviVan key) of the job the dialog serves.
        /// </summary>
        public string HelpKey { get; set; }

        /// <summary>
        /// Only the first value is trimmed; the second keeps leading and trailing spaces, which
        /// matters when it holds a password.
        /// </summary>
        public string FirstValue { get { return fFirstBox.Text.Trim(); } }
        public string SecondValue { get { return fSecondBox.Text; } }

        public InputDialog(string title, string firstLabel, string firstValue,
            string secondLabel, string secondValue, bool maskSecond)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
            fAddRow(table, firstLabel, fFirstBox, firstValue);
            fAddRow(table, secondLabel, fSecondBox, secondValue);
            if (maskSecond)
                fSecondBox.UseSystemPasswordChar = true;

            var okButton = new Button { Text = "~ButtonOK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "~ButtonCancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            // At this point table.RowCount counts the rows fAddRow added, so the buttons land
            // directly after the last shown field.
            table.Controls.Add(buttons, 0, table.RowCount);
            table.SetColumnSpan(buttons, 2);
            Controls.Add(table);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            HelpButton = true;
            HelpRequested += (s, e) => ASHtmlHelp.OpenHelp(this, HelpKey, true);
            HelpButtonClicked += (s, e) => { e.Cancel = true; ASHtmlHelp.OpenHelp(this, HelpKey, true); };
            ASLang.Translate(this);
        }

        private static void fAddRow(TableLayoutPanel table, string label, TextBox box, string value)
        {
            // A skipped row leaves its box off the form with empty Text, so the matching Value
            // property returns an empty string.
            if (label == null)
                return;
            box.Text = value ?? "";
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
            table.Controls.Add(box, 1, table.RowCount);
            table.RowCount++;
        }
    }
}
