/*
 * Runs a traceroute over ICMP. RunTrace sends one probe per hop with a time-to-live of hop+1,
 * tagging each probe with the hop number and a 24-bit trace id. RaiseReceived handles incoming
 * ICMP messages, matches them back to a hop by that tag, and writes the hop's state into isp.s.
 * The sending loop waits under SyncRoot until that state leaves pending or the hop times out, then
 * reports the hop through the listener. When isp.Q is set, reverse lookups start for each
 * answering address, and OnHostResolved counts their completions in isp.v, which RunTrace waits on
 * before it clears the busy flag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using MelmeTro;

namespace Asn1Codec {
    internal sealed partial class TracerouteSession : IcmpSocket {
        internal const int ErrorBase = 17000;
        internal const int ErrorBusy = 17312;
        internal const int ErrorHopTimeout = 17302;
        internal const int ErrorDestinationUnreachable = 17303;
        /// <summary>
        /// 256 slots cover every value of the one-byte hop number that is carried in the probe and
        /// read back from replies.
        /// </summary>
        private const int MaxHopSlots = 256;
        /// <summary>
        /// These values are the ones stored per hop in isp.s, though the code writes them as
        /// literals 0 to 4.
        /// </summary>
        internal const int StatePending = 0;
        internal const int StateReplied = 1;
        internal const int StateUnreachable = 2;
        internal const int StateTtlExpired = 3;
        internal const int StateTimedOut = 4;
        private const int ProbeLength = 20;

        private int traceId;
        private IAsyncResult[] resolveResults;
        private EntryList hops;
        private TraceListener listener = null;
        private SymmetricEncryptor.TraceState isp;

        /// <summary>
        /// The constructor sets isp.h once, and it survives ResetOptions; the other defaults are
        /// applied here and again in ResetOptions.
        /// </summary>
        internal TracerouteSession(object owner, object config) : base (null, config) {
            isp = new SymmetricEncryptor.TraceState();
            sendPending = 64;
            isp.P = 0;
            pendingCount = 10;
            timeoutCounter = 1000;
            traceId = 0;
            isp.s = new int[MaxHopSlots];
            isp.Q = false;
            resolveResults = new IAsyncResult[MaxHopSlots];
            isp.v = 0;
            hops = new EntryList();
            isp.r = false;
            startTicks = 0;
            listener = null;
            if (owner is TraceListener) {
                listener = (TraceListener)owner;
            }
            isp.h = new AsyncCallback(OnHostResolved);
            ResetOptions();
        }
        public override void ResetOptions() {
            base.ResetOptions();
            sendPending = 64;
            isp.P = 0;
            pendingCount = 10;
            timeoutCounter = 1000;
            traceId = 0;
            isp.s = new int[MaxHopSlots];
            isp.Q = false;
            isp.v = 0;
            hops = new EntryList();
            isp.r = false;
            startTicks = 0L;
            SetTimeoutValue(60);
            SetAbsoluteTimeout(true);
            // If the read fails, startTicks is 0, which makes GetTicks fall back to
            // SymmetricCipher5.GetElapsedTicks; otherwise the value read is divided by 1000 and
            // becomes GetTicks' divisor.
            if (!BreakOutsideLoopException.TryGetFrequency(ref startTicks, 1015, 'Ή'))
                startTicks = 0L;
            startTicks /= 1000L;
            if (ResponseListenerBase.s<Version>(HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('ě', 260), 997, 947), 356, 'ŝ') > 5)
                SetOpen(true);
        }
        /// <summary>
        /// All send times, the timeout limit and latencies use this unit, so mixing it with another
        /// clock would break the comparisons in RunTrace and RaiseReceived.
        /// </summary>
        private long GetTicks() {
            long ticks = 0;
            if (startTicks != 0 && PathEnumerator.ReadCounter(ref ticks, 805, 853))
                return ticks / startTicks;
            else
                return SymmetricCipher5.GetElapsedTicks(39, 14);
        }
        protected internal override string ApplyConfigProperty(IConfigReader config) {
            // When config.i() holds, the current setting is returned as text ("True" when
            // timeoutCounter is 1); otherwise config.a() picks a timeoutCounter of 1 or 1000, so
            // the per-hop limit pendingCount*timeoutCounter becomes 10 or 10000 with the default
            // pendingCount.
            if (config.r("HopTimeoutInMilliseconds")) {
                if (config.i())
                    return "" + (timeoutCounter == 1);
                else {
                    timeoutCounter = (config.a()) ? 1 : 1000;
                    return "";
                }
            }
            else
                return base.ApplyConfigProperty(config);
        }
        private void ClearHops() {
            isp.P = 0;
            for (int index = 0; index < MaxHopSlots; index++)
                isp.s[index] = 0;
            hops.Clear();
        }
        private bool CanQueryHop(int hop) {
            return (hop > 0) || !(hop > isp.P);
        }
        public EntryList AcquireMasterThread() {
            return hops;
        }
        public int IsWindowsPlatform() {
            return isp.P;
        }
        public int ThrowPendingErrors() {
            return sendPending;
        }
        internal void SetMaxHops(int value) {
            // A negative value is clamped to 0, which RunTrace's loop treats as a limit of 255
            // hops.
            sendPending = value < 0 ? 0 : value;
        }
        internal int GetThreadCulture() {
            return pendingCount;
        }
        internal void SetTimeoutFactor(int value) {
            pendingCount = value;
        }
        /// <summary>
        /// Setting the flag to its current value does nothing, so base.SetMasterThreadEnabled is
        /// called only on a real change.
        /// </summary>
        private void SetBusy(bool value) {
            if (isp.r == value)
                return;
            isp.r = value;
            base.SetMasterThreadEnabled(value);
        }

        private bool IsBusy() {
            return isp.r;
        }
        public bool IsAbsoluteTimeout() {
            return !isp.r;
        }
        protected override int GetBufferSize() {
            int size = (int)(DeadlineTicks + IsRunningOnMono() * TimeoutMilliseconds - ArrayCopier2.x());
            // The size is capped at the per-hop limit pendingCount*timeoutCounter, and a result of
            // zero or below falls back to the base size.
            size = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(size, (GetThreadCulture() * timeoutCounter), 387, 'ƿ');
            return (size > 0) ? size : base.GetBufferSize();
        }
        protected override bool ShouldUseLinkLocal() {
            return false;
        }

        internal void RunTrace(string host) {
            if (host == null || host.Length == 0) {
                base.SetMasterThreadEnabled(false);
                return;
            }

            // Only one trace may run at a time; the busy flag is cleared in the outer finally
            // however the trace ends.
            if (IsBusy()) {
                throw new OpmlException(ErrorBusy, "Busy performing current action.");
            }

            ((ScriptSession)this).GetSyncRoot();
            SetBusy(true);
            ClearHops();

            base.SetRemoteHost(host);

            if (useIPv6 || (remoteAddress != null && remoteAddress.AddressFamily == AddressFamily.InterNetworkV6))
                SetQosFlags(128);
            else
                SetQosFlags(8);

            base.SetInBufferSize(0);

            // With a masked traceId of 0x123456, the probe carries 0x56, 0x34 and 0x12 in bytes 1
            // to 3, which RaiseReceived reassembles to check that a reply belongs to this trace.
            traceId = (int)(GetTicks() & 0x00FFFFFF);

            // The layout is byte 0 for the hop number, bytes 1 to 3 for the trace id, bytes 4 to
            // 19 filled with 42, and byte 20 left as 0.
            byte[] probe = new byte[ProbeLength + 1];

            probe[1] = (byte)(traceId);
            probe[2] = (byte)(traceId >> 8);
            probe[3] = (byte)(traceId >> 16);

            for (int index = 4; index < ProbeLength; index++)
                probe[index] = (byte)42;

            try {
                isp.v = 0;
                isp.P = 0;
                // Hops are sent strictly one after another; a limit of sendPending 64 sends hop
                // numbers 0 to 63, with TTLs 1 to 64.
                while ((isp.P < (sendPending != 0 ? sendPending : 255)) && base.IsActive()) {
                    HopRecord hop = new HopRecord();
                    hops.AddItem(hop);
                    resolveResults[isp.P] = null;
                    probe[0] = (byte)isp.P;
                    SetTimeToLive(isp.P + 1);

                    hop.sendTime = GetTicks();
                    while (true) {
                        try {
                            SendMessage(probe, 0, probe.Length);
                            break;
                        } catch (OpmlException ex) {
                            // On code 135 the loop waits once under SyncRoot and then resends; on
                            // code 201 it waits and then stops retrying, going on to wait for a
                            // reply as if the probe had been sent.
                            if ((ex.GetCode() != 135) && (ex.GetCode() != 201))
                                throw ex;
                            System.Object retryLock = SyncRoot;
                            System.Threading.Monitor.Enter(retryLock);
                            try {
                                WaitUntilDeadline();
                            } finally {
                                System.Threading.Monitor.Exit(retryLock);
                            }
                            if (ex.GetCode() == 201)
                                break;
                        }
                    }

                    System.Object waitLock = SyncRoot;
                    System.Threading.Monitor.Enter(waitLock);
                    try {
                        // Leaves once RaiseReceived sets a non-zero state or the deadline sendTime
                        // + pendingCount*timeoutCounter passes, in which case the hop is marked
                        // timed out with an empty address.
                        while ((isp.s[isp.P] == 0) && base.IsActive()) {
                            if (GetTicks() > hop.sendTime + pendingCount * timeoutCounter) {
                                hop.SetAddress("");
                                isp.s[isp.P] = 4;
                                break;
                            }
                            WaitUntilDeadline();
                        }
                        string message = "Hop " + isp.P;
                        if (isp.s[isp.P] == 4) {
                            hop.SetLatency(-1);
                            message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(message, " timed out.", 28, '%');
                            // For failed hops, the hop-index field and the host name carry the
                            // error code and message rather than a position and a name.
                            hop.SetHopIndex(ErrorHopTimeout);
                            hop.SetHostName(message);
                            OnErrorReported(ErrorHopTimeout, message);
                            // A timed-out hop has an empty address, so BeginHopProbe starts no
                            // lookup for it; counting it here keeps isp.v able to reach isp.P in
                            // the final wait.
                            isp.v = isp.v + 1;
                        }
                        else if (isp.s[isp.P] == 2) {
                            message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(message, " destination unreachable.", 494, 'Ǘ');
                            hop.SetHopIndex(ErrorDestinationUnreachable);
                            hop.SetHostName(message);
                            OnErrorReported(ErrorDestinationUnreachable, message);
                        }

                        BeginHopProbe((int)isp.P, hop.GetAddress(), hop.GetLatency());
                    } finally {
                        System.Threading.Monitor.Exit(waitLock);
                    }
                    isp.P = isp.P + 1;
                }
            } finally {
                try {
                    // With lookups enabled, the trace does not return until every hop has been
                    // counted, either as timed out or by OnHostResolved, or until the busy flag
                    // clears.
                    if (isp.Q) {
                        System.Object doneLock = SyncRoot;
                        System.Threading.Monitor.Enter(doneLock);
                        try {
                            while ((isp.v < isp.P) && IsBusy()) {
                                WaitUntilDeadline();
                            }
                        } finally {
                            System.Threading.Monitor.Exit(doneLock);
                        }
                    }
                } finally {
                    SetBusy(false);
                }
            }
        }
        internal bool GetRecordFile() {
            return isp.Q;
        }
        internal void SetVerbose(bool value) {
            isp.Q = value;
        }
        internal void Start(string host) {
            RunTrace(host);
        }

        internal void BeginHopProbe(int hop, string address, int latency) {
            // At most one lookup runs per hop, and only for a non-empty address; the listener gets
            // 1-based hop numbers.
            if ((isp.Q) && (address.Length > 0) && (resolveResults[hop] == null))
                resolveResults[hop] = MelmeTro.pub.api_swagger_rst.l<object, AsyncCallback, string>(address, isp.h, hop, 'Ơ', 484);
            NotifyHop(hop + 1, address, latency);
        }
        private void OnHostResolved(IAsyncResult result) {
            int hopIndex = (int)result.AsyncState;
            // A result that is no longer the one stored for its hop leaves the hop record
            // untouched but is still counted below.
            if (resolveResults[hopIndex] == result) {
                HopRecord hop = (HopRecord)(hops.GetItem(hopIndex));
                try {
                    IPHostEntry entry = execmodel.SelectStatement.SourceList.EndResolveHost<IAsyncResult>(result, 597, 605);
                    hop.SetTarget(entry.HostName);
                } catch (Exception ex) {
                    hop.SetTarget("Address could not be resolved. " + ex.Message);
                }
                NotifyComplete((hopIndex + 1), 0, hop.GetTarget());
            }
            // Counted under the lock the trace thread counts and waits under.
            lock (SyncRoot) {
                isp.v = isp.v + 1;
            }
        }
        public override void RaiseReceived(int type, int code, byte[] data, bool truncated, string address) {
            int hopIndex = 0;
            int id = 0;
            switch (type) {
                case 8:
                    // An echo request is dropped when both checks fail; otherwise it goes on with
                    // hopIndex 0 and no state change.
                    if (!base.IsWindowsPlatform() && !GetSyncRoot())
                        return;
                    break;
                case 0:
                case 129:
                    // Echo Reply
                    if (!base.IsWindowsPlatform() && !GetSyncRoot()) {
                        if (data.Length < 4)
                            return;
                        // The id is rebuilt from bytes 1 to 3 in the same order RunTrace wrote
                        // them.
                        id = data[1] | data[2] << 8 | data[3] << 16;
                        if (id != traceId)
                            return;
                    }
                    hopIndex = data[0];
                    isp.s[hopIndex] = 1;
                    break;
                case 1:
                case 3:
                case 11:
                    if (!base.IsWindowsPlatform() && !GetSyncRoot()) {
                        // The probe quoted inside the error is read at offset 28 for the hop byte
                        // and 29 to 31 for the id, each 20 bytes further on with IPv6; shorter
                        // messages are ignored.
                        if (data.Length < 32 + (useIPv6 ? 20 : 0))
                            return;
                        int offset = 29 + (useIPv6 ? 20 : 0);
                        id = data[offset] | (data[offset + 1] << 8) + (data[offset + 2] << 16);
                        if (id != traceId)
                            return;
                        hopIndex = data[offset - 1];
                    }
                    else
                        hopIndex = isp.P;

                    // The IPv6 and IPv4 type numbers differ, so each family maps its own
                    // unreachable type to state 2 and the other accepted types to state 3.
                    if (useIPv6)
                        isp.s[hopIndex] = type == 1 ? 2 : 3;
                    else
                        isp.s[hopIndex] = type == 3 ? 2 : 3;
                    break;
                default:
                    return;
            }
            HopRecord hop = (HopRecord)hops.GetItem(hopIndex);
            // The difference is masked to 32 bits before the cast; a reply arriving after the
            // per-hop limit turns the hop into a timeout instead of recording its latency.
            int latency = (int)(GetTicks() - hop.sendTime & System.UInt32.MaxValue);
            if (latency < pendingCount * timeoutCounter) {
                hop.SetAddress(address);
                hop.SetLatency(latency);
            } else
                isp.s[hopIndex] = 4;
            // An echo reply means the probe reached the target itself, so it is the one outcome
            // that disables the master thread here.
            if (isp.s[hopIndex] == 1)
                base.SetMasterThreadEnabled(false);
            SocketHelper.J(SyncRoot);
        }
        public override void OnErrorReported(int code, string message) {
            if (listener != null)
                listener.WriteMessage(code, message);
        }
        public void NotifyHop(int hop, string address, int latency) {
            if (listener != null && PendingError == null)
                listener.WriteEvent(hop, address, latency);
        }
        public void NotifyComplete(int hop, int code, string target) {
            if (listener != null && PendingError == null)
                listener.WriteEntry(hop, code, target);
        }
        internal static object CreateInstance<T0>(T0 type, object[] args, char first, char second) where T0 : System.Type {
            return Activator.CreateInstance(type, args);
        }
    }
}
