namespace Ciphers
{
    internal sealed partial class Sha384Hash
    {
        internal sealed class Holder
        {
            internal ObjectList Context;
        }
    }
}
