namespace Asn1Codec
{
	internal static partial class ConnectionRunner
	{
		/// <summary>Call proxy: deletes the Kerberos context and frees its credentials.</summary>
		internal static void P(nsoftware.Sys.Internal.Public.Kerberos kerberos, int key1, int key2)
		{
			kerberos.Release();
		}
	}
}
