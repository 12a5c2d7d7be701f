/*
 * Declares CodeMeter runtime types and member signatures: the ErrorCodes2 codes, an exception and
 * an ErrorReporter whose MemoryMap keeps a count and a size per region, two box-information
 * classes, flag and option enums with no members, and added members of the partial classes
 * CounterAccessor, ArchitectureResolver, NativeMethods2, HostProcess, RuntimeDetector and
 * ServiceHelper. The types share no state with each other. Each method here that returns a value
 * throws NotSupportedException when called, and each void method returns without effect, so no
 * call order matters.
 */
namespace CodeMeter
{
    using System;
    using System.Collections.Generic;

    // The types and members the fragments (BoxInfoConverter.cs, CmWrapper.cs, RuntimeDetector.cs,
    // ServiceHelper.cs) name, declared so that they compile; nothing calls them.

    /// <summary>
    /// Error codes of the CodeMeter runtime: the codes the wizard's wrapper and the runtime
    /// stand-in (stubs/CodeMeterRuntime) name.
    /// </summary>
    public enum ErrorCodes2
    {
        /// <summary>
        /// NoError is 0, so a default-initialized ErrorCodes2 reads as NoError, and the failure
        /// codes run from 1 to 7.
        /// </summary>
        NoError = 0,
        LibraryNotFound = 1,
        NoServerFound = 2,
        BoxNotFound = 3,
        FirmItemNotFound = 4,
        InvalidRemoteUpdate = 5,
        InvalidLicenseInformation = 6,
        CmActVirtualMachineNotAllowed = 7,
    }

    /// <summary>
    /// Declares no constructor, so it is created only through the implicit parameterless one, with
    /// Exception's default message.
    /// </summary>
    internal class CodeMeterException : Exception
    {
        internal ErrorCodes2 GetErrorCode()
        {
            throw new NotSupportedException();
        }
    }

    internal class ErrorReporter
    {
        /// <summary>
        /// Readonly, so only a constructor or field initializer of ErrorReporter can assign it.
        /// </summary>
        internal readonly MemoryMap Memory;

        internal static ErrorReporter GetInstance()
        {
            throw new NotSupportedException();
        }

        internal static void Report(ErrorCodes2 code)
        {
        }

        internal class MemoryMap
        {
            /// <summary>
            /// Region keys for MemoryMap: GetCount, SetCount and SetSize each take one of these
            /// three, so counts and sizes are addressed per region.
            /// </summary>
            internal enum MemoryRegion
            {
                BoxStatus,
                Counter,
                LongValue,
            }

            internal Int32 GetCount(MemoryRegion region)
            {
                throw new NotSupportedException();
            }

            internal void SetCount(MemoryRegion region, Int32 count)
            {
            }

            internal void SetSize(MemoryRegion region, Int32 size)
            {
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
        /// <summary>
        /// Has the same eight fields as BoxInfoRecord, with the same names, types and order, so a
        /// value can be copied across field by field. The two byte arrays stay null until they are
        /// assigned.
        /// </summary>
        public UInt32 SerialNumber;
        public UInt32 BoxMask;
        public UInt32 MajorVersion;
        public UInt32 MinorVersion;
        public UInt32 BoxKeyId;
        public UInt32 UserKeyId;
        public Byte[] BoxPublicKey;
        public Byte[] SerialPublicKey;
    }

    internal class BoxInfoRecord
    {
        public UInt32 SerialNumber;
        public UInt32 BoxMask;
        public UInt32 MajorVersion;
        public UInt32 MinorVersion;
        public UInt32 BoxKeyId;
        public UInt32 UserKeyId;
        public Byte[] BoxPublicKey;
        public Byte[] SerialPublicKey;
    }

    internal class CmBoxStatus
    {
        /// <summary>
        /// Has no named members, so Status holds raw uint values cast to Flags, and a new
        /// CmBoxStatus starts at 0.
        /// </summary>
        internal enum Flags : uint
        {
        }

        public Flags Status;
    }

    internal struct SerialRecord
    {
    }

    internal enum CmCheckEventsOption : uint
    {
    }

    internal enum ProcessStateKind
    {
    }

    internal static class Api
    {
        internal static class profiling
        {
            /// <summary>
            /// Int32.MaxValue widened to UInt64, which is 2147483647. Because it is a const, the
            /// cast is evaluated at compile time.
            /// </summary>
            internal const UInt64 MaxTickCount = (UInt64)Int32.MaxValue;
        }
    }

    internal partial class CounterAccessor
    {
        public override object ParseValue(Protocol.ResponseBuffer buffer)
        {
            throw new NotSupportedException();
        }
    }

    internal static partial class ArchitectureResolver
    {
        private partial class DefaultArchitectureDetector
        {
            internal override PlatformKind GetKind()
            {
                throw new NotSupportedException();
            }
        }
    }

    internal static partial class NativeMethods2
    {
        private static GetLastErrorCodeDelegate GetLastErrorCodeFunction()
        {
            throw new NotSupportedException();
        }

        private static CryptEciesDelegate GetCryptEciesFunction()
        {
            throw new NotSupportedException();
        }

        private static CheckEventsDelegate GetCheckEventsFunction()
        {
            throw new NotSupportedException();
        }
    }

    internal partial class HostProcess
    {
        internal static IEnumerable<HostProcess> GetAll()
        {
            throw new NotSupportedException();
        }
    }

    internal partial class RuntimeDetector
    {
        private void CheckPlatform()
        {
        }

        private Boolean CheckRuntime(Boolean wait)
        {
            throw new NotSupportedException();
        }

        private Boolean CheckRuntime(System.IO.FileInfo file, Boolean wait)
        {
            throw new NotSupportedException();
        }
    }

    internal static partial class ServiceHelper
    {
        private static Type GetServiceControllerType()
        {
            throw new NotSupportedException();
        }

        internal static Boolean IsServiceRunning(Boolean refresh, Boolean wait)
        {
            throw new NotSupportedException();
        }

        internal static Boolean WaitForService(UInt32 timeout)
        {
            throw new NotSupportedException();
        }
    }

    namespace Managing
    {
        internal static class Serializer
        {
            /// <summary>
            /// Both sizes are static readonly, so only a static constructor or initializer can set
            /// them.
            /// </summary>
            internal static readonly Int32 StatusSize;

            internal static readonly Int32 UInt64Size;

            internal static Int32 SizeOf(Type type)
            {
                throw new NotSupportedException();
            }
        }
    }
}
