using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLAChat.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in server (seeded from data.json) on port 18793, the port in
    /// App.config, a web client with its server list, an admin session, and the default chat
    /// options in the registry.
    /// </summary>
    public abstract class ChatSession : IDisposable
    {
        protected const string BenGuid = "11111111-aaaa-4000-8000-000000000001";
        protected const string ClaraGuid = "11111111-aaaa-4000-8000-000000000002";
        protected const string BenToken = "user-token-ben", BenSecret = "user-secret-ben";
        protected const string ClaraToken = "user-token-clara", ClaraSecret = "user-secret-clara";
        protected const string ChatKey = @"HKEY_CURRENT_USER\Software\Zallevia Didactic\RLA6\Chat";

        protected readonly RlaServer.StandInServer Server;
        protected readonly RLAWebClient Web;
        protected readonly string AdminToken, AdminSecret;
        private readonly List<Form> fForms = new List<Form>();
        private readonly List<System.Windows.Forms.Timer> fTimers = new List<System.Windows.Forms.Timer>();

        protected ChatSession()
        {
            ServicePointManager.Expect100Continue = false;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            Server = new RlaServer.StandInServer(18793, dataFile, Path.Combine(Path.GetTempPath(), "rlachat-tests-files"));
            Server.Start();
            Web = new RLAWebClient("/rla/");
            string error = null;
            ServerResponse invalid = null;
            Assert.True(Web.UpdateServerLists(ref error, ref invalid), error);
            var init = Web.QueryServer<JsonInitTokenReply>(null, new JsonEventQuery("Init"), "admin.pl", null, null, null, false, ref error);
            Assert.True(init != null && init.Status == 0, error);
            AdminToken = init.Token;
            AdminSecret = init.Secret;

            SaveDefaultOptions();
        }

        private static void SaveDefaultOptions()
        {
            object settings = Settings;
            foreach (string option in new[] { "SoundOnChatMsg", "SoundOnConversation", "BringToForeground" })
                settings.GetType().GetProperty(option).SetValue(settings, true);
            settings.GetType().GetProperty("WindowedConversations").SetValue(settings, false);
            settings.GetType().GetProperty("TextZoomLevel").SetValue(settings, 0);
            Call(settings, "Save");
        }

        public void Dispose()
        {
            foreach (var timer in fTimers)
                timer.Dispose();
            foreach (var form in fForms)
            {
                (form as ChatWindow)?.StopMonitoring();
                // Under Mono without a sound device a SoundPlayer's play never ends: each one
                // spins a core until stopped, which slows every later test.
                if (form is ChatWindow)
                    foreach (string sound in new[] { "fSoundNewChatMsg", "fSoundNewChatConv" })
                        ((System.Media.SoundPlayer)Field(form, sound)).Stop();
                form.Dispose();
            }
            // A poll under way when its window closed must end at this test's server: the next
            // test's server has the same port and seeded user tokens, so the stale poll would take
            // that test's messages. Queries hold this lock while they run.
            Web.Dispose();
            object serverUse = Field(Web, "fServerUseLock");
            bool idle = false;
            Pump(() => idle || (idle = Monitor.TryEnter(serverUse)), 60000);
            if (idle)
                Monitor.Exit(serverUse);
            Server.Dispose();
            SaveDefaultOptions();
        }

        /// <summary>Globals.Settings, the chat options of RLAChat.</summary>
        protected static object Settings
        {
            get { return typeof(ChatWindow).Assembly.GetType("RLAChat.Globals").GetField("Settings").GetValue(null); }
        }

        protected ChatWindow Window(bool isAdmin)
        {
            var window = isAdmin ? new ChatWindow(null, null, Web, null, "Admin Anna", true)
                                 : new ChatWindow(null, null, Web, BenGuid, "Ben Becker", false);
            fForms.Add(window);
            return window;
        }

        protected T Track<T>(T form) where T : Form
        {
            fForms.Add(form);
            return form;
        }

        /// <summary>Runs the message loop until done() holds or the time is up.</summary>
        protected static bool Pump(Func<bool> done, int timeoutMs = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// Hands each newly opened visible form to handle (also inside modal loops); handle returns
        /// true when it dealt with the form.
        /// </summary>
        protected void Answer(Func<Form, bool> handle, int intervalMs = 100)
        {
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = intervalMs };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.Visible && !handled.Contains(form) && handle(form))
                        handled.Add(form);
            };
            fTimers.Add(timer);
            timer.Start();
        }

        protected List<JsonGetMessagesReply.Message> Poll(string token, string secret)
        {
            string error = null;
            var reply = Web.QueryServer<JsonGetMessagesReply>(null, new JsonGetMessagesQuery(), "getmessage.pl", token, secret, null, true, ref error);
            Assert.True(reply != null && reply.Status == 0, error);
            return reply.Messages ?? new List<JsonGetMessagesReply.Message>();
        }

        protected void Send(object query, string token, string secret)
        {
            string error = null;
            var reply = Web.QueryServer<JsonReply>(null, query, "sendmessage.pl", token, secret, null, true, ref error);
            Assert.True(reply != null && reply.Status == 0, error);
        }

        protected static TabControl Tabs(ChatWindow window)
        {
            return (TabControl)Field(window, "tabControl");
        }

        /// <summary>The ChatControl of the conversation with that key (user GUID or "admin").</summary>
        protected static Control Chat(ChatWindow window, string key)
        {
            TabPage page = Tabs(window).TabPages[key];
            return page == null ? null : (Control)page.Tag;
        }

        protected static RichTextBox Output(ChatWindow window, string key)
        {
            return (RichTextBox)Field(Chat(window, key), "chatOutput");
        }

        protected static RichTextBox Editor(ChatWindow window, string key)
        {
            return (RichTextBox)Field(Chat(window, key), "chatEditor");
        }

        protected static string Text(ChatWindow window, string key)
        {
            return Chat(window, key) == null ? "" : Output(window, key).Text;
        }

        protected static object Field(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var info = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                    return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        protected static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                             .Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
