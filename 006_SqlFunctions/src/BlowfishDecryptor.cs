/*
 * Holds its own subkey and table arrays, which BlowfishCipher.r receives together with the key. It
 * runs one of two BlowfishCipher routines on each 8-byte block in bga, chosen by the chaining
 * mode.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class BlowfishDecryptor : BlockDecryptorBase
    {
        /// <summary>
        /// Eighteen subkeys and four 256-entry tables are allocated for each transform, so an
        /// encryptor and decryptor never share them.
        /// </summary>
        private uint[] subkeys = new uint[18];
        private uint[] sBox0 = new uint[256];
        private uint[] sBox1 = new uint[256];
        private uint[] sBox2 = new uint[256];
        private uint[] sBox3 = new uint[256];
        internal BlowfishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            BlowfishCipher.r(key, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
            this.bfx = true;
            this.bfy = true;
        }
        protected override void DecryptBlock()
        {
            // CFB and OFB decrypt by running the block cipher forward, so they use p, the
            // encryptor's routine; every other mode uses Q.
            bool flag = this.bgc != CipherMode.CFB && this.bgc != CipherMode.OFB;
            if (!flag)
            {
                BlowfishCipher.p(this.bga, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
            }
            else
            {
                BlowfishCipher.Q(this.bga, this.subkeys, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
            }
        }
    }
}
