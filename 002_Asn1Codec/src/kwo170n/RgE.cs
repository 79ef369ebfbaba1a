/*
 * Builds key objects from key specs. Gh accepts only RFi and returns an FD, GM accepts only RFu
 * and returns an Fu, and any other spec type throws. FD and Fu take the spec's parameters and
 * value once at construction. After that they only expose and compare them, and FD also encodes
 * them.
 */
using System;

namespace kwo170n {
    sealed class RgE: RFE {

        internal RgE(): base(null) {
        }

        internal RgE(string name): base(name) {
        }

        private sealed class FD: IEcPublicKey, RRZ, RRu, RFB {

            private RFC parameters;
            private pH.aap holder;

            internal FD(RFi spec) {

                this.parameters=null;
                this.holder.C=null;
                parameters = spec.P();
                holder.C=spec.y();
            }

            public RFC jj() {
                return this.parameters;
            }

            public RFM jb() {
                return this.holder.C;
            }

            /// <summary>
            /// Encoding runs in two passes. A first buffer collects the ecPublicKey object
            /// identifier, followed by an identifier that EZO.K picks from a size that RSu.w
            /// derives from the parameters. A fresh buffer then adds those bytes with 48 and, with
            /// 3, the point bytes that RSu.a builds from ys() of the point's y() and P() and the
            /// same size. ta() runs before JW() returns the result.
            /// </summary>
            public byte[] jx() {
                BerEncodingBuffer encoder = new BerEncodingBuffer();
                encoder.Hn("1.2.840.10045.2.1");
                // The same size feeds both the curve identifier and the point encoding, so both
                // follow the parameters.
                int size = RSu.w(this.parameters);
                encoder.Hn(EZO.K(size));
                byte[] algorithm = encoder.JW();
                encoder = new BerEncodingBuffer();
                encoder.O(algorithm, 48);
                encoder.O(RSu.a(this.holder.C.y().ys(), this.holder.C.P().ys(), size), 3);
                encoder.ta();
                return encoder.JW();
            }

            public override int GetHashCode() {
                int hash = this.parameters.GetHashCode() << 5 + this.holder.C.GetHashCode();
                return hash;
            }

            public override bool Equals(object obj) {
                bool result;
                if (object.ReferenceEquals(null, obj))
                {
                                result=false;
            }
            else
            {
                                bool check = object.ReferenceEquals(this, obj);
                                if (check) {
                                    result=true;
                                }
                                else {
                                    // Exact type match is required before the cast to IEcPublicKey, so the
                                    // cast cannot fail.
                                    check=obj.GetType() == this.GetType();
                                    if (check) {
                                        IEcPublicKey other=(IEcPublicKey)obj;
                                        // Keys are equal only when both the parameters and the
                                        // point are equal by their own Equals.
                                        check = (other.jj().Equals(this.parameters)) && (other.jb().Equals(this.holder.C));
                                        result = check;
                                    }
                                    else {
                                        result=false;
                                    }
                                }
                            }
                return result;
            }
        }

        /// <summary>
        /// Fu keeps the RFu parameters and value. Unlike FD, its jx returns null, so this key
        /// offers no encoded form.
        /// </summary>
        private sealed class Fu: RFX, RFk, RRu, RFB {
            private MelmeTro.ApiOps.GetProviderSPs.K holder;

            internal Fu(RFu spec) {

                holder = new MelmeTro.ApiOps.GetProviderSPs.K();
                holder.i = null;
                holder.J=null;
                holder.i=spec.m();
                holder.J = spec.K();
            }

            public RFC jj() {
                return holder.i;
            }

            public Asn1Codec.BigNumber js() {
                return holder.J;
            }

            public byte[] jx() {
                return null;
        }

            public override int GetHashCode() {
                int hash = holder.i.GetHashCode() << 5 + holder.J.GetHashCode();
                return hash;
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
                                        check =obj.GetType() == this.GetType();
                                        if (check) {
                                            // The exact type check above guarantees that the cast
                                            // to RFX succeeds. Equality then needs both the
                                            // parameters and the value to match.
                                            RFX other=(RFX)obj;
                                            check = other.jj().Equals(holder.i) && other.js().Equals(holder.J);
                                            result = check;
                                        }
                                        else {
                                            result=false;
                                        }
                                    }
                                }
                                return result;
                            }

            }

        /// <summary>
        /// A spec of any other type, or null, fails the is test and raises a plain Exception rather
        /// than an argument exception.
        /// </summary>
        public override RRZ Gh(Asn1Codec.IKeySpec keySpec) {
        if(!(keySpec is RFi)) {
                        throw new Exception("KeySpec must be an EC public key spec.");
                    }
                    return new RgE.FD((RFi)keySpec);
        }

                    /// <summary>
                    /// Mirrors Gh for the other spec type: only an RFu is accepted, and null or any
                    /// other spec throws Exception.
                    /// </summary>
                    public override RFk GM(Asn1Codec.IKeySpec keySpec) {
        if(!(keySpec is RFu)) {
                        throw new Exception("KeySpec must be an EC public key spec.");
                    }
                    return new RgE.Fu((RFu)keySpec);
            }
    }
}
