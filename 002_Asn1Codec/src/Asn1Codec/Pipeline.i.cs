using EvdeFen.Sql;

namespace Asn1Codec
{
    internal sealed partial class Pipeline
    {
        /// <summary>
        /// MultipleResultSet2's cursor state: y the result sets in order, J the index of the current
        /// set, f the position (-1 until a move succeeds).
        /// </summary>
        internal sealed class i
        {
            internal TypedStack<IResultSet> y;
            internal int J;
            internal int f;
        }
    }
}
