using System;

namespace kwo170n
{
	/// <summary>
	/// The clock (the current time in milliseconds since 1970-01-01 UTC) and array copying.
	/// </summary>
	internal static partial class E
	{
		private static readonly long Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

		public static long T()
		{
			return (DateTime.UtcNow.Ticks - Epoch) / TimeSpan.TicksPerMillisecond;
		}

		public static void T(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}
}
