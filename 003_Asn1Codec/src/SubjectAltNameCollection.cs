/*
 * Encodes a SEQUENCE (tag 48) of SubjectAltNameExtension entries in list order, and CreateLink
 * yields a new SubjectAltNameExtension as the element type.
 */
namespace Asn1Codec {
  internal sealed class SubjectAltNameCollection : FilterChain {
    public SubjectAltNameCollection() {
      ExpectedTag = 48;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      for (int i = 0; i < Items.ItemCount(); i++) {
        // A single item of another type throws error 222, and nothing reaches the outer codec.
        if (!(Items.GetItemAt(i) is SubjectAltNameExtension)) {
          throw new OpmlException(222, "Type validation error in Extensions.");
        }
        ((SubjectAltNameExtension)Items.GetItemAt(i)).Encode(inner);
      }
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    protected internal override Asn1Reader CreateLink() {
      return new SubjectAltNameExtension();
    }
  }
}
