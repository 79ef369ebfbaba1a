namespace Asn1Codec
{
		internal sealed partial class ExtKeyUsageCodec
		{
				internal static byte[] ExtKeyUsageTable;
		}
}
