namespace Asn1Codec {
    /// <summary>
    /// AES encrypt transform of AesManagedCipher (the decrypt side is Aes128Transform): every mode
    /// encrypts the block, so only the encryption round keys of AesEngine.ExpandKey are kept.
    /// </summary>
    internal sealed class BlockEncryptor : EncryptModeBase {
        private uint[] roundKeys;

        private int rounds;

        internal BlockEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 16, 16, mode, padding) {
            roundKeys = new uint[64];
            rounds = AesEngine.ExpandKey(key, roundKeys, new uint[64]);
            ato = true;
            atp = true;
        }

        protected override void I() {
            AesEngine.EncryptBlock(ats, roundKeys, rounds);
        }
    }
}
