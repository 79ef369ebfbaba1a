namespace Asn1Codec
{
	internal sealed partial class PrivateKeyEntry
	{
		/// <summary>Call proxy: whether Kerberos credentials are kept between logons.</summary>
		internal static void ApplyKerberosCache(bool enabled, int key1, int key2)
		{
			nsoftware.Sys.Internal.Public.Kerberos.SetCacheCredentials(enabled);
		}

		/// <summary>Call proxy: the user, domain and password of the Kerberos logon.</summary>
		internal static void SetKerberosCredentials(nsoftware.Sys.Internal.Public.Kerberos kerberos, string user, string domain, string password, int key1, char key2)
		{
			kerberos.SetCredentials(user, domain, password);
		}
	}
}
