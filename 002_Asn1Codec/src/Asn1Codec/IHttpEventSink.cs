/*
 * Declares an internal AlertSinkBase extension with ConnectionBase's twelve connection callbacks.
 * Only OnTransfer differs, taking an extra byte array. AddCookies and Authorize come from
 * AlertSinkBase, so implementations supply fourteen members in all.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface IHttpEventSink : AlertSinkBase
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

    void OnStatus(string version, int code, string description);

    void OnStartTransfer(int direction);

    /// <summary>
    /// The extra byte array named text sets this form apart from ConnectionBase and
    /// IConnectionHandler and matches ISessionListener.OnTransfer.
    /// </summary>
    void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }
}
