namespace Ciphers
{
	partial class AesKeyDeriver
	{
		internal static System.DateTime ToLocalTimeValue(ref System.DateTime time, int key1, int key2)
		{
			return time.ToLocalTime();
		}
	}
}
