/*
 * Holds shared settings and helpers for OpenPGP processing. The settings are the product name, the
 * default symmetric, hash and compression preference lists, and a FIPS flag. It maps algorithm
 * names to numeric identifiers and back, and it creates hash, cipher and key objects through EZd,
 * enforcing the FIPS flag first. It also reshapes text, paths, line endings and time values for
 * packet and armor code. Every member is static, so all callers share one set of preferences and
 * one FIPS flag. Preference getters fill their lists lazily on first read, so a setter called
 * earlier replaces the default entirely.
 */
#pragma warning disable
namespace kwo170n
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    internal sealed class FgL
    {
        /// <summary>
        /// Copied once from RMM.T in the static constructor. B appends it to a directory that does
        /// not already end with a slash or backslash.
        /// </summary>
        private static char pathSeparator;
        /// <summary>
        /// Pattern tested by S(string). The static constructor below shows what it accepts.
        /// </summary>
        private static Rjd userIdPattern;
        /// <summary>
        /// Text returned by T() and replaced through i(string).
        /// </summary>
        private static GrowableByteBuffer productName;
        /// <summary>
        /// Stays empty until N() first reads it or Q(byte[], int) writes it. H() reports its count.
        /// </summary>
        private static GrowableByteBuffer symmetricPreferences;
        private static GrowableByteBuffer hashPreferences;
        private static GrowableByteBuffer compressionPreferences;
        /// <summary>
        /// While true, B(int), K(int) and S(int, int) refuse identifiers outside their allowed
        /// sets. It starts false and changes only through Q(bool).
        /// </summary>
        private static bool fipsMode;
        /// <summary>
        /// Read by L(GrowableByteBuffer), which keeps jds * 2 characters of a key id. With the
        /// value 4 set below, that is 8.
        /// </summary>
        public static int jds;
        public static int[] n;

        /// <summary>
        /// Runs once before any member is used, so every buffer exists before a getter or setter
        /// can touch it.
        /// </summary>
        static FgL()
        {
            pathSeparator = RMM.T;
            userIdPattern = new Rjd("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");
            productName = new GrowableByteBuffer();
            symmetricPreferences = new GrowableByteBuffer();
            hashPreferences = new GrowableByteBuffer();
            compressionPreferences = new GrowableByteBuffer();
            fipsMode = false;
            jds = 4;
            n = new int[]
            {
                0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759, 10584377, 2608578, 2839604, 11344079, 3303384, 11807523, 12104405, 4128302,
                12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 14450021, 5910942, 6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759,
                840169, 9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590, 11358416, 2825259, 2590173, 10602790, 4109873, 12122826, 11821884, 3289031,
                13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559, 6823513, 15618722, 14863188, 6588335, 16513208, 8238147, 7417269, 16212302,
                1680338, 10481449, 9664223, 1391140, 9061683, 788936, 36926, 8838341, 12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 2579964,
                14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364, 8219746, 16457881, 16234863, 7468436, 15633027, 6866552, 6578062, 14816117,
                1405499, 9649856, 10463030, 1698765, 8819930, 55329, 803287, 9047340, 11858690, 3325945, 4072975, 12086004, 2561507, 10574104, 11387118, 2853909,
                13647026, 5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661, 7454091, 16249200, 16476294, 8201341, 14834538, 6559633, 6852199, 15647388,
                3360676, 11864927, 12161705, 4185682, 10527045, 2551230, 2782280, 11286707, 9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466,
                16124205, 7357910, 8182816, 16421083, 6680524, 14918455, 15678145, 6911546, 5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 5159928, 13170435,
                4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498, 10360692, 1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259,
                16439492, 8164415, 7343561, 16138546, 6897189, 15692510, 14936872, 6662099, 5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018,
                2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793, 9135439, 862644, 110658, 8912057, 1606574, 10407765, 9590435, 1317464,
                15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 16161043, 7394792, 5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737,
                2504095, 10516836, 11329682, 2796649, 11916158, 3383173, 4130419, 12143240, 8893606, 129117, 876971, 9121104, 1331783, 9576124, 10389322, 1625009,
                14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 4389423, 12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560
            };
            // Default product name, returned by T() until i(string) changes it.
            productName.m("IPWorks! OpenPGP 2016");
        }

        public static string T()
        {
            return productName.i();
        }

        public static void i(string value)
        {
            productName.m(value);
        }

        /// <summary>
        /// Preferences fall back lazily to the first 8 bytes of OpenPgpConstants.k whenever the list is empty.
        /// Storing an empty list therefore brings the default back on the next read.
        /// </summary>
        public static byte[] N()
        {
            if (symmetricPreferences.O() <= 0)
            {
                symmetricPreferences.g(OpenPgpConstants.k, 8);
            }
            return symmetricPreferences.w();
        }

        /// <summary>
        /// Calls N() first, so that with nothing stored the count is that of the default list, 8,
        /// instead of 0.
        /// </summary>
        public static int H()
        {
            N();
            return symmetricPreferences.O();
        }

        /// <summary>
        /// Stores the first W bytes of A as the symmetric preference list. A W of 0 leaves the
        /// buffer empty, and the next N() restores the default.
        /// </summary>
        public static void Q(byte[] A, int W)
        {
            symmetricPreferences.g(A, W);
        }

        /// <summary>
        /// The same lazy default as N(), here the first 7 bytes of OpenPgpConstants.HashAlgorithmIds.
        /// </summary>
        public static byte[] B()
        {
            if (hashPreferences.O() <= 0)
            {
                hashPreferences.g(OpenPgpConstants.HashAlgorithmIds, 7);
            }
            return hashPreferences.w();
        }

        /// <summary>
        /// Same pattern as H(). An empty list reports 7, the size of the default hash list.
        /// </summary>
        public static int O()
        {
            B();
            return hashPreferences.O();
        }

        /// <summary>
        /// Replaces the hash preferences. Storing zero bytes brings back the default on the next
        /// B().
        /// </summary>
        public static void J(byte[] data, int length)
        {
            hashPreferences.g(data, length);
        }

        /// <summary>
        /// The same lazy default, here the first 4 bytes of OpenPgpConstants.CompressionAlgorithmIds.
        /// </summary>
        public static byte[] E()
        {
            if (compressionPreferences.O() <= 0)
            {
                compressionPreferences.g(OpenPgpConstants.CompressionAlgorithmIds, 4);
            }
            return compressionPreferences.w();
        }

        /// <summary>
        /// Same pattern again. An empty list reports the 4 bytes of the default compression list.
        /// </summary>
        public static int S()
        {
            E();
            return compressionPreferences.O();
        }

        /// <summary>
        /// Replaces the compression preferences. An empty store falls back to the default on the
        /// next E().
        /// </summary>
        public static void i(byte[] data, int length)
        {
            compressionPreferences.g(data, length);
        }

        public static bool K()
        {
            return fipsMode;
        }

        /// <summary>
        /// Affects only calls made after it, because the check runs each time an algorithm object
        /// or key is created, not when an object is used.
        /// </summary>
        public static void Q(bool A)
        {
            fipsMode = A;
        }

        /// <summary>
        /// Convenience form of L(GrowableByteBuffer) that takes and returns a string.
        /// </summary>
        public static string u(string keyId)
        {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            buffer.m(keyId);
            L(buffer);
            return buffer.i();
        }

        /// <summary>
        /// With jds = 4 the limit is 8. A 16-character id has Sz(8) applied and ends at 8
        /// characters. Ids of 8 characters or fewer are left as they are.
        /// </summary>
        public static void L(GrowableByteBuffer keyId)
        {
            int length = jds * 2;
            if (keyId.O() > length)
            {
                keyId.Sz(keyId.O() - length);
            }
        }

        /// <summary>
        /// Days to seconds at 86400 per day, for example 30 days gives 2592000. The arithmetic is
        /// int, so products above int.MaxValue wrap, which happens past 24855 days.
        /// </summary>
        public static int y(int days)
        {
            return days * 86400;
        }

        /// <summary>
        /// Seconds to whole days, rounding any remainder up. 86400 gives 1, 86401 gives 1 + 1 = 2,
        /// and 0 gives 0.
        /// </summary>
        public static int N(int W)
        {
            return (W / 86400) + ((W % 86400) == 0 ? 0 : 1);
        }

        /// <summary>
        /// Starts at offset 0, so length serves as the exclusive end index.
        /// </summary>
        public static void f(HashAlgorithm hash, byte[] data, int length)
        {
            f(hash, data, 0, length);
        }

        /// <summary>
        /// end is an exclusive index, not a count. The byte count is end - offset, and nothing
        /// happens for a null hash, null data or an empty or reversed range.
        /// </summary>
        public static void f(HashAlgorithm hash, byte[] data, int offset, int end)
        {
            if (hash != null && data != null && end > offset)
            {
                // Output array sized to the range, passed to ETd.W along with the input slice.
                byte[] output = new byte[end - offset];
                ETd.W<HashAlgorithm>(hash, data, offset, end - offset, output, 0, '\u0313', 790);
            }
        }

        /// <summary>
        /// Null data is replaced by ComponentCore.gfr with length 0, so the call to the hash still happens.
        /// </summary>
        public static void r(HashAlgorithm hash, byte[] data, int length)
        {
            if (hash != null)
            {
                if (data == null)
                {
                    data = ComponentCore.gfr;
                    length = 0;
                }
                RYO.l<HashAlgorithm>(hash, data, 0, length, '\u0275', 627);
            }
        }

        /// <summary>
        /// Appends the bytes EZd.yP derives from the hash object to output, keeping what output
        /// already holds.
        /// </summary>
        public static void v(HashAlgorithm hash, GrowableByteBuffer output)
        {
            output.D(EZd.yP(hash));
        }

        /// <summary>
        /// Creates a hash object by the name QW gives for A, for example 8 gives "SHA256".
        /// </summary>
        public static HashAlgorithm B(int A)
        {
            // Under FIPS only 2, 8, 9, 10 and 11 pass (SHA1, SHA256, SHA384, SHA512, SHA224 per
            // QW). For example, A = 1 throws code 126 with "MD5 is not a FIPS compliant
            // algorithm."
            if (fipsMode && A != 2 && A != 8 && A != 9 && A != 10 && A != 11)
            {
                GrowableByteBuffer message = new GrowableByteBuffer();
                message.m(QW(A));
                message.S(" is not a FIPS compliant algorithm.");
                throw new CodedException(126, message.i());
            }
            object hash;
            try
            {
                hash = EZd.yW(QW(A));
            }
            catch (CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            // The cast uses as, so an object that is not a HashAlgorithm comes back as null.
            return hash as HashAlgorithm;
        }

        /// <summary>
        /// Makes a copy through the method that belongs to each known hash type. Any failure is
        /// rethrown as CodedException, including the 126 raised here for an unknown type, because that throw
        /// sits inside this try and is caught and wrapped again.
        /// </summary>
        public static HashAlgorithm J(HashAlgorithm hash)
        {
            object original = hash;
            HashAlgorithm copy;
            try
            {
                if (original is RnT)
                {
                    copy = (HashAlgorithm)((RnT)original).dz();
                }
                else if (original is REH)
                {
                    copy = (HashAlgorithm)((REH)original).f();
                }
                else if (original is REp)
                {
                    copy = (HashAlgorithm)((REp)original).dz();
                }
                else if (original is REj)
                {
                    copy = (HashAlgorithm)((REj)original).jA();
                }
                else if (original is REv)
                {
                    copy = (HashAlgorithm)((REv)original).v();
                }
                else
                {
                    throw new CodedException(126, "Cannot create hash algorithm.");
                }
            }
            catch (Exception ex)
            {
                throw new CodedException(ex);
            }
            return copy;
        }

        /// <summary>
        /// Checks a signature whose value is made of two parts, the first H bytes of W and the
        /// first d bytes of D, against hash through EZd.C. The signature buffer holds the two parts
        /// simply joined, except for DSA keys, where they are rebuilt as fixed-width fields.
        /// </summary>
        public static bool h(object A, byte[] W, int H, byte[] D, int d, byte[] hash, int hashLength, string hashName)
        {
            GrowableByteBuffer signature = new GrowableByteBuffer();
            signature.u(W, H);
            signature.u(D, d);
            // Keys of type RkB are refused with code 134 before any work is done.
            if (A is RkB)
            {
                throw new CodedException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (A is DSAParameters)
            {
                DSAParameters parameters = (DSAParameters)A;
                // The hash must be at least as long as Q. For example, a 32-byte Q with a 20-byte
                // hash throws code 120 with "Requires a 256 bit or larger hash."
                if (parameters.Q.Length > hashLength)
                {
                    throw new CodedException(120, StringConcatProxy.K<object, object, object>("Incorrect hash size for DSA.  Requires a ", parameters.Q.Length * 8, " bit or larger hash.", '\u03F5', 933));
                }
                // A longer hash is cut to Q's length. For example, 32 bytes with a 20-byte Q keeps
                // the first 20, and hashLength becomes 20.
                if (parameters.Q.Length < hashLength)
                {
                    hashLength = parameters.Q.Length;
                    hash = TextByteUtil.S(hash, 0, hashLength);
                }
                // Clears the buffer so both parts can be rebuilt with zero padding in front.
                signature.D();
                // Left-pads the first part to hashLength bytes. With hashLength 20 and H = 19, one
                // zero byte precedes W.
                while (H + signature.O() < hashLength)
                {
                    signature.SD('\0');
                }
                signature.u(W, H);
                // Pads the second part so that the two fields end at hashLength * 2. With
                // hashLength 20, the buffer at 20 and d = 18, two zero bytes go in before D.
                while (d + signature.O() < hashLength * 2)
                {
                    signature.SD('\0');
                }
                signature.u(D, d);
            }
            return EZd.C(A, signature.w(), hash, hashName);
        }

        /// <summary>
        /// Signing counterpart of h. It applies the same RkB refusal and the same DSA hash-length
        /// rules, and then appends the signature from EZd.a to output.
        /// </summary>
        public static void lM(object key, byte[] hash, int hashLength, string hashName, GrowableByteBuffer output)
        {
            if (key is RkB)
            {
                throw new CodedException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");
            }
            if (key is DSAParameters)
            {
                DSAParameters parameters = (DSAParameters)key;
                // Same check as in h: for example, a 28-byte Q with a 20-byte SHA1 hash throws
                // code 120, requiring 224 bits.
                if (parameters.Q.Length > hashLength)
                {
                    GrowableByteBuffer message = new GrowableByteBuffer();
                    message.m("Incorrect hash size for DSA.  Requires a ");
                    message.T(parameters.Q.Length * 8);
                    message.S(" bit or larger hash.");
                    throw new CodedException(120, message.i());
                }
                // Truncates the hash to Q's length. The trimmed hash is what EZd.a signs.
                if (parameters.Q.Length < hashLength)
                {
                    hash = TextByteUtil.S(hash, 0, parameters.Q.Length);
                    hashLength = parameters.Q.Length;
                }
            }
            output.D(EZd.a(key, hash, hashName));
        }

        /// <summary>
        /// Picks a hash whose size in bits from Qy is at least requiredBits, but only for DSA keys
        /// (identifier 17). Any other key keeps hashAlgorithm.
        /// </summary>
        public static byte X(string publicKeyAlgorithm, int requiredBits, byte hashAlgorithm)
        {
            // Stays 1 when Qt throws for an unknown name. That routes the call to the non-DSA
            // branch, so an unrecognized key name returns hashAlgorithm unchanged.
            byte algorithm = 1;
            try
            {
                algorithm = Qt(publicKeyAlgorithm);
            }
            catch (CodedException)
            {
            }
            byte result;
            // Tries the given hash, then 2, 11, 8, 9, 10 in rising size order. For example,
            // requiredBits 256 with hash 2: 160, then 160, then 224, then 8 gives 256, so 8 is
            // returned. Above 512 no candidate fits and hashAlgorithm is returned.
            if (algorithm == 17)
            {
                // Qy throws for identifiers it does not know, and this call sits outside the try
                // above, so such a hashAlgorithm raises code 126 to the caller.
                if (Qy(hashAlgorithm) >= requiredBits)
                {
                    result = hashAlgorithm;
                }
                else if (Qy(2) >= requiredBits)
                {
                    result = 2;
                }
                else if (Qy(11) >= requiredBits)
                {
                    result = 11;
                }
                else if (Qy(8) >= requiredBits)
                {
                    result = 8;
                }
                else if (Qy(9) >= requiredBits)
                {
                    result = 9;
                }
                else if (Qy(10) >= requiredBits)
                {
                    result = 10;
                }
                else
                {
                    result = hashAlgorithm;
                }
            }
            else
            {
                result = hashAlgorithm;
            }
            return result;
        }

        /// <summary>
        /// Creates a cipher by the name Qx gives and sets its key size in bits from pS. For
        /// example, 9 gives "AES256" with 256.
        /// </summary>
        public static SymmetricAlgorithm K(int algorithm)
        {
            // Under FIPS only 2, 7, 8 and 9 pass (TripleDES and the three AES sizes). Others throw
            // code 125 naming the algorithm.
            if (fipsMode && algorithm != 7 && algorithm != 8 && algorithm != 9 && algorithm != 2)
            {
                GrowableByteBuffer message = new GrowableByteBuffer();
                message.m(Qx(algorithm));
                message.S(" is not a FIPS compliant algorithm.");
                throw new CodedException(125, message.i());
            }
            SymmetricAlgorithm cipher;
            try
            {
                object created = EZd.yU(Qx(algorithm));
                EZd.B(created as SymmetricAlgorithm, pS(algorithm));
                // The as cast means a created object of another type leaves cipher null. Note that
                // EZd.B already received that same null.
                cipher = created as SymmetricAlgorithm;
            }
            catch (CryptographicException ex)
            {
                throw new CodedException(ex);
            }
            return cipher;
        }

        /// <summary>
        /// These wrappers pass mode, padding, key, IV and block size settings to EZd for the
        /// cipher.
        /// </summary>
        public static void L(SymmetricAlgorithm cipher, CipherMode mode)
        {
            EZd.a(cipher, mode);
        }

        public static void O(SymmetricAlgorithm cipher, PaddingMode padding)
        {
            EZd.L(cipher, padding);
        }

        public static void L(SymmetricAlgorithm cipher, byte[] key, int length)
        {
            EZd.m(cipher, key);
        }

        public static void m(SymmetricAlgorithm cipher, byte[] iv, int length)
        {
            EZd.C(cipher, iv);
        }

        public static int a(SymmetricAlgorithm cipher)
        {
            return EZd.m(cipher);
        }

        /// <summary>
        /// Generates a key for public-key identifier A. Identifiers 1 to 3 use RSA, 17 DSA and 16
        /// ElGamal. W goes to Rku.Y with the created algorithm object.
        /// </summary>
        public static object S(int A, int W)
        {
            object key = null;
            if (A == 1 || A == 2 || A == 3)
            {
                RSA rsa = (RSA)EZd.yo("RSA");
                Rku.Y<AsymmetricAlgorithm>(rsa, W, 'B', '\u000B');
                key = Rnj.e<RSA>(rsa, true, 260, '\u0136');
            }
            else if (A == 17)
            {
                EZY dsa = (EZY)EZd.yo("DSA");
                Rku.Y<AsymmetricAlgorithm>(dsa, W, '\u03E2', '\u03AB');
                key = dsa.Gp(true);
            }
            else if (A == 16)
            {
                // ElGamal is refused under FIPS with code 109, before any object is created.
                if (fipsMode)
                {
                    throw new CodedException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                Rka elGamal = (Rka)EZd.yo("ElGamal");
                Rku.Y<AsymmetricAlgorithm>(elGamal, W, '\u02C0', '\u0289');
                // The as cast returns null if Gj does not produce an RkB.
                key = elGamal.Gj(true) as RkB;
            }
            else
            {
                // Any other identifier throws code 109, for example "Unsupported public key
                // algorithm: 18."
                GrowableByteBuffer message = new GrowableByteBuffer();
                message.m("Unsupported public key algorithm: ");
                message.T(A);
                message.S(".");
                throw new CodedException(109, message.i());
            }
            return key;
        }

        public static byte[] H(Asn1Codec.BigNumber key)
        {
            // The as cast makes a result that is not a byte array come back as null.
            return EZd.yI(key) as byte[];
        }

        public static void a(GrowableByteBuffer A, int W)
        {
            A.D(EZd.yR(W));
        }

        /// <summary>
        /// Current time from RdQ.T, converted by pi into the long form that df and Z take.
        /// </summary>
        public static long r()
        {
            return pi(RdQ.T());
        }

        /// <summary>
        /// Appends a two-byte big-endian sum of the first length bytes, taken mod 65536. For
        /// example, bytes FF 02 sum to 257 = 0x0101 and give 01 01. Null data gives 00 00.
        /// </summary>
        public static void S(byte[] data, int length, GrowableByteBuffer output)
        {
            int sum = 0;
            for (int i = 0; data != null && i < length; i++)
            {
                sum += data[i] & 255;
                // Reducing after each byte keeps sum within 0 to 65535, so the int cannot overflow
                // for any length.
                sum %= 65536;
            }
            output.SA((byte)((sum & 65280) >> 8));
            output.SA((byte)(sum & 255));
        }

        /// <summary>
        /// Tests a User ID against the pattern set in the static constructor.
        /// </summary>
        public static bool S(string A)
        {
            return userIdPattern.r(A);
        }

        /// <summary>
        /// Turns the long time form into an RdQ by way of RMX.C and a DateTime. It serves df and Z.
        /// </summary>
        private static RdQ r(long A)
        {
            return new RdQ(new DateTime(RMX.C(A)));
        }

        /// <summary>
        /// Turns an RdQ back into the long form. r() uses it for the current time.
        /// </summary>
        private static long pi(RdQ A)
        {
            DateTime value = A.L();
            return RMX.O(nkw.T(ref value, '\u019C', '\u01F5'));
        }

        /// <summary>
        /// Length that treats a null array as 0.
        /// </summary>
        public static int pQ(byte[] A)
        {
            return (A == null) ? 0 : A.Length;
        }

        /// <summary>
        /// True when bit 7 is clear. For example, 0x7F gives true and 0x80 gives false.
        /// </summary>
        public static bool pu(byte A)
        {
            return ((A & 0x80) == 0);
        }

        /// <summary>
        /// Reads the packet tag from a header byte. With bit 6 set the tag is the low six bits, so
        /// 0xC5 gives 5. Otherwise it is bits 2 to 5, so 0x94 gives (0x94 &amp; 0x3C) &gt;&gt; 2 =
        /// 5.
        /// </summary>
        public static int pL(byte A)
        {
            return (WL(A, 6) ? (A & 0x3f) : ((A & 60) >> 2));
        }

        /// <summary>
        /// True when A counts as empty per pa or when RMM's Wm accepts it.
        /// </summary>
        public static bool E(string A, string W, string H)
        {
            return pa(A) || pN(A);
        }

        /// <summary>
        /// Builds a path into output. An empty directory yields the file name alone. A directory
        /// accepted by pN yields the file name alone if py calls it rooted, and otherwise the
        /// joined path. Any other directory is written as is.
        /// </summary>
        public static void g(string directory, string fileName, GrowableByteBuffer output)
        {
            if (pa(directory))
            {
                output.m(fileName);
            }
            else if (pN(directory))
            {
                if (py(fileName))
                {
                    output.m(fileName);
                }
                else
                {
                    C(directory, fileName, output);
                }
            }
            else
            {
                output.m(directory);
            }
        }

        /// <summary>
        /// True for a path that starts with a slash or backslash, or where SG(':') is 1, as in
        /// C:\keys. An empty string gives false.
        /// </summary>
        public static bool py(string path)
        {
            GrowableByteBuffer buffer = new GrowableByteBuffer();
            buffer.m(path);
            if (buffer.O() == 0)
            {
                return false;
            }
            if (buffer.Sv("\\") || buffer.Sv("/"))
            {
                return true;
            }
            return buffer.SG(':') == 1;
        }

        public static bool pN(string A)
        {
            return new RMM(A).Wm();
        }

        public static bool pB(string A)
        {
            return new RMM(A).i();
        }

        /// <summary>
        /// Appends A, then adds pathSeparator unless A is empty or already ends with a slash or
        /// backslash. For example, "keys" becomes "keys" plus the separator.
        /// </summary>
        public static void B(string A, GrowableByteBuffer W)
        {
            W.m(A);
            if (W.O() == 0)
            {
                return;
            }
            if (W.SW("\\") || W.SW("/"))
            {
                return;
            }
            W.SD(pathSeparator);
        }

        /// <summary>
        /// Clears output first, so anything it held before is replaced by the joined path.
        /// </summary>
        public static void C(string directory, string fileName, GrowableByteBuffer output)
        {
            output.D();
            B(directory, output);
            output.S(fileName);
        }

        /// <summary>
        /// Appends a whole file to W, read through RiX in 4096-byte blocks until jR returns zero or
        /// less.
        /// </summary>
        public static void WQ(string A, GrowableByteBuffer W)
        {
            int count = 0;
            byte[] buffer = new byte[4096];
            RiX reader = null;
            try
            {
                try
                {
                    reader = new RiX(A);
                    while ((count = reader.jR(buffer)) > 0)
                    {
                        W.u(buffer, count);
                    }
                }
                catch (IOException exception)
                {
                    // Read failures become code 115 carrying the IOException text.
                    throw new CodedException(115, TwoPartConcatProxy.B<string, string>("Read key file error: ", CodedException.P(exception), '\u0004', 20));
                }
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        // Close errors are dropped, so an error from reading is not replaced by
                        // one from closing.
                        reader.bF();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when pa calls A empty, otherwise the value aR.h gives for A.
        /// </summary>
        public static int pJ(string A)
        {
            return (pa(A) ? 0 : aR.h<string>(A, '\u01D0', '\u01B5'));
        }

        /// <summary>
        /// Removes CR and LF characters one at a time from both ends, so "\r\nabc\n" ends as "abc".
        /// Inner line breaks stay.
        /// </summary>
        public static void pK(GrowableByteBuffer text)
        {
            while (text.Sv("\r") || text.Sv("\n"))
            {
                text.Sz(1);
            }
            while (text.SW("\r") || text.SW("\n"))
            {
                text.H(0, text.O() - 1);
            }
        }

        /// <summary>
        /// Copies W bytes as characters, inserting CR before any LF not already preceded by CR. For
        /// example, "a\nb\r\nc" becomes "a\r\nb\r\nc", and an LF at index 0 also gets a CR.
        /// </summary>
        public static void a(byte[] A, int W, GrowableByteBuffer H)
        {
            for (int i = 0; i < W; i++)
            {
                char ch = (char)A[i];
                if (ch == '\n' && (i == 0 || A[i - 1] != 13))
                {
                    H.SD('\r');
                }
                H.SD(ch);
            }
        }

        /// <summary>
        /// Runs the trailing-whitespace pass on a whole buffer at once. final is true, so the last
        /// line is trimmed too.
        /// </summary>
        public static void WJ(GrowableByteBuffer A, GrowableByteBuffer W)
        {
            lF(A.w(), A.O(), true, W, null);
        }

        /// <summary>
        /// Removes spaces and tabs at the end of each line while copying data to output, keeping
        /// every CR and LF. It can work in pieces: with final false, an unfinished last line waits
        /// in pending and is joined to the next call's data.
        /// </summary>
        public static void lF(byte[] data, int length, bool final, GrowableByteBuffer output, GrowableByteBuffer pending)
        {
            int lineStart = 0;
            int contentEnd = 0;
            byte[] chunk;
            // Earlier leftover comes first. The new bytes are copied aside, and data is rebuilt as
            // pending followed by the new bytes.
            if (pending != null && pending.O() > 0)
            {
                chunk = new byte[length];
                RMO.y(data, 0, chunk, 0, length);
                length += pending.O();
                data = new byte[length];
                RMO.y(pending.w(), 0, data, 0, pending.O());
                RMO.y(chunk, 0, data, pending.O(), chunk.Length);
            }
            for (int i = 0; i < length; i++)
            {
                char ch = (char)data[i];
                // Each CR and LF ends a line on its own, so CRLF is handled as a line with content
                // followed by an empty one.
                if (ch == '\r' || ch == '\n')
                {
                    // contentEnd marks one past the last non-blank byte. It only counts when it
                    // lies after lineStart, so a blank line, or a value left from an earlier line,
                    // writes nothing but the break. For example, "ab \r\n" writes "ab", CR, LF.
                    if (contentEnd > lineStart)
                    {
                        chunk = new byte[contentEnd - lineStart];
                        RMO.y(data, lineStart, chunk, 0, chunk.Length);
                        output.D(chunk);
                    }
                    output.SD(ch);
                    lineStart = i + 1;
                }
                else if (ch != ' ' && ch != '\t')
                {
                    contentEnd = i + 1;
                }
            }
            // Bytes after the last line break. When final is true they are written with trailing
            // blanks cut, so "c\t" gives "c". Otherwise they go to pending. With final false and
            // no pending buffer, the tail is not written anywhere.
            if (lineStart < length)
            {
                chunk = new byte[length - lineStart];
                RMO.y(data, lineStart, chunk, 0, chunk.Length);
                if (final)
                {
                    int last = chunk.Length - 1;
                    while (last >= 0 && (chunk[last] == 32 || chunk[last] == 9))
                    {
                        last--;
                    }
                    output.u(chunk, last + 1);
                }
                else if (pending != null)
                {
                    pending.SR(chunk);
                }
            }
            else if (pending != null)
            {
                // The input ended right on a line break, so no leftover is carried into the next
                // call.
                pending.D();
            }
        }

        /// <summary>
        /// The shared emptiness test: true for null, or when aR.h does not give a value above 0.
        /// Name lookups use it to return their defaults.
        /// </summary>
        public static bool pa(string A)
        {
            return A == null || !(aR.h<string>(A, '\u0358', '\u033D') > 0);
        }

        /// <summary>
        /// Message text for an error code. Codes not listed give an empty string.
        /// </summary>
        public static string pH(int code)
        {
            switch (code)
            {
                case 105:
                    return "Cannot decode PGP Packet.";
                case 106:
                    return "Cannot encode PGP Packet.";
                case 107:
                    return "Unknown PGP Packet tag.";
                case 112:
                    return "Feature not supported.";
                case 113:
                    return "Secret data was not encrypted.";
                case 101:
                    return "Cannot decode ASCII Armor data.";
                case 102:
                    return "Unknown ASCII Armor data type.";
                case 103:
                    return "Checksum failed.";
                case 104:
                    return "Unknown ASCII Armor header.";
                case 114:
                    return "Cannot find the key.";
                case 121:
                    return "Invalid UserId.";
                case 122:
                    return "Invalid passphrase.";
                case 123:
                    return "Data encryption failed.";
                case 120:
                    return "Cannot create signature.";
                case 128:
                    return "Invalid key usage.";
                case 129:
                    return "Component is busy.";
                case 111:
                    return "Internal error.";
                case 131:
                    return "Data is not compressed.";
                case 141:
                    return "No input data.";
                case 130:
                    return "Cannot decrypt data.";
            }
            return "";
        }

        /// <summary>
        /// Writes value as a field of exactly length bytes through TextByteUtil.J, then appends it.
        /// </summary>
        public static void i(GrowableByteBuffer output, long value, int length)
        {
            byte[] bytes = new byte[length];
            TextByteUtil.J(value, bytes, 0, length);
            output.D(bytes);
        }

        public static int B(byte[] W, int H, int D)
        {
            return TextByteUtil.u(W, H, D);
        }

        public static void Q(GrowableByteBuffer A, byte[] W, int H, int D)
        {
            A.S(TextByteUtil.SW(W, H, D));
        }

        /// <summary>
        /// Appends the bytes TextByteUtil.HW makes from hex.
        /// </summary>
        public static void Wi(GrowableByteBuffer output, string hex)
        {
            output.D(TextByteUtil.HW(hex));
        }

        public static void Wv(string value, GrowableByteBuffer output)
        {
            output.m(Xv.t<string>(value, 558, '\u0263'));
        }

        /// <summary>
        /// Tests bit W of A. For example, WL(0x40, 6) is true and WL(0x40, 7) is false.
        /// </summary>
        public static bool WL(byte A, int W)
        {
            return ((A & (1 << W)) != 0);
        }

        public static void lV(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            HashtableProxy.r(source, sourceOffset, destination, destinationOffset, length);
        }

        /// <summary>
        /// Smaller of the two. Equal values return H, which is the same number.
        /// </summary>
        public static int WO(int W, int H)
        {
            return W < H ? W : H;
        }

        /// <summary>
        /// Re-encodes A from encoding W to encoding H. Either name, if missing, takes the value
        /// from TextByteUtil.u(). An empty buffer or matching names leave A untouched.
        /// </summary>
        public static void H(GrowableByteBuffer A, string W, string H)
        {
            if (A.O() <= 0)
            {
                return;
            }
            if (TextByteUtil.ca(W))
            {
                W = EncodingWebNameProxy.h<Encoding>(TextByteUtil.u(), 744, 709);
            }
            if (TextByteUtil.ca(H))
            {
                H = EncodingWebNameProxy.h<Encoding>(TextByteUtil.u(), 646, 683);
            }
            if (TextByteUtil.Be(W, H))
            {
                return;
            }
            object converted = TextByteUtil.BO(A.w(), W);
            A.SR(TextByteUtil.BK(converted as string, H));
        }

        /// <summary>
        /// Key size in bits for a symmetric identifier, for example 8 gives 192 and 9 gives 256. 0,
        /// and any identifier not listed, gives 0.
        /// </summary>
        public static int pS(int A)
        {
            switch (A)
            {
                case 0:
                    return 0;

                case 1:
                    return 0x80;

                case 2:
                    return 0xc0;

                case 3:
                    return 0x80;

                case 4:
                    return 0x80;

                case 7:
                    return 0x80;

                case 8:
                    return 0xc0;

                case 9:
                    return 0x100;

                case 10:
                    return 0x100;
            }
            return 0;
        }

        /// <summary>
        /// True if byte H occurs among the first W bytes of A. Null A or W of 0 or less gives
        /// false.
        /// </summary>
        public static bool w(byte[] A, int W, byte H)
        {
            if ((A == null) || (W <= 0))
            {
                return false;
            }
            for (int i = 0; i < W; i++)
            {
                if (A[i] == H)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only ASCII letters and digits count, so accented letters and underscores give false.
        /// </summary>
        public static bool pr(char A)
        {
            return (('a' <= A) && (A <= 'z')) || (('A' <= A) && (A <= 'Z')) || (('0' <= A) && (A <= '9'));
        }

        /// <summary>
        /// Display names for signature type bytes. Anything not listed gets the fallback text.
        /// </summary>
        public static string Qi(int A)
        {
            switch (A)
            {
                case 0:
                    return "Signature of a binary document";

                case 1:
                    return "Signature of a canonical text document";

                case 2:
                    return "Standalone signature";

                case 0x10:
                    return "Generic certification of a User ID and Public-Key packet";

                case 0x11:
                    return "Persona certification of a User ID and Public-Key packet";

                case 0x12:
                    return "Casual certification of a User ID and Public-Key packet";

                case 0x13:
                    return "Positive certification of a User ID and Public-Key packet";

                case 0x18:
                    return "Subkey Binding Signature";

                case 0x19:
                    return "Primary Key Binding Signature";

                case 0x1f:
                    return "Signature directly on a key";

                case 0x20:
                    return "Key revocation signature";

                case 0x28:
                    return "Subkey revocation signature";

                case 0x30:
                    return "Certification revocation signature";

                case 0x40:
                    return "Timestamp signature";

                case 80:
                    return "Third-Party Confirmation signature";
            }
            return "Unsupported Signature Type!!!";
        }

        /// <summary>
        /// Display names for packet tags, the same numbers pL extracts.
        /// </summary>
        public static string Qp(int A)
        {
            switch (A)
            {
                case 1:
                    return "Public-Key Encrypted Session Key Packet";

                case 2:
                    return "Signature Packet";

                case 3:
                    return "Symmetric-Key Encrypted Session Key Packet";

                case 4:
                    return "One-Pass Signature Packet";

                case 5:
                    return "Secret-Key Packet";

                case 6:
                    return "Public-Key Packet";

                case 7:
                    return "Secret-Subkey Packet";

                case 8:
                    return "Compressed Data Packet";

                case 9:
                    return "Symmetrically Encrypted Data Packet";

                case 10:
                    return "Marker Packet (Obsolete Literal Packet)";

                case 11:
                    return "Literal Data Packet";

                case 12:
                    return "Trust Packet";

                case 13:
                    return "User ID Packet";

                case 14:
                    return "Public-Subkey Packet";

                case 17:
                    return "User Attribute Packet";

                case 18:
                    return "Symmetrically Encrypted Integrity Protected Data Packet";

                case 19:
                    return "Modification Detection Code Packet";
            }
            return "UNKNOWN Packet!!!";
        }

        /// <summary>
        /// Display names for signature subpacket types. 11, 21 and 22 are the preference lists that
        /// WB can render.
        /// </summary>
        public static string QQ(int A)
        {
            switch (A)
            {
                case 2:
                    return "Signature Creation Time";

                case 3:
                    return "Signature Expiration Time";

                case 4:
                    return "Exportable Certification";

                case 5:
                    return "Trust Signature";

                case 6:
                    return "Regular Expression";

                case 7:
                    return "Revocable";

                case 9:
                    return "Key Expiration Time";

                case 10:
                    return "Placeholder for backward compatibility";

                case 11:
                    return "Preferred Symmetric Algorithms";

                case 12:
                    return "Revocation Key";

                case 0x10:
                    return "Issuer";

                case 20:
                    return "Notation Data";

                case 0x15:
                    return "Preferred Hash Algorithms";

                case 0x16:
                    return "Preferred Compression Algorithms";

                case 0x17:
                    return "Key Server Preferences";

                case 0x18:
                    return "Preferred Key Server";

                case 0x19:
                    return "Primary User ID";

                case 0x1a:
                    return "Policy URI";

                case 0x1b:
                    return "Key Flags";

                case 0x1c:
                    return "Signer's User ID";

                case 0x1d:
                    return "Reason for Revocation";

                case 30:
                    return "Features";

                case 0x1f:
                    return "Signature Target";

                case 0x20:
                    return "Embedded Signature";
            }
            return "UNKNOWN Subpacket!!!";
        }

        /// <summary>
        /// Hash name to identifier. The name is copied into a buffer, normalized by T(), and
        /// checked in order, with the first match winning.
        /// </summary>
        public static byte Qu(string A)
        {
            if (pa(A))
            {
                // An empty name yields the first entry of the default hash list instead of an
                // error.
                return OpenPgpConstants.HashAlgorithmIds[0];
            }
            GrowableByteBuffer name = new GrowableByteBuffer();
            name.m(A);
            name.T();
            if (name.Sc("MD5"))
            {
                return 1;
            }
            if (name.Sc("SHA1"))
            {
                return 2;
            }
            if (name.Sc("RIPEMD160"))
            {
                return 3;
            }
            if (name.Sc("SHA256"))
            {
                return 8;
            }
            if (name.Sc("SHA384"))
            {
                return 9;
            }
            if (name.Sc("SHA512"))
            {
                return 10;
            }
            if (name.Sc("SHA224"))
            {
                return 11;
            }
            // An unmatched name throws code 126 quoting the name as given, for example "Unknown
            // hash: SHA3."
            throw new CodedException(126, RvB.J<string, string, string>("Unknown hash: ", A, ".", '\u0303', 821));
        }

        /// <summary>
        /// Public-key name to identifier. An empty name gives 1 directly, not an entry from a
        /// constants table.
        /// </summary>
        public static byte Qt(string A)
        {
            if (pa(A))
            {
                return 1;
            }
            GrowableByteBuffer name = new GrowableByteBuffer();
            name.m(A);
            name.T();
            if (name.Sc("RSA"))
            {
                return 1;
            }
            if (name.Sc("RSA ENCRYPT-ONLY"))
            {
                return 2;
            }
            if (name.Sc("RSA SIGN-ONLY"))
            {
                return 3;
            }
            if (name.Sc("ELGAMAL"))
            {
                return 0x10;
            }
            if (name.Sc("DSA"))
            {
                return 0x11;
            }
            // An unmatched name throws code 109, which X catches and turns into the fallback 1.
            throw new CodedException(109, RvB.J<string, string, string>("Unknown public-key algorithm: ", A, ".", '\u00B5', 131));
        }

        /// <summary>
        /// Symmetric name to identifier. It accepts aliases "3DES" for 2 and "CAST" for 3, and
        /// gives the first default preference entry for an empty name.
        /// </summary>
        public static byte QF(string A)
        {
            if (pa(A))
            {
                return OpenPgpConstants.k[0];
            }
            GrowableByteBuffer name = new GrowableByteBuffer();
            name.m(A);
            name.T();
            if (name.Sc("PLAINTEXT"))
            {
                return 0;
            }
            if (name.Sc("IDEA"))
            {
                return 1;
            }
            if (name.Sc("TRIPLEDES") || name.Sc("3DES"))
            {
                return 2;
            }
            if (name.Sc("CAST5") || name.Sc("CAST"))
            {
                return 3;
            }
            if (name.Sc("BLOWFISH"))
            {
                return 4;
            }
            if (name.Sc("AES128"))
            {
                return 7;
            }
            if (name.Sc("AES192"))
            {
                return 8;
            }
            if (name.Sc("AES256"))
            {
                return 9;
            }
            if (name.Sc("TWOFISH"))
            {
                return 10;
            }
            throw new CodedException(109, RvB.J<string, string, string>("Unknown symmetric algorithm: ", A, ".", '\u0149', 383));
        }

        /// <summary>
        /// Writes an expiry time when A is positive. A counts seconds and W milliseconds, so A =
        /// 86400 adds 86400000 to W. Zero or negative A writes nothing.
        /// </summary>
        public static void Z(int A, long W, GrowableByteBuffer H)
        {
            if (A > 0)
            {
                df(W + (A * 1000L), "dd-MMM-yyyy HH:mm:ss", H);
            }
        }

        /// <summary>
        /// Formats a long time value with pattern W and appends the text to H.
        /// </summary>
        public static void df(long A, string W, GrowableByteBuffer H)
        {
            H.S(RdQ.r(r(A).L(), W));
        }

        /// <summary>
        /// Converts the bytes of A through TextByteUtil.y and Hi and appends the resulting text to
        /// H.
        /// </summary>
        public static void dd(byte[] A, int W, GrowableByteBuffer H)
        {
            H.S(TextByteUtil.Hi(TextByteUtil.y(8, A, true)));
        }

        /// <summary>
        /// Converts the text A through TextByteUtil.HP and v and appends the bytes to W.
        /// </summary>
        public static void WS(string A, GrowableByteBuffer W)
        {
            W.D(TextByteUtil.v(8, TextByteUtil.HP(A)));
        }

        /// <summary>
        /// Names for literal data format bytes, which are the ASCII letters b, t, u and l.
        /// </summary>
        public static string QL(int A)
        {
            switch (A)
            {
                case 0x62:
                    return "Binary";

                case 0x74:
                    return "Text";

                case 0x75:
                    return "UTF8";

                case 0x6c:
                    return "Local";
            }
            return "Unsupported Literal Format!!!";
        }

        /// <summary>
        /// Appends a readable list of key flags. Bits 4 and 8 share one phrase, and bit 64 has no
        /// text. For example, flags 3 gives "Certifying other Certificates, Signing Emails and
        /// Files".
        /// </summary>
        public static void Wa(int flags, GrowableByteBuffer output)
        {
            int startLength = output.O();
            if ((flags & 1) != 0)
            {
                output.S("Certifying other Certificates, ");
            }
            if ((flags & 2) != 0)
            {
                output.S("Signing Emails and Files, ");
            }
            if ((flags & 4) != 0 || (flags & 8) != 0)
            {
                output.S("Encrypting Emails and Files, ");
            }
            if ((flags & 16) != 0)
            {
                output.S("Split Key, ");
            }
            if ((flags & 32) != 0)
            {
                output.S("Authenticate against Servers, ");
            }
            if ((flags & 128) != 0)
            {
                output.S("Group Key, ");
            }
            // Cuts only the final ", ". Text the buffer held before the call is kept because H
            // keeps from index 0, and flags with no known bits add nothing to trim.
            if (output.O() > startLength)
            {
                output.H(0, output.O() - 2);
            }
        }

        /// <summary>
        /// Digest size in bits for a hash identifier, for example 11 gives 224. Unknown identifiers
        /// throw code 126, naming the fallback text from QW.
        /// </summary>
        public static int Qy(int A)
        {
            switch (A)
            {
                case 1:
                    return 0x80;

                case 2:
                    return 160;

                case 3:
                    return 160;

                case 8:
                    return 0x100;

                case 9:
                    return 0x180;

                case 10:
                    return 0x200;

                case 11:
                    return 0xe0;
            }
            throw new CodedException(126, RvB.J<string, string, string>("Unknown hash: ", QW(A), ".", '\u01F6', 448));
        }

        /// <summary>
        /// Hash identifier to name, used to build names for creation in B(int) and text in errors.
        /// </summary>
        public static string QW(int A)
        {
            switch (A)
            {
                case 1:
                    return "MD5";

                case 2:
                    return "SHA1";

                case 3:
                    return "RIPEMD160";

                case 8:
                    return "SHA256";

                case 9:
                    return "SHA384";

                case 10:
                    return "SHA512";

                case 11:
                    return "SHA224";
            }
            return "Unsupported Hash Algorithm!!!";
        }

        /// <summary>
        /// Public-key identifier to name. 0xff has a name here but no matching entry in Qt.
        /// </summary>
        public static string QN(int A)
        {
            switch (A)
            {
                case 1:
                    return "RSA";

                case 2:
                    return "RSA Encrypt-Only";

                case 3:
                    return "RSA Sign-Only";

                case 0x10:
                    return "ElGamal";

                case 0x11:
                    return "DSA";

                case 0xff:
                    return "RSA-Legacy";
            }
            return "Unsupported public-key Algorithm!!!";
        }

        /// <summary>
        /// Compression name to identifier. An empty name gives the first default entry, and both
        /// "NONE" and "UNCOMPRESSED" give 0.
        /// </summary>
        public static byte QM(string A)
        {
            if (pa(A))
            {
                return OpenPgpConstants.CompressionAlgorithmIds[0];
            }
            GrowableByteBuffer name = new GrowableByteBuffer();
            name.m(A);
            name.T();
            if (name.Sc("NONE") || name.Sc("UNCOMPRESSED"))
            {
                return 0;
            }
            if (name.Sc("ZIP"))
            {
                return 1;
            }
            if (name.Sc("ZLIB"))
            {
                return 2;
            }
            if (name.Sc("BZIP2"))
            {
                return 3;
            }
            throw new CodedException(109, RvB.J<string, string, string>("Unknown compression algorithm: ", A, ".", '\u0167', 337));
        }

        public static string QB(int algorithm)
        {
            switch (algorithm)
            {
                case 0:
                    return "Uncompressed";

                case 1:
                    return "ZIP";

                case 2:
                    return "ZLIB";

                case 3:
                    return "BZip2";
            }
            return "UNKNOWN Compression Algorithm!!!";
        }

        /// <summary>
        /// Symmetric identifier to name. K(int) uses this text to create the cipher, so unknown
        /// identifiers pass the fallback text to EZd.yU.
        /// </summary>
        public static string Qx(int A)
        {
            switch (A)
            {
                case 0:
                    return "Plaintext";

                case 1:
                    return "IDEA";

                case 2:
                    return "TripleDES";

                case 3:
                    return "CAST5";

                case 4:
                    return "Blowfish";

                case 7:
                    return "AES128";

                case 8:
                    return "AES192";

                case 9:
                    return "AES256";

                case 10:
                    return "Twofish";
            }
            return "UNKNOWN Symmetric-Key Algorithm!!!";
        }

        /// <summary>
        /// Renders a preference list by subpacket type: 11 symmetric, 21 hash, 22 compression. For
        /// example, A = 21 with bytes 8, 2 gives "SHA256, SHA1". Any other type gives "".
        /// </summary>
        public static string WB(int A, byte[] W)
        {
            GrowableByteBuffer list = new GrowableByteBuffer();
            int len = W.Length;
            switch (A)
            {
                case 11:
                    for (int i = 0; i < len; i++)
                    {
                        list.S(Qx(W[i]));
                        list.S((i == (len - 1)) ? "" : ", ");
                    }
                    break;

                case 21:
                    for (int i = 0; i < len; i++)
                    {
                        list.S(QW(W[i]));
                        list.S((i == (len - 1)) ? "" : ", ");
                    }
                    break;

                case 22:
                    for (int i = 0; i < len; i++)
                    {
                        list.S(QB(W[i]));
                        list.S((i == (len - 1)) ? "" : ", ");
                    }
                    break;

                default:
                    return "";
            }
            return list.i();
        }

        /// <summary>
        /// Everything here is static, so an instance carries no state.
        /// </summary>
        public FgL()
        {
        }
    }
}
