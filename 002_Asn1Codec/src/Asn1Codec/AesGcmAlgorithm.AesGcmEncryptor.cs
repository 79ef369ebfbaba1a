using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal partial class AesGcmAlgorithm
    {
        /// <summary>
        /// ChaCha20-Poly1305 encryption through AeadProcessor. The data is held until the final
        /// block and then enciphered in one piece; the tag is ready from GetBlock afterwards.
        /// </summary>
        internal sealed class AesGcmEncryptor : IBlockTransform
        {
            private readonly AeadState state = new AeadState();
            private readonly byte[] associatedData;
            private readonly int tagBits;
            private readonly System.IO.MemoryStream pending = new System.IO.MemoryStream();
            private byte[] tag;

            internal AesGcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagBits, long counter)
            {
                if (key == null || key.Length != 32 || iv == null)
                {
                    throw new CryptographicException("Invalid key or nonce.");
                }
                ChaCha20Engine.InitState(state.ChaChaState, key, iv, counter);
                this.associatedData = associatedData ?? new byte[0];
                this.tagBits = tagBits;
            }

            public int InputBlockSize { get { return 1; } }

            public int OutputBlockSize { get { return 1; } }

            public bool CanTransformMultipleBlocks { get { return true; } }

            public bool CanReuseTransform { get { return false; } }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                pending.Write(inputBuffer, inputOffset, inputCount);
                return 0;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                pending.Write(inputBuffer, inputOffset, inputCount);
                byte[] data = pending.ToArray();
                AeadProcessor.Start(state);
                AeadProcessor.ProcessAad(state, associatedData);
                AeadProcessor.ProcessData(state, data, true);
                tag = new byte[tagBits / 8];
                AeadProcessor.FinishTag(state, tag, true);
                return data;
            }

            public byte[] GetBlock()
            {
                return tag;
            }

            /// <summary>Does nothing: the encryptor's tag comes only from the final block.</summary>
            public void SetBlock(byte[] newTag)
            {
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// ChaCha20-Poly1305 decryption through AeadProcessor: the data is held until the final
        /// block, checked against the tag and deciphered; a wrong tag throws.
        /// </summary>
        internal sealed class AesGcmDecryptor : IBlockTransform
        {
            private readonly AeadState state = new AeadState();
            private readonly byte[] associatedData;
            private readonly System.IO.MemoryStream pending = new System.IO.MemoryStream();
            private byte[] tag;

            internal AesGcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, long counter)
            {
                if (key == null || key.Length != 32 || iv == null)
                {
                    throw new CryptographicException("Invalid key or nonce.");
                }
                ChaCha20Engine.InitState(state.ChaChaState, key, iv, counter);
                this.associatedData = associatedData ?? new byte[0];
                this.tag = tag;
            }

            public int InputBlockSize { get { return 1; } }

            public int OutputBlockSize { get { return 1; } }

            public bool CanTransformMultipleBlocks { get { return true; } }

            public bool CanReuseTransform { get { return false; } }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                pending.Write(inputBuffer, inputOffset, inputCount);
                return 0;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                pending.Write(inputBuffer, inputOffset, inputCount);
                byte[] data = pending.ToArray();
                AeadProcessor.Start(state);
                AeadProcessor.ProcessAad(state, associatedData);
                AeadProcessor.ProcessData(state, data, false);
                AeadProcessor.FinishTag(state, tag, false);
                return data;
            }

            public byte[] GetBlock()
            {
                return tag;
            }

            /// <summary>The tag the data must match, for a decryptor made before it was known.</summary>
            public void SetBlock(byte[] newTag)
            {
                tag = newTag;
            }

            public void Dispose()
            {
            }
        }
    }
}
