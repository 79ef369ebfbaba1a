namespace kwo170n
{
    internal partial class EYR
    {
        internal static string T<T0>(T0 error, int key, int check) where T0 : System.Exception
        {
            return error.Message;
        }
    }
}
