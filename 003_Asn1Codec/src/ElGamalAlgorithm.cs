/*
 * Abstract base of an asymmetric algorithm whose Encrypt turns one byte array into a pair of
 * arrays and whose Decrypt takes such a pair back to one array. Its static factory accepts only
 * the name "ElGamal" and returns an ElGamalProvider. Subclasses keep their key state in the shared
 * modulus, generator and validateKeySize fields.
 */
using System;
using System.Security;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal abstract class ElGamalAlgorithm : System.Security.Cryptography.AsymmetricAlgorithm
	{
		public abstract byte[] Decrypt(byte[][] data);

		public abstract byte[][] Encrypt(byte[] data);

		public abstract ElGamalParameters ExportParameters(bool includePrivateParameters);

		public abstract void ImportParameters(ElGamalParameters parameters);

		public static System.Security.Cryptography.AsymmetricAlgorithm CreateDefault()
		{
			object obj = ElGamalAlgorithm.Create("ElGamal");
			return (System.Security.Cryptography.AsymmetricAlgorithm)obj;
		}

		/// <summary>
		/// Any name other than exactly "ElGamal" (ordinal, case-sensitive equality) throws
		/// CryptographicException. This method hides the base Create rather than overriding it.
		/// </summary>
		public static new System.Security.Cryptography.AsymmetricAlgorithm Create(string algorithmName)
		{
			bool flag = algorithmName == "ElGamal";
			System.IDisposable result;
			if (flag)
			{
				result = new ElGamalProvider();
			}
			else
			{
				throw new System.Security.Cryptography.CryptographicException("ElGamal implementation " + algorithmName + " is not supported.");
			}
			return (System.Security.Cryptography.AsymmetricAlgorithm)result;
		}

		protected ElGamalAlgorithm()
		{
		}

		public override void FromXmlString(string xmlString)
		{
		}

		public override string ToXmlString(bool includePrivateParameters)
		{
			return "";
		}

		internal BigNumber2 modulus;

		internal BigNumber2 generator;

		internal bool validateKeySize;
	}
}
