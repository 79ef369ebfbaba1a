/*
 * Runs BlowfishCipher.p on each 8-byte block in bga, using its own subkey and table arrays that
 * BlowfishCipher.r received with the key at construction.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class BlowfishEncryptor : BlockEncryptorBase
    {
        private uint[] subkeys = new uint[18];
        private uint[] sBox0 = new uint[256];
        private uint[] sBox1 = new uint[256];
        private uint[] sBox2 = new uint[256];
        private uint[] sBox3 = new uint[256];
        /// <summary>
        /// The base gets 8-byte input and output blocks, matching the 64-bit block size of
        /// BlowfishAlgorithm.
        /// </summary>
        internal BlowfishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            BlowfishCipher.r(key, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
            this.bfx = true;
            this.bfy = true;
        }
        protected override void EncryptBlock()
        {
            BlowfishCipher.p(this.bga, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
        }
    }
}
