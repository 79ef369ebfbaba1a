namespace Asn1Codec
{
    internal static partial class SocketHelper
    {
        /// <summary>The state of RandomGenerator: the owner its status reports go to.</summary>
        internal sealed class RandomState
        {
            internal CryptoOwnerBase Owner;

            internal RandomState()
            {
            }
        }
    }
}
