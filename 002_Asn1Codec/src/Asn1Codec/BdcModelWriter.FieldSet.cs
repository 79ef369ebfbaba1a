namespace Asn1Codec
{
    internal sealed partial class BdcModelWriter
    {
        internal sealed class FieldSet
        {
            internal XPathNode Primary;

            internal XPathNode Secondary;

            internal XPathNode Tertiary;

            internal int Count;

            internal FieldSet()
            {
            }
        }
    }
}
