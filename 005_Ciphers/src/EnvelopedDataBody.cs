/*
 * Encodes and parses a SEQUENCE (tag 48) of three parts in fixed order: Header, Trailer, then a
 * SignedDataBody held in Inner. The sink constructor passes its IByteSink to SignedDataBody, which
 * gives it to its DataContent, so content read through this body can go to the sink. Reading
 * returns the offset reached at the first part that is not yet done.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Ciphers
{
  sealed class EnvelopedDataBody : Asn1Element
  {
    public EnvelopedDataBody()
    {
      // 初始化
      Tag = 48;
      // Without a sink, the DataContent inside Inner keeps its content in Value.
      Inner = new SignedDataBody();
    }

    public EnvelopedDataBody(IByteSink sink)
    {
      // 初始化
      Tag = 48;
      this.Inner = new SignedDataBody(sink);
    }

    public override void Encode(BerStream target)
    {
      BerStream stream = new BerStream();
      this.Header.Encode(stream);
      Trailer.Encode(stream);
      // Inner is written last, matching the read order in ReadValue.
      this.Inner.Encode(stream);
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      offset = this.Header.ReadElement(data, offset);
      int result;
      bool done = this.Header.IsDone;
      if (!done)
      {
        result = offset;
      }
      else
      {
        offset = Trailer.ReadElement(data, offset);
        done = Trailer.IsDone;
        if (!done)
        {
          result = offset;
        }
        else
        {
          offset = this.Inner.ReadElement(data, offset);
          done = this.Inner.IsDone;
          if (!done)
          {
            result = offset;
          }
          else
          {
            offset = SkipEndMarker(data, offset);
            result = offset;
          }
        }
      }
      return result;
    }

    internal static MatchCollection MatchAll<T0, T1>(T1 input, T0 pattern, RegexOptions options, short unusedA, char unusedB) where T0 : class where T1 : class
    {
      return Regex.Matches((string)(object)input, (string)(object)pattern, options);
    }

    internal static DateTime GetExpiry<T0>(T0 certificate, char unusedA, short unusedB) where T0 : X509Certificate2
    {
      return certificate.NotAfter;
    }

    /// <summary>
    /// Unlike Header and Trailer, this field has no initializer; both constructors assign it, so it
    /// is set after either one.
    /// </summary>
    internal SignedDataBody Inner;

    internal CertificateExtensionEncoder Header = new CertificateExtensionEncoder();

    internal RdnSequenceEncoder Trailer = new RdnSequenceEncoder();

    internal sealed class PendingChunk
    {
      internal byte[] Data;

      internal long Length;
    }

    internal sealed class ContextMap
    {
      internal KeyValueMap<string, int> Index;

      internal MelmeTro.MIRORELItem Item;
    }
  }
}
