/*
 * Provides elliptic-curve signing, key agreement and streamed hybrid encryption over three named
 * prime curves. Each operation runs either in managed big-number code or through the Windows CNG
 * key storage provider, chosen at call time by UseManagedImplementation. The key lives in PublicX,
 * publicY and privateKey, and every later call reads those fields. They are filled by
 * ImportParameters, by ImportCngBlob, or on first use by ExportParameters. Native calls rebuild a
 * CNG key blob from the fields each time, import it, and free every handle in finally blocks.
 * Encryption output is the ephemeral point, then cipher blocks each fed into the MAC, then a
 * padded final block and the tag; PendingData carries partial blocks between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// Holds one EC key plus the settings for signing, derivation and encryption. Each setter below
	/// writes one base-class or cipherContext field, and later methods read that field rather than
	/// anything named after the setter.
	/// </summary>
	internal sealed class CngEccAlgorithm : BlockSizeReader
	{
		/// <summary>
		/// Curve indices used by CurveId, EccKeyData.CurveIndex and the index-keyed helpers below,
		/// which compare against the literals 0, 1 and 2; CurveNone is the -1 those lookups return
		/// when nothing matches.
		/// </summary>
		public const int CurveNone = -1;
		public const int CurveIndexP256 = 0;
		public const int CurveIndexP384 = 1;
		public const int CurveIndexP521 = 2;
		/// <summary>
		/// Object identifiers that IsNamedCurve and NamedCurveIndex compare against, ignoring case.
		/// </summary>
		public const string OidEcPublicKey = "1.2.840.10045.2.1";
		public const string OidNistP256 = "1.2.840.10045.3.1.7";
		public const string OidNistP384 = "1.3.132.0.34";
		public const string OidNistP521 = "1.3.132.0.35";
		/// <summary>
		/// Codes for DeriveTlsKey's kdfHash: 0–6 are plain hashes, 7–11 HMACs over the same hashes,
		/// 12 the TLS PRF; HashNameForKdf and CreateKdfHash map them to algorithm names.
		/// </summary>
		public const int KdfSha1 = 0;
		public const int KdfSha256 = 1;
		public const int KdfSha384 = 2;
		public const int KdfSha512 = 3;
		public const int KdfMd2 = 4;
		public const int KdfMd4 = 5;
		public const int KdfMd5 = 6;
		public const int KdfHmacSha1 = 7;
		public const int KdfHmacSha256 = 8;
		public const int KdfHmacSha384 = 9;
		public const int KdfHmacSha512 = 10;
		public const int KdfHmacMd5 = 11;
		public const int KdfTlsPrf = 12;
		public const int KdfSp800Concat = 13;
		/// <summary>
		/// Values for SetEncryptionAlgorithm, which accepts only 0 and 1; the three AES names all
		/// share 1.
		/// </summary>
		public const int EncryptionTripleDes = 0;
		public const int EncryptionAes = 1;
		public const int EncryptionAes128 = 1;
		public const int EncryptionAesCbc = 1;
		/// <summary>
		/// Values for SetHashAlgorithm (0–4), which choose the KDF hash in InitializeCipher.
		/// </summary>
		public const int HashSha1 = 0;
		public const int HashSha224 = 1;
		public const int HashSha256 = 2;
		public const int HashSha384 = 3;
		public const int HashSha512 = 4;
		/// <summary>
		/// Values for SetHmacAlgorithm (0–5), which choose the MAC in InitializeCipher.
		/// </summary>
		public const int HmacSha1 = 0;
		public const int HmacSha224 = 1;
		public const int HmacSha256 = 2;
		public const int HmacSha384 = 3;
		public const int HmacSha512 = 4;
		public const int HmacRipemd160 = 5;
		/// <summary>
		/// KdfCounterZero makes DeriveKdf2 start its counter at 0; any other value starts it at 1.
		/// </summary>
		public const int KdfCounterZero = 0;
		public const int KdfCounterOne = 1;
		/// <summary>
		/// KeyPositionBegin puts the cipher key first in the derived key material; the other value
		/// puts the MAC key first.
		/// </summary>
		public const int KeyPositionBegin = 0;
		public const int KeyPositionEnd = 1;

		/// <summary>
		/// Private scalar D; null for a public-only key, which blocks signing, agreement and
		/// decryption.
		/// </summary>
		private byte[] privateKey;
		/// <summary>
		/// Y coordinate; X is kept in base.PublicX, and every method here that sets or clears one
		/// of them also sets or clears the other.
		/// </summary>
		private byte[] publicY;
		/// <summary>
		/// Curve constants for the managed path; taken from GenerateKeyPair or ImportParameters, or
		/// created on demand by EnsureCurve.
		/// </summary>
		private EccCurveParameters curveParameters;
		/// <summary>
		/// 0 places the cipher key before the MAC key in InitializeCipher's derived bytes; any
		/// other value reverses them.
		/// </summary>
		private int keyPosition;
		/// <summary>
		/// Keyed hash for the stream in progress; set by InitializeCipher and cleared by
		/// FinishTransform, so null means no encryption stream is open.
		/// </summary>
		private KeyedHashBase macAlgorithm;
		/// <summary>
		/// Carries the symmetric Transform plus three settings: Iterations selects the MAC, Salt is
		/// the KDF shared info and InitVector is the MAC shared info.
		/// </summary>
		private Pkcs12CertificateStore.DecryptContext cipherContext;

		/// <summary>
		/// CNG key storage entry points; each returns a status word where 0 means success, and most
		/// callers pass any non-zero value to CheckStatus.
		/// </summary>
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptOpenStorageProvider(out IntPtr phProvider, string pszProviderName, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptCreatePersistedKey(IntPtr hProvider, out IntPtr phKey, string pszAlgId, string pszKeyName, int dwLegacyKeySpec, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSetProperty(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptFinalizeKey(IntPtr hKey, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptExportKey(IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, out int pcbResult, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out IntPtr phKey, byte[] pbData, int cbData, int dwFlags);

		/// <summary>
		/// Produces a secret handle from a private and a public key handle; that handle must later
		/// be released with NCryptFreeObject.
		/// </summary>
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, out IntPtr phAgreedSecret, int dwFlags);

		/// <summary>
		/// Called twice by the derive methods: first with a null output to learn the size, then
		/// with a buffer of exactly that size.
		/// </summary>
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptDeriveKey(IntPtr hSharedSecret, string pwszKDF, ref NCryptBufferDescriptor pParameterList, byte[] pbDerivedKey, int cbDerivedKey, out int pcbResult, int dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		private static extern uint NCryptFreeObject(IntPtr hObject);

		/// <summary>
		/// Maps a curve index to the shared EccCurveParameters instance; any other index gives
		/// null.
		/// </summary>
		public static EccCurveParameters CurveFromIndex(int index)
		{
			if (index == 0)
			{
				return EccCurveParameters.P256;
			}
			if (index == 1)
			{
				return EccCurveParameters.P384;
			}
			if (index == 2)
			{
				return EccCurveParameters.P521;
			}
			return null;
		}

		/// <summary>
		/// Identifies a curve by comparing prime, A, B, both generator coordinates and order with
		/// each named curve; all six must match, otherwise -1.
		/// </summary>
		public static int CurveIndex(EccCurveParameters curve)
		{
			if (BytesEqual(curve.Prime, EccCurveParameters.P256.Prime) && BytesEqual(curve.A, EccCurveParameters.P256.A) && BytesEqual(curve.B, EccCurveParameters.P256.B) && BytesEqual(curve.Gx, EccCurveParameters.P256.Gx) && BytesEqual(curve.Gy, EccCurveParameters.P256.Gy) && BytesEqual(curve.Order, EccCurveParameters.P256.Order))
			{
				return 0;
			}
			if (BytesEqual(curve.Prime, EccCurveParameters.P384.Prime) && BytesEqual(curve.A, EccCurveParameters.P384.A) && BytesEqual(curve.B, EccCurveParameters.P384.B) && BytesEqual(curve.Gx, EccCurveParameters.P384.Gx) && BytesEqual(curve.Gy, EccCurveParameters.P384.Gy) && BytesEqual(curve.Order, EccCurveParameters.P384.Order))
			{
				return 1;
			}
			if (BytesEqual(curve.Prime, EccCurveParameters.P521.Prime) && BytesEqual(curve.A, EccCurveParameters.P521.A) && BytesEqual(curve.B, EccCurveParameters.P521.B) && BytesEqual(curve.Gx, EccCurveParameters.P521.Gx) && BytesEqual(curve.Gy, EccCurveParameters.P521.Gy) && BytesEqual(curve.Order, EccCurveParameters.P521.Order))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Two identical references, including two nulls, count as equal and a single null as
		/// unequal; otherwise content is compared after CryptoBridge.RemoveLeadingZero on both
		/// sides.
		/// </summary>
		private static bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == second)
			{
				return true;
			}
			if (first == null || second == null)
			{
				return false;
			}
			return ByteBuffer.ContentEquals(CryptoBridge.RemoveLeadingZero(first), CryptoBridge.RemoveLeadingZero(second));
		}

		/// <summary>
		/// True only for the three named-curve OIDs, compared without regard to case.
		/// </summary>
		public static bool IsNamedCurve(string oid)
		{
			return Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.2.840.10045.3.1.7") || Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.34") || Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.35");
		}

		/// <summary>
		/// Inverse of NamedCurveOid: 0, 1 or 2 for a known OID, -1 for anything else.
		/// </summary>
		public static int NamedCurveIndex(string oid)
		{
			if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.2.840.10045.3.1.7"))
			{
				return 0;
			}
			if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.34"))
			{
				return 1;
			}
			if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.35"))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Returns an empty string for an index outside 0–2.
		/// </summary>
		public static string NamedCurveOid(int index)
		{
			if (index == 0)
			{
				return "1.2.840.10045.3.1.7";
			}
			if (index == 1)
			{
				return "1.3.132.0.34";
			}
			if (index == 2)
			{
				return "1.3.132.0.35";
			}
			return "";
		}

		/// <summary>
		/// Byte length of one coordinate or scalar: 32, 48, or 66 for the 521-bit curve, because
		/// (521 + 7) / 8 = 66. BuildKeyBlob pads every component to this length.
		/// </summary>
		public static int CurveKeySize(int index)
		{
			if (index == 0)
			{
				return 32;
			}
			if (index == 1)
			{
				return 48;
			}
			if (index == 2)
			{
				return 66;
			}
			return -1;
		}

		/// <summary>
		/// Builds the uncompressed form 0x04 followed by X and Y; two 32-byte coordinates give 65
		/// bytes. The compressed form is refused after the buffer is allocated.
		/// </summary>
		public static byte[] EncodePoint(bool compressed, byte[] x, byte[] y)
		{
			byte[] array = new byte[x.Length + y.Length + 1];
			if (compressed)
			{
				throw new CodecException("Unsupported compressed point.");
			}
			array[0] = 4;
			ArrayUtil.Copy(x, 0, array, 1, x.Length);
			ArrayUtil.Copy(y, 0, array, 1 + x.Length, y.Length);
			return array;
		}

		/// <summary>
		/// The caller must allocate x and y; each receives (point.Length - 1) / 2 bytes. A single
		/// zero byte before the 0x04 tag is skipped, so a 66-byte input starting 00 04 gives two
		/// 32-byte halves read from offset 2.
		/// </summary>
		public static void DecodePoint(byte[] point, ref byte[] x, ref byte[] y)
		{
			int num = 0;
			if (point[0] == 0)
			{
				num++;
			}
			if (point[num] != 4)
			{
				throw new CodecException("Unsupported compressed point.");
			}
			int num2 = (point.Length - 1) / 2;
			ArrayUtil.Copy(point, num + 1, x, 0, num2);
			ArrayUtil.Copy(point, num + 1 + num2, y, 0, num2);
		}

		/// <summary>
		/// Defaults: managed implementation, curve index 0, raw r||s signatures, no point
		/// validation, PKCS7 padding, SHA-1 KDF hash, HMACSHA1 MAC, 3DES cipher and a KDF counter
		/// starting at 0.
		/// </summary>
		public CngEccAlgorithm()
		{
			this.cipherContext = new Pkcs12CertificateStore.DecryptContext();
			this.privateKey = null;
			base.PublicX = null;
			this.publicY = null;
			this.curveParameters = null;
			this.RawSignatureFormat = true;
			base.ValidatePoints = false;
			this.HashAlgorithmId = 0;
			this.cipherContext.Iterations = 0;
			this.EncryptionAlgorithmId = 0;
			base.Padding = PaddingMode.PKCS7;
			this.KdfCounterMode = 0;
			base.UseCofactor = false;
			base.IncludeEphemeralKey = false;
			this.keyPosition = 0;
			this.CurveId = 0;
			base.UseManagedImplementation = true;
		}

		/// <summary>
		/// true selects the managed code and false the CNG provider; every dispatching method reads
		/// this flag when it is called.
		/// </summary>
		public void SetUseKeyStorage(bool value)
		{
			base.UseManagedImplementation = value;
		}

		/// <summary>
		/// Sets RawSignatureFormat, which in SignHashManaged selects raw r||s output with bit-shift
		/// hash truncation instead of DER output.
		/// </summary>
		public void SetEphemeral(bool value)
		{
			this.RawSignatureFormat = value;
		}

		/// <summary>
		/// Sets ValidatePoints, which makes ValidateKey run VerifyCurvePoint before managed
		/// signing, verification and derivation.
		/// </summary>
		public void SetUseNonCompressed(bool value)
		{
			base.ValidatePoints = value;
		}

		/// <summary>
		/// Stored as KdfCounterMode and later passed to DeriveKdf2 as its counterMode.
		/// </summary>
		public void SetKdfType(int value)
		{
			this.KdfCounterMode = value;
		}

		/// <summary>
		/// Sets UseCofactor, which InitializeCipher passes to ComputePrfOutput so that the private
		/// scalar is multiplied by the curve cofactor.
		/// </summary>
		public void SetUseSecretPrepend(bool value)
		{
			base.UseCofactor = value;
		}

		/// <summary>
		/// Sets IncludeEphemeralKey, the same flag SetUseMac writes. That flag both prefixes the
		/// ephemeral point to the shared secret and makes ComputeMac append a length block.
		/// </summary>
		public void SetUseSecretAppend(bool value)
		{
			base.IncludeEphemeralKey = value;
		}

		/// <summary>
		/// Accepts 0–4 and stores the value in HashAlgorithmId, which selects the KDF hash.
		/// </summary>
		public void SetHashAlgorithm(int value)
		{
			if (value < 0 || value > 4)
			{
				throw new CryptographicException("Invalid hash algorithm");
			}
			this.HashAlgorithmId = value;
		}

		/// <summary>
		/// Accepts 0–5 and stores the value in cipherContext.Iterations, which InitializeCipher
		/// reads to choose the MAC.
		/// </summary>
		public void SetHmacAlgorithm(int value)
		{
			if (value < 0 || value > 5)
			{
				throw new CryptographicException("Invalid HMAC algorithm");
			}
			this.cipherContext.Iterations = value;
		}

		/// <summary>
		/// Accepts only 0 (3DES) and 1 (AES), matching the branches in InitializeCipher.
		/// </summary>
		public void SetEncryptionAlgorithm(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new CryptographicException("Invalid encryption algorithm");
			}
			this.EncryptionAlgorithmId = value;
		}

		/// <summary>
		/// Stored as InitializationVector; InitializeCipher uses it as the cipher IV when it is
		/// non-empty.
		/// </summary>
		public void SetSecretPrefix(byte[] value)
		{
			base.InitializationVector = value;
		}

		/// <summary>
		/// Stored as cipherContext.Salt, which DeriveKdf2 hashes after each counter as shared info.
		/// </summary>
		public void SetIVBytes(byte[] value)
		{
			this.cipherContext.Salt = value;
		}

		/// <summary>
		/// Stored as cipherContext.InitVector, which ComputeMac feeds into the MAC before finishing
		/// it.
		/// </summary>
		public void SetMacKeyBytes(byte[] value)
		{
			this.cipherContext.InitVector = value;
		}

		/// <summary>
		/// Writes the same IncludeEphemeralKey flag as SetUseSecretAppend, so whichever is called
		/// last decides.
		/// </summary>
		public void SetUseMac(bool value)
		{
			base.IncludeEphemeralKey = value;
		}

		/// <summary>
		/// Out-of-range values are ignored without an error and the current index is kept; any
		/// loaded key fields stay as they are.
		/// </summary>
		public void SetCurveIndex(int value)
		{
			if (value < 0 || value > 2)
			{
				return;
			}
			this.CurveId = value;
		}

		public int GetCurveIndex()
		{
			return this.CurveId;
		}

		/// <summary>
		/// Generates a key pair on first use if none is loaded: the CNG path fills the fields
		/// through ImportCngBlob, the managed path through GenerateKeyPair. The returned object
		/// holds the stored arrays themselves, not copies, and D is filled only when
		/// includePrivateParameters is true.
		/// </summary>
		public override EccKeyData ExportParameters(bool includePrivateParameters)
		{
			if (base.PublicX == null)
			{
				if (!base.UseManagedImplementation)
				{
					this.GenerateKeyNative();
				}
				else
				{
					EccKeyData generated = new EccKeyData();
					generated.CurveIndex = this.CurveId;
					GenerateKeyPair(generated);
					base.PublicX = generated.X;
					this.publicY = generated.Y;
					this.privateKey = generated.D;
					// Keeping the generated curve means EnsureCurve can reuse it on later managed
					// calls instead of building a new one.
					this.curveParameters = generated.Curve;
				}
			}
			EccKeyData result = new EccKeyData();
			result.CurveIndex = this.CurveId;
			result.X = base.PublicX;
			result.Y = this.publicY;
			if (includePrivateParameters)
			{
				result.D = this.privateKey;
			}
			return result;
		}

		/// <summary>
		/// Copies X, Y and D, so later changes to the caller's arrays do not reach this key; a
		/// missing D leaves a public-only key.
		/// </summary>
		public override void ImportParameters(EccKeyData parameters)
		{
			// Rejects missing coordinates and coordinates for which CipherKey(1, …).GetSign()
			// returns zero.
			if (!(parameters.X != null && new CipherKey(1, parameters.X).GetSign() != 0 && parameters.Y != null && new CipherKey(1, parameters.Y).GetSign() != 0))
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			base.PublicX = new byte[parameters.X.Length];
			ArrayUtil.Copy(parameters.X, 0, base.PublicX, 0, base.PublicX.Length);
			this.publicY = new byte[parameters.Y.Length];
			ArrayUtil.Copy(parameters.Y, 0, this.publicY, 0, this.publicY.Length);
			if (parameters.D != null)
			{
				this.privateKey = new byte[parameters.D.Length];
				ArrayUtil.Copy(parameters.D, 0, this.privateKey, 0, this.privateKey.Length);
			}
			else
			{
				this.privateKey = null;
			}
			// The curve object is taken as given; if it is null, EnsureCurve builds one from
			// CurveId on the next managed call.
			this.CurveId = parameters.CurveIndex;
			this.curveParameters = parameters.Curve;
		}

		/// <summary>
		/// Hashes the data with the algorithm named or supplied in halg, then signs the digest; the
		/// signature format follows the current settings.
		/// </summary>
		public byte[] ComputeHash(byte[] data, object halg)
		{
			HashAlgorithm hash = ResolveHashAlgorithm(halg);
			return this.SignHashData(hash.ComputeHash(data));
		}

		/// <summary>
		/// Fixed SHA-1 variant of ComputeHash, using Sha1Algorithm.
		/// </summary>
		public byte[] ComputeSha(byte[] data)
		{
			HashAlgorithm hash = new Sha1Algorithm();
			return this.SignHashData(hash.ComputeHash(data));
		}

		/// <summary>
		/// SHA-1 counterpart for verification; VerifyHash throws when no public key is set.
		/// </summary>
		public bool VerifyHashOrSignature(byte[] data, byte[] signature)
		{
			HashAlgorithm hash = new Sha1Algorithm();
			return this.VerifyHash(hash.ComputeHash(data), signature);
		}

		/// <summary>
		/// Checks run in this order: null hash, missing public key, missing private key. Only then
		/// is the work dispatched by UseManagedImplementation.
		/// </summary>
		public byte[] SignHashData(byte[] rgbHash)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (base.PublicX == null || this.publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (this.privateKey == null)
			{
				throw new CryptographicException("Cannot sign without a private key.");
			}
			byte[] result;
			if (!base.UseManagedImplementation)
			{
				result = this.SignHashNative(rgbHash);
			}
			else
			{
				result = this.SignHashManaged(rgbHash);
			}
			return result;
		}

		/// <summary>
		/// Needs only the public key; the native path reports any non-zero CNG status as false.
		/// </summary>
		public bool VerifyHash(byte[] rgbHash, byte[] rgbSignature)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (rgbSignature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (base.PublicX == null || this.publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			bool result;
			if (!base.UseManagedImplementation)
			{
				result = this.VerifyHashNative(rgbHash, rgbSignature);
			}
			else
			{
				result = this.VerifyHashManaged(rgbHash, rgbSignature);
			}
			return result;
		}

		/// <summary>
		/// On the CNG path the KDF name comes from kdfHash: 7–11 use HMAC, 12 uses TLS_PRF and
		/// every other code uses HASH, with the hash itself named by HashNameForKdf. The managed
		/// path switches on kdfHash directly.
		/// </summary>
		public byte[] DeriveTlsKey(EccKeyData publicKey, int kdfHash, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey)
		{
			byte[] result;
			if (!base.UseManagedImplementation)
			{
				string kdf = HashAlgorithmName;
				if (kdfHash >= 7 && kdfHash <= 11)
				{
					kdf = HmacAlgorithmName;
				}
				else if (kdfHash == 12)
				{
					kdf = TlsPrfAlgorithmName;
				}
				result = this.DeriveKeyNative(publicKey, kdf, kdfHash, secretPrepend, secretAppend, hmacKey);
			}
			else
			{
				result = this.DeriveKeyManaged(publicKey, kdfHash, secretPrepend, secretAppend, hmacKey);
			}
			return result;
		}

		/// <summary>
		/// Both paths require algorithmId, partyUInfo and partyVInfo; the private and public info
		/// buffers are optional.
		/// </summary>
		public byte[] DeriveSp800Key(EccKeyData publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] privateInfo, byte[] publicInfo)
		{
			byte[] result;
			if (!base.UseManagedImplementation)
			{
				result = this.DeriveConcatNative(publicKey, algorithmId, partyUInfo, partyVInfo, privateInfo, publicInfo);
			}
			else
			{
				result = this.DeriveConcatManaged(publicKey, algorithmId, partyUInfo, partyVInfo, privateInfo, publicInfo);
			}
			return result;
		}

		/// <summary>
		/// Plain and HMAC codes share a hash name, so 0 and 7 both give SHA1. Code 12 and unknown
		/// codes give an empty name, and the TLS_PRF path never sends a hash name.
		/// </summary>
		private static string HashNameForKdf(int kdfHash)
		{
			string hashName;
			switch (kdfHash)
			{
			case 0:
			case 7:
				hashName = "SHA1";
				break;
			case 1:
			case 8:
				hashName = "SHA256";
				break;
			case 2:
			case 9:
				hashName = "SHA384";
				break;
			case 3:
			case 10:
				hashName = "SHA512";
				break;
			case 4:
				hashName = "MD2";
				break;
			case 5:
				hashName = "MD4";
				break;
			case 6:
			case 11:
				hashName = "MD5";
				break;
			case 12:
				hashName = "";
				break;
			default:
				hashName = "";
				break;
			}
			return hashName;
		}

		/// <summary>
		/// Guards shared by every agreement path: both own coordinates, a private key, a complete
		/// peer point and an equal curve index. The curve check compares indices only.
		/// </summary>
		private void ValidateAgreement(EccKeyData publicKey)
		{
			if (base.PublicX == null || this.publicY == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (this.privateKey == null)
			{
				throw new CryptographicException("Cannot compute agreement without a private key.");
			}
			if (publicKey == null || publicKey.X == null || publicKey.Y == null)
			{
				throw new CryptographicException("ECDH public key not set.");
			}
			if (this.CurveId != publicKey.CurveIndex)
			{
				throw new CryptographicException("This operation must be performed with the same curve.");
			}
		}

		/// <summary>
		/// Builds an NCryptBuffer list whose length depends on the KDF. HASH sends the hash name,
		/// prefix and suffix (3 entries); HMAC adds the HMAC key (4); TLS_PRF sends only label and
		/// seed (2). The array is pinned for the native calls, and every unmanaged copy plus the
		/// secret handle is released in finally.
		/// </summary>
		private byte[] DeriveKeyNative(EccKeyData publicKey, string kdf, int kdfHash, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey)
		{
			this.ValidateAgreement(publicKey);
			// For TLS_PRF, secretPrepend is the label and secretAppend the seed; both must be
			// non-empty and the seed exactly 64 bytes.
			if (kdf == TlsPrfAlgorithmName && !(secretPrepend != null && secretAppend != null && secretAppend.Length != 0 && secretPrepend.Length != 0))
			{
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}
			if (kdf == TlsPrfAlgorithmName && secretAppend.Length != 64)
			{
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}
			if (kdf == TlsPrfAlgorithmName && !(secretPrepend != null && secretPrepend.Length > 0))
			{
				throw new CryptographicException("TLSLabel must be specified.");
			}
			string hashName = HashNameForKdf(kdfHash);
			byte[] derived = null;
			uint status = 0u;
			IntPtr secret = IntPtr.Zero;
			IntPtr prependBuffer = IntPtr.Zero;
			IntPtr appendBuffer = IntPtr.Zero;
			IntPtr hmacKeyBuffer = IntPtr.Zero;
			GCHandle handle = default(GCHandle);
			try
			{
				secret = this.AgreeSecretNative(publicKey);
				NCryptBuffer[] buffers;
				if (kdf == HashAlgorithmName)
				{
					buffers = new NCryptBuffer[3];
				}
				else if (kdf == HmacAlgorithmName)
				{
					buffers = new NCryptBuffer[4];
				}
				else
				{
					buffers = new NCryptBuffer[2];
				}
				int index = 0;
				if (kdf != TlsPrfAlgorithmName)
				{
					buffers[index].BufferType = HashBufferType;
					// Size in bytes of the UTF-16 string including its terminator: "SHA256" gives
					// (6 + 1) * 2 = 14.
					buffers[index].Size = (hashName.Length + 1) * 2;
					buffers[index].Data = Marshal.StringToHGlobalUni(hashName);
					index++;
				}
				if (kdf == HmacAlgorithmName)
				{
					buffers[index].BufferType = TlsSeedBufferType;
					// A null or empty HMAC key is sent with size 0 and a zero pointer.
					buffers[index].Size = (hmacKey == null) ? 0 : hmacKey.Length;
					if (hmacKey != null && hmacKey.Length > 0)
					{
						hmacKeyBuffer = Marshal.AllocHGlobal(hmacKey.Length);
						Marshal.Copy(hmacKey, 0, hmacKeyBuffer, hmacKey.Length);
					}
					buffers[index].Data = hmacKeyBuffer;
					index++;
				}
				// The same slot carries either the TLS label or the hash prefix; only its
				// BufferType code tells the provider which.
				buffers[index].BufferType = (kdf == TlsPrfAlgorithmName) ? TlsSeedKeyType : HashKeyType;
				buffers[index].Size = (secretPrepend == null) ? 0 : secretPrepend.Length;
				if (secretPrepend != null && secretPrepend.Length > 0)
				{
					prependBuffer = Marshal.AllocHGlobal(secretPrepend.Length);
					Marshal.Copy(secretPrepend, 0, prependBuffer, secretPrepend.Length);
				}
				buffers[index].Data = prependBuffer;
				index++;
				// Seed for TLS_PRF, suffix for HASH and HMAC.
				buffers[index].BufferType = (kdf == TlsPrfAlgorithmName) ? HmacKeyAlternateType : HmacKeyType;
				buffers[index].Size = (secretAppend == null) ? 0 : secretAppend.Length;
				if (secretAppend != null && secretAppend.Length > 0)
				{
					appendBuffer = Marshal.AllocHGlobal(secretAppend.Length);
					Marshal.Copy(secretAppend, 0, appendBuffer, secretAppend.Length);
				}
				buffers[index].Data = appendBuffer;
				index++;
				// Pinning keeps the managed array from moving while the descriptor points at its
				// first element.
				handle = GCHandle.Alloc(buffers, GCHandleType.Pinned);
				NCryptBufferDescriptor descriptor = default(NCryptBufferDescriptor);
				descriptor.BufferCount = buffers.Length;
				descriptor.Buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
				descriptor.Version = 0;
				int size = 0;
				// Size query: with a null output, the provider reports the needed length in size.
				status = NCryptDeriveKey(secret, kdf, ref descriptor, null, 0, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				derived = new byte[size];
				status = NCryptDeriveKey(secret, kdf, ref descriptor, derived, derived.Length, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
			}
			finally
			{
				if (appendBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(appendBuffer);
				}
				if (prependBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(prependBuffer);
				}
				if (hmacKeyBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(hmacKeyBuffer);
				}
				if (handle.IsAllocated)
				{
					handle.Free();
				}
				this.FreeHandle(ref secret);
			}
			return derived;
		}

		/// <summary>
		/// Same pinned-buffer pattern as DeriveKeyNative, with up to five entries in a fixed order:
		/// algorithm ID, party U, party V, then the optional private and public info.
		/// </summary>
		private byte[] DeriveConcatNative(EccKeyData publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] privateInfo, byte[] publicInfo)
		{
			this.ValidateAgreement(publicKey);
			if (algorithmId == null || algorithmId.Length <= 0)
			{
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (partyUInfo == null || partyUInfo.Length <= 0)
			{
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (partyVInfo == null || partyVInfo.Length <= 0)
			{
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			IntPtr secret = IntPtr.Zero;
			IntPtr algorithmBuffer = IntPtr.Zero;
			IntPtr partyUBuffer = IntPtr.Zero;
			IntPtr partyVBuffer = IntPtr.Zero;
			IntPtr privateBuffer = IntPtr.Zero;
			IntPtr publicBuffer = IntPtr.Zero;
			byte[] result = null;
			uint status = 0u;
			NCryptBuffer[] buffers = new NCryptBuffer[5];
			GCHandle handle = default(GCHandle);
			int index = 0;
			try
			{
				secret = this.AgreeSecretNative(publicKey);
				algorithmBuffer = Marshal.AllocHGlobal(algorithmId.Length);
				Marshal.Copy(algorithmId, 0, algorithmBuffer, algorithmId.Length);
				buffers[index].BufferType = KdfAlgorithmBuffer;
				buffers[index].Size = algorithmId.Length;
				buffers[index].Data = algorithmBuffer;
				index++;
				partyUBuffer = Marshal.AllocHGlobal(partyUInfo.Length);
				Marshal.Copy(partyUInfo, 0, partyUBuffer, partyUInfo.Length);
				buffers[index].BufferType = PartyUInfoBuffer;
				buffers[index].Size = partyUInfo.Length;
				buffers[index].Data = partyUBuffer;
				index++;
				partyVBuffer = Marshal.AllocHGlobal(partyVInfo.Length);
				Marshal.Copy(partyVInfo, 0, partyVBuffer, partyVInfo.Length);
				buffers[index].BufferType = PartyVInfoBuffer;
				buffers[index].Size = partyVInfo.Length;
				buffers[index].Data = partyVBuffer;
				index++;
				if (privateInfo != null && privateInfo.Length > 0)
				{
					privateBuffer = Marshal.AllocHGlobal(privateInfo.Length);
					Marshal.Copy(privateInfo, 0, privateBuffer, privateInfo.Length);
					buffers[index].BufferType = PrivateInfoBuffer;
					buffers[index].Size = privateInfo.Length;
					buffers[index].Data = privateBuffer;
					index++;
				}
				if (publicInfo != null && publicInfo.Length > 0)
				{
					publicBuffer = Marshal.AllocHGlobal(publicInfo.Length);
					Marshal.Copy(publicInfo, 0, publicBuffer, publicInfo.Length);
					buffers[index].BufferType = PublicInfoBuffer;
					buffers[index].Size = publicInfo.Length;
					buffers[index].Data = publicBuffer;
					index++;
				}
				handle = GCHandle.Alloc(buffers, GCHandleType.Pinned);
				NCryptBufferDescriptor descriptor = default(NCryptBufferDescriptor);
				// Only filled entries are counted, so absent optional info is not sent; with no
				// private or public info the count is 3.
				descriptor.BufferCount = index;
				descriptor.Buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
				descriptor.Version = 0;
				int size = 0;
				status = NCryptDeriveKey(secret, ConcatAlgorithmName, ref descriptor, null, 0, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				result = new byte[size];
				status = NCryptDeriveKey(secret, ConcatAlgorithmName, ref descriptor, result, result.Length, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
			}
			finally
			{
				if (algorithmBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(algorithmBuffer);
				}
				if (partyUBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(partyUBuffer);
				}
				if (partyVBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(partyVBuffer);
				}
				if (privateBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(privateBuffer);
				}
				if (publicBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(publicBuffer);
				}
				if (handle.IsAllocated)
				{
					handle.Free();
				}
				this.FreeHandle(ref secret);
			}
			return result;
		}

		/// <summary>
		/// Imports this key with its private part, and the peer's public point, both as agreement
		/// blobs into one provider opened by the first import. The secret handle is returned and
		/// the caller must free it; the key and provider handles are freed here.
		/// </summary>
		private IntPtr AgreeSecretNative(EccKeyData publicKey)
		{
			IntPtr secret = IntPtr.Zero;
			IntPtr privateHandle = IntPtr.Zero;
			IntPtr publicHandle = IntPtr.Zero;
			IntPtr provider = IntPtr.Zero;
			IntPtr result;
			try
			{
				this.ImportKeyNative(base.PublicX, this.publicY, this.privateKey, true, true, ref privateHandle, ref provider);
				// The provider is already open at this point, so OpenProvider leaves it alone and
				// both keys share it.
				this.ImportKeyNative(publicKey.X, publicKey.Y, null, false, true, ref publicHandle, ref provider);
				uint status = NCryptSecretAgreement(privateHandle, publicHandle, out secret, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				result = secret;
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref publicHandle);
				this.FreeHandle(ref privateHandle);
			}
			return result;
		}

		/// <summary>
		/// Reads an exported CNG EC blob: an 8-byte header, then X, Y and, for a private blob, D,
		/// all of one length. An even byte 3 marks a private blob with three components. For
		/// example, a 104-byte private blob gives (104 - 8) / 3 = 32-byte components.
		/// </summary>
		public void ImportCngBlob(byte[] blob)
		{
			bool flag = blob[3] % 2 == 0;
			int num = flag ? 3 : 2;
			int num2 = (blob.Length - 8) / num;
			// Components shorter than 32 bytes are rejected. A public-only blob leaves privateKey
			// as it was.
			if (num2 < 32)
			{
				throw new CodecException("Invalid CNGKey");
			}
			base.PublicX = new byte[num2];
			this.publicY = new byte[num2];
			int num3 = 8;
			ArrayUtil.Copy(blob, num3, base.PublicX, 0, base.PublicX.Length);
			num3 += num2;
			ArrayUtil.Copy(blob, num3, this.publicY, 0, this.publicY.Length);
			if (flag)
			{
				this.privateKey = new byte[num2];
				num3 += num2;
				ArrayUtil.Copy(blob, num3, this.privateKey, 0, this.privateKey.Length);
			}
		}

		/// <summary>
		/// Returns the shared empty array when no key is loaded.
		/// </summary>
		public byte[] ExportKeyBlob(bool includePrivate, bool forAgreement)
		{
			if (base.PublicX != null && base.PublicX.Length > 0)
			{
				return this.BuildKeyBlob(base.PublicX, this.publicY, this.privateKey, includePrivate, forAgreement);
			}
			return EmptyBytes;
		}

		/// <summary>
		/// Drops the key material but keeps curveParameters and CurveId.
		/// </summary>
		public void ClearKeyMaterial()
		{
			base.PublicX = null;
			this.publicY = null;
			this.privateKey = null;
		}

		/// <summary>
		/// Header: "EC", then K for agreement or S for signing, then a digit chosen by curve index
		/// and private flag, then the component size written by ToBytesOfSizeLE in 4 bytes. After
		/// the header come X, Y and optionally D, each padded to that size. Curve index 1,
		/// agreement and private give tag ECK4, size 48 and 8 + 3 × 48 = 152 bytes.
		/// </summary>
		private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forAgreement)
		{
			TextBuilder builder = new TextBuilder();
			builder.AppendString("EC");
			builder.AppendChar(forAgreement ? 'K' : 'S');
			int size = CurveKeySize(this.CurveId);
			if (this.CurveId == 0)
			{
				builder.AppendString(includePrivate ? "2" : "1");
			}
			else if (this.CurveId == 1)
			{
				builder.AppendString(includePrivate ? "4" : "3");
			}
			else
			{
				// Any index outside 0–2 throws here, so no blob is built for an unknown curve.
				if (this.CurveId != 2)
				{
					throw new CodecException(702, "Not supported curve.");
				}
				builder.AppendString(includePrivate ? "6" : "5");
			}
			builder.AppendBytes(Asn1Codec.PemEncodingHelper.ToBytesOfSizeLE(size, 4));
			builder.AppendBytes(PadKeyComponent(x, size));
			builder.AppendBytes(PadKeyComponent(y, size));
			if (includePrivate)
			{
				builder.AppendBytes(PadKeyComponent(d, size));
			}
			return builder.ToByteArray();
		}

		/// <summary>
		/// Left-pads with zero bytes up to size, or strips leading zero bytes while the value is
		/// longer than size. Null and exact-length input come back as the same array. A 31-byte X
		/// for a 32-byte curve gains one zero in front; a 33-byte value starting with 00 loses it.
		/// </summary>
		public static byte[] PadKeyComponent(byte[] value, int size)
		{
			if (value == null || value.Length == size)
			{
				return value;
			}
			if (value.Length < size)
			{
				ByteBuffer buffer = new ByteBuffer();
				while (buffer.GetLength() + value.Length < size)
				{
					buffer.AppendByte(0);
				}
				buffer.AppendBytes(value);
				return buffer.ToArray();
			}
			while (value.Length > 0 && value[0] == 0 && value.Length > size)
			{
				value = CryptoBridge.RemoveLeadingZero(value);
			}
			return value;
		}

		/// <summary>
		/// CNG algorithm name for a new key on the current curve; empty for an unknown index.
		/// </summary>
		private string GetCngAlgorithmName()
		{
			if (this.CurveId == 0)
			{
				return P256AlgorithmName;
			}
			if (this.CurveId == 1)
			{
				return P384AlgorithmName;
			}
			if (this.CurveId == 2)
			{
				return P521AlgorithmName;
			}
			return "";
		}

		/// <summary>
		/// Opens the provider only while the handle is still zero, so one provider serves several
		/// imports within a single operation.
		/// </summary>
		private void OpenProvider(ref IntPtr provider)
		{
			if (provider == IntPtr.Zero)
			{
				uint status = NCryptOpenStorageProvider(out provider, KeyStorageProviderName, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
			}
		}

		/// <summary>
		/// Turns a CNG status into a CodecException. Three known codes get fixed messages; the rest
		/// show the status in lowercase hex without padding, so 255 becomes "Inner Error: 0xff".
		/// </summary>
		private void CheckStatus(uint status)
		{
			if (status == 0u)
			{
				return;
			}
			if (status == 2148073510u)
			{
				throw new CodecException("Inner Error: The supplied handle is invalid.");
			}
			if (status == 2148073512u || status == 2148073513u)
			{
				throw new CodecException("Inner Error: The buffer supplied to a function was too small.");
			}
			if (status == 2148073511u)
			{
				throw new CodecException("Inner Error: The parameter is incorrect.");
			}
			throw new CodecException("Inner Error: 0x" + Convert.ToString((long)status, 16));
		}

		/// <summary>
		/// Imports the full key as a signing blob and signs the digest as given, using the
		/// size-then-fill call pair. The layout of the result is whatever CNG returns;
		/// RawSignatureFormat is not read here.
		/// </summary>
		private byte[] SignHashNative(byte[] hash)
		{
			byte[] signature = null;
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			this.ImportKeyNative(base.PublicX, this.publicY, this.privateKey, true, false, ref key, ref provider);
			uint status = 0u;
			int size = 0;
			try
			{
				status = NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				signature = new byte[size];
				status = NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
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
		/// Imports only the public part. A verification status other than 0 is returned as false
		/// rather than thrown.
		/// </summary>
		private bool VerifyHashNative(byte[] hash, byte[] signature)
		{
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			try
			{
				this.ImportKeyNative(base.PublicX, this.publicY, this.privateKey, false, false, ref key, ref provider);
				uint status = NCryptVerifySignature(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
				return status == 0u;
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}

		/// <summary>
		/// Creates an unnamed key in the software provider, permits export through the Export
		/// Policy property, and finalizes it. It then exports the key as ECCPRIVATEBLOB with the
		/// size-then-fill call pair and loads the result through ImportCngBlob. The property is set
		/// before NCryptFinalizeKey, as CNG requires for the export policy.
		/// </summary>
		private void GenerateKeyNative()
		{
			uint status = 0u;
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			try
			{
				this.OpenProvider(ref provider);
				status = NCryptCreatePersistedKey(provider, out key, this.GetCngAlgorithmName(), null, 0, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				// ExportPolicyFlags as 4 bytes in machine byte order, from BitConverter.
				byte[] policy = BitConverter.GetBytes(ExportPolicyFlags);
				status = NCryptSetProperty(key, "Export Policy", policy, policy.Length, 2147483648u);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				status = NCryptFinalizeKey(key, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
					return;
				}
				int size = 0;
				status = NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				byte[] blob = new byte[size];
				status = NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out size, 0);
				if (status != 0u)
				{
					this.CheckStatus(status);
				}
				// Loading the exported blob fills PublicX, publicY and privateKey; the CNG key
				// itself is freed in finally.
				this.ImportCngBlob(blob);
			}
			finally
			{
				this.FreeHandle(ref provider);
				this.FreeHandle(ref key);
			}
		}

		/// <summary>
		/// Builds a blob from the given components and imports it, freeing any handle already held
		/// in key first. includePrivate chooses both the blob type string and whether D is written.
		/// </summary>
		private void ImportKeyNative(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forAgreement, ref IntPtr key, ref IntPtr provider)
		{
			byte[] blob = this.BuildKeyBlob(x, y, d, includePrivate, forAgreement);
			this.OpenProvider(ref provider);
			this.FreeHandle(ref key);
			uint status = NCryptImportKey(provider, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out key, blob, blob.Length, 0);
			if (status != 0u)
			{
				this.CheckStatus(status);
			}
		}

		/// <summary>
		/// Resets the handle to zero, so a second call on the same variable does nothing.
		/// </summary>
		private void FreeHandle(ref IntPtr handle)
		{
			if (handle != IntPtr.Zero)
			{
				NCryptFreeObject(handle);
				handle = IntPtr.Zero;
			}
		}

		public override void FromXmlString(string xmlString)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			return "";
		}

		public override string KeyExchangeAlgorithm
		{
			get
			{
				return "ECDsa";
			}
		}

		public override string SignatureAlgorithm
		{
			get
			{
				return null;
			}
		}

		~CngEccAlgorithm()
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// A string is resolved through CryptoBridge.CreateHashTransform and a HashAlgorithm
		/// instance is used directly; any other type throws ArgumentException.
		/// </summary>
		private static HashAlgorithm ResolveHashAlgorithm(object halg)
		{
			if (halg == null)
			{
				throw new ArgumentNullException("halg");
			}
			HashAlgorithm hash;
			if (halg is string)
			{
				hash = CryptoBridge.CreateHashTransform((string)halg);
			}
			else if (halg is HashAlgorithm)
			{
				hash = (HashAlgorithm)halg;
			}
			else
			{
				throw new ArgumentException("EC requires a hash.");
			}
			return hash;
		}

		/// <summary>
		/// Creates curve constants when missing and re-selects them when CurveId has changed, so
		/// SetCurveIndex takes effect on the next managed call.
		/// </summary>
		private void EnsureCurve()
		{
			if (this.curveParameters == null)
			{
				this.curveParameters = new EccCurveParameters();
			}
			if (this.curveParameters.GetCurveIndex() != this.CurveId)
			{
				this.curveParameters.SetCurveIndex(this.CurveId);
			}
		}

		/// <summary>
		/// IsValid on the curve is always required; the point and scalar check runs only when
		/// ValidatePoints is set.
		/// </summary>
		private void ValidateKey()
		{
			if (this.curveParameters == null || !this.curveParameters.IsValid())
			{
				throw new CryptographicException("Invalid curve parameters");
			}
			if (base.ValidatePoints)
			{
				if (!VerifyCurvePoint(this.curveParameters, this.privateKey, base.PublicX, this.publicY))
				{
					throw new CryptographicException("The key is invalid");
				}
			}
		}

		/// <summary>
		/// Picks a non-zero scalar as a random value reduced modulo the order, then passes the
		/// generator and that scalar to ComputeFieldInverse or ComputeChainStep, chosen by
		/// FieldType, for X and Y. Outputs are trimmed bytes that may be shorter than CurveKeySize;
		/// BuildKeyBlob pads them back.
		/// </summary>
		private static void GenerateKeyPair(EccKeyData parameters)
		{
			if (parameters.Curve == null)
			{
				parameters.Curve = new EccCurveParameters();
			}
			EccCurveParameters curve = parameters.Curve;
			// The curve object passed in may be set for another index, so it is re-selected first.
			if (curve.GetCurveIndex() != parameters.CurveIndex)
			{
				curve.SetCurveIndex(parameters.CurveIndex);
			}
			BigNumber gx = new BigNumber();
			BigNumber gy = new BigNumber();
			BigNumber a = new BigNumber();
			BigNumber b = new BigNumber();
			BigNumber order = new BigNumber();
			BigNumber prime = new BigNumber();
			BigNumber k = new BigNumber();
			BigNumber x = new BigNumber();
			BigNumber y = new BigNumber();
			BigNumber random = new BigNumber();
			BigNumber.SetFromByteRange(curve.Prime, 0, curve.Prime.Length, prime);
			BigNumber.SetFromByteRange(curve.Order, 0, curve.Order.Length, order);
			EccCurveParameters.ToFieldElement(curve.Gx, prime, ref gx);
			EccCurveParameters.ToFieldElement(curve.Gy, prime, ref gy);
			EccCurveParameters.ToFieldElement(curve.A, prime, ref a);
			EccCurveParameters.ToFieldElement(curve.B, prime, ref b);
			// Draws again until the reduced value is non-zero, because a zero scalar cannot serve
			// as a key.
			do
			{
				BigNumber.FillRandom(random, order.Length);
				BigNumber.Mod(random, order, ref k);
			}
			while (BigNumber.IsZero(k));
			if (curve.FieldType == 24577)
			{
				BinaryFieldArithmetic.ComputeFieldInverse(gx, gy, prime, a, k, curve.ReductionType, ref x, ref y);
			}
			else if (curve.FieldType == 24578)
			{
				BinaryFieldArithmetic.ComputeChainStep(gx, gy, a, b, prime, k, curve.ReductionType, ref x, ref y);
			}
			else
			{
				// Only the two FieldType values handled above are supported.
				throw new CryptographicException("Unsupported field");
			}
			parameters.D = BinaryFieldArithmetic.ToTrimmedBytes(k);
			parameters.X = BinaryFieldArithmetic.ToTrimmedBytes(x);
			parameters.Y = BinaryFieldArithmetic.ToTrimmedBytes(y);
		}

		/// <summary>
		/// Managed signing: turns the hash into e, draws a nonce k until r (the x output of the
		/// FieldType routine for k, reduced modulo the order) is non-zero, then computes s = (d·r +
		/// e)·k⁻¹ mod order, with k⁻¹ taken from ExtendedGcd.
		/// </summary>
		private byte[] SignHashManaged(byte[] hash)
		{
			this.EnsureCurve();
			byte[] order = this.curveParameters.Order;
			byte[] prime = this.curveParameters.Prime;
			byte[] d = this.privateKey;
			byte[] a = this.curveParameters.A;
			byte[] b = this.curveParameters.B;
			byte[] gx = this.curveParameters.Gx;
			byte[] gy = this.curveParameters.Gy;
			int reduction = this.curveParameters.ReductionType;
			int fieldType = this.curveParameters.FieldType;
			// Every curve constant and the private key must be present and non-empty.
			if (!(order != null && order.Length != 0 && prime != null && prime.Length != 0 && d != null && d.Length != 0 && a != null && a.Length != 0 && b != null && b.Length != 0 && gx != null && gx.Length != 0 && gy != null && gy.Length != 0))
			{
				throw new CryptographicException("Bad key material.");
			}
			this.ValidateKey();
			BigNumber e = new BigNumber();
			BigNumber gxValue = new BigNumber();
			BigNumber gyValue = new BigNumber();
			BigNumber aValue = new BigNumber();
			BigNumber bValue = new BigNumber();
			BigNumber orderValue = new BigNumber();
			BigNumber primeValue = new BigNumber();
			BigNumber dValue = new BigNumber();
			BigNumber r = new BigNumber();
			BigNumber s = new BigNumber();
			BigNumber px = new BigNumber();
			BigNumber py = new BigNumber();
			BigNumber k = new BigNumber();
			BigNumber kInverse = new BigNumber();
			BigNumber temp = new BigNumber();
			BigNumber.SetFromByteRange(prime, 0, prime.Length, primeValue);
			BigNumber.SetFromByteRange(order, 0, order.Length, orderValue);
			EccCurveParameters.ToFieldElement(gx, primeValue, ref gxValue);
			EccCurveParameters.ToFieldElement(gy, primeValue, ref gyValue);
			EccCurveParameters.ToFieldElement(a, primeValue, ref aValue);
			EccCurveParameters.ToFieldElement(b, primeValue, ref bValue);
			// Order size in bytes, rounded up: a 256-bit order gives 32.
			int orderBytes = BigNumber.BitLength(orderValue) + 7 >> 3;
			BigNumber.SetFromByteRange(hash, 0, hash.Length, e);
			BigNumber.SetFromByteRange(d, 0, d.Length, dValue);
			if (!this.RawSignatureFormat)
			{
				if (BigNumber.IsGreater(orderValue, e))
				{
					BigNumber.Mod(e, orderValue, ref temp);
					BigNumber.Assign(ref e, temp);
				}
			}
			else
			{
				// Raw mode keeps only as many leading bits of the hash as the order has: a 64-byte
				// hash with a 256-bit order shifts e right by 512 - 256 = 256 bits. Shorter hashes
				// are left alone.
				int shift = (hash.Length << 3) - BigNumber.BitLength(orderValue);
				if (shift > 0)
				{
					BigNumber.ShiftRightBits(e, shift);
				}
			}
			do
			{
				// (orderBytes + 3) >> 2 is the order size rounded up to 4-byte units, so 32 bytes
				// give 8.
				BigNumber.FillRandom(k, orderBytes + 3 >> 2);
				BigNumber.Mod(k, orderValue, ref temp);
				// A zero remainder is replaced by 0 + 1, so k is never zero.
				if (BigNumber.IsZero(temp))
				{
					BigNumber.AddWord(temp, 1u, k);
				}
				else
				{
					BigNumber.Assign(ref k, temp);
				}
				if (fieldType == 24577)
				{
					BinaryFieldArithmetic.ComputeFieldInverse(gxValue, gyValue, primeValue, aValue, k, reduction, ref px, ref py);
				}
				else if (fieldType == 24578)
				{
					BinaryFieldArithmetic.ComputeChainStep(gxValue, gyValue, aValue, bValue, primeValue, k, reduction, ref px, ref py);
				}
				else
				{
					throw new CryptographicException("Unsupported field");
				}
				// A zero r cannot appear in a signature, so a new k is drawn.
				BigNumber.Mod(px, orderValue, ref r);
			}
			while (BigNumber.IsZero(r));
			// s = (d·r + e)·k⁻¹ mod order, reusing px and py as scratch.
			BigNumber.ExtendedGcd(k, orderValue, ref temp, ref kInverse);
			BigNumber.Multiply(dValue, r, ref py);
			BigNumber.Add(py, e, px);
			BigNumber.Multiply(px, kInverse, ref py);
			BigNumber.Mod(py, orderValue, ref s);
			// Trimmed bytes, so r and s may be shorter than the order size and may differ in
			// length.
			byte[] array = BinaryFieldArithmetic.ToTrimmedBytes(r);
			byte[] array2 = BinaryFieldArithmetic.ToTrimmedBytes(s);
			byte[] array3;
			// Raw layout is r followed directly by s.
			if (this.RawSignatureFormat)
			{
				array3 = new byte[array.Length + array2.Length];
				ArrayUtil.Copy(array, 0, array3, 0, array.Length);
				ArrayUtil.Copy(array2, 0, array3, array.Length, array2.Length);
			}
			else
			{
				// DER SEQUENCE of two INTEGERs: tag 48 and a length, then tag 2, length and value
				// for each. The sequence length is both values plus four tag and length bytes;
				// above 127 it takes the long form 129 plus one length byte. Two 33-byte values
				// give 70 and a 72-byte signature; two 67-byte values give 138 and 141 bytes.
				array = DerUnsigned(array);
				array2 = DerUnsigned(array2);
				int seqLength = array.Length + array2.Length + 4;
				array3 = new byte[seqLength + ((seqLength > 127) ? 3 : 2)];
				int num3 = 0;
				array3[num3++] = 48;
				if (seqLength > 127)
				{
					array3[num3++] = 129;
				}
				array3[num3++] = (byte)(seqLength & 255);
				array3[num3++] = 2;
				array3[num3++] = (byte)(array.Length & 255);
				ArrayUtil.Copy(array, 0, array3, num3, array.Length);
				num3 += array.Length;
				array3[num3++] = 2;
				array3[num3++] = (byte)(array2.Length & 255);
				ArrayUtil.Copy(array2, 0, array3, num3, array2.Length);
			}
			return array3;
		}

		/// <summary>
		/// Prefixes a zero byte when the high bit is set, so DER reads the value as positive; empty
		/// input becomes a single zero byte. For example, 32 bytes starting 0x9F become 33 bytes
		/// starting 00 9F.
		/// </summary>
		private static byte[] DerUnsigned(byte[] value)
		{
			if (value.Length > 0 && (value[0] & 128) == 0)
			{
				return value;
			}
			byte[] result = new byte[value.Length + 1];
			ArrayUtil.Copy(value, 0, result, 1, value.Length);
			return result;
		}

		/// <summary>
		/// Splits the signature into r and s and requires 0 &lt; r, s ≤ order. It then computes u1
		/// = e·w and u2 = r·w modulo the order, with w from ExtendedGcd of s and the order,
		/// combines the FieldType routine results for the generator and the public point, and
		/// accepts when that x modulo the order equals r.
		/// </summary>
		private bool VerifyHashManaged(byte[] hash, byte[] signature)
		{
			this.EnsureCurve();
			this.ValidateKey();
			// Signatures accepted by CryptoBridge.IsValidRsaPublicKeyDer are parsed as DER; all
			// others as raw r||s.
			bool isDer = CryptoBridge.IsValidRsaPublicKeyDer(signature);
			byte[] rBytes;
			byte[] sBytes;
			int sLength;
			if (isDer)
			{
				// signature[1] is the sequence length; offset 3 skips the sequence tag, its length
				// and the first INTEGER tag, landing on r's length byte.
				int totalLength = signature[1];
				int offset = 3;
				// Past 127 bytes the sequence length takes the long form: 129, then the length.
				if (totalLength == 129)
				{
					totalLength = signature[2];
					offset = 4;
				}
				rBytes = new byte[(int)signature[offset++]];
				ArrayUtil.Copy(signature, offset, rBytes, 0, rBytes.Length);
				// Skips r and the INTEGER tag so offset lands on s's length byte.
				offset += rBytes.Length + 1;
				sLength = signature[offset++];
				if (sLength <= 0)
				{
					return false;
				}
				sBytes = new byte[sLength];
				ArrayUtil.Copy(signature, offset, sBytes, 0, sBytes.Length);
				// The declared sequence length must equal both values plus their four tag and
				// length bytes, e.g. 33 + 33 + 4 = 70.
				if (totalLength != sBytes.Length + rBytes.Length + 4)
				{
					return false;
				}
			}
			else
			{
				// Raw form is split in half, and the extra byte of an odd length goes to s: 64
				// bytes give 32 and 32, 65 give 32 and 33.
				rBytes = new byte[signature.Length / 2];
				ArrayUtil.Copy(signature, 0, rBytes, 0, rBytes.Length);
				sLength = signature.Length - signature.Length / 2;
				if (sLength <= 0)
				{
					return false;
				}
				sBytes = new byte[sLength];
				ArrayUtil.Copy(signature, rBytes.Length, sBytes, 0, sLength);
			}
			byte[] order = this.curveParameters.Order;
			byte[] prime = this.curveParameters.Prime;
			byte[] a = this.curveParameters.A;
			byte[] b = this.curveParameters.B;
			byte[] gx = this.curveParameters.Gx;
			byte[] gy = this.curveParameters.Gy;
			byte[] x = base.PublicX;
			byte[] y = this.publicY;
			int reduction = this.curveParameters.ReductionType;
			int fieldType = this.curveParameters.FieldType;
			// All curve constants and both public coordinates must be present; the private key is
			// not needed for verification.
			if (!(order != null && order.Length != 0 && prime != null && prime.Length != 0 && a != null && a.Length != 0 && b != null && b.Length != 0 && gx != null && gx.Length != 0 && gy != null && gy.Length != 0 && x != null && x.Length != 0 && y != null && y.Length != 0))
			{
				throw new CryptographicException("Bad key material.");
			}
			BigNumber e = new BigNumber();
			BigNumber gxValue = new BigNumber();
			BigNumber gyValue = new BigNumber();
			BigNumber aValue = new BigNumber();
			BigNumber bValue = new BigNumber();
			BigNumber orderValue = new BigNumber();
			BigNumber primeValue = new BigNumber();
			BigNumber qx = new BigNumber();
			BigNumber qy = new BigNumber();
			BigNumber r = new BigNumber();
			BigNumber s = new BigNumber();
			BigNumber w = new BigNumber();
			BigNumber u1x = new BigNumber();
			BigNumber u1y = new BigNumber();
			BigNumber u2x = new BigNumber();
			BigNumber u2y = new BigNumber();
			BigNumber u1 = new BigNumber();
			BigNumber u2 = new BigNumber();
			BigNumber temp = new BigNumber();
			BigNumber.SetFromByteRange(prime, 0, prime.Length, primeValue);
			BigNumber.SetFromByteRange(order, 0, order.Length, orderValue);
			EccCurveParameters.ToFieldElement(gx, primeValue, ref gxValue);
			EccCurveParameters.ToFieldElement(gy, primeValue, ref gyValue);
			EccCurveParameters.ToFieldElement(a, primeValue, ref aValue);
			EccCurveParameters.ToFieldElement(b, primeValue, ref bValue);
			// Public coordinates longer than the prime's byte size, such as 33 bytes on a 256-bit
			// prime, fail verification instead of being reduced.
			int fieldBytes = BigNumber.BitLength(primeValue) + 7 >> 3;
			if (x.Length > fieldBytes || y.Length > fieldBytes)
			{
				return false;
			}
			EccCurveParameters.ToFieldElement(x, primeValue, ref qx);
			EccCurveParameters.ToFieldElement(y, primeValue, ref qy);
			BigNumber.SetFromByteRange(hash, 0, hash.Length, e);
			BigNumber.SetFromByteRange(rBytes, 0, rBytes.Length, r);
			BigNumber.SetFromByteRange(sBytes, 0, sBytes.Length, s);
			if (isDer)
			{
				if (BigNumber.IsGreater(orderValue, e))
				{
					BigNumber.Mod(e, orderValue, ref temp);
					BigNumber.Assign(ref e, temp);
				}
			}
			else
			{
				// Raw mode truncates e the same way SignHashManaged does, so signer and verifier
				// work on the same e.
				int shift = (hash.Length << 3) - BigNumber.BitLength(orderValue);
				if (shift > 0)
				{
					BigNumber.ShiftRightBits(e, shift);
				}
			}
			if (!(!BigNumber.IsGreater(r, orderValue) && !BigNumber.IsGreater(s, orderValue) && !BigNumber.IsZero(r) && !BigNumber.IsZero(s)))
			{
				return false;
			}
			// w comes from ExtendedGcd of s and the order; u1 = e·w and u2 = r·w, both reduced
			// modulo the order.
			BigNumber.ExtendedGcd(s, orderValue, ref temp, ref w);
			BigNumber.Multiply(w, e, ref temp);
			BigNumber.Mod(temp, orderValue, ref u1);
			BigNumber.Multiply(w, r, ref temp);
			BigNumber.Mod(temp, orderValue, ref u2);
			// The generator with u1 and the public point with u2 each go through the FieldType
			// routine. The combining step then writes its result into gxValue and gyValue, which
			// are reused as output.
			if (fieldType == 24577)
			{
				BinaryFieldArithmetic.ComputeFieldInverse(gxValue, gyValue, primeValue, aValue, u1, reduction, ref u1x, ref u1y);
				BinaryFieldArithmetic.ComputeFieldInverse(qx, qy, primeValue, aValue, u2, reduction, ref u2x, ref u2y);
				BinaryFieldArithmetic.ConditionalFieldStep(u1x, u1y, u2x, u2y, primeValue, aValue, reduction, ref gxValue, ref gyValue);
			}
			else if (fieldType == 24578)
			{
				BinaryFieldArithmetic.ComputeChainStep(gxValue, gyValue, aValue, bValue, primeValue, u1, reduction, ref u1x, ref u1y);
				BinaryFieldArithmetic.ComputeChainStep(qx, qy, aValue, bValue, primeValue, u2, reduction, ref u2x, ref u2y);
				BinaryFieldArithmetic.ComputeTraceStep(u1x, u1y, u2x, u2y, aValue, primeValue, reduction, ref gxValue, ref gyValue);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			// An empty x from the combining step counts as a failed verification.
			if (gxValue.Length == 0)
			{
				return false;
			}
			BigNumber.Mod(gxValue, orderValue, ref temp);
			return BigNumber.IsEqual(temp, r);
		}

		/// <summary>
		/// Agrees a secret with this private key and the peer point through ComputePrfOutput,
		/// without the cofactor. Code 12 turns it into 48 bytes of TLS PRF output; every other code
		/// hashes prefix, secret and suffix once, and HMAC codes 7–11 key that hash with hmacKey.
		/// </summary>
		private byte[] DeriveKeyManaged(EccKeyData publicKey, int kdfHash, byte[] secretPrepend, byte[] secretAppend, byte[] hmacKey)
		{
			this.EnsureCurve();
			this.ValidateKey();
			this.ValidateAgreement(publicKey);
			byte[] secret = ComputePrfOutput(this.privateKey, publicKey, false);
			byte[] result;
			if (kdfHash == 12)
			{
				result = TlsPrf(secret, secretPrepend, secretAppend, 48);
			}
			else
			{
				HashAlgorithm hash = CreateKdfHash(kdfHash);
				if (kdfHash >= 7 && kdfHash <= 11)
				{
					((KeyedHashAlgorithm)hash).Key = hmacKey;
				}
				// A missing prefix or suffix becomes empty, so the plain case can hash just the
				// secret.
				if (secretPrepend == null)
				{
					secretPrepend = EmptyBytes;
				}
				if (secretAppend == null)
				{
					secretAppend = EmptyBytes;
				}
				hash.TransformBlock(secretPrepend, 0, secretPrepend.Length, secretPrepend, 0);
				hash.TransformBlock(secret, 0, secret.Length, secret, 0);
				hash.TransformFinalBlock(secretAppend, 0, secretAppend.Length);
				result = CryptoBridge.GetHashValue(hash);
			}
			return result;
		}

		/// <summary>
		/// otherInfo is algorithmId, partyUInfo, partyVInfo, then the optional private and public
		/// info, concatenated without length fields. The key is 32 bytes from ConcatKdf with
		/// SHA-256.
		/// </summary>
		private byte[] DeriveConcatManaged(EccKeyData publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] privateInfo, byte[] publicInfo)
		{
			this.EnsureCurve();
			this.ValidateKey();
			this.ValidateAgreement(publicKey);
			if (algorithmId == null || algorithmId.Length <= 0)
			{
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (partyUInfo == null || partyUInfo.Length <= 0)
			{
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (partyVInfo == null || partyVInfo.Length <= 0)
			{
				throw new CryptographicException("PartyVInfo  must be specified.");
			}
			byte[] secret = ComputePrfOutput(this.privateKey, publicKey, false);
			// Total otherInfo size; null optional parts add 0.
			int num = algorithmId.Length + partyUInfo.Length + partyVInfo.Length + ((privateInfo != null) ? privateInfo.Length : 0) + ((publicInfo != null) ? publicInfo.Length : 0);
			byte[] array = new byte[num];
			num = 0;
			ArrayUtil.Copy(algorithmId, 0, array, num, algorithmId.Length);
			num += algorithmId.Length;
			ArrayUtil.Copy(partyUInfo, 0, array, num, partyUInfo.Length);
			num += partyUInfo.Length;
			ArrayUtil.Copy(partyVInfo, 0, array, num, partyVInfo.Length);
			num += partyVInfo.Length;
			if (privateInfo != null)
			{
				ArrayUtil.Copy(privateInfo, 0, array, num, privateInfo.Length);
				num += privateInfo.Length;
			}
			if (publicInfo != null)
			{
				ArrayUtil.Copy(publicInfo, 0, array, num, publicInfo.Length);
			}
			return ConcatKdf(secret, CryptoBridge.CreateHashTransform("SHA256"), 32, array);
		}

		/// <summary>
		/// Each round hashes a 4-byte counter from IntToBytesBigEndian starting at 1, then the
		/// secret, then otherInfo, and writes one hash-length block. The number of rounds is
		/// keyLength / hash size, at least one: SHA-256 with keyLength 32 gives one round filling
		/// all 32 bytes.
		/// </summary>
		private static byte[] ConcatKdf(byte[] secret, HashAlgorithm hash, int keyLength, byte[] otherInfo)
		{
			int num = CryptoBridge.GetHashSize(hash) / 8;
			int num2 = keyLength / num;
			if (num2 < 1)
			{
				num2 = 1;
			}
			byte[] array = new byte[keyLength];
			if (otherInfo == null)
			{
				otherInfo = EmptyBytes;
			}
			for (int i = 1; i <= num2; i++)
			{
				byte[] array2 = Asn1Codec.PemEncodingHelper.IntToBytesBigEndian(i, 4);
				// Initialize resets the hash so each round starts from a clean state.
				hash.Initialize();
				hash.TransformBlock(array2, 0, array2.Length, array2, 0);
				hash.TransformBlock(secret, 0, secret.Length, secret, 0);
				hash.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
				byte[] array3 = CryptoBridge.GetHashValue(hash);
				ArrayUtil.Copy(array3, 0, array, (i - 1) * num, num);
			}
			return array;
		}

		/// <summary>
		/// The seed given to KeyDerivation.DeriveCombined is label followed by seed when a label is
		/// present, otherwise seed alone.
		/// </summary>
		private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			byte[] array = seed;
			if (label != null && label.Length > 0)
			{
				array = new byte[seed.Length + label.Length];
				ArrayUtil.Copy(label, 0, array, 0, label.Length);
				ArrayUtil.Copy(seed, 0, array, label.Length, seed.Length);
			}
			return KeyDerivation.DeriveCombined(secret, array, length);
		}

		/// <summary>
		/// Shared secret for agreement: the peer point and private scalar go through the FieldType
		/// routine, and the x result is returned as trimmed bytes. If longer than the field byte
		/// size, only the last bytes are kept. A missing publicKey.Curve is filled from its
		/// CurveIndex, which changes the caller's object.
		/// </summary>
		public static byte[] ComputePrfOutput(byte[] privateKeyBytes, EccKeyData publicKey, bool useCofactor)
		{
			if (publicKey.Curve == null)
			{
				publicKey.Curve = new EccCurveParameters();
				publicKey.Curve.SetCurveIndex(publicKey.CurveIndex);
			}
			EccCurveParameters curve = publicKey.Curve;
			byte[] x = publicKey.X;
			byte[] y = publicKey.Y;
			byte[] d = privateKeyBytes;
			byte[] order = curve.Order;
			byte[] prime = curve.Prime;
			byte[] a = curve.A;
			byte[] b = curve.B;
			int reduction = curve.ReductionType;
			int fieldType = curve.FieldType;
			BigNumber px = new BigNumber();
			BigNumber py = new BigNumber();
			BigNumber aValue = new BigNumber();
			BigNumber bValue = new BigNumber();
			BigNumber orderValue = new BigNumber();
			BigNumber primeValue = new BigNumber();
			BigNumber scalar = new BigNumber();
			BigNumber sx = new BigNumber();
			BigNumber sy = new BigNumber();
			BigNumber.SetFromByteRange(x, 0, x.Length, px);
			BigNumber.SetFromByteRange(y, 0, y.Length, py);
			BigNumber.SetFromByteRange(order, 0, order.Length, orderValue);
			BigNumber.SetFromByteRange(d, 0, d.Length, scalar);
			BigNumber.SetFromByteRange(prime, 0, prime.Length, primeValue);
			BigNumber.SetFromByteRange(a, 0, a.Length, aValue);
			BigNumber.SetFromByteRange(b, 0, b.Length, bValue);
			// Adds the scalar to itself Cofactor - 1 times, giving d × Cofactor; a cofactor of 4
			// turns d into 4d. Curves with cofactor 1 skip this step.
			if (useCofactor && curve.Cofactor > 1)
			{
				BigNumber original = new BigNumber();
				BigNumber.Assign(ref original, scalar);
				for (int i = 1; i < curve.Cofactor; i++)
				{
					BigNumber.Add(scalar, original, scalar);
				}
			}
			if (fieldType == 24577)
			{
				BinaryFieldArithmetic.ComputeFieldInverse(px, py, primeValue, aValue, scalar, reduction, ref sx, ref sy);
			}
			else if (fieldType == 24578)
			{
				BinaryFieldArithmetic.ComputeChainStep(px, py, aValue, bValue, primeValue, scalar, reduction, ref sx, ref sy);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			byte[] shared = BinaryFieldArithmetic.ToTrimmedBytes(sx);
			// Field size in bytes, rounded up; 521 bits give (521 + 7) >> 3 = 66.
			int size = curve.GetFieldBits();
			size = size + 7 >> 3;
			// Only over-long output is cut; shorter output keeps its trimmed length without
			// padding.
			if (shared.Length > size)
			{
				byte[] truncated = new byte[size];
				ArrayUtil.Copy(shared, shared.Length - size, truncated, 0, size);
				return truncated;
			}
			return shared;
		}

		/// <summary>
		/// Plain codes create a hash and HMAC codes a keyed hash that the caller then keys; unknown
		/// codes fall back to SHA1.
		/// </summary>
		private static HashAlgorithm CreateKdfHash(int kdfHash)
		{
			HashAlgorithm hash;
			switch (kdfHash)
			{
			case 0:
				hash = CryptoBridge.CreateHashTransform("SHA1");
				break;
			case 7:
				hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA1");
				break;
			case 1:
				hash = CryptoBridge.CreateHashTransform("SHA256");
				break;
			case 8:
				hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA256");
				break;
			case 2:
				hash = CryptoBridge.CreateHashTransform("SHA384");
				break;
			case 9:
				hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA384");
				break;
			case 3:
				hash = CryptoBridge.CreateHashTransform("SHA512");
				break;
			case 10:
				hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA512");
				break;
			case 4:
				hash = CryptoBridge.CreateHashTransform("MD2");
				break;
			case 5:
				hash = CryptoBridge.CreateHashTransform("MD4");
				break;
			case 6:
				hash = CryptoBridge.CreateHashTransform("MD5");
				break;
			case 11:
				hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACMD5");
				break;
			default:
				hash = CryptoBridge.CreateHashTransform("SHA1");
				break;
			}
			return hash;
		}

		/// <summary>
		/// Starts an encryption stream and needs only the public key. It generates an ephemeral
		/// pair on the current curve and stores its encoded point in EphemeralPublicKey for
		/// TransformBlocks to emit. The cipher and MAC are keyed from agreement between the
		/// ephemeral private scalar and this key's public point.
		/// </summary>
		public void EnsureKeyData()
		{
			if (base.PublicX == null || this.publicY == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			EccKeyData ephemeral = new EccKeyData();
			ephemeral.CurveIndex = this.CurveId;
			GenerateKeyPair(ephemeral);
			EccCurveParameters curve = ephemeral.Curve;
			this.EphemeralPublicKey = EccCurveParameters.EncodePoint(ephemeral.X, ephemeral.Y, curve, false, false);
			EccKeyData recipient = new EccKeyData();
			recipient.X = base.PublicX;
			recipient.Y = this.publicY;
			recipient.CurveIndex = this.CurveId;
			this.InitializeCipher(ephemeral.D, recipient, this.EphemeralPublicKey, true);
		}

		/// <summary>
		/// Encrypts a whole buffer in 64 KiB chunks: ephemeral point, cipher blocks, padded final
		/// block and MAC tag. The size is point plus tag plus the length rounded up to the next
		/// whole block: 100 bytes with a 65-byte point, 16-byte blocks and a 20-byte tag give 65 +
		/// 20 + 100 + 16 - 4 = 197.
		/// </summary>
		public byte[] EncryptData(byte[] data)
		{
			int length = data.Length;
			int remaining = length;
			int offset = 0;
			int written = 0;
			// A new ephemeral key is generated on every call.
			this.EnsureKeyData();
			int macSize = CryptoBridge.GetHashSize(this.macAlgorithm) / 8;
			int blockSize = CryptoBridge.GetInputBlockSize(this.cipherContext.Transform);
			int pointLength = this.EphemeralPublicKey.Length;
			int total = pointLength + macSize + length + blockSize - length % blockSize;
			byte[] output = new byte[total];
			byte[] chunk;
			while (remaining > 0)
			{
				// 65536-byte chunks are whole blocks for both 8- and 16-byte block sizes, so only
				// the last chunk can leave bytes in PendingData.
				int count = Math.Min(65536, remaining);
				chunk = this.TransformBlocks(data, offset, count);
				ArrayUtil.Copy(chunk, 0, output, written, chunk.Length);
				written += chunk.Length;
				offset += count;
				remaining -= count;
			}
			chunk = this.FinishTransform();
			ArrayUtil.Copy(chunk, 0, output, written, chunk.Length);
			return output;
		}

		/// <summary>
		/// Whole-buffer decryption: PrepareCipher, one DecryptBlocks call over all input, then
		/// FinishDecrypt, which checks the tag before decrypting the final block.
		/// </summary>
		public byte[] DecryptData(byte[] data)
		{
			this.PrepareCipher();
			int length = data.Length;
			byte[] head = this.DecryptBlocks(data, 0, length);
			byte[] tail = this.FinishDecrypt();
			if (tail != null && tail.Length != 0)
			{
				byte[] array = new byte[head.Length + tail.Length];
				ArrayUtil.Copy(head, 0, array, 0, head.Length);
				ArrayUtil.Copy(tail, 0, array, head.Length, tail.Length);
				return array;
			}
			return head;
		}

		/// <summary>
		/// Streaming encryption step. It opens a stream on first use, emits the ephemeral point
		/// once, and joins leftover PendingData with the new input. All whole blocks are encrypted,
		/// the ciphertext just written is fed into the MAC, and any tail shorter than a block waits
		/// in PendingData for the next call or FinishTransform.
		/// </summary>
		public byte[] TransformBlocks(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			bool includePoint = false;
			if (this.cipherContext.Transform == null && this.macAlgorithm == null)
			{
				this.EnsureKeyData();
			}
			if (this.EphemeralPublicKey != null)
			{
				includePoint = true;
			}
			int blockSize = CryptoBridge.GetInputBlockSize(this.cipherContext.Transform);
			int pending = (base.PendingData == null) ? 0 : base.PendingData.Length;
			int outputSize;
			if (includePoint)
			{
				// First call: the point plus the whole blocks of this input; count 100 with
				// 16-byte blocks and a 65-byte point gives 65 + 96 = 161.
				outputSize = this.EphemeralPublicKey.Length + count / blockSize * blockSize;
			}
			else
			{
				// Later calls: the whole blocks of pending plus new bytes; 4 pending and 30 new
				// give 32 with 16-byte blocks.
				outputSize = (count + pending) / blockSize * blockSize;
			}
			byte[] output = new byte[outputSize];
			int written = 0;
			if (includePoint)
			{
				ArrayUtil.Copy(this.EphemeralPublicKey, 0, output, written, this.EphemeralPublicKey.Length);
				written += this.EphemeralPublicKey.Length;
				// Cleared so the point is written only once per stream.
				this.EphemeralPublicKey = null;
			}
			byte[] input;
			int inputOffset;
			int inputCount;
			if (pending > 0)
			{
				inputCount = pending + count;
				inputOffset = 0;
				input = new byte[inputCount];
				ArrayUtil.Copy(base.PendingData, 0, input, 0, pending);
				ArrayUtil.Copy(data, offset, input, pending, count);
				base.PendingData = null;
			}
			else
			{
				input = data;
				inputOffset = offset;
				inputCount = count;
			}
			while (inputCount / blockSize > 0)
			{
				int transformed;
				try
				{
					transformed = this.cipherContext.Transform.TransformBlock(input, inputOffset, inputCount / blockSize * blockSize, output, written);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.Message);
				}
				// The MAC covers the ciphertext, in the order it was produced.
				this.macAlgorithm.TransformBlock(output, written, transformed, output, written);
				written += transformed;
				inputOffset += transformed;
				inputCount -= transformed;
			}
			// Bytes that do not fill a block wait for the next call.
			if (inputCount > 0)
			{
				base.PendingData = new byte[inputCount];
				ArrayUtil.Copy(input, inputOffset, base.PendingData, 0, inputCount);
			}
			return output;
		}

		/// <summary>
		/// Encrypts the pending tail with padding, adds it to the MAC and appends the tag from
		/// ComputeMac. It then resets Transform, macAlgorithm and PendingData, so the next
		/// TransformBlocks call opens a new stream; it must come after every TransformBlocks call
		/// of the stream.
		/// </summary>
		public byte[] FinishTransform()
		{
			int blockSize = CryptoBridge.GetInputBlockSize(this.cipherContext.Transform);
			int pending = (base.PendingData == null) ? 0 : base.PendingData.Length;
			// One padded block plus the tag, e.g. 16 + 20 = 36 bytes for AES with HMACSHA1.
			int size = blockSize + CryptoBridge.GetHashSize(this.macAlgorithm) / 8;
			byte[] output = new byte[size];
			int written = 0;
			if (base.PendingData == null)
			{
				base.PendingData = EmptyBytes;
			}
			byte[] finalBlock;
			try
			{
				finalBlock = this.cipherContext.Transform.TransformFinalBlock(base.PendingData, 0, pending);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(ex.Message);
			}
			ArrayUtil.Copy(finalBlock, 0, output, written, finalBlock.Length);
			written += finalBlock.Length;
			this.macAlgorithm.TransformBlock(finalBlock, 0, finalBlock.Length, finalBlock, 0);
			byte[] mac = ComputeMac(this.macAlgorithm, this.cipherContext.InitVector, base.IncludeEphemeralKey);
			ArrayUtil.Copy(mac, 0, output, written, mac.Length);
			this.cipherContext.Transform = null;
			this.macAlgorithm = null;
			base.PendingData = null;
			return output;
		}

		/// <summary>
		/// Readies this key for decryption. It requires all three key parts, clears any stored
		/// ephemeral point and sets EncodedPointLength, the number of leading ciphertext bytes that
		/// DecryptBlocks reads as the sender's point.
		/// </summary>
		public void PrepareCipher()
		{
			if (base.PublicX == null || this.publicY == null || this.privateKey == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			this.EphemeralPublicKey = null;
			this.EnsureCurve();
			if (this.curveParameters.FieldType == 24577)
			{
				// Two coordinates of (bits + 7) >> 3 bytes plus the tag byte: 256 bits give 65,
				// 521 bits give 133.
				this.EncodedPointLength = (EccCurveParameters.GetBitLength(this.curveParameters.Prime) + 7 >> 3 << 1) + 1;
			}
			else
			{
				// Same layout, rounded with (bits + 6) >> 3; 233 bits give 2 × 29 + 1 = 59.
				this.EncodedPointLength = (EccCurveParameters.GetBitLength(this.curveParameters.Prime) + 7 - 1 >> 3 << 1) + 1;
			}
		}

		/// <summary>
		/// Streaming decryption step. It first collects the sender's point, possibly across calls,
		/// and keys the cipher once the point is complete. It then always holds back the tag length
		/// plus one block, because the last block needs padding removal and the tag is checked in
		/// FinishDecrypt.
		/// </summary>
		public byte[] DecryptBlocks(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			byte[] input;
			int inputOffset;
			int inputCount;
			// Point not yet complete: takes as many bytes as are still missing.
			if (this.EphemeralPublicKey == null || this.EphemeralPublicKey.Length < this.EncodedPointLength)
			{
				int have = (this.EphemeralPublicKey == null) ? 0 : this.EphemeralPublicKey.Length;
				int take = Math.Min(count, this.EncodedPointLength - have);
				byte[] point = new byte[take + have];
				if (have > 0)
				{
					ArrayUtil.Copy(this.EphemeralPublicKey, 0, point, 0, have);
				}
				ArrayUtil.Copy(data, offset, point, have, take);
				offset += take;
				this.EphemeralPublicKey = point;
				// Once EncodedPointLength bytes are collected, the point must start with 0x04. Its
				// halves become the sender's X and Y, and the cipher and MAC are keyed with this
				// private key.
				if (this.EncodedPointLength == this.EphemeralPublicKey.Length)
				{
					if (this.EphemeralPublicKey[0] != 4)
					{
						throw new CryptographicException("Public key not found");
					}
					int coordinateLength = this.EncodedPointLength - 1 >> 1;
					byte[] x = new byte[coordinateLength];
					byte[] y = new byte[coordinateLength];
					ArrayUtil.Copy(this.EphemeralPublicKey, 1, x, 0, coordinateLength);
					ArrayUtil.Copy(this.EphemeralPublicKey, 1 + coordinateLength, y, 0, coordinateLength);
					EccKeyData sender = new EccKeyData();
					sender.X = x;
					sender.Y = y;
					sender.CurveIndex = this.CurveId;
					this.InitializeCipher(this.privateKey, sender, this.EphemeralPublicKey, false);
				}
				// Bytes left after the point become the input; none left means there is nothing to
				// decrypt yet.
				take = count - take;
				if (take <= 0)
				{
					return EmptyBytes;
				}
				base.PendingData = new byte[take];
				ArrayUtil.Copy(data, offset, base.PendingData, 0, take);
				input = base.PendingData;
				inputOffset = 0;
				inputCount = take;
			}
			else
			{
				int pending = (base.PendingData == null) ? 0 : base.PendingData.Length;
				if (pending > 0)
				{
					inputCount = pending + count;
					inputOffset = 0;
					input = new byte[inputCount];
					ArrayUtil.Copy(base.PendingData, 0, input, 0, pending);
					ArrayUtil.Copy(data, offset, input, pending, count);
				}
				else
				{
					input = data;
					inputOffset = offset;
					inputCount = count;
				}
			}
			int macSize = CryptoBridge.GetHashSize(this.macAlgorithm) / 8;
			// Input too short to contain the tag: nothing is decrypted.
			if (inputCount < macSize)
			{
				return EmptyBytes;
			}
			inputCount -= macSize;
			int blockSize = CryptoBridge.GetInputBlockSize(this.cipherContext.Transform);
			// One block is held back: 52 bytes after the point with a 20-byte tag and 16-byte
			// blocks leave 32, so blocks = 32 / 16 - 1 = 1 and 16 bytes are decrypted.
			int blocks = inputCount / blockSize - 1;
			byte[] output = new byte[blocks * blockSize];
			int written = 0;
			// The ciphertext goes into the MAC before it is decrypted.
			this.macAlgorithm.TransformBlock(input, inputOffset, output.Length, input, inputOffset);
			while (blocks > 0)
			{
				int transformed;
				try
				{
					transformed = this.cipherContext.Transform.TransformBlock(input, inputOffset, output.Length, output, written);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.Message);
				}
				written += transformed;
				inputOffset += transformed;
				inputCount -= transformed;
				blocks = inputCount / blockSize - 1;
			}
			// The held-back block and the tag are kept for the next call or FinishDecrypt; in the
			// example above, 16 + 20 = 36 bytes.
			inputCount += macSize;
			base.PendingData = new byte[inputCount];
			ArrayUtil.Copy(input, inputOffset, base.PendingData, 0, inputCount);
			return output;
		}

		/// <summary>
		/// Checks the tag over the ciphertext before decrypting the final block, so a wrong tag
		/// throws before any padding is checked.
		/// </summary>
		public byte[] FinishDecrypt()
		{
			if (base.PendingData == null || this.macAlgorithm == null)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			int macSize = CryptoBridge.GetHashSize(this.macAlgorithm) / 8;
			if (base.PendingData == null || base.PendingData.Length < macSize)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			// PendingData holds the last ciphertext bytes followed by the tag; length is where the
			// tag starts.
			int length = base.PendingData.Length - macSize;
			this.macAlgorithm.TransformBlock(base.PendingData, 0, length, base.PendingData, 0);
			byte[] array2 = ComputeMac(this.macAlgorithm, this.cipherContext.InitVector, base.IncludeEphemeralKey);
			if (!MacEquals(array2, base.PendingData, length))
			{
				throw new CryptographicException("Invalid MAC value");
			}
			byte[] array;
			try
			{
				array = this.cipherContext.Transform.TransformFinalBlock(base.PendingData, 0, length);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(ex.Message);
			}
			return array;
		}

		/// <summary>
		/// Compares expected with buffer from offset on by ORing the XOR of every byte pair and
		/// testing the total once, without stopping at the first difference. Fewer remaining bytes
		/// than expected gives false.
		/// </summary>
		private static bool MacEquals(byte[] expected, byte[] buffer, int offset)
		{
			if (buffer.Length - offset < expected.Length)
			{
				return false;
			}
			int diff = 0;
			for (int i = 0; i < expected.Length; i++)
			{
				diff |= expected[i] ^ buffer[offset + i];
			}
			return diff == 0;
		}

		/// <summary>
		/// Keys one stream: selects the KDF hash, cipher and MAC from the settings, and derives
		/// cipher key plus MAC key from the agreement secret with DeriveKdf2 and
		/// cipherContext.Salt. It splits them by keyPosition and creates the encryptor or
		/// decryptor. Sender and recipient need identical settings, since every step depends on
		/// them.
		/// </summary>
		private void InitializeCipher(byte[] privateKeyBytes, EccKeyData peer, byte[] ephemeralPoint, bool encrypt)
		{
			HashAlgorithm kdfHash;
			// HashAlgorithmId 0–3 select SHA1 through SHA384; any other value selects SHA512.
			if (this.HashAlgorithmId == 0)
			{
				kdfHash = CryptoBridge.CreateHashTransform("SHA1");
			}
			else if (this.HashAlgorithmId == 1)
			{
				kdfHash = CryptoBridge.CreateHashTransform("SHA224");
			}
			else if (this.HashAlgorithmId == 2)
			{
				kdfHash = CryptoBridge.CreateHashTransform("SHA256");
			}
			else if (this.HashAlgorithmId == 3)
			{
				kdfHash = CryptoBridge.CreateHashTransform("SHA384");
			}
			else
			{
				kdfHash = CryptoBridge.CreateHashTransform("SHA512");
			}
			SymmetricAlgorithm cipher;
			// 0 gives 3DES; any other value gives AES, with feedback size 128 for 1 and 256
			// otherwise.
			if (this.EncryptionAlgorithmId == 0)
			{
				cipher = SymmetricAlgorithm.Create("3DES");
				CryptoBridge.SetCipherMode(cipher, CipherMode.CBC);
				CryptoBridge.SetFeedbackSize(cipher, 192);
			}
			else
			{
				cipher = SymmetricAlgorithm.Create("AES");
				CryptoBridge.SetCipherMode(cipher, CipherMode.CBC);
				if (this.EncryptionAlgorithmId == 1)
				{
					CryptoBridge.SetFeedbackSize(cipher, 128);
				}
				else
				{
					CryptoBridge.SetFeedbackSize(cipher, 256);
				}
			}
			// Iterations 0–4 select HMACSHA1 through HMACSHA512; any other value, including 5,
			// selects HMACRIPEMD160.
			if (this.cipherContext.Iterations == 0)
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA1");
			}
			else if (this.cipherContext.Iterations == 1)
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA224");
			}
			else if (this.cipherContext.Iterations == 2)
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA256");
			}
			else if (this.cipherContext.Iterations == 3)
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA384");
			}
			else if (this.cipherContext.Iterations == 4)
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA512");
			}
			else
			{
				this.macAlgorithm = (KeyedHashBase)CryptoBridge.CreateKeyedHashAlgorithm("HMACRIPEMD160");
			}
			this.macAlgorithm.Initialize();
			// macKeySize is the MAC output size and keySize the cipher's block size, both in
			// bytes: a 128-bit block with HMACSHA1 gives 16 and 20, so 36 bytes are derived.
			int macKeySize = CryptoBridge.GetHashSize(this.macAlgorithm) / 8;
			int keySize = CryptoBridge.GetBlockSize(cipher) / 8;
			byte[] secret = ComputePrfOutput(privateKeyBytes, peer, base.UseCofactor);
			// IncludeEphemeralKey prefixes the encoded ephemeral point to the secret; both sides
			// hold that point, so both derive from the same input.
			if (base.IncludeEphemeralKey)
			{
				byte[] combined = new byte[ephemeralPoint.Length + secret.Length];
				ArrayUtil.Copy(ephemeralPoint, 0, combined, 0, ephemeralPoint.Length);
				ArrayUtil.Copy(secret, 0, combined, ephemeralPoint.Length, secret.Length);
				secret = combined;
			}
			byte[] keyMaterial = DeriveKdf2(secret, this.cipherContext.Salt, kdfHash, keySize + macKeySize, this.KdfCounterMode);
			byte[] cipherKey = new byte[keySize];
			byte[] macKey = new byte[macKeySize];
			// Default order is cipher key then MAC key: bytes 0–15 and 16–35 in the 36-byte
			// example.
			if (this.keyPosition == 0)
			{
				ArrayUtil.Copy(keyMaterial, 0, cipherKey, 0, keySize);
				ArrayUtil.Copy(keyMaterial, keySize, macKey, 0, macKeySize);
			}
			else
			{
				ArrayUtil.Copy(keyMaterial, 0, macKey, 0, macKeySize);
				ArrayUtil.Copy(keyMaterial, macKeySize, cipherKey, 0, keySize);
			}
			byte[] iv;
			// Without a configured IV a new zero-filled array is used, sized from
			// GetSymmetricKeySize.
			if (base.InitializationVector != null && base.InitializationVector.Length > 0)
			{
				iv = base.InitializationVector;
			}
			else
			{
				iv = new byte[CryptoBridge.GetSymmetricKeySize(cipher) / 8];
			}
			CryptoBridge.SetPadding(cipher, base.Padding);
			if (encrypt)
			{
				this.cipherContext.Transform = cipher.CreateEncryptor(cipherKey, iv);
			}
			else
			{
				this.cipherContext.Transform = cipher.CreateDecryptor(cipherKey, iv);
			}
			// The MAC is keyed last, after Initialize above has reset it.
			this.macAlgorithm.SetKey(macKey);
		}

		/// <summary>
		/// Finishes a MAC that has already been fed the ciphertext. It adds sharedInfo, then, when
		/// appendLength is set, its length in bits as 8 bytes (8 zero bytes without sharedInfo),
		/// then an empty final block. For example, 16 bytes of sharedInfo add the value 128.
		/// </summary>
		private static byte[] ComputeMac(KeyedHashBase mac, byte[] sharedInfo, bool appendLength)
		{
			if (sharedInfo != null)
			{
				mac.TransformBlock(sharedInfo, 0, sharedInfo.Length, sharedInfo, 0);
			}
			if (appendLength)
			{
				byte[] lengthBytes;
				if (sharedInfo != null)
				{
					long value = sharedInfo.Length * 8L;
					lengthBytes = Asn1Codec.PemEncodingHelper.ToBytesOfSize(value, 8);
				}
				else
				{
					lengthBytes = new byte[8];
				}
				mac.TransformBlock(lengthBytes, 0, lengthBytes.Length, lengthBytes, 0);
			}
			mac.TransformFinalBlock(EmptyBytes, 0, 0);
			return CryptoBridge.GetHashValue(mac);
		}

		/// <summary>
		/// Each round hashes the secret, a 4-byte counter and sharedInfo, copying a full hash each
		/// round and only the remainder in the last. counterMode 0 runs counters 0 to n-1,
		/// otherwise 1 to n. 36 bytes with SHA-1 give n = 35 / 20 + 1 = 2, so counters 1 and 2 (or
		/// 0 and 1) copy 20 and 16 bytes.
		/// </summary>
		private static byte[] DeriveKdf2(byte[] secret, byte[] sharedInfo, HashAlgorithm hash, int length, int counterMode)
		{
			int num = CryptoBridge.GetHashSize(hash) / 8;
			int num2 = (length - 1) / num + 1;
			int num3;
			if (counterMode == 0)
			{
				num3 = 0;
				num2--;
			}
			else
			{
				num3 = 1;
			}
			if (sharedInfo == null)
			{
				sharedInfo = EmptyBytes;
			}
			byte[] array = new byte[length];
			int num4 = 0;
			while (num3 <= num2)
			{
				byte[] array2 = Asn1Codec.PemEncodingHelper.IntToBytesBigEndian(num3, 4);
				hash.Initialize();
				hash.TransformBlock(secret, 0, secret.Length, secret, 0);
				hash.TransformBlock(array2, 0, array2.Length, array2, 0);
				hash.TransformFinalBlock(sharedInfo, 0, sharedInfo.Length);
				byte[] array3 = CryptoBridge.GetHashValue(hash);
				if (num3 == num2)
				{
					ArrayUtil.Copy(array3, 0, array, num4, length - num4);
				}
				else
				{
					ArrayUtil.Copy(array3, 0, array, num4, num);
				}
				num4 += num;
				num3++;
			}
			return array;
		}

		/// <summary>
		/// Needs D or both coordinates. Coordinates must be below the prime and pass EqualsField or
		/// EqualsSum, by FieldType, and D must be below the order. With all three present, the
		/// point the FieldType routine derives from D must equal X and Y; with only D, the result
		/// is the order check alone.
		/// </summary>
		public static bool VerifyCurvePoint(EccCurveParameters curve, byte[] d, byte[] x, byte[] y)
		{
			int num = (x == null) ? 0 : x.Length;
			int num2 = (y == null) ? 0 : y.Length;
			int num3 = (d == null) ? 0 : d.Length;
			if (num3 == 0 && (num == 0 || num2 == 0))
			{
				return false;
			}
			BigNumber a = new BigNumber();
			BigNumber b = new BigNumber();
			BigNumber prime = new BigNumber();
			BigNumber gx = new BigNumber();
			BigNumber gy = new BigNumber();
			BigNumber px = new BigNumber();
			BigNumber py = new BigNumber();
			BigNumber order = new BigNumber();
			BigNumber dValue = new BigNumber();
			BigNumber xValue = new BigNumber();
			BigNumber yValue = new BigNumber();
			BigNumber.SetFromByteRange(curve.Prime, 0, curve.Prime.Length, prime);
			BigNumber.SetFromByteRange(curve.Order, 0, curve.Order.Length, order);
			EccCurveParameters.ToFieldElement(curve.A, prime, ref a);
			EccCurveParameters.ToFieldElement(curve.B, prime, ref b);
			EccCurveParameters.ToFieldElement(curve.Gx, prime, ref gx);
			EccCurveParameters.ToFieldElement(curve.Gy, prime, ref gy);
			if (num > 0)
			{
				EccCurveParameters.ToFieldElement(x, prime, ref xValue);
			}
			if (num2 > 0)
			{
				EccCurveParameters.ToFieldElement(y, prime, ref yValue);
			}
			if (num3 > 0)
			{
				BigNumber.SetFromByteRange(d, 0, d.Length, dValue);
			}
			bool flag = false;
			if (num > 0 && num2 > 0)
			{
				if (curve.FieldType == 24577)
				{
					flag = (BinaryFieldArithmetic.CompareWords(xValue, prime, prime) == -1 && BinaryFieldArithmetic.CompareWords(yValue, prime, prime) == -1);
				}
				else
				{
					flag = (BinaryFieldArithmetic.CompareElements(xValue, prime, prime) == -1 && BinaryFieldArithmetic.CompareElements(yValue, prime, prime) == -1);
				}
				if (!flag)
				{
					return false;
				}
				if (curve.FieldType == 24577)
				{
					flag = BinaryFieldArithmetic.EqualsField(xValue, yValue, a, b, prime, curve.ReductionType);
				}
				else
				{
					flag = BinaryFieldArithmetic.EqualsSum(xValue, yValue, a, b, prime, curve.ReductionType);
				}
				if (!flag)
				{
					return false;
				}
			}
			if (num3 > 0)
			{
				flag = BigNumber.IsGreater(order, dValue);
				if (!flag)
				{
					return false;
				}
				if (num > 0 && num2 > 0)
				{
					if (curve.FieldType == 24577)
					{
						BinaryFieldArithmetic.ComputeFieldInverse(gx, gy, prime, a, dValue, curve.ReductionType, ref px, ref py);
						flag = (BinaryFieldArithmetic.CompareWords(xValue, px, prime) == 0 && BinaryFieldArithmetic.CompareWords(yValue, py, prime) == 0);
					}
					else
					{
						BinaryFieldArithmetic.ComputeChainStep(gx, gy, a, b, prime, dValue, curve.ReductionType, ref px, ref py);
						flag = (BinaryFieldArithmetic.CompareElements(xValue, px, prime) == 0 && BinaryFieldArithmetic.CompareElements(yValue, py, prime) == 0);
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// KDF names passed to NCryptDeriveKey; DeriveKeyNative compares kdf against them by value.
		/// </summary>
		public static string HashAlgorithmName = "HASH";

		public static string HmacAlgorithmName = "HMAC";

		public static string TlsPrfAlgorithmName = "TLS_PRF";

		public static string ConcatAlgorithmName = "SP800_56A_CONCAT";

		/// <summary>
		/// BufferType codes written into each NCryptBuffer; the provider reads each slot's meaning
		/// from this code.
		/// </summary>
		public static int HashBufferType = 0;

		public static int HashKeyType = 1;

		public static int HmacKeyType = 2;

		public static int TlsSeedBufferType = 3;

		public static int TlsSeedKeyType = 4;

		public static int HmacKeyAlternateType = 5;

		public static int KdfAlgorithmBuffer = 8;

		public static int PartyUInfoBuffer = 9;

		public static int PartyVInfoBuffer = 10;

		public static int PrivateInfoBuffer = 11;

		public static int PublicInfoBuffer = 12;

		/// <summary>
		/// CNG algorithm names used when GenerateKeyNative creates a key.
		/// </summary>
		private static string P256AlgorithmName = "ECDSA_P256";

		private static string P384AlgorithmName = "ECDSA_P384";

		private static string P521AlgorithmName = "ECDSA_P521";

		/// <summary>
		/// Provider that OpenProvider opens for every native operation.
		/// </summary>
		private static string KeyStorageProviderName = "Microsoft Software Key Storage Provider";

		/// <summary>
		/// Written as the Export Policy property so that GenerateKeyNative can export the new key.
		/// </summary>
		private static int ExportPolicyFlags = 2;

		/// <summary>
		/// Shared zero-length array returned for empty results and substituted for missing inputs;
		/// callers receive this same instance.
		/// </summary>
		private static byte[] EmptyBytes = new byte[0];

		/// <summary>
		/// Managed form of one native buffer entry: size, type code and pointer, in that order,
		/// which the pinned array must preserve.
		/// </summary>
		internal struct NCryptBuffer
		{
			public int Size;
			public int BufferType;
			public IntPtr Data;
		}

		/// <summary>
		/// Describes the buffer list: version 0, entry count and a pointer to the first pinned
		/// entry.
		/// </summary>
		internal struct NCryptBufferDescriptor
		{
			public int Version;
			public int BufferCount;
			public IntPtr Buffers;
		}
	}
}
