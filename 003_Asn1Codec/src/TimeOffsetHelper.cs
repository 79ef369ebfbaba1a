/*
 * Provides one gated helper that adds a millisecond offset to a DateTime; the class adds nothing
 * else to Asn1BytesReader.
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

  internal sealed class TimeOffsetHelper : Asn1BytesReader {
    
    public TimeOffsetHelper() {
    }
    internal static System.DateTime AddOffset(ref System.DateTime value, double milliseconds, char key1, char key2) {
      // The offset is added only when key1 XOR key2 equals 80; otherwise default(DateTime) is
      // returned. value is passed by ref but stays unchanged, since AddMilliseconds returns a new
      // DateTime.
      if ((key2 ^ key1) - 80 != 0) {
        return default(DateTime);
      }
      return value.AddMilliseconds(milliseconds);
    }
  }
}
