/*
 * Handles a SEQUENCE (tag 48) of an object identifier, an optional field with tag 1 (BER BOOLEAN),
 * and a bytes field. Decoding peeks at the byte after the identifier to tell whether the optional
 * field is present, and Encode writes it only when it is marked valid.
 */
namespace Asn1Codec {
  internal sealed class TrustStatusExtension : Asn1Reader {
    internal Asn1ObjectIdReader NameField = new Asn1ObjectIdReader();
    internal Asn1Reader ChainField = new Asn1Reader();
    internal Asn1BytesReader PolicyField = new Asn1BytesReader();
    /// <summary>
    /// Set once the peek has run, so that later DecodeContent calls on this instance keep the first
    /// decision.
    /// </summary>
    private bool optionalChecked = false;

    public TrustStatusExtension() {
      ExpectedTag = 48;
      ChainField.SetTag(1);
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      NameField.Encode(inner);
      if (ChainField.ReadIsValid()) {
        ChainField.Encode(inner);
      }
      PolicyField.Encode(inner);
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = NameField.Decode(data, offset);
      if (!NameField.IsComplete) {
        return offset;
      }
      if (!optionalChecked) {
        // With no byte left to peek, returns before deciding, which leaves optionalChecked false.
        if (offset >= data.Length) {
          return offset;
        }
        CheckOptionalField(data, offset);
      }
      if (ChainField.ReadIsValid()) {
        offset = ChainField.Decode(data, offset);
        if (!ChainField.IsComplete) {
          return offset;
        }
      }
      offset = PolicyField.Decode(data, offset);
      if (!PolicyField.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }

    private void CheckOptionalField(byte[] data, int offset) {
      if (ReadByte(data, offset) == 1) {
        ChainField.SetIsValid(true);
      } else {
        ChainField.SetIsValid(false);
      }
      optionalChecked = true;
    }
  }
}
