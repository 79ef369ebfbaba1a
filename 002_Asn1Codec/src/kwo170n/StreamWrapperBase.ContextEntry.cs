namespace kwo170n
{
    internal partial class StreamWrapperBase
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
