namespace Asn1Codec
{
	internal sealed partial class Formatter
	{
		/// <summary>Call proxy: format one value.</summary>
		internal static string Format<T0, T1>(T0 format, T1 value, int key1, int key2) where T0 : class
		{
			return string.Format((string)(object)format, value);
		}
	}
}
