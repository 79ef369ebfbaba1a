using System;
using Ciphers;

namespace Ciphers {
    internal sealed partial class BlockCipherEncryptor2 {
		internal static void RemoveListEntry<T0>(T0 list, int index, int key1, int key2) where T0 : System.Collections.ArrayList
		{
			list.RemoveAt(index);
		}
    }
}
