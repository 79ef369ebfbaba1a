namespace Asn1Codec
{
	internal sealed partial class StringLengthHelper
	{
		/// <summary>Call proxy: the text's length.</summary>
		internal static int LengthOf<T>(T text, int key1, int key2) where T : class
		{
			return ((string)(object)text).Length;
		}
	}
}
