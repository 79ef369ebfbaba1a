using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// ChaCha20 keystream XOR (ChaCha20Engine's state and rounds) from the given block counter;
    /// the same transform encrypts and decrypts. Mode and padding play no part in a stream
    /// cipher. The keystream position carries over from one call to the next.
    /// </summary>
    internal class ChaChaEncryptor : ICryptoTransform
    {
        private readonly uint[] state = new uint[16];
        private readonly uint[] working = new uint[16];
        private readonly byte[] keyStream = new byte[64];
        private int position;

        internal ChaChaEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long counter)
        {
            if (key == null || key.Length != 32)
            {
                throw new CryptographicException("Invalid key.");
            }
            if (iv == null)
            {
                throw new CryptographicException("Invalid IV.");
            }
            ChaCha20Engine.InitState(state, key, iv, counter);
        }

        public int InputBlockSize { get { return 64; } }

        public int OutputBlockSize { get { return 64; } }

        public bool CanTransformMultipleBlocks { get { return true; } }

        public bool CanReuseTransform { get { return false; } }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            byte[] data = TransformFinalBlock(inputBuffer, inputOffset, inputCount);
            Buffer.BlockCopy(data, 0, outputBuffer, outputOffset, inputCount);
            return inputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] data = new byte[inputCount];
            Buffer.BlockCopy(inputBuffer, inputOffset, data, 0, inputCount);
            ChaCha20Engine.EncryptBytes(data, state, working, keyStream, position);
            position = (position + inputCount) % 64;
            return data;
        }

        public void Dispose()
        {
        }
    }
}
