namespace Asn1Codec
{
    internal sealed partial class EntitySetInfo
    {
        /// <summary>The event receiver of HashAlgorithmWrapper.</summary>
        internal sealed class EntitySetState
        {
            internal EntitySetOwner Entity;
        }
    }
}
