using Asn1Codec;
namespace Asn1Codec
{
  /// <summary>
  /// The SNPP component's callbacks (ProxyClient2): connection status, errors, the protocol trail (direction 0 sent, 1 received, 2 status) and SSL.
  /// </summary>
  public interface ProxyListener
  {
    void OnConnectionStatus(string connectionEvent, int code, string description);
    void OnError(int code, string description);
    void OnPITrail(int direction, string message);
    /// <summary>
    /// Accept is an array, so the handler can set an element and the caller sees it.
    /// </summary>
    void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnSslStatus(string message);
  }
}
