namespace Asn1Codec {

public abstract partial class CommandHandlerBase
{
internal sealed class KeyState
{
internal byte[] KeyBytes;
internal uint[] KeyWords;
internal KeyState() {
}
}
}

}
