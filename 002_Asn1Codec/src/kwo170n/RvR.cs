using System;
using System.Data.SqlClient;
using System.Security;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RvR : RSu
	{
		/// <summary>
		/// Skips two leading fields, then reads the curve name and the private value.
		/// </summary>
		public RvR(byte[] data, string password)
		{
			string curveName = null;
			Rvp reader = null;
			try
			{
				reader = new Rvp(data);
				reader.m();
				reader.m();
				curveName = RSu.O(reader.a());
			}
			catch (Exception)
			{
				string message = "Error decoding key: password was incorrect.";
				throw new CodedException(280, message);
			}
			e = RSu.g(curveName);
			try
			{
				o = new Asn1Codec.BigNumber(1, reader.y());
			}
			catch (Exception)
			{
				string message2 = "Error decoding key: password was incorrect.";
				throw new CodedException(280, message2);
			}
			this.E(password);
		}

		internal static ICryptoTransform m<T0>(T0 algorithm, char key, char salt) where T0 : SymmetricAlgorithm
		{
			if ((key ^ salt) - 91 != 0)
			{
				return null;
			}
			return algorithm.CreateDecryptor();
		}
	}
}
