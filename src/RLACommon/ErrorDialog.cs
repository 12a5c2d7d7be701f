using System.Windows.Forms;

namespace RLACommon
{
    /// <summary>
    /// Message boxes captioned with the application title. The message is a format string that
    /// takes the given values.
    /// </summary>
    public static class ErrorDialog
    {
        public static string WindowTitle { get; set; }

        public static void ShowError(string format, params object[] args)
        {
            MessageBox.Show(FormatText(format, args), WindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string format, params object[] args)
        {
            MessageBox.Show(FormatText(format, args), WindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns true when the user chose Retry.
        /// </summary>
        public static bool ShowRetryMessage(string format, params object[] args)
        {
            return MessageBox.Show(FormatText(format, args), WindowTitle, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry;
        }

        private static string FormatText(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            return string.Format(format, args);
        }
    }
}
