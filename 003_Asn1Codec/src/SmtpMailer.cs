/*
 * Runs an SMTP client session over the inherited socket transport, and can instead write the same
 * command dialogue into a queue file to be delivered later. Public calls go through ExecuteAction,
 * which marks the object busy under SyncRoot and connects when needed: greeting, EHLO or HELO,
 * optional StartSslDefault, and one of several AUTH methods. It then runs the chosen action and
 * disconnects afterwards if it opened the connection itself. A send builds headers with
 * BuildHeaders, and SendEnvelope then issues MAIL, RCPT and DATA and streams the body.
 * SendCommandWithStream carries most commands and checks the replies, and events reach the owner
 * only when it implements IFileSinkExtended.
 */
using System;
using System.IO;

namespace Asn1Codec {
  internal class SmtpMailer : SocketTransfer {

    /// <summary>
    /// Error codes this class passes to PgpException. ErrorProtocol covers any reply that does not
    /// start with 1, 2 or 3. ErrorBusy, also thrown as the literal 166, covers a call made while
    /// another action is running.
    /// </summary>
    public const int ErrorProtocol = 161;
    public const int ErrorConnection = 162;
    public const int ErrorSendFailed = 164;
    public const int ErrorQueueFailed = 165;
    public const int ErrorBusy = 166;
    protected internal const int StateIdle2 = 0;
    /// <summary>
    /// Action numbers that ExecuteAction dispatches on. The public wrappers below pass the same
    /// values as literals, and CurrentAction holds one of them while an action runs.
    /// </summary>
    protected internal const int ActionConnect = 1;
    protected internal const int ActionDisconnect = 2;
    protected internal const int ActionMail = 3;
    protected internal const int ActionReset = 4;
    protected internal const int ActionExpand = 5;
    protected internal const int ActionVerify = 6;
    protected internal const int ActionSaml = 7;
    protected internal const int ActionSoml = 8;
    protected internal const int ActionSendCommand = 9;
    protected internal const int ActionIdentify = 10;
    public const int StateNone = 0;
    public const int StateConnected = 1;
    public const int StateSending = 2;
    public const int PriorityUrgent = 4;
    public const int SensitivityPrivate = 6;
    public const int ActionSend = 7;
    /// <summary>
    /// Connect compares the remote port with BufferSize and TimeoutMs to choose its state-0 path.
    /// InitializeFields also uses BufferSize as the default remote port and as ExpectedCode.
    /// </summary>
    protected internal const int BufferSize = 25;
    protected internal const int ReplyCodeOk = 465;
    protected internal const int TimeoutMs = 587;

  private bool useEhlo;
  private string sender;
  private string otherHeaders;
  private string helloName;
  private string authPassword;
  /// <summary>
  /// When this is non-null, SendEnvelope writes every command and body byte here instead of to the
  /// server, and mail actions skip Connect.
  /// </summary>
  private BufferedStreamBase queueStream;
  /// <summary>
  /// When true, a delivered queue file is renamed to .sent instead of being deleted.
  /// </summary>
  private bool keepQueue;
  private string returnReceiptTo;
  private string dispositionTo;
  private int priority;
  private int sensitivity;
  /// <summary>
  /// Set only in the constructor. Every event forwarder below does nothing while it is null.
  /// </summary>
  private IFileSinkExtended listener;
  /// <summary>
  /// "*" means a Message-Id is generated on each send. Any other value, including empty or null, is
  /// used as it stands, and empty or null suppresses the header.
  /// </summary>
  private string messageIdSetting;
  private bool foldHeaders;
  /// <summary>
  /// Controls whether RSET precedes a live MAIL transaction and each replayed queue file.
  /// </summary>
  private bool sendRset;
  private string messageIdAlgorithm;
  /// <summary>
  /// Holds message values under unrelated names. Host is Reply-To, User is Subject, Realm is the
  /// message text, Domain is the return path, Title is the date setting and Token is the generated
  /// Message-Id. Strict is AllowEmptyTo, and Enabled, Verbose and Secure are StopOnTo, Cc and Bcc
  /// errors. Headers is the recipient list, Parameters the parsed headers, Query the authorization
  /// identity, and Path the command that action 10 sends.
  /// </summary>
  private ByteArrayScanner.ConnectionSettings settings;
  /// <summary>
  /// While true, SendCommandWithStream logs a placeholder instead of the command text.
  /// </summary>
  private bool hideCommand;
  internal bool isQueued;
  internal ByteEncoder queueFolder;
  internal bool isTracing;
  internal NamespaceList recipients;
  internal TextBuilder headerBuilder;
  internal int bufferLength;
  internal BufferedStreamBase dataStream;
  internal IRecordReader fileInfo;
  internal IPackEmitter encoder;

    /// <summary>
    /// The owner becomes the event listener only if it implements IFileSinkExtended.
    /// InitializeFields then runs, and because it never touches listener, ResetState keeps the same
    /// listener.
    /// </summary>
    public SmtpMailer(object owner, object context) : base(owner, context) {
			settings = new ByteArrayScanner.ConnectionSettings();
			CurrentAction = 0;
			MaxLineLength = 72;
			useEhlo = true;
			settings.Enabled = true;
			settings.Verbose = true;
			settings.Secure = false;
			sender = "";
			settings.Host = "";
			settings.User = "";
			otherHeaders = "";
			settings.Realm = "";
			helloName = "";
			settings.Path = "";
			AuthUserName = "";
			authPassword = "";
			settings.Domain = "";
			queueStream = null;
			keepQueue = false;
			MessageData = BufferDefaults.EmptyData;
			returnReceiptTo = "";
			dispositionTo = "";
			priority = 0;
			ImportanceLevel = 0;
			sensitivity = 0;
			listener = null;
			settings.Title = "*";
			DateText = "";
			messageIdSetting = "*";
			settings.Token = "";
			settings.Strict = false;
			settings.Headers = new NamespaceList();
			settings.Parameters = new NamespaceList();
			HeaderText = "";
			foldHeaders = true;
			sendRset = true;
			settings.Query = "";
			messageIdAlgorithm = "SHA1";
			if (owner is IFileSinkExtended) {
				listener = (IFileSinkExtended) owner;
			}
			InitializeFields();
		}

		public override void ResetState() {
			InitializeFields();
		}

