namespace Asn1Codec {
	sealed partial class Pkcs7SignatureReader {
		internal static bool TestFlagState(long value, int key1, int key2) {
			return System.Convert.ToBoolean(value);
		}
	}
}
