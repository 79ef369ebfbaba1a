using System;

namespace Asn1Codec
{
    /// <summary>
    /// Decrypting counterpart of the streaming cipher base. Subclasses supply
    /// TransformCurrentBlockPadded, which works in place on the fwa block buffer; fvy is the block
    /// size in bytes and fwb carries the chaining register between calls.
    /// </summary>
    internal abstract class PaddedCipherTransform : StreamingCipher {
        protected PaddedCipherTransform(byte[] iv, int inputBlockSize, int outputBlockSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, inputBlockSize, outputBlockSize, mode, padding) {
        }
        /// <summary>
        /// Each block is copied into fwa, transformed and copied out. count is expected to be a
        /// multiple of fvy, since the loop always consumes a whole block and stops only when count
        /// drops to zero or below.
        /// </summary>
        protected override void DecryptCbcBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            while (count > 0) {
                Array.Copy(input, inputOffset, fwa, 0, fvy);
                inputOffset += fvy;
                TransformCurrentBlockPadded();
                Array.Copy(fwa, 0, output, outputOffset, fvy);
                outputOffset += fvy;
                count -= fvy;
            }
        }
        /// <summary>
        /// Full-block feedback decryption. The register in fwb is XORed into the transformed block,
        /// then replaced by the ciphertext just read, so the next block chains on this block's
        /// ciphertext and not on its plaintext.
        /// </summary>
        protected override void DecryptCfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            while (count > 0) {
                Array.Copy(input, inputOffset, fwa, 0, fvy);
                TransformCurrentBlockPadded();
                for (int i = 0; i < fvy; i++) {
                    fwa[i] ^= fwb[i];
                    // The ciphertext byte has to be saved into fwb only after fwb[i] has been used
                    // in the XOR above; swapping the two lines would XOR with the wrong register.
                    fwb[i] = input[inputOffset++];
                }
                Array.Copy(fwa, 0, output, outputOffset, fvy);
                outputOffset += fvy;
                count -= fvy;
            }
        }
        /// <summary>
        /// Keystream mode. fwa starts from the saved register and is transformed again on each
        /// pass, so the keystream depends only on the IV and never on the data.
        /// </summary>
        protected override void DecryptOfbBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(fwb, 0, fwa, 0, fvy);
            while (count > 0) {
                TransformCurrentBlockPadded();
                // length is the smaller of the bytes left and the block size, so a short final
                // piece uses only part of the last keystream block.
                int length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, fvy, 806, '̚');
                for (int i = 0; i < length; i++) {
                    output[outputOffset++] = (byte)(fwa[i] ^ input[inputOffset++]);
                    count--;
                }
            }
            // The last keystream block goes back into fwb so that a later call carries on the same
            // stream.
            Array.Copy(fwa, 0, fwb, 0, fvy);
        }
        /// <summary>
        /// One byte per step, with a shift register of fvy bytes. Each step transforms the
        /// register, XORs byte 0 into one output byte, then shifts the register left by one byte.
        /// </summary>
        protected override void DecryptCtsBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(fwb, 0, fwa, 0, fvy);
            byte[] previous = new byte[fvy];
            while (count > 0) {
                Array.Copy(fwa, 0, previous, 0, fvy);
                TransformCurrentBlockPadded();
                output[outputOffset++] = (byte)(fwa[0] ^ input[inputOffset++]);
                count--;
                // Byte 0 of the transformed register moves into the last position before the
                // shift. The copy below rewrites positions 0 to fvy-2 from the saved register and
                // leaves this byte in place.
                fwa[fvy - 1] = fwa[0];
                Array.Copy(previous, 1, fwa, 0, fvy - 1);
            }
            Array.Copy(fwa, 0, fwb, 0, fvy);
        }
        /// <summary>
        /// Eight-bit feedback decryption: like the loop above, but the byte fed back into the
        /// register is the ciphertext byte, not the transformed byte.
        /// </summary>
        protected override void DecryptCfb8Blocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(fwb, 0, fwa, 0, fvy);
            byte[] previous = new byte[fvy];
            while (count > 0) {
                Array.Copy(fwa, 0, previous, 0, fvy);
                TransformCurrentBlockPadded();
                // The output is computed before fwa[fvy - 1] is overwritten. With fvy = 1 both
                // indices point to the same byte, so this order is required.
                byte value = (byte)(fwa[0] ^ input[inputOffset]);
                fwa[fvy - 1] = input[inputOffset++];
                output[outputOffset++] = value;
                count--;
                Array.Copy(previous, 1, fwa, 0, fvy - 1);
            }
            Array.Copy(fwa, 0, fwb, 0, fvy);
        }
        /// <summary>
        /// In this loop the input bytes replace the transformed bytes in fwa, so each new block is
        /// built from the previous block's ciphertext.
        /// </summary>
        protected override void DecryptOfb8Blocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            Array.Copy(fwb, 0, fwa, 0, fvy);
            while (count > 0) {
                TransformCurrentBlockPadded();
                int length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, fvy, 557, 'ȑ');
                for (int i = 0; i < length; i++) {
                    byte value = (byte)(fwa[i] ^ input[inputOffset]);
                    fwa[i] = input[inputOffset++];
                    output[outputOffset++] = value;
                    count--;
                }
            }
            Array.Copy(fwa, 0, fwb, 0, fvy);
        }
        /// <summary>
        /// Used when A is set: the whole input is processed as one buffer of count bytes. fwa is
        /// reallocated to exactly count bytes, so any later block step sees the new length.
        /// </summary>
        protected override void ProcessSingleBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
            if (fwa == null || fwa.Length != count) {
                fwa = new byte[count];
            }
            Array.Copy(input, inputOffset, fwa, 0, count);
            TransformCurrentBlockPadded();
            Array.Copy(fwa, 0, output, outputOffset, count);
        }
        /// <summary>
        /// Final step for ciphertext stealing. fwe holds the leftover byte count after K has
        /// processed the leading full blocks, and the result is written + fwe bytes long.
        /// </summary>
        protected override byte[] DecryptCtsFinal(byte[] input, int inputOffset, int count) {
            byte[] buffer = new byte[count + fwe];
            int written = K(input, inputOffset, count, buffer, 0);
            // The check comes after K has already run, so the earlier blocks are processed even
            // when the tail turns out too short for stealing.
            if (fwe <= fvy) {
                throw new System.Exception("CTS require the cipher text to be longer than one block.");
            }
            // fwb is saved here because the last block is decrypted using the tail bytes as the
            // register, and the real register is put back before the next-to-last block.
            byte[] savedIv = new byte[fvy];
            Array.Copy(fwb, 0, savedIv, 0, fvy);
            // The register becomes the partial final ciphertext, zero-padded to one block.
            // Example: with fvy = 16 and fwe = 20, 4 bytes are copied and 12 are zeroed.
            Array.Copy(f, fvy, fwb, 0, fwe - fvy);
            for (int i = fwe - fvy; i < fvy; i++) {
                fwb[i] = 0;
            }
            byte[] lastBlock = new byte[fvy];
            DecryptCfbBlocks(f, 0, fvy, lastBlock, 0);
            Array.Copy(savedIv, 0, fwb, 0, fvy);
            byte[] joined = new byte[fvy];
            Array.Copy(f, fvy, joined, 0, fwe - fvy);
            // The next-to-last ciphertext is rebuilt from the partial final bytes plus the stolen
            // tail of the decrypted last block. With fvy = 16 and fwe = 20, that is 4 + 12 bytes.
            Array.Copy(lastBlock, fwe - fvy, joined, fwe - fvy, 2 * fvy - fwe);
            byte[] penultimate = new byte[fvy];
            DecryptCfbBlocks(joined, 0, fvy, penultimate, 0);
            byte[] result = new byte[written + fwe];
            Array.Copy(buffer, 0, result, 0, written);
            Array.Copy(penultimate, 0, result, written, penultimate.Length);
            // Only fwe - fvy bytes of the last block are output; the rest were the stolen bytes
            // used above.
            Array.Copy(lastBlock, 0, result, written + penultimate.Length, fwe - fvy);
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
            if (A) {
                result = new byte[count];
                ProcessSingleBlock(input, inputOffset, count, result, 0);
            } else if (fwc == System.Security.Cryptography.CipherMode.CTS) {
                result = DecryptCtsFinal(input, inputOffset, count);
            } else {
                // CFB and OFB can end on a partial block, so they skip the whole-block length
                // check and the padding removal below.
                if (fwc != System.Security.Cryptography.CipherMode.CFB && fwc != System.Security.Cryptography.CipherMode.OFB) {
                    if (count % fvy != 0) {
                        throw new System.Exception("Length must be a multiple of InputBlockSize.");
                    }
                }
                byte[] decrypted = new byte[count];
                this.J(input, inputOffset, count, decrypted, 0);
                if (fwc != System.Security.Cryptography.CipherMode.CFB && fwc != System.Security.Cryptography.CipherMode.OFB) {
                    int padLength = 0;
                    switch (fwd) {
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
            if (fwc == System.Security.Cryptography.CipherMode.CFB || fwc == System.Security.Cryptography.CipherMode.OFB) {
                int expanded = AesEngine.ExpandKey(key, RoundKeys, new uint[64]);
                KeyRounds.Value = expanded;
            } else {
                int expanded = AesEngine.ExpandKey(key, new uint[64], RoundKeys);
                KeyRounds.Value = expanded;
            }
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlockPadded() {
            if (fwc == System.Security.Cryptography.CipherMode.CFB || fwc == System.Security.Cryptography.CipherMode.OFB) {
                AesEngine.EncryptBlock(fwa, RoundKeys, KeyRounds.Value);
            } else {
                AesEngine.DecryptBlock(fwa, RoundKeys, KeyRounds.Value);
            }
        }
    }

    internal partial class AeadTransforms : AeadCipher {
        internal sealed partial class GcmEncryptor : BlockTransformBase, IBlockCipher, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            /// <summary>
            /// Whole-message transform: A is set, so the final block is passed through in one call.
            /// The base mode and padding values are not used by the GCM path.
            /// </summary>
            internal GcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagBitLength) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                F = new KeyScheduleState();
                y = null;
                h = null;
                // Default tag length of 96 bits, replaced by tagBitLength.
                P = 96;
                fvw = true;
                fvx = true;
                A = true;
                F.tableWords = new uint[64];
                y = iv;
                h = associatedData;
                P = tagBitLength;
                F.position = AesEngine.ExpandKey(key, F.tableWords, new uint[64]);
            }
            public override void ResetNonce(byte[] iv, byte[] associatedData, int tagBitLength) {
                y = iv;
                h = associatedData;
                P = tagBitLength;
            }
            protected override void TransformCurrentBlock() {
                fwa = ProcessGcmBlock(fwa);
            }
            protected byte[] ProcessGcmBlock(byte[] block) {
                // The GCM state is set up and fed the IV and associated data only once; after that
                // blockLength reads 2 and later calls continue the same message.
                if (F.blockLength != 2) {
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
                F.output = tag;
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                byte[] result = FinishEncryption(input, inputOffset, count);
                return result;
            }
            public byte[] GetBlock() {
                byte[] tag = F.output;
                return tag;
            }
            /// <summary>
            /// Does nothing: the encryptor creates its own tag.
            /// </summary>
            public void SetBlock(byte[] tag) {
            }
        }
        internal sealed partial class GcmDecryptor : PaddedCipherTransform, IBlockCipher, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            internal GcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, int tagBitLength) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                b.q = new KeyScheduleState();
                b.A = null;
                H = null;
                B = null;
                // Default expected tag length of 96 bits until tagBitLength replaces it.
                L = 96;
                fvw = true;
                fvx = true;
                A = true;
                b.q.tableWords = new uint[64];
                b.A = iv;
                H = associatedData;
                B = tag;
                L = tagBitLength;
                b.q.position = AesEngine.ExpandKey(key, b.q.tableWords, new uint[64]);
            }
            public override void SetAuthParameters(byte[] iv, byte[] associatedData, byte[] tag, int tagBitLength) {
                b.A = iv;
                H = associatedData;
                B = tag;
                L = tagBitLength;
            }
            protected override void TransformCurrentBlockPadded() {
                fwa = ProcessGcmBlockDecrypt(fwa);
            }
            protected byte[] ProcessGcmBlockDecrypt(byte[] block) {
                if (b.q.blockLength != 2) {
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
                // Stops at the first byte that differs, so the time taken depends on where the
                // tags first differ.
                while (i < B.Length) {
                    if (computedTag[i] != B[i]) {
                        throw new OpmlException(2001, message);
                    }
                    i++;
                }
                return result;
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                byte[] result = FinishDecryption(input, inputOffset, count);
                return result;
            }
            public byte[] GetBlock() {
                return B;
            }
            public void SetBlock(byte[] tag) {
                B = tag;
            }
        }
    }

    internal sealed partial class BlowfishTransform : BlockTransformBase {
        internal BlowfishTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            S = new uint[18];
            O = new uint[256];
            G = new uint[256];
            j = new uint[256];
            i = new uint[256];
            BlowfishAlgorithm.N(key, S, O, G, j, i);
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlock() {
            BlowfishAlgorithm.E(fwa, S, O, G, j, i);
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
            BlowfishAlgorithm.N(key, V.F, V.h, V.m, p, l);
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlockPadded() {
            if (fwc == System.Security.Cryptography.CipherMode.CFB || fwc == System.Security.Cryptography.CipherMode.OFB) {
                BlowfishAlgorithm.E(fwa, V.F, V.h, V.m, p, l);
            } else {
                BlowfishAlgorithm.t(fwa, V.F, V.h, V.m, p, l);
            }
        }
    }

    internal sealed partial class Block8Transform : BlockTransformBase {
        internal Block8Transform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            w = new uint[16];
            S = new byte[16];
            a = 16;
            a = Block8Core.g(key, w, S);
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlock() {
            Block8Core.e(fwa, w, S, a);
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
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlockPadded() {
            if (fwc == System.Security.Cryptography.CipherMode.CFB || fwc == System.Security.Cryptography.CipherMode.OFB) {
                Block8Core.e(fwa, K, h, q.Value);
            } else {
                Block8Core.h(fwa, K, h, q.Value);
            }
        }
    }

    internal sealed partial class AeadWrappers : AeadCipher {
        internal sealed partial class CcmEncryptor : BlockTransformBase, IBlockCipher, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            /// <summary>
            /// The tag length and counter are passed to the cipher object, and errors during setup
            /// are swallowed, so a bad key or nonce shows up only on later calls.
            /// </summary>
            internal CcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagLength, long counter) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                H = new ChaCha20Poly1305Cipher();
                fvw = true;
                fvx = true;
                A = true;
                try {
                    H.Initialize(key, iv, associatedData, null, tagLength, counter, true);
                } catch (System.Exception) {
                }
            }
            public override void ResetNonce(byte[] iv, byte[] associatedData, int tagLength) {
                H.Setup(iv, associatedData, null, tagLength);
            }
            protected override void TransformCurrentBlock() {
                fwa = H.Encrypt(fwa);
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                byte[] result = H.ProcessBlock(input, inputOffset, count);
                return result;
            }
            public byte[] GetBlock() {
                byte[] tag = H.GetTag();
                return tag;
            }
            public void SetBlock(byte[] tag) {
                // Setting a tag is only valid when decrypting.
                throw new OpmlException("Encrypt can not set tag.");
            }
        }
        internal sealed partial class CcmDecryptor : PaddedCipherTransform, IBlockCipher, System.Security.Cryptography.ICryptoTransform, System.IDisposable {
            internal CcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, long counter) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None) {
                b = new ChaCha20Poly1305Cipher();
                fvw = true;
                fvx = true;
                A = true;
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
            protected override void TransformCurrentBlockPadded() {
                fwa = b.Decrypt(fwa);
            }
            public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count) {
                byte[] result = b.ProcessBlock(input, inputOffset, count);
                return result;
            }
            public byte[] GetBlock() {
                byte[] tag = b.GetTag();
                return tag;
            }
            public void SetBlock(byte[] tag) {
                b.SetTag(tag);
            }
        }
    }

    internal sealed partial class Block64Transform : BlockTransformBase {
        /// <summary>
        /// Uses a 64-byte block to match the stream cipher's keystream block. A is set, so the
        /// final call processes the input in one piece.
        /// </summary>
        internal Block64Transform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding) {
            E = new ChaCha20Core();
            E.SetKeyNonce(key, iv, counter);
            A = true;
            fvw = true;
            fvx = true;
        }
        protected override void TransformCurrentBlock() {
            E.Update(fwa);
        }
    }

    internal sealed partial class Block64PaddedTransform : PaddedCipherTransform {
        internal Block64PaddedTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding) {
            q = new ChaCha20Core();
            q.SetKeyNonce(key, iv, counter);
            A = true;
            fvw = true;
            fvx = true;
        }
        /// <summary>
        /// The same call serves both directions, because a stream cipher's XOR is its own inverse.
        /// </summary>
        protected override void TransformCurrentBlockPadded() {
            q.Process(fwa);
        }
    }
}
