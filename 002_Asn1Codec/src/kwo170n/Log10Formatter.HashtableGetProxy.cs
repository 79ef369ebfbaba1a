namespace kwo170n
{
    public partial class Log10Formatter
    {
        internal static object S<T0, T1>(T0 table, T1 key, int k1, int k2) where T0 : System.Collections.Hashtable
        {
            return table[key];
        }
    }
}
