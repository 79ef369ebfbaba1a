/*
 * Copies RSA values from an RSAParameters structure into the base fields and lets ImportRsaKey
 * build the key objects; a null or empty array leaves its field null.
 */
using System;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class RsaParametersKey2 : RsaKeyBase2
	{
		public RsaParametersKey2(RSAParameters rsaParameters, string pstring)
		{
			try
			{
				if (rsaParameters.Exponent != null && rsaParameters.Exponent.Length > 0)
				{
					this.PublicExponent = new BigNumber(1, rsaParameters.Exponent);
				}
				if (rsaParameters.Modulus != null && rsaParameters.Modulus.Length > 0)
				{
					this.Modulus = new BigNumber(1, rsaParameters.Modulus);
				}
				// DP and DQ are never copied, so when D, P, Q and Exponent are all present,
				// ImportRsaKey derives Exponent1 and Exponent2 itself; InverseQ becomes
				// Coefficient.
				if (rsaParameters.D != null && rsaParameters.D.Length > 0)
				{
					this.PrivateExponent = new BigNumber(1, rsaParameters.D);
				}
				if (rsaParameters.P != null && rsaParameters.P.Length > 0)
				{
					this.Prime1 = new BigNumber(1, rsaParameters.P);
				}
				if (rsaParameters.Q != null && rsaParameters.Q.Length > 0)
				{
					this.Prime2 = new BigNumber(1, rsaParameters.Q);
				}
				if (rsaParameters.InverseQ != null && rsaParameters.InverseQ.Length > 0)
				{
					this.Coefficient = new BigNumber(1, rsaParameters.InverseQ);
				}
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
	}
}