        /// <summary>
        /// Restores every setting to its default, including the authentication values, the hello
        /// name and EHLO use. ClearSession, called near the end, clears only the per-message
        /// values.
        /// </summary>
        private void InitializeFields() {
			CurrentAction = 0;
			MaxLineLength = 72;
			useEhlo = true;
			settings.Enabled = true;
			settings.Verbose = true;
			settings.Secure = false;
			sender = "";
			settings.Host = "";
			settings.User = "";
			otherHeaders = "";
			settings.Realm = "";
			helloName = "";
			settings.Path = "";
			AuthUserName = "";
			authPassword = "";
			settings.Domain = "";
			queueStream = null;
			keepQueue = false;
			MessageData = BufferDefaults.EmptyData;
			returnReceiptTo = "";
			dispositionTo = "";
			priority = 0;
			ImportanceLevel = 0;
			sensitivity = 0;
			settings.Title = "*";
			DateText = "";
			messageIdSetting = "*";
			settings.Token = "";
			settings.Strict = false;
			settings.Headers = new NamespaceList();
			settings.Parameters = new NamespaceList();
			HeaderText = "";
			foldHeaders = true;
			sendRset = true;
			settings.Query = "";
			messageIdAlgorithm = "SHA1";
			SetHttpPolicy(BufferDefaults.DefaultPolicy);
			// A PgpException from these two setters is swallowed so that a reset still completes.
			try {
				SetProgressForwarding(4096);
				SetRemotePort(BufferSize);
			} catch (PgpException) {
			}
			ClearSession();
			ExpectedCode = BufferSize;
		}

		/// <summary>
		/// Status 6 selects the Kerberos branch in Connect. Before the base class stores it, this
		/// status also turns on UseSystemSspi.
		/// </summary>
		public override void SetStatus(int status) {
			if (status == 6) {
				((FirewallClient) this).UseSystemSspi = true;
			}
			base.SetStatus(status);
		}

        /// <summary>
        /// A query entry returns the current value as text, and any other entry stores the new
        /// value and returns an empty string. Unknown names go to the base class. Several names map
        /// to differently named stores; for example, StopOnBccErrors is kept in settings.Secure.
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 setting) {
			if (setting.Is("KeepQueue")) {
				if (setting.IsQuery()) {
					return "" + keepQueue;
				}
				keepQueue = setting.BoolValue();
			} else if (setting.Is("MaxHeaderLength")) {
				if (setting.IsQuery()) {
					return "" + GetMaxHeaderLength();
				}
				SetMaxHeaderLength(setting.IntValue());
			} else if (setting.Is("AllowEmptyTo")) {
				if (setting.IsQuery()) {
					return "" + GetAllowEmptyTo();
				}
				SetAllowEmptyTo(setting.BoolValue());
			} else if (setting.Is("Hello")) {
				if (setting.IsQuery()) {
					return "" + GetHelloName();
				}
				SetHelloName(setting.StringValue());
			} else if (setting.Is("StopOnBccErrors")) {
				if (setting.IsQuery()) {
					return "" + settings.Secure;
				}
				settings.Secure = setting.BoolValue();
			} else if (setting.Is("StopOnToErrors")) {
				if (setting.IsQuery()) {
					return "" + settings.Enabled;
				}
				settings.Enabled = setting.BoolValue();
			} else if (setting.Is("StopOnCcErrors")) {
				if (setting.IsQuery()) {
					return "" + settings.Verbose;
				}
				settings.Verbose = setting.BoolValue();
			} else if (setting.Is("OtherHeaders")) {
				if (setting.IsQuery()) {
					// Returns GetBodyText, which is virtual, so a subclass can report something
					// other than the stored otherHeaders.
					return GetBodyText();
				}
				SetOtherHeaders(setting.TextValue());
			} else if (setting.Is("ReturnPath")) {
				if (setting.IsQuery()) {
					return GetReplyPath();
				}
				SetReplyPath(setting.TextValue());
			} else if (setting.Is("FoldHeaders")) {
				if (setting.IsQuery()) {
					return "" + foldHeaders;
				}
				foldHeaders = setting.BoolValue();
			} else if (setting.Is("AuthorizationIdentity")) {
				if (setting.IsQuery()) {
					return "" + settings.Query;
				}
				settings.Query = setting.StringValue();
			} else if (setting.Is("MessageIdAlgorithm")) {
				if (setting.IsQuery()) {
					return messageIdAlgorithm;
				}
				messageIdAlgorithm = setting.StringValue();
			} else if (setting.Is("SendRSET")) {
				if (setting.IsQuery()) {
					return "" + sendRset;
				}
				sendRset = setting.BoolValue();
			} else {
				return base.ApplySetting(setting);
			}
			return "";
		}

		/// <summary>
		/// Runs action 1, which connects and leaves the connection open, because wasConnected
		/// counts as true for that action.
		/// </summary>
		public void IsConnected() {
			ExecuteAction(1);
		}

        public void GetHost() {
			ExecuteAction(2);
		}

        /// <summary>
        /// Replaces the whole recipient list with one kind-0 entry and runs action 5. That action
        /// sends EXPN for the joined kind-0 addresses and passes each positive reply line to
        /// LogLine.
        /// </summary>
        public void AddRecipient(string address) {
			settings.Headers.Clear();
			settings.Headers.Add(new TaggedValue2("", address, "", 0));
			ExecuteAction(5);
		}

        /// <summary>
        /// Delivers every file that QueueStatusChecker accepts, over one connection that the
        /// finally block closes even when a file fails. An exception from one file stops the
        /// remaining files. A missing directory throws 202 before any connection is made.
        /// </summary>
        public void SetSourcePath(string queueDir) {
			ByteEncoder directory = new ByteEncoder(queueDir);
			queueDir = directory.GetAbsolutePath();
			if (!directory.Exists()) {
				throw new PgpException(202, "Could not find QueueDir \"" + queueDir + "\".");
			}
			string[] files = directory.List(new QueueStatusChecker());
			if (files.Length != 0) {
				try {
					Connect();
					for (int i = 0; i < files.Length; i++) {
						SendQueuedFile(queueDir, files[i]);
					}
				} finally {
					Disconnect();
					IsFlagSet();
				}
			}
		}

