/*
 * Configures AES-GCM on top of the shared authenticated-cipher base and supplies its encryptor and
 * decryptor. Each transform expands the key with AesEngine.ExpandKey into its own AesCryptState,
 * then passes data through GcmCore, either through ProcessPendingBlock, which rewrites bqn, or
 * through TransformFinalBlock. The encryptor computes a tag of the configured bit length when it
 * finishes and exposes it through GetKeyBytes. The decryptor computes a tag as long as the one it
 * was given and throws AuthException on any difference, so no plaintext is returned for a
 * mismatched tag.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    //Based on the CFRG AES-GCM specification found at: http://tools.ietf.org/html/draft-irtf-cfrg-gcm-00
	internal class AesGcmAlgorithm2 : AeadAlgorithmBase
    {

        #region Constructor

        public AesGcmAlgorithm2()
        {
            AesGcmAlgorithm2 blockSizeOwner = this;
            KeySizes[] sizes = new KeySizes[1];
            // Blocks are fixed at 128 bits, keys range over 128..256 bits in 8-bit steps, and tags
            // over 96..128 bits in 8-bit steps. LegalTagSizes has to be assigned before
            // SetTagLength below reads it.
            sizes[0] = new KeySizes(128, 128, 0);
            blockSizeOwner.LegalBlockSizesValue = sizes;
            AesGcmAlgorithm2 keySizeOwner = this;
            sizes = new KeySizes[1];
            sizes[0] = new KeySizes(128, 256, 8);
            keySizeOwner.LegalKeySizesValue = sizes;
            AesGcmAlgorithm2 tagSizeOwner = this;
            sizes = new KeySizes[1];
            sizes[0] = new KeySizes(96, 128, 8);
            tagSizeOwner.LegalTagSizes = sizes;
            KeySizeValue = 128;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            try
            {
                // 96 lies inside the range just set, so this call succeeds. If it ever threw, the
                // exception would be swallowed and the tag length would stay 0.
                SetTagLength(96);
            }
            catch (CryptographicException)
            {
            }
        }

        #endregion

        #region Methods

        /// <summary>
		/// Generate random key of current KeySize
		/// </summary>
		public override void GenerateKey()
        {
            // With the default KeySizeValue of 128, this draws 16 random bytes.
            SetKey(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }
        /// <summary>
		/// Generate random initialization vector (IV) of 12 bytes (96 bits)
		/// </summary>
		public override void GenerateIV()
        {
            // Always draws 12 random bytes, independent of the key size.
            SetIV(CryptoHelper.GenerateRandomBytes(12));
        }
        /// <summary>
		/// Creator for encryptor
		/// </summary>
		/// <returns>Transform.</returns>
		public override ICipherStream CreateEncryptorCore(byte[] key, byte[] iv, byte[] nonceBytes)
        {
            // The encryptor receives the tag length in bits from GetTagLength, whereas the
            // decryptor below receives the tag bytes themselves.
            ICipherStream stream = new AesGcmAlgorithm2.GcmEncryptor(key, iv, nonceBytes, this.GetTagLength());
            return stream;
        }
        /// <summary>
		/// Creator for decryptor object.
		/// </summary>
		/// <param name="key">Key</param>
		/// <param name="iv">Initialization vector</param>
		/// <param name="nonceBytes">Nonce</param>
		/// <param name="tag">Authenticity tag assosicated with cipher</param>
		/// <returns>CryptoTransform</returns>
		public override ICipherStream CreateDecryptorCore(byte[] key, byte[] iv, byte[] nonceBytes, byte[] tag)
        {
            ICipherStream stream = new AesGcmAlgorithm2.GcmDecryptor(key, iv, nonceBytes, tag);
            return stream;
        }
        #endregion


        internal sealed class GcmEncryptor : EncryptorBase, ICipherStream, ICryptoTransform, IDisposable
        {
            #region Data

            private AesCryptState state = new AesCryptState();
            private byte[]                iv = null;
            private byte[]                nonce = null;
            /// <summary>
            /// Length in bits; FinalizeEncryption divides it by 8, so 96 yields a 12-byte tag.
            /// </summary>
            private int                           tagLength = 96;

            #endregion

            #region Constructor

            internal GcmEncryptor(byte[] key, byte[] ivBytes, byte[] nonceBytes, int tagSize) : base(ivBytes, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                this.t = true;
                bql = true;
                bqq = true;
                state.a = new uint[64];
                iv = ivBytes;
                nonce = nonceBytes;
                tagLength = tagSize;
                // The 64-word array leaves room for the largest schedule, 60 words for a 32-byte
                // key. The decryption schedule goes to a throwaway array because GCM runs AES only
                // forward; the returned round count is kept.
                state.b = AesEngine.ExpandKey(key, state.a, new uint[64]);
            }

            #endregion

            #region Methods
            public override void Reinitialize(byte[] ivBytes, byte[] nonceBytes, int tagSize)
            {
                // Replaces the IV, nonce and tag length but keeps the expanded key and everything
                // else held in state.
                iv = ivBytes;
                nonce = nonceBytes;
                tagLength = tagSize;
            }

            protected override void ProcessPendingBlock()
            {
                // Replaces the pending buffer bqn with transformed bytes of the same length.
                bqn = ApplyKeystream(bqn);
            }
            protected byte[] ApplyKeystream(byte[] input)
            {
                byte[] output, result;

                // The setup calls pass the iv and nonce held at the time of the call, which are
                // Reinitialize's values if it has run.
                if (state.h != 2)
                {
                    GcmCore.t(state);
                    GcmCore.B(state, iv);
                    GcmCore.E(state, nonce);
                }

                output = new byte[input.Length];
                GcmCore.V(state, input, output, true);
                result = output;
                return result;
            }
            protected byte[] FinalizeEncryption(byte[] buffer, int offset, int count)
            {
                byte[] output, block, tag, result;

                // Rejects a range that runs past the end of buffer; the count bytes are then
                // copied, so the caller's buffer is not altered.
                if (offset + count > buffer.Length)
                    throw new Exception("Offset and length combination goes beyond bounds of array.");

                output = new byte[count];
                block = new byte[count];

                Array.Copy(buffer, offset, block, 0, count);
                output = ApplyKeystream(block);

                // The tag is computed after the last data has gone through ApplyKeystream; a
                // tagLength of 128 gives 16 bytes. The tag is kept in state.S for GetKeyBytes.
                tag = new byte[tagLength / 8];
                GcmCore.h(state, tag);
                state.S = tag;
                result = output;
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
            {
                byte[] result = FinalizeEncryption(buffer, offset, count);
                return result;
            }
            public byte[] GetKeyBytes()
            {
                // Returns the tag array that FinalizeEncryption assigned, once TransformFinalBlock
                // has run.
                byte[] result = state.S;
                return result;
            }
            public void SetKeyBytes(byte[] value)
            {
            }

            #endregion
        }
        internal sealed class GcmDecryptor : DecryptorBase, ICipherStream, ICryptoTransform, IDisposable
        {
            #region Data

            private AesCryptState state = new AesCryptState();
            private byte[]                iv = null;
            private byte[]                nonce = null;
            private byte[]                tag = null;

            #endregion

            #region Constructor

            internal GcmDecryptor(byte[] key, byte[] ivBytes, byte[] nonceBytes, byte[] tagBytes)
                : base(ivBytes, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                this.t = true;
                bql = true;
                bqq = true;
                state.a = new uint[64];
                iv = ivBytes;
                nonce = nonceBytes;
                tag = tagBytes;
                // Same key setup as the encryptor. The tag given here is what FinalizeDecryption
                // checks, unless SetKeyBytes or Reinitialize replaces it first.
                state.b = AesEngine.ExpandKey(key, state.a, new uint[64]);
            }

            #endregion

            #region Methods
            public override void Reinitialize(byte[] ivBytes, byte[] nonceBytes, byte[] tagBytes)
            {
                iv = ivBytes;
                nonce = nonceBytes;
                tag = tagBytes;
            }

            protected override void ProcessPendingBlock()
            {
                bqn = ApplyKeystream(bqn);
            }
            protected byte[] ApplyKeystream(byte[] input)
            {
                byte[] output, result;

                if (state.h != 2)
                {
                    GcmCore.t(state);
                    GcmCore.B(state, iv);
                    GcmCore.E(state, nonce);
                }

                output = new byte[input.Length];
                GcmCore.V(state, output, input, false);
                result = output;
                return result;
            }
            protected byte[] FinalizeDecryption(byte[] buffer, int offset, int count)
            {
                byte[] output, block, computedTag;
                int index;
                byte[] result;

                if (offset + count > buffer.Length)
                    throw new Exception("Offset and length combination goes beyond bounds of array.");

                // The tag must be 12 to 16 bytes long. An empty tag and an out-of-range tag (such
                // as 17 bytes) raise AuthException with different messages before any data is
                // processed.
                if (tag.Length <= 0)
                {
                    throw new AuthException("Tag must be specified.");
                }
                if (tag.Length < 96 / 8 || tag.Length > 128 / 8)
                {
                    throw new AuthException("Tag length is not valid.");
                }

                block = new byte[count];
                Array.Copy(buffer, offset, block, 0, count);
                output = ApplyKeystream(block);

                // The computed tag takes the supplied tag's length, so a 12-byte tag is compared
                // against a 12-byte computed tag.
                computedTag = new byte[tag.Length];
                GcmCore.h(state, computedTag);

                // Any mismatch throws before the decrypted output is returned. Every byte is
                // compared, so the time taken does not depend on where the tags first differ.
                int diff = 0;
                for (index = 0; index < tag.Length; index++)
                {
                    diff |= computedTag[index] ^ tag[index];
                }
                if (diff != 0)
                {
                    throw new AuthException(2001, "Failed to decrypt: invalid cipher/tag.");
                }

                result = output;
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] buffer, int offset, int count)
            {
                byte[] result = FinalizeDecryption(buffer, offset, count);
                return result;
            }
            public byte[] GetKeyBytes()
            {
                // Returns the tag that FinalizeDecryption will check; SetKeyBytes replaces it.
                byte[] result = tag;
                return result;
            }
            public void SetKeyBytes(byte[] value)
            {
                tag = value;
            }

            #endregion
        }
    }
}
