/*
 * A modal form for creating or editing one TimeSlot, using start and end time pickers and seven
 * weekday check boxes. The constructor either builds a default slot or copies the given one, then
 * fills the controls while the initializing flag keeps their change handlers silent. After that,
 * each handler writes its control back into TimeSlot and calls ValidateInput, which enables OK
 * only while at least one weekday is set. The caller reads the edited slot from TimeSlot. The OK
 * and Cancel buttons close the form with DialogResult.OK and DialogResult.Cancel.
 */
using RLACommon;
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace AdminTool
{
  public class TimeSlotEditDialog : Form
  {
    #region Public properties

    public TimeSlot TimeSlot { get; set; }

    #endregion Public properties

    #region Private methods

    #region Construction

    public TimeSlotEditDialog(TimeSlot timeSlotToEdit)
    {
      InitializeComponent();

      if (timeSlotToEdit == null)
      {
        Text = "~TitleAddTimeSlot";
        // The default slot starts at 28800 s (08:00) and lasts 36000 s, so it ends at 18:00, on
        // Monday to Friday.
        TimeSlot = new TimeSlot
        {
          StartTime = 8 * 60 * 60,
          Duration = 10 * 60 * 60,
          Weekdays = TimeSlot.Weekday.Monday | TimeSlot.Weekday.Tuesday
            | TimeSlot.Weekday.Wednesday | TimeSlot.Weekday.Thursday
            | TimeSlot.Weekday.Friday
        };
      }
      else
      {
        Text = "~TitleEditTimeSlot";
        // Working on a copy keeps the passed slot unchanged when the dialog is cancelled.
        TimeSlot = timeSlotToEdit.CreateCopy();
      }

      // The title is set before this call, in the same tilde-prefixed form as the designer texts.
      ASLang.Translate(this);

      // Order weekday assignments properly
      InitializeInputFields();
    }

    public TimeSlotEditDialog() : this(null)
    { }
    #endregion Construction

    /// <summary>
    /// Loads the pickers and check boxes from TimeSlot, then moves the check boxes so the column
    /// starts with the culture's first day of the week. Only Location changes, so each box keeps
    /// its own handler and weekday flag.
    /// </summary>
    private void InitializeInputFields()
    {
      if (TimeSlot == null) { return; }

      // Setting Value and Checked raises ValueChanged and CheckedChanged. This flag makes those
      // handlers return, so loading neither recomputes the slot nor touches the OK button.
      initializing = true;

      dateTimePickerStart.Value = TimeSlot.GetStartDateTime();
      dateTimePickerEnd.Value = TimeSlot.GetEndDateTime();

      checkBoxMonday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Monday);
      checkBoxTuesday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Tuesday);
      checkBoxWednesday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Wednesday);
      checkBoxThursday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Thursday);
      checkBoxFriday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Friday);
      checkBoxSaturday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Saturday);
      checkBoxSunday.Checked = TimeSlot.Weekdays.HasFlag(TimeSlot.Weekday.Sunday);

      DateTimeFormatInfo dfi = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
      if (dfi.FirstDayOfWeek == DayOfWeek.Sunday)
      {
        // Rotate to the correct position
        Point sundayLocation = checkBoxSunday.Location;
        // Sunday takes the top position and every other box moves one place down; Saturday takes
        // Sunday's old bottom place, saved beforehand.
        checkBoxSunday.Location = checkBoxMonday.Location;
        checkBoxMonday.Location = checkBoxTuesday.Location;
        checkBoxTuesday.Location = checkBoxWednesday.Location;
        checkBoxWednesday.Location = checkBoxThursday.Location;
        checkBoxThursday.Location = checkBoxFriday.Location;
        checkBoxFriday.Location = checkBoxSaturday.Location;
        checkBoxSaturday.Location = sundayLocation;
      }
      else if (dfi.FirstDayOfWeek == DayOfWeek.Saturday)
      {
        // Rotate to the correct position
        Point sundayLocation = checkBoxSunday.Location;
        // Saturday first gives Sat, Sun, Mon, Tue, Wed, Thu, Fri from the top. Thursday and Friday
        // take the two bottom positions, saved here before they are overwritten.
        Point saturdayLocation = checkBoxSaturday.Location;

        checkBoxSaturday.Location = checkBoxMonday.Location;
        checkBoxSunday.Location = checkBoxTuesday.Location;
        checkBoxMonday.Location = checkBoxWednesday.Location;
        checkBoxTuesday.Location = checkBoxThursday.Location;
        checkBoxWednesday.Location = checkBoxFriday.Location;
        checkBoxThursday.Location = saturdayLocation;
        checkBoxFriday.Location = sundayLocation;
      }

      initializing = false;
    }

    private void dateTimePickerStart_ValueChanged(object sender, EventArgs e)
    {
      // The constructor always assigns TimeSlot, so the null check below matters only if a caller
      // sets it to null later.
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      // Either picker recomputes both start and duration, since the duration depends on both times
      // together.
      CalculateStartTimeAndDuration();
      
      ValidateInput();
    }

    private void dateTimePickerEnd_ValueChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      CalculateStartTimeAndDuration();
          
      ValidateInput();
    }

    private void CalculateStartTimeAndDuration()
    {
      // Only the time of day counts; the date part of the picker is ignored.
      TimeSlot.StartTime = (int)dateTimePickerStart.Value.TimeOfDay.TotalSeconds;

      // An end of 00:00 means the end of the day. A start of 22:00 (79200 s) gives 86400 - 79200 =
      // 7200 s, and a start of 00:00 gives a full 86400 s.
      if (UserHasSelectedMidnightAsEndTime())
      {
        TimeSlot.Duration = 24 * 60 * 60 - (int)dateTimePickerStart.Value.TimeOfDay.TotalSeconds;
      }
      else
      {
        // With a start of 08:00 and an end of 18:00 this gives 36000 s. The pickers only show the
        // time, so only their times count, and an earlier end is on the next day.
        TimeSlot.Duration = TimeSlot.Create(dateTimePickerStart.Value.TimeOfDay,
          dateTimePickerEnd.Value.TimeOfDay, TimeSlot.Weekdays).Duration;
      }
    }

    private bool UserHasSelectedMidnightAsEndTime()
    {
      // True only for exactly 00:00:00; an end of 00:00:01 takes the other branch.
      return dateTimePickerEnd.Value.TimeOfDay.TotalSeconds == 0;
    }

    private void checkBoxMonday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      // Sets or clears only this day's bit and leaves the other days as they are. The other six
      // day handlers follow the same pattern.
      if (checkBoxMonday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Monday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Monday;
      }

      ValidateInput();
    }

    private void checkBoxTuesday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxTuesday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Tuesday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Tuesday;
      }

      ValidateInput();
    }

    private void checkBoxWednesday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxWednesday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Wednesday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Wednesday;
      }

      ValidateInput();
    }

    private void checkBoxThursday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxThursday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Thursday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Thursday;
      }

      ValidateInput();
    }

    private void checkBoxFriday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxFriday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Friday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Friday;
      }

      ValidateInput();
    }

    private void checkBoxSaturday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxSaturday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Saturday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Saturday;
      }

      ValidateInput();
    }

    private void checkBoxSunday_CheckedChanged(object sender, EventArgs e)
    {
      if (initializing) { return; }

      if (TimeSlot == null)
        TimeSlot = new TimeSlot();

      if (checkBoxSunday.Checked)
      {
        TimeSlot.Weekdays |= TimeSlot.Weekday.Sunday;
      }
      else
      {
        TimeSlot.Weekdays &= ~TimeSlot.Weekday.Sunday;
      }

      ValidateInput();
    }

    /// <summary>
    /// Only the weekday set is checked here; no start or end time is rejected.
    /// </summary>
    private void ValidateInput()
    {
      bool validInput = true;
      
      // Time slot must be valid on at least one day
      if (TimeSlot.Weekdays == 0)
      {
        validInput = false;
      }
      if (!validInput)
      {
        buttonOK.Enabled = false;
        return;
      }
      buttonOK.Enabled = true;
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the components container when there is one, then lets the base class dispose the
      // form and its controls.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Visual Studio generated code

    private void InitializeComponent()
    {
      this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
      this.dateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
      this.labelStart = new System.Windows.Forms.Label();
      this.labelEnd = new System.Windows.Forms.Label();
      this.groupBoxWeekdays = new System.Windows.Forms.GroupBox();
      this.checkBoxSunday = new System.Windows.Forms.CheckBox();
      this.checkBoxSaturday = new System.Windows.Forms.CheckBox();
      this.checkBoxFriday = new System.Windows.Forms.CheckBox();
      this.checkBoxThursday = new System.Windows.Forms.CheckBox();
      this.checkBoxWednesday = new System.Windows.Forms.CheckBox();
      this.checkBoxTuesday = new System.Windows.Forms.CheckBox();
      this.checkBoxMonday = new System.Windows.Forms.CheckBox();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.groupBoxWeekdays.SuspendLayout();
      this.SuspendLayout();
      // 
      // dateTimePickerStart
      // 
      this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dateTimePickerStart.Location = new System.Drawing.Point(162, 12);
      this.dateTimePickerStart.Name = "dateTimePickerStart";
      this.dateTimePickerStart.ShowUpDown = true;
      this.dateTimePickerStart.Size = new System.Drawing.Size(91, 20);
      this.dateTimePickerStart.TabIndex = 0;
      this.dateTimePickerStart.ValueChanged += new System.EventHandler(this.dateTimePickerStart_ValueChanged);
      // 
      // dateTimePickerEnd
      // 
      this.dateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dateTimePickerEnd.Location = new System.Drawing.Point(162, 38);
      this.dateTimePickerEnd.Name = "dateTimePickerEnd";
      this.dateTimePickerEnd.ShowUpDown = true;
      this.dateTimePickerEnd.Size = new System.Drawing.Size(91, 20);
      this.dateTimePickerEnd.TabIndex = 1;
      this.dateTimePickerEnd.ValueChanged += new System.EventHandler(this.dateTimePickerEnd_ValueChanged);
      // 
      // labelStart
      // 
      this.labelStart.AutoSize = true;
      this.labelStart.Location = new System.Drawing.Point(12, 16);
      this.labelStart.Name = "labelStart";
      this.labelStart.Size = new System.Drawing.Size(59, 13);
      this.labelStart.TabIndex = 2;
      this.labelStart.Text = "~StartTime";
      // 
      // labelEnd
      // 
      this.labelEnd.AutoSize = true;
      this.labelEnd.Location = new System.Drawing.Point(12, 42);
      this.labelEnd.Name = "labelEnd";
      this.labelEnd.Size = new System.Drawing.Size(56, 13);
      this.labelEnd.TabIndex = 2;
      this.labelEnd.Text = "~EndTime";
      // 
      // groupBoxWeekdays
      // 
      this.groupBoxWeekdays.Controls.Add(this.checkBoxSunday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxSaturday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxFriday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxThursday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxWednesday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxTuesday);
      this.groupBoxWeekdays.Controls.Add(this.checkBoxMonday);
      this.groupBoxWeekdays.Location = new System.Drawing.Point(15, 74);
      this.groupBoxWeekdays.Name = "groupBoxWeekdays";
      this.groupBoxWeekdays.Size = new System.Drawing.Size(252, 189);
      this.groupBoxWeekdays.TabIndex = 3;
      this.groupBoxWeekdays.TabStop = false;
      this.groupBoxWeekdays.Text = "~Weekdays";
      // 
      // checkBoxSunday
      // 
      this.checkBoxSunday.AutoSize = true;
      this.checkBoxSunday.Location = new System.Drawing.Point(21, 162);
      this.checkBoxSunday.Name = "checkBoxSunday";
      this.checkBoxSunday.Size = new System.Drawing.Size(69, 17);
      this.checkBoxSunday.TabIndex = 6;
      this.checkBoxSunday.Text = "~Sunday";
      this.checkBoxSunday.UseVisualStyleBackColor = true;
      this.checkBoxSunday.CheckedChanged += new System.EventHandler(this.checkBoxSunday_CheckedChanged);
      // 
      // checkBoxSaturday
      // 
      this.checkBoxSaturday.AutoSize = true;
      this.checkBoxSaturday.Location = new System.Drawing.Point(21, 139);
      this.checkBoxSaturday.Name = "checkBoxSaturday";
      this.checkBoxSaturday.Size = new System.Drawing.Size(75, 17);
      this.checkBoxSaturday.TabIndex = 5;
      this.checkBoxSaturday.Text = "~Saturday";
      this.checkBoxSaturday.UseVisualStyleBackColor = true;
      this.checkBoxSaturday.CheckedChanged += new System.EventHandler(this.checkBoxSaturday_CheckedChanged);
      // 
      // checkBoxFriday
      // 
      this.checkBoxFriday.AutoSize = true;
      this.checkBoxFriday.Location = new System.Drawing.Point(21, 116);
      this.checkBoxFriday.Name = "checkBoxFriday";
      this.checkBoxFriday.Size = new System.Drawing.Size(61, 17);
      this.checkBoxFriday.TabIndex = 4;
      this.checkBoxFriday.Text = "~Friday";
      this.checkBoxFriday.UseVisualStyleBackColor = true;
      this.checkBoxFriday.CheckedChanged += new System.EventHandler(this.checkBoxFriday_CheckedChanged);
      // 
      // checkBoxThursday
      // 
      this.checkBoxThursday.AutoSize = true;
      this.checkBoxThursday.Location = new System.Drawing.Point(21, 93);
      this.checkBoxThursday.Name = "checkBoxThursday";
      this.checkBoxThursday.Size = new System.Drawing.Size(77, 17);
      this.checkBoxThursday.TabIndex = 3;
      this.checkBoxThursday.Text = "~Thursday";
      this.checkBoxThursday.UseVisualStyleBackColor = true;
      this.checkBoxThursday.CheckedChanged += new System.EventHandler(this.checkBoxThursday_CheckedChanged);
      // 
      // checkBoxWednesday
      // 
      this.checkBoxWednesday.AutoSize = true;
      this.checkBoxWednesday.Location = new System.Drawing.Point(21, 70);
      this.checkBoxWednesday.Name = "checkBoxWednesday";
      this.checkBoxWednesday.Size = new System.Drawing.Size(90, 17);
      this.checkBoxWednesday.TabIndex = 2;
      this.checkBoxWednesday.Text = "~Wednesday";
      this.checkBoxWednesday.UseVisualStyleBackColor = true;
      this.checkBoxWednesday.CheckedChanged += new System.EventHandler(this.checkBoxWednesday_CheckedChanged);
      // 
      // checkBoxTuesday
      // 
      this.checkBoxTuesday.AutoSize = true;
      this.checkBoxTuesday.Location = new System.Drawing.Point(21, 47);
      this.checkBoxTuesday.Name = "checkBoxTuesday";
      this.checkBoxTuesday.Size = new System.Drawing.Size(74, 17);
      this.checkBoxTuesday.TabIndex = 1;
      this.checkBoxTuesday.Text = "~Tuesday";
      this.checkBoxTuesday.UseVisualStyleBackColor = true;
      this.checkBoxTuesday.CheckedChanged += new System.EventHandler(this.checkBoxTuesday_CheckedChanged);
      // 
      // checkBoxMonday
      // 
      this.checkBoxMonday.AutoSize = true;
      this.checkBoxMonday.Location = new System.Drawing.Point(21, 24);
      this.checkBoxMonday.Name = "checkBoxMonday";
      this.checkBoxMonday.Size = new System.Drawing.Size(71, 17);
      this.checkBoxMonday.TabIndex = 0;
      this.checkBoxMonday.Text = "~Monday";
      this.checkBoxMonday.UseVisualStyleBackColor = true;
      this.checkBoxMonday.CheckedChanged += new System.EventHandler(this.checkBoxMonday_CheckedChanged);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(193, 269);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 3;
      this.buttonCancel.Text = "~ButtonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(112, 269);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Text = "~ButtonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // TimeSlotEditDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(279, 304);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBoxWeekdays);
      this.Controls.Add(this.labelEnd);
      this.Controls.Add(this.labelStart);
      this.Controls.Add(this.dateTimePickerEnd);
      this.Controls.Add(this.dateTimePickerStart);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "TimeSlotEditDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "TimeSlotEditDialog";
      this.groupBoxWeekdays.ResumeLayout(false);
      this.groupBoxWeekdays.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion Visual Studio generated code

    #endregion Private methods

    #region Private variables

    /// <summary>
    /// True only while InitializeInputFields copies TimeSlot into the controls; every change
    /// handler returns early while it is set.
    /// </summary>
    private bool initializing;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DateTimePicker dateTimePickerStart;
    private System.Windows.Forms.DateTimePicker dateTimePickerEnd;
    private System.Windows.Forms.Label labelStart;
    private System.Windows.Forms.Label labelEnd;
    private System.Windows.Forms.GroupBox groupBoxWeekdays;
    private System.Windows.Forms.CheckBox checkBoxMonday;
    private System.Windows.Forms.CheckBox checkBoxSunday;
    private System.Windows.Forms.CheckBox checkBoxSaturday;
    private System.Windows.Forms.CheckBox checkBoxFriday;
    private System.Windows.Forms.CheckBox checkBoxThursday;
    private System.Windows.Forms.CheckBox checkBoxWednesday;
    private System.Windows.Forms.CheckBox checkBoxTuesday;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    #endregion Private variables
  }
}
