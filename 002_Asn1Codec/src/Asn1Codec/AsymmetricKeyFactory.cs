/*
 * Builds RSA, DSA and elliptic-curve key objects from key specifications and encodes them as ASN.1
 * bytes. The static Create picks a concrete factory from an algorithm name. That factory's
 * CreatePublicKey or CreatePrivateKey checks the spec's runtime type and copies its values into a
 * private key class. Each key class then builds its encoding with BerStream: inner elements first,
 * then wrappers around them, so every layer's bytes are read out before the next BerStream is
 * started. Key classes base equality on their number values and base hash codes on one value, so
 * equal keys hash alike. AffinePoint holds a pair of coordinates, with a shared Infinity instance
 * that has none.
 */
namespace Asn1Codec {
	#region Imports

	using System;
	using System.Security.Cryptography;
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;
	using System.Runtime.CompilerServices;
	using System.Web;
	using System.Management;




	#endregion
internal sealed partial class ObjectIdentifiers2
{
    #region Constants

    /// <summary>
    /// Dotted object identifiers for the three supported algorithms. The RSA and DSA strings are
    /// the same ones the encoders below write inline.
    /// </summary>
    internal const string RsaEncryptionOid = "1.2.840.113549.1.1.1";
    internal const string DsaOid = "1.2.840.10040.4.1";
    internal const string EcPublicKeyOid = "1.2.840.10045.2.1";

    #endregion
}
/// <summary>
/// Base type for the per-algorithm factories: subclasses turn an IKeySpec into a public or private
/// key and keep the string given at construction in EncodedKey.
/// </summary>
internal abstract class AsymmetricKeyFactory
{
    #region Constructors

    /// <summary>
    /// Stores c as given, including null, which is what both Create(string) and the parameterless
    /// subclass constructors pass.
    /// </summary>
    protected AsymmetricKeyFactory(string c)
    {
        EncodedKey = c;
    }

    #endregion
    #region Instance Methods

    /// <summary>
    /// Each override throws a plain Exception when p0 is not the spec type its algorithm expects,
    /// so callers must pair the factory with a matching spec.
    /// </summary>
    public abstract IPublicKey2 CreatePublicKey(IKeySpec p0);

    public abstract IPrivateKey CreatePrivateKey(IKeySpec p0);

    #endregion
    #region Static Methods

    /// <summary>
    /// Shortcut for Create(c, null), so the resulting factory's EncodedKey is null.
    /// </summary>
    public static AsymmetricKeyFactory Create(string c)
    {
        return Create(c, (string)null);
    }

    /// <summary>
    /// Selects the factory by testing c against "RSA", then "DSA", then "EC", and passes d to the
    /// chosen factory's constructor. For example, Create("DSA", s) fails the first test, matches
    /// the second and returns a DsaKeyFactory2 whose EncodedKey is s.
    /// </summary>
    public static AsymmetricKeyFactory Create(string c, string d)
    {
        object e;
        // f is true when c is not "RSA". Each later branch is only reached after the earlier names
        // fail.
        bool f = !MelmeTro.unauth_rst.StringsEqual<string, string>(c, "RSA", 14, 115);
        if (!f)
        {
            e = new RsaKeyFactory2(d);
        }
        else
        {
            f = !MelmeTro.unauth_rst.StringsEqual<string, string>(c, "DSA", 27, 102);
            if (!f)
            {
                e = new DsaKeyFactory2(d);
            }
            else
            {
                f = !MelmeTro.unauth_rst.StringsEqual<string, string>(c, "EC", 265, 372);
                if (!f)
                {
                    e = new EcKeyFactory(d);
                }
                else
                {
                    // Any name other than the three above stops here, with c included in the
                    // message.
                    throw new System.Exception("Unknown private key algorithm: " + c);
                }
            }
        }
        return e as AsymmetricKeyFactory;
    }

    #endregion
    #region Private Instance Fields

    /// <summary>
    /// Set only through the base constructor. The shown subclasses keep whatever string they were
    /// created with.
    /// </summary>
    protected string EncodedKey = null;

    #endregion
}
/// <summary>
/// Carrier for an RSA public key's two numbers: the modulus first and the public exponent second.
/// RsaKeyFactory2.CreatePublicKey accepts only this type for public keys.
/// </summary>
internal sealed class RsaPublicKeySpec2 : IKeySpec
{
    #region Constructors

    /// <summary>
    /// Ends with values.O holding c, which Modulus() returns, and values.k holding d, which
    /// PublicExponent() returns. The null assignments before them are overwritten.
    /// </summary>
    public RsaPublicKeySpec2(BigNumber c, BigNumber d)
    {
        object e = null;
        values.O = (BigNumber)e;
        object f = null;
        values.k = f as BigNumber;
        object h = c;
        values.O = h as BigNumber;
        object j = d;
        values.k = (BigNumber)j;
    }

    #endregion
    #region Instance Properties

    public BigNumber Modulus()
    {
        return values.O;
    }

