/*
 * Codes an ASN.1 SET (tag 49) of TimeAttributeValue children; CreateItem supplies a new
 * TimeAttributeValue for each child the base creates.
 */
using System;

namespace Ciphers {
  sealed partial class Pkcs12AttributeSet : SegmentGroup {
    public Pkcs12AttributeSet() {
      Tag = 49;
    }

    public override void Encode(BerStream stream) {
      BerStream ms = new BerStream();
      int i = 0;
      while (i < Children.Y()) {
        // A child of any other type aborts encoding with a CodecException before anything reaches
        // the output stream.
        bool isAttribute = Children.x(i) is TimeAttributeValue;
        if (!isAttribute) {
          throw new CodecException(222, "Type validation error in PKCS12AttrSet.");
        }
        ((TimeAttributeValue)Children.x(i)).Encode(ms);
        i++;
      }
      ms.SetTag(Tag);
      stream.WriteSegment(ms.BuildEncoded());
    }

    protected internal override Asn1Element CreateItem() {
      return new TimeAttributeValue();
    }
  }
}
