using System;
using System.Reflection;
using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// Under Mono, F1 raises HelpRequested on the focused control only and is not handed on to its
    /// form, where the dialogs handle it. Registered with Application.AddMessageFilter, this hands
    /// F1 on to the form; .NET does that itself, so the filter acts under Mono only.
    /// </summary>
    public class HelpKeyFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            Control focused = m.Msg == 0x100 && (Keys)(int)m.WParam == Keys.F1 && Type.GetType("Mono.Runtime") != null
                ? Control.FromChildHandle(m.HWnd) : null;
            Form form = focused == null ? null : focused.FindForm();
            if (form != null && form != focused)
                typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { new HelpEventArgs(Control.MousePosition) });
            return false;
        }
    }
}
