/*
 * Collects static helpers for an OpenPGP-style packet layer. They map numeric algorithm ids to and
 * from names for hash, symmetric, public-key and compression algorithms, and create .NET hash,
 * cipher and key objects behind a process-wide FIPS switch. They fit hash lengths to a DSA key's Q
 * before signing or verifying, and keep three preference byte buffers that are filled lazily from
 * PgpConstants the first time they are read. The rest are text, path, file and date utilities that
 * work through ByteBuffer3. All state lives in static fields shared by every caller, so a setter
 * or Append call changes what later calls see across the whole process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
	internal sealed partial class CryptoHelper4
	{
		/// <summary>
		/// Path separator taken from FileNode. AppendTrailingSeparator adds it only when the text
		/// ends in neither a backslash nor a slash.
		/// </summary>
		private static char separator = FileNode.SeparatorChar;

		/// <summary>
		/// The pattern accepts a name of one or more characters with no parentheses or angle
		/// brackets. The name may be followed by whitespace and a parenthesised comment, then by
		/// whitespace and an angle-bracketed part holding exactly one '@' with text on both sides.
		/// Both optional parts must appear in that order.
		/// </summary>
		private static AlgorithmNameRegex userIdPattern = new AlgorithmNameRegex("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");

		/// <summary>
		/// Given its default in the static constructor and replaced through SetProductName.
		/// </summary>
		private static ByteBuffer3 productName = new ByteBuffer3();

		/// <summary>
		/// Returned by ReadKeyBytes and extended by AppendKeyBytes. It starts empty and is seeded
		/// from PgpConstants.HashPreferences on the first read that finds Q() not positive.
		/// </summary>
		private static ByteBuffer3 hashPreferences = new ByteBuffer3();

		/// <summary>
		/// Returned by ReadIvBytes and extended by AppendIvBytes. It is seeded from
		/// PgpConstants.CipherPreferences while Q() is not positive.
		/// </summary>
		private static ByteBuffer3 cipherPreferences = new ByteBuffer3();

		/// <summary>
		/// Returned by ReadTrailerBytes and extended by AppendTrailerBytes. It is seeded from
		/// PgpConstants.CompressionPreferences while Q() is not positive.
		/// </summary>
		private static ByteBuffer3 compressionPreferences = new ByteBuffer3();

		/// <summary>
		/// When true, CreateHashAlgorithm accepts only ids 2, 8, 9, 10 and 11, and
		/// CreateSymmetricAlgorithm accepts only 2, 7, 8 and 9. CreateAsymmetricKey refuses id 16.
		/// All other ids throw OpmlException.
		/// </summary>
		private static bool fipsMode = false;

		/// <summary>
		/// Doubled by TrimBufferToRetainLimit. With the default of 4 the threshold is 8.
		/// </summary>
		public static int RetainLimit = 4;

		public static int[] LookupTable = new int[]
		{
			0,
			8801531,
			9098509,
			825846,
			9692897,
			1419802,
			1651692,
			10452759,
			10584377,
			2608578,
			2839604,
			11344079,
			3303384,
			11807523,
			12104405,
			4128302,
			12930697,
			4391538,
			5217156,
			13227903,
			5679208,
			13690003,
			14450021,
			5910942,
			6606768,
			14844747,
			15604413,
			6837830,
			16197969,
			7431594,
			8256604,
			16494759,
			840169,
			9084178,
			8783076,
			18463,
			10434312,
			1670131,
			1434117,
			9678590,
			11358416,
			2825259,
			2590173,
			10602790,
			4109873,
			12122826,
			11821884,
			3289031,
			13213536,
			5231515,
			4409965,
			12912278,
			5929345,
			14431610,
			13675660,
			5693559,
			6823513,
			15618722,
			14863188,
			6588335,
			16513208,
			8238147,
			7417269,
			16212302,
			1680338,
			10481449,
			9664223,
			1391140,
			9061683,
			788936,
			36926,
			8838341,
			12067563,
			4091408,
			3340262,
			11844381,
			2868234,
			11372785,
			10555655,
			2579964,
			14478683,
			5939616,
			5650518,
			13661357,
			5180346,
			13190977,
			12967607,
			4428364,
			8219746,
			16457881,
			16234863,
			7468436,
			15633027,
			6866552,
			6578062,
			14816117,
			1405499,
			9649856,
			10463030,
			1698765,
			8819930,
			55329,
			803287,
			9047340,
			11858690,
			3325945,
			4072975,
			12086004,
			2561507,
			10574104,
			11387118,
			2853909,
			13647026,
			5664841,
			5958079,
			14460228,
			4446803,
			12949160,
			13176670,
			5194661,
			7454091,
			16249200,
			16476294,
			8201341,
			14834538,
			6559633,
			6852199,
			15647388,
			3360676,
			11864927,
			12161705,
			4185682,
			10527045,
			2551230,
			2782280,
			11286707,
			9619101,
			1346150,
			1577872,
			10379115,
			73852,
			8875143,
			9172337,
			899466,
			16124205,
			7357910,
			8182816,
			16421083,
			6680524,
			14918455,
			15678145,
			6911546,
			5736468,
			13747439,
			14507289,
			5968354,
			12873461,
			4334094,
			5159928,
			13170435,
			4167245,
			12180150,
			11879232,
			3346363,
			11301036,
			2767959,
			2532769,
			10545498,
			10360692,
			1596303,
			1360505,
			9604738,
			913813,
			9157998,
			8856728,
			92259,
			16439492,
			8164415,
			7343561,
			16138546,
			6897189,
			15692510,
			14936872,
			6662099,
			5986813,
			14488838,
			13733104,
			5750795,
			13156124,
			5174247,
			4352529,
			12855018,
			2810998,
			11315341,
			10498427,
			2522496,
			12124823,
			4148844,
			3397530,
			11901793,
			9135439,
			862644,
			110658,
			8912057,
			1606574,
			10407765,
			9590435,
			1317464,
			15706879,
			6940164,
			6651890,
			14889737,
			8145950,
			16384229,
			16161043,
			7394792,
			5123014,
			13133629,
			12910283,
			4370992,
			14535975,
			5997020,
			5707818,
			13718737,
			2504095,
			10516836,
			11329682,
			2796649,
			11916158,
			3383173,
			4130419,
			12143240,
			8893606,
			129117,
			876971,
			9121104,
			1331783,
			9576124,
			10389322,
			1625009,
			14908182,
			6633453,
			6925851,
			15721184,
			7380471,
			16175372,
			16402682,
			8127489,
			4389423,
			12891860,
			13119266,
			5137369,
			13704398,
			5722165,
			6015427,
			14517560
		};

		/// <summary>
		/// Runs once before any static member is used, so GetProductName returns the built-in
		/// default until SetProductName is called.
		/// </summary>
		static CryptoHelper4()
		{
			CryptoHelper4.productName.x("IPWorks! OpenPGP 2016");
		}

		public static string GetProductName()
		{
			return CryptoHelper4.productName.o();
		}

		public static void SetProductName(string f)
		{
			CryptoHelper4.productName.x(f);
		}

		/// <summary>
		/// Seeding happens only while Q() is not positive. Content added through AppendKeyBytes
		/// before the first read therefore prevents the defaults from being loaded.
		/// </summary>
		public static byte[] ReadKeyBytes()
		{
			if (CryptoHelper4.hashPreferences.Q() <= 0)
			{
				CryptoHelper4.hashPreferences.B(PgpConstants.HashPreferences, 8);
			}
			return CryptoHelper4.hashPreferences.r();
		}

		public static int GetKeyBufferLength()
		{
			// The read is called first so the defaults are in place before Q() is taken. Otherwise
			// a fresh buffer would report its unseeded state.
			CryptoHelper4.ReadKeyBytes();
			return CryptoHelper4.hashPreferences.Q();
		}

		public static void AppendKeyBytes(byte[] f, int j)
		{
			// The change lands in the shared buffer, so every later ReadKeyBytes and
			// GetKeyBufferLength call sees it.
			CryptoHelper4.hashPreferences.B(f, j);
		}

		/// <summary>
		/// Same lazy seeding as ReadKeyBytes, here from 7 bytes of PgpConstants.CipherPreferences.
		/// </summary>
		public static byte[] ReadIvBytes()
		{
			if (CryptoHelper4.cipherPreferences.Q() <= 0)
			{
				CryptoHelper4.cipherPreferences.B(PgpConstants.CipherPreferences, 7);
			}
			return CryptoHelper4.cipherPreferences.r();
		}

		public static int IvBufferLength()
		{
			// Seeds through ReadIvBytes before Q() is read, for the same reason as
			// GetKeyBufferLength.
			CryptoHelper4.ReadIvBytes();
			return CryptoHelper4.cipherPreferences.Q();
		}

		public static void AppendIvBytes(byte[] f, int j)
		{
			CryptoHelper4.cipherPreferences.B(f, j);
		}

		/// <summary>
		/// Same lazy seeding, here from 4 bytes of PgpConstants.CompressionPreferences.
		/// </summary>
		public static byte[] ReadTrailerBytes()
		{
			if (CryptoHelper4.compressionPreferences.Q() <= 0)
			{
				CryptoHelper4.compressionPreferences.B(PgpConstants.CompressionPreferences, 4);
			}
			return CryptoHelper4.compressionPreferences.r();
		}

		public static int TrailerBufferLength()
		{
			// Seeds through ReadTrailerBytes before Q() is read.
			CryptoHelper4.ReadTrailerBytes();
			return CryptoHelper4.compressionPreferences.Q();
		}

		public static void AppendTrailerBytes(byte[] f, int j)
		{
			CryptoHelper4.compressionPreferences.B(f, j);
		}

		public static bool IsFipsMode()
		{
			return CryptoHelper4.fipsMode;
		}

		/// <summary>
		/// Only checked when a Create method runs, so objects already created are not affected.
		/// </summary>
		public static void SetFipsMode(bool f)
		{
			CryptoHelper4.fipsMode = f;
		}

		/// <summary>
		/// Routes a plain string through a fresh ByteBuffer3 so the same trim rule applies as for
		/// buffers.
		/// </summary>
		public static string TrimTextToRetainLimit(string f)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(f);
			CryptoHelper4.TrimBufferToRetainLimit(buffer);
			return buffer.o();
		}

		public static void TrimBufferToRetainLimit(ByteBuffer3 f)
		{
			// With RetainLimit 4 the threshold is 8. A buffer whose Q() is 20 gets hw(12), and one
			// at 8 or below is left alone.
			int num = CryptoHelper4.RetainLimit * 2;
			bool flag = f.Q() > num;
			if (flag)
			{
				f.hw(f.Q() - num);
			}
		}

		/// <summary>
		/// Unchecked int arithmetic: inputs above 24855 days exceed int.MaxValue and wrap.
		/// </summary>
		public static int DaysToSeconds(int f)
		{
			return f * 86400;
		}

		public static int SecondsToDays(int f)
		{
			// Rounds partial days up. 86400 gives 1, 86401 gives 2, and 0 gives 0.
			return f / 86400 + ((f % 86400 != 0) ? 1 : 0);
		}

		/// <summary>
		/// Hashes bytes 0 to l - 1 by passing l as the end index to HashRange.
		/// </summary>
		public static void HashBlock(HashAlgorithm f, byte[] j, int l)
		{
			CryptoHelper4.HashRange(f, j, 0, l);
		}

		public static void HashRange(HashAlgorithm f, byte[] j, int l, int n)
		{
			// l is a start index and n an end index, not a count. With l = 4 and n = 10, six bytes
			// are processed. A null algorithm, null data or an empty or reversed range returns
			// without hashing.
			bool flag = f == null || j == null || n <= l;
			if (!flag)
			{
				// The transform is given a separate output array of the same span length.
				byte[] array = new byte[n - l];
				CacheEntry4.TransformBlocks<HashAlgorithm>(f, j, l, n - l, array, 0, '%', 86);
			}
		}

		public static void ApplyHashTransform(HashAlgorithm f, byte[] j, int l)
		{
			bool flag = f == null;
			if (!flag)
			{
				// Null data is replaced by SessionBase.EmptyBytes with length 0, so the final
				// transform still runs on no input.
				bool flag2 = j == null;
				if (flag2)
				{
					j = SessionBase.EmptyBytes;
					l = 0;
				}
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(f, j, 0, l, 387, 497);
			}
		}

		public static void WriteHashDigest(HashAlgorithm f, ByteBuffer3 j)
		{
			// Appends the bytes CryptoHelper.GetHashValue returns for the algorithm, so call this
			// after ApplyHashTransform has finished the hash.
			j.h(CryptoHelper.GetHashValue(f));
		}

		public static HashAlgorithm CreateHashAlgorithm(int f)
		{
			// Ids 2, 8, 9, 10 and 11 pass in FIPS mode. Ids 1 and 3 or any other id throw code
			// 126, with the name from GetHashAlgorithmName in the message.
			bool flag = CryptoHelper4.fipsMode && f != 2 && f != 8 && f != 9 && f != 10 && f != 11;
			if (flag)
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(CryptoHelper4.GetHashAlgorithmName(f));
				buffer.l(" is not a FIPS compliant algorithm.");
				throw new OpmlException(126, buffer.o());
			}
			HashAlgorithm result;
			try
			{
				// An unknown id reaches CryptoHelper as the "Unsupported Hash Algorithm!!!" text.
				// Only a CryptographicException from creation is rewrapped.
				result = CryptoHelper.CreateHashAlgorithm(CryptoHelper4.GetHashAlgorithmName(f));
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns a clone of the given hash, cast by its concrete type and checked in the order
		/// MD5, SHA-1, SHA-256, SHA-512, RIPEMD-160. Any other type, including null, leads to the
		/// "Cannot create hash algorithm." exception. That exception is itself caught below and
		/// wrapped again in a new OpmlException.
		/// </summary>
		public static HashAlgorithm UnwrapHashAlgorithm(HashAlgorithm f)
		{
			HashAlgorithm result;
			try
			{
				bool flag = f is Md5Hash;
				if (flag)
				{
					result = (((Md5Hash)f).Clone() as HashAlgorithm);
				}
				else
				{
					bool flag2 = f is Sha1Hash;
					if (flag2)
					{
						result = (((Sha1Hash)f).Clone() as HashAlgorithm);
					}
					else
					{
						bool flag3 = f is Sha256Hash;
						if (flag3)
						{
							result = (((Sha256Hash)f).Clone() as HashAlgorithm);
						}
						else
						{
							bool flag4 = f is Sha512Hash;
							if (flag4)
							{
								result = (((Sha512Hash)f).Clone() as HashAlgorithm);
							}
							else
							{
								bool flag5 = f is Ripemd160Hash;
								if (!flag5)
								{
									throw new OpmlException(126, "Cannot create hash algorithm.");
								}
								result = (((Ripemd160Hash)f).Clone() as HashAlgorithm);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new OpmlException(ex);
			}
			return result;
		}

		/// <summary>
		/// j/l and n/o are two signature parts with their lengths, p/q is the hash and its length,
		/// and s is passed through to verification. ElGamal throws code 134. For key types other
		/// than DSA and ElGamal, the two parts are verified as simply concatenated.
		/// </summary>
		public static bool VerifyDsaSignature(object f, byte[] j, int l, byte[] n, int o, byte[] p, int q, string s)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.S(j, l);
			buffer.S(n, o);
			bool flag = f is ElGamalParameters;
			if (flag)
			{
				throw new OpmlException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			bool flag2 = f is DSAParameters;
			if (flag2)
			{
				DSAParameters dSAParameters = (DSAParameters)f;
				// Q.Length is in bytes, so a 20-byte Q asks for a "160 bit or larger hash" when q
				// is below 20.
				bool flag3 = dSAParameters.Q.Length > q;
				if (flag3)
				{
					throw new OpmlException(120, MessageFormatter2.r<object, object, object>("Incorrect hash size for DSA.  Requires a ", dSAParameters.Q.Length * 8, " bit or larger hash.", 'ȓ', 'Ț'));
				}
				// A longer hash is fitted to Q. With a 32-byte hash and a 20-byte Q, q becomes 20
				// and p is replaced by BufferHelper.F(p, 0, 20).
				bool flag4 = dSAParameters.Q.Length < q;
				if (flag4)
				{
					q = dSAParameters.Q.Length;
					p = BufferHelper.F(p, 0, q);
				}
				// The loops add zero characters while a part's length plus Q() is below q, and
				// below 2q for the second part, so a part shorter than q is preceded by zeros.
				// With q = 20, l = 19 and Q() starting at zero, one zero precedes j.
				buffer.l();
				while (l + buffer.Q() < q)
				{
					buffer.Y('\0');
				}
				buffer.S(j, l);
				while (o + buffer.Q() < q * 2)
				{
					buffer.Y('\0');
				}
				buffer.S(n, o);
			}
			// Receives the assembled parts together with the possibly shortened hash p.
			return CryptoHelper.VerifySignature(f, buffer.r(), p, s);
		}

		/// <summary>
		/// Mirrors the size rules of VerifyDsaSignature: ElGamal throws 134, a hash shorter than Q
		/// throws 120, and a longer one is cut to Q.Length with BufferHelper.F. The signature bytes
		/// from SignDataDefault are appended to o.
		/// </summary>
		public static void SignDsaHash(object f, byte[] j, int l, string n, ByteBuffer3 o)
		{
			bool flag = f is ElGamalParameters;
			if (flag)
			{
				throw new OpmlException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
			}
			bool flag2 = f is DSAParameters;
			if (flag2)
			{
				DSAParameters dSAParameters = (DSAParameters)f;
				bool flag3 = dSAParameters.Q.Length > l;
				if (flag3)
				{
					ByteBuffer3 buffer = new ByteBuffer3();
					buffer.x("Incorrect hash size for DSA.  Requires a ");
					buffer.d(dSAParameters.Q.Length * 8);
					buffer.l(" bit or larger hash.");
					throw new OpmlException(120, buffer.o());
				}
				bool flag4 = dSAParameters.Q.Length < l;
				if (flag4)
				{
					j = BufferHelper.F(j, 0, dSAParameters.Q.Length);
					l = dSAParameters.Q.Length;
				}
			}
			o.h(CryptoHelper.SignDataDefault(f, j, n));
		}

		/// <summary>
		/// f is a public-key algorithm name, j a required digest size in bits and l the preferred
		/// hash id. The preference is changed only for DSA (id 17). It is kept when its digest is
		/// large enough; otherwise the first of SHA1, SHA224, SHA256, SHA384 and SHA512 that
		/// reaches j is taken. With j = 256 and l = 2: 160 fails, 224 fails, 256 passes, and the
		/// result is 8. If none qualifies, l is returned.
		/// </summary>
		public static byte ChooseHashAlgorithm(string f, int j, byte l)
		{
			byte b = 1;
			try
			{
				// An unknown name throws inside GetPublicKeyAlgorithmId. That exception is
				// swallowed here, leaving b at 1, so the preference is returned unchanged.
				b = CryptoHelper4.GetPublicKeyAlgorithmId(f);
			}
			catch (OpmlException)
			{
			}
			byte result;
			if (b == 17)
			{
				// GetHashDigestBits throws for an id outside 1, 2, 3 and 8 to 11, and that
				// exception is not caught here.
				bool flag = CryptoHelper4.GetHashDigestBits(l) >= j;
				if (flag)
				{
					result = l;
				}
				else
				{
					bool flag2 = CryptoHelper4.GetHashDigestBits(2) >= j;
					if (flag2)
					{
						result = 2;
					}
					else
					{
						bool flag3 = CryptoHelper4.GetHashDigestBits(11) >= j;
						if (flag3)
						{
							result = 11;
						}
						else
						{
							bool flag4 = CryptoHelper4.GetHashDigestBits(8) >= j;
							if (flag4)
							{
								result = 8;
							}
							else
							{
								bool flag5 = CryptoHelper4.GetHashDigestBits(9) >= j;
								if (flag5)
								{
									result = 9;
								}
								else
								{
									bool flag6 = CryptoHelper4.GetHashDigestBits(10) >= j;
									if (flag6)
									{
										result = 10;
									}
									else
									{
										result = l;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				result = l;
			}
			return result;
		}

		public static SymmetricAlgorithm CreateSymmetricAlgorithm(int f)
		{
			// Ids 2, 7, 8 and 9 pass in FIPS mode. Any other id throws code 125, with the name
			// from GetSymmetricAlgorithmName in the message.
			bool flag = CryptoHelper4.fipsMode && f != 7 && f != 8 && f != 9 && f != 2;
			if (flag)
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(CryptoHelper4.GetSymmetricAlgorithmName(f));
				buffer.l(" is not a FIPS compliant algorithm.");
				throw new OpmlException(125, buffer.o());
			}
			SymmetricAlgorithm result;
			try
			{
				SymmetricAlgorithm symmetricAlgorithm = CryptoHelper.CreateSymmetricAlgorithm(CryptoHelper4.GetSymmetricAlgorithmName(f));
				// SetBlockSize receives the bit value from GetSymmetricKeySize, for example 256
				// for id 9 and 0 for ids with no entry.
				CryptoHelper.SetBlockSize(symmetricAlgorithm, CryptoHelper4.GetSymmetricKeySize(f));
				result = symmetricAlgorithm;
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(ex);
			}
			return result;
		}

		public static void SetCipherMode(SymmetricAlgorithm f, CipherMode j)
		{
			CryptoHelper.SetCipherMode(f, j);
		}

		public static void SetPaddingMode(SymmetricAlgorithm f, PaddingMode j)
		{
			CryptoHelper.SetPadding(f, j);
		}

		public static void SetSymmetricKey(SymmetricAlgorithm f, byte[] j, int l)
		{
			CryptoHelper.SetKey(f, j);
		}

		public static void SetSymmetricIv(SymmetricAlgorithm f, byte[] j, int l)
		{
			CryptoHelper.SetInitializationVector(f, j);
		}

		public static int GetBlockSize(SymmetricAlgorithm f)
		{
			return CryptoHelper.GetKeySize(f);
		}

		/// <summary>
		/// f is a public-key algorithm id and j the key size handed to SetKeySize. A new key is
		/// generated and its parameters, including the private part, are returned boxed as
		/// RSAParameters, DSAParameters or ElGamalParameters. Callers must cast by the id they
		/// passed.
		/// </summary>
		public static object CreateAsymmetricKey(int f, int j)
		{
			object result = null;
			// Ids 1, 2 and 3 all produce the same kind of RSA key. The id does not restrict the
			// key's use here.
			bool flag = f == 1 || f == 2 || f == 3;
			if (flag)
			{
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetricAlgorithm("RSA") as RSA;
				MelmeTro.includes.config_rst.SetKeySize<AsymmetricAlgorithm>(asymmetricAlgorithm as RSA, j, 'n', 120);
				RSAParameters rSAParameters = StreamSink.ExportRsaParameters<RSA>(asymmetricAlgorithm as RSA, true, 'ȏ', 'ȿ');
				result = rSAParameters;
			}
			else
			{
				bool flag2 = f == 17;
				if (flag2)
				{
					AsymmetricAlgorithm asymmetricAlgorithm2 = CryptoHelper.CreateAsymmetricAlgorithm("DSA");
					MelmeTro.includes.config_rst.SetKeySize<AsymmetricAlgorithm>(asymmetricAlgorithm2 as DSA, j, '\r', 27);
					DSAParameters dSAParameters = ((DSA)asymmetricAlgorithm2).ExportParameters(true);
					result = dSAParameters;
				}
				else
				{
					bool flag3 = f == 16;
					if (flag3)
					{
						// FIPS mode blocks only the ElGamal branch. RSA and DSA keys are created
						// in either mode.
						bool flag4 = CryptoHelper4.fipsMode;
						if (flag4)
						{
							throw new OpmlException(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						AsymmetricAlgorithm asymmetricAlgorithm3 = CryptoHelper.CreateAsymmetricAlgorithm("ElGamal");
						MelmeTro.includes.config_rst.SetKeySize<AsymmetricAlgorithm>(asymmetricAlgorithm3 as AsymmetricKeyBase2, j, 'Ξ', 904);
						ElGamalParameters result2 = ((AsymmetricKeyBase2)asymmetricAlgorithm3).ExportKeyParts(true);
						result = result2;
					}
					else
					{
						// Any id other than 1, 2, 3, 16 and 17 ends here with code 109, for
						// example "Unsupported public key algorithm: 18.".
						ByteBuffer3 buffer = new ByteBuffer3();
						buffer.x("Unsupported public key algorithm: ");
						buffer.d(f);
						buffer.l(".");
						throw new OpmlException(109, buffer.o());
					}
				}
			}
			return result;
		}

		public static byte[] ToByteArray(BigNumber f)
		{
			return CryptoHelper.GetUnsignedBytes(f);
		}

		public static void AppendInt(ByteBuffer3 f, int j)
		{
			// Appends the bytes CryptoHelper.GenerateRandomBytes returns for count j, not the
			// value j itself.
			f.h(CryptoHelper.GenerateRandomBytes(j));
		}

		public static long UnixTimeNow()
		{
			// The result is in milliseconds, like every time value in this class.
			return CryptoHelper4.ToUnixTime(DateValue.CreateDefault());
		}

		public static void WriteChecksum(byte[] f, int j, ByteBuffer3 l)
		{
			// Sums the first j bytes modulo 65536 and writes the high byte, then the low byte. For
			// 0xFF, 0xFF, 0x02 the sum is 512, so 0x02 and 0x00 are written. A null array still
			// writes two zero bytes.
			int num = 0;
			for (int i = 0; f != null && i < j; i++)
			{
				num += (int)f[i];
				num %= 65536;
			}
			l.P((byte)((num & 65280) >> 8));
			l.P((byte)(num & 255));
		}

		public static bool IsValidUserId(string f)
		{
			return CryptoHelper4.userIdPattern.IsMatch(f);
		}

		private static DateValue FromUnixTime(long f)
		{
			// Input is in milliseconds. Dividing by 1000 drops any sub-second part before the
			// conversion.
			return new DateValue(new DateTime(TimeConverter.i(f / 1000L)));
		}

		private static long ToUnixTime(DateValue f)
		{
			DateTime dateTime = f.GetDate();
			// Multiplying back by 1000 makes every result a whole number of seconds in
			// milliseconds.
			return TimeConverter.S(CommandBase.GetTicks(ref dateTime, 1008, 'Ϸ')) * 1000L;
		}

		public static int SafeLength(byte[] f)
		{
			return (f == null) ? 0 : f.Length;
		}

		public static bool IsNotHighBitSet(byte f)
		{
			// True for byte values 0 to 127.
			return ((int)f & 128) == 0;
		}

		/// <summary>
		/// Reads one of two fields depending on bit 6. If bit 6 is set, the low six bits are
		/// returned: 0xC2 gives 2. Otherwise bits 2 to 5 are returned: 0x8C gives (0x8C &amp; 60)
		/// &gt;&gt; 2 = 3.
		/// </summary>
		public static int GetPacketLength(byte f)
		{
			bool flag = CryptoHelper4.IsBitSet(f, 6);
			int result;
			if (flag)
			{
				result = ((int)f & 63);
			}
			else
			{
				result = ((int)f & 60) >> 2;
			}
			return result;
		}

		/// <summary>
		/// Only f is read. An empty or null f counts as valid, and otherwise the result is
		/// FileExists(f).
		/// </summary>
		public static bool IsPathValid(string f, string j, string l)
		{
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				result = CryptoHelper4.FileExists(f);
			}
			return result;
		}

		/// <summary>
		/// An empty f yields j. If f exists, a rooted j yields j itself and any other j yields f
		/// joined to j with a separator. If f does not exist, f is written unchanged and j is
		/// ignored.
		/// </summary>
		public static void ResolveKeyPath(string f, string j, ByteBuffer3 l)
		{
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				l.x(j);
			}
			else
			{
				bool flag2 = CryptoHelper4.FileExists(f);
				if (flag2)
				{
					bool flag3 = CryptoHelper4.IsRootedPath(j);
					if (flag3)
					{
						l.x(j);
					}
					else
					{
						CryptoHelper4.CombinePath(f, j, l);
					}
				}
				else
				{
					l.x(f);
				}
			}
		}

		public static bool IsRootedPath(string f)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(f);
			// Empty text is never rooted. Otherwise the hl checks for a backslash or slash, or
			// hd(':') returning 1, make it rooted.
			bool flag = buffer.Q() == 0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = buffer.hl("\\") || buffer.hl("/");
				if (flag2)
				{
					result = true;
				}
				else
				{
					bool flag3 = buffer.hd(':') == 1;
					if (flag3)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		public static bool FileExists(string f)
		{
			return new FileNode(f).IsAccessible();
		}

		public static bool IsDirectory(string f)
		{
			return new FileNode(f).IsPathValid();
		}

		/// <summary>
		/// Empty input gets no separator. Otherwise the separator is added unless z matches a
		/// backslash or slash, so "keys" becomes "keys" plus the separator, while "keys/" stays as
		/// it is.
		/// </summary>
		public static void AppendTrailingSeparator(string f, ByteBuffer3 j)
		{
			j.x(f);
			bool flag = j.Q() == 0;
			if (!flag)
			{
				bool flag2 = !j.z("\\") && !j.z("/");
				if (flag2)
				{
					j.Y(CryptoHelper4.separator);
				}
			}
		}

		/// <summary>
		/// l() runs before the directory is written, then j follows the separator.
		/// </summary>
		public static void CombinePath(string f, string j, ByteBuffer3 l)
		{
			l.l();
			CryptoHelper4.AppendTrailingSeparator(f, l);
			l.l(j);
		}

		public static void ReadFileInto(string f, ByteBuffer3 j)
		{
			int l = 0;
			// Reads in 4096-byte chunks until Read returns 0 or less. Each chunk passes to S with
			// the count actually read, so a short final chunk adds no stale bytes.
			byte[] array = new byte[4096];
			FileStreamReader reader = null;
			try
			{
				reader = new FileStreamReader(f);
				while ((l = reader.Read(array)) > 0)
				{
					j.S(array, l);
				}
			}
			catch (IOException ex)
			{
				// Only an IOException is turned into code 115 with the "Read key file error: "
				// prefix. Other exception types pass out unchanged.
				throw new OpmlException(115, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Read key file error: ", OpmlException.GetErrorText(ex), 19, '*'));
			}
			finally
			{
				bool flag2 = reader != null;
				if (flag2)
				{
					// An IOException from Close is swallowed so it cannot replace an exception
					// already leaving the try block.
					try
					{
						reader.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public static int ParseIntOrZero(string f)
		{
			int result;
			// Null or empty text gives 0 without calling MeasureStringLength.
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = ValueHelper.MeasureStringLength<string>(f, 13, 24);
			}
			return result;
		}

		public static void TrimLineEndings(ByteBuffer3 f)
		{
			// Each loop repeats until its check fails, so a run of several CR and LF characters at
			// either end is handled, not just one.
			while (f.hl("\r") || f.hl("\n"))
			{
				f.hw(1);
			}
			while (f.z("\r") || f.z("\n"))
			{
				f.e(0, f.Q() - 1);
			}
		}

		/// <summary>
		/// An LF not preceded by a CR gets a CR written before it, while CR LF pairs and lone CRs
		/// pass through unchanged. "a\nb" becomes "a\r\nb", and "a\r\nb" stays the same. Each byte
		/// is cast to a char on its own, so multi-byte text is treated byte by byte.
		/// </summary>
		public static void ConvertLineEndings(byte[] f, int j, ByteBuffer3 l)
		{
			int i = 0;
			while (i < j)
			{
				char c = (char)f[i];
				bool flag = c == '\n';
				if (flag)
				{
					bool flag2 = i == 0;
					if (flag2)
					{
						l.Y('\r');
					}
					else
					{
						bool flag3 = f[i - 1] != 13;
						if (flag3)
						{
							l.Y('\r');
						}
					}
				}
				l.Y(c);
				i++;
			}
		}

		public static void UnwrapText(ByteBuffer3 f, ByteBuffer3 j)
		{
			// Runs the whole buffer as final input (l = true) with no carry buffer, so any last
			// line is written with its trailing blanks removed.
			CryptoHelper4.UnwrapLinesInto(f.r(), f.Q(), true, j, null);
		}

		/// <summary>
		/// Copies text from f to n while removing spaces and tabs before each CR or LF, keeping the
		/// breaks themselves. When l is false, the unfinished tail after the last break is stored
		/// in o instead of being written. The next call puts o's content in front of its new input,
		/// which lets a line split across calls be joined. With l = true, "ab  \r\ncd" becomes
		/// "ab\r\ncd".
		/// </summary>
		public static void UnwrapLinesInto(byte[] f, int j, bool l, ByteBuffer3 n, ByteBuffer3 o)
		{
			int i = 0;
			int num = 0;
			byte[] array = null;
			// When carried text exists, f is rebuilt as carry followed by input, and j grows by
			// the carry's Q().
			bool flag = o != null && o.Q() > 0;
			if (flag)
			{
				array = new byte[j];
				ArrayCopier2.CopyArray(f, 0, array, 0, j);
				j += o.Q();
				f = new byte[j];
				ArrayCopier2.CopyArray(o.r(), 0, f, 0, o.Q());
				ArrayCopier2.CopyArray(array, 0, f, o.Q(), array.Length);
			}
			int j2;
			for (j2 = 0; j2 < j; j2++)
			{
				char c = (char)f[j2];
				bool flag2 = c == '\r' || c == '\n';
				if (flag2)
				{
					// num is the index just past the last non-blank character seen so far. If it
					// is not past i, the line held only spaces or tabs, and only the break is
					// emitted.
					bool flag3 = num > i;
					if (flag3)
					{
						array = new byte[num - i];
						ArrayCopier2.CopyArray(f, i, array, 0, array.Length);
						n.h(array);
					}
					n.Y(c);
					// The next line starts after this break. CR and LF are handled one at a time,
					// so a CR LF pair produces an empty second segment.
					i = j2 + 1;
				}
				else
				{
					bool flag4 = c != ' ' && c != '\t';
					if (flag4)
					{
						num = j2 + 1;
					}
				}
			}
			bool flag5 = i < j;
			if (flag5)
			{
				array = new byte[j - i];
				ArrayCopier2.CopyArray(f, i, array, 0, array.Length);
				// On final input, trailing spaces and tabs are stripped from the tail before it is
				// written. An all-blank tail leaves num2 at -1, so nothing is written.
				bool flag6 = l;
				if (flag6)
				{
					int num2 = array.Length - 1;
					while (num2 >= 0)
					{
						bool flag7 = array[num2] == 32 || array[num2] == 9;
						if (!flag7)
						{
							break;
						}
						num2--;
					}
					n.S(array, num2 + 1);
				}
				else
				{
					bool flag8 = o != null;
					if (flag8)
					{
						// A non-final tail replaces the carry buffer's content and waits for the
						// next call.
						o.F(array);
					}
				}
			}
			else
			{
				bool flag9 = o != null;
				if (flag9)
				{
					// With no tail left over, the carry buffer gets l(), so an old tail is not put
					// in front of the next input.
					o.l();
				}
			}
		}

		public static bool IsNullOrEmptyPath(string f)
		{
			// Used by the name-to-id lookups and the path helpers to pick their default branch.
			return f == null || ValueHelper.MeasureStringLength<string>(f, 241, 228) <= 0;
		}

		/// <summary>
		/// Maps error codes to message text. Codes with no case, among them 109, 115, 125, 126 and
		/// 134 thrown in this class, return an empty string.
		/// </summary>
		public static string GetErrorMessage(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 101:
				result = "Cannot decode ASCII Armor data.";
				return result;
			case 102:
				result = "Unknown ASCII Armor data type.";
				return result;
			case 103:
				result = "Checksum failed.";
				return result;
			case 104:
				result = "Unknown ASCII Armor header.";
				return result;
			case 105:
				result = "Cannot decode PGP Packet.";
				return result;
			case 106:
				result = "Cannot encode PGP Packet.";
				return result;
			case 107:
				result = "Unknown PGP Packet tag.";
				return result;
			case 111:
				result = "Internal error.";
				return result;
			case 112:
				result = "Feature not supported.";
				return result;
			case 113:
				result = "Secret data was not encrypted.";
				return result;
			case 114:
				result = "Cannot find the key.";
				return result;
			case 120:
				result = "Cannot create signature.";
				return result;
			case 121:
				result = "Invalid UserId.";
				return result;
			case 122:
				result = "Invalid passphrase.";
				return result;
			case 123:
				result = "Data encryption failed.";
				return result;
			case 128:
				result = "Invalid key usage.";
				return result;
			case 129:
				result = "Component is busy.";
				return result;
			case 130:
				result = "Cannot decrypt data.";
				return result;
			case 131:
				result = "Data is not compressed.";
				return result;
			case 141:
				result = "No input data.";
				return result;
			default:
				result = "";
				return result;
			}
		}

		public static void AppendLongBytes(ByteBuffer3 f, long j, int l)
		{
			// The array length is the requested width l. BufferHelper.F fills it from j before it
			// is appended.
			byte[] array = new byte[l];
			BufferHelper.F(j, array, 0, l);
			f.h(array);
		}

		public static int ComputeChecksumValue(byte[] f, int j, int l)
		{
			return BufferHelper.a(f, j, l);
		}

		public static void AppendEncodedBytes(ByteBuffer3 f, byte[] j, int l, int n)
		{
			f.l(BufferHelper.GG(j, l, n));
		}

		public static void AppendEncodedString(ByteBuffer3 f, string j)
		{
			f.h(BufferHelper.UL(j));
		}

		public static void AppendInfoText(string f, ByteBuffer3 j)
		{
			j.x(MelmeTro.includes.infoModal_rst.GetPathPart<string>(f, 143, 183));
		}

		public static bool IsBitSet(byte f, int j)
		{
			// j counts from the lowest bit, starting at 0, so IsBitSet(0x40, 6) is true.
			return ((int)f & 1 << j) != 0;
		}

		public static void CopyBytes(byte[] f, int j, byte[] l, int n, int o)
		{
			SocketHelper.c(f, j, l, n, o);
		}

		/// <summary>
		/// When the two values are equal, j is returned, which has the same value as f.
		/// </summary>
		public static int Min(int f, int j)
		{
			int result;
			if (f >= j)
			{
				result = j;
			}
			else
			{
				result = f;
			}
			return result;
		}

		public static void ConvertTextEncoding(ByteBuffer3 f, string j, string l)
		{
			// An empty buffer is left alone. A missing source or target encoding name is replaced
			// by the name derived from BufferHelper.M(). When both names compare equal, no
			// conversion runs.
			bool flag = f.Q() <= 0;
			if (!flag)
			{
				bool flag2 = BufferHelper.IsNullOrEmpty(j);
				if (flag2)
				{
					j = GenericCaster.i<Encoding>(BufferHelper.M(), 'ɤ', 518);
				}
				bool flag3 = BufferHelper.IsNullOrEmpty(l);
				if (flag3)
				{
					l = GenericCaster.i<Encoding>(BufferHelper.M(), '×', 181);
				}
				bool flag4 = BufferHelper.EqualsOrdinal(j, l);
				if (!flag4)
				{
					IEnumerable<char> enumerable = BufferHelper.hT(f.r(), j);
					f.F(BufferHelper.hs(enumerable as string, l));
				}
			}
		}

		/// <summary>
		/// Returns key size in bits per symmetric id: 128 for 1, 3, 4 and 7; 192 for 2 and 8; 256
		/// for 9 and 10. Id 0 and unknown ids give 0.
		/// </summary>
		public static int GetSymmetricKeySize(int f)
		{
			int result;
			switch (f)
			{
			case 0:
				result = 0;
				return result;
			case 1:
				result = 128;
				return result;
			case 2:
				result = 192;
				return result;
			case 3:
				result = 128;
				return result;
			case 4:
				result = 128;
				return result;
			case 7:
				result = 128;
				return result;
			case 8:
				result = 192;
				return result;
			case 9:
				result = 256;
				return result;
			case 10:
				result = 256;
				return result;
			default:
				result = 0;
				return result;
			}
		}

		public static bool ContainsByte(byte[] f, int j, byte l)
		{
			bool result;
			// Only the first j bytes are scanned. A null array or a non-positive j gives false.
			bool flag = f == null || j <= 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				int num = 0;
				while (num < j)
				{
					bool flag2 = f[num] == l;
					if (flag2)
					{
						result = true;
						return result;
					}
					num++;
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Checks ASCII ranges only, so accented or other non-ASCII letters and digits return
		/// false.
		/// </summary>
		public static bool IsAlphanumeric(char f)
		{
			bool result;
			bool flag = f >= 'a' && f <= 'z';
			if (flag)
			{
				result = true;
			}
			else
			{
				bool flag2 = f >= 'A' && f <= 'Z';
				if (flag2)
				{
					result = true;
				}
				else
				{
					bool flag3 = f >= '0' && f <= '9';
					if (flag3)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a display label per signature type id. Unlisted ids get the "Unsupported" label
		/// instead of an exception.
		/// </summary>
		public static string GetSignatureTypeName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 0:
				result = "Signature of a binary document";
				return result;
			case 1:
				result = "Signature of a canonical text document";
				return result;
			case 2:
				result = "Standalone signature";
				return result;
			case 16:
				result = "Generic certification of a User ID and Public-Key packet";
				return result;
			case 17:
				result = "Persona certification of a User ID and Public-Key packet";
				return result;
			case 18:
				result = "Casual certification of a User ID and Public-Key packet";
				return result;
			case 19:
				result = "Positive certification of a User ID and Public-Key packet";
				return result;
			case 24:
				result = "Subkey Binding Signature";
				return result;
			case 25:
				result = "Primary Key Binding Signature";
				return result;
			case 31:
				result = "Signature directly on a key";
				return result;
			case 32:
				result = "Key revocation signature";
				return result;
			case 40:
				result = "Subkey revocation signature";
				return result;
			case 48:
				result = "Certification revocation signature";
				return result;
			case 64:
				result = "Timestamp signature";
				return result;
			case 80:
				result = "Third-Party Confirmation signature";
				return result;
			default:
				result = "Unsupported Signature Type!!!";
				return result;
			}
		}

		/// <summary>
		/// Returns a display label per packet type id. Ids 15 and 16 and any others without a case
		/// get the "UNKNOWN" label.
		/// </summary>
		public static string GetPacketTypeName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 1:
				result = "Public-Key Encrypted Session Key Packet";
				return result;
			case 2:
				result = "Signature Packet";
				return result;
			case 3:
				result = "Symmetric-Key Encrypted Session Key Packet";
				return result;
			case 4:
				result = "One-Pass Signature Packet";
				return result;
			case 5:
				result = "Secret-Key Packet";
				return result;
			case 6:
				result = "Public-Key Packet";
				return result;
			case 7:
				result = "Secret-Subkey Packet";
				return result;
			case 8:
				result = "Compressed Data Packet";
				return result;
			case 9:
				result = "Symmetrically Encrypted Data Packet";
				return result;
			case 10:
				result = "Marker Packet (Obsolete Literal Packet)";
				return result;
			case 11:
				result = "Literal Data Packet";
				return result;
			case 12:
				result = "Trust Packet";
				return result;
			case 13:
				result = "User ID Packet";
				return result;
			case 14:
				result = "Public-Subkey Packet";
				return result;
			case 17:
				result = "User Attribute Packet";
				return result;
			case 18:
				result = "Symmetrically Encrypted Integrity Protected Data Packet";
				return result;
			case 19:
				result = "Modification Detection Code Packet";
				return result;
			default:
				result = "UNKNOWN Packet!!!";
				return result;
			}
		}

		/// <summary>
		/// Returns a display label per subpacket type id. Ids 11, 21 and 22 match the cases
		/// FormatAlgorithmList uses for its preference lists.
		/// </summary>
		public static string GetSubpacketTypeName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 2:
				result = "Signature Creation Time";
				return result;
			case 3:
				result = "Signature Expiration Time";
				return result;
			case 4:
				result = "Exportable Certification";
				return result;
			case 5:
				result = "Trust Signature";
				return result;
			case 6:
				result = "Regular Expression";
				return result;
			case 7:
				result = "Revocable";
				return result;
			case 9:
				result = "Key Expiration Time";
				return result;
			case 10:
				result = "Placeholder for backward compatibility";
				return result;
			case 11:
				result = "Preferred Symmetric Algorithms";
				return result;
			case 12:
				result = "Revocation Key";
				return result;
			case 16:
				result = "Issuer";
				return result;
			case 20:
				result = "Notation Data";
				return result;
			case 21:
				result = "Preferred Hash Algorithms";
				return result;
			case 22:
				result = "Preferred Compression Algorithms";
				return result;
			case 23:
				result = "Key Server Preferences";
				return result;
			case 24:
				result = "Preferred Key Server";
				return result;
			case 25:
				result = "Primary User ID";
				return result;
			case 26:
				result = "Policy URI";
				return result;
			case 27:
				result = "Key Flags";
				return result;
			case 28:
				result = "Signer's User ID";
				return result;
			case 29:
				result = "Reason for Revocation";
				return result;
			case 30:
				result = "Features";
				return result;
			case 31:
				result = "Signature Target";
				return result;
			case 32:
				result = "Embedded Signature";
				return result;
			default:
				result = "UNKNOWN Subpacket!!!";
				return result;
			}
		}

		/// <summary>
		/// Names map to ids 1, 2, 3, 8, 9, 10 and 11, the same ids GetHashAlgorithmName turns back
		/// into these names. Any other name throws code 126.
		/// </summary>
		public static byte GetHashAlgorithmId(string f)
		{
			byte result;
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				result = PgpConstants.CipherPreferences[0];
			}
			else
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(f);
				buffer.P();
				bool flag2 = buffer.c("MD5");
				if (flag2)
				{
					result = 1;
				}
				else
				{
					bool flag3 = buffer.c("SHA1");
					if (flag3)
					{
						result = 2;
					}
					else
					{
						bool flag4 = buffer.c("RIPEMD160");
						if (flag4)
						{
							result = 3;
						}
						else
						{
							bool flag5 = buffer.c("SHA256");
							if (flag5)
							{
								result = 8;
							}
							else
							{
								bool flag6 = buffer.c("SHA384");
								if (flag6)
								{
									result = 9;
								}
								else
								{
									bool flag7 = buffer.c("SHA512");
									if (flag7)
									{
										result = 10;
									}
									else
									{
										bool flag8 = buffer.c("SHA224");
										if (!flag8)
										{
											throw new OpmlException(126, MessageFormatter.y<string, string, string>("Unknown hash: ", f, ".", '\u001E', 50));
										}
										result = 11;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps names to ids 1, 2, 3, 16 and 17, the ids CreateAsymmetricKey accepts. Null or empty
		/// gives 1, and an unknown name throws code 109, which ChooseHashAlgorithm catches.
		/// </summary>
		public static byte GetPublicKeyAlgorithmId(string f)
		{
			byte result;
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				result = 1;
			}
			else
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(f);
				buffer.P();
				bool flag2 = buffer.c("RSA");
				if (flag2)
				{
					result = 1;
				}
				else
				{
					bool flag3 = buffer.c("RSA ENCRYPT-ONLY");
					if (flag3)
					{
						result = 2;
					}
					else
					{
						bool flag4 = buffer.c("RSA SIGN-ONLY");
						if (flag4)
						{
							result = 3;
						}
						else
						{
							bool flag5 = buffer.c("ELGAMAL");
							if (flag5)
							{
								result = 16;
							}
							else
							{
								bool flag6 = buffer.c("DSA");
								if (!flag6)
								{
									throw new OpmlException(109, MessageFormatter.y<string, string, string>("Unknown public-key algorithm: ", f, ".", 'ϻ', 983));
								}
								result = 17;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts 3DES and CAST as aliases for ids 2 and 3. No name maps to 5 or 6, and an unknown
		/// name throws code 109.
		/// </summary>
		public static byte GetSymmetricAlgorithmId(string f)
		{
			byte result;
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				result = PgpConstants.HashPreferences[0];
			}
			else
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(f);
				buffer.P();
				bool flag2 = buffer.c("PLAINTEXT");
				if (flag2)
				{
					result = 0;
				}
				else
				{
					bool flag3 = buffer.c("IDEA");
					if (flag3)
					{
						result = 1;
					}
					else
					{
						bool flag4 = buffer.c("TRIPLEDES") || buffer.c("3DES");
						if (flag4)
						{
							result = 2;
						}
						else
						{
							bool flag5 = buffer.c("CAST5") || buffer.c("CAST");
							if (flag5)
							{
								result = 3;
							}
							else
							{
								bool flag6 = buffer.c("BLOWFISH");
								if (flag6)
								{
									result = 4;
								}
								else
								{
									bool flag7 = buffer.c("AES128");
									if (flag7)
									{
										result = 7;
									}
									else
									{
										bool flag8 = buffer.c("AES192");
										if (flag8)
										{
											result = 8;
										}
										else
										{
											bool flag9 = buffer.c("AES256");
											if (flag9)
											{
												result = 9;
											}
											else
											{
												bool flag10 = buffer.c("TWOFISH");
												if (!flag10)
												{
													throw new OpmlException(109, MessageFormatter.y<string, string, string>("Unknown symmetric algorithm: ", f, ".", 'ŏ', 355));
												}
												result = 10;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// f is a lifetime in seconds and j a start time in milliseconds. A lifetime of 0 or less
		/// means nothing is appended. Otherwise f = 86400 moves j forward by 86,400,000 before
		/// formatting.
		/// </summary>
		public static void AppendExpirationDate(int f, long j, ByteBuffer3 l)
		{
			bool flag = f <= 0;
			if (!flag)
			{
				CryptoHelper4.AppendFormattedDate(j + (long)f * 1000L, "dd-MMM-yyyy HH:mm:ss", l);
			}
		}

		public static void AppendFormattedDate(long f, string j, ByteBuffer3 l)
		{
			// f is in milliseconds, converted through FromUnixTime and formatted with pattern j.
			l.l(DateValue.FormatDate(CryptoHelper4.FromUnixTime(f).GetDate(), j));
		}

		public static void AppendEncodedData(byte[] f, int j, ByteBuffer3 l)
		{
			l.l(BufferHelper.Us(BufferHelper.r(8, f, true)));
		}

		public static void AppendDecodedBytes(string f, ByteBuffer3 j)
		{
			j.h(BufferHelper.g(8, BufferHelper.Ux(f)));
		}

		/// <summary>
		/// The ids are the ASCII codes of 'b', 't', 'u' and 'l'.
		/// </summary>
		public static string GetLiteralFormatName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 98:
				result = "Binary";
				return result;
			case 116:
				result = "Text";
				return result;
			case 117:
				result = "UTF8";
				return result;
			case 108:
				result = "Local";
				return result;
			default:
				result = "Unsupported Literal Format!!!";
				return result;
			}
		}

		/// <summary>
		/// Each set bit adds a label ending in ", ". Bits 4 and 8 share one label, which is written
		/// once, and bit 64 has no label. positionCommon marks Q() before any label is added, so
		/// the closing e call runs only when a label was added, cutting the last two characters.
		/// For f = 3 the text is "Certifying other Certificates, Signing Emails and Files".
		/// </summary>
		public static void AppendKeyUsageFlags(int f, ByteBuffer3 j)
		{
			int positionCommon = j.Q();
			bool flag = (f & 1) != 0;
			if (flag)
			{
				j.l("Certifying other Certificates, ");
			}
			bool flag2 = (f & 2) != 0;
			if (flag2)
			{
				j.l("Signing Emails and Files, ");
			}
			bool flag3 = (f & 4) != 0 || (f & 8) != 0;
			if (flag3)
			{
				j.l("Encrypting Emails and Files, ");
			}
			bool flag4 = (f & 16) != 0;
			if (flag4)
			{
				j.l("Split Key, ");
			}
			bool flag5 = (f & 32) != 0;
			if (flag5)
			{
				j.l("Authenticate against Servers, ");
			}
			bool flag6 = (f & 128) != 0;
			if (flag6)
			{
				j.l("Group Key, ");
			}
			bool flag7 = j.Q() > positionCommon;
			if (flag7)
			{
				j.e(0, j.Q() - 2);
			}
		}

		/// <summary>
		/// Digest sizes in bits, used by ChooseHashAlgorithm to compare against a required size. An
		/// unknown id throws code 126, with its name text from GetHashAlgorithmName.
		/// </summary>
		public static int GetHashDigestBits(int f)
		{
			int result;
			switch (f)
			{
			case 1:
				result = 128;
				return result;
			case 2:
				result = 160;
				return result;
			case 3:
				result = 160;
				return result;
			case 8:
				result = 256;
				return result;
			case 9:
				result = 384;
				return result;
			case 10:
				result = 512;
				return result;
			case 11:
				result = 224;
				return result;
			default:
				throw new OpmlException(126, MessageFormatter.y<string, string, string>("Unknown hash: ", CryptoHelper4.GetHashAlgorithmName(f), ".", 'ſ', 339));
			}
		}

		public static string GetHashAlgorithmName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 1:
				result = "MD5";
				return result;
			case 2:
				result = "SHA1";
				return result;
			case 3:
				result = "RIPEMD160";
				return result;
			case 8:
				result = "SHA256";
				return result;
			case 9:
				result = "SHA384";
				return result;
			case 10:
				result = "SHA512";
				return result;
			case 11:
				result = "SHA224";
				return result;
			default:
				result = "Unsupported Hash Algorithm!!!";
				return result;
			}
		}

		/// <summary>
		/// Id 255 has a name here, but GetPublicKeyAlgorithmId and CreateAsymmetricKey have no case
		/// for it.
		/// </summary>
		public static string GetPublicKeyAlgorithmName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 1:
				result = "RSA";
				return result;
			case 2:
				result = "RSA Encrypt-Only";
				return result;
			case 3:
				result = "RSA Sign-Only";
				return result;
			case 16:
				result = "ElGamal";
				return result;
			case 17:
				result = "DSA";
				return result;
			case 255:
				result = "RSA-Legacy";
				return result;
			default:
				result = "Unsupported public-key Algorithm!!!";
				return result;
			}
		}

		/// <summary>
		/// Null or empty gives the first byte of PgpConstants.CompressionPreferences. NONE and
		/// UNCOMPRESSED both give 0, and an unknown name throws code 109.
		/// </summary>
		public static byte GetCompressionAlgorithmId(string f)
		{
			byte result;
			bool flag = CryptoHelper4.IsNullOrEmptyPath(f);
			if (flag)
			{
				result = PgpConstants.CompressionPreferences[0];
			}
			else
			{
				ByteBuffer3 buffer = new ByteBuffer3();
				buffer.x(f);
				buffer.P();
				bool flag2 = buffer.c("NONE") || buffer.c("UNCOMPRESSED");
				if (flag2)
				{
					result = 0;
				}
				else
				{
					bool flag3 = buffer.c("ZIP");
					if (flag3)
					{
						result = 1;
					}
					else
					{
						bool flag4 = buffer.c("ZLIB");
						if (flag4)
						{
							result = 2;
						}
						else
						{
							bool flag5 = buffer.c("BZIP2");
							if (!flag5)
							{
								throw new OpmlException(109, MessageFormatter.y<string, string, string>("Unknown compression algorithm: ", f, ".", '̦', 778));
							}
							result = 3;
						}
					}
				}
			}
			return result;
		}

		public static string GetCompressionAlgorithmName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 0:
				result = "Uncompressed";
				return result;
			case 1:
				result = "ZIP";
				return result;
			case 2:
				result = "ZLIB";
				return result;
			case 3:
				result = "BZip2";
				return result;
			}
			result = "UNKNOWN Compression Algorithm!!!";
			return result;
		}

		/// <summary>
		/// Uses the same ids as GetSymmetricAlgorithmId and GetSymmetricKeySize.
		/// CreateSymmetricAlgorithm passes this text to CryptoHelper.
		/// </summary>
		public static string GetSymmetricAlgorithmName(int f)
		{
			int num = f;
			string result;
			switch (num)
			{
			case 0:
				result = "Plaintext";
				return result;
			case 1:
				result = "IDEA";
				return result;
			case 2:
				result = "TripleDES";
				return result;
			case 3:
				result = "CAST5";
				return result;
			case 4:
				result = "Blowfish";
				return result;
			case 7:
				result = "AES128";
				return result;
			case 8:
				result = "AES192";
				return result;
			case 9:
				result = "AES256";
				return result;
			case 10:
				result = "Twofish";
				return result;
			default:
				result = "UNKNOWN Symmetric-Key Algorithm!!!";
				return result;
			}
		}

		/// <summary>
		/// f picks how each byte of j is named: 11 for symmetric, 21 for hash and 22 for
		/// compression. Names are joined with ", " and no separator follows the last one, so f = 11
		/// with bytes 9, 8, 7 gives "AES256, AES192, AES128". Any other f returns an empty string.
		/// j.Length is read before the switch, so j must not be null, even for an unlisted f.
		/// </summary>
		public static string FormatAlgorithmList(int f, byte[] j)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			int num = j.Length;
			int num2 = f;
			string result;
			switch (num2)
			{
			case 11:
				for (int i = 0; i < num; i++)
				{
					buffer.l(CryptoHelper4.GetSymmetricAlgorithmName((int)j[i]));
					buffer.l((i == num - 1) ? "" : ", ");
				}
				break;
			case 21:
				for (int i = 0; i < num; i++)
				{
					buffer.l(CryptoHelper4.GetHashAlgorithmName((int)j[i]));
					buffer.l((i == num - 1) ? "" : ", ");
				}
				break;
			case 22:
				for (int i = 0; i < num; i++)
				{
					buffer.l(CryptoHelper4.GetCompressionAlgorithmName((int)j[i]));
					buffer.l((i == num - 1) ? "" : ", ");
				}
				break;
			default:
				result = "";
				return result;
			}
			result = buffer.o();
			return result;
		}
	}
}
