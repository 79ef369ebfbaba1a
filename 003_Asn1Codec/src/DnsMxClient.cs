/*
 * Sends a DNS MX query over UDP for the domain part of an address and reports the mail servers in
 * the reply. ResetState discovers the server and fixes the port at 53. SetLocalHost builds and
 * sends the packet, records its id in pendingRequestId, and waits until that field is cleared.
 * OnDataReceived parses the reply and calls OnResult, which clears the field when the ids match;
 * ReportMessage clears it outright. Results go to an optional IStatusReporter, and Server ends up
 * holding the exchange with the lowest preference.
 */
using System;
using System.Threading;

namespace Asn1Codec
{
    internal class DnsMxClient: DnsClientBase
    {
        /// <summary>
        /// Used as the error code when a query is started while another is still pending.
        /// </summary>
        public const int DefaultLimit = 530;
        private const int DnsPort = 53;
        /// <summary>
        /// Id for the next query, kept in 1..32767 by SetRequestId and by the wrap after each send.
        /// </summary>
        protected internal int RequestId;
        /// <summary>
        /// Nonzero while a sent query awaits its reply; GetCompressionId reports zero as idle.
        /// </summary>
        private int pendingRequestId;
        private RsaKeyWrapper.KeyHolder listener;
        internal string Tag;
        internal int Mode, Flags;
        internal int Limit;
        internal bool Flag;

        /// <summary>
        /// One object may serve both as the base class's IBlockWriter sink and as the
        /// IStatusReporter here. Provider is nulled first, so it is set only for an
        /// IStatusReporter.
        /// </summary>
        public DnsMxClient (object aa, object ac) : base (aa, ac) {
            listener = new RsaKeyWrapper.KeyHolder();
            base.Server = ""; base.Query = "";
            RequestId = 1; pendingRequestId = 0;
            base.StatusText = "";
            bool ad;
            object ae = null; listener.Provider = (IStatusReporter) ae;
            ad = !(aa is IStatusReporter);
            if (!ad) {
                DnsMxClient aj = this; object ag = (IStatusReporter) aa; aj.listener.Provider = (IStatusReporter)ag;
            }
            this.ResetState();
        }

        public override void Reset () {
            this.ResetState();
        }

        private void ResetState () {
            base.Server = ""; base.Query = "";
            RequestId = 1; pendingRequestId = 0;
            base.StatusText = "";
            System.Exception aa;
            try {
                // Where Mono.Runtime resolves, the short-circuit skips all discovery. Otherwise
                // GetDnsServer is tried first, and the two registry keys only if it yields
                // nothing.
                this.SetMode(DnsPort); bool ac = (object) DnsClientBase.ResolveType<string>("Mono.Runtime", 1009, 'ν') != null || TryDnsServer();
                if (!ac) {
                    ac = TryRegistryNameServer("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters");
                    if (!ac) { TryRegistryNameServer("System\\CurrentControlSet\\Services\\VxD\\MSTCP"); }
                }
            } catch (OpmlException ae) {
                aa = ae;
            }
        }

        private bool TryRegistryNameServer (string aa) {
            System.IDisposable ac = RegistryKeyOpener.h<string, Microsoft.Win32.RegistryKey>(Microsoft.Win32.Registry.LocalMachine, aa, 887, 821);
            System.IComparable ad = (string) StringByteReader.q<Microsoft.Win32.RegistryKey, string, object> ((Microsoft.Win32.RegistryKey)(object)ac, "NameServer", "", 181, 226);
            System.Array ae; bool ag;
            bool ah = !(StringLengthHelper.J<string>((object) ad as string, 844, 879) == 0);
            if (!ah) {
                ad = (string) StringByteReader.q<Microsoft.Win32.RegistryKey, string, object> ((Microsoft.Win32.RegistryKey)(object)ac, "DhcpNameServer", "", 966, 913);
            }
            Association.q<Microsoft.Win32.RegistryKey>((Microsoft.Win32.RegistryKey)(object)ac, 'Ϥ', 'ξ');
            ah = StringLengthHelper.J<string>((object) ad as string, 404, 439) <= 0;
            if (!ah) {
                // After an empty NameServer falls back to DhcpNameServer, only the first entry of
                // a space- or comma-separated list is used: for "a b,c" the remote host becomes
                // "a".
                string al = (string) (object) ad; object aj = new char[] { ' ', ',' }; ae = al.Split(aj as char[]);
                this.SetComment(((object) ae as string[])[0]); ag = true;
            } else { ag = false; }
            return ag;
        }

