namespace Asn1Codec
{
    internal sealed partial class PolicySequenceOf
    {
        internal sealed class Holder
        {
            internal FlexDate Payload;

            internal Holder()
            {
            }
        }//end class Holder
    }
}
