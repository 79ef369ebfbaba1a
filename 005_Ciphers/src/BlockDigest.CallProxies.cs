namespace Ciphers
{
	internal sealed partial class BlockDigest
	{
		internal sealed class TextBuffer
		{
			internal char[] chars;
			internal int charCount;
		}
	}
}
