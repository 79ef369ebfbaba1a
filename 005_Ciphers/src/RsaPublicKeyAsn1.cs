/*
 * Decodes an RSA public key from BER data. It accepts either the bare key sequence or one preceded
 * by an object identifier and a null, whose key data may sit in a wrapper with a leading byte.
 * Both layouts end at the modulus followed by the public exponent, which ValidateKeyData turns
 * into a public encoder.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal sealed class RsaPublicKeyAsn1 : RsaKeyBase
  {
    public RsaPublicKeyAsn1(byte[] e, string g)
    {
      object i = new BerStream(e);
      System.Array k = null;
      System.IEquatable<string> o;
      try
      {
        ((BerStream)i).TrimToContent();
        k = ((BerStream)i).ReadContent();
      }
      catch (System.Exception)
      {
        o = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)(object)o);
      }
      object p;
      System.IEquatable<string> q;
      int r;
      // With flag bit 16, the first element holds an object identifier and a null, and the key
      // data is the next element of the outer stream.
      bool t = !((((BerStream)i).GetFlags() & 16) == 16);
      if (!t)
      {
        p = new BerStream((object)k as byte[]);
        q = (p as BerStream).ReadObjectIdentifier();
        ((BerStream)p).ReadNull();
        k = (i as BerStream).ReadContent();
      }
      // When flag bits 1 and 2 are both set, the first byte is set aside and the remaining bytes
      // are parsed as a new stream.
      t = !((((BerStream)i).GetFlags() & 3) == 3);
      if (!t)
      {
        r = ((object)k as byte[])[0];
        i = new BerStream(Asn1Codec.PemEncodingHelper.CopyRange((byte[])(object)k, 1, ((byte[])(object)k).Length - 1));
        (i as BerStream).TrimToContent();
        k = ((BerStream)i).ReadContent();
      }
      // The value reached must carry flag bit 2. It becomes the modulus, and the next value
      // becomes the public exponent.
      t = ((i as BerStream).GetFlags() & 2) == 2;
      if (!t)
      {
        o = "Unknown ASN.1 format for RSA key.";
        throw new CodecException(280, (string)(object)o);
      }
      try
      {
        this.Modulus = new CipherKey(1, (byte[])(object)k);
        PublicExponent = new CipherKey(1, (i as BerStream).ReadContent());
      }
      catch (System.Exception)
      {
        o = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)(object)o);
      }
      ValidateKeyData(g);
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct KeyLayout
    {
      internal int Tag;
      internal int[] Values;
      internal int Length;
    }
  }
}
