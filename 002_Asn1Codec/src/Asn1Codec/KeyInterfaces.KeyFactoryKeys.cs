namespace Asn1Codec
{
    /// <summary>A private key; its encoded form comes from PublicKeyBase.</summary>
    internal interface PrivateKeyBase : PublicKeyBase
    {
    }

    /// <summary>A public key of the key factories, read out as its bytes.</summary>
    internal interface IPublicKey : IBytesSource
    {
    }

    /// <summary>A private key of the key factories, read out as its bytes.</summary>
    internal interface IKeyProvider : IBytesSource
    {
    }
}
