namespace Asn1Codec
{
    internal abstract partial class KeyOptions
    {
        internal ResultSink jha;
    }
}
