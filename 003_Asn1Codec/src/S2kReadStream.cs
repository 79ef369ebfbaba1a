/*
 * Builds a CryptoTransformFactory from the subscriber and passes it to the base constructor.
 */
namespace Asn1Codec {
    internal sealed class S2kReadStream: StreamAdapter {
        public S2kReadStream(ISubscriber subscriber):
                base(new CryptoTransformFactory(subscriber)) {
        }
    }
}
