/*
 * Encodes and decodes a SEQUENCE (tag 0x30) of three nested parts in a fixed order: a four-field
 * sequence, a private key info block and an IP address reader. Encode builds each child into a
 * scratch codec, tags the result and hands the finished bytes to the caller's codec. DecodeContent
 * walks the same order and stops at the first child that does not complete. Two static helpers
 * make a library call only when their two key arguments match.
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
  using System.Globalization;

  internal sealed class ConfigTripleSequence : Asn1Reader {
    
    internal FourFieldSequence PrimaryBlock = new FourFieldSequence();
    internal PrivateKeyInfo SecondaryBlock = new PrivateKeyInfo();
    internal Asn1IPAddressReader TrailerBlock = new Asn1IPAddressReader();

    public ConfigTripleSequence() {
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      PrimaryBlock.Encode(codec);
      SecondaryBlock.Encode(codec);
      TrailerBlock.Encode(codec);
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    /// <summary>
    /// Each child's Decode returns the offset after what it consumed. If a child is incomplete, the
    /// method returns that offset at once, without reading later children or running
    /// SkipEndOfContents.
    /// </summary>
    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = PrimaryBlock.Decode(data, offset);
      if (!PrimaryBlock.IsComplete) {
        return offset;
      }
      offset = SecondaryBlock.Decode(data, offset);
      if (!SecondaryBlock.IsComplete) {
        return offset;
      }
      offset = TrailerBlock.Decode(data, offset);
      if (!TrailerBlock.IsComplete) {
        return offset;
      }
      return SkipEndOfContents(data, offset);
    }
    internal static Calendar GetCalendarFromCulture<T0>(T0 culture, int key1, char key2) where T0 : System.Globalization.CultureInfo {
      // Continues only when key1 XOR key2 equals 17. For example, keys 0 and 17 pass, while keys 1
      // and 17 give 16 and the method returns null.
      if ((key2 ^ key1) - 17 != 0) {
        return null;
      }
      return culture.Calendar;
    }
    internal static void ClearCredentialCache(char key1, int key2) {
      // Releases cached Kerberos credentials only when key1 XOR key2 equals 120; otherwise it does
      // nothing.
      if ((key1 ^ key2) - 120 != 0) {
        return;
      }
      nsoftware.Sys.Internal.Public.Kerberos.ReleaseCachedCredentials();
    }
  }
}
