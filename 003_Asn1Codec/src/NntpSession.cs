/*
 * Runs an NNTP client session on top of SocketTransfer. Callers set fields such as credentials,
 * group, article id or post headers, then trigger a numbered action through Perform; RunAction
 * blocks overlapping actions, connects when needed and dispatches the action. Each action sends a
 * command with SendNntpCommand, which accepts only 2xx or 3xx final replies. WaitForResponse then
 * pumps multi-line replies, while OnReceived consumes them one line segment at a time according to
 * ReceiveState and returns it to 0 at the terminating dot. Parsed headers, group lists, overview
 * entries and search hits are stored in capped lists on the shared HeaderState and forwarded to an
 * optional ISessionHandler, which also receives log, transfer and error events.
 */
using System;
using nsoftware.core;
using Asn1Codec;

namespace Asn1Codec {
	internal sealed class NntpSession : SocketTransfer {
		/// <summary>
		/// Error codes carried by the PgpException instances thrown below; several call sites use
		/// the same numbers as literals, for example 181 for protocol errors and 187 for busy.
		/// </summary>
		public const int ProtocolErrorCode = 181;
		public const int ConnectionErrorCode = 182;
		public const int UnexpectedResponseCode = 183;
		public const int MissingSenderCode = 184;
		public const int MissingSubjectCode = 185;
		public const int MissingNewsgroupCode = 186;
		public const int BusyErrorCode = 187;

		/// <summary>
		/// Action numbers dispatched by RunAction's switch, which uses the literal values: 1
		/// connect, 2 disconnect, 3 LIST, 4 NEWGROUPS, 5 XOVER, 6 ARTICLE, 7 HEAD, 8 BODY, 9 post,
		/// 10 clear fields, 11 XPAT, 12 raw command, 13 GROUP.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionConnect = 1;
		private const int ActionDisconnect = 2;
		private const int ActionListGroups = 3;
		private const int ActionListNewGroups = 4;
		private const int ActionGroupOverview = 5;
		private const int ActionFetchArticle = 6;
		private const int ActionFetchHeaders = 7;
		private const int ActionFetchBody = 8;
		private const int ActionPost = 9;
		private const int ActionResetHeaders = 10;
		private const int ActionSearch = 11;
		private const int ActionSendCommand = 12;
		private const int ActionSelectGroup = 13;

		/// <summary>
		/// Values of base.ReceiveState that OnReceived switches on; 0 means no multi-line reply is
		/// pending, and WaitForResponse loops until the state returns to 0.
		/// </summary>
		private const int ReceiveNone = 0;
		private const int ReceiveHeaders = 1;
		private const int ReceiveBodyStart = 2;
		private const int ReceiveBody = 3;
		private const int ReceiveGroups = 4;
		private const int ReceiveOverview = 5;
		private const int ReceiveSearch = 6;

		/// <summary>
		/// DefaultPort is applied as the remote port in the constructor.
		/// </summary>
		private const int DefaultPort = 119;
		private const int SslPort = 563;

		/// <summary>
		/// Nonzero while RunAction is executing an action; a second action started in that window
		/// fails with code 187.
		/// </summary>
		private int currentAction;

		/// <summary>
		/// Width passed to the header codec when posted headers are encoded or folded;
		/// SetMaxHeaderLength clamps negative values to 0.
		/// </summary>
		private int maxHeaderLength;

		private string fromAddress;
		private string organization;
		private string extraHeaders;
		private string rawCommand;
		private TextBuilder headerText;
		private ByteBuffer3 bodyBuffer;
		private string password;
		private string currentGroup;
		private string lastHeaderName;
		private string overviewRange;
		private string xpatHeader;
		private string date;
		private string messageId;
		private int groupInfoLimit;
		/// <summary>
		/// Holds the session data shared with the rest of the component: credentials, post fields,
		/// article range, search terms, the partial-line buffer, the handler and the result lists.
		/// </summary>
		private EntityContext.HeaderState state;

		/// <summary>
		/// Sets the handler when aa implements ISessionHandler, before ResetFields runs;
		/// ResetFields leaves Handler untouched, so the handler survives later resets.
		/// </summary>
		public NntpSession(object aa, object ac) : base(aa, ac) {
			state = new EntityContext.HeaderState();
			base.TransferredCount = 0;
			currentAction = 0;
			base.ReceiveState = 0;
			base.BodyLimit = 0L;
			maxHeaderLength = 80;
			state.FirstArticle = 0L;
			state.LastArticle = 0L;
			ArticleEstimate = 0L;
			base.BodyLineCount = 0L;
			fromAddress = "";
			state.ReplyTo = "";
			state.Subject = "";
			state.Newsgroups = "";
			state.References = "";
			organization = "";
			extraHeaders = "";
			rawCommand = "";
			headerText = null;
			bodyBuffer = null;
			state.UserName = "";
			password = "";
			currentGroup = "";
			state.ArticleId = "";
			lastHeaderName = "";
			state.NewGroupsDate = "000101 000000";
			overviewRange = "-";
			xpatHeader = "";
			state.SearchPattern = "";
			state.SearchRange = "";
			state.LineBuffer = new ByteBuffer3();
			state.AtLineStart = false;
			date = "";
			messageId = "";
			state.Handler = null;
			state.Headers = new NamespaceList();
			ArticleInfos = new NamespaceList();
			state.GroupInfos = new NamespaceList();
			// A limit of -1 means uncapped; AddHeaderLine, AddGroupInfo and AddArticleInfo stop
			// storing items only when their limit is not -1.
			state.HeaderLimit = -1;
			ArticleInfoLimit = -1;
			groupInfoLimit = -1;
			if (aa is ISessionHandler) {
				state.Handler = (ISessionHandler)aa;
			}
			// Failures while setting progress forwarding and the default port are swallowed, so
			// construction cannot fail here.
			try {
				SetProgressForwarding(5000);
				SetRemotePort(DefaultPort);
			} catch (PgpException) {
			}
			ResetFields();
		}

