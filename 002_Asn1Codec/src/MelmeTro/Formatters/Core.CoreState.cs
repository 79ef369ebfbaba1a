namespace MelmeTro.Formatters
{
    public partial class Core
    {
        /// <summary>The state of Asn1Codec.DsaSignatureProcessor: its two key holders, the signer and recipient certificates, the key length, counts and the key wrapper.</summary>
        internal struct CoreState
        {
            internal Asn1Codec.DsaKeyData First;
            internal Asn1Codec.DsaKeyData Second;
            internal Asn1Codec.CertificateHolder Begin;
            internal Asn1Codec.CertificateHolder End;
            internal int Count;
            internal int Length;
            internal int Depth;
            internal long Position;
            internal Asn1Codec.DsaAlgorithmWrapper Root;
            internal bool IsDone;
        }
    }
}