        /// <summary>
        /// Renaming the file to .sending claims it before anything is sent. Command lines up to
        /// DATA are sent one by one with reply checks, and everything after them is streamed as raw
        /// body bytes.
        /// </summary>
        private void SendQueuedFile(string directory, string fileName) {
			EnsureStarted();
			ByteEncoder file = null;
			RandomAccessStream reader = null;
			if (!directory.EndsWith(ByteEncoder.Separator)) {
				directory = directory + ByteEncoder.Separator;
			}
			string path = directory + fileName;
			// basePath drops the extension. For /q/abc.queued it is /q/abc, which gives
			// /q/abc.sending, /q/abc.sent and /q/abc.failed.
			string basePath = TextCodec3.SubstringRange(path, 0, path.LastIndexOf("."));
			bool sent = false;
			try {
				try {
					file = new ByteEncoder(path);
					if (!file.RenameTo(new ByteEncoder(basePath + ".sending"))) {
						throw new PgpException(306, "Could not create file \"" + basePath + ".sending\".");
					}
					file = new ByteEncoder(basePath + ".sending");
					reader = new RandomAccessStream(file.GetAbsolutePath(), "r");
					// SendEnvelope never writes RSET into a queue file, so it is sent here when
					// enabled.
					if (sendRset) {
						SetInputPath("RSET");
					}
					// Reading stops at the DATA line, an empty line or end of file. The DATA line
					// itself is sent, so the server expects the body that follows.
					string line = reader.ReadLine();
					while (!string.IsNullOrEmpty(line)) {
						SetInputPath(line);
						if (line == "DATA") {
							break;
						}
						line = reader.ReadLine();
					}
					// A limit of 0 means no limit is configured, so 65536-byte blocks are read.
					byte[] buffer = new byte[GetOutBufferLimit() == 0 ? 65536 : GetOutBufferLimit()];
					int count;
					OpenMime(0);
					while ((count = reader.ReadBlock(buffer, 0, buffer.Length)) > 0) {
						SendBlock(buffer, 0, count, 2);
					}
					CloseMime(0);
					// Sends nothing new. It waits for and checks the reply to the body, which in a
					// queue file ends with the lone dot line written by SendEnvelope.
					SetInputPath(null);
					sent = true;
				} catch (IOException) {
					throw new PgpException(305, "Could not read file.");
				}
			} finally {
				try {
					if (reader != null) {
						reader.Close();
					}
				} catch (IOException) {
				}
				// Failures to rename or delete throw from this finally block, after the reader has
				// been closed.
				if (sent) {
					if (keepQueue) {
						if (!file.RenameTo(new ByteEncoder(basePath + ".sent"))) {
							throw new PgpException(306, "Could not create file \"" + basePath + ".sent\".");
						}
					} else {
						if (!file.Delete()) {
							throw new PgpException(304, "Could not delete file \"" + basePath + ".sending\".");
						}
					}
				} else {
					if (!file.RenameTo(new ByteEncoder(basePath + ".failed"))) {
						throw new PgpException(306, "Could not create file \"" + basePath + ".failed\".");
					}
				}
			}
		}

        /// <summary>
        /// Writes a complete MAIL transaction into a new temporary file in queueDir instead of
        /// sending it. While queueStream is open, SendMessage skips Connect and no replies are
        /// awaited. The stream is closed even when building the message fails.
        /// </summary>
        public string QueueMessage(string queueDir) {
			ByteEncoder file = ByteEncoder.CreateTempFile(queueDir);
			string path = file.GetAbsolutePath();
			try {
				OpenQueueStream(path);
				SendMessage();
			} finally {
				CloseQueueStream();
			}
			// The file is then renamed to a .queued name, with suffixes tried if a rename fails.
			// For /q/abc.tmp it tries /q/abc.queued, then /q/abc_0.queued, /q/abc_1.queued, and so
			// on, and the loop ends after 10000 further attempts.
			string basePath = TextCodec3.SubstringRange(path, 0, path.LastIndexOf("."));
			int attempt = 0;
			while (!file.RenameTo(new ByteEncoder(basePath + ".queued")) && attempt < 10000) {
				basePath = TextCodec3.SubstringRange(path, 0, path.LastIndexOf(".")) + "_" + attempt++;
			}
			return file.GetAbsolutePath();
		}

        public void GetCompressionLevel() {
			ExecuteAction(4);
		}

        /// <summary>
        /// Action 3 sends with MAIL FROM. QueueMessage calls this virtual method to produce the
        /// queued transaction.
        /// </summary>
        public virtual void SendMessage() {
			ExecuteAction(3);
		}

        /// <summary>
        /// Action 7 uses SAML as the envelope verb.
        /// </summary>
        public void EndAllElements() {
			ExecuteAction(7);
		}

        /// <summary>
        /// Action 9 uses SEND as the envelope verb.
        /// </summary>
        public void GetLevel() {
			ExecuteAction(9);
		}

        /// <summary>
        /// Action 8 uses SOML as the envelope verb.
        /// </summary>
        public void ReadOutputBytes() {
			ExecuteAction(8);
		}

        /// <summary>
        /// Replaces the recipient list with the address and sends VRFY. Verify then replaces the
        /// list again, with one entry holding the server's reply text.
        /// </summary>
        public void VerifyAddress(string address) {
			settings.Headers.Clear();
			settings.Headers.Add(new TaggedValue2("", address, "", 0));
			ExecuteAction(6);
		}

        /// <summary>
        /// When a stream is set, SourcePath is cleared so that no file path is sent alongside the
        /// stream.
        /// </summary>
        public void SetMessageStream(BufferedStreamBase stream) {
			SetReadStream(stream);
			if (ReadStream != null) {
				SourcePath = "";
			}
		}

        /// <summary>
        /// Sends text without the reply-class check of SendCommandWithStream. In this class it is
        /// called only to end a failed XOAUTH2 exchange.
        /// </summary>
        private void SendRaw(string text) {
			WriteLog(0, text);
			SendCommand(text, "\r\n");
			WriteLog(1, ResponseText);
		}

        /// <summary>
        /// A null command is not logged. It is used where only a server reply is awaited, such as
        /// the greeting right after connecting.
        /// </summary>
        internal void SetInputPath(string command) {
			SendCommandWithStream(command, null);
		}

        /// <summary>
        /// Hides the command from the log. The finally block restores logging even when the command
        /// fails.
        /// </summary>
        private void SendSecret(string command) {
			hideCommand = true;
			try {
				SetInputPath(command);
			} finally {
				hideCommand = false;
			}
		}

