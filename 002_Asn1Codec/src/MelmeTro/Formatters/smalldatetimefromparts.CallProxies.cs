namespace MelmeTro.Formatters
{
    public partial class smalldatetimefromparts
    {
        internal static string ConcatPair<T0, T1>(object first, object second, int key1, int key2) {
            return string.Concat(first, second);
        }
    }
}
