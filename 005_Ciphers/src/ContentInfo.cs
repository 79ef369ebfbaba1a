/*
 * Reads and writes a content-type wrapper: a SEQUENCE (tag 48) of an object identifier held in
 * Version, followed by optional content in Recipients, a wrapper tagged 160. When parsing, the
 * identifier text chooses which body element Recipients parses its content into. The optional byte
 * sink is passed to the bodies that accept one. Reading stops early with the offset reached
 * whenever a child is not yet done.
 */
using System;
using System.IO;

namespace Ciphers
{
  sealed class ContentInfo : Asn1Element
  {
    public const int Tag2 = 224;

    /// <summary>
    /// Stays null with the parameterless constructor. EnvelopedDataBody then passes null down to
    /// SignedDataBody and DataContent, and a DataContent with a null Handler copies content into
    /// Value.
    /// </summary>
    private IByteSink sink;

    internal TimeZoneOffsetReader Version = new TimeZoneOffsetReader();

    internal ContentWrapper Recipients = new ContentWrapper(160);

    public ContentInfo()
    {
      // 初始化
      Tag = 48;
    }

    public ContentInfo(IByteSink byteSink)
    {
      sink = byteSink;

      // 初始化
      Tag = 48;
    }

    public override void Encode(BerStream target)
    {
      BerStream stream = new BerStream();
      this.Version.Encode(stream);
      // Recipients is written only when its BER flag is set, and the reader clears that flag when
      // no content follows the identifier.
      bool skip = !Recipients.GetBer();
      if (!skip)
      {
        Recipients.Encode(stream);
      }
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      offset = this.Version.ReadElement(data, offset);
      int contentEnd, result;
      bool flag = this.Version.IsDone;
      if (!flag)
      {
        result = offset;
      }
      else
      {
        // This is the bytes the identifier used, header included; for a definite length it is
        // compared with this element's Length. For example, Length 11 with an 11-byte identifier
        // leaves nothing, so Recipients is marked absent.
        contentEnd = this.Version.HeaderLength + this.Version.Length;
        flag = !IsEndMarked;
        if (!flag)
        {
          // For an end-marked element, two bytes are needed to test for two zero bytes right after
          // the identifier, which mean no content follows. With fewer than two bytes, the read
          // returns here.
          flag = offset + 1 < data.Length;
          if (!flag)
          {
            return offset;
          }
          flag = this.ReadUnsignedByte(data, offset) != 0 || this.ReadUnsignedByte(data, offset + 1) != 0;
          if (!flag)
          {
            Recipients.SetBer(false);
          }
        }
        else
        {
          flag = contentEnd < Length;
          if (!flag)
          {
            Recipients.SetBer(false);
          }
        }
        flag = !Recipients.GetBer();
        if (!flag)
        {
          // The identifier text picks the body Recipients parses into, and ReadWithContext
          // installs that body only when Recipients has none yet. An identifier that matches none
          // of the five throws CodecException.
          flag = !ObjectStack.AreStringsEqual<string, string>(((Asn1ObjectIdElement)this.Version).OidText, "1.2.840.113549.1.7.3", 953, 967);
          if (!flag)
          {
            offset = Recipients.ReadWithContext(data, offset, new EnvelopedDataBody(sink));
          }
          else
          {
            flag = !ObjectStack.AreStringsEqual<string, string>(((Asn1ObjectIdElement)this.Version).OidText, "1.2.840.113549.1.7.2", 811, 853);
            if (!flag)
            {
              offset = Recipients.ReadWithContext(data, offset, new SignedDataSequence(sink));
            }
            else
            {
              flag = !ObjectStack.AreStringsEqual<string, string>(((Asn1ObjectIdElement)this.Version).OidText, "1.2.840.113549.1.7.1", 476, 418);
              if (!flag)
              {
                offset = Recipients.ReadWithContext(data, offset, new DataContent(sink));
              }
              else
              {
                flag = !ObjectStack.AreStringsEqual<string, string>(((Asn1ObjectIdElement)this.Version).OidText, "1.2.840.113549.1.9.16.1.9", 388, 506);
                if (!flag)
                {
                  offset = Recipients.ReadWithContext(data, offset, new ContentInfoSequence(sink));
                }
                else
                {
                  flag = !ObjectStack.AreStringsEqual<string, string>(((Asn1ObjectIdElement)this.Version).OidText, "1.2.840.113549.1.7.6", 710, 696);
                  if (!flag)
                  {
                    offset = Recipients.ReadWithContext(data, offset, new ExtensionSequence());
                  }
                  else
                  {
                    throw new CodecException(Tag2, MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Unrecognized Content-Type object identifier ", ((Asn1ObjectIdElement)this.Version).OidText, 949, 974));
                  }
                }
              }
            }
          }
        }
        // An absent Recipients counts as finished; a present one must be done before the end
        // marker is skipped.
        flag = !Recipients.GetBer() || Recipients.IsDone;
        if (!flag)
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

    internal static void SetAttributes<T0>(T0 info, FileAttributes attributes, short unusedA, char unusedB) where T0 : FileSystemInfo
    {
      info.Attributes = attributes;
    }

    internal static DateTime FromFileTimeValue(long fileTime, int unusedA, short unusedB)
    {
      return DateTime.FromFileTime(fileTime);
    }
  }
}
