namespace Asn1Codec{
internal sealed class AlgorithmIdentifier:OptionalElement{
public AlgorithmIdentifier()
{
}
}
}
