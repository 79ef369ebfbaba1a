/*
 * Adapts a provider object, created from a type name, to the CryptoProviderBase2 members by
 * calling its methods through reflection by name. The name-list getters call a method with no
 * arguments and cast the result to IList. The factory methods pass the algorithm name as the only
 * argument and cast the returned object. Every failure becomes a CryptographicException, and the
 * two TLS lookups fall back to the ordinary hash ones.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Security.Cryptography;

namespace Asn1Codec {
	internal sealed class AlgorithmProvider : CryptoProviderBase2 {
		#region Private members
		/// <summary>
		/// Only the first character can be replaced, depending on a check on it; the rest of the
		/// name is kept. An empty name throws IndexOutOfRangeException.
		/// </summary>
		private static string ToMethodName(string name) {
			var first = name[0];
			if (!EcCurve.IsValidCharacter(first, 997, 'ζ'))
				name = CipherParametersCodec.ToUpperChar(first, '˳', 679) + name.Substring(1);
			return name;
		}

		private static object InvokeByName(object target, string methodName, object[] args) {
			try {
				methodName = ToMethodName(methodName);
				// With null args the lookup uses an empty type array, so it looks for an overload
				// with no parameters. A null element in args throws inside the try.
				var argTypes = new Type[0];
				if (args != null) {
					argTypes = new Type[args.Length];
					for (var index = 0; index < args.Length; index++)
						argTypes[index] = args[index].GetType();
				}
				var targetType = target.GetType();
				// The signature is matched on the runtime types of the arguments, not on declared
				// parameter types.
				var method = MelmeTro.includes.settingsServerForm_rst.FindMethod<string, Type>(targetType, methodName, argTypes, 392, 430);
				return method.Invoke(target, args);
			} catch (Exception) {
				// Any failure is reported this way, including an exception thrown by the invoked
				// method itself. The message holds the converted name if the conversion succeeded.
				throw new CryptographicException("Could not call method \"" + methodName + "\": method does not exist.");
			}
		}

		private static object CreateByName(object target, string methodName, string algorithmName, string kind) {
			try {
				return InvokeByName(target, methodName, new object[] {algorithmName});
			} catch (Exception ex) {
				throw new CryptographicException("Could not create instance of " + kind + " \"" + algorithmName + "\": " + MimeCodecException.GetExceptionText(ex));
			}
		}

		private string providerName = "";
		private object provider = null;
		#endregion

		public AlgorithmProvider(string typeName) {
			// The provider is built from a transformed form of typeName, while ProviderName
			// returns typeName unchanged.
			this.provider = CryptoProviderBase2.CreateInstance(MelmeTro.BeldeVio.ReadItem.Y<string>(typeName, 906, 'Ͻ'));
			providerName = typeName;
		}

		public override string ProviderName() {
			return providerName;
		}

		public override IList GetAsymmetricNames() {
			return (IList) InvokeByName(provider, "getAsymmetricAlgorithms", null);
		}

		public override IList GetHashNames() {
			return (IList) InvokeByName(provider, "getHashAlgorithms", null);
		}

		public override IList GetFallbackHashNames() {
			try {
				// InvokeByName turns every failure into CryptographicException, so this catch
				// covers any failure of the first call.
				return (IList) InvokeByName(provider, "getTLSHashAlgorithms", null);
			} catch (CryptographicException) {
				return GetHashNames();
			}
		}

		public override IList GetKeyedHashNames() {
			return (IList) InvokeByName(provider, "getKeyedHashAlgorithms", null);
		}

		public override IList GetRandomNames() {
			return (IList) InvokeByName(provider, "getRandomNumberGenerators", null);
		}

		public override IList GetSymmetricNames() {
			return (IList) InvokeByName(provider, "getSymmetricAlgorithms", null);
		}

		public override AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name) {
			return (AsymmetricAlgorithm) CreateByName(provider, "getAsymmetricAlgorithm", name, "asymmetric algorithm");
		}

		public override HashAlgorithm CreateHashAlgorithm(string name) {
			return (HashAlgorithm) CreateByName(provider, "getHashAlgorithm", name, "hash algorithm");
		}

		public override HashAlgorithm CreateDefaultHashAlgorithm(string name) {
			try {
				return (HashAlgorithm) CreateByName(provider, "getTLSHashAlgorithm", name, "tls hash algorithm");
			} catch (CryptographicException) {
				// Falls back to the ordinary hash factory, so a second
				// failure surfaces as a plain hash algorithm error.
				return CreateHashAlgorithm(name);
			}
		}

		public override KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name) {
			return (KeyedHashAlgorithm) CreateByName(provider, "getKeyedHashAlgorithm", name, "keyed hash algorithm");
		}

		public override RandomNumberGenerator CreateRandomNumberGenerator(string name) {
			return (RandomNumberGenerator) CreateByName(provider, "getRandomNumberGenerator", name, "random number generator");
		}

		public override SymmetricAlgorithm CreateSymmetricAlgorithm(string name) {
			return (SymmetricAlgorithm) CreateByName(provider, "getSymmetricAlgorithm", name, "symmetric algorithm");
		}

		/// <summary>
		/// The type parameter, k and n are unused. A value that is not a string throws
		/// InvalidCastException, and the text is parsed with the current culture.
		/// </summary>
		internal static DateTime ParseDate<T0>(T0 value, short k, int n) where T0 : class {
			return DateTime.Parse((string) (object) value);
		}
	}
}
