namespace Asn1Codec{
internal sealed partial class SignedDataElement{
internal sealed class SignerNode
{
internal int Level;
internal TextBuilder2 Entry;
internal SignerNode()
{
}
}
}
}
