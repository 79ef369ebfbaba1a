// The static call proxies 003 FtpSession calls under class names that stand nowhere else (each the one library call its callers show).
namespace Asn1Codec
{
	internal static class ExponentPart
	{
		/// <summary>Call proxy: the text as a 64-bit integer.</summary>
		internal static long ToInt64<T0>(T0 text, int key1, char key2) where T0 : class
		{
			return long.Parse((string)(object)text, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

namespace Asn1Codec
{
	internal static class PaddedBlock
	{
		/// <summary>Call proxy: the text from start to its end.</summary>
		internal static string SliceFrom<T0>(T0 text, int start, char key1, int key2) where T0 : class
		{
			return ((string)(object)text).Substring(start);
		}
	}

	internal static class NotationPacket
	{
		/// <summary>Call proxy: the time between two dates.</summary>
		internal static System.TimeSpan Subtract(ref System.DateTime date, System.DateTime other, int key1, char key2)
		{
			return date.Subtract(other);
		}
	}

	internal static class CharBuffer
	{
		/// <summary>Call proxy: a time span in milliseconds.</summary>
		internal static double ToMilliseconds(ref System.TimeSpan span, int key1, char key2)
		{
			return span.TotalMilliseconds;
		}
	}

	internal static class Asn1DateTimeReader
	{
		/// <summary>Call proxy: a date read in the exact format given.</summary>
		internal static System.DateTime ParseDateTime<T0, T1, T2>(T0 text, T2 format, T1 provider, char key1, char key2) where T0 : class where T1 : System.IFormatProvider where T2 : class
		{
			return System.DateTime.ParseExact((string)(object)text, (string)(object)format, provider);
		}
	}
}
