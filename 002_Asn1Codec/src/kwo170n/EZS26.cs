using System;
using System.Web;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    #region NET_REGION CryptoServices

    abstract class CryptoProvider
    {

        /// <summary>List populated with available hash algorithms.</summary>
        internal IList HashAlgorithms;

        /// <summary>List populated with available keyed hash algorithms.</summary>
        internal IList KeyedHashAlgorithms;

        /// <summary>List populated with available symmetric encryption algorithms.</summary>
        internal IList SymmetricAlgorithms;

        /// <summary>List populated with available asymmetric encryption algorithms.</summary>
        internal ArrayList AsymmetricAlgorithmList;

        /// <summary>List populated with available keyed hash algorithms.</summary>
        internal ArrayList KeyedHashAlgorithmList;

        /// <summary>List populated with available symmetric encryption algorithms.</summary>
        internal ArrayList SymmetricAlgorithmList;

        /// <summary>
        /// Returns the name of this provider.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// Returns a list of available asymmetric encryption algorithms.
        /// </summary>
        public abstract IList GetAsymmetricAlgorithms();

        /// <summary>
        /// Returns a list of available hash algorithms.
        /// </summary>
        public abstract IList GetHashAlgorithms();

        /// <summary>
        /// Returns a list of available hash algorithms usable for authentication.
        /// </summary>
        public abstract IList GetAuthenticationHashAlgorithms();

        /// <summary>
        /// Returns a list of available keyed hash algorithms.
        /// </summary>
        public abstract IList GetKeyedHashAlgorithms();

        /// <summary>
        /// Returns a list of available random number generators.
        /// </summary>
        public abstract IList GetRandomNumberGenerators();

        /// <summary>
        /// Returns a list of available symmetric encryption algorithms.
        /// </summary>
        public abstract IList GetSymmetricAlgorithms();

        /// <summary>
        /// Returns an asymmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algorithm);

        /// <summary>
        /// Returns a hash algorithm object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string algorithm);

        /// <summary>
        /// Returns a hash authentication algorithm object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.HashAlgorithm CreateAuthenticationHashAlgorithm(string algorithm);

        /// <summary>
        /// Returns a keyed hash algorithm object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHashAlgorithm(string algorithm);

        /// <summary>
        /// Returns a random number generator object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(string algorithm);

        /// <summary>
        /// Returns a symmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public abstract System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithm);


        /// <summary>
        /// Method is used to read a value from a IDictionary instance.
        /// </summary>
        public static object GetValue(IDictionary dictionary, object key)
        {
            object result = dictionary[key];
            return result;
        }

        /// <summary>
        /// Method is used to write a value to an IDictionary instance.
        /// </summary>
        public static void SetValue(IDictionary dictionary, object key, object value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Method is used to create an instance of type
        /// </summary>
        public static object CreateInstance(Type type)
        {
            // Instance creation goes through Hj.S. The FIPS hash and AES factories use the same
            // helper for their by-name types.
            object result = Hj.S<Type>(type, 442, 498);
            return result;
        }

        /// <summary>
        /// Sets a new default crypto provider.
        /// </summary>
        public static void SelectDefaultProvider(bool fips)
        {
            // Replaces any previously set default with a new instance. It does not reuse the
            // existing one.
            SetDefaultProvider(CreateProvider(fips));
        }

        /// <summary>
        /// Sets a new default crypto provider.
        /// </summary>
        public static void SetDefaultProvider(object provider)
        {
            //crypto provider object
            if (provider is CryptoProvider) {
                // Stores the caller's instance itself, so later changes to that object are seen by
                // every caller of GetDefaultProvider. An argument that is neither a CryptoProvider
                // nor a String is ignored without an error.
                defaultProvider = (CryptoProvider) provider;
            }
            //crypto provider provider settings string
            else if (provider is String) {
                string name = (String) provider;
                // A null or empty name, or the default provider's name, selects the standard
                // provider. Any name other than the two known provider names is handed to EZH. If
                // that fails, the error is rethrown wrapped, with the inner message added, and the
                // current default stays unchanged.
                if ((name == null) || (aR.h<string>(name, 'e', '\0') == 0) || TextByteUtil.Be(name, DefaultCryptoProvider.ProviderName)) {
                    defaultProvider = new DefaultCryptoProvider();
                }
                else if (TextByteUtil.Be(name, FipsCryptoProvider.ProviderName)) {
                    defaultProvider = new FipsCryptoProvider();
                }
                else {
                    try {
                        defaultProvider = new EZH(name);
                    }
                    catch (Exception e) {
                        throw new CodedException(e, 202, TwoPartConcatProxy.B<string, string>("Could not set default crypto provider: ", CodedException.P(e), '\u01BE', 430));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current default crypto provider.
        /// </summary>
        public static CryptoProvider GetDefaultProvider()
        {
            object result = defaultProvider;
            // Never null unless the default was explicitly set to a null provider.
            return result as CryptoProvider;
        }

        /// <summary>
        /// Returns either a standard or FIPS-compliant crypto provider.
        /// </summary>
        public static CryptoProvider CreateProvider(bool fips)
        {
            object result;
            // Each call builds a new instance with its own freshly filled lists, so changes made
            // to one provider's lists do not affect another.
            if (fips) {
                result = new FipsCryptoProvider();
            }
            else {
                result = new DefaultCryptoProvider();
            }
            return result as CryptoProvider;
        }

        /// <summary>
        /// Linear scan, so the cost grows with the list length. The comparison is done by EZd.ys.
        /// Every element is cast to String, so a non-string entry throws InvalidCastException, and
        /// the Is...Supported callers turn that into false.
        /// </summary>
        private bool ContainsAlgorithm(IList algorithms, String algorithm)
        {
            int i;

            for (i = 0; i < algorithms.Count; i++) {
                if (EZd.ys(algorithm, (String) algorithms[i])) {
                    return true;
                }
            }
            return false; //No match found!
        }

        /// <summary>
        /// Returns true if asymmetric encryption algorithm is available.
        /// </summary>
        public bool IsAsymmetricAlgorithmSupported(String algorithm)
        {
            // Any failure, such as a null list from an override or a bad entry, is reported as
            // "not supported" rather than thrown. All six Is...Supported methods follow this
            // pattern.
            try {
                return (ContainsAlgorithm(GetAsymmetricAlgorithms(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Returns true if hash algorithm is available.
        /// </summary>
        public bool IsHashAlgorithmSupported(string algorithm)
        {
            try {
                return (ContainsAlgorithm(GetHashAlgorithms(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Returns true if hash authentication algorithm is available.
        /// </summary>
        public bool IsAuthenticationHashAlgorithmSupported(string algorithm)
        {
            try {
                return (ContainsAlgorithm(GetAuthenticationHashAlgorithms(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Returns true if keyed hash algorithm is available.
        /// </summary>
        public bool IsKeyedHashAlgorithmSupported(string algorithm)
        {
            try {
                return (ContainsAlgorithm(GetKeyedHashAlgorithms(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Returns true if random number generator is available.
        /// </summary>
        public bool IsRandomNumberGeneratorSupported(string algorithm)
        {
            try {
                return (ContainsAlgorithm(GetRandomNumberGenerators(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Returns true if symmetric encryption algorithm is available.
        /// </summary>
        public bool IsSymmetricAlgorithmSupported(string algorithm)
        {
            try {
                return (ContainsAlgorithm(GetSymmetricAlgorithms(), algorithm));
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Protected constructor so this class cannot be instantiated.
        /// </summary>
        protected CryptoProvider()
        {
        }

        /// <summary>
        /// Starts as the standard provider, so GetDefaultProvider returns a usable provider before
        /// anyone selects one. The field is a plain static with no locking.
        /// </summary>
        private static CryptoProvider defaultProvider = new DefaultCryptoProvider();
    }

    /// <summary>
    /// Default implementation of the crypto provider.
    /// </summary>
    sealed class DefaultCryptoProvider : CryptoProvider
    {
        /// <summary>Default crypto provider name.</summary>
        public static string ProviderName = "/n software Default Crypto Provider";


        /// <summary>
        /// Holds the asymmetric list in F and the random-number-generator list in D. The hash,
        /// keyed-hash and symmetric lists live in the inherited fields instead.
        /// </summary>
        FRH.ProviderAlgorithmLists algorithmLists;

        public DefaultCryptoProvider()
        {
            algorithmLists = new FRH.ProviderAlgorithmLists();
            algorithmLists.F = new ArrayList();
            HashAlgorithms = new ArrayList();
            KeyedHashAlgorithms = new ArrayList();
            algorithmLists.D = new ArrayList();
            SymmetricAlgorithms = new ArrayList();

            // These lists only drive the Is...Supported checks. CreateAsymmetricAlgorithm also
            // accepts "ecdsa", "ecdh" and "ecies", so some names can be created while being
            // reported as unsupported.
            algorithmLists.F.Add("rsa");
            algorithmLists.F.Add("dsa");
            algorithmLists.F.Add("elgamal");
            algorithmLists.F.Add("ecc");

            // Several names that CreateHashAlgorithm accepts are missing from this list, for
            // example "sha-1", "ripemd160", the sha512/224 and sha512/256 variants, sha3 and
            // shake. IsHashAlgorithmSupported returns false for those even though creation
            // succeeds.
            HashAlgorithms.Add("sha1");
            HashAlgorithms.Add("sha256");
            HashAlgorithms.Add("sha-256");
            HashAlgorithms.Add("sha384");
            HashAlgorithms.Add("sha-384");
            HashAlgorithms.Add("sha512");
            HashAlgorithms.Add("sha-512");
            HashAlgorithms.Add("sha224");
            HashAlgorithms.Add("sha-224");
            HashAlgorithms.Add("md2");
            HashAlgorithms.Add("md4");
            HashAlgorithms.Add("md5");
            HashAlgorithms.Add("md5sha1");

            KeyedHashAlgorithms.Add("hmacsha1");
            KeyedHashAlgorithms.Add("hmacsha256");
            KeyedHashAlgorithms.Add("hmacmd5");
            KeyedHashAlgorithms.Add("hmacsha224");
            KeyedHashAlgorithms.Add("hmacsha384");
            KeyedHashAlgorithms.Add("hmacsha512");
            KeyedHashAlgorithms.Add("hmacripemd160");

            // "rc4" is listed as a random number generator here and "arcfour" as a symmetric
            // cipher further down. Each factory accepts its own spelling.
            algorithmLists.D.Add("rng");
            algorithmLists.D.Add("rc4");

            SymmetricAlgorithms.Add("aes");
            SymmetricAlgorithms.Add("aesgcm");
            SymmetricAlgorithms.Add("3des");
            SymmetricAlgorithms.Add("tripledes");
            SymmetricAlgorithms.Add("des");
            SymmetricAlgorithms.Add("cast5");
            SymmetricAlgorithms.Add("cast128");
            SymmetricAlgorithms.Add("blowfish");
            SymmetricAlgorithms.Add("arcfour");
            SymmetricAlgorithms.Add("rc2");
        }

        /// <summary>
        /// Returns the name of this provider.
        /// </summary>
        public override string GetName()
        {
            return ProviderName;
        }

        /// <summary>
        /// Returns a list of available asymmetric encryption algorithms.
        /// </summary>
        public override IList GetAsymmetricAlgorithms()
        {
            return algorithmLists.F as IList;
        }

        /// <summary>
        /// Returns a list of available hash algorithms.
        /// </summary>
        public override IList GetHashAlgorithms()
        {
            return HashAlgorithms;
        }

        /// <summary>
        /// Returns a list of available hash algorithms usable for authentication.
        /// </summary>
        public override IList GetAuthenticationHashAlgorithms()
        {
            // The standard provider puts no extra limits on authentication, so both the list and
            // the factory are shared with the plain hash methods.
            return GetHashAlgorithms();
        }

        /// <summary>
        /// Returns a list of available keyed hash algorithms.
        /// </summary>
        public override IList GetKeyedHashAlgorithms()
        {
            return KeyedHashAlgorithms;
        }

        /// <summary>
        /// Returns a list of available random number generators.
        /// </summary>
        public override IList GetRandomNumberGenerators()
        {
            return algorithmLists.D as IList;
        }

        /// <summary>
        /// Returns a list of available symmetric encryption algorithms.
        /// </summary>
        public override IList GetSymmetricAlgorithms()
        {
            return SymmetricAlgorithms;
        }

        /// <summary>
        /// Returns an asymmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algorithm)
        {
            // Every factory first normalizes the name through Http2ConnectionState.T and compares the result. The
            // error message, though, quotes the caller's original string.
            string name = Http2ConnectionState.T<string>(algorithm, 758, '\u02D1');
            EZQ ecc;
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "rsa", 551, 541)) {
                result = new REL();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "dsa", 637, 583)) {
                result = new EZa();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "elgamal", 195, 249)) {
                result = new RkQ();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "ecc", 130, 184) || StringEqualsProxy.Q<string, string>(name, "ecdsa", 125, 71) || StringEqualsProxy.Q<string, string>(name, "ecdh", 418, 408) || StringEqualsProxy.Q<string, string>(name, "ecies", 564, 526)) {
                ecc = new EZO();
                ((EZO) ecc).D(false); //FIPS compliance disabled.
                result = (EZO) ecc;
            }
            else
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + algorithm + "\" not supported.");
            return (System.Security.Cryptography.AsymmetricAlgorithm) result;
        }

        /// <summary>
        /// Returns a hash algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(String algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 485, '\u01C2');
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "sha1", 209, 235) || StringEqualsProxy.Q<string, string>(name, "sha-1", 374, 332)) {
                result = new REH();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "md2", 231, 221)) {
                result = new RnH();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "md4", 686, 660)) {
                result = new Rnp();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "md5", 986, 992)) {
                result = new RnT();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "md5sha1", 492, 470)) {
                result = new Rnj();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha224", 408, 418) || StringEqualsProxy.Q<string, string>(name, "sha-224", 665, 675)) {
                result = new RET();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha256", 19, 41) || StringEqualsProxy.Q<string, string>(name, "sha-256", 688, 650)) {
                result = new REp();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha384", 301, 279) || StringEqualsProxy.Q<string, string>(name, "sha-384", 951, 909)) {
                result = new REw();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha512", 9, 51) || StringEqualsProxy.Q<string, string>(name, "sha-512", 241, 203)) {
                result = new REj();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha512/224", 543, 549) || StringEqualsProxy.Q<string, string>(name, "sha-512/224", 569, 515)) {
                result = new REO();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha512/256", 556, 534) || StringEqualsProxy.Q<string, string>(name, "sha-512/256", 185, 131)) {
                result = new REX();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "ripemd160", 802, 792) || StringEqualsProxy.Q<string, string>(name, "ripemd-160", 702, 644) || StringEqualsProxy.Q<string, string>(name, "md160", 1006, 980)) {
                result = new REv();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha3_224", 791, 813) || StringEqualsProxy.Q<string, string>(name, "sha3-224", 403, 425)) {
                result = new REa();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha3_256", 217, 227) || StringEqualsProxy.Q<string, string>(name, "sha3-256", 141, 183)) {
                result = new REQ();
            }
            else if (name.Equals("sha3_384") || name.Equals("sha3-384")) {
                result = new REB();
            }
            else if (name.Equals("sha3_512") || name.Equals("sha3-512")) {
                result = new REY();
            }
            else if (name.Equals("shake256")) {
                result = new REi();
            }
            else if (name.Equals("shake128")) {
                result = new REC();
            }
            else
                throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
            // Returned with "as", so a type that is not a HashAlgorithm comes back as null rather
            // than throwing.
            return result as System.Security.Cryptography.HashAlgorithm;
        }

        /// <summary>
        /// Returns a hash authentication algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.HashAlgorithm CreateAuthenticationHashAlgorithm(String algorithm)
        {
            // Same as CreateHashAlgorithm. Only the FIPS provider treats authentication hashes
            // differently.
            return CreateHashAlgorithm(algorithm);
        }

        /// <summary>
        /// Returns a keyed hash algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHashAlgorithm(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 46, '\t');
            // Typed as HashAlgorithm and narrowed at the return with "as". If a branch created
            // something that is not keyed, the caller gets null.
            System.Security.Cryptography.HashAlgorithm result;

            if (StringEqualsProxy.Q<string, string>(name, "hmacsha1", 469, 495)) {
                result = new Rki();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacmd5", 177, 139)) {
                result = new RkM();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacsha256", 832, 890)) {
                result = new RkZ();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacsha224", 206, 244)) {
                result = new Rku();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacsha384", 472, 482)) {
                result = new Rnk();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacsha512", 334, 372)) {
                result = new Rnn();
            }
            else if (name.Equals("hmacripemd160")) {
                result = new RkC();
            }
            else
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
            return result as System.Security.Cryptography.KeyedHashAlgorithm;
        }

        /// <summary>
        /// Returns a random number generator object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 457, '\u01EE');
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "rng", 1021, 967)) {
                // The platform's cryptographic generator. "rc4" below returns a different,
                // keystream-based generator under the same base type.
                result = new RNGCryptoServiceProvider();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "rc4", 669, 679)) {
                result = new RER();
            }
            else
                throw new CryptographicException("Could not create random number generator: \"" + algorithm + "\" not supported.");
            return result as System.Security.Cryptography.RandomNumberGenerator;
        }

        /// <summary>
        /// Returns a symmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 564, '\u0213');
            // Typed as IDisposable and narrowed with "as" at the end. A created object that is not
            // a SymmetricAlgorithm comes back as null.
            System.IDisposable result;

            if (StringEqualsProxy.Q<string, string>(name, "aes", 653, 695)) {
                result = new EuT();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "3des", 946, 904) || (StringEqualsProxy.Q<string, string>(name, "tripledes", 538, 544))) {
                result = new RRv();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "des", 742, 732)) {
                result = new EZw();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "rc2", 402, 424)) {
                result = new Rnu();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "cast5", 793, 803) || (StringEqualsProxy.Q<string, string>(name, "cast128", 444, 390))) {
                result = new EZk();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "blowfish", 363, 337)) {
                result = new EuC();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "twofish", 598, 620)) {
                result = new RRT();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "idea", 1018, 960)) {
                result = new Rng();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "rc4", 711, 765) || (StringEqualsProxy.Q<string, string>(name, "arcfour", 310, 268))) {
                result = new REE();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "tea", 94, 100)) {
                result = new RRE();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "xtea", 649, 691) || (StringEqualsProxy.Q<string, string>(name, "blocktea", 598, 620))) {
                result = new RRa();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "xxtea", 964, 1022) || (StringEqualsProxy.Q<string, string>(name, "correctedblocktea", 639, 581))) {
                result = new RRX();
            }
            else if (name.Equals("rijndael")) {
                result = new RES();
            }
            else if (name.Equals("aes-gcm") || name.Equals("aesgcm")) {
                result = new Eua();
            }
            else if (name.Equals("chacha20")) {
                result = new EZE();
            }
            else if (name.Equals("chacha20-poly1305")) {
                result = new EZn();
            }
            else
                throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
            return (object) result as System.Security.Cryptography.SymmetricAlgorithm;
        }
    }


    /// <summary>
    /// Implementation of the crypto provider restricted to FIPS-compliant algorithms.
    /// </summary>
    sealed class FipsCryptoProvider : CryptoProvider
    {
        /// <summary>FIPS-compliant crypto provider name.</summary>
        public const string ProviderName = "/n software Default FIPS-Compliant Crypto Provider";

        /// <summary>
        /// Kept private and separate from the inherited HashAlgorithms field, which this class
        /// leaves null.
        /// </summary>
        private ArrayList hashAlgorithms;

        /// <summary>
        /// G holds the authentication-hash list and f holds the random-number-generator list.
        /// </summary>
        private Edd.h algorithmLists;

        public FipsCryptoProvider()
        {
            algorithmLists = new Edd.h();
            AsymmetricAlgorithmList = new System.Collections.ArrayList();
            hashAlgorithms = new ArrayList();
            algorithmLists.G = new System.Collections.ArrayList();
            KeyedHashAlgorithmList = new ArrayList();
            algorithmLists.f = new System.Collections.ArrayList();
            SymmetricAlgorithmList = new System.Collections.ArrayList();

            ListAddProxy.R<object, ArrayList>(AsymmetricAlgorithmList, "rsa", 778, 873);
            ListAddProxy.R<object, ArrayList>(AsymmetricAlgorithmList, "dsa", 469, 438);
            ListAddProxy.R<object, ArrayList>(AsymmetricAlgorithmList, "ecdsa", 164, 199);

            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha1", 759, 660);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha256", 662, 757);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha-256", 948, 983);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha384", 969, 938);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha-384", 644, 743);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha512", 148, 247);
            ListAddProxy.R<object, ArrayList>(hashAlgorithms, "sha-512", 993, 898);

            ListAddProxy.R<object, ArrayList>(KeyedHashAlgorithmList, "hmacsha1", 497, 402);
            ListAddProxy.R<object, ArrayList>(KeyedHashAlgorithmList, "hmacsha256", 526, 621);

            ListAddProxy.R<object, ArrayList>(algorithmLists.f, "rng", 939, 968);
            // The list is built from the same AesProviderType check that CreateSymmetricAlgorithm
            // applies. This keeps IsSymmetricAlgorithmSupported("aes") from reporting true on a
            // system where creation would throw.
            if (AesProviderType != null) //Aes not available on older systems.
                SymmetricAlgorithmList.Add ("aes");
            SymmetricAlgorithmList.Add ("3des");
            SymmetricAlgorithmList.Add ("tripledes");

            // The authentication list is a superset: every plain FIPS hash plus "md5" and
            // "md5sha1". The copy is taken after hashAlgorithms is filled, so a hash added to
            // hashAlgorithms after this line will not show up here.
            algorithmLists.G.AddRange( (System.Collections.ICollection) hashAlgorithms);
            algorithmLists.G.Add ("md5");
            algorithmLists.G.Add ("md5sha1");
        }

        /// <summary>
        /// Returns the name of this provider.
        /// </summary>
        public override string GetName()
        {
            return ProviderName;
        }

        /// <summary>
        /// Returns a list of available asymmetric encryption algorithms.
        /// </summary>
        public override IList GetAsymmetricAlgorithms()
        {
            return AsymmetricAlgorithmList;
        }

        /// <summary>
        /// Returns a list of available hash algorithms.
        /// </summary>
        public override IList GetHashAlgorithms()
        {
            return hashAlgorithms;
        }

        /// <summary>
        /// Returns a list of available hash algorithms usable for authentication.
        /// </summary>
        public override IList GetAuthenticationHashAlgorithms()
        {
            return algorithmLists.G;
        }

        /// <summary>
        /// Returns a list of available keyed hash algorithms.
        /// </summary>
        public override IList GetKeyedHashAlgorithms()
        {
            return KeyedHashAlgorithmList;
        }

        /// <summary>
        /// Returns a list of available random number generators.
        /// </summary>
        public override IList GetRandomNumberGenerators()
        {
            return algorithmLists.f;
        }

        /// <summary>
        /// Returns a list of available symmetric encryption algorithms.
        /// </summary>
        public override IList GetSymmetricAlgorithms()
        {
            return SymmetricAlgorithmList;
        }

        /// <summary>
        /// Returns an asymmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 989, '\u03FA');
            EZQ ecc;
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "rsa", 515, 569)) {
                result = new System.Security.Cryptography.RSACryptoServiceProvider();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "dsa", 635, 577)) {
                result = new System.Security.Cryptography.DSACryptoServiceProvider();
            }
            else if (FRC.F<string, string>(name, "ecdsa", 607, 613)) {
                ecc = new EZO();
                ((EZO) ecc).D(true);
                result = (EZO) ecc;
            }
            else
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + algorithm + "\" not supported.");
            return (System.Security.Cryptography.AsymmetricAlgorithm) result;
        }

        /// <summary>
        /// Returns a hash algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(String algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 746, '\u02CD');
            object result;

            // Only "sha1" is accepted here, not "sha-1". SHA-256, SHA-384 and SHA-512 each accept
            // both spellings.
            if (StringEqualsProxy.Q<string, string>(name, "sha1", 64, 122)) {
                result = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha256", 966, 1020) || StringEqualsProxy.Q<string, string>(name, "sha-256", 371, 329)) {
                result = (System.Security.Cryptography.HashAlgorithm) Hj.S<Type>(Sha256ProviderType, 481, 425);
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha384", 445, 391) || StringEqualsProxy.Q<string, string>(name, "sha-384", 14, 52)) {
                result = (System.Security.Cryptography.HashAlgorithm) Hj.S<Type>(Sha384ProviderType, 834, 778);
            }
            else if (StringEqualsProxy.Q<string, string>(name, "sha512", 285, 295) || StringEqualsProxy.Q<string, string>(name, "sha-512", 217, 227)) {
                result = (System.Security.Cryptography.HashAlgorithm) Hj.S<Type>(Sha512ProviderType, 461, 389);
            }
            else if (name.Equals("md5") || name.Equals("md24")) {
                throw new CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
            }
            else
                throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
            return (System.Security.Cryptography.HashAlgorithm) result;
        }

        /// <summary>
        /// Returns a hash authentication algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.HashAlgorithm CreateAuthenticationHashAlgorithm(String algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 193, '\u00E6');
            object result;

            // MD5 and MD5-SHA1 are created here even in FIPS mode, but only through this
            // authentication path. The plain CreateHashAlgorithm throws for "md5". Any other name
            // falls through to CreateHashAlgorithm and gets the same FIPS filtering.
            if (StringEqualsProxy.Q<string, string>(name, "md5", 18, 40)) {
                result = new RnT();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "md5sha1", 793, 803)) {
                result = new Rnj();
            }
            else
                result = CreateHashAlgorithm(algorithm);
            return (System.Security.Cryptography.HashAlgorithm) result;
        }

        /// <summary>
        /// Returns a keyed hash algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHashAlgorithm(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 953, '\u039E');
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "hmacsha1", 637, 583)) {
                result = new System.Security.Cryptography.HMACSHA1();
            }
            else if (StringEqualsProxy.Q<string, string>(name, "hmacsha256", 28, 38)) {
                result = new System.Security.Cryptography.HMACSHA256();
            }
            else 
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
            return (System.Security.Cryptography.KeyedHashAlgorithm) result;
        }

        /// <summary>
        /// Returns a random number generator object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 592, '\u0277');
            object result;

            if (StringEqualsProxy.Q<string, string>(name, "rng", 193, 251)) {
                result = new System.Security.Cryptography.RNGCryptoServiceProvider();
            }
            else 
                throw new CryptographicException("Could not create random number generator: \"" + algorithm + "\" not supported.");
            return (System.Security.Cryptography.RandomNumberGenerator) result;
        }

        /// <summary>
        /// Returns a symmetric encryption algorithm object with algorithm specified by string.
        /// </summary>
        public override System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(string algorithm)
        {
            string name = Http2ConnectionState.T<string>(algorithm, 737, '\u02C6');
            System.IDisposable result;

            // When AesProviderType is null, "aes" skips this branch and the final else throws "not
            // supported". It does not throw a null-type error.
            if (StringEqualsProxy.Q<string, string>(name, "aes", 300, 278) && !(AesProviderType == null)) {
                result = (System.Security.Cryptography.SymmetricAlgorithm) Hj.S<Type>(AesProviderType, 322, 266);
            }
            else if (StringEqualsProxy.Q<string, string>(name, "3des", 225, 219) || (StringEqualsProxy.Q<string, string>(name, "tripledes", 222, 228))) {
                result = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            }
            else
                throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
            return (object) result as System.Security.Cryptography.SymmetricAlgorithm;
        }

        /// <summary>
        /// Resolved by name once, when the class is first used. It is null when the type can't be
        /// loaded, and then "aes" is neither listed nor creatable, so the list and the factory stay
        /// in step.
        /// </summary>
        private static readonly Type AesProviderType = FSQ.t<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", '\u030A', 874);
        private static readonly Type Sha256ProviderType = FSQ.t<string>("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", '\u0309', 873);
        /// <summary>
        /// Loaded through System.Type.GetType with no throw flag, so a missing assembly leaves this
        /// null instead of failing type initialization. CreateHashAlgorithm then passes the null to
        /// the instance helper when "sha384" is asked for.
        /// </summary>
        private static readonly Type Sha384ProviderType = System.Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        private static readonly Type Sha512ProviderType = System.Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
    }

    #endregion
}
