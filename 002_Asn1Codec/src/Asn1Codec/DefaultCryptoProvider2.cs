/*
 * Implements the default provider. It advertises supported algorithm names in lists built once in
 * the constructor, and it builds algorithm objects from the project's own classes, plus
 * RNGCryptoServiceProvider for random numbers. Each Create* method derives a key from the name
 * through GetPathPart and compares it with ordinal == against lowercase literals, throwing
 * CryptographicException when nothing matches. The Create* methods accept more names than the
 * lists advertise, for example sha3-256, twofish and chacha20, so an Is*Name check can return
 * false for a name its Create* method still builds. Fallback hash names and default hash creation
 * are the same as the plain ones.
 */
using System.Collections;
using System.Security.Cryptography;
namespace Asn1Codec {
internal sealed partial class DefaultCryptoProvider2 : CryptoProviderBase2
{
    public const string DefaultProviderName = "/n software Default Crypto Provider";

    /// <summary>
    /// Holds the keyed-hash name list in its M member, which GetKeyedHashNames returns.
    /// </summary>
    private Cqk.alj F;

    /// <summary>
    /// The lists hold exactly the names added here. Adding a Create* branch does not make a name
    /// visible to the Is*Name checks unless that name is also added to the matching list.
    /// </summary>
    public DefaultCryptoProvider2()
    {
        F = new Cqk.alj();
        AsymmetricNames = new ObjectStack2();
        HashNames = new ObjectStack2();
        F.M = new ObjectStack2();
        RandomNames = new ObjectStack2();
        SymmetricNames = new ObjectStack2();
        AsymmetricNames.Add("rsa");
        AsymmetricNames.Add("dsa");
        AsymmetricNames.Add("elgamal");
        AsymmetricNames.Add("ecc");
        // Both the dashed and undashed SHA-2 forms are listed, so either passes IsHashName,
        // matching CreateHashAlgorithm. sha-1 is accepted there but not listed here, so
        // IsHashName("sha-1") returns false.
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
        F.M.Add("hmacsha1");
        F.M.Add("hmacsha256");
        F.M.Add("hmacmd5");
        F.M.Add("hmacsha224");
        F.M.Add("hmacsha384");
        F.M.Add("hmacsha512");
        F.M.Add("hmacripemd160");
        // rc4 appears here as a random-number source and, as arcfour, in the symmetric list. Their
        // Create methods map them to different classes.
        RandomNames.Add("rng");
        RandomNames.Add("rc4");
        SymmetricNames.Add("aes");
        // aesgcm is listed. aes-gcm is accepted by CreateSymmetricAlgorithm but not listed, so
        // IsSymmetricName("aes-gcm") returns false.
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

    public override string ProviderName()
    {
        return "/n software Default Crypto Provider";
    }

    public override IList GetAsymmetricNames()
    {
        return AsymmetricNames;
    }

    public override IList GetHashNames()
    {
        return HashNames;
    }

    /// <summary>
    /// With no separate fallback set, the fallback check reuses the main hash list, just as
    /// CreateDefaultHashAlgorithm reuses the main factory.
    /// </summary>
    public override IList GetFallbackHashNames()
    {
        return GetHashNames();
    }

    public override IList GetKeyedHashNames()
    {
        return F.M;
    }

    public override IList GetRandomNames()
    {
        return RandomNames;
    }

    public override IList GetSymmetricNames()
    {
        return SymmetricNames;
    }

    public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
    {
        // The key is compared with ==, which is ordinal and case-sensitive, so only a key that
        // exactly equals one of these lowercase literals is accepted.
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 376, 335);
        if (key == "rsa")
        {
            return new CustomRsa();
        }

        if (key == "dsa")
        {
            return new ManagedDsa2();
        }

        if (key == "elgamal")
        {
            return new ElGamalKeyAlgorithm();
        }

        if (key == "ecc")
        {
            return new EcUtilities();
        }

        if (key == "ecdsa" || key == "ecdh")
        {
            // This provider's EC engine runs its own (managed) code, not the platform's CNG.
            CryptoEngine engine = new CryptoEngine();
            engine.SetIsEphemeral(false);
            return engine;
        }

        // The error message quotes the caller's original name, not the derived key.
        throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
    }

    public override HashAlgorithm CreateHashAlgorithm(string name)
    {
        // Branches are tried top to bottom and the first match returns. sha512/224 and sha512/256
        // are separate exact keys, not variants caught by the sha512 test.
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 68, 115);
        if (key == "sha1" || key == "sha-1")
        {
            return new Sha1Hash();
        }

        if (key == "md2")
        {
            return new Md2Hash();
        }

