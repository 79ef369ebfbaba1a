/*
 * Passes each connection event from the TcpConnection base to the owning FirewallClient, handing
 * on the error, data or code unchanged, so the handling lives in the client. The class adds no
 * state beyond that client reference.
 */
using System.Net.Sockets;
using System.Web;
using nsoftware.core;
using nsoftware;

namespace Asn1Codec {
    internal sealed class ProxySession : TcpConnection {
        private FirewallClient client;
        public ProxySession(FirewallClient owner, Socket socket, object state) : base(owner, socket, state) {
            client = owner;
        }

        public override void OnError(OpmlException error) {
            client.OnRemoteDisconnect(error);
        }

        public override void OnClose(OpmlException error) {
            client.tt(error);
        }

        public override void OnReceived(byte[] data, bool complete) {
            client.u(data, complete);
        }

        public override void OnFault(OpmlException error) {
            client.ti(error);
        }

        public override void OnConnected() {
            client.No();
        }

        public override void OnBlocked() {
            client.Np();
        }

        public override void OnReceivedPacket(int code, byte[] data) {
            client.o(code, data);
        }

        /// <summary>
        /// A field-only holder for one request's flags, strings, data and related objects, with no
        /// logic of its own.
        /// </summary>
        internal sealed class RequestState {
            internal bool IsActive;
            internal bool IsEncrypted;
            internal bool IsComplete;
            internal string Title;
            internal EntryList Owner;
            internal TextBuilder2 Handler;
            internal string Location;
            internal string Tag;
            internal byte[] Data;
            internal string Label;
            internal MarkupParser Entries;

            internal RequestState() {
            }
        }

    }

}
