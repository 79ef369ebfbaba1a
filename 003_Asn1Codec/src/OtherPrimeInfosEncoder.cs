/*
 * Encodes the OtherPrimeInfos list of an RSA private key as a SEQUENCE whose items must all be
 * VersionedDataSequence values. CreateLink returns a new VersionedDataSequence as the list
 * element. A gated helper closes a TextReader, and two nested classes hold buffer and range
 * fields.
 */
namespace Asn1Codec {
  using System;
  using System.IO;
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class OtherPrimeInfosEncoder : NodeListBase {
    
    public OtherPrimeInfosEncoder() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      for (int i = 0; i < Items.Count(); i++) {
        // A wrong-type item throws code 0xde before anything reaches encoder; earlier items were
        // written only to the scratch codec.
        if (!(Items.Get(i) is VersionedDataSequence)) {
          throw new OpmlException(0xde, "Type validation error in OtherPrimeInfos.");
        }
        ((VersionedDataSequence)Items.Get(i)).Encode(codec);
      }
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    protected internal override Asn1Reader CreateLink() {
      VersionedDataSequence primeInfo = new VersionedDataSequence();
      return primeInfo;
    }
    internal static void CloseReader<T0>(T0 reader, int key1, int key2) where T0 : System.IO.TextReader {
      // Closes the reader only when key1 XOR key2 equals 113; otherwise it does nothing.
      if ((key2 ^ key1) - 113 != 0) {
        return;
      }
      reader.Close();
    }
    internal sealed class SizeRecord {
      internal SizeRecord() {
      }

      internal byte[] Buffer;
      internal bool IsSet;
      internal int Position;
      internal int Length;
    }

    internal sealed class CountRecord {
      internal CountRecord() {
      }

      internal int Start;
      internal int End;
      internal bool Flag;
    }
  }
}
