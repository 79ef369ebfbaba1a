/*
 * Gathers static helpers around the platform's System.Security.Cryptography types. They read and
 * set algorithm properties, create algorithms through CryptoProviderBase2, fill buffers with
 * random bytes, sign, verify, encrypt and decrypt with raw key parameters, check key sizes, stream
 * data through an ICryptoTransform, search for primes and encode or read a two-INTEGER DER
 * sequence. The sign, verify, encrypt and decrypt paths branch on the runtime type of the
 * key-parameter object, create a fresh algorithm by name, import the key and then act. Their
 * shortest overloads forward to a Core method with default arguments. The only shared state is the
 * static algorithmNamePattern, used by both symmetric factories. EncodeDerIntegers writes the
 * sequence shape that TryReadDerIntegers reads back into a KeyMaterial.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Holds only static members and one static field; the empty public constructor at the end adds
    /// no instance state.
    /// </summary>
    internal sealed class CryptoHelper
    {
        /// <summary>
        /// Casting to uint makes &gt;&gt; a logical shift that fills with zeros from the left: -8
        /// (0xFFFFFFF8) shifted by 1 gives 0x7FFFFFFC, 2147483644, where a signed shift would give
        /// -4.
        /// </summary>
        public static int ShiftRightUnsigned(int value, int shift)
        {
            return (int)((uint)value >> shift);
        }

        /// <summary>
        /// The 64-bit counterpart works through ulong: -1 shifted by 60 leaves only the low four
        /// bits set, giving 15.
        /// </summary>
        public static long ShiftRightUnsignedLong(long value, int shift)
        {
            return (long)((ulong)value >> shift);
        }

        /// <summary>
        /// From here to GetFeedbackSize, each property goes through a separate generic helper; the
        /// trailing numeric and character arguments are only passed through to those helpers.
        /// </summary>
        public static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode)
        {
            AggregateFunction.ApplyCipherMode<SymmetricAlgorithm>(algorithm, mode, 143, 234);
        }

        public static CipherMode GetCipherMode(SymmetricAlgorithm algorithm)
        {
            return MelmeTro.OdataOps.ExecuteOData.GetCipherMode<SymmetricAlgorithm>(algorithm, 645, 'ʟ');
        }

        public static void SetPadding(SymmetricAlgorithm algorithm, PaddingMode padding)
        {
            DsaParametersKey2.ConfigurePadding<SymmetricAlgorithm>(algorithm, padding, 'ƞ', 508);
        }

        public static PaddingMode GetPadding(SymmetricAlgorithm algorithm)
        {
            return MelmeTro.includes.preventCSRF_mirorel.GetPaddingMode<SymmetricAlgorithm>(algorithm, 156, 244);
        }

        public static void SetInitializationVector(SymmetricAlgorithm algorithm, byte[] iv)
        {
            // The library's own SymmetricCipherBase takes the IV directly through SetIVBytes and
            // returns early; every other SymmetricAlgorithm goes through the generic helper below.
            if (algorithm is SymmetricCipherBase)
            {
                ((SymmetricCipherBase)algorithm).SetIVBytes(iv);
                return;
            }
            MelmeTro.src.createResources_mirorel.Y<SymmetricAlgorithm>(algorithm, iv, 481, 451);
        }

        public static byte[] GetInitializationVector(SymmetricAlgorithm algorithm)
        {
            // Shares SymmetricKeyField.GetCipherParameter with GetKey; only the trailing arguments
            // differ between the two calls.
            return SymmetricKeyField.GetCipherParameter<SymmetricAlgorithm>(algorithm, 344, 359);
        }

        public static void SetKey(SymmetricAlgorithm algorithm, byte[] key)
        {
            // As with the IV, SymmetricCipherBase instances take the key through SetKeyBytes, and
            // all other algorithms use the generic helper.
            if (algorithm is SymmetricCipherBase)
            {
                ((SymmetricCipherBase)algorithm).SetKeyBytes(key);
                return;
            }
            Rc2CipherHelper.SetKey<SymmetricAlgorithm>(algorithm, key, 'Ǟ', 389);
        }

        public static byte[] GetKey(SymmetricAlgorithm algorithm)
        {
            return SymmetricKeyField.GetCipherParameter<SymmetricAlgorithm>(algorithm, 1021, 957);
        }

        public static void SetBlockSize(SymmetricAlgorithm algorithm, int size)
        {
            MelmeTro.Formatters.patindex.SetKeySize<SymmetricAlgorithm>(algorithm, size, 5, '\u001D');
        }

        public static int GetBlockSize(SymmetricAlgorithm algorithm)
        {
            return CipherParametersCodec.GetKeySize<SymmetricAlgorithm>(algorithm, 846, '͆');
        }

        public static int GetKeySize(SymmetricAlgorithm algorithm)
        {
            return IntSizeReader.y<SymmetricAlgorithm>(algorithm, 828, 895);
        }

        public static int GetFeedbackSize(SymmetricAlgorithm algorithm)
        {
            return FeedbackSizeCodec.GetFeedbackSize<SymmetricAlgorithm>(algorithm, 333, 263);
        }

        public static void SetAsymmetricKeySize(AsymmetricAlgorithm algorithm, int size)
        {
            MelmeTro.includes.config_rst.SetKeySize<AsymmetricAlgorithm>(algorithm, size, '̲', 804);
        }

        public static int GetAsymmetricKeySize(AsymmetricAlgorithm algorithm)
        {
            return MelmeTro.help.odata.pg_serveriisconfigmft_rst.GetKeySize<AsymmetricAlgorithm>(algorithm, 858, 858);
        }

        /// <summary>
        /// Dispatches on the runtime type of algorithm, and parameters must be the matching
        /// structure (RSAParameters, DSAParameters, ElGamalParameters or EccParameters), or the
        /// cast throws InvalidCastException. Platform providers and library types use different
        /// import paths, and any type outside the six handled here ends in CryptographicException.
        /// </summary>
        public static void ImportParameters(AsymmetricAlgorithm algorithm, object parameters)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>((RSACryptoServiceProvider)algorithm, (RSAParameters)parameters, 841, 865);
                return;
            }
            if (algorithm is DSACryptoServiceProvider)
            {
                MessageChannel.ImportDsaKey<DSA>((DSACryptoServiceProvider)algorithm, (DSAParameters)parameters, 'U', 25);
                return;
            }
            if (algorithm is CustomRsa)
            {
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>((CustomRsa)algorithm, (RSAParameters)parameters, 276, 316);
                return;
            }
            if (algorithm is ManagedDsa)
            {
                ((ManagedDsa)algorithm).ImportParameters((DSAParameters)parameters);
                return;
            }
            if (algorithm is ElGamalKeyAlgorithm)
            {
                ((ElGamalKeyAlgorithm)algorithm).ImportKeyParts((ElGamalParameters)parameters);
                return;
            }
            if (algorithm is CryptoEngine)
            {
                ((CryptoEngine)algorithm).ImportCurveParameters((EccParameters)parameters);
                return;
            }
            throw new CryptographicException("Invalid asymmetric algorithm");
        }

        /// <summary>
        /// Mirrors ImportParameters type for type. The result is returned as object, so callers
        /// must cast it to the parameter structure that the given algorithm produces.
        /// </summary>
        public static object ExportParameters(AsymmetricAlgorithm algorithm, bool includePrivate)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                return StreamSink.ExportRsaParameters<RSA>((RSACryptoServiceProvider)algorithm, includePrivate, '\u0085', 'µ');
            }
            if (algorithm is DSACryptoServiceProvider)
            {
                return MelmeTro.help.odata.pg_RSBbreak_rst.ExportDsaParameters<DSA>((DSACryptoServiceProvider)algorithm, includePrivate, 691, 660);
            }
            if (algorithm is CustomRsa)
            {
                return StreamSink.ExportRsaParameters<RSA>((CustomRsa)algorithm, includePrivate, 'ɪ', 'ɚ');
            }
            if (algorithm is ManagedDsa)
            {
                return ((ManagedDsa)algorithm).ExportParameters(includePrivate);
            }
            if (algorithm is ElGamalKeyAlgorithm)
            {
                return ((ElGamalKeyAlgorithm)algorithm).ExportKeyParts(includePrivate);
            }
            if (algorithm is CryptoEngine)
            {
                return ((CryptoEngine)algorithm).ExportCurveParameters(includePrivate);
            }
            throw new CryptographicException("Invalid asymmetric algorithm");
        }

        /// <summary>
        /// Both block sizes are read straight off the transform; TransformStream sizes its buffers
        /// from the input block size.
        /// </summary>
        public static int GetOutputBlockSize(ICryptoTransform transform)
        {
            return transform.OutputBlockSize;
        }

        public static int GetInputBlockSize(ICryptoTransform transform)
        {
            return transform.InputBlockSize;
        }

        public static int GetHashSize(HashAlgorithm algorithm)
        {
            return HeaderField.GetHashSize<HashAlgorithm>(algorithm, 970, 988);
        }

        /// <summary>
        /// Maps a listed hash name to its digest length in bits, from 128 for md5 to 512 for
        /// sha512. Any name not in the list yields -1 rather than an exception, so callers must
        /// test for it.
        /// </summary>
        public static int GetHashBitLength(string hashName)
        {
            if (BufferHelper.EqualsOrdinal(hashName, "sha1"))
            {
                return 160;
            }
            if (BufferHelper.EqualsOrdinal(hashName, "sha256"))
            {
                return 256;
            }
            if (BufferHelper.EqualsOrdinal(hashName, "sha224"))
            {
                return 224;
            }
            if (BufferHelper.EqualsOrdinal(hashName, "sha384"))
            {
                return 384;
            }
            if (BufferHelper.EqualsOrdinal(hashName, "sha512"))
            {
                return 512;
            }
            if (BufferHelper.EqualsOrdinal(hashName, "md5"))
            {
                return 128;
            }
            return -1;
        }

        public static byte[] GetHashValue(HashAlgorithm algorithm)
        {
            return CacheEntry3.ComputeHash<HashAlgorithm>(algorithm, 'ɐ', 563);
        }

        public static void SetHmacKey(KeyedHashAlgorithm algorithm, byte[] key)
        {
            TraceSession.ApplyKey<KeyedHashAlgorithm>(algorithm, key, 'ƴ', 489);
        }

        public static byte[] GetHmacKey(KeyedHashAlgorithm algorithm)
        {
            // The helper's result is cast with as, so anything other than a byte array comes back
            // as null.
            return ArrayListEnumerator.DeriveKeyBytes<KeyedHashAlgorithm>(algorithm, 546, 620) as byte[];
        }

        public static bool NamesEqual(string first, string second)
        {
            // Uses an ordinal, case-insensitive comparison in which a result of zero means equal,
            // so "SHA256" and "sha256" match.
            return TableNameRewriter.CompareStrings<string, string>(first, second, StringComparison.OrdinalIgnoreCase, 228, 229) == 0;
        }

        /// <summary>
        /// Names AesCryptoServiceProvider in System.Core by its full assembly-qualified string and
        /// hands that string to a helper rather than referencing the type directly.
        /// </summary>
        public static Type GetAesProviderType()
        {
            return MelmeTro.BeldeVio.ReadItem.Y<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 318, 'ŉ');
        }

        /// <summary>
        /// The name must match algorithmNamePattern; the match is then viewed as an AsnNode, and
        /// only when its check passes does the default provider build the algorithm. A name that
        /// fails throws a CryptographicException quoting the requested name.
        /// </summary>
        public static SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
        {
            object match = CryptoHelper.algorithmNamePattern.Match(name);
            if ((match as AsnNode).i())
            {
                return CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm((match as AsnNode).F(1));
            }
            throw new CryptographicException(StringFormatter.FormatMessage<string, string, string>("Symmetric algorithm \"", name, "\" is not supported.", ';', 23));
        }

        /// <summary>
        /// Same flow as CreateSymmetricAlgorithm, except that the provider comes from
        /// CryptoProviderBase2.CreateProvider(fipsMode) instead of the default one.
        /// </summary>
        public static SymmetricAlgorithm CreateSymmetricAlgorithmChecked(string name, bool fipsMode)
        {
            object match = CryptoHelper.algorithmNamePattern.Match(name);
            if ((match as AsnNode).i())
            {
                return CryptoProviderBase2.CreateProvider(fipsMode).CreateSymmetricAlgorithm((match as AsnNode).F(1));
            }
            throw new CryptographicException(StringFormatter.FormatMessage<string, string, string>("Symmetric algorithm \"", name, "\" is not supported.", '&', 10));
        }

        /// <summary>
        /// Unlike TryCreateRandomNumberGenerator, this lets any exception from the provider reach
        /// the caller.
        /// </summary>
        public static RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            return CryptoProviderBase2.GetDefaultProvider().CreateRandomNumberGenerator(name);
        }

        /// <summary>
        /// Swallows only CryptographicException and then returns null; other exception types still
        /// propagate.
        /// </summary>
        public static RandomNumberGenerator TryCreateRandomNumberGenerator(string name)
        {
            object generator = null;
            try
            {
                generator = CryptoProviderBase2.GetDefaultProvider().CreateRandomNumberGenerator(name);
            }
            catch (CryptographicException)
            {
            }
            return (RandomNumberGenerator)generator;
        }

        public static HashAlgorithm CreateHashAlgorithm(string name)
        {
            return CryptoProviderBase2.GetDefaultProvider().CreateHashAlgorithm(name);
        }

        /// <summary>
        /// Goes through the provider's CreateDefaultHashAlgorithm, a different entry point from the
        /// CreateHashAlgorithm used by the hashing and signing helpers here.
        /// </summary>
        public static HashAlgorithm CreateHashProvider(string name)
        {
            return CryptoProviderBase2.GetDefaultProvider().CreateDefaultHashAlgorithm(name);
        }

        /// <summary>
        /// Creates a fresh hash algorithm by name on every call and hashes count bytes starting at
        /// offset.
        /// </summary>
        public static byte[] ComputeHashRange(string hashName, byte[] data, int offset, int count)
        {
            return MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes<HashAlgorithm>(CryptoHelper.CreateHashAlgorithm(hashName), data, offset, count, 580, 606);
        }

        /// <summary>
        /// Hashes the whole array; a null data throws NullReferenceException on data.Length before
        /// any hash object is created.
        /// </summary>
        public static byte[] ComputeHash(string hashName, byte[] data)
        {
            return CryptoHelper.ComputeHashRange(hashName, data, 0, data.Length);
        }

        public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
        {
            return CryptoProviderBase2.GetDefaultProvider().CreateKeyedHashAlgorithm(name);
        }

        /// <summary>
        /// Keyed-hash counterpart of CreateSymmetricAlgorithmChecked, with the provider chosen by
        /// fipsMode.
        /// </summary>
        public static KeyedHashAlgorithm CreateKeyedHashAlgorithmChecked(string name, bool fipsMode)
        {
            return CryptoProviderBase2.CreateProvider(fipsMode).CreateKeyedHashAlgorithm(name);
        }

        public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
        {
            return CryptoProviderBase2.GetDefaultProvider().CreateAsymmetricAlgorithm(name);
        }

        /// <summary>
        /// Allocates exactly count bytes and fills all of them; a count of 0 gives an empty array.
        /// </summary>
        public static byte[] GenerateRandomBytes(int count)
        {
            byte[] buffer = new byte[count];
            CryptoHelper.FillRandom(buffer, 0, count);
            return buffer;
        }

        public static byte[] GetRandomBytes(RandomNumberGenerator generator, int count)
        {
            byte[] buffer = new byte[count];
            CryptoHelper.FillRandomFromGenerator(generator, buffer, 0, count);
            return buffer;
        }

        public static void FillRandomBytes(byte[] buffer)
        {
            CryptoHelper.FillRandom(buffer, 0, buffer.Length);
        }

        public static void FillRandomBytesWith(RandomNumberGenerator generator, byte[] buffer)
        {
            CryptoHelper.FillRandomFromGenerator(generator, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Asks TryCreateRandomNumberGenerator for a new "RNG" generator on every call instead of
        /// keeping one.
        /// </summary>
        public static void FillRandom(byte[] buffer, int offset, int count)
        {
            CryptoHelper.FillRandomFromGenerator(CryptoHelper.TryCreateRandomNumberGenerator("RNG"), buffer, offset, count);
        }

        public static void FillRandomFromGenerator(RandomNumberGenerator generator, byte[] buffer, int offset, int count)
        {
            // Clamps the request to the room left after offset: with a buffer of 10, offset 4 and
            // count 8, only 6 bytes are produced, so the copy below stays inside buffer.
            count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, buffer.Length - offset, 501, 'ǉ');
            // The generator fills a whole scratch array, and only that array is then copied into
            // buffer at offset.
            byte[] randomBytes = new byte[count];
            MelmeTro.OdataOps.GetTables.FillRandomBytes<RandomNumberGenerator>(generator, randomBytes, 950, 'ϋ');
            Array.Copy(randomBytes, 0, buffer, offset, count);
        }

        /// <summary>
        /// Hashes data with a freshly created algorithm and then signs that hash through
        /// SignDataDefault, which sets usePss to false.
        /// </summary>
        public static byte[] SignData(object keyParameters, byte[] data, string hashName)
        {
            byte[] hash = (byte[])ReplaySocket.ComputeKeyedHash<HashAlgorithm>(CryptoHelper.CreateHashAlgorithm(hashName), data, 1020, 1014);
            return CryptoHelper.SignDataDefault(keyParameters, hash, hashName);
        }

        public static byte[] SignDataDefault(object keyParameters, byte[] hash, string hashName)
        {
            return CryptoHelper.SignDataWithOptions(keyParameters, hash, hashName, false);
        }

        /// <summary>
        /// Forwards with the hash name doubling as the MGF hash name, a salt length of -1, raw
        /// format off and the hash name included in the RSA call.
        /// </summary>
        public static byte[] SignDataWithOptions(object keyParameters, byte[] hash, string hashName, bool usePss)
        {
            return CryptoHelper.SignDataCore(keyParameters, hash, hashName, usePss, hashName, -1, false, true);
        }

        public static byte[] SignDataFull(object keyParameters, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool rawSignatureFormat)
        {
            return CryptoHelper.SignDataCore(keyParameters, hash, hashName, usePss, mgfHashName, saltLength, rawSignatureFormat, true);
        }

        /// <summary>
        /// Chooses the scheme from the runtime type of keyParameters, which must be RSAParameters,
        /// DSAParameters or EccParameters. Each branch creates a fresh algorithm by name from the
        /// default provider and imports the key before signing the already computed hash.
        /// </summary>
        public static byte[] SignDataCore(object keyParameters, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool rawSignatureFormat, bool includeHashName)
        {
            if (keyParameters is RSAParameters)
            {
                AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
                // The provider may return the platform RSACryptoServiceProvider or the library's
                // CustomRsa; any other type fails the CustomRsa cast with InvalidCastException.
                // Only the CustomRsa path uses usePss, mgfHashName and saltLength.
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)algorithm;
                    MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(rsaProvider, (RSAParameters)keyParameters, 869, 845);
                    return CipherDefault.h<RSACryptoServiceProvider, string>(rsaProvider, hash, hashName, 'ƿ', 391);
                }
                CustomRsa paddedRsa = (CustomRsa)algorithm;
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(paddedRsa, (RSAParameters)keyParameters, 664, 688);
                // includeHashName chooses between the signing call that takes the hash name and
                // the one that does not.
                if (includeHashName)
                {
                    return paddedRsa.SignHashWithOptions(hash, hashName, usePss, mgfHashName, saltLength);
                }
                return paddedRsa.SignHashPss(hash, usePss, mgfHashName, saltLength);
            }
            else
            {
                if (keyParameters is DSAParameters)
                {
                    AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm("DSA");
                    // The platform DSA provider path ignores rawSignatureFormat; only ManagedDsa
                    // changes its format, through SetSignatureFormat(1), before signing.
                    if (algorithm is DSACryptoServiceProvider)
                    {
                        DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)algorithm;
                        MessageChannel.ImportDsaKey<DSA>(dsaProvider, (DSAParameters)keyParameters, 'Ŭ', 288);
                        return DsaSigner.s<string, DSACryptoServiceProvider>(dsaProvider, hash, hashName, 624, 'Ȉ');
                    }
                    ManagedDsa managedDsa = (ManagedDsa)algorithm;
                    managedDsa.ImportParameters((DSAParameters)keyParameters);
                    if (rawSignatureFormat)
                    {
                        managedDsa.SetSignatureFormat(1);
                    }
                    return managedDsa.SignHashWithAlgorithm(hash, hashName);
                }
                else
                {
                    // Other key types, such as ElGamalParameters, are rejected with a message
                    // built from keyParameters.ToString(); a null key therefore throws
                    // NullReferenceException here instead.
                    if (!(keyParameters is EccParameters))
                    {
                        throw new CryptographicException(string.Concat(new string[]
                        {
                            "Cannot use \"",
                            keyParameters.ToString(),
                            "\" algorithm for data signing."
                        }));
                    }
                    // ECDSA has no platform branch and is cast straight to CryptoEngine;
                    // rawSignatureFormat turns the IEEE format off through SetIeeeFormat(false).
                    CryptoEngine ecdsa = (CryptoEngine)CryptoHelper.CreateAsymmetricAlgorithm("ECDSA");
                    ecdsa.ImportCurveParameters((EccParameters)keyParameters);
                    if (rawSignatureFormat)
                    {
                        ecdsa.SetIeeeFormat(false);
                    }
                    return ecdsa.SignHashValue(hash);
                }
            }
        }

        /// <summary>
        /// Any CryptographicException, whether from hashing, key import or verification, becomes
        /// false, so a malformed signature and a wrong key look the same to the caller. Other
        /// exception types still escape.
        /// </summary>
        public static bool VerifyData(object keyParameters, byte[] signature, byte[] data, string hashName)
        {
            bool result;
            try
            {
                HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm(hashName);
                byte[] hash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hashAlgorithm, data, 786, 792);
                result = CryptoHelper.VerifySignature(keyParameters, signature, hash, hashName);
            }
            catch (CryptographicException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Uses the same defaults as SignDataWithOptions: no PSS, the hash name reused for MGF, a
        /// salt length of -1 and the hash name included.
        /// </summary>
        public static bool VerifySignature(object keyParameters, byte[] signature, byte[] hash, string hashName)
        {
            return CryptoHelper.VerifySignatureCore(keyParameters, signature, hash, hashName, false, hashName, -1, true);
        }

        public static bool VerifySignatureWithOptions(object keyParameters, byte[] signature, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength)
        {
            return CryptoHelper.VerifySignatureCore(keyParameters, signature, hash, hashName, usePss, mgfHashName, saltLength, true);
        }

        /// <summary>
        /// One try block covers every branch, so any CryptographicException yields false. Unlike
        /// SignDataCore, keys that are neither RSAParameters nor EccParameters fall into the DSA
        /// branch, where a non-DSA key fails its cast with InvalidCastException, which the catch
        /// does not handle.
        /// </summary>
        public static bool VerifySignatureCore(object keyParameters, byte[] signature, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool includeHashName)
        {
            bool result;
            try
            {
                if (keyParameters is RSAParameters)
                {
                    AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
                    if (algorithm is RSACryptoServiceProvider)
                    {
                        RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)algorithm;
                        MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(rsaProvider, (RSAParameters)keyParameters, 844, 868);
                        result = VarPAggregate.O<RSACryptoServiceProvider, string>(rsaProvider, hash, hashName, signature, 'ŉ', 'ŕ');
                    }
                    else
                    {
                        CustomRsa paddedRsa = (CustomRsa)algorithm;
                        MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(paddedRsa, (RSAParameters)keyParameters, 1022, 982);
                        result = paddedRsa.VerifyDataCore(hash, hashName, signature, usePss, mgfHashName, saltLength, includeHashName);
                    }
                }
                else
                {
                    if (keyParameters is EccParameters)
                    {
                        CryptoEngine ecdsa = (CryptoEngine)CryptoHelper.CreateAsymmetricAlgorithm("ECDSA");
                        ecdsa.ImportCurveParameters((EccParameters)keyParameters);
                        // Returns from inside the try, so the catch below still covers this ECDSA
                        // path.
                        return ecdsa.VerifyHashValue(hash, signature);
                    }
                    AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm("DSA");
                    if (algorithm is DSACryptoServiceProvider)
                    {
                        DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)algorithm;
                        MessageChannel.ImportDsaKey<DSA>(dsaProvider, (DSAParameters)keyParameters, 'ʨ', 740);
                        result = execmodel.UnionStatement.V<DSACryptoServiceProvider, string>(dsaProvider, hash, hashName, signature, 180, 215);
                    }
                    else
                    {
                        ManagedDsa managedDsa = (ManagedDsa)algorithm;
                        managedDsa.ImportParameters((DSAParameters)keyParameters);
                        result = managedDsa.VerifyHashWithAlgorithm(hash, hashName, signature);
                    }
                }
            }
            catch (CryptographicException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Only RSA keys can encrypt here; the defaults leave label, hashAlgorithm and mgfHashName
        /// null.
        /// </summary>
        public static byte[] EncryptData(object keyParameters, byte[] data, bool useOaep)
        {
            return CryptoHelper.EncryptDataCore(keyParameters, data, useOaep, null, null, null);
        }

        public static byte[] EncryptDataCore(object keyParameters, byte[] data, bool useOaep, byte[] label, object hashAlgorithm, string mgfHashName)
        {
            // Used only to name the key type in the error message: RSA, DSA or UNKNOWN for any
            // other key type.
            string algorithmName = "UNKNOWN";
            if (keyParameters is RSAParameters)
            {
                algorithmName = "RSA";
                AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm(algorithmName);
                // The platform provider path uses only useOaep; label, hashAlgorithm and
                // mgfHashName reach only CustomRsa.EncryptSelected.
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)algorithm;
                    MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(rsaProvider, (RSAParameters)keyParameters, 634, 594);
                    return RsaEncryptor.R<RSACryptoServiceProvider>(rsaProvider, data, useOaep, '{', 70);
                }
                CustomRsa paddedRsa = (CustomRsa)algorithm;
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(paddedRsa, (RSAParameters)keyParameters, 392, 416);
                return paddedRsa.EncryptSelected(data, useOaep, label, hashAlgorithm, mgfHashName);
            }
            else
            {
                if (keyParameters is DSAParameters)
                {
                    algorithmName = "DSA";
                }
                throw new CryptographicException(string.Concat(new string[]
                {
                    "Algorithm \"",
                    algorithmName,
                    "\" cannot be used to for public-key data encryption."
                }));
            }
        }

        public static byte[] DecryptData(object keyParameters, byte[] data, bool useOaep)
        {
            return CryptoHelper.DecryptDataCore(keyParameters, data, useOaep, null, null, null);
        }

        /// <summary>
        /// Mirrors EncryptDataCore for decryption, with the same RSA-only rule and the same split
        /// between the platform provider and CustomRsa.
        /// </summary>
        public static byte[] DecryptDataCore(object keyParameters, byte[] data, bool useOaep, byte[] label, object hashAlgorithm, string mgfHashName)
        {
            string algorithmName = "UNKNOWN";
            if (keyParameters is RSAParameters)
            {
                algorithmName = "RSA";
                AsymmetricAlgorithm algorithm = CryptoHelper.CreateAsymmetricAlgorithm(algorithmName);
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)algorithm;
                    MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(rsaProvider, (RSAParameters)keyParameters, 466, 506);
                    return MariaDbDialect.v<RSACryptoServiceProvider>(rsaProvider, data, useOaep, 'Ń', 359);
                }
                CustomRsa paddedRsa = (CustomRsa)algorithm;
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>(paddedRsa, (RSAParameters)keyParameters, 190, 150);
                return paddedRsa.DecryptSelected(data, useOaep, label, hashAlgorithm, mgfHashName);
            }
            else
            {
                if (keyParameters is DSAParameters)
                {
                    algorithmName = "DSA";
                }
                throw new CryptographicException(string.Concat(new string[]
                {
                    "Algorithm \"",
                    algorithmName,
                    "\" cannot be used to for public-key data decryption."
                }));
            }
        }

        /// <summary>
        /// Whatever HE() yields then loses one leading zero byte, if it has one, through
        /// TrimLeadingZero.
        /// </summary>
        public static byte[] GetUnsignedBytes(BigNumber value)
        {
            return CryptoHelper.TrimLeadingZero(value.HE());
        }

        /// <summary>
        /// Drops exactly one zero byte from the front: {0x00,0x80,0x01} becomes {0x80,0x01}, while
        /// {0x00,0x00,0x05} still keeps one zero. An empty array throws IndexOutOfRangeException on
        /// bytes[0].
        /// </summary>
        public static byte[] TrimLeadingZero(byte[] bytes)
        {
            if (bytes[0] == 0)
            {
                byte[] trimmed = new byte[bytes.Length - 1];
                ArrayCopier.s<Array, Array>(bytes, 1, trimmed, 0, trimmed.Length, '˦', 746);
                bytes = trimmed;
            }
            return bytes;
        }

        /// <summary>
        /// Passes whatever HE() yields through AddLeadingZero.
        /// </summary>
        public static byte[] GetSignedBytes(BigNumber value)
        {
            return CryptoHelper.AddLeadingZero(value.HE());
        }

        /// <summary>
        /// Prepends a zero when the top bit is set, so a two's-complement reading stays positive:
        /// {0xC8} becomes {0x00,0xC8}, while {0x7F} comes back as the same array.
        /// </summary>
        public static byte[] AddLeadingZero(byte[] bytes)
        {
            if (bytes[0] > 127)
            {
                byte[] padded = new byte[bytes.Length + 1];
                ArrayCopier.s<Array, Array>(bytes, 0, padded, 1, bytes.Length, 'Ƕ', 506);
                padded[0] = 0;
                bytes = padded;
            }
            return bytes;
        }

        /// <summary>
        /// GetMinSize, GetMaxSize and GetSkipSize read the three bounds of a KeySizes range through
        /// helpers; IsValidKeySize and ThrowInvalidKeySize both rely on them.
        /// </summary>
        public static int GetMinSize(KeySizes keySizes)
        {
            return HuffmanNode2.U<KeySizes>(keySizes, 348, 'Ŝ');
        }

        public static int GetMaxSize(KeySizes keySizes)
        {
            return execmodel.StatementCompiler.l<KeySizes>(keySizes, 'Ğ', 'ě');
        }

        public static int GetSkipSize(KeySizes keySizes)
        {
            return JweWriter.s<KeySizes>(keySizes, 296, 274);
        }

        /// <summary>
        /// Accepts size when any range contains it at a whole number of skip steps above that
        /// range's minimum. With min 64, max 448 and skip 8, a size of 128 gives offset 64 and 64 %
        /// 8 == 0, so true; a size of 130 gives offset 66, so false. A skip of 0 admits only the
        /// minimum and avoids a division by zero; an empty array returns false.
        /// </summary>
        public static bool IsValidKeySize(KeySizes[] keySizes, int size)
        {
            int index = 0;
            while (index < keySizes.Length)
            {
                KeySizes range = keySizes[index];
                if (size >= CryptoHelper.GetMinSize(range) && size <= CryptoHelper.GetMaxSize(range))
                {
                    int offset = size - CryptoHelper.GetMinSize(range);
                    int skipSize = CryptoHelper.GetSkipSize(range);
                    if (skipSize == 0 ? offset == 0 : offset % skipSize == 0)
                    {
                        return true;
                    }
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Always throws, with every range folded into one message: the smallest minimum, the
        /// largest maximum and the first nonzero skip found. Zero also means "not set yet", so
        /// ranges 64..128 with skip 64 and 256..256 with skip 0 report a multiple of 64 between 64
        /// and 256.
        /// </summary>
        public static void ThrowInvalidKeySize(KeySizes[] keySizes)
        {
            int minSize = 0;
            int maxSize = 0;
            int skipSize = 0;
            for (int index = 0; index < keySizes.Length; index++)
            {
                KeySizes range = keySizes[index];
                if (minSize == 0 || CryptoHelper.GetMinSize(range) < minSize)
                {
                    minSize = CryptoHelper.GetMinSize(range);
                }
                if (maxSize == 0 || CryptoHelper.GetMaxSize(range) > maxSize)
                {
                    maxSize = CryptoHelper.GetMaxSize(range);
                }
                if (skipSize == 0)
                {
                    skipSize = CryptoHelper.GetSkipSize(range);
                }
            }
            throw new CryptographicException(StringJoiner.a(new object[]
            {
                "Invalid key size: must be a multiple of ",
                skipSize,
                " bits between ",
                minSize,
                " and ",
                maxSize,
                "."
            }, 'ȃ', 522));
        }

        /// <summary>
        /// Always holds back the last bytes read in lastBlock, so that TransformFinalBlock receives
        /// the real end of the data. With 16-byte blocks, a first read of 40 bytes keeps bytes
        /// 32..39 back and transforms 32 bytes. A next read of 100 bytes first tops lastBlock up
        /// with 8 bytes and transforms those 16, then keeps the last 12 of the remaining 92 back
        /// and transforms 80. Returns the total number of bytes written; empty input writes nothing
        /// and never calls TransformFinalBlock.
        /// </summary>
        public static int TransformStream(ICryptoTransform transform, Stream input, Stream output)
        {
            int blockSize = CryptoHelper.GetInputBlockSize(transform);
            // A buffer of 1000 blocks lets each TransformBlock call cover one large read instead
            // of a single block.
            byte[] buffer = new byte[blockSize * 1000];
            byte[] lastBlock = new byte[blockSize];
            bool hasPending = false;
            int bytesRead = 0;
            int offset = 0;
            int totalWritten = 0;
            int written = 0;
            int pendingCount = 0;
            while ((bytesRead = StreamFileHelper.ReadBlock<Stream>(input, buffer, offset, buffer.Length - offset, 377, 301)) > 0)
            {
                int available = offset + bytesRead;
                offset = 0;
                // A held-back partial block is completed from the front of the new data before
                // anything else, which keeps the output in input order.
                if (hasPending)
                {
                    if (pendingCount < blockSize)
                    {
                        int fill = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(available, blockSize - pendingCount, 678, 'ʚ');
                        ArrayCopier.s<Array, Array>(buffer, 0, lastBlock, pendingCount, fill, 'Ü', 208);
                        available -= fill;
                        pendingCount += fill;
                        // Every new byte went into lastBlock, so nothing is left in buffer;
                        // lastBlock is transformed on a later pass or as the final block.
                        if (available == 0)
                        {
                            continue;
                        }
                        // The bytes already moved into lastBlock are skipped in buffer from here
                        // on.
                        offset = fill;
                    }
                    written = transform.TransformBlock(lastBlock, 0, pendingCount, lastBlock, 0);
                    ChunkWriter.WriteChunks<Stream>(output, lastBlock, 0, written, 891, 802);
                    totalWritten += written;
                    hasPending = false;
                }
                // Keeps back the partial tail, or one whole block when the data divides evenly, so
                // TransformFinalBlock always has bytes to work on: 92 bytes keep 12 back, and 32
                // bytes keep 16.
                pendingCount = available % blockSize;
                if (pendingCount == 0)
                {
                    pendingCount = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(available, lastBlock.Length, 50, '\u000E');
                }
                ArrayCopier.s<Array, Array>(buffer, offset + available - pendingCount, lastBlock, 0, pendingCount, '\u0088', 132);
                available -= pendingCount;
                hasPending = true;
                // TransformBlock writes its output over the front of buffer, which is why the
                // write below starts at index 0.
                written = available > 0 ? transform.TransformBlock(buffer, offset, available, buffer, 0) : 0;
                ChunkWriter.WriteChunks<Stream>(output, buffer, 0, written, 299, 370);
                totalWritten += written;
                // The transform consumes all of its input even when it returns fewer bytes, so the
                // next read starts at the buffer front.
                offset = 0;
            }
            // The final call runs on the held-back bytes even when they fill a whole block.
            if (hasPending)
            {
                byte[] finalBlock = transform.TransformFinalBlock(lastBlock, 0, pendingCount);
                output.Write(finalBlock, 0, finalBlock.Length);
                totalWritten += finalBlock.Length;
            }
            return totalWritten;
        }

        /// <summary>
        /// Looks for a value between lower and upper tied to remainder and modulus. When
        /// remainder.x(modulus) differs from BigNumber.geq, that value is returned only if both hV
        /// checks against lower and upper pass. Otherwise the method either recurses with a new
        /// remainder and modulus when modulus.hi(0) holds, or runs a SieveRootSearch from an
        /// adjusted lower bound. In the second case it returns the first candidate for which hr(20)
        /// holds, or null once the search runs out.
        /// </summary>
        private static BigNumber FindPrimeCandidate(BigNumber lower, BigNumber upper, BigNumber remainder, BigNumber modulus)
        {
            object reduced = remainder.x(modulus);
            BigNumber two = BigNumber.l(2L);
            if (!MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(reduced as BigNumber, BigNumber.geq, 555, 596))
            {
                if (lower.hV(reduced as BigNumber) > 0 || (reduced as BigNumber).hV(upper) > 0)
                {
                    return null;
                }
                return reduced as BigNumber;
            }
            else
            {
                if (modulus.hi(0))
                {
                    return CryptoHelper.FindPrimeCandidate(lower, upper, BigNumber.geq.d(remainder).F(two).g(modulus).i(remainder), modulus.g(two));
                }
                lower = remainder.d(lower).F(modulus).i(lower);
                if (lower.hV(upper) == 1)
                {
                    return null;
                }
                SieveRootSearch search = new SieveRootSearch(lower, upper, modulus);
                lower = search.Next();
                while (lower != null)
                {
                    if (lower.hr(20))
                    {
                        return lower;
                    }
                    lower = search.Next();
                }
                return null;
            }
        }

        /// <summary>
        /// Loops until a candidate turns up, drawing a random start on each pass and searching a
        /// window above it. Only the sixteenth pass first searches from lower itself: a null there
        /// ends the whole call with null, and a hit is returned only when a second search starting
        /// at that hit finds nothing. Every other path ends in the random draw and returns its
        /// first non-null window result.
        /// </summary>
        public static BigNumber GeneratePrime(BigNumber lower, BigNumber upper, BigNumber remainder, BigNumber modulus, Random random)
        {
            BigNumber candidate = null;
            int attempts = 0;
            while (true)
            {
                if ((attempts = attempts + 1) == 16)
                {
                    BigNumber start = lower;
                    candidate = CryptoHelper.FindPrimeCandidate(start, upper, remainder, modulus);
                    if (candidate != null)
                    {
                        if (CryptoHelper.FindPrimeCandidate(candidate, upper, remainder, modulus) == null)
                        {
                            return candidate;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                BigNumber range = upper.d(lower);
                // Redraws until candidate.hV(range) is no longer positive, and only then shifts
                // the draw by lower.
                do
                {
                    candidate = new BigNumber(range.d(), random);
                }
                while (candidate.hV(range) > 0);
                candidate = candidate.i(lower);
                BigNumber bound = candidate.i(modulus.g(BigNumber.l(upper.d())));
                // Caps the end of the search window at upper.
                if (bound.hV(upper) > 0)
                {
                    bound = upper;
                }
                candidate = CryptoHelper.FindPrimeCandidate(candidate, bound, remainder, modulus);
                if (candidate != null)
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// Reads a DER SEQUENCE (tag 48, 0x30) of two INTEGERs (tag 2) and copies the first into
        /// result.KeyBytes and the second into result.IvBytes. Six bytes is the smallest form, 30
        /// 04 02 00 02 00. Any wrong tag, or any length that points past the end, gives false.
        /// result.KeyBytes may already be set when a later check fails.
        /// </summary>
        public static bool TryReadDerIntegers(byte[] encoded, KeyMaterial result)
        {
            int total = (encoded == null) ? 0 : encoded.Length;
            if (total < 6)
            {
                return false;
            }
            int position = 0;
            int sequenceLength = 0;
            if (encoded[position++] != 48)
            {
                return false;
            }
            int length = (encoded[position++] & byte.MaxValue);
            // Long form: the low seven bits count the length bytes that follow, at most four. For
            // 30 82 01 00 that count is 2, and sequenceLength becomes 0x0100, which is 256.
            if ((length & 128) > 0)
            {
                // -129 is ~0x80, so this clears only the long-form flag bit.
                length &= -129;
                if (length > 4)
                {
                    return false;
                }
                for (int index = 0; index < length; index++)
                {
                    if (position >= total)
                    {
                        return false;
                    }
                    sequenceLength = (sequenceLength << 8 | (encoded[position++] & byte.MaxValue));
                }
            }
            else
            {
                sequenceLength = length;
            }
            // The declared sequence length must fit within the buffer.
            if (position + sequenceLength > total)
            {
                return false;
            }
            if (encoded[position++] != 2)
            {
                return false;
            }
            // Each integer's length is taken as is from a single byte.
            length = (int)(encoded[position++] & byte.MaxValue);
            if (position + length > total)
            {
                return false;
            }
            result.KeyBytes = new byte[length];
            ArrayCopier.s<Array, Array>(encoded, position, result.KeyBytes, 0, length, '\u0383', 911);
            position += length;
            // A tag byte and a length byte must still follow the first integer.
            if (position >= total)
            {
                return false;
            }
            if (encoded[position++] != 2 || position >= total)
            {
                return false;
            }
            length = (encoded[position++] & byte.MaxValue);
            if (position + length > total)
            {
                return false;
            }
            result.IvBytes = new byte[length];
            ArrayCopier.s<Array, Array>(encoded, position, result.IvBytes, 0, length, 'Ώ', 899);
            return true;
        }

        /// <summary>
        /// Brings a big-endian integer to minimal DER form by changing at most one byte. A
        /// multi-byte value with the top bit set gets a zero prepended: {0x80,0x01} becomes
        /// {0x00,0x80,0x01}. A leading zero followed by a byte below 0x80 is dropped when the value
        /// has at least three bytes: {0x00,0x05,0x06} becomes {0x05,0x06}. Any other input,
        /// including a single byte, comes back as the same array.
        /// </summary>
        public static byte[] NormalizeInteger(byte[] bytes)
        {
            byte[] normalized = bytes;
            int length = bytes.Length;
            if (length > 1 && (bytes[0] & byte.MaxValue) >= 128)
            {
                // A new array starts zeroed, so index 0 already holds the sign-padding zero.
                normalized = new byte[length + 1];
                ArrayCopier.s<Array, Array>(bytes, 0, normalized, 1, length, 'ǳ', 511);
            }
            else if (length > 2 && bytes[0] == 0 && (bytes[1] & byte.MaxValue) < 128)
            {
                normalized = new byte[length - 1];
                ArrayCopier.s<Array, Array>(bytes, 1, normalized, 0, normalized.Length, 'Ƒ', 413);
            }
            return normalized;
        }

        /// <summary>
        /// Writes SEQUENCE { INTEGER first, INTEGER second } after normalizing both values.
        /// contentLength counts both values plus one tag byte and one length byte for each. Two
        /// 32-byte values give 68, which fits the short form, for 70 bytes in all. Two 64-byte
        /// values give 132, which has bit 0x80 set, so the 0x81 long form adds a byte, for 135
        /// bytes in all.
        /// </summary>
        public static byte[] EncodeDerIntegers(byte[] first, byte[] second)
        {
            int position = 0;
            first = CryptoHelper.NormalizeInteger(first);
            second = CryptoHelper.NormalizeInteger(second);
            int contentLength = first.Length + second.Length + 4;
            byte[] encoded;
            if ((contentLength & 128) > 0)
            {
                encoded = new byte[contentLength + 3];
                encoded[position++] = 48;
                encoded[position++] = 129;
            }
            else
            {
                encoded = new byte[contentLength + 2];
                encoded[position++] = 48;
            }
            // In long form this is the byte after 0x81; in short form it is the only length byte.
            encoded[position++] = (byte)(contentLength & 255);
            encoded[position++] = 2;
            encoded[position++] = (byte)(first.Length & 255);
            ArrayCopier.s<Array, Array>(first, 0, encoded, position, first.Length, '¦', 170);
            position += first.Length;
            encoded[position++] = 2;
            encoded[position++] = (byte)(second.Length & 255);
            ArrayCopier.s<Array, Array>(second, 0, encoded, position, second.Length, 'ɍ', 577);
            return encoded;
        }

        public CryptoHelper()
        {
        }

        /// <summary>
        /// Shared by both symmetric factories. It recognizes DES and triple DES, AES and AES-GCM,
        /// Rijndael, RC2, CAST5/CAST128, Blowfish, Twofish, RC4/arcfour, ChaCha20 with or without
        /// Poly1305, IDEA and the TEA family. It also allows an optional key size after aes, an
        /// -ede suffix after triple DES and a -cbc or -ecb mode suffix.
        /// </summary>
        private static AlgorithmNameRegex algorithmNamePattern = new AlgorithmNameRegex("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);
    }
}
