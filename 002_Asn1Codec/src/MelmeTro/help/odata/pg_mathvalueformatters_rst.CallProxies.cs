namespace MelmeTro.help.odata
{
    partial class pg_mathvalueformatters_rst
    {
        internal static bool y<T0, T1>(object callback, object state, int key1, int key2) {
            return System.Threading.ThreadPool.QueueUserWorkItem((System.Threading.WaitCallback)callback, state);
        }
    }
}
