/*
 * Encodes a three-part SEQUENCE: the integer 0, an algorithm sequence holding the EC public key
 * OID and the OID in Label, and then the key data. Encoding is the only operation this class
 * provides.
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

  internal sealed class EncodedStringSequence : Asn1Reader {
    
    internal byte[] EncodedBytes;
    internal string Label;

    public EncodedStringSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec algorithm = new BerCodec();
      algorithm.BeginSequence();
      algorithm.WriteObjectIdentifier(CryptoEngine.EcPublicKeyOid);
      algorithm.WriteObjectIdentifier(Label);
      BerCodec key = new BerCodec();
      key.BeginSequence();
      key.WriteInteger(1);
      // Tag 4 is the universal OCTET STRING tag. EncodedBytes goes into an octet string inside an
      // inner sequence that starts with the integer 1.
      key.WriteBytesWithTag(EncodedBytes, 4);
      BerCodec outer = new BerCodec();
      outer.BeginSequence();
      outer.WriteInteger(0);
      outer.WriteEncoded(algorithm.EncodeValue());
      // The inner key sequence's bytes are wrapped in a further octet string (tag 4) rather than
      // placed directly in the outer sequence.
      outer.WriteBytesWithTag(key.GetEncodedBytes(), 4);
      encoder.WriteEncoded(outer.EncodeValue());
    }
  }
}
