/*
 * Declares a public contract with CertificateLogger's five signatures. ParseOwner's SetChainResult
 * and AddChainEntry share the parameter lists of the two item callbacks declared first here.
 */
using MelmeTro;

namespace Asn1Codec
{
    public interface CipherEventSource
    {
        void OnItemChangedWithIndex(byte[] buffer, string subject, string issuer, string status, int code, int index);

        void OnItemChanged(byte[] buffer, string subject, string issuer, string status, bool trusted);

        void OnCodeChanged(int code, string message);

        void OnNamedChanged(string name, int code, string message, int level);

        void OnNameChanged(string name);
    }
}
