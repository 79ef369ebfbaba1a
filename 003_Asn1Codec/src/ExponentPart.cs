namespace Asn1Codec
{
	internal static class ExponentPart
	{
		/// <summary>Call proxy: the text as a 64-bit integer.</summary>
		internal static long ToInt64<T0>(T0 text, int key1, char key2) where T0 : class
		{
			return long.Parse((string)(object)text, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
