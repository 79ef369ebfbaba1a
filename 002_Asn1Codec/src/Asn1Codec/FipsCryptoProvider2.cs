/*
 * Implements the FIPS-mode provider. Its main factories build only classes from
 * System.Security.Cryptography, some held as Type values in static fields. The constructor builds
 * every list once, adding aes only when AesType is non-null, and the Get*Names methods return
 * those lists. Create* methods derive a key through GetPathPart, match it against lowercase
 * literals and throw CryptographicException otherwise. CreateDefaultHashAlgorithm is the one path
 * that still yields MD5 and the MD5/SHA-1 combination, through the project's managed classes, and
 * those two names are the extra entries in the fallback list.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Asn1Codec {

internal sealed class FipsCryptoProvider2 : CryptoProviderBase2
{
    public const string FipsProviderName = "/n software Default FIPS-Compliant Crypto Provider";

    /// <summary>
    /// Holds the keyed-hash names for this provider. The inherited KeyedHashNames field instead
    /// holds the asymmetric names rsa and dsa, which GetAsymmetricNames returns.
    /// </summary>
    private ArrayList FipsKeyedHashNames;

    /// <summary>
    /// CompletedItems holds the symmetric names and PendingItems the fallback hash names, as
    /// GetSymmetricNames and GetFallbackHashNames show.
    /// </summary>
    private MelmeTro.help.odata.pg_publishlogs_rst.ArrayListPair NameLists;

    private static readonly Type AesType = MelmeTro.BeldeVio.ReadItem.Y<string>("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 142, '\u00F9');

    private static readonly Type Sha256Type = MelmeTro.BeldeVio.ReadItem.Y<string>("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", 290, '\u0155');

    /// <summary>
    /// Type.GetType returns null rather than throwing when the named type cannot be resolved, so
    /// these two fields can be null.
    /// </summary>
    private static readonly Type Sha384Type = Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

    private static readonly Type Sha512Type = Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

    /// <summary>
    /// The fallback list is built only after FipsHashNames is filled, because AddRange copies its
    /// entries at that moment. A name added to FipsHashNames later would not reach the fallback
    /// list.
    /// </summary>
    public FipsCryptoProvider2()
    {
        NameLists = new MelmeTro.help.odata.pg_publishlogs_rst.ArrayListPair();
        KeyedHashNames = new ArrayList();
        FipsHashNames = new ArrayList();
        NameLists.PendingItems = new ArrayList();
        FipsKeyedHashNames = new ArrayList();
        FipsRandomNames = new ArrayList();
        NameLists.CompletedItems = new ArrayList();
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(KeyedHashNames, "rsa", 476, '\u01CA');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(KeyedHashNames, "dsa", 866, '\u0374');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha1", 83, 'E');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha256", 245, '\u00E3');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha-256", 670, '\u0288');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha384", 1021, '\u03EB');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha-384", 148, '\u0082');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha512", 527, '\u0219');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsHashNames, "sha-512", 856, '\u034E');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsKeyedHashNames, "hmacsha1", 35, '5');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsKeyedHashNames, "hmacsha256", 850, '\u0344');
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(FipsRandomNames, "rng", 175, '\u00B9');
        // aes is advertised only when AesType is non-null, matching the same null check in
        // CreateSymmetricAlgorithm.
        if (AesType != null)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(NameLists.CompletedItems, "aes", 893, '\u036B');
        }

        NameLists.CompletedItems.Add("3des");
        NameLists.CompletedItems.Add("tripledes");
        // For example, the fallback list becomes the FipsHashNames entries followed by md5 and
        // md5sha1, so IsFallbackHashName("md5") is true while IsHashName("md5") is false.
        NameLists.PendingItems.AddRange(FipsHashNames);
        NameLists.PendingItems.Add("md5");
        NameLists.PendingItems.Add("md5sha1");
    }

    public override string ProviderName()
    {
        return "/n software Default FIPS-Compliant Crypto Provider";
    }

    public override IList GetAsymmetricNames()
    {
        return KeyedHashNames;
    }

    public override IList GetHashNames()
    {
        return FipsHashNames;
    }

    public override IList GetFallbackHashNames()
    {
        return NameLists.PendingItems;
    }

    public override IList GetKeyedHashNames()
    {
        return FipsKeyedHashNames;
    }

    public override IList GetRandomNames()
    {
        return FipsRandomNames;
    }

    public override IList GetSymmetricNames()
    {
        return NameLists.CompletedItems;
    }

    public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 699, 652);
        if (key == "rsa")
        {
            // Each call returns a new platform object, which the caller must dispose.
            return new RSACryptoServiceProvider();
        }

        if (key == "dsa")
        {
            return new DSACryptoServiceProvider();
        }

        throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
    }

    public override HashAlgorithm CreateHashAlgorithm(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 452, 499);
        // Only the undashed sha1 is accepted here, unlike the default provider, which also takes
        // sha-1.
        if (key == "sha1")
        {
            return new SHA1CryptoServiceProvider();
        }

        if (key == "sha256" || key == "sha-256")
        {
            return (HashAlgorithm)HashSeedDeriver.CreateInstanceOfType<Type>(Sha256Type, 643, 756);
        }

        if (key == "sha384" || key == "sha-384")
        {
            return (HashAlgorithm)HashSeedDeriver.CreateInstanceOfType<Type>(Sha384Type, 237, 154);
        }

        if (key == "sha512" || key == "sha-512")
        {
            return (HashAlgorithm)HashSeedDeriver.CreateInstanceOfType<Type>(Sha512Type, 53, 66);
        }

        // MD5 gets its own message, so a FIPS refusal can be told apart from an unknown name.
        // CreateDefaultHashAlgorithm catches md5 before it reaches this point.
        if (key == "md5" || key == "md24")
        {
            throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
        }

        throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
    }

    public override HashAlgorithm CreateDefaultHashAlgorithm(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 902, 945);
        // These two names are checked before delegating, so they bypass the FIPS refusal in
        // CreateHashAlgorithm and build managed classes. Every other name takes the normal path.
        if (key == "md5")
        {
            return new Md5Hash();
        }

        if (key == "md5sha1")
        {
            return new CombinedHashAlgorithm();
        }

        // The original name, not the derived key, is passed on, so CreateHashAlgorithm derives the
        // key again.
        return CreateHashAlgorithm(name);
    }

    public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 348, 363);
        if (key == "hmacsha1")
        {
            return new HMACSHA1();
        }

        if (key == "hmacsha256")
        {
            return new HMACSHA256();
        }

        throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
    }

    public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 843, 892);
        if (key == "rng")
        {
            return new RNGCryptoServiceProvider();
        }

        throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
    }

    public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
    {
        string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 39, 16);
        // When AesType is null, aes skips this branch and ends at the final unsupported-name
        // exception, not a FIPS-specific message.
        if (key == "aes" && AesType != null)
        {
            return (SymmetricAlgorithm)HashSeedDeriver.CreateInstanceOfType<Type>(AesType, 15, 120);
        }

        if (key == "3des" || key == "tripledes")
        {
            // Both spellings build the same platform Triple DES class.
            return new TripleDESCryptoServiceProvider();
        }

        throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
    }
}
}
