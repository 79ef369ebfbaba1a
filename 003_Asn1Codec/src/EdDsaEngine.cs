/*
 * Signs and verifies messages under three key formats: 32-byte keys with 64-byte signatures over a
 * SHA-512 HashAlgorithm, 57-byte keys with 114-byte signatures over Sha512Digest, and a 144-byte
 * secret key paired with a 56-byte public key. Each 32- and 57-byte signer checks buffer lengths,
 * hashes and masks the secret key, hashes the tail of that result with any prefix, context and
 * message to get a nonce, then hashes the first signature part, the public key and the message to
 * get a challenge. Each verifier rebuilds that challenge from the same inputs in the same order,
 * so a change to the feeding order in a signer must be mirrored in its paired verifier. Every
 * method that hashes builds its own hash object and calls InitializeHash before each reuse of it.
 * The only shared state is the static prefixes, labels and error message strings.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// All members are static and callers supply every input and output buffer; results are written
    /// into the caller's arrays, except for the bool verifiers and HashSecret, which return values.
    /// </summary>
    internal sealed class EdDsaEngine
    {
        /// <summary>
        /// 32 is both the key length of the first format and the offset where the second half of
        /// its expanded key and the scalar half of a 64-byte signature begin.
        /// </summary>
        public const int Ed25519KeySize = 32;
        public const int Ed25519SignatureSize = 64;
        /// <summary>
        /// 57 is the wide key length; the wide signers read the expanded key from this offset for
        /// the nonce and place the scalar part of the signature here.
        /// </summary>
        public const int Ed448KeySize = 57;
        public const int Ed448SignatureSize = 114;
        public const int Ed448SecretHalfSize = 56;
        /// <summary>
        /// 56 bytes is the encoded scalar in wide signatures and the public key in the 144-byte
        /// format; 57 + 56 = 113 leaves one byte of a 114-byte wide signature, which is forced to
        /// zero.
        /// </summary>
        public const int Ed448ScalarSize = 56;
        /// <summary>
        /// In the 144-byte secret key, bytes 56..111 hold the public part and bytes 112..143 the
        /// 32-byte seed; bytes 0..55 are the only span not filled by those two copies in
        /// DeriveCurveSecret.
        /// </summary>
        public const int Ed448SecretKeySize = 144;
        /// <summary>
        /// 112 is both the seed offset in the 144-byte key (112 + 32 = 144) and the minimum
        /// signature length for DeriveSharedSecret, whose output is two 56-byte halves.
        /// </summary>
        public const int Ed448HalfOffset = 112;

        /// <summary>
        /// Public, mutable statics read by every length check; assigning a new string changes the
        /// text of every later CryptographicException of that kind across all methods.
        /// </summary>
        public static string KeyLengthErrorMessage = "Bad key parameter length";
        public static string PublicKeyLengthErrorMessage = "Bad public key parameter length";
        public static string SecretKeyLengthErrorMessage = "Bad secret key parameter length";
        public static string SignatureLengthErrorMessage = "Bad signature parameter length";
        public static string MessageHashLengthErrorMessage = "Bad message hash length";
        public static string ContextLengthErrorMessage = "Bad context parameter length";
        public static string InvalidSecretKeyErrorMessage = "Invalid secret key";

        /// <summary>
        /// Fed at the start of both hashes in the context and prehash paths; each plain prefix
        /// differs from its prehash partner only in its last byte, so the two modes feed different
        /// bytes for the same context and message.
        /// </summary>
        private static byte[] Dom2Prefix = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 0 };
        private static byte[] Dom2PrehashPrefix = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 1 };
        /// <summary>
        /// The wide counterparts of the two prefixes above, used only by the 57-byte and 114-byte
        /// methods.
        /// </summary>
        private static byte[] Dom4Prefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 0 };
        private static byte[] Dom4PrehashPrefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 1 };
        /// <summary>
        /// Labels hashed ahead of the seed: DerivePublicKeyLabel in DeriveCurveSecret and
        /// SignNonceLabel in DeriveSharedSecret, so the two hashes of the same seed start from
        /// different bytes.
        /// </summary>
        private static byte[] DerivePublicKeyLabel = new byte[] { 100, 101, 114, 105, 118, 101, 112, 107 };
        private static byte[] SignNonceLabel = new byte[] { 115, 105, 103, 110, 111, 110, 99, 101 };

        /// <summary>
        /// Signs message bytes offset..offset+length-1 with no prefix or context; Verify is its
        /// partner. Both keys must be exactly 32 bytes, while signature only needs at least 64,
        /// which Verify does not allow, so a longer buffer has to be trimmed before verifying.
        /// </summary>
        public static void Sign(byte[] message, int offset, int length, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            ProfileSet point = new ProfileSet();
            HashAlgorithm hash;
            byte[] expandedKey;
            byte[] nonce;
            byte[] challenge;
            bool invalid = secretKey.Length != Ed25519KeySize || publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }
            // Key lengths are checked before the signature length, so with both wrong the key
            // message is the one thrown.
            invalid = signature.Length < Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            // The hash of the 32-byte secret is the expanded key; bytes 0..31 are masked below and
            // bytes 32..63 feed the nonce hash.
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, secretKey.Length, 961, 920);
            // The masks clear the low three bits of byte 0, clear the top two bits of byte 31 and
            // set bit 6 of byte 31; e.g. 0xFF in both bytes becomes 0xF8 and 0x7F.
            // ComputePublicKey applies the same masks, so the key it derives matches the value
            // used here.
            expandedKey[0] &= 248;
            expandedKey[31] &= 63;
            expandedKey[31] |= 64;
            // The object just finished the expanded-key hash, so it is reinitialised before the
            // nonce inputs are fed.
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 65, 61);
            // Nonce input is expanded-key bytes 32..63 followed by the message, so the nonce
            // depends only on the secret key and the message; signing the same message twice feeds
            // identical bytes.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, expandedKey, Ed25519KeySize, Ed25519KeySize, expandedKey, Ed25519KeySize, 'Ě', 362);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 766, 719);
            nonce = (byte[])CryptoHelper.GetHashValue(hash);
            // The nonce passes through X, J and x before the challenge is hashed; the challenge
            // reads signature bytes 0..31, which the x call receives, so these calls must stay
            // ahead of the challenge hash.
            SymbolCoder.X(nonce);
            SymbolCoder.J(ref point, nonce);
            SymbolCoder.x(signature, point);
            // Challenge input order is signature bytes 0..31, the public key, then the message
            // through TransformFinalBlock; Verify feeds the same three in the same order.
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 784, 876);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed25519KeySize, signature, 0, 'ů', 287);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed25519KeySize, publicKey, 0, '|', 12);
            hash.TransformFinalBlock(message, offset, length);
            challenge = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(challenge);
            // K is given offset 32, the start of the signature half that Verify range-checks and
            // copies out as the scalar.
            SymbolCoder.K(signature, Ed25519KeySize, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Same flow as Sign, but both hashes start with Dom2Prefix, the bytes built from the
        /// context length, and the context. The context must be 1 to 255 bytes, the same rule
        /// VerifyWithContext enforces; SignPrehashed, by contrast, accepts an empty context.
        /// </summary>
        public static void SignWithContext(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            ProfileSet point = new ProfileSet();
            HashAlgorithm hash;
            byte[] expandedKey;
            byte[] contextLength;
            byte[] nonce;
            byte[] challenge;
            bool invalid = secretKey.Length != Ed25519KeySize || publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }
            invalid = context.Length == 0 || context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }
            invalid = signature.Length < Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            // The expanded key here comes from Asn1DigestReader.ComputeDigest over the whole
            // secret key rather than NameMatchSet.ComputeHash; the same three masks follow.
            expandedKey = (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(hash, secretKey, 285, 378);
            expandedKey[0] &= 248;
            expandedKey[31] &= 63;
            expandedKey[31] |= 64;
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 347, 295);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2Prefix, 0, Dom2Prefix.Length, Dom2Prefix, 0, 'G', 55);
            // contextLength is built once and fed to both the nonce and the challenge hash, so
            // both see identical length bytes.
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'Ϥ', 916);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'Ê', 186);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, expandedKey, Ed25519KeySize, Ed25519KeySize, expandedKey, Ed25519KeySize, '͍', 829);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 560, 513);
            nonce = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(nonce);
            SymbolCoder.J(ref point, nonce);
            SymbolCoder.x(signature, point);
            // The challenge repeats prefix, length bytes and context ahead of signature bytes
            // 0..31, the public key and the message, exactly the order VerifyWithContext uses.
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 559, 595);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2Prefix, 0, Dom2Prefix.Length, Dom2Prefix, 0, '̴', 836);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, '̌', 892);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ʖ', 742);
            hash.TransformBlock(signature, 0, Ed25519KeySize, signature, 0);
            hash.TransformBlock(publicKey, 0, Ed25519KeySize, publicKey, 0);
            hash.TransformFinalBlock(message, offset, length);
            challenge = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(challenge);
            SymbolCoder.K(signature, Ed25519KeySize, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Signs either a caller-supplied 64-byte digest (prehashed true) or a hash of the message
        /// computed here; digest then takes the message's place in both the nonce and the challenge
        /// hash. Context may be 0 to 255 bytes.
        /// </summary>
        public static void SignPrehashed(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            ProfileSet point = new ProfileSet();
            HashAlgorithm hash;
            byte[] expandedKey;
            byte[] nonce;
            byte[] challenge;
            byte[] contextLength;
            byte[] digest;
            bool invalid = secretKey.Length != Ed25519KeySize || publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }
            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }
            invalid = signature.Length < Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            // The digest length rule applies only to prehashed input; e.g. a 32-byte message with
            // prehashed true throws MessageHashLengthErrorMessage, while unhashed messages of any
            // length are accepted.
            if (prehashed)
            {
                if (length != 64)
                {
                    throw new CryptographicException(MessageHashLengthErrorMessage);
                }
                digest = new byte[length];
                ServerEventForwarder.o<System.Array, System.Array>(message, offset, digest, 0, length, 270, 'ř');
            }
            else
            {
                // Hashing the message uses the same object that will hash the secret key, so it is
                // reinitialised right after; the prehashed branch skips this because the object is
                // still fresh.
                digest = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, message, offset, length, 833, 792);
                HashInitializer.InitializeHash<HashAlgorithm>(hash, 793, 869);
            }
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, secretKey.Length, 982, 911);
            expandedKey[0] &= 248;
            expandedKey[31] &= 63;
            expandedKey[31] |= 64;
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 479, 419);
            // Both hashes begin with Dom2PrehashPrefix instead of Dom2Prefix, so prehashed
            // signatures never share hash input prefixes with SignWithContext signatures.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2PrehashPrefix, 0, Dom2PrehashPrefix.Length, Dom2PrehashPrefix, 0, 'M', 61);
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'ċ', 379);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ȋ', 635);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, expandedKey, Ed25519KeySize, Ed25519KeySize, expandedKey, Ed25519KeySize, '\'', 87);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, digest, 0, digest.Length, 369, 320);
            nonce = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(nonce);
            SymbolCoder.J(ref point, nonce);
            SymbolCoder.x(signature, point);
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 67, 63);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2PrehashPrefix, 0, Dom2PrehashPrefix.Length, Dom2PrehashPrefix, 0, '¼', 204);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'Ǧ', 406);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'Ⱥ', 586);
            hash.TransformBlock(signature, 0, Ed25519KeySize, signature, 0);
            hash.TransformBlock(publicKey, 0, Ed25519KeySize, publicKey, 0);
            hash.TransformFinalBlock(digest, 0, digest.Length);
            challenge = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(challenge);
            SymbolCoder.K(signature, Ed25519KeySize, challenge, expandedKey, nonce);
        }

        /// <summary>
        /// Checks a 64-byte signature against a 32-byte public key with no prefix or context. Wrong
        /// buffer lengths throw; a bad scalar half or an undecodable key returns false. Otherwise
        /// the challenge is rebuilt and the value derived from it must equal signature bytes 0..31.
        /// </summary>
        public static bool Verify(byte[] message, int offset, int length, byte[] publicKey, byte[] signature)
        {
            bool valid = false;
            ProfileSet publicPoint = new ProfileSet();
            ConfigSet checkPoint = new ConfigSet();
            HashAlgorithm hash;
            byte[] scalar;
            byte[] challenge;
            byte[] encoded;
            int index;
            bool invalid = publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }
            invalid = signature.Length != Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            // Signature bytes 32..63 hold the scalar. If any of the top 3 bits of byte 63 are set,
            // or the scalar is not below the group order, the scalar is out of range and the
            // signature is rejected. A public key that does not decode also gives false.
            invalid = (signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !SymbolCoder.i(ref publicPoint, publicKey);
            if (!invalid)
            {
                // The o call is given signature offset 32 and length 32, the scalar half that
                // passed the range checks above.
                scalar = new byte[Ed25519KeySize];
                ServerEventForwarder.o<System.Array, System.Array>(signature, Ed25519KeySize, scalar, 0, Ed25519KeySize, 626, 'ȥ');
                // hash is still fresh here, so the challenge inputs go straight in: signature
                // bytes 0..31, the public key and the message, the order Sign uses.
                CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed25519KeySize, signature, 0, 'ϑ', 929);
                CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed25519KeySize, publicKey, 0, 'Ń', 307);
                ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 623, 606);
                challenge = (byte[])CryptoHelper.GetHashValue(hash);
                SymbolCoder.X(challenge);
                // checkPoint is computed from the challenge, the public point decoded above and
                // the copied scalar, and encoded is then produced from checkPoint by the u call.
                SymbolCoder.s(ref checkPoint, challenge, publicPoint, scalar);
                encoded = new byte[Ed25519KeySize];
                SymbolCoder.u(encoded, checkPoint);
                // valid becomes true only after every earlier check passed; the loop resets it to
                // false at the first differing byte and stops there.
                valid = true;
                for (index = 0; index < Ed25519KeySize; ++index)
                {
                    if (encoded[index] != signature[index])
                    {
                        valid = false;
                        break;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Partner of SignWithContext: the same 1..255 context rule, then the same range and decode
        /// checks as Verify before any hashing, returning false early when they fail.
        /// </summary>
        public static bool VerifyWithContext(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] signature)
        {
            ProfileSet publicPoint;
            ConfigSet checkPoint;
            HashAlgorithm hash;
            byte[] scalar;
            byte[] challenge;
            byte[] encoded;
            byte[] contextLength;
            int index;
            bool invalid = publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }
            invalid = signature.Length != Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            invalid = context.Length == 0 || context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }
            publicPoint = new ProfileSet();
            checkPoint = new ConfigSet();
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            // Evaluated left to right with short-circuiting, so the public key is only passed to i
            // once both scalar checks have passed.
            invalid = (signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !SymbolCoder.i(ref publicPoint, publicKey);
            if (invalid)
            {
                return false;
            }
            scalar = new byte[Ed25519KeySize];
            ServerEventForwarder.o<System.Array, System.Array>(signature, Ed25519KeySize, scalar, 0, Ed25519KeySize, 515, 'ɔ');
            // The challenge is Dom2Prefix, context length bytes, context, signature bytes 0..31,
            // public key and message, matching SignWithContext's second hash.
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2Prefix, 0, Dom2Prefix.Length, Dom2Prefix, 0, 'ċ', 379);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'Ϛ', 938);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'Π', 976);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed25519KeySize, signature, 0, 'ʼ', 716);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed25519KeySize, publicKey, 0, 'ʻ', 715);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 250, 203);
            challenge = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(challenge);
            SymbolCoder.s(ref checkPoint, challenge, publicPoint, scalar);
            encoded = new byte[Ed25519KeySize];
            SymbolCoder.u(encoded, checkPoint);
            // All 32 bytes must match for true; the first difference returns false.
            for (index = 0; index < Ed25519KeySize; ++index)
            {
                if (encoded[index] != signature[index])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Partner of SignPrehashed. The range and decode checks run before the prehashed length
        /// check, so an out-of-range signature returns false even when a prehashed message is not
        /// 64 bytes, while a signature passing those checks with such a message throws.
        /// </summary>
        public static bool VerifyPrehashedWithContext(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            ProfileSet publicPoint;
            ConfigSet checkPoint;
            HashAlgorithm hash;
            byte[] scalar;
            byte[] challenge;
            byte[] encoded;
            byte[] digest;
            byte[] contextLength;
            int index;
            bool invalid = publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }
            invalid = signature.Length != Ed25519SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }
            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }
            publicPoint = new ProfileSet();
            checkPoint = new ConfigSet();
            invalid = (signature[63] & 224) != 0 || !IsScalarBelowOrder(signature, 32) || !SymbolCoder.i(ref publicPoint, publicKey);
            if (invalid)
            {
                return false;
            }
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            if (prehashed)
            {
                if (length != 64)
                {
                    throw new CryptographicException(MessageHashLengthErrorMessage);
                }
                digest = new byte[length];
                ServerEventForwarder.o<System.Array, System.Array>(message, offset, digest, 0, length, 445, 'Ǫ');
            }
            else
            {
                // When not prehashed the message is hashed with the same object, which is then
                // reinitialised, mirroring SignPrehashed so both sides derive digest the same way.
                digest = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, message, offset, length, 917, 972);
                HashInitializer.InitializeHash<HashAlgorithm>(hash, 971, 951);
            }
            scalar = new byte[Ed25519KeySize];
            ServerEventForwarder.o<System.Array, System.Array>(signature, Ed25519KeySize, scalar, 0, Ed25519KeySize, 556, 'ɻ');
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            // Order matches SignPrehashed's challenge: Dom2PrehashPrefix, context length bytes,
            // context, signature bytes 0..31, public key, then digest.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom2PrehashPrefix, 0, Dom2PrehashPrefix.Length, Dom2PrehashPrefix, 0, 'ά', 988);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, '[', 43);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ȸ', 584);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed25519KeySize, signature, 0, '΅', 1013);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed25519KeySize, publicKey, 0, 'd', 20);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, digest, 0, digest.Length, 967, 1014);
            challenge = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.X(challenge);
            SymbolCoder.s(ref checkPoint, challenge, publicPoint, scalar);
            encoded = new byte[Ed25519KeySize];
            SymbolCoder.u(encoded, checkPoint);
            for (index = 0; index < Ed25519KeySize; ++index)
            {
                if (encoded[index] != signature[index])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Derives the 32-byte public key from the hash of the secret key, masked exactly as in
        /// Sign, passed through J and written via x into publicKey. VerifyMixedKeys and HashSecret
        /// both rely on this derivation.
        /// </summary>
        public static void ComputePublicKey(byte[] secretKey, byte[] publicKey)
        {
            ProfileSet point;
            HashAlgorithm hash;
            byte[] expandedKey;
            bool invalid = secretKey.Length != Ed25519KeySize || publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            point = new ProfileSet();
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, secretKey.Length, 318, 359);
            expandedKey[0] &= 248;
            expandedKey[31] &= 63;
            expandedKey[31] |= 64;
            SymbolCoder.J(ref point, expandedKey);
            SymbolCoder.x(publicKey, point);
        }

        /// <summary>
        /// The length check runs first, so a wrong-sized buffer throws before anything is written;
        /// secretKey is then passed to the random fill and afterwards to ComputePublicKey.
        /// </summary>
        public static void GenerateKeyPair(byte[] publicKey, byte[] secretKey)
        {
            object random;
            bool invalid = secretKey.Length != Ed25519KeySize || publicKey.Length != Ed25519KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            random = CryptoHelper.CreateRandomGenerator("RNG");
            AesEncryptStream.FillRandomBytes<RandomNumberGenerator>((RandomNumberGenerator)random, secretKey, 'ā', 311);
            ComputePublicKey(secretKey, publicKey);
        }

        /// <summary>
        /// Produces a 114-byte signature with 57-byte keys and a 0..255-byte context; unlike Sign,
        /// the signature buffer must be exactly 114 bytes. Nonce and challenge both begin with
        /// Dom4Prefix, context length bytes and context, and the challenge covers signature bytes
        /// 0..56, public key and message, as VerifyWide expects.
        /// </summary>
        public static void SignWide(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            uint[] secretScalar;
            uint[] challenge;
            uint[] nonce;
            LogWriter point;
            Sha512Digest hash;
            byte[] expandedKey;
            byte[] nonceHash;
            byte[] challengeHash;
            byte[] encoded;
            byte[] contextLength;

            bool invalid = secretKey.Length != Ed448KeySize || publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }

            invalid = signature.Length != Ed448SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            point = new LogWriter();
            hash = new Sha512Digest();
            // Every hash in this method is preceded by an i(912) call on the object, and each
            // reuse by InitializeHash first; the wide verifiers repeat the same pattern.
            hash.i(912);
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, Ed448KeySize, 418, 507);
            // The masks clear the two low bits of byte 0 and set the top bit of byte 55; e.g. 0x03
            // becomes 0x00 and 0x01 becomes 0x81. ComputeCurvePublicKey and SignPrehashedWide
            // apply the same masks, so the derived public key matches this secret scalar.
            expandedKey[0] &= 252;
            expandedKey[55] |= 128;
            // 14 words of 32 bits hold 448 bits, matching the 56-byte scalar length (56 × 8 =
            // 448).
            secretScalar = new uint[14];
            SymbolCoder.HV(ref secretScalar, expandedKey);
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 8, 116);
            hash.i(912);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4Prefix, 0, Dom4Prefix.Length, Dom4Prefix, 0, 'Ĵ', 324);
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'ģ', 339);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, '\u0081', 241);
            // Nonce input includes the expanded key from offset 57 for 57 bytes, i.e. bytes
            // 57..113.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, expandedKey, Ed448KeySize, Ed448KeySize, expandedKey, Ed448KeySize, '·', 199);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 762, 715);
            nonceHash = (byte[])CryptoHelper.GetHashValue(hash);
            nonce = new uint[14];
            SymbolCoder.xD(ref nonce, nonceHash, nonceHash.Length);
            SymbolCoder.HJ(point, nonce);
            SymbolCoder.AV(signature, point);
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 162, 222);
            hash.i(912);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4Prefix, 0, Dom4Prefix.Length, Dom4Prefix, 0, '*', 90);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'ˑ', 673);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ĺ', 330);
            // The challenge reads signature bytes 0..56, which the AV call received, so AV must
            // come before this hash.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed448KeySize, signature, 0, 'ȸ', 584);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed448KeySize, publicKey, 0, 'Ϭ', 924);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 252, 205);
            challengeHash = (byte[])CryptoHelper.GetHashValue(hash);
            challenge = new uint[14];
            SymbolCoder.xD(ref challenge, challengeHash, challengeHash.Length);
            SymbolCoder.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            // The 56-byte encoding is copied to signature offset 57, filling bytes 57..112 (57 +
            // 56 = 113); byte 113 lies outside the copy, so it is zeroed explicitly, and
            // VerifyWide rejects any signature where it is not zero.
            encoded = new byte[Ed448ScalarSize];
            SymbolCoder.xK(ref encoded, nonce, Ed448ScalarSize);
            Array.Copy(encoded, 0, signature, Ed448KeySize, Ed448ScalarSize);
            signature[113] = 0;
        }

        /// <summary>
        /// Wide counterpart of SignPrehashed: a prehashed input must be exactly 64 bytes, otherwise
        /// the message is hashed here first. Dom4PrehashPrefix replaces Dom4Prefix in both hashes
        /// and digest replaces the message; VerifyPrehashedWide feeds the same sequence.
        /// </summary>
        public static void SignPrehashedWide(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature)
        {
            uint[] secretScalar;
            uint[] challenge;
            uint[] nonce;
            LogWriter point;
            Sha512Digest hash;
            byte[] expandedKey;
            byte[] nonceHash;
            byte[] challengeHash;
            byte[] encoded;
            byte[] contextLength;
            byte[] digest;

            bool invalid = secretKey.Length != Ed448KeySize || publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }

            invalid = signature.Length != Ed448SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            point = new LogWriter();
            hash = new Sha512Digest();
            // The 64-byte rule is checked after the key, context and signature lengths, so those
            // errors are reported first when several inputs are wrong.
            if (prehashed)
            {
                if (length != 64)
                {
                    throw new CryptographicException(MessageHashLengthErrorMessage);
                }
                digest = new byte[length];
                ServerEventForwarder.o<System.Array, System.Array>(message, offset, digest, 0, length, 1013, '\u03A2');
            }
            else
            {
                // The message hash is preceded by i(512), while every later hash in this method
                // gets InitializeHash then i(912); VerifyPrehashedWide uses the same two arguments
                // so both sides feed the object the same way.
                hash.i(512);
                digest = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, message, offset, length, 281, 320);
            }

            HashInitializer.InitializeHash<HashAlgorithm>(hash, 637, 513);
            hash.i(912);
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, Ed448KeySize, 866, 827);
            expandedKey[0] &= 252;
            expandedKey[55] |= 128;
            secretScalar = new uint[14];
            SymbolCoder.HV(ref secretScalar, expandedKey);
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 321, 317);
            hash.i(912);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4PrehashPrefix, 0, Dom4PrehashPrefix.Length, Dom4PrehashPrefix, 0, '<', 76);
            contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'é', 153);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ʳ', 707);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, expandedKey, Ed448KeySize, Ed448KeySize, expandedKey, Ed448KeySize, 'Ζ', 998);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, digest, 0, digest.Length, 64, 113);
            nonceHash = (byte[])CryptoHelper.GetHashValue(hash);
            nonce = new uint[14];
            SymbolCoder.xD(ref nonce, nonceHash, nonceHash.Length);
            SymbolCoder.HJ(point, nonce);
            SymbolCoder.AV(signature, point);
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 440, 452);
            hash.i(912);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4PrehashPrefix, 0, Dom4PrehashPrefix.Length, Dom4PrehashPrefix, 0, '>', 78);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, '\n', 122);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ť', 277);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed448KeySize, signature, 0, 'Ɔ', 502);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed448KeySize, publicKey, 0, '¦', 214);
            // digest is the last challenge input, the same position VerifyPrehashedWide gives it.
            hash.TransformFinalBlock(digest, 0, digest.Length);
            challengeHash = (byte[])CryptoHelper.GetHashValue(hash);
            challenge = new uint[14];
            SymbolCoder.xD(ref challenge, challengeHash, challengeHash.Length);
            SymbolCoder.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            encoded = new byte[Ed448ScalarSize];
            SymbolCoder.xK(ref encoded, nonce, Ed448ScalarSize);
            Array.Copy(encoded, 0, signature, Ed448KeySize, Ed448ScalarSize);
            signature[113] = 0;
        }

        /// <summary>
        /// Checks a 114-byte signature against a 57-byte public key and a 0..255-byte context.
        /// Wrong lengths throw; a nonzero byte 113, a public key or signature rejected by AD, or a
        /// zero HV result for the scalar gives false. Otherwise the challenge is rebuilt in
        /// SignWide's order and the result is Hw's comparison of two computed values.
        /// </summary>
        public static bool VerifyWide(byte[] message, int offset, int length, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool valid;
            TextCodec2 sum;
            TextCodec2 commitment;
            TextCodec2 expected;
            CertificateHolder addend;
            LogWriter publicPoint;
            LogWriter noncePoint;
            Sha512Digest hash;
            byte[] scalarBytes;
            byte[] contextLength;
            byte[] challengeHash;
            uint[] scalar;
            uint[] challenge;

            bool invalid = publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }

            invalid = signature.Length != Ed448SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }

            sum = new TextCodec2();
            commitment = new TextCodec2();
            expected = new TextCodec2();
            addend = new CertificateHolder();
            publicPoint = new LogWriter();
            noncePoint = new LogWriter();

            // Short-circuit order: the byte-113 test runs first, then AD on the public key, and
            // only then AD on the signature.
            invalid = signature[113] != 0 || !SymbolCoder.AD(ref publicPoint, publicKey) || !SymbolCoder.AD(ref noncePoint, signature);
            if (invalid)
            {
                valid = false;
            }
            else
            {
                scalarBytes = new byte[Ed448KeySize];
                scalar = new uint[14];
                // The o call is given offset 57 and length 57, the span 57..113, which includes
                // the byte already required to be zero.
                ServerEventForwarder.o<System.Array, System.Array>(signature, Ed448KeySize, scalarBytes, 0, Ed448KeySize, 386, 'Ǖ');
                // A zero return from HV rejects the signature before any hashing is done.
                invalid = SymbolCoder.HV(ref scalar, scalarBytes) == 0u;
                if (invalid)
                {
                    valid = false;
                }
                else
                {
                    hash = new Sha512Digest();
                    // A fresh Sha512Digest gets the same i(912) call that SignWide applies before
                    // its challenge hash.
                    hash.i(912);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4Prefix, 0, Dom4Prefix.Length, Dom4Prefix, 0, 'Ȥ', 596);
                    contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, 'ź', 266);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'Ț', 618);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed448KeySize, signature, 0, '͈', 824);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed448KeySize, publicKey, 0, 'ƙ', 489);
                    ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 142, 191);
                    challengeHash = (byte[])CryptoHelper.GetHashValue(hash);
                    challenge = new uint[14];
                    SymbolCoder.xD(ref challenge, challengeHash, challengeHash.Length);
                    // expected comes from the scalar; sum comes from publicPoint and the challenge
                    // and is then combined with addend, which comes from noncePoint. Both pass
                    // through QQ before Hw compares them.
                    SymbolCoder.xr(ref expected, scalar, 448);
                    SymbolCoder.Hk(ref sum, publicPoint);
                    SymbolCoder.HC(ref sum, challenge);
                    SymbolCoder.Hk(ref commitment, noncePoint);
                    SymbolCoder.HS(ref addend, commitment);
                    SymbolCoder.AJ(ref sum, addend);
                    SymbolCoder.QQ(expected);
                    SymbolCoder.QQ(sum);

                    valid = SymbolCoder.Hw(sum, expected);
                }
            }

            return valid;
        }

        /// <summary>
        /// Partner of SignPrehashedWide. The 64-byte digest check runs only after the signature
        /// passes the byte-113, AD and HV checks, so a malformed signature returns false rather
        /// than throwing over a wrong digest length.
        /// </summary>
        public static bool VerifyPrehashedWide(byte[] message, int offset, int length, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            bool valid;
            TextCodec2 sum;
            TextCodec2 commitment;
            TextCodec2 expected;
            CertificateHolder addend;
            LogWriter publicPoint;
            LogWriter noncePoint;
            Sha512Digest hash;
            byte[] scalarBytes;
            byte[] contextLength;
            byte[] challengeHash;
            byte[] digest;
            uint[] scalar;
            uint[] challenge;

            bool invalid = publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }

            invalid = signature.Length != Ed448SignatureSize;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            invalid = context.Length > 255;
            if (invalid)
            {
                throw new CryptographicException(ContextLengthErrorMessage);
            }

            sum = new TextCodec2();
            commitment = new TextCodec2();
            expected = new TextCodec2();
            addend = new CertificateHolder();
            publicPoint = new LogWriter();
            noncePoint = new LogWriter();

            invalid = signature[113] != 0 || !SymbolCoder.AD(ref publicPoint, publicKey) || !SymbolCoder.AD(ref noncePoint, signature);
            if (invalid)
            {
                valid = false;
            }
            else
            {
                scalarBytes = new byte[Ed448KeySize];
                scalar = new uint[14];
                ServerEventForwarder.o<System.Array, System.Array>(signature, Ed448KeySize, scalarBytes, 0, Ed448KeySize, 40, '\u007F');
                invalid = SymbolCoder.HV(ref scalar, scalarBytes) == 0u;
                if (invalid)
                {
                    valid = false;
                }
                else
                {
                    hash = new Sha512Digest();
                    if (prehashed)
                    {
                        if (length != 64)
                        {
                            throw new CryptographicException(MessageHashLengthErrorMessage);
                        }
                        digest = new byte[length];
                        ServerEventForwarder.o<System.Array, System.Array>(message, offset, digest, 0, length, 696, '˯');
                    }
                    else
                    {
                        // Mirrors SignPrehashedWide: i(512) before the message hash, then
                        // InitializeHash and i(912) before the challenge, so both sides feed the
                        // object identically.
                        hash.i(512);
                        digest = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, message, offset, length, 849, 776);
                    }

                    HashInitializer.InitializeHash<HashAlgorithm>(hash, 124, 0);
                    hash.i(912);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, Dom4PrehashPrefix, 0, Dom4PrehashPrefix.Length, Dom4PrehashPrefix, 0, 'Ɲ', 493);
                    contextLength = (byte[])PemEncodingHelper.IntToMinimalBytes(context.Length);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, contextLength, 0, contextLength.Length, contextLength, 0, '\0', 112);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, context, 0, context.Length, context, 0, 'ͫ', 795);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed448KeySize, signature, 0, '˲', 642);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, Ed448KeySize, publicKey, 0, 'Ğ', 366);
                    ReadWriteBuffer.TransformData<HashAlgorithm>(hash, digest, 0, digest.Length, 702, 655);
                    challengeHash = (byte[])CryptoHelper.GetHashValue(hash);
                    challenge = new uint[14];
                    SymbolCoder.xD(ref challenge, challengeHash, challengeHash.Length);
                    SymbolCoder.xr(ref expected, scalar, 448);
                    SymbolCoder.Hk(ref sum, publicPoint);
                    SymbolCoder.HC(ref sum, challenge);
                    SymbolCoder.Hk(ref commitment, noncePoint);
                    SymbolCoder.HS(ref addend, commitment);
                    SymbolCoder.AJ(ref sum, addend);
                    SymbolCoder.QQ(expected);
                    SymbolCoder.QQ(sum);

                    valid = SymbolCoder.Hw(sum, expected);
                }
            }

            return valid;
        }

        /// <summary>
        /// Derives a 57-byte public key: the secret is hashed after i(912), masked exactly as in
        /// SignWide, converted by HV into a 14-word scalar and handed to HJ and then AV with
        /// publicKey. Both buffers must be exactly 57 bytes.
        /// </summary>
        public static void ComputeCurvePublicKey(byte[] secretKey, byte[] publicKey)
        {
            LogWriter point;
            uint[] scalar;
            Sha512Digest hash;
            byte[] expandedKey;
            bool invalid = secretKey.Length != Ed448KeySize || publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            point = new LogWriter();
            scalar = new uint[14];
            hash = new Sha512Digest();
            hash.i(912);
            expandedKey = (byte[])NameMatchSet.ComputeHash<HashAlgorithm>(hash, secretKey, 0, Ed448KeySize, 854, 783);
            expandedKey[0] &= 252;
            expandedKey[55] |= 128;
            SymbolCoder.HV(ref scalar, expandedKey);
            SymbolCoder.HJ(point, scalar);
            SymbolCoder.AV(publicKey, point);
        }

        /// <summary>
        /// The length check runs before the random fill, so a wrong-sized buffer throws with
        /// nothing written; the filled secret then goes to ComputeCurvePublicKey.
        /// </summary>
        public static void GenerateCurveKeyPair(byte[] publicKey, byte[] secretKey)
        {
            object random;
            bool invalid = secretKey.Length != Ed448KeySize || publicKey.Length != Ed448KeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            random = CryptoHelper.CreateRandomGenerator("RNG");
            AesEncryptStream.FillRandomBytes<RandomNumberGenerator>((RandomNumberGenerator)random, secretKey, '\u0003', 53);
            ComputeCurvePublicKey(secretKey, publicKey);
        }

        /// <summary>
        /// Builds a 144-byte secret key from a 32-byte seed. The seed goes to bytes 112..143, the
        /// hash of DerivePublicKeyLabel followed by the seed gives the scalar, xK receives
        /// secretKey with length 56, and a 56-byte public encoding is copied into bytes 56..111,
        /// where ExtractPublicPart and DeriveSharedSecret read it.
        /// </summary>
        public static void DeriveCurveSecret(byte[] seed, byte[] secretKey)
        {
            byte[] seedHash;
            TextCodec2 point;
            RecordSet encodedPoint;
            HashAlgorithm hash;
            uint[] scalar;
            byte[] publicKey;
            bool invalid = seed.Length != Ed25519KeySize || secretKey.Length != Ed448SecretKeySize;
            if (invalid)
            {
                throw new CryptographicException(KeyLengthErrorMessage);
            }

            point = new TextCodec2();
            encodedPoint = new RecordSet();
            // 112 + 32 = 144, so the seed exactly fills the tail of the secret key.
            ServerEventForwarder.o<System.Array, System.Array>(seed, 0, secretKey, Ed448HalfOffset, Ed25519KeySize, 263, 'Ő');
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, DerivePublicKeyLabel, 0, DerivePublicKeyLabel.Length, DerivePublicKeyLabel, 0, 'Ƅ', 500);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, seed, 0, seed.Length, 233, 216);
            seedHash = (byte[])CryptoHelper.GetHashValue(hash);
            scalar = new uint[14];
            SymbolCoder.xD(ref scalar, seedHash, seedHash.Length);
            SymbolCoder.xK(ref secretKey, scalar, Ed448ScalarSize);
            SymbolCoder.xr(ref point, scalar, 448);
            SymbolCoder.He(ref encodedPoint, point);
            publicKey = new byte[Ed448ScalarSize];
            SymbolCoder.AN(publicKey, encodedPoint);
            // Storing the public encoding inside the secret key lets DeriveSharedSecret hash it
            // without recomputing it; ValidateSharedSecret hashes the separately held public key
            // in the same position, so the two must be the same bytes.
            Array.Copy(publicKey, 0, secretKey, Ed448ScalarSize, Ed448ScalarSize);
        }

        /// <summary>
        /// The o call is given secretKey at offset 56 with length 56, the span where
        /// DeriveCurveSecret places the public encoding. The output must be 56 bytes, not the 57
        /// used by the wide key methods.
        /// </summary>
        public static void ExtractPublicPart(byte[] secretKey, byte[] publicKey)
        {
            bool invalid = secretKey.Length != Ed448SecretKeySize;
            if (invalid)
            {
                throw new CryptographicException(SecretKeyLengthErrorMessage);
            }

            invalid = publicKey.Length != Ed448ScalarSize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }

            ServerEventForwarder.o<System.Array, System.Array>(secretKey, Ed448ScalarSize, publicKey, 0, Ed448ScalarSize, 696, '˯');
        }

        /// <summary>
        /// Writes a two-part result into the first 112 bytes of signature using a 144-byte secret
        /// key. The nonce hash covers SignNonceLabel, the seed at 112..143, the message and the
        /// seed again; the challenge hash covers bytes 56..111 of the key, the first result half
        /// and the message, the order ValidateSharedSecret uses with its own public key.
        /// </summary>
        public static void DeriveSharedSecret(byte[] message, int offset, int length, byte[] secretKey, byte[] signature)
        {
            byte[] hashValue;
            TextCodec2 point;
            RecordSet encodedPoint;
            uint carry;
            HashAlgorithm hash;
            uint[] secretScalar, nonce, challenge;
            byte[] encoded;
            bool invalid = secretKey.Length != Ed448SecretKeySize;
            if (invalid)
            {
                throw new CryptographicException(SecretKeyLengthErrorMessage);
            }

            // Only a minimum of 112 bytes is required; any bytes past 111 are left unchanged by
            // the two final copies.
            invalid = signature.Length < Ed448HalfOffset;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            point = new TextCodec2();
            encodedPoint = new RecordSet();
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            secretScalar = new uint[14];
            nonce = new uint[14];
            challenge = new uint[14];
            // A zero HV result on the secret key throws here before any hashing, whereas
            // ValidateSharedSecret returns false for a zero HV result on its scalar.
            invalid = SymbolCoder.HV(ref secretScalar, secretKey) == 0u;
            if (invalid)
            {
                throw new CryptographicException(InvalidSecretKeyErrorMessage);
            }

            // hash is fresh, so the nonce inputs need no reinitialisation; the seed span is fed
            // twice, once before and once after the message.
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, SignNonceLabel, 0, SignNonceLabel.Length, SignNonceLabel, 0, 'Ū', 282);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, secretKey, Ed448HalfOffset, Ed25519KeySize, secretKey, Ed448HalfOffset, 'í', 157);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, message, offset, length, message, offset, '͇', 823);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, secretKey, Ed448HalfOffset, Ed25519KeySize, 188, 141);
            hashValue = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.xD(ref nonce, hashValue, hashValue.Length);
            SymbolCoder.xr(ref point, nonce, 448);
            SymbolCoder.QQ(point);
            SymbolCoder.He(ref encodedPoint, point);
            encoded = new byte[Ed448ScalarSize];
            SymbolCoder.AN(encoded, encodedPoint);
            // The object just produced the nonce hash, so it is reinitialised before the challenge
            // inputs.
            HashInitializer.InitializeHash<HashAlgorithm>(hash, 175, 211);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, secretKey, Ed448ScalarSize, Ed448ScalarSize, secretKey, Ed448ScalarSize, 'Ͼ', 910);
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, encoded, 0, encoded.Length, encoded, 0, 'Ò', 162);
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 124, 77);
            hashValue = (byte[])CryptoHelper.GetHashValue(hash);
            SymbolCoder.xD(ref challenge, hashValue, hashValue.Length);
            SymbolCoder.Ht(ref challenge, 14);
            SymbolCoder.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            carry = (uint)SymbolCoder.M(ref nonce, nonce, 14, nonce, 0, 14, -1);
            SymbolCoder.xg(ref nonce, 14, carry);
            // Bytes 0..55 take the first half now, because encoded is passed by ref to xK next and
            // may no longer hold that half afterwards.
            Array.Copy(encoded, 0, signature, 0, Ed448ScalarSize);
            SymbolCoder.xK(ref encoded, nonce, Ed448ScalarSize);
            // The second half lands at bytes 56..111 (56 + 56 = 112), the span
            // ValidateSharedSecret reads as the scalar.
            Array.Copy(encoded, 0, signature, Ed448ScalarSize, Ed448ScalarSize);
        }

        /// <summary>
        /// Partner of DeriveSharedSecret with a 56-byte public key. Wrong lengths throw; Aq
        /// rejecting the key or the signature, a zero HV result, or a zero Hp result gives false.
        /// Otherwise the challenge over public key, signature bytes 0..55 and message feeds the
        /// final Ay comparison against noncePoint.
        /// </summary>
        public static bool ValidateSharedSecret(byte[] message, int offset, int length, byte[] publicKey, byte[] signature)
        {
            RecordSet publicPoint;
            RecordSet noncePoint;
            byte[] hashValue;
            TextCodec2 point;
            HashAlgorithm hash;
            uint[] scalar;
            uint[] challenge;
            byte[] scalarBytes;
            bool valid;
            bool invalid = publicKey.Length != Ed448ScalarSize;
            if (invalid)
            {
                throw new CryptographicException(PublicKeyLengthErrorMessage);
            }

            invalid = signature.Length < Ed448HalfOffset;
            if (invalid)
            {
                throw new CryptographicException(SignatureLengthErrorMessage);
            }

            publicPoint = new RecordSet();
            noncePoint = new RecordSet();
            point = new TextCodec2();
            hash = CryptoHelper.CreateHashAlgorithm("SHA512");
            if (!SymbolCoder.Aq(ref publicPoint, publicKey))
            {
                valid = false;
            }
            else
            {
                scalar = new uint[14];
                challenge = new uint[14];
                scalarBytes = new byte[Ed448ScalarSize];
                // The o call is given signature offset 56 and length 56, the half
                // DeriveSharedSecret writes last.
                ServerEventForwarder.o<System.Array, System.Array>(signature, Ed448ScalarSize, scalarBytes, 0, Ed448ScalarSize, 438, 'ǡ');
                if (SymbolCoder.HV(ref scalar, scalarBytes) == 0u)
                {
                    valid = false;
                }
                else
                {
                    // The challenge is hashed before Aq is run on the signature, so a rejected
                    // first half still costs one hash before false is returned.
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, publicKey, 0, publicKey.Length, publicKey, 0, 'ʗ', 743);
                    CbcCipher.TransformHashBlock<HashAlgorithm>(hash, signature, 0, Ed448ScalarSize, signature, 0, 'ϳ', 899);
                    ReadWriteBuffer.TransformData<HashAlgorithm>(hash, message, offset, length, 303, 286);
                    hashValue = (byte[])CryptoHelper.GetHashValue(hash);
                    SymbolCoder.xD(ref challenge, hashValue, hashValue.Length);
                    if (!SymbolCoder.Aq(ref noncePoint, signature))
                    {
                        valid = false;
                    }
                    else if (SymbolCoder.Hp(ref point, publicPoint) == 0)
                    {
                        valid = false;
                    }
                    else
                    {
                        SymbolCoder.DecodeBlocks(point, challenge, 446, scalar, 446);
                        // publicPoint is reused as He's output after its last read in Hp, so its
                        // earlier value is no longer needed at this point.
                        SymbolCoder.He(ref publicPoint, point);
                        valid = SymbolCoder.Ay(noncePoint, publicPoint) != 0;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Checks key lengths and, when checkPair is set and both keys are present, that the public
        /// key equals the one derived from the secret. Null and empty both count as absent, and
        /// both absent gives false. Each present key must be 32 or 57 bytes and both must have the
        /// same length; e.g. a 32-byte public key with a 57-byte secret gives false without
        /// deriving anything.
        /// </summary>
        public static bool VerifyMixedKeys(byte[] publicKey, byte[] secretKey, bool checkPair)
        {
            bool valid = true;
            bool hasPublicKey = publicKey != null && publicKey.Length > 0;
            bool hasSecretKey = secretKey != null && secretKey.Length > 0;
            byte[] derived;
            if (!hasPublicKey && !hasSecretKey)
            {
                valid = false;
            }

            if (hasPublicKey)
            {
                valid = valid && (publicKey.Length == Ed25519KeySize || publicKey.Length == Ed448KeySize);
            }

            if (hasSecretKey)
            {
                valid = valid && (secretKey.Length == Ed25519KeySize || secretKey.Length == Ed448KeySize);
                if (hasPublicKey)
                {
                    valid = valid && secretKey.Length == publicKey.Length;
                }
            }

            // Derivation runs only after the length checks passed, so the length checks inside
            // ComputePublicKey and ComputeCurvePublicKey always pass here; with just one key
            // present the result rests on lengths alone.
            if (valid && checkPair && hasPublicKey && hasSecretKey)
            {
                if (publicKey.Length == Ed25519KeySize)
                {
                    derived = new byte[Ed25519KeySize];
                    ComputePublicKey(secretKey, derived);
                    valid = PemEncodingHelper.BytesEqual(publicKey, derived);
                }
                else if (publicKey.Length == Ed448KeySize)
                {
                    derived = new byte[Ed448KeySize];
                    ComputeCurvePublicKey(secretKey, derived);
                    valid = PemEncodingHelper.BytesEqual(publicKey, derived);
                }
                else
                {
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns a newly allocated public key derived from secretKey: a 32-byte secret goes
        /// through ComputePublicKey, and any other length goes through ComputeCurvePublicKey, which
        /// throws CryptographicException unless the secret is 57 bytes.
        /// </summary>
        public static byte[] HashSecret(byte[] secretKey)
        {
            byte[] publicKey;
            if (secretKey.Length == Ed25519KeySize)
            {
                publicKey = new byte[Ed25519KeySize];
                ComputePublicKey(secretKey, publicKey);
            }
            else
            {
                publicKey = new byte[Ed448KeySize];
                ComputeCurvePublicKey(secretKey, publicKey);
            }
            return publicKey;
        }

        /// <summary>
        /// Compares the 32 bytes at data[offset..offset+31] with the table as little-endian
        /// numbers, starting at index 31, the most significant byte. The first differing byte
        /// decides, and full equality returns false, so a value equal to the table is rejected.
        /// E.g. data[offset+31] = 0x11 returns false at once, 0x0F returns true at once, and 0x10
        /// moves the comparison down to index 30. Callers pass offset 32 on a 64-byte signature, so
        /// the reads end at byte 63.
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
    }
}
