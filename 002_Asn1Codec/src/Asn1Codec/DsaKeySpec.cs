/*
 * Stores four BigNumber values given to the constructor and returns each through its own getter.
 * There is no validation, so a null argument comes back as null.
 */
namespace Asn1Codec
{
    internal sealed class DsaKeySpec : IKeyParameters
    {
        private BigNumber alpha = null; // Assign via appropriate constructors.

        private BigNumber beta = null; // Assign via appropriate constructors.

        private BigNumber gamma = null; // Assign via appropriate constructors.

        private BigNumber delta = null; // Assign via appropriate constructors.

        /// <summary>
        /// Arguments are kept in order, A to alpha through D to delta, as references only, so a
        /// BigNumber shared with the caller is shared here too.
        /// </summary>
        public DsaKeySpec(BigNumber A, BigNumber B, BigNumber C, BigNumber D)
        {
            alpha = A;
            beta = B;
            gamma = C;
            delta = D;
        }
        
        public BigNumber GetAlpha()
        {
            return alpha;
        }
        
        public BigNumber GetBeta()
        {
            return beta;
        }
        
        public BigNumber GetGamma()
        {
            return gamma;
        }
        
        public BigNumber GetDelta()
        {
            return delta;
        }
    }
}