    public BigNumber PublicExponent()
    {
        return values.k;
    }

    #endregion
    #region Private Instance Fields

    /// <summary>
    /// Single field holding both numbers, so the two accessors read from the same place.
    /// </summary>
    private ContentInfoSequence.IssuerAndSerial values;

    #endregion
}
internal partial class RsaPrivateKeySpec : IKeySpec
{
    #region Constructors

    /// <summary>
    /// Carrier for an RSA private key given only as modulus c and private exponent d. RsaCrtKeySpec
    /// extends it with the remaining CRT values.
    /// </summary>
    public RsaPrivateKeySpec(BigNumber c, BigNumber d)
    {
        this.modulus = null;
        object e = null;
        this.privateExponent.Value = (BigNumber)e;
        this.modulus = c;
        object f = d;
        this.privateExponent.Value = (BigNumber)f;
    }

    #endregion
    #region Instance Properties

    public BigNumber Modulus()
    {
        return this.modulus;
    }

    public BigNumber PrivateExponent()
    {
        return this.privateExponent.Value;
    }

    #endregion
    #region Private Instance Fields

    private BigNumber modulus;
    private ElGamalParameters2.BigIntegerBox privateExponent;

    #endregion
    #region Fields

    /// <summary>
    /// This class's constructor does not assign this field, so a plain RsaPrivateKeySpec leaves it
    /// null. RsaCrtKeySpec sets it from its second argument.
    /// </summary>
    internal BigNumber PublicExponent;

    #endregion
}
/// <summary>
/// RSA private key spec with all eight numbers. It is the only spec for which RsaKeyFactory2 builds
/// a key that can encode itself.
/// </summary>
internal sealed class RsaCrtKeySpec : RsaPrivateKeySpec
{
    #region Constructors

    /// <summary>
    /// Argument order is modulus c, public exponent d, private exponent f, prime1 j, prime2 k,
    /// exponent1 n, exponent2 o, coefficient p. Only c and f go to the base constructor. For
    /// instance, new RsaCrtKeySpec(n, e, d, p, q, dp, dq, qi) leaves Modulus() = n,
    /// GetPublicExponent() = e and Coefficient() = qi.
    /// </summary>
    public RsaCrtKeySpec(BigNumber c, BigNumber d, BigNumber f, BigNumber j, BigNumber k, BigNumber n, BigNumber o, BigNumber p) : base(c, f)
    {
        // extras must exist before its three members are written below. It groups prime1,
        // exponent1 and exponent2.
        this.extras = new IncludeCTag.IncludeArgs();
        this.PublicExponent = null;
        object q = null;
        this.extras.primaryRule = q as BigNumber;
        prime2 = null;
        object s = null;
        this.extras.secondaryRule = s as BigNumber;
        object w = null;
        this.extras.fallbackRule = w as BigNumber;
        coefficient = null;
        // The final values come from these assignments. The nulls written just above are replaced
        // here.
        this.PublicExponent = d;
        object x = j;
        this.extras.primaryRule = (BigNumber)x;
        prime2 = k;
        object z = n;
        this.extras.secondaryRule = (BigNumber)z;
        object ac = o;
        this.extras.fallbackRule = ac as BigNumber;
        coefficient = p;
    }

    #endregion
    #region Instance Properties

    /// <summary>
    /// Reads the PublicExponent field declared in the base spec, which this constructor filled from
    /// d.
    /// </summary>
    public BigNumber GetPublicExponent()
    {
        return this.PublicExponent;
    }

    public BigNumber Prime1()
    {
        return this.extras.primaryRule;
    }

    public BigNumber Prime2()
    {
        return prime2;
    }

    public BigNumber Exponent1()
    {
        return this.extras.secondaryRule;
    }

    public BigNumber Exponent2()
    {
        return this.extras.fallbackRule;
    }

    public BigNumber Coefficient()
    {
        return coefficient;
    }

    #endregion
    #region Private Instance Fields

    private BigNumber prime2;
    private BigNumber coefficient;
    /// <summary>
    /// primaryRule holds prime1, secondaryRule holds exponent1 and fallbackRule holds exponent2.
    /// The accessors above map them back to those names.
    /// </summary>
    private IncludeCTag.IncludeArgs extras;

    #endregion
}
/// <summary>
/// RSA factory: it turns RsaPublicKeySpec2 into a public key, and RsaPrivateKeySpec or
/// RsaCrtKeySpec into a private key.
/// </summary>
internal sealed class RsaKeyFactory2 : AsymmetricKeyFactory
{
    #region Constructors

    internal RsaKeyFactory2() : base(null)
    {
    }

    internal RsaKeyFactory2(string c) : base(c)
    {
    }

    #endregion
    #region Instance Methods

