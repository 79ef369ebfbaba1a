namespace kwo170n
{
    public partial class nXk
    {
        internal static string Y<T0>(T0 value, int key, int check)
        {
            return ((object)value).ToString();
        }
    }
}
