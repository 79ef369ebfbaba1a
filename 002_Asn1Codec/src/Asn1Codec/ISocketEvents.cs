/*
 * Declares an internal contract of SSL settings as getter and setter pairs for provider name,
 * cipher strength, enabled protocols, security flags, certificate presence and the Certificate
 * itself. Two read-only checks, IsSslActive and IsSslNegotiated, complete it.
 */
using MelmeTro;

namespace Asn1Codec
{
  internal interface ISocketEvents
  {
    void SetSslProviderName (string name);

    string GetSslProviderName ();

    void SetSslCipherStrength (int value);

    int GetSslCipherStrength ();

    void SetSslEnabledProtocols (int value);

    int GetSslEnabledProtocols ();

    void SetSslSecurityFlags (int value);

    int GetSslSecurityFlags ();

    void SetSslCertPresent (bool value);

    bool IsSslCertPresent ();

    bool IsSslActive ();

    bool IsSslNegotiated ();

    void SetSslCertificate (Certificate certificate);

    Certificate GetSslCertificate ();
  }
}
