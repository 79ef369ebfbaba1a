namespace Asn1Codec
{
    internal sealed class SignStream : CryptoStreamProcessor
    {
        public SignStream(object parentObj, object parent) : base(parentObj, parent, 1)
        {
            // The key size of 448 is set once here. It applies until something changes it.
            this.SetKeySize(448);
        }
    }
}
