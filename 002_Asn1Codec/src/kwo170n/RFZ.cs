/*
 * Describes a curve by its field, two coefficients and an optional seed, and checks the
 * coefficients against the field during construction. Equality and hashing cover all four parts,
 * so two distinct instances built from equal values compare equal. The seed passes through
 * TextByteUtil.J both when it is stored and when J() returns it.
 */
using System;
using System.Collections;

using kwo170n;

namespace kwo170n {
    sealed class RFZ {

        private Asn1Codec.BigNumber secondCoefficient;
        private byte[] seed = null;
        private RCC.ajs holder;

        /// <summary>
        /// Null checks come first. Both coefficients are then checked against the field before
        /// anything is stored. A null seed is allowed and leaves the seed null.
        /// </summary>
        public RFZ(Rgk field, Asn1Codec.BigNumber first, Asn1Codec.BigNumber second, byte[] seedBytes) {
        this.holder=new RCC.ajs();
        this.holder.Q = null;
        this.holder.T = null;
        this.secondCoefficient = null;
        seed = null;
        if (field==null) {
                throw new NullReferenceException("field is null");
        }
        else if (first==null) {
                throw new NullReferenceException("first coefficient is null");
        }
        else if (second==null) {
                throw new NullReferenceException("second coefficient is null");
        }
        else {
                CheckCoefficient(field, first, "first coefficient");
                CheckCoefficient(field, second, "second coefficient");
                this.holder.Q = field;
                this.holder.T = first;
                this.secondCoefficient = second;
                if (seedBytes!=null) {
                    seed = TextByteUtil.J(seedBytes);
                }
            }
        }

        public Rgk N() {
            return this.holder.Q;
        }

        public Asn1Codec.BigNumber u() {
            return this.holder.T;
        }

        public Asn1Codec.BigNumber w() {
            return this.secondCoefficient;
        }

        public byte[] J() {
            return seed == null ? null : TextByteUtil.J(seed);
        }

        public override bool Equals(object obj) {
            bool result;
            bool check = object.ReferenceEquals(null, obj);
            if (check) {
                            result=false;
            }
            else {
                check = object.ReferenceEquals(this, obj);
                            if (check) {
                result=true;
            }
            else {
                                check=obj.GetType() == this.GetType();
                                if (check) {
                                    RFZ other=(RFZ)obj;
                                    // Seeds are compared element by element through
                                    // StructuralEqualityComparer. Two null seeds therefore match,
                                    // but a null seed never matches an array.
                                    check = this.holder.Q.Equals(other.holder.Q) && this.holder.T.Equals(other.holder.T) && this.secondCoefficient.Equals(other.secondCoefficient) && StructuralComparisons.StructuralEqualityComparer.Equals(seed, other.seed);
                                    result = check;
                                }
                                else {
                                    result=false;
                                }
                            }
            }
            return result;
        }

        public override int GetHashCode() {
            // The part hashes are shifted and summed, and then the seed length is added. With part
            // hashes 1, 1 and 1 and a 16-byte seed, the result is 64 + 16 + 4 + 16 = 100.
            int hash = (this.holder.Q.GetHashCode() << 6) + (this.holder.T.GetHashCode() << 4) + (this.secondCoefficient.GetHashCode() << 2) + (seed == null ? 0 : seed.Length);
            return hash;
        }

        /// <summary>
        /// Only fields of type Rgn are checked, so for any other field the coefficient is accepted
        /// as it is. The bound comes from the Rgn's T() value. A coefficient fails as too large
        /// unless prime.vh(coefficient) returns 1, and it fails as negative when its B() is below
        /// 0.
        /// </summary>
        private static void CheckCoefficient(Rgk field, Asn1Codec.BigNumber coefficient, string name) {
            if (field is Rgn) {
                Asn1Codec.BigNumber prime = ((Rgn)field).T();
        if (prime.vh(coefficient) != 1) {
                                throw new System.ArgumentException(name + " is too large");
                        }
        if (coefficient.B() < 0) {
            throw new System.ArgumentException(name + " is negative");
        }
            }
        }

        internal sealed class h {
            internal Rdu F;
            internal FBk g;

            internal h() {
            }
        }
    }
}
