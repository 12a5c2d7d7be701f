using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in server (seeded from data.json) on port 18792, the port in
    /// App.config, and a MainWindow that has opened its session as Main's window does on start.
    /// </summary>
    public abstract class AdminSession : IDisposable
    {
        protected readonly RlaServer.StandInServer Server;
        protected readonly MainWindow Window;

        protected AdminSession()
        {
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            Server = new RlaServer.StandInServer(18792, dataFile, Path.Combine(Path.GetTempPath(), "admintool-tests-files"));
            Server.Start();
            Window = new MainWindow();
            // Lists keep their selection only once their handles exist, as in the shown window.
            CreateHandles(Window);
            string error;
            Assert.True(Window.StartSession(out error), error);
        }

        private static void CreateHandles(Control control)
        {
            IntPtr handle = control.Handle;
            foreach (Control child in control.Controls)
                CreateHandles(child);
        }

        /// <summary>
        /// Starts behind the login with the reply a successful RegisterToken would give.
        /// </summary>
        protected void LogIn(bool isHomeUse = false)
        {
            Window.OnLoggedIn(new JsonRegisterTokenReply
            {
                Status = 0, ID = "RLA-ADMIN-0001", Technology = "CodeMeter", IsHomeUse = isHomeUse,
                ServerList = new JsonRegisterTokenReply.ServerFields()
            });
        }

        protected static void AssertOk(JsonReply reply, string error)
        {
            Assert.True(reply != null && reply.Status == 0, error);
        }

        /// <summary>
        /// The stand-in's state, e.g. Field(ServerState("_admin"), "Name").
        /// </summary>
        protected object ServerState(string field)
        {
            return Field(Server, field);
        }

        protected UserList Users { get { return (UserList)Field(Window, "fUsers"); } }
        protected RLAChat.ChatWindow Chat { get { return (RLAChat.ChatWindow)Field(Window, "fChatWindow"); } }

        /// <summary>
        /// Selects the items of the window's list whose name or user GUID is one of keys.
        /// </summary>
        protected void Select(string list, params string[] keys)
        {
            foreach (ListViewItem item in ((ListView)Field(Window, list)).Items)
                item.Selected = keys.Contains(item.Name) || keys.Contains((item.Tag as User)?.Guid);
        }

        /// <summary>
        /// A field of the object, public or not.
        /// </summary>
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

        protected static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Runs open, which shows a modal dialog of type T, and hands the shown dialog to act;
        /// whatever act leaves open is cancelled. Gives up after 20 s.
        /// </summary>
        protected static void WithDialog<T>(Action open, Action<T> act) where T : Form
        {
            Exception failure = null;
            bool done = false;
            int ticks = 0;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (dialog != null && !done)
                    {
                        done = true;
                        try
                        {
                            act(dialog);
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }
                        if (dialog.DialogResult == DialogResult.None)
                            dialog.DialogResult = DialogResult.Cancel;
                    }
                    else if (++ticks > 200)
                    {
                        timer.Stop();
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                            form.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                open();
            }
            if (failure != null)
                throw failure;
            Assert.True(done, typeof(T).Name + " was not shown");
        }

        /// <summary>
        /// Lets the window's message loop run until the condition holds (at most timeoutMs).
        /// </summary>
        protected static bool PumpUntil(Func<bool> condition, int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }

        public virtual void Dispose()
        {
            Window.Dispose();
            Server.Dispose();
        }
    }
}
