using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlFunctions
{
    /// <summary>
    /// Table, array, monitor, thread and socket helpers shared by the TLS, certificate, cache and socket code.
    /// </summary>
    internal static class HashtableUtils
    {
        // ---- tables ----

        /// <summary>Sets the key's value; a null value removes the key.</summary>
        public static void E(IDictionary table, object key, object value)
        {
            if (value == null)
                table.Remove(key);
            else
                table[key] = value;
        }

        public static void Put(IDictionary table, object key, object value)
        {
            E(table, key, value);
        }

        public static object I(IDictionary table, object key)
        {
            return key == null ? null : table[key];
        }

        public static object Get(IDictionary table, object key)
        {
            return I(table, key);
        }

        public static int m(ICollection table)
        {
            return table.Count;
        }

        public static IEnumerator V(IDictionary table)
        {
            return table.Keys.GetEnumerator();
        }

        public static IEnumerator GetKeys(IDictionary table)
        {
            return V(table);
        }

        // ---- arrays ----

        public static void k(Array source, int sourceIndex, Array destination, int destinationIndex, int count)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, count);
        }

        public static void Copy(Array source, int sourceIndex, Array destination, int destinationIndex, int count)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, count);
        }

        // ---- monitors and threads (the caller holds the lock) ----

        public static bool k(object syncRoot, int milliseconds)
        {
            return Monitor.Wait(syncRoot, milliseconds);
        }

        public static bool Wait(object syncRoot, int milliseconds)
        {
            return Monitor.Wait(syncRoot, milliseconds);
        }

        public static void C(object syncRoot)
        {
            Monitor.PulseAll(syncRoot);
        }

        public static void PulseAll(object syncRoot)
        {
            Monitor.PulseAll(syncRoot);
        }

        public static Thread q()
        {
            return Thread.CurrentThread;
        }

        public static Thread CurrentThread()
        {
            return Thread.CurrentThread;
        }

        // ---- streams, hosts and sockets ----

        public static TextReader X(Stream stream, Encoding encoding)
        {
            return new StreamReader(stream, encoding);
        }

        public static string g()
        {
            return Dns.GetHostName();
        }

        /// <summary>The host's first IPv4 address as text (a literal address is returned as it is).</summary>
        public static string ResolveHost(string host, bool windows)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
                return address.ToString();
            foreach (IPAddress candidate in Dns.GetHostAddresses(host))
            {
                if (candidate.AddressFamily == AddressFamily.InterNetwork)
                    return candidate.ToString();
            }
            throw new SocketException((int)SocketError.HostNotFound);
        }

        public static string GetRemoteAddress(Socket socket)
        {
            IPEndPoint endPoint = socket.RemoteEndPoint as IPEndPoint;
            return endPoint == null ? "" : endPoint.Address.ToString();
        }

        public static int GetRemotePort(Socket socket)
        {
            IPEndPoint endPoint = socket.RemoteEndPoint as IPEndPoint;
            return endPoint == null ? 0 : endPoint.Port;
        }
    }
}
