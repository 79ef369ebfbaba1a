namespace Asn1Codec
{
	internal sealed partial class ByteTransforms
	{
		internal static string DecodeString<T0>(T0 text, char oldChar, char newChar, int key1, int key2) {
			return ((string)(object)text).Replace(oldChar, newChar);
		}
	}
}
