namespace Ciphers
{
    sealed partial class RssPushKeyword
    {
        internal sealed class AttributePair
        {
            internal string Key;
            internal string Value;
            internal AttributePair()
            {
            }
        }
    }
}
