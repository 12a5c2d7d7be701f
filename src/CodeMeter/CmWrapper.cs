/*
 * Declares bindings to the CodeMeter runtime's native functions, with each function bound once per
 * platform library under the Cdecl convention, plus matching delegate types and static fields that
 * can hold one chosen binding. The internal wrappers get a delegate from a Get...Function accessor
 * and invoke it. They then pass the native last-error code to ErrorReporter. A CodeMeterException
 * becomes a reported error and a fallback return value. HostProcess wraps
 * System.Diagnostics.Process, either starting an executable or attaching to a running process by
 * id, and can filter an enumeration of processes by name.
 */
namespace CodeMeter
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;

    internal static partial class NativeMethods2
    {
        private const Int32 BufferSize = 256;

        /// <summary>
        /// Every import below shares this convention, so the caller clears the arguments off the
        /// stack after each native call.
        /// </summary>
        private const CallingConvention Convention = CallingConvention.Cdecl;

        private const String Library32 = "WibuCm32.dll";

        private const String Library64 = "WibuCm64.dll";

        /// <summary>
        /// The two Linux names are the same file, so only the bitness of the loading process tells
        /// the 32-bit and 64-bit builds apart.
        /// </summary>
        private const String LibraryLinux32 = "libwibucm.so";

        private const String LibraryLinux64 = "libwibucm.so";

        /// <summary>
        /// Given without an extension, unlike the Windows and Linux names.
        /// </summary>
        private const String LibraryMac = "WibuCmMacX";

        /// <summary>
        /// These fields are static, so whichever binding they hold is shared by every caller in the
        /// process.
        /// </summary>
        private static RemoteUpdateDelegate remoteUpdate;

        private static RemoteUpdateBufferDelegate remoteUpdateBuffer;

        private static RemoteUpdateBufferBytesDelegate remoteUpdateBufferBytes;

        private static GetLastErrorCodeDelegate getLastErrorCode;

        private static CryptEciesDelegate cryptEcies;

        private static CheckEventsDelegate checkEvents;

        /// <summary>
        /// String arguments use the DllImport default character set, which is Ansi in C#, and the
        /// byte array goes with its length as a separate UInt32.
        /// </summary>
        [DllImport(Library32, EntryPoint = "CmListRemoteUpdate", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateWin32(String A_0, Byte[] A_1, UInt32 A_2);

        [DllImport(Library64, EntryPoint = "CmListRemoteUpdate", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateWin64(String A_0, Byte[] A_1, UInt32 A_2);

        [DllImport(LibraryLinux32, EntryPoint = "CmListRemoteUpdate", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateLinux32(String A_0, Byte[] A_1, UInt32 A_2);

        [DllImport(LibraryLinux64, EntryPoint = "CmListRemoteUpdate", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateLinux64(String A_0, Byte[] A_1, UInt32 A_2);

        [DllImport(LibraryMac, EntryPoint = "CmListRemoteUpdate", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateMac(String A_0, Byte[] A_1, UInt32 A_2);

        /// <summary>
        /// This overload takes the fourth argument as a raw IntPtr, so a caller can pass
        /// IntPtr.Zero in place of a buffer.
        /// </summary>
        [DllImport(Library32, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferWin32(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        [DllImport(Library64, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferWin64(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        [DllImport(LibraryLinux32, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferLinux32(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        [DllImport(LibraryLinux64, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferLinux64(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        [DllImport(LibraryMac, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferMac(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        /// <summary>
        /// This overload has the same entry point but passes a managed byte array as the fourth
        /// argument, pinned for the length of the call.
        /// </summary>
        [DllImport(Library32, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferWin32(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        [DllImport(Library64, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferWin64(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        [DllImport(LibraryLinux32, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferLinux32(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        [DllImport(LibraryLinux64, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferLinux64(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        [DllImport(LibraryMac, EntryPoint = "CmListRemoteUpdateBuffer", CallingConvention = Convention)]
        private static extern Int32 ListRemoteUpdateBufferMac(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        /// <summary>
        /// The wrappers below call this right after their own native call, so no other CodeMeter
        /// call may come between the two.
        /// </summary>
        [DllImport(Library32, EntryPoint = "CmGetLastErrorCode", CallingConvention = Convention)]
        private static extern Int32 GetLastErrorCodeWin32();

        [DllImport(Library64, EntryPoint = "CmGetLastErrorCode", CallingConvention = Convention)]
        private static extern Int32 GetLastErrorCodeWin64();

        [DllImport(LibraryLinux32, EntryPoint = "CmGetLastErrorCode", CallingConvention = Convention)]
        private static extern Int32 GetLastErrorCodeLinux32();

        [DllImport(LibraryLinux64, EntryPoint = "CmGetLastErrorCode", CallingConvention = Convention)]
        private static extern Int32 GetLastErrorCodeLinux64();

        [DllImport(LibraryMac, EntryPoint = "CmGetLastErrorCode", CallingConvention = Convention)]
        private static extern Int32 GetLastErrorCodeMac();

        [DllImport(Library32, EntryPoint = "CmCryptEcies", CallingConvention = Convention)]
        private static extern Int32 CryptEciesWin32(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        [DllImport(Library64, EntryPoint = "CmCryptEcies", CallingConvention = Convention)]
        private static extern Int32 CryptEciesWin64(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        [DllImport(LibraryLinux32, EntryPoint = "CmCryptEcies", CallingConvention = Convention)]
        private static extern Int32 CryptEciesLinux32(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        [DllImport(LibraryLinux64, EntryPoint = "CmCryptEcies", CallingConvention = Convention)]
        private static extern Int32 CryptEciesLinux64(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        [DllImport(LibraryMac, EntryPoint = "CmCryptEcies", CallingConvention = Convention)]
        private static extern Int32 CryptEciesMac(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        [DllImport(Library32, EntryPoint = "CmCheckEvents", CallingConvention = Convention)]
        private static extern Int32 CheckEventsWin32(UInt32 option);

        [DllImport(Library64, EntryPoint = "CmCheckEvents", CallingConvention = Convention)]
        private static extern Int32 CheckEventsWin64(UInt32 option);

        [DllImport(LibraryLinux32, EntryPoint = "CmCheckEvents", CallingConvention = Convention)]
        private static extern Int32 CheckEventsLinux32(UInt32 option);

        [DllImport(LibraryLinux64, EntryPoint = "CmCheckEvents", CallingConvention = Convention)]
        private static extern Int32 CheckEventsLinux64(UInt32 option);

        [DllImport(LibraryMac, EntryPoint = "CmCheckEvents", CallingConvention = Convention)]
        private static extern Int32 CheckEventsMac(UInt32 option);

        /// <summary>
        /// Returns true only when ArchitectureResolver reports 64-bit pointers for the current
        /// process.
        /// </summary>
        internal static Boolean IsLibraryLoaded()
        {
            return ArchitectureResolver.ResolveProcessPointerWidth() == ArchitectureResolver.PointerWidth.Bits64;
        }

        /// <summary>
        /// Returns the same kind of number on both paths, because a CodeMeterException raised while
        /// getting or invoking the delegate is reported and its code is returned as Int32.
        /// </summary>
        internal static Int32 GetLastErrorCode()
        {
            try
            {
                return GetLastErrorCodeFunction().Invoke();
            }
            catch (CodeMeterException e)
            {
                ErrorReporter.Report(e.GetErrorCode());
                return (Int32)e.GetErrorCode();
            }
        }

        internal static Int32 CryptEcies(Byte[] data, Byte[] key)
        {
            try
            {
                // Lengths come from the arrays and are cast to UInt32. A null data or key throws
                // NullReferenceException here, which the catch below does not handle because it
                // only catches CodeMeterException.
                Int32 result = GetCryptEciesFunction().Invoke(data, (UInt32)data.Length, key, (UInt32)key.Length);
                // The last error is read and passed to ErrorReporter after every call, successful
                // or not, while the native result is returned unchanged.
                ErrorReporter.Report((ErrorCodes2)GetLastErrorCode());
                return result;
            }
            catch (CodeMeterException e)
            {
                ErrorReporter.Report(e.GetErrorCode());
                // A CodeMeterException gives 0 as the result after it has been reported.
                return 0;
            }
        }

        internal static CmCheckEventsOption CheckEvents(CmCheckEventsOption option)
        {
            try
            {
                // The option goes to native code as UInt32, and the returned Int32 is cast back to
                // the enum without validation, so unnamed bit combinations pass through.
                Int32 result = GetCheckEventsFunction().Invoke((UInt32)option);
                ErrorReporter.Report((ErrorCodes2)GetLastErrorCode());
                return (CmCheckEventsOption)result;
            }
            catch (CodeMeterException e)
            {
                ErrorReporter.Report(e.GetErrorCode());
                // On failure this returns the enum's zero value.
                return default(CmCheckEventsOption);
            }
        }

        /// <summary>
        /// Each delegate mirrors its extern signature, so one field can hold the Win32, Win64,
        /// Linux or Mac variant.
        /// </summary>
        private delegate Int32 RemoteUpdateDelegate(String A_0, Byte[] A_1, UInt32 A_2);

        private delegate Int32 RemoteUpdateBufferDelegate(UInt32 A_0, Byte[] A_1, UInt32 A_2, IntPtr A_3, UInt32 A_4);

        private delegate Int32 RemoteUpdateBufferBytesDelegate(UInt32 A_0, Byte[] A_1, UInt32 A_2, Byte[] A_3, UInt32 A_4);

        private delegate Int32 GetLastErrorCodeDelegate();

        private delegate Int32 CryptEciesDelegate(Byte[] data, UInt32 dataLength, Byte[] key, UInt32 keyLength);

        private delegate Int32 CheckEventsDelegate(UInt32 option);
    }

    internal partial class HostProcess
    {
        private Process process;

        private Int32 id;

        private String processName;

        private ProcessStateKind processState;

        /// <summary>
        /// This constructor leaves Id, ProcessName and ProcessState at their defaults.
        /// </summary>
        private HostProcess(String fileName)
        {
            process = Process.Start(fileName);
        }

        private HostProcess(Int32 processId)
        {
            // Id is assigned before the lookup, and GetProcessById throws if no process has that
            // id, so no object is returned for a missing process.
            Id = processId;
            process = Process.GetProcessById(processId);
        }

        internal static HostProcess Start(String fileName)
        {
            return new HostProcess(fileName);
        }

        internal Boolean HasExited
        {
            get
            {
                return process.HasExited;
            }
        }

        internal void Kill()
        {
            process.Kill();
        }

        /// <summary>
        /// The comparison uses string ==, which is ordinal and case-sensitive, so "codemeter" does
        /// not match "CodeMeter".
        /// </summary>
        internal static HostProcess[] FindByName(String name)
        {
            ProcessNameFilter filter = new ProcessNameFilter();
            filter.NameToMatch = name;
            return GetAll().Where(filter.Matches).ToArray();
        }

        internal Int32 Id
        {
            get
            {
                return id;
            }

            private set
            {
                id = value;
            }
        }

        internal String ProcessName
        {
            get
            {
                return processName;
            }

            private set
            {
                processName = value;
            }
        }

        internal ProcessStateKind ProcessState
        {
            get
            {
                return processState;
            }

            private set
            {
                processState = value;
            }
        }

        /// <summary>
        /// Holds the target name in a field so that its instance method can serve as the Where
        /// predicate.
        /// </summary>
        private sealed class ProcessNameFilter
        {
            public String NameToMatch;
            internal Boolean Matches(HostProcess candidate)
            {
                return candidate.ProcessName == NameToMatch;
            }
        }
    }
}
