/*
 * Holds an affine point as two coordinates, plus a single PointInfinity instance whose coordinates
 * are both null, built by the private constructor. Equals and GetHashCode handle that instance
 * before touching the coordinates, so its nulls are never dereferenced.
 */
namespace Ciphers {
    using System;

    internal sealed class EcPoint {

        // The affine x coordinate.
        private CipherKey x;

        // The affine y coordinate.
        private CipherKey y;

        private EcPoint() {
            x = null;
            y = null;
        }

        public EcPoint(CipherKey x, CipherKey y) {
            if (x == null || y == null) {
                throw new
                    System.NullReferenceException("Affine coordinate x or y is null");
            }
            this.x = x;
            this.y = y;
        }

        // returns this.x
        public CipherKey GetX() {
            return x;
        }

        // returns this.y
        public CipherKey GetY() {
            return y;
        }

        public override bool Equals(object o) {
            if (ReferenceEquals(null, o)) {
                return false;
            }
            if (ReferenceEquals(this, o)) {
                return true;
            }
            // PointInfinity equals only itself; the reference check above already returned true in
            // that case.
            if (ReferenceEquals(this, PointInfinity)) {
                return false;
            }
            if (o.GetType() != GetType()) {
                return false;
            }
            EcPoint other = (EcPoint) o;
            return object.Equals(x, other.x) && y.Equals(other.y);
        }

        public override int GetHashCode() {
            if (object.Equals(this, PointInfinity)) {
                return 0;
            }
            // The shift count is 5 plus y's hash, masked to its low 5 bits.
            return x.GetHashCode() << 5 + y.GetHashCode();
        }

        // The point at infinity.
        public static readonly EcPoint PointInfinity = new EcPoint();
    }
}
