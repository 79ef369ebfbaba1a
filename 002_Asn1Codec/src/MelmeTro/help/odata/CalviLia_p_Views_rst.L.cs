namespace MelmeTro.help.odata
{
    internal sealed partial class CalviLia_p_Views_rst
    {
        /// <summary>
        /// An aggregate column's state: the group row it accumulates into and its target rank.
        /// </summary>
        internal sealed class L
        {
            internal execmodel.IRow m;

            internal int K;

            internal L()
            {
            }
        }
    }
}
