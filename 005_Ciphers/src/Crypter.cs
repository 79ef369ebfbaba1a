/*
 * Maps algorithm names to new cryptographic algorithm objects through two interchangeable
 * providers. The general provider accepts many hash, HMAC, random, symmetric and asymmetric names.
 * The FIPS provider accepts a smaller set, built mostly on platform classes and on types resolved
 * by name. One static default provider starts as the general one; SetDefaultProvider or
 * ConfigureDefaultProvider replace it, and GetDefaultProvider reads it. Callers check support with
 * the Has* methods, which search each provider's advertised name lists, then call the matching
 * Create* method, which picks the first branch whose literal matches. The advertised lists and the
 * names the Create* methods accept are kept separately and do not always agree.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Ciphers
{
    /// <summary>
    /// Base type for name-to-algorithm providers. It also holds the process-wide default provider
    /// and the string-or-instance logic that selects it.
    /// </summary>
    internal abstract class CryptoProvider
    {
        /// <summary>
        /// HashNames and SymmetricNames are filled only by DefaultCryptoProvider. FipsHashNames,
        /// FipsHashNamesExtended and HmacNames are filled only by FipsCryptoProvider. In each
        /// provider the other group stays null, so callers should reach these lists through the
        /// Get*Names overrides rather than read the fields directly.
        /// </summary>
        internal IList HashNames;
        internal IList SymmetricNames;
        internal ArrayList FipsHashNames;
        internal ArrayList FipsHashNamesExtended;
        internal ArrayList HmacNames;
        internal object ProviderTag;

        public abstract string GetProviderName();
        /// <summary>
        /// Each Get*Names method returns the list that the matching Has* method searches. Each
        /// Create* method builds a new object per call and throws CryptographicException for a name
        /// it does not accept.
        /// </summary>
        public abstract IList GetAsymmetricNames();
        public abstract IList GetHashNames();
        public abstract IList GetHashNamesExtended();
        public abstract IList GetHmacNames();
        public abstract IList GetRandomNames();
        public abstract IList GetSymmetricNames();
        public abstract AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name);
        public abstract HashAlgorithm CreateHashAlgorithm(string name);
        /// <summary>
        /// In FipsCryptoProvider this also accepts md5 and md5sha1, which CreateHashAlgorithm
        /// rejects there. In DefaultCryptoProvider it gives the same result as CreateHashAlgorithm.
        /// </summary>
        public abstract HashAlgorithm CreateHashAlgorithmFromInstance(string name);
        public abstract KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name);
        public abstract RandomNumberGenerator CreateRandomNumberGenerator(string name);
        public abstract SymmetricAlgorithm CreateSymmetricAlgorithm(string name);

        /// <summary>
        /// Thin wrapper over the non-generic IDictionary indexer. What a missing key yields depends
        /// on the dictionary class; a Hashtable, for example, returns null.
        /// </summary>
        public static object GetDictionaryValue(IDictionary dictionary, object key)
        {
            object value = dictionary[key];
            return value;
        }

        /// <summary>
        /// Uses the indexer setter, so an existing key has its value replaced and a new key is
        /// added.
        /// </summary>
        public static void SetDictionaryValue(IDictionary dictionary, object key, object value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Delegates to ExtensionSequence.CreateFromType, the same helper FipsCryptoProvider uses
        /// to instantiate the platform types it resolves.
        /// </summary>
        public static object CreateFromType(Type type)
        {
            object instance = ExtensionSequence.CreateFromType<Type>(type, 'Ƀ', 'ȇ');
            return instance;
        }

        /// <summary>
        /// Always installs a fresh instance. True gives a FipsCryptoProvider and false gives a
        /// DefaultCryptoProvider, and the previous default is dropped.
        /// </summary>
        public static void ConfigureDefaultProvider(bool fips)
        {
            SetDefaultProvider(CreateProviderForMode(fips));
        }

        /// <summary>
        /// Accepts either a ready provider instance, which is stored as is, or a provider name
        /// string. Any other argument, including null, fails both checks and returns without
        /// changing the default.
        /// </summary>
        public static void SetDefaultProvider(object provider)
        {
            if (provider is CryptoProvider)
            {
                defaultProvider = (CryptoProvider)provider;
                return;
            }
            string name = provider as string;
            if (name == null)
            {
                return;
            }
            // A name the length helper reports as zero, or one matching DefaultProviderName
            // through EqualsIgnoreCase, selects a new general provider. For example, "" installs a
            // fresh DefaultCryptoProvider rather than reusing the current one.
            if (AtomFeedWriter3.GetStringLength<string>(name, 'ɖ', 554) == 0 || Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, DefaultCryptoProvider.DefaultProviderName))
            {
                defaultProvider = new DefaultCryptoProvider();
            }
            else if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, FipsCryptoProvider.FipsProviderName))
            {
                defaultProvider = new FipsCryptoProvider();
            }
            else
            {
                // Any other name is handed to CryptoConfigProvider. If its constructor throws, the
                // assignment never runs, so the earlier default stays in place. The failure
                // surfaces as a CodecException built from the original exception, code 202 and a
                // message with the original text appended.
                try
                {
                    defaultProvider = new CryptoConfigProvider(name);
                }
                catch (Exception ex)
                {
                    throw new CodecException(ex, 202, MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Could not set default crypto provider: ", CodecException.GetMessage(ex), 923, 992));
                }
            }
        }

        /// <summary>
        /// Never returns null. The field starts with an instance, and every assignment in
        /// SetDefaultProvider stores either a non-null provider or a newly constructed one.
        /// </summary>
        public static CryptoProvider GetDefaultProvider()
        {
            return defaultProvider;
        }

        /// <summary>
        /// Returns a new provider without touching the shared default. The `as` cast cannot yield
        /// null here because both branches create CryptoProvider subclasses.
        /// </summary>
        public static CryptoProvider CreateProviderForMode(bool fips)
        {
            object provider;
            if (fips)
            {
                provider = new FipsCryptoProvider();
            }
            else
            {
                provider = new DefaultCryptoProvider();
            }
            return provider as CryptoProvider;
        }

        /// <summary>
        /// Linear scan that returns true at the first entry matching name through EqualsIgnoreCase.
        /// A null list throws, and so does an entry that is not a string, because of the direct
        /// cast. The Has* callers turn those exceptions into false.
        /// </summary>
        private bool ContainsName(IList names, string name)
        {
            for (int index = 0; index < names.Count; index++)
            {
                if (Asn1Codec.PemEncodingHelper.EqualsIgnoreCase(name, (string)names[index]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every Has* method follows this pattern. Any exception from the Get*Names override or
        /// from ContainsName is reported as "not supported" rather than propagated.
        /// </summary>
        public bool HasAsymmetricName(string name)
        {
            try
            {
                return ContainsName(GetAsymmetricNames(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool HasHashName(string name)
        {
            try
            {
                return ContainsName(GetHashNames(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Differs from HasHashName only in the FIPS provider, whose extended list adds md5 and
        /// md5sha1. For example, in FIPS mode HasHashName("md5") is false, but
        /// HasHashNameExtended("md5") is true.
        /// </summary>
        public bool HasHashNameExtended(string name)
        {
            try
            {
                return ContainsName(GetHashNamesExtended(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches HmacNames in the FIPS provider and nameLists.First in the general provider.
        /// </summary>
        public bool HasHmacName(string name)
        {
            try
            {
                return ContainsName(GetHmacNames(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool HasRandomName(string name)
        {
            try
            {
                return ContainsName(GetRandomNames(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only advertised names count. In the general provider CreateSymmetricAlgorithm accepts
        /// "twofish", but SymmetricNames does not list it, so this returns false for it.
        /// </summary>
        public bool HasSymmetricName(string name)
        {
            try
            {
                return ContainsName(GetSymmetricNames(), name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Protected so that only the providers in this file construct the base. It sets no lists;
        /// each subclass constructor fills its own.
        /// </summary>
        protected CryptoProvider()
        {
        }

        /// <summary>
        /// Initialized before the first static access to this type, so GetDefaultProvider returns a
        /// general provider even if nothing has configured one.
        /// </summary>
        private static CryptoProvider defaultProvider = new DefaultCryptoProvider();
    }

    /// <summary>
    /// The general provider. Its name lists are built once per instance, and each Create* call
    /// constructs a new algorithm object chosen by name.
    /// </summary>
    internal sealed class DefaultCryptoProvider : CryptoProvider
    {
        /// <summary>
        /// SetDefaultProvider compares provider names against this constant to select this class.
        /// </summary>
        public const string DefaultProviderName = "Example Default Crypto Provider";
        private IList asymmetricNames;
        /// <summary>
        /// First holds the HMAC names returned by GetHmacNames; Second holds the random-generator
        /// names returned by GetRandomNames.
        /// </summary>
        private NumericTextSegment.ListPair nameLists;

        public DefaultCryptoProvider()
        {
            asymmetricNames = new ObjectList();
            HashNames = new ObjectList();
            nameLists.First = new ObjectList();
            nameLists.Second = new ObjectList();
            SymmetricNames = new ObjectList();
            asymmetricNames.Add("rsa");
            asymmetricNames.Add("dsa");
            asymmetricNames.Add("elgamal");
            asymmetricNames.Add("ecc");
            // This list omits several names CreateHashAlgorithm accepts, such as "sha-1",
            // "ripemd160", "sha512/224" and "sha3-256", so HasHashName reports false for those.
            HashNames.Add("sha1");
            HashNames.Add("sha256");
            HashNames.Add("sha-256");
            HashNames.Add("sha384");
            HashNames.Add("sha-384");
            HashNames.Add("sha512");
            HashNames.Add("sha-512");
            HashNames.Add("sha224");
            HashNames.Add("sha-224");
            HashNames.Add("md2");
            HashNames.Add("md4");
            HashNames.Add("md5");
            HashNames.Add("md5sha1");
            nameLists.First.Add("hmacsha1");
            nameLists.First.Add("hmacsha256");
            nameLists.First.Add("hmacmd5");
            nameLists.First.Add("hmacsha224");
            nameLists.First.Add("hmacsha384");
            nameLists.First.Add("hmacsha512");
            nameLists.First.Add("hmacripemd160");
            // "rc4" is advertised as a random-generator name. CreateSymmetricAlgorithm also
            // accepts "rc4", but SymmetricNames below lists that cipher only as "arcfour".
            nameLists.Second.Add("rng");
            nameLists.Second.Add("rc4");
            SymmetricNames.Add("aes");
            SymmetricNames.Add("aesgcm");
            SymmetricNames.Add("3des");
            SymmetricNames.Add("tripledes");
            SymmetricNames.Add("des");
            SymmetricNames.Add("cast5");
            SymmetricNames.Add("cast128");
            SymmetricNames.Add("blowfish");
            SymmetricNames.Add("arcfour");
            SymmetricNames.Add("rc2");
        }

        public override string GetProviderName()
        {
            return DefaultProviderName;
        }

        public override IList GetAsymmetricNames()
        {
            return asymmetricNames;
        }

        public override IList GetHashNames()
        {
            return HashNames;
        }

        /// <summary>
        /// Returns the same list object as GetHashNames, so both Has* checks give identical answers
        /// for this provider.
        /// </summary>
        public override IList GetHashNamesExtended()
        {
            return GetHashNames();
        }

        public override IList GetHmacNames()
        {
            return nameLists.First;
        }

        public override IList GetRandomNames()
        {
            return nameLists.Second as IList;
        }

        public override IList GetSymmetricNames()
        {
            return SymmetricNames as IList;
        }

        /// <summary>
        /// The name is passed through CsvWriter.TransformValue, and the result is compared against
        /// each literal in order; the first match decides. The error message quotes the caller's
        /// original name, not the transformed key.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 82, 72);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "rsa", 30, 96))
            {
                algorithm = new PaddedRsaAlgorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "dsa", 788, 874))
            {
                algorithm = new Asn1Codec.ManagedDsa2();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "elgamal", 660, 746))
            {
                algorithm = new Asn1Codec.ElGamalProvider();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "ecc", 22, 104))
            {
                algorithm = new Asn1Codec.EcUtilities();
            }
            else
            {
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
            }
            return (AsymmetricAlgorithm)algorithm;
        }

        /// <summary>
        /// Most branches accept both a plain and a hyphenated spelling. For example, "sha256" and
        /// "sha-256" reach the same Sha256Algorithm branch. The last four SHA-3 branches compare
        /// with string.Equals, an ordinal case-sensitive comparison, instead of AreStringsEqual.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 845, 855);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "sha1", 549, 603) || ObjectStack.AreStringsEqual<string, string>(key, "sha-1", 545, 607))
            {
                algorithm = new Sha1Algorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "md2", 125, 3))
            {
                algorithm = new Asn1Codec.Md2Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "md4", 610, 540))
            {
                algorithm = new BlockDigest();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "md5", 539, 613))
            {
                algorithm = new Asn1Codec.Md5Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "md5sha1", 31, 97))
            {
                algorithm = new Asn1Codec.CombinedHashAlgorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha224", 798, 864) || ObjectStack.AreStringsEqual<string, string>(key, "sha-224", 169, 215))
            {
                algorithm = new Sha224Algorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha256", 432, 462) || ObjectStack.AreStringsEqual<string, string>(key, "sha-256", 405, 491))
            {
                algorithm = new Sha256Algorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha384", 992, 926) || ObjectStack.AreStringsEqual<string, string>(key, "sha-384", 748, 658))
            {
                algorithm = new Sha384();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha512", 315, 325) || ObjectStack.AreStringsEqual<string, string>(key, "sha-512", 95, 33))
            {
                algorithm = new Sha512Base();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha512/224", 202, 180) || ObjectStack.AreStringsEqual<string, string>(key, "sha-512/224", 839, 825))
            {
                algorithm = new Sha512_224();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha512/256", 758, 648) || ObjectStack.AreStringsEqual<string, string>(key, "sha-512/256", 128, 254))
            {
                algorithm = new Sha512_256();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "ripemd160", 109, 19) || ObjectStack.AreStringsEqual<string, string>(key, "ripemd-160", 707, 701) || ObjectStack.AreStringsEqual<string, string>(key, "md160", 312, 326))
            {
                algorithm = new Asn1Codec.Ripemd160Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha3_224", 596, 554) || ObjectStack.AreStringsEqual<string, string>(key, "sha3-224", 809, 855))
            {
                algorithm = new Keccak224();
            }
            else if (key.Equals("sha3_256") || key.Equals("sha3-256"))
            {
                algorithm = new Keccak256();
            }
            else if (key.Equals("sha3_384") || key.Equals("sha3-384"))
            {
                algorithm = new Keccak384();
            }
            else if (key.Equals("sha3_512") || key.Equals("sha3-512"))
            {
                algorithm = new KeccakBase();
            }
            else
            {
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            return (HashAlgorithm)algorithm;
        }

        /// <summary>
        /// Delegates entirely, so the `as` cast never yields null: CreateHashAlgorithm either
        /// returns a HashAlgorithm or throws.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithmFromInstance(string name)
        {
            object algorithm = CreateHashAlgorithm(name);
            return algorithm as HashAlgorithm;
        }

        /// <summary>
        /// Maps each hmac* name to its own keyed-hash class. "hmacripemd160" is matched with
        /// string.Equals rather than AreStringsEqual.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 589, 599);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha1", 192, 190))
            {
                algorithm = new Sha1Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacmd5", 308, 330))
            {
                algorithm = new Asn1Codec.HmacMd54();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha256", 551, 601))
            {
                algorithm = new Sha256Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha224", 1021, 899))
            {
                algorithm = new Sha224Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha384", 742, 664))
            {
                algorithm = new Sha384Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha512", 698, 708))
            {
                algorithm = new Sha512Hash();
            }
            else if (key.Equals("hmacripemd160"))
            {
                algorithm = new RipemdAlgorithm();
            }
            else
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            return algorithm as KeyedHashAlgorithm;
        }

        /// <summary>
        /// "rng" yields the platform RNGCryptoServiceProvider and "rc4" yields a StreamRandom. Each
        /// call returns a new generator, and the caller holds the only reference to it.
        /// </summary>
        public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 480, 506);
            object generator;
            if (ObjectStack.AreStringsEqual<string, string>(key, "rng", 939, 981))
            {
                generator = new RNGCryptoServiceProvider();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "rc4", 1, 127))
            {
                generator = new StreamRandom();
            }
            else
            {
                throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
            }
            return (RandomNumberGenerator)generator;
        }

        /// <summary>
        /// Branches are tried in order, and some spellings share one branch, such as
        /// "rc4"/"arcfour" and "xxtea"/"correctedblocktea". The last three branches use
        /// string.Equals. "aes-gcm" is accepted here, but only "aesgcm" is advertised in
        /// SymmetricNames.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 1014, 1004);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "aes", 272, 366))
            {
                algorithm = new Asn1Codec.AesCore();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "3des", 668, 738) || ObjectStack.AreStringsEqual<string, string>(key, "tripledes", 915, 1005))
            {
                algorithm = new TeaBlockCipher();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "des", 665, 743))
            {
                algorithm = new Asn1Codec.BlowfishRounds();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "rc2", 691, 717))
            {
                algorithm = new Asn1Codec.Rc2Algorithm2();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "cast5", 15, 113) || ObjectStack.AreStringsEqual<string, string>(key, "cast128", 139, 245))
            {
                algorithm = new Asn1Codec.XP();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "blowfish", 835, 829))
            {
                algorithm = new Asn1Codec.BlowfishCipherAlgorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "twofish", 169, 215))
            {
                algorithm = new Asn1Codec.TwofishEngineAlgorithm();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "idea", 660, 746))
            {
                algorithm = new IdeaCipher();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "rc4", 914, 1004) || ObjectStack.AreStringsEqual<string, string>(key, "arcfour", 48, 78))
            {
                algorithm = new MaskingHelper();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "tea", 507, 389))
            {
                algorithm = new TeaCipher2();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "xtea", 738, 668) || ObjectStack.AreStringsEqual<string, string>(key, "blocktea", 623, 529))
            {
                algorithm = new TeaCipher();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "xxtea", 358, 280) || ObjectStack.AreStringsEqual<string, string>(key, "correctedblocktea", 422, 472))
            {
                algorithm = new XxteaCipher();
            }
            else if (key.Equals("rijndael"))
            {
                algorithm = new Asn1Codec.ir();
            }
            else if (key.Equals("aes-gcm") || key.Equals("aesgcm"))
            {
                algorithm = new GcmMode();
            }
            else if (key.Equals("chacha20"))
            {
                algorithm = new ChaCha20Core();
            }
            else
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
            return algorithm as SymmetricAlgorithm;
        }

        /// <summary>
        /// Holds a StreamRandom, the same generator type that CreateRandomNumberGenerator returns
        /// for "rc4".
        /// </summary>
        internal sealed class CryptoState
        {
            internal StreamRandom Rc4Generator;

            internal CryptoState()
            {
            }
        }
    }

    /// <summary>
    /// The FIPS provider. It offers a small set of asymmetric, hash, HMAC, random and symmetric
    /// names backed by platform classes, plus AES and SHA-2 types resolved from assembly-qualified
    /// names when the type initializes.
    /// </summary>
    internal sealed class FipsCryptoProvider : CryptoProvider
    {
        /// <summary>
        /// SetDefaultProvider compares provider names against this constant to select this class.
        /// </summary>
        public const string FipsProviderName = "Example Default FIPS-Compliant Crypto Provider";
        private ArrayList randomNames;
        /// <summary>
        /// First holds the asymmetric names and Second the symmetric names, returned by
        /// GetAsymmetricNames and GetSymmetricNames.
        /// </summary>
        private DefaultCodeBuilder.ListPair nameLists;

        /// <summary>
        /// The static Type fields are initialized before this constructor reads aesType. As a
        /// result, "aes" is advertised exactly when CreateSymmetricAlgorithm can build it, which
        /// keeps HasSymmetricName consistent with creation.
        /// </summary>
        public FipsCryptoProvider()
        {
            nameLists.First = new ArrayList();
            FipsHashNames = new ArrayList();
            FipsHashNamesExtended = new ArrayList();
            HmacNames = new ArrayList();
            randomNames = new ArrayList();
            nameLists.Second = new ArrayList();
            FinallyElement.AppendItem<object, ArrayList>(nameLists.First, "rsa", 64, '\u0005');
            FinallyElement.AppendItem<object, ArrayList>(nameLists.First, "dsa", 464, 'ƕ');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha1", 296, 'ŭ');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha256", 58, '\u007F');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha-256", 220, '\u0099');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha384", 127, ':');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha-384", 322, 'ć');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha512", 931, 'Ϧ');
            FinallyElement.AppendItem<object, ArrayList>(FipsHashNames, "sha-512", 573, 'ɸ');
            FinallyElement.AppendItem<object, ArrayList>(HmacNames, "hmacsha1", 640, '˅');
            FinallyElement.AppendItem<object, ArrayList>(HmacNames, "hmacsha256", 417, 'Ǥ');
            FinallyElement.AppendItem<object, ArrayList>(randomNames, "rng", 339, 'Ė');
            if (aesType != null)
            {
                nameLists.Second.Add("aes");
            }
            nameLists.Second.Add("3des");
            nameLists.Second.Add("tripledes");
            // AddRange copies the entries FipsHashNames holds at this moment, so it must run after
            // the SHA names are appended. Later changes to FipsHashNames would not appear in the
            // extended list, which then gains the two names that CreateHashAlgorithmFromInstance
            // handles itself.
            FipsHashNamesExtended.AddRange(FipsHashNames);
            FipsHashNamesExtended.Add("md5");
            FipsHashNamesExtended.Add("md5sha1");
        }

        public override string GetProviderName()
        {
            return FipsProviderName;
        }

        public override IList GetAsymmetricNames()
        {
            object names = nameLists.First;
            return names as IList;
        }

        public override IList GetHashNames()
        {
            return FipsHashNames;
        }

        public override IList GetHashNamesExtended()
        {
            return FipsHashNamesExtended;
        }

        public override IList GetHmacNames()
        {
            return HmacNames;
        }

        public override IList GetRandomNames()
        {
            return randomNames;
        }

        public override IList GetSymmetricNames()
        {
            object names = nameLists.Second;
            return (IList)names;
        }

        /// <summary>
        /// Only "rsa" and "dsa" are accepted, each mapped to its platform CryptoServiceProvider
        /// class.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 993, 1019);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "rsa", 502, 392))
            {
                algorithm = new RSACryptoServiceProvider();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "dsa", 864, 798))
            {
                algorithm = new DSACryptoServiceProvider();
            }
            else
            {
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
            }
            return (AsymmetricAlgorithm)algorithm;
        }

        /// <summary>
        /// "sha1" uses the platform class directly, while the SHA-2 sizes are instantiated from the
        /// resolved Type fields and cast to HashAlgorithm. The md5 branch only changes the error
        /// text: "md5" gets the FIPS-mode message, and an unknown name such as "whirlpool" gets the
        /// generic one.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 80, 74);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "sha1", 747, 661))
            {
                algorithm = new SHA1CryptoServiceProvider();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha256", 558, 592) || ObjectStack.AreStringsEqual<string, string>(key, "sha-256", 693, 715))
            {
                algorithm = (HashAlgorithm)ExtensionSequence.CreateFromType<Type>(sha256Type, 'ʛ', '˟');
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha384", 740, 666) || ObjectStack.AreStringsEqual<string, string>(key, "sha-384", 777, 887))
            {
                algorithm = (HashAlgorithm)ExtensionSequence.CreateFromType<Type>(sha384Type, 'Ë', '\u008F');
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "sha512", 212, 170) || ObjectStack.AreStringsEqual<string, string>(key, "sha-512", 153, 231))
            {
                algorithm = (HashAlgorithm)ExtensionSequence.CreateFromType<Type>(sha512Type, '\u0013', 'W');
            }
            else if (key.Equals("md5") || key.Equals("md24"))
            {
                throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
            }
            else
            {
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            return algorithm as HashAlgorithm;
        }

        /// <summary>
        /// md5 and md5sha1 are answered with the same Asn1Codec classes the general provider uses.
        /// Every other name goes to CreateHashAlgorithm, so its rules and errors apply. This
        /// matches FipsHashNamesExtended.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithmFromInstance(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 582, 604);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "md5", 747, 661))
            {
                algorithm = new Asn1Codec.Md5Hash();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "md5sha1", 302, 336))
            {
                algorithm = new Asn1Codec.CombinedHashAlgorithm();
            }
            else
            {
                algorithm = CreateHashAlgorithm(name);
            }
            return algorithm as HashAlgorithm;
        }

        /// <summary>
        /// Only "hmacsha1" and "hmacsha256" are accepted, mapped to the platform HMAC classes.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 560, 554);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha1", 821, 843))
            {
                algorithm = new HMACSHA1();
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "hmacsha256", 822, 840))
            {
                algorithm = new HMACSHA256();
            }
            else
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            return (KeyedHashAlgorithm)algorithm;
        }

        /// <summary>
        /// Only "rng" is accepted here, so the "rc4" generator offered by the general provider
        /// fails in FIPS mode.
        /// </summary>
        public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 433, 427);
            object generator;
            if (ObjectStack.AreStringsEqual<string, string>(key, "rng", 548, 602))
            {
                generator = new RNGCryptoServiceProvider();
            }
            else
            {
                throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
            }
            return (RandomNumberGenerator)generator;
        }

        /// <summary>
        /// The AES branch needs both a name match and a resolved aesType. Trace with aesType null:
        /// "aes" fails the first test, fails the 3des test and reaches the generic "not supported"
        /// exception.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
        {
            string key = CsvWriter.TransformValue<string>(name, 341, 335);
            object algorithm;
            if (ObjectStack.AreStringsEqual<string, string>(key, "aes", 1021, 899) && aesType != null)
            {
                algorithm = (SymmetricAlgorithm)ExtensionSequence.CreateFromType<Type>(aesType, 'Ʌ', 'ȁ');
            }
            else if (ObjectStack.AreStringsEqual<string, string>(key, "3des", 809, 855) || ObjectStack.AreStringsEqual<string, string>(key, "tripledes", 350, 288))
            {
                algorithm = new TripleDESCryptoServiceProvider();
            }
            else
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
            return (SymmetricAlgorithm)algorithm;
        }

        /// <summary>
        /// Resolved once when the type initializes. The first two go through
        /// PpmdEncoderStream.ResolveType and the last two through Type.GetType, which returns null
        /// when the type cannot be loaded. Only aesType is checked for null before use.
        /// </summary>
        private static readonly Type aesType = PpmdEncoderStream.ResolveType<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 'ǈ', 473);
        private static readonly Type sha256Type = PpmdEncoderStream.ResolveType<string>("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 'û', 234);
        private static readonly Type sha384Type = Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        private static readonly Type sha512Type = Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
    }
}
