/*
 * Encodes and decodes a SEQUENCE of three Asn1StatusWriter values, Head, Middle and Tail. Encoding
 * uses a scratch codec, and decoding walks the fields in order and stops at the first incomplete
 * one. Two gated static helpers sit alongside: one binds a socket to an endpoint, the other writes
 * an XML attribute.
 */
namespace Asn1Codec {
  using System.Net;
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Xml;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class TripleFieldSequence : Asn1Reader {
    
    internal Asn1StatusWriter Head = new Asn1StatusWriter();
    internal Asn1StatusWriter Middle = new Asn1StatusWriter();
    internal Asn1StatusWriter Tail = new Asn1StatusWriter();

    public TripleFieldSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      Head.Encode(codec);
      Middle.Encode(codec);
      Tail.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// Each Decode starts at the offset returned by the one before, so the three fields must sit
    /// back to back in data, in the order Encode writes them.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = Head.Decode(data, offset);
      if (!Head.IsComplete) {
        return offset;
      }
      offset = Middle.Decode(data, offset);
      if (!Middle.IsComplete) {
        return offset;
      }
      offset = Tail.Decode(data, offset);
      if (!Tail.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
    internal static void BindEndpoint<T0, T1>(T0 socket, T1 endPoint, int key1, short key2) where T0 : System.Net.Sockets.Socket where T1 : System.Net.EndPoint {
      // Binds only when key1 XOR key2 equals 91; otherwise it returns without touching the socket.
      if ((key2 ^ key1) - 91 != 0) {
        return;
      }
      socket.Bind(endPoint);
    }
    internal static void WriteAttributeEntry<T0, T1, T2>(T0 writer, T1 name, T2 value, int key1, char key2) where T0 : System.Xml.XmlWriter where T1 : class where T2 : class {
      // Writes the attribute only when key1 XOR key2 equals 27; name and value are cast to string
      // before the call.
      if ((key1 ^ key2) - 27 != 0) {
        return;
      }
      writer.WriteAttributeString((string) (object) name, (string) (object) value);
    }
  }
}
