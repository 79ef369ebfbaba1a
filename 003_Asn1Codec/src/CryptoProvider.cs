/*
 * Name-keyed factories for hash, keyed-hash, random, symmetric and asymmetric algorithms, plus one
 * process-wide current provider held in a static field that starts as a DefaultCryptoProvider when
 * the type initializes. Callers either install a provider with SetDefaultProvider or ApplyProvider
 * and later fetch it with GetCurrentProvider, or ask a provider directly. Each concrete provider
 * fills its own name lists in its constructor and returns them from the abstract list methods. The
 * Is* checks scan only those lists, so a name that a Create* method accepts as an alias can still
 * be reported as unknown.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {
    abstract internal class CryptoProvider {
        abstract public string ProviderName();
        abstract public AsymmetricAlgorithm CreateAsymmetric(string name);
        abstract public HashAlgorithm CreateHash(string name);
        abstract public HashAlgorithm CreateLegacyHash(string name);
        abstract public KeyedHashAlgorithm CreateKeyedHash(string name);
        abstract public RandomNumberGenerator CreateRandom(string name);
        abstract public SymmetricAlgorithm CreateSymmetric(string name);
        /// <summary>
        /// Reads through the IDictionary indexer; with a Hashtable, a missing key yields null
        /// rather than an exception.
        /// </summary>
        public static object ReadEntry(IDictionary table, object key) { object value = table[key]; return value; }
        public static void WriteEntry(IDictionary table, object key, object value) { table[key] = value; }

        /// <summary>
        /// DefaultCryptoProvider fills the five IList fields and FipsCryptoProvider fills the three
        /// ArrayList fields; each provider leaves the other group null, so read names through the
        /// overridable list methods rather than these fields.
        /// </summary>
        internal IList asymmetricNames;
        internal IList hashNames;
        internal IList keyedHashNames;
        internal IList randomNames;
        internal IList symmetricNames;
        internal ArrayList legacyHashNames;
        internal ArrayList fipsKeyedHashNames;
        internal ArrayList fipsSymmetricNames;
        internal string providerName;
        internal object providerState;

        abstract public IList AsymmetricNames();
        abstract public IList HashNames();
        abstract public IList LegacyHashNames();
        abstract public IList KeyedHashNames();
        abstract public IList RandomNames();
        abstract public IList SymmetricNames();

        /// <summary>
        /// Delegates construction to SignedDataCodec.CreateInstanceOf, the same helper
        /// FipsCryptoProvider uses for its reflected AES and SHA-2 types.
        /// </summary>
        public static object CreateFromType(Type type) { object instance = SignedDataCodec.CreateInstanceOf<Type>(type, 484, '\u019E'); return instance; }

        /// <summary>
        /// Installs a fresh provider on each call: true gives a FipsCryptoProvider, false a
        /// DefaultCryptoProvider, and the previous instance is simply replaced.
        /// </summary>
        public static void SetDefaultProvider(bool fips) {
            ApplyProvider(CreateProvider(fips));
        }

        /// <summary>
        /// Accepts either a provider instance or a provider name. Names are compared ignoring case:
        /// an empty name or the default provider's name gives a new DefaultCryptoProvider, the FIPS
        /// provider's name gives a new FipsCryptoProvider, and anything else is handed to
        /// ReflectiveCryptoConfig. A null argument or any other object type matches neither type
        /// test and leaves the current provider unchanged.
        /// </summary>
        public static void ApplyProvider(object provider) {
            if (provider is CryptoProvider) {
                defaultProvider = provider as CryptoProvider;
            } else if (provider is string) {
                string name = (string)provider;
                if (name == null || name.Length == 0 || TextCodec3.EqualsIgnoreCase(name, DefaultCryptoProvider.DefaultProviderName)) {
                    defaultProvider = new DefaultCryptoProvider();
                    return;
                }
                // This literal must stay identical to FipsCryptoProvider.FipsProviderName, because
                // the check is made against the text here and not against that constant.
                if (TextCodec3.EqualsIgnoreCase(name, "/n software Default FIPS-Compliant Crypto Provider")) {
                    defaultProvider = new FipsCryptoProvider();
                    return;
                }
                // If ReflectiveCryptoConfig cannot be built, the assignment never happens, so the
                // current provider stays as it was, and the exception is wrapped in a
                // CryptoException with code 202 and the inner message.
                try {
                    defaultProvider = new ReflectiveCryptoConfig(name);
                }
                catch (Exception exception) {
                    throw new CryptoException(exception, 202, "Could not set default crypto provider: " + CryptoException.GetMessage(exception));
                }
            }
        }

        public static CryptoProvider GetCurrentProvider() { object provider = defaultProvider; return (CryptoProvider)provider; }

        public static CryptoProvider CreateProvider(bool fips) {
            if (fips) {
                return new FipsCryptoProvider() as CryptoProvider;
            }
            return new DefaultCryptoProvider() as CryptoProvider;
        }

        /// <summary>
        /// Linear, case-insensitive scan. Each element is cast to string, so a non-string entry
        /// throws InvalidCastException, which the Is* callers absorb.
        /// </summary>
        private bool ContainsIgnoreCase(IList list, string name) {
            for (int i = 0; i < list.Count; i++) {
                if (CryptoBridge.EqualsIgnoreCase(name, (string)list[i])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every Is* method follows this pattern: any exception while obtaining or scanning the
        /// list, such as a null list, yields false instead of propagating. Example: on a
        /// DefaultCryptoProvider, IsAsymmetricName("RSA") is true but IsAsymmetricName("ecdsa") is
        /// false, even though CreateAsymmetric("ecdsa") succeeds.
        /// </summary>
        public bool IsAsymmetricName(string name) {
            try {
                return this.ContainsIgnoreCase(AsymmetricNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        public bool IsHashName(string name) {
            try {
                return this.ContainsIgnoreCase(HashNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// On the FIPS provider this list is the hash list extended with md5 and md5sha1; on the
        /// default provider it is the same list object as HashNames.
        /// </summary>
        public bool IsLegacyHashName(string name) {
            try {
                return this.ContainsIgnoreCase(LegacyHashNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        public bool IsKeyedHashName(string name) {
            try {
                return this.ContainsIgnoreCase(KeyedHashNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        public bool IsRandomName(string name) {
            try {
                return this.ContainsIgnoreCase(RandomNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        public bool IsSymmetricName(string name) {
            try {
                return this.ContainsIgnoreCase(SymmetricNames(), name);
            }
            catch (Exception) {
            }
            return false;
        }

        // Fields
        private static CryptoProvider defaultProvider = new DefaultCryptoProvider();
    }
}
