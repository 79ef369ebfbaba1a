using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Asn1Codec
{
    /// <summary>
    /// DES, and the single-DES steps triple DES is built from. A block travels as two 32-bit
    /// halves read little-endian from its 8 bytes (TripleDesCore's order), and a DES key as the
    /// two words of its 8 bytes in the same order. The DES function itself is BouncyCastle's.
    /// </summary>
    internal sealed class BlowfishRounds : WeakKeyDesAlgorithm
    {
        /// <summary>DES encryption of the halves, in place, under the key words.</summary>
        internal static void P(uint[] halves, uint[] keyWords)
        {
            Run(true, halves, keyWords);
        }

        /// <summary>DES decryption of the halves, in place, under the key words.</summary>
        internal static void B(uint[] halves, uint[] keyWords)
        {
            Run(false, halves, keyWords);
        }

        /// <summary>The 8 key bytes from offset as the two words P and B take.</summary>
        internal static uint[] KeyWords(byte[] key, int offset)
        {
            uint[] words = new uint[2];
            for (int i = 0; i < 8; i++)
            {
                words[i >> 2] |= (uint)key[offset + i] << (8 * (i & 3));
            }
            return words;
        }

        internal static byte[] ToBytes(uint[] words)
        {
            byte[] bytes = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                bytes[i] = (byte)(words[i >> 2] >> (8 * (i & 3)));
            }
            return bytes;
        }

        private static void Run(bool encrypt, uint[] halves, uint[] keyWords)
        {
            byte[] block = ToBytes(halves);
            DesEngine engine = new DesEngine();
            engine.Init(encrypt, new KeyParameter(ToBytes(keyWords)));
            engine.ProcessBlock(block, 0, block, 0);
            uint[] result = KeyWords(block, 0);
            halves[0] = result[0];
            halves[1] = result[1];
        }
    }
}
