/*
 * Wraps CryptoStreamProcessor, passing 10 to its base constructor and adding nothing else.
 */
namespace Asn1Codec {
 internal sealed partial class CipherDefault : CryptoStreamProcessor {
 #region Constructors
  public CipherDefault(object abc, object cipherObject) : base(abc, cipherObject, 10) {
  }
 #endregion
 }
}
