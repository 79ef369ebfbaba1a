/*
 * Encodes an ExtKeyUsage list as a SEQUENCE of object identifiers and checks each item's type
 * before writing it. CreateLink returns a fresh object identifier reader as the list's element
 * type. The file also has a gated resource-stream helper and three plain data holders.
 */
namespace Asn1Codec {
  using System;
  using System.IO;
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Runtime.InteropServices;
  using System.Web;
  using System.Reflection;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class ExtKeyUsageEncoder : NodeListBase {
    
    public ExtKeyUsageEncoder() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      // Items are written in index order into a scratch codec.
      for (int i = 0; i < Items.Count(); i++) {
        if (!(Items.Get(i) is Asn1ObjectIdReader)) {
          // The first item that is not an object identifier stops encoding with code 0xde. Because
          // WriteEncoded runs only after the loop, encoder receives nothing in that case.
          throw new OpmlException(0xde, "Type validation error in ExtKeyUsage.");
        }
        ((Asn1ObjectIdReader)Items.Get(i)).Encode(codec);
      }
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    protected internal override Asn1Reader CreateLink() {
      Asn1ObjectIdReader reader = new Asn1ObjectIdReader();
      return reader;
    }

    internal static System.IO.Stream OpenManifestStream<T0, T1>(T0 assembly, T1 resourceName, char key1, char key2) where T0 : System.Reflection.Assembly where T1 : class {
      // Opens the named manifest resource only when key1 XOR key2 equals 9; resourceName is cast
      // to string first.
      if ((key2 ^ key1) - 9 != 0) {
        return null;
      }
      return assembly.GetManifestResourceStream((string) (object) resourceName);
    }

    internal sealed class EntryBuffer {
      internal EntryBuffer() {
      }

      internal int Offset;
      internal string Name;
      internal byte[] Data;
    }

    /// <summary>
    /// LayoutKind.Auto lets the runtime reorder these fields, so the struct has no fixed memory
    /// layout for interop.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct NameParts {
      internal string Country;
      internal string State;
      internal string City;
      internal string Street;
      internal string PostalCode;
      internal bool IsValid;
    }

    [StructLayout(LayoutKind.Auto)]
    internal struct TimeRecord {
      internal bool IsUtc;
      internal long Ticks;
      internal int SequenceNumber;
    }
  }
}
