/*
 * Sets up a symmetric cipher with 128-bit blocks and 128–256-bit keys, defaulting to a 256-bit
 * key, CBC mode and no padding. Its encryptor and decryptor factories pass in the current mode and
 * padding. Random key and IV lengths come from the key and feedback sizes.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Asn1Codec
{
    internal class AesCipher3 : SymmetricAlgorithmBase
    {
        public AesCipher3()
        {
            AesCipher3 @this = this;
            // Allows 16 to 32-byte keys in whole-byte steps.
            @this.LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(128, 256, 8)
            };
            @this = this;
            // A skip size of 0 permits only the single 128-bit block size.
            @this.LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(128, 128, 0)
            };
            this.BlockSizeValue = 128;
            this.FeedbackSizeValue = 128;
            this.KeySizeValue = 256;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Mode and padding are read at call time, so changes made before this call apply to
            // the transform.
            ICryptoTransform result = new SymmetricDecryptor2(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
            return result;
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new BlockCipherTransform(rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
        }

        public override void GenerateKey()
        {
            // With the default 256-bit key this yields 32 random bytes.
            this.SetKey(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The 128-bit feedback size gives a 16-byte IV, one block long.
            this.SetIV(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue / 8));
        }

        public override void SetKey(byte[] A_0)
        {
            base.SetKey(A_0);
        }

        internal static string FormatMessage<T0>(T0 obj, object[] args, int p1, int p2) where T0 : class
        {
            IComparable<string> result = null;
            // Throws InvalidCastException when obj is a non-string class.
            string format_item = (string)(object)obj;
            result = string.Format(format_item, args);
            return result as string;
        }

        internal static DialogResult ShowCommonDialog<T0>(T0 common, short p1, int p2) where T0 : CommonDialog
        {
            DialogResult result = DialogResult.None;
            result = common.ShowDialog();
            return result;
        }
    }
}
