/*
 * Holds one cached operation entry: location, key, names and hash.
 */
namespace Ciphers {
	internal sealed class CacheEntry
	{
		public string Location = "";
		public string Key = "";
		public string ShortName = "";
		public string FullName = "";
		public string Hash = "";
	}
}
