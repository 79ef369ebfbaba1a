/*
 * Holds one elliptic-curve key and signs or verifies digests with it, on curve indices 0 to 2 for
 * ECDSA and 3 and 4 for EdDSA. The curveId field chooses the Edwards or Weierstrass branch in each
 * public method, and useNativeProvider chooses between Windows CNG calls in ncrypt.dll and the
 * managed BigNumber2 and PointMath arithmetic. A key is created on the first ExportParameters call
 * when none is held. Each native call builds a CNG blob from the held coordinates, imports it into
 * a fresh handle and frees the handle afterwards. Static helpers convert between curve indices,
 * OIDs and byte widths, and between raw and DER signatures.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
    /// <summary>
    /// Key material lives in instance fields. A null publicX means no Weierstrass key has been
    /// imported or generated yet, and the Edwards arrays stay null until BuildKeyBlob or
    /// ImportEdDsaKey fills them.
    /// </summary>
    internal sealed class EcdsaCngKey : AsymmetricKeyBase
    {
        /// <summary>
        /// Both values are compared with CurveParameters.FieldType to pick prime-field or
        /// binary-field point arithmetic. Any other field type makes the managed paths throw
        /// "Unsupported field".
        /// </summary>
        private const int PrimeField = 24577;
        private const int BinaryField = 24578;

        /// <summary>
        /// Each import returns a status code, where zero means success. SetLastError is false, so
        /// that code is the only error information, and callers hand every non-zero code to
        /// CheckStatus. CharSet.Unicode marshals the string arguments as UTF-16.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptOpenStorageProvider(out nint providerHandle, string providerName, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptCreatePersistedKey(nint providerHandle, out nint keyHandle, string algorithmId, string keyName, int legacyKeySpec, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptSetProperty(nint handle, string property, byte[] input, int inputSize, uint flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptFinalizeKey(nint keyHandle, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptExportKey(nint keyHandle, nint exportKeyHandle, string blobType, nint parameterList, byte[] output, int outputSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptSignHash(nint keyHandle, nint paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, out int resultSize, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptVerifySignature(nint keyHandle, nint paddingInfo, byte[] hash, int hashSize, byte[] signature, int signatureSize, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptImportKey(nint providerHandle, nint importKeyHandle, string blobType, nint parameterList, out nint keyHandle, byte[] data, int dataSize, int flags);
        [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint NCryptFreeObject(nint handle);

        /// <summary>
        /// Only indices 0, 1 and 2 map to a static parameter set. The Edwards indices 3 and 4, like
        /// any other value, return null, so callers must check the result.
        /// </summary>
        public static CurveParameters GetCurve(int curveIndex)
        {
            if (curveIndex == 0)
            {
                return CurveParameters.P256;
            }
            if (curveIndex == 1)
            {
                return CurveParameters.P384;
            }
            if (curveIndex == 2)
            {
                return CurveParameters.P521;
            }
            return null;
        }

        /// <summary>
        /// A curve matches only when all six of prime, A, B, Gx, Gy and order equal that named
        /// curve's values. The first match in the order P-256, P-384, P-521 wins, and no match
        /// returns -1. Field type and cofactor are not compared.
        /// </summary>
        public static int IdentifyCurve(CurveParameters parameters)
        {
            if (ParametersEqual(parameters.Prime, CurveParameters.P256.Prime) && ParametersEqual(parameters.A, CurveParameters.P256.A) && ParametersEqual(parameters.B, CurveParameters.P256.B) && ParametersEqual(parameters.Gx, CurveParameters.P256.Gx) && ParametersEqual(parameters.Gy, CurveParameters.P256.Gy) && ParametersEqual(parameters.Order, CurveParameters.P256.Order))
            {
                return 0;
            }
            if (ParametersEqual(parameters.Prime, CurveParameters.P384.Prime) && ParametersEqual(parameters.A, CurveParameters.P384.A) && ParametersEqual(parameters.B, CurveParameters.P384.B) && ParametersEqual(parameters.Gx, CurveParameters.P384.Gx) && ParametersEqual(parameters.Gy, CurveParameters.P384.Gy) && ParametersEqual(parameters.Order, CurveParameters.P384.Order))
            {
                return 1;
            }
            if (ParametersEqual(parameters.Prime, CurveParameters.P521.Prime) && ParametersEqual(parameters.A, CurveParameters.P521.A) && ParametersEqual(parameters.B, CurveParameters.P521.B) && ParametersEqual(parameters.Gx, CurveParameters.P521.Gx) && ParametersEqual(parameters.Gy, CurveParameters.P521.Gy) && ParametersEqual(parameters.Order, CurveParameters.P521.Order))
            {
                return 2;
            }
            return -1;
        }

        /// <summary>
        /// Two references to the same array, or two nulls, are equal. A single null is not.
        /// Otherwise both arrays pass through CryptoHelper.TrimLeadingZero before their contents
        /// are compared, so an encoding with an extra leading zero byte still matches the shorter
        /// one.
        /// </summary>
        private static bool ParametersEqual(byte[] first, byte[] second)
        {
            if (first == second)
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            return ByteBuilder.ContentEquals(CryptoHelper.TrimLeadingZero(first), CryptoHelper.TrimLeadingZero(second));
        }

        /// <summary>
        /// The OID is compared case-insensitively with the five OID fields at the end of the class.
        /// The indices it returns match CurveIndexToOid, CurveByteSize and the CurveKind constants,
        /// and an unknown OID gives -1.
        /// </summary>
        public static int OidToCurveIndex(string oid)
        {
            if (ByteUtils.EqualsIgnoreCase(oid, P256Oid))
            {
                return 0;
            }
            if (ByteUtils.EqualsIgnoreCase(oid, P384Oid))
            {
                return 1;
            }
            if (ByteUtils.EqualsIgnoreCase(oid, P521Oid))
            {
                return 2;
            }
            if (ByteUtils.EqualsIgnoreCase(oid, EdCurve25519Oid))
            {
                return 3;
            }
            if (ByteUtils.EqualsIgnoreCase(oid, EdCurve448Oid))
            {
                return 4;
            }
            return -1;
        }

        /// <summary>
        /// This reverses OidToCurveIndex. An unknown index returns an empty string, not null, so
        /// callers that test for null will not notice a miss.
        /// </summary>
        public static string CurveIndexToOid(int curveIndex)
        {
            switch (curveIndex)
            {
                case 0:
                    return P256Oid;
                case 1:
                    return P384Oid;
                case 2:
                    return P521Oid;
                case 3:
                    return EdCurve25519Oid;
                case 4:
                    return EdCurve448Oid;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Gives the byte width of a coordinate or scalar for each curve index, rounded up from the
        /// bit size. For P-521, (521 + 7) / 8 = 66. Unknown indices return -1, which BuildCngBlob
        /// does not reach because it rejects such curves itself.
        /// </summary>
        public static int CurveByteSize(int curveIndex)
        {
            switch (curveIndex)
            {
                case 0:
                    return 32;
                case 1:
                    return 48;
                case 2:
                    return 66;
                case 3:
                    return 32;
                case 4:
                    return 57;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Builds the uncompressed point form: tag byte 4, then x, then y, as given. For 32-byte
        /// coordinates the result is 1 + 32 + 32 = 65 bytes. The coordinates are not padded, so x
        /// and y must already have equal width for DecodePoint to split them back correctly.
        /// </summary>
        public static byte[] EncodePoint(bool compressed, byte[] x, byte[] y)
        {
            byte[] point = new byte[x.Length + y.Length + 1];
            if (compressed)
            {
                throw new AuthException("Unsupported compressed point.");
            }
            point[0] = 4;
            Array.Copy(x, 0, point, 1, x.Length);
            Array.Copy(y, 0, point, 1 + x.Length, y.Length);
            return point;
        }

        /// <summary>
        /// One leading zero byte is skipped, and the tag that follows must be 4. The coordinate
        /// width is half of the length minus one, so a 65-byte point, or a 66-byte point with a
        /// leading zero, gives (65 - 1) / 2 = 32 and (66 - 1) / 2 = 32. The ref arrays are filled
        /// in place and must already hold at least that many bytes.
        /// </summary>
        public static void DecodePoint(byte[] point, ref byte[] x, ref byte[] y)
        {
            int offset = 0;
            if (point[0] == 0)
            {
                offset++;
            }
            if (point[offset] != 4)
            {
                throw new AuthException("Unsupported compressed point.");
            }
            int size = (point.Length - 1) / 2;
            Array.Copy(point, offset + 1, x, 0, size);
            Array.Copy(point, offset + 1 + size, y, 0, size);
        }

        /// <summary>
        /// Weierstrass key parts. ExportParameters treats a null publicX as a request to create a
        /// key, and SignHash needs privateKey before it will sign.
        /// </summary>
        private byte[] privateKey = null;
        private byte[] publicX = null;
        private byte[] publicY = null;
        /// <summary>
        /// Filled from an imported or generated KeyBlob, or by EnsureCurve before managed signing
        /// and verification.
        /// </summary>
        private CurveParameters curve = null;
        /// <summary>
        /// When true, signatures are r followed by s at a fixed width. When false, signing emits
        /// DER. Verification accepts either form whatever this is set to.
        /// </summary>
        private bool ieeeFormat = true;
        /// <summary>
        /// Gates the ValidatePublicKey check in CheckKey and is passed to EdDsa.MatchesSecretKey on
        /// Edwards import.
        /// </summary>
        private bool validateKey = false;
        /// <summary>
        /// Replaces left-truncation of the digest with reduction modulo the order. In signing this
        /// holds only for DER output, and in verification only for a DER input signature.
        /// </summary>
        private bool reduceHash = false;
        /// <summary>
        /// Edwards key bytes. The length, 32 or 57, must match between the two arrays and decides
        /// which EdDsa routines are called.
        /// </summary>
        private byte[] edSecretKey = null;
        private byte[] edPublicKey = null;
        /// <summary>
        /// The prehash flag and the context together choose the EdDSA variant in SignEdDsa and
        /// VerifyEdDsa. The same settings must be in place on both sides for a signature to verify.
        /// </summary>
        private bool edDsaPrehash = false;
        private byte[] edDsaContext = EmptyContext;
        /// <summary>
        /// Curve index as used by the static helpers, with 0 as the default. It is read throughout
        /// the class and is replaced by ImportParameters and ImportEdDsaKey.
        /// </summary>
        private int curveId;
        /// <summary>
        /// When true, key generation, signing and verification go through ncrypt.dll. When false,
        /// they use the managed big-number arithmetic.
        /// </summary>
        private bool useNativeProvider;

        /// <summary>
        /// A new instance targets P-256 with the native provider and holds no key until one is
        /// imported or ExportParameters creates one.
        /// </summary>
        public EcdsaCngKey()
        {
            curveId = 0;
            useNativeProvider = true;
        }

        /// <summary>
        /// Sets only the native-provider switch described on useNativeProvider. It does not change
        /// any key already held.
        /// </summary>
        public void SetEphemeral(bool value)
        {
            useNativeProvider = value;
        }

        public void SetIeeeFormat(bool value)
        {
            ieeeFormat = value;
        }

        /// <summary>
        /// Call this before the first ExportParameters or ImportParameters. Generation, blob
        /// building and the Edwards routing read it, and ImportParameters overwrites it with the
        /// blob's CurveId.
        /// </summary>
        public void SetCurveId(int value)
        {
            curveId = value;
        }

        /// <summary>
        /// Edwards curves return BuildKeyBlob's result, which may create a key. Otherwise a key is
        /// generated once, when none is held, and the returned blob carries CurveId, X, Y and, on
        /// request, D. It does not carry Curve.
        /// </summary>
        public override KeyBlob ExportParameters(bool includePrivateParameters)
        {
            if (curveId == 3 || curveId == 4)
            {
                return BuildKeyBlob(includePrivateParameters);
            }
            if (publicX == null)
            {
                // The native branch fills publicX, publicY and privateKey through ImportCngBlob
                // from an exported private blob. It leaves curve as it was.
                if (useNativeProvider)
                {
                    GenerateKeyNative();
                }
                else
                {
                    // The managed branch fills a temporary blob and copies its array references
                    // and loaded curve into the fields. Keeping the curve means EnsureCurve need
                    // not reload it for managed signing.
                    KeyBlob generated = new KeyBlob();
                    generated.CurveId = curveId;
                    GenerateKeyPair(generated);
                    publicX = generated.X;
                    publicY = generated.Y;
                    privateKey = generated.D;
                    curve = generated.Curve;
                }
            }
            KeyBlob blob = new KeyBlob();
            blob.CurveId = curveId;
            blob.X = publicX;
            blob.Y = publicY;
            if (includePrivateParameters)
            {
                blob.D = privateKey;
            }
            return blob;
        }

        /// <summary>
        /// The Edwards check uses the curveId set before this call, so set the curve before
        /// importing an Edwards key. For other curves, the blob's CurveId and Curve then replace
        /// the current ones.
        /// </summary>
        public override void ImportParameters(KeyBlob parameters)
        {
            if (curveId == 3 || curveId == 4)
            {
                ImportEdDsaKey(parameters);
                return;
            }
            // A coordinate counts as missing when it is null or its bytes are all zero, since
            // Signum returns 0 for a zero magnitude. An X of 32 zero bytes therefore throws.
            bool valid = parameters.X != null && new BigNumber(1, parameters.X).Signum() != 0 && (parameters.Y != null && new BigNumber(1, parameters.Y).Signum() != 0);
            if (!valid)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            // The coordinates and the private value are copied into new arrays, so later changes
            // to the caller's arrays do not alter the held key.
            publicX = new byte[parameters.X.Length];
            Array.Copy(parameters.X, 0, publicX, 0, publicX.Length);
            publicY = new byte[parameters.Y.Length];
            Array.Copy(parameters.Y, 0, publicY, 0, publicY.Length);
            if (parameters.D != null)
            {
                privateKey = new byte[parameters.D.Length];
                Array.Copy(parameters.D, 0, privateKey, 0, privateKey.Length);
            }
            else
            {
                // A blob without D clears any earlier private key, leaving a verify-only key that
                // SignHash rejects.
                privateKey = null;
            }
            curveId = parameters.CurveId;
            curve = parameters.Curve;
        }

        /// <summary>
        /// Only curve indices 3 and 4 are accepted. A held public key is used as is. With only a
        /// secret key, the public key is derived from it. With neither, a new pair is generated: 32
        /// bytes each for index 3, 57 for index 4.
        /// </summary>
        public KeyBlob BuildKeyBlob(bool includePrivateParameters)
        {
            if (!(curveId == 3 || curveId == 4))
            {
                throw new CryptographicException("Invalid Curve.");
            }
            bool isCurve25519 = curveId == 3;
            if (edPublicKey == null && edSecretKey != null)
            {
                edPublicKey = EdDsa.DerivePublicKey(edSecretKey);
            }
            else if (edPublicKey == null && edSecretKey == null)
            {
                if (isCurve25519)
                {
                    edPublicKey = new byte[32];
                    edSecretKey = new byte[32];
                    EdDsa.GenerateKeyPair32(edPublicKey, edSecretKey);
                }
                else
                {
                    edPublicKey = new byte[57];
                    edSecretKey = new byte[57];
                    EdDsa.GenerateKeyPair57(edPublicKey, edSecretKey);
                }
            }
            KeyBlob blob = new KeyBlob();
            blob.PublicKey = edPublicKey;
            if (includePrivateParameters)
            {
                blob.SecretKey = edSecretKey;
            }
            return blob;
        }

        /// <summary>
        /// The pair is checked by EdDsa.MatchesSecretKey, with validateKey passed on, before
        /// anything is stored. A missing public key is then derived, and curveId follows the public
        /// key length: 32 gives 3 and any other length gives 4.
        /// </summary>
        public void ImportEdDsaKey(KeyBlob parameters)
        {
            if (!EdDsa.MatchesSecretKey(parameters.PublicKey, parameters.SecretKey, validateKey))
            {
                throw new CryptographicException("Specified EdDSA parameters are invalid.");
            }
            edSecretKey = parameters.SecretKey;
            edPublicKey = parameters.PublicKey;
            if (edSecretKey != null && edPublicKey == null)
            {
                edPublicKey = EdDsa.DerivePublicKey(edSecretKey);
            }
            curveId = edPublicKey.Length == 32 ? 3 : 4;
        }

        /// <summary>
        /// halg may be a hash name or a HashAlgorithm instance, as resolved by GetHashAlgorithm.
        /// For an Edwards key the digest, not the data, becomes the EdDSA message.
        /// </summary>
        public byte[] SignData(byte[] data, object halg)
        {
            HashAlgorithm hashAlgorithm = GetHashAlgorithm(halg);
            return SignHash(hashAlgorithm.ComputeHash(data));
        }

        /// <summary>
        /// Hashes with the caller's algorithm and passes the digest and signature to VerifyHash.
        /// Unlike SignData, this takes no hash name.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature, HashAlgorithm hashAlgorithm)
        {
            return VerifyHash(hashAlgorithm.ComputeHash(data), signature);
        }

        public byte[] SignHash(byte[] rgbHash)
        {
            // An Edwards-curve key takes the EdDSA path, which handles the prehash flag. The
            // argument is handed to SignEdDsa as the message, before any of the checks below.
            if (IsEdDsaCurve())
            {
                return SignEdDsa(rgbHash);
            }
            // The checks run in a fixed order: a null digest, then missing coordinates, then a
            // missing private key. Only then does useNativeProvider choose the backend.
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (publicX == null || publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }
            if (privateKey == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            if (useNativeProvider)
            {
                return SignHashNative(rgbHash);
            }
            return SignHashManaged(rgbHash);
        }

        public bool VerifyHash(byte[] rgbHash, byte[] rgbSignature)
        {
            // This mirrors SignHash: the Edwards path skips the null and parameter checks.
            if (IsEdDsaCurve())
            {
                return VerifyEdDsa(rgbHash, rgbSignature);
            }
            if (rgbHash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (rgbSignature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (publicX == null || publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }
            // Verification needs only the public coordinates. Both backends accept a raw or DER
            // signature.
            if (useNativeProvider)
            {
                return VerifyHashNative(rgbHash, rgbSignature);
            }
            return VerifyHashManaged(rgbHash, rgbSignature);
        }

        /// <summary>
        /// Layout: an 8-byte header, then X, Y and, for private blobs, D, all of equal width. An
        /// even fourth byte marks a private blob. A 104-byte private P-256 blob gives (104 - 8) / 3
        /// = 32. Widths under 32 throw, and curveId is left unchanged.
        /// </summary>
        public void ImportCngBlob(byte[] blob)
        {
            bool hasPrivateKey = blob[3] % 2 == 0;
            int partCount = hasPrivateKey ? 3 : 2;
            int size = (blob.Length - 8) / partCount;
            if (size < 32)
            {
                throw new AuthException("Invalid CNGKey");
            }
            publicX = new byte[size];
            publicY = new byte[size];
            int offset = 8;
            Array.Copy(blob, offset, publicX, 0, publicX.Length);
            offset += size;
            Array.Copy(blob, offset, publicY, 0, publicY.Length);
            if (hasPrivateKey)
            {
                privateKey = new byte[size];
                offset += size;
                Array.Copy(blob, offset, privateKey, 0, privateKey.Length);
            }
        }

        /// <summary>
        /// The header is "EC", a usage letter ('K' for key exchange, 'S' for signing), a digit for
        /// the curve and private or public form, and the 4-byte width. Each part follows, padded to
        /// CurveByteSize. ImportCngBlob skips 8 bytes, which fits this header if each character is
        /// written as one byte.
        /// </summary>
        private byte[] BuildCngBlob(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forKeyExchange)
        {
            SpecWriter writer = new SpecWriter();
            writer.Write("EC");
            writer.Write(forKeyExchange ? 'K' : 'S');
            int size = CurveByteSize(curveId);
            if (curveId == 0)
            {
                writer.Write(includePrivate ? "2" : "1");
            }
            else if (curveId == 1)
            {
                writer.Write(includePrivate ? "4" : "3");
            }
            else if (curveId == 2)
            {
                writer.Write(includePrivate ? "6" : "5");
            }
            else
            {
                // Only P-256, P-384 and P-521 can be expressed in this blob form. Edwards and
                // unknown indices throw with code 702.
                throw new AuthException(702, "Not supported curve.");
            }
            writer.Write(ByteUtils.Int32ToBytes(size, 4));
            writer.Write(PadToSize(x, size));
            writer.Write(PadToSize(y, size));
            if (includePrivate)
            {
                writer.Write(PadToSize(d, size));
            }
            return writer.ToArray();
        }

        /// <summary>
        /// Null input, or input already at the target size, returns the same array. Shorter input
        /// gains leading zeros, so a 31-byte value becomes 32 bytes starting with 0. Longer input
        /// loses leading zero bytes while it stays too long: a 33-byte value starting with 0
        /// becomes 32 bytes. A longer value whose first byte is non-zero comes back longer than
        /// size.
        /// </summary>
        public static byte[] PadToSize(byte[] value, int size)
        {
            if (value == null || value.Length == size)
            {
                return value;
            }
            if (value.Length < size)
            {
                ByteBuilder builder = new ByteBuilder();
                while (builder.Length() + value.Length < size)
                {
                    builder.AppendByte(0);
                }
                builder.AppendBytes(value);
                return builder.ToArray();
            }
            while (value.Length > 0 && value[0] == 0 && value.Length > size)
            {
                value = CryptoHelper.TrimLeadingZero(value);
            }
            return value;
        }

        /// <summary>
        /// These algorithm names go to NCryptCreatePersistedKey. Edwards and unknown indices give
        /// an empty string.
        /// </summary>
        private string GetAlgorithmName()
        {
            if (curveId == 0)
            {
                return P256AlgorithmName;
            }
            if (curveId == 1)
            {
                return P384AlgorithmName;
            }
            if (curveId == 2)
            {
                return P521AlgorithmName;
            }
            return "";
        }

        /// <summary>
        /// The provider is opened only when the handle is zero, so a handle the caller has already
        /// opened is reused. A failing open throws through CheckStatus.
        /// </summary>
        private void OpenProvider(ref nint providerHandle)
        {
            if (providerHandle.Equals(IntPtr.Zero))
            {
                uint status = NCryptOpenStorageProvider(out providerHandle, KeyStorageProviderName, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
            }
        }

        /// <summary>
        /// Three specific codes, one of which has two values, get fixed messages. Any other
        /// non-zero code is reported in lowercase hexadecimal after "Inner Error: 0x". Zero returns
        /// without throwing.
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (status == 0u)
            {
                return;
            }
            if (status == 2148073510u)
            {
                throw new AuthException("Inner Error: The supplied handle is invalid.");
            }
            if (status == 2148073512u || status == 2148073513u)
            {
                throw new AuthException("Inner Error: The buffer supplied to a function was too small.");
            }
            if (status == 2148073511u)
            {
                throw new AuthException("Inner Error: The parameter is incorrect.");
            }
            throw new AuthException("Inner Error: 0x" + Convert.ToString(status, 16));
        }

        /// <summary>
        /// Follows the CNG size-query pattern: the first NCryptSignHash call with a null buffer
        /// returns the needed length, and the second fills the buffer. The raw r-then-s result from
        /// CNG is rewritten as DER when ieeeFormat is false. The key is imported fresh with its
        /// private part on each call.
        /// </summary>
        private byte[] SignHashNative(byte[] rgbHash)
        {
            byte[] signature = null;
            nint providerHandle = IntPtr.Zero;
            nint keyHandle = IntPtr.Zero;
            ImportKeyNative(publicX, publicY, privateKey, true, false, ref keyHandle, ref providerHandle);
            try
            {
                int size = 0;
                uint status = NCryptSignHash(keyHandle, IntPtr.Zero, rgbHash, rgbHash.Length, null, 0, out size, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                signature = new byte[size];
                status = NCryptSignHash(keyHandle, IntPtr.Zero, rgbHash, rgbHash.Length, signature, signature.Length, out size, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                if (!ieeeFormat)
                {
                    signature = EncodeSignatureDer(signature);
                }
            }
            finally
            {
                // Both handles are released even when signing throws. FreeHandle skips zero
                // handles.
                FreeHandle(ref providerHandle);
                FreeHandle(ref keyHandle);
            }
            return signature;
        }

        /// <summary>
        /// A DER signature is first rewritten as fixed-width r then s, because CNG verifies raw
        /// signatures. Only the public blob is imported. Any non-zero status, malformed input
        /// included, is returned as false rather than thrown.
        /// </summary>
        private bool VerifyHashNative(byte[] rgbHash, byte[] rgbSignature)
        {
            rgbSignature = ToRawSignature(rgbSignature, curveId);
            nint providerHandle = IntPtr.Zero;
            nint keyHandle = IntPtr.Zero;
            try
            {
                ImportKeyNative(publicX, publicY, privateKey, false, false, ref keyHandle, ref providerHandle);
                uint status = NCryptVerifySignature(keyHandle, IntPtr.Zero, rgbHash, rgbHash.Length, rgbSignature, rgbSignature.Length, 0);
                return status == 0u;
            }
            finally
            {
                FreeHandle(ref providerHandle);
                FreeHandle(ref keyHandle);
            }
        }

        /// <summary>
        /// Creates a key under a null name, which CNG does not persist. The export policy value is
        /// set before NCryptFinalizeKey so the private blob can be exported. The exported private
        /// blob, fetched with the two-call size pattern, is then parsed by ImportCngBlob into
        /// publicX, publicY and privateKey.
        /// </summary>
        private void GenerateKeyNative()
        {
            nint providerHandle = IntPtr.Zero;
            nint keyHandle = IntPtr.Zero;
            try
            {
                OpenProvider(ref providerHandle);
                uint status = NCryptCreatePersistedKey(providerHandle, out keyHandle, GetAlgorithmName(), null, 0, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                // BitConverter writes the policy integer in the platform's byte order as a
                // four-byte buffer.
                byte[] policy = BitConverter.GetBytes(ExportPolicyAllowPlaintext);
                status = NCryptSetProperty(keyHandle, "Export Policy", policy, policy.Length, 2147483648u);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                status = NCryptFinalizeKey(keyHandle, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                    return;
                }
                int size = 0;
                status = NCryptExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out size, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                byte[] blob = new byte[size];
                status = NCryptExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out size, 0);
                if (status != 0u)
                {
                    CheckStatus(status);
                }
                ImportCngBlob(blob);
            }
            finally
            {
                FreeHandle(ref providerHandle);
                FreeHandle(ref keyHandle);
            }
        }

        /// <summary>
        /// The blob type string must match how BuildCngBlob built the blob, private or public. Any
        /// key handle already held is freed first, so calling this on a reused handle does not leak
        /// the old one.
        /// </summary>
        private void ImportKeyNative(byte[] x, byte[] y, byte[] d, bool includePrivate, bool forKeyExchange, ref nint keyHandle, ref nint providerHandle)
        {
            byte[] blob = BuildCngBlob(x, y, d, includePrivate, forKeyExchange);
            OpenProvider(ref providerHandle);
            FreeHandle(ref keyHandle);
            uint status = NCryptImportKey(providerHandle, IntPtr.Zero, includePrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out keyHandle, blob, blob.Length, 0);
            if (status != 0u)
            {
                CheckStatus(status);
            }
        }

        /// <summary>
        /// Zeroing the handle after freeing it makes a second call harmless, which lets the finally
        /// blocks free handles that may never have been opened.
        /// </summary>
        private void FreeHandle(ref nint handle)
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

        /// <summary>
        /// Reported for every curve index, Edwards ones included.
        /// </summary>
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

        ~EcdsaCngKey()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// A string is resolved through CryptoHelper.CreateHashAlgorithm, and a HashAlgorithm
        /// instance is used directly. Any other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm GetHashAlgorithm(object halg)
        {
            if (halg == null)
            {
                throw new ArgumentNullException("halg");
            }
            if (halg is string)
            {
                return CryptoHelper.CreateHashAlgorithm((string)halg);
            }
            if (halg is HashAlgorithm)
            {
                return (HashAlgorithm)halg;
            }
            throw new ArgumentException("EC requires a hash.");
        }

        /// <summary>
        /// Parameters are loaded when absent, and reloaded when their id differs from curveId.
        /// Changing the curve after an import therefore replaces an imported Curve with the loaded
        /// parameters for that index.
        /// </summary>
        private void EnsureCurve()
        {
            if (curve == null)
            {
                curve = new CurveParameters();
            }
            if (curve.GetCurveId() != curveId)
            {
                curve.LoadCurve(curveId);
            }
        }

        /// <summary>
        /// The curve must always be valid. The full key check through ValidatePublicKey runs only
        /// when validateKey is set.
        /// </summary>
        private void CheckKey()
        {
            if (!(curve != null && curve.IsValid()))
            {
                throw new CryptographicException("Invalid curve parameters");
            }
            if (validateKey && !ValidatePublicKey(curve, privateKey, publicX, publicY))
            {
                throw new CryptographicException("The key is invalid");
            }
        }

        /// <summary>
        /// The blob's curve is loaded from CurveId when missing or mismatched. A random scalar d is
        /// then reduced modulo the order and redrawn while it is zero, and the public point is d
        /// times the base point. Results are written to D, X and Y at fixed widths.
        /// </summary>
        private static void GenerateKeyPair(KeyBlob blob)
        {
            if (blob.Curve == null)
            {
                blob.Curve = new CurveParameters();
            }
            CurveParameters parameters = blob.Curve;
            if (parameters.GetCurveId() != blob.CurveId)
            {
                parameters.LoadCurve(blob.CurveId);
            }

            BigNumber2 gx = new BigNumber2();
            BigNumber2 gy = new BigNumber2();
            BigNumber2 a = new BigNumber2();
            BigNumber2 b = new BigNumber2();
            BigNumber2 order = new BigNumber2();
            BigNumber2 prime = new BigNumber2();
            BigNumber2 d = new BigNumber2();
            BigNumber2 qx = new BigNumber2();
            BigNumber2 qy = new BigNumber2();
            BigNumber2 random = new BigNumber2();
            BigNumber2.FromBytes(parameters.Prime, 0, parameters.Prime.Length, prime);
            BigNumber2.FromBytes(parameters.Order, 0, parameters.Order.Length, order);
            CurveParameters.ToFieldElement(parameters.Gx, prime, ref gx);
            CurveParameters.ToFieldElement(parameters.Gy, prime, ref gy);
            CurveParameters.ToFieldElement(parameters.A, prime, ref a);
            CurveParameters.ToFieldElement(parameters.B, prime, ref b);
            do
            {
                // Reducing modulo the order keeps d below it. The zero test rejects the one
                // residue that cannot serve as a key.
                BigNumber2.Random(random, order.Length);
                BigNumber2.Mod(random, order, ref d);
            }
            while (BigNumber2.IsZero(d));

            // Widths come from bit lengths rounded up to whole bytes. A 256-bit order gives (256 +
            // 7) >> 3 = 32, and a 521-bit one gives 66.
            int privateSize = CurveParameters.BitLength(parameters.Order) + 7 >> 3;
            int coordinateSize;
            if (parameters.FieldType == PrimeField)
            {
                coordinateSize = CurveParameters.BitLength(parameters.Prime) + 7 >> 3;
                PointMath.MultiplyPrime(gx, gy, prime, a, d, parameters.FieldBits, ref qx, ref qy);
            }
            else if (parameters.FieldType == BinaryField)
            {
                // This is one bit less than the prime-field formula before rounding. A value with
                // a bit length of 9 gives (9 + 6) >> 3 = 1 byte here, against 2 bytes in the prime
                // branch.
                coordinateSize = CurveParameters.BitLength(parameters.Prime) + 7 - 1 >> 3;
                PointMath.MultiplyBinary(gx, gy, a, b, prime, d, parameters.FieldBits, ref qx, ref qy);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }

            blob.D = PointMath.ToBytes(d, privateSize);
            blob.X = PointMath.ToBytes(qx, coordinateSize);
            blob.Y = PointMath.ToBytes(qy, coordinateSize);
        }

        /// <summary>
        /// Managed ECDSA signing. The curve is loaded and every parameter and the private key must
        /// be non-empty before CheckKey runs. The digest is then prepared, a nonce k is picked
        /// until r = (kG).x mod n is non-zero, and s = k^-1 (h + d r) mod n is computed. r and s
        /// are written at the order's byte width.
        /// </summary>
        private byte[] SignHashManaged(byte[] rgbHash)
        {
            EnsureCurve();
            byte[] orderBytes = curve.Order;
            byte[] primeBytes = curve.Prime;
            byte[] dBytes = privateKey;
            byte[] aBytes = curve.A;
            byte[] bBytes = curve.B;
            byte[] gxBytes = curve.Gx;
            byte[] gyBytes = curve.Gy;
            int fieldBits = curve.FieldBits;
            int fieldType = curve.FieldType;
            bool complete = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && dBytes != null && dBytes.Length != 0 && aBytes != null && aBytes.Length != 0 && bBytes != null && bBytes.Length != 0 && gxBytes != null && gxBytes.Length != 0 && gyBytes != null && gyBytes.Length != 0;
            if (!complete)
            {
                throw new CryptographicException("Bad key material.");
            }

            CheckKey();
            BigNumber2 hash = new BigNumber2();
            BigNumber2 gx = new BigNumber2();
            BigNumber2 gy = new BigNumber2();
            BigNumber2 a = new BigNumber2();
            BigNumber2 b = new BigNumber2();
            BigNumber2 order = new BigNumber2();
            BigNumber2 prime = new BigNumber2();
            BigNumber2 d = new BigNumber2();
            BigNumber2 r = new BigNumber2();
            BigNumber2 s = new BigNumber2();
            BigNumber2 pointX = new BigNumber2();
            BigNumber2 pointY = new BigNumber2();
            BigNumber2 k = new BigNumber2();
            BigNumber2 kInverse = new BigNumber2();
            BigNumber2 temp = new BigNumber2();
            BigNumber2.FromBytes(primeBytes, 0, primeBytes.Length, prime);
            BigNumber2.FromBytes(orderBytes, 0, orderBytes.Length, order);
            CurveParameters.ToFieldElement(gxBytes, prime, ref gx);
            CurveParameters.ToFieldElement(gyBytes, prime, ref gy);
            CurveParameters.ToFieldElement(aBytes, prime, ref a);
            CurveParameters.ToFieldElement(bBytes, prime, ref b);
            int size = BigNumber2.BitLength(order) + 7 >> 3;
            BigNumber2.FromBytes(rgbHash, 0, rgbHash.Length, hash);
            BigNumber2.FromBytes(dBytes, 0, dBytes.Length, d);
            // With DER output and reduceHash, a digest above the order is reduced modulo it.
            // Otherwise the digest keeps only its leftmost order-bit-length bits. A 64-byte digest
            // against a 384-bit order shifts right by 512 - 384 = 128 bits. Against a 521-bit
            // order the shift is negative and nothing changes.
            if (!ieeeFormat && reduceHash)
            {
                if (BigNumber2.IsGreater(hash, order))
                {
                    BigNumber2.Mod(hash, order, ref temp);
                    BigNumber2.Copy(ref hash, temp);
                }
            }
            else
            {
                int shift = (rgbHash.Length << 3) - BigNumber2.BitLength(order);
                if (shift > 0)
                {
                    BigNumber2.ShiftRight(hash, shift);
                }
            }

            do
            {
                // The byte width rounded up to groups of four (32 gives 8, 66 gives 17) matches
                // DeriveSecret, which multiplies BigNumber2.Length by four to get bytes.
                BigNumber2.Random(k, size + 3 >> 2);
                BigNumber2.Mod(k, order, ref temp);
                // When the reduced nonce is zero, AddSmall sets k to 0 + 1. Otherwise k becomes
                // the reduced value.
                if (BigNumber2.IsZero(temp))
                {
                    BigNumber2.AddSmall(temp, 1u, k);
                }
                else
                {
                    BigNumber2.Copy(ref k, temp);
                }

                if (fieldType == PrimeField)
                {
                    PointMath.MultiplyPrime(gx, gy, prime, a, k, fieldBits, ref pointX, ref pointY);
                }
                else if (fieldType == BinaryField)
                {
                    PointMath.MultiplyBinary(gx, gy, a, b, prime, k, fieldBits, ref pointX, ref pointY);
                }
                else
                {
                    throw new CryptographicException("Unsupported field");
                }

                // If r is zero, the loop draws a new nonce.
                BigNumber2.Mod(pointX, order, ref r);
            }
            while (BigNumber2.IsZero(r));

            // The formula is evaluated in order: k^-1, then d·r, then d·r + h, then times k^-1,
            // with one reduction modulo n at the end. pointX and pointY are reused here as scratch
            // values.
            BigNumber2.ModInverse(k, order, ref temp, ref kInverse);
            BigNumber2.Multiply(d, r, ref pointY);
            BigNumber2.Add(pointY, hash, pointX);
            BigNumber2.Multiply(pointX, kInverse, ref pointY);
            BigNumber2.Mod(pointY, order, ref s);
            // Both halves use the same width, so a raw P-256 signature is always 64 bytes and DER
            // gets fixed-width inputs.
            byte[] rBytes = PointMath.ToBytes(r, size);
            byte[] sBytes = PointMath.ToBytes(s, size);
            byte[] signature;
            if (ieeeFormat)
            {
                signature = new byte[rBytes.Length + sBytes.Length];
                Array.Copy(rBytes, 0, signature, 0, rBytes.Length);
                Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
            }
            else
            {
                signature = CryptoHelper.EncodeDerSequence(rBytes, sBytes);
            }
            return signature;
        }

        /// <summary>
        /// Managed ECDSA verification accepts DER or raw input. It prepares the digest as signing
        /// does, computes u1 = h·s^-1 and u2 = r·s^-1 modulo n, and forms u1·G + u2·Q. The
        /// signature is valid when that point's x modulo n equals r.
        /// </summary>
        private bool VerifyHashManaged(byte[] rgbHash, byte[] rgbSignature)
        {
            EnsureCurve();
            CheckKey();
            SignatureParts parts = new SignatureParts();
            bool isDer = CryptoHelper.TryDecodeSignatureParts(rgbSignature, parts);
            if (!isDer)
            {
                // A raw signature splits at the curve width: a 64-byte P-256 signature gives 32
                // bytes of r and 32 of s. Input of exactly that width has no s and returns false.
                int partSize = CurveByteSize(curveId);
                parts.R = new byte[partSize];
                Array.Copy(rgbSignature, 0, parts.R, 0, partSize);
                int remaining = rgbSignature.Length - partSize;
                if (remaining <= 0)
                {
                    return false;
                }
                parts.S = new byte[remaining];
                Array.Copy(rgbSignature, partSize, parts.S, 0, remaining);
            }

            byte[] orderBytes = curve.Order;
            byte[] primeBytes = curve.Prime;
            byte[] aBytes = curve.A;
            byte[] bBytes = curve.B;
            byte[] gxBytes = curve.Gx;
            byte[] gyBytes = curve.Gy;
            byte[] qxBytes = publicX;
            byte[] qyBytes = publicY;
            int fieldBits = curve.FieldBits;
            int fieldType = curve.FieldType;
            bool complete = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && aBytes != null && aBytes.Length != 0 && bBytes != null && bBytes.Length != 0 && gxBytes != null && gxBytes.Length != 0 && gyBytes != null && gyBytes.Length != 0 && qxBytes != null && qxBytes.Length != 0 && qyBytes != null && qyBytes.Length != 0;
            if (!complete)
            {
                throw new CryptographicException("Bad key material.");
            }

            BigNumber2 hash = new BigNumber2();
            BigNumber2 gx = new BigNumber2();
            BigNumber2 gy = new BigNumber2();
            BigNumber2 a = new BigNumber2();
            BigNumber2 b = new BigNumber2();
            BigNumber2 order = new BigNumber2();
            BigNumber2 prime = new BigNumber2();
            BigNumber2 qx = new BigNumber2();
            BigNumber2 qy = new BigNumber2();
            BigNumber2 r = new BigNumber2();
            BigNumber2 s = new BigNumber2();
            BigNumber2 sInverse = new BigNumber2();
            BigNumber2 firstX = new BigNumber2();
            BigNumber2 firstY = new BigNumber2();
            BigNumber2 secondX = new BigNumber2();
            BigNumber2 secondY = new BigNumber2();
            BigNumber2 u1 = new BigNumber2();
            BigNumber2 u2 = new BigNumber2();
            BigNumber2 temp = new BigNumber2();
            BigNumber2.FromBytes(primeBytes, 0, primeBytes.Length, prime);
            BigNumber2.FromBytes(orderBytes, 0, orderBytes.Length, order);
            CurveParameters.ToFieldElement(gxBytes, prime, ref gx);
            CurveParameters.ToFieldElement(gyBytes, prime, ref gy);
            CurveParameters.ToFieldElement(aBytes, prime, ref a);
            CurveParameters.ToFieldElement(bBytes, prime, ref b);
            int coordinateSize = BigNumber2.BitLength(prime) + 7 >> 3;
            // Public coordinates wider than the prime fail instead of being reduced. For P-256 the
            // width is 32 bytes, so a 33-byte X returns false.
            if (qxBytes.Length > coordinateSize || qyBytes.Length > coordinateSize)
            {
                return false;
            }

            CurveParameters.ToFieldElement(qxBytes, prime, ref qx);
            CurveParameters.ToFieldElement(qyBytes, prime, ref qy);
            BigNumber2.FromBytes(rgbHash, 0, rgbHash.Length, hash);
            BigNumber2.FromBytes(parts.R, 0, parts.R.Length, r);
            BigNumber2.FromBytes(parts.S, 0, parts.S.Length, s);
            // The choice here depends on whether the incoming signature was DER, not on
            // ieeeFormat. A signer that used reduction must therefore send DER for the digests to
            // agree.
            if (isDer && reduceHash)
            {
                if (BigNumber2.IsGreater(hash, order))
                {
                    BigNumber2.Mod(hash, order, ref temp);
                    BigNumber2.Copy(ref hash, temp);
                }
            }
            else
            {
                int shift = (rgbHash.Length << 3) - BigNumber2.BitLength(order);
                if (shift > 0)
                {
                    BigNumber2.ShiftRight(hash, shift);
                }
            }

            // r and s must be non-zero and not greater than the order, or the signature is
            // rejected before any point arithmetic.
            bool inRange = !BigNumber2.IsGreater(r, order) && !BigNumber2.IsGreater(s, order) && !BigNumber2.IsZero(r) && !BigNumber2.IsZero(s);
            if (!inRange)
            {
                return false;
            }

            BigNumber2.ModInverse(s, order, ref temp, ref sInverse);
            BigNumber2.Multiply(sInverse, hash, ref temp);
            BigNumber2.Mod(temp, order, ref u1);
            BigNumber2.Multiply(sInverse, r, ref temp);
            BigNumber2.Mod(temp, order, ref u2);
            if (fieldType == PrimeField)
            {
                PointMath.MultiplyPrime(gx, gy, prime, a, u1, fieldBits, ref firstX, ref firstY);
                PointMath.MultiplyPrime(qx, qy, prime, a, u2, fieldBits, ref secondX, ref secondY);
                // The sum is written into gx and gy, which are no longer needed as the base point
                // at this stage.
                PointMath.AddPrime(firstX, firstY, secondX, secondY, prime, a, fieldBits, ref gx, ref gy);
            }
            else if (fieldType == BinaryField)
            {
                PointMath.MultiplyBinary(gx, gy, a, b, prime, u1, fieldBits, ref firstX, ref firstY);
                PointMath.MultiplyBinary(qx, qy, a, b, prime, u2, fieldBits, ref secondX, ref secondY);
                PointMath.AddBinary(firstX, firstY, secondX, secondY, a, prime, fieldBits, ref gx, ref gy);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }

            // An empty x coordinate from the point addition is treated as a failed verification.
            if (gx.Length == 0)
            {
                return false;
            }
            BigNumber2.Mod(gx, order, ref temp);
            return BigNumber2.AreEqual(temp, r);
        }

        /// <summary>
        /// The peer curve is loaded from CurveId when it is missing. The peer's X and Y must lie
        /// on the curve, or the derivation is rejected.
        /// </summary>
        public static byte[] DeriveSecret(byte[] privateKey, KeyBlob peerKey, bool useCofactor)
        {
            if (peerKey.Curve == null)
            {
                peerKey.Curve = new CurveParameters();
                peerKey.Curve.LoadCurve(peerKey.CurveId);
            }

            CurveParameters parameters = peerKey.Curve;
            byte[] xBytes = peerKey.X;
            byte[] yBytes = peerKey.Y;
            byte[] dBytes = privateKey;
            byte[] orderBytes = parameters.Order;
            byte[] primeBytes = parameters.Prime;
            byte[] aBytes = parameters.A;
            byte[] bBytes = parameters.B;
            int fieldBits = parameters.FieldBits;
            int fieldType = parameters.FieldType;
            BigNumber2 x = new BigNumber2();
            BigNumber2 y = new BigNumber2();
            BigNumber2 a = new BigNumber2();
            BigNumber2 b = new BigNumber2();
            BigNumber2 order = new BigNumber2();
            BigNumber2 prime = new BigNumber2();
            BigNumber2 d = new BigNumber2();
            BigNumber2 sharedX = new BigNumber2();
            BigNumber2 sharedY = new BigNumber2();
            // Passing null for d limits validation to the range and on-curve tests, with no
            // comparison against a private key.
            if (!ValidatePublicKey(parameters, null, xBytes, yBytes))
            {
                throw new CryptographicException("The key is invalid");
            }
            BigNumber2.FromBytes(xBytes, 0, xBytes.Length, x);
            BigNumber2.FromBytes(yBytes, 0, yBytes.Length, y);
            BigNumber2.FromBytes(orderBytes, 0, orderBytes.Length, order);
            BigNumber2.FromBytes(dBytes, 0, dBytes.Length, d);
            BigNumber2.FromBytes(primeBytes, 0, primeBytes.Length, prime);
            BigNumber2.FromBytes(aBytes, 0, aBytes.Length, a);
            BigNumber2.FromBytes(bBytes, 0, bBytes.Length, b);
            // Adding d to itself (cofactor - 1) more times yields d * cofactor. For example, a
            // cofactor of 4 runs the loop three times after the copy, giving 4d.
            if (useCofactor && parameters.Cofactor > 1)
            {
                BigNumber2 original = new BigNumber2();
                BigNumber2.Copy(ref original, d);
                // The loop starts at 1 because d already counts once before the first addition.
                for (int step = 1; step < parameters.Cofactor; step++)
                {
                    BigNumber2.Add(d, original, d);
                }
            }

            if (fieldType == PrimeField)
            {
                PointMath.MultiplyPrime(x, y, prime, a, d, fieldBits, ref sharedX, ref sharedY);
            }
            else if (fieldType == BinaryField)
            {
                PointMath.MultiplyBinary(x, y, a, b, prime, d, fieldBits, ref sharedX, ref sharedY);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }

            // The shared x coordinate is first written at the full width of its BigNumber2
            // storage. Only the trailing bytes up to the key size rounded to whole bytes are kept.
            // A 521-bit key keeps 66 bytes, so a 68-byte buffer loses its first two.
            int byteCount = sharedX.Length * 4;
            byte[] secret = PointMath.ToBytes(sharedX, byteCount);
            int size = parameters.GetKeySize();
            size = size + 7 >> 3;
            if (secret.Length > size)
            {
                byte[] trimmed = new byte[size];
                Array.Copy(secret, secret.Length - size, trimmed, 0, size);
                return trimmed;
            }
            return secret;
        }

        /// <summary>
        /// Both Edwards arrays must be present and equal in length. A 32-byte key produces 64-byte
        /// signatures, using prehash mode, a non-empty context, or plain signing, in that order of
        /// precedence. A 57-byte key produces 114-byte signatures and passes the context straight
        /// to Sign57, so an empty context needs no separate branch.
        /// </summary>
        public byte[] SignEdDsa(byte[] message)
        {
            if (!(edSecretKey != null && edPublicKey != null && edSecretKey.Length == edPublicKey.Length))
            {
                throw new CryptographicException("Bad key material.");
            }

            byte[] signature;
            if (edSecretKey.Length == 32)
            {
                signature = new byte[64];
                if (edDsaPrehash)
                {
                    EdDsa.SignPrehashed(message, 0, message.Length, true, edDsaContext, edPublicKey, edSecretKey, signature);
                }
                else if (edDsaContext != null && edDsaContext.Length != 0)
                {
                    EdDsa.SignWithContext(message, 0, message.Length, edDsaContext, edPublicKey, edSecretKey, signature);
                }
                else
                {
                    EdDsa.Sign(message, 0, message.Length, edPublicKey, edSecretKey, signature);
                }
            }
            else if (edSecretKey.Length == 57)
            {
                signature = new byte[114];
                if (edDsaPrehash)
                {
                    EdDsa.SignPrehashed57(message, 0, message.Length, true, edDsaContext, edPublicKey, edSecretKey, signature);
                }
                else
                {
                    EdDsa.Sign57(message, 0, message.Length, edDsaContext, edPublicKey, edSecretKey, signature);
                }
            }
            else
            {
                throw new CryptographicException("Bad key material.");
            }
            return signature;
        }

        /// <summary>
        /// curveId and the public key length must agree: 32 bytes for index 3, 57 for index 4. The
        /// signature must be 64 or 114 bytes to match. Mode selection mirrors SignEdDsa, and each
        /// mismatch returns false rather than throwing.
        /// </summary>
        public bool VerifyEdDsa(byte[] message, byte[] signature)
        {
            if (curveId == 3)
            {
                if (!(edPublicKey != null && edPublicKey.Length == 32))
                {
                    return false;
                }
            }
            else if (curveId == 4)
            {
                if (!(edPublicKey != null && edPublicKey.Length == 57))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (edPublicKey.Length == 32)
            {
                if (signature.Length != 64)
                {
                    return false;
                }
                if (edDsaPrehash)
                {
                    return EdDsa.VerifyPrehashed(message, 0, message.Length, true, edDsaContext, edPublicKey, signature);
                }
                if (edDsaContext != null && edDsaContext.Length != 0)
                {
                    return EdDsa.VerifyWithContext(message, 0, message.Length, edDsaContext, edPublicKey, signature);
                }
                return EdDsa.Verify(message, 0, message.Length, edPublicKey, signature);
            }
            if (edPublicKey.Length == 57)
            {
                if (signature.Length != 114)
                {
                    return false;
                }
                if (edDsaPrehash)
                {
                    return EdDsa.VerifyPrehashed57(message, 0, message.Length, true, edDsaContext, edPublicKey, signature);
                }
                return EdDsa.Verify57(message, 0, message.Length, edDsaContext, edPublicKey, signature);
            }
            return false;
        }

        /// <summary>
        /// The Edwards routing in SignHash, VerifyHash, ExportParameters and ImportParameters all
        /// follows this test.
        /// </summary>
        private bool IsEdDsaCurve()
        {
            return curveId == 4 || curveId == 3;
        }

        /// <summary>
        /// Input that does not decode as DER is returned unchanged and treated as raw. Decoded
        /// parts are fitted to the curve width by PadToSize: a 33-byte r with a leading zero
        /// becomes 32 bytes for P-256, and a 31-byte r gains one leading zero.
        /// </summary>
        protected static byte[] ToRawSignature(byte[] signature, int curveIndex)
        {
            SignatureParts parts = new SignatureParts();
            if (!CryptoHelper.TryDecodeSignatureParts(signature, parts))
            {
                return signature;
            }
            int size = CurveByteSize(curveIndex);
            parts.R = PadToSize(parts.R, size);
            parts.S = PadToSize(parts.S, size);
            byte[] raw = new byte[parts.R.Length + parts.S.Length];
            Array.Copy(parts.R, 0, raw, 0, parts.R.Length);
            Array.Copy(parts.S, 0, raw, parts.R.Length, parts.S.Length);
            return raw;
        }

        /// <summary>
        /// The raw signature is split in half, so a 64-byte input gives 32-byte r and s, which are
        /// then wrapped as a DER sequence.
        /// </summary>
        protected static byte[] EncodeSignatureDer(byte[] rawSignature)
        {
            byte[] r = new byte[rawSignature.Length / 2];
            byte[] s = new byte[r.Length];
            Array.Copy(rawSignature, 0, r, 0, r.Length);
            Array.Copy(rawSignature, r.Length, s, 0, s.Length);
            return CryptoHelper.EncodeDerSequence(r, s);
        }

        /// <summary>
        /// Needs either d or both coordinates. Coordinates must be below the prime and lie on the
        /// curve. A given d must be below the order, and when coordinates are also present, d·G
        /// must equal them. With only d, the result is just the order comparison.
        /// </summary>
        public static bool ValidatePublicKey(CurveParameters parameters, byte[] d, byte[] x, byte[] y)
        {
            int xLength = x == null ? 0 : x.Length;
            int yLength = y == null ? 0 : y.Length;
            int dLength = d == null ? 0 : d.Length;
            if (!(dLength != 0 || xLength != 0 && yLength != 0))
            {
                return false;
            }

            BigNumber2 a = new BigNumber2();
            BigNumber2 b = new BigNumber2();
            BigNumber2 prime = new BigNumber2();
            BigNumber2 gx = new BigNumber2();
            BigNumber2 gy = new BigNumber2();
            BigNumber2 pointX = new BigNumber2();
            BigNumber2 pointY = new BigNumber2();
            BigNumber2 order = new BigNumber2();
            BigNumber2 privateValue = new BigNumber2();
            BigNumber2 qx = new BigNumber2();
            BigNumber2 qy = new BigNumber2();
            BigNumber2.FromBytes(parameters.Prime, 0, parameters.Prime.Length, prime);
            BigNumber2.FromBytes(parameters.Order, 0, parameters.Order.Length, order);
            CurveParameters.ToFieldElement(parameters.A, prime, ref a);
            CurveParameters.ToFieldElement(parameters.B, prime, ref b);
            CurveParameters.ToFieldElement(parameters.Gx, prime, ref gx);
            CurveParameters.ToFieldElement(parameters.Gy, prime, ref gy);
            if (xLength > 0)
            {
                CurveParameters.ToFieldElement(x, prime, ref qx);
            }
            if (yLength > 0)
            {
                CurveParameters.ToFieldElement(y, prime, ref qy);
            }
            if (dLength > 0)
            {
                BigNumber2.FromBytes(d, 0, d.Length, privateValue);
            }

            bool valid = false;
            if (xLength > 0 && yLength > 0)
            {
                if (parameters.FieldType == PrimeField)
                {
                    // A compare result of -1 means the coordinate is smaller than the prime.
                    valid = PointMath.ComparePrime(qx, prime, prime) == -1 && PointMath.ComparePrime(qy, prime, prime) == -1;
                }
                else
                {
                    valid = PointMath.CompareBinary(qx, prime, prime) == -1 && PointMath.CompareBinary(qy, prime, prime) == -1;
                }
                if (!valid)
                {
                    return false;
                }

                if (parameters.FieldType == PrimeField)
                {
                    valid = PointMath.IsOnCurvePrime(qx, qy, a, b, prime, parameters.FieldBits);
                }
                else
                {
                    valid = PointMath.IsOnCurveBinary(qx, qy, a, b, prime, parameters.FieldBits);
                }
                if (!valid)
                {
                    return false;
                }
            }

            if (dLength > 0)
            {
                valid = BigNumber2.IsGreater(order, privateValue);
                if (!valid)
                {
                    return false;
                }

                if (xLength > 0 && yLength > 0)
                {
                    if (parameters.FieldType == PrimeField)
                    {
                        PointMath.MultiplyPrime(gx, gy, prime, a, privateValue, parameters.FieldBits, ref pointX, ref pointY);
                        valid = PointMath.ComparePrime(qx, pointX, prime) == 0 && PointMath.ComparePrime(qy, pointY, prime) == 0;
                    }
                    else
                    {
                        PointMath.MultiplyBinary(gx, gy, a, b, prime, privateValue, parameters.FieldBits, ref pointX, ref pointY);
                        valid = PointMath.CompareBinary(qx, pointX, prime) == 0 && PointMath.CompareBinary(qy, pointY, prime) == 0;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// The CurveKind values equal the indices used by OidToCurveIndex, CurveIndexToOid and
        /// CurveByteSize.
        /// </summary>
        public static string EcPublicKeyOid = "1.2.840.10045.2.1";
        public static string P256Oid = "1.2.840.10045.3.1.7";
        public static string P384Oid = "1.3.132.0.34";
        public static string P521Oid = "1.3.132.0.35";
        public static string EdCurve25519Oid = "1.3.6.1.4.1.11591.15.1";
        public static string EdCurve448Oid = "1.3.6.1.4.1.11591.15.2";
        public static string HashKdfName = "HASH";
        public static string HmacKdfName = "HMAC";
        public static string TlsPrfKdfName = "TLS_PRF";
        public static string ConcatKdfName = "SP800_56A_CONCAT";
        public static int CurveKindP256 = 0;
        public static int CurveKindP384 = 1;
        public static int CurveKindP521 = 2;
        public static int CurveKindEd25519 = 3;
        public static int CurveKindEd448 = 4;
        public static int CurveKindReserved5 = 5;
        public static int BlobKind8 = 8;
        public static int BlobKind9 = 9;
        public static int BlobKind10 = 10;
        public static int BlobKind11 = 11;
        public static int BlobKind12 = 12;
        /// <summary>
        /// These names are passed to NCryptCreatePersistedKey through GetAlgorithmName.
        /// </summary>
        private static string P256AlgorithmName = "ECDSA_P256";
        private static string P384AlgorithmName = "ECDSA_P384";
        private static string P521AlgorithmName = "ECDSA_P521";
        /// <summary>
        /// This provider name is opened by OpenProvider for both key generation and key import.
        /// </summary>
        private static string KeyStorageProviderName = "Microsoft Software Key Storage Provider";
        /// <summary>
        /// Written as the "Export Policy" property so that GenerateKeyNative can export the private
        /// blob.
        /// </summary>
        private static int ExportPolicyAllowPlaintext = 2;
        /// <summary>
        /// Shared as the default edDsaContext. A zero length sends 32-byte keys down the plain
        /// signing and verification branch.
        /// </summary>
        private static byte[] EmptyContext = new byte[0];
    }
}
