using System;
namespace Asn1Codec{
internal sealed partial class UriPathElement:AsnInteger{
public UriPathElement()
{
}
}
}
