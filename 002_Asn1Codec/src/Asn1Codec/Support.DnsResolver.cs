/*
 * Builds DNS MX queries for the part of an address after its last '@', sends them through the base
 * class to a name server on port 53, and parses the replies to find mail exchangers.
 * InitializeDefaults picks the name server from the environment or the registry. SendQuery encodes
 * the packet and gives it a 15-bit request id; when TimeoutValue is positive it also blocks under
 * SyncRoot until a matching reply clears ActiveRequest or the deadline passes. OnDataReceived
 * decodes replies with ReadName and reports them through NotifyResult to the owner when it
 * implements IBoundsSink. It also keeps the lowest-preference exchanger as mailServer.
 */
using Microsoft.Win32;

namespace Asn1Codec
{
    internal partial class DnsResolver : UdpRequestBase
    {
        public const int BusyErrorCode = 530;
        private const int DnsPort = 53;
        /// <summary>
        /// Host from the lowest-preference MX record of the last parsed reply; it is cleared at the
        /// start of each query.
        /// </summary>
        private string mailServer;
        /// <summary>
        /// Id written into the next query header, kept in 1..32767 by SendQuery and SetRequestId.
        /// </summary>
        protected internal int RequestId;
        /// <summary>
        /// Receiver of results and errors; it stays null unless the owner implements IBoundsSink.
        /// </summary>
        private IBoundsSink resultSink;
        private FtpSession.ScratchHolder lastQuery;
        public DnsResolver(object owner, object options) : base(owner, options)
        {
            this.lastQuery = new FtpSession.ScratchHolder();
            this.mailServer = "";
            this.lastQuery.Payload = "";
            this.RequestId = 1;
            base.ActiveRequest = 0;
            base.StatusText = "";
            this.resultSink = null;
            // The owner doubles as the result receiver only when it implements IBoundsSink;
            // otherwise results are still tracked locally but not forwarded.
            bool flag = owner is IBoundsSink;
            if (flag)
            {
                this.resultSink = (IBoundsSink)owner;
            }
            this.InitializeDefaults();
        }
        public override void ResetOptions()
        {
            this.InitializeDefaults();
        }
        private void InitializeDefaults()
        {
            this.mailServer = "";
            this.lastQuery.Payload = "";
            this.RequestId = 1;
            base.ActiveRequest = 0;
            base.StatusText = "";
            try
            {
                this.SetInBufferSize(DnsPort);
                // Because of the short-circuit, a non-null result from the first call returns at
                // once without setting any name server; otherwise the environment is tried, then
                // the two registry locations in order, stopping at the first that yields a server.
                bool flag = (object)MelmeTro.BeldeVio.ReadItem.Y<string>("Mono.Runtime", 299, 'Ŝ') != null || this.ReadEnvironmentNameServer();
                if (flag)
                {
                    return;
                }
                flag = this.ReadRegistryNameServer("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters");
                if (flag)
                {
                    return;
                }
                this.ReadRegistryNameServer("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
            }
            catch (OpmlException)
            {
            }
        }
        /// <summary>
        /// Returns true and sets the name server when the key yields a non-empty string; a missing
        /// key gives null and so false.
        /// </summary>
        private bool ReadRegistryNameServer(string keyPath)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(keyPath);
            object value = (registryKey != null) ? registryKey.GetValue("NameServer", "") : null;
            // NameServer holds a manually set server; when it is empty or not a string, the
            // DhcpNameServer value is tried instead.
            bool flag = string.IsNullOrEmpty(value as string);
            if (flag)
            {
                value = (registryKey != null) ? registryKey.GetValue("DhcpNameServer", "") : null;
            }
            if (registryKey != null)
            {
                registryKey.Dispose();
            }
            bool result;
            flag = (((value as string) != null) ? (value as string).Length : 0) > 0;
            if (flag)
            {
                // Lists may be separated by spaces or commas; only the first entry is used, so
                // "ns1 ns2" selects "ns1".
                string[] servers = (value as string).Split(new char[]
                {
                    ' ',
                    ','
                });
                this.AddNameServer(servers[0]);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        private bool ReadEnvironmentNameServer()
        {
            // A string result becomes the name server; any non-string result, including null,
            // makes the caller fall back to the registry.
            object value = MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(646, 'ʤ');
            bool flag = (value as string) != null;
            bool result;
            if (flag)
            {
                this.AddNameServer(value as string);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        public void SendQuery(string address)
        {
            lock (this.SyncRoot)
            {
                // A null or empty address cancels: it clears results and the pending request and
                // disables the master thread, which is also what RaiseInterrupted relies on.
                bool flag = address == null || address.Length == 0;
                if (flag)
                {
                    this.mailServer = "";
                    base.StatusText = "";
                    base.ActiveRequest = 0;
                    try
                    {
                        this.SetMasterThreadEnabled(false);
                    }
                    catch (OpmlException)
                    {
                    }
                    return;
                }
                flag = base.ActiveRequest != 0;
                if (flag)
                {
                    throw new OpmlException(530, "Busy performing current action.");
                }
                // With a zero timeout ActiveRequest stays 0, so the wait loop below never runs and
                // SendQuery returns right after sending; replies then only arrive through
                // NotifyResult.
                flag = this.TimeoutValue > 0;
                if (flag)
                {
                    base.ActiveRequest = this.RequestId;
                }
            }
            this.mailServer = "";
            base.StatusText = "";
            this.lastQuery.Payload = address;
            byte[] addressBytes = BufferHelper.Ux(address);
            // Only the part after the last '@' is queried; with no '@', LastIndexOf gives -1 and
            // the whole address is used.
            int labelStart = address.LastIndexOf('@') + 1;
            byte[] packet = new byte[13 + address.Length - labelStart + 5];
            int position = 0;
            // DNS header: two-byte id, flags with only recursion desired set, one question and
            // zero answer, authority and additional records.
            packet[position++] = (byte)(this.RequestId >> 8);
            packet[position++] = (byte)(this.RequestId & 255);
            packet[position++] = 1;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 1;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 0;
            int dotIndex;
            do
            {
                dotIndex = address.IndexOf('.', labelStart);
                int labelLength;
                if (dotIndex == -1)
                {
                    labelLength = address.Length - labelStart;
                }
                else
                {
                    labelLength = dotIndex - labelStart;
                }
                packet[position++] = (byte)labelLength;
                ArrayCopier2.CopyArray(addressBytes, labelStart, packet, position, labelLength);
                position += labelLength;
                labelStart = dotIndex + 1;
            }
            while (dotIndex != -1);
            // Zero terminator of the name, then type 15 (MX) and class 1 (IN).
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 15;
            packet[position++] = 0;
            packet[position++] = 1;
            // Wraps at 15 bits and skips 0, so 32767 becomes 1; 0 must be avoided because
            // ActiveRequest == 0 means idle.
            this.RequestId++;
            this.RequestId &= 32767;
            bool isZero = this.RequestId == 0;
            if (isZero)
            {
                this.RequestId++;
            }
            try
            {
                long startTicks = ArrayCopier2.x();
                bool active = this.IsActive();
                if (!active)
                {
                    this.SetMasterThreadEnabled(true);
                }
                this.SendBytes(packet);
                lock (this.SyncRoot)
                {
                    // Waits until NotifyResult or OnErrorReported clears ActiveRequest or the base
                    // reports inactive; the deadline is the start value plus TimeoutValue times
                    // TimeoutMilliseconds.
                    while (this.IsActive() && base.ActiveRequest != 0)
                    {
                        int remaining = (int)(startTicks + this.TimeoutValue * this.TimeoutMilliseconds - ArrayCopier2.x());
                        bool flag = remaining <= 0;
                        if (flag)
                        {
                            throw new OpmlException(201, "Timeout.");
                        }
                        this.WaitForMilliseconds(remaining);
                    }
                }
            }
            finally
            {
                // Always clears the pending request, so a timeout or send failure does not leave
                // the resolver busy.
                lock (this.SyncRoot)
                {
                    base.ActiveRequest = 0;
                }
            }
        }
        internal override void RaiseInterrupted()
        {
            this.SendQuery(null);
        }
        /// <summary>
        /// Returns the remote port set by SetInBufferSize.
        /// </summary>
        public int GetSyncRoot()
        {
            return this.GetRemotePort();
        }
        public void SetInBufferSize(int port)
        {
            this.SetRemotePort(port);
        }
        /// <summary>
        /// Returns the name server host set by AddNameServer.
        /// </summary>
        public string IsMasterThreadEnabled()
        {
            return this.GetRemoteHost();
        }
        public void AddNameServer(string host)
        {
            this.SetRemoteHost(host);
        }
        /// <summary>
        /// Returns the address passed to the most recent non-empty SendQuery.
        /// </summary>
        public string GetQosFlags()
        {
            return this.lastQuery.Payload;
        }
        /// <summary>
        /// True when no request is waiting for a reply.
        /// </summary>
        public bool IsAbsoluteTimeout()
        {
            return base.ActiveRequest == 0;
        }
        /// <summary>
        /// Returns the best MX host found by the last successful reply.
        /// </summary>
        public string AcquireMasterThread()
        {
            return this.mailServer;
        }
        /// <summary>
        /// Returns the id the next query will use, read under the lock.
        /// </summary>
        public int IsRunningOnMono()
        {
            int requestId;
            lock (this.SyncRoot)
            {
                requestId = this.RequestId;
            }
            return requestId;
        }
        public void SetRequestId(int requestId)
        {
            lock (this.SyncRoot)
            {
                // Same range as SendQuery's 15-bit wrap, so 0 can never be used as an id.
                bool flag = requestId < 1 || requestId > 32767;
                if (flag)
                {
                    throw new OpmlException(202, "RequestId out of range.");
                }
                this.RequestId = requestId;
            }
        }
        public string GetStatusMessage()
        {
            return base.StatusText;
        }
        /// <summary>
        /// Appends a dotted name read at offset, following compression pointers, and returns the
        /// offset just past the name in the message. After a pointer, that is two bytes past the
        /// first pointer, not past the target. Truncated or looping input returns data.Length, or
        /// the saved position when valid, so callers' bounds checks stop parsing.
        /// </summary>
        private int ReadName(byte[] data, int offset, TextBuilder2 name)
        {
            bool flag = offset >= data.Length;
            int result;
            if (flag)
            {
                result = data.Length;
            }
            else
            {
                int nextOffset = 0;
                int jumps = 0;
                bool truncated = false;
                while (offset < data.Length && data[offset] != 0)
                {
                    // A length byte with either of its top two bits set is treated as a
                    // compression pointer; the low 14 bits give the target offset.
                    flag = (data[offset] & 192) > 0;
                    if (flag)
                    {
                        jumps++;
                        // Counting jumps up to the message length stops pointer cycles from
                        // looping forever.
                        flag = offset + 2 > data.Length || jumps > data.Length;
                        if (flag)
                        {
                            truncated = true;
                            break;
                        }
                        // Only the first pointer decides where the caller resumes; later jumps
                        // inside the target do not.
                        flag = nextOffset == 0;
                        if (flag)
                        {
                            nextOffset = offset + 2;
                        }
                        offset = BufferHelper.P(data, offset, 2) & 16383;
                    }
                    else
                    {
                        int labelLength = data[offset];
                        flag = offset + 1 + labelLength > data.Length;
                        if (flag)
                        {
                            truncated = true;
                            break;
                        }
                        flag = name.Length > 0;
                        if (flag)
                        {
                            name.Append('.');
                        }
                        name.Append(BufferHelper.GF(data, offset + 1, labelLength));
                        offset += labelLength + 1;
                    }
                }
                // Running off the end without a zero terminator counts as truncated.
                flag = offset >= data.Length;
                if (flag)
                {
                    truncated = true;
                }
                if (truncated)
                {
                    result = (nextOffset > 0 && nextOffset <= data.Length) ? nextOffset : data.Length;
                }
                else
                {
                    // A plain name ends at its terminator, so the result skips it; e.g. labels
                    // ending at offset 29 with a zero byte return 30.
                    result = (nextOffset > 0) ? nextOffset : offset + 1;
                }
            }
            return result;
        }
        public override void OnDataReceived(byte[] data, string host, int port)
        {
            TextBuilder2 queryName = new TextBuilder2();
            // Messages shorter than the 12-byte header are ignored.
            bool flag = data.Length < 12;
            if (!flag)
            {
                int responseId = BufferHelper.P(data, 0, 2);
                // The low four bits of the fourth header byte are the response code; non-zero
                // codes are reported with that code and a fixed text.
                int responseCode = data[3] & 15;
                int offset = 12;
                bool isLast = false;
                flag = responseCode != 0;
                if (flag)
                {
                    switch (responseCode)
                    {
                        case 1:
                            base.StatusText = "Format error";
                            break;
                        case 2:
                            base.StatusText = "Server failure";
                            break;
                        case 3:
                            base.StatusText = "Name error";
                            break;
                        case 4:
                            base.StatusText = "Not implemented";
                            break;
                        case 5:
                            base.StatusText = "Refused";
                            break;
                        default:
                            base.StatusText = "Unknown Error";
                            break;
                    }
                    this.ReadName(data, offset, queryName);
                    this.NotifyResult(responseId, queryName.ToText(), "", 0, 0, responseCode, base.StatusText, isLast);
                }
                else
                {
                    int questionCount = BufferHelper.P(data, 4, 2);
                    int answerCount = BufferHelper.P(data, 6, 2);
                    flag = answerCount == 0;
                    if (flag)
                    {
                        base.StatusText = "No mail servers were found.";
                        // An empty answer section is reported with status 100 before any question
                        // is parsed, so the domain passed is empty.
                        this.NotifyResult(responseId, queryName.ToText(), "", 0, 0, 100, base.StatusText, isLast);
                    }
                    else
                    {
                        for (int question = 0; question < questionCount; question++)
                        {
                            // The 4 bytes skipped after each name are its type and class.
                            offset = this.ReadName(data, offset, queryName) + 4;
                        }
                        string bestServer = "";
                        // Starts above any 16-bit preference so the first MX record always wins;
                        // later records replace it only with a strictly lower value, so ties keep
                        // the earlier host.
                        int bestPreference = 65535;
                        bool found = false;
                        for (int answer = 0; answer < answerCount; answer++)
                        {
                            TextBuilder2 recordName = new TextBuilder2();
                            offset = this.ReadName(data, offset, recordName);
                            // Ten fixed bytes follow each record name: type, class, time to live
                            // and data length; a short reply stops parsing here.
                            flag = offset + 10 > data.Length;
                            if (flag)
                            {
                                break;
                            }
                            int recordType = BufferHelper.P(data, offset, 2);
                            offset += 2;
                            int recordClass = BufferHelper.P(data, offset, 2);
                            offset += 2;
                            int timeToLive = BufferHelper.P(data, offset, 4);
                            offset += 4;
                            int dataLength = BufferHelper.P(data, offset, 2);
                            offset += 2;
                            // Only MX records of class IN are reported; other records are skipped
                            // by their data length. With preferences 20 then 10, the second host
                            // becomes mailServer.
                            flag = recordType == 15 && recordClass == 1 && offset + 2 <= data.Length;
                            if (flag)
                            {
                                int preference = BufferHelper.P(data, offset, 2);
                                TextBuilder2 exchange = new TextBuilder2();
                                this.ReadName(data, offset + 2, exchange);
                                flag = preference < bestPreference;
                                if (flag)
                                {
                                    bestPreference = preference;
                                    bestServer = exchange.ToText();
                                }
                                found = true;
                                this.NotifyResult(responseId, queryName.ToText(), exchange.ToText(), preference, timeToLive, responseCode, "OK", isLast);
                            }
                            // Advances by the declared length whatever the record type, so the
                            // next record starts correctly even after a non-MX one.
                            offset += dataLength;
                        }
                        this.mailServer = bestServer;
                        base.StatusText = "OK";
                        // Answers that contained no usable MX record are reported like an empty
                        // answer with status 100.
                        if (!found)
                        {
                            base.StatusText = "No mail servers were found.";
                            this.NotifyResult(responseId, queryName.ToText(), "", 0, 0, 100, base.StatusText, isLast);
                        }
                    }
                }
            }
        }
        public int UpdateDeadline()
        {
            return 0;
        }
        /// <summary>
        /// Clears ActiveRequest only for the reply matching the pending id, which ends SendQuery's
        /// wait loop; every result is still forwarded to the sink when there is one.
        /// </summary>
        public virtual void NotifyResult(int requestId, string domain, string mailServer, int preference, int timeToLive, int statusCode, string description, bool isLast)
        {
            bool flag = requestId == base.ActiveRequest;
            if (flag)
            {
                base.ActiveRequest = 0;
                SocketHelper.J(this.SyncRoot);
            }
            flag = this.resultSink != null;
            if (flag)
            {
                this.resultSink.WriteBoundsRecord(requestId, domain, mailServer, preference, timeToLive, statusCode, description, isLast);
            }
        }
        /// <summary>
        /// Clears the pending request so SendQuery's wait loop ends at its next check, then
        /// forwards the code and text to the sink when there is one.
        /// </summary>
        public override void OnErrorReported(int code, string description)
        {
            base.ActiveRequest = 0;
            bool flag = this.resultSink != null;
            if (flag)
            {
                this.resultSink.WriteBoundsTag(code, description);
            }
        }
    }
}
