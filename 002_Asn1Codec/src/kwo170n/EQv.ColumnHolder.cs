namespace kwo170n
{
    internal partial class EQv
    {
        /// <summary>
        /// A column, held by BoundColumnInfo.
        /// </summary>
        internal sealed class R
        {
            internal ColumnDescription G;
        }
    }
}
