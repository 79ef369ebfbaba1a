/*
 * Implements elliptic-curve key handling for curve ids 0 to 4, held in the inherited fz: ECDSA
 * signing and verification, ECDH key agreement with CNG-style KDFs, ephemeral-key streaming
 * encryption and decryption, and EdDSA signing for ids 3 and 4. Each ECDSA or ECDH operation
 * branches on base.x. One branch uses Windows CNG calls through ncrypt.dll, rebuilding the key as
 * an ECC blob and importing it for each call. The other is a managed path built on EZM curve
 * parameters and Rnv values. Keys live in publicX, publicY and base.u, or in settings.l and
 * settings.g for ids 3 and 4, and are created lazily by Go or set by Gq. Encryption needs Q
 * (called by FZ or the first g) before g and li, and decryption needs lC before i and lN, because
 * these calls share pendingData, base.r, base.e and hmacEngine.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace kwo170n
{
	/// <summary>
	/// Configuration is set through the short-named setters before an operation runs; the
	/// constructor supplies the defaults, and all curve-specific behaviour is keyed by fz.
	/// </summary>
	internal sealed class EZO : EZQ
	{
		/// <summary>
		/// Returned by C, u(string) and a when the input matches none of the known curves.
		/// </summary>
		public const int t  =  -1;
		public const int fvn  =  0;
		public const int fvo  =  1;
		public const int W  =  2;
		public const int fvp  =  3;
		public const int fvq  =  4;
		public const int fvr  =  0;
		public const int Y  =  1;
		public const int o  =  2;
		public const int b  =  3;
		public const int fvs  =  4;
		public const int x  =  5;
		public const int r  =  6;
		public const int l  =  7;
		public const int fvt  =  8;
		public const int fvu  =  9;
		public const int fvv  =  10;
		public const int fvw  =  11;
		public const int c  =  12;
		public const int fvx  =  13;
		public const int n  =  0;
		public const int s  =  1;
		public const int M  =  1;
		public const int fvy  =  1;
		public const int fvz  =  0;
		public const int z  =  1;
		public const int ft  =  2;
		public const int ff  =  3;
		public const int fP  =  4;
		public const int fW  =  0;
		public const int fD  =  1;
		public const int fh  =  2;
		public const int fV  =  3;
		public const int fY  =  4;
		public const int fo  =  5;
		public const int fb  =  0;
		public const int fE  =  1;
		public const int fx  =  0;
		public const int fr  =  1;
		/// <summary>
		/// Public point coordinates for curve ids 0 to 2; null until Go generates a key or Gq or FD
		/// sets one, and cleared again by w().
		/// </summary>
		private byte[] publicX;
		private byte[] publicY;
		/// <summary>
		/// Curve parameters for the managed path; created on demand by EnsureCurve and replaced by
		/// the curve carried in the EcKeyParameters given to Gq.
		/// </summary>
		private EZM curve;
		/// <summary>
		/// Index 0 to 5, range-checked by Fw; InitializeCipher maps it to an HMAC name, with 5
		/// falling through to HMACRIPEMD160.
		/// </summary>
		private int hmacAlgorithm;
		/// <summary>
		/// Checked by FF to be 0 or 1; InitializeCipher picks 3DES for 0 and AES otherwise.
		/// </summary>
		private int encryptionAlgorithm;
		/// <summary>
		/// Extra bytes fed into the HMAC by ComputeMac after the ciphertext, on both encryption and
		/// decryption; null skips them.
		/// </summary>
		private byte[] macSharedInfo;
		/// <summary>
		/// Set to 0 by the constructor and not assigned anywhere else in this class, so
		/// InitializeCipher takes the cipher key from the front of the key material and the MAC key
		/// after it.
		/// </summary>
		private int keyOrder;
		/// <summary>
		/// Bytes carried between streaming calls: on encryption the tail shorter than one block, on
		/// decryption the held-back last block and MAC.
		/// </summary>
		private byte[] pendingData;
		/// <summary>
		/// Number of leading bytes a decryptor must collect as the sender's encoded point before
		/// any ciphertext; set by lC.
		/// </summary>
		private int ephemeralKeyLength;
		/// <summary>
		/// Settings shared by signing and encryption: signature format (J), key validation (i), KDF
		/// hash (cxr), KDF counter start (C), cofactor use (H), length-in-MAC (t), IV (E), and the
		/// EdDSA pair with g as the private key and l as the public key.
		/// </summary>
		private nFO.P settings;

		/// <summary>
		/// Each NCrypt import returns a status where 0 means success; callers hand any other status
		/// to CheckStatus, which throws.
		/// </summary>
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptCreatePersistedKey(IntPtr provider, out IntPtr key, string algorithm, string keyName, int legacyKeySpec, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSetProperty(IntPtr handle, string property, byte[] value, int size, uint flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptFinalizeKey(IntPtr key, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputSize, out int resultSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSignHash(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int resultSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptVerifySignature(IntPtr key, IntPtr paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameterList, out IntPtr key, byte[] data, int dataSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSecretAgreement(IntPtr privateKey, IntPtr publicKey, out IntPtr secret, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptDeriveKey(IntPtr secret, string kdf, ref ParameterList parameterList, byte[] derivedKey, int derivedKeySize, out int resultSize, int flags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptFreeObject(IntPtr handle);

		/// <summary>
		/// Returns the predefined EZM parameter set for ids 0 to 2 and null for any other id,
		/// including 3 and 4, which have no EZM set here.
		/// </summary>
		public static EZM Q(int curveId)
		{
			if (curveId == 0)
				return EZM.x;
			if (curveId == 1)
				return EZM.y;
			if (curveId == 2)
				return EZM.k;
			return null;
		}

		/// <summary>
		/// Inverse of Q: a curve matches only when all six parameter arrays equal those of a
		/// predefined set, and the sets are tried in the order 0, 1, 2.
		/// </summary>
		public static int C(EZM value)
		{
			if (BytesEqual(value.FieldPrime, EZM.x.FieldPrime) && BytesEqual(value.c, EZM.x.c) && BytesEqual(value.CurveCoefficientB, EZM.x.CurveCoefficientB) && BytesEqual(value.BasePointX, EZM.x.BasePointX) && BytesEqual(value.BasePointY, EZM.x.BasePointY) && BytesEqual(value.CurveOrder, EZM.x.CurveOrder))
				return 0;
			if (BytesEqual(value.FieldPrime, EZM.y.FieldPrime) && BytesEqual(value.c, EZM.y.c) && BytesEqual(value.CurveCoefficientB, EZM.y.CurveCoefficientB) && BytesEqual(value.BasePointX, EZM.y.BasePointX) && BytesEqual(value.BasePointY, EZM.y.BasePointY) && BytesEqual(value.CurveOrder, EZM.y.CurveOrder))
				return 1;
			if (BytesEqual(value.FieldPrime, EZM.k.FieldPrime) && BytesEqual(value.c, EZM.k.c) && BytesEqual(value.CurveCoefficientB, EZM.k.CurveCoefficientB) && BytesEqual(value.BasePointX, EZM.k.BasePointX) && BytesEqual(value.BasePointY, EZM.k.BasePointY) && BytesEqual(value.CurveOrder, EZM.k.CurveOrder))
				return 2;
			return t;
		}

		/// <summary>
		/// The same reference, including both null, counts as equal, and exactly one null counts as
		/// unequal; otherwise both arrays go through EZd.yG and ByteArrayBuilder.r gives the
		/// answer.
		/// </summary>
		private static bool BytesEqual(byte[] left, byte[] right)
		{
			if (left == right)
				return true;
			if (left == null || right == null)
				return false;
			return ByteArrayBuilder.r(EZd.yG(left), EZd.yG(right));
		}

		/// <summary>
		/// True for the five OID strings that u(string) maps to ids; any other string, fwa
		/// included, is unsupported.
		/// </summary>
		public static bool IsSupportedCurve(string oid)
		{
			return TextByteUtil.Be(oid, fwb) || TextByteUtil.Be(oid, fwc) || TextByteUtil.Be(oid, fwd) || TextByteUtil.Be(oid, fwe) || TextByteUtil.Be(oid, fwf);
		}

		/// <summary>
		/// OID-to-id map: fwb gives 0, fwc 1, fwd 2, fwe 3 and fwf 4; K is the inverse.
		/// </summary>
		public static int u(string oid)
		{
			if (TextByteUtil.Be(oid, fwb))
				return 0;
			if (TextByteUtil.Be(oid, fwc))
				return 1;
			if (TextByteUtil.Be(oid, fwd))
				return 2;
			if (TextByteUtil.Be(oid, fwe))
				return 3;
			if (TextByteUtil.Be(oid, fwf))
				return 4;
			return t;
		}

		/// <summary>
		/// Id-to-OID map matching u(string); unknown ids give an empty string rather than null.
		/// </summary>
		public static string K(int curveId)
		{
			if (curveId == 0)
				return fwb;
			if (curveId == 1)
				return fwc;
			if (curveId == 2)
				return fwd;
			if (curveId == 3)
				return fwe;
			if (curveId == 4)
				return fwf;
			return "";
		}

		/// <summary>
		/// Byte length of one coordinate or scalar for each id, used to pad key blobs and to split
		/// raw signatures; 66 follows from a 521-bit value, since (521 + 7) / 8 = 66.
		/// </summary>
		public static int a(int curveId)
		{
			if (curveId == 0)
				return 32;
			if (curveId == 1)
				return 48;
			if (curveId == 2)
				return 66;
			if (curveId == 3)
				return 32;
			if (curveId == 4)
				return 57;
			return t;
		}

		/// <summary>
		/// Builds an uncompressed point: byte 4, then pointX at offset 1, then pointY directly
		/// after it, so two 32-byte coordinates give 65 bytes. A request for compressed output
		/// throws.
		/// </summary>
		public static byte[] u(bool compressed, byte[] pointX, byte[] pointY)
		{
			byte[] point  =  new byte[pointX.Length + pointY.Length + 1];
			if (compressed)
			{
				throw new CodedException("Unsupported compressed point.");
			}
			point[0]  =  4;
			nFj.x<Array, Array>(pointX, 0, point, 1, pointX.Length, 618, 570);
			nFj.x<Array, Array>(pointY, 0, point, 1 + pointX.Length, pointY.Length, 670, 718);
			return point;
		}

		/// <summary>
		/// Splits an uncompressed point into the caller's pointX and pointY, which must already
		/// hold at least length bytes each. A single leading zero byte before the 4 prefix is
		/// skipped, and any other prefix throws.
		/// </summary>
		public static void B(byte[] point, ref byte[] pointX, ref byte[] pointY)
		{
			int offset  =  0;
			if (point[0] == 0)
			{
				offset++;
			}
			if (point[offset] == 4)
			{
				// length comes from the whole array, so integer division absorbs an extra leading
				// zero: 66 bytes with a zero in front give (66 - 1) / 2 = 32, the same as 65 bytes
				// without it.
				int length  =  (point.Length - 1) / 2;
				nFj.x<Array, Array>(point, offset + 1, pointX, 0, length, 93, 13);
				nFj.x<Array, Array>(point, offset + 1 + length, pointY, 0, length, 533, 581);
			}
			else
			{
				throw new CodedException("Unsupported compressed point.");
			}
		}

		/// <summary>
		/// Defaults: CNG path on (base.x), raw r and s signatures (settings.J), no key validation,
		/// SHA1 KDF hash, HMACSHA1, 3DES, PKCS7 padding, KDF counter starting at 0, and curve id 0.
		/// </summary>
		public EZO()
		{
			base.u  =  null;
			publicX  =  null;
			publicY  =  null;
			curve  =  null;
			settings.J  =  true;
			settings.i  =  false;
			base.s  =  false;
			settings.cxr  =  0;
			hmacAlgorithm  =  0;
			encryptionAlgorithm  =  0;
			base.o  =  PaddingMode.PKCS7;
			settings.C  =  0;
			settings.H  =  false;
			settings.t  =  false;
			keyOrder  =  0;
			settings.g  =  null;
			settings.l  =  null;
			base.U  =  false;
			base.F  =  EmptyBytes;
			fz  =  0;
			base.x  =  true;
		}

		/// <summary>
		/// Chooses the CNG path (true) or the managed path (false) for ECDSA and ECDH; the EdDSA
		/// methods never read it.
		/// </summary>
		public void D(bool value)
		{
			base.x  =  value;
		}

		public bool i()
		{
			return base.x;
		}

		/// <summary>
		/// When true, signatures are r and s concatenated. When false, SignHashCng and
		/// SignHashManaged hand r and s to EZd.yj instead, and SignHashManaged may adjust the hash
		/// against the order instead of shifting it.
		/// </summary>
		public void E(bool value)
		{
			settings.J  =  value;
		}

		/// <summary>
		/// Turns on the full key check in ValidateKey, and is passed to EZX.y when Fu validates an
		/// EdDSA pair.
		/// </summary>
		public void g(bool value)
		{
			settings.i  =  value;
		}

		public bool C()
		{
			return settings.i;
		}

		/// <summary>
		/// Starting counter for DeriveKdf: 0 starts at counter 0, and any other value starts at 1.
		/// </summary>
		public void T(int value)
		{
			settings.C  =  value;
		}

		/// <summary>
		/// Makes InitializeCipher ask P to apply the curve's YZ cofactor step to the private key
		/// before the shared point is computed.
		/// </summary>
		public void O(bool value)
		{
			settings.H  =  value;
		}

		/// <summary>
		/// KDF hash for the encryptor: 0 SHA1, 1 SHA224, 2 SHA256, 3 SHA384, 4 SHA512; anything
		/// else throws.
		/// </summary>
		public void Z(int value)
		{
			if (value < 0 || value > 4)
			{
				throw new CryptographicException("Invalid hash algorithm");
			}
			settings.cxr  =  value;
		}

		/// <summary>
		/// HMAC for the encryptor: 0 SHA1, 1 SHA224, 2 SHA256, 3 SHA384, 4 SHA512, 5 RIPEMD160.
		/// </summary>
		public void Fw(int value)
		{
			if (value < 0 || value > 5)
			{
				throw new CryptographicException("Invalid HMAC algorithm");
			}
			hmacAlgorithm  =  value;
		}

		/// <summary>
		/// Only 0 (3DES with a 192-bit key) and 1 (AES with a 128-bit key) pass the range check.
		/// </summary>
		public void FF(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new CryptographicException("Invalid encryption algorithm");
			}
			encryptionAlgorithm  =  value;
		}

		/// <summary>
		/// IV for the symmetric cipher; null or empty makes InitializeCipher use a new zero-filled
		/// array of the cipher's block size.
		/// </summary>
		public void FR(byte[] value)
		{
			settings.E  =  value;
		}

		/// <summary>
		/// Shared info that DeriveKdf hashes after the secret and counter in every block.
		/// </summary>
		public void FQ(byte[] value)
		{
			base.E  =  value;
		}

		public void FC(byte[] value)
		{
			macSharedInfo  =  value;
		}

		/// <summary>
		/// When true, InitializeCipher puts the encoded ephemeral key in front of the shared secret
		/// before the KDF, and ComputeMac appends the bit length of macSharedInfo.
		/// </summary>
		public void Fj(bool value)
		{
			settings.t  =  value;
		}

		/// <summary>
		/// Sets the curve id. Managed code picks up the change through EnsureCurve, and ids 3 and 4
		/// route signing and verification to the EdDSA methods.
		/// </summary>
		public void Fh(int value)
		{
			fz  =  value;
		}

		public int GetCurve()
		{
			return fz;
		}

		public bool D()
		{
			return base.U;
		}

		/// <summary>
		/// Flag that, when true, makes RQ and D use the EZX calls taking a true argument together
		/// with base.F, ahead of every other variant.
		/// </summary>
		public void FY(bool value)
		{
			base.U  =  value;
		}

		public byte[] B()
		{
			return base.F;
		}

		/// <summary>
		/// Bytes passed to the EdDSA calls in RQ and D; for 32-byte keys, a non-empty value selects
		/// a different EZX overload than an empty one.
		/// </summary>
		public void FN(byte[] value)
		{
			base.F  =  value;
		}

		/// <summary>
		/// Returns the key as EcKeyParameters, generating a pair first if none exists. For ids 0 to
		/// 2, a missing public key triggers GenerateKeyCng or GenerateKeyPair depending on base.x.
		/// The private scalar is included only on request, and the result carries the curve id but
		/// not the curve object.
		/// </summary>
		public override EcKeyParameters Go(bool includePrivate)
		{
			if (fz == 3 || fz == 4)
			{
				return this.FM(includePrivate);
			}
			if (publicX == null)
			{
				if (base.x)
				{
					this.GenerateKeyCng();
				}
				else
				{
					EcKeyParameters generated  =  new EcKeyParameters();
					generated.K  =  fz;
					GenerateKeyPair(generated);
					publicX  =  generated.t;
					publicY  =  generated.M;
					base.u  =  generated.j;
					curve  =  generated.R;
				}
			}
			EcKeyParameters parameters  =  new EcKeyParameters();
			parameters.K  =  fz;
			parameters.t  =  publicX;
			parameters.M  =  publicY;
			if (includePrivate)
			{
				parameters.j  =  base.u;
			}
			return parameters;
		}

		/// <summary>
		/// Loads a key. The branch follows the current fz, before parameters.K replaces it. Ids 3
		/// and 4 go to Fu. Otherwise both coordinates must be present and give nonzero from yP, a
		/// missing private part clears base.u, and fz and curve are taken from the parameters.
		/// </summary>
		public override void Gq(EcKeyParameters parameters)
		{
			if (fz == 3 || fz == 4)
			{
				this.Fu(parameters);
			}
			else
			{
				bool valid  =  parameters.t != null && new Asn1Codec.BigNumber(1, parameters.t).yP() != 0 && (parameters.M != null && new Asn1Codec.BigNumber(1, parameters.M).yP() != 0);
				if (!valid)
				{
					throw new CryptographicException("Specified ECC parameters are invalid.");
				}
				publicX  =  new byte[parameters.t.Length];
				nFj.x<Array, Array>(parameters.t, 0, publicX, 0, publicX.Length, 101, 53);
				publicY  =  new byte[parameters.M.Length];
				nFj.x<Array, Array>(parameters.M, 0, publicY, 0, publicY.Length, 948, 996);
				if (parameters.j != null)
				{
					base.u  =  new byte[parameters.j.Length];
					nFj.x<Array, Array>(parameters.j, 0, base.u, 0, base.u.Length, 339, 259);
				}
				else
				{
					base.u  =  null;
				}
				fz  =  parameters.K;
				curve  =  parameters.R;
			}
		}

		/// <summary>
		/// EdDSA key pair for ids 3 and 4. A stored private key with no public key gets its public
		/// key from EZX.y. With neither present, a new pair is created: 32 bytes through EZX.g for
		/// id 3, or 57 bytes through EZX.C for id 4. Generated keys stay in settings and are reused
		/// by later calls.
		/// </summary>
		public EcKeyParameters FM(bool includePrivate)
		{
			if (fz != 3 && fz != 4)
			{
				throw new CryptographicException("Invalid Curve.");
			}
			bool isEd25519  =  fz == 3;
			if (settings.l == null && settings.g != null)
			{
				settings.l  =  EZX.y(settings.g);
			}
			else if (settings.l == null && settings.g == null)
			{
				if (isEd25519)
				{
					settings.l  =  new byte[32];
					settings.g  =  new byte[32];
					EZX.g(settings.l, settings.g);
				}
				else
				{
					settings.l  =  new byte[57];
					settings.g  =  new byte[57];
					EZX.C(settings.l, settings.g);
				}
			}
			EcKeyParameters parameters  =  new EcKeyParameters();
			parameters.x  =  settings.l;
			if (includePrivate)
			{
				parameters.P  =  settings.g;
			}
			return parameters;
		}

		/// <summary>
		/// Validates and stores an EdDSA pair, deriving the public key when only the private key is
		/// given. The id is then set from the public key length: 32 bytes give 3, and any other
		/// length gives 4.
		/// </summary>
		public void Fu(EcKeyParameters parameters)
		{
			if (!EZX.y(parameters.x, parameters.P, settings.i))
			{
				throw new CryptographicException("Specified EdDSA parameters are invalid.");
			}
			settings.g  =  parameters.P;
			settings.l  =  parameters.x;
			if (settings.g != null && settings.l == null)
			{
				settings.l  =  EZX.y(settings.g);
			}
			fz  =  settings.l.Length == 32 ? 3 : 4;
		}

		/// <summary>
		/// Resolves hashAlgorithm through GetHashAlgorithm, hashes data with it through
		/// ComputeHashProxy.t and signs the digest through Fa.
		/// </summary>
		public byte[] SignData(byte[] data, object hashAlgorithm)
		{
			HashAlgorithm hash  =  GetHashAlgorithm(hashAlgorithm);
			return this.Fa(ComputeHashProxy.t<HashAlgorithm>(hash, data, 624, 614));
		}

		/// <summary>
		/// Signs data hashed with REH; i(byte[], byte[]) is the matching verifier.
		/// </summary>
		public byte[] FK(byte[] data)
		{
			REH hash  =  new REH();
			return this.Fa(ComputeHashProxy.t<HashAlgorithm>(hash, data, 887, 865));
		}

		public bool i(byte[] data, byte[] signature)
		{
			REH hash  =  new REH();
			return this.w(ComputeHashProxy.t<HashAlgorithm>(hash, data, 669, 651), signature);
		}

		/// <summary>
		/// Verifies data hashed with the caller's algorithm; on the CNG and managed paths a
		/// signature mismatch gives false rather than an exception.
		/// </summary>
		public bool E(byte[] data, byte[] signature, HashAlgorithm hash)
		{
			return this.w(ComputeHashProxy.t<HashAlgorithm>(hash, data, 720, 710), signature);
		}

		/// <summary>
		/// Signs a digest. For ids 3 and 4, the argument goes to RQ as the message bytes, before
		/// the null check. For other ids, the public point and private scalar must be set, and
		/// base.x picks CNG or managed.
		/// </summary>
		public byte[] Fa(byte[] hash)
		{
			if (IsEdwardsCurve())
			{
				return this.RQ(hash);
			}
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (publicX == null || publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (base.u == null)
			{
				throw new CryptographicException("Cannot sign without a private key.");
			}
			if (base.x)
			{
				return SignHashCng(hash);
			}
			return this.SignHashManaged(hash);
		}

		/// <summary>
		/// Verifies a digest against a signature with the same routing as Fa; the EdDSA branch is
		/// taken before the null checks.
		/// </summary>
		public bool w(byte[] hash, byte[] signature)
		{
			if (IsEdwardsCurve())
			{
				return D(hash, signature);
			}
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (publicX == null || publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (base.x)
			{
				return this.VerifyHashCng(hash, signature);
			}
			return this.VerifyHashManaged(hash, signature);
		}

		/// <summary>
		/// ECDH with a KDF: kdf 0 to 6 selects the CNG HASH KDF, 7 to 11 HMAC and 12 TLS_PRF, with
		/// the hash name from GetKdfHashName. The managed path uses the same numbering through
		/// CreateHashAlgorithm and TlsPrf.
		/// </summary>
		public byte[] y(EcKeyParameters otherKey, int kdf, byte[] label, byte[] seed, byte[] hmacKey)
		{
			if (base.x)
			{
				string kdfName  =  fwg;
				if (kdf >= 7 && kdf <= 11)
				{
					kdfName  =  F;
				}
				else if (kdf == 12)
				{
					kdfName  =  R;
				}
				return this.DeriveKeyCng(otherKey, kdfName, kdf, label, seed, hmacKey);
			}
			return this.DeriveKeyManaged(otherKey, kdf, label, seed, hmacKey);
		}

		/// <summary>
		/// ECDH with the SP 800-56A concatenation KDF; algorithmId, partyUInfo and partyVInfo are
		/// required, and the supplementary fields are optional.
		/// </summary>
		public byte[] U(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			if (base.x)
			{
				return this.DeriveConcatKeyCng(otherKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			}
			return this.DeriveConcatKeyManaged(otherKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
		}

		/// <summary>
		/// Hash name for the CNG KDF buffer, with the plain and HMAC ids sharing a name. kdf 12
		/// gets an empty name because the two-slot TLS_PRF buffer array in DeriveKeyCng has no
		/// hash-name slot.
		/// </summary>
		private static string GetKdfHashName(int kdf)
		{
			switch (kdf)
			{
				case 0:
				case 7:
					return "SHA1";
				case 1:
				case 8:
					return "SHA256";
				case 2:
				case 9:
					return "SHA384";
				case 3:
				case 10:
					return "SHA512";
				case 4:
					return "MD2";
				case 5:
					return "MD4";
				case 6:
				case 11:
					return "MD5";
				case 12:
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// Preconditions shared by all agreement paths: a full local key pair, and a peer public
		/// point with the same curve id.
		/// </summary>
		private void CheckAgreementKeys(EcKeyParameters otherKey)
		{
			if (publicX == null || publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (base.u == null)
			{
				throw new CryptographicException("Cannot compute agreement without a private key.");
			}
			if (otherKey == null || otherKey.t == null || otherKey.M == null)
			{
				throw new CryptographicException("ECDH public key not set.");
			}
			if (fz != otherKey.K)
			{
				throw new CryptographicException("This operation must be performed with the same curve.");
			}
		}

		/// <summary>
		/// Builds an NCrypt parameter list for the chosen KDF, runs the secret agreement, and
		/// derives the key with two NCryptDeriveKey calls: one with a null buffer to learn the
		/// size, then one to fill it.
		/// </summary>
		private byte[] DeriveKeyCng(EcKeyParameters otherKey, string kdfName, int kdf, byte[] label, byte[] seed, byte[] hmacKey)
		{
			CheckAgreementKeys(otherKey);
			// TLS_PRF needs a non-empty label and a 64-byte seed. The length check below can read
			// seed.Length because this check has already rejected a null seed.
			if (FRC.F<string, string>(kdfName, R, 130, 187) && !(label != null && seed != null && seed.Length != 0 && label.Length != 0))
			{
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}
			if (FRC.F<string, string>(kdfName, R, 335, 374) && seed.Length != 64)
			{
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}
			if (FRC.F<string, string>(kdfName, R, 379, 322) && !(label != null && label.Length > 0))
			{
				throw new CryptographicException("TLSLabel must be specified.");
			}
			string hashName  =  GetKdfHashName(kdf);
			byte[] derived  =  null;
			uint status  =  0;
			IntPtr secret  =  IntPtr.Zero;
			IntPtr labelPtr  =  IntPtr.Zero;
			IntPtr seedPtr  =  IntPtr.Zero;
			IntPtr hmacKeyPtr  =  IntPtr.Zero;
			GCHandle pinned  =  default(GCHandle);
			try
			{
				secret  =  CreateSecretAgreement(otherKey);
				// Array sizes match the buffers added below: HASH takes hash name, label and seed
				// (3), HMAC adds the HMAC key (4), and TLS_PRF takes only label and seed (2).
				ParameterBuffer[] buffers;
				if (FRC.F<string, string>(kdfName, fwg, 604, 613))
				{
					buffers  =  new ParameterBuffer[3];
				}
				else if (FRC.F<string, string>(kdfName, F, 116, 77))
				{
					buffers  =  new ParameterBuffer[4];
				}
				else
				{
					buffers  =  new ParameterBuffer[2];
				}
				int index  =  0;
				if (StringEqualityProxy.N<string, string>(kdfName, R, 1010, 963))
				{
					buffers[index].Type  =  fl;
					// The size is (n + 1) * 2 bytes, with n from aR.h on hashName, which is the
					// layout of a UTF-16 string plus terminator.
					buffers[index].Size  =  (aR.h<string>(hashName, 'ɸ', 'ȝ') + 1) * 2;
					buffers[index].Data  =  RZH.y<string>(hashName, 953, '\u0381');
					index++;
				}
				if (FRC.F<string, string>(kdfName, F, 701, 644))
				{
					buffers[index].Type  =  fj;
					buffers[index].Size  =  hmacKey == null ? 0 : hmacKey.Length;
					if (hmacKey != null && hmacKey.Length > 0)
					{
						hmacKeyPtr  =  Fgu.B(hmacKey.Length, 938, 921);
						ContentEncryptionAlgorithmIdentifier.t(hmacKey, 0, hmacKeyPtr, hmacKey.Length, 405, 'ƺ');
					}
					buffers[index].Data  =  hmacKeyPtr;
					index++;
				}
				// For HASH and HMAC, the label is sent as buffer type 1 and the seed as type 2,
				// which the CNG KDF constants define as bytes prepended and appended to the
				// secret. TLS_PRF uses types 4 and 5, the TLS label and seed. A null or empty
				// input sends size 0 and a zero pointer.
				buffers[index].Type  =  FRC.F<string, string>(kdfName, R, 251, 194) ? fK : fa;
				buffers[index].Size  =  label == null ? 0 : label.Length;
				if (label != null && label.Length > 0)
				{
					labelPtr  =  Fgu.B(label.Length, 695, 644);
					ContentEncryptionAlgorithmIdentifier.t(label, 0, labelPtr, label.Length, 763, '˔');
				}
				buffers[index].Data  =  labelPtr;
				index++;
				buffers[index].Type  =  FRC.F<string, string>(kdfName, R, 963, 1018) ? fc : fI;
				buffers[index].Size  =  seed == null ? 0 : seed.Length;
				if (seed != null && seed.Length > 0)
				{
					seedPtr  =  Fgu.B(seed.Length, 111, 92);
					ContentEncryptionAlgorithmIdentifier.t(seed, 0, seedPtr, seed.Length, 515, 'Ȭ');
				}
				buffers[index].Data  =  seedPtr;
				index++;
				// The struct array is pinned so the pointer stored in parameterList.Buffers stays
				// valid while NCrypt reads it; the finally block releases the pin.
				pinned  =  RnE.j<object>(buffers, GCHandleType.Pinned, 487, 504);
				ParameterList parameterList  =  default(ParameterList);
				// Count is the full array length, so every slot allocated above must have been
				// filled.
				parameterList.Count  =  buffers.Length;
				parameterList.Buffers  =  FEQ.f<Array>(buffers, 0, 864, 797);
				parameterList.Version  =  0;
				int size  =  0;
				status  =  NCryptDeriveKey(secret, kdfName, ref parameterList, null, 0, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				derived  =  new byte[size];
				status  =  NCryptDeriveKey(secret, kdfName, ref parameterList, derived, derived.Length, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
			}
			finally
			{
				// Unmanaged copies and the pin are released whether or not derivation succeeded;
				// the secret handle from CreateSecretAgreement is owned here and freed last.
				if (FBB.K(seedPtr, IntPtr.Zero, 413, 'ǌ'))
				{
					Marshal.FreeHGlobal(seedPtr);
				}
				if (labelPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(labelPtr);
				}
				if (hmacKeyPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(hmacKeyPtr);
				}
				if (pinned.IsAllocated)
				{
					pinned.Free();
				}
				this.FreeHandle(ref secret);
			}
			return derived;
		}

		/// <summary>
		/// Same two-call pattern as DeriveKeyCng, for the SP800_56A_CONCAT KDF. The three required
		/// fields fill slots 0 to 2, the optional ones are added only when non-empty, and Count
		/// comes from index so unused slots are not passed.
		/// </summary>
		private byte[] DeriveConcatKeyCng(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			CheckAgreementKeys(otherKey);
			if (!(algorithmId != null && algorithmId.Length > 0))
			{
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (!(partyUInfo != null && partyUInfo.Length > 0))
			{
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (!(partyVInfo != null && partyVInfo.Length > 0))
			{
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			IntPtr secret  =  IntPtr.Zero;
			IntPtr algorithmIdPtr  =  IntPtr.Zero;
			IntPtr partyUInfoPtr  =  IntPtr.Zero;
			IntPtr partyVInfoPtr  =  IntPtr.Zero;
			IntPtr suppPubInfoPtr  =  IntPtr.Zero;
			IntPtr suppPrivInfoPtr  =  IntPtr.Zero;
			byte[] derived  =  null;
			uint status  =  0;
			ParameterBuffer[] buffers  =  new ParameterBuffer[5];
			GCHandle pinned  =  default(GCHandle);
			int index  =  0;
			try
			{
				secret  =  CreateSecretAgreement(otherKey);
				algorithmIdPtr  =  Fgu.B(algorithmId.Length, 813, 798);
				ContentEncryptionAlgorithmIdentifier.t(algorithmId, 0, algorithmIdPtr, algorithmId.Length, 679, 'ʈ');
				buffers[index].Type  =  fu;
				buffers[index].Size  =  algorithmId.Length;
				buffers[index].Data  =  algorithmIdPtr;
				index++;
				partyUInfoPtr  =  Fgu.B(partyUInfo.Length, 172, 159);
				ContentEncryptionAlgorithmIdentifier.t(partyUInfo, 0, partyUInfoPtr, partyUInfo.Length, 950, 'Ι');
				buffers[index].Type  =  fn;
				buffers[index].Size  =  partyUInfo.Length;
				buffers[index].Data  =  partyUInfoPtr;
				index++;
				partyVInfoPtr  =  Fgu.B(partyVInfo.Length, 876, 863);
				ContentEncryptionAlgorithmIdentifier.t(partyVInfo, 0, partyVInfoPtr, partyVInfo.Length, 624, 'ɟ');
				buffers[index].Type  =  fs;
				buffers[index].Size  =  partyVInfo.Length;
				buffers[index].Data  =  partyVInfoPtr;
				index++;
				if (suppPubInfo != null && suppPubInfo.Length > 0)
				{
					suppPubInfoPtr  =  Fgu.B(suppPubInfo.Length, 394, 441);
					ContentEncryptionAlgorithmIdentifier.t(suppPubInfo, 0, suppPubInfoPtr, suppPubInfo.Length, 987, 'ϴ');
					buffers[index].Type  =  fM;
					buffers[index].Size  =  suppPubInfo.Length;
					buffers[index].Data  =  suppPubInfoPtr;
					index++;
				}
				if (suppPrivInfo != null && suppPrivInfo.Length > 0)
				{
					suppPrivInfoPtr  =  Fgu.B(suppPrivInfo.Length, 502, 453);
					ContentEncryptionAlgorithmIdentifier.t(suppPrivInfo, 0, suppPrivInfoPtr, suppPrivInfo.Length, 5, '*');
					buffers[index].Type  =  fQ;
					buffers[index].Size  =  suppPrivInfo.Length;
					buffers[index].Data  =  suppPrivInfoPtr;
					index++;
				}
				pinned  =  RnE.j<object>(buffers, GCHandleType.Pinned, 281, 262);
				ParameterList parameterList  =  default(ParameterList);
				parameterList.Count  =  index;
				parameterList.Buffers  =  FEQ.f<Array>(buffers, 0, 686, 723);
				parameterList.Version  =  0;
				int size  =  0;
				status  =  NCryptDeriveKey(secret, fwh, ref parameterList, null, 0, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				derived  =  new byte[size];
				status  =  NCryptDeriveKey(secret, fwh, ref parameterList, derived, derived.Length, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
			}
			finally
			{
				if (algorithmIdPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(algorithmIdPtr);
				}
				if (partyUInfoPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(partyUInfoPtr);
				}
				if (partyVInfoPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(partyVInfoPtr);
				}
				if (FBB.K(suppPubInfoPtr, IntPtr.Zero, 540, 'ɍ'))
				{
					RuB.T(suppPubInfoPtr, 'Ɠ', 395);
				}
				if (suppPrivInfoPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(suppPrivInfoPtr);
				}
				if (pinned.IsAllocated)
				{
					pinned.Free();
				}
				this.FreeHandle(ref secret);
			}
			return derived;
		}

		/// <summary>
		/// Imports the local pair and the peer public key into one provider handle, which ImportKey
		/// opens on the first call and reuses on the second, then returns the secret handle. Key
		/// and provider handles are freed here, and the caller must free the returned secret.
		/// </summary>
		private IntPtr CreateSecretAgreement(EcKeyParameters otherKey)
		{
			IntPtr secret  =  IntPtr.Zero;
			IntPtr privateKey  =  IntPtr.Zero;
			IntPtr publicKey  =  IntPtr.Zero;
			IntPtr provider  =  IntPtr.Zero;
			try
			{
				// Both imports use forAgreement so the blobs carry the agreement header; only the
				// local key includes the private scalar.
				ImportKey(publicX, publicY, base.u, true, true, ref privateKey, ref provider);
				ImportKey(otherKey.t, otherKey.M, null, false, true, ref publicKey, ref provider);
				uint status  =  NCryptSecretAgreement(privateKey, publicKey, out secret, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				return secret;
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref publicKey);
				this.FreeHandle(ref privateKey);
			}
		}

		/// <summary>
		/// Reads an exported CNG ECC blob into publicX, publicY and, for private blobs, base.u. The
		/// first 8 bytes are a header, and the parity of blob[3] decides whether two or three equal
		/// parts follow. A private 104-byte blob gives (104 - 8) / 3 = 32; a length under 32 is
		/// rejected.
		/// </summary>
		public void FD(byte[] blob)
		{
			bool isPrivate  =  blob[3] % 2 == 0;
			int parts  =  isPrivate ? 3 : 2;
			int length  =  (blob.Length - 8) / parts;
			if (length < 32)
			{
				throw new CodedException("Invalid CNGKey");
			}
			publicX  =  new byte[length];
			publicY  =  new byte[length];
			int offset  =  8;
			nFj.x<Array, Array>(blob, offset, publicX, 0, publicX.Length, 52, 100);
			offset += length;
			nFj.x<Array, Array>(blob, offset, publicY, 0, publicY.Length, 469, 389);
			if (isPrivate)
			{
				base.u  =  new byte[length];
				offset += length;
				Array.Copy(blob, offset, base.u, 0, base.u.Length);
			}
		}

		/// <summary>
		/// Exports the stored key as a CNG ECC blob; with no public key it returns the shared empty
		/// array.
		/// </summary>
		public byte[] u(bool includePrivate, bool forAgreement)
		{
			if (publicX != null && publicX.Length > 0)
			{
				return BuildKeyBlob(publicX, publicY, base.u, includePrivate, forAgreement);
			}
			return EmptyBytes;
		}

		/// <summary>
		/// Forgets both the ECDSA/ECDH key and the EdDSA pair, so the next Go or FM generates new
		/// keys; fz and all settings stay as they are.
		/// </summary>
		public void w()
		{
			publicX  =  null;
			publicY  =  null;
			base.u  =  null;
			settings.l  =  null;
			settings.g  =  null;
		}

		/// <summary>
		/// Builds the CNG ECC key blob from parts passed to Riw.Fz in order: the text EC, K for
		/// agreement or S for signing, a digit 1 to 6 chosen by curve id and private flag, the size
		/// a(fz) through TextByteUtil.Br, then X, Y and optionally the scalar, each fitted by O.
		/// For id 0 with a private key this gives ECS2 or ECK2 and size 32. Ids outside 0 to 2
		/// throw.
		/// </summary>
		private byte[] BuildKeyBlob(byte[] pointX, byte[] pointY, byte[] privateKey, bool includePrivate, bool forAgreement)
		{
			Riw blob  =  new Riw();
			blob.Fz("EC");
			blob.Fz(forAgreement ? 'K' : 'S');
			int size  =  a(fz);
			if (fz == 0)
			{
				blob.Fz(includePrivate ? "2" : "1");
			}
			else if (fz == 1)
			{
				blob.Fz(includePrivate ? "4" : "3");
			}
			else if (fz == 2)
			{
				blob.Fz(includePrivate ? "6" : "5");
			}
			else
			{
				throw new CodedException(702, "Not supported curve.");
			}
			blob.Fz(TextByteUtil.Br(size, 4));
			blob.Fz(O(pointX, size));
			blob.Fz(O(pointY, size));
			if (includePrivate)
			{
				blob.Fz(O(privateKey, size));
			}
			return blob.D() as byte[];
		}

		/// <summary>
		/// Fits a value to size bytes. A null value or one of exactly size bytes is returned as it
		/// is. A shorter value gets zero bytes in front, so 31 bytes become 32 with one leading
		/// zero.
		/// </summary>
		public static byte[] O(byte[] value, int size)
		{
			if (value == null || value.Length == size)
			{
				return value;
			}
			if (value.Length < size)
			{
				ByteArrayBuilder padded  =  new ByteArrayBuilder();
				while (padded.X() + value.Length < size)
				{
					padded.r((byte)0);
				}
				padded.m(value);
				return padded.D() as byte[];
			}
			// A longer value goes through EZd.yG while its first byte is zero and it is still too
			// long, so a nonzero leading byte leaves it longer than size.
			while (value.Length > 0 && value[0] == 0 && value.Length > size)
			{
				value  =  EZd.yG(value);
			}
			return value;
		}

		/// <summary>
		/// CNG algorithm name for ids 0 to 2; other ids give an empty string.
		/// </summary>
		private string GetCngAlgorithmName()
		{
			if (fz == 0)
				return P256AlgorithmName;
			if (fz == 1)
				return P384AlgorithmName;
			if (fz == 2)
				return P521AlgorithmName;
			return "";
		}

		/// <summary>
		/// Opens the storage provider only while the handle is still zero, so several ImportKey
		/// calls in one operation share a single provider.
		/// </summary>
		private void OpenProvider(ref IntPtr provider)
		{
			if (provider.Equals(IntPtr.Zero))
			{
				uint status  =  NCryptOpenStorageProvider(out provider, StorageProviderName, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
			}
		}

		/// <summary>
		/// Turns a nonzero NCrypt status into a CodedException: three known statuses get fixed
		/// messages, and any other status is appended to the 0x prefix as text from En.h.
		/// </summary>
		private void CheckStatus(uint status)
		{
			if (status == 0)
			{
				return;
			}
			if (status == 0x80090026u)
			{
				throw new CodedException("Inner Error: The supplied handle is invalid.");
			}
			if (status == 0x80090028u || status == 0x80090029u)
			{
				throw new CodedException("Inner Error: The buffer supplied to a function was too small.");
			}
			if (status == 0x80090027u)
			{
				throw new CodedException("Inner Error: The parameter is incorrect.");
			}
			throw new CodedException(TwoPartConcatProxy.B<string, string>("Inner Error: 0x", En.h(status, 16, 701, '˘'), 'T', 68));
		}

		/// <summary>
		/// Signs with CNG by importing the key as a signing blob and calling NCryptSignHash twice,
		/// first for the size and then for the signature.
		/// </summary>
		private byte[] SignHashCng(byte[] hash)
		{
			byte[] signature  =  null;
			IntPtr provider  =  IntPtr.Zero;
			IntPtr key  =  IntPtr.Zero;
			ImportKey(publicX, publicY, base.u, true, false, ref key, ref provider);
			try
			{
				int size  =  0;
				uint status  =  NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				signature  =  new byte[size];
				status  =  NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				// CNG yields r and s concatenated; when settings.J is false, EncodeSignature
				// splits them in half and re-encodes them.
				if (!settings.J)
				{
					signature  =  EncodeSignature(signature);
				}
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
			return signature;
		}

		/// <summary>
		/// Verifies with CNG. NormalizeSignature first turns an encoded signature into fixed-size r
		/// and s for the curve, and any nonzero status, a bad signature included, returns false
		/// instead of throwing.
		/// </summary>
		private bool VerifyHashCng(byte[] hash, byte[] signature)
		{
			signature  =  NormalizeSignature(signature, fz);
			IntPtr provider  =  IntPtr.Zero;
			IntPtr key  =  IntPtr.Zero;
			try
			{
				// includePrivate is false, so only the public blob is imported; base.u is passed
				// but not placed in the blob.
				ImportKey(publicX, publicY, base.u, false, false, ref key, ref provider);
				uint status  =  NCryptVerifySignature(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
				return status == 0;
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}

		/// <summary>
		/// Generates a key in the software provider with no key name and sets its export policy
		/// before finalizing, so that the finalized key can be exported. The key is then exported
		/// as ECCPRIVATEBLOB and loaded through FD. The NCrypt key handle is freed afterwards, and
		/// only the exported values are kept.
		/// </summary>
		private void GenerateKeyCng()
		{
			uint status  =  0;
			IntPtr provider  =  IntPtr.Zero;
			IntPtr key  =  IntPtr.Zero;
			try
			{
				OpenProvider(ref provider);
				status  =  NCryptCreatePersistedKey(provider, out key, GetCngAlgorithmName(), null, 0, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				byte[] policy  =  nOn.E(ExportPolicyValue, 801, '̙') as byte[];
				status  =  NCryptSetProperty(key, "Export Policy", policy, policy.Length, 0x80000000u);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				status  =  NCryptFinalizeKey(key, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
					return;
				}
				int size  =  0;
				status  =  NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				byte[] blob  =  new byte[size];
				status  =  NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out size, 0);
				if (status != 0)
				{
					this.CheckStatus(status);
				}
				FD(blob);
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}

		/// <summary>
		/// Builds the blob for the requested kind, opens the provider if needed, releases any key
		/// handle passed in, and imports the blob as ECCPRIVATEBLOB or ECCPUBLICBLOB to match
		/// includePrivate.
		/// </summary>
		private void ImportKey(byte[] pointX, byte[] pointY, byte[] privateKey, bool includePrivate, bool forAgreement, ref IntPtr key, ref IntPtr provider)
		{
			byte[] blob  =  BuildKeyBlob(pointX, pointY, privateKey, includePrivate, forAgreement);
			OpenProvider(ref provider);
			this.FreeHandle(ref key);
			uint status  =  NCryptImportKey(provider, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out key, blob, blob.Length, 0);
			if (status != 0)
			{
				this.CheckStatus(status);
			}
		}

		/// <summary>
		/// Frees an NCrypt handle and resets the variable to zero, so the finally blocks can run on
		/// handles that were never opened or already released.
		/// </summary>
		private void FreeHandle(ref IntPtr handle)
		{
			if (FBB.K(handle, IntPtr.Zero, 957, 'Ϭ'))
			{
				NCryptFreeObject(handle);
				handle  =  IntPtr.Zero;
			}
		}

		/// <summary>
		/// XML import ignores its input, and ToXmlString below always returns an empty string.
		/// </summary>
		public override void FromXmlString(string xml)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			return "";
		}

		public override string J
		{
			get
			{
				return "ECDsa";
			}
		}

		public override string N
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The finalizer and Dispose do no work; every NCrypt handle in this class is freed inside
		/// the operation that opened it.
		/// </summary>
		~EZO()
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Accepts a hash name, resolved by EZd.yW, or a HashAlgorithm instance; null and any other
		/// type throw.
		/// </summary>
		private static HashAlgorithm GetHashAlgorithm(object hashAlgorithm)
		{
			if (hashAlgorithm == null)
			{
				throw new ArgumentNullException("halg");
			}
			if (hashAlgorithm is string)
			{
				return EZd.yW((string)hashAlgorithm);
			}
			if (hashAlgorithm is HashAlgorithm)
			{
				return (HashAlgorithm)hashAlgorithm;
			}
			throw new ArgumentException("EC requires a hash.");
		}

		/// <summary>
		/// curve is reused across calls and reset through H only when its P() value no longer
		/// equals fz, so a curve change made with Fh takes effect on the next managed operation.
		/// </summary>
		private void EnsureCurve()
		{
			if (curve == null)
			{
				curve  =  new EZM();
			}
			if (curve.P() != fz)
			{
				curve.H(fz);
			}
		}

		/// <summary>
		/// The curve must exist and pass its own L() check; the key itself goes through X only when
		/// settings.i is true.
		/// </summary>
		private void ValidateKey()
		{
			if (!(curve != null && curve.L()))
			{
				throw new CryptographicException("Invalid curve parameters");
			}
			if (settings.i)
			{
				if (!X(curve, base.u, publicX, publicY))
				{
					throw new CryptographicException("The key is invalid");
				}
			}
		}

		/// <summary>
		/// Managed key generation for parameters.K. The private scalar is drawn against the curve
		/// order until it no longer passes Rnv.B. The public point then comes from the EZC routine
		/// for the field type, and all three values are written back as fixed-length byte arrays.
		/// </summary>
		private static void GenerateKeyPair(EcKeyParameters parameters)
		{
			if (parameters.R == null)
			{
				parameters.R  =  new EZM();
			}
			EZM keyCurve  =  parameters.R;
			if (keyCurve.P() != parameters.K)
			{
				keyCurve.H(parameters.K);
			}
			Rnv generatorX  =  new Rnv();
			Rnv generatorY  =  new Rnv();
			Rnv curveA  =  new Rnv();
			Rnv curveB  =  new Rnv();
			Rnv order  =  new Rnv();
			Rnv prime  =  new Rnv();
			Rnv privateKey  =  new Rnv();
			Rnv pointX  =  new Rnv();
			Rnv pointY  =  new Rnv();
			Rnv random  =  new Rnv();
			Rnv.T(keyCurve.FieldPrime, 0, keyCurve.FieldPrime.Length, prime);
			Rnv.T(keyCurve.CurveOrder, 0, keyCurve.CurveOrder.Length, order);
			EZM.S(keyCurve.BasePointX, prime, ref generatorX);
			EZM.S(keyCurve.BasePointY, prime, ref generatorY);
			EZM.S(keyCurve.c, prime, ref curveA);
			EZM.S(keyCurve.CurveCoefficientB, prime, ref curveB);
			do
			{
				Rnv.y(random, order.N);
				Rnv.B(random, order, ref privateKey);
			}
			while (Rnv.B(privateKey));
			// Scalar length in bytes, rounding the order's bit length up: 521 bits give (521 + 7)
			// >> 3 = 66.
			int privateSize  =  EZM.L(keyCurve.CurveOrder) + 7 >> 3;
			int publicSize;
			if (keyCurve.Md == 24577)
			{
				publicSize  =  EZM.L(keyCurve.FieldPrime) + 7 >> 3;
				EZC.t(generatorX, generatorY, prime, curveA, privateKey, keyCurve.MF, ref pointX, ref pointY);
			}
			else if (keyCurve.Md == 24578)
			{
				// The second field type rounds with one bit less: a 257-bit value gives (257 + 6)
				// >> 3 = 32 here but 33 in the branch above.
				publicSize  =  EZM.L(keyCurve.FieldPrime) + 7 - 1 >> 3;
				EZC.h(generatorX, generatorY, curveA, curveB, prime, privateKey, keyCurve.MF, ref pointX, ref pointY);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			parameters.j  =  EZC.vv(privateKey, privateSize);
			parameters.t  =  EZC.vv(pointX, publicSize);
			parameters.M  =  EZC.vv(pointY, publicSize);
		}

		/// <summary>
		/// Managed ECDSA. It checks all curve and key arrays, validates the key and prepares the
		/// hash. It draws a nonce until r passes the loop check, derives s from nonceInverse,
		/// privateKey, r and the hash against the order, and emits r and s concatenated or through
		/// EZd.yj.
		/// </summary>
		private byte[] SignHashManaged(byte[] hash)
		{
			this.EnsureCurve();
			byte[] orderBytes  =  curve.CurveOrder;
			byte[] primeBytes  =  curve.FieldPrime;
			byte[] privateKeyBytes  =  base.u;
			byte[] curveABytes  =  curve.c;
			byte[] curveBBytes  =  curve.CurveCoefficientB;
			byte[] generatorXBytes  =  curve.BasePointX;
			byte[] generatorYBytes  =  curve.BasePointY;
			int fieldParameter  =  curve.MF;
			int fieldType  =  curve.Md;
			bool valid  =  orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && privateKeyBytes != null && privateKeyBytes.Length != 0 && curveABytes != null && curveABytes.Length != 0 && curveBBytes != null && curveBBytes.Length != 0 && generatorXBytes != null && generatorXBytes.Length != 0 && generatorYBytes != null && generatorYBytes.Length != 0;
			if (!valid)
			{
				throw new CryptographicException("Bad key material.");
			}
			this.ValidateKey();
			Rnv hashValue  =  new Rnv();
			Rnv generatorX  =  new Rnv();
			Rnv generatorY  =  new Rnv();
			Rnv curveA  =  new Rnv();
			Rnv curveB  =  new Rnv();
			Rnv order  =  new Rnv();
			Rnv prime  =  new Rnv();
			Rnv privateKey  =  new Rnv();
			Rnv signatureR  =  new Rnv();
			Rnv signatureS  =  new Rnv();
			Rnv pointX  =  new Rnv();
			Rnv pointY  =  new Rnv();
			Rnv nonce  =  new Rnv();
			Rnv nonceInverse  =  new Rnv();
			Rnv temp  =  new Rnv();
			Rnv.T(primeBytes, 0, primeBytes.Length, prime);
			Rnv.T(orderBytes, 0, orderBytes.Length, order);
			EZM.S(generatorXBytes, prime, ref generatorX);
			EZM.S(generatorYBytes, prime, ref generatorY);
			EZM.S(curveABytes, prime, ref curveA);
			EZM.S(curveBBytes, prime, ref curveB);
			int size  =  Rnv.yk(order) + 7 >> 3;
			Rnv.T(hash, 0, hash.Length, hashValue);
			Rnv.T(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);
			// With encoded output and base.s set, the hash is adjusted against order only when
			// Rnv.yy reports it. Otherwise it is shifted by the excess of hash bits over order
			// bits: a 64-byte hash with a 256-bit order gives (64 << 3) - 256 = 256, while a
			// 32-byte hash with a 521-bit order gives a negative shift and stays whole.
			if (!settings.J && base.s)
			{
				if (Rnv.yy(hashValue, order))
				{
					Rnv.B(hashValue, order, ref temp);
					Rnv.yF(ref hashValue, temp);
				}
			}
			else
			{
				int shift  =  (hash.Length << 3) - Rnv.yk(order);
				if (shift > 0)
				{
					Rnv.m(hashValue, shift);
				}
			}
			do
			{
				// (size + 3) >> 2 is size bytes rounded up to 4-byte units: 32 gives 8 and 66
				// gives 17.
				Rnv.y(nonce, size + 3 >> 2);
				Rnv.B(nonce, order, ref temp);
				if (Rnv.B(temp))
				{
					Rnv.a(temp, 1u, nonce);
				}
				else
				{
					Rnv.yF(ref nonce, temp);
				}
				if (fieldType == 24577)
				{
					EZC.t(generatorX, generatorY, prime, curveA, nonce, fieldParameter, ref pointX, ref pointY);
				}
				else if (fieldType == 24578)
				{
					EZC.h(generatorX, generatorY, curveA, curveB, prime, nonce, fieldParameter, ref pointX, ref pointY);
				}
				else
				{
					throw new CryptographicException("Unsupported field");
				}
				// The loop repeats while Rnv.B holds for r, drawing a fresh nonce each time.
				Rnv.B(pointX, order, ref signatureR);
			}
			while (Rnv.B(signatureR));
			Rnv.L(nonce, order, ref temp, ref nonceInverse);
			Rnv.m(privateKey, signatureR, ref pointY);
			Rnv.L(pointY, hashValue, pointX);
			Rnv.m(pointX, nonceInverse, ref pointY);
			Rnv.B(pointY, order, ref signatureS);
			byte[] rBytes  =  EZC.vv(signatureR, size);
			byte[] sBytes  =  EZC.vv(signatureS, size);
			byte[] signature;
			// r and s each have size bytes from EZC.vv, so a 32-byte order gives a 64-byte raw
			// signature.
			if (settings.J)
			{
				signature  =  new byte[rBytes.Length + sBytes.Length];
				nFj.x<Array, Array>(rBytes, 0, signature, 0, rBytes.Length, 541, 589);
				nFj.x<Array, Array>(sBytes, 0, signature, rBytes.Length, sBytes.Length, 165, 245);
			}
			else
			{
				signature  =  EZd.yj(rBytes, sBytes) as byte[];
			}
			return signature;
		}

		/// <summary>
		/// Managed ECDSA verification. EZd.ya splits an encoded signature. Otherwise the first
		/// a(fz) bytes are r and the rest are s, and a signature no longer than a(fz) returns
		/// false.
		/// </summary>
		private bool VerifyHashManaged(byte[] hash, byte[] signature)
		{
			this.EnsureCurve();
			this.ValidateKey();
			EuB parts  =  new EuB();
			bool isEncoded  =  EZd.ya(signature, parts);
			if (!isEncoded)
			{
				int partSize  =  a(fz);
				parts.y  =  new byte[partSize];
				nFj.x<Array, Array>(signature, 0, parts.y, 0, partSize, 544, 624);
				int rest  =  signature.Length - partSize;
				if (rest <= 0)
				{
					return false;
				}
				parts.D  =  new byte[rest];
				nFj.x<Array, Array>(signature, partSize, parts.D, 0, rest, 48, 96);
			}
			byte[] orderBytes  =  curve.CurveOrder;
			byte[] primeBytes  =  curve.FieldPrime;
			byte[] curveABytes  =  curve.c;
			byte[] curveBBytes  =  curve.CurveCoefficientB;
			byte[] generatorXBytes  =  curve.BasePointX;
			byte[] generatorYBytes  =  curve.BasePointY;
			byte[] keyX  =  publicX;
			byte[] keyY  =  publicY;
			int fieldParameter  =  curve.MF;
			int fieldType  =  curve.Md;
			bool valid  =  orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && curveABytes != null && curveABytes.Length != 0 && curveBBytes != null && curveBBytes.Length != 0 && generatorXBytes != null && generatorXBytes.Length != 0 && generatorYBytes != null && generatorYBytes.Length != 0 && keyX != null && keyX.Length != 0 && keyY != null && keyY.Length != 0;
			if (!valid)
			{
				throw new CryptographicException("Bad key material.");
			}
			Rnv hashValue  =  new Rnv();
			Rnv generatorX  =  new Rnv();
			Rnv generatorY  =  new Rnv();
			Rnv curveA  =  new Rnv();
			Rnv curveB  =  new Rnv();
			Rnv order  =  new Rnv();
			Rnv prime  =  new Rnv();
			Rnv publicPointX  =  new Rnv();
			Rnv publicPointY  =  new Rnv();
			Rnv signatureR  =  new Rnv();
			Rnv signatureS  =  new Rnv();
			Rnv sInverse  =  new Rnv();
			Rnv firstX  =  new Rnv();
			Rnv firstY  =  new Rnv();
			Rnv secondX  =  new Rnv();
			Rnv secondY  =  new Rnv();
			Rnv firstFactor  =  new Rnv();
			Rnv secondFactor  =  new Rnv();
			Rnv temp  =  new Rnv();
			Rnv.T(primeBytes, 0, primeBytes.Length, prime);
			Rnv.T(orderBytes, 0, orderBytes.Length, order);
			EZM.S(generatorXBytes, prime, ref generatorX);
			EZM.S(generatorYBytes, prime, ref generatorY);
			EZM.S(curveABytes, prime, ref curveA);
			EZM.S(curveBBytes, prime, ref curveB);
			// Public coordinates longer than the field's byte length fail verification instead of
			// being reduced.
			int fieldSize  =  Rnv.yk(prime) + 7 >> 3;
			if (keyX.Length > fieldSize || keyY.Length > fieldSize)
			{
				return false;
			}
			EZM.S(keyX, prime, ref publicPointX);
			EZM.S(keyY, prime, ref publicPointY);
			Rnv.T(hash, 0, hash.Length, hashValue);
			Rnv.T(parts.y, 0, parts.y.Length, signatureR);
			Rnv.T(parts.D, 0, parts.D.Length, signatureS);
			// The hash is prepared as in SignHashManaged, except that the choice follows whether
			// the signature was encoded rather than settings.J.
			if (isEncoded && base.s)
			{
				if (Rnv.yy(hashValue, order))
				{
					Rnv.B(hashValue, order, ref temp);
					Rnv.yF(ref hashValue, temp);
				}
			}
			else
			{
				int shift  =  (hash.Length << 3) - Rnv.yk(order);
				if (shift > 0)
				{
					Rnv.m(hashValue, shift);
				}
			}
			// r and s must be rejected by Rnv.yy against the order and by Rnv.B, or verification
			// fails at once.
			if (Rnv.yy(signatureR, order) || Rnv.yy(signatureS, order) || Rnv.B(signatureR) || Rnv.B(signatureS))
			{
				return false;
			}
			// firstFactor comes from sInverse with the hash and secondFactor from sInverse with r,
			// each passed through Rnv.B against the order. The two points they yield are then
			// joined into generatorX and generatorY, overwriting the base point values.
			Rnv.L(signatureS, order, ref temp, ref sInverse);
			Rnv.m(sInverse, hashValue, ref temp);
			Rnv.B(temp, order, ref firstFactor);
			Rnv.m(sInverse, signatureR, ref temp);
			Rnv.B(temp, order, ref secondFactor);
			if (fieldType == 24577)
			{
				EZC.t(generatorX, generatorY, prime, curveA, firstFactor, fieldParameter, ref firstX, ref firstY);
				EZC.t(publicPointX, publicPointY, prime, curveA, secondFactor, fieldParameter, ref secondX, ref secondY);
				EZC.W(firstX, firstY, secondX, secondY, prime, curveA, fieldParameter, ref generatorX, ref generatorY);
			}
			else if (fieldType == 24578)
			{
				EZC.h(generatorX, generatorY, curveA, curveB, prime, firstFactor, fieldParameter, ref firstX, ref firstY);
				EZC.h(publicPointX, publicPointY, curveA, curveB, prime, secondFactor, fieldParameter, ref secondX, ref secondY);
				EZC.r(firstX, firstY, secondX, secondY, curveA, prime, fieldParameter, ref generatorX, ref generatorY);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			// A result whose generatorX has N equal to 0 is rejected. Otherwise the signature
			// holds when that x, passed through Rnv.B against the order, matches r.
			if (generatorX.N == 0)
			{
				return false;
			}
			Rnv.B(generatorX, order, ref temp);
			return Rnv.yk(temp, signatureR);
		}

		/// <summary>
		/// Managed counterpart of the CNG KDF path: TLS_PRF inputs are checked first, then the
		/// local key, then the peer key, and P gives the raw shared secret. For kdf 12, TlsPrf
		/// produces 48 bytes. Otherwise the selected hash or HMAC covers label, secret and seed in
		/// that order, matching the prepend and append buffers of DeriveKeyCng.
		/// </summary>
		private byte[] DeriveKeyManaged(EcKeyParameters otherKey, int kdf, byte[] label, byte[] seed, byte[] hmacKey)
		{
			if (kdf == 12)
			{
				if (!(label != null && seed != null && seed.Length != 0 && label.Length != 0))
				{
					throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				}
				if (seed.Length != 64)
				{
					throw new CryptographicException("TLSSeed must be 64 bytes long.");
				}
				if (!(label != null && label.Length > 0))
				{
					throw new CryptographicException("TLSLabel must be specified.");
				}
			}
			this.EnsureCurve();
			this.ValidateKey();
			CheckAgreementKeys(otherKey);
			byte[] secret  =  P(base.u, otherKey, false);
			byte[] derived;
			if (kdf == 12)
			{
				derived  =  TlsPrf(secret, label, seed, 48);
			}
			else
			{
				// Any kdf value CreateHashAlgorithm does not list falls back to SHA1.
				HashAlgorithm hash  =  CreateHashAlgorithm(kdf);
				if (label == null)
				{
					label  =  EmptyBytes;
				}
				if (seed == null)
				{
					seed  =  EmptyBytes;
				}
				// Only the HMAC ids cast the hash to KeyedHashAlgorithm and hand it hmacKey
				// through Rkj.R.
				if (kdf >= 7 && kdf <= 11)
				{
					Rkj.R<KeyedHashAlgorithm>((KeyedHashAlgorithm)hash, hmacKey, 84, '\u007F');
				}
				ETd.W<HashAlgorithm>(hash, label, 0, label.Length, label, 0, 'ȉ', 524);
				ETd.W<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'œ', 342);
				RYO.l<HashAlgorithm>(hash, seed, 0, seed.Length, 'ͱ', 887);
				derived  =  EZd.yP(hash);
			}
			return derived;
		}

		/// <summary>
		/// Managed SP800_56A_CONCAT: otherInfo is algorithmId, partyUInfo, partyVInfo and the
		/// optional fields placed end to end, and ConcatKdf turns the shared secret into 32 bytes
		/// with SHA256.
		/// </summary>
		private byte[] DeriveConcatKeyManaged(EcKeyParameters otherKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			this.EnsureCurve();
			this.ValidateKey();
			CheckAgreementKeys(otherKey);
			if (!(algorithmId != null && algorithmId.Length > 0))
			{
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (!(partyUInfo != null && partyUInfo.Length > 0))
			{
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (!(partyVInfo != null && partyVInfo.Length > 0))
			{
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			byte[] secret  =  P(base.u, otherKey, false);
			// Null optional fields count as zero length; an empty non-null one adds nothing
			// either.
			int offset  =  algorithmId.Length + partyUInfo.Length + partyVInfo.Length + (suppPubInfo != null ? suppPubInfo.Length : 0) + (suppPrivInfo != null ? suppPrivInfo.Length : 0);
			byte[] otherInfo  =  new byte[offset];
			offset  =  0;
			nFj.x<Array, Array>(algorithmId, 0, otherInfo, offset, algorithmId.Length, 107, 59);
			offset += algorithmId.Length;
			nFj.x<Array, Array>(partyUInfo, 0, otherInfo, offset, partyUInfo.Length, 805, 885);
			offset += partyUInfo.Length;
			nFj.x<Array, Array>(partyVInfo, 0, otherInfo, offset, partyVInfo.Length, 647, 727);
			offset += partyVInfo.Length;
			if (suppPubInfo != null)
			{
				nFj.x<Array, Array>(suppPubInfo, 0, otherInfo, offset, suppPubInfo.Length, 217, 137);
				offset += suppPubInfo.Length;
			}
			if (suppPrivInfo != null)
			{
				nFj.x<Array, Array>(suppPrivInfo, 0, otherInfo, offset, suppPrivInfo.Length, 70, 22);
			}
			return ConcatKdf(secret, EZd.yW("SHA256"), 32, otherInfo);
		}

		/// <summary>
		/// Each block hashes the counter bytes from TextByteUtil.g, the secret and otherInfo, with
		/// the counter starting at 1, and fills the next hashSize bytes of result. blocks is length
		/// / hashSize but at least 1, so 32 bytes with SHA256 take one block.
		/// </summary>
		private static byte[] ConcatKdf(byte[] secret, HashAlgorithm hash, int length, byte[] otherInfo)
		{
			int hashSize  =  EZd.yF(hash) / 8;
			int blocks  =  length / hashSize;
			if (blocks < 1)
			{
				blocks  =  1;
			}
			byte[] result  =  new byte[length];
			if (otherInfo == null)
			{
				otherInfo  =  EmptyBytes;
			}
			for (int counter  =  1; counter <= blocks; counter++)
			{
				byte[] counterBytes  =  TextByteUtil.g(counter, 4);
				RSn.x<HashAlgorithm>(hash, 372, 256);
				ETd.W<HashAlgorithm>(hash, counterBytes, 0, counterBytes.Length, counterBytes, 0, 'Χ', 930);
				ETd.W<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'ȷ', 562);
				RYO.l<HashAlgorithm>(hash, otherInfo, 0, otherInfo.Length, 'Ê', 204);
				byte[] digest  =  EZd.yP(hash);
				nFj.x<Array, Array>(digest, 0, result, (counter - 1) * hashSize, hashSize, 505, 425);
			}
			return result;
		}

		/// <summary>
		/// Prefixes the seed with the label when one is given, then passes the secret, the combined
		/// bytes and the wanted length to RRR.C.
		/// </summary>
		private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			byte[] labelAndSeed  =  seed;
			if (label != null && label.Length > 0)
			{
				labelAndSeed  =  new byte[seed.Length + label.Length];
				nFj.x<Array, Array>(label, 0, labelAndSeed, 0, label.Length, 680, 760);
				nFj.x<Array, Array>(seed, 0, labelAndSeed, label.Length, seed.Length, 445, 493);
			}
			return RRR.C(secret, labelAndSeed, length);
		}

		/// <summary>
		/// Computes the shared x value from privateKeyBytes and the peer point in otherKey. It uses
		/// otherKey.R, or, when that is null, a new EZM set for otherKey.K that is also stored back
		/// into otherKey. The result is trimmed to the field's byte length.
		/// </summary>
		public static byte[] P(byte[] privateKeyBytes, EcKeyParameters otherKey, bool useCofactor)
		{
			if (otherKey.R == null)
			{
				otherKey.R  =  new EZM();
				otherKey.R.H(otherKey.K);
			}
			EZM keyCurve  =  otherKey.R;
			byte[] pointXBytes  =  otherKey.t;
			byte[] pointYBytes  =  otherKey.M;
			byte[] orderBytes  =  keyCurve.CurveOrder;
			byte[] primeBytes  =  keyCurve.FieldPrime;
			byte[] curveABytes  =  keyCurve.c;
			byte[] curveBBytes  =  keyCurve.CurveCoefficientB;
			int fieldParameter  =  keyCurve.MF;
			int fieldType  =  keyCurve.Md;
			Rnv pointX  =  new Rnv();
			Rnv pointY  =  new Rnv();
			Rnv curveA  =  new Rnv();
			Rnv curveB  =  new Rnv();
			Rnv order  =  new Rnv();
			Rnv prime  =  new Rnv();
			Rnv privateKey  =  new Rnv();
			Rnv sharedX  =  new Rnv();
			Rnv sharedY  =  new Rnv();
			Rnv.T(pointXBytes, 0, pointXBytes.Length, pointX);
			Rnv.T(pointYBytes, 0, pointYBytes.Length, pointY);
			Rnv.T(orderBytes, 0, orderBytes.Length, order);
			Rnv.T(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);
			Rnv.T(primeBytes, 0, primeBytes.Length, prime);
			Rnv.T(curveABytes, 0, curveABytes.Length, curveA);
			Rnv.T(curveBBytes, 0, curveBBytes.Length, curveB);
			// With useCofactor and YZ above 1, privateKey and its saved original go through Rnv.L
			// YZ - 1 times; YZ = 4 runs the loop three times.
			if (useCofactor && keyCurve.YZ > 1)
			{
				Rnv original  =  new Rnv();
				Rnv.yF(ref original, privateKey);
				for (int step  =  1; step < keyCurve.YZ; step++)
				{
					Rnv.L(privateKey, original, privateKey);
				}
			}
			if (fieldType == 24577)
			{
				EZC.t(pointX, pointY, prime, curveA, privateKey, fieldParameter, ref sharedX, ref sharedY);
			}
			else if (fieldType == 24578)
			{
				EZC.h(pointX, pointY, curveA, curveB, prime, privateKey, fieldParameter, ref sharedX, ref sharedY);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			// sharedX is first written out at four bytes per N unit; when that exceeds the field
			// size, only the last fieldSize bytes are kept, so 17 units give 68 bytes cut to 66
			// for a 521-bit field.
			int byteCount  =  sharedX.N * 4;
			byte[] shared  =  EZC.vv(sharedX, byteCount);
			int fieldSize  =  keyCurve.u();
			fieldSize  =  fieldSize + 7 >> 3;
			if (shared.Length > fieldSize)
			{
				byte[] trimmed  =  new byte[fieldSize];
				nFj.x<Array, Array>(shared, shared.Length - fieldSize, trimmed, 0, fieldSize, 617, 569);
				return trimmed;
			}
			return shared;
		}

		/// <summary>
		/// Hash for the managed KDF by kdf id, with HMAC variants for 7 to 11; unlisted ids fall
		/// back to SHA1.
		/// </summary>
		private static HashAlgorithm CreateHashAlgorithm(int kdf)
		{
			switch (kdf)
			{
				case 0:
					return EZd.yW("SHA1");
				case 7:
					return (HashAlgorithm)EZd.yj("HMACSHA1");
				case 1:
					return EZd.yW("SHA256");
				case 8:
					return (HashAlgorithm)EZd.yj("HMACSHA256");
				case 2:
					return EZd.yW("SHA384");
				case 9:
					return (HashAlgorithm)EZd.yj("HMACSHA384");
				case 3:
					return EZd.yW("SHA512");
				case 10:
					return (HashAlgorithm)EZd.yj("HMACSHA512");
				case 4:
					return EZd.yW("MD2");
				case 5:
					return EZd.yW("MD4");
				case 6:
					return EZd.yW("MD5");
				case 11:
					return (HashAlgorithm)EZd.yj("HMACMD5");
				default:
					return EZd.yW("SHA1");
			}
		}

		/// <summary>
		/// Starts encryption to this object's public key. A fresh ephemeral pair is generated on
		/// the same curve and its public point is encoded into base.r. InitializeCipher then
		/// derives cipher and MAC keys from the ephemeral private key and the stored public key.
		/// </summary>
		public void Q()
		{
			if (publicX == null || publicY == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			EcKeyParameters ephemeral  =  new EcKeyParameters();
			ephemeral.K  =  fz;
			GenerateKeyPair(ephemeral);
			EZM ephemeralCurve  =  ephemeral.R;
			base.r  =  EZM.w(ephemeral.t, ephemeral.M, ephemeralCurve, false, false);
			EcKeyParameters recipient  =  new EcKeyParameters();
			recipient.t  =  publicX;
			recipient.M  =  publicY;
			recipient.K  =  fz;
			InitializeCipher(ephemeral.j, recipient, base.r, true);
		}

		/// <summary>
		/// One-shot encryption whose output is the ephemeral key, the ciphertext and the MAC in
		/// that order. With a 65-byte key, a 20-byte MAC, 16-byte blocks and 100 bytes of data,
		/// size is 65 + 20 + 100 + 16 - 4 = 197, leaving 112 bytes for padded ciphertext.
		/// </summary>
		public byte[] FZ(byte[] data)
		{
			int total  =  data.Length;
			int remaining  =  total;
			int inputOffset  =  0;
			int outputOffset  =  0;
			this.Q();
			int macSize  =  EZd.yF(hmacEngine) / 8;
			int blockSize  =  EZd.yk(base.e);
			int keyLength  =  base.r.Length;
			int size  =  keyLength + macSize + total + blockSize - total % blockSize;
			byte[] output  =  new byte[size];
			while (remaining > 0)
			{
				// Data goes to g in chunks of at most 65536 bytes; the first chunk's output also
				// carries the ephemeral key.
				int count  =  MathMinProxy.j(65536, remaining, 603, 553);
				byte[] chunk  =  this.g(data, inputOffset, count);
				nFj.x<Array, Array>(chunk, 0, output, outputOffset, chunk.Length, 474, 394);
				outputOffset += chunk.Length;
				inputOffset += count;
				remaining -= count;
			}
			byte[] finalBlock  =  li();
			nFj.x<Array, Array>(finalBlock, 0, output, outputOffset, finalBlock.Length, 522, 602);
			return output;
		}

		/// <summary>
		/// One-shot decryption: lC resets state, i reads the ephemeral key and decrypts all but the
		/// last block and the MAC, and lN checks the MAC and returns the rest.
		/// </summary>
		public byte[] Rw(byte[] data)
		{
			lC();
			byte[] plain  =  this.i(data, 0, data.Length);
			byte[] last  =  lN();
			if (last == null || last.Length == 0)
			{
				return plain;
			}
			byte[] result  =  new byte[plain.Length + last.Length];
			nFj.x<Array, Array>(plain, 0, result, 0, plain.Length, 705, 657);
			nFj.x<Array, Array>(last, 0, result, plain.Length, last.Length, 860, 780);
			return result;
		}

		/// <summary>
		/// Streaming encryption step; if neither a cipher nor an HMAC exists yet, Q starts a new
		/// message. Only whole blocks are encrypted, leftover bytes wait in pendingData for the
		/// next call or li, and each ciphertext piece is fed to hmacEngine right after it is
		/// produced.
		/// </summary>
		public byte[] g(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			bool writeKey  =  false;
			if (base.e == null && hmacEngine == null)
			{
				this.Q();
			}
			// base.r still holding the ephemeral key marks the first output of a message; the key
			// is written once and then cleared.
			if (base.r != null)
			{
				writeKey  =  true;
			}
			int blockSize  =  EZd.yk(base.e);
			int pendingLength  =  pendingData == null ? 0 : pendingData.Length;
			int size;
			if (writeKey)
			{
				size  =  base.r.Length + count / blockSize * blockSize;
			}
			else
			{
				// With 5 bytes pending, 30 new bytes and 16-byte blocks, (30 + 5) / 16 * 16 = 32
				// bytes are output and 3 stay pending.
				size  =  (count + pendingLength) / blockSize * blockSize;
			}
			byte[] output  =  new byte[size];
			int outputOffset  =  0;
			if (writeKey)
			{
				nFj.x<Array, Array>(base.r, 0, output, outputOffset, base.r.Length, 758, 678);
				outputOffset += base.r.Length;
				base.r  =  null;
			}
			byte[] input;
			int inputOffset;
			int inputLength;
			if (pendingLength > 0)
			{
				inputLength  =  pendingLength + count;
				inputOffset  =  0;
				input  =  new byte[inputLength];
				nFj.x<Array, Array>(pendingData, 0, input, 0, pendingLength, 371, 291);
				nFj.x<Array, Array>(data, offset, input, pendingLength, count, 575, 623);
				pendingData  =  null;
			}
			else
			{
				input  =  data;
				inputOffset  =  offset;
				inputLength  =  count;
			}
			while (inputLength / blockSize > 0)
			{
				int written;
				try
				{
					written  =  base.e.TransformBlock(input, inputOffset, inputLength / blockSize * blockSize, output, outputOffset);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(EYR.T<Exception>(ex, 628, 'Ȕ'));
				}
				ETd.W<HashAlgorithm>(hmacEngine, output, outputOffset, written, output, outputOffset, 'ƒ', 407);
				outputOffset += written;
				inputOffset += written;
				inputLength -= written;
			}
			if (inputLength > 0)
			{
				pendingData  =  new byte[inputLength];
				Array.Copy(input, inputOffset, pendingData, 0, inputLength);
			}
			return output;
		}

		/// <summary>
		/// Finishes encryption: it encrypts the pending bytes as the final block, adds them to the
		/// MAC and appends the MAC from ComputeMac. It then clears the cipher, MAC and pending
		/// state, so the next g starts a new message.
		/// </summary>
		public byte[] li()
		{
			int blockSize  =  EZd.yk(base.e);
			int pendingLength  =  pendingData == null ? 0 : pendingData.Length;
			// Output is sized for one block plus the MAC, which fits the single block a PKCS7
			// final transform gives for fewer than a block of input.
			int size  =  blockSize + EZd.yF(hmacEngine) / 8;
			byte[] output  =  new byte[size];
			int outputOffset  =  0;
			if (pendingData == null)
			{
				pendingData  =  EmptyBytes;
			}
			byte[] finalBlock;
			try
			{
				finalBlock  =  base.e.TransformFinalBlock(pendingData, 0, pendingLength);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(EYR.T<Exception>(ex, 487, 'Ƈ'));
			}
			nFj.x<Array, Array>(finalBlock, 0, output, outputOffset, finalBlock.Length, 662, 710);
			outputOffset += finalBlock.Length;
			ETd.W<HashAlgorithm>(hmacEngine, finalBlock, 0, finalBlock.Length, finalBlock, 0, 'Φ', 931);
			byte[] mac  =  ComputeMac(hmacEngine, macSharedInfo, settings.t);
			nFj.x<Array, Array>(mac, 0, output, outputOffset, mac.Length, 768, 848);
			base.e  =  null;
			hmacEngine  =  null;
			pendingData  =  null;
			return output;
		}

		/// <summary>
		/// Prepares decryption with the stored key pair. It clears any old ephemeral key and sets
		/// the sender's encoded point length to twice the coordinate length plus 1; a 256-bit prime
		/// gives ((256 + 7 &gt;&gt; 3) &lt;&lt; 1) + 1 = 65.
		/// </summary>
		public void lC()
		{
			if (publicX == null || publicY == null || base.u == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			base.r  =  null;
			this.EnsureCurve();
			if (curve.Md == 24577)
			{
				ephemeralKeyLength  =  (EZM.L(curve.FieldPrime) + 7 >> 3 << 1) + 1;
			}
			else
			{
				ephemeralKeyLength  =  (EZM.L(curve.FieldPrime) + 7 - 1 >> 3 << 1) + 1;
			}
		}

		/// <summary>
		/// Streaming decryption step. The first ephemeralKeyLength bytes across calls are gathered
		/// into base.r. Once the point is complete it must start with 4, and InitializeCipher runs
		/// with the stored private key. Later bytes are decrypted except for the MAC and one full
		/// block, which stay in pendingData for lN.
		/// </summary>
		public byte[] i(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			byte[] input;
			int inputOffset;
			int inputLength;
			if (base.r == null || base.r.Length < ephemeralKeyLength)
			{
				int keyBytes  =  base.r == null ? 0 : base.r.Length;
				int take  =  MathMinProxy.j(count, ephemeralKeyLength - keyBytes, 586, 568);
				byte[] key  =  new byte[take + keyBytes];
				if (keyBytes > 0)
				{
					nFj.x<Array, Array>(base.r, 0, key, 0, keyBytes, 72, 24);
				}
				nFj.x<Array, Array>(data, offset, key, keyBytes, take, 28, 76);
				offset += take;
				base.r  =  key;
				if (ephemeralKeyLength == base.r.Length)
				{
					if (base.r[0] != 4)
					{
						throw new CryptographicException("Public key not found");
					}
					int half  =  ephemeralKeyLength - 1 >> 1;
					byte[] senderX  =  new byte[half];
					byte[] senderY  =  new byte[half];
					nFj.x<Array, Array>(base.r, 1, senderX, 0, half, 841, 793);
					nFj.x<Array, Array>(base.r, 1 + half, senderY, 0, half, 304, 352);
					EcKeyParameters sender  =  new EcKeyParameters();
					sender.t  =  senderX;
					sender.M  =  senderY;
					sender.K  =  fz;
					InitializeCipher(base.u, sender, base.r, false);
				}
				// Bytes can remain after the key only once the key is complete, since take is the
				// smaller of count and the missing key bytes.
				int rest  =  count - take;
				if (rest <= 0)
				{
					return EmptyBytes;
				}
				pendingData  =  new byte[rest];
				nFj.x<Array, Array>(data, offset, pendingData, 0, rest, 345, 265);
				input  =  pendingData;
				inputOffset  =  0;
				inputLength  =  rest;
			}
			else
			{
				int pendingLength  =  pendingData == null ? 0 : pendingData.Length;
				if (pendingLength > 0)
				{
					inputLength  =  pendingLength + count;
					inputOffset  =  0;
					input  =  new byte[inputLength];
					nFj.x<Array, Array>(pendingData, 0, input, 0, pendingLength, 585, 537);
					nFj.x<Array, Array>(data, offset, input, pendingLength, count, 1001, 953);
				}
				else
				{
					input  =  data;
					inputOffset  =  offset;
					inputLength  =  count;
				}
			}
			int macSize  =  EZd.yF(hmacEngine) / 8;
			byte[] output  =  EmptyBytes;
			if (inputLength > macSize)
			{
				int available  =  inputLength - macSize;
				int blockSize  =  EZd.yk(base.e);
				// One block is always held back with the MAC so lN can run the final, padded
				// transform. 100 input bytes with a 20-byte MAC and 16-byte blocks give available
				// 80 and blocks 4, so 64 bytes are decrypted and 36 are kept.
				int blocks  =  available / blockSize - 1;
				if (blocks > 0)
				{
					output  =  new byte[blocks * blockSize];
					int outputOffset  =  0;
					// The MAC covers ciphertext, so it is updated over the bytes about to be
					// decrypted before the transform runs.
					ETd.W<HashAlgorithm>(hmacEngine, input, inputOffset, output.Length, input, inputOffset, 'ʄ', 641);
					while (blocks > 0)
					{
						int written;
						try
						{
							written  =  base.e.TransformBlock(input, inputOffset, output.Length, output, outputOffset);
						}
						catch (Exception ex)
						{
							throw new CryptographicException(EYR.T<Exception>(ex, 339, 'ĳ'));
						}
						outputOffset += written;
						inputOffset += written;
						inputLength -= written;
						available -= written;
						blocks  =  available / blockSize - 1;
					}
				}
			}
			pendingData  =  new byte[inputLength];
			Array.Copy(input, inputOffset, pendingData, 0, inputLength);
			return output;
		}

		/// <summary>
		/// Finishes decryption. The last macSize pending bytes are the expected MAC, and the bytes
		/// before them are added to the HMAC. The recomputed MAC must match before the final block
		/// is decrypted.
		/// </summary>
		public byte[] lN()
		{
			if (hmacEngine == null)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			int macSize  =  EZd.yF(hmacEngine) / 8;
			if (pendingData == null || pendingData.Length < macSize)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			int dataLength  =  pendingData.Length - macSize;
			byte[] result  =  EmptyBytes;
			if (dataLength > 0)
			{
				ETd.W<HashAlgorithm>(hmacEngine, pendingData, 0, dataLength, pendingData, 0, 'ʝ', 664);
			}
			byte[] mac  =  ComputeMac(hmacEngine, macSharedInfo, settings.t);
			// Differences are ORed over every compared byte, and a length mismatch starts the
			// value nonzero, so the loop never stops at the first differing byte.
			int difference  =  mac.Length ^ macSize;
			for (int index  =  0; index < mac.Length && index < macSize; index++)
			{
				difference |= mac[index] ^ pendingData[dataLength + index];
			}
			if (difference != 0)
			{
				throw new CryptographicException("Invalid MAC value");
			}
			if (dataLength > 0)
			{
				try
				{
					result  =  base.e.TransformFinalBlock(pendingData, 0, dataLength);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(EYR.T<Exception>(ex, 143, 'ï'));
				}
			}
			return result;
		}

		/// <summary>
		/// Sets up base.e and hmacEngine for one message. The KDF hash follows settings.cxr, the
		/// cipher follows encryptionAlgorithm in CBC mode with base.o padding, and the MAC key
		/// length equals the HMAC output length. DeriveKdf draws keySize + macKeySize bytes from
		/// the secret that P returns, with the ephemeral key in front when settings.t is set;
		/// AES-128 with HMACSHA256 needs 16 + 32 = 48.
		/// </summary>
		private void InitializeCipher(byte[] privateKey, EcKeyParameters otherKey, byte[] ephemeralKey, bool encrypt)
		{
			HashAlgorithm kdfHash;
			if (settings.cxr == 0)
			{
				kdfHash  =  EZd.yW("SHA1");
			}
			else if (settings.cxr == 1)
			{
				kdfHash  =  EZd.yW("SHA224");
			}
			else if (settings.cxr == 2)
			{
				kdfHash  =  EZd.yW("SHA256");
			}
			else if (settings.cxr == 3)
			{
				kdfHash  =  EZd.yW("SHA384");
			}
			else
			{
				kdfHash  =  EZd.yW("SHA512");
			}
			SymmetricAlgorithm cipher;
			if (encryptionAlgorithm == 0)
			{
				cipher  =  (SymmetricAlgorithm)EZd.yU("3DES");
				EZd.a(cipher, CipherMode.CBC);
				EZd.B(cipher, 192);
			}
			else
			{
				cipher  =  (SymmetricAlgorithm)EZd.yU("AES");
				EZd.a(cipher, CipherMode.CBC);
				if (encryptionAlgorithm == 1)
				{
					EZd.B(cipher, 128);
				}
				else
				{
					EZd.B(cipher, 256);
				}
			}
			if (hmacAlgorithm == 0)
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACSHA1");
			}
			else if (hmacAlgorithm == 1)
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACSHA224");
			}
			else if (hmacAlgorithm == 2)
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACSHA256");
			}
			else if (hmacAlgorithm == 3)
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACSHA384");
			}
			else if (hmacAlgorithm == 4)
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACSHA512");
			}
			else
			{
				hmacEngine  =  (Asn1Codec.HmacBase)EZd.yj("HMACRIPEMD160");
			}
			RSn.x<HashAlgorithm>(hmacEngine, 360, 284);
			int macKeySize  =  EZd.yF(hmacEngine) / 8;
			int keySize  =  EZd.C(cipher) / 8;
			byte[] secret  =  P(privateKey, otherKey, settings.H);
			if (settings.t)
			{
				byte[] combined  =  new byte[ephemeralKey.Length + secret.Length];
				nFj.x<Array, Array>(ephemeralKey, 0, combined, 0, ephemeralKey.Length, 417, 497);
				nFj.x<Array, Array>(secret, 0, combined, ephemeralKey.Length, secret.Length, 610, 562);
				secret  =  combined;
			}
			byte[] keyMaterial  =  DeriveKdf(secret, base.E, kdfHash, keySize + macKeySize, settings.C);
			byte[] key  =  new byte[keySize];
			byte[] macKey  =  new byte[macKeySize];
			// With keyOrder 0, the first keySize bytes form the cipher key and the next macKeySize
			// bytes the MAC key; otherwise the MAC key comes first.
			if (keyOrder == 0)
			{
				nFj.x<Array, Array>(keyMaterial, 0, key, 0, keySize, 235, 187);
				nFj.x<Array, Array>(keyMaterial, keySize, macKey, 0, macKeySize, 382, 302);
			}
			else
			{
				nFj.x<Array, Array>(keyMaterial, 0, macKey, 0, macKeySize, 284, 332);
				nFj.x<Array, Array>(keyMaterial, macKeySize, key, 0, keySize, 355, 307);
			}
			byte[] iv;
			// The IV comes from settings and is the same for every message encrypted with these
			// settings.
			if (settings.E != null && settings.E.Length > 0)
			{
				iv  =  settings.E;
			}
			else
			{
				iv  =  new byte[EZd.m(cipher) / 8];
			}
			EZd.L(cipher, base.o);
			if (encrypt)
			{
				base.e  =  cipher.CreateEncryptor(key, iv);
			}
			else
			{
				base.e  =  cipher.CreateDecryptor(key, iv);
			}
			hmacEngine.GV(macKey);
		}

		/// <summary>
		/// EdDSA signing over the given bytes. Private and public keys must have matching lengths:
		/// 32 gives a 64-byte signature and 57 a 114-byte one. base.U picks the EZX call with the
		/// true flag and base.F; otherwise, for 32-byte keys, a non-empty base.F picks one overload
		/// and an empty one the plain call.
		/// </summary>
		public byte[] RQ(byte[] data)
		{
			if (!(settings.g != null && settings.l != null && settings.g.Length == settings.l.Length))
			{
				throw new CryptographicException("Bad key material.");
			}
			byte[] signature;
			if (settings.g.Length == 32)
			{
				signature  =  new byte[64];
				if (base.U)
				{
					EZX.T(data, 0, data.Length, true, base.F, settings.l, settings.g, signature);
				}
				else if (base.F != null && base.F.Length != 0)
				{
					EZX.T(data, 0, data.Length, base.F, settings.l, settings.g, signature);
				}
				else
				{
					EZX.y(data, 0, data.Length, settings.l, settings.g, signature);
				}
			}
			else if (settings.g.Length == 57)
			{
				signature  =  new byte[114];
				if (base.U)
				{
					EZX.B(data, 0, data.Length, true, base.F, settings.l, settings.g, signature);
				}
				else
				{
					EZX.x(data, 0, data.Length, base.F, settings.l, settings.g, signature);
				}
			}
			else
			{
				throw new CryptographicException("Bad key material.");
			}
			return signature;
		}

		/// <summary>
		/// EdDSA verification. The id must be 3 with a 32-byte public key or 4 with a 57-byte one,
		/// and the signature must be 64 or 114 bytes to match; any mismatch returns false. The EZX
		/// call is then chosen by base.U and base.F as in RQ.
		/// </summary>
		public bool D(byte[] data, byte[] signature)
		{
			if (fz == 3)
			{
				if (!(settings.l != null && settings.l.Length == 32))
				{
					return false;
				}
			}
			else if (fz == 4)
			{
				if (!(settings.l != null && settings.l.Length == 57))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			if (settings.l.Length == 32)
			{
				if (signature.Length != 64)
				{
					return false;
				}
				if (base.U)
				{
					return EZX.B(data, 0, data.Length, true, base.F, settings.l, signature);
				}
				if (base.F != null && base.F.Length != 0)
				{
					return EZX.k(data, 0, data.Length, base.F, settings.l, signature);
				}
				return EZX.y(data, 0, data.Length, settings.l, signature);
			}
			if (settings.l.Length == 57)
			{
				if (signature.Length != 114)
				{
					return false;
				}
				if (base.U)
				{
					return EZX.L(data, 0, data.Length, true, base.F, settings.l, signature);
				}
				return EZX.F(data, 0, data.Length, base.F, settings.l, signature);
			}
			return false;
		}

		private bool IsEdwardsCurve()
		{
			return fz == 4 || fz == 3;
		}

		/// <summary>
		/// Adds sharedInfo and, if requested, its length in bits as 8 bytes from TextByteUtil.BF,
		/// so 16 bytes give 128; a null sharedInfo with appendLength adds eight zero bytes. The
		/// empty RYO.l call comes last, and EZd.yP then supplies the MAC bytes.
		/// </summary>
		private static byte[] ComputeMac(Asn1Codec.HmacBase mac, byte[] sharedInfo, bool appendLength)
		{
			if (sharedInfo != null)
			{
				ETd.W<HashAlgorithm>(mac, sharedInfo, 0, sharedInfo.Length, sharedInfo, 0, 'Ɓ', 388);
			}
			if (appendLength)
			{
				byte[] lengthBytes;
				if (sharedInfo != null)
				{
					long bitLength  =  sharedInfo.Length * 8L;
					lengthBytes  =  TextByteUtil.BF(bitLength, 8);
				}
				else
				{
					lengthBytes  =  new byte[8];
				}
				ETd.W<HashAlgorithm>(mac, lengthBytes, 0, lengthBytes.Length, lengthBytes, 0, '&', 35);
			}
			RYO.l<HashAlgorithm>(mac, EmptyBytes, 0, 0, 'ͪ', 876);
			return EZd.yP(mac);
		}

		/// <summary>
		/// Counter-mode KDF in which each block hashes secret, the counter bytes and sharedInfo;
		/// blocks is length / hashSize rounded up, and the last block copies only what is still
		/// missing. For 48 bytes with SHA256, blocks is 47 / 32 + 1 = 2. Counter start 1 gives
		/// counters 1 and 2, start 0 gives 0 and 1, and either way the second digest supplies 16
		/// bytes.
		/// </summary>
		private static byte[] DeriveKdf(byte[] secret, byte[] sharedInfo, HashAlgorithm hash, int length, int counterStart)
		{
			int hashSize  =  EZd.yF(hash) / 8;
			int blocks  =  (length - 1) / hashSize + 1;
			int counter;
			if (counterStart == 0)
			{
				counter  =  0;
				blocks--;
			}
			else
			{
				counter  =  1;
			}
			if (sharedInfo == null)
			{
				sharedInfo  =  EmptyBytes;
			}
			byte[] result  =  new byte[length];
			int offset  =  0;
			for (; counter <= blocks; counter++)
			{
				byte[] counterBytes  =  TextByteUtil.g(counter, 4);
				RSn.x<HashAlgorithm>(hash, 98, 22);
				ETd.W<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'Ǌ', 463);
				ETd.W<HashAlgorithm>(hash, counterBytes, 0, counterBytes.Length, counterBytes, 0, 'Ŷ', 371);
				RYO.l<HashAlgorithm>(hash, sharedInfo, 0, sharedInfo.Length, 'ͥ', 867);
				byte[] digest  =  EZd.yP(hash);
				if (counter == blocks)
				{
					nFj.x<Array, Array>(digest, 0, result, offset, length - offset, 99, 51);
				}
				else
				{
					nFj.x<Array, Array>(digest, 0, result, offset, hashSize, 337, 257);
				}
				offset += hashSize;
			}
			return result;
		}

		/// <summary>
		/// Prepares a signature for CNG verification: an encoded signature is split into r and s,
		/// each fitted by O to a(curveId) bytes and concatenated. Anything EZd.ya does not parse is
		/// returned unchanged.
		/// </summary>
		private static byte[] NormalizeSignature(byte[] signature, int curveId)
		{
			EuB parts  =  new EuB();
			if (!EZd.ya(signature, parts))
			{
				return signature;
			}
			int size  =  a(curveId);
			parts.y  =  O(parts.y, size);
			parts.D  =  O(parts.D, size);
			byte[] result  =  new byte[parts.y.Length + parts.D.Length];
			nFj.x<Array, Array>(parts.y, 0, result, 0, parts.y.Length, 407, 455);
			nFj.x<Array, Array>(parts.D, 0, result, parts.y.Length, parts.D.Length, 398, 478);
			return result;
		}

		/// <summary>
		/// Takes the first half of a raw signature as r and the second half as s and hands both to
		/// EZd.yj; a 64-byte input gives two 32-byte parts.
		/// </summary>
		private static byte[] EncodeSignature(byte[] signature)
		{
			byte[] rPart  =  new byte[signature.Length / 2];
			byte[] sPart  =  new byte[rPart.Length];
			nFj.x<Array, Array>(signature, 0, rPart, 0, rPart.Length, 191, 239);
			nFj.x<Array, Array>(signature, rPart.Length, sPart, 0, sPart.Length, 403, 451);
			return EZd.yj(rPart, sPart) as byte[];
		}

		/// <summary>
		/// Key check used by ValidateKey, which needs at least a full public point or a private
		/// scalar. With both coordinates present, each must give -1 from the field-type comparison
		/// against prime, and the point must pass the field-type curve check. With a scalar,
		/// Rnv.yy(order, privateKey) must hold, and a point present alongside it must equal the
		/// point recomputed from the scalar.
		/// </summary>
		public static bool X(EZM keyCurve, byte[] privateKeyBytes, byte[] pointXBytes, byte[] pointYBytes)
		{
			int xLength  =  pointXBytes == null ? 0 : pointXBytes.Length;
			int yLength  =  pointYBytes == null ? 0 : pointYBytes.Length;
			int privateLength  =  privateKeyBytes == null ? 0 : privateKeyBytes.Length;
			// With a private scalar and a coordinate missing, only the scalar checks run.
			if (privateLength == 0 && (xLength == 0 || yLength == 0))
			{
				return false;
			}
			Rnv curveA  =  new Rnv();
			Rnv curveB  =  new Rnv();
			Rnv prime  =  new Rnv();
			Rnv generatorX  =  new Rnv();
			Rnv generatorY  =  new Rnv();
			Rnv computedX  =  new Rnv();
			Rnv computedY  =  new Rnv();
			Rnv order  =  new Rnv();
			Rnv privateKey  =  new Rnv();
			Rnv pointX  =  new Rnv();
			Rnv pointY  =  new Rnv();
			Rnv.T(keyCurve.FieldPrime, 0, keyCurve.FieldPrime.Length, prime);
			Rnv.T(keyCurve.CurveOrder, 0, keyCurve.CurveOrder.Length, order);
			EZM.S(keyCurve.c, prime, ref curveA);
			EZM.S(keyCurve.CurveCoefficientB, prime, ref curveB);
			EZM.S(keyCurve.BasePointX, prime, ref generatorX);
			EZM.S(keyCurve.BasePointY, prime, ref generatorY);
			if (xLength > 0)
			{
				EZM.S(pointXBytes, prime, ref pointX);
			}
			if (yLength > 0)
			{
				EZM.S(pointYBytes, prime, ref pointY);
			}
			if (privateLength > 0)
			{
				Rnv.T(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);
			}
			bool valid  =  false;
			if (xLength > 0 && yLength > 0)
			{
				if (keyCurve.Md == 24577)
				{
					valid  =  EZC.L(pointX, prime, prime) == -1 && EZC.L(pointY, prime, prime) == -1;
				}
				else
				{
					valid  =  EZC.J(pointX, prime, prime) == -1 && EZC.J(pointY, prime, prime) == -1;
				}
				if (!valid)
				{
					return false;
				}
				if (keyCurve.Md == 24577)
				{
					valid  =  EZC.D(pointX, pointY, curveA, curveB, prime, keyCurve.MF);
				}
				else
				{
					valid  =  EZC.j(pointX, pointY, curveA, curveB, prime, keyCurve.MF);
				}
				if (!valid)
				{
					return false;
				}
			}
			if (privateLength > 0)
			{
				valid  =  Rnv.yy(order, privateKey);
				if (!valid)
				{
					return false;
				}
				if (xLength > 0 && yLength > 0)
				{
					if (keyCurve.Md == 24577)
					{
						EZC.t(generatorX, generatorY, prime, curveA, privateKey, keyCurve.MF, ref computedX, ref computedY);
						valid  =  EZC.L(pointX, computedX, prime) == 0 && EZC.L(pointY, computedY, prime) == 0;
					}
					else
					{
						EZC.h(generatorX, generatorY, curveA, curveB, prime, privateKey, keyCurve.MF, ref computedX, ref computedY);
						valid  =  EZC.J(pointX, computedX, prime) == 0 && EZC.J(pointY, computedY, prime) == 0;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// fwa is the id-ecPublicKey OID. fwb to fwf are the curve OIDs that u(string) maps to ids
		/// 0 to 4, and fwb, fwc and fwd are the standard OIDs for P-256, P-384 and P-521.
		/// </summary>
		public static string fwa  =  "1.2.840.10045.2.1";
		public static string fwb  =  "1.2.840.10045.3.1.7";
		public static string fwc  =  "1.3.132.0.34";
		public static string fwd  =  "1.3.132.0.35";
		public static string fwe  =  "1.3.6.1.4.1.11591.15.1";
		public static string fwf  =  "1.3.6.1.4.1.11591.15.2";
		/// <summary>
		/// CNG KDF names passed to NCryptDeriveKey: y picks among the first three, and
		/// DeriveConcatKeyCng uses fwh.
		/// </summary>
		public static string fwg  =  "HASH";
		public static string F  =  "HMAC";
		public static string R  =  "TLS_PRF";
		public static string fwh  =  "SP800_56A_CONCAT";
		/// <summary>
		/// NCrypt KDF buffer types: hash name, secret prepend and append, HMAC key, TLS label and
		/// seed, then AlgorithmID, PartyUInfo, PartyVInfo, SuppPubInfo and SuppPrivInfo.
		/// </summary>
		public static int fl  =  0;
		public static int fa  =  1;
		public static int fI  =  2;
		public static int fj  =  3;
		public static int fK  =  4;
		public static int fc  =  5;
		public static int fu  =  8;
		public static int fn  =  9;
		public static int fs  =  10;
		public static int fM  =  11;
		public static int fQ  =  12;
		/// <summary>
		/// CNG algorithm names for ids 0 to 2, returned by GetCngAlgorithmName.
		/// </summary>
		private static string P256AlgorithmName  =  "ECDSA_P256";
		private static string P384AlgorithmName  =  "ECDSA_P384";
		private static string P521AlgorithmName  =  "ECDSA_P521";
		private static string StorageProviderName  =  "Microsoft Software Key Storage Provider";
		private static int ExportPolicyValue  =  2;
		/// <summary>
		/// Shared zero-length array returned by several methods; callers receive the same instance.
		/// </summary>
		private static byte[] EmptyBytes  =  new byte[0];

		/// <summary>
		/// Sequential layout that NCryptDeriveKey reads as its parameter list: version, buffer
		/// count and a pointer to the pinned buffer array. Field order must stay as it is.
		/// </summary>
		internal struct ParameterList
		{
			public int Version;
			public int Count;
			public IntPtr Buffers;
		}

		/// <summary>
		/// One entry of that list: byte size, buffer type and a pointer to unmanaged data, in the
		/// order NCrypt reads them.
		/// </summary>
		internal struct ParameterBuffer
		{
			public int Size;
			public int Type;
			public IntPtr Data;
		}
	}
}
