/*
 * Builds a public-only RSA key from a packet buffer that the caller has already positioned. It
 * reads the public exponent and then the modulus, each as a block.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
using PacketBuffer = Asn1Codec.PacketBuffer;
using ValuePair = Asn1Codec.ObjectPair;

namespace Ciphers
{
  internal sealed partial class RsaPublicKeyBlob : RsaKeyBase
  {
    public RsaPublicKeyBlob(PacketBuffer e, string g)
    {
      try
      {
        // The buffer e is advanced by two blocks and is not reset, so the caller sees it past
        // these values.
        PublicExponent = new CipherKey(1, e.ReadBlock());
        this.Modulus = new CipherKey(1, e.ReadBlock());
      }
      catch (System.Exception)
      {
        System.IComparable<string> k = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (object)k as string);
      }
      ValidateKeyData(g);
    }
  }
}
