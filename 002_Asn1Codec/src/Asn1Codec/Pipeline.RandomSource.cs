using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed partial class Pipeline
    {
        /// <summary>The state of RandomSource and SecureRandom3: the platform generator they draw from.</summary>
        internal struct RandomSource
        {
            internal RNGCryptoServiceProvider S;
        }
    }
}
