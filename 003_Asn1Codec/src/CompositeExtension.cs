/*
 * Encodes and decodes a SEQUENCE (tag 48) of three children: an EmptyField, a TimeZoneOffsetReader
 * and a ContentInfoCodec. Encode writes them in that order into a nested codec and then wraps
 * them. DecodeContent reads them in the same order and stops at the first child that is
 * incomplete.
 */
namespace Asn1Codec {
  internal sealed class CompositeExtension : Asn1Reader {
    internal EmptyField NameField = new EmptyField();
    internal TimeZoneOffsetReader TimeZoneField = new TimeZoneOffsetReader();
    internal ContentInfoCodec ValueField = new ContentInfoCodec();

    public CompositeExtension() {
      ExpectedTag = 48;
    }

    /// <summary>
    /// Only ValueField takes the handler; the other two fields keep their defaults.
    /// </summary>
    public CompositeExtension(IBlockHandler handler) {
      ExpectedTag = 48;
      ValueField = new ContentInfoCodec(handler);
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      NameField.Encode(inner);
      TimeZoneField.Encode(inner);
      ValueField.Encode(inner);
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = NameField.Decode(data, offset);
      if (!NameField.IsComplete) {
        return offset;
      }
      offset = TimeZoneField.Decode(data, offset);
      if (!TimeZoneField.IsComplete) {
        return offset;
      }
      offset = ValueField.Decode(data, offset);
      if (!ValueField.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
  }
}
