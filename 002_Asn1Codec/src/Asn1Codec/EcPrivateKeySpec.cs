/*
 * Carries a private scalar s with its EC domain parameters for EcKeyFactory2.ToPrivateKey,
 * rejecting a null for either.
 */
using System;

namespace Asn1Codec
{
    internal sealed class EcPrivateKeySpec : IKeyParameters
    {
        private EcDomainParameters parameters;
        private BigNumber s;

        public EcPrivateKeySpec(BigNumber s, EcDomainParameters parameters)
        {
            // s is checked before the parameters, so when both are null the message names S.
            if (s == null)
            {
                throw new NullReferenceException("S is null");
            }
            if (parameters == null)
            {
                throw new NullReferenceException("Params is null");
            }
            this.s = s;
            this.parameters = parameters;
        }

        public BigNumber GetS()
        {
            return s;
        }

        public EcDomainParameters GetParams()
        {
            return parameters;
        }
    }
}
