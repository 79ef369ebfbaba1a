namespace kwo170n
{
    public partial class nOi
    {
        /// <summary>
        /// The five buffers of RZu.
        /// </summary>
        internal sealed class acm
        {
            internal Fpd L;

            internal Fpd a;

            internal Fpd b;

            internal Fpd h;

            internal Fpd i;
        }
    }
}
