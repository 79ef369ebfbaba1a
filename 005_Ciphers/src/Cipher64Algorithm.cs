/*
 * Configures a cipher with 64-bit blocks and keys of 1 to 448 bits (default 128), CBC mode and no
 * padding, and hands the current mode and padding to separate encryptor and decryptor transform
 * classes; random keys and IVs come from CryptoBridge.GenerateRandomBytes.
 */
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
    partial class Cipher64Algorithm : CipherBase
    {
        public Cipher64Algorithm()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(1, 448, 1) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] b, byte[] e)
        {
            // Mode and padding are enum values read when the transform is created, so later
            // changes affect only transforms created afterwards.
            ICryptoTransform iCryptoTransform = new SboxCipherB(b, e, ModeValue, PaddingValue);
            return iCryptoTransform;
        }

        public override ICryptoTransform CreateEncryptor(byte[] b, byte[] e)
        {
            ICryptoTransform icryptoTransform = new SboxCipher(b, e, ModeValue, PaddingValue);
            return icryptoTransform;
        }

        public override void GenerateKey()
        {
            // The byte count is KeySizeValue / 8 rounded down: 128 bits gives 16 bytes, and a size
            // such as 12 bits gives only 1.
            SetKeyBytes(CryptoBridge.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // The IV is one block, 8 bytes, whatever the feedback size.
            InitVector(CryptoBridge.GenerateRandomBytes(BlockSizeValue / 8));
        }

        public override void SetKeyBytes(byte[] b)
        {
            base.SetKeyBytes(b);
        }


        /// <summary>
        /// Escapes regex metacharacters in b; when b is not a string, the as-cast yields null and
        /// Regex.Escape throws ArgumentNullException.
        /// </summary>
        internal static string EscapeRegex<T0>(T0 b, int e, short g) where T0 : class
        {
            return Regex.Escape(b as string);
        }
    }
}
