namespace Asn1Codec
{
	internal sealed partial class DsaSubjectKey
	{
		internal static bool ContainsText(string text, string value, short first, short second) {
		  return text.Contains(value);
		}

		internal static bool ContainsText<T0, T1>(object text, object value, int key1, int key2) {
		  return ((string)text).Contains((string)value);
		}
	}
}
