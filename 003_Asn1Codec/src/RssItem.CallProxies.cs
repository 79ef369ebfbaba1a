namespace Asn1Codec
{
	internal sealed partial class RssItem
	{
		/// <summary>Call proxy: acquires the Kerberos credentials (server side when serverSide).</summary>
		internal static void InitCredentials(nsoftware.Sys.Internal.Public.Kerberos kerberos, string principal, bool serverSide, int key1, char key2)
		{
			kerberos.AcquireCredentials(principal, serverSide);
		}
	}
}
