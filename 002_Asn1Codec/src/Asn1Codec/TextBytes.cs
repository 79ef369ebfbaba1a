namespace Asn1Codec {
	internal sealed partial class TextBytes {
		public static byte[] GetBytes(string text, string charset) {
			System.Array bytes = BufferHelper.hs(text, charset);
			return (byte[])(object)bytes;
		}
		public static string GetString(byte[] data, string charset) {
			System.Collections.Generic.IEnumerable<char> text = BufferHelper.hT(data, charset);
			return (object)text as string;
		}
	}
}
