/*
 * Builds EC key objects from specs. CreatePublicEncoder wraps a public spec in EcPublicKey, which
 * stores the domain parameters and public point and can encode them. CreatePrivateEncoder wraps a
 * private spec in EcPublicKeyFromSpec, which stores the domain parameters and private value. Both
 * methods throw the generic Exception for any other spec type or null. Each key type compares
 * equal only to instances of its own exact runtime type.
 */
using EcPublicKeySpec = Asn1Codec.EcPublicKeySpec;
using EcPrivateKeySpec = Asn1Codec.EcPrivateKeySpec;
using EcDomainParameters = Asn1Codec.EcDomainParameters;
namespace Ciphers {
    using System;

    internal sealed class EcKeyFactory : KeyParser {

        internal EcKeyFactory() : base(null) {
        }
        internal EcKeyFactory(string algorithm) : base(algorithm) {
        }

        public override IPublicKey CreatePublicEncoder(AlgorithmParams keySpec) {
            if (!(keySpec is EcPublicKeySpec)) {
                throw new Exception("KeySpec must be an EC public key spec.");
            }

            return new EcPublicKey((EcPublicKeySpec) keySpec);
        }

        public override AsymmetricKeyHandle CreatePrivateEncoder(AlgorithmParams keySpec) {
            if (!(keySpec is EcPrivateKeySpec)) {
                throw new Exception("KeySpec must be an EC public key spec.");
            }

            return new EcPublicKeyFromSpec((EcPrivateKeySpec) keySpec);
        }

        // ------------------------------------------------------------
        // nested classes
        // ------------------------------------------------------------
        private sealed class EcPublicKey : global::EcKeyBase, IPublicKey, IEncodable, IEcKeyParameters {

            private EcDomainParameters parameters = null;
            private EcPoint point = null;

            internal EcPublicKey(EcPublicKeySpec spec) {
                parameters = spec.GetDomainParameters();
                point = spec.GetPublicPoint();
            }

            public EcDomainParameters GetDomainParameters() {
                return parameters;
            }

            public EcPoint GetPublicPoint() {
                return point;
            }

            /// <summary>
            /// Builds the identifier from two object identifiers, the second chosen by curve bit
            /// size. It then writes that identifier under tag 48, followed by the BuildEcdsaBlob
            /// result under tag 3, the DER BIT STRING tag.
            /// </summary>
            public byte[] GetEncoded() {
                BerStream stream = new BerStream();
                stream.WriteObjectIdentifier("1.2.840.10045.2.1");
                // The same bit count selects the curve identifier and sizes the blob, which keeps
                // the two in step.
                int bits = Ciphers.EcKeyBase.GetCurveBits(parameters);
                stream.WriteObjectIdentifier(Asn1Codec.EcUtilities.GetCurveOid(bits));
                byte[] algID = stream.GetEncodedBytes();

                stream = new BerStream();
                stream.WriteRawOctets(algID, 48);
                stream.WriteRawOctets(Ciphers.EcKeyBase.BuildEcdsaBlob(point.GetX().Yd(), point.GetY().Yd(), bits), 3);
                stream.BeginSequence();
                byte[] encoded = stream.GetEncodedBytes();
                return encoded;
            }

            public override int GetHashCode() {
                // In C#, + binds tighter than <<, so the shift count is 5 plus the point's hash,
                // masked to its low 5 bits. For example, a point hash of 3 shifts the parameters'
                // hash by 8, and a hash of 30 shifts it by 3.
                return parameters.GetHashCode() << 5 + point.GetHashCode();
            }

            /// <summary>
            /// Requiring the exact runtime type means other EcKeyBase implementations never compare
            /// equal. Domain parameters use null-tolerant object.Equals, but the other key's public
            /// point must be non-null.
            /// </summary>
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
                global::EcKeyBase other = (global::EcKeyBase) o;
                return object.Equals(other.GetDomainParameters(), parameters)
                    && other.GetPublicPoint().Equals(point);
            }
        }

        private sealed class EcPublicKeyFromSpec : EcEncodedKeyBase, AsymmetricKeyHandle, IEncodable, IEcKeyParameters {

            private EcDomainParameters parameters = null;
            private CipherKey privateValue = null;

            internal EcPublicKeyFromSpec(EcPrivateKeySpec spec) {
                parameters = spec.GetDomainParameters();
                privateValue = spec.GetPrivateValue();
            }

            public EcDomainParameters GetDomainParameters() {
                return parameters;
            }

            public CipherKey GetPrivateValue() {
                return privateValue;
            }

            public byte[] GetEncoded() {
                return null;
            }

            public override int GetHashCode() {
                // As in EcPublicKey, the shift count is 5 plus the private value's hash, masked to
                // 5 bits.
                return parameters.GetHashCode() << 5 + privateValue.GetHashCode();
            }

            /// <summary>
            /// Same exact-type rule as EcPublicKey, with the private value taking the place of the
            /// public point.
            /// </summary>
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
                EcEncodedKeyBase other = (EcEncodedKeyBase) o;
                return object.Equals(other.GetDomainParameters(), parameters)
                    && other.GetPrivateValue().Equals(privateValue);
            }
        }
    }
}
