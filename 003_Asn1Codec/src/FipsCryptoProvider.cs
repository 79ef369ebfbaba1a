/*
 * Restricts algorithm creation to a FIPS-mode set. Most requests are served by framework
 * CryptoServiceProvider and HMAC classes, some of them located by assembly-qualified type name
 * when the class initializes. The constructor fills this provider's own name lists. Each Create*
 * method lowercases the name, checks a short chain of matches and throws CryptographicException
 * for everything else. MD5 and the MD5/SHA-1 pair are kept out of CreateHash and are reachable
 * only through CreateLegacyHash, whose name list mirrors this split.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {
    sealed internal class FipsCryptoProvider : CryptoProvider {
        /// <summary>
        /// ApplyProvider recognises this provider by the same text, written there as a separate
        /// literal, so the two must change together.
        /// </summary>
        public const string FipsProviderName = "/n software Default FIPS-Compliant Crypto Provider";
        // Methods
        private static readonly Type aesProviderType = DnsClientBase.ResolveType<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 139, '\u00C7');

        /// <summary>
        /// Resolved once at class initialization through DnsClientBase.ResolveType, like the AES
        /// type above. CreateHash instantiates it through SignedDataCodec.CreateInstanceOf for both
        /// "sha256" and "sha-256".
        /// </summary>
        private static readonly Type sha256ProviderType = DnsClientBase.ResolveType<string>("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 647, '\u02CB');
        /// <summary>
        /// Type.GetType with only a name returns null rather than throwing when the type cannot be
        /// loaded.
        /// </summary>
        static private readonly Type sha384ProviderType = Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        static private readonly Type sha512ProviderType = Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        /// <summary>
        /// Random-generator names; the base randomNames field is left null in this provider.
        /// </summary>
        private ArrayList fipsRandomNames;
        /// <summary>
        /// One ListPair holds two unrelated lists: Keys serves as the asymmetric name list and
        /// Values as the hash name list.
        /// </summary>
        private ByteArrayScanner.ListPair algorithmNames;

        /// <summary>
        /// Order matters here. legacyHashNames copies whatever the Values list holds at the moment
        /// of the AddRange call and then appends "md5" and "md5sha1", so hash names registered
        /// after that call would not appear in the legacy list. "aes" is advertised only when its
        /// provider type resolved.
        /// </summary>
        public FipsCryptoProvider() {
            this.algorithmNames = new ByteArrayScanner.ListPair();
            this.algorithmNames.Keys = new ArrayList();
            this.algorithmNames.Values = new ArrayList();
            this.legacyHashNames = new ArrayList();
            this.fipsKeyedHashNames = new ArrayList();
            this.fipsRandomNames = new ArrayList();
            this.fipsSymmetricNames = new ArrayList();
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Keys, "rsa", '\'', 55);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Keys, "dsa", '\u0384', 916);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Keys, "ecdsa", '\u00AA', 186);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha1", '\u032D', 829);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha256", '\u0211', 513);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha-256", '\u0243', 595);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha384", '\u0354', 836);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha-384", '\u036C', 892);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha512", '\u02F6', 742);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.algorithmNames.Values, "sha-512", '\u011E', 270);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.fipsKeyedHashNames, "hmacsha1", '\u0308', 792);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.fipsKeyedHashNames, "hmacsha256", '\u0375', 869);
            DavLockEntry.AddAndGetIndex<ArrayList, object>(this.fipsRandomNames, "rng", '\u039F', 911);
            if (aesProviderType != null) {
                this.fipsSymmetricNames.Add("aes");
            }
            this.fipsSymmetricNames.Add("3des");
            this.fipsSymmetricNames.Add("tripledes");
            this.legacyHashNames.AddRange(this.algorithmNames.Values);
            this.legacyHashNames.Add("md5");
            this.legacyHashNames.Add("md5sha1");
        }

        public override string ProviderName() { return FipsProviderName; }

        public override IList AsymmetricNames() { return this.algorithmNames.Keys as IList; }

        public override IList HashNames() { return this.algorithmNames.Values; }

        public override IList LegacyHashNames() { return legacyHashNames; }

        public override IList KeyedHashNames() { return fipsKeyedHashNames; }

        public override IList RandomNames() { return fipsRandomNames; }

        public override IList SymmetricNames() { return fipsSymmetricNames as IList; }

        /// <summary>
        /// Only "rsa" and "dsa" are matched exactly. Any other name is judged by
        /// Poly1305Mac.EndsWithText against "ecdsa", and names that pass get an AgreementCalculator
        /// switched into FIPS mode. Unlike the default provider, "ecc", "ecdh" and "ecies" have no
        /// exact branch of their own.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetric(string name) {
            string key = FileServer.ToLowerText<string>(name, 419, '\u01AF');
            if (key.Equals("rsa")) {
                return new RSACryptoServiceProvider();
            }
            if (key.Equals("dsa")) {
                return new DSACryptoServiceProvider();
            }
            if (!Poly1305Mac.EndsWithText<string, string>(key, "ecdsa", '\u025E', '\u0276')) {
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
            }
            AgreementCalculator algorithm = new AgreementCalculator();
            algorithm.SetFipsMode(true);
            return algorithm;
        }

        /// <summary>
        /// Accepts only the undashed "sha1", while the SHA-2 names take either spelling; the three
        /// SHA-2 hashes are built from the types resolved at class initialization. A request for
        /// "md5" throws a message naming FIPS compliance mode instead of the generic one, while
        /// CreateLegacyHash("md5") still succeeds.
        /// </summary>
        public override HashAlgorithm CreateHash(string name) {
            string key = FileServer.ToLowerText<string>(name, 515, '\u020F');
            if (key.Equals("sha1")) {
                return new SHA1CryptoServiceProvider();
            }
            if (key.Equals("sha256") || key.Equals("sha-256")) {
                return (HashAlgorithm)SignedDataCodec.CreateInstanceOf<Type>(sha256ProviderType, 716, '\u02B6');
            }
            if (key.Equals("sha384") || key.Equals("sha-384")) {
                return (HashAlgorithm)SignedDataCodec.CreateInstanceOf<Type>(sha384ProviderType, 445, '\u01C7');
            }
            if (key.Equals("sha512") || key.Equals("sha-512")) {
                return (HashAlgorithm)SignedDataCodec.CreateInstanceOf<Type>(sha512ProviderType, 556, '\u0256');
            }
            if (key.Equals("md5") || key.Equals("md24")) {
                throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
            }
            throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
        }

        /// <summary>
        /// Intercepts the two legacy names before delegating, so CreateLegacyHash("MD5") returns an
        /// Md5Hasher while CreateHash("MD5") throws. Every other name gets CreateHash's behaviour,
        /// including its errors.
        /// </summary>
        public override HashAlgorithm CreateLegacyHash(string name) {
            string key = FileServer.ToLowerText<string>(name, 988, '\u03D0');
            if (key.Equals("md5")) {
                return new Md5Hasher();
            }
            if (key.Equals("md5sha1")) {
                return new DualHashAlgorithm();
            }
            return this.CreateHash(name);
        }

        /// <summary>
        /// Accepts only HMAC-SHA1 and HMAC-SHA256, matching fipsKeyedHashNames. Names such as
        /// "hmacmd5", which the default provider accepts, throw here.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHash(string name) {
            string key = FileServer.ToLowerText<string>(name, 1013, '\u03F9');
            if (key.Equals("hmacsha1")) {
                return new HMACSHA1();
            }
            if (key.Equals("hmacsha256")) {
                return new HMACSHA256();
            }
            throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
        }

        public override RandomNumberGenerator CreateRandom(string name) {
            string key = FileServer.ToLowerText<string>(name, 359, '\u016B');
            if (key.Equals("rng")) {
                return new RNGCryptoServiceProvider();
            }
            throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
        }

        /// <summary>
        /// If "aes" is requested but aesProviderType did not resolve, the inner check fails and the
        /// else-if is skipped, so control falls to the final throw and "aes" is reported as not
        /// supported. Triple DES accepts "3des" or "tripledes" and uses the framework's
        /// TripleDESCryptoServiceProvider.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetric(string name) {
            string key = FileServer.ToLowerText<string>(name, 507, '\u01F7');
            if (key.Equals("aes")) {
                if (aesProviderType != null) {
                    return (SymmetricAlgorithm)SignedDataCodec.CreateInstanceOf<Type>(aesProviderType, 324, '\u013E');
                }
            }
            else if (key.Equals("3des") || key.Equals("tripledes")) {
                return new TripleDESCryptoServiceProvider();
            }
            throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
        }
    }
}
