using System;
using System.Security.Cryptography;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Asn1Codec {
	internal sealed partial class ReflectiveCryptoConfig : CryptoProviderBase {
		#region Class Attributes
		private string cryptoName = "";
		private Object _crypto = null;
		#endregion Class Attributes

		#region Constructor Methods

		/// <summary>
		/// The provider object is created once here. Every list and factory call on this instance
		/// goes through it by method name.
		/// </summary>
		public ReflectiveCryptoConfig(string providerName) {
			_crypto = CryptoProviderBase.CreateFromType(MelmeTro.BeldeVio.ReadItem.ResolveType<string>(providerName, 282, 'ŭ'));
			cryptoName = providerName;
		}
		#endregion .Constructor Methods

		public override string GetProviderName() {
			return this.cryptoName;
		}

		public override System.Collections.IList GetAsymmetricNames() {
			ICollection b = (System.Collections.IList)InvokeByName(_crypto, "getAsymmetricAlgorithms", null);
			return b as IList;
		}
		public override System.Collections.IList GetHashNames() {
			ICollection b = (System.Collections.IList)InvokeByName(_crypto, "getHashAlgorithms", null);
			return b as IList;
		}
		/// <summary>
		/// If the provider has no getTLSHashAlgorithms, or the call fails, this returns the plain
		/// hash list instead.
		/// </summary>
		public override System.Collections.IList GetAllHashNames() {
			ICollection b;

			try {
				b = (System.Collections.IList)InvokeByName(_crypto, "getTLSHashAlgorithms", null);
			}
			catch(CryptographicException cryptoE) {
				b = GetHashNames();
			}
			return b as IList;
		}
		public override System.Collections.IList GetKeyedHashNames() {
			object b = (System.Collections.IList)InvokeByName(_crypto, "getKeyedHashAlgorithms", null);
			return b as IList;
		}
		public override System.Collections.IList GetRandomNames() {
			ICollection b = (System.Collections.IList)InvokeByName(_crypto, "getRandomNumberGenerators", null);
			return b as IList;
		}
		public override System.Collections.IList GetSymmetricNames() {
			ICollection b = (System.Collections.IList)InvokeByName(_crypto, "getSymmetricAlgorithms", null);
			return b as IList;
		}
		public override System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name) {
			object b = (AsymmetricAlgorithm)CreateInstance(_crypto, "getAsymmetricAlgorithm", name, "asymmetric algorithm");
			return b as AsymmetricAlgorithm;
		}
		public override System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string name) {
			object b = (HashAlgorithm)CreateInstance(_crypto, "getHashAlgorithm", name, "hash algorithm");
			return b as HashAlgorithm;
		}
		/// <summary>
		/// If the first lookup fails, it retries through CreateHashAlgorithm with the same name.
		/// That retry throws its own CryptographicException if it also fails.
		/// </summary>
		public override System.Security.Cryptography.HashAlgorithm CreateMd5HashAlgorithm(string name) {
			object b;

			try {
				b = (HashAlgorithm)CreateInstance(_crypto, "getTLSHashAlgorithm", name, "tls hash algorithm");
			}
			catch(CryptographicException cryptoE) {
				b = CreateHashAlgorithm(name);
			}
			return b as HashAlgorithm;
		}
		public override System.Security.Cryptography.KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name) {
			object b = (KeyedHashAlgorithm)CreateInstance(_crypto, "getKeyedHashAlgorithm", name, "keyed hash algorithm");
			return b as KeyedHashAlgorithm;
		}
		public override System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(string name) {
			object b = (RandomNumberGenerator)CreateInstance(_crypto, "getRandomNumberGenerator", name, "random number generator");
			return b as RandomNumberGenerator;
		}
		public override System.Security.Cryptography.SymmetricAlgorithm CreateSymmetricAlgorithm(string name) {
			object b = (SymmetricAlgorithm)CreateInstance(_crypto, "getSymmetricAlgorithm", name, "symmetric algorithm");
			return b as SymmetricAlgorithm;
		}

		/// <summary>
		/// May replace the first character and keep the rest unchanged. The first character is read
		/// at index 0, so an empty name cannot get past this step.
		/// </summary>
		private static string ToMethodName(string methodName) {
			char first = ColumnVisitor.ReadCharAt<string>(methodName, 0, '\u033D', '\u0352');
			if (!EcCurve.IsValidCharacter(first, 599, 'Ȅ')) {
				methodName = string.Concat((object)CipherParametersCodec.ToUpperChar(first, 'ğ', 331), (object)methodName.Substring(1));
			}
			return methodName;
		}

		/// <summary>
		/// Calls methodName on target, with the parameter types built from the parameters. A null
		/// parameters array means a call with no arguments. Every failure becomes a
		/// CryptographicException, which is why the fallback methods above catch only that type.
		/// </summary>
		private static object InvokeByName(object target, string methodName, object[] parameters) {
			object encV;
			try {
				// Runs inside the try, so an empty methodName also ends up as the same
				// CryptographicException.
				methodName = ToMethodName(methodName);
				encV = new Type[0];
				if (parameters != null) {
					encV = new Type[parameters.Length];
					for (int i = 0; i < parameters.Length; i++) {
						(encV as Type[])[i] = MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(parameters[i], 912, 'ω');
					}
				}
				MemberInfo targetType = MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(target, 379, 'Ģ');
				System.Runtime.InteropServices._MethodInfo method = MelmeTro.includes.settingsServerForm_rst.FindMethod<string, Type>((Type)(object)targetType, methodName, (Type[])encV, 933, 899);
				return MelmeTro.Formatters.nchar.InvokeMethod<MethodBase, object>((object)method as MethodInfo, target, parameters, 544, 584);
			} catch (Exception exc) {
				throw new CryptographicException("Could not call method \"" + methodName + "\": method does not exist.");
			}
		}

		/// <summary>
		/// Calls methodName on target with algorithmName as its only argument. Any failure,
		/// including the "method does not exist" one from InvokeByName, is rethrown as a
		/// CryptographicException that names the kind and the algorithm and includes the inner
		/// error text.
		/// </summary>
		private static object CreateInstance(object target, string methodName, string algorithmName, string kind)
		{
			object instance;
			try
			{
				instance = InvokeByName(target, methodName, (object[])((object)new string[] { algorithmName }));
			}
			catch(Exception e)
			{
				throw new CryptographicException(string.Concat(new string[] { "Could not create instance of ", kind, " \"", algorithmName, "\": ", OpmlException.GetErrorText((object)e as Exception) }));
			}
			return(instance);
		}
	}
}
