/*
 * Encodes and decodes a SEQUENCE (tag 48) that holds a DigestAlgorithmIdentifier followed by an
 * UnusedAsn1Type, in that fixed order both ways.
 */
namespace Asn1Codec {
  internal sealed class KerberosAuthExtension : Asn1Reader {
    internal DigestAlgorithmIdentifier SignatureField = new DigestAlgorithmIdentifier();
    internal UnusedAsn1Type ExtensionField = new UnusedAsn1Type();

    public KerberosAuthExtension() {
      ExpectedTag = 48;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      SignatureField.Encode(inner);
      ExtensionField.Encode(inner);
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    /// <summary>
    /// Each child's Decode returns the next offset. If a child is incomplete, the offset reached so
    /// far is returned and the later children are left unread.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = SignatureField.Decode(data, offset);
      if (!SignatureField.IsComplete) {
        return offset;
      }
      offset = ExtensionField.Decode(data, offset);
      if (!ExtensionField.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
  }
}
