/*
 * Runs one remote command over a SocketTransfer, in the style used by rexec and rsh.
 * ExecuteCommand sends the stderr port, HostName, UserName and the command separated by NUL
 * characters, optionally after opening a local listening socket that the server connects back to
 * for stderr. The first byte of the reply is a status flag. The rest of standard output is
 * gathered into StdOutBuffer and stderr into Stderr.Owner, each optionally capped. The aqf lock
 * guards the command, the stderr server and its receiver, and Close tears all of them down;
 * subclasses react to data through OnOutputReceived and StoreOutput.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Net.Sockets;

    internal class RemoteSession : SocketTransfer
    {
        internal const int BaseErrorCode = 5000;
        public const int ErrorAddressInUse = 5001;
        public const int ErrorBusy = 5002;
        private ByteBuffer3 StdOutBuffer;
        /// <summary>
        /// The accepted stderr connection. A SocketReceiver passes data on only while it is the one
        /// stored here.
        /// </summary>
        private RemoteSession.SocketReceiver StderrReceiver;
        private object StderrServer;
        private bool HeaderRead;
        protected internal string CurrentCommand;
        protected internal string HostName;
        protected internal string UserName;
        protected internal string LastResponse;
        /// <summary>
        /// For MaxStdOut and MaxStdErr, -1 keeps everything, 0 keeps nothing, and a positive value
        /// caps the stored byte count.
        /// </summary>
        protected internal int MaxStdOut;
        protected internal int MaxStdErr;
        /// <summary>
        /// Groups the stderr settings. Bytes are appended after the final chunk and given to each
        /// receiver's SetHttpPolicy, Owner collects the text, Offset is the port (0 means search
        /// for a free one), and IsComplete turns the back channel on.
        /// </summary>
        private KeyRing.KeyBlock Stderr;
        internal ByteBuffer3 SendBuffer2;
        internal FileDataSink LocalFileWriter;
        internal IMessageSink2 Listener;
        internal IBufferWriter2 CallbackHandler;

        /// <summary>
        /// By default the stderr back channel is on with port 0, so a free port is searched, and
        /// neither output is limited.
        /// </summary>
        internal RemoteSession(object owner)
            : base((object)null, owner)
        {
            Stderr = new KeyRing.KeyBlock();
            Stderr.Bytes = BufferDefaults.R as byte[];
            Stderr.Owner = new ByteBuffer3();
            StdOutBuffer = new ByteBuffer3();
            StderrReceiver = null;
            StderrServer = null;
            HeaderRead = false;
            Stderr.Offset = 0;
            Stderr.IsComplete = true;
            CurrentCommand = "";
            HostName = "";
            UserName = "";
            LastResponse = "";
            MaxStdOut = -1;
            MaxStdErr = -1;
            SetHttpPolicy(Stderr.Bytes);
            SocketEnvironment.sD(true);
        }

        /// <summary>
        /// Each named setting returns its current value as text when t() is true; otherwise the
        /// value is applied and empty text is returned. These calls bind to this class's
        /// non-virtual members, so in RcpSession "StderrPort", "MaxStdOut" and "MaxStdErr" still
        /// reach the port and limits, not the like-named RcpSession methods.
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 setting)
        {
            if (setting.X("EnableStderr"))
            {
                if (setting.t())
                {
                    return "" + GetAlgorithm();
                }
                Shutdown(setting.u());
            }
            else if (setting.X("StderrPort"))
            {
                if (setting.t())
                {
                    return "" + GetSignerCertificate();
                }
                SetStderrPort(setting.C());
            }
            else if (setting.X("MaxStdOut"))
            {
                if (setting.t())
                {
                    return "" + GetMaxStdOut();
                }
                SetMaxStdOut(setting.C());
            }
            else if (setting.X("MaxStdErr"))
            {
                if (setting.t())
                {
                    return "" + GetBuffer();
                }
                SetTypeOfService(setting.C());
            }
            else
            {
                return base.ApplySetting(setting);
            }

            return "";
        }

        internal void IsIndenting()
        {
            RunCommand((string)null);
        }

        internal void StartCommand(string command)
        {
            RunCommand(command);
        }

        internal void SendBytes3(byte[] data)
        {
            WriteBytes(data);
        }

        public int GetMaxStdOut()
        {
            return MaxStdOut;
        }

        public void SetMaxStdOut(int value)
        {
            MaxStdOut = value;
        }

        public int GetBuffer()
        {
            return MaxStdErr;
        }

        public void SetTypeOfService(int value)
        {
            MaxStdErr = value;
        }

        /// <summary>
        /// Disabling the back channel also resets the port to 0.
        /// </summary>
        internal void Shutdown(bool enabled)
        {
            Stderr.IsComplete = enabled;
            if (!enabled)
            {
                Stderr.Offset = 0;
            }
        }

        internal bool GetAlgorithm()
        {
            return Stderr.IsComplete;
        }

        internal void SetStderrPort(int port)
        {
            Stderr.Offset = port;
        }

        internal int GetSignerCertificate()
        {
            return Stderr.Offset;
        }

        /// <returns>Returns the standard output.
        /// </returns>
        public byte[] GetOutputPath()
        {
            return (byte[])(object)StdOutBuffer.r();
        }

        public byte[] GetCompressionLevel()
        {
            return Stderr.Owner.r() as byte[];
        }

        public bool GetLevel()
        {
            return !IsConnected2();
        }

        /// <summary>
        /// First tries a SocketServer bound to the local host name, then falls back to the
        /// port-only constructor. The single accept starts right away. If that fails, the server is
        /// closed and the exception rethrown, so the caller can try another port.
        /// </summary>
        private SocketServer CreateStderrServer(int port)
        {
            string host = GetLocalHost() as string;
            if (string.IsNullOrEmpty(host))
            {
                host = SymmetricKeyPacket.GetHostName(68, 'l') as string;
            }

            SocketServer server;
            try
            {
                server = new SocketServer(port, 10, host);
            }
            catch (Exception)
            {
                server = new SocketServer(port);
            }

            try
            {
                server.BeginAccept(new AsyncCallback(AcceptStderr), server);
                server.SetTimeout(100);
            }
            catch (Exception)
            {
                server.Close();
                throw;
            }

            return server;
        }

        private SocketServer OpenStderrServer()
        {
            // A configured port gets one attempt. Otherwise ports 512 through 999 are tried in
            // turn, and Stderr.Offset is left at the first that works, which is the port sent in
            // the request. Failing either way ends in ErrorAddressInUse.
            if (Stderr.Offset > 0)
            {
                try
                {
                    return CreateStderrServer(Stderr.Offset);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                for (Stderr.Offset = 512; Stderr.Offset < 1000; Stderr.Offset++)
                {
                    try
                    {
                        return CreateStderrServer(Stderr.Offset);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            throw new PgpException(ErrorAddressInUse, "All address are currently in use.");
        }

        /// <summary>
        /// StderrServer is cleared before it is closed, so a late accept callback finds it no
        /// longer current and discards the connection.
        /// </summary>
        internal override void Close()
        {
            lock (aqf)
            {
                base.Close();
                if (StderrReceiver != null)
                {
                    try
                    {
                        StderrReceiver.O(false, false);
                        StderrReceiver = null;
                    }
                    catch (PgpException)
                    {
                    }
                }

                CurrentCommand = "";
                Stderr.Offset = 0;
                SocketServer server = StderrServer as SocketServer;
                StderrServer = null;
                if (server != null)
                {
                    try
                    {
                        server.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        internal string IsFlagSet()
        {
            return CurrentCommand;
        }

        internal void RunCommand(string command)
        {
            ExecuteCommand(command, false);
        }

        internal void ExecuteCommand(string command, bool wait)
        {
            lock (aqf)
            {
                // An empty or null command cancels: it closes whatever is running instead of
                // starting anything.
                if (string.IsNullOrEmpty(command))
                {
                    Close();
                    return;
                }

                if (IsConnected2())
                {
                    throw new PgpException(ErrorBusy, "Busy performing other action.");
                }

                base.ReadOutputBytes();
                ReleaseConnection();
                CurrentCommand = command;
                HeaderRead = false;
                LastResponse = "";
                // OpenStderrServer overwrites Stderr.Offset while searching. The configured value
                // is restored in finally, so a port of 0 still means search on the next command.
                int savedPort = Stderr.Offset;
                Stderr.Owner.O();
                StdOutBuffer.O();
                try
                {
                    try
                    {
                        O(true, true);
                        if (Stderr.IsComplete)
                        {
                            StderrServer = OpenStderrServer();
                        }

                        SetSocksEnabled(true);
                        // Example: with stderr on port 1023, HostName "h", UserName "u" and
                        // command "ls", the string is "1023\0h\0u\0ls\0". With stderr disabled,
                        // the stored port is sent instead, which is 0 after Shutdown(false).
                        base.SetText(string.Concat(new object[] { Stderr.Offset, "\0", HostName, "\0", UserName, "\0", command, "\0" }));
                        if (wait)
                        {
                            GetCompressionId();
                            CurrentCommand = "";
                        }
                    }
                    catch (PgpException ex)
                    {
                        ReportError(ex);
                    }
                }
                finally
                {
                    lock (aqf)
                    {
                        Stderr.Offset = savedPort;
                        // An error whose r() is 201 also closes the session before the error
                        // handling continues.
                        if (aqc != null)
                        {
                            if (aqc.r() == 201)
                            {
                                Close();
                            }

                            ((BufferDefaults)this).IsFlagSet();
                        }
                    }
                }
            }
        }

        internal string GetHostName()
        {
            return HostName;
        }

        internal void SetText(string value)
        {
            HostName = value != null ? value : "";
        }

        internal string GetState()
        {
            return UserName;
        }

        internal void SetUserName(string value)
        {
            UserName = value != null ? value : "";
        }

        internal void WriteBytes(byte[] data)
        {
            SendBytes(data);
        }

        internal void ProcessChunk(byte[] data, int offset, int count)
        {
            Send(data, offset, count);
        }

        internal string GetLastResponse()
        {
            return LastResponse;
        }

        internal byte[] GetBuffer2()
        {
            return Stderr.Bytes;
        }

        internal void SetBuffer2(byte[] data)
        {
            // A null array is passed with count 0, and StoreBuffer then substitutes
            // BufferDefaults.v.
            StoreBuffer(data, 0, data == null ? 0 : data.Length);
        }

        /// <summary>
        /// Copies the given slice into a new array, so later changes to the caller's array do not
        /// affect it. The copy goes to a live stderr receiver immediately.
        /// </summary>
        internal void StoreBuffer(byte[] data, int offset, int count)
        {
            lock (aqf)
            {
                if (data == null)
                {
                    Stderr.Bytes = BufferDefaults.v as byte[];
                }
                else
                {
                    Stderr.Bytes = new byte[count];
                    Array.Copy(data, offset, Stderr.Bytes, 0, count);
                }

                if (StderrReceiver != null)
                {
                    StderrReceiver.SetHttpPolicy(Stderr.Bytes);
                }
            }
        }

        public override void OnReceived(byte[] data, bool final)
        {
            // Only the first chunk carries the status byte. It is stripped, and when it is nonzero
            // the rest of that chunk is also decoded into LastResponse. For example, a first chunk
            // of 1 followed by the bytes of "denied" sets LastResponse to "denied" and passes on
            // just those six bytes.
            if (!HeaderRead)
            {
                HeaderRead = true;
                int length = data.Length;
                if (length > 0)
                {
                    byte[] original = data;
                    data = new byte[length - 1];
                    Array.Copy(original, 1, data, 0, length - 1);
                    if (original[0] != 0)
                    {
                        LastResponse = TextCodec3.DecodeDefaultText(data);
                    }
                }
            }

            base.OnReceived(data, final);
            // A positive MaxStdOut caps by the space left. With a limit of 100, 90 bytes stored
            // and a 30-byte chunk, count is 10. On the final chunk, the bytes from GetHttpPolicy
            // are appended under the same cap.
            if (MaxStdOut != 0)
            {
                int count = data.Length;
                if (MaxStdOut != -1)
                {
                    count = Math.Min(data.Length, MaxStdOut - StdOutBuffer.j());
                }

                StdOutBuffer.j(data, 0, count);
                if (final)
                {
                    byte[] pending = (byte[])(object)GetHttpPolicy();
                    count = pending.Length;
                    if (MaxStdOut != -1)
                    {
                        count = Math.Min(pending.Length, MaxStdOut - StdOutBuffer.j());
                    }

                    StdOutBuffer.j(pending, 0, count);
                }
            }

            OnOutputReceived(data, final);
            SetSocksEnabled(true);
        }

        /// <summary>
        /// Receives stderr chunks from SocketReceiver and stores them under the same rules as
        /// standard output, appending Stderr.Bytes after the final chunk.
        /// </summary>
        public virtual void StoreOutput(byte[] data, bool final)
        {
            if (MaxStdErr != 0)
            {
                int count = data.Length;
                if (MaxStdErr != -1)
                {
                    count = Math.Min(data.Length, MaxStdErr - Stderr.Owner.j());
                }

                Stderr.Owner.j(data, 0, count);
                if (final)
                {
                    count = Stderr.Bytes.Length;
                    if (MaxStdErr != -1)
                    {
                        count = Math.Min(Stderr.Bytes.Length, MaxStdErr - Stderr.Owner.j());
                    }

                    Stderr.Owner.j(Stderr.Bytes, 0, count);
                }
            }
        }

        public virtual void OnOutputReceived(byte[] data, bool final)
        {
        }

        /// <summary>
        /// Only a connection from the server still stored in StderrServer is adopted. Once the
        /// accept completes, the listening server is closed either way, so at most one stderr
        /// connection is taken per server. I/O, disposal and socket exceptions are ignored, which
        /// covers a server closed before any connection arrived.
        /// </summary>
        private void AcceptStderr(IAsyncResult result)
        {
            try
            {
                SocketServer server = (SocketServer)result.AsyncState;
                IDisposable connection = server.EndAccept(result);
                lock (aqf)
                {
                    if (StderrServer == result.AsyncState)
                    {
                        StderrReceiver = new RemoteSession.SocketReceiver((Socket)(object)connection, aqf, this);
                        try
                        {
                            StderrReceiver.SetConnection(true);
                        }
                        catch (PgpException)
                        {
                        }
                    }
                }

                server.Close();
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// NullBytes is NullSeparator encoded with TextCodec3.EncodeDefault; RcpSession sends it as
        /// its acknowledgement.
        /// </summary>
        protected static string NullSeparator = "\0";
        protected static byte[] NullBytes = TextCodec3.EncodeDefault(NullSeparator);

        /// <summary>
        /// Reads the back-channel connection under the owner's lock and hands its data to the
        /// owner's StoreOutput.
        /// </summary>
        private sealed class SocketReceiver : FirewallClient
        {
            internal RemoteSession Owner;

            internal SocketReceiver(Socket socket, object lockObject, RemoteSession owner)
                : base((object)null, socket, lockObject)
            {
                Owner = owner;
                SetHttpPolicy(owner.Stderr.Bytes);
            }

            public override void OnReceived(byte[] data, bool final)
            {
                // Once Close has cleared the owner's receiver, data arriving on this one is
                // dropped.
                if ((object)Owner.StderrReceiver == (object)this)
                {
                    Owner.StoreOutput(data, final);
                }
            }
        }
    }
}
