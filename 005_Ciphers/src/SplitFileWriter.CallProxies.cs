using System;

namespace Ciphers
{
	internal sealed partial class SplitFileWriter
	{
		internal static int ToCodePoint(char high, char low, int key1, int key2)
		{
			return char.ConvertToUtf32(high, low);
		}
	}
}
