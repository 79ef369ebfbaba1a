/*
 * Builds EC keys from an EC private key DER with context sections [0] and [1], a PKCS#8 wrapper
 * around it, X.509 SubjectPublicKeyInfo, a binary blob or a stream carrying a curve name, or
 * values passed in directly. The parsing constructors resolve Curve, either from a named-curve OID
 * through EcdsaCngKey's tables or from explicit parameters through ParseEcParameters. They then
 * decode the public point with DecodePoint against that curve's OID and/or read the private
 * scalar. ValidateKey finally turns the fields into the "EC" factory's engine and private
 * parameters. The curve OID has to be known before DecodePoint runs, because it sets the expected
 * point length.
 */
using BigNumber = Asn1Codec.BigNumber;
namespace SqlFunctions {
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Base class for EC keys.
    /// </summary>
    abstract class EcKeyBase : AsymmetricKeyBase
    {
        /// <summary>
        /// PublicPoint holds the point's X and Y, PrivateValue the scalar and Curve the domain
        /// parameters; ValidateKey requires Curve and at least one of the other two.
        /// </summary>
        protected internal EcCurveParameters PublicPoint = null;
        protected internal BigNumber PrivateValue = null;
        protected internal EcDomainParams Curve = null;

        protected internal EcKeyBase()
        {
            KeyType = 3;
        }

        /// <summary>
        /// Creates the public and private keys from the key components.
        /// </summary>
        protected internal void ValidateKey(string keyspec)
        {
            // These checks sit outside the try, so their messages reach the caller as written.
            if (Curve == null) throw new AuthException(280, "EC key data contained no EC parameter.");
            if (PublicPoint == null && PrivateValue == null) throw new AuthException(280, "EC key data contained no public or private values.");

            try
            {
                AsymmetricFactory f = CreateAlgorithm("EC", keyspec);

                // No public point is derived from the scalar, unlike in the DSA base, so a
                // private-only key such as EcPrivateKeyStream leaves Engine null.
                if (PublicPoint != null) Engine = f.GeneratePublic(new EcKeySpec(PublicPoint, Curve));
                if (PrivateValue != null) KeyParameters = f.GeneratePrivate(new EcPrivateParams(PrivateValue, Curve));
            }
            catch (Exception)
            {
                throw new AuthException(280, "Could not validate EC key data.");
            }
        }

        public override int KeySize()
        {
            // The key size is the bit length of the curve's field prime; the scalar or the X
            // coordinate is used only when no curve is known.
            if (Curve != null) return ((EcFieldElement)Curve.GetCurve().GetField()).GetValue().BitLength();
            // These fallbacks can report less than the curve size, for example for a scalar whose
            // top bits are zero.
            if (PrivateValue != null) return PrivateValue.BitLength();
            if (PublicPoint != null) return PublicPoint.GetX().BitLength();

            return 0;
        }

        /// <summary>
        /// Writes 0x04, then X and Y, each padded to CurveByteSize(size), the same lookup
        /// DecodePoint applies to a curve index; a byte size of 32 yields 65 bytes.
        /// </summary>
        public static byte[] EncodePoint(byte[] x, byte[] y, int size)
        {
            ByteBuilder bb = new ByteBuilder();

            bb.AppendByte(4);
            bb.AppendBytes(EcdsaCngKey.PadToSize(x, EcdsaCngKey.CurveByteSize(size)));
            bb.AppendBytes(EcdsaCngKey.PadToSize(y, EcdsaCngKey.CurveByteSize(size)));

            return bb.ToArray();
        }

        public static EcCurveParameters DecodePoint(byte[] key, string curve)
        {
            // A null key yields a null point, which leaves PublicPoint unset.
            if (key == null) return null;

            key = CryptoHelper.TrimLeadingZero(key);

            // A negative byte size means the OID matched no known curve.
            int size = EcdsaCngKey.CurveByteSize(EcdsaCngKey.OidToCurveIndex(curve));
            if (size < 0) throw new AuthException(280, "Error decoding key: unknown curve information.");
            // Only the uncompressed form is accepted. With a 32-byte size the key must be 65 bytes
            // long, with X taken from bytes 1 to 32 and Y from bytes 33 to 64.
            if (key[0] != 0x04 || key.Length != 2 * size + 1) throw new AuthException(280, "Error decoding key: invalid EC public key.");

            return new EcCurveParameters(new BigNumber(1, ByteUtils.Copy(key, 1, size)), new BigNumber(1, ByteUtils.Copy(key, size + 1, size)));
        }

