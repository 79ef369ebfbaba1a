/*
 * Provides GCM authenticated encryption and decryption as transforms built from a key, IV,
 * associated data, and either a tag size or an expected tag. Each nested transform keeps its own
 * GcmState and calls GcmCore in a fixed order: Reset, UpdateAad with the IV, AbsorbCiphertext with
 * the associated data, CryptKeystream with the text, then FinishTag. That setup runs lazily on the
 * first block, whenever the state's phase is not 2. FinishTag returns the phase to 0, so the next
 * message starts fresh. The encryptor exposes its computed tag, and the decryptor throws unless
 * the computed tag matches the expected one.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal class AesGcm : AuthenticatedCipherBase
    {
        /// <summary>
        /// Encrypts with the counter keystream and stores a tag of tagSize / 8 bytes in state.bid,
        /// where GetTag reads it after TransformFinalBlock.
        /// </summary>
        internal sealed class GcmEncryptor : BlockEncryptorBase, IAuthenticatedTransform, ICryptoTransform, IDisposable
        {
            private GcmState state = new GcmState();
            private byte[] iv = null;
            private byte[] associatedData = null;
            /// <summary>
            /// Tag length in bits. The constructor replaces this default with the algorithm's
            /// current tag size, so 128 gives a 16-byte tag.
            /// </summary>
            private int tagSize = 96;
            internal GcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagSize) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                this.bfx = true;
                this.bfy = true;
                this.p = true;
                this.state.e = new uint[64];
                this.iv = iv;
                this.associatedData = associatedData;
                this.tagSize = tagSize;
                // state.e and state.bie are set once here from the key. GcmCore.Reset leaves them
                // untouched, so every later reset reuses them.
                this.state.bie = AesCipher.R(key, this.state.e, new uint[64]);
            }
            protected override void EncryptBlock()
            {
                // bga is replaced by a new array of the same length rather than changed in place.
                this.bga = this.ApplyKeystream(this.bga);
            }

            protected byte[] ApplyKeystream(byte[] input)
            {
                // Any phase other than 2 means no text has gone through since the last reset or
                // tag, so the state is rebuilt. Later calls skip this and continue the same
                // keystream and hash.
                bool flag = this.state.d != 2;
                if (flag)
                {
                    GcmCore.Reset(this.state);
                    GcmCore.UpdateAad(this.state, this.iv);
                    GcmCore.AbsorbCiphertext(this.state, this.associatedData);
                }
                byte[] array = new byte[input.Length];
                // The output bytes passed as the cipher argument are what the hash absorbs during
                // encryption.
                GcmCore.CryptKeystream(this.state, input, array, true);
                return array;
            }
            /// <summary>
            /// Keystreams the slice and then closes the hash, so this must be the last call for a
            /// message. Afterwards the phase is 0 and the next call starts a new message.
            /// </summary>
            protected byte[] EncryptWithTag(byte[] input, int offset, int count)
            {
                bool flag = offset + count > input.Length;
                if (flag)
                {
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }
                byte[] output = new byte[count];
                byte[] buffer = new byte[count];
                SystemHelper.CopyArray(input, offset, buffer, 0, count);
                output = this.ApplyKeystream(buffer);
                // The 16-byte tag result is truncated, so 96 bits yields 12 bytes.
                byte[] computedTag = new byte[this.tagSize / 8];
                GcmCore.FinishTag(this.state, computedTag);
                this.state.bid = computedTag;
                return output;
            }
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] array = this.EncryptWithTag(inputBuffer, inputOffset, inputCount);
                return array;
            }
            public byte[] GetTag()
            {
                // Between the first block and the final block this is null, because Reset clears
                // state.bid.
                byte[] bid = this.state.bid;
                return bid;
            }
            public void SetTag(byte[] value)
            {
            }
        }
        /// <summary>
        /// Mirrors the encryptor, but hashes the incoming ciphertext and checks the result against
        /// the tag given at construction or through SetTag.
        /// </summary>
        internal sealed class GcmDecryptor : BlockDecryptorBase, IAuthenticatedTransform, ICryptoTransform, IDisposable
        {
            private GcmState state = new GcmState();
            private byte[] iv = null;
            private byte[] associatedData = null;
            private byte[] expectedTag = null;
            internal GcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                this.bfx = true;
                this.bfy = true;
                this.p = true;
                this.state.e = new uint[64];
                this.iv = iv;
                this.associatedData = associatedData;
                this.expectedTag = tag;
                this.state.bie = AesCipher.R(key, this.state.e, new uint[64]);
            }
            protected override void DecryptBlock()
            {
                this.bga = this.ApplyKeystreamInverse(this.bga);
            }
            protected byte[] ApplyKeystreamInverse(byte[] input)
            {
                bool flag = this.state.d != 2;
                if (flag)
                {
                    GcmCore.Reset(this.state);
                    GcmCore.UpdateAad(this.state, this.iv);
                    GcmCore.AbsorbCiphertext(this.state, this.associatedData);
                }
                byte[] array = new byte[input.Length];
                // The arguments are swapped relative to encryption. The input goes in as the
                // ciphertext, so the hash covers the same bytes the encryptor hashed, and the
                // plaintext lands in the new array.
                GcmCore.CryptKeystream(this.state, array, input, false);
                return array;
            }
            protected byte[] DecryptWithTag(byte[] input, int offset, int count)
            {
                bool flag = offset + count > input.Length;
                if (flag)
                {
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }
                // Decryption refuses to run without an expected tag of at least the minimum legal
                // tag size (96 bits) to compare against.
                flag = this.expectedTag.Length < 96 / 8;
                if (flag)
                {
                    throw new ErrorFormatter("Tag must be specified.");
                }
                byte[] buffer = new byte[count];
                SystemHelper.CopyArray(input, offset, buffer, 0, count);
                // The plaintext exists before the check but is returned only when the tags match.
                byte[] output = this.ApplyKeystreamInverse(buffer);
                // The computed tag takes the expected tag's length, so a 12-byte expected tag is
                // compared with the first 12 bytes of the 16-byte result.
                byte[] computedTag = new byte[this.expectedTag.Length];
                GcmCore.FinishTag(this.state, computedTag);
                int diff = 0;
                // Each byte difference is ORed into diff, and the loop always runs to the end
                // instead of stopping at the first mismatch.
                for(int i = 0; i < this.expectedTag.Length; i++)
                {
                    diff |= computedTag[i] ^ this.expectedTag[i];
                }
                flag = diff != 0;
                if (flag)
                {
                    throw new ErrorFormatter(2001, "Failed to decrypt: invalid cipher/tag.");
                }
                return output;
            }
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                byte[] array = this.DecryptWithTag(inputBuffer, inputOffset, inputCount);
                return array;
            }
            public byte[] GetTag()
            {
                byte[] array = this.expectedTag;
                return array;
            }
            public void SetTag(byte[] value)
            {
                // Takes effect at the next DecryptWithTag, so the tag can be supplied after
                // construction but before the final block.
                this.expectedTag = value;
            }
        }
        public AesGcm()
        {
            // Legal sizes are 128-bit blocks, keys from 128 to 256 bits in 8-bit steps, and tags
            // from 96 to 128 bits in 8-bit steps.
            this.LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(128, 128, 0)
            };
            this.LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(128, 256, 8)
            };
            this.legalTagSizes = new KeySizes[]
            {
                new KeySizes(96, 128, 8)
            };
            this.KeySizeValue = 128;
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            try
            {
                // Runs after legalTagSizes is assigned, since SetTagSize validates against that
                // list; 96 lies within it.
                this.SetTagSize(96);
            }
            catch (CryptographicException)
            {
            }
        }
        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default of 128 yields 16 random bytes.
            this.SetKey(CryptoUtil.GenerateRandomBytes(this.KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // Twelve bytes is the IV length GcmCore places directly into the counter block; other
            // lengths are hashed first.
            this.SetIV(CryptoUtil.GenerateRandomBytes(12));
        }
        public override IAuthenticatedTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] associatedData)
        {
            // The tag size is read now, so changing it later does not affect this transform.
            IAuthenticatedTransform result = new GcmEncryptor(key, iv, associatedData, this.GetTagSize());
            return result;
        }
        public override IAuthenticatedTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] associatedData, byte[] tag)
        {
            // The decryptor gets no tag size; it uses the length of the tag array instead.
            IAuthenticatedTransform result = new GcmDecryptor(key, iv, associatedData, tag);
            return result;
        }
    }
}
