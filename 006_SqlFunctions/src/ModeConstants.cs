namespace SqlFunctions
{
    internal sealed class ModeConstants : ExpectSession
    {
        internal static int FirstMode;

        internal static int SecondMode;

        internal static int ThirdMode;

        static ModeConstants()
        {
            FirstMode = 0;
            SecondMode = 1;
            ThirdMode = 2;
        }
    }
}
