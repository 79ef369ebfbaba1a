/*
 * Pairs a point with its RFC parameters as a key spec. It rejects a null point, null parameters or
 * a point equal to RFM.M before storing anything. RgE.Gh later turns instances into FD keys.
 */
using System;


namespace kwo170n {
    sealed class RFi: Asn1Codec.IKeySpec {

        private RFM point_=null;
        private RZj.ajx holder = new RZj.ajx();

        public RFi(RFM point, RFC parameters) {
            this.holder.u = null;
            if (point==null) {
                throw new NullReferenceException("W is null");
            }
            else if (parameters==null) {
                throw new NullReferenceException("Params is null");
            }
            else if (point.Equals(RFM.M)) {
                throw new ArgumentException("W is ECPoint.POINT_INFINITY");
            }
            else {
                point_ = point;
                this.holder.u = parameters;
            }
        }

        public RFM y() {
            return point_;
        }

        public RFC P() {
            return this.holder.u;
        }
    }
}
