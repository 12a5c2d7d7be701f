/*
 * Groups small helpers for this CodeMeter layer. It copies box information into a record and
 * provides slot accessors that convert between element counts in an ErrorReporter memory region
 * and byte sizes and that parse raw response bytes. It also includes unmanaged memory helpers,
 * pointer-width and platform queries routed through one static detector, registry root openers
 * that return null on failure, runtime detection cached at type initialization, and a GUID-tagged
 * block with a minimum buffer size.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace CodeMeter
{
	internal class BoxInfoConverter
	{
		private BoxInfoConverter()
		{
		}

		/// <summary>
		/// Scalar fields are assigned one by one. The two key arrays are copied element by element
		/// into arrays the new record must already hold, each at least as long as its source, or
		/// Array.Copy throws.
		/// </summary>
		internal static BoxInfoRecord ConvertBoxInfo(CmBoxInfo boxInfo)
		{
			BoxInfoRecord record = new BoxInfoRecord();
			record.SerialNumber = boxInfo.SerialNumber;
			record.BoxMask = boxInfo.BoxMask;
			record.MajorVersion = boxInfo.MajorVersion;
			record.MinorVersion = boxInfo.MinorVersion;
			record.BoxKeyId = boxInfo.BoxKeyId;
			record.UserKeyId = boxInfo.UserKeyId;
			Array.Copy(boxInfo.BoxPublicKey, 0, record.BoxPublicKey, 0, boxInfo.BoxPublicKey.Length);
			Array.Copy(boxInfo.SerialPublicKey, 0, record.SerialPublicKey, 0, boxInfo.SerialPublicKey.Length);
			return record;
		}
	}
	/// <summary>
	/// Register selects the memory region each accessor works on, and ElementSize, set by each
	/// subclass constructor, is the byte size of one element there; GetCount and SetCount both
	/// speak in bytes, not elements.
	/// </summary>
	internal abstract class SlotAccessor
	{
		public ErrorReporter.MemoryMap.MemoryRegion Register;

		protected int ElementSize;

		protected SlotAccessor()
		{
		}

		public abstract int GetCount();

		public abstract void SetCount(int count);

		public abstract object ParseValue(Protocol.ResponseBuffer buffer);
	}
	internal class BoxStatusAccessor : SlotAccessor
	{
		public BoxStatusAccessor()
		{
			Register = ErrorReporter.MemoryMap.MemoryRegion.BoxStatus;
			ElementSize = CodeMeter.Managing.Serializer.StatusSize;
		}

		public override int GetCount()
		{
			// The stored value is an element count, so it is scaled to bytes: 3 elements of 8
			// bytes give 24.
			return ErrorReporter.GetInstance().Memory.GetCount(Register) * ElementSize;
		}

		public override void SetCount(int count)
		{
			// The count must be stored before the size. Integer division drops any partial
			// element, so 20 bytes with ElementSize 8 store count 2 and size 16.
			ErrorReporter.GetInstance().Memory.SetCount(Register, count / ElementSize);
			ErrorReporter.GetInstance().Memory.SetSize(Register, count / ElementSize * ElementSize);
		}

		/// <summary>
		/// Only the first four bytes of the buffer are read, in machine byte order, and cast to the
		/// flags enum; a shorter buffer makes BitConverter throw.
		/// </summary>
		public override object ParseValue(Protocol.ResponseBuffer buffer)
		{
			return new CmBoxStatus
			{
				Status = (CmBoxStatus.Flags)BitConverter.ToUInt32(buffer.Data, 0)
			};
		}
	}
	internal partial class CounterAccessor : SlotAccessor
	{
		public CounterAccessor()
		{
			Register = ErrorReporter.MemoryMap.MemoryRegion.Counter;
			// The element size is taken from the serialized layout of SerialRecord rather than a
			// fixed constant.
			ElementSize = CodeMeter.Managing.Serializer.SizeOf(typeof(SerialRecord));
		}

		public override int GetCount()
		{
			return ErrorReporter.GetInstance().Memory.GetCount(Register) * ElementSize;
		}

		public override void SetCount(int count)
		{
			ErrorReporter.GetInstance().Memory.SetCount(Register, count / ElementSize);
			ErrorReporter.GetInstance().Memory.SetSize(Register, count / ElementSize * ElementSize);
		}
	}
	internal class LongValueAccessor : SlotAccessor
	{
		public LongValueAccessor()
		{
			Register = ErrorReporter.MemoryMap.MemoryRegion.LongValue;
			ElementSize = CodeMeter.Managing.Serializer.UInt64Size;
		}

		public override int GetCount()
		{
			return ErrorReporter.GetInstance().Memory.GetCount(Register) * ElementSize;
		}

		public override void SetCount(int count)
		{
			ErrorReporter.GetInstance().Memory.SetCount(Register, count / ElementSize);
			ErrorReporter.GetInstance().Memory.SetSize(Register, count / ElementSize * ElementSize);
		}

		public override object ParseValue(Protocol.ResponseBuffer buffer)
		{
			// The first eight bytes become a UInt64, returned boxed as object.
			return BitConverter.ToUInt64(buffer.Data, 0);
		}
	}
	[ComVisible(true)]
	public static class KernelInterop
	{
		private const string KernelLibrary = "kernel32.dll";

		[DllImport(KernelLibrary, CallingConvention = CallingConvention.StdCall)]
		private static extern IntPtr GetModuleHandle(IntPtr moduleName);

		[DllImport(KernelLibrary, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		private static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);

		/// <summary>
		/// Memory from AllocHGlobal is unmanaged and stays allocated until it is released with
		/// Marshal.FreeHGlobal.
		/// </summary>
		public static IntPtr AllocateMemory(int size)
		{
			return Marshal.AllocHGlobal(size);
		}

		/// <summary>
		/// Because the error flag is true, any call to this method fails at compile time.
		/// </summary>
		[Obsolete("This method is obsolete and will be removed in a future version.", true)]
		public static IntPtr ReallocateMemory(IntPtr memory, int size)
		{
			return Marshal.ReAllocHGlobal(memory, (IntPtr)size);
		}
	}
	internal abstract class ArchitectureDetector
	{
		/// <summary>
		/// This reports the operating system's width, which can be 64 even when the current process
		/// runs as 32-bit; GetProcessPointerWidth reports the process itself.
		/// </summary>
		internal ArchitectureResolver.PointerWidth GetPointerWidth()
		{
			if (!Environment.Is64BitOperatingSystem)
			{
				return ArchitectureResolver.PointerWidth.Bits32;
			}
			return ArchitectureResolver.PointerWidth.Bits64;
		}

		internal ArchitectureResolver.PointerWidth GetProcessPointerWidth()
		{
			if (!Environment.Is64BitProcess)
			{
				return ArchitectureResolver.PointerWidth.Bits32;
			}
			return ArchitectureResolver.PointerWidth.Bits64;
		}

		internal abstract ArchitectureResolver.PlatformKind GetKind();
	}
	internal static partial class ArchitectureResolver
	{
		internal enum PlatformKind
		{
			Unknown,
			Native,
			Emulated,
			Other
		}

		internal enum PointerWidth : uint
		{
			Bits32 = 32u,
			Bits64 = 64u
		}

		private partial class DefaultArchitectureDetector : ArchitectureDetector
		{
			public DefaultArchitectureDetector()
			{
			}
		}

		/// <summary>
		/// Created once by the static constructor; every Resolve method delegates to this single
		/// instance.
		/// </summary>
		private static ArchitectureDetector detector;

		static ArchitectureResolver()
		{
			detector = new DefaultArchitectureDetector();
		}

		internal static PlatformKind ResolveKind()
		{
			return detector.GetKind();
		}

		internal static PointerWidth ResolvePointerWidth()
		{
			return detector.GetPointerWidth();
		}

		internal static PointerWidth ResolveProcessPointerWidth()
		{
			return detector.GetProcessPointerWidth();
		}
	}
	internal class RegistryAccess
	{
		/// <summary>
		/// A null parent yields null instead of an exception, and the subkey is opened read-only,
		/// so writes through the returned key fail.
		/// </summary>
		internal static RegistryKey OpenSubKeyOrNull(RegistryKey parent, string subKeyName)
		{
			if (parent == null)
			{
				return null;
			}
			return parent.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree);
		}

		internal static RegistryKey OpenCurrentUserRoot()
		{
			// The 64-bit registry view is requested even from a 32-bit process. Any exception is
			// swallowed and null returned, so callers must check for null.
			try
			{
				return RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
			}
			catch (Exception)
			{
			}
			return null;
		}

		internal static RegistryKey OpenLocalMachineRoot()
		{
			try
			{
				return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
	internal static class RuntimeDetection
	{
		private static readonly bool isMono;

		private static readonly bool isSimulated;

		static RuntimeDetection()
		{
			// Mono is recognised by whether its Mono.Runtime type can be loaded; the result is
			// computed once and cached.
			isMono = Type.GetType("Mono.Runtime") != null;
			isSimulated = DetectSimulatedMode();
		}

		internal static bool IsMono()
		{
			return isMono;
		}

		internal static bool IsNotMono()
		{
			return !IsMono();
		}

		internal static bool IsSimulatedMode()
		{
			return isSimulated;
		}

		/// <summary>
		/// This always returns false, so IsSimulatedMode is always false.
		/// </summary>
		private static bool DetectSimulatedMode() => false;
	}
	internal class GuidBlock
	{
		protected Guid Identifier;

		protected uint BufferSize;

		public GuidBlock(Guid identifier, uint bufferSize)
		{
			Identifier = identifier;
			// Sizes below 1024 are raised to 1024: 512 becomes 1024, while 4096 stays 4096.
			BufferSize = bufferSize >= 1024 ? bufferSize : 1024;
		}

		public uint GetBufferSize()
		{
			return BufferSize;
		}

		/// <summary>
		/// A full-size buffer is allocated even when the stream is null and 0 is returned; Read may
		/// fill fewer than BufferSize bytes, leaving the rest zero.
		/// </summary>
		private int ReadBlock(Stream stream, out byte[] buffer)
		{
			buffer = new byte[BufferSize];
			if (stream == null)
			{
				return 0;
			}
			return stream.Read(buffer, 0, buffer.Length);
		}

		private string AppendIdentifier(string prefix)
		{
			// Format "B" wraps the hyphenated hex in braces, and ToUpper makes the hex digits
			// uppercase.
			return prefix + Identifier.ToString("B").ToUpper();
		}

		private string FormatIdentifier()
		{
			// The default format gives lowercase hyphenated hex with no braces, unlike
			// AppendIdentifier.
			return Identifier.ToString();
		}
	}
}