        private bool TryDnsServer () {
            System.IEquatable<string> aa = ReferentialPair.GetDnsServer(521, 619);
            bool ac;
            bool ad = (string) (object) aa == null;
            if (!ad) {
                this.SetComment((string) (object) aa); ac = true;
            } else { ac = false; }
            return ac;
        }

        public void SetLocalHost (string aa) {
            object ac, ad; int ae, ag, ah; object aj;
            int al; long am; int an; object ap;
            HmacMd5.ReleaseResources<object> (ap = aqf, 351, 'Ź');
            bool aq;
            try {
                // A null or empty argument cancels: it clears the result fields and the pending
                // id, then deactivates the socket while swallowing any OpmlException. Close relies
                // on this path.
                aq = aa != null && StringLengthHelper.J<string> (aa, 198, 229) != 0;
                if (!aq) {
                    base.Server = ""; base.StatusText = ""; pendingRequestId = 0;
                    try { SetActive (false); } catch (OpmlException au) { ac = au; }
                    return;
                }
                aq = pendingRequestId == 0;
                if (!aq) {
                    throw new OpmlException (DefaultLimit, "Busy performing current action.");
                }
                // The query is marked pending only when o is positive; otherwise the wait loop
                // never runs and the call returns right after sending.
                aq = ((ScriptSession)this).o <= 0;
                if (!aq) { pendingRequestId = RequestId; }
            } finally {
                TimedLockHelper.ExitLock<object> (ap, 586, 'Ʉ');
            }
            base.Server = ""; base.StatusText = ""; base.Query = aa; ad = PemEncodingHelper.EncodeDefault (aa);
            // The name starts one past the '@' position, so only the domain is queried. The buffer
            // holds a 12-byte header, the name as labels (its length plus 2 bytes), and 4 bytes of
            // type and class. An 11-character domain gives 29 bytes.
            ae = CharFinder.LastIndexOfChar<string> (aa, '@', 990, '΅') + 1; aj = new byte[13 + StringLengthHelper.J<string> (aa, 925, 958) - ae + 5]; al = 0;
            ((byte[]) aj)[al++] = (byte) (RequestId >> 8);
            ((byte[]) aj)[al++] = (byte) (RequestId & 255);
            ((byte[]) aj)[al++] = 1;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 1;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;

            // The header above holds the id (high byte first), flags with only recursion desired,
            // one question and zero other records. Each pass writes a label length byte, then the
            // bytes up to the next dot, which are copied from the encoded form at the same
            // offsets; this needs one byte per character.
            do {
                ah = BlockCipherTransform.IndexOfChar<string> (aa, '.', ae, 748, 'ˋ');
                aq = !(ah == -1);
                if (!aq) { ag = StringLengthHelper.J<string> (aa, 793, 826) - ae; } else { ag = ah - ae; }
                ((byte[]) aj)[al++] = (byte) ag;
                ArrayCopier.F ((byte[]) ad, ae, (byte[]) aj, al, ag); al += ag; ae = ah + 1;
                aq = !(ah == -1);
            } while (aq);
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 15;
            ((byte[]) aj)[al++] = 0;
            ((byte[]) aj)[al++] = 1; RequestId++; RequestId &= 32767; aq = !(RequestId == 0);
            // After type 15 (MX) and class 1 (IN), RequestId advances within 15 bits and skips 0:
            // from 32767 it masks to 0 and becomes 1.
            if (!aq) {
                RequestId++;
            }
            try {
                // am is the start time from ArrayCopier.P; SetActive(true) runs first when
                // GetQuoteChar() is false.
                am = ArrayCopier.P(); aq = GetQuoteChar ();
                if (!aq) { SetActive(true); } SendPacket(aj as byte[]);
                HmacMd5.ReleaseResources<object> (ap = aqf, 145, '·');
                try {
                    aq = GetQuoteChar() && pendingRequestId != 0;
                    while (aq) {
                        // Remaining time is start plus o times g minus now; when that is not
                        // positive, the query fails with error 201.
                        an = (int) (am + ((ScriptSession)this).o * g - ArrayCopier.P());
                        aq = an > 0;
                        if (!aq) { throw new OpmlException (201, "Timeout."); }
                        WaitForData(an);
                        aq = GetQuoteChar() && pendingRequestId != 0;
                    }
                } finally {
                    TimedLockHelper.ExitLock<object> (ap, 287, 'đ');
                }
            } finally {
                // After any outcome, including a timeout or a send error, the pending id is
                // cleared under Monitor on aqf so that the next call is not refused as busy.
                System.Threading.Monitor.Enter(ap = aqf);
                try {
                    pendingRequestId = 0;
                }
                finally { System.Threading.Monitor.Exit(ap); }
            }
        }

