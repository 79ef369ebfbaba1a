namespace Asn1Codec
{
	/// <summary>An RSA public key of the key factory: modulus and public exponent.</summary>
	internal interface IRsaPublicValues
	{
		BigNumber Modulus();
		BigNumber PublicExponent();
	}

	/// <summary>An RSA private key of the key factory: modulus and private exponent.</summary>
	internal interface IRsaPrivateValues : IPrivateKey
	{
		BigNumber Modulus();
		BigNumber PrivateExponent();
	}

	/// <summary>An RSA private key in CRT form.</summary>
	internal interface IRsaCrtValues : IRsaPrivateValues
	{
		BigNumber PublicExponent();
		BigNumber Prime1();
		BigNumber Prime2();
		BigNumber Exponent1();
		BigNumber Exponent2();
		BigNumber Coefficient();
	}

	/// <summary>A key the key factory made (RSA).</summary>
	internal interface IKeyMaterial
	{
	}

	/// <summary>DSA domain parameters as the key factory names them.</summary>
	internal interface IDsaParameters
	{
		BigNumber Q();
		BigNumber G();
		BigNumber Y();
	}

	/// <summary>A DSA key that carries domain parameters.</summary>
	internal interface IDsaPublicKey
	{
		IDsaParameters Parameters();
	}

	/// <summary>A DSA public key: its value and parameters.</summary>
	internal interface DsaPublicKeyData : IDsaPublicKey
	{
		BigNumber P();
	}

	/// <summary>A DSA private key: its value and parameters.</summary>
	internal interface DsaPrivateKeyData : IDsaPublicKey, IPrivateKey
	{
		BigNumber P();
	}
}
