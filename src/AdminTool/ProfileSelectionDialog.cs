/*
 * Gathers the simulation program's standard and user profiles into a single-selection list and, on
 * OK, puts the chosen file path in FileName. The constructor fills the list and stores each path
 * in the item's Tag, which okButton_Click reads back; a double-click goes through the same
 * handler. The other-file button takes its path from an open-file dialog instead of the list.
 * Cancel closes the dialog without setting FileName, so it stays null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Lets the admin pick the profile to upload: one of the simulation program's standard and user
    /// profiles found on this computer, or any other profile file. FileName holds the chosen path
    /// after OK.
    /// </summary>
    public class ProfileSelectionDialog : Form
    {
        public string FileName { get; private set; }

        private ListView listViewProfiles;
        private ColumnHeader columnHeaderTitle;
        private ColumnHeader columnHeaderFileName;
        private Button buttonOtherFile;
        private Button okButton;
        private Button cancelButton;

        public ProfileSelectionDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that every control exists before the form is
            // passed to translation.
            ASLang.Translate(this);

            var profiles = new List<ProfileHelper.ProfileDetails>();
            // A null result from either search counts as no profiles, so AddRange never receives
            // null.
            profiles.AddRange(ProfileHelper.FindFluidSIMStandardProfiles() ?? new List<ProfileHelper.ProfileDetails>());
            profiles.AddRange(ProfileHelper.FindFluidSIMUserProfiles() ?? new List<ProfileHelper.ProfileDetails>());
            foreach (var profile in profiles)
            {
                var item = listViewProfiles.Items.Add(ASLang.Translate(profile.Title, true));
                item.SubItems.Add(profile.FileName);
                item.Tag = profile.FileName;
            }
        }

        private void listViewProfiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is enabled only while exactly one item is selected; the designer starts it
            // disabled.
            okButton.Enabled = listViewProfiles.SelectedItems.Count == 1;
        }

        private void listViewProfiles_DoubleClick(object sender, EventArgs e)
        {
            okButton_Click(sender, e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // This check is needed because a double-click reaches this handler without going
            // through the button's Enabled state.
            if (listViewProfiles.SelectedItems.Count != 1)
                return;
            FileName = listViewProfiles.SelectedItems[0].Tag as string;
            DialogResult = DialogResult.OK;
        }

        private void buttonOtherFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = ASLang.Translate("~FileTypeCustomProfiles") + "|*.fscpf|" + ASLang.Translate("~FileTypeAllFiles") + "|*.*";
                // Only existing files are returned; cancelling leaves FileName and this dialog
                // unchanged.
                openFileDialog.CheckFileExists = true;
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                FileName = openFileDialog.FileName;
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Turns off MultiSelect, makes OK the Enter-key button and lets Cancel close the dialog
        /// with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewProfiles = new System.Windows.Forms.ListView();
            this.columnHeaderTitle = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileName = new System.Windows.Forms.ColumnHeader();
            this.buttonOtherFile = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewProfiles
            // 
            this.listViewProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewProfiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTitle,
            this.columnHeaderFileName});
            this.listViewProfiles.FullRowSelect = true;
            this.listViewProfiles.HideSelection = false;
            this.listViewProfiles.Location = new System.Drawing.Point(12, 12);
            this.listViewProfiles.MultiSelect = false;
            this.listViewProfiles.Name = "listViewProfiles";
            this.listViewProfiles.Size = new System.Drawing.Size(560, 250);
            this.listViewProfiles.TabIndex = 0;
            this.listViewProfiles.UseCompatibleStateImageBehavior = false;
            this.listViewProfiles.View = System.Windows.Forms.View.Details;
            this.listViewProfiles.SelectedIndexChanged += new System.EventHandler(this.listViewProfiles_SelectedIndexChanged);
            this.listViewProfiles.DoubleClick += new System.EventHandler(this.listViewProfiles_DoubleClick);
            // 
            // columnHeaderTitle
            // 
            this.columnHeaderTitle.Text = "~ColumnHeaderProfileTitle";
            this.columnHeaderTitle.Width = 200;
            // 
            // columnHeaderFileName
            // 
            this.columnHeaderFileName.Text = "~ColumnHeaderProfileFileName";
            this.columnHeaderFileName.Width = 350;
            // 
            // buttonOtherFile
            // 
            this.buttonOtherFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOtherFile.Location = new System.Drawing.Point(12, 270);
            this.buttonOtherFile.Name = "buttonOtherFile";
            this.buttonOtherFile.Size = new System.Drawing.Size(150, 23);
            this.buttonOtherFile.TabIndex = 1;
            this.buttonOtherFile.Text = "~ButtonOtherProfileFile";
            this.buttonOtherFile.UseVisualStyleBackColor = true;
            this.buttonOtherFile.Click += new System.EventHandler(this.buttonOtherFile_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(416, 270);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "~ButtonOK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(497, 270);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "~ButtonCancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ProfileSelectionDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(584, 305);
            this.Controls.Add(this.listViewProfiles);
            this.Controls.Add(this.buttonOtherFile);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 200);
            this.Name = "ProfileSelectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~TitleSelectProfile";
            this.ResumeLayout(false);
        }
    }
}
