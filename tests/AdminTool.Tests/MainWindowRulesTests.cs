/*
 * Checks the main window's data rules through a logged-in admin session, using the Window, Users,
 * LogIn, Field, Call and AssertOk members inherited from AdminSession. The rules covered are how
 * the group dictionary follows all-users replies, how the two user refreshes merge into one user
 * list, what the licence quota dialog stores and clamps, and how a time slot crosses midnight. It
 * also covers group schedule replies, how server errors reach the caller, the expiry column under
 * another time zone, and which menu items each product code enables. Tests that need the server's
 * seeded groups or licences call LogIn first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using RLACommon;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// The rules the main window's jobs rest on.
    /// </summary>
    public class MainWindowRulesTests : AdminSession
    {
        /// <summary>
        /// Parses the JSON with Newtonsoft, which accepts the single-quoted keys used below, and
        /// feeds only the reply's Groups to a new GroupDictionary through Update. The dictionary is
        /// returned so a test can call Update on it again.
        /// </summary>
        private static GroupDictionary GroupsOf(string json)
        {
            var groups = new GroupDictionary();
            groups.Update(JsonConvert.DeserializeObject<JsonGetAllUsersReply>(json).Groups);
            return groups;
        }

        [Fact]
        public void GroupsTakeTheirTimeSlotsFromTheRepliesScheduleAndFollowTheReply()
        {
            // Group A has a schedule with one slot, B has an explicit null schedule, and C has no
            // Schedule key at all, so of these only A reports time slots.
            var groups = GroupsOf("{'Status':0,'Groups':[{'Name':'A','Schedule':{'TimeZone':'Europe/Berlin','TimeSlots':[{'StartTime':0,'Duration':60,'Weekdays':1}]}},{'Name':'B','Schedule':null},{'Name':'C'}]}");
            Assert.True(groups["A"].HasTimeSlots());
            Assert.Equal("Europe/Berlin", groups["A"].TimeSlotInfo.TimeZone);
            Assert.False(groups["B"].HasTimeSlots());

            // This second reply holds only B and D, and the key check below shows that Update
            // replaces the key set. A and C are dropped, not kept.
            groups.Update(JsonConvert.DeserializeObject<JsonGetAllUsersReply>("{'Groups':[{'Name':'B'},{'Name':'D'}]}").Groups);
            Assert.Equal(new[] { "B", "D" }, groups.Keys.OrderBy(k => k));
        }

        [Fact]
        public void LockAndOnlineStatesSurviveTheOtherRefresh()
        {
            // The first all-users refresh gives U1 a lock time of 100 and U2 none.
            Window.MergeAllUsers(new List<JsonGetAllUsersReply.User>
            {
                new JsonGetAllUsersReply.User { Name = "U1", GUID = "g1", Group = "A", LockTime = 100 },
                new JsonGetAllUsersReply.User { Name = "U2", GUID = "g2", Group = "A", LockTime = 0 },
            });
            // The active-users refresh carries only U1's online time. The lookup by GUID below
            // shows it lands on the same user without touching the lock time.
            Window.MergeActiveUsers(new List<JsonGetActiveUsersReply.User>
            {
                new JsonGetActiveUsersReply.User { Name = "U1", GUID = "g1", Group = "a", OnlineTime = 30 },
            });
            var u1 = Users.Single(u => u.Guid == "g1");
            Assert.Equal(100, u1.LockTime);
            Assert.Equal(30, u1.OnlineTime);

            // This all-users refresh lists only U1, so U2 leaves the list. U1's lock time follows
            // the new value of 0, while the online time of 30 from the other refresh is kept.
            Window.MergeAllUsers(new List<JsonGetAllUsersReply.User>
            {
                new JsonGetAllUsersReply.User { Name = "U1", GUID = "g1", Group = "A", LockTime = 0 },
            });
            u1 = Users.Single();
            Assert.Equal(0, u1.LockTime);
            Assert.Equal(30, u1.OnlineTime);

            // A null active list resets every online time to -1 and leaves lock times alone.
            Window.MergeActiveUsers(null);
            Assert.Equal(-1, Users.Single().OnlineTime);
            Assert.Equal(0, Users.Single().LockTime);
        }

        /// <summary>
        /// What the quota dialog sends for the quotas it was opened with; the largest product has
        /// 20 licences, and a home use licence keeps its maximum hidden and unchanged.
        /// </summary>
        [Theory]
        [InlineData(0, -1, false, 0, -1)]
        [InlineData(30, 40, false, 20, 20)]
        [InlineData(4, -1, true, 4, -1)]
        public void QuotaDialogValuesAreStored(int min, int max, bool homeUse, int storedMin, int storedMax)
        {
            LogIn(homeUse);
            string error;
            // Tracing the rows: 0 and -1 are stored as they are. For a normal licence, 30 and 40
            // both exceed the 20 licences and are clamped to 20. For home use, the -1 maximum
            // stays.
            using (var dialog = Window.CreateLicenseQuotasDialog(new JsonGroupLicenseQuotasReply { Min = min, Max = max }))
            {
                AssertOk(Window.SetLicenseQuotas("Class-A", dialog, new List<string>(), out error), error);
            }
            // The values are read back from the server, so the check covers what was stored and
            // not only what the dialog showed.
            var stored = Window.GetLicenseQuotas("Class-A", out error);
            Assert.Equal(storedMin, stored.Min);
            Assert.Equal(storedMax, stored.Max);
        }

        [Fact]
        public void UncheckingNoMaximumKeepsTheMinimum()
        {
            LogIn();
            using (var dialog = Window.CreateLicenseQuotasDialog(new JsonGroupLicenseQuotasReply { Min = 5, Max = -1 }))
            {
                // The dialog opens with no maximum (-1) and a minimum of 5. Unchecking the box
                // gives the maximum the minimum's value, 5, and leaves the minimum unchanged.
                dialog.NoMaxCheckBox.Checked = false;
                Assert.Equal(5, dialog.MinUpDown.Value);
                Assert.Equal(5, dialog.MaxUpDown.Value);
            }
        }

        [Fact]
        public void TheMinimumStaysWithinTheMaximumTheDialogOpensWith()
        {
            LogIn();
            using (var dialog = Window.CreateLicenseQuotasDialog(new JsonGroupLicenseQuotasReply { Min = 2, Max = 8 }))
            {
                // Typing 12 exceeds the opening maximum of 8, so the minimum is held at 8.
                dialog.MinUpDown.Text = "12";
                Assert.Equal(8, dialog.MinUpDown.Value);
            }
        }

        /// <summary>
        /// A time slot whose end is earlier than its start runs over midnight to the next day.
        /// </summary>
        [Fact]
        public void AnEndBeforeTheStartIsOnTheNextDay()
        {
            // Needs no login. The two pickers are private and are reached by reflection through
            // Field.
            using (var dialog = new TimeSlotEditDialog())
            {
                var start = (DateTimePicker)Field(dialog, "dateTimePickerStart");
                var end = (DateTimePicker)Field(dialog, "dateTimePickerEnd");
                start.Value = start.Value.Date.AddHours(22);
                end.Value = end.Value.Date.AddHours(6);
                // The start of 22:00 gives 22 × 3600 = 79200 s. The end of 06:00 lies before the
                // start, so the duration runs 2 h to midnight plus 6 h, which is 8 h or 28800 s.
                Assert.Equal(22 * 3600, dialog.TimeSlot.StartTime);
                Assert.Equal(8 * 3600, dialog.TimeSlot.Duration);
            }
        }

        /// <summary>
        /// Tracing the rows: an empty slot list for Class-B succeeds and leaves no slots. An
        /// unknown zone fails with an error that names it. A known zone with one slot starting at
        /// 28800 s (8 × 3600) for one hour succeeds and keeps the slot.
        /// </summary>
        [Theory]
        [InlineData("Class-B", null, true, false)]
        [InlineData("Class-A", "Mars/Base", false, false)]
        [InlineData("Class-A", "Europe/Berlin", true, true)]
        public void ScheduleCallbackDeletesEmptySchedulesAndChecksTheTimeZone(string group, string timeZone, bool ok, bool hasSlots)
        {
            LogIn();
            var schedule = new AccessSchedule { TimeSlots = new List<TimeSlot>() };
            if (timeZone != null)
            {
                schedule.TimeZone = timeZone;
                schedule.TimeSlots.Add(new TimeSlot { StartTime = 28800, Duration = 3600, Weekdays = TimeSlot.Weekday.Monday });
            }
            // Success means a non-null reply with Status 0. The error text is only checked when
            // that fails.
            var (reply, error) = Window.SetGroupSchedule(Window, group, schedule);
            Assert.Equal(ok, reply != null && reply.Status == 0);
            if (!ok)
                Assert.Contains("Mars/Base", error);
            // Reloading the groups makes the slot check read what the server kept, not the
            // schedule just sent.
            Window.RefreshAllUsers(out error);
            Assert.Equal(hasSlots, Window.Groups[group].HasTimeSlots());
        }

        [Fact]
        public void ServerErrorsReachTheCallerAsTheServersMessage()
        {
            LogIn();
            string error;
            // Class-A is seeded on the server, so adding it again fails. The out parameter carries
            // the server's message word for word.
            var reply = Window.AddGroup("Class-A", "pw", out error);
            Assert.NotEqual(0, reply.Status);
            Assert.Equal("The group Class-A exists already.", error);
        }

        /// <summary>
        /// The seeded expiry of Workshop is the end of 2029-12-31 in UTC, as ExpirationDialog stores
        /// a chosen day; the group list shows that day also east of UTC.
        /// </summary>
        [Fact]
        public void GroupListShowsTheStoredExpiryDayInAnyZone()
        {
            // TZ is saved, then set to a zone east of UTC. TimeZoneInfo's cache is cleared so the
            // local zone is read again from TZ. The finally block restores both, so later tests
            // don't run in the changed zone.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            TimeZoneInfo.ClearCachedData();
            try
            {
                LogIn();
                var groupList = (ListView)Field(Window, "fGroupList");
                // Column 4 of the Workshop row must match the stored day in the current culture's
                // short date form.
                Assert.Equal(new DateTime(2029, 12, 31).ToShortDateString(), groupList.Items["Workshop"].SubItems[4].Text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// Each single code disables exactly one item, as the rows show. With two codes, a feature
        /// either code allows stays enabled. A code that matches none of them enables nothing.
        /// </summary>
        [Theory]
        [InlineData(new[] { "FSP60001" }, true, true, true)]
        [InlineData(new[] { "FSP60003" }, false, true, true)]
        [InlineData(new[] { "FSP60005" }, true, false, true)]
        [InlineData(new[] { "FSP60009" }, true, true, false)]
        [InlineData(new[] { "FSP60003", "FSP60009" }, true, true, true)]
        [InlineData(new[] { "FSP6" }, false, false, false)]
        public void FeaturesFollowTheProductCodes(string[] codes, bool chat, bool profiles, bool schedules)
        {
            LogIn();
            // The window's own list object is cleared and refilled in place. fSetLocked then
            // recomputes the menu items from it.
            var licenses = (List<JsonGetActiveUsersReply.ProductLicense>)Field(Window, "fProductLicenses");
            licenses.Clear();
            licenses.AddRange(codes.Select(c => new JsonGetActiveUsersReply.ProductLicense { ProductCode = c }));
            Call(Window, "fSetLocked");
            Assert.Equal(chat, ((ToolStripMenuItem)Field(Window, "fChatItem")).Enabled);
            Assert.Equal(profiles, ((ToolStripMenuItem)Field(Window, "fManageProfilesItem")).Enabled);
            Assert.Equal(schedules, ((ToolStripMenuItem)Field(Window, "fScheduleItem")).Enabled);
        }
    }
}
