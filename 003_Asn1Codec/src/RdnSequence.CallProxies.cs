namespace Asn1Codec
{
	internal sealed partial class RdnSequence
	{
		/// <summary>Call proxy: the expiration (seconds) of cached Kerberos credentials.</summary>
		internal static int QueryNativeStatus(short key1, char key2)
		{
			return nsoftware.Sys.Internal.Public.Kerberos.GetCredentialExpiration();
		}
	}
}
