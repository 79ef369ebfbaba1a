namespace kwo170n {
    using System.Net.Sockets;
    using System.IO.Compression;
    using System.Drawing.Imaging;
    using System.Security.Cryptography;
    using System.Security.Authentication;


    /// <summary>
    /// Base for client-side handlers; every hook is an empty virtual, so subclasses override only
    /// the events they need and the rest are ignored.
    /// </summary>
    abstract partial class ClientEventHandlerBase : IClientConnectionEvents {


        public virtual void OnConnected(string host, int port, string description) {
            // to be overridden by subclass
        }


        public virtual void OnDisconnected(int code) {
            // to be overridden by subclass
        }
        public virtual void OnError(int code, string description) {
            // to be overridden by subclass
        }
        public virtual void OnLog(string message) {
            // to be overridden by subclass
        }
        public virtual void OnStatus(int code, string description) {
            // to be overridden by subclass
        }
        /// <summary>
        /// The flags array is passed through untouched; any of the array and string arguments may
        /// arrive null, so overrides should check before use.
        /// </summary>
        public virtual void OnDataIn(byte[] data, string token, string error,
            string detail, bool[] flags) {
            // to be overridden by subclass
        }
        /// <summary>
        /// Unlike the other hooks, this one carries no override note, but it is equally an empty
        /// default.
        /// </summary>
        public virtual void OnRedirect(string location) {
        }
        public virtual void OnClosed(int code) {
        }
        public virtual void OnProgress(int direction, long bytes, int percent) {
            // to be overridden by subclass
        }


    }
}
