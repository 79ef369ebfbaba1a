namespace Asn1Codec
{
    /// <summary>
    /// The PPMd model that PpmdEncoder2 (CodecStream.cs) codes with; SymmetricCipherBase.CipherState
    /// holds one. Its members (order and memory, allocation, the coding step) come with the encoder.
    /// </summary>
    internal sealed partial class TagInfo
    {
    }
}
