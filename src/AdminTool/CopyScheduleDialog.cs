/*
 * Shows the names of the other groups, sorted ignoring case in the current culture. On OK or a
 * double-click it puts the schedule stored under the chosen name into SelectedSchedule. A null
 * dictionary leaves the list empty, so OK never becomes enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Lists the groups whose schedules can be taken over. SelectedSchedule is the schedule of the
    /// group chosen with OK.
    /// </summary>
    public class CopyScheduleDialog : Form
    {
        public AccessSchedule SelectedSchedule { get; private set; }

        private readonly Dictionary<string, AccessSchedule> _schedulesOfOtherGroups;

        private ListBox listBoxGroups;
        private Button okButton;
        private Button cancelButton;

        public CopyScheduleDialog(Dictionary<string, AccessSchedule> schedulesOfOtherGroups)
        {
            InitializeComponent();
            ASLang.Translate(this);
            _schedulesOfOtherGroups = schedulesOfOtherGroups;
            if (_schedulesOfOtherGroups != null)
            {
                var groupNames = new List<string>(_schedulesOfOtherGroups.Keys);
                groupNames.Sort(StringComparer.CurrentCultureIgnoreCase);
                listBoxGroups.Items.AddRange(groupNames.ToArray());
            }
        }

        private void listBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            okButton.Enabled = listBoxGroups.SelectedItem != null;
        }

        private void listBoxGroups_DoubleClick(object sender, EventArgs e)
        {
            okButton_Click(sender, e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // This guards the double-click path: a double-click with nothing selected must not
            // close the dialog or look up the dictionary.
            if (listBoxGroups.SelectedItem == null)
                return;
            // The list holds exactly the dictionary's keys, so the lookup finds its entry as long
            // as the caller leaves the dictionary unchanged.
            SelectedSchedule = _schedulesOfOtherGroups[(string)listBoxGroups.SelectedItem];
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.listBoxGroups = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxGroups
            // 
            this.listBoxGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxGroups.IntegralHeight = false;
            this.listBoxGroups.Location = new System.Drawing.Point(12, 12);
            this.listBoxGroups.Name = "listBoxGroups";
            this.listBoxGroups.Size = new System.Drawing.Size(268, 180);
            this.listBoxGroups.TabIndex = 0;
            this.listBoxGroups.SelectedIndexChanged += new System.EventHandler(this.listBoxGroups_SelectedIndexChanged);
            this.listBoxGroups.DoubleClick += new System.EventHandler(this.listBoxGroups_DoubleClick);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(124, 200);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "~ButtonOK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(205, 200);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // CopyScheduleDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(292, 235);
            this.Controls.Add(this.listBoxGroups);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(250, 200);
            this.Name = "CopyScheduleDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~TitleTakeOverScheduleFromAnotherGroup";
            this.ResumeLayout(false);
        }
    }
}
