namespace Ciphers {

sealed class EmptyDataEncoder : Asn1ObjectIdElement {
public EmptyDataEncoder() {
}
}
}
