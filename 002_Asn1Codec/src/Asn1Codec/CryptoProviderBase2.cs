/*
 * Defines the abstract contract for a pluggable crypto provider and keeps one process-wide current
 * provider in a static field. That field starts as a DefaultCryptoProvider2. SelectProvider and
 * ApplyProvider replace it, either with a ready provider object or by resolving a provider name
 * string, and GetDefaultProvider hands it out. Each concrete provider fills some of the name lists
 * and implements the abstract Get*Names and Create* methods. The Is*Name helpers here test a name
 * against those lists with EqualsIgnoreCase, and return false instead of throwing when a list is
 * missing or malformed.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
namespace Asn1Codec {

internal abstract class CryptoProviderBase2
{
    /// <summary>
    /// All callers share this field. Each ApplyProvider call replaces it outright, so a provider
    /// obtained earlier from GetDefaultProvider keeps working but is no longer the current one.
    /// </summary>
    private static CryptoProviderBase2 CurrentProvider = new DefaultCryptoProvider2();

    /// <summary>
    /// Each subclass sets only some of these fields. Read the lists through the abstract Get*Names
    /// methods, which each subclass maps to the lists it actually filled.
    /// </summary>
    internal IList AsymmetricNames;

    internal IList HashNames;

    internal IList RandomNames;

    internal IList SymmetricNames;

    internal System.Collections.ArrayList KeyedHashNames;

    internal System.Collections.ArrayList FipsHashNames;

    internal System.Collections.ArrayList FipsRandomNames;

    protected CryptoProviderBase2()
    {
    }

    public static object GetDictionaryValue(IDictionary dictionary, object key)
    {
        return dictionary[key];
    }

    public static void SetDictionaryValue(IDictionary dictionary, object key, object value)
    {
        dictionary[key] = value;
    }

    public static object CreateInstance(System.Type type)
    {
        return HashSeedDeriver.CreateInstanceOfType<System.Type>(type, 458, 445);
    }

    /// <summary>
    /// Installs a fresh default or FIPS provider by going through ApplyProvider, so the effect is
    /// the same as passing a new provider object there.
    /// </summary>
    public static void SelectProvider(bool fips)
    {
        ApplyProvider(CreateProvider(fips));
    }

    /// <summary>
    /// Accepts either a provider object, which is installed as is, or a name string. For example,
    /// the FIPS name string installs a new FipsCryptoProvider2, and any other non-empty string that
    /// matches neither name is handed to AlgorithmProvider. Any object that is neither type, null
    /// included, returns without changing the current provider.
    /// </summary>
    public static void ApplyProvider(object provider)
    {
        if (!(provider is CryptoProviderBase2))
        {
            if (!(provider is string))
            {
                return;
            }

            string text = (string)provider;
            // An empty string and the default provider name both install a new default provider.
            if (text == null || text.Length == 0 || PemEncodingHelper.EqualsIgnoreCase(text, "/n software Default Crypto Provider"))
            {
                CurrentProvider = new DefaultCryptoProvider2();
                return;
            }

            if (PemEncodingHelper.EqualsIgnoreCase(text, "/n software Default FIPS-Compliant Crypto Provider"))
            {
                CurrentProvider = new FipsCryptoProvider2();
                return;
            }

            // Any exception from AlgorithmProvider is wrapped with error code 202 and its text
            // appended. The current provider stays unchanged because the assignment never
            // completes.
            try
            {
                CurrentProvider = new AlgorithmProvider(text);
                return;
            }
            catch (Exception innerException)
            {
                throw new MimeCodecException(innerException, 202, "Could not set default crypto provider: " + MimeCodecException.GetExceptionText(innerException));
            }
        }

        CurrentProvider = (CryptoProviderBase2)provider;
    }

    public static CryptoProviderBase2 GetDefaultProvider()
    {
        return CurrentProvider;
    }

    public static CryptoProviderBase2 CreateProvider(bool fips)
    {
        if (!fips)
        {
            return new DefaultCryptoProvider2();
        }

        return new FipsCryptoProvider2();
    }

    public abstract string ProviderName();

    public abstract IList GetAsymmetricNames();

    public abstract IList GetHashNames();

    public abstract IList GetFallbackHashNames();

    public abstract IList GetKeyedHashNames();

    public abstract IList GetRandomNames();

    public abstract IList GetSymmetricNames();

    public abstract AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name);

    public abstract HashAlgorithm CreateHashAlgorithm(string name);

    public abstract HashAlgorithm CreateDefaultHashAlgorithm(string name);

    public abstract KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name);

    public abstract RandomNumberGenerator CreateRandomNumberGenerator(string name);

    public abstract SymmetricAlgorithm CreateSymmetricAlgorithm(string name);

    /// <summary>
    /// Scans the list linearly and compares each entry with EqualsIgnoreCase. Each entry is cast to
    /// string, so a non-string entry throws InvalidCastException here, and a null list throws on
    /// Count.
    /// </summary>
    private bool ListContains(IList list, string name)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (PemEncodingHelper.EqualsIgnoreCase(name, (string)list[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Any exception from the list getter or the scan, such as a null list, becomes false, so an
    /// unusable list reads as "not supported" instead of failing. All six Is*Name methods follow
    /// this same pattern.
    /// </summary>
    public bool IsAsymmetricName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetAsymmetricNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    public bool IsHashName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetHashNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Checks the fallback list, which a provider may make wider than its hash list. That tells
    /// whether CreateDefaultHashAlgorithm can accept a name that CreateHashAlgorithm rejects.
    /// </summary>
    public bool IsFallbackHashName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetFallbackHashNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    public bool IsKeyedHashName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetKeyedHashNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    public bool IsRandomName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetRandomNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }

    public bool IsSymmetricName(string name)
    {
        bool result;
        try
        {
            result = ListContains(GetSymmetricNames(), name);
        }
        catch (Exception)
        {
            result = false;
        }

        return result;
    }
}
}