    /// <summary>
    /// Accepts only RsaPublicKeySpec2. Any other spec, including an RSA private spec, throws before
    /// a key is created.
    /// </summary>
    public override IPublicKey2 CreatePublicKey(IKeySpec c)
    {
        object d;
        bool e = (object)c is RsaPublicKeySpec2;
        if (!e)
        {
            throw new System.Exception("KeySpec must be an RSA public key spec.");
        }
        d = new RsaKeyFactory2.RsaPublicKey((RsaPublicKeySpec2)(object)c);
        return d as IPublicKey2;
    }

    /// <summary>
    /// Any RsaPrivateKeySpec passes the first check. A CRT spec yields RsaCrtPrivateKey, and a
    /// plain spec yields RsaPrivateKey.
    /// </summary>
    public override IPrivateKey CreatePrivateKey(IKeySpec c)
    {
        IEncodable d;
        bool e = (object)c is RsaPrivateKeySpec;
        if (!e)
        {
            throw new System.Exception("KeySpec must be an RSA public key spec.");
        }
        // The subclass test is needed because an RsaCrtKeySpec also passes the base-type check
        // above. Without it, CRT values such as the primes would be dropped.
        e = !((object)c is RsaCrtKeySpec);
        if (!e)
        {
            d = new RsaKeyFactory2.RsaCrtPrivateKey((RsaCrtKeySpec)(object)c);
        }
        else
        {
            d = new RsaKeyFactory2.RsaPrivateKey((RsaPrivateKeySpec)(object)c);
        }
        return (object)d as IPrivateKey;
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Public RSA key holding modulus and public exponent. It encodes as algorithm identifier plus
    /// bit string, and compares equal to any IRsaPublicValues with the same two numbers.
    /// </summary>
    private sealed class RsaPublicKey : IRsaPublicValues, IPublicKey2, IEncodable, IKeyMaterial
    {
        #region Constructors

        /// <summary>
        /// Copies the spec's two numbers into values at construction, so the key keeps the numbers
        /// it was created with. The earlier null writes are overwritten.
        /// </summary>
        internal RsaPublicKey(RsaPublicKeySpec2 c)
        {
            object d = null;
            values.O = (BigNumber)d;
            object e = null;
            values.k = e as BigNumber;
            object f = c.Modulus();
            values.O = (BigNumber)f;
            object h = c.PublicExponent();
            values.k = h as BigNumber;
        }

        #endregion
        #region Instance Methods

        public BigNumber PublicExponent()
        {
            return values.k;
        }

        public BigNumber Modulus()
        {
            return values.O;
        }

        /// <summary>
        /// Builds the encoding in three BerStream passes: the algorithm identifier, the key's own
        /// sequence, and an outer sequence joining them. Both numbers must be non-null, because
        /// their members are called here.
        /// </summary>
        public byte[] GetEncoded()
        {
            object c = new BerStream();
            ((BerStream)c).WriteObjectIdentifier("1.2.840.113549.1.1.1");
            (c as BerStream).WriteNullValue();
            // d holds the RSA object identifier followed by a NULL value. It is wrapped with tag
            // 48 in the last pass.
            System.Array d = ((BerStream)c).ReadValueBytes();
            c = new BerStream();
            (c as BerStream).WriteSizedBytes(values.O.v(), 2);
            ((BerStream)c).WriteSizedBytes(values.k.v(), 2);
            ((BerStream)c).BeginSequence();
            // e is the sequence of modulus then public exponent, each written with tag 2
            // (INTEGER), and BeginSequence is called after both are written.
            System.Array e = ((BerStream)c).ReadValueBytes();
            // f is one byte longer than e with a leading 0. That is the unused-bits count a BIT
            // STRING carries before its content, and f is written below with tag 3.
            object f = new byte[((byte[])(object)e).Length + 1];
            ArrayCopier.s<System.Array, System.Array>((byte[])(object)e, 0, (byte[])f, 1, ((object)e as byte[]).Length, 'έ', 929);
            (f as byte[])[0] = 0;
            // Outer layer: the identifier content wrapped with tag 48, then the bit string,
            // finished with BeginSequence.
            c = new BerStream();
            (c as BerStream).WriteSizedBytes((object)d as byte[], 48);
            ((BerStream)c).WriteSizedBytes((byte[])f, 3);
            (c as BerStream).BeginSequence();
            System.Array h = ((BerStream)c).ReadValueBytes();
            return (byte[])(object)h;
        }

        /// <summary>
        /// Uses only the modulus, so two keys that Equals accepts, having equal moduli, get the
        /// same hash. A null modulus gives 0.
        /// </summary>
        public override int GetHashCode()
        {
            return values.O == null ? 0 : values.O.GetHashCode();
        }

        /// <summary>
        /// Accepts any IRsaPublicValues, not only this class. The modulus and public exponent must
        /// both match, and a non-matching type gives false.
        /// </summary>
        public override bool Equals(object c)
        {
            object d;
            bool e;
            bool f = c is IRsaPublicValues;
            if (!f)
            {
                e = false;
            }
            else
            {
                d = (IRsaPublicValues)c;
                e = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((d as IRsaPublicValues).Modulus(), values.O, 173, 210) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((d as IRsaPublicValues).PublicExponent(), values.k, 372, 267);
            }
            return e;
        }

        #endregion
        #region Private Instance Fields

        private ContentInfoSequence.IssuerAndSerial values;

        #endregion
    }
    /// <summary>
    /// Private RSA key with only modulus and private exponent, built from a spec that is not an
    /// RsaCrtKeySpec.
    /// </summary>
    private sealed class RsaPrivateKey : IRsaPrivateValues, IPrivateKey, IEncodable, IKeyMaterial
    {
        #region Constructors

        internal RsaPrivateKey(RsaPrivateKeySpec c)
        {
            modulus = c.Modulus();
            privateExponent = c.PrivateExponent();
        }

        #endregion
        #region Instance Methods

        public BigNumber PrivateExponent()
        {
            return privateExponent;
        }

        public BigNumber Modulus()
        {
            return modulus;
        }

        public byte[] GetEncoded()
        {
            System.Array c = null;
            return (object)c as byte[];
        }

        public override int GetHashCode()
        {
            return modulus == null ? 0 : modulus.GetHashCode();
        }

        /// <summary>
        /// Two keys are equal when the other object is an IRsaPrivateValues whose modulus and
        /// private exponent both match. The public exponent and CRT values are not compared.
        /// </summary>
        public override bool Equals(object c)
        {
            IEncodable d;
            bool e;
            bool f = c is IRsaPrivateValues;
            if (!f)
            {
                e = false;
            }
            else
            {
                d = (IRsaPrivateValues)c;
                e = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaPrivateValues)(object)d).Modulus(), modulus, 2, 125) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaPrivateValues)(object)d).PrivateExponent(), privateExponent, 315, 324);
            }
            return e;
        }

        #endregion
        #region Private Instance Fields

        private BigNumber modulus = null;
        private BigNumber privateExponent = null;

        #endregion
    }
    /// <summary>
    /// Private RSA key holding all eight CRT values. It encodes in the PKCS#8 private-key layout
    /// with an RSA private-key sequence inside.
    /// </summary>
    private sealed class RsaCrtPrivateKey : IRsaCrtValues, IRsaPrivateValues, IPrivateKey, IEncodable, IKeyMaterial
    {
        #region Constructors

        /// <summary>
        /// Copies every value from the spec. The private exponent goes into values.O and exponent1
        /// into values.k, and the accessors PrivateExponent() and Exponent1() read them back.
        /// </summary>
        internal RsaCrtPrivateKey(RsaCrtKeySpec c)
        {
            this.modulus = null;
            object d = null;
            values.O = d as BigNumber;
            this.publicExponent = null;
            this.prime1 = null;
            this.prime2 = null;
            object e = null;
            values.k = e as BigNumber;
            exponent2 = null;
            coefficient = null;
            this.modulus = c.Modulus();
            object f = c.PrivateExponent();
            values.O = f as BigNumber;
            this.publicExponent = c.GetPublicExponent();
            this.prime1 = c.Prime1();
            this.prime2 = c.Prime2();
            object h = c.Exponent1();
            values.k = (BigNumber)h;
            exponent2 = c.Exponent2();
            coefficient = c.Coefficient();
        }

        #endregion
        #region Instance Methods

        public BigNumber PublicExponent()
        {
            return this.publicExponent;
        }

        public BigNumber Prime1()
        {
            return this.prime1;
        }

        public BigNumber Prime2()
        {
            return this.prime2;
        }

        public BigNumber Exponent1()
        {
            return values.k;
        }

        public BigNumber Exponent2()
        {
            return exponent2;
        }

        public BigNumber Coefficient()
        {
            return coefficient;
        }

        public BigNumber PrivateExponent()
        {
            return values.O;
        }

        public BigNumber Modulus()
        {
            return this.modulus;
        }

        /// <summary>
        /// Every one of the eight numbers is dereferenced here, so any null field throws. The inner
        /// sequence writes version 0 and then modulus, public exponent, private exponent, prime1,
        /// prime2, exponent1, exponent2 and coefficient, each with tag 2.
        /// </summary>
        public byte[] GetEncoded()
        {
            object c = new BerStream();
            ((BerStream)c).WriteObjectIdentifier("1.2.840.113549.1.1.1");
            (c as BerStream).WriteNullValue();
            System.Array d = (c as BerStream).ReadValueBytes();
            c = new BerStream();
            (c as BerStream).WriteInteger(0);
            (c as BerStream).WriteSizedBytes(this.modulus.v(), 2);
            (c as BerStream).WriteSizedBytes(this.publicExponent.v(), 2);
            (c as BerStream).WriteSizedBytes(values.O.v(), 2);
            (c as BerStream).WriteSizedBytes(this.prime1.v(), 2);
            (c as BerStream).WriteSizedBytes(this.prime2.v(), 2);
            (c as BerStream).WriteSizedBytes(values.k.v(), 2);
            (c as BerStream).WriteSizedBytes(exponent2.v(), 2);
            ((BerStream)c).WriteSizedBytes(coefficient.v(), 2);
            ((BerStream)c).BeginSequence();
            // e is the finished inner key sequence. It is embedded whole in the next layer.
            System.Array e = (c as BerStream).ReadValueBytes();
            // Outer layer: version 0, the identifier content wrapped with tag 48, and the inner
            // sequence as tag 4 (OCTET STRING), joined by BeginSequence.
            c = new BerStream();
            ((BerStream)c).WriteInteger(0);
            (c as BerStream).WriteSizedBytes((object)d as byte[], 48);
            (c as BerStream).WriteSizedBytes((byte[])(object)e, 4);
            ((BerStream)c).BeginSequence();
            return (c as BerStream).ReadValueBytes();
        }

        /// <summary>
        /// Hashes only the modulus, which Equals also requires to match, so equal keys hash the
        /// same.
        /// </summary>
        public override int GetHashCode()
        {
            return this.modulus == null ? 0 : this.modulus.GetHashCode();
        }

        /// <summary>
        /// Requires IRsaCrtValues and compares all eight values. An object that only implements
        /// IRsaPrivateValues is never equal, even with matching modulus and private exponent.
        /// </summary>
        public override bool Equals(object c)
        {
            IRsaPrivateValues d;
            bool e;
            bool f = c is IRsaCrtValues;
            if (!f)
            {
                e = false;
            }
            else
            {
                d = (IRsaCrtValues)c;
                e = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((object)d as IRsaCrtValues).Modulus(), this.modulus, 336, 303) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((object)d as IRsaCrtValues).PublicExponent(), this.publicExponent, 511, 384) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaCrtValues)(object)d).PrivateExponent(), values.O, 358, 281) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaCrtValues)(object)d).Prime1(), this.prime1, 428, 467) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaCrtValues)(object)d).Prime2(), this.prime2, 91, 36) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IRsaCrtValues)(object)d).Exponent1(), values.k, 272, 367) && ((object)d as IRsaCrtValues).Exponent2().Equals((object)exponent2) && ((IRsaCrtValues)(object)d).Coefficient().Equals((object)coefficient);
            }
            return e;
        }

        #endregion
        #region Private Instance Fields

        private BigNumber modulus;
        private BigNumber publicExponent;
        private BigNumber prime1;
        private BigNumber prime2;
        private BigNumber exponent2;
        private BigNumber coefficient;
        private ContentInfoSequence.IssuerAndSerial values;

        #endregion
    }

    #endregion
}
internal sealed partial class DsaPublicKeySpec : IKeySpec
{
    #region Constructors

