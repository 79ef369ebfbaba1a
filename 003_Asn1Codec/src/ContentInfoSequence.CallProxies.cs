namespace Asn1Codec
{
	internal sealed partial class ContentInfoSequence
	{
		/// <summary>Call proxy: whether Kerberos credentials are kept between logons.</summary>
		internal static bool CheckCachedCredentials(int key1, int key2)
		{
			return nsoftware.Sys.Internal.Public.Kerberos.GetCacheCredentials();
		}
	}
}
