/*
 * Stores four BigNumber values passed to the constructor and returns them through four getters.
 * The first is kept in state.H of a KeyContainerState instance, and the other three are kept in
 * their own fields.
 */
using System.Text;

namespace Asn1Codec
{
    internal sealed class EncryptionKeySpec : IKeyParameters
    {
        private BigNumber secondValue = null; // Assign via appropriate constructors.
        private BigNumber thirdValue = null; // Assign via appropriate constructors.
        private BigNumber fourthValue = null; // Assign via appropriate constructors.

        private EcPublicKey.KeyContainerState state;

        public EncryptionKeySpec(BigNumber A, BigNumber B, BigNumber C, BigNumber D)
        {
            // state must exist before state.H is written. The null assignments after it are
            // replaced at once, so after construction each getter returns its argument, A through
            // D, including null.
            state = new EcPublicKey.KeyContainerState();
            state.H = null;
            secondValue = null;
            thirdValue = null;
            fourthValue = null;
            state.H = A;
            secondValue = B;
            thirdValue = C;
            fourthValue = D;
        }

        public BigNumber GetFirstValue()
        {
            return state.H;
        }
        
        public BigNumber GetSecondValue()
        {
            return secondValue;
        }
        
        public BigNumber GetThirdValue()
        {
            return thirdValue;
        }
        
        public BigNumber GetFourthValue()
        {
            return fourthValue;
        }
        
    }
}
