/*
 * Configures a SymmetricAlgorithm for a 128-bit block cipher with 128-, 192- or 256-bit keys,
 * defaulting to a 256-bit key, CBC mode and no padding. Generated keys and IVs are sized from
 * KeySizeValue and BlockSizeValue and stored through SetKey and SetIV from
 * ManagedSymmetricAlgorithm. CreateEncryptor builds a BlockEncryptor from the key, the IV and the
 * current ModeValue and PaddingValue, while CreateDecryptor builds an Eup from the same inputs.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
    internal class ManagedBlockCipher : ManagedSymmetricAlgorithm
    {
        public ManagedBlockCipher()
        {
            ManagedBlockCipher cipher = this;
            System.Array array = new System.Security.Cryptography.KeySizes[1];
            ((System.Security.Cryptography.KeySizes[])array)[0] = new System.Security.Cryptography.KeySizes(128, 256, 64);
            cipher.LegalKeySizesValue = (System.Security.Cryptography.KeySizes[])array;
            ManagedBlockCipher cipher2 = this;
            array = new System.Security.Cryptography.KeySizes[1];
            ((object)array as System.Security.Cryptography.KeySizes[])[0] = new System.Security.Cryptography.KeySizes(128, 128, 0);
            cipher2.LegalBlockSizesValue = (object)array as System.Security.Cryptography.KeySizes[];
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }
        public override void GenerateKey()
        {
            SetKey(EZd.yR(KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // The IV length comes from the block size, not the feedback size: 128 / 8 = 16 bytes.
            // It stays the same whatever feedback size is set.
            SetIV(EZd.yR(BlockSizeValue / 8));
        }
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            object actual = new Eup(rgbKey, rgbIV, ModeValue, PaddingValue);
            return (System.Security.Cryptography.ICryptoTransform)actual;
        }
        /// <summary>
        /// Mode and padding are read when the transform is created, so later changes to Mode or
        /// Padding do not affect a transform already returned. FeedbackSizeValue is not passed, so
        /// OFB and CFB keep full-block feedback.
        /// </summary>
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            object actual = new BlockEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
            return (System.Security.Cryptography.ICryptoTransform)actual;
        }
    }
}
