namespace kwo170n
{
    internal abstract partial class FBC
    {
        internal sealed class r
        {
            internal ERv<ERT> C;

            internal ERv<EFL> x;

            internal r() : base()
            {
            }
        }
    }
}
