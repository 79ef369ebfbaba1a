namespace MelmeTro
{
    internal sealed partial class unauth_rst
    {
        internal sealed class TickHolder
        {
            internal long Ticks;

            internal TickHolder()
            {
            }
        }
    }
}
