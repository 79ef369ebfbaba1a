namespace MelmeTro.help.odata
{
    partial class pg_apiusers_rst
    {
        internal static string CombinePath(string first, string second) {
            return System.IO.Path.Combine(first, second);
        }
    }
}
