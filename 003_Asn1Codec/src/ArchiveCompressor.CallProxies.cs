namespace Asn1Codec
{
	internal sealed partial class ArchiveCompressor
	{
		/// <summary>Call proxy: the expiration (seconds) of cached Kerberos credentials.</summary>
		internal static void ApplyCredentialExpiry(int seconds, int key1, int key2)
		{
			nsoftware.Sys.Internal.Public.Kerberos.SetCredentialExpiration(seconds);
		}
	}
}
