namespace MelmeTro.AppOps
{
    public partial class Notify
    {
        internal static object ComputeValue<T0>(object value, int key1, int key2) {
            return System.Convert.ToDouble(value);
        }
    }
}
