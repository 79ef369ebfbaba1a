namespace MelmeTro.Formatters
{
    internal static partial class AbsFormatter
    {
        /// <summary>Call proxy: the exception's stack trace (the details its MIRORELException takes, as 005 BusException does).</summary>
        internal static string Unpack<T0>(T0 error, int key1, int key2) where T0 : System.Exception
        {
            return error.StackTrace;
        }
    }
}
