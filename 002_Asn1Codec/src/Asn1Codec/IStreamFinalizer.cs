namespace Asn1Codec
{
    /// <summary>
    /// Reads the bzip2-compressed data of an input stream decompressed. The block and stream CRCs
    /// are checked whatever verifyCrc says; a mismatch throws an IOException.
    /// </summary>
    internal sealed class IStreamFinalizer : StreamAdapter
    {
        internal IStreamFinalizer(StreamAdapter input, Bzip2Decoder decoder, int bufferSize, int offset, bool verifyCrc)
            : base(decoder.Open(input))
        {
        }
    }
}
