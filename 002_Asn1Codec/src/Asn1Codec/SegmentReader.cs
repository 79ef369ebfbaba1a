/*
 * Hands out the pieces of a string cut at a delimiter, one per ReadNextSegment call, and can
 * return whatever follows the last cut. The position field keeps the index where the previous
 * search stopped and starts at -1, so the first segment begins at index 0. A null input or
 * delimiter becomes "".
 */
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class SegmentReader
    {
        public const string Empty = "";
        private string delimiter;
        private int position = -1;
        private OutputWindow.CommandInfo segment = new OutputWindow.CommandInfo();

        internal SegmentReader(string inputString, string args)
        {
            this.segment.y = inputString != null ? inputString : "";
            this.delimiter = args != null ? args : "";
        }

        internal string ReadNextSegment()
        {
            string result;

            segment.a = this.position + 1;

            if (segment.a < ValueHelper.MeasureStringLength<string>(segment.y, 707, 726))
            {
                this.position = XmlNamespaceDeclaration.E<string, string>(segment.y, this.delimiter, segment.a, 247, 143);

                // A -1 from the search is treated as no further delimiter, so the segment runs to
                // the end of the string and the next call returns "".
                if (this.position == -1)
                    this.position = ValueHelper.MeasureStringLength<string>(segment.y, 929, 948);

                result = BufferHelper.o(segment.y, segment.a, this.position);
            }
            else
                result = "";
            return result;
        }

        internal string ReadRemainingText()
        {
            string result;

            if (this.position + 1 < ValueHelper.MeasureStringLength<string>(segment.y, 93, 72))
                result = BufferHelper.Substring2(segment.y, this.position + 1) as string;
            else
                result = "";
            return result;
        }
    }
}
