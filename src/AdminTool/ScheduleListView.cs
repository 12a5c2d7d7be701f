/*
 * A WinForms list view that shows an AccessSchedule's time slots as rows: start time, end time,
 * and one column per weekday. Assigning Schedule rebuilds the rows through UpdateView, which
 * writes "X" into each weekday cell whose flag is set. Owner drawing then paints those cells as a
 * centred check image. The constructor reorders the weekday columns to start on the current
 * culture's first day of the week.
 */
using AdminTool.Properties;
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace AdminTool
{
  public class ScheduleListView : ListView
  {
    #region Construction

    public ScheduleListView() : base()
    {
      InitializeComponent();

      DateTimeFormatInfo dfi = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
      // Setting DisplayIndex moves a column and shifts the others along. With Sunday first, Sunday
      // takes Monday's index 2, giving Start, End, Sun, Mon…Sat. With Saturday first, Sunday first
      // moves to 2, then Saturday moves to that same index and pushes Sunday to 3, giving Start,
      // End, Sat, Sun, Mon…Fri.
      if (dfi.FirstDayOfWeek == DayOfWeek.Sunday)
      {
        // Rotate to the correct position
        columnHeaderSunday.DisplayIndex = columnHeaderMonday.DisplayIndex;
      }
      else if (dfi.FirstDayOfWeek == DayOfWeek.Saturday)
      {
        // Rotate to the correct position
        columnHeaderSunday.DisplayIndex = columnHeaderMonday.DisplayIndex;
        columnHeaderSaturday.DisplayIndex = columnHeaderSunday.DisplayIndex;
      }
    }
    #endregion Construction

    #region Public properties

    public AccessSchedule Schedule
    {
      get { return schedule; }
      set
      {
        schedule = value;
        // Every assignment clears and refills the rows, even when the same or a null schedule is
        // assigned.
        UpdateView();
      }
    }
    #endregion Public properties

    #region Public methods

    public void UpdateView()
    {
      BeginUpdate();

      Items.Clear();

      // Items are cleared before the guard, so a null or empty schedule leaves an empty list. The
      // finally block pairs EndUpdate with BeginUpdate both on that early return and on a
      // swallowed exception.
      try
      {
        if ((Schedule == null) || (Schedule.TimeSlots == null) || (Schedule.TimeSlots.Count == 0))
        {
          return;
        }

        foreach (var t in Schedule.TimeSlots)
        {
          var item = new ListViewItem(t.GetStartDateTime().ToLongTimeString()) { Tag = t };
          item.SubItems.Add(t.GetEndDateTime().ToLongTimeString());
          // Subitems follow the creation order of the columns (Start, End, Monday…Sunday).
          // Changing display positions does not change these indexes.
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Monday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Tuesday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Wednesday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Thursday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Friday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Saturday) ? "X" : "");
          item.SubItems.Add(t.Weekdays.HasFlag(TimeSlot.Weekday.Sunday) ? "X" : "");

          Items.Add(item);
        }
      }
      catch (Exception)
      { }
      finally
      {
        EndUpdate();
      }
    }

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
      // OwnerDraw is on, so headers would stay blank without default drawing.
      e.DrawDefault = true;
      base.OnDrawColumnHeader(e);
    }

    protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
    {
      // Any other text, including the start and end times and empty weekday cells, falls through
      // to default drawing.
      if (e.SubItem.Text == "X")
      {
        // Clear background
        if (e.Item.Selected && e.ItemState.HasFlag(ListViewItemStates.Selected) && e.ItemState.HasFlag(ListViewItemStates.Focused))
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
        }
        else
        {
          e.DrawBackground();
        }

        // Make sure the rectangle has a 1:1 ratio
        Rectangle r = e.Bounds;
        // Example: a 40×17 cell gives diff 23, so the image box becomes 17×17 and moves 11 pixels
        // right.
        if (r.Width > r.Height)
        {
          var diff = r.Width - r.Height;
          r.Width = r.Height;
          r.X += diff / 2;
        }
        else if (r.Width < r.Height)
        {
          var diff = r.Height - r.Width;
          r.Height = r.Width;
          r.Y += diff / 2;
        }

        // The white image goes on the highlight fill drawn above; the normal image goes on the
        // default background.
        if (e.Item.Selected && e.ItemState.HasFlag(ListViewItemStates.Selected) && e.ItemState.HasFlag(ListViewItemStates.Focused))
        {
          e.Graphics.DrawImage(Resources.check_16_white, r);
        }
        else
        {
          e.Graphics.DrawImage(Resources.check_16, r);
        }
      }
      else
      {
        e.DrawDefault = true;
        base.OnDrawSubItem(e);
      }
    }

    #region Visual Studio generated code
    private void InitializeComponent()
    {
      this.columnHeaderStart = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderEnd = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderMonday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderTuesday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderWednesday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderThursday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderFriday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderSaturday = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderSunday = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // columnHeaderStart
      // 
      this.columnHeaderStart.Text = "~LabelIntervalStart";
      this.columnHeaderStart.Width = 80;
      // 
      // columnHeaderEnd
      // 
      this.columnHeaderEnd.Text = "~LabelIntervalEnd";
      this.columnHeaderEnd.Width = 80;
      // 
      // columnHeaderMonday
      // 
      this.columnHeaderMonday.Text = "~AbbreviatedMonday";
      this.columnHeaderMonday.Width = 40;
      // 
      // columnHeaderTuesday
      // 
      this.columnHeaderTuesday.Text = "~AbbreviatedTuesday";
      this.columnHeaderTuesday.Width = 40;
      // 
      // columnHeaderWednesday
      // 
      this.columnHeaderWednesday.Text = "~AbbreviatedWednesday";
      this.columnHeaderWednesday.Width = 40;
      // 
      // columnHeaderThursday
      // 
      this.columnHeaderThursday.Text = "~AbbreviatedThursday";
      this.columnHeaderThursday.Width = 40;
      // 
      // columnHeaderFriday
      // 
      this.columnHeaderFriday.Text = "~AbbreviatedFriday";
      this.columnHeaderFriday.Width = 40;
      // 
      // columnHeaderSaturday
      // 
      this.columnHeaderSaturday.Text = "~AbbreviatedSaturday";
      this.columnHeaderSaturday.Width = 40;
      // 
      // columnHeaderSunday
      // 
      this.columnHeaderSunday.Text = "~AbbreviatedSunday";
      this.columnHeaderSunday.Width = 40;
      // 
      // ScheduleListView
      // 
      this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderStart,
            this.columnHeaderEnd,
            this.columnHeaderMonday,
            this.columnHeaderTuesday,
            this.columnHeaderWednesday,
            this.columnHeaderThursday,
            this.columnHeaderFriday,
            this.columnHeaderSaturday,
            this.columnHeaderSunday});
      this.FullRowSelect = true;
      this.GridLines = true;
      this.OwnerDraw = true;
      this.DoubleBuffered = true;
      this.View = System.Windows.Forms.View.Details;
      this.ResumeLayout(false);

    }
    #endregion Visual Studio generated code

    #endregion Public methods

    #region Private variables

    private System.Windows.Forms.ColumnHeader columnHeaderStart;
    private System.Windows.Forms.ColumnHeader columnHeaderEnd;
    private System.Windows.Forms.ColumnHeader columnHeaderMonday;
    private System.Windows.Forms.ColumnHeader columnHeaderTuesday;
    private System.Windows.Forms.ColumnHeader columnHeaderWednesday;
    private System.Windows.Forms.ColumnHeader columnHeaderThursday;
    private System.Windows.Forms.ColumnHeader columnHeaderFriday;
    private System.Windows.Forms.ColumnHeader columnHeaderSaturday;
    private System.Windows.Forms.ColumnHeader columnHeaderSunday;

    #endregion Private variables

    private AccessSchedule schedule;
  }
}
