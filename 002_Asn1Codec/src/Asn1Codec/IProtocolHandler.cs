/*
 * Declares an internal protocol-layer contract. Setters cover certificates, a cipher filter, the
 * expected host, verification, versions and renegotiation. StartHandshake takes an
 * ApplicationSinkBase; there are handshake and application writes, decrypted reads and
 * CloseSession. ISocketSession attaches instances through AttachHandler and returns them through
 * GetHandler.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface IProtocolHandler
  {
    bool HasPendingData ();

    /// <summary>
    /// Fills buffer from offset, up to size bytes, and returns an int.
    /// </summary>
    int ReadDecrypted(byte[] buffer, int offset, int size);

    void WriteHandshakeData(byte[] buffer, int offset, int size);

    void WriteApplicationData(byte[] buffer, int offset, int size, int flags);

    object GetClientCertificate ();

    object GetNullState ();

    void StartHandshake(ApplicationSinkBase sink);

    void SetCipherFilter(string filter);

    void SetExpectedHostName(string hostName);

    void SetVerifyFlag(bool verify);

    void SetCertificate(Certificate certificate);

    /// <summary>
    /// This setter takes object, matching GetClientCertificate's return type, while SetCertificate
    /// takes a typed Certificate.
    /// </summary>
    void SetClientCertificate(object certificate);

    void SetEnabledVersions(int versions);

    void SetCertificateRequest(SessionStore store);

    void SetRenegotiationAllowed(bool allowed);

    void SetClientCertRequested(bool requested);

    void SetAlertSink(AlertSinkBase sink);

    void CloseSession();

    /// <summary>
    /// Has the same bool signature as SetRenegotiationAllowed, but is a separate member that an
    /// implementation must supply on its own.
    /// </summary>
    void SetAllowRenegotiation(bool allow);
  }
}
