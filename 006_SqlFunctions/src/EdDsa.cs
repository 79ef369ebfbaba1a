/*
 * Signs and verifies messages and derives public keys for EdDSA with two key sizes: 32-byte keys
 * hashed with SHA-512, and 57-byte keys hashed with the Shake256 class. Each signing method first
 * checks buffer lengths. It then hashes the secret key into an expanded key and clamps the first
 * half into the secret scalar. The second half is hashed with the message to make a deterministic
 * nonce, and the nonce times the base point becomes the commitment at the start of the signature.
 * A challenge hash over commitment, public key and message is combined with the nonce and scalar
 * to fill the rest. Verification rebuilds the same challenge and checks it through CurveMath, and
 * the context and prehash variants put a domain prefix, an encoded context length and the context
 * in front of both hashes.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// All members are static and no state carries over between calls; each call creates its own
    /// hash objects. Methods that produce keys or signatures write into arrays the caller supplies,
    /// except DerivePublicKey, which allocates its result.
    /// </summary>
    internal sealed class EdDsa
    {
        /// <summary>
        /// Produces a signature over message[offset..offset+count) with no domain prefix. Bytes
        /// 0–31 receive the encoded commitment and bytes 32–63 the scalar part. publicKey is hashed
        /// exactly as given and is not checked against secretKey here; MatchesSecretKey is the
        /// method that compares them.
        /// </summary>
        public static void Sign(byte[] message, int offset, int count, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            bool badKeyLength = secretKey.Length != 32 || publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            // Signing accepts a buffer of 64 bytes or more, while Verify demands exactly 64.
            bool badSignatureLength = signature.Length < 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            // One hash object serves all three hashes in this method, with Initialize between
            // them.
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            // The 64-byte digest of the secret key is the expanded key: bytes 0–31 become the
            // secret scalar after clamping, and bytes 32–63 seed the nonce.
            byte[] expandedKey = hashAlgorithm.ComputeHash(secretKey, 0, secretKey.Length);
            // Clearing the low three bits makes the scalar a multiple of 8; for example, a first
            // byte of 0xFF becomes 0xF8 (248).
            expandedKey[0] &= 248;
            // Clears the top two bits of the last scalar byte and sets bit 6, so 0xFF becomes 0x7F
            // and 0x00 becomes 0x40. Every clamped scalar therefore has bit 254 set and bit 255
            // clear.
            expandedKey[31] = (byte)((expandedKey[31] & 63) | 64);
            hashAlgorithm.Initialize();
            // Only the second half of the expanded key feeds the nonce hash. The output buffer is
            // the input itself at the same offset, so TransformBlock's copy-out leaves the bytes
            // as they were.
            hashAlgorithm.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
            // The message follows the key half, so the nonce is deterministic: the same key and
            // message always give the same nonce and therefore the same signature.
            hashAlgorithm.TransformFinalBlock(message, offset, count);
            byte[] nonce = CryptoHelper.GetHashValue(hashAlgorithm);
            // ReduceScalar works on the array in place, and the reduced value is what both
            // ScalarMultiplyBase and MultiplyAddScalars later read.
            CurveMath.ReduceScalar(nonce);
            CurveMath.ScalarMultiplyBase(ref point, nonce);
            // The commitment must be in signature[0..31] before the challenge hash below, which
            // reads those bytes back.
            CurveMath.EncodePoint(signature, point);
            // The challenge hash covers commitment, public key and message in that order. Verify
            // hashes the same sequence, so reordering these calls would make valid signatures
            // fail.
            hashAlgorithm.Initialize();
            hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
            hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
            hashAlgorithm.TransformFinalBlock(message, offset, count);
            byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
            CurveMath.ReduceScalar(challenge);
            // Fills signature from offset 32 using the reduced challenge, the expanded key (whose
            // first half is the clamped scalar) and the reduced nonce.
            CurveMath.MultiplyAddScalars(signature, 32, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Same steps as Sign, but both the nonce hash and the challenge hash start with
        /// Ed25519ContextPrefix, the encoded context length and the context bytes. The context must
        /// hold 1 to 255 bytes; an empty one throws here, whereas SignPrehashed accepts length 0.
        /// </summary>
        public static void SignWithContext(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            bool badKeyLength = secretKey.Length != 32 || publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            // 255 is the upper bound checked by every method here that takes a context.
            bool badContextLength = context.Length == 0 || context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            bool badSignatureLength = signature.Length < 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            // Hashing the whole array gives the same digest as Sign's offset form, since the key
            // length was just checked to be exactly 32.
            byte[] expandedKey = hashAlgorithm.ComputeHash(secretKey);
            expandedKey[0] &= 248;
            expandedKey[31] = (byte)((expandedKey[31] & 63) | 64);
            hashAlgorithm.Initialize();
            // The prefix, length and context must come before the key half here and before the
            // commitment in the challenge hash, in the same order that VerifyWithContext uses.
            hashAlgorithm.TransformBlock(EdDsa.Ed25519ContextPrefix, 0, EdDsa.Ed25519ContextPrefix.Length, EdDsa.Ed25519ContextPrefix, 0);
            // The encoded length is computed once and reused for both hashes.
            byte[] contextLength = ByteUtils.EncodeLength(context.Length);
            hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
            hashAlgorithm.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
            hashAlgorithm.TransformFinalBlock(message, offset, count);
            byte[] nonce = CryptoHelper.GetHashValue(hashAlgorithm);
            CurveMath.ReduceScalar(nonce);
            CurveMath.ScalarMultiplyBase(ref point, nonce);
            CurveMath.EncodePoint(signature, point);
            hashAlgorithm.Initialize();
            hashAlgorithm.TransformBlock(EdDsa.Ed25519ContextPrefix, 0, EdDsa.Ed25519ContextPrefix.Length, EdDsa.Ed25519ContextPrefix, 0);
            hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
            hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
            hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
            hashAlgorithm.TransformFinalBlock(message, offset, count);
            byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
            CurveMath.ReduceScalar(challenge);
            CurveMath.MultiplyAddScalars(signature, 32, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Signs a 64-byte digest instead of the message. The digest is either supplied by the
        /// caller (prehashed true) or computed here with SHA-512 over the message range. That
        /// digest goes into both the nonce and the challenge hashes, after Ed25519PrehashPrefix,
        /// the encoded context length and the context. An empty context is allowed.
        /// </summary>
        public static void SignPrehashed(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            bool badKeyLength = secretKey.Length != 32 || publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            bool badSignatureLength = signature.Length < 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            byte[] messageHash;
            if (prehashed)
            {
                // A prehashed input must be exactly 64 bytes, so count 32 throws; this happens
                // before any key hashing.
                bool badHashLength = count != 64;
                if (badHashLength)
                {
                    throw new CryptographicException(EdDsa.MessageHashLengthError);
                }
                // Copying gives a zero-based array that the later TransformFinalBlock calls read
                // with offset 0 and its full length.
                messageHash = new byte[count];
                Array.Copy(message, offset, messageHash, 0, count);
            }
            else
            {
                messageHash = hashAlgorithm.ComputeHash(message, offset, count);
                // Resets the object after the message digest so that the secret-key hash starts
                // from a clean state.
                hashAlgorithm.Initialize();
            }
            // Key expansion and clamping match Sign; only the hashed inputs that follow differ.
            byte[] expandedKey = hashAlgorithm.ComputeHash(secretKey, 0, secretKey.Length);
            expandedKey[0] &= 248;
            expandedKey[31] = (byte)((expandedKey[31] & 63) | 64);
            hashAlgorithm.Initialize();
            hashAlgorithm.TransformBlock(EdDsa.Ed25519PrehashPrefix, 0, EdDsa.Ed25519PrehashPrefix.Length, EdDsa.Ed25519PrehashPrefix, 0);
            byte[] contextLength = ByteUtils.EncodeLength(context.Length);
            hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
            hashAlgorithm.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
            hashAlgorithm.TransformFinalBlock(messageHash, 0, messageHash.Length);
            byte[] nonce = CryptoHelper.GetHashValue(hashAlgorithm);
            CurveMath.ReduceScalar(nonce);
            CurveMath.ScalarMultiplyBase(ref point, nonce);
            CurveMath.EncodePoint(signature, point);
            hashAlgorithm.Initialize();
            hashAlgorithm.TransformBlock(EdDsa.Ed25519PrehashPrefix, 0, EdDsa.Ed25519PrehashPrefix.Length, EdDsa.Ed25519PrehashPrefix, 0);
            hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
            hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
            hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
            hashAlgorithm.TransformFinalBlock(messageHash, 0, messageHash.Length);
            byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
            CurveMath.ReduceScalar(challenge);
            CurveMath.MultiplyAddScalars(signature, 32, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Checks a 64-byte signature against the prefix-free challenge hash that Sign builds. A
        /// wrong key or signature length throws. A malformed scalar, an undecodable key or a
        /// mismatching commitment returns false.
        /// </summary>
        public static bool Verify(byte[] message, int offset, int count, byte[] publicKey, byte[] signature)
        {
            bool badKeyLength = publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.PublicKeyLengthError);
            }
            bool badSignatureLength = signature.Length != 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            // Receives the point rebuilt from challenge, public key and scalar, whose encoding is
            // compared with the commitment.
            ProjectivePoint check = new ProjectivePoint();
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            // 224 is 0b11100000. A signature whose last byte has any of its top three bits set is
            // rejected before any curve work, as is a scalar half not below the group order. An
            // undecodable public key also returns false rather than throwing.
            bool invalidInput = (signature[63] & 224) != 0 || !EdDsa.IsScalarBelowOrder(signature, 32) || !CurveMath.DecodePoint(ref point, publicKey);
            bool result;
            if (invalidInput)
            {
                result = false;
            }
            else
            {
                // Copies the scalar half (bytes 32–63) into its own array for
                // DoubleScalarMultiply.
                byte[] scalarS = new byte[32];
                Array.Copy(signature, 32, scalarS, 0, 32);
                // The hash object is fresh, so no Initialize is needed. The inputs are commitment,
                // public key and message, in the order Sign uses.
                hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
                hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
                hashAlgorithm.TransformFinalBlock(message, offset, count);
                byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
                CurveMath.ReduceScalar(challenge);
                // Combines the challenge, the decoded public key and the scalar into check. The
                // signature holds when check encodes to the same 32 bytes as the commitment half.
                CurveMath.DoubleScalarMultiply(ref check, challenge, point, scalarS);
                byte[] encoded = new byte[32];
                CurveMath.EncodeProjective(encoded, check);
                // Returns false at the first differing byte; reaching the end of the loop means
                // all 32 bytes matched.
                for (int index = 0; index < 32; index++)
                {
                    bool mismatch = encoded[index] != signature[index];
                    if (mismatch)
                    {
                        return false;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Verification counterpart of SignWithContext. It adds a 1–255 byte context to Verify's
        /// length checks, and puts Ed25519ContextPrefix, the encoded context length and the context
        /// before the challenge inputs. All length checks run before any signature content is
        /// examined, so a bad context throws even when the signature would also fail.
        /// </summary>
        public static bool VerifyWithContext(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool badKeyLength = publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.PublicKeyLengthError);
            }
            bool badSignatureLength = signature.Length != 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            bool badContextLength = context.Length == 0 || context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            ProjectivePoint check = new ProjectivePoint();
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            // Same early rejection as in Verify. The || operators stop at the first failing test,
            // so the public key is decoded only after both the top-bit and scalar-range tests
            // pass.
            bool invalidInput = (signature[63] & 224) != 0 || !EdDsa.IsScalarBelowOrder(signature, 32) || !CurveMath.DecodePoint(ref point, publicKey);
            bool result;
            if (invalidInput)
            {
                result = false;
            }
            else
            {
                byte[] scalarS = new byte[32];
                Array.Copy(signature, 32, scalarS, 0, 32);
                byte[] contextLength = ByteUtils.EncodeLength(context.Length);
                hashAlgorithm.TransformBlock(EdDsa.Ed25519ContextPrefix, 0, EdDsa.Ed25519ContextPrefix.Length, EdDsa.Ed25519ContextPrefix, 0);
                hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
                hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
                hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
                hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
                hashAlgorithm.TransformFinalBlock(message, offset, count);
                byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
                CurveMath.ReduceScalar(challenge);
                CurveMath.DoubleScalarMultiply(ref check, challenge, point, scalarS);
                byte[] encoded = new byte[32];
                CurveMath.EncodeProjective(encoded, check);
                for (int index = 0; index < 32; index++)
                {
                    bool mismatch = encoded[index] != signature[index];
                    if (mismatch)
                    {
                        return false;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Counterpart of SignPrehashed. The digest is obtained only after the signature and key
        /// pass the early checks. A prehashed input of the wrong length therefore throws only for a
        /// signature that reaches that point; one that fails earlier just returns false.
        /// </summary>
        public static bool VerifyPrehashed(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool badKeyLength = publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.PublicKeyLengthError);
            }
            bool badSignatureLength = signature.Length != 64;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            ProjectivePoint check = new ProjectivePoint();
            bool invalidInput = (signature[63] & 224) != 0 || !EdDsa.IsScalarBelowOrder(signature, 32) || !CurveMath.DecodePoint(ref point, publicKey);
            bool result;
            if (invalidInput)
            {
                result = false;
            }
            else
            {
                // Created only on this path. When prehashed is false, the object first digests the
                // message and is then reset for the challenge.
                HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
                byte[] messageHash;
                if (prehashed)
                {
                    bool badHashLength = count != 64;
                    if (badHashLength)
                    {
                        throw new CryptographicException(EdDsa.MessageHashLengthError);
                    }
                    messageHash = new byte[count];
                    Array.Copy(message, offset, messageHash, 0, count);
                }
                else
                {
                    messageHash = hashAlgorithm.ComputeHash(message, offset, count);
                    hashAlgorithm.Initialize();
                }
                byte[] scalarS = new byte[32];
                Array.Copy(signature, 32, scalarS, 0, 32);
                // The prefix, length, context, commitment, public key and digest order here must
                // match SignPrehashed exactly.
                byte[] contextLength = ByteUtils.EncodeLength(context.Length);
                hashAlgorithm.TransformBlock(EdDsa.Ed25519PrehashPrefix, 0, EdDsa.Ed25519PrehashPrefix.Length, EdDsa.Ed25519PrehashPrefix, 0);
                hashAlgorithm.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
                hashAlgorithm.TransformBlock(context, 0, context.Length, context, 0);
                hashAlgorithm.TransformBlock(signature, 0, 32, signature, 0);
                hashAlgorithm.TransformBlock(publicKey, 0, 32, publicKey, 0);
                hashAlgorithm.TransformFinalBlock(messageHash, 0, messageHash.Length);
                byte[] challenge = CryptoHelper.GetHashValue(hashAlgorithm);
                CurveMath.ReduceScalar(challenge);
                CurveMath.DoubleScalarMultiply(ref check, challenge, point, scalarS);
                byte[] encoded = new byte[32];
                CurveMath.EncodeProjective(encoded, check);
                for (int index = 0; index < 32; index++)
                {
                    bool mismatch = encoded[index] != signature[index];
                    if (mismatch)
                    {
                        return false;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Derives the 32-byte public key: SHA-512 of the secret, the same clamping as the signing
        /// methods, then base-point multiplication with the expanded array and encoding into
        /// publicKey. The clamping must stay identical to Sign's, or derived keys and signatures
        /// would no longer agree.
        /// </summary>
        public static void GetPublicKey32(byte[] secretKey, byte[] publicKey)
        {
            bool badKeyLength = secretKey.Length != 32 || publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            ExtendedPoint point = new ExtendedPoint();
            HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
            byte[] expandedKey = hashAlgorithm.ComputeHash(secretKey, 0, secretKey.Length);
            expandedKey[0] &= 248;
            expandedKey[31] = (byte)((expandedKey[31] & 63) | 64);
            CurveMath.ScalarMultiplyBase(ref point, expandedKey);
            CurveMath.EncodePoint(publicKey, point);
        }

        /// <summary>
        /// Fills secretKey with random bytes from the generator and derives publicKey from it. Both
        /// arrays must already be 32 bytes long, and their previous contents are overwritten.
        /// </summary>
        public static void GenerateKeyPair32(byte[] publicKey, byte[] secretKey)
        {
            bool badKeyLength = secretKey.Length != 32 || publicKey.Length != 32;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            RandomNumberGenerator randomNumberGenerator = CryptoHelper.CreateRandomGenerator("RNG");
            randomNumberGenerator.GetBytes(secretKey);
            EdDsa.GetPublicKey32(secretKey, publicKey);
        }

        /// <summary>
        /// Signs with 57-byte keys into a signature of exactly 114 bytes, using Shake256. The first
        /// 57 bytes receive the commitment, bytes 57–112 the 56-byte scalar, and byte 113 is set to
        /// zero. Ed448Prefix, the encoded context length and the context head both hashes, even
        /// when the context is empty.
        /// </summary>
        public static void Sign57(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            bool badKeyLength = secretKey.Length != 57 || publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            bool badSignatureLength = signature.Length != 114;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            Point57 point = new Point57();
            Shake256 shake = new Shake256();
            // 912 bits is 114 bytes, enough for two 57-byte halves: bytes 0–56 become the scalar
            // and bytes 57–113 seed the nonce.
            shake.SetHashSize(912);
            byte[] expandedKey = shake.ComputeHash(secretKey, 0, 57);
            // Clears the low two bits of the first byte; for example, 0xFF becomes 0xFC (252).
            expandedKey[0] &= 252;
            // Sets the top bit of byte 55, so 0x00 becomes 0x80.
            expandedKey[55] |= 128;
            // 14 uint words hold 448 bits, which is 56 bytes, the scalar width used throughout the
            // 57-byte methods.
            uint[] secretScalar = new uint[14];
            CurveMath.DecodeScalar57(ref secretScalar, expandedKey);
            // Each reuse of the object calls Initialize and then SetHashSize again; keep that
            // pairing when adding hash steps.
            shake.Initialize();
            shake.SetHashSize(912);
            shake.TransformBlock(EdDsa.Ed448Prefix, 0, EdDsa.Ed448Prefix.Length, EdDsa.Ed448Prefix, 0);
            byte[] contextLength = ByteUtils.EncodeLength(context.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(context, 0, context.Length, context, 0);
            // Only the second half of the expanded key (offset 57, 57 bytes) goes into the nonce
            // hash.
            shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
            shake.TransformFinalBlock(message, offset, count);
            byte[] nonceHash = CryptoHelper.GetHashValue(shake);
            uint[] nonce = new uint[14];
            // The whole 114-byte digest is reduced into the 14-word nonce.
            CurveMath.ReduceScalar57(ref nonce, nonceHash, nonceHash.Length);
            CurveMath.ScalarMultiplyBase57(point, nonce);
            // Writes the commitment into signature[0..56] before the challenge hash reads those 57
            // bytes back.
            CurveMath.EncodePoint57(signature, point);
            shake.Initialize();
            shake.SetHashSize(912);
            shake.TransformBlock(EdDsa.Ed448Prefix, 0, EdDsa.Ed448Prefix.Length, EdDsa.Ed448Prefix, 0);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(context, 0, context.Length, context, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(message, offset, count);
            byte[] challengeHash = CryptoHelper.GetHashValue(shake);
            uint[] challenge = new uint[14];
            CurveMath.ReduceScalar57(ref challenge, challengeHash, challengeHash.Length);
            // The result replaces nonce, which is passed by ref. It is built from challenge and
            // secretScalar, each given with its 14-word length.
            CurveMath.MultiplyAddScalars57(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] scalarBytes = new byte[56];
            // Converts the 14-word result to 56 bytes (14 × 4) and copies them to
            // signature[57..112].
            CurveMath.ScalarToBytes57(ref scalarBytes, nonce, 56);
            Array.Copy(scalarBytes, 0, signature, 57, 56);
            // Byte 113 is always zero after signing; Verify57 and VerifyPrehashed57 return false
            // when it is not.
            signature[113] = 0;
        }

        /// <summary>
        /// Like Sign57, but Ed448PrehashPrefix is the domain and a 64-byte digest stands in for the
        /// message in both hashes. The digest is either the caller's input when prehashed is true,
        /// or a 512-bit Shake256 output of the message range.
        /// </summary>
        public static void SignPrehashed57(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            bool badKeyLength = secretKey.Length != 57 || publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            bool badSignatureLength = signature.Length != 114;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            Point57 point = new Point57();
            Shake256 shake = new Shake256();
            byte[] messageHash;
            if (prehashed)
            {
                bool badHashLength = count != 64;
                if (badHashLength)
                {
                    throw new CryptographicException(EdDsa.MessageHashLengthError);
                }
                messageHash = new byte[count];
                Array.Copy(message, offset, messageHash, 0, count);
            }
            else
            {
                // 512 bits is 64 bytes, the same length the prehashed branch demands, so both
                // branches feed equal-sized digests into the later hashes.
                shake.SetHashSize(512);
                messageHash = shake.ComputeHash(message, offset, count);
            }
            // Resets after the message digest and switches back to 912 bits for key expansion.
            shake.Initialize();
            shake.SetHashSize(912);
            byte[] expandedKey = shake.ComputeHash(secretKey, 0, 57);
            expandedKey[0] &= 252;
            expandedKey[55] |= 128;
            uint[] secretScalar = new uint[14];
            CurveMath.DecodeScalar57(ref secretScalar, expandedKey);
            shake.Initialize();
            shake.SetHashSize(912);
            shake.TransformBlock(EdDsa.Ed448PrehashPrefix, 0, EdDsa.Ed448PrehashPrefix.Length, EdDsa.Ed448PrehashPrefix, 0);
            byte[] contextLength = ByteUtils.EncodeLength(context.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(context, 0, context.Length, context, 0);
            shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
            shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
            byte[] nonceHash = CryptoHelper.GetHashValue(shake);
            uint[] nonce = new uint[14];
            CurveMath.ReduceScalar57(ref nonce, nonceHash, nonceHash.Length);
            CurveMath.ScalarMultiplyBase57(point, nonce);
            CurveMath.EncodePoint57(signature, point);
            shake.Initialize();
            shake.SetHashSize(912);
            shake.TransformBlock(EdDsa.Ed448PrehashPrefix, 0, EdDsa.Ed448PrehashPrefix.Length, EdDsa.Ed448PrehashPrefix, 0);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(context, 0, context.Length, context, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
            byte[] challengeHash = CryptoHelper.GetHashValue(shake);
            uint[] challenge = new uint[14];
            CurveMath.ReduceScalar57(ref challenge, challengeHash, challengeHash.Length);
            CurveMath.MultiplyAddScalars57(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] scalarBytes = new byte[56];
            CurveMath.ScalarToBytes57(ref scalarBytes, nonce, 56);
            Array.Copy(scalarBytes, 0, signature, 57, 56);
            signature[113] = 0;
        }

        /// <summary>
        /// Checks a 114-byte signature made by Sign57. Length errors throw. A non-zero last byte,
        /// an undecodable public key or commitment, or a scalar that DecodeScalar57 rejects returns
        /// false. The challenge hash matches Sign57's, and the final decision compares two
        /// normalized field elements built by CurveMath.
        /// </summary>
        public static bool Verify57(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool badKeyLength = publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.PublicKeyLengthError);
            }
            bool badSignatureLength = signature.Length != 114;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            FieldElement left = new FieldElement();
            FieldElement temp = new FieldElement();
            FieldElement right = new FieldElement();
            Scalar scalar = new Scalar();
            Point57 publicPoint = new Point57();
            Point57 commitPoint = new Point57();
            // DecodePoint57 reads the commitment from the first 57 bytes of the signature. The
            // three tests run left to right and stop at the first failure.
            bool invalidInput = signature[113] != 0 || !CurveMath.DecodePoint57(ref publicPoint, publicKey) || !CurveMath.DecodePoint57(ref commitPoint, signature);
            bool result;
            if (invalidInput)
            {
                result = false;
            }
            else
            {
                // Takes bytes 57–113 (57 bytes, including the zero final byte) as the scalar;
                // DecodeScalar57 returning 0 marks it as unusable.
                byte[] scalarBytes = new byte[57];
                uint[] scalarS = new uint[14];
                Array.Copy(signature, 57, scalarBytes, 0, 57);
                bool invalidScalar = CurveMath.DecodeScalar57(ref scalarS, scalarBytes) == 0U;
                if (invalidScalar)
                {
                    result = false;
                }
                else
                {
                    // A fresh object set to 912 bits hashes prefix, context length, context,
                    // commitment, public key and message, matching the order in Sign57.
                    Shake256 shake = new Shake256();
                    shake.SetHashSize(912);
                    shake.TransformBlock(EdDsa.Ed448Prefix, 0, EdDsa.Ed448Prefix.Length, EdDsa.Ed448Prefix, 0);
                    byte[] contextLength = ByteUtils.EncodeLength(context.Length);
                    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
                    shake.TransformBlock(context, 0, context.Length, context, 0);
                    shake.TransformBlock(signature, 0, 57, signature, 0);
                    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
                    shake.TransformFinalBlock(message, offset, count);
                    byte[] challengeHash = CryptoHelper.GetHashValue(shake);
                    uint[] challenge = new uint[14];
                    CurveMath.ReduceScalar57(ref challenge, challengeHash, challengeHash.Length);
                    uint[] commitScalar = new uint[14];
                    CurveMath.DecodeScalar57(ref commitScalar, signature);
                    // right is loaded from the signature scalar with a 448-bit width. left starts
                    // from the public point, is multiplied by the challenge and is then combined
                    // with a scalar derived from the commitment point.
                    CurveMath.LoadFieldElement(ref right, scalarS, 448);
                    CurveMath.ConvertPoint(ref left, publicPoint);
                    CurveMath.MultiplyByScalar(ref left, challenge);
                    CurveMath.ConvertPoint(ref temp, commitPoint);
                    CurveMath.ToScalar(ref scalar, temp);
                    CurveMath.CombineWithScalar(ref left, scalar);
                    // Both sides are normalized before AreEqual, whose result becomes the method's
                    // result.
                    CurveMath.Normalize(right);
                    CurveMath.Normalize(left);
                    result = CurveMath.AreEqual(left, right);
                }
            }
            return result;
        }

        /// <summary>
        /// Verification counterpart of SignPrehashed57. It runs Verify57's early checks, then forms
        /// the digest as SignPrehashed57 does and hashes it after Ed448PrehashPrefix, the encoded
        /// context length and the context. As in VerifyPrehashed, a prehashed input of the wrong
        /// length throws only once the signature has passed the early checks.
        /// </summary>
        public static bool VerifyPrehashed57(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool badKeyLength = publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.PublicKeyLengthError);
            }
            bool badSignatureLength = signature.Length != 114;
            if (badSignatureLength)
            {
                throw new CryptographicException(EdDsa.SignatureLengthError);
            }
            bool badContextLength = context.Length > 255;
            if (badContextLength)
            {
                throw new CryptographicException(EdDsa.ContextLengthError);
            }
            FieldElement left = new FieldElement();
            FieldElement temp = new FieldElement();
            FieldElement right = new FieldElement();
            Scalar scalar = new Scalar();
            Point57 publicPoint = new Point57();
            Point57 commitPoint = new Point57();
            bool invalidInput = signature[113] != 0 || !CurveMath.DecodePoint57(ref publicPoint, publicKey) || !CurveMath.DecodePoint57(ref commitPoint, signature);
            bool result;
            if (invalidInput)
            {
                result = false;
            }
            else
            {
                byte[] scalarBytes = new byte[57];
                uint[] scalarS = new uint[14];
                Array.Copy(signature, 57, scalarBytes, 0, 57);
                bool invalidScalar = CurveMath.DecodeScalar57(ref scalarS, scalarBytes) == 0U;
                if (invalidScalar)
                {
                    result = false;
                }
                else
                {
                    Shake256 shake = new Shake256();
                    byte[] messageHash;
                    if (prehashed)
                    {
                        bool badHashLength = count != 64;
                        if (badHashLength)
                        {
                            throw new CryptographicException(EdDsa.MessageHashLengthError);
                        }
                        messageHash = new byte[count];
                        Array.Copy(message, offset, messageHash, 0, count);
                    }
                    else
                    {
                        // Produces a 64-byte digest so that both branches hand the same length to
                        // the challenge hash.
                        shake.SetHashSize(512);
                        messageHash = shake.ComputeHash(message, offset, count);
                    }
                    shake.Initialize();
                    shake.SetHashSize(912);
                    shake.TransformBlock(EdDsa.Ed448PrehashPrefix, 0, EdDsa.Ed448PrehashPrefix.Length, EdDsa.Ed448PrehashPrefix, 0);
                    byte[] contextLength = ByteUtils.EncodeLength(context.Length);
                    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
                    shake.TransformBlock(context, 0, context.Length, context, 0);
                    shake.TransformBlock(signature, 0, 57, signature, 0);
                    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
                    shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
                    byte[] challengeHash = CryptoHelper.GetHashValue(shake);
                    uint[] challenge = new uint[14];
                    uint[] commitScalar = new uint[14];
                    CurveMath.ReduceScalar57(ref challenge, challengeHash, challengeHash.Length);
                    CurveMath.DecodeScalar57(ref commitScalar, signature);
                    CurveMath.LoadFieldElement(ref right, scalarS, 448);
                    CurveMath.ConvertPoint(ref left, publicPoint);
                    CurveMath.MultiplyByScalar(ref left, challenge);
                    CurveMath.ConvertPoint(ref temp, commitPoint);
                    CurveMath.ToScalar(ref scalar, temp);
                    CurveMath.CombineWithScalar(ref left, scalar);
                    CurveMath.Normalize(right);
                    CurveMath.Normalize(left);
                    result = CurveMath.AreEqual(left, right);
                }
            }
            return result;
        }

        /// <summary>
        /// Derives the 57-byte public key. Shake256 expands the secret to 114 bytes, and the first
        /// half is clamped as in Sign57 and decoded to a 14-word scalar. The base point times that
        /// scalar is then encoded into publicKey.
        /// </summary>
        public static void GetPublicKey57(byte[] secretKey, byte[] publicKey)
        {
            bool badKeyLength = secretKey.Length != 57 || publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            Point57 point = new Point57();
            uint[] secretScalar = new uint[14];
            Shake256 shake = new Shake256();
            shake.SetHashSize(912);
            byte[] expandedKey = shake.ComputeHash(secretKey, 0, 57);
            expandedKey[0] &= 252;
            expandedKey[55] |= 128;
            CurveMath.DecodeScalar57(ref secretScalar, expandedKey);
            CurveMath.ScalarMultiplyBase57(point, secretScalar);
            CurveMath.EncodePoint57(publicKey, point);
        }

        /// <summary>
        /// Fills secretKey with random bytes and derives publicKey from it; both arrays must
        /// already be 57 bytes long.
        /// </summary>
        public static void GenerateKeyPair57(byte[] publicKey, byte[] secretKey)
        {
            bool badKeyLength = secretKey.Length != 57 || publicKey.Length != 57;
            if (badKeyLength)
            {
                throw new CryptographicException(EdDsa.KeyLengthError);
            }
            RandomNumberGenerator randomNumberGenerator = CryptoHelper.CreateRandomGenerator("RNG");
            randomNumberGenerator.GetBytes(secretKey);
            EdDsa.GetPublicKey57(secretKey, publicKey);
        }

        /// <summary>
        /// Checks that a key pair is well formed and, when checkDerivation is true, that publicKey
        /// is the key derived from secretKey. Null and empty arrays count as absent, and at least
        /// one key must be present. Each present key must be 32 or 57 bytes, and two present keys
        /// must be the same length. For example, public 32 with secret 57 gives false, while a lone
        /// 57-byte public key gives true.
        /// </summary>
        public static bool MatchesSecretKey(byte[] publicKey, byte[] secretKey, bool checkDerivation)
        {
            bool valid = true;
            bool hasPublicKey = publicKey != null && publicKey.Length > 0;
            bool hasSecretKey = secretKey != null && secretKey.Length > 0;
            bool hasNoKey = !hasPublicKey && !hasSecretKey;
            if (hasNoKey)
            {
                valid = false;
            }
            if (hasPublicKey)
            {
                valid = (valid && (publicKey.Length == 32 || publicKey.Length == 57));
            }
            if (hasSecretKey)
            {
                valid = (valid && (secretKey.Length == 32 || secretKey.Length == 57));
                if (hasPublicKey)
                {
                    valid = (valid && secretKey.Length == publicKey.Length);
                }
            }
            // Derivation is compared only when both keys are present and every length check
            // passed, so a single key is judged on length alone. Two 32-byte keys with
            // checkDerivation false return true without any curve work.
            bool compareDerived = valid && checkDerivation && hasPublicKey && hasSecretKey;
            if (compareDerived)
            {
                byte[] derived;
                if (publicKey.Length == 32)
                {
                    derived = new byte[32];
                    EdDsa.GetPublicKey32(secretKey, derived);
                    // The comparison alone decides the result, overwriting valid, which was true
                    // on this path.
                    valid = ByteUtils.AreEqual(publicKey, derived);
                }
                else if (publicKey.Length == 57)
                {
                    derived = new byte[57];
                    EdDsa.GetPublicKey57(secretKey, derived);
                    valid = ByteUtils.AreEqual(publicKey, derived);
                }
                else
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Chooses the key size from secretKey.Length: exactly 32 goes to GetPublicKey32, and any
        /// other length goes to GetPublicKey57. That call throws CryptographicException unless the
        /// length is 57, and a null secretKey throws NullReferenceException on the length read.
        /// </summary>
        public static byte[] DerivePublicKey(byte[] secretKey)
        {
            bool isShortKey = secretKey.Length == 32;
            byte[] result;
            if (isShortKey)
            {
                byte[] publicKey = new byte[32];
                EdDsa.GetPublicKey32(secretKey, publicKey);
                result = publicKey;
            }
            else
            {
                byte[] publicKey = new byte[57];
                EdDsa.GetPublicKey57(secretKey, publicKey);
                result = publicKey;
            }
            return result;
        }

        /// <summary>
        /// Compares the 32 bytes at data[offset] with the constant table as little-endian numbers,
        /// starting from the most significant byte (index 31); the first differing byte decides.
        /// For example, data[offset + 31] = 0x0F is below 0x10 and returns true at once, 0x11
        /// returns false at once, and 0x10 moves on to index 30. Equal values return false, so the
        /// test is strictly less than. The caller must ensure offset + 32 does not exceed
        /// data.Length.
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
            return false;
        }

        /// <summary>
        /// Thrown by the signing, key-derivation and key-generation methods when either key array
        /// has the wrong length; the verify methods throw PublicKeyLengthError instead.
        /// </summary>
        public static string KeyLengthError = "Bad key parameter length";

        public static string PublicKeyLengthError = "Bad public key parameter length";

        public static string SecretKeyLengthError = "Bad secret key parameter length";

        /// <summary>
        /// Thrown when a 32-byte signing buffer is under 64 bytes, when a 32-byte verify signature
        /// is not exactly 64, or when a 57-byte method's signature is not exactly 114.
        /// </summary>
        public static string SignatureLengthError = "Bad signature parameter length";

        /// <summary>
        /// Thrown when a prehashed input is not exactly 64 bytes.
        /// </summary>
        public static string MessageHashLengthError = "Bad message hash length";

        /// <summary>
        /// Thrown for any context over 255 bytes, and also for an empty context in SignWithContext
        /// and VerifyWithContext.
        /// </summary>
        public static string ContextLengthError = "Bad context parameter length";

        public static string InvalidSecretKeyError = "Invalid secret key";

        /// <summary>
        /// The 33-byte domain prefix for the 32-byte context methods. It differs from
        /// Ed25519PrehashPrefix only in its last byte (0 here, 1 there), which keeps the hash
        /// inputs of the two modes distinct.
        /// </summary>
        private static byte[] Ed25519ContextPrefix = new byte[]
        {
            83,
            105,
            103,
            69,
            100,
            50,
            53,
            53,
            49,
            57,
            32,
            110,
            111,
            32,
            69,
            100,
            50,
            53,
            53,
            49,
            57,
            32,
            99,
            111,
            108,
            108,
            105,
            115,
            105,
            111,
            110,
            115,
            0
        };

        /// <summary>
        /// Used by SignPrehashed and VerifyPrehashed at the start of both the nonce and challenge
        /// hashes.
        /// </summary>
        private static byte[] Ed25519PrehashPrefix = new byte[]
        {
            83,
            105,
            103,
            69,
            100,
            50,
            53,
            53,
            49,
            57,
            32,
            110,
            111,
            32,
            69,
            100,
            50,
            53,
            53,
            49,
            57,
            32,
            99,
            111,
            108,
            108,
            105,
            115,
            105,
            111,
            110,
            115,
            1
        };

        /// <summary>
        /// The 9-byte prefix used by Sign57 and Verify57; it differs from Ed448PrehashPrefix only
        /// in its final byte.
        /// </summary>
        private static byte[] Ed448Prefix = new byte[]
        {
            83,
            105,
            103,
            69,
            100,
            52,
            52,
            56,
            0
        };

        /// <summary>
        /// Used by SignPrehashed57 and VerifyPrehashed57 at the start of both the nonce and
        /// challenge hashes.
        /// </summary>
        private static byte[] Ed448PrehashPrefix = new byte[]
        {
            83,
            105,
            103,
            69,
            100,
            52,
            52,
            56,
            1
        };
    }
}
