/*
 * Models elliptic-curve domain parameters and keys, and turns validated key specs into key
 * objects. EcCurve2 holds a field, two coefficients and an optional seed. DateDifference bundles a
 * curve with a generator, an order and a cofactor. The two spec classes pair a point or a secret
 * with those parameters, and each rejects null or out-of-range input in its constructor.
 * EcKeyFactory accepts only the matching spec type and builds a key that keeps the spec's
 * references. The public key encodes itself as the id-ecPublicKey OID, a curve OID chosen by bit
 * size, and the uncompressed point.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Holds a curve's domain parameters: the curve, generator, order and cofactor. The generator
	/// lives in points.Session and the order in points.Options, so the getters read those slots
	/// rather than fields named after them.
	/// </summary>
	internal sealed class DateDifference
	{
		private EcCurve2 curve;
		private int cofactor;
		private DelimitedStream.ReaderState points;
		public DateDifference(EcCurve2 curve, AffinePoint generator, BigNumber order, int cofactor)
		{
			// Every slot gets an empty value first, and the real values are stored only after
			// every check below passes.
			this.points = new DelimitedStream.ReaderState();
			this.curve = null;
			bool flag;
			AffinePoint emptyPoint = default(AffinePoint);
			this.points.Session = emptyPoint;
			BigNumber emptyOrder = default(BigNumber);
			this.points.Options = emptyOrder;
			this.cofactor = 0;
			flag = !(curve == null);
			if (!flag)
			{
				throw new NullReferenceException("Curve is null");
			}
			flag = !(generator == null);
			if (!flag)
			{
				throw new NullReferenceException("G is null");
			}
			flag = !(order == null);
			if (!flag)
			{
				throw new NullReferenceException("N is null");
			}
			// The order must make Q() return exactly 1, or ArgumentException is thrown. A cofactor
			// of zero or less also throws: 0 fails while 1 passes.
			flag = order.Q() == 1;
			if (!flag)
			{
				throw new ArgumentException("N is not positive");
			}
			flag = cofactor > 0;
			if (!flag)
			{
				throw new ArgumentException("H is not positive");
			}
			this.curve = curve;
			this.points.Session = generator;
			this.points.Options = order;
			this.cofactor = cofactor;
		}
		public EcCurve2 GetCurve()
		{
			return this.curve;
		}
		public AffinePoint GetGenerator()
		{
			return this.points.Session;
		}
		public BigNumber GetOrder()
		{
			return this.points.Options;
		}
		public int GetCofactor()
		{
			return this.cofactor;
		}
	}
	/// <summary>
	/// Public key spec that keeps the point in pair.First and the parameters in pair.Second. The
	/// getters cast them back with as.
	/// </summary>
	internal sealed class EcPublicKeyParameters : IKeySpec
	{
		private EvdeFen.Sql.SpParameterInfo.ParameterPair pair;
		public EcPublicKeyParameters(AffinePoint point, DateDifference parameters)
		{
			this.pair = new EvdeFen.Sql.SpParameterInfo.ParameterPair();
			bool flag;
			this.pair.First = (null as AffinePoint);
			this.pair.Second = (null as DateDifference);
			flag = !(point == null);
			if (!flag)
			{
				throw new NullReferenceException("W is null");
			}
			flag = !(parameters == null);
			if (!flag)
			{
				throw new NullReferenceException("Params is null");
			}
			// A point equal to AffinePoint.Infinity is refused after the null checks, so a built
			// spec never holds it.
			flag = !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(point, AffinePoint.Infinity, 144, 239);
			if (!flag)
			{
				throw new ArgumentException("W is ECPoint.POINT_INFINITY");
			}
			this.pair.First = point;
			this.pair.Second = parameters;
		}
		public AffinePoint GetPoint()
		{
			return this.pair.First as AffinePoint;
		}
		public DateDifference GetParameters()
		{
			return this.pair.Second as DateDifference;
		}
	}
	/// <summary>
	/// Private key spec that keeps the secret in entry.Key and the parameters in entry.Label. Only
	/// nulls are rejected; the secret's value is not range-checked here.
	/// </summary>
	internal sealed class EcPrivateKeyParameters : IKeySpec
	{
		private KeyPairCoder.PrimaryKeyEntry entry;
		public EcPrivateKeyParameters(BigNumber secret, DateDifference parameters)
		{
			this.entry = new KeyPairCoder.PrimaryKeyEntry();
			bool flag;
			this.entry.Key = (null as BigNumber);
			this.entry.Label = (null as DateDifference);
			flag = !(secret == null);
			if (!flag)
			{
				throw new NullReferenceException("S is null");
			}
			flag = !(parameters == null);
			if (!flag)
			{
				throw new NullReferenceException("Params is null");
			}
			this.entry.Key = secret;
			this.entry.Label = parameters;
		}
		public BigNumber GetSecret()
		{
			return this.entry.Key;
		}
		public DateDifference GetParameters()
		{
			return this.entry.Label;
		}
	}
	/// <summary>
	/// A curve over a field yy with coefficients a and b and an optional seed byte array. Instances
	/// compare by value through Equals and GetHashCode.
	/// </summary>
	internal sealed class EcCurve2
	{
		private yy field;
		private BigNumber coefficientB;
		private byte[] seed;
		private ElGamalParameters2.BigIntegerBox coefficientA;
		public EcCurve2(yy field, BigNumber a, BigNumber b, byte[] seed)
		{
			this.field = null;
			bool flag;
			this.coefficientA.Value = (null as BigNumber);
			this.coefficientB = null;
			this.seed = null;
			flag = !(field == null);
			if (!flag)
			{
				throw new NullReferenceException("field is null");
			}
			flag = !(a == null);
			if (!flag)
			{
				throw new NullReferenceException("first coefficient is null");
			}
			flag = !(b == null);
			if (!flag)
			{
				throw new NullReferenceException("second coefficient is null");
			}
			// Both coefficients are checked against the field before anything is stored. The error
			// text carries the name passed here.
			EcCurve2.CheckCoefficient(field, a, "first coefficient");
			EcCurve2.CheckCoefficient(field, b, "second coefficient");
			this.field = field;
			this.coefficientA.Value = a;
			this.coefficientB = b;
			// A null seed stays null. Otherwise the array goes through
			// PemEncodingHelper.CloneBytes before it is stored, and GetSeed passes it through the
			// same call on the way out.
			flag = (seed != null);
			if (flag)
			{
				this.seed = PemEncodingHelper.CloneBytes(seed);
			}
		}
		public yy GetField()
		{
			return this.field;
		}
		public BigNumber GetA()
		{
			return this.coefficientA.Value;
		}
		public BigNumber GetB()
		{
			return this.coefficientB;
		}
		public byte[] GetSeed()
		{
			return (byte[])(this.seed != null ? PemEncodingHelper.CloneBytes(this.seed) : null);
		}
		/// <summary>
		/// Returns false for null, true for the same reference, and false when the runtime types
		/// differ. Otherwise it compares the field, both coefficients and the seed arrays element
		/// by element; two null seeds count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool result;
			bool flag = !SqliteAdoDialect.IsSameReference<object, object>(null, obj, 266, 350);
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = !SqliteAdoDialect.IsSameReference<object, object>(this, obj, 391, 467);
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = (MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(obj, 247, '®') != ListingParser.ResolveType<object>(this, 236, 163));
					if (flag)
					{
						result = false;
					}
					else
					{
						EcCurve2 other = (EcCurve2)obj;
						result = (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(this.field, other.field, 469, 426) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(this.coefficientA.Value, other.coefficientA.Value, 138, 245) && this.coefficientB.Equals(other.coefficientB) && System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(this.seed, other.seed));
					}
				}
			}
			return result;
		}
		public override int GetHashCode()
		{
			// Combines the field and coefficient hashes at different shifts and adds only the
			// seed's length, so a 20-byte seed adds 20. Curves that Equals calls equal have equal
			// seed contents and therefore equal lengths, which keeps the hash consistent.
			return (RdnSequenceElement.GetHashCodeOf<yy>(this.field, 17, 77) << 6) + (RdnSequenceElement.GetHashCodeOf<BigNumber>(this.coefficientA.Value, 407, 459) << 4) + (RdnSequenceElement.GetHashCodeOf<BigNumber>(this.coefficientB, 184, 228) << 2) + ((this.seed == null) ? 0 : this.seed.Length);
		}
		private static void CheckCoefficient(yy field, BigNumber value, string name)
		{
			// Checks run only for a PrimeField2; coefficients over any other yy implementation are
			// accepted unchecked.
			bool flag = !(field is PrimeField2);
			if (!flag)
			{
				object prime = ((PrimeField2)field).GetPrime();
				// The prime's gy against the value must return 1, or the coefficient is reported
				// as too large. A negative Q() result then reports it as negative, for example
				// "second coefficient is negative".
				flag = ((prime as BigNumber).gy(value) != 1);
				if (flag)
				{
					throw new ArgumentException(name + " is too large");
				}
				flag = (value.Q() < 0);
				if (flag)
				{
					throw new ArgumentException(name + " is negative");
				}
			}
		}
	}
	internal sealed partial class PrimeField2 : yy
	{
		/// <summary>
		/// The prime, which must make Q() return 1 before it is stored. Equals and GetHashCode use
		/// only this value.
		/// </summary>
		private ElGamalParameters2.BigIntegerBox prime;
		public PrimeField2(BigNumber p)
		{
			bool flag;
			this.prime.Value = (null as BigNumber);
			flag = !(p == null);
			if (!flag)
			{
				throw new NullReferenceException("P is null");
			}
			flag = (p.Q() != 1);
			if (flag)
			{
				throw new ArgumentException("P is not positive");
			}
			this.prime.Value = p;
		}
		/// <summary>
		/// Implements yy by passing through the prime's U() result.
		/// </summary>
		public int yI()
		{
			return this.prime.Value.U();
		}
		public BigNumber GetPrime()
		{
			return this.prime.Value;
		}
		/// <summary>
		/// Applies the same null, reference and runtime-type checks as EcCurve2.Equals, then
		/// compares the primes.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool result;
			bool flag = !SqliteAdoDialect.IsSameReference<object, object>(null, obj, 45, 121);
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = !SqliteAdoDialect.IsSameReference<object, object>(this, obj, 892, 808);
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = (MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(obj, 804, 'ͽ') != ListingParser.ResolveType<object>(this, 764, 691));
					if (flag)
					{
						result = false;
					}
					else
					{
						result = this.prime.Value.Equals(((PrimeField2)obj).prime.Value);
					}
				}
			}
			return result;
		}
		public override int GetHashCode()
		{
			return RdnSequenceElement.GetHashCodeOf<BigNumber>(this.prime.Value, 190, 226);
		}
	}
	internal sealed partial class EcKeyFactory : AsymmetricKeyFactory
	{
		/// <summary>
		/// Both constructors pass the name, or null, on to AsymmetricKeyFactory.
		/// </summary>
		internal EcKeyFactory() : base(null)
		{
		}
		internal EcKeyFactory(string name) : base(name)
		{
		}
		/// <summary>
		/// Only EcPublicKeyParameters is accepted; any other spec, null included, throws a plain
		/// Exception. The spec has already validated its point and parameters, so the key does no
		/// checks of its own.
		/// </summary>
		public override IPublicKey2 CreatePublicKey(IKeySpec spec)
		{
			bool flag = !(spec is EcPublicKeyParameters);
			if (flag)
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			return new EcKeyFactory.EcPublicKey((EcPublicKeyParameters)spec);
		}
		/// <summary>
		/// Applies the same rule to private specs: anything but EcPrivateKeyParameters, null
		/// included, throws before a key is built.
		/// </summary>
		public override IPrivateKey CreatePrivateKey(IKeySpec spec)
		{
			bool flag = !(spec is EcPrivateKeyParameters);
			if (flag)
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			return new EcKeyFactory.EcPrivateKey((EcPrivateKeyParameters)spec);
		}
		/// <summary>
		/// Public EC key built from a spec. Both GetEncoded interface members route to uR, and yy
		/// and yX return the spec's parameters and point.
		/// </summary>
		private sealed class EcPublicKey : EcPublicKeyData, IPublicKey2, IEncodable, IEcDomainProvider
		{
			byte[] IEncodable.GetEncoded() { return this.uR(); }
			byte[] PublicKeyBase.GetEncoded() { return this.uR(); }
			private DateDifference parameters = null;
			private AffinePoint point = null;
			internal EcPublicKey(EcPublicKeyParameters spec)
			{
				this.parameters = spec.GetParameters();
				this.point = spec.GetPoint();
			}
			public DateDifference yy()
			{
				return this.parameters;
			}
			public AffinePoint yX()
			{
				return this.point;
			}
			/// <summary>
			/// Builds the algorithm identifier first: the id-ecPublicKey OID, then a curve OID from
			/// EcUtilities.GetCurveOid for the curve's bit size. Those bytes are written under tag
			/// 48 (ASN.1 SEQUENCE), and the uncompressed point under tag 3 (BIT STRING).
			/// BeginSequence is called before the result is read out.
			/// </summary>
			public byte[] uR()
			{
				BerStream stream = new BerStream();
				stream.WriteObjectIdentifier("1.2.840.10045.2.1");
				// The same bit count picks the curve OID and sizes the point encoding, so both
				// parts describe the same curve.
				int bits = EcKeyBase.CalculateCurveBits(this.parameters);
				stream.WriteObjectIdentifier(EcUtilities.GetCurveOid(bits));
				byte[] algorithm = stream.ReadValueBytes() as byte[];
				// A fresh stream holds the outer elements; the OID bytes read above become the
				// content of the first one.
				stream = new BerStream();
				stream.WriteSizedBytes(algorithm, 48);
				stream.WriteSizedBytes(EcKeyBase.EncodeUncompressedPoint(this.point.X().v(), this.point.Y().v(), bits), 3);
				stream.BeginSequence();
				return (byte[])stream.ReadValueBytes();
			}
			public override int GetHashCode()
			{
				return RdnSequenceElement.GetHashCodeOf<DateDifference>(this.parameters, 43, 119) << 5 + RdnSequenceElement.GetHashCodeOf<AffinePoint>(this.point, 733, 641);
			}
			/// <summary>
			/// Equal only to an object of the same runtime type whose domain parameters match via
			/// ValuesEqual and whose point equals this one.
			/// </summary>
			public override bool Equals(object obj)
			{
				bool result;
				bool flag = !SqliteAdoDialect.IsSameReference<object, object>(null, obj, 739, 695);
				if (!flag)
				{
					result = false;
				}
				else
				{
					flag = !SqliteAdoDialect.IsSameReference<object, object>(this, obj, 359, 307);
					if (!flag)
					{
						result = true;
					}
					else
					{
						flag = (MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(obj, 244, '\u00AD') != ListingParser.ResolveType<object>(this, 525, 578));
						if (flag)
						{
							result = false;
						}
						else
						{
							EcPublicKeyData other = (EcPublicKeyData)obj;
							result = (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(other.yy(), this.parameters, 1017, 902) && other.yX().Equals(this.point));
						}
					}
				}
				return result;
			}
		}
		/// <summary>
		/// Private EC key holding the spec's parameters and secret. yy and ym expose them, and both
		/// GetEncoded members route to uR.
		/// </summary>
		private sealed class EcPrivateKey : EcPrivateKeyData, IPrivateKey, IEncodable, IEcDomainProvider
		{
			byte[] IEncodable.GetEncoded() { return this.uR(); }
			byte[] PublicKeyBase.GetEncoded() { return this.uR(); }
			private DateDifference parameters;
			private ElGamalParameters2.BigIntegerBox secret;
			internal EcPrivateKey(EcPrivateKeyParameters spec)
			{
				this.parameters = null;
				this.secret.Value = (null as BigNumber);
				this.parameters = spec.GetParameters();
				this.secret.Value = spec.GetSecret();
			}
			public DateDifference yy()
			{
				return this.parameters;
			}
			public BigNumber ym()
			{
				return this.secret.Value;
			}
			public byte[] uR()
			{
				return (byte[])null;
			}
			public override int GetHashCode()
			{
				return RdnSequenceElement.GetHashCodeOf<DateDifference>(this.parameters, 497, 429) << 5 + RdnSequenceElement.GetHashCodeOf<BigNumber>(this.secret.Value, 46, 114);
			}
			/// <summary>
			/// Applies the same checks as the public key, comparing the parameters and then the
			/// secret with BigNumber.Equals.
			/// </summary>
			public override bool Equals(object obj)
			{
				bool result;
				bool flag = !SqliteAdoDialect.IsSameReference<object, object>(null, obj, 265, 349);
				if (!flag)
				{
					result = false;
				}
				else
				{
					flag = !SqliteAdoDialect.IsSameReference<object, object>(this, obj, 635, 559);
					if (!flag)
					{
						result = true;
					}
					else
					{
						flag = (MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(obj, 655, '˖') != ListingParser.ResolveType<object>(this, 986, 917));
						if (flag)
						{
							result = false;
						}
						else
						{
							EcPrivateKeyData other = (EcPrivateKeyData)obj;
							result = (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(other.yy(), this.parameters, 682, 725) && other.ym().Equals(this.secret.Value));
						}
					}
				}
				return result;
			}
		}
	}

	/// <summary>An EC key of the key factory: its domain parameters.</summary>
	internal interface IEcDomainProvider {
		DateDifference yy();
	}

	/// <summary>A prime or binary field an EC curve is defined over.</summary>
	internal interface yy {
		int yI();
	}

	/// <summary>
	/// Adds yX, the public point, to the shared key and domain interfaces; EcPublicKey implements
	/// it.
	/// </summary>
	internal interface EcPublicKeyData : IPublicKey2, PublicKeyBase, IEcDomainProvider {
		AffinePoint yX();
	}

	/// <summary>
	/// Adds ym, the secret value, for private keys; EcPrivateKey implements it.
	/// </summary>
	internal interface EcPrivateKeyData : PrivateKeyBase, PublicKeyBase, IEcDomainProvider {
		BigNumber ym();
	}
}
