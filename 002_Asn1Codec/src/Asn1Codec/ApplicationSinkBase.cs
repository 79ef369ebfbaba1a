/*
 * Declares the internal sink that IProtocolHandler.StartHandshake receives. Its members pass byte
 * ranges as buffer, offset and count, and HandleError receives a MimeCodecException.
 */
namespace Asn1Codec
{
  internal interface ApplicationSinkBase
  {
    int AppendBytes(byte[] buffer, int offset, int count);

    void SendWithStatus(byte[] buffer, int offset, int count, int size, int status);

    void NotifyStatus(byte[] buffer);

    void HandleError(MimeCodecException error);

    void OnIdle();

    void ResetConnection(bool force);

    void WaitForPeer();
  }
}
