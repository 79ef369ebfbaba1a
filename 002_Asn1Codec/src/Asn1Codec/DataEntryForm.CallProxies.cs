namespace Asn1Codec
{
	internal static partial class DataEntryForm
	{
		/// <summary>Call proxy: the text of a code point.</summary>
		internal static string CodePointToString(int codePoint, int key1, int key2)
		{
			return char.ConvertFromUtf32(codePoint);
		}
	}
}
