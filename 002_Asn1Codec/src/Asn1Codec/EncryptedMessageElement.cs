namespace Asn1Codec{
internal sealed partial class EncryptedMessageElement:OptionalElement{
public EncryptedMessageElement()
{
}
}
}
