namespace Ciphers {

    using System;


    /// <summary>
    /// Curve, generator, order and cofactor for an elliptic-curve group; all are fixed once the
    /// constructor succeeds.
    /// </summary>
    internal sealed class EcDomainParameters {
        
        // constructs the domain parameters from a curve, a generator point,
        // the order of the generator and the cofactor
        public EcDomainParameters(EllipticCurve curve, EcPoint generator, CipherKey order, int cofactor) {
            if (curve == null) {
                throw new
                    System.NullReferenceException("Curve is null");
            }
            if (generator == null) {
                throw new
                    System.NullReferenceException("G is null");
            }
            if (order == null) {
                throw new
                    System.NullReferenceException("N is null");
            }
            // H() must return 1, so a zero or negative order is refused.
            if (order.H() != 1) {
                throw new
                    System.ArgumentException("N is not positive");
            }
            // A cofactor of zero or below is refused; 1 is the smallest value that passes.
            if (cofactor <= 0) {
                throw new
                    System.ArgumentException("H is not positive");
            }
            this.curve = curve;
            this.generator = generator;
            this.order = order;
            this.cofactor = cofactor;
        }

        // returns this.curve
        public EllipticCurve GetCurve() {
            return curve;
        }

        // returns this.generator
        public EcPoint GetGenerator() {
            return generator;
        }

        // returns this.order
        public CipherKey GetOrder() {
            return order;
        }

        // returns this.cofactor
        public int GetCofactor() {
            return cofactor;
        }
        // ------------------------------------------------------------
        // Constants
        // ------------------------------------------------------------
        
        // The curve
        private EllipticCurve curve;

        // The generator point of the curve.
        private EcPoint generator;

        // The order of group
        private CipherKey order;

        // Cofactor of group
        private int cofactor;

        internal sealed class Tag {
            internal byte Code;

            internal Tag() {
            }
        }
    }
}
