using System.Runtime.InteropServices;

namespace kwo170n
{
    sealed partial class RdF
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct Slot
        {
            internal EgF First;
            internal EFX Second;
            internal nLC Third;
        }
    }
}
