// Key interfaces the Ciphers code names in the global namespace (global::DsaPublicKey,
// global::EcKeyBase, global::RsaPrivateKey), where Ciphers has other types of the same names.

/// <summary>
/// An RSA private key with its CRT values.
/// </summary>
internal interface RsaPrivateKey : Ciphers.RsaKeyInfo {
    Ciphers.CipherKey GetPublicExponent();
    Ciphers.CipherKey GetPrime1();
    Ciphers.CipherKey GetPrime2();
    Ciphers.CipherKey GetExponent1();
    Ciphers.CipherKey GetExponent2();
    Ciphers.CipherKey GetCoefficient();
}

/// <summary>
/// A DSA public key; GetPublicValue gives y.
/// </summary>
internal interface DsaPublicKey : Ciphers.DsaPrivateKeyInfo {
    Ciphers.CipherKey GetPublicValue();
}

/// <summary>
/// An elliptic-curve public key.
/// </summary>
internal interface EcKeyBase : Ciphers.IEcKeyParameters {
    Ciphers.EcPoint GetPublicPoint();
}
