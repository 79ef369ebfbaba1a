/*
 * Runs a remote command over a socket in the rexec/rsh style. ExecuteTransfer connects, optionally
 * opens a listener for a separate stderr connection, and sends the stderr port, two name fields
 * and the command as null-terminated fields. RaiseDataReceived handles stdout: it strips the
 * server's leading status byte and keeps up to expectedLength bytes. The stderr connection
 * accepted by OnAccept becomes a SessionChannel, whose data OnPayloadChunk keeps up to
 * pendingLength bytes. SyncRoot guards this shared state, and RaiseInterrupted tears down the
 * stderr side.
 */
using System;
using System.Net.Sockets;

namespace Asn1Codec
{
    internal class SocketSession : FileTransferClient
    {
        internal const int ErrorBase = 5000;
        public const int ErrorAddressInUse = 5001;
        public const int ErrorSessionBusy = 5002;

        /// <summary>
        /// The send payload shared by this connection and the stderr channel; it starts as
        /// SessionBase.LineFeedBytes and is appended after a chunk whose flag is set.
        /// </summary>
        private byte[] payload;
        private ByteBuilder stdoutBuffer;
        /// <summary>
        /// The accepted stderr connection, or null; SessionChannel compares itself with it to
        /// ignore stale channels.
        /// </summary>
        private SessionChannel errorChannel;
        /// <summary>
        /// The listening socket for the stderr connection, compared by reference in OnAccept.
        /// </summary>
        private System.Object listener;

        /// <summary>
        /// 0 means choose a free port from 512 to 999 when listening; useStderr decides whether a
        /// listener is opened at all.
        /// </summary>
        private int stderrPort;
        private bool useStderr;
        /// <summary>
        /// The command being run; it is cleared after a waited call finishes and on interrupt.
        /// </summary>
        protected internal string remoteFileName;
        protected internal string sourceName;
        protected internal string statusText;
        protected internal string lastError;
        /// <summary>
        /// expectedLength and pendingLength cap the stdout and stderr bytes that are kept: -1 keeps
        /// everything and 0 keeps nothing.
        /// </summary>
        protected internal int expectedLength;
        protected internal int pendingLength;

        /// <summary>
        /// state.Tracker collects stderr bytes, and state.IsEnabled records that the first stdout
        /// chunk, which carries the status byte, has been handled.
        /// </summary>
        private SqlTableWriter.WriterState state;
        /// <summary>
        /// These fields hold file-transfer state that RcpSession sets and reads.
        /// </summary>
        internal string fileMode;
        internal int remainingBytes;
        internal FileOutputStream localFile;
        internal int currentAction;
        internal ISegmentSink progressSink;
        internal IHeaderSink traceWriter;

        internal SocketSession(System.Object ac)
            : base(null, ac)
        {
            state = new SqlTableWriter.WriterState();
            this.payload = SessionBase.LineFeedBytes;
            System.Object ad;
            ad = new ByteBuilder();
            this.state.Tracker = ad as ByteBuilder;
            this.stdoutBuffer = new ByteBuilder();

            this.errorChannel = null;

            this.listener = null;

            bool af = false;
            this.state.IsEnabled = af;

            this.stderrPort = 0;
            this.useStderr = true;

            this.remoteFileName = "";
            this.sourceName = "";
            this.statusText = "";
            this.lastError = "";

            this.expectedLength = -1;
            this.pendingLength = -1;

            SetSendPayload(this.payload);
            socketImpl.SetFlagD(true);
        }

