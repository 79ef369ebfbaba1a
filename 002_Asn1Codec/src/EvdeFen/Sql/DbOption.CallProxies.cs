namespace EvdeFen.Sql
{
    public partial class DbOption
    {
        internal static System.IAsyncResult X<T0, T1, T2>(object socket, byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, ref System.Net.EndPoint endPoint, object callback, object state, int key1, int key2) {
            return ((System.Net.Sockets.Socket)socket).BeginReceiveFrom(buffer, offset, size, flags, ref endPoint, (System.AsyncCallback)callback, state);
        }
    }
}
