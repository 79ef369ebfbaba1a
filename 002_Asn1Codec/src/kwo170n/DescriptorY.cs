/*
 * Declares DescriptorY, a sealed Evd subclass built from EvE.Y.
 */
namespace kwo170n {
    internal sealed class DescriptorY : Evd {
        public DescriptorY() : base(EvE.Y) {
        }
    }
}
