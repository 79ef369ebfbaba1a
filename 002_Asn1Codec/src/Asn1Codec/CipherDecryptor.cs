using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Blowfish decryption with BlowfishCipherAlgorithm's routines; CFB and OFB decryption run the forward cipher.
    /// </summary>
    internal sealed partial class CipherDecryptor : DecryptModeBase
    {
        private readonly uint[] p = new uint[18];
        private readonly uint[] s0 = new uint[256];
        private readonly uint[] s1 = new uint[256];
        private readonly uint[] s2 = new uint[256];
        private readonly uint[] s3 = new uint[256];

        /// <summary>
        /// Blowfish uses 8-byte blocks.
        /// </summary>
        internal CipherDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            BlowfishCipherAlgorithm.w(key, p, s0, s1, s2, s3);
            this.ato = true;
            this.atp = true;
        }

        protected override void C()
        {
            if (this.atu == CipherMode.CFB || this.atu == CipherMode.OFB)
            {
                BlowfishCipherAlgorithm.v(this.ats, p, s0, s1, s2, s3);
                return;
            }
            BlowfishCipherAlgorithm.DecryptBlock(this.ats, p, s0, s1, s2, s3);
        }
    }
}
