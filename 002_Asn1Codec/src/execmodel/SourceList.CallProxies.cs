namespace execmodel
{
    partial class SelectStatement
    {
        public partial class SourceList
        {
            internal static System.Net.IPHostEntry EndResolveHost<T0>(object result, int key1, int key2) {
                return System.Net.Dns.EndGetHostEntry((System.IAsyncResult)result);
            }
        }
    }
}
