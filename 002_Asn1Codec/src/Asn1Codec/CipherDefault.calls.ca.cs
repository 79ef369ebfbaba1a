namespace Asn1Codec {
 internal sealed partial class CipherDefault {
  internal static byte[] h<T0, T1>(T0 rsa, byte[] hash, T1 hashName, char key1, int key2) where T1 : class {
   return ((System.Security.Cryptography.RSACryptoServiceProvider)(object)rsa).SignHash(hash, (string)(object)hashName);
  }
 }
}
