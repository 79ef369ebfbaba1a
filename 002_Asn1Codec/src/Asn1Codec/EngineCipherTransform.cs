using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// An ICryptoTransform that runs a block engine in CBC, ECB, CFB, OFB or CTS mode with the
    /// framework's padding modes. TransformBlock may hold back bytes (the last block while
    /// decrypting with padding); TransformFinalBlock flushes them.
    /// </summary>
    internal class EngineCipherTransform : ICryptoTransform
    {
        private readonly BufferedBlockCipher cipher;
        private readonly int blockBytes;
        private readonly bool encrypting;
        private readonly PaddingMode padding;

        internal EngineCipherTransform(Org.BouncyCastle.Crypto.IBlockCipher engine, bool encrypting, byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackBits)
        {
            if (key == null)
            {
                throw new CryptographicException("Invalid key.");
            }
            this.encrypting = encrypting;
            this.padding = padding;
            int engineBytes = engine.GetBlockSize();
            IBlockCipherMode chained;
            switch (mode)
            {
                case CipherMode.ECB:
                    chained = new EcbBlockCipher(engine);
                    break;
                case CipherMode.CBC:
                case CipherMode.CTS:
                    chained = new CbcBlockCipher(engine);
                    break;
                case CipherMode.CFB:
                    chained = new CfbBlockCipher(engine, feedbackBits);
                    break;
                case CipherMode.OFB:
                    chained = new OfbBlockCipher(engine, feedbackBits);
                    break;
                default:
                    throw new CryptographicException("Unsupported cipher mode.");
            }
            if (mode == CipherMode.CTS)
            {
                cipher = new CtsBlockCipher(chained);
            }
            else if (padding == PaddingMode.PKCS7)
            {
                cipher = new PaddedBufferedBlockCipher(chained, new Pkcs7Padding());
            }
            else if (padding == PaddingMode.ANSIX923)
            {
                cipher = new PaddedBufferedBlockCipher(chained, new X923Padding());
            }
            else if (padding == PaddingMode.ISO10126)
            {
                cipher = new PaddedBufferedBlockCipher(chained, new ISO10126d2Padding());
            }
            else
            {
                // None and Zeros: the data goes through as it is; Zeros fills the last block on
                // encryption only, as the framework does.
                cipher = new BufferedBlockCipher(chained);
            }
            ICipherParameters parameters = new KeyParameter(key);
            if (mode != CipherMode.ECB)
            {
                if (iv == null || iv.Length < engineBytes)
                {
                    throw new CryptographicException("Invalid IV.");
                }
                byte[] blockIV = new byte[engineBytes];
                Buffer.BlockCopy(iv, 0, blockIV, 0, engineBytes);
                parameters = new ParametersWithIV(parameters, blockIV);
            }
            cipher.Init(encrypting, parameters);
            // In CFB and OFB the unit is the feedback size, not the engine's block.
            blockBytes = cipher.GetBlockSize();
        }

        public int InputBlockSize { get { return blockBytes; } }

        public int OutputBlockSize { get { return blockBytes; } }

        public bool CanTransformMultipleBlocks { get { return true; } }

        public bool CanReuseTransform { get { return false; } }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            if (encrypting && padding == PaddingMode.Zeros && inputCount % blockBytes != 0)
            {
                byte[] filled = new byte[inputCount + blockBytes - inputCount % blockBytes];
                Buffer.BlockCopy(inputBuffer, inputOffset, filled, 0, inputCount);
                inputBuffer = filled;
                inputOffset = 0;
                inputCount = filled.Length;
            }
            try
            {
                return cipher.DoFinal(inputBuffer, inputOffset, inputCount);
            }
            catch (InvalidCipherTextException ex)
            {
                throw new CryptographicException(ex.Message);
            }
            catch (DataLengthException ex)
            {
                throw new CryptographicException(ex.Message);
            }
        }

        public void Dispose()
        {
            cipher.Reset();
        }
    }
}
