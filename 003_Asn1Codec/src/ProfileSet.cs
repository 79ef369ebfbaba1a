/*
 * Holds four date component sets named Alpha to Delta, each a separate empty instance created with
 * every ProfileSet.
 */
namespace Asn1Codec {
    internal sealed class ProfileSet {
        public DateComponents Alpha = new DateComponents();

        public DateComponents Beta = new DateComponents();

        public DateComponents Gamma = new DateComponents();

        public DateComponents Delta = new DateComponents();

        public ProfileSet() {
        }
    }
}
