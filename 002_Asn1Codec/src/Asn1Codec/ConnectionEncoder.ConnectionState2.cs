namespace Asn1Codec
{
    internal partial class ConnectionEncoder
    {
        internal sealed class ConnectionState2
        {
            internal System.Net.Sockets.Socket Socket;
            internal int BytesSent;
            internal ConnectionState2() { }
        }
    }
}
