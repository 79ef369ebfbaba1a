/*
 * Implements ECDSA signing, ECDH key agreement with several KDFs, and an ECIES-style hybrid
 * encryption over the P-256, P-384 and P-521 curves. Each operation runs either through the
 * Windows CNG key storage provider in ncrypt.dll or through managed big-number arithmetic, and the
 * IsPrivate flag picks the path. Native methods rebuild a CNG key blob from the stored X, Y and d
 * arrays on every call, import it, use it and free every handle before returning; managed methods
 * read the curve constants from CurveSpec. Key material is kept as big-endian byte arrays in
 * PublicPoint (X), PrivateBytes (Y) and privateKey (d); it is created lazily by
 * ExportKeyParameters or set by ImportKeyParameters or ImportKeyBlob. Encryption keeps state
 * across calls: PrepareEncryption or PrepareDecryption, then any number of Update calls, then a
 * Final call that appends or checks the HMAC and resets the cipher state.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class EcUtilities : EllipticCurveAlgorithm
	{
		#region Constants
		/// <summary>
		/// Curve ids stored in KeySizeBits and returned by GetCurveId and GetCurveIdFromOid; the
		/// value -1 means no known curve matched.
		/// </summary>
		public const int CurveUnknown = -1;

		public const int CurveP256 = 0;

		public const int CurveP384 = 1;

		public const int CurveP521 = 2;

		/// <summary>
		/// Standard object identifiers for the EC public-key algorithm and the three named curves;
		/// the OID methods below compare against the same literals rather than these constants.
		/// </summary>
		public const string OidEcPublicKey = "1.2.840.10045.2.1";

		public const string OidP256 = "1.2.840.10045.3.1.7";

		public const string OidP384 = "1.3.132.0.34";

		public const string OidP521 = "1.3.132.0.35";

		/// <summary>
		/// KDF ids for DeriveKeyMaterial: 0–6 select a plain hash, 7–11 an HMAC, 12 the TLS PRF;
		/// GetKdfHashName maps them to CNG hash names and CreateKdfHash to managed hash objects.
		/// </summary>
		public const int KdfHashSha1 = 0;

		public const int KdfHashSha256 = 1;

		public const int KdfHashSha384 = 2;

		public const int KdfHashSha512 = 3;

		public const int KdfHashMd2 = 4;

		public const int KdfHashMd4 = 5;

		public const int KdfHashMd5 = 6;

		public const int KdfHmacSha1 = 7;

		public const int KdfHmacSha256 = 8;

		public const int KdfHmacSha384 = 9;

		public const int KdfHmacSha512 = 10;

		public const int KdfHmacMd5 = 11;

		public const int KdfTlsPrf = 12;

		public const int KdfSp80056a = 13;

		/// <summary>
		/// Counter start modes for DeriveKdf, stored through SetKdfMode in KeyOffset; mode 0 hashes
		/// counters starting at 0, any other value starts at 1.
		/// </summary>
		public const int KdfCounterFromZero = 0;

		public const int KdfCounterFromOne = 1;

		public const int DefaultKdf = 1;

		public const int DefaultEncryption = 1;

		/// <summary>
		/// Ids accepted by SetHashAlgorithm and kept in BlockSize; InitializeCipher turns them into
		/// the hash used by DeriveKdf for encryption keys.
		/// </summary>
		public const int HashSha1 = 0;

		public const int HashSha224 = 1;

		public const int HashSha256 = 2;

		public const int HashSha384 = 3;

		public const int HashSha512 = 4;

		/// <summary>
		/// Ids accepted by SetHmacAlgorithm; InitializeCipher maps 0–4 to HMAC-SHA1 through
		/// HMAC-SHA512 and anything else to HMAC-RIPEMD160.
		/// </summary>
		public const int HmacSha1 = 0;

		public const int HmacSha224 = 1;

		public const int HmacSha256 = 2;

		public const int HmacSha384 = 3;

		public const int HmacSha512 = 4;

		public const int HmacRipemd160 = 5;

		/// <summary>
		/// Ids accepted by SetEncryptionAlgorithm and kept in WindowSize; 0 gives 3DES-CBC and 1
		/// gives AES-CBC in InitializeCipher.
		/// </summary>
		public const int EncryptionTripleDes = 0;

		public const int EncryptionAes = 1;

		/// <summary>
		/// Values compared with SeedLength in InitializeCipher: 0 takes the encryption key from the
		/// front of the derived material, any other value takes the MAC key first.
		/// </summary>
		public const int KeyOrderEncryptionFirst = 0;

		public const int KeyOrderMacFirst = 1;
		#endregion

		#region Fields
		/// <summary>
		/// Private scalar d as big-endian bytes, or null for a public-only key; every signing,
		/// agreement and decryption path throws when it is null.
		/// </summary>
		private byte[] privateKey;

		/// <summary>
		/// When true, InitializeCipher prefixes the encoded ephemeral public key to the shared
		/// secret before the KDF, and ComputeMac feeds the shared-info bit length into the MAC.
		/// </summary>
		private bool dhaesMode;

		/// <summary>
		/// Optional IV from SetIV; when null or empty InitializeCipher uses an all-zero IV instead.
		/// </summary>
		private byte[] iv;

		/// <summary>
		/// During encryption, the encoded ephemeral public key waiting to be written at the front
		/// of the first EncryptUpdate output; during decryption, the bytes of the sender's key
		/// collected so far.
		/// </summary>
		private byte[] ephemeralPublicKey;

		/// <summary>
		/// Input carried between Update calls: during encryption a partial trailing block, during
		/// decryption the final block plus the MAC that DecryptFinal still needs.
		/// </summary>
		private byte[] pendingData;

		/// <summary>
		/// Settings holder: SetRawSignature writes J, SetHmacAlgorithm writes P, SetKdfSharedInfo
		/// writes i, and the constructor sets y to the padding mode applied to the cipher.
		/// </summary>
		private RevocationKeyPacket.EcAlgorithmSettings options;

		/// <summary>
		/// KDF identifiers passed as the algorithm name to NCryptDeriveKey; DeriveKeyMaterial picks
		/// one from the numeric KDF id.
		/// </summary>
		public static string KdfNameHash = "HASH";

		public static string KdfNameHmac = "HMAC";

		public static string KdfNameTlsPrf = "TLS_PRF";

		public static string KdfNameSp80056a = "SP800_56A_CONCAT";

		/// <summary>
		/// Buffer type codes written into KdfBuffer.BufferType so the native KDF can tell which
		/// parameter each buffer carries.
		/// </summary>
		public static int KdfParamHashAlgorithm = 0;

		public static int KdfParamSecretPrepend = 1;

		public static int KdfParamSecretAppend = 2;

		public static int KdfParamHmacKey = 3;

		public static int KdfParamTlsLabel = 4;

		public static int KdfParamTlsSeed = 5;

		public static int KdfParamAlgorithmId = 8;

		public static int KdfParamPartyUInfo = 9;

		public static int KdfParamPartyVInfo = 10;

		public static int KdfParamSuppPubInfo = 11;

		public static int KdfParamSuppPrivInfo = 12;

		/// <summary>
		/// CNG algorithm names used by GetAlgorithmName when GenerateKeyNative creates a key for
		/// the current curve.
		/// </summary>
		private static string AlgorithmP256 = "ECDSA_P256";

		private static string AlgorithmP384 = "ECDSA_P384";

		private static string AlgorithmP521 = "ECDSA_P521";

		/// <summary>
		/// Name of the key storage provider that OpenProvider opens for every native operation.
		/// </summary>
		private static string StorageProviderName = "Microsoft Software Key Storage Provider";

		/// <summary>
		/// Value written as the "Export Policy" property of generated native keys, set before
		/// finalizing so the key can then be exported as a private blob.
		/// </summary>
		private static int ExportPolicy = 2;

		/// <summary>
		/// Shared zero-length array returned for empty results and used in place of null inputs; no
		/// code here writes into it.
		/// </summary>
		private static byte[] EmptyBytes = new byte[0];
		#endregion

		#region Methods
		/// <summary>
		/// P/Invoke bindings to the CNG functions in ncrypt.dll; each returns a status where zero
		/// means success, and callers route non-zero values through CheckStatus.
		/// </summary>
		[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
		private static extern uint NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
		private static extern uint NCryptCreatePersistedKey(IntPtr provider, out IntPtr key, string algorithmId, string keyName, int legacyKeySpec, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSetProperty(IntPtr handle, string property, byte[] input, int inputLength, uint flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", CharSet = CharSet.Unicode)]
		private static extern uint NCryptFinalizeKey(IntPtr key, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
		private static extern uint NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputLength, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSignHash(IntPtr key, IntPtr paddingInfo, byte[] hashValue, int hashLength, byte[] signature, int signatureLength, out int result, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
		private static extern uint NCryptVerifySignature(IntPtr key, IntPtr paddingInfo, byte[] hashValue, int hashLength, byte[] signature, int signatureLength, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
		private static extern uint NCryptImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameterList, out IntPtr key, byte[] data, int dataLength, int flags);

		[DllImport("ncrypt.dll", EntryPoint = "NCryptSecretAgreement", CharSet = CharSet.Unicode)]
		private static extern uint NCryptSecretAgreement(IntPtr privateKey, IntPtr publicKey, out IntPtr secret, int flags);

		/// <summary>
		/// The parameter list goes by reference so native code reads the KdfBufferDesc, whose
		/// Buffers field points at the caller's pinned KdfBuffer array.
		/// </summary>
		[DllImport("ncrypt.dll", EntryPoint = "NCryptDeriveKey", CharSet = CharSet.Unicode)]
		private static extern uint NCryptDeriveKey(IntPtr sharedSecret, string kdf, ref KdfBufferDesc parameterList, byte[] derivedKey, int derivedKeyLength, out int result, int flags);

		/// <summary>
		/// Bound to NCryptFreeObject; FreeHandle is its only caller and clears the handle
		/// afterwards.
		/// </summary>
		[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.Unicode)]
		private static extern uint J(IntPtr handle);

		/// <summary>
		/// Maps a curve id to one of the static parameter sets axz, aya or ayb; any other id,
		/// including -1, gives null.
		/// </summary>
		public static CurveParameters GetCurveParameters(int curve)
		{
			switch (curve)
			{
			case 0:
				return CurveParameters.axz;
			case 1:
				return CurveParameters.aya;
			case 2:
				return CurveParameters.ayb;
			default:
				return null;
			}
		}

		/// <summary>
		/// Reverse of GetCurveParameters: compares all six byte-array fields against each static
		/// parameter set in turn, and returns -1 when none matches in full.
		/// </summary>
		public static int GetCurveId(CurveParameters curve)
		{
			if (BytesEqual(curve.ayc, CurveParameters.axz.ayc) && BytesEqual(curve.i, CurveParameters.axz.i) && BytesEqual(curve.ayd, CurveParameters.axz.ayd) && BytesEqual(curve.aye, CurveParameters.axz.aye) && BytesEqual(curve.ayf, CurveParameters.axz.ayf) && BytesEqual(curve.ayg, CurveParameters.axz.ayg))
			{
				return 0;
			}
			if (BytesEqual(curve.ayc, CurveParameters.aya.ayc) && BytesEqual(curve.i, CurveParameters.aya.i) && BytesEqual(curve.ayd, CurveParameters.aya.ayd) && BytesEqual(curve.aye, CurveParameters.aya.aye) && BytesEqual(curve.ayf, CurveParameters.aya.ayf) && BytesEqual(curve.ayg, CurveParameters.aya.ayg))
			{
				return 1;
			}
			if (BytesEqual(curve.ayc, CurveParameters.ayb.ayc) && BytesEqual(curve.i, CurveParameters.ayb.i) && BytesEqual(curve.ayd, CurveParameters.ayb.ayd) && BytesEqual(curve.aye, CurveParameters.ayb.aye) && BytesEqual(curve.ayf, CurveParameters.ayb.ayf) && BytesEqual(curve.ayg, CurveParameters.ayb.ayg))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Equal references, including both null, count as equal and a single null does not;
		/// otherwise both arrays pass through StripLeadingZero first, so a value stored with an
		/// extra leading zero byte can still match.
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
			return ByteBuffer6.ContentEquals(CryptoHelper3.StripLeadingZero(first), CryptoHelper3.StripLeadingZero(second));
		}

		/// <summary>
		/// OIDs compare case-insensitively, and anything other than the three curve OIDs is
		/// rejected, including the generic EC public-key OID.
		/// </summary>
		public static bool IsSupportedCurveOid(string oid)
		{
			return PemEncodingHelper.EqualsIgnoreCase(oid, "1.2.840.10045.3.1.7") || PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.34") || PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.35");
		}

		public static int GetCurveIdFromOid(string oid)
		{
			if (PemEncodingHelper.EqualsIgnoreCase(oid, "1.2.840.10045.3.1.7"))
			{
				return 0;
			}
			if (PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.34"))
			{
				return 1;
			}
			if (PemEncodingHelper.EqualsIgnoreCase(oid, "1.3.132.0.35"))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Unknown ids give an empty string rather than null, so callers must test the length.
		/// </summary>
		public static string GetCurveOid(int curve)
		{
			switch (curve)
			{
			case 0:
				return "1.2.840.10045.3.1.7";
			case 1:
				return "1.3.132.0.34";
			case 2:
				return "1.3.132.0.35";
			default:
				return "";
			}
		}

		/// <summary>
		/// Byte length of one coordinate: ceil(bits/8), so 256 → 32, 384 → 48 and 521 → 66; unknown
		/// ids give -1.
		/// </summary>
		public static int GetCoordinateSize(int curve)
		{
			switch (curve)
			{
			case 0:
				return 32;
			case 1:
				return 48;
			case 2:
				return 66;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Builds an uncompressed point, the byte 0x04 followed by X and Y; for P-256 with 32-byte
		/// coordinates that is 1 + 32 + 32 = 65 bytes, and a request for compressed form always
		/// throws.
		/// </summary>
		public static byte[] EncodePoint(bool compressed, byte[] x, byte[] y)
		{
			byte[] array = new byte[x.Length + y.Length + 1];
			if (compressed)
			{
				throw new MimeCodecException("Unsupported compressed point.");
			}
			array[0] = 4;
			Clock.c(x, 0, array, 1, x.Length);
			Clock.c(y, 0, array, 1 + x.Length, y.Length);
			return array;
		}

		/// <summary>
		/// Accepts an uncompressed point with an optional leading zero byte; x and y must already
		/// be allocated by the caller with room for the computed size, and any other format byte
		/// throws.
		/// </summary>
		public static void DecodePoint(byte[] point, ref byte[] x, ref byte[] y)
		{
			int offset = 0;
			if (point[0] == 0)
			{
				offset++;
			}
			if (point[offset] == 4)
			{
				// With 65 input bytes and no leading zero, size is (65 - 1) / 2 = 32 bytes per
				// coordinate.
				int size = (point.Length - 1) / 2;
				Clock.c(point, offset + 1, x, 0, size);
				Clock.c(point, offset + 1 + size, y, 0, size);
				return;
			}
			throw new MimeCodecException("Unsupported compressed point.");
		}

		/// <summary>
		/// Defaults: raw r||s signatures, SHA-1 KDF hash, HMAC-SHA1, 3DES, PKCS7 padding,
		/// counter-from-zero KDF, curve P-256, encryption key first, and the native CNG path
		/// enabled.
		/// </summary>
		public EcUtilities()
		{
			options = new RevocationKeyPacket.EcAlgorithmSettings();
			privateKey = null;
			base.PublicPoint = null;
			base.PrivateBytes = null;
			base.CurveSpec = null;
			options.J = true;
			base.IsPublic = false;
			BlockSize = 0;
			options.P = 0;
			WindowSize = 0;
			options.y = PaddingMode.PKCS7;
			KeyOffset = 0;
			base.IsCompressed = false;
			dhaesMode = false;
			SeedLength = 0;
			KeySizeBits = 0;
			base.IsPrivate = true;
		}

		/// <summary>
		/// Selects the CNG path (true) or the managed big-number path (false) for key generation,
		/// signing, verifying and KDF-based derivation.
		/// </summary>
		public void SetUseNativeProvider(bool value)
		{
			base.IsPrivate = value;
		}

		/// <summary>
		/// True makes SignHashManaged emit r followed by s with no wrapping; false makes it emit a
		/// DER SEQUENCE of two INTEGERs.
		/// </summary>
		public void SetRawSignature(bool value)
		{
			options.J = value;
		}

		/// <summary>
		/// When true, ValidateCurve also runs ValidateKey on the stored key before managed
		/// operations.
		/// </summary>
		public void SetValidateKey(bool value)
		{
			base.IsPublic = value;
		}

		public void SetKdfMode(int value)
		{
			KeyOffset = value;
		}

		/// <summary>
		/// Passed as the useCofactor argument of ComputeSharedSecret when InitializeCipher derives
		/// the encryption keys.
		/// </summary>
		public void SetUseCofactor(bool value)
		{
			base.IsCompressed = value;
		}

		public void SetDhaesMode(bool value)
		{
			dhaesMode = value;
		}

		public void SetHashAlgorithm(int value)
		{
			if (value < 0 || value > 4)
			{
				throw new CryptographicException("Invalid hash algorithm");
			}
			BlockSize = value;
		}

		public void SetHmacAlgorithm(int value)
		{
			if (value < 0 || value > 5)
			{
				throw new CryptographicException("Invalid HMAC algorithm");
			}
			options.P = value;
		}

		public void SetEncryptionAlgorithm(int value)
		{
			if (value < 0 || value > 1)
			{
				throw new CryptographicException("Invalid encryption algorithm");
			}
			WindowSize = value;
		}

		public void SetIV(byte[] value)
		{
			iv = value;
		}

		public void SetKdfSharedInfo(byte[] value)
		{
			options.i = value;
		}

		public void SetMacSharedInfo(byte[] value)
		{
			base.SeedBytes = value;
		}

		public void SetIncludeEphemeralKey(bool value)
		{
			dhaesMode = value;
		}

		/// <summary>
		/// Values outside 0–2 are ignored silently, leaving the previous curve in place.
		/// </summary>
		public void SetCurve(int value)
		{
			if (value >= 0 && value <= 2)
			{
				KeySizeBits = value;
			}
		}

		public int GetCurve()
		{
			return KeySizeBits;
		}

		/// <summary>
		/// When no key exists yet, a key pair is generated first, natively through CNG or with
		/// GenerateKeyPair, so the first export also creates the key.
		/// </summary>
		public override KeyMaterial2 ExportKeyParameters(bool includePrivate)
		{
			if (base.PublicPoint == null)
			{
				if (base.IsPrivate)
				{
					GenerateKeyNative();
				}
				else
				{
					KeyMaterial2 generated = new KeyMaterial2();
					generated.KeyKind = KeySizeBits;
					GenerateKeyPair(generated);
					// GenerateKeyPair puts X in PrivateValue, Y in PublicValue and d in Modulus;
					// these assignments keep that mapping.
					base.PublicPoint = generated.PrivateValue;
					base.PrivateBytes = generated.PublicValue;
					privateKey = generated.Modulus;
					base.CurveSpec = generated.CurveInfo;
				}
			}
			// The returned object shares the field arrays rather than copies, so changes to them
			// by the caller also change this key; d is included only on request.
			KeyMaterial2 result = new KeyMaterial2();
			result.KeyKind = KeySizeBits;
			result.PrivateValue = base.PublicPoint;
			result.PublicValue = base.PrivateBytes;
			if (includePrivate)
			{
				result.Modulus = privateKey;
			}
			return result;
		}

		/// <summary>
		/// Rejects missing or all-zero X or Y; the arrays are copied so later changes by the caller
		/// do not affect this object, and d is optional.
		/// </summary>
		public override void ImportKeyParameters(KeyMaterial2 parameters)
		{
			if (parameters.PrivateValue == null || new BigNumber(1, parameters.PrivateValue).Signum() == 0 || parameters.PublicValue == null || new BigNumber(1, parameters.PublicValue).Signum() == 0)
			{
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}
			base.PublicPoint = new byte[parameters.PrivateValue.Length];
			Clock.c(parameters.PrivateValue, 0, base.PublicPoint, 0, base.PublicPoint.Length);
			base.PrivateBytes = new byte[parameters.PublicValue.Length];
			Clock.c(parameters.PublicValue, 0, base.PrivateBytes, 0, base.PrivateBytes.Length);
			if (parameters.Modulus != null)
			{
				privateKey = new byte[parameters.Modulus.Length];
				Clock.c(parameters.Modulus, 0, privateKey, 0, privateKey.Length);
			}
			else
			{
				privateKey = null;
			}
			KeySizeBits = parameters.KeyKind;
			base.CurveSpec = parameters.CurveInfo;
		}

		/// <summary>
		/// The hash may be given as an algorithm name or a HashAlgorithm instance; the digest is
		/// then signed by SignHash.
		/// </summary>
		public byte[] SignData(byte[] data, object halg)
		{
			HashAlgorithm hash = GetHashAlgorithm(halg);
			return SignHash(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hash, data, 983, 989));
		}

		/// <summary>
		/// Overload that always hashes with Sha1Hash before signing.
		/// </summary>
		public byte[] SignData(byte[] data)
		{
			HashAlgorithm hash = new Sha1Hash();
			return SignHash(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hash, data, 75, 65));
		}

		public bool VerifyData(byte[] data, byte[] signature)
		{
			HashAlgorithm hash = new Sha1Hash();
			return VerifyHash(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hash, data, 311, 317), signature);
		}

		/// <summary>
		/// Signing needs X and Y as well as d, because the native path builds a full private blob
		/// from all three.
		/// </summary>
		public byte[] SignHash(byte[] hash)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (base.PublicPoint == null || base.PrivateBytes == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (privateKey == null)
			{
				throw new CryptographicException("Cannot sign without a private key.");
			}
			if (base.IsPrivate)
			{
				return SignHashNative(hash);
			}
			return SignHashManaged(hash);
		}

		/// <summary>
		/// Verification needs only X and Y; the native path returns false for any non-zero status
		/// instead of throwing.
		/// </summary>
		public bool VerifyHash(byte[] hash, byte[] signature)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (base.PublicPoint == null || base.PrivateBytes == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (base.IsPrivate)
			{
				return VerifyHashNative(hash, signature);
			}
			return VerifyHashManaged(hash, signature);
		}

		/// <summary>
		/// On the native path ids 7–11 select the HMAC KDF, 12 the TLS PRF and everything else the
		/// hash KDF; the managed path branches on the id itself.
		/// </summary>
		public byte[] DeriveKeyMaterial(KeyMaterial2 publicKey, int kdf, byte[] prepend, byte[] append, byte[] hmacKey)
		{
			if (base.IsPrivate)
			{
				string kdfName = KdfNameHash;
				if (kdf >= 7 && kdf <= 11)
				{
					kdfName = KdfNameHmac;
				}
				else if (kdf == 12)
				{
					kdfName = KdfNameTlsPrf;
				}
				return DeriveKeyNative(publicKey, kdfName, kdf, prepend, append, hmacKey);
			}
			return DeriveKeyManaged(publicKey, kdf, prepend, append, hmacKey);
		}

		public byte[] DeriveKeySp80056a(KeyMaterial2 publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			if (base.IsPrivate)
			{
				return DeriveKeySp80056aNative(publicKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			}
			return DeriveKeySp80056aManaged(publicKey, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
		}

		/// <summary>
		/// Hash names given to the native KDF; each HMAC id shares the name of its plain hash, and
		/// 12 or unknown ids give an empty name.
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
		/// Shared precondition for every agreement: our full key pair, both coordinates of the peer
		/// key, and the same curve id on both sides.
		/// </summary>
		private void CheckAgreementParameters(KeyMaterial2 publicKey)
		{
			if (base.PublicPoint == null || base.PrivateBytes == null)
			{
				throw new CryptographicException("ECC parameters not set.");
			}
			if (privateKey == null)
			{
				throw new CryptographicException("Cannot compute agreement without a private key.");
			}
			if (publicKey == null || publicKey.PrivateValue == null || publicKey.PublicValue == null)
			{
				throw new CryptographicException("ECDH public key not set.");
			}
			if (KeySizeBits != publicKey.KeyKind)
			{
				throw new CryptographicException("This operation must be performed with the same curve.");
			}
		}

		/// <summary>
		/// Runs ECDH in CNG and then a named CNG KDF, passing hash name, HMAC key, prepend/label
		/// and append/seed as native buffers allocated here and freed in the finally block.
		/// </summary>
		private byte[] DeriveKeyNative(KeyMaterial2 publicKey, string kdfName, int kdf, byte[] prepend, byte[] append, byte[] hmacKey)
		{
			CheckAgreementParameters(publicKey);
			// TLS PRF needs prepend as the label and append as the seed, both non-empty, and the
			// seed must be exactly 64 bytes.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameTlsPrf, 305, 335) && (prepend == null || append == null || append.Length == 0 || prepend.Length == 0))
			{
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameTlsPrf, 990, 928) && append.Length != 64)
			{
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameTlsPrf, 631, 521) && (prepend == null || prepend.Length <= 0))
			{
				throw new CryptographicException("TLSLabel must be specified.");
			}
			string hashName = GetKdfHashName(kdf);
			byte[] result = null;
			uint status = 0u;
			IntPtr secret = IntPtr.Zero;
			IntPtr labelBuffer = IntPtr.Zero;
			IntPtr seedBuffer = IntPtr.Zero;
			IntPtr hmacKeyBuffer = IntPtr.Zero;
			GCHandle handle = default(GCHandle);
			try
			{
				secret = CreateSecretAgreement(publicKey);
				KdfBuffer[] buffers;
				// Buffer counts per KDF: hash KDF 3 (hash, prepend, append), HMAC KDF 4 (hash,
				// HMAC key, prepend, append), TLS PRF 2 (label, seed).
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameHash, 584, 566))
				{
					buffers = new KdfBuffer[3];
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameHmac, 180, 202))
				{
					buffers = new KdfBuffer[4];
				}
				else
				{
					buffers = new KdfBuffer[2];
				}
				int index = 0;
				if (ColumnOrdinalComparer.IsDifferentText<string, string>(kdfName, KdfNameTlsPrf, 188, 209))
				{
					buffers[index].BufferType = KdfParamHashAlgorithm;
					// Length in bytes of a terminated UTF-16 string: "SHA256" has 6 characters, so
					// (6 + 1) × 2 = 14.
					buffers[index].Length = (ValueHelper.MeasureStringLength<string>(hashName, 1001, 1020) + 1) * 2;
					buffers[index].Buffer = MelmeTro.help.odata.CalviLia_p_FirewallPort_rst.AllocUnicodeString<string>(hashName, 'ň', 378);
					index++;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameHmac, 665, 743))
				{
					buffers[index].BufferType = KdfParamHmacKey;
					// An empty or null HMAC key still takes a buffer slot, with length 0 and a
					// zero pointer.
					buffers[index].Length = hmacKey == null ? 0 : hmacKey.Length;
					if (hmacKey != null && hmacKey.Length > 0)
					{
						hmacKeyBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(hmacKey.Length, 278, 318);
						BridgeException.CopyBytes(hmacKey, 0, hmacKeyBuffer, hmacKey.Length, 139, 239);
					}
					buffers[index].Buffer = hmacKeyBuffer;
					index++;
				}
				// The same slot carries the label for TLS PRF and the prepend bytes for the other
				// KDFs; the next slot does the same for seed and append.
				buffers[index].BufferType = MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameTlsPrf, 482, 412) ? KdfParamTlsLabel : KdfParamSecretPrepend;
				buffers[index].Length = prepend == null ? 0 : prepend.Length;
				if (prepend != null && prepend.Length > 0)
				{
					labelBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(prepend.Length, 716, 740);
					BridgeException.CopyBytes(prepend, 0, labelBuffer, prepend.Length, 618, 526);
				}
				buffers[index].Buffer = labelBuffer;
				index++;
				buffers[index].BufferType = MelmeTro.unauth_rst.StringsEqual<string, string>(kdfName, KdfNameTlsPrf, 195, 189) ? KdfParamTlsSeed : KdfParamSecretAppend;
				buffers[index].Length = append == null ? 0 : append.Length;
				if (append != null && append.Length > 0)
				{
					seedBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(append.Length, 813, 773);
					BridgeException.CopyBytes(append, 0, seedBuffer, append.Length, 788, 880);
				}
				buffers[index].Buffer = seedBuffer;
				index++;
				// Pinning stops the collector from moving the buffers array while native code
				// reads it through parameterList.
				handle = NntpSession.AllocHandle<object>(buffers, GCHandleType.Pinned, 231, 237);
				KdfBufferDesc parameterList = default(KdfBufferDesc);
				parameterList.Count = buffers.Length;
				parameterList.Buffers = RsaWrapper.k<Array>(buffers, 0, 181, 212);
				parameterList.Version = 0;
				int size = 0;
				// First call with a null output only reports the required size; the second call
				// fills an array of that size.
				status = NCryptDeriveKey(secret, kdfName, ref parameterList, null, 0, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				result = new byte[size];
				status = NCryptDeriveKey(secret, kdfName, ref parameterList, result, result.Length, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
			}
			finally
			{
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(seedBuffer, IntPtr.Zero, ',', 65))
				{
					Marshal.FreeHGlobal(seedBuffer);
				}
				if (labelBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(labelBuffer);
				}
				if (hmacKeyBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(hmacKeyBuffer);
				}
				if (handle.IsAllocated)
				{
					handle.Free();
				}
				// The secret handle comes from CreateSecretAgreement and is owned here, so it is
				// freed even when derivation throws.
				FreeHandle(ref secret);
			}
			return result;
		}

		/// <summary>
		/// SP 800-56A concatenation KDF through CNG: AlgorithmID, PartyUInfo and PartyVInfo are
		/// required, and the two supplementary fields are added only when non-empty.
		/// </summary>
		private byte[] DeriveKeySp80056aNative(KeyMaterial2 publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			CheckAgreementParameters(publicKey);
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
			IntPtr algorithmIdBuffer = IntPtr.Zero;
			IntPtr partyUBuffer = IntPtr.Zero;
			IntPtr partyVBuffer = IntPtr.Zero;
			IntPtr suppPubBuffer = IntPtr.Zero;
			IntPtr suppPrivBuffer = IntPtr.Zero;
			byte[] result = null;
			uint status = 0u;
			KdfBuffer[] buffers = new KdfBuffer[5];
			GCHandle handle = default(GCHandle);
			int count = 0;
			try
			{
				secret = CreateSecretAgreement(publicKey);
				algorithmIdBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(algorithmId.Length, 725, 765);
				BridgeException.CopyBytes(algorithmId, 0, algorithmIdBuffer, algorithmId.Length, 74, 46);
				buffers[count].BufferType = KdfParamAlgorithmId;
				buffers[count].Length = algorithmId.Length;
				buffers[count].Buffer = algorithmIdBuffer;
				count++;
				partyUBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(partyUInfo.Length, 464, 504);
				BridgeException.CopyBytes(partyUInfo, 0, partyUBuffer, partyUInfo.Length, 577, 549);
				buffers[count].BufferType = KdfParamPartyUInfo;
				buffers[count].Length = partyUInfo.Length;
				buffers[count].Buffer = partyUBuffer;
				count++;
				partyVBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(partyVInfo.Length, 919, 959);
				BridgeException.CopyBytes(partyVInfo, 0, partyVBuffer, partyVInfo.Length, 985, 957);
				buffers[count].BufferType = KdfParamPartyVInfo;
				buffers[count].Length = partyVInfo.Length;
				buffers[count].Buffer = partyVBuffer;
				count++;
				if (suppPubInfo != null && suppPubInfo.Length > 0)
				{
					suppPubBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(suppPubInfo.Length, 372, 348);
					BridgeException.CopyBytes(suppPubInfo, 0, suppPubBuffer, suppPubInfo.Length, 79, 43);
					buffers[count].BufferType = KdfParamSuppPubInfo;
					buffers[count].Length = suppPubInfo.Length;
					buffers[count].Buffer = suppPubBuffer;
					count++;
				}
				if (suppPrivInfo != null && suppPrivInfo.Length > 0)
				{
					suppPrivBuffer = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(suppPrivInfo.Length, 868, 844);
					BridgeException.CopyBytes(suppPrivInfo, 0, suppPrivBuffer, suppPrivInfo.Length, 49, 85);
					buffers[count].BufferType = KdfParamSuppPrivInfo;
					buffers[count].Length = suppPrivInfo.Length;
					buffers[count].Buffer = suppPrivBuffer;
					count++;
				}
				handle = NntpSession.AllocHandle<object>(buffers, GCHandleType.Pinned, 65, 75);
				KdfBufferDesc parameterList = default(KdfBufferDesc);
				// Count is the number of filled slots, not the array length, so unused trailing
				// entries are not passed to the native KDF.
				parameterList.Count = count;
				parameterList.Buffers = RsaWrapper.k<Array>(buffers, 0, 1003, 906);
				parameterList.Version = 0;
				int size = 0;
				status = NCryptDeriveKey(secret, KdfNameSp80056a, ref parameterList, null, 0, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				result = new byte[size];
				status = NCryptDeriveKey(secret, KdfNameSp80056a, ref parameterList, result, result.Length, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
			}
			finally
			{
				FreeHandle(ref algorithmIdBuffer);
				FreeHandle(ref partyUBuffer);
				FreeHandle(ref partyVBuffer);
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(suppPubBuffer, IntPtr.Zero, 'ţ', 270))
				{
					NativeBufferBase.FreeNativeBuffer(suppPubBuffer, 144, 208);
				}
				if (suppPrivBuffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(suppPrivBuffer);
				}
				if (handle.IsAllocated)
				{
					handle.Free();
				}
				FreeHandle(ref secret);
			}
			return result;
		}

		/// <summary>
		/// Imports our private key and the peer's public key into one provider, since OpenProvider
		/// opens it only on the first import, and runs NCryptSecretAgreement.
		/// </summary>
		private IntPtr CreateSecretAgreement(KeyMaterial2 publicKey)
		{
			IntPtr secret = IntPtr.Zero;
			IntPtr privateHandle = IntPtr.Zero;
			IntPtr publicHandle = IntPtr.Zero;
			IntPtr provider = IntPtr.Zero;
			IntPtr result;
			try
			{
				ImportKeyNative(base.PublicPoint, base.PrivateBytes, privateKey, true, true, ref privateHandle, ref provider);
				ImportKeyNative(publicKey.PrivateValue, publicKey.PublicValue, null, false, true, ref publicHandle, ref provider);
				uint status = NCryptSecretAgreement(privateHandle, publicHandle, out secret, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				// The provider and both key handles are freed in the finally block, but the secret
				// handle is returned and the caller must free it.
				result = secret;
			}
			finally
			{
				FreeHandle(ref provider);
				FreeHandle(ref publicHandle);
				FreeHandle(ref privateHandle);
			}
			return result;
		}

		/// <summary>
		/// Reads a blob with an 8-byte header followed by X, Y and, when present, d, each of the
		/// same size.
		/// </summary>
		public void ImportKeyBlob(byte[] blob)
		{
			// The parity of the fourth header byte tells private from public; BuildKeyBlob writes
			// an even digit there for private blobs and an odd one for public blobs.
			bool hasPrivate = blob[3] % 2 == 0;
			int parts = hasPrivate ? 3 : 2;
			// For a P-256 private blob of 8 + 3 × 32 = 104 bytes, size is 96 / 3 = 32; anything
			// under 32 bytes per part is rejected.
			int size = (blob.Length - 8) / parts;
			if (size < 32)
			{
				throw new MimeCodecException("Invalid CNGKey");
			}
			base.PublicPoint = new byte[size];
			base.PrivateBytes = new byte[size];
			int offset = 8;
			Clock.c(blob, offset, base.PublicPoint, 0, base.PublicPoint.Length);
			offset += size;
			Clock.c(blob, offset, base.PrivateBytes, 0, base.PrivateBytes.Length);
			if (hasPrivate)
			{
				privateKey = new byte[size];
				offset += size;
				Clock.c(blob, offset, privateKey, 0, privateKey.Length);
			}
		}

		/// <summary>
		/// Returns the shared empty array when no key is loaded, instead of null.
		/// </summary>
		public byte[] ExportKeyBlob(bool includePrivate, bool forAgreement)
		{
			if (base.PublicPoint != null && base.PublicPoint.Length > 0)
			{
				return BuildKeyBlob(base.PublicPoint, base.PrivateBytes, privateKey, includePrivate, forAgreement);
			}
			return EmptyBytes;
		}

		public void ClearKey()
		{
			base.PublicPoint = null;
			base.PrivateBytes = null;
			privateKey = null;
		}

		/// <summary>
		/// Blob layout: "EC", 'K' for agreement or 'S' for signing, a digit chosen by curve and
		/// privateness, a 4-byte little-endian coordinate size, then X, Y and optionally d, each
		/// padded to that size.
		/// </summary>
		private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forAgreement)
		{
			TextBuilder blob = new TextBuilder();
			blob.Append("EC");
			blob.Append(forAgreement ? 'K' : 'S');
			int size = GetCoordinateSize(KeySizeBits);
			// Digits 1/2 belong to P-256, 3/4 to P-384 and 5/6 to P-521, with the even digit for
			// private blobs; any other curve id throws.
			if (KeySizeBits == 0)
			{
				blob.Append(includePrivate ? "2" : "1");
			}
			else if (KeySizeBits == 1)
			{
				blob.Append(includePrivate ? "4" : "3");
			}
			else if (KeySizeBits == 2)
			{
				blob.Append(includePrivate ? "6" : "5");
			}
			else
			{
				throw new MimeCodecException(702, "Not supported curve.");
			}
			// For a P-384 private blob the size is 48, giving 8 + 3 × 48 = 152 bytes in total.
			blob.Append(PemEncodingHelper.ToBytesOfSizeLE(size, 4));
			blob.Append(PadToLength(x, size));
			blob.Append(PadToLength(y, size));
			if (includePrivate)
			{
				blob.Append(PadToLength(d, size));
			}
			return blob.ToBytes();
		}

		/// <summary>
		/// Shorter arrays are left-padded with zeros, for example 01 02 padded to 4 becomes 00 00
		/// 01 02; longer ones lose leading zero bytes until they fit or a non-zero byte comes
		/// first, and null passes through unchanged.
		/// </summary>
		public static byte[] PadToLength(byte[] value, int length)
		{
			if (value == null || value.Length == length)
			{
				return value;
			}
			if (value.Length < length)
			{
				ByteBuffer6 buffer = new ByteBuffer6();
				while (buffer.GetLength() + value.Length < length)
				{
					buffer.AppendByte((byte)0);
				}
				buffer.AppendBytes(value);
				return buffer.ToArray();
			}
			while (value.Length > 0 && value[0] == 0 && value.Length > length)
			{
				value = CryptoHelper3.StripLeadingZero(value);
			}
			return value;
		}

		/// <summary>
		/// CNG algorithm name for the current curve, or an empty string for an unknown id.
		/// </summary>
		private string GetAlgorithmName()
		{
			if (KeySizeBits == 0)
			{
				return AlgorithmP256;
			}
			if (KeySizeBits == 1)
			{
				return AlgorithmP384;
			}
			if (KeySizeBits == 2)
			{
				return AlgorithmP521;
			}
			return "";
		}

		/// <summary>
		/// Opens the provider only when the handle is still zero, so several imports can share one
		/// provider handle.
		/// </summary>
		private void OpenProvider(ref IntPtr provider)
		{
			uint status = 0u;
			if (provider.Equals(IntPtr.Zero))
			{
				status = NCryptOpenStorageProvider(out provider, StorageProviderName, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
			}
		}

		/// <summary>
		/// Turns a non-zero CNG status into an exception: three specific codes get fixed messages,
		/// and any other code is reported in hexadecimal.
		/// </summary>
		private void CheckStatus(uint status)
		{
			if (status != 0u)
			{
				if (status == 2148073510u)
				{
					throw new MimeCodecException("Inner Error: The supplied handle is invalid.");
				}
				if (status == 2148073512u || status == 2148073513u)
				{
					throw new MimeCodecException("Inner Error: The buffer supplied to a function was too small.");
				}
				if (status == 2148073511u)
				{
					throw new MimeCodecException("Inner Error: The parameter is incorrect.");
				}
				throw new MimeCodecException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Inner Error: 0x", HexFormatter.ToBaseString(status, 16, 374, 289), 745, 'ː'));
			}
		}

		/// <summary>
		/// Imports the stored key as a private signing blob and signs the given hash with CNG,
		/// using the usual size query followed by the real call.
		/// </summary>
		private byte[] SignHashNative(byte[] hash)
		{
			byte[] signature = null;
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			ImportKeyNative(base.PublicPoint, base.PrivateBytes, privateKey, true, false, ref key, ref provider);
			uint status = 0u;
			int size = 0;
			try
			{
				status = NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				signature = new byte[size];
				status = NCryptSignHash(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
			}
			finally
			{
				FreeHandle(ref provider);
				FreeHandle(ref key);
			}
			return signature;
		}

		/// <summary>
		/// Imports only the public part, since includePrivate is false, and returns true only for a
		/// zero status.
		/// </summary>
		private bool VerifyHashNative(byte[] hash, byte[] signature)
		{
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			try
			{
				ImportKeyNative(base.PublicPoint, base.PrivateBytes, privateKey, false, false, ref key, ref provider);
				uint status = NCryptVerifySignature(key, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
				return status == 0u;
			}
			finally
			{
				FreeHandle(ref provider);
				FreeHandle(ref key);
			}
		}

		/// <summary>
		/// Creates an unnamed CNG key for the current curve, sets its export policy, finalizes it,
		/// exports it as a private blob and loads X, Y and d through ImportKeyBlob.
		/// </summary>
		private void GenerateKeyNative()
		{
			uint status = 0u;
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			try
			{
				OpenProvider(ref provider);
				status = NCryptCreatePersistedKey(provider, out key, GetAlgorithmName(), null, 0, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				byte[] policy = AsnInteger.GetIntegerBytes(ExportPolicy, 137, 236);
				// The export policy has to be set before NCryptFinalizeKey; the private export
				// further down depends on it.
				status = NCryptSetProperty(key, "Export Policy", policy, policy.Length, 2147483648u);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				status = NCryptFinalizeKey(key, 0);
				if (status != 0u)
				{
					CheckStatus(status);
					return;
				}
				int size = 0;
				status = NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				byte[] blob = new byte[size];
				status = NCryptExportKey(key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out size, 0);
				if (status != 0u)
				{
					CheckStatus(status);
				}
				ImportKeyBlob(blob);
			}
			finally
			{
				// The CNG key object is freed after its values have been copied into managed
				// arrays, so later operations build new blobs from those arrays.
				FreeHandle(ref provider);
				FreeHandle(ref key);
			}
		}

		/// <summary>
		/// The blob type given to CNG follows includePrivate, matching the public or private layout
		/// produced by BuildKeyBlob.
		/// </summary>
		private void ImportKeyNative(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forAgreement, ref IntPtr key, ref IntPtr provider)
		{
			byte[] blob = BuildKeyBlob(x, y, d, includePrivate, forAgreement);
			OpenProvider(ref provider);
			// Frees any handle already held in key, so reusing the same variable does not leak the
			// previous key.
			FreeHandle(ref key);
			uint status = NCryptImportKey(provider, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out key, blob, blob.Length, 0);
			if (status != 0u)
			{
				CheckStatus(status);
			}
		}

		/// <summary>
		/// Zeroing the handle after freeing makes repeated calls harmless, which the finally blocks
		/// rely on.
		/// </summary>
		private void FreeHandle(ref IntPtr handle)
		{
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(handle, IntPtr.Zero, 'O', 34))
			{
				J(handle);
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

		public override string SignatureAlgorithm
		{
			get
			{
				return "ECDsa";
			}
		}

		public override string KeyExchangeAlgorithm
		{
			get
			{
				return null;
			}
		}

		~EcUtilities()
		{
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// A string is resolved to an algorithm by name, a HashAlgorithm instance is used as given,
		/// and any other type throws.
		/// </summary>
		private static HashAlgorithm GetHashAlgorithm(object halg)
		{
			if (halg == null)
			{
				throw new ArgumentNullException("halg");
			}
			if (halg is string)
			{
				return CryptoHelper3.CreateHashAlgorithm((string)halg);
			}
			if (halg is HashAlgorithm)
			{
				return (HashAlgorithm)halg;
			}
			throw new ArgumentException("EC requires a hash.");
		}

		/// <summary>
		/// Creates CurveSpec when it is missing and calls its g method with KeySizeBits whenever
		/// its J() result differs from the current curve id.
		/// </summary>
		private void EnsureCurve()
		{
			if (base.CurveSpec == null)
			{
				base.CurveSpec = new CurveParameters();
			}
			if (base.CurveSpec.J() != KeySizeBits)
			{
				base.CurveSpec.g(KeySizeBits);
			}
		}

		/// <summary>
		/// Requires a CurveSpec for which t() returns true; when key validation is on, the stored
		/// key must also pass ValidateKey.
		/// </summary>
		private void ValidateCurve()
		{
			if (base.CurveSpec == null || !base.CurveSpec.t())
			{
				throw new CryptographicException("Invalid curve parameters");
			}
			if (base.IsPublic && !ValidateKey(base.CurveSpec, privateKey, base.PublicPoint, base.PrivateBytes))
			{
				throw new CryptographicException("The key is invalid");
			}
		}

		/// <summary>
		/// Managed key generation: ensures the curve info matches KeyKind, draws a non-zero secret
		/// modulo the order, and computes the public coordinates with the field-specific routine of
		/// ll.
		/// </summary>
		private static void GenerateKeyPair(KeyMaterial2 key)
		{
			if (key.CurveInfo == null)
			{
				key.CurveInfo = new CurveParameters();
			}
			CurveParameters curve = key.CurveInfo;
			if (curve.J() != key.KeyKind)
			{
				curve.g(key.KeyKind);
			}
			BigNumber3 baseX = new BigNumber3();
			BigNumber3 baseY = new BigNumber3();
			BigNumber3 curveA = new BigNumber3();
			BigNumber3 curveB = new BigNumber3();
			BigNumber3 order = new BigNumber3();
			BigNumber3 prime = new BigNumber3();
			BigNumber3 secret = new BigNumber3();
			BigNumber3 publicX = new BigNumber3();
			BigNumber3 publicY = new BigNumber3();
			BigNumber3 random = new BigNumber3();
			// Values taken from ayc and ayg are read as plain big-endian numbers (prime and
			// order); the other curve values go through CurveParameters.R together with the prime.
			BigNumber3.ReadBigEndian(curve.ayc, 0, curve.ayc.Length, prime);
			BigNumber3.ReadBigEndian(curve.ayg, 0, curve.ayg.Length, order);
			CurveParameters.R(curve.aye, prime, ref baseX);
			CurveParameters.R(curve.ayf, prime, ref baseY);
			CurveParameters.R(curve.i, prime, ref curveA);
			CurveParameters.R(curve.ayd, prime, ref curveB);
			// A random value reduced modulo the order is redrawn while it is zero, so the secret
			// always lies in 1..order-1.
			do
			{
				BigNumber3.FillRandom(random, order.Length);
				BigNumber3.Remainder(random, order, ref secret);
			}
			while (BigNumber3.IsZero(secret));
			// cR selects the arithmetic: PrimeField uses ll.H, 24578 uses ll.o, and any other
			// value throws.
			if (curve.cR == CurveParameters.PrimeField)
			{
				ll.H(baseX, baseY, prime, curveA, secret, curve.cP, ref publicX, ref publicY);
			}
			else if (curve.cR == 24578)
			{
				ll.o(baseX, baseY, curveA, curveB, prime, secret, curve.cP, ref publicX, ref publicY);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			key.Modulus = ll.i(secret);
			key.PrivateValue = ll.i(publicX);
			key.PublicValue = ll.i(publicY);
		}

		/// <summary>
		/// Managed ECDSA: checks every curve array and d, truncates the digest to the bit length of
		/// the order, picks a random k, takes r from the point's x coordinate, then builds s and
		/// encodes r and s as raw or DER.
		/// </summary>
		private byte[] SignHashManaged(byte[] hash)
		{
			EnsureCurve();
			byte[] order = base.CurveSpec.ayg;
			byte[] prime = base.CurveSpec.ayc;
			byte[] secret = privateKey;
			byte[] coefficientA = base.CurveSpec.i;
			byte[] coefficientB = base.CurveSpec.ayd;
			byte[] generatorX = base.CurveSpec.aye;
			byte[] generatorY = base.CurveSpec.ayf;
			int degree = base.CurveSpec.cP;
			int fieldType = base.CurveSpec.cR;
			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || secret == null || secret.Length == 0 || coefficientA == null || coefficientA.Length == 0 || coefficientB == null || coefficientB.Length == 0 || generatorX == null || generatorX.Length == 0 || generatorY == null || generatorY.Length == 0)
			{
				throw new CryptographicException("Bad key material.");
			}
			ValidateCurve();
			BigNumber3 digest = new BigNumber3();
			BigNumber3 baseX = new BigNumber3();
			BigNumber3 baseY = new BigNumber3();
			BigNumber3 curveA = new BigNumber3();
			BigNumber3 curveB = new BigNumber3();
			BigNumber3 n = new BigNumber3();
			BigNumber3 p = new BigNumber3();
			BigNumber3 d = new BigNumber3();
			BigNumber3 r = new BigNumber3();
			BigNumber3 s = new BigNumber3();
			BigNumber3 pointX = new BigNumber3();
			BigNumber3 pointY = new BigNumber3();
			BigNumber3 k = new BigNumber3();
			BigNumber3 kInverse = new BigNumber3();
			BigNumber3 temp = new BigNumber3();
			BigNumber3.ReadBigEndian(prime, 0, prime.Length, p);
			BigNumber3.ReadBigEndian(order, 0, order.Length, n);
			CurveParameters.R(generatorX, p, ref baseX);
			CurveParameters.R(generatorY, p, ref baseY);
			CurveParameters.R(coefficientA, p, ref curveA);
			CurveParameters.R(coefficientB, p, ref curveB);
			// Order size in bytes: a 256-bit order gives (256 + 7) >> 3 = 32.
			int orderBytes = BigNumber3.BitLength(n) + 7 >> 3;
			BigNumber3.ReadBigEndian(hash, 0, hash.Length, digest);
			BigNumber3.ReadBigEndian(secret, 0, secret.Length, d);
			// Hashes longer than the order are shifted right by the extra bits; SHA-512 on a
			// 256-bit order gives 512 - 256 = 256, while SHA-1 on the same order gives a negative
			// value and no shift.
			int shift = (hash.Length << 3) - BigNumber3.BitLength(n);
			if (shift > 0)
			{
				BigNumber3.ShiftRight(digest, shift);
			}
			// Loops until r is non-zero; a k that reduces to zero is replaced by zero plus one.
			do
			{
				// The length argument is (orderBytes + 3) >> 2, which gives 8 for a 32-byte order.
				BigNumber3.FillRandom(k, orderBytes + 3 >> 2);
				BigNumber3.Remainder(k, n, ref temp);
				if (BigNumber3.IsZero(temp))
				{
					BigNumber3.AddWord(temp, 1u, k);
				}
				else
				{
					BigNumber3.CopyFrom(ref k, temp);
				}
				if (fieldType == 24577)
				{
					ll.H(baseX, baseY, p, curveA, k, degree, ref pointX, ref pointY);
				}
				else if (fieldType == 24578)
				{
					ll.o(baseX, baseY, curveA, curveB, p, k, degree, ref pointX, ref pointY);
				}
				else
				{
					throw new CryptographicException("Unsupported field");
				}
				BigNumber3.Remainder(pointX, n, ref r);
			}
			while (BigNumber3.IsZero(r));
			// These steps combine k, d, r and the digest into s modulo n, reusing pointX, pointY
			// and temp as scratch values.
			BigNumber3.DivRem(k, n, ref temp, ref kInverse);
			BigNumber3.Divide(d, r, ref pointY);
			BigNumber3.Add(pointY, digest, pointX);
			BigNumber3.Divide(pointX, kInverse, ref pointY);
			BigNumber3.Remainder(pointY, n, ref s);
			byte[] rBytes = ll.i(r);
			byte[] sBytes = ll.i(s);
			byte[] signature;
			// Raw mode joins r and s exactly as ll.i returned them, without padding them to the
			// coordinate size.
			if (options.J)
			{
				signature = new byte[rBytes.Length + sBytes.Length];
				Clock.c(rBytes, 0, signature, 0, rBytes.Length);
				Clock.c(sBytes, 0, signature, rBytes.Length, sBytes.Length);
			}
			else
			{
				// INTEGER values are unsigned, so a leading 0x00 is added when the high bit is
				// set; a 32-byte r starting with 0x80 becomes 33 bytes.
				rBytes = DerUnsigned(rBytes);
				sBytes = DerUnsigned(sBytes);
				// The sequence body is both values plus two tag-and-length pairs; for 33 + 32
				// bytes that is 69, giving a 71-byte signature in short form.
				int sequenceLength = rBytes.Length + sBytes.Length + 4;
				signature = new byte[sequenceLength + ((sequenceLength > 127) ? 3 : 2)];
				int position = 0;
				signature[position++] = 48;
				// Bodies over 127 bytes, such as 66 + 66 + 4 = 136 for P-521, use the long form
				// 0x81 plus one length byte, so the code handles bodies of up to 255 bytes.
				if (sequenceLength > 127)
				{
					signature[position++] = 129;
				}
				signature[position++] = (byte)(sequenceLength & 255);
				signature[position++] = 2;
				signature[position++] = (byte)(rBytes.Length & 255);
				Clock.c(rBytes, 0, signature, position, rBytes.Length);
				position += rBytes.Length;
				signature[position++] = 2;
				signature[position++] = (byte)(sBytes.Length & 255);
				Clock.c(sBytes, 0, signature, position, sBytes.Length);
			}
			return signature;
		}

		/// <summary>
		/// Returns the input itself when no padding is needed; an empty input becomes a single zero
		/// byte.
		/// </summary>
		private static byte[] DerUnsigned(byte[] value)
		{
			if (value.Length > 0 && (value[0] & 128) == 0)
			{
				return value;
			}
			byte[] result = new byte[value.Length + 1];
			Clock.c(value, 0, result, 1, value.Length);
			return result;
		}

		/// <summary>
		/// Managed ECDSA verification: parses a DER or raw signature, checks the public key size
		/// and the ranges of r and s, computes u1 and u2, combines the two scalar multiples and
		/// compares the resulting x modulo n with r.
		/// </summary>
		private bool VerifyHashManaged(byte[] hash, byte[] signature)
		{
			EnsureCurve();
			ValidateCurve();
			byte[] rBytes;
			byte[] sBytes;
			bool isDer = CryptoHelper3.IsValidAsn1Sequence(signature);
			if (isDer)
			{
				// After 0x30 and the length byte, the byte at index 2 is the INTEGER tag of r, so
				// r's length byte sits at index 3.
				int totalLength = signature[1];
				int offset = 3;
				// Past 127 bytes the sequence length takes the long form: 129, then the length.
				if (totalLength == 129)
				{
					totalLength = signature[2];
					offset = 4;
				}
				rBytes = new byte[signature[offset++]];
				Clock.c(signature, offset, rBytes, 0, rBytes.Length);
				// Skips r and the INTEGER tag of s, leaving offset on s's length byte.
				offset += rBytes.Length + 1;
				int sLength = signature[offset++];
				if (sLength <= 0)
				{
					return false;
				}
				sBytes = new byte[sLength];
				Clock.c(signature, offset, sBytes, 0, sBytes.Length);
				// The declared sequence length must equal both values plus their two
				// tag-and-length pairs, otherwise the signature is rejected.
				if (totalLength != sBytes.Length + rBytes.Length + 4)
				{
					return false;
				}
			}
			else
			{
				// Raw signatures are split in half; an odd length gives s one byte more than r.
				int half = signature.Length / 2;
				rBytes = new byte[half];
				Clock.c(signature, 0, rBytes, 0, half);
				int sLength = signature.Length - half;
				if (sLength <= 0)
				{
					return false;
				}
				sBytes = new byte[sLength];
				Clock.c(signature, half, sBytes, 0, sLength);
			}
			byte[] order = base.CurveSpec.ayg;
			byte[] prime = base.CurveSpec.ayc;
			byte[] coefficientA = base.CurveSpec.i;
			byte[] coefficientB = base.CurveSpec.ayd;
			byte[] generatorX = base.CurveSpec.aye;
			byte[] generatorY = base.CurveSpec.ayf;
			byte[] publicX = base.PublicPoint;
			byte[] publicY = base.PrivateBytes;
			int degree = base.CurveSpec.cP;
			int fieldType = base.CurveSpec.cR;
			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || coefficientA == null || coefficientA.Length == 0 || coefficientB == null || coefficientB.Length == 0 || generatorX == null || generatorX.Length == 0 || generatorY == null || generatorY.Length == 0 || publicX == null || publicX.Length == 0 || publicY == null || publicY.Length == 0)
			{
				throw new CryptographicException("Bad key material.");
			}
			BigNumber3 digest = new BigNumber3();
			BigNumber3 baseX = new BigNumber3();
			BigNumber3 baseY = new BigNumber3();
			BigNumber3 curveA = new BigNumber3();
			BigNumber3 curveB = new BigNumber3();
			BigNumber3 n = new BigNumber3();
			BigNumber3 p = new BigNumber3();
			BigNumber3 qx = new BigNumber3();
			BigNumber3 qy = new BigNumber3();
			BigNumber3 r = new BigNumber3();
			BigNumber3 s = new BigNumber3();
			BigNumber3 w = new BigNumber3();
			BigNumber3 x1 = new BigNumber3();
			BigNumber3 y1 = new BigNumber3();
			BigNumber3 x2 = new BigNumber3();
			BigNumber3 y2 = new BigNumber3();
			BigNumber3 u1 = new BigNumber3();
			BigNumber3 u2 = new BigNumber3();
			BigNumber3 temp = new BigNumber3();
			BigNumber3.ReadBigEndian(prime, 0, prime.Length, p);
			BigNumber3.ReadBigEndian(order, 0, order.Length, n);
			CurveParameters.R(generatorX, p, ref baseX);
			CurveParameters.R(generatorY, p, ref baseY);
			CurveParameters.R(coefficientA, p, ref curveA);
			CurveParameters.R(coefficientB, p, ref curveB);
			// Public coordinates longer than the prime's byte length, for example over 32 bytes on
			// P-256, fail verification instead of being reduced.
			int size = BigNumber3.BitLength(p) + 7 >> 3;
			if (publicX.Length > size || publicY.Length > size)
			{
				return false;
			}
			CurveParameters.R(publicX, p, ref qx);
			CurveParameters.R(publicY, p, ref qy);
			BigNumber3.ReadBigEndian(hash, 0, hash.Length, digest);
			BigNumber3.ReadBigEndian(rBytes, 0, rBytes.Length, r);
			BigNumber3.ReadBigEndian(sBytes, 0, sBytes.Length, s);
			int shift = (hash.Length << 3) - BigNumber3.BitLength(n);
			if (shift > 0)
			{
				BigNumber3.ShiftRight(digest, shift);
			}
			// r and s equal to zero or above n fail verification.
			if (BigNumber3.IsGreater(r, n) || BigNumber3.IsGreater(s, n) || BigNumber3.IsZero(r) || BigNumber3.IsZero(s))
			{
				return false;
			}
			// w is derived from s, then u1 from w and the digest and u2 from w and r, each reduced
			// modulo n.
			BigNumber3.DivRem(s, n, ref temp, ref w);
			BigNumber3.Divide(w, digest, ref temp);
			BigNumber3.Remainder(temp, n, ref u1);
			BigNumber3.Divide(w, r, ref temp);
			BigNumber3.Remainder(temp, n, ref u2);
			// Both scalar multiples and their combination go through the routines of ll that match
			// the field type; the result lands in baseX and baseY, overwriting the generator
			// values.
			if (fieldType == 24577)
			{
				ll.H(baseX, baseY, p, curveA, u1, degree, ref x1, ref y1);
				ll.H(qx, qy, p, curveA, u2, degree, ref x2, ref y2);
				ll.V(x1, y1, x2, y2, p, curveA, degree, ref baseX, ref baseY);
			}
			else if (fieldType == 24578)
			{
				ll.o(baseX, baseY, curveA, curveB, p, u1, degree, ref x1, ref y1);
				ll.o(qx, qy, curveA, curveB, p, u2, degree, ref x2, ref y2);
				ll.p(x1, y1, x2, y2, curveA, p, degree, ref baseX, ref baseY);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			// An empty x coordinate after the combination means verification fails.
			if (baseX.Length == 0)
			{
				return false;
			}
			BigNumber3.Remainder(baseX, n, ref temp);
			return BigNumber3.IsEqual(temp, r);
		}

		/// <summary>
		/// Managed ECDH: computes the raw shared x coordinate, then either runs the TLS PRF for 48
		/// bytes or hashes prepend, secret and append in that order with the chosen hash or keyed
		/// HMAC.
		/// </summary>
		private byte[] DeriveKeyManaged(KeyMaterial2 publicKey, int kdf, byte[] prepend, byte[] append, byte[] hmacKey)
		{
			EnsureCurve();
			ValidateCurve();
			CheckAgreementParameters(publicKey);
			byte[] secret = ComputeSharedSecret(privateKey, publicKey, false);
			if (kdf == 12)
			{
				return DeriveTlsPrf(secret, prepend, append, 48);
			}
			HashAlgorithm hash = CreateKdfHash(kdf);
			if (kdf >= 7 && kdf <= 11)
			{
				// For HMAC ids the key is applied before any data is hashed; a null hmacKey is
				// passed through unchanged.
				TraceSession.ApplyKey<KeyedHashAlgorithm>((KeyedHashAlgorithm)hash, hmacKey, 'ʓ', 718);
			}
			if (prepend == null)
			{
				prepend = EmptyBytes;
			}
			if (append == null)
			{
				append = EmptyBytes;
			}
			CacheEntry4.TransformBlocks<HashAlgorithm>(hash, prepend, 0, prepend.Length, prepend, 0, 'ɯ', 540);
			CacheEntry4.TransformBlocks<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'ê', 153);
			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, append, 0, append.Length, 492, 414);
			return CryptoHelper3.GetHashValue(hash);
		}

		/// <summary>
		/// Managed SP 800-56A: concatenates AlgorithmID, PartyUInfo, PartyVInfo and the optional
		/// supplementary fields into OtherInfo and always derives 32 bytes with SHA-256.
		/// </summary>
		private byte[] DeriveKeySp80056aManaged(KeyMaterial2 publicKey, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
		{
			EnsureCurve();
			ValidateCurve();
			CheckAgreementParameters(publicKey);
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
			byte[] secret = ComputeSharedSecret(privateKey, publicKey, false);
			// For inputs of 2, 16 and 16 bytes with no supplementary fields, OtherInfo is 34 bytes
			// long.
			int length = algorithmId.Length + partyUInfo.Length + partyVInfo.Length + ((suppPubInfo != null) ? suppPubInfo.Length : 0) + ((suppPrivInfo != null) ? suppPrivInfo.Length : 0);
			byte[] otherInfo = new byte[length];
			length = 0;
			Clock.c(algorithmId, 0, otherInfo, length, algorithmId.Length);
			length += algorithmId.Length;
			Clock.c(partyUInfo, 0, otherInfo, length, partyUInfo.Length);
			length += partyUInfo.Length;
			Clock.c(partyVInfo, 0, otherInfo, length, partyVInfo.Length);
			length += partyVInfo.Length;
			if (suppPubInfo != null)
			{
				Clock.c(suppPubInfo, 0, otherInfo, length, suppPubInfo.Length);
				length += suppPubInfo.Length;
			}
			if (suppPrivInfo != null)
			{
				Clock.c(suppPrivInfo, 0, otherInfo, length, suppPrivInfo.Length);
			}
			return DeriveConcatKdf(secret, CryptoHelper3.CreateHashAlgorithm("SHA256"), 32, otherInfo);
		}

		/// <summary>
		/// Each block hashes a 4-byte big-endian counter starting at 1, then the secret, then
		/// OtherInfo, and the blocks are written one after another.
		/// </summary>
		private static byte[] DeriveConcatKdf(byte[] secret, HashAlgorithm hash, int length, byte[] otherInfo)
		{
			int hashLength = CryptoHelper3.GetHashSize(hash) / 8;
			// The block count is length / hashLength, at least 1; 32 bytes with SHA-256 gives
			// exactly one block.
			int blocks = length / hashLength;
			if (blocks < 1)
			{
				blocks = 1;
			}
			byte[] result = new byte[length];
			if (otherInfo == null)
			{
				otherInfo = EmptyBytes;
			}
			for (int counter = 1; counter <= blocks; counter++)
			{
				byte[] counterBytes = PemEncodingHelper.IntToBytesBigEndian(counter, 4);
				HashDigestField.InitializeHash<HashAlgorithm>(hash, 1006, 'γ');
				CacheEntry4.TransformBlocks<HashAlgorithm>(hash, counterBytes, 0, counterBytes.Length, counterBytes, 0, 'Ȅ', 631);
				CacheEntry4.TransformBlocks<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'ɰ', 515);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, otherInfo, 0, otherInfo.Length, 910, 1020);
				byte[] digest = CryptoHelper3.GetHashValue(hash);
				Clock.c(digest, 0, result, (counter - 1) * hashLength, hashLength);
			}
			return result;
		}

		/// <summary>
		/// The label goes in front of the seed, and the joined bytes go to
		/// KeyDerivation2.DeriveXorSplit with the requested output length.
		/// </summary>
		private static byte[] DeriveTlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
		{
			byte[] labelAndSeed = seed;
			if (label != null && label.Length > 0)
			{
				labelAndSeed = new byte[seed.Length + label.Length];
				Clock.c(label, 0, labelAndSeed, 0, label.Length);
				Clock.c(seed, 0, labelAndSeed, label.Length, seed.Length);
			}
			return KeyDerivation2.DeriveXorSplit(secret, labelAndSeed, length);
		}

		/// <summary>
		/// Validates the peer's point, multiplies it by our scalar with the field-specific routine
		/// and returns the x coordinate trimmed to the field byte length.
		/// </summary>
		public static byte[] ComputeSharedSecret(byte[] privateKey, KeyMaterial2 publicKey, bool useCofactor)
		{
			// A missing curve is built from KeyKind, so bare coordinates from the peer are enough.
			if (publicKey.CurveInfo == null)
			{
				publicKey.CurveInfo = new CurveParameters();
				publicKey.CurveInfo.g(publicKey.KeyKind);
			}
			CurveParameters curve = publicKey.CurveInfo;
			byte[] publicX = publicKey.PrivateValue;
			byte[] publicY = publicKey.PublicValue;
			if (!ValidateKey(curve, null, publicX, publicY))
			{
				throw new CryptographicException("The key is invalid");
			}
			byte[] secret = privateKey;
			byte[] prime = curve.ayc;
			byte[] coefficientA = curve.i;
			byte[] coefficientB = curve.ayd;
			int degree = curve.cP;
			int fieldType = curve.cR;
			BigNumber3 qx = new BigNumber3();
			BigNumber3 qy = new BigNumber3();
			BigNumber3 curveA = new BigNumber3();
			BigNumber3 curveB = new BigNumber3();
			BigNumber3 p = new BigNumber3();
			BigNumber3 d = new BigNumber3();
			BigNumber3 x = new BigNumber3();
			BigNumber3 y = new BigNumber3();
			BigNumber3.ReadBigEndian(publicX, 0, publicX.Length, qx);
			BigNumber3.ReadBigEndian(publicY, 0, publicY.Length, qy);
			BigNumber3.ReadBigEndian(secret, 0, secret.Length, d);
			BigNumber3.ReadBigEndian(prime, 0, prime.Length, p);
			BigNumber3.ReadBigEndian(coefficientA, 0, coefficientA.Length, curveA);
			BigNumber3.ReadBigEndian(coefficientB, 0, coefficientB.Length, curveB);
			// With the cofactor option and nV above 1, d is multiplied by nV through repeated
			// addition; nV = 4 gives d + d + d + d.
			if (useCofactor && curve.nV > 1)
			{
				BigNumber3 original = new BigNumber3();
				BigNumber3.CopyFrom(ref original, d);
				for (int i = 1; i < curve.nV; i++)
				{
					BigNumber3.Add(d, original, d);
				}
			}
			if (fieldType == 24577)
			{
				ll.H(qx, qy, p, curveA, d, degree, ref x, ref y);
			}
			else if (fieldType == 24578)
			{
				ll.o(qx, qy, curveA, curveB, p, d, degree, ref x, ref y);
			}
			else
			{
				throw new CryptographicException("Unsupported field");
			}
			byte[] result = ll.i(x);
			// curve.g() is rounded up to bytes; for 256 it gives 32, and a longer x keeps only its
			// last 32 bytes.
			int size = curve.g();
			size = size + 7 >> 3;
			if (result.Length > size)
			{
				byte[] trimmed = new byte[size];
				Clock.c(result, result.Length - size, trimmed, 0, size);
				return trimmed;
			}
			return result;
		}

		/// <summary>
		/// Ids outside 0–11, including 12 and 13, fall back to SHA-1.
		/// </summary>
		private static HashAlgorithm CreateKdfHash(int kdf)
		{
			switch (kdf)
			{
			case 0:
				return CryptoHelper3.CreateHashAlgorithm("SHA1");
			case 7:
				return CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA1");
			case 1:
				return CryptoHelper3.CreateHashAlgorithm("SHA256");
			case 8:
				return CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA256");
			case 2:
				return CryptoHelper3.CreateHashAlgorithm("SHA384");
			case 9:
				return CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA384");
			case 3:
				return CryptoHelper3.CreateHashAlgorithm("SHA512");
			case 10:
				return CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA512");
			case 4:
				return CryptoHelper3.CreateHashAlgorithm("MD2");
			case 5:
				return CryptoHelper3.CreateHashAlgorithm("MD4");
			case 6:
				return CryptoHelper3.CreateHashAlgorithm("MD5");
			case 11:
				return CryptoHelper3.CreateKeyedHashAlgorithm("HMACMD5");
			default:
				return CryptoHelper3.CreateHashAlgorithm("SHA1");
			}
		}

		/// <summary>
		/// Generates a fresh ephemeral key pair on our curve, encodes its public point for the
		/// output header, and sets up cipher and MAC from the ephemeral secret and our public key,
		/// so only the recipient's public key is needed.
		/// </summary>
		public void PrepareEncryption()
		{
			if (base.PublicPoint == null || base.PrivateBytes == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			KeyMaterial2 ephemeral = new KeyMaterial2();
			ephemeral.KeyKind = KeySizeBits;
			GenerateKeyPair(ephemeral);
			CurveParameters curve = ephemeral.CurveInfo;
			ephemeralPublicKey = CurveParameters.q(ephemeral.PrivateValue, ephemeral.PublicValue, curve, false, false);
			KeyMaterial2 recipient = new KeyMaterial2();
			recipient.PrivateValue = base.PublicPoint;
			recipient.PublicValue = base.PrivateBytes;
			recipient.KeyKind = KeySizeBits;
			InitializeCipher(ephemeral.Modulus, recipient, ephemeralPublicKey, true);
		}

		/// <summary>
		/// One-shot encryption: ephemeral key, then the ciphertext in 64 KiB chunks, then the final
		/// block and MAC.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			int length = data.Length;
			int remaining = length;
			int inputOffset = 0;
			int outputOffset = 0;
			PrepareEncryption();
			int macLength = CryptoHelper3.GetHashSize((HashAlgorithm)base.PointFormat) / 8;
			int blockSize = CryptoHelper3.GetInputBlockSize(Transform);
			int keyLength = ephemeralPublicKey.Length;
			// Output size is key + MAC + data padded up to a whole block; 100 bytes with AES (16),
			// HMAC-SHA1 (20) and a 65-byte key give 65 + 20 + 100 + 16 - 4 = 197.
			int total = keyLength + macLength + length + blockSize - length % blockSize;
			byte[] result = new byte[total];
			while (remaining > 0)
			{
				int chunk = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(65536, remaining, 821, '̉');
				byte[] encrypted = EncryptUpdate(data, inputOffset, chunk);
				Clock.c(encrypted, 0, result, outputOffset, encrypted.Length);
				outputOffset += encrypted.Length;
				inputOffset += chunk;
				remaining -= chunk;
			}
			byte[] finalBlock = EncryptFinal();
			Clock.c(finalBlock, 0, result, outputOffset, finalBlock.Length);
			return result;
		}

		/// <summary>
		/// One-shot decryption: the update output joined with whatever DecryptFinal returns.
		/// </summary>
		public byte[] Decrypt(byte[] data)
		{
			PrepareDecryption();
			int length = data.Length;
			byte[] decrypted = DecryptUpdate(data, 0, length);
			byte[] finalBlock = DecryptFinal();
			if (finalBlock != null && finalBlock.Length != 0)
			{
				byte[] combined = new byte[decrypted.Length + finalBlock.Length];
				Clock.c(decrypted, 0, combined, 0, decrypted.Length);
				Clock.c(finalBlock, 0, combined, decrypted.Length, finalBlock.Length);
				return combined;
			}
			return decrypted;
		}

		/// <summary>
		/// Encrypts whole blocks, feeds the ciphertext into the HMAC, and keeps any partial
		/// trailing block in pendingData; the first call after preparation also writes the
		/// ephemeral key in front.
		/// </summary>
		public byte[] EncryptUpdate(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			bool includeKey = false;
			// A call after EncryptFinal, which clears Transform and PointFormat, starts a new
			// message with a new ephemeral key.
			if (Transform == null && base.PointFormat == null)
			{
				PrepareEncryption();
			}
			if (ephemeralPublicKey != null)
			{
				includeKey = true;
			}
			int blockSize = CryptoHelper3.GetInputBlockSize(Transform);
			int pendingLength = pendingData == null ? 0 : pendingData.Length;
			int outputLength;
			if (includeKey)
			{
				outputLength = ephemeralPublicKey.Length + count / blockSize * blockSize;
			}
			else
			{
				outputLength = (count + pendingLength) / blockSize * blockSize;
			}
			byte[] output = new byte[outputLength];
			int outputOffset = 0;
			if (includeKey)
			{
				Clock.c(ephemeralPublicKey, 0, output, outputOffset, ephemeralPublicKey.Length);
				outputOffset += ephemeralPublicKey.Length;
				// Clearing the key after writing it ensures it appears only at the very start of
				// the stream.
				ephemeralPublicKey = null;
			}
			byte[] input;
			int inputOffset;
			int inputCount;
			// Pending bytes from the previous call are placed in front of the new input, so blocks
			// stay aligned across calls.
			if (pendingLength > 0)
			{
				inputCount = pendingLength + count;
				inputOffset = 0;
				input = new byte[inputCount];
				Clock.c(pendingData, 0, input, 0, pendingLength);
				Clock.c(data, offset, input, pendingLength, count);
				pendingData = null;
			}
			else
			{
				input = data;
				inputOffset = offset;
				inputCount = count;
			}
			// Only whole blocks are transformed; 100 input bytes with a 16-byte block give 96
			// bytes now and 4 pending.
			while (inputCount / blockSize > 0)
			{
				int written;
				try
				{
					written = Transform.TransformBlock(input, inputOffset, inputCount / blockSize * blockSize, output, outputOffset);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ˢ', 717));
				}
				// The MAC covers the ciphertext only, not the ephemeral key, which matches what
				// DecryptUpdate feeds into its MAC.
				CacheEntry4.TransformBlocks<HashAlgorithm>(base.PointFormat, output, outputOffset, written, output, outputOffset, '˴', 647);
				outputOffset += written;
				inputOffset += written;
				inputCount -= written;
			}
			if (inputCount > 0)
			{
				pendingData = new byte[inputCount];
				Clock.c(input, inputOffset, pendingData, 0, inputCount);
			}
			return output;
		}

		/// <summary>
		/// Pads and encrypts the pending bytes, adds them to the MAC, appends the MAC, and then
		/// resets all cipher state so the next message prepares again.
		/// </summary>
		public byte[] EncryptFinal()
		{
			int blockSize = CryptoHelper3.GetInputBlockSize(Transform);
			int pendingLength = pendingData == null ? 0 : pendingData.Length;
			int length = blockSize + CryptoHelper3.GetHashSize((HashAlgorithm)base.PointFormat) / 8;
			byte[] output = new byte[length];
			int offset = 0;
			byte[] finalBlock;
			if (pendingData == null)
			{
				pendingData = EmptyBytes;
			}
			try
			{
				finalBlock = Transform.TransformFinalBlock(pendingData, 0, pendingLength);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ÿ', 208));
			}
			Clock.c(finalBlock, 0, output, offset, finalBlock.Length);
			offset += finalBlock.Length;
			CacheEntry4.TransformBlocks<HashAlgorithm>(base.PointFormat, finalBlock, 0, finalBlock.Length, finalBlock, 0, '͓', 800);
			byte[] mac = ComputeMac(base.PointFormat, base.SeedBytes, dhaesMode);
			Clock.c(mac, 0, output, offset, mac.Length);
			Transform = null;
			base.PointFormat = null;
			pendingData = null;
			return output;
		}

		/// <summary>
		/// Needs the full key pair and clears ephemeralPublicKey so that DecryptUpdate treats the
		/// first input bytes as the sender's key.
		/// </summary>
		public void PrepareDecryption()
		{
			if (base.PublicPoint == null || base.PrivateBytes == null || privateKey == null)
			{
				throw new CryptographicException("ECC key not set.");
			}
			ephemeralPublicKey = null;
			EnsureCurve();
			if (base.CurveSpec.cR == CurveParameters.PrimeField)
			{
				// HashLength is the encoded key length 2 × bytes + 1; a value of 256 from
				// CurveParameters.P gives 32 × 2 + 1 = 65.
				HashLength = (CurveParameters.P(base.CurveSpec.ayc) + 7 >> 3 << 1) + 1;
			}
			else
			{
				HashLength = (CurveParameters.P(base.CurveSpec.ayc) + 7 - 1 >> 3 << 1) + 1;
			}
		}

		/// <summary>
		/// Collects the sender's ephemeral key first, across calls if needed, then decrypts whole
		/// blocks while holding back one block plus the MAC for DecryptFinal.
		/// </summary>
		public byte[] DecryptUpdate(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return EmptyBytes;
			}
			byte[] input;
			int inputOffset;
			int inputCount;
			if (ephemeralPublicKey == null || ephemeralPublicKey.Length < HashLength)
			{
				int keyLength = ephemeralPublicKey == null ? 0 : ephemeralPublicKey.Length;
				// Takes only as many bytes as the key still lacks: with 40 bytes already held and
				// HashLength 65, 25 bytes are taken and the rest is ciphertext.
				int taken = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, HashLength - keyLength, 768, '̼');
				byte[] key = new byte[taken + keyLength];
				if (keyLength > 0)
				{
					Clock.c(ephemeralPublicKey, 0, key, 0, keyLength);
				}
				Clock.c(data, offset, key, keyLength, taken);
				offset += taken;
				ephemeralPublicKey = key;
				if (HashLength == ephemeralPublicKey.Length)
				{
					// Only uncompressed keys starting with 0x04 are accepted; the rest is split
					// into equal X and Y halves.
					if (ephemeralPublicKey[0] != 4)
					{
						throw new CryptographicException("Public key not found");
					}
					int size = HashLength - 1 >> 1;
					byte[] x = new byte[size];
					byte[] y = new byte[size];
					Clock.c(ephemeralPublicKey, 1, x, 0, size);
					Clock.c(ephemeralPublicKey, 1 + size, y, 0, size);
					KeyMaterial2 sender = new KeyMaterial2();
					sender.PrivateValue = x;
					sender.PublicValue = y;
					sender.KeyKind = KeySizeBits;
					// Once the key is complete, the cipher is initialized with our private key
					// against the sender's point.
					InitializeCipher(privateKey, sender, ephemeralPublicKey, false);
				}
				taken = count - taken;
				if (taken <= 0)
				{
					return EmptyBytes;
				}
				pendingData = new byte[taken];
				Clock.c(data, offset, pendingData, 0, taken);
				input = pendingData;
				inputOffset = 0;
				inputCount = taken;
			}
			else
			{
				int pendingLength = pendingData == null ? 0 : pendingData.Length;
				if (pendingLength > 0)
				{
					inputCount = pendingLength + count;
					inputOffset = 0;
					input = new byte[inputCount];
					Clock.c(pendingData, 0, input, 0, pendingLength);
					Clock.c(data, offset, input, pendingLength, count);
				}
				else
				{
					input = data;
					inputOffset = offset;
					inputCount = count;
				}
			}
			int macLength = CryptoHelper3.GetHashSize((HashAlgorithm)base.PointFormat) / 8;
			if (inputCount < macLength)
			{
				return EmptyBytes;
			}
			inputCount -= macLength;
			int blockSize = CryptoHelper3.GetInputBlockSize(Transform);
			// Holds back one block besides the MAC: 132 bytes with a 20-byte MAC and 16-byte
			// blocks give 112, then 6 blocks (96 bytes) now and 36 bytes kept.
			int blocks = inputCount / blockSize - 1;
			byte[] output = new byte[blocks * blockSize];
			int outputOffset = 0;
			// The ciphertext enters the MAC before it is decrypted, matching the encrypt side.
			CacheEntry4.TransformBlocks<HashAlgorithm>(base.PointFormat, input, inputOffset, output.Length, input, inputOffset, 'ý', 142);
			while (blocks > 0)
			{
				int written;
				try
				{
					written = Transform.TransformBlock(input, inputOffset, output.Length, output, outputOffset);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(OperationDispatcher.GetExceptionMessage<Exception>(ex, '͠', 847));
				}
				outputOffset += written;
				inputOffset += written;
				inputCount -= written;
				blocks = inputCount / blockSize - 1;
			}
			inputCount += macLength;
			pendingData = new byte[inputCount];
			Clock.c(input, inputOffset, pendingData, 0, inputCount);
			return output;
		}

		/// <summary>
		/// Decrypts and unpads the held-back last block, adds it to the MAC, and compares the
		/// computed MAC with the trailing MAC bytes.
		/// </summary>
		public byte[] DecryptFinal()
		{
			if (pendingData == null || base.PointFormat == null)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			int macLength = CryptoHelper3.GetHashSize((HashAlgorithm)base.PointFormat) / 8;
			if (pendingData == null || pendingData.Length < macLength)
			{
				throw new CryptographicException("Invalid cipher.");
			}
			int length = pendingData.Length - macLength;
			byte[] plain;
			try
			{
				plain = Transform.TransformFinalBlock(pendingData, 0, length);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ʴ', 667));
			}
			CacheEntry4.TransformBlocks<HashAlgorithm>(base.PointFormat, pendingData, 0, length, pendingData, 0, '\\', 47);
			byte[] mac = ComputeMac(base.PointFormat, base.SeedBytes, dhaesMode);
			int difference = 0;
			// Every byte difference is ORed together, so all MAC bytes are compared before the
			// result is decided.
			for (int i = 0; i < mac.Length; i++)
			{
				difference |= mac[i] ^ pendingData[length + i];
			}
			if (difference != 0)
			{
				throw new CryptographicException("Invalid MAC value");
			}
			return plain;
		}

		/// <summary>
		/// Shared setup for both directions: picks the KDF hash, cipher and HMAC from the settings,
		/// derives encryption and MAC keys from the ECDH secret, and creates the encryptor or
		/// decryptor.
		/// </summary>
		private void InitializeCipher(byte[] secretKey, KeyMaterial2 otherKey, byte[] ephemeralKey, bool encrypt)
		{
			HashAlgorithm kdfHash;
			if (BlockSize == 0)
			{
				kdfHash = CryptoHelper3.CreateHashAlgorithm("SHA1");
			}
			else if (BlockSize == 1)
			{
				kdfHash = CryptoHelper3.CreateHashAlgorithm("SHA224");
			}
			else if (BlockSize == 2)
			{
				kdfHash = CryptoHelper3.CreateHashAlgorithm("SHA256");
			}
			else if (BlockSize == 3)
			{
				kdfHash = CryptoHelper3.CreateHashAlgorithm("SHA384");
			}
			else
			{
				kdfHash = CryptoHelper3.CreateHashAlgorithm("SHA512");
			}
			SymmetricAlgorithm cipher;
			if (WindowSize == 0)
			{
				cipher = SessionAdapter.CreateSymmetricAlgorithm<string>("3DES", '˥', 722);
				CryptoHelper3.SetCipherMode(cipher, CipherMode.CBC);
				// 3DES and AES both run in CBC mode; SetEncryptionAlgorithm only admits 0 and 1,
				// and WindowSize values other than 0 give AES.
				CryptoHelper3.SetFeedbackSize(cipher, 192);
			}
			else
			{
				cipher = SessionAdapter.CreateSymmetricAlgorithm<string>("AES", 'ƚ', 429);
				CryptoHelper3.SetCipherMode(cipher, CipherMode.CBC);
				if (WindowSize == 1)
				{
					CryptoHelper3.SetFeedbackSize(cipher, 128);
				}
				else
				{
					CryptoHelper3.SetFeedbackSize(cipher, 256);
				}
			}
			if (options.P == 0)
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA1");
			}
			else if (options.P == 1)
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA224");
			}
			else if (options.P == 2)
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA256");
			}
			else if (options.P == 3)
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA384");
			}
			else if (options.P == 4)
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACSHA512");
			}
			else
			{
				base.PointFormat = (HmacBase)CryptoHelper3.CreateKeyedHashAlgorithm("HMACRIPEMD160");
			}
			HashDigestField.InitializeHash<HashAlgorithm>(base.PointFormat, 28, 'A');
			int macKeyLength = CryptoHelper3.GetHashSize((HashAlgorithm)base.PointFormat) / 8;
			// The key length comes from CryptoHelper3.GetBlockSize / 8; if that returns 128 and
			// the MAC is HMAC-SHA256 (32 bytes), 16 + 32 = 48 bytes are derived.
			int encryptionKeyLength = CryptoHelper3.GetBlockSize(cipher) / 8;
			byte[] sharedSecret = ComputeSharedSecret(secretKey, otherKey, base.IsCompressed);
			// In this mode the encoded ephemeral key goes in front of the shared secret, so both
			// sides must pass the same encoded key bytes.
			if (dhaesMode)
			{
				byte[] combined = new byte[ephemeralKey.Length + sharedSecret.Length];
				Clock.c(ephemeralKey, 0, combined, 0, ephemeralKey.Length);
				Clock.c(sharedSecret, 0, combined, ephemeralKey.Length, sharedSecret.Length);
				sharedSecret = combined;
			}
			byte[] keyMaterial = DeriveKdf(sharedSecret, options.i, kdfHash, encryptionKeyLength + macKeyLength, KeyOffset);
			byte[] encryptionKey = new byte[encryptionKeyLength];
			byte[] macKey = new byte[macKeyLength];
			// The order of the split must match on both sides: SeedLength 0 takes the encryption
			// key first, any other value takes the MAC key first.
			if (SeedLength == 0)
			{
				Clock.c(keyMaterial, 0, encryptionKey, 0, encryptionKeyLength);
				Clock.c(keyMaterial, encryptionKeyLength, macKey, 0, macKeyLength);
			}
			else
			{
				Clock.c(keyMaterial, 0, macKey, 0, macKeyLength);
				Clock.c(keyMaterial, macKeyLength, encryptionKey, 0, encryptionKeyLength);
			}
			byte[] initializationVector;
			if (iv != null && iv.Length > 0)
			{
				initializationVector = iv;
			}
			else
			{
				// Without an explicit IV the array is zero-filled, sized from
				// CryptoHelper3.GetKeySize / 8.
				initializationVector = new byte[CryptoHelper3.GetKeySize(cipher) / 8];
			}
			CryptoHelper3.SetPaddingMode(cipher, options.y);
			if (encrypt)
			{
				Transform = DsaEncodedKey.CreateTransform<SymmetricAlgorithm>(cipher, encryptionKey, initializationVector, 810, 'ͺ');
			}
			else
			{
				Transform = cipher.CreateDecryptor(encryptionKey, initializationVector);
			}
			base.PointFormat.SetKey(macKey);
		}

		/// <summary>
		/// Adds the optional shared info and, when includeLength is set, an 8-byte bit length of it
		/// (8 zero bytes if it is null), then finishes the HMAC and returns its value.
		/// </summary>
		private static byte[] ComputeMac(HmacBase mac, byte[] sharedInfo, bool includeLength)
		{
			if (sharedInfo != null)
			{
				CacheEntry4.TransformBlocks<HashAlgorithm>(mac, sharedInfo, 0, sharedInfo.Length, sharedInfo, 0, 'þ', 141);
			}
			if (includeLength)
			{
				byte[] lengthBytes;
				if (sharedInfo != null)
				{
					long bits = sharedInfo.Length * 8L;
					lengthBytes = PemEncodingHelper.ToBytesOfSize(bits, 8);
				}
				else
				{
					lengthBytes = new byte[8];
				}
				CacheEntry4.TransformBlocks<HashAlgorithm>(mac, lengthBytes, 0, lengthBytes.Length, lengthBytes, 0, 'Ƚ', 590);
			}
			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(mac, EmptyBytes, 0, 0, 439, 453);
			return CryptoHelper3.GetHashValue(mac);
		}

		/// <summary>
		/// Each block hashes the secret, a 4-byte big-endian counter and then the shared info; the
		/// last block is cut to fill exactly length bytes.
		/// </summary>
		private static byte[] DeriveKdf(byte[] secret, byte[] sharedInfo, HashAlgorithm hash, int length, int kdfMode)
		{
			int hashLength = CryptoHelper3.GetHashSize(hash) / 8;
			// For 48 bytes with SHA-1 (20), lastCounter is 47 / 20 + 1 = 3, so mode 1 hashes
			// counters 1–3 and mode 0 hashes 0–2, copying 20, 20 and 8 bytes.
			int lastCounter = (length - 1) / hashLength + 1;
			int counter;
			if (kdfMode == 0)
			{
				counter = 0;
				lastCounter--;
			}
			else
			{
				counter = 1;
			}
			if (sharedInfo == null)
			{
				sharedInfo = EmptyBytes;
			}
			byte[] result = new byte[length];
			int offset = 0;
			while (counter <= lastCounter)
			{
				byte[] counterBytes = PemEncodingHelper.IntToBytesBigEndian(counter, 4);
				HashDigestField.InitializeHash<HashAlgorithm>(hash, 659, 'ˎ');
				CacheEntry4.TransformBlocks<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'ϴ', 903);
				CacheEntry4.TransformBlocks<HashAlgorithm>(hash, counterBytes, 0, counterBytes.Length, counterBytes, 0, '>', 77);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, sharedInfo, 0, sharedInfo.Length, 234, 152);
				byte[] digest = CryptoHelper3.GetHashValue(hash);
				if (counter == lastCounter)
				{
					Clock.c(digest, 0, result, offset, length - offset);
				}
				else
				{
					Clock.c(digest, 0, result, offset, hashLength);
				}
				offset += hashLength;
				counter++;
			}
			return result;
		}

		/// <summary>
		/// Accepts a secret, a point, or both: the point must pass the range checks of ll and the
		/// curve check, the secret must be below the order, and when both are given the point
		/// computed from the secret must equal the stored one.
		/// </summary>
		public static bool ValidateKey(CurveParameters curve, byte[] secret, byte[] publicX, byte[] publicY)
		{
			int xLength = publicX == null ? 0 : publicX.Length;
			int yLength = publicY == null ? 0 : publicY.Length;
			int secretLength = secret == null ? 0 : secret.Length;
			// Without a secret both coordinates are required; with a secret and only one
			// coordinate, only the order check runs.
			if (secretLength == 0 && (xLength == 0 || yLength == 0))
			{
				return false;
			}
			BigNumber3 curveA = new BigNumber3();
			BigNumber3 curveB = new BigNumber3();
			BigNumber3 prime = new BigNumber3();
			BigNumber3 baseX = new BigNumber3();
			BigNumber3 baseY = new BigNumber3();
			BigNumber3 pointX = new BigNumber3();
			BigNumber3 pointY = new BigNumber3();
			BigNumber3 order = new BigNumber3();
			BigNumber3 d = new BigNumber3();
			BigNumber3 qx = new BigNumber3();
			BigNumber3 qy = new BigNumber3();
			BigNumber3.ReadBigEndian(curve.ayc, 0, curve.ayc.Length, prime);
			BigNumber3.ReadBigEndian(curve.ayg, 0, curve.ayg.Length, order);
			CurveParameters.R(curve.i, prime, ref curveA);
			CurveParameters.R(curve.ayd, prime, ref curveB);
			CurveParameters.R(curve.aye, prime, ref baseX);
			CurveParameters.R(curve.ayf, prime, ref baseY);
			if (xLength > 0)
			{
				CurveParameters.R(publicX, prime, ref qx);
			}
			if (yLength > 0)
			{
				CurveParameters.R(publicY, prime, ref qy);
			}
			if (secretLength > 0)
			{
				BigNumber3.ReadBigEndian(secret, 0, secret.Length, d);
			}
			bool valid = false;
			if (xLength > 0 && yLength > 0)
			{
				if (curve.cR == CurveParameters.PrimeField)
				{
					// Each coordinate must make ll.w (or ll.R for the other field type) return -1
					// when compared with the prime.
					valid = ll.w(qx, prime, prime) == -1 && ll.w(qy, prime, prime) == -1;
				}
				else
				{
					valid = ll.R(qx, prime, prime) == -1 && ll.R(qy, prime, prime) == -1;
				}
				if (!valid)
				{
					return false;
				}
				if (curve.cR == CurveParameters.PrimeField)
				{
					valid = ll.y(qx, qy, curveA, curveB, prime, curve.cP);
				}
				else
				{
					valid = ll.m(qx, qy, curveA, curveB, prime, curve.cP);
				}
				if (!valid)
				{
					return false;
				}
			}
			if (secretLength > 0)
			{
				// The secret must be strictly below the order.
				valid = BigNumber3.IsGreater(order, d);
				if (!valid)
				{
					return false;
				}
				if (xLength > 0 && yLength > 0)
				{
					if (curve.cR == CurveParameters.PrimeField)
					{
						ll.H(baseX, baseY, prime, curveA, d, curve.cP, ref pointX, ref pointY);
						// Both coordinates must compare as 0 against the point computed from d and
						// the generator.
						valid = ll.w(qx, pointX, prime) == 0 && ll.w(qy, pointY, prime) == 0;
					}
					else
					{
						ll.o(baseX, baseY, curveA, curveB, prime, d, curve.cP, ref pointX, ref pointY);
						valid = ll.R(qx, pointX, prime) == 0 && ll.R(qy, pointY, prime) == 0;
					}
				}
			}
			return valid;
		}
		#endregion

		/// <summary>
		/// Field order must match the native parameter buffer layout: byte length, type code, then
		/// pointer.
		/// </summary>
		internal struct KdfBuffer
		{
			public int Length;

			public int BufferType;

			public IntPtr Buffer;
		}

		/// <summary>
		/// Header passed to NCryptDeriveKey: version, number of used buffers, and a pointer to the
		/// first KdfBuffer.
		/// </summary>
		internal struct KdfBufferDesc
		{
			public int Version;

			public int Count;

			public IntPtr Buffers;
		}
	}
}
