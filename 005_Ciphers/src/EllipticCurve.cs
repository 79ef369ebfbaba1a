/*
 * Describes a curve by its field, two coefficients and an optional seed, checking them in the
 * constructor. For a PrimeField, each coefficient goes through ValidateCoefficient against the
 * field's prime; other field types are accepted without a range check. The seed is copied on the
 * way in and on the way out, so callers cannot change the stored bytes. Equality compares all four
 * parts, the seed by content.
 */
namespace Ciphers {
    using System;

    internal sealed class EllipticCurve {

        // The underlying field.
        private FiniteFieldBase field;

        // The first coefficient.
        private CipherKey a;

        // The second coefficient.
        private CipherKey b;

        // The optional seed.
        private byte[] seed;

        public EllipticCurve(FiniteFieldBase field, CipherKey a, CipherKey b, byte[] seed) {
            if (field == null) {
                throw new
                    System.NullReferenceException("field is null");
            }
            if (a == null) {
                throw new
                    System.NullReferenceException("first coefficient is null");
            }
            if (b == null) {
                throw new
                    System.NullReferenceException("second coefficient is null");
            }
            // These checks run after the null checks because ValidateCoefficient calls methods on
            // the value.
            ValidateCoefficient(field, a, "first coefficient");
            ValidateCoefficient(field, b, "second coefficient");
            this.field = field;
            this.a = a;
            this.b = b;
            if (seed != null) {
                // A null seed leaves the field null, and GetSeed then returns null.
                this.seed = Asn1Codec.PemEncodingHelper.CloneBytes(seed);
            }
        }

        // returns this.field
        public FiniteFieldBase GetField() {
            return field;
        }

        // returns this.a
        public CipherKey GetCoefficientA() {
            return a;
        }

        // returns this.b
        public CipherKey GetCoefficientB() {
            return b;
        }

        // returns a copy of the seed, or null
        public byte[] GetSeed() {
            return seed == null ? null : Asn1Codec.PemEncodingHelper.CloneBytes(seed);
        }

        public override bool Equals(object o) {
            if (ReferenceEquals(null, o)) {
                return false;
            }
            if (ReferenceEquals(this, o)) {
                return true;
            }
            if (o.GetType() != GetType()) {
                return false;
            }
            EllipticCurve other = (EllipticCurve) o;
            // field and a use null-tolerant object.Equals, while b is dereferenced directly.
            // SeedsEqual handles null seeds on either side.
            return object.Equals(field, other.field)
                && object.Equals(a, other.a)
                && b.Equals(other.b)
                && SeedsEqual(seed, other.seed);
        }

        public override int GetHashCode() {
            // The seed adds only its length, which stays consistent with Equals because equal
            // seeds have equal lengths. For example, a 20-byte seed adds 20 and a null seed adds
            // 0.
            return (field.GetHashCode() << 6)
                + (a.GetHashCode() << 4)
                + (b.GetHashCode() << 2)
                + (seed == null ? 0 : seed.Length);
        }

        /// <summary>
        /// Two nulls count as equal, and exactly one null counts as unequal. Otherwise the lengths
        /// are compared first, then the arrays byte by byte.
        /// </summary>
        private static bool SeedsEqual(byte[] left, byte[] right) {
            if (left == null || right == null) {
                return left == right;
            }
            if (left.Length != right.Length) {
                return false;
            }
            for (int i = 0; i < left.Length; i++) {
                if (left[i] != right[i]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only PrimeField values are checked; for any other FiniteFieldBase, the coefficient
        /// passes unchecked. A failing check throws ArgumentException with the given name at the
        /// start of the message.
        /// </summary>
        private static void ValidateCoefficient(FiniteFieldBase field, CipherKey value, string name) {
            if (field is PrimeField) {
                CipherKey prime = ((PrimeField) field).GetPrime();
                if (prime.iM(value) != 1) {
                    throw new System.ArgumentException(name + " is too large");
                }
                if (value.H() < 0) {
                    throw new System.ArgumentException(name + " is negative");
                }
            }
        }

        /// <summary>
        /// A plain holder with three fields and no validation.
        /// </summary>
        internal sealed class CurveDescriptor {
            internal string Name;
            internal FileStreamWrapper Details;
            internal string Oid;

            internal CurveDescriptor() {
            }
        }
    }
}
