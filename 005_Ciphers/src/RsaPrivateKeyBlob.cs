/*
 * Reads an RSA private key from a packet buffer in a fixed order. A 32-bit value is skipped first.
 * Then come the public exponent, private exponent, modulus, coefficient, q and p, each read
 * through ReadBits.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
  internal sealed class RsaPrivateKeyBlob : RsaKeyBase
  {
    public RsaPrivateKeyBlob(byte[] e, string g)
    {
      try
      {
        object i = new PacketBuffer(e);
        ((PacketBuffer)i).ReadInt32();
        PublicExponent = new CipherKey(1, (i as PacketBuffer).ReadBits());
        PrivateExponent = new CipherKey(1, ((PacketBuffer)i).ReadBits());
        this.Modulus = new CipherKey(1, ((PacketBuffer)i).ReadBits());
        this.Coefficient = new CipherKey(1, (i as PacketBuffer).ReadBits());
        // q is read before p, so the fifth value becomes PrimeQ and the sixth becomes PrimeP.
        PrimeQ = new CipherKey(1, (i as PacketBuffer).ReadBits());
        PrimeP = new CipherKey(1, (i as PacketBuffer).ReadBits());
      }
      catch (System.Exception)
      {
        object m = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)m);
      }
      ValidateKeyData(g);
    }
  }
}
