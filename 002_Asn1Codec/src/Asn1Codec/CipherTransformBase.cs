using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// The state and the per-mode block routines of CipherTransformBase (its constructor and
    /// block dispatch stand in Asn1Codec.ListenersAndBaseTypes.cs). The encryptor and decryptor bases fill in the
    /// routines; the short names are the ones those subclasses use for the same state.
    /// </summary>
    internal abstract partial class CipherTransformBase
    {
        /// <summary>Set once the transform is disposed.</summary>
        internal execmodel.Debug.AssertState W;
        protected internal bool ato;
        protected internal bool atp;
        /// <summary>Block length in bytes.</summary>
        protected internal int blockSize;
        protected internal int feedbackSize;
        /// <summary>The one-block working buffer the block cipher runs on.</summary>
        protected internal byte[] iv;
        /// <summary>The chaining value: the IV at first, then the last block of the chain.</summary>
        protected internal byte[] att;
        /// <summary>A copy of the IV as given, which ResetChain puts back into att.</summary>
        private byte[] startIv;
        protected internal CipherMode mode;
        protected internal PaddingMode padding;
        /// <summary>When set, the whole input is transformed as one unit (X).</summary>
        protected internal bool atw;
        /// <summary>Bytes held back for ciphertext stealing.</summary>
        protected internal byte[] lastBlockBuffer;
        protected internal int bufferedCount;
        protected internal bool isEncrypting;

        protected internal byte[] ats { get { return this.iv; } set { this.iv = value; } }
        protected internal int atq { get { return this.blockSize; } set { this.blockSize = value; } }
        protected internal CipherMode atu { get { return this.mode; } set { this.mode = value; } }
        protected internal PaddingMode atv { get { return this.padding; } set { this.padding = value; } }
        protected internal byte[] atx { get { return this.lastBlockBuffer; } set { this.lastBlockBuffer = value; } }
        protected internal int aty { get { return this.bufferedCount; } set { this.bufferedCount = value; } }

        /// <summary>ECB.</summary>
        protected abstract void G(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>CBC.</summary>
        protected abstract void n(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>OFB, encrypting.</summary>
        protected abstract void A(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>OFB, decrypting.</summary>
        protected abstract void j(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>CFB, encrypting.</summary>
        protected abstract void u(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>CFB, decrypting.</summary>
        protected abstract void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>The whole input as one unit.</summary>
        protected abstract void X(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        /// <summary>The final ciphertext-stealing step.</summary>
        protected abstract byte[] u(byte[] inputBuffer, int inputOffset, int inputCount);

        /// <summary>Encrypts the block in ats in place; only encryptors have it.</summary>
        protected virtual void I()
        {
            throw new NotSupportedException("This transform does not encrypt.");
        }

        /// <summary>Decrypts the block in ats in place; only decryptors have it.</summary>
        protected virtual void C()
        {
            throw new NotSupportedException("This transform does not decrypt.");
        }

        /// <summary>
        /// After a final block the transform starts again from its IV, ready for the next message.
        /// </summary>
        protected void ResetChain()
        {
            this.att = (this.startIv != null) ? (byte[])this.startIv.Clone() : null;
            this.aty = 0;
        }

        protected int o(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return this.TransformBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        protected int S(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return this.TransformCts(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }
    }
}
