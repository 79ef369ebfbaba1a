/*
 * Declares a public fourteen-callback connection contract: ConfigurationBase's twelve members plus
 * OnSslServerAuthentication and OnSslStatus, though unlike ConnectionBase it does not extend
 * IBaseSink.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IConnectionHandler
  {
    void OnConnected(int code, string description);
    void OnConnectionStatus(string connectionEvent, int code, string description);
    void OnDisconnected(int code, string description);
    void OnEndTransfer(int direction);
    void OnError(int code, string description);
    void OnHeader(string field, string value);
    void OnLog(int level, string message, string logType);
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    /// <summary>
    /// The parameters match AlertSinkBase.Authorize; accept is an array, so an implementation can
    /// set an element the caller reads after the call.
    /// </summary>
    void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnSslStatus(string message);
    void OnStartTransfer(int direction);
    void OnStatus(string version, int code, string description);
    /// <summary>
    /// ISessionListener.OnTransfer has these parameters plus a trailing byte array.
    /// </summary>
    void OnTransfer(int direction, long bytesTransferred, int percentDone);
  }
}
