namespace kwo170n
{
    internal partial class IsaacRandom
    {
        /// <summary>
        /// Plain field holder with no behaviour.
        /// </summary>
        internal sealed class ComponentPair
        {
            internal Asn1Codec.WhoisQuery First;
            internal IWhoisListener Second;

            internal ComponentPair()
            {
            }
        }
    }
}
