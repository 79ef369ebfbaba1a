/*
 * Accepts TCP clients for a listening server, keeps one connection object per client in a shared
 * table keyed by a string id, and routes sends, settings and events between the host and those
 * connections. HandleConnection filters each accepted socket by the AllowedClients list and a host
 * vote, copies the server's settings onto a new connection and stores it under the aqf lock. It
 * then queues ProcessConnection to run that connection. Connection callbacks come back through
 * RemoveConnection, DisposeConnection and the Raise methods, which pass events to the owner when
 * it implements IFileStore. GetBuffer winds everything down.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Threading;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Globalization;

namespace Asn1Codec
{
    /// <summary>
    /// Server side of the listener: owns the connection table and hands per-connection work to
    /// FirewallClient instances created by CreateConnection.
    /// </summary>
    internal class TlsServer : SocketListenerBase
    {
        /// <summary>
        /// Same code that GetConnection throws when an id is not in Connections.
        /// </summary>
        public const int ErrorInvalidConnectionId = 126;
        public const int ErrorCodeNotListening = 105;
        public const int ErrorCodeTimeout = 108;
        /// <summary>
        /// Upper bound on live entries in Connections, checked by CanAcceptConnection and read and
        /// written under aqf by the accessors; 100000 after construction or reset.
        /// </summary>
        protected internal int MaxConnections;
        private bool isClosing;
        /// <summary>
        /// Set by OnBlockingChanged and returned by GetDefaultSslFlag, so each new connection
        /// inherits the value in effect when it was accepted.
        /// </summary>
        protected internal bool hasPendingData;
        /// <summary>
        /// Receives forwarded commands and responses; stays null unless the owner passed to the
        /// constructor implements IBlockSender, in which case both forwarders do nothing.
        /// </summary>
        protected internal IBlockSender CommandSink;
        /// <summary>
        /// One cache instance handed to every connection through CreateConnection; ResetFields
        /// swaps in a fresh one, which only later connections receive.
        /// </summary>
        protected internal EntryCache ConnectionFilter;
        /// <summary>
        /// Maps the string id built in HandleConnection to its FirewallClient; writers hold aqf,
        /// and enumerating code works on a clone.
        /// </summary>
        public Hashtable Connections;
        /// <summary>
        /// Ids that RemoveConnection reported with code 0, dropped again by DisposeConnection;
        /// GetBuffer compares its count with Connections and clears it at the end.
        /// </summary>
        public EntryList ConnectionIds;
        /// <summary>
        /// Value handed to every new connection through SetHttpPolicy; starts as SessionBase.v.
        /// </summary>
        private byte[] requestBuffer;
        /// <summary>
        /// Read by GetHeaders and passed to each new connection's SetTimeout; 0 after construction
        /// or reset.
        /// </summary>
        private int defaultTimeout;
        private int connectionBacklog;
        /// <summary>
        /// Comma-separated client list checked by IsClientAllowed; "*" admits every client, and
        /// ResetFields leaves it as it is.
        /// </summary>
        private string allowedClients;
        /// <summary>
        /// The owner when it implements IFileStore; every Raise method does nothing while it is
        /// null.
        /// </summary>
        private IFileStore eventSink;
        /// <summary>
        /// Offset holds the connection timeout and Count the line length (2048 by default); both
        /// are copied to each new connection.
        /// </summary>
        private ByteArrayStream.Segment connectionSettings;
        internal bool Started;
        
        /// <summary>
        /// Most of these assignments are repeated by ResetFields below; owner decides which event
        /// and command sinks are wired.
        /// </summary>
        public TlsServer(object owner, object context) : base(owner, context)
        {
            connectionSettings = new ByteArrayStream.Segment();
            MaxConnections = 100000;
            isClosing = false;
            hasPendingData = false;
            CommandSink = null;
            ConnectionFilter = new EntryCache();
            Mode = 1024;
            Connections = new Hashtable();
            ConnectionIds = new EntryList();
            requestBuffer = SessionBase.v;
            base.Enabled = false;
            defaultTimeout = 0;
            connectionSettings.Offset = 0;
            connectionSettings.Count = 2048;
            connectionBacklog = 0;
            allowedClients = "*";
            eventSink = null;
            // The owner is tested for each interface separately, so one object can serve as both
            // event sink and command sink.
            if (owner is IFileStore)
            {
                eventSink = (IFileStore) owner;
            }
            // Runs after the sink is set, so ResetFields never clears eventSink or CommandSink.
            ResetFields();
            if (owner is IBlockSender)
            {
                CommandSink = (IBlockSender) owner;
                gO(false);
                try
                {
                    // An OpmlException from this setup call is swallowed, so construction still
                    // completes for an IBlockSender owner.
                    gm(3);
                }
                catch (OpmlException)
                {
                }
            }
        }
        
        /// <summary>
        /// Reset keeps the sinks, allowedClients and connectionBacklog; only the fields set in
        /// ResetFields go back to their defaults.
        /// </summary>
        public override void ResetState()
        {
            ResetFields();
        }
        
        /// <summary>
        /// Replaces Connections and ConnectionIds with empty collections rather than clearing them,
        /// so any code still holding the old table keeps its own copy.
        /// </summary>
        private void ResetFields()
        {
            MaxConnections = 100000;
            isClosing = false;
            hasPendingData = false;
            ConnectionFilter = new EntryCache();
            Mode = 1024;
            this.Connections = new Hashtable();
            ConnectionIds = new EntryList();
            requestBuffer = SessionBase.v;
            base.Enabled = false;
            defaultTimeout = 0;
            connectionSettings.Offset = 0;
            connectionSettings.Count = 2048;
            // Buffer forwarding values are applied only when the OS major version reported by
            // Defaults is 6 or higher; on older systems the previous values remain.
            SetTimeout(0);
            if (Defaults.GetOsMajor() >= 6)
            {
                SetProgressForwarding(65536);
                SetDataForwarding(SessionBase.B);
            }
            UseDefaultAddress = false;
            AllowFallback = true;
        }
        
        /// <summary>
        /// Opening while aqe is false first runs the GetBuffer shutdown, so a new listen never
        /// starts with connections left over from the last one.
        /// </summary>
        public override void OnOpenChanged(bool value)
        {
            if (value && !aqe)
            {
                GetBuffer();
            }
            base.OnOpenChanged(value);
        }
        
        /// <summary>
        /// Each Send method resolves the id through GetConnection, so an unknown id throws
        /// OpmlException 126 before anything is sent.
        /// </summary>
        public void SendText(object connectionId, string fileName)
        {
            GetConnection(connectionId).SendFromFile(fileName);
        }
        
        public void SendMessage(object connectionId, StreamAdapter stream)
        {
            GetConnection(connectionId).SetStreamSink(stream);
        }
        
        public void SendBytes(object connectionId, byte[] data)
        {
            GetConnection(connectionId).SendBytes(data);
        }
        
        public void SendRaw(object connectionId, StreamAdapter stream)
        {
            GetConnection(connectionId).Rm(stream);
        }
        
        /// <summary>
        /// The text is joined with "\r\n" before conversion, so the peer receives one terminated
        /// line per call.
        /// </summary>
        public void SendLineAsBytes(object connectionId, string text)
        {
            GetConnection(connectionId).SendBytes(((SessionBase) this).M.i(AtomFeed.ConcatValues<string, string>(text, "\r\n", 71, 126)));
        }
        
        /// <summary>
        /// Unlike DisposeConnection, this acts on the connection object and leaves table cleanup to
        /// the callbacks it triggers.
        /// </summary>
        public void CloseConnection(object connectionId)
        {
            GetConnection(connectionId).SetConnection(false);
        }
        
        public void SetFileHashAlgorithm(string connectionId)
        {
            GetConnection((object) connectionId).Close();
        }
        
        public void GetPasswordString()
        {
            GetBuffer();
        }
        
        /// <summary>
        /// Shutdown: stops accepting, waits while StartSession runs, asks each connection to close,
        /// waits until the table is empty, then clears the id list.
        /// </summary>
        public virtual void GetBuffer()
        {
            ICollection snapshot;
            object enumerator;
            object key;
            object lockObject;
            // The call on aqf pairs with the ExitLock in finally, so the isClosing test and set
            // are one step across threads.
            HmacMd5.ReleaseResources(lockObject = aqf, 292, 'Ă');
            try
            {
                // A second caller returns at once while a shutdown is already running, so the
                // close loop never runs twice at the same time.
                if (isClosing)
                {
                    return;
                }
                isClosing = true;
                try
                {
                    // An OpmlException from deactivating is swallowed so connection cleanup still
                    // runs.
                    Activate(false);
                }
                catch (OpmlException)
                {
                }
            }
            finally
            {
                TimedLockHelper.ExitLock(lockObject, 584, 'Ɇ');
            }
            try
            {
                // StartSession is called repeatedly while fewer ids sit in ConnectionIds than
                // entries in Connections; the loop ends only once RemoveConnection has reported
                // enough ids.
                while (ConnectionIds.ItemCount() < HashtableUtil.Y((IDictionary) Connections))
                {
                    StartSession();
                }
                // A clone is enumerated because closing a connection can remove it from
                // Connections, and a Hashtable enumerator throws once its table changes.
                snapshot = (Hashtable) TableInfo2.CloneTable<Hashtable>(Connections, 853, 806);
                enumerator = HashtableUtil.X((IDictionary) (Hashtable) snapshot);
                while (((IEnumerator) enumerator).MoveNext())
                {
                    key = ((IEnumerator) enumerator).Current;
                    // A key may have left the live table since the clone was made; it is skipped
                    // then, since GetConnection would throw 126 for it.
                    if (XmlAttribute.HasKey(Connections, key, 123, '\u0019'))
                    {
                        GetConnection(key).O(false, false);
                    }
                }
                // Waits until every connection's callbacks have removed it from Connections.
                while (HashtableUtil.Y((IDictionary) Connections) > 0)
                {
                    StartSession();
                }
                // Clears the ids of connections already gone from the table, so the next shutdown
                // starts with matching counts.
                TableInfoCollection.ClearArrayList(ConnectionIds, 482, 385);
            }
            finally
            {
                // Cleared in finally so an exception during the wait still lets a later shutdown
                // run.
                isClosing = false;
            }
        }
        
        /// <summary>
        /// Passes the connection's own IsConnected result to StartSsl.
        /// </summary>
        public void RefreshConnection(object connectionId)
        {
            IFileSink connection = GetConnection(connectionId);
            ((object) connection as FirewallClient).StartSsl(((ScriptSession) (FirewallClient) (object) connection).IsConnected());
        }
        
        public void FlushConnection(object connectionId)
        {
            GetConnection(connectionId).ResetSslState();
        }
        
        /// <summary>
        /// Only records the value; connections accepted earlier keep the value they were given.
        /// </summary>
        public override void OnBlockingChanged(bool value)
        {
            hasPendingData = value;
        }
        
        /// <summary>
        /// Returns the value stored by OnBlockingChanged, which HandleConnection copies into each
        /// connection.
        /// </summary>
        public override bool GetDefaultSslFlag()
        {
            bool value = hasPendingData;
            return value;
        }
        
        /// <summary>
        /// Each named setting has two modes: when setting.t() is true the current value is returned
        /// as a string, otherwise the new value is stored and "" is returned.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting)
        {
            // Reading goes through GetMaxConnections and writing through SetMaxConnections, both
            // under aqf.
            if (setting.X("MaxConnections"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetMaxConnections(), 79, 10);
                }
                SetMaxConnections(setting.C());
            }
            else if (setting.X("MaxLineLength") || setting.X("DefaultMaxLineLength"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetAlgorithm(), 757, 688);
                }
                // Both line-length names write connectionSettings.Count, which each new connection
                // receives through RK.
                this.SetMode(setting.C());
            }
            else if (setting.X("PreferredDHGroupBits"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) Mode, 415, 474);
                }
                // Writes Mode directly; each accepted connection copies it into Pd.
                Mode = setting.C();
            }
            else if (setting.X("SSLProvider"))
            {
                if (setting.t())
                {
                    return (string) (object) AtomFeed.ConcatValues<string, string>("", GetSslProviderName(), 94, 103);
                }
                SetSslProvider(setting.W());
            }
            else if (setting.X("SSLCipherStrength"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetSslCipherStrength(), 723, 662);
                }
                SetSslCipherStrength(setting.C());
            }
            else if (setting.X("SSLEnabledProtocols"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetSslEnabledProtocols(), 914, 983);
                }
                SetSslEnabledProtocols(setting.C());
            }
            else if (setting.X("SSLEnabledCipherSuites"))
            {
                if (setting.t())
                {
                    return (string) (object) GetSslAlgorithmList();
                }
                gB(setting.b());
            }
            else if (setting.X("SSLSecurityFlags"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetSslSecurityFlags(), 352, 293);
                }
                SetSslSecurityFlags(setting.C());
            }
            else if (setting.X("SSLClientMode"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) DB(), 156, 217);
                }
                gO(setting.u());
            }
            else if (setting.X("KeepAlive"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetTcpKeepAlive(), 12, 73);
                }
                SetTcpKeepAlive(setting.u());
            }
            else if (setting.X("Linger"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetLinger(), 74, 15);
                }
                SetLinger(setting.u());
            }
            else if (setting.X("DefaultConnectionTimeout"))
            {
                if (setting.t())
                {
                    return (string) (object) NumberBlock.JoinPair<object, object>("", (object) GetConnectionTimeout(), 158, 219);
                }
                SetConnectionTimeout(setting.C());
            }
            else if (setting.X("AllowedClients"))
            {
                if (setting.t())
                {
                    // A read returns the raw comma-separated string, "*" after construction.
                    return EndAllElements();
                }
                SetPath(setting.W());
            }
            else
            {
                // Names not matched here are handled by the base class, whose result is returned
                // unchanged.
                return base.ApplySetting(setting);
            }
            return "";
        }
        
        /// <summary>
        /// Returns requestBuffer, the value that HandleConnection passes to SetHttpPolicy.
        /// </summary>
        public byte[] GetCompressionId()
        {
            object value = this.requestBuffer;
            return (byte[]) value;
        }
        
        /// <summary>
        /// Affects only connections accepted after the call.
        /// </summary>
        public void SetRequestBuffer(byte[] value)
        {
            this.requestBuffer = value;
        }
        
        /// <summary>
        /// Reads base.Enabled; HandleConnection passes it to each connection through gx.
        /// </summary>
        public bool GetSyncFlag()
        {
            bool value = base.Enabled;
            return value;
        }
        
        public void SetOverwrite(bool value)
        {
            base.Enabled = value;
        }
        
        /// <summary>
        /// Returns allowedClients, the list that IsClientAllowed parses.
        /// </summary>
        public string EndAllElements()
        {
            IEnumerable value = this.allowedClients;
            return value as string;
        }
        
        public void SetPath(string value)
        {
            this.allowedClients = value;
        }
        
        /// <summary>
        /// Returns defaultTimeout, which new connections receive through SetTimeout.
        /// </summary>
        public int GetHeaders()
        {
            int value = this.defaultTimeout;
            return value;
        }
        
        /// <summary>
        /// Stores defaultTimeout and tells SocketEnvironment whether it is positive; 0 passes
        /// false.
        /// </summary>
        public virtual void SetBacklog(int value)
        {
            this.defaultTimeout = value;
            SocketEnvironment.sk((value > 0));
        }
        
        /// <summary>
        /// Offset of connectionSettings holds this timeout; DefaultConnectionTimeout in
        /// ApplySetting reads and writes it here.
        /// </summary>
        public int GetConnectionTimeout()
        {
            int value = connectionSettings.Offset;
            return value;
        }
        
        public void SetConnectionTimeout(int value)
        {
            connectionSettings.Offset = value;
        }
        
        public int GetBacklog()
        {
            int value = this.connectionBacklog;
            return value;
        }
        
        public virtual void SetBacklog2(int value)
        {
            this.connectionBacklog = value;
        }
        
        /// <summary>
        /// Returns connectionSettings.Count, the value the MaxLineLength setting reports.
        /// </summary>
        public int GetAlgorithm()
        {
            int value = connectionSettings.Count;
            return value;
        }
        
        public void SetMode(int value)
        {
            connectionSettings.Count = value;
        }
        
        /// <summary>
        /// Compares the current entry count with MaxConnections without taking aqf, so the result
        /// can be one behind a concurrent insert.
        /// </summary>
        protected internal override bool CanAcceptConnection()
        {
            bool value = PublicKeyExporter.CountEntries<System.Collections.Hashtable>(Connections, 'ǖ', 'ƌ') < MaxConnections;
            return value;
        }
        
        /// <summary>
        /// Runs once per accepted socket and returns whether it was kept; a kept socket becomes a
        /// configured connection in Connections with processing queued.
        /// </summary>
        protected internal override bool HandleConnection(Socket socket)
        {
            bool[] accept = new bool[1] {PublicKeyExporter.CountEntries<System.Collections.Hashtable>(Connections, 'ɳ', 'ȩ') < MaxConnections};
            // The allow-list result replaces the capacity result computed on the line above, so
            // only the client filter and the event handler decide acceptance here.
            accept[0] = this.IsClientAllowed(HashtableUtil.r(socket));
            // The one-element array gives the event handler a writable slot; its value is read
            // back afterwards, so the host can veto or force acceptance.
            RaiseSocketEvent(HashtableUtil.r(socket), HashtableUtil.j(socket), accept);
            if (accept[0])
            {
                // The id is a string derived from the socket by TimeZoneComponent.ComputeHash, and
                // it is the key used by all id-based methods.
                string connectionId = (string) (object) NumberBlock.JoinPair<object, object>("", (object) TimeZoneComponent.ComputeHash<object>(socket, 'ʮ', 'ʑ'), 163, 230);
                // Everything below copies server settings onto the connection before it goes into
                // the table, so a lookup by id never returns a connection that is still being set
                // up.
                object connection = CreateConnection(socket, connectionId);
                ((FirewallClient) connection).Shutdown(false);
                ((FirewallClient) connection).SetTimeout(GetHeaders());
                ((FirewallClient) connection).N(GetConnectionTimeout());
                (connection as FirewallClient).SetHttpPolicy(this.GetCompressionId());
                (connection as FirewallClient).gx(GetSyncFlag());
                (connection as FirewallClient).RK(GetAlgorithm());
                (connection as FirewallClient).SetLinger(GetLinger());
                (connection as FirewallClient).SetTcpNoDelay(GetTcpNoDelay());
                (connection as FirewallClient).SetKeepAliveInterval(GetKeepAliveInterval());
                ((FirewallClient) connection).SetKeepAliveTime(GetKeepAliveTime());
                ((FirewallClient) connection).SetTcpKeepAlive(GetTcpKeepAlive());
                ((FirewallClient) connection).SetDataForwarding(GetOutBufferLimit());
                (connection as FirewallClient).SetProgressForwarding(GetInBufferSize());
                (connection as FirewallClient).gi(GetCloseStreamAfterTransfer());
                ((FirewallClient) connection).SetMaxTransferRate(GetMaxTransferRate());
                (connection as FirewallClient).OnCharset(((SessionBase) this).GetSignerCertificate());
                ((SessionBase) (connection as FirewallClient)).SetStoreName(GetEncoding());
                ((FirewallClient) connection).SetFileHashAlgorithm(GetCompressionLevel());
                (connection as FirewallClient).SetComment(((ScriptSession) this).GetOutputPath());
                (connection as FirewallClient).SetText(GetResponseText());
                ((SessionBase) (connection as FirewallClient)).SetOverwrite(aqg);
                (connection as FirewallClient).SetSslProvider(GetSslProviderName());
                ((FirewallClient) connection).SetSslCipherStrength(GetSslCipherStrength());
                (connection as FirewallClient).gB(GetSslAlgorithmList());
                ((FirewallClient) connection).SetSslEnabledProtocols(GetSslEnabledProtocols());
                (connection as FirewallClient).SetInputString(base.GetPasswordString());
                ((FirewallClient) connection).SetStoreName(base.GetBuffer());
                (connection as FirewallClient).a(GetLevel());
                (connection as FirewallClient).K(IsConnected());
                (connection as FirewallClient).SetSslSecurityFlags(GetSslSecurityFlags());
                (connection as FirewallClient).gN(GetReuseSslSession());
                (connection as FirewallClient).gm(GetConnectionState());
                ((FirewallClient) connection).SetSslProvider(GetSslProviderName());
                (connection as FirewallClient).gO(false);
                ((FirewallClient) connection).SetSslCertificate(Dw());
                (connection as FirewallClient).OnBlockingChanged(GetDefaultSslFlag());
                ((FirewallClient) connection).gW(this);
                ((FirewallClient) connection).gK(GetSslEnableRenegotiation());
                (connection as FirewallClient).Pd = Mode;
                ((FirewallClient) connection).b(GetBacklog());
                // Insertion takes aqf, the same lock GetConnection and the MaxConnections
                // accessors use.
                lock (aqf)
                {
                    HashtableUtil.Y(Connections, connectionId, (FirewallClient) connection);
                }
                // Processing is handed off as a WaitCallback with the connection as its state, so
                // HandleConnection returns without running it.
                NotationPacket.S<WaitCallback, object>(new WaitCallback(ProcessConnection), connection as FirewallClient, 691, 'ʨ');
            }
            // false here means the socket was refused, by the list or by the event handler.
            return accept[0];
        }
        
        /// <summary>
        /// Applies the configured culture names to the current thread, then runs the connection
        /// under its own lock object.
        /// </summary>
        protected internal virtual void ProcessConnection(object state)
        {
            object connection;
            object syncRoot;
            try
            {
                // Empty or short names leave the thread culture unchanged; an unknown name makes
                // CultureInfo throw, which the catch below ignores.
                if (!PemEncodingHelper.IsNullOrShort(((ScriptSession) this).GetOutputPath()))
                {
                    QSk.S<System.Threading.Thread, System.Globalization.CultureInfo>(QjA.f(286, 'ġ'), new CultureInfo(((ScriptSession) this).GetOutputPath()), 'Y', 97);
                }
                if (!PemEncodingHelper.IsNullOrShort(GetCompressionLevel()))
                {
                    RecordPair.E<System.Globalization.CultureInfo, System.Threading.Thread>(QjA.f(783, '̰'), new CultureInfo(GetCompressionLevel()), '¾', 162);
                }
            }
            catch {}
            // The state must be a SocketConnection, as built by CreateConnection; any other object
            // fails this cast.
            connection = (SocketConnection) state;
            // The lock is the connection's own object, not aqf, so different connections run
            // without blocking one another.
            syncRoot = ((SessionBase) (connection as SocketConnection)).GetPasswordString();
            object lockObject;
            HmacMd5.ReleaseResources(lockObject = syncRoot, 527, 'ȩ');
            try
            {
                (connection as SocketConnection).O(true, false);
            }
            finally
            {
                // Released in finally so an exception from O still frees the connection's lock.
                System.Threading.Monitor.Exit(lockObject);
            }
        }
        
        /// <summary>
        /// Override point for subclasses; the connection receives the server, the socket, the
        /// shared aqf lock and its id, plus the shared ConnectionFilter.
        /// </summary>
        protected internal virtual FirewallClient CreateConnection(Socket socket, string connectionId)
        {
            object connection = new SocketConnection(this, socket, aqf, connectionId);
            ((SocketConnection) connection).gj(ConnectionFilter);
            IFileSink sink = (SocketConnection) connection;
            return (FirewallClient) (object) sink;
        }
        
        /// <summary>
        /// A new limit affects only later accepts; connections already over it stay open.
        /// </summary>
        public void SetMaxConnections(int value)
        {
            object lockObject;
            HmacMd5.ReleaseResources(lockObject = aqf, 682, 'ʌ');
            try
            {
                MaxConnections = value;
            }
            finally
            {
                TimedLockHelper.ExitLock(lockObject, 960, 'ώ');
            }
        }
        
        /// <summary>
        /// Read under aqf so a concurrent SetMaxConnections is seen whole.
        /// </summary>
        public int GetMaxConnections()
        {
            int value;
            object lockObject;
            HmacMd5.ReleaseResources(lockObject = aqf, 318, 'Ę');
            try
            {
                value = MaxConnections;
            }
            finally
            {
                TimedLockHelper.ExitLock(lockObject, 106, 'd');
            }
            return value;
        }
        
        public Hashtable GetConnections()
        {
            System.Runtime.Serialization.ISerializable connections = (Hashtable) this.Connections;
            return (Hashtable) connections;
        }
        
        /// <summary>
        /// The lookup holds aqf, but the exception is thrown after the lock is released.
        /// </summary>
        protected internal FirewallClient GetConnection(object connectionId)
        {
            object found = null;
            ScriptSession connection;
            object lockObject;
            HmacMd5.ReleaseResources(lockObject = aqf, 81, 'w');
            try
            {
                found = HashtableUtil.d(Connections, connectionId);
            }
            finally
            {
                TimedLockHelper.ExitLock(lockObject, 641, 'ʏ');
            }
            // A missing id and an id stored with a null value both end here as OpmlException 126.
            if (found == null)
            {
                throw new OpmlException(126, "Invalid connectionID.");
            }
            connection = (FirewallClient) found;
            return (FirewallClient) (object) connection;
        }
        
        public bool IsValidDomainLabel(string value)
        {
            // When this ":" test succeeds the entry is never treated as a name, whatever its
            // letters.
            if (TripleDesHelper.MatchStrings<string, string>(value, ":", 290, 275))
            {
                return false;
            }
            for (int index = 0; index < value.Length; index++)
            {
                // other is true for any character outside a-z, A-Z and '-', such as digits and
                // dots.
                bool other = (CryptoHelpers.GetCharAt<string>(value, index, 29, 54) < 'a' || CryptoHelpers.GetCharAt<string>(value, index, 758, 733) > 'z')
                       && (CryptoHelpers.GetCharAt<string>(value, index, 598, 637) < 'A' || CryptoHelpers.GetCharAt<string>(value, index, 365, 326) > 'Z')
                     && !(CryptoHelpers.GetCharAt<string>(value, index, 138, 161) == '-');
                if (!other)
                {
                    return true;
                }
            }
            // An empty string also ends here, so it is never resolved.
            return false;
        }
        
        /// <summary>
        /// Checks whether the value passed in appears in allowedClients, either directly or among
        /// the addresses a named entry resolves to.
        /// </summary>
        public bool IsClientAllowed(string address)
        {
            // A null list, exactly "*", or a list that trims to "" admits everyone without
            // parsing.
            bool restricted = allowedClients != null && !XmlName.AreEqual<string, string>(allowedClients, "*", 9, 126) && !XmlName.AreEqual<string, string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(allowedClients, '˅', 748), "", 950, 961);
            if (!restricted)
            {
                return true;
            }
            string[] entries = PemEncodingHelper.SplitString(allowedClients, ",");
            for (int index = 0; index < entries.Length; index++)
            {
                string entry = (string) (object) nsoftware.core.CHTTPContextWrapper.TrimString<string>(entries[index], 'ɺ', 595);
                // The direct match is tried first, so a literal entry never needs a lookup.
                if (EncodingLookup.K(address, entry))
                {
                    return true;
                }
                // Only entries containing a letter or '-' are resolved, which avoids a lookup for
                // plain numeric addresses.
                if (IsValidDomainLabel(entry))
                {
                    // Each resolved value is converted to a string and compared with address; the
                    // first match admits the client.
                    string[] resolved = (string[]) (object) HashtableUtil.d(entry);
                    for (int position = 0; position < resolved.Length; position++)
                    {
                        if (XmlName.AreEqual<string, string>(PrimaryChannel.ConvertToString<object>(resolved[position], 907, 'π'), address, 378, 269))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// accept arrives set by HandleConnection, and the host may change accept[0] in place.
        /// </summary>
        protected internal virtual void RaiseSocketEvent(string address, int port, bool[] accept)
        {
            if (eventSink != null)
            {
                eventSink.x(address, port, accept);
            }
        }
        
        /// <summary>
        /// Code 0 records the id in ConnectionIds and keeps the table entry; any other code removes
        /// the entry at once. The log event is raised in both cases.
        /// </summary>
        public void RemoveConnection(object connectionId, int code, string description)
        {
            if (XmlAttribute.HasKey(Connections, connectionId, 732, 'ʾ'))
            {
                // These zero-code ids are what GetBuffer's first wait loop counts.
                if (code == 0)
                {
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(ConnectionIds, connectionId, 'Γ', 899);
                }
                RaiseLogEvent((string) connectionId, code, description);
                lock (aqf)
                {
                    // Checked again under aqf because the first check ran unlocked and another
                    // thread may have removed the id in between.
                    if (code != 0 && XmlAttribute.HasKey(Connections, connectionId, 655, '˭'))
                    {
                        Connections.Remove(connectionId);
                    }
                }
            }
        }
        
        /// <summary>
        /// Log events carry the connection's code and description unchanged.
        /// </summary>
        protected internal virtual void RaiseLogEvent(string connectionId, int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.M(connectionId, code, description);
            }
        }
        
        /// <summary>
        /// Only raises the data event; nothing is sent on the socket.
        /// </summary>
        public void SendData(object connectionId, byte[] data, bool endOfLine)
        {
            RaiseDataEvent((string) connectionId, data, endOfLine);
        }
        
        protected internal virtual void RaiseDataEvent(string connectionId, byte[] data, bool endOfLine)
        {
            if (eventSink != null)
            {
                eventSink.y(connectionId, data, endOfLine);
            }
        }
        
        /// <summary>
        /// Raises the disconnect event, then clears the id from ConnectionIds and the table under
        /// aqf; unknown ids are ignored without an event.
        /// </summary>
        public void DisposeConnection(object connectionId, int code, string description)
        {
            if (XmlAttribute.HasKey(Connections, connectionId, 677, 'ˇ'))
            {
                // Raised before the lock is taken, so a handler that calls back into this server
                // does not wait on aqf.
                RaiseDisconnectEvent((string) connectionId, code, description);
                object lockObject;
                HmacMd5.ReleaseResources(lockObject = aqf, 171, '\u008D');
                try
                {
                    // Only a zero-code id is in ConnectionIds, so this test skips the others.
                    if (RecordSet.ContainsItem<System.Collections.ArrayList, object>(ConnectionIds, connectionId, 'Ϊ', 'ϔ'))
                    {
                        ConnectionIds.RemoveItem(connectionId);
                    }
                    Qmj.c<object, System.Collections.Hashtable>(Connections, connectionId, 'ǜ', 'Ƃ');
                }
                finally
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        
        /// <summary>
        /// Forwards code and description unchanged to the event sink.
        /// </summary>
        protected internal virtual void RaiseDisconnectEvent(string connectionId, int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.L(connectionId, code, description);
            }
        }
        
        /// <summary>
        /// Only raises the close event; table cleanup is left to RemoveConnection or
        /// DisposeConnection.
        /// </summary>
        public void HandleRemoteClose(object connectionId)
        {
            RaiseCloseEvent((string) connectionId);
        }
        
        public virtual void RaiseCloseEvent(string connectionId)
        {
            if (eventSink != null)
            {
                eventSink.X(connectionId);
            }
        }
        
        /// <summary>
        /// Errors reported through here carry the connection's id.
        /// </summary>
        public void ReportError(object connectionId, int code, string description)
        {
            RaiseErrorEvent((string) connectionId, code, description);
        }
        
        /// <summary>
        /// The description is prefixed with the id and ": ", so "5" and "timeout" become "5:
        /// timeout".
        /// </summary>
        protected internal virtual void RaiseErrorEvent(string connectionId, int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.U(connectionId, code, MessageBuilder.M<string, string, string>(connectionId, ": ", description, 887, '̖'));
            }
        }
        
        /// <summary>
        /// Server-level errors use "0" as their connection id, giving "0: " before the message.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            RaiseErrorEvent("0", code, message);
        }
        
        /// <summary>
        /// Does nothing when no IBlockSender owner was supplied.
        /// </summary>
        public virtual void ForwardCommand(object connectionId, string command)
        {
            if (CommandSink != null)
            {
                CommandSink.M((string) connectionId, command);
            }
        }
        
        /// <summary>
        /// result is a writable array, so the sink can hand a flag back to the calling connection.
        /// </summary>
        public virtual void ForwardResponse(object connectionId, byte[] data, string first, string second, string third, bool[] result)
        {
            if (CommandSink != null)
            {
                CommandSink.h((string) connectionId, data, first, second, third, result);
            }
        }
        
        /// <summary>
        /// Waits on the listener first, then on each connection in turn, so the total time can
        /// reach several timeouts.
        /// </summary>
        internal override void WaitForData(int timeout)
        {
            base.WaitForData(timeout);
            // A clone is iterated so connections may add or remove entries in Connections during
            // the waits.
            object snapshot = (Hashtable) TableInfo2.CloneTable<Hashtable>(Connections, 930, 977);
            object enumerator = HashtableUtil.X((IDictionary) (snapshot as Hashtable));
            while ((enumerator as IEnumerator).MoveNext())
            {
                object key = (enumerator as IEnumerator).Current;
                System.Data.IDataReader connection = (FirewallClient) HashtableUtil.d((IDictionary) (Hashtable) snapshot, key);
                // Only connections whose own GetHeaders value is positive are waited on.
                if ((object) connection is FirewallClient && ((object) connection as FirewallClient).GetHeaders() > 0)
                {
                    ((object) connection as FirewallClient).WaitForData(timeout);
                }
            }
        }
        
        #region Internal Interop
        /// <summary>
        /// Casts storeName and subject to string and handle to SecHandle, then passes them with the
        /// flags and certificate pointer to CertLib.AcquireCredentials.
        /// </summary>
        internal static nsoftware.Sys.Internal.Public.SecHandle AcquireCredentials<T0, T1, T2> (int credentialUse, bool machineStore, bool skipValidation, bool ignoreErrors, int protocols, T0 storeName, T2 subject, System.IntPtr certContext, T1 handle, int firstSeed, int secondSeed) where T0:class where T1:nsoftware.Sys.Internal.Public.SecHandle where T2:class
        {
            return nsoftware.Sys.Internal.Public.CertLib.AcquireCredentials(credentialUse, machineStore, skipValidation, ignoreErrors, protocols, (string) (object) storeName, (string) (object) subject, certContext, (nsoftware.Sys.Internal.Public.SecHandle) handle);
        }
        #endregion
    }
}
