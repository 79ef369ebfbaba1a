/*
 * Sends DNS queries and turns the replies into three record lists, indexed 0 for answers, 1 for
 * authority and 2 for additional records. A query starts in g(address), which picks UDP or TCP
 * from connectionMode. It then runs RunQuery under the component's lock. RunQuery either hands the
 * address, query type and a delegate to e to ECn.f, or builds an RFC 1035 query packet and sends
 * it through SendPacket. Replies arrive in cW, which decodes the header and questions, files each
 * resource record by its position, logs when DNSProtocolLog is on, and reports to the owner
 * through L. The fields l, gss and statusCode link RunQuery's wait loop to cW, and in connection
 * mode 0 a truncated reply makes cW reissue the stored query over TCP.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Threading;

    /// <summary>
    /// Holds one query's settings and its last results. The public get and set pairs give callers
    /// access to the query type, recursion flag, record source and status.
    /// </summary>
    sealed class RvC : RvM
    {
        /// <summary>
        /// Error codes passed to CodedException: d for a bad record index, gsv for a bad record
        /// source, q for a bad query type on the API path, gsw for a missing server address and gsx
        /// for an address that cannot be reversed.
        /// </summary>
        protected internal const int gst = 0;
        protected internal const int d = 220;
        protected internal const int gsu = 221;
        protected internal const int gsv = 222;
        protected internal const int q = 223;
        protected internal const int gsw = 224;
        protected internal const int gsx = 225;
        private const int ReservedSize = 280;
        private const int ByteBase = 256;
        public const int gsy = 0;
        public const int gsz = 1;
        public const int U = 2;
        private const int MaxRecordSource = 3;
        /// <summary>
        /// Section indexes, matching the positions in recordLists.
        /// </summary>
        private const int AnswerSection = 0;
        private const int AuthoritySection = 1;
        private const int AdditionalSection = 2;
        private bool recursionDesired;
        private int statusCode;
        /// <summary>
        /// cW places the raw reply here, and ReadName reads names from it, so a compression pointer
        /// can reach any earlier part of the message.
        /// </summary>
        private ByteArrayBuilder responseBuffer;
        /// <summary>
        /// Holds three lists: 0 for answers, 1 for authority and 2 for additional records. E()
        /// returns the one selected by base.a.
        /// </summary>
        private ObjectVector[] recordLists;
        /// <summary>
        /// Set only when the listener given to the constructor is an RaC. L and YI forward to it
        /// and do nothing while it is null.
        /// </summary>
        private RaC owner;
        private RdL tcpConnection;
        /// <summary>
        /// Mode 0 starts on UDP and moves to TCP when a reply has the truncation bit set. Mode 1,
        /// the default, stays on UDP. Mode 2 uses TCP from the first packet. The value is set
        /// through the ConnectionMode setting.
        /// </summary>
        private int connectionMode;
        /// <summary>
        /// When true, RunQuery goes through ECn.f and e instead of building a packet. Only the
        /// constructor and the UseDNSAPIDLL setting change it.
        /// </summary>
        private bool useDnsApi;
        private vT.W state = new vT.W();

        /// <summary>
        /// Fields are set here and then set again by Reset. owner is assigned only in this
        /// constructor, so a later sI() keeps it.
        /// </summary>
        public RvC(Object listener, Object context) : base(listener, context)
        {
            this.state.r = "";
            base.g = 1;
            this.recursionDesired = true;
            this.state.C = 1;
            base.a = 0;
            this.statusCode = 0;
            this.gss = "";
            this.responseBuffer = new ByteArrayBuilder();
            this.recordLists = new ObjectVector[3];
            this.l = false;
            this.state.I = false;
            this.state.n = new Riw();
            this.owner = null;
            this.tcpConnection = null;
            this.G = null;
            base.e = false;
            this.connectionMode = 1;
            this.useDnsApi = false;
            if (listener is RaC)
            {
                this.owner = (RaC)listener;
            }
            this.Reset();
        }

        /// <summary>
        /// Re-runs Reset. owner and useDnsApi keep their values, but connectionMode goes back to 1
        /// and logging goes back to off, undoing those two settings.
        /// </summary>
        public override void sI()
        {
            this.Reset();
        }

        /// <summary>
        /// Restores defaults: recursion on, query type 1, answer list selected, UDP mode
        /// (connectionMode 1) and logging off. It builds a fresh TCP connection and handler and
        /// empties all three record lists. An CodedException from K is ignored so that construction always
        /// completes.
        /// </summary>
        private void Reset()
        {
            this.state.r = "";
            base.g = 1;
            this.recursionDesired = true;
            this.state.C = 1;
            base.a = 0;
            this.statusCode = 0;
            this.gss = "";
            this.responseBuffer = new ByteArrayBuilder();
            this.recordLists = new ObjectVector[3];
            this.l = false;
            this.state.I = false;
            this.state.n = new Riw();
            this.tcpConnection = null;
            this.G = null;
            base.e = false;
            this.connectionMode = 1;
            // The new TCP connection shares the component's lock object A. The channel G wraps
            // both this instance and that connection and is registered on it with dp, so each
            // Reset discards the previous connection and channel.
            this.tcpConnection = new RdL(null, ((ComponentCore)this).A);
            this.G = new LengthPrefixedChannel(this, this.tcpConnection);
            this.tcpConnection.dp(this.G);
            // The lists must be filled in before ClearResults, because ClearResults passes each
            // entry to RXH.a and would otherwise hand it null.
            for (int i = 0; i < this.recordLists.Length; i++)
            {
                this.recordLists[i] = new ObjectVector();
            }
            this.X(true);
            this.ClearResults();
            try
            {
                this.K(true);
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// Runs before every query: status goes to 0, the message to empty and state.C to 1. The
        /// log buffer gets O(0) only while logging is on.
        /// </summary>
        private void ClearResults()
        {
            this.statusCode = 0;
            this.gss = "";
            this.state.C = 1;
            for (int i = 0; i < this.recordLists.Length; i++)
            {
                RXH.a<ArrayList>(this.recordLists[i], 156, 224);
            }
            if (this.state.I)
            {
                this.state.n.O(0);
            }
        }

        /// <summary>
        /// If L() reports true, P(false) runs before N(address) is called with the given text.
        /// </summary>
        public void f(String address)
        {
            if (this.L())
            {
                this.P(false);
            }
            this.N(address);
        }

        /// <summary>
        /// Returns the list for the current record source base.a, which m(int) sets and T reads
        /// through.
        /// </summary>
        public ObjectVector E()
        {
            return this.recordLists[base.a];
        }

        /// <summary>
        /// Reads one named field from a record in the current source list. The index must be 0 or
        /// more and below the list's v(); otherwise CodedException is thrown with code d (220).
        /// </summary>
        public String T(int index, String field)
        {
            ObjectVector records = this.E();
            if ((index < 0) || (index >= records.v()))
            {
                throw new CodedException(d, "Invalid record index (out of range).");
            }
            return (String)TextByteUtil.Hi(((Rvu)records.i(index)).C(field));
        }

        /// <summary>
        /// base.g is the query type. Value 100 asks for a reverse lookup, which RunQuery turns into
        /// a PTR (12) question for the name that ReverseAddress builds.
        /// </summary>
        public void r(int value)
        {
            base.g = value;
        }

        public int w()
        {
            return base.g;
        }

        /// <summary>
        /// Returns the name stored by the last RunQuery, after conversion by TextByteUtil.H.
        /// </summary>
        public String v()
        {
            return this.state.r;
        }

        /// <summary>
        /// Sets the value written into the header's first flag byte, where 1 sets only the RD bit.
        /// </summary>
        public void X(bool value)
        {
            this.recursionDesired = value;
        }

        public bool u()
        {
            return this.recursionDesired;
        }

        /// <summary>
        /// Returns the rcode of the last reply (0 to 15), or 100 when no records came back or the
        /// DNS API call failed.
        /// </summary>
        public int Q()
        {
            return this.statusCode;
        }

        /// <summary>
        /// Returns the text that goes with Q(): "OK", the rcode name, "No records were found." or
        /// an internal error message. It is empty while a query is still pending.
        /// </summary>
        public String g()
        {
            return this.gss;
        }

        public int m()
        {
            return this.state.C;
        }

        public void L(int value)
        {
            this.state.C = value;
        }

        public int J()
        {
            return base.a;
        }

        /// <summary>
        /// Chooses which list E() and T() read. A value below 0 or above 3 raises CodedException
        /// with code gsv (222).
        /// </summary>
        public void m(int value)
        {
            if ((value < 0) || (value > 3))
            {
                throw new CodedException(gsv, "Invalid record source.");
            }
            base.a = value;
        }

        /// <summary>
        /// Calls be(). On the TCP path, and only when tcpConnection.mI() is true, it also calls
        /// bx() on the connection.
        /// </summary>
        public void a()
        {
            this.be();
            if (base.e && this.tcpConnection.mI())
            {
                this.tcpConnection.bx();
            }
        }

        /// <summary>
        /// Passes the value both to the base class and to the TCP connection, so the two stay in
        /// step.
        /// </summary>
        internal override void dI(int value)
        {
            base.dI(value);
            this.tcpConnection.dI(value);
        }

        /// <summary>
        /// Gets the transport ready before a packet goes out; dl(null) always runs first. On TCP
        /// (base.e), the connection receives H(), Bx() and Bd() and v(true, true) only when mI() is
        /// false, so an existing connection is reused. On UDP, P(true) runs only when L() is false.
        /// </summary>
        private void OpenConnection()
        {
            this.tcpConnection.dl(null);
            if (base.e)
            {
                if (!this.tcpConnection.mI())
                {
                    this.tcpConnection.de(((RdS)this).H());
                    this.tcpConnection.Fk(this.Bx());
                    this.tcpConnection.FP(this.Bd());
                    this.tcpConnection.v(true, true);
                }
            }
            else if (!this.L())
            {
                this.P(true);
            }
        }

        /// <summary>
        /// Calls P(false) and then v(false, true) on the TCP connection, whichever path was in use.
        /// </summary>
        private void StopConnection()
        {
            this.P(false);
            this.tcpConnection.v(false, true);
        }

        /// <summary>
        /// Runs one query while holding the lock on A. The Monitor.Exit in finally releases the
        /// lock whether the method returns early, throws or finishes.
        /// </summary>
        private void RunQuery(String address)
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 36, 19);
            try
            {
                // Waits, calling tK(), while l is set, meaning cW is still delivering an earlier
                // reply. The old results are cleared only after that.
                while (this.l)
                {
                    this.tK();
                }
                this.ClearResults();
                this.state.r = TextByteUtil.H(address);
                // API path: ECn.f gets the address, the query type and a delegate to e, which
                // fills the record lists. No packet is built and no connection is opened.
                if (this.useDnsApi)
                {
                    // Type 100 works only on the packet path; here it is rejected with code q
                    // (223).
                    if (base.g == 100)
                    {
                        throw new CodedException(q, "Invalid QueryType.");
                    }
                    try
                    {
                        ECn.f(address, base.g, new ECn.FK(this.e));
                    }
                    catch (Exception ex)
                    {
                        this.statusCode = 100;
                        this.gss = TwoPartConcatProxy.B<string, string>("Internal error: ", EYR.T<Exception>(ex, 615, 'ȇ'), 'ɻ', 619);
                    }
                    // The result depends only on what e added to the three lists. Records in any
                    // section give status 0 and "OK" and replace an earlier error message; no
                    // records give status 100.
                    if ((aR.O<ArrayList>(this.recordLists[0], '͇', '̢') > 0) || (aR.O<ArrayList>(this.recordLists[1], 'ɣ', 'Ȇ') > 0) || (aR.O<ArrayList>(this.recordLists[2], 'ū', 'Ď') > 0))
                    {
                        this.statusCode = 0;
                        this.gss = "OK";
                    }
                    else
                    {
                        this.statusCode = 100;
                        this.gss = "No records were found.";
                    }
                    return;
                }
                // If the stored name yields 0 on this check, the connection is stopped and the
                // method returns without sending anything.
                if (aR.h<string>(this.state.r, '̀', 'ͥ') == 0)
                {
                    this.StopConnection();
                    return;
                }
                // The server address from B() is checked the same way, and a 0 result raises code
                // gsw (224) before any connection is opened.
                if (aR.h<string>(this.B(), 'Ǩ', 'ƍ') == 0)
                {
                    throw new CodedException(gsw, "Could not determine DNS Server address. Please supply in DNSServer property.");
                }
                this.OpenConnection();
                int questionType = base.g;
                String queryName = this.state.r;
                if (questionType == 100)
                {
                    queryName = this.ReverseAddress(this.state.r);
                    questionType = 12;
                }
                // Builds the 12-byte DNS header: two bytes of id from P, a flag byte holding the
                // RD choice, a zero flag byte, a question count of 1, and zero answer, authority
                // and additional counts.
                ByteArrayBuilder packet = new ByteArrayBuilder();
                packet.r((byte)((this.P & 65280) >> 8));
                packet.r((byte)(this.P & 255));
                packet.r((byte)(this.recursionDesired ? 1 : 0));
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)1);
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)0);
                byte position = 0;
                byte[] name = (byte[])TextByteUtil.HP(queryName);
                while (position < name.Length)
                {
                    byte start = position;
                    while ((position < name.Length) && (name[position] != 46))
                    {
                        position++;
                    }
                    packet.r((byte)(position - start));
                    packet.B(name, start, position);
                    if (position < name.Length)
                    {
                        position++;
                    }
                }
                // After the name's closing zero come QTYPE, written as 0 followed by the low byte
                // of questionType, and QCLASS 1 (IN).
                packet.r((byte)0);
                packet.r((byte)0);
                packet.r((byte)questionType);
                packet.r((byte)0);
                packet.r((byte)1);
                // The id moves on only after the packet is built and stays within 15 bits, so
                // 32767 wraps to 0 for the next query.
                this.P++;
                this.P &= 32767;
                ((RdS)this).O();
                ((RdS)this.tcpConnection).O();
                this.SendPacket(packet.D());
                // The method waits for a reply only when H() is positive. It loops on tK() until
                // cW has set gss, which cW does first, and has cleared l.
                if (((RdS)this).H() > 0)
                {
                    while ((this.gss.Length == 0) || this.l)
                    {
                        this.tK();
                    }
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Per-record callback on the API path. The section text "answer", "authority" or
        /// "additional" picks list 0, 1 or 2, and any other text goes to the additional list. The
        /// Rvu is built from fields, recordLength, name, ttl and recordType.
        /// </summary>
        public void e(String name, int recordType, int ttl, int recordLength, String section, String data, String extra, ArrayList fields)
        {
            int sectionIndex = 2;
            if (TextByteUtil.Be("additional", section))
            {
                sectionIndex = 2;
            }
            else if (TextByteUtil.Be("authority", section))
            {
                sectionIndex = 1;
            }
            else if (TextByteUtil.Be("answer", section))
            {
                sectionIndex = 0;
            }
            ListAddProxy.R<object, ArrayList>(this.recordLists[sectionIndex], new Rvu(fields, recordLength, name, ttl, recordType), 126, 29);
        }

        /// <summary>
        /// TCP sends through the channel G that Reset wrapped around the TCP connection, while UDP
        /// sends through N(packet). base.e must already hold the path chosen by g(address) or cW.
        /// </summary>
        private void SendPacket(byte[] packet)
        {
            if (base.e)
            {
                this.G.T(packet);
            }
            else
            {
                this.N(packet);
            }
        }

        /// <summary>
        /// Public entry for a query. base.e is recalculated on every call, so only mode 2 starts on
        /// TCP, and mode 0 starts on UDP until cW switches it.
        /// </summary>
        public void g(String address)
        {
            base.e = false;
            if (this.connectionMode == 2)
            {
                base.e = true;
            }
            this.RunQuery(address);
        }

        /// <summary>
        /// Builds the reverse-lookup name. It first treats the address as four dotted decimal parts
        /// under in-addr.arpa and, if that fails, as colon-separated groups under ip6.arpa. If both
        /// attempts leave nothing, it throws code gsx (225) with the address in the message.
        /// </summary>
        private String ReverseAddress(String address)
        {
            Asn1Codec.StringTokenizer parts = new Asn1Codec.StringTokenizer(address, ".");
            String result = "";
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    int octet = TextByteUtil.Z(parts.NextToken());
                    result = StringConcatProxy.K<object, object, object>(octet, ".", result, 'ͥ', 821);
                }
                result = TwoPartConcatProxy.B<string, string>(result, "in-addr.arpa", 'ϓ', 963);
            }
            catch (Exception)
            {
                result = "";
            }
            if (aR.h<string>(result, 'ɿ', 'Ț') == 0)
            {
                String[] groups = (String[])TextByteUtil.g(address, ":", true, true);
                try
                {
                    // Non-empty groups are counted so that an empty group in the middle, as
                    // produced by "::", can stand for the 8 - filledGroups groups it replaces.
                    // Each of those adds four zero nibbles.
                    int filledGroups = 0;
                    for (int i = 0; i < groups.Length; i++)
                    {
                        if (aR.h<string>(groups[i], 'Ķ', 'œ') > 0)
                        {
                            filledGroups++;
                        }
                    }
                    for (int i = 0; i < groups.Length; i++)
                    {
                        String group = groups[i];
                        if (aR.h<string>(group, 'ʿ', '˚') == 0)
                        {
                            // An empty first or last group, as from a leading or trailing "::",
                            // adds nothing by itself.
                            if ((i != 0) && (i < groups.Length - 1))
                            {
                                for (int j = 0; j < 8 - filledGroups; j++)
                                {
                                    result = TwoPartConcatProxy.B<string, string>("0.0.0.0.", result, 'Ο', 911);
                                }
                            }
                        }
                        else
                        {
                            // Each group is padded to four hex digits with "0." entries, then its
                            // digits are added one per label in front of the result. The finished
                            // name therefore lists the nibbles from last to first: group db8
                            // contributes 8.b.d.0.
                            for (int j = 4 - aR.h<string>(group, 'ɱ', 'Ȕ'); j > 0; j--)
                            {
                                result = TwoPartConcatProxy.B<string, string>("0.", result, '\u0083', 147);
                            }
                            for (int j = 0; j < aR.h<string>(group, '÷', '\u0092'); j++)
                            {
                                result = StringConcatProxy.K<object, object, object>(RBg.m<string>(group, j, 'Ƶ', 'ƹ'), ".", result, 'ɩ', 569);
                            }
                        }
                    }
                    result = TwoPartConcatProxy.B<string, string>(result, "ip6.arpa", 'ϟ', 975);
                }
                catch (Exception)
                {
                    result = "";
                }
            }
            if (result.Length == 0)
            {
                throw new CodedException(gsx, "Could not parse address <" + address + ">.");
            }
            return result;
        }

        /// <summary>
        /// Handles one reply message by filling statusCode, gss and the record lists and then
        /// notifying the owner. gss is set to "OK" before anything else, which ends RunQuery's wait
        /// even when a reply shorter than the 12-byte header is dropped by the check below.
        /// </summary>
        public override void cW(byte[] response, String host, int port)
        {
            try
            {
                this.gss = "OK";
                ByteArrayBuilder questionName = new ByteArrayBuilder();
                int offset = 0;
                if (response.Length < 12)
                {
                    return;
                }
                this.Log("Got answer:").Log("\r\n");
                this.Log("\tHEADER:").Log("\r\n");
                // Header fields are 16-bit big-endian; for example, bytes 0x12 0x34 give 18*256+52
                // = 4660.
                int id = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                int flags = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                // AA is bit 10 and the rcode is the low four bits of the flags word; for example,
                // flags 0x8183 give rcode 3.
                int authoritative = (flags & 1024) >> 10;
                this.statusCode = flags & 15;
                // Only in mode 0 does the TC bit (512) decide the transport, and so whether the
                // finally block retries the query over TCP.
                if (this.connectionMode == 0)
                {
                    if ((flags & 512) != 0)
                    {
                        base.e = true;
                    }
                    else
                    {
                        base.e = false;
                    }
                }
                // The opcode is bits 11 to 14 of the flags.
                this.Log("\t\topcode = ").Log(OpcodeToString((flags & 30720) >> 11));
                this.Log(", id = ").Log(ConcatProxy.K<object, object>("", id, 'Ɛ', 'ǯ'));
                this.Log(", rcode = ").Log(ResponseCodeToString(this.statusCode)).Log("\r\n");
                this.Log("\t\theader flags: ").Log(HeaderFlagsToString(flags)).Log("\r\n");
                int questionCount = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                int answerCount = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                int authorityCount = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                int additionalCount = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                this.Log("\t\tquestions = ").Log(ConcatProxy.K<object, object>("", questionCount, 'Ȇ', 'ɹ'));
                this.Log(", answers = ").Log(ConcatProxy.K<object, object>("", answerCount, 'ʢ', '˝'));
                this.Log(", authority records = ").Log(ConcatProxy.K<object, object>("", authorityCount, 'Ƞ', 'ɟ'));
                this.Log(", additional = ").Log(ConcatProxy.K<object, object>("", additionalCount, '͔', '̫')).Log("\r\n").Log("\r\n");
                this.responseBuffer.N(response, response.Length);
                // Questions are read only to move offset forward and for the log, and a truncated
                // question stops the loop. questionName keeps the last name read, which is later
                // passed to L; ReadName calls y() on it before each new name.
                for (int i = 0; i < questionCount; i++)
                {
                    offset = this.ReadName(this.responseBuffer, offset, questionName);
                    if (offset + 4 > response.Length)
                    {
                        break;
                    }
                    int questionType = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    int questionClass = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    if (i == 0)
                    {
                        this.Log("\tQUESTIONS:").Log("\r\n");
                    }
                    this.Log("\t\t").Log(questionName.f()).Log(", type = ").Log(TypeToString(questionType));
                    this.Log(", class = ").Log(ClassToString(questionClass)).Log("\r\n");
                }
                // A non-zero rcode replaces "OK" with its name.
                if (this.statusCode != 0)
                {
                    this.gss = ResponseCodeToString(this.statusCode);
                }
                // With no answer or authority records, status becomes 100 even when the rcode was
                // an error. For example, rcode 3 with zero answers ends as 100 and "No records
                // were found."
                if ((answerCount + authorityCount) == 0)
                {
                    this.statusCode = 100;
                    this.gss = "No records were found.";
                }
                int section = 0;
                // Records are numbered across all three sections and filed by position. With 2
                // answers and 1 authority record, i values 0 and 1 go to list 0, i value 2 goes to
                // list 1, and the rest go to list 2. At most 256 records are read.
                for (int i = 0; i < (answerCount + authorityCount + additionalCount); i++)
                {
                    if (i >= ByteBase)
                    {
                        break;
                    }
                    ByteArrayBuilder recordName = new ByteArrayBuilder();
                    offset = this.ReadName(this.responseBuffer, offset, recordName);
                    // Each record needs 10 fixed bytes after its name (type, class, TTL and data
                    // length), and its data length must fit in what remains. Otherwise parsing
                    // stops, and the records already filed are kept.
                    if (offset + 10 > response.Length)
                    {
                        break;
                    }
                    int recordType = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    long recordClass = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    // The TTL is four bytes, big-endian; for example, 00 00 0E 10 gives 3600.
                    int ttl = (response[offset++] & 255) * ByteBase * ByteBase * ByteBase + (response[offset++] & 255) * ByteBase * ByteBase + (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    int length = (response[offset++] & 255) * ByteBase + (response[offset++] & 255);
                    if (length > response.Length - offset)
                    {
                        break;
                    }
                    if (i < answerCount)
                    {
                        section = 0;
                    }
                    else if (i < (answerCount + authorityCount))
                    {
                        section = 1;
                    }
                    else if (i < (answerCount + authorityCount + additionalCount))
                    {
                        section = 2;
                    }
                    // The Rvu receives the whole reply plus the offset and length of its data, and
                    // offset then skips past that data to the next record.
                    ListAddProxy.R<object, ArrayList>(this.recordLists[section], new Rvu(response, offset, length, recordName.f(), ttl, recordType), 590, 557);
                    offset += length;
                }
                // Section headings and records are logged only when state.I is on, and empty
                // sections are skipped.
                for (int i = 0; (i < 3) && this.state.I; i++)
                {
                    if (this.recordLists[i].v() <= 0)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        this.Log("\tANSWERS:").Log("\r\n");
                    }
                    else if (i == 1)
                    {
                        this.Log("\tAUTHORITY RECORDS:").Log("\r\n");
                    }
                    else if (i == 2)
                    {
                        this.Log("\tADDITIONAL RECORDS:").Log("\r\n");
                    }
                    for (int j = 0; j < this.recordLists[i].v(); j++)
                    {
                        this.LogRecord((Rvu)this.recordLists[i].r(j));
                    }
                }
                // l stays true while the owner callback runs, so a RunQuery started in the
                // meantime waits in its loop. The finally block clears l.
                this.l = true;
                this.L(id, questionName.f(), this.statusCode, this.gss, (authoritative != 0));
            }
            finally
            {
                // If ggi is positive and gss passes this check, the connection is stopped, and a
                // CodedException from stopping it is ignored.
                if ((this.ggi > 0) && (aR.h<string>(this.gss, '´', 'Ñ') > 0))
                {
                    try
                    {
                        this.StopConnection();
                    }
                    catch (CodedException)
                    {
                    }
                }
                this.l = false;
                // Mode 0 after a truncated reply: base.e is now true, so the stored name is
                // queried again over TCP. A CodedException from that retry goes to dl instead of
                // escaping.
                if ((this.connectionMode == 0) && base.e)
                {
                    try
                    {
                        this.RunQuery(this.state.r);
                    }
                    catch (CodedException ex)
                    {
                        this.dl(ex);
                    }
                }
                HashtableProxy.S(((ComponentCore)this).A);
            }
        }

        /// <summary>
        /// Resets name with y() and returns the offset just after the name where it sits in the
        /// message, not where any pointer led.
        /// </summary>
        private int ReadName(ByteArrayBuilder buffer, int offset, ByteArrayBuilder name)
        {
            name.y();
            int next = this.ReadLabels(buffer, offset, name);
            return next;
        }

        /// <summary>
        /// Decodes a possibly compressed name. Plain labels are joined with '.', a zero byte ends
        /// the name, and a byte with either of its top two bits set starts a two-byte pointer. For
        /// example, if offset 40 holds 03 'w' 'w' 'w' C0 0C, it reads www, follows the pointer to
        /// 12, appends the labels found there, and returns 46.
        /// </summary>
        private int ReadLabels(ByteArrayBuilder buffer, int offset, ByteArrayBuilder name)
        {
            byte[] data = buffer.D();
            int end = Math.Min(buffer.X(), data.Length);
            int next = -1;
            int limit = offset;
            while (true)
            {
                // If reading runs past the data, the method returns the saved position after the
                // first pointer, or X() of the buffer when no pointer has been seen, so the
                // caller's next length check fails.
                if ((offset < 0) || (offset >= end))
                {
                    return (next < 0) ? buffer.X() : next;
                }
                if (data[offset] == 0)
                {
                    return (next < 0) ? offset + 1 : next;
                }
                if ((data[offset] & 192) != 0)
                {
                    if (offset + 1 >= end)
                    {
                        return (next < 0) ? buffer.X() : next;
                    }
                    // The pointer target is the low 6 bits of the first byte times 256 plus the
                    // second byte. Only the first pointer sets next, because the name ends there
                    // in the message.
                    int pointer = ByteBase * (data[offset] & 63) + (data[offset + 1] & 255);
                    if (next < 0)
                    {
                        next = offset + 2;
                    }
                    // Each pointer must point strictly before the previous target and the name's
                    // own start (limit). Every jump therefore moves backward, and a looping chain
                    // stops here with the text read so far.
                    if (pointer >= limit)
                    {
                        return next;
                    }
                    limit = pointer;
                    offset = pointer;
                    continue;
                }
                int labelLength = data[offset] & 255;
                // A label that would run past the end stops decoding in the same way.
                if (offset + 1 + labelLength > end)
                {
                    return (next < 0) ? buffer.X() : next;
                }
                // A dot goes only between labels, so the result has no leading or trailing dot.
                if (name.X() > 0)
                {
                    name.r((byte)46);
                }
                name.B(data, offset + 1, offset + 1 + labelLength);
                offset = offset + 1 + labelLength;
            }
        }

        /// <summary>
        /// Passes the reply id, the last question name, the status (an rcode or 100), the message
        /// and the AA flag to the owner's lq. Nothing happens if there is no owner.
        /// </summary>
        public void L(int id, String name, int code, String message, bool authoritative)
        {
            if (this.owner != null)
            {
                this.owner.lq(id, name, code, message, authoritative);
            }
        }

        /// <summary>
        /// Forwards the code and message to the owner's kb when an owner is set.
        /// </summary>
        public override void YI(int code, String message)
        {
            if (this.owner != null)
            {
                this.owner.kb(code, message);
            }
        }

        /// <summary>
        /// Handles three named settings and passes any other setting to the base class. When
        /// setting.a() is true, the current value is returned as text (the log buffer's B() for
        /// DNSProtocolLog). Otherwise the new value is stored and "" is returned.
        /// </summary>
        protected internal override String dx(RTZ setting)
        {
            if (setting.y("DNSProtocolLog"))
            {
                if (setting.a())
                {
                    return this.state.n.B();
                }
                this.state.I = setting.B();
            }
            else if (setting.y("ConnectionMode"))
            {
                if (setting.a())
                {
                    return ConcatProxy.K<object, object>("", this.connectionMode, 'r', '\r');
                }
                this.connectionMode = setting.yx();
            }
            else if (setting.y("UseDNSAPIDLL"))
            {
                if (setting.a())
                {
                    return ConcatProxy.K<object, object>("", this.useDnsApi, 'ȳ', 'Ɍ');
                }
                this.useDnsApi = setting.B();
            }
            else
            {
                return base.dx(setting);
            }
            return "";
        }

        /// <summary>
        /// Appends text to the log buffer only while logging is on, and returns this so that calls
        /// can be chained.
        /// </summary>
        private RvC Log(String text)
        {
            if (this.state.I)
            {
                this.state.n.Fz(text);
            }
            return this;
        }

        /// <summary>
        /// Writes one record as its i() text, type and TTL, followed by one line per field. O(i)
        /// selects each field before g() and u() are read.
        /// </summary>
        private RvC LogRecord(Rvu record)
        {
            this.Log("\t->\t").Log(record.i()).Log("\r\n");
            this.Log("\t\ttype\t= ").Log(TwoPartConcatProxy.B<string, string>("", record.B(), 'S', 67)).Log("\r\n");
            this.Log("\t\tttl\t= ").Log(ConcatProxy.K<object, object>("", record.K(), '¿', 'À')).Log("\r\n");
            for (int i = 0; i < record.D(); i++)
            {
                record.O(i);
                this.Log("\t\t").Log(record.g()).Log("\t= ");
                this.Log(record.u()).Log("\r\n");
            }
            return this;
        }

        /// <summary>
        /// Only opcodes 0 to 2 have names; every other value gives UNKNOWN.
        /// </summary>
        private static String OpcodeToString(int opcode)
        {
            switch (opcode)
            {
                case 0:
                    return "QUERY";
                case 1:
                    return "IQUERY";
                case 2:
                    return "STATUS";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Maps rcodes 0 to 5 to text. The other values, including the 100 used in this class, give
        /// "Unknown Error".
        /// </summary>
        private static String ResponseCodeToString(int code)
        {
            switch (code)
            {
                case 0:
                    return "No error";
                case 1:
                    return "Format error";
                case 2:
                    return "Server failure";
                case 3:
                    return "Name error";
                case 4:
                    return "Not implemented";
                case 5:
                    return "Refused";
                default:
                    return "Unknown Error";
            }
        }

        /// <summary>
        /// Describes flag bits 32768, 1024, 512, 256 and 128 as text ending in a period. Opcode and
        /// rcode bits do not appear in it.
        /// </summary>
        private static String HeaderFlagsToString(int flags)
        {
            String text = (flags & 32768) != 0 ? "query" : "response";
            if ((flags & 1024) != 0)
            {
                text = TwoPartConcatProxy.B<string, string>(text, ", authoritative answer", 'Ǡ', 496);
            }
            if ((flags & 512) != 0)
            {
                text = TwoPartConcatProxy.B<string, string>(text, ", truncated cation", ' ', 48);
            }
            if ((flags & ByteBase) != 0)
            {
                text = TwoPartConcatProxy.B<string, string>(text, ", recursion desired", 'ȶ', 550);
            }
            if ((flags & 128) != 0)
            {
                text = TwoPartConcatProxy.B<string, string>(text, ", recursion available", 'Ϟ', 974);
            }
            return text + ".";
        }

        /// <summary>
        /// Maps DNS record type numbers to their mnemonics. Any number not listed, such as 0 or 41,
        /// gives UNKNOWN.
        /// </summary>
        private static String TypeToString(int type)
        {
            switch (type)
            {
                case 1:
                    return "A";
                case 2:
                    return "NS";
                case 3:
                    return "MD";
                case 4:
                    return "MF";
                case 5:
                    return "CNAME";
                case 6:
                    return "SOA";
                case 7:
                    return "MB";
                case 8:
                    return "MG";
                case 9:
                    return "MR";
                case 10:
                    return "NULL";
                case 11:
                    return "WKS";
                case 12:
                    return "PTR";
                case 13:
                    return "HINFO";
                case 14:
                    return "MINFO";
                case 15:
                    return "MX";
                case 16:
                    return "TXT";
                case 17:
                    return "RP";
                case 18:
                    return "AFSDB";
                case 19:
                    return "X25";
                case 20:
                    return "ISDN";
                case 21:
                    return "RT";
                case 28:
                    return "AAAA";
                case 33:
                    return "SRV";
                case 35:
                    return "NAPTR";
                case 37:
                    return "CERT";
                case 38:
                    return "A6";
                case 39:
                    return "DNAME";
                case 252:
                    return "AXFR";
                case 253:
                    return "MAILB";
                case 254:
                    return "MAILA";
                case 255:
                    return "*";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Maps class numbers 1 to 4 and 255. IN (1) is the only class this code sends.
        /// </summary>
        private static String ClassToString(int recordClass)
        {
            switch (recordClass)
            {
                case 1:
                    return "IN";
                case 2:
                    return "CS";
                case 3:
                    return "CH";
                case 4:
                    return "HS";
                case 255:
                    return "*";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Runs a loop in which each switch case picks the next step. Several steps come from fixed
        /// entries in static arrays, and step 3 writes into one of those arrays. The method returns
        /// at step 10 with either table.Columns, set at step 11, or null, set at steps 5, 8 and 9.
        /// Which one depends on key, seed and the table entries.
        /// </summary>
        internal static DataColumnCollection N<T0>(T0 table, int seed, char key) where T0 : DataTable
        {
            DataColumnCollection columns = null;
            int accumulator = 0;
            int counter = 0;
            byte[] firstTable = nYd.t;
            byte[] secondTable = MelmeTro.AppOps.GetUsers.DH;
            char[] thirdTable = npL.P;
            byte[] fourthTable = wF.y;
            int step = 1;
            while (true)
            {
                switch (step)
                {
                    case 0:
                        step = (((key ^ seed) - 39 ^ counter) == 0) ? 11 : 9;
                        break;
                    case 2:
                        step = (accumulator % 2 != 0) ? 0 : fourthTable[197] - 106;
                        break;
                    case 3:
                        counter++;
                        MelmeTro.AppOps.GetUsers.DH[29] = execmodel.SourcePath.Q[151];
                        accumulator = key * key;
                        accumulator = key + accumulator;
                        step = 2;
                        break;
                    case 4:
                        step = 0;
                        break;
                    case 5:
                    case 8:
                    case 9:
                        columns = null;
                        step = secondTable[76] - 28;
                        break;
                    case 7:
                        accumulator = key + accumulator;
                        step = 2;
                        break;
                    case 10:
                        return columns;
                    case 11:
                        columns = table.Columns;
                        step = thirdTable[250] - 31191;
                        break;
                    case 1:
                        counter = 0;
                        step = firstTable[457] - 221;
                        break;
                    default:
                        step = 1;
                        break;
                }
            }
        }
    }
}
