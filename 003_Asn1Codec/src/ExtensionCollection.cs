/*
 * Encodes a SEQUENCE (tag 48) of TrustStatusExtension items in list order, and CreateLink supplies
 * a fresh TrustStatusExtension as the element type. An empty list encodes as an empty SEQUENCE.
 */
namespace Asn1Codec {
  internal sealed class ExtensionCollection : FilterChain {
    public ExtensionCollection() {
      ExpectedTag = 48;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      for (int i = 0; i < Items.ItemCount(); i++) {
        // One wrong item throws error 222, and nothing reaches the outer codec.
        if (!(Items.GetItemAt(i) is TrustStatusExtension)) {
          throw new OpmlException(222, "Type validation error in Extensions.");
        }
        ((TrustStatusExtension)Items.GetItemAt(i)).Encode(inner);
      }
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    protected internal override Asn1Reader CreateLink() {
      return new TrustStatusExtension();
    }
  }
}
