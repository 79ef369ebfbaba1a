/*
 * Encodes and parses a SEQUENCE (tag 48) of Version, Digests and a DataContent, in that order. The
 * two constructors differ only in the content element: without a sink it is tagged 128, and with a
 * sink it is tagged 160, which is 128 with the constructed bit set. Reading stops with the offset
 * reached at the first part that is not done.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace Ciphers
{
  sealed class SignedDataBody : Asn1Element
  {
    public SignedDataBody()
    {
      // 初始化
      Tag = 48;
      Content = new DataContent();
      // SetTag overrides the 4 set by DataContent's constructor; if this content is empty, its
      // Encode writes 128 | 32, which is 160.
      Content.SetTag(128);
    }

    public SignedDataBody(IByteSink sink)
    {
      // 初始化
      Tag = 48;
      Content = new DataContent(sink);
      Content.SetTag(160);
    }

    public override void Encode(BerStream target)
    {
      BerStream stream = new BerStream();
      Version.Encode(stream);
      Digests.Encode(stream);
      Content.Encode(stream);
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      offset = Version.ReadElement(data, offset);
      int result;
      bool done = Version.IsDone;
      if (!done)
      {
        result = offset;
      }
      else
      {
        offset = Digests.ReadElement(data, offset);
        done = Digests.IsDone;
        if (!done)
        {
          result = offset;
        }
        else
        {
          // Content is read last, and only after Digests is done, because the parts follow one
          // another in the buffer.
          offset = Content.ReadElement(data, offset);
          done = Content.IsDone;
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

    internal static Match GetMatch<T0>(T0 matches, int index, short unusedA, int unusedB) where T0 : MatchCollection
    {
      return matches[index];
    }

    internal static void WriteLineValue<T0, T1>(T1 writer, T0 value, int unusedA, char unusedB) where T0 : class where T1 : TextWriter
    {
      writer.WriteLine((string)(object)value);
    }

    internal static int ReadBlock<T0>(T0 reader, byte[] buffer, int index, int count, char unusedA, short unusedB) where T0 : BinaryReader
    {
      return reader.Read(buffer, index, count);
    }

    internal static System.Data.StatementType GetStatementType<T0>(T0 args, char unusedA, short unusedB) where T0 : RowUpdatingEventArgs
    {
      return args.StatementType;
    }

    /// <summary>
    /// Assigned only in the constructors, while Version and Digests are created by their
    /// initializers.
    /// </summary>
    internal DataContent Content;

    internal TimeZoneOffsetReader Version = new TimeZoneOffsetReader();

    internal TextUtilities Digests = new TextUtilities();
  }
}
