/*
 * Sends formatted lines to the trace listeners under the "log" category with newlines normalized,
 * and saves text to a numbered file beside the log file of the first RLATraceListener that reports
 * one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RLACommon
{
    public static class Log
    {
        // https://stackoverflow.com/questions/4089830/net-streamwriter-how-to-distinguish-between-newline-n-and-carriage-return-n
        private static readonly Regex newlineConv = new Regex(@"(?<!\r)\n", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public static void WriteLine(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(newlineConv.Replace(String.Format(format, args), "\r\n"), "log");
        }

        public static string SaveToFile(string content)
        {
            try {
                if (string.IsNullOrEmpty(content))
                    return null;
                // Without an active log file there is no folder to write to, so nothing is saved.
                string logName = IdentifyActiveLogfile();
                if(string.IsNullOrEmpty(logName))
                    return null;
                // Drops the extension, so "C:\logs\app.log" becomes "C:\logs\app". The loop then
                // tries app_1.data through app_100.data.
                string logPath = Path.Combine(Path.GetDirectoryName(logName), Path.GetFileNameWithoutExtension(logName));
                int i = 0;
                do
                {
                    i++;
                    string fullPath = string.Format("{0}_{1}.data", logPath, i);
                    // The first name that does not exist is written with the UTF-8 bytes of the
                    // content and its path is returned. If all 100 names exist, the loop ends and
                    // null is returned.
                    if(!File.Exists(fullPath))
                    {
                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                        {
                            var contentBytes = Encoding.UTF8.GetBytes(content);
                            fileStream.Write(contentBytes, 0, contentBytes.Length);
                        }
                        return fullPath;
                    }
                } while (i < 100);
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in Log.SaveToFile: " + exception.Message);
            }
            return null;
        }

        private static string IdentifyActiveLogfile()
        {
            // Listeners are checked in collection order, and the first RLATraceListener whose
            // ActiveLogFile is non-empty wins.
            foreach (var l in Trace.Listeners)
            {
                if (l is RLATraceListener && !string.IsNullOrEmpty(((RLATraceListener)l).ActiveLogFile))
                    return ((RLATraceListener)l).ActiveLogFile;
            }
            return null;
        }
    }
}
