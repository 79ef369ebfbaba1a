/*
 * Describes an IDEA cipher with a fixed 128-bit key and 64-bit block, defaulting to CBC without
 * padding. It passes its key, IV, mode and padding to IdeaEncryptor or IdeaDecryptor, which do the
 * block work through IdeaManaged's static routines.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal class IdeaAlgorithm : Asn1Codec.CipherAlgorithmBase
    {
        public IdeaAlgorithm()
        {
            // Only one key size and one block size are legal, because each entry has its minimum
            // equal to its maximum and a step of 0.
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes(0x80, 0x80, 0) };
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes(0x40, 0x40, 0) };
            this.BlockSizeValue = 0x40;
            this.FeedbackSizeValue = 0x40;
            this.KeySizeValue = 0x80;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new IdeaDecryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new IdeaEncryptor(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
        }

        public override void GenerateKey()
        {
            this.SetKey(Asn1Codec.CryptoHelper3.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The IV length follows the 64-bit feedback size, so it is 8 random bytes. The key is
            // 128 bits, so 16 bytes.
            this.SetIV(Asn1Codec.CryptoHelper3.GenerateRandomBytes(this.FeedbackSizeValue / 8));
        }

        public override void SetKey(byte[] value)
        {
            base.SetKey(value);
        }
    }
}
