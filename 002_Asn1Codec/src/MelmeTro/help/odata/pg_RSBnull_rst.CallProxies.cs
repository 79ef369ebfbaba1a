namespace MelmeTro.help.odata
{
    partial class pg_RSBnull_rst
    {
        internal static string ToLowerWithCulture<T0, T1>(object value, object culture, int key1, int key2) {
            return ((System.Globalization.CultureInfo)culture).TextInfo.ToLower((string)value);
        }
    }
}
