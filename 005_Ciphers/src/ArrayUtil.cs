using System;

namespace Ciphers
{
	/// <summary>
	/// Array copies and the current time in milliseconds since 1970-01-01 UTC.
	/// </summary>
	internal static class ArrayUtil
	{
		private const long EpochTicks = 621355968000000000L;

		internal static void m(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		internal static void Copy(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		internal static long GetTickCount()
		{
			return (DateTime.UtcNow.Ticks - EpochTicks) / TimeSpan.TicksPerMillisecond;
		}

		internal static long R()
		{
			return GetTickCount();
		}
	}
}
