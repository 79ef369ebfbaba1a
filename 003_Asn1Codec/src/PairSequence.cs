/*
 * Encodes and decodes a two-element SEQUENCE, Left then Right. It uses the same scratch-codec
 * encoding and stop-on-incomplete decoding as the other fixed sequences here.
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

  internal sealed class PairSequence : Asn1Reader {
    
    internal Asn1StatusWriter Left = new Asn1StatusWriter();
    internal Asn1StatusWriter Right = new Asn1StatusWriter();

    public PairSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      Left.Encode(codec);
      Right.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// Right is read only after Left completes, and SkipEndOfContents runs only after both have
    /// completed.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = Left.Decode(data, offset);
      if (!Left.IsComplete) {
        return offset;
      }
      offset = Right.Decode(data, offset);
      if (!Right.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
  }
}
