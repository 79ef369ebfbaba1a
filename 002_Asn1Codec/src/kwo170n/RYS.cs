/*
 * Holds one parsed certificate (w) with the name strings kept beside it.
 */
namespace kwo170n
{
    internal sealed class RYS
    {
        internal string H = "";
        internal string K = "";
        internal bool o = false;
        internal RXL w = null;
    }
}
