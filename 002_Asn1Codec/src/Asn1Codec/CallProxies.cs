using System;
using System.Text;
using System.Threading;
using System.Web;

namespace Asn1Codec
{
	/// <summary>Call proxies of the event queue (wait on and wake a monitor, the current thread) and of the input copy (keys and values of a table).</summary>
	internal static partial class ArrayCopyHelper
	{
		internal static bool B(object monitor, int milliseconds)
		{
			return Monitor.Wait(monitor, milliseconds);
		}

		internal static void N(object monitor)
		{
			Monitor.PulseAll(monitor);
		}

		internal static Thread T()
		{
			return Thread.CurrentThread;
		}

		internal static System.Collections.IEnumerator GetKeys(System.Collections.IDictionary table)
		{
			return table.Keys.GetEnumerator();
		}

		internal static object GetValue(System.Collections.IDictionary table, string key)
		{
			return table[key];
		}
	}

	/// <summary>Call proxies that read the code of an operation error.</summary>
	internal static partial class QuotedPrintableDecoder
	{
		internal static string e<T0>(T0 exception, int key1, int key2) where T0 : MelmeTro.MIRORELException
		{
			return exception.GetCode();
		}

		internal static string GetCode<T0>(T0 exception, int key1, int key2) where T0 : MelmeTro.MIRORELException
		{
			return exception.GetCode();
		}

		internal static string GetErrorCode<T0>(T0 exception, int key1, int key2) where T0 : MelmeTro.MIRORELException
		{
			return exception.GetCode();
		}
	}

	/// <summary>Call proxy: the encoding of a name.</summary>
	internal static partial class KeyStoreWrapper
	{
		internal static Encoding GetEncoding<T0>(T0 name)
		{
			return Encoding.GetEncoding((string)(object)name);
		}
	}

	/// <summary>Call proxy: the HTTP context of the request being served, null outside one.</summary>
	internal sealed partial class CertificateSequence
	{
		internal static HttpContext GetHttpContext(int key1, int key2)
		{
			return HttpContext.Current;
		}
	}

	/// <summary>Call proxies: the characters of a string.</summary>
	internal static partial class CharArrays
	{
		internal static char[] i<T0>(T0 text, int key1, int key2)
		{
			return ((string)(object)text).ToCharArray();
		}

		internal static char[] ToCharArray<T0>(T0 text, int key1, int key2)
		{
			return ((string)(object)text).ToCharArray();
		}
	}

	/// <summary>
	/// File times as the file classes keep them, milliseconds since 1970-01-01, and DateTime ticks.
	/// </summary>
	internal static partial class PathUtil
	{
		private const long EpochTicks = 621355968000000000L;

		internal static long TicksToTime(long ticks)
		{
			return (ticks - EpochTicks) / TimeSpan.TicksPerMillisecond;
		}

		internal static long TimeToTicks(long time)
		{
			return time * TimeSpan.TicksPerMillisecond + EpochTicks;
		}

		internal static long X(long time)
		{
			return TimeToTicks(time);
		}
	}
}
