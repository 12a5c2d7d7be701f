/*
 * Runs every window of the tests on one background STA thread that takes actions from a blocking
 * queue: Run posts a test body, waits for it, and rethrows its failure on the caller. A WinForms
 * timer owned by that thread polls the open forms, picks out the wizard's own message boxes by a
 * private msgbox_text field, records their texts in Boxes and closes them with the chosen answer.
 * Reset nulls WizardFrame's statics between tests, and Open and Close build and tear down a whole
 * wizard. Get and Call reach private members by walking up the type hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VellaZo;

namespace VellaZo.Tests
{
    /// <summary>
    /// Drives the wizard on the test thread: pumps messages with timeouts, answers message boxes
    /// (recording their texts) and reaches private members.
    /// </summary>
    static class WizardUi
    {
        /// <summary>
        /// Texts of the boxes answered since the last AnswerBoxes or Reset, in the order they were
        /// shown.
        /// </summary>
        public static readonly List<string> Boxes = new List<string>();
        static System.Windows.Forms.Timer boxTimer;
        static DialogResult answer = DialogResult.OK;
        /// <summary>
        /// Actions are consumed one at a time, in order, by the single UI thread.
        /// </summary>
        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();

        static WizardUi()
        {
            // The loop blocks until work arrives; the thread is a background thread, so it does
            // not keep the test process alive.
            Thread ui = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            // WinForms needs a single-threaded apartment, and it must be set before Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Runs a test body on the one thread that owns every window of the tests.
        /// </summary>
        public static void Run(Action body)
        {
            Exception failure = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                // The timer is created here so the UI thread owns it, and its Tick events are
                // raised from that thread's message loop.
                try { CreateTimer(); body(); }
                catch (Exception e) { failure = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e; }
                finally { done.Set(); }
            });
            // Waits two minutes (120000 ms) so that a hung body fails with a timeout rather than
            // blocking the run.
            if (!done.Wait(120000)) throw new TimeoutException("UI test body did not finish");
            // Wrapping keeps the original exception and its stack as the inner exception.
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        static void CreateTimer()
        {
            // Made once, on the first Run; Reset, AnswerBoxes and Close use this same instance.
            if (boxTimer != null) return;
            boxTimer = new System.Windows.Forms.Timer { Interval = 50 };
            boxTimer.Tick += (s, e) =>
            {
                // The forms are copied to an array because closing a box changes
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Only boxes still unanswered are taken, so a box that has not finished
                    // closing is not recorded twice on a later tick.
                    if (text != null && f.Visible && f.DialogResult == DialogResult.None)
                    {
                        Boxes.Add((string)text.GetValue(f));
                        f.DialogResult = answer;
                    }
                }
            };
        }

        /// <summary>Message boxes shown from now on are answered with <paramref name="reply"/>.</summary>
        public static void AnswerBoxes(DialogResult reply)
        {
            answer = reply;
            // Texts from earlier boxes are dropped so that each test sees only its own.
            Boxes.Clear();
            boxTimer.Start();
        }

        public static bool PumpUntil(Func<bool> done, int timeoutMs = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // DoEvents lets timer ticks and queued messages run while the caller waits; the
            // condition is checked again at the end, so false means the timeout ran out.
            while (!done() && sw.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        public static T Get<T>(object o, string name)
        {
            // Passing a Type looks up a static field; the loop climbs base types because GetField
            // does not return private fields declared on a base class.
            Type t = o as Type ?? o.GetType();
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (f != null) return (T)f.GetValue(o is Type ? null : o);
            }
            throw new MissingMemberException(name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            Type t = o as Type ?? o.GetType();
            for (; t != null; t = t.BaseType)
            {
                // DeclaredOnly checks each level once. Methods are matched by name and argument
                // count only, so the first overload with that count is the one taken.
                MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(o is Type ? null : o, args);
            }
            throw new MissingMemberException(name);
        }

        /// <summary>
        /// Clears what a previous wizard left in WizardFrame's statics, as a fresh process has it.
        /// </summary>
        public static void Reset()
        {
            boxTimer.Stop();
            Boxes.Clear();
            // These are public statics, found by GetField with its default flags.
            foreach (string n in new[] { "cl_ticket", "cl_user_gateways", "cl_targetIp", "cl_logFile", "startLang", "helpDelegate", "frame", "ticketInfo", "currentLicense", "currentServer", "currentContainer", "urlGatewayServer", "urlLicenseCentralForTicket", "codemeterRuntimeUrl" })
                typeof(WizardFrame).GetField(n).SetValue(null, null);
            WizardFrame.cl_silent = false;
            WizardFrame.calledFromFluidSIM = false;
            WizardFrame.isNavigationDirNext = true;
            WizardFrame.moveLicenseIntoLocalCmActContainer = false;
            // This dictionary is private, so it is reached through Get.
            Get<Dictionary<Control, string>>(typeof(WizardFrame), "controlToTildetextHT").Clear();
            // The table itself is kept; only its language is set back to ENUS.
            if (WizardFrame.translationTable != null)
                WizardFrame.translationTable.SetCurrentLanguage("ENUS");
        }

        /// <summary>Creates the wizard as a host program does and shows it, with the welcome page up.</summary>
        public static WizardFrame Open(params string[] args)
        {
            return Open(args, null);
        }

        public static WizardFrame Open(string[] args, WizardFrame.HelpDelegateType help)
        {
            Reset();
            WizardFrame frame = new WizardFrame(args);
            frame.HelpDelegate = help;
            frame.Show();
            // Waits up to the default 15 s for the welcome page to be shown and for the server
            // search to finish.
            PumpUntil(() => WizardFrame.welcomePage != null && WizardFrame.welcomePage.Visible && !WizardFrame.findServersWorker.IsBusy);
            return frame;
        }

        /// <summary>Closes the wizard, confirming the quit question.</summary>
        public static void Close(WizardFrame frame)
        {
            // Closing the frame asks whether to quit; Yes lets it close.
            AnswerBoxes(DialogResult.Yes);
            frame.Close();
            frame.Dispose();
            boxTimer.Stop();
        }

        public static T Page<T>(string field) where T : WizardPage
        {
            return (T)typeof(WizardFrame).GetField(field).GetValue(null);
        }

        /// <summary>
        /// Whether the page's X window is mapped, i.e. on screen; under Mono this can stay true after
        /// Visible has turned false.
        /// </summary>
        public static bool OnScreen(Control page)
        {
            // Reads Mono's internal Hwnd for the handle and returns its Mapped flag; reading
            // Handle creates the window if it does not exist yet.
            Type hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
            return (bool)hwnd.GetProperty("Mapped").GetValue(hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { page.Handle }));
        }

        public static void Click(WizardPage page, string handler)
        {
            // Calls the handler as a click would, with the page as sender and empty event
            // arguments.
            Call(page, handler, page, EventArgs.Empty);
        }
    }
}
