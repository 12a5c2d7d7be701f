using System;

namespace AdminTool {
    partial class GroupScheduleDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupScheduleDialog));
            this.labelTimeSlots = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonAddTimeSlot = new System.Windows.Forms.Button();
            this.buttonEditTimeSlot = new System.Windows.Forms.Button();
            this.buttonDeleteTimeSlot = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCopyFromOtherGroup = new System.Windows.Forms.Button();
            this.comboBoxTimeZoneSelection = new System.Windows.Forms.ComboBox();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.labelTimeZone = new System.Windows.Forms.Label();
            this.buttonMoveTimeSlotDown = new System.Windows.Forms.Button();
            this.buttonMoveTimeSlotUp = new System.Windows.Forms.Button();
            this.scheduleListView = new AdminTool.ScheduleListView();
            this.SuspendLayout();
            // 
            // labelTimeSlots
            // 
            this.labelTimeSlots.AutoSize = true;
            this.labelTimeSlots.Location = new System.Drawing.Point(12, 74);
            this.labelTimeSlots.Name = "labelTimeSlots";
            this.labelTimeSlots.Size = new System.Drawing.Size(60, 13);
            this.labelTimeSlots.TabIndex = 0;
            this.labelTimeSlots.Text = "~TimeSlots";
            // 
            // messageLabel
            // 
            this.messageLabel.BackColor = System.Drawing.SystemColors.Window;
            this.messageLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.messageLabel.Location = new System.Drawing.Point(0, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Padding = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.messageLabel.Size = new System.Drawing.Size(494, 56);
            this.messageLabel.TabIndex = 17;
            this.messageLabel.Text = "~DefineValidTimeSlotsForGroup";
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonAddTimeSlot
            // 
            this.buttonAddTimeSlot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddTimeSlot.Location = new System.Drawing.Point(12, 281);
            this.buttonAddTimeSlot.Name = "buttonAddTimeSlot";
            this.buttonAddTimeSlot.Size = new System.Drawing.Size(115, 23);
            this.buttonAddTimeSlot.TabIndex = 19;
            this.buttonAddTimeSlot.Text = "~ButtonAdd";
            this.buttonAddTimeSlot.UseVisualStyleBackColor = true;
            this.buttonAddTimeSlot.Click += new System.EventHandler(this.buttonAddTimeSlot_Click);
            // 
            // buttonEditTimeSlot
            // 
            this.buttonEditTimeSlot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonEditTimeSlot.Enabled = false;
            this.buttonEditTimeSlot.Location = new System.Drawing.Point(133, 281);
            this.buttonEditTimeSlot.Name = "buttonEditTimeSlot";
            this.buttonEditTimeSlot.Size = new System.Drawing.Size(115, 23);
            this.buttonEditTimeSlot.TabIndex = 20;
            this.buttonEditTimeSlot.Text = "~ButtonEdit";
            this.buttonEditTimeSlot.UseVisualStyleBackColor = true;
            this.buttonEditTimeSlot.Click += new System.EventHandler(this.buttonEditTimeSlot_Click);
            // 
            // buttonDeleteTimeSlot
            // 
            this.buttonDeleteTimeSlot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDeleteTimeSlot.Enabled = false;
            this.buttonDeleteTimeSlot.Location = new System.Drawing.Point(254, 281);
            this.buttonDeleteTimeSlot.Name = "buttonDeleteTimeSlot";
            this.buttonDeleteTimeSlot.Size = new System.Drawing.Size(115, 23);
            this.buttonDeleteTimeSlot.TabIndex = 21;
            this.buttonDeleteTimeSlot.Text = "~ButtonDelete";
            this.buttonDeleteTimeSlot.UseVisualStyleBackColor = true;
            this.buttonDeleteTimeSlot.Click += new System.EventHandler(this.buttonDeleteTimeSlot_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(406, 393);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 23;
            this.buttonCancel.Text = "~ButtonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(325, 393);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 22;
            this.buttonOK.Text = "~ButtonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCopyFromOtherGroup
            // 
            this.buttonCopyFromOtherGroup.Enabled = false;
            this.buttonCopyFromOtherGroup.Location = new System.Drawing.Point(228, 64);
            this.buttonCopyFromOtherGroup.Name = "buttonCopyFromOtherGroup";
            this.buttonCopyFromOtherGroup.Size = new System.Drawing.Size(255, 23);
            this.buttonCopyFromOtherGroup.TabIndex = 24;
            this.buttonCopyFromOtherGroup.Text = "~ButtonTakeOverFromAnotherGroup";
            this.buttonCopyFromOtherGroup.UseVisualStyleBackColor = true;
            this.buttonCopyFromOtherGroup.Click += new System.EventHandler(this.buttonCopyFromOtherGroup_Click);
            // 
            // comboBoxTimeZoneSelection
            // 
            this.comboBoxTimeZoneSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBoxTimeZoneSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTimeZoneSelection.FormattingEnabled = true;
            this.comboBoxTimeZoneSelection.Location = new System.Drawing.Point(15, 348);
            this.comboBoxTimeZoneSelection.Name = "comboBoxTimeZoneSelection";
            this.comboBoxTimeZoneSelection.Size = new System.Drawing.Size(468, 21);
            this.comboBoxTimeZoneSelection.TabIndex = 2;
            this.comboBoxTimeZoneSelection.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeZoneSelection_SelectedIndexChanged);
            // 
            // labelTimeZone
            // 
            this.labelTimeZone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTimeZone.AutoSize = true;
            this.labelTimeZone.Location = new System.Drawing.Point(12, 332);
            this.labelTimeZone.Name = "labelTimeZone";
            this.labelTimeZone.Size = new System.Drawing.Size(159, 13);
            this.labelTimeZone.TabIndex = 29;
            this.labelTimeZone.Text = "~AllTimesReferToTheTimeZone";
            // 
            // buttonMoveTimeSlotDown
            // 
            this.buttonMoveTimeSlotDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonMoveTimeSlotDown.Enabled = false;
            this.buttonMoveTimeSlotDown.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonMoveTimeSlotDown.Location = new System.Drawing.Point(442, 281);
            this.buttonMoveTimeSlotDown.Name = "buttonMoveTimeSlotDown";
            this.buttonMoveTimeSlotDown.Size = new System.Drawing.Size(30, 23);
            this.buttonMoveTimeSlotDown.TabIndex = 27;
            this.buttonMoveTimeSlotDown.Text = "ê";
            this.buttonMoveTimeSlotDown.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonMoveTimeSlotDown.UseVisualStyleBackColor = true;
            this.buttonMoveTimeSlotDown.Visible = false;
            this.buttonMoveTimeSlotDown.Click += new System.EventHandler(this.buttonMoveTimeSlotDown_Click);
            // 
            // buttonMoveTimeSlotUp
            // 
            this.buttonMoveTimeSlotUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonMoveTimeSlotUp.Enabled = false;
            this.buttonMoveTimeSlotUp.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonMoveTimeSlotUp.Location = new System.Drawing.Point(406, 281);
            this.buttonMoveTimeSlotUp.Name = "buttonMoveTimeSlotUp";
            this.buttonMoveTimeSlotUp.Size = new System.Drawing.Size(30, 23);
            this.buttonMoveTimeSlotUp.TabIndex = 26;
            this.buttonMoveTimeSlotUp.Text = "é";
            this.buttonMoveTimeSlotUp.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonMoveTimeSlotUp.UseVisualStyleBackColor = true;
            this.buttonMoveTimeSlotUp.Visible = false;
            this.buttonMoveTimeSlotUp.Click += new System.EventHandler(this.buttonMoveTimeSlotUp_Click);
            // 
            // scheduleListView
            // 
            this.scheduleListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scheduleListView.FullRowSelect = true;
            this.scheduleListView.GridLines = true;
            this.scheduleListView.HideSelection = false;
            this.scheduleListView.Location = new System.Drawing.Point(12, 90);
            this.scheduleListView.Name = "scheduleListView";
            this.scheduleListView.OwnerDraw = true;
            this.scheduleListView.Schedule = null;
            this.scheduleListView.Size = new System.Drawing.Size(470, 185);
            this.scheduleListView.TabIndex = 25;
            this.scheduleListView.UseCompatibleStateImageBehavior = false;
            this.scheduleListView.View = System.Windows.Forms.View.Details;
            this.scheduleListView.SelectedIndexChanged += new System.EventHandler(this.scheduleListView_SelectedIndexChanged);
            this.scheduleListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.scheduleListView_MouseDoubleClick);
            // 
            // GroupScheduleDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(494, 428);
            this.Controls.Add(this.labelTimeZone);
            this.Controls.Add(this.comboBoxTimeZoneSelection);
            this.Controls.Add(this.buttonMoveTimeSlotDown);
            this.Controls.Add(this.buttonMoveTimeSlotUp);
            this.Controls.Add(this.scheduleListView);
            this.Controls.Add(this.buttonCopyFromOtherGroup);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonDeleteTimeSlot);
            this.Controls.Add(this.buttonEditTimeSlot);
            this.Controls.Add(this.buttonAddTimeSlot);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.labelTimeSlots);
            this.DoubleBuffered = true;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(510, 450);
            this.Name = "GroupScheduleDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "~TitleDefineScheduleForGroup";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.GroupScheduleDialog_HelpButtonClicked);
            this.Load += new System.EventHandler(this.GroupScheduleDialog_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.GroupScheduleDialog_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label labelTimeSlots;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button buttonAddTimeSlot;
        private System.Windows.Forms.Button buttonEditTimeSlot;
        private System.Windows.Forms.Button buttonDeleteTimeSlot;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCopyFromOtherGroup;
        private ScheduleListView scheduleListView;
        private System.Windows.Forms.ComboBox comboBoxTimeZoneSelection;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private System.Windows.Forms.Label labelTimeZone;
        private System.Windows.Forms.Button buttonMoveTimeSlotDown;
        private System.Windows.Forms.Button buttonMoveTimeSlotUp;
    }
}
