namespace Asn1Codec {
	public partial class PagedResultSet {
		/// <summary>Call proxy: inserts text into a string builder at index.</summary>
		internal static System.Text.StringBuilder n<T0, T1>(T1 builder, int index, T0 text, int key1, int key2) where T0 : class where T1 : class {
			return ((System.Text.StringBuilder)(object)builder).Insert(index, (string)(object)text);
		}
	}
}
