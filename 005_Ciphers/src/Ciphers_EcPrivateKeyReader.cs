/*
 * Decodes elliptic-curve keys from BER structures into a shared base that holds a curve, a public
 * point and a private scalar, and maps SSH curve names to object identifiers and back. Readers
 * fill Curve, PublicPoint and PrivateValue first and call ValidateKey last, which builds the
 * encoder objects. A curve comes either as a named OID, resolved by CurveFromName, or as explicit
 * parameters, parsed by ParseEcParameters; for explicit parameters the curve id is then recovered
 * through GetCurveBits. Decode failures are thrown as CodecException with code 280.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using EcDomainParameters = Asn1Codec.EcDomainParameters;

#pragma warning disable 1591

namespace Ciphers
{
	internal abstract class EcKeyBase : AsymmetricKeyBase
	{
		protected internal EcPoint PublicPoint = null;

		protected internal CipherKey PrivateValue = null;

		protected internal EcDomainParameters Curve = null;

		protected internal EcKeyBase()
		{
			base.KeyKind = 3;
		}

		/// <summary>
		/// Curve must be set, and so must at least one of PublicPoint and PrivateValue, or this
		/// throws before the algorithm factory is reached; comment is only passed on to
		/// CreateAlgorithm.
		/// </summary>
		protected internal void ValidateKey(string comment)
		{
			if (Curve == null)
			{
				throw new CodecException(280, "EC key data contained no EC parameter.");
			}
			if (PublicPoint == null && PrivateValue == null)
			{
				throw new CodecException(280, "EC key data contained no public or private values.");
			}
			try
			{
				KeyParser parser = (KeyParser)AsymmetricKeyBase.CreateAlgorithm("EC", comment);
				if (PublicPoint != null)
				{
					KeyContext = parser.CreatePublicEncoder(new EcPublicKeySpec(PublicPoint, Curve));
				}
				if (PrivateValue != null)
				{
					NativeKey = parser.CreatePrivateEncoder(new EcPrivateKeySpec(PrivateValue, Curve));
				}
			}
			catch (Exception)
			{
				// Any exception from the factory or from either encoder is rethrown as this single
				// error.
				throw new CodecException(280, "Could not validate EC key data.");
			}
		}

		/// <summary>
		/// Uses the private value first, then the public X coordinate, and returns 0 when neither
		/// is set; the result is whatever U() gives on the value used.
		/// </summary>
		public override int GetKeySizeBits()
		{
			int result;
			if (PrivateValue != null)
			{
				result = PrivateValue.U();
			}
			else if (PublicPoint != null)
			{
				result = PublicPoint.GetX().U();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Feeds the buffer the value 4, then X, then Y, each padded by PadToLength to
		/// GetCoordinateSize(i). Here i is a curve id, such as the one GetCurveBits yields in
		/// SshEcKeyReader.
		/// </summary>
		public static byte[] BuildEcdsaBlob(byte[] abyte0, byte[] abyte1, int i)
		{
			ByteBuffer qQ = new ByteBuffer();
			qQ.ar(4);
			qQ.I(Asn1Codec.EcUtilities.PadToLength(abyte0, Asn1Codec.EcUtilities.GetCoordinateSize(i)));
			qQ.I(Asn1Codec.EcUtilities.PadToLength(abyte1, Asn1Codec.EcUtilities.GetCoordinateSize(i)));
			return (byte[])qQ.B();
		}

		public static EcPoint DecodePublicPoint(byte[] bytearray, string curveId)
		{
			int num = -1;
			if (bytearray == null)
			{
				return null;
			}
			bytearray = CryptoBridge.RemoveLeadingZero(bytearray);
			num = Asn1Codec.EcUtilities.GetCoordinateSize(Asn1Codec.EcUtilities.GetCurveIdFromOid(curveId));
			if (num < 0)
			{
				throw new CodecException(280, "Error decoding key: unknown curve information.");
			}
			// The input must be a 4 followed by two halves of equal size. For a coordinate size of
			// 32 it must be exactly 65 bytes, with X copied from offset 1 and Y from offset 33.
			if (bytearray[0] != 4 || bytearray.Length != 2 * num + 1)
			{
				throw new CodecException(280, "Error decoding key: invalid EC public key.");
			}
			return new EcPoint(new CipherKey(1, Asn1Codec.PemEncodingHelper.CopyRange(bytearray, 1, num)), new CipherKey(1, Asn1Codec.PemEncodingHelper.CopyRange(bytearray, num + 1, num)));
		}

		/// <summary>
		/// If the lookup result is not a BB, the curve is rejected as unsupported. Otherwise its
		/// values go into the PrimeField, the EllipticCurve, the generator point and the order, and
		/// the cofactor is fixed at 1.
		/// </summary>
		protected internal static EcDomainParameters CurveFromName(string oid)
		{
			object obj = EccAlgorithmImpl.Q(Asn1Codec.EcUtilities.GetCurveIdFromOid(oid));
			if ((obj as BB) == null)
			{
				throw new CodecException(280, "Error decoding key: unsupported EC curve.");
			}
			EllipticCurve nU = new EllipticCurve(new PrimeField(new CipherKey(1, ((BB)obj).asi)), new CipherKey(1, ((BB)obj).g), new CipherKey(1, ((BB)obj).asj), ((BB)obj).n);
			return new EcDomainParameters(nU, new EcPoint(new CipherKey(1, ((BB)obj).ask), new CipherKey(1, ((BB)obj).asl)), new CipherKey(1, ((BB)obj).asm), 1);
		}

		/// <summary>
		/// Maps the three SSH curve names to their OIDs, ignoring case; any other name, or null,
		/// gives null. OidToCurveName below does the reverse mapping.
		/// </summary>
		public static string CurveNameToOid(string curveName)
		{
			if (curveName == null)
			{
				return null;
			}
			string result = null;
			if (ByteConverter.EqualsIgnoreCase(curveName, "nistp256"))
			{
				result = "1.2.840.10045.3.1.7";
			}
			else if (ByteConverter.EqualsIgnoreCase(curveName, "nistp384"))
			{
				result = "1.3.132.0.34";
			}
			else if (ByteConverter.EqualsIgnoreCase(curveName, "nistp521"))
			{
				result = "1.3.132.0.35";
			}
			return result;
		}

		public static string OidToCurveName(string paramOid)
		{
			if (paramOid == null)
			{
				return null;
			}
			string result = null;
			if (ByteConverter.EqualsIgnoreCase(paramOid, "1.2.840.10045.3.1.7"))
			{
				result = "nistp256";
			}
			else if (ByteConverter.EqualsIgnoreCase(paramOid, "1.3.132.0.34"))
			{
				result = "nistp384";
			}
			else if (ByteConverter.EqualsIgnoreCase(paramOid, "1.3.132.0.35"))
			{
				result = "nistp521";
			}
			return result;
		}

		/// <summary>
		/// Recovers a curve id from explicit parameters: prime, coefficients, generator
		/// coordinates, order and seed are copied into a BB and handed to EccAlgorithmImpl.M. Null
		/// parameters give -1.
		/// </summary>
		public static int GetCurveBits(EcDomainParameters keyParams)
		{
			if (keyParams == null)
			{
				return -1;
			}
			PrimeField nS = (PrimeField)keyParams.GetCurve().GetField();
			BB eCDomainParameters = new BB(ToUnsignedBytes(nS.GetPrime()), ToUnsignedBytes(keyParams.GetCurve().GetCoefficientA()), ToUnsignedBytes(keyParams.GetCurve().GetCoefficientB()), ToUnsignedBytes(keyParams.GetGenerator().GetX()), ToUnsignedBytes(keyParams.GetGenerator().GetY()), ToUnsignedBytes(keyParams.GetOrder()), keyParams.GetCurve().GetSeed(), "");
			return EccAlgorithmImpl.M(eCDomainParameters);
		}

		protected internal static byte[] ToUnsignedBytes(CipherKey bigInt)
		{
			if (bigInt == null)
			{
				return null;
			}
			return bigInt.Yd();
		}
	}

	internal class EcPrivateKeyReader : EcKeyBase
	{
		protected internal EcPrivateKeyReader()
		{
		}

		public EcPrivateKeyReader(byte[] encodedKey, string comment)
		{
			LoadKeyData(encodedKey, comment, null);
		}

		/// <summary>
		/// Reads, in order, a leading integer that is discarded, then a field sequence whose OID is
		/// read past and whose content becomes the PrimeField. Next come a curve sequence with A, B
		/// and an optional seed bit string, then the encoded generator, the order, and an optional
		/// cofactor that defaults to 1.
		/// </summary>
		protected internal static EcDomainParameters ParseEcParameters(byte[] encodedParameters)
		{
			BerStream reader = new BerStream(encodedParameters);
			reader.ReadInteger();
			BerStream fieldReader = new BerStream(reader.ReadContent());
			fieldReader.ReadObjectIdComponents();
			PrimeField field = new PrimeField(new CipherKey(1, fieldReader.ReadContent()));
			BerStream curveReader = new BerStream(reader.ReadContent());
			CipherKey coefficientA = new CipherKey(1, curveReader.ReadContent());
			CipherKey coefficientB = new CipherKey(1, curveReader.ReadContent());
			byte[] seed = null;
			if (!curveReader.IsAtEnd())
			{
				seed = curveReader.ReadBitString();
			}
			EllipticCurve curve = new EllipticCurve(field, coefficientA, coefficientB, seed);
			byte[] encodedGenerator = reader.ReadContent();
			// Treats the generator as one prefix byte plus two equal halves: 65 bytes give (65 -
			// 1) / 2 = 32 bytes per coordinate.
			int coordinateLength = (encodedGenerator.Length - 1) / 2;
			byte[] x = new byte[coordinateLength];
			byte[] y = new byte[coordinateLength];
			Asn1Codec.EcUtilities.DecodePoint(encodedGenerator, ref x, ref y);
			EcPoint generator = new EcPoint(new CipherKey(1, x), new CipherKey(1, y));
			CipherKey order = new CipherKey(1, reader.ReadContent());
			int cofactor = 1;
			if (!reader.IsAtEnd())
			{
				cofactor = reader.ReadInteger();
			}
			return new EcDomainParameters(curve, generator, order, cofactor);
		}

		/// <summary>
		/// curveId is overwritten when a parameters element is present. Otherwise it is used as
		/// given to decode the public point, and the public constructor passes null. Without that
		/// element, Curve must already be set by the caller, or ValidateKey throws.
		/// </summary>
		protected internal void LoadKeyData(byte[] encodedKey, string comment, string curveId)
		{
			BerStream reader = new BerStream(encodedKey);
			// A failure on the outer structure or the version integer, and below on the private
			// value, is reported with the password message.
			try
			{
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			try
			{
				PrivateValue = new CipherKey(1, reader.ReadContent());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			byte[] content = null;
			if (!reader.IsAtEnd())
			{
				content = reader.ReadContent();
			}
			// An element with flag bit 32 set and tag bits 0 holds the parameters. When it is
			// absent, content still holds whatever element came next, and the public-point check
			// below looks at that.
			if (content != null && (reader.GetFlags() & 32) == 32 && (reader.GetFlags() & 15) == 0)
			{
				BerStream paramReader = new BerStream(content);
				// Bit 0x10 on the first byte marks a sequence of explicit parameters; otherwise
				// the element is read as a named-curve OID.
				if ((paramReader.PeekByte() & 16) == 16)
				{
					Curve = ParseEcParameters(paramReader.ReadContent());
					curveId = Asn1Codec.EcUtilities.GetCurveOid(EcKeyBase.GetCurveBits(Curve));
				}
				else
				{
					curveId = paramReader.ReadObjectIdentifier();
					Curve = EcKeyBase.CurveFromName(curveId);
				}
				if (!reader.IsAtEnd())
				{
					content = reader.ReadContent();
				}
			}
			// An element with flag bit 32 set and tag bits 1 holds the public point. If the
			// parameters element was the last one, the flags still show tag bits 0, so this step
			// is skipped.
			if (content != null && (reader.GetFlags() & 32) == 32 && (reader.GetFlags() & 15) == 1)
			{
				BerStream pointReader = new BerStream(content);
				PublicPoint = EcKeyBase.DecodePublicPoint(pointReader.ReadBitString(), curveId);
			}
			ValidateKey(comment);
		}

		internal static void SetUriPort<T0>(T0 builder, int port, int check1, char check2) where T0 : UriBuilder
		{
			int num = 0;
			switch ((check1 ^ check2) - 48 ^ num)
			{
				case 0:
					builder.Port = port;
					break;
			}
		}
	}
}
