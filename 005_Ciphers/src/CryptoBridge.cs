/*
 * Static helpers over .NET cryptography objects: property accessors, factories that resolve
 * algorithm names through CryptoProvider, signing, verification and RSA encryption chosen by the
 * key's runtime type, random-byte filling, byte-array sign adjustment, key-size checks, a
 * streaming transform driver and a randomized search over CipherKey ranges. Symmetric names are
 * first matched against one shared static pattern, and only its first group reaches the provider.
 * Sign and verify calls funnel into SignCore and VerifyCore. Those use the built-in CSP class when
 * the provider returns one, and otherwise cast to the library's own RSA, DSA or ECC types. Every
 * call builds a fresh algorithm object and imports the key into it.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
	sealed class CryptoBridge
	{
		/// <summary>
		/// In the pattern, group 1 holds the base name, the lookbehind-guarded group 2 holds an AES
		/// key size and the last group holds the mode. For "aes256-cbc" these are "aes", "256" and
		/// "cbc".
		/// </summary>
		private static DisposalHelper algorithmPattern = new DisposalHelper("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);
		/// <summary>
		/// Casting to uint or ulong makes &gt;&gt; shift in zeros instead of copies of the sign
		/// bit, so -8 shifted by 1 gives 2147483644 rather than -4.
		/// </summary>
		public static int ShiftRightUnsigned(int value, int shift) { var result = (int)((uint)value >> shift); return result; }
		public static long ShiftRightUnsigned(long value, int shift) { var result = (long)((ulong)value >> shift); return result; }
		public static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode) { algorithm.Mode = mode; }
		public static CipherMode GetCipherMode(SymmetricAlgorithm algorithm) { var result = algorithm.Mode; return result; }
		public static void SetPadding(SymmetricAlgorithm algorithm, PaddingMode padding) { algorithm.Padding = padding; }
		public static PaddingMode GetPadding(SymmetricAlgorithm algorithm) { var result = algorithm.Padding; return result; }
		/// <summary>
		/// CipherBase instances take the bytes through their own method. Every other algorithm uses
		/// the standard Key setter, which rejects lengths the algorithm does not allow.
		/// </summary>
		public static void SetKey(SymmetricAlgorithm algorithm, byte[] key) { if (algorithm is CipherBase) ((CipherBase)algorithm).InitVector(key); else algorithm.Key = key; }
		public static byte[] GetKey(SymmetricAlgorithm algorithm) { Object result = algorithm.Key; return (byte[])result; }
		public static void SetIV(SymmetricAlgorithm algorithm, byte[] iv) { if (algorithm is CipherBase) ((CipherBase)algorithm).SetKeyBytes(iv); else algorithm.IV = iv; }
		public static byte[] GetIV(SymmetricAlgorithm algorithm) { Object result = algorithm.IV; return (byte[])result; }
		public static void SetFeedbackSize(SymmetricAlgorithm algorithm, int size) { CipherModeBase.ConfigureKeySize<SymmetricAlgorithm>(algorithm, size, 293, 326); }
		public static int GetBlockSize(SymmetricAlgorithm algorithm) { var result = algorithm.BlockSize; return result; }
		public static int GetSymmetricKeySize(SymmetricAlgorithm algorithm) { var result = Multiplier.GetBlockSize<SymmetricAlgorithm>(algorithm, 791, '\u0357'); return result; }
		public static int GetFeedbackSize(SymmetricAlgorithm algorithm) { var result = algorithm.FeedbackSize; return result; }
		public static void SetAsymmetricKeySize(AsymmetricAlgorithm algorithm, int size) { algorithm.KeySize = size; }
		public static int GetAsymmetricKeySize(AsymmetricAlgorithm algorithm) { var result = algorithm.KeySize; return result; }
		public static int GetOutputBlockSize(ICryptoTransform transform) { var result = transform.OutputBlockSize; return result; }
		public static int GetInputBlockSize(ICryptoTransform transform) { var result = transform.InputBlockSize; return result; }
		public static int GetHashSize(HashAlgorithm algorithm) { var result = algorithm.HashSize; return result; }
		public static byte[] GetHashValue(HashAlgorithm algorithm) { var result = algorithm.Hash; return result; }
		public static void SetHmacKey(KeyedHashAlgorithm algorithm, byte[] key) { algorithm.Key = key; }
		public static byte[] GetHmacKey(KeyedHashAlgorithm algorithm) { var result = algorithm.Key; return result; }
		public static bool EqualsIgnoreCase(String first, String second) { bool result = string.Compare(first, second, StringComparison.OrdinalIgnoreCase) == 0; return result; }
		/// <summary>
		/// Type.GetType with one argument returns null rather than throwing when the
		/// assembly-qualified type cannot be loaded, so callers must check for null.
		/// </summary>
		public static Type GetAesProviderType() { Type result = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"); return result; }
		public static SymmetricAlgorithm CreateSymmetricAlgorithm(String name) 
		{
			SymmetricAlgorithm result = null;
			// Only group 1 is passed on, so size and mode suffixes in the name are dropped and the
			// caller must set Mode itself. The "as" cast yields null if the provider returns some
			// other type.
			MatchEnumerator match = (MatchEnumerator)algorithmPattern.D(name);
			if (match.HasCurrent()) {
				result = CryptoProvider.GetDefaultProvider().CreateSymmetricAlgorithm(match.GroupValue(1)) as SymmetricAlgorithm;
			} else {
				// A name the pattern does not match never reaches the provider.
				throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
			}
			return result;
		}
		public static SymmetricAlgorithm CreateSymmetricAlgorithmForMode(String name, bool managed) 
		{
			SymmetricAlgorithm result = null;
			MatchEnumerator match = (MatchEnumerator)algorithmPattern.D(name);
			if (match.HasCurrent()) {
				// Same flow as CreateSymmetricAlgorithm, except that the managed flag chooses
				// which provider builds the object.
				result = CryptoProvider.CreateProviderForMode(managed).CreateSymmetricAlgorithm(match.GroupValue(1)) as SymmetricAlgorithm;
			} else {
				throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
			}
			return result;
		}
		public static RandomNumberGenerator CreateRandomNumberGenerator(String name) { RandomNumberGenerator result = (RandomNumberGenerator)CryptoProvider.GetDefaultProvider().CreateRandomNumberGenerator(name); return result; }
		public static RandomNumberGenerator TryCreateRandomNumberGenerator(String name) 
		{
			Object o = null;
			try {
				// Only CryptographicException is swallowed, so this returns null for an unknown
				// name or a non-generator result, while other exceptions still propagate.
				o = CryptoProvider.GetDefaultProvider().CreateRandomNumberGenerator(name);
			} catch (CryptographicException) {
			}
			RandomNumberGenerator result = o as RandomNumberGenerator;
			return result;
		}
		public static HashAlgorithm CreateHashTransform(String name) 
		{
			// Unlike CreateHashAlgorithm below, which casts directly, this returns null when the
			// provider's object is not a HashAlgorithm.
			HashAlgorithm result = CryptoProvider.GetDefaultProvider().CreateHashAlgorithm(name) as HashAlgorithm;
			return result;
		}
		public static HashAlgorithm CreateHashAlgorithm(String name) { HashAlgorithm result = (HashAlgorithm)CryptoProvider.GetDefaultProvider().CreateHashAlgorithmFromInstance(name); return result; }
		public static byte[] ComputeHash(String name, byte[] data, int offset, int length) 
		{
			Object result = CreateHashTransform(name).ComputeHash(data, offset, length);
			return result as byte[];
		}
		public static byte[] ComputeHash(String name, byte[] data) 
		{
			Object result = ComputeHash(name, data, 0, data.Length);
			return (byte[])result;
		}
		public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(String name) { KeyedHashAlgorithm result = (KeyedHashAlgorithm)CryptoProvider.GetDefaultProvider().CreateKeyedHashAlgorithm(name); return result; }
		public static KeyedHashAlgorithm CreateKeyedHashAlgorithmForMode(String name, bool managed) { KeyedHashAlgorithm result = (KeyedHashAlgorithm)CryptoProvider.CreateProviderForMode(managed).CreateKeyedHashAlgorithm(name); return result; }
		public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(String name) { AsymmetricAlgorithm result = (AsymmetricAlgorithm)CryptoProvider.GetDefaultProvider().CreateAsymmetricAlgorithm(name); return result; }
		public static byte[] GenerateRandomBytes(int len) 
		{
			byte[] result = (byte[])Array.CreateInstance(typeof(byte), len);
			FillRandomBytesRange(result, 0, len);
			return result as byte[];
		}
		public static byte[] GetRandomBytes(RandomNumberGenerator rng, int length) 
		{
			byte[] bytes = (byte[])Array.CreateInstance(typeof(byte), length);
			FillRandomBytesWith(rng, bytes, 0, length);
			return (byte[])bytes;
		}
		public static void FillRandomBytes(byte[] data) { FillRandomBytesRange(data, 0, data.Length); }
		public static void FillRandomBytes(RandomNumberGenerator rng, byte[] data) { FillRandomBytesWith(rng, data, 0, data.Length); }
		/// <summary>
		/// A new generator is requested under the name "RNG" on every call; nothing is cached
		/// between calls.
		/// </summary>
		public static void FillRandomBytesRange(byte[] data, int offset, int length) { FillRandomBytesWith(TryCreateRandomNumberGenerator("RNG"), data, offset, length); }
		public static void FillRandomBytesWith(RandomNumberGenerator rng, byte[] data, int offset, int length) 
		{
			// The length is clamped to the space after offset. With a 10-byte array, offset 4 and
			// length 8, only 6 bytes are written. Filling a temporary buffer and copying it leaves
			// bytes outside the range untouched.
			length = Math.Min(length, data.Length - offset);
			byte[] buffer = (byte[])Array.CreateInstance(typeof(byte), length);
			rng.GetBytes((byte[])buffer);
			Array.Copy((byte[])buffer, (int)0, (byte[])data, (int)offset, (int)length);
		}
		public static byte[] HashAndSign(Object key, byte[] data, String alg) 
		{
			// The same name serves as both the digest name and the signature hash name, so it must
			// be one the provider and the signer both accept.
			ICryptoTransform digest = CreateHashTransform(alg);
			byte[] hash = ((HashAlgorithm)digest).ComputeHash(data);
			return (byte[])SignBytes(key, hash, alg);
		}
		public static byte[] SignBytes(Object key, byte[] data, String alg) 
		{
			byte[] result = SignWithPadding(key, data, alg, false) as byte[];
			return (byte[])result;
		}
		public static byte[] SignWithPadding(Object key, byte[] data, String alg, bool fOAEP) 
		{
			// alg doubles as the digest name, and -1 is passed as the salt length.
			byte[] result = (byte[])SignCore(key, data, alg, fOAEP, alg, -1);
			return (byte[])result;
		}
		/// <summary>
		/// Dispatch is on the boxed key type: RSAParameters, DSAParameters or EccParameters. The
		/// fOAEP, digAlg and saltLen options reach only the PaddedRsaAlgorithm path; the CSP
		/// branches ignore them. data is signed as given, so it must already be a digest.
		/// </summary>
		public static byte[] SignCore(Object key, byte[] data, String alg, bool fOAEP, String digAlg, int saltLen) 
		{
			if (key is RSAParameters) {
				var kp = CreateAsymmetricAlgorithm("RSA");
				if (kp is RSACryptoServiceProvider) {
					RSA rk = (RSACryptoServiceProvider)kp;
					rk.ImportParameters((RSAParameters)key);
					return ((RSACryptoServiceProvider)rk).SignHash(data, alg);
				} else {
					RSA rk = (PaddedRsaAlgorithm)kp;
					rk.ImportParameters((RSAParameters)key);
					return (((PaddedRsaAlgorithm)rk).SignDigestWithPadding(data, alg, fOAEP, digAlg, saltLen) as byte[]);
				}
			} else if (key is DSAParameters) {
				var kp = CreateAsymmetricAlgorithm("DSA");
				if (kp is DSACryptoServiceProvider) {
					DSA dk = (DSACryptoServiceProvider)kp;
					dk.ImportParameters((DSAParameters)key);
					return ((DSACryptoServiceProvider)dk).SignHash(data, alg);
				} else {
					// When the provider does not return the CSP type, its result is cast to
					// Asn1Codec.ManagedDsa2, and any other type throws InvalidCastException here.
					Asn1Codec.ManagedDsa2 dk = (Asn1Codec.ManagedDsa2)kp;
					dk.ImportParameters((DSAParameters)key);
					return (dk.SignHashWithAlgorithm(data, alg) as byte[]);
				}
			} else if (key is EccParameters) {
				// The ECC path has no CSP branch: the provider's result is always cast to
				// EccAlgorithmImpl.
				var kp = CreateAsymmetricAlgorithm("ECC");
				var ek = (EccAlgorithmImpl)kp;
				ek.G((EccParameters)key);
				return (ek.Jo(data) as byte[]);
			} else {
				throw new CryptographicException("Cannot use \"" + key.ToString() + "\" algorithm for data signing.");
			}
		}
		/// <summary>
		/// Hashing happens inside the try, so an unknown hash name gives false rather than an
		/// exception.
		/// </summary>
		public static bool TryVerifySignature(Object key, byte[] sig, byte[] data, String alg) 
		{
			try {
				ICryptoTransform digest = CreateHashTransform(alg);
				byte[] hash = ((HashAlgorithm)digest).ComputeHash(data);
				return VerifySignature(key, sig, hash, alg);
			} catch (CryptographicException) {
			}
			return false;
		}
		public static bool VerifySignature(Object key, byte[] sig, byte[] data, String alg) { bool result = VerifyCore(key, sig, data, alg, false, alg, -1); return result; }
		public static bool VerifyCore(Object key, byte[] sig, byte[] data, String alg, bool fOAEP, String digAlg, int saltLen) 
		{
			// Every CryptographicException inside becomes false, so a malformed key and a wrong
			// signature look the same to the caller. Any key that is neither RSAParameters nor
			// EccParameters goes to the DSA branch.
			try {
				if (key is RSAParameters) {
					var kp = CreateAsymmetricAlgorithm("RSA");
					if (kp is RSACryptoServiceProvider) {
						RSA rk = (RSACryptoServiceProvider)kp;
						rk.ImportParameters((RSAParameters)key);
						return ((RSACryptoServiceProvider)rk).VerifyHash(data, alg, sig);
					} else {
						RSA rk = (PaddedRsaAlgorithm)kp;
						rk.ImportParameters((RSAParameters)key);
						return ((PaddedRsaAlgorithm)rk).VerifyDigestByNameWithOptions(data, alg, sig, fOAEP, digAlg, saltLen);
					}
				} else if (key is EccParameters) {
					var kp = CreateAsymmetricAlgorithm("ECC");
					var ek = (EccAlgorithmImpl)kp;
					ek.G((EccParameters)key);
					return ek.J(data, sig);
				} else {
					var kp = CreateAsymmetricAlgorithm("DSA");
					if (kp is DSACryptoServiceProvider) {
						DSA dk = (DSACryptoServiceProvider)kp;
						dk.ImportParameters((DSAParameters)key);
						return ((DSACryptoServiceProvider)dk).VerifyHash(data, alg, sig);
					} else {
						Asn1Codec.ManagedDsa2 dk = (Asn1Codec.ManagedDsa2)kp;
						dk.ImportParameters((DSAParameters)key);
						return dk.VerifyHashWithAlgorithm(data, alg, sig);
					}
				}
			} catch (CryptographicException) {
			}
			return false;
		}
		public static byte[] EncryptData(Object key, byte[] data, bool fOAEP) 
		{
			// The name only feeds the error message. DSAParameters and any other key type both end
			// at the throw; only RSA keys produce output.
			String alg = "UNKNOWN";
			if (key is RSAParameters) {
				alg = "RSA";
				var kp = CreateAsymmetricAlgorithm(alg);
				if (kp is RSACryptoServiceProvider) {
					RSA rk = (RSACryptoServiceProvider)kp;
					rk.ImportParameters((RSAParameters)key);
					return ((RSACryptoServiceProvider)rk).Encrypt(data, fOAEP);
				} else {
					RSA rk = (PaddedRsaAlgorithm)kp;
					rk.ImportParameters((RSAParameters)key);
					return (((PaddedRsaAlgorithm)rk).EncryptMessage(data, fOAEP) as byte[]);
				}
			} else if (key is DSAParameters) {
				alg = "DSA";
			}
			throw new CryptographicException("Algorithm \"" + alg + "\" cannot be used to for public-key data encryption.");
		}
		public static byte[] DecryptData(Object key, byte[] data, bool fOAEP) 
		{
			// Mirrors EncryptData: only RSAParameters decrypt, and every other key type throws
			// with "DSA" or "UNKNOWN" in the message.
			String alg = "UNKNOWN";
			if (key is RSAParameters) {
				alg = "RSA";
				var kp = CreateAsymmetricAlgorithm(alg);
				if (kp is RSACryptoServiceProvider) {
					ICspAsymmetricAlgorithm rk = (RSACryptoServiceProvider)kp;
					((RSACryptoServiceProvider)rk).ImportParameters((RSAParameters)key);
					return ((RSACryptoServiceProvider)rk).Decrypt(data, fOAEP);
				} else {
					RSA rk = (PaddedRsaAlgorithm)kp;
					rk.ImportParameters((RSAParameters)key);
					return (((PaddedRsaAlgorithm)rk).DecryptMessage(data, fOAEP) as byte[]);
				}
			} else if (key is DSAParameters) {
				alg = "DSA";
			}
			throw new CryptographicException("Algorithm \"" + alg + "\" cannot be used to for public-key data decryption.");
		}
		public static byte[] ToUnsignedByteArray(CipherKey val) { byte[] result = RemoveLeadingZero(val.Yd()) as byte[]; return result; }
		/// <summary>
		/// Removes exactly one leading zero byte: {0x00,0x80,0x01} becomes {0x80,0x01}, and
		/// {0x00,0x00,0x05} becomes {0x00,0x05}. The array needs at least one byte. When nothing is
		/// removed, the same instance is returned.
		/// </summary>
		public static byte[] RemoveLeadingZero(byte[] bytes) 
		{
			if (bytes[0] == 0) {
				byte[] tmp = new byte[bytes.Length - 1];
				Array.Copy(bytes, (int)1, (byte[])tmp, (int)0, (int)((byte[])tmp).Length);
				bytes = (byte[])tmp;
			}
			byte[] result = bytes; return result;
		}
		public static byte[] ToSignedByteArray(CipherKey val) { byte[] result = AddLeadingZero(val.Yd()); return result; }
		public static byte[] AddLeadingZero(byte[] bytes) 
		{
			// byte is unsigned, so a value above 127 means the top bit is set. Prepending 0x00
			// keeps a big-endian two's-complement reading positive: {0x80,0x01} becomes
			// {0x00,0x80,0x01}.
			if (bytes[0] > 127) {
				byte[] tmp = new byte[bytes.Length + 1];
				Array.Copy(bytes, (int)0, (byte[])tmp, (int)1, (int)bytes.Length);
				tmp[0] = 0x0;
				bytes = tmp as byte[];
			}
			byte[] result = bytes; return result;
		}
		public static int GetMinKeySize(KeySizes sizes) { var result = sizes.MinSize; return result; }
		public static int GetMaxKeySize(KeySizes sizes) { var result = sizes.MaxSize; return result; }
		public static int GetKeySizeStep(KeySizes sizes) { var result = sizes.SkipSize; return result; }
		/// <summary>
		/// A size is legal if any entry holds it within MinSize..MaxSize at a whole number of steps
		/// above MinSize. With (128,256,64), 192 passes because its offset is 64, and 160 fails
		/// because its offset is 32. A step of 0 admits only MinSize, and an empty array admits
		/// nothing.
		/// </summary>
		public static bool IsValidKeySize(KeySizes[] legal, int size) 
		{
			for (int i = 0; i < legal.Length; i++) {
				KeySizes sizes = legal[i];
				if (size < GetMinKeySize(sizes) || size > GetMaxKeySize(sizes))
					continue;
				int step = GetKeySizeStep(sizes);
				int offset = size - GetMinKeySize(sizes);
				if (step == 0 ? offset == 0 : offset % step == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Always throws. The message combines the smallest minimum, the largest maximum and the
		/// first non-zero step across all entries. For {(128,256,64),(512,512,0)} it reads
		/// "multiple of 64 bits between 128 and 512".
		/// </summary>
		public static void ThrowInvalidKeySize(KeySizes[] legal) 
		{
			int minSize = 0;
			int maxSize = 0;
			int skipSize = 0;
			for (int i = 0; i < legal.Length; i++) {
				if (minSize == 0 || GetMinKeySize(legal[i]) < minSize)
					minSize = GetMinKeySize(legal[i]);
				if (maxSize == 0 || GetMaxKeySize(legal[i]) > maxSize)
					maxSize = GetMaxKeySize(legal[i]);
				if (skipSize == 0) {
					skipSize = GetKeySizeStep(legal[i]);
				}
			}
			throw new CryptographicException("Invalid key size: must be a multiple of " + skipSize + " bits between " + minSize + " and " + maxSize + ".");
		}
		/// <summary>
		/// The tail of each read (a partial block, or one whole block when the data divides evenly)
		/// is held back in outBuffer, so the last block always goes through TransformFinalBlock.
		/// With 16-byte blocks, a 40-byte read transforms 32 and holds 8. A following 5-byte read
		/// only tops the held block up to 13, and the end of the stream finalizes those 13. Empty
		/// input writes nothing and returns 0. The result is the total number of bytes written.
		/// </summary>
		public static int TransformStream(ICryptoTransform tr, StreamWrapper iostream, StreamWrapper ioout) 
		{
			int inBlockSize = GetInputBlockSize(tr);
			byte[] input = (byte[])Array.CreateInstance(typeof(byte), inBlockSize * 1000);
			byte[] outBuffer = (byte[])Array.CreateInstance(typeof(byte), inBlockSize);
			bool encoded = false;
			int len = 0, total = 0, outCount = 0, outPos = outBuffer.Length;
			// TransformBlock consumes all the input it is given, so each read fills the buffer
			// from its start.
			while ((len = iostream.ReadBlock(input, 0, input.Length)) > 0) 
			{
				int tlen = len;
				int ostart = 0;
				if (encoded) 
				{
					// A held partial block is topped up from the new data before anything else,
					// keeping byte order. If that uses up the whole read, it stays held for the
					// next read.
					if (outPos < inBlockSize) 
					{
						int left = Math.Min(tlen, inBlockSize - outPos);
						Array.Copy(input, (int)0, (byte[])outBuffer, (int)outPos, (int)left);
						tlen -= left;
						outPos += left;
						if (tlen == 0) {
							continue;
						}
						ostart = left;
					}
					// By now the held block is full: it was either full already or was just topped
					// up with data left over.
					outCount = tr.TransformBlock((byte[])outBuffer, (int)0, (int)outPos, (byte[])outBuffer, (int)0);
					ioout.WriteRange(outBuffer, 0, outCount);
					total += outCount;
					encoded = false;
				}
				// Holding back a whole block when tlen is an exact multiple keeps data for
				// TransformFinalBlock. If tlen is below one block, all of it is held and nothing
				// is transformed in this pass.
				outPos = tlen % inBlockSize;
				if (outPos == 0) {
					outPos = Math.Min(tlen, outBuffer.Length);
				}
				Array.Copy(input, ostart + tlen - outPos, outBuffer, 0, outPos);
				tlen -= outPos;
				encoded = true;
				outCount = tlen > 0 ? tr.TransformBlock(input, ostart, tlen, input, 0) : 0;
				ioout.WriteRange(input, 0, outCount);
				total += outCount;
			}
			if (encoded) {
				byte[] enc = tr.TransformFinalBlock((byte[])outBuffer, (int)0, (int)outPos);
				ioout.WriteRange(enc, 0, enc.Length);
				total += enc.Length;
			}
			return total;
		}
		private static CipherKey FindRootInRange(CipherKey low, CipherKey high, CipherKey value, CipherKey modulus) 
		{
			// When the first computed value differs from CipherKey.P, it is the only candidate and
			// is returned just when iM places it within low and high.
			CipherKey root = value.x(modulus);
			CipherKey two = CipherKey.R(2L);
			if (!object.Equals(root, CipherKey.P)) 
			{
				if (low.iM(root) > 0 || root.iM(high) > 0)
					return null;
				return root;
			}
			if (modulus.iD(0)) 
			{
				// The recursion passes a modulus and value derived from the current ones and keeps
				// the same bounds.
				return FindRootInRange(low, high, CipherKey.P.a(value).U(two).D(modulus).E(value), modulus.D(two));
			}
			low = value.a(low).U(modulus).E(low);
			if (low.iM(high) == 1)
				return null;
			// Otherwise candidates come from PrimeSieve over the adjusted range, and the first one
			// for which il(20) holds is returned.
			PrimeSieve sieve = new PrimeSieve(low, high, modulus);
			for (CipherKey candidate = sieve.Next(); candidate != null; candidate = sieve.Next()) 
			{
				if (candidate.il(20))
					return candidate;
			}
			return null;
		}
		/// <summary>
		/// Loops until it returns. Attempts 1 to 15 and 17 onward search a random window that
		/// starts between low and high and is capped at high. Attempt 16 searches the whole range
		/// once: it returns null if nothing is found, and returns the hit when a second search
		/// starting from that hit finds nothing. Otherwise it falls through to a random window.
		/// </summary>
		public static CipherKey FindRandomSquareRoot(CipherKey low, CipherKey high, CipherKey value, CipherKey modulus, Random random) 
		{
			for (int attempt = 1;; attempt++) 
			{
				CipherKey root;
				if (attempt == 16) 
				{
					root = FindRootInRange(low, high, value, modulus);
					if (root == null)
						return null;
					if (FindRootInRange(root, high, value, modulus) == null)
						return root;
				}
				CipherKey range = high.a(low);
				CipherKey start;
				// start is redrawn until iM no longer reports it greater than range.
				do {
					start = new CipherKey(range.U(), random);
				} while (start.iM(range) > 0);
				start = start.E(low);
				CipherKey end = start.E(modulus.D(CipherKey.R((long)high.U())));
				if (end.iM(high) > 0) 
				{
					end = high;
				}
				root = FindRootInRange(start, end, value, modulus);
				if (root != null)
					return root;
			}
		}
		/// <summary>
		/// Checks only the outer shape of a DER RSA public key: a SEQUENCE tag 48 whose length
		/// fits, an INTEGER tag 2 that is skipped using its one length byte, then a second INTEGER
		/// whose length fits. For {0x30,0x06,0x02,0x01,0x05,0x02,0x01,0x03}: 1+6 is at most 8, the
		/// skip lands at 5, and 6+1 is below 8, so the result is true.
		/// </summary>
		public static bool IsValidRsaPublicKeyDer(byte[] buf) 
		{
			if (buf == null || buf.Length < 6) {
				return false;
			}
			int pos = 0;
			if (buf[pos++] != 48) {
				return false;
			}
			// A length past 127 takes the long form: 129, then one length byte.
			if (buf[pos] == 129) {
				pos++;
			}
			// The left operand reads pos before the increment, so this compares the offset of the
			// length byte plus the declared length against the buffer size.
			if (pos + (buf[pos++] & 0xFF) > buf.Length) {
				return false;
			}
			if (buf[pos++] != 2) {
				return false;
			}
			pos += (buf[pos] & 0xFF) + 1;
			if (pos >= buf.Length) {
				return false;
			}
			if (buf[pos++] != 2) {
				return false;
			}
			return pos < buf.Length && pos + (buf[pos] & 0xFF) < buf.Length;
		}
		public CryptoBridge() {
		}
	}
}
