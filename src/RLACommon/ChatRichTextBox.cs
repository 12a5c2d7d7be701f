using System;
using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// RichTextBox of the chat: instead of zooming itself on Ctrl+wheel or Ctrl+Plus/Minus it
    /// raises ZoomInEvent/ZoomOutEvent, so the window can zoom all boxes alike.
    /// </summary>
    public class ChatRichTextBox : RichTextBox
    {
        private const int WM_MOUSEWHEEL = 0x020A;

        public event EventHandler ZoomInEvent;
        public event EventHandler ZoomOutEvent;

        /// <summary>
        /// Pastes the clipboard's text without its formatting.
        /// </summary>
        public void PastePlainText()
        {
            // Mono returns null on an empty clipboard.
            IDataObject data = Clipboard.GetDataObject();
            if (data == null)
                return;

            string text = data.GetData(DataFormats.UnicodeText) as string ?? data.GetData(DataFormats.Text) as string;
            if (!string.IsNullOrEmpty(text))
                SelectedText = text;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEWHEEL && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                int delta = (short)((long)m.WParam >> 16);
                if (delta > 0)
                    ZoomInEvent?.Invoke(this, EventArgs.Empty);
                else if (delta < 0)
                    ZoomOutEvent?.Invoke(this, EventArgs.Empty);
                return;
            }
            base.WndProc(ref m);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.Oemplus:
                case Keys.Control | Keys.Add:
                    ZoomInEvent?.Invoke(this, EventArgs.Empty);
                    return true;
                case Keys.Control | Keys.OemMinus:
                case Keys.Control | Keys.Subtract:
                    ZoomOutEvent?.Invoke(this, EventArgs.Empty);
                    return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
