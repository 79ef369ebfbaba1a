/*
 * Holds a curve, a generator point, an order and a cofactor as one set of parameters. They are
 * checked once in the constructor and afterwards only read back through the four getters. The
 * curve and order live in a holder object, while the generator and cofactor are plain fields.
 */
using System;
using kwo170n;

namespace kwo170n {
    sealed class RFC {

        private RFM generator_;
        private int cofactor_;
        private CertBagElement.aje holder_;

        /// <summary>
        /// Checks run in the order curve, generator, order, cofactor, and the first failure throws.
        /// An order passes only when its B() returns exactly 1. A cofactor of 0 fails, while 1
        /// passes.
        /// </summary>
        public RFC(RFZ curve, RFM generator, Asn1Codec.BigNumber order, int cofactor) {
            this.holder_=new CertBagElement.aje();
            this.holder_.m=null;
            generator_=null;
            this.holder_.W=null;
            cofactor_ = 0;
            if (curve==null) {
                throw new NullReferenceException("Curve is null");
            }
            else if (generator==null) {
                throw new NullReferenceException("G is null");
            }
            else if (order==null) {
                throw new NullReferenceException("N is null");
            }
            else if (order.B()!=1) {
                throw new System.ArgumentException("N is not positive");
            }
            else if (cofactor<=0) {
                throw new System.ArgumentException("H is not positive");
            }
            else {
                this.holder_.m = curve;
                generator_ = generator;
                this.holder_.W = order;
                cofactor_ = cofactor;
            }
        }

        public RFZ m() {
            return this.holder_.m;
        }

        public RFM N() {
            return generator_;
        }

        public Asn1Codec.BigNumber u() {
            return this.holder_.W;
        }

        public int v() {
            return cofactor_;
        }
    }
}
