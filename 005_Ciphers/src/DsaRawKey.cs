/*
 * Decodes a DSA public key from BER data. The data holds the domain parameters p, q and g,
 * optionally behind an object identifier, followed by the public value, which may sit inside a
 * wrapper whose first byte is dropped. No private value is read, so ValidateDsaKeyData builds only
 * the public encoder and leaves NativeKey null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
  internal sealed partial class DsaRawKey : DsaKeyBase
  {
    internal DsaRawKey(byte[] e, string g)
    {
      object i, l;
      System.Array m;
      System.Collections.Generic.IEnumerable<char> p;
      try
      {
        i = new BerStream(e);
        l = (BerStream)i;
        m = null;
        try
        {
          (i as BerStream).TrimToContent();
          m = (i as BerStream).ReadContent();
        }
        catch (System.Exception)
        {
          p = "Error decoding key: password was incorrect.";
          throw new CodecException(280, (object)p as string);
        }

        object q;
        System.ICloneable r;
        int t;
        // With flag bit 16, the first element holds an object identifier followed by the parameter
        // sequence, and l switches to that inner stream to read p, q and g.
        bool v = !((((BerStream)i).GetFlags() & 16) == 16);
        if (!v)
        {
          q = new BerStream((byte[])(object)m);
          r = ((BerStream)q).ReadObjectIdentifier();
          l = new BerStream((q as BerStream).ReadContent());
          m = (l as BerStream).ReadContent();
        }
        v = (((BerStream)l).GetFlags() & 2) == 2;
        if (!v)
        {
          p = "Unknown ASN.1 format for DSA key.";
          throw new CodecException(280, (string)(object)p);
        }
        this.PrimeP = new CipherKey(1, (object)m as byte[]);
        PrimeQ = new CipherKey(1, (l as BerStream).ReadContent());
        Generator = new CipherKey(1, ((BerStream)l).ReadContent());
        m = ((BerStream)i).ReadContent();
        // When flag bits 1 and 2 are both set, the first byte is kept in t. The remaining bytes
        // are then parsed as a new stream, whose first value becomes the public value.
        v = !(((i as BerStream).GetFlags() & 3) == 3);
        if (!v)
        {
          t = ((byte[])(object)m)[0];
          i = new BerStream(Asn1Codec.PemEncodingHelper.CopyRange((byte[])(object)m, 1, ((byte[])(object)m).Length - 1));
          m = (i as BerStream).ReadContent();
        }
        // The value reached must carry flag bit 2; otherwise the layout is rejected.
        v = ((i as BerStream).GetFlags() & 2) == 2;
        if (!v)
        {
          p = "Unknown ASN.1 format for DSA key.";
          throw new CodecException(280, (object)p as string);
        }
        PublicValue = new CipherKey(1, (byte[])(object)m);
      }
      catch (System.Exception)
      {
        // Every exception above, including the format errors thrown inside the try, is reported
        // with this one message.
        p = "Error decoding key: password was incorrect.";
        throw new CodecException(280, (object)p as string);
      }
      this.ValidateDsaKeyData(g);
    }
    internal static void CloseReader<T0>(T0 reader, int key1, int key2) where T0 : System.IO.TextReader
    {
        reader.Close();
    }

  }
}
