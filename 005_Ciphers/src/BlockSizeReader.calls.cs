namespace Ciphers
{
	internal abstract partial class BlockSizeReader
	{
		// Call helper: ASCII, the encoding EncodingUtilities.EncodeAscii and the item file reader ask for
		internal static System.Text.Encoding I(int key1, int key2)
		{
			return System.Text.Encoding.ASCII;
		}
	}
}
