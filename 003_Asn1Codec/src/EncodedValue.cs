/*
 * Plain data holders: EncodedValue carries a byte array with a used length that starts at 0, plus
 * nested holders for a labelled point and for decoding state.
 */
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed class EncodedValue
    {
        internal byte[] Data;
        internal int Length = 0;

        public EncodedValue()
        {
        }

        internal sealed class EncodedPoint
        {
            internal AffinePoint Point;
            internal string Label;

            internal EncodedPoint()
            {
            }
        }

        /// <summary>
        /// Auto layout lets the runtime order these fields, so their order cannot be relied on for
        /// interop.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct DecodeState
        {
            internal int Start;
            internal int Width;
            internal Qyg Table;
            internal int Remaining;
            internal char[] Chars;
            internal int[][] Groups;
            internal BufferedStreamBase Stream;
            internal int Count;
            internal int Position;
            internal bool Done;
        }
    }
}
