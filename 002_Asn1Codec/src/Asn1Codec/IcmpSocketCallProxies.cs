using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class VersionNumber
	{
		/// <summary>Call proxy: a checksum word as an int.</summary>
		internal static int ToInt32Value(ushort value, int key1, int key2) { return Convert.ToInt32(value); }
	}

	internal sealed partial class RdnSequenceCoder
	{
		/// <summary>Call proxy: closes an ICMP handle of iphlpapi.</summary>
		internal static bool TryCloseIcmpHandle(IntPtr handle, int key1, int key2) { return IphlpLibrary.IcmpCloseHandle(handle); }
	}

	internal partial class BufferHelper
	{
		/// <summary>Call proxy: a 32-bit value written in network order at the offset.</summary>
		internal static void GJ(int value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}

	public partial class MultipleResultSet2
	{
		/// <summary>Call proxy: unmanaged memory of the size (freed by NSSystem.FreeHLocal).</summary>
		internal static IntPtr AllocateLocal(int size, int key1, int key2) { return Marshal.AllocHGlobal(size); }
	}

	internal abstract partial class ProtocolBase
	{
		/// <summary>Call proxy: the pointer's address.</summary>
		internal static long ComputeChecksum(IntPtr pointer, int key1, char key2) { return pointer.ToInt64(); }
	}

	internal static partial class RijndaelEncryptor
	{
		/// <summary>Call proxy: a pointer to the address.</summary>
		internal static IntPtr S(long address, int key1, char key2) { return new IntPtr(address); }
	}

	internal partial class TransformPipe
	{
		/// <summary>Call proxy: a memory barrier, so the worker thread sees the echo call's fields.</summary>
		internal static void ComputeBitMix(int key1, int key2) { System.Threading.Thread.MemoryBarrier(); }
	}

	public partial class JsonItem
	{
		/// <summary>Call proxy: an ICMP echo through iphlpapi.</summary>
		internal static int SendEcho(IntPtr handle, int address, byte[] data, short size, ref ip_option_information options, IntPtr reply, int replySize, int timeout, int key1, int key2)
		{
			return IphlpLibrary.IcmpSendEcho(handle, address, data, size, ref options, reply, replySize, timeout);
		}
	}

	public partial class DataSourceFactory
	{
		/// <summary>Call proxy: an ICMP echo through icmp.dll.</summary>
		internal static int SendPing(IntPtr handle, int address, byte[] data, short size, ref ip_option_information options, IntPtr reply, int replySize, int timeout, int key1, char key2)
		{
			return CICMPDLL.IcmpSendEcho(handle, address, data, size, ref options, reply, replySize, timeout);
		}
	}

	internal sealed partial class SymmetricEncryptor
	{
		/// <summary>TracerouteSession's state: the hop being probed, each hop's state, name lookups on, lookups finished, busy, the lookup callback.</summary>
		internal sealed class TraceState
		{
			internal int P;
			internal int[] s;
			internal bool Q;
			internal int v;
			internal bool r;
			internal AsyncCallback h;
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlConditionExists
	{
		/// <summary>Call proxy: the bytes at the pointer.</summary>
		internal static byte[] c(IntPtr data, short size, char key1, int key2)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy(data, bytes, 0, size);
			return bytes;
		}
	}
}

namespace MelmeTro.BeldeVio
{
	public partial class ListFormatters
	{
		/// <summary>Call proxy: two bytes at the position as a word (machine order).</summary>
		internal static ushort ReadUInt16At(byte[] buffer, int position, int key1, int key2) { return BitConverter.ToUInt16(buffer, position); }
	}
}

namespace MelmeTro.help.odata
{
	internal sealed partial class default_rst
	{
		/// <summary>Call proxy: an ICMP handle of iphlpapi.</summary>
		internal static IntPtr y(int key1, int key2) { return IphlpLibrary.IcmpCreateFile(); }
	}
}

namespace MelmeTro.Formatters
{
	internal static partial class CotFormatter
	{
		/// <summary>Call proxy: closes an ICMP handle of icmp.dll.</summary>
		internal static bool CloseIcmpHandle(IntPtr handle, int key1, int key2) { return CICMPDLL.IcmpCloseHandle(handle); }
	}
}
