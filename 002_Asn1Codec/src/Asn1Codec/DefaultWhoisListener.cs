/*
 * Turns the WhoisListener interface into overridable methods. Each of the four interface callbacks
 * passes its arguments unchanged to a virtual handler with an empty body, so a subclass overrides
 * only the events it needs and the rest are ignored.
 */
namespace Asn1Codec
{
    public abstract partial class DefaultWhoisListener : WhoisListener
    {
        /// <summary>
        /// The callbacks are implemented explicitly, so they are reachable only through a
        /// WhoisListener reference. The pairing is fixed: for example, OnError(2, info) arrives as
        /// HandleMessage(2, info), and OnDisconnected arrives as HandleWarning.
        /// </summary>
        void WhoisListener.OnConnected(int hostIdx, string info) { this.HandleStatus(hostIdx, info); }
        void WhoisListener.OnConnectionStatus(string msg, int hostIdx, string info) { this.HandleData(msg, hostIdx, info); }
        void WhoisListener.OnDisconnected(int hostIdx, string info) { this.HandleWarning(hostIdx, info); }
        void WhoisListener.OnError(int hostIdx, string info) { this.HandleMessage(hostIdx, info); }
        public virtual void HandleStatus(int hostIdx, string info)
        {

        }

        public virtual void HandleData(string msg, int hostIdx, string info)
        {

        }

        public virtual void HandleWarning(int hostIdx, string info)
        {

        }

        public virtual void HandleMessage(int hostIdx, string info)
        {

        }

        protected DefaultWhoisListener()
        {
        }
    }
}
