namespace Asn1Codec
{
	internal sealed partial class RsaRawKey
	{
		internal static byte[] CachedBytes;
	}
}
