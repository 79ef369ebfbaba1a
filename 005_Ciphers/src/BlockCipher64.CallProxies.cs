using System;

namespace Ciphers
{
	internal sealed partial class BlockCipher64
	{
	internal static bool IsSurrogatePairs(char high, char low, int key1, int key2)
	{
		return char.IsSurrogatePair(high, low);
	}
	}
}
