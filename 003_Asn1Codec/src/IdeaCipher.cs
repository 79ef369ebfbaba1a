/*
 * Implements the IDEA block cipher on 16-bit big-endian words. It uses addition mod 65536, XOR,
 * and multiplication mod 65537 in which 0 stands for 65536. ExpandKey turns a 16-byte key into 52
 * encryption subkeys, and InvertKey derives the matching 52 decryption subkeys from the same key.
 * CipherBlock processes one 8-byte block in place with either set, so the same routine both
 * encrypts and decrypts. The class inherits its key, block and mode settings from BlockCipher2.
 */
using System;

namespace Asn1Codec
{
internal sealed class IdeaCipher : BlockCipher2
{
    /// <summary>
    /// Reads a big-endian word: the bytes 0x12, 0x34 give 0x1234.
    /// </summary>
    private static ushort ReadUInt16(byte[] data, int offset)
    {
        ushort value = (ushort)((ushort)(data[offset] << 8) & 65280 | data[offset + 1] & 255);
        return value;
    }

    private static void WriteUInt16(ushort value, byte[] data, int offset)
    {
        data[offset] = (byte)(value >> 8);
        data[offset + 1] = (byte)value;
    }

    /// <summary>
    /// The first key.Length / 2 subkeys are read straight from the key; a 16-byte key gives 8 of
    /// them. Each later word combines two earlier words, shifted left 9 and right 7. This
    /// reproduces the 25-bit rotation of the 128-bit key. For example, index 8 uses subKeys[1] and
    /// subKeys[2] and gives (s1 &lt;&lt; 9 | s2 &gt;&gt; 7).
    /// </summary>
    internal static void ExpandKey(byte[] key, ushort[] subKeys)
    {
        int index = 0;
        while (index < subKeys.Length)
        {
            uint first, second;
            bool expanded = index >= key.Length / 2;
            if (!expanded)
            {
                subKeys[index] = ReadUInt16(key, index * 2);
            }
            else
            {
                first = subKeys[(index + 1) % 8 != 0 ? index - 7 : index - 15] & 65535u;
                second = subKeys[(index + 2) % 8 < 2 ? index - 14 : index - 6] & 65535u;
                subKeys[index] = (ushort)((first << 9 | second >> 7) & 65535u);
            }

            index++;
        }
    }

    /// <summary>
    /// Walks the 52 expanded subkeys forward while filling subKeys from the end. The multiplication
    /// keys become their inverses mod 65537, and the addition keys become their negation mod 65536.
    /// subKeys must hold at least 52 entries.
    /// </summary>
    internal static void InvertKey(byte[] key, ushort[] subKeys)
    {
        ushort[] expanded = new ushort[52];
        ExpandKey(key, expanded);
        int source = 0;
        // The last output group (48 to 51) comes from the first four encryption subkeys.
        subKeys[48] = Inverse(expanded[source++]);
        subKeys[49] = (ushort)(-expanded[source++] & 65535);
        subKeys[50] = (ushort)(-expanded[source++] & 65535);
        subKeys[51] = Inverse(expanded[source++]);
        int target = 42;
        while (target >= 0)
        {
            subKeys[target + 4] = expanded[source++];
            subKeys[target + 5] = expanded[source++];
            subKeys[target] = Inverse(expanded[source++]);
            bool last = target <= 0;
            if (!last)
            {
                // In the middle rounds the two addition keys are swapped on the way in. This
                // mirrors the swap of x2 and x3 at the end of each round.
                subKeys[target + 2] = (ushort)(-expanded[source++] & 65535);
                subKeys[target + 1] = (ushort)(-expanded[source++] & 65535);
            }
            else
            {
                // For the first group (target 0) the addition keys keep their order, because the
                // output transform does not swap them.
                subKeys[1] = (ushort)(-expanded[source++] & 65535);
                subKeys[2] = (ushort)(-expanded[source++] & 65535);
            }

            subKeys[target + 3] = Inverse(expanded[source++]);
            target -= 6;
        }
    }

