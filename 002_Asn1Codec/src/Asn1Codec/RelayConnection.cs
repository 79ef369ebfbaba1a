/*
 * Adapts a TcpConnection2 to a TcpProxyControl. Each overridden event is forwarded to one control
 * method whose name differs from the event's, such as OnDisconnect to RaiseConnectedIfReady and
 * OnWouldBlock to ResetGracefulShutdown.
 */
using System.Net.Sockets;

namespace Asn1Codec
{
    internal sealed class RelayConnection : TcpConnection2
    {
        private SchemaReader.TransportCore transport = new SchemaReader.TransportCore();

        public RelayConnection(TcpProxyControl control, Socket socket, object state) : base(control, socket, state)
        {
            // Every override reads the control back from transport.J, which is set only here.
            transport.J = control;
        }

        public override void OnError(MimeCodecException error)
        {
            transport.J.OnFirewallDisconnect(error);
        }

        public override void OnFault(MimeCodecException error)
        {
            transport.J.OnConnectFailed(error);
        }

        public override void OnReceive(byte[] data, bool last)
        {
            transport.J.OnDataReceived(data, last);
        }

        public override void OnFailure(MimeCodecException error)
        {
            transport.J.OnSslError(error);
        }

        public override void OnDisconnect()
        {
            transport.J.RaiseConnectedIfReady();
        }

        public override void OnWouldBlock()
        {
            transport.J.ResetGracefulShutdown();
        }

        public override void OnProgress(int value, byte[] data)
        {
            transport.J.OnProgress(value, data);
        }
    }

}
