/*
 * Runs an NNTP client session over the base class's line-oriented connection. Public calls map to
 * an action number, and g/Execute runs one action at a time. SendCommand writes a command and
 * checks the status digit of the reply. ReceiveData then sets a mode in props.Q and keeps pumping
 * until the line callback Yk sets the mode back to ModeNone. Depending on the mode, Yk parses
 * article headers, dot-stuffed body lines, LIST/NEWGROUPS lines, XOVER lines or XPAT lines.
 * Results go into capped vectors and out to the RQv listener, and PostArticle assembles headers
 * and body for POST.
 */
using System;
using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// An NNTP session object whose state lives partly in its own fields and partly in the props
    /// record. ResetState and ClearMessage decide which of that state survives between actions.
    /// </summary>
    internal sealed class RTk : RdH
    {
        public const int o = 181;
        public const int W = 182;
        public const int hia = 183;
        public const int h = 184;
        public const int D = 185;
        public const int e = 186;
        public const int I = 187;

        /// <summary>
        /// Action numbers accepted by g/Execute. ActionNone is handled apart from the rest: it
        /// calls be() and skips the busy check.
        /// </summary>
        private const int ActionNone = 0;
        private const int ActionConnect = 1;
        private const int ActionDisconnect = 2;
        private const int ActionListGroups = 3;
        private const int ActionNewGroups = 4;
        private const int ActionOverview = 5;
        private const int ActionArticle = 6;
        private const int ActionHead = 7;
        private const int ActionBody = 8;
        private const int ActionPost = 9;
        private const int ActionClear = 10;
        private const int ActionSearch = 11;
        private const int ActionCommand = 12;
        private const int ActionGroup = 13;

        /// <summary>
        /// Value of props.Q, which tells Yk how to treat each incoming line. Every mode except
        /// ModeNone keeps ReceiveData looping.
        /// </summary>
        private const int ModeNone = 0;
        private const int ModeHeaders = 1;
        private const int ModeBodyStart = 2;
        private const int ModeBody = 3;
        private const int ModeGroupList = 4;
        private const int ModeOverview = 5;
        private const int ModeSearch = 6;

        /// <summary>
        /// NntpPort is applied through FP in the constructor and written to k again by ResetState.
        /// </summary>
        private const int NntpPort = 119;
        private const int NntpSslPort = 563;

        /// <summary>
        /// Counts complete body lines of the current article. ReceiveBodyLine compares it with the
        /// cap in props.v.
        /// </summary>
        private long lineCount;
        private string fromAddress;
        private string subject;
        private string newsgroups;
        private string otherHeaders;
        /// <summary>
        /// Body bytes of the fetched article, or the body to post. It stays null unless
        /// PrepareArticle, la or lJ creates it, and while it is null the body is not kept.
        /// </summary>
        private ByteArrayBuilder messageText;
        private string articleId;
        private string checkDate;
        private string searchHeader;
        private string searchPattern;
        /// <summary>
        /// Collects chunks of one reply line in the list modes until endOfLine arrives. It is then
        /// parsed and reset.
        /// </summary>
        private ByteArrayBuilder lineBuffer;
        /// <summary>
        /// True when the previous body chunk ended a line. A leading '.' is only treated as
        /// protocol dot-stuffing at the start of a line.
        /// </summary>
        private bool lastLineComplete;
        private string articleDate;
        private RQv listener;
        /// <summary>
        /// Kept result lists for headers, XOVER entries and groups. Their growth is bounded by
        /// headerLimit, articleInfoLimit and groupInfoLimit.
        /// </summary>
        private ObjectVector headers;
        private ObjectVector articles;
        private ObjectVector groups;

        /// <summary>
        /// -1 means keep every entry and 0 keeps none. Any other value stops adding once the list
        /// holds that many, although the listener is still told of each entry.
        /// </summary>
        private int headerLimit;
        private int articleInfoLimit;
        private int groupInfoLimit;
        private SafeContentsElement.ajc props;

        /// <summary>
        /// The defaults set here are set again by ResetState at the end. A CodedException from the
        /// dq/FP setup calls is swallowed, so construction still completes.
        /// </summary>
        public RTk(object owner, object context) : base(owner, context)
        {
            this.props = new SafeContentsElement.ajc();
            this.props.f = 0;
            We = 0;
            this.props.Q = ModeNone;
            this.props.v = 0L;
            this.props.p = 80;
            this.props.x = 0L;
            this.props.N = 0L;
            this.props.m = 0L;
            this.lineCount = 0L;
            this.fromAddress = "";
            this.props.k = "";
            this.subject = "";
            this.newsgroups = "";
            this.props.c = "";
            this.props.r = "";
            this.otherHeaders = "";
            this.props.w = "";
            this.props.j = null;
            this.messageText = null;
            this.props.b = "";
            this.props.Y = "";
            this.props.o = "";
            this.articleId = "";
            this.props.d = "";
            this.checkDate = "000101 000000";
            this.props.A = "-";
            this.searchHeader = "";
            this.searchPattern = "";
            this.props.U = "";
            this.lineBuffer = new ByteArrayBuilder();
            this.lastLineComplete = false;
            this.articleDate = "";
            this.props.T = "";
            this.listener = null;
            this.headers = new ObjectVector();
            this.articles = new ObjectVector();
            this.groups = new ObjectVector();
            this.headerLimit = -1;
            this.articleInfoLimit = -1;
            this.groupInfoLimit = -1;
            // An owner that is an RQv becomes the listener for every event forwarded below. dp can
            // replace it later.
            if (owner is RQv)
            {
                this.listener = (RQv)owner;
            }
            try
            {
                dq(5000);
                FP(NntpPort);
            }
            catch (CodedException)
            {
            }
            // ResetState also restores k to NntpPort and calls Fr and ClearMessage, which the
            // field setup above does not do.
            ResetState();
        }

        public override void bp()
        {
            ResetState();
        }

        /// <summary>
        /// Returns the object to its constructed state, covering the result lists, the limits, the
        /// credentials and the current group. The listener is kept.
        /// </summary>
        private void ResetState()
        {
            this.props.f = 0;
            We = 0;
            this.props.Q = ModeNone;
            this.props.v = 0L;
            this.props.p = 80;
            this.props.x = 0L;
            this.props.N = 0L;
            this.props.m = 0L;
            this.lineCount = 0L;
            this.fromAddress = "";
            this.props.k = "";
            this.subject = "";
            this.newsgroups = "";
            this.props.c = "";
            this.props.r = "";
            this.otherHeaders = "";
            this.props.w = "";
            this.props.j = null;
            this.messageText = null;
            this.props.b = "";
            this.props.Y = "";
            this.props.o = "";
            this.articleId = "";
            this.props.d = "";
            this.checkDate = "000101 000000";
            this.props.A = "-";
            this.searchHeader = "";
            this.searchPattern = "";
            this.props.U = "";
            this.lineBuffer = new ByteArrayBuilder();
            this.lastLineComplete = false;
            this.articleDate = "";
            this.props.T = "";
            this.headers = new ObjectVector();
            this.articles = new ObjectVector();
            this.groups = new ObjectVector();
            this.headerLimit = -1;
            this.articleInfoLimit = -1;
            this.groupInfoLimit = -1;
            this.k = NntpPort;
            Fr(ComponentCore.U);
            ClearMessage();
        }

        /// <summary>
        /// A container that is an RQv replaces the current listener before the base class receives
        /// the container.
        /// </summary>
        public override void dp(object container)
        {
            if (container is RQv)
            {
                this.listener = (RQv)container;
            }
            base.dp(container);
        }

        /// <summary>
        /// Handles four named settings. When setting.a() is true it returns the current value as a
        /// string; otherwise it stores setting.yx() and returns "". Names not matched here are
        /// handled by the base class.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            object value;
            if (setting.y("MaxHeaderLength"))
            {
                if (setting.a())
                {
                    value = ConcatProxy.K<object, object>("", Mw(), 'Ŗ', 'ĩ');
                    return (string)value;
                }
                // MaxHeaderLength is routed through KE, so negative input is stored as 0. The
                // three limits below are stored as given, including -1.
                KE(setting.yx());
            }
            else if (setting.y("ArticleInfoLimit"))
            {
                if (setting.a())
                {
                    value = ConcatProxy.K<object, object>("", articleInfoLimit, 'Ȁ', 'ɿ');
                    return (string)value;
                }
                this.articleInfoLimit = setting.yx();
            }
            else if (setting.y("GroupInfoLimit"))
            {
                if (setting.a())
                {
                    value = ConcatProxy.K<object, object>("", groupInfoLimit, 'ˋ', 'ʴ');
                    return (string)value;
                }
                this.groupInfoLimit = setting.yx();
            }
            else if (setting.y("HeaderLimit"))
            {
                if (setting.a())
                {
                    value = ConcatProxy.K<object, object>("", headerLimit, 'k', '\u0014');
                    return (string)value;
                }
                this.headerLimit = setting.yx();
            }
            else
            {
                return base.dx(setting);
            }
            return "";
        }

        /// <summary>
        /// The public verbs from here to w each just start one action through g. They therefore
        /// share the busy check and auto-connect in Execute.
        /// </summary>
        public void u()
        {
            g(ActionConnect);
        }

        public void L()
        {
            g(ActionDisconnect);
        }

        public void i()
        {
            g(ActionArticle);
        }

        public void r()
        {
            g(ActionBody);
        }

        public void Q()
        {
            g(ActionHead);
        }

        public void y()
        {
            g(ActionOverview);
        }

        public void f()
        {
            g(ActionSearch);
        }

        public void H()
        {
            g(ActionListGroups);
        }

        public void E()
        {
            g(ActionNewGroups);
        }

        public string f(string name)
        {
            return (string)RdQ.N(name);
        }

        public void a()
        {
            g(ActionPost);
        }

        public void w()
        {
            g(ActionClear);
        }

        /// <summary>
        /// After the error is reported, localOutputFile is cleared so that a failed fetch does not keep writing
        /// to the same header target.
        /// </summary>
        public void K(StreamWrapperBase error)
        {
            B(error);
            if (this.localOutputStream != null)
            {
                this.localOutputFile = "";
            }
        }

        /// <summary>
        /// Sends one command and reads status lines until it gets a final reply. Informational
        /// replies and lines with '-' after the three-digit code are skipped, a 2xx or 3xx reply
        /// returns, and anything else throws code o with the reply text.
        /// </summary>
        private void SendCommand(string command)
        {
            if (command != null)
            {
                // Commands are logged at level 0 and replies at level 1. A password is logged as
                // asterisks, so the text after AUTHINFO PASS never reaches the listener. With a
                // null command nothing is logged, and the loop still judges the reply in this.b.
                YW(0, command.StartsWith("AUTHINFO PASS ", StringComparison.OrdinalIgnoreCase) ? "AUTHINFO PASS ********" : command);
            }
            Q(command, "\r\n");
            bool failed = false;
            while (true)
            {
                YW(1, this.b);
                int length = aR.h<string>(this.b, '\u0378', '̝');
                // A '-' in the fourth position marks the line as not final, so its status digit is
                // not judged and the loop reads on.
                if (!(length > 3 && RBg.m<string>(this.b, 3, 'Ȥ', 'Ȩ') == '-'))
                {
                    if (length > 0)
                    {
                        // Example: "211 42 1 42 misc.test" returns, and "340 send article" also
                        // returns, which lets PostArticle continue. "100 help follows" keeps
                        // reading, while "480 auth required" or an empty reply throws.
                        switch (RBg.m<string>(this.b, 0, 'Ϸ', 'ϻ'))
                        {
                            case '1':
                                break;
                            case '2':
                            case '3':
                                return;
                            default:
                                failed = true;
                                break;
                        }
                    }
                    else
                    {
                        failed = true;
                    }
                }
                if (failed)
                {
                    throw new CodedException(o, RvB.J<string, string, string>("NNTP protocol error. ", this.b, ".", '̶', RdL.xi));
                }
                // Reached for informational and continuation lines; bj() is called before the next
                // reply line is examined.
                bj();
            }
        }

        /// <summary>
        /// Reads a multi-line reply after SendCommand has accepted the status line. Control stays
        /// here until Yk, on a terminating line, returns props.Q to ModeNone.
        /// </summary>
        private void ReceiveData(int mode)
        {
            // For header, group and overview reads, RXH.a is first applied to the matching list.
            // Search results are never stored in a list; they reach only the listener.
            switch (mode)
            {
                case ModeHeaders:
                    RXH.a<ArrayList>(this.headers, 590, 562);
                    break;
                case ModeGroupList:
                    RXH.a<ArrayList>(this.groups, 536, 612);
                    break;
                case ModeOverview:
                    RXH.a<ArrayList>(this.articles, 860, 800);
                    break;
            }
            // The mode is set, and the body byte counter and line buffer are reset, before the
            // loop starts. The callbacks that run inside the loop read these values.
            this.props.Q = mode;
            this.props.f = 0;
            this.lineBuffer.y();
            Fh(true);
            // The loop throws code xK with "Connection closed." when mI() turns false before the
            // terminator arrives.
            while (this.props.Q != ModeNone)
            {
                if (!mI())
                {
                    throw new CodedException(xK, "Connection closed.");
                }
                tK();
            }
            Fh(false);
        }

        /// <summary>
        /// Clears the article and post fields, the command text and giv. The credentials, current
        /// group, articleId, XOVER range, checkDate, line cap, header length and result lists are
        /// left as they are.
        /// </summary>
        private void ClearMessage()
        {
            this.props.d = "";
            this.props.U = "";
            this.searchPattern = "";
            this.searchHeader = "";
            this.props.w = "";
            this.giv = "";
            this.otherHeaders = "";
            this.props.r = "";
            this.props.c = "";
            this.newsgroups = "";
            this.subject = "";
            this.props.T = "";
            this.articleDate = "";
            this.props.k = "";
            this.fromAddress = "";
            this.props.j = null;
            this.messageText = null;
            this.lineCount = 0L;
        }

        /// <summary>
        /// Does nothing when mI() is already true. Otherwise it reads the first reply and then
        /// sends AUTHINFO USER and AUTHINFO PASS, each only when set.
        /// </summary>
        private void Connect()
        {
            if (!mI())
            {
                YW(2, "Connecting to news server.");
                v();
                try
                {
                    // A null command sends nothing to the log, so SendCommand here only checks the
                    // reply that follows v().
                    SendCommand(null);
                    if (aR.h<string>(this.props.b, 'H', '-') > 0)
                    {
                        SendCommand(TwoPartConcatProxy.B<string, string>("AUTHINFO USER ", this.props.b, 'ș', 521));
                    }
                    if (aR.h<string>(this.props.Y, 'ƛ', 'Ǿ') > 0)
                    {
                        SendCommand(TwoPartConcatProxy.B<string, string>("AUTHINFO PASS ", this.props.Y, 'Ȋ', 538));
                    }
                }
                catch (CodedException ex)
                {
                    // If any step fails, the session is torn down and errors from the teardown are
                    // ignored. The original error is rethrown so the caller sees the real cause.
                    try
                    {
                        Disconnect();
                    }
                    catch (CodedException)
                    {
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends QUIT only when mI() is true. Ft(false) sits in finally, so the connection is
        /// dropped even when QUIT's reply is rejected.
        /// </summary>
        private void Disconnect()
        {
            if (mI())
            {
                try
                {
                    YW(2, "Forcing disconnection from NNTP server.");
                    SendCommand("QUIT");
                }
                finally
                {
                    Ft(false);
                }
            }
        }

        /// <summary>
        /// Validation runs in the order From, Subject, group, so only the first missing item is
        /// reported. A non-empty Newsgroups value wins over CurrentGroup as the destination.
        /// </summary>
        private void PostArticle()
        {
            if (aR.h<string>(this.fromAddress, '\u038B', 'Ϯ') == 0)
            {
                throw new CodedException(184, "Please specify a sender (From).");
            }
            if (aR.h<string>(this.subject, 'Ǖ', 'ư') == 0)
            {
                throw new CodedException(185, "Please specify a subject (Subject).");
            }
            if (aR.h<string>(this.newsgroups, 'ȳ', 'ɖ') == 0 && aR.h<string>(this.props.o, 'Ƿ', 'ƒ') == 0)
            {
                throw new CodedException(e, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
            }
            string destination = aR.h<string>(this.newsgroups, 'Ì', '©') > 0 ? this.newsgroups : this.props.o;
            SendCommand("POST");
            Riw message = new Riw();
            // Each header line is passed with props.p, the MaxHeaderLength value, and ends in
            // CRLF. Reply-To, References and Organization are added only when set.
            message.Fz(TwoPartConcatProxy.B<string, string>(gfz.T("From: ", this.fromAddress, this.props.p), "\r\n", '/', 63));
            message.Fz(TwoPartConcatProxy.B<string, string>(gfz.T("Subject: ", this.subject, this.props.p), "\r\n", 'Κ', 906));
            message.Fz(TwoPartConcatProxy.B<string, string>(gfz.v(TwoPartConcatProxy.B<string, string>("Newsgroups: ", destination, 'ǘ', 456), this.props.p), "\r\n", 'ş', 335));
            if (aR.h<string>(gfz.r(), '\u009D', 'ø') > 0)
            {
                // A Content-Type line is added only when otherHeaders does not already start a
                // line with one. A match counts when it sits at index 0, or when the CRLF that
                // nRn.h returns plus 2 equals the match index. Example: "X-A: 1\r\nContent-Type:
                // ..." has the match at 8 and the CRLF at 6, and 6 + 2 = 8.
                int contentTypeIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(this.otherHeaders, 691, 'ʔ'), "content-type:", 300, 358);
                bool hasContentType = contentTypeIndex != -1 && (contentTypeIndex <= 0 || nRn.h<string, string>(this.otherHeaders, "\r\n", contentTypeIndex, '͎', 'ͨ') + 2 == contentTypeIndex);
                if (!hasContentType)
                {
                    message.Fz(TwoPartConcatProxy.B<string, string>(gfz.v(TwoPartConcatProxy.B<string, string>("Content-Type: text/plain; charset=", gfz.r(), '¬', 188), this.props.p), "\r\n", 'ʋ', 667));
                }
            }
            if (aR.h<string>(this.props.k, '\u0085', 'à') > 0)
            {
                message.Fz(TwoPartConcatProxy.B<string, string>(gfz.T("Reply-To: ", this.props.k, this.props.p), "\r\n", '<', 44));
            }
            if (aR.h<string>(this.props.c, 'ʷ', '˒') > 0)
            {
                message.Fz(TwoPartConcatProxy.B<string, string>(gfz.v(TwoPartConcatProxy.B<string, string>("References: ", this.props.c, 'ʹ', 868), this.props.p), "\r\n", '̑', 769));
            }
            if (aR.h<string>(this.props.r, '\u008F', 'ê') > 0)
            {
                message.Fz(TwoPartConcatProxy.B<string, string>(gfz.T("Organization: ", this.props.r, this.props.p), "\r\n", 'Ǚ', 457));
            }
            // otherHeaders is appended as given, so it must carry its own CRLF line endings.
            if (aR.h<string>(this.otherHeaders, 'ʧ', '˂') > 0)
            {
                message.Fz(this.otherHeaders);
            }
            // The blank line ends the header block before base.J receives it.
            message.Fz("\r\n");
            base.J(message.B());
            // Progress runs over the messageText length plus base.Q(). When both are zero, no body
            // is sent and no progress events are raised.
            long fileSize = base.Q();
            long total = fileSize;
            if (this.messageText != null)
            {
                total += this.messageText.X();
            }
            if (total != 0L)
            {
                gja[0].q = total;
                totalBytesTransferred = 0L;
                ds(0);
                if (this.messageText != null)
                {
                    // messageText goes out first and the content of giv after it, each with 2 as
                    // the second argument.
                    O(Rjn.r(this.messageText).D(), 2);
                }
                if (fileSize != 0L)
                {
                    g(giv, 2, 1, false);
                }
                dh(0);
            }
            N(ComponentCore.U);
            // The lone "." ends the article, and SendCommand judges the server's final acceptance
            // reply.
            SendCommand(".");
        }

        /// <summary>
        /// Builds XPAT from the header name, the range in props.U and the pattern, separated by
        /// single spaces in that order. Matches arrive through ReceiveData(ModeSearch).
        /// </summary>
        private void SearchHeaders()
        {
            string[] parts = new string[5];
            parts[0] = this.searchHeader;
            parts[1] = " ";
            parts[2] = this.props.U;
            parts[3] = " ";
            parts[4] = this.searchPattern;
            string query = (string)EkR.f(parts, '˹', 735);
            SendCommand(TwoPartConcatProxy.B<string, string>("XPAT ", query, '\u009A', 138));
        }

        /// <summary>
        /// On the standard "211 count first last group" reply, the first token is skipped, then
        /// props.m gets the count, props.x the first number and props.N the last. Example: "211 120
        /// 3000 3119 misc.test" gives m=120, x=3000, N=3119. Any failure clears the current group
        /// so a rejected name does not stay selected.
        /// </summary>
        private void SelectGroup()
        {
            try
            {
                SendCommand(TwoPartConcatProxy.B<string, string>("GROUP ", this.props.o, '\u0013', 3));
                DelimiterTokenizer reply = new DelimiterTokenizer(b, " ");
                reply.T();
                this.props.m = FFZ.t<string>(reply.T(), 180, 255);
                this.props.x = FFZ.t<string>(reply.T(), 49, 122);
                this.props.N = FFZ.t<string>(reply.T(), 929, 1002);
            }
            catch (FormatException)
            {
                // A reply that is too short or not numeric ends up here and is reported as code o.
                this.props.o = "";
                throw new CodedException(o, "NNTP protocol error.");
            }
            catch (CodedException)
            {
                this.props.o = "";
                throw;
            }
        }

        /// <summary>
        /// Clears old article data. The header text builder and messageText are created only when
        /// ((RdS)this).j is non-zero; otherwise Yk still raises events but keeps no header text or
        /// body.
        /// </summary>
        private void PrepareArticle()
        {
            ClearMessage();
            if (((RdS)this).j != 0L)
            {
                this.props.j = new Riw();
                this.messageText = new ByteArrayBuilder();
            }
        }

        /// <summary>
        /// LIST and NEWGROUPS lines give name, last, first and posting flag in that order. The
        /// posting flag is true when TextByteUtil.Be matches it against "Y".
        /// </summary>
        private void ParseGroupLine(string line)
        {
            DelimiterTokenizer fields = new DelimiterTokenizer(line, " ");
            string name = fields.T();
            string lastText = fields.T();
            string firstText = fields.T();
            bool postingAllowed = TextByteUtil.Be(fields.T(), "Y");
            long first = 0L;
            long last = 0L;
            // first is parsed before last. A bad first number leaves both at 0, while a bad last
            // number keeps the parsed first. The group is reported either way.
            try
            {
                first = FFZ.t<string>(firstText, 207, 132);
                last = FFZ.t<string>(lastText, 489, 418);
            }
            catch (FormatException)
            {
            }
            Q(name, first, last, postingAllowed);
        }

        /// <summary>
        /// XOVER lines are tab-separated: number, subject, from, date, message-id, references,
        /// bytes, lines. Whatever follows is passed on as otherFields through fields.v(). Subject
        /// and From go through gfz.i before use.
        /// </summary>
        private void ParseOverviewLine(string line)
        {
            DelimiterTokenizer fields = new DelimiterTokenizer(line, "\t");
            long number = 0L;
            long byteCount = 0L;
            long lines = 0L;
            string numberText = fields.T();
            string articleSubject = gfz.i(fields.T());
            string articleFrom = gfz.i(fields.T());
            string date = fields.T();
            string messageId = fields.T();
            string references = fields.T();
            string byteCountText = fields.T();
            string linesText = fields.T();
            // Numbers are parsed in the order number, bytes, lines. The one that fails and every
            // later one stay 0, while earlier values are kept.
            try
            {
                number = FFZ.t<string>(numberText, 511, 436);
                byteCount = FFZ.t<string>(byteCountText, 423, 492);
                lines = FFZ.t<string>(linesText, 951, 1020);
            }
            catch (FormatException)
            {
            }
            this.T(number, articleSubject, articleFrom, date, messageId, references, byteCount, lines, fields.v());
        }

        /// <summary>
        /// An XPAT result line is the article number followed by the matched header value. Any
        /// parse failure is wrapped in CodedException, so the listing loop reports it and moves on.
        /// </summary>
        private void ParseSearchLine(string line)
        {
            try
            {
                Asn1Codec.StringTokenizer parts = new Asn1Codec.StringTokenizer(line);
                long number = FFZ.t<string>(parts.NextToken(), 771, 840);
                this.g(number, parts.NextToken());
            }
            catch (Exception ex)
            {
                throw new CodedException(ex);
            }
        }

        /// <summary>
        /// Runs before every non-empty action: base.u(), then gfz.P().
        /// </summary>
        internal void tf()
        {
            base.u();
            gfz.P();
        }

        /// <summary>
        /// True while no action is running, that is, while We is 0.
        /// </summary>
        public bool tH()
        {
            return We == 0;
        }

        public void g(int action)
        {
            Execute(action);
        }

        /// <summary>
        /// Runs one action at a time. We holds the running action and is reset in the innermost
        /// finally, so a failure anywhere still leaves the object idle. A second call while We is
        /// non-zero throws code I.
        /// </summary>
        private void Execute(int action)
        {
            if (action == ActionNone)
            {
                be();
                return;
            }
            if (We != 0)
            {
                throw new CodedException(I, "Busy performing current action.");
            }
            tf();
            // Every action except Connect and Disconnect connects first when mI() is false. A
            // connect failure is thrown before We is set, and it reaches the caller instead of dl.
            if (!(mI() || action == ActionConnect || action == ActionDisconnect))
            {
                Connect();
            }
            We = action;
            try
            {
                try
                {
                    switch (action)
                    {
                        case ActionConnect:
                            Connect();
                            break;
                        case ActionDisconnect:
                            Disconnect();
                            break;
                        case ActionListGroups:
                            SendCommand("LIST");
                            ReceiveData(ModeGroupList);
                            break;
                        case ActionNewGroups:
                            SendCommand(TwoPartConcatProxy.B<string, string>("NEWGROUPS ", this.checkDate, 'r', 98));
                            ReceiveData(ModeGroupList);
                            break;
                        case ActionOverview:
                            // gfz.w receives "ISO-2022-JP" when gfz.f() returns 1, before XOVER
                            // and BODY are sent.
                            if (gfz.f() == 1)
                            {
                                gfz.w("ISO-2022-JP");
                            }
                            SendCommand(TwoPartConcatProxy.B<string, string>("XOVER ", this.props.A, 'Þ', 206));
                            ReceiveData(ModeOverview);
                            break;
                        case ActionArticle:
                            PrepareArticle();
                            SendCommand(TwoPartConcatProxy.B<string, string>("ARTICLE ", this.articleId, 'Ɯ', 396));
                            ReceiveData(ModeHeaders);
                            break;
                        case ActionHead:
                            PrepareArticle();
                            SendCommand(TwoPartConcatProxy.B<string, string>("HEAD ", this.articleId, 'ɩ', 633));
                            ReceiveData(ModeHeaders);
                            break;
                        case ActionBody:
                            PrepareArticle();
                            if (gfz.f() == 1)
                            {
                                gfz.w("ISO-2022-JP");
                            }
                            SendCommand(TwoPartConcatProxy.B<string, string>("BODY ", this.articleId, 'ȉ', 537));
                            // BODY starts straight in ModeBodyStart because its reply has no
                            // header block. ARTICLE and HEAD start in ModeHeaders.
                            ReceiveData(ModeBodyStart);
                            break;
                        case ActionClear:
                            ClearMessage();
                            break;
                        case ActionPost:
                            PostArticle();
                            break;
                        case ActionSearch:
                            SearchHeaders();
                            ReceiveData(ModeSearch);
                            break;
                        case ActionGroup:
                            SelectGroup();
                            break;
                        case ActionCommand:
                            // An empty command text sends nothing, but the action still connects
                            // and marks the object busy.
                            if (aR.h<string>(this.props.w, 'Ʃ', 'ǌ') > 0)
                            {
                                SendCommand(this.props.w);
                            }
                            break;
                    }
                }
                catch (CodedException ex)
                {
                    // A CodedException from the action is handed to dl here and is not rethrown by
                    // Execute.
                    dl(ex);
                }
            }
            finally
            {
                try
                {
                    // When gga is set, Ft(false) is called if gga.T() returns 201, and B() is
                    // called in both cases.
                    if (gga != null)
                    {
                        if (gga.T() == 201)
                        {
                            Ft(false);
                        }
                        ((ComponentCore)this).B();
                    }
                }
                finally
                {
                    We = 0;
                }
            }
        }

        public int tE()
        {
            return We;
        }

        public string ta()
        {
            return (string)mV();
        }

        public void J(string command)
        {
            try
            {
                Fk(command);
            }
            catch (CodedException ex)
            {
                throw ex;
            }
        }

        public int tw()
        {
            return mK();
        }

        public void a(int port)
        {
            try
            {
                FP(port);
            }
            catch (CodedException ex)
            {
                throw ex;
            }
        }

        public string Mj()
        {
            return this.props.b;
        }

        public void Z(string value)
        {
            this.props.b = value != null ? value : "";
        }

        public string MM()
        {
            return this.props.Y;
        }

        public void lf(string value)
        {
            this.props.Y = value != null ? value : "";
        }

        public string MP()
        {
            return this.fromAddress;
        }

        public void lK(string value)
        {
            this.fromAddress = TextByteUtil.H(value);
        }

        public string Mu()
        {
            return this.props.k;
        }

        public void lE(string value)
        {
            this.props.k = value != null ? value : "";
        }

        public string ML()
        {
            return this.subject;
        }

        public void lw(string value)
        {
            this.subject = TextByteUtil.H(value);
        }

        public string Mi()
        {
            return this.newsgroups;
        }

        public void lv(string value)
        {
            this.newsgroups = value != null ? value : "";
        }

        public string Ms()
        {
            return this.props.c;
        }

        public void lu(string value)
        {
            this.props.c = TextByteUtil.H(value);
        }

        public string Mo()
        {
            return this.props.r;
        }

        public void lQ(string value)
        {
            this.props.r = value != null ? value : "";
        }

        public string MV()
        {
            return this.otherHeaders;
        }

        public void lg(string value)
        {
            this.otherHeaders = TextByteUtil.i(value);
        }

        public string Mr()
        {
            return this.props.j == null ? "" : this.props.j.B();
        }

        public string Mn()
        {
            return this.messageText != null ? this.messageText.H() : "";
        }

        /// <summary>
        /// Replaces the header text builder with one built from value. Mr and MQ then return this
        /// text, not headers parsed from the server.
        /// </summary>
        internal void lm(string value)
        {
            this.props.j = new Riw(value);
        }

        internal string MQ()
        {
            return Mr();
        }

        internal void lJ(byte[] value)
        {
            this.messageText = new ByteArrayBuilder().J(value);
        }

        internal byte[] My()
        {
            return this.messageText == null ? ComponentCore.gfr : this.messageText.D();
        }

        /// <summary>
        /// null drops the body. Otherwise the text is turned into bytes through gfz.S, and gfz.r()
        /// is applied to the new builder.
        /// </summary>
        public void la(string value)
        {
            if (value == null)
            {
                this.messageText = null;
            }
            else
            {
                this.messageText = new ByteArrayBuilder().m(gfz.S(value));
                this.messageText.T(gfz.r());
            }
        }

        public string Mf()
        {
            return this.checkDate;
        }

        public void lZ(string value)
        {
            this.checkDate = value != null ? value : "";
        }

        public string Mb()
        {
            return this.props.o;
        }

        public void Kf(string value)
        {
            this.props.o = value != null ? value : "";
            if (aR.h<string>(value, ']', '8') > 0)
            {
                Execute(ActionGroup);
            }
        }

        public long Md()
        {
            long result;
            if (this.props.x <= long.MaxValue)
            {
                result = this.props.x;
            }
            else
            {
                result = -1L;
            }
            return result;
        }

        public long MH()
        {
            long result;
            if (this.props.N <= long.MaxValue)
            {
                result = this.props.N;
            }
            else
            {
                result = -1L;
            }
            return result;
        }

        public long ME()
        {
            long result;
            if (this.props.m <= long.MaxValue)
            {
                result = this.props.m;
            }
            else
            {
                result = -1L;
            }
            return result;
        }

        public string Ma()
        {
            return this.articleId;
        }

        public void Kl(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (StringEqualsProxy.Q<string, string>(value, this.articleId, 379, 321))
            {
                return;
            }
            this.articleId = value;
        }

        public string MG()
        {
            return this.props.A;
        }

        public void KK(string value)
        {
            this.props.A = value != null ? value : "";
        }

        public int Mw()
        {
            return this.props.p;
        }

        /// <summary>
        /// Negative lengths are stored as 0. Example: KE(-5) stores 0 and KE(72) stores 72.
        /// </summary>
        public void KE(int value)
        {
            this.props.p = value > 0 ? value : 0;
        }

        /// <summary>
        /// Setting the command runs it at once through ActionCommand. The last reply line remains
        /// in this.b.
        /// </summary>
        public void Kt(string value)
        {
            this.props.w = value != null ? value : "";
            Execute(ActionCommand);
        }

        public long Mz()
        {
            return this.props.v;
        }

        public void KR(long value)
        {
            this.props.v = value;
        }

        public string xP()
        {
            return this.searchHeader;
        }

        public void KI(string value)
        {
            this.searchHeader = value == null ? "" : value;
        }

        public string xu()
        {
            return this.searchPattern;
        }

        public void Kb(string value)
        {
            this.searchPattern = value != null ? value : "";
        }

        public string xL()
        {
            return this.props.U;
        }

        public void Kh(string value)
        {
            this.props.U = value != null ? value : "";
        }

        public string xi()
        {
            return this.articleDate;
        }

        public string xr()
        {
            return this.props.T;
        }

        public ObjectVector xQ()
        {
            return this.headers;
        }

        public int xy()
        {
            return this.headers.v();
        }

        public RLj Kp(int index)
        {
            Kx(index);
            return (RLj)this.headers.i(index);
        }

        /// <summary>
        /// Throws code 202 for any index outside 0 to count-1. Kp therefore never reads outside the
        /// headers list.
        /// </summary>
        internal void Kx(int index)
        {
            if (!(index >= 0 && index < this.headers.v()))
            {
                throw new CodedException(202, "Invalid HeaderIndex.");
            }
        }

        public ObjectVector xf()
        {
            return this.articles;
        }

        public int xH()
        {
            return this.articles.v();
        }

        public RdR Kw(int index)
        {
            Kv(index);
            return (RdR)this.articles.i(index);
        }

        /// <summary>
        /// Besides checking the range, it fills an empty slot with a blank RdR, so Kw never returns
        /// null for a valid index. KQ does the same for groups with RLT.
        /// </summary>
        internal void Kv(int index)
        {
            if (!(index >= 0 && index < this.articles.v()))
            {
                throw new CodedException(202, "Invalid ArticleInfoIndex.");
            }
            if (this.articles.i(index) == null)
            {
                this.articles.f(new RdR(), index);
            }
        }

        public ObjectVector xE()
        {
            return this.groups;
        }

        public int xa()
        {
            return this.groups.v();
        }

        public RLT Ku(int index)
        {
            KQ(index);
            return (RLT)this.groups.i(index);
        }

        internal void KQ(int index)
        {
            if (!(index >= 0 && index < this.groups.v()))
            {
                throw new CodedException(202, "Invalid GroupInfoIndex.");
            }
            if (this.groups.i(index) == null)
            {
                this.groups.f(new RLT(), index);
            }
        }

        /// <summary>
        /// Forwards text, code and description to the listener. The extra argument is dropped.
        /// </summary>
        public override void lY(string text, int code, string description, string extra)
        {
            if (this.listener != null)
            {
                this.listener.Ip(text, code, description);
            }
        }

        /// <summary>
        /// Code 0 logs a status message at level 2. Any other code raises a W error through B and
        /// does not throw.
        /// </summary>
        public override void YY(int code, string description)
        {
            if (code == 0)
            {
                YW(2, "Connected.");
            }
            else
            {
                B(new CodedException(W, "Error communicating with server."));
            }
        }

        public override void YU(int code, string description)
        {
            if (code == 0)
            {
                YW(2, "Disconnected.");
            }
            else
            {
                B(new CodedException(W, "Error communicating with server."));
            }
        }

        /// <summary>
        /// Called once for each line or partial line the connection delivers. endOfLine is false
        /// when more bytes of the same line follow. ModeNone passes data to the base class, and
        /// every other mode consumes the line here.
        /// </summary>
        public override void Yk(byte[] line, bool endOfLine)
        {
            switch (this.props.Q)
            {
                case ModeNone:
                    base.Yk(line, endOfLine);
                    break;
                case ModeHeaders:
                    if (endOfLine)
                    {
                        // The blank line after the headers switches to ModeBodyStart. For HEAD the
                        // server's "." terminator can arrive first and end the read instead.
                        if (line.Length == 0)
                        {
                            // When a header target (localOutputFile) is set, it is opened here, at the blank
                            // line, before any body data is written. A failure is reported as an
                            // error event but does not stop reading.
                            if (aR.h<string>(this.localOutputFile, '̖', 'ͳ') != 0)
                            {
                                try
                                {
                                    this.O(0L);
                                }
                                catch (CodedException ex)
                                {
                                    dl(ex);
                                    B(ex);
                                }
                            }
                            this.lastLineComplete = true;
                            this.props.Q = ModeBodyStart;
                        }
                        else if (line.Length == 1 && line[0] == 46)
                        {
                            this.props.Q = ModeNone;
                        }
                        else
                        {
                            // Only lines complete in one chunk are parsed as headers, since
                            // ModeHeaders ignores chunks with endOfLine false. props.d keeps the
                            // last name that passed the aR.h test, so a line whose name fails it
                            // is filed under the previous header.
                            string headerLine = Asn1Codec.PemEncodingHelper.DecodeAsciiText(line) as string;
                            string name = RjM.v(headerLine) as string;
                            string value = RjM.g(headerLine) as string;
                            this.E(name, value);
                            if (aR.h<string>(name, 'í', '\u0088') > 0)
                            {
                                this.props.d = name;
                            }
                            // The header text is rebuilt as "Name:" plus a space, the value and
                            // CRLF. The "Name:" part is left out for lines whose name fails the
                            // aR.h test.
                            if (this.props.j != null)
                            {
                                if (aR.h<string>(name, 'Û', '¾') > 0)
                                {
                                    this.props.j.Fz(name).Fz(":");
                                }
                                this.props.j.Fz(" ").Fz(value).Fz("\r\n");
                            }
                            // A Content-Type value goes to gfz.O, and messageText is retagged with
                            // gfz.E(). Subject, From and Reply-To values go through gfz.i before
                            // the stores below.
                            if (TextByteUtil.Be(this.props.d, "Content-Type"))
                            {
                                gfz.O(value);
                                if (this.messageText != null)
                                {
                                    this.messageText.T(gfz.E());
                                }
                            }
                            else if (TextByteUtil.Be(this.props.d, "Subject") || TextByteUtil.Be(this.props.d, "From") || TextByteUtil.Be(this.props.d, "Reply-To"))
                            {
                                value = gfz.i(value);
                            }
                            // Values are appended rather than replaced, so repeated lines of the
                            // same header build up in one field.
                            if (TextByteUtil.Be(this.props.d, "from"))
                            {
                                this.fromAddress = TwoPartConcatProxy.B<string, string>(this.fromAddress, value, '¹', 169);
                            }
                            else if (TextByteUtil.Be(this.props.d, "reply-to"))
                            {
                                this.props.k = TwoPartConcatProxy.B<string, string>(this.props.k, value, 'ɔ', 580);
                            }
                            else if (TextByteUtil.Be(this.props.d, "newsgroups"))
                            {
                                this.newsgroups = TwoPartConcatProxy.B<string, string>(this.newsgroups, value, 'Σ', 947);
                            }
                            else if (TextByteUtil.Be(this.props.d, "references"))
                            {
                                this.props.c = TwoPartConcatProxy.B<string, string>(this.props.c, value, 'ħ', 311);
                            }
                            else if (TextByteUtil.Be(this.props.d, "organization"))
                            {
                                this.props.r = TwoPartConcatProxy.B<string, string>(this.props.r, value, '̿', 815);
                            }
                            else if (TextByteUtil.Be(this.props.d, "subject"))
                            {
                                this.subject = TwoPartConcatProxy.B<string, string>(this.subject, value, 'ŋ', 347);
                            }
                            else if (TextByteUtil.Be(this.props.d, "message-id"))
                            {
                                this.props.T = TwoPartConcatProxy.B<string, string>(this.props.T, value, 'ʴ', 676);
                            }
                            else if (TextByteUtil.Be(this.props.d, "date"))
                            {
                                this.articleDate = TwoPartConcatProxy.B<string, string>(this.articleDate, value, 'ˬ', 764);
                            }
                        }
                    }
                    break;
                // Marks the start of the body. ds(1) fires once, the line count restarts and the
                // first body line counts as line-start. An empty first line is not passed to
                // ReceiveBodyLine.
                case ModeBodyStart:
                    ds(1);
                    this.props.Q = ModeBody;
                    this.lineCount = 0L;
                    this.lastLineComplete = true;
                    if (line.Length != 0)
                    {
                        ReceiveBodyLine(line, endOfLine);
                    }
                    break;
                case ModeBody:
                    ReceiveBodyLine(line, endOfLine);
                    break;
                // List modes: chunks are collected in lineBuffer. An empty collected line, or a
                // lone '.', ends the read.
                default:
                    this.lineBuffer.N(line);
                    if (this.lineBuffer.X() == 0 || this.lineBuffer.X() == 1 && this.lineBuffer.C()[0] == 46)
                    {
                        this.props.Q = ModeNone;
                    }
                    else if (endOfLine)
                    {
                        // A parse error on one line is reported through B and reading goes on. The
                        // buffer is reset after every complete line, whether or not it parsed.
                        try
                        {
                            switch (this.props.Q)
                            {
                                case ModeGroupList:
                                    ParseGroupLine(this.lineBuffer.f());
                                    break;
                                case ModeOverview:
                                    ParseOverviewLine(this.lineBuffer.f());
                                    break;
                                case ModeSearch:
                                    ParseSearchLine(this.lineBuffer.f());
                                    break;
                            }
                        }
                        catch (CodedException ex)
                        {
                            B(ex);
                        }
                        this.lineBuffer.y();
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles one body chunk in the order: dot handling, output through u, the message copy,
        /// then the progress event. A lone "." at line start ends the body and fires dh(1).
        /// </summary>
        private void ReceiveBodyLine(byte[] line, bool endOfLine)
        {
            if (this.lastLineComplete && line.Length > 0 && line[0] == 46)
            {
                if (line.Length == 1)
                {
                    base.w();
                    dh(1);
                    this.props.Q = ModeNone;
                    return;
                }
                // Dot-stuffing: a line-start ".." becomes ".", so "..foo" is stored as ".foo". A
                // chunk that continues a line keeps its leading dot.
                line = TextByteUtil.S(line, 1, line.Length - 1);
            }
            this.lastLineComplete = endOfLine;
            try
            {
                // ComponentCore.U goes with a complete line and ComponentCore.gfr with a partial
                // one. A failure here is reported, and the body is still read to its end.
                u(line, endOfLine ? ComponentCore.U : ComponentCore.gfr);
            }
            catch (CodedException ex)
            {
                dl(ex);
                B(ex);
            }
            if (endOfLine)
            {
                this.lineCount++;
            }
            if (!(this.messageText == null || this.props.v != 0L && this.lineCount > this.props.v))
            {
                this.messageText.N(line);
                if (endOfLine)
                {
                    this.messageText.m(ComponentCore.U);
                }
            }
            // The counter counts 2 extra bytes for each complete line, for the stripped CRLF.
            // Example: "abc" as a whole line adds 5, and as a partial chunk adds 3.
            this.props.f = this.props.f + (line.Length + (endOfLine ? 2 : 0));
            f(1, this.props.f, line, endOfLine);
        }

        public override void ds(int direction)
        {
            if (this.listener != null)
            {
                this.listener.Me(direction);
            }
        }

        public override void dh(int direction)
        {
            if (this.listener != null)
            {
                this.listener.Mc(direction);
            }
        }

        /// <summary>
        /// Forwards progress together with gja[direction].u(bytesTransferred). The event forwarders
        /// below all do nothing when no listener is set.
        /// </summary>
        public void f(int direction, int bytesTransferred, byte[] text, bool endOfLine)
        {
            if (this.listener != null)
            {
                this.listener.lj(direction, bytesTransferred, gja[direction].u(bytesTransferred), text, endOfLine);
            }
        }

        public override void cc(int direction, long bytesTransferred, byte[] text)
        {
            if (this.listener != null)
            {
                this.listener.lj(direction, bytesTransferred, gja[direction].u(bytesTransferred), text, false);
            }
        }

        public override void YI(int code, string description)
        {
            if (this.listener != null)
            {
                this.listener.to(code, description);
            }
        }

        /// <summary>
        /// A name for which aR.h gives a non-zero value starts a new RLj entry while the count is
        /// below headerLimit, or always when the limit is -1. Otherwise the value is handed to the
        /// last entry through Q, unless headerLimit is 0 or the count already exceeds headerLimit.
        /// The listener gets every pair either way.
        /// </summary>
        public void E(string name, string value)
        {
            if (!(aR.h<string>(name, 'Ŋ', 'į') != 0 || headerLimit == 0 || headerLimit != -1 && this.headers.v() > headerLimit))
            {
                ((RLj)this.headers.g()).Q(value);
            }
            else if (!(headerLimit != -1 && !(this.headers.v() < headerLimit)))
            {
                this.headers.u(new RLj(name, value));
            }
            if (this.listener != null)
            {
                this.listener.tp(name, value);
            }
        }

        /// <summary>
        /// Same limit rule as the other lists. Example: with groupInfoLimit 2, the third and later
        /// groups are not kept but are still sent to xA.
        /// </summary>
        public void Q(string group, long firstArticle, long lastArticle, bool canPost)
        {
            if (!(groupInfoLimit != -1 && !(this.groups.v() < groupInfoLimit)))
            {
                this.groups.u(new RLT(group, firstArticle, lastArticle, canPost));
            }
            if (this.listener != null)
            {
                this.listener.xA(group, firstArticle, lastArticle, canPost);
            }
        }

        public void T(long number, string articleSubject, string articleFrom, string date, string messageId, string references, long byteCount, long lines, string otherFields)
        {
            if (!(articleInfoLimit != -1 && !(this.articles.v() < articleInfoLimit)))
            {
                this.articles.u(new RdR(number, articleSubject, articleFrom, date, messageId, references, byteCount, lines, otherFields));
            }
            if (this.listener != null)
            {
                this.listener.e(number, articleSubject, articleFrom, date, messageId, references, byteCount, lines, otherFields);
            }
        }

        /// <summary>
        /// XPAT matches are never stored; the listener is the only place they reach.
        /// </summary>
        public void g(long number, string header)
        {
            if (this.listener != null)
            {
                this.listener.tW(number, header);
            }
        }

        /// <summary>
        /// Level 0 marks commands sent, 1 marks server replies and 2 marks status messages from
        /// this class.
        /// </summary>
        public override void YW(int level, string message)
        {
            if (this.listener != null)
            {
                this.listener.tn(level, message);
            }
        }
    }
}