        /// <summary>
        /// Handles EnableStderr, StderrPort, MaxStdOut and MaxStdErr: when ac.i() is true, the
        /// current value is returned as text; otherwise ac.a() or ac.c() is applied through the
        /// matching setter and an empty string is returned. Any other name goes to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader ac)
        {
            System.Collections.Generic.IEnumerable<char> ad;

            bool af = !ac.r("EnableStderr");
            if (!af)
            {
                af = !ac.i();
                if (!af)
                {
                    ad = ColumnVisitor.ConcatToString<System.Object, System.Object>("", this.GetSessionObject(), 298, 358);
                }
                else
                {
                    this.SetAbsoluteTimeout(ac.a());
                    ad = "";
                }
            }
            else
            {
                af = !ac.r("StderrPort");
                if (!af)
                {
                    af = !ac.i();
                    if (!af)
                    {
                        ad = ColumnVisitor.ConcatToString<System.Object, System.Object>("", this.UpdateDeadline(), 113, 61);
                    }
                    else
                    {
                        SetPort(ac.c());
                        ad = "";
                    }
                }
                else
                {
                    af = !ac.r("MaxStdOut");
                    if (!af)
                    {
                        af = !ac.i();
                        if (!af)
                        {
                            ad = ColumnVisitor.ConcatToString<System.Object, System.Object>("", this.GetTimeout2(), 99, 47);
                        }
                        else
                        {
                            this.SetExpectedLength(ac.c());
                            ad = "";
                        }
                    }
                    else
                    {
                        af = !ac.r("MaxStdErr");
                        if (!af)
                        {
                            af = !ac.i();
                            if (!af)
                            {
                                ad = ColumnVisitor.ConcatToString<System.Object, System.Object>("", this.GetPendingLength(), 152, 212);
                            }
                            else
                            {
                                this.SetPendingLength(ac.c());
                                ad = "";
                            }
                        }
                        else
                        {
                            ad = base.ApplyConfigProperty(ac);
                        }
                    }
                }
            }
            return (string) ad;
        }

        /// <summary>
        /// Passing null on to ExecuteTransfer interrupts the running command instead of starting
        /// one.
        /// </summary>
        internal void GetAuthHeader()
        {
            this.SetTls12SupportedGroups(null);
        }

        internal void SetAuthHeader(string ac)
        {
            this.SetTls12SupportedGroups(ac);
        }

        internal void SendBytes2(byte[] ac)
        {
            this.WriteBuffer(ac);
        }

        public int GetTimeout2()
        {
            return this.expectedLength;
        }

        public void SetExpectedLength(int ac)
        {
            this.expectedLength = ac;
        }

        public int GetPendingLength()
        {
            return this.pendingLength;
        }

        public void SetPendingLength(int ac)
        {
            this.pendingLength = ac;
        }

        /// <summary>
        /// Disabling stderr also clears stderrPort, so a later enable starts again from automatic
        /// port choice.
        /// </summary>
        internal void SetAbsoluteTimeout(bool ac)
        {
            this.useStderr = ac;
            bool ad = ac;
            if (!ad)
            {
                this.stderrPort = 0;
            }
        }

        internal bool GetSessionObject()
        {
            return this.useStderr;
        }

        internal void SetPort(int ac)
        {
            this.stderrPort = ac;
        }

        internal int UpdateDeadline()
        {
            return this.stderrPort;
        }

        /// <summary>
        /// GetConnectTimeout returns the kept stdout bytes and GetRecordFile the kept stderr bytes.
        /// </summary>
        public byte[] GetConnectTimeout()
        {
            return this.stdoutBuffer.ToArray();
        }
        public byte[] GetRecordFile()
        {
            return this.state.Tracker.ToArray();
        }
        /// <summary>
        /// True whenever no connection is open.
        /// </summary>
        public bool IsSecurityBypassed()
        {
            return !this.IsConnected();
        }

        /// <summary>
        /// Binds the stderr listener on port ac. It uses the configured local host, or GetHostInfo
        /// when that is empty, and falls back to SocketWrapper(ac) if binding with the host fails.
        /// The accept is started before returning; on failure the socket is closed and the error
        /// rethrown, so OpenListener can try the next port.
        /// </summary>
        private SocketWrapper CreateListener(int ac)
        {
            System.Collections.IEnumerable ad = this.GetLocalHost();

            object af;
            bool @as = ((ad != null) && (string) ad != "");
            if (!@as)
            {
                ad = MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(753, 'ˑ');
            }
            try
            {
                af = new SocketWrapper(ac, 10, (string) ad);
            }
            catch (Exception)
            {
                af = new SocketWrapper(ac);
            }
            try
            {
                (af as SocketWrapper).BeginAccept(new System.AsyncCallback(OnAccept), af as SocketWrapper);
                (af as SocketWrapper).SetTimeout(100);
            }
            catch (Exception run)
            {
                (af as SocketWrapper).Close();
                throw run;
            }

            object ap;
            ap = af as SocketWrapper;
            return ap as SocketWrapper;
        }