        internal override void Close () {
            SetLocalHost(null);
        }

        public int GetSignerCertificate () {
            int aa = GetRemotePort ();
            return aa;
        }

        public void SetMode (int aa) {
            SetRemotePort(aa);
        }

        public string IsFlagSet () {
            object aa = GetRemoteHostName ();
            return (string) aa;
        }

        public void SetComment (string aa) {
            SetRemoteHost(aa);
        }

        public string GetQuery () {
            object aa = base.Query;
            return (string) aa;
        }

        public bool GetCompressionId () {
            bool aa = pendingRequestId == 0;
            return aa;
        }

        public string IsIndenting () {
            System.IComparable aa = base.Server;
            return (string) (object) aa;
        }

        public int GetOutputPath () {
            int aa; object ac;
            HmacMd5.ReleaseResources<object> (ac = aqf, 526, 'Ȩ');
            try { aa = RequestId; } finally { TimedLockHelper.ExitLock<object> (ac, 279, 'ę'); }
            return aa;
        }

        public void SetRequestId (int aa) {
            object ac;
            HmacMd5.ReleaseResources<object> (ac = aqf, 172, '\u008A');
            try {
                // Values outside 1..32767 are rejected with error 202, the same range the
                // post-send wrap keeps.
                bool ad = aa >= 1 && !(aa > 32767);
                if (!ad) { throw new OpmlException (202, "RequestId out of range."); }
                RequestId = aa;
            } finally { TimedLockHelper.ExitLock<object> (ac, 473, 'Ǘ'); }
        }

        public string GetLevel () {
            object aa = base.StatusText;
            return (string) aa;
        }

        /// <summary>
        /// Appends the dotted name at ac to ad and returns the offset after it where it sits: past
        /// the first pointer followed, or else past the terminating zero. A read past the end
        /// returns aa.Length, which ends the callers' loops.
        /// </summary>
        private int ReadName (byte[] aa, int ac, TextBuilder2 ad) {
            int ae, ag, hops;
            bool ah = ac < aa.Length;
            if (!ah) {
                ag = aa.Length;
            } else {
                ae = 0; hops = 0;
                ah = !(aa[ac] == 0);
                while (ah) {
                    // A length byte with either top bit set is taken as a pointer, and the first
                    // pointer records ac+2 as the return offset. The jump target is the two bytes
                    // at ac masked to 14 bits, and counting hops stops cycles. For example, bytes
                    // 4 'mail' C0 0C at offset 40 append "mail", jump to 12 and return 47.
                    ah = (aa[ac] & 192) <= 0;
                    if (!ah) {
                        if (ac + 1 >= aa.Length || ++hops > aa.Length) { return aa.Length; }
                        ah = !(ae == 0);
                        if (!ah) { ae = ac + 2; }
                        ac = PemEncodingHelper.ReadInt32(aa, ac, 2) & 16383;
                    } else {
                        if (ac + 1 + (int) aa[ac] > aa.Length) { return aa.Length; }
                        ah = ad.Length <= 0;
                        if (!ah) { ad.Append('.'); }
                        ad.Append(PemEncodingHelper.DecodeAsciiOrLatin1Range(aa, ac + 1, (int) aa[ac]));
                        ac += aa[ac] + 1;
                    }
                    ah = ac < aa.Length;
                    if (!ah) { return aa.Length; }
                    ah = !(aa[ac] == 0);
                }
                ag = ae > 0 ? ae : ac + 1;
            }
            return ag;
        }

