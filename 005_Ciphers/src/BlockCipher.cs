/*
 * Sets up a symmetric algorithm for 64-bit blocks and 128-bit keys, defaulting to CBC mode with no
 * padding. Encryptor and decryptor transforms are built from a caller's key and IV plus the mode
 * and padding current at the time of the call. Key and IV generation draw random bytes through
 * CryptoBridge and store them through SetKeyBytes and InitVector, so their lengths follow
 * KeySizeValue and FeedbackSizeValue. A static helper returns every type of a given assembly.
 */
using System;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

#pragma warning disable 659

namespace Ciphers
{
    internal class BlockCipher : CipherBase
    {
        public BlockCipher()
        {
            // A KeySizes of (128, 128, 0) allows exactly one size, so 128 bits is the only legal
            // key length.
            LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(128, 128, 0)
            };
            LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(64, 64, 0)
            };
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Mode and padding are read when this is called, so changes made later do not reach a
        /// transform already returned.
        /// </summary>
        public override ICryptoTransform CreateDecryptor(byte[] b, byte[] e)
        {
            ICryptoTransform type = new UshortKeyModeTransform(b, e, ModeValue, PaddingValue);
            return type as ICryptoTransform;
        }

        public override ICryptoTransform CreateEncryptor(byte[] b, byte[] e)
        {
            ICryptoTransform type = new UshortKeyEncryptor(b, e, ModeValue, PaddingValue);
            return type as ICryptoTransform;
        }

        public override void GenerateKey()
        {
            SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // FeedbackSizeValue is 64 here, so the IV is 64 / 8 = 8 bytes, one block.
            InitVector(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue / 8));
        }

        public override void SetKeyBytes(byte[] b)
        {
            base.SetKeyBytes(b);
        }

        internal static System.Type[] GetAssemblyTypes<TAssembly>(TAssembly assembly, char key1, char key2) where TAssembly : System.Reflection.Assembly
        {
            return assembly.GetTypes();
        }
    }
}
