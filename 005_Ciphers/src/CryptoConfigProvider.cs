/*
 * Adapts a backend object, resolved from a provider name, to the CryptoProvider interface by
 * calling the backend's methods through reflection. Every list and factory override passes a fixed
 * method name to InvokeMethod. InvokeMethod normalizes the name's first character, finds a method
 * on the target's runtime type that matches the argument types, and invokes it. Factories go
 * through CreateInstance, which passes the algorithm name as the only argument and rewraps any
 * failure. Two calls try a TLS-specific backend method first and fall back to the general one.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml.XPath;
using System.Security;
using System.Security.Cryptography;
using System.Reflection;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;

namespace Ciphers
{
	internal sealed partial class CryptoConfigProvider : CryptoProvider
	{
		/// <summary>
		/// Set by the constructor only after ProviderTag has been resolved, and returned as is by
		/// GetProviderName.
		/// </summary>
		private string providerName;

		/// <summary>
		/// Reads the first character. When the IsUpperCaseRule check on it fails, that character is
		/// replaced by the ToUpperChar result and joined to the rest of the name from index 1.
		/// Otherwise the name comes back unchanged.
		/// </summary>
		private static string NormalizeMethodName(string name)
		{
			char first = KeyParser.GetCharAt<string>(name, 0, 220, 'Ú');
			string result;
			if (!JsonServiceWriter.IsUpperCaseRule(first, 'ȗ', 'ɍ'))
			{
				name = string.Concat((object)UshortKeyModeTransform.ToUpperChar(first, 92, 11), (object)ByteConverter.SubstringFromIndex(name, 1));
			}
			result = name;
			return result;
		}

		/// <summary>
		/// Method lookup matches on argument types, so a null args array looks for an overload with
		/// no parameters. Each argument's type comes from ResolveType applied to its value, so a
		/// method is matched by the runtime types of the values passed.
		/// </summary>
		private static object InvokeMethod(object target, string methodName, object[] args)
		{
			Type[] argTypes;
			object result;
			try
			{
				methodName = NormalizeMethodName(methodName);
				argTypes = new Type[0];
				if (args != null)
				{
					argTypes = new Type[args.Length];
					for (int i = 0; i < args.Length; i++)
					{
						argTypes[i] = MelmeTro.FileOps.ListDir.ResolveType<object>(args[i], 1020, 1004);
					}
				}
				Type targetType = MelmeTro.FileOps.ListDir.ResolveType<object>(target, 468, 452);
				MethodInfo method = (MethodInfo)BreakException2.FindMethod<Type, string>(targetType, methodName, argTypes, 189, 146);
				result = StatementParser.InvokeDynamic<object, MethodBase>(method, target, args, 548, 637);
			}
			catch (Exception)
			{
				// Any exception in the block gets this same does-not-exist message, whether it
				// comes from normalization, lookup or the invoked method itself. Callers that
				// catch CryptographicException therefore treat all of them as a missing method.
				throw new CryptographicException("Could not call method \"" + methodName + "\": method does not exist.");
			}
			return result;
		}

		/// <summary>
		/// Calls the named factory on the provider with the algorithm name as its single argument;
		/// kind only feeds the error text. Example: kind "hash algorithm" and name "X" give a
		/// message starting Could not create instance of hash algorithm "X": followed by the text
		/// GetMessage takes from the caught exception.
		/// </summary>
		private static object CreateInstance(object provider, string methodName, string algorithmName, string kind)
		{
			object result;
			try
			{
				object[] args = new object[1];
				args[0] = algorithmName;
				result = InvokeMethod(provider, methodName, args);
			}
			catch (Exception exception)
			{
				string[] parts = new string[6];
				parts[0] = "Could not create instance of ";
				parts[1] = kind;
				parts[2] = " \"";
				parts[3] = algorithmName;
				parts[4] = "\": ";
				parts[5] = CodecException.GetMessage(exception);
				throw new CryptographicException(CommandBase.JoinParts(parts, 610, 'ɓ'));
			}
			return result;
		}

		/// <summary>
		/// Resolves a type from the given name, creates the backend from it via CreateFromType, and
		/// keeps it in ProviderTag, which every other member calls into. The name is stored last.
		/// </summary>
		public CryptoConfigProvider(string legacy_provider_name)
		{
			providerName = "";
			ProviderTag = null;
			ProviderTag = CryptoProvider.CreateFromType(PpmdEncoderStream.ResolveType<string>(legacy_provider_name, 'ù', 232));
			providerName = legacy_provider_name;
		}

		public override string GetProviderName()
		{
			IConvertible conValue = providerName;
			return conValue as string;
		}

		/// <summary>
		/// Each list getter casts the reflected result to IList. If the backend method returns some
		/// other type, the cast throws InvalidCastException rather than CryptographicException.
		/// </summary>
		public override IList GetAsymmetricNames()
		{
			IEnumerable enumerable = (IList)InvokeMethod(ProviderTag, "getAsymmetricAlgorithms", null);
			return enumerable as IList;
		}

		public override IList GetHashNames()
		{
			ICollection collection = (IList)InvokeMethod(ProviderTag, "getHashAlgorithms", null);
			return collection as IList;
		}

		/// <summary>
		/// InvokeMethod turns a missing getTLSHashAlgorithms into a CryptographicException, which
		/// sends this call to the general hash name list.
		/// </summary>
		public override IList GetHashNamesExtended()
		{
			IList enumerable;
			try
			{
				enumerable = (IList)InvokeMethod(ProviderTag, "getTLSHashAlgorithms", null);
			}
			catch (CryptographicException)
			{
				enumerable = GetHashNames();
			}
			return enumerable;
		}

		public override IList GetHmacNames()
		{
			ICollection ilist1 = (IList)InvokeMethod(ProviderTag, "getKeyedHashAlgorithms", null);
			return ilist1 as IList;
		}

		public override IList GetRandomNames()
		{
			IEnumerable enumerable = (IList)InvokeMethod(ProviderTag, "getRandomNumberGenerators", null);
			return enumerable as IList;
		}

		public override IList GetSymmetricNames()
		{
			IEnumerable enumerable = (IList)InvokeMethod(ProviderTag, "getSymmetricAlgorithms", null);
			return enumerable as IList;
		}

		/// <summary>
		/// The factory overrides cast the created object to the expected base class. A mismatched
		/// type raises InvalidCastException, which CreateInstance does not wrap.
		/// </summary>
		public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string algname)
		{
			AsymmetricAlgorithm asymmetricAlgorithm1 = (AsymmetricAlgorithm)CreateInstance(ProviderTag, "getAsymmetricAlgorithm", algname, "asymmetric algorithm");
			return asymmetricAlgorithm1;
		}

		public override HashAlgorithm CreateHashAlgorithm(string algname)
		{
			HashAlgorithm hashAlgorithm1 = (HashAlgorithm)CreateInstance(ProviderTag, "getHashAlgorithm", algname, "hash algorithm");
			return hashAlgorithm1;
		}

		public override HashAlgorithm CreateHashAlgorithmFromInstance(string algname)
		{
			HashAlgorithm result;
			try
			{
				// Backends without the TLS-specific factory fall back to the general hash factory
				// below instead of failing.
				result = (HashAlgorithm)CreateInstance(ProviderTag, "getTLSHashAlgorithm", algname, "tls hash algorithm");
			}
			catch (CryptographicException)
			{
				// Any CryptographicException from the TLS factory lands here, including one caused
				// by an unknown algorithm name. The general factory is then tried with the same
				// name.
				result = CreateHashAlgorithm(algname);
			}
			return result;
		}

		public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string algname)
		{
			KeyedHashAlgorithm keyedHashAlgorithm1 = (KeyedHashAlgorithm)CreateInstance(ProviderTag, "getKeyedHashAlgorithm", algname, "keyed hash algorithm");
			return keyedHashAlgorithm1;
		}

		public override RandomNumberGenerator CreateRandomNumberGenerator(string algname)
		{
			RandomNumberGenerator randomNumberGenerator1 = (RandomNumberGenerator)CreateInstance(ProviderTag, "getRandomNumberGenerator", algname, "random number generator");
			return randomNumberGenerator1;
		}

		public override SymmetricAlgorithm CreateSymmetricAlgorithm(string algname)
		{
			SymmetricAlgorithm symmetricAlgorithm1 = (SymmetricAlgorithm)CreateInstance(ProviderTag, "getSymmetricAlgorithm", algname, "symmetric algorithm");
			return symmetricAlgorithm1;
		}
	}
}