    /// <summary>
    /// Arguments c, e, f and h are returned by P(), Q(), G() and Y() respectively. The first three
    /// live in parameters and the last in publicValue.
    /// </summary>
    public DsaPublicKeySpec(BigNumber c, BigNumber e, BigNumber f, BigNumber h)
    {
        this.parameters = new IncludeCTag.IncludeArgs();
        object j = null;
        this.parameters.primaryRule = j as BigNumber;
        object k = null;
        this.parameters.secondaryRule = k as BigNumber;
        object l = null;
        this.parameters.fallbackRule = (BigNumber)l;
        this.publicValue = null;
        object n = c;
        this.parameters.primaryRule = n as BigNumber;
        object p = e;
        this.parameters.secondaryRule = p as BigNumber;
        object s = f;
        this.parameters.fallbackRule = s as BigNumber;
        this.publicValue = h;
    }

    #endregion
    #region Instance Properties

    public BigNumber P()
    {
        return this.parameters.primaryRule;
    }

    public BigNumber Q()
    {
        return this.parameters.secondaryRule;
    }

    public BigNumber G()
    {
        return this.parameters.fallbackRule;
    }

    public BigNumber Y()
    {
        return this.publicValue;
    }

    #endregion
    #region Private Instance Fields

    private BigNumber publicValue;
    /// <summary>
    /// primaryRule, secondaryRule and fallbackRule hold the values read back by P(), Q() and G().
    /// </summary>
    private IncludeCTag.IncludeArgs parameters;

