/*
 * Abstract base pairing a Name with an abstract ComputeBlock(data, Length).
 */
namespace Asn1Codec
{
    internal abstract class TransformBase
    {
        // Fields
        internal string Name;

        // Methods
        public abstract byte[] ComputeBlock(byte[] data, int Length);
    }
}
