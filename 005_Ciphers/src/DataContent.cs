/*
 * Holds octet-string content (tag 4) that either collects in Value or, when an IByteSink is given,
 * is streamed to it. ReadValue handles three layouts: end-marked content made of chunks,
 * definite-length content fully in the buffer (primitive or chunked), and definite content split
 * across calls, which only a sink can take.
 */
using System;

namespace Ciphers
{
  sealed class DataContent : NumericTextSegment
  {
    internal IByteSink Handler = null;

    internal int Consumed = 0;

    public DataContent()
    {
      // 初始化
      Tag = 4;
    }

    public DataContent(IByteSink sink)
    {
      // 初始化
      Tag = 4;

      Handler = sink;
      Consumed = 0;
    }

    public override void Encode(BerStream target)
    {
      // Empty content is written as a constructed header with indefinite length and no chunks;
      // with Tag 4, Tag | 32 is 36.
      bool hasValue = !(Value.Length == 0);
      if (!hasValue)
      {
        BerStream stream = new BerStream();
        stream.SetUseDefiniteLength(false);
        stream.SetTag(Tag | 32);
        target.WriteSegment(stream.BuildEncoded());

        return;
      }

      base.Encode(target);
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      int next;
      byte[] previous;
      if (IsEndMarked)
      {
        while (!IsDone)
        {
          // IsComplete is cleared before each chunk header. If ReadHeader leaves it false, the
          // header was partial, so IsComplete is restored and the offset of that chunk header is
          // returned.
          IsComplete = false;
          next = ReadHeader(data, offset);
          IsEndMarked = true;
          if (IsDone)
          {
            break;
          }
          if (!IsComplete)
          {
            IsComplete = true;
            return offset;
          }
          if (Identifier <= 0 || !(next + Length < data.Length))
          {
            return offset;
          }
          if (Handler != null)
          {
            Handler.WriteBytes(data, next, Length);
          }
          else
          {
            // Appending copies the old Value into a larger array: 3 stored bytes plus a 5-byte
            // chunk give an 8-byte Value.
            previous = Asn1Codec.PemEncodingHelper.CloneBytes(Value);
            Value = new byte[previous.Length + Length];
            Array.Copy(previous, 0, Value, 0, previous.Length);
            Array.Copy(data, next, Value, previous.Length, Length);
          }
          offset = next + Length;
        }
      }
      else if (IsComplete && offset + Length <= data.Length)
      {
        if ((Identifier & 32) == 32)
        {
          int end = offset + Length;
          while (!IsDone && offset < end)
          {
            IsComplete = false;
            next = ReadHeader(data, offset);
            if (IsDone || next > end)
            {
              break;
            }
            if (!IsComplete)
            {
              IsComplete = true;
              break;
            }
            if (Identifier <= 0 || next + Length > data.Length)
            {
              break;
            }
            if (Handler != null)
            {
              Handler.WriteBytes(data, next, Length);
            }
            else
            {
              previous = Asn1Codec.PemEncodingHelper.CloneBytes(Value);
              Value = new byte[previous.Length + Length];
              Array.Copy(previous, 0, Value, 0, previous.Length);
              Array.Copy(data, next, Value, previous.Length, Length);
            }
            offset = next + Length;
          }
          // Chunked definite content is marked done and returns its end offset directly, without
          // calling SkipEndMarker.
          IsDone = true;
          return end;
        }
        if (Handler != null)
        {
          Handler.WriteBytes(data, offset, Length);
        }
        else
        {
          Value = Asn1Codec.PemEncodingHelper.CopyRange(data, offset, Length);
        }
        offset += Length;
      }
      else
      {
        if (!IsComplete || Handler == null)
        {
          return offset;
        }
        // Consumed carries progress across calls. With Length 100, a call that writes 40 bytes
        // returns with Consumed at 40, and later calls continue until Consumed reaches 100.
        int count = SpecialFolderEntry.Minimum(Length - Consumed, data.Length - offset, 506, 493);
        Handler.WriteBytes(data, offset, count);
        offset += count;
        Consumed += count;
        if (Consumed < Length)
        {
          return offset;
        }
      }
      offset = SkipEndMarker(data, offset);
      return offset;
    }
  }
}
