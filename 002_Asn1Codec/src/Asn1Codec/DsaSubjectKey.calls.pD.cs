namespace Asn1Codec
{
	internal sealed partial class DsaSubjectKey
	{
		internal static bool ContainsText(string text, string value, short first, short second) {
		  return text.Contains(value);
		}
	}
}
