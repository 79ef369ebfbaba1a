namespace kwo170n
{
    internal sealed partial class JsonWriterState
    {
        /// <summary>
        /// A mutable integer that its holders share and update in place.
        /// </summary>
        internal sealed class q
        {
            internal int A;
        }
    }
}
