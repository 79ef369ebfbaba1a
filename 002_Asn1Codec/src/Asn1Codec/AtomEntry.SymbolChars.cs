namespace Asn1Codec
{
    internal partial class AtomEntry
    {
        internal static char[] SymbolChars;
    }
}