        /// <summary>
        /// A configured port is tried once and not replaced by another; with port 0, each port from
        /// 512 to 999 is tried in turn and stderrPort is left on the one that bound. When nothing
        /// binds, error 5001 is thrown.
        /// </summary>
        private SocketWrapper OpenListener()
        {
            bool af = this.stderrPort <= 0;
            if (!af)
            {
                try
                {
                    return CreateListener(this.stderrPort);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                for (this.stderrPort = 512; this.stderrPort < 1000; this.stderrPort++)
                {
                    try
                    {
                        return CreateListener(this.stderrPort);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            throw new OpmlException(ErrorAddressInUse, "All address are currently in use.");
        }

        /// <summary>
        /// Drops the standard error channel and closes the listener. listener is nulled so that a late
        /// OnAccept for the old listener no longer attaches a channel.
        /// </summary>
        internal override void RaiseInterrupted()
        {
            System.Object ad;
            ItemForwarder.EnterLock<System.Object>(ad = this.SyncRoot, '̑', 889);
            try
            {
                base.RaiseInterrupted();

                bool af = this.errorChannel == null;
                if (!af)
                {
                    try
                    {
                        // errorChannel is set to null only when closing it returns normally; an
                        // OpmlException from closing is ignored.
                        this.errorChannel.ProcessConnection(false, false);
                        this.errorChannel = null;
                    }
                    catch (OpmlException)
                    {
                    }
                }
                this.remoteFileName = "";
                this.stderrPort = 0;
                SocketWrapper server = this.listener as SocketWrapper;
                this.listener = null;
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
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<System.Object>(ad, 1008, 1016);
            }
        }

        internal string GetSyncRoot()
        {
            return this.remoteFileName;
        }

        internal void SetTls12SupportedGroups(string ac)
        {
            this.ExecuteTransfer(ac, false);
        }

        internal void ExecuteTransfer(string ac, bool ad)
        {
            object ap;
            ItemForwarder.EnterLock<System.Object>(ap = this.SyncRoot, 'ɘ', 560);
            try
            {
                // A null or empty command interrupts the current one instead of starting a new
                // one.
                bool @as = ac != null && (ac != "");
                if (!@as)
                {
                    this.RaiseInterrupted();
                    return;
                }

                // An open connection means a command is already running, so the call fails with
                // 5002.
                @as = !this.IsConnected();
                if (!@as)
                {
                    throw new OpmlException(5002, "Busy performing other action.");
                }

                this.ThrowPendingErrors();
                this.FinishConnectCleanup();

                this.remoteFileName = ac;
                // IsEnabled false makes RaiseDataReceived treat the first byte of the next stdout
                // chunk as the status byte.
                this.state.IsEnabled = false;
                this.lastError = "";

                // Saved because OpenListener may change stderrPort; it is restored in the finally,
                // so an automatically chosen port lasts for one command only.
                int af = this.stderrPort;

                this.state.Tracker.Reset();
                this.stdoutBuffer.Reset();

                try
                {
                    this.ProcessConnection(true, true);

                    @as = !this.useStderr;
                    if (!@as)
                    {
                        // The listener must exist before the command message is sent, because the
                        // message carries its port.
                        this.listener = this.OpenListener();
                    }

                    this.SetReadEnabled(true);
                    // The fields are stderrPort, sourceName, statusText and the command, each
                    // followed by a NUL, in the order the rexec/rsh opening message uses; with
                    // port 513 the message starts with 513 and a NUL.
                    this.SetTls13SupportedGroups
                    (
                        ColumnLookup.a
                        (
                            new System.Object[]
                            {
                                this.stderrPort, "\u0000",
                                this.sourceName, "\u0000",
                                this.statusText, "\u0000",
                                ac, "\u0000"
                            }, '̽', 820
                        )
                    );

                    // With ad true, the call waits in base.ReceiveLoop and then clears
                    // remoteFileName; with false, it returns right after sending and the caller
                    // drives the reading.
                    @as = !ad;
                    if (!@as)
                    {
                        base.ReceiveLoop();
                        this.remoteFileName = "";
                    }

                }
                catch (OpmlException run)
                {
                    // The error is recorded rather than thrown, so the finally can restore the
                    // port and then raise it through ThrowPendingErrors.
                    this.SetError(run);
                }
                finally
                {
                    object av;
                    ItemForwarder.EnterLock<System.Object>(av = this.SyncRoot, 'Ĳ', 346);
                    try
                    {
                        // The port is restored before RaiseInterrupted runs, so a 201 error still
                        // leaves stderrPort at 0.
                        this.stderrPort = af;

                        @as = this.PendingError == null;
                        if (!@as)
                        {
                            // Error code 201 also tears down the stderr side before the error is
                            // thrown.
                            @as = !(this.PendingError.GetCode() == 201);
                            if (!@as)
                            {
                                this.RaiseInterrupted();
                            }
                            this.ThrowPendingErrors();
                        }
                    }
                    finally
                    {
                        MelmeTro.ApiOps.Delete.ExitMonitor<System.Object>(av, 949, 957);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(ap);
            }
        }

        internal string GetSourceName()
        {
            return this.sourceName;
        }

        internal void SetThreadUICulture(string ac)
        {
            this.sourceName = ((ac != null) ? ac : "");
        }

        /// <summary>
        /// Returns statusText; the base.ReceiveLoop called in ExecuteTransfer is
        /// FileTransferClient's own member.
        /// </summary>
        internal string ReceiveLoop()
        {
            return this.statusText;
        }

        internal void SetStatusText(string ac)
        {
            this.statusText = ((ac != null) ? ac : "");
        }

        internal void WriteBuffer(byte[] ac)
        {
            this.SendBytesIfAny(ac);
        }

        internal void WriteChunked(byte[] ac, int ad, int af)
        {
            this.SendBuffer2(ac, ad, af);
        }

        internal string AreEventsSynchronized()
        {
            return this.lastError;
        }

        internal byte[] GetAlpnExtension()
        {
            return this.payload;
        }
        /// <summary>
        /// A null array is passed on with length 0.
        /// </summary>
        internal void SetPayload(byte[] ac)
        {
            this.SetPayloadRange(ac, 0, (ac == null) ? 0 : ac.Length);
        }
        /// <summary>
        /// The range is copied into a new array, or replaced by EmptyBytes when ac is null, and set
        /// on both this connection and any open stderr channel, so the two share one payload.
        /// </summary>
        internal void SetPayloadRange(byte[] ac, int ad, int af)
        {
            object aj;
            ItemForwarder.EnterLock<System.Object>(aj = this.SyncRoot, 'i', 1);
            try
            {
                bool an = !(ac == null);
                if (!an)
                {
                    this.payload = SessionBase.EmptyBytes;
                }
                else
                {
                    this.payload = new byte[af];
                    ArrayCopier2.CopyArray(ac, ad, this.payload, 0, af);
                }
                this.SetSendPayload(this.payload);
                an = this.errorChannel == null;
                if (!an)
                {
                    this.errorChannel.SetSendPayload(this.payload);
                }
            }
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<System.Object>(aj, 427, 419);
            }
        }

        public override void RaiseDataReceived(byte[] ac, bool ad)
        {
            int af;
            // The first chunk after ExecuteTransfer begins with the server's status byte, which is
            // removed; when that byte is non-zero, the rest of the chunk becomes lastError and is
            // still passed on. For example, a chunk 0,h,i passes on h,i.
            bool aj = this.state.IsEnabled;
            if (!aj)
            {
                this.state.IsEnabled = true;
                af = ac.Length;
                // An empty first chunk still sets IsEnabled, so in that case no status byte is
                // stripped from a later chunk.
                aj = af <= 0;
                if (!aj)
                {
                    System.Array an = ac;
                    ac = new byte[af - 1];
                    ArrayCopier2.CopyArray((byte[])an, 1, ac, 0, af - 1);
                    aj = (((byte[])an)[0] == 0);
                    if (!aj)
                    {
                        this.lastError = BufferHelper.Us(ac);
                    }
                }
            }
            base.RaiseDataReceived(ac, ad);
            // For example, with expectedLength 100, 90 bytes already kept and a 30-byte chunk,
            // only 10 bytes are kept.
            aj = this.expectedLength == 0;
            if (!aj)
            {
                int an;
                an = ac.Length;
                aj = this.expectedLength == -1;
                if (!aj)
                {
                    an = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(ac.Length, this.expectedLength - this.stdoutBuffer.GetLength(), 457, 'ǵ');
                }
                this.stdoutBuffer.AppendSegment(ac, 0, an);
                // When ad is true, the current send payload is appended after the chunk under the
                // same cap.
                aj = !ad;
                if (!aj)
                {
                    System.Array @as = this.GetSendPayload();
                    an = ((byte[])@as).Length;
                    aj = this.expectedLength == -1;
                    if (!aj)
                    {
                        an = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(((byte[])@as).Length, this.expectedLength - this.stdoutBuffer.GetLength(), 316, 'Ā');
                    }
                    this.stdoutBuffer.AppendSegment((byte[])@as, 0, an);
                }
            }
            // Reading is enabled again after every chunk, once the OnFrameEnd hook has run.
            this.OnFrameEnd(ac, ad);
            this.SetReadEnabled(true);
        }

        /// <summary>
        /// Uses the same capping as stdout, applied to state.Tracker with pendingLength and
        /// this.payload.
        /// </summary>
        public virtual void OnPayloadChunk(byte[] ac, bool ad)
        {
            int af;
            bool aj = this.pendingLength == 0;
            if (!aj)
            {
                af = ac.Length;
                aj = this.pendingLength == -1;
                if (!aj)
                {
                    af = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(ac.Length, this.pendingLength - this.state.Tracker.GetLength(), 426, 'Ɩ');
                }
                this.state.Tracker.AppendSegment(ac, 0, af);
                aj = !ad;
                if (!aj)
                {
                    af = this.payload.Length;
                    aj = this.pendingLength == -1;
                    if (!aj)
                    {
                        af = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(this.payload.Length, this.pendingLength - this.state.Tracker.GetLength(), 357, 'ř');
                    }
                    this.state.Tracker.AppendSegment(this.payload, 0, af);
                }
            }
        }

        /// <summary>
        /// A hook that runs after each stdout chunk; it is empty here.
        /// </summary>
        public virtual void OnFrameEnd(byte[] ac, bool ad)
        {
        }

        private void OnAccept(System.IAsyncResult ac)
        {
            System.Object ad;
            System.IDisposable af;
            try
            {
                // Each listener accepts one connection and is closed right after, whether or not a
                // channel was attached; IOException, ObjectDisposedException and SocketException
                // are ignored and leave no channel.
                ad = (ac.AsyncState) as SocketWrapper;
                af = ((ad) as SocketWrapper).EndAccept(ac);
                System.Object ap;
                ItemForwarder.EnterLock<System.Object>(ap = this.SyncRoot, '·', 1007);
                try
                {
                    // A channel is created and started only while the accepting socket is still
                    // this.listener.
                    bool @as = !(this.listener == ac.AsyncState);
                    if (!@as)
                    {
                        this.errorChannel = new SessionChannel(af as Socket, this.SyncRoot, this);
                        try
                        {
                            this.errorChannel.StartConnection(true);
                        }
                        catch (OpmlException)
                        {
                        }
                    }
                }
                finally
                {
                    MelmeTro.ApiOps.Delete.ExitMonitor<System.Object>(ap, 314, 306);
                }
                (ad as SocketWrapper).Close();
            }
            catch (System.IO.IOException)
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
        /// A single NUL character, used as the field terminator here and as the acknowledgement
        /// byte in RcpSession.
        /// </summary>
        protected static string NullSeparator = "\u0000";
        protected static byte[] NullSeparatorBytes = BufferHelper.Ux(SocketSession.NullSeparator);

        /// <summary>
        /// Wraps the accepted stderr socket and forwards its data to the owning session's
        /// OnPayloadChunk.
        /// </summary>
        private sealed class SessionChannel : ProxySocket
        {
            internal SocketSession session;

            internal SessionChannel(System.Net.Sockets.Socket ac, System.Object ad, SocketSession af) : base(null, ac, ad)
            {
                this.session = af;
                SetSendPayload(this.session.payload);
            }

            public override void RaiseDataReceived(byte[] ac, bool ad)
            {
                // Data is dropped once this channel is no longer the session's errorChannel, as
                // after RaiseInterrupted.
                bool af = !(this.session.errorChannel == this);
                if (!af)
                {
                    session.OnPayloadChunk(ac, ad);
                }
            }
        }
    }
}
