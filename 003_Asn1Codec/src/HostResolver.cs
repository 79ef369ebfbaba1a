/*
 * Holds four date component sets and resolves a host name to its DNS entry through a generic
 * wrapper.
 */
namespace Asn1Codec {
    using System.Net;

    internal sealed class HostResolver {
        public DateComponents Primary = new DateComponents();

        public DateComponents Secondary = new DateComponents();

        public DateComponents Tertiary = new DateComponents();

        public DateComponents Quaternary = new DateComponents();

        public HostResolver() {
        }

        /// <summary>
        /// host is cast to string, so a class argument that is not a string throws
        /// InvalidCastException, and a null host makes Dns.GetHostEntry throw; the lookup blocks
        /// until it completes.
        /// </summary>
        internal static IPHostEntry ResolveHost<THost>(THost host, int seed1, int seed2) where THost : class {
            return Dns.GetHostEntry((string)(object)host);
        }

        #region Nested Types

        internal sealed class HostState {
            internal bool IsReady;
            internal nint Handle;
            internal int Retries;
            internal bool IsClosed;

            internal HostState() {
            }
        }

        #endregion
    }
}
