using System;
using System.Collections.Generic;

namespace AdminTool
{
  public class AccessSchedule
  {
    #region Public properties

    /// <summary>
    /// Returns the stored id, or the id of this computer's local zone when none is stored. The
    /// getter never returns null.
    /// </summary>
    public string TimeZone
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(timeZone))
        {
          return timeZone;
        }
        else
        {
          // Legacy behavior: Devices accepted only local time, therefore the time at the Admin Tool computer
          return TimeZoneInfo.Local.Id;
        }
      }
      set
      {
        timeZone = value;
      }
    }

    public List<TimeSlot> TimeSlots { get; set; }
    #endregion Public properties

    #region Public methods

    public bool HasTimeSlots()
    {
      if ((TimeSlots == null) || (TimeSlots.Count == 0))
      {
        return false;
      }

      return true;
    }

    public AccessSchedule CreateCopy()
    {
      // Copies the raw field, not the property, so a copy of a schedule with no zone set still has
      // none.
      AccessSchedule ret = new AccessSchedule { timeZone = this.timeZone };

      if (TimeSlots != null)
      {
        ret.TimeSlots = new List<TimeSlot>();
        foreach (var timeSlot in TimeSlots)
        {
          ret.TimeSlots.Add(timeSlot.CreateCopy());
        }
      }

      return ret;
    }

    public bool IsEqualTo(AccessSchedule other)
    {
      if (other == null)
      {
        return false;
      }

      if (this == other)
      {
        return true;
      }

      // Compares raw fields. A null zone and an explicit local zone id count as different even
      // though TimeZone returns the same id for both.
      if (!String.Equals(timeZone, other.timeZone, StringComparison.Ordinal))
      {
        return false;
      }

      // A null list and an empty list count as different. Slots are compared by position, so order
      // matters.
      if (TimeSlots == null)
      {
        if (other.TimeSlots != null)
        {
          return false;
        }
      }
      else
      {
        if (other.TimeSlots == null)
        {
          return false;
        }
        if (TimeSlots.Count != other.TimeSlots.Count)
        {
          return false;
        }

        for (int i = 0; i < TimeSlots.Count; i++)
        {
          if (!TimeSlots[i].IsEqualTo(other.TimeSlots[i]))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Returns DateTime.MinValue when there are no slots, or when anything in the calculation
    /// throws, for example an unknown time zone id.
    /// </summary>
    public DateTime DetermineNextAvailableTimeSlotLocal()
    {
      DateTime timeSlotLocal = DateTime.MinValue;

      try
      {
        if (!HasTimeSlots())
        {
          return timeSlotLocal;
        }

        var timezoneInfo = TimeZoneInfo.FindSystemTimeZoneById(TimeZone);
        var nowLocal = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timezoneInfo);

        // DayOfWeek numbers Sunday as 0. The day loop below is compared against this value.
        int dayNow = (int)nowLocal.DayOfWeek;

        int secondsToNextStart = Int32.MaxValue;

        foreach (var t in TimeSlots)
        {
          // Iterate through all days of the week
          for (int d = 0; d < 7; d++)
          {
            // Is the current period of the time slot valid on the current weekday
            if (t.IsValidOn(d))
            {
              // Check the earliest start of the time slot

              // The number of seconds until the start time of the time slot on the present day
              int nextStartTime = t.StartTime - (int)nowLocal.TimeOfDay.TotalSeconds;

              // Is the valid day of the time slot further in the future? -> add the days in between
              if (d > dayNow)
              {
                nextStartTime += 24 * 60 * 60 * (d - dayNow);
              }
              else if (d < dayNow)
              {
                // Advance to the earliest start day of the time slot
                // Example with now on Wednesday (3) at 10:00 and a slot on Monday (1) at 08:00:
                // 28800 - 36000 = -7200, then + 86400 * (7 - 2) gives 424800 s, which is 4 days 22
                // h to Monday 08:00.
                nextStartTime += 24 * 60 * 60 * (7 - (dayNow - d));
              }
              else if (nextStartTime < 0)
              {
                // When the start time of the time slot is earlier today, the earliest
                // start time will be at the start of the time slot on this day in one week
                nextStartTime += 7 * 24 * 60 * 60;
              }

              // A start at exactly the current second (0) counts as available now.
              secondsToNextStart = Math.Min(secondsToNextStart, nextStartTime);
            }
          }
        }

        timeSlotLocal = DateTime.Now.AddSeconds(secondsToNextStart);
      }
      catch (Exception)
      {
      }

      return timeSlotLocal;
    }
    #endregion Public methods

    #region Private variables

    private string timeZone;

    #endregion Private variables
  }
}
