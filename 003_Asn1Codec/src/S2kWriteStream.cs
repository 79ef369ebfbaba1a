/*
 * Builds a GeneralSettings from the subscriber and passes it to the base constructor.
 */
namespace Asn1Codec {
    internal sealed class S2kWriteStream : StreamAdapter {
        public S2kWriteStream(ISubscriber subscriber):
                base(new GeneralSettings(subscriber)) {
        }
    }
}
