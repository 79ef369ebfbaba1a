namespace Asn1Codec
{
	internal sealed partial class AlgorithmWithParams
	{
		/// <summary>Call proxy: the byte in the format given ("x2": two hex digits).</summary>
		internal static string ToStringValue<T0>(ref byte value, T0 format, char key1, int key2)
		{
			return value.ToString((string)(object)format);
		}
	}
}
