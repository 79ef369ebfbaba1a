namespace kwo170n
{
    internal partial class RdX
    {
        internal sealed class Entry
        {
            internal Asn1Codec.RequestContext Value;

            internal Entry()
            {
            }
        }
    }
}
