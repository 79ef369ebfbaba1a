/*
 * Pairs a mutable integer with a boolean flag that starts false.
 */
namespace kwo170n
{
    internal sealed class FlaggedInt
    {
        internal int Value;

        internal bool Flag = false;

        internal FlaggedInt(int value)
        {
            Value = value;
        }
    }
}
