/*
 * Pairs a public point with domain parameters. The constructor checks that neither is null and
 * that the point is not PointInfinity.
 */
namespace Ciphers {
    using System;

    internal sealed class EcPublicKeySpec : AlgorithmParams {

        public EcPublicKeySpec(EcPoint point, EcDomainParameters param) {
            if (point == null) {
                throw new
                    System.NullReferenceException("W is null");
            }
            if (param == null) {
                throw new
                    System.NullReferenceException("Params is null");
            }
            // EcPoint.Equals compares coordinates, and PointInfinity's are null. So only the
            // PointInfinity instance itself is rejected here.
            if (object.Equals(point, EcPoint.PointInfinity)) {
                throw new
                    System.ArgumentException("W is ECPoint.POINT_INFINITY");
            }
            this.w = point;
            this.param = param;
        }

        // returns this.w
        public EcPoint GetPublicPoint() {
            return w;
        }

        // returns this.param
        public EcDomainParameters GetDomainParameters() {
            return param;
        }

        // ------------------------------------------------------------
        // Constants
        // ------------------------------------------------------------
        
        // The public point.
        private EcPoint w;
        /// <summary>
        /// The domain parameters the public point belongs to.
        /// </summary>
        private EcDomainParameters param;
    }
}
