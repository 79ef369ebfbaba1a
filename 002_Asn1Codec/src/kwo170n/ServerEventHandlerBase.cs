namespace kwo170n {
    using System.Net.Sockets;
    using System.IO.Compression;
    using System.Drawing.Imaging;
    using System.Security.Cryptography;
    using System.Web;
    using System.Web.UI;
    using System.Web.Caching;

    /// <summary>
    /// Server-side counterpart; its hooks are likewise empty defaults, so an unhandled event has no
    /// effect.
    /// </summary>
    abstract class ServerEventHandlerBase : IServerEventHandler {
        public virtual void kh(string host, int port, string description) {
            // to be overridden by subclass		
        }


        public virtual void dV(int code, string token) {
            // to be overridden by subclass
        }


        public virtual void dz(int code, string token) {
            // to be overridden by subclass
        }


        /// <summary>
        /// Same signature as the client's data hook, so one override body can serve both.
        /// </summary>
        public virtual void xq(byte[] data, string token, string error, string detail, bool[] flags) {
            // to be overridden by subclass
        }


        public virtual void lld(string text) {
            // to be overridden by subclass
        }
    }
}
