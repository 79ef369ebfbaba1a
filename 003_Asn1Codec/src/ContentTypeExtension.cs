/*
 * Handles a SEQUENCE (tag 48) of an object identifier followed by an optional child under tag 160,
 * the context-specific constructed [0] tag. The identifier that is read first decides which reader
 * decodes the child, so NamesField must complete before BytesField is touched.
 */
namespace Asn1Codec {
  internal sealed class ContentTypeExtension : Asn1Reader {
    internal Asn1ObjectIdReader NamesField = new Asn1ObjectIdReader();
    internal OptionalChild BytesField = new OptionalChild(160);

    public ContentTypeExtension() {
      ExpectedTag = 48;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      NamesField.Encode(inner);
      BytesField.Encode(inner);
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = NamesField.Decode(data, offset);
      if (!NamesField.IsComplete) {
        return offset;
      }
      // These two identifiers decode the child; any other has its child read as it stands, so
      // decoding goes on after it.
      if (XmlName.AreEqual(NamesField.ObjectId, "1.3.6.1.4.1.311.20.2.3", 712, 703)) {
        offset = BytesField.DecodeWithChild(data, offset, new Asn1DigestReader());
        if (!BytesField.IsComplete) {
          return offset;
        }
      } else if (XmlName.AreEqual(NamesField.ObjectId, "1.3.6.1.4.1.311.25.1", 447, 456)) {
        offset = BytesField.DecodeWithChild(data, offset, new Asn1BytesReader());
        if (!BytesField.IsComplete) {
          return offset;
        }
      } else {
        // Unlisted identifiers get a bytes reader set with SetDefinite(false) before it is handed
        // to BytesField.
        Asn1BytesReader other = new Asn1BytesReader();
        other.SetDefinite(false);
        offset = BytesField.DecodeWithChild(data, offset, other);
        if (!BytesField.IsComplete) {
          return offset;
        }
      }
      // Reached only once the child is complete, whichever branch ran.
      return SkipEndOfContents(data, offset);
    }
  }
}
