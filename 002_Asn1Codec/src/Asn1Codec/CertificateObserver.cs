/*
 * Adapts CertificateListener callbacks to virtual methods with empty bodies. Each explicit
 * interface member passes its arguments unchanged to one virtual method, so a subclass overrides
 * only the events it handles.
 */
using MelmeTro;

namespace Asn1Codec
{
public abstract partial class CertificateObserver : CertificateListener
{
    void CertificateListener.OnCertificate(byte[] data, string source, int length) { this.ProcessBytes(data, source, length); }
    void CertificateListener.OnError(int code, string message) { this.ProcessMessage(code, message); }
    void CertificateListener.OnComplete() { this.ProcessComplete(); }
    public virtual void ProcessBytes(byte[] data, string source, int length)
    {
    }

    public virtual void ProcessMessage(int code, string message)
    {
    }

    public virtual void ProcessComplete()
    {
    }
}
}
