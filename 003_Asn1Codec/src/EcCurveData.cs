/*
 * Holds one elliptic curve's parameters as big-endian byte arrays: prime or polynomial bytes,
 * coefficients, generator, order, cofactor and seed. It fills them from built-in hex tables by
 * numeric curve id, maps identifier byte arrays to and from those ids, and converts points to and
 * from a one-byte-prefixed encoding. LoadCurve records the id, fetches the identifier bytes with
 * GetOidBytes and runs ApplyCurveDefinition. That method calls the setters in a fixed order,
 * because SetPrime and the binary-field setters branch on PointEncoding. For binary fields, four
 * integers in fieldParams, scalarA and scalarB are kept in step with Prime through ScalarMath.
 * EncodePoint and DecodePoint size every coordinate from the same curve state.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// A mutable parameter holder. Instances start empty from either constructor and are filled in
    /// place by LoadCurve or the individual setters, and nothing is frozen afterwards. Any later
    /// setter call therefore changes what EncodePoint and DecodePoint see for this curve. The
    /// static methods receive the instance to read or fill as an argument and keep no reference to
    /// it after returning.
    /// </summary>
    internal sealed class EcCurveData
    {
        #region Constants
        /// <summary>
        /// PointEncoding takes one of these four consecutive values, and despite the name it
        /// chooses the field kind. FieldTypePrime sizes coordinates from Prime.Length and takes
        /// parity from y's last byte. FieldTypeBinary sizes them from fieldParams.Tag and makes
        /// SetPrime and the four integer setters work through the polynomial helpers.
        /// FieldTypeNone, the constructor default, fails IsValid and falls into the Tag-based width
        /// branch of EncodePoint and DecodePoint.
        /// </summary>
        public const int FieldTypeNone = 24576;
        public const int FieldTypePrime = 24577;
        public const int FieldTypeBinary = 24578;
        public const int FieldTypeOther = 24579;

        /// <summary>
        /// Values for CurveId, assigned by SetCurveFamily. They run without gaps from FamilyNone to
        /// FamilyB571, and IsValid depends on that with a single range test, so a new family placed
        /// outside the span would fail validation. Every family except FamilyNone makes
        /// SetCurveFamily load a fixed prime or polynomial text and pick the matching encoding.
        /// </summary>
        public const int FamilyNone = 24832;
        public const int FamilyP192 = 24833;
        public const int FamilyP224 = 24834;
        public const int FamilyP256 = 24835;
        public const int FamilyP384 = 24836;
        public const int FamilyP521 = 24837;
        public const int FamilyB163 = 24838;
        public const int FamilyB233 = 24839;
        public const int FamilyB283 = 24840;
        public const int FamilyB409 = 24841;
        public const int FamilyB571 = 24842;

        /// <summary>
        /// Numeric curve ids, stored in fieldParams.Flags by LoadCurve and used as switch labels by
        /// ApplyCurveDefinition and GetOidBytes. All values lie between 0 and UnspecifiedCurveId
        /// (80), which is exactly the range IsValid accepts for Flags. Several names share one
        /// value, and C# does not allow the same constant twice as case labels in one switch, so
        /// each shared value has a single label per switch.
        /// </summary>
        public const int Secp112r1Id = 78;
        public const int Secp112r2Id = 79;
        public const int Secp128r1Id = 5;
        public const int Secp128r2Id = 6;
        public const int Secp160k1Id = 7;
        public const int Secp160r1Id = 8;
        public const int Secp160r2Id = 9;
        public const int Secp192k1Id = 10;
        public const int Secp192r1Id = 11;
        public const int Secp224k1Id = 12;
        public const int Secp224r1Id = 13;
        public const int Secp256k1Id = 14;
        public const int Sect113r1Id = 15;
        public const int Sect113r2Id = 16;
        public const int Sect131r1Id = 17;
        public const int Sect131r2Id = 18;
        public const int Sect163k1Id = 19;
        public const int Sect163r1Id = 20;
        public const int Sect163r2Id = 21;
        public const int Sect193r1Id = 22;
        public const int Sect193r2Id = 23;
        public const int Sect233k1Id = 24;
        public const int Sect233r1Id = 25;
        public const int Sect239k1Id = 26;
        public const int Sect283k1Id = 27;
        public const int Sect283r1Id = 28;
        public const int Sect409k1Id = 29;
        public const int Sect409r1Id = 30;
        public const int Sect571k1Id = 31;
        public const int Sect571r1Id = 32;
        /// <summary>
        /// Same value as Secp192r1Id (11). LookupCurveId returns it for OidPrime192v1, and every
        /// switch handles it through the Secp192r1Id label, so both names load and encode the same
        /// curve.
        /// </summary>
        public const int Prime192v1Id = 11;
        public const int Prime192v2Id = 33;
        public const int Prime192v3Id = 34;
        public const int Prime239v1Id = 35;
        public const int Prime239v2Id = 36;
        public const int Prime239v3Id = 37;
        /// <summary>
        /// Equal to P256Id. Zero is also the lowest value IsValid accepts for fieldParams.Flags, so
        /// this id passes the range check.
        /// </summary>
        public const int Prime256v1Id = 0;
        public const int C2pnb163v1Id = 38;
        public const int C2pnb163v2Id = 39;
        public const int C2pnb163v3Id = 40;
        public const int C2pnb176w1Id = 41;
        public const int C2tnb191v1Id = 42;
        public const int C2tnb191v2Id = 43;
        public const int C2tnb191v3Id = 44;
        public const int C2onb191v4Id = 45;
        public const int C2onb191v5Id = 46;
        public const int C2pnb208w1Id = 47;
        public const int C2tnb239v1Id = 48;
        public const int C2tnb239v2Id = 49;
        public const int C2tnb239v3Id = 50;
        public const int C2onb239v4Id = 51;
        public const int C2onb239v5Id = 52;
        public const int C2pnb272w1Id = 53;
        public const int C2pnb304w1Id = 54;
        public const int C2tnb359v1Id = 55;
        public const int C2pnb368w1Id = 56;
        public const int C2tnb431r1Id = 57;
        /// <summary>
        /// Aliases for ids already declared. P192Id and P224Id equal Secp192r1Id and Secp224r1Id.
        /// B163Id through B571Id equal the Sect r1/r2 ids; for example B163Id is 21, the same as
        /// Sect163r2Id. K163Id through K571Id equal the Sect k1 ids. P384Id and P521Id alone hold
        /// the values 1 and 2.
        /// </summary>
        public const int P192Id = 11;
        public const int P224Id = 13;
        public const int P256Id = 0;
        public const int P384Id = 1;
        public const int P521Id = 2;
        public const int B163Id = 21;
        public const int B233Id = 25;
        public const int B283Id = 28;
        public const int B409Id = 30;
        public const int B571Id = 32;
        public const int K163Id = 19;
        public const int K233Id = 24;
        public const int K283Id = 27;
        public const int K409Id = 29;
        public const int K571Id = 31;
        /// <summary>
        /// Gost ids occupy 58 to 63 in a block of their own. LookupCurveId, GetOidBytes and
        /// ApplyCurveDefinition each have one entry per id in this block.
        /// </summary>
        public const int GostTestId = 58;
        public const int GostCurve1Id = 59;
        public const int GostCurve2Id = 60;
        public const int GostCurve3Id = 61;
        public const int GostExchange1Id = 62;
        public const int GostExchange2Id = 63;
        public const int BrainpoolP160r1Id = 64;
        public const int BrainpoolP160t1Id = 65;
        public const int BrainpoolP192r1Id = 66;
        public const int BrainpoolP192t1Id = 67;
        public const int BrainpoolP224r1Id = 68;
        public const int BrainpoolP224t1Id = 69;
        public const int BrainpoolP256r1Id = 70;
        public const int BrainpoolP256t1Id = 71;
        public const int BrainpoolP320r1Id = 72;
        public const int BrainpoolP320t1Id = 73;
        public const int BrainpoolP384r1Id = 74;
        public const int BrainpoolP384t1Id = 75;
        public const int BrainpoolP512r1Id = 76;
        public const int BrainpoolP512t1Id = 77;
        /// <summary>
        /// The two lowest ids after P521Id. LookupCurveId reaches them only through the two GNU
        /// identifier arrays tested at the very end of its chain.
        /// </summary>
        public const int Curve25519Id = 3;
        public const int Curve448Id = 4;
        /// <summary>
        /// Top of the id range and the value both constructors put in Flags. LookupCurveId returns
        /// it when no array matches, and GetOidBytes maps it to null. ApplyCurveDefinition treats
        /// it as a request to clear the family, the encoding and the prime.
        /// </summary>
        public const int UnspecifiedCurveId = 80;
        #endregion

        /// <summary>
        /// Field modulus bytes. For FieldTypePrime they are the prime. For FieldTypeBinary they are
        /// the bytes of the value ScalarMath.BuildPolynomial produces, rewritten by
        /// UpdatePolynomial whenever one of the four integers changes. For prime fields its length
        /// is the coordinate width in EncodePoint and DecodePoint, and for every field
        /// ApplyCurveDefinition uses it as the padding width for coefficients and generator
        /// coordinates.
        /// </summary>
        public byte[] Prime;
        /// <summary>
        /// Coefficients are stored at Prime's byte width by ApplyCurveDefinition. DecodePoint
        /// further widens them to the modulus word count through ConvertToBigNumber before the
        /// decompression helpers see them.
        /// </summary>
        public byte[] CoefficientA;
        public byte[] CoefficientB;
        /// <summary>
        /// Generator coordinates, left-padded to Prime.Length when a built-in curve is loaded.
        /// IsValid requires both to be non-empty.
        /// </summary>
        public byte[] GeneratorX;
        public byte[] GeneratorY;
        /// <summary>
        /// The order is kept at the natural length of its hex text and is not padded, so its width
        /// can differ from Prime.Length. IsValid only checks that it is non-empty.
        /// </summary>
        public byte[] Order;
        /// <summary>
        /// Set only by the curve cases that have a seed text. Other cases leave the field as it
        /// was, and IsValid never inspects it.
        /// </summary>
        public byte[] Seed;
        /// <summary>
        /// Plain integer multiplier that ApplyCurveDefinition sets per curve and CopyTo transfers.
        /// SetCofactorValue does not write it.
        /// </summary>
        public int Cofactor;
        /// <summary>
        /// Assigned only by the constructors. LoadCurve and ApplyCurveDefinition leave it
        /// unchanged, and CopyTo does not carry it over.
        /// </summary>
        public string CurveName;
        /// <summary>
        /// Third and fourth integers handed to ScalarMath.BuildPolynomial, called j and n inside
        /// SetPrime. Their setters refuse negative values, and zero is a valid value that several
        /// binary curves use.
        /// </summary>
        private int scalarA;
        private int scalarB;
        /// <summary>
        /// Holds a Family constant, not a curve id. EncodePoint and DecodePoint forward it to
        /// ScalarMath.GetCompressionBit and the two decompression helpers.
        /// </summary>
        public int CurveId;
        public int PointEncoding;
        /// <summary>
        /// The static identifier array GetOidBytes returned for the id last given to LoadCurve, or
        /// null for ids it does not list. CopyTo does not transfer it.
        /// </summary>
        private byte[] oidBytes;
        /// <summary>
        /// Three integer slots reused for curve state. Tag is the binary field's bit length,
        /// BodyLength is the second integer for BuildPolynomial, and Flags is the curve id from
        /// LoadCurve, which GetPrecision returns.
        /// </summary>
        private SessionKeyPacket.PacketHeader fieldParams;

        /// <summary>
        /// Puts every member in the empty state: null arrays, Cofactor 1, an empty name, zero
        /// polynomial integers, CurveId and PointEncoding at FieldTypeNone, and Flags at
        /// UnspecifiedCurveId. In this state IsValid returns false at its encoding check, before
        /// any of the null arrays is read.
        /// </summary>
        public EcCurveData()
        {
            Prime = null;
            CoefficientA = null;
            CoefficientB = null;
            GeneratorX = null;
            GeneratorY = null;
            Order = null;
            Seed = null;
            Cofactor = 1;
            CurveName = "";
            int helper = 0;
            fieldParams.Tag = helper;
            int helper2 = 0;
            fieldParams.BodyLength = helper2;

            scalarA = 0;
            scalarB = 0;
            // CurveId starts at FieldTypeNone rather than a Family constant. That value is below
            // FamilyNone, so IsValid keeps failing on it until SetCurveFamily assigns a family.
            CurveId = FieldTypeNone;
            PointEncoding = FieldTypeNone;
            int helper3 = UnspecifiedCurveId;
            fieldParams.Flags = helper3;
            oidBytes = null;
        }

        /// <summary>
        /// Starts from the same empty state as the default constructor, then stores whatever
        /// TextCodec3.CopyBytesOrEmpty returns for each array argument. PointEncoding stays
        /// FieldTypeNone and fieldParams.Tag stays 0, so EncodePoint and DecodePoint compute a
        /// width of (0 + 7) &gt;&gt; 3 = 0 for such an instance. The encoding, and for binary
        /// fields the bit length, has to be set before points can be sized.
        /// </summary>
        public EcCurveData(byte[] prime, byte[] a, byte[] b, byte[] generatorX, byte[] generatorY,
                           byte[] order, byte[] seed, string curveName)
        {
            Prime = null;
            CoefficientA = null;
            CoefficientB = null;
            GeneratorX = null;
            GeneratorY = null;
            Order = null;
            Seed = null;
            Cofactor = 1;
            CurveName = "";
            int helper = 0;
            fieldParams.Tag = helper;
            int helper2 = 0;
            fieldParams.BodyLength = helper2;

            scalarA = 0;
            scalarB = 0;
            CurveId = FieldTypeNone;
            PointEncoding = FieldTypeNone;
            int helper3 = UnspecifiedCurveId;
            fieldParams.Flags = helper3;
            oidBytes = null;

            //
            // set domain parameters
            //
            Prime = TextCodec3.CopyBytesOrEmpty(prime);
            CoefficientA = TextCodec3.CopyBytesOrEmpty(a);
            CoefficientB = TextCodec3.CopyBytesOrEmpty(b);
            GeneratorX = TextCodec3.CopyBytesOrEmpty(generatorX);
            GeneratorY = TextCodec3.CopyBytesOrEmpty(generatorY);
            Order = TextCodec3.CopyBytesOrEmpty(order);
            Seed = TextCodec3.CopyBytesOrEmpty(seed);
            // curveName is stored as given, so passing null leaves CurveName null instead of the
            // empty default set above.
            CurveName = curveName;
        }

        /// <summary>
        /// Copies this curve's state into target. Each non-null array is cloned, so later edits on
        /// either instance stay separate. A null array here leaves the target's array as it was
        /// instead of clearing it. The integers are written raw rather than through the setters, so
        /// no UpdatePolynomial runs and the target's Prime is exactly the clone. CurveName and
        /// oidBytes are not copied.
        /// </summary>
        protected void CopyTo(EcCurveData target)
        {
            if (Prime != null)
            {
                target.Prime = (byte[])Prime.Clone();
            }
            if (CoefficientA != null)
            {
                target.CoefficientA = (byte[])CoefficientA.Clone();
            }
            if (CoefficientB != null)
            {
                target.CoefficientB = (byte[])CoefficientB.Clone();
            }
            if (GeneratorX != null)
            {
                target.GeneratorX = (byte[])GeneratorX.Clone();
            }
            if (GeneratorY != null)
            {
                target.GeneratorY = (byte[])GeneratorY.Clone();
            }
            if (Order != null)
            {
                target.Order = (byte[])Order.Clone();
            }
            if (Seed != null)
            {
                target.Seed = (byte[])Seed.Clone();
            }
            // Cofactor is a value type, so a direct assignment is enough here, with no clone
            // needed.
            target.Cofactor = Cofactor;

            // Tag and BodyLength move across together with scalarA and scalarB. This keeps the
            // target's four polynomial integers consistent with the Prime cloned above.
            int helper = fieldParams.Tag;
            target.fieldParams.Tag = helper;
            int helper2 = fieldParams.BodyLength;
            target.fieldParams.BodyLength = helper2;

            target.scalarA = scalarA;
            target.scalarB = scalarB;
            target.CurveId = CurveId;
            target.PointEncoding = PointEncoding;

            // Flags goes last, so the target reports the same curve id through GetPrecision.
            int helper3 = fieldParams.Flags;
            target.fieldParams.Flags = helper3;
        }

        /// <summary>
        /// Flags and oidBytes are written before ApplyCurveDefinition runs. For an id that has no
        /// case there, the call throws after those two fields already carry the new values while
        /// everything else is unchanged. C2pnb163v1Id is an example: GetOidBytes knows it, but
        /// ApplyCurveDefinition does not.
        /// </summary>
        public void LoadCurve(int curveId)
        {
            fieldParams.Flags = curveId;
            // Null for UnspecifiedCurveId and for every id GetOidBytes does not list. Callers
            // reading oidBytes must allow for that.
            oidBytes = GetOidBytes(curveId);
            // Passes this instance as the target, so the shared static definition logic fills the
            // same object that LoadCurve was called on.
            ApplyCurveDefinition(curveId, this);
        }

        /// <summary>
        /// Returns fieldParams.Flags: the curve id last passed to LoadCurve, or UnspecifiedCurveId
        /// if LoadCurve never ran. It is not a bit count; GetBitLength gives the field size.
        /// </summary>
        public int GetPrecision()
        {
            int helper = fieldParams.Flags;
            return helper;
        }

        /// <summary>
        /// For a named family the encoding is set first and the prime second. SetPrime extracts the
        /// polynomial integers only when PointEncoding is already FieldTypeBinary, and for B
        /// families that fills fieldParams.Tag, which the point methods need. FamilyNone changes
        /// nothing but CurveId, so callers pair it with their own encoding and prime. An unknown
        /// value throws before CurveId is written, so the previous family stays.
        /// </summary>
        public void SetCurveFamily(int family)
        {
            switch (family)
            {
                // HexToBytes with length 0 keeps the text's natural size, so Prime.Length here is
                // half the number of hex digits, rounded up.
                case FamilyP192:
                    SetPointEncoding(FieldTypePrime);
                    SetPrime(HexToBytes(P192Prime, false, 0));
                    break;
                case FamilyP224:
                    SetPointEncoding(FieldTypePrime);
                    SetPrime(HexToBytes(P224Prime, false, 0));
                    break;
                case FamilyP256:
                    SetPointEncoding(FieldTypePrime);
                    SetPrime(HexToBytes(P256Prime, false, 0));
                    break;
                case FamilyP384:
                    SetPointEncoding(FieldTypePrime);
                    SetPrime(HexToBytes(P384Prime, false, 0));
                    break;
                case FamilyP521:
                    SetPointEncoding(FieldTypePrime);
                    SetPrime(HexToBytes(P521Prime, false, 0));
                    break;
                // For binary families SetPrime parses this text and reports Tag, BodyLength,
                // scalarA and scalarB back through ScalarMath.ExtractPolynomialTerms.
                case FamilyB163:
                    SetPointEncoding(FieldTypeBinary);
                    SetPrime(HexToBytes(B163Polynomial, false, 0));
                    break;
                case FamilyB233:
                    SetPointEncoding(FieldTypeBinary);
                    SetPrime(HexToBytes(B233Polynomial, false, 0));
                    break;
                case FamilyB283:
                    SetPointEncoding(FieldTypeBinary);
                    SetPrime(HexToBytes(B283Polynomial, false, 0));
                    break;
                case FamilyB409:
                    SetPointEncoding(FieldTypeBinary);
                    SetPrime(HexToBytes(B409Polynomial, false, 0));
                    break;
                case FamilyB571:
                    SetPointEncoding(FieldTypeBinary);
                    SetPrime(HexToBytes(B571Polynomial, false, 0));
                    break;
                case FamilyNone:
                    break;
                default:
                    throw new CryptographicException("Unknown curve");
            }
            // Reached only for known families, FamilyNone included, because the default case has
            // already thrown.
            CurveId = family;
        }

        /// <summary>
        /// Stores the value unchecked and touches neither Prime nor the polynomial integers.
        /// Callers set it before SetPrime, SetBitLength and the other integer setters, because each
        /// of those reads it to decide whether to rebuild or parse the polynomial.
        /// </summary>
        public void SetPointEncoding(int encoding)
        {
            PointEncoding = encoding;
        }

        /// <summary>
        /// Writes the bit length into fieldParams.Tag. GetBitLength returns that slot for binary
        /// fields, and the point methods round it up to bytes. Unlike the other three setters it
        /// has no negative-value guard. On a binary field it rebuilds Prime at once from all four
        /// integers, including any left from an earlier curve, so ApplyCurveDefinition calls the
        /// remaining three setters right after it.
        /// </summary>
        public void SetBitLength(int value)
        {
            fieldParams.Tag = value;

            // Prime fields keep their explicit prime. Only binary fields derive Prime from the
            // integers, so only they rebuild here.
            if (PointEncoding == FieldTypeBinary)
            {
                UpdatePolynomial();
            }
        }

        /// <summary>
        /// Writes fieldParams.BodyLength, the second integer given to BuildPolynomial, and never
        /// touches Cofactor. A negative value is dropped without notice, which keeps the old value
        /// and skips the rebuild. Zero is stored and, on a binary field, rebuilds Prime.
        /// ApplyCurveDefinition passes 9 for Sect113r1Id and 158 for Sect239k1Id, for example.
        /// </summary>
        public void SetCofactorValue(int value)
        {
            if (value < 0)
            {
                return;
            }
            fieldParams.BodyLength = value;

            if (PointEncoding == FieldTypeBinary)
            {
                UpdatePolynomial();
            }
        }

        /// <summary>
        /// Same rule for the third integer. A negative value is ignored and leaves Prime untouched.
        /// Zero or more is stored and, on a binary field, Prime is rebuilt immediately.
        /// </summary>
        public void SetScalarA(int value)
        {
            if (value < 0)
            {
                return;
            }
            scalarA = value;

            if (PointEncoding == FieldTypeBinary)
            {
                UpdatePolynomial();
            }
        }

        /// <summary>
        /// Fourth integer, handled exactly like SetScalarA. ApplyCurveDefinition calls the four
        /// setters in the order bit length, BodyLength, A, B. Each call rebuilds Prime, and only
        /// the Prime from this last call remains.
        /// </summary>
        public void SetScalarB(int value)
        {
            if (value < 0)
            {
                return;
            }
            scalarB = value;

            if (PointEncoding == FieldTypeBinary)
            {
                UpdatePolynomial();
            }
        }

        /// <summary>
        /// Stores the helper's result for value, then brings the polynomial integers in line with
        /// it. An empty result zeroes all four integers on any field type, which is how the
        /// UnspecifiedCurveId case clears binary state. On a binary field the bytes are parsed and
        /// ExtractPolynomialTerms reports the integers back. On a prime field the integers are left
        /// as they were.
        /// </summary>
        public void SetPrime(byte[] value)
        {
            Prime = TextCodec3.CopyBytesOrEmpty(value);

            // Prime.Length is read directly, so this code relies on CopyBytesOrEmpty returning an
            // array; the empty array stands for "no field" and resets the polynomial integers.
            if (Prime.Length == 0)
            {
                int helper = 0;
                fieldParams.Tag = helper;
                int helper2 = 0;
                fieldParams.BodyLength = helper2;

                scalarA = 0;
                scalarB = 0;
            }
            else if (PointEncoding == FieldTypeBinary)
            {
                // Prime is parsed as a big-endian number so that ExtractPolynomialTerms can read
                // the integers from the polynomial that the bytes encode.
                BigNumber polynomial = new BigNumber();
                BigNumber.FromBytes(Prime, polynomial);

                // One-element arrays act as in-out slots. Each starts with the current value, and
                // ExtractPolynomialTerms may overwrite element 0, which is copied back below.
                int[] m = { fieldParams.Tag };
                int[] k = { fieldParams.BodyLength };
                int[] j = { scalarA };
                int[] n = { scalarB };
                ScalarMath.ExtractPolynomialTerms(polynomial, m, k, j, n);
                // Results are read back in the order they were passed: m to Tag, k to BodyLength,
                // j to scalarA and n to scalarB.
                int p = m[0];
                fieldParams.Tag = p;
                int tp = k[0];
                fieldParams.BodyLength = tp;

                scalarA = j[0];
                scalarB = n[0];
            }
        }

        /// <summary>
        /// Binary fields report fieldParams.Tag directly. Every other encoding, FieldTypeNone
        /// included, counts the significant bits of Prime through CountLeadingZeroBits, which
        /// returns 0 for a null or empty Prime.
        /// </summary>
        public int GetBitLength()
        {
            if (PointEncoding == FieldTypeBinary)
            {
                return fieldParams.Tag;
            }

            // Example: a Prime of {0x00, 0x7F, 0xFF} gives 15. The leading zero byte is skipped,
            // the last byte counts a full 8, and 0x7F adds its 7 significant bits.
            return CountLeadingZeroBits(Prime);
        }

        /// <summary>
        /// Runs four checks in order and stops at the first failure: Flags within 0 to
        /// UnspecifiedCurveId, an encoding of prime or binary, CurveId within the family range, and
        /// six non-empty arrays. It does not look at Seed or Cofactor and does not test that the
        /// numbers describe a curve. Once the first three checks pass, it reads Length on the six
        /// arrays directly, so they need to be non-null.
        /// </summary>
        public bool IsValid()
        {
            // Flags is the id LoadCurve stored. Both ends are inclusive, so 0 (P256Id) and 80
            // (UnspecifiedCurveId) both pass.
            if (fieldParams.Flags < 0 || fieldParams.Flags > UnspecifiedCurveId)
            {
                return false;
            }

            // FieldTypeNone, the constructor default, fails here. This is the check that stops a
            // freshly built instance.
            if (PointEncoding != FieldTypePrime && PointEncoding != FieldTypeBinary)
            {
                return false;
            }
            // CurveId has to hold a Family constant. FieldTypeNone is 24576, below FamilyNone's
            // 24832, so an instance on which SetCurveFamily never ran fails here.
            if (CurveId < FamilyNone || CurveId > FamilyB571)
            {
                return false;
            }
            // Seed is left out of this list, so curves loaded without a seed text still validate.
            if (CoefficientA.Length == 0 || CoefficientB.Length == 0 || Prime.Length == 0
                || Order.Length == 0 || GeneratorX.Length == 0 || GeneratorY.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the polynomial from Tag, BodyLength, scalarA and scalarB, then replaces Prime
        /// with its bytes at the smallest whole-byte width. If BitLength reports 121 bits the width
        /// is (121 + 7) / 8 = 16 bytes; 120 bits gives 15. Because Prime is replaced, any later
        /// read of Prime.Length sees the width of the latest rebuild.
        /// </summary>
        private void UpdatePolynomial()
        {
            BigNumber polynomial = new BigNumber();
            ScalarMath.BuildPolynomial(polynomial, fieldParams.Tag, fieldParams.BodyLength, scalarA, scalarB);
            int byteLength = (BigNumber.BitLength(polynomial) + 7) / 8;
            // The new array replaces Prime outright, so coefficients padded to the old
            // Prime.Length before this call keep the old width.
            Prime = ScalarMath.ToFixedBytes(polynomial, byteLength);
        }

        /// <summary>
        /// Tests oid against each table array in turn with TextCodec3.BytesEqual and returns the id
        /// of the first match, or UnspecifiedCurveId if none match. OidPrime192v1 equals
        /// OidSecp192r1, and OidPrime256v1 equals OidSecp256r1; the Prime arrays are tested first.
        /// Because Prime192v1Id equals Secp192r1Id and Prime256v1Id equals P256Id, the same id
        /// comes back either way.
        /// </summary>
        public static int LookupCurveId(byte[] oid)
        {
            // An entry with distinct bytes can go anywhere in this chain. An entry whose bytes
            // repeat an earlier array is never the one that matches, because the first match
            // returns.
            if (TextCodec3.BytesEqual(oid, OidC2pnb163v1))
            {
                return C2pnb163v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb163v2))
            {
                return C2pnb163v2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb163v3))
            {
                return C2pnb163v3Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb176w1))
            {
                return C2pnb176w1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb191v1))
            {
                return C2tnb191v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb191v2))
            {
                return C2tnb191v2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb191v3))
            {
                return C2tnb191v3Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2onb191v4))
            {
                return C2onb191v4Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2onb191v5))
            {
                return C2onb191v5Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb208w1))
            {
                return C2pnb208w1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb239v1))
            {
                return C2tnb239v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb239v2))
            {
                return C2tnb239v2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb239v3))
            {
                return C2tnb239v3Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2onb239v4))
            {
                return C2onb239v4Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2onb239v5))
            {
                return C2onb239v5Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb272w1))
            {
                return C2pnb272w1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb304w1))
            {
                return C2pnb304w1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb359v1))
            {
                return C2tnb359v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2pnb368w1))
            {
                return C2pnb368w1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidC2tnb431r1))
            {
                return C2tnb431r1Id;
            }
            // The id returned here is 11, the same value Secp192r1Id has. The later OidSecp192r1
            // test, with identical bytes, would give the same number.
            if (TextCodec3.BytesEqual(oid, OidPrime192v1))
            {
                return Prime192v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidPrime192v2))
            {
                return Prime192v2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidPrime192v3))
            {
                return Prime192v3Id;
            }
            if (TextCodec3.BytesEqual(oid, OidPrime239v1))
            {
                return Prime239v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidPrime239v2))
            {
                return Prime239v2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidPrime239v3))
            {
                return Prime239v3Id;
            }
            // Returns 0. That equals P256Id, which the later OidSecp256r1 branch returns for the
            // same bytes.
            if (TextCodec3.BytesEqual(oid, OidPrime256v1))
            {
                return Prime256v1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp112r1))
            {
                return Secp112r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp112r2))
            {
                return Secp112r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp128r1))
            {
                return Secp128r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp128r2))
            {
                return Secp128r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp160k1))
            {
                return Secp160k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp160r1))
            {
                return Secp160r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp160r2))
            {
                return Secp160r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp192r1))
            {
                return Secp192r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp192k1))
            {
                return Secp192k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp224k1))
            {
                return Secp224k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp224r1))
            {
                return Secp224r1Id;
            }
            // Maps to P256Id, value 0, which is the same number Prime256v1Id gives from the
            // earlier test on identical bytes.
            if (TextCodec3.BytesEqual(oid, OidSecp256r1))
            {
                return P256Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp256k1))
            {
                return Secp256k1Id;
            }
            // P384Id and P521Id are returned here, so these two results are 1 and 2 rather than
            // values from the Secp block.
            if (TextCodec3.BytesEqual(oid, OidSecp384r1))
            {
                return P384Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSecp521r1))
            {
                return P521Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect113r1))
            {
                return Sect113r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect113r2))
            {
                return Sect113r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect131r1))
            {
                return Sect131r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect131r2))
            {
                return Sect131r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect163k1))
            {
                return Sect163k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect163r1))
            {
                return Sect163r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect163r2))
            {
                return Sect163r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect193r1))
            {
                return Sect193r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect193r2))
            {
                return Sect193r2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect233k1))
            {
                return Sect233k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect233r1))
            {
                return Sect233r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect239k1))
            {
                return Sect239k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect283k1))
            {
                return Sect283k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect283r1))
            {
                return Sect283r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect409k1))
            {
                return Sect409k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect409r1))
            {
                return Sect409r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect571k1))
            {
                return Sect571k1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidSect571r1))
            {
                return Sect571r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGostTest))
            {
                return GostTestId;
            }
            if (TextCodec3.BytesEqual(oid, OidGostCurve1))
            {
                return GostCurve1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGostCurve2))
            {
                return GostCurve2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGostCurve3))
            {
                return GostCurve3Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGostExchange1))
            {
                return GostExchange1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGostExchange2))
            {
                return GostExchange2Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP160r1))
            {
                return BrainpoolP160r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP160t1))
            {
                return BrainpoolP160t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP192r1))
            {
                return BrainpoolP192r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP192t1))
            {
                return BrainpoolP192t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP224r1))
            {
                return BrainpoolP224r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP224t1))
            {
                return BrainpoolP224t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP256r1))
            {
                return BrainpoolP256r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP256t1))
            {
                return BrainpoolP256t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP320r1))
            {
                return BrainpoolP320r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP320t1))
            {
                return BrainpoolP320t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP384r1))
            {
                return BrainpoolP384r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP384t1))
            {
                return BrainpoolP384t1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP512r1))
            {
                return BrainpoolP512r1Id;
            }
            if (TextCodec3.BytesEqual(oid, OidBrainpoolP512t1))
            {
                return BrainpoolP512t1Id;
            }
            // Only the two GNU arrays are tested at the end. Input equal to OidCurve25519Legacy,
            // or to the short arrays at the end of the table, is not among these tests and reaches
            // the final return.
            if (TextCodec3.BytesEqual(oid, OidGnuCurve25519))
            {
                return Curve25519Id;
            }
            if (TextCodec3.BytesEqual(oid, OidGnuCurve448))
            {
                return Curve448Id;
            }
            // Also covers null or empty input, to whatever extent BytesEqual reports no match for
            // it.
            return UnspecifiedCurveId;
        }

        /// <summary>
        /// Reverse of LookupCurveId. It returns the static table array itself rather than a copy,
        /// so writing into the result changes what LookupCurveId compares against. Aliased ids
        /// resolve through the label with the same value: P192Id and Prime192v1Id (both 11) reach
        /// the Secp192r1Id label and return OidSecp192r1. Any value not listed, UnspecifiedCurveId
        /// included, returns null.
        /// </summary>
        public static byte[] GetOidBytes(int curveId)
        {
            switch (curveId)
            {
                case Secp112r1Id: return OidSecp112r1;
                case Secp112r2Id: return OidSecp112r2;
                case Secp128r1Id: return OidSecp128r1;
                case Secp128r2Id: return OidSecp128r2;
                case Secp160k1Id: return OidSecp160k1;
                case Secp160r1Id: return OidSecp160r1;
                case Secp160r2Id: return OidSecp160r2;
                case Secp192k1Id: return OidSecp192k1;
                case Secp192r1Id: return OidSecp192r1;
                case Secp224k1Id: return OidSecp224k1;
                case Secp224r1Id: return OidSecp224r1;
                case Secp256k1Id: return OidSecp256k1;
                // P256Id is 0, as is Prime256v1Id, so both return OidSecp256r1, whose bytes equal
                // OidPrime256v1.
                case P256Id: return OidSecp256r1;
                case P384Id: return OidSecp384r1;
                case P521Id: return OidSecp521r1;
                case Sect113r1Id: return OidSect113r1;
                case Sect113r2Id: return OidSect113r2;
                case Sect131r1Id: return OidSect131r1;
                case Sect131r2Id: return OidSect131r2;
                case Sect163k1Id: return OidSect163k1;
                case Sect163r1Id: return OidSect163r1;
                case Sect163r2Id: return OidSect163r2;
                case Sect193r1Id: return OidSect193r1;
                case Sect193r2Id: return OidSect193r2;
                case Sect233k1Id: return OidSect233k1;
                case Sect233r1Id: return OidSect233r1;
                case Sect239k1Id: return OidSect239k1;
                case Sect283k1Id: return OidSect283k1;
                case Sect283r1Id: return OidSect283r1;
                case Sect409k1Id: return OidSect409k1;
                case Sect409r1Id: return OidSect409r1;
                case Sect571k1Id: return OidSect571k1;
                case Sect571r1Id: return OidSect571r1;
                // Prime192v1Id has no label of its own because its value 11 is already used by
                // Secp192r1Id above, so only the v2 and v3 variants appear here.
                case Prime192v2Id: return OidPrime192v2;
                case Prime192v3Id: return OidPrime192v3;
                case Prime239v1Id: return OidPrime239v1;
                case Prime239v2Id: return OidPrime239v2;
                case Prime239v3Id: return OidPrime239v3;
                case C2pnb163v1Id: return OidC2pnb163v1;
                case C2pnb163v2Id: return OidC2pnb163v2;
                case C2pnb163v3Id: return OidC2pnb163v3;
                case C2pnb176w1Id: return OidC2pnb176w1;
                case C2tnb191v1Id: return OidC2tnb191v1;
                case C2tnb191v2Id: return OidC2tnb191v2;
                case C2tnb191v3Id: return OidC2tnb191v3;
                case C2onb191v4Id: return OidC2onb191v4;
                case C2onb191v5Id: return OidC2onb191v5;
                case C2pnb208w1Id: return OidC2pnb208w1;
                case C2tnb239v1Id: return OidC2tnb239v1;
                case C2tnb239v2Id: return OidC2tnb239v2;
                case C2tnb239v3Id: return OidC2tnb239v3;
                case C2onb239v4Id: return OidC2onb239v4;
                case C2onb239v5Id: return OidC2onb239v5;
                case C2pnb272w1Id: return OidC2pnb272w1;
                case C2pnb304w1Id: return OidC2pnb304w1;
                case C2tnb359v1Id: return OidC2tnb359v1;
                case C2pnb368w1Id: return OidC2pnb368w1;
                case C2tnb431r1Id: return OidC2tnb431r1;
                case GostTestId: return OidGostTest;
                case GostCurve1Id: return OidGostCurve1;
                case GostCurve2Id: return OidGostCurve2;
                case GostCurve3Id: return OidGostCurve3;
                case GostExchange1Id: return OidGostExchange1;
                case GostExchange2Id: return OidGostExchange2;
                case BrainpoolP160r1Id: return OidBrainpoolP160r1;
                case BrainpoolP160t1Id: return OidBrainpoolP160t1;
                case BrainpoolP192r1Id: return OidBrainpoolP192r1;
                case BrainpoolP192t1Id: return OidBrainpoolP192t1;
                case BrainpoolP224r1Id: return OidBrainpoolP224r1;
                case BrainpoolP224t1Id: return OidBrainpoolP224t1;
                case BrainpoolP256r1Id: return OidBrainpoolP256r1;
                case BrainpoolP256t1Id: return OidBrainpoolP256t1;
                case BrainpoolP320r1Id: return OidBrainpoolP320r1;
                case BrainpoolP320t1Id: return OidBrainpoolP320t1;
                case BrainpoolP384r1Id: return OidBrainpoolP384r1;
                case BrainpoolP384t1Id: return OidBrainpoolP384t1;
                case BrainpoolP512r1Id: return OidBrainpoolP512r1;
                case BrainpoolP512t1Id: return OidBrainpoolP512t1;
                case Curve25519Id: return OidGnuCurve25519;
                case Curve448Id: return OidGnuCurve448;
            }

            // The null result is what LoadCurve stores in oidBytes for ids outside this switch.
            return null;
        }

        /// <summary>
        /// Writes a one-byte prefix followed by fixed-width coordinates: 0x04 with X and Y
        /// uncompressed, 0x02 or 0x03 with X alone compressed, 0x06 or 0x07 with X and Y hybrid.
        /// Shorter inputs are left-padded with zeros, so the output length depends only on the
        /// curve and the two flags. hybrid matters only when compress is true; with compress false
        /// the prefix is 0x04 whatever hybrid says.
        /// </summary>
        public static byte[] EncodePoint(byte[] x, byte[] y, EcCurveData curve, bool compress, bool hybrid)
        {
            // Only the compressing path checks for a null curve here. curve is dereferenced just
            // below in every mode, so a non-null curve is needed even when compress is false.
            if (compress && curve == null)
            {
                throw new CryptographicException("Invalid domain parameters");
            }

            int byteLength;
            // Prime fields use Prime's byte count, and every other encoding uses fieldParams.Tag
            // rounded up to bytes. Tag 163 gives (163 + 7) >> 3 = 21 bytes, and Tag 113 gives 15.
            if (curve.PointEncoding == FieldTypePrime)
            {
                byteLength = curve.Prime.Length;
            }
            else
            {
                byteLength = (curve.fieldParams.Tag + 7) >> 3;
            }

            int xLength = x.Length;
            int yLength = y.Length;
            // Each coordinate must be non-empty and no wider than the field. A zero-length input,
            // or a 33-byte x on a 32-byte field, throws. Leading zero bytes are not stripped
            // first, so a coordinate that is too long only because of them is still refused.
            if (xLength <= 0 || yLength <= 0 || xLength > byteLength || yLength > byteLength)
            {
                throw new CryptographicException("Invalid point");
            }
            int length;
            // Compressed-only output carries X alone, so it is 1 + byteLength bytes. Every other
            // mode holds both coordinates, 1 + 2 * byteLength. With byteLength 32 that means 33 or
            // 65 bytes.
            if (compress && !hybrid)
            {
                length = 1 + byteLength;
            }
            else
            {
                length = 1 + (byteLength << 1);
            }

            int bit;
            if (compress)
            {
                if (curve.PointEncoding == FieldTypePrime)
                {
                    // On prime fields the compression bit is y's parity, taken from the low bit of
                    // its last big-endian byte. A y ending in 0x1B gives 1 and, without hybrid,
                    // the prefix 0x03.
                    bit = (y[yLength - 1] & 1);
                }
                else if (curve.PointEncoding == FieldTypeBinary)
                {
                    // Binary fields hand x, y and the polynomial to ScalarMath.GetCompressionBit,
                    // together with CurveId, which holds the family constant.
                    BigNumber xValue = new BigNumber();
                    BigNumber yValue = new BigNumber();
                    BigNumber polynomial = new BigNumber();
                    BigNumber.FromBytes(x, xValue);
                    BigNumber.FromBytes(y, yValue);
                    BigNumber.FromBytes(curve.Prime, polynomial);
                    bit = ScalarMath.GetCompressionBit(xValue, yValue, polynomial, curve.CurveId);
                }
                else
                {
                    // FieldTypeNone and FieldTypeOther cannot be compressed and throw here. They
                    // can still be written uncompressed, using the Tag-based width computed above.
                    throw new CryptographicException("Unsupported domain parameters");
                }
            }
            else
            {
                // This placeholder is overwritten by the 0x04 assignment just below, because this
                // branch runs only when compress is false.
                bit = 0x00;
            }

            // bit becomes the whole prefix. Uncompressed output overwrites it with 0x04,
            // compressed output adds 0x02 to give 0x02 or 0x03, and hybrid output adds 0x06 to
            // give 0x06 or 0x07.
            if (!compress)
            {
                bit = 0x04;
            }
            else if (!hybrid)
            {
                bit += 0x02;
            }
            else
            {
                bit += 0x06;
            }

            // A new byte array starts as all zeros, which supplies the left padding for both
            // coordinates without an explicit fill.
            var output = new byte[length];
            output[0] = (byte)bit;

            // X is right-aligned in bytes 1 to byteLength. With byteLength 32 and a 31-byte x it
            // starts at 1 + 32 - 31 = 2, and output[1] keeps its initial zero.
            Array.Copy(x, 0, output, 1 + byteLength - xLength, xLength);
            if (!(compress && !hybrid))
            {
                // Y is right-aligned against the end of the buffer, so it always fills the second
                // byteLength block whatever its own length. In compressed-only mode the buffer has
                // no room for it and this copy is skipped.
                Array.Copy(y, 0, output, length - yLength, yLength);
            }

            return output;
        }

        /// <summary>
        /// Reverses EncodePoint and reports malformed input by returning false instead of throwing.
        /// Results go into x[0] and y[0], so both arrays need at least one slot, and on a false
        /// return those slots are untouched. Widths are computed exactly as in EncodePoint, so the
        /// curve must already have its encoding and, for binary fields, its Tag set.
        /// </summary>
        public static bool DecodePoint(byte[] encoded, EcCurveData curve, byte[][] x, byte[][] y)
        {
            int length = encoded.Length;
            int byteLen;
            if (curve.PointEncoding == FieldTypePrime)
            {
                byteLen = curve.Prime.Length;
            }
            else
            {
                byteLen = (curve.fieldParams.Tag + 7) >> 3;
            }

            // Empty input is refused before the prefix byte is read. The width above has already
            // been computed from curve, so curve must still be non-null.
            if (length < 1)
            {
                return false;
            }

            byte type = encoded[0];

            // A 0x00 prefix is accepted at any length and puts the shared EmptyBytes instance in
            // both slots. Every such result is the same array, so callers should not write into
            // it.
            if (type == 0x00)
            {
                x[0] = EmptyBytes;
                y[0] = EmptyBytes;
                return true;
            }

            // The uncompressed prefix and both hybrid prefixes carry X and Y at byteLen each. The
            // total must be odd and equal 1 + 2 * byteLen: for byteLen 32 only 65 passes, 64 fails
            // the parity test and 67 fails the width test.
            if (type == 0x04 || type == 0x06 || type == 0x07)
            {
                if ((length & 1) != 1)
                {
                    return false;
                }
                // Since length is odd here, (length - 1) >> 1 divides exactly; 65 gives 32.
                int half = (length - 1) >> 1;
                if (half != byteLen)
                {
                    return false;
                }
                x[0] = new byte[byteLen];
                y[0] = new byte[byteLen];
                // X is taken from bytes 1 to byteLen and Y from the byteLen bytes after it, each
                // into a fresh array.
                Array.Copy(encoded, 1, x[0], 0, byteLen);
                Array.Copy(encoded, byteLen + 1, y[0], 0, byteLen);
                return true;
            }

            // Compressed prefixes carry X alone, so the length must be exactly 1 + byteLen, for
            // example 33 on a 32-byte field. Y is recomputed from X and the parity in the prefix.
            if (type == 0x02 || type == 0x03)
            {
                int dataLength = length - 1;
                if (dataLength != byteLen)
                {
                    return false;
                }

                // Any other encoding skips both branches below and ends at the final return false.
                if (curve.PointEncoding == FieldTypePrime)
                {
                    BigNumber prime = new BigNumber();
                    BigNumber xValue = new BigNumber();
                    BigNumber yValue = new BigNumber();
                    BigNumber a = new BigNumber();
                    BigNumber b = new BigNumber();
                    // The prime is converted at its own size, with no modulus, and then serves as
                    // the modulus argument. That widens A, B and X to its word count before the
                    // arithmetic call.
                    ConvertToBigNumber(curve.Prime, null, ref prime);
                    ConvertToBigNumber(curve.CoefficientA, prime, ref a);
                    ConvertToBigNumber(curve.CoefficientB, prime, ref b);

                    // X is copied out of the encoding first, so the bytes handed back in x[0]
                    // below come from this copy and not from the caller's buffer.
                    byte[] array = new byte[dataLength];
                    Array.Copy(encoded, 1, array, 0, byteLen);
                    ConvertToBigNumber(array, prime, ref xValue);

                    // type - 0x02 turns the prefix into the wanted parity: 0 for 0x02 and 1 for
                    // 0x03. If the helper reports failure, the whole decode returns false with
                    // both slots untouched.
                    if (!ScalarMath.DecompressPrimePoint(type - 0x02, xValue, a, b, prime, curve.CurveId, ref yValue))
                    {
                        return false;
                    }
                    // Y comes back as a number and is written at byteLen bytes, so both
                    // coordinates have the field width. X is handed back as a fresh copy of the
                    // input bytes.
                    y[0] = ScalarMath.ToFixedBytes(yValue, byteLen);
                    x[0] = new byte[byteLen];
                    Array.Copy(array, 0, x[0], 0, byteLen);
                    return true;
                }

                // Mirrors the prime branch, using the polynomial as modulus and
                // DecompressBinaryPoint for the recovery.
                if (curve.PointEncoding == FieldTypeBinary)
                {
                    BigNumber polynomial = new BigNumber();
                    BigNumber xValue = new BigNumber();
                    BigNumber yValue = new BigNumber();
                    BigNumber a = new BigNumber();
                    BigNumber b = new BigNumber();
                    ConvertToBigNumber(curve.Prime, null, ref polynomial);
                    ConvertToBigNumber(curve.CoefficientA, polynomial, ref a);
                    ConvertToBigNumber(curve.CoefficientB, polynomial, ref b);

                    byte[] array = new byte[byteLen];
                    Array.Copy(encoded, 1, array, 0, byteLen);
                    ConvertToBigNumber(array, polynomial, ref xValue);

                    if (!ScalarMath.DecompressBinaryPoint(type - 0x02, xValue, a, b, polynomial, curve.CurveId, ref yValue))
                    {
                        return false;
                    }
                    y[0] = ScalarMath.ToFixedBytes(yValue, byteLen);
                    x[0] = new byte[byteLen];
                    Array.Copy(array, 0, x[0], 0, byteLen);
                    return true;
                }
            }

            // Reached for prefixes other than 0x00, 0x02, 0x03, 0x04, 0x06 and 0x07, and for
            // compressed input on a field that is neither prime nor binary.
            return false;
        }

        /// <summary>
        /// Reads data as big-endian into result. When a modulus is given, it sets result's word
        /// count to the modulus's by zeroing the words in between, so both numbers have equal
        /// length for the ScalarMath helpers. A 2-word result against an 8-word modulus gets words
        /// 2 to 7 cleared and WordCount 8. Words must already have room for the modulus width.
        /// </summary>
        public static void ConvertToBigNumber(byte[] data, BigNumber modulus, ref BigNumber result)
        {
            // data.Length is read without a null check, so data must be a non-null array, possibly
            // empty.
            BigNumber.ReadBigEndianBytes(data, 0, data.Length, result);
            if (modulus != null)
            {
                for (int i = result.WordCount; i < modulus.WordCount; i++)
                {
                    result.Words[i] = 0u;
                }
                // When result already has more words than the modulus, the loop above does nothing
                // and this assignment lowers WordCount to the modulus's count.
                result.WordCount = modulus.WordCount;
            }
        }

        /// <summary>
        /// Fills curve with one built-in parameter set. Each case first settles encoding, family
        /// and prime, then A, B and the generator, which are padded to curve.Prime.Length and would
        /// take the old width if read earlier. Order and Seed keep their natural length. Fields a
        /// case does not assign keep their previous values. Ids without a case, such as the C2 ids,
        /// Prime192v2Id, Prime192v3Id and the Prime239 ids, throw.
        /// </summary>
        public static void ApplyCurveDefinition(int curveId, EcCurveData curve)
        {
            switch (curveId)
            {
                // Clearing case: family and encoding go back to none, and the empty prime zeroes
                // the four polynomial integers. A, B, Order, the generator coordinates, Seed and
                // Cofactor are left as they were.
                case UnspecifiedCurveId:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypeNone);
                    curve.SetPrime(EmptyBytes);
                    break;
                // Prime-field pattern. SetCurveFamily(FamilyNone) leaves encoding and prime alone,
                // and the encoding is set before SetPrime so that SetPrime does not try to extract
                // polynomial integers from a previous binary setting.
                case Secp112r1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp112Prime, false, 0));
                    // Passing curve.Prime.Length left-pads shorter texts with zeros up to the
                    // prime's width. A 3-byte text on a 20-byte prime becomes 17 zero bytes
                    // followed by those 3.
                    curve.CoefficientA = HexToBytes(Secp112r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp112r1B, false, curve.Prime.Length);
                    // Order is not padded. Length 0 keeps the text's own byte count, which can
                    // differ from Prime.Length.
                    curve.Order = HexToBytes(Secp112r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp112r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp112r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp112r1Seed, false, 0);
                    break;
                // Shares Secp112Prime with the r1 case. Only the coefficients, order, generator,
                // seed and the cofactor of 4 differ.
                case Secp112r2Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp112Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp112r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp112r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp112r2Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Secp112r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp112r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp112r2Seed, false, 0);
                    break;
                case Secp128r1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp128Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp128r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp128r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp128r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp128r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp128r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp128r1Seed, false, 0);
                    break;
                case Secp128r2Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp128Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp128r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp128r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp128r2Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Secp128r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp128r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp128r2Seed, false, 0);
                    break;
                // No seed text exists for this curve, so Seed keeps whatever value it had before
                // this call.
                case Secp160k1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp160k1Prime, false, 0));
                    // The text "00" on this 20-byte prime becomes a 20-byte zero array, so
                    // CoefficientA is non-empty and passes IsValid.
                    curve.CoefficientA = HexToBytes(Secp160k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp160k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp160k1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp160k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp160k1Gy, false, curve.Prime.Length);
                    break;
                case Secp160r1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp160r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp160r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp160r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp160r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp160r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp160r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp160r1Seed, false, 0);
                    break;
                case Secp160r2Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    // This case takes its prime from Secp160k1Prime; no separate prime string
                    // exists for Secp160r2.
                    curve.SetPrime(HexToBytes(Secp160k1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp160r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp160r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp160r2Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp160r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp160r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp160r2Seed, false, 0);
                    break;
                case Secp192k1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp192k1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp192k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp192k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp192k1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp192k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp192k1Gy, false, curve.Prime.Length);
                    break;
                // Family-backed prime case. SetCurveFamily(FamilyP192) sets both the prime
                // encoding and the prime, so no separate SetPointEncoding or SetPrime call
                // follows, and curve.Prime.Length is already right for the padding below.
                case Secp192r1Id:
                    curve.SetCurveFamily(FamilyP192);
                    curve.CoefficientA = HexToBytes(Secp192r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp192r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp192r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp192r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp192r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp192r1Seed, false, 0);
                    break;
                case Secp224k1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp224k1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp224k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp224k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp224k1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp224k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp224k1Gy, false, curve.Prime.Length);
                    break;
                case Secp224r1Id:
                    curve.SetCurveFamily(FamilyP224);
                    curve.CoefficientA = HexToBytes(Secp224r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp224r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp224r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp224r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp224r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp224r1Seed, false, 0);
                    break;
                case Secp256k1Id:
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetPrime(HexToBytes(Secp256k1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Secp256k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp256k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp256k1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp256k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp256k1Gy, false, curve.Prime.Length);
                    break;
                // P256Id is 0, the value Prime256v1Id also has, so loading either id lands in this
                // case.
                case P256Id:
                    curve.SetCurveFamily(FamilyP256);
                    curve.CoefficientA = HexToBytes(Secp256r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp256r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp256r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp256r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp256r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp256r1Seed, false, 0);
                    break;
                case P384Id:
                    curve.SetCurveFamily(FamilyP384);
                    curve.CoefficientA = HexToBytes(Secp384r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp384r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp384r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp384r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp384r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp384r1Seed, false, 0);
                    break;
                case P521Id:
                    curve.SetCurveFamily(FamilyP521);
                    curve.CoefficientA = HexToBytes(Secp521r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Secp521r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Secp521r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(Secp521r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Secp521r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Secp521r1Seed, false, 0);
                    break;
                // Binary pattern. The encoding is set first so each of the next four setters
                // rebuilds Prime through UpdatePolynomial. SetBitLength alone would build with the
                // previous curve's BodyLength and scalars. The Prime that remains comes from
                // SetScalarB, the last call, built from 113, 9, 0 and 0.
                case Sect113r1Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(113);
                    curve.SetCofactorValue(9);
                    // SetScalarA(0) and SetScalarB(0) are still needed. Zero passes the
                    // non-negative test, overwrites values left by an earlier binary curve and
                    // triggers the final rebuild.
                    curve.SetScalarA(0);
                    curve.SetScalarB(0);
                    // The coefficient width comes from the Prime left by the final rebuild above,
                    // not from the bit length 113 itself.
                    curve.CoefficientA = HexToBytes(Sect113r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect113r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect113r1Order, false, 0);
                    // Cofactor is set directly. The SetCofactorValue(9) call above went into
                    // fieldParams.BodyLength and has no effect on this field.
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect113r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect113r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect113r1Seed, false, 0);
                    break;
                case Sect113r2Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(113);
                    curve.SetCofactorValue(9);
                    curve.SetScalarA(0);
                    curve.SetScalarB(0);
                    curve.CoefficientA = HexToBytes(Sect113r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect113r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect113r2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect113r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect113r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect113r2Seed, false, 0);
                    break;
                case Sect131r1Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(131);
                    curve.SetCofactorValue(2);
                    // Non-zero third and fourth integers, so the final Prime comes from
                    // BuildPolynomial(131, 2, 3, 8).
                    curve.SetScalarA(3);
                    curve.SetScalarB(8);
                    curve.CoefficientA = HexToBytes(Sect131r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect131r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect131r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect131r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect131r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect131r1Seed, false, 0);
                    break;
                case Sect131r2Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(131);
                    curve.SetCofactorValue(2);
                    curve.SetScalarA(3);
                    curve.SetScalarB(8);
                    curve.CoefficientA = HexToBytes(Sect131r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect131r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect131r2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect131r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect131r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect131r2Seed, false, 0);
                    break;
                // Family-backed binary case. FamilyB163 selects binary encoding and loads
                // B163Polynomial through SetPrime, which fills Tag and the other integers by
                // extraction, so no SetBitLength call is needed. The three Sect163 cases share
                // this step.
                case Sect163k1Id:
                    curve.SetCurveFamily(FamilyB163);
                    curve.CoefficientA = HexToBytes(Sect163k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect163k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect163k1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect163k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect163k1Gy, false, curve.Prime.Length);
                    break;
                case Sect163r1Id:
                    curve.SetCurveFamily(FamilyB163);
                    curve.CoefficientA = HexToBytes(Sect163r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect163r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect163r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect163r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect163r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect163r1Seed, false, 0);
                    break;
                case Sect163r2Id:
                    curve.SetCurveFamily(FamilyB163);
                    curve.CoefficientA = HexToBytes(Sect163r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect163r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect163r2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect163r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect163r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect163r2Seed, false, 0);
                    break;
                // Same setter sequence as Sect113, with 193 and 15 as the first two integers and
                // zero scalars.
                case Sect193r1Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(193);
                    curve.SetCofactorValue(15);
                    curve.SetScalarA(0);
                    curve.SetScalarB(0);
                    curve.CoefficientA = HexToBytes(Sect193r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect193r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect193r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect193r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect193r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect193r1Seed, false, 0);
                    break;
                case Sect193r2Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(193);
                    curve.SetCofactorValue(15);
                    curve.SetScalarA(0);
                    curve.SetScalarB(0);
                    curve.CoefficientA = HexToBytes(Sect193r2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect193r2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect193r2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect193r2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect193r2Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect193r2Seed, false, 0);
                    break;
                case Sect233k1Id:
                    curve.SetCurveFamily(FamilyB233);
                    curve.CoefficientA = HexToBytes(Sect233k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect233k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect233k1Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Sect233k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect233k1Gy, false, curve.Prime.Length);
                    break;
                case Sect233r1Id:
                    curve.SetCurveFamily(FamilyB233);
                    curve.CoefficientA = HexToBytes(Sect233r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect233r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect233r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect233r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect233r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect233r1Seed, false, 0);
                    break;
                // Built from 239 and 158 with zero scalars. Like the other k1 curves here it has
                // no seed text, so Seed is left unchanged.
                case Sect239k1Id:
                    curve.SetPointEncoding(FieldTypeBinary);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetBitLength(239);
                    curve.SetCofactorValue(158);
                    curve.SetScalarA(0);
                    curve.SetScalarB(0);
                    curve.CoefficientA = HexToBytes(Sect239k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect239k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect239k1Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Sect239k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect239k1Gy, false, curve.Prime.Length);
                    break;
                // Sect283, Sect409 and Sect571 ids all take their polynomial from a family
                // constant, as Sect163 and Sect233 do. They differ from each other only in texts
                // and cofactor.
                case Sect283k1Id:
                    curve.SetCurveFamily(FamilyB283);
                    curve.CoefficientA = HexToBytes(Sect283k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect283k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect283k1Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Sect283k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect283k1Gy, false, curve.Prime.Length);
                    break;
                case Sect283r1Id:
                    curve.SetCurveFamily(FamilyB283);
                    curve.CoefficientA = HexToBytes(Sect283r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect283r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect283r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect283r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect283r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect283r1Seed, false, 0);
                    break;
                case Sect409k1Id:
                    curve.SetCurveFamily(FamilyB409);
                    curve.CoefficientA = HexToBytes(Sect409k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect409k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect409k1Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Sect409k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect409k1Gy, false, curve.Prime.Length);
                    break;
                case Sect409r1Id:
                    curve.SetCurveFamily(FamilyB409);
                    curve.CoefficientA = HexToBytes(Sect409r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect409r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect409r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect409r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect409r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect409r1Seed, false, 0);
                    break;
                case Sect571k1Id:
                    curve.SetCurveFamily(FamilyB571);
                    curve.CoefficientA = HexToBytes(Sect571k1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect571k1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect571k1Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Sect571k1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect571k1Gy, false, curve.Prime.Length);
                    break;
                case Sect571r1Id:
                    curve.SetCurveFamily(FamilyB571);
                    curve.CoefficientA = HexToBytes(Sect571r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Sect571r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Sect571r1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(Sect571r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Sect571r1Gy, false, curve.Prime.Length);
                    curve.Seed = HexToBytes(Sect571r1Seed, false, 0);
                    break;
                // The Gost and Brainpool cases set the encoding before SetCurveFamily(FamilyNone).
                // FamilyNone touches neither encoding nor prime, so this order has the same effect
                // as the prime-field pattern above.
                case GostTestId:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostTestPrime, false, 0));
                    curve.CoefficientA = HexToBytes(GostTestA, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostTestB, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostTestOrder, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostTestGx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostTestGy, false, curve.Prime.Length);
                    break;
                case GostCurve1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostCurve1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(GostCurve1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostCurve1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostCurve1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostCurve1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostCurve1Gy, false, curve.Prime.Length);
                    break;
                case GostCurve2Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostCurve2Prime, false, 0));
                    curve.CoefficientA = HexToBytes(GostCurve2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostCurve2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostCurve2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostCurve2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostCurve2Gy, false, curve.Prime.Length);
                    break;
                case GostCurve3Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostCurve3Prime, false, 0));
                    curve.CoefficientA = HexToBytes(GostCurve3A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostCurve3B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostCurve3Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostCurve3Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostCurve3Gy, false, curve.Prime.Length);
                    break;
                // The GostExchange1 strings hold the same text as the GostCurve1 strings, so this
                // id loads the same parameters as GostCurve1Id. Likewise GostExchange2 matches
                // GostCurve3.
                case GostExchange1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostExchange1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(GostExchange1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostExchange1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostExchange1Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostExchange1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostExchange1Gy, false, curve.Prime.Length);
                    break;
                case GostExchange2Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(GostExchange2Prime, false, 0));
                    curve.CoefficientA = HexToBytes(GostExchange2A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(GostExchange2B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(GostExchange2Order, false, 0);
                    curve.Cofactor = 2;
                    curve.GeneratorX = HexToBytes(GostExchange2Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(GostExchange2Gy, false, curve.Prime.Length);
                    break;
                // Brainpool cases load every value from their own text. Each uses cofactor 1 and
                // no seed, so Seed keeps its previous value.
                case BrainpoolP160r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP160r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP160r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP160r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP160r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP160r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP160r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP160t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP160t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP160t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP160t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP160t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP160t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP160t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP192r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP192r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP192r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP192r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP192r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP192r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP192r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP192t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP192t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP192t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP192t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP192t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP192t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP192t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP224r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP224r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP224r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP224r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP224r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP224r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP224r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP224t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP224t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP224t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP224t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP224t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP224t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP224t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP256r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP256r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP256r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP256r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP256r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP256r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP256r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP256t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP256t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP256t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP256t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP256t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP256t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP256t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP320r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP320r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP320r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP320r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP320r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP320r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP320r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP320t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP320t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP320t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP320t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP320t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP320t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP320t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP384r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP384r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP384r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP384r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP384r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP384r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP384r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP384t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP384t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP384t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP384t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP384t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP384t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP384t1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP512r1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP512r1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP512r1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP512r1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP512r1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP512r1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP512r1Gy, false, curve.Prime.Length);
                    break;
                case BrainpoolP512t1Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(BrainpoolP512t1Prime, false, 0));
                    curve.CoefficientA = HexToBytes(BrainpoolP512t1A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(BrainpoolP512t1B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(BrainpoolP512t1Order, false, 0);
                    curve.Cofactor = 1;
                    curve.GeneratorX = HexToBytes(BrainpoolP512t1Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(BrainpoolP512t1Gy, false, curve.Prime.Length);
                    break;
                // Loaded as an ordinary prime-field curve with cofactor 8, so EncodePoint and
                // DecodePoint handle it like any other prime curve.
                case Curve25519Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(Curve25519Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Curve25519A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Curve25519B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Curve25519Order, false, 0);
                    curve.Cofactor = 8;
                    curve.GeneratorX = HexToBytes(Curve25519Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Curve25519Gy, false, curve.Prime.Length);
                    break;
                // Prime-field load with cofactor 4. The three-byte A text and one-byte B text are
                // padded to the prime's width.
                case Curve448Id:
                    curve.SetPointEncoding(FieldTypePrime);
                    curve.SetCurveFamily(FamilyNone);
                    curve.SetPrime(HexToBytes(Curve448Prime, false, 0));
                    curve.CoefficientA = HexToBytes(Curve448A, false, curve.Prime.Length);
                    curve.CoefficientB = HexToBytes(Curve448B, false, curve.Prime.Length);
                    curve.Order = HexToBytes(Curve448Order, false, 0);
                    curve.Cofactor = 4;
                    curve.GeneratorX = HexToBytes(Curve448Gx, false, curve.Prime.Length);
                    curve.GeneratorY = HexToBytes(Curve448Gy, false, curve.Prime.Length);
                    break;
                // An id without a case throws before any setter has run, so curve is not modified.
                default:
                    throw new CryptographicException("Unknown curve");
            }
        }

        /// <summary>
        /// Parses hex text two characters at a time into big-endian bytes, optionally left-padded
        /// to length. An odd-length text gets a leading '0', so "ABC" becomes "0ABC" and then
        /// {0x0A, 0xBC}. With length 4 the result is {0x00, 0x00, 0x0A, 0xBC}. A length at or below
        /// the parsed byte count is ignored and never truncates.
        /// </summary>
        public static byte[] HexToBytes(string hex, bool reserved, int length)
        {
            if ((hex.Length & 1) != 0)
            {
                hex = "0" + hex;
            }
            int index = 0;
            // Byte count after any prepended '0', so it always matches the number of two-character
            // pairs parsed below.
            int byteCount = hex.Length >> 1;
            byte[] result;
            // When padding, the zero loop leaves index at length - byteCount, so parsing starts
            // writing right after the padding.
            if (length > byteCount)
            {
                result = new byte[length];
                for (index = 0; index < length - byteCount; index++)
                {
                    result[index] = 0;
                }
            }
            else
            {
                result = new byte[byteCount];
            }

            // index is shared with the padding branch. In the unpadded case it is still 0 here.
            for (int i = 0; i < hex.Length; i += 2)
            {
                // Each pair goes to TextCodec3.ParseHexLong as is, and the cast keeps only the low
                // eight bits of its result.
                result[index++] = (byte)TextCodec3.ParseHexLong(hex.Substring(i, 2));
            }
            return result;
        }

        /// <summary>
        /// Despite its name, this returns the number of significant bits in a big-endian array, its
        /// bit length. Leading zero bytes are skipped, every remaining byte after the top one
        /// counts eight, and the top byte adds one per bit up to its highest set bit. {0x00, 0x01,
        /// 0x80} gives 8 + 1 = 9, and a null, empty or all-zero array gives 0.
        /// </summary>
        public static int CountLeadingZeroBits(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return 0;
            }

            int length = data.Length;
            int index = 0;
            // The loop stops one byte short of the end, so index stays in range even when every
            // byte is zero. That last byte's value of 0 then adds nothing.
            while (index < length - 1 && data[index] == 0)
            {
                index++;
            }
            int top = data[index] & 255;
            // Bytes after the top one count eight bits each. For a 3-byte array whose top non-zero
            // byte is at index 1, that is (3 - 1 - 1) << 3 = 8.
            int bits = (length - index - 1) << 3;
            while (top > 0)
            {
                bits++;
                top >>= 1;
            }
            return bits;
        }

        /// <summary>
        /// Shared zero-length array. DecodePoint returns it for the 0x00 prefix, and the
        /// UnspecifiedCurveId case passes it to SetPrime to clear the field.
        /// </summary>
        private static byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// Static instances built with the eight-argument constructor. Each array argument comes
        /// from the same TextCodec3.DecodeBytes and EncodeDefault call pair, and only CurveName
        /// differs. As with any instance from that constructor, PointEncoding stays FieldTypeNone
        /// and Flags stays UnspecifiedCurveId until a setter or LoadCurve changes them. These
        /// public fields are shared by all code that reads them.
        /// </summary>
        public static EcCurveData Secp256r1 = new EcCurveData(TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), "secp256r1");
        public static EcCurveData Secp384r1 = new EcCurveData(TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), "secp384r1");
        public static EcCurveData Secp521r1 = new EcCurveData(TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), TextCodec3.DecodeBytes(8, TextCodec3.EncodeDefault("")), "secp521r1");

        /// <summary>
        /// Prime texts for prime-field curves, read by HexToBytes with length 0, so each Prime
        /// keeps the text's own byte length. SetCurveFamily uses the P-prefixed ones, and
        /// ApplyCurveDefinition uses the others directly.
        /// </summary>
        private static string Secp112Prime = "DB7C2ABF62E35E668076BEAD208B";
        private static string Secp128Prime = "FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFF";
        private static string Secp160k1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC73";
        private static string Secp160r1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFF";
        private static string Secp192k1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFEE37";
        private static string P192Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFF";
        private static string Secp224k1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFE56D";
        private static string P224Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF000000000000000000000001";
        private static string Secp256k1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFC2F";
        private static string P256Prime = "FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF";
        private static string P384Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFF";
        private static string P521Prime = "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        /// <summary>
        /// Polynomial texts for the B families. SetCurveFamily stores them through SetPrime after
        /// switching to binary encoding, so ExtractPolynomialTerms derives Tag and the other
        /// integers from these bytes rather than from separate constants.
        /// </summary>
        private static string B163Polynomial = "0800000000000000000000000000000000000000C9";
        private static string B233Polynomial = "020000000000000000000000000000000000000004000000000000000001";
        private static string B283Polynomial = "0800000000000000000000000000000000000000000000000000000000000000000010A1";
        private static string B409Polynomial = "02000000000000000000000000000000000000000000000000000000000000000000000000000000008000000000000000000001";
        private static string B571Polynomial = "080000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000425";
        /// <summary>
        /// Per-curve parameter texts. A, B, Gx and Gy are padded to the curve's prime width when
        /// loaded, while Order and Seed are parsed at their own length, so short texts such as "00"
        /// or "01" still yield full-width coefficient arrays.
        /// </summary>
        public static string Secp112r1A = "DB7C2ABF62E35E668076BEAD2088";
        public static string Secp112r1B = "659EF8BA043916EEDE8911702B22";
        public static string Secp112r1Order = "DB7C2ABF62E35E7628DFAC6561C5";
        public static string Secp112r1Gx = "09487239995A5EE76B55F9C2F098";
        public static string Secp112r1Gy = "A89CE5AF8724C0A23E0E0FF77500";
        public static string Secp112r1Seed = "00F50B028E4D696E676875615175290472783FB1";
        public static string Secp112r2A = "6127C24C05F38A0AAAF65C0EF02C";
        public static string Secp112r2B = "51DEF1815DB5ED74FCC34C85D709";
        public static string Secp112r2Order = "36DF0AAFD8B8D7597CA10520D04B";
        public static string Secp112r2Gx = "4BA30AB5E892B4E1649DD0928643";
        public static string Secp112r2Gy = "ADCD46F5882E3747DEF36E956E97";
        public static string Secp112r2Seed = "002757A1114D696E6768756151755316C05E0BD4";
        public static string Secp128r1A = "FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFC";
        public static string Secp128r1B = "E87579C11079F43DD824993C2CEE5ED3";
        public static string Secp128r1Order = "FFFFFFFE0000000075A30D1B9038A115";
        public static string Secp128r1Gx = "161FF7528B899B2D0C28607CA52C5B86";
        public static string Secp128r1Gy = "CF5AC8395BAFEB13C02DA292DDED7A83";
        public static string Secp128r1Seed = "000E0D4D696E6768756151750CC03A4473D03679";
        public static string Secp128r2A = "D6031998D1B3BBFEBF59CC9BBFF9AEE1";
        public static string Secp128r2B = "5EEEFCA380D02919DC2C6558BB6D8A5D";
        public static string Secp128r2Order = "3FFFFFFF7FFFFFFFBE0024720613B5A3";
        public static string Secp128r2Gx = "7B6AA5D85E572983E6FB32A7CDEBC140";
        public static string Secp128r2Gy = "27B6916A894D3AEE7106FE805FC34B44";
        public static string Secp128r2Seed = "004D696E67687561517512D8F03431FCE63B88F4";
        public static string Secp160k1A = "00";
        public static string Secp160k1B = "07";
        public static string Secp160k1Order = "0100000000000000000001B8FA16DFAB9ACA16B6B3";
        public static string Secp160k1Gx = "3B4C382CE37AA192A4019E763036F4F5DD4D7EBB";
        public static string Secp160k1Gy = "938CF935318FDCED6BC28286531733C3F03C4FEE";
        public static string Secp160r1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFC";
        public static string Secp160r1B = "1C97BEFC54BD7A8B65ACF89F81D4D4ADC565FA45";
        public static string Secp160r1Order = "0100000000000000000001F4C8F927AED3CA752257";
        public static string Secp160r1Gx = "4A96B5688EF573284664698968C38BB913CBFC82";
        public static string Secp160r1Gy = "23A628553168947D59DCC912042351377AC5FB32";
        public static string Secp160r1Seed = "1053CDE42C14D696E67687561517533BF3F83345";
        public static string Secp160r2A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC70";
        public static string Secp160r2B = "B4E134D3FB59EB8BAB57274904664D5AF50388BA";
        public static string Secp160r2Order = "0100000000000000000000351EE786A818F3A1A16B";
        public static string Secp160r2Gx = "52DCB034293A117E1F4FF11B30F7199D3144CE6D";
        public static string Secp160r2Gy = "FEAFFEF2E331F296E071FA0DF9982CFEA7D43F2E";
        public static string Secp160r2Seed = "B99B99B099B323E02709A4D696E6768756151751";
        public static string Secp192k1A = "00";
        public static string Secp192k1B = "03";
        public static string Secp192k1Order = "FFFFFFFFFFFFFFFFFFFFFFFE26F2FC170F69466A74DEFD8D";
        public static string Secp192k1Gx = "DB4FF10EC057E9AE26B07D0280B7F4341DA5D1B1EAE06C7D";
        public static string Secp192k1Gy = "9B2F2F6D9C5628A7844163D015BE86344082AA88D95E2F9D";
        public static string Secp192r1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC";
        public static string Secp192r1B = "64210519E59C80E70FA7E9AB72243049FEB8DEECC146B9B1";
        public static string Secp192r1Order = "FFFFFFFFFFFFFFFFFFFFFFFF99DEF836146BC9B1B4D22831";
        public static string Secp192r1Gx = "188DA80EB03090F67CBF20EB43A18800F4FF0AFD82FF1012";
        public static string Secp192r1Gy = "07192B95FFC8DA78631011ED6B24CDD573F977A11E794811";
        public static string Secp192r1Seed = "3045AE6FC8422F64ED579528D38120EAE12196D5";
        public static string Secp224k1A = "00";
        public static string Secp224k1B = "05";
        public static string Secp224k1Order = "010000000000000000000000000001DCE8D2EC6184CAF0A971769FB1F7";
        public static string Secp224k1Gx = "A1455B334DF099DF30FC28A169A467E9E47075A90F7E650EB6B7A45C";
        public static string Secp224k1Gy = "7E089FED7FBA344282CAFBD6F7E319F7C0B0BD59E2CA4BDB556D61A5";
        public static string Secp224r1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFE";
        public static string Secp224r1B = "B4050A850C04B3ABF54132565044B0B7D7BFD8BA270B39432355FFB4";
        public static string Secp224r1Order = "FFFFFFFFFFFFFFFFFFFFFFFFFFFF16A2E0B8F03E13DD29455C5C2A3D";
        public static string Secp224r1Gx = "B70E0CBD6BB4BF7F321390B94A03C1D356C21122343280D6115C1D21";
        public static string Secp224r1Gy = "BD376388B5F723FB4C22DFE6CD4375A05A07476444D5819985007E34";
        public static string Secp224r1Seed = "BD71344799D5C7FCDC45B59FA3B9AB8F6A948BC5";
        public static string Secp256k1A = "00";
        public static string Secp256k1B = "07";
        public static string Secp256k1Order = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEBAAEDCE6AF48A03BBFD25E8CD0364141";
        public static string Secp256k1Gx = "79BE667EF9DCBBAC55A06295CE870B07029BFCDB2DCE28D959F2815B16F81798";
        public static string Secp256k1Gy = "483ADA7726A3C4655DA4FBFC0E1108A8FD17B448A68554199C47D08FFB10D4B8";
        public static string Secp256r1A = "FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC";
        public static string Secp256r1B = "5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B";
        public static string Secp256r1Order = "FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551";
        public static string Secp256r1Gx = "6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296";
        public static string Secp256r1Gy = "4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5";
        public static string Secp256r1Seed = "C49D360886E704936A6678E1139D26B7819F7E90";
        public static string Secp384r1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFC";
        public static string Secp384r1B = "B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF";
        public static string Secp384r1Order = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC7634D81F4372DDF581A0DB248B0A77AECEC196ACCC52973";
        public static string Secp384r1Gx = "AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7";
        public static string Secp384r1Gy = "3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F";
        public static string Secp384r1Seed = "A335926AA319A27A1D00896A6773A4827ACDAC73";
        public static string Secp521r1A = "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC";
        public static string Secp521r1B = "051953EB9618E1C9A1F929A21A0B68540EEA2DA725B99B315F3B8B489918EF109E156193951EC7E937B1652C0BD3BB1BF073573DF883D2C34F1EF451FD46B503F00";
        public static string Secp521r1Order = "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFA51868783BF2F966B7FCC0148F709A5D03BB5C9B8899C47AEBB6FB71E91386409";
        public static string Secp521r1Gx = "0C6858E06B70404E9CD9E3ECB662395B4429C648139053FB521F828AF606B4D3DBAA14B5E77EFE75928FE1DC127A2FFA8DE3348B3C1856A429BF97E7E31C2E5BD66";
        public static string Secp521r1Gy = "11839296A789A3BC0045C8A5FB42C7D1BD998F54449579B446817AFBD17273E662C97EE72995EF42640C550B9013FAD0761353C7086A272C24088BE94769FD16650";
        public static string Secp521r1Seed = "D09E8800291CB85396CC6717393284AAA0DA64BA";
        /// <summary>
        /// Binary-curve texts. When loaded they are padded to the width of the Prime that
        /// UpdatePolynomial or the family polynomial leaves behind, so the stored width follows the
        /// polynomial's byte length rather than the text.
        /// </summary>
        public static string Sect113r1A = "003088250CA6E7C7FE649CE85820F7";
        public static string Sect113r1B = "00E8BEE4D3E2260744188BE0E9C723";
        public static string Sect113r1Order = "0100000000000000D9CCEC8A39E56F";
        public static string Sect113r1Gx = "009D73616F35F4AB1407D73562C10F";
        public static string Sect113r1Gy = "00A52830277958EE84D1315ED31886";
        public static string Sect113r1Seed = "10E723AB14D696E6768756151756FEBF8FCB49A9";
        public static string Sect113r2A = "00689918DBEC7E5A0DD6DFC0AA55C7";
        public static string Sect113r2B = "0095E9A9EC9B297BD4BF36E059184F";
        public static string Sect113r2Order = "010000000000000108789B2496AF93";
        public static string Sect113r2Gx = "01A57A6A7B26CA5EF52FCDB8164797";
        public static string Sect113r2Gy = "00B3ADC94ED1FE674C06E695BABA1D";
        public static string Sect113r2Seed = "10C0FB15760860DEF1EEF4D696E676875615175D";
        public static string Sect131r1A = "07A11B09A76B562144418FF3FF8C2570B8";
        public static string Sect131r1B = "0217C05610884B63B9C6C7291678F9D341";
        public static string Sect131r1Order = "0400000000000000023123953A9464B54D";
        public static string Sect131r1Gx = "0081BAF91FDF9833C40F9C181343638399";
        public static string Sect131r1Gy = "078C6E7EA38C001F73C8134B1B4EF9E150";
        public static string Sect131r1Seed = "4D696E676875615175985BD3ADBADA21B43A97E2";
        public static string Sect131r2A = "03E5A88919D7CAFCBF415F07C2176573B2";
        public static string Sect131r2B = "04B8266A46C55657AC734CE38F018F2192";
        public static string Sect131r2Order = "0400000000000000016954A233049BA98F";
        public static string Sect131r2Gx = "0356DCD8F2F95031AD652D23951BB366A8";
        public static string Sect131r2Gy = "0648F06D867940A5366D9E265DE9EB240F";
        public static string Sect131r2Seed = "985BD3ADBAD4D696E676875615175A21B43A97E3";
        public static string Sect163k1A = "01";
        public static string Sect163k1B = "01";
        public static string Sect163k1Order = "04000000000000000000020108A2E0CC0D99F8A5EF";
        public static string Sect163k1Gx = "02FE13C0537BBC11ACAA07D793DE4E6D5E5C94EEE8";
        public static string Sect163k1Gy = "0289070FB05D38FF58321F2E800536D538CCDAA3D9";
        public static string Sect163r1A = "07B6882CAAEFA84F9554FF8428BD88E246D2782AE2";
        public static string Sect163r1B = "0713612DCDDCB40AAB946BDA29CA91F73AF958AFD9";
        public static string Sect163r1Order = "03FFFFFFFFFFFFFFFFFFFF48AAB689C29CA710279B";
        public static string Sect163r1Gx = "0369979697AB43897789566789567F787A7876A654";
        public static string Sect163r1Gy = "00435EDB42EFAFB2989D51FEFCE3C80988F41FF883";
        public static string Sect163r1Seed = "24B7B137C8A14D696E6768756151756FD0DA2E5C";
        public static string Sect163r2A = "01";
        public static string Sect163r2B = "020A601907B8C953CA1481EB10512F78744A3205FD";
        public static string Sect163r2Order = "040000000000000000000292FE77E70C12A4234C33";
        public static string Sect163r2Gx = "03F0EBA16286A2D57EA0991168D4994637E8343E36";
        public static string Sect163r2Gy = "D51FBC6C71A0094FA2CDD545B11C5C0C797324F1";
        public static string Sect163r2Seed = "85E25BFE5C86226CDB12016F7553F9D0E693A268";
        public static string Sect193r1A = "0017858FEB7A98975169E171F77B4087DE098AC8A911DF7B01";
        public static string Sect193r1B = "00FDFB49BFE6C3A89FACADAA7A1E5BBC7CC1C2E5D831478814";
        public static string Sect193r1Order = "01000000000000000000000000C7F34A778F443ACC920EBA49";
        public static string Sect193r1Gx = "01F481BC5F0FF84A74AD6CDF6FDEF4BF6179625372D8C0C5E1";
        public static string Sect193r1Gy = "0025E399F2903712CCF3EA9E3A1AD17FB0B3201B6AF7CE1B05";
        public static string Sect193r1Seed = "103FAEC74D696E676875615175777FC5B191EF30";
        public static string Sect193r2A = "0163F35A5137C2CE3EA6ED8667190B0BC43ECD69977702709B";
        public static string Sect193r2B = "00C9BB9E8927D4D64C377E2AB2856A5B16E3EFB7F61D4316AE";
        public static string Sect193r2Order = "010000000000000000000000015AAB561B005413CCD4EE99D5";
        public static string Sect193r2Gx = "00D9B67D192E0367C803F39E1A7E82CA14A651350AAE617E8F";
        public static string Sect193r2Gy = "01CE94335607C304AC29E7DEFBD9CA01F596F927224CDECF6C";
        public static string Sect193r2Seed = "10B7B4D696E676875615175137C8A16FD0DA2211";
        public static string Sect233k1A = "00";
        public static string Sect233k1B = "01";
        public static string Sect233k1Order = "8000000000000000000000000000069D5BB915BCD46EFB1AD5F173ABDF";
        public static string Sect233k1Gx = "017232BA853A7E731AF129F22FF4149563A419C26BF50A4C9D6EEFAD6126";
        public static string Sect233k1Gy = "01DB537DECE819B7F70F555A67C427A8CD9BF18AEB9B56E0C11056FAE6A3";
        public static string Sect233r1A = "01";
        public static string Sect233r1B = "66647EDE6C332C7F8C0923BB58213B333B20E9CE4281FE115F7D8F90AD";
        public static string Sect233r1Order = "01000000000000000000000000000013E974E72F8A6922031D2603CFE0D7";
        public static string Sect233r1Gx = "FAC9DFCBAC8313BB2139F1BB755FEF65BC391F8B36F8F8EB7371FD558B";
        public static string Sect233r1Gy = "01006A08A41903350678E58528BEBF8A0BEFF867A7CA36716F7E01F81052";
        public static string Sect233r1Seed = "74D59FF07F6B413D0EA14B344B20A2DB049B50C3";
        public static string Sect239k1A = "00";
        public static string Sect239k1B = "01";
        public static string Sect239k1Order = "2000000000000000000000000000005A79FEC67CB6E91F1C1DA800E478A5";
        public static string Sect239k1Gx = "29A0B6A887A983E9730988A68727A8B2D126C44CC2CC7B2A6555193035DC";
        public static string Sect239k1Gy = "76310804F12E549BDB011C103089E73510ACB275FC312A5DC6B76553F0CA";
        public static string Sect283k1A = "00";
        public static string Sect283k1B = "01";
        public static string Sect283k1Order = "01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE9AE2ED07577265DFF7F94451E061E163C61";
        public static string Sect283k1Gx = "0503213F78CA44883F1A3B8162F188E553CD265F23C1567A16876913B0C2AC2458492836";
        public static string Sect283k1Gy = "01CCDA380F1C9E318D90F95D07E5426FE87E45C0E8184698E45962364E34116177DD2259";
        public static string Sect283r1A = "01";
        public static string Sect283r1B = "027B680AC8B8596DA5A4AF8A19A0303FCA97FD7645309FA2A581485AF6263E313B79A2F5";
        public static string Sect283r1Order = "03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEF90399660FC938A90165B042A7CEFADB307";
        public static string Sect283r1Gx = "05F939258DB7DD90E1934F8C70B0DFEC2EED25B8557EAC9C80E2E198F8CDBECD86B12053";
        public static string Sect283r1Gy = "03676854FE24141CB98FE6D4B20D02B4516FF702350EDDB0826779C813F0DF45BE8112F4";
        public static string Sect283r1Seed = "77E2B07370EB0F832A6DD5B62DFC88CD06BB84BE";
        public static string Sect409k1A = "00";
        public static string Sect409k1B = "01";
        public static string Sect409k1Order = "007FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE5F83B2D4EA20400EC4557D5ED3E3E7CA5B4B5C83B8E01E5FCF";
        public static string Sect409k1Gx = "0060F05F658F49C1AD3AB1890F7184210EFD0987E307C84C27ACCFB8F9F67CC2C460189EB5AAAA62EE222EB1B35540CFE9023746";
        public static string Sect409k1Gy = "01E369050B7C4E42ACBA1DACBF04299C3460782F918EA427E6325165E9EA10E3DA5F6C42E9C55215AA9CA27A5863EC48D8E0286B";
        public static string Sect409r1A = "01";
        public static string Sect409r1B = "0021A5C2C8EE9FEB5C4B9A753B7B476B7FD6422EF1F3DD674761FA99D6AC27C8A9A197B272822F6CD57A55AA4F50AE317B13545F";
        public static string Sect409r1Order = "010000000000000000000000000000000000000000000000000001E2AAD6A612F33307BE5FA47C3C9E052F838164CD37D9A21173";
        public static string Sect409r1Gx = "015D4860D088DDB3496B0C6064756260441CDE4AF1771D4DB01FFE5B34E59703DC255A868A1180515603AEAB60794E54BB7996A7";
        public static string Sect409r1Gy = "0061B1CFAB6BE5F32BBFA78324ED106A7636B9C5A7BD198D0158AA4F5488D08F38514F1FDF4B4F40D2181B3681C364BA0273C706";
        public static string Sect409r1Seed = "4099B5A457F9D69F79213D094C4BCD4D4262210B";
        public static string Sect571k1A = "00";
        public static string Sect571k1B = "01";
        public static string Sect571k1Order = "020000000000000000000000000000000000000000000000000000000000000000000000131850E1F19A63E4B391A8DB917F4138B630D84BE5D639381E91DEB45CFE778F637C1001";
        public static string Sect571k1Gx = "026EB7A859923FBC82189631F8103FE4AC9CA2970012D5D46024804801841CA44370958493B205E647DA304DB4CEB08CBBD1BA39494776FB988B47174DCA88C7E2945283A01C8972";
        public static string Sect571k1Gy = "0349DC807F4FBF374F4AEADE3BCA95314DD58CEC9F307A54FFC61EFC006D8A2C9D4979C0AC44AEA74FBEBBB9F772AEDCB620B01A7BA7AF1B320430C8591984F601CD4C143EF1C7A3";
        public static string Sect571r1A = "01";
        public static string Sect571r1B = "02F40E7E2221F295DE297117B7F3D62F5C6A97FFCB8CEFF1CD6BA8CE4A9A18AD84FFABBD8EFA59332BE7AD6756A66E294AFD185A78FF12AA520E4DE739BACA0C7FFEFF7F2955727A";
        public static string Sect571r1Order = "03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE661CE18FF55987308059B186823851EC7DD9CA1161DE93D5174D66E8382E9BB2FE84E47";
        public static string Sect571r1Gx = "0303001D34B856296C16C0D40D3CD7750A93D1D2955FA80AA5F40FC8DB7B2ABDBDE53950F4C0D293CDD711A35B67FB1499AE60038614F1394ABFA3B4C850D927E1E7769C8EEC2D19";
        public static string Sect571r1Gy = "037BF27342DA639B6DCCFFFEB73D69D78C6C27A6009CBBCA1980F8533921E8A684423E43BAB08A576291AF8F461BB2A8B3531D2F0485C19B16E2F1516E23DD3C1A4827AF1B8AC15B";
        public static string Sect571r1Seed = "2AA058F73A0E33AB486B0F610410C53A7F132310";
        /// <summary>
        /// Gost parameter texts. The Exchange1 set is textually identical to the Curve1 set, and
        /// the Exchange2 set to the Curve3 set.
        /// </summary>
        public static string GostTestA = "07";
        public static string GostTestB = "5FBFF498AA938CE739B8E022FBAFEF40563F6E6A3472FC2A514C0CE9DAE23B7E";
        public static string GostTestPrime = "8000000000000000000000000000000000000000000000000000000000000431";
        public static string GostTestOrder = "8000000000000000000000000000000150FE8A1892976154C59CFC193ACCF5B3";
        public static string GostTestGx = "0000000000000000000000000000000000000000000000000000000000000002";
        public static string GostTestGy = "08E2A8A0E65147D4BD6316030E16D19C85C97F0A9CA267122B96ABBCEA7E8FC8";
        public static string GostCurve1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94";
        public static string GostCurve1B = "A6";
        public static string GostCurve1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97";
        public static string GostCurve1Order = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893";
        public static string GostCurve1Gx = "0000000000000000000000000000000000000000000000000000000000000001";
        public static string GostCurve1Gy = "8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14";
        public static string GostCurve2A = "8000000000000000000000000000000000000000000000000000000000000C96";
        public static string GostCurve2B = "3E1AF419A269A5F866A7D3C25C3DF80AE979259373FF2B182F49D4CE7E1BBC8B";
        public static string GostCurve2Prime = "8000000000000000000000000000000000000000000000000000000000000C99";
        public static string GostCurve2Order = "800000000000000000000000000000015F700CFFF1A624E5E497161BCC8A198F";
        public static string GostCurve2Gx = "0000000000000000000000000000000000000000000000000000000000000001";
        public static string GostCurve2Gy = "3FA8124359F96680B83D1C3EB2C070E5C545C9858D03ECFB744BF8D717717EFC";
        public static string GostCurve3A = "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598";
        public static string GostCurve3B = "805A";
        public static string GostCurve3Prime = "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B";
        public static string GostCurve3Order = "9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9";
        public static string GostCurve3Gx = "0000000000000000000000000000000000000000000000000000000000000000";
        public static string GostCurve3Gy = "41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67";
        public static string GostExchange1A = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94";
        public static string GostExchange1B = "A6";
        public static string GostExchange1Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97";
        public static string GostExchange1Order = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893";
        public static string GostExchange1Gx = "0000000000000000000000000000000000000000000000000000000000000001";
        public static string GostExchange1Gy = "8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14";
        public static string GostExchange2A = "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598";
        public static string GostExchange2B = "805A";
        public static string GostExchange2Prime = "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B";
        public static string GostExchange2Order = "9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9";
        public static string GostExchange2Gx = "0000000000000000000000000000000000000000000000000000000000000000";
        public static string GostExchange2Gy = "41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67";
        /// <summary>
        /// Brainpool texts come in r1/t1 pairs. Within each pair the Prime and Order texts are
        /// identical, while A, B and the generator differ.
        /// </summary>
        public static string BrainpoolP160r1A = "340E7BE2A280EB74E2BE61BADA745D97E8F7C300";
        public static string BrainpoolP160r1B = "1E589A8595423412134FAA2DBDEC95C8D8675E58";
        public static string BrainpoolP160r1Prime = "E95E4A5F737059DC60DFC7AD95B3D8139515620F";
        public static string BrainpoolP160r1Order = "E95E4A5F737059DC60DF5991D45029409E60FC09";
        public static string BrainpoolP160r1Gx = "BED5AF16EA3F6A4F62938C4631EB5AF7BDBCDBC3";
        public static string BrainpoolP160r1Gy = "1667CB477A1A8EC338F94741669C976316DA6321";
        public static string BrainpoolP160t1A = "E95E4A5F737059DC60DFC7AD95B3D8139515620C";
        public static string BrainpoolP160t1B = "7A556B6DAE535B7B51ED2C4D7DAA7A0B5C55F380";
        public static string BrainpoolP160t1Prime = "E95E4A5F737059DC60DFC7AD95B3D8139515620F";
        public static string BrainpoolP160t1Order = "E95E4A5F737059DC60DF5991D45029409E60FC09";
        public static string BrainpoolP160t1Gx = "B199B13B9B34EFC1397E64BAEB05ACC265FF2378";
        public static string BrainpoolP160t1Gy = "ADD6718B7C7C1961F0991B842443772152C9E0AD";
        public static string BrainpoolP192r1A = "6A91174076B1E0E19C39C031FE8685C1CAE040E5C69A28EF";
        public static string BrainpoolP192r1B = "469A28EF7C28CCA3DC721D044F4496BCCA7EF4146FBF25C9";
        public static string BrainpoolP192r1Prime = "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297";
        public static string BrainpoolP192r1Order = "C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1";
        public static string BrainpoolP192r1Gx = "C0A0647EAAB6A48753B033C56CB0F0900A2F5C4853375FD6";
        public static string BrainpoolP192r1Gy = "14B690866ABD5BB88B5F4828C1490002E6773FA2FA299B8F";
        public static string BrainpoolP192t1A = "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86294";
        public static string BrainpoolP192t1B = "13D56FFAEC78681E68F9DEB43B35BEC2FB68542E27897B79";
        public static string BrainpoolP192t1Prime = "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297";
        public static string BrainpoolP192t1Order = "C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1";
        public static string BrainpoolP192t1Gx = "3AE9E58C82F63C30282E1FE7BBF43FA72C446AF6F4618129";
        public static string BrainpoolP192t1Gy = "097E2C5667C2223A902AB5CA449D0084B7E5B3DE7CCC01C9";
        public static string BrainpoolP224r1A = "68A5E62CA9CE6C1C299803A6C1530B514E182AD8B0042A59CAD29F43";
        public static string BrainpoolP224r1B = "2580F63CCFE44138870713B1A92369E33E2135D266DBB372386C400B";
        public static string BrainpoolP224r1Prime = "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF";
        public static string BrainpoolP224r1Order = "D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F";
        public static string BrainpoolP224r1Gx = "0D9029AD2C7E5CF4340823B2A87DC68C9E4CE3174C1E6EFDEE12C07D";
        public static string BrainpoolP224r1Gy = "58AA56F772C0726F24C6B89E4ECDAC24354B9E99CAA3F6D3761402CD";
        public static string BrainpoolP224t1A = "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FC";
        public static string BrainpoolP224t1B = "4B337D934104CD7BEF271BF60CED1ED20DA14C08B3BB64F18A60888D";
        public static string BrainpoolP224t1Prime = "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF";
        public static string BrainpoolP224t1Order = "D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F";
        public static string BrainpoolP224t1Gx = "6AB1E344CE25FF3896424E7FFE14762ECB49F8928AC0C76029B4D580";
        public static string BrainpoolP224t1Gy = "0374E9F5143E568CD23F3F4D7C0D4B1E41C8CC0D1C6ABD5F1A46DB4C";
        public static string BrainpoolP256r1A = "7D5A0975FC2C3057EEF67530417AFFE7FB8055C126DC5C6CE94A4B44F330B5D9";
        public static string BrainpoolP256r1B = "26DC5C6CE94A4B44F330B5D9BBD77CBF958416295CF7E1CE6BCCDC18FF8C07B6";
        public static string BrainpoolP256r1Prime = "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377";
        public static string BrainpoolP256r1Order = "A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7";
        public static string BrainpoolP256r1Gx = "8BD2AEB9CB7E57CB2C4B482FFC81B7AFB9DE27E1E3BD23C23A4453BD9ACE3262";
        public static string BrainpoolP256r1Gy = "547EF835C3DAC4FD97F8461A14611DC9C27745132DED8E545C1D54C72F046997";
        public static string BrainpoolP256t1A = "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5374";
        public static string BrainpoolP256t1B = "662C61C430D84EA4FE66A7733D0B76B7BF93EBC4AF2F49256AE58101FEE92B04";
        public static string BrainpoolP256t1Prime = "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377";
        public static string BrainpoolP256t1Order = "A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7";
        public static string BrainpoolP256t1Gx = "A3E8EB3CC1CFE7B7732213B23A656149AFA142C47AAFBC2B79A191562E1305F4";
        public static string BrainpoolP256t1Gy = "2D996C823439C56D7F7B22E14644417E69BCB6DE39D027001DABE8F35B25C9BE";
        public static string BrainpoolP320r1A = "3EE30B568FBAB0F883CCEBD46D3F3BB8A2A73513F5EB79DA66190EB085FFA9F492F375A97D860EB4";
        public static string BrainpoolP320r1B = "520883949DFDBC42D3AD198640688A6FE13F41349554B49ACC31DCCD884539816F5EB4AC8FB1F1A6";
        public static string BrainpoolP320r1Prime = "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27";
        public static string BrainpoolP320r1Order = "D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311";
        public static string BrainpoolP320r1Gx = "43BD7E9AFB53D8B85289BCC48EE5BFE6F20137D10A087EB6E7871E2A10A599C710AF8D0D39E20611";
        public static string BrainpoolP320r1Gy = "14FDD05545EC1CC8AB4093247F77275E0743FFED117182EAA9C77877AAAC6AC7D35245D1692E8EE1";
        public static string BrainpoolP320t1A = "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E24";
        public static string BrainpoolP320t1B = "A7F561E038EB1ED560B3D147DB782013064C19F27ED27C6780AAF77FB8A547CEB5B4FEF422340353";
        public static string BrainpoolP320t1Prime = "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27";
        public static string BrainpoolP320t1Order = "D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311";
        public static string BrainpoolP320t1Gx = "925BE9FB01AFC6FB4D3E7D4990010F813408AB106C4F09CB7EE07868CC136FFF3357F624A21BED52";
        public static string BrainpoolP320t1Gy = "63BA3A7A27483EBF6671DBEF7ABB30EBEE084E58A0B077AD42A5A0989D1EE71B1B9BC0455FB0D2C3";
        public static string BrainpoolP384r1A = "7BC382C63D8C150C3C72080ACE05AFA0C2BEA28E4FB22787139165EFBA91F90F8AA5814A503AD4EB04A8C7DD22CE2826";
        public static string BrainpoolP384r1B = "04A8C7DD22CE28268B39B55416F0447C2FB77DE107DCD2A62E880EA53EEB62D57CB4390295DBC9943AB78696FA504C11";
        public static string BrainpoolP384r1Prime = "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53";
        public static string BrainpoolP384r1Order = "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565";
        public static string BrainpoolP384r1Gx = "1D1C64F068CF45FFA2A63A81B7C13F6B8847A3E77EF14FE3DB7FCAFE0CBD10E8E826E03436D646AAEF87B2E247D4AF1E";
        public static string BrainpoolP384r1Gy = "8ABE1D7520F9C2A45CB1EB8E95CFD55262B70B29FEEC5864E19C054FF99129280E4646217791811142820341263C5315";
        public static string BrainpoolP384t1A = "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC50";
        public static string BrainpoolP384t1B = "7F519EADA7BDA81BD826DBA647910F8C4B9346ED8CCDC64E4B1ABD11756DCE1D2074AA263B88805CED70355A33B471EE";
        public static string BrainpoolP384t1Prime = "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53";
        public static string BrainpoolP384t1Order = "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565";
        public static string BrainpoolP384t1Gx = "18DE98B02DB9A306F2AFCD7235F72A819B80AB12EBD653172476FECD462AABFFC4FF191B946A5F54D8D0AA2F418808CC";
        public static string BrainpoolP384t1Gy = "25AB056962D30651A114AFD2755AD336747F93475B7A1FCA3B88F2B6A208CCFE469408584DC2B2912675BF5B9E582928";
        public static string BrainpoolP512r1A = "7830A3318B603B89E2327145AC234CC594CBDD8D3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CA";
        public static string BrainpoolP512r1B = "3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CADC083E67984050B75EBAE5DD2809BD638016F723";
        public static string BrainpoolP512r1Prime = "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3";
        public static string BrainpoolP512r1Order = "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069";
        public static string BrainpoolP512r1Gx = "81AEE4BDD82ED9645A21322E9C4C6A9385ED9F70B5D916C1B43B62EEF4D0098EFF3B1F78E2D0D48D50D1687B93B97D5F7C6D5047406A5E688B352209BCB9F822";
        public static string BrainpoolP512r1Gy = "7DDE385D566332ECC0EABFA9CF7822FDF209F70024A57B1AA000C55B881F8111B2DCDE494A5F485E5BCA4BD88A2763AED1CA2B2FA8F0540678CD1E0F3AD80892";
        public static string BrainpoolP512t1A = "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F0";
        public static string BrainpoolP512t1B = "7CBBBCF9441CFAB76E1890E46884EAE321F70C0BCB4981527897504BEC3E36A62BCDFA2304976540F6450085F2DAE145C22553B465763689180EA2571867423E";
        public static string BrainpoolP512t1Prime = "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3";
        public static string BrainpoolP512t1Order = "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069";
        public static string BrainpoolP512t1Gx = "640ECE5C12788717B9C1BA06CBC2A6FEBA85842458C56DDE9DB1758D39C0313D82BA51735CDB3EA499AA77A7D6943A64F7A3F25FE26F06B51BAA2696FA9035DA";
        public static string BrainpoolP512t1Gy = "5B534BD595F5AF0FA2C892376C84ACE1BB4E3019B71634C01131159CAE03CEE9D9932184BEEF216BD71DF2DADF86A627306ECFF96DBB8BACE198B61E00F8B332";
        public static string Curve25519A = "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144";
        public static string Curve25519B = "7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864";
        public static string Curve25519Prime = "7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED";
        public static string Curve25519Order = "1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED";
        public static string Curve25519Gx = "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A";
        public static string Curve25519Gy = "20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9";
        public static string Curve448A = "0262A6";
        public static string Curve448B = "01";
        public static string Curve448Prime = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        public static string Curve448Order = "3FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7CCA23E9C44EDB49AED63690216CC2728DC58F552378C292AB5844F3";
        public static string Curve448Gx = "05";
        public static string Curve448Gy = "7D235D1295F5B1F66C98AB6E58326FCECBAE5D34F55545D060F75DC28DF3F6EDB8027E2346430D211312C4B150677AF76FD7223D457B5B1A";

        /// <summary>
        /// Identifier byte arrays that LookupCurveId compares whole and GetOidBytes hands out as
        /// they are. They are public and mutable, and the same instances go to every caller, so
        /// writing into one changes both lookups.
        /// </summary>
        public static byte[] OidC2pnb163v1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 1 };
        public static byte[] OidC2pnb163v2 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 2 };
        public static byte[] OidC2pnb163v3 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 3 };
        public static byte[] OidC2pnb176w1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 4 };
        public static byte[] OidC2tnb191v1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 5 };
        public static byte[] OidC2tnb191v2 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 6 };
        public static byte[] OidC2tnb191v3 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 7 };
        public static byte[] OidC2onb191v4 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 8 };
        public static byte[] OidC2onb191v5 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 9 };
        public static byte[] OidC2pnb208w1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 10 };
        public static byte[] OidC2tnb239v1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 11 };
        public static byte[] OidC2tnb239v2 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 12 };
        public static byte[] OidC2tnb239v3 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 13 };
        public static byte[] OidC2onb239v4 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 14 };
        public static byte[] OidC2onb239v5 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 15 };
        public static byte[] OidC2pnb272w1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 16 };
        public static byte[] OidC2pnb304w1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 17 };
        public static byte[] OidC2tnb359v1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 18 };
        public static byte[] OidC2pnb368w1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 19 };
        public static byte[] OidC2tnb431r1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 20 };
        /// <summary>
        /// The Prime192v1 and Prime256v1 arrays hold the same bytes as OidSecp192r1 and
        /// OidSecp256r1 below, and LookupCurveId tests the Prime ones first.
        /// </summary>
        public static byte[] OidPrime192v1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 1 };
        public static byte[] OidPrime192v2 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 2 };
        public static byte[] OidPrime192v3 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 3 };
        public static byte[] OidPrime239v1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 4 };
        public static byte[] OidPrime239v2 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 5 };
        public static byte[] OidPrime239v3 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 6 };
        public static byte[] OidPrime256v1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 7 };
        public static byte[] OidSecp112r1 = new byte[] { 43, 129, 4, 0, 6 };
        public static byte[] OidSecp112r2 = new byte[] { 43, 129, 4, 0, 7 };
        public static byte[] OidSecp128r1 = new byte[] { 43, 129, 4, 0, 28 };
        public static byte[] OidSecp128r2 = new byte[] { 43, 129, 4, 0, 29 };
        public static byte[] OidSecp160k1 = new byte[] { 43, 129, 4, 0, 9 };
        public static byte[] OidSecp160r1 = new byte[] { 43, 129, 4, 0, 8 };
        public static byte[] OidSecp160r2 = new byte[] { 43, 129, 4, 0, 30 };
        public static byte[] OidSecp192k1 = new byte[] { 43, 129, 4, 0, 31 };
        /// <summary>
        /// Unlike the neighbouring Secp arrays, this one and OidSecp256r1 share their leading bytes
        /// with the Prime arrays above, and each equals its Prime counterpart exactly.
        /// </summary>
        public static byte[] OidSecp192r1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 1 };
        public static byte[] OidSecp224k1 = new byte[] { 43, 129, 4, 0, 32 };
        public static byte[] OidSecp224r1 = new byte[] { 43, 129, 4, 0, 33 };
        public static byte[] OidSecp256k1 = new byte[] { 43, 129, 4, 0, 10 };
        public static byte[] OidSecp256r1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 7 };
        public static byte[] OidSecp384r1 = new byte[] { 43, 129, 4, 0, 34 };
        public static byte[] OidSecp521r1 = new byte[] { 43, 129, 4, 0, 35 };
        public static byte[] OidSect113r1 = new byte[] { 43, 129, 4, 0, 4 };
        public static byte[] OidSect113r2 = new byte[] { 43, 129, 4, 0, 5 };
        public static byte[] OidSect131r1 = new byte[] { 43, 129, 4, 0, 22 };
        public static byte[] OidSect131r2 = new byte[] { 43, 129, 4, 0, 23 };
        public static byte[] OidSect163k1 = new byte[] { 43, 129, 4, 0, 1 };
        public static byte[] OidSect163r1 = new byte[] { 43, 129, 4, 0, 2 };
        public static byte[] OidSect163r2 = new byte[] { 43, 129, 4, 0, 15 };
        public static byte[] OidSect193r1 = new byte[] { 43, 129, 4, 0, 24 };
        public static byte[] OidSect193r2 = new byte[] { 43, 129, 4, 0, 25 };
        public static byte[] OidSect233k1 = new byte[] { 43, 129, 4, 0, 26 };
        public static byte[] OidSect233r1 = new byte[] { 43, 129, 4, 0, 27 };
        public static byte[] OidSect239k1 = new byte[] { 43, 129, 4, 0, 3 };
        public static byte[] OidSect283k1 = new byte[] { 43, 129, 4, 0, 16 };
        public static byte[] OidSect283r1 = new byte[] { 43, 129, 4, 0, 17 };
        public static byte[] OidSect409k1 = new byte[] { 43, 129, 4, 0, 36 };
        public static byte[] OidSect409r1 = new byte[] { 43, 129, 4, 0, 37 };
        public static byte[] OidSect571k1 = new byte[] { 43, 129, 4, 0, 38 };
        public static byte[] OidSect571r1 = new byte[] { 43, 129, 4, 0, 39 };
        public static byte[] OidGostTest = new byte[] { 42, 133, 3, 2, 2, 35, 0 };
        public static byte[] OidGostCurve1 = new byte[] { 42, 133, 3, 2, 2, 35, 1 };
        public static byte[] OidGostCurve2 = new byte[] { 42, 133, 3, 2, 2, 35, 2 };
        public static byte[] OidGostCurve3 = new byte[] { 42, 133, 3, 2, 2, 35, 3 };
        public static byte[] OidGostExchange1 = new byte[] { 42, 133, 3, 2, 2, 36, 0 };
        public static byte[] OidGostExchange2 = new byte[] { 42, 133, 3, 2, 2, 36, 1 };
        public static byte[] OidBrainpoolP160r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 1 };
        public static byte[] OidBrainpoolP160t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 2 };
        public static byte[] OidBrainpoolP192r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 3 };
        public static byte[] OidBrainpoolP192t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 4 };
        public static byte[] OidBrainpoolP224r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 5 };
        public static byte[] OidBrainpoolP224t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 6 };
        public static byte[] OidBrainpoolP256r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 7 };
        public static byte[] OidBrainpoolP256t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 8 };
        public static byte[] OidBrainpoolP320r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 9 };
        public static byte[] OidBrainpoolP320t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 10 };
        public static byte[] OidBrainpoolP384r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 11 };
        public static byte[] OidBrainpoolP384t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 12 };
        public static byte[] OidBrainpoolP512r1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 13 };
        public static byte[] OidBrainpoolP512t1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 14 };
        public static byte[] OidCurve25519Legacy = new byte[] { 1, 3, 6, 1, 4, 1, 30, 29, 1, 5, 1 };
        /// <summary>
        /// These two are the last arrays LookupCurveId tests, mapping to Curve448Id and
        /// Curve25519Id. GetOidBytes returns them for those ids.
        /// </summary>
        public static byte[] OidGnuCurve448 = new byte[] { 43, 6, 1, 4, 1, 218, 71, 15, 2 };
        public static byte[] OidGnuCurve25519 = new byte[] { 43, 6, 1, 4, 1, 218, 71, 15, 1 };
        public static byte[] OidGnuReserved3 = new byte[] { 43, 6, 1, 4, 1, 218, 71, 15, 3 };
        public static byte[] OidGnuReserved4 = new byte[] { 43, 6, 1, 4, 1, 218, 71, 15, 4 };
        public static byte[] OidEdwards100 = new byte[] { 43, 101, 100 };
        public static byte[] OidEdwards101 = new byte[] { 43, 101, 101 };
        public static byte[] OidX25519 = new byte[] { 43, 101, 110 };
        public static byte[] OidX448 = new byte[] { 43, 101, 111 };
        public static byte[] OidEd25519 = new byte[] { 43, 101, 112 };
        public static byte[] OidEd448 = new byte[] { 43, 101, 113 };
        public static byte[] OidEdwards114 = new byte[] { 43, 101, 114 };
        public static byte[] OidEdwards115 = new byte[] { 43, 101, 115 };
    }
}
