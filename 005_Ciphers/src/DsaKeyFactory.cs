/*
 * Turns key specs into DSA key objects that can serialize themselves. CreatePublicEncoder wraps a
 * DsaKeySpec in the nested DsaPublicKey, and CreatePrivateEncoder wraps an EcKeySpec in
 * DsaPublicKeyFromSpec. Both throw the generic Exception for any other spec type, including null,
 * because a null reference fails the is-test. Each key object holds one value plus a DsaParameters
 * triple built in its constructor. Its GetEncoded assembles nested byte blocks from those fields:
 * the parameter integers, then an identifier wrapping them, then the key value, then the outer
 * structure. Equality compares the triple and the key value, while hashing uses the key value
 * alone.
 */
namespace Ciphers {
    using System;


    internal sealed class DsaKeyFactory : KeyParser {

        /// <summary>
        /// Passes a null algorithm name to KeyParser; the other constructor forwards the caller's
        /// name unchanged.
        /// </summary>
        internal DsaKeyFactory() : base(null) {
        }
        internal DsaKeyFactory(string algorithm) : base(algorithm) {
        }

        public override IPublicKey CreatePublicEncoder(AlgorithmParams keySpec) {
            if (!(keySpec is DsaKeySpec)) {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            DsaKeySpec ks = (DsaKeySpec) keySpec;
            // The new key keeps the references returned by the spec's getters; it does not read
            // the spec again later.
            return new DsaPublicKey(ks);
        }

        /// <summary>
        /// Only an EcKeySpec passes the check. Its four EC values become the key value and the p, q
        /// and g of the DsaParameters built in the nested constructor.
        /// </summary>
        public override AsymmetricKeyHandle CreatePrivateEncoder(AlgorithmParams keySpec) {
            if (!(keySpec is EcKeySpec)) {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            EcKeySpec ks = (EcKeySpec) keySpec;
            AsymmetricKeyHandle r = new DsaPublicKeyFromSpec(ks);
            return r;
        }

        // ------------------------------------------------------------
        // nested classes
        // ------------------------------------------------------------
        private sealed class DsaParameters : DsaPrivateKey {

            private CipherKey g;
            private CipherKey p;
            private CipherKey q;

            public CipherKey GetPrime() {
                return p;
            }

            public CipherKey GetSubPrime() {
                return q;
            }

            public CipherKey GetGenerator() {
                return g;
            }

            /// <summary>
            /// Arguments arrive in p, q, g order, and both callers pass the spec's second, third
            /// and fourth values in that order. Reordering them here would silently swap prime,
            /// sub-prime and generator.
            /// </summary>
            internal DsaParameters(CipherKey p, CipherKey q, CipherKey g) {
                this.p = p;
                this.q = q;
                this.g = g;
            }
        }

        private sealed class DsaPublicKey : global::DsaPublicKey, DsaPrivateKeyInfo, IPublicKey, IEncodable
        {
            public DsaPrivateKey GetKeyParameters()
            {
                return parameters;
            }

            public CipherKey GetPublicValue()
            {
                return y;
            }

            /// <summary>
            /// Uses four passes, each with a fresh BerStream whose bytes feed the next. Tag values
            /// 2, 48 and 3 match the DER tags for INTEGER, constructed SEQUENCE and BIT STRING.
            /// </summary>
            public byte[] GetEncoded()
            {
                BerStream stream = new BerStream();
                // Written in prime, sub-prime, generator order, the same order Equals checks.
                stream.WriteRawOctets(parameters.GetPrime().Yd(), 2);
                stream.WriteRawOctets(parameters.GetSubPrime().Yd(), 2);
                stream.WriteRawOctets(parameters.GetGenerator().Yd(), 2);
                byte[] dsaParameters = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteObjectIdentifier("1.2.840.10040.4.1");
                stream.WriteRawOctets(dsaParameters, 48);
                byte[] algID = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteRawOctets(this.y.Yd(), 2);
                byte[] encKey = stream.GetEncodedBytes();

                // wrap value in a BIT STRING with no unused bits
                byte[] wEncKey = new byte[encKey.Length + 1];
                // Copying starts at index 1 to leave byte 0 free for the unused-bits count. For
                // example, a 5-byte encKey yields a 6-byte array whose first byte is 0.
                Array.Copy(encKey, 0, wEncKey, 1, encKey.Length);
                wEncKey[0] = 0;

                stream = new BerStream();
                stream.WriteRawOctets(algID, 48);
                stream.WriteRawOctets(wEncKey, 3);
                stream.BeginSequence();
                byte[] encoded = stream.GetEncodedBytes();

                return encoded;
            }

            public override int GetHashCode()
            {
                // Hashing only y stays consistent with Equals, since keys that compare equal must
                // have equal public values. A null y hashes to 0.
                return y == null ? 0 : y.GetHashCode();
            }

            /// <summary>
            /// Accepts any global::DsaPublicKey, not just this nested type, so another
            /// implementation with the same parameters and value compares equal.
            /// </summary>
            public override bool Equals(object o)
            {
                if (!(o is global::DsaPublicKey))
                    return false;

                global::DsaPublicKey dsaKey = (global::DsaPublicKey) o;
                DsaPrivateKey dsaParams = dsaKey.GetKeyParameters();
                // object.Equals tolerates null on either side for each of the three parameters.
                if (!object.Equals(dsaParams.GetPrime(), parameters.GetPrime())
                    || !object.Equals(dsaParams.GetSubPrime(), parameters.GetSubPrime())
                    || !object.Equals(dsaParams.GetGenerator(), parameters.GetGenerator()))
                    return false;

                // Calls Equals on the other key's public value, so that value must be non-null.
                return dsaKey.GetPublicValue().Equals(y);
            }

            private CipherKey y = null;
            private DsaPrivateKey parameters = null;

            /// <summary>
            /// The first value becomes y; the second, third and fourth become p, q and g.
            /// </summary>
            internal DsaPublicKey(DsaKeySpec spec)
            {
                this.y = spec.GetFirstValue();
                parameters = new DsaParameters(spec.GetSecondValue(), spec.GetThirdValue(),
                    spec.GetFourthValue());
            }
        }

        private sealed class DsaPublicKeyFromSpec : DsaEncodedKeyBase, DsaPrivateKeyInfo, AsymmetricKeyHandle, IEncodable
        {
            private CipherKey x = null;
            private DsaPrivateKey parameters = null;

            public DsaPrivateKey GetKeyParameters()
            {
                return parameters;
            }

            public CipherKey GetPublicValue()
            {
                return x;
            }

            /// <summary>
            /// The first three passes match DsaPublicKey.GetEncoded but use x. The outer stream
            /// begins with the integer 0, then the identifier, then the key bytes under tag 4, the
            /// DER OCTET STRING tag, instead of a BIT STRING.
            /// </summary>
            public byte[] GetEncoded()
            {
                BerStream stream = new BerStream();
                stream.WriteRawOctets(parameters.GetPrime().Yd(), 2);
                stream.WriteRawOctets(parameters.GetSubPrime().Yd(), 2);
                stream.WriteRawOctets(parameters.GetGenerator().Yd(), 2);
                byte[] dsaParameters = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteObjectIdentifier("1.2.840.10040.4.1");
                stream.WriteRawOctets(dsaParameters, 48);
                byte[] algID = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteRawOctets(x.Yd(), 2);
                byte[] encKey = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteIntegerValue(0);
                stream.WriteRawOctets(algID, 48);
                stream.WriteRawOctets(encKey, 4);
                stream.BeginSequence();

                byte[] encoded = stream.GetEncodedBytes();
                return encoded;
            }

            public override int GetHashCode()
            {
                return x == null ? 0 : x.GetHashCode();
            }

            public override bool Equals(object o)
            {
                // Accepts any DsaEncodedKeyBase. The parameters are compared with null-tolerant
                // object.Equals, then x is compared through the other key's GetPublicValue, which
                // must not return null.
                if (!(o is DsaEncodedKeyBase))
                    return false;

                DsaEncodedKeyBase dsaKey = (DsaEncodedKeyBase) o;

                DsaPrivateKey dsaParams = dsaKey.GetKeyParameters();
                if (!object.Equals(dsaParams.GetPrime(), parameters.GetPrime())
                    || !object.Equals(dsaParams.GetSubPrime(), parameters.GetSubPrime())
                    || !object.Equals(dsaParams.GetGenerator(), parameters.GetGenerator()))
                    return false;

                return dsaKey.GetPublicValue().Equals(x);
            }

            internal DsaPublicKeyFromSpec(EcKeySpec spec)
            {
                this.x = spec.GetFirstEcValue();
                parameters = new DsaParameters(spec.GetSecondEcValue(),
                                        spec.GetThirdEcValue(), spec.GetFourthEcValue());
            }
        }

        /// <summary>
        /// Blocks until the thread ends; a null thread throws NullReferenceException.
        /// </summary>
        internal static void JoinThread(System.Threading.Thread thread, int key1, int key2)
        {
            thread.Join();
        }

        /// <summary>
        /// Casting through object lets any T0 compile. At run time, anything other than a Thread
        /// throws InvalidCastException, and starting an already started Thread throws
        /// ThreadStateException.
        /// </summary>
        internal static void X<T0>(T0 thread, int key1, int key2)
        {
            ((System.Threading.Thread)(object)thread).Start();
        }
    }
}
