using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// One test a job of the main window, behind the login, against the stand-in.
    /// </summary>
    public class MainWindowJobTests : AdminSession
    {
        private const string Ben = "11111111-aaaa-4000-8000-000000000001";
        private const string Dario = "22222222-bbbb-4000-8000-000000000003";
        private const string Emma = "22222222-bbbb-4000-8000-000000000004";

        /// <summary>
        /// This test skips LogIn, so it checks the window as the constructor left it, with a
        /// session but no login.
        /// </summary>
        [Fact]
        public void LoginAndAccountCreationAreRefusedAndTheWindowStaysLocked()
        {
            string error;
            Assert.NotEqual(0, Window.Login("RLA-ADMIN-0001", "admin-pass-1", null, out error).Status);
            Assert.Contains("licence decision", error);

            var reply = Window.CreateAccount("newadmin", "password123", "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", out error);
            Assert.NotEqual(0, reply.Status);
            Assert.Contains("licence decision", error);

            Assert.False(Window.IsLoggedIn);
            Assert.Empty(Window.Groups);
            // Menu positions are fixed here: item 0's first entry is log in, and items 1 to 3 are
            // account, groups and users, which must stay disabled until a login.
            var menu = Window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().ToList();
            Assert.True(menu[0].DropDownItems[0].Enabled);                       // log in
            Assert.All(menu.Skip(1).Take(3), item => Assert.False(item.Enabled)); // account, groups, users
        }

        [Fact]
        public void AfterLoginGroupsAndUsersAreListed()
        {
            LogIn();

            Assert.True(Window.IsLoggedIn);
            // Sorted, so the check does not depend on the dictionary's key order.
            Assert.Equal(new[] { "Class-A", "Class-B", "Workshop" }, Window.Groups.Keys.OrderBy(k => k));
            Assert.True(Window.Groups["Class-B"].HasTimeSlots());
            Assert.True(Users.Single(u => u.Guid == Dario).LockTime > 0);
            Assert.True(Users.Single(u => u.Guid == Ben).OnlineTime >= 0);
            // Emma is expected to report -1, unlike Ben, whose value is 0 or more.
            Assert.Equal(-1, Users.Single(u => u.Guid == Emma).OnlineTime);

            // SubItems indices are column positions in fGroupList, so inserting or reordering
            // columns in the window breaks these asserts.
            var groupList = (ListView)Field(Window, "fGroupList");
            var classB = groupList.Items["Class-B"];
            Assert.Equal("X", classB.SubItems[3].Text);
            Assert.Equal("++--------", groupList.Items["Class-A"].SubItems[6].Text);
            Assert.Equal("Beginner", groupList.Items["Workshop"].SubItems[5].Text);
            Assert.Equal(2, ((ProductId)Field(Window, "fProdId")).Profiles.Count);
            Assert.Equal(5, ((ProductId)Field(Window, "fProdId")).MaxNumberOfProfiles);
            // Timer intervals are in milliseconds: the full user list refreshes every 2 minutes
            // and the active users every 10 seconds.
            Assert.Equal(120000, ((Timer)Field(Window, "fAllUsersTimer")).Interval);
            Assert.Equal(10000, ((Timer)Field(Window, "fActiveUsersTimer")).Interval);
        }

        [Fact]
        public void ChangeAdminName()
        {
            LogIn();
            string error;
            AssertOk(Window.ChangeAdminName("Chief Admin", out error), error);
            Assert.Equal("Chief Admin", Field(ServerState("_admin"), "Name"));
            Assert.Equal("Chief Admin", Chat.SenderName);
            var saved = new RegistrySettings();
            saved.Load();
            Assert.Equal("Chief Admin", saved.AdminName);
            // Saves a freshly constructed RegistrySettings over the stored one, so the name
            // written above is replaced by that object's values.
            new RegistrySettings().Save();
        }

        [Fact]
        public void ChangeAdminPassword()
        {
            LogIn();
            string error;
            AssertOk(Window.ChangeAdminPassword("new-secret-9", out error), error);
            Assert.Equal("new-secret-9", Field(ServerState("_admin"), "Password"));
        }

        [Fact]
        public void DeleteAccountLocksTheWindow()
        {
            LogIn();
            string error;
            AssertOk(Window.DeleteAccount(out error), error);
            Assert.Null(ServerState("_admin"));
            Assert.False(Window.IsLoggedIn);
            Assert.Empty(Window.Groups);
        }

        [Fact]
        public void AccountCreationWaitsForMatchingPasswordsAfterTheFirstChanges()
        {
            // fCreateAccount is private and is invoked by reflection. Because act never sets a
            // DialogResult, WithDialog cancels the dialog afterwards, so no account is created.
            WithDialog<ManageAccountDialog>(() => Call(Window, "fCreateAccount"), dialog =>
            {
                foreach (var (box, text) in new[] { ("textBoxUserName", "newadmin"), ("textBoxPassword", "password123"),
                    ("textBoxPassword2", "password123"), ("textBoxTicketNumber", "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE") })
                    ((TextBox)Field(dialog, box)).Text = text;
                var create = (Button)Field(dialog, "buttonPerformAction");
                // With both passwords equal and every field filled the button is enabled; changing
                // only the first password disables it again.
                Assert.True(create.Enabled);
                ((TextBox)Field(dialog, "textBoxPassword")).Text = "password999";
                Assert.False(create.Enabled);
            });
        }

        [Fact]
        public void NewGroupWithItsFirstPassword()
        {
            LogIn();
            string error;
            AssertOk(Window.AddGroup("Class-C", "first-pass", out error), error);
            Assert.True(Window.Groups.ContainsKey("Class-C"));
            Assert.Equal("first-pass", Window.GetGroupPassword("Class-C", out error).Password);
        }

        [Fact]
        public void DeleteGroup()
        {
            LogIn();
            string error;
            AssertOk(Window.DeleteGroup("Workshop", out error), error);
            Assert.False(Window.Groups.ContainsKey("Workshop"));
            // The users that were in the deleted group must vanish from the window's user list as
            // well.
            Assert.DoesNotContain(Users, u => u.Group == "Workshop");
        }

        [Fact]
        public void ShowAndChangeGroupPassword()
        {
            LogIn();
            string error;
            Assert.Equal("class-a-pass", Window.GetGroupPassword("Class-A", out error).Password);
            AssertOk(Window.ChangeGroupPassword("Class-A", "changed-pass", out error), error);
            Assert.Equal("changed-pass", Window.GetGroupPassword("Class-A", out error).Password);
        }

        [Fact]
        public void ShowAndSetGroupExpiration()
        {
            LogIn();
            string error;
            var current = Window.GetGroupExpiration("Workshop", out error);
            Assert.Equal(1893455999, current.ExpirationTime);
            Assert.Equal(0, current.PeriodRunning);

            // The method takes a uint expiration, hence the suffix; passing true is expected to
            // set PeriodRunning to 1.
            AssertOk(Window.SetGroupExpiration("Workshop", 1900000000u, true, out error), error);
            var changed = Window.GetGroupExpiration("Workshop", out error);
            Assert.Equal(1900000000, changed.ExpirationTime);
            Assert.Equal(1, changed.PeriodRunning);
            Assert.Equal(1900000000, Window.Groups["Workshop"].Data.ExpirationTime);
        }

        [Fact]
        public void SetLicenseQuotasThroughTheDialog()
        {
            LogIn();
            string error;
            var quotas = Window.GetLicenseQuotas("Class-B", out error);
            using (var dialog = Window.CreateLicenseQuotasDialog(quotas))
            {
                // Class-B is seeded without a maximum; the test clears the box before setting 8 as
                // the maximum.
                Assert.True(dialog.NoMaxCheckBox.Checked);
                dialog.NoMaxCheckBox.Checked = false;
                dialog.MaxUpDown.Value = 8;
                dialog.MinUpDown.Value = 3;
                // The excluded product codes are passed back unchanged, and the check at 334
                // confirms that setting min and max keeps them.
                AssertOk(Window.SetLicenseQuotas("Class-B", dialog, quotas.ExcludedProductCodes, out error), error);
            }
            var stored = Window.GetLicenseQuotas("Class-B", out error);
            Assert.Equal(3, stored.Min);
            Assert.Equal(8, stored.Max);
            Assert.Equal(new[] { "FSE60002" }, stored.ExcludedProductCodes);
            // After Min 3 and Max 8 are stored, the expected column text has three '+' signs and
            // eight characters in all.
            Assert.Equal("+++-----", ((ListView)Field(Window, "fGroupList")).Items["Class-B"].SubItems[6].Text);
        }

        [Fact]
        public void AccessScheduleIsStoredThroughTheDialogsCallback()
        {
            LogIn();
            // fGroupSchedule acts on the selected group, so Class-A must be selected before the
            // dialog opens.
            Select("fGroupList", "Class-A");
            WithDialog<GroupScheduleDialog>(() => Call(Window, "fGroupSchedule"), dialog =>
            {
                // Class-B's schedule can be taken over.
                Assert.True(((Button)Field(dialog, "buttonCopyFromOtherGroup")).Enabled);
                dialog.Schedule = Window.Groups["Class-B"].TimeSlotInfo.CreateCopy();
                // The OK handler is called directly. The dialog's result is not set by the click
                // itself, so the message loop is pumped for up to 10 seconds until storing
                // finishes.
                Call(dialog, "buttonOK_Click", dialog, EventArgs.Empty);
                Assert.True(PumpUntil(() => dialog.DialogResult != DialogResult.None, 10000));
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            });
            Assert.True(Window.Groups["Class-A"].HasTimeSlots());
            // The time zone comes from Class-B's copied schedule, showing that the whole copy was
            // stored for Class-A.
            Assert.Equal("Europe/Berlin", Window.Groups["Class-A"].TimeSlotInfo.TimeZone);
        }

        [Fact]
        public void OkClickedAgainWhileTheScheduleIsStoredIsIgnored()
        {
            LogIn();
            Select("fGroupList", "Class-A");
            WithDialog<GroupScheduleDialog>(() => Call(Window, "fGroupSchedule"), dialog =>
            {
                dialog.Schedule = Window.Groups["Class-B"].TimeSlotInfo.CreateCopy();
                Call(dialog, "buttonOK_Click", dialog, EventArgs.Empty);
                // A second click while the first store is still pending must not cause a second
                // result or an error; the dialog still ends with OK.
                Call(dialog, "buttonOK_Click", dialog, EventArgs.Empty);
                Assert.True(PumpUntil(() => dialog.DialogResult != DialogResult.None, 10000));
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            });
        }

        [Fact]
        public void AScheduleRequestThatThrowsShowsItsErrorInTheDialog()
        {
            LogIn();
            using (var failing = new GroupScheduleDialog("Class-A", null,
                (form, group, schedule) => throw new System.Net.WebException("Connection lost"), Window.Groups))
                WithDialog<GroupScheduleDialog>(() => failing.ShowDialog(Window), dialog =>
                {
                    dialog.Schedule = Window.Groups["Class-B"].TimeSlotInfo.CreateCopy();
                    Call(dialog, "buttonOK_Click", dialog, EventArgs.Empty);
                    var message = (Label)Field(dialog, "messageLabel");
                    // The label's text is the assert message, so a timeout shows what the dialog
                    // displayed instead.
                    Assert.True(PumpUntil(() => message.Text.EndsWith("Connection lost"), 10000), message.Text);
                });
        }

        [Fact]
        public void AssignAndRemoveGroupProfile()
        {
            LogIn();
            string error;
            AssertOk(Window.SetGroupProfile("Class-A", "profile-2", out error), error);
            Assert.Equal("profile-2", Window.Groups["Class-A"].Data.ProfileId);
            // Passing null removes the group's profile rather than assigning one.
            AssertOk(Window.SetGroupProfile("Workshop", null, out error), error);
            Assert.Null(Window.Groups["Workshop"].Data.ProfileId);
        }

        [Fact]
        public void LockAndUnlockSelectedUsers()
        {
            LogIn();
            Select("fUserList", Emma);
            // The bool argument chooses lock (true) or unlock (false) and applies only to the
            // selected rows.
            Call(Window, "fLockSelectedUsers", true);
            Assert.True(Users.Single(u => u.Guid == Emma).LockTime > 0);

            Select("fUserList", Dario);
            Call(Window, "fLockSelectedUsers", false);
            Assert.Equal(0, Users.Single(u => u.Guid == Dario).LockTime);
            // Only Dario was selected for unlocking, so Emma, locked just before, must stay
            // locked.
            Assert.True(Users.Single(u => u.Guid == Emma).LockTime > 0);
        }

        [Fact]
        public void PreferencesChangeLanguageAndChatName()
        {
            LogIn();
            try
            {
                WithDialog<ConfigDialog>(() => Call(Window, "fPreferences"), dialog =>
                {
                    var languages = (ComboBox)Field(dialog, "langComboBox");
                    // Items are matched by their ISO_lang key, not by display text, so the choice
                    // does not depend on the current UI language.
                    languages.SelectedItem = languages.Items.Cast<ASLang.LanguageItem>().Single(i => i.ISO_lang == "~P_LANGUAGE_ISO_DE");
                    ((TextBox)Field(dialog, "adminNameTextBox")).Text = "Frau Admin";
                    Call(dialog, "okButton_Click", dialog, EventArgs.Empty);
                });
                Assert.Equal("DE", ASLang.TargetLanguage);
                Assert.Equal("DE", ASHtmlHelp.HelpLanguage);
                Assert.Equal("Frau Admin", Chat.SenderName);
                // The menu must be retranslated at once, so its text equals the translation in the
                // newly set language.
                Assert.Equal(ASLang.Translate("~MenuGroups"), Window.MainMenuStrip.Items[2].Text);
            }
            finally
            {
                // Language and help language are static, and the settings are persisted, so both
                // are reset even when an assert fails.
                ASLang.TargetLanguage = ASHtmlHelp.HelpLanguage = "ENUS";
                new RegistrySettings().Save();
            }
        }

        [Fact]
        public void SendMessageToSelectedUsers()
        {
            LogIn();
            Select("fUserList", Ben, Emma);
            WithDialog<RLAChat.SendMessageDialog>(() => Call(Window, "fSendMessage"), dialog =>
            {
                ((TextBoxBase)Field(dialog, "editor")).Text = "Lesson ends at noon";
                Call(dialog, "okButton_Click", dialog, EventArgs.Empty);
            });
            var queues = (Dictionary<string, List<Newtonsoft.Json.Linq.JObject>>)ServerState("_userQueues");
            Assert.Equal("Lesson ends at noon", (string)queues[Ben].Single()["MessageBox"]);
            Assert.Equal("Lesson ends at noon", (string)queues[Emma].Single()["MessageBox"]);
        }

        [Fact]
        public void ChatWithSelectedUserGetsTheUsersAnswerInItsTab()
        {
            LogIn();
            Select("fUserList", Ben);
            // The chat tab is keyed by the user's GUID and titled with the user's display name.
            Window.OpenChatWithSelectedUser();
            var tabs = (TabControl)Field(Chat, "tabControl");
            Assert.True(tabs.TabPages.ContainsKey(Ben));
            Assert.Equal("Ben Becker", tabs.TabPages[Ben].Text);

            // Ben answers from his own chat session.
            var user = new RLAWebClient(MainWindow.BASE_URL_PATH);
            user.CopyServerLists((RLAWebClient)Field(Window, "fWebCl"));
            string error = null;
            var sent = user.QueryServer<JsonReply>(null, new RLAChat.JsonSendChatQuery(null, null, "Hello admin"),
                "sendmessage.pl", "user-token-ben", "user-secret-ben", null, true, ref error);
            AssertOk(sent, error);

            // Each tab page's Tag holds the per-user chat control, whose chatOutput field shows
            // the conversation.
            var chatOutput = (RichTextBox)Field(tabs.TabPages[Ben].Tag, "chatOutput");
            Assert.True(PumpUntil(() => chatOutput.Text.Contains("Hello admin"), 15000), chatOutput.Text);
            Assert.Equal("Ben Becker", Chat.GetUsernameForGuid(Ben));
            // The monitor's notice that the users see the admin online reaches the status bar.
            var status = (ToolStripStatusLabel)Field(Window, "fAdminStatusLabel");
            // The admin-online notice arrives through the window's own polling, so the status
            // label is polled for up to 5 seconds.
            Assert.True(PumpUntil(() => status.Text == ASLang.Translate("~AdminOnline"), 5000), status.Text);
        }
    }
}
