/*
 * Configures AES-GCM with 128-bit blocks, keys of 128 to 256 bits in 8-bit steps and tags of 96 to
 * 128 bits, defaulting to a 128-bit key and a 96-bit tag. It generates random keys and 12-byte IVs
 * and builds AesGcmEncryptor or AesGcmDecryptor objects for the base class factories.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
    //AES-GCM algorithm
    internal partial class AesGcmCipher : AeadAlgorithm
    {
        public AesGcmCipher()
        {
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[]
            {
                new System.Security.Cryptography.KeySizes(128, 128, 0),
            };
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[]
            {
                new System.Security.Cryptography.KeySizes(128, 256, 8),
            };
            // Must be assigned before the SetTagSize call below, because that check reads it.
            LegalTagSizes = new System.Security.Cryptography.KeySizes[1]
            {
                new System.Security.Cryptography.KeySizes(96, 128, 8),
            };

            //Default key size of 128 bits
            KeySizeValue = 128;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;

            //Trying to set the tag length to 96
            try
            {
                // 96 lies in the 96..128 range set above, so with these sizes the catch is not
                // reached.
                SetTagSize(96);
            }

            //A rejected tag length is ignored
            catch (CryptographicException ex)
            {
            }
        }

        /// <summary>
        /// KeySizeValue is in bits: the default 128 gives 16 random bytes.
        /// </summary>
        public override void GenerateKey()
        {
            //Generating Symmetric Key
            this.X(CryptoHelper3.GenerateRandomBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            //Generating Initializing Vector
            this.SetIV(CryptoHelper3.GenerateRandomBytes(12));
        }

        /// <summary>
        /// The encryptor receives the tag length in bits from GetTagSize, while the decryptor below
        /// receives the tag bytes themselves.
        /// </summary>
        public override IBlockTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] associatedData)
        {
            //Creating the AES GCM Encryptor
            object tmp = new AesGcmEncryptor(key, iv, associatedData, GetTagSize());
            return tmp as IBlockTransform;
        }

        public override IBlockTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] associatedData, byte[] tag)
        {
            //Creating the AES GCM Decryptor
            object tmp = new AesGcmDecryptor(key, iv, associatedData, tag);
            return tmp as IBlockTransform;
        }

        internal sealed class ObjectHolder
        {
            internal object[] Items;
        }
    }
}
