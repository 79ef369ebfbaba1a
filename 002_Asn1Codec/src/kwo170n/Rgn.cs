/*
 * Represents a field defined by a single BigNumber p, accepted only when it is non-null and its
 * B() returns 1. Equality and hashing depend on p alone, so two instances built from equal values
 * match. RFZ reads p through T() to bound its curve coefficients.
 */
using System;


namespace kwo170n {
    sealed class Rgn: Rgk {

        private nCu.acx holder = new nCu.acx();

        public Rgn(Asn1Codec.BigNumber p): base() {
            this.holder.n = null;
            if (p==null) {
                throw new NullReferenceException("P is null");
            }
            else if (p.B()!=1) {
                throw new System.ArgumentException("P is not positive");
            }
            else {
                this.holder.n=p;
            }
        }

        /// <summary>
        /// Reads yk() from p on every call rather than storing the result.
        /// </summary>
        public int jh() {
            int size = this.holder.n.yk();
            return size;
        }

        public Asn1Codec.BigNumber T() {
            return this.holder.n;
        }

        public override bool Equals(object obj) {
            bool result;
            if (object.ReferenceEquals(null, obj)) {
                result=false;
            }
            else {
                bool check = object.ReferenceEquals(this, obj);
                if (check) {
                    result=true;
                }
                else {
                    check=obj.GetType() == this.GetType();
                    if (check) {
                        // This cast cannot fail after the exact type check, and only p is
                        // compared.
                        result=this.holder.n.Equals(((Rgn)obj).holder.n);
                    }
                    else {
                        result=false;
                    }
                }
            }
            return result;
        }

        public override int GetHashCode() {
            int hash = this.holder.n.GetHashCode();
            return hash;
        }
    }
}
