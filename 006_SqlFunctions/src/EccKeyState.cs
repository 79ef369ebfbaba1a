/*
 * Describes one elliptic curve as a set of byte-array parameters (modulus, two coefficients,
 * generator coordinates, seed, order) plus a cofactor, and fills them from a built-in table chosen
 * by an integer id. LoadCurve stores the id, looks up its identifier bytes with GetOid, and passes
 * the object to ApplyCurve. Each ApplyCurve case first settles the format, field type and modulus,
 * then decodes every hex constant with DecodeHex, padded to the modulus byte length. SetFormat can
 * itself switch the field type and install a modulus. For field type 24578 the degree and k
 * setters rebuild the modulus through EccFieldMath, and SetModulus derives those integers back
 * from a modulus. Coefficient widths are read from Prime.Length, so the modulus must be settled
 * before any coefficient is decoded.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// Mutable holder. ApplyCurve assigns the public byte-array fields directly, while the private
	/// degree and k values change only through the setters, which is what keeps Prime and those
	/// integers in step when the field type is 24578.
	/// </summary>
	internal sealed class EccKeyState
	{
		/// <summary>
		/// Field modulus. ApplyCurve reads Prime.Length as the target width for every coefficient
		/// and generator value it decodes. Any path that changes Prime (SetModulus, or
		/// RebuildModulus for field type 24578) therefore changes the padding of values decoded
		/// afterwards, but not of values already stored.
		/// </summary>
		public byte[] Prime;

		/// <summary>
		/// Curve coefficients. ApplyCurve decodes them left-padded with zero bytes to the modulus
		/// length at the moment of decoding, and stores the DecodeHex result directly, without
		/// passing it through ByteConverter.n as the eight-argument constructor does.
		/// </summary>
		public byte[] CurveA;

		public byte[] CurveB;

		/// <summary>
		/// Generator coordinates, decoded the same way as the coefficients. A hex string wider than
		/// the modulus is kept at full length, because DecodeHex never truncates to the requested
		/// width.
		/// </summary>
		public byte[] GeneratorX;

		public byte[] GeneratorY;

		/// <summary>
		/// Every ApplyCurve case except id 79 assigns Seed, always decoded with a width of zero, so
		/// DecodeHex applies no padding and the array is exactly as long as its hex text.
		/// </summary>
		public byte[] Seed;

		/// <summary>
		/// Several ApplyCurve cases (for example ids 7, 10, 12, 14 and every id from 58 to 78) do
		/// not assign Order. After reloading an instance, it therefore keeps whatever the previous
		/// curve or the constructor stored. When it is assigned, it is decoded with width zero.
		/// </summary>
		public byte[] Order;

		/// <summary>
		/// Set as a small literal per curve in ApplyCurve (1, 2, 4 or 8 in this table). Id 79 and
		/// both constructors leave it untouched, so a freshly constructed instance holds 0.
		/// </summary>
		public int Cofactor;

		/// <summary>
		/// Only the eight-argument constructor writes CurveName; LoadCurve and ApplyCurve never
		/// change it, so after loading a different id the name can still describe an earlier curve.
		/// </summary>
		public string CurveName = "";

		/// <summary>
		/// Zero-length modulus, passed only by the id 79 case of ApplyCurve. SetModulus takes its
		/// zeroing branch, clearing degree and k1 to k3, whenever the array it gets back from
		/// ByteConverter.n is empty.
		/// </summary>
		private static byte[] EmptyModulus = new byte[0];

		/// <summary>
		/// Shared instance built once when the type initialises, through the eight-argument
		/// constructor, with each byte argument produced by ByteConverter.h(8,
		/// ByteConverter.y(...)). The field is public, static and holds a mutable object, so any
		/// assignment to its fields, or a LoadCurve call on it, is seen by every user of the field.
		/// </summary>
		public static EccKeyState Secp256r1 = new EccKeyState(ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), "secp256r1");

		/// <summary>
		/// Built and shared the same way as Secp256r1. Its curveId is the default 79 until
		/// LoadCurve runs on it, so GetCurveId does not reflect the name passed here.
		/// </summary>
		public static EccKeyState Secp384r1 = new EccKeyState(ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), "secp384r1");

		/// <summary>
		/// Same construction as the two instances above. The name string is the only per-curve
		/// value not produced through ByteConverter, and is stored as given.
		/// </summary>
		public static EccKeyState Secp521r1 = new EccKeyState(ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), ByteConverter.h(8, ByteConverter.y("")), "secp521r1");

		/// <summary>
		/// Identifier byte strings returned by GetOid for ids 38 to 57; within this group only the
		/// final byte differs, counting 1 to 20. GetOid hands out the field's array itself, so
		/// writing into a returned array alters this table for every later lookup.
		/// </summary>
		public static byte[] OidEcdsaPrimeCurve1 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 1 };

		public static byte[] OidEcdsaPrimeCurve2 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 2 };

		public static byte[] OidEcdsaPrimeCurve3 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 3 };

		public static byte[] OidEcdsaPrimeCurve4 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 4 };

		public static byte[] OidEcdsaPrimeCurve5 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 5 };

		public static byte[] OidEcdsaPrimeCurve6 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 6 };

		public static byte[] OidEcdsaPrimeCurve7 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 7 };

		public static byte[] OidEcdsaPrimeCurve8 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 8 };

		public static byte[] OidEcdsaPrimeCurve9 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 9 };

		public static byte[] OidEcdsaPrimeCurve10 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 10 };

		public static byte[] OidEcdsaPrimeCurve11 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 11 };

		public static byte[] OidEcdsaPrimeCurve12 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 12 };

		public static byte[] OidEcdsaPrimeCurve13 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 13 };

		public static byte[] OidEcdsaPrimeCurve14 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 14 };

		public static byte[] OidEcdsaPrimeCurve15 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 15 };

		public static byte[] OidEcdsaPrimeCurve16 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 16 };

		public static byte[] OidEcdsaPrimeCurve17 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 17 };

		public static byte[] OidEcdsaPrimeCurve18 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 18 };

		public static byte[] OidEcdsaPrimeCurve19 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 19 };

		public static byte[] OidEcdsaPrimeCurve20 = new byte[] { 42, 134, 72, 206, 61, 3, 0, 20 };

		/// <summary>
		/// Second group, differing from the first in the byte before last. GetOid returns entries 2
		/// to 6 of this group for ids 33 to 37, and returns the separate Alt arrays below instead
		/// of entries 1 and 7.
		/// </summary>
		public static byte[] OidEcdsaPrimeFieldCurve1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 1 };

		public static byte[] OidEcdsaPrimeFieldCurve2 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 2 };

		public static byte[] OidEcdsaPrimeFieldCurve3 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 3 };

		public static byte[] OidEcdsaPrimeFieldCurve4 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 4 };

		public static byte[] OidEcdsaPrimeFieldCurve5 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 5 };

		public static byte[] OidEcdsaPrimeFieldCurve6 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 6 };

		public static byte[] OidEcdsaPrimeFieldCurve7 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 7 };

		/// <summary>
		/// Five-byte identifiers sharing a four-byte prefix. They are declared in no numeric order,
		/// and GetOid maps ids to them through its own case list, so the trailing number in a field
		/// name is not the id that selects it.
		/// </summary>
		public static byte[] SecgCurve6 = new byte[] { 43, 129, 4, 0, 6 };

		public static byte[] SecgCurve7 = new byte[] { 43, 129, 4, 0, 7 };

		public static byte[] SecgCurve28 = new byte[] { 43, 129, 4, 0, 28 };

		public static byte[] SecgCurve29 = new byte[] { 43, 129, 4, 0, 29 };

		public static byte[] SecgCurve9 = new byte[] { 43, 129, 4, 0, 9 };

		public static byte[] SecgCurve8 = new byte[] { 43, 129, 4, 0, 8 };

		public static byte[] SecgCurve30 = new byte[] { 43, 129, 4, 0, 30 };

		public static byte[] SecgCurve31 = new byte[] { 43, 129, 4, 0, 31 };

		/// <summary>
		/// Holds the same eight bytes as OidEcdsaPrimeFieldCurve1, but in a separate array; GetOid
		/// returns this array, not that one, for id 11.
		/// </summary>
		public static byte[] OidEcdsaPrimeFieldCurveAlt1 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 1 };

		public static byte[] SecgCurve32 = new byte[] { 43, 129, 4, 0, 32 };

		public static byte[] SecgCurve33 = new byte[] { 43, 129, 4, 0, 33 };

		public static byte[] SecgCurve10 = new byte[] { 43, 129, 4, 0, 10 };

		/// <summary>
		/// Same bytes as OidEcdsaPrimeFieldCurve7 in a separate array, returned by GetOid for id 0.
		/// </summary>
		public static byte[] OidEcdsaPrimeFieldCurveAlt7 = new byte[] { 42, 134, 72, 206, 61, 3, 1, 7 };

		public static byte[] SecgCurve34 = new byte[] { 43, 129, 4, 0, 34 };

		public static byte[] SecgCurve35 = new byte[] { 43, 129, 4, 0, 35 };

		public static byte[] SecgCurve4 = new byte[] { 43, 129, 4, 0, 4 };

		public static byte[] SecgCurve5 = new byte[] { 43, 129, 4, 0, 5 };

		public static byte[] SecgCurve22 = new byte[] { 43, 129, 4, 0, 22 };

		public static byte[] SecgCurve23 = new byte[] { 43, 129, 4, 0, 23 };

		public static byte[] SecgCurve1 = new byte[] { 43, 129, 4, 0, 1 };

		public static byte[] SecgCurve2 = new byte[] { 43, 129, 4, 0, 2 };

		public static byte[] SecgCurve15 = new byte[] { 43, 129, 4, 0, 15 };

		public static byte[] SecgCurve24 = new byte[] { 43, 129, 4, 0, 24 };

		public static byte[] SecgCurve25 = new byte[] { 43, 129, 4, 0, 25 };

		public static byte[] SecgCurve26 = new byte[] { 43, 129, 4, 0, 26 };

		public static byte[] SecgCurve27 = new byte[] { 43, 129, 4, 0, 27 };

		public static byte[] SecgCurve3 = new byte[] { 43, 129, 4, 0, 3 };

		public static byte[] SecgCurve16 = new byte[] { 43, 129, 4, 0, 16 };

		public static byte[] SecgCurve17 = new byte[] { 43, 129, 4, 0, 17 };

		public static byte[] SecgCurve36 = new byte[] { 43, 129, 4, 0, 36 };

		public static byte[] SecgCurve37 = new byte[] { 43, 129, 4, 0, 37 };

		public static byte[] SecgCurve38 = new byte[] { 43, 129, 4, 0, 38 };

		public static byte[] SecgCurve39 = new byte[] { 43, 129, 4, 0, 39 };

		/// <summary>
		/// Seven-byte identifiers in two subgroups told apart by the sixth byte. GetOid returns
		/// them for ids 58 to 63, the ids for which ApplyCurve sets parameters with field type
		/// 24577 and cofactor 2.
		/// </summary>
		public static byte[] OidExtendedSet35Entry0 = new byte[] { 42, 133, 3, 2, 2, 35, 0 };

		public static byte[] OidExtendedSet35Entry1 = new byte[] { 42, 133, 3, 2, 2, 35, 1 };

		public static byte[] OidExtendedSet35Entry2 = new byte[] { 42, 133, 3, 2, 2, 35, 2 };

		public static byte[] OidExtendedSet35Entry3 = new byte[] { 42, 133, 3, 2, 2, 35, 3 };

		public static byte[] OidExtendedSet36Entry0 = new byte[] { 42, 133, 3, 2, 2, 36, 0 };

		public static byte[] OidExtendedSet36Entry1 = new byte[] { 42, 133, 3, 2, 2, 36, 1 };

		/// <summary>
		/// Nine-byte identifiers differing only in the last byte, 1 to 14, returned by GetOid for
		/// ids 64 to 77 in that order.
		/// </summary>
		public static byte[] OidTeletrustCurve1 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 1 };

		public static byte[] OidTeletrustCurve2 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 2 };

		public static byte[] OidTeletrustCurve3 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 3 };

		public static byte[] OidTeletrustCurve4 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 4 };

		public static byte[] OidTeletrustCurve5 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 5 };

		public static byte[] OidTeletrustCurve6 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 6 };

		public static byte[] OidTeletrustCurve7 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 7 };

		public static byte[] OidTeletrustCurve8 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 8 };

		public static byte[] OidTeletrustCurve9 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 9 };

		public static byte[] OidTeletrustCurve10 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 10 };

		public static byte[] OidTeletrustCurve11 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 11 };

		public static byte[] OidTeletrustCurve12 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 12 };

		public static byte[] OidTeletrustCurve13 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 13 };

		public static byte[] OidTeletrustCurve14 = new byte[] { 43, 36, 3, 3, 2, 8, 1, 1, 14 };

		/// <summary>
		/// The only eleven-byte identifier, returned by GetOid for id 78.
		/// </summary>
		public static byte[] OidCurveExtension = new byte[] { 1, 3, 6, 1, 4, 1, 30, 29, 1, 5, 1 };

		/// <summary>
		/// Together with k1 to k3, this is the input RebuildModulus passes to EccFieldMath.K when
		/// FieldType is 24578, and part of the output SetModulus reads back from EccFieldMath.f.
		/// SetModulus zeroes all four when the modulus comes back empty.
		/// </summary>
		private int degree;

		/// <summary>
		/// k1 to k3 accept only non-negative values through their setters, whereas degree has no
		/// such check.
		/// </summary>
		private int k1;

		private int k2;

		private int k3;

		/// <summary>
		/// Starts at 24576 and changes only when SetFormat accepts a value. ApplyCurve for id 79
		/// sets it to 24832, so a loaded id 79 instance differs in Format from a freshly
		/// constructed one.
		/// </summary>
		public int Format = 24576;

		/// <summary>
		/// Decides whether the degree and k setters and SetModulus do extra work: only 24578
		/// triggers a rebuild or a derivation. The starting value 24576 is also what the id 79 case
		/// restores.
		/// </summary>
		public int FieldType = 24576;

		/// <summary>
		/// Starts at 79, the id ApplyCurve treats as its reset case and for which GetOid returns
		/// null. A new instance therefore reports 79 from GetCurveId and holds no identifier bytes.
		/// </summary>
		private int curveId = 79;

		/// <summary>
		/// Set by LoadCurve from GetOid without a check. It is null for id 79 and for any id
		/// outside 0 to 78.
		/// </summary>
		private byte[] oid;

		/// <summary>
		/// Leaves every byte-array field null. Prime stays null until a modulus is set, and each
		/// ApplyCurve case other than 79 sets the modulus (directly, through SetFormat, or through
		/// a rebuild) before it reads Prime.Length.
		/// </summary>
		public EccKeyState()
		{
		}

		/// <summary>
		/// Each byte argument goes through ByteConverter.n before being stored, and name is stored
		/// as given. Format, FieldType, curveId and Cofactor keep their defaults. Degree and k1 to
		/// k3 are not derived from prime here, unlike in SetModulus.
		/// </summary>
		public EccKeyState(byte[] prime, byte[] curveA, byte[] curveB, byte[] generatorX, byte[] generatorY, byte[] seed, byte[] order, string name)
		{
			Prime = ByteConverter.n(prime);
			CurveA = ByteConverter.n(curveA);
			CurveB = ByteConverter.n(curveB);
			GeneratorX = ByteConverter.n(generatorX);
			GeneratorY = ByteConverter.n(generatorY);
			Seed = ByteConverter.n(seed);
			Order = ByteConverter.n(order);
			CurveName = name;
		}

		/// <summary>
		/// Records the id and its identifier bytes before ApplyCurve runs. If ApplyCurve throws for
		/// an id it has no case for (ids 33 to 57, which GetOid does map, are such ids), curveId
		/// and oid already hold the new id while the curve fields keep their old values. Fields a
		/// successful case does not assign carry over from the earlier curve.
		/// </summary>
		public void LoadCurve(int id)
		{
			curveId = id;
			oid = GetOid(id);
			ApplyCurve(id, this);
		}

		/// <summary>
		/// Returns the id last passed to LoadCurve, whether or not ApplyCurve succeeded for it, or
		/// 79 when LoadCurve has never run.
		/// </summary>
		public int GetCurveId()
		{
			int ReturnValue = curveId;
			return ReturnValue;
		}

		/// <summary>
		/// Accepts eleven values: 24832, which changes nothing but Format, and 24833 to 24842, each
		/// of which also sets a field type and installs a modulus. Any other value throws a
		/// CryptographicException before Format is written, so a failed call leaves Format,
		/// FieldType and Prime as they were.
		/// </summary>
		public void SetFormat(int format)
		{
			int selected = format;
			// In each case the field type is set before the modulus because SetModulus reads
			// FieldType. Example: SetFormat(24838) sets FieldType to 24578, so SetModulus then
			// runs its EccFieldMath.f branch, and only afterwards is Format set to 24838.
			switch (selected)
			{
			// Values 24833 to 24837 select field type 24577, for which SetModulus only stores the
			// modulus and leaves degree and k values alone unless the result is empty.
			case 24833:
				SetFieldType(24577);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24834:
				SetFieldType(24577);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24835:
				SetFieldType(24577);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24836:
				SetFieldType(24577);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24837:
				SetFieldType(24577);
				SetModulus(DecodeHex("", false, 0));
				break;
			// Values 24838 to 24842 select field type 24578, so the following SetModulus also
			// recomputes degree and k1 to k3 from the new modulus.
			case 24838:
				SetFieldType(24578);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24839:
				SetFieldType(24578);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24840:
				SetFieldType(24578);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24841:
				SetFieldType(24578);
				SetModulus(DecodeHex("", false, 0));
				break;
			case 24842:
				SetFieldType(24578);
				SetModulus(DecodeHex("", false, 0));
				break;
			// Accepted with no side effect, which lets ApplyCurve call SetFormat(24832) either
			// before or after setting the field type and modulus.
			case 24832:
				break;
			default:
				throw new CryptographicException("Unknown curve");
			}
			// Assigned only after the switch, so no failing value can reach it.
			Format = format;
		}

		/// <summary>
		/// Plain assignment with no effect on Prime or degree. SetDegree, SetK1 to SetK3 and
		/// SetModulus read FieldType when they run, so it must be set before them for them to take
		/// the 24578 path.
		/// </summary>
		public void SetFieldType(int fieldType)
		{
			FieldType = fieldType;
		}

		/// <summary>
		/// Stores any integer, negatives included, and with FieldType 24578 rebuilds Prime at once
		/// from the current degree and k values. The ApplyCurve sequence SetDegree, SetK1, SetK2,
		/// SetK3 therefore rebuilds four times. Only the last rebuild, for example 113, 9, 0, 0 for
		/// id 15, uses all the intended values; the earlier ones use k values left from before.
		/// </summary>
		public void SetDegree(int value)
		{
			degree = value;
			if (FieldType == 24578)
			{
				RebuildModulus();
			}
		}

		/// <summary>
		/// Negative values are dropped without error and trigger no rebuild; zero is stored and,
		/// with FieldType 24578, does rebuild.
		/// </summary>
		public void SetK1(int value)
		{
			if (value >= 0)
			{
				k1 = value;
				if (FieldType == 24578)
				{
					RebuildModulus();
				}
			}
		}

		/// <summary>
		/// Same rule as SetK1: negatives are ignored, while zero or more is stored and rebuilds for
		/// field type 24578.
		/// </summary>
		public void SetK2(int value)
		{
			if (value >= 0)
			{
				k2 = value;
				if (FieldType == 24578)
				{
					RebuildModulus();
				}
			}
		}

		/// <summary>
		/// Same rule again; with three k setters called in order, this one is the last rebuild in
		/// an ApplyCurve sequence.
		/// </summary>
		public void SetK3(int value)
		{
			if (value >= 0)
			{
				k3 = value;
				if (FieldType == 24578)
				{
					RebuildModulus();
				}
			}
		}

		/// <summary>
		/// Stores ByteConverter.n's result in Prime, then keeps degree and k1 to k3 consistent with
		/// it. An empty result zeroes all four whatever the field type. Field type 24578 recomputes
		/// them. For any other field type they keep their previous values.
		/// </summary>
		public void SetModulus(byte[] modulus)
		{
			Prime = ByteConverter.n(modulus);
			if (Prime.Length == 0)
			{
				degree = 0;
				k1 = 0;
				k2 = 0;
				k3 = 0;
			}
			else if (FieldType == 24578)
			{
				// The modulus is first loaded into a DigestState through DigestState.q, because
				// the EccFieldMath.f call below takes that state rather than the byte array.
				DigestState state = new DigestState();
				DigestState.q(Prime, state);
				// One-element arrays serve as out parameters for EccFieldMath.f. They are seeded
				// with the current values, so any slot f leaves alone keeps its old value when
				// copied back below.
				int[] degreeOut = new int[1] { degree };
				int[] k1Out = new int[1] { k1 };
				int[] k2Out = new int[1] { k2 };
				int[] k3Out = new int[1] { k3 };
				EccFieldMath.f(state, degreeOut, k1Out, k2Out, k3Out);
				// Copying back from the arrays is what makes the results visible in the private
				// fields that RebuildModulus later reads.
				degree = degreeOut[0];
				k1 = k1Out[0];
				k2 = k2Out[0];
				k3 = k3Out[0];
			}
		}

		/// <summary>
		/// Builds a modulus from degree and k1 to k3 through EccFieldMath.K and reads it out with
		/// EccFieldMath.t. Unlike SetModulus, the result goes into Prime directly without
		/// ByteConverter.n, and degree and the k values are not recomputed from it.
		/// </summary>
		private void RebuildModulus()
		{
			DigestState state = new DigestState();
			EccFieldMath.K(state, degree, k1, k2, k3);
			Prime = EccFieldMath.t(state);
		}

		/// <summary>
		/// Maps ids 0 to 78 to the identifier arrays above and returns null for every other id, 79
		/// included. Case labels are not in numeric order: 3 to 14 come first, then 0 to 2, then 15
		/// onward. Example: GetOid(0) returns OidEcdsaPrimeFieldCurveAlt7 and GetOid(38) returns
		/// OidEcdsaPrimeCurve1. The shared static array itself is returned.
		/// </summary>
		public static byte[] GetOid(int id)
		{
			byte[] ReturnValue = null;
			switch (id)
			{
			case 3:
				ReturnValue = SecgCurve6;
				break;
			case 4:
				ReturnValue = SecgCurve7;
				break;
			case 5:
				ReturnValue = SecgCurve28;
				break;
			case 6:
				ReturnValue = SecgCurve29;
				break;
			case 7:
				ReturnValue = SecgCurve9;
				break;
			case 8:
				ReturnValue = SecgCurve8;
				break;
			case 9:
				ReturnValue = SecgCurve30;
				break;
			case 10:
				ReturnValue = SecgCurve31;
				break;
			case 11:
				ReturnValue = OidEcdsaPrimeFieldCurveAlt1;
				break;
			case 12:
				ReturnValue = SecgCurve32;
				break;
			case 13:
				ReturnValue = SecgCurve33;
				break;
			case 14:
				ReturnValue = SecgCurve10;
				break;
			case 0:
				ReturnValue = OidEcdsaPrimeFieldCurveAlt7;
				break;
			case 1:
				ReturnValue = SecgCurve34;
				break;
			case 2:
				ReturnValue = SecgCurve35;
				break;
			case 15:
				ReturnValue = SecgCurve4;
				break;
			case 16:
				ReturnValue = SecgCurve5;
				break;
			case 17:
				ReturnValue = SecgCurve22;
				break;
			case 18:
				ReturnValue = SecgCurve23;
				break;
			case 19:
				ReturnValue = SecgCurve1;
				break;
			case 20:
				ReturnValue = SecgCurve2;
				break;
			case 21:
				ReturnValue = SecgCurve15;
				break;
			case 22:
				ReturnValue = SecgCurve24;
				break;
			case 23:
				ReturnValue = SecgCurve25;
				break;
			case 24:
				ReturnValue = SecgCurve26;
				break;
			case 25:
				ReturnValue = SecgCurve27;
				break;
			case 26:
				ReturnValue = SecgCurve3;
				break;
			case 27:
				ReturnValue = SecgCurve16;
				break;
			case 28:
				ReturnValue = SecgCurve17;
				break;
			case 29:
				ReturnValue = SecgCurve36;
				break;
			case 30:
				ReturnValue = SecgCurve37;
				break;
			case 31:
				ReturnValue = SecgCurve38;
				break;
			case 32:
				ReturnValue = SecgCurve39;
				break;
			case 33:
				ReturnValue = OidEcdsaPrimeFieldCurve2;
				break;
			case 34:
				ReturnValue = OidEcdsaPrimeFieldCurve3;
				break;
			case 35:
				ReturnValue = OidEcdsaPrimeFieldCurve4;
				break;
			case 36:
				ReturnValue = OidEcdsaPrimeFieldCurve5;
				break;
			case 37:
				ReturnValue = OidEcdsaPrimeFieldCurve6;
				break;
			case 38:
				ReturnValue = OidEcdsaPrimeCurve1;
				break;
			case 39:
				ReturnValue = OidEcdsaPrimeCurve2;
				break;
			case 40:
				ReturnValue = OidEcdsaPrimeCurve3;
				break;
			case 41:
				ReturnValue = OidEcdsaPrimeCurve4;
				break;
			case 42:
				ReturnValue = OidEcdsaPrimeCurve5;
				break;
			case 43:
				ReturnValue = OidEcdsaPrimeCurve6;
				break;
			case 44:
				ReturnValue = OidEcdsaPrimeCurve7;
				break;
			case 45:
				ReturnValue = OidEcdsaPrimeCurve8;
				break;
			case 46:
				ReturnValue = OidEcdsaPrimeCurve9;
				break;
			case 47:
				ReturnValue = OidEcdsaPrimeCurve10;
				break;
			case 48:
				ReturnValue = OidEcdsaPrimeCurve11;
				break;
			case 49:
				ReturnValue = OidEcdsaPrimeCurve12;
				break;
			case 50:
				ReturnValue = OidEcdsaPrimeCurve13;
				break;
			case 51:
				ReturnValue = OidEcdsaPrimeCurve14;
				break;
			case 52:
				ReturnValue = OidEcdsaPrimeCurve15;
				break;
			case 53:
				ReturnValue = OidEcdsaPrimeCurve16;
				break;
			case 54:
				ReturnValue = OidEcdsaPrimeCurve17;
				break;
			case 55:
				ReturnValue = OidEcdsaPrimeCurve18;
				break;
			case 56:
				ReturnValue = OidEcdsaPrimeCurve19;
				break;
			case 57:
				ReturnValue = OidEcdsaPrimeCurve20;
				break;
			case 58:
				ReturnValue = OidExtendedSet35Entry0;
				break;
			case 59:
				ReturnValue = OidExtendedSet35Entry1;
				break;
			case 60:
				ReturnValue = OidExtendedSet35Entry2;
				break;
			case 61:
				ReturnValue = OidExtendedSet35Entry3;
				break;
			case 62:
				ReturnValue = OidExtendedSet36Entry0;
				break;
			case 63:
				ReturnValue = OidExtendedSet36Entry1;
				break;
			case 64:
				ReturnValue = OidTeletrustCurve1;
				break;
			case 65:
				ReturnValue = OidTeletrustCurve2;
				break;
			case 66:
				ReturnValue = OidTeletrustCurve3;
				break;
			case 67:
				ReturnValue = OidTeletrustCurve4;
				break;
			case 68:
				ReturnValue = OidTeletrustCurve5;
				break;
			case 69:
				ReturnValue = OidTeletrustCurve6;
				break;
			case 70:
				ReturnValue = OidTeletrustCurve7;
				break;
			case 71:
				ReturnValue = OidTeletrustCurve8;
				break;
			case 72:
				ReturnValue = OidTeletrustCurve9;
				break;
			case 73:
				ReturnValue = OidTeletrustCurve10;
				break;
			case 74:
				ReturnValue = OidTeletrustCurve11;
				break;
			case 75:
				ReturnValue = OidTeletrustCurve12;
				break;
			case 76:
				ReturnValue = OidTeletrustCurve13;
				break;
			case 77:
				ReturnValue = OidTeletrustCurve14;
				break;
			case 78:
				ReturnValue = OidCurveExtension;
				break;
			// Callers receive null here, and LoadCurve stores it unchanged in oid.
			default:
				ReturnValue = null;
				break;
			}
			return ReturnValue;
		}

		/// <summary>
		/// Passes all of data, from offset 0, to DigestState.g together with target, then lines
		/// target up with template when one is given. A null data throws at data.Length. The ref
		/// parameter is never reassigned, so the caller's variable keeps referring to the same
		/// object.
		/// </summary>
		public static void CopyPadded(byte[] data, DigestState template, ref DigestState target)
		{
			DigestState.g(data, 0, data.Length, target);
			// With no template, only the DigestState.g call takes effect.
			if (template != null)
			{
				// Zeroes target.bik entries from target.x up to, but not including, template.x.
				// Example: target.x 3 and template.x 5 clear bik[3] and bik[4].
				for (int index = target.x; index < template.x; index++)
				{
					target.bik[index] = 0u;
				}
				// Assigned even when template.x is smaller: with target.x 6 and template.x 4
				// nothing is cleared and x becomes 4.
				target.x = template.x;
			}
		}

		/// <summary>
		/// Overwrites key's parameters with the table entry for id. An id with no case (negative
		/// ids, 33 to 57, anything above 79) throws a CryptographicException before key is touched.
		/// Every other case except 79 first settles field type and modulus in one of three ways:
		/// SetFieldType(24577) with SetModulus, SetFieldType(24578) with SetDegree and SetK1 to
		/// SetK3, or a SetFormat value from 24833 to 24842 that does both. Only then are the
		/// coefficients and generator decoded to key.Prime.Length bytes.
		/// </summary>
		public static void ApplyCurve(int id, EccKeyState key)
		{
			int curve = id;
			switch (curve)
			{
			// Reset case: format 24832, field type 24576 and an empty modulus, which zeroes degree
			// and k1 to k3 when ByteConverter.n keeps it empty. Coefficients, generator, seed,
			// order and cofactor are not cleared.
			case 79:
				key.SetFormat(24832);
				key.SetFieldType(24576);
				key.SetModulus(EmptyModulus);
				return;
			// SetFormat(24832) changes nothing but Format, so the field type and modulus are set
			// explicitly here. SetModulus must run before the first DecodeHex, because that call
			// reads key.Prime.Length.
			case 3:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				// Width example: this hex has 28 digits, or 14 bytes. With a modulus of L bytes,
				// DecodeHex returns the larger of L and 14 bytes, with L minus 14 leading zeros
				// when L is larger.
				key.CurveA = DecodeHex("DB7C2ABF62E35E668076BEAD2088", false, key.Prime.Length);
				key.CurveB = DecodeHex("659EF8BA043916EEDE8911702B22", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("09487239995A5EE76B55F9C2F098", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("A89CE5AF8724C0A23E0E0FF77500", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 4:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("6127C24C05F38A0AAAF65C0EF02C", false, key.Prime.Length);
				key.CurveB = DecodeHex("51DEF1815DB5ED74FCC34C85D709", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("4BA30AB5E892B4E1649DD0928643", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("ADCD46F5882E3747DEF36E956E97", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 5:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("E87579C11079F43DD824993C2CEE5ED3", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("161FF7528B899B2D0C28607CA52C5B86", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("CF5AC8395BAFEB13C02DA292DDED7A83", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 6:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("D6031998D1B3BBFEBF59CC9BBFF9AEE1", false, key.Prime.Length);
				key.CurveB = DecodeHex("5EEEFCA380D02919DC2C6558BB6D8A5D", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("7B6AA5D85E572983E6FB32A7CDEBC140", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("27B6916A894D3AEE7106FE805FC34B44", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 7:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				// "00" is one byte, so with a modulus of L bytes the result is L minus 1 zero
				// bytes followed by the single decoded byte. This case assigns no Order.
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("07", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("3B4C382CE37AA192A4019E763036F4F5DD4D7EBB", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("938CF935318FDCED6BC28286531733C3F03C4FEE", false, key.Prime.Length);
				return;
			case 8:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("1C97BEFC54BD7A8B65ACF89F81D4D4ADC565FA45", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("4A96B5688EF573284664698968C38BB913CBFC82", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("23A628553168947D59DCC912042351377AC5FB32", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 9:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC70", false, key.Prime.Length);
				key.CurveB = DecodeHex("B4E134D3FB59EB8BAB57274904664D5AF50388BA", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("52DCB034293A117E1F4FF11B30F7199D3144CE6D", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("FEAFFEF2E331F296E071FA0DF9982CFEA7D43F2E", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 10:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("03", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("DB4FF10EC057E9AE26B07D0280B7F4341DA5D1B1EAE06C7D", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("9B2F2F6D9C5628A7844163D015BE86344082AA88D95E2F9D", false, key.Prime.Length);
				return;
			// Field type and modulus come from SetFormat(24833), which selects field type 24577,
			// so this case has no SetFieldType or SetModulus call of its own.
			case 11:
				key.SetFormat(24833);
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("64210519E59C80E70FA7E9AB72243049FEB8DEECC146B9B1", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("188DA80EB03090F67CBF20EB43A18800F4FF0AFD82FF1012", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("07192B95FFC8DA78631011ED6B24CDD573F977A11E794811", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 12:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("05", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("A1455B334DF099DF30FC28A169A467E9E47075A90F7E650EB6B7A45C", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("7E089FED7FBA344282CAFBD6F7E319F7C0B0BD59E2CA4BDB556D61A5", false, key.Prime.Length);
				return;
			case 13:
				// Same arrangement as id 11, with SetFormat(24834) supplying field type 24577 and
				// the modulus.
				key.SetFormat(24834);
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFE", false, key.Prime.Length);
				key.CurveB = DecodeHex("B4050A850C04B3ABF54132565044B0B7D7BFD8BA270B39432355FFB4", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("B70E0CBD6BB4BF7F321390B94A03C1D356C21122343280D6115C1D21", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("BD376388B5F723FB4C22DFE6CD4375A05A07476444D5819985007E34", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 14:
				key.SetFormat(24832);
				key.SetFieldType(24577);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("07", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("79BE667EF9DCBBAC55A06295CE870B07029BFCDB2DCE28D959F2815B16F81798", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("483ADA7726A3C4655DA4FBFC0E1108A8FD17B448A68554199C47D08FFB10D4B8", false, key.Prime.Length);
				return;
			case 0:
				// SetFormat(24835) supplies field type and modulus; like ids 1 and 2, which use
				// 24836 and 24837, this case relies entirely on SetFormat before decoding.
				key.SetFormat(24835);
				key.CurveA = DecodeHex("FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 1:
				key.SetFormat(24836);
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 2:
				key.SetFormat(24837);
				key.CurveA = DecodeHex("1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC", false, key.Prime.Length);
				key.CurveB = DecodeHex("051953EB9618E1C9A1F929A21A0B68540EEA2DA725B99B315F3B8B489918EF109E156193951EC7E937B1652C0BD3BB1BF073573DF883D2C34F1EF451FD46B503F00", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("0C6858E06B70404E9CD9E3ECB662395B4429C648139053FB521F828AF606B4D3DBAA14B5E77EFE75928FE1DC127A2FFA8DE3348B3C1856A429BF97E7E31C2E5BD66", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("11839296A789A3BC0045C8A5FB42C7D1BD998F54449579B446817AFBD17273E662C97EE72995EF42640C550B9013FAD0761353C7086A272C24088BE94769FD16650", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			// SetFieldType(24578) comes first so that SetDegree and the k setters rebuild Prime;
			// SetFormat(24832) in between leaves the field type alone. Were the field type set
			// after the setters, no rebuild would happen and Prime would keep its previous value
			// when the coefficients below read its length.
			case 15:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(113);
				key.SetK1(9);
				key.SetK2(0);
				key.SetK3(0);
				key.CurveA = DecodeHex("003088250CA6E7C7FE649CE85820F7", false, key.Prime.Length);
				key.CurveB = DecodeHex("00E8BEE4D3E2260744188BE0E9C723", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("009D73616F35F4AB1407D73562C10F", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("00A52830277958EE84D1315ED31886", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 16:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(113);
				key.SetK1(9);
				key.SetK2(0);
				key.SetK3(0);
				key.CurveA = DecodeHex("00689918DBEC7E5A0DD6DFC0AA55C7", false, key.Prime.Length);
				key.CurveB = DecodeHex("0095E9A9EC9B297BD4BF36E059184F", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("01A57A6A7B26CA5EF52FCDB8164797", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("00B3ADC94ED1FE674C06E695BABA1D", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			// Three non-zero k values here, so only the final SetK3(8) rebuild carries degree 131
			// with 2, 3 and 8 together.
			case 17:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(131);
				key.SetK1(2);
				key.SetK2(3);
				key.SetK3(8);
				key.CurveA = DecodeHex("07A11B09A76B562144418FF3FF8C2570B8", false, key.Prime.Length);
				key.CurveB = DecodeHex("0217C05610884B63B9C6C7291678F9D341", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0081BAF91FDF9833C40F9C181343638399", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("078C6E7EA38C001F73C8134B1B4EF9E150", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 18:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(131);
				key.SetK1(2);
				key.SetK2(3);
				key.SetK3(8);
				key.CurveA = DecodeHex("03E5A88919D7CAFCBF415F07C2176573B2", false, key.Prime.Length);
				key.CurveB = DecodeHex("04B8266A46C55657AC734CE38F018F2192", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0356DCD8F2F95031AD652D23951BB366A8", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0648F06D867940A5366D9E265DE9EB240F", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			// SetFormat(24838) selects field type 24578 and installs a modulus, so SetModulus
			// derives degree and k values from it. Ids 15 to 18 supply those values through
			// explicit setter calls instead.
			case 19:
				key.SetFormat(24838);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("02FE13C0537BBC11ACAA07D793DE4E6D5E5C94EEE8", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0289070FB05D38FF58321F2E800536D538CCDAA3D9", false, key.Prime.Length);
				return;
			case 20:
				key.SetFormat(24838);
				key.CurveA = DecodeHex("07B6882CAAEFA84F9554FF8428BD88E246D2782AE2", false, key.Prime.Length);
				key.CurveB = DecodeHex("0713612DCDDCB40AAB946BDA29CA91F73AF958AFD9", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0369979697AB43897789566789567F787A7876A654", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("00435EDB42EFAFB2989D51FEFCE3C80988F41FF883", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 21:
				key.SetFormat(24838);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("020A601907B8C953CA1481EB10512F78744A3205FD", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("03F0EBA16286A2D57EA0991168D4994637E8343E36", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("D51FBC6C71A0094FA2CDD545B11C5C0C797324F1", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 22:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(193);
				key.SetK1(15);
				key.SetK2(0);
				key.SetK3(0);
				key.CurveA = DecodeHex("0017858FEB7A98975169E171F77B4087DE098AC8A911DF7B01", false, key.Prime.Length);
				key.CurveB = DecodeHex("00FDFB49BFE6C3A89FACADAA7A1E5BBC7CC1C2E5D831478814", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("01F481BC5F0FF84A74AD6CDF6FDEF4BF6179625372D8C0C5E1", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0025E399F2903712CCF3EA9E3A1AD17FB0B3201B6AF7CE1B05", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 23:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(193);
				key.SetK1(15);
				key.SetK2(0);
				key.SetK3(0);
				key.CurveA = DecodeHex("0163F35A5137C2CE3EA6ED8667190B0BC43ECD69977702709B", false, key.Prime.Length);
				key.CurveB = DecodeHex("00C9BB9E8927D4D64C377E2AB2856A5B16E3EFB7F61D4316AE", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("00D9B67D192E0367C803F39E1A7E82CA14A651350AAE617E8F", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("01CE94335607C304AC29E7DEFBD9CA01F596F927224CDECF6C", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 24:
				key.SetFormat(24839);
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("017232BA853A7E731AF129F22FF4149563A419C26BF50A4C9D6EEFAD6126", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("01DB537DECE819B7F70F555A67C427A8CD9BF18AEB9B56E0C11056FAE6A3", false, key.Prime.Length);
				return;
			case 25:
				key.SetFormat(24839);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("66647EDE6C332C7F8C0923BB58213B333B20E9CE4281FE115F7D8F90AD", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("FAC9DFCBAC8313BB2139F1BB755FEF65BC391F8B36F8F8EB7371FD558B", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("01006A08A41903350678E58528BEBF8A0BEFF867A7CA36716F7E01F81052", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			// k1 of 158 is accepted because SetK1 checks only for negatives, not for any bound
			// relative to degree.
			case 26:
				key.SetFieldType(24578);
				key.SetFormat(24832);
				key.SetDegree(239);
				key.SetK1(158);
				key.SetK2(0);
				key.SetK3(0);
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("29A0B6A887A983E9730988A68727A8B2D126C44CC2CC7B2A6555193035DC", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("76310804F12E549BDB011C103089E73510ACB275FC312A5DC6B76553F0CA", false, key.Prime.Length);
				return;
			case 27:
				key.SetFormat(24840);
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("0503213F78CA44883F1A3B8162F188E553CD265F23C1567A16876913B0C2AC2458492836", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("01CCDA380F1C9E318D90F95D07E5426FE87E45C0E8184698E45962364E34116177DD2259", false, key.Prime.Length);
				return;
			case 28:
				key.SetFormat(24840);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("027B680AC8B8596DA5A4AF8A19A0303FCA97FD7645309FA2A581485AF6263E313B79A2F5", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("05F939258DB7DD90E1934F8C70B0DFEC2EED25B8557EAC9C80E2E198F8CDBECD86B12053", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("03676854FE24141CB98FE6D4B20D02B4516FF702350EDDB0826779C813F0DF45BE8112F4", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 29:
				key.SetFormat(24841);
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("0060F05F658F49C1AD3AB1890F7184210EFD0987E307C84C27ACCFB8F9F67CC2C460189EB5AAAA62EE222EB1B35540CFE9023746", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("01E369050B7C4E42ACBA1DACBF04299C3460782F918EA427E6325165E9EA10E3DA5F6C42E9C55215AA9CA27A5863EC48D8E0286B", false, key.Prime.Length);
				return;
			case 30:
				key.SetFormat(24841);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("0021A5C2C8EE9FEB5C4B9A753B7B476B7FD6422EF1F3DD674761FA99D6AC27C8A9A197B272822F6CD57A55AA4F50AE317B13545F", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("015D4860D088DDB3496B0C6064756260441CDE4AF1771D4DB01FFE5B34E59703DC255A868A1180515603AEAB60794E54BB7996A7", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0061B1CFAB6BE5F32BBFA78324ED106A7636B9C5A7BD198D0158AA4F5488D08F38514F1FDF4B4F40D2181B3681C364BA0273C706", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			case 31:
				key.SetFormat(24842);
				key.CurveA = DecodeHex("00", false, key.Prime.Length);
				key.CurveB = DecodeHex("01", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 4;
				key.GeneratorX = DecodeHex("026EB7A859923FBC82189631F8103FE4AC9CA2970012D5D46024804801841CA44370958493B205E647DA304DB4CEB08CBBD1BA39494776FB988B47174DCA88C7E2945283A01C8972", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0349DC807F4FBF374F4AEADE3BCA95314DD58CEC9F307A54FFC61EFC006D8A2C9D4979C0AC44AEA74FBEBBB9F772AEDCB620B01A7BA7AF1B320430C8591984F601CD4C143EF1C7A3", false, key.Prime.Length);
				return;
			case 32:
				key.SetFormat(24842);
				key.CurveA = DecodeHex("01", false, key.Prime.Length);
				key.CurveB = DecodeHex("02F40E7E2221F295DE297117B7F3D62F5C6A97FFCB8CEFF1CD6BA8CE4A9A18AD84FFABBD8EFA59332BE7AD6756A66E294AFD185A78FF12AA520E4DE739BACA0C7FFEFF7F2955727A", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0303001D34B856296C16C0D40D3CD7750A93D1D2955FA80AA5F40FC8DB7B2ABDBDE53950F4C0D293CDD711A35B67FB1499AE60038614F1394ABFA3B4C850D927E1E7769C8EEC2D19", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("037BF27342DA639B6DCCFFFEB73D69D78C6C27A6009CBBCA1980F8533921E8A684423E43BAB08A576291AF8F461BB2A8B3531D2F0485C19B16E2F1516E23DD3C1A4827AF1B8AC15B", false, key.Prime.Length);
				key.Order = DecodeHex("", false, 0);
				return;
			// Ids 58 to 78 call SetFieldType before SetFormat(24832), the reverse of ids such as 3
			// and 4. Since 24832 leaves the field type alone, both orders give the same state.
			case 58:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("07", false, key.Prime.Length);
				key.CurveB = DecodeHex("5FBFF498AA938CE739B8E022FBAFEF40563F6E6A3472FC2A514C0CE9DAE23B7E", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				// This generator hex is already written at full width, 64 digits or 32 bytes, so
				// padding applies only if the modulus is longer than 32 bytes.
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000002", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("08E2A8A0E65147D4BD6316030E16D19C85C97F0A9CA267122B96ABBCEA7E8FC8", false, key.Prime.Length);
				return;
			case 59:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94", false, key.Prime.Length);
				key.CurveB = DecodeHex("A6", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000001", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14", false, key.Prime.Length);
				return;
			case 60:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("8000000000000000000000000000000000000000000000000000000000000C96", false, key.Prime.Length);
				key.CurveB = DecodeHex("3E1AF419A269A5F866A7D3C25C3DF80AE979259373FF2B182F49D4CE7E1BBC8B", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000001", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("3FA8124359F96680B83D1C3EB2C070E5C545C9858D03ECFB744BF8D717717EFC", false, key.Prime.Length);
				return;
			case 61:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598", false, key.Prime.Length);
				key.CurveB = DecodeHex("805A", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000000", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67", false, key.Prime.Length);
				return;
			// Ids 59 and 62 assign identical values, as do 61 and 63; they differ only in the
			// identifier bytes GetOid returns for them.
			case 62:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94", false, key.Prime.Length);
				key.CurveB = DecodeHex("A6", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000001", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14", false, key.Prime.Length);
				return;
			case 63:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598", false, key.Prime.Length);
				key.CurveB = DecodeHex("805A", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 2;
				key.GeneratorX = DecodeHex("0000000000000000000000000000000000000000000000000000000000000000", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67", false, key.Prime.Length);
				return;
			case 64:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("340E7BE2A280EB74E2BE61BADA745D97E8F7C300", false, key.Prime.Length);
				key.CurveB = DecodeHex("1E589A8595423412134FAA2DBDEC95C8D8675E58", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("BED5AF16EA3F6A4F62938C4631EB5AF7BDBCDBC3", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("1667CB477A1A8EC338F94741669C976316DA6321", false, key.Prime.Length);
				return;
			case 65:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("E95E4A5F737059DC60DFC7AD95B3D8139515620C", false, key.Prime.Length);
				key.CurveB = DecodeHex("7A556B6DAE535B7B51ED2C4D7DAA7A0B5C55F380", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("B199B13B9B34EFC1397E64BAEB05ACC265FF2378", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("ADD6718B7C7C1961F0991B842443772152C9E0AD", false, key.Prime.Length);
				return;
			case 66:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("6A91174076B1E0E19C39C031FE8685C1CAE040E5C69A28EF", false, key.Prime.Length);
				key.CurveB = DecodeHex("469A28EF7C28CCA3DC721D044F4496BCCA7EF4146FBF25C9", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("C0A0647EAAB6A48753B033C56CB0F0900A2F5C4853375FD6", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("14B690866ABD5BB88B5F4828C1490002E6773FA2FA299B8F", false, key.Prime.Length);
				return;
			case 67:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86294", false, key.Prime.Length);
				key.CurveB = DecodeHex("13D56FFAEC78681E68F9DEB43B35BEC2FB68542E27897B79", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("3AE9E58C82F63C30282E1FE7BBF43FA72C446AF6F4618129", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("097E2C5667C2223A902AB5CA449D0084B7E5B3DE7CCC01C9", false, key.Prime.Length);
				return;
			case 68:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("68A5E62CA9CE6C1C299803A6C1530B514E182AD8B0042A59CAD29F43", false, key.Prime.Length);
				key.CurveB = DecodeHex("2580F63CCFE44138870713B1A92369E33E2135D266DBB372386C400B", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("0D9029AD2C7E5CF4340823B2A87DC68C9E4CE3174C1E6EFDEE12C07D", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("58AA56F772C0726F24C6B89E4ECDAC24354B9E99CAA3F6D3761402CD", false, key.Prime.Length);
				return;
			case 69:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FC", false, key.Prime.Length);
				key.CurveB = DecodeHex("4B337D934104CD7BEF271BF60CED1ED20DA14C08B3BB64F18A60888D", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("6AB1E344CE25FF3896424E7FFE14762ECB49F8928AC0C76029B4D580", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("0374E9F5143E568CD23F3F4D7C0D4B1E41C8CC0D1C6ABD5F1A46DB4C", false, key.Prime.Length);
				return;
			case 70:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("7D5A0975FC2C3057EEF67530417AFFE7FB8055C126DC5C6CE94A4B44F330B5D9", false, key.Prime.Length);
				key.CurveB = DecodeHex("26DC5C6CE94A4B44F330B5D9BBD77CBF958416295CF7E1CE6BCCDC18FF8C07B6", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("8BD2AEB9CB7E57CB2C4B482FFC81B7AFB9DE27E1E3BD23C23A4453BD9ACE3262", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("547EF835C3DAC4FD97F8461A14611DC9C27745132DED8E545C1D54C72F046997", false, key.Prime.Length);
				return;
			case 71:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5374", false, key.Prime.Length);
				key.CurveB = DecodeHex("662C61C430D84EA4FE66A7733D0B76B7BF93EBC4AF2F49256AE58101FEE92B04", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("A3E8EB3CC1CFE7B7732213B23A656149AFA142C47AAFBC2B79A191562E1305F4", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("2D996C823439C56D7F7B22E14644417E69BCB6DE39D027001DABE8F35B25C9BE", false, key.Prime.Length);
				return;
			case 72:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("3EE30B568FBAB0F883CCEBD46D3F3BB8A2A73513F5EB79DA66190EB085FFA9F492F375A97D860EB4", false, key.Prime.Length);
				key.CurveB = DecodeHex("520883949DFDBC42D3AD198640688A6FE13F41349554B49ACC31DCCD884539816F5EB4AC8FB1F1A6", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("43BD7E9AFB53D8B85289BCC48EE5BFE6F20137D10A087EB6E7871E2A10A599C710AF8D0D39E20611", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("14FDD05545EC1CC8AB4093247F77275E0743FFED117182EAA9C77877AAAC6AC7D35245D1692E8EE1", false, key.Prime.Length);
				return;
			case 73:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E24", false, key.Prime.Length);
				key.CurveB = DecodeHex("A7F561E038EB1ED560B3D147DB782013064C19F27ED27C6780AAF77FB8A547CEB5B4FEF422340353", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("925BE9FB01AFC6FB4D3E7D4990010F813408AB106C4F09CB7EE07868CC136FFF3357F624A21BED52", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("63BA3A7A27483EBF6671DBEF7ABB30EBEE084E58A0B077AD42A5A0989D1EE71B1B9BC0455FB0D2C3", false, key.Prime.Length);
				return;
			case 74:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("7BC382C63D8C150C3C72080ACE05AFA0C2BEA28E4FB22787139165EFBA91F90F8AA5814A503AD4EB04A8C7DD22CE2826", false, key.Prime.Length);
				key.CurveB = DecodeHex("04A8C7DD22CE28268B39B55416F0447C2FB77DE107DCD2A62E880EA53EEB62D57CB4390295DBC9943AB78696FA504C11", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("1D1C64F068CF45FFA2A63A81B7C13F6B8847A3E77EF14FE3DB7FCAFE0CBD10E8E826E03436D646AAEF87B2E247D4AF1E", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("8ABE1D7520F9C2A45CB1EB8E95CFD55262B70B29FEEC5864E19C054FF99129280E4646217791811142820341263C5315", false, key.Prime.Length);
				return;
			case 75:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC50", false, key.Prime.Length);
				key.CurveB = DecodeHex("7F519EADA7BDA81BD826DBA647910F8C4B9346ED8CCDC64E4B1ABD11756DCE1D2074AA263B88805CED70355A33B471EE", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("18DE98B02DB9A306F2AFCD7235F72A819B80AB12EBD653172476FECD462AABFFC4FF191B946A5F54D8D0AA2F418808CC", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("25AB056962D30651A114AFD2755AD336747F93475B7A1FCA3B88F2B6A208CCFE469408584DC2B2912675BF5B9E582928", false, key.Prime.Length);
				return;
			case 76:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("7830A3318B603B89E2327145AC234CC594CBDD8D3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CA", false, key.Prime.Length);
				key.CurveB = DecodeHex("3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CADC083E67984050B75EBAE5DD2809BD638016F723", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("81AEE4BDD82ED9645A21322E9C4C6A9385ED9F70B5D916C1B43B62EEF4D0098EFF3B1F78E2D0D48D50D1687B93B97D5F7C6D5047406A5E688B352209BCB9F822", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("7DDE385D566332ECC0EABFA9CF7822FDF209F70024A57B1AA000C55B881F8111B2DCDE494A5F485E5BCA4BD88A2763AED1CA2B2FA8F0540678CD1E0F3AD80892", false, key.Prime.Length);
				return;
			case 77:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F0", false, key.Prime.Length);
				key.CurveB = DecodeHex("7CBBBCF9441CFAB76E1890E46884EAE321F70C0BCB4981527897504BEC3E36A62BCDFA2304976540F6450085F2DAE145C22553B465763689180EA2571867423E", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 1;
				key.GeneratorX = DecodeHex("640ECE5C12788717B9C1BA06CBC2A6FEBA85842458C56DDE9DB1758D39C0313D82BA51735CDB3EA499AA77A7D6943A64F7A3F25FE26F06B51BAA2696FA9035DA", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("5B534BD595F5AF0FA2C892376C84ACE1BB4E3019B71634C01131159CAE03CEE9D9932184BEEF216BD71DF2DADF86A627306ECFF96DBB8BACE198B61E00F8B332", false, key.Prime.Length);
				return;
			// Last table entry, and the only one with cofactor 8.
			case 78:
				key.SetFieldType(24577);
				key.SetFormat(24832);
				key.SetModulus(DecodeHex("", false, 0));
				key.CurveA = DecodeHex("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144", false, key.Prime.Length);
				key.CurveB = DecodeHex("7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864", false, key.Prime.Length);
				key.Seed = DecodeHex("", false, 0);
				key.Cofactor = 8;
				key.GeneratorX = DecodeHex("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A", false, key.Prime.Length);
				key.GeneratorY = DecodeHex("20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9", false, key.Prime.Length);
				return;
			// Thrown before any field of key is written, so key keeps its previous parameters.
			default:
				throw new CryptographicException("Unknown curve");
			}
		}

		/// <summary>
		/// Converts a hex string to bytes, two characters per byte through StringUtil.SliceOf and
		/// ByteConverter.R, with zero bytes added on the left up to length. A null hex throws at
		/// hex.Length.
		/// </summary>
		public static byte[] DecodeHex(string hex, bool flag, int length)
		{
			// An odd digit count gets a leading '0' so every byte has two characters: "ABC"
			// becomes "0ABC", two bytes.
			if ((hex.Length & 1) != 0)
			{
				hex = '0' + hex;
			}
			int offset = 0;
			int byteCount = hex.Length >> 1;
			byte[] bytes;
			// When length exceeds the data size, the array gets length bytes and the data is
			// right-aligned. Example: "0ABC" with length 4 gives byteCount 2, offset ends at 2,
			// and the two pairs fill positions 2 and 3.
			if (length > byteCount)
			{
				bytes = new byte[length];
				// New C# arrays are already zero, so the loop's real effect is to advance offset
				// to the first data position, length minus byteCount.
				for (offset = 0; offset < length - byteCount; offset++)
				{
					bytes[offset] = 0;
				}
			}
			else
			{
				// Otherwise the array is exactly byteCount bytes and offset stays 0. Data longer
				// than length is never truncated, and length 0 means no padding at all.
				bytes = new byte[byteCount];
			}
			// Writes byteCount bytes starting at offset, which in both branches ends exactly at
			// the last element of the array.
			for (int i = 0; i < hex.Length; i += 2)
			{
				// The value from ByteConverter.R is narrowed with a byte cast before it is stored.
				bytes[offset++] = (byte)ByteConverter.R(StringUtil.SliceOf(hex, i, 2));
			}
			byte[] result = bytes;
			return result;
		}
	}
}
