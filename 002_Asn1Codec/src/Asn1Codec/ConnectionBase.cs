/*
 * Declares a public connection callback contract extending IBaseSink. Its twelve members also
 * appear, with the same names and parameters, in IConnectionHandler and IHttpEventSink;
 * IHttpEventSink.OnTransfer is the exception and adds a byte array.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ConnectionBase : IBaseSink
  {
    void OnConnected(int code, string description);
    void OnConnectionStatus(string connectionEvent, int code, string description);
    void OnDisconnected(int code, string description);
    void OnHeader(string field, string value);
    /// <summary>
    /// accept is an array, so an implementation can set an element that the caller reads once the
    /// call returns.
    /// </summary>
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void OnStatus(string version, int code, string description);
    void OnEndTransfer(int direction);
    void OnTransfer(int direction, long bytesTransferred, int percentDone);
    void OnStartTransfer(int direction);
    void OnError(int code, string description);
    void OnLog(int level, string message, string logType);
  }
}
