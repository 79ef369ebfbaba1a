namespace Asn1Codec
{
	internal sealed partial class TextValue2
	{
		/// <summary>Call proxy: the parts as text, one after the other.</summary>
		internal static string JoinStrings(object[] parts, int key1, int key2)
		{
			return string.Concat(parts);
		}
	}
}
