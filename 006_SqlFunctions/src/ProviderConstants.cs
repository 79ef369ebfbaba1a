/*
 * Mutable static strings giving the product name, version and default charset name.
 */
namespace SqlFunctions
{
	internal class ProviderConstants
	{
		public static string ProductName = "EvdeFen MySQL Remoting";
		public static string ProductVersion = "5.0.0";
		public static string DefaultCharset = "utf8";
	}
}
