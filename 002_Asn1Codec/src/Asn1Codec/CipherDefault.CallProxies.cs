namespace Asn1Codec {
 internal sealed partial class CipherDefault {
  /// <summary>Signs with the named hash; Mono's provider takes the hash's OID only.</summary>
  internal static byte[] h<T0, T1>(T0 rsa, byte[] hash, T1 hashName, char key1, int key2) where T1 : class {
   return ((System.Security.Cryptography.RSACryptoServiceProvider)(object)rsa).SignHash(hash, System.Security.Cryptography.CryptoConfig.MapNameToOID((string)(object)hashName));
  }
 }
}
