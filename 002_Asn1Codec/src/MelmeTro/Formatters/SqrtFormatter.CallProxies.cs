namespace MelmeTro.Formatters
{
    public partial class SqrtFormatter
    {
        internal static int LastIndexOfChar<T0>(object value, char c, int key1, int key2) {
            return ((string)value).LastIndexOf(c);
        }
    }
}
