namespace Asn1Codec {
    internal sealed partial class SecureRandom2 {
        /// <summary>
        /// SymmetricEncryptedIntegrityProtectedData's cipher state: the CFB transform, the pending
        /// bytes and where reading stands in them, and the block size in bytes.
        /// </summary>
        internal sealed class RandomState {
            internal System.Security.Cryptography.ICryptoTransform Encryptor;

            internal byte[] Pool;

            internal int Index;

            internal int Remaining;
        }
    }
}
