/*
 * Wraps and unwraps key material with a six-round key-wrap scheme built on the block cipher from
 * RijndaelCipher, run in ECB mode with no padding. A 64-bit integrity register A is mixed with the
 * n 64-bit data blocks; each step enciphers A followed by one data block and splits the 16-byte
 * result back into A and that block. Wrap and Unwrap pass a null IV, so DefaultIV is used, while
 * the Core variants take a caller IV of exactly 8 bytes. Unwrap runs the steps in reverse and
 * throws if the recovered register differs from the IV.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
    sealed class AesKeyWrap
    {
        /// <summary>
        /// Stores b big-endian in e[g..g+7]; the value 1 becomes seven zero bytes followed by 0x01.
        /// </summary>
        private static void WriteUInt64(ulong b, byte[] e, int g)
        {
            for (int i = 7; i >= 0; i--)
            {
                e[g + i] = (byte)(b & 0xFF);
                b >>= 8;
            }
        }

        public byte[] Wrap(byte[] b, byte[] e, int g, int i)
        {
            return WrapCore(b, null, e, g, i);
        }

        public byte[] WrapCore(byte[] b, byte[] e, byte[] g, int i, int l)
        {
            if (e == null || e.Length == 0)
                e = DefaultIV;
            // The data must be at least two 64-bit blocks and a whole number of them; 24 bytes
            // gives q = 3 and a 32-byte result, while 20 bytes throws.
            if (l < 16 || l % 8 != 0 || e.Length != 8)
                throw new CryptographicException("Invalid length.");

            CipherBase m = new RijndaelCipher();
            m.Padding = PaddingMode.None;
            m.Mode = CipherMode.ECB;
            m.SetKeyBytes(b);
            ICryptoTransform n = m.CreateEncryptor();
            // Output layout: the 8-byte register A, then the l data bytes, which are replaced
            // block by block in place.
            byte[] o = new byte[l + 8];
            byte[] p = new byte[16];
            int q = l / 8;

            Buffer.BlockCopy(e, 0, o, 0, 8);
            Buffer.BlockCopy(g, i, o, 8, l);

            for (int r = 0; r <= 5; r++)
            {
                for (int s = 1; s <= q; s++)
                {
                    Buffer.BlockCopy(o, 0, p, 0, 8);
                    Buffer.BlockCopy(o, s * 8, p, 8, 8);
                    n.TransformBlock(p, 0, p.Length, p, 0);
                    // The step counter runs from 1 to 6q without gaps; with q = 3, round r = 2 and
                    // block s = 1 it is 7. It is XORed into the high half of the cipher output to
                    // form the new A.
                    WriteUInt64((ulong)(s + q * r), o, 0);
                    for (int t = 0; t < 8; t++)
                        o[t] ^= p[t];
                    Buffer.BlockCopy(p, 8, o, s * 8, 8);
                }
            }

            return o;
        }

        public byte[] Unwrap(byte[] b, byte[] e, int g, int i)
        {
            return UnwrapCore(b, null, e, g, i);
        }

        public byte[] UnwrapCore(byte[] b, byte[] e, byte[] g, int i, int l)
        {
            if (e == null || e.Length == 0)
                e = DefaultIV;
            if (l < 16 || l % 8 != 0 || e.Length != 8)
                throw new CryptographicException("Invalid length.");

            CipherBase m = new RijndaelCipher();
            m.Padding = PaddingMode.None;
            m.Mode = CipherMode.ECB;
            m.SetKeyBytes(b);
            ICryptoTransform n = m.CreateDecryptor();
            byte[] o = new byte[l - 8];
            byte[] p = new byte[8];
            byte[] q = new byte[16];
            // r is the number of data blocks; a 32-byte input gives r = 3 and a 24-byte result,
            // and its first 8 bytes seed the register.
            int r = l / 8 - 1;

            Buffer.BlockCopy(g, i, p, 0, 8);
            Buffer.BlockCopy(g, i + 8, o, 0, o.Length);

            for (int s = 5; s >= 0; s--)
            {
                for (int t = r; t > 0; t--)
                {
                    // Undoes the wrap steps in reverse, so the counter descends from 6r to 1 and
                    // is XORed into A before decryption.
                    WriteUInt64((ulong)(t + r * s), q, 0);
                    for (int u = 0; u < 8; u++)
                        q[u] ^= p[u];
                    Buffer.BlockCopy(o, (t - 1) * 8, q, 8, 8);
                    n.TransformBlock(q, 0, q.Length, q, 0);
                    Buffer.BlockCopy(q, 0, p, 0, 8);
                    Buffer.BlockCopy(q, 8, o, (t - 1) * 8, 8);
                }
            }

            // The recovered register must equal the IV used for wrapping; a wrong key, a wrong IV
            // or altered input makes this throw before any data is returned.
            for (int t = 0; t < 8; t++)
            {
                if (e[t] != p[t])
                    throw new CryptographicException("Integrity check failed.");
            }

            return o;
        }

        private static byte[] DefaultIV = { 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6, 0xA6 };
    }
}
