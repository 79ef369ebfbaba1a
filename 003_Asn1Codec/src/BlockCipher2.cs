/*
 * Defines a symmetric algorithm with a fixed 128-bit key, a 64-bit block, CBC as the default mode
 * and no padding. Encryption and decryption each get their own transform class, built from the
 * key, IV, mode and padding. Random keys and IVs are sized from the key and feedback sizes.
 * GetFileVersion is a separate static helper that reads file version information.
 */
using System.Diagnostics;
using System.Security.Cryptography;

namespace Asn1Codec
{
internal class BlockCipher2 : SymmetricAlgorithmBase
{
    public BlockCipher2() : base()
    {
        BlockCipher2 self = this;
        object sizes = new KeySizes[1];
        (sizes as KeySizes[])[0] = new KeySizes(128, 128, 0);
        // Only one key size is legal: 128 bits, with a step of 0.
        self.LegalKeySizesValue = (KeySizes[])sizes;
        BlockCipher2 other = this;
        sizes = new KeySizes[1];
        ((KeySizes[])sizes)[0] = new KeySizes(64, 64, 0);
        // Only one block size is legal: 64 bits.
        other.LegalBlockSizesValue = sizes as KeySizes[];
        BlockSizeValue = 64;
        // GenerateIV sizes the IV from this value, so the IV is 64 / 8 = 8 bytes, which matches
        // one block.
        FeedbackSizeValue = 64;
        KeySizeValue = 128;
        ModeValue = CipherMode.CBC;
        PaddingValue = PaddingMode.None;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        object transform = new IdeaTransform2(rgbKey, rgbIV, ModeValue, PaddingValue);
        return transform as ICryptoTransform;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        System.IDisposable transform = new IdeaTransform(rgbKey, rgbIV, ModeValue, PaddingValue);
        return (ICryptoTransform)(object)transform;
    }

    public override void GenerateKey()
    {
        // With KeySizeValue at 128 this asks for 128 / 8 = 16 random bytes.
        SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
        this.SetIVBytes(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue / 8));
    }

    public override void SetKeyBytes(byte[] key)
    {
        base.SetKeyBytes(key);
    }

    internal static FileVersionInfo GetFileVersion<T0>(T0 fileName, char key1, int key2) where T0 : class
    {
        // The generic argument is cast to string, so a non-string argument throws
        // InvalidCastException; key1 and key2 are ignored.
        return FileVersionInfo.GetVersionInfo((string)(object)fileName);
    }
}
}
