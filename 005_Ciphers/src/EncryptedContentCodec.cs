/*
 * Codes an ASN.1 SEQUENCE (tag 48) of a text-segment element then an integer element, and holds
 * wrappers that set a symmetric algorithm's padding mode and delete a file by path.
 */
using System.IO;
using System.Security.Cryptography;

namespace Ciphers
{
  sealed class EncryptedContentCodec : Asn1Element
  {
    internal NumericTextSegment ContentCodec = new NumericTextSegment();
    internal Asn1IntegerElement ParamsCodec = new Asn1IntegerElement();
    public EncryptedContentCodec()
    {
      Tag = 48;
    }

    public override void Encode(BerStream stream)
    {
      // Children are encoded into a scratch stream first so the sequence length is known before
      // its tag and length are written.
      BerStream ms = new BerStream();
      ContentCodec.Encode(ms);
      ParamsCodec.Encode(ms);
      ms.SetTag(Tag);
      stream.WriteSegment(ms.BuildEncoded());
    }
    protected internal override int ReadValue(byte[] cbArr, int nLevelStartOffset)
    {
      int nCurrOffset = ContentCodec.ReadElement(cbArr, nLevelStartOffset);

      if (!ContentCodec.IsDone)
      {
        return nCurrOffset;
      }

      nCurrOffset = ParamsCodec.ReadElement(cbArr, nCurrOffset);

      if (!ParamsCodec.IsDone)
      {
        return nCurrOffset;
      }

      // Reached only when both children finished; consumes the sequence's end marker.
      nCurrOffset = SkipEndMarker(cbArr, nCurrOffset);
      return nCurrOffset;
    }
    internal static void ApplyPadding<T0>(T0 algorithm, PaddingMode padding, int seedA, char seedB) where T0 : SymmetricAlgorithm
    {
      algorithm.Padding = padding;
    }
    internal static void DeleteFile<T0>(T0 path, short seedA, int seedB) where T0 : class
    {
      File.Delete((string)(object)path);
    }
  }
}
