namespace Asn1Codec
{
    internal sealed partial class ZipCryptoEngine
    {
        /// <summary>The first (Low) and third (High) keys of the traditional ZIP cipher.</summary>
        private Cqk.HashCounters keys;
    }

    internal sealed partial class Cqk
    {
        /// <summary>The first (Low) and third (High) keys of a ZipCryptoEngine.</summary>
        internal sealed class HashCounters
        {
            internal uint Low;
            internal uint High;
        }
    }
}
