namespace Asn1Codec
{
    internal sealed partial class BlockEncoder
    {
        internal sealed class SymbolEntry
        {
            internal int Code;

            internal int BitCount;

            internal int Length;

            internal SymbolEntry()
            {
            }
        }
    }
}
