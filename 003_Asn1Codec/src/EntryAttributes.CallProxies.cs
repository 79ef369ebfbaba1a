namespace Asn1Codec
{
	internal static partial class EntryAttributes
	{
		/// <summary>Call proxy: the Kerberos realm of the name, or of the logged-on user for none.</summary>
		internal static System.IComparable s(nsoftware.Sys.Internal.Public.Kerberos kerberos, string name, char key1, int key2)
		{
			return kerberos.LookupRealm(name);
		}

		/// <summary>Call proxy: the index of the first occurrence of the character (-1 when there is none).</summary>
		internal static int IndexOfChar<T0>(T0 text, char value, int key1, char key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(value);
		}
	}
}
