/*
 * SessionDefault adds no members and forwards each constructor to SessionBase2; the parameterless
 * one supplies value 0.
 */
namespace Asn1Codec {
    public class SessionDefault : SessionBase2 {
        public SessionDefault() : base(0) {
        }

        public SessionDefault(int value) : base(value) {
        }

        public SessionDefault(int value, string text) : base(value, text) {
        }

        public SessionDefault(string text) : base(text) {
        }
    }
}
