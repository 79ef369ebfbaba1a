using EcDomainParameters = Asn1Codec.EcDomainParameters;
namespace Ciphers {

    /// <summary>
    /// A key with an encoded form (SubjectPublicKeyInfo for public keys, PKCS#8 for private keys).
    /// </summary>
    internal interface IEncodable {
        byte[] GetEncoded();
    }

    /// <summary>
    /// A public key.
    /// </summary>
    internal interface IPublicKey : IEncodable {
    }

    /// <summary>
    /// A private key.
    /// </summary>
    internal interface AsymmetricKeyHandle : IEncodable {
    }

    /// <summary>
    /// The key material a KeyParser turns into a key.
    /// </summary>
    internal interface AlgorithmParams {
    }

    /// <summary>
    /// An RSA key: both halves share the modulus.
    /// </summary>
    internal interface IKeyData {
        CipherKey GetModulus();
    }

    /// <summary>
    /// An RSA public key.
    /// </summary>
    internal interface RsaPublicKey : IKeyData {
        CipherKey GetExponent();
    }

    /// <summary>
    /// An RSA private key given by modulus and private exponent.
    /// </summary>
    internal interface RsaKeyInfo : IKeyData {
        CipherKey GetPrivateExponent();
    }

    /// <summary>
    /// DSA domain parameters p, q and g.
    /// </summary>
    internal interface DsaPrivateKey {
        CipherKey GetPrime();
        CipherKey GetSubPrime();
        CipherKey GetGenerator();
    }

    /// <summary>
    /// A DSA key: both halves carry the domain parameters.
    /// </summary>
    internal interface DsaPrivateKeyInfo {
        DsaPrivateKey GetKeyParameters();
    }

    /// <summary>
    /// A DSA private key; GetPublicValue gives x.
    /// </summary>
    internal interface DsaEncodedKeyBase : DsaPrivateKeyInfo {
        CipherKey GetPublicValue();
    }

    /// <summary>
    /// An elliptic-curve key: both halves carry the domain parameters.
    /// </summary>
    internal interface IEcKeyParameters {
        EcDomainParameters GetDomainParameters();
    }

    /// <summary>
    /// An elliptic-curve private key.
    /// </summary>
    internal interface EcEncodedKeyBase : IEcKeyParameters {
        CipherKey GetPrivateValue();
    }
}
