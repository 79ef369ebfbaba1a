/*
 * Static helper for the PGP code. It maps OpenPGP numeric ids (hash, cipher, public-key,
 * compression, packet, subpacket, signature and literal format) to display names and back. It
 * builds platform hash, symmetric and asymmetric objects through CryptoBridge, refusing non-FIPS
 * choices while fipsMode is set, and supplies DSA size checks, checksums, line-ending handling and
 * path joining. All fields are static, so the setters change behaviour for every caller in the
 * process. The numeric ids must stay consistent across the switch tables: GetHashName,
 * GetHashDigestBits, GetHashIdFromName and CreateHashAlgorithm share one hash numbering, and the
 * cipher and compression helpers share theirs the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Holds only static members; nothing here depends on an instance, so every method can be
    /// called directly on the class name.
    /// </summary>
    internal sealed class CryptoHelper
    {
        /// <summary>
        /// Taken from ByteEncoder.M in the static constructor and added by AppendWithSeparator when
        /// a directory does not already end with a backslash or slash.
        /// </summary>
        private static char pathSeparator;
        /// <summary>
        /// User-ID shape checked by IsValidPattern. It takes a name part with no parentheses or
        /// angle brackets, then an optional whitespace-led comment in parentheses, then an optional
        /// whitespace-led address in angle brackets containing exactly one @.
        /// </summary>
        private static PatternMatcher userIdPattern;
        /// <summary>
        /// Starts with the text set in the static constructor; AppendVersion adds to it and
        /// GetVersion reads it back, so changes persist for the life of the process.
        /// </summary>
        private static ByteBuffer2 versionText;
        /// <summary>
        /// Lazily seeded by GetSaltBytes from PgpConstants.CipherAlgorithms when it has no content;
        /// SetSalt replaces the default.
        /// </summary>
        private static ByteBuffer2 saltBytes;
        /// <summary>
        /// Lazily seeded by GetNonceBytes from PgpConstants.SignatureTypes when empty; SetNonce
        /// replaces it.
        /// </summary>
        private static ByteBuffer2 nonceBytes;
        /// <summary>
        /// Lazily seeded by GetSeedBytes from PgpConstants.CompressionAlgorithms when empty;
        /// SetSeed replaces it.
        /// </summary>
        private static ByteBuffer2 seedBytes;
        /// <summary>
        /// When true, CreateHashAlgorithm, CreateSymmetricAlgorithm and the ElGamal branch of
        /// CreatePublicKeyAlgorithm reject any algorithm outside their allowed lists before
        /// anything is created.
        /// </summary>
        private static bool fipsMode;
        /// <summary>
        /// TrimBuffer compares buffer sizes against twice this value, so the default of 4 gives a
        /// limit of 8. The field is public and static, so changing it affects every caller.
        /// </summary>
        public static int trimFactor;
        public static int[] lookupTable;

        /// <summary>
        /// Runs once before the first use of the class. The buffers are constructed before
        /// versionText.i is called at the end, since that call needs versionText to exist already.
        /// </summary>
        static CryptoHelper()
        {
            CryptoHelper.pathSeparator = ByteEncoder.M;
            CryptoHelper.userIdPattern = new PatternMatcher("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");
            CryptoHelper.versionText = new ByteBuffer2();
            CryptoHelper.saltBytes = new ByteBuffer2();
            CryptoHelper.nonceBytes = new ByteBuffer2();
            CryptoHelper.seedBytes = new ByteBuffer2();
            CryptoHelper.fipsMode = false;
            CryptoHelper.trimFactor = 4;
            CryptoHelper.lookupTable = new int[]
                                                  {
                                                      0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759,
                                                      10584377, 2608578, 2839604, 11344079, 3303384, 11807523,
                                                      12104405, 4128302, 12930697, 4391538, 5217156, 13227903,
                                                      5679208, 13690003, 14450021, 5910942, 6606768, 14844747,
                                                      15604413, 6837830, 16197969, 7431594, 8256604, 16494759, 840169,
                                                      9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590,
                                                      11358416, 2825259, 2590173, 10602790, 4109873, 12122826,
                                                      11821884, 3289031, 13213536, 5231515, 4409965, 12912278,
                                                      5929345, 14431610, 13675660, 5693559, 6823513, 15618722,
                                                      14863188, 6588335, 16513208, 8238147, 7417269, 16212302, 1680338,
                                                      10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341,
                                                      12067563, 4091408, 3340262, 11844381, 2868234, 11372785,
                                                      10555655, 2579964, 14478683, 5939616, 5650518, 13661357, 5180346,
                                                      13190977, 12967607, 4428364, 8219746, 16457881, 16234863, 7468436,
                                                      15633027, 6866552, 6578062, 14816117, 1405499, 9649856, 10463030,
                                                      1698765, 8819930, 55329, 803287, 9047340, 11858690, 3325945,
                                                      4072975, 12086004, 2561507, 10574104, 11387118, 2853909,
                                                      13647026, 5664841, 5958079, 14460228, 4446803, 12949160,
                                                      13176670, 5194661, 7454091, 16249200, 16476294, 8201341, 14834538,
                                                      6559633, 6852199, 15647388, 3360676, 11864927, 12161705, 4185682,
                                                      10527045, 2551230, 2782280, 11286707, 9619101, 1346150, 1577872,
                                                      10379115, 73852, 8875143, 9172337, 899466, 16124205, 7357910,
                                                      8182816, 16421083, 6680524, 14918455, 15678145, 6911546, 5736468,
                                                      13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
                                                      4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769,
                                                      10545498, 10360692, 1596303, 1360505, 9604738, 913813, 9157998,
                                                      8856728, 92259, 16439492, 8164415, 7343561, 16138546, 6897189,
                                                      15692510, 14936872, 6662099, 5986813, 14488838, 13733104,
                                                      5750795, 13156124, 5174247, 4352529, 12855018, 2810998, 11315341,
                                                      10498427, 2522496, 12124823, 4148844, 3397530, 11901793, 9135439,
                                                      862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464,
                                                      15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043,
                                                      7394792, 5123014, 13133629, 12910283, 4370992, 14535975,
                                                      5997020, 5707818, 13718737, 2504095, 10516836, 11329682, 2796649,
                                                      11916158, 3383173, 4130419, 12143240, 8893606, 129117, 876971,
                                                      9121104, 1331783, 9576124, 10389322, 1625009, 14908182, 6633453,
                                                      6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 4389423,
                                                      12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560
                                                  };

            // Seeds the version text with its initial value. AppendVersion later calls the same i
            // method to add further text.
            CryptoHelper.versionText.i("IPWorks! OpenPGP 2016");
        }

        /// <summary>
        /// Returns the result of Q as a string. The as-cast yields null instead of throwing if Q
        /// returns some other type.
        /// </summary>
        public static string GetVersion()
        {
            IComparable<string> text;
            text = CryptoHelper.versionText.Q();
            return text as string;
        }

        public static void AppendVersion(string text)
        {
            CryptoHelper.versionText.i(text);
        }

        /// <summary>
        /// Lazy default: the CipherAlgorithms table with count 8 is loaded only while S() reports
        /// zero or less. Once SetSalt has supplied data, that data is returned instead. Note that
        /// GetCipherIdFromName also falls back to element 0 of the same table.
        /// </summary>
        public static byte[] GetSaltBytes()
        {
            Array bytes;

            // Checked on every call, so if the buffer reports no content again after a SetSalt,
            // the default is loaded once more.
            if (CryptoHelper.saltBytes.S() <= 0)
            {
                CryptoHelper.saltBytes.X(PgpConstants.CipherAlgorithms, 8);
            }
            bytes = CryptoHelper.saltBytes.j();
            return bytes as byte[];
        }

        /// <summary>
        /// GetSaltBytes is called first and its result thrown away, only so that the default
        /// seeding happens before S() is read. Without that call a fresh buffer would report its
        /// empty size.
        /// </summary>
        public static int GetSaltLength()
        {
            CryptoHelper.GetSaltBytes();
            int result;
            result = CryptoHelper.saltBytes.S();
            return result;
        }

        /// <summary>
        /// Replaces the lazy default. The data and length are passed straight to X, so the stored
        /// content is whatever X makes of them.
        /// </summary>
        public static void SetSalt(byte[] data, int length)
        {
            CryptoHelper.saltBytes.X(data, length);
        }

        /// <summary>
        /// Same lazy pattern as GetSaltBytes, but defaulted from PgpConstants.SignatureTypes with
        /// count 7. GetHashIdFromName returns element 0 of this table for an empty name.
        /// </summary>
        public static byte[] GetNonceBytes()
        {
            Array bytes;

            if (CryptoHelper.nonceBytes.S() <= 0)
            {
                CryptoHelper.nonceBytes.X(PgpConstants.SignatureTypes, 7);
            }
            bytes = CryptoHelper.nonceBytes.j();
            return bytes as byte[];
        }

        /// <summary>
        /// Calls GetNonceBytes first so that the default is in place before the length is read.
        /// </summary>
        public static int GetNonceLength()
        {
            CryptoHelper.GetNonceBytes();
            int result;
            result = CryptoHelper.nonceBytes.S();
            return result;
        }

        public static void SetNonce(byte[] data, int length)
        {
            CryptoHelper.nonceBytes.X(data, length);
        }

        /// <summary>
        /// Same lazy pattern, defaulted from PgpConstants.CompressionAlgorithms with count 4.
        /// GetCompressionIdFromName falls back to element 0 of this table.
        /// </summary>
        public static byte[] GetSeedBytes()
        {
            Array bytes;

            if (CryptoHelper.seedBytes.S() <= 0)
            {
                CryptoHelper.seedBytes.X(PgpConstants.CompressionAlgorithms, 4);
            }
            bytes = CryptoHelper.seedBytes.j();
            return bytes as byte[];
        }

        /// <summary>
        /// Calls GetSeedBytes first so that an untouched buffer reports the default's size rather
        /// than its empty size.
        /// </summary>
        public static int GetSeedLength()
        {
            CryptoHelper.GetSeedBytes();
            int result;
            result = CryptoHelper.seedBytes.S();
            return result;
        }

        public static void SetSeed(byte[] data, int length)
        {
            CryptoHelper.seedBytes.X(data, length);
        }

        public static bool IsFipsMode()
        {
            bool result;
            result = CryptoHelper.fipsMode;
            return result;
        }

        /// <summary>
        /// Takes effect immediately for every later factory call. Objects already created are not
        /// revisited.
        /// </summary>
        public static void SetFipsMode(bool enabled)
        {
            CryptoHelper.fipsMode = enabled;
        }

        /// <summary>
        /// Works on a fresh ByteBuffer2, so the caller's string is never changed. The double cast
        /// through object throws InvalidCastException if Q does not return a string.
        /// </summary>
        public static string TruncateText(string text)
        {
            ByteBuffer2 buffer;

            buffer = new ByteBuffer2();
            buffer.i(text);
            CryptoHelper.TrimBuffer(buffer);
            IEnumerable<char> trimmed;
            trimmed = buffer.Q();
            return (string)(object)trimmed;
        }

        /// <summary>
        /// The limit is trimFactor * 2. When S() exceeds it, jT gets the excess count: for example
        /// S() of 12 with the default limit of 8 gives jT(4). Buffers at or under the limit are
        /// left untouched.
        /// </summary>
        public static void TrimBuffer(ByteBuffer2 buffer)
        {
            int maxLength;

            maxLength = CryptoHelper.trimFactor * 2;
            if (buffer.S() > maxLength)
            {
                buffer.jT(buffer.S() - maxLength);
            }
        }

        /// <summary>
        /// Multiplies by 86,400 seconds per day in int arithmetic. Above 24,855 days the product
        /// exceeds int.MaxValue and wraps in the default unchecked context.
        /// </summary>
        public static int DaysToSeconds(int days)
        {
            int result;
            result = days * 86400;
            return result;
        }

        /// <summary>
        /// Rounds any partial day up. For example, 90,000 seconds gives 1 plus 1 for the
        /// 3,600-second remainder, so 2 days; exactly 86,400 gives 1, and 0 gives 0.
        /// </summary>
        public static int SecondsToDays(int seconds)
        {
            int result;
            result = seconds / 86400 + ((seconds % 86400 != 0) ? 1 : 0);
            return result;
        }

        /// <summary>
        /// Hashes bytes from index 0 up to length by handing the range to HashRange.
        /// </summary>
        public static void HashPrefix(HashAlgorithm hash, byte[] data, int length)
        {
            CryptoHelper.HashRange(hash, data, 0, length);
        }

        /// <summary>
        /// The end index is exclusive: start 4 and end 10 hash 6 bytes. A null hash, null data or
        /// an empty or reversed range returns before anything is allocated.
        /// </summary>
        public static void HashRange(HashAlgorithm hash, byte[] data, int start, int end)
        {
            Array output;
            if (hash == null || data == null || end <= start)
            {
                return;
            }

            // Scratch buffer exactly as long as the range; it is passed to TransformHashBlock as
            // the output target and then discarded.
            output = new byte[end - start];
            CbcCipher.TransformHashBlock<HashAlgorithm>(hash, data, start, end - start, output as byte[], 0, 'Ɏ', 574);
        }

        /// <summary>
        /// A null hash is a no-op. Null data is swapped for BufferDefaults.v with length forced to
        /// 0, so TransformData still runs, but on zero bytes.
        /// </summary>
        public static void HashWithDefaults(HashAlgorithm hash, byte[] data, int length)
        {
            if (hash == null)
            {
                return;
            }

            if (data == null)
            {
                data = BufferDefaults.v;
                length = 0;
            }
            ReadWriteBuffer.TransformData<HashAlgorithm>(hash, data, 0, length, 167, 150);
        }

        /// <summary>
        /// Passes CryptoBridge.GetHashValue for the given hash object to output.j. Whatever state
        /// the hash has reached is what gets used.
        /// </summary>
        public static void AppendHash(HashAlgorithm hash, ByteBuffer2 output)
        {
            output.j(CryptoBridge.GetHashValue(hash));
        }

        /// <summary>
        /// The FIPS gate runs before any object is built. It admits only ids 2, 8, 9, 10 and 11,
        /// which GetHashName names SHA1, SHA256, SHA384, SHA512 and SHA224. Any other id fails with
        /// code 126 and a message built from its name.
        /// </summary>
        public static HashAlgorithm CreateHashAlgorithm(int algorithm)
        {
            ByteBuffer2 message;
            message = (ByteBuffer2)null;
            IDisposable hash;

            // An unknown id still reaches this check with the "Unsupported Hash Algorithm!!!"
            // label from GetHashName, so in FIPS mode it fails here with that label in the
            // message.
            if (CryptoHelper.fipsMode && algorithm != 2 && algorithm != 8 && algorithm != 9 && algorithm != 10 && algorithm != 11)
            {
                message = new ByteBuffer2();
                message.i(CryptoHelper.GetHashName(algorithm));
                message.O(" is not a FIPS compliant algorithm.");
                throw new PgpException(126, message.Q());
            }
            // The platform factory is looked up by the name from GetHashName. A
            // CryptographicException is rewrapped, so callers only need to catch PgpException.
            try
            {
                hash = CryptoBridge.CreateHashAlgorithm(CryptoHelper.GetHashName(algorithm));
            }
            catch (CryptographicException ex)
            {
                throw new PgpException((Exception)ex);
            }
            return (HashAlgorithm)hash;
        }

        /// <summary>
        /// Chooses a per-type copy method by the hash object's concrete class, testing in order
        /// MD5, SHA-1, SHA-256, SHA-512 and then GroupBoxTabStopSetter. Callers receive a
        /// PgpException for any failure inside the try, including the "Cannot create hash
        /// algorithm." case for other types.
        /// </summary>
        public static HashAlgorithm UnwrapHashAlgorithm(HashAlgorithm hash)
        {
            try
            {
                if ((object)hash is Md5Hasher)
                {
                    return (HashAlgorithm)((Md5Hasher)(object)hash).Clone();
                }

                if ((object)hash is Sha1Hash)
                {
                    return (HashAlgorithm)((Sha1Hash)(object)hash).a();
                }

                if ((object)hash is Sha256Hash)
                {
                    return (HashAlgorithm)((Sha256Hash)(object)hash).I();
                }

                if ((object)hash is Sha512Hash)
                {
                    return (HashAlgorithm)((Sha512Hash)(object)hash).F();
                }

                if ((object)hash is GroupBoxTabStopSetter)
                {
                    return (HashAlgorithm)((GroupBoxTabStopSetter)(object)hash).A();
                }

                throw new PgpException(126, "Cannot create hash algorithm.");
            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }
        }

        /// <summary>
        /// first and second are the two signature values, joined into one buffer in that order. For
        /// a DSA key the buffer is then rebuilt so that each value sits in its own hashLength-wide
        /// slot. ElGamal keys are rejected with code 134 before the check.
        /// </summary>
        public static bool VerifyDsaSignature(object key, byte[] first, int firstLength, byte[] second, int secondLength,
                             byte[] hash, int hashLength, string hashName)
        {
            bool verified;
            ByteBuffer2 signature;

            signature = new ByteBuffer2();
            signature.f(first, firstLength);
            signature.f(second, secondLength);
            // The ElGamal test comes first, so the error is raised even though the concatenated
            // signature has already been built.
            if (key is ElGamalParameters)
            {
                throw new PgpException(134,
                             "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (key is DSAParameters)
            {
                DSAParameters dsaParameters;
                dsaParameters = (DSAParameters)key;
                // The digest must be at least as long as Q. For example, a 32-byte Q with a
                // 20-byte SHA-1 digest throws code 120 with "Requires a 256 bit or larger hash."
                if (dsaParameters.Q.Length > hashLength)
                {
                    throw new PgpException(120, TemplateFormatter.Concatenate<object, object, object>("Incorrect hash size for DSA.  Requires a ", dsaParameters.Q.Length * 8,
                                                                   " bit or larger hash.", 809, 854));
                }
                // A longer digest is cut to Q's length by taking its leading bytes with
                // TextCodec3.CopySegment. For example, a 32-byte SHA-256 digest with a 20-byte Q
                // keeps 20 bytes, and hashLength becomes 20.
                if (dsaParameters.Q.Length < hashLength)
                {
                    hashLength = dsaParameters.Q.Length;
                    hash = TextCodec3.CopySegment(hash, 0, hashLength);
                }
                // The buffer built at the top is reset with K here so that the values can be laid
                // out again, now with '\0' padding in front of each.
                signature.K();
                // P('\0') calls continue while firstLength plus S() stays under hashLength. With
                // hashLength 20 and a 19-byte first value there is one call, so first ends at the
                // 20 mark.
                while (firstLength + signature.S() < hashLength)
                {
                    signature.P('\0');
                }
                signature.f(first, firstLength);
                // The same idea for the second value, measured against 2 * hashLength. With
                // hashLength 20, S() at 20 and an 18-byte second value, two '\0' calls bring it up
                // to end at 40.
                while (secondLength + signature.S() < hashLength * 2)
                {
                    signature.P('\0');
                }
                signature.f(second, secondLength);
            }
            // Non-DSA keys skip the reshaping and are checked against the plain concatenation of
            // first and second.
            verified = CryptoBridge.VerifySignatureCore(key, signature.j(), hash, hashName);
            return verified;
        }

        /// <summary>
        /// The counterpart to VerifyDsaSignature's checks. ElGamal is refused with code 134, and a
        /// DSA digest shorter than Q fails with code 120. A longer digest is truncated to Q's
        /// length, and the signature bytes from CryptoBridge are passed to output.j.
        /// </summary>
        public static void SignDsa(object key, byte[] hash, int hashLength, string hashName, ByteBuffer2 output)
        {
            ByteBuffer2 message;
            if (key is ElGamalParameters)
            {
                throw new PgpException(134,
                             "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (key is DSAParameters)
            {
                DSAParameters dsaParameters;
                dsaParameters = (DSAParameters)key;
                if (dsaParameters.Q.Length > hashLength)
                {
                    message = new ByteBuffer2();
                    message.i("Incorrect hash size for DSA.  Requires a ");
                    message.S(dsaParameters.Q.Length * 8);
                    message.O(" bit or larger hash.");
                    throw new PgpException(120, message.Q());
                }
                // Only the shortened hash array is passed on to SignWithHashName; hashLength is
                // updated as well but is not read after this point.
                if (dsaParameters.Q.Length < hashLength)
                {
                    hash = TextCodec3.CopySegment(hash, 0, dsaParameters.Q.Length);
                    hashLength = dsaParameters.Q.Length;
                }
            }

            output.j(CryptoBridge.SignWithHashName(key, hash, hashName));
        }

        /// <summary>
        /// Only DSA keys, id 17, are affected. Any other key, or a name that fails to parse,
        /// returns preferred unchanged. For DSA the first hash whose digest meets minimumBits wins,
        /// tried in the order preferred, 2, 11, 8, 9, 10. For example, minimumBits 256 with
        /// preferred 2 skips SHA1 (160) and SHA224 (224), then picks 8 (256).
        /// </summary>
        public static byte SelectHashAlgorithm(string keyAlgorithm, int minimumBits, byte preferred)
        {
            byte publicKeyAlgorithm = 1;
            byte selected;
            try
            {
                // A PgpException from an unknown name is swallowed, so the default of 1 (RSA)
                // stays and the method returns preferred.
                publicKeyAlgorithm = CryptoHelper.GetPublicKeyIdFromName(keyAlgorithm);
            }
            catch (PgpException)
            {
            }
            if (publicKeyAlgorithm != 17)
            {
                return preferred;
            }
            // GetHashDigestBits throws for ids outside its table, so an unknown preferred id
            // raises code 126 on the DSA path instead of reaching the fallback below.
            if (CryptoHelper.GetHashDigestBits(preferred) >= minimumBits)
            {
                selected = preferred;
            }
            else if (CryptoHelper.GetHashDigestBits(2) >= minimumBits)
            {
                selected = 2;
            }
            else if (CryptoHelper.GetHashDigestBits(11) >= minimumBits)
            {
                selected = 11;
            }
            else if (CryptoHelper.GetHashDigestBits(8) >= minimumBits)
            {
                selected = 8;
            }
            else if (CryptoHelper.GetHashDigestBits(9) >= minimumBits)
            {
                selected = 9;
            }
            else if (CryptoHelper.GetHashDigestBits(10) >= minimumBits)
            {
                selected = 10;
            }
            else
            {
                selected = preferred;
            }
            return selected;
        }

        /// <summary>
        /// The FIPS gate admits ids 7, 8, 9 and 2 (AES128, AES192, AES256 and TripleDES by
        /// GetSymmetricName) and fails any other with code 125. After the cipher is built from its
        /// name, its feedback size is set from GetKeySizeBits, so AES256 gets 256 and an unknown id
        /// gets 0.
        /// </summary>
        public static SymmetricAlgorithm CreateSymmetricAlgorithm(int algorithm)
        {
            ByteBuffer2 message;
            IDisposable cipher;

            message = (ByteBuffer2)null;
            if (CryptoHelper.IsFipsMode() && algorithm != 7 && algorithm != 8 && algorithm != 9 && algorithm != 2)
            {
                message = new ByteBuffer2();
                message.i(CryptoHelper.GetSymmetricName(algorithm));
                message.O(" is not a FIPS compliant algorithm.");
                throw new PgpException(125, message.Q());
            }
            try
            {
                cipher = CryptoBridge.CreateSymmetricAlgorithm(CryptoHelper.GetSymmetricName(algorithm));
                // This runs inside the same try, so a CryptographicException from setting the
                // feedback size is also converted to PgpException.
                CryptoBridge.SetFeedbackSize((SymmetricAlgorithm)cipher, CryptoHelper.GetKeySizeBits(algorithm));
            }
            catch (CryptographicException ex)
            {
                throw new PgpException((Exception)ex);
            }
            return cipher as SymmetricAlgorithm;
        }

        public static void SetCipherMode(SymmetricAlgorithm cipher, CipherMode mode)
        {
            CryptoBridge.SetCipherMode(cipher, mode);
        }

        public static void SetPaddingMode(SymmetricAlgorithm cipher, PaddingMode padding)
        {
            CryptoBridge.SetPaddingMode(cipher, padding);
        }

        public static void SetSymmetricKey(SymmetricAlgorithm cipher, byte[] key, int length)
        {
            CryptoBridge.SetKeyBytes(cipher, key);
        }

        public static void SetSymmetricIV(SymmetricAlgorithm cipher, byte[] iv, int length)
        {
            CryptoBridge.SetIVBytes(cipher, iv);
        }

        public static int GetBlockSize(SymmetricAlgorithm cipher)
        {
            int result;
            result = CryptoBridge.GetKeySize(cipher);
            return result;
        }

        /// <summary>
        /// Returns exported key parameters, not the algorithm object: RSAParameters for ids 1 to 3,
        /// DSAParameters for 17 and ElGamalParameters for 16. Each export passes true, so private
        /// parts are included where the export honours that flag. Other ids fail with code 109,
        /// which names the number.
        /// </summary>
        public static object CreatePublicKeyAlgorithm(int algorithm, int keySize)
        {
            object parameters;
            object exported;
            object result;

            parameters = null;
            // Ids 1, 2 and 3 (plain, encrypt-only and sign-only RSA) all produce the same RSA key;
            // the id does not change the generated material.
            if (algorithm == 1 || algorithm == 2 || algorithm == 3)
            {
                RSA rsa;
                RSAParameters rsaParameters;
                rsa = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
                KeyRing2.ApplyKeySize<AsymmetricAlgorithm>(rsa, keySize, 153, '\u0094');
                rsaParameters = DataEntryForm.ExportRsaParameters<RSA>(rsa, true, 1003, 'ς');
                parameters = (object)rsaParameters;
            }
            else if (algorithm == 17)
            {
                DsaWrapper dsa;
                DSAParameters dsaParameters;
                dsa = (DsaWrapper)(object)CryptoBridge.CreateAsymmetricAlgorithm("DSA");
                KeyRing2.ApplyKeySize<AsymmetricAlgorithm>(dsa, keySize, 556, 'ȡ');
                dsaParameters = dsa.I(true);
                parameters = (object)dsaParameters;
            }
            else if (algorithm == 16)
            {
                ElGamalAlgorithm elGamal;
                // ElGamal is refused in FIPS mode before any object is created. RSA and DSA have
                // no such check in this method.
                if (CryptoHelper.fipsMode)
                {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                elGamal = (ElGamalAlgorithm)(object)CryptoBridge.CreateAsymmetricAlgorithm("ElGamal");
                KeyRing2.ApplyKeySize<AsymmetricAlgorithm>(elGamal, keySize, 758, '˻');
                exported = (object)elGamal.ExportParameters(true);
                parameters = exported as ElGamalParameters;
            }
            else
            {
                ByteBuffer2 message;
                message = new ByteBuffer2();
                message.i("Unsupported public key algorithm: ");
                message.S(algorithm);
                message.O(".");
                throw new PgpException(109, message.Q());
            }
            result = parameters;
            return result;
        }

        public static byte[] GetKeyBytes(BigNumber2 number)
        {
            Array bytes;
            bytes = CryptoBridge.ToMagnitudeBytes(number);
            return bytes as byte[];
        }

        /// <summary>
        /// value goes to CryptoBridge.GenerateRandomBytes and its result to buffer.j; the integer
        /// itself is not passed to the buffer.
        /// </summary>
        public static void AppendInt(ByteBuffer2 buffer, int value)
        {
            buffer.j(CryptoBridge.GenerateRandomBytes(value));
        }

        /// <summary>
        /// Reads the current date through DateValue.Create and converts it with ToTimestamp, the
        /// same unit that AppendFormattedDate expects back.
        /// </summary>
        public static long GetUnixTime()
        {
            long result;
            result = CryptoHelper.ToTimestamp(DateValue.Create());
            return result;
        }

        /// <summary>
        /// Sums the bytes as unsigned values, reducing modulo 65,536 after each add, and sends the
        /// total to b as two bytes, high byte first. For example, 0xFF and 0x02 sum to 257, giving
        /// 0x01 then 0x01. Null data or length 0 gives two zero bytes.
        /// </summary>
        public static void AppendChecksum(byte[] data, int length, ByteBuffer2 output)
        {
            int sum;
            int index;
            sum = 0;
            index = 0;
            while (data != null && index < length)
            {
                // The & 255 is a no-op for a C# byte, which is already unsigned.
                sum += data[index] & 255;
                sum %= 65536;
                index++;
            }
            output.b((byte)((sum & 65280) >> 8));
            output.b((byte)(sum & 255));
        }

        /// <summary>
        /// Uses the userIdPattern expression built in the static constructor through its r method.
        /// </summary>
        public static bool IsValidPattern(string text)
        {
            bool result;
            result = CryptoHelper.userIdPattern.r(text);
            return result;
        }

        /// <summary>
        /// FromTimestamp and ToTimestamp form the pair that moves between DateValue and the long
        /// timestamps used by GetUnixTime and AppendFormattedDate.
        /// </summary>
        private static DateValue FromTimestamp(long timestamp)
        {
            return (DateValue)new DateValue(new DateTime(TimeConverter.e(timestamp)));
        }

        private static long ToTimestamp(DateValue value)
        {
            DateTime date;
            long result;
            date = value.GetDate();
            result = TimeConverter.K(Block16CipherTransform.ComputeTickValue(ref date, 198, '\u0092'));
            return result;
        }

        public static int GetLengthOrZero(byte[] data)
        {
            int result;
            result = data == null ? 0 : data.Length;
            return result;
        }

        /// <summary>
        /// True when bit 7 of the byte is clear.
        /// </summary>
        public static bool IsOneOctetHeader(byte header)
        {
            bool result;
            result = (header & 128) == 0;
            return result;
        }

        /// <summary>
        /// When bit 6 is set, the tag is the low six bits; otherwise it is bits 2 to 5. For
        /// example, 0xC2 has bit 6 set and gives 2, while 0x88 gives (0x88 &amp; 60) &gt;&gt; 2 =
        /// 2. This matches the OpenPGP new and old header layouts.
        /// </summary>
        public static int GetPacketTag(byte header)
        {
            int result;
            result = CryptoHelper.IsBitSet(header, 6) ? (header & 63) : ((header & 60) >> 2);
            return result;
        }

        /// <summary>
        /// The result depends only on directory: true when it is non-empty, or when IsPathRelative
        /// accepts it.
        /// </summary>
        public static bool ResolveFileName(string directory, string fileName, string extension)
        {
            bool result;
            result = !CryptoHelper.IsNullOrEmpty(directory) || CryptoHelper.IsPathRelative(directory);
            return result;
        }

        /// <summary>
        /// Four outcomes. An empty directory outputs fileName alone. A directory that
        /// IsPathRelative rejects outputs the directory alone. A directory it accepts, paired with
        /// a rooted fileName, outputs fileName alone. In the remaining case AppendPathParts joins
        /// the two with a separator.
        /// </summary>
        public static void AppendResolvedPath(string directory, string fileName, ByteBuffer2 output)
        {
            if (CryptoHelper.IsNullOrEmpty(directory))
            {
                output.i(fileName);
            }
            else
            {
                if (!CryptoHelper.IsPathRelative(directory))
                {
                    output.i(directory);
                }
                else
                {
                    if (CryptoHelper.IsRootedPath(fileName))
                    {
                        output.i(fileName);
                    }
                    else
                    {
                        CryptoHelper.AppendPathParts(directory, fileName, output);
                    }
                }
            }
        }

        /// <summary>
        /// Empty input returns false before any other test. Otherwise the result is true when jc
        /// matches a backslash or a slash, or when jV(':') yields 1.
        /// </summary>
        public static bool IsRootedPath(string path)
        {
            ByteBuffer2 buffer;
            bool result;
            buffer = new ByteBuffer2();
            buffer.i(path);
            if (buffer.S() == 0)
            {
                result = false;
            }
            else
            {
                if (buffer.jc("\\") || buffer.jc("/"))
                {
                    result = true;
                }
                else
                {
                    if (buffer.jV(':') == 1)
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

        public static bool IsPathRelative(string path)
        {
            bool result;
            result = new ByteEncoder(path).xp();
            return result;
        }

        public static bool IsBlankPath(string path)
        {
            bool result;
            result = new ByteEncoder(path).b();
            return result;
        }

        /// <summary>
        /// The separator check comes after the append, so an empty path adds nothing at all, not
        /// even a lone separator. Otherwise pathSeparator is added unless jH matches a backslash or
        /// a slash.
        /// </summary>
        public static void AppendWithSeparator(string path, ByteBuffer2 output)
        {
            output.i(path);
            if (output.S() == 0)
            {
                return;
            }
            if (!output.jH("\\") && !output.jH("/"))
            {
                output.P(CryptoHelper.pathSeparator);
            }
        }

        /// <summary>
        /// Calls K on output first, so the joined path is built on a reset buffer. The directory
        /// then goes through AppendWithSeparator, followed by fileName.
        /// </summary>
        public static void AppendPathParts(string directory, string fileName, ByteBuffer2 output)
        {
            output.K();
            CryptoHelper.AppendWithSeparator(directory, output);
            output.O(fileName);
        }

        /// <summary>
        /// Reads the file in 4,096-byte chunks, passing each chunk to output.f with the count pU
        /// returned, until pU returns 0 or less. An IOException becomes PgpException code 115 with
        /// the "Read key file error: " prefix; other exception types propagate unchanged.
        /// </summary>
        public static void ReadKeyFile(string fileName, ByteBuffer2 output)
        {
            int count;
            Array chunk;
            FileBackedStream stream = null;

            count = 0;
            chunk = new byte[4096];
            try
            {
                stream = new FileBackedStream(fileName);
                // Only the first count bytes of chunk go to output, because the final read can
                // return fewer than 4,096 bytes and the rest of the array still holds older data.
                while ((count = stream.pU((byte[])chunk)) > 0)
                {
                    output.f((byte[])chunk, count);
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(115, AtomFeed.PadLeft<string, string>("Read key file error: ", PgpException.Y(ex), 237, 212));
            }
            finally
            {
                // Runs whether the read succeeded or failed. An IOException from pT is dropped
                // here so that it cannot replace the exception already being thrown from the try.
                if (stream != null)
                {
                    try
                    {
                        stream.pT();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for null or empty text without calling StringLengthHelper; any other text goes
        /// to ComputeChecksum.
        /// </summary>
        public static int GetTextLength(string text)
        {
            int result;
            if (CryptoHelper.IsNullOrEmpty(text))
            {
                result = 0;
            }
            else
            {
                result = StringLengthHelper.ComputeChecksum<string>(text, 846, 877);
            }
            return result;
        }

        /// <summary>
        /// Handles leading CR or LF characters first, calling jT(1) each time jc matches one, then
        /// handles trailing ones with N(0, S() - 1) while jH matches. Characters in the middle are
        /// not touched.
        /// </summary>
        public static void TrimLineBreaks(ByteBuffer2 buffer)
        {
            while (buffer.jc("\r") || buffer.jc("\n"))
            {
                buffer.jT(1);
            }
            while (buffer.jH("\r") || buffer.jH("\n"))
            {
                buffer.N(0, buffer.S() - 1);
            }
        }

        /// <summary>
        /// Each byte is taken as one char. A P('\r') call is issued before any LF that is not
        /// preceded by byte 13, including an LF at index 0. For example, "a\nb\r\nc" becomes
        /// "a\r\nb\r\nc". A bare CR is passed through unchanged.
        /// </summary>
        public static void AppendNormalizedLines(byte[] data, int length, ByteBuffer2 output)
        {
            char current;
            int index = 0;
            while (index < length)
            {
                current = (char)data[index];
                if (current == '\n')
                {
                    if (index == 0)
                    {
                        output.P('\r');
                    }
                    else
                    {
                        if (data[index - 1] != 13)
                        {
                            output.P('\r');
                        }
                    }
                }
                output.P(current);
                index++;
            }
        }

        /// <summary>
        /// Processes the whole buffer in one call with trailing-blank trimming on and no pending
        /// buffer, so the last line is emitted even without a line break.
        /// </summary>
        public static void SplitLines(ByteBuffer2 input, ByteBuffer2 output)
        {
            CryptoHelper.SplitLinesCore(input.j(), input.S(), true, output, null);
        }

        /// <summary>
        /// Drops spaces and tabs at the end of every line while keeping each CR and LF as its own P
        /// call. pending carries an unfinished tail between calls when trimTrailing is false, and
        /// is prepended to data on the next call.
        /// </summary>
        public static void SplitLinesCore(byte[] data, int length, bool trimTrailing, ByteBuffer2 output, ByteBuffer2 pending)
        {
            int lineStart;
            int contentEnd;
            Array chunk;
            Array previous;
            int last;

            lineStart = 0;
            contentEnd = 0;
            chunk = null;
            // Merge step: data is first copied to previous because the variable is then pointed at
            // a new array sized to pending plus data. The pending bytes go first, then the saved
            // data.
            if (pending != null && pending.S() > 0)
            {
                previous = new byte[length];
                ArrayCopier.F(data, 0, (byte[])previous, 0, length);
                // length grows by the pending size only after the copy of data, which still uses
                // the original length.
                length += pending.S();
                data = new byte[length];
                ArrayCopier.F(pending.j(), 0, data, 0, pending.S());
                ArrayCopier.F((byte[])previous, 0, data, pending.S(), ((byte[])previous).Length);
            }
            // contentEnd records index + 1 of the last byte that is not a space, tab or line
            // break. It is not reset per line; a stale value from an earlier line is never greater
            // than the new lineStart, so blank lines emit nothing.
            for (int index = 0; index < length; index++)
            {
                char current = (char)data[index];
                if (current == '\r' || current == '\n')
                {
                    // Example: in "ab  \r\n" the CR at index 4 emits "ab", since contentEnd is 2.
                    // The LF at index 5 emits nothing, since 2 is not greater than lineStart 5.
                    if (contentEnd > lineStart)
                    {
                        chunk = new byte[contentEnd - lineStart];
                        ArrayCopier.F(data, lineStart, (byte[])chunk, 0, ((byte[])chunk).Length);
                        output.j((byte[])chunk);
                    }
                    output.P(current);
                    lineStart = index + 1;
                }
                else if (current != ' ' && current != '\t')
                {
                    contentEnd = index + 1;
                }
            }
            // lineStart at or past length means the data ended exactly on a line break, so there
            // is no tail and pending is reset with K.
            if (lineStart >= length)
            {
                if (pending != null)
                {
                    pending.K();
                }
            }
            else
            {
                chunk = new byte[length - lineStart];
                ArrayCopier.F(data, lineStart, (byte[])chunk, 0, ((byte[])chunk).Length);
                // With trimming on, the tail is scanned backwards past bytes 32 (space) and 9
                // (tab), and only the first last + 1 bytes go to output. An all-blank tail gives a
                // count of 0.
                if (trimTrailing)
                {
                    last = ((byte[])chunk).Length - 1;
                    while (last >= 0 && (((byte[])chunk)[last] == 32 ||
                           ((byte[])chunk)[last] == 9))
                    {
                        last--;
                    }
                    output.f((byte[])chunk, last + 1);
                }
                else
                {
                    // Without trimming, the unfinished line is stored in pending so that the next
                    // call can finish it once its break arrives.
                    if (pending != null)
                    {
                        pending.u((byte[])chunk);
                    }
                }
            }
        }

        /// <summary>
        /// Null returns true without calling ComputeChecksum. Otherwise the text counts as empty
        /// when ComputeChecksum returns 0 or less.
        /// </summary>
        public static bool IsNullOrEmpty(string text)
        {
            return ((text == null) || StringLengthHelper.ComputeChecksum<string>(text, 537, 570) <= 0) ? true : false;
        }

        /// <summary>
        /// Maps PgpException codes to fixed messages. Any code not listed, including 109, 115, 125,
        /// 126 and 134 used in this class, returns an empty string.
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            string message;
            switch (code)
            {
                case 105:
                    message = "Cannot decode PGP Packet.";
                    break;
                case 106:
                    message = "Cannot encode PGP Packet.";
                    break;
                case 107:
                    message = "Unknown PGP Packet tag.";
                    break;
                case 112:
                    message = "Feature not supported.";
                    break;
                case 113:
                    message = "Secret data was not encrypted.";
                    break;
                case 101:
                    message = "Cannot decode ASCII Armor data.";
                    break;
                case 102:
                    message = "Unknown ASCII Armor data type.";
                    break;
                case 103:
                    message = "Checksum failed.";
                    break;
                case 104:
                    message = "Unknown ASCII Armor header.";
                    break;
                case 114:
                    message = "Cannot find the key.";
                    break;
                case 121:
                    message = "Invalid UserId.";
                    break;
                case 122:
                    message = "Invalid passphrase.";
                    break;
                case 123:
                    message = "Data encryption failed.";
                    break;
                case 120:
                    message = "Cannot create signature.";
                    break;
                case 128:
                    message = "Invalid key usage.";
                    break;
                case 129:
                    message = "Component is busy.";
                    break;
                case 111:
                    message = "Internal error.";
                    break;
                case 131:
                    message = "Data is not compressed.";
                    break;
                case 141:
                    message = "No input data.";
                    break;
                case 130:
                    message = "Cannot decrypt data.";
                    break;
                default:
                    message = "";
                    break;
            }
            return message;
        }

        /// <summary>
        /// Allocates exactly size bytes and lets TextCodec3.WriteLittleEndian fill them from value.
        /// The whole array is then passed to buffer.j.
        /// </summary>
        public static void AppendLongBytes(ByteBuffer2 buffer, long value, int size)
        {
            Array bytes;
            bytes = new byte[size];
            TextCodec3.WriteLittleEndian(value, bytes as byte[], 0, size);
            buffer.j((byte[])bytes);
        }

        public static int ReadBigEndianInt(byte[] data, int offset, int length)
        {
            int result;
            result = TextCodec3.ReadBigEndianInt(data, offset, length);
            return result;
        }

        /// <summary>
        /// Decodes data from offset for count bytes with TextCodec3.DecodeUnicodeRange and passes
        /// the resulting text to buffer.O.
        /// </summary>
        public static void AppendEncodedBytes(ByteBuffer2 buffer, byte[] data, int offset, int count)
        {
            buffer.O(TextCodec3.DecodeUnicodeRange(data, offset, count));
        }

        /// <summary>
        /// Converts text to bytes with TextCodec3.EncodeUtf8Bytes and passes the array to buffer.j.
        /// </summary>
        public static void AppendDecodedText(ByteBuffer2 buffer, string text)
        {
            buffer.j(TextCodec3.EncodeUtf8Bytes(text));
        }

        public static void AppendEscaped(string text, ByteBuffer2 buffer)
        {
            buffer.i(IDigestEngine.N<string>(text, 940, 985));
        }

        /// <summary>
        /// Shift binds tighter than &amp; in C#, so this reads value &amp; (1 &lt;&lt; bit). For
        /// example, 0x40 with bit 6 is true, and 0x40 with bit 5 is false.
        /// </summary>
        public static bool IsBitSet(byte value, int bit)
        {
            bool result;
            result = (value & 1 << bit) != 0;
            return result;
        }

        public static void CopyBytes(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            HashtableUtil.t(source, sourceOffset, target, targetOffset, count);
        }

        public static int MinInt(int first, int second)
        {
            int result;
            result = first < second ? first : second;
            return result;
        }

        /// <summary>
        /// Does nothing for an empty buffer. A missing or short charset name on either side falls
        /// back to the web name of TextCodec3.GetEncoding2. If the two names then match ignoring
        /// case, the bytes are left alone; otherwise they are decoded with fromCharset and
        /// re-encoded with toCharset.
        /// </summary>
        public static void ConvertEncoding(ByteBuffer2 buffer, string fromCharset, string toCharset)
        {
            if (buffer.S() <= 0)
            {
                return;
            }
            if (TextCodec3.IsNullOrShort(fromCharset))
            {
                fromCharset = XmlNamespaceScope.GetEncodingWebName<System.Text.Encoding>(TextCodec3.GetEncoding2(), 'ͺ', 845);
            }
            if (TextCodec3.IsNullOrShort(toCharset))
            {
                toCharset = XmlNamespaceScope.GetEncodingWebName<System.Text.Encoding>(TextCodec3.GetEncoding2(), '˚', 749);
            }
            if (TextCodec3.EqualsIgnoreCase(fromCharset, toCharset))
            {
                return;
            }

            string text;
            text = (string)TextCodec3.fh(buffer.j(), fromCharset);
            buffer.u((byte[])TextCodec3.EncodeWithCharset(text, toCharset));
        }

        /// <summary>
        /// Key length in bits for each symmetric id: for example, 7 gives 128, 8 gives 192 and 9
        /// gives 256. Ids 0 and any unlisted id give 0. CreateSymmetricAlgorithm uses the value as
        /// the feedback size.
        /// </summary>
        public static int GetKeySizeBits(int algorithm)
        {
            int bits;
            switch (algorithm)
            {
                case 0:
                    bits = 0;
                    break;
                case 1:
                    bits = 128;
                    break;
                case 2:
                    bits = 192;
                    break;
                case 3:
                    bits = 128;
                    break;
                case 4:
                    bits = 128;
                    break;
                case 7:
                    bits = 128;
                    break;
                case 8:
                    bits = 192;
                    break;
                case 9:
                    bits = 256;
                    break;
                case 10:
                    bits = 256;
                    break;
                default:
                    bits = 0;
                    break;
            }
            return bits;
        }

        /// <summary>
        /// Scans only the first length bytes. Null data or a length of 0 or less returns false; a
        /// length longer than the array throws IndexOutOfRangeException from the indexer.
        /// </summary>
        public static bool ContainsByte(byte[] data, int length, byte value)
        {
            int index;
            if (data == null || length <= 0)
            {
                return false;
            }
            index = 0;
            while (index < length)
            {
                if (data[index] == value)
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Checks ASCII ranges only, so letters outside a–z and A–Z, such as accented ones, return
        /// false.
        /// </summary>
        public static bool IsAlphanumeric(char value)
        {
            bool result;
            if ((value >= 'a' && value <= 'z') || (value >= 'A' && value <= 'Z') ||
                ((value >= '0' && value <= '9')))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Display labels for signature type codes. Any code not in the switch gets the
        /// "Unsupported Signature Type!!!" text instead of an exception.
        /// </summary>
        public static string GetSignatureTypeName(int type)
        {
            string name;
            switch (type)
            {
                case 0:
                    name = "Signature of a binary document";
                    break;
                case 1:
                    name = "Signature of a canonical text document";
                    break;
                case 2:
                    name = "Standalone signature";
                    break;
                case 16:
                    name = "Generic certification of a User ID and Public-Key packet";
                    break;
                case 17:
                    name = "Persona certification of a User ID and Public-Key packet";
                    break;
                case 18:
                    name = "Casual certification of a User ID and Public-Key packet";
                    break;
                case 19:
                    name = "Positive certification of a User ID and Public-Key packet";
                    break;
                case 24:
                    name = "Subkey Binding Signature";
                    break;
                case 25:
                    name = "Primary Key Binding Signature";
                    break;
                case 31:
                    name = "Signature directly on a key";
                    break;
                case 32:
                    name = "Key revocation signature";
                    break;
                case 40:
                    name = "Subkey revocation signature";
                    break;
                case 48:
                    name = "Certification revocation signature";
                    break;
                case 64:
                    name = "Timestamp signature";
                    break;
                case 80:
                    name = "Third-Party Confirmation signature";
                    break;
                default:
                    name = "Unsupported Signature Type!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// Display labels for packet tags, such as those produced by GetPacketTag. Unlisted tags,
        /// including 15 and 16, fall to "UNKNOWN Packet!!!".
        /// </summary>
        public static string GetPacketTypeName(int type)
        {
            string name;
            switch (type)
            {
                case 1:
                    name = "Public-Key Encrypted Session Key Packet";
                    break;
                case 2:
                    name = "Signature Packet";
                    break;
                case 3:
                    name = "Symmetric-Key Encrypted Session Key Packet";
                    break;
                case 4:
                    name = "One-Pass Signature Packet";
                    break;
                case 5:
                    name = "Secret-Key Packet";
                    break;
                case 6:
                    name = "Public-Key Packet";
                    break;
                case 7:
                    name = "Secret-Subkey Packet";
                    break;
                case 8:
                    name = "Compressed Data Packet";
                    break;
                case 9:
                    name = "Symmetrically Encrypted Data Packet";
                    break;
                case 10:
                    name = "Marker Packet (Obsolete Literal Packet)";
                    break;
                case 11:
                    name = "Literal Data Packet";
                    break;
                case 12:
                    name = "Trust Packet";
                    break;
                case 13:
                    name = "User ID Packet";
                    break;
                case 14:
                    name = "Public-Subkey Packet";
                    break;
                case 17:
                    name = "User Attribute Packet";
                    break;
                case 18:
                    name = "Symmetrically Encrypted Integrity Protected Data Packet";
                    break;
                case 19:
                    name = "Modification Detection Code Packet";
                    break;
                default:
                    name = "UNKNOWN Packet!!!";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Display labels for signature subpacket types. Types 11, 21 and 22 are the preference
        /// lists that FormatAlgorithmList expands into algorithm names.
        /// </summary>
        public static string GetSubpacketTypeName(int type)
        {
            string name;
            switch (type)
            {
                case 2:
                    name = "Signature Creation Time";
                    break;
                case 3:
                    name = "Signature Expiration Time";
                    break;
                case 4:
                    name = "Exportable Certification";
                    break;
                case 5:
                    name = "Trust Signature";
                    break;
                case 6:
                    name = "Regular Expression";
                    break;
                case 7:
                    name = "Revocable";
                    break;
                case 9:
                    name = "Key Expiration Time";
                    break;
                case 10:
                    name = "Placeholder for backward compatibility";
                    break;
                case 11:
                    name = "Preferred Symmetric Algorithms";
                    break;
                case 12:
                    name = "Revocation Key";
                    break;
                case 16:
                    name = "Issuer";
                    break;
                case 20:
                    name = "Notation Data";
                    break;
                case 21:
                    name = "Preferred Hash Algorithms";
                    break;
                case 22:
                    name = "Preferred Compression Algorithms";
                    break;
                case 23:
                    name = "Key Server Preferences";
                    break;
                case 24:
                    name = "Preferred Key Server";
                    break;
                case 25:
                    name = "Primary User ID";
                    break;
                case 26:
                    name = "Policy URI";
                    break;
                case 27:
                    name = "Key Flags";
                    break;
                case 28:
                    name = "Signer's User ID";
                    break;
                case 29:
                    name = "Reason for Revocation";
                    break;
                case 30:
                    name = "Features";
                    break;
                case 31:
                    name = "Signature Target";
                    break;
                case 32:
                    name = "Embedded Signature";
                    break;
                default:
                    name = "UNKNOWN Subpacket!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// Reverse of GetHashName: each jj test uses the upper-case form of a name from that table
        /// and returns the matching id. An empty name returns PgpConstants.SignatureTypes[0]; an
        /// unmatched name throws code 126 quoting the original text.
        /// </summary>
        public static byte GetHashIdFromName(string name)
        {
            if (CryptoHelper.IsNullOrEmpty(name))
            {
                return PgpConstants.SignatureTypes[0];
            }
            ByteBuffer2 buffer;
            buffer = new ByteBuffer2();
            buffer.i(name);
            // u is called on the buffer before any jj test. Every literal compared below is upper
            // case.
            buffer.u();
            if (buffer.jj("MD5"))
            {
                return 1;
            }
            if (buffer.jj("SHA1"))
            {
                return 2;
            }
            if (buffer.jj("RIPEMD160"))
            {
                return 3;
            }
            if (buffer.jj("SHA256"))
            {
                return 8;
            }
            if (buffer.jj("SHA384"))
            {
                return 9;
            }
            if (buffer.jj("SHA512"))
            {
                return 10;
            }
            if (buffer.jj("SHA224"))
            {
                return 11;
            }
            throw new PgpException(126, MessageBuilder.M<string, string, string>("Unknown hash: ", name, ".", 1012, 'Ε'));
        }

        /// <summary>
        /// An empty name returns 1 (RSA). An unmatched name throws code 109, which
        /// SelectHashAlgorithm catches and treats as non-DSA. The 255 "RSA-Legacy" id from
        /// GetPublicKeyName has no entry here.
        /// </summary>
        public static byte GetPublicKeyIdFromName(string name)
        {
            if (CryptoHelper.IsNullOrEmpty(name))
            {
                return 1;
            }
            ByteBuffer2 buffer;
            buffer = new ByteBuffer2();
            buffer.i(name);
            buffer.u();
            if (buffer.jj("RSA"))
            {
                return 1;
            }
            if (buffer.jj("RSA ENCRYPT-ONLY"))
            {
                return 2;
            }
            if (buffer.jj("RSA SIGN-ONLY"))
            {
                return 3;
            }
            if (buffer.jj("ELGAMAL"))
            {
                return 16;
            }
            if (buffer.jj("DSA"))
            {
                return 17;
            }
            throw new PgpException(109, MessageBuilder.M<string, string, string>("Unknown public-key algorithm: ", name, ".", 394, 'ǫ'));
        }

        /// <summary>
        /// Reverse of GetSymmetricName, with extra spellings: "3DES" maps to 2 and "CAST" to 3. An
        /// empty name returns PgpConstants.CipherAlgorithms[0]; an unmatched name throws code 109.
        /// </summary>
        public static byte GetCipherIdFromName(string name)
        {
            if (CryptoHelper.IsNullOrEmpty(name))
            {
                return PgpConstants.CipherAlgorithms[0];
            }
            ByteBuffer2 buffer;
            buffer = new ByteBuffer2();
            buffer.i(name);
            buffer.u();
            if (buffer.jj("PLAINTEXT"))
            {
                return 0;
            }
            if (buffer.jj("IDEA"))
            {
                return 1;
            }
            if (buffer.jj("TRIPLEDES") || buffer.jj("3DES"))
            {
                return 2;
            }
            if (buffer.jj("CAST5") || buffer.jj("CAST"))
            {
                return 3;
            }
            if (buffer.jj("BLOWFISH"))
            {
                return 4;
            }
            if (buffer.jj("AES128"))
            {
                return 7;
            }
            if (buffer.jj("AES192"))
            {
                return 8;
            }
            if (buffer.jj("AES256"))
            {
                return 9;
            }
            if (buffer.jj("TWOFISH"))
            {
                return 10;
            }
            throw new PgpException(109, MessageBuilder.M<string, string, string>("Unknown symmetric algorithm: ", name, ".", 863, '̾'));
        }

        /// <summary>
        /// Does nothing unless seconds is positive. The 1000L literal makes the multiplication
        /// long, so large second counts do not overflow int before being added to created. This
        /// means created is measured in thousandths of a second.
        /// </summary>
        public static void AppendExpiration(int seconds, long created, ByteBuffer2 output)
        {
            if (seconds > 0)
            {
                CryptoHelper.AppendFormattedDate(created + seconds * 1000L, "dd-MMM-yyyy HH:mm:ss", output);
            }
        }

        /// <summary>
        /// Converts the timestamp with FromTimestamp, formats the DateTime with the given pattern
        /// through DateValue.FormatWith, and passes the text to output.O.
        /// </summary>
        public static void AppendFormattedDate(long timestamp, string format, ByteBuffer2 output)
        {
            DateValue date;
            date = CryptoHelper.FromTimestamp(timestamp);
            output.O(DateValue.FormatWith((DateTime)date.GetDate(), format));
        }

        public static void AppendArmoredBytes(byte[] data, int length, ByteBuffer2 output)
        {
            output.O(TextCodec3.DecodeDefaultText(TextCodec3.Q(8, data, true)));
        }

        public static void AppendUtf8Bytes(string text, ByteBuffer2 output)
        {
            output.j(TextCodec3.V(8, TextCodec3.EncodeDefault(text)));
        }

        /// <summary>
        /// The literal format codes are ASCII letters: 98 is 'b', 116 is 't', 117 is 'u' and 108 is
        /// 'l'. Any other code gets the "Unsupported Literal Format!!!" label.
        /// </summary>
        public static string GetLiteralFormatName(int format)
        {
            string name;
            switch (format)
            {
                case 98:
                    name = "Binary";
                    break;
                case 116:
                    name = "Text";
                    break;
                case 117:
                    name = "UTF8";
                    break;
                case 108:
                    name = "Local";
                    break;
                default:
                    name = "Unsupported Literal Format!!!";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Adds one label per set bit, each ending in ", ". Bits 4 and 8 share one label and add it
        /// only once, and bit 64 has no label. For example, flags 3 gives "Certifying other
        /// Certificates, Signing Emails and Files".
        /// </summary>
        public static void AppendKeyFlags(int flags, ByteBuffer2 output)
        {
            // The size is recorded first so that the closing N call, aimed at the final ", ", runs
            // only when this method added at least one label. Content already in output is left
            // alone when no flag matched.
            int startLength = output.S();
            if ((flags & 1) != 0)
            {
                output.O("Certifying other Certificates, ");
            }
            if ((flags & 2) != 0)
            {
                output.O("Signing Emails and Files, ");
            }
            if ((flags & 4) != 0 || (flags & 8) != 0)
            {
                output.O("Encrypting Emails and Files, ");
            }
            if ((flags & 16) != 0)
            {
                output.O("Split Key, ");
            }
            if ((flags & 32) != 0)
            {
                output.O("Authenticate against Servers, ");
            }
            if ((flags & 128) != 0)
            {
                output.O("Group Key, ");
            }
            if (output.S() > startLength)
            {
                output.N(0, output.S() - 2);
            }
        }

        /// <summary>
        /// Digest size in bits for each hash id. An unlisted id throws code 126, and its message
        /// embeds GetHashName's fallback label, so it reads "Unknown hash: Unsupported Hash
        /// Algorithm!!!." SelectHashAlgorithm relies on these values when choosing a DSA hash.
        /// </summary>
        public static int GetHashDigestBits(int algorithm)
        {
            int result;
            switch (algorithm)
            {
                case 1:
                    result = 128;
                    break;
                case 2:
                    result = 160;
                    break;
                case 3:
                    result = 160;
                    break;
                case 8:
                    result = 256;
                    break;
                case 9:
                    result = 384;
                    break;
                case 10:
                    result = 512;
                    break;
                case 11:
                    result = 224;
                    break;
                default:
                    throw new PgpException(126, MessageBuilder.M<string, string, string>("Unknown hash: ", CryptoHelper.GetHashName(algorithm), ".", 564, 'ɕ'));
            }
            return result;
        }

        /// <summary>
        /// Names here are the keys passed to CryptoBridge.CreateHashAlgorithm and the forms
        /// GetHashIdFromName matches, so renaming an entry affects both creation and parsing.
        /// </summary>
        public static string GetHashName(int algorithm)
        {
            IEnumerable name;
            switch (algorithm)
            {
                case 1:
                    name = "MD5";
                    break;
                case 2:
                    name = "SHA1";
                    break;
                case 3:
                    name = "RIPEMD160";
                    break;
                case 8:
                    name = "SHA256";
                    break;
                case 9:
                    name = "SHA384";
                    break;
                case 10:
                    name = "SHA512";
                    break;
                case 11:
                    name = "SHA224";
                    break;
                default:
                    name = "Unsupported Hash Algorithm!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// Display names for public-key ids. 255 is listed here only; GetPublicKeyIdFromName does
        /// not return it.
        /// </summary>
        public static string GetPublicKeyName(int algorithm)
        {
            string name;
            switch (algorithm)
            {
                case 1:
                    name = "RSA";
                    break;
                case 2:
                    name = "RSA Encrypt-Only";
                    break;
                case 3:
                    name = "RSA Sign-Only";
                    break;
                case 16:
                    name = "ElGamal";
                    break;
                case 17:
                    name = "DSA";
                    break;
                case 255:
                    name = "RSA-Legacy";
                    break;
                default:
                    name = "Unsupported public-key Algorithm!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// An empty name returns PgpConstants.CompressionAlgorithms[0]. "NONE" and "UNCOMPRESSED"
        /// both map to 0, and an unmatched name throws code 109.
        /// </summary>
        public static byte GetCompressionIdFromName(string name)
        {
            if (CryptoHelper.IsNullOrEmpty(name))
            {
                return PgpConstants.CompressionAlgorithms[0];
            }
            ByteBuffer2 buffer;
            buffer = new ByteBuffer2();
            buffer.i(name);
            buffer.u();
            if (buffer.jj("NONE") || buffer.jj("UNCOMPRESSED"))
            {
                return 0;
            }
            if (buffer.jj("ZIP"))
            {
                return 1;
            }
            if (buffer.jj("ZLIB"))
            {
                return 2;
            }
            if (buffer.jj("BZIP2"))
            {
                return 3;
            }
            throw new PgpException(109, MessageBuilder.M<string, string, string>("Unknown compression algorithm: ", name, ".", 335, 'Į'));
        }

        public static string GetCompressionName(int algorithm)
        {
            string name;
            switch (algorithm)
            {
                case 0:
                    name = "Uncompressed";
                    break;
                case 1:
                    name = "ZIP";
                    break;
                case 2:
                    name = "ZLIB";
                    break;
                case 3:
                    name = "BZip2";
                    break;
                default:
                    name = "UNKNOWN Compression Algorithm!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// These names are also the keys CryptoBridge.CreateSymmetricAlgorithm receives and the
        /// labels used in the FIPS error message, so changing one changes both.
        /// </summary>
        public static string GetSymmetricName(int algorithm)
        {
            string name;
            switch (algorithm)
            {
                case 0:
                    name = "Plaintext";
                    break;
                case 1:
                    name = "IDEA";
                    break;
                case 2:
                    name = "TripleDES";
                    break;
                case 3:
                    name = "CAST5";
                    break;
                case 4:
                    name = "Blowfish";
                    break;
                case 7:
                    name = "AES128";
                    break;
                case 8:
                    name = "AES192";
                    break;
                case 9:
                    name = "AES256";
                    break;
                case 10:
                    name = "Twofish";
                    break;
                default:
                    name = "UNKNOWN Symmetric-Key Algorithm!!!";
                    break;
            }
            return (string)name;
        }

        /// <summary>
        /// Expands a preference subpacket into a comma-separated list: type 11 uses cipher names,
        /// 21 hash names and 22 compression names. For example, type 11 with {9, 7} gives "AES256,
        /// AES128". Other types return an empty string, and a null array throws at
        /// algorithms.Length.
        /// </summary>
        public static string FormatAlgorithmList(int subpacketType, byte[] algorithms)
        {
            ByteBuffer2 output;
            output = new ByteBuffer2();
            int count;
            count = algorithms.Length;
            switch (subpacketType)
            {
                case 11:
                    int index = 0;
                    while (index < count)
                    {
                        output.O(CryptoHelper.GetSymmetricName(algorithms[index]));
                        // No separator is added after the last entry, so the list never ends with
                        // ", "; an empty array yields whatever Q returns for an untouched buffer.
                        output.O((index == count - 1) ? "" : ", ");
                        index++;
                    }
                    break;
                case 21:
                    index = 0;
                    while (index < count)
                    {
                        output.O(CryptoHelper.GetHashName(algorithms[index]));
                        output.O((index == count - 1) ? "" : ", ");
                        index++;
                    }
                    break;
                case 22:
                    index = 0;
                    while (index < count)
                    {
                        output.O(CryptoHelper.GetCompressionName(algorithms[index]));
                        output.O((index == count - 1) ? "" : ", ");
                        index++;
                    }
                    break;
                default:
                    return "";
            }
            return output.Q();
        }
    }
}
