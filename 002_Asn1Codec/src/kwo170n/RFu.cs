using System;


namespace kwo170n {
    /// <summary>
    /// Private key spec: scalar S plus domain parameters. S is not range-checked against the order
    /// here.
    /// </summary>
    sealed class RFu: RFn {

        private MelmeTro.ApiOps.GetProviderSPs.K holder;

        public RFu(Asn1Codec.BigNumber s, RFC parameters) {
            holder= new MelmeTro.ApiOps.GetProviderSPs.K();
            holder.J = null;
            holder.i = null;
            if (s==null) {
                throw new NullReferenceException("S is null");
            }
            else if (parameters==null) {
                throw new NullReferenceException("Params is null");
            }
            else {
                holder.J = s;
                holder.i = parameters;
            }
        }

        public Asn1Codec.BigNumber K() {
            return holder.J;
         }

        public RFC m() {
            return holder.i;
        }
    }
}
