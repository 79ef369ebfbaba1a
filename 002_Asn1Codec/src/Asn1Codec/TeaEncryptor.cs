namespace Asn1Codec {
    /// <summary>
    /// TEA encrypt transform of TeaSymmetricAlgorithm: every mode encrypts the 8-byte block with
    /// the given round count.
    /// </summary>
    internal sealed class TeaEncryptor : EncryptModeBase {
        private uint[] key;

        private int rounds;

        internal TeaEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding) {
            this.key = new uint[4];
            TeaCipher.LoadKey(key, this.key);
            this.rounds = rounds;
            ato = true;
            atp = true;
        }

        protected override void I() {
            TeaCipher.EncryptBlock(ats, key, rounds);
        }
    }

    /// <summary>
    /// TEA decrypt transform: CFB and OFB only ever encrypt the register, the other modes decrypt
    /// the block.
    /// </summary>
    internal partial class TeaDecryptor : PaddedCipherTransform {
        private uint[] key;

        private int rounds;

        internal TeaDecryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding) {
            this.key = new uint[4];
            TeaCipher.LoadKey(key, this.key);
            this.rounds = rounds;
            ato = true;
            atp = true;
        }

        protected override void C() {
            if (atu == System.Security.Cryptography.CipherMode.CFB || atu == System.Security.Cryptography.CipherMode.OFB) {
                TeaCipher.EncryptBlock(ats, key, rounds);
            } else {
                TeaCipher.DecryptBlock(ats, key, rounds);
            }
        }
    }
}