        protected internal static EcDomainParams CreateCurve(string curve)
        {
            EcDomainParams ppar = null;

            // Looks the OID up in EcdsaCngKey's curve table. The curve is built from the field
            // prime, A and B with no seed, and the domain adds G, the order and the cofactor.
            CurveParameters ecpSN = EcdsaCngKey.GetCurveParameters(EcdsaCngKey.OidToCurveIndex(curve));
            if (ecpSN == null) throw new AuthException(280, "Error decoding key: unsupported EC curve.");

            EcCurve ppCurve = new EcCurve(new EcFieldElement(new BigNumber(1, ecpSN.Prime)), new BigNumber(1, ecpSN.A), new BigNumber(1, ecpSN.B), null);

            ppar = new EcDomainParams(ppCurve, new EcCurveParameters(new BigNumber(1, ecpSN.GX), new BigNumber(1, ecpSN.GY)), new BigNumber(1, ecpSN.Order), ecpSN.Cofactor);

            return ppar;
        }

        public static string MapCurveNameToOid(string curve)
        {
            // Matching ignores case and covers only nistp256, nistp384 and nistp521; any other
            // name, or null, gives null.
            if (curve == null) return null;

            string ssl = null;

            if (ByteUtils.EqualsIgnoreCase(curve, "nistp256")) ssl = EcdsaCngKey.P256Oid;
            else if (ByteUtils.EqualsIgnoreCase(curve, "nistp384")) ssl = EcdsaCngKey.P384Oid;
            else if (ByteUtils.EqualsIgnoreCase(curve, "nistp521")) ssl = EcdsaCngKey.P521Oid;

            return ssl;
        }

        /// <summary>
        /// Repacks the domain parameters as unsigned bytes in a CurveParameters record and returns
        /// IdentifyCurve's answer, which callers turn into an OID with CurveIndexToOid. Null
        /// parameters give -1.
        /// </summary>
        public static int GetFieldSize(EcDomainParams par)
        {
            if (par == null) return -1;

            EcFieldElement f = (EcFieldElement)par.GetCurve().GetField();

            CurveParameters curveData = new CurveParameters(ToBytes(f.GetValue()), ToBytes(par.GetCurve().GetA()), ToBytes(par.GetCurve().GetB()), ToBytes(par.GetG().GetX()), ToBytes(par.GetG().GetY()), ToBytes(par.GetN()), par.GetCurve().GetCofactor(), "");

            return EcdsaCngKey.IdentifyCurve(curveData);
        }

        protected internal static byte[] ToBytes(BigNumber v)
        {
            if (v == null) return null;
            return v.ToByteArrayUnsigned();
        }

    } // EcKeyBase

    /// <summary>
    /// Contains key data for an EC private key in DER format.
    /// </summary>
    class EcPrivateKey : EcKeyBase
    {
        protected internal EcPrivateKey()
        {
        }

        /// <summary>
        /// No curve is known beforehand, so the key has to carry its parameters in section [0];
        /// otherwise ValidateKey rejects it for lacking a curve.
        /// </summary>
        public EcPrivateKey(byte[] spki, string keyspec)
        {
            ParseEcKey(spki, keyspec, null);
        }

        /// <summary>
        /// Parses explicit curve parameters: a version, a field identifier with the prime, a curve
        /// with A, B and an optional seed, the base point, the order and an optional cofactor.
        /// </summary>
        protected internal static EcDomainParams ParseEcParameters(byte[] encoding)
        {
            EcDomainParams ppar = null;
            Asn1Stream bb = new Asn1Stream(encoding);

            bb.ReadInteger();

            // the field of the curve
            Asn1Stream bbField = new Asn1Stream(bb.ReadContentBytes());
            // The field type identifier is read and discarded; only the prime is kept.
            bbField.ReadArcArray();
            BigNumber prime = new BigNumber(1, bbField.ReadContentBytes());
            EcFieldElement field = new EcFieldElement(prime);

            // the curve coefficients and the optional seed
            Asn1Stream bbCurve = new Asn1Stream(bb.ReadContentBytes());
            BigNumber a = new BigNumber(1, bbCurve.ReadContentBytes());
            BigNumber b = new BigNumber(1, bbCurve.ReadContentBytes());
            byte[] seed = null;
            if (!bbCurve.HasMore())
            {
                seed = bbCurve.ReadBitStringBytes();
            }
            EcCurve ppCurve = new EcCurve(field, a, b, seed);

            // the base point
            byte[] point = bb.ReadContentBytes();
            // The encoded base point is one prefix byte plus two equal-length coordinates, so a
            // 65-byte point gives a 32-byte X and Y.
            int size = (point.Length - 1) / 2;
            byte[] x = new byte[size];
            byte[] y = new byte[size];
            EcdsaCngKey.DecodePoint(point, ref x, ref y);
            EcCurveParameters g = new EcCurveParameters(new BigNumber(1, x), new BigNumber(1, y));

            BigNumber order = new BigNumber(1, bb.ReadContentBytes());
            // A cofactor of 1 is used when none is encoded.
            int cofactor = 1;
            if (!bb.HasMore())
            {
                cofactor = bb.ReadInteger();
            }

            ppar = new EcDomainParams(ppCurve, g, order, cofactor);

            return ppar;
        }

