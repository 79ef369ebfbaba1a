/*
 * Encodes and decodes a SEQUENCE of two Asn1StatusWriter values, First then Second, building the
 * content in a scratch codec and wrapping it under tag 0x30. DecodeContent reads them in that
 * order, returns at once if either is incomplete, and only then calls SkipEndOfContents. The file
 * also holds a gated accessor for a Windows Forms control's child collection and a struct of state
 * fields.
 */
namespace Asn1Codec {
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Runtime.InteropServices;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class NamedPairSequence : Asn1Reader {
    
    internal Asn1StatusWriter First = new Asn1StatusWriter();
    internal Asn1StatusWriter Second = new Asn1StatusWriter();

    public NamedPairSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      First.Encode(codec);
      Second.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// If First is incomplete, Second is never read, and the returned offset is the one
    /// First.Decode gave back.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = First.Decode(data, offset);
      if (!First.IsComplete) {
        return offset;
      }
      offset = Second.Decode(data, offset);
      if (!Second.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
    internal static System.Windows.Forms.Control.ControlCollection GetControlsCollection<T0>(T0 control, int key1, char key2) where T0 : System.Windows.Forms.Control {
      // Returns the control's Controls collection only when key1 XOR key2 equals 119; otherwise it
      // returns null.
      if ((key2 ^ key1) - 119 != 0) {
        return null;
      }
      return control.Controls;
    }
    [StructLayout(LayoutKind.Auto)]
    internal struct ContentState {
      internal JwsContext Header;
      internal ByteBuffer2 Body;
      internal ByteBuffer2 Footer;
      internal ByteBuffer2 Prefix;
      internal ByteBuffer2 Suffix;
      internal bool IsValid;
      internal ByteSource Source;
      internal long Position;
      internal bool IsFinal;
      internal StreamAdapter Cursor;
      internal bool IsClosed;
      internal int Count;
      internal bool IsDirty;
    }    
  }
}
