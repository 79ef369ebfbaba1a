/*
 * Implements IDEA on one 8-byte block, working on four big-endian 16-bit words. ExpandKey turns
 * key bytes into the encryption schedule, and InvertKey turns the same key bytes into a decryption
 * schedule. CipherBlock transforms a block in place with whichever 52-word schedule it is given,
 * so one routine serves both directions. Multiply and Inverse work modulo 65537, with 0 standing
 * for 65536.
 */
namespace Ciphers
{
    internal sealed class IdeaCipher : BlockCipher
    {
        private static ushort ReadWord(byte[] data, int offset)
        {
            ushort word = (ushort)((ushort)(data[offset] << 8) & 65280 | data[offset + 1] & 255);
            return word;
        }

        private static void WriteWord(ushort word, byte[] data, int offset)
        {
            data[offset] = (byte)(word >> 8);
            data[offset + 1] = (byte)word;
        }

        /// <summary>
        /// With a 16-byte key and 52 subkeys, words 0–7 are copied from the key and each later word
        /// is built from two earlier ones, in effect a 25-bit left rotation of the 128-bit key. For
        /// index 8: high = subKeys[1], low = subKeys[2]. For index 15: high = subKeys[0], low =
        /// subKeys[1]. A key shorter than 16 bytes makes index - 15 negative and throws.
        /// </summary>
        internal static void ExpandKey(byte[] key, ushort[] subKeys)
        {
            for (int index = 0; index < subKeys.Length; index++)
            {
                if (index < key.Length / 2)
                {
                    subKeys[index] = ReadWord(key, index * 2);
                }
                else
                {
                    uint high = subKeys[(index + 1) % 8 != 0 ? index - 7 : index - 15] & 65535u;
                    uint low = subKeys[(index + 2) % 8 < 2 ? index - 14 : index - 6] & 65535u;
                    subKeys[index] = (ushort)((high << 9 | low >> 7) & 65535u);
                }
            }
        }

        /// <summary>
        /// Walks the encryption schedule forward while filling the decryption schedule from the
        /// end. Multiplicative keys are replaced by their inverses and additive keys by their
        /// negations mod 65536. The two additive keys swap places except in the first and last
        /// positions. subKeys needs 52 entries.
        /// </summary>
        internal static void InvertKey(byte[] key, ushort[] subKeys)
        {
            ushort[] expanded = new ushort[52];
            ExpandKey(key, expanded);
            int source = 0;
            subKeys[48] = Inverse(expanded[source++]);
            subKeys[49] = (ushort)(-expanded[source++] & 65535);
            subKeys[50] = (ushort)(-expanded[source++] & 65535);
            subKeys[51] = Inverse(expanded[source++]);
            for (int target = 42; target >= 0; target -= 6)
            {
                subKeys[target + 4] = expanded[source++];
                subKeys[target + 5] = expanded[source++];
                subKeys[target] = Inverse(expanded[source++]);
                if (target > 0)
                {
                    subKeys[target + 2] = (ushort)(-expanded[source++] & 65535);
                    subKeys[target + 1] = (ushort)(-expanded[source++] & 65535);
                }
                else
                {
                    subKeys[1] = (ushort)(-expanded[source++] & 65535);
                    subKeys[2] = (ushort)(-expanded[source++] & 65535);
                }

                subKeys[target + 3] = Inverse(expanded[source++]);
            }
        }

        /// <summary>
        /// Each of the 8 rounds uses 6 subkeys and the output step uses 4, for 52 in all. Writing
        /// x3 before x2 undoes the swap made by the last round.
        /// </summary>
        internal static void CipherBlock(byte[] block, ushort[] subKeys)
        {
            ushort x1 = ReadWord(block, 0);
            ushort x2 = ReadWord(block, 2);
            ushort x3 = ReadWord(block, 4);
            ushort x4 = ReadWord(block, 6);
            int keyIndex = 0;
            ushort t1, t2;
            for (int round = 8; round > 0; round--)
            {
                x1 = Multiply(x1, subKeys[keyIndex++]);
                x2 = (ushort)(x2 + subKeys[keyIndex++] & 65535);
                x3 = (ushort)(x3 + subKeys[keyIndex++] & 65535);
                x4 = Multiply(x4, subKeys[keyIndex++]);
                t2 = (ushort)(x1 ^ x3);
                t2 = Multiply(t2, subKeys[keyIndex++]);
                t1 = (ushort)(t2 + (x2 ^ x4) & 65535);
                t1 = Multiply(t1, subKeys[keyIndex++]);
                t2 = (ushort)(t1 + t2 & 65535);
                x1 ^= t1;
                x4 ^= t2;
                t2 ^= x2;
                x2 = (ushort)(x3 ^ t1);
                x3 = t2;
            }

            x1 = Multiply(x1, subKeys[keyIndex++]);
            WriteWord(x1, block, 0);
            WriteWord((ushort)(x3 + subKeys[keyIndex++] & 65535), block, 2);
            WriteWord((ushort)(x2 + subKeys[keyIndex++] & 65535), block, 4);
            x4 = Multiply(x4, subKeys[keyIndex]);
            WriteWord(x4, block, 6);
        }

        /// <summary>
        /// Subtracting 1 and then adding back in the product gives (a'+1)(b'+1), the true product
        /// of values in 1..65536. Splitting it as high*65536 + low, the result mod 65537 is low -
        /// high, plus 1 when low &lt;= high. Example Multiply(0, 2): 65536*2 = 0x20000, so low = 0
        /// and high = 2, giving -2 + 1 = -1, which is 65535. For (0, 0) the product 2^32 wraps to
        /// 0, so low = high = 0, and the carry alone yields 1.
        /// </summary>
        private static ushort Multiply(ushort left, ushort right)
        {
            left = (ushort)((left & 65535) - 1 & 65535);
            ushort other = (ushort)((right & 65535) - 1 & 65535);
            uint product = (left & 65535u) * (other & 65535u) + (left & 65535u) + (other & 65535u) + 1u;
            left = (ushort)(product & 65535u);
            other = (ushort)(product >> 16 & 65535u);
            int difference = (left & 65535) - (other & 65535);
            int carry = (left & 65535) > (other & 65535) ? 0 : 1;
            left = (ushort)(difference + carry & 65535);
            return left;
        }

        /// <summary>
        /// Extended Euclid on 65537 and the value. Inputs 0 and 1 are returned unchanged, since
        /// 65536 (≡ -1) and 1 are their own inverses. Example 2: the quotient 32768 gives current
        /// -32768, which is shifted to 32769, and 2 × 32769 = 65538 ≡ 1.
        /// </summary>
        private static ushort Inverse(ushort value)
        {
            int modulus = 65537;
            int divisor = value & 65535;
            int previous = 0;
            int current = 1;
            int quotient, remainder, saved;
            ushort result;

            if (divisor <= 1)
            {
                result = value;
            }
            else
            {
                while (true)
                {
                    remainder = modulus % divisor;
                    quotient = modulus / divisor;
                    if (remainder == 0)
                    {
                        if (current < 0)
                        {
                            current += 65537;
                        }

                        result = (ushort)(current & 65535);
                        break;
                    }

                    modulus = divisor;
                    divisor = remainder;
                    saved = current;
                    current = previous - quotient * current;
                    previous = saved;
                }
            }

            return result;
        }
    }
}
