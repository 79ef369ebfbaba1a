// Named in the global namespace by its callers (global::ArrayCopier).

/// <summary>
/// The current time in milliseconds since 1970-01-01 UTC.
/// </summary>
internal static class ArrayCopier
{
	internal static long GetTickCount()
	{
		return (System.DateTime.UtcNow.Ticks - 621355968000000000L) / System.TimeSpan.TicksPerMillisecond;
	}
}
