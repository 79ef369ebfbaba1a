/*
 * Decodes a DSA private key from BER data. The data holds a leading integer, then the domain
 * parameters p, q and g (optionally behind an object identifier), then the private value,
 * optionally preceded by a public value. ValidateDsaKeyData then checks the collected values and
 * builds the encoders.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal sealed class DsaAsn1Key : DsaKeyBase
  {
    internal DsaAsn1Key(byte[] e, string g)
    {
      object i, l;
      int m;
      object p;
      try
      {
        i = new BerStream(e);
        l = i as BerStream;
        try
        {
          (i as BerStream).TrimToContent();
          // The leading integer is read only to step past it, and its value is not used
          // afterwards.
          m = (i as BerStream).ReadInteger();
        }
        catch (System.Exception)
        {
          p = "Error decoding key: password was incorrect.";
          throw new CodecException(280, p as string);
        }
        System.Array q = ((BerStream)i).ReadContent();
        object r;
        System.IComparable<string> t;
        // When the element after the integer carries flag bit 16, it holds an object identifier
        // and then the parameter sequence. In that case l moves to the inner sequence, so p, q and
        // g are read from there instead of from i.
        bool v = !(((i as BerStream).GetFlags() & 16) == 16);
        if (!v)
        {
          r = new BerStream((byte[])(object)q);
          t = ((BerStream)r).ReadObjectIdentifier();
          l = new BerStream(((BerStream)r).ReadContent());
          q = (l as BerStream).ReadContent();
        }
        // The value taken as p must carry flag bit 2. Any other layout is rejected.
        v = (((BerStream)l).GetFlags() & 2) == 2;
        if (!v)
        {
          p = "Unknown ASN.1 format for DSA key.";
          throw new CodecException(280, (string)p);
        }
        this.PrimeP = new CipherKey(1, (object)q as byte[]);
        PrimeQ = new CipherKey(1, ((BerStream)l).ReadContent());
        Generator = new CipherKey(1, ((BerStream)l).ReadContent());
        q = (i as BerStream).ReadContent();
        // A value carrying flag bit 4 is opened as a new stream, and its first inner element is
        // used instead.
        v = !(((i as BerStream).GetFlags() & 4) == 4);
        if (!v)
        {
          i = new BerStream((object)q as byte[]);
          q = (i as BerStream).ReadContent();
        }
        v = ((i as BerStream).GetFlags() & 2) == 2;
        if (!v)
        {
          p = "Unknown ASN.1 format for DSA key.";
          throw new CodecException(280, p as string);
        }
        // If more data follows, the value just read is the public value and the next one is the
        // private value. Otherwise the single value is the private value, and ValidateDsaKeyData
        // derives the public value.
        v = !(i as BerStream).HasMoreData();
        if (!v)
        {
          PublicValue = new CipherKey(1, (object)q as byte[]);
          q = (i as BerStream).ReadContent();
          v = ((i as BerStream).GetFlags() & 2) == 2;
          if (!v)
          {
            p = "Unknown ASN.1 format for DSA key.";
            throw new CodecException(280, (string)p);
          }
        }
        PrivateValue = new CipherKey(1, (byte[])(object)q);
      }
      catch (System.Exception)
      {
        // This catch also takes the format CodecExceptions thrown inside the try, so callers only
        // ever see this one message.
        p = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (string)p);
      }
      this.ValidateDsaKeyData(g);
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct DsaKeyHeader
    {
      internal ObjectList Algorithm;
      internal Crc32Checksum Parameters;
    }
  }
}
