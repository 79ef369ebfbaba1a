/*
 * Converts EC key specs into key objects. ToPublicKey wraps an EcPublicKeySpec's parameters and
 * point, ToPrivateKey wraps an EcPrivateKeySpec's parameters and scalar s, and any other spec type
 * throws. The public key encodes itself by looking up a curve id for its domain parameters and
 * writing the matching named-curve identifier together with the point. Both key types compare by
 * their parameters plus their point or scalar.
 */
using System;

namespace Asn1Codec
{
    internal sealed class EcKeyFactory2 : AsymmetricAlgorithm2
    {
        internal EcKeyFactory2() : base(null)
        {
        }

        internal EcKeyFactory2(string provider) : base(provider)
        {
        }

        public override IPublicKey ToPublicKey(IKeyParameters spec)
        {
            // A null spec also fails here, since null is not an EcPublicKeySpec.
            if (!(spec is EcPublicKeySpec))
            {
                throw new Exception("KeySpec must be an EC public key spec.");
            }
            return new EcPublicKey((EcPublicKeySpec)spec);
        }

        public override IKeyProvider ToPrivateKey(IKeyParameters spec)
        {
            if (!(spec is EcPrivateKeySpec))
            {
                throw new Exception("KeySpec must be an EC public key spec.");
            }
            return new EcPrivateKey((EcPrivateKeySpec)spec);
        }

        private sealed class EcPublicKey : IStructNode, IPublicKey, IBytesSource, IInfoNode
        {
            private EcDomainParameters parameters;
            private EcPoint point;

            internal EcPublicKey(EcPublicKeySpec spec)
            {
                parameters = spec.GetParams();
                point = spec.GetPoint();
            }

            public EcDomainParameters GetInfo()
            {
                return parameters;
            }

            public EcPoint GetStruct()
            {
                return point;
            }

            /// <summary>
            /// The algorithm part is the EC public key object identifier followed by the curve's
            /// own identifier, so the curve is named rather than spelled out. The same curveId also
            /// drives EncodePoint, and the encoded point goes into a BIT STRING (tag 3).
            /// </summary>
            public byte[] GetBytes()
            {
                BerCodec writer = new BerCodec();
                writer.WriteObjectId("1.2.840.10045.2.1");
                int curveId = EcCurveHelper.GetCurveId(parameters);
                writer.WriteObjectId(CryptoEngine.OidForCurve(curveId));
                byte[] algorithm = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteTaggedRaw(algorithm, 48);
                writer.WriteTaggedRaw(EcCurveHelper.EncodePoint(point.GetX().ToByteArray(), point.GetY().ToByteArray(), curveId), 3);
                writer.BeginSequence();
                return writer.ToBytes();
            }

            public override int GetHashCode()
            {
                return parameters.GetHashCode() << 5 + point.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                // The exact-type check ensures that the IStructNode cast below cannot throw.
                // Parameters are compared through object.Equals, which for EcDomainParameters
                // means the same object.
                if (obj.GetType() != GetType())
                {
                    return false;
                }
                IStructNode other = (IStructNode)obj;
                return object.Equals(other.GetInfo(), parameters) && other.GetStruct().Equals(point);
            }
        }

        /// <summary>
        /// Holds the domain parameters and the secret scalar s taken from the spec; neither is
        /// null, because EcPrivateKeySpec rejects nulls.
        /// </summary>
        private sealed class EcPrivateKey : IDetailNode, IKeyProvider, IBytesSource, IInfoNode
        {
            private EcDomainParameters parameters = null;
            private BigNumber s = null;

            internal EcPrivateKey(EcPrivateKeySpec spec)
            {
                parameters = spec.GetParams();
                s = spec.GetS();
            }

            public EcDomainParameters GetInfo()
            {
                return parameters;
            }

            public BigNumber GetDetail()
            {
                return s;
            }

            public byte[] GetBytes()
            {
                return null;
            }

            public override int GetHashCode()
            {
                return parameters.GetHashCode() << 5 + s.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != GetType())
                {
                    return false;
                }
                IDetailNode other = (IDetailNode)obj;
                // Equal keys need the same parameters object and an s that compares equal.
                return object.Equals(other.GetInfo(), parameters) && other.GetDetail().Equals(s);
            }
        }
    }
}
