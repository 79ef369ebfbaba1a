using Asn1Codec;
namespace Asn1Codec
{
  /// <summary>
  /// Connection and SSL callbacks.
  /// </summary>
  public interface ProxyListener
  {
    void OnConnectionStatus(string connectionEvent, int code, string description);
    void OnConnected(int code, string description);
    void OnDisconnected(int code, string description);
    /// <summary>
    /// Accept is an array, so the handler can set an element and the caller sees it.
    /// </summary>
    void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnSslStatus(string message);
  }
}