    #endregion
}
/// <summary>
/// DSA private spec whose accessors P(), Q2(), PrivateValue() and G() return the constructor
/// arguments in order.
/// </summary>
internal sealed class DsaPrivateKeySpec : IKeySpec
{
    #region Constructors

    /// <summary>
    /// c is stored as primaryRule, d as secondaryRule, f as privateValue and h as fallbackRule.
    /// Only the final assignments matter, since the nulls before them are replaced.
    /// </summary>
    public DsaPrivateKeySpec(BigNumber c, BigNumber d, BigNumber f, BigNumber h)
    {
        parameters = new IncludeCTag.IncludeArgs();
        object j = null;
        parameters.primaryRule = (BigNumber)j;
        object k = null;
        parameters.secondaryRule = (BigNumber)k;
        privateValue = null;
        object l = null;
        parameters.fallbackRule = (BigNumber)l;
        object n = c;
        parameters.primaryRule = (BigNumber)n;
        object p = d;
        parameters.secondaryRule = (BigNumber)p;
        privateValue = f;
        object q = h;
        parameters.fallbackRule = q as BigNumber;
    }

    #endregion
    #region Instance Properties

    public BigNumber P()
    {
        return parameters.primaryRule;
    }

    public BigNumber Q2()
    {
        return parameters.secondaryRule;
    }

