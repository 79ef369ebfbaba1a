/*
 * Wraps one inner element in an outer tag, 160 by default or the tag given. Its own ReadValue
 * consumes nothing, so the content is parsed by Inner. ReadElement creates a generic Asn1Element
 * for Inner, while ReadWithContext lets the caller supply the typed element to parse into.
 */
using System.Data.Common;
using System.Web;

namespace Ciphers
{
  sealed partial class ContentWrapper : Asn1Element
  {
    internal Asn1Element Inner = null;

    // Inner under the names the PKCS#12 and CMS writers use.
    internal Asn1Element x { get { return Inner; } set { Inner = value; } }

    internal Asn1Element Element { get { return Inner; } set { Inner = value; } }

    public ContentWrapper()
    {
      // 初始化
      Tag = 160;
    }

    public ContentWrapper(int tag)
    {
      // 初始化
      Tag = tag;
    }

    public override void Encode(BerStream target)
    {
      BerStream stream = new BerStream();
      this.Inner.Encode(stream);
      stream.SetTag(Tag);
      target.WriteSegment(stream.BuildEncoded());
    }

    public override int ReadElement(byte[] data, int offset)
    {
      int result;
      // Returns at once when already done, so calls after completion leave the offset and Inner as
      // they are.
      bool pending = !IsDone;
      if (!pending)
      {
        result = offset;
      }
      else
      {
        offset = base.ReadElement(data, offset);
        pending = !(this.Inner == null);
        if (!pending)
        {
          this.Inner = new Asn1Element();
        }

        // The end marker is skipped only once Inner reports done; otherwise the offset Inner
        // reached is returned.
        offset = this.Inner.ReadElement(data, offset);

        pending = this.Inner.IsDone;
        if (!pending)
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

    public int ReadWithContext(byte[] data, int offset, Asn1Element element)
    {
      // Unlike ReadElement, there is no IsDone check here. A passed element is ignored when Inner
      // is already set, so an existing Inner keeps receiving the bytes.
      offset = base.ReadElement(data, offset);
      int result;
      bool flag = !(this.Inner == null);
      if (!flag)
      {
        this.Inner = element;
      }

      offset = this.Inner.ReadElement(data, offset);

      flag = this.Inner.IsDone;
      if (!flag)
      {
        result = offset;
      }
      else
      {
        offset = SkipEndMarker(data, offset);
        result = offset;
      }
      return result;
    }

    protected internal override int ReadValue(byte[] data, int offset)
    {
      int result = offset;
      return result;
    }

    internal static void SetConnectionString<T0, T1>(T1 builder, T0 value, int unusedA, int unusedB) where T0 : class where T1 : DbConnectionStringBuilder
    {
      builder.ConnectionString = (string)(object)value;
    }

  }
}
