/*
 * Wraps CryptoStreamProcessor, passing 5 to its base constructor and then setting a 128-bit key
 * size.
 */
namespace Asn1Codec {
 internal sealed class CipherBlock128 : CryptoStreamProcessor {
 #region Internal Methods

  public CipherBlock128(object object_0, object cipherObject) : base(object_0, cipherObject, 5) {
   SetKeySize(128);
  }
 #endregion
 }
}
