/*
 * Declares a public fifteen-callback session contract close to IConnectionHandler. It drops
 * OnConnectionStatus, adds OnTrace and OnEntry, and its OnTransfer also carries a byte array.
 */
namespace Asn1Codec
{
  public interface ISessionListener
  {
    void OnConnected(int code, string description);
    void OnDisconnected(int code, string description);
    void OnEndTransfer(int direction);
    void OnTrace(string command);
    /// <summary>
    /// size and time arrive as strings, not numbers.
    /// </summary>
    void OnEntry(string name, string size, string time, string type);
    void OnError(int code, string description);
    void OnHeader(string field, string value);
    void OnLog(int level, string message, string logType);
    /// <summary>
    /// accept is a plain bool passed by value, so an implementation cannot hand a value back
    /// through it, unlike the bool array in the other OnRedirect forms.
    /// </summary>
    void OnRedirect(string location, string method, bool accept);
    void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnSslStatus(string message);
    void OnStartTransfer(int direction);
    void OnStatus(string version, int code, string description);
    void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }
}
