/*
 * HMAC subclass that fixes the hash name to RIPEMD160, with an optional key.
 */
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class HmacRipemd160 : HmacAlgorithm {
		public HmacRipemd160() : this(null) {}
		public HmacRipemd160(byte[] key) : base("RIPEMD160", key) {}
	}
}
