namespace Asn1Codec {
 internal abstract partial class JoseHeaderBase {
  /// The cty, jwk and x5c buffers.
  private AesGcmCipher.AesGcmDecryptor.GcmDecryptState izn;
 }
}
