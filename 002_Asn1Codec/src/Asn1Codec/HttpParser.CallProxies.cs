namespace Asn1Codec
{
	internal static partial class HttpParser
	{
		/// <summary>Call proxy: a number from its text.</summary>
		internal static int r(string text)
		{
			return int.Parse(text);
		}
	}
}
