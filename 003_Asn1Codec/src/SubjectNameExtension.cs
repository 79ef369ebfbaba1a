/*
 * Encodes and decodes a SEQUENCE (tag 48) of an EmptyField followed by a CertificateHeader,
 * written and read in that order.
 */
namespace Asn1Codec {
  internal sealed class SubjectNameExtension : Asn1Reader {
    internal EmptyField NameField = new EmptyField();
    internal CertificateHeader OidField = new CertificateHeader();

    public SubjectNameExtension() {
      ExpectedTag = 48;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      NameField.Encode(inner);
      OidField.Encode(inner);
      inner.SetTag(ExpectedTag);
      codec.WriteEncoded(inner.EncodeValue());
    }

    /// <summary>
    /// Stops at the first child left incomplete and returns the offset reached; SkipEndOfContents
    /// runs only after both children are complete.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = NameField.Decode(data, offset);
      if (!NameField.IsComplete) {
        return offset;
      }
      offset = OidField.Decode(data, offset);
      if (!OidField.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
  }
}
