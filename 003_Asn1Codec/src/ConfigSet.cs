/*
 * Groups three date component sets, each created empty when a ConfigSet is constructed.
 */
namespace Asn1Codec {
    internal sealed class ConfigSet {
        public DateComponents Primary = new DateComponents();
        public DateComponents Secondary = new DateComponents();
        public DateComponents Tertiary = new DateComponents();

        public ConfigSet() {
        }
    }
}
