/*
 * HMAC subclass that fixes the hash name to SHA1, with an optional key.
 */
namespace kwo170n {
	internal sealed class HmacSha1 : HmacAlgorithm {
		public HmacSha1() : this(null) {}
		public HmacSha1(byte[] key) : base("SHA1", key) {}
	}
}
