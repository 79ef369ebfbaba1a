using System;
using System.Data.SqlClient;

namespace kwo170n
{
	internal sealed class RvE : RSu
	{
		/// <summary>
		/// Reads an SSH public key: the curve name, then the encoded point; read failures surface
		/// as a wrong password.
		/// </summary>
		public RvE(Rvp reader, string password)
		{
			string curveName = null;
			try
			{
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
				F = RSu.f(reader.sc(), curveName);
			}
			catch (Exception)
			{
				string message2 = "Error decoding key: password was incorrect.";
				throw new CodedException(280, message2);
			}
			this.E(password);
		}

		/// <summary>
		/// Writes an SSH EC public key as the type name with the curve name appended, the curve
		/// name, then the encoded point; a null key or writer writes nothing.
		/// </summary>
		public static void f(IEcPublicKey publicKey, Rvp writer)
		{
			if (publicKey == null)
			{
				return;
			}
			if (writer == null)
			{
				return;
			}
			int keySize = RSu.w(publicKey.jj());
			// The curve name is derived from the coordinate size of the key parameters.
			string curveName = RSu.r(EZO.K(keySize));
			writer.uG("ecdsa-sha2-" + curveName);
			writer.uG(curveName);
			writer.jk(RSu.a(RSu.f(publicKey.jb().y()), RSu.f(publicKey.jb().P()), keySize));
		}

		/// <summary>
		/// Same layout as the overload above, taken from a key holding coordinates and their size.
		/// </summary>
		public static void K(EcKeyParameters key, Rvp writer)
		{
			if (key == null)
			{
				return;
			}
			if (writer == null)
			{
				return;
			}
			string curveName = RSu.r(EZO.K(key.K));
			writer.uG("ecdsa-sha2-" + curveName);
			writer.uG(curveName);
			writer.jk(RSu.a(key.t, key.M, key.K));
		}
	}
}