        /// <summary>
        /// Given an output stream, the command line is written there and the method returns without
        /// reading any reply. Otherwise the command is sent and reply lines are checked until a
        /// final one arrives.
        /// </summary>
        internal void SendCommandWithStream(string command, BufferedStreamBase output) {
			if (command != null) {
				WriteLog(0, hideCommand ? "[credentials hidden]" : command);
			}
			if (output != null) {
				try {
					output.Write(TextCodec3.EncodeDefault(command + "\r\n"));
				} catch (IOException ex) {
					throw new PgpException(304, ex.Message);
				}
				return;
			}
			SendCommand(command, "\r\n");
			bool failed = false;
			while (true) {
				WriteLog(1, ResponseText);
				// 1xx waits for another line. 2xx ends the call unless the fourth character is
				// '-': 250-SIZE continues and a later 250 OK ends it. 3xx ends the call, and
				// anything else, or an empty reply, throws ErrorProtocol.
				int length = ResponseText == null ? 0 : ResponseText.Length;
				if (length > 0) {
					switch (ResponseText[0]) {
						case '1':
							break;
						case '2':
							if (length <= 3) {
								return;
							}
							// During EXPN (action 5), each positive reply line goes to LogLine
							// without its three-digit code and separator.
							if (CurrentAction == 5) {
								LogLine(TextCodec3.SubstringFrom(ResponseText, 4));
							}
							if (ResponseText[3] != '-') {
								return;
							}
							break;
						case '3':
							return;
						default:
							failed = true;
							break;
					}
				} else {
					failed = true;
				}
				if (failed) {
					throw new PgpException(ErrorProtocol, "SMTP protocol error. " + ResponseText + ".");
				}
				// The loop inspects ResponseText again, so Flush must bring in the next reply line
				// for continuation and 1xx replies to terminate.
				Flush();
			}
		}

        /// <summary>
        /// Any exception from EHLO falls back to HELO with the same name.
        /// </summary>
        private void SendHello(string name) {
			if (useEhlo) {
				try {
					SetInputPath("EHLO " + name);
				} catch (Exception) {
					SetInputPath("HELO " + name);
				}
			} else {
				SetInputPath("HELO " + name);
			}
		}

        private string ExtractAddress(string address) {
			int start = address.IndexOf('<') + 1;
			int end = address.IndexOf('>');
			if (end == -1) {
				end = address.Length;
			}
			if (end - start > 256) {
				end = start + 256;
			}
			return TextCodec3.SubstringRange(address, start, end);
		}

        private NamespaceList ParseHeaderList(string text) {
			NamespaceList list = new NamespaceList();
			HeaderParser.Parse(list, text);
			return list;
		}

        /// <summary>
        /// Rebuilds the headers without regenerating Date or Message-Id and returns them in parsed
        /// form.
        /// </summary>
        public NamespaceList GetSyncFlag() {
			BuildHeaders(false);
			return settings.Parameters;
		}

        public string GetHeaders() {
			BuildHeaders(false);
			return HeaderText;
		}

        /// <summary>
        /// With folding off, the limit becomes int.MaxValue. encode true runs the value through
        /// EncodeHeader, and false only folds the joined name and value.
        /// </summary>
        private string FormatHeader(string name, string value, bool encode) {
			int maxLength = foldHeaders ? MaxLineLength : int.MaxValue;
			if (encode) {
				return HeaderEncoder.EncodeHeader(name, value, maxLength);
			}
			return HeaderEncoder.FoldHeader(name + value, maxLength);
		}

        /// <summary>
        /// The token type follows messageIdAlgorithm, compared without regard to case. Any value
        /// other than md5 or sha256, including the default SHA1, keeps type 7.
        /// </summary>
        private string GenerateMessageId() {
			int tokenType = 7;
			if (TextCodec3.EqualsIgnoreCase("md5", messageIdAlgorithm)) {
				tokenType = 6;
			} else if (TextCodec3.EqualsIgnoreCase("sha256", messageIdAlgorithm)) {
				tokenType = 15;
			}
			return "<" + AddressUtil.NormalizeAddress(AddressUtil.BuildToken(this, tokenType), sender) + ">";
		}

        /// <summary>
        /// refresh true generates a new Date and Message-Id when they are automatic ("*"). refresh
        /// false reuses the last generated values, so repeated previews show the same headers.
        /// </summary>
        public void BuildHeaders(bool refresh) {
			// Other headers that begin with CRLF are taken as the complete header block. Every
			// generated header is skipped, and only the leading CRLF is removed.
			if (GetBodyText().StartsWith("\r\n", StringComparison.Ordinal)) {
				HeaderText = GetBodyText().Substring(2);
				settings.Parameters = ParseHeaderList(HeaderText);
				return;
			}
			TextBuilder headers = new TextBuilder();
			string to = GetToAddress();
			if (!string.IsNullOrEmpty(to)) {
				headers.Append(FormatHeader("To: ", to, true) + "\r\n");
			}
			if (!string.IsNullOrEmpty(sender)) {
				headers.Append(FormatHeader("From: ", sender, true) + "\r\n");
			}
			// A default Content-Type is added only when a charset is set and the other headers do
			// not already start a line with content-type:, compared without regard to case.
			if (!string.IsNullOrEmpty(HeaderEncoder.GetCharset())) {
				int index = GetBodyText().ToLower().IndexOf("content-type:", StringComparison.Ordinal);
				// In "X-A: 1\r\nContent-Type: x" the match is at index 8 and the last CRLF is at
				// 6, and 6+2 = 8, so it counts. In "X-Content-Type: x" the match is at 2 and the
				// search gives -1, and -1+2 ≠ 2, so it does not.
				bool hasContentType = index != -1 && (index <= 0 || GetBodyText().LastIndexOf("\r\n", index, StringComparison.Ordinal) + 2 == index);
				if (!hasContentType) {
					headers.Append(FormatHeader("Content-Type: ", "text/plain; charset=" + HeaderEncoder.GetCharset(), false) + "\r\n");
				}
			}
			if (!string.IsNullOrEmpty(settings.User)) {
				headers.Append(FormatHeader("Subject: ", settings.User, true) + "\r\n");
			}
			if (!string.IsNullOrEmpty(settings.Host)) {
				headers.Append(FormatHeader("Reply-To: ", settings.Host, true) + "\r\n");
			}
			string date = "";
			// "*" means automatic: a refresh stores a new RFC date in DateText, and otherwise the
			// last one is reused. Any other Title is sent as the literal Date value.
			if (settings.Title == "*") {
				if (refresh) {
					DateText = DateValue.FormatRfc();
				}
				if (!string.IsNullOrEmpty(DateText)) {
					date = DateText;
				}
			} else {
				date = settings.Title;
			}
			if (!string.IsNullOrEmpty(date)) {
				headers.Append(FormatHeader("Date: ", date, false) + "\r\n");
			}
			string messageId = "";
			// Works like Date. An automatic id is kept in settings.Token between refreshes, and
			// any other setting is used verbatim.
			if (messageIdSetting == "*") {
				if (refresh) {
					settings.Token = GenerateMessageId();
				}
				if (!string.IsNullOrEmpty(settings.Token)) {
					messageId = settings.Token;
				}
			} else {
				messageId = messageIdSetting;
			}
			if (!string.IsNullOrEmpty(messageId)) {
				headers.Append(FormatHeader("Message-Id: ", messageId, false) + "\r\n");
			}
			string cc = GetCcAddress();
			if (!string.IsNullOrEmpty(cc)) {
				headers.Append(FormatHeader("Cc: ", cc, true) + "\r\n");
			}
			if (!string.IsNullOrEmpty(returnReceiptTo)) {
				headers.Append("Return-Receipt-To: " + returnReceiptTo + "\r\n");
			}
			if (!string.IsNullOrEmpty(dispositionTo)) {
				headers.Append("Disposition-Notification-To: " + dispositionTo + "\r\n");
			}
			// Values outside 1 to 3, including the default 0, add no header. The same holds for
			// importance and sensitivity below.
			switch (priority) {
				case 1:
					headers.Append("Priority: Normal\r\n");
					break;
				case 2:
					headers.Append("Priority: Urgent\r\n");
					break;
				case 3:
					headers.Append("Priority: Non-Urgent\r\n");
					break;
			}
			switch (ImportanceLevel) {
				case 1:
					headers.Append("Importance: High\r\n");
					break;
				case 2:
					headers.Append("Importance: Normal\r\n");
					break;
				case 3:
					headers.Append("Importance: Low\r\n");
					break;
			}
			switch (sensitivity) {
				case 1:
					headers.Append("Sensitivity: Personal\r\n");
					break;
				case 2:
					headers.Append("Sensitivity: Private\r\n");
					break;
				case 3:
					headers.Append("Sensitivity: Company-Confidential\r\n");
					break;
			}
			// The caller's other headers are appended last, after every generated header.
			if (GetBodyText().Length > 0) {
				headers.Append(GetBodyText());
			}
			// Both branches set HeaderText and settings.Parameters together, so the parsed list
			// always matches the text.
			HeaderText = headers.ToText();
			settings.Parameters = ParseHeaderList(HeaderText);
		}

