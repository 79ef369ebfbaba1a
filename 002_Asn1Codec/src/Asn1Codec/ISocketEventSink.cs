/*
 * Declares an internal AlertSinkBase extension with six socket callbacks. All of them except
 * OnDataIn match ConnectionListener's forms; OnDataIn has no connection id.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface ISocketEventSink : AlertSinkBase
  {
    void OnConnected(int code, string description);

    void OnConnectionStatus(string connectionEvent, int code, string description);

    void OnDataIn(byte[] data, bool endOfLine);

    void OnDisconnected(int code, string description);

    void OnError(int code, string description);

    void OnReadyToSend();
  }
}
