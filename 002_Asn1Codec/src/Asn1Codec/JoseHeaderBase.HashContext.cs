namespace Asn1Codec {
 internal abstract partial class JoseHeaderBase {
  /// <summary>
  /// Holds a hash algorithm together with a secret and a flag recording whether it has been set.
  /// </summary>
  internal sealed class HashContext {
  #region Fields
   internal System.Security.Cryptography.HashAlgorithm hasher;

   internal BigNumber secret;

   internal bool isSet;
  #endregion
  #region Constructors
   internal HashContext() { }
  #endregion
  }
 }
}
