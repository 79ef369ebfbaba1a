namespace Asn1Codec
{
	internal sealed partial class SubjectAltNameCodec
	{
		internal static int ConvertToInt(long value, int key1, int key2)
		{
			return System.Convert.ToInt32(value);
		}
	}
}
