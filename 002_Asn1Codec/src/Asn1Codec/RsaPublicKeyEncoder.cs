using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace Asn1Codec
{
	/// <summary>
	/// An RSA public key (RFC 8017 RSAPublicKey: modulus and public exponent) read from the BIT
	/// STRING of a certificate's subject public key info; Modulus and Exponent hold the unsigned
	/// big-endian integers.
	/// </summary>
	internal sealed class RsaPublicKeyEncoder
	{
		internal BerReader Modulus = new BerReader();
		internal BerReader Exponent = new BerReader();

		internal RsaPublicKeyEncoder()
		{
		}

		/// <summary>The RSAPublicKey DER encoding of Modulus and Exponent.</summary>
		internal byte[] ToBytes()
		{
			return new RsaPublicKeyStructure(new Org.BouncyCastle.Math.BigInteger(1, Modulus.content), new Org.BouncyCastle.Math.BigInteger(1, Exponent.content)).GetDerEncoded();
		}

		internal RsaPublicKeyEncoder(byte[] bitString)
		{
			if (bitString == null || bitString.Length < 2 || bitString[0] != 0)
			{
				throw new OpmlException(196, "Signer certificate has no RSA public key.");
			}
			byte[] der = new byte[bitString.Length - 1];
			Buffer.BlockCopy(bitString, 1, der, 0, der.Length);
			RsaPublicKeyStructure key;
			try
			{
				key = RsaPublicKeyStructure.GetInstance(Asn1Object.FromByteArray(der));
			}
			catch (Exception ex)
			{
				throw new OpmlException(ex, 196, "Signer certificate has no RSA public key.");
			}
			Modulus.content = key.Modulus.ToByteArrayUnsigned();
			Exponent.content = key.PublicExponent.ToByteArrayUnsigned();
		}
	}
}
