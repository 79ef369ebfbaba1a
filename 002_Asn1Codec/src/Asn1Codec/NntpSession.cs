/*
 * Runs an NNTP client conversation on top of FileTransferClient. Public methods store request
 * fields or pick a numbered action. _executeAction sends the matching command through
 * _sendCommand, and for multi-line replies _readListing sets Retained to a parse state and blocks.
 * While it waits, RaiseDataReceived consumes each incoming chunk until a lone "." line returns
 * Retained to 0. Header lines fill the headers list and per-field strings, body lines are written
 * out and optionally buffered, and LIST/XOVER lines become TransferOptions and ArticleInfo
 * entries. Every event is also forwarded to an IDateSink when the callback object implements one,
 * and state.J allows only one action at a time.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
	internal sealed partial class NntpSession : FileTransferClient
    {
        /// <summary>
        /// Error numbers exposed to callers; the throwing code below writes its numbers as literals
        /// rather than through these constants.
        /// </summary>
        public const int ProtocolErrorCode = 181;
        public const int ConnectionErrorCode = 182;
        public const int MissingSenderCode = 183;
        public const int MissingSubjectCode = 184;
        public const int MissingNewsgroupCode = 185;
        public const int BusyCode = 186;
        public const int InvalidIndexCode = 187;

        /// <summary>
        /// Action numbers passed to Run and switched on in _executeAction; 0 interrupts the running
        /// action instead of starting a command.
        /// </summary>
        private const int ActionIdle = 0;
        private const int ActionConnect = 1;
        private const int ActionDisconnect = 2;
        private const int ActionListGroups = 3;
        private const int ActionListNewGroups = 4;
        private const int ActionGroupOverview = 5;
        private const int ActionGetArticle = 6;
        private const int ActionGetHeaders = 7;
        private const int ActionGetBody = 8;
        private const int ActionPost = 9;
        private const int ActionResetHeaders = 10;
        private const int ActionSearch = 11;
        private const int ActionSendCommand = 12;
        private const int ActionSelectGroup = 13;

        /// <summary>
        /// Parse states held in Retained while a multi-line reply is read; 0 means no listing is
        /// active, so received data goes to the base class.
        /// </summary>
        private const int StateIdle = 0;
        private const int StateHeaders = 1;
        private const int StateBodyStart = 2;
        private const int StateBody = 3;
        private const int StateGroupList = 4;
        private const int StateOverview = 5;
        private const int StateSearch = 6;

        /// <summary>
        /// 119 is the registered NNTP port and 563 the NNTP-over-TLS port.
        /// </summary>
        private const int DefaultPort = 119;
        private const int SslPort = 563;

        /// <summary>
        /// Line width handed to the header encoders when posting; SetMaxHeaderLength keeps it at 0
        /// or above.
        /// </summary>
        private int maxHeaderLength;
        private long lastArticle;
        private long articleCount;
        private string currentGroup;
        private string organization;
        private string password;
        private string groupName;
        /// <summary>
        /// Argument of the NEWGROUPS command, in the "YYMMDD HHMMSS" form that the default value
        /// follows.
        /// </summary>
        private string newGroupsSince;
        private string searchValue;
        /// <summary>
        /// Collects the chunks of one listing line in states 4 to 6 until the end-of-line flag
        /// arrives, then is parsed and reset.
        /// </summary>
        private ByteBuilder lineBuffer;
        private string lastDate;
        private EntryList headers;
        private EntryList articleInfos;
        private EntryList groupInfos;
        /// <summary>
        /// Cap on stored overview entries; -1 means unlimited, and entries beyond the cap still
        /// reach the sink.
        /// </summary>
        private int articleInfoLimit;
        /// <summary>
        /// Holds the remaining session fields, shared by the fetch, post and receive paths.
        /// </summary>
        private Protocol.SessionState2 state;

        #region Constructors and Destructors

        public NntpSession(object psecurityEvents, object pbufferpool) : base(psecurityEvents, pbufferpool)
        {
            state = new Protocol.SessionState2();
            state.V = 0;
            state.J = 0;
            this.Retained = 0;
            state.u = 0L;
            maxHeaderLength = 80;
            state.k = 0L;
            lastArticle = 0L;
            articleCount = 0L;
            state.X = 0L;
            state.G = "";
            state.D = "";
            state.Q = "";
            currentGroup = "";
            state.b = "";
            organization = "";
            state.P = "";
            state.h = "";
            state.f = null;
            state.T = null;
            state.w = "";
            password = "";
            groupName = "";
            state.o = "";
            state.R = "";
            newGroupsSince = "000101 000000";
            state.M = "-";
            state.y = "";
            state.a = "";
            searchValue = "";
            lineBuffer = new ByteBuilder();
            state.N = false;
            lastDate = "";
            state.S = "";
            state.C = null;
            headers = new EntryList();
            articleInfos = new EntryList();
            groupInfos = new EntryList();
            this.Skipped = -1;
            this.articleInfoLimit = -1;
            state.i = -1;

            // The sink is captured before _initConnectionConfig runs; that reset never touches
            // state.C, so callbacks survive every later ResetState.
            if (psecurityEvents is IDateSink)
				state.C = (IDateSink)psecurityEvents;

            // Errors while sizing the input buffer or setting the port are swallowed, so
            // construction does not fail on them.
            try
			{
				SetInBufferSize(5000);
				SetRemotePort(NntpSession.DefaultPort);
			}
			catch (OpmlException)
			{
			}
			_initConnectionConfig();
		}

        /// <summary>
        /// Returns every request and result field to its default but keeps the callback sink.
        /// </summary>
        public override void ResetState()
		{
			_initConnectionConfig();
		}

		/// <summary>
		/// Gives each field its default value. The three lists are replaced with new instances
		/// rather than cleared, so an EntryList obtained earlier from GetHeaders, GetArticleInfos
		/// or GetGroupInfos keeps its old contents.
		/// </summary>
		private void _initConnectionConfig()
		{
			state.V = 0;
			state.J = 0;
			Retained = 0;
			state.u = 0L;
			maxHeaderLength = 80;
			state.k = 0L;
			lastArticle = 0L;
			articleCount = 0L;
			state.X = 0L;
			state.G = "";
			state.D = "";
			state.Q = "";
			currentGroup = "";
			state.b = "";
			organization = "";
			state.P = "";
			state.h = "";
			state.f = null;
			state.T = null;
			state.w = "";
			password = "";
			groupName = "";
			state.o = "";
			state.R = "";
			newGroupsSince = "000101 000000";
			state.M = "-";
			state.y = "";
			state.a = "";
			searchValue = "";
			lineBuffer = new ByteBuilder();
			state.N = false;
			lastDate = "";
			state.S = "";
			headers = new EntryList();
			articleInfos = new EntryList();
			groupInfos = new EntryList();
			Skipped = -1;
			articleInfoLimit = -1;
			state.i = -1;

			ExpectedCode = NntpSession.DefaultPort;
			SetSendPayload(SessionBase.CrLfBytes);
            // Also clears InputPath, so a file queued for posting is forgotten too.
            _resetArticleFields();
		}

        public override void AssignCallbacks(object psecurityEvents)
		{
			if (psecurityEvents is IDateSink)
				state.C = (IDateSink)psecurityEvents;

			base.AssignCallbacks(psecurityEvents);
		}

        #endregion

        #region Methods

        /// <summary>
        /// Handles four named settings here and passes any other name to the base class. When
        /// ac.i() is true, the current value is returned as text. Otherwise the value from ac.c()
        /// is stored and "" is returned. The three limits are stored unchecked, and -1 means
        /// unlimited in AddHeaderLine, AddGroupInfo and AddArticleInfo.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader ac)
        {
            string retVal = "";

            if (ac.r("MaxHeaderLength"))
            {
                if (ac.i())
                    retVal = string.Format("{0}", GetMaxHeaderLength());
                else
                    SetMaxHeaderLength(ac.c());
            }
            else if (ac.r("ArticleInfoLimit"))
            {
                if (ac.i())
                    retVal = string.Format("{0}", articleInfoLimit);
                else
                    articleInfoLimit = ac.c();
            }
            else if (ac.r("GroupInfoLimit"))
            {
                if (ac.i())
                    retVal = string.Format("{0}", state.i);
                else
                    this.state.i = ac.c();
            }
            else if (ac.r("HeaderLimit"))
            {
                if (ac.i())
                    retVal = string.Format("{0}", Skipped);
                else
                    this.Skipped = ac.c();
            }
            else
                retVal = base.ApplyConfigProperty(ac);
            return retVal;
        }

        public void Connect()
		{
			// Action 1 runs _logon, and only that action and action 2 skip the automatic logon in
			// _executeAction.
			this.Run(1);
		}

		public void IsRunningOnMono()
		{
			// Runs action 2: QUIT, then close the connection.
			this.Run(2);
		}

		public void IsSecurityBypassed()
		{
			// Runs action 6: ARTICLE for state.o, parsing headers and then the body.
			this.Run(6);
		}

		public void IsSslEnabled()
		{
			// Runs action 8: BODY for state.o, parsing straight into the body state.
			this.Run(8);
		}

		public void IsWindowsPlatform()
		{
			// Runs action 7: HEAD for state.o, parsing headers only.
			this.Run(7);
		}

		public void GetAuthHeader()
		{
			// Runs action 5: XOVER over state.M into articleInfos.
			this.Run(5);
		}

		public void AcquireMasterThread()
		{
			// Runs action 11: XPAT, with each result line sent only to the sink.
			this.Run(11);
		}

		public void GetSessionObject()
		{
			// Runs action 3: LIST into groupInfos.
			this.Run(3);
		}

		public void GetTls13KeyShareGroups()
		{
			// Runs action 4: NEWGROUPS since newGroupsSince into groupInfos.
			this.Run(4);
		}

		public string SetTls12SignatureAlgorithms(string pid)
        {
            // Pure delegation to DateValue.ParseAndFormatLocal; no session state is read or
            // changed.
            return DateValue.ParseAndFormatLocal(pid);
        }

        public void GetTimeout2()
		{
			// Runs action 9, which posts the article built from the stored fields.
			this.Run(9);
		}

		public void ThrowPendingErrors()
		{
		    // Runs action 10, which only clears the article fields (after the automatic logon).
		    this.Run(10);
		}

		/// <summary>
		/// A non-null stream clears OutputPath, so the blank line ending the headers does not call
		/// OpenForWriting.
		/// </summary>
		public void ApplyArticleSource(StreamAdapter m)
        {
            SetLocalStream(m);
            if (LocalStream != null)
				OutputPath = "";
		}

		/// <summary>
		/// Sends one command line and reads replies until a final one. A reply whose fourth
		/// character is '-' is a continuation. 1xx replies are informational and cause another
		/// receive. 2xx and 3xx replies return, and anything else (or an empty reply) throws 181.
		/// Examples: "211 5 1 5 misc.test" returns, "340 send article" returns, "411 no such group"
		/// throws. _logon calls it first with null, so no command status is raised before the
		/// greeting reply is checked.
		/// </summary>
		private void _sendCommand(string pcommandLine)
		{
			if (pcommandLine != null)
				OnStatus(0, pcommandLine.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ****" : pcommandLine);
			SendText(pcommandLine, "\r\n");

			while (true)
			{
				OnStatus(1, ResponseText);
				int num = ResponseText == null ? 0 : ResponseText.Length;
				// "200-text" is skipped without a code check, and the loop receives again.
				if (!(num > 3 && ResponseText[3] == '-'))
				{
					if (num <= 0)
						throw new OpmlException(181, "NNTP protocol error. " + ResponseText + ".");
					char code = ResponseText[0];
					if (code == '2' || code == '3')
						return;
					if (code != '1')
						throw new OpmlException(181, "NNTP protocol error. " + ResponseText + ".");
				}
				ReceiveUntilDone();
			}
        }

        /// <summary>
        /// Clears the list for states 1, 4 and 5, while the body (2) and XPAT (6) states leave all
        /// lists alone. It then sets the parse state and blocks until RaiseDataReceived sets
        /// Retained back to 0. A dropped connection throws instead of waiting forever.
        /// </summary>
        private void _readListing(int pc)
		{
			switch (pc)
			{
			case 1:
				TableInfoCollection.ClearList<ArrayList>(this.headers, 318, 281);
				break;
			case 4:
				TableInfoCollection.ClearList<ArrayList>(this.groupInfos, 548, 515);
				break;
			case 5:
				TableInfoCollection.ClearList<ArrayList>(this.articleInfos, 9, 46);
				break;
			}

			// Retained, the byte counter and the line buffer must be ready before reads are
			// enabled, or the first reply line would reach the wrong parser.
			this.Retained = pc;
			this.state.V = 0;
			this.lineBuffer.Reset();
			SetReadEnabled(true);
			while (this.Retained != 0)
			{
				if (!IsConnected())
					throw new OpmlException(ProxySocket.ConnectionClosedError, "Connection closed.");
				WaitUntilDeadline();
			}
			SetReadEnabled(false);
		}

		/// <summary>
		/// RaiseDataReceived appends header values onto these fields instead of assigning them, so
		/// they must be emptied before each fetch. Without this, a second ARTICLE would concatenate
		/// the old From, Subject and so on with the new ones.
		/// </summary>
		private void _resetArticleFields()
		{
			state.R = "";
			searchValue = "";
			state.a = "";
			state.y = "";
			state.h = "";
			InputPath = "";
			state.P = "";
			organization = "";
			state.b = "";
			currentGroup = "";
			state.Q = "";
			state.S = "";
			lastDate = "";
			state.D = "";
			state.G = "";
			state.f = null;
			state.T = null;
			state.X = 0L;
		}

		/// <summary>
		/// Does nothing when already connected. Otherwise it checks the greeting reply and sends
		/// AUTHINFO USER and AUTHINFO PASS each only when set. Any failure forces a disconnect,
		/// ignores errors from that, and rethrows the original exception.
		/// </summary>
		private void _logon()
		{
            if (!IsConnected())
            {
                OnStatus(2, "Connecting to news server.");
                base.GetThreadUICulture();
                try
                {
                    _sendCommand(null);
                    if (!string.IsNullOrEmpty(state.w))
                        _sendCommand("AUTHINFO USER " + state.w);
                    if (!string.IsNullOrEmpty(password))
                        _sendCommand("AUTHINFO PASS " + password);
                }
                catch (OpmlException ex)
                {
                    try
                    {
                        _forceDisconnect();
                    }
                    catch (OpmlException)
                    {
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// StartConnection(false) sits in finally, so the connection is closed even when QUIT fails
        /// or gets an error reply.
        /// </summary>
        private void _forceDisconnect()
        {
            if (IsConnected())
            {
                try
                {
                    OnStatus(2, "Forcing disconnection from NNTP server.");
                    _sendCommand("QUIT");
                }
                finally
                {
                    StartConnection(false);
                }
            }
        }

        /// <summary>
        /// Posts an article. It checks that From, Subject and a target group are set, sends POST (a
        /// non-2xx/3xx reply throws before anything else is sent), writes the header block, and
        /// then streams the buffered data and the InputPath file. It finishes with CRLF and the "."
        /// terminator, whose reply decides success.
        /// </summary>
        private void _postArticle()
        {
            string newsgroups;

            if (string.IsNullOrEmpty(state.G))
                throw new OpmlException(184, "Please specify a sender (From).");

            if (string.IsNullOrEmpty(state.Q))
                throw new OpmlException(185, "Please specify a subject (Subject).");

            if (string.IsNullOrEmpty(currentGroup) && string.IsNullOrEmpty(groupName))
                throw new OpmlException(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");

            // currentGroup wins over groupName when both are set.
            if (!string.IsNullOrEmpty(currentGroup))
				newsgroups = currentGroup;
			else
				newsgroups = groupName;
			_sendCommand("POST");

			var text = new TextBuilder2();
            // The From and Subject values go through the charset-aware encoder; Newsgroups is only
            // line-wrapped to maxHeaderLength.
            text.Append(Settings.EncodeWithCharset("From: ", state.G, maxHeaderLength) + "\r\n");
            text.Append(Settings.EncodeWithCharset("Subject: ", state.Q, maxHeaderLength) + "\r\n");
            text.Append(Settings.EncodeText("Newsgroups: " + newsgroups, maxHeaderLength) + "\r\n");

			// A Content-Type header is generated only when Settings has a charset and the check
			// against state.P below allows it.
			if (!string.IsNullOrEmpty(Settings.GetCharset()))
			{
				int num = StringIndexer.N<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(state.P, 40, 31), "content-type:", 845, 829);
				if (num == -1 || (num > 0 && XmlNamespaceDeclaration.E<string, string>(state.P, "\r\n", num, 398, 503) + 2 != num))
                    text.Append(Settings.EncodeText("Content-Type: text/plain; charset=" + Settings.GetCharset(), maxHeaderLength) + "\r\n");
            }
			if (!string.IsNullOrEmpty(state.D))
                text.Append(Settings.EncodeWithCharset("Reply-To: ", state.D, maxHeaderLength) + "\r\n");

			if (!string.IsNullOrEmpty(state.b))
                text.Append(Settings.EncodeText("References: " + state.b, maxHeaderLength) + "\r\n");

			if (!string.IsNullOrEmpty(organization))
                text.Append(Settings.EncodeWithCharset("Organization: ", organization, maxHeaderLength) + "\r\n");

			// state.P is appended verbatim after the generated headers; the CRLF that follows ends
			// the block.
			if (!string.IsNullOrEmpty(state.P))
                text.Append(state.P);

            text.Append("\r\n");
            SetTls13SupportedGroups(text.ToText());

            // l is the count from base.IsAbsoluteTimeout() that gates sending InputPath. num2 adds
            // the buffered data length to size progress; for example, 1000 plus 200 buffered bytes
            // gives 1200. When both are 0, only the headers and terminator are sent.
            long l = base.IsAbsoluteTimeout();
			long num2 = l;
			if (state.T != null)
				num2 += state.T.GetLength();
			if (num2 != 0L)
			{
				this.Segments[0].E = num2;
				BytesWritten = 0L;
				OnProgress(0);
				if (state.T != null)
					WriteWithDefault(MimeHeaderEncoder.DotStuff(state.T).ToArray(), 2);
				if (l != 0L)
                    this.SendFromPath(InputPath, 2, 1, false);
				OnFinished(0);
			}

            // CRLF then "." ends the article, and _sendCommand waits for the post result.
            this.SendRaw(SessionBase.CrLfBytes);
			_sendCommand(".");
		}

		private void _sendSearchCommand()
        {
            // Arguments follow XPAT order: header name, then searchValue, then the pattern. Empty
            // fields still leave their separating spaces.
            _sendCommand("XPAT " + state.y + " " + this.searchValue + " " + state.a);
		}

		/// <summary>
		/// Parses the GROUP reply "code count first last name", skipping the code. For example,
		/// "211 1234 3000234 3002322 misc.test" gives articleCount 1234, state.k 3000234 and
		/// lastArticle 3002322. Any failure clears groupName so it never names a group that was not
		/// selected.
		/// </summary>
		private void _selectGroup()
		{
			try
			{
				_sendCommand("GROUP " + groupName);
				var text = new SegmentReader(ResponseText, " ");
				text.ReadNextSegment();
				articleCount = EvdeFen.Functions.TOSTRING.ParseLong<string>(text.ReadNextSegment(), 73, 'L');
				state.k = EvdeFen.Functions.TOSTRING.ParseLong<string>(text.ReadNextSegment(), 345, 'Ŝ');
				lastArticle = EvdeFen.Functions.TOSTRING.ParseLong<string>(text.ReadNextSegment(), 340, 'ő');
			}
			catch (FormatException)
			{
				groupName = "";
				throw new OpmlException(181, "NNTP protocol error.");
			}
			catch (OpmlException)
			{
				groupName = "";
				throw;
			}
		}

		/// <summary>
		/// Buffers for the raw header text (state.f) and the body bytes (state.T) exist only when
		/// DeadlineTicks is non-zero. Otherwise GetMessageText and GetEncodedData return "".
		/// </summary>
		private void _prepareArticleFetch()
		{
			_resetArticleFields();
			if (DeadlineTicks != 0L)
			{
                state.f = new TextBuilder2();
                state.T = new ByteBuilder();
            }
		}

		/// <summary>
		/// Parses a LIST/NEWGROUPS line "name high low flag"; the high mark comes before the low
		/// mark. "misc.test 3002322 3000234 y" gives low 3000234, high 3002322 and permission true;
		/// any flag other than y or Y gives false.
		/// </summary>
		private void _handleGroupLine(string line)
		{
			var aid = new SegmentReader(line, " ");

            string group = aid.ReadNextSegment();
            string high1 = aid.ReadNextSegment();
            string low1 = aid.ReadNextSegment();
            bool newsgroupPermissions = string.Equals(aid.ReadNextSegment(), "y", StringComparison.OrdinalIgnoreCase);

			long low = 0L;
			long high = 0L;
			// If low fails to parse, both numbers stay 0; if only high fails, low keeps its value.
			try
			{
                low = EvdeFen.Functions.TOSTRING.ParseLong<string>(low1, 36, '!');
				high = EvdeFen.Functions.TOSTRING.ParseLong<string>(high1, 947, 'ζ');
			}
			catch (FormatException)
			{
			}
            AddGroupInfo(group, low, high, newsgroupPermissions);
        }

        /// <summary>
        /// Parses a tab-separated XOVER line: number, subject, from, date, message-id, references,
        /// byte count, line count, then any further fields, passed as one remaining string. Subject
        /// and From are header-decoded. A bad number leaves it and every later number at 0.
        /// </summary>
        private void _handleOverviewLine(string linea)
        {
            var szArr = new SegmentReader(linea, "\t");

            long article1 = 0L;
			long bytes = 0L;
			long num2 = 0L;
			string to = szArr.ReadNextSegment();
			string subject = Settings.DecodeHeader(szArr.ReadNextSegment());
            string from = Settings.DecodeHeader(szArr.ReadNextSegment());
            string date = szArr.ReadNextSegment();
            string id = szArr.ReadNextSegment();
            string references = szArr.ReadNextSegment();
            string to_bytes = szArr.ReadNextSegment();
            string to_lines = szArr.ReadNextSegment();
			try
			{
                article1 = EvdeFen.Functions.TOSTRING.ParseLong<string>(to, 49, '4');
                bytes = EvdeFen.Functions.TOSTRING.ParseLong<string>(to_bytes, 36, '!');
                num2 = EvdeFen.Functions.TOSTRING.ParseLong<string>(to_lines, 856, '͝');
			}
			catch (FormatException)
			{
			}
			this.AddArticleInfo(article1, subject, from, date, id, references, bytes, num2, szArr.ReadRemainingText());
		}

        /// <summary>
        /// Parses one XPAT result line (state 6) as a number and one more token, and only notifies
        /// the sink; nothing is stored. Any failure is wrapped as OpmlException, which
        /// RaiseDataReceived reports while the listing continues.
        /// </summary>
        private void _handleGroupListing(string line)
		{
            try
            {
                StringTokenizer xSN = new StringTokenizer(line);
                long count = EvdeFen.Functions.TOSTRING.ParseLong<string>(xSN.NextToken(), 596, 'ɑ');
                this.NotifyGroupCount(count, xSN.NextToken());
            }
            catch (Exception ex)
            {
                throw new OpmlException(ex);
            }
        }

        #endregion

        #region Overridden Public Methods

        /// <summary>
        /// Runs at the start of each action so pending base errors surface and the charset state
        /// from the last action is reset.
        /// </summary>
        internal void ReleaseConnection()
        {
            base.ThrowPendingErrors();
            Settings.Reset();
        }

        public bool IsIdle5()
		{
			return state.J == 0;
		}

		public void Run(int act)
		{
			_executeAction(act);
		}

        /// <summary>
        /// Action 0 raises an interrupt and skips the busy check, so it can stop a running action.
        /// Every other action throws when one is running and logs on first unless it is 1 or 2;
        /// logon happens before state.J is set, so its failure leaves the session idle. Errors in
        /// the switch are stored with SetError. In finally, the stored error is rethrown, and code
        /// 201 first closes the connection. state.J returns to 0 in every case.
        /// </summary>
        private void _executeAction(int action)
		{
            if (action == 0)
            {
                RaiseInterrupted();
                return;
            }

            if (state.J != 0)
                throw new OpmlException(187, "Busy performing current action.");
            ReleaseConnection();
            if (!IsConnected() && action != 1 && action != 2)
                _logon();
            state.J = action;
            try
            {
                try
                {
                    switch (action)
                    {
                        case 1:
                            _logon();
                            break;
                        case 2:
                            _forceDisconnect();
                            break;
                        case 3:
                            _sendCommand("LIST");
                            _readListing(4);
                            break;
                        case 4:
                            _sendCommand("NEWGROUPS " + newGroupsSince);
                            _readListing(4);
                            break;
                        case 5:
                            // Only mode 1 forces the ISO-2022-JP charset for the decoded overview
                            // or body.
                            if (Settings.GetMode() == 1)
                                Settings.SetValue("ISO-2022-JP");
                            _sendCommand("XOVER " + state.M);
                            _readListing(5);
                            break;
                        case 6:
                            _prepareArticleFetch();
                            _sendCommand("ARTICLE " + state.o);
                            _readListing(1);
                            break;
                        case 7:
                            _prepareArticleFetch();
                            _sendCommand("HEAD " + state.o);
                            _readListing(1);
                            break;
                        case 8:
                            _prepareArticleFetch();
                            if (Settings.GetMode() == 1)
                                Settings.SetValue("ISO-2022-JP");
                            _sendCommand("BODY " + state.o);
                            _readListing(2);
                            break;
                        case 10:
                            _resetArticleFields();
                            break;
                        case 9:
                            _postArticle();
                            break;
                        case 11:
                            _sendSearchCommand();
                            _readListing(6);
                            break;
                        case 13:
                            _selectGroup();
                            break;
                        case 12:
                            // An empty raw command sends nothing, though logon has already
                            // happened.
                            if (!string.IsNullOrEmpty(state.h))
                                _sendCommand(state.h);
                            break;
                    }
                }
                catch (OpmlException ex)
                {
                    SetError(ex);
                }
            }
            finally
            {
                try
                {
                    if (PendingError != null)
                    {
                        if (PendingError.GetCode() == 201)
                            StartConnection(false);
                        ((SessionBase)this).ThrowPendingErrors();
                    }
                }
                finally
                {
                    state.J = 0;
                }
            }
        }

        public int GetCurrentAction()
		{
			return state.J;
		}

		/// <summary>
		/// Returns the remote host, not groupName; GetGroupNameValue returns the group.
		/// </summary>
		public string GetGroupName()
		{
			return GetRemoteHost();
		}

		/// <summary>
		/// Sets the remote host; nothing is sent.
		/// </summary>
		public void SendRawCommand(string x)
		{
			try
            {
                SetRemoteHost(x);
            }
			catch (OpmlException ex)
			{
                throw ex;
            }
		}

		/// <summary>
		/// Returns the remote port, not a server reply code.
		/// </summary>
		public int GetResponseCode()
		{
			return GetRemotePort();
		}

		/// <summary>
		/// Sets the remote port; nothing is sent.
		/// </summary>
		public void RunRaw(int SD)
		{
			try
            {
                SetRemotePort(SD);
            }
            catch (OpmlException ex)
            {
                throw ex;
            }
        }

		public string GetUserName()
		{
			return state.w;
		}

		public void SetRecordFile(string S)
		{
			state.w = S ?? "";
		}

		public string GetPassword()
		{
			return password;
		}

		public void ParseInteger(string S)
		{
			password = S ?? "";
		}

		public string GetFrom()
		{
			return state.G;
		}

		public void ToCharSequence(string S)
		{
			state.G = BufferHelper.U(S);
		}

		public string GetReplyTo()
		{
			return state.D;
		}

		public void SetReplyTo(string S)
		{
			state.D = S ?? "";
		}

		public string GetSubject()
		{
			return state.Q;
		}

		public void SetSubject(string S)
		{
			state.Q = BufferHelper.U(S);
		}

		public string GetCurrentGroup()
		{
			return currentGroup;
		}

		public void SetCurrentGroup(string S)
		{
			currentGroup = S ?? "";
		}

		public string GetReferences()
		{
			return state.b;
		}

		public void SetReferences(string S)
		{
            state.b = BufferHelper.U(S);
		}

		public string GetOrganization()
		{
			return organization;
		}

		public void SetOrganization(string S)
		{
			organization = S ?? "";
		}

		public string GetBodyText()
		{
			return state.P;
		}

		public void SetBodyText(string S)
		{
			state.P = PemEncodingHelper.TrimTrailingNewlines(S);
		}

		/// <summary>
		/// Holds the raw header lines of the last fetch, as "Name: value" plus CRLF, with
		/// continuation lines starting with a space.
		/// </summary>
		public string GetMessageText()
		{
			return state.f == null ? "" : state.f.ToText();
		}

		public string GetEncodedData()
		{
			return state.T != null ? state.T.ToText() : "";
		}

		internal void SetMessageText(string S)
		{
			state.f = new TextBuilder2(S);
        }

		internal string GetMessageSource()
		{
			return GetMessageText();
		}

		internal void SetEncodedData(byte[] S)
		{
            state.T = new ByteBuilder().Assign(S);
		}

		internal byte[] GetBytes()
		{
			return state.T == null ? SessionBase.EmptyBytes : state.T.ToArray();
		}

		/// <summary>
		/// null drops the buffered data. Otherwise the text is converted with Settings.TextToBytes
		/// and tagged with the current charset.
		/// </summary>
		public void SetDataFromString(string S)
		{
			if (S == null)
			{
				state.T = null;
				return;
			}

            state.T = new ByteBuilder().Append(Settings.TextToBytes(S));
            state.T.SetEncoding(Settings.GetCharset());
        }

		public string GetNewGroupsSince()
		{
			return newGroupsSince;
		}

		public void SetNewGroupsSince(string S)
		{
			newGroupsSince = S ?? "";
		}

		public string GetGroupNameValue()
		{
			return groupName;
		}

		/// <summary>
		/// A non-empty name runs the GROUP action at once, so this can throw when busy or rejected,
		/// and on failure groupName ends up empty. An empty name is only stored.
		/// </summary>
		public void SetGroupName(string S)
        {
            groupName = S ?? "";
			if (!string.IsNullOrEmpty(S))
				_executeAction(ActionSelectGroup);
		}

		/// <summary>
		/// First article number from the last successful GROUP reply.
		/// </summary>
		public long GetFirstArticle()
		{
			long result = state.k;
            if (state.k > long.MaxValue)
                result = -1L;

            return result;
		}

		public long GetLastArticle()
		{
			long result = lastArticle;
            if (lastArticle > long.MaxValue)
                result = -1L;

            return result;
		}

		public long GetArticleCount()
		{
			long result = articleCount;
            if (articleCount > long.MaxValue)
                result = -1L;

            return result;
		}

		public string GetMessageId()
		{
			return state.o;
		}

		/// <summary>
		/// null is stored as ""; an equal value returns early. ARTICLE, HEAD and BODY all use this
		/// id.
		/// </summary>
		public void SetMessageId(string S)
		{
			if (S == null)
				S = "";

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(S, state.o, 350, 291))
				return;
			state.o = S;
		}

		public string GetOverviewRange()
		{
			return state.M;
		}

		public void SetOverviewRange(string S)
		{
            state.M = S ?? "";
		}

		public int GetMaxHeaderLength()
		{
			return maxHeaderLength;
		}

		public void SetMaxHeaderLength(int v)
		{
			// Negative widths become 0.
			maxHeaderLength = v <= 0 ? 0 : v;
		}

		/// <summary>
		/// Stores a raw command line and runs it at once as action 12; only a 2xx/3xx reply avoids
		/// an exception.
		/// </summary>
		public void SetHeader(string s)
		{
			state.h = s ?? "";
			_executeAction(12);
		}

		public long GetBodyLimit()
		{
			return state.u;
		}

		/// <summary>
		/// Caps how many body lines are kept in state.T (0 means no cap); every line is still
		/// written to the output.
		/// </summary>
		public void SetBodyLimit(long m)
		{
			state.u = m;
		}

		public string GetHeaderName()
		{
			return state.y;
		}

		public void SetHeaderName(string S)
		{
			state.y = S ?? "";
		}

		public string GetSearchPattern()
		{
			return state.a;
		}

		public void SetSearchPattern(string S)
		{
			state.a = S ?? "";
        }

        public string GetSearchValue()
		{
			return searchValue;
		}

		public void SetSearchValue(string S)
		{
			searchValue = S ?? "";
		}

		public string GetLastDate()
		{
			return lastDate;
		}

		public string GetMessageIdHeader()
		{
			return state.S;
		}

		public EntryList GetHeaders()
		{
			return headers;
		}

		public int GetHeaderCount()
		{
			return headers.GetCount();
		}

		public TextAccumulator GetHeader(int index)
		{
			CheckHeaderIndex(index);
			return (TextAccumulator)headers.GetItem(index);
		}

		internal void CheckHeaderIndex(int index)
		{
			if (index < 0 || index >= headers.GetCount())
				throw new OpmlException(202, "Invalid HeaderIndex.");
		}

		public EntryList GetArticleInfos()
		{
			return articleInfos;
		}

		public int GetArticleInfoCount()
		{
			return articleInfos.GetCount();
		}

		public ArticleInfo GetArticleInfo(int index)
		{
			CheckArticleInfoIndex(index);
			return (ArticleInfo)articleInfos.GetItem(index);
		}

		/// <summary>
		/// Throws 202 outside 0..count-1. A null slot gets a new ArticleInfo through InsertAtIndex
		/// before the caller casts the item.
		/// </summary>
		internal void CheckArticleInfoIndex(int index)
		{
			if (index < 0 || index >= articleInfos.GetCount())
				throw new OpmlException(202, "Invalid ArticleInfoIndex.");

            if (articleInfos.GetItem(index) == null)
                articleInfos.InsertAtIndex(new ArticleInfo(), index);
		}

		public EntryList GetGroupInfos()
		{
			return groupInfos;
		}

		public int GetGroupInfoCount()
		{
			return groupInfos.GetCount();
		}

        public TransferOptions GetGroupInfo(int index)
		{
			CheckGroupInfoIndex(index);
			return (TransferOptions)groupInfos.GetItem(index);
		}

		/// <summary>
		/// Same range rule as CheckArticleInfoIndex, but filling a null slot with a
		/// TransferOptions.
		/// </summary>
		internal void CheckGroupInfoIndex(int index)
		{
			if (index < 0 || index >= groupInfos.GetCount())
				throw new OpmlException(202, "Invalid GroupInfoIndex.");

            if (groupInfos.GetItem(index) == null)
                groupInfos.InsertAtIndex(new TransferOptions(), index);
		}

		/// <summary>
		/// Forwards server, port and user to the sink; the password is not passed on.
		/// </summary>
		public override void RaiseStatus(string pszSrvr, int Port, string pszUser, string pszPass)
		{
            if (state.C != null)
                state.C.WriteDateNamed(pszSrvr, Port, pszUser);
		}

		/// <summary>
		/// 0 means success; any other code is reported as 182 rather than thrown.
		/// </summary>
		public override void RaiseConnectionError(int qmerR, string wygy2)
		{
			if (qmerR == 0)
				OnStatus(2, "Connected.");
			else
				ReportError(new OpmlException(182, "Error communicating with server."));
        }

		public override void RaiseClosed(int qmer80, string ZcMpB)
        {
			if (qmer80 == 0)
				OnStatus(2, "Disconnected.");
			else
				ReportError(new OpmlException(182, "Error communicating with server."));
        }

		/// <summary>
		/// Receives one chunk per call; cvdkt marks that the chunk ends a line. State 0 hands data
		/// to the base class. State 1 parses headers: a blank line switches to the body, and "."
		/// alone ends a HEAD reply. States 2 and 3 carry body lines. States 4 to 6 collect listing
		/// lines in lineBuffer.
		/// </summary>
		public override void RaiseDataReceived(byte[] vdkGW, bool cvdkt)
		{
			switch (Retained)
			{
			case 0:
				base.RaiseDataReceived(vdkGW, cvdkt);
				break;

			case 1:
				{
					// In the header state, chunks that do not end a line are dropped.
					if (cvdkt)
					{
						// The blank line between headers and body opens the output file when
						// OutputPath is set; an open failure is stored and reported rather than
						// thrown.
						if (vdkGW.Length == 0)
						{
							if (!string.IsNullOrEmpty(OutputPath))
							{
								try
								{
                                    OpenForWriting(0L);
								}
								catch (OpmlException ex)
								{
                                    SetError(ex);
                                    ReportError(ex);
                                }
							}
							// Marks the start of a line so _receiveBodyLine checks the first body
							// line for a leading dot.
							state.N = true;
							Retained = 2;
						}
						else if (vdkGW.Length == 1 && vdkGW[0] == 46)
							Retained = 0;
						else
						{
							string s = BufferHelper.Uk(vdkGW);
							string name = HeaderCollection.GetHeaderName(s);
							string value = HeaderCollection.GetHeaderValue(s);
							// A continuation line has an empty name, so state.R keeps the previous
							// header's name and the value is appended to that same field. For
							// example, "Subject: Hello" followed by "\tworld" builds one Subject.
							AddHeaderLine(name, value);
							if (!string.IsNullOrEmpty(name))
							{
								state.R = name;
							}
							if (state.f != null)
							{
								if (!string.IsNullOrEmpty(name))
                                    state.f.Append(name).Append(":");
                                state.f.Append(" ").Append(value).Append("\r\n");
							}
							// Content-Type updates the decoding charset, and the body buffer is
							// re-tagged with it.
							if (BufferHelper.EqualsOrdinal(state.R, "Content-Type"))
							{
								Settings.ParseCharsetHeader(value);
								if (state.T != null)
									state.T.SetEncoding(Settings.GetValue());
							}
							else if (BufferHelper.EqualsOrdinal(state.R, "Subject") || BufferHelper.EqualsOrdinal(state.R, "From") || BufferHelper.EqualsOrdinal(state.R, "Reply-To"))
							{
								value = Settings.DecodeHeader(value);
							}
							// These comparisons ignore case, so a Subject value decoded above is
							// appended here whatever capitalisation the header name uses.
							if (string.Equals(state.R, "from", StringComparison.OrdinalIgnoreCase))
							{
								state.G = state.G + value;
							}
							else if (string.Equals(state.R, "reply-to", StringComparison.OrdinalIgnoreCase))
							{
								state.D = state.D + value;
							}
							else if (string.Equals(state.R, "newsgroups", StringComparison.OrdinalIgnoreCase))
							{
								currentGroup = currentGroup + value;
							}
							else if (string.Equals(state.R, "references", StringComparison.OrdinalIgnoreCase))
							{
								state.b = state.b + value;
							}
							else if (string.Equals(state.R, "organization", StringComparison.OrdinalIgnoreCase))
							{
								organization = organization + value;
							}
							else if (string.Equals(state.R, "subject", StringComparison.OrdinalIgnoreCase))
							{
								state.Q = state.Q + value;
							}
							else if (string.Equals(state.R, "message-id", StringComparison.OrdinalIgnoreCase))
							{
								state.S = state.S + value;
							}
							else if (string.Equals(state.R, "date", StringComparison.OrdinalIgnoreCase))
							{
								lastDate = lastDate + value;
							}
						}
					}
					break;
				}

			// The first chunk after the header/body switch, or the first BODY line. It starts body
			// progress, resets the line count, then treats the chunk as an ordinary body line.
			case 2:
				OnProgress(1);
				state.N = true;
				Retained = 3;
				state.X = 0L;
				if (vdkGW.Length != 0)
					_receiveBodyLine(vdkGW, cvdkt);
				break;

			case 3:
				_receiveBodyLine(vdkGW, cvdkt);
                break;

			default:
				{
					lineBuffer.Put(vdkGW);
					// An empty chunk with nothing buffered, or a lone ".", ends the listing.
					if (lineBuffer.GetLength() == 0 || (lineBuffer.GetLength() == 1 && lineBuffer.GetBuffer()[0] == 46))
						Retained = 0;
					else if (cvdkt)
					{
						try
						{
							switch (Retained)
							{
							case 4:
								_handleGroupLine(lineBuffer.ToRawString());
								break;

							case 5:
								_handleOverviewLine(lineBuffer.ToRawString());
								break;

							case 6:
								_handleGroupListing(lineBuffer.ToRawString());
								break;
							}
						}
						catch (OpmlException ex3)
						{
                            // A bad line is reported and skipped; the listing continues.
                            ReportError(ex3);
                        }
						lineBuffer.Reset();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Handles one body chunk. At a line start, a lone "." ends the body, and a leading dot is
		/// otherwise removed, so "..abc" becomes ".abc". Since state.N records whether this chunk
		/// ended a line, only a line's first chunk is checked.
		/// </summary>
		private void _receiveBodyLine(byte[] vdkGW, bool cvdkt)
		{
            if (state.N && vdkGW.Length > 0 && vdkGW[0] == 46)
			{
				if (vdkGW.Length == 1)
				{
					base.IsSslEnabled();
					OnFinished(1);
					Retained = 0;
					return;
				}
				vdkGW = BufferHelper.F(vdkGW, 1, vdkGW.Length - 1);
			}
			state.N = cvdkt;
			try
			{
				// Each chunk is written to the output, with CRLF only when it ends a line; a write
				// failure is stored and reported, not thrown.
				SendRawBytes(vdkGW, cvdkt ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
			}
			catch (OpmlException ex2)
			{
                SetError(ex2);
                ReportError(ex2);
            }
			if (cvdkt)
				state.X += 1L;

			// With state.u = 0, every line is buffered; otherwise only while the completed-line
			// count is at most state.u.
			if (state.T != null && (state.u == 0L || state.X <= state.u))
			{
				state.T.Put(vdkGW);
				if (cvdkt)
					state.T.Append(SessionBase.CrLfBytes);
			}
            // Running byte count including 2 for each CRLF; "abc" ending a line adds 5. It is
            // passed to the sink as the offset.
            state.V = state.V + (vdkGW.Length + (cvdkt ? 2 : 0));
            this.NotifyDataReceived(1, state.V, vdkGW, cvdkt);
		}

		public override void OnProgress(int lmer78nk)
        {
			if (state.C != null)
			{
				state.C.WriteDateCount(lmer78nk);
			}
		}

		public override void OnFinished(int qmer7b)
        {
			if (state.C != null)
				state.C.WriteDateNumber(qmer7b);
		}

        public void NotifyDataReceived(int iPart, int iStart, byte[] vdkGW, bool cvdkt)
        {
			if (state.C != null)
			{
				// The sink gets the segment number, the running count, Segments[iPart].S(iStart),
				// the chunk and the end-of-line flag.
				state.C.WriteDateBlock(iPart, iStart, base.Segments[iPart].S(iStart), vdkGW, cvdkt);
			}
		}

		public override void OnDataWritten(int pcqmer8KN, long qmer7QN, byte[] mer7aG)
        {
			if (state.C != null)
				state.C.WriteDateBlock(pcqmer8KN, qmer7QN, base.Segments[pcqmer8KN].S(qmer7QN), mer7aG, false);
		}

		public override void OnErrorReported(int uZJcs, string qmer7S1)
		{
			if (state.C != null)
				state.C.WriteDateKey(uZJcs, qmer7S1);
		}

		/// <summary>
		/// Skipped caps stored headers: -1 means unlimited and 0 stores none. An empty key appends
		/// to the last stored header unless the cap rules it out. Other keys add a new entry while
		/// the count is below the cap. The sink receives every pair either way.
		/// </summary>
		public void AddHeaderLine(string key, string val)
		{
			if (string.IsNullOrEmpty(key) && Skipped != 0 && !(Skipped != -1 && headers.GetCount() > Skipped))
			{
                ((TextAccumulator)headers.GetLastItem()).AppendToken(val);
			}
			else if (Skipped == -1 || headers.GetCount() < Skipped)
			{
                headers.AddItem(new TextAccumulator(key, val));
			}

			if (state.C != null)
			{
				state.C.WriteDatePair(key, val);
			}
		}

		public void AddGroupInfo(string group, long low, long high, bool newsgroupPermissions2)
        {
            // state.i is the group cap; -1 means unlimited, and the sink still receives every
            // group.
            if (state.i == -1 || groupInfos.GetCount() < state.i)
			{
				var obj = new TransferOptions(group, low, high, newsgroupPermissions2);
                groupInfos.AddItem(obj);
			}

			if (state.C != null)
			{
				state.C.WriteDateSpan(group, low, high, newsgroupPermissions2);
			}
		}

		/// <summary>
		/// The parameter names do not follow what _handleOverviewLine passes. By position they
		/// receive number, subject, from, date, message-id, references, bytes, lines and the
		/// remaining fields.
		/// </summary>
		public void AddArticleInfo(long article1, string s, string from, string object2, string subject, string id, long to_bytes, long to_lines, string references)
		{
			if (articleInfoLimit == -1 || articleInfos.GetCount() < articleInfoLimit)
			{
				var obj = new ArticleInfo(article1, s, from, object2, subject, id, to_bytes, to_lines, references);
				articleInfos.AddItem(obj);
			}
			if (state.C != null)
				state.C.WriteDateRecord(article1, s, from, object2, subject, id, to_bytes, to_lines, references);
		}

		public void NotifyGroupCount(long pcWovl, string qmerr72N)
        {
			if (state.C != null)
				state.C.WriteDateStamp(pcWovl, qmerr72N);
		}

        /// <summary>
        /// Status codes used in this class: 0 for a sent command, 1 for a received reply line, and
        /// 2 for connection messages.
        /// </summary>
        public override void OnStatus(int nxdood, string SZVJp)
        {
			if (state.C != null)
				state.C.WriteDateTag(nxdood, SZVJp);
		}

        #endregion
    }
}
