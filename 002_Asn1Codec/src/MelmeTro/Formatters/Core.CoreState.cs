namespace MelmeTro.Formatters
{
    public partial class Core
    {
        /// <summary>The state of Asn1Codec.DsaSignatureProcessor: its key and signer key, certificate and signer certificate, key length, hash algorithm, DSA engine and progress.</summary>
        internal struct CoreState
        {
            internal Asn1Codec.DsaKeyData First;
            internal Asn1Codec.DsaKeyData Second;
            internal Asn1Codec.CertificateHolder Begin;
            internal Asn1Codec.CertificateHolder End;
            internal bool IsDone;
            internal int Length;
            internal int Depth;
            internal int Count;
            internal long Position;
            internal Asn1Codec.DsaAlgorithmWrapper Root;
        }
    }
}
