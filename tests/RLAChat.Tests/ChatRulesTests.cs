/*
 * Drives ChatWindow instances from the ChatSession base against its per-test server, and reaches
 * handlers and fields by reflection. It checks that messages land in the tab keyed by their
 * sender, that polling speeds up while a conversation is open, and that a missing upload file is
 * stopped by a message box before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLAChat.Tests
{
    /// <summary>
    /// The rules the chat jobs rest on: routing by sender, the poll interval switching and the
    /// upload size check.
    /// </summary>
    public class ChatRulesTests : ChatSession
    {
        /// <summary>
        /// The admin already has Ben's tab, so Ben's message keeps one tab while Clara's opens a
        /// second, keyed by her GUID; a user files the admin's sender-less message under "admin".
        /// </summary>
        [Theory]
        [InlineData(true, BenGuid, BenGuid, 1)]      // the admin: a known user's tab
        [InlineData(true, ClaraGuid, ClaraGuid, 2)]  // the admin: a new tab for a new user
        [InlineData(false, null, "admin", 1)]        // a user: the admin's messages have no sender
        public void MessagesAreRoutedBySender(bool isAdmin, string sender, string expectedTab, int expectedTabs)
        {
            var window = Window(isAdmin);
            window.OpenChat(isAdmin ? BenGuid : null, isAdmin ? "Ben Becker" : null,
                isAdmin ? AdminToken : BenToken, isAdmin ? AdminSecret : BenSecret, false, null);
            var message = new TextMessage(sender, isAdmin ? null : "Admin Anna", "routed", AdminToken, AdminSecret, null);
            // Names the tab that a new sender gets.
            window.GetUsernameForGuid = guid => guid == ClaraGuid ? "Clara Cole" : "Ben Becker";

            // Calls the arrival handler directly instead of waiting for a poll.
            Call(window, "fMsgMonitor_ChatMessagesArrived", window.MessageMonitor,
                new MessagesArrivedEventArgs(new List<TextMessage> { message }));

            Assert.Contains("routed", Text(window, expectedTab));
            Assert.Equal(expectedTabs, Tabs(window).TabCount);
        }

        [Fact]
        public void PollIntervalFollowsTheOpenConversation()
        {
            var admin = Window(true);
            admin.StartMonitoring(AdminToken, AdminSecret);
            // With no conversation open the monitor polls every 10000 ms; opening one drops it to
            // 2000 ms.
            Assert.Equal(10000, admin.MessageMonitor.Interval);

            admin.OpenChat(BenGuid, "Ben Becker", AdminToken, AdminSecret, true, null);
            Assert.Equal(2000, admin.MessageMonitor.Interval);

            // Closing only hides the window, so the same instance can be opened again.
            admin.Close();
            Assert.False(admin.Visible || admin.IsDisposed);
            Assert.Equal(10000, admin.MessageMonitor.Interval);

            admin.OpenChat(BenGuid, "Ben Becker", AdminToken, AdminSecret, true, null);
            Assert.True(admin.Visible);
            Assert.Equal(2000, admin.MessageMonitor.Interval);
        }

        [Fact]
        public void UploadOfAMissingFileIsRefusedBeforeSending()
        {
            string file = Path.Combine(Path.GetTempPath(), "missing.bin");
            File.Delete(file);
            var user = Window(false);
            user.OpenChat(null, null, BenToken, BenSecret, false, null);
            string shown = null;
            bool progressShown = false;
            // Message boxes are modal, so this timer ticks inside their loop. It closes the error
            // box with OK, keeps its text and notes any progress dialog.
            Answer(form =>
            {
                progressShown |= form is ProgressDialog;
                if (form.GetType().Name != "MessageBoxForm")
                    return false;
                shown = (string)Field(form, "msgbox_text");
                form.DialogResult = DialogResult.OK;
                return true;
            });
            Answer(form => form is ProgressDialog && (form.DialogResult = DialogResult.Cancel) == DialogResult.Cancel, 15000);

            Call(Chat(user, "admin"), "UploadFile", file);

            Assert.Contains("missing.bin", shown);
            Assert.False(progressShown);
            // The admin's poll is empty, so nothing was sent.
            Assert.Empty(Poll(AdminToken, AdminSecret));
        }
    }
}
