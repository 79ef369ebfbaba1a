/*
 * Encodes and parses a SEQUENCE (tag 48) of two time elements, Left then Right, written and read
 * in that order. ReadValue returns the offset reached as soon as either element is not done, and
 * skips the end marker only after both are.
 */
using IMetadataHandler = Asn1Codec.DateBound;
using AnnotationSource = Asn1Codec.FeedElement;
namespace Ciphers
{
  sealed class DigestAlgorithms : Asn1Element
  {
    public DigestAlgorithms()
    {
      // 初始化
      Tag = 48;
    }

    public override void Encode(BerStream target)
    {
      // Both times are encoded into a scratch stream, which is then tagged and written to target
      // as one segment.
      BerStream stream = new BerStream();
      this.Left.Encode(stream);
      Right.Encode(stream);
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      offset = this.Left.ReadElement(data, offset);
      int result;
      bool done = this.Left.IsDone;
      if (!done)
      {
        result = offset;
      }
      else
      {
        offset = Right.ReadElement(data, offset);
        done = Right.IsDone;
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
      return result;
    }

    internal Asn1TimeElement Left = new Asn1TimeElement();

    internal Asn1TimeElement Right = new Asn1TimeElement();

    // the validity times under the names the certificate code uses: Left is not-before, Right not-after
    internal Asn1TimeElement I { get { return Left; } set { Left = value; } }

    internal Asn1TimeElement T { get { return Right; } set { Right = value; } }

    internal Asn1TimeElement NotBefore { get { return Left; } set { Left = value; } }

    internal Asn1TimeElement NotAfter { get { return Right; } set { Right = value; } }

    internal sealed class AlgorithmEntry
    {
      internal string Oid;

      internal AnnotationSource Parameters;

      internal IMetadataHandler Digest;
    }
  }
}
