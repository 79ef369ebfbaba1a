/*
 * Gives .NET symmetric, asymmetric and hash algorithm objects, and ICryptoTransform, one static
 * surface: property reads and writes are forwarded to helper methods, and new algorithms come from
 * CryptoProvider, either the current provider or one built per call from a scoped flag. Signing,
 * verification and RSA encryption take a boxed key-parameter object (RSAParameters, DSAParameters
 * or KeyData), create the matching algorithm by name and import the key. They then branch on
 * whether the created instance is a platform CryptoServiceProvider or one of the program's own
 * algorithm types. Random bytes come from a generator named "RNG" obtained through CryptoProvider.
 * The remaining helpers trim or pad big-number byte arrays, check key sizes against KeySizes
 * ranges, stream data through a transform while holding back a final block, search for primes in a
 * residue class, and read or write a DER SEQUENCE of two INTEGERs.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Holds only static members and one static field, the compiled name pattern, so there is no
    /// per-instance state.
    /// </summary>
    internal sealed class CryptoBridge
    {
        /// <summary>
        /// Group 1 captures the cipher family, and later groups capture an optional key size and an
        /// optional "-cbc" or "-ecb" suffix. Only group 1 is read in this class, so for
        /// "aes256-cbc" the provider receives just "aes" and the size and mode are not used here.
        /// </summary>
        private static PatternMatcher SymmetricNamePattern = new PatternMatcher("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);

        /// <summary>
        /// Casting to the unsigned type makes &gt;&gt; shift in zeros instead of copies of the sign
        /// bit: UnsignedShiftInt(-8, 1) turns 0xFFFFFFF8 into 0x7FFFFFFC, which is 2147483644
        /// rather than -4.
        /// </summary>
        public static int UnsignedShiftInt(int value, int count) { return (int)((uint)value >> count); }
        public static long UnsignedShiftLong(long value, int count) { return (long)((ulong)value >> count); }
        /// <summary>
        /// These one-line accessors forward to generic helpers in other classes; the trailing
        /// number and char arguments are passed through unchanged and are not used for anything in
        /// this class.
        /// </summary>
        public static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode) { ContentInfoSequence.SetCipherMode<SymmetricAlgorithm>(algorithm, mode, 662, 740); }
        public static CipherMode GetCipherMode(SymmetricAlgorithm algorithm) { return StreamCipherTransform.GetCipherMode<SymmetricAlgorithm>(algorithm, 480, 'ƙ'); }
        public static void SetPaddingMode(SymmetricAlgorithm algorithm, PaddingMode padding) { ServerEventForwarder.ApplyPadding<SymmetricAlgorithm>(algorithm, padding, 624, 'ȧ'); }
        public static PaddingMode GetPaddingMode(SymmetricAlgorithm algorithm) { return EncryptedContentCodec.GetPadding<SymmetricAlgorithm>(algorithm, '\0', '.'); }

        /// <summary>
        /// Instances of SymmetricAlgorithmBase take the IV through their own SetIV, and any other
        /// SymmetricAlgorithm goes through the ProgressTracker helper instead.
        /// </summary>
        public static void SetIVBytes(SymmetricAlgorithm algorithm, byte[] iv)
        {
            if (algorithm is SymmetricAlgorithmBase)
            {
                ((SymmetricAlgorithmBase)algorithm).SetIV(iv);
            }
            else
            {
                ProgressTracker.ConfigureCipher<SymmetricAlgorithm>(algorithm, iv, 771, 865);
            }
        }

        public static byte[] GetKeyBytes(SymmetricAlgorithm algorithm) { return (byte[])RsaKeyAsn1.GetInitVector<SymmetricAlgorithm>(algorithm, 109, 105); }

        /// <summary>
        /// Same split as SetIVBytes: SymmetricAlgorithmBase instances use their own SetKey, and
        /// every other algorithm goes through EncryptedIntegrityPacket.SetKeyBytes.
        /// </summary>
        public static void SetKeyBytes(SymmetricAlgorithm algorithm, byte[] key)
        {
            if (algorithm is SymmetricAlgorithmBase)
            {
                ((SymmetricAlgorithmBase)algorithm).SetKey(key);
            }
            else
            {
                EncryptedIntegrityPacket.SetKeyBytes<SymmetricAlgorithm>(algorithm, key, 795, '͊');
            }
        }

        public static byte[] GetIVBytes(SymmetricAlgorithm algorithm) { return (byte[])EncryptedDataPacket.GetKeyBytes<SymmetricAlgorithm>(algorithm, '˳', 723); }
        public static void SetFeedbackSize(SymmetricAlgorithm algorithm, int size) { EncryptingWriter.SetKeySize<SymmetricAlgorithm>(algorithm, size, 'č', 'ā'); }
        /// <summary>
        /// Block size and key size share one reader, SymmetricAlgorithmInfo.ReadSize, and differ
        /// only in the trailing arguments they pass.
        /// </summary>
        public static int GetBlockSize(SymmetricAlgorithm algorithm) { return SymmetricAlgorithmInfo.ReadSize<SymmetricAlgorithm>(algorithm, 692, 708); }
        public static int GetKeySize(SymmetricAlgorithm algorithm) { return SymmetricAlgorithmInfo.ReadSize<SymmetricAlgorithm>(algorithm, 238, 159); }
        public static int GetFeedbackSize(SymmetricAlgorithm algorithm) { return SymmetricParameter.GetFeedbackSize<SymmetricAlgorithm>(algorithm, 822, 877); }
        public static void SetAsymmetricKeySize(AsymmetricAlgorithm algorithm, int size) { KeyRing2.ApplyKeySize<AsymmetricAlgorithm>(algorithm, size, 180, '¹'); }
        public static int GetAsymmetricKeySize(AsymmetricAlgorithm algorithm) { return EncodedText.GetKeySize<AsymmetricAlgorithm>(algorithm, 475, 402); }

        /// <summary>
        /// The parameters object has to match the algorithm family: RSAParameters for either RSA
        /// type, DSAParameters for either DSA type, ElGamalParameters for ElGamalCipher2 and
        /// KeyData for AgreementCalculator. A parameters object of another type fails at its cast
        /// rather than reaching the final throw.
        /// </summary>
        public static void ImportParameters(AsymmetricAlgorithm algorithm, object parameters)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                BufferedStreamWriter.ImportKey<RSA>((RSACryptoServiceProvider)algorithm, (RSAParameters)parameters, 240, 'Æ');
            }
            else if (algorithm is DSACryptoServiceProvider)
            {
                NamespaceList.ImportDsaParameters<DSA>((DSACryptoServiceProvider)algorithm, (DSAParameters)parameters, 127, 82);
            }
            else if (algorithm is IRsaAlgorithm)
            {
                BufferedStreamWriter.ImportKey<RSA>((IRsaAlgorithm)algorithm, (RSAParameters)parameters, 859, 'ͭ');
            }
            else if (algorithm is DsaAlgorithm)
            {
                ((DsaAlgorithm)algorithm).ImportKey((DSAParameters)parameters);
            }
            else if (algorithm is ElGamalCipher2)
            {
                ((ElGamalCipher2)algorithm).ImportParameters((ElGamalParameters)parameters);
            }
            else if (algorithm is AgreementCalculator)
            {
                ((AgreementCalculator)algorithm).ImportKey((KeyData)parameters);
            }
            else
            {
                // Reached when the algorithm is none of the six handled types, and also when it is
                // null, because the is tests are false for null.
                throw new CryptographicException("Invalid asymmetric algorithm");
            }
        }

        /// <summary>
        /// Dispatches on the same six types in the same order as ImportParameters. The result comes
        /// back as object, so a caller has to cast it to the parameter type that matches the
        /// algorithm.
        /// </summary>
        public static object ExportParameters(AsymmetricAlgorithm algorithm, bool includePrivate)
        {
            if (algorithm is RSACryptoServiceProvider)
            {
                return RsaExporter.ExportKey<RSA>((RSACryptoServiceProvider)algorithm, includePrivate, 339, 'ź');
            }
            if (algorithm is DSACryptoServiceProvider)
            {
                return KeyedCipherStage.ExportDsaParameters<DSA>((DSACryptoServiceProvider)algorithm, includePrivate, 54, 113);
            }
            if (algorithm is IRsaAlgorithm)
            {
                return RsaExporter.ExportKey<RSA>((IRsaAlgorithm)algorithm, includePrivate, 629, 'ɜ');
            }
            if (algorithm is DsaAlgorithm)
            {
                return ((DsaAlgorithm)algorithm).ExportKey(includePrivate);
            }
            if (algorithm is ElGamalCipher2)
            {
                return ((ElGamalCipher2)algorithm).ExportParameters(includePrivate);
            }
            if (algorithm is AgreementCalculator)
            {
                return ((AgreementCalculator)algorithm).ExportKey(includePrivate);
            }
            throw new CryptographicException("Invalid asymmetric algorithm");
        }

        public static int GetOutputBlockSize(ICryptoTransform transform) { return transform.OutputBlockSize; }
        public static int GetInputBlockSize(ICryptoTransform transform) { return transform.InputBlockSize; }
        public static int GetHashSize(HashAlgorithm algorithm) { return RdnSequenceWriter.GetHashSize<HashAlgorithm>(algorithm, 857, 790); }

        /// <summary>
        /// Only these six names are recognized, compared through TextCodec3.EqualsIgnoreCase. Any
        /// other spelling, such as "sha-256", returns -1 instead of throwing, so callers must check
        /// for a negative result.
        /// </summary>
        public static int GetHashBitLength(string name)
        {
            if (TextCodec3.EqualsIgnoreCase(name, "sha1"))
            {
                return 160;
            }
            if (TextCodec3.EqualsIgnoreCase(name, "sha256"))
            {
                return 256;
            }
            if (TextCodec3.EqualsIgnoreCase(name, "sha224"))
            {
                return 224;
            }
            if (TextCodec3.EqualsIgnoreCase(name, "sha384"))
            {
                return 384;
            }
            if (TextCodec3.EqualsIgnoreCase(name, "sha512"))
            {
                return 512;
            }
            if (TextCodec3.EqualsIgnoreCase(name, "md5"))
            {
                return 128;
            }
            return -1;
        }

        public static byte[] GetHashValue(HashAlgorithm algorithm) { return (byte[])TabIndexSelector.ReadHash<HashAlgorithm>(algorithm, 746, 746); }
        public static void SetHashKey(KeyedHashAlgorithm algorithm, byte[] key) { PacketStreamReader.SetHashKey<KeyedHashAlgorithm>(algorithm, key, 114, 10); }
        public static byte[] GetHashKey(KeyedHashAlgorithm algorithm) { return CertificateBag.ExtractKey<KeyedHashAlgorithm>(algorithm, 785, 812) as byte[]; }
        /// <summary>
        /// The comparison uses OrdinalIgnoreCase, and a result of zero from Compare counts as
        /// equal.
        /// </summary>
        public static bool EqualsIgnoreCase(string first, string second) { return IgnoreCaseIndexer.Compare<string, string>(first, second, StringComparison.OrdinalIgnoreCase, 'ʊ', 'ˮ') == 0; }
        /// <summary>
        /// Resolves the AES provider type at run time from its assembly-qualified name. The result
        /// goes through an as cast, so a resolved value that is not a Type comes back as null.
        /// </summary>
        public static Type GetAesProviderType() { return DnsClientBase.ResolveType<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 833, '̍') as Type; }

        /// <summary>
        /// Throws CryptographicException when the matcher's IsDone() is false. Otherwise the
        /// current provider builds the algorithm from group 1 alone, so "aes256-cbc" reaches the
        /// provider as "aes".
        /// </summary>
        public static SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
        {
            MatchEnumerator match = SymmetricNamePattern.Match(name) as MatchEnumerator;
            if (!match.IsDone())
            {
                throw new CryptographicException(MessageFormatter.Format<string, string, string>("Symmetric algorithm \"", name, "\" is not supported.", 267, 'Ū'));
            }
            return (SymmetricAlgorithm)CryptoProvider.GetCurrentProvider().CreateSymmetric(match.GetGroupValue(1));
        }

        /// <summary>
        /// Same validation as CreateSymmetricAlgorithm, but the algorithm comes from a provider
        /// built for this call by CryptoProvider.CreateProvider(scoped) rather than from the
        /// current one.
        /// </summary>
        public static SymmetricAlgorithm CreateSymmetricAlgorithmScoped(string name, bool scoped)
        {
            MatchEnumerator match = SymmetricNamePattern.Match(name) as MatchEnumerator;
            if (!match.IsDone())
            {
                throw new CryptographicException(MessageFormatter.Format<string, string, string>("Symmetric algorithm \"", name, "\" is not supported.", 274, 'ų'));
            }
            return (SymmetricAlgorithm)CryptoProvider.CreateProvider(scoped).CreateSymmetric(match.GetGroupValue(1));
        }

        public static RandomNumberGenerator CreateRandomGenerator(string name) { return (RandomNumberGenerator)CryptoProvider.GetCurrentProvider().CreateRandom(name); }

        /// <summary>
        /// Unlike CreateRandomGenerator, a CryptographicException from the provider is caught and
        /// null is returned; casting null to RandomNumberGenerator succeeds. Exceptions of other
        /// types still propagate.
        /// </summary>
        public static RandomNumberGenerator CreateRandomGeneratorSafe(string name)
        {
            object generator = null;
            try
            {
                generator = CryptoProvider.GetCurrentProvider().CreateRandom(name);
            }
            catch (CryptographicException)
            {
            }
            return (RandomNumberGenerator)generator;
        }

        /// <summary>
        /// Both hash factories use an as cast, so a provider result that is not a HashAlgorithm
        /// becomes null. This one calls CreateHash, while CreateHashAlgorithmOrNull calls
        /// CreateLegacyHash.
        /// </summary>
        public static HashAlgorithm CreateHashAlgorithm(string name) { return CryptoProvider.GetCurrentProvider().CreateHash(name) as HashAlgorithm; }
        public static HashAlgorithm CreateHashAlgorithmOrNull(string name) { return CryptoProvider.GetCurrentProvider().CreateLegacyHash(name) as HashAlgorithm; }
        /// <summary>
        /// A new algorithm instance is created for every call and hashes only the count bytes that
        /// start at offset.
        /// </summary>
        public static byte[] ComputeHashSegment(string name, byte[] data, int offset, int count) { return (byte[])KeyIndex.ComputeHash<HashAlgorithm>(CreateHashAlgorithm(name), data, offset, count, 847, 790); }
        public static byte[] ComputeHash(string name, byte[] data) { return ComputeHashSegment(name, data, 0, data.Length); }

        public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name) { return (KeyedHashAlgorithm)CryptoProvider.GetCurrentProvider().CreateKeyedHash(name); }
        public static KeyedHashAlgorithm CreateKeyedHashAlgorithmScoped(string name, bool scoped) { return (KeyedHashAlgorithm)CryptoProvider.CreateProvider(scoped).CreateKeyedHash(name); }
        /// <summary>
        /// The signing, verification and encryption methods below create algorithms through this
        /// factory with the names "RSA", "DSA" and "ECDSA".
        /// </summary>
        public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name) { return CryptoProvider.GetCurrentProvider().CreateAsymmetric(name) as AsymmetricAlgorithm; }

        /// <summary>
        /// A count of zero gives an empty array; the bytes come from the "RNG" generator through
        /// FillRandomRange.
        /// </summary>
        public static byte[] GenerateRandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            FillRandomRange(bytes, 0, count);
            return bytes;
        }

        public static byte[] GetRandomBytes(RandomNumberGenerator generator, int count)
        {
            byte[] bytes = new byte[count];
            CopyRandomBytes(generator, bytes, 0, count);
            return bytes;
        }

        public static void FillRandomBytes(byte[] buffer) { FillRandomRange(buffer, 0, buffer.Length); }
        public static void FillWithRandom(RandomNumberGenerator generator, byte[] buffer) { CopyRandomBytes(generator, buffer, 0, buffer.Length); }
        /// <summary>
        /// Obtains a new generator through CreateRandomGeneratorSafe on every call, so the
        /// generator is not shared between calls.
        /// </summary>
        public static void FillRandomRange(byte[] buffer, int offset, int count) { CopyRandomBytes(CreateRandomGeneratorSafe("RNG"), buffer, offset, count); }

        /// <summary>
        /// The count is first reduced through ClampHelper.Min against the room left after offset;
        /// with a 10-byte buffer, offset 6 and count 8, the room is 4. The random bytes are
        /// produced in a separate array and then copied, so bytes before offset keep their values.
        /// </summary>
        public static void CopyRandomBytes(RandomNumberGenerator generator, byte[] buffer, int offset, int count)
        {
            count = ClampHelper.Min(count, buffer.Length - offset, 'ó', 218);
            byte[] random = new byte[count];
            AesEncryptStream.FillRandomBytes<RandomNumberGenerator>(generator, random, 'ɋ', 638);
            Array.Copy(random, 0, buffer, offset, count);
        }

        /// <summary>
        /// Hashes data with the named algorithm and signs the digest. The same name is passed on,
        /// so the signer is told which digest it received.
        /// </summary>
        public static byte[] SignWithAlgorithm(object key, byte[] data, string hashName)
        {
            HashAlgorithm hashAlgorithm = CreateHashAlgorithm(hashName);
            byte[] hash = (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(hashAlgorithm, data, 842, 813);
            return SignWithHashName(key, hash, hashName);
        }

        public static byte[] SignWithHashName(object key, byte[] hash, string hashName) { return SignWithOptions(key, hash, hashName, false); }
        /// <summary>
        /// Fills in the defaults: no PSS, the PSS hash set to hashName, a salt length of -1, the
        /// DER rather than raw signature format, and signing with the hash name.
        /// </summary>
        public static byte[] SignWithOptions(object key, byte[] hash, string hashName, bool usePss) { return SignDataCore(key, hash, hashName, usePss, hashName, -1, false, true); }
        /// <summary>
        /// includeHashName is fixed to true here, so the custom RSA SignRaw path can only be
        /// reached by calling SignDataCore directly.
        /// </summary>
        public static byte[] SignWithOptionsExtended(object key, byte[] hash, string hashName, bool usePss, string pssHashName, int saltLength, bool rawFormat) { return SignDataCore(key, hash, hashName, usePss, pssHashName, saltLength, rawFormat, true); }

        /// <summary>
        /// The runtime type of key selects the algorithm: boxed RSAParameters, boxed DSAParameters
        /// or KeyData. In the platform CryptoServiceProvider branches only hash and hashName are
        /// used, and usePss, pssHashName, saltLength and rawFormat have no effect.
        /// </summary>
        public static byte[] SignDataCore(object key, byte[] hash, string hashName, bool usePss, string pssHashName, int saltLength, bool rawFormat, bool includeHashName)
        {
            AsymmetricAlgorithm algorithm;
            if (key is RSAParameters)
            {
                algorithm = CreateAsymmetricAlgorithm("RSA");
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)algorithm;
                    BufferedStreamWriter.ImportKey<RSA>(rsa, (RSAParameters)key, 711, '˱');
                    return (byte[])RsaSigner.SignHash<RSACryptoServiceProvider, string>(rsa, hash, hashName, 289, 'ĵ');
                }
                // If the provider's "RSA" algorithm is neither RSACryptoServiceProvider nor
                // IRsaAlgorithm, this cast throws InvalidCastException.
                IRsaAlgorithm customRsa = (IRsaAlgorithm)algorithm;
                BufferedStreamWriter.ImportKey<RSA>(customRsa, (RSAParameters)key, 911, 'ι');
                // With includeHashName the hash name goes to SignHash; without it SignRaw signs
                // the bytes with no hash name. The PSS settings are passed to both.
                if (includeHashName)
                {
                    return (byte[])customRsa.SignHash(hash, hashName, usePss, pssHashName, saltLength);
                }
                return (byte[])customRsa.SignRaw(hash, usePss, pssHashName, saltLength);
            }
            if (key is DSAParameters)
            {
                algorithm = CreateAsymmetricAlgorithm("DSA");
                if (algorithm is DSACryptoServiceProvider)
                {
                    DSACryptoServiceProvider dsa = (DSACryptoServiceProvider)algorithm;
                    NamespaceList.ImportDsaParameters<DSA>(dsa, (DSAParameters)key, 642, 687);
                    return (byte[])CompressedPacket.SignDsaHash<string, DSACryptoServiceProvider>(dsa, hash, hashName, 223, 253);
                }
                DsaAlgorithm customDsa = (DsaAlgorithm)algorithm;
                customDsa.ImportKey((DSAParameters)key);
                // rawFormat only changes the custom DSA path, through SetSignatureFormat(1); the
                // platform DSA branch above never reads it.
                if (rawFormat)
                {
                    customDsa.SetSignatureFormat(1);
                }
                return (byte[])customDsa.SignHash(hash, hashName);
            }
            if (key is KeyData)
            {
                // The ECDSA branch uses neither hashName nor the PSS settings; only rawFormat,
                // through SetUseDer(false), changes its output.
                AgreementCalculator ecdsa = (AgreementCalculator)CreateAsymmetricAlgorithm("ECDSA");
                ecdsa.ImportKey((KeyData)key);
                if (rawFormat)
                {
                    ecdsa.SetUseDer(false);
                }
                return (byte[])ecdsa.SignHash(hash);
            }
            // Any other key type, for example a byte array, ends here, and the message includes
            // the key's ToString text.
            throw new CryptographicException("Cannot use \"" + key.ToString() + "\" algorithm for data signing.");
        }

        /// <summary>
        /// A CryptographicException raised while creating the hash, hashing or verifying becomes a
        /// false result instead of an exception; exceptions of other types still propagate.
        /// </summary>
        public static bool VerifySignature(object key, byte[] signature, byte[] data, string hashName)
        {
            try
            {
                HashAlgorithm hashAlgorithm = CreateHashAlgorithm(hashName);
                byte[] hash = (byte[])Asn1DigestReader.ComputeDigest<HashAlgorithm>(hashAlgorithm, data, 1021, 922);
                return VerifySignatureCore(key, signature, hash, hashName);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same defaults as SignWithOptions: no PSS, the PSS hash set to hashName, a salt
        /// length of -1, and includeHashName true.
        /// </summary>
        public static bool VerifySignatureCore(object key, byte[] signature, byte[] hash, string hashName) { return VerifySignatureFull(key, signature, hash, hashName, false, hashName, -1, true); }
        public static bool VerifySignatureOptions(object key, byte[] signature, byte[] hash, string hashName, bool usePss, string pssHashName, int saltLength) { return VerifySignatureFull(key, signature, hash, hashName, usePss, pssHashName, saltLength, true); }

        /// <summary>
        /// The checks run in a different order from SignDataCore: RSA first, then KeyData, and
        /// every other key falls through to DSA. A key that is not DSAParameters therefore fails at
        /// the DSAParameters cast, and that InvalidCastException is not caught by this handler.
        /// </summary>
        public static bool VerifySignatureFull(object key, byte[] signature, byte[] hash, string hashName, bool usePss, string pssHashName, int saltLength, bool includeHashName)
        {
            try
            {
                AsymmetricAlgorithm algorithm;
                if (key is RSAParameters)
                {
                    algorithm = CreateAsymmetricAlgorithm("RSA");
                    if (algorithm is RSACryptoServiceProvider)
                    {
                        RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)algorithm;
                        BufferedStreamWriter.ImportKey<RSA>(rsa, (RSAParameters)key, 336, 'Ŧ');
                        return BufferedWriteStream.VerifyRsaHash<string, RSACryptoServiceProvider>(rsa, hash, hashName, signature, 936, 'ϯ');
                    }
                    IRsaAlgorithm customRsa = (IRsaAlgorithm)algorithm;
                    BufferedStreamWriter.ImportKey<RSA>(customRsa, (RSAParameters)key, 111, 'Y');
                    // includeHashName and the PSS settings reach only the custom RSA verifier; the
                    // platform branch above passes just the hash, the hash name and the signature.
                    return customRsa.VerifyHash(hash, hashName, signature, usePss, pssHashName, saltLength, includeHashName);
                }
                if (key is KeyData)
                {
                    AgreementCalculator ecdsa = (AgreementCalculator)CreateAsymmetricAlgorithm("ECDSA");
                    ecdsa.ImportKey((KeyData)key);
                    // ECDSA verification uses only the hash and the signature; hashName is not
                    // passed on.
                    return ecdsa.VerifyHash(hash, signature);
                }
                algorithm = CreateAsymmetricAlgorithm("DSA");
                if (algorithm is DSACryptoServiceProvider)
                {
                    DSACryptoServiceProvider dsa = (DSACryptoServiceProvider)algorithm;
                    NamespaceList.ImportDsaParameters<DSA>(dsa, (DSAParameters)key, 582, 619);
                    return PpmdEncoder.VerifyDsaHash<DSACryptoServiceProvider, string>(dsa, hash, hashName, signature, 'ϗ', 1020);
                }
                DsaAlgorithm customDsa = (DsaAlgorithm)algorithm;
                customDsa.ImportKey((DSAParameters)key);
                return customDsa.VerifyHash(hash, hashName, signature);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// label, parameters and hashName are null, so these options have no effect on this path.
        /// </summary>
        public static byte[] EncryptData(object key, byte[] data, bool useOaep) { return EncryptDataCore(key, data, useOaep, null, null, null); }

        /// <summary>
        /// Only RSA keys can encrypt. A DSAParameters key only changes the name shown in the
        /// exception message to "DSA", and any other key reports "UNKNOWN".
        /// </summary>
        public static byte[] EncryptDataCore(object key, byte[] data, bool useOaep, byte[] label, object parameters, string hashName)
        {
            string algorithmName = "UNKNOWN";
            if (key is RSAParameters)
            {
                algorithmName = "RSA";
                AsymmetricAlgorithm algorithm = CreateAsymmetricAlgorithm(algorithmName);
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)algorithm;
                    BufferedStreamWriter.ImportKey<RSA>(rsa, (RSAParameters)key, 899, 'ε');
                    // The platform provider receives only data and useOaep; label, parameters and
                    // hashName reach only the custom RSA Encrypt below.
                    return (byte[])WebSocketConnection.ApplyRsa<RSACryptoServiceProvider>(rsa, data, useOaep, 'ͼ', 854);
                }
                IRsaAlgorithm customRsa = (IRsaAlgorithm)algorithm;
                BufferedStreamWriter.ImportKey<RSA>(customRsa, (RSAParameters)key, 786, '̤');
                return (byte[])customRsa.Encrypt(data, useOaep, label, parameters, hashName);
            }
            if (key is DSAParameters)
            {
                algorithmName = "DSA";
            }
            throw new CryptographicException("Algorithm \"" + algorithmName + "\" cannot be used to for public-key data encryption.");
        }

        public static byte[] DecryptData(object key, byte[] data, bool useOaep) { return DecryptDataCore(key, data, useOaep, null, null, null); }

        public static byte[] DecryptDataCore(object key, byte[] data, bool useOaep, byte[] label, object parameters, string hashName)
        {
            string algorithmName = "UNKNOWN";
            if (key is RSAParameters)
            {
                algorithmName = "RSA";
                AsymmetricAlgorithm algorithm = CreateAsymmetricAlgorithm(algorithmName);
                if (algorithm is RSACryptoServiceProvider)
                {
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)algorithm;
                    BufferedStreamWriter.ImportKey<RSA>(rsa, (RSAParameters)key, 332, 'ź');
                    // Encryption and decryption both go through WebSocketConnection.ApplyRsa and
                    // differ only in their trailing arguments.
                    return (byte[])WebSocketConnection.ApplyRsa<RSACryptoServiceProvider>(rsa, data, useOaep, 'ˏ', 740);
                }
                IRsaAlgorithm customRsa = (IRsaAlgorithm)algorithm;
                BufferedStreamWriter.ImportKey<RSA>(customRsa, (RSAParameters)key, 889, '\u034F');
                return (byte[])customRsa.Decrypt(data, useOaep, label, parameters, hashName);
            }
            if (key is DSAParameters)
            {
                algorithmName = "DSA";
            }
            throw new CryptographicException("Algorithm \"" + algorithmName + "\" cannot be used to for public-key data decryption.");
        }

        public static byte[] ToMagnitudeBytes(BigNumber value) { return StripLeadingZero(value.ToByteArray()); }

        /// <summary>
        /// Removes at most one leading zero byte: {0x00, 0x80} becomes {0x80}, {0x00, 0x00, 0x01}
        /// becomes {0x00, 0x01}, and {0x00} becomes an empty array. The input must be non-empty,
        /// because bytes[0] is read first.
        /// </summary>
        public static byte[] StripLeadingZero(byte[] bytes)
        {
            if (bytes[0] == 0)
            {
                byte[] trimmed = new byte[bytes.Length - 1];
                ServerEventForwarder.CopyArray<Array, Array>(bytes, 1, trimmed, 0, trimmed.Length, 81, '\u0006');
                bytes = trimmed;
            }
            return bytes;
        }

        public static byte[] ToSignedBytes(BigNumber value) { return PrependSignByte(value.ToByteArray()); }

        /// <summary>
        /// When the first byte has its top bit set, a zero byte is put in front so that a
        /// two's-complement reader sees a positive number: {0x80, 0x01} becomes {0x00, 0x80, 0x01}.
        /// Otherwise the same array is returned.
        /// </summary>
        public static byte[] PrependSignByte(byte[] bytes)
        {
            if (bytes[0] > 127)
            {
                byte[] padded = new byte[bytes.Length + 1];
                ServerEventForwarder.CopyArray<Array, Array>(bytes, 0, padded, 1, bytes.Length, 723, 'ʄ');
                padded[0] = 0;
                bytes = padded;
            }
            return bytes;
        }

        public static int GetMinKeySize(KeySizes sizes) { return MessageQueue.GetMinSize<KeySizes>(sizes, 542, 519); }
        /// <summary>
        /// The maximum and the step share one reader, DigestAlgorithmSet.ReadKeySize, and differ
        /// only in their trailing arguments.
        /// </summary>
        public static int GetMaxKeySize(KeySizes sizes) { return DigestAlgorithmSet.ReadKeySize<KeySizes>(sizes, 12, 51); }
        public static int GetKeySizeStep(KeySizes sizes) { return DigestAlgorithmSet.ReadKeySize<KeySizes>(sizes, 363, 341); }

        /// <summary>
        /// A size is accepted when any range contains it and it lies on that range's step grid; a
        /// step of zero allows only the minimum. With a range from 128 to 256 in steps of 64, a
        /// size of 192 passes (offset 64) and 160 fails (offset 32). An empty array returns false.
        /// </summary>
        public static bool IsValidKeySize(KeySizes[] legalSizes, int keySize)
        {
            for (int i = 0; i < legalSizes.Length; i++)
            {
                KeySizes sizes = legalSizes[i];
                if (keySize >= GetMinKeySize(sizes) && keySize <= GetMaxKeySize(sizes))
                {
                    int offset = keySize - GetMinKeySize(sizes);
                    int step = GetKeySizeStep(sizes);
                    if (step == 0 ? offset == 0 : offset % step == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Always throws. Zero serves as the "not yet set" marker, so min ends as the smallest
        /// minimum, max as the largest maximum, and step as the first non-zero step in array order.
        /// For {64..64 step 0} and {128..256 step 64} the message reads "multiple of 64 bits
        /// between 64 and 256".
        /// </summary>
        public static void ThrowInvalidKeySize(KeySizes[] legalSizes)
        {
            int min = 0;
            int max = 0;
            int step = 0;
            for (int i = 0; i < legalSizes.Length; i++)
            {
                KeySizes sizes = legalSizes[i];
                if (min == 0 || GetMinKeySize(sizes) < min)
                {
                    min = GetMinKeySize(sizes);
                }
                if (max == 0 || GetMaxKeySize(sizes) > max)
                {
                    max = GetMaxKeySize(sizes);
                }
                if (step == 0)
                {
                    step = GetKeySizeStep(sizes);
                }
            }

            object[] parts = new object[7];
            parts[0] = "Invalid key size: must be a multiple of ";
            parts[1] = step;
            parts[2] = " bits between ";
            parts[3] = min;
            parts[4] = " and ";
            parts[5] = max;
            parts[6] = ".";
            throw new CryptographicException(TextValue2.JoinStrings(parts, 1006, 'Ͽ'));
        }

        /// <summary>
        /// Returns the total number of bytes written to output. The tail of every read is held in
        /// pending, so the last bytes of the stream always go through TransformFinalBlock rather
        /// than TransformBlock.
        /// </summary>
        public static int TransformStream(ICryptoTransform transform, Stream input, Stream output)
        {
            int blockSize = GetInputBlockSize(transform);
            // The buffer holds whole blocks.
            byte[] buffer = new byte[blockSize * 1000];
            byte[] pending = new byte[blockSize];
            bool hasPending = false;
            int read;
            int total = 0;
            int written = 0;
            int pendingLength = pending.Length;

            // A read of zero ends the loop. Any block still pending is then finalized below.
            // TransformBlock consumes all the input it is given, even when it returns fewer bytes,
            // so nothing is carried to the next read and each read fills the buffer from its start.
            while ((read = ReflectiveCryptoConfig.ReadFromStream<Stream>(input, buffer, 0, buffer.Length, 108, 'u')) > 0)
            {
                int available = read;
                int consumed = 0;

                // Data held back from the previous read is completed first. A short pending block
                // is filled from the start of the new read, and if the read does not go beyond
                // that fill, the loop continues and the block stays pending.
                if (hasPending)
                {
                    if (pendingLength < blockSize)
                    {
                        int take = ClampHelper.Min(available, blockSize - pendingLength, 'ɂ', 619);
                        ServerEventForwarder.CopyArray<Array, Array>(buffer, 0, pending, pendingLength, take, 48, 'g');
                        available -= take;
                        pendingLength += take;
                        if (available == 0)
                        {
                            continue;
                        }

                        // consumed marks where the unused part of the buffer begins, and both the
                        // tail copy and TransformBlock below start counting from it.
                        consumed = take;
                    }

                    // The full pending block is transformed in place into pending itself and
                    // written out before the new tail is stored.
                    written = transform.TransformBlock(pending, 0, pendingLength, pending, 0);
                    PacketCapture.WriteToStream<Stream>(output, pending, 0, written, '¹', 'ï');
                    total += written;
                    hasPending = false;
                }

                // With a 16-byte block and 40 new bytes, 8 bytes are held back and 32 are
                // transformed. A multiple such as 32 holds back a whole block of 16, so a stream
                // whose length is a multiple of the block size still leaves data for the final
                // block.
                pendingLength = available % blockSize;
                if (pendingLength == 0)
                {
                    pendingLength = ClampHelper.Min(available, pending.Length, '+', 2);
                }

                ServerEventForwarder.CopyArray<Array, Array>(buffer, consumed + available - pendingLength, pending, 0, pendingLength, 290, 'ŵ');
                available -= pendingLength;
                hasPending = true;
                // When everything left was moved into pending, TransformBlock is skipped and zero
                // bytes are written.
                written = available > 0 ? transform.TransformBlock(buffer, consumed, available, buffer, 0) : 0;
                PacketCapture.WriteToStream<Stream>(output, buffer, 0, written, 'δ', 'Ϣ');
                total += written;
            }

            if (hasPending)
            {
                // Holds at most one block. For a stream that was empty from the start the loop
                // never ran, hasPending is false, and nothing is finalized.
                byte[] last = transform.TransformFinalBlock(pending, 0, pendingLength);
                output.Write(last, 0, last.Length);
                total += last.Length;
            }

            return total;
        }

        /// <summary>
        /// Searches [low, high] for a prime congruent to residue modulo modulus. If g =
        /// gcd(residue, modulus) is not 1, every number in that class is divisible by g, so g is
        /// returned when low ≤ g ≤ high and null otherwise.
        /// </summary>
        private static BigNumber FindPrime(BigNumber low, BigNumber high, BigNumber residue, BigNumber modulus)
        {
            BigNumber divisor = residue.Gcd(modulus);
            BigNumber two = BigNumber.ValueOf(2L);

            if (!HeaderField.AreObjectsEqual<object, object>(divisor, BigNumber.One, 996, 943))
            {
                if (low.CompareTo(divisor) > 0 || divisor.CompareTo(high) > 0)
                {
                    return null;
                }
                return divisor;
            }

            // An odd modulus m is doubled, and the residue is moved to the odd member of its
            // class: for r = 4 and m = 7, (1 - 4) mod 2 = 1, giving r' = 7 + 4 = 11 modulo 14. 11
            // is odd and still ≡ 4 mod 7.
            if (modulus.TestBit(0))
            {
                return FindPrime(low, high, BigNumber.One.Subtract(residue).Mod(two).Multiply(modulus).Add(residue), modulus.Multiply(two));
            }

            // Moves low up to the first value at or above it in the residue class. For low 100,
            // residue 11 and modulus 14, (11 - 100) mod 14 = 9, so the search starts at 109, and
            // 109 mod 14 = 11.
            low = residue.Subtract(low).Mod(modulus).Add(low);
            if (low.CompareTo(high) == 1)
            {
                return null;
            }

            PrimeStepper stepper = new PrimeStepper(low, high, modulus);
            // Candidates come from a PrimeStepper seeded with the first value, high and modulus.
            // The first one that passes IsProbablePrime(20) is returned, and null means none
            // passed.
            for (BigNumber candidate = stepper.Next(); candidate != null; candidate = stepper.Next())
            {
                if (candidate.IsProbablePrime(20))
                {
                    return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// Each pass picks a random start in [low, high] and searches a bounded window from it. The
        /// attempt count is compared for equality, so the full search from low runs only on the
        /// 16th pass. That pass is the only place the method returns null, meaning the whole range
        /// holds no match.
        /// </summary>
        public static BigNumber GeneratePrime(BigNumber low, BigNumber high, BigNumber residue, BigNumber modulus, Random random)
        {
            int attempts = 0;
            while (true)
            {
                BigNumber candidate;
                if (++attempts == 16)
                {
                    candidate = FindPrime(low, high, residue, modulus);
                    if (candidate == null)
                    {
                        return null;
                    }
                    if (FindPrime(candidate, high, residue, modulus) == null)
                    {
                        return candidate;
                    }
                }

                BigNumber range = high.Subtract(low);
                do
                {
                    // Draws with range.BitLength() bits are repeated until one does not exceed
                    // range, which keeps candidate + low within [low, high].
                    candidate = new BigNumber(range.BitLength(), random);
                }
                while (candidate.CompareTo(range) > 0);

                candidate = candidate.Add(low);
                // The window reaches modulus times the bit length of high past the start, capped
                // at high. With modulus 2 and a 512-bit high, the window covers 1024 beyond the
                // start.
                BigNumber limit = candidate.Add(modulus.Multiply(BigNumber.ValueOf((long)high.BitLength())));
                if (limit.CompareTo(high) > 0)
                {
                    limit = high;
                }

                candidate = FindPrime(candidate, limit, residue, modulus);
                if (candidate != null)
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// Reads a DER SEQUENCE (tag 48) holding two INTEGERs (tag 2) and copies their raw content
        /// bytes, including any leading zero, into result. Input that is null, shorter than 6 bytes
        /// or malformed returns false rather than throwing.
        /// </summary>
        public static bool TryReadIntegerPair(byte[] data, IntegerPair result)
        {
            int length = data == null ? 0 : data.Length;
            if (length < 6)
            {
                return false;
            }

            int index = 0;
            int sequenceLength = 0;
            if (data[index++] != 48)
            {
                return false;
            }

            int size = data[index++] & 255;
            // In the long form the low 7 bits give the number of length bytes, at most 4. -129 is
            // ~0x80, so the mask clears the top bit: 0x81 0x90 gives one length byte and a
            // sequence length of 144.
            if ((size & 128) > 0)
            {
                size &= -129;
                if (size > 4)
                {
                    return false;
                }

                for (int i = 0; i < size; i++)
                {
                    if (index >= length)
                    {
                        return false;
                    }
                    sequenceLength = sequenceLength << 8 | data[index++] & 255;
                }
            }
            else
            {
                sequenceLength = size;
            }

            // The sequence length is checked only to fit within data; it is not compared with the
            // sizes of the integers.
            if (index + sequenceLength > length)
            {
                return false;
            }
            if (data[index++] != 2)
            {
                return false;
            }

            // Each integer's length is read from a single byte with no long-form handling; a
            // length byte of 0x21 means 33 content bytes.
            size = data[index++] & 255;
            if (index + size > length)
            {
                return false;
            }
            result.First = new byte[size];
            ServerEventForwarder.CopyArray<Array, Array>(data, index, result.First, 0, size, 100, '3');
            index += size;
            if (index >= length)
            {
                return false;
            }
            if (data[index++] != 2)
            {
                return false;
            }

            if (index >= length)
            {
                return false;
            }
            size = data[index++] & 255;
            if (index + size > length)
            {
                return false;
            }
            result.Second = new byte[size];
            ServerEventForwarder.CopyArray<Array, Array>(data, index, result.Second, 0, size, 697, 'ˮ');
            return true;
        }

        /// <summary>
        /// Makes an INTEGER body minimal and positive. A 0x00 is added when the top bit of the
        /// first byte is set, and one leading 0x00 is removed when the next byte is below 0x80:
        /// {0x80, 0x01} becomes {0x00, 0x80, 0x01}, and {0x00, 0x00, 0x7F} becomes {0x00, 0x7F}.
        /// The length guards leave {0x80} and {0x00, 0x05} unchanged.
        /// </summary>
        public static byte[] NormalizeInteger(byte[] value)
        {
            int length = value.Length;
            if (length > 1 && (value[0] & 255) >= 128)
            {
                byte[] padded = new byte[length + 1];
                ServerEventForwarder.CopyArray<Array, Array>(value, 0, padded, 1, length, 898, 'ϕ');
                return padded;
            }

            if (length > 2 && value[0] == 0 && (value[1] & 255) < 128)
            {
                byte[] trimmed = new byte[length - 1];
                ServerEventForwarder.CopyArray<Array, Array>(value, 1, trimmed, 0, trimmed.Length, 940, 'ϻ');
                return trimmed;
            }

            return value;
        }

        /// <summary>
        /// Writes 0x30, the length, and then 0x02, length and body for each integer; contentLength
        /// counts the two bodies plus their four header bytes. For two 33-byte integers it is 70,
        /// which fits the short form, for 72 bytes in total. For two 65-byte integers it is 134, so
        /// 0x81 is added and the total is 137 bytes.
        /// </summary>
        public static byte[] EncodeDerSignature(byte[] first, byte[] second)
        {
            byte[] result;
            int index = 0;
            first = NormalizeInteger(first);
            second = NormalizeInteger(second);
            int contentLength = first.Length + second.Length + 4;

            if ((contentLength & 128) > 0)
            {
                result = new byte[contentLength + 3];
                result[index++] = 48;
                result[index++] = 129;
            }
            else
            {
                result = new byte[contentLength + 2];
                result[index++] = 48;
            }

            result[index++] = (byte)(contentLength & 255);
            result[index++] = 2;
            // Each integer's length is written as a single byte, in the same short form that
            // TryReadIntegerPair reads back.
            result[index++] = (byte)(first.Length & 255);
            ServerEventForwarder.CopyArray<Array, Array>(first, 0, result, index, first.Length, 39, 'p');
            index += first.Length;
            result[index++] = 2;
            result[index++] = (byte)(second.Length & 255);
            ServerEventForwarder.CopyArray<Array, Array>(second, 0, result, index, second.Length, 261, 'Œ');
            return result;
        }
    }
}
