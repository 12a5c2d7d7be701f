/*
 * Each public method calls its Win32 import. When the DLL or the entry point cannot be loaded, it
 * catches just those two exception types and returns a fallback value; any other exception passes
 * on to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RLACommon
{
    /// <summary>
    /// Win32 calls used by the clients. Where a library or entry point is missing (Mono on
    /// Linux has no Shlwapi and no HideCaret/SetForegroundWindow/FlashWindow), the call does
    /// nothing and returns false, and StrFormatByteSize formats the size in managed code.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindowNative(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "FlashWindow")]
        private static extern bool FlashWindowNative(IntPtr hWnd, bool invert);

        [DllImport("user32.dll", EntryPoint = "HideCaret")]
        private static extern bool HideCaretNative(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("Shlwapi.dll", EntryPoint = "StrFormatByteSize", CharSet = CharSet.Auto)]
        private static extern long StrFormatByteSizeNative(long fileSize, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int bufferSize);

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            try { return SetForegroundWindowNative(hWnd); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { return false; }
        }

        public static bool FlashWindow(IntPtr hWnd, bool invert)
        {
            try { return FlashWindowNative(hWnd, invert); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { return false; }
        }

        public static bool HideCaret(IntPtr hWnd)
        {
            try { return HideCaretNative(hWnd); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { return false; }
        }

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            try { return SendMessageNative(hWnd, msg, wParam, lParam); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException) { return IntPtr.Zero; }
        }

        public static long StrFormatByteSize(long fileSize, StringBuilder buffer, int bufferSize)
        {
            try { return StrFormatByteSizeNative(fileSize, buffer, bufferSize); }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // Units start at KB because the loop divides before it picks a unit, and sizes
                // under 1024 keep the "<n> bytes" text.
                string[] units = { "KB", "MB", "GB", "TB", "PB", "EB" };
                string text = fileSize + " bytes";
                double size = fileSize;
                // For 1536, one division gives 1.5, shown as "1.50 KB". For 2000000, the first
                // pass gives 1953.125 and "1953 KB", and the second gives 1.907 and "1.91 MB".
                // Math.Abs lets negative sizes scale too, the loop stops at EB, and ToString uses
                // the current culture's decimal separator.
                for (int i = 0; i < units.Length && Math.Abs(size) >= 1024; i++)
                {
                    size /= 1024;
                    text = (size < 10 ? size.ToString("0.00") : size < 100 ? size.ToString("0.0") : size.ToString("0")) + " " + units[i];
                }
                // Like the native call, this keeps the text within bufferSize - 1 characters. A
                // bufferSize of 0 or less leaves an empty buffer, and the method returns a nonzero
                // value.
                buffer.Clear().Append(text.Length < bufferSize ? text : text.Substring(0, Math.Max(0, bufferSize - 1)));
                return 1;
            }
        }
    }
}
