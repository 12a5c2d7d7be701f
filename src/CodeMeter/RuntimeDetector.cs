/*
 * Keeps one eagerly created instance that records at construction whether CheckPlatform succeeded
 * or threw PlatformNotSupportedException. It judges the runtime's presence by a process named
 * CodeMeter and by the service state queried through ServiceHelper. Under Mono both checks return
 * true without querying anything. IsWithinTickLimit compares the machine's uptime ticks with a
 * profiling limit.
 */
namespace CodeMeter
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    internal partial class RuntimeDetector
    {
        /// <summary>
        /// The static readonly initializer runs once per AppDomain under the CLR's
        /// type-initialization lock.
        /// </summary>
        private static readonly RuntimeDetector instance = new RuntimeDetector();

        private const String ProcessName = "CodeMeter";

        private Boolean cachedState;

        private Boolean cachedResult;

        private Boolean platformUnsupported;

        private Boolean initialized;

        private RuntimeDetector()
        {
            platformUnsupported = false;
            initialized = false;
            // Only PlatformNotSupportedException is caught; any other exception escapes the static
            // initializer and surfaces as TypeInitializationException on first use of the class.
            try
            {
                CheckPlatform();
                initialized = true;
            }
            catch (PlatformNotSupportedException)
            {
                platformUnsupported = true;
            }
        }

        internal static RuntimeDetector GetInstance()
        {
            return instance;
        }

        internal Boolean IsAvailable()
        {
            return CheckRuntime(false);
        }

        private void WaitForStartup()
        {
            // Blocks the calling thread for five seconds.
            Thread.Sleep(5000);
        }

        private Boolean CheckRuntime(FileInfo file)
        {
            return CheckRuntime(file, false);
        }

        private String GetLocalExecutablePath()
        {
            // An assembly loaded from the global assembly cache has no application folder to look
            // in, so an empty path is returned.
            if (Assembly.GetExecutingAssembly().GlobalAssemblyCache)
            {
                return String.Empty;
            }

            // Uri moves anything after '#' into Fragment, so it is appended back. For example,
            // C:/a#b/x.dll gives LocalPath "C:\a" plus Fragment "#b/x.dll", and the directory
            // becomes "C:\a#b".
            Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            return Path.Combine(Path.GetDirectoryName(codeBase.LocalPath + codeBase.Fragment), ServiceHelper.GetExecutableName());
        }

        private Boolean IsServiceRunning(Boolean refresh, Boolean wait)
        {
            if (RuntimeDetection.IsMono())
            {
                return true;
            }

            return ServiceHelper.IsServiceRunning(refresh, wait);
        }

        private Boolean IsRunning()
        {
            return IsProcessRunning();
        }

        private Boolean IsStopped()
        {
            return QueryStopped();
        }

        private Boolean IsProcessRunning()
        {
            if (RuntimeDetection.IsMono())
            {
                return true;
            }

            // GetProcessesByName expects the name without ".exe", and any match count above zero
            // counts as running.
            return Process.GetProcessesByName(ProcessName).Length != 0;
        }

        private Boolean QueryStopped()
        {
            // Always returns false, so IsStopped never reports the runtime as stopped.
            return false;
        }

        /// <summary>
        /// With no argument, a timeout of 0 is passed on to ServiceHelper.
        /// </summary>
        private Boolean WaitForService(UInt32 timeout = default)
        {
            return ServiceHelper.WaitForService(timeout);
        }

        /// <summary>
        /// Environment.TickCount wraps to negative after about 24.9 days of uptime; masking off
        /// the sign bit keeps it from 0 to Int32.MaxValue instead of sign-extending it.
        /// </summary>
        private Boolean IsWithinTickLimit()
        {
            UInt64 limit = Api.profiling.MaxTickCount;
            // Both sides are compared as UInt64. For example, a TickCount of Int32.MinValue masks
            // to 0, and -5 masks to 2147483643.
            return (UInt64)(Environment.TickCount & Int32.MaxValue) <= limit;
        }

        private enum ProbeResult
        {
            Absent = 0,
            Present = 1,
        }
    }
}
