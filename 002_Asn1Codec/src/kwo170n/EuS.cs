/*
 * Turns a single-block encryption routine into an ICryptoTransform that handles ECB, CBC, OFB and
 * CFB (with full-block or 8-bit feedback) and CTS, plus padding for ECB and CBC.
 * BlockCipherTransform checks bounds in TransformBlock, cuts non-stream input to whole blocks and
 * dispatches on cipherMode through TransformBlocks to the abstract per-mode methods.
 * BlockModeTransform implements those methods around the shared block array: each mode fills it,
 * calls EncryptBlock and reads the result back. Chaining state carries over between calls in
 * initVector, streamPosition and ctsBuffer. TransformFinalBlock pads or finishes the stealing and
 * then calls ResetChaining, so the next message starts again from the original IV. BlockEncryptor
 * supplies EncryptBlock with a 16-byte block, the roundKeys array and the rounds value returned by
 * EuT.D.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace kwo170n
{
    /// <summary>
    /// Base crypto transform that adds cipher mode and padding handling on top of a raw block cipher,
    /// so that it can be used through the .NET cryptographic API.
    /// </summary>
    internal abstract class BlockCipherTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable
    {
        /// <summary>
        /// Abstract here; BlockModeTransform implements it with padding, CTS finishing and a reset
        /// of the chaining state.
        /// </summary>
        public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
        /// <summary>
        /// Each per-mode method reads inputCount bytes from inputBuffer at inputOffset and writes
        /// the same count to outputBuffer at outputOffset; TransformBlocks picks one of them from
        /// cipherMode and fullBlockFeedback on every call.
        /// </summary>
        protected abstract void TransformEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformOfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformCfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract void TransformDirect(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
        protected abstract byte[] TransformFinalCts(byte[] inputBuffer, int inputOffset, int inputCount);

        protected bool canTransformMultipleBlocks = false;
        protected bool canReuseTransform = false;
        protected int inputBlockSize = 0;
        protected int outputBlockSize = 0;
        /// <summary>
        /// Working block shared by every mode: data is loaded or XORed into it before EncryptBlock,
        /// and each mode reads its result back from it afterwards.
        /// </summary>
        protected byte[] block = null; // input block
        /// <summary>
        /// Chaining value carried between calls: CBC leaves the last ciphertext block here, OFB the
        /// last keystream block and CFB the last feedback register, so a message split over several
        /// TransformBlock calls continues where it stopped.
        /// </summary>
        protected byte[] initVector = null; // init vector
        protected System.Security.Cryptography.CipherMode cipherMode = System.Security.Cryptography.CipherMode.ECB;
        protected System.Security.Cryptography.PaddingMode paddingMode = System.Security.Cryptography.PaddingMode.None;
        /// <summary>
        /// When true, TransformBlock and TransformFinalBlock skip modes and padding and hand the
        /// whole input to TransformDirect.
        /// </summary>
        protected bool directTransform = false;
        /// <summary>
        /// Holds the CTS tail that is not yet encrypted; BufferCtsBlocks keeps ctsBufferLength at
        /// most two blocks, which is why the buffer is allocated with exactly 2 * inputBlockSize
        /// bytes.
        /// </summary>
        protected byte[] ctsBuffer = null;
        protected int ctsBufferLength = 0;
        /// <summary>
        /// True selects TransformOfb or TransformCfb, false selects the 8-bit feedback variants; it
        /// has no effect in ECB, CBC or CTS.
        /// </summary>
        protected bool fullBlockFeedback = true;
        private bool disposed = false; // disposed

        protected BlockCipherTransform(byte[] iv, int iBS, int oBS, System.Security.Cryptography.CipherMode cm, System.Security.Cryptography.PaddingMode pm)
        {
            inputBlockSize = iBS;
            outputBlockSize = oBS;
            cipherMode = cm;
            paddingMode = pm;
            initVector = iv != null ? (byte[])ndF.T<System.Array>(iv, 'Ͼ', 'τ') : null; // clone because init vector updated
            block = new byte[inputBlockSize];

            // CTS cipher text stealing requires two blocks to store cipher text
            this.ctsBuffer = new byte[inputBlockSize * 2];
            ctsBufferLength = 0;

            // default for fullBlockFeedback
            fullBlockFeedback = true;
        }

        /// <summary>
        /// The ICryptoTransform properties below call these virtual getters, so a subclass that
        /// overrides one changes what the property reports.
        /// </summary>
        public virtual bool GetCanTransformMultipleBlocks()
        {
            bool actual = canTransformMultipleBlocks;
            return actual;
        }

        public virtual bool GetCanReuseTransform()
        {
            bool actual = canReuseTransform;
            return actual;
        }

        public virtual int GetInputBlockSize()
        {
            int actual = inputBlockSize;
            return actual;
        }

        public virtual int GetOutputBlockSize()
        {
            int actual = outputBlockSize;
            return actual;
        }

        /// <summary>
        /// Takes effect on the next TransformBlocks call, because the choice between full-block and
        /// 8-bit feedback is made there on every call.
        /// </summary>
        public void SetFullBlockFeedback(bool value)
        {
            fullBlockFeedback = value;
        }
        public virtual bool CanTransformMultipleBlocks
        {
            get
            {
                bool actual = GetCanTransformMultipleBlocks();
                return actual;
            }
        }
        public virtual bool CanReuseTransform
        {
            get
            {
                bool actual = GetCanReuseTransform();
                return actual;
            }
        }
        public virtual int InputBlockSize
        {
            get
            {
                int actual = this.GetInputBlockSize();
                return actual;
            }
        }
        public virtual int OutputBlockSize
        {
            get
            {
                int actual = GetOutputBlockSize();
                return actual;
            }
        }
        /// <summary>
        /// Records only that disposal happened: the first call sets disposed, and later calls,
        /// including the one from the finalizer, do nothing further.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            bool flag = !disposed;
            if (!flag)
            {
            }
            else
            {
                disposed = true;
            }
        }
        ~BlockCipherTransform()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Both bounds checks use the caller's inputCount before any trimming, so outputBuffer must
        /// have room for the full count even when fewer bytes are processed.
        /// </summary>
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int actual;
            bool flag = inputOffset + inputCount <= inputBuffer.Length;
            if (!flag)
            {
                throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
            }
            flag = outputOffset + inputCount <= outputBuffer.Length;
            if (!flag)
            {
                throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
            }
            flag = !directTransform;
            if (!flag)
            {
                this.TransformDirect(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                actual = inputCount;
            }
            else
            {
                // OFB and CFB keep their partial-block position in streamPosition and accept any
                // byte count. ECB, CBC and CTS are cut to whole blocks: with a 16-byte block, 40
                // bytes become 32, and the last 8 bytes are neither processed nor counted in the
                // return value, so the caller must pass them again.
                flag = cipherMode == System.Security.Cryptography.CipherMode.CFB || cipherMode == System.Security.Cryptography.CipherMode.OFB;
                if (!flag)
                {
                    inputCount = inputCount / inputBlockSize * inputBlockSize; // only blocks, and only integral multiples of input block size
                }
                // The return value is the number of bytes written to outputBuffer; for CTS it can
                // be smaller than inputCount because BufferCtsBlocks holds bytes back.
                actual = this.TransformBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }
            return actual;
        }

        /// <summary>
        /// Dispatches on cipherMode and returns inputCount for every mode except CTS, whose count
        /// comes from BufferCtsBlocks; TransformFinalBlock also calls it after padding.
        /// </summary>
        public int TransformBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int actual;
            bool flag = !(cipherMode == System.Security.Cryptography.CipherMode.ECB);
            if (!flag)
            {
                this.TransformEcb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            }
            else
            {
                flag = !(cipherMode == System.Security.Cryptography.CipherMode.CBC);
                if (!flag)
                {
                    this.TransformCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                }
                else
                {
                    flag = !(cipherMode == System.Security.Cryptography.CipherMode.OFB);
                    if (!flag)
                    {
                        flag = !fullBlockFeedback;
                        if (!flag)
                        {
                            this.TransformOfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                        }
                        else
                        {
                            this.TransformOfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                        }
                    }
                    else
                    {
                        flag = !(cipherMode == System.Security.Cryptography.CipherMode.CFB);
                        if (!flag)
                        {
                            flag = !fullBlockFeedback;
                            if (!flag)
                            {
                                this.TransformCfb(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                            }
                            else
                            {
                                this.TransformCfb8(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                            }
                        }
                        else
                        {
                            flag = !(cipherMode == System.Security.Cryptography.CipherMode.CTS);
                            if (!flag)
                            {
                                actual = this.BufferCtsBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                                return actual;
                            }
                        }
                    }
                }
            }
            actual = inputCount;
            return actual;
        }

        /// <summary>
        /// Holds back the end of the stream so TransformFinalCts can still steal from it. The loop
        /// adds whole blocks to num while the buffered bytes plus the new bytes minus num exceed
        /// two blocks, so once the total passes two blocks, more than one and at most two blocks
        /// stay buffered. With 16-byte blocks, nothing buffered and 40 new bytes: 40 &gt; 32 gives
        /// num = 16, then 24 &gt; 32 fails, so 16 bytes are encrypted and 24 stay. Returns num, the
        /// byte count written to outputBuffer.
        /// </summary>
        protected int BufferCtsBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // compute number of bytes to encrypt now
            int num = 0;
            System.Array combined;
            while (ctsBufferLength + inputCount - num > 2 * inputBlockSize) // while there is more than 2 block lengths to encrypt now
            {
                num += inputBlockSize; // process one more block
            }
            bool flag = num > 0;
            if (flag)
            {
                combined = new byte[ctsBufferLength + inputCount];
                nFj.x<System.Array, System.Array>(this.ctsBuffer, 0, combined as byte[], 0, ctsBufferLength, 123, 43);
                nFj.x<System.Array, System.Array>(inputBuffer, inputOffset, combined as byte[], ctsBufferLength, inputCount, 814, 894);
                // TransformCbc starts from initVector and updates it, so the chain continues
                // across calls even though the held-back bytes are encrypted later.
                this.TransformCbc((byte[])combined, 0, num, outputBuffer, outputOffset);
                ctsBufferLength = ((byte[])combined).Length - num;
                nFj.x<System.Array, System.Array>(combined as byte[], num, this.ctsBuffer, 0, ctsBufferLength, 919, 967);
            }
            else // no full blocks to process now
            {
                // save any remaining bytes for next time
                nFj.x<System.Array, System.Array>(inputBuffer, inputOffset, this.ctsBuffer, ctsBufferLength, inputCount, 138, 218);
                // This branch runs only when the total is at most two blocks, so the bytes always
                // fit in ctsBuffer.
                ctsBufferLength += inputCount;
            }
            return num;
        }
    }

    /// <summary>
    /// Implements the cipher mode and padding handling for a block cipher whose single block
    /// encryption is supplied by the derived class.
    /// </summary>
    internal abstract class BlockModeTransform : BlockCipherTransform
    {
        internal sealed class Entry
        {
            // Fields
            internal bool isSet;
            internal int index;
            internal string name;
            internal Eii item;

            // Methods
            internal Entry()
            {
            }
        }
        internal  int rounds;
        internal  RkO keyContext;
        internal byte[] keyData;
        internal int keyDataLength;
        internal uint[] sBox0;
        internal uint[] sBox1;
        internal RnY cipherContext;
        internal ushort[] shortKeys;
        internal uint[] sBox2;
        internal uint[] sBox3;
        internal int wordCount;
        internal uint[] subKeys;
        internal uint[] workKeys;
        internal uint[] tempWords;
        internal uint[] extraWords;
        internal int blockWords;
        internal int keyWords;
        internal uint[] whitening;
        private int streamPosition; // bytes of the current OFB/CFB keystream block already used
        private byte[] originalVector; // IV to restore when the transform is reused
        /// <summary>
        /// Derived classes implement this on the block field; every mode here, the stream modes
        /// included, calls only this forward direction.
        /// </summary>
        protected abstract void EncryptBlock();

        /// <summary>
        /// originalVector is kept apart from initVector, which the modes overwrite, so
        /// ResetChaining has the starting IV to copy back.
        /// </summary>
        protected BlockModeTransform(byte[] iv, int iBS, int oBS, System.Security.Cryptography.CipherMode cm, System.Security.Cryptography.PaddingMode pm) : base(iv, iBS, oBS, cm, pm)
        {
            originalVector = iv != null ? (byte[])iv.Clone() : null;
        }

        /// <summary>
        /// Called at the end of TransformFinalBlock on every path except the direct one. It
        /// restores initVector and drops any buffered CTS bytes and the OFB/CFB position, so a
        /// reused transform starts the next message fresh. With a null IV nothing is copied and
        /// initVector stays null.
        /// </summary>
        private void ResetChaining()
        {
            if (originalVector != null)
            {
                System.Array.Copy(originalVector, initVector, originalVector.Length);
            }
            ctsBufferLength = 0;
            streamPosition = 0;
        }

        /// <summary>
        /// Expects inputCount to be a whole number of blocks, which TransformBlock's trimming and
        /// TransformFinalBlock's padding or length check provide; each block is processed on its
        /// own, with no chaining state.
        /// </summary>
        protected override void TransformEcb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // ECB encryption
            while (inputCount > 0)
            {
                nFj.x<System.Array, System.Array>(inputBuffer, inputOffset, block, 0, inputBlockSize, 734, 654);
                inputOffset += inputBlockSize;
                this.EncryptBlock();
                nFj.x<System.Array, System.Array>(block, 0, outputBuffer, outputOffset, inputBlockSize, 1000, 952);
                outputOffset += inputBlockSize;
                inputCount -= inputBlockSize;
            }
        }

        /// <summary>
        /// Starts from initVector on each call. XORing the plaintext into block, which still holds
        /// the previous ciphertext, chains the blocks, and the final copy back to initVector lets
        /// the next call continue the chain. It requires whole blocks as well.
        /// </summary>
        protected override void TransformCbc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // CBC encryption
            nFj.x<System.Array, System.Array>(initVector, 0, block, 0, inputBlockSize, 397, 477);
            while (inputCount > 0)
            {
                for (int i = 0; i < inputBlockSize; i++)
                {
                    block[i] ^= inputBuffer[inputOffset++];
                }
                this.EncryptBlock();
                nFj.x<System.Array, System.Array>(block, 0, outputBuffer, outputOffset, inputBlockSize, 32, 112);
                outputOffset += inputBlockSize;
                inputCount -= inputBlockSize;
            }

            // update ivec
            System.Array.Copy((System.Array)block, 0, (System.Array)initVector, 0, inputBlockSize);
        }

        /// <summary>
        /// block is reloaded from initVector on each call, and initVector ends each call holding
        /// the current keystream block. A call that starts with streamPosition mid-block therefore
        /// uses the remaining bytes of that block without calling EncryptBlock; a new keystream
        /// block is produced only when streamPosition is 0.
        /// </summary>
        protected override void TransformOfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // OFB encryption optimised to generate keystream before inputCount known
            nFj.x<System.Array, System.Array>(initVector, 0, block, 0, inputBlockSize, 219, 139);
            while (inputCount > 0)
            {
                if (streamPosition == 0)
                {
                    this.EncryptBlock();
                }
                int num = MathMinProxy.j(inputCount, inputBlockSize - streamPosition, 607, 557);
                for (int i = streamPosition; i < streamPosition + num; i++)
                {
                    // Output is keystream XOR input while block is left unchanged, so block stays
                    // a pure keystream register that feeds the next EncryptBlock.
                    outputBuffer[outputOffset++] = (byte)(block[i] ^ inputBuffer[inputOffset++]);
                    inputCount--;
                }
                // With 16-byte blocks, a position of 10 plus 6 bytes gives (10 + 6) % 16 = 0, so
                // the next pass encrypts a fresh block; 0 plus 4 bytes gives 4, leaving the next
                // call mid-block.
                streamPosition = (streamPosition + num) % inputBlockSize;
            }

            // update ivec
            System.Array.Copy((System.Array)block, 0, (System.Array)initVector, 0, inputBlockSize);
        }

        /// <summary>
        /// Produces one output byte per EncryptBlock call and does not use streamPosition. register
        /// keeps a snapshot of block taken before encryption; the next block is built from register
        /// bytes starting at index 1, with the keystream byte block[0] in the last position.
        /// </summary>
        protected override void TransformOfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // OFB encryption with 8 bit feedback
            nFj.x<System.Array, System.Array>(initVector, 0, block, 0, inputBlockSize, 684, 764);
            object register = new byte[inputBlockSize];
            while (inputCount > 0)
            {
                nFj.x<System.Array, System.Array>(block, 0, (byte[])register, 0, inputBlockSize, 446, 494);
                this.EncryptBlock();
                outputBuffer[outputOffset++] = (byte)(block[0] ^ inputBuffer[inputOffset++]);
                inputCount--;
                // Set before the following call, whose destination starts at block[0], so the
                // encrypted byte in block[0] is read before that position is written.
                block[inputBlockSize - 1] = block[0];
                nFj.x<System.Array, System.Array>((byte[])register, 1, block, 0, inputBlockSize - 1, 30, 78);
            }

            // update ivec
            System.Array.Copy((System.Array)block, 0, (System.Array)initVector, 0, inputBlockSize);
        }

        /// <summary>
        /// Uses the same shift register as TransformOfb8, but the byte fed back into the last
        /// position is the ciphertext byte b rather than the keystream byte, so each output byte
        /// depends on all earlier input.
        /// </summary>
        protected override void TransformCfb8(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // CFB encryption with 8 bit feedback
            nFj.x<System.Array, System.Array>(initVector, 0, block, 0, inputBlockSize, 12, 92);
            System.Array register = new byte[inputBlockSize];
            while (inputCount > 0)
            {
                nFj.x<System.Array, System.Array>(block, 0, (byte[])register, 0, inputBlockSize, 859, 779);
                this.EncryptBlock();
                byte b = (byte)(block[0] ^ inputBuffer[inputOffset++]);
                block[inputBlockSize - 1] = b;
                outputBuffer[outputOffset++] = b;
                inputCount--;
                nFj.x<System.Array, System.Array>((byte[])register, 1, block, 0, inputBlockSize - 1, 733, 653);
            }

            // update ivec
            System.Array.Copy((System.Array)block, 0, (System.Array)initVector, 0, inputBlockSize);
        }

        /// <summary>
        /// Works like TransformOfb, but each keystream byte in block is replaced by the ciphertext
        /// byte it produced, so when streamPosition wraps to 0, EncryptBlock runs over the previous
        /// ciphertext block. Because initVector receives this partly replaced block, a call that
        /// resumes mid-block finds the used positions already holding ciphertext.
        /// </summary>
        protected override void TransformCfb(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // CFB optimised to generate keystream before inputCount known
            nFj.x<System.Array, System.Array>(initVector, 0, block, 0, inputBlockSize, 621, 573);
            while (inputCount > 0)
            {
                if (streamPosition == 0)
                {
                    this.EncryptBlock();
                }
                int num = MathMinProxy.j(inputCount, inputBlockSize - streamPosition, 872, 794);
                for (int i = streamPosition; i < streamPosition + num; i++)
                {
                    byte b = (byte)(block[i] ^ inputBuffer[inputOffset++]);
                    block[i] = b;
                    outputBuffer[outputOffset++] = b;
                    inputCount--;
                }
                streamPosition = (streamPosition + num) % inputBlockSize;
            }

            // update ivec with last set of ciphertext bytes
            System.Array.Copy((System.Array)block, 0, (System.Array)initVector, 0, inputBlockSize);
        }

        /// <summary>
        /// Resizes block to inputCount when the lengths differ, then runs one EncryptBlock over the
        /// whole input, with no chaining, padding or initVector.
        /// </summary>
        protected override void TransformDirect(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (block == null || block.Length != inputCount)
            {
                block = new byte[inputCount];
            }

            nFj.x<System.Array, System.Array>(inputBuffer, inputOffset, block, 0, inputCount, 878, 830);
            this.EncryptBlock();
            System.Array.Copy((System.Array)block, 0, (System.Array)outputBuffer, outputOffset, inputCount);
        }

        /// <summary>
        /// First pushes the new input through BufferCtsBlocks, which writes num whole blocks into
        /// processed and leaves the tail in ctsBuffer. The tail's first block is CBC-encrypted; the
        /// partial last block is then zero-filled and CBC-encrypted, chained on it. The output is
        /// the earlier blocks, then the full last ciphertext block, then the second-to-last
        /// ciphertext block cut to the leftover length. With 16-byte blocks and a 20-byte tail, 16
        /// + 4 bytes follow the num bytes, so the output has the plaintext's length.
        /// </summary>
        protected override byte[] TransformFinalCts(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            object processed = new byte[inputCount + ctsBufferLength];
            int num = BufferCtsBlocks(inputBuffer, inputOffset, inputCount, (byte[])processed, 0);

            // check cts stealing length requirement (length needs to excess one block length)
            bool flag = ctsBufferLength <= inputBlockSize;
            // The tail equals the whole message whenever the message is at most two blocks long,
            // so a message of exactly one block, such as 16 bytes, throws here, while 17 bytes
            // pass.
            if (flag)
            {
                throw new System.Exception("CTS require the plaintext to be longer than one block.");
            }
            System.Array firstBlock = new byte[inputBlockSize];
            this.TransformCbc(this.ctsBuffer, 0, inputBlockSize, (object)firstBlock as byte[], 0);
            // Zeroing from ctsBufferLength to the end pads the partial last block; without it,
            // bytes left from earlier buffering would be encrypted.
            for (int i = ctsBufferLength; i < this.ctsBuffer.Length; i++)
            {
                this.ctsBuffer[i] = 0;
            }
            System.Array lastBlock = new byte[inputBlockSize];
            // initVector now holds firstBlock's ciphertext from the previous TransformCbc, so this
            // call chains the last block onto it.
            this.TransformCbc(this.ctsBuffer, inputBlockSize, inputBlockSize, (object)lastBlock as byte[], 0);
            object output = new byte[num + ctsBufferLength];
            nFj.x<System.Array, System.Array>((byte[])processed, 0, (object)output as byte[], 0, num, 762, 682);
            nFj.x<System.Array, System.Array>((object)lastBlock as byte[], 0, (object)output as byte[], num, ((object)lastBlock as byte[]).Length, 929, 1009);
            // Only ctsBufferLength - inputBlockSize bytes of firstBlock are emitted, which makes
            // the output length num + ctsBufferLength.
            nFj.x<System.Array, System.Array>((byte[])firstBlock, 0, (byte[])output, num + ((object)lastBlock as byte[]).Length, ctsBufferLength - inputBlockSize, 414, 462);
            object actual = output as byte[];
            return (byte[])actual;
        }

        public virtual void Initialize(byte[] rgbKey, byte[] rgbIV, int keyBitSize)
        {
        }

        /// <summary>
        /// Finishes a message. The direct path encrypts the input as is; CTS goes through
        /// TransformFinalCts; OFB and CFB take any length without padding; ECB and CBC need a whole
        /// number of blocks unless a padding mode other than None extends the input. Every path
        /// except the direct one ends with ResetChaining, so the transform can be reused.
        /// </summary>
        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // check arguments
            bool flag = inputOffset + inputCount <= inputBuffer.Length;
            if (!flag)
            {
                throw new System.Exception("Offset and length combination goes beyond bounds of array.");
            }
            flag = !directTransform;
            if (!flag)
            {
                object output = new byte[inputCount];
                this.TransformDirect(inputBuffer, inputOffset, inputCount, output as byte[], 0);
                return (byte[])output;
            }
            flag = !(cipherMode == System.Security.Cryptography.CipherMode.CTS);
            if (!flag)
            {
                object actual = this.TransformFinalCts(inputBuffer, inputOffset, inputCount);
                ResetChaining();
                return (byte[])actual;
            }

            // num is the length of the partial last block: 20 bytes with 16-byte blocks gives 4.
            int num = inputCount % inputBlockSize;
            flag = cipherMode == System.Security.Cryptography.CipherMode.CFB || cipherMode == System.Security.Cryptography.CipherMode.OFB;
            if (!flag)
            {
                flag = num <= 0 || !(paddingMode == System.Security.Cryptography.PaddingMode.None);
                if (!flag)
                {
                    throw new System.Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
                }

                // add required padding
                flag = paddingMode == System.Security.Cryptography.PaddingMode.None;
                if (!flag)
                {
                    // When the input is already aligned, num is 0 and num2 is a full block. Every
                    // padding mode other than None and Zeros then adds a whole extra block, so 32
                    // bytes of input produce 48.
                    int num2 = (paddingMode == System.Security.Cryptography.PaddingMode.Zeros && num == 0) ? 0 : inputBlockSize - num;
                    flag = num2 > 0;
                    if (flag)
                    {
                        object padded = new byte[inputCount + num2];
                        nFj.x<System.Array, System.Array>(inputBuffer, inputOffset, (byte[])padded, 0, inputCount, 276, 324);
                        byte b = 0;
                        switch (paddingMode)
                        {
                            case System.Security.Cryptography.PaddingMode.PKCS7:
                            case System.Security.Cryptography.PaddingMode.ANSIX923:
                            case System.Security.Cryptography.PaddingMode.ISO10126:
                                // The padding length marks the last byte for PKCS7, ANSIX923 and
                                // ISO10126. With 20 input bytes, num2 is 12, so the padded buffer
                                // is 32 bytes, and PKCS7 fills bytes 20 to 31 with 12.
                                b = (byte)num2;
                                break;
                            case System.Security.Cryptography.PaddingMode.Zeros:
                                b = 0;
                                break;
                        }
                        // Only ISO10126 reads from randomBytes, indexed by i % inputBlockSize, and
                        // never for the final padding byte.
                        object randomBytes = EZd.yR(inputBlockSize);
                        for (int i = inputCount; i < inputCount + num2; i++)
                        {
                            byte b2 = b;
                            // The final padding byte always keeps b. ANSIX923 zeroes only the
                            // bytes before it and ISO10126 replaces only those, while PKCS7 and
                            // Zeros leave every padding byte as b.
                            flag = i >= inputCount + num2 - 1;
                            if (!flag)
                            {
                                flag = !(paddingMode == System.Security.Cryptography.PaddingMode.ANSIX923);
                                if (!flag)
                                {
                                    b2 = 0;
                                }
                                flag = !(paddingMode == System.Security.Cryptography.PaddingMode.ISO10126);
                                if (!flag)
                                {
                                    b2 = ((byte[])randomBytes)[i % inputBlockSize];
                                }
                            }
                            ((byte[])padded)[i] = b2;
                        }
                        // From here the padded copy replaces the caller's buffer, so
                        // TransformBlocks sees a whole number of blocks.
                        inputBuffer = (byte[])padded;
                        inputOffset = 0;
                        inputCount += num2;
                    }
                }
            }

            // For OFB and CFB the result has exactly the caller's inputCount bytes, since those
            // modes take partial blocks.
            object result = new byte[inputCount];
            this.TransformBlocks(inputBuffer, inputOffset, inputCount, result as byte[], 0);
            object actual2 = result as byte[];
            ResetChaining();
            return (byte[])actual2;
        }
    }

    /// <summary>
    /// Fixes input and output blocks at 16 bytes and gives EncryptBlock the roundKeys array
    /// together with the rounds value returned by EuT.D.
    /// </summary>
    internal sealed class BlockEncryptor : BlockModeTransform
    {
        private uint[] roundKeys;
        internal BlockEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode cm, System.Security.Cryptography.PaddingMode pm) : base(iv, 16, 16, cm, pm)
        {
            this.roundKeys = new uint[64];
            rounds = 10;
            rounds = EuT.D(key, this.roundKeys, new uint[64]);
            // Callers may pass several blocks to TransformBlock at once; every mode method loops
            // over them.
            canTransformMultipleBlocks = true;
            // canReuseTransform is true; initVector and the buffered state are reset after
            // TransformFinalBlock, so a reused transform starts each message from the original IV.
            canReuseTransform = true;
        }
        protected override void EncryptBlock()
        {
            EuT.B(block, this.roundKeys, rounds);
        }
    }
}
