using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlFunctions
{
    /// <summary>
    /// The TCP transport under ProxiedSocketClient. Connecting and reading run on a worker thread;
    /// every event is queued and delivered under the owner's lock (the state object given to the
    /// constructor), after which waiters on that lock are woken. Reset delivers what is still queued.
    /// Incoming data is framed by the end-of-line bytes, by single line mode (LF, with a CR before
    /// it dropped) or, with neither, passed on as it arrives.
    /// </summary>
    internal abstract class SocketChannel : IFieldStore
    {
        private readonly object syncRoot;
        private readonly object readGate = new object();
        private readonly Queue<Action> events = new Queue<Action>();
        private Socket socket;
        private int generation;

        private string localHost = "";
        private int localPort;
        private string remoteHost = "";
        private int remotePort;
        private bool reuseAddress;
        private bool ignoreResetErrors;
        private bool useThreadPool;
        private bool blocking = true;
        private bool gracefulShutdown;
        private bool forceDisconnect;
        private bool useIPv6;
        private int ipVersion;
        private bool linger;
        private int lingerTime;
        private bool noDelay;
        private bool keepAlive;
        private int keepAliveTime;
        private int keepAliveInterval;
        private int receiveBufferSize = 65536;
        private int sendBufferSize = 65536;
        private long maxTransferRate;

        private bool singleLineMode;
        private byte[] eol = new byte[0];
        private int maxLineLength = 2048;
        private bool acceptData = true;
        private MemoryStream pending = new MemoryStream();

        private bool readyToSend;
        private int sending;
        private IBufferStream stream;
        private bool pinned;

        protected SocketChannel(object owner, Socket socket, object state)
        {
            this.syncRoot = state ?? new object();
            if (socket != null)
                SetValue(socket);
        }

        // ---- events, overridden by the owner's handler ----

        /// <summary>The connect finished: null on success, else the error.</summary>
        public abstract void OnFault(AuthException error);
        /// <summary>The connection closed: null when closed in order, else the error.</summary>
        public abstract void OnCancel(AuthException error);
        /// <summary>Incoming data; last is true when a whole line (or fixed piece) is delivered.</summary>
        public abstract void OnData(byte[] data, bool last);
        /// <summary>An error on an established connection.</summary>
        public abstract void OnClose(AuthException error);
        /// <summary>The connection can take data.</summary>
        public abstract void OnConnected();
        /// <summary>The connection cannot take data for now.</summary>
        public abstract void OnDisconnected();
        /// <summary>A message from the security layer.</summary>
        public abstract void OnFrame(int code, byte[] data);

        private void Post(Action action, int from)
        {
            lock (syncRoot)
            {
                if (from != generation)
                    return;
                events.Enqueue(action);
                Drain();
                Monitor.PulseAll(syncRoot);
            }
        }

        private void Drain()
        {
            while (events.Count > 0)
                events.Dequeue()();
        }

        public void Reset()
        {
            lock (syncRoot)
            {
                Drain();
            }
        }

        // ---- options ----

        public bool IsCompressed() { return reuseAddress; }
        public void SetCompressed(bool value) { reuseAddress = value; }
        public bool IsReadOnlyFlag() { return ignoreResetErrors; }
        public void SetReadOnly(bool value) { ignoreResetErrors = value; }
        public bool IsNullable() { return useThreadPool; }
        public void SetNullable(bool value) { useThreadPool = value; }
        public bool IsHidden() { return blocking; }
        public void SetHidden(bool value) { blocking = value; }
        public bool IsEncrypted() { return gracefulShutdown; }
        public void SetEncrypted(bool value) { gracefulShutdown = value; }
        public bool IsMarked() { return forceDisconnect; }
        public void SetMarked(bool value) { forceDisconnect = value; }
        public bool IsIndexed() { return useIPv6; }
        public void SetIndexed(bool value) { useIPv6 = value; }
        public void SetFlags(int value) { ipVersion = value; }
        public bool IsSorted() { return linger; }
        public void SetSorted(bool value) { linger = value; ApplyOptions(); }
        public int GetPosition() { return lingerTime; }
        public void SetPosition(int value) { lingerTime = value; ApplyOptions(); }
        public bool IsEnabled() { return noDelay; }
        public void SetEnabled(bool value) { noDelay = value; ApplyOptions(); }
        public bool IsValid() { return keepAlive; }
        public void SetValid(bool value) { keepAlive = value; ApplyOptions(); }
        public int GetCount() { return keepAliveTime; }
        public void SetCount(int value) { keepAliveTime = value; ApplyOptions(); }
        public int GetCapacity() { return keepAliveInterval; }
        public void SetCapacity(int value) { keepAliveInterval = value; ApplyOptions(); }
        public int GetSize() { return receiveBufferSize; }
        public void SetSize(int value) { receiveBufferSize = value; ApplyOptions(); }
        public int GetLimit() { return sendBufferSize; }
        public void SetLimit(int value) { sendBufferSize = value; ApplyOptions(); }
        public long GetLength() { return maxTransferRate; }
        public void SetLength(long value) { maxTransferRate = value; }

        private void ApplyOptions()
        {
            Socket current = socket;
            if (current == null)
                return;
            try
            {
                current.NoDelay = noDelay;
                current.LingerState = new LingerOption(linger, lingerTime);
                current.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, keepAlive);
                if (receiveBufferSize > 0)
                    current.ReceiveBufferSize = receiveBufferSize;
                if (sendBufferSize > 0)
                    current.SendBufferSize = sendBufferSize;
            }
            catch (SocketException e)
            {
                throw new AuthException(e.ErrorCode, e.Message);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        // ---- endpoints ----

        public string GetText() { return localHost; }
        public void SetText(string value) { localHost = value ?? ""; }
        public int GetIndex() { return localPort; }
        public void SetIndex(int value) { localPort = value; }
        public void SetTitle(string value) { remoteHost = value ?? ""; }
        public void SetOrdinal(int value) { remotePort = value; }
        public object GetValue() { return socket; }

        public void SetValue(Socket value)
        {
            int from;
            lock (syncRoot)
            {
                from = ++generation;
                socket = value;
                readyToSend = value != null;
            }
            if (value != null)
            {
                ApplyOptions();
                StartWorker(delegate { ReceiveLoop(value, from); });
            }
        }

        // ---- framing ----

        public bool IsDeleted() { return singleLineMode; }
        public void SetDeleted(bool value) { singleLineMode = value; }
        public byte[] GetData() { return eol; }
        public void SetData(byte[] value) { eol = value ?? new byte[0]; }
        public void SetWidth(int value) { maxLineLength = value; }

        public void SetRetained(bool value)
        {
            lock (readGate)
            {
                acceptData = value;
                Monitor.PulseAll(readGate);
            }
        }

        // ---- connecting ----

        public void SetModes(bool connect, bool wait)
        {
            if (!connect)
            {
                Close();
                return;
            }
            if (remoteHost.Length == 0)
                throw new AuthException(1115, "No remote host given.");
            int from;
            lock (syncRoot)
            {
                from = ++generation;
                pending = new MemoryStream();
            }
            string host = remoteHost;
            int port = remotePort;
            StartWorker(delegate { Connect(host, port, from); });
        }

        private void StartWorker(WaitCallback work)
        {
            if (useThreadPool)
            {
                ThreadPool.QueueUserWorkItem(work);
            }
            else
            {
                Thread thread = new Thread(delegate () { work(null); });
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Connect(string host, int port, int from)
        {
            Socket created = null;
            try
            {
                IPAddress address = Resolve(host);
                created = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                if (reuseAddress)
                    created.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                if (localHost.Length > 0 || localPort != 0)
                {
                    IPAddress local = localHost.Length > 0 ? Resolve(localHost) : (address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any);
                    created.Bind(new IPEndPoint(local, localPort));
                }
                created.Connect(new IPEndPoint(address, port));
            }
            catch (Exception e)
            {
                if (created != null)
                    created.Close();
                Post(delegate { OnFault(ToAuthException(e)); }, from);
                return;
            }
            lock (syncRoot)
            {
                if (from != generation)
                {
                    created.Close();
                    return;
                }
                socket = created;
                readyToSend = true;
            }
            ApplyOptions();
            Post(delegate { OnFault(null); }, from);
            Post(delegate { OnConnected(); }, from);
            ReceiveLoop(created, from);
        }

        private IPAddress Resolve(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
                return address;
            bool v6 = useIPv6 || ipVersion == 6;
            foreach (IPAddress candidate in Dns.GetHostAddresses(host))
            {
                if ((candidate.AddressFamily == AddressFamily.InterNetworkV6) == v6)
                    return candidate;
            }
            throw new AuthException(11001, "Host not found: " + host + ".");
        }

        private void Close()
        {
            Socket current;
            int from;
            lock (syncRoot)
            {
                // A connect still under way is dropped too: it no longer matches the generation.
                current = socket;
                socket = null;
                readyToSend = false;
                from = ++generation;
            }
            if (current == null)
                return;
            try
            {
                current.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            current.Close();
            Post(delegate { OnCancel(null); }, from);
        }

        // ---- reading ----

        private void ReceiveLoop(Socket from, int gen)
        {
            byte[] buffer = new byte[receiveBufferSize > 0 ? receiveBufferSize : 65536];
            AuthException error = null;
            while (true)
            {
                lock (readGate)
                {
                    while (!acceptData && socket == from)
                        Monitor.Wait(readGate, 100);
                }
                int read;
                try
                {
                    read = from.Receive(buffer);
                }
                catch (SocketException e)
                {
                    if (!(ignoreResetErrors && e.SocketErrorCode == SocketError.ConnectionReset))
                        error = ToAuthException(e);
                    break;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (read <= 0)
                    break;
                Frame(buffer, read, gen);
            }
            lock (syncRoot)
            {
                if (gen != generation)
                    return;
                socket = null;
                readyToSend = false;
            }
            if (pending.Length > 0)
            {
                byte[] rest = pending.ToArray();
                pending = new MemoryStream();
                Post(delegate { OnData(rest, false); }, gen);
            }
            AuthException closing = error;
            Post(delegate { OnCancel(closing); }, gen);
            from.Close();
        }

        /// <summary>Splits what was read into the pieces the owner receives.</summary>
        private void Frame(byte[] buffer, int count, int gen)
        {
            byte[] marker = singleLineMode ? new byte[] { 10 } : eol;
            if (marker.Length == 0)
            {
                byte[] chunk = new byte[count];
                Array.Copy(buffer, chunk, count);
                Post(delegate { OnData(chunk, false); }, gen);
                return;
            }
            pending.Write(buffer, 0, count);
            byte[] data = pending.ToArray();
            int start = 0;
            while (true)
            {
                int end = IndexOf(data, marker, start);
                // A line longer than the maximum goes out in pieces of that length, not ended.
                if (maxLineLength > 0 && (end < 0 ? data.Length : end) - start > maxLineLength)
                {
                    byte[] piece = new byte[maxLineLength];
                    Array.Copy(data, start, piece, 0, maxLineLength);
                    start += maxLineLength;
                    Post(delegate { OnData(piece, false); }, gen);
                    continue;
                }
                if (end < 0)
                    break;
                int length = end - start;
                if (singleLineMode && length > 0 && data[end - 1] == 13)
                    length--;
                byte[] line = new byte[length];
                Array.Copy(data, start, line, 0, length);
                start = end + marker.Length;
                Post(delegate { OnData(line, true); }, gen);
            }
            pending = new MemoryStream();
            pending.Write(data, start, data.Length - start);
        }

        private static int IndexOf(byte[] data, byte[] marker, int start)
        {
            for (int i = start; i <= data.Length - marker.Length; i++)
            {
                int j = 0;
                while (j < marker.Length && data[i + j] == marker[j])
                    j++;
                if (j == marker.Length)
                    return i;
            }
            return -1;
        }

        // ---- writing ----

        public bool IsVisible() { return readyToSend; }
        public void SetVisible(bool value) { readyToSend = value; }
        public int GetSequence() { return sending; }

        public void WriteBuffer(byte[] data, int offset, int count)
        {
            WriteSegment(data, offset, count, 0);
        }

        public void PutBytes(byte[] data)
        {
            WriteSegment(data, 0, data.Length, 0);
        }

        public void WriteSegment(byte[] data, int offset, int count, int flags)
        {
            Socket current = socket;
            if (current == null)
                throw new AuthException(1117, "Action impossible while not connected.");
            Interlocked.Add(ref sending, count);
            try
            {
                while (count > 0)
                {
                    int sent = current.Send(data, offset, count, (SocketFlags)flags);
                    offset += sent;
                    count -= sent;
                    Interlocked.Add(ref sending, -sent);
                    if (maxTransferRate > 0)
                        Thread.Sleep((int)(sent * 1000L / maxTransferRate));
                }
            }
            catch (SocketException e)
            {
                throw ToAuthException(e);
            }
            catch (ObjectDisposedException)
            {
                throw new AuthException(1117, "Action impossible while not connected.");
            }
            finally
            {
                Interlocked.Exchange(ref sending, 0);
            }
        }

        // ---- security layer ----

        public IBufferStream GetStream() { return stream; }
        public void SetStream(IBufferStream value) { stream = value; }
        public void SetPinned(bool value) { pinned = value; }

        /// <summary>Lets go of the security layer; a pinned layer keeps its session for reuse.</summary>
        public void Detach()
        {
            if (!pinned)
                stream = null;
        }

        private static AuthException ToAuthException(Exception e)
        {
            AuthException auth = e as AuthException;
            if (auth != null)
                return auth;
            SocketException socketError = e as SocketException;
            if (socketError != null)
                return new AuthException(socketError.ErrorCode, socketError.Message);
            return new AuthException(e, e.Message);
        }
    }
}
