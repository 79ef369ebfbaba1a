/*
 * Performs RSA encryption, decryption, signing and verification with big-integer arithmetic over
 * key components held in instance fields, offering PKCS #1 v1.5 and OAEP padding for encryption
 * and v1.5 DigestInfo and PSS encodings for signatures. Each public operation picks a padding,
 * builds or checks a block as long as the modulus, and passes it through ApplyPublicKey (public
 * exponent) or ApplyPrivateKey (CRT when all parts are present, else the plain private exponent).
 * ImportParameters fills the key fields and derives missing CRT values, while ExportParameters
 * first generates a KeySizeValue-bit key if none is loaded. Hashes arrive as names or
 * HashAlgorithm instances and go through ResolveHash; DigestInfo prefixes are chosen by instance
 * type or by name. The encrypt, decrypt, sign and verify paths throw while no modulus is set.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
    /// <summary>
    /// Key material lives only in the BigNumber fields below, so an instance holds one key at a
    /// time, and each import or generation replaces it.
    /// </summary>
    internal sealed class PaddedRsa : RSA
    {
        /// <summary>
        /// Picks the v1.5 signature prefix from the runtime type of the hash object, testing the
        /// types in the order written. The last byte of the returned array is later read as the
        /// hash length the signer and verifier require. Any other type throws, so SignData and
        /// VerifyData work only with these hash classes.
        /// </summary>
        private static byte[] GetDigestInfo(HashAlgorithm c)
        {
            byte[] e;
            if (c is Md5Hash2)
            {
                e = Md5Prefix;
            }
            else
            {
                if (c is Md2Hash2)
                {
                    e = Md2Prefix;
                }
                else
                {
                    if (c is Sha1Hash2)
                    {
                        e = Sha1Prefix;
                    }
                    else
                    {
                        if (c is Sha224Hash2)
                        {
                            e = Sha224Prefix;
                        }
                        else
                        {
                            if (c is Sha256Hash3)
                            {
                                e = Sha256Prefix;
                            }
                            else
                            {
                                if (c is Sha384Hash3)
                                {
                                    e = Sha384Prefix;
                                }
                                else
                                {
                                    if (c is WordHashBase)
                                    {
                                        e = Sha512Prefix;
                                    }
                                    else
                                    {
                                        if (c is Md5Sha1Hash2)
                                        {
                                            e = Md5Sha1Prefix;
                                        }
                                        else
                                        {
                                            if (c is Ripemd160Hash)
                                            {
                                                e = Ripemd160Prefix;
                                            }
                                            else
                                            {
                                                throw new CryptographicException("Unsupported hash.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Name-based counterpart of GetDigestInfo used by SignHash and VerifyHashByName. The match
        /// ignores case through ToUpper, so "sha256" becomes "SHA256" and yields Sha256Prefix; both
        /// "RIPEMD160" and "RIPEMD-160" are accepted.
        /// </summary>
        private static byte[] GetDigestInfoByName(string c)
        {
            byte[] e;
            if (c != null)
            {
                c = c.ToUpper();
            }
            // A null name falls back to the SHA1 prefix instead of throwing.
            if (c == null || c.Equals("SHA1"))
            {
                e = Sha1Prefix;
            }
            else
            {
                if (c.Equals("MD5"))
                {
                    e = Md5Prefix;
                }
                else
                {
                    if (c.Equals("MD2"))
                    {
                        e = Md2Prefix;
                    }
                    else
                    {
                        if (c.Equals("SHA256"))
                        {
                            e = Sha256Prefix;
                        }
                        else
                        {
                            if (c.Equals("SHA384"))
                            {
                                e = Sha384Prefix;
                            }
                            else
                            {
                                if (c.Equals("SHA512"))
                                {
                                    e = Sha512Prefix;
                                }
                                else
                                {
                                    if (c.Equals("SHA224"))
                                    {
                                        e = Sha224Prefix;
                                    }
                                    else
                                    {
                                        if (c.Equals("RIPEMD160") || c.Equals("RIPEMD-160"))
                                        {
                                            e = Ripemd160Prefix;
                                        }
                                        else
                                        {
                                            if (c.Equals("MD5SHA1"))
                                            {
                                                e = Md5Sha1Prefix;
                                            }
                                            else
                                            {
                                                throw new CryptographicException("Unsupported hash.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Turns a hash argument into a HashAlgorithm: strings go through
        /// CryptoHelper.CreateHashAlgorithm, while an instance is returned as the same object, so
        /// its internal state is shared with the caller. Null throws ArgumentNullException and any
        /// other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm ResolveHash(object c)
        {
            HashAlgorithm e, g;
            if (c == null)
            {
                throw new ArgumentNullException("halg");
            }
            if (c is string)
            {
                e = CryptoHelper.CreateHashAlgorithm((string)c);
            }
            else
            {
                if (c is HashAlgorithm)
                {
                    e = (HashAlgorithm)c;
                }
                else
                {
                    throw new ArgumentException("RSA requires a hash.");
                }
            }
            g = e;
            return g;
        }

        /// <summary>
        /// The parameterless form turns off the key-size check in ImportParameters.
        /// </summary>
        public PaddedRsa() : this(false)
        {
        }
        /// <summary>
        /// The modulus n; a null value here is the sign used across the class that no key is
        /// loaded.
        /// </summary>
        private BigNumber modulus = null;
        private BigNumber publicExponent = null;
        private BigNumber privateExponent = null;
        private BigNumber primeP = null;
        private BigNumber primeQ = null;
        /// <summary>
        /// Holds q⁻¹ mod p, as computed in ImportParameters and GenerateKey; ApplyPrivateKey needs
        /// it for the CRT recombination.
        /// </summary>
        private BigNumber inverseQ = null;
        /// <summary>
        /// exponentP and exponentQ hold d mod (p−1) and d mod (q−1), supplied by import or derived
        /// there from d.
        /// </summary>
        private BigNumber exponentP = null;
        private BigNumber exponentQ = null;
        /// <summary>
        /// When true, ImportParameters rejects a modulus whose bit length is outside
        /// LegalKeySizesValue.
        /// </summary>
        private bool checkKeySize = false;

        /// <summary>
        /// Legal sizes run from 384 to 4096 bits in steps of 8; the default 1024 is the size
        /// GenerateKey uses when ExportParameters finds no key.
        /// </summary>
        public PaddedRsa(bool c)
        {
            checkKeySize = c;
            LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(384, 4096, 8)
            };
            KeySizeValue = 1024;
        }

        /// <summary>
        /// Raises the input, read as an unsigned big-endian number, to the public exponent mod n
        /// and left-pads the result with zeros to KeySizeValue / 8 bytes. Example: with a 1024-bit
        /// key, a 127-byte result is copied into a 128-byte array at offset 1. Because KeySizeValue
        /// / 8 rounds down (a 1023-bit modulus gives 127), verifiers pad again with PadToLength to
        /// the full modulus byte length.
        /// </summary>
        private byte[] ApplyPublicKey(byte[] c)
        {
            BigNumber e;
            byte[] g, v, z;
            if (modulus == null || publicExponent == null)
            {
                throw new CryptographicException("RSA parameters not set (public key data missing).");
            }
            // Sign 1 makes the bytes a non-negative magnitude.
            e = new BigNumber(1, c);
            g = CryptoHelper.ToUnsignedBytes(e.ModPow(publicExponent, modulus));
            if (g.Length < KeySizeValue / 8)
            {
                v = new byte[KeySizeValue / 8];
                HashtableUtils.Copy(g, 0, v, v.Length - g.Length, g.Length);
                g = v;
            }
            z = g;
            return z;
        }

        /// <summary>
        /// Inverts the public operation. The guard passes if either d and n or the three CRT values
        /// p, q and q⁻¹ are present. The output is not left-padded and can be shorter than the
        /// modulus, so callers pad or parse it from its first non-zero byte.
        /// </summary>
        private byte[] ApplyPrivateKey(byte[] c)
        {
            BigNumber e;
            byte[] g;
            BigNumber v, z, ag, ah, ai, al;
            byte[] am, ap;
            if ((privateExponent == null || modulus == null) && (primeP == null || primeQ == null || inverseQ == null))
            {
                throw new CryptographicException("RSA parameters not set (private key data missing).");
            }
            e = new BigNumber(1, c);
            g = null;
            // CRT path, taken only when all five CRT values exist. Example with p=5, q=3, dP=3,
            // dQ=1, q⁻¹=2 and input 13: v=13³ mod 5=2, z=13¹ mod 3=1, ah=(2−1)·2 mod 5=2, result
            // 1+3·2=7, and indeed 7³=343≡13 mod 15.
            if (this.exponentP != null && exponentQ != null && primeP != null && primeQ != null && inverseQ != null)
            {
                v = e.ModPow(this.exponentP, primeP);
                z = e.ModPow(exponentQ, primeQ);
                ag = v.Subtract(z);
                ah = ag.Multiply(inverseQ).Mod(primeP);
                ai = primeQ.Multiply(ah);
                al = z.Add(ai);
                g = al.ToByteArray();
            }
            else
            {
                // Without full CRT data the slower c^d mod n is used; this needs both d and n.
                if (privateExponent != null && modulus != null)
                {
                    g = e.ModPow(privateExponent, modulus).ToByteArray();
                }
                else
                {
                    throw new CryptographicException("RSA parameters not set (private key data missing).");
                }
            }
            // Removes one leading zero byte from ToByteArray, so the caller gets the value without
            // it.
            if (g[0] == 0)
            {
                am = new byte[g.Length - 1];
                Array.Copy(g, 1, am, 0, am.Length);
                g = am;
            }
            ap = g;
            return ap;
        }

        /// <summary>
        /// OAEP decryption: c is the ciphertext, e the optional label, g the hash (name or
        /// instance) and v the mask hash name. The hash length defaults to 20 bytes when no hash is
        /// given. All padding checks are folded into one accumulator bi, so every failed check ends
        /// in the same exception.
        /// </summary>
        internal byte[] DecryptOaep(byte[] c, byte[] e, object g, string v)
        {
            int z;
            HashAlgorithm ag;
            int ah;
            byte[] ai, al;
            Pbkdf1KeyDerivation am;
            byte[] aq, au, av;
            int aw;
            byte[] az;
            int bi;
            byte[] bm, bp, ch;
            if (c == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            z = 20;
            ag = null;
            if (g != null)
            {
                ag = ResolveHash(g);
                z = CryptoHelper.GetHashSize(ag) / 8;
            }
            // Modulus length in bytes, rounded up; OAEP needs room for two hashes and two more
            // bytes. Example: a 1024-bit modulus gives 128 bytes, and a 20-byte hash needs at
            // least 42.
            ah = (modulus.BitLength() + 7) / 8;
            if (ah < 2 * z + 2)
            {
                throw new CryptographicException("RSA key too short.");
            }
            // The decrypted block is left-padded into al so that byte 0, the masked seed at 1..z
            // and the masked data block after it sit at fixed offsets.
            ai = ApplyPrivateKey(c);
            if (ai.Length > ah)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            al = new byte[ah];
            Array.Copy(ai, 0, al, ah - ai.Length, ai.Length);
            // am generates the masks from a seed and a length. If SetHashName throws, the
            // exception is caught and am keeps the hash it already had.
            am = new Pbkdf1KeyDerivation();
            if (!ByteUtils.IsNullOrEmpty(v))
            {
                try
                {
                    am.SetHashName(v);
                }
                catch (Exception)
                {
                }
            }
            // aq is the masked data block of ah − z − 1 bytes. Its mask comes from the masked
            // seed, and the seed's mask comes from aq, so the seed must be unmasked first.
            aq = new byte[ah - z - 1];
            Array.Copy(al, z + 1, aq, 0, ah - z - 1);
            au = am.GetBytes(aq, z);
            av = new byte[z];
            for (aw = 0; aw < z; aw++)
            {
                av[aw] = (byte)(al[aw + 1] ^ au[aw]);
            }
            // With the seed recovered, the data block is unmasked in place. Its layout is label
            // hash (z bytes), zero bytes, a single 1, then the message.
            az = am.GetBytes(av, aq.Length);
            for (aw = 0; aw < aq.Length; aw++)
            {
                aq[aw] ^= az[aw];
            }
            // The first block byte must be zero; it goes into the accumulator rather than being
            // tested alone.
            bi = al[0];
            bm = null;
            // Without a label, a fixed table chosen by hash length stands in for the label hash;
            // lengths other than 28, 32, 48 and 64 use the 20-byte table.
            if (e == null || e.Length <= 0)
            {
                if (z == 20)
                {
                    bm = Sha1EmptyHash;
                }
                else
                {
                    if (z == 28)
                    {
                        bm = Sha224EmptyHash;
                    }
                    else
                    {
                        if (z == 32)
                        {
                            bm = Sha256EmptyHash;
                        }
                        else
                        {
                            if (z == 48)
                            {
                                bm = Sha384EmptyHash;
                            }
                            else
                            {
                                if (z == 64)
                                {
                                    bm = Sha512EmptyHash;
                                }
                                else
                                {
                                    bm = Sha1EmptyHash;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With a label, it is hashed with the resolved algorithm, or with SHA1 when no
                // hash was given.
                if (ag != null)
                {
                    bm = ag.ComputeHash(e);
                }
                else
                {
                    bm = SHA1.Create().ComputeHash(e);
                }
            }
            // Any difference between the stored and expected label hash sets bits in bi.
            for (aw = 0; aw < z; aw++)
            {
                bi |= aq[aw] ^ bm[aw];
            }
            // Skips the zero run after the label hash. The bound stops aw at the last index of aq,
            // so the next check always reads inside the array.
            for (aw = z; aw < ah - z - 2; aw++)
            {
                if (aq[aw] != 0)
                {
                    break;
                }
            }
            // The first non-zero byte must be exactly 1. Example: ah=128, z=20, a 5-byte message:
            // aq has 107 bytes, the 1 is at index 101, and the message is bytes 102..106.
            bi |= aq[aw] ^ 1;
            if (bi != 0)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // Steps past the 1, so the returned array is only the message; it is empty when the 1
            // is the last byte.
            aw++;
            bp = new byte[aq.Length - aw];
            Array.Copy(aq, aw, bp, 0, aq.Length - aw);
            ch = bp;
            return ch;
        }

        /// <summary>
        /// v1.5 decryption: checks the block header and separator and returns the bytes after the
        /// first zero. The three padding failures share InvalidCipherTextMessage.
        /// </summary>
        internal byte[] DecryptPkcs1(byte[] c)
        {
            int e;
            byte[] g;
            int v;
            byte[] z, ag;
            if (c == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            // Eleven bytes is the smallest modulus that fits the header, at least eight padding
            // bytes and a separator.
            e = (modulus.BitLength() + 7) / 8;
            if (e < 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            g = ApplyPrivateKey(c);
            if (g.Length > e)
            {
                throw new CryptographicException("Invalid cipher text length.");
            }
            // ApplyPrivateKey's result carries no leading zero, so g[0] is the block-type byte;
            // values above 2 are rejected.
            if ((g[0] & 255) > 2)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            // Finds the first zero byte after the type byte; its index v marks the separator.
            for (v = 1; v < g.Length && g[v] != 0; v++)
            {
            }
            // The separator must come at index 9 or later, which means at least eight padding
            // bytes. Example: [02, eight non-zero bytes, 00, message] gives v=9 and passes.
            if (v < 9)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            // No zero byte at all means there is no separator, so the block is rejected.
            if (v == g.Length)
            {
                throw new CryptographicException(InvalidCipherTextMessage);
            }
            z = new byte[g.Length - v - 1];
            Array.Copy(g, v + 1, z, 0, z.Length);
            ag = z;
            return ag;
        }

        /// <summary>
        /// true selects OAEP with its defaults (20-byte hash length and a SHA1 label hash), false
        /// selects v1.5.
        /// </summary>
        public byte[] Decrypt(byte[] c, bool e)
        {
            byte[] g = DecryptWithPadding(c, e, null, null, null);
            return g;
        }

        /// <summary>
        /// g is the OAEP label, v the hash and z the mask hash name; the three are ignored on the
        /// v1.5 path.
        /// </summary>
        public byte[] DecryptWithPadding(byte[] c, bool e, byte[] g, object v, string z)
        {
            byte[] ag;
            if (e)
            {
                ag = DecryptOaep(c, g, v, z);
            }
            else
            {
                ag = DecryptPkcs1(c);
            }
            return ag;
        }

        /// <summary>
        /// Always unpads as v1.5.
        /// </summary>
        public override byte[] DecryptValue(byte[] c)
        {
            byte[] e = DecryptPkcs1(c);
            return e;
        }

        /// <summary>
        /// OAEP encryption: c is the message, e optional bytes written into the padding run, g the
        /// random source, v the label, z the hash and ag the mask hash name. The block built is
        /// 0x00 ‖ masked seed ‖ masked data block, and it is then raised to the public exponent.
        /// </summary>
        internal byte[] EncryptOaep(byte[] c, byte[] e, RandomNumberGenerator g, byte[] v, object z, string ag)
        {
            int ah;
            HashAlgorithm ai;
            int al;
            byte[] am, ap;
            int aq, au;
            Pbkdf1KeyDerivation av;
            byte[] az, bi;
            int bm;
            byte[] bp, ch, ci;
            if (c == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            ah = 20;
            ai = null;
            if (z != null)
            {
                ai = ResolveHash(z);
                ah = CryptoHelper.GetHashSize(ai) / 8;
            }
            al = (modulus.BitLength() + 7) / 8;
            // The largest message is the modulus length minus two hashes and two bytes. Example:
            // 128 − 40 − 2 = 86 bytes for a 20-byte hash.
            if (c.Length > al - 2 * ah - 2)
            {
                throw new CryptographicException("Message too long.");
            }
            // am is the data block: label hash, padding run, a 1, then the message. Example:
            // 128-byte modulus, 20-byte hash, 10-byte message: 20 + 76 + 1 + 10 = 107 bytes.
            am = new byte[al - ah - 1];
            ap = null;
            // Same label-hash selection as in DecryptOaep, so an empty label gives matching values
            // on both sides.
            if (v == null || v.Length <= 0)
            {
                if (ah == 20)
                {
                    ap = Sha1EmptyHash;
                }
                else
                {
                    if (ah == 28)
                    {
                        ap = Sha224EmptyHash;
                    }
                    else
                    {
                        if (ah == 32)
                        {
                            ap = Sha256EmptyHash;
                        }
                        else
                        {
                            if (ah == 48)
                            {
                                ap = Sha384EmptyHash;
                            }
                            else
                            {
                                if (ah == 64)
                                {
                                    ap = Sha512EmptyHash;
                                }
                                else
                                {
                                    ap = Sha1EmptyHash;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (ai != null)
                {
                    ap = ai.ComputeHash(v);
                }
                else
                {
                    ap = SHA1.Create().ComputeHash(v);
                }
            }
            aq = 0;
            Array.Copy(ap, 0, am, aq, ap.Length);
            aq += ah;
            // au is the length of the padding run between the label hash and the 1; it stays
            // zero-filled unless e supplies bytes, and the public overloads pass null.
            au = al - c.Length - 2 * ah - 2;
            if (au > 0 && e != null)
            {
                if (e.Length > au)
                {
                    Array.Copy(e, 0, am, aq, au);
                }
                else
                {
                    Array.Copy(e, 0, am, aq, e.Length);
                }
            }
            aq += au;
            // The 1 marks where the message starts; DecryptOaep looks for it after the zero run.
            am[aq++] = 1;
            Array.Copy(c, 0, am, aq, c.Length);
            av = new Pbkdf1KeyDerivation();
            if (!ByteUtils.IsNullOrEmpty(ag))
            {
                try
                {
                    av.SetHashName(ag);
                }
                catch (Exception)
                {
                }
            }
            // The random seed has hash length, and the data-block mask is derived from it.
            az = CryptoHelper.GetRandomBytes(g, ah);
            bi = av.GetBytes(az, am.Length);
            for (bm = 0; bm < am.Length; bm++)
            {
                am[bm] ^= bi[bm];
            }
            // The seed mask is derived from the already masked data block, so this step must come
            // after the loop above; DecryptOaep undoes the steps in reverse order.
            bp = av.GetBytes(am, ah);
            for (bm = 0; bm < ah; bm++)
            {
                az[bm] ^= bp[bm];
            }
            // Byte 0 stays zero so the block, read as a number, is smaller than the modulus.
            ch = new byte[al];
            Array.Copy(az, 0, ch, 1, ah);
            Array.Copy(am, 0, ch, ah + 1, am.Length);
            ci = ApplyPublicKey(ch);
            return ci;
        }

        /// <summary>
        /// v1.5 encryption: the block is 00 02, non-zero random padding, 00, message, and it is as
        /// long as the modulus.
        /// </summary>
        internal byte[] EncryptPkcs1(byte[] c, RandomNumberGenerator e)
        {
            int g;
            byte[] v;
            int z;
            byte[] ag;
            if (c == null)
            {
                throw new ArgumentNullException("rgb");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            g = (modulus.BitLength() + 7) / 8;
            // Eleven bytes of overhead cover the two header bytes, at least eight padding bytes
            // and the separator.
            if (c.Length > g - 11)
            {
                throw new CryptographicException("Message too long.");
            }
            v = new byte[g];
            v[1] = 2;
            CryptoHelper.FillRandomRange(v, 2, g - c.Length - 3);
            // Any zero produced by the random fill becomes 1, so the first zero after the header
            // is the separator at g − len − 1. Example: g=128, 20-byte message: padding at indices
            // 2..106, zero at 107, message at 108..127.
            for (z = 2; z < g - c.Length - 1; z++)
            {
                if (v[z] == 0)
                {
                    v[z] = 1;
                }
            }
            Array.Copy(c, 0, v, g - c.Length, c.Length);
            ag = ApplyPublicKey(v);
            return ag;
        }

        /// <summary>
        /// Same padding choice as Decrypt; a new RNGCryptoServiceProvider is created on each call
        /// of the overloads below.
        /// </summary>
        public byte[] Encrypt(byte[] c, bool e)
        {
            byte[] g = EncryptWithPadding(c, e, null, null, null);
            return g;
        }

        /// <summary>
        /// g is the OAEP label, v the hash and z the mask hash name; OAEP gets null for the
        /// padding-run bytes, so that run stays zero.
        /// </summary>
        public byte[] EncryptWithPadding(byte[] c, bool e, byte[] g, object v, string z)
        {
            byte[] ag;
            if (e)
            {
                ag = EncryptOaep(c, null, new RNGCryptoServiceProvider(), g, v, z);
            }
            else
            {
                ag = EncryptPkcs1(c, new RNGCryptoServiceProvider());
            }
            return ag;
        }

        /// <summary>
        /// Always pads as v1.5 with fresh randomness.
        /// </summary>
        public override byte[] EncryptValue(byte[] c)
        {
            byte[] e = EncryptPkcs1(c, new RNGCryptoServiceProvider());
            return e;
        }

        /// <summary>
        /// Exporting from an empty object triggers GenerateKey, so even a public-only export
        /// creates a full key pair of KeySizeValue bits.
        /// </summary>
        public override RSAParameters ExportParameters(bool c)
        {
            RSAParameters e, g;
            if (modulus == null)
            {
                GenerateKey();
            }
            e = new RSAParameters();
            e.Modulus = modulus.ToByteArray();
            e.Exponent = CryptoHelper.ToUnsignedBytes(publicExponent);
            if (c)
            {
                // D and the CRT parts are included only on request.
                e.P = CryptoHelper.ToUnsignedBytes(primeP);
                e.Q = CryptoHelper.ToUnsignedBytes(primeQ);
                e.DP = CryptoHelper.ToUnsignedBytes(this.exponentP);
                e.DQ = CryptoHelper.ToUnsignedBytes(exponentQ);
                e.InverseQ = CryptoHelper.ToUnsignedBytes(inverseQ);
                e.D = CryptoHelper.ToUnsignedBytes(privateExponent);
            }
            g = e;
            return g;
        }

        /// <summary>
        /// Validates and stores a key. A modulus and at least one of Exponent or D are required,
        /// and none of them may be zero. CRT values that are missing or empty are derived when
        /// their inputs exist.
        /// </summary>
        public override void ImportParameters(RSAParameters c)
        {
            BigNumber e = null;
            BigNumber g = null;
            BigNumber v = null;
            if (c.Modulus == null)
            {
                throw new CryptographicException("Missing RSA parameter: Modulus.");
            }
            e = new BigNumber(1, c.Modulus);
            if (e.Equals(BigNumber.Zero))
            {
                throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
            }
            // Either exponent alone is enough, which allows public-only or private-only keys.
            if (c.Exponent == null && c.D == null)
            {
                throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
            }
            if (c.Exponent != null)
            {
                g = new BigNumber(1, c.Exponent);
                if (g.Equals(BigNumber.Zero))
                {
                    throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
                }
            }
            if (c.D != null)
            {
                v = new BigNumber(1, c.D);
                if (v.Equals(BigNumber.Zero))
                {
                    throw new CryptographicException("Invalid RSA paramete: D cannot be zero.");
                }
            }
            // The size check runs only when the instance was created with checkKeySize true.
            if (checkKeySize && !CryptoHelper.IsValidKeySize(LegalKeySizesValue, e.BitLength()))
            {
                CryptoHelper.ThrowInvalidKeySize(LegalKeySizesValue);
            }
            // KeySizeValue follows the imported modulus, so ApplyPublicKey pads to this key's byte
            // length.
            KeySizeValue = e.BitLength();
            modulus = e;
            publicExponent = g;
            privateExponent = v;
            // CRT parts from an earlier import or generation are cleared first.
            primeP = null;
            primeQ = null;
            exponentP = null;
            exponentQ = null;
            inverseQ = null;
            if (c.P != null && c.P.Length > 0)
            {
                primeP = new BigNumber(1, c.P);
            }
            if (c.Q != null && c.Q.Length > 0)
            {
                primeQ = new BigNumber(1, c.Q);
            }
            // A missing DP is derived as D mod (P−1). Example: D=3, P=5 gives 3; with Q=3, DQ
            // becomes 3 mod 2 = 1.
            if (c.DP != null && c.DP.Length > 0)
            {
                this.exponentP = new BigNumber(1, c.DP);
            }
            else
            {
                if (privateExponent != null && primeP != null)
                {
                    this.exponentP = privateExponent.Mod(primeP.Subtract(BigNumber.One));
                }
            }
            if (c.DQ != null && c.DQ.Length > 0)
            {
                exponentQ = new BigNumber(1, c.DQ);
            }
            else
            {
                if (privateExponent != null && primeQ != null)
                {
                    exponentQ = privateExponent.Mod(primeQ.Subtract(BigNumber.One));
                }
            }
            // A missing InverseQ is Q⁻¹ mod P. Example: P=5, Q=3 gives 2, since 3·2=6≡1 mod 5.
            if (c.InverseQ != null && c.InverseQ.Length > 0)
            {
                inverseQ = new BigNumber(1, c.InverseQ);
            }
            else
            {
                if (primeP != null && primeQ != null)
                {
                    inverseQ = primeQ.ModInverse(primeP);
                }
            }
        }

        /// <summary>
        /// Builds and signs a v1.5 block 00 01 FF… 00 prefix hash, where c is the hash and e the
        /// prefix from GetDigestInfo or GetDigestInfoByName.
        /// </summary>
        private byte[] SignDigestInfo(byte[] c, byte[] e)
        {
            int g;
            byte[] v;
            int z, ag, ah, ai;
            byte[] al, am;
            if (c == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            // The prefix's last byte must equal the hash length; an empty prefix skips this check.
            if (e.Length > 0 && c.Length != e[e.Length - 1])
            {
                throw new CryptographicException("Hash size invalid.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            g = (modulus.BitLength() + 7) / 8;
            if (g < e.Length + c.Length + 11)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            v = new byte[g];
            v[1] = 1;
            // The test is by reference: only the Md5Sha1Prefix array itself selects the
            // prefix-free layout.
            if (e != Md5Sha1Prefix)
            {
                // z is where the prefix starts; FF fills 2..z−2 and z−1 stays zero as the
                // separator. Example: 128-byte modulus, the 19-byte Sha256Prefix and a 32-byte
                // hash: FF at 2..75, zero at 76, prefix at 77..95, hash at 96..127.
                z = g - e.Length - c.Length;
                for (ag = 2; ag < z - 1; ag++)
                {
                    v[ag] = byte.MaxValue;
                }
                Array.Copy(e, 0, v, z, e.Length);
                Array.Copy(c, 0, v, z + e.Length, c.Length);
            }
            else
            {
                // Without a prefix the hash takes the last bytes. Example: 128 bytes and a 36-byte
                // hash: ah=89, FF at 2..90, zero at 91, hash at 92..127.
                ah = g - c.Length - 3;
                for (ai = 2; ai < ah + 2; ai++)
                {
                    v[ai] = byte.MaxValue;
                }
                Array.Copy(c, 0, v, ah + 3, c.Length);
            }
            // The private result can be shorter than the modulus, so it is left-padded to the full
            // signature length.
            al = ApplyPrivateKey(v);
            am = this.PadToLength(al, g);
            return am;
        }

        /// <summary>
        /// Left-pads with zeros to length e; an input already that long or longer is returned
        /// unchanged.
        /// </summary>
        private byte[] PadToLength(byte[] c, int e)
        {
            byte[] g, v;
            if (c.Length < e)
            {
                g = new byte[e];
                Array.Copy(c, 0, g, e - c.Length, c.Length);
                c = g;
            }
            v = c;
            return v;
        }

        /// <summary>
        /// PSS signing: c is the hash, e the hash algorithm, g the mask hash name, v the salt
        /// length (negative means hash length) and z the salt source. The encoding uses one bit
        /// fewer than the modulus, so its value stays below n.
        /// </summary>
        private byte[] SignPss(byte[] c, object e, string g, int v, RandomNumberGenerator z)
        {
            byte[] ag, ah;
            int ai;
            byte[] al;
            if (g == null || g.Length == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (c == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            ag = EncodePss(c, e, g, modulus.BitLength() - 1, v, z);
            ah = ApplyPrivateKey(ag);
            ai = (modulus.BitLength() + 7) / 8;
            al = this.PadToLength(ah, ai);
            return al;
        }

        /// <summary>
        /// Builds the PSS encoded message for v bits: masked data block ‖ H ‖ a final marker byte.
        /// H hashes eight zero bytes, the message hash and the salt; the data block is zeros, a 1
        /// and the salt.
        /// </summary>
        private byte[] EncodePss(byte[] c, object e, string g, int v, int z, RandomNumberGenerator ag)
        {
            HashAlgorithm ah = ResolveHash(e);
            // Example: a 1024-bit modulus gives v=1023 and an encoded length of 128 bytes.
            int ai = (v + 7) / 8;
            byte[] al, am, ap;
            int aq;
            Pbkdf1KeyDerivation au;
            byte[] aw, az;
            int bi, bm;
            byte[] bp, ch;
            if (z < 0)
            {
                z = CryptoHelper.GetHashSize(ah) / 8;
            }
            // The length must hold the hash, the salt and two bytes. Example: 32-byte hash and
            // 32-byte salt need 66.
            if (ai < c.Length + z + 2)
            {
                throw new CryptographicException("RSA key too short to sign message.");
            }
            al = new byte[0];
            if (z > 0)
            {
                al = CryptoHelper.GetRandomBytes(ag, z);
            }
            am = new byte[c.Length];
            // am only serves as the output buffer that TransformBlock requires; the digest is
            // taken from ah.Hash after TransformFinalBlock.
            byte[] cm = new byte[8];
            ap = cm;
            ah.TransformBlock(ap, 0, ap.Length, am, 0);
            ah.TransformBlock(c, 0, c.Length, am, 0);
            ah.TransformFinalBlock(al, 0, al.Length);
            am = ah.Hash;
            // The data block fills everything before H and the final byte.
            aq = ai - c.Length - 1;
            au = new Pbkdf1KeyDerivation();
            try
            {
                au.SetHashName(g);
            }
            catch (Exception)
            {
            }
            aw = au.GetBytes(am, aq);
            az = new byte[aq];
            // The 1 sits just before the salt, with zeros ahead of it. Example: aq=95, salt 32:
            // zeros at 0..61, 1 at 62, salt at 63..94.
            az[aq - z - 1] = 1;
            Array.Copy(al, 0, az, aq - z, z);
            for (bi = 0; bi < aq; bi++)
            {
                az[bi] ^= aw[bi];
            }
            // Clears the unused top bits so the encoding fits in v bits. Example: a 1024-bit
            // modulus gives bm = 1023 & 7 = 7, and the mask 255 >> (8−7) = 0x7F clears the top
            // bit.
            bm = modulus.BitLength() - 1 & 7;
            if (bm > 0)
            {
                az[0] &= (byte)(255 >> 8 - bm);
            }
            bp = new byte[aq + am.Length + 1];
            Array.Copy(az, 0, bp, 0, aq);
            Array.Copy(am, 0, bp, aq, am.Length);
            // The final byte is the fixed marker that VerifyPssEncoding checks first.
            bp[bp.Length - 1] = 188;
            ch = bp;
            return ch;
        }

        /// <summary>
        /// Hashes the data and signs it as v1.5, with the prefix chosen by the hash object's type.
        /// </summary>
        public byte[] SignData(byte[] c, object e)
        {
            HashAlgorithm g = ResolveHash(e);
            byte[] v = this.SignDigestInfo(g.ComputeHash(c), GetDigestInfo(g));
            return v;
        }

        /// <summary>
        /// g selects PSS with e as the hash name, v as the mask hash name and z as the salt length;
        /// otherwise v1.5 with the prefix looked up by the name e.
        /// </summary>
        public byte[] SignHash(byte[] c, string e, bool g, string v, int z)
        {
            byte[] ag;
            if (g)
            {
                ag = SignPss(c, e, v, z, new RNGCryptoServiceProvider());
            }
            else
            {
                ag = this.SignDigestInfo(c, GetDigestInfoByName(e));
            }
            return ag;
        }

        /// <summary>
        /// The signature must be exactly as long as the modulus, or this throws rather than
        /// returning false. After the public operation the block is padded back to that length
        /// before decoding.
        /// </summary>
        private bool VerifyPss(byte[] c, object e, string g, byte[] v, int z)
        {
            int ag;
            byte[] ah;
            bool ai;
            if (c == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (v == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (g == null || g.Length == 0)
            {
                throw new ArgumentNullException("mgf1HashAlg");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            ag = (modulus.BitLength() + 7) / 8;
            if (v.Length != ag)
            {
                throw new CryptographicException("Invalid signature.");
            }
            ah = ApplyPublicKey(v);
            ai = VerifyPssEncoding(c, this.PadToLength(ah, ag), e, g, modulus.BitLength() - 1, z);
            return ai;
        }

        /// <summary>
        /// Checks a PSS encoding and returns false, not an exception, on each mismatch. c is the
        /// message hash, e the encoded block, ag the salt length (negative means hash length).
        /// </summary>
        private bool VerifyPssEncoding(byte[] c, byte[] e, object g, string v, int z, int ag)
        {
            HashAlgorithm ah = ResolveHash(g);
            int ai = c.Length;
            int al = (z + 7) / 8;
            int am, ap;
            byte[] aq, au;
            Pbkdf1KeyDerivation av;
            byte[] az, bi;
            int bm, bp;
            byte[] ch, ci, cm;
            if (ag < 0)
            {
                ag = CryptoHelper.GetHashSize(ah) / 8;
            }
            if (al < c.Length + ag + 2)
            {
                return false;
            }
            // The last byte must be the marker written by EncodePss.
            if (e[e.Length - 1] != 188)
            {
                return false;
            }
            am = modulus.BitLength() - 1 & 7;
            // 255 << am covers the bits above the allowed ones. Example: am=7 gives 0x7F80, so
            // only the top bit of e[0] is tested.
            if ((e[0] & 255 << am) != 0)
            {
                return false;
            }
            // Splits the block into the masked data block (ap bytes) and H, the next hash-length
            // bytes.
            ap = al - ai - 1;
            aq = new byte[ap];
            au = new byte[ai];
            Array.Copy(e, 0, aq, 0, aq.Length);
            Array.Copy(e, aq.Length, au, 0, ai);
            av = new Pbkdf1KeyDerivation();
            try
            {
                av.SetHashName(v);
            }
            catch (Exception)
            {
            }
            // Unmasks the data block with a mask derived from H, then clears the same top bits as
            // EncodePss.
            az = av.GetBytes(au, ap);
            bi = new byte[ap];
            for (bm = 0; bm < ap; bm++)
            {
                bi[bm] = (byte)(aq[bm] ^ az[bm]);
            }
            if (am > 0)
            {
                bi[0] &= (byte)(255 >> 8 - am);
            }
            bp = 0;
            // Skips leading zeros; the next byte must be 1. The bound keeps bp inside the block
            // even when all bytes are zero.
            while (bi[bp] == 0 && bp < ap - 1)
            {
                bp++;
            }
            if (bi[bp++] != 1)
            {
                return false;
            }
            // With a positive salt length, the bytes after the 1 must be exactly the salt.
            // Example: ap=95, the 1 at 62 makes bp=63, and 95 − 63 = 32 matches.
            if (ag > 0 && ap - bp != ag)
            {
                return false;
            }
            // The salt is taken from the end of the data block.
            ch = new byte[ag];
            Array.Copy(bi, ap - ag, ch, 0, ag);
            byte[] cu = new byte[8];
            ci = cu;
            cm = new byte[ai];
            // Initialize resets ah before H is recomputed over eight zero bytes, the hash and the
            // salt.
            ah.Initialize();
            ah.TransformBlock(ci, 0, ci.Length, cm, 0);
            ah.TransformBlock(c, 0, c.Length, cm, 0);
            ah.TransformFinalBlock(ch, 0, ch.Length);
            cm = ah.Hash;
            // H′ is compared with H byte by byte over H's length; the first difference returns
            // false.
            for (bp = 0; bp < au.Length; bp++)
            {
                if (au[bp] != cm[bp])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a v1.5 signature block against hash c and prefix e, with the same layout as
        /// SignDigestInfo. Size and key errors throw; padding mismatches return false.
        /// </summary>
        private bool VerifyDigestInfo(byte[] c, byte[] e, byte[] g, bool v)
        {
            int z;
            byte[] ag;
            int ah, ai, al;
            if (c == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (g == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            // As in signing, the prefix's last byte must equal the hash length.
            if (c.Length != e[e.Length - 1])
            {
                throw new CryptographicException("Invalid hash size.");
            }
            if (modulus == null)
            {
                throw new CryptographicException("RSA parameters not set.");
            }
            z = (modulus.BitLength() + 7) / 8;
            if (z < e.Length + c.Length + 11)
            {
                throw new CryptographicException("RSA key too short to decrypt message.");
            }
            ag = ApplyPublicKey(g);
            // The public result is left-padded to the full modulus length so the header sits at
            // bytes 0 and 1.
            ag = this.PadToLength(ag, z);
            if (ag[0] != 0 || ag[1] != 1)
            {
                return false;
            }
            // ah is the separator index for prefixed blocks; all bytes from 2 up to it must be FF.
            // Example: 128 bytes, a 19-byte prefix and a 32-byte hash give ah=76.
            ah = z - e.Length - c.Length - 1;
            for (ai = 2; ai < ah; ai++)
            {
                if (ag[ai] != 255)
                {
                    return false;
                }
            }
            if (e != Md5Sha1Prefix)
            {
                if (ag[ah++] != 0)
                {
                    return false;
                }
                for (al = 0; al < e.Length; al++)
                {
                    if (e[al] != ag[ah + al])
                    {
                        return false;
                    }
                }
                ah += e.Length;
            }
            else
            {
                // In the prefix-free layout ah falls one byte before the separator, so that byte
                // must be one more FF, followed by the zero. Example: 128 bytes and a 36-byte
                // hash: FF to 90, zero at 91, hash from 92.
                if (ag[ah++] != 255 || ag[ah++] != 0)
                {
                    return false;
                }
            }
            // The rest of the block must match the hash exactly.
            for (ai = 0; ai < c.Length; ai++)
            {
                if (ag[ah] != c[ai])
                {
                    return false;
                }
                ah++;
            }
            return true;
        }

        /// <summary>
        /// v1.5 verification of data hashed with the given algorithm.
        /// </summary>
        public bool VerifyData(byte[] c, object e, byte[] g)
        {
            bool v = VerifyDataCore(c, e, g, false, null, 0, true);
            return v;
        }

        /// <summary>
        /// Hashes the data with the resolved algorithm, then verifies as PSS (mask hash z, salt
        /// length ag) or as v1.5 with the type-based prefix. On the PSS path e is resolved again in
        /// VerifyPssEncoding, which reinitializes an instance before reusing it.
        /// </summary>
        public bool VerifyDataCore(byte[] c, object e, byte[] g, bool v, string z, int ag, bool ah)
        {
            HashAlgorithm ai = ResolveHash(e);
            bool al;
            if (v)
            {
                al = VerifyPss(ai.ComputeHash(c), e, z, g, ag);
            }
            else
            {
                al = VerifyDigestInfo(ai.ComputeHash(c), GetDigestInfo(ai), g, ah);
            }
            return al;
        }

        /// <summary>
        /// Name-based verification of an already computed hash.
        /// </summary>
        public bool VerifyHash(byte[] c, string e, byte[] g, bool v, string z, int ag)
        {
            bool ah = this.VerifyHashByName(c, e, g, v, z, ag, true);
            return ah;
        }

        /// <summary>
        /// v selects PSS with mask hash z and salt length ag; otherwise the v1.5 prefix is looked
        /// up by the name e.
        /// </summary>
        public bool VerifyHashByName(byte[] c, string e, byte[] g, bool v, string z, int ag, bool ah)
        {
            bool ai;
            if (v)
            {
                ai = VerifyPss(c, e, z, g, ag);
            }
            else
            {
                ai = VerifyDigestInfo(c, GetDigestInfoByName(e), g, ah);
            }
            return ai;
        }

        /// <summary>
        /// Fills all key fields for KeySizeValue bits with public exponent 65537, drawing values
        /// until both size conditions below hold.
        /// </summary>
        private void GenerateKey()
        {
            publicExponent = new BigNumber("65537");
            CryptoRandom c = new CryptoRandom();
            while (true)
            {
                primeP = new BigNumber(KeySizeValue / 2, 100, c);
                primeQ = new BigNumber(KeySizeValue / 2, 100, c);
                // Swapping keeps primeP ≥ primeQ, the order in which inverseQ is taken mod primeP.
                if (primeP.CompareTo(primeQ) < 0)
                {
                    BigNumber e = primeP;
                    primeP = primeQ;
                    primeQ = e;
                }
                modulus = primeP.Multiply(primeQ);
                // Two halves can yield a modulus one bit short, such as 1023 bits from two 512-bit
                // values; such pairs are drawn again.
                if (modulus.BitLength() == KeySizeValue)
                {
                    BigNumber g = primeP.Subtract(BigNumber.One);
                    BigNumber v = primeQ.Subtract(BigNumber.One);
                    BigNumber z = g.Multiply(v);
                    // d is the inverse of e mod (p−1)(q−1); the CRT exponents are inverses of e
                    // mod p−1 and q−1.
                    privateExponent = publicExponent.ModInverse(z);
                    this.exponentP = publicExponent.ModInverse(g);
                    exponentQ = publicExponent.ModInverse(v);
                    inverseQ = primeQ.ModInverse(primeP);
                    // d must also be a full KeySizeValue / 8 bytes long. Example: for 1024 bits
                    // its bit length must be 1017 to 1024.
                    if ((privateExponent.BitLength() + 7) / 8 == KeySizeValue / 8)
                    {
                        break;
                    }
                }
            }
        }

        public override string SignatureAlgorithm
        {
            get
            {
                string c = "RSA-PKCS1-KeyEx";
                return c;
            }
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
                string c = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                return c;
            }
        }

        ~PaddedRsa()
        {
            Dispose(false);
        }

        protected override void Dispose(bool c)
        {
        }
        /// <summary>
        /// Used in place of hashing an empty OAEP label when the hash length is 20 bytes, and as
        /// the fallback for lengths not listed.
        /// </summary>
        private static byte[] Sha1EmptyHash = new byte[]{
            218,
            57,
            163,
            238,
            94,
            107,
            75,
            13,
            50,
            85,
            191,
            239,
            149,
            96,
            24,
            144,
            175,
            216,
            7,
            9
        };
        private static byte[] Sha224EmptyHash = new byte[]{
            209,
            74,
            2,
            140,
            42,
            58,
            43,
            201,
            71,
            97,
            2,
            187,
            40,
            130,
            52,
            196,
            21,
            162,
            176,
            31,
            130,
            142,
            166,
            42,
            197,
            179,
            228,
            47
        };
        private static byte[] Sha256EmptyHash = new byte[]{
            227,
            176,
            196,
            66,
            152,
            252,
            28,
            20,
            154,
            251,
            244,
            200,
            153,
            111,
            185,
            36,
            39,
            174,
            65,
            228,
            100,
            155,
            147,
            76,
            164,
            149,
            153,
            27,
            120,
            82,
            184,
            85
        };
        private static byte[] Sha384EmptyHash = new byte[]{
            56,
            176,
            96,
            167,
            81,
            172,
            150,
            56,
            76,
            217,
            50,
            126,
            177,
            177,
            227,
            106,
            33,
            253,
            183,
            17,
            20,
            190,
            7,
            67,
            76,
            12,
            199,
            191,
            99,
            246,
            225,
            218,
            39,
            78,
            222,
            191,
            231,
            111,
            101,
            251,
            213,
            26,
            210,
            241,
            72,
            152,
            185,
            91
        };
        private static byte[] Sha512EmptyHash = new byte[]{
            207,
            131,
            225,
            53,
            126,
            239,
            184,
            189,
            241,
            84,
            40,
            80,
            214,
            109,
            128,
            7,
            214,
            32,
            228,
            5,
            11,
            87,
            21,
            220,
            131,
            244,
            169,
            33,
            211,
            108,
            233,
            206,
            71,
            208,
            209,
            60,
            93,
            133,
            242,
            176,
            255,
            131,
            24,
            210,
            135,
            126,
            236,
            47,
            99,
            185,
            49,
            189,
            71,
            65,
            122,
            129,
            165,
            56,
            50,
            122,
            249,
            39,
            218,
            62
        };
        /// <summary>
        /// The prefix tables are written ahead of the hash in v1.5 signature blocks, and each one's
        /// last byte sets the hash length that is required. This one is chosen for Md2Hash2 and the
        /// name "MD2".
        /// </summary>
        private static byte[] Md2Prefix = new byte[]{
            48,
            32,
            48,
            12,
            6,
            8,
            42,
            134,
            72,
            134,
            247,
            13,
            2,
            2,
            5,
            0,
            4,
            16
        };
        /// <summary>
        /// Chosen for Md5Hash2 instances and the name "MD5".
        /// </summary>
        private static byte[] Md5Prefix = new byte[]{
            48,
            32,
            48,
            12,
            6,
            8,
            42,
            134,
            72,
            134,
            247,
            13,
            2,
            5,
            5,
            0,
            4,
            16
        };
        /// <summary>
        /// Chosen for Sha1Hash2 instances, the name "SHA1" and a null name.
        /// </summary>
        private static byte[] Sha1Prefix = new byte[]{
            48,
            33,
            48,
            9,
            6,
            5,
            43,
            14,
            3,
            2,
            26,
            5,
            0,
            4,
            20
        };
        /// <summary>
        /// Chosen for Sha256Hash3 instances and the name "SHA256".
        /// </summary>
        private static byte[] Sha256Prefix = new byte[]{
            48,
            49,
            48,
            13,
            6,
            9,
            96,
            134,
            72,
            1,
            101,
            3,
            4,
            2,
            1,
            5,
            0,
            4,
            32
        };
        /// <summary>
        /// Chosen for Sha384Hash3 instances and the name "SHA384".
        /// </summary>
        private static byte[] Sha384Prefix = new byte[]{
            48,
            65,
            48,
            13,
            6,
            9,
            96,
            134,
            72,
            1,
            101,
            3,
            4,
            2,
            2,
            5,
            0,
            4,
            48
        };
        /// <summary>
        /// Chosen for WordHashBase instances and the name "SHA512".
        /// </summary>
        private static byte[] Sha512Prefix = new byte[]{
            48,
            81,
            48,
            13,
            6,
            9,
            96,
            134,
            72,
            1,
            101,
            3,
            4,
            2,
            3,
            5,
            0,
            4,
            64
        };
        /// <summary>
        /// Chosen for Sha224Hash2 instances and the name "SHA224".
        /// </summary>
        private static byte[] Sha224Prefix = new byte[]{
            48,
            45,
            48,
            13,
            6,
            9,
            96,
            134,
            72,
            1,
            101,
            3,
            4,
            2,
            4,
            5,
            0,
            4,
            28
        };
        /// <summary>
        /// Chosen for Ripemd160Hash instances and the names "RIPEMD160" and "RIPEMD-160".
        /// </summary>
        private static byte[] Ripemd160Prefix = new byte[]{
            48,
            33,
            48,
            9,
            6,
            5,
            43,
            36,
            3,
            2,
            1,
            5,
            0,
            4,
            20
        };
        /// <summary>
        /// Its single byte only sets the required hash length; no prefix bytes are written, because
        /// signing and verifying detect this array by reference.
        /// </summary>
        private static byte[] Md5Sha1Prefix = new byte[]{
            36
        };
        /// <summary>
        /// Shared by the v1.5 padding checks in DecryptPkcs1.
        /// </summary>
        private static string InvalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";
    }
}
