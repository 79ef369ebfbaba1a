/*
 * Declares a public IBaseSink extension of nine callbacks. It shares OnConnected,
 * OnConnectionStatus, OnDisconnected, OnError, OnHeader, OnRedirect and OnSetCookie with
 * ConnectionBase, and adds OnDataIn and OnReadyToSend.
 */
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
  public interface ConnectionListener : IBaseSink
  {
    void OnConnected(int code, string description);
    void OnConnectionStatus(string connectionEvent, int code, string description);
    /// <summary>
    /// Unlike ISocketEventSink.OnDataIn, this form starts with an int connection id.
    /// </summary>
    void OnDataIn(int connectionId, byte[] data, bool endOfLine);
    void OnDisconnected(int code, string description);
    void OnError(int code, string description);
    void OnHeader(string field, string value);
    void OnReadyToSend();
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
  }
}
