namespace kwo170n
{
    internal sealed partial class EZn
    {
        /// <summary>
        /// The two marker parameters are ignored; the call is a plain ordinal-free IndexOf from
        /// startIndex and throws if either value is not a string.
        /// </summary>
        internal static int y<T0, T1>(T1 text, T0 value, int startIndex, int marker1, short marker2) where T0 : class where T1 : class
        {
            return ((string)(object)text).IndexOf((string)(object)value, startIndex);
        }

        /// <summary>
        /// The two marker parameters are ignored; rounding follows Math.Round's default banker's
        /// rounding.
        /// </summary>
        internal static double D(double value, int digits, char marker1, short marker2)
        {
            return System.Math.Round(value, digits);
        }
    }
}
