namespace Asn1Codec
{
    internal sealed partial class SelectElement2
    {
        internal sealed class ChunkHeader
        {
            internal IStreamFinalizer node;
            internal ChunkHeader()
            {
            }
        }
    }
}
