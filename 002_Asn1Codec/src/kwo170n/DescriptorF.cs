/*
 * Declares DescriptorF, a sealed EvE subclass built from EvE.F.
 */
namespace kwo170n {
    internal sealed class DescriptorF : EvE {
        public DescriptorF() : base(EvE.F) {
        }
    }
}
