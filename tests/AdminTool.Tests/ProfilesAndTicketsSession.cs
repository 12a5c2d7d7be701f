using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// AdminSession behind the login, with a way through a row of modal forms (message boxes and
    /// Mono's file dialog included) that a dialog handler opens one after another.
    /// </summary>
    public abstract class ProfilesAndTicketsSession : AdminSession
    {
        protected ProfilesAndTicketsSession()
        {
            LogIn();
        }

        /// <summary>
        /// Runs open; each step gets the shown modal forms in turn until it takes one (returns true).
        /// A taken form left open is cancelled; after 20 s every modal form is cancelled.
        /// </summary>
        protected static void Steps(Action open, params Func<Form, bool>[] steps)
        {
            Exception failure = null;
            int next = 0, ticks = 0;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList();
                    var form = next < steps.Length ? shown.LastOrDefault() : null;
                    if (form != null && failure == null)
                    {
                        try
                        {
                            if (!steps[next](form))
                                form = null;
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                        }
                        if (form != null)
                        {
                            next++;
                            Cancel(form);
                        }
                    }
                    if (++ticks > 200)
                    {
                        timer.Stop();
                        foreach (Form f in shown)
                            Cancel(f);
                    }
                };
                timer.Start();
                open();
            }
            if (failure != null)
                throw failure;
            Assert.Equal(steps.Length, next);
        }

        /// <summary>
        /// Cancels a form left open, from the message loop: closing may ask a question itself.
        /// </summary>
        private static void Cancel(Form form)
        {
            form.BeginInvoke((MethodInvoker)(() =>
            {
                if (form.Visible && form.DialogResult == DialogResult.None)
                    form.DialogResult = DialogResult.Cancel;
            }));
        }

        /// <summary>
        /// A step that presses a message box's button, e.g. "Yes".
        /// </summary>
        protected static Func<Form, bool> Press(string button)
        {
            return form =>
            {
                if (form.GetType().Name != "MessageBoxForm")
                    return false;
                form.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick();
                return true;
            };
        }

        /// <summary>
        /// A step that saves to the path in Mono's file dialog.
        /// </summary>
        protected static Func<Form, bool> SaveAs(string path)
        {
            return form =>
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                var fileDialog = form.GetType().GetField("owner", flags)?.GetValue(form) as FileDialog;
                if (fileDialog == null)
                    return false;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(fileDialog)).Text = path;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", flags).Invoke(fileDialog, new object[] { null, EventArgs.Empty });
                return true;
            };
        }

        protected static void Click(object form, string handler)
        {
            Call(form, handler, null, EventArgs.Empty);
        }

        protected static ListView List(object form, string field)
        {
            return (ListView)Field(form, field);
        }

        protected static void Select(ListView list, string text)
        {
            foreach (ListViewItem item in list.Items)
                item.Selected = item.Text == text;
        }
    }
}
