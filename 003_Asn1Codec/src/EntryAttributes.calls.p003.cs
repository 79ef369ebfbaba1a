namespace Asn1Codec
{
	internal static partial class EntryAttributes
	{
		/// <summary>Call proxy: the Kerberos realm of the name, or of the logged-on user for none.</summary>
		internal static System.IComparable s(nsoftware.Sys.Internal.Public.Kerberos kerberos, string name, char key1, int key2)
		{
			return kerberos.LookupRealm(name);
		}
	}
}