        /// <summary>
        /// Throws when no sender is set. Both checks run before anything is sent or written.
        /// </summary>
        private void SendEnvelope(string command) {
			if (string.IsNullOrEmpty(sender)) {
				throw new PgpException(ErrorSendFailed, "Please specify a sender (From).");
			}
			// At least one kind-0 (To) entry must exist unless AllowEmptyTo is set. Entries with
			// an empty address count here, although the RCPT loop skips them.
			bool hasTo = false;
			for (int i = 0; i < settings.Headers.ItemCount(); i++) {
				if (GetRecipient(i).GetCount() == 0) {
					hasTo = true;
					break;
				}
			}
			if (!hasTo && !settings.Strict) {
				throw new PgpException(165, "Please specify a recepient (To).");
			}
			// RSET goes only to a live server and is never written into a queue file.
			if (queueStream == null && sendRset) {
				SetInputPath("RSET");
			}
			// The envelope sender is ReturnPath when one is set, otherwise the From value, reduced
			// to the bare address.
			SendCommandWithStream(command + " FROM: <" + ExtractAddress(!string.IsNullOrEmpty(settings.Domain) ? settings.Domain : sender) + ">", queueStream);
			for (int i = 0; i < settings.Headers.ItemCount(); i++) {
				TaggedValue2 recipient = GetRecipient(i);
				if (string.IsNullOrEmpty(recipient.GetSecondText())) {
					continue;
				}
				try {
					// The entry's label text, when present, is appended as RCPT parameters.
					string parameters = !string.IsNullOrEmpty(recipient.GetLabelText()) ? " " + recipient.GetLabelText() : "";
					SendCommandWithStream("RCPT TO: <" + recipient.GetSecondText() + ">" + parameters, queueStream);
				} catch (PgpException ex) {
					// Each kind is checked against its own flag: To against Enabled, Cc against
					// Verbose and Bcc against Secure. For a failing Cc with Verbose false, the
					// second clause is false, so the error is reported and sending continues. Any
					// other kind rethrows.
					bool stop = (recipient.GetCount() != 0 || settings.Enabled)
						&& (recipient.GetCount() != 1 || settings.Verbose)
						&& (recipient.GetCount() != 2 || settings.Secure);
					if (!stop) {
						ReportError(ex);
					} else {
						throw;
					}
				}
			}
			SendCommandWithStream("DATA", queueStream);
			// GetHeaders rebuilds with refresh false and so reuses the Date and Message-Id that
			// PerformMailAction just generated. The extra CRLF ends the header block.
			SendTo(GetHeaders() + "\r\n", queueStream);
			byte[] body = GetMessageBytes();
			// The total counts the in-memory body plus the file length and is used for progress.
			// When both are zero and no stream applies, only the final dot is sent.
			long fileLength = GetLength();
			long total = fileLength + body.Length;
			// The caller's stream is used only when there is no file data and its base stream is
			// readable.
			bool useStream = fileLength == 0L && ReadStream != null && ReadStream.BaseStream != null && ReadStream.BaseStream.CanRead;
			if (total != 0L || useStream) {
				Buffers[0].TotalBytes = total;
				BytesReceived = 0L;
				OpenMime(0);
				object data = new ByteBuffer3().Load(body);
				SendBuffer(SmtpDataFilter.Apply(data as ByteBuffer3).ToArray(), 2, queueStream);
				if (fileLength != 0L) {
					SendFileData(SourcePath, 2, 1, false, queueStream);
				}
				if (useStream) {
					// Failures while reading the caller's stream are swallowed, so the message
					// ends with whatever was already sent.
					try {
						SendStreamData(ReadStream, 2, 1, false, queueStream);
					} catch (Exception) {
					}
				}
				CloseMime(0);
			}
			// The lone dot line ends DATA. On a live connection its reply is checked like any
			// other.
			SendTo("\r\n", queueStream);
			SendCommandWithStream(".", queueStream);
		}

        /// <summary>
        /// Regenerates the automatic Date and Message-Id on every send, then runs the envelope with
        /// the verb for the action: 3 MAIL, 7 SAML, 8 SOML, 9 SEND.
        /// </summary>
        private void PerformMailAction(int action) {
			BuildHeaders(true);
			switch (action) {
				case 8:
					SendEnvelope("SOML");
					break;
				case 7:
					SendEnvelope("SAML");
					break;
				case 9:
					SendEnvelope("SEND");
					break;
				case 3:
					SendEnvelope("MAIL");
					break;
			}
		}

