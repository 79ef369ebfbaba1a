/*
 * Wraps CryptoStreamProcessor, passing 6 to its base constructor and then setting a 2048-bit key
 * size.
 */
namespace Asn1Codec {
internal sealed partial class CipherBlock2048 : CryptoStreamProcessor {
 #region Internal Methods

  public CipherBlock2048(object object_0, object cipherObject) : base(object_0, cipherObject, 6) {
   SetKeySize(2048);
  }
 #endregion
 }
}