    public BigNumber PrivateValue()
    {
        return privateValue;
    }

    public BigNumber G()
    {
        return parameters.fallbackRule;
    }

    #endregion
    #region Private Instance Fields

    private BigNumber privateValue;
    private IncludeCTag.IncludeArgs parameters;

    #endregion
}
internal sealed partial class DsaKeyFactory2 : AsymmetricKeyFactory
{
    #region Constructors

    internal DsaKeyFactory2() : base(null)
    {
    }

    internal DsaKeyFactory2(string c) : base(c)
    {
    }

    #endregion
    #region Instance Methods

    /// <summary>
    /// Accepts only DsaPublicKeySpec and wraps it in DsaPublicKey. Any other spec throws.
    /// </summary>
    public override IPublicKey2 CreatePublicKey(IKeySpec c)
    {
        object d;
        bool e = (object)c is DsaPublicKeySpec;
        if (!e)
        {
            throw new System.Exception("KeySpec must be a DSA public key spec.");
        }
        d = new DsaKeyFactory2.DsaPublicKey((DsaPublicKeySpec)(object)c);
        return d as IPublicKey2;
    }

    /// <summary>
    /// Accepts only DsaPrivateKeySpec and wraps it in DsaPrivateKey. Any other spec throws.
    /// </summary>
    public override IPrivateKey CreatePrivateKey(IKeySpec c)
    {
        object d;
        bool e = (object)c is DsaPrivateKeySpec;
        if (!e)
        {
            throw new System.Exception("KeySpec must be a DSA public key spec.");
        }
        d = new DsaKeyFactory2.DsaPrivateKey((DsaPrivateKeySpec)(object)c);
        return d as IPrivateKey;
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Immutable trio of BigNumbers shared by both DSA key classes as their Parameters() result.
    /// Its constructor arguments come back from Q(), G() and Y() in order.
    /// </summary>
    private sealed class DsaParameters : IDsaParameters
    {
        #region Constructors

        /// <summary>
        /// Stores c, d and e for Q(), G() and Y(). The initial null writes are overwritten.
        /// </summary>
        internal DsaParameters(BigNumber c, BigNumber d, BigNumber e)
        {
            q = null;
            this.g = null;
            object f = null;
            y.Value = (BigNumber)f;
            q = c;
            this.g = d;
            object h = e;
            y.Value = h as BigNumber;
        }

        #endregion
        #region Instance Properties

        public BigNumber Q()
        {
            return q;
        }

        public BigNumber G()
        {
            return this.g;
        }

        public BigNumber Y()
        {
            return y.Value;
        }

        #endregion
        #region Private Instance Fields

        private BigNumber q;
        private BigNumber g;
        private ElGamalParameters2.BigIntegerBox y;

        #endregion
    }
    /// <summary>
    /// DSA public key whose Parameters() returns a DsaParameters built from the spec, and whose P()
    /// returns the value encoded as the key's bit string.
    /// </summary>
    private sealed class DsaPublicKey : DsaPublicKeyData, IDsaPublicKey, IPublicKey2, IEncodable
    {
        #region Constructors

        /// <summary>
        /// The spec's P() becomes this key's P(). The spec's Q(), G() and Y() become the
        /// DsaParameters values Q(), G() and Y() in that order.
        /// </summary>
        internal DsaPublicKey(DsaPublicKeySpec c)
        {
            // holder is created before its Context is assigned. Parameters(), GetEncoded and
            // Equals all read the parameters through it.
            holder = new MelmeTro.TimerOps.List.ContextHolder();
            publicValue = null;
            object d = null;
            holder.Context = d as IDsaParameters;
            publicValue = c.P();
            object e = new DsaKeyFactory2.DsaParameters(c.Q(), c.G(), c.Y());
            holder.Context = (IDsaParameters)e;
        }

        #endregion
        #region Instance Methods

        public BigNumber P()
        {
            return publicValue;
        }

        public IDsaParameters Parameters()
        {
            return holder.Context;
        }

        /// <summary>
        /// Writes the three parameter values with tag 2. It then wraps them, after the DSA object
        /// identifier, with tag 48, and finally joins that identifier with the public value as a
        /// bit string.
        /// </summary>
        public byte[] GetEncoded()
        {
            object c = new BerStream();
            ((BerStream)c).WriteSizedBytes(holder.Context.Q().v(), 2);
            ((BerStream)c).WriteSizedBytes(holder.Context.G().v(), 2);
            (c as BerStream).WriteSizedBytes(holder.Context.Y().v(), 2);
            // d is the raw content of the three parameter integers. No BeginSequence is called on
            // it, and the tag 48 below wraps it instead.
            object d = (c as BerStream).ReadValueBytes();
            c = new BerStream();
            ((BerStream)c).WriteObjectIdentifier("1.2.840.10040.4.1");
            (c as BerStream).WriteSizedBytes(d as byte[], 48);
            // e is the object identifier followed by the wrapped parameters. It becomes the
            // algorithm identifier content in the outer sequence.
            System.Array e = (c as BerStream).ReadValueBytes();
            c = new BerStream();
            ((BerStream)c).WriteSizedBytes(publicValue.v(), 2);
            System.Array f = ((BerStream)c).ReadValueBytes();
            // h is one byte longer than f, and C# zero-fills a new array, so h[0] is 0. That byte
            // is the bit-string unused-bits count before the copied integer.
            object h = new byte[((object)f as byte[]).Length + 1];
            ArrayCopier.s<System.Array, System.Array>((byte[])(object)f, 0, (byte[])h, 1, ((byte[])(object)f).Length, '\u0378', 884);
            ((object)f as byte[])[0] = 0;
            // Outer layer: the algorithm identifier content under tag 48 and h under tag 3 (BIT
            // STRING), finished with BeginSequence.
            c = new BerStream();
            (c as BerStream).WriteSizedBytes((byte[])(object)e, 48);
            ((BerStream)c).WriteSizedBytes((byte[])h, 3);
            ((BerStream)c).BeginSequence();
            System.Array j = ((BerStream)c).ReadValueBytes();
            return (object)j as byte[];
        }

        /// <summary>
        /// Hashes only the value returned by P(), which Equals also compares, so equal keys hash
        /// the same.
        /// </summary>
        public override int GetHashCode()
        {
            return publicValue == null ? 0 : publicValue.GetHashCode();
        }

        /// <summary>
        /// Accepts any DsaPublicKeyData. All three parameter values and P() must match, and the
        /// last comparison is made through the other key's P().Equals.
        /// </summary>
        public override bool Equals(object c)
        {
            object d, e;
            bool f;
            bool h = c is DsaPublicKeyData;
            if (!h)
            {
                f = false;
            }
            else
            {
                d = (DsaPublicKeyData)c;
                e = ((DsaPublicKeyData)d).Parameters();
                f = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IDsaParameters)e).Q(), holder.Context.Q(), 352, 287) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IDsaParameters)e).G(), holder.Context.G(), 88, 39) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((e as IDsaParameters).Y(), holder.Context.Y(), 116, 11) && ((DsaPublicKeyData)d).P().Equals((object)publicValue);
            }
            return f;
        }

        #endregion
        #region Private Instance Fields

        private BigNumber publicValue;
        private MelmeTro.TimerOps.List.ContextHolder holder;

        #endregion
    }
    /// <summary>
    /// DSA private key. It shares the parameter holder design of DsaPublicKey and encodes in a
    /// PKCS#8-style layout with version 0.
    /// </summary>
    private sealed class DsaPrivateKey : DsaPrivateKeyData, IDsaPublicKey, IPrivateKey, IEncodable
    {
        #region Constructors

        /// <summary>
        /// The spec's P() becomes this key's P(). The spec's Q2(), PrivateValue() and G() become
        /// the DsaParameters values Q(), G() and Y() in that order.
        /// </summary>
        internal DsaPrivateKey(DsaPrivateKeySpec c)
        {
            holder = new MelmeTro.TimerOps.List.ContextHolder();
            privateValue = null;
            object d = null;
            holder.Context = (IDsaParameters)d;
            privateValue = c.P();
            object e = new DsaKeyFactory2.DsaParameters(c.Q2(), c.PrivateValue(), c.G());
            holder.Context = (IDsaParameters)e;
        }

        #endregion
        #region Instance Methods

        public BigNumber P()
        {
            return privateValue;
        }

        public IDsaParameters Parameters()
        {
            return holder.Context;
        }

        /// <summary>
        /// Builds the parameter content and the identifier the same way DsaPublicKey does. The key
        /// value then goes in as an INTEGER inside an OCTET STRING rather than a bit string.
        /// </summary>
        public byte[] GetEncoded()
        {
            object c = new BerStream();
            (c as BerStream).WriteSizedBytes(holder.Context.Q().v(), 2);
            ((BerStream)c).WriteSizedBytes(holder.Context.G().v(), 2);
            ((BerStream)c).WriteSizedBytes(holder.Context.Y().v(), 2);
            System.Array d = ((BerStream)c).ReadValueBytes();
            c = new BerStream();
            (c as BerStream).WriteObjectIdentifier("1.2.840.10040.4.1");
            (c as BerStream).WriteSizedBytes((object)d as byte[], 48);
            object e = ((BerStream)c).ReadValueBytes();
            c = new BerStream();
            (c as BerStream).WriteSizedBytes(privateValue.v(), 2);
            // f holds the value from P() written with tag 2. It is embedded under tag 4 in the
            // outer layer.
            System.Array f = ((BerStream)c).ReadValueBytes();
            // Outer layer: version 0, the algorithm identifier under tag 48 and the key integer
            // under tag 4, joined by BeginSequence.
            c = new BerStream();
            (c as BerStream).WriteInteger(0);
            ((BerStream)c).WriteSizedBytes(e as byte[], 48);
            ((BerStream)c).WriteSizedBytes((object)f as byte[], 4);
            ((BerStream)c).BeginSequence();
            return ((BerStream)c).ReadValueBytes();
        }

        /// <summary>
        /// Hashes only the value from P(), so keys that Equals accepts produce the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return privateValue == null ? 0 : privateValue.GetHashCode();
        }

        /// <summary>
        /// Accepts any DsaPrivateKeyData. The three parameter values and P() must all match.
        /// </summary>
        public override bool Equals(object c)
        {
            IPrivateKey d;
            object e;
            bool f;
            bool h = c is DsaPrivateKeyData;
            if (!h)
            {
                f = false;
            }
            else
            {
                d = (DsaPrivateKeyData)c;
                e = ((DsaPrivateKeyData)(object)d).Parameters();
                f = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IDsaParameters)e).Q(), holder.Context.Q(), 76, 51) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IDsaParameters)e).G(), holder.Context.G(), 902, 1017) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((IDsaParameters)e).Y(), holder.Context.Y(), 161, 222) && ((DsaPrivateKeyData)(object)d).P().Equals((object)privateValue);
            }
            return f;
        }

        #endregion
        #region Private Instance Fields

        private BigNumber privateValue;
        private MelmeTro.TimerOps.List.ContextHolder holder;

        #endregion
    }

    #endregion
}
/// <summary>
/// Elliptic-curve point with x and y coordinates. The shared Infinity instance, whose coordinates
/// are null, stands for the point at infinity.
/// </summary>
internal sealed class AffinePoint
{
    #region Constructors

