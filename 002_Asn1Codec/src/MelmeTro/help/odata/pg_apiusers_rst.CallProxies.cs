namespace MelmeTro.help.odata
{
    partial class pg_apiusers_rst
    {
        internal static string CombinePath<T0, T1>(object first, object second, int key1, int key2) {
            return System.IO.Path.Combine((string)first, (string)second);
        }

        internal static string CombinePath(string first, string second) {
            return System.IO.Path.Combine(first, second);
        }
    }
}
