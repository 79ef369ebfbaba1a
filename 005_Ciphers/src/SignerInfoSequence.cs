namespace Ciphers
{
	/// <summary>
	/// Call helper for the year of a time.
	/// </summary>
	internal static class SignerInfoSequence
	{
		internal static int ReadYear(ref System.DateTime value, int key1, int key2)
		{
			return value.Year;
		}
	}
}
