/*
 * Declares an internal contract whose SetChainResult and AddChainEntry take the same parameter
 * lists as CertificateLogger's two item callbacks. Chain log, error and completion callbacks are
 * added.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface ParseOwner
  {
    void SetChainResult(byte[] buffer, string subject, string issuer, string status, int code, int index);

    void AddChainEntry(byte[] buffer, string subject, string issuer, string status, bool trusted);

    void OnChainLog(string message, int level, string data, int code);

    void OnChainError(int code, string message);

    void OnChainComplete(string name);
  }
}
