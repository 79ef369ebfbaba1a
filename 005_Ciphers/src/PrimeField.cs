/*
 * Represents a prime field by its prime. The constructor rejects null and any value whose H() is
 * not 1. Equality and hashing both go only through the prime, so two instances with equal primes
 * behave as the same key in hashed collections.
 */
namespace Ciphers {
    using System;

    internal sealed class PrimeField : FiniteFieldBase {

        // The prime of the field.
        private CipherKey p = null;

        public PrimeField(CipherKey p) {
            if (p == null) {
                throw new
                    System.NullReferenceException("P is null");
            }
            if (p.H() != 1) {
                throw new
                    System.ArgumentException("P is not positive");
            }
            this.p = p;
        }

        public int GetBitLength() {
            return p.U();
        }

        // returns this.p
        public CipherKey GetPrime() {
            return p;
        }

        public override bool Equals(object o) {
            if (ReferenceEquals(null, o)) {
                return false;
            }
            if (ReferenceEquals(this, o)) {
                return true;
            }
            // An exact runtime type match is required before the primes are compared.
            if (o.GetType() != GetType()) {
                return false;
            }
            return p.Equals(((PrimeField) o).p);
        }

        public override int GetHashCode() {
            return p.GetHashCode();
        }
    }
}