        /// <summary>
        /// Sends EXPN with the kind-0 addresses encoded like a header, limited by MaxLineLength.
        /// </summary>
        private void Expand() {
			SetInputPath(HeaderEncoder.EncodeHeader("EXPN ", GetToAddress(), MaxLineLength));
		}

        private void Verify() {
			SetInputPath(HeaderEncoder.EncodeHeader("VRFY ", GetToAddress(), MaxLineLength));
			settings.Headers.Clear();
			settings.Headers.Add(new TaggedValue2("", ResponseText, "", 0));
		}

        /// <summary>
        /// Clears only per-message values and the recipient list. Connection, authentication and
        /// hello settings are kept.
        /// </summary>
        protected internal virtual void ClearSession() {
			settings.Token = "";
			DateText = "";
			settings.Domain = "";
			returnReceiptTo = "";
			dispositionTo = "";
			SourcePath = "";
			settings.Realm = "";
			otherHeaders = "";
			settings.User = "";
			settings.Host = "";
			sender = "";
			messageIdSetting = "*";
			settings.Title = "*";
			priority = 0;
			ImportanceLevel = 0;
			sensitivity = 0;
			settings.Headers.Clear();
		}

        internal override void OverrideProtocolVersion() {
			ProtocolVersion = 3;
		}

