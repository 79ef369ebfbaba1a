namespace MelmeTro.pub
{
    partial class api_swagger_rst
    {
        internal static System.IAsyncResult l<T0, T1, T2>(object host, object callback, object state, int key1, int key2) {
            return System.Net.Dns.BeginGetHostEntry((string)host, (System.AsyncCallback)callback, state);
        }
    }
}
