namespace MelmeTro.Formatters
{
    public partial class replace
    {
        internal static System.Globalization.CultureInfo GetCulture<T0>(object name, int key1, int key2) {
            return System.Globalization.CultureInfo.GetCultureInfo((string)name);
        }
    }
}
