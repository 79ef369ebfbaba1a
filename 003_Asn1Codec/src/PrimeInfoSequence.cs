/*
 * Encodes and decodes a SEQUENCE of three integers, PrimeExponent, PrimeCoefficient and
 * PrimeValue, in that fixed order. Encode writes them into a scratch codec and wraps the result in
 * tag 0x30; DecodeContent reads them back in the same order.
 */
namespace Asn1Codec {
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class PrimeInfoSequence : Asn1Reader {
    
    internal Asn1IntegerReader PrimeExponent = new Asn1IntegerReader();
    internal Asn1IntegerReader PrimeCoefficient = new Asn1IntegerReader();
    internal Asn1IntegerReader PrimeValue = new Asn1IntegerReader();

    public PrimeInfoSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      PrimeExponent.Encode(codec);
      PrimeCoefficient.Encode(codec);
      PrimeValue.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// An incomplete integer ends decoding at once. The integers after it are not touched and keep
    /// whatever values they already held.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = PrimeExponent.Decode(data, offset);
      if (!PrimeExponent.IsComplete) {
        return offset;
      }
      offset = PrimeCoefficient.Decode(data, offset);
      if (!PrimeCoefficient.IsComplete) {
        return offset;
      }
      offset = PrimeValue.Decode(data, offset);
      if (!PrimeValue.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
  }
}
