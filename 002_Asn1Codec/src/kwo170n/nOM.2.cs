namespace kwo170n
{
    public partial class nOM
    {
        internal sealed class Holder
        {
            internal FpX Value;

            internal Holder()
            {
            }
        }
    }
}
