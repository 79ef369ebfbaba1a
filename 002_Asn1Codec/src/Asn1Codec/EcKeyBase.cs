/*
 * Holds the shared state and helpers for elliptic-curve keys: a public point, a private value and
 * curve domain parameters. Each format-specific subclass fills these from its own encoding and
 * then calls ValidateKey. ValidateKey requires the domain parameters and at least one of the two
 * values, then asks a named provider to build key objects from them. The static helpers map
 * between SSH curve names and OID strings, build domain parameters from an OID, decode and encode
 * uncompressed points sized to the curve, and identify a known curve from explicit parameters.
 */
using System;

namespace Asn1Codec
{
    internal abstract partial class EcKeyBase : AsymmetricKeyBase3
	{
		/// <summary>
		/// All three start null. Subclass constructors assign them before calling ValidateKey,
		/// which reads all three.
		/// </summary>
		protected internal AffinePoint PublicPoint = null;
		protected internal BigNumber PrivateValue = null;
		protected internal DateDifference DomainParameters = null;

		protected internal EcKeyBase()
		{
			KeyType = 3;
		}

		/// <summary>
		/// The two precondition checks throw their own messages before any provider is created.
		/// After that, any exception from provider creation or key construction is caught and
		/// replaced by one "Could not validate" error. On success KeyParameters holds the public
		/// key and KeyHandle the private key, each set only when its source value is present.
		/// </summary>
		protected internal void ValidateKey(String provider)
		{
			object message;
			object factory;
			bool present = this.DomainParameters == null;
			if (present)
			{
				message = (object)"EC key data contained no EC parameter.";
				throw new MimeCodecException(280, message as String);
			}
			present = PublicPoint != null || PrivateValue != null;
			if (!present)
			{
				message = (object)"EC key data contained no public or private values.";
				throw new MimeCodecException(280, message as String);
			}
			try
			{
				factory = AsymmetricKeyBase3.CreateProvider("EC", provider);
				present = PublicPoint != null;
				if (present)
				{
					KeyParameters = (factory as AsymmetricKeyFactory).CreatePublicKey(new EcPublicKeyParameters(PublicPoint, this.DomainParameters));
				}
				present = PrivateValue != null;
				if (present)
				{
					KeyHandle = (factory as AsymmetricKeyFactory).CreatePrivateKey(new EcPrivateKeyParameters(PrivateValue, this.DomainParameters));
				}
				return;
			}
			catch (System.Exception)
			{
			}
			message = (object)"Could not validate EC key data.";
			throw new MimeCodecException(280, message as String);
		}

		/// <summary>
		/// The bit length of the curve's field prime; without domain parameters, the private
		/// value's size, else the public X coordinate's; 0 when neither is set.
		/// </summary>
		public override Int32 KeySize()
		{
			int size;
			if (DomainParameters != null)
			{
				// The cast assumes a prime field; a curve over any other field type throws
				// InvalidCastException here.
				return ((PrimeField2)DomainParameters.GetCurve().GetField()).GetPrime().U();
			}
			bool present = PrivateValue != null;
			if (present)
			{
				size = PrivateValue.U();
			}
			else
			{
				present = PublicPoint != null;
				if (present)
				{
					size = PublicPoint.X().U();
				}
				else
				{
					size = 0;
				}
			}
			return size;
		}

		/// <summary>
		/// Writes the byte 0x04, then x and y, each passed through PadToLength with the curve's
		/// coordinate size. With a coordinate size of 32 the output is 1 + 32 + 32 = 65 bytes, the
		/// layout DecodePoint accepts.
		/// </summary>
		public static byte[] EncodeUncompressedPoint(byte[] x, byte[] y, int curveSize)
		{
			object buffer;
			buffer = new ByteBuffer6();
			(buffer as ByteBuffer6).AppendByte((byte)0x04);
			(buffer as ByteBuffer6).AppendBytes(EcUtilities.PadToLength(x, EcUtilities.GetCoordinateSize(curveSize)));
			(buffer as ByteBuffer6).AppendBytes(EcUtilities.PadToLength(y, EcUtilities.GetCoordinateSize(curveSize)));
			System.Array result = (buffer as ByteBuffer6).ToArray();
			return (object)result as byte[];
		}

        /// <summary>
        /// Returns null for null data. Otherwise the curve OID selects the coordinate size L, and
        /// the data must start with 0x04 and be exactly 2L + 1 bytes long. With L = 32, a 65-byte
        /// input splits into x from bytes 1 to 32 and y from bytes 33 to 64; a 64- or 66-byte input
        /// throws.
        /// </summary>
        public static AffinePoint DecodePoint(byte[] data, string curveName)
		{
			int length;
			object point;
			bool missing = data == null;
			if (missing)
			{
				point = null;
			}
			else
			{
				data = CryptoHelper3.StripLeadingZero(data);
				length = -1;
				length = EcUtilities.GetCoordinateSize(EcUtilities.GetCurveIdFromOid(curveName));
				// A negative coordinate size marks a curve EcUtilities does not know, so decoding
				// stops here.
				missing = length < 0;
				if (missing)
				{
					throw new MimeCodecException(280, "Error decoding key: unknown curve information.");
				}
				missing = data[0] == 0x04 && data.Length == 2 * length + 1;
				if (!missing)
				{
					throw new MimeCodecException(280, "Error decoding key: invalid EC public key.");
				}
				point = new AffinePoint(new BigNumber(1, PemEncodingHelper.CopyRange(data, 1, length)), new BigNumber(1, PemEncodingHelper.CopyRange(data, length + 1, length)));
			}
			return (AffinePoint)point;
		}

