/*
 * Holds three fixed mode numbers, 0, 1 and 2, set once in the static constructor; the private
 * constructor stops instances.
 */
namespace SqlFunctions
{
    internal sealed class ModeConstants : ExpectSession
    {
        internal static int FirstMode;

        internal static int SecondMode;

        internal static int ThirdMode;

        private ModeConstants() : base(null)
        {
        }

        static ModeConstants()
        {
            FirstMode = 0;
            SecondMode = 1;
            ThirdMode = 2;
        }
    }
}
