namespace MelmeTro.AppOps
{
    public partial class WebEnd
    {
        internal static char[] j<T0>(object value, int key1, int key2) {
            return ((string)value).ToCharArray();
        }
    }
}