    /// <summary>
    /// Runs 8 rounds of 6 subkeys each (48 in total), then an output transform using 4 more, so the
    /// key array must hold 52 entries. The block is overwritten in place.
    /// </summary>
    internal static void CipherBlock(byte[] block, ushort[] subKeys)
    {
        ushort x1 = ReadUInt16(block, 0);
        ushort x2 = ReadUInt16(block, 2);
        ushort x3 = ReadUInt16(block, 4);
        ushort x4 = ReadUInt16(block, 6);
        int keyIndex = 0;
        ushort n, o;
        int rounds = 8;
        while (rounds > 0)
        {
            x1 = Multiply(x1, subKeys[keyIndex++]);
            x2 = (ushort)(x2 + subKeys[keyIndex++] & 65535);
            x3 = (ushort)(x3 + subKeys[keyIndex++] & 65535);
            x4 = Multiply(x4, subKeys[keyIndex++]);
            o = (ushort)(x1 ^ x3);
            o = Multiply(o, subKeys[keyIndex++]);
            n = (ushort)(o + (x2 ^ x4) & 65535);
            n = Multiply(n, subKeys[keyIndex++]);
            o = (ushort)(n + o & 65535);
            x1 ^= n;
            x4 ^= o;
            o ^= x2;
            x2 = (ushort)(x3 ^ n);
            x3 = o;
            rounds--;
        }

        x1 = Multiply(x1, subKeys[keyIndex++]);
        WriteUInt16(x1, block, 0);
        // x3 and x2 are written in swapped positions, which undoes the swap left by the last
        // round.
        WriteUInt16((ushort)(x3 + subKeys[keyIndex++] & 65535), block, 2);
        WriteUInt16((ushort)(x2 + subKeys[keyIndex++] & 65535), block, 4);
        x4 = Multiply(x4, subKeys[keyIndex]);
        WriteUInt16(x4, block, 6);
    }

    /// <summary>
    /// Multiplies mod 65537, treating 0 as 65536. Subtracting 1 from each input and then adding it
    /// back through (a-1)(d-1)+(a-1)+(d-1)+1 gives the full product, including 65536 * 65536, which
    /// wraps to 0. The result is then reduced as low minus high, because 65536 is congruent to -1.
    /// For example, 0 * 2 gives 131072, where low is 0 and high is 2, and the result is 65535.
    /// </summary>
    private static ushort Multiply(ushort a, ushort d)
    {
        a = (ushort)((a & 65535) - 1 & 65535);
        ushort f = (ushort)((d & 65535) - 1 & 65535);
        uint g = (a & 65535u) * (f & 65535u) + (a & 65535u) + (f & 65535u) + 1u;
        a = (ushort)(g & 65535u);
        f = (ushort)(g >> 16 & 65535u);
        int k = (a & 65535) - (f & 65535);
        int m;
        // When low is not greater than high, the subtraction wrapped, and adding 1 corrects it mod
        // 65537. For 65536 * 65536 this turns 0 into 1.
        if ((a & 65535) > (f & 65535))
        {
            m = 0;
        }
        else
        {
            m = 1;
        }

        a = (ushort)(k + m & 65535);
        ushort result = a;
        return result;
    }

    /// <summary>
    /// Finds the inverse mod 65537 with the extended Euclidean algorithm. 0 and 1 return
    /// themselves; 0 stands for 65536, which is -1 and so is its own inverse. For 2 the loop ends
    /// with i = -32768, which is raised to 32769, and 2 * 32769 is congruent to 1 mod 65537.
    /// </summary>
    private static ushort Inverse(ushort a)
    {
        int d = 65537;
        int f = a & 65535;
        int g = 0;
        int i = 1;
        int k, m, n;
        ushort result;
        bool p = f > 1;
        if (!p)
        {
            result = a;
        }
        else
        {
            while (true)
            {
                m = d % f;
                k = d / f;
                p = !(m == 0);
                if (!p)
                {
                    p = i >= 0;
                    if (!p)
                    {
                        i += 65537;
                    }

                    result = (ushort)(i & 65535);
                    break;
                }

                d = f;
                f = m;
                n = i;
                i = g - k * i;
                g = n;
            }
        }

        return result;
    }

    public IdeaCipher() : base()
    {
    }

    /// <summary>
    /// Returns Math.Max of the two values; key1 and key2 are ignored.
    /// </summary>
    internal static int LargerValue(int first, int second, int key1, char key2)
    {
        return Math.Max(first, second);
    }
}
}
