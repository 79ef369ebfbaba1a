namespace kwo170n
{
    internal abstract partial class FaZ
    {
        /// <summary>
        /// Nested holder with one field; Q stays null until assigned, since the constructor sets
        /// nothing.
        /// </summary>
        internal sealed class y
        {
            internal Fng Q;

            internal y()
            {
            }
        }
    }
}
