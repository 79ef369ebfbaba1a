namespace kwo170n
{
    internal abstract partial class FYL
    {
        /// <summary>
        /// Plain holder with no logic of its own; both fields start null until assigned.
        /// </summary>
        internal sealed class Entry
        {
            internal ProcedureParameterDescription[] Items;
            internal npZ Owner;
        }
    }
}