        /// <summary>
        /// Replies shorter than the 12-byte header are ignored. The id comes from bytes 0-1 and the
        /// response code from the low four bits of byte 3.
        /// </summary>
        public override void OnDataReceived (byte[] aa, string ac, int ad) {
            object ae = new TextBuilder2(); int ag, ah, aj; bool al; int am, an, ap, aq, @as;
            System.ICloneable at; int au, av; object aw; int ax, az, ba, bq, bs;
            bool bu = aa.Length >= 12;
            if (bu) {
                ag = PemEncodingHelper.ReadInt32(aa, 0, 2); ah = aa[3] & 15; aj = 12;
                al = false;
                bu = ah == 0;
                if (!bu) {
                    int bw = ah;
                    switch (bw) {
                        case 1: base.StatusText = "Format error"; break;
                        case 2: base.StatusText = "Server failure"; break;
                        case 3: base.StatusText = "Name error"; break;
                        case 4: base.StatusText = "Not implemented"; break;
                        case 5: base.StatusText = "Refused"; break;
                        default: base.StatusText = "Unknown Error"; break;
                    }
                    this.ReadName (aa, aj, (TextBuilder2) ae); OnResult(ag, ((TextBuilder2)ae).ToText(), "", 0, 0, ah, base.StatusText, al);
                } else {
                    am = PemEncodingHelper.ReadInt32(aa, 4, 2);
                    an = PemEncodingHelper.ReadInt32(aa, 6, 2); ap = PemEncodingHelper.ReadInt32(aa, 8, 2); aq = PemEncodingHelper.ReadInt32(aa, 10, 2);
                    bu = !(an == 0);
                    if (!bu) {
                        base.StatusText = "No mail servers were found.";
                        // With no answers, the report carries code 100 and an empty name, since
                        // the question was not decoded.
                        OnResult(ag, ((TextBuilder2)ae).ToText(), "", 0, 0, 100, base.StatusText, al);
                    } else {
                        // Each question is skipped as its name plus four bytes; the names
                        // accumulate in ae, which later reports pass as the queried name.
                        for (@as = 0; @as < am; @as++) {
                            aj = this.ReadName (aa, aj, (TextBuilder2) ae) + 4;
                        }
                        at = ""; au = 65535;
                        bool found = false;
                        for (av = 0; av < an; av++) {
                            aw = new TextBuilder2(); aj = this.ReadName (aa, aj, aw as TextBuilder2);
                            // Each answer needs ten fixed bytes after its name: type, class, a
                            // four-byte TTL and the data length. A truncated reply ends the loop.
                            bu = aj + 10 <= aa.Length;
                            if (!bu) { break; }
                            ax = PemEncodingHelper.ReadInt32(aa, aj, 2); aj += 2;
                            az = PemEncodingHelper.ReadInt32(aa, aj, 2); aj += 2;
                            ba = PemEncodingHelper.ReadInt32(aa, aj, 4); aj += 4;
                            bq = PemEncodingHelper.ReadInt32(aa, aj, 2); aj += 2;
                            // Only class-IN MX records with room for the two-byte preference are
                            // reported, and the exchange name follows that preference. Every
                            // record's data is skipped by its length.
                            bu = ax != 15 || !(az == 1) || aj + 2 > aa.Length;
                            if (!bu) {
                                bs = PemEncodingHelper.ReadInt32(aa, aj, 2); aw = new TextBuilder2(); this.ReadName (aa, aj + 2, aw as TextBuilder2);
                                found = true;
                                // The lower preference wins and ties keep the earlier record.
                                // Because au starts at 65535, a record with that preference is
                                // reported but never becomes Server. With preferences 10 then 5,
                                // Server ends as the second host.
                                bu = bs >= au;
                                if (!bu) {
                                    au = bs;
                                    at = ((TextBuilder2)aw).ToText();
                                }
                                OnResult(ag, ((TextBuilder2)ae).ToText(), ((TextBuilder2)aw).ToText(), bs, ba, ah, "OK", al);
                            }
                            aj += bq;
                        }
                        base.Server = (object) at as string;
                        base.StatusText = "OK";
                        if (!found) {
                            base.StatusText = "No mail servers were found.";
                            OnResult(ag, ((TextBuilder2)ae).ToText(), "", 0, 0, 100, base.StatusText, al);
                        }
                    }
                }
            }
        }

        public int GetBuffer () {
            int aa = 0;
            return aa;
        }

        /// <summary>
        /// A matching id clears the pending query and calls HashtableUtil.K on aqf, which ends
        /// SetLocalHost's wait; ids that don't match still reach the listener.
        /// </summary>
        public virtual void OnResult (int aa, string ac, string ad, int ae, int ag, int ah, string aj, bool al) {
            bool am = !(aa == pendingRequestId);
            if (!am) { pendingRequestId = 0; HashtableUtil.K(aqf); }
            am = listener.Provider == null;
            if (!am) { listener.Provider.r(aa, ac, ad, ae, ag, ah, aj, al); }
        }

        public override void ReportMessage (int aa, string ac) {
            // Clears the pending id whatever the message, so a waiting SetLocalHost is released
            // too.
            pendingRequestId = 0;
            bool ad = listener.Provider == null;
            if (!ad) { listener.Provider.J(aa, ac); }
        }

        internal sealed class ResponseSet {
            internal BigNumber2 First, Second, Third, Fourth, Fifth, Sixth, Seventh, Eighth;

            internal ResponseSet () {
            }
        }
    }
}
