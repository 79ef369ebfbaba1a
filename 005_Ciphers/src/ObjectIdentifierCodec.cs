/*
 * An object identifier element that adds nothing to Asn1ObjectIdElement.
 */
namespace Ciphers {
  sealed class ObjectIdentifierCodec : Asn1ObjectIdElement {
    public ObjectIdentifierCodec() {
    }
  }
}
