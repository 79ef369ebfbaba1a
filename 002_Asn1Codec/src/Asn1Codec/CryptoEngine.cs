/*
 * Implements elliptic-curve keys for signing, key agreement and hybrid encryption, with two back
 * ends chosen by state.IsValid: when it is true, operations build CNG key blobs and call
 * ncrypt.dll, and when it is false they run managed big-number curve arithmetic over EcCurve3
 * tables, while Edwards curve ids bypass both and go to DigitalSignature. All paths share the same
 * key fields: publicKey and state.ScriptBytes hold the public x and y coordinates, base.keyBlob
 * the private scalar, state.Buffer and edPrivateKey the Edwards pair, and keySizeBits the curve
 * id. Callers set the curve and options first, then import a key or let ExportCurveParameters
 * generate one lazily, then sign, verify or derive. Encryption is a staged stream:
 * ComputePublicKey or PrepareCipherState, then TransformBlocks or DecryptBlocks any number of
 * times, then FinalizeTransform or DecryptFinal, which append or check an HMAC over the ciphertext
 * and reset the cipher state.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec {
	/// <summary>
	/// Much of the state sits in inherited fields, used here as follows: keyBlob is the private
	/// scalar, curveParameters the HMAC object, cofactorBytes the carried partial block, hashBytes
	/// the encoded ephemeral point, signatureBytes the IV, seedBytes the KDF salt, generatorBytes
	/// the Edwards context, and keySizeBits the curve id.
	/// </summary>
	internal sealed class CryptoEngine: EccAlgorithm {
		#region Constants
		// Curve identifiers
		public const int NoIndex = -1;
		/// <summary>
		/// The HashId values are used throughout as curve ids: 0, 1 and 2 select the P-256, P-384
		/// and P-521 tables in CurveFromId and the matching blob magic in BuildKeyBlob, while 3 and
		/// 4 are the two Edwards curves that IsEdwardsCurve routes to DigitalSignature.
		/// </summary>
		public const int HashIdSha1 = 0;
		public const int HashIdSha256 = 1;
		public const int HashIdSha384 = 2;
		public const int HashIdSha512 = 3;
		public const int HashIdMd2 = 4;

		// Hash identifiers for key derivation
		public const int CipherIdTripleDes = 0;
		/// <summary>
		/// CipherId 0..3 double as the plain-hash ids for SHA1, SHA256, SHA384 and SHA512 in
		/// HashNameFromId and CreateHashFromId; ids 7..11 form the keyed range that the TLS derive
		/// methods test for, and 12 selects the TLS PRF path.
		/// </summary>
		public const int CipherIdAes128 = 1;
		public const int CipherIdAes192 = 2;
		public const int CipherIdAes256 = 3;
		public const int KdfHashMd2 = 4;
		public const int KdfHashMd4 = 5;
		public const int KdfHashMd5 = 6;
		public const int KdfHmacSha1 = 7;
		public const int KdfHmacSha256 = 8;
		public const int KdfHmacSha384 = 9;
		public const int KdfHmacSha512 = 10;
		public const int KdfHmacMd5 = 11;
		public const int KdfTlsPrfHash = 12;
		public const int KdfCompositeHash = 13;

		public const int SignatureFormatDer = 0;
		public const int SignatureFormatIeee = 1;
		public const int DefaultFormat = 1;
		public const int DefaultMode = 1;

		// Hash algorithms for the encryption key derivation
		public const int DigestSha1 = 0;
		public const int DigestSha224 = 1;
		public const int DigestSha256 = 2;
		public const int DigestSha384 = 3;
		public const int DigestSha512 = 4;

		// HMAC algorithms
		public const int MacSha1 = 0;
		public const int MacSha224 = 1;
		public const int MacSha256 = 2;
		public const int MacSha384 = 3;
		public const int MacSha512 = 4;
		public const int MacRipemd160 = 5;

		// Encryption algorithms
		public const int EncryptionTripleDes = 0;
		public const int EncryptionAes = 1;

		// Counter start for the key derivation
		public const int CounterFromZero = 0;
		public const int CounterFromOne = 1;

		/// <summary>
		/// Compared with EcCurve3.Format to choose between the two families of point routines in
		/// the managed signing, verification, agreement and key-check code; any other format throws
		/// "Unsupported field".
		/// </summary>
		private const int FieldTypePrime = 24577;
		private const int FieldTypeEdwards = 24578;
		#endregion

		/// <summary>
		/// Public x coordinate, paired with state.ScriptBytes as y; null means no prime-curve key
		/// is loaded, which makes ExportCurveParameters generate one.
		/// </summary>
		private byte[] publicKey;
		/// <summary>
		/// When true, signatures are raw r||s with equal halves; when false, SignHashNative
		/// converts the CNG output to DER and SignHashManaged emits DER directly.
		/// </summary>
		private bool ieeeFormat;
		/// <summary>
		/// Only ever set to false, so SignHashManaged and VerifyHashManaged always fit the hash to
		/// the order by right-shifting.
		/// </summary>
		private bool truncateHash;

		// HMAC
		private int hmacAlgorithm;

		// Encryption
		private int encryptionAlgorithm;

		// Padding
		private PaddingMode padding;

		/// <summary>
		/// Counter mode for DeriveKeyMaterial, compared with CounterFromZero and read at each
		/// InitializeCipher call.
		/// </summary>
		private int prfCounter;

		/// <summary>
		/// Extra bytes fed into the HMAC by ComputeMac after the ciphertext; both ends must set the
		/// same bytes, and null adds nothing but the optional length field.
		/// </summary>
		private byte[] macKey;

		/// <summary>
		/// Encryptor or decryptor created by InitializeCipher; it is null between messages, which
		/// is how TransformBlocks knows it must set up a new ephemeral key.
		/// </summary>
		private ICryptoTransform transform;

		/// <summary>
		/// Edwards secret key of 32 or 57 bytes; SignEdDsaManaged requires its length to equal
		/// state.Buffer's.
		/// </summary>
		private byte[] edPrivateKey;

		/// <summary>
		/// Selects the prehash signing and verifying variants for Edwards keys, which are called
		/// with true as their flag.
		/// </summary>
		private bool useRawEncoding;

		/// <summary>
		/// Shared holder for several unrelated values: ScriptBytes is the public y coordinate,
		/// Command the EcCurve3 in use, Buffer the Edwards public key, Offset the digest id, and
		/// IsValid the choice of the ncrypt path.
		/// </summary>
		private MultipleResultSet.DecodeState state;

#region DLL Imports

		/// <summary>
		/// Every import returns an NCrypt status where 0 is success; callers pass nonzero values to
		/// CheckStatus, which always throws for them, except VerifyHashNative, which reads nonzero
		/// as a failed check.
		/// </summary>
		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptOpenStorageProvider (out IntPtr hProvider, string pszProviderName, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptCreatePersistedKey (IntPtr hProvider, out IntPtr phKey, string pszAlgId, string pszKeyName, int dwLegacyKeySpec, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptSetProperty (IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptFinalizeKey (IntPtr hKey, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptExportKey (IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptSignHash (IntPtr hKey, IntPtr pPaddinginfo, byte[] pbHashValue, int cbHashValue, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptVerifySignature (IntPtr hKey, IntPtr pPaddinginfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptImportKey (IntPtr hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out IntPtr phKey, byte[] pbData, int cbData, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptSecretAgreement (IntPtr hPrivKey, IntPtr hPubKey, out IntPtr phAgreedSecret, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptDeriveKey (IntPtr hSharedSecret, string pwszKDF, ref NCryptBufferDesc pParameterList, byte[] pbDerivedKey, int cbDerivedKey, out int pcbResult, int dwFlags);

		[DllImport ("ncrypt.dll", CharSet = CharSet.Unicode)]
		static extern uint NCryptFreeObject (IntPtr hObject);

#endregion

#region Methods
		/// <summary>
		/// Maps the three prime-curve ids to their EcCurve3 tables; the Edwards ids 3 and 4 and any
		/// other value give null.
		/// </summary>
		public static EcCurve3 CurveFromId(int k) {
			if (k == HashIdSha1) {
				return EcCurve3.Secp256r1;
			}

			if (k == HashIdSha256) {
				return EcCurve3.Secp384r1;
			}

			if (k == HashIdSha384) {
				return EcCurve3.Secp521r1;
			}

			return null;
		}

		/// <summary>
		/// Inverse of CurveFromId by content rather than by reference: a curve matches only when
		/// prime (EncodedPoint), a, b, generator and order all equal the stored table, so a
		/// separately built P-256 copy still yields 0. No match yields -1, the same value as
		/// NoIndex.
		/// </summary>
		public static int CurveId(EcCurve3 k) {
			if (BytesEqual(k.EncodedPoint, EcCurve3.Secp256r1.EncodedPoint) && BytesEqual(k.CoefficientA, EcCurve3.Secp256r1.CoefficientA) && BytesEqual(k.CoefficientB, EcCurve3.Secp256r1.CoefficientB) && BytesEqual(k.GeneratorX, EcCurve3.Secp256r1.GeneratorX) && BytesEqual(k.GeneratorY, EcCurve3.Secp256r1.GeneratorY) && BytesEqual(k.Order, EcCurve3.Secp256r1.Order)) {
				return HashIdSha1;
			}

			if (BytesEqual(k.EncodedPoint, EcCurve3.Secp384r1.EncodedPoint) && BytesEqual(k.CoefficientA, EcCurve3.Secp384r1.CoefficientA) && BytesEqual(k.CoefficientB, EcCurve3.Secp384r1.CoefficientB) && BytesEqual(k.GeneratorX, EcCurve3.Secp384r1.GeneratorX) && BytesEqual(k.GeneratorY, EcCurve3.Secp384r1.GeneratorY) && BytesEqual(k.Order, EcCurve3.Secp384r1.Order)) {
				return HashIdSha256;
			}

			if (BytesEqual(k.EncodedPoint, EcCurve3.Secp521r1.EncodedPoint) && BytesEqual(k.CoefficientA, EcCurve3.Secp521r1.CoefficientA) && BytesEqual(k.CoefficientB, EcCurve3.Secp521r1.CoefficientB) && BytesEqual(k.GeneratorX, EcCurve3.Secp521r1.GeneratorX) && BytesEqual(k.GeneratorY, EcCurve3.Secp521r1.GeneratorY) && BytesEqual(k.Order, EcCurve3.Secp521r1.Order)) {
				return HashIdSha384;
			}

			return -1;
		}
		
		/// <summary>
		/// Reference-equal arrays, including two nulls, are equal and a single null is not;
		/// otherwise the contents are compared after both pass through
		/// CryptoHelper.TrimLeadingZero.
		/// </summary>
		static private bool BytesEqual(byte[] n, byte[] j) {
			if (n == j) {
				return true;
			}
			
			if (n == null || j == null) {
				return false;
			}

			return ByteBuilder.ContentEquals(CryptoHelper.TrimLeadingZero(n), CryptoHelper.TrimLeadingZero(j));
		}

		// Check supported curve
		public static bool IsKnownCurveOid(string k) {
			// Accepts exactly the five OIDs that CurveIdFromOid maps to an id.
			return BufferHelper.EqualsOrdinal(k, CurveP256Oid) || BufferHelper.EqualsOrdinal(k, CurveP384Oid) || BufferHelper.EqualsOrdinal(k, CurveP521Oid) || BufferHelper.EqualsOrdinal(k, EdwardsCurveOidA) || BufferHelper.EqualsOrdinal(k, EdwardsCurveOidB);
		}

		// Curve Finder
		public static int CurveIdFromOid(string k) {
			if (BufferHelper.EqualsOrdinal(k, CurveP256Oid)) {
				return HashIdSha1;
			}

			if (BufferHelper.EqualsOrdinal(k, CurveP384Oid)) {
				return HashIdSha256;
			}

			if (BufferHelper.EqualsOrdinal(k, CurveP521Oid)) {
				return HashIdSha384;
			}

			if (BufferHelper.EqualsOrdinal(k, EdwardsCurveOidA)) {
				return HashIdSha512;
			}

			if (BufferHelper.EqualsOrdinal(k, EdwardsCurveOidB)) {
				return HashIdMd2;
			}

			return -1;
		}

		/// <summary>
		/// Inverse of CurveIdFromOid; ids outside 0..4 fall through to the final return.
		/// </summary>
		public static string OidForCurve(int k) {
			if (k == HashIdSha1) {
				return CurveP256Oid;
			}

			if (k == HashIdSha256) {
				return CurveP384Oid;
			}

			if (k == HashIdSha384) {
				return CurveP521Oid;
			}

			if (k == HashIdSha512) {
				return EdwardsCurveOidA;
			}

			if (k == HashIdMd2) {
				return EdwardsCurveOidB;
			}

			return "";
		}

		/// <summary>
		/// Byte length of one coordinate or scalar per curve id, ceil(bits / 8): 256 bits gives 32,
		/// 384 gives 48, and 521 gives (521 + 7) / 8 = 66; the Edwards ids give 32 and 57, the key
		/// lengths the EdDSA code checks. Unknown ids give -1.
		/// </summary>
		public static int CurveByteLength(int k) {
			if (k == HashIdSha1) {
				return 32;
			}

			if (k == HashIdSha256) {
				return 48;
			}

			if (k == HashIdSha384) {
				return 66;
			}

			if (k == HashIdSha512) {
				return 32;
			}

			if (k == HashIdMd2) {
				return 57;
			}

			return -1;
		}

		/// <summary>
		/// Builds the uncompressed form 0x04 || X || Y of length 1 + |X| + |Y|, so two 32-byte
		/// coordinates give 65 bytes; the ArrayCopier.s calls target offsets 1 and 1 + |X|, and X
		/// and Y must be non-null because their lengths are read before the compress check.
		/// </summary>
		public static byte[] EncodePoint(bool compress, byte[] X, byte[] Y) {
			byte[] res = new byte[X.Length + Y.Length + 1];
			
			if (compress) {
				throw new OpmlException("Unsupported compressed point.");
			}

			// No compression
			res[0] = 4;
			ArrayCopier.s<Array, Array>(X, 0, res, 1, X.Length, 'M', 65);
			ArrayCopier.s<Array, Array>(Y, 0, res, 1 + X.Length, Y.Length, '\u0001', 13);
			return res;
		}

		/// <summary>
		/// Splits an uncompressed point into X and Y, which the caller must already allocate with
		/// (length - 1) / 2 bytes each, e.g. 32 for a 65-byte point; a single leading 0x00 is
		/// skipped before the 0x04 tag is tested, and any other tag throws.
		/// </summary>
		public static void DecodePoint(byte[] ECPoint, ref byte[] X, ref byte[] Y) {
			// Start at index 0
			int pos = 0;

			// First byte is 0 for identity
			if (ECPoint[0] == 0) {
				pos++;
			}

			if (ECPoint[pos] == 4) {
				// x,y coordinates - uncompressed
				int length = (ECPoint.Length - 1) / 2;
				ArrayCopier.s<Array, Array>(ECPoint, pos + 1, X, 0, length, 'Ǟ', 466);
				ArrayCopier.s<Array, Array>(ECPoint, pos + 1 + length, Y, 0, length, 'η', 955);
			} else {
				throw new OpmlException("Unsupported compressed point.");
			}
		}
#endregion

#region Constructors 
		/// <summary>
		/// Starts with no key loaded, the ncrypt path selected (IsValid true), raw r||s signatures,
		/// SHA1 for key derivation, HMAC-SHA1, 3DES, PKCS7 padding, the counter starting at zero,
		/// and curve id 0, which CurveFromId maps to P-256.
		/// </summary>
		public CryptoEngine() {
			state = new MultipleResultSet.DecodeState();
			base.keyBlob = null;
			publicKey = null;
			state.ScriptBytes = null;
			state.Command = null;
			ieeeFormat = true;
			base.hasPrivateKey = false;
			truncateHash = false;
			state.Offset = 0;
			hmacAlgorithm = 0;
			encryptionAlgorithm = 0;
			padding = PaddingMode.PKCS7;
			prfCounter = 0;
			base.isInitialized = false;
			base.isCurveFixed = false;
			curveFieldSize = 0;
			edPrivateKey = null;
			state.Buffer = null;
			useRawEncoding = false;
			base.generatorBytes = EmptyBytes;
			keySizeBits = 0;
			state.IsValid = true;
		}
#endregion

		// Turn the mode
		public void SetIsEphemeral(bool B) {
			// True selects the ncrypt-based branches in ExportCurveParameters, SignHashValue,
			// VerifyHashValue and both derive methods; false selects managed arithmetic, and the
			// encryption methods always use the managed code.
			state.IsValid = B;
		}

		public bool GetIsEphemeral() {
			return state.IsValid;
		}
		
		public void SetIeeeFormat(bool k) {
			ieeeFormat = k;
		}
		
		// Enable this flag will request exportable NCrypt key
		public void SetExportable(bool k) {
			// Stored in base.hasPrivateKey, which ValidateState reads to decide whether to check
			// the key against the curve and which ImportEdDsaParameters passes to
			// DigitalSignature.ValidateKeyPair; GenerateKeyNative takes its export policy from
			// ExportPolicyFlags instead.
			base.hasPrivateKey = k;
		}

		public bool IsExportable() {
			return base.hasPrivateKey;
		}

		public void SetPrfCounter(int k) {
			// Read by InitializeCipher when a message starts, so a change affects the next message
			// only.
			prfCounter = k;
		}

		public void SetOaepFlag(bool k) {
			// Stored in base.isInitialized, which InitializeCipher passes to ComputeSharedSecret
			// as the flag that multiplies the private scalar by the curve cofactor.
			base.isInitialized = k;
		}

		public void SetHashAlgorithm(int k) {
			// The range 0..4 matches DigestSha1..DigestSha512, and the value goes to state.Offset
			// for InitializeCipher.
			if (k < DigestSha1 || k > DigestSha512) {
				throw new CryptographicException("Invalid hash algorithm");
			}

			state.Offset = k;
		}

		public void SetHmacAlgorithm(int k) {
			// Accepts 0..5, so MacRipemd160 is the highest valid value.
			if (k < MacSha1 || k > MacRipemd160) {
				throw new CryptographicException("Invalid HMAC algorithm");
			}
			
			hmacAlgorithm = k;
		}

		public void SetEncryptionAlgorithm(int k) {
			// Only 0 (3DES) and 1 (AES) are accepted.
			if (k < EncryptionTripleDes || k > EncryptionAes) {
				throw new CryptographicException("Invalid encryption algorithm");
			}

			encryptionAlgorithm = k;
		}

		public void SetIv(byte[] k) {
			// Kept in base.signatureBytes; InitializeCipher uses it when non-empty and otherwise
			// allocates an IV sized by CryptoHelper.GetKeySize, so both ends must make the same
			// choice.
			base.signatureBytes = k;
		}

		public void SetSalt(byte[] k) {
			// Salt for DeriveKeyMaterial, hashed last in every block; null is treated as empty.
			base.seedBytes = k;
		}

		public void SetMacKey(byte[] k) {
			macKey = k;
		}

		public void SetMacEnabled(bool k) {
			// Stored in base.isCurveFixed; when true InitializeCipher prepends the encoded
			// ephemeral point to the shared secret and ComputeMac appends the MAC-key bit length,
			// so encrypting and decrypting sides must agree on it.
			base.isCurveFixed = k;
		}
		
		public void SetCurveId(int k) {
			// Sets the curve id in keySizeBits without clearing loaded key material; EnsureCurve
			// re-syncs the EcCurve3 tables on the next managed call.
			keySizeBits = k;
		}

		public int GetCurveId() {
			return keySizeBits;
		}

		public bool GetUseRawEncoding() {
			return useRawEncoding;
		}

		public void SetUseRawEncoding(bool k) {
			useRawEncoding = k;
		}

		public byte[] GetTlsSeed() {
			return base.generatorBytes;
		}

		public void SetTlsSeed(byte[] k) {
			// Context bytes for Edwards signing and verifying, kept in base.generatorBytes; a
			// non-empty value selects the context variants for 32-byte keys.
			base.generatorBytes = k;
		}

		// Export the key parameters
		public override EccParameters ExportCurveParameters(bool parametersNeeded) {
			// Edwards ids return the Edwards pair instead; for the other ids a missing public key
			// triggers generation, through ncrypt or through GenerateKeyPair depending on
			// state.IsValid.
			if (keySizeBits == HashIdSha512 || keySizeBits == HashIdMd2) {
				return BuildCurveParameters(parametersNeeded);
			}
			
			if (publicKey == null) {
				if (state.IsValid) {
					GenerateKeyNative();
				} else {
					// generate a new key
					EccParameters res = new EccParameters();
					// GenerateKeyPair puts the private scalar in PointX and the public coordinates
					// in PointY and PrivateScalar, and the fields below are filled from them in
					// that order.
					res.CurveType = keySizeBits;
					GenerateKeyPair(res);

					publicKey = res.PointY;
					state.ScriptBytes = res.PrivateScalar;
					base.keyBlob = res.PointX;
					state.Command = res.CurveData;
				}
			}

			// The returned object refers to the stored arrays themselves; the private scalar is
			// included in PointX only when parametersNeeded is true.
			EccParameters param = new EccParameters();
			param.CurveType = keySizeBits;
			param.PointY = publicKey;
			param.PrivateScalar = state.ScriptBytes;
			if (parametersNeeded) {
				param.PointX = base.keyBlob;
			}

			return param;
		}

		public override void ImportCurveParameters(EccParameters arg) {
			if (keySizeBits == HashIdSha512 || keySizeBits == HashIdMd2) {
				ImportEdDsaParameters(arg);
				return;
			}

			// Both public coordinates must be present and pass the HH() != 0 test; the private
			// scalar in PointX is optional, and without it signing and agreement throw later.
			if (!(arg.PointY != null && new BigNumber(1, arg.PointY).HH() != 0 && arg.PrivateScalar != null && new BigNumber(1, arg.PrivateScalar).HH() != 0)) {
				throw new CryptographicException("Specified ECC parameters are invalid.");
			}

			publicKey = new byte[arg.PointY.Length];
			ArrayCopier.s<Array, Array>(arg.PointY, 0, publicKey, 0, publicKey.Length, 'Ë', 199);
			
			state.ScriptBytes = new byte[arg.PrivateScalar.Length];
			ArrayCopier.s<Array, Array>(arg.PrivateScalar, 0, state.ScriptBytes, 0, state.ScriptBytes.Length, '-', 33);

			if (arg.PointX != null) {
				base.keyBlob = new byte[arg.PointX.Length];
				ArrayCopier.s<Array, Array>(arg.PointX, 0, base.keyBlob, 0, base.keyBlob.Length, 'ɍ', 577);
			} else {
				base.keyBlob = null;
			}

			// The curve id comes from the parameters and replaces any SetCurveId value; the
			// caller's EcCurve3 object is kept as the working curve.
			keySizeBits = arg.CurveType;
			state.Command = arg.CurveData;
		}

		/// <summary>
		/// Requires an Edwards id; if only the secret is set the public key is derived from it, and
		/// if neither is set a new pair of 32 bytes (id 3) or 57 bytes (id 4) is generated, so
		/// calling this on an empty engine creates a key.
		/// </summary>
		public EccParameters BuildCurveParameters(bool O) {
			if (keySizeBits != HashIdSha512 && keySizeBits != HashIdMd2) {
				throw new CryptographicException("Invalid Curve.");
			}
			
			bool o = (keySizeBits == HashIdSha512);
			if (state.Buffer == null && edPrivateKey != null) {
				state.Buffer = DigitalSignature.DerivePublicKeyFromSecret(edPrivateKey);
			} else if (state.Buffer == null && edPrivateKey == null) {
				// Create a new key
				if (o) {
					state.Buffer = new byte[32];
					edPrivateKey = new byte[32];
					DigitalSignature.GenerateKeyPair(state.Buffer, edPrivateKey);
				} else {
					state.Buffer = new byte[57];
					edPrivateKey = new byte[57];
					DigitalSignature.GenerateKeyPair448(state.Buffer, edPrivateKey);
				}
			}

			// The public key goes in Hash, and the secret goes in Cofactor only when O is true;
			// both are the stored arrays.
			EccParameters param = new EccParameters();
			param.Hash = state.Buffer;
			
			if (O) {
				param.Cofactor = edPrivateKey;
			}

			return param;
		}

		public void ImportEdDsaParameters(EccParameters l) {
			// The hasPrivateKey flag is passed on to ValidateKeyPair, and a failed validation
			// throws before any field changes.
			bool o = DigitalSignature.ValidateKeyPair(l.Hash, l.Cofactor, base.hasPrivateKey);

			if (!o) {
				throw new CryptographicException("Specified EdDSA parameters are invalid.");
			}

			edPrivateKey = l.Cofactor;
			state.Buffer = l.Hash;
			if (edPrivateKey != null && state.Buffer == null) {
				state.Buffer = DigitalSignature.DerivePublicKeyFromSecret(edPrivateKey);
			}

			// The curve id follows the public key length: 32 bytes gives 3, any other length gives
			// 4.
			keySizeBits = state.Buffer.Length == 32 ? HashIdSha512 : HashIdMd2;
		}

		public byte[] SignDataWithHash(byte[] Z, object l) {
			// l may be a hash name or a HashAlgorithm, as resolved by GetHashAlgorithm; the
			// resulting digest is then signed as a hash value.
			HashAlgorithm f = GetHashAlgorithm(l);
			return SignHashValue(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(f, Z, 508, 502));
		}

		public byte[] SignDataSha256(byte[] E) {
			HashAlgorithm sha256 = CryptoHelper.CreateHashAlgorithm("SHA256");
			return SignHashValue(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(sha256, E, 262, 268));
		}

		public bool VerifyDataSha256(byte[] I, byte[] U) {
			HashAlgorithm sha256 = CryptoHelper.CreateHashAlgorithm("SHA256");
			
			return VerifyHashValue(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(sha256, I, 284, 278), U);
		}

		public bool VerifyDataWithHash(byte[] y, byte[] a, HashAlgorithm e) {
			return VerifyHashValue(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(e, y, 271, 261), a);
		}

		public byte[] SignHashValue(byte[] O) {
			// Edwards curves are tested first, so the null and key checks below apply only to
			// prime curves, and SignEdDsaManaged signs the given bytes as they are.
			if (IsEdwardsCurve()) {
				return SignEdDsaManaged(O);
			}

			if (O == null) {
				throw new ArgumentNullException("rgbHash");
			}

			// Both public coordinates must be loaded even for signing, because the CNG blob and
			// the managed key check include them.
			if (publicKey == null || state.ScriptBytes == null) {
				throw new CryptographicException("ECC parameters not set.");
			}

			if (base.keyBlob == null) {
				throw new CryptographicException("Cannot sign without a private key.");
			}

			// Sign
			if (state.IsValid) {
				return SignHashNative(O);
			} else {
				return SignHashManaged(O);
			}
		}

		public bool VerifyHashValue(byte[] y, byte[] w) {
			if (IsEdwardsCurve()) {
				return VerifyEdDsa(y, w);
			}

			if (y == null) {
				throw new ArgumentNullException("rgbHash");
			}

			if (w == null) {
				throw new ArgumentNullException("rgbSignature");
			}

			// Same dispatch as SignHashValue, but only the two public coordinates are required
			// here, not the private scalar.
			if (publicKey == null || state.ScriptBytes == null) {
				throw new CryptographicException("ECC parameters not set.");
			}

			// Verify
			if (state.IsValid) {
				return VerifyHashNative(y, w);
			} else {
				return VerifyHashManaged(y, w);
			}
		}

		public byte[] DeriveTlsKey(EccParameters i, int j, byte[] z, byte[] l, byte[] k) {
			if (state.IsValid) {
				// Picks the CNG KDF name from the id: 7..11 use HMAC, 12 uses TLS_PRF, and all
				// others, including the plain-hash ids 0..6, use HASH; the managed path takes the
				// id itself.
				string g = KdfHash;
				if (j >= KdfHmacSha1 && j <= KdfHmacMd5) {
					g = KdfHmac;
				} else if (j == KdfTlsPrfHash) {
					g = KdfTlsPrf;
				}

				return DeriveKeyNative(i, g, j, z, l, k);
			}

			return DeriveTlsKeyManaged(i, j, z, l, k);
		}

		public byte[] DeriveConcatKey(EccParameters x, byte[] l, byte[] X, byte[] zz, byte[] Z, byte[] H) {
			// Both paths require non-empty l, X and zz, while Z and H are optional extra inputs.
			if (state.IsValid) {
				return DeriveConcatKeyNative(x, l, X, zz, Z, H);
			}
			
			return DeriveConcatKeyManaged(x, l, X, zz, Z, H);
		}

		// Convert a hash identifier into a hash algorithm name
		private static string HashNameFromId(int e) {
			// Plain ids 0..3 and keyed ids 7..10 share a name because the KDF type is sent
			// separately from the hash name.
			switch (e) {
				case CipherIdTripleDes:
				case KdfHmacSha1:
					return "SHA1";
				case CipherIdAes128:
				case KdfHmacSha256:
					return "SHA256";
				case CipherIdAes192:
				case KdfHmacSha384:
					return "SHA384";
				case CipherIdAes256:
				case KdfHmacSha512:
					return "SHA512";
				case KdfHashMd2:
					return "MD2";
				case KdfHashMd4:
					return "MD4";
				case KdfHashMd5:
				case KdfHmacMd5:
					return "MD5";
			}

			return "";
		}

		/// <summary>
		/// Shared precondition for every agreement: the engine holds a full key (both coordinates
		/// and a private scalar) and the peer gives a public point on the same curve id.
		/// </summary>
		private void ValidateAgreement(EccParameters arg) {
			if (publicKey == null || state.ScriptBytes == null) {
				throw new CryptographicException("ECC parameters not set.");
			}

			if (base.keyBlob == null) {
				throw new CryptographicException("Cannot compute agreement without a private key.");
			}

			if (arg == null || arg.PointY == null || arg.PrivateScalar == null) {
				throw new CryptographicException("ECDH public key not set.");
			}

			if (keySizeBits != arg.CurveType) {
				throw new CryptographicException("This operation must be performed with the same curve.");
			}
		}

		private byte[] DeriveKeyNative(EccParameters arg, string V, int z, byte[] c, byte[] u, byte[] H) {
			ValidateAgreement(arg);
			// For TLS_PRF the label c and a 64-byte seed u are required.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfTlsPrf, 846, 816) && (c == null || u == null || u.Length == 0 || c.Length == 0)) {
				throw new CryptographicException("TLSSeed and TLSLabel must be set.");
			}

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfTlsPrf, 29, 99) && u.Length != 64) {
				throw new CryptographicException("TLSSeed must be 64 bytes long.");
			}

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfTlsPrf, 641, 767) && (c == null || c.Length <= 0)) {
				throw new CryptographicException("TLSLabel must be specified.");
			}
			
			string hName = HashNameFromId(z);
			byte[] res = null;

			IntPtr pri = IntPtr.Zero;

			IntPtr curveStr = IntPtr.Zero;
			IntPtr TLSSeed = IntPtr.Zero;

			IntPtr pubKeyPrefix = IntPtr.Zero;
			GCHandle gcHandle = new GCHandle ();

			try {
				pri = CreateSecretAgreement(arg);

				NCryptBuffer[] paramSet = null;
				// Buffer counts follow the entries added below: HASH sends the hash name plus c
				// and u (3), HMAC adds H (4), and TLS_PRF sends only c and u (2).
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfHash, 757, 651)) {
					paramSet = new NCryptBuffer[3];
				} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfHmac, 775, 889)) {
					paramSet = new NCryptBuffer[4];
				} else {
					paramSet = new NCryptBuffer[2];
				}

				int index = 0;
				if (ColumnOrdinalComparer.IsDifferentText<string, string>(V, KdfTlsPrf, 941, 960)) {
					paramSet[index].BufferType = KdfParamHashAlgorithm;
					// Size counts UTF-16 units plus the terminator, e.g. "SHA256" needs (6 + 1) *
					// 2 = 14 bytes.
					paramSet[index].BufferSize = ((ValueHelper.MeasureStringLength<string>(hName, 322, 343) + 1) * 2);
					paramSet[index].BufferPointer = MelmeTro.help.odata.CalviLia_p_FirewallPort_rst.AllocUnicodeString<string>(hName, 'ǝ', 495);
					index++;
				}

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfHmac, 355, 285)) {
					paramSet[index].BufferType = KdfParamSeed;
					// A null or empty H still occupies its slot, with size 0 and a zero pointer.
					paramSet[index].BufferSize = (H != null) ? H.Length : 0;
					if (H != null && H.Length > 0) {
						pubKeyPrefix = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(H.Length, 15, 39);
						BridgeException.CopyBytes(H, 0, pubKeyPrefix, H.Length, 520, 620);
					}
					paramSet[index].BufferPointer = pubKeyPrefix;
					index++;
				}

				paramSet[index].BufferType = MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfTlsPrf, 802, 860) ? KdfParamSharedInfo : KdfParamHmac;
				paramSet[index].BufferSize = (c != null) ? c.Length : 0;
				if (c != null && c.Length > 0) {
					curveStr = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(c.Length, 845, 869);
					BridgeException.CopyBytes(c, 0, curveStr, c.Length, 633, 541);
				}

				paramSet[index].BufferPointer = curveStr;
				index++;

				paramSet[index].BufferType = MelmeTro.unauth_rst.StringsEqual<string, string>(V, KdfTlsPrf, 979, 941) ? KdfParamSalt : KdfParamLabel;
				paramSet[index].BufferSize = (u != null) ? u.Length : 0;
				if (u != null && u.Length > 0) {
					TLSSeed = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(u.Length, 606, 630);
					BridgeException.CopyBytes(u, 0, TLSSeed, u.Length, 190, 218);
				}

				paramSet[index].BufferPointer = TLSSeed;
				index++;

				// The struct array is pinned so the address stored in Buffers stays valid across
				// both NCryptDeriveKey calls; the handle is released in finally.
				gcHandle = NntpSession.AllocHandle<object>(paramSet, GCHandleType.Pinned, 20, 30);
				NCryptBufferDesc ncryptBufferDesc = new NCryptBufferDesc ();
				ncryptBufferDesc.BufferCount = paramSet.Length;
				ncryptBufferDesc.Buffers = RsaWrapper.k<Array>(paramSet, 0, 297, 328);
				ncryptBufferDesc.Version = 0;

				// Call DeriveKey
				int cbResult = 0;

				// The first call passes no output buffer to learn the size and the second fills an
				// array of that size, both with the same descriptor.
				uint status = NCryptDeriveKey (pri, V, ref ncryptBufferDesc, null, 0, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				res = new byte[cbResult];
				status = NCryptDeriveKey (pri, V, ref ncryptBufferDesc, res, res.Length, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}
			} finally {
				// All unmanaged buffers and the agreement handle are released whether or not
				// derivation succeeded; pointers still zero are skipped.
				if (TLSSeed != IntPtr.Zero) {
					Marshal.FreeHGlobal (TLSSeed);
				}

				if (curveStr != IntPtr.Zero) {
					Marshal.FreeHGlobal (curveStr);
				}

				if (pubKeyPrefix != IntPtr.Zero) {
					Marshal.FreeHGlobal (pubKeyPrefix);
				}

				if (gcHandle.IsAllocated) {
					gcHandle.Free ();
				}

				FreeHandle(ref pri);
			}

			return res;
		}

		private byte[] DeriveConcatKeyNative(EccParameters arg, byte[] NT, byte[] NU, byte[] NV, byte[] NS, byte[] NS2) {
			ValidateAgreement(arg);
			// Algorithm id, party U and party V info are mandatory; the two optional inputs add
			// entries only when non-empty, so 3 to 5 of the 5 slots are used.
			if (NT == null || NT.Length <= 0) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}

			if (NU == null || NU.Length <= 0) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}

			if (NV == null || NV.Length <= 0) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}

			IntPtr pri = IntPtr.Zero;

			// Pointers
			IntPtr pNT = IntPtr.Zero;
			IntPtr pNU = IntPtr.Zero;
			IntPtr pNV = IntPtr.Zero;
			IntPtr pNS = IntPtr.Zero;
			IntPtr pNS2 = IntPtr.Zero;

			byte[] res = null;
			uint status = 0;

			// Blocks
			NCryptBuffer[] paramSet = new NCryptBuffer[5];
			GCHandle gcHandle = new GCHandle ();

			int index = 0;

			try {
				pri = CreateSecretAgreement(arg);

				// Allocate memory
				pNT = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(NT.Length, 457, 481);
				BridgeException.CopyBytes(NT, 0, pNT, NT.Length, 938, 974);
				paramSet[index].BufferType = KdfParamPartyU;
				paramSet[index].BufferSize = NT.Length;
				paramSet[index].BufferPointer = pNT;
				index++;

				pNU = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(NU.Length, 720, 760);
				BridgeException.CopyBytes(NU, 0, pNU, NU.Length, 824, 860);
				paramSet[index].BufferType = KdfParamPartyV;
				paramSet[index].BufferSize = NU.Length;
				paramSet[index].BufferPointer = pNU;
				index++;

				pNV = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(NV.Length, 922, 946);
				BridgeException.CopyBytes(NV, 0, pNV, NV.Length, 961, 933);
				paramSet[index].BufferType = KdfParamAlgorithmId;
				paramSet[index].BufferSize = NV.Length;
				paramSet[index].BufferPointer = pNV;
				index++;

				if (NS != null && NS.Length > 0) {
					pNS = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(NS.Length, 934, 910);
					BridgeException.CopyBytes(NS, 0, pNS, NS.Length, 98, 6);
					paramSet[index].BufferType = KdfParamEntropy;
					paramSet[index].BufferSize = NS.Length;
					paramSet[index].BufferPointer = pNS;
					index++;
				}

				if (NS2 != null && NS2.Length > 0) {
					pNS2 = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(NS2.Length, 296, 256);
					BridgeException.CopyBytes(NS2, 0, pNS2, NS2.Length, 724, 688);
					paramSet[index].BufferType = KdfParamPrivateInfo;
					paramSet[index].BufferSize = NS2.Length;
					paramSet[index].BufferPointer = pNS2;
					index++;
				}

				gcHandle = NntpSession.AllocHandle<object>(paramSet, GCHandleType.Pinned, 446, 436);

				// Initialize NCryptBufferDesc
				NCryptBufferDesc ncryptBufferDesc = new NCryptBufferDesc ();
				// BufferCount takes index rather than the array length, so unused trailing slots
				// are not sent.
				ncryptBufferDesc.BufferCount = index;
				ncryptBufferDesc.Buffers = RsaWrapper.k<Array>(paramSet, 0, 707, 674);
				ncryptBufferDesc.Version = 0;

				// Call DeriveKey
				int cbResult = 0;
				// Same size-then-fill pattern as DeriveKeyNative, with the KdfConcat KDF name.
				status = NCryptDeriveKey (pri, KdfConcat, ref ncryptBufferDesc, null, 0, out cbResult, 0);

				if (status != 0) {
					CheckStatus(status);
				}

				res = new byte[cbResult];
				status = NCryptDeriveKey (pri, KdfConcat, ref ncryptBufferDesc, res, res.Length, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}
			} finally {
				if (pNT != IntPtr.Zero) {
					Marshal.FreeHGlobal (pNT);
				}

				if (pNU != IntPtr.Zero) {
					Marshal.FreeHGlobal (pNU);
				}

				if (pNV != IntPtr.Zero) {
					Marshal.FreeHGlobal (pNV);
				}
				if (pNS != IntPtr.Zero) {
					NativeBufferBase.FreeNativeBuffer(pNS, 473, 409);
				}
				
				if (pNS2 != IntPtr.Zero) {
					Marshal.FreeHGlobal (pNS2);
				}

				if (gcHandle.IsAllocated) {
					gcHandle.Free ();
				}

				FreeHandle(ref pri);
			}

			return res;
		}

		/// <summary>
		/// Imports the own private key and the peer public key as agreement blobs (BuildKeyBlob
		/// with k true) into one provider, then asks for the secret; the keys and provider are
		/// freed here, and the caller must free the returned secret handle with FreeHandle.
		/// </summary>
		private IntPtr CreateSecretAgreement(EccParameters arg) {
			IntPtr secret = IntPtr.Zero;
			IntPtr pri = IntPtr.Zero;
			IntPtr pub = IntPtr.Zero;
			IntPtr blobImport = IntPtr.Zero;

			try {
				// blobImport starts at zero, so the first import opens the provider and the second
				// import reuses it.
				this.ImportKeyNative(publicKey, state.ScriptBytes, base.keyBlob, true,  true, ref pri, ref blobImport);
				this.ImportKeyNative(arg.PointY, arg.PrivateScalar, null, false, true, ref pub, ref blobImport);

				uint status = NCryptSecretAgreement (pri, pub, out secret, 0);
				if (status != 0) {
					CheckStatus(status);
				}
			} finally {
				FreeHandle(ref blobImport);
				FreeHandle(ref pub);
				FreeHandle(ref pri);
			}

			return secret;
		}

		// Convert a CNG key blob into the key values
		public void ParseCngBlob(byte[] AW) {
			// AW[3] is the digit that BuildKeyBlob writes: even digits mark private blobs with
			// three values after the 8-byte header, and odd digits mark public blobs with two.
			bool l = (AW[3] % 2 == 0);
			int count = (l ? 3 : 2);
			// Example: a P-256 private blob of 8 + 3 * 32 = 104 bytes gives byteLen = 96 / 3 = 32;
			// fewer than 32 bytes per value throws.
			int byteLen = (AW.Length - 8) / count;

			if (byteLen < 32) {
				throw new OpmlException("Invalid CNGKey");
			}

			publicKey = new byte[byteLen];
			state.ScriptBytes = new byte[byteLen];
			int pos = 8;
			ArrayCopier.s<Array, Array>(AW, pos, publicKey, 0, publicKey.Length, '϶', 1018);
			pos += byteLen;
			ArrayCopier.s<Array, Array>(AW, pos, state.ScriptBytes, 0, state.ScriptBytes.Length, 'ˡ', 749);

			// one more key
			if (l) {
				base.keyBlob = new byte[byteLen];
				pos += byteLen;
				Array.Copy((Array)AW, pos, (Array)base.keyBlob, 0, base.keyBlob.Length);
			}
		}

		// Convert ECC key into a CNG key blob
		public byte[] GetPublicBlob(bool K, bool F) {
			// Returns an empty array when no public key is loaded; K selects the private form that
			// includes the scalar, and F selects the agreement ('K') rather than the signature
			// ('S') magic.
			if (publicKey != null && publicKey.Length > 0) {
				return this.BuildKeyBlob(publicKey, state.ScriptBytes, base.keyBlob, K, F);
			} else {
				return EmptyBytes;
			}
		}

		/// <summary>
		/// Clears both prime-curve and Edwards key material; the curve id, options and any cipher
		/// state in progress are left as they are.
		/// </summary>
		public void ClearKeyMaterial() {
			publicKey = null;
			state.ScriptBytes = null;
			base.keyBlob = null;
			state.Buffer = null;
			edPrivateKey = null;
		}

		/// <summary>
		/// Layout: the two bytes "EC", 'K' for agreement or 'S' for signature keys, a digit (odd
		/// for public, even for private; 1/2 for P-256, 3/4 for P-384, 5/6 for P-521), a 4-byte
		/// field built by BufferHelper.hY from exaByteLen, then x, y and optionally the scalar.
		/// </summary>
		private byte[] BuildKeyBlob(byte[] l, byte[] M, byte[] q, bool G, bool k) {
			TextBuilder2 stream = new TextBuilder2 ();

			// add magic number
			stream.Append ("EC");

			stream.Append (k ? 'K' : 'S');

			int exaByteLen = CurveByteLength(keySizeBits);

			if (keySizeBits == HashIdSha1) {
				stream.Append (G ? "2" : "1");
			} else if (keySizeBits == HashIdSha256) {
				stream.Append (G ? "4" : "3");
			} else if (keySizeBits == HashIdSha384) {
				stream.Append (G ? "6" : "5");
			} else {
				// Edwards and unknown ids have no blob form, so the ncrypt path cannot run for
				// them.
				throw new OpmlException (702, "Not supported curve.");
			}

			stream.Append (BufferHelper.hY(exaByteLen, 4));
			// Every value is brought to the coordinate length where possible, because the blob is
			// read back by splitting on that length.
			stream.Append (PadToLength(l, exaByteLen));
			stream.Append (PadToLength(M, exaByteLen));

			if (G) {
				stream.Append (PadToLength(q, exaByteLen));
			}

			return stream.ToBytes ();
		}

		/// <summary>
		/// Left-pads short arrays with zeros, e.g. 30 bytes for D = 32 becomes two zero bytes
		/// followed by the input; null or an exact length is returned as is.
		/// </summary>
		public static byte[] PadToLength(byte[] S, int D) {
			if (S == null || S.Length == D) {
				return S;
			}

			if (S.Length < D) {
				ByteBuilder mem = new ByteBuilder ();
				while (mem.GetLength () + S.Length < D) {
					mem.AppendByte ((byte)0);
				}

				mem.Append (S);
				return mem.ToArray ();
			}

			// Delete leading zeros
			while (S.Length > 0 && S[0] == 0x00 && S.Length > D) {
				S = CryptoHelper.TrimLeadingZero(S);
			}

			return S;
		}

		/// <summary>
		/// Algorithm names for NCryptCreatePersistedKey, one per prime-curve id.
		/// </summary>
		private string GetAlgorithmName() {
			if (keySizeBits == HashIdSha1) {
				return AlgorithmP256;
			}

			if (keySizeBits == HashIdSha256) {
				return AlgorithmP384;
			}

			if (keySizeBits == HashIdSha384) {
				return AlgorithmP521;
			}

			return "";
		}

		/// <summary>
		/// Opens the storage provider only while the handle is still zero, so a handle that is
		/// already open is reused.
		/// </summary>
		private void OpenProvider(ref IntPtr f) {
			uint status = 0;
			if (f.Equals (IntPtr.Zero)) {
				status = NCryptOpenStorageProvider (out f, KeyStorageProvider, 0);
				if (status != 0) {
					CheckStatus(status);
				}
			}
		}

		/// <summary>
		/// Nonzero statuses always throw OpmlException; the listed codes get fixed messages, and
		/// any other code is shown in base 16.
		/// </summary>
		private void CheckStatus(uint u) {
			// Success
			if (u == 0) {
				return;
			}

			// Handle failure
			if (u == 0x80090026) {
				throw new OpmlException("Inner Error: The supplied handle is invalid.");
			} else if (u == 0x80090028 || u == 0x80090029) {
				throw new OpmlException("Inner Error: The buffer supplied to a function was too small.");
			} else if (u == 0x80090027) {
				throw new OpmlException("Inner Error: The parameter is incorrect.");
			} else {
				// Default
				throw new OpmlException(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Inner Error: 0x", HexFormatter.ToBaseString(u, 16, 287, 328), 158, '§'));
			}
		}
		
		/// <summary>Makes a signature over a hash value.</summary>
		///
		/// <param name="k">The hash value to sign.</param>
		private byte[] SignHashNative(byte[] k) {
			byte[] Result = null;

			IntPtr cbKeyBlob = IntPtr.Zero;
			IntPtr pri = IntPtr.Zero;
			
			// Imports the full key as a signature blob (i true, r false).
			this.ImportKeyNative(publicKey, state.ScriptBytes, base.keyBlob, true, false, ref pri, ref cbKeyBlob);

			uint status = 0;
			// Determine size of output signature.
			int cbResult = 0;

			try {
				// The first call passes no output to get the signature size and the second writes
				// it; CNG returns r||s, which becomes DER only when ieeeFormat is false.
				status = NCryptSignHash (pri, IntPtr.Zero, k, k.Length, null, 0, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				// Allocate memory for the signature output.
				Result = new byte[cbResult];

				// Obtain the hash signature.
				status = NCryptSignHash (pri, IntPtr.Zero, k, k.Length, Result, Result.Length, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				if (!ieeeFormat) {
					Result = ConvertFromIeee(Result);
				}
			} finally {
				FreeHandle(ref cbKeyBlob);
				FreeHandle(ref pri);
			}

			return Result;
		}

		private bool VerifyHashNative(byte[] arg, byte[] S) {
			// Accepts DER or raw input: DER is rewritten to padded r||s, and anything else passes
			// through unchanged.
			S = ConcatSignatureParts(S, keySizeBits);
			
			IntPtr private_key = IntPtr.Zero;
			IntPtr cbKeyBlob = IntPtr.Zero;
			try {
				// Only the public blob is imported (i false), so verification works without a
				// private scalar.
				this.ImportKeyNative(publicKey, state.ScriptBytes, base.keyBlob, false, false, ref private_key, ref cbKeyBlob);

				// Verify
				uint dwResult = NCryptVerifySignature (private_key, IntPtr.Zero, arg, arg.Length, S, S.Length, 0);
				// Any nonzero status, including errors other than a bad signature, reads as false
				// instead of throwing.
				return dwResult == 0;
			} finally {
				FreeHandle(ref cbKeyBlob);
				FreeHandle(ref private_key);
			}
		}

		/// <summary>
		/// Creates an unnamed key in the software storage provider, sets its export policy from
		/// ExportPolicyFlags, finalizes it, then exports the private blob and parses it into the
		/// key fields; provider and key handles are freed on every exit.
		/// </summary>
		private void GenerateKeyNative() {
			uint status = 0;
			IntPtr phProvider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;

			try {
				OpenProvider(ref phProvider);

				// Create key
				status = NCryptCreatePersistedKey (phProvider, out key, GetAlgorithmName (), null, 0, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				byte[] policy = AsnInteger.GetIntegerBytes(ExportPolicyFlags, 1016, 925);
				status = NCryptSetProperty (key, "Export Policy", policy, policy.Length, 0x80000000);
				if (status != 0) {
					CheckStatus(status);
				}

				// Finalize
				status = NCryptFinalizeKey (key, 0);
				if (status != 0) {
					CheckStatus(status);
					return;
				}

				// Bytes size
				int cbResult = 0;

				// Determine the size of the key blob.
				status = NCryptExportKey (key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				// Allocate memory for the key blob.
				byte[] privateBlob = new byte[cbResult];

				// Retrieve the key blob.
				status = NCryptExportKey (key, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, privateBlob, privateBlob.Length, out cbResult, 0);
				if (status != 0) {
					CheckStatus(status);
				}

				// ParseCngBlob infers the coordinate length from the blob size, so that length
				// decides the sizes of the stored fields.
				ParseCngBlob(privateBlob);
			} finally {
				FreeHandle(ref phProvider);
				FreeHandle(ref key);
			}
		}

		private void ImportKeyNative(byte[] n, byte[] O, byte[] t, bool i, bool r, ref IntPtr k, ref IntPtr I) {
			byte[] dBlob = this.BuildKeyBlob(n, O, t, i, r);
			
			OpenProvider(ref I);

			// Also delete the import key
			FreeHandle(ref k);

			uint status = NCryptImportKey (I, IntPtr.Zero, i ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out k, dBlob, dBlob.Length, 0);
			if (status != 0) {
				CheckStatus(status);
			}
		}

		private void FreeHandle(ref IntPtr G) {
			// The handle is zeroed after freeing, so repeated calls from several finally blocks do
			// nothing.
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(G, IntPtr.Zero, '̄', 873)) {
				NCryptFreeObject (G);
				G = IntPtr.Zero;
			}
		}

		/// <summary>
		/// XML import and export are empty, and native handles are released per operation rather
		/// than in Dispose or the finalizer.
		/// </summary>
		public override void FromXmlString(string xmlString) {
		}

		public override string ToXmlString(bool includePrivateParameters) {
			return "";
		}

		public override string SignatureAlgorithm {
			get {
				return "ECDsa";
			}
		}

		public override string KeyExchangeAlgorithm {
			get {
				return null;
			}
		}

		~CryptoEngine() {
		}

		protected override void Dispose(bool disposing) {
		}

		/// <summary>
		/// Accepts a hash name for CryptoHelper.CreateHashAlgorithm or a HashAlgorithm used as is;
		/// null and every other type throw.
		/// </summary>
		static private HashAlgorithm GetHashAlgorithm(object f) {
			if (f == null)
				throw new ArgumentNullException ("halg");

			HashAlgorithm e;
			if (f is string) {
				e = CryptoHelper.CreateHashAlgorithm((string)f);
			} else if (f is HashAlgorithm) {
				e = (HashAlgorithm)f;
			} else {
				throw new ArgumentException ("EC requires a hash.");
			}

			return e;
		}

		// Ensure we've created the curve necessary for the parameters.
		private void EnsureCurve() {
			// Lazily creates the curve holder and reselects its tables whenever keySizeBits has
			// changed, so the managed code always works on the current curve id.
			if (state.Command == null) {
				state.Command = new EcCurve3();
			}

			if (state.Command.GetCurveId () != keySizeBits) {
				state.Command.SetCurveId(keySizeBits);
			}
		}

		// Validate the current state.
		private void ValidateState() {
			// Fails when no curve is set or EcCurve3.IsValid rejects it; the key itself is checked
			// only when base.hasPrivateKey is set.
			if (state.Command == null || !state.Command.IsValid()) {
				throw new CryptographicException("Invalid curve parameters");
			}

			// VerifyCurvePoint takes the private scalar, x and y in that order.
			if (base.hasPrivateKey && !VerifyCurvePoint(state.Command, base.keyBlob, publicKey, state.ScriptBytes)) {
				throw new CryptographicException("The key is invalid");
			}
		}

		// Generate a key pair
		private static void GenerateKeyPair(EccParameters c) {
			// A missing or mismatched curve is set on the parameters object itself, so the caller
			// receives the EcCurve3 that was used.
			if (c.CurveData == null) {
				c.CurveData = new EcCurve3 ();
			}

			EcCurve3 curve = c.CurveData;

			if (curve.GetCurveId () != c.CurveType) {
				curve.SetCurveId(c.CurveType);
			}

			BigNumber2 gx = new BigNumber2();
			BigNumber2 gy = new BigNumber2();
			BigNumber2 xs = new BigNumber2();
			BigNumber2 ys = new BigNumber2();
			BigNumber2 n = new BigNumber2();
			BigNumber2 cs = new BigNumber2();
			BigNumber2 zs = new BigNumber2();
			BigNumber2 xp = new BigNumber2();
			BigNumber2 yp = new BigNumber2();
			BigNumber2 dA = new BigNumber2();

			// EncodedPoint holds the field prime and Order the group order; the coordinates and
			// coefficients are loaded relative to the prime.
			BigNumber2.ReadBytes (curve.EncodedPoint, 0, curve.EncodedPoint.Length, cs);
			BigNumber2.ReadBytes (curve.Order, 0, curve.Order.Length, n);

			// Get the base point
			EcCurve3.LoadFieldElement (curve.GeneratorX, cs, ref gx);
			EcCurve3.LoadFieldElement (curve.GeneratorY, cs, ref gy);

			// Get the parameters
			EcCurve3.LoadFieldElement (curve.CoefficientA, cs, ref xs);
			EcCurve3.LoadFieldElement (curve.CoefficientB, cs, ref ys);

			// n.Length random words go into dA and zs is derived from dA and n; a zero result
			// draws again, so the stored scalar is never zero.
			do {
				BigNumber2.RandomizeWords (dA, n.Length);
				BigNumber2.ModularPower (dA, n, ref zs);
			} while (BigNumber2.IsZero (zs));

			// Perform a point multiply
			int byteLen = EcCurve3.GetBitLengthOfPoint (curve.Order) + 7 >> 3;
			int bs;
			if (curve.Format == FieldTypePrime) {
				bs = EcCurve3.GetBitLengthOfPoint (curve.EncodedPoint) + 7 >> 3;
				EcPointMath.O (gx, gy, cs, xs, zs, curve.FieldType, ref xp, ref yp);
			} else if (curve.Format == FieldTypeEdwards) {
				// The Edwards format counts one bit less: (bits + 6) >> 3.
				bs = EcCurve3.GetBitLengthOfPoint (curve.EncodedPoint) + 7 - 1 >> 3;
				EcPointMath.d (gx, gy, xs, ys, cs, zs, curve.FieldType, ref xp, ref yp);
			} else {
				throw new CryptographicException ("Unsupported field");
			}
			
			// PointX receives the scalar sized to the order, and PointY and PrivateScalar the two
			// coordinates sized to the field, the layout ExportCurveParameters expects.
			c.PointX = EcPointMath.K (zs, byteLen);
			c.PointY = EcPointMath.K (xp, bs);
			c.PrivateScalar = EcPointMath.K (yp, bs);
		}

		// signs a hash value based on the current state.
		private byte[] SignHashManaged(byte[] D) {
			this.EnsureCurve();

			byte[] order = state.Command.Order;
			byte[] prime = state.Command.EncodedPoint;
			byte[] privateKey = base.keyBlob;
			byte[] coefficientA = state.Command.CoefficientA;
			byte[] coefficientB = state.Command.CoefficientB;
			byte[] generatorX = state.Command.GeneratorX;
			byte[] generatorY = state.Command.GeneratorY;
			int wordSize = state.Command.FieldType;
			int fieldType = state.Command.Format;
			
			// Every curve table and the private scalar must be non-empty; the public coordinates
			// are checked only through ValidateState.
			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || privateKey == null || privateKey.Length == 0 || coefficientA == null || coefficientA.Length == 0 || coefficientB == null || coefficientB.Length == 0 || generatorX == null || generatorX.Length == 0 || generatorY == null || generatorY.Length == 0) {
				throw new CryptographicException("Bad key material.");
			}

			this.ValidateState();

			BigNumber2 e = new BigNumber2();
			BigNumber2 gx = new BigNumber2();
			BigNumber2 gy = new BigNumber2();
			BigNumber2 xp = new BigNumber2();
			BigNumber2 yp = new BigNumber2();
			BigNumber2 n = new BigNumber2();
			BigNumber2 cs = new BigNumber2();
			BigNumber2 dA = new BigNumber2();
			BigNumber2 r = new BigNumber2();
			BigNumber2 s = new BigNumber2();
			BigNumber2 ex = new BigNumber2();
			BigNumber2 ey = new BigNumber2();
			BigNumber2 k = new BigNumber2();
			BigNumber2 t = new BigNumber2();
			BigNumber2 zs = new BigNumber2();

			// Input
			BigNumber2.ReadBytes (prime, 0, prime.Length, cs);
			BigNumber2.ReadBytes (order, 0, order.Length, n);
			EcCurve3.LoadFieldElement (generatorX, cs, ref gx);
			EcCurve3.LoadFieldElement (generatorY, cs, ref gy);
			EcCurve3.LoadFieldElement (coefficientA, cs, ref xp);
			EcCurve3.LoadFieldElement (coefficientB, cs, ref yp);

			// xDigits is the order length in bytes and fixes the length of r and s in the output.
			int xDigits = BigNumber2.BitLength (n) + 7 >> 3;

			// Arrange our input hash.
			BigNumber2.ReadBytes (D, 0, D.Length, e);
			BigNumber2.ReadBytes (privateKey, 0, privateKey.Length, dA);

			// truncateHash is always false, so the else branch runs and e keeps only its leftmost
			// order-length bits; example: a 64-byte SHA-512 digest with a 256-bit order shifts off
			// n3 = 512 - 256 = 256 bits.
			if (!ieeeFormat && truncateHash) {
				if (BigNumber2.IsGreater (e, n)) {
					BigNumber2.ModularPower (e, n, ref zs);
					BigNumber2.CopyFrom (ref e, zs);
				}
			} else {
				int n3 = (D.Length << 3) - BigNumber2.BitLength (n);
				if (n3 > 0) {
					BigNumber2.ShiftRightBits (e, n3);
				}
			}

			// Fill k
			do {
				// The nonce uses (xDigits + 3) >> 2 random words, so 32 order bytes give 8.
				BigNumber2.RandomizeWords (k, xDigits + 3 >> 2);
				BigNumber2.ModularPower (k, n, ref zs);
				// A zero reduced nonce becomes zs plus one, otherwise k takes the reduced value;
				// the whole draw repeats while r comes out zero.
				if (BigNumber2.IsZero (zs)) {
					BigNumber2.AddWord (zs, 1U, k);
				} else {
					BigNumber2.CopyFrom (ref k, zs);
				}
				
				if (fieldType == FieldTypePrime) {
					EcPointMath.O (gx, gy, cs, xp, k, wordSize, ref ex, ref ey);
				} else if (fieldType == FieldTypeEdwards) {
					EcPointMath.d (gx, gy, xp, yp, cs, k, wordSize, ref ex, ref ey);
				} else {
					throw new CryptographicException("Unsupported field");
				}
				
				// r is derived from ex and n with the same call used above to reduce e and k.
				BigNumber2.ModularPower (ex, n, ref r);
			} while (BigNumber2.IsZero (r));

			// k = 1/k
			BigNumber2.BinaryExtendedGcd (k, n, ref zs, ref t);

			// (dA*r+e)/k
			BigNumber2.ModularDivide (dA, r, ref ey);
			BigNumber2.Add (ey, e, ex);
			BigNumber2.ModularDivide (ex, t, ref ey);
			BigNumber2.ModularPower (ey, n, ref s);

			// r and s are each emitted at xDigits bytes, so the raw form is 2 * xDigits bytes (64
			// for P-256); the DER form goes through EncodeDerIntegers.
			byte[] rss = EcPointMath.K (r, xDigits);
			byte[] sss = EcPointMath.K (s, xDigits);

			byte[] result;
			if (ieeeFormat) {
				result = new byte[rss.Length + sss.Length];
				ArrayCopier.s<Array, Array>(rss, 0, result, 0, rss.Length, '̺', 822);
				ArrayCopier.s<Array, Array>(sss, 0, result, rss.Length, sss.Length, 'Ȟ', 530);
			} else {
				result = CryptoHelper.EncodeDerIntegers (rss, sss);
			}

			return result;
		}

		// Verifies a signature over a hash value based on the current state.
		private bool VerifyHashManaged(byte[] q, byte[] J) {
			// No private scalar is needed, but ValidateState still runs the key check when
			// hasPrivateKey is set.
			this.EnsureCurve();
			this.ValidateState();

			KeyMaterial parts = new KeyMaterial();
			// DER input fills parts directly; otherwise the first CurveByteLength bytes are r and
			// the rest s, so a 64-byte P-256 signature splits 32/32, and a signature no longer
			// than one coordinate fails.
			bool isDer = CryptoHelper.TryReadDerIntegers(J, parts);
			if (!isDer) {
				int l1 = CurveByteLength(keySizeBits);
				parts.KeyBytes = new byte[l1];
				ArrayCopier.s<Array, Array>(J, 0, parts.KeyBytes, 0, l1, 'Ϟ', 978);
				int rest = J.Length - l1;
				if (rest <= 0) {
					return false;
				}

				parts.IvBytes = new byte[rest];
				ArrayCopier.s<Array, Array>(J, l1, parts.IvBytes, 0, rest, 'Ύ', 898);
			}

			byte[] order = state.Command.Order;
			byte[] prime = state.Command.EncodedPoint;
			byte[] coefficientA = state.Command.CoefficientA;
			byte[] coefficientB = state.Command.CoefficientB;
			byte[] generatorX = state.Command.GeneratorX;
			byte[] generatorY = state.Command.GeneratorY;
			byte[] pointX = publicKey;
			byte[] pointY = state.ScriptBytes;
			int wordSize = state.Command.FieldType;
			int fieldType = state.Command.Format;

			if (order == null || order.Length == 0 || prime == null || prime.Length == 0 || coefficientA == null || coefficientA.Length == 0 || coefficientB == null || coefficientB.Length == 0 || generatorX == null || generatorX.Length == 0 || generatorY == null || generatorY.Length == 0 || pointX == null || pointX.Length == 0 || pointY == null || pointY.Length == 0) {
				throw new CryptographicException("Bad key material.");
			}

			BigNumber2 e = new BigNumber2();
			BigNumber2 gx = new BigNumber2();
			BigNumber2 gy = new BigNumber2();
			BigNumber2 xp = new BigNumber2();
			BigNumber2 yp = new BigNumber2();
			BigNumber2 n = new BigNumber2();
			BigNumber2 cs = new BigNumber2();
			BigNumber2 Qx = new BigNumber2();
			BigNumber2 Qy = new BigNumber2();
			BigNumber2 r = new BigNumber2();
			BigNumber2 s = new BigNumber2();
			BigNumber2 w = new BigNumber2();
			BigNumber2 x1 = new BigNumber2();
			BigNumber2 y1 = new BigNumber2();
			BigNumber2 x2 = new BigNumber2();
			BigNumber2 y2 = new BigNumber2();
			BigNumber2 u1 = new BigNumber2();
			BigNumber2 u2 = new BigNumber2();
			BigNumber2 temp = new BigNumber2();

			// Copy our material in
			BigNumber2.ReadBytes (prime, 0, prime.Length, cs);
			BigNumber2.ReadBytes (order, 0, order.Length, n);
			EcCurve3.LoadFieldElement (generatorX, cs, ref gx);
			EcCurve3.LoadFieldElement (generatorY, cs, ref gy);
			EcCurve3.LoadFieldElement (coefficientA, cs, ref xp);
			EcCurve3.LoadFieldElement (coefficientB, cs, ref yp);

			int xDigits = BigNumber2.BitLength (cs) + 7 >> 3;

			// Check the public key size
			if (pointX.Length > xDigits || pointY.Length > xDigits) {
				return false;
			}

			EcCurve3.LoadFieldElement (pointX, cs, ref Qx);
			EcCurve3.LoadFieldElement (pointY, cs, ref Qy);
			BigNumber2.ReadBytes (q, 0, q.Length, e);
			BigNumber2.ReadBytes (parts.KeyBytes, 0, parts.KeyBytes.Length, r);
			BigNumber2.ReadBytes (parts.IvBytes, 0, parts.IvBytes.Length, s);

			// truncateHash is always false, so the shift branch runs for both DER and raw
			// signatures, as it does in SignHashManaged.
			if (!isDer && truncateHash) {
				if (BigNumber2.IsGreater (e, n)) {
					BigNumber2.ModularPower (e, n, ref temp);
					BigNumber2.CopyFrom (ref e, temp);
				}
			} else {
				int n3 = (q.Length << 3) - BigNumber2.BitLength (n);
				if (n3 > 0) {
					BigNumber2.ShiftRightBits (e, n3);
				}
			}

			// Check the R and S
			if (BigNumber2.IsGreater (r, n) || BigNumber2.IsGreater (s, n) || BigNumber2.IsZero (r) || BigNumber2.IsZero (s)) {
				return false;
			}

			// w = s^-1
			BigNumber2.BinaryExtendedGcd (s, n, ref temp, ref w);

			// u1 = w*e, u2 = w*r
			BigNumber2.ModularDivide (w, e, ref temp);
			BigNumber2.ModularPower (temp, n, ref u1);
			BigNumber2.ModularDivide (w, r, ref temp);
			BigNumber2.ModularPower (temp, n, ref u2);

			if (fieldType == FieldTypePrime) {
				EcPointMath.O (gx, gy, cs, xp, u1, wordSize, ref x1, ref y1);
				EcPointMath.O (Qx, Qy, cs, xp, u2, wordSize, ref x2, ref y2);
				EcPointMath.c (x1, y1, x2, y2, cs, xp, wordSize, ref gx, ref gy);
			} else if (fieldType == FieldTypeEdwards) {
				EcPointMath.d (gx, gy, xp, yp, cs, u1, wordSize, ref x1, ref y1);
				EcPointMath.d (Qx, Qy, xp, yp, cs, u2, wordSize, ref x2, ref y2);
				EcPointMath.R (x1, y1, x2, y2, xp, cs, wordSize, ref gx, ref gy);
			} else {
				throw new CryptographicException ("Unsupported field");
			}

			// An empty x value marks the point at infinity, which never verifies.
			if (gx.Length == 0) {
				// Infinity
				return false;
			}

			// The signature holds when the combined point's x, reduced by n, equals r.
			BigNumber2.ModularPower (gx, n, ref temp);

			return BigNumber2.IsEqualTo (temp, r);
		}

		private byte[] DeriveTlsKeyManaged(EccParameters arg, int rgbHash, byte[] clientRandom, byte[] serverRandom, byte[] serverPublicKey) {
			// For the TLS PRF, clientRandom is the label and serverRandom the 64-byte seed, the
			// same checks DeriveKeyNative makes.
			if (rgbHash == KdfTlsPrfHash) {
				if (clientRandom == null || serverRandom == null || serverRandom.Length == 0 || clientRandom.Length == 0) {
					throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				}

				if (serverRandom.Length != 64) {
					throw new CryptographicException("TLSSeed must be 64 bytes long.");
				}

				if (clientRandom == null || clientRandom.Length <= 0) {
					throw new CryptographicException("TLSLabel must be specified.");
				}
			}

			this.EnsureCurve();
			this.ValidateState();
			this.ValidateAgreement(arg);

			// Cofactor multiplication is off here, unlike InitializeCipher, which follows
			// base.isInitialized.
			byte[] secret = ComputeSharedSecret(base.keyBlob, arg, false);
			byte[] result;
			if (rgbHash == KdfTlsPrfHash) {
				// 48 is the output length passed to TlsPrf.
				result = TlsPrf (secret, clientRandom, serverRandom, 48);
			} else {
				HashAlgorithm hash = CreateHashFromId(rgbHash);

				// For keyed ids 7..11 the hash object is a KeyedHashAlgorithm and receives
				// serverPublicKey through TraceSession.ApplyKey.
				if (rgbHash >= KdfHmacSha1 && rgbHash <= KdfHmacMd5) {
					TraceSession.ApplyKey<KeyedHashAlgorithm>((KeyedHashAlgorithm)hash, serverPublicKey, 'ǔ', 393);
				}

				// The digest covers clientRandom (when present), then the secret, then
				// serverRandom (empty when null), in that order.
				if (clientRandom != null) {
					CacheEntry4.TransformBlocks<HashAlgorithm>(hash, clientRandom, 0, clientRandom.Length, clientRandom, 0, 'ê', 153);
				}
				CacheEntry4.TransformBlocks<HashAlgorithm>(hash, secret, 0, secret.Length, secret, 0, 'ʅ', 758);
				if (serverRandom == null) {
					serverRandom = EmptyBytes;
				}
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(hash, serverRandom, 0, serverRandom.Length, 414, 492);
				result = CryptoHelper.GetHashValue(hash);
			}

			return result;
		}

		private byte[] DeriveConcatKeyManaged(EccParameters e, byte[] Ks, byte[] C, byte[] F, byte[] m_u, byte[] m_v) {
			this.EnsureCurve();
			this.ValidateState();
			this.ValidateAgreement(e);

			// Same mandatory inputs as DeriveConcatKeyNative, checked only after the curve and key
			// checks.
			byte[] algID = Ks;
			byte[] partyU = C;
			byte[] partyV = F;

			if (algID == null || algID.Length <= 0) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}

			if (partyU == null || partyU.Length <= 0) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}

			if (partyV == null || partyV.Length <= 0) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}

			// Compute the shared secret.
			byte[] secret = ComputeSharedSecret(base.keyBlob, e, false);

			// format is:
			// algorithmID || partyUInfo || partyVInfo { || pubInfo1} { || pubInfo2}
			int cbHashData = algID.Length + partyU.Length + partyV.Length + (m_u != null ? m_u.Length : 0) + (m_v != null ? m_v.Length : 0);
			byte[] hashData = new byte[cbHashData];

			cbHashData = 0;

			// Copy the data 
			ArrayCopier.s<Array, Array>(algID, 0, hashData, cbHashData, algID.Length, 'ø', 244);
			cbHashData += algID.Length;
			ArrayCopier.s<Array, Array>(partyU, 0, hashData, cbHashData, partyU.Length, 'Ǐ', 451);
			cbHashData += partyU.Length;
			ArrayCopier.s<Array, Array>(partyV, 0, hashData, cbHashData, partyV.Length, 'ū', 359);
			cbHashData += partyV.Length;
			if (m_u != null) {
				ArrayCopier.s<Array, Array>(m_u, 0, hashData, cbHashData, m_u.Length, 'ǒ', 478);
				cbHashData += m_u.Length;
			}

			if (m_v != null) {
				ArrayCopier.s<Array, Array>(m_v, 0, hashData, cbHashData, m_v.Length, 'α', 957);
			}

			// Fixed at SHA-256 with 32 output bytes, a single KDF block.
			return ConcatKdf(secret, CryptoHelper.CreateHashAlgorithm("SHA256"), 32, hashData);
		}

		/// <summary>
		/// Each round hashes the 4-byte counter, the secret t and the other info k, and writes hLen
		/// bytes at (counter - 1) * hLen; N = Q / hLen with a minimum of 1, so Q = 32 with SHA-256
		/// runs one round.
		/// </summary>
		private static byte[] ConcatKdf(byte[] t, HashAlgorithm l, int Q, byte[] k) {
			// Each block has hashLen bytes.
			int hLen = CryptoHelper.GetHashSize(l) / 8;
			int N = Q / hLen;
			if (N < 1) {
				N = 1;
			}

			byte[] xss = new byte[Q];
			if (k == null) {
				k = EmptyBytes;
			}

			int counter = 1;
			while (counter <= N) {
				byte[] bCounter = BufferHelper.F(counter, 4);

				// The hash is reset every round so that blocks do not chain.
				HashDigestField.InitializeHash<HashAlgorithm>(l, 29, '@');

				// Prepend 4 bytes that encapsulate the counter.
				CacheEntry4.TransformBlocks<HashAlgorithm>(l, bCounter, 0, bCounter.Length, bCounter, 0, '͆', 821);
				CacheEntry4.TransformBlocks<HashAlgorithm>(l, t, 0, t.Length, t, 0, 'Ϳ', 780);

				// Hash it
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(l, k, 0, k.Length, 333, 319);
				byte[] result = CryptoHelper.GetHashValue(l);

				// Put it in its position bytes.
				ArrayCopier.s<Array, Array>(result, 0, xss, (counter - 1) * hLen, hLen, '̨', 804);

				++counter;
			}

			return xss;
		}

		/// <summary>
		/// The seed is rgbInfo || rgbT1 when rgbInfo is non-empty and rgbT1 alone otherwise;
		/// DeriveXorSplit then works on the secret and that seed with cBits passed through.
		/// </summary>
		private static byte[] TlsPrf(byte[] PRK, byte[] rgbInfo, byte[] rgbT1, int cBits) {
			byte[] res = rgbT1;
			if (rgbInfo != null && rgbInfo.Length > 0) {
				res = new byte[rgbT1.Length + rgbInfo.Length];
				ArrayCopier.s<Array, Array>(rgbInfo, 0, res, 0, rgbInfo.Length, '͖', 858);
				ArrayCopier.s<Array, Array>(rgbT1, 0, res, rgbInfo.Length, rgbT1.Length, 'ͭ', 865);
			}

			return KeyDerivation2.DeriveXorSplit(PRK, res, cBits);
		}

		/// <summary>
		/// Combines the peer point (PointY as x, PrivateScalar as y) with the scalar Tb through the
		/// point routine for the curve's field format and returns the first result coordinate; with
		/// W set and a cofactor above 1 the scalar is first multiplied by repeated addition, so
		/// cofactor 4 turns d into d + d + d + d.
		/// </summary>
		public static byte[] ComputeSharedSecret(byte[] Tb, EccParameters sharedSecret, bool W) {
			// A missing curve object is created on the peer's parameters and stays there.
			if (sharedSecret.CurveData == null) {
				sharedSecret.CurveData = new EcCurve3();
				sharedSecret.CurveData.SetCurveId(sharedSecret.CurveType);
			}

			EcCurve3 curve = sharedSecret.CurveData;

			byte[] xs1 = sharedSecret.PointY;
			byte[] ys1 = sharedSecret.PrivateScalar;
			byte[] xs2 = Tb;
			byte[] order = curve.Order;
			byte[] prime = curve.EncodedPoint;
			byte[] coefficientA = curve.CoefficientA;
			byte[] coefficientB = curve.CoefficientB;
			int bs = curve.FieldType;
			int fieldType = curve.Format;

			BigNumber2 Px = new BigNumber2();
			BigNumber2 Py = new BigNumber2();
			BigNumber2 a = new BigNumber2();
			BigNumber2 b = new BigNumber2();
			BigNumber2 n = new BigNumber2();
			BigNumber2 cs = new BigNumber2();
			BigNumber2 dA = new BigNumber2();
			BigNumber2 So1 = new BigNumber2();
			BigNumber2 So2 = new BigNumber2();

			// Q = (xs1,ys1)
			BigNumber2.ReadBytes (xs1, 0, xs1.Length, Px);
			BigNumber2.ReadBytes (ys1, 0, ys1.Length, Py);
			BigNumber2.ReadBytes (order, 0, order.Length, n);
			BigNumber2.ReadBytes (xs2, 0, xs2.Length, dA);
			BigNumber2.ReadBytes (prime, 0, prime.Length, cs);
			BigNumber2.ReadBytes (coefficientA, 0, coefficientA.Length, a);
			BigNumber2.ReadBytes (coefficientB, 0, coefficientB.Length, b);

			if (W && curve.Cofactor > 1) {
				BigNumber2 cbK = new BigNumber2 ();
				BigNumber2.CopyFrom (ref cbK, dA);
				for (int i = 1; i < curve.Cofactor; i++) {
					BigNumber2.Add (dA, cbK, dA);
				}
			}

			if (fieldType == FieldTypePrime) {
				EcPointMath.O (Px, Py, cs, a, dA, bs, ref So1, ref So2);
			} else if (fieldType == FieldTypeEdwards) {
				EcPointMath.d (Px, Py, a, b, cs, dA, bs, ref So1, ref So2);
			} else {
				throw new CryptographicException ("Unsupported field");
			}

			// The coordinate is converted at So1.Length * 4 bytes, then only the last byteLen =
			// ceil(bits / 8) bytes are kept, e.g. 66 for a 521-bit curve.
			int xDigits = So1.Length * 4;
			byte[] resulta = EcPointMath.K (So1, xDigits);
			int byteLen = curve.GetBitLength ();
			byteLen = byteLen + 7 >> 3;

			// Only need the last portion
			if (resulta.Length > byteLen) {
				byte[] resultb = new byte[byteLen];
				ArrayCopier.s<Array, Array> (resulta, resulta.Length - byteLen, resultb, 0, byteLen, '\u0015', 25);
				return resultb;
			}
				
			return resulta;
		}

		/// <summary>
		/// Ids outside the table, including KdfTlsPrfHash and KdfCompositeHash, fall back to SHA1.
		/// </summary>
		private static HashAlgorithm CreateHashFromId(int f) {
			switch (f) {
				case CipherIdTripleDes:
					return CryptoHelper.CreateHashAlgorithm ("SHA1");

				case KdfHmacSha1:
					return CryptoHelper.CreateKeyedHashAlgorithm ("HMACSHA1");

				case CipherIdAes128:
					return CryptoHelper.CreateHashAlgorithm ("SHA256");

				case KdfHmacSha256:
					return CryptoHelper.CreateKeyedHashAlgorithm ("HMACSHA256");

				case CipherIdAes192:
					return CryptoHelper.CreateHashAlgorithm ("SHA384");

				case KdfHmacSha384:
					return CryptoHelper.CreateKeyedHashAlgorithm ("HMACSHA384");

				case CipherIdAes256:
					return CryptoHelper.CreateHashAlgorithm ("SHA512");

				case KdfHmacSha512:
					return CryptoHelper.CreateKeyedHashAlgorithm ("HMACSHA512");

				case KdfHashMd2:
					return CryptoHelper.CreateHashAlgorithm ("MD2");

				case KdfHashMd4:
					return CryptoHelper.CreateHashAlgorithm ("MD4");

				case KdfHashMd5:
					return CryptoHelper.CreateHashAlgorithm ("MD5");

				case KdfHmacMd5:
					return CryptoHelper.CreateKeyedHashAlgorithm ("HMACMD5");
			}

			return CryptoHelper.CreateHashAlgorithm ("SHA1");
		}

		/// <summary>
		/// Requires the recipient's public point, generates a fresh ephemeral pair on the same
		/// curve, keeps its encoded point in base.hashBytes for TransformBlocks to prepend, and
		/// builds the encryptor from the ephemeral scalar and the recipient point; each call
		/// replaces any earlier cipher state.
		/// </summary>
		public void ComputePublicKey() {
			if (publicKey == null || state.ScriptBytes == null) {
				throw new CryptographicException("ECC key not set.");
			}

			// Create an ephemeral key pair
			EccParameters param = new EccParameters();
			param.CurveType = keySizeBits;
			GenerateKeyPair(param);
			EcCurve3 cur = param.CurveData;
			base.hashBytes = EcCurve3.EncodePoint(param.PointY, param.PrivateScalar, cur, false, false);
			EccParameters result = new EccParameters();
			result.PointY = publicKey;
			result.PrivateScalar = state.ScriptBytes;
			result.CurveType = keySizeBits;
			this.InitializeCipher(param.PointX, result, base.hashBytes, true);
		}

		#region ECEncryptDecrypt
		/// <summary>
		/// One-shot encryption producing ephemeral point || ciphertext || MAC; the ciphertext is
		/// the input rounded up to the next full block, e.g. 20 bytes with a 16-byte block gives 20
		/// + 16 - 4 = 32, and 32 bytes give 48 because padding always adds a block.
		/// </summary>
		public byte[] EncryptData(byte[] F) {
			int pos = F.Length;
			int mLen = pos;
			int pPos = 0;
			int ppPos = 0;

			// Always starts a new ephemeral key, so two encryptions of the same data differ.
			this.ComputePublicKey();

			// The public key is prepended and the HMAC appended to the encrypted data.
			int outputSize = CryptoHelper.GetHashSize ((HashAlgorithm)base.curveParameters) / 8;
			int eblockSize = CryptoHelper.GetInputBlockSize (transform);
			int plen = base.hashBytes.Length;
			int realSize = plen + outputSize + mLen + eblockSize - mLen % eblockSize;

			byte[] resultEncrypt = new byte[realSize];
			while (pos > 0) {
				// Encrypt the block
				int llen = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(65536, pos, 256, 'ļ');
				byte[] fi = this.TransformBlocks(F, pPos, llen);
				ArrayCopier.s<Array, Array>(fi, 0, resultEncrypt, ppPos, fi.Length, '¹', 181);
				ppPos += fi.Length;
				pPos += llen;
				pos -= llen;
			}

			// The final padded block and the MAC fill the rest of the buffer.
			byte[] ss = this.FinalizeTransform();
			ArrayCopier.s<Array, Array>(ss, 0, resultEncrypt, ppPos, ss.Length, 'ʿ', 691);
			return resultEncrypt;
		}

		// First portion = the ephemeral public key.
		// Second portion = encrypted data; 
		public byte[] DecryptData(byte[] n) {
			// Decryption in one call: the whole input goes through DecryptBlocks, and DecryptFinal
			// checks the MAC before its output is joined to the earlier plaintext; the full
			// private key is required.
			PrepareCipherState();
			int bytesRead = n.Length;
			byte[] T = this.DecryptBlocks(n, 0, bytesRead);
			byte[] y = DecryptFinal();

			if (y == null || y.Length == 0) {
				return T;
			} else {
				byte[] xl = new byte[T.Length + y.Length];
				ArrayCopier.s<Array, Array>(T, 0, xl, 0, T.Length, 'ɖ', 602);
				ArrayCopier.s<Array, Array>(y, 0, xl, T.Length, y.Length, 'φ', 970);
				return xl;
			}
		}

		/// <summary>
		/// Encrypt the given input array and return the encrypted text.
		/// This function is meant to be run multiple times on the same data segment.
		/// </summary>
		/// <param name="De">The input to EC encrypt.</param>
		/// <param name="ibStart">The starting point in the input buffer.</param>
		/// <param name="cbSize">The amount of actual data to encrypt.</param>
		public byte[] TransformBlocks(byte[] De, int ibStart, int cbSize) {
			if (cbSize == 0) {
				return EmptyBytes;
			}

			bool hasPublicKey = false;

			// Ensure ourselves with a ECDH key
			if (this.transform == null && base.curveParameters == null) {
				this.ComputePublicKey();
			}

			// A pending encoded point marks the first call of a message; it is written once at the
			// start of the output and then cleared.
			if (base.hashBytes != null) {
				hasPublicKey = true;
			}

			int dogG = CryptoHelper.GetInputBlockSize (this.transform);
			int dogH = base.cofactorBytes == null ? 0 : base.cofactorBytes.Length;
			int dogI;
			// With the point pending, the output holds the point plus whole blocks of cbSize;
			// otherwise whole blocks of carried plus new bytes, e.g. 5 carried and 30 new with
			// 16-byte blocks give (5 + 30) / 16 * 16 = 32.
			if (hasPublicKey) {
				// rgbOut contains the public key at the beginning
				dogI = base.hashBytes.Length + cbSize / dogG * dogG;
			} else {
				dogI = (cbSize + dogH) / dogG * dogG;
			}

			byte[] rgbOut = new byte[dogI];
			int dogK = 0;

			// We then need to write the public key.
			if (hasPublicKey) {
				ArrayCopier.s<Array, Array>(base.hashBytes, 0, rgbOut, dogK, base.hashBytes.Length, 'ɜ', 592);
				dogK += base.hashBytes.Length;
				base.hashBytes = null;
			}

			byte[] stack3G;
			int dogM;
			int dogL;
			// Bytes carried from the last call are joined before the new input in a fresh array;
			// without a carry the caller's array is read in place from ibStart.
			if (dogH > 0) {
				dogL = dogH + cbSize;
				dogM = 0;
				stack3G = new byte[dogL];

				ArrayCopier.s<Array, Array>(base.cofactorBytes, 0, stack3G, 0, dogH, 'Ƹ', 436);
				ArrayCopier.s<Array, Array>(De, ibStart, stack3G, dogH, cbSize, 'Ȯ', 546);
				base.cofactorBytes = null;
			} else {
				stack3G = De;
				dogM = ibStart;
				dogL = cbSize;
			}

			// Only handle block-size fragments from here on.
			while (dogL / dogG > 0) {
				int dogN;
				try {
					dogN = this.transform.TransformBlock (stack3G, dogM, dogL / dogG * dogG, rgbOut, dogK);
				} catch (Exception stack2O) {
					// Cipher exceptions are rethrown as CryptographicException with the original
					// message.
					throw new CryptographicException (OperationDispatcher.GetExceptionMessage<Exception>(stack2O, 'å', 202));
				}

				// Each encrypted run is fed to the MAC at once, so the MAC covers the ciphertext
				// in order.
				CacheEntry4.TransformBlocks<HashAlgorithm>(base.curveParameters, rgbOut, dogK, dogN, rgbOut, dogK, 'ľ', 333);
				dogK += dogN;
				dogM += dogN;
				dogL -= dogN;
			}

			// Keep the remainder
			if (dogL > 0) {
				base.cofactorBytes = new byte[dogL];
				Array.Copy ((Array)stack3G, dogM, (Array)base.cofactorBytes, 0, dogL);
			}

			return rgbOut;
		}


		/// <summary>
		/// Ends the encryption.
		/// </summary>
		public byte[] FinalizeTransform() {
			// The output is sized for one block plus the MAC; with the PKCS7 padding set in the
			// constructor and a carry below one block, the final transform yields exactly one
			// block.
			int sb = CryptoHelper.GetInputBlockSize(this.transform);
			int wBytesLen = base.cofactorBytes == null ? 0 : base.cofactorBytes.Length;
			int guard523 = sb + CryptoHelper.GetHashSize ((HashAlgorithm)base.curveParameters) / 8;
			byte[] rgbOut = new byte[guard523];
			int pos = 0;

			if (base.cofactorBytes == null) {
				base.cofactorBytes = EmptyBytes;
			}

			byte[] final;
			try {
				final = this.transform.TransformFinalBlock (base.cofactorBytes, 0, wBytesLen);
			} catch (Exception stack1X) {
				throw new CryptographicException (OperationDispatcher.GetExceptionMessage<Exception>(stack1X, ';', 20));
			}

			ArrayCopier.s<Array, Array>(final, 0, rgbOut, pos, final.Length, '*', 38);
			pos += final.Length;

			// The last ciphertext block joins the MAC input before ComputeMac adds the MAC key and
			// the optional length.
			CacheEntry4.TransformBlocks<HashAlgorithm>(base.curveParameters, final, 0, final.Length, final, 0, 'Ʉ', 567);
			byte[] macBytes = ComputeMac(base.curveParameters, macKey, base.isCurveFixed);
			ArrayCopier.s<Array, Array>(macBytes, 0, rgbOut, pos, macBytes.Length, 'ǅ', 457);

			// Clear
			this.transform = null;
			base.curveParameters = null;
			base.cofactorBytes = null;
			return rgbOut;
		}

		public void PrepareCipherState() {
			// Requires the full recipient key, drops any partial ephemeral point, and sets
			// orderBits to the uncompressed point length 2 * ceil(bits / 8) + 1, e.g. 65 for a
			// 256-bit prime and 133 for 521 bits.
			if (publicKey == null || state.ScriptBytes == null || base.keyBlob == null) {
				throw new CryptographicException("ECC key not set.");
			}

			// Reset all metadata
			base.hashBytes = null;

			this.EnsureCurve();
			if (state.Command.Format == FieldTypePrime) {
				orderBits = ((EcCurve3.GetBitLengthOfPoint(state.Command.EncodedPoint) + 7 >> 3) << 1) + 1;
			} else {
				// The Edwards format counts one bit less, matching GenerateKeyPair.
				orderBits = ((EcCurve3.GetBitLengthOfPoint(state.Command.EncodedPoint) + 7 - 1 >> 3) << 1) + 1;
			}
		}

		/// <summary>
		/// Streaming decryption: the first orderBits bytes of a message, possibly spread over
		/// several calls, are the sender's encoded point; after them the cipher is set up and
		/// ciphertext is buffered, and each call returns only plaintext that cannot be the last
		/// block or the MAC.
		/// </summary>
		public byte[] DecryptBlocks(byte[] Ur, int Th, int Und) {
			if (Und == 0) {
				return EmptyBytes;
			}

			int UnderThis3, UnderThis4;
			int UnderThis5;
			byte[] UnderThis6;
			// Still collecting the ephemeral point: take at most the missing number of bytes and
			// append them to what was gathered.
			if (base.hashBytes == null || base.hashBytes.Length < orderBits) {
				// The ephemeral public key is not complete yet.
				int byteCountRead = base.hashBytes == null ? 0 : base.hashBytes.Length;
				UnderThis3 = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(Und, orderBits - byteCountRead, 906, 'ζ');

				byte[] guard511 = new byte[UnderThis3 + byteCountRead];

				if (byteCountRead > 0) {
					ArrayCopier.s<Array, Array>(base.hashBytes, 0, guard511, 0, byteCountRead, 'ϰ', 1020);
				}

				ArrayCopier.s<Array, Array>(Ur, Th, guard511, byteCountRead, UnderThis3, '\u0301', 845);
				Th += UnderThis3;
				base.hashBytes = guard511;

				// We've got the full ephemeral public key - continue.
				if (orderBits == base.hashBytes.Length) {
					// The key is an uncompressed key
					if (base.hashBytes[0] != 0x04) {
						throw new CryptographicException("Public key not found");
					}

					int half = orderBits - 1 >> 1;
					byte[] pubX = new byte[half];
					byte[] pubY = new byte[half];
					ArrayCopier.s<Array, Array>(base.hashBytes, 1, pubX, 0, half, 'Ƌ', 391);
					ArrayCopier.s<Array, Array>(base.hashBytes, 1 + half, pubY, 0, half, 'ʼ', 688);
					EccParameters ephKey = new EccParameters();
					ephKey.PointY = pubX;
					ephKey.PrivateScalar = pubY;
					ephKey.CurveType = keySizeBits;
					// Decryptor and MAC are derived from the own private scalar and the sender's
					// point; the encoded point is passed for the optional prefix controlled by
					// SetMacEnabled.
					this.InitializeCipher(base.keyBlob, ephKey, base.hashBytes, false);
				}

				// Bytes beyond the point become the carry; if there are none the call ends with
				// empty output.
				UnderThis3 = Und - UnderThis3;
				if (UnderThis3 > 0) {
					base.cofactorBytes = new byte[UnderThis3];
					ArrayCopier.s<Array, Array>(Ur, Th, base.cofactorBytes, 0, UnderThis3, 'Ĭ', 288);
					UnderThis6 = base.cofactorBytes;
					UnderThis5 = 0;
					UnderThis4 = UnderThis3;
				} else {
					return EmptyBytes;
				}
			} else {
				// Point already read: any carry is joined before the new bytes in a new array,
				// otherwise the caller's array is used from Th.
				UnderThis3 = (base.cofactorBytes == null) ? 0 : base.cofactorBytes.Length;

				// Bytes exist
				if (UnderThis3 > 0) {
					UnderThis4 = UnderThis3 + Und;
					UnderThis5 = 0;
					UnderThis6 = new byte[UnderThis4];
					ArrayCopier.s<Array, Array>(base.cofactorBytes, 0, UnderThis6, 0, UnderThis3, 'Ȅ', 520);
					ArrayCopier.s<Array, Array>(Ur, Th, UnderThis6, UnderThis3, Und, '̞', 786);
				} else {
					UnderThis6 = Ur;
					UnderThis5 = Th;
					UnderThis4 = Und;
				}
			}

			// Always withholds the MAC length plus at least one block, processing (available -
			// mac) / block - 1 blocks; example: 100 bytes, a 32-byte MAC and 16-byte blocks give
			// 68 / 16 - 1 = 3 blocks, so 48 bytes are decrypted and 52 kept.
			int grd500 = CryptoHelper.GetHashSize ((HashAlgorithm)base.curveParameters) / 8;
			byte[] stack4H = EmptyBytes;
			if (UnderThis4 > grd500) {
				int finalCount = UnderThis4 - grd500;
				int xUnder = CryptoHelper.GetInputBlockSize (this.transform);
				int sAfterPass = finalCount / xUnder - 1;
				if (sAfterPass > 0) {
					stack4H = new byte[sAfterPass * xUnder];
					int UnderThis7 = 0;
					// The MAC is fed the ciphertext before it is decrypted, matching the
					// encrypting side.
					CacheEntry4.TransformBlocks<HashAlgorithm>(base.curveParameters, UnderThis6, UnderThis5, stack4H.Length, UnderThis6, UnderThis5, 'ͤ', 791);
					// After one pass finalCount falls below two blocks, so sAfterPass becomes 0
					// and the loop runs once.
					while (sAfterPass > 0) {
						try {
							UnderThis3 = this.transform.TransformBlock (UnderThis6, UnderThis5, stack4H.Length, stack4H, UnderThis7);
						} catch (Exception stack2H) {
							throw new CryptographicException (OperationDispatcher.GetExceptionMessage<Exception>(stack2H, 'ŉ', 358));
						}

						UnderThis7 += UnderThis3;
						UnderThis5 += UnderThis3;
						UnderThis4 -= UnderThis3;
						finalCount -= UnderThis3;
						sAfterPass = finalCount / xUnder - 1;
					}
				}
			}

			// Everything not yet decrypted, including the MAC, becomes the new carry.
			base.cofactorBytes = new byte[UnderThis4];
			Array.Copy((Array)UnderThis6, UnderThis5, (Array)base.cofactorBytes, 0, UnderThis4);
			return stack4H;
		}

		/// <summary>
		/// Ends the decryption. TransformBlock must be called immediately before TransformFinal, because TransformFinal removes block padding.
		/// </summary>
		public byte[] DecryptFinal() {
			if (base.curveParameters == null) {
				throw new CryptographicException("Invalid cipher.");
			}

			int guard462 = CryptoHelper.GetHashSize ((HashAlgorithm)base.curveParameters) / 8;

			// The carry must hold at least a full MAC; the bytes before it are the remaining
			// ciphertext.
			if (base.cofactorBytes == null || base.cofactorBytes.Length < guard462) {
				throw new CryptographicException("Invalid cipher.");
			}

			int UnderThis3 = base.cofactorBytes.Length - guard462;
			byte[] U1 = EmptyBytes;

			if (UnderThis3 > 0) {
				try {
					// TransformFinalBlock removes the padding, and its failure is rethrown as
					// CryptographicException.
					U1 = transform.TransformFinalBlock (base.cofactorBytes, 0, UnderThis3);
				} catch (Exception stack1G) {
					throw new CryptographicException (OperationDispatcher.GetExceptionMessage<Exception>(stack1G, 'ϖ', 1017));
				}

				// The remaining ciphertext enters the MAC; TransformFinalBlock leaves its input
				// bytes unchanged, so feeding them after decryption gives the same MAC.
				CacheEntry4.TransformBlocks<HashAlgorithm>(base.curveParameters, base.cofactorBytes, 0, UnderThis3, base.cofactorBytes, 0, 'ˤ', 663);
			}

			// Calc the HMAC and compare with the one in the data
			byte[] Ue7 = ComputeMac (base.curveParameters, macKey, base.isCurveFixed);
			// Differences are OR-ed across all MAC bytes instead of returning at the first
			// mismatch, and plaintext is returned only when the whole tag matches; the tag is the
			// last MAC-length bytes of the carry.
			int macDiff = 0;
			for (int U8 = 0; U8 < Ue7.Length; ++U8) {
				macDiff |= Ue7[U8] ^ base.cofactorBytes[UnderThis3 + U8];
			}

			if (macDiff != 0) {
				throw new CryptographicException ("Invalid MAC value");
			}

			return U1;
		}

		/// <summary>
		/// Derive the cipher and MAC keys from the shared secret.
		/// </summary>
		private void InitializeCipher(byte[] E, EccParameters v, byte[] x, bool U) {
			// Shared by both directions: U true creates an encryptor and false a decryptor, and E
			// is the own scalar while v is the other side's point, so both ends reach the same
			// shared secret.
			HashAlgorithm hashAlg;
			if (state.Offset == DigestSha1) {
				hashAlg = CryptoHelper.CreateHashAlgorithm("SHA1");
			} else if (state.Offset == DigestSha224) {
				hashAlg = CryptoHelper.CreateHashAlgorithm("SHA224");
			} else if (state.Offset == DigestSha256) {
				hashAlg = CryptoHelper.CreateHashAlgorithm("SHA256");
			} else if (state.Offset == DigestSha384) {
				hashAlg = CryptoHelper.CreateHashAlgorithm("SHA384");
			} else {
				hashAlg = CryptoHelper.CreateHashAlgorithm("SHA512");
			}

			SymmetricAlgorithm cipher;
			// The default cipher is 3DES 192bit CBC.
			if (encryptionAlgorithm == EncryptionTripleDes) {
				cipher = CryptoHelper.CreateSymmetricAlgorithm("3DES");
				CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
				CryptoHelper.SetBlockSize(cipher, 192);
			} else {
				cipher = CryptoHelper.CreateSymmetricAlgorithm("AES");
				CryptoHelper.SetCipherMode(cipher, CipherMode.CBC);
				if (encryptionAlgorithm == EncryptionAes) {
					CryptoHelper.SetBlockSize(cipher, 128);
				} else {
					CryptoHelper.SetBlockSize(cipher, 256);
				}
			}

			if (hmacAlgorithm == MacSha1) {
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA1");
			} else if (hmacAlgorithm == MacSha224) {
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA224");
			} else if (hmacAlgorithm == MacSha256) {
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA256");
			} else if (hmacAlgorithm == MacSha384) {
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA384");
			} else if (hmacAlgorithm == MacSha512) {
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACSHA512");
			} else {
				// Default HMACRIPEMD160
				base.curveParameters = (HmacAlgorithmBase)CryptoHelper.CreateKeyedHashAlgorithm("HMACRIPEMD160");
			}
			
			// The MAC is initialized here and keyed from the derived bytes by SetKey at the end.
			HashDigestField.InitializeHash<HashAlgorithm>(base.curveParameters, 180, 'é');
			// The derived length is the cipher key bytes plus the MAC output bytes, e.g. 16 + 32 =
			// 48 for a 16-byte cipher key with HMAC-SHA256.
			int shaLength = CryptoHelper.GetHashSize ((HashAlgorithm)base.curveParameters) / 8;
			int keyLength = CryptoHelper.GetBlockSize(cipher) / 8;
			byte[] sharedSecret = ComputeSharedSecret(E, v, base.isInitialized);

			// Prepend the public key
			if (base.isCurveFixed) {
				byte[] result = new byte[x.Length + sharedSecret.Length];
				ArrayCopier.s<Array, Array>(x, 0, result, 0, x.Length, 'ɞ', 594);
				ArrayCopier.s<Array, Array>(sharedSecret, 0, result, x.Length, sharedSecret.Length, 'w', 123);
				sharedSecret = result;
			}

			// Derive the cipher key and the MAC key.
			byte[] rgbTRaw = DeriveKeyMaterial(sharedSecret, base.seedBytes, hashAlg, keyLength + shaLength, prfCounter);

			byte[] cipherBytes = new byte[keyLength];
			byte[] shaBytes = new byte[shaLength];
			// When curveFieldSize is zero (its constructor value) the cipher key comes first and
			// the MAC key after it, otherwise the order is reversed; both ends must use the same
			// setting.
			if (curveFieldSize == 0) {
				ArrayCopier.s<Array, Array>(rgbTRaw, 0, cipherBytes, 0, keyLength, 'Ƭ', 416);
				ArrayCopier.s<Array, Array>(rgbTRaw, keyLength, shaBytes, 0, shaLength, 'Ƕ', 506);
			} else {
				ArrayCopier.s<Array, Array>(rgbTRaw, 0, shaBytes, 0, shaLength, 'ŏ', 323);
				ArrayCopier.s<Array, Array>(rgbTRaw, shaLength, cipherBytes, 0, keyLength, '\u009A', 150);
			}

			// A non-empty SetIv value is used as the IV, otherwise a new array sized by
			// CryptoHelper.GetKeySize(cipher) / 8.
			byte[] iv = (base.signatureBytes != null && base.signatureBytes.Length > 0) ? base.signatureBytes : new byte[CryptoHelper.GetKeySize(cipher) / 8];
			CryptoHelper.SetPadding(cipher, padding);

			if (U) {
				transform = cipher.CreateEncryptor(cipherBytes, iv);
			} else {
				transform = cipher.CreateDecryptor(cipherBytes, iv);
			}

			base.curveParameters.SetKey(shaBytes);
		}
		#endregion

		#region Ed25519Sign
		/// <summary>
		/// Signs the message bytes directly: 32-byte keys give 64-byte signatures and 57-byte keys
		/// 114-byte ones, and the public and secret key lengths must match.
		/// </summary>
		public byte[] SignEdDsaManaged(byte[] p) {
			if (edPrivateKey == null || state.Buffer == null || edPrivateKey.Length != state.Buffer.Length) {
				throw new CryptographicException("Bad key material.");
			}

			byte[] sig;
			if (edPrivateKey.Length == 32) {
				sig = new byte[64];
				// With raw encoding the prehash variant runs with the context bytes; otherwise a
				// non-empty context selects the context variant and an empty one the plain
				// detached form.
				if (useRawEncoding) {
					DigitalSignature.SignPrehashWithContext(p, 0, p.Length, true, base.generatorBytes, state.Buffer, edPrivateKey, sig);
				} else {
					if (base.generatorBytes != null && base.generatorBytes.Length != 0) {
						DigitalSignature.SignWithContext(p, 0, p.Length, base.generatorBytes, state.Buffer, edPrivateKey, sig);
					} else {
						DigitalSignature.SignDetached(p, 0, p.Length, state.Buffer, edPrivateKey, sig);
					}
				}
			} else if (edPrivateKey.Length == 57) {
				sig = new byte[114];
				// The 57-byte path always passes the context, empty or not.
				if (useRawEncoding) {
					DigitalSignature.InternalSignPrehash(p, 0, p.Length, true, base.generatorBytes, state.Buffer, edPrivateKey, sig);
				} else {
					DigitalSignature.InternalSign(p, 0, p.Length, base.generatorBytes, state.Buffer, edPrivateKey, sig);
				}
			} else {
				throw new CryptographicException("Bad key material.");
			}

			return sig;
		}

		/// <summary>
		/// Returns false rather than throwing for a wrong curve id, a missing or mis-sized public
		/// key, or a signature that is not 64 or 114 bytes; c must not be null.
		/// </summary>
		public bool VerifyEdDsa(byte[] I, byte[] c) {
			if (keySizeBits == HashIdSha512) {
				if (state.Buffer == null || state.Buffer.Length != 32) {
					return false;
				}
			} else if (keySizeBits == HashIdMd2) {
				if (state.Buffer == null || state.Buffer.Length != 57) {
					return false;
				}
			} else {
				return false;
			}

			bool Uf;
			if (state.Buffer.Length == 32) {
				// Verify
				if (c.Length != 64) {
					Uf = false;
				} else if (useRawEncoding) {
					Uf = DigitalSignature.VerifyWithContext(I, 0, I.Length, true, base.generatorBytes, state.Buffer, c);
				} else if (base.generatorBytes != null && base.generatorBytes.Length != 0) {
					Uf = DigitalSignature.VerifyMessage(I, 0, I.Length, base.generatorBytes, state.Buffer, c);
				} else {
					Uf = DigitalSignature.VerifyDetached(I, 0, I.Length, state.Buffer, c);
				}
			} else if (state.Buffer.Length == 57) {
				if (c.Length != 114) {
					Uf = false;
				} else if (useRawEncoding) {
					Uf = DigitalSignature.InternalVerifyPrehash(I, 0, I.Length, true, base.generatorBytes, state.Buffer, c);
				} else {
					Uf = DigitalSignature.InternalVerify(I, 0, I.Length, base.generatorBytes, state.Buffer, c);
				}
			} else {
				Uf = false;
			}

			return Uf;
		}


		private bool IsEdwardsCurve() {
			return keySizeBits == HashIdMd2 || keySizeBits == HashIdSha512;
		}
		#endregion

		/// <summary>
		/// Finishes the running HMAC: adds E when present, then with Q set an 8-byte field from
		/// BufferHelper.hE of E's bit length computed as a long (a 16-byte key gives 128) or eight
		/// zero bytes when E is null, then finalizes and returns the tag; the ciphertext must
		/// already be in the MAC.
		/// </summary>
		static private byte[] ComputeMac(HmacAlgorithmBase j, byte[] E, bool Q) {
			if (E != null) {
				CacheEntry4.TransformBlocks<HashAlgorithm>(j, E, 0, E.Length, E, 0, '˪', 665);
			}

			if (Q) {
				byte[] bits;

				// Append the key length in bits as a 64bit number
				if (E != null) {
					long rc4128 = E.Length * 8L;
					bits = BufferHelper.hE(rc4128, 8);
				} else {
					bits = new byte[8];
				}

				CacheEntry4.TransformBlocks<HashAlgorithm>(j, bits, 0, bits.Length, bits, 0, 'Ǻ', 393);
			}

			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(j, EmptyBytes, 0, 0, 348, 302);
			return CryptoHelper.GetHashValue(j);
		}

		/// <summary>
		/// Expands Z into Y bytes, hashing Z || counter || G per block; with u hash bytes there are
		/// ceil(Y / u) blocks, e.g. Y = 48 with SHA1 (u = 20) gives (47 / 20) + 1 = 3 blocks with
		/// counters 1, 2, 3 writing 20, 20 and 8 bytes; with CounterFromZero the last index drops
		/// to 2 and counters 0, 1, 2 produce the three blocks.
		/// </summary>
		static private byte[] DeriveKeyMaterial(byte[] Z, byte[] G, HashAlgorithm K, int Y, int hashSize) {
			int u = CryptoHelper.GetHashSize (K) / 8;
			int Z290 = (Y - 1) / u + 1;
			int offset;

			if (hashSize == CounterFromZero) {
				offset = 0;
				--Z290;
			} else {
				offset = 1;
			}

			if (G == null) {
				G = EmptyBytes;
			}

			byte[] xss = new byte[Y];
			int Z283 = 0;

			// Generate content
			while (offset <= Z290) {
				byte[] qOffset = BufferHelper.F(offset, 4);

				// The digest is reset per block so each block depends only on Z, its counter and
				// G.
				HashDigestField.InitializeHash<HashAlgorithm>(K, 286, 'Ń');
				CacheEntry4.TransformBlocks<HashAlgorithm>(K, Z, 0, Z.Length, Z, 0, 'Ĩ', 347);
				CacheEntry4.TransformBlocks<HashAlgorithm>(K, qOffset, 0, qOffset.Length, qOffset, 0, 'Ȋ', 633);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(K, G, 0, G.Length, 666, 744);
				byte[] Z270 = CryptoHelper.GetHashValue(K);
				// The last block copies only Y - Z283 bytes of its digest.
				if (offset == Z290) {
					// The final block fills the rest
					ArrayCopier.s<Array, Array>(Z270, 0, xss, Z283, Y - Z283, 'Ü', 208);
				} else {
					ArrayCopier.s<Array, Array>(Z270, 0, xss, Z283, u, 'ͷ', 891);
				}

				Z283 += u;
				++offset;
			}

			return xss;
		}

		// Convert a DER signature into the concatenated form
		protected static byte[] ConcatSignatureParts(byte[] p, int num) {
			KeyMaterial clS = new KeyMaterial ();
			// Input that does not parse as DER comes back unchanged; otherwise r and s are each
			// brought to CurveByteLength(num), so a 31-byte r for P-256 is left-padded to 32.
			bool q = CryptoHelper.TryReadDerIntegers (p, clS);
			if (!q) {
				return p;
			}

			int q8 = CurveByteLength(num);
			clS.KeyBytes = PadToLength(clS.KeyBytes, q8);
			clS.IvBytes = PadToLength(clS.IvBytes, q8);
			byte[] havoc = new byte[clS.KeyBytes.Length + clS.IvBytes.Length];
			ArrayCopier.s<Array, Array>(clS.KeyBytes, 0, havoc, 0, clS.KeyBytes.Length, '\u0002', 14);
			ArrayCopier.s<Array, Array>(clS.IvBytes, 0, havoc, clS.KeyBytes.Length, clS.IvBytes.Length, '\u0088', 132);
			return havoc;
		}

		/// <summary>
		/// Splits a raw signature into equal halves r and s and DER-encodes them, so a 64-byte
		/// P-256 signature gives two 32-byte integers.
		/// </summary>
		protected static byte[] ConvertFromIeee(byte[] p) {
			byte[] N36 = new byte[p.Length / 2];
			byte[] p37 = new byte[N36.Length];
			ArrayCopier.s<Array, Array>(p, 0, N36, 0, N36.Length, 'ħ', 299);
			ArrayCopier.s<Array, Array>(p, N36.Length, p37, 0, p37.Length, 'ƴ', 440);

			return CryptoHelper.EncodeDerIntegers (N36, p37);
		}

		/// <summary>
		/// Checks a key against curve flia, where N31 is the private scalar and t32 and s33 are the
		/// public x and y; with no scalar both coordinates are required, present coordinates must
		/// pass two checks chosen by the field format, and a present scalar must be below the order
		/// and, when coordinates are given, produce matching values from the generator.
		/// </summary>
		static public bool VerifyCurvePoint(EcCurve3 flia, byte[] N31, byte[] t32, byte[] s33) {
			int ra = t32 == null ? 0 : t32.Length;
			int L32 = s33 == null ? 0 : s33.Length;
			int X31 = N31 == null ? 0 : N31.Length;
			if (X31 == 0 && (ra == 0 || L32 == 0)) {
				return false;
			}

			BigNumber2 a = new BigNumber2();
			BigNumber2 b = new BigNumber2();
			BigNumber2 cs = new BigNumber2();
			BigNumber2 gx = new BigNumber2();
			BigNumber2 gy = new BigNumber2();
			BigNumber2 w1 = new BigNumber2();
			BigNumber2 w2 = new BigNumber2();
			BigNumber2 n = new BigNumber2();
			BigNumber2 dA = new BigNumber2();
			BigNumber2 qx = new BigNumber2();
			BigNumber2 qy = new BigNumber2();

			BigNumber2.ReadBytes (flia.EncodedPoint, 0, flia.EncodedPoint.Length, cs);
			BigNumber2.ReadBytes (flia.Order, 0, flia.Order.Length, n);
			EcCurve3.LoadFieldElement (flia.CoefficientA, cs, ref a);
			EcCurve3.LoadFieldElement (flia.CoefficientB, cs, ref b);
			EcCurve3.LoadFieldElement (flia.GeneratorX, cs, ref gx);
			EcCurve3.LoadFieldElement (flia.GeneratorY, cs, ref gy);

			if (ra > 0) {
				EcCurve3.LoadFieldElement (t32, cs, ref qx);
			}

			if (L32 > 0) {
				EcCurve3.LoadFieldElement (s33, cs, ref qy);
			}

			if (X31 > 0) {
				BigNumber2.ReadBytes (N31, 0, N31.Length, dA);
			}

			bool Pb = false;
			if (ra > 0 && L32 > 0) {
				if (flia.Format == FieldTypePrime) {
					// Both coordinates must make the format-specific check against the prime cs
					// return -1 before the second check runs.
					Pb = (EcPointMath.i (qx, cs, cs) == -1 && EcPointMath.i (qy, cs, cs) == -1);
				} else {
					Pb = (EcPointMath.U (qx, cs, cs) == -1 && EcPointMath.U (qy, cs, cs) == -1);
				}

				if (!Pb) {
					return false;
				}

				if (flia.Format == FieldTypePrime) {
					Pb = EcPointMath.O (qx, qy, a, b, cs, flia.FieldType);
				} else {
					Pb = EcPointMath.I (qx, qy, a, b, cs, flia.FieldType);
				}

				if (Pb == false) {
					return false;
				}
			}

			if (X31 > 0) {
				// Check if the private key is below the order
				Pb = BigNumber2.IsGreater (n, dA);
				if (Pb == false) {
					return false;
				}

				// With only a scalar and no coordinates, the order test alone decides the result.
				if (ra > 0 && L32 > 0) {
					if (flia.Format == FieldTypePrime) {
						EcPointMath.O (gx, gy, cs, a, dA, flia.FieldType, ref w1, ref w2);
						Pb = EcPointMath.i (qx, w1, cs) == 0 && EcPointMath.i (qy, w2, cs) == 0;
					} else {
						EcPointMath.d (gx, gy, a, b, cs, dA, flia.FieldType, ref w1, ref w2);
						Pb = EcPointMath.U (qx, w1, cs) == 0 && EcPointMath.U (qy, w2, cs) == 0;
					}
				}
			}

			return Pb;
		}


		#region Constants
		/// <summary>Object identifier (OID) of the ECC public key object</summary>
		public static string EcPublicKeyOid = "1.2.840.10045.2.1";
		public static string CurveP256Oid = "1.2.840.10045.3.1.7";
		public static string CurveP384Oid = "1.3.132.0.34";
		public static string CurveP521Oid = "1.3.132.0.35";
		public static string EdwardsCurveOidA = "1.3.6.1.4.1.11591.15.1";
		public static string EdwardsCurveOidB = "1.3.6.1.4.1.11591.15.2";
		/// <summary>
		/// KDF names handed to NCryptDeriveKey and compared in DeriveKeyNative to choose the buffer
		/// layout.
		/// </summary>
		public static string KdfHash = "HASH";
		public static string KdfHmac = "HMAC";
		public static string KdfTlsPrf = "TLS_PRF";
		public static string KdfConcat = "SP800_56A_CONCAT";
		/// <summary>
		/// These values go into NCryptBuffer.BufferType in the two native derive methods.
		/// </summary>
		public static int KdfParamHashAlgorithm = 0;
		public static int KdfParamHmac = 1;
		public static int KdfParamLabel = 2;
		public static int KdfParamSeed = 3;
		public static int KdfParamSharedInfo = 4;
		public static int KdfParamSalt = 5;
		public static int KdfParamPartyU = 8;
		public static int KdfParamPartyV = 9;
		public static int KdfParamAlgorithmId = 10;
		public static int KdfParamEntropy = 11;
		public static int KdfParamPrivateInfo = 12;
		#endregion

		private static string AlgorithmP256 = "ECDSA_P256";
		private static string AlgorithmP384 = "ECDSA_P384";
		private static string AlgorithmP521 = "ECDSA_P521";
		private static string KeyStorageProvider = "Microsoft Software Key Storage Provider";
		/// <summary>
		/// Encoded by AsnInteger.GetIntegerBytes and set as the "Export Policy" property in
		/// GenerateKeyNative.
		/// </summary>
		private static int ExportPolicyFlags = 2;
		/// <summary>
		/// Shared zero-length array returned by several methods, so callers receive the same
		/// instance.
		/// </summary>
		private static byte[] EmptyBytes = new byte[0];

		/// <summary>
		/// Marshaled as is inside a pinned array, so the field order and types form the native
		/// layout: size, type, then pointer.
		/// </summary>
		internal struct NCryptBuffer {
			public int BufferSize;
			public int BufferType;
			public IntPtr BufferPointer;
		}

		/// <summary>
		/// Descriptor that points at the pinned NCryptBuffer array; BufferCount is the number of
		/// entries native code reads from it.
		/// </summary>
		internal struct NCryptBufferDesc {
			public int Version;
			public int BufferCount;
			public IntPtr Buffers;
		}
	}
}
