using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// RC4 over an Rc4Generator keyed with the key: every byte is XORed with the next keystream
    /// byte, so the same transform encrypts and decrypts. The IV, mode and padding of a stream
    /// cipher play no part.
    /// </summary>
    internal partial class EncryptorWide : ICryptoTransform
    {
        private readonly Rc4Generator generator = new Rc4Generator();

        internal EncryptorWide(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
        {
            if (key == null || key.Length == 0)
            {
                throw new CryptographicException("Invalid key.");
            }
            generator.SetKey(key);
        }

        public int InputBlockSize { get { return 1; } }

        public int OutputBlockSize { get { return 1; } }

        public bool CanTransformMultipleBlocks { get { return true; } }

        public bool CanReuseTransform { get { return false; } }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            byte[] data = new byte[inputCount];
            Buffer.BlockCopy(inputBuffer, inputOffset, data, 0, inputCount);
            RandomMasker.Mask(data, generator);
            Buffer.BlockCopy(data, 0, outputBuffer, outputOffset, inputCount);
            return inputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] data = new byte[inputCount];
            Buffer.BlockCopy(inputBuffer, inputOffset, data, 0, inputCount);
            RandomMasker.Mask(data, generator);
            return data;
        }

        public void Dispose()
        {
        }
    }
}
