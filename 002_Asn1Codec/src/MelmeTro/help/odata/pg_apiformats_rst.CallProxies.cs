namespace MelmeTro.help.odata
{
    partial class pg_apiformats_rst
    {
        internal static System.Delegate RemoveDelegate<T0, T1>(object source, object value, int key1, int key2) {
            return System.Delegate.Remove((System.Delegate)source, (System.Delegate)value);
        }
    }
}
