/*
 * Provides elliptic-curve keys for curve indices 0–2 and EdDSA keys for indices 3–4, with signing,
 * verification, key agreement through several KDFs, and streaming encrypt-then-MAC encryption.
 * Each public operation first checks the curve index in context.Offset. EdDSA work goes to
 * EdDsaEngine. Other curves go either to CNG through the ncrypt.dll imports or to the in-process
 * BigNumber/ScalarMath code, chosen by useCng. Key material lives in instance fields and is
 * created lazily by ExportKey or loaded by an import method. Streaming calls keep pending bytes
 * between calls, so encryption must end with FinalizeEncrypt and decryption must run
 * EnsureCipherReady, TransformDecrypt, then FinalizeDecrypt.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec {

    internal sealed partial class EcMath : AgreementBase {

        #region Constants

        /// <summary>
        /// Curve indices stored in context.Offset by SetCurveType. Values 0–2 select EcCurveData
        /// curves and CNG algorithm names, while 3 and 4 route every operation to EdDsaEngine. The
        /// same numbers index CurveOid and CurveByteLength.
        /// </summary>
        public const int CurveUnknown = -1;
        public const int CurveP256 = 0;
        public const int CurveP384 = 1;
        public const int CurveP521 = 2;
        public const int CurveEd25519 = 3;
        public const int CurveEd448 = 4;
        /// <summary>
        /// Values for the hashAlgorithm argument of DeriveTlsKey: 0–6 pick a plain hash, 7–11 an
        /// HMAC keyed with the caller's key, and 12 the TLS PRF. getHashAlgorithmCNG and
        /// CreateKdfHash translate these values to algorithm names.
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
        public const int KdfRaw = 13;
        /// <summary>
        /// Values for SetKeyUsage; DeriveKdf starts its big-endian round counter at 0 or at 1
        /// according to this choice.
        /// </summary>
        public const int KdfCounterStartZero = 0;
        public const int KdfCounterStartOne = 1;
        public const int OptionEnabled = 1;
        public const int FlagEnabled = 1;
        /// <summary>
        /// Values for SetHashAlgorithm, in the order InitCipher uses to pick the KDF digest: SHA-1,
        /// SHA-224, SHA-256, SHA-384, SHA-512.
        /// </summary>
        public const int KeyHashSha1 = 0;
        public const int KeyHashSha224 = 1;
        public const int KeyHashSha256 = 2;
        public const int KeyHashSha384 = 3;
        public const int KeyHashSha512 = 4;
        /// <summary>
        /// Values for SetHmacAlgorithm; InitCipher maps 0–4 to HMAC over the matching SHA digest
        /// and any other value to HMAC-RIPEMD160.
        /// </summary>
        public const int HmacSha1 = 0;
        public const int HmacSha224 = 1;
        public const int HmacSha256 = 2;
        public const int HmacSha384 = 3;
        public const int HmacSha512 = 4;
        public const int HmacRipemd160 = 5;
        /// <summary>
        /// Values for SetEncryptionAlgorithm: 0 gives Triple DES and 1 gives AES, both in CBC mode,
        /// as built in InitCipher.
        /// </summary>
        public const int EncryptionTripleDes = 0;
        public const int EncryptionAes = 1;
        /// <summary>
        /// Order in which InitCipher cuts the derived key stream, read from Oi: cipher key then MAC
        /// key, or MAC key then cipher key.
        /// </summary>
        public const int KeyOrderCipherFirst = 0;
        public const int KeyOrderMacFirst = 1;

        /// <summary>
        /// Curve OID strings, compared case-insensitively by IsKnownCurveOid and CurveOidIndex.
        /// Their order matches the curve indices 0–4 returned by CurveOidIndex and accepted by
        /// CurveOid.
        /// </summary>
        public static string OidEcPublicKey = "1.2.840.10045.2.1";
        public static string OidP256 = "1.2.840.10045.3.1.7";
        public static string OidP384 = "1.3.132.0.34";
        public static string OidP521 = "1.3.132.0.35";
        public static string OidEcdsaP256Alt = "1.3.6.1.4.1.11591.15.1";
        public static string OidEcdsaP384Alt = "1.3.6.1.4.1.11591.15.2";
        /// <summary>
        /// KDF names passed as the pwszKDF argument of NCryptDeriveKey. DeriveKeyCng chooses among
        /// the first three, and DeriveConcatCng always uses the last.
        /// </summary>
        public static string HashLabel = "HASH";
        public static string HmacLabel = "HMAC";
        public static string TlsPrfLabel = "TLS_PRF";
        public static string Sp800Label = "SP800_56A_CONCAT";
        /// <summary>
        /// BufferType codes written into BufferEntry records when the NCryptDeriveKey parameter
        /// list is built.
        /// </summary>
        public static int KdfHashAlgorithm = 0;
        public static int KdfSecretPrepend = 1;
        public static int KdfSecretAppend = 2;
        public static int KdfHmacKey = 3;
        public static int KdfTlsPrfLabel = 4;
        public static int KdfTlsPrfSeed = 5;
        public static int KdfAlgorithmId = 8;
        public static int KdfPartyUInfo = 9;
        public static int KdfPartyVInfo = 10;
        public static int KdfSuppPubInfo = 11;
        public static int KdfSuppPrivInfo = 12;
        /// <summary>
        /// Algorithm names passed to NCryptCreatePersistedKey by GenerateKeyCng, selected from the
        /// curve index by NCryptGetECCCurveName.
        /// </summary>
        private static string CurveNameP256 = "ECDSA_P256";
        private static string CurveNameP384 = "ECDSA_P384";
        private static string CurveNameP521 = "ECDSA_P521";
        /// <summary>
        /// Key storage provider opened by OpenStorageProvider for every CNG operation in this
        /// class.
        /// </summary>
        private static string ProviderName = "Microsoft Software Key Storage Provider";
        /// <summary>
        /// Written as the four-byte "Export Policy" property before a generated key is finalized;
        /// GenerateKeyCng then reads the private blob back with NCryptExportKey.
        /// </summary>
        private static int ExportPolicyFlag = 2;
        /// <summary>
        /// Shared zero-length array returned for empty results and used in place of null label,
        /// seed, info and pending inputs.
        /// </summary>
        private static byte[] EmptyBytes = new byte[0];

        #endregion

        #region Private fields

        /// <summary>
        /// Native CNG entry points. Each returns a status code. Callers treat any nonzero value as
        /// failure and pass it to NCryptThrowError, except signature verification, which turns it
        /// into false.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptOpenStorageProvider(out IntPtr hProvider, string pszProviderName, int dwFlags);

        /// <summary>
        /// Used only by GenerateKeyCng, to set the export policy on a key that has not yet been
        /// finalized.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSetProperty(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);

        /// <summary>
        /// GenerateKeyCng sets the export property first and then calls this, so the property is in
        /// place when the key is completed.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptFinalizeKey(IntPtr hKey, int dwFlags);

        /// <summary>
        /// Called twice by SignHashCng: first with a null output buffer to learn the signature
        /// size, then with a buffer of that size.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, byte[] pbHashValue, int cbHashValue, byte[] pbSignature, int cbSignature, out int pcbResult, int dwFlags);

        /// <summary>
        /// Imports the blobs built by BuildCngBlob, as either ECCPRIVATEBLOB or ECCPUBLICBLOB
        /// depending on the caller's isPrivate flag.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out IntPtr phKey, byte[] pbData, int cbData, int dwFlags);

        /// <summary>
        /// Produces the secret handle that DeriveKeyCng and DeriveConcatCng feed to
        /// NCryptDeriveKey; the caller owns and releases that handle.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, out IntPtr phSecret, int dwFlags);

        /// <summary>
        /// The parameter list is passed by reference and points at the pinned BufferEntry array, so
        /// that array stays pinned until both derive calls have returned.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptDeriveKey(IntPtr hSharedSecret, string pwszKDF, ref BufferDescriptor pParameterList, byte[] pbDerivedKey, int cbDerivedKey, out int pcbResult, int dwFlags);

        /// <summary>
        /// Wrapped by NCryptRelease, which skips zero handles and zeroes the caller's copy after
        /// freeing.
        /// </summary>
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        private static extern uint NCryptFreeObject(IntPtr hObject);

        /// <summary>
        /// Scalar of the key pair for curves 0–2. It is null when only a public key is loaded, and
        /// SignHash and ValidateAgreementKeys then refuse to work.
        /// </summary>
        private byte[] privateKey;
        /// <summary>
        /// First public coordinate, always paired with base.D when the key is exported, imported,
        /// encoded or verified. A null value makes ExportKey generate a new key.
        /// </summary>
        private byte[] publicX;
        /// <summary>
        /// Selects the CNG path instead of the software BigNumber path for key generation, signing,
        /// verification and derivation on curves 0–2. It is true after construction.
        /// </summary>
        private bool useCng;
        /// <summary>
        /// Set by SetTruncatedHash. InitCipher passes it as the useCofactor argument of
        /// ComputeAgreement when deriving the encryption secret.
        /// </summary>
        private bool cofactorMode;
        /// <summary>
        /// Set by SetIv. InitCipher passes it as the info input of DeriveKdf when deriving the
        /// cipher and MAC keys.
        /// </summary>
        private byte[] sharedInfo;
        /// <summary>
        /// Symmetric encryptor or decryptor created by InitCipher. It is null before the first
        /// encryption and again after FinalizeEncrypt.
        /// </summary>
        private ICryptoTransform cipherTransform;
        /// <summary>
        /// Holds settings and streaming state, with members used as follows. Offset is the curve
        /// index, BlockSize the KDF hash choice, FeedbackSize the cipher choice, and IsFinalBlock
        /// the header-and-length option. Done is the prehash flag, Buffer the EdDSA secret,
        /// InitVector the pending bytes, KeyMaterial the MAC, and Transform the curve data.
        /// </summary>
        private CipherContext context;

        #endregion

        #region Public methods

        /// <summary>
        /// Maps curve indices 0–2 to the predefined EcCurveData instances; EdDSA indices and any
        /// other value yield null.
        /// </summary>
        public static EcCurveData CurveFromIndex(int index) {
            return index == 0 ? EcCurveData.Secp256r1 : index == 1 ? EcCurveData.Secp384r1 : index == 2 ? EcCurveData.Secp521r1 : null;
        }

        /// <summary>
        /// Identifies a curve by comparing all six domain parameters with each predefined curve in
        /// turn. It returns the first index whose parameters all match, or -1. Because comparison
        /// goes through equalByteArrays, parameters that differ only by leading zero bytes still
        /// match.
        /// </summary>
        public static int CurveIndex(EcCurveData curveParameters) {
            if (equalByteArrays(curveParameters.Prime, EcCurveData.Secp256r1.Prime) &&
                equalByteArrays(curveParameters.CoefficientA, EcCurveData.Secp256r1.CoefficientA) &&
                equalByteArrays(curveParameters.CoefficientB, EcCurveData.Secp256r1.CoefficientB) &&
                equalByteArrays(curveParameters.GeneratorX, EcCurveData.Secp256r1.GeneratorX) &&
                equalByteArrays(curveParameters.GeneratorY, EcCurveData.Secp256r1.GeneratorY) &&
                equalByteArrays(curveParameters.Order, EcCurveData.Secp256r1.Order))
                return 0;
            if (equalByteArrays(curveParameters.Prime, EcCurveData.Secp384r1.Prime) &&
                equalByteArrays(curveParameters.CoefficientA, EcCurveData.Secp384r1.CoefficientA) &&
                equalByteArrays(curveParameters.CoefficientB, EcCurveData.Secp384r1.CoefficientB) &&
                equalByteArrays(curveParameters.GeneratorX, EcCurveData.Secp384r1.GeneratorX) &&
                equalByteArrays(curveParameters.GeneratorY, EcCurveData.Secp384r1.GeneratorY) &&
                equalByteArrays(curveParameters.Order, EcCurveData.Secp384r1.Order))
                return 1;
            if (equalByteArrays(curveParameters.Prime, EcCurveData.Secp521r1.Prime) &&
                equalByteArrays(curveParameters.CoefficientA, EcCurveData.Secp521r1.CoefficientA) &&
                equalByteArrays(curveParameters.CoefficientB, EcCurveData.Secp521r1.CoefficientB) &&
                equalByteArrays(curveParameters.GeneratorX, EcCurveData.Secp521r1.GeneratorX) &&
                equalByteArrays(curveParameters.GeneratorY, EcCurveData.Secp521r1.GeneratorY) &&
                equalByteArrays(curveParameters.Order, EcCurveData.Secp521r1.Order))
                return 2;
            return -1;
        }

        /// <summary>
        /// Reference-equal arrays, including two nulls, match at once, and a single null never
        /// matches. Otherwise both arrays go through CryptoBridge.StripLeadingZero before
        /// ByteBuffer3.j compares them.
        /// </summary>
        private static bool equalByteArrays(byte[] f, byte[] s) {
            if (f == s)
                return true;
            if (f == null || s == null)
                return false;
            return ByteBuffer3.j(CryptoBridge.StripLeadingZero(f), CryptoBridge.StripLeadingZero(s));
        }

        /// <summary>
        /// Case-insensitive match against the five curve OIDs. It returns true exactly when
        /// CurveOidIndex would return something other than -1.
        /// </summary>
        public static bool IsKnownCurveOid(string oid) {
            return TextCodec3.EqualsIgnoreCase(oid, OidP256) || TextCodec3.EqualsIgnoreCase(oid, OidP384) || TextCodec3.EqualsIgnoreCase(oid, OidP521) ||
                TextCodec3.EqualsIgnoreCase(oid, OidEcdsaP256Alt) || TextCodec3.EqualsIgnoreCase(oid, OidEcdsaP384Alt);
        }

        /// <summary>
        /// Returns the curve index for an OID, checking the three named curves and then the two
        /// alternative OIDs. Returns -1 when none matches.
        /// </summary>
        public static int CurveOidIndex(string oid) {
            if (TextCodec3.EqualsIgnoreCase(oid, OidP256)) return 0;
            if (TextCodec3.EqualsIgnoreCase(oid, OidP384)) return 1;
            if (TextCodec3.EqualsIgnoreCase(oid, OidP521)) return 2;
            if (TextCodec3.EqualsIgnoreCase(oid, OidEcdsaP256Alt)) return 3;
            if (TextCodec3.EqualsIgnoreCase(oid, OidEcdsaP384Alt)) return 4;
            return -1;
        }

        /// <summary>
        /// Inverse of CurveOidIndex for indices 0–4; any other index gives an empty string.
        /// </summary>
        public static string CurveOid(int curveId) {
            return curveId == 0 ? OidP256 : curveId == 1 ? OidP384 : curveId == 2 ? OidP521 :
                curveId == 3 ? OidEcdsaP256Alt : curveId == 4 ? OidEcdsaP384Alt : "";
        }

        /// <summary>
        /// Byte length of one coordinate or scalar for each curve index: 32, 48, 66, 32 and 57 for
        /// indices 0–4, and -1 otherwise. BuildCngBlob, NormalizeSignature and the raw signature
        /// split in VerifyHashSoftware all size fields from it.
        /// </summary>
        public static int CurveByteLength(int curveId) {
            return curveId == 0 ? 32 : curveId == 1 ? 48 : curveId == 2 ? 66 :
                curveId == 3 ? 32 : curveId == 4 ? 57 : -1;
        }

        /// <summary>
        /// Builds 0x04 || x || y with no padding, so the caller must supply coordinates already at
        /// the curve's fixed width. For example, two 32-byte coordinates give a 65-byte point. A
        /// request for compressed form is rejected.
        /// </summary>
        public static byte[] BuildUncompressedPoint(bool compressedPoint, byte[] x, byte[] y) {
            byte[] ret = new byte[x.Length + y.Length + 1];
            if (compressedPoint)
                throw new OpmlException("Unsupported compressed point.");
            ret[0] = (byte)4;
            Buffer.BlockCopy(x, 0, ret, 1, x.Length);
            Buffer.BlockCopy(y, 0, ret, 1 + x.Length, y.Length);
            return ret;
        }

        /// <summary>
        /// Accepts an optional leading 0x00 before the 0x04 marker and copies two equal halves into
        /// x and y, which the caller must have allocated. The half length comes from the whole
        /// array. A 65-byte point gives (65 - 1) / 2 = 32, and a 66-byte point with the extra zero
        /// also gives 65 / 2 = 32 through integer division.
        /// </summary>
        public static void SplitUncompressedPoint(byte[] point, ref byte[] x, ref byte[] y) {
            int pointStart = 0;
            int l;
            if (point[0] == 0x00)
                pointStart++;
            if (point[pointStart] == 0x04) {
                l = (point.Length - 1) / 2;
                Buffer.BlockCopy(point, pointStart + 1, x, 0, l);
                Buffer.BlockCopy(point, pointStart + 1 + l, y, 0, l);
            }
            else {
                throw new OpmlException("Unsupported compressed point.");
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Starts with no key, CNG enabled, PKCS7 padding, option value 0 for hash, HMAC, cipher,
        /// counter mode and key order, and an empty base.V. base.O starts true, which keeps
        /// signatures as raw r || s.
        /// </summary>
        public EcMath() {
            context = new CipherContext();
            privateKey = null;
            publicX = null;
            base.D = null;
            context.Transform = null;
            base.O = true;
            base.y = false;
            base.t = false;
            context.BlockSize = 0;
            OO = 0;
            context.FeedbackSize = 0;
            context.PaddingMode = PaddingMode.PKCS7;
            Or = 0;
            cofactorMode = false;
            context.IsFinalBlock = false;
            Oi = 0;
            context.Buffer = null;
            base.x = null;
            context.Done = false;
            base.V = EmptyBytes;
            context.Offset = 0;
            useCng = true;
        }

        #endregion

        #region Public properties

        public void SetUseCng(bool z) {
            this.useCng = z;
        }

        public bool GetUseCng() {
            return this.useCng;
        }

        /// <summary>
        /// base.O also decides the signature format. True keeps raw r || s output; false makes
        /// SignHashCng and SignHashSoftware DER-encode the result.
        /// </summary>
        public void SetExportable(bool z) {
            base.O = z;
        }

        /// <summary>
        /// base.y makes checkCurveParameters verify the stored key pair before software operations.
        /// It is also passed to EdDsaEngine.VerifyMixedKeys when an EdDSA key is imported.
        /// </summary>
        public void SetPersisted(bool z) {
            base.y = z;
        }

        public bool GetPersisted() {
            return base.y;
        }

        /// <summary>
        /// Stored in Or and passed to DeriveKdf as counterMode: 0 starts the counter at zero, and
        /// any other value starts it at one.
        /// </summary>
        public void SetKeyUsage(int z) {
            Or = z;
        }

        /// <summary>
        /// Sets cofactorMode. InitCipher passes it to ComputeAgreement, which then multiplies the
        /// private scalar by the curve cofactor before the point calculation.
        /// </summary>
        public void SetTruncatedHash(bool z) {
            cofactorMode = z;
        }

        /// <summary>
        /// Accepts 0–4 and stores the value in context.BlockSize, where InitCipher reads it to
        /// choose the KDF hash.
        /// </summary>
        public void SetHashAlgorithm(int z) {
            if (!((0 <= z) && (z <= 4)))
                throw new CryptographicException("Invalid hash algorithm");
            this.context.BlockSize = z;
        }

        /// <summary>
        /// Accepts 0–5 and stores the value in OO, which InitCipher uses to choose the HMAC for
        /// encrypt-then-MAC.
        /// </summary>
        public void SetHmacAlgorithm(int z) {
            if (!((0 <= z) && (z <= 5))) {
                throw new CryptographicException("Invalid HMAC algorithm");
            }
            OO = z;
        }

        /// <summary>
        /// Accepts 0 for Triple DES or 1 for AES, and stores the value in context.FeedbackSize for
        /// InitCipher.
        /// </summary>
        public void SetEncryptionAlgorithm(int z) {
            if (!((0 <= z) && (z <= 1))) {
                throw new CryptographicException("Invalid encryption algorithm");
            }
            context.FeedbackSize = z;
        }

        /// <summary>
        /// When non-empty, base.m becomes the cipher IV in InitCipher; otherwise a zero-filled
        /// array is used.
        /// </summary>
        public void SetNonce(byte[] z) {
            base.m = z;
        }

        /// <summary>
        /// Stored in sharedInfo, the info input appended to every DeriveKdf round.
        /// </summary>
        public void SetIv(byte[] z) {
            sharedInfo = z;
        }

        /// <summary>
        /// ComputeMac feeds base.b into the MAC after the ciphertext, on both encryption and
        /// decryption, so both sides must set the same value.
        /// </summary>
        public void SetLabel(byte[] z) {
            base.b = z;
        }

        /// <summary>
        /// Stored in context.IsFinalBlock. When true, InitCipher prefixes the encoded ephemeral
        /// point to the shared secret, and ComputeMac appends the label's bit length.
        /// </summary>
        public void SetUseCofactor(bool z) {
            this.context.IsFinalBlock = z;
        }

        /// <summary>
        /// Sets the curve index 0–4 that every operation consults, so set it before generating or
        /// importing a key.
        /// </summary>
        public void SetCurveType(int z) {
            this.context.Offset = z;
        }

        public int GetCurveType() {
            return this.context.Offset;
        }

        /// <summary>
        /// context.Done selects the prehashed EdDSA variants in ComputeSharedSecret and
        /// VerifyWithPoint.
        /// </summary>
        public bool GetKeyFlag() { 
            return this.context.Done;
        }

        public void SetKeyFlag(bool z) {
            this.context.Done = z;
        }

        /// <summary>
        /// base.V is passed to every EdDSA sign and verify call. For 32-byte keys, an empty array
        /// selects the plain variant.
        /// </summary>
        public byte[] GetPublicBlob()
        {
            return base.V;
        }

        public void SetPublicBlob(byte[] z)
        {
            base.V = z;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the current key, creating one first if none exists. EdDSA curves delegate to
        /// BuildKeyBlob. For curves 0–2, a missing publicX triggers generation: GenerateKeyCng
        /// fills the fields through ImportCngBlob, or generateKeyPair does so in software. The
        /// returned object shares the stored arrays rather than copying them, and carries the
        /// scalar in j only when includePrivate is true.
        /// </summary>
        public override CertificateInfo2 ExportKey(bool includePrivate) {
            CertificateInfo2 thisObject;
            if (context.Offset == 3 || context.Offset == 4) {
                thisObject = BuildKeyBlob(includePrivate);
            }
            else {
                if (publicX == null) {
                    if (useCng) {
                        GenerateKeyCng();
                    }
                    else {
                        // Software generation uses a fresh object whose S carries the curve index.
                        // generateKeyPair loads the curve data into F, which is kept in
                        // context.Transform for later software operations.
                        CertificateInfo2 thisKeyMaterial = new CertificateInfo2();
                        thisKeyMaterial.S = context.Offset;
                        generateKeyPair(thisKeyMaterial);
                        publicX = thisKeyMaterial.W;
                        base.D = thisKeyMaterial.i;
                        privateKey = thisKeyMaterial.j;
                        context.Transform = thisKeyMaterial.F;
                    }
                }

                CertificateInfo2 thatKeyMaterial = new CertificateInfo2();
                thatKeyMaterial.S = context.Offset;
                thatKeyMaterial.W = publicX;
                thatKeyMaterial.i = base.D;
                if (includePrivate) {
                    thatKeyMaterial.j = privateKey;
                }
                thisObject = thatKeyMaterial;
            }
            return thisObject;
        }

        /// <summary>
        /// Loads a key for the curve type already set. EdDSA material goes to ImportEdDsaKey.
        /// Otherwise both coordinates must be present and give a non-zero BigNumber2.a(). All
        /// arrays are copied, so later changes to z do not affect this object. A null j leaves a
        /// public-only key that can verify but cannot sign or agree.
        /// </summary>
        public override void ImportKey(CertificateInfo2 z)
        {
            if (context.Offset == 3 || context.Offset == 4) {
                ImportEdDsaKey(z);
            }
            else {
                if (!(z.W != null && new BigNumber2(1, z.W).a() != 0 && z.i != null && new BigNumber2(1, z.i).a() != 0))
                    throw new CryptographicException("Specified ECC parameters are invalid.");

                publicX = new byte[z.W.Length];
                Buffer.BlockCopy(z.W, 0, publicX, 0, publicX.Length);
                base.D = new byte[z.i.Length];
                Buffer.BlockCopy(z.i, 0, base.D, 0, base.D.Length);
                if (z.j != null) {
                    privateKey = new byte[z.j.Length];
                    Buffer.BlockCopy(z.j, 0, privateKey, 0, privateKey.Length);
                }
                else {
                    privateKey = null;
                }
                // The curve index and curve data are taken from z here, replacing the earlier
                // SetCurveType value that decided the EdDSA branch above.
                context.Offset = z.S;
                context.Transform = z.F;
            }
        }

        /// <summary>
        /// Returns EdDSA material for curve 3 (32-byte keys) or curve 4 (57-byte keys), filling
        /// gaps first. A missing base.x is derived from context.Buffer through
        /// EdDsaEngine.HashSecret. When both are missing, a new pair of the curve's size is
        /// generated. O always receives base.x; G receives context.Buffer only when b is true.
        /// </summary>
        public CertificateInfo2 BuildKeyBlob(bool b) {
            if (context.Offset != 3 && context.Offset != 4)
                throw new CryptographicException("Invalid Curve.");
            bool e = context.Offset == 3;
            if ((base.x == null) && (context.Buffer != null))
                base.x = EdDsaEngine.HashSecret(context.Buffer);
            else if (base.x == null && context.Buffer == null) {
                if (e) {
                    base.x = new byte[32];
                    context.Buffer = new byte[32];
                    EdDsaEngine.GenerateKeyPair(base.x, context.Buffer);
                }
                else {
                    base.x = new byte[57];
                    context.Buffer = new byte[57];
                    EdDsaEngine.GenerateCurveKeyPair(base.x, context.Buffer);
                }
            }

            var thisKeyMaterial = new CertificateInfo2();
            thisKeyMaterial.O = base.x;

            if (b) {
                thisKeyMaterial.G = context.Buffer;
            }
            return thisKeyMaterial;
        }

        /// <summary>
        /// EdDsaEngine.VerifyMixedKeys must accept the pair under base.y. Both halves are then
        /// stored by reference, and base.x is derived from the secret when only the secret was
        /// given. The curve index comes from base.x's length: 32 bytes gives 3, and any other
        /// length gives 4.
        /// </summary>
        public void ImportEdDsaKey(CertificateInfo2 z) {
            if (!EdDsaEngine.VerifyMixedKeys(z.O, z.G, base.y))
                throw new CryptographicException("Specified EdDSA parameters are invalid.");

            context.Buffer = z.G;
            base.x = z.O;
            if ((context.Buffer != null) && (base.x == null))
                base.x = EdDsaEngine.HashSecret(context.Buffer);
            context.Offset = (base.x.Length == 32 ? 3 : 4);
        }

        #region Hash

        /// <summary>
        /// Hashes bData with the given algorithm, named or supplied as an instance, and returns a
        /// signature over the digest from SignHash rather than the digest itself.
        /// </summary>
        public byte[] ComputeHash(byte[] bData, object halg) {
            var aHashAlgorithm = GetHashAlgorithm(halg);
            var bRet = SignHash(aHashAlgorithm.ComputeHash(bData));

            return bRet;
        }

        /// <summary>
        /// SHA-256 shortcut for ComputeHash; it also returns a signature.
        /// </summary>
        public byte[] HashDataSha256(byte[] bData) {
            HashAlgorithm hashAlgorithm = CryptoBridge.CreateHashAlgorithm("SHA256");
            return SignHash(hashAlgorithm.ComputeHash(bData));
        }

        /// <summary>
        /// Verifies a signature over the SHA-256 digest of bData through VerifyHash.
        /// </summary>
        public bool VerifyDataSha256(byte[] bData, byte[] bSignature) {
            HashAlgorithm hashAlgorithm = CryptoBridge.CreateHashAlgorithm("SHA256");
            return VerifyHash(hashAlgorithm.ComputeHash(bData), bSignature);
        }

        public bool VerifyWithHash(byte[] bData, byte[] bSignature, HashAlgorithm hashAlgorithm) {
            return VerifyHash(hashAlgorithm.ComputeHash(bData), bSignature);
        }

        /// <summary>
        /// EdDSA curves pass bHash straight to ComputeSharedSecret as the message, without the null
        /// checks below. Curves 0–2 need a full key pair and then go to CNG or the software path.
        /// Both paths produce the output format chosen by base.O.
        /// </summary>
        public byte[] SignHash(byte[] bHash) {
            byte[] bRet;
            if (IsEdDsaCurve()) {
                bRet = ComputeSharedSecret(bHash);
            }
            else {
                if (bHash == null)
                    throw new ArgumentNullException("rgbHash");
                if ((publicX == null) || (base.D == null))
                    throw new CryptographicException("ECC parameters not set.");
                if (privateKey == null)
                    throw new CryptographicException("Cannot sign without a private key.");
                if (useCng) {
                    bRet = SignHashCng(bHash);
                }
                else {
                    bRet = SignHashSoftware(bHash);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Mirrors SignHash. EdDSA checks go through VerifyWithPoint. Other curves require both
        /// inputs and a public key, and report a mismatch by returning false.
        /// </summary>
        public bool VerifyHash(byte[] bHash, byte[] bSignature) {
            bool bRet;
            if (IsEdDsaCurve()) {
                bRet = VerifyWithPoint(bHash, bSignature);
            }
            else {
                if (bHash == null)
                    throw new ArgumentNullException("rgbHash");
                if (bSignature == null)
                    throw new ArgumentNullException("rgbSignature");
                if ((publicX == null) || (base.D == null))
                    throw new CryptographicException("ECC parameters not set.");
                if (useCng) {
                    bRet = VerifyHashCng(bHash, bSignature);
                }
                else {
                    bRet = VerifyHashSoftware(bHash, bSignature);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Derives a key from the agreement with the peer key. On the CNG path, 7–11 select HMAC,
        /// 12 selects TLS_PRF, and every other value selects HASH. For example, 8 gives HMAC over
        /// SHA256, and 1 gives HASH over SHA256. label and seed either wrap the secret or act as
        /// the TLS label and seed.
        /// </summary>
        public byte[] DeriveTlsKey(CertificateInfo2 thatKeyMaterial, int hashAlgorithm, byte[] label, byte[] seed, byte[] hmacKey) {
            if (useCng) {
                string kdf = HashLabel;
                if (!(hashAlgorithm < 7 || hashAlgorithm > KdfHmacMd5)) {
                    kdf = HmacLabel;
                }
                else if (hashAlgorithm == KdfTlsPrf) {
                    kdf = TlsPrfLabel;
                }
                return DeriveKeyCng(thatKeyMaterial, kdf, hashAlgorithm, label, seed, hmacKey);
            }
            else {
                return DeriveKeySoftware(thatKeyMaterial, hashAlgorithm, label, seed, hmacKey);
            }
        }

        /// <summary>
        /// Derives a key with the concatenation KDF from the agreement with the peer key.
        /// AlgorithmID, PartyUInfo and PartyVInfo are required; the supplementary fields are
        /// optional.
        /// </summary>
        public byte[] DeriveSecret(CertificateInfo2 thatKeyMaterial, byte[] pbAlgorithmID, byte[] pbPartyUInfo, byte[] pbPartyVInfo, byte[] pbSuppPubInfo, byte[] pbSuppPrivInfo) {
            if (useCng) {
                return DeriveConcatCng(thatKeyMaterial, pbAlgorithmID, pbPartyUInfo, pbPartyVInfo, pbSuppPubInfo, pbSuppPrivInfo);
            }
            else {
                return DeriveConcatSoftware(thatKeyMaterial, pbAlgorithmID, pbPartyUInfo, pbPartyVInfo, pbSuppPubInfo, pbSuppPrivInfo);
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Translates a KDF selector to a CNG hash name; a plain hash and its HMAC counterpart
        /// share a name, so 0 and 7 both give SHA1. 12 and unknown values give an empty string, and
        /// DeriveKeyCng adds no name entry for TLS_PRF.
        /// </summary>
        private static string getHashAlgorithmCNG(int hashAlgorithm) {
            object hashAlgorithmCNG;
            switch (hashAlgorithm) {
                case 0:
                case 7: hashAlgorithmCNG = "SHA1"; break;
                case 1:
                case 8: hashAlgorithmCNG = "SHA256"; break;
                case 2:
                case 9: hashAlgorithmCNG = "SHA384"; break;
                case 3:
                case 10: hashAlgorithmCNG = "SHA512"; break;
                case 4: hashAlgorithmCNG = "MD2"; break;
                case 5: hashAlgorithmCNG = "MD4"; break;
                case 6:
                case 11: hashAlgorithmCNG = "MD5"; break;
                case 12: hashAlgorithmCNG = ""; break;
                default: hashAlgorithmCNG = ""; break;
            }
            return (string)hashAlgorithmCNG;
        }

        /// <summary>
        /// Preconditions shared by all agreement paths: a full local key pair, a peer object with
        /// both coordinates, and the same curve index on both sides.
        /// </summary>
        private void ValidateAgreementKeys(CertificateInfo2 thatKeyMaterial) {
            if (!(publicX != null && base.D != null))
                throw new CryptographicException("ECC parameters not set.");
            if (privateKey == null)
                throw new CryptographicException("Cannot compute agreement without a private key.");
            if (!(thatKeyMaterial != null && thatKeyMaterial.W != null && thatKeyMaterial.i != null))
                throw new CryptographicException("ECDH public key not set.");
            if (context.Offset != thatKeyMaterial.S)
                throw new CryptographicException("This operation must be performed with the same curve.");
        }

        /// <summary>
        /// Builds the NCryptDeriveKey parameter list for the chosen KDF, then derives with two
        /// calls: a sizing call with a null buffer, then a call into a buffer of the reported
        /// length. TLS_PRF requires a non-empty label and a seed of exactly 64 bytes.
        /// </summary>
        private byte[] DeriveKeyCng(CertificateInfo2 thatKeyMaterial, string kdf, int hashAlgorithm, byte[] label, byte[] seed, byte[] hmacKey) {
            ValidateAgreementKeys(thatKeyMaterial);

            if (kdf == TlsPrfLabel && !(label != null && seed != null && seed.Length != 0 && label.Length != 0))
                throw new CryptographicException("TLSSeed and TLSLabel must be set.");
            if (kdf == TlsPrfLabel && seed.Length != 64)
                throw new CryptographicException("TLSSeed must be 64 bytes long.");
            if (kdf == TlsPrfLabel && !(label != null && label.Length > 0))
                throw new CryptographicException("TLSLabel must be specified.");

            string hashName = getHashAlgorithmCNG(hashAlgorithm);
            byte[] res = null;
            uint retval = 0;
            // All unmanaged pointers start at zero, so the finally block can tell which ones were
            // allocated if an exception stops construction part way.
            IntPtr hSecret = IntPtr.Zero,
                    labelBuffer = IntPtr.Zero,
                    seedBuffer = IntPtr.Zero,
                    keyBuffer = IntPtr.Zero,
                    hashNameBuffer = IntPtr.Zero;
            GCHandle handle = default(GCHandle);

            try {
                hSecret = CreateSecretAgreement(thatKeyMaterial);

                // The array length must equal the number of entries written below, because
                // BufferCount is taken from buffers.Length. HASH has name, prepend and append (3),
                // HMAC adds the key (4), and TLS_PRF has only label and seed (2).
                BufferEntry[] buffers;
                if (kdf == HashLabel)
                    buffers = new BufferEntry[3];
                else if (kdf == HmacLabel)
                    buffers = new BufferEntry[4];
                else
                    buffers = new BufferEntry[2];

                int index = 0;
                if (kdf != TlsPrfLabel) {
                    // The hash name is passed as a null-terminated UTF-16 string, so its length
                    // counts the terminator: "SHA256" gives (6 + 1) * 2 = 14 bytes.
                    hashNameBuffer = Marshal.StringToHGlobalUni(hashName);
                    buffers[index].BufferType = KdfHashAlgorithm;
                    buffers[index].Length = (hashName.Length + 1) * 2;
                    buffers[index].Data = hashNameBuffer;
                    index++;
                }
                if (kdf == HmacLabel) {
                    // A null or empty HMAC key is still listed, with length 0 and a zero pointer,
                    // so the entry count stays at four.
                    buffers[index].BufferType = KdfHmacKey;
                    buffers[index].Length = hmacKey == null ? 0 : hmacKey.Length;
                    if (hmacKey != null && hmacKey.Length > 0) {
                        keyBuffer = Marshal.AllocHGlobal(hmacKey.Length);
                        Marshal.Copy(hmacKey, 0, keyBuffer, hmacKey.Length);
                    }
                    buffers[index].Data = keyBuffer;
                    index++;
                }

                // For HASH and HMAC, the label is the secret prepend and the seed the secret
                // append. For TLS_PRF they are the TLS label and seed. Empty values are listed
                // with length 0.
                buffers[index].BufferType = kdf == TlsPrfLabel ? KdfTlsPrfLabel : KdfSecretPrepend;
                buffers[index].Length = label == null ? 0 : label.Length;
                if (label != null && label.Length > 0) {
                    labelBuffer = Marshal.AllocHGlobal(label.Length);
                    Marshal.Copy(label, 0, labelBuffer, label.Length);
                }
                buffers[index].Data = labelBuffer;
                index++;

                buffers[index].BufferType = kdf == TlsPrfLabel ? KdfTlsPrfSeed : KdfSecretAppend;
                buffers[index].Length = seed == null ? 0 : seed.Length;
                if (seed != null && seed.Length > 0) {
                    seedBuffer = Marshal.AllocHGlobal(seed.Length);
                    Marshal.Copy(seed, 0, seedBuffer, seed.Length);
                }
                buffers[index].Data = seedBuffer;
                index++;

                // Pinning keeps the array's address fixed while native code reads the entries
                // through parameterList.Buffers; the handle is released in the finally block.
                handle = GCHandle.Alloc(buffers, GCHandleType.Pinned);
                BufferDescriptor parameterList = new BufferDescriptor();
                parameterList.BufferCount = buffers.Length;
                parameterList.Buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
                parameterList.Version = 0;

                int cbResult = 0;
                // This first call only reports the output size, in cbResult.
                retval = NCryptDeriveKey(hSecret, kdf, ref parameterList, null, 0, out cbResult, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                res = new byte[cbResult];
                retval = NCryptDeriveKey(hSecret, kdf, ref parameterList, res, res.Length, out cbResult, 0);
                if (retval != 0)
                    NCryptThrowError(retval);
            }
            finally {
                // On every path the copies of seed, label, key and name are freed, the array is
                // unpinned and the secret handle is released, whether derivation succeeded or
                // threw.
                if (seedBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(seedBuffer);
                if (labelBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(labelBuffer);
                if (keyBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(keyBuffer);
                if (hashNameBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(hashNameBuffer);
                if (handle.IsAllocated)
                    handle.Free();
                NCryptRelease(ref hSecret);
            }
            return res;
        }

        /// <summary>
        /// Uses the same two-call pattern as DeriveKeyCng, with the SP800_56A_CONCAT KDF. The three
        /// required fields are always listed; the supplementary fields only when non-empty.
        /// </summary>
        private byte[] DeriveConcatCng(CertificateInfo2 kmPartyA, byte[] pbAlgorithmID, byte[] pbPartyUInfo, byte[] pbPartyVInfo, byte[] pbSuppPubInfo, byte[] pbSuppPrivInfo) {
            ValidateAgreementKeys(kmPartyA);

            if (pbAlgorithmID == null || pbAlgorithmID.Length == 0)
                throw new CryptographicException("AlgorithmID must be specified.");
            if (pbPartyUInfo == null || pbPartyUInfo.Length == 0)
                throw new CryptographicException("PartyUInfo must be specified.");
            if (pbPartyVInfo == null || pbPartyVInfo.Length == 0)
                throw new CryptographicException("PartyVInfo  must be specified.");

            IntPtr hSecret = IntPtr.Zero,
                    algorithmIdBuffer = IntPtr.Zero,
                    partyUBuffer = IntPtr.Zero,
                    partyVBuffer = IntPtr.Zero,
                    suppPubBuffer = IntPtr.Zero,
                    suppPrivBuffer = IntPtr.Zero;
            byte[] res = null;
            uint retval = 0;
            // Five slots cover the three required and two optional entries; unused slots stay at
            // their default values.
            BufferEntry[] buffers = new BufferEntry[5];
            GCHandle handle = default(GCHandle);
            int index = 0;

            try {
                hSecret = CreateSecretAgreement(kmPartyA);

                algorithmIdBuffer = Marshal.AllocHGlobal(pbAlgorithmID.Length);
                Marshal.Copy(pbAlgorithmID, 0, algorithmIdBuffer, pbAlgorithmID.Length);
                buffers[index].BufferType = KdfAlgorithmId;
                buffers[index].Length = pbAlgorithmID.Length;
                buffers[index].Data = algorithmIdBuffer;
                index++;

                partyUBuffer = Marshal.AllocHGlobal(pbPartyUInfo.Length);
                Marshal.Copy(pbPartyUInfo, 0, partyUBuffer, pbPartyUInfo.Length);
                buffers[index].BufferType = KdfPartyUInfo;
                buffers[index].Length = pbPartyUInfo.Length;
                buffers[index].Data = partyUBuffer;
                index++;

                partyVBuffer = Marshal.AllocHGlobal(pbPartyVInfo.Length);
                Marshal.Copy(pbPartyVInfo, 0, partyVBuffer, pbPartyVInfo.Length);
                buffers[index].BufferType = KdfPartyVInfo;
                buffers[index].Length = pbPartyVInfo.Length;
                buffers[index].Data = partyVBuffer;
                index++;

                // Optional entries are left out entirely when null or empty, not listed with
                // length 0 as DeriveKeyCng does.
                if (pbSuppPubInfo != null && pbSuppPubInfo.Length > 0) {
                    suppPubBuffer = Marshal.AllocHGlobal(pbSuppPubInfo.Length);
                    Marshal.Copy(pbSuppPubInfo, 0, suppPubBuffer, pbSuppPubInfo.Length);
                    buffers[index].BufferType = KdfSuppPubInfo;
                    buffers[index].Length = pbSuppPubInfo.Length;
                    buffers[index].Data = suppPubBuffer;
                    index++;
                }

                if (pbSuppPrivInfo != null && pbSuppPrivInfo.Length > 0) {
                    suppPrivBuffer = Marshal.AllocHGlobal(pbSuppPrivInfo.Length);
                    Marshal.Copy(pbSuppPrivInfo, 0, suppPrivBuffer, pbSuppPrivInfo.Length);
                    buffers[index].BufferType = KdfSuppPrivInfo;
                    buffers[index].Length = pbSuppPrivInfo.Length;
                    buffers[index].Data = suppPrivBuffer;
                    index++;
                }

                handle = GCHandle.Alloc(buffers, GCHandleType.Pinned);
                BufferDescriptor parameterList = new BufferDescriptor();
                // BufferCount uses index rather than the array length, because only three to five
                // of the five slots are filled.
                parameterList.BufferCount = index;
                parameterList.Buffers = Marshal.UnsafeAddrOfPinnedArrayElement(buffers, 0);
                parameterList.Version = 0;

                int cbResult = 0;
                retval = NCryptDeriveKey(hSecret, Sp800Label, ref parameterList, null, 0, out cbResult, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                res = new byte[cbResult];
                retval = NCryptDeriveKey(hSecret, Sp800Label, ref parameterList, res, res.Length, out cbResult, 0);
                if (retval != 0)
                    NCryptThrowError(retval);
            }
            finally {
                if (algorithmIdBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(algorithmIdBuffer);
                if (partyUBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(partyUBuffer);
                if (partyVBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(partyVBuffer);
                if (suppPubBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(suppPubBuffer);
                if (suppPrivBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(suppPrivBuffer);
                if (handle.IsAllocated)
                    handle.Free();
                NCryptRelease(ref hSecret);
            }
            return res;
        }

        /// <summary>
        /// Imports the local pair as a private agreement key and the peer as a public agreement key
        /// into one provider, then creates the secret handle. The second import reuses the provider
        /// opened by the first, because OpenStorageProvider opens only when the handle is zero. Key
        /// and provider handles are released on exit; the returned secret handle belongs to the
        /// caller.
        /// </summary>
        private IntPtr CreateSecretAgreement(CertificateInfo2 thatKeyMaterial) {
            IntPtr hSecret = IntPtr.Zero;
            IntPtr hPrivateKey = IntPtr.Zero;
            IntPtr hPublicKey = IntPtr.Zero;
            IntPtr hProvider = IntPtr.Zero;
            uint retval;

            try {
                ImportCngKey(publicX, base.D, privateKey, true, true, ref hPrivateKey, ref hProvider);

                ImportCngKey(thatKeyMaterial.W, thatKeyMaterial.i, null, false, true, ref hPublicKey, ref hProvider);

                retval = NCryptSecretAgreement(hPrivateKey, hPublicKey, out hSecret, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                return hSecret;
            }
            finally {
                NCryptRelease(ref hProvider);
                NCryptRelease(ref hPublicKey);
                NCryptRelease(ref hPrivateKey);
            }
        }

        /// <summary>
        /// Parses a blob in the layout BuildCngBlob writes: 8 header bytes, then X, Y and, for
        /// private blobs, the scalar, all of equal length. The fourth byte is the type digit: '2',
        /// '4' and '6' are even and mark private blobs. For example, a 104-byte private blob gives
        /// (104 - 8) / 3 = 32 bytes per field. Fields shorter than 32 bytes are rejected, and the
        /// curve index is not changed.
        /// </summary>
        public void ImportCngBlob(byte[] key) {
            var isPrivate = key[3] % 2 == 0;
            var keyLength = (key.Length - 8) / (isPrivate ? 3 : 2);

            if (keyLength < 32)
                throw new OpmlException("Invalid CNGKey");

            int index;
            publicX = new byte[keyLength];
            base.D = new byte[keyLength];
            index = 8;
            Buffer.BlockCopy(key, index, publicX, 0, publicX.Length);
            index += keyLength;
            Buffer.BlockCopy(key, index, base.D, 0, base.D.Length);
            if (isPrivate) {
                privateKey = new byte[keyLength];
                index += keyLength;
                Array.Copy(key, index, privateKey, 0, privateKey.Length);
            }
        }

        /// <summary>
        /// Returns a CNG blob of the current key for curves 0–2, or the shared empty array when no
        /// public key is set.
        /// </summary>
        public byte[] ExportBlob(bool isPrivate, bool forAgreement) {
            if (publicX != null && publicX.Length > 0)
                return BuildCngBlob(publicX, base.D, privateKey, isPrivate, forAgreement);
            else
                return EmptyBytes;
        }

        /// <summary>
        /// Drops both the EC and the EdDSA key material, so the next ExportKey or BuildKeyBlob
        /// generates a fresh key; the curve index and options are kept.
        /// </summary>
        public void ClearKeyMaterial() {
            publicX = null;
            base.D = null;
            privateKey = null;
            base.x = null;
            context.Buffer = null;
        }

        /// <summary>
        /// Writes "EC", then K for agreement or S for signing, then a digit for curve and privacy:
        /// '1'/'2' for index 0, '3'/'4' for 1, '5'/'6' for 2, the even digit meaning private. Next
        /// come the coordinate length from CurveByteLength and each field normalized by
        /// getKeyFromByteArray. For example, a private signing key on curve 0 yields "ECS2", the
        /// length, then three 32-byte fields. Other curve indices throw.
        /// </summary>
        private byte[] BuildCngBlob(byte[] x, byte[] y, byte[] pk, bool isPrivate, bool forAgreement) {
            var sb = new TextBuilder();
            sb.Append("EC");
            sb.Append(forAgreement ? 'K' : 'S');
            var size = CurveByteLength(context.Offset);
            if (context.Offset == 0) {
                sb.Append(isPrivate ? "2" : "1");
            }
            else if (context.Offset == 1) {
                sb.Append(isPrivate ? "4" : "3");
            }
            else if (context.Offset == 2) {
                sb.Append(isPrivate ? "6" : "5");
            }
            else
                throw new OpmlException(702, "Not supported curve.");
            sb.Append(TextCodec3.LongToBigEndianBytes(size, 4));
            sb.Append(getKeyFromByteArray(x, size));
            sb.Append(getKeyFromByteArray(y, size));
            if (isPrivate)
                sb.Append(getKeyFromByteArray(pk, size));
            return sb.ToBytes();
        }

        /// <summary>
        /// Normalizes a big-endian integer to keyLength bytes. Shorter input gets leading zero
        /// bytes, so 31 bytes become 32 with one zero in front. Longer input loses leading zero
        /// bytes until it fits or a non-zero byte is reached. Null input and input already at the
        /// right length are returned as they are.
        /// </summary>
        public static byte[] getKeyFromByteArray(byte[] key, int keyLength) {
            byte[] keyFromByteArray;
            if (key == null || key.Length == keyLength)
                keyFromByteArray = key;
            else if (key.Length < keyLength) {
                var bytes = new ByteBuffer3();
                while (bytes.j() + key.Length < keyLength)
                    bytes.u((byte)0);
                bytes.K(key);
                keyFromByteArray = bytes.r();
            }
            else {
                while ((key.Length > 0) && (key[0] == 0) && (key.Length > keyLength))
                    key = CryptoBridge.StripLeadingZero(key);
                keyFromByteArray = key;
            }
            return keyFromByteArray;
        }

        /// <summary>
        /// CNG algorithm name for curve indices 0–2; any other index gives an empty string.
        /// </summary>
        private string NCryptGetECCCurveName()
        {
            if (context.Offset == 0)
                return CurveNameP256;
            if (context.Offset == 1)
                return CurveNameP384;
            if (context.Offset == 2)
                return CurveNameP521;
            else
                return "";
        }

        /// <summary>
        /// Opens the provider only while the handle is still zero, so one handle can serve several
        /// key imports within a single operation.
        /// </summary>
        private void OpenStorageProvider(ref IntPtr hProvider) {
            uint retval = 0;

            if (hProvider.Equals(IntPtr.Zero)) {
                retval = NCryptOpenStorageProvider(out hProvider, ProviderName, 0);
                if (retval != 0)
                    NCryptThrowError(retval);
            }
        }

        /// <summary>
        /// Zero means success and returns silently. Three status codes get descriptive messages,
        /// two of them sharing the small-buffer text, and any other code is reported in
        /// hexadecimal.
        /// </summary>
        private void NCryptThrowError(uint errorCode) {
            if (errorCode == 0) {
            }
            else if (errorCode == 0x80090026u)
                throw new OpmlException("Inner Error: The supplied handle is invalid.");
            else if (errorCode == 0x80090028u || errorCode == 0x80090029u)
                throw new OpmlException("Inner Error: The buffer supplied to a function was too small.");
            else if (errorCode == 0x80090027u)
                throw new OpmlException("Inner Error: The parameter is incorrect.");
            else
                throw new OpmlException("Inner Error: 0x" + Convert.ToString(errorCode, 16));
        }

        /// <summary>
        /// Imports the full key pair as a signing key, queries the signature size, signs, and
        /// DER-encodes the fixed-width result when base.O is false. The provider and key handles
        /// are released in the finally block.
        /// </summary>
        private byte[] SignHashCng(byte[] hash) {
            byte[] signature = null;
            IntPtr hProvider = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            ImportCngKey(publicX, base.D, privateKey, true, false, ref hKey, ref hProvider);
            uint retval = 0;
            int cb = 0;

            try {
                // This first call only sizes the signature; the real signature comes from the
                // second call.
                retval = NCryptSignHash(hKey, IntPtr.Zero, hash, hash.Length, null, 0, out cb, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                signature = new byte[cb];

                retval = NCryptSignHash(hKey, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out cb, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                if (!base.O) {
                    signature = ToDerSignature(signature);
                }

                return signature;
            }
            finally {
                NCryptRelease(ref hProvider);
                NCryptRelease(ref hKey);
            }
        }

        /// <summary>
        /// Accepts DER or raw signatures, because NormalizeSignature first turns DER into
        /// fixed-width r || s. Only the public coordinates go into the blob, since isPrivate is
        /// false. Any nonzero status from NCryptVerifySignature yields false.
        /// </summary>
        private bool VerifyHashCng(byte[] hash, byte[] rgbSignature) {
            rgbSignature = NormalizeSignature(rgbSignature, context.Offset);
            IntPtr hProvider = IntPtr.Zero;
            IntPtr hPubKey = IntPtr.Zero;

            try {
                ImportCngKey(publicX, base.D, privateKey, false, false, ref hPubKey, ref hProvider);

                uint retval = NCryptVerifySignature(hPubKey, IntPtr.Zero, hash, hash.Length, rgbSignature, rgbSignature.Length, 0);
                return retval == 0;
            }
            finally {
                NCryptRelease(ref hProvider);
                NCryptRelease(ref hPubKey);
            }
        }

        /// <summary>
        /// Creates a key for the current curve with a null name, sets its export policy before
        /// finalizing, and exports it as ECCPRIVATEBLOB with a sizing call then the real call.
        /// ImportCngBlob then parses the blob into publicX, base.D and privateKey.
        /// </summary>
        private void GenerateKeyCng() {
            uint retval = 0;
            IntPtr hProvider = IntPtr.Zero,
                    hKey = IntPtr.Zero;

            try {
                OpenStorageProvider(ref hProvider);

                retval = NCryptCreatePersistedKey(hProvider, out hKey, NCryptGetECCCurveName(), null, 0, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                byte[] bPolicy = BitConverter.GetBytes(ExportPolicyFlag);
                retval = NCryptSetProperty(hKey, "Export Policy", bPolicy, bPolicy.Length, 0x80000000u);
                if (retval != 0)
                    NCryptThrowError(retval);
                retval = NCryptFinalizeKey(hKey, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                int cbSize = 0;
                retval = NCryptExportKey(hKey, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out cbSize, 0);
                if (retval != 0)
                    NCryptThrowError(retval);
                byte[] CNGKeyBlob = new byte[cbSize];
                retval = NCryptExportKey(hKey, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, CNGKeyBlob, CNGKeyBlob.Length, out cbSize, 0);
                if (retval != 0)
                    NCryptThrowError(retval);

                ImportCngBlob(CNGKeyBlob);
            }
            finally {
                NCryptRelease(ref hProvider);
                NCryptRelease(ref hKey);
            }
        }

        /// <summary>
        /// Builds a blob from the given fields, opens the provider if needed, releases any key
        /// already held in hKey so the ref parameter can be reused, and imports the blob as private
        /// or public according to isPrivate.
        /// </summary>
        private void ImportCngKey(byte[] x, byte[] y, byte[] pk, bool isPrivate, bool forAgreement, ref IntPtr hKey, ref IntPtr hProvider) {
            byte[] CNGKey = BuildCngBlob(x, y, pk, isPrivate, forAgreement);

            OpenStorageProvider(ref hProvider);

            NCryptRelease(ref hKey);

            uint retval = NCryptImportKey(hProvider, IntPtr.Zero, isPrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out hKey,
              CNGKey, CNGKey.Length, 0);

            if (retval != 0)
                NCryptThrowError(retval);
        }

        /// <summary>
        /// Zeroes the handle after freeing it, so a second call, or a call on a handle never
        /// opened, does nothing.
        /// </summary>
        private void NCryptRelease(ref IntPtr handle) {
            if (handle != IntPtr.Zero) {
                NCryptFreeObject(handle);
                handle = IntPtr.Zero;
            }
        }

        public override void FromXmlString(string xmlString) {
        }

        public override string ToXmlString(bool includePrivateParameters) {
            return "";
        }

        public override string AlgorithmName {
            get {
                return "ECDsa";
            }
        }

        public override string KeyName {
            get {
                return null;
            }
        }

        ~EcMath() {
        }

        protected override void Dispose(bool disposing) {
        }

        /// <summary>
        /// Accepts an algorithm name, resolved by CryptoBridge.CreateHashAlgorithm, or an existing
        /// HashAlgorithm instance used as is; null and other types are rejected.
        /// </summary>
        private static HashAlgorithm GetHashAlgorithm(object halg) {
            HashAlgorithm hashAlgorithm;
            if (halg == null)
                throw new ArgumentNullException("halg");
            if (halg is string)
                hashAlgorithm = CryptoBridge.CreateHashAlgorithm((string)halg);
            else if (halg is HashAlgorithm)
                hashAlgorithm = (HashAlgorithm)halg;
            else
                throw new ArgumentException("EC requires a hash.");
            return hashAlgorithm;
        }

        /// <summary>
        /// Makes context.Transform hold the curve for the current index. It creates the object if
        /// absent and reloads it when GetPrecision() differs from context.Offset. Software paths
        /// call this before reading any curve parameter.
        /// </summary>
        private void ensureCurve() {
            if (context.Transform == null)
                context.Transform = new EcCurveData();

            if (context.Transform.GetPrecision() != context.Offset) {
                context.Transform.LoadCurve(context.Offset);
            }
        }

        /// <summary>
        /// Rejects missing or invalid curve data. When base.y is set, it also checks whatever of
        /// privateKey, publicX and base.D is present with VerifyCurvePoint.
        /// </summary>
        private void checkCurveParameters() {
            if ((context.Transform == null) || (context.Transform.IsValid() == false))
                throw new CryptographicException("Invalid curve parameters");
            if (base.y) {
                if (!VerifyCurvePoint(context.Transform, privateKey, publicX, base.D))
                    throw new CryptographicException("The key is invalid");
            }
        }

        /// <summary>
        /// Generates a key pair in software for curve index ecc.S, loading curve data into ecc.F
        /// when needed. d is drawn by filling random words up to the order's word count and
        /// reducing mod n, retrying on zero, so d lies in 1..n-1. The point comes from ScalarMath.a
        /// or ScalarMath.h, depending on PointEncoding. The results go to j, W and i through
        /// ScalarMath.B.
        /// </summary>
        private static void generateKeyPair(CertificateInfo2 ecc) {
            if (ecc.F == null)
                ecc.F = new EcCurveData();
            EcCurveData curve = ecc.F;
            if (curve.GetPrecision() != ecc.S) {
                curve.LoadCurve(ecc.S);
            }

            BigNumber gx = new BigNumber();
            BigNumber gy = new BigNumber();
            BigNumber a = new BigNumber();
            BigNumber b = new BigNumber();
            BigNumber order = new BigNumber();
            BigNumber prime = new BigNumber();
            BigNumber d = new BigNumber();
            BigNumber px = new BigNumber();
            BigNumber py = new BigNumber();
            BigNumber random = new BigNumber();

            BigNumber.ReadBigEndianBytes(curve.Prime, 0, curve.Prime.Length, prime);
            BigNumber.ReadBigEndianBytes(curve.Order, 0, curve.Order.Length, order);

            EcCurveData.ConvertToBigNumber(curve.GeneratorX, prime, ref gx);
            EcCurveData.ConvertToBigNumber(curve.GeneratorY, prime, ref gy);
            EcCurveData.ConvertToBigNumber(curve.CoefficientA, prime, ref a);
            EcCurveData.ConvertToBigNumber(curve.CoefficientB, prime, ref b);

            do {
                BigNumber.RandomizeWords(random, order.WordCount);
                BigNumber.Remainder(random, order, ref d);
            } while (BigNumber.IsZero(d));

            // Byte lengths are EcCurveData.CountLeadingZeroBits plus seven, shifted right by
            // three. With a value of 521, the first encoding gives (521 + 7) >> 3 = 66 coordinate
            // bytes and the second gives (521 + 6) >> 3 = 65.
            var n_bytes = (EcCurveData.CountLeadingZeroBits(curve.Order) + 7) >> 3;
            int n_len;

            if (curve.PointEncoding == 24577) {
                n_len = (EcCurveData.CountLeadingZeroBits(curve.Prime) + 7) >> 3;
                ScalarMath.a(gx, gy, prime, a, d, curve.CurveId, ref px, ref py);
            }
            else if (curve.PointEncoding == 24578) {
                n_len = ((EcCurveData.CountLeadingZeroBits(curve.Prime) + 7) - 1) >> 3;
                ScalarMath.h(gx, gy, a, b, prime, d, curve.CurveId, ref px, ref py);
            }
            else {
                throw new CryptographicException("Unsupported field");
            }

            ecc.j = ScalarMath.B(d, n_bytes);
            ecc.W = ScalarMath.B(px, n_len);
            ecc.i = ScalarMath.B(py, n_len);
        }

        /// <summary>
        /// Software signing. r is px mod n, where px comes from ScalarMath.a or ScalarMath.h
        /// applied with the random k. s is (d * r + e) * kInverse mod n, with kInverse from
        /// BigNumber.DivideWithRemainder. r and s are produced at the order's byte length, then
        /// concatenated when base.O is true or DER-encoded otherwise.
        /// </summary>
        private byte[] SignHashSoftware(byte[] hash) {
            ensureCurve();

            byte[] orderBytes = context.Transform.Order;
            byte[] primeBytes = context.Transform.Prime;
            byte[] keyBytes = privateKey;
            byte[] aBytes = context.Transform.CoefficientA;
            byte[] bBytes = context.Transform.CoefficientB;
            byte[] gxBytes = context.Transform.GeneratorX;
            byte[] gyBytes = context.Transform.GeneratorY;
            int curveId = context.Transform.CurveId;
            int encoding = context.Transform.PointEncoding;

            // Every curve parameter and the private scalar must be present and non-empty before
            // any arithmetic starts.
            if (!(orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 &&
                  keyBytes != null && keyBytes.Length != 0 && aBytes != null && aBytes.Length != 0 &&
                  bBytes != null && bBytes.Length != 0 && gxBytes != null && gxBytes.Length != 0 &&
                  gyBytes != null && gyBytes.Length != 0))
                throw new CryptographicException("Bad key material.");

            checkCurveParameters();

            var e = new BigNumber();
            var gx = new BigNumber();
            var gy = new BigNumber();
            var a = new BigNumber();
            var b = new BigNumber();
            var n = new BigNumber();
            var p = new BigNumber();
            var d = new BigNumber();
            var r = new BigNumber();
            var s = new BigNumber();
            var px = new BigNumber();
            var py = new BigNumber();
            var k = new BigNumber();
            var kInverse = new BigNumber();
            var tmp = new BigNumber();

            BigNumber.ReadBigEndianBytes(primeBytes, 0, primeBytes.Length, p);
            BigNumber.ReadBigEndianBytes(orderBytes, 0, orderBytes.Length, n);

            EcCurveData.ConvertToBigNumber(gxBytes, p, ref gx);
            EcCurveData.ConvertToBigNumber(gyBytes, p, ref gy);
            EcCurveData.ConvertToBigNumber(aBytes, p, ref a);
            EcCurveData.ConvertToBigNumber(bBytes, p, ref b);

            // Byte length of the order, which sets the nonce word count and the width of r and s;
            // a 256-bit order gives 32.
            int length = (BigNumber.BitLength(n) + 7) >> 3;

            BigNumber.ReadBigEndianBytes(hash, 0, hash.Length, e);
            BigNumber.ReadBigEndianBytes(keyBytes, 0, keyBytes.Length, d);

            // With DER output and base.t set, e becomes e mod n only when it exceeds n. Otherwise
            // e keeps its leftmost bits. For example, a 64-byte digest with a 256-bit order shifts
            // by 512 - 256 = 256, while a 32-byte digest shifts by 0 and is used whole.
            if (!base.O && base.t) {
                if (BigNumber.IsGreater(e, n)) {
                    BigNumber.Remainder(e, n, ref tmp);
                    BigNumber.CopyFrom(ref e, tmp);
                }
            }
            else {
                var shift = (hash.Length << 3) - BigNumber.BitLength(n);
                if (shift > 0)
                    BigNumber.ShiftRight(e, shift);
            }

            // The nonce k is built from (length + 3) >> 2 random words, one word per four bytes (8
            // words for a 32-byte order), and reduced mod n; a zero remainder becomes 1. The loop
            // draws a new k whenever r comes out zero.
            do {
                BigNumber.RandomizeWords(k, (length + 3) >> 2);
                BigNumber.Remainder(k, n, ref tmp);
                if (BigNumber.IsZero(tmp))
                    BigNumber.AddWord(tmp, 1u, k);
                else
                    BigNumber.CopyFrom(ref k, tmp);

                // Same encoding dispatch as generateKeyPair; unknown encodings throw inside the
                // loop.
                if (encoding == 24577) {
                    ScalarMath.a(gx, gy, p, a, k, curveId, ref px, ref py);
                }
                else if (encoding == 24578) {
                    ScalarMath.h(gx, gy, a, b, p, k, curveId, ref px, ref py);
                }
                else {
                    throw new CryptographicException("Unsupported field");
                }
                BigNumber.Remainder(px, n, ref r);
            } while (BigNumber.IsZero(r));

            // From here, py and px serve only as scratch values and no longer hold the point.
            BigNumber.DivideWithRemainder(k, n, ref tmp, ref kInverse);
            BigNumber.Multiply(d, r, ref py);
            BigNumber.Add(py, e, px);
            BigNumber.Multiply(px, kInverse, ref py);
            BigNumber.Remainder(py, n, ref s);

            byte[] rBytes = ScalarMath.B(r, length);
            byte[] sBytes = ScalarMath.B(s, length);
            byte[] signature;
            if (base.O) {
                signature = new byte[rBytes.Length + sBytes.Length];
                Buffer.BlockCopy(rBytes, 0, signature, 0, rBytes.Length);
                Buffer.BlockCopy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
            }
            else {
                signature = CryptoBridge.EncodeDerSignature(rBytes, sBytes);
            }
            return signature;
        }

        /// <summary>
        /// Software verification. The signature may be DER or raw. Raw input is split at
        /// CurveByteLength, with r first and s the rest, and returns false when nothing follows the
        /// first block. After range checks, u1 = w * e mod n and u2 = w * r mod n, with w from
        /// BigNumber.DivideWithRemainder(s, n). The signature holds when the combined result gx mod
        /// n equals r.
        /// </summary>
        private bool VerifyHashSoftware(byte[] hash, byte[] signature) {
            ensureCurve();
            checkCurveParameters();

            Qy pair = new Qy();
            // TryReadIntegerPair fills pair.h and pair.Y when the input parses as DER; otherwise
            // the raw split below fills them.
            bool isDer = CryptoBridge.TryReadIntegerPair(signature, pair);
            if (!isDer) {
                int size = CurveByteLength(context.Offset);
                pair.h = new byte[size];
                Buffer.BlockCopy(signature, 0, pair.h, 0, size);
                int rest = signature.Length - size;
                if (rest <= 0)
                    return false;
                pair.Y = new byte[rest];
                Buffer.BlockCopy(signature, size, pair.Y, 0, rest);
            }

            byte[] orderBytes = context.Transform.Order;
            byte[] primeBytes = context.Transform.Prime;
            byte[] aBytes = context.Transform.CoefficientA;
            byte[] bBytes = context.Transform.CoefficientB;
            byte[] gxBytes = context.Transform.GeneratorX;
            byte[] gyBytes = context.Transform.GeneratorY;
            byte[] qxBytes = publicX;
            byte[] qyBytes = base.D;
            int curveId = context.Transform.CurveId;
            int encoding = context.Transform.PointEncoding;

            if (!(orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 &&
                  aBytes != null && aBytes.Length != 0 && bBytes != null && bBytes.Length != 0 &&
                  gxBytes != null && gxBytes.Length != 0 && gyBytes != null && gyBytes.Length != 0 &&
                  qxBytes != null && qxBytes.Length != 0 && qyBytes != null && qyBytes.Length != 0))
                throw new CryptographicException("Bad key material.");

            var e = new BigNumber();
            var gx = new BigNumber();
            var gy = new BigNumber();
            var a = new BigNumber();
            var b = new BigNumber();
            var n = new BigNumber();
            var p = new BigNumber();
            var qx = new BigNumber();
            var qy = new BigNumber();
            var r = new BigNumber();
            var s = new BigNumber();
            var w = new BigNumber();
            var p1x = new BigNumber();
            var p1y = new BigNumber();
            var p2x = new BigNumber();
            var p2y = new BigNumber();
            var u1 = new BigNumber();
            var u2 = new BigNumber();
            var tmp = new BigNumber();

            BigNumber.ReadBigEndianBytes(primeBytes, 0, primeBytes.Length, p);
            BigNumber.ReadBigEndianBytes(orderBytes, 0, orderBytes.Length, n);

            EcCurveData.ConvertToBigNumber(gxBytes, p, ref gx);
            EcCurveData.ConvertToBigNumber(gyBytes, p, ref gy);
            EcCurveData.ConvertToBigNumber(aBytes, p, ref a);
            EcCurveData.ConvertToBigNumber(bBytes, p, ref b);

            // Public coordinates wider than the prime's byte length make the check fail instead of
            // being reduced.
            int length = (BigNumber.BitLength(p) + 7) >> 3;
            if (!(qxBytes.Length <= length && qyBytes.Length <= length))
                return false;

            EcCurveData.ConvertToBigNumber(qxBytes, p, ref qx);
            EcCurveData.ConvertToBigNumber(qyBytes, p, ref qy);

            BigNumber.ReadBigEndianBytes(hash, 0, hash.Length, e);
            BigNumber.ReadBigEndianBytes(pair.h, 0, pair.h.Length, r);
            BigNumber.ReadBigEndianBytes(pair.Y, 0, pair.Y.Length, s);

            // Raw signatures with base.t set use e mod n when e exceeds n. DER signatures, and raw
            // ones without base.t, keep the leftmost bits of the digest.
            if (!isDer && base.t) {
                if (BigNumber.IsGreater(e, n)) {
                    BigNumber.Remainder(e, n, ref tmp);
                    BigNumber.CopyFrom(ref e, tmp);
                }
            }
            else {
                var shift = (hash.Length << 3) - BigNumber.BitLength(n);
                if (shift > 0)
                    BigNumber.ShiftRight(e, shift);
            }

            // r and s must be non-zero and not greater than n.
            if (BigNumber.IsGreater(r, n) || BigNumber.IsGreater(s, n) || BigNumber.IsZero(r) || BigNumber.IsZero(s))
                return false;

            BigNumber.DivideWithRemainder(s, n, ref tmp, ref w);
            BigNumber.Multiply(w, e, ref tmp);
            BigNumber.Remainder(tmp, n, ref u1);
            BigNumber.Multiply(w, r, ref tmp);
            BigNumber.Remainder(tmp, n, ref u2);

            // u1 is applied to the generator and u2 to the public point, and the two results are
            // combined into gx and gy, overwriting generator values that are not needed again.
            if (encoding == 24577) {
                ScalarMath.a(gx, gy, p, a, u1, curveId, ref p1x, ref p1y);
                ScalarMath.a(qx, qy, p, a, u2, curveId, ref p2x, ref p2y);
                ScalarMath.B(p1x, p1y, p2x, p2y, p, a, curveId, ref gx, ref gy);
            }
            else if (encoding == 24578) {
                ScalarMath.h(gx, gy, a, b, p, u1, curveId, ref p1x, ref p1y);
                ScalarMath.h(qx, qy, a, b, p, u2, curveId, ref p2x, ref p2y);
                ScalarMath.L(p1x, p1y, p2x, p2y, a, p, curveId, ref gx, ref gy);
            }
            else {
                throw new CryptographicException("Unsupported field");
            }

            // A result with no words fails the check before any comparison with r.
            if (gx.WordCount == 0)
                return false;

            BigNumber.Remainder(gx, n, ref tmp);
            return BigNumber.IsEqual(tmp, r);
        }

        /// <summary>
        /// Software counterpart of DeriveKeyCng. It checks TLS inputs first, then the curve, the
        /// keys and the peer point, and computes the raw shared value with ComputeAgreement without
        /// cofactor. TLS_PRF yields 48 bytes. Other selectors hash label || secret || seed in one
        /// pass, keying the HMAC variants 7–11 with pbHmacKey.
        /// </summary>
        private byte[] DeriveKeySoftware(CertificateInfo2 kmPartyA, int hashAlgorithm, byte[] pbLabel, byte[] pbSeed, byte[] pbHmacKey) {
            if (hashAlgorithm == KdfTlsPrf) {
                if (!(pbLabel != null && pbSeed != null && pbSeed.Length != 0 && pbLabel.Length != 0))
                    throw new CryptographicException("TLSSeed and TLSLabel must be set.");
                if (pbSeed.Length != 64)
                    throw new CryptographicException("TLSSeed must be 64 bytes long.");
                if (!(pbLabel != null && pbLabel.Length > 0))
                    throw new CryptographicException("TLSLabel must be specified.");
            }

            ensureCurve();
            checkCurveParameters();
            ValidateAgreementKeys(kmPartyA);

            // The peer point must lie on the current curve; only its coordinates are checked,
            // because no scalar is passed.
            if (!VerifyCurvePoint(context.Transform, null, kmPartyA.W, kmPartyA.i))
                throw new CryptographicException("The public key is invalid");

            byte[] secret = ComputeAgreement(privateKey, kmPartyA, false);
            byte[] result;
            if (hashAlgorithm == KdfTlsPrf) {
                result = TlsPrf(secret, pbLabel, pbSeed, 48);
            }
            else {
                HashAlgorithm hash = CreateKdfHash(hashAlgorithm);
                if (!(hashAlgorithm < 7 || hashAlgorithm > KdfHmacMd5)) {
                    ((KeyedHashAlgorithm)hash).Key = pbHmacKey;
                }
                // A null label or seed becomes empty, so with both null the result is simply the
                // hash of the secret.
                if (pbLabel == null)
                    pbLabel = EmptyBytes;
                if (pbSeed == null)
                    pbSeed = EmptyBytes;
                hash.TransformBlock(pbLabel, 0, pbLabel.Length, pbLabel, 0);
                hash.TransformBlock(secret, 0, secret.Length, secret, 0);
                hash.TransformFinalBlock(pbSeed, 0, pbSeed.Length);
                result = CryptoBridge.GetHashValue(hash);
            }
            return result;
        }

        /// <summary>
        /// Software counterpart of DeriveConcatCng. It builds OtherInfo as AlgorithmID ||
        /// PartyUInfo || PartyVInfo || SuppPubInfo || SuppPrivInfo, where absent parts add nothing,
        /// and runs ConcatKdf with SHA-256 for a 32-byte key.
        /// </summary>
        private byte[] DeriveConcatSoftware(CertificateInfo2 kmPartyA, byte[] pbAlgorithmID, byte[] pbPartyUInfo, byte[] pbPartyVInfo, byte[] pbSuppPubInfo, byte[] pbSuppPrivInfo) {

            ensureCurve();
            checkCurveParameters();
            ValidateAgreementKeys(kmPartyA);

            if (pbAlgorithmID == null || pbAlgorithmID.Length == 0)
                throw new CryptographicException("AlgorithmID must be specified.");
            if (pbPartyUInfo == null || pbPartyUInfo.Length == 0)
                throw new CryptographicException("PartyUInfo must be specified.");
            if (pbPartyVInfo == null || pbPartyVInfo.Length == 0)
                throw new CryptographicException("PartyVInfo  must be specified.");

            if (!VerifyCurvePoint(context.Transform, null, kmPartyA.W, kmPartyA.i))
                throw new CryptographicException("The public key is invalid");

            byte[] secret = ComputeAgreement(privateKey, kmPartyA, false);
            // Total OtherInfo length; for example, 4-, 8- and 8-byte required fields with no
            // supplementary data give 20 bytes.
            int length = pbAlgorithmID.Length + pbPartyUInfo.Length + pbPartyVInfo.Length +
                (pbSuppPubInfo != null ? pbSuppPubInfo.Length : 0) + (pbSuppPrivInfo != null ? pbSuppPrivInfo.Length : 0);
            byte[] otherInfo = new byte[length];
            length = 0;
            Buffer.BlockCopy(pbAlgorithmID, 0, otherInfo, length, pbAlgorithmID.Length);
            length += pbAlgorithmID.Length;
            Buffer.BlockCopy(pbPartyUInfo, 0, otherInfo, length, pbPartyUInfo.Length);
            length += pbPartyUInfo.Length;
            Buffer.BlockCopy(pbPartyVInfo, 0, otherInfo, length, pbPartyVInfo.Length);
            length += pbPartyVInfo.Length;
            if (pbSuppPubInfo != null) {
                Buffer.BlockCopy(pbSuppPubInfo, 0, otherInfo, length, pbSuppPubInfo.Length);
                length += pbSuppPubInfo.Length;
            }
            if (pbSuppPrivInfo != null) {
                Buffer.BlockCopy(pbSuppPrivInfo, 0, otherInfo, length, pbSuppPrivInfo.Length);
            }
            return ConcatKdf(secret, CryptoBridge.CreateHashAlgorithm("SHA256"), 32, otherInfo);
        }

        /// <summary>
        /// Each round hashes a 4-byte big-endian counter starting at 1, then the secret, then
        /// otherInfo, and writes the digest at (counter - 1) * hashLength. The round count is
        /// keyLength / hashLength with a minimum of one, so SHA-256 with a 32-byte key gives
        /// exactly one round.
        /// </summary>
        private static byte[] ConcatKdf(byte[] secret, HashAlgorithm hash, int keyLength, byte[] otherInfo) {
            int hashLength = CryptoBridge.GetHashSize(hash) / 8;
            int rounds = keyLength / hashLength;
            if (rounds < 1)
                rounds = 1;
            byte[] result = new byte[keyLength];
            if (otherInfo == null)
                otherInfo = EmptyBytes;
            for (int counter = 1; counter <= rounds; counter++) {
                byte[] counterBytes = TextCodec3.IntToBigEndianBytes(counter, 4);
                hash.Initialize();
                hash.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
                hash.TransformBlock(secret, 0, secret.Length, secret, 0);
                hash.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
                byte[] digest = CryptoBridge.GetHashValue(hash);
                Buffer.BlockCopy(digest, 0, result, (counter - 1) * hashLength, hashLength);
            }
            return result;
        }

        /// <summary>
        /// Prefixes the label to the seed when a label is given, then delegates to
        /// KeyDerivation.ComputeCombinedPrf. For example, a 13-byte label and a 64-byte seed make a
        /// 77-byte seed input.
        /// </summary>
        private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length) {
            byte[] seedData = seed;
            if (label != null && label.Length > 0) {
                seedData = new byte[seed.Length + label.Length];
                Buffer.BlockCopy(label, 0, seedData, 0, label.Length);
                Buffer.BlockCopy(seed, 0, seedData, label.Length, seed.Length);
            }
            return KeyDerivation.ComputeCombinedPrf(secret, seedData, length);
        }

        /// <summary>
        /// Computes the raw shared value from a local scalar and the peer point, loading the peer's
        /// curve data by index if missing. With useCofactor and a cofactor above 1, d is multiplied
        /// by the cofactor through repeated addition; a cofactor of 4 adds three more copies of d.
        /// The rx result is returned at the curve's byte length.
        /// </summary>
        public static byte[] ComputeAgreement(byte[] localKey, CertificateInfo2 other, bool useCofactor) {
            if (other.F == null) {
                other.F = new EcCurveData();
                other.F.LoadCurve(other.S);
            }
            EcCurveData curve = other.F;

            var qx = new BigNumber();
            var qy = new BigNumber();
            var a = new BigNumber();
            var b = new BigNumber();
            var n = new BigNumber();
            var p = new BigNumber();
            var d = new BigNumber();
            var rx = new BigNumber();
            var ry = new BigNumber();

            BigNumber.ReadBigEndianBytes(other.W, 0, other.W.Length, qx);
            BigNumber.ReadBigEndianBytes(other.i, 0, other.i.Length, qy);
            BigNumber.ReadBigEndianBytes(curve.Order, 0, curve.Order.Length, n);
            BigNumber.ReadBigEndianBytes(localKey, 0, localKey.Length, d);
            BigNumber.ReadBigEndianBytes(curve.Prime, 0, curve.Prime.Length, p);
            BigNumber.ReadBigEndianBytes(curve.CoefficientA, 0, curve.CoefficientA.Length, a);
            BigNumber.ReadBigEndianBytes(curve.CoefficientB, 0, curve.CoefficientB.Length, b);

            if (useCofactor && curve.Cofactor > 1) {
                var copy = new BigNumber();
                BigNumber.CopyFrom(ref copy, d);
                for (int i = 1; i < curve.Cofactor; i++)
                    BigNumber.Add(d, copy, d);
            }

            if (curve.PointEncoding == 24577) {
                ScalarMath.a(qx, qy, p, a, d, curve.CurveId, ref rx, ref ry);
            }
            else if (curve.PointEncoding == 24578) {
                ScalarMath.h(qx, qy, a, b, p, d, curve.CurveId, ref rx, ref ry);
            }
            else {
                throw new CryptographicException("Unsupported field");
            }

            // ScalarMath.B is called with WordCount * 4 bytes, and the result is cut to the
            // curve's byte length by keeping its rightmost bytes. For a 521-bit curve that length
            // is (521 + 7) >> 3 = 66, so a 68-byte result from 17 words loses its first two bytes.
            // A shorter result is returned as it is.
            int size = rx.WordCount * 4;
            byte[] secret = ScalarMath.B(rx, size);
            int length = curve.GetBitLength();
            length = (length + 7) >> 3;
            if (secret.Length > length) {
                byte[] trimmed = new byte[length];
                Buffer.BlockCopy(secret, secret.Length - length, trimmed, 0, length);
                return trimmed;
            }
            return secret;
        }

        /// <summary>
        /// Maps a KDF selector to a hash or keyed hash; 12, 13 and unknown values fall back to
        /// SHA-1.
        /// </summary>
        private static HashAlgorithm CreateKdfHash(int hashAlgorithm) {
            HashAlgorithm hash;
            switch (hashAlgorithm) {
                case 0: hash = CryptoBridge.CreateHashAlgorithm("SHA1"); break;
                case 7: hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA1"); break;
                case 1: hash = CryptoBridge.CreateHashAlgorithm("SHA256"); break;
                case 8: hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA256"); break;
                case 2: hash = CryptoBridge.CreateHashAlgorithm("SHA384"); break;
                case 9: hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA384"); break;
                case 3: hash = CryptoBridge.CreateHashAlgorithm("SHA512"); break;
                case 10: hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA512"); break;
                case 4: hash = CryptoBridge.CreateHashAlgorithm("MD2"); break;
                case 5: hash = CryptoBridge.CreateHashAlgorithm("MD4"); break;
                case 6: hash = CryptoBridge.CreateHashAlgorithm("MD5"); break;
                case 11: hash = CryptoBridge.CreateKeyedHashAlgorithm("HMACMD5"); break;
                default: hash = CryptoBridge.CreateHashAlgorithm("SHA1"); break;
            }
            return hash;
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Sets up encryption to the stored public key. It always generates a new ephemeral pair in
        /// software on the same curve, stores the encoded ephemeral point in base.Q as the header
        /// to emit, and calls InitCipher with the ephemeral scalar and the stored public point.
        /// Every call therefore yields new cipher and MAC keys.
        /// </summary>
        public void EnsurePublicKey() {
            if (!(publicX != null && base.D != null))
                throw new CryptographicException("ECC key not set.");

            CertificateInfo2 ephemeral = new CertificateInfo2();
            ephemeral.S = context.Offset;
            generateKeyPair(ephemeral);
            EcCurveData curve = ephemeral.F;
            // This encoded point is the header that TransformDecrypt expects: it must start with
            // 0x04 and be Ok bytes long.
            base.Q = EcCurveData.EncodePoint(ephemeral.W, ephemeral.i, curve, false, false);

            CertificateInfo2 recipient = new CertificateInfo2();
            recipient.W = publicX;
            recipient.i = base.D;
            recipient.S = context.Offset;
            InitCipher(ephemeral.j, recipient, base.Q, true);
        }

        /// <summary>
        /// One-shot encryption that returns header, ciphertext and MAC in one array. Data goes
        /// through in 65536-byte chunks, a multiple of both cipher block sizes, so nothing is
        /// carried between chunks before the final block. The size allows for padding. For example,
        /// a 65-byte header, 20-byte MAC, 100 data bytes and 16-byte blocks give 65 + 20 + 100 + 16
        /// - 4 = 197 bytes, with 112 of them ciphertext.
        /// </summary>
        public byte[] EncryptData(byte[] data) {
            int length = data.Length;
            int remaining = length;
            int offset = 0;
            int position = 0;
            EnsurePublicKey();
            int macLength = CryptoBridge.GetHashSize(context.KeyMaterial) / 8;
            int blockSize = CryptoBridge.GetInputBlockSize(cipherTransform);
            int headerLength = base.Q.Length;
            int total = headerLength + macLength + length + blockSize - length % blockSize;
            byte[] result = new byte[total];
            while (remaining > 0) {
                int chunk = Math.Min(65536, remaining);
                byte[] encrypted = TransformEncrypt(data, offset, chunk);
                Buffer.BlockCopy(encrypted, 0, result, position, encrypted.Length);
                position += encrypted.Length;
                offset += chunk;
                remaining -= chunk;
            }
            byte[] finalBlock = FinalizeEncrypt();
            Buffer.BlockCopy(finalBlock, 0, result, position, finalBlock.Length);
            return result;
        }

        /// <summary>
        /// One-shot decryption of header, ciphertext and MAC. FinalizeDecrypt checks the MAC before
        /// decrypting the last block, and its output is appended to the bulk output.
        /// </summary>
        public byte[] DecryptData(byte[] data) {
            EnsureCipherReady();
            int length = data.Length;
            byte[] decrypted = TransformDecrypt(data, 0, length);
            byte[] finalBlock = FinalizeDecrypt();
            // An empty final output lets the bulk array be returned without copying.
            if (finalBlock == null || finalBlock.Length == 0)
                return decrypted;
            byte[] result = new byte[decrypted.Length + finalBlock.Length];
            Buffer.BlockCopy(decrypted, 0, result, 0, decrypted.Length);
            Buffer.BlockCopy(finalBlock, 0, result, decrypted.Length, finalBlock.Length);
            return result;
        }

        /// <summary>
        /// Streaming encryption. The first call after setup writes the header from base.Q. Bytes
        /// left from the previous call in context.InitVector go in front of the new data. Whole
        /// blocks are then encrypted, each ciphertext block fed into the MAC in
        /// context.KeyMaterial. A trailing partial block is kept for the next call or for
        /// FinalizeEncrypt.
        /// </summary>
        public byte[] TransformEncrypt(byte[] data, int offset, int count) {
            if (count == 0)
                return EmptyBytes;

            bool hasHeader = false;
            // With neither cipher nor MAC, no message is in progress, so a new ephemeral key and
            // header are created.
            if (cipherTransform == null && context.KeyMaterial == null)
                EnsurePublicKey();
            if (base.Q != null)
                hasHeader = true;

            int blockSize = CryptoBridge.GetInputBlockSize(cipherTransform);
            int pending = context.InitVector == null ? 0 : context.InitVector.Length;
            int outputLength;
            // The header call sizes output from count alone, since pending bytes exist only after
            // an earlier call has already written the header. For example, a 65-byte header, 40
            // data bytes and 16-byte blocks give 65 + 32 bytes, and 8 bytes are kept.
            if (hasHeader)
                outputLength = base.Q.Length + count / blockSize * blockSize;
            else
                outputLength = (count + pending) / blockSize * blockSize;

            byte[] output = new byte[outputLength];
            int position = 0;
            if (hasHeader) {
                Buffer.BlockCopy(base.Q, 0, output, position, base.Q.Length);
                position += base.Q.Length;
                // Clearing base.Q makes later calls for the same message skip the header.
                base.Q = null;
            }

            byte[] input;
            int inputOffset;
            int inputCount;
            // Pending bytes are joined with the new data in a fresh array, and the pending buffer
            // is emptied before encryption.
            if (pending > 0) {
                inputCount = pending + count;
                inputOffset = 0;
                input = new byte[inputCount];
                Buffer.BlockCopy(context.InitVector, 0, input, 0, pending);
                Buffer.BlockCopy(data, offset, input, pending, count);
                context.InitVector = null;
            }
            else {
                input = data;
                inputOffset = offset;
                inputCount = count;
            }

            while (inputCount / blockSize > 0) {
                int written;
                try {
                    written = cipherTransform.TransformBlock(input, inputOffset, inputCount / blockSize * blockSize, output, position);
                }
                catch (Exception e) {
                    throw new CryptographicException(e.Message);
                }
                // Encrypt-then-MAC: the MAC receives the ciphertext just written, never the
                // plaintext.
                context.KeyMaterial.TransformBlock(output, position, written, output, position);
                position += written;
                inputOffset += written;
                inputCount -= written;
            }

            // A partial block remains. It is copied out because input may be the caller's own
            // array.
            if (inputCount > 0) {
                context.InitVector = new byte[inputCount];
                Array.Copy(input, inputOffset, context.InitVector, 0, inputCount);
            }
            return output;
        }

        /// <summary>
        /// Encrypts the pending bytes with padding and feeds that final ciphertext to the MAC, then
        /// finishes the MAC over base.b and appends it. Cipher, MAC and pending bytes are then
        /// reset, so the next TransformEncrypt starts a new message with a new ephemeral key.
        /// </summary>
        public byte[] FinalizeEncrypt() {
            int blockSize = CryptoBridge.GetInputBlockSize(cipherTransform);
            int pending = context.InitVector == null ? 0 : context.InitVector.Length;
            int length = blockSize + CryptoBridge.GetHashSize(context.KeyMaterial) / 8;
            byte[] output = new byte[length];
            int position = 0;
            if (context.InitVector == null)
                context.InitVector = EmptyBytes;

            byte[] finalBlock;
            try {
                // With padding, a full final block is produced even when nothing is pending, and
                // that block is also fed to the MAC.
                finalBlock = cipherTransform.TransformFinalBlock(context.InitVector, 0, pending);
            }
            catch (Exception e) {
                throw new CryptographicException(e.Message);
            }
            Buffer.BlockCopy(finalBlock, 0, output, position, finalBlock.Length);
            position += finalBlock.Length;
            context.KeyMaterial.TransformBlock(finalBlock, 0, finalBlock.Length, finalBlock, 0);
            byte[] mac = ComputeMac(context.KeyMaterial, base.b, context.IsFinalBlock);
            Buffer.BlockCopy(mac, 0, output, position, mac.Length);
            cipherTransform = null;
            context.KeyMaterial = null;
            context.InitVector = null;
            return output;
        }

        /// <summary>
        /// Prepares decryption with the stored key pair. It clears any header in base.Q and sets Ok
        /// to the expected header length, 2 * coordinate bytes + 1. For a CountLeadingZeroBits
        /// value of 256, the first encoding gives 2 * 32 + 1 = 65.
        /// </summary>
        public void EnsureCipherReady() {
            if (!(publicX != null && base.D != null && privateKey != null))
                throw new CryptographicException("ECC key not set.");
            base.Q = null;
            ensureCurve();
            if (context.Transform.PointEncoding == 24577)
                Ok = (((EcCurveData.CountLeadingZeroBits(context.Transform.Prime) + 7) >> 3) << 1) + 1;
            else
                Ok = (((EcCurveData.CountLeadingZeroBits(context.Transform.Prime) + 7 - 1) >> 3) << 1) + 1;
        }

        /// <summary>
        /// Streaming decryption. Header bytes are gathered in base.Q until Ok bytes are present.
        /// The complete header must start with 0x04 and hold a point on the curve, and InitCipher
        /// then derives the keys from the private scalar and that point. Later input is joined with
        /// the pending bytes. Only blocks that cannot be the last block or part of the MAC are
        /// decrypted.
        /// </summary>
        public byte[] TransformDecrypt(byte[] data, int offset, int count) {
            if (count == 0)
                return EmptyBytes;

            byte[] input;
            int inputOffset;
            int inputCount;
            if (!(base.Q != null && base.Q.Length >= Ok)) {
                int have = base.Q == null ? 0 : base.Q.Length;
                int take = Math.Min(count, Ok - have);
                byte[] header = new byte[take + have];
                if (have > 0)
                    Buffer.BlockCopy(base.Q, 0, header, 0, have);
                Buffer.BlockCopy(data, offset, header, have, take);
                offset += take;
                base.Q = header;
                // The header is checked only once complete; a partial header may arrive across
                // several calls.
                if (Ok == base.Q.Length) {
                    if (base.Q[0] != 4)
                        throw new CryptographicException("Public key not found");
                    int coordinateLength = (Ok - 1) >> 1;
                    byte[] x = new byte[coordinateLength];
                    byte[] y = new byte[coordinateLength];
                    Buffer.BlockCopy(base.Q, 1, x, 0, coordinateLength);
                    Buffer.BlockCopy(base.Q, 1 + coordinateLength, y, 0, coordinateLength);
                    if (!VerifyCurvePoint(context.Transform, null, x, y))
                        throw new CryptographicException("Public key not found");
                    CertificateInfo2 sender = new CertificateInfo2();
                    sender.W = x;
                    sender.i = y;
                    sender.S = context.Offset;
                    InitCipher(privateKey, sender, base.Q, false);
                }
                // take now counts the data bytes after the header in this call. When there are
                // none, there is nothing more to do yet.
                take = count - take;
                if (take > 0) {
                    context.InitVector = new byte[take];
                    Buffer.BlockCopy(data, offset, context.InitVector, 0, take);
                    input = context.InitVector;
                    inputOffset = 0;
                    inputCount = take;
                }
                else {
                    return EmptyBytes;
                }
            }
            else {
                int pending = context.InitVector == null ? 0 : context.InitVector.Length;
                if (pending > 0) {
                    inputCount = pending + count;
                    inputOffset = 0;
                    input = new byte[inputCount];
                    Buffer.BlockCopy(context.InitVector, 0, input, 0, pending);
                    Buffer.BlockCopy(data, offset, input, pending, count);
                }
                else {
                    input = data;
                    inputOffset = offset;
                    inputCount = count;
                }
            }

            int macLength = CryptoBridge.GetHashSize(context.KeyMaterial) / 8;
            byte[] output = EmptyBytes;
            // The MAC length plus one full block is held back: the last block must reach
            // TransformFinalBlock for unpadding, and the MAC must reach FinalizeDecrypt. For
            // example, a 20-byte MAC, 16-byte blocks and 100 input bytes give available 80 and
            // blocks 80 / 16 - 1 = 4, so 64 bytes are decrypted and 36 kept.
            if (inputCount > macLength) {
                int available = inputCount - macLength;
                int blockSize = CryptoBridge.GetInputBlockSize(cipherTransform);
                int blocks = available / blockSize - 1;
                if (blocks > 0) {
                    output = new byte[blocks * blockSize];
                    int position = 0;
                    // The ciphertext is fed into the MAC before it is decrypted, matching the
                    // order used during encryption.
                    context.KeyMaterial.TransformBlock(input, inputOffset, output.Length, input, inputOffset);
                    while (blocks > 0) {
                        int written;
                        try {
                            written = cipherTransform.TransformBlock(input, inputOffset, output.Length, output, position);
                        }
                        catch (Exception e) {
                            throw new CryptographicException(e.Message);
                        }
                        position += written;
                        inputOffset += written;
                        inputCount -= written;
                        available -= written;
                        blocks = available / blockSize - 1;
                    }
                }
            }

            // All bytes not decrypted, including the held-back block and the MAC, become the
            // pending bytes for the next call or FinalizeDecrypt.
            context.InitVector = new byte[inputCount];
            Array.Copy(input, inputOffset, context.InitVector, 0, inputCount);
            return output;
        }

        /// <summary>
        /// Splits the pending bytes into last ciphertext and MAC, feeds the ciphertext to the MAC,
        /// and recomputes the MAC over base.b. The comparison ORs the XOR of every byte pair, so
        /// all bytes are examined whatever the mismatch position. Only after a match is the last
        /// block decrypted and unpadded.
        /// </summary>
        public byte[] FinalizeDecrypt() {
            if (context.KeyMaterial == null)
                throw new CryptographicException("Invalid cipher.");
            int macLength = CryptoBridge.GetHashSize(context.KeyMaterial) / 8;
            // Fewer pending bytes than one MAC length cannot hold a MAC, so the input is rejected.
            if (!(context.InitVector != null && context.InitVector.Length >= macLength))
                throw new CryptographicException("Invalid cipher.");

            int dataLength = context.InitVector.Length - macLength;
            byte[] result = EmptyBytes;
            if (dataLength > 0)
                context.KeyMaterial.TransformBlock(context.InitVector, 0, dataLength, context.InitVector, 0);

            byte[] mac = ComputeMac(context.KeyMaterial, base.b, context.IsFinalBlock);
            int diff = 0;
            for (int i = 0; i < mac.Length; i++) {
                diff |= mac[i] ^ context.InitVector[dataLength + i];
            }
            if (diff != 0)
                throw new CryptographicException("Invalid MAC value");

            // With no ciphertext before the MAC there is nothing to unpad, and the empty result is
            // returned.
            if (dataLength > 0) {
                try {
                    result = cipherTransform.TransformFinalBlock(context.InitVector, 0, dataLength);
                }
                catch (Exception e) {
                    throw new CryptographicException(e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the cipher and MAC for one message. The KDF hash comes from context.BlockSize,
        /// the cipher (Triple DES or AES, in CBC mode) from context.FeedbackSize, and the HMAC from
        /// OO. DeriveKdf expands the agreement secret, optionally prefixed by the header, to cipher
        /// key plus MAC key length, and the result is split in the order set by Oi. Both sides must
        /// share all these settings, or the keys differ and the MAC check fails.
        /// </summary>
        private void InitCipher(byte[] secretKey, CertificateInfo2 other, byte[] header, bool encrypt) {
            HashAlgorithm kdfHash;
            if (context.BlockSize == 0)
                kdfHash = CryptoBridge.CreateHashAlgorithm("SHA1");
            else if (context.BlockSize == 1)
                kdfHash = CryptoBridge.CreateHashAlgorithm("SHA224");
            else if (context.BlockSize == 2)
                kdfHash = CryptoBridge.CreateHashAlgorithm("SHA256");
            else if (context.BlockSize == 3)
                kdfHash = CryptoBridge.CreateHashAlgorithm("SHA384");
            else
                kdfHash = CryptoBridge.CreateHashAlgorithm("SHA512");

            SymmetricAlgorithm cipher;
            if (context.FeedbackSize == 0) {
                cipher = CryptoBridge.CreateSymmetricAlgorithm("3DES");
                CryptoBridge.SetCipherMode(cipher, CipherMode.CBC);
                CryptoBridge.SetFeedbackSize(cipher, 192);
            }
            else {
                cipher = CryptoBridge.CreateSymmetricAlgorithm("AES");
                CryptoBridge.SetCipherMode(cipher, CipherMode.CBC);
                if (context.FeedbackSize == 1)
                    CryptoBridge.SetFeedbackSize(cipher, 128);
                else
                    CryptoBridge.SetFeedbackSize(cipher, 256);
            }

            if (OO == 0)
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA1");
            else if (OO == 1)
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA224");
            else if (OO == 2)
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA256");
            else if (OO == 3)
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA384");
            else if (OO == 4)
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACSHA512");
            else
                context.KeyMaterial = (HashProvider)CryptoBridge.CreateKeyedHashAlgorithm("HMACRIPEMD160");

            context.KeyMaterial.Initialize();
            // The MAC key length equals the HMAC output size, 20 bytes for HMAC-SHA1. The cipher
            // key length is CryptoBridge.GetBlockSize(cipher) / 8.
            int macKeyLength = CryptoBridge.GetHashSize(context.KeyMaterial) / 8;
            int keyLength = CryptoBridge.GetBlockSize(cipher) / 8;

            byte[] secret = ComputeAgreement(secretKey, other, cofactorMode);
            // With the option on, the secret becomes header || shared value. The header is the
            // encoded ephemeral point, so both sides hold the same bytes.
            if (context.IsFinalBlock) {
                byte[] combined = new byte[header.Length + secret.Length];
                Buffer.BlockCopy(header, 0, combined, 0, header.Length);
                Buffer.BlockCopy(secret, 0, combined, header.Length, secret.Length);
                secret = combined;
            }

            // Or tells DeriveKdf whether its counter starts at 0 or 1; both sides must use the
            // same value.
            byte[] keyData = DeriveKdf(secret, sharedInfo, kdfHash, keyLength + macKeyLength, Or);
            byte[] key = new byte[keyLength];
            byte[] macKey = new byte[macKeyLength];
            // With Oi == 0 the cipher key comes first. For example, with a 16-byte cipher key and
            // a 20-byte MAC key, bytes 0–15 are the cipher key and bytes 16–35 the MAC key.
            // Otherwise the MAC key comes first.
            if (Oi == 0) {
                Buffer.BlockCopy(keyData, 0, key, 0, keyLength);
                Buffer.BlockCopy(keyData, keyLength, macKey, 0, macKeyLength);
            }
            else {
                Buffer.BlockCopy(keyData, 0, macKey, 0, macKeyLength);
                Buffer.BlockCopy(keyData, macKeyLength, key, 0, keyLength);
            }

            // base.m supplies the IV when set; otherwise a zero-filled array of
            // CryptoBridge.GetKeySize(cipher) / 8 bytes is used on both sides.
            byte[] iv;
            if (base.m != null && base.m.Length > 0)
                iv = base.m;
            else
                iv = new byte[CryptoBridge.GetKeySize(cipher) / 8];

            // Padding comes from context.PaddingMode, PKCS7 unless changed, and both finalize
            // methods depend on it for the last block.
            CryptoBridge.SetPaddingMode(cipher, context.PaddingMode);
            if (encrypt)
                cipherTransform = cipher.CreateEncryptor(key, iv);
            else
                cipherTransform = cipher.CreateDecryptor(key, iv);
            context.KeyMaterial.SetKey(macKey);
        }

        #endregion

        #region EdDSA

        /// <summary>
        /// EdDSA signing of data with the stored pair; the secret in context.Buffer and base.x must
        /// have the same length. 32-byte keys give a 64-byte signature, using the prehashed variant
        /// when context.Done is set, the context variant when base.V is non-empty, and the plain
        /// one otherwise. 57-byte keys give 114 bytes through the prehashed or the wide variant,
        /// always passing base.V.
        /// </summary>
        public byte[] ComputeSharedSecret(byte[] data) {
            if (!(context.Buffer != null && base.x != null && context.Buffer.Length == base.x.Length))
                throw new CryptographicException("Bad key material.");

            byte[] signature;
            if (context.Buffer.Length == 32) {
                signature = new byte[64];
                if (context.Done)
                    EdDsaEngine.SignPrehashed(data, 0, data.Length, true, base.V, base.x, context.Buffer, signature);
                else if (base.V != null && base.V.Length != 0)
                    EdDsaEngine.SignWithContext(data, 0, data.Length, base.V, base.x, context.Buffer, signature);
                else
                    EdDsaEngine.Sign(data, 0, data.Length, base.x, context.Buffer, signature);
            }
            else if (context.Buffer.Length == 57) {
                signature = new byte[114];
                if (context.Done)
                    EdDsaEngine.SignPrehashedWide(data, 0, data.Length, true, base.V, base.x, context.Buffer, signature);
                else
                    EdDsaEngine.SignWide(data, 0, data.Length, base.V, base.x, context.Buffer, signature);
            }
            else {
                throw new CryptographicException("Bad key material.");
            }
            return signature;
        }

        /// <summary>
        /// Returns false unless the key length fits the curve index (32 for 3, 57 for 4) and the
        /// signature length fits the key (64 or 114). It then picks the same variant as
        /// ComputeSharedSecret, so signatures made there verify here.
        /// </summary>
        public bool VerifyWithPoint(byte[] data, byte[] signature) {
            if (context.Offset == 3) {
                if (!(base.x != null && base.x.Length == 32))
                    return false;
            }
            else if (context.Offset == 4) {
                if (!(base.x != null && base.x.Length == 57))
                    return false;
            }
            else {
                return false;
            }

            if (base.x.Length == 32) {
                if (signature.Length != 64)
                    return false;
                if (context.Done)
                    return EdDsaEngine.VerifyPrehashedWithContext(data, 0, data.Length, true, base.V, base.x, signature);
                if (base.V != null && base.V.Length != 0)
                    return EdDsaEngine.VerifyWithContext(data, 0, data.Length, base.V, base.x, signature);
                return EdDsaEngine.Verify(data, 0, data.Length, base.x, signature);
            }
            if (base.x.Length == 57) {
                if (signature.Length != 114)
                    return false;
                if (context.Done)
                    return EdDsaEngine.VerifyPrehashedWide(data, 0, data.Length, true, base.V, base.x, signature);
                return EdDsaEngine.VerifyWide(data, 0, data.Length, base.V, base.x, signature);
            }
            return false;
        }

        private bool IsEdDsaCurve() {
            return context.Offset == 4 || context.Offset == 3;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Finishes a MAC whose ciphertext input has already been fed. It adds the label if present
        /// and, when appendLength is set, an 8-byte bit length from TextCodec3.LongToBytesSized. A
        /// 16-byte label adds the value 128; with no label, 8 zero bytes are added.
        /// </summary>
        private static byte[] ComputeMac(HashProvider mac, byte[] label, bool appendLength) {
            if (label != null)
                mac.TransformBlock(label, 0, label.Length, label, 0);
            if (appendLength) {
                byte[] lengthBytes;
                if (label != null)
                    lengthBytes = TextCodec3.LongToBytesSized(label.Length * 8L, 8);
                else
                    lengthBytes = new byte[8];
                mac.TransformBlock(lengthBytes, 0, lengthBytes.Length, lengthBytes, 0);
            }
            mac.TransformFinalBlock(EmptyBytes, 0, 0);
            return CryptoBridge.GetHashValue(mac);
        }

        /// <summary>
        /// Expands secret into keyLength bytes, where each round hashes secret || 4-byte big-endian
        /// counter || info. The round count is ceil(keyLength / hashLength); mode 0 counts from 0
        /// and mode 1 from 1, giving the same count. For example, 36 bytes with SHA-1 take 2 rounds
        /// (counters 0 and 1, or 1 and 2), and the second digest supplies only 36 - 20 = 16 bytes.
        /// </summary>
        private static byte[] DeriveKdf(byte[] secret, byte[] info, HashAlgorithm hash, int keyLength, int counterMode) {
            int hashLength = CryptoBridge.GetHashSize(hash) / 8;
            int rounds = (keyLength - 1) / hashLength + 1;
            int counter;
            if (counterMode == 0) {
                counter = 0;
                rounds--;
            }
            else {
                counter = 1;
            }
            if (info == null)
                info = EmptyBytes;

            byte[] result = new byte[keyLength];
            int position = 0;
            while (counter <= rounds) {
                byte[] counterBytes = TextCodec3.IntToBigEndianBytes(counter, 4);
                hash.Initialize();
                hash.TransformBlock(secret, 0, secret.Length, secret, 0);
                hash.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
                hash.TransformFinalBlock(info, 0, info.Length);
                byte[] digest = CryptoBridge.GetHashValue(hash);
                if (counter == rounds)
                    Buffer.BlockCopy(digest, 0, result, position, keyLength - position);
                else
                    Buffer.BlockCopy(digest, 0, result, position, hashLength);
                position += hashLength;
                counter++;
            }
            return result;
        }

        /// <summary>
        /// Turns a DER signature into fixed-width r || s using CurveByteLength. For example, a
        /// 33-byte r with a leading zero on curve 0 becomes 32 bytes, giving a 64-byte result.
        /// Input that TryReadIntegerPair cannot parse is returned unchanged.
        /// </summary>
        protected static byte[] NormalizeSignature(byte[] signature, int curveId) {
            Qy pair = new Qy();
            bool isDer = CryptoBridge.TryReadIntegerPair(signature, pair);
            byte[] result;
            if (!isDer) {
                result = signature;
            }
            else {
                int size = CurveByteLength(curveId);
                pair.h = getKeyFromByteArray(pair.h, size);
                pair.Y = getKeyFromByteArray(pair.Y, size);
                byte[] raw = new byte[pair.h.Length + pair.Y.Length];
                Buffer.BlockCopy(pair.h, 0, raw, 0, pair.h.Length);
                Buffer.BlockCopy(pair.Y, 0, raw, pair.h.Length, pair.Y.Length);
                result = raw;
            }
            return result;
        }

        /// <summary>
        /// Splits a raw signature into equal halves for r and s and DER-encodes them; a 64-byte
        /// input gives two 32-byte integers.
        /// </summary>
        protected static byte[] ToDerSignature(byte[] signature) {
            byte[] r = new byte[signature.Length / 2];
            byte[] s = new byte[r.Length];
            Buffer.BlockCopy(signature, 0, r, 0, r.Length);
            Buffer.BlockCopy(signature, r.Length, s, 0, s.Length);
            return CryptoBridge.EncodeDerSignature(r, s);
        }

        /// <summary>
        /// Checks key material against curve data, and without a scalar both coordinates are
        /// required. With coordinates, ScalarMath.K or ScalarMath.E (chosen by PointEncoding) must
        /// return -1 for each coordinate against p, and ScalarMath.B or ScalarMath.h must accept
        /// the point. With a scalar, n must exceed d. If coordinates are also given, the point
        /// recomputed from d must equal them; a scalar without both coordinates gets only the range
        /// check.
        /// </summary>
        public static bool VerifyCurvePoint(EcCurveData ecc, byte[] privateKeyBytes, byte[] publicKeyX, byte[] publicKeyY) {
            var keyXLength = publicKeyX == null ? 0 : publicKeyX.Length;
            var keyYLength = publicKeyY == null ? 0 : publicKeyY.Length;
            var privateKeyLength = privateKeyBytes == null ? 0 : privateKeyBytes.Length;

            if (privateKeyLength == 0 && (keyXLength == 0 || keyYLength == 0))
                return false;

            var a = new BigNumber();
            var b = new BigNumber();
            var p = new BigNumber();
            var gx = new BigNumber();
            var gy = new BigNumber();
            var rx = new BigNumber();
            var ry = new BigNumber();
            var n = new BigNumber();
            var d = new BigNumber();
            var qx = new BigNumber();
            var qy = new BigNumber();

            BigNumber.ReadBigEndianBytes(ecc.Prime, 0, ecc.Prime.Length, p);
            BigNumber.ReadBigEndianBytes(ecc.Order, 0, ecc.Order.Length, n);

            EcCurveData.ConvertToBigNumber(ecc.CoefficientA, p, ref a);
            EcCurveData.ConvertToBigNumber(ecc.CoefficientB, p, ref b);
            EcCurveData.ConvertToBigNumber(ecc.GeneratorX, p, ref gx);
            EcCurveData.ConvertToBigNumber(ecc.GeneratorY, p, ref gy);

            if (keyXLength > 0)
                EcCurveData.ConvertToBigNumber(publicKeyX, p, ref qx);
            if (keyYLength > 0)
                EcCurveData.ConvertToBigNumber(publicKeyY, p, ref qy);
            if (privateKeyLength > 0)
                BigNumber.ReadBigEndianBytes(privateKeyBytes, 0, privateKeyBytes.Length, d);

            bool bVerOk = false;
            if (keyXLength > 0 && keyYLength > 0) {
                if (ecc.PointEncoding == 24577) {
                    bVerOk = ScalarMath.K(qx, p, p) == -1 && ScalarMath.K(qy, p, p) == -1;
                }
                else {
                    bVerOk = ScalarMath.E(qx, p, p) == -1 && ScalarMath.E(qy, p, p) == -1;
                }

                if (!bVerOk)
                    return false;

                if (ecc.PointEncoding == 24577)
                    bVerOk = ScalarMath.B(qx, qy, a, b, p, ecc.CurveId);
                else
                    bVerOk = ScalarMath.h(qx, qy, a, b, p, ecc.CurveId);
                if (!bVerOk)
                    return false;
            }

            if (privateKeyLength > 0) {
                bVerOk = BigNumber.IsGreater(n, d);
                if (!bVerOk)
                    return false;

                if (keyXLength > 0 && keyYLength > 0) {
                    if (ecc.PointEncoding == 24577) {
                        ScalarMath.a(gx, gy, p, a, d, ecc.CurveId, ref rx, ref ry);
                        bVerOk = ScalarMath.K(qx, rx, p) == 0 && ScalarMath.K(qy, ry, p) == 0;
                    }
                    else {
                        ScalarMath.h(gx, gy, a, b, p, d, ecc.CurveId, ref rx, ref ry);
                        bVerOk = ScalarMath.E(qx, rx, p) == 0 && ScalarMath.E(qy, ry, p) == 0;
                    }
                }
            }
            return bVerOk;
        }

        #endregion

        /// <summary>
        /// Parameter list passed to NCryptDeriveKey. The field order is the layout native code
        /// reads, so it must not change.
        /// </summary>
        internal struct BufferDescriptor {
            public int Version;
            public int BufferCount;
            public IntPtr Buffers;
        }

        /// <summary>
        /// One parameter entry: byte length, a type code from the KdfHashAlgorithm to
        /// KdfSuppPrivInfo values, and a pointer to unmanaged data that the caller frees after
        /// derivation.
        /// </summary>
        internal struct BufferEntry {
            public int Length;
            public int BufferType;
            public IntPtr Data;
        }
    }
}
