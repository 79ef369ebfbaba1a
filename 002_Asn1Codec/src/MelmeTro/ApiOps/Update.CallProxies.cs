namespace MelmeTro.ApiOps
{
    public partial class Update
    {
        internal static void x<T0>(object socket, System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, object value, int key1, int key2) {
            ((System.Net.Sockets.Socket)socket).SetSocketOption(level, name, System.Convert.ToInt32(value));
        }
    }
}
