/*
 * Declares DescriptorP, built from EvE.p, with an auto-layout Entry struct grouping a number, a
 * state object, bytes and text.
 */
namespace kwo170n {
    using System.Runtime.InteropServices;

    internal sealed class DescriptorP : Evd {
        public DescriptorP() : base(EvE.p) {
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct Entry {
            internal int number;
            internal object state;
            internal byte[] data;
            internal string text;
        }
    }
}
