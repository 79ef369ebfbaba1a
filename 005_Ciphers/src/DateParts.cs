namespace Ciphers
{
	/// <summary>
	/// Call helper for the minute of a time.
	/// </summary>
	internal static class DateParts
	{
		internal static int GetMinute(ref System.DateTime value, int key1, int key2)
		{
			return value.Minute;
		}
	}
}
