namespace Ciphers
{
	internal abstract partial class BlockSizeReader
	{
		// Call helper: UTF-8, the encoding of the item files, the panel's output and the charset
		// conversions (002's twin is CryptoHelper2.SelectEncoding)
		internal static System.Text.Encoding I(int key1, int key2)
		{
			return System.Text.Encoding.UTF8;
		}

		// Call helper: the same UTF-8, for the item file writer and the Atom entry ids
		internal static System.Text.Encoding GetEncoding(int key1, int key2)
		{
			return System.Text.Encoding.UTF8;
		}
	}
}
