namespace Asn1Codec
{
	/// <summary>
	/// Call proxies of 003's classes: each is the one library call its callers show behind two key
	/// arguments that take no part in it.
	/// </summary>
	internal static class GeneralSettings
	{
		/// <summary>The text in upper case.</summary>
		internal static string A<T>(T text, int key1, int key2) where T : class
		{
			return ((string)(object)text).ToUpper();
		}
	}
}
