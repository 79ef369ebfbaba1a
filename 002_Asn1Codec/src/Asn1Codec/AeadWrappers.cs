using System.Security.Cryptography;
namespace Asn1Codec
{
    internal sealed partial class AeadWrappers : AeadCipher
    {
        public AeadWrappers()
        {
            Counter = 0;
            LegalBlockSizesValue = new KeySizes[1] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new KeySizes[1] { new KeySizes(256, 256, 0) };
            // Tag sizes allow 128 bits only, since the range starts and ends at 128.
            TagSizes = new KeySizes[1] { new KeySizes(128, 128, 64) };
            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = BlockSizeValue;
            // A rejected tag length is swallowed so construction never throws here.
            try
            {
                SetTagLength(128);
            }catch (CryptographicException)
            {
            }
        }

        protected override bool IsValidNonceBits(int n)
        {
            // Only 64- or 96-bit nonces are accepted, that is 8 or 12 bytes.
            bool flag = n == 64 || n == 96;
            return flag;
        }

        #region CryptoTransform__
        public override void GenerateKey()
        {
            this.SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8)); }

        public override void GenerateIV()
        { this.SetIVBytes(CryptoHelper.GenerateRandomBytes(12)); }

        public override IBlockTransform CreateAeadEncryptor(byte[] rgbKey, byte[] rgbIv, byte[] rgbAAD)
        { return (IBlockTransform)(ICryptoTransform)new CcmEncryptor(rgbKey, rgbIv, rgbAAD, this.GetTagLength(), Counter); }

        /// <summary>
        /// The decryptor is given the expected tag instead of a tag length.
        /// </summary>
        public override IBlockTransform CreateAeadDecryptor(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] rgbTag)
        { return (IBlockTransform)(ICryptoTransform)new CcmDecryptor(rgbKey, rgbIV, rgbAAD, rgbTag, Counter); }

        #endregion

        public void SetCounter(long q)
        { Counter = q; }

        public long ReadPadding()
        { return Counter; }
    }
}
