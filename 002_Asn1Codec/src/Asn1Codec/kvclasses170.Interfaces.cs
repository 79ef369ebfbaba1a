namespace Asn1Codec
{
	/// <summary>An RSA public key of the key factory: modulus and public exponent.</summary>
	internal interface IRsaPublicValues
	{
		BigNumber2 Modulus();
		BigNumber2 PublicExponent();
	}

	/// <summary>An RSA private key of the key factory: modulus and private exponent.</summary>
	internal interface IRsaPrivateValues
	{
		BigNumber2 Modulus();
		BigNumber2 PrivateExponent();
	}

	/// <summary>An RSA private key in CRT form.</summary>
	internal interface IRsaCrtValues : IRsaPrivateValues
	{
		BigNumber2 PublicExponent();
		BigNumber2 Prime1();
		BigNumber2 Prime2();
		BigNumber2 Exponent1();
		BigNumber2 Exponent2();
		BigNumber2 Coefficient();
	}

	/// <summary>A key the key factory made (RSA).</summary>
	internal interface IKeyMaterial
	{
	}

	/// <summary>DSA domain parameters as the key factory names them.</summary>
	internal interface IDsaParameters
	{
		BigNumber2 Q();
		BigNumber2 G();
		BigNumber2 Y();
	}

	/// <summary>A DSA key that carries domain parameters.</summary>
	internal interface IDsaPublicKey
	{
		IDsaParameters Parameters();
	}

	/// <summary>A DSA public key: its value and parameters.</summary>
	internal interface DsaPublicKeyData : IDsaPublicKey
	{
		BigNumber2 P();
	}

	/// <summary>A DSA private key: its value and parameters.</summary>
	internal interface DsaPrivateKeyData : IDsaPublicKey
	{
		BigNumber2 P();
	}
}
