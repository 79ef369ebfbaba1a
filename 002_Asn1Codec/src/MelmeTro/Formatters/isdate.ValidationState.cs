namespace MelmeTro.Formatters
{
    public partial class isdate
    {
        /// <summary>The state of Asn1Codec.CertificateStoreWrapper: its signature engine and its listener.</summary>
        internal sealed class ValidationState
        {
            internal Asn1Codec.DsaSignatureProcessor Parser;
            internal Asn1Codec.ILogSink2 Validator;
        }
    }
}
