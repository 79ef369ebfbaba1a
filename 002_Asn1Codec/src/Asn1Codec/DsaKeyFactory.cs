/*
 * Turns DSA key specs into key objects that can write themselves as BER bytes. ToPublicKey accepts
 * only an EncryptionKeySpec and reads its first value as y and the next three as p, q and g.
 * ToPrivateKey accepts only a DsaKeySpec, read the same way with x in place of y. Both key types
 * keep p, q and g in a DsaParameters holder. Both GetBytes methods build their structure from the
 * inside out: each inner piece is encoded with a fresh BerCodec, and its bytes are embedded in the
 * next layer.
 */
using System;

namespace Asn1Codec
{
    internal sealed class DsaKeyFactory : AsymmetricAlgorithm2
    {
        internal DsaKeyFactory() : base(null)
        {
        }

        internal DsaKeyFactory(string provider) : base(provider)
        {
        }

        public override IPublicKey ToPublicKey(IKeyParameters spec)
        {
            // A null spec also lands here, since null is not an EncryptionKeySpec, so the failure
            // is a plain Exception and not an invalid-cast error.
            if (!(spec is EncryptionKeySpec))
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }
            return new DsaPublicKey((EncryptionKeySpec)spec);
        }

        public override IKeyProvider ToPrivateKey(IKeyParameters spec)
        {
            if (!(spec is DsaKeySpec))
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }
            return new DsaPublicKeyAlternate((DsaKeySpec)spec);
        }

        /// <summary>
        /// Fixed holder whose Left, Middle and Right are p, q and g in constructor order. It does
        /// not override Equals, so key equality compares its three values one by one.
        /// </summary>
        private sealed class DsaParameters : INodeTriple
        {
            private BigNumber p;
            private BigNumber q;
            private BigNumber g;

            internal DsaParameters(BigNumber p, BigNumber q, BigNumber g)
            {
                this.p = p;
                this.q = q;
                this.g = g;
            }

            public BigNumber GetLeft()
            {
                return p;
            }

            public BigNumber GetMiddle()
            {
                return q;
            }

            public BigNumber GetRight()
            {
                return g;
            }
        }

        private sealed class DsaPublicKey : IBranchPair, INodeHolder, IPublicKey, IBytesSource
        {
            private BigNumber y;
            private INodeTriple parameters;

            internal DsaPublicKey(EncryptionKeySpec spec)
            {
                y = spec.GetFirstValue();
                parameters = new DsaParameters(spec.GetSecondValue(), spec.GetThirdValue(), spec.GetFourthValue());
            }

            public BigNumber GetBranchNode()
            {
                return y;
            }

            public INodeTriple GetHeldNode()
            {
                return parameters;
            }

            /// <summary>
            /// The algorithm part is the DSA object identifier followed by a SEQUENCE (tag 48) of
            /// three INTEGERs (tag 2): p, q and g. The key part is a BIT STRING (tag 3) that wraps
            /// the INTEGER y.
            /// </summary>
            public byte[] GetBytes()
            {
                BerCodec writer = new BerCodec();
                writer.WriteTaggedRaw(parameters.GetLeft().ToByteArray(), 2);
                writer.WriteTaggedRaw(parameters.GetMiddle().ToByteArray(), 2);
                writer.WriteTaggedRaw(parameters.GetRight().ToByteArray(), 2);
                byte[] parameterBytes = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteObjectId("1.2.840.10040.4.1");
                writer.WriteTaggedRaw(parameterBytes, 48);
                byte[] algorithm = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteTaggedRaw(y.ToByteArray(), 2);
                byte[] keyBytes = writer.ToBytes();
                // A BIT STRING's first content byte counts the unused bits in its last byte. The
                // encoded key fills whole bytes, so that count is 0 and the key bytes are shifted
                // right by one.
                byte[] bitString = new byte[keyBytes.Length + 1];
                Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
                bitString[0] = 0;

                writer = new BerCodec();
                // The identifier and its parameter sequence are wrapped together in one SEQUENCE
                // here, ahead of the key bits.
                writer.WriteTaggedRaw(algorithm, 48);
                writer.WriteTaggedRaw(bitString, 3);
                writer.BeginSequence();
                return writer.ToBytes();
            }

            public override int GetHashCode()
            {
                // A null y hashes to 0; keys that are equal under Equals share y and so share this
                // hash.
                return y == null ? 0 : y.GetHashCode();
            }

            /// <summary>
            /// Compares parameters before the key value; equality requires all three parameters and
            /// y to match. The hash code is y's, so equal keys hash alike.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Any IBranchPair implementation can compare equal, not only this class; null or
                // an unrelated type returns false.
                if (!(obj is IBranchPair))
                {
                    return false;
                }
                IBranchPair other = (IBranchPair)obj;
                INodeTriple otherParameters = other.GetHeldNode();
                // The parameters are compared first, through object.Equals, which treats two nulls
                // as equal. Only then is y checked, by calling Equals on the other key's value.
                return object.Equals(otherParameters.GetLeft(), parameters.GetLeft())
                    && object.Equals(otherParameters.GetMiddle(), parameters.GetMiddle())
                    && object.Equals(otherParameters.GetRight(), parameters.GetRight())
                    && other.GetBranchNode().Equals(y);
            }
        }

        private sealed class DsaPublicKeyAlternate : IPairedNode, INodeHolder, IKeyProvider, IBytesSource
        {
            private BigNumber x;
            private INodeTriple parameters;

            internal DsaPublicKeyAlternate(DsaKeySpec spec)
            {
                x = spec.GetAlpha();
                parameters = new DsaParameters(spec.GetBeta(), spec.GetGamma(), spec.GetDelta());
            }

            public BigNumber GetPair()
            {
                return x;
            }

            public INodeTriple GetHeldNode()
            {
                return parameters;
            }

            /// <summary>
            /// Writes INTEGER 0, then the same algorithm SEQUENCE as the public key, then an OCTET
            /// STRING (tag 4) wrapping the INTEGER x. There is no unused-bits byte here, because an
            /// OCTET STRING has none.
            /// </summary>
            public byte[] GetBytes()
            {
                BerCodec writer = new BerCodec();
                writer.WriteTaggedRaw(parameters.GetLeft().ToByteArray(), 2);
                writer.WriteTaggedRaw(parameters.GetMiddle().ToByteArray(), 2);
                writer.WriteTaggedRaw(parameters.GetRight().ToByteArray(), 2);
                byte[] parameterBytes = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteObjectId("1.2.840.10040.4.1");
                writer.WriteTaggedRaw(parameterBytes, 48);
                byte[] algorithm = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteTaggedRaw(x.ToByteArray(), 2);
                byte[] keyBytes = writer.ToBytes();

                writer = new BerCodec();
                writer.WriteInt(0);
                writer.WriteTaggedRaw(algorithm, 48);
                writer.WriteTaggedRaw(keyBytes, 4);
                writer.BeginSequence();
                return writer.ToBytes();
            }

            public override int GetHashCode()
            {
                // The hash is x's alone, or 0 for a null x, which matches Equals because Equals
                // requires an equal x.
                return x == null ? 0 : x.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is IPairedNode))
                {
                    return false;
                }
                IPairedNode other = (IPairedNode)obj;
                INodeTriple otherParameters = other.GetHeldNode();
                return object.Equals(otherParameters.GetLeft(), parameters.GetLeft())
                    && object.Equals(otherParameters.GetMiddle(), parameters.GetMiddle())
                    && object.Equals(otherParameters.GetRight(), parameters.GetRight())
                    && other.GetPair().Equals(x);
            }
        }
    }

    internal interface IPairedNode : INodeHolder, IKeyProvider, IBytesSource {
        BigNumber GetPair();
    }

    internal interface IBranchPair : INodeHolder, IPublicKey, IBytesSource {
        BigNumber GetBranchNode();
    }

    internal interface INodeHolder {
        INodeTriple GetHeldNode();
    }
}
