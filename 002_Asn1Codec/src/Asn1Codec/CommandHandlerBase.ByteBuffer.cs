namespace Asn1Codec {

public abstract partial class CommandHandlerBase
{
internal sealed class ByteBuffer
{
internal byte[] Bytes;
internal ByteBuffer() {
}
}
}

}
