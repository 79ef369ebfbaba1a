/*
 * Wraps .NET cryptography behind static helpers. Thin accessors cover symmetric, asymmetric, hash
 * and KeySizes properties, and factory methods resolve algorithms by name through EZS. Signing,
 * verifying, encrypting and decrypting each pick an implementation from the runtime type of a
 * key-parameters object; the short overloads fill in defaults and funnel into Y, v, y and k. The
 * class also holds a streaming transform loop that keeps the last block back for
 * TransformFinalBlock, a candidate search over BigNumber ranges built on PrimeCandidateSieve, and
 * a small reader and writer for an ASN.1 SEQUENCE of two INTEGERs. The only shared state is the
 * static CipherNamePattern, which both symmetric factories read.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
    /// <summary>
    /// Holds only static members and keeps no instance state, so callers use the methods directly
    /// without creating an object.
    /// </summary>
    internal sealed class EZd
    {
        #region CORE - Various methods

        // Zero-fill right shift (aka. unsigned shift)
        // (see: https://msdn.microsoft.com/en-us/library/xt18et0d.aspx);
        public static int y(int value, int count)
        {
            // Casting to uint makes the shift logical, so zeros fill the high bits instead of
            // copies of the sign bit: y(-8, 1) shifts 0xFFFFFFF8 to 0x7FFFFFFC, which is
            // 2147483644. C# masks count to its low 5 bits, so a count of 32 shifts by 0.
            int o = (int)((uint)value >> count);
            return o;
        }

        public static long P(long value, int count)
        {
            // This is the 64-bit form of the same logical shift; here count is masked to its low 6
            // bits.
            long o = (long)((ulong)value >> count);
            return o;
        }

        public static void a(SymmetricAlgorithm algorithm, CipherMode mode)
        {
            algorithm.Mode = mode;
        }

        public static CipherMode y(SymmetricAlgorithm algorithm)
        {
            return algorithm.Mode;
        }

        public static void L(SymmetricAlgorithm algorithm, PaddingMode padding)
        {
            algorithm.Padding = padding;
        }

        public static PaddingMode P(SymmetricAlgorithm algorithm)
        {
            return algorithm.Padding;
        }

        public static void C(SymmetricAlgorithm algorithm, byte[] key)
        {
            // An Eug receives the key through its own Gl method. Any other SymmetricAlgorithm gets
            // the standard Key property.
            var csp = algorithm as Eug;

            if (csp != null)
                csp.Gl(key);
            else
                algorithm.Key = key;
        }

        public static byte[] a(SymmetricAlgorithm algorithm)
        {
            return algorithm.Key;
        }

        public static void m(SymmetricAlgorithm algorithm, byte[] iv)
        {
            // This mirrors the key setter: an Eug takes the IV through Gx, and other algorithms
            // take it through the IV property.
            var csp = algorithm as Eug;

            if (csp != null)
                csp.Gx(iv);
            else
                algorithm.IV = iv;
        }

        public static byte[] L(SymmetricAlgorithm algorithm)
        {
            return algorithm.IV;
        }

        #endregion
        #region CORE - Key and IV size manipulation

        public static void B(SymmetricAlgorithm algorithm, int keySize)
        {
            algorithm.KeySize = keySize;
        }

        public static int C(SymmetricAlgorithm algorithm)
        {
            return algorithm.KeySize;
        }

        public static int m(SymmetricAlgorithm algorithm)
        {
            return algorithm.BlockSize;
        }

        public static int B(SymmetricAlgorithm algorithm)
        {
            return algorithm.FeedbackSize;
        }

        #endregion
        #region CORE - asymmetric algorithm object manipulation

        public static void yx(AsymmetricAlgorithm algorithm, int keySize)
        {
            algorithm.KeySize = keySize;
        }

        public static int yx(AsymmetricAlgorithm algorithm)
        {
            return algorithm.KeySize;
        }

        public static void yy(AsymmetricAlgorithm algorithm, object parameters)
        {
            // The branches are tried in order and each casts parameters to the type its algorithm
            // expects. A parameters object of the wrong type for the matched algorithm throws
            // InvalidCastException, and an algorithm matching no branch throws
            // CryptographicException.
            if (algorithm is RSACryptoServiceProvider rsa)
                rsa.ImportParameters((RSAParameters)parameters);
            else if (algorithm is DSACryptoServiceProvider dsa)
                dsa.ImportParameters((DSAParameters)parameters);
            else if (algorithm is REL rel)
                rel.ImportParameters((RSAParameters)parameters);
            else if (algorithm is EZa dsaAlgorithm)
                dsaAlgorithm.Gn((DSAParameters)parameters);
            else if (algorithm is RkQ rkq)
                rkq.Gb((RkB)parameters);
            else if (algorithm is EZO ecdsa)
                ecdsa.Gq((EcKeyParameters)parameters);
            else
                throw new CryptographicException("Invalid asymmetric algorithm");
        }

        public static object yk(AsymmetricAlgorithm algorithm, bool includePrivate)
        {
            // The result comes back boxed as object, so callers cast it to the parameter type of
            // the algorithm they passed in. includePrivate is passed straight through to each
            // export call.
            if (algorithm is RSACryptoServiceProvider rsa)
                return rsa.ExportParameters(includePrivate);
            if (algorithm is DSACryptoServiceProvider dsa)
                return dsa.ExportParameters(includePrivate);
            if (algorithm is REL rel) return rel.ExportParameters(includePrivate);
            if (algorithm is EZa dsaAlgorithm) return dsaAlgorithm.Gp(includePrivate);
            if (algorithm is RkQ rkq) return rkq.Gj(includePrivate);
            if (algorithm is EZO ecdsa) return ecdsa.Go(includePrivate);

            throw new CryptographicException("Invalid asymmetric algorithm");
        }

        #endregion
        #region CORE - cryptographic transform manipulation

        public static int yy(ICryptoTransform transform)
        {
            return transform.OutputBlockSize;
        }

        public static int yk(ICryptoTransform transform)
        {
            return transform.InputBlockSize;
        }

        #endregion
        #region CORE - HASH algorithm manipulation

        public static int yF(HashAlgorithm algorithm)
        {
            return algorithm.HashSize;
        }

        // Return hash bit size based on the algorithm name.
        public static int ys(string name)
        {
            // Names are tested through TextByteUtil.Be in this order. A name that matches none of
            // them gives -1, so callers must check for a negative size before using it.
            if (TextByteUtil.Be(name, "sha1"))
                return 160;
            if (TextByteUtil.Be(name, "sha256"))
                return 256;
            if (TextByteUtil.Be(name, "sha224"))
                return 224;
            if (TextByteUtil.Be(name, "sha384"))
                return 384;
            if (TextByteUtil.Be(name, "sha512"))
                return 512;
            if (TextByteUtil.Be(name, "md5"))
                return 128;
            // unknown
            return -1;
        }

        public static byte[] yP(HashAlgorithm algorithm)
        {
            return algorithm.Hash;
        }

        public static void yF(KeyedHashAlgorithm algorithm, byte[] key)
        {
            algorithm.Key = key;
        }

        public static byte[] yn(KeyedHashAlgorithm algorithm)
        {
            return algorithm.Key;
        }

        #endregion

        // Split cipher into components (algorithm, block size, mode).
        private static Rjd CipherNamePattern = new Rjd("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);

        public static bool ys(string first, string second)
        {
            // The comparison is ordinal and ignores case, so "SHA256" equals "sha256".
            // String.Compare ranks null below any string and treats two nulls as equal, so
            // ys(null, null) is true.
            return String.Compare(first, second, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #region CORE - Algorithm factory methods

        public static System.Type y()
        {
            // This looks the type up by its assembly-qualified name. This overload of Type.GetType
            // returns null when the type cannot be loaded, so callers must handle a null result.
            var t = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            return t;
        }

        public static SymmetricAlgorithm yU(string name)
        {
            // Group 1 of CipherNamePattern holds only the algorithm alternative, without the key
            // size or mode suffix. Only the value r(1) takes from that match is handed to EZS, so
            // several spellings of a cipher name lead to the same lookup.
            var match = CipherNamePattern.D(name);

            if (match.i())
                return (SymmetricAlgorithm)EZS.K().GU(match.r(1));
            throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
        }

        public static SymmetricAlgorithm yP(string name, bool option)
        {
            var match = CipherNamePattern.D(name);

            if (match.i())
                return EZS.S(option).GU(match.r(1)) as SymmetricAlgorithm;
            throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
        }

        public static RandomNumberGenerator yq(string name)
        {
            // The cast and any CryptographicException from the lookup reach the caller; yt is the
            // variant that turns both into null.
            return (RandomNumberGenerator)EZS.K().Gt(name);
        }

        public static RandomNumberGenerator yt(string name)
        {
            object o = null;
            try
            {
                o = EZS.K().Gt(name);
            }
            catch (CryptographicException)
            { }

            // A failed lookup leaves o as null, and `as` also turns an object of another type into
            // null, so the caller gets either a usable generator or null.
            return o as RandomNumberGenerator;
        }

        public static HashAlgorithm yW(string name)
        {
            // The `as` cast means an unknown or mismatched name yields null. Callers such as y, P
            // and L call ComputeHash on the result directly.
            return EZS.K().GR(name) as HashAlgorithm;
        }

        public static HashAlgorithm ya(string name)
        {
            // This goes through GY instead of GR and casts directly, so a result of the wrong type
            // throws here rather than turning into null.
            return (HashAlgorithm)EZS.K().GY(name);
        }

        public static byte[] y(string name, byte[] data, int offset, int count)
        {
            // Only count bytes starting at offset are hashed, and a new algorithm instance is
            // created on every call.
            return yW(name).ComputeHash(data, offset, count);
        }

        public static byte[] yn(string name, byte[] data)
        {
            // The whole array is hashed, so data must not be null.
            return y(name, data, 0, data.Length);
        }

        public static KeyedHashAlgorithm yj(string name)
        {
            return (KeyedHashAlgorithm)EZS.K().Gk(name);
        }

        public static KeyedHashAlgorithm yU(string name, bool option)
        {
            return (KeyedHashAlgorithm)EZS.S(option).Gk(name);
        }

        public static AsymmetricAlgorithm yo(string name)
        {
            return (AsymmetricAlgorithm)EZS.K().GI(name);
        }

        #endregion
        #region CORE - Fill byte array with random data

        public static byte[] yR(int length)
        {
            var t = new byte[length];
            // The buffer is filled through the generator that yt("RNG") provides.
            EZd.y(t, 0, length);
            return t;
        }

        public static byte[] yq(RandomNumberGenerator rng, int length)
        {
            var t = new byte[length];
            EZd.P(rng, t, 0, length);
            return t;
        }

        public static void yL(byte[] data)
        {
            EZd.y(data, 0, data.Length);
        }

        public static void yt(RandomNumberGenerator rng, byte[] data)
        {
            EZd.P(rng, data, 0, data.Length);
        }

        public static void y(byte[] data, int offset, int count)
        {
            // Each call asks yt for a new generator by name before filling the range.
            EZd.P(EZd.yt("RNG"), data, offset, count);
        }

        public static void P(RandomNumberGenerator rng, byte[] data, int offset, int count)
        {
            // The count is clamped to the space left after offset: with a 10-byte array, offset 4
            // and count 20, only 6 bytes are written. The bytes are generated into a temporary
            // array of exactly that size and then copied in, because GetBytes fills an array from
            // its start.
            count = Math.Min(count, data.Length - offset);
            var t = new byte[count];
            rng.GetBytes(t);
            Array.Copy(t, 0, data, offset, count);
        }

        #endregion
        #region CORE - Compute hash

        public static byte[] P(object key, byte[] data, string hashAlgorithm)
        {
            // The data is hashed first with the named algorithm. Then the three-argument a signs
            // that digest with usePss false.
            var t = EZd.yW(hashAlgorithm);
            var s = t.ComputeHash(data);
            return EZd.a(key, s, hashAlgorithm);
        }

        #endregion
        #region CORE - Sign

        public static byte[] a(object key, byte[] hash, string hashAlgorithm)
        {
            return EZd.a(key, hash, hashAlgorithm, false);
        }

        public static byte[] a(object key, byte[] hash, string hashAlgorithm, bool usePss)
        {
            // The short form uses the hash algorithm as the MGF algorithm, -1 as the salt length,
            // rawSignature false and includeAlgorithm true.
            return EZd.Y(key, hash, hashAlgorithm, usePss, hashAlgorithm, -1, false, true);
        }

        public static byte[] T(object key, byte[] hash, string hashAlgorithm, bool usePss, string mgfAlgorithm, int saltLength, bool rawSignature)
        {
            return EZd.Y(key, hash, hashAlgorithm, usePss, mgfAlgorithm, saltLength, rawSignature, true);
        }

        /// <summary>
        /// Picks the signer from the runtime type of key: RSAParameters, DSAParameters or EcKeyParameters.
        /// Anything else throws.
        /// </summary>
        public static byte[] Y(object key, byte[] hash, string hashAlgorithm, bool usePss, string mgfAlgorithm, int saltLength, bool rawSignature, bool includeAlgorithm)
        {
            if (key is RSAParameters)
            {
                // yo("RSA") may return either a RSACryptoServiceProvider or a REL. The CSP branch
                // ignores usePss, mgfAlgorithm, saltLength and includeAlgorithm.
                var o = EZd.yo("RSA");

                if (o is RSACryptoServiceProvider q)
                {
                    q.ImportParameters((RSAParameters)key);
                    return q.SignHash(hash, hashAlgorithm);
                }

                var t = (REL)o;
                t.ImportParameters((RSAParameters)key);
                // includeAlgorithm decides between v, which also receives hashAlgorithm, and K,
                // which receives only the hash and the padding settings.
                return includeAlgorithm ? t.v(hash, hashAlgorithm, usePss, mgfAlgorithm, saltLength) : t.K(hash, usePss, mgfAlgorithm, saltLength);
            }

            if (key is DSAParameters)
            {
                var o = EZd.yo("DSA");
                if (o is DSACryptoServiceProvider q)
                {
                    q.ImportParameters((DSAParameters)key);
                    return q.SignHash(hash, hashAlgorithm);
                }

                var t = (EZa)o;
                t.Gn((DSAParameters)key);

                // K(1) is called only for raw signatures, and it must run after the key import and
                // before signing with X.
                if (rawSignature)
                    t.K(1);

                return t.X(hash, hashAlgorithm);
            }

            if (key is EcKeyParameters)
            {
                var o = yo("ECDSA");
                var t = (EZO)o;
                t.Gq((EcKeyParameters)key);

                // For raw output, E(false) is set on the signer before Fa produces the signature;
                // hashAlgorithm is not used on this path.
                if (rawSignature)
                    t.E(false);

                return t.Fa(hash);
            }

            // The message embeds key.ToString(), so an unsupported key type shows up in the
            // exception text.
            throw new CryptographicException("Cannot use \"" + key + "\" algorithm for data signing.");
        }

        public static bool L(object key, byte[] signature, byte[] data, string hashAlgorithm)
        {
            try
            {
                // Hashing happens inside the try, so a CryptographicException from either hashing
                // or verifying becomes a false result.
                var h = EZd.yW(hashAlgorithm);
                var j = h.ComputeHash(data);

                return EZd.C(key, signature, j, hashAlgorithm);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public static bool C(object key, byte[] signature, byte[] hash, string hashAlgorithm)
        {
            // These are the defaults for a plain check: no PSS, the hash algorithm reused as the
            // MGF, salt length -1 and includeAlgorithm true.
            return EZd.v(key, signature, hash, hashAlgorithm, false, hashAlgorithm, -1, true);
        }

        public static bool B(object key, byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfAlgorithm, int saltLength)
        {
            return EZd.v(key, signature, hash, hashAlgorithm, usePss, mgfAlgorithm, saltLength, true);
        }

        /// <summary>
        /// Any CryptographicException during import or checking is reported as a false result. When
        /// key is neither RSAParameters nor EcKeyParameters, it is cast to DSAParameters, and a key of any
        /// other type throws InvalidCastException.
        /// </summary>
        public static bool v(object key, byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfAlgorithm, int saltLength, bool includeAlgorithm)
        {
            try
            {
                if (key is RSAParameters)
                {
                    var o = EZd.yo("RSA");

                    if (o is RSACryptoServiceProvider q)
                    {
                        q.ImportParameters((RSAParameters)key);
                        return q.VerifyHash(hash, hashAlgorithm, signature);
                    }

                    var t = (REL)o;
                    t.ImportParameters((RSAParameters)key);
                    // Only REL receives the PSS, MGF, salt and includeAlgorithm settings; the CSP
                    // branch above checks with VerifyHash using the hash and its name alone.
                    return t.k(hash, hashAlgorithm, signature, usePss, mgfAlgorithm, saltLength, includeAlgorithm);
                }

                if (key is EcKeyParameters)
                {
                    var o = (EZO)EZd.yo("ECDSA");
                    o.Gq((EcKeyParameters)key);
                    // The EC check passes only the hash and the signature, so hashAlgorithm has no
                    // effect for EcKeyParameters.
                    return o.w(hash, signature);
                }

                {
                    var o = EZd.yo("DSA");

                    if (o is DSACryptoServiceProvider d)
                    {
                        d.ImportParameters((DSAParameters)key);
                        return d.VerifyHash(hash, hashAlgorithm, signature);
                    }

                    var t = (EZa)o;
                    t.Gn((DSAParameters)key);

                    return t.C(hash, hashAlgorithm, signature);
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        #endregion
        #region CORE - Encrypt

        public static byte[] L(object key, byte[] data, bool useOaep)
        {
            // The short form passes null for label, settings and oaepAlgorithm. Those values reach
            // only the REL path.
            return EZd.y(key, data, useOaep, null, null, null);
        }

        public static byte[] y(object key, byte[] data, bool useOaep, byte[] label, object settings, string oaepAlgorithm)
        {
            // type changes only for RSA and DSA keys, and it is used just to build the exception
            // message. Any key other than RSAParameters ends at the throw.
            var type = "UNKNOWN";

            if (key is RSAParameters)
            {
                type = "RSA";
                var o = EZd.yo(type);

                if (o is RSACryptoServiceProvider q)
                {
                    q.ImportParameters((RSAParameters)key);
                    // On a RSACryptoServiceProvider only useOaep applies; label, settings and
                    // oaepAlgorithm are not used.
                    return q.Encrypt(data, useOaep);
                }

                var t = (REL)o;
                t.ImportParameters((RSAParameters)key);
                // A REL is the only implementation that receives the OAEP label, the settings
                // object and the OAEP hash name.
                return t.N(data, useOaep, label, settings, oaepAlgorithm);
            }

            if (key is DSAParameters)
            {
                // A DSA key only changes the name in the exception message; DSA has no encryption
                // path here.
                type = "DSA";
            }

            throw new CryptographicException("Algorithm \"" + type + "\" cannot be used to for public-key data encryption.");
        }

        public static byte[] C(object key, byte[] data, bool useOaep)
        {
            // The short form passes null for label, settings and oaepAlgorithm, just as L does on
            // the encrypt side.
            return EZd.k(key, data, useOaep, null, null, null);
        }

        public static byte[] k(object key, byte[] data, bool useOaep, byte[] label, object settings, string oaepAlgorithm)
        {
            var type = "UNKNOWN";

            if (key is RSAParameters)
            {
                type = "RSA";
                var o = EZd.yo(type);

                if (o is RSACryptoServiceProvider q)
                {
                    q.ImportParameters((RSAParameters)key);
                    // On the CSP branch, useOaep must match the padding used at encryption for
                    // decryption to succeed.
                    return q.Decrypt(data, useOaep);
                }

                var t = (REL)o;
                t.ImportParameters((RSAParameters)key);
                // REL.m receives the same optional label, settings and OAEP name as REL.N on the
                // encrypt side.
                return t.m(data, useOaep, label, settings, oaepAlgorithm);
            }

            if (key is DSAParameters)
            {
                type = "DSA";
            }

            throw new CryptographicException("Algorithm \"" + type + "\" cannot be used to for public-key data decryption.");
        }

        #endregion
        #region CORE - Convert RELBigInt to byte array

        public static byte[] yI(Asn1Codec.BigNumber number)
        {
            // The byte form from ys() goes through yG, which drops at most one leading zero byte.
            return EZd.yG(number.ys());
        }

        // Remove a leading zero byte from the integer bytes.
        public static byte[] yG(byte[] value)
        {
            // Only one zero byte is removed: {0x00, 0x80, 0x01} becomes {0x80, 0x01}, {0x00, 0x00,
            // 0x05} becomes {0x00, 0x05}, and {0x00} becomes an empty array. An empty input throws
            // IndexOutOfRangeException when value[0] is read.
            if (value[0] == 0)
            {
                var t = new byte[value.Length - 1];
                Array.Copy(value, 1, t, 0, t.Length);
                value = t;
            }

            return value;
        }

        public static byte[] yh(Asn1Codec.BigNumber number)
        {
            return EZd.yC(number.ys());
        }

        // Add a leading zero byte if there's no place for the sign bit.
        public static byte[] yC(byte[] value)
        {
            // A first byte of 0x80 or more would read as negative in two's complement, so a zero
            // byte is prepended: {0x80} becomes {0x00, 0x80}, while {0x7F} is returned unchanged.
            // An empty input throws.
            if (value[0] > 127)
            {
                var t = new byte[value.Length + 1];
                Array.Copy(value, 0, t, 1, value.Length);
                t[0] = 0;
                value = t;
            }

            return value;
        }

        #endregion
        #region CORE - Verify key lengths

        public static int yd(KeySizes sizes)
        {
            return sizes.MinSize;
        }

        public static int ye(KeySizes sizes)
        {
            return sizes.MaxSize;
        }

        public static int yV(KeySizes sizes)
        {
            return sizes.SkipSize;
        }

        public static bool yW(KeySizes[] sizes, int size)
        {
            for (int i = 0; i < sizes.Length; ++i)
            {
                var t = sizes[i];

                // A size must lie within a range, and its distance from MinSize must be a multiple
                // of SkipSize. With MinSize 128, MaxSize 256 and SkipSize 64, 192 passes because
                // 64 % 64 is 0, but 160 fails on 32 % 64. A SkipSize of 0 admits only MinSize, and
                // an empty array always gives false.
                if (size >= EZd.yd(t) && size <= EZd.ye(t))
                {
                    int x = size - EZd.yd(t);
                    int skip = EZd.yV(t);

                    if (skip == 0 ? x == 0 : x % skip == 0)
                        return true;
                }
            }

            return false;
        }

        public static void ym(KeySizes[] sizes)
        {
            // Pick min and max size values from the supported key sizes (independent from skip size).
            int min = 0, max = 0, mod = 0;

            for (int i = 0; i < sizes.Length; i++)
            {
                var a = sizes[i];

                // A value of 0 marks min as unset, so the first entry always sets it; max and mod
                // use the same convention.
                if (min == 0 || EZd.yd(a) < min)
                    min = EZd.yd(a);

                if (max == 0 || EZd.ye(a) > max)
                    max = EZd.ye(a);

                // mod takes the SkipSize of the first entry whose skip is not zero. For {128–256
                // step 64} and {512 only}, the message reads "multiple of 64 bits between 128 and
                // 512".
                if (mod == 0)
                    mod = EZd.yV(a);
            }

            // The method always ends by throwing. An empty array produces a message with all three
            // values at 0.
            throw new CryptographicException("Invalid key size: must be a multiple of " + mod + " bits between " + min + " and " + max + ".");
        }

        #endregion

        #region CORE - Encrypt stream

        public static int m(ICryptoTransform transform, System.IO.Stream input, System.IO.Stream output)
        {
            // Input is processed in units of the transform's InputBlockSize. etb holds up to 1000
            // blocks per read, and ptb holds the one block kept back from the previous read.
            int bs = EZd.yk(transform);
            byte[]
                etb = new byte[bs * 1000],
                ptb = new byte[bs];

            // pending means ptb holds held bytes that have not been transformed yet. Keeping the
            // final bytes back ensures TransformFinalBlock always gets the true last block.
            bool pending = false;
            int read = 0, offset = 0, written = 0, total = 0, held = ptb.Length;

            // Each read fills etb from its front: offset is 0 at every read, as no bytes are left
            // in etb by the previous pass. A read of zero ends the loop, and the held-back block
            // goes to the final step.
            while ((read = input.Read(etb, offset, etb.Length - offset)) > 0)
            {
                int available = offset + read;
                offset = 0;

                if (pending)
                {
                    // A partial held block is topped up from the front of the new data until it
                    // reaches bs bytes. If the new read cannot fill it, the loop reads again with
                    // pending still set.
                    if (held < bs)
                    {
                        int elo = Math.Min(available, bs - held);
                        // Read etb bytes to ptb buffer
                        Array.Copy(etb, 0, ptb, held, elo);
                        available -= elo;
                        held += elo;

                        // etb empty - read more bytes from input stream
                        if (available == 0)
                            continue;

                        offset = elo;
                    }

                    // Write to output stream, read next block
                    written = transform.TransformBlock(ptb, 0, held, ptb, 0);
                    output.Write(ptb, 0, written);
                    total += written;
                    pending = false;
                }

                // Find remaining data within current block
                held = available % bs;

                if (held == 0)
                    held = Math.Min(available, ptb.Length);

                Array.Copy(etb, offset + available - held, ptb, 0, held);
                available -= held;

                pending = true;

                // Write all etb data to output stream
                written = available > 0 ? transform.TransformBlock(etb, offset, available, etb, 0) : 0;
                output.Write(etb, 0, written);
                total += written;

                // TransformBlock consumes all it is given, so the next read starts at the front
                offset = 0;
            }

            if (pending)
            {
                // force last block (not in-place)
                var etb1 = transform.TransformFinalBlock(ptb, 0, held);
                output.Write(etb1, 0, etb1.Length);
                total += etb1.Length;
            }

            // total is the number of bytes written to output, not the number read.
            return total;
        }

        #endregion

        #region CORE - Generate RSA

        /// <summary>
        /// Returns a value in [lower, upper] built from baseValue and exponent, or null. When the
        /// direct result of g is not gdi it is range-checked and returned as is. Otherwise the
        /// method steps through candidates from PrimeCandidateSieve and returns the first one that passes vP(20).
        /// </summary>
        private static Asn1Codec.BigNumber SearchCandidate(Asn1Codec.BigNumber lower, Asn1Codec.BigNumber upper, Asn1Codec.BigNumber baseValue, Asn1Codec.BigNumber exponent)
        {
            // The non-gdi result of g is checked against both ends of the range, and null is
            // returned if either vh test is positive.
            var x = baseValue.g(exponent);

            if (!x.Equals(Asn1Codec.BigNumber.gdi))
            {
                if (lower.vh(x) > 0 || x.vh(upper) > 0)
                    return null;
                return x;
            }

            var t2 = Asn1Codec.BigNumber.v(2L);

            // When vn(0) holds, the search restarts once with a base rebuilt from gdi and
            // baseValue and with the exponent passed through P(t2).
            if (exponent.vn(0))
                return SearchCandidate(lower, upper, Asn1Codec.BigNumber.gdi.L(baseValue).u(t2).P(exponent).T(baseValue), exponent.P(t2));

            lower = baseValue.L(lower).u(exponent).T(lower);

            // A vh result of 1 means there is nothing left to search, so the method gives up
            // before building the sieve.
            if (lower.vh(upper) == 1)
                return null;

            var ju = new PrimeCandidateSieve(lower, upper, exponent);
            lower = ju.P();

            // Candidates are drawn from the sieve in order until one passes vP(20) or P() returns
            // null.
            while (lower != null)
            {
                if (lower.vP(20))
                    return lower;
                lower = ju.P();
            }

            return null;
        }

        public static Asn1Codec.BigNumber y(Asn1Codec.BigNumber lower, Asn1Codec.BigNumber upper, Asn1Codec.BigNumber baseValue, Asn1Codec.BigNumber exponent, System.Random random)
        {
            int attempt = 0;

            while (true)
            {
                // attempt keeps rising past 16, so this full-range search runs at most once per
                // call. It returns n only when a second search starting from n finds nothing;
                // otherwise the random attempts continue.
                if (++attempt == 16)
                {
                    var n = SearchCandidate(lower, upper, baseValue, exponent);

                    if (n == null)
                        return null;

                    if (SearchCandidate(n, upper, baseValue, exponent) == null)
                        return n;
                }

                var u = upper.L(lower);
                Asn1Codec.BigNumber value;
                do
                {
                    // The draw uses u.yk() with the caller's Random, and it repeats until vh
                    // against u is no longer positive.
                    value = new Asn1Codec.BigNumber(u.yk(), random);
                } while (value.vh(u) > 0);

                value = value.T(lower);
                var r = value.T(exponent.P(Asn1Codec.BigNumber.v((long)upper.yk())));

                // The upper bound of each search window is capped at upper, so a window never
                // reaches beyond the caller's range.
                if (r.vh(upper) > 0)
                    r = upper;

                value = SearchCandidate(value, r, baseValue, exponent);
                if (value != null)
                    return value;
            }
        }

        #endregion

        #region CORE - decode integer pair

        public static bool ya(byte[] data, EuB result)
        {
            // A null array is treated as length 0 and fails the size check below.
            int length = data == null ? 0 : data.Length;

            if (length < 6) // minimum set: asn-sequence, length, asn-integer, length, first-digit, second-digit
                return false;

            int i = 0, rl;

            if (data[i++] != 0x30) // asn sequence signature
                return false;

            int rv = data[i++] & 0xFF; // length

            // In the long form, the low 7 bits give the number of length octets that follow,
            // limited here to 4. Each octet is shifted in big-endian order.
            if ((rv & 0x80) > 0)
            { // large length
                rv &= 0x7f; // drop msb to get byte count

                if (rv > 4)
                    return false;

                rl = 0; // enough room for 4 octets

                while (rv-- > 0)
                {
                    if (i >= length)
                        return false; // still more octets to read?

                    rl = (rl << 8) | (data[i++] & 0xFF);
                }
            }
            else
            { // small or exact size
                rl = rv;
            }

            // The declared SEQUENCE length only has to fit inside data; the INTEGER fields are
            // then checked against the array length.
            if (i + rl > length)
                return false;

            if (data[i++] != 0x02) // asn integer signature
                return false;

            // Each INTEGER length is read from a single byte in short form.
            rv = data[i++] & 0xFF; // length

            if (i + rv > length)
                return false;

            // The INTEGER bytes are copied as given, with any leading zero kept. For 30 06 02 01
            // 05 02 01 07, y becomes {05} and D becomes {07}.
            result.y = new byte[rv];
            Array.Copy(data, i, result.y, 0, rv);
            i += rv;

            // i is checked before the second tag is read, because the first INTEGER may end
            // exactly at the end of the data.
            if (i >= length || data[i++] != 0x02) // asn integer signature
                return false;

            rv = data[i++] & 0xFF; // length

            if (i + rv > length)
                return false;

            result.D = new byte[rv];
            Array.Copy(data, i, result.D, 0, rv);

            return true;
        }

        #endregion

        #region CORE - asn helpers

        public static byte[] yB(byte[] value)
        {
            var t = value;
            int length = value.Length;

            // A multi-byte value with its top bit set gets a zero byte in front, since the new
            // array starts zeroed. {0x90, 0x01} becomes {0x00, 0x90, 0x01}.
            if (length > 1 && (value[0] & 0xFF) >= 0x80)
            {
                t = new byte[length + 1];
                Array.Copy(value, 0, t, 1, length);

                return t;
            }

            // A single redundant leading zero is dropped when the next byte is below 0x80. {0x00,
            // 0x12, 0x34} becomes {0x12, 0x34}, while two-byte inputs are left as they are.
            if (length > 2 && value[0] == 0 && (value[1] & 0xFF) < 0x80)
            {
                t = new byte[length - 1];
                Array.Copy(value, 1, t, 0, t.Length);
            }

            return t;
        }

        public static byte[] yj(byte[] first, byte[] second)
        {
            int i = 0;
            first = EZd.yB(first);
            second = EZd.yB(second);

            // The SEQUENCE content is both INTEGER bodies plus 4 bytes for their two tags and two
            // length bytes. Two 2-byte values give 8, so the result is 10 bytes: 30 08 02 02 .. ..
            // 02 02 .. ..
            int length = first.Length + second.Length + 4;
            byte[] encoded = new byte[length + ((length & 0x80) > 0 ? 3 : 2)];

            // When bit 0x80 of the content length is set, the length is written in long form with
            // a 0x81 prefix, which adds one byte. Two 64-byte values give 132, encoded as 30 81
            // 84.
            if ((length & 0x80) > 0)
            {
                encoded[i++] = 0x30;
                encoded[i++] = 0x81;
            }
            else
            {
                encoded[i++] = 0x30;
            }

            encoded[i++] = (byte)(length & 0xFF);
            encoded[i++] = 0x02;
            // Each INTEGER length is written as a single short-form byte.
            encoded[i++] = (byte)(first.Length & 0xFF);
            Array.Copy(first, 0, encoded, i, first.Length);
            i += first.Length;
            encoded[i++] = 0x02;
            encoded[i++] = (byte)(second.Length & 0xFF);
            Array.Copy(second, 0, encoded, i, second.Length);

            return encoded;
        }

        #endregion
    }
} // kwo170n
