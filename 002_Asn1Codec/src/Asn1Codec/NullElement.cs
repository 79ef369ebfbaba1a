namespace Asn1Codec{
internal sealed class NullElement:AsnObjectIdentifier{
public NullElement()
{
}
}
}
