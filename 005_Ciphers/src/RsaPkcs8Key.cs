/*
 * Decodes an RSA private key from BER data. The data holds a leading integer, then either the
 * modulus directly or an object identifier followed by a wrapped inner key, then the remaining
 * numbers in a fixed order. Decoding errors become CodecExceptions, and ValidateKeyData then
 * builds the encoders.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal sealed class RsaPkcs8Key : RsaKeyBase
  {
    public RsaPkcs8Key(byte[] e, string g)
    {
      object i = new BerStream(e);
      int k;
      object o;
      try
      {
        ((BerStream)i).TrimToContent();
        // The leading integer is read only to step past it.
        k = (i as BerStream).ReadInteger();
      }
      catch (System.Exception)
      {
        o = "Error decoding key: password was incorrect.";
        throw new CodecException(280, o as string);
      }
      // This middle section is not inside a try, so its exceptions reach the caller unchanged.
      System.Array p = ((BerStream)i).ReadContent();
      object q, r;
      int s;
      // With flag bit 16, the element holds an object identifier and a null. If the next element
      // carries flag bit 4, it is opened as a new stream, its own leading integer is skipped, and
      // its first value is read.
      bool v = !((((BerStream)i).GetFlags() & 16) == 16);
      if (!v)
      {
        q = new BerStream((byte[])(object)p);
        r = (q as BerStream).ReadObjectIdentifier();
        ((BerStream)q).ReadNull();
        p = ((BerStream)i).ReadContent();
        v = !((((BerStream)i).GetFlags() & 4) == 4);
        if (!v)
        {
          i = new BerStream((byte[])(object)p);
          ((BerStream)i).TrimToContent();
          s = ((BerStream)i).ReadInteger();
          p = ((BerStream)i).ReadContent();
        }
      }
      // Both paths must now sit on a value carrying flag bit 2, which becomes the modulus. The
      // public exponent, private exponent, p, q, the two exponents and the coefficient follow in
      // that order.
      v = (((BerStream)i).GetFlags() & 2) == 2;
      if (!v)
      {
        o = "Unknown ASN.1 format for RSA key.";
        throw new CodecException(280, (string)o);
      }
      try
      {
        this.Modulus = new CipherKey(1, (object)p as byte[]);
        PublicExponent = new CipherKey(1, ((BerStream)i).ReadContent());
        PrivateExponent = new CipherKey(1, ((BerStream)i).ReadContent());
        PrimeP = new CipherKey(1, (i as BerStream).ReadContent());
        PrimeQ = new CipherKey(1, ((BerStream)i).ReadContent());
        ExponentP = new CipherKey(1, (i as BerStream).ReadContent());
        ExponentQ = new CipherKey(1, (i as BerStream).ReadContent());
        this.Coefficient = new CipherKey(1, ((BerStream)i).ReadContent());
      }
      catch (System.Exception)
      {
        o = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)o);
      }
      ValidateKeyData(g);
    }
  }
}
