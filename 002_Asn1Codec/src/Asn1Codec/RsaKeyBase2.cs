/*
 * Validates the RSA numbers set by the subclass constructors and turns them into key objects
 * through the RSA factory; each constructor fills the fields and then calls ImportRsaKey once. The
 * modulus is required, plus a public or a private exponent.
 */
using System;
namespace Asn1Codec
{
	internal abstract class RsaKeyBase2 : AsymmetricKeyBase3
	{
		protected internal BigNumber Modulus = null;
		protected internal BigNumber PublicExponent = null;
		protected internal BigNumber PrivateExponent = null;
		protected internal BigNumber Prime1 = null;
		protected internal BigNumber Prime2 = null;
		protected internal BigNumber Exponent1 = null;
		protected internal BigNumber Exponent2 = null;
		protected internal BigNumber Coefficient = null;
		protected internal RsaKeyBase2()
		{
			this.KeyType = 1;
		}
		protected internal void ImportRsaKey(string str)
		{
			if (this.Modulus == null)
			{
				throw new MimeCodecException(280, "RSA key data contained no modulus.");
			}
			if (this.PublicExponent == null && this.PrivateExponent == null)
			{
				throw new MimeCodecException(280, "RSA key data contained no public or private values.");
			}
			try
			{
				AsymmetricKeyFactory obj = AsymmetricKeyBase3.CreateProvider("RSA", str);
				// A public key is built whenever e is known, whatever happens on the private path.
				if (this.PublicExponent != null)
				{
					this.KeyParameters = obj.CreatePublicKey(new RsaPublicKeySpec2(this.Modulus, this.PublicExponent));
				}
				if (this.PrivateExponent != null)
				{
					// The CRT spec needs e, p and q; any missing Exponent1, Exponent2 or
					// Coefficient is first derived from d, p and q. Without them, only n and d
					// form the private spec.
					if (this.PublicExponent != null && this.Prime1 != null && this.Prime2 != null)
					{
						if (this.Exponent1 == null)
						{
							this.Exponent1 = this.PrivateExponent.e(this.Prime1.S(BigNumber.cnk));
						}
						if (this.Exponent2 == null)
						{
							this.Exponent2 = this.PrivateExponent.e(this.Prime2.S(BigNumber.cnk));
						}
						if (this.Coefficient == null)
						{
							this.Coefficient = this.Prime2.z(this.Prime1);
						}
						this.KeyHandle = obj.CreatePrivateKey(new RsaCrtKeySpec(this.Modulus, this.PublicExponent, this.PrivateExponent, this.Prime1, this.Prime2, this.Exponent1, this.Exponent2, this.Coefficient));
					}
					else
					{
						this.KeyHandle = obj.CreatePrivateKey(new RsaPrivateKeySpec(this.Modulus, this.PrivateExponent));
					}
				}
			}
			catch (Exception)
			{
				// Any factory failure becomes error 280; KeyParameters may already be set when
				// this throws.
				throw new MimeCodecException(280, "Could not validate RSA key data.");
			}
		}
		public override int KeySize()
		{
			return (this.Modulus != null) ? this.Modulus.U() : 0;
		}
	}
}
