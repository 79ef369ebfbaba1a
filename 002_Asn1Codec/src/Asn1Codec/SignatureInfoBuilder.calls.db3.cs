namespace Asn1Codec
{
	internal sealed partial class SignatureInfoBuilder
	{
		internal static string FormatValue<T>(ref uint value, T format, int key1, int key2) where T : class
		{
			return value.ToString(format as string);
		}
	}
}