		/// <summary>
		/// Puts every field back to its default but keeps the handler; the connection itself is not
		/// touched.
		/// </summary>
		public override void ResetState() {
			ResetFields();
		}
		private void ResetFields() {
			base.TransferredCount = 0;
			currentAction = 0;
			base.ReceiveState = 0;
			base.BodyLimit = 0L;
			maxHeaderLength = 80;
			state.FirstArticle = 0L;
			state.LastArticle = 0L;
			ArticleEstimate = 0L;
			base.BodyLineCount = 0L;
			fromAddress = "";
			state.ReplyTo = "";
			state.Subject = "";
			state.Newsgroups = "";
			state.References = "";
			organization = "";
			extraHeaders = "";
			rawCommand = "";
			headerText = null;
			bodyBuffer = null;
			state.UserName = "";
			password = "";
			currentGroup = "";
			state.ArticleId = "";
			lastHeaderName = "";
			state.NewGroupsDate = "000101 000000";
			overviewRange = "-";
			xpatHeader = "";
			state.SearchPattern = "";
			state.SearchRange = "";
			state.LineBuffer = new ByteBuffer3();
			state.AtLineStart = false;
			date = "";
			messageId = "";
			state.Headers = new NamespaceList();
			ArticleInfos = new NamespaceList();
			state.GroupInfos = new NamespaceList();
			state.HeaderLimit = -1;
			ArticleInfoLimit = -1;
			groupInfoLimit = -1;
			ExpectedCode = DefaultPort;
			// Line ending used by the base transfer for incoming data is CRLF, which matches
			// NNTP's line terminator.
			SetHttpPolicy(BufferDefaults.CrLf);
			ClearArticleFields();
		}
		public override void SetHandlers(object aa) {
			if (aa is ISessionHandler) {
				state.Handler = (ISessionHandler)aa;
			}
			base.SetHandlers(aa);
		}
		/// <summary>
		/// Handles named configuration entries. A query returns the current value as a string; an
		/// assignment stores the integer value and returns "". Unrecognised names go to the base
		/// class. For example, setting "HeaderLimit" to 5 makes AddHeaderLine keep at most five
		/// headers.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 aa) {
			object ac;
			if (aa.Matches("MaxHeaderLength")) {
				if (aa.IsQuery()) {
					ac = NumberBlock.ToStringValue<object, object>("", (object)GetMaxHeaderLength(), 17, 84);
					return ac as string;
				}
				SetMaxHeaderLength(aa.GetIntValue());
			}
			else if (aa.Matches("ArticleInfoLimit")) {
				if (aa.IsQuery()) {
					ac = NumberBlock.ToStringValue<object, object>("", (object)ArticleInfoLimit, 452, 385);
					return ac as string;
				}
				ArticleInfoLimit = aa.GetIntValue();
			}
			else if (aa.Matches("GroupInfoLimit")) {
				if (aa.IsQuery()) {
					ac = NumberBlock.ToStringValue<object, object>("", (object)groupInfoLimit, 123, 62);
					return ac as string;
				}
				groupInfoLimit = aa.GetIntValue();
			}
			else if (aa.Matches("HeaderLimit")) {
				if (aa.IsQuery()) {
					ac = NumberBlock.ToStringValue<object, object>("", (object)state.HeaderLimit, 140, 201);
					return ac as string;
				}
				state.HeaderLimit = aa.GetIntValue();
			}
			else {
				return base.ApplySetting(aa);
			}
			return "";
		}
		/// <summary>
		/// Each of these public wrappers runs one action through Perform: 1 connects, 2
		/// disconnects, 6 fetches an article, 8 fetches a body, 7 fetches headers, 5 runs XOVER, 11
		/// runs XPAT, 3 lists groups, 4 lists new groups, 9 posts and 10 clears the article fields.
		/// </summary>
		public void GetBacklog() {
			this.Perform(1);
		}
		public void IsFlagSet() {
			this.Perform(2);
		}
		public void IsIndenting() {
			this.Perform(6);
		}
		public void GetQuoteChar() {
			this.Perform(8);
		}
		public void GetCompressionId() {
			this.Perform(7);
		}
		public void GetHost() {
			this.Perform(5);
		}
		public void GetTargetPath() {
			this.Perform(11);
		}
		public void EndAllElements() {
			this.Perform(3);
		}
		public void GetState() {
			this.Perform(4);
		}
		public string DecodeText(string aa) {
			return DateValue.ParseToLocal(aa);
		}
		public void Post() {
			this.Perform(9);
		}
		public void Reset() {
			this.Perform(10);
		}
		/// <summary>
		/// When a stream is supplied, TargetPath is emptied, so the end-of-headers step in
		/// OnReceived skips truncating a target file.
		/// </summary>
		public void SendLines(BufferedStreamBase aa) {
			SetLocalStream(aa);
			if (LocalStream != null) {
				TargetPath = "";
			}
		}
		/// <summary>
		/// Sends one command and reads replies until a final 2xx or 3xx arrives. A reply whose
		/// fourth character is '-' (for example "100-...") or that starts with '1' is treated as
		/// intermediate: Flush runs and ResponseText is read again. An empty reply or any other
		/// leading digit, for example "480 ...", throws code 181. With a null command nothing is
		/// logged; ConnectToServer relies on this right after connecting.
		/// </summary>
		private void SendNntpCommand(string aa) {
			bool failed = false;
			if (aa != null) {
				// The password is never written to the log; any command starting with "AUTHINFO
				// PASS " is logged with asterisks instead.
				WriteLog(0, aa.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : aa);
			}
			SendCommand(aa, "\r\n");
			while (true) {
				WriteLog(1, ResponseText);
				int length = StringLengthHelper.LengthOf<string>(ResponseText, 623, 588);
				bool continued = length > 3 && CryptoHelpers.CharAt<string>(ResponseText, 3, 163, 136) == '-';
				if (!continued) {
					if (length > 0) {
						switch (CryptoHelpers.CharAt<string>(ResponseText, 0, 156, 183)) {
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
					else {
						failed = true;
					}
				}
				if (failed) {
					throw new PgpException(181, MessageBuilder.Format<string, string, string>("NNTP protocol error. ", ResponseText, ".", 941, 'ό'));
				}
				Flush();
			}
		}
		/// <summary>
		/// Clears the result list that matches the new state (headers for 1, groups for 4, overview
		/// for 5); states 2 and 6 keep earlier contents. It resets the byte count and partial-line
		/// buffer, then runs StartSession repeatedly until OnReceived sets ReceiveState back to 0.
		/// If the connection drops first, it throws.
		/// </summary>
		private void WaitForResponse(int aa) {
			switch (aa) {
			case 1:
				HashWriter.ClearArrayList<System.Collections.ArrayList>(state.Headers, 960, 931);
				break;
			case 4:
				HashWriter.ClearArrayList<System.Collections.ArrayList>(state.GroupInfos, 166, 197);
				break;
			case 5:
				HashWriter.ClearArrayList<System.Collections.ArrayList>(ArticleInfos, 384, 483);
				break;
			}
			base.ReceiveState = aa;
			base.TransferredCount = 0;
			state.LineBuffer.Clear();
			SetSocksEnabled(true);
			while (base.ReceiveState != 0) {
				if (!IsConnected2()) {
					throw new PgpException(ConnectionLostCode, "Connection closed.");
				}
				StartSession();
			}
			SetSocksEnabled(false);
		}
		/// <summary>
		/// Clears the post and fetched-article fields and drops the capture buffers; ArticleId,
		/// currentGroup and the credentials are kept.
		/// </summary>
		private void ClearArticleFields() {
			lastHeaderName = "";
			state.SearchRange = "";
			state.SearchPattern = "";
			xpatHeader = "";
			rawCommand = "";
			SourcePath = "";
			extraHeaders = "";
			organization = "";
			state.References = "";
			state.Newsgroups = "";
			state.Subject = "";
			messageId = "";
			date = "";
			state.ReplyTo = "";
			fromAddress = "";
			headerText = null;
			bodyBuffer = null;
			base.BodyLineCount = 0L;
		}
		/// <summary>
		/// Does nothing when already connected. Otherwise it connects, reads the greeting through
		/// SendNntpCommand(null), and sends AUTHINFO USER and AUTHINFO PASS only for non-empty
		/// values. If any of these steps fails, it forces a disconnect, swallows errors from that
		/// disconnect and rethrows the original exception.
		/// </summary>
		private void ConnectToServer() {
			if (!IsConnected2()) {
				WriteLog(2, "Connecting to news server.");
				ReceiveAll();
				try {
					SendNntpCommand((string)null);
					if (StringLengthHelper.LengthOf<string>(state.UserName, 291, 256) > 0) {
						SendNntpCommand(AtomFeed.PadLeft<string, string>("AUTHINFO USER ", state.UserName, 871, 862));
					}
					if (StringLengthHelper.LengthOf<string>(password, 306, 273) > 0) {
						SendNntpCommand(AtomFeed.PadLeft<string, string>("AUTHINFO PASS ", password, 649, 688));
					}
				}
				catch (PgpException ex) {
					try {
						ForceDisconnect();
					}
					catch (PgpException) {
					}
					throw ex;
				}
			}
		}
		/// <summary>
		/// QUIT is sent only while connected, and the finally block marks the connection closed
		/// even when QUIT fails.
		/// </summary>
		private void ForceDisconnect() {
			if (IsConnected2()) {
				try {
					WriteLog(2, "Forcing disconnection from NNTP server.");
					SendNntpCommand("QUIT");
				}
				finally {
					SetConnection(false);
				}
			}
		}
		/// <summary>
		/// Checks From, Subject and a target group first, preferring Newsgroups over currentGroup.
		/// It then sends POST, which must be answered with a 2xx or 3xx reply before any header is
		/// written. Next it writes the header block and the body, taken from the body buffer
		/// followed by the SourcePath file. Finally it ends the article with a CRLF and the "."
		/// line, whose reply SendNntpCommand checks.
		/// </summary>
		private void PostArticle() {
			if (StringLengthHelper.LengthOf<string>(fromAddress, 677, 646) == 0) {
				throw new PgpException(184, "Please specify a sender (From).");
			}
			if (StringLengthHelper.LengthOf<string>(state.Subject, 37, 6) == 0) {
				throw new PgpException(185, "Please specify a subject (Subject).");
			}
			if (!(StringLengthHelper.LengthOf<string>(state.Newsgroups, 992, 963) != 0 || StringLengthHelper.LengthOf<string>(currentGroup, 992, 963) != 0)) {
				throw new PgpException(MissingNewsgroupCode, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
			}
			string newsgroups = StringLengthHelper.LengthOf<string>(state.Newsgroups, 958, 925) > 0 ? state.Newsgroups : currentGroup;
			SendNntpCommand("POST");
			TextBuilder header = new TextBuilder();
			// From, Subject, Reply-To and Organization go through EncodeHeader, while Newsgroups
			// and References are only folded to maxHeaderLength.
			header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.EncodeHeader("From: ", fromAddress, maxHeaderLength), "\r\n", 866, 859));
			header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.EncodeHeader("Subject: ", state.Subject, maxHeaderLength), "\r\n", 544, 537));
			header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.FoldHeader(AtomFeed.PadLeft<string, string>("Newsgroups: ", newsgroups, 708, 765), maxHeaderLength), "\r\n", 761, 704));
			// A Content-Type line naming the codec charset is added only when a charset is set and
			// extraHeaders has no content-type header of its own.
			if (StringLengthHelper.LengthOf<string>(((BufferDefaults)this).HeaderCodec.GetCharset(), 642, 673) > 0) {
				int index = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(FileServer.ToLowerText<string>(extraHeaders, 364, 'Š'), "content-type:", 391, 'Ƭ');
				// A match counts only at index 0 or directly after a CRLF. "X-A:
				// 1\r\nContent-Type: text/html" counts, but "X-Content-Type: a" matches at index 2
				// with no CRLF before it, so the default header is still added.
				bool hasContentType = index != -1 && (index <= 0 || AlgorithmBase2.LastIndexOfString<string, string>(extraHeaders, "\r\n", index, '|', 108) + 2 == index);
				if (!hasContentType) {
					header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.FoldHeader(AtomFeed.PadLeft<string, string>("Content-Type: text/plain; charset=", ((BufferDefaults)this).HeaderCodec.GetCharset(), 127, 70), maxHeaderLength), "\r\n", 205, 244));
				}
			}
			if (StringLengthHelper.LengthOf<string>(state.ReplyTo, 542, 573) > 0) {
				header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.EncodeHeader("Reply-To: ", state.ReplyTo, maxHeaderLength), "\r\n", 789, 812));
			}
			if (StringLengthHelper.LengthOf<string>(state.References, 886, 853) > 0) {
				header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.FoldHeader(AtomFeed.PadLeft<string, string>("References: ", state.References, 329, 368), maxHeaderLength), "\r\n", 3, 58));
			}
			if (StringLengthHelper.LengthOf<string>(organization, 345, 378) > 0) {
				header.Append(AtomFeed.PadLeft<string, string>(((BufferDefaults)this).HeaderCodec.EncodeHeader("Organization: ", organization, maxHeaderLength), "\r\n", 724, 749));
			}
			if (StringLengthHelper.LengthOf<string>(extraHeaders, 211, 240) > 0) {
				header.Append(extraHeaders);
			}
			// An empty line ends the header block.
			header.Append("\r\n");
			base.SetText(header.ToText());
			// total combines the file length and the buffered body size; it is the transfer total
			// for progress reporting, and the start and end transfer events fire only when it is
			// nonzero.
			long fileLength = this.GetLength();
			long total = fileLength;
			if (bodyBuffer != null) {
				total += bodyBuffer.GetCount();
			}
			if (total != 0L) {
				Buffers[0].Total = total;
				BytesReceived = 0L;
				OpenMime(0);
				if (bodyBuffer != null) {
					SendStream(ByteBufferReader.Wrap(bodyBuffer).GetStream(), 2);
				}
				if (fileLength != 0L) {
					SendFileRange(SourcePath, 2, 1, false);
				}
				CloseMime(0);
			}
			SendData(BufferDefaults.CrLf);
			SendNntpCommand(".");
		}
		/// <summary>
		/// Builds "XPAT header range pattern" from xpatHeader, SearchRange (exposed through
		/// GetPath/SetPath) and SearchPattern (exposed through GetDistribution/SetDistribution);
		/// for example "Subject", "1-100" and "*foo*" give "XPAT Subject 1-100 *foo*".
		/// </summary>
		private void SearchHeaders() {
			string[] parts = new string[5];
			parts[0] = xpatHeader;
			parts[1] = " ";
			parts[2] = state.SearchRange;
			parts[3] = " ";
			parts[4] = state.SearchPattern;
			string pattern = NamespaceXmlWriter.JoinStrings(parts, 294, 'Ŵ');
			SendNntpCommand(AtomFeed.PadLeft<string, string>("XPAT ", pattern, FirewallClient.Seed, 291));
		}
		/// <summary>
		/// Parses a GROUP reply such as "211 1200 3000 4199 misc.test": the code token is skipped,
		/// then 1200 becomes ArticleEstimate, 3000 FirstArticle and 4199 LastArticle. On any
		/// failure currentGroup is cleared, and unparsable numbers turn into code 181.
		/// </summary>
		private void SelectGroup() {
			try {
				SendNntpCommand(AtomFeed.PadLeft<string, string>("GROUP ", currentGroup, 647, BufferDefaults.Seed));
				StringTokenizer tokens = new StringTokenizer(ResponseText, " ");
				tokens.NextToken();
				ArticleEstimate = ExponentPart.ParseLong<string>(tokens.NextToken(), 813, '̛');
				state.FirstArticle = ExponentPart.ParseLong<string>(tokens.NextToken(), 413, 'ƫ');
				state.LastArticle = ExponentPart.ParseLong<string>(tokens.NextToken(), 192, 'ö');
			}
			catch (FormatException) {
				currentGroup = "";
				throw new PgpException(181, "NNTP protocol error.");
			}
			catch (PgpException ex) {
				currentGroup = "";
				throw ex;
			}
		}
		/// <summary>
		/// Capture buffers are created only when ContentMode is nonzero; otherwise headerText and
		/// bodyBuffer stay null and OnReceived skips storing text.
		/// </summary>
		private void PrepareArticleBuffers() {
			ClearArticleFields();
			if (((CodecBase)this).ContentMode != 0L) {
				headerText = new TextBuilder();
				bodyBuffer = new ByteBuffer3();
			}
		}
		/// <summary>
		/// Parses a LIST or NEWGROUPS line, where the highest number comes before the lowest.
		/// "misc.test 3000 1000 y" yields first 1000, last 3000, and posting allowed, because "y"
		/// is compared case-insensitively. Unparsable numbers leave 0 instead of failing.
		/// </summary>
		private void ParseGroupLine(string aa) {
			StringTokenizer tokens = new StringTokenizer(aa, " ");
			string group = tokens.NextToken();
			string last = tokens.NextToken();
			string first = tokens.NextToken();
			bool canPost = TextCodec3.EqualsIgnoreCase(tokens.NextToken(), "Y");
			long firstArticle = 0L;
			long lastArticle = 0L;
			try {
				firstArticle = ExponentPart.ParseLong<string>(first, 87, 'a');
				lastArticle = ExponentPart.ParseLong<string>(last, 31, ')');
			}
			catch (FormatException) {
			}
			AddGroupInfo(group, firstArticle, lastArticle, canPost);
		}
		/// <summary>
		/// Parses a tab-separated XOVER line in this order: number, subject, sender, date, message
		/// id, references, bytes, lines, then any remaining fields as one text. Subject and sender
		/// are header-decoded, and unparsable numbers stay 0.
		/// </summary>
		private void ParseOverviewLine(string aa) {
			StringTokenizer tokens = new StringTokenizer(aa, "\t");
			long articleNumber = 0L;
			long byteCount = 0L;
			long lineCount = 0L;
			string number = tokens.NextToken();
			string subject = ((BufferDefaults)this).HeaderCodec.DecodeHeader(tokens.NextToken());
			string sender = ((BufferDefaults)this).HeaderCodec.DecodeHeader(tokens.NextToken());
			string articleDate = tokens.NextToken();
			string id = tokens.NextToken();
			string references = tokens.NextToken();
			string bytes = tokens.NextToken();
			string lines = tokens.NextToken();
			try {
				articleNumber = ExponentPart.ParseLong<string>(number, 130, '´');
				byteCount = ExponentPart.ParseLong<string>(bytes, 394, 'Ƽ');
				lineCount = ExponentPart.ParseLong<string>(lines, 637, 'ɋ');
			}
			catch (FormatException) {
			}
			AddArticleInfo(articleNumber, subject, sender, articleDate, id, references, byteCount, lineCount, tokens.RemainingText());
		}
		/// <summary>
		/// Parses an XPAT reply line into an article number and the matched text; any failure is
		/// wrapped in a PgpException, which OnReceived passes to FireError.
		/// </summary>
		private void ParseSearchLine(string aa) {
			try {
				LineReader2 reader = new LineReader2(aa);
				long number = ExponentPart.ParseLong<string>(reader.ReadField(), 646, 'ʰ');
				OnArticleNumber(number, reader.ReadField());
			}
			catch (Exception ex) {
				throw new PgpException(ex);
			}
		}
		internal void ResetBuffers() {
			this.ReadOutputBytes();
			((BufferDefaults)this).HeaderCodec.Reset();
		}
		public bool IsIdle() {
			return currentAction == 0;
		}
		public void Perform(int aa) {
			RunAction(aa);
		}
		/// <summary>
		/// Action 0 closes the session and bypasses the busy check. Any other action first connects
		/// unless it is 1 or 2, and a connection failure there propagates to the caller. Errors
		/// raised inside the switch are handed to ReportError instead of being thrown.
		/// </summary>
		private void RunAction(int aa) {
			if (aa == 0) {
				Close();
			}
			else {
				if (currentAction != 0) {
					throw new PgpException(187, "Busy performing current action.");
				}
				ResetBuffers();
				if (!(IsConnected2() || aa == 1 || aa == 2)) {
					ConnectToServer();
				}
				currentAction = aa;
				try {
					try {
						switch (aa) {
						case 1:
							ConnectToServer();
							break;
						case 2:
							ForceDisconnect();
							break;
						case 3:
							SendNntpCommand("LIST");
							WaitForResponse(4);
							break;
						case 4:
							SendNntpCommand(AtomFeed.PadLeft<string, string>("NEWGROUPS ", state.NewGroupsDate, 211, 234));
							WaitForResponse(4);
							break;
						case 5:
							// When the header codec's code page mode is 1, the charset is switched
							// to ISO-2022-JP before overview and body text are decoded.
							if (((BufferDefaults)this).HeaderCodec.GetCodePageMode() == 1) {
								((BufferDefaults)this).HeaderCodec.SetCharset("ISO-2022-JP");
							}
							SendNntpCommand(AtomFeed.PadLeft<string, string>("XOVER ", overviewRange, 105, 80));
							WaitForResponse(5);
							break;
						case 6:
							PrepareArticleBuffers();
							SendNntpCommand(AtomFeed.PadLeft<string, string>("ARTICLE ", state.ArticleId, 960, 1017));
							WaitForResponse(1);
							break;
						case 7:
							PrepareArticleBuffers();
							SendNntpCommand(AtomFeed.PadLeft<string, string>("HEAD ", state.ArticleId, 981, 1004));
							WaitForResponse(1);
							break;
						case 8:
							PrepareArticleBuffers();
							if (((BufferDefaults)this).HeaderCodec.GetCodePageMode() == 1) {
								((BufferDefaults)this).HeaderCodec.SetCharset("ISO-2022-JP");
							}
							SendNntpCommand(AtomFeed.PadLeft<string, string>("BODY ", state.ArticleId, 801, 792));
							WaitForResponse(2);
							break;
						case 10:
							ClearArticleFields();
							break;
						case 9:
							PostArticle();
							break;
						case 11:
							SearchHeaders();
							WaitForResponse(6);
							break;
						case 13:
							SelectGroup();
							break;
						case 12:
							if (StringLengthHelper.LengthOf<string>(rawCommand, 503, 468) > 0) {
								SendNntpCommand(rawCommand);
							}
							break;
						}
					}
					catch (PgpException ex) {
						ReportError(ex);
					}
				}
				finally {
					// After every action, a last reply with code 201 marks the connection closed,
					// and the inner finally always clears currentAction, so an exception cannot
					// leave the session busy.
					try {
						if (LastReply != null) {
							if (LastReply.GetCode() == 201) {
								SetConnection(false);
							}
							((BufferDefaults)this).IsFlagSet();
						}
					}
					finally {
						currentAction = 0;
					}
				}
			}
		}
		public int GetCurrentAction() {
			return currentAction;
		}
		/// <summary>
		/// Returns the base remote host, or null when it is not a string.
		/// </summary>
		public string GetResponseText2() {
			object host = GetRemoteHost();
			return host as string;
		}
		public void SetSourcePath(string aa) {
			try {
				SetRemoteHost(aa);
			}
			catch (PgpException ex) {
				throw ex;
			}
		}
		/// <summary>
		/// GetResponseCode and ProcessCode read and set the base remote port; SetSourcePath sets
		/// the remote host, SetText sets the user name and SetComment sets the password.
		/// </summary>
		public int GetResponseCode() {
			return GetRemotePort();
		}
		public void ProcessCode(int aa) {
			try {
				SetRemotePort(aa);
			}
			catch (PgpException ex) {
				throw ex;
			}
		}
		public string GetUserName() {
			return state.UserName;
		}
		public void SetText(string aa) {
			state.UserName = aa != null ? aa : "";
		}
		public string GetPassword() {
			return password;
		}
		public void SetComment(string aa) {
			password = aa != null ? aa : "";
		}
		public string GetFrom() {
			return fromAddress;
		}
		public void SetFrom(string aa) {
			fromAddress = TextCodec3.NullToEmptyText(aa);
		}
		public string GetReplyTo() {
			return state.ReplyTo;
		}
		public void SetReplyTo(string aa) {
			state.ReplyTo = aa != null ? aa : "";
		}
		public string GetSubject() {
			return state.Subject;
		}
		public void SetSubject(string aa) {
			state.Subject = TextCodec3.NullToEmptyText(aa);
		}
		public string GetNewsgroups() {
			return state.Newsgroups;
		}
		public void SetNewsgroups(string aa) {
			state.Newsgroups = aa != null ? aa : "";
		}
		public string GetReferences() {
			return state.References;
		}
		public void SetReferences(string aa) {
			state.References = TextCodec3.NullToEmptyText(aa);
		}
		public string GetOrganization() {
			return organization;
		}
		public void SetOrganization(string aa) {
			organization = aa != null ? aa : "";
		}
		public string GetExtraHeaders() {
			return extraHeaders;
		}
		public void SetExtraHeaders(string aa) {
			extraHeaders = TextCodec3.TrimLastLineBreak(aa);
		}
		public string GetHeaderText() {
			return headerText == null ? "" : headerText.ToText();
		}
		public string GetBodyText() {
			return bodyBuffer != null ? bodyBuffer.GetText() : "";
		}
		internal void SetHeaderText(string aa) {
			headerText = new TextBuilder(aa);
		}
		internal string GetHeaderString() {
			return GetHeaderText();
		}
		internal void SetBodyBytes(byte[] aa) {
			bodyBuffer = new ByteBuffer3().Load(aa);
		}
		internal byte[] GetBodyBytes() {
			return bodyBuffer == null ? BufferDefaults.EmptyBytes : bodyBuffer.ToBytes();
		}
		public void SetBodyText(string aa) {
			if (aa == null) {
				bodyBuffer = null;
			}
			else {
				bodyBuffer = new ByteBuffer3().AppendBytes(((BufferDefaults)this).HeaderCodec.EncodeText(aa));
				bodyBuffer.SetCharset(((BufferDefaults)this).HeaderCodec.GetCharset());
			}
		}
		public string GetNewGroupsDate() {
			return state.NewGroupsDate;
		}
		public void SetNewGroupsDate(string aa) {
			state.NewGroupsDate = aa != null ? aa : "";
		}
		public string GetCurrentGroup() {
			return currentGroup;
		}
		/// <summary>
		/// A non-empty group name runs GROUP at once, so the article numbers are refreshed or
		/// currentGroup is cleared on failure; an empty name only clears the field.
		/// </summary>
		public void SetCurrentGroup(string aa) {
			currentGroup = aa != null ? aa : "";
			if (StringLengthHelper.LengthOf<string>(aa, 710, 741) > 0) {
				RunAction(13);
			}
		}
		/// <summary>
		/// These return the counts parsed by the last successful SelectGroup.
		/// </summary>
		public long GetArticleLow() {
			return state.FirstArticle <= long.MaxValue ? state.FirstArticle : -1L;
		}
		public long GetArticleHigh() {
			return state.LastArticle <= long.MaxValue ? state.LastArticle : -1L;
		}
		public long GetArticleCount() {
			return ArticleEstimate <= long.MaxValue ? ArticleEstimate : -1L;
		}
		public string GetArticleRange() {
			return state.ArticleId;
		}
		public void SetArticleRange(string aa) {
			if (aa == null) {
				aa = "";
			}
			if (!XmlName.AreEqual<string, string>(aa, state.ArticleId, 442, 461)) {
				state.ArticleId = aa;
			}
		}
		public string GetOverviewRange() {
			return overviewRange;
		}
		public void SetOverviewRange(string aa) {
			overviewRange = aa != null ? aa : "";
		}
		public int GetMaxHeaderLength() {
			return maxHeaderLength;
		}
		public void SetMaxHeaderLength(int aa) {
			maxHeaderLength = aa > 0 ? aa : 0;
		}
		/// <summary>
		/// Stores the command and runs action 12, which sends nothing when the command is empty.
		/// </summary>
		public void SendRawCommand(string aa) {
			rawCommand = aa != null ? aa : "";
			RunAction(12);
		}
		public long GetBodyLimit() {
			return base.BodyLimit;
		}
		public void SetBodyLimit(long aa) {
			base.BodyLimit = aa;
		}
		public string GetXpatHeader() {
			return xpatHeader;
		}
		public void SetXpatHeader(string aa) {
			xpatHeader = aa == null ? "" : aa;
		}
		public string GetDistribution() {
			return state.SearchPattern;
		}
		public void SetDistribution(string aa) {
			state.SearchPattern = aa != null ? aa : "";
		}
		public string GetPath() {
			return state.SearchRange;
		}
		public void SetPath(string aa) {
			state.SearchRange = aa != null ? aa : "";
		}
		public string GetDate() {
			return date;
		}
		public string GetMessageIdValue() {
			return messageId;
		}
		public NamespaceList GetHeaderFields() {
			return state.Headers;
		}
		public int GetHeaderCount() {
			return state.Headers.ItemCount();
		}
		public TokenBuilder GetHeader(int aa) {
			ValidateHeaderIndex(aa);
			return (TokenBuilder)state.Headers.GetItem(aa);
		}
		/// <summary>
		/// Valid indexes run from 0 to count-1; anything else throws code 202.
		/// </summary>
		internal void ValidateHeaderIndex(int aa) {
			if (!(aa >= 0 && aa < state.Headers.ItemCount())) {
				throw new PgpException(202, "Invalid HeaderIndex.");
			}
		}
		public NamespaceList GetArticleInfos() {
			return ArticleInfos;
		}
		public int GetArticleInfoCount() {
			return ArticleInfos.ItemCount();
		}
		public RequestOptions GetArticleInfo(int aa) {
			EnsureArticleInfo(aa);
			return (RequestOptions)ArticleInfos.GetItem(aa);
		}
		/// <summary>
		/// After the range check, a null slot is filled with an empty RequestOptions, so callers
		/// always get an object back.
		/// </summary>
		internal void EnsureArticleInfo(int aa) {
			if (!(aa >= 0 && aa < ArticleInfos.ItemCount())) {
				throw new PgpException(202, "Invalid ArticleInfoIndex.");
			}
			if (ArticleInfos.GetItem(aa) == null) {
				ArticleInfos.SetItem((object)new RequestOptions(), aa);
			}
		}
		public NamespaceList GetGroupInfos() {
			return state.GroupInfos;
		}
		public int GetGroupInfoCount() {
			return state.GroupInfos.ItemCount();
		}
		public FileEntry GetGroupInfo(int aa) {
			EnsureGroupInfo(aa);
			return (FileEntry)state.GroupInfos.GetItem(aa);
		}
		/// <summary>
		/// Same check as EnsureArticleInfo, filling a null slot with an empty FileEntry.
		/// </summary>
		internal void EnsureGroupInfo(int aa) {
			if (!(aa >= 0 && aa < state.GroupInfos.ItemCount())) {
				throw new PgpException(202, "Invalid GroupInfoIndex.");
			}
			if (state.GroupInfos.GetItem(aa) == null) {
				state.GroupInfos.SetItem((object)new FileEntry(), aa);
			}
		}
		public override void OnMessageEvent(string aa, int ac, string ad, string ae) {
			if (state.Handler != null) {
				state.Handler.OnMessage(aa, ac, ad);
			}
		}
		/// <summary>
		/// A nonzero status is reported as error 182 through FireError instead of being thrown.
		/// </summary>
		public override void OnConnected(int aa, string ac) {
			if (aa == 0) {
				WriteLog(2, "Connected.");
			}
			else {
				FireError(new PgpException(182, "Error communicating with server."));
			}
		}
		public override void OnDisconnected(int aa, string ac) {
			if (aa == 0) {
				WriteLog(2, "Disconnected.");
			}
			else {
				FireError(new PgpException(182, "Error communicating with server."));
			}
		}
		/// <summary>
		/// Consumes one line segment per call; ac marks a segment that completes its line. State 1
		/// parses headers until an empty line, which moves to state 2, or a lone ".", which ends
		/// the reply. States 2 and 3 stream the body until a lone "." line. States 4 to 6 build
		/// complete list lines in LineBuffer and parse each one.
		/// </summary>
		public override void OnReceived(byte[] aa, bool ac) {
			int receiveState = base.ReceiveState;
			switch (receiveState) {
			case 0:
				base.OnReceived(aa, ac);
				break;
			case 1:
				if (ac) {
					if (aa.Length == 0) {
						// At the end of the headers, a named target file is truncated to zero
						// length before the body is written into it; errors are reported but do
						// not stop the transfer.
						if (StringLengthHelper.LengthOf<string>(TargetPath, 522, 553) != 0) {
							try {
								SetLength(0L);
							}
							catch (PgpException ex) {
								ReportError(ex);
								FireError(ex);
							}
						}
						state.AtLineStart = true;
						base.ReceiveState = 2;
					}
					else if (aa.Length == 1 && aa[0] == 46) {
						base.ReceiveState = 0;
					}
					else {
						// An empty name marks a folded continuation line. Because lastHeaderName
						// keeps the previous name, the value below is appended to the same field.
						string line = TextCodec3.DecodeAsciiOrLatin1(aa);
						string name = HeaderParser.ExtractName(line);
						string value = HeaderParser.ExtractValue(line);
						AddHeaderLine(name, value);
						if (StringLengthHelper.LengthOf<string>(name, 258, 289) > 0) {
							lastHeaderName = name;
						}
						if (headerText != null) {
							if (StringLengthHelper.LengthOf<string>(name, 796, 831) > 0) {
								headerText.Append(name).Append(":");
							}
							headerText.Append(" ").Append(value).Append("\r\n");
						}
						// Only Subject, From and Reply-To values are header-decoded before being
						// appended. A Content-Type header updates the codec's content type and the
						// charset of the body buffer.
						if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "Content-Type")) {
							((BufferDefaults)this).HeaderCodec.SetContentType(value);
							if (bodyBuffer != null) {
								bodyBuffer.SetCharset(((BufferDefaults)this).HeaderCodec.GetContentCharset());
							}
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "Subject") || TextCodec3.EqualsIgnoreCase(lastHeaderName, "From") || TextCodec3.EqualsIgnoreCase(lastHeaderName, "Reply-To")) {
							value = ((BufferDefaults)this).HeaderCodec.DecodeHeader(value);
						}
						if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "from")) {
							fromAddress = AtomFeed.PadLeft<string, string>(fromAddress, value, 9, 48);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "reply-to")) {
							state.ReplyTo = AtomFeed.PadLeft<string, string>(state.ReplyTo, value, 862, 871);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "newsgroups")) {
							state.Newsgroups = AtomFeed.PadLeft<string, string>(state.Newsgroups, value, 754, 715);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "references")) {
							state.References = AtomFeed.PadLeft<string, string>(state.References, value, BufferDefaults.Seed, 647);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "organization")) {
							organization = AtomFeed.PadLeft<string, string>(organization, value, 618, 595);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "subject")) {
							state.Subject = AtomFeed.PadLeft<string, string>(state.Subject, value, 404, 429);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "message-id")) {
							messageId = AtomFeed.PadLeft<string, string>(messageId, value, 468, 493);
						}
						else if (TextCodec3.EqualsIgnoreCase(lastHeaderName, "date")) {
							date = AtomFeed.PadLeft<string, string>(date, value, 193, 248);
						}
					}
				}
				break;
			case 2:
			case 3:
				// The first call in state 2 starts the receive transfer and resets the line count;
				// an empty segment on that call is not written.
				if (receiveState == 2) {
					OpenMime(1);
					base.ReceiveState = 3;
					base.BodyLineCount = 0L;
					state.AtLineStart = true;
					if (aa.Length == 0) {
						break;
					}
				}
				// Dot-unstuffing applies only to segments that begin a line: a lone "." ends the
				// body, and "..foo" is written as ".foo".
				if (state.AtLineStart && aa.Length > 0 && aa[0] == 46) {
					if (aa.Length == 1) {
						this.CloseStreams();
						CloseMime(1);
						base.ReceiveState = 0;
						break;
					}
					aa = TextCodec3.CopySegment(aa, 1, aa.Length - 1);
				}
				// AtLineStart records whether the next segment begins a new line, because segments
				// with ac false continue the current line.
				state.AtLineStart = ac;
				try {
					WriteLine(aa, ac ? BufferDefaults.CrLf : BufferDefaults.EmptyBytes);
				}
				catch (PgpException ex) {
					ReportError(ex);
					FireError(ex);
				}
				if (ac) {
					base.BodyLineCount++;
				}
				if (!(bodyBuffer == null || base.BodyLimit != 0L && base.BodyLineCount > base.BodyLimit)) {
					bodyBuffer.WriteBytes(aa);
					if (ac) {
						bodyBuffer.AppendBytes(BufferDefaults.CrLf);
					}
				}
				// Progress counts the CRLF of each completed line as 2 extra bytes.
				base.TransferredCount += aa.Length + (ac ? 2 : 0);
				NotifyData(1, base.TransferredCount, aa, ac);
				break;
			default:
				state.LineBuffer.WriteBytes(aa);
				// A line buffer that is empty or holds a single "." ends the list, so an empty
				// line also stops the reply.
				bool endOfList = !(state.LineBuffer.GetCount() != 0 && (state.LineBuffer.GetCount() != 1 || state.LineBuffer.GetBytes()[0] != 46));
				if (endOfList) {
					base.ReceiveState = 0;
				}
				else if (ac) {
					try {
						switch (base.ReceiveState) {
						case 4:
							ParseGroupLine(state.LineBuffer.ReadString());
							break;
						case 5:
							ParseOverviewLine(state.LineBuffer.ReadString());
							break;
						case 6:
							this.ParseSearchLine(state.LineBuffer.ReadString());
							break;
						}
					}
					catch (PgpException ex) {
						FireError(ex);
					}
					state.LineBuffer.Clear();
				}
				break;
			}
		}
		public override void OpenMime(int aa) {
			if (state.Handler != null) {
				state.Handler.OnStartTransfer(aa);
			}
		}
		public override void CloseMime(int aa) {
			if (state.Handler != null) {
				state.Handler.OnEndTransfer(aa);
			}
		}
		public void NotifyData(int aa, int ac, byte[] ad, bool ae) {
			if (state.Handler != null) {
				state.Handler.OnTransfer(aa, ac, Buffers[aa].GetPercent(ac), ad, ae);
			}
		}
		public override void NotifyBytes(int aa, long ac, byte[] ad) {
			if (state.Handler != null) {
				state.Handler.OnTransfer(aa, ac, Buffers[aa].GetPercent(ac), ad, false);
			}
		}
		public override void ReportMessage(int aa, string ac) {
			if (state.Handler != null) {
				state.Handler.OnError(aa, ac);
			}
		}
		/// <summary>
		/// A line with an empty name normally continues the last header. With HeaderLimit 0, every
		/// line is treated as a new header and none are stored. New headers are stored only while
		/// the count is below the limit, but the handler is notified of every line.
		/// </summary>
		public void AddHeaderLine(string aa, string ac) {
			bool newHeader = StringLengthHelper.LengthOf<string>(aa, 342, 373) != 0 || state.HeaderLimit == 0 || state.HeaderLimit != -1 && state.Headers.ItemCount() > state.HeaderLimit;
			if (!newHeader) {
				((TokenBuilder)state.Headers.GetLast()).AppendToken(ac);
			}
			else if (!(state.HeaderLimit != -1 && state.Headers.ItemCount() >= state.HeaderLimit)) {
				state.Headers.AddItem(new TokenBuilder(aa, ac));
			}
			if (state.Handler != null) {
				state.Handler.OnHeader(aa, ac);
			}
		}
		/// <summary>
		/// Once groupInfoLimit is reached, entries are no longer stored, but the handler still
		/// receives every group.
		/// </summary>
		public void AddGroupInfo(string aa, long ac, long ad, bool ae) {
			if (!(groupInfoLimit != -1 && state.GroupInfos.ItemCount() >= groupInfoLimit)) {
				state.GroupInfos.AddItem(new FileEntry(aa, ac, ad, ae));
			}
			if (state.Handler != null) {
				state.Handler.OnGroupList(aa, ac, ad, ae);
			}
		}
		/// <summary>
		/// Once ArticleInfoLimit is reached, entries are no longer stored, but OnGroupOverview
		/// still fires for every overview line.
		/// </summary>
		public void AddArticleInfo(long aa, string ac, string ad, string ae, string ag, string ah, long aj, long al, string am) {
			if (!(ArticleInfoLimit != -1 && ArticleInfos.ItemCount() >= ArticleInfoLimit)) {
				ArticleInfos.AddItem(new RequestOptions(aa, ac, ad, ae, ag, ah, aj, al, am));
			}
			if (state.Handler != null) {
				state.Handler.OnGroupOverview(aa, ac, ad, ae, ag, ah, aj, al, am);
			}
		}
		public void OnArticleNumber(long aa, string ac) {
			if (state.Handler != null) {
				state.Handler.OnGroupSearch(aa, ac);
			}
		}
		public override void WriteLog(int aa, string ac) {
			if (state.Handler != null) {
				state.Handler.OnLog(aa, ac);
			}
		}
	}
}
