using System.IO;
using System.Threading;

namespace Asn1Codec
{
    internal static partial class SocketHelper
    {
        /// <summary>The calling thread.</summary>
        internal static Thread P()
        {
            return Thread.CurrentThread;
        }

        /// <summary>Wakes every thread waiting on the lock.</summary>
        internal static void J(object syncRoot)
        {
            Monitor.PulseAll(syncRoot);
        }

        /// <summary>Releases the lock and waits up to the given milliseconds for a pulse.</summary>
        internal static bool x(object syncRoot, int milliseconds)
        {
            return Monitor.Wait(syncRoot, milliseconds);
        }

        /// <summary>A text reader over the stream in the named charset.</summary>
        internal static TextReader a(StreamAdapter stream, string charset)
        {
            return new StreamReader((Stream)stream, System.Text.Encoding.GetEncoding(charset));
        }
    }
}
