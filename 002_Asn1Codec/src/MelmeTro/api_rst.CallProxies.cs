namespace MelmeTro
{
    partial class api_rst
    {
        internal static System.IAsyncResult l<T0, T1, T2>(object socket, byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, object callback, object state, int key1, int key2) {
            return ((System.Net.Sockets.Socket)socket).BeginReceive(buffer, offset, size, flags, (System.AsyncCallback)callback, state);
        }
    }
}
