/*
 * Configures an AeadCipher with 128-bit blocks, keys from 128 to 256 bits in 8-bit steps and tags
 * from 96 to 128 bits in 8-bit steps. It defaults to a 128-bit key and a 96-bit tag, and hands
 * key, IV, associated data and the current tag length to the nested GcmEncryptor and GcmDecryptor.
 */
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {
    internal partial class AeadTransforms : AeadCipher {
        
        public AeadTransforms() {
            this.LegalBlockSizesValue = (new KeySizes[] {
                    new KeySizes(128, 128, 0)});
            this.LegalKeySizesValue = (new KeySizes[] {
                    new KeySizes(128, 256, 8)});
            // TagSizes has to be assigned before the SetTagLength call below, because
            // IsValidTagLength reads it. If 96 is still rejected, the exception is swallowed and
            // the tag length keeps its holder's initial value.
            this.TagSizes = (new KeySizes[] {
                    new KeySizes(96, 128, 8)});
            KeySizeValue = 128;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            try {
                SetTagLength(96);
            }
            catch (CryptographicException) {
            }
        }
        
        public override void GenerateKey() {
            SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }
        
        public override void GenerateIV() {
            SetIVBytes(CryptoHelper.GenerateRandomBytes(12));
        }
        
        public override IBlockTransform CreateAeadEncryptor(byte[] key, byte[] iv, byte[] associatedData) {
            // GetTagLength() is read once as an int here, so a later SetTagLength does not reach a
            // transform that already exists.
            object encryptor = new AeadTransforms.GcmEncryptor(key, iv, associatedData, GetTagLength());
            return ((IBlockTransform)encryptor);
        }
        
        public override IBlockTransform CreateAeadDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag) {
            object decryptor = new AeadTransforms.GcmDecryptor(key, iv, associatedData, tag, this.GetTagLength());
            return ((decryptor as IBlockTransform));
        }
        
        internal sealed class GcmState {
            
            internal IList Chunks;
            
            internal bool Finalized;
            
            internal GcmState() {
            }
        }
    }
}
