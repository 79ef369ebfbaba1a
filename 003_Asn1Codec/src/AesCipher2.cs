namespace Asn1Codec {
internal class AesCipher2 : SymmetricAlgorithmBase {
    public AesCipher2() {
        AesCipher2 self = this;
        System.Array sizes = new System.Security.Cryptography.KeySizes[1];
        ((System.Security.Cryptography.KeySizes[])sizes)[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);
        self.LegalKeySizesValue = (System.Security.Cryptography.KeySizes[])sizes;
       AesCipher2 other = this;
        sizes = new System.Security.Cryptography.KeySizes[1];
        ((System.Security.Cryptography.KeySizes[])sizes)[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);
        other.LegalBlockSizesValue = (System.Security.Cryptography.KeySizes[])sizes;
        // Block and feedback sizes are both 128 bits, so GenerateIV produces 16 bytes, matching
        // one block.
        this.BlockSizeValue = 128;
        this.FeedbackSizeValue = 128;
        // KeySizeValue 256 makes GenerateKey request 32 random bytes, within the 128 to 256 legal
        // range in 64-bit steps.
        this.KeySizeValue = 256;
        this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
        // No padding: callers must supply input that is a whole number of 16-byte blocks.
        this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
    }
    public override void GenerateKey() {
        this.D(CryptoHelper.GenerateRandomBytes((this.KeySizeValue / 8)));
    }
    public override void GenerateIV() {
        this.v(CryptoHelper.GenerateRandomBytes((this.FeedbackSizeValue / 8)));
    }
    public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
        // Decryption and encryption use separate transform classes but receive identical key, IV,
        // mode, padding and block length.
        System.Security.Cryptography.ICryptoTransform transform = new ScheduleModeTransform(key, iv, this.ModeValue, this.PaddingValue, this.BlockSizeValue / 8);
        return transform;
    }
    public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
        System.Security.Cryptography.ICryptoTransform transform = new ScheduleTransform(key, iv, this.ModeValue, this.PaddingValue, this.BlockSizeValue / 8);
        return (System.Security.Cryptography.ICryptoTransform)transform;
    }
    internal sealed class CipherState {
        internal CipherState() {}
        internal EcCurve config;
        internal int length;
    }
}
}
