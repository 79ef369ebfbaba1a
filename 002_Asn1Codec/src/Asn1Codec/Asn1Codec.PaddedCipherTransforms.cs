using System;

namespace Asn1Codec
{
    /// <summary>
    /// Decrypting counterpart of the streaming cipher base. Subclasses supply
    /// C, which works in place on the ats block buffer; atq is the block
    /// size in bytes and att carries the chaining register between calls.
    /// </summary>
    internal abstract class PaddedCipherTransform : CipherTransformBase {
        protected PaddedCipherTransform(byte[] iv, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, inputBlockSize, outputBlockSize, mode, padding) {
        }
        /// <summary>
        /// Each block is copied into ats, transformed and copied out. count is expected to be a
        /// multiple of atq, since the loop always consumes a whole block and stops only when count
        /// drops to zero or below.
        /// </summary>
        protected override void G(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            while (count > 0) {
                Array.Copy(input, inputOffset, ats, 0, atq);
                inputOffset += atq;
                C();
                Array.Copy(ats, 0, output, outputOffset, atq);
                outputOffset += atq;
                count -= atq;
            }
        }
        /// <summary>
        /// Full-block feedback decryption. The register in att is XORed into the transformed block,
        /// then replaced by the ciphertext just read, so the next block chains on this block's
        /// ciphertext and not on its plaintext.
        /// </summary>
        protected override void n(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            while (count > 0) {
                Array.Copy(input, inputOffset, ats, 0, atq);
                C();
                for (int i = 0; i < atq; i++) {
                    ats[i] ^= att[i];
                    // The ciphertext byte has to be saved into att only after att[i] has been used
                    // in the XOR above; swapping the two lines would XOR with the wrong register.
                    att[i] = input[inputOffset++];
                }
                Array.Copy(ats, 0, output, outputOffset, atq);
                outputOffset += atq;
                count -= atq;
            }
        }
        /// <summary>
        /// Keystream mode. ats starts from the saved register and is transformed again on each
        /// pass, so the keystream depends only on the IV and never on the data.
        /// </summary>
        protected override void A(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(att, 0, ats, 0, atq);
            while (count > 0) {
                C();
                // length is the smaller of the bytes left and the block size, so a short final
                // piece uses only part of the last keystream block.
                int length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, atq, 806, '̚');
                for (int i = 0; i < length; i++) {
                    output[outputOffset++] = (byte)(ats[i] ^ input[inputOffset++]);
                    count--;
                }
            }
            // The last keystream block goes back into att so that a later call carries on the same
            // stream.
            Array.Copy(ats, 0, att, 0, atq);
        }
        /// <summary>
        /// One byte per step, with a shift register of atq bytes. Each step transforms the
        /// register, XORs byte 0 into one output byte, then shifts the register left by one byte.
        /// </summary>
        protected override void j(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(att, 0, ats, 0, atq);
            byte[] previous = new byte[atq];
            while (count > 0) {
                Array.Copy(ats, 0, previous, 0, atq);
                C();
                output[outputOffset++] = (byte)(ats[0] ^ input[inputOffset++]);
                count--;
                // Byte 0 of the transformed register moves into the last position before the
                // shift. The copy below rewrites positions 0 to atq-2 from the saved register and
                // leaves this byte in place.
                ats[atq - 1] = ats[0];
                Array.Copy(previous, 1, ats, 0, atq - 1);
            }
            Array.Copy(ats, 0, att, 0, atq);
        }
        /// <summary>
        /// Eight-bit feedback decryption: like the loop above, but the byte fed back into the
        /// register is the ciphertext byte, not the transformed byte.
        /// </summary>
        protected override void y(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(att, 0, ats, 0, atq);
            byte[] previous = new byte[atq];
            while (count > 0) {
                Array.Copy(ats, 0, previous, 0, atq);
                C();
                // The output is computed before ats[atq - 1] is overwritten. With atq = 1 both
                // indices point to the same byte, so this order is required.
                byte value = (byte)(ats[0] ^ input[inputOffset]);
                ats[atq - 1] = input[inputOffset++];
                output[outputOffset++] = value;
                count--;
                Array.Copy(previous, 1, ats, 0, atq - 1);
            }
            Array.Copy(ats, 0, att, 0, atq);
        }
        /// <summary>
        /// In this loop the input bytes replace the transformed bytes in ats, so each new block is
        /// built from the previous block's ciphertext.
        /// </summary>
        protected override void u(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(att, 0, ats, 0, atq);
            while (count > 0) {
                C();
                int length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, atq, 557, 'ȑ');
                for (int i = 0; i < length; i++) {
                    byte value = (byte)(ats[i] ^ input[inputOffset]);
                    ats[i] = input[inputOffset++];
                    output[outputOffset++] = value;
                    count--;
                }
            }
            Array.Copy(ats, 0, att, 0, atq);
        }
        /// <summary>
        /// Used when A is set: the whole input is processed as one buffer of count bytes. ats is
        /// reallocated to exactly count bytes, so any later block step sees the new length.
        /// </summary>
        protected override void X(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            if (ats == null || ats.Length != count) {
                ats = new byte[count];
            }
            Array.Copy(input, inputOffset, ats, 0, count);
            C();
            Array.Copy(ats, 0, output, outputOffset, count);
        }
        /// <summary>
        /// Final step for ciphertext stealing. aty holds the leftover byte count after K has
        /// processed the leading full blocks, and the result is written + aty bytes long.
        /// </summary>
        protected override byte[] u(byte[] input, int inputOffset, int count) {
            byte[] buffer = new byte[count + aty];
            int written = S(input, inputOffset, count, buffer, 0);
            // The check comes after K has already run, so the earlier blocks are processed even
            // when the tail turns out too short for stealing.
            if (aty <= atq) {
                throw new System.Exception("CTS require the cipher text to be longer than one block.");
            }
            // att is saved here because the last block is decrypted using the tail bytes as the
            // register, and the real register is put back before the next-to-last block.
            byte[] savedIv = new byte[atq];
            Array.Copy(att, 0, savedIv, 0, atq);
            // The register becomes the partial final ciphertext, zero-padded to one block.
            // Example: with atq = 16 and aty = 20, 4 bytes are copied and 12 are zeroed.
            Array.Copy(atx, atq, att, 0, aty - atq);
            for (int i = aty - atq; i < atq; i++) {
                att[i] = 0;
            }
            byte[] lastBlock = new byte[atq];
            n(atx, 0, atq, lastBlock, 0);
            Array.Copy(savedIv, 0, att, 0, atq);
            byte[] joined = new byte[atq];
            Array.Copy(atx, atq, joined, 0, aty - atq);
            // The next-to-last ciphertext is rebuilt from the partial final bytes plus the stolen
            // tail of the decrypted last block. With atq = 16 and aty = 20, that is 4 + 12 bytes.
            Array.Copy(lastBlock, aty - atq, joined, aty - atq, 2 * atq - aty);
            byte[] penultimate = new byte[atq];
            n(joined, 0, atq, penultimate, 0);
            byte[] result = new byte[written + aty];
            Array.Copy(buffer, 0, result, 0, written);
            Array.Copy(penultimate, 0, result, written, penultimate.Length);
            // Only aty - atq bytes of the last block are output; the rest were the stolen bytes
            // used above.
            Array.Copy(lastBlock, 0, result, written + penultimate.Length, aty - atq);
            return result;
        }
        /// <summary>
        /// Does nothing here; authenticated subclasses override it to replace nonce, associated
        /// data, tag and tag length.
        /// </summary>
        public virtual void SetAuthParameters(byte[] iv, byte[] associatedData, byte[] tag, int tagBitLength) {
        }
        public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
            if (inputOffset + count > input.Length) {
                throw new System.Exception("Offset and length combination goes beyond bounds of array.");
            }
            byte[] result;
            // When A is set, padding and mode handling are skipped and the input is processed as
            // one buffer of count bytes.
            if (atw) {
                result = new byte[count];
                X(input, inputOffset, count, result, 0);
            } else if (atu == System.Security.Cryptography.CipherMode.CTS) {
                result = u(input, inputOffset, count);
            } else {
                // CFB and OFB can end on a partial block, so they skip the whole-block length
                // check and the padding removal below.
                if (atu != System.Security.Cryptography.CipherMode.CFB && atu != System.Security.Cryptography.CipherMode.OFB) {
                    if (count % atq != 0) {
                        throw new System.Exception("Length must be a multiple of InputBlockSize.");
                    }
                }
                byte[] decrypted = new byte[count];
                this.o(input, inputOffset, count, decrypted, 0);
                if (atu != System.Security.Cryptography.CipherMode.CFB && atu != System.Security.Cryptography.CipherMode.OFB) {
                    int padLength = 0;
                    switch (atv) {
                    case System.Security.Cryptography.PaddingMode.PKCS7:
                    case System.Security.Cryptography.PaddingMode.ANSIX923:
                    case System.Security.Cryptography.PaddingMode.ISO10126:
                        // For PKCS7, ANSI X9.23 and ISO 10126 the pad length is taken from the
                        // last byte alone. The other pad bytes are not checked, and a value of 0
                        // strips nothing.
                        padLength = decrypted[decrypted.Length - 1];
                        break;
                    case System.Security.Cryptography.PaddingMode.Zeros:
                        // Zeros padding strips every trailing zero byte, so plaintext that itself
                        // ends in zero bytes loses them. An all-zero buffer becomes empty.
                        while (decrypted.Length > padLength && decrypted[decrypted.Length - (1 + padLength)] == 0) {
                            padLength++;
                        }
                        break;
                    }
                    // A pad length larger than the data means the wrong key or corrupt data; this
                    // is the only padding check made.
                    if (padLength > decrypted.Length) {
                        throw new System.Security.Cryptography.CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
                    }
                    if (padLength > 0) {
                        byte[] trimmed = new byte[decrypted.Length - padLength];
                        Array.Copy(decrypted, 0, trimmed, 0, trimmed.Length);
                        decrypted = trimmed;
                    }
                }
                result = decrypted;
            }
            return result;
        }
    }

    internal sealed partial class Aes128Transform : PaddedCipherTransform {
        /// <summary>
        /// With a 16-byte block, the cipher's encrypt direction is used in CFB and OFB, since those
        /// modes only ever encrypt the register. The other modes use the decrypt schedule, which is
        /// why ExpandKey fills a different array depending on mode.
        /// </summary>
        internal Aes128Transform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 16, 16, mode, padding) {
            KeyRounds = new ProviderLimits.ValueHolder();
            RoundKeys = new uint[64];
            // 10 is only a default; the round count returned by ExpandKey replaces it.
            int rounds = 10;
            KeyRounds.Value = rounds;
            if (atu == System.Security.Cryptography.CipherMode.CFB || atu == System.Security.Cryptography.CipherMode.OFB) {
                int expanded = AesEngine.ExpandKey(key, RoundKeys, new uint[64]);
                KeyRounds.Value = expanded;
            } else {
                int expanded = AesEngine.ExpandKey(key, new uint[64], RoundKeys);
                KeyRounds.Value = expanded;
            }
            ato = true;
            atp = true;
        }
        protected override void C() {
            if (atu == System.Security.Cryptography.CipherMode.CFB || atu == System.Security.Cryptography.CipherMode.OFB) {
                AesEngine.EncryptBlock(ats, RoundKeys, KeyRounds.Value);
            } else {
                AesEngine.DecryptBlock(ats, RoundKeys, KeyRounds.Value);
            }
        }
    }

    internal partial class AeadTransforms : AeadCipher {
        internal sealed partial class GcmEncryptor : EncryptModeBase, IBlockTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            /// <summary>
            /// Whole-message transform: A is set, so the final block is passed through in one call.
            /// The base mode and padding values are not used by the GCM path.
            /// </summary>
            internal GcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagBitLength) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                F = new HashState();
                y = null;
                h = null;
                // Default tag length of 96 bits, replaced by tagBitLength.
                P = 96;
                ato = true;
                atp = true;
                atw = true;
                F.State = new uint[64];
                y = iv;
                h = associatedData;
                P = tagBitLength;
                F.Index = AesEngine.ExpandKey(key, F.State, new uint[64]);
            }
            public override void ResetNonce(byte[] iv, byte[] associatedData, int tagBitLength) {
                y = iv;
                h = associatedData;
                P = tagBitLength;
            }
            protected override void I() {
                ats = ProcessGcmBlock(ats);
            }
            protected byte[] ProcessGcmBlock(byte[] block) {
                // The GCM state is set up and fed the IV and associated data only once; after that
                // blockLength reads 2 and later calls continue the same message.
                if (F.Offset != 2) {
                    GcmEngine.Initialize(F);
                    GcmEngine.ProcessAad(F, y);
                    GcmEngine.ProcessCiphertext(F, h);
                }
                byte[] result = new byte[block.Length];
                GcmEngine.TransformBlocks(F, block, result, true);
                return result;
            }
            protected byte[] FinishEncryption(byte[] input, int inputOffset, int count) {
                if (inputOffset + count > input.Length) {
                    throw new System.Exception("Offset and length combination goes beyond bounds of array.");
                }
                byte[] result = new byte[count];
                byte[] data = new byte[count];
                Array.Copy(input, inputOffset, data, 0, count);
                result = ProcessGcmBlock(data);
                // The tag is P / 8 bytes, for example 96 bits gives 12 bytes. It is computed only
                // here and read back through GetBlock.
                byte[] tag = new byte[P / 8];
                GcmEngine.Finish(F, tag);
                F.ByteBuffer = tag;
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                return FinishEncryption(input, inputOffset, count);
            }
            public byte[] GetBlock() {
                return F.ByteBuffer;
            }
            /// <summary>
            /// Does nothing: the encryptor creates its own tag.
            /// </summary>
            public void SetBlock(byte[] tag) {
            }
        }
        internal sealed partial class GcmDecryptor : PaddedCipherTransform, IBlockTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            internal GcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, int tagBitLength) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                b.q = new HashState();
                b.A = null;
                H = null;
                B = null;
                // Default expected tag length of 96 bits until tagBitLength replaces it.
                L = 96;
                ato = true;
                atp = true;
                atw = true;
                b.q.State = new uint[64];
                b.A = iv;
                H = associatedData;
                B = tag;
                L = tagBitLength;
                b.q.Index = AesEngine.ExpandKey(key, b.q.State, new uint[64]);
            }
            public override void SetAuthParameters(byte[] iv, byte[] associatedData, byte[] tag, int tagBitLength) {
                b.A = iv;
                H = associatedData;
                B = tag;
                L = tagBitLength;
            }
            protected override void C() {
                ats = ProcessGcmBlockDecrypt(ats);
            }
            protected byte[] ProcessGcmBlockDecrypt(byte[] block) {
                if (b.q.Offset != 2) {
                    GcmEngine.Initialize(b.q);
                    GcmEngine.ProcessAad(b.q, b.A);
                    GcmEngine.ProcessCiphertext(b.q, H);
                }
                byte[] result = new byte[block.Length];
                // The argument order is reversed from the encryptor's call, and the flag is false,
                // to select decryption.
                GcmEngine.TransformBlocks(b.q, result, block, false);
                return result;
            }
            protected byte[] FinishDecryption(byte[] input, int inputOffset, int count) {
                if (inputOffset + count > input.Length) {
                    throw new System.Exception("Offset and length combination goes beyond bounds of array.");
                }
                // A tag is required. A null tag throws a null reference error here and not this
                // message.
                if (B.Length <= 0) {
                    throw new OpmlException("Tag must be specified.");
                }
                string message = "Failed to decrypt: invalid cipher/tag.";
                // The declared tag bit length must match the length of the supplied tag in bytes,
                // for example 128 bits and 16 bytes.
                if (L / 8 != B.Length) {
                    throw new OpmlException(2001, message);
                }
                // The plaintext is computed before the tag is checked, but it is returned only if
                // every tag byte matches.
                byte[] data = new byte[count];
                Array.Copy(input, inputOffset, data, 0, count);
                byte[] result = ProcessGcmBlockDecrypt(data);
                byte[] computedTag = new byte[B.Length];
                GcmEngine.Finish(b.q, computedTag);
                int i = 0;
                int diff = 0;
                // Every byte is compared, so the time taken does not depend on where the tags
                // first differ.
                while (i < B.Length) {
                    diff |= computedTag[i] ^ B[i];
                    i++;
                }
                if (diff != 0) {
                    throw new OpmlException(2001, message);
                }
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                return FinishDecryption(input, inputOffset, count);
            }
            public byte[] GetBlock() {
                return B;
            }
            public void SetBlock(byte[] tag) {
                B = tag;
            }
        }
    }

    internal sealed partial class BlowfishTransform : EncryptModeBase {
        internal BlowfishTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            S = new uint[18];
            O = new uint[256];
            G = new uint[256];
            j = new uint[256];
            i = new uint[256];
            BlowfishCipherAlgorithm.w(key, S, O, G, j, i);
            ato = true;
            atp = true;
        }
        protected override void I() {
            BlowfishCipherAlgorithm.v(ats, S, O, G, j, i);
        }
    }

    internal sealed partial class BlowfishPaddedTransform : PaddedCipherTransform {
        internal BlowfishPaddedTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            V = new MelmeTro.help.odata.pg_notificationscd_rst.aqc();
            V.F = new uint[18];
            V.h = new uint[256];
            V.m = new uint[256];
            p = new uint[256];
            l = new uint[256];
            BlowfishCipherAlgorithm.w(key, V.F, V.h, V.m, p, l);
            ato = true;
            atp = true;
        }
        protected override void C() {
            if (atu == System.Security.Cryptography.CipherMode.CFB || atu == System.Security.Cryptography.CipherMode.OFB) {
                BlowfishCipherAlgorithm.v(ats, V.F, V.h, V.m, p, l);
            } else {
                BlowfishCipherAlgorithm.DecryptBlock(ats, V.F, V.h, V.m, p, l);
            }
        }
    }

    internal sealed partial class Block8Transform : EncryptModeBase {
        internal Block8Transform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            w = new uint[16];
            S = new byte[16];
            a = 16;
            a = Block8Core.g(key, w, S);
            ato = true;
            atp = true;
        }
        protected override void I() {
            Block8Core.e(ats, w, S, a);
        }
    }

    internal sealed partial class Block8PaddedTransform : PaddedCipherTransform {
        internal Block8PaddedTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            q = new ProviderLimits.ValueHolder();
            K = new uint[16];
            h = new byte[16];
            int rounds = 16;
            q.Value = rounds;
            int expanded = Block8Core.g(key, K, h);
            q.Value = expanded;
            ato = true;
            atp = true;
        }
        protected override void C() {
            if (atu == System.Security.Cryptography.CipherMode.CFB || atu == System.Security.Cryptography.CipherMode.OFB) {
                Block8Core.e(ats, K, h, q.Value);
            } else {
                Block8Core.h(ats, K, h, q.Value);
            }
        }
    }

    internal sealed partial class AeadWrappers : AeadCipher {
        internal sealed partial class CcmEncryptor : EncryptModeBase, IBlockTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            /// <summary>
            /// The tag length and counter are passed to the cipher object, and errors during setup
            /// are swallowed, so a bad key or nonce shows up only on later calls.
            /// </summary>
            internal CcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagLength, long counter) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                H = new ChaCha20Poly1305Cipher();
                ato = true;
                atp = true;
                atw = true;
                try {
                    H.Initialize(key, iv, associatedData, null, tagLength, counter, true);
                } catch (System.Exception) {
                }
            }
            public override void ResetNonce(byte[] iv, byte[] associatedData, int tagLength) {
                H.Setup(iv, associatedData, null, tagLength);
            }
            protected override void I() {
                ats = H.Encrypt(ats);
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                return H.ProcessBlock(input, inputOffset, count);
            }
            public byte[] GetBlock() {
                return H.GetTag();
            }
            public void SetBlock(byte[] tag) {
                // Setting a tag is only valid when decrypting.
                throw new OpmlException("Encrypt can not set tag.");
            }
        }
        internal sealed partial class CcmDecryptor : PaddedCipherTransform, IBlockTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            internal CcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, long counter) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                b = new ChaCha20Poly1305Cipher();
                ato = true;
                atp = true;
                atw = true;
                try {
                    // The tag length is always 16 here, whatever tag is supplied; errors during
                    // setup are swallowed as in the encryptor.
                    b.Initialize(key, iv, associatedData, tag, 16, counter, false);
                } catch (System.Exception) {
                }
            }
            public override void SetAuthParameters(byte[] iv, byte[] associatedData, byte[] tag, int tagLength) {
                b.Setup(iv, associatedData, tag, tagLength);
            }
            protected override void C() {
                ats = b.Decrypt(ats);
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                return b.ProcessBlock(input, inputOffset, count);
            }
            public byte[] GetBlock() {
                return b.GetTag();
            }
            public void SetBlock(byte[] tag) {
                b.SetTag(tag);
            }
        }
    }

    internal sealed partial class Block64Transform : EncryptModeBase {
        /// <summary>
        /// Uses a 64-byte block to match the stream cipher's keystream block. A is set, so the
        /// final call processes the input in one piece.
        /// </summary>
        internal Block64Transform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding) {
            E = new ChaCha20Core();
            E.SetKeyNonce(key, iv, counter);
            atw = true;
            ato = true;
            atp = true;
        }
        protected override void I() {
            E.Update(ats);
        }
    }

    internal sealed partial class Block64PaddedTransform : PaddedCipherTransform {
        internal Block64PaddedTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding) {
            q = new ChaCha20Core();
            q.SetKeyNonce(key, iv, counter);
            atw = true;
            ato = true;
            atp = true;
        }
        /// <summary>
        /// The same call serves both directions, because a stream cipher's XOR is its own inverse.
        /// </summary>
        protected override void C() {
            q.Process(ats);
        }
    }

    // The fields of the transforms above.
    internal sealed partial class Aes128Transform
    {
        /// <summary>The round count AesEngine.ExpandKey gives and the schedule the mode needs.</summary>
        private ProviderLimits.ValueHolder KeyRounds;
        private uint[] RoundKeys;
    }

    internal partial class AeadTransforms
    {
        internal sealed partial class GcmEncryptor
        {
            /// <summary>F the GCM state, y the nonce, h the associated data, P the tag length in bits.</summary>
            private HashState F;
            private new byte[] y;
            private byte[] h;
            private int P;
        }

        internal sealed partial class GcmDecryptor
        {
            /// <summary>b the GCM state and nonce, H the associated data, B the expected tag, L its length in bits.</summary>
            private GcmHolder b = new GcmHolder();
            private byte[] H;
            private byte[] B;
            private int L;

            private sealed class GcmHolder
            {
                internal HashState q;
                internal byte[] A;
            }
        }
    }

    internal sealed partial class BlowfishTransform
    {
        /// <summary>The P-array and the four S-boxes BlowfishCipherAlgorithm.w fills.</summary>
        private new uint[] S;
        private uint[] O;
        private new uint[] G;
        private new uint[] j;
        private uint[] i;
    }

    internal sealed partial class BlowfishPaddedTransform
    {
        /// <summary>The P-array and the first two S-boxes (in V), and the last two S-boxes.</summary>
        private MelmeTro.help.odata.pg_notificationscd_rst.aqc V;
        private uint[] p;
        private uint[] l;
    }

    internal sealed partial class Block8Transform
    {
        /// <summary>The masking subkeys, the rotation subkeys and the round count Block8Core.g gives.</summary>
        private uint[] w;
        private new byte[] S;
        private int a;
    }

    internal sealed partial class Block8PaddedTransform
    {
        /// <summary>The round count, the masking subkeys and the rotation subkeys Block8Core.g gives.</summary>
        private ProviderLimits.ValueHolder q;
        private uint[] K;
        private byte[] h;
    }

    internal sealed partial class AeadWrappers
    {
        internal sealed partial class CcmEncryptor
        {
            private ChaCha20Poly1305Cipher H;
        }

        internal sealed partial class CcmDecryptor
        {
            private ChaCha20Poly1305Cipher b;
        }
    }

    internal sealed partial class Block64Transform
    {
        private ChaCha20Core E;
    }

    internal sealed partial class Block64PaddedTransform
    {
        private ChaCha20Core q;
    }
}

namespace MelmeTro.help.odata
{
    internal sealed partial class pg_notificationscd_rst
    {
        /// <summary>
        /// The P-array (F) and the first two S-boxes (h, m) of an Asn1Codec.BlowfishPaddedTransform.
        /// </summary>
        internal sealed class aqc
        {
            internal uint[] F;
            internal uint[] h;
            internal uint[] m;
        }
    }
}
