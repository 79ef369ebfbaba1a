namespace Asn1Codec {
	public abstract partial class EventVisitorBase {
		/// <summary>Call proxy: the characters that count bytes from offset decode to.</summary>
		internal static char[] DecodeToChars<T0>(T0 encoding, byte[] data, int offset, int count, int key1, int key2) where T0 : class {
			return ((System.Text.Encoding)(object)encoding).GetChars(data, offset, count);
		}
	}
}
