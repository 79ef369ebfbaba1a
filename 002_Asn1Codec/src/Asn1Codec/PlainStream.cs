namespace Asn1Codec
{
    internal sealed class PlainStream : CryptoStreamProcessor
    {
        /// <summary>
        /// Mode 0 is passed to the base processor, with no other setup.
        /// </summary>
        public PlainStream(object parentObj, object parent) : base(parentObj, parent, 0)
        {
        }
    }
}
