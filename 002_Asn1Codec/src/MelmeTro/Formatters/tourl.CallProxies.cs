namespace MelmeTro.Formatters
{
    public partial class tourl
    {
        internal static System.Net.Sockets.Socket AcceptSocket<T0>(object socket, int key1, int key2) {
            return ((System.Net.Sockets.Socket)socket).Accept();
        }

        /// <summary>Sends what the response holds and closes it.</summary>
        internal static void SendAndClose(System.Web.HttpResponse response) {
            response.Flush();
            response.Close();
        }
    }
}
