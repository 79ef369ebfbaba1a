/*
 * Serves DAY by parsing the first argument into an EHa and returning its yn result, the same call
 * DATEPART makes for the day part.
 */
using System.Runtime.InteropServices;

namespace kwo170n
{
    public partial class nOi : nvi
    {
        public nOi()
            : base("DAY", 12, 1, 1)
        { }
        public override object kF(object[] c)
        {
            this.T(c);
            object date = nvi.b.C(c[0], new EHa());
            return ((EHa)date).yn();
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime arrange these fields in memory as it chooses, so no
        /// code may rely on their layout.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct Segment
        {
            internal byte[] First;
            internal byte[] Second;
            internal long Position;
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct Quintet
        {
            internal GrowableByteBuffer First;
            internal GrowableByteBuffer Second;
            internal GrowableByteBuffer Third;
            internal GrowableByteBuffer Fourth;
            internal GrowableByteBuffer Fifth;
        }
    }
}
