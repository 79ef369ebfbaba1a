/*
 * Encodes and decodes a SEQUENCE of four children in a fixed order: an empty field, an explicitly
 * tagged field, a public key info part and a set re-tagged as 0xa0. Encoding gathers the children
 * in a scratch codec before wrapping them. Decoding reads them back in the same order and stops at
 * the first one that does not complete. The two nested classes only hold fields.
 */
namespace Asn1Codec {
  using System;
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class FourFieldSequence : Asn1Reader {
    
    internal EmptyField Version = new EmptyField();
    internal ExplicitTagged Exponent = new ExplicitTagged();
    internal PublicKeyInfoCodec Modulus = new PublicKeyInfoCodec();
    internal SetOfWriter Length2 = new SetOfWriter();

    public FourFieldSequence() {
      this.ExpectedTag = 0x30;
      // 0xa0 is the context-specific constructed tag [0]. The fourth child is read and written
      // under [0], overriding the tag it would otherwise carry.
      this.Length2.ExpectedTag = 0xa0;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      Version.Encode(codec);
      Exponent.Encode(codec);
      Modulus.Encode(codec);
      Length2.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// The order here must match Encode; if only one side were reordered, bytes produced by Encode
    /// would no longer decode.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = Version.Decode(data, offset);
      if (!Version.IsComplete) {
        return offset;
      }
      offset = Exponent.Decode(data, offset);
      if (!Exponent.IsComplete) {
        return offset;
      }
      offset = Modulus.Decode(data, offset);
      if (!Modulus.IsComplete) {
        return offset;
      }
      offset = Length2.Decode(data, offset);
      if (!Length2.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
    internal sealed class CharBuffer {
      internal CharBuffer() {
      }

      internal char[] Characters;
    }

    internal sealed class NodeContext {
      internal NodeContext() {
      }

      internal TextValue Context;
      internal ByteBuffer2 Node;
      internal ByteBuffer2 Parent;
    }
  }
}
