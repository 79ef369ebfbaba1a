namespace Asn1Codec
{
    /// <summary>
    /// A key specification handed to a key factory or an algorithm's key import (the DSA, EC,
    /// RSA and encryption key specs); the receiver tells which one it got by its type.
    /// </summary>
    internal interface IKeyParameters
    {
    }
}
