/*
 * Adapts the UDP socket base so that its data, message and close callbacks go to an optional
 * IBlockWriter given at construction, and it adds handling for one setting key. Open calls zW.X
 * after the base opens, with the socket as the second argument. CloseSocket calls it before the
 * base closes, with the socket as the first argument. Both calls happen only when qosTrafficType
 * or multicastTtl is nonzero.
 */
using System;
using System.Collections;

namespace Asn1Codec {
    internal class DnsClientBase: UdpSocket
    {
        /// <summary>
        /// Set only when the first constructor argument is an IBlockWriter; every callback checks
        /// it for null, so without one the events are dropped.
        /// </summary>
        private IBlockWriter sink;
        internal string Server, Query, StatusText, Detail, Greeting;
        internal bool Closing;
        internal BufferedStreamBase Transport;
        internal bool Connected;
        internal byte[] ReceiveBuffer;
        internal byte[] SendBuffer;
        internal IEntryReader Session;
        internal int Attempts, Timeout, Sequence;

        internal DnsClientBase (object aa, object ac) : base (ac) {
            bool ad = !(aa is IBlockWriter);
            if (!ad) {
                sink = (IBlockWriter) aa;
            }
        }

        protected override string GetDefaultLocalHost() {
            System.IEquatable<string> aa = "";
            return (string) (object) aa;
        }

        protected override void Open() {
            base.Open ();
            bool aa = qosTrafficType == 0 && multicastTtl == 0;
            if (!aa) {
                zW.X ((System.Net.Sockets.Socket) null, socket, ref socketHandle, qosTrafficType, ref pendingCount, multicastTtl);
            }
        }

        protected override void CloseSocket() {
            bool aa = qosTrafficType == 0 && multicastTtl == 0;
            if (!aa) {
                zW.X (socket, (System.Net.Sockets.Socket) null, ref socketHandle, qosTrafficType, ref pendingCount, multicastTtl);
            }
            base.CloseSocket ();
        }

        /// <summary>
        /// For the UseConnection key, when aa.t() is false the value goes to SetConnected and an
        /// empty string is returned; otherwise the formatted IsConnected state is returned. Other
        /// keys go to the base class.
        /// </summary>
        protected internal override string ApplySetting (ConfigEntry2 aa) {
            System.Collections.Generic.IEnumerable<char> ac;
            bool ad = !aa.X ("UseConnection");
            if (!ad) {
                ad = aa.t ();
                if (!ad) {
                    SetConnected ( aa.u ());
                    ac = "";
                } else {
                    ac = NumberBlock.ToStringValue<object, object> ("", (object) IsConnected(), 897, 964);
                }
            } else {
                ac = base.ApplySetting(aa);
            }
            return (object) ac as string;
        }

        public override void OnDataReceived(byte[] aa, string ac, int ad) {
            // Forwarding also stops while aqc is non-null; OnClosed uses the same test,
            // ReportMessage does not.
            bool ae = sink == null || aqc != null;
            if (!ae) {
                sink.N(aa, ac, ad);
            }
        }

        public override void ReportMessage(int aa, string ac) {
            bool ad = sink == null;
            if (!ad) {
                sink.k(aa, ac);
            }
        }

        public override void OnClosed() {
            bool aa = sink == null || aqc != null;
            if (!aa) {
                sink.R();
            }
        }

        /// <summary>
        /// The single-argument Type.GetType returns null for an unknown name rather than throwing,
        /// so callers can use this as a presence test.
        /// </summary>
        internal static System.Type ResolveType<T0> (T0 aa, short ac, char ad) where T0: class {
            System.Type ag = System.Type.GetType((string) (object) aa);
            return ag;
        }
    }
}