        /// <summary>
        /// Returns at once when already connected. An empty hello name falls back to the local host
        /// name. Any PgpException during setup disconnects before it is rethrown.
        /// </summary>
        private void Connect() {
			if (IsConnected2()) {
				return;
			}
			string name = helloName;
			if (string.IsNullOrEmpty(helloName)) {
				name = HashtableUtil.GetLocalHostName();
			}
			WriteLog(2, "Connecting to mail server.");
			base.ReceiveAll();
			bool greeted = false;
			try {
				// State 0 on one of the two ports, and state 2, read the greeting and send hello
				// before StartSslDefault. States 0 and 1 call StartSslDefault first, and state 3
				// does neither.
				switch (GetConnectionState()) {
					case 0:
						if (GetRemotePort() == BufferSize || GetRemotePort() == TimeoutMs) {
							goto case 2;
						}
						StartSslDefault();
						break;
					case 2:
						SetInputPath(null);
						greeted = true;
						SendHello(name);
						SetInputPath("");
						StartSslDefault();
						break;
					case 1:
						StartSslDefault();
						break;
					case 3:
						break;
				}
				// The greeting is read here unless the state-2 path has already read it.
				if (!greeted) {
					SetInputPath(null);
				}
				// Hello is sent again on every path, including after StartSslDefault.
				SendHello(name);
				StreamCodec codec = new StreamCodec(null, SyncRoot);
				codec.operation = 1;
				codec.SetLineBreak(false);
				// The authentication method follows base.Status. Statuses without a case,
				// including 3 and 5, send no AUTH command.
				switch (base.Status) {
					case 0:
						// LOGIN runs only when both user name and password are non-empty. Each
						// value is encoded by the StreamCodec, and the password is sent through
						// SendSecret so that it is not logged.
						if (!string.IsNullOrEmpty(AuthUserName) && !string.IsNullOrEmpty(authPassword)) {
							SetInputPath("AUTH LOGIN");
							codec.SetInputBytes(TextCodec3.EncodeDefault(AuthUserName));
							codec.Process(2);
							SetInputPath(TextCodec3.DecodeAsciiOrLatin1(codec.GetBuffer()));
							codec.SetInputBytes(TextCodec3.EncodeDefault(authPassword));
							codec.Process(2);
							SendSecret(TextCodec3.DecodeAsciiOrLatin1(codec.GetBuffer()));
						}
						break;
					case 1:
						SetInputPath("AUTH CRAM-MD5");
						// The challenge is the text after the first space of the 334 reply.
						string challenge = TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1);
						string answer = TextCodec3.DecodeAsciiOrLatin1(ComputeCramMd5Response(TextCodec3.EncodeDefault(challenge), AuthUserName, authPassword));
						SetInputPath(answer);
						break;
					case 2:
						// NTLM takes two steps: an initial token, then a reply built from the
						// server's challenge, which is the text from the first space onward.
						SetInputPath("AUTH NTLM " + GetAuthToken("NTLM", AuthUserName, authPassword, GetRemoteHost(), ""));
						SetInputPath(GetAuthToken("NTLM", AuthUserName, authPassword, GetRemoteHost(), TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal))));
						break;
					case 6:
						// Without a configured SPN, "SMTP/" plus the remote host is used.
						string spn = GetKerberosSpn();
						if (string.IsNullOrEmpty(spn)) {
							spn = "SMTP/" + GetRemoteHost();
						}
						SetInputPath("AUTH GSSAPI " + GetAuthToken("Kerberos", AuthUserName, authPassword, spn, ""));
						SetInputPath(ContinueAuthToken(TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1), AuthUserName));
						break;
					case 7:
						BearerAuthenticator bearer = new BearerAuthenticator();
						bearer.SetMode(1);
						SendSecret("AUTH XOAUTH2 " + bearer.BuildAuthorization(AuthUserName, authPassword, settings.Query));
						// A 334 reply here carries an error detail. It is decoded from base64, an
						// empty line ends the exchange, and ErrorProtocol is thrown with the
						// detail.
						if (ResponseText.StartsWith("334 ", StringComparison.Ordinal)) {
							string detail = TextCodec3.SubstringFrom(ResponseText, 4);
							detail = detail.Trim();
							detail = TextCodec3.DecodeAsciiOrLatin1(TextCodec3.DecodeBase64Text(detail));
							SendRaw("\r\n");
							throw new PgpException(ErrorProtocol, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
						}
						break;
					case 4:
						// PLAIN sends user, password and authorization identity in one command
						// through SendSecret.
						NullSeparatedAuthenticator plain = new NullSeparatedAuthenticator();
						plain.SetMode(1);
						SendSecret("AUTH PLAIN " + plain.BuildAuthorization(AuthUserName, authPassword, settings.Query));
						break;
				}
			} catch (PgpException) {
				Disconnect();
				throw;
			}
		}

        /// <summary>
        /// Errors from QUIT and from closing are swallowed, so Disconnect always attempts both
        /// steps while a connection exists.
        /// </summary>
        private void Disconnect() {
			if (IsConnected2()) {
				try {
					WriteLog(2, "Forcing disconnection from SMTP server.");
					SetInputPath("QUIT");
				} catch (Exception) {
				}
				try {
					SetConnection(false);
				} catch (Exception) {
				}
			}
		}

        internal void EnsureStarted() {
			base.ReadOutputBytes();
		}

        public bool IsIdle() {
			return CurrentAction == 0;
		}

        /// <summary>
        /// Action 0 closes without taking the busy flag. Every other action needs CurrentAction to
        /// be 0, sets it under SyncRoot, runs, and resets it in the finally block, even on failure.
        /// </summary>
        protected internal void ExecuteAction(int action) {
			if (action == 0) {
				Close();
				return;
			}
			lock (SyncRoot) {
				if (CurrentAction != 0) {
					throw new PgpException(166, "Busy performing current action.");
				}
				EnsureStarted();
				CurrentAction = action;
			}
			// Records whether a connection existed beforehand. If none did, the finally block
			// disconnects, so one-off actions open and close their own connection. Action 1 counts
			// as connected so that its connection stays open.
			bool wasConnected = IsConnected2() || action == 1;
			try {
				switch (action) {
					case 3:
					case 7:
					case 8:
					case 9:
						// With a queue stream open, mail actions write to the file and never
						// connect.
						if (queueStream == null) {
							Connect();
						}
						PerformMailAction(action);
						break;
					case 1:
						Connect();
						break;
					case 2:
						Disconnect();
						break;
					case 4:
						ClearSession();
						break;
					case 5:
						Connect();
						Expand();
						break;
					case 6:
						Connect();
						Verify();
						break;
					case 10:
						Connect();
						if (!string.IsNullOrEmpty(settings.Path)) {
							SetInputPath(settings.Path);
						}
						break;
				}
			} finally {
				// The error to rethrow comes from LastError. Code 201 also drops the connection
				// before the exception is raised.
				Exception error = LastError;
				if (!wasConnected) {
					Disconnect();
				}
				lock (SyncRoot) {
					try {
						PgpException failure = error as PgpException;
						if (failure != null) {
							if (failure.GetCode() == 201) {
								SetConnection(false);
							}
							throw failure;
						}
					} finally {
						// Resets the busy flag even when the exception above is thrown.
						CurrentAction = 0;
					}
				}
				IsFlagSet();
			}
		}

        public int GetState2() {
			return CurrentAction;
		}

        /// <summary>
        /// Returns the entry after ValidateRecipientIndex has filled a null slot, so a valid index
        /// yields an entry rather than null.
        /// </summary>
        public TaggedValue2 GetRecipient(int index) {
			ValidateRecipientIndex(index);
			return settings.Headers.GetItem(index) as TaggedValue2;
		}

        /// <summary>
        /// An index outside 0 to count-1 throws 202. A null slot is filled with an empty
        /// TaggedValue2.
        /// </summary>
        internal void ValidateRecipientIndex(int index) {
			if (!(index >= 0 && index < settings.Headers.ItemCount())) {
				throw new PgpException(202, "Invalid MessageRecipientIndex");
			}
			if (settings.Headers.GetItem(index) == null) {
				settings.Headers.SetItem(new TaggedValue2(), index);
			}
		}

        public NamespaceList GetRecipients() {
			return settings.Headers;
		}

        public void SetAuthUser(string value) {
			AuthUserName = value != null ? value : "";
		}

        public string GetAuthUser() {
			return AuthUserName;
		}

        public void SetAuthPassword(string value) {
			authPassword = value != null ? value : "";
		}

        public string GetAuthPassword() {
			return authPassword;
		}

        public string GetMessageBody() {
			return GetRemoteHost();
		}

        public void SetMessageBody(string value) {
			SetRemoteHost(value);
		}

        public int GetTimeout() {
			return GetRemotePort();
		}

        public void SetTimeout4(int value) {
			SetRemotePort(value);
		}

        public string GetSender() {
			return sender;
		}

        public void SetSender(string value) {
			sender = value != null ? value : "";
		}

        /// <summary>
        /// Kinds 0, 1 and 2 in settings.Headers hold To, Cc and Bcc. Each setter replaces only
        /// entries of its own kind, and each getter joins that kind back into text.
        /// </summary>
        public void SetToAddress(string value) {
			LineParser.ReplaceEntries(settings.Headers, value != null ? value : "", 0);
		}

        public string GetToAddress() {
			return LineParser.JoinValues(settings.Headers, 0) as string;
		}

        public void SetCcAddress(string value) {
			LineParser.ReplaceEntries(settings.Headers, value != null ? value : "", 1);
		}

        public string GetCcAddress() {
			return LineParser.JoinValues(settings.Headers, 1) as string;
		}

        public void SetBccAddress(string value) {
			LineParser.ReplaceEntries(settings.Headers, value != null ? value : "", 2);
		}

        public string GetBccAddress() {
			return LineParser.JoinValues(settings.Headers, 2) as string;
		}

        public string GetReplyPath() {
			return settings.Domain;
		}

        public void SetReplyPath(string value) {
			settings.Domain = TextCodec3.NullToEmptyText(value);
		}

        public string GetReplyTo() {
			return settings.Host;
		}

        public void SetReplyTo(string value) {
			settings.Host = value != null ? value : "";
		}

        /// <summary>
        /// Returns the generated date when Title is "*" and one exists. Otherwise it returns Title
        /// itself, which may still be "*".
        /// </summary>
        public string GetFromHeader() {
			if (settings.Title == "*" && !string.IsNullOrEmpty(DateText)) {
				return DateText;
			}
			return settings.Title;
		}

        public void SetFromHeader(string value) {
			settings.Title = value;
		}

        public string GetSubject() {
			return settings.User;
		}

        public void SetSubject(string value) {
			settings.User = value != null ? value : "";
		}

        public virtual string GetBodyText() {
			return otherHeaders;
		}

        public void SetOtherHeaders(string value) {
			SetOtherHeadersRaw(value);
		}

        protected internal string GetOtherHeaders() {
			return otherHeaders;
		}

        protected internal void SetOtherHeadersRaw(string value) {
			otherHeaders = SocketTransfer.ExtractHeader(value);
		}

        /// <summary>
        /// Lazily encodes the message text with the header charset. If encoding throws, the data
        /// becomes empty, and SetMessageText forces a new encode.
        /// </summary>
        public byte[] GetMessageBytes() {
			if (MessageData == null) {
				try {
					MessageData = HeaderEncoder.EncodeText(settings.Realm);
				} catch (PgpException) {
					MessageData = BufferDefaults.EmptyData;
				}
			}
			return MessageData;
		}

        public void SetMessageBytes(byte[] value) {
			MessageData = value;
		}

        /// <summary>
        /// Decodes the stored bytes with the charset, falling back to ASCII/Latin-1 on failure.
        /// Only when no bytes exist is the plain text returned.
        /// </summary>
        public string GetMessageText() {
			if (MessageData != null) {
				try {
					return TextCodec3.DecodeWithCharset(MessageData, HeaderEncoder.GetCharset());
				} catch (PgpException) {
					return TextCodec3.DecodeAsciiOrLatin1(MessageData);
				}
			}
			return settings.Realm;
		}

        /// <summary>
        /// Clearing MessageData makes GetMessageBytes encode this text on its next call.
        /// </summary>
        public void SetMessageText(string value) {
			settings.Realm = value != null ? value : "";
			MessageData = null;
		}

        public string GetHelloName() {
			return helloName;
		}

        public void SetHelloName(string value) {
			helloName = value != null ? value : "";
		}

        public bool GetAllowEmptyTo() {
			return settings.Strict;
		}

        public void SetAllowEmptyTo(bool value) {
			settings.Strict = value;
		}

        public int GetMaxHeaderLength() {
			return MaxLineLength;
		}

        /// <summary>
        /// Negative values are stored as 0.
        /// </summary>
        public void SetMaxHeaderLength(int value) {
			MaxLineLength = value > 0 ? value : 0;
		}

        /// <summary>
        /// Stores a command and runs action 10, which connects and sends it only if it is
        /// non-empty.
        /// </summary>
        public void SetAuthIdentity(string value) {
			settings.Path = value != null ? value : "";
			ExecuteAction(10);
		}

        public bool GetUseEhlo() {
			return useEhlo;
		}

        public void SetUseEhlo(bool value) {
			useEhlo = value;
		}

        /// <summary>
        /// Closes any earlier queue stream first, so only one file is open at a time. An
        /// IOException becomes a PgpException.
        /// </summary>
        private void OpenQueueStream(string path) {
			lock (SyncRoot) {
				try {
					CloseQueueStream();
					queueStream = (BufferedStreamBase)(Stream)new OutputStreamAdapter((Stream)new FileDataSink(path));
				} catch (IOException ex) {
					throw new PgpException(BufferDefaults.ErrorFileAccess, ex.Message);
				}
			}
		}

        /// <summary>
        /// The field is cleared even if closing fails, which returns mail actions to live sending.
        /// </summary>
        private void CloseQueueStream() {
			lock (SyncRoot) {
				if (queueStream != null) {
					try {
						try {
							queueStream.Close();
						} catch (IOException) {
						}
					} finally {
						queueStream = null;
					}
				}
			}
		}

        public void SetPriority(int value) {
			priority = value;
		}

        public int GetPriority() {
			return priority;
		}

        public void SetSensitivity(int value) {
			sensitivity = value;
		}

        public int GetSensitivity() {
			return sensitivity;
		}

        public string GetMessageIdHeader() {
			return returnReceiptTo;
		}

        public void SetMessageIdHeader(string value) {
			returnReceiptTo = TextCodec3.NullToEmptyText(value);
		}

        public int GetImportance() {
			return ImportanceLevel;
		}

        public void SetImportance(int value) {
			ImportanceLevel = value;
		}

        public string GetMessageIdValue() {
			if (messageIdSetting == "*" && !string.IsNullOrEmpty(settings.Token)) {
				return settings.Token;
			}
			return messageIdSetting;
		}

        /// <summary>
        /// Empty, null and "*" are stored unchanged, and "*" means automatic. Otherwise all leading
        /// '&lt;' and trailing '&gt;' are removed and the value is normalised with the sender and
        /// rewrapped; for example, "&lt;&lt;abc&gt;&gt;" becomes "abc" before normalising.
        /// </summary>
        public void SetMessageIdValue(string value) {
			if (!(value == null || value.Length <= 0 || value == "*")) {
				int start = 0;
				int end = value.Length;
				while (start < value.Length && value[start] == '<') {
					start++;
				}
				while (end > start && value[end - 1] == '>') {
					end--;
				}
				value = TextCodec3.SubstringRange(value, start, end);
				value = "<" + AddressUtil.NormalizeAddress(value, sender) + ">";
			}
			messageIdSetting = value;
		}

        public string GetDispositionTo() {
			return dispositionTo;
		}

        public void SetDispositionTo(string value) {
			dispositionTo = TextCodec3.NullToEmptyText(value);
		}

        /// <summary>
        /// These overrides forward transport events to the listener and do nothing without one.
        /// </summary>
        public override void OnMessageEvent(string host, int code, string description, string extra) {
			if (listener != null) {
				listener.FireConnectionStatus(host, code, description);
			}
		}

        /// <summary>
        /// A nonzero code is reported through ReportError rather than thrown.
        /// </summary>
        public override void OnConnected(int code, string description) {
			if (code == 0) {
				WriteLog(2, "Connected.");
			} else {
				ReportError(new PgpException(ErrorConnection, "Error communicating with server."));
			}
		}

        public override void OnDisconnected(int code, string description) {
			if (code == 0) {
				WriteLog(2, "Disconnected.");
			} else {
				ReportError(new PgpException(ErrorConnection, "Error communicating with server."));
			}
		}

        public override void OpenMime(int direction) {
			if (listener != null) {
				listener.FireStartTransfer(direction);
			}
		}

        /// <summary>
        /// Progress comes from the buffer for that direction. SendEnvelope sets its TotalBytes for
        /// direction 0.
        /// </summary>
        public override void NotifyBytes(int direction, long count, byte[] data) {
			if (listener != null) {
				listener.FireTransfer(direction, count, Buffers[direction].GetProgress(count));
			}
		}

        public override void CloseMime(int direction) {
			if (listener != null) {
				listener.FireEndTransfer(direction);
			}
		}

        public override void ReportMessage(int code, string description) {
			if (listener != null) {
				listener.FireError(code, description);
			}
		}

        public override void WriteLog(int direction, string message) {
			if (listener != null) {
				listener.FireTrail(direction, message);
			}
		}

        public virtual void LogLine(string line) {
			if (listener != null) {
				listener.FireExpand(line);
			}
		}

        /// <summary>
        /// Byte forms of these reply texts, encoded once when the type is loaded.
        /// </summary>
        protected internal static byte[] ReplyReady = TextCodec3.EncodeAsciiOrLatin1Bytes("220");
        protected internal static byte[] ReplyOk = TextCodec3.EncodeAsciiOrLatin1Bytes("250");
        protected internal static byte[] ReplyEmpty = TextCodec3.EncodeAsciiOrLatin1Bytes("");
    }
}
