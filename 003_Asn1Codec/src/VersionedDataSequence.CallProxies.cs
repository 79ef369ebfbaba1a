namespace Asn1Codec
{
	internal sealed partial class VersionedDataSequence
	{
		/// <summary>Call proxy: frees the cached Kerberos credentials.</summary>
		internal static void ClearCredentialCache(char key1, int key2)
		{
			nsoftware.Sys.Internal.Public.Kerberos.ReleaseCachedCredentials();
		}
	}
}
