namespace Ciphers
{
    sealed partial class RssPushKeyword
    {
        internal sealed class ElementHolder
        {
            internal HeapMemory child;
            internal ElementHolder()
            {
            }
        }
    }
}
