using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// Call proxies over a Hashtable, each the one library call its callers show (the session
	/// cache TlsSessionCache, the name tables of FdT, MimeSource and the RSS parser).
	/// </summary>
	internal static partial class HashtableProxy
	{
		/// <summary>Stores value under key, replacing what the key held.</summary>
		internal static void w(Hashtable table, object key, object value)
		{
			table[key] = value;
		}

		/// <summary>The value stored under key, or null.</summary>
		internal static object i(Hashtable table, object key)
		{
			return table[key];
		}

		internal static int L(Hashtable table)
		{
			return table.Count;
		}

		/// <summary>An enumerator over the keys.</summary>
		internal static object y(Hashtable table)
		{
			return table.Keys.GetEnumerator();
		}
	}
}
