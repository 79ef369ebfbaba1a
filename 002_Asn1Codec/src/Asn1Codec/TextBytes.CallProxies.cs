namespace Asn1Codec {
	internal sealed partial class TextBytes {
		public static byte[] F(string text, string charset) { return GetBytes(text, charset); }
		public static string B(byte[] data, string charset) { return GetString(data, charset); }
		public static string Decode(byte[] data, string charset) { return GetString(data, charset); }
		public static byte[] Encode(string text, string charset) { return GetBytes(text, charset); }
	}
}
