/*
 * Holds ten 64-bit counters, all zero after construction and changed only by direct writes to the
 * public fields.
 */
namespace Asn1Codec {
    internal sealed class Metrics {
        public long Metric1;
        public long Metric2;
        public long Metric3;
        public long Metric4;
        public long Metric5;
        public long Metric6;
        public long Metric7;
        public long Metric8;
        public long Metric9;
        public long Metric10;

        public Metrics() {
        }
    }
}
