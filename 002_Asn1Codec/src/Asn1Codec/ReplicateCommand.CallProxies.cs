namespace Asn1Codec {
  public partial class ReplicateCommand {
    /// <summary>Call proxy: raw RSA encryption of a value.</summary>
    internal static byte[] EncryptWithRsa<T0>(T0 rsa, byte[] data, int key1, int key2) {
      return ((System.Security.Cryptography.RSA)(object)rsa).EncryptValue(data);
    }
  }
}
