/*
 * Defines an abstract factory for named crypto algorithms and holds one process-wide current
 * instance in a static field. SetProvider, SetFipsMode and GetProvider all read or replace that
 * shared field.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal abstract class CryptoProvider2
	{
		/// <summary>
		/// Starts as an fjk instance and stays the same until SetProvider replaces it.
		/// </summary>
		private static CryptoProvider2 current = new fjk();

		public abstract string ProviderName();

		public abstract IList GetSymmetricNames();

		public abstract IList GetAsymmetricNames();

		public abstract IList GetHashNames();

		public abstract IList GetDigestNames();

		public abstract IList GetKeyedHashNames();

		public abstract IList GetRandomNames();

		public abstract AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name);

		public abstract HashAlgorithm CreateHashAlgorithm(string name);

		public abstract HashAlgorithm CreateDigest(string name);

		public abstract KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name);

		public abstract RandomNumberGenerator CreateRandomGenerator(string name);

		public abstract SymmetricAlgorithm CreateSymmetricAlgorithm(string name);

		public static object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}

		public static void SetFipsMode(bool fips)
		{
			CryptoProvider2.SetProvider(CryptoProvider2.CreateProviderForMode(fips));
		}

		/// <summary>
		/// An instance is stored as is. A string chooses an implementation by name, and any other
		/// type leaves the current provider unchanged.
		/// </summary>
		public static void SetProvider(object provider)
		{
			if (provider is CryptoProvider2)
			{
				CryptoProvider2.current = (CryptoProvider2)provider;
			}
			else if (provider is string)
			{
				string text = (string)provider;
				// A null or empty string, or one matching fjk.F, falls back to a new fjk.
				if (text == null || text.Length == 0 || ByteUtils.S(text, fjk.F))
				{
					CryptoProvider2.current = new fjk();
				}
				else if (ByteUtils.S(text, "/n software Default FIPS-Compliant Crypto Provider"))
				{
					CryptoProvider2.current = new fjI();
				}
				else
				{
					// Any other name goes to the fjs constructor. A failure there is rethrown as
					// AuthException with code 202, and the current provider stays unchanged.
					try
					{
						CryptoProvider2.current = new fjs(text);
					}
					catch (Exception ex)
					{
						throw new AuthException(ex, 202, "Could not set default crypto provider: " + AuthException.D(ex));
					}
				}
			}
		}

		public static CryptoProvider2 GetProvider()
		{
			return CryptoProvider2.current;
		}

		/// <summary>
		/// true gives fjI and false gives fjk.
		/// </summary>
		public static CryptoProvider2 CreateProviderForMode(bool fips)
		{
			if (fips)
			{
				return new fjI();
			}
			return new fjk();
		}
	}
}
