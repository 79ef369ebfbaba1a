namespace Ciphers
{
	/// <summary>
	/// Converts between DateTime ticks and milliseconds since 1970-01-01.
	/// </summary>
	internal static class EpochMilliseconds
	{
		private const long EpochTicks = 621355968000000000L;

		// ticks to milliseconds since 1970
		internal static long E(long ticks)
		{
			return (ticks - EpochTicks) / System.TimeSpan.TicksPerMillisecond;
		}

		// milliseconds since 1970 to ticks
		internal static long p(long milliseconds)
		{
			return milliseconds * System.TimeSpan.TicksPerMillisecond + EpochTicks;
		}
	}
}
