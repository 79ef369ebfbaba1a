namespace kwo170n
{
    internal partial class RdX
    {
        internal sealed class Entry
        {
            internal nnH Value;

            internal Entry()
            {
            }
        }
    }
}
