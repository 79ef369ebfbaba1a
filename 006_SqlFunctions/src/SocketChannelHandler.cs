/*
 * Adapts SocketChannel callbacks to a ProxiedSocketClient by forwarding each event, with its
 * arguments, to one client method.
 */
using System.Net.Sockets;
namespace SqlFunctions {
 /// <summary>
 /// The targets do not share the callbacks' names: a fault goes to HandleProxyConnected, a cancel
 /// to HandleConnectFailure, and a close to HandleSslFailure.
 /// </summary>
 internal sealed class SocketChannelHandler : SocketChannel {
  private ProxiedSocketClient client;
  public SocketChannelHandler(ProxiedSocketClient owner, System.Net.Sockets.Socket
   socket, object state) : base(owner, socket, state) { client = owner; }
  public override
   void OnFault(AuthException error) { client.HandleProxyConnected(error); }
  public override
   void OnCancel(AuthException error) { client.HandleConnectFailure(error); }
  public override
   void OnData(byte[] data, bool last) { client.
   ProcessIncomingData(data, last); }
  public override
   void OnClose(AuthException error) { client.HandleSslFailure(error); }
  public override void OnConnected()
   { client.TryStartSslSession(); }
  public override void OnDisconnected() { client.ClearCompletedFlag(); }
  public override void OnFrame
   (int code, byte[] data) { client.OnReadyData(code, data); }
 }
}
