using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    public partial class GroupScheduleDialog : Form
    {
        public AccessSchedule Schedule { get; set; }
        public bool ShowActivityAnimation
        {
            set
            {
                // The setter is called from the background worker thread, so the label is only
                // touched through Invoke on the UI thread. Invoke blocks until the update has run.
                this.Invoke(new MethodInvoker(() => {
                    if (value)
                    {
                        // The text is cleared so that only the spinner image is visible while the
                        // request runs.
                        this.messageLabel.Text = null;
                        this.messageLabel.Image = AdminTool.Properties.Resources.progress_spin_32_tr;
                    }
                    else
                    {
                        this.messageLabel.Image = null;
                        // Restores the hint text captured in the constructor. Any error text shown
                        // earlier is replaced.
                        this.messageLabel.Text = this.messageText;
                    }
                }));
            }
        }
        public string ErrorMessage
        {
            set
            {
                // Invoke can throw when the form's handle is gone, for example after the dialog
                // has closed. Such failures are swallowed so setting the message never raises.
                try
                {
                    // Invoke runs the update on the UI thread, so the setter works the same from
                    // the worker thread and from the completion handler.
                    Invoke(new MethodInvoker(() => {
                        // Just show an error message; other messages like the hint text of the message label
                        // or the progress spinner are not relevant.
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            this.messageLabel.Text = value;
                            this.messageLabel.ForeColor = Color.Red;
                            this.messageLabel.BackColor = Color.LightYellow;
                        }
                        // Restore the message label to its design.
                        else
                        {
                            // An empty or whitespace value resets the text and both colors to the
                            // values saved in the constructor.
                            this.messageLabel.Text = messageText;
                            this.messageLabel.ForeColor = messageForeColor;
                            this.messageLabel.BackColor = messageBackColor;
                        }
                    }));
                }
                catch { }
            }
        }

        /// <summary>
        /// This is true only while InitializeView selects the schedule's time zone, so the combo
        /// box handler does not write the selection back into the schedule.
        /// </summary>
        private bool initializing;

        private string groupName;
        /// <summary>
        /// The schedule as passed in, kept unchanged so that OK can detect whether anything was
        /// edited.
        /// </summary>
        private AccessSchedule originalSchedule;

        // The text that is initially shown in the message label before the activation of the background worker.
        private string messageText;
        // The original text and background colors that the message label has in the beginning.
        private Color messageForeColor;
        private Color messageBackColor;

        // The dictionary with the schedules of other groups.
        private Dictionary<string, AccessSchedule> schedulesOfOtherGroups = new Dictionary<string, AccessSchedule>();

        /// <summary>
        /// The function that is used to send a request of setting the schedule of the group to the server.
        /// </summary>
        private Func<Form, string, AccessSchedule, (JsonReply reply, string error)> setGroupScheduleCallback;

        public GroupScheduleDialog(string groupName, AccessSchedule schedule, 
            Func<Form, string, AccessSchedule, (JsonReply reply, string error)> setGroupScheduleCallback,
            GroupDictionary groups)
        {
            // Translation has to run before the label's text and colors are saved below. Otherwise
            // the saved hint text would be the untranslated resource key.
            InitializeComponent();
            ASLang.Translate(this);

            // Remember various text properties of the dialog.
            this.messageText = this.messageLabel.Text;
            this.messageForeColor = this.messageLabel.ForeColor;
            this.messageBackColor = this.messageLabel.BackColor;

            // The suffixes are appended after translation, so the translated texts get the group
            // name and ellipsis added rather than the keys.
            ModifyDialogTexts(groupName);

            // The combo box must be filled before InitializeView runs, because InitializeView
            // selects the schedule's time zone from these items.
            PopulateTimeZoneComboBox();
            PrepareAdoptionOfScheduleFromOtherGroups(groupName, groups);

            this.groupName = groupName;

            // A missing schedule is treated as an empty one, so later code can rely on Schedule
            // being non-null.
            if (schedule == null)
            {
                schedule = new AccessSchedule();
            }

            this.originalSchedule = schedule;
            // All edits go to this copy. originalSchedule stays intact for the comparison in
            // buttonOK_Click and is not changed when the dialog is cancelled.
            this.Schedule = schedule.CreateCopy();

            InitializeView();

            this.setGroupScheduleCallback = setGroupScheduleCallback;

            this.backgroundWorker.DoWork += BackgroundWorker_DoWork;
            this.backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void ModifyDialogTexts(string groupName)
        {
            try
            {
                // Add the specified group name to the title.
                this.Text += " " + groupName;

                // Add an ellipsis to the texts of some buttons that lead to another dialog for confirmation.
                if (!buttonAddTimeSlot.Text.EndsWith("..."))
                {
                    // The check against an existing ellipsis keeps a translation that already ends
                    // in "..." from getting a second one.
                    buttonAddTimeSlot.Text += "...";
                }
                if (!buttonEditTimeSlot.Text.EndsWith("..."))
                {
                    buttonEditTimeSlot.Text += "...";
                }
            }
            catch (Exception) { }
        }

        // Initalize the combo box with the choice of the time zone.
        private void PopulateTimeZoneComboBox()
        {
            try
            {
                this.comboBoxTimeZoneSelection.Items.Clear();

                // Find the local time zone to select it.
                TimeZoneComboBoxItem localTimeZone = null;

                // Populate the combo box.
                List<TimeZoneComboBoxItem> listOfTimeZones = new List<TimeZoneComboBoxItem>();
                foreach (TimeZoneInfo timeZoneInfo in TimeZoneInfo.GetSystemTimeZones())
                {
                    // Zones without an Id are skipped because the Id is what gets stored in
                    // Schedule.TimeZone.
                    if (string.IsNullOrWhiteSpace(timeZoneInfo.Id))
                    {
                        continue;
                    }
                    var item = new TimeZoneComboBoxItem(timeZoneInfo);
                    listOfTimeZones.Add(item);

                    // Matching is done by display name, not by Id. If several zones share the
                    // local display name, the last one wins.
                    if (timeZoneInfo.DisplayName == TimeZoneInfo.Local.DisplayName)
                    {
                        localTimeZone = item;
                    }
                }
                comboBoxTimeZoneSelection.Items.AddRange(listOfTimeZones.ToArray());

                // This default applies only when the schedule has no matching zone. InitializeView
                // overrides it when the schedule's zone is found.
                if (localTimeZone != null)
                {
                    this.comboBoxTimeZoneSelection.SelectedItem = localTimeZone;
                }
            }
            catch (Exception) { }
        }

        private void PrepareAdoptionOfScheduleFromOtherGroups(string groupName, GroupDictionary groups)
        {
            if (groups == null || groups.Count == 0)
            {
                return;
            }

            // Populate the dictionary with non-empty schedules of other groups, which are candidates to adopted 
            // for the group of the current schedule.
            try
            {
                foreach (var group in groups)
                {
                    // The group being edited is excluded, and so are groups without time slots. A
                    // duplicate key would make Add throw, and the catch would then stop filling
                    // the dictionary.
                    if (!string.Equals(group.Key, groupName) && group.Value.HasTimeSlots())
                    {
                        schedulesOfOtherGroups.Add(group.Key, group.Value.TimeSlotInfo);
                    }
                }
                // Only enable the button that calls the copy dialog if not empty schedules in other groups has been found.
                if (schedulesOfOtherGroups.Count > 0)
                {
                    buttonCopyFromOtherGroup.Enabled = true;
                }
            }
            catch (Exception) { }
        }

        // Show the values of the schedule in the control elements.
        private void InitializeView()
        {
            initializing = true;
            try
            {
                // The list view is bound to the working copy, so edits to Schedule.TimeSlots
                // appear after UpdateView.
                this.scheduleListView.Schedule = this.Schedule;

                foreach (var timeZone in this.comboBoxTimeZoneSelection.Items)
                {
                    if (timeZone is TimeZoneComboBoxItem item)
                    {
                        // This comparison is case-sensitive, while the copy handler compares Ids
                        // ignoring case. If no zone matches, the earlier selection is left in
                        // place.
                        if (string.Equals(Schedule.TimeZone, item.TimeZoneInfo.Id))
                        {
                            this.comboBoxTimeZoneSelection.SelectedItem = timeZone;
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                initializing = false;
            }
        }

        // Make the OK button the default button, so that it will be focused at the beginning.
        // Otherwise it is impossible for the keyboard users to press OK at the beginning.
        private void GroupScheduleDialog_Load(object sender, EventArgs e)
        {
            buttonOK.Select();
        }

        // Make the Escape key work like clicking Cancel and the Delete key remove the selected time slots.
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only unmodified Escape and Delete are intercepted, so key combinations still reach
            // the base handling.
            if (Control.ModifierKeys == Keys.None && keyData == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                return true;
            }
            if (Control.ModifierKeys == Keys.None && keyData == Keys.Delete)
            {
                // Delete acts like the button even when the button is disabled. The handler
                // returns early when nothing is selected.
                buttonDeleteTimeSlot_Click(this, null);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        // Respond to the clicking of the help button.
        private void GroupScheduleDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling the event stops the default "What's this" help mode. Help opens directly
            // instead.
            e.Cancel = true;
            ShowHelp();
        }
        private void GroupScheduleDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }
        private void ShowHelp()
        {
            try
            {
                ASHtmlHelp.OpenHelp(this, "create-schedule", /*showErrorMessage = */ true);
            }
            catch (Exception) { }
        }

        // Check whether the schedule has been changed and pass it to the server if needed.
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An unchanged schedule closes the dialog as Cancel without contacting the server, so
            // callers only see OK after a successful save.
            if (Schedule.IsEqualTo(this.originalSchedule))
            {
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            // RunWorkerAsync throws if the worker is still busy, so OK clicked again during a
            // request is ignored.
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            backgroundWorker.RunWorkerAsync();
        }

        // Call the provided function in an own thread.
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The callback runs on the worker thread, so the UI stays responsive while the server
            // request is made.
            this.ShowActivityAnimation = true;

            (var reply, var error) = this.setGroupScheduleCallback(this, this.groupName, this.Schedule);

            // Return the pair value and the error message using the Result property.
            e.Result = new BackgroundWorkerResult
            {
                Reply = reply,
                Error = error
            };

            // The spinner is reset only when the callback returns. If it throws, e.Result stays
            // unset and the completion handler shows the exception instead.
            this.ShowActivityAnimation = false;
        }

        // What happens after the task has been completed.
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When DoWork threw, reading e.Result would raise the stored exception here on the UI
            // thread, so its message is shown as the error instead.
            var result = e.Error == null ? (BackgroundWorkerResult)e.Result
                : new BackgroundWorkerResult { Error = e.Error.Message };
            // Only a reply with status 0 counts as success. A null reply or any other status keeps
            // the dialog open and shows the error.
            if (result.Reply != null && result.Reply.Status == 0)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // The error text from the callback is appended directly to the translated prefix.
                // A null error leaves just the prefix. The spinner is still on if DoWork threw.
                this.messageLabel.Image = null;
                ErrorMessage = ASLang.Translate("~FailedToSetScheduleForGroup") + result.Error;
            }
        }

        private void scheduleListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtonStates();
        }

        #region Time slot buttons

        // Add a new time schedule.
        private void buttonAddTimeSlot_Click(object sender, EventArgs e)
        {
            try
            {
                using (var editDialog = new TimeSlotEditDialog())
                {
                    var result = editDialog.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        if (this.Schedule.TimeSlots == null)
                        {
                            this.Schedule.TimeSlots = new List<TimeSlot>();
                        }
                        // Only added to the working copy. The server is contacted only when OK is
                        // clicked.
                        this.Schedule.TimeSlots.Add(editDialog.TimeSlot);

                        UpdateListView();
                    }
                }
            }
            catch (Exception) { }
        }

        // Edit the definition of a time schedule.
        private void buttonEditTimeSlot_Click(object sender, EventArgs e)
        {
            try
            {
                var timeSlot = GetSelectedTimeSlot();
                if (timeSlot == null)
                {
                    return;
                }

                using (var editDialog = new TimeSlotEditDialog(timeSlot))
                {
                    var result = editDialog.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        // Values are copied into the existing instance, so the list's reference
                        // and its position stay the same and RestoreSelection can find it again.
                        timeSlot.CopyValuesFrom(editDialog.TimeSlot);

                        UpdateListView();
                        // Rebuilding the list clears the selection, so it is restored by
                        // reference.
                        RestoreSelection(timeSlot);
                    }
                }
            }
            catch (Exception) { }
        }

        // Remove a time slot from the schedule.
        private void buttonDeleteTimeSlot_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedItems = this.scheduleListView.SelectedItems;
                if (selectedItems == null || selectedItems.Count == 0)
                {
                    return;
                }
                // This iterates the live selection collection while removing from the schedule
                // only. The list view is rebuilt afterwards.
                foreach (ListViewItem item in selectedItems)
                {
                    if (item.Tag is TimeSlot timeSlot)
                    {
                        // A null TimeSlots list would throw here, which the catch swallows.
                        this.Schedule.TimeSlots.Remove(timeSlot);
                    }
                }
                UpdateListView();
            }
            catch (Exception) { }
        }

        // Move the selected time slot one step up in the list.
        private void buttonMoveTimeSlotUp_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedTimeSlot = GetSelectedTimeSlot();
                // A null selection, meaning zero or several items, also falls through. The loop
                // then finds no match and only the view is refreshed.
                if (IsFirstTimeSlot(selectedTimeSlot))
                {
                    return;
                }
                var listOfTimeSlots = this.Schedule.TimeSlots;
                for (int i = 0; i < listOfTimeSlots.Count; i++)
                {
                    // The slot is located by reference, so equal-valued duplicates are told apart.
                    if (object.ReferenceEquals(listOfTimeSlots[i], selectedTimeSlot))
                    {
                        if (i >= 1)
                        {
                            var tempTimeSlot = listOfTimeSlots[i - 1];
                            listOfTimeSlots[i - 1] = listOfTimeSlots[i];
                            listOfTimeSlots[i] = tempTimeSlot;
                        }
                        break;
                    }
                }
                UpdateListView();
                RestoreSelection(selectedTimeSlot);
            }
            catch (Exception) { }
        }

        // Move the selected time slot one step down in the list.
        private void buttonMoveTimeSlotDown_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedTimeSlot = GetSelectedTimeSlot();
                if (IsLastTimeSlot(selectedTimeSlot))
                {
                    return;
                }
                var listOfTimeSlots = this.Schedule.TimeSlots;
                for (int i = 0; i <listOfTimeSlots.Count; i++)
                {
                    if (object.ReferenceEquals(listOfTimeSlots[i], selectedTimeSlot))
                    {
                        if (i < listOfTimeSlots.Count - 1)
                        {
                            var tempTimeSlot = listOfTimeSlots[i + 1];
                            listOfTimeSlots[i + 1] = listOfTimeSlots[i];
                            listOfTimeSlots[i] = tempTimeSlot;
                        }
                        break;
                    }
                }
                UpdateListView();
                RestoreSelection(selectedTimeSlot);
            }
            catch (Exception) { }
        }

        #endregion

        // If a new value has been picked in the time zone drop down, update the schedule element.
        private void comboBoxTimeZoneSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting items while the constructor fills the combo box fires this event before
            // Schedule is assigned.
            if (this.Schedule == null)
            {
                return;
            }

            // Ignore the event during initialization.
            if (this.initializing)
            {
                return;
            }

            try
            {
                var item = comboBoxTimeZoneSelection.SelectedItem as TimeZoneComboBoxItem;
                if (item != null)
                {
                    // Only the Id is stored. The display name is derived from it when shown.
                    this.Schedule.TimeZone = item.TimeZoneInfo.Id;
                }
            }
            catch (Exception) { }
        }

        // Add a schedule from another group.
        private void buttonCopyFromOtherGroup_Click(object sender, EventArgs e)
        {
            try
            {
                using (var copyDialog = new CopyScheduleDialog(this.schedulesOfOtherGroups))
                {
                    var result = copyDialog.ShowDialog(this);
                    if (result != DialogResult.OK)
                    {
                        return;
                    }

                    if (copyDialog.SelectedSchedule == null)
                    {
                        return;
                    }

                    // If the current schedule is not empty, show a warning if the existing schedule
                    // should indeed be replaced.
                    if (this.Schedule.TimeSlots != null && this.Schedule.TimeSlots.Count > 0)
                    {
                        result = MessageBox.Show(this,
                            ASLang.Translate("~ThisWillOverwriteExistingSchedule"),
                            ASLang.Translate("~TitleTakeOverScheduleFromAnotherGroup"),
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Warning
                            );
                        if (result != DialogResult.OK)
                        {
                            return;
                        }
                    }
                    // If the replacement has been accepted, use a copy of the 
                    // selected schedule to replace the current schedule.
                    this.Schedule = copyDialog.SelectedSchedule.CreateCopy();
                    // The list view must be rebound because Schedule now refers to a new object.
                    this.scheduleListView.Schedule = this.Schedule;

                    // Set the time zone to the time zone of the schedule.
                    foreach (var value in comboBoxTimeZoneSelection.Items)
                    {
                        if (value is TimeZoneComboBoxItem item)
                        {
                            // The loop does not break, so with several case-insensitive matches
                            // the last one is selected. This selection also fires the change
                            // handler and rewrites TimeZone with that Id.
                            if (string.Equals(item.TimeZoneInfo.Id, this.Schedule.TimeZone, StringComparison.OrdinalIgnoreCase))
                            {
                                comboBoxTimeZoneSelection.SelectedItem = item;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        private void scheduleListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            try
            {
                foreach (ListViewItem item in scheduleListView.Items)
                {
                    // The edit only opens when the double click is on an item, not on empty space
                    // in the list.
                    if (item.Bounds.Contains(e.Location))
                    {
                        this.buttonEditTimeSlot_Click(sender, e);
                        break;
                    }
                }
            }
            catch (Exception) { }
        }

        private void UpdateListView()
        {
            this.scheduleListView.UpdateView();
            UpdateButtonStates();
        }

        private void RestoreSelection(TimeSlot selectedTimeSlot)
        {
            foreach (ListViewItem item in this.scheduleListView.Items)
            {
                // Items are matched by reference against their Tag.
                if (item.Tag == selectedTimeSlot)
                {
                    item.Selected = true;
                }
            }
        }

        // Set the enabled state according to the number of selected items.
        private void UpdateButtonStates()
        {
            // If a time slot is selected, enable editing and moving if possible.
            var selectedTimeSlot = GetSelectedTimeSlot();
            // Editing and moving need exactly one selected item. Deleting works on any non-empty
            // selection.
            if (selectedTimeSlot != null)
            {
                buttonEditTimeSlot.Enabled = true;
                buttonMoveTimeSlotUp.Enabled = !IsFirstTimeSlot(selectedTimeSlot);
                buttonMoveTimeSlotDown.Enabled = !IsLastTimeSlot(selectedTimeSlot);
            }
            else
            {
                buttonEditTimeSlot.Enabled = false;
                buttonMoveTimeSlotUp.Enabled = false;
                buttonMoveTimeSlotDown.Enabled = false;
            }
            // At least one item must be selected to do the deleting.
            var selectedItems = this.scheduleListView.SelectedItems;
            if (selectedItems != null && selectedItems.Count > 0)
            {
                buttonDeleteTimeSlot.Enabled = true;
            }
            else
            {
                buttonDeleteTimeSlot.Enabled = false;
            }
        }

        // Return the selected single time slot, if only one item is selected. 
        // Otherwise return null.
        private TimeSlot GetSelectedTimeSlot()
        {
            // More than one selected item yields null, just as no selection does.
            if (this.scheduleListView.SelectedItems != null && this.scheduleListView.SelectedItems.Count == 1)
            {
                if (this.scheduleListView.SelectedItems[0].Tag is TimeSlot timeSlot)
                {
                    return timeSlot;
                }
            }
            return null;
        }

        // Return true iff the time slot is the first time slot in the list.
        private bool IsFirstTimeSlot(TimeSlot timeSlot)
        {
            if (timeSlot == null)
            {
                return false;
            }
            if (this.Schedule?.TimeSlots == null)
            {
                return false;
            }
            if (this.Schedule.TimeSlots.Count == 0)
            {
                return false;
            }
            // The comparison is by reference, because TimeSlot does not overload ==.
            if (Schedule.TimeSlots[0] == timeSlot)
            {
                return true;
            }
            return false;
        }

        // Return true iff the time slot is the last time slot in the list.
        private bool IsLastTimeSlot(TimeSlot timeSlot)
        {
            if (timeSlot == null)
            {
                return false;
            }
            if (this.Schedule?.TimeSlots == null)
            {
                return false;
            }
            if (this.Schedule.TimeSlots.Count == 0)
            {
                return false;
            }
            if (Schedule.TimeSlots[Schedule.TimeSlots.Count - 1] == timeSlot)
            {
                return true;
            }
            return false;
        }

        // An entry of the time zone combo box that shows the display name of the time zone.
        private class TimeZoneComboBoxItem
        {
            public TimeZoneInfo TimeZoneInfo { get; }

            public TimeZoneComboBoxItem(TimeZoneInfo timeZoneInfo)
            {
                TimeZoneInfo = timeZoneInfo;
            }

            public override string ToString()
            {
                // An empty string keeps the combo box from showing a null entry.
                return TimeZoneInfo.DisplayName ?? "";
            }
        }

        // The reply and the error message passed from the background worker to its completion handler.
        private class BackgroundWorkerResult
        {
            public JsonReply Reply { get; set; }
            public string Error { get; set; }
        }
    }
}
