namespace MelmeTro.BeldeVio
{
    public partial class ListFeeds
    {
        /// <summary>Call proxy: the two strings joined (the 005 runtime's string concatenation).</summary>
        internal static string ConcatStrings<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Concat((string)(object)first, (string)(object)second);
        }
    }
}
