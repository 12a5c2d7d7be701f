/*
 * Holds a weekly time window: a start in seconds after midnight, a length in seconds and a set of
 * weekday flags. Create builds one from two times of day, and the Get methods place it on today's
 * local date. IsValidOn tests a day number against the flags, and the remaining methods compare or
 * copy the three values.
 */
using System;

namespace AdminTool
{
    public class TimeSlot
    {
        /// <summary>
        /// Bit flags, so any combination of days fits in one value; for example, Monday | Friday =
        /// 17.
        /// </summary>
        [Flags]
        public enum Weekday
        {
            None = 0,
            Monday = 1,
            Tuesday = 2,
            Wednesday = 4,
            Thursday = 8,
            Friday = 16,
            Saturday = 32,
            Sunday = 64,
        }

        // Start time in seconds relative to midnight.
        public int StartTime { get; set; }  // 0..86399

        // Duration in seconds.
        public int Duration { get; set; }  // 0..86400

        public Weekday Weekdays { get; set; }

        #region Helper Methods

        /// <summary>
        /// An end earlier than the start is on the next day: 22:00 to 06:00 gives start 79200 and
        /// duration 28800, a window over midnight. Fractions of a second are truncated. Null is
        /// returned only if something throws.
        /// </summary>
        public static TimeSlot Create(TimeSpan startTimeOfDay, TimeSpan endTimeOfDay, Weekday weekdays)
        {
            try
            {
                double start = startTimeOfDay.TotalSeconds;
                TimeSpan durationSpan = endTimeOfDay.Subtract(startTimeOfDay);
                // Equal start and end times give a duration of 0, not a full day: 08:00 to 08:00
                // yields 0.
                if (durationSpan < TimeSpan.Zero)
                {
                    durationSpan = durationSpan.Add(TimeSpan.FromDays(1));
                }
                double duration = durationSpan.TotalSeconds;

                return new TimeSlot()
                {
                    StartTime = (int)start,
                    Duration = (int)duration,
                    Weekdays = weekdays
                };
            }
            catch (Exception)
            {
            }

            return null;
        }

        public DateTime GetStartDateTime()
        {
            // Uses the current local date on each call, so the result changes after midnight.
            return DateTime.Now.Date.AddSeconds(StartTime);
        }

        public DateTime GetEndDateTime()
        {
            // StartTime + Duration can pass 86400 and land on the next day: 79200 + 28800 = 108000
            // seconds is 06:00 tomorrow.
            return DateTime.Now.Date.AddSeconds(StartTime + Duration);
        }

        /// <summary>
        /// Uses Sunday 0 to Saturday 6, which differs from the flag order where Monday is the
        /// lowest bit. So 0 maps to Sunday (64) and 1 to Monday (1), and anything outside 0..6
        /// returns false.
        /// </summary>
        public bool IsValidOn(int dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case 0:
                    return Weekdays.HasFlag(Weekday.Sunday);

                case 1:
                    return Weekdays.HasFlag(Weekday.Monday);

                case 2:
                    return Weekdays.HasFlag(Weekday.Tuesday);

                case 3:
                    return Weekdays.HasFlag(Weekday.Wednesday);

                case 4:
                    return Weekdays.HasFlag(Weekday.Thursday);

                case 5:
                    return Weekdays.HasFlag(Weekday.Friday);

                case 6:
                    return Weekdays.HasFlag(Weekday.Saturday);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true at once if both refer to the same instance; otherwise all three values must
        /// match exactly.
        /// </summary>
        public bool IsEqualTo(TimeSlot other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            if (StartTime != other.StartTime)
            {
                return false;
            }
            if (Duration != other.Duration)
            {
                return false;
            }
            if (Weekdays != other.Weekdays)
            {
                return false;
            }

            return true;
        }

        public TimeSlot CreateCopy()
        {
            return new TimeSlot()
            {
                StartTime = this.StartTime,
                Duration = this.Duration,
                Weekdays = this.Weekdays
            };
        }

        /// <summary>
        /// A null source leaves this slot unchanged.
        /// </summary>
        public void CopyValuesFrom(TimeSlot other)
        {
            if (other == null)
            {
                return;
            }

            StartTime = other.StartTime;
            Duration = other.Duration;
            Weekdays = other.Weekdays;
        }
        #endregion Helper Methods
    }
}
