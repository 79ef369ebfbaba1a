namespace MelmeTro.help.odata
{
    internal sealed partial class CalviLia_p_Views_rst
    {
        /// <summary>The state of Asn1Codec.DigestPipe: its digest method, digest log and hasher.</summary>
        internal struct DigestFields
        {
            internal Asn1Codec.ByteBuffer3 DigestMethod;
            internal Asn1Codec.ByteBuffer3 DigestLog;
            internal Asn1Codec.HashTransform Hasher;
        }
    }
}
