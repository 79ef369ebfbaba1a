/*
 * Declares a public contract with CipherEventSource's five signatures in a different order. Two
 * members take a byte buffer with subject, issuer and status strings, one with a trusted flag and
 * one with a code and index.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface CertificateLogger
  {
    void OnItemChangedWithIndex(byte[] buffer, string subject, string issuer, string status, int code, int index);

    void OnItemChanged(byte[] buffer, string subject, string issuer, string status, bool trusted);

    void OnNamedChanged(string name, int code, string message, int level);

    void OnCodeChanged(int code, string message);

    void OnNameChanged(string name);
  }
}
