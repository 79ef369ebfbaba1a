/*
 * Builds an RSA private key from two packet buffers, reading each value as a block in order. The
 * first buffer supplies the public exponent and the modulus. The second supplies the private
 * exponent, p, q and the coefficient.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
  internal sealed partial class RsaTwoPartKey : RsaKeyBase
  {
    public RsaTwoPartKey(PacketBuffer e, PacketBuffer g, string i)
    {
      try
      {
        PublicExponent = new CipherKey(1, e.ReadBlock());
        this.Modulus = new CipherKey(1, e.ReadBlock());
        PrivateExponent = new CipherKey(1, g.ReadBlock());
        PrimeP = new CipherKey(1, g.ReadBlock());
        PrimeQ = new CipherKey(1, g.ReadBlock());
        // No exponents for p and q are read, so ValidateKeyData derives ExponentP and ExponentQ
        // before building the full private spec.
        this.Coefficient = new CipherKey(1, g.ReadBlock());
      }
      catch (System.Exception)
      {
        System.Collections.IEnumerable m = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)(object)m);
      }
      ValidateKeyData(i);
    }
  }
}
