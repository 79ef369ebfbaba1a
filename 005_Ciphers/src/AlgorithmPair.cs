/*
 * Encodes and parses a BER constructed element with tag 48, the SEQUENCE tag, holding two
 * bit-string elements: Primary, then Secondary. Encode and ReadValue walk the two in the same
 * order, so the read order has to stay in step with the written order.
 */
using System;
using System.Collections;

namespace Ciphers
{
  sealed class AlgorithmPair : Asn1Element
  {
    internal Asn1BitStringElement Primary = new Asn1BitStringElement();

    internal Asn1BitStringElement Secondary = new Asn1BitStringElement();

    public AlgorithmPair()
    {
      // 初始化
      Tag = 48;
    }

    public override void Encode(BerStream target)
    {
      // Both children are encoded into a scratch stream, which is then tagged and written to
      // target as one segment.
      BerStream stream = new BerStream();
      this.Primary.Encode(stream);
      Secondary.Encode(stream);
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      offset = this.Primary.ReadElement(data, offset);
      int result;
      bool done = this.Primary.IsDone;
      // If Primary is not done, the offset it reached is returned and Secondary is not touched;
      // SkipEndMarker runs only after both are done.
      if (!done)
      {
        result = offset;
      }
      else
      {
        offset = Secondary.ReadElement(data, offset);
        done = Secondary.IsDone;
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

    internal static void SetItem<T0, T1>(T0 list, int index, T1 value, int unusedA, int unusedB) where T0 : ArrayList
    {
      list[index] = value;
    }

    internal static double GetTotalMinutesValue(ref TimeSpan span, short unusedA, char unusedB)
    {
      return span.TotalMinutes;
    }
  }
}
