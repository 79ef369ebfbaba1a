using System.Security.Cryptography;

namespace Asn1Codec
{
  public partial class ConnectionOptions6
  {
    /// <summary>The hash of the bytes.</summary>
    internal static byte[] V<T0>(T0 algorithm, byte[] data, char key1, char key2) where T0 : HashAlgorithm
    {
      return algorithm.ComputeHash(data);
    }
  }
}
