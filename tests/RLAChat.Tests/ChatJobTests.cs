/*
 * Runs each chat job through RLAChat's classes against the server held by the ChatSession base
 * class. Queries go out with Send under an admin or user token and secret, and Poll reads what is
 * still queued for a session. Window(true) and Window(false) create the admin and the user window.
 * Pump keeps the message loop running until its condition holds or the time runs out, and returns
 * whether the condition held. Answer handles modal forms as they appear, and Text, Editor, Output,
 * Chat and Tabs reach a conversation's controls by GUID or by "admin". Chat options are checked in
 * the registry under ChatKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using RLACommon;
using Xunit;

namespace RLAChat.Tests
{
    /// <summary>
    /// One test per chat job, through RLAChat's own classes against the stand-in server.
    /// </summary>
    public class ChatJobTests : ChatSession
    {
        [Fact]
        public void PollingStartsDeliversAndStops()
        {
            // The message is queued before the user window exists, so the first poll must pick it
            // up.
            Send(new JsonSendChatQuery(new List<string> { BenGuid }, "Admin Anna", "Hello Ben"), AdminToken, AdminSecret);
            var user = Window(false);

            user.StartMonitoring(BenToken, BenSecret);

            // Allows up to 25 s for a polling round to deliver it.
            Assert.True(Pump(() => Text(user, "admin").Contains("Hello Ben"), 25000));
            Assert.Contains("Admin Anna (", Text(user, "admin"));
            user.StopMonitoring();
            // Sent after monitoring stopped.
            Send(new JsonSendChatQuery(new List<string> { BenGuid }, "Admin Anna", "Unread"), AdminToken, AdminSecret);
            // The condition never holds, so this only lets 4.5 s of polling time pass.
            Pump(() => false, 4500);
            Assert.DoesNotContain("Unread", Text(user, "admin"));
            // The message is still queued on the server, which shows that the stopped monitor
            // never fetched it.
            Assert.Equal("Unread", Poll(BenToken, BenSecret).Single().ChatMessage);
        }

        [Fact]
        public void PollingWithoutASyncControlDeliversOnTheTimerThread()
        {
            Send(new JsonSendChatQuery(new List<string> { BenGuid }, "Admin Anna", "Hello Ben"), AdminToken, AdminSecret);
            // Built through the non-public constructor with a null second argument, so events are
            // raised on the timer thread rather than through a window.
            var monitor = (MessageMonitor)Activator.CreateInstance(typeof(MessageMonitor),
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { Web, null }, null);
            string text = null;
            monitor.ChatMessagesArrived += (s, e) => text = e.Messages.Single().Text;

            using (monitor)
            {
                // Initialize must come before Start, which begins polling.
                Call(monitor, "Initialize", BenToken, BenSecret, 100);
                Call(monitor, "Start");
                Assert.True(Pump(() => text != null));
            }
            Assert.Equal("Hello Ben", text);
        }

        [Fact]
        public void AdminReceivesEachSenderInItsOwnTab()
        {
            var admin = Window(true);
            // The tab is opened under an older name than the one the server reports for this user.
            admin.OpenChat(BenGuid, "Benjamin", AdminToken, AdminSecret, false, null);

            // Null recipients and sender name: the user sessions send to the admin.
            Send(new JsonSendChatQuery(null, null, "From Ben"), BenToken, BenSecret);
            Send(new JsonSendChatQuery(null, null, "From Clara"), ClaraToken, ClaraSecret);

            Assert.True(Pump(() => Text(admin, ClaraGuid).Contains("From Clara") && Text(admin, BenGuid).Contains("From Ben")));
            // The differing name produces this notice and renames the tab.
            Assert.Contains("Benjamin has changed his/her name to Ben Becker.", Text(admin, BenGuid));
            Assert.Equal("Ben Becker", Tabs(admin).TabPages[BenGuid].Text);
            Assert.Equal("Clara Cole", Tabs(admin).TabPages[ClaraGuid].Text);
            // Each sender's text stays in that sender's own tab.
            Assert.DoesNotContain("From Clara", Text(admin, BenGuid));
            // Brought to the foreground, with the new conversation's sound.
            Assert.True(admin.Visible);
            Assert.True(((System.Media.SoundPlayer)Field(admin, "fSoundNewChatConv")).IsLoadCompleted);
        }

        [Fact]
        public void ChatLineReachesTheAdminAndTheReplyComesBack()
        {
            var user = Window(false);
            var admin = Window(true);
            user.OpenChat(null, null, BenToken, BenSecret, true, null);
            admin.OpenChat(BenGuid, "Ben Becker", AdminToken, AdminSecret, false, null);

            Editor(user, "admin").Text = "Hi admin";
            // Sending clears the editor at once. Delivery is then awaited on the admin side.
            Call(Chat(user, "admin"), "sendButton_Click", null, EventArgs.Empty);
            Assert.Equal("", Editor(user, "admin").Text);
            Assert.True(Pump(() => Text(admin, BenGuid).Contains("Hi admin")));

            Editor(admin, BenGuid).Text = "Hi Ben";
            // Enter in the editor sends, like the button.
            Call(Chat(admin, BenGuid), "chatEditor_KeyDown", null, new KeyEventArgs(Keys.Enter));
            Assert.True(Pump(() => Text(user, "admin").Contains("Hi Ben")));
            Assert.Contains("Admin Anna (", Text(user, "admin"));
            // The reply arrives in the existing admin tab, not in a new one.
            Assert.Equal(1, Tabs(user).TabCount);
        }

        [Fact]
        public void FileSentByTheUserShowsAsLinkAndDownloads()
        {
            // A unique temporary folder, deleted at the end of the test.
            string dir = Path.Combine(Path.GetTempPath(), "rlachat-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "report.txt"), saved = Path.Combine(dir, "saved.txt");
            File.WriteAllText(file, "report body");
            var user = Window(false);
            var admin = Window(true);
            user.OpenChat(null, null, BenToken, BenSecret, false, null);
            admin.OpenChat(BenGuid, "Ben Becker", AdminToken, AdminSecret, false, null);
            // Mono's save dialog: type the path and press Save. Hung transfers are cancelled.
            Answer(form =>
            {
                // Only Mono's save dialog form is answered. The dialog behind it is reached
                // through its owner field.
                if (form.GetType().Name != "DialogForm")
                    return false;
                object dialog = Field(form, "owner");
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = saved;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
                return true;
            });
            // Any progress dialog is cancelled.
            Answer(form => form is ProgressDialog && (form.DialogResult = DialogResult.Cancel) == DialogResult.Cancel, 20000);

            Editor(user, "admin").Text = "See the report";
            // The file is sent together with the editor text, which is then cleared.
            Call(Chat(user, "admin"), "UploadFile", file);

            Assert.Equal("", Editor(user, "admin").Text);
            Assert.True(Pump(() => Text(admin, BenGuid).Contains("report.txt")));
            Assert.Contains("See the report", Text(admin, BenGuid));
            RichTextBox output = Output(admin, BenGuid);
            // 11 bytes is the length of "report body".
            Assert.Contains("File attachment file:#1 (11 bytes): report.txt", output.Text);
            // Takes a point two characters into the "file:#1" link.
            var at = output.GetPositionFromCharIndex(output.Text.IndexOf("file:#1") + 2);
            // A left mouse-up just below that point counts as a click on the link. It starts the
            // download, and the save dialog answer above gives the target path.
            Call(Chat(admin, BenGuid), "chatOutput_MouseUp", output, new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y + 2, 0));
            Assert.Equal("report body", File.ReadAllText(saved));
            // The path is stored in the registry under FileDownload.
            Assert.Equal(saved, Registry.GetValue(ChatKey, "FileDownload", null));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NoticeGoesToTheChosenUsersAfterTheRetryPrompt()
        {
            // Allows one retry and starts with an unreachable loopback address, so the first send
            // fails and shows the retry prompt.
            var web = new RLAWebClient("/rla/") { MaxRetriesOnError = 1 };
            web.SetChatServers(new List<string> { "http://127.0.0.1:1" });
            // The notice is addressed to two users, so both must get it.
            var dialog = Track(new SendMessageDialog("Admin Anna", null, new List<string> { BenGuid, ClaraGuid }, AdminToken, AdminSecret, web));
            ((RichTextBox)Field(dialog, "editor")).Text = "Class ends at 3";
            Assert.True(((Button)Field(dialog, "okButton")).Enabled);
            int prompts = 0;
            Answer(form =>
            {
                if (form.GetType().Name != "MessageBoxForm")
                    return false;
                prompts++;
                // Before the prompt returns Retry, the client is switched to the working server,
                // so the retry succeeds.
                web.SetChatServers(new List<string> { Server.Url });
                form.DialogResult = DialogResult.Retry;
                return true;
            });

            Call(dialog, "okButton_Click", null, EventArgs.Empty);

            // A single prompt, then OK, and each of the two sessions polls exactly one notice.
            Assert.Equal(1, prompts);
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            foreach (var session in new[] { new[] { BenToken, BenSecret }, new[] { ClaraToken, ClaraSecret } })
            {
                var notice = Poll(session[0], session[1]).Single();
                Assert.Equal("Class ends at 3", notice.MessageBox);
                Assert.Equal("Admin Anna", notice.SenderName);
            }
        }

        [Fact]
        public void NoticesShowInTheHistoryUntilClosed()
        {
            var user = Window(false);
            var history = Track(new MessageHistoryDisplay());
            // Admin notices are copied into the history display as they arrive.
            user.MessageMonitor.AdminMessagesArrived += (s, e) => e.Messages.ForEach(m => history.AddMessage(m.SenderName, m.Text));
            user.OpenChat(null, null, BenToken, BenSecret, false, null);
            Send(new JsonSendMessageToUsersQuery(new List<string> { BenGuid }, "Admin Anna", "First notice"), AdminToken, AdminSecret);
            Send(new JsonSendMessageToUsersQuery(new List<string> { BenGuid }, "Admin Anna", "Second notice"), AdminToken, AdminSecret);
            var panel = (Control)Field(history, "messagesPanel");

            // The two notices arrive as two message controls, in the order they were sent.
            Assert.True(Pump(() => panel.Controls.Count == 2));
            var first = (MessageControl)panel.Controls[0];
            Assert.StartsWith("From Admin Anna, ", ((Label)Field(first, "senderLabel")).Text);
            Assert.Equal("First notice", ((RichTextBox)Field(first, "messageBox")).Text);
            // Closing the first one removes it, which leaves only the second.
            Call(first, "closeButton_Click", null, EventArgs.Empty);
            Assert.Equal("Second notice", ((RichTextBox)Field(panel.Controls.Cast<Control>().Single(), "messageBox")).Text);
            history.Show();
            // Closing the shown history hides it but does not dispose it.
            history.Close();
            Assert.False(history.IsDisposed || history.Visible);
        }

        [Fact]
        public void ZoomInOutAndDefaultAreAppliedAndStored()
        {
            var user = Window(false);
            user.OpenChat(null, null, BenToken, BenSecret, false, null);

            // Each zoom level adds 0.15 to the default of 1.4, so level 1 gives 1.55 and is stored
            // as TextZoomLevel 1.
            Call(user, "menuItemTextZoomInToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(1.55f, Output(user, "admin").ZoomFactor, 2);
            Assert.Equal(1, Registry.GetValue(ChatKey, "TextZoomLevel", null));
            user.ZoomOut();
            user.ZoomOut();
            // Two steps out reach level -1: 1.4 − 0.15 = 1.25.
            Assert.Equal(1.25f, Editor(user, "admin").ZoomFactor, 2);
            // ZoomIn returns true once the top is reached, which is level 12, and the zoom-in item
            // is then disabled.
            while (!user.ZoomIn()) { }
            Assert.Equal(12, user.ZoomLevel);
            Assert.False(((ToolStripMenuItem)Field(user, "zoomInMenuItem")).Enabled);
            Call(user, "menuItemTextDefaultZoomToolStripMenuItem_Click", null, EventArgs.Empty);
            // The default resets both the zoom to 1.4 and the stored level to 0.
            Assert.Equal(1.4f, Output(user, "admin").ZoomFactor, 2);
            Assert.Equal(0, Registry.GetValue(ChatKey, "TextZoomLevel", null));
        }

        [Fact]
        public void CutCopyPasteAndSelectAllWorkOnTheEditor()
        {
            var user = Window(false);
            user.OpenChat(null, null, BenToken, BenSecret, true, null);
            var paste = (ToolStripMenuItem)Field(user, "pasteMenuItem");
            RichTextBox editor = Editor(user, "admin");
            // With an empty clipboard, opening the Edit menu disables Paste. The menu's
            // DropDownOpening handler recomputes this each time.
            Clipboard.Clear();
            Call(user, "editToolStripMenuItem_DropDownOpening", null, EventArgs.Empty);
            Assert.False(paste.Enabled);

            editor.Text = "copy me";
            Call(user, "selectAllToolStripMenuItem_Click", null, EventArgs.Empty);
            // Select all covers the 7 characters of "copy me".
            Assert.Equal(7, editor.SelectionLength);
            Call(user, "cutToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("", editor.Text);
            Call(user, "editToolStripMenuItem_DropDownOpening", null, EventArgs.Empty);
            Assert.True(paste.Enabled);
            Call(user, "pasteToolStripMenuItem_Click", null, EventArgs.Empty);
            // Pasting twice shows the clipboard is not used up.
            Call(user, "pasteToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("copy mecopy me", editor.Text);
            editor.Select(0, 4);
            Call(user, "copyToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal("copy", Clipboard.GetText());
        }

        [Fact]
        public void ConversationsMoveBetweenTabsAndWindows()
        {
            var admin = Window(true);
            admin.OpenChat(BenGuid, "Ben Becker", AdminToken, AdminSecret, true, null);
            admin.OpenChat(ClaraGuid, "Clara Cole", AdminToken, AdminSecret, true, null);
            // The config control is bound to the admin window, whose conversations it moves.
            var config = new ChatConfigControl { MainChatWindow = admin };
            var windowed = (CheckBox)Field(config, "windowedConversationsCheckBox");
            var splitWindows = (IDictionary)Field(admin, "fChatWindows");

            // Windowed mode puts each of the two conversations into its own visible form and hides
            // the main window.
            windowed.Checked = true;
            config.ApplySettings();
            Assert.Equal(2, splitWindows.Count);
            Assert.All(splitWindows.Values.Cast<Form>(), w => Assert.True(w.Visible));
            Assert.False(admin.Visible);

            // Turning it off closes those forms, shows the main window again and puts each tab's
            // content control, kept in its Tag, back into the tab page.
            windowed.Checked = false;
            config.ApplySettings();
            Assert.Equal(0, splitWindows.Count);
            Assert.True(admin.Visible);
            foreach (TabPage page in Tabs(admin).TabPages)
                Assert.Same(page, ((Control)page.Tag).Parent);
        }

        [Fact]
        public void ChatOptionsAreSavedAndLoadedThroughTheRegistry()
        {
            // Only the windowed box is checked, so the registry should get 0, 0, 0, 1.
            var config = new ChatConfigControl();
            string[] boxes = { "soundOnChatMsgCheckBox", "soundOnConversationCheckBox", "bringToForegroundCheckBox", "windowedConversationsCheckBox" };
            foreach (string box in boxes)
                ((CheckBox)Field(config, box)).Checked = box == "windowedConversationsCheckBox";

            config.ApplySettings();

            Assert.Equal(new object[] { 0, 0, 0, 1 },
                new[] { "SoundOnChatMsg", "SoundOnConversation", "BringToForeground", "WindowedConversations" }
                    .Select(name => Registry.GetValue(ChatKey, name, null)).ToArray());
            // The in-memory Settings is set to the opposite values. The reloaded control still
            // matches the registry, so it reads the registry and not this object.
            foreach (string name in new[] { "SoundOnChatMsg", "SoundOnConversation", "BringToForeground", "WindowedConversations" })
                Settings.GetType().GetProperty(name).SetValue(Settings, name != "WindowedConversations");
            var reloaded = new ChatConfigControl();
            Assert.Equal(new[] { false, false, false, true }, boxes.Select(box => ((CheckBox)Field(reloaded, box)).Checked).ToArray());
        }
    }
}
