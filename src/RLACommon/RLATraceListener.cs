/*
 * Sends trace output to a log file and puts a timestamp at the start of each line. The constructor
 * opens the file once. Write, WriteLine, Flush and Dispose all take fLock, so calls from several
 * threads don't mix inside one line. A listener whose file could not be opened drops all output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace RLACommon
{
    /// <summary>
    /// Writes all trace output (the "log" category of Log.WriteLine included) to a log file.
    /// </summary>
    public class RLATraceListener : TraceListener
    {
        private readonly object fLock = new object();
        private StreamWriter fWriter;
        /// <summary>
        /// True when the next Write starts a new line, so only that Write gets a timestamp:
        /// Write("a"), Write("b"), WriteLine("c") give one stamp followed by "abc" and a line
        /// break.
        /// </summary>
        private bool fLineStart = true;

        /// <summary>
        /// Full path of the file being written, or null when no file could be opened.
        /// </summary>
        public string ActiveLogFile { get; private set; }

        /// <param name="logFile">Path of the log file; null writes to
        /// "%TEMP%\&lt;program name&gt;.log".</param>
        public RLATraceListener(string logFile)
        {
            if (string.IsNullOrEmpty(logFile))
            {
                // GetEntryAssembly can return null; the file is then named RLA.log.
                string name = Assembly.GetEntryAssembly()?.GetName().Name ?? "RLA";
                logFile = Path.Combine(Path.GetTempPath(), name + ".log");
            }

            try
            {
                logFile = Path.GetFullPath(logFile);
                Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                // Append keeps the lines of earlier runs, and FileShare.ReadWrite lets other
                // processes open the file while it is held. AutoFlush passes each write to the
                // file at once.
                var stream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                fWriter = new StreamWriter(stream) { AutoFlush = true };
                ActiveLogFile = logFile;
            }
            catch (Exception)
            {
                // A bad path, missing rights or a locked file leaves the listener silent instead
                // of throwing from the constructor.
                fWriter = null;
                ActiveLogFile = null;
            }
        }

        public override void Write(string message)
        {
            lock (fLock)
            {
                if (fWriter == null)
                    return;
                if (fLineStart)
                    fWriter.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff "));
                fWriter.Write(message);
                fLineStart = false;
            }
        }

        public override void WriteLine(string message)
        {
            lock (fLock)
            {
                // Write takes fLock again, which works because lock is reentrant for the same
                // thread. The message, the line break and the flag change therefore form one unit.
                Write(message);
                fWriter?.WriteLine();
                fLineStart = true;
            }
        }

        public override void Flush()
        {
            lock (fLock)
                fWriter?.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (fLock)
                {
                    fWriter?.Dispose();
                    // Cleared under the lock so that a Write racing with disposal finds null and
                    // returns instead of using a closed writer.
                    fWriter = null;
                    ActiveLogFile = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
