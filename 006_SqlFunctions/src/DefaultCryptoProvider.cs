/*
 * Supplies the built-in algorithms behind the default provider. The constructor fills five name
 * lists that the Get...Names methods return, and each Create method lowercases the requested name,
 * matches it against fixed strings and returns a new instance of the mapped class, throwing
 * CryptographicException for anything unknown. The lists and the Create methods are kept
 * separately: accepted names such as sha-1, twofish, idea, tea and chacha20 do not appear in the
 * lists, and a name added to a list still needs a branch in the matching Create method.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class DefaultCryptoProvider : CryptoProvider
    {
        /// <summary>
        /// List entries are all lowercase, the same form the Create methods compare against after
        /// ToLower.
        /// </summary>
        public DefaultCryptoProvider()
        {
            this.asymmetricNames.Add("rsa");
            this.asymmetricNames.Add("dsa");
            this.asymmetricNames.Add("elgamal");
            this.asymmetricNames.Add("ecc");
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
            this.randomNames.Add("rng");
            this.randomNames.Add("rc4");
            this.symmetricNames.Add("aes");
            this.symmetricNames.Add("aesgcm");
            this.symmetricNames.Add("3des");
            this.symmetricNames.Add("tripledes");
            this.symmetricNames.Add("des");
            this.symmetricNames.Add("cast5");
            this.symmetricNames.Add("cast128");
            this.symmetricNames.Add("blowfish");
            this.symmetricNames.Add("arcfour");
            this.symmetricNames.Add("rc2");
        }
        /// <summary>
        /// This is the same text CryptoProvider.SetDefaultProvider compares names against when
        /// choosing this class.
        /// </summary>
        public override string GetProviderName()
        {
            string result = "/n software Default Crypto Provider";
            return result;
        }
        /// <summary>
        /// Returns the instance's own list rather than a copy, so any change a caller makes shows
        /// up in later calls on this provider.
        /// </summary>
        public override IList GetAsymmetricAlgorithmNames()
        {
            IList result = this.asymmetricNames;
            return result;
        }
        public override IList GetHashAlgorithmNames()
        {
            IList result = this.hashNames;
            return result;
        }
        /// <summary>
        /// The default hash names are the full hash list here.
        /// </summary>
        public override IList GetDefaultHashNames()
        {
            IList result = this.GetHashAlgorithmNames();
            return result;
        }
        public override IList GetKeyedHashAlgorithmNames()
        {
            IList result = this.keyedHashNames;
            return result;
        }
        public override IList GetRandomGeneratorNames()
        {
            IList result = this.randomNames;
            return result;
        }
        public override IList GetSymmetricAlgorithmNames()
        {
            IList result = this.symmetricNames;
            return result;
        }
        /// <summary>
        /// name must not be null, since ToLower is called on it; the error message carries the
        /// original spelling, not the lowered one.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
        {
            string lowerName = name.ToLower();
            AsymmetricAlgorithm result;
            if (lowerName.Equals("rsa"))
            {
                result = new RsaAlgorithm();
            }
            else if (lowerName.Equals("dsa"))
            {
                result = new DsaSignatureAlgorithm();
            }
            else if (lowerName.Equals("elgamal"))
            {
                result = new ElGamalAlgorithm();
            }
            else if (lowerName.Equals("ecc"))
            {
                result = new CngEcdsaAlgorithm();
            }
            else
            {
                throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
            }
            return result;
        }
        /// <summary>
        /// Many algorithms accept two spellings, with and without a hyphen or underscore, and sha1
        /// or sha-1 both give DefaultHashAlgorithm. Names beyond the advertised list are accepted
        /// too, such as the SHA-512 truncations, ripemd160 and the sha3 variants.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithm(string name)
        {
            string lowerName = name.ToLower();
            HashAlgorithm result;
            if (lowerName.Equals("sha1") || lowerName.Equals("sha-1"))
            {
                result = new DefaultHashAlgorithm();
            }
            else if (lowerName.Equals("md2"))
            {
                result = new Md2Hash();
            }
            else if (lowerName.Equals("md4"))
            {
                result = new Md4Hash();
            }
            else if (lowerName.Equals("md5"))
            {
                result = new Md5Hash();
            }
            else if (lowerName.Equals("md5sha1"))
            {
                result = new Md5Sha1Hash();
            }
            else if (lowerName.Equals("sha224") || lowerName.Equals("sha-224"))
            {
                result = new Sha224Hash();
            }
            else if (lowerName.Equals("sha256") || lowerName.Equals("sha-256"))
            {
                result = new Sha256Hash();
            }
            else if (lowerName.Equals("sha384") || lowerName.Equals("sha-384"))
            {
                result = new Sha384Hash();
            }
            else if (lowerName.Equals("sha512") || lowerName.Equals("sha-512"))
            {
                result = new Sha512Hash();
            }
            else if (lowerName.Equals("sha512/224") || lowerName.Equals("sha-512/224"))
            {
                // The slash is part of the name, so sha512/224 and sha-512/224 are both matched
                // literally.
                result = new Sha512_224Hash();
            }
            else if (lowerName.Equals("sha512/256") || lowerName.Equals("sha-512/256"))
            {
                result = new Sha512_256Hash();
            }
            else if (lowerName.Equals("ripemd160") || lowerName.Equals("ripemd-160") || lowerName.Equals("md160"))
            {
                // md160 is accepted as a third spelling for the same class.
                result = new RipeMd160Hash();
            }
            else if (lowerName.Equals("sha3_224") || lowerName.Equals("sha3-224"))
            {
                result = new Sha3_224Hash();
            }
            else if (lowerName.Equals("sha3_256") || lowerName.Equals("sha3-256"))
            {
                result = new Sha3_256Hash();
            }
            else if (lowerName.Equals("sha3_384") || lowerName.Equals("sha3-384"))
            {
                result = new Sha3_384Hash();
            }
            else if (lowerName.Equals("sha3_512") || lowerName.Equals("sha3-512"))
            {
                result = new Sha3_512Hash();
            }
            else
            {
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            }
            return result;
        }
        /// <summary>
        /// Behaves exactly as CreateHashAlgorithm in this provider, so unsupported names still
        /// throw instead of falling back.
        /// </summary>
        public override HashAlgorithm CreateHashAlgorithmOrDefault(string name)
        {
            HashAlgorithm result = this.CreateHashAlgorithm(name);
            return result;
        }
        /// <summary>
        /// Only the seven names listed in the constructor are accepted, each without hyphens, so
        /// hmac-sha1 throws.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
        {
            string lowerName = name.ToLower();
            KeyedHashAlgorithm result;
            if (lowerName.Equals("hmacsha1"))
            {
                result = new HmacSha1();
            }
            else if (lowerName.Equals("hmacmd5"))
            {
                result = new HmacMd5();
            }
            else if (lowerName.Equals("hmacsha256"))
            {
                result = new HmacSha256();
            }
            else if (lowerName.Equals("hmacsha224"))
            {
                result = new HmacSha224();
            }
            else if (lowerName.Equals("hmacsha384"))
            {
                result = new HmacSha384();
            }
            else if (lowerName.Equals("hmacsha512"))
            {
                result = new HmacSha512();
            }
            else if (lowerName.Equals("hmacripemd160"))
            {
                result = new HmacRipeMd160();
            }
            else
            {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            return result;
        }
        /// <summary>
        /// rng returns the platform RNGCryptoServiceProvider, which CryptoUtil.FillRandomBytes
        /// reaches by passing RNG; rc4 returns Rc4KeyStream.
        /// </summary>
        public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            string lowerName = name.ToLower();
            RandomNumberGenerator result;
            if (lowerName.Equals("rng"))
            {
                result = new RNGCryptoServiceProvider();
            }
            else if (lowerName.Equals("rc4"))
            {
                result = new Rc4KeyStream();
            }
            else
            {
                throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
            }
            return result;
        }
        /// <summary>
        /// Each call builds a new instance. rc4 and arcfour both map to KeystreamXor, and aes-gcm
        /// or aesgcm both map to GcmCore.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
        {
            // The lowered name is compared with ordinal Equals against each literal in turn, and
            // the first match wins.
            string lowerName = name.ToLower();
            SymmetricAlgorithm result;
            if (lowerName.Equals("aes"))
            {
                result = new AesCipher();
            }
            else if (lowerName.Equals("3des") || lowerName.Equals("tripledes"))
            {
                result = new TripleDesCipher();
            }
            else if (lowerName.Equals("des"))
            {
                result = new DesCipher();
            }
            else if (lowerName.Equals("rc2"))
            {
                result = new Rc2Cipher();
            }
            else if (lowerName.Equals("cast5") || lowerName.Equals("cast128"))
            {
                result = new Cast5Cipher();
            }
            else if (lowerName.Equals("blowfish"))
            {
                result = new BlowfishCipher();
            }
            else if (lowerName.Equals("twofish"))
            {
                result = new TwofishCipher();
            }
            else if (lowerName.Equals("idea"))
            {
                result = new IdeaCipher();
            }
            else if (lowerName.Equals("rc4") || lowerName.Equals("arcfour"))
            {
                // rc4 names a random generator in CreateRandomNumberGenerator but a cipher here,
                // so the two methods return different classes for it.
                result = new KeystreamXor();
            }
            else if (lowerName.Equals("tea"))
            {
                result = new TeaCipher();
            }
            else if (lowerName.Equals("xtea") || lowerName.Equals("blocktea"))
            {
                // blocktea is another spelling for XteaCipher, and correctedblocktea below is
                // another spelling for XxteaCipher.
                result = new XteaCipher();
            }
            else if (lowerName.Equals("xxtea") || lowerName.Equals("correctedblocktea"))
            {
                result = new XxteaCipher();
            }
            else if (lowerName.Equals("rijndael"))
            {
                // rijndael gets its own class, RijndaelCipher, separate from the AesCipher used
                // for aes.
                result = new RijndaelCipher();
            }
            else if (lowerName.Equals("aes-gcm") || lowerName.Equals("aesgcm"))
            {
                result = new GcmCore();
            }
            else if (lowerName.Equals("chacha20"))
            {
                // ChaCha20Engine inherits ChaCha20Cipher, so the caller gets the 256-bit key and
                // 512-bit block settings along with its encryptor and decryptor factories.
                result = new ChaCha20Engine();
            }
            else
            {
                throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
            }
            return result;
        }

        /// <summary>
        /// Filled once by the constructor; the Get...Names methods hand these lists out directly.
        /// </summary>
        private IList asymmetricNames = new ObjectList();

        private IList hashNames = new ObjectList();

        private IList keyedHashNames = new ObjectList();

        private IList randomNames = new ObjectList();

        /// <summary>
        /// chacha20, twofish, idea and the tea family can be created but are absent from this list.
        /// </summary>
        private IList symmetricNames = new ObjectList();
    }
}
