/*
 * Defines what a crypto provider supplies, namely lists of supported algorithm names and creation
 * of algorithms by name, and holds one process-wide default provider in a static field. The field
 * starts as a DefaultCryptoProvider and is replaced through SetDefaultProvider, with either an
 * instance or a name, or through SetFipsMode. GetDefaultProvider returns whatever was set last.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal abstract class CryptoProvider
    {
        public abstract string GetProviderName();
        public abstract IList GetAsymmetricAlgorithmNames();
        public abstract IList GetHashAlgorithmNames();
        public abstract IList GetDefaultHashNames();
        public abstract IList GetKeyedHashAlgorithmNames();
        public abstract IList GetRandomGeneratorNames();
        public abstract IList GetSymmetricAlgorithmNames();
        public abstract AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name);
        public abstract HashAlgorithm CreateHashAlgorithm(string name);
        public abstract HashAlgorithm CreateHashAlgorithmOrDefault(string name);
        public abstract KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name);
        public abstract RandomNumberGenerator CreateRandomNumberGenerator(string name);
        public abstract SymmetricAlgorithm CreateSymmetricAlgorithm(string name);
        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on type and throws
        /// otherwise.
        /// </summary>
        public static object CreateInstance(Type type)
        {
            object result = Activator.CreateInstance(type);
            return result;
        }
        public static void SetFipsMode(bool fips)
        {
            CryptoProvider.SetDefaultProvider(CryptoProvider.CreateProviderForMode(fips));
        }
        /// <summary>
        /// Only a CryptoProvider or a string changes the default; null or any other kind of object
        /// leaves it as it was.
        /// </summary>
        public static void SetDefaultProvider(object provider)
        {
            if (provider is CryptoProvider)
            {
                CryptoProvider.defaultProvider = (CryptoProvider)provider;
            }
            else if (provider is string)
            {
                string name = (string)provider;
                // An empty string or the default provider's own name selects a new
                // DefaultCryptoProvider; the FIPS provider's name selects a FipsCryptoProvider.
                if (name == null || name.Length == 0 || ByteConverter.I(name, "/n software Default Crypto Provider"))
                {
                    CryptoProvider.defaultProvider = new DefaultCryptoProvider();
                }
                else if (ByteConverter.I(name, "/n software Default FIPS-Compliant Crypto Provider"))
                {
                    CryptoProvider.defaultProvider = new FipsCryptoProvider();
                }
                else
                {
                    // Any other name goes to NamedCryptoProvider; a failure there is rethrown
                    // wrapped with its message text, and the previous default stays in place
                    // because the assignment never ran.
                    try
                    {
                        CryptoProvider.defaultProvider = new NamedCryptoProvider(name);
                    }
                    catch (Exception ex)
                    {
                        throw new ErrorFormatter(ex, 202, "Could not set default crypto provider: " + ErrorFormatter.k(ex));
                    }
                }
            }
        }
        public static CryptoProvider GetDefaultProvider()
        {
            CryptoProvider result = CryptoProvider.defaultProvider;
            return result;
        }
        public static CryptoProvider CreateProviderForMode(bool fips)
        {
            CryptoProvider result;
            if (fips)
            {
                result = new FipsCryptoProvider();
            }
            else
            {
                result = new DefaultCryptoProvider();
            }
            return result;
        }
        protected CryptoProvider()
        {
        }
        /// <summary>
        /// Shared by every caller that goes through GetDefaultProvider, such as the CryptoUtil
        /// helpers.
        /// </summary>
        private static CryptoProvider defaultProvider = new DefaultCryptoProvider();
    }
}
