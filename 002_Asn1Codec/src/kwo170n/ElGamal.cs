/*
 * Abstract base for an ElGamal cipher built on AsymmetricAlgorithm. Ciphertext is an array of byte
 * arrays, keys move through ElGamalParameters, and both Create overloads return ElGamalManaged.
 */
using System;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;

namespace kwo170n {
	internal abstract class ElGamal : System.Security.Cryptography.AsymmetricAlgorithm {
		internal Asn1Codec.BigNumber publicValue;
		/// <summary>
		/// The managed subclass produces exactly two byte arrays from Encrypt and requires exactly
		/// two in Decrypt.
		/// </summary>
		public abstract byte[] Decrypt(byte[][] data);
		public abstract byte[][] Encrypt(byte[] data);
		public abstract ElGamalParameters ExportParameters(bool includePrivateParameters);
		public abstract void ImportParameters(ElGamalParameters parameters);
		public static new System.Security.Cryptography.AsymmetricAlgorithm Create() {
			return(System.Security.Cryptography.AsymmetricAlgorithm)Create("ElGamal");
		}
		
		public static new System.Security.Cryptography.AsymmetricAlgorithm Create(string algName) {
			// The name is accepted only when StringEqualsProxy.Q matches it against "ElGamal". Any
			// other name throws CryptographicException.
			if(StringEqualsProxy.Q<System.String, System.String>(algName, "ElGamal", 185, 131))
				return new ElGamalManaged();
			throw new CryptographicException(RvB.J<System.String, System.String, System.String>("ElGamal implementation ", algName, " is not supported.", 'Ʉ', 626));
		}
		
		public override void FromXmlString(string xmlString) {}
		public override string ToXmlString(bool includePrivateParameters) {
			string c = "";
			return c;
		}
		protected ElGamal() {}
		/// <summary>
		/// Calls AppendChild only when keyB XOR keyA equals 23. Otherwise it returns null and
		/// leaves parent unchanged.
		/// </summary>
		internal static XmlNode AppendChildNode<T0, T1>(T0 parent, T1 child, int keyA, char keyB) where T0: XmlNode where T1: XmlNode {
			XmlNode result = null;
			if(((keyB ^ keyA) - 23) == 0)
				result = parent.AppendChild(child);
			return result;
		}
	}
}
