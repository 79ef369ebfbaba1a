namespace Asn1Codec
{
	internal sealed partial class ZipEntry
	{
		/// <summary>Call proxy: length characters from start.</summary>
		internal static string ExtractSubstring<T0>(T0 text, int start, int length, int key1, char key2) where T0 : class
		{
			return ((string)(object)text).Substring(start, length);
		}
	}
}
