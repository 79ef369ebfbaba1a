/*
 * Encodes a PrivateKeyAttributes list as a SEQUENCE of EncryptedKeyInfo items and rejects any
 * other item type with code 0xde. CreateLink supplies a new EncryptedKeyInfo as the list element.
 * A gated helper reads the server name from an HttpWorkerRequest.
 */
namespace Asn1Codec {
  using System;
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

  internal sealed class PrivateKeyInfoEncoder : FilterChain {
    
    public PrivateKeyInfoEncoder() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      for (int i = 0; i < Items.Count(); i++) {
        // Encoding stops at the first item of the wrong type. Since WriteEncoded runs only after
        // the loop, encoder receives nothing in that case.
        if (!(Items.Get(i) is EncryptedKeyInfo)) {
          throw new OpmlException(0xde, "Type validation error in PrivateKeyAttributes.");
        }
        ((EncryptedKeyInfo)Items.Get(i)).Encode(codec);
      }
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    protected internal override Asn1Reader CreateLink() {
      EncryptedKeyInfo keyInfo = new EncryptedKeyInfo();
      return keyInfo;
    }
    internal static string ReadServerName<T0>(T0 request, short key1, char key2) where T0 : System.Web.HttpWorkerRequest {
      // Returns GetServerName only when key1 XOR key2 equals 3; otherwise it returns null.
      if ((key2 ^ key1) - 3 != 0) {
        return null;
      }
      return request.GetServerName();
    }
    [StructLayout(LayoutKind.Auto)]
    internal struct ByteRecord {
      internal byte[] Bytes;
      internal int Index;
    }
  }
}
