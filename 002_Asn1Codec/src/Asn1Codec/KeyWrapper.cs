/*
 * Wraps and unwraps key material with SymmetricEngine in ECB mode over 16-byte blocks, treating
 * data as 8-byte semiblocks. WrapCore prepends an 8-byte check value, either the IV or DefaultIV
 * when none is given, and makes six passes over the semiblocks. Each step encrypts the check value
 * together with one semiblock and mixes a step counter into the check value. UnwrapCore runs the
 * same steps backwards with decryption and rejects the result unless the recovered check value
 * equals the IV.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class KeyWrapper
    {
        private const int SemiBlockSize = 8;
        /// <summary>
        /// Writes value big-endian, filling from the last byte backwards.
        /// </summary>
        private static void WriteUInt64(ulong value, byte[] buffer, int offset)
        {
            for (int k = 7; k >= 0; k--)
            {
                buffer[offset + k] = (byte)(value & 0x0ff);
                value >>= 8;
            }
        }
        public byte[] Wrap(byte[] key, byte[] data, int offset, int length)
        {
            return WrapCore(key, null, data, offset, length);
        }
        public byte[] WrapCore(byte[] key, byte[] iv, byte[] data, int offset, int length)
        {
            if (iv == null || iv.Length == 0)
                iv = DefaultIV;
            // Input must be at least two semiblocks and a whole number of them; 16 bytes gives
            // count 2 and a 24-byte result.
            if (length < 16 || length % 8 != 0 || iv.Length != 8)
            {
                throw new CryptographicException("Invalid length.");
            }
            using (SymmetricAlgorithm cipher = new SymmetricEngine { Padding = PaddingMode.None, Mode = CipherMode.ECB })
            {
                cipher.Key = key;
                using (var transform = cipher.CreateEncryptor())
                {
                    // result[0..8] is the running check value A, and result[8..] holds semiblocks
                    // R1..Rn, updated in place.
                    byte[] result = new byte[length + 8];
                    byte[] block = new byte[16];
                    int count = length / 8;
                    Buffer.BlockCopy(iv, 0, result, 0, 8);
                    Buffer.BlockCopy(data, offset, result, 8, length);
                    for (int round = 0; round <= 5; round++)
                    {
                        for (int index = 1; index <= count; index++)
                        {
                            Buffer.BlockCopy(result, 0, block, 0, 8);
                            Buffer.BlockCopy(result, (index * 8), block, 8, 8);
                            transform.TransformBlock(block, 0, block.Length, block, 0);
                            // The old A has already been copied into block and encrypted. A is now
                            // replaced by the step number t = index + count·round, XORed with the
                            // first half of the output; with count 2, t runs from 1 to 12 over the
                            // six rounds.
                            WriteUInt64((ulong)(index + count * round), result, 0);
                            for (int k = 0; k < 8; k++)
                            {
                                result[k] ^= block[k];
                            }
                            Buffer.BlockCopy(block, 8, result, index * 8, 8);
                        }
                    }
                    return result;
                }
            }
        }
        public byte[] Unwrap(byte[] key, byte[] data, int offset, int length)
        {
            return UnwrapCore(key, null, data, offset, length);
        }
        public byte[] UnwrapCore(byte[] key, byte[] iv, byte[] data, int offset, int length)
        {
            if (iv == null || iv.Length == 0)
                iv = DefaultIV;
            if (length < 16 || length % 8 != 0 || iv.Length != 8)
            {
                throw new CryptographicException("Invalid length.");
            }
            using (SymmetricAlgorithm cipher = new SymmetricEngine { Padding = PaddingMode.None, Mode = CipherMode.ECB })
            {
                cipher.Key = key;
                using (var transform = cipher.CreateDecryptor())
                {
                    // The output drops the 8-byte check value, and count is the number of
                    // semiblocks recovered; 24 input bytes give count 2 and 16 output bytes.
                    byte[] result = new byte[length - 8];
                    byte[] check = new byte[8];
                    byte[] block = new byte[16];
                    int count = length / 8 - 1;
                    Buffer.BlockCopy(data, offset, check, 0, 8);
                    Buffer.BlockCopy(data, offset + 8, result, 0, result.Length);
                    for (int round = 5; round >= 0; round--)
                    {
                        for (int index = count; index > 0; index--)
                        {
                            // This is the inverse step: block = (A XOR t) || R_index, then
                            // decrypted. t is computed as in WrapCore, so rounds and indices must
                            // run in exactly the reverse order.
                            WriteUInt64((ulong)(index + count * round), block, 0);
                            for (int k = 0; k < 8; k++)
                            {
                                block[k] ^= check[k];
                            }
                            Buffer.BlockCopy(result, ((index - 1) * 8), block, 8, 8);
                            transform.TransformBlock(block, 0, block.Length, block, 0);
                            Buffer.BlockCopy(block, 0, check, 0, 8);
                            Buffer.BlockCopy(block, 8, result, ((index - 1) * 8), 8);
                        }
                    }
                    // The data is returned only if the recovered check value matches the IV byte
                    // for byte; any mismatch, such as from a wrong key or altered input, throws.
                    for (int index = 0; index < 8; index++)
                    {
                        if (iv[index] != check[index])
                        {
                            throw new CryptographicException("Integrity check failed.");
                        }
                    }
                    return result;
                }
            }
        }
        private static byte[] DefaultIV = new byte[] { 0xa6, 0xa6, 0xa6, 0xa6, 0xa6, 0xa6, 0xa6, 0xa6 };
    }
}
