namespace Asn1Codec
{
    internal sealed partial class SourceStreamReader
    {
        internal sealed class ScanState
        {
            internal int Index;
            internal bool Found;
            internal ObjectStack2 Owner;
            internal TextBuilder Entry;
            internal string Name;

            internal ScanState()
            {
            }
        }
    }
}
