using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace Asn1Codec
{
    internal sealed partial class WideBlockCipher : SymmetricCipherBase
    {
        public WideBlockCipher()
        {
            // The counter starts at zero and is handed to each transform created, so SetCounter
            // must be called before CreateEncryptor or CreateDecryptor to take effect.
            ByteCount = 0;
            KeySizeValue = 256;
            BlockSizeValue = 512;
            FeedbackSizeValue = 512;
            // Block and key sizes each allow exactly one value, so a 512-bit block (64 bytes) and
            // a 256-bit key (32 bytes) are the only legal settings.
            LegalBlockSizesValue = new KeySizes[1] { new KeySizes(512, 512, 0) };
            LegalKeySizesValue = new KeySizes[1] { new KeySizes(256, 256, 0) };
            ModeValue = CipherMode.CBC;
            // With no padding, input must already be a whole number of 64-byte blocks.
            PaddingValue = PaddingMode.None;
        }

        #region SymmetricAlgorithm overrides
        public override byte[] IV
        {
            get
            { return GetIVBytes(); }
            set
            { SetIVBytes(value); }
        }

        public override void GenerateKey()
        { SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8)); }

        public override void GenerateIV()
        { SetIVBytes(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8)); }

        /// <summary>
        /// Decryption uses the padded transform while encryption uses the plain one; both receive
        /// the current mode, padding and counter.
        /// </summary>
        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        { return new Block64PaddedTransform(rgbKey, rgbIV, ModeValue, PaddingValue, ByteCount); }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        { return new Block64Transform(rgbKey, rgbIV, ModeValue, PaddingValue, ByteCount); }

        public override void SetIVBytes(byte[] rgbIV)
        { IVValue = (byte[])EncryptingStream.CloneValue<Array>(rgbIV, 955, 1020); }

        public override byte[] GetIVBytes()
        { return IVValue; }

        #endregion

        #region Counter
        /// <summary>
        /// The counter is read only when a transform is created, so changing it leaves transforms
        /// already created untouched.
        /// </summary>
        public void SetCounter(long e1)
        { ByteCount = e1; }

        public long GetCounter()
        { return ByteCount; }
        #endregion
        [StructLayout(LayoutKind.Auto)]
        internal struct NativeContext
        {
            internal IOutputOptions Info;
            internal string Label;
            internal string Path;
            internal ByteBuilder Settings;
            internal int Flags;
            internal bool IsOwned;
        }
    }
}
