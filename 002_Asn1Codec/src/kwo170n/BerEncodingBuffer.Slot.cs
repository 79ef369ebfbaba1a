using System.Runtime.InteropServices;

namespace kwo170n
{
    sealed partial class BerEncodingBuffer
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct Slot
        {
            internal StatementTable First;
            internal EvdeFen.Sql.SqlParser Second;
            internal IResultCursor Third;
        }
    }
}
