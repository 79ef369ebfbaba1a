using System;

namespace kwo170n
{
	/// <summary>
	/// The clock: the current time in milliseconds since 1970-01-01 UTC.
	/// </summary>
	internal static class E
	{
		private static readonly long Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

		public static long T()
		{
			return (DateTime.UtcNow.Ticks - Epoch) / TimeSpan.TicksPerMillisecond;
		}
	}
}
