/*
 * Wraps one AsymmetricAlgorithm and routes each DSA operation by its runtime type. A
 * DSACryptoServiceProvider goes through static helper calls, and any other object is cast to EZa,
 * so a different type makes the cast throw. keySettings.A remembers a key size so that S can
 * rebuild a provider of that size. The size is set by the two-argument constructor, or by T once
 * EZa.yx accepts it.
 */
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class Ruu
	{
		private AsymmetricAlgorithm algorithm = null;

		private JsonWriterState.q keySettings = new JsonWriterState.q();

		/// <summary>
		/// Leaves keySettings.A at its initial value, which S then uses when it rebuilds a
		/// provider.
		/// </summary>
		internal Ruu(AsymmetricAlgorithm algorithm)
		{
			this.algorithm = algorithm;
		}

		internal Ruu(AsymmetricAlgorithm algorithm, int keySize)
		{
			this.algorithm = algorithm;
			Ruu self = this;
			int size = keySize;
			self.keySettings.A = size;
		}

		public int L()
		{
			int result;
			try
			{
				// A CryptographicException is rethrown as CodedException, so callers see a single exception
				// type from this wrapper.
				result = EZd.yx(this.algorithm);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(ex);
			}
			return result;
		}

		public void T(int keySize)
		{
			try
			{
				EZd.yx(this.algorithm, keySize);
				// The size is recorded only after EZa.yx returns, so a rejected size leaves the
				// stored one unchanged.
				Ruu self = this;
				int size = keySize;
				self.keySettings.A = size;
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(ex);
			}
		}

		public void S()
		{
			if (this.algorithm is DSACryptoServiceProvider)
			{
				// A provider is replaced by a new instance of the stored size rather than reset in
				// place.
				this.algorithm = new DSACryptoServiceProvider(this.keySettings.A);
			}
			else
			{
				((EZa)this.algorithm).J();
			}
		}

		public void B(DSAParameters parameters)
		{
			if (this.algorithm is DSACryptoServiceProvider)
			{
				Tu.B<DSA>((DSACryptoServiceProvider)this.algorithm, parameters, 301, 290);
			}
			else
			{
				((EZa)this.algorithm).Gn(parameters);
			}
		}

		public DSAParameters L(bool includePrivate)
		{
			return this.v(includePrivate, true);
		}

		public DSAParameters v(bool includePrivate, bool option)
		{
			DSAParameters parameters;
			if (this.algorithm is DSACryptoServiceProvider)
			{
				parameters = Ekd.t<DSA>((DSACryptoServiceProvider)this.algorithm, includePrivate, 180, '\u0091');
			}
			else
			{
				// option reaches only the EZa path; the provider path does not use it.
				parameters = ((EZa)this.algorithm).v(includePrivate, option);
			}
			return parameters;
		}

		public byte[] P(byte[] hash, string algorithmName, int setting)
		{
			// setting is used only on the EZa path, where K applies it before X produces the
			// signature.
			byte[] signature;
			if (this.algorithm is DSACryptoServiceProvider)
			{
				signature = nZS.K<string, DSACryptoServiceProvider>((DSACryptoServiceProvider)this.algorithm, hash, algorithmName, 896, 961);
			}
			else
			{
				((EZa)this.algorithm).K(setting);
				signature = ((EZa)this.algorithm).X(hash, algorithmName);
			}
			return signature;
		}

		public bool u(byte[] hash, string algorithmName, byte[] signature)
		{
			bool valid;
			if (this.algorithm is DSACryptoServiceProvider)
			{
				valid = FFL.n<DSACryptoServiceProvider, string>((DSACryptoServiceProvider)this.algorithm, hash, algorithmName, signature, 759, '\u02F9');
			}
			else
			{
				valid = ((EZa)this.algorithm).C(hash, algorithmName, signature);
			}
			return valid;
		}
	}
}
