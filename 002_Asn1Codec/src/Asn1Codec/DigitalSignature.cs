/*
 * Signs and verifies messages in three key families: 32-byte keys with 64-byte signatures built on
 * the hash named SHA512, 57-byte keys with 114-byte signatures built on ProxyShake, and a 144-byte
 * expanded key whose signatures are 112 bytes. Most signing methods hash part of a pruned key hash
 * with the message to get a nonce, let FieldMath turn it into the first half of the signature,
 * then hash that half, the public key and the message into a challenge that FieldMath combines
 * into the second half. Each verify method recomputes the challenge with the same prefix, context
 * bytes and field order as its signing partner, so both sides must change together. All working
 * state is local to each call; the only shared data are the static prefix arrays and message
 * strings. Key generation fills the secret from a random generator and derives the public key with
 * the same hashing and pruning that signing uses.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Every method is static, so callers use the type without creating an instance.
	/// </summary>
	internal sealed class DigitalSignature
	{
		/// <summary>
		/// Length of both keys in the 32-byte family; each method of that family throws a
		/// CryptographicException for any other length before producing output.
		/// </summary>
		public const int KeySize = 32;

		/// <summary>
		/// Serves both as the 64-byte signature length of the 32-byte family and as the required
		/// length of a prehashed message in all four prehash methods.
		/// </summary>
		public const int HashSize = 64;

		/// <summary>
		/// Key length of the 57-byte family, and also the width of each slice that InternalSign and
		/// InternalVerify take from a 114-byte signature (starting at 0 and at 57).
		/// </summary>
		public const int KeyLength57 = 57;

		public const int PublicKeyLength = 114;

		/// <summary>
		/// 56 is the width of the scalar and public parts of the 144-byte expanded key and of each
		/// half of the 112-byte signature made by HashSecretKey.
		/// </summary>
		public const int HalfLength = 56;

		public const int ScalarLength = 56;

		/// <summary>
		/// 144 = 56 + 56 + 32, the three parts ExpandSecretKey lays out.
		/// </summary>
		public const int SecretKeyLength = 144;

		/// <summary>
		/// 112 = 2 × 56: the offset of the copied secret in the expanded key and the minimum
		/// signature length for HashSecretKey and CheckSecretKey.
		/// </summary>
		public const int SecondHalfOffset = 112;

		/// <summary>
		/// A longer signature buffer is accepted, but VerifyDetached demands exactly 64 bytes, so
		/// only the first 64 must be passed to it. publicKey is only fed into the challenge hash
		/// and is not compared with secretKey here; ValidateKeyPair with checkDerived does that.
		/// </summary>
		public static void SignDetached(byte[] message, int messageOffset, int messageLength, byte[] publicKey, byte[] secretKey, byte[] signature)
		{
			if (secretKey.Length != KeySize || publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}
			if (signature.Length < HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			QuadPartSet nonceScalar = new QuadPartSet();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			// The 64-byte key hash is split: bytes 0..31 are pruned below and later handed to
			// FieldMath.B, while bytes 32..63 prefix the nonce hash.
			byte[] hashedKey = sha512.ComputeHash(secretKey, 0, secretKey.Length);

			// prune the buffer: The lowest three bits of the first byte are cleared, the highest bit of the last byte is cleared, and the second highest is set.
			hashedKey[0] &= 0xF8;
			// For example a first byte 0xFF becomes 0xF8, and byte 31 of 0xFF becomes 0x7F while
			// 0x00 becomes 0x40. DerivePublicKey repeats these two steps, so they must stay
			// identical in both places.
			hashedKey[31] = (byte)((hashedKey[31] & 0x3F) | 0x40);

			// Reset after ComputeHash so the nonce hash starts empty. Its input is only key-hash
			// bytes 32..63 and the message, with no random data, so the same key and message
			// always feed the same bytes to FieldMath.
			sha512.Initialize();
			sha512.TransformBlock(hashedKey, 32, 32, hashedKey, 32);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] nonce = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(nonce);
			FieldMath.Om(ref nonceScalar, nonce);
			// compute the encoding of R, write it out
			FieldMath.h(signature, nonceScalar);

			// The challenge hashes signature bytes 0..31, the 32-byte public key and the message,
			// in that order; VerifyDetached hashes exactly this sequence, so neither side may
			// reorder it.
			sha512.Initialize();
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] challenge = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(challenge);
			// FieldMath.B is handed signature with offset 32, the challenge, the pruned key hash
			// and the nonce bytes; bytes 32..63 are where VerifyDetached later reads the scalar
			// half.
			FieldMath.B(signature, 32, challenge, hashedKey, nonce);
		}

		/// <summary>
		/// Works like SignDetached, but both hashes begin with signDomain, the context length byte
		/// and the context. It pairs with VerifyMessage, the only verify method that uses
		/// signDomain and also rejects an empty context.
		/// </summary>
		public static void SignWithContext(byte[] message, int messageOffset, int messageLength, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
		{
			if (secretKey.Length != KeySize || publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}
			// The context must hold 1 to 255 bytes, so its length always fits the single prefix
			// of one octet; an empty context throws.
			if (context.Length == 0 || context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}
			if (signature.Length < HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			QuadPartSet nonceScalar = new QuadPartSet();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			byte[] hashedKey = sha512.ComputeHash(secretKey);

			// prune the buffer: The lowest three bits of the first byte are cleared, the highest bit of the last byte is cleared, and the second highest is set.
			hashedKey[0] &= 0xF8;
			hashedKey[31] = (byte)((hashedKey[31] & 0x3F) | 0x40);

			sha512.Initialize();
			sha512.TransformBlock(signDomain, 0, signDomain.Length, signDomain, 0);
			byte[] contextLength = new byte[] { (byte)context.Length };
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			// Key-hash bytes 32..63 go after the context and before the message, so the context
			// changes the nonce as well as the challenge.
			sha512.TransformBlock(hashedKey, 32, 32, hashedKey, 32);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] nonce = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(nonce);
			FieldMath.Om(ref nonceScalar, nonce);
			FieldMath.h(signature, nonceScalar);

			// The prefix, length byte and context are hashed again for the challenge, in the order
			// VerifyMessage repeats.
			sha512.Initialize();
			sha512.TransformBlock(signDomain, 0, signDomain.Length, signDomain, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] challenge = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(challenge);
			FieldMath.B(signature, 32, challenge, hashedKey, nonce);
		}

		/// <summary>
		/// Uses the signRandom prefix and signs a 64-byte message hash instead of the raw message;
		/// unlike SignWithContext it accepts an empty context, giving a length byte of 0. Its
		/// signatures are checked by VerifyWithContext, which uses the same prefix.
		/// </summary>
		public static void SignPrehashWithContext(byte[] message, int messageOffset, int messageLength, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
		{
			if (secretKey.Length != KeySize || publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}
			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}
			if (signature.Length < HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			QuadPartSet nonceScalar = new QuadPartSet();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			byte[] messageHash;
			// With prehashed set, the slice must already be exactly 64 bytes, so a 32-byte slice
			// throws BadHashLengthMessage; otherwise the message is hashed here with the same hash
			// object.
			if (prehashed)
			{
				if (messageLength != HashSize)
				{
					throw new CryptographicException(BadHashLengthMessage);
				}
				// Copying into a fresh array lets every later step read the hash from offset 0,
				// whatever messageOffset was.
				messageHash = new byte[messageLength];
				Array.Copy(message, messageOffset, messageHash, 0, messageLength);
			}
			else
			{
				messageHash = sha512.ComputeHash(message, messageOffset, messageLength);
				// Resets the object before it is reused for the key hash.
				sha512.Initialize();
			}

			byte[] hashedKey = sha512.ComputeHash(secretKey, 0, secretKey.Length);

			// prune the buffer: The lowest three bits of the first byte are cleared, the highest bit of the last byte is cleared, and the second highest is set.
			hashedKey[0] &= 0xF8;
			hashedKey[31] = (byte)((hashedKey[31] & 0x3F) | 0x40);

			sha512.Initialize();
			sha512.TransformBlock(signRandom, 0, signRandom.Length, signRandom, 0);
			// A 256-byte context would cast to 0 here; the 255 limit above keeps the length byte
			// exact.
			byte[] contextLength = new byte[] { (byte)context.Length };
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(hashedKey, 32, 32, hashedKey, 32);
			// The final block is the 64-byte message hash, never the raw message, so
			// VerifyWithContext must build the same hash before checking.
			sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] nonce = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(nonce);
			FieldMath.Om(ref nonceScalar, nonce);
			FieldMath.h(signature, nonceScalar);

			sha512.Initialize();
			// Same prefix, length byte and context as the nonce hash, followed by signature bytes
			// 0..31 and the public key.
			sha512.TransformBlock(signRandom, 0, signRandom.Length, signRandom, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] challenge = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(challenge);
			FieldMath.B(signature, 32, challenge, hashedKey, nonce);
		}

		/// <summary>
		/// Authenticates a signature of a message.
		/// </summary>
		public static bool VerifyDetached(byte[] message, int messageOffset, int messageLength, byte[] publicKey, byte[] signature)
		{
			// Check key and signature parameter lengths
			if (publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			// Signing accepts a longer buffer, but verification requires exactly 64 bytes.
			if (signature.Length != HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			QuadPartSet publicP = new QuadPartSet();
			ProcessState signP = new ProcessState();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");

			// A signature whose last byte has any of its top three bits set, or whose scalar half is
			// not below the group order, is rejected before any hashing, as is a public key that
			// FieldMath.ON does not accept; these cases return false rather than throwing.
			if ((signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !FieldMath.ON(ref publicP, publicKey))
			{
				//Signature is invalid
				return false;
			}

			// Bytes 32..63 are the scalar half passed to FieldMath.Y; bytes 0..31 are both hashed
			// and compared with the recomputed value.
			byte[] signatureScalar = new byte[32];
			Array.Copy(signature, 32, signatureScalar, 0, 32);

			// The hash object is new, so no Initialize is needed; the order matches SignDetached's
			// challenge hash.
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] tempArray = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(tempArray);
			// FieldMath.Y gets the challenge, the public point filled by FieldMath.ON and the
			// scalar half, and FieldMath.T turns its result into the 32 bytes of bytePub.
			FieldMath.Y(ref signP, tempArray, publicP, signatureScalar);
			byte[] bytePub = new byte[32];
			FieldMath.T(bytePub, signP);
			// The signature holds only when all 32 recomputed bytes equal signature[0..31]; the
			// loop returns false at the first differing byte.
			for (int i = 0; i < 32; i++)
			{
				if (bytePub[i] != signature[i])
				{
					//Signature is invalid
					return false;
				}
			}

			//Valid signature
			return true;
		}

		/// <summary>
		/// Authenticates a signature of a message bound to a context.
		/// </summary>
		public static bool VerifyMessage(byte[] message, int messageOffset, int messageLength, byte[] context, byte[] publicKey, byte[] signature)
		{
			// Check key and signature parameter lengths
			if (publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			if (signature.Length != HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			// An empty context is rejected here as in SignWithContext; both methods share the
			// signDomain prefix.
			if (context.Length == 0 || context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}

			QuadPartSet publicP = new QuadPartSet();
			ProcessState signP = new ProcessState();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");

			if ((signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !FieldMath.ON(ref publicP, publicKey))
			{
				//Invalid
				return false;
			}

			byte[] signatureScalar = new byte[32];
			Array.Copy(signature, 32, signatureScalar, 0, 32);

			// Hashes signDomain, the length byte, the context, signature bytes 0..31, the public
			// key and the message, the order SignWithContext uses for its challenge.
			byte[] contextLength = new byte[] { (byte)context.Length };
			sha512.TransformBlock(signDomain, 0, signDomain.Length, signDomain, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] tempArray = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(tempArray);
			FieldMath.Y(ref signP, tempArray, publicP, signatureScalar);
			byte[] bytePub = new byte[32];
			FieldMath.T(bytePub, signP);
			for (int i = 0; i < 32; i++)
			{
				if (bytePub[i] != signature[i])
				{
					//Invalid
					return false;
				}
			}

			//Valid
			return true;
		}

		/// <summary>
		/// Authenticates a signature of a message bound to a context, with an optionally prehashed message.
		/// </summary>
		public static bool VerifyWithContext(byte[] message, int messageOffset, int messageLength, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			// Check key and signature parameter lengths
			if (publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			if (signature.Length != HashSize)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			// An empty context is allowed here, matching SignPrehashWithContext.
			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}

			QuadPartSet publicP = new QuadPartSet();
			ProcessState signP = new ProcessState();

			if ((signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !FieldMath.ON(ref publicP, publicKey))
			{
				//Invalid
				return false;
			}

			// The hash object is only created once the rejections above have passed, so a
			// signature rejected there returns false without any hashing.
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			byte[] messageHash;
			// Both paths end with a 64-byte messageHash, either the caller's copied slice or the
			// hash of the message, after which the object is reset for the challenge.
			if (prehashed)
			{
				if (messageLength != HashSize)
				{
					throw new CryptographicException(BadHashLengthMessage);
				}
				messageHash = new byte[messageLength];
				Array.Copy(message, messageOffset, messageHash, 0, messageLength);
			}
			else
			{
				messageHash = sha512.ComputeHash(message, messageOffset, messageLength);
				sha512.Initialize();
			}

			byte[] signatureScalar = new byte[32];
			Array.Copy(signature, 32, signatureScalar, 0, 32);

			byte[] contextLength = new byte[] { (byte)context.Length };
			// The prefix is signRandom rather than signDomain, so the challenge differs from the
			// one SignWithContext computes for the same message and context.
			sha512.TransformBlock(signRandom, 0, signRandom.Length, signRandom, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] tempArray = CryptoHelper.GetHashValue(sha512);
			FieldMath.Y(tempArray);
			FieldMath.Y(ref signP, tempArray, publicP, signatureScalar);
			byte[] bytePub = new byte[32];
			FieldMath.T(bytePub, signP);
			for (int i = 0; i < 32; i++)
			{
				if (bytePub[i] != signature[i])
				{
					//Invalid
					return false;
				}
			}

			//Valid
			return true;
		}

		/// <summary>
		/// Compares the 32 bytes at data[offset] with the order table as little-endian numbers,
		/// scanning from byte 31 down, and the first differing byte decides. For example a last
		/// byte of 0x0F is below the table's 0x10 and returns true at once, while 0x10 moves on to
		/// byte 30.
		/// </summary>
		private static bool IsScalarBelowOrder(byte[] data, int offset)
		{
			byte[] order = new byte[]
			{
				0xED, 0xD3, 0xF5, 0x5C, 0x1A, 0x63, 0x12, 0x58, 0xD6, 0x9C, 0xF7, 0xA2, 0xDE, 0xF9, 0xDE, 0x14,
				0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x10
			};
			for (int index = 31; index >= 0; index--)
			{
				if (data[offset + index] != order[index])
				{
					return data[offset + index] < order[index];
				}
			}
			// Reached only when all 32 bytes equal the table, so a value equal to it is rejected
			// too.
			return false;
		}

		/// <summary>
		/// Computes the Ed25519 public key from a secret key represented by a byte array, and writes out the public key.
		/// </summary>
		public static void DerivePublicKey(byte[] secretKey, byte[] publicKey)
		{
			if (secretKey.Length != KeySize || publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}

			QuadPartSet scalar = new QuadPartSet();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			// Hashing and pruning match the 32-byte signing methods, so the scalar handed to
			// FieldMath.Om here is the one they use; keep these steps in step with them.
			byte[] dr = sha512.ComputeHash(secretKey, 0, secretKey.Length);

			// prune the buffer: The lowest three bits of the first byte are cleared, the highest bit of the last byte is cleared, and the second highest is set.
			dr[0] &= 0xF8;
			dr[31] = (byte)((dr[31] & 0x3F) | 0x40);

			FieldMath.Om(ref scalar, dr);
			FieldMath.h(publicKey, scalar);
		}

		/// <summary>
		/// Both buffers belong to the caller and must be 32 bytes; the length check runs first, so
		/// a bad length throws before either is written. The secret comes from the generator
		/// created from the name RNG, and publicKey is then overwritten with the derived key.
		/// </summary>
		public static void GenerateKeyPair(byte[] publicKey, byte[] secretKey)
		{
			if (secretKey.Length != KeySize || publicKey.Length != KeySize)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}

			RandomNumberGenerator rng = CryptoHelper.CreateRandomNumberGenerator("RNG");
			rng.GetBytes(secretKey);
			DerivePublicKey(secretKey, publicKey);
		}

		/// <summary>
		/// Signs in the 57-byte family with the signMsgSeed0 prefix and a context that may be
		/// empty; signature must be exactly 114 bytes. InternalVerify uses the same prefix and hash
		/// order.
		/// </summary>
		public static void InternalSign(byte[] message, int messageOffset, int messageLength, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
		{
			if (secretKey.Length != KeyLength57 || publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}
			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}
			if (signature.Length != 114)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			WordSet noncePoint = new WordSet();
			ProxyShake shake = new ProxyShake();
			shake.SetVersion(912);
			// After the bit changes below, the hash is handed to FieldMath.iO for the scalar;
			// bytes 57..113 later prefix the nonce hash, so the output must be at least 114 bytes
			// long.
			byte[] hashedKey = shake.ComputeHash(secretKey, 0, KeyLength57);
			// Clears the two lowest bits of byte 0 and sets the top bit of byte 55, e.g. 0x07
			// becomes 0x04 and 0x00 at byte 55 becomes 0x80; byte 56 is left as hashed.
			// DerivePublicKey448 repeats these steps exactly.
			hashedKey[0] &= 0xFC;
			hashedKey[55] |= 0x80;
			uint[] scalar = new uint[14];
			FieldMath.iO(ref scalar, hashedKey);

			// Each reuse calls Initialize and then SetVersion again before feeding data, the order
			// used throughout this class.
			shake.Initialize();
			shake.SetVersion(912);
			shake.TransformBlock(signMsgSeed0, 0, signMsgSeed0.Length, signMsgSeed0, 0);
			byte[] contextLength = new byte[] { (byte)context.Length };
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(hashedKey, KeyLength57, KeyLength57, hashedKey, KeyLength57);
			shake.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] nonceHash = CryptoHelper.GetHashValue(shake);
			uint[] nonce = new uint[14];
			FieldMath.fS(ref nonce, nonceHash, nonceHash.Length);
			FieldMath.im(noncePoint, nonce);
			// FieldMath.wO receives signature; its first 57 bytes are hashed into the challenge
			// next, so this call must come before that hash.
			FieldMath.wO(signature, noncePoint);

			shake.Initialize();
			shake.SetVersion(912);
			shake.TransformBlock(signMsgSeed0, 0, signMsgSeed0.Length, signMsgSeed0, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, KeyLength57, signature, 0);
			shake.TransformBlock(publicKey, 0, KeyLength57, publicKey, 0);
			shake.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] challengeHash = CryptoHelper.GetHashValue(shake);
			uint[] challenge = new uint[14];
			FieldMath.fS(ref challenge, challengeHash, challengeHash.Length);
			// FieldMath.A gets nonce, challenge and scalar at 14 words each with -1, and the
			// result left in nonce is what fK encodes into the 56 bytes copied to
			// signature[57..112].
			FieldMath.A(ref nonce, 14, challenge, 14, scalar, 14, -1);
			byte[] encoded = new byte[HalfLength];
			FieldMath.fK(ref encoded, nonce, HalfLength);
			Array.Copy(encoded, 0, signature, KeyLength57, HalfLength);
			// Byte 113 is forced to zero because InternalVerify returns false whenever it is
			// nonzero; 57 + 56 + 1 = 114 bytes in all.
			signature[113] = 0;
		}

		/// <summary>
		/// Uses signMsgSeed1 and a 64-byte message hash in place of the message; without prehashed
		/// the message is first hashed by ProxyShake after SetVersion(512). Pairs with
		/// InternalVerifyPrehash.
		/// </summary>
		public static void InternalSignPrehash(byte[] message, int messageOffset, int messageLength, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
		{
			if (secretKey.Length != KeyLength57 || publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}
			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}
			if (signature.Length != 114)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			WordSet noncePoint = new WordSet();
			ProxyShake shake = new ProxyShake();
			byte[] messageHash;
			if (prehashed)
			{
				if (messageLength != HashSize)
				{
					throw new CryptographicException(BadHashLengthMessage);
				}
				messageHash = new byte[messageLength];
				Array.Copy(message, messageOffset, messageHash, 0, messageLength);
			}
			else
			{
				shake.SetVersion(512);
				messageHash = shake.ComputeHash(message, messageOffset, messageLength);
			}

			// Reset after the message hash so the key hash starts empty; from here the key hash
			// and pruning match InternalSign.
			shake.Initialize();
			shake.SetVersion(912);
			byte[] hashedKey = shake.ComputeHash(secretKey, 0, KeyLength57);
			hashedKey[0] &= 0xFC;
			hashedKey[55] |= 0x80;
			uint[] scalar = new uint[14];
			FieldMath.iO(ref scalar, hashedKey);

			shake.Initialize();
			shake.SetVersion(912);
			shake.TransformBlock(signMsgSeed1, 0, signMsgSeed1.Length, signMsgSeed1, 0);
			byte[] contextLength = new byte[] { (byte)context.Length };
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(hashedKey, KeyLength57, KeyLength57, hashedKey, KeyLength57);
			// The final block is the 64-byte message hash, here and in the challenge below.
			shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] nonceHash = CryptoHelper.GetHashValue(shake);
			uint[] nonce = new uint[14];
			FieldMath.fS(ref nonce, nonceHash, nonceHash.Length);
			FieldMath.im(noncePoint, nonce);
			FieldMath.wO(signature, noncePoint);

			shake.Initialize();
			shake.SetVersion(912);
			shake.TransformBlock(signMsgSeed1, 0, signMsgSeed1.Length, signMsgSeed1, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, KeyLength57, signature, 0);
			shake.TransformBlock(publicKey, 0, KeyLength57, publicKey, 0);
			shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] challengeHash = CryptoHelper.GetHashValue(shake);
			uint[] challenge = new uint[14];
			FieldMath.fS(ref challenge, challengeHash, challengeHash.Length);
			FieldMath.A(ref nonce, 14, challenge, 14, scalar, 14, -1);
			byte[] encoded = new byte[HalfLength];
			FieldMath.fK(ref encoded, nonce, HalfLength);
			Array.Copy(encoded, 0, signature, KeyLength57, HalfLength);
			signature[113] = 0;
		}

		/// <summary>
		/// Returns false for a nonzero byte 113, for a public key or signature that FieldMath.ww
		/// rejects, or for a scalar half on which FieldMath.iO returns 0; length and context errors
		/// throw instead.
		/// </summary>
		public static bool InternalVerify(byte[] message, int messageOffset, int messageLength, byte[] context, byte[] publicKey, byte[] signature)
		{
			//Check key and signature parameter lengths
			if (publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			if (signature.Length != 114)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}

			NetworkBuffer challengePoint = new NetworkBuffer();
			NetworkBuffer noncePoint = new NetworkBuffer();
			NetworkBuffer scalarPoint = new NetworkBuffer();
			PointPair noncePair = new PointPair();
			WordSet publicP = new WordSet();
			WordSet signP = new WordSet();

			if (signature[113] != 0 || !FieldMath.ww(ref publicP, publicKey) || !FieldMath.ww(ref signP, signature))
			{
				//Signature is invalid
				return false;
			}

			byte[] scalarBytes = new byte[KeyLength57];
			uint[] scalar = new uint[14];
			// Copies the 57 bytes at 57..113, including the zero byte 113, as the scalar half.
			Array.Copy(signature, KeyLength57, scalarBytes, 0, KeyLength57);
			if (FieldMath.iO(ref scalar, scalarBytes) == 0u)
			{
				//Signature is invalid
				return false;
			}

			ProxyShake shake = new ProxyShake();
			shake.SetVersion(912);
			// Hashes the same sequence as InternalSign's challenge: prefix, length byte, context,
			// signature bytes 0..56, public key, then message.
			shake.TransformBlock(signMsgSeed0, 0, signMsgSeed0.Length, signMsgSeed0, 0);
			byte[] contextLength = new byte[] { (byte)context.Length };
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, KeyLength57, signature, 0);
			shake.TransformBlock(publicKey, 0, KeyLength57, publicKey, 0);
			shake.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] challengeHash = CryptoHelper.GetHashValue(shake);
			uint[] challenge = new uint[14];
			FieldMath.fS(ref challenge, challengeHash, challengeHash.Length);
			uint[] nonceWords = new uint[14];
			FieldMath.iO(ref nonceWords, signature);
			// The remaining calls combine the scalar, the public point with the challenge and the
			// signature point from FieldMath.ww, and FieldMath.wq's result is returned as the
			// verdict.
			FieldMath.fr(ref scalarPoint, scalar, 448);
			FieldMath.wp(ref challengePoint, publicP);
			FieldMath.iS(ref challengePoint, challenge);
			FieldMath.wp(ref noncePoint, signP);
			FieldMath.wV(ref noncePair, noncePoint);
			FieldMath.wm(ref challengePoint, noncePair);
			FieldMath.Ju(scalarPoint);
			FieldMath.Ju(challengePoint);
			return FieldMath.wq(challengePoint, scalarPoint);
		}

		/// <summary>
		/// Same checks as InternalVerify, but the challenge uses signMsgSeed1 and the 64-byte
		/// message hash, matching InternalSignPrehash.
		/// </summary>
		public static bool InternalVerifyPrehash(byte[] message, int messageOffset, int messageLength, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
		{
			//Check key and signature parameter lengths
			if (publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			if (signature.Length != 114)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			if (context.Length > 255)
			{
				throw new CryptographicException(BadContextLengthMessage);
			}

			NetworkBuffer challengePoint = new NetworkBuffer();
			NetworkBuffer noncePoint = new NetworkBuffer();
			NetworkBuffer scalarPoint = new NetworkBuffer();
			PointPair noncePair = new PointPair();
			WordSet publicP = new WordSet();
			WordSet signP = new WordSet();

			if (signature[113] != 0 || !FieldMath.ww(ref publicP, publicKey) || !FieldMath.ww(ref signP, signature))
			{
				//Signature is invalid
				return false;
			}

			byte[] scalarBytes = new byte[KeyLength57];
			uint[] scalar = new uint[14];
			Array.Copy(signature, KeyLength57, scalarBytes, 0, KeyLength57);
			if (FieldMath.iO(ref scalar, scalarBytes) == 0u)
			{
				//Signature is invalid
				return false;
			}

			ProxyShake shake = new ProxyShake();
			byte[] messageHash;
			// Both paths yield a 64-byte messageHash: the caller's slice, which must be 64 bytes,
			// or the ProxyShake hash of the message.
			if (prehashed)
			{
				if (messageLength != HashSize)
				{
					throw new CryptographicException(BadHashLengthMessage);
				}
				messageHash = new byte[messageLength];
				Array.Copy(message, messageOffset, messageHash, 0, messageLength);
			}
			else
			{
				shake.SetVersion(512);
				messageHash = shake.ComputeHash(message, messageOffset, messageLength);
			}

			shake.Initialize();
			shake.SetVersion(912);
			shake.TransformBlock(signMsgSeed1, 0, signMsgSeed1.Length, signMsgSeed1, 0);
			byte[] contextLength = new byte[] { (byte)context.Length };
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, KeyLength57, signature, 0);
			shake.TransformBlock(publicKey, 0, KeyLength57, publicKey, 0);
			shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
			byte[] challengeHash = CryptoHelper.GetHashValue(shake);
			uint[] challenge = new uint[14];
			uint[] nonceWords = new uint[14];
			FieldMath.fS(ref challenge, challengeHash, challengeHash.Length);
			FieldMath.iO(ref nonceWords, signature);
			FieldMath.fr(ref scalarPoint, scalar, 448);
			FieldMath.wp(ref challengePoint, publicP);
			FieldMath.iS(ref challengePoint, challenge);
			FieldMath.wp(ref noncePoint, signP);
			FieldMath.wV(ref noncePair, noncePoint);
			FieldMath.wm(ref challengePoint, noncePair);
			FieldMath.Ju(scalarPoint);
			FieldMath.Ju(challengePoint);
			return FieldMath.wq(challengePoint, scalarPoint);
		}

		/// <summary>
		/// Hashes and prunes the 57-byte secret as InternalSign does, so the public key comes from
		/// the scalar signing uses; publicKey is the output handed to FieldMath.wO.
		/// </summary>
		public static void DerivePublicKey448(byte[] secretKey, byte[] publicKey)
		{
			if (secretKey.Length != KeyLength57 || publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}

			WordSet publicPoint = new WordSet();
			uint[] scalar = new uint[14];
			ProxyShake shake = new ProxyShake();
			shake.SetVersion(912);
			byte[] dr = shake.ComputeHash(secretKey, 0, KeyLength57);
			dr[0] &= 0xFC;
			dr[55] |= 0x80;
			FieldMath.iO(ref scalar, dr);
			FieldMath.im(publicPoint, scalar);
			FieldMath.wO(publicKey, publicPoint);
		}

		/// <summary>
		/// Same flow as GenerateKeyPair, with 57-byte buffers and DerivePublicKey448.
		/// </summary>
		public static void GenerateKeyPair448(byte[] publicKey, byte[] secretKey)
		{
			if (secretKey.Length != KeyLength57 || publicKey.Length != KeyLength57)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}

			RandomNumberGenerator rng = CryptoHelper.CreateRandomNumberGenerator("RNG");
			rng.GetBytes(secretKey);
			DerivePublicKey448(secretKey, publicKey);
		}

		/// <summary>
		/// Builds the 144-byte expanded key from a 32-byte secret: bytes 112..143 get a copy of the
		/// secret, bytes 56..111 the 56 bytes from FieldMath.OT, and bytes 0..55 are left to
		/// FieldMath.fK. HashSecretKey and ExtractPublicKey read this layout.
		/// </summary>
		public static void ExpandSecretKey(byte[] secretKey, byte[] expandedKey)
		{
			if (secretKey.Length != KeySize || expandedKey.Length != SecretKeyLength)
			{
				throw new CryptographicException(BadKeyLengthMessage);
			}

			NetworkBuffer publicPoint = new NetworkBuffer();
			WordBlock publicBlock = new WordBlock();
			// These copied bytes are later hashed on both sides of the message in HashSecretKey's
			// nonce hash.
			Array.Copy(secretKey, 0, expandedKey, SecondHalfOffset, 32);
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			// The scalar comes from hashing signMsgMasterKey followed by the secret, so the same
			// secret always expands to the same key.
			sha512.TransformBlock(signMsgMasterKey, 0, signMsgMasterKey.Length, signMsgMasterKey, 0);
			sha512.TransformFinalBlock(secretKey, 0, secretKey.Length);
			byte[] hash = CryptoHelper.GetHashValue(sha512);
			uint[] scalar = new uint[14];
			FieldMath.fS(ref scalar, hash, hash.Length);
			FieldMath.fK(ref expandedKey, scalar, HalfLength);
			FieldMath.fr(ref publicPoint, scalar, 448);
			FieldMath.wF(ref publicBlock, publicPoint);
			byte[] publicKey = new byte[HalfLength];
			FieldMath.OT(publicKey, publicBlock);
			Array.Copy(publicKey, 0, expandedKey, HalfLength, HalfLength);
		}

		/// <summary>
		/// Returns bytes 56..111 of the expanded key; nothing is computed, so the result depends
		/// entirely on the layout ExpandSecretKey wrote.
		/// </summary>
		public static void ExtractPublicKey(byte[] expandedKey, byte[] publicKey)
		{
			if (expandedKey.Length != SecretKeyLength)
			{
				throw new CryptographicException(BadSecretKeyLengthMessage);
			}
			if (publicKey.Length != HalfLength)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}

			Array.Copy(expandedKey, HalfLength, publicKey, 0, HalfLength);
		}

		/// <summary>
		/// Signs with an expanded key into at least 112 bytes: bytes 0..55 hold FieldMath.OT's
		/// output for the nonce and bytes 56..111 the output of fK. CheckSecretKey checks the
		/// result against the 56-byte public key from ExtractPublicKey.
		/// </summary>
		public static void HashSecretKey(byte[] message, int messageOffset, int messageLength, byte[] expandedKey, byte[] signature)
		{
			if (expandedKey.Length != SecretKeyLength)
			{
				throw new CryptographicException(BadSecretKeyLengthMessage);
			}
			if (signature.Length < SecondHalfOffset)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			NetworkBuffer noncePoint = new NetworkBuffer();
			WordBlock nonceBlock = new WordBlock();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			uint[] scalar = new uint[14];
			uint[] nonce = new uint[14];
			uint[] challenge = new uint[14];
			// FieldMath.iO reads the scalar from the start of expandedKey; a result of 0 throws
			// InvalidSecretKeyMessage rather than returning.
			if (FieldMath.iO(ref scalar, expandedKey) == 0u)
			{
				throw new CryptographicException(InvalidSecretKeyMessage);
			}

			// The nonce hash takes signMsgSeed, the 32 copied secret bytes, the message and the
			// same 32 bytes again.
			sha512.TransformBlock(signMsgSeed, 0, signMsgSeed.Length, signMsgSeed, 0);
			sha512.TransformBlock(expandedKey, SecondHalfOffset, 32, expandedKey, SecondHalfOffset);
			sha512.TransformBlock(message, messageOffset, messageLength, message, messageOffset);
			sha512.TransformFinalBlock(expandedKey, SecondHalfOffset, 32);
			byte[] hash = CryptoHelper.GetHashValue(sha512);
			FieldMath.fS(ref nonce, hash, hash.Length);
			FieldMath.fr(ref noncePoint, nonce, 448);
			FieldMath.Ju(noncePoint);
			FieldMath.wF(ref nonceBlock, noncePoint);
			byte[] encoded = new byte[HalfLength];
			FieldMath.OT(encoded, nonceBlock);

			sha512.Initialize();
			// The challenge hashes bytes 56..111 of the expanded key, the encoded nonce and the
			// message; CheckSecretKey hashes the public key, signature bytes 0..55 and the message
			// in that same order, so both must change together.
			sha512.TransformBlock(expandedKey, HalfLength, HalfLength, expandedKey, HalfLength);
			sha512.TransformBlock(encoded, 0, encoded.Length, encoded, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			hash = CryptoHelper.GetHashValue(sha512);
			FieldMath.fS(ref challenge, hash, hash.Length);
			FieldMath.iy(ref challenge, 14);
			FieldMath.A(ref nonce, 14, challenge, 14, scalar, 14, -1);
			uint carry = (uint)FieldMath.c(ref nonce, nonce, 14, nonce, 0, 14, -1);
			FieldMath.fD(ref nonce, 14, carry);
			// The encoded nonce is copied to signature[0..55] before fK is handed the same encoded
			// buffer; swapping these two lines would lose the first half.
			Array.Copy(encoded, 0, signature, 0, HalfLength);
			FieldMath.fK(ref encoded, nonce, HalfLength);
			Array.Copy(encoded, 0, signature, HalfLength, HalfLength);
		}

		/// <summary>
		/// Returns false when FieldMath.OB rejects the public key or signature bytes, when iO
		/// returns 0 for bytes 56..111, or when wg returns 0; otherwise it returns whether
		/// FieldMath.Ol is nonzero.
		/// </summary>
		public static bool CheckSecretKey(byte[] message, int messageOffset, int messageLength, byte[] publicKey, byte[] signature)
		{
			if (publicKey.Length != HalfLength)
			{
				throw new CryptographicException(BadPublicKeyLengthMessage);
			}
			if (signature.Length < SecondHalfOffset)
			{
				throw new CryptographicException(BadSignatureLengthMessage);
			}

			WordBlock publicBlock = new WordBlock();
			WordBlock nonceBlock = new WordBlock();
			NetworkBuffer publicPoint = new NetworkBuffer();
			HashAlgorithm sha512 = CryptoHelper.CreateHashAlgorithm("SHA512");
			if (!FieldMath.OB(ref publicBlock, publicKey))
			{
				return false;
			}

			uint[] scalar = new uint[14];
			uint[] challenge = new uint[14];
			byte[] scalarBytes = new byte[HalfLength];
			// Bytes 56..111 are the scalar half written by HashSecretKey.
			Array.Copy(signature, HalfLength, scalarBytes, 0, HalfLength);
			if (FieldMath.iO(ref scalar, scalarBytes) == 0u)
			{
				return false;
			}

			// Hashes the 56-byte public key, signature bytes 0..55 and the message, the order
			// HashSecretKey uses for its challenge.
			sha512.TransformBlock(publicKey, 0, publicKey.Length, publicKey, 0);
			sha512.TransformBlock(signature, 0, HalfLength, signature, 0);
			sha512.TransformFinalBlock(message, messageOffset, messageLength);
			byte[] hash = CryptoHelper.GetHashValue(sha512);
			FieldMath.fS(ref challenge, hash, hash.Length);
			if (!FieldMath.OB(ref nonceBlock, signature))
			{
				return false;
			}
			if (FieldMath.wg(ref publicPoint, publicBlock) == 0)
			{
				return false;
			}

			FieldMath.c(publicPoint, challenge, 446, scalar, 446);
			FieldMath.wF(ref publicBlock, publicPoint);
			return FieldMath.Ol(nonceBlock, publicBlock) != 0;
		}

		/// <summary>
		/// Returns false when both keys are null or empty, when a present key is neither 32 nor 57
		/// bytes, or when both are present with different lengths. For example a 32-byte public key
		/// with no secret returns true, and a 32-byte public key with a 57-byte secret returns
		/// false. With checkDerived and both keys present, the result of BufferHelper.c on the
		/// derived key decides.
		/// </summary>
		public static bool ValidateKeyPair(byte[] publicKey, byte[] secretKey, bool checkDerived)
		{
			bool valid = true;
			bool hasPublicKey = publicKey != null && publicKey.Length > 0;
			bool hasSecretKey = secretKey != null && secretKey.Length > 0;
			if (!hasPublicKey && !hasSecretKey)
			{
				valid = false;
			}
			if (hasPublicKey)
			{
				valid = valid && (publicKey.Length == KeySize || publicKey.Length == KeyLength57);
			}
			if (hasSecretKey)
			{
				valid = valid && (secretKey.Length == KeySize || secretKey.Length == KeyLength57);
				if (hasPublicKey)
				{
					valid = valid && secretKey.Length == publicKey.Length;
				}
			}
			// Derivation runs only after the length checks, so the derive methods never receive a
			// length they would throw on.
			if (valid && checkDerived && hasPublicKey && hasSecretKey)
			{
				if (publicKey.Length == KeySize)
				{
					byte[] derived = new byte[KeySize];
					DerivePublicKey(secretKey, derived);
					valid = BufferHelper.c(publicKey, derived);
				}
				else if (publicKey.Length == KeyLength57)
				{
					byte[] derived = new byte[KeyLength57];
					DerivePublicKey448(secretKey, derived);
					valid = BufferHelper.c(publicKey, derived);
				}
				else
				{
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>
		/// Only a 32-byte secret takes the first path; every other length goes to
		/// DerivePublicKey448, which throws BadKeyLengthMessage unless it is 57, so a 40-byte
		/// secret throws. A null secret throws NullReferenceException when Length is read.
		/// </summary>
		public static byte[] DerivePublicKeyFromSecret(byte[] secretKey)
		{
			byte[] publicKey;
			if (secretKey.Length == KeySize)
			{
				publicKey = new byte[KeySize];
				DerivePublicKey(secretKey, publicKey);
			}
			else
			{
				publicKey = new byte[KeyLength57];
				DerivePublicKey448(secretKey, publicKey);
			}
			return publicKey;
		}

		public DigitalSignature() { }

		/// <summary>
		/// Texts for the CryptographicException thrown by the length and key checks above.
		/// </summary>
		public static string BadKeyLengthMessage = "Bad key parameter length";

		public static string BadPublicKeyLengthMessage = "Bad public key parameter length";

		public static string BadSecretKeyLengthMessage = "Bad secret key parameter length";

		public static string BadSignatureLengthMessage = "Bad signature parameter length";

		public static string BadHashLengthMessage = "Bad message hash length";

		public static string BadContextLengthMessage = "Bad context parameter length";

		public static string InvalidSecretKeyMessage = "Invalid secret key";
		/// <summary>
		/// Prefix for SignWithContext and VerifyMessage; it equals signRandom except for the last
		/// byte (0x00 here, 0x01 there), so the two pairs hash different inputs and their
		/// signatures are not interchangeable.
		/// </summary>
		private static byte[] signDomain = [0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x6e, 0x6f, 0x20, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73, 0x00];
		private static byte[] signRandom = [0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x6e, 0x6f, 0x20, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73, 0x01];
		/// <summary>
		/// Prefix for InternalSign and InternalVerify; signMsgSeed1 differs only in its last byte
		/// and serves the prehash pair.
		/// </summary>
		private static byte[] signMsgSeed0 = [0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, 0x00];
		private static byte[] signMsgSeed1 = [0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, 0x01];
		/// <summary>
		/// Hashed before the secret in ExpandSecretKey.
		/// </summary>
		private static byte[] signMsgMasterKey = [0x64, 0x65, 0x72, 0x69, 0x76, 0x65, 0x70, 0x6b];
		/// <summary>
		/// Starts the nonce hash in HashSecretKey.
		/// </summary>
		private static byte[] signMsgSeed = [0x73, 0x69, 0x67, 0x6e, 0x6f, 0x6e, 0x63, 0x65];
	}
}
