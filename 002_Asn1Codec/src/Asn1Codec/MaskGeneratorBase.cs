namespace Asn1Codec
{
    /// <summary>
    /// Base of the mask generation functions of RSA padding (HashSeedDeriver is MGF1): a mask of
    /// the asked length from a seed.
    /// </summary>
    internal abstract partial class MaskGeneratorBase
    {
        public abstract byte[] DeriveBytesFromSeed(byte[] rgbSeed, int readValues);
    }
}
