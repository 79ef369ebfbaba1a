/*
 * Turns RSA key parameter objects into key objects and encodes those keys as ASN.1 byte arrays.
 * ToPublicKey wraps an IRsaPublicKeySpec in RsaPublicKeyInfo. ToPrivateKey picks RsaPrivateKeyInfo
 * for a RsaPrivateCrtKeySpec and RsaPlainPublicKey for any other RsaPublicKeySpec. Each key class
 * reads its values from the spec once, at construction, and exposes them through the node
 * interfaces declared at the end. It counts as equal to any implementer of the matching interface
 * whose values pass ValuesEqual. GetBytes on the public and CRT classes builds nested encodings
 * with a fresh BerCodec for each level.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Cryptographic provider for RSA keys.
    /// </summary>
    internal sealed partial class RsaKeyFactory : AsymmetricAlgorithm2
    {
        /// <summary>
        /// Both constructors only forward a name to AsymmetricAlgorithm2, and this one passes null.
        /// </summary>
        internal RsaKeyFactory()
            : base(null)
        {
        }

        internal RsaKeyFactory(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Creates a public key from an RSA public key spec.
        /// </summary>
        /// <param name="keySpec">
        /// The key spec.
        /// </param>
        /// <returns>
        /// The public key.
        /// </returns>
        /// <exception cref="Exception">
        /// </exception>
        public override IPublicKey ToPublicKey(IKeyParameters keySpec)
        {
            // Only the interface is tested, so any IRsaPublicKeySpec implementer is accepted.
            // Anything else, null included, throws before the cast below.
            bool isPublicSpec = keySpec is IRsaPublicKeySpec;
            if (!isPublicSpec)
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            return (IPublicKey)new RsaKeyFactory.RsaPublicKeyInfo((IRsaPublicKeySpec)keySpec);
        }
        
        /// <summary>
        /// Creates a private key from an RSA key spec.
        /// </summary>
        /// <param name="keySpec">
        /// The key spec.
        /// </param>
        /// <returns>
        /// The private key.
        /// </returns>
        /// <exception cref="Exception">
        /// </exception>
        public override IKeyProvider ToPrivateKey(IKeyParameters keySpec)
        {
            // A null spec fails this test and throws. RsaPrivateCrtKeySpec derives from
            // RsaPublicKeySpec, so CRT and plain specs both pass here and are told apart next.
            bool isRsaSpec = keySpec is RsaPublicKeySpec;
            if (!isRsaSpec)
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            // The flag is reused with the opposite meaning and is now false for a CRT spec. The
            // CRT test has to come after the base-type test: RsaPublicKeySpec alone would also
            // match CRT specs and send them to RsaPlainPublicKey.
            isRsaSpec = !(keySpec is RsaPrivateCrtKeySpec);
            if (!isRsaSpec)
            {
                return new RsaKeyFactory.RsaPrivateKeyInfo((RsaPrivateCrtKeySpec)keySpec);
            }
            else
            {
                return new RsaKeyFactory.RsaPlainPublicKey((RsaPublicKeySpec)keySpec);
            }
        }

        /// <summary>
        /// RSA crypto provider.
        /// Public key specification.
        /// </summary>
        private sealed partial class RsaPublicKeyInfo : IBranchNode, IPublicKey, IBytesSource, IHasRoot
        {
            /// <summary>
            /// The spec is read only here: Y.H gets spec.K() and Y.O gets spec.w(). GetRoot and
            /// GetBranch later return those stored values.
            /// </summary>
            internal RsaPublicKeyInfo(IRsaPublicKeySpec spec)
            {
                Y = new Block8PaddedTransform.Block8PaddedMarker();
                Y.H = null;
                Y.O = null;
                Y.H = spec.K();
                Y.O = spec.w();
            }

            public BigNumber GetBranch()
            {
                return Y.O;
            }

            public BigNumber GetRoot()
            {
                return Y.H;
            }
            
            public byte[] GetBytes()
            {
                // The first codec builds the algorithm identifier content: the rsaEncryption
                // object identifier followed by an ASN.1 NULL parameter.
                BerCodec cf = new BerCodec();
                cf.WriteObjectId("1.2.840.113549.1.1.1");
                cf.WriteNullValue();
                System.Array algorithmId = cf.ToBytes();
                // A fresh codec holds the key values, Y.H and then Y.O, each written under tag 2
                // (INTEGER). BeginSequence is called after both writes.
                cf = new BerCodec();
                cf.WriteTaggedRaw(Y.H.HE(), 2);
                cf.WriteTaggedRaw(Y.O.HE(), 2);
                cf.BeginSequence();
                System.Array keyBytes = cf.ToBytes();
                // This buffer is one byte longer than keyBytes, so a 140-byte key sequence gives
                // 141 bytes. Index 0 holds the BIT STRING unused-bits count, set to 0 below. That
                // leaves keyBytes.Length positions from index 1, which match the offset 1 and the
                // length passed in the next call.
                System.Array bitString = new byte[((byte[])keyBytes).Length + 1];
                ArrayCopier.s<System.Array, System.Array>(
                    (byte[])keyBytes, 0,
                    bitString, 1, ((byte[])keyBytes).Length, 'ʞ', 658);
                (bitString as byte[])[0] = 0;
                // The outer codec writes the algorithm identifier under tag 48 (constructed
                // SEQUENCE) and the bit string under tag 3 (BIT STRING). This is the order of an
                // X.509 SubjectPublicKeyInfo.
                cf = new BerCodec();
                cf.WriteTaggedRaw((byte[])algorithmId, 48);
                cf.WriteTaggedRaw(bitString as byte[], 3);
                cf.BeginSequence();
                return (byte[])cf.ToBytes();
            }

            /// <summary>
            /// The hash uses only the Y.H value, with 0 for null. Keys that differ only in Y.O
            /// therefore share a hash, while Equals still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return Y.H == null ? 0 : Y.H.GetHashCode();
            }

            /// <summary>
            /// Two RSAPublicKey objects are equal if they both have the same modulus and public exponent.
            /// </summary>
            /// <param name="other">
            /// The other object.
            /// </param>
            /// <returns>
            /// The bool.
            /// </returns>
            public override bool Equals(object other)
            {
                // Any IBranchNode is accepted, not just this class, and null returns false. Root
                // is compared before branch, and && stops at the first pair that fails
                // ValuesEqual.
                bool isBranch = other is IBranchNode;
                if (!isBranch)
                {
                    return false;
                }

                return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IBranchNode)other).GetRoot(), Y.H, 575, 576)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as IBranchNode).GetBranch(), Y.O, 737, 670);
            }

        }
        
        /// <summary>
        /// RSA crypto provider.
        /// Private key specification without CRT attributes.
        /// </summary>
        private sealed partial class RsaPlainPublicKey : ILeafNode, IKeyProvider, IBytesSource, IHasRoot
        {
            /// <summary>
            /// Same pattern as RsaPublicKeyInfo: n.H gets spec.GetFirstKey() and n.O gets
            /// spec.GetSecondKey(). GetRoot and GetLeaf return them later.
            /// </summary>
            internal RsaPlainPublicKey(RsaPublicKeySpec spec)
            {
                n = new Block8PaddedTransform.Block8PaddedMarker();
                n.H = null;
                n.O = null;
                n.H = spec.GetFirstKey();
                n.O = spec.GetSecondKey();
            }

            public BigNumber GetLeaf()
            {
                return n.O;
            }

            public BigNumber GetRoot()
            {
                return n.H;
            }

            public byte[] GetBytes()
            {
                
                System.Array encoded = null;
                return (byte[])encoded;
            }

            public override int GetHashCode()
            {
                // Only the n.H value feeds the hash, and it gives 0 when that value is null.
                return n.H == null ? 0 : n.H.GetHashCode();
            }

            public override bool Equals(object other)
            {
                // Equality holds for any ILeafNode whose root and leaf match these values.
                bool isPrivateKey = other is ILeafNode;
                // Null and non-ILeafNode objects return false here. IRootedNode extends ILeafNode,
                // so a RsaPrivateKeyInfo with matching root and leaf also passes when compared
                // from this side.
                if (!isPrivateKey)
                {
                    return false;
                }

                return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as ILeafNode).GetRoot(), n.H, 274, 365)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((ILeafNode)other).GetLeaf(), n.O, 713, 694);
            }
        }
        /// <summary>
        /// RSA crypto provider.
        /// Private key specification using CRT attributes.
        /// </summary>
        private sealed class RsaPrivateKeyInfo : IRootedNode, ILeafNode, IKeyProvider, IBytesSource, IHasRoot
        {
            private BigNumber leaf;

            private BigNumber firstChild;

            private BigNumber fifthChild;

            private BigNumber sixthChild;

            /// <summary>
            /// Four of the eight values live in parts, First to Fourth, and the other four in the
            /// fields above. The getters hide this split, so moving a value means changing the
            /// constructor, its getter, GetBytes and Equals together.
            /// </summary>
            private MelmeTro.FeedOps.Random.ListSources parts;
            internal RsaPrivateKeyInfo(RsaPrivateCrtKeySpec spec)
            {
                parts = new MelmeTro.FeedOps.Random.ListSources();
                parts.First = null;
                leaf = null;
                firstChild = null;
                parts.Second = null;
                parts.Third = null;
                parts.Fourth = null;
                fifthChild = null;
                sixthChild = null;
                // Each slot takes one spec getter. First takes GetFirstKey, leaf GetSecondKey,
                // firstChild GetPrimeP, Second GetPrimeQ, Third GetPrivateExponent, Fourth
                // GetKeyMaterial, fifthChild GetExponentP and sixthChild GetExponentQ.
                parts.First = spec.GetFirstKey();
                leaf = spec.GetSecondKey();
                firstChild = spec.GetPrimeP();
                parts.Second = spec.GetPrimeQ();
                parts.Third = spec.GetPrivateExponent();
                parts.Fourth = spec.GetKeyMaterial();
                fifthChild = spec.GetExponentP();
                sixthChild = spec.GetExponentQ();
            }

            public BigNumber GetFirstChild()
            {
                return firstChild;
            }

            public BigNumber GetSecondChild()
            {
                return parts.Second;
            }

            public BigNumber GetThirdChild()
            {
                return parts.Third;
            }

            public BigNumber GetFourthChild()
            {
                return parts.Fourth;
            }

            public BigNumber GetFifthChild()
            {
                return fifthChild;
            }

            public BigNumber GetSixthChild()
            {
                return sixthChild;
            }

            public BigNumber GetLeaf()
            {
                return leaf;
            }

            public BigNumber GetRoot()
            {
                return parts.First;
            }

            public byte[] GetBytes()
            {
                System.Array algorithmId = null;
                System.Array keyBytes = null;
                // Three levels are built, each with a fresh codec: the algorithm identifier, the
                // key sequence, and an outer wrapper that takes the bytes of the first two.
                BerCodec cf = new BerCodec();
                cf.WriteObjectId("1.2.840.113549.1.1.1");
                cf.WriteNullValue();
                algorithmId = cf.ToBytes();
                cf = new BerCodec();
                // The key sequence opens with integer 0, followed by eight values under tag 2
                // (INTEGER). Their order is root, first child, leaf, second to fourth child, then
                // fifth and sixth child, which differs from the getter numbering.
                cf.WriteInt(0);
                cf.WriteTaggedRaw(parts.First.HE(), 2);
                cf.WriteTaggedRaw(firstChild.HE(), 2);
                cf.WriteTaggedRaw(leaf.HE(), 2);
                cf.WriteTaggedRaw(parts.Second.HE(), 2);
                cf.WriteTaggedRaw(parts.Third.HE(), 2);
                cf.WriteTaggedRaw(parts.Fourth.HE(), 2);
                cf.WriteTaggedRaw(fifthChild.HE(), 2);
                cf.WriteTaggedRaw(sixthChild.HE(), 2);
                cf.BeginSequence();
                keyBytes = cf.ToBytes();
                // The outer level writes integer 0, the algorithm identifier under tag 48
                // (SEQUENCE) and the key sequence under tag 4 (OCTET STRING). This is the order of
                // a PKCS#8 PrivateKeyInfo. algorithmId is reused to hold the finished bytes.
                cf = new BerCodec();
                cf.WriteInt(0);
                cf.WriteTaggedRaw(algorithmId as byte[], 48);
                cf.WriteTaggedRaw(keyBytes as byte[], 4);
                cf.BeginSequence();
                algorithmId = cf.ToBytes();
                return algorithmId as byte[];
            }

            public override int GetHashCode()
            {
                // The hash depends only on the root value, with 0 when it is null.
                return parts.First == null ? 0 : parts.First.GetHashCode();
            }

            public override bool Equals(object other)
            {
                // Any IRootedNode is accepted. The first six pairs go through ValuesEqual, and the
                // fifth and sixth call Equals on the other object's values. The pairs are checked
                // in order and && stops at the first mismatch.
                bool isRooted = other is IRootedNode;
                if (!isRooted)
                {
                    return false;
                }

                return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as IRootedNode).GetRoot(), parts.First, 928, 991)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as IRootedNode).GetFirstChild(), firstChild, 945, 974)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as IRootedNode).GetLeaf(), this.leaf, 0, 127)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((other as IRootedNode).GetSecondChild(), parts.Second, 1006, 913)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRootedNode)other).GetThirdChild(), parts.Third, 280, 359)
                    && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRootedNode)other).GetFourthChild(), parts.Fourth, 314, 325)
                    && (other as IRootedNode).GetFifthChild().Equals(fifthChild) && (other as IRootedNode).GetSixthChild().Equals(this.sixthChild);
            }
        }
    }

    /// <summary>
    /// This is the one getter all three key classes share, and each GetHashCode is built from the
    /// same value it returns.
    /// </summary>
    internal interface IHasRoot {
        BigNumber GetRoot();
    }

    /// <summary>
    /// RsaPublicKeyInfo.Equals tests against this interface, so any implementer with matching root
    /// and branch counts as equal.
    /// </summary>
    internal interface IBranchNode : IPublicKey, IBytesSource, IHasRoot {
        BigNumber GetBranch();
    }

    /// <summary>
    /// RsaPlainPublicKey.Equals tests against this interface, which IRootedNode extends.
    /// </summary>
    internal interface ILeafNode : IKeyProvider, IBytesSource, IHasRoot {
        BigNumber GetLeaf();
    }

    /// <summary>
    /// With GetRoot and GetLeaf, these six getters make up the eight values that RsaPrivateKeyInfo
    /// stores, encodes and compares.
    /// </summary>
    internal interface IRootedNode : ILeafNode, IKeyProvider, IBytesSource, IHasRoot {
        BigNumber GetFirstChild();
        BigNumber GetSecondChild();
        BigNumber GetThirdChild();
        BigNumber GetFourthChild();
        BigNumber GetFifthChild();
        BigNumber GetSixthChild();
    }
}
