/*
 * Carries a public point W and its EC domain parameters for EcKeyFactory2.ToPublicKey, rejecting
 * nulls and the point at infinity.
 */
using System;

namespace Asn1Codec
{
    internal sealed class EcPublicKeySpec : IKeyParameters
    {
        private EcPoint point;
        private EcDomainParameters parameters;

        public EcPublicKeySpec(EcPoint point, EcDomainParameters parameters)
        {
            if (point == null)
            {
                throw new NullReferenceException("W is null");
            }
            if (parameters == null)
            {
                throw new NullReferenceException("Params is null");
            }
            // object.Equals calls point.Equals(Infinity), which returns true at once when point is
            // the Infinity instance itself.
            if (object.Equals(point, EcPoint.Infinity))
            {
                throw new ArgumentException("W is ECPoint.POINT_INFINITY");
            }
            this.point = point;
            this.parameters = parameters;
        }

        public EcPoint GetPoint()
        {
            return point;
        }

        public EcDomainParameters GetParams()
        {
            return parameters;
        }
    }
}