    /// <summary>
    /// Only used to build Infinity. It leaves both coordinates null, which the public constructor
    /// never allows.
    /// </summary>
    private AffinePoint()
    {
        AffinePoint d = this;
        AffinePoint e = this;
        object c = null;
        e.y = null;
        d.x = (BigNumber)c;
    }

    /// <summary>
    /// Rejects a null coordinate with NullReferenceException, so every point other than Infinity
    /// has both coordinates set.
    /// </summary>
    public AffinePoint(BigNumber c, BigNumber d)
    {
        bool e = c != null && d != null;
        if (!e)
        {
            throw new System.NullReferenceException("Affine coordinate x or y is null");
        }
        x = c;
        this.y = d;
    }

    #endregion
    #region Instance Methods

    /// <summary>
    /// Checks in this order: null gives false, and the same reference gives true. If this is
    /// Infinity, any other object gives false. Otherwise both helper results for c and this must be
    /// the same object before the coordinates are compared.
    /// </summary>
    public override bool Equals(object c)
    {
        bool d;
        bool e = !SqliteAdoDialect.IsSameReference<object, object>(null, c, 336, 260);
        if (!e)
        {
            d = false;
        }
        else
        {
            e = !SqliteAdoDialect.IsSameReference<object, object>(this, c, 62, 106);
            if (!e)
            {
                d = true;
            }
            else
            {
                // Reached only when c is a different reference, so Infinity equals nothing but
                // itself from this side.
                e = !SqliteAdoDialect.IsSameReference<object, object>(this, Infinity, 610, 566);
                if (!e)
                {
                    d = false;
                }
                else
                {
                    e = (object)MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(c, 901, 'Ϝ') == (object)ListingParser.ResolveType<object>(this, 374, 313);
                    if (!e)
                    {
                        d = false;
                    }
                    else
                    {
                        d = x.Equals((object)((AffinePoint)c).x) && this.y.Equals((object)((AffinePoint)c).y);
                    }
                }
            }
        }
        return d;
    }

    public override int GetHashCode()
    {
        int c;
        bool d = !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(this, Infinity, 560, 591);
        if (!d)
        {
            c = 0;
        }
        else
        {
            c = RdnSequenceElement.GetHashCodeOf<object>(x, 349, 257) << 5 + RdnSequenceElement.GetHashCodeOf<object>(this.y, 30, 66);
        }
        return c;
    }

    #endregion
    #region Instance Properties

    public BigNumber X()
    {
        return x;
    }

    public BigNumber Y()
    {
        return this.y;
    }

    #endregion
    #region Static Fields

    /// <summary>
    /// Single shared point at infinity. Equals and GetHashCode test against it, so it must be used
    /// by reference instead of being recreated.
    /// </summary>
    public static readonly AffinePoint Infinity = new AffinePoint();

    #endregion
    #region Private Instance Fields

    private BigNumber x = null;
    private BigNumber y = null;

    #endregion
}
}
