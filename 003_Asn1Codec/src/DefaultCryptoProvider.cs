/*
 * Supplies the full, non-FIPS set of algorithms. The constructor fills the advertised name lists.
 * Each Create* method lowercases the requested name through FileServer.ToLowerText and walks a
 * chain of exact string comparisons, returning a new instance on the first match and otherwise
 * throwing CryptographicException with the caller's original spelling. The Create* chains accept
 * more spellings than the lists advertise, so the lists cover only a subset of what can be built.
 * Legacy hashes are not kept apart here: the legacy name list and CreateLegacyHash both forward to
 * their plain hash counterparts.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {
    sealed internal class DefaultCryptoProvider : CryptoProvider {
        // Methods
        public DefaultCryptoProvider() {
            this.asymmetricNames = new ArrayList();
            this.hashNames = new ArrayList();
            this.keyedHashNames = new ArrayList();
            this.randomNames = new ArrayList();
            this.symmetricNames = new ArrayList();
            this.asymmetricNames.Add("rsa");
            this.asymmetricNames.Add("dsa");
            this.asymmetricNames.Add("elgamal");
            this.asymmetricNames.Add("ecc");
            // Both dashed and undashed SHA-2 spellings are listed. CreateHash also accepts
            // "sha-1", the SHA-512 truncations, RIPEMD-160, SHA-3 and SHAKE names, none of which
            // appear here.
            this.hashNames.Add("sha1");
            this.hashNames.Add("sha256");
            this.hashNames.Add("sha-256");
            this.hashNames.Add("sha384");
            this.hashNames.Add("sha-384");
            this.hashNames.Add("sha512");
            this.hashNames.Add("sha-512");
            this.hashNames.Add("sha224");
            this.hashNames.Add("sha-224");
            this.hashNames.Add("md2");
            this.hashNames.Add("md4");
            this.hashNames.Add("md5");
            this.hashNames.Add("md5sha1");
            this.keyedHashNames.Add("hmacsha1");
            this.keyedHashNames.Add("hmacsha256");
            this.keyedHashNames.Add("hmacmd5");
            this.keyedHashNames.Add("hmacsha224");
            this.keyedHashNames.Add("hmacsha384");
            this.keyedHashNames.Add("hmacsha512");
            this.keyedHashNames.Add("hmacripemd160");
            // Here "rc4" names a random generator for CreateRandom, while CreateSymmetric maps the
            // same string to a cipher, so its meaning depends on which factory receives it.
            this.randomNames.Add("rng");
            this.randomNames.Add("rc4");
            this.symmetricNames.Add("aes");
            // "aesgcm" is advertised, and CreateSymmetric accepts it as well as "aes-gcm".
            this.symmetricNames.Add("aesgcm");
            this.symmetricNames.Add("3des");
            this.symmetricNames.Add("tripledes");
            this.symmetricNames.Add("des");
            this.symmetricNames.Add("cast5");
            this.symmetricNames.Add("cast128");
            this.symmetricNames.Add("blowfish");
            // Only "arcfour" is advertised for this stream cipher, although CreateSymmetric also
            // accepts "rc4".
            this.symmetricNames.Add("arcfour");
            this.symmetricNames.Add("rc2");
        }

        /// <summary>
        /// Returns the static DefaultProviderName, the same field ApplyProvider compares names
        /// against, so both follow any change to it.
        /// </summary>
        public override string ProviderName() { return DefaultProviderName; }

        public override IList AsymmetricNames() { return asymmetricNames as IList; }

        public override IList HashNames() { return hashNames as IList; }

        /// <summary>
        /// Returns the very same list object as HashNames, so adding to one changes the other.
        /// </summary>
        public override IList LegacyHashNames() { return this.HashNames(); }

        public override IList KeyedHashNames() { return keyedHashNames as IList; }

        public override IList RandomNames() { return randomNames as IList; }

        public override IList SymmetricNames() { return symmetricNames as IList; }

        /// <summary>
        /// The name is lowercased first, so "RSA" and "rsa" reach the same branch. Four
        /// elliptic-curve spellings ("ecc", "ecdsa", "ecdh", "ecies") share one
        /// AgreementCalculator, which is taken out of FIPS mode before it is returned. Only "ecc"
        /// is in the advertised list.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetric(string name) {
            string key = FileServer.ToLowerText<string>(name, 352, '\u016C');
            if (key.Equals("rsa")) {
                return new IRsaAlgorithm();
            }
            if (key.Equals("dsa")) {
                return new DsaAlgorithm();
            }
            if (key.Equals("elgamal")) {
                return new ElGamalCipher2();
            }
            if (!key.Equals("ecc") && !key.Equals("ecdsa") && !key.Equals("ecdh") && !key.Equals("ecies")) {
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
            }
            AgreementCalculator algorithm = new AgreementCalculator();
            algorithm.SetFipsMode(false);
            return algorithm;
        }

        /// <summary>
        /// Where an alias exists, each branch pairs the undashed spelling with the dashed one.
        /// Example: "SHA-512" lowercases to "sha-512" and matches the SHA-512 branch. "sha512/256"
        /// never matches that branch because the comparison is whole-string equality, and it
        /// reaches its own branch further down.
        /// </summary>
        public override HashAlgorithm CreateHash(string name) {
            string key = FileServer.ToLowerText<string>(name, 958, '\u03B2');
            if (key.Equals("sha1") || key.Equals("sha-1")) {
                return new Sha1Hash();
            }
            if (key.Equals("md2")) {
                return new Md2Hash();
            }
            if (key.Equals("md4")) {
                return new StringFormatter();
            }
            if (key.Equals("md5")) {
                return new Md5Hasher();
            }
            if (key.Equals("md5sha1")) {
                return new DualHashAlgorithm();
            }
            if (key.Equals("sha224") || key.Equals("sha-224")) {
                return new CharLookup();
            }
            if (key.Equals("sha256") || key.Equals("sha-256")) {
                return new global::Sha256Hash();
            }
            if (key.Equals("sha384") || key.Equals("sha-384")) {
                return new global::Sha384Hash();
            }
            if (key.Equals("sha512") || key.Equals("sha-512")) {
                return new Sha512Hash();
            }
            if (key.Equals("sha512/224") || key.Equals("sha-512/224")) {
                return new Sha512_224Hash();
            }
            if (key.Equals("sha512/256") || key.Equals("sha-512/256")) {
                return new Sha512_256Hash();
            }
            if (key.Equals("ripemd160") || key.Equals("ripemd-160") || key.Equals("md160")) {
                return new GroupBoxTabStopSetter();
            }
            if (key.Equals("sha3_224") || key.Equals("sha3-224")) {
                return new Sha3_224Hash();
            }
            if (key.Equals("sha3_256") || key.Equals("sha3-256")) {
                return new PgpOptionsHost();
            }
            if (key.Equals("sha3_384") || key.Equals("sha3-384")) {
                return new Sha3_384Hash();
            }
            if (key.Equals("sha3_512") || key.Equals("sha3-512")) {
                return new Sha3_512Hash();
            }
            if (key.Equals("shake256")) {
                return new Shake256Hash();
            }
            // The last test is inverted: any name other than "shake128" throws, and "shake128"
            // falls through to the final return.
            if (!key.Equals("shake128")) {
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            return new ConnectionRunner();
        }

        /// <summary>
        /// Legacy and current hashes come from the same factory here, so CreateLegacyHash("md5")
        /// and CreateHash("md5") return the same type.
        /// </summary>
        public override HashAlgorithm CreateLegacyHash(string name) { IDisposable hash = CreateHash(name); return (HashAlgorithm)hash; }

        /// <summary>
        /// The seven accepted names match the advertised keyed-hash list exactly, with no dashed
        /// aliases. "hmacripemd160" is handled by the fall-through after the inverted check.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHash(string name) {
            string key = FileServer.ToLowerText<string>(name, 322, '\u014E');
            if (key.Equals("hmacsha1")) {
                return new ByteTable2();
            }
            if (key.Equals("hmacmd5")) {
                return new HmacMd5();
            }
            if (key.Equals("hmacsha256")) {
                return new HmacSha256();
            }
            if (key.Equals("hmacsha224")) {
                return new HmacSha224();
            }
            if (key.Equals("hmacsha384")) {
                return new HmacSha384();
            }
            if (key.Equals("hmacsha512")) {
                return new HmacSha512();
            }
            if (!key.Equals("hmacripemd160")) {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            return new HmacRipeMd160();
        }

        /// <summary>
        /// "rng" returns the framework's RNGCryptoServiceProvider and "rc4" returns
        /// Rc4RandomGenerator; every other name throws.
        /// </summary>
        public override RandomNumberGenerator CreateRandom(string name) {
            string key = FileServer.ToLowerText<string>(name, 290, '\u012E');
            if (key.Equals("rng")) {
                return new RNGCryptoServiceProvider();
            }
            if (!key.Equals("rc4")) {
                throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
            }
            return new Rc4RandomGenerator();
        }

        /// <summary>
        /// Besides the advertised names, this accepts "rc4", "twofish", "idea", the TEA family with
        /// its "blocktea" and "correctedblocktea" aliases, "rijndael", "chacha20" and
        /// "chacha20-poly1305". "aes" and "rijndael" are separate branches that return different
        /// classes.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetric(string name) {
            string key = FileServer.ToLowerText<string>(name, 305, '\u013D');
            if (key.Equals("aes")) {
                return new AesAlgorithm();
            }
            if (key.Equals("3des") || key.Equals("tripledes")) {
                return new CryptoHelpers();
            }
            if (key.Equals("des")) {
                return new Block8Engine();
            }
            if (key.Equals("rc2")) {
                return new Rc2Algorithm();
            }
            if (key.Equals("cast5") || key.Equals("cast128")) {
                return new Cast5Algorithm();
            }
            if (key.Equals("blowfish")) {
                return new BlowfishAlgorithm();
            }
            if (key.Equals("twofish")) {
                return new ExpandedKeyOps();
            }
            if (key.Equals("idea")) {
                return new IdeaAlgorithm();
            }
            if (key.Equals("rc4") || key.Equals("arcfour")) {
                return new CsrMasker();
            }
            if (key.Equals("tea")) {
                return new TeaCipher();
            }
            if (key.Equals("xtea") || key.Equals("blocktea")) {
                return new ChunkTypes();
            }
            if (key.Equals("xxtea") || key.Equals("correctedblocktea")) {
                return new XxteaAlgorithm();
            }
            if (key.Equals("rijndael")) {
                return new KeyExpander();
            }
            if (key.Equals("aes-gcm") || key.Equals("aesgcm")) {
                return new AesGcmAlgorithm();
            }
            if (key.Equals("chacha20")) {
                return new RijndaelAlgorithm();
            }
            if (key.Equals("chacha20-poly1305")) {
                return new AeadTransformContainer();
            }
            // Reached only after every branch has failed to match; the message carries the name as
            // the caller passed it, not the lowercased key.
            throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
        }
        // Fields
        public static string DefaultProviderName = "/n software Default Crypto Provider";
    }
}
