/*
 * Declares a public contract of a trace message, an error code with a description, and OnPacket,
 * which delivers a host string, a community string and ten integers plus a byte array.
 */
namespace Asn1Codec
{
  public interface IPacketHandler
  {
    void OnTrace(string message);

    void OnError(int code, string description);

    void OnPacket(string host, int port, string community, int requestId, int errorStatus, int errorIndex,
        int version, int securityLevel, int messageId, int maxSize, int flags, int length, byte[] data);
  }
}
