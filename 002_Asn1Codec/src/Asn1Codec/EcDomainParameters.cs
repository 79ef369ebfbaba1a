/*
 * Bundles a curve, its generator point, the order and the cofactor. It rejects nulls and requires
 * both the order and the cofactor to be positive, and it has no setters, so the values are fixed
 * once built.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// Equals is not overridden, so key classes that compare these parameters are comparing
    /// references.
    /// </summary>
    internal sealed class EcDomainParameters
    {
        private EcCurve curve;
        private EcPoint generator;
        private BigNumber order;
        private int cofactor;

        public EcDomainParameters(EcCurve curve, EcPoint generator, BigNumber order, int cofactor)
        {
            if (curve == null)
            {
                throw new NullReferenceException("Curve is null");
            }
            if (generator == null)
            {
                throw new NullReferenceException("G is null");
            }
            if (order == null)
            {
                throw new NullReferenceException("N is null");
            }
            // Signum must be exactly 1, so an order of zero fails here as well as a negative one.
            if (order.Signum() != 1)
            {
                throw new ArgumentException("N is not positive");
            }
            if (cofactor <= 0)
            {
                throw new ArgumentException("H is not positive");
            }
            this.curve = curve;
            this.generator = generator;
            this.order = order;
            this.cofactor = cofactor;
        }

        public EcCurve GetCurve()
        {
            return curve;
        }

        public EcPoint GetGenerator()
        {
            return generator;
        }

        public BigNumber GetOrder()
        {
            return order;
        }

        public int GetCofactor()
        {
            return cofactor;
        }
    }
}
