/*
 * Holds integer codes for the codec's states and events, plus a string-join helper gated by two
 * keys. TypeValidationFailed (0xde) has the same value as the literal code the list encoders pass
 * to OpmlException when an element has the wrong type.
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

  internal sealed class ErrorCodes3 {
    public const int ResultPending = 0x8f;
    public const int ResultReady = 0x90;
    public const int ParseStarted = 0xdd;
    public const int TypeValidationFailed = 0xde;
    public const int CursorStart = 0x10e;
    public const int CursorEnd = 0x10f;
    public const int ReadStarted = 0x110;
    public const int ReadEnded = 0x111;
    public const int WriteStarted = 0x112;
    public const int WriteEnded = 0x113;
    public const int FlushStarted = 0x114;
    public const int SeekStarted = 0x117;
    public const int SeekEnded = 0x118;
    /// <summary>
    /// SeekPosition has the same value as SeekEnded (0x118), so a switch on these codes cannot tell
    /// them apart.
    /// </summary>
    public const int SeekPosition = 0x118;
    public const int RewindStarted = 0x119;
    public const int RewindEnded = 0x11a;
    public const int ResetStarted = 0x11b;
    /// <summary>
    /// ResetEnded has the same value as ResetStarted (0x11b).
    /// </summary>
    public const int ResetEnded = 0x11b;
    public const int LockStarted = 0x11c;
    public const int LockEnded = 0x11d;
    public const int UnlockStarted = 0x11e;
    public const int UnlockEnded = 0x11f;
    /// <summary>
    /// FlushEnded (0x120) is not next to FlushStarted (0x114), and the list skips 0x115 and 0x116.
    /// </summary>
    public const int FlushEnded = 0x120;
    public const int CloseStarted = 0x121;
    public const int CloseEnded = 0x122;
    public const int DisposeStarted = 0x123;

    public ErrorCodes3() {
    }
    internal static string JoinStrings<T0, T1, T2, T3>(T0 first, T2 second, T3 third, T1 fourth, int key1, short key2) where T0 : class where T1 : class where T2 : class where T3 : class {
      // Joins the four arguments only when key1 XOR key2 equals 101; otherwise it returns null.
      // Each argument is cast to string, so an argument that is not a string throws
      // InvalidCastException.
      if ((key1 ^ key2) - 101 != 0) {
        return null;
      }
      return string.Concat((string) (object) first, (string) (object) second, (string) (object) third, (string) (object) fourth);
    }
  }
}
