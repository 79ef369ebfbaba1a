using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Base for block transforms. This class checks bounds, dispatches on cipher mode and buffers
	/// input for ciphertext stealing. Subclasses do the work for each mode.
	/// </summary>
	internal abstract class CipherTransformBase : ICryptoTransform, IDisposable
	{
        protected bool canReuseTransform = false;
        protected bool canTransformMultipleBlocks = false;
        protected int blockSize = 0;
		protected int feedbackSize = 0;
        protected byte[] blockBuffer = null;
        protected byte[] iv = null;
        protected CipherMode cipherMode = CipherMode.ECB;
        protected PaddingMode paddingMode = PaddingMode.None;

		// Encryption variables
        protected bool encrypting = false;
        protected byte[] carryBuffer = null;
		protected int carryLength = 0;
        protected bool useFullFeedback = true;

        private bool disposed = false;

		/// <summary>
		/// The first array is copied into iv, not kept as a key. ib is the block size in bytes,
		/// which sizes blockBuffer and carryBuffer.
		/// </summary>
		protected CipherTransformBase(byte[] rgbKey, int ib, int ob, CipherMode cm, PaddingMode pm)
		{
			blockSize = ib;
			feedbackSize = ob;
            cipherMode = cm;
            paddingMode = pm;
            iv = rgbKey != null ? (byte[])rgbKey.Clone() : null;

			// Some common initializations
			blockBuffer = new byte[this.blockSize];

			// Two blocks of room. TransformWithCarry holds back at most two blocks, so the last
			// full block and any partial tail reach the final step together.
			carryBuffer = new byte[this.blockSize * 2];
			carryLength = 0;
			useFullFeedback = true;
		}

		// Miscellaneous overrides or methods defined by the interface
        /// <summary>
        /// Gets a value indicating whether the current transform can be reused.
        /// </summary>
        /// <returns>
        /// <langword>true</langword> if the current transform can be reused; otherwise, <langword>false</langword>.
        /// </returns>
        public virtual bool IsReusable()
        {
            return this.canReuseTransform;
        }

        /// <summary>
        /// Gets a value indicating whether multiple blocks can be transformed.
        /// </summary>
        /// <returns>
        /// <langword>true</langword> if multiple blocks can be transformed; otherwise <langword>false</langword>.
        /// </returns>
        public virtual bool IsMultipleBlock()
        {
            return this.canTransformMultipleBlocks;
        }

        /// <summary>
        /// Gets the size of the input data blocks, in bytes.
        /// </summary>
        /// <returns>The size of the input data blocks in bytes.</returns>
        public virtual int GetBlockSizeValue()
        {
            return this.blockSize;
        }

        /// <summary>
        /// Gets the size of the output data blocks, in bytes.
        /// </summary>
        /// <returns>The size of the output data blocks in bytes.</returns>
        public virtual int GetOutputBlockSize()
        {
            // The feedback size is reported as the output block size.
            return this.feedbackSize;
        }

        public virtual bool CanReuseTransform
        {
            get
            {
                return IsReusable();
            }
        }

        public virtual bool CanTransformMultipleBlocks
        {
            get
            {
                return IsMultipleBlock();
            }
        }

        public virtual int InputBlockSize
        {
            get
            {
                return GetBlockSizeValue();
            }
        }

        public virtual int OutputBlockSize
        {
            get
            {
                return GetOutputBlockSize();
            }
        }

        protected virtual void ReleaseResources(bool disposing)
        {
			// The flag makes repeated Dispose calls and the finalizer do nothing after the first
			// run.
			if (this.disposed)
				return;
			
			this.disposed = true;
        }

        ~CipherTransformBase()
        {
            ReleaseResources(false);
        }

        public void Dispose()
        {
            ReleaseResources(true);
        }

        // ICryptoTransform methods

        /// <summary>
        /// Transforms the specified region of the specified byte array.
        /// </summary>
        /// <param name="inputBuffer">The input for which to compute the transform.</param>
        /// <param name="inputOffset">The offset into the input byte array from which to begin using data.</param>
        /// <param name="inputCount">The number of bytes in the input byte array to use as data.</param>
        /// <param name="outputBuffer">The output to which to write the transform.</param>
        /// <param name="outputOffset">The offset into the output byte array from which to begin writing data.</param>
        /// <returns>The number of bytes written.</returns>
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (inputOffset + inputCount > inputBuffer.Length)
                throw new Exception("Input offset and length combination goes beyond bounds of array.");

            // The output needs room for all inputCount bytes, even when decryption later rounds
            // inputCount down.
            if (outputOffset + inputCount > outputBuffer.Length)
                throw new Exception("Output offset and length combination goes beyond bounds of array.");

            int v;

            // When encrypting, the input goes straight to TransformDirect and all inputCount bytes
            // are reported, whatever the mode.
            if (this.encrypting)
            {
                this.TransformDirect(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                v = inputCount;
            }
            else
            {
                // Block modes decrypt only whole blocks. With 16-byte blocks, 40 input bytes
                // become 32, and 32 is returned. CFB and OFB keep every byte.
                if (this.cipherMode != CipherMode.CFB && this.cipherMode != CipherMode.OFB)
                    inputCount = (inputCount / this.blockSize) * this.blockSize;

                v = this.TransformByMode(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }

            return v;
        }

        public int TransformByMode(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// ECB, CBC, OFB and CFB report all inputCount bytes. CTS reports only the bytes
			// released from the carry buffer.
			int v = inputCount;

			if (this.cipherMode == CipherMode.ECB)
				this.TransformEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			else if (this.cipherMode == CipherMode.CBC)
				this.TransformCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			else if (this.cipherMode == CipherMode.OFB)
                if (this.useFullFeedback)
                    this.TransformOfbFeedback(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                else
                    this.TransformOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			else if (this.cipherMode == CipherMode.CFB)
                if (this.useFullFeedback)
                    this.TransformCfbFeedback(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                else
                    this.TransformCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            else if (this.cipherMode == CipherMode.CTS)
                v = TransformWithCarry(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            return v;
        }

		/// <summary>
		/// Ciphertext stealing: keeps input in a carry buffer and transforms
		/// whole blocks in CBC while more than two blocks are pending.
		/// </summary>
        protected int TransformWithCarry(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
			// Example with 16-byte blocks, a carry of 10 bytes and 40 input bytes: 50 pending
			// bytes release 32, and the carry becomes 18.
			int numWholeBlocks = 0;

			// The test is strict, so exactly two pending blocks stay held. Once blocks are
			// released, the carry ends between one and two blocks long, never a single block or
			// less.
			while (this.carryLength + inputCount - numWholeBlocks > 2 * this.blockSize)
			{
				numWholeBlocks += this.blockSize;
			}

            if (numWholeBlocks > 0)
            {
				// Carry and new input are joined so that blocks go to CBC in stream order.
				byte[] tmp = new byte[this.carryLength + inputCount];
                Buffer.BlockCopy(this.carryBuffer, 0, tmp, 0, this.carryLength);
                Buffer.BlockCopy(inputBuffer, inputOffset, tmp, this.carryLength, inputCount);
                // Writes numWholeBlocks bytes at outputOffset.
                this.TransformCbc(tmp, 0, numWholeBlocks, outputBuffer, outputOffset);
                this.carryLength = tmp.Length - numWholeBlocks;
                // The tail of tmp becomes the new carry, at most two blocks, so it fits
                // carryBuffer.
                Buffer.BlockCopy(tmp, numWholeBlocks, this.carryBuffer, 0, this.carryLength);
            }
            else
            {
                // No block was released, so the total is at most two blocks and fits carryBuffer.
                Buffer.BlockCopy(inputBuffer, inputOffset, this.carryBuffer, this.carryLength, inputCount);
                this.carryLength += inputCount;
            }

			// Returns the bytes written, not the bytes consumed. A call that only buffers input
			// returns 0.
			return numWholeBlocks;
        }

        protected abstract void TransformEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformOfbFeedback(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCfbFeedback(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformDirect(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
        protected abstract byte[] FinishBlock(byte[] input, int inputOffset, int inputCount);
	}
}
