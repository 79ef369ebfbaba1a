using System;

namespace Asn1Codec
{
    internal sealed partial class BlowfishCipherAlgorithm
    {
        /// <summary>
        /// The bcrypt hash of bcrypt_pbkdf (OpenSSH keys): the expensive key schedule over the
        /// SHA-512 hashes of the passphrase and salt, then 64 encryptions of
        /// "OxychromaticBlowfishSwatDynamite"; the 32-byte result is written to output.
        /// </summary>
        internal static void BcryptHash(byte[] passwordHash, byte[] saltHash, byte[] output)
        {
            uint[] p = (uint[])InitialP.Clone();
            uint[][] s = { (uint[])InitialS0.Clone(), (uint[])InitialS1.Clone(), (uint[])InitialS2.Clone(), (uint[])InitialS3.Clone() };
            Expand(passwordHash, saltHash, p, s);
            for (int round = 0; round < 64; round++)
            {
                Expand(saltHash, null, p, s);
                Expand(passwordHash, null, p, s);
            }
            byte[] data = System.Text.Encoding.ASCII.GetBytes("OxychromaticBlowfishSwatDynamite");
            for (int round = 0; round < 64; round++)
            {
                for (int block = 0; block < 32; block += 8)
                {
                    uint left = ReadUInt32(data, block), right = ReadUInt32(data, block + 4);
                    Encrypt(ref left, ref right, p, s[0], s[1], s[2], s[3]);
                    WriteUInt32(left, data, block);
                    WriteUInt32(right, data, block + 4);
                }
            }
            for (int i = 0; i < 32; i += 4)
            {
                // Each word is written little-endian.
                output[i] = data[i + 3]; output[i + 1] = data[i + 2]; output[i + 2] = data[i + 1]; output[i + 3] = data[i];
            }
        }

        /// <summary>Blowfish_expandstate: the key into P, then P and the S-boxes re-encrypted, the salt (if any) XORed in on the way.</summary>
        private static void Expand(byte[] key, byte[] salt, uint[] p, uint[][] s)
        {
            int keyPosition = 0, saltPosition = 0;
            for (int i = 0; i < 18; i++) p[i] ^= NextWord(key, ref keyPosition);
            uint left = 0, right = 0;
            for (int i = 0; i < 18 + 4 * 256; i += 2)
            {
                if (salt != null)
                {
                    left ^= NextWord(salt, ref saltPosition);
                    right ^= NextWord(salt, ref saltPosition);
                }
                Encrypt(ref left, ref right, p, s[0], s[1], s[2], s[3]);
                uint[] box = i < 18 ? p : s[(i - 18) / 256];
                int at = i < 18 ? i : (i - 18) % 256;
                box[at] = left;
                box[at + 1] = right;
            }
        }

        private static uint NextWord(byte[] data, ref int position)
        {
            uint word = 0;
            for (int k = 0; k < 4; k++)
            {
                word = word << 8 | data[position];
                position = (position + 1) % data.Length;
            }
            return word;
        }
    }
}
