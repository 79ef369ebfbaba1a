/*
 * Declares a public two-callback contract; ConfigSource declares the same parameter lists under
 * names prefixed with Raise.
 */
namespace Asn1Codec
{
  public interface EventSinkBase2
  {
    void OnMessage(int code, string message);
    void OnPacket(int id, string name, int port, string remoteHost, string command, string identifier, string address, bool secure, byte[] data, string reply, int length);
  }
}
