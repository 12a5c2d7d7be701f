namespace CodeMeter
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;

    /// <summary>
    /// Error codes reported by the runtime library. Only the codes these fragments and their
    /// callers name are declared.
    /// </summary>
    public enum ErrorCodes2
    {
        NoError = 0,
        LibraryNotFound = 1,
        NoServerFound = 2,
        BoxNotFound = 3,
        FirmItemNotFound = 4,
        InvalidRemoteUpdate = 5,
        InvalidLicenseInformation = 6,
        CmActVirtualMachineNotAllowed = 7,
    }

    internal class CodeMeterException : Exception
    {
        private readonly ErrorCodes2 errorCode;

        internal CodeMeterException(ErrorCodes2 errorCode)
            : base("CodeMeter error " + errorCode)
        {
            this.errorCode = errorCode;
        }

        internal ErrorCodes2 GetErrorCode()
        {
            return errorCode;
        }
    }

    /// <summary>
    /// Keeps the last reported error code and the element counts and sizes of the memory regions
    /// the slot accessors work on.
    /// </summary>
    internal class ErrorReporter
    {
        private static readonly ErrorReporter instance = new ErrorReporter();

        private static ErrorCodes2 lastError;

        internal readonly MemoryMap Memory = new MemoryMap();

        internal static ErrorReporter GetInstance()
        {
            return instance;
        }

        internal static void Report(ErrorCodes2 code)
        {
            lastError = code;
        }

        internal static ErrorCodes2 LastError
        {
            get
            {
                return lastError;
            }
        }

        internal class MemoryMap
        {
            internal enum MemoryRegion
            {
                BoxStatus,
                Counter,
                LongValue,
            }

            private readonly Dictionary<MemoryRegion, Int32> counts = new Dictionary<MemoryRegion, Int32>();

            private readonly Dictionary<MemoryRegion, Int32> sizes = new Dictionary<MemoryRegion, Int32>();

            internal Int32 GetCount(MemoryRegion region)
            {
                Int32 count;
                return counts.TryGetValue(region, out count) ? count : 0;
            }

            internal void SetCount(MemoryRegion region, Int32 count)
            {
                counts[region] = count;
            }

            internal void SetSize(MemoryRegion region, Int32 size)
            {
                sizes[region] = size;
            }
        }
    }

    internal static class Protocol
    {
        internal class ResponseBuffer
        {
            public Byte[] Data;
        }
    }

    internal class CmBoxInfo
    {
        internal const Int32 KeyLength = 32;

        public UInt32 SerialNumber;
        public UInt32 BoxMask;
        public UInt32 MajorVersion;
        public UInt32 MinorVersion;
        public UInt32 BoxKeyId;
        public UInt32 UserKeyId;
        public Byte[] BoxPublicKey = new Byte[KeyLength];
        public Byte[] SerialPublicKey = new Byte[KeyLength];
    }

    internal class BoxInfoRecord
    {
        public UInt32 SerialNumber;
        public UInt32 BoxMask;
        public UInt32 MajorVersion;
        public UInt32 MinorVersion;
        public UInt32 BoxKeyId;
        public UInt32 UserKeyId;
        public Byte[] BoxPublicKey = new Byte[CmBoxInfo.KeyLength];
        public Byte[] SerialPublicKey = new Byte[CmBoxInfo.KeyLength];
    }

    internal class CmBoxStatus
    {
        [Flags]
        internal enum Flags : uint
        {
            None = 0,
        }

        public Flags Status;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SerialRecord
    {
        public UInt32 BoxMask;
        public UInt32 SerialNumber;
    }

    internal enum CmCheckEventsOption : uint
    {
        None = 0,
    }

    internal enum ProcessStateKind
    {
        Unknown,
        Running,
        Exited,
    }

    internal static class Api
    {
        internal static class profiling
        {
            /// <summary>
            /// Environment.TickCount never exceeds Int32.MaxValue.
            /// </summary>
            internal const UInt64 MaxTickCount = (UInt64)Int32.MaxValue;
        }
    }

    internal partial class CounterAccessor
    {
        public override object ParseValue(Protocol.ResponseBuffer buffer)
        {
            // A counter is the first four bytes of the response in machine byte order.
            return BitConverter.ToUInt32(buffer.Data, 0);
        }
    }

    internal static partial class ArchitectureResolver
    {
        private partial class DefaultArchitectureDetector
        {
            internal override PlatformKind GetKind()
            {
                return RuntimeDetection.IsSimulatedMode() ? PlatformKind.Emulated : PlatformKind.Native;
            }
        }
    }

    internal static partial class NativeMethods2
    {
        private static Boolean IsWindows
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT;
            }
        }

        private static Boolean IsMac
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.MacOSX || Directory.Exists("/System/Library/CoreServices");
            }
        }

        private static Boolean Is64
        {
            get
            {
                return IsLibraryLoaded();
            }
        }

        /// <summary>
        /// Picks the import for this platform and process width; an unknown platform throws.
        /// </summary>
        private static T Select<T>(T win32, T win64, T linux32, T linux64, T mac)
        {
            if (IsWindows)
            {
                return Is64 ? win64 : win32;
            }
            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
            {
                if (IsMac)
                {
                    return mac;
                }
                return Is64 ? linux64 : linux32;
            }
            throw new CodeMeterException(ErrorCodes2.LibraryNotFound);
        }

        private static GetLastErrorCodeDelegate GetLastErrorCodeFunction()
        {
            if (getLastErrorCode == null)
            {
                getLastErrorCode = Select<GetLastErrorCodeDelegate>(GetLastErrorCodeWin32, GetLastErrorCodeWin64, GetLastErrorCodeLinux32, GetLastErrorCodeLinux64, GetLastErrorCodeMac);
            }
            GetLastErrorCodeDelegate function = getLastErrorCode;
            return () => Call(() => function());
        }

        private static CryptEciesDelegate GetCryptEciesFunction()
        {
            if (cryptEcies == null)
            {
                cryptEcies = Select<CryptEciesDelegate>(CryptEciesWin32, CryptEciesWin64, CryptEciesLinux32, CryptEciesLinux64, CryptEciesMac);
            }
            CryptEciesDelegate function = cryptEcies;
            return (a, b, c, d) => Call(() => function(a, b, c, d));
        }

        private static CheckEventsDelegate GetCheckEventsFunction()
        {
            if (checkEvents == null)
            {
                checkEvents = Select<CheckEventsDelegate>(CheckEventsWin32, CheckEventsWin64, CheckEventsLinux32, CheckEventsLinux64, CheckEventsMac);
            }
            CheckEventsDelegate function = checkEvents;
            return a => Call(() => function(a));
        }

        /// <summary>
        /// A missing native library surfaces as a CodeMeterException, which the callers handle.
        /// </summary>
        private static Int32 Call(Func<Int32> call)
        {
            try
            {
                return call();
            }
            catch (DllNotFoundException)
            {
                throw new CodeMeterException(ErrorCodes2.LibraryNotFound);
            }
            catch (EntryPointNotFoundException)
            {
                throw new CodeMeterException(ErrorCodes2.LibraryNotFound);
            }
        }
    }

    internal partial class HostProcess
    {
        /// <summary>
        /// Processes that exit while being listed are left out.
        /// </summary>
        internal static IEnumerable<HostProcess> GetAll()
        {
            List<HostProcess> all = new List<HostProcess>();
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    HostProcess hostProcess = new HostProcess(p.Id);
                    hostProcess.ProcessName = p.ProcessName;
                    hostProcess.ProcessState = p.HasExited ? ProcessStateKind.Exited : ProcessStateKind.Running;
                    all.Add(hostProcess);
                }
                catch (Exception)
                {
                }
            }
            return all;
        }
    }

    internal partial class RuntimeDetector
    {
        private void CheckPlatform()
        {
            PlatformID platform = Environment.OSVersion.Platform;
            if (platform != PlatformID.Win32NT && platform != PlatformID.Unix && platform != PlatformID.MacOSX)
            {
                throw new PlatformNotSupportedException();
            }
        }

        private Boolean CheckRuntime(Boolean wait)
        {
            if (platformUnsupported || !initialized)
            {
                return false;
            }
            return CheckRuntime(new FileInfo(GetLocalExecutablePath()), wait);
        }

        /// <summary>
        /// The runtime counts as available when its service and process run; with wait set, a
        /// stopped service is given its startup time once.
        /// </summary>
        private Boolean CheckRuntime(FileInfo file, Boolean wait)
        {
            if (cachedState)
            {
                return cachedResult;
            }
            Boolean running = IsServiceRunning(true, wait) && IsRunning() && !IsStopped();
            if (!running && wait)
            {
                WaitForStartup();
                running = WaitForService() && IsRunning();
            }
            cachedResult = running;
            cachedState = running;
            return running;
        }
    }

    internal static partial class ServiceHelper
    {
        private const String ServiceName = "CodeMeter";

        private static Type GetServiceControllerType()
        {
            if (serviceControllerType == null)
            {
                if (serviceProcessAssembly == null)
                {
                    serviceProcessAssembly = Assembly.Load("System.ServiceProcess, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                }
                serviceControllerType = serviceProcessAssembly.GetType("System.ServiceProcess.ServiceController", true);
            }
            return serviceControllerType;
        }

        private static Object GetServiceController()
        {
            if (serviceController == null)
            {
                serviceController = Activator.CreateInstance(GetServiceControllerType(), ServiceName);
            }
            return serviceController;
        }

        /// <summary>
        /// True when the service runs; refresh reads the state anew, and wait allows it to be
        /// still starting.
        /// </summary>
        internal static Boolean IsServiceRunning(Boolean refresh, Boolean wait)
        {
            try
            {
                Object controller = GetServiceController();
                if (refresh)
                {
                    GetRefreshMethod().Invoke(controller, null);
                }
                ServiceControllerStatus status = (ServiceControllerStatus)GetStatusMethod().Invoke(controller, null);
                return status == ServiceControllerStatus.Running || (wait && status == ServiceControllerStatus.StartPending);
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static Boolean WaitForService(UInt32 timeout)
        {
            try
            {
                GetWaitForStatusMethod().Invoke(GetServiceController(), new Object[] { ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(timeout) });
                return IsServiceRunning(true, false);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    namespace Managing
    {
        internal static class Serializer
        {
            internal static readonly Int32 StatusSize = sizeof(UInt32);

            internal static readonly Int32 UInt64Size = sizeof(UInt64);

            internal static Int32 SizeOf(Type type)
            {
                return Marshal.SizeOf(type);
            }
        }
    }
}
