/*
 * Signs and verifies messages and derives keys in three forms: 32-byte key pairs with 64-byte
 * signatures, 57-byte key pairs with 114-byte signatures, and 144-byte secret keys with 56-byte
 * public keys and 112-byte signatures. Each call creates its own hash object and working values,
 * and the only shared data are static message strings and private byte tables that no method
 * writes, so calls can come in any order. In the 32- and 57-byte forms, signing hashes the private
 * key, clamps it, and hashes the other half with an optional domain prefix, context and message to
 * make a nonce. A second round over the first signature part, the public key and the message makes
 * a challenge. Each verifier rebuilds that challenge from the same inputs in the same order and
 * hands it to EZi calls whose result decides the returned bool.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace kwo170n
{
    /// <summary>
    /// All entry points are static and overloads differ only by parameter list. So y, T and B each
    /// name several methods with unrelated jobs: y signs, verifies, checks a pair and derives a
    /// key, T signs twice and derives a long key, and B verifies a short signature or signs a long
    /// one.
    /// </summary>
    internal sealed class EZX
    {
        /// <summary>
        /// R is the short key length and the size of each half of a 64-byte signature. Bytes 0..31
        /// are the part hashed into the challenge, and bytes 32..63 are the second half that
        /// verifiers copy out at offset R.
        /// </summary>
        public const int R = 32;
        public const int v = (R * 2);
        /// <summary>
        /// n is the long key length and also the length of the first part of a long signature, so
        /// the trailing part of a 114-byte signature starts at offset 57.
        /// </summary>
        public const int n = 57;
        /// <summary>
        /// p is the exact long signature length. Signing writes 57 + 56 = 113 bytes and sets index
        /// p - 1 = 113 to zero, and F and L return false unless that byte is zero.
        /// </summary>
        public const int p = 114;
        /// <summary>
        /// Y is 56. It is the length of the encoded trailing scalar in long signatures, and both
        /// the public key length and the half-signature length in the 144-byte secret-key form (S,
        /// X, P, a).
        /// </summary>
        public const int Y = 56;
        public const int d = 56;
        /// <summary>
        /// O is the size of the secret key that S lays out. Bytes 0..55 go to EZi.vs, bytes 56..111
        /// hold the encoded point copied to offset Y, and bytes 112..143 hold the seed at offset
        /// fws: 56 + 56 + 32 = 144.
        /// </summary>
        public const int O = 144;
        /// <summary>
        /// fws is 112 = 2 × Y. It is the seed offset inside the 144-byte secret key and the minimum
        /// signature length for P and a, which place two 56-byte halves back to back.
        /// </summary>
        public const int fws = 112;

        /// <summary>
        /// Thrown when both keys are checked together and either length is wrong. S also uses it
        /// when the seed or secret-key length is wrong.
        /// </summary>
        public static string Q = "Bad key parameter length";

        /// <summary>
        /// Signs data[offset..offset+count) with a 32-byte pair and no domain prefix. The signature
        /// check is &gt;= 64, so a larger buffer passes. publicKey is never rederived from
        /// privateKey; whatever is passed is hashed into the challenge, so the caller must supply
        /// the matching pair. The message range is read in two separate rounds and must not change
        /// between them.
        /// </summary>
        public static void y(byte[] data, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            Rkn point = null;
            bool valid = privateKey.Length == R && publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            valid = signature.Length >= 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }

            point = new Rkn();
            // The object from EZd.yW is used as a HashAlgorithm throughout. One instance serves
            // the key-expansion, nonce and challenge rounds, with RSn.x called on it between
            // rounds.
            object hash = EZd.yW("SHA512");


            //h = H(privkey), split into upper/lover (a) part and (random_data)
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, privateKey, 0, privateKey.Length, 555, 610);
            //clamp the lower part: AND all lowest 3bits to zero, AND highest bit to zero, OR 2nd highest to 1
            ((byte[])(object)expanded)[0] = (byte)(((byte[])(object)expanded)[0] & 248);
            ((object)expanded as byte[])[R - 1] = (byte)((((object)expanded as byte[])[R - 1] & 63) | 64);

            // The nonce round takes expanded bytes 32..63 (offset R, length R) and then the
            // message. The clamped low half is kept for the final EZi.f call.
            RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, 977, 933);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, (object)expanded as byte[], R, R, (object)expanded as byte[], R, 'ŀ', 325);
            RYO.l<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, data, offset, count, 'ʤ', 674);
            // The nonce array from EZd.yP goes through EZi.r and EZi.lm now, and is handed to
            // EZi.f at the end. It must not be reused as a scratch buffer in between.
            object nonce = EZd.yP((System.Security.Cryptography.HashAlgorithm)hash);
            EZi.r((byte[])nonce);

            EZi.lm(ref point, (byte[])nonce);
            // The challenge round below reads signature bytes 0..31, so this EZi.lf call must stay
            // ahead of it.
            EZi.lf(signature, point);

            // Challenge round inputs, in order: signature bytes 0..31, the 32 public-key bytes,
            // then the message closed by TransformFinalBlock. The plain verify overload of y feeds
            // the same three inputs in the same order.
            RSn.x<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, 104, 28);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, signature, 0, 32, signature, 0, 'ƅ', 384);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, publicKey, 0, 32, publicKey, 0, '̐', 789);
            (hash as System.Security.Cryptography.HashAlgorithm).TransformFinalBlock(data, offset, count);

            object challenge = EZd.yP(hash as System.Security.Cryptography.HashAlgorithm);
            EZi.r((byte[])challenge);
            // EZi.f receives the signature with offset 32, the challenge, the clamped expanded key
            // and the nonce. It is the last call that touches signature.
            EZi.f(signature, 32, (byte[])challenge, (byte[])(object)expanded, nonce as byte[]);
        }

        /// <summary>
        /// Context form of the 32-byte signer. Both rounds are led by DomainEd25519Ctx, the array
        /// TextByteUtil.HH returns for context.Length, and the context bytes. The context must be 1
        /// to 255 bytes: an empty context throws here, while the prehashed overload accepts it. k
        /// is the verifier that feeds the same leading inputs.
        /// </summary>
        public static void T(byte[] data, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            Rkn point = null;
            bool valid = privateKey.Length == R && publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            // The upper bound of 255 keeps the context length within one byte, which TextByteUtil.HH then
            // prefixes.
            valid = context.Length != 0 && !(context.Length > 255);
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            valid = signature.Length >= 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }

            point = new Rkn();
            System.IDisposable hash = EZd.yW("SHA512");

            // Key expansion here goes through ComputeHashProxy.t rather than nOd.h. The result is
            // clamped the same way and then read at offset 32 for 32 bytes in the nonce round.
            System.Array expanded = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, privateKey, 131, 149);
            ((byte[])(object)expanded)[0] = (byte)(((byte[])(object)expanded)[0] & 248);
            ((object)expanded as byte[])[31] = (byte)((((object)expanded as byte[])[31] & 63) | 64);

            RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)(object)hash, 560, 580);
            // Nonce round input order: domain prefix, context length, context, expanded bytes
            // 32..63, message. The challenge round and k repeat the first three items in the same
            // order.
            ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, DomainEd25519Ctx, 0, DomainEd25519Ctx.Length, DomainEd25519Ctx, 0, '\'', 34);
            // contextLength is built once and fed into both rounds, so both hash identical length
            // bytes.
            System.Array contextLength = TextByteUtil.HH(context.Length);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, (byte[])(object)contextLength, 0, ((object)contextLength as byte[]).Length, (object)contextLength as byte[], 0, 'ș', 540);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)(object)hash, context, 0, context.Length, context, 0, 'ƣ', 422);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)(object)hash, (byte[])(object)expanded, 32, 32, (object)expanded as byte[], 32, 'ƺ', 447);

            RYO.l<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, data, offset, count, 'Ϲ', 1023);

            object nonce = EZd.yP((object)hash as System.Security.Cryptography.HashAlgorithm);
            EZi.r((byte[])(object)nonce);

            EZi.lm(ref point, (object)nonce as byte[]);
            EZi.lf(signature, point);

            RSn.x<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, 205, 185);
            // The challenge round repeats prefix, length and context, then calls TransformBlock
            // and TransformFinalBlock directly for signature bytes 0..31, publicKey and the
            // message. Nothing resets the object between these writes, so their order fixes the
            // digest.
            ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, DomainEd25519Ctx, 0, DomainEd25519Ctx.Length, DomainEd25519Ctx, 0, 'Ώ', 906);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, (byte[])(object)contextLength, 0, ((byte[])(object)contextLength).Length, (byte[])(object)contextLength, 0, 'ǒ', 471);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)(object)hash, context, 0, context.Length, context, 0, '˻', 766);
            ((System.Security.Cryptography.HashAlgorithm)(object)hash).TransformBlock(signature, 0, R, signature, 0);
            ((object)hash as System.Security.Cryptography.HashAlgorithm).TransformBlock(publicKey, 0, R, publicKey, 0);
            ((System.Security.Cryptography.HashAlgorithm)(object)hash).TransformFinalBlock(data, offset, count);
            object challenge = EZd.yP((System.Security.Cryptography.HashAlgorithm)(object)hash);
            EZi.r(challenge as byte[]);
            EZi.f(signature, R, (byte[])challenge, (object)expanded as byte[], (object)nonce as byte[]);
        }

        /// <summary>
        /// Prehashed 32-byte signer under DomainEd25519Ph. With prehashed true,
        /// data[offset..offset+64) is taken as the message and count must be exactly 64, otherwise
        /// CryptographicException(i) is thrown. With false, message is the nOd.h result over the
        /// data range. Only message, never data, enters the later rounds. The context may be empty
        /// here (0 to 255 bytes). The 7-argument B is the matching verifier.
        /// </summary>
        public static void T(byte[] data, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            Rkn point = null;
            bool valid = privateKey.Length == R && publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            // Unlike the context-only signer, an empty context is allowed here. Only lengths above
            // 255 throw.
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            valid = signature.Length >= 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            point = new Rkn();
            object hash = EZd.yW("SHA512");
            // valid is reused as the branch flag and is false when prehashed is true, so the first
            // branch handles ready-made digests. Example: prehashed = true with count = 32 throws
            // i before the private key is expanded.
            valid = !prehashed;
            System.Array message;
            if (!valid)
            {
                valid = count == 64;
                if (!valid)
                {
                    throw new System.Security.Cryptography.CryptographicException(i);
                }
                // message is a new array of exactly count bytes. Every later round reads only this
                // array, not data.
                message = new byte[count];
                nFj.x<System.Array, System.Array>(data, offset, (object)message as byte[], 0, count, 628, 548);
            }
            else
            {
                // In the hashing branch the same hash object first produces message and then goes
                // through RSn.x before the key expansion below reuses it. The prehashed branch
                // skips both calls.
                message = nOd.h<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, data, offset, count, 512, 585);

                RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, EZX.O, 228);
            }
            // The expansion and clamp match the other short signers. Bytes 32..63 of expanded feed
            // the nonce round a few steps below.
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, privateKey, 0, privateKey.Length, 104, 33);
            ((object)expanded as byte[])[0] = (byte)(((object)expanded as byte[])[0] & 248);
            ((byte[])(object)expanded)[31] = (byte)(((byte[])(object)expanded)[31] & 63 | 64);
            RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, 391, 499);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, DomainEd25519Ph, 0, DomainEd25519Ph.Length, DomainEd25519Ph, 0, 'ϵ', 1008);
            // contextLength is computed once and fed into both rounds, so nonce and challenge see
            // the same length bytes.
            object contextLength = TextByteUtil.HH(context.Length);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, contextLength as byte[], 0, (contextLength as byte[]).Length, (byte[])contextLength, 0, 'ή', 939);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, context, 0, context.Length, context, 0, 'Ɔ', 387);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, (object)expanded as byte[], 32, 32, (object)expanded as byte[], 32, 'ń', 321);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, (object)message as byte[], 0, ((byte[])(object)message).Length, 'δ', 946);
            object nonce = EZd.yP((System.Security.Cryptography.HashAlgorithm)hash);
            EZi.r((byte[])(object)nonce);
            EZi.lm(ref point, (object)nonce as byte[]);
            EZi.lf(signature, point);
            RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, 333, 313);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, DomainEd25519Ph, 0, DomainEd25519Ph.Length, DomainEd25519Ph, 0, 'Ǉ', 450);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, contextLength as byte[], 0, (contextLength as byte[]).Length, (byte[])contextLength, 0, '͛', 862);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, context, 0, context.Length, context, 0, 'ˢ', 743);
            (hash as System.Security.Cryptography.HashAlgorithm).TransformBlock(signature, 0, R, signature, 0);
            (hash as System.Security.Cryptography.HashAlgorithm).TransformBlock(publicKey, 0, R, publicKey, 0);
            (hash as System.Security.Cryptography.HashAlgorithm).TransformFinalBlock((byte[])(object)message, 0, ((byte[])(object)message).Length);
            object challenge = EZd.yP(hash as System.Security.Cryptography.HashAlgorithm);
            EZi.r((byte[])(object)challenge);
            EZi.f(signature, R, (object)challenge as byte[], (byte[])(object)expanded, (object)nonce as byte[]);
        }

        /// <summary>
        /// Thrown when a method checks only a public key and its length is wrong: every verifier,
        /// and X.
        /// </summary>
        public static string W = "Bad public key parameter length";

        /// <summary>
        /// Verifies a 64-byte signature against a 32-byte public key with no domain prefix. Wrong
        /// key or signature lengths throw. A signature that fails the byte checks, or a key that
        /// EZi.lg refuses, returns false instead. The result depends on the challenge rebuilt from
        /// signature bytes 0..31, the public key and the message, combined by EZi.v with the point
        /// and the copied second half, encoded by EZi.Z and compared with signature bytes 0..31.
        /// </summary>
        public static bool y(byte[] data, int offset, int count, byte[] publicKey, byte[] signature)
        {
            Rkn point = null;
            Rkk check = null;
            bool valid = publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            // The signers accept any buffer of at least 64 bytes, but this check requires exactly
            // 64. A caller holding a larger signing buffer must pass only its first 64 bytes.
            valid = signature.Length == 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            point = new Rkn();
            check = new Rkk();
            object hash = EZd.yW("SHA512");
            // If the top three bits of the last signature byte are set, or the scalar half is not
            // below the group order, the method rejects at once. Worked example: 0x20 & 224 =
            // 0x20, so the result is false. A public key that EZi.lg refuses also returns false
            // rather than throwing.
            valid = (signature[63] & 224) == 0 && IsScalarBelowOrder(signature, 32) && EZi.lg(ref point, publicKey);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                // scalar receives the second half of the signature (bytes 32..63) as a separate
                // array before any hashing starts.
                System.Array scalar = new byte[R];
                nFj.x<System.Array, System.Array>(signature, R, (byte[])(object)scalar, 0, R, 568, 616);
                // The challenge round runs on a fresh hash object with no RSn.x call first. Its
                // inputs match the signer's second round in content and order.
                ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, signature, 0, R, signature, 0, 'ʥ', 672);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, publicKey, 0, R, publicKey, 0, 'Δ', 913);
                RYO.l<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, data, offset, count, 'h', 110);
                object challenge = EZd.yP((System.Security.Cryptography.HashAlgorithm)(object)hash);
                EZi.r((object)challenge as byte[]);
                // check, a new Rkk, is passed by ref to EZi.v with the challenge, point and
                // scalar, and is then read by EZi.Z into encoded.
                EZi.v(ref check, (byte[])(object)challenge, point, (byte[])(object)scalar);
                System.Array encoded = new byte[R];
                EZi.Z((byte[])(object)encoded, check);
                // result starts true and the loop stops at the first differing byte. Example: if
                // encoded[5] differs from signature[5], result becomes false and bytes 6..31 are
                // never read. Only the first R bytes take part.
                result = true;
                int index = 0;
                while (index < R)
                {
                    valid = ((byte[])(object)encoded)[index] == signature[index];
                    if (!valid)
                    {
                        result = false;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Verifier for the context form. The context must be 1 to 255 bytes, matching its signer.
        /// Checks run in the order public key, signature, context, so when several inputs are bad
        /// the first failing check decides which message is thrown. The challenge round prepends
        /// DomainEd25519Ctx, the context-length array and the context to the inputs y uses.
        /// </summary>
        public static bool k(byte[] data, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            Rkn point = null;
            Rkk check = null;
            bool valid = publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            valid = signature.Length == 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            valid = context.Length != 0 && !(context.Length > 255);
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            point = new Rkn();
            check = new Rkk();
            System.IDisposable hash = EZd.yW("SHA512");
            // Because && short-circuits, EZi.lg sees publicKey only after the signature has passed
            // both the top-bits check and IsScalarBelowOrder.
            valid = (signature[63] & 224) == 0 && IsScalarBelowOrder(signature, 32) && EZi.lg(ref point, publicKey);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                System.Array scalar = new byte[R];
                nFj.x<System.Array, System.Array>(signature, R, (byte[])(object)scalar, 0, R, 405, 453);
                System.Array contextLength = TextByteUtil.HH(context.Length);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, DomainEd25519Ctx, 0, DomainEd25519Ctx.Length, DomainEd25519Ctx, 0, 'ɽ', 632);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, contextLength as byte[], 0, ((object)contextLength as byte[]).Length, (byte[])(object)contextLength, 0, '¹', 188);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, context, 0, context.Length, context, 0, '\0', 5);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, signature, 0, R, signature, 0, 'ǔ', 465);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, publicKey, 0, R, publicKey, 0, '\u038B', 910);
                RYO.l<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, data, offset, count, 'Õ', 211);
                object challenge = EZd.yP((System.Security.Cryptography.HashAlgorithm)hash);
                EZi.r((byte[])challenge);
                EZi.v(ref check, challenge as byte[], point, scalar as byte[]);
                System.Array encoded = new byte[R];
                EZi.Z((byte[])(object)encoded, check);
                result = true;
                int index = 0;
                while (index < R)
                {
                    valid = ((object)encoded as byte[])[index] == signature[index];
                    if (!valid)
                    {
                        result = false;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Verifier paired with the prehashed short signer: domain DomainEd25519Ph, context 0 to
        /// 255 bytes. The hash object and message are built only after the signature prechecks
        /// pass. So a bad signature returns false even when prehashed is true and count is not 64;
        /// the 64-byte rule throws only once the prechecks succeed.
        /// </summary>
        public static bool B(byte[] data, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            Rkn point = null;
            Rkk check = null;
            bool valid = publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            valid = signature.Length == 64;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            // An empty context is accepted, as in the prehashed signer, so the two agree on the
            // range 0..255.
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            point = new Rkn();
            check = new Rkk();
            valid = (signature[63] & 224) == 0 && IsScalarBelowOrder(signature, 32) && EZi.lg(ref point, publicKey);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                object hash = EZd.yW("SHA512");
                valid = !prehashed;
                System.Array message;
                if (!valid)
                {
                    valid = count == 64;
                    if (!valid)
                    {
                        throw new System.Security.Cryptography.CryptographicException(i);
                    }
                    message = new byte[count];
                    nFj.x<System.Array, System.Array>(data, offset, (byte[])(object)message, 0, count, 811, 891);
                }
                else
                {
                    // The hashing branch computes message and then calls RSn.x on the same object,
                    // as the prehashed signer does, so the challenge round starts after the same
                    // sequence on both sides.
                    message = nOd.h<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, data, offset, count, 96, 41);
                    RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, 514, 630);
                }
                System.Array scalar = new byte[R];
                nFj.x<System.Array, System.Array>(signature, R, (byte[])(object)scalar, 0, R, 231, 183);
                object contextLength = TextByteUtil.HH(context.Length);
                ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, DomainEd25519Ph, 0, DomainEd25519Ph.Length, DomainEd25519Ph, 0, 'Í', 200);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, (byte[])contextLength, 0, (contextLength as byte[]).Length, (byte[])contextLength, 0, 'ȉ', 524);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, context, 0, context.Length, context, 0, 'Ƨ', 418);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, signature, 0, R, signature, 0, '̷', 818);
                ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, publicKey, 0, R, publicKey, 0, 'Ǧ', 483);
                // message, not data, is the last input. This mirrors the
                // TransformFinalBlock(message) call in the prehashed signer.
                RYO.l<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, (byte[])(object)message, 0, (message as byte[]).Length, 'ʺ', 700);
                object challenge = EZd.yP((System.Security.Cryptography.HashAlgorithm)hash);
                EZi.r((object)challenge as byte[]);
                EZi.v(ref check, (object)challenge as byte[], point, (byte[])(object)scalar);
                System.Array encoded = new byte[R];
                EZi.Z((object)encoded as byte[], check);
                result = true;
                int index = 0;
                while (index < R)
                {
                    valid = ((object)encoded as byte[])[index] == signature[index];
                    if (!valid)
                    {
                        result = false;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Thrown by X and P when the secret key is not exactly O = 144 bytes.
        /// </summary>
        public static string t = "Bad secret key parameter length";

        /// <summary>
        /// Derives a 32-byte public key: nOd.h over the private key, the same clamp as every short
        /// signer, then EZi.lm on the clamped bytes and EZi.lf with publicKey. y(privateKey) and
        /// the pair check in y read publicKey after this call as the derived key. Both arrays must
        /// be R bytes even though privateKey is only read. Argument order is (privateKey,
        /// publicKey).
        /// </summary>
        public static void m(byte[] privateKey, byte[] publicKey)
        {
            Rkn point = null;
            bool valid = privateKey.Length == R && publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            point = new Rkn();
            System.IDisposable hash = EZd.yW("SHA512");
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)(object)hash, privateKey, 0, privateKey.Length, 266, 323);
            ((object)expanded as byte[])[0] = (byte)(((object)expanded as byte[])[0] & 248);
            ((byte[])(object)expanded)[31] = (byte)(((byte[])(object)expanded)[31] & 63 | 64);
            EZi.lm(ref point, (byte[])(object)expanded);
            EZi.lf(publicKey, point);
        }

        /// <summary>
        /// Makes a new 32-byte pair: privateKey goes to niS.n with the RandomNumberGenerator from
        /// EZd.yq("RNG"), then m derives publicKey from it. This method takes (publicKey,
        /// privateKey) while m takes (privateKey, publicKey). Swapping the arguments at a call site
        /// would make m treat the public buffer as the private key.
        /// </summary>
        public static void g(byte[] publicKey, byte[] privateKey)
        {
            bool valid = privateKey.Length == R && publicKey.Length == R;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            object random = EZd.yq("RNG");
            niS.n<System.Security.Cryptography.RandomNumberGenerator>((System.Security.Cryptography.RandomNumberGenerator)random, privateKey, 548, 'ɶ');
            m(privateKey, publicKey);
        }

        /// <summary>
        /// Signs with a 57-byte pair under DomainEd448 into a signature of exactly p = 114 bytes. A
        /// fresh REi gets J(912) before the private key is hashed, and again after each RSn.x. The
        /// nonce round hashes prefix, context length, context, expanded bytes 57..113 and the
        /// message. The challenge round hashes prefix, length, context, signature bytes 0..56, the
        /// public key and the message. F is the matching verifier.
        /// </summary>
        public static void x(byte[] data, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            Rkv point = null;
            // Both keys must be n = 57 bytes. A 32-byte pair throws Q here rather than being
            // routed to the short signer.
            bool valid = privateKey.Length == n && publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            valid = signature.Length == p;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            point = new Rkv();
            REi hash = new REi();
            hash.J(912);
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>(hash as REi, privateKey, 0, n, 451, 394);
            ((byte[])(object)expanded)[0] = (byte)(((byte[])(object)expanded)[0] & 252);
            ((object)expanded as byte[])[55] = (byte)(((object)expanded as byte[])[55] | 128);
            // 14 uint words hold 14 × 32 = 448 bits, the width later passed to EZi.nR, and 14 × 4
            // = 56 bytes, which is Y.
            uint[] secretScalar = new uint[14];
            EZi.Em(ref secretScalar, (object)expanded as byte[]);
            RSn.x<System.Security.Cryptography.HashAlgorithm>((REi)hash, 453, 433);
            ((REi)hash).J(912);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448, 0, DomainEd448.Length, DomainEd448, 0, 'ő', 340);
            object contextLength = TextByteUtil.HH(context.Length);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, (byte[])contextLength, 0, ((byte[])contextLength).Length, (byte[])contextLength, 0, '˼', 761);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, context, 0, context.Length, context, 0, 'ʜ', 665);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, (object)expanded as byte[], n, n, (byte[])(object)expanded, n, ';', 62);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((REi)hash, data, offset, count, '͠', 870);
            object nonceDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(hash as REi));
            uint[] nonce = new uint[14];
            // The full digest length is passed to EZi.vE, so the nonce words come from every byte
            // the hash returned, not from a 57-byte slice.
            EZi.vE(ref nonce, (byte[])nonceDigest, ((byte[])nonceDigest).Length);
            EZi.Es(point as Rkv, nonce);
            // The challenge round reads signature bytes 0..56 right after EZi.Km receives
            // signature, so this call must stay ahead of that round.
            EZi.Km(signature, point as Rkv);
            RSn.x<System.Security.Cryptography.HashAlgorithm>((REi)hash, 830, 842);
            (hash as REi).J(912);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448, 0, DomainEd448.Length, DomainEd448, 0, '\u0084', 129);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, contextLength as byte[], 0, (contextLength as byte[]).Length, contextLength as byte[], 0, 'Á', 196);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, context, 0, context.Length, context, 0, '̰', 821);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, signature, 0, n, signature, 0, '̸', 829);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, publicKey, 0, n, publicKey, 0, '̚', 799);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((REi)hash, data, offset, count, 'h', 110);
            object challengeDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(hash as REi));
            uint[] challenge = new uint[14];
            EZi.vE(ref challenge, (byte[])challengeDigest, ((object)challengeDigest as byte[]).Length);
            // EZi.L gets nonce by ref, the challenge and secretScalar (14 words each) and a final
            // -1. nonce is then what EZi.vs encodes into the second signature part.
            EZi.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] encoded = new byte[EZX.Y];
            EZi.vs(ref encoded, nonce, EZX.Y);
            // The 56-byte encoding lands at signature[57..112]. Because 57 + 56 = 113, index 113
            // is the only byte left, and it is zeroed next. F and L require that zero before
            // accepting.
            System.Array.Copy((System.Array)encoded, 0, (System.Array)signature, n, EZX.Y);
            signature[p - 1] = 0;
        }

        /// <summary>
        /// Prehashed counterpart of x under DomainEd448Ph. With prehashed true, count must be 64
        /// and those bytes become message. Otherwise the REi goes through J(512) and nOd.h hashes
        /// the data into message. RSn.x and J(912) then prepare the same object for key expansion,
        /// and both rounds end with message rather than data. L verifies these signatures.
        /// </summary>
        public static void B(byte[] data, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            Rkv point = null;
            bool valid = privateKey.Length == n && publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            valid = signature.Length == p;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            point = new Rkv();
            REi hash = new REi();
            valid = !prehashed;
            System.Array message;
            if (!valid)
            {
                valid = count == 64;
                if (!valid)
                {
                    throw new System.Security.Cryptography.CryptographicException(i);
                }
                message = new byte[count];
                nFj.x<System.Array, System.Array>(data, offset, (byte[])(object)message, 0, count, 1, 81);
            }
            else
            {
                // J(512) runs only on the hashing branch, before nOd.h. The prehashed branch goes
                // straight to the RSn.x and J(912) calls below, so both branches reach key
                // expansion after the same two calls.
                hash.J(512);
                message = nOd.h<System.Security.Cryptography.HashAlgorithm>((REi)hash, data, offset, count, 453, 396);
            }
            RSn.x<System.Security.Cryptography.HashAlgorithm>((REi)hash, 811, 863);
            (hash as REi).J(912);
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>(hash as REi, privateKey, 0, n, 577, 520);
            ((object)expanded as byte[])[0] = (byte)(((byte[])(object)expanded)[0] & 252);
            ((byte[])(object)expanded)[55] = (byte)(((byte[])(object)expanded)[55] | 128);
            uint[] secretScalar = new uint[14];
            EZi.Em(ref secretScalar, (byte[])(object)expanded);
            RSn.x<System.Security.Cryptography.HashAlgorithm>(hash as REi, 619, 543);
            hash.J(912);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448Ph, 0, DomainEd448Ph.Length, DomainEd448Ph, 0, '*', 47);
            System.Array contextLength = TextByteUtil.HH(context.Length);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, (object)contextLength as byte[], 0, ((byte[])(object)contextLength).Length, (byte[])(object)contextLength, 0, 'œ', 342);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, context, 0, context.Length, context, 0, 'Ζ', 915);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, (object)expanded as byte[], n, n, (byte[])(object)expanded, n, 'ɽ', 632);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((REi)hash, (byte[])(object)message, 0, (message as byte[]).Length, 'ΐ', 918);
            object nonceDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(hash as REi));
            uint[] nonce = new uint[14];
            EZi.vE(ref nonce, (byte[])nonceDigest, (nonceDigest as byte[]).Length);
            EZi.Es(point as Rkv, nonce);
            EZi.Km(signature, (Rkv)point);
            RSn.x<System.Security.Cryptography.HashAlgorithm>((REi)hash, 321, 309);
            (hash as REi).J(912);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448Ph, 0, DomainEd448Ph.Length, DomainEd448Ph, 0, 'É', 204);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, (object)contextLength as byte[], 0, ((object)contextLength as byte[]).Length, (object)contextLength as byte[], 0, '|', 121);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, context, 0, context.Length, context, 0, 'Ƣ', 423);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, signature, 0, n, signature, 0, 'Γ', 918);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, publicKey, 0, n, publicKey, 0, 'ʕ', 656);
            (hash as REi).TransformFinalBlock((byte[])(object)message, 0, ((object)message as byte[]).Length);
            object challengeDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(REi)hash);
            uint[] challenge = new uint[14];
            EZi.vE(ref challenge, challengeDigest as byte[], (challengeDigest as byte[]).Length);
            EZi.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] encoded = new byte[EZX.Y];
            EZi.vs(ref encoded, nonce, EZX.Y);
            System.Array.Copy((System.Array)encoded, 0, (System.Array)signature, n, EZX.Y);
            signature[p - 1] = 0;
        }

        /// <summary>
        /// Verifies a 114-byte signature against a 57-byte public key under DomainEd448. It returns
        /// false, without throwing, when the last signature byte is non-zero, when EZi.KJ refuses
        /// the public key or the signature bytes, or when EZi.Em returns 0 for bytes 57..113.
        /// Otherwise it rebuilds the challenge from prefix, context length, context, signature
        /// bytes 0..56, the public key and the message. The answer is EZi.Eg on left and right
        /// after both pass through EZi.af.
        /// </summary>
        public static bool F(byte[] data, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
        {
            RkL left = null;
            RkL signaturePoint = null;
            RkL right = null;
            Rkp projected = null;
            Rkv keyPoint = null;
            Rkv noncePoint = null;
            bool valid = publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            valid = signature.Length == p;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            left = new RkL();
            signaturePoint = new RkL();
            right = new RkL();
            projected = new Rkp();
            keyPoint = new Rkv();
            noncePoint = new Rkv();
            // Short-circuit order matters: the single-byte check runs first, and EZi.KJ sees the
            // signature only after it has accepted the public key. keyPoint and noncePoint are
            // passed by ref and used only on the true branch.
            valid = signature[p - 1] == 0 && EZi.KJ(ref keyPoint, publicKey) && EZi.KJ(ref noncePoint, signature);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                // The trailing part, bytes 57..113, is copied into its own 57-byte array,
                // including the zero byte at 113. EZi.Em returning 0 for it means rejection.
                object scalarBytes = new byte[n];
                uint[] scalar = new uint[14];
                nFj.x<System.Array, System.Array>(signature, n, scalarBytes as byte[], 0, n, 298, 378);
                valid = !(EZi.Em(ref scalar, scalarBytes as byte[]) == 0u);
                if (!valid)
                {
                    result = false;
                }
                else
                {
                    // A fresh REi gets J(912) before any input, the same call the signer makes
                    // before its challenge round, so both hash from matching starts.
                    object hash = new REi();
                    (hash as REi).J(912);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448, 0, DomainEd448.Length, DomainEd448, 0, '(', 45);
                    System.Array contextLength = TextByteUtil.HH(context.Length);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, (object)contextLength as byte[], 0, ((object)contextLength as byte[]).Length, (byte[])(object)contextLength, 0, 'Ř', 349);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, context, 0, context.Length, context, 0, 'y', 124);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, signature, 0, n, signature, 0, 'ǈ', 461);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, publicKey, 0, n, publicKey, 0, 'ʳ', 694);
                    RYO.l<System.Security.Cryptography.HashAlgorithm>((REi)hash, data, offset, count, 'p', 118);
                    object challengeDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(REi)hash);
                    uint[] challenge = new uint[14];
                    EZi.vE(ref challenge, (byte[])challengeDigest, (challengeDigest as byte[]).Length);
                    uint[] signatureScalar = new uint[14];
                    EZi.Em(ref signatureScalar, signature);
                    // right is derived from scalar with width 448, and left from keyPoint and the
                    // challenge. signaturePoint, built from noncePoint, passes through EZi.EK into
                    // projected, which EZi.Ks takes together with left before both sides go to
                    // EZi.af and EZi.Eg.
                    EZi.nR(ref right, scalar, 448);
                    EZi.Eb(ref left, keyPoint);
                    EZi.En(ref left, challenge);
                    EZi.Eb(ref signaturePoint, noncePoint);
                    EZi.EK(ref projected, signaturePoint);
                    EZi.Ks(ref left, projected);
                    EZi.af(right);
                    EZi.af(left);
                    result = EZi.Eg(left, right);
                }
            }
            return result;
        }

        /// <summary>
        /// Prehashed counterpart of F under DomainEd448Ph. Its prechecks match F, and the 64-byte
        /// rule for prehashed input applies only after they pass, so a wrong count throws only when
        /// the signature itself passed those checks. On the hashing branch J(512) comes before
        /// nOd.h, then RSn.x and J(912) prepare the object for the challenge round, as in the long
        /// prehashed signer.
        /// </summary>
        public static bool L(byte[] data, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
        {
            RkL left = null;
            RkL signaturePoint = null;
            RkL right = null;
            Rkp projected = null;
            Rkv keyPoint = null;
            Rkv noncePoint = null;
            bool valid = publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            valid = signature.Length == p;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            valid = context.Length <= 255;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(U);
            }
            left = new RkL();
            signaturePoint = new RkL();
            right = new RkL();
            projected = new Rkp();
            keyPoint = new Rkv();
            noncePoint = new Rkv();
            valid = signature[p - 1] == 0 && EZi.KJ(ref keyPoint, publicKey) && EZi.KJ(ref noncePoint, signature);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                object scalarBytes = new byte[n];
                uint[] scalar = new uint[14];
                nFj.x<System.Array, System.Array>(signature, n, (byte[])(object)scalarBytes, 0, n, 815, 895);
                valid = !(EZi.Em(ref scalar, (byte[])(object)scalarBytes) == 0u);
                if (!valid)
                {
                    result = false;
                }
                else
                {
                    object hash = new REi();
                    valid = !prehashed;
                    System.Array message;
                    if (!valid)
                    {
                        valid = count == 64;
                        if (!valid)
                        {
                            throw new System.Security.Cryptography.CryptographicException(i);
                        }
                        message = new byte[count];
                        nFj.x<System.Array, System.Array>(data, offset, (byte[])(object)message, 0, count, 627, 547);
                    }
                    else
                    {
                        (hash as REi).J(512);
                        message = nOd.h<System.Security.Cryptography.HashAlgorithm>((REi)hash, data, offset, count, 966, 911);
                    }
                    // RSn.x and J(912) run on both branches, so the prehashed and hashed paths
                    // reach the DomainEd448Ph write after the same two calls.
                    RSn.x<System.Security.Cryptography.HashAlgorithm>((REi)hash, 516, 624);
                    (hash as REi).J(912);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as REi, DomainEd448Ph, 0, DomainEd448Ph.Length, DomainEd448Ph, 0, 'F', 67);
                    object contextLength = TextByteUtil.HH(context.Length);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, contextLength as byte[], 0, (contextLength as byte[]).Length, (byte[])contextLength, 0, 'V', 83);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, context, 0, context.Length, context, 0, 'ʲ', 695);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, signature, 0, n, signature, 0, 'Į', 299);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((REi)hash, publicKey, 0, n, publicKey, 0, '̽', 824);
                    RYO.l<System.Security.Cryptography.HashAlgorithm>((REi)hash, (byte[])(object)message, 0, ((object)message as byte[]).Length, 'Ɨ', 401);
                    object challengeDigest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(hash as REi));
                    uint[] challenge = new uint[14];
                    uint[] signatureScalar = new uint[14];
                    EZi.vE(ref challenge, challengeDigest as byte[], ((byte[])challengeDigest).Length);
                    EZi.Em(ref signatureScalar, signature);
                    EZi.nR(ref right, scalar, 448);
                    EZi.Eb(ref left, keyPoint);
                    EZi.En(ref left, challenge);
                    EZi.Eb(ref signaturePoint, noncePoint);
                    EZi.EK(ref projected, signaturePoint);
                    EZi.Ks(ref left, projected);
                    EZi.af(right);
                    EZi.af(left);
                    result = EZi.Eg(left, right);
                }
            }
            return result;
        }

        /// <summary>
        /// Derives a 57-byte public key: J(912) on a new REi, nOd.h over all 57 bytes, the long
        /// clamp, EZi.Em into 14 words, then EZi.Es and EZi.Km with publicKey. The clamp and Em
        /// steps match x and the long B, so the scalar here comes from the same bytes the signers
        /// use. Argument order is (privateKey, publicKey), the reverse of C.
        /// </summary>
        public static void T(byte[] privateKey, byte[] publicKey)
        {
            bool valid = privateKey.Length == n && publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            Rkv point = new Rkv();
            uint[] secretScalar = new uint[14];
            REi hash = new REi();
            (hash as REi).J(912);
            System.Array expanded = nOd.h<System.Security.Cryptography.HashAlgorithm>((REi)hash, privateKey, 0, n, 96, 41);
            ((object)expanded as byte[])[0] = (byte)(((object)expanded as byte[])[0] & 252);
            ((object)expanded as byte[])[55] = (byte)(((object)expanded as byte[])[55] | 128);
            EZi.Em(ref secretScalar, (byte[])(object)expanded);
            EZi.Es((Rkv)point, secretScalar);
            EZi.Km(publicKey, (Rkv)point);
        }

        /// <summary>
        /// Makes a new 57-byte pair: privateKey goes to niS.n with the RandomNumberGenerator
        /// object, then the long T derives publicKey. As with g, the parameters are (publicKey,
        /// privateKey).
        /// </summary>
        public static void C(byte[] publicKey, byte[] privateKey)
        {
            bool valid = privateKey.Length == n && publicKey.Length == n;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            object random = EZd.yq("RNG");
            niS.n<System.Security.Cryptography.RandomNumberGenerator>(random as System.Security.Cryptography.RandomNumberGenerator, privateKey, 443, 'ǩ');
            T(privateKey, publicKey);
        }

        /// <summary>
        /// Lays out a 144-byte secret key from a 32-byte seed. The seed is copied to offset fws
        /// (bytes 112..143). The digest of DerivePkTag followed by the seed becomes 14 words, and
        /// secretKey goes to EZi.vs with length Y. The encoded point from EZi.Kx is copied to
        /// offset Y (bytes 56..111). X and P read back those fixed offsets.
        /// </summary>
        public static void S(byte[] seed, byte[] secretKey)
        {
            RkL scalarPoint = null;
            Rkg point = null;
            bool valid = seed.Length == R && secretKey.Length == EZX.O;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(Q);
            }
            scalarPoint = new RkL();
            point = new Rkg();
            nFj.x<System.Array, System.Array>(seed, 0, secretKey, fws, R, 909, 989);
            System.IDisposable hash = EZd.yW("SHA512");
            ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, DerivePkTag, 0, DerivePkTag.Length, DerivePkTag, 0, 'ϖ', 979);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, seed, 0, seed.Length, '\u03A2', 932);
            System.Array digest = EZd.yP((System.Security.Cryptography.HashAlgorithm)(object)hash);
            uint[] scalar = new uint[14];
            EZi.vE(ref scalar, (byte[])(object)digest, ((byte[])(object)digest).Length);
            EZi.vs(ref secretKey, scalar, EZX.Y);
            // scalar is also widened to 448 bits by EZi.nR and passed to EZi.EI. EZi.Kx then
            // encodes the point into a fresh 56-byte array, which is copied into place.
            EZi.nR(ref scalarPoint, scalar, 448);
            EZi.EI(ref point, scalarPoint);
            object encoded = new byte[EZX.Y];
            EZi.Kx((byte[])encoded, point);
            System.Array.Copy((System.Array)(byte[])encoded, 0, (System.Array)secretKey, EZX.Y, EZX.Y);
        }

        /// <summary>
        /// Returns the public half of a key laid out by S by copying secretKey bytes 56..111 into a
        /// 56-byte publicKey. It derives nothing, so it is only meaningful for keys built by S.
        /// </summary>
        public static void X(byte[] secretKey, byte[] publicKey)
        {
            bool valid = secretKey.Length == EZX.O;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(t);
            }
            valid = publicKey.Length == EZX.Y;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            nFj.x<System.Array, System.Array>(secretKey, EZX.Y, publicKey, 0, EZX.Y, 202, 154);
        }

        /// <summary>
        /// Signs with a 144-byte secret key from S into a buffer of at least 112 bytes. It copies
        /// the 56-byte encoded point to 0..55 and the encoded scalar to 56..111, and 2 × 56 = 112
        /// is why fws is the lower bound. If EZi.Em returns 0 for the secret key, fwt is thrown
        /// before any hashing. The nonce round hashes SignNonceTag, the seed (bytes 112..143), the
        /// message and the seed again.
        /// </summary>
        public static void P(byte[] data, int offset, int count, byte[] secretKey, byte[] signature)
        {
            RkL noncePoint = null;
            Rkg point = null;
            bool valid = secretKey.Length == EZX.O;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(t);
            }
            valid = signature.Length >= fws;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            noncePoint = new RkL();
            point = new Rkg();
            object hash = EZd.yW("SHA512");
            uint[] secretScalar = new uint[14];
            uint[] nonce = new uint[14];
            uint[] challenge = new uint[14];
            valid = !(EZi.Em(ref secretScalar, secretKey) == 0u);
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(fwt);
            }
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, SignNonceTag, 0, SignNonceTag.Length, SignNonceTag, 0, 'Þ', 219);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, secretKey, fws, R, secretKey, fws, 'È', 205);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, data, offset, count, data, offset, 'Ȫ', 559);
            RYO.l<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, secretKey, fws, R, '̹', 831);
            object digest = EZd.yP(hash as System.Security.Cryptography.HashAlgorithm);
            EZi.vE(ref nonce, (object)digest as byte[], ((byte[])(object)digest).Length);
            EZi.nR(ref noncePoint, nonce, 448);
            EZi.af(noncePoint);
            EZi.EI(ref point, noncePoint);
            byte[] encoded = new byte[EZX.Y];
            EZi.Kx(encoded, point);
            // RSn.x separates the two rounds on one hash object. The challenge round then hashes
            // the stored public bytes 56..111, the encoded point and the message: the same three
            // inputs, in the same order, that a hashes.
            RSn.x<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, 432, 452);
            ETd.W<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, secretKey, EZX.Y, EZX.Y, secretKey, EZX.Y, 'ǆ', 451);
            ETd.W<System.Security.Cryptography.HashAlgorithm>(hash as System.Security.Cryptography.HashAlgorithm, encoded, 0, encoded.Length, encoded, 0, 'ǈ', 461);
            RYO.l<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)hash, data, offset, count, 'τ', 962);
            digest = EZd.yP(hash as System.Security.Cryptography.HashAlgorithm);
            EZi.vE(ref challenge, (byte[])digest, ((byte[])(object)digest).Length);
            // EZi.Ed on challenge, EZi.L on nonce with challenge and secretScalar, EZi.T returning
            // a word that is cast to uint, and EZi.vX receiving that word with nonce run in this
            // fixed sequence. Each reads what the previous step left in nonce or challenge.
            EZi.Ed(ref challenge, 14);
            EZi.L(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            uint carry = (uint)EZi.T(ref nonce, nonce, 14, nonce, 0, 14, -1);
            EZi.vX(ref nonce, 14, carry);
            // The encoded point is copied into the signature before encoded is passed to EZi.vs
            // for the scalar bytes. Reversing these steps would lose the point, since the same
            // array is reused.
            System.Array.Copy((System.Array)encoded, 0, (System.Array)signature, 0, EZX.Y);
            EZi.vs(ref encoded, nonce, EZX.Y);
            System.Array.Copy((System.Array)encoded, 0, (System.Array)signature, EZX.Y, EZX.Y);
        }

        /// <summary>
        /// Thrown by every signer and verifier when the signature buffer has the wrong length for
        /// its form.
        /// </summary>
        public static string J = "Bad signature parameter length";
        /// <summary>
        /// Thrown when prehashed input is given and count is not exactly 64.
        /// </summary>
        public static string i = "Bad message hash length";
        /// <summary>
        /// Thrown when a context is out of range: 1..255 for the context-only pair (T and k),
        /// 0..255 everywhere else.
        /// </summary>
        public static string U = "Bad context parameter length";
        /// <summary>
        /// Thrown only by P, when EZi.Em returns 0 for the secret key.
        /// </summary>
        public static string fwt = "Invalid secret key";

        /// <summary>
        /// Verifies a signature made by P against a 56-byte public key. The buffer may be longer
        /// than 112 bytes, but only 0..111 are read. Malformed input returns false: a public key or
        /// first signature half refused by EZi.Kp, EZi.Em returning 0 for bytes 56..111, or EZi.Ev
        /// returning 0. The final answer is whether EZi.KR returns non-zero for noncePoint and the
        /// recomputed keyPoint.
        /// </summary>
        public static bool a(byte[] data, int offset, int count, byte[] publicKey, byte[] signature)
        {
            Rkg keyPoint = null;
            Rkg noncePoint = null;
            RkL negated = null;
            bool valid = publicKey.Length == EZX.Y;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(W);
            }
            valid = signature.Length >= fws;
            if (!valid)
            {
                throw new System.Security.Cryptography.CryptographicException(J);
            }
            keyPoint = new Rkg();
            noncePoint = new Rkg();
            negated = new RkL();
            System.IDisposable hash = EZd.yW("SHA512");
            // The public key goes through EZi.Kp before any hashing, so a refused key skips all
            // hash work. The first signature half is checked only after the challenge digest is
            // taken.
            valid = EZi.Kp(ref keyPoint, publicKey);
            bool result;
            if (!valid)
            {
                result = false;
            }
            else
            {
                uint[] signatureScalar = new uint[14];
                uint[] challenge = new uint[14];
                object scalarBytes = new byte[EZX.Y];
                nFj.x<System.Array, System.Array>(signature, EZX.Y, (byte[])scalarBytes, 0, EZX.Y, 488, 440);
                valid = !(EZi.Em(ref signatureScalar, scalarBytes as byte[]) == 0u);
                if (!valid)
                {
                    result = false;
                }
                else
                {
                    // Hash inputs in order: the full public key, signature bytes 0..55, then the
                    // message.
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, publicKey, 0, publicKey.Length, publicKey, 0, 'α', 948);
                    ETd.W<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, signature, 0, EZX.Y, signature, 0, 'Ǵ', 497);
                    RYO.l<System.Security.Cryptography.HashAlgorithm>((object)hash as System.Security.Cryptography.HashAlgorithm, data, offset, count, '͉', 847);
                    object digest = EZd.yP((object)hash as System.Security.Cryptography.HashAlgorithm);
                    EZi.vE(ref challenge, (byte[])digest, ((byte[])digest).Length);
                    valid = EZi.Kp(ref noncePoint, signature);
                    if (!valid)
                    {
                        result = false;
                    }
                    else
                    {
                        valid = !(EZi.Ev(ref negated, keyPoint) == 0);
                        if (!valid)
                        {
                            result = false;
                        }
                        else
                        {
                            // keyPoint is reused as the output of EZi.EI and then compared with
                            // noncePoint, so it no longer holds the public key point after this
                            // call.
                            EZi.E(negated, challenge, 446, signatureScalar, 446);
                            EZi.EI(ref keyPoint, negated);
                            result = !(EZi.KR(noncePoint, keyPoint) == 0);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks that the given keys have usable lengths and, when checkPair is set, that
        /// publicKey equals a key derived from privateKey. Traced cases: both null or empty gives
        /// false; a 32-byte public key alone gives true; a 32-byte public key with a 57-byte
        /// private key gives false because the lengths differ; a 40-byte key of either kind gives
        /// false. Derivation uses m for 32 bytes or the long T for 57, and the comparison uses
        /// TextByteUtil.Bx.
        /// </summary>
        public static bool y(byte[] publicKey, byte[] privateKey, bool checkPair)
        {
            bool valid = true;
            bool hasPublic = publicKey != null && publicKey.Length > 0;
            bool hasPrivate = privateKey != null && privateKey.Length > 0;
            bool test = hasPublic ? true : hasPrivate;
            if (!test)
            {
                valid = false;
            }
            test = !hasPublic;
            if (!test)
            {
                valid = valid && (publicKey.Length == R || publicKey.Length == n);
            }
            test = !hasPrivate;
            if (!test)
            {
                valid = valid && (privateKey.Length == R || privateKey.Length == n);
                test = !hasPublic;
                if (!test)
                {
                    valid = valid && privateKey.Length == publicKey.Length;
                }
            }
            // test stays true, and derivation is skipped, whenever an earlier check failed,
            // checkPair is false or either key is absent. This keeps m and T from being reached
            // with lengths that would make them throw.
            test = !valid || !checkPair || !hasPublic || !hasPrivate;
            if (!test)
            {
                test = !(publicKey.Length == R);
                if (!test)
                {
                    object derived = new byte[R];
                    m(privateKey, (byte[])derived);
                    valid = TextByteUtil.Bx(publicKey, derived as byte[]);
                }
                else
                {
                    test = !(publicKey.Length == n);
                    if (!test)
                    {
                        object derived = new byte[n];
                        T(privateKey, derived as byte[]);
                        valid = TextByteUtil.Bx(publicKey, (byte[])derived);
                    }
                    else
                    {
                        valid = false;
                    }
                }
            }
            bool result;
            result = valid;
            return result;
        }

        /// <summary>
        /// Returns a new public key array sized from the private key. A 32-byte key goes through m;
        /// any other length goes to the long T, which throws CryptographicException(Q) unless it is
        /// 57. Example: a 40-byte key throws rather than returning null.
        /// </summary>
        public static byte[] y(byte[] privateKey)
        {
            bool isShort = privateKey.Length == R;
            object publicKey;
            object result;
            if (isShort)
            {
                publicKey = new byte[R];
                m(privateKey, publicKey as byte[]);
            }
            else
            {
                publicKey = new byte[n];
                T(privateKey, publicKey as byte[]);
            }
            result = (byte[])publicKey;
            return (byte[])result;
        }

        /// <summary>
        /// DomainEd25519Ctx and DomainEd25519Ph are both 33 bytes and differ only in the last byte,
        /// 0x00 here and 0x01 there. The context signer and k lead both rounds with this table, so
        /// changing any byte would stop earlier signatures from verifying.
        /// </summary>
        private static byte[] DomainEd25519Ctx = new byte[33]
        {
            0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39,
            0x20, 0x6e, 0x6f, 0x20,
            0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39,
            0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73,
            0x00
        };

        /// <summary>
        /// Leads both rounds of the prehashed 32-byte signer and of the 7-argument B verifier. The
        /// final 0x01 is its only difference from DomainEd25519Ctx.
        /// </summary>
        private static byte[] DomainEd25519Ph = new byte[33]
        {
            0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39,
            0x20, 0x6e, 0x6f, 0x20,
            0x45, 0x64, 0x32, 0x35, 0x35, 0x31, 0x39,
            0x20, 0x63, 0x6f, 0x6c, 0x6c, 0x69, 0x73, 0x69, 0x6f, 0x6e, 0x73,
            0x01
        };

        /// <summary>
        /// Nine bytes fed first into every long-key round of x and F. The table ends in 0x00 where
        /// DomainEd448Ph ends in 0x01, the only byte that differs.
        /// </summary>
        private static byte[] DomainEd448 = new byte[9]
        {
            0x53,
            0x69,
            0x67, 0x45, 0x64,
            0x34, 0x34, 0x38,
            0x00
        };

        /// <summary>
        /// Used in both rounds by the long prehashed signer (the 8-argument B) and by L.
        /// </summary>
        private static byte[] DomainEd448Ph = new byte[9]
        {
            0x53, 0x69,
            0x67, 0x45, 0x64,
            0x34, 0x34, 0x38,
            0x01
        };

        /// <summary>
        /// Hashed before the seed, and only in S. Its bytes are part of the digest that becomes the
        /// stored scalar, so every key S builds depends on them.
        /// </summary>
        private static byte[] DerivePkTag = new byte[8]
        {
            0x64,
            0x65,
            0x72,
            0x69, 0x76, 0x65,
            0x70, 0x6b
        };

        /// <summary>
        /// Leads the nonce round in P and nowhere else; a never hashes it. Changing it changes
        /// every nonce P derives.
        /// </summary>
        private static byte[] SignNonceTag = new byte[8] {
            0x73, 0x69, 0x67, 0x6e, 0x6f, 0x6e, 0x63, 0x65
        };

        /// <summary>
        /// Treats data[offset..offset+31] and order as little-endian numbers and reports whether
        /// data is strictly smaller, scanning from byte 31 down so the first differing byte
        /// decides. Example: data byte 31 = 0x0F against 0x10 returns true at once; byte 31 = 0x10
        /// moves on to byte 30, where any non-zero data byte loses to 0x00. Equal values fall
        /// through and return false. The caller must ensure offset + 32 &lt;= data.Length; the
        /// verifiers pass offset 32 on an exactly 64-byte signature.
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
