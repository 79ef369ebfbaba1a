/*
 * HMAC subclass that fixes the hash name to SHA224, with an optional key. It also holds a guarded
 * KeySize setter for asymmetric algorithms and two field-only holders.
 */
using System.Security;
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class HmacSha224 : HmacAlgorithm {
		public HmacSha224() : this(null) {}
		public HmacSha224(byte[] key) : base("SHA224", key) {}
		/// <summary>
		/// Sets KeySize only when keyB XOR keyA equals 73.
		/// </summary>
		internal static void SetKeySize<T0>(T0 algorithm, int keySize, char keyA, char keyB) where T0: AsymmetricAlgorithm {
			if(((keyB ^ keyA) - 73) == 0)
				algorithm.KeySize = keySize;
		}
		internal sealed class KeyHolder {
			internal RTk Key;
		}
		internal sealed class Entry {
			internal EFX Value;
			internal int Count;
		}
	}
}
