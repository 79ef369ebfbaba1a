/*
 * Pairs two independent record sets, created empty with each RecordPair.
 */
namespace Asn1Codec {
    internal sealed class RecordPair {
        public RecordSet Forward = new RecordSet();

        public RecordSet Backward = new RecordSet();

        public RecordPair() {
        }
    }
}
