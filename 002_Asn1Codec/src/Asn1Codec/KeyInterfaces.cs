namespace Asn1Codec
{
    /// <summary>
    /// A key with an encoded form (SubjectPublicKeyInfo for public keys, PKCS#8 for private keys).
    /// </summary>
    internal interface IEncodable
    {
        byte[] GetEncoded();
    }

    /// <summary>A public key of the RSA, DSA and EC key classes.</summary>
    internal interface IPublicKey2 : IEncodable
    {
    }

    /// <summary>A private key of the RSA, DSA and EC key classes.</summary>
    internal interface IPrivateKey : IEncodable
    {
    }

    /// <summary>
    /// The key material a key factory makes a public or private key from (the RSA, DSA and EC
    /// public and private key specs).
    /// </summary>
    internal interface IKeySpec
    {
    }
}