        /// <summary>
        /// Reads the version, the private scalar, the optional [0] curve parameters and the
        /// optional [1] public key. A curve from [0] replaces the curve argument; otherwise the
        /// argument names the curve used to decode the point.
        /// </summary>
        protected internal void ParseEcKey(byte[] encoding, string keyspec, string curve)
        {
            Asn1Stream bb = new Asn1Stream(encoding);
            string error;

            try
            {
                bb.Compact();
                bb.ReadInteger();
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            try
            {
                PrivateValue = new BigNumber(1, bb.ReadContentBytes());
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            byte[] attrs = null;
            Asn1Stream bbAttrs;
            // attrs stays null when the HasMore test skips this read, and then neither optional
            // section is parsed.
            if (!bb.HasMore())
            {
                attrs = bb.ReadContentBytes();
            }

            // the curve parameters (if there) will be in context-specific section [0]
            if (attrs != null && (bb.GetTag() & 32) == 32 && (bb.GetTag() & 15) == 0)
            {
                bbAttrs = new Asn1Stream(attrs);
                // Bit 16 of the first byte separates an explicit parameters SEQUENCE from a
                // named-curve OID.
                if ((bbAttrs.PeekByte() & 16) == 16)
                {
                    // explicit EC curve
                    Curve = ParseEcParameters(bbAttrs.ReadContentBytes());
                    // An OID is recovered for explicit parameters so that DecodePoint can size the
                    // point.
                    curve = EcdsaCngKey.CurveIndexToOid(GetFieldSize(Curve));
                }
                else
                {
                    // EC curve named by its OID
                    curve = bbAttrs.ReadOidText();
                    Curve = CreateCurve(curve);
                }

                // The next element is read so that the [1] test below sees its tag.
                if (!bb.HasMore())
                {
                    attrs = bb.ReadContentBytes();
                }
            }

            // the public key (if there) will be in context-specific section [1]
            if (attrs != null && (bb.GetTag() & 32) == 32 && (bb.GetTag() & 15) == 1)
            {
                bbAttrs = new Asn1Stream(attrs);
                // The point is decoded against the curve from [0] or the one passed in.
                PublicPoint = DecodePoint(bbAttrs.ReadBitStringBytes(), curve);
            }

            // Curve is still null when neither [0] nor a subclass supplied one, and ValidateKey
            // then rejects the key.
            ValidateKey(keyspec);
        }

    } // EcPrivateKey

    /// <summary>
    /// Contains EC key data wrapped in PKCS#8.
    /// </summary>
    sealed class EcEncryptedPrivateKey : EcPrivateKey
    {
        /// <summary>
        /// Expects a version, an algorithm identifier naming the curve and the wrapped EC private
        /// key, which ParseEcKey parses using the curve found here.
        /// </summary>
        public EcEncryptedPrivateKey(byte[] pki, string keyspec)
        {
            Asn1Stream bb = new Asn1Stream(pki);

            try
            {
                bb.Compact();
                bb.ReadInteger();
            }
            catch (System.Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // the algorithm identifier tells us what curve we're using
            byte[] encoding = bb.ReadContentBytes();
            if ((bb.GetTag() & 16) == 16)
            {
                Asn1Stream bbCurve = new Asn1Stream(encoding);
                // Skips the algorithm OID so that the next item is the curve.
                bbCurve.ReadOidText();
                string curve = null;

                if ((bbCurve.PeekByte() & 16) == 16)
                {
                    // explicit EC curve
                    Curve = ParseEcParameters(bbCurve.ReadContentBytes());
                    curve = EcdsaCngKey.CurveIndexToOid(GetFieldSize(Curve));
                }
                else
                {
                    // EC curve named by its OID
                    curve = bbCurve.ReadOidText();
                    Curve = CreateCurve(curve);
                }

                // ParseEcKey repeats its own Compact and version read on the inner encoding and
                // finishes with ValidateKey.
                encoding = bb.ReadContentBytes();
                ParseEcKey(encoding, keyspec, curve);
            }
        }
    } // EcEncryptedPrivateKey

    /// <summary>
    /// Contains key data for an EC public key in X.509 SubjectPublicKeyInfo format.
    /// </summary>
    sealed class EcPublicKeySpki : EcKeyBase
    {
        /// <summary>
        /// Expects an algorithm identifier carrying the EC public key OID and the curve, followed
        /// by the point as a BIT STRING; the result is public-only.
        /// </summary>
        public EcPublicKeySpki(byte[] data, string keyspec)
        {
            Asn1Stream bb = new Asn1Stream(data);

            try
            {
                bb.Compact();
            }
            catch (System.Exception)
            {
                string error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // the algorithm identifier tells us what curve we're using
            Asn1Stream bbCurve = bb.ReadSubStream();
            // Any other algorithm OID is rejected here, outside a try, so this message is kept.
            if (!"1.2.840.10045.2.1".Equals(bbCurve.ReadOidText()))
            {
                string error = "Unknown EC public key format.";
                throw new AuthException(280, error);
            }

            string curve = null;
            if ((bbCurve.PeekByte() & 16) == 16)
            {
                // explicit EC curve
                Curve = EcPrivateKey.ParseEcParameters(bbCurve.ReadContentBytes());
                curve = EcdsaCngKey.CurveIndexToOid(GetFieldSize(Curve));
            }
            else
            {
                // EC curve named by its OID
                curve = bbCurve.ReadOidText();
                Curve = CreateCurve(curve);
            }

            PublicPoint = DecodePoint(bb.ReadBitStringBytes(), curve);

            ValidateKey(keyspec);
        }
    } // EcPublicKeySpki

    /// <summary>
    /// Contains EC private key data in a binary key blob.
    /// </summary>
    sealed class EcPrivateKeyStream : EcKeyBase
    {
        /// <summary>
        /// Reads a big-endian blob: two 32-bit words that are skipped, a length-prefixed curve name
        /// mapped to an OID, and then the scalar as a 32-bit bit count followed by (bits + 7) / 8
        /// bytes.
        /// </summary>
        public EcPrivateKeyStream(byte[] pki, string keyspec)
        {
            string oid = null;
            ByteBuffer2 bb = null;
            string error;

            try
            {
                bb = new ByteBuffer2(pki);
                bb.ReadInt32();
                bb.ReadInt32();
                oid = MapCurveNameToOid(bb.ReadStringField());
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // CreateCurve runs outside the try, so its unsupported-curve message reaches the
            // caller.
            Curve = CreateCurve(oid);
            try
            {
                // A bit count of 256 reads 32 bytes, and 521 reads 66.
                PrivateValue = new BigNumber(1, bb.ReadBigIntegerBytes());
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            // No public point is read, so ValidateKey builds only KeyParameters.
            ValidateKey(keyspec);
        }
    } // EcPrivateKeyStream

    /// <summary>
    /// Contains EC public key data in length-prefixed format.
    /// </summary>
    sealed class EcKeyFromStreams : EcKeyBase
    {
        /// <summary>
        /// Reads a length-prefixed curve name and then a length-prefixed encoded point from the
        /// caller's buffer, advancing it past both; the key is public-only.
        /// </summary>
        public EcKeyFromStreams(ByteBuffer2 bb, string keyspec)
        {
            string error;
            string oid = null;

            try
            {
                oid = MapCurveNameToOid(bb.ReadStringField());
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            Curve = CreateCurve(oid);

            try
            {
                // Invalid-point errors from DecodePoint are also caught here and replaced by the
                // password message.
                PublicPoint = DecodePoint(bb.ReadLengthPrefixed(), oid);
            }
            catch (System.Exception)
            {
                error = "Error decoding key: password was incorrect.";
                throw new AuthException(280, error);
            }

            ValidateKey(keyspec);
        }
    } // EcKeyFromStreams

    /// <summary>
    /// Contains EC key data given as a curve, a public point and a private value.
    /// </summary>
    sealed class EcKeyFromParameters : EcKeyBase
    {
        /// <summary>
        /// curve is an OID for CreateCurve; q or d may be null, but not both.
        /// </summary>
        public EcKeyFromParameters(string curve, EcCurveParameters q, BigNumber d, string keyspec)
        {
            Curve = CreateCurve(curve);
            PublicPoint = q;
            PrivateValue = d;
            ValidateKey(keyspec);
        }

    } // EcKeyFromParameters
}