        if (key == "md4")
        {
            return new Md4Hash();
        }

        if (key == "md5")
        {
            return new Md5Hash();
        }

        if (key == "md5sha1")
        {
            return new CombinedHashAlgorithm();
        }

        if (key == "sha224" || key == "sha-224")
        {
            return new Sha224Hash();
        }

        if (key == "sha256" || key == "sha-256")
        {
            return new Sha256Hash();
        }

        if (key == "sha384" || key == "sha-384")
        {
            return new Sha384Hash();
        }

        if (key == "sha512" || key == "sha-512")
        {
            return new Sha512Hash();
        }

        if (key == "sha512/224" || key == "sha-512/224")
        {
            return new WideHash224();
        }

        if (key == "sha512/256" || key == "sha-512/256")
        {
            return new WideHash256();
        }

        // Three spellings, ripemd160, ripemd-160 and md160, all build Ripemd160Hash.
        if (key == "ripemd160" || key == "ripemd-160" || key == "md160")
        {
            return new Ripemd160Hash();
        }

        if (key == "sha3_224" || key == "sha3-224")
        {
            return new Keccak224Hash();
        }

        if (key == "sha3_256" || key == "sha3-256")
        {
            return new Keccak256Hash();
        }

        if (key == "sha3_384" || key == "sha3-384")
        {
            return new Keccak384Hash();
        }

        if (key == "sha3_512" || key == "sha3-512")
        {
            return new KeccakBase();
        }

        throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
    }

    public override HashAlgorithm CreateDefaultHashAlgorithm(string name)
    {
        // Every name therefore gets the same matches and the same unsupported-name exception as
        // CreateHashAlgorithm.
        return CreateHashAlgorithm(name);
    }

    public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
    {
        // Accepts the same seven literals that the keyed-hash list in F.M holds, so
        // IsKeyedHashName and this method agree on names.
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 90, 109);
        if (key == "hmacsha1")
        {
            return new HmacSha12();
        }

        if (key == "hmacmd5")
        {
            return new HmacMd54();
        }

        if (key == "hmacsha256")
        {
            return new HmacSha2562();
        }

        if (key == "hmacsha224")
        {
            return new HmacSha2242();
        }

        if (key == "hmacsha384")
        {
            return new HmacSha3842();
        }

        if (key == "hmacsha512")
        {
            return new HmacSha5122();
        }

        if (key == "hmacripemd160")
        {
            return new HmacRipemd160();
        }

        throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
    }

    public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 141, 186);
        if (key == "rng")
        {
            // Each call returns a new platform generator, which the caller must dispose.
            return new RNGCryptoServiceProvider();
        }

        if (key == "rc4")
        {
            return new Rc4Generator();
        }

        throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
    }

    public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
    {
        // Beyond the listed names, this also accepts twofish, idea, rc4, tea, xtea, blocktea,
        // xxtea, correctedblocktea, rijndael, aes-gcm and chacha20.
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 921, 942);
        if (key == "aes")
        {
            return new AesCore();
        }

        if (key == "3des" || key == "tripledes")
        {
            return new TripleDesCore();
        }

        // "des" builds BlowfishRounds, while "blowfish" builds BlowfishCipherAlgorithm. These are separate branches.
        if (key == "des")
        {
            return new BlowfishRounds();
        }

        if (key == "rc2")
        {
            return new Rc2Algorithm2();
        }

        if (key == "cast5" || key == "cast128")
        {
            return new XP();
        }

        if (key == "blowfish")
        {
            return new BlowfishCipherAlgorithm();
        }

        if (key == "twofish")
        {
            return new TwofishEngineAlgorithm();
        }

        if (key == "idea")
        {
            return new kwo170n.IdeaManaged();
        }

        // rc4 and arcfour build the same class here, while CreateRandomNumberGenerator maps rc4 to
        // Rc4Generator.
        if (key == "rc4" || key == "arcfour")
        {
            return new RandomMasker();
        }

        if (key == "tea")
        {
            return new TeaCipher();
        }

        if (key == "xtea" || key == "blocktea")
        {
            return new SspiNativeMethods();
        }

        if (key == "xxtea" || key == "correctedblocktea")
        {
            return new ql();
        }

        if (key == "rijndael")
        {
            return new ir();
        }

        if (key == "aes-gcm" || key == "aesgcm")
        {
            return new GaloisCounterMode();
        }

        if (key == "chacha20")
        {
            return new ChaCha20Engine();
        }

        throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
    }

    internal sealed class ProviderState
    {
        internal INodeTriple Config;

        internal ProviderState()
        {
        }
    }
}
}
