namespace Asn1Codec
{
    internal sealed partial class TableNameRewriter
    {
        /// <summary>
        /// An HTTP/2 Frame's header: payload length (FirstValue), type (SecondValue), flags
        /// (ThirdValue), stream id (FourthValue) and the payload (ByteBuffer).
        /// </summary>
        internal sealed class ScratchState
        {
            internal int FirstValue;
            internal int SecondValue;
            internal int ThirdValue;
            internal int FourthValue;
            internal byte[] ByteBuffer;
        }
    }
}
