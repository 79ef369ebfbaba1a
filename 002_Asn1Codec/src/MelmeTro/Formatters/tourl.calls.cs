namespace MelmeTro.Formatters
{
    public partial class tourl
    {
        internal static System.Net.Sockets.Socket AcceptSocket<T0>(object socket, int key1, int key2) {
            return ((System.Net.Sockets.Socket)socket).Accept();
        }
    }
}
