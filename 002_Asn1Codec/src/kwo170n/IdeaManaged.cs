/*
 * Provides IDEA's arithmetic as static routines for the encryptor and decryptor. A 16-byte key
 * expands to 52 16-bit subkeys, and decryption inverts that schedule. ProcessBlock runs one 8-byte
 * block in place through eight rounds for both directions; only the subkey array differs.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class IdeaManaged : IdeaAlgorithm
    {
        public IdeaManaged()
        {
        }

        private static ushort ReadUInt16(byte[] src, int offset)
        {
            return (ushort) ((((src[offset] << 8) & 0xff00) | src[offset + 1]) & 0xffff);
        }

        private static void WriteUInt16(ushort n, byte[] dst, int offset)
        {
            dst[offset] = (byte) (n >> 8);
            dst[offset + 1] = (byte) n;
        }

        internal static void ExpandEncryptionKey(byte[] userkey, ushort[] key)
        {
            uint high;
            uint low;
            for (int index = 0; index < key.Length; index++)
            {
                if (index < (userkey.Length / 2))
                {
                    key[index] = ReadUInt16(userkey, index * 2);
                }
                else
                {
                    // Each derived word puts the low 7 bits of an earlier word above the top 9
                    // bits of another, rotating the key left by 25 bits per group of eight. For
                    // index 8 these are key[1] and key[2]; for index 14 they wrap to key[7] and
                    // key[0].
                    high = key[((index + 1) % 8) != 0 ? (index - 7) : (index - 15)] & 0xffffu;
                    low = key[((index + 2) % 8) < 2 ? (index - 14) : (index - 6)] & 0xffffu;
                    key[index] = (ushort) (((high << 9) | (low >> 7)) & 0xffffu);
                }
            }
        }

        internal static void ExpandDecryptionKey(byte[] userkey, ushort[] key)
        {
            ushort[] tempkey = new ushort[0x34];
            ExpandEncryptionKey(userkey, tempkey);
            int next = 0;
            // Decryption walks the encryption keys in reverse round order. Multiplicative keys
            // become inverses mod 65537 and additive keys become negatives mod 65536. The first
            // four keys fill the output step at 48 to 51.
            key[0x30] = MultiplicativeInverse(tempkey[next++]);
            key[0x31] = (ushort) (-tempkey[next++] & 0xffff);
            key[50] = (ushort) (-tempkey[next++] & 0xffff);
            key[0x33] = MultiplicativeInverse(tempkey[next++]);
            // Each pass fills one round, from 42 down to 0, and copies keys 4 and 5 unchanged. It
            // swaps the two additive keys except in round 0, matching the x2/x3 swap between
            // rounds.
            for (int index = 0x2a; index >= 0; index -= 6)
            {
                key[index + 4] = tempkey[next++];
                key[index + 5] = tempkey[next++];
                key[index] = MultiplicativeInverse(tempkey[next++]);
                if (index > 0)
                {
                    key[index + 2] = (ushort) (-tempkey[next++] & 0xffff);
                    key[index + 1] = (ushort) (-tempkey[next++] & 0xffff);
                }
                else
                {
                    key[1] = (ushort) (-tempkey[next++] & 0xffff);
                    key[2] = (ushort) (-tempkey[next++] & 0xffff);
                }
                key[index + 3] = MultiplicativeInverse(tempkey[next++]);
            }
        }

        internal static void ProcessBlock(byte[] src, ushort[] key)
        {
            ushort x1 = ReadUInt16(src, 0);
            ushort x2 = ReadUInt16(src, 2);
            ushort x3 = ReadUInt16(src, 4);
            ushort x4 = ReadUInt16(src, 6);
            int next = 0;
            ushort t1;
            ushort t2;
            for (int round = 8; round > 0; round--)
            {
                x1 = Multiply(x1, key[next++]);
                x2 = (ushort) ((x2 + key[next++]) & 0xffff);
                x3 = (ushort) ((x3 + key[next++]) & 0xffff);
                x4 = Multiply(x4, key[next++]);
                t2 = (ushort) (x1 ^ x3);
                t2 = Multiply(t2, key[next++]);
                t1 = (ushort) ((t2 + (x2 ^ x4)) & 0xffff);
                t1 = Multiply(t1, key[next++]);
                t2 = (ushort) ((t1 + t2) & 0xffff);
                x1 = (ushort) (x1 ^ t1);
                x4 = (ushort) (x4 ^ t2);
                t2 = (ushort) (t2 ^ x2);
                x2 = (ushort) (x3 ^ t1);
                x3 = t2;
            }
            x1 = Multiply(x1, key[next++]);
            WriteUInt16(x1, src, 0);
            // Writing x3 to position 2 and x2 to position 4 undoes the swap made at the end of the
            // last round.
            WriteUInt16((ushort) ((x3 + key[next++]) & 0xffff), src, 2);
            WriteUInt16((ushort) ((x2 + key[next++]) & 0xffff), src, 4);
            x4 = Multiply(x4, key[next]);
            WriteUInt16(x4, src, 6);
        }

        private static ushort Multiply(ushort value, ushort factor)
        {
            // Multiplies mod 65537, with 0 standing for 65536. Subtracting 1 and forming a*b+a+b+1
            // rebuilds the true product, then low minus high (plus 1 when low does not exceed
            // high) reduces it. Example: 2 and 3 give 6; 0 and 0 give 2^32, which wraps to 0, so
            // the result is 1.
            value = (ushort) (((value & 0xffff) - 1) & 0xffff);
            ushort other = (ushort) (((factor & 0xffff) - 1) & 0xffff);
            uint product = ((value & 0xffffu) * (other & 0xffffu)) + (value & 0xffffu) + (other & 0xffffu) + 1u;
            value = (ushort) (product & 0xffffu);
            other = (ushort) ((product >> 16) & 0xffffu);
            int difference = (value & 0xffff) - (other & 0xffff);
            int borrow = (value & 0xffff) > (other & 0xffff) ? 0 : 1;
            value = (ushort) ((difference + borrow) & 0xffff);
            return value;
        }

        private static ushort MultiplicativeInverse(ushort value)
        {
            // Uses the extended Euclidean algorithm over 65537; 0 and 1 are their own inverses.
            // For 2, the first step sets current to -32768 and the next has remainder 0. Adding
            // 65537 gives 32769, and 2 × 32769 ≡ 1.
            int modulus = 0x10001;
            int divisor = value & 0xffff;
            int previous = 0;
            int current = 1;
            int quotient;
            int remainder;
            int saved;
            if (divisor <= 1)
            {
                return value;
            }
            while (true)
            {
                remainder = modulus % divisor;
                quotient = modulus / divisor;
                if (remainder == 0)
                {
                    if (current < 0)
                    {
                        current += 0x10001;
                    }
                    return (ushort) (current & 0xffff);
                }
                modulus = divisor;
                divisor = remainder;
                saved = current;
                current = previous - (quotient * current);
                previous = saved;
            }
        }
    }
}