        /// <summary>
        /// Looks up stored parameters for the OID and builds from their byte fields a prime-field
        /// curve, a generator point and an order. Each value is a BigNumber built with sign 1, and
        /// the cofactor is always 1. Throws when the lookup yields no CurveParameters.
        /// </summary>
        protected internal static DateDifference GetDomainParameters(string curveName)
		{
			object parameters = null;
			object curve = EcUtilities.GetCurveParameters(EcUtilities.GetCurveIdFromOid(curveName));
			object ecCurve, result;
			bool unsupported = (curve as CurveParameters) == null;
			if (unsupported)
			{
				throw new MimeCodecException(280, "Error decoding key: unsupported EC curve.");
			}
			ecCurve = new EcCurve2(new PrimeField2(new BigNumber(1, (curve as CurveParameters).ayc)), new BigNumber(1, (curve as CurveParameters).i), new BigNumber(1, (curve as CurveParameters).ayd), (curve as CurveParameters).ayh);
			parameters = new DateDifference((EcCurve2)ecCurve, new AffinePoint(new BigNumber(1, (curve as CurveParameters).aye), new BigNumber(1, (curve as CurveParameters).ayf)), new BigNumber(1, (curve as CurveParameters).ayg), 1);
			result = parameters as DateDifference;
			return (DateDifference)result;
		}

		/// <summary>
		/// Compares ordinally, ignoring case, against the three SSH curve names. Null or any other
		/// name returns null, and callers pass that on to GetDomainParameters.
		/// </summary>
		public static string CurveNameToOid(string curveName)
		{
			string oid;
			bool match = curveName == null;
			if (match)
			{
				oid = null;
			}
			else
			{
				oid = null;
				match = ByteConverter.EqualsOrdinalIgnoreCase(curveName, "nistp256");
				if (match)
				{
					oid = "1.2.840.10045.3.1.7";
				}
				else
				{
					match = ByteConverter.EqualsOrdinalIgnoreCase(curveName, "nistp384");
					if (match)
					{
						oid = "1.3.132.0.34";
					}
					else
					{
						match = ByteConverter.EqualsOrdinalIgnoreCase(curveName, "nistp521");
						if (match)
						{
							oid = "1.3.132.0.35";
						}
					}
				}
			}
			return oid;
		}

		/// <summary>
		/// Reverses CurveNameToOid over the same three pairs; a null or unmatched OID returns null.
		/// </summary>
		public static string OidToCurveName(string oid)
		{
			String name;
			object result;
			bool match = oid == null;
			if (match)
			{
				result = null;
			}
			else
			{
				name = null;
				match = ByteConverter.EqualsOrdinalIgnoreCase(oid, "1.2.840.10045.3.1.7");
				if (match)
				{
					name = "nistp256";
				}
				else
				{
					match = ByteConverter.EqualsOrdinalIgnoreCase(oid, "1.3.132.0.34");
					if (match)
					{
						name = "nistp384";
					}
					else
					{
						match = ByteConverter.EqualsOrdinalIgnoreCase(oid, "1.3.132.0.35");
						if (match)
						{
							name = "nistp521";
						}
					}
				}
				result = (object)name as String;
			}
			return result as String;
		}

		/// <summary>
		/// Converts the domain parameters back into a CurveParameters record (prime, a, b,
		/// generator x and y, order, seed, and an empty final string). It returns whatever
		/// EcUtilities.GetCurveId reports for that record, or -1 for null parameters. Callers feed
		/// the result to GetCurveOid, which lets an explicitly encoded curve be recognised as a
		/// known one.
		/// </summary>
		public static int CalculateCurveBits(DateDifference parameters)
		{
			object prime;
			object curve;
			int bits;
			bool missing = parameters == null;
			if (missing)
			{
				bits = -1;
			}
			else
			{
				prime = ((PrimeField2)parameters.GetCurve().GetField()).GetPrime();
				curve = new CurveParameters(EcKeyBase.FieldToBytes((BigNumber)prime), EcKeyBase.FieldToBytes(parameters.GetCurve().GetA()), EcKeyBase.FieldToBytes(parameters.GetCurve().GetB()), EcKeyBase.FieldToBytes(parameters.GetGenerator().X()), EcKeyBase.FieldToBytes(parameters.GetGenerator().Y()), EcKeyBase.FieldToBytes(parameters.GetOrder()), parameters.GetCurve().GetSeed(), "");
				bits = EcUtilities.GetCurveId((CurveParameters)curve);
			}
			return bits;
		}

		/// <summary>
		/// Lets CalculateCurveBits and the SSH writers pass a null BigNumber through as a null
		/// array instead of throwing.
		/// </summary>
		protected internal static byte[] FieldToBytes(BigNumber value)
		{
			object bytes;
			bool missing = value == null;
			if (missing)
			{
				bytes = null;
			}
			else
			{
				bytes = value.v();
			}
			return bytes as byte[];
		}

		sealed internal class QueryState
		{
            internal int Index;
            internal EvdeFen.Sql.QueryParameterCollection Parameters;
            internal bool Enabled;
		}

		sealed internal class EncodingState
		{
            internal int Offset;
			internal System.Text.Encoding Encoding;
			internal Int32 Length;
		}
	}
}
