/*
 * A POP3 client built on a socket transfer base. It sends commands, checks that each reply starts
 * with "+", and logs in with the mechanism chosen by Status. It reads multiline RETR, TOP, LIST
 * and UIDL replies through a parse-state machine in OnReceived, which splits headers from body,
 * collects headers and To/Cc recipients, and forwards data and events to an optional sink.
 * PerformAction runs one action at a time under SyncRoot, and CurrentAction marks it busy. The
 * shared Pop3State holds ParseState, the selected message, and its cached headers, body, size and
 * UID. A retrieve sets ParseState to 1, and ReadMultiline keeps reading until OnReceived sets
 * ParseState back to 0.
 */
namespace Asn1Codec
{
	using System;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using System.Web;

	internal class Pop3Client : SocketTransfer
	{
		public const int ProtocolErrorCode = 171;

		public const int ConnectionErrorCode = 172;

		public const int SecureErrorCode = 173;

		public const int BusyErrorCode = 174;

		public const int ApopErrorCode = 10000;

		internal const int DefaultPort = 110;

		internal const int DefaultSecurePort = 995;

		/// <summary>
		/// Parse states for OnReceived: 0 hands single-line replies to the base class, 1 reads
		/// message headers, 2 reads the body, 3 reads LIST lines and 4 reads UIDL lines.
		/// </summary>
		private const int StateCommand = 0;

		private const int StateHeaders = 1;

		private const int StateBody = 2;

		private const int StateList = 3;

		private const int StateUidl = 4;

		private const string RecipientTo = "TO";

		private const string RecipientCc = "CC";

		internal const int ActionConnect = 0;

		internal const int ActionLogin = 1;

		internal const int ActionQuit = 2;

		internal const int ActionRetrieve = 3;

		internal const int ActionDelete = 4;

		internal const int ActionReset = 5;

		internal const int ActionStat = 6;

		internal const int ActionList = 7;

		internal const int ActionUidl = 8;

		internal const int ActionListSize = 9;

		internal const int ActionListUids = 10;

		internal const int ActionRetrieveHeaders = 11;

		public const int FieldSubject = 0;
		public const int FieldFrom = 1;
		public const int FieldDate = 2;
		public const int FieldCc = 3;
		public const int FieldReplyTo = 4;
		public const int FieldTo = 5;
		public const int FieldMax = 6;

		/// <summary>
		/// -1 makes a retrieve send "TOP n 0", 0 sends RETR, and a positive value sends "TOP n
		/// value". SetTopLines clamps negative values to 0, so only GetCompressionId sets -1.
		/// </summary>
		private int topLines = 0;

		private bool includeHeaders = false;

		/// <summary>
		/// Body bytes received so far for the current retrieve, after dot-unstuffing, with 2 added
		/// for each line end. This is the progress count passed to NotifyData.
		/// </summary>
		private long bytesReceived = 0;

		private string customCommand = "";

		private string password = "";

		/// <summary>
		/// Cached reply value from "UIDL n". SelectMessage clears it so the next GetUniqueId
		/// queries again.
		/// </summary>
		private string uniqueId = null;

		private bool getMessageSize = false;

		/// <summary>
		/// Index of the header that continuation lines attach to. It is -1 when the last header was
		/// dropped by the MaxHeaders cap, and is reset when the body starts.
		/// </summary>
		private int lastHeaderIndex = -1;

		/// <summary>
		/// Trimmed raw value of the previous header line, used to decide whether adjacent encoded
		/// words join with no separator.
		/// </summary>
		private string lastRawValue = "";

		private string subject = "";

		private string from = "";

		private string date = "";

		private string cc = "";

		private string to = "";

		private string charset = "";

		/// <summary>
		/// When set, and lenient parsing is on, a lone "." at line start inside the body does not
		/// end the message.
		/// </summary>
		private bool allowTerminationOctet = false;

		private IFileHandlerA eventSink = null;

		private ArchiveStates.Pop3State state;

		internal PgpProcessor socket;

		/// <summary>
		/// Sets every per-message and per-session field to its default. It takes the sink as the
		/// event target only if the sink implements IFileHandlerA. The default remote port is 110,
		/// and a PgpException from setting it is ignored.
		/// </summary>
		public Pop3Client(object sink, object options) : base(sink, options)
		{
			state = new ArchiveStates.Pop3State();
			state.ApopTimestamp = "";
			CurrentAction = 0;
			state.ParseState = 0;
			this.MessageCount = 0;
			state.TotalSize = 0;
			state.MessageIndex = 1;
			this.topLines = 0;
			includeHeaders = false;
			customCommand = "";
			state.User = "";
			password = "";
			state.AuthorizationIdentity = "";
			state.AutoDecodeHeaders = true;
			state.LastHeaderName = "";
			state.Headers = new NamespaceList();
			state.Body = null;
			state.MessageSize = 0;
			uniqueId = null;
			state.AtLineStart = false;
			getMessageSize = false;
			state.MaxHeaders = -1;
			state.Recipients = new NamespaceList();
			lastHeaderIndex = -1;
			lastRawValue = "";
			subject = "";
			from = "";
			date = "";
			cc = "";
			state.ReplyTo = "";
			to = "";
			this.charset = "";
			allowTerminationOctet = false;
			eventSink = null;
			state.PopulateText = true;
			if (sink is IFileHandlerA)
			{
				eventSink = (IFileHandlerA)sink;
			}
			SetHttpPolicy(BufferDefaults.LineEnd);
			try
			{
				SetRemotePort(110);
			}
			catch (PgpException)
			{
			}
			ExpectedCode = 110;
		}

		/// <summary>
		/// Replaces the event sink only when the new handlers implement IFileHandlerA; other
		/// handlers go to the base class alone.
		/// </summary>
		public override void SetHandlers(object handlers)
		{
			if (handlers is IFileHandlerA)
			{
				eventSink = (IFileHandlerA)handlers;
			}
			base.SetHandlers(handlers);
		}

		public override void SetStatus(int status)
		{
			// Status 6 selects the GSSAPI branch in PerformAction, so it also turns on
			// UseSystemSspi.
			if (status == 6)
			{
				((FirewallClient)this).UseSystemSspi = true;
			}
			base.SetStatus(status);
		}

		/// <summary>
		/// A query returns the current value as text, and a set returns "". Charset and encoding
		/// are stored locally so GetLevel can reapply them before each action, and are also passed
		/// to the base class. AutoDecodeHeaders reads and writes state.AutoDecodeHeaders through
		/// GetPopulateMessageText and SetActive.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			if (setting.IsKey("MaxHeaders"))
			{
				if (setting.IsQuery())
				{
					return "" + state.MaxHeaders;
				}
				state.MaxHeaders = setting.GetInt();
			}
			else if (setting.IsKey("IncludeHeaders"))
			{
				if (setting.IsQuery())
				{
					return "" + includeHeaders;
				}
				includeHeaders = setting.GetBool();
			}
			else if (setting.IsKey("GetMessageSize"))
			{
				if (setting.IsQuery())
				{
					return "" + getMessageSize;
				}
				getMessageSize = setting.GetBool();
			}
			else if (setting.IsKey("AuthorizationIdentity"))
			{
				if (setting.IsQuery())
				{
					return "" + state.AuthorizationIdentity;
				}
				state.AuthorizationIdentity = (string)setting.GetString();
			}
			else if (setting.IsKey("AutoDecodeHeaders"))
			{
				if (setting.IsQuery())
				{
					return "" + GetPopulateMessageText();
				}
				SetActive(setting.GetBool());
			}
			else if (setting.IsKey("PopulateMessageText"))
			{
				if (setting.IsQuery())
				{
					return "" + state.PopulateText;
				}
				state.PopulateText = setting.GetBool();
			}
			else if (setting.IsKey("charset") || setting.IsKey("encoding"))
			{
				if (!setting.IsQuery())
				{
					this.charset = setting.GetText();
				}
				return base.ApplySetting(setting);
			}
			else if (setting.IsKey("AllowTerminationOctetInBody"))
			{
				if (setting.IsQuery())
				{
					return "" + allowTerminationOctet;
				}
				allowTerminationOctet = setting.GetBool();
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		public void ReceiveAll()
		{
			StartAction(1);
		}

		public void DeleteMessage()
		{
			StartAction(4);
		}

		/// <summary>
		/// Runs action 2, which sends QUIT and drops the connection.
		/// </summary>
		public void GetBacklog()
		{
			StartAction(2);
		}

		/// <summary>
		/// Sends RSET. The stored charset is cleared only after the action has run, so RSET itself
		/// still used it.
		/// </summary>
		public override void ResetState()
		{
			StartAction(5);
			this.charset = "";
		}

		public override void CloseSession()
		{
			object syncRoot;
			// Holding SyncRoot while ParseState is reset to 0 stops a later action from resuming a
			// multiline read of the closed session.
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				base.CloseSession();
				state.ParseState = 0;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public void GetCompressionLevel()
		{
			// With GetMessageSize on, the LIST size of the selected message is used as the
			// expected body size for progress percentages; otherwise 0 is used.
			Buffers[1].ExpectedSize = getMessageSize ? GetListedSize() : 0;
			StartAction(3);
		}

		/// <summary>
		/// Retrieves headers only: topLines is set to -1 so action 3 sends "TOP n 0". The previous
		/// value is restored in finally, even when the action throws.
		/// </summary>
		public void GetCompressionId()
		{
			int savedTopLines = this.topLines;
			this.topLines = -1;
			try
			{
				StartAction(3);
			}
			finally
			{
				this.topLines = savedTopLines;
			}
		}

		public void GetConnectionTimeout()
		{
			StartAction(7);
		}

		public void GetHeaders()
		{
			StartAction(8);
		}

		public string SetSourcePath(string value)
		{
			return (string)DateValue.ParseToLocal(value);
		}

		/// <summary>
		/// Once a local stream is set, TargetPath is cleared so output goes to the stream and not
		/// to a file.
		/// </summary>
		public void ResetAfterReply(BufferedStreamBase stream)
		{
			SetLocalStream(stream);
			if (LocalStream != null)
			{
				TargetPath = "";
			}
		}

		/// <summary>
		/// Sends one command line and fails with ProtocolErrorCode unless the reply text starts
		/// with "+". Password-bearing PASS and AUTH PLAIN commands are logged masked. A null
		/// command logs nothing but still runs SendCommand and checks the reply; ReadGreeting uses
		/// this for the server greeting.
		/// </summary>
		private void SendCommandLine(string command)
		{
			object syncRoot;
			if (command != null)
			{
				string logged = command.StartsWith("PASS ") ? "PASS ********" : (command.StartsWith("AUTH PLAIN ") ? "AUTH PLAIN ********" : command);
				Monitor.Enter(syncRoot = SyncRoot);
				try
				{
					WriteLog(0, logged);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			SendCommand(command, "\r\n");
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				WriteLog(1, ResponseText);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			if (!ResponseText.StartsWith("+"))
			{
				throw new PgpException(ProtocolErrorCode, "POP protocol error. " + ResponseText + ".");
			}
		}

		/// <summary>
		/// Copies the known header fields from the parsed header list into the Subject, From, Date,
		/// Cc, Reply-To and To fields. When a name repeats, the later header wins.
		/// </summary>
		private void ParseHeaderFields()
		{
			for (int i = 0; i < state.Headers.ItemCount(); ++i)
			{
				TokenBuilder header = (TokenBuilder)state.Headers.GetItemAt(i);
				if (header.Matches("subject"))
				{
					subject = header.GetValue();
				}
				else if (header.Matches("from"))
				{
					from = header.GetValue();
				}
				else if (header.Matches("date"))
				{
					date = header.GetValue();
				}
				else if (header.Matches("cc"))
				{
					cc = header.GetValue();
				}
				else if (header.Matches("reply-to"))
				{
					state.ReplyTo = (string)header.GetValue();
				}
				else if (header.Matches("to"))
				{
					to = header.GetValue();
				}
			}
		}

		/// <summary>
		/// Clears the previous message's fields and headers before a retrieve and starts a fresh
		/// body buffer, so AppendBody and OnReceived have somewhere to write.
		/// </summary>
		private void ResetMessage()
		{
			string empty = "";
			to = empty;
			state.ReplyTo = empty;
			cc = empty;
			date = empty;
			from = empty;
			subject = empty;
			state.LastHeaderName = empty;
			state.Headers.Clear();
			state.Body = new ByteBuffer3();
		}

		/// <summary>
		/// Repeatedly calls StartSession under SyncRoot until OnReceived sets ParseState back to 0.
		/// SetSocksEnabled is turned on for the loop and off after the lock is released.
		/// </summary>
		private void ReadMultiline()
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				SetSocksEnabled(true);
				while (state.ParseState != 0)
				{
					StartSession();
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			SetSocksEnabled(false);
		}

		/// <summary>
		/// Parses a STAT reply such as "+OK 3 1200". The count starts at index 4 and ends at the
		/// next space, found from index 5, giving MessageCount 3. The rest after that space gives
		/// TotalSize 1200.
		/// </summary>
		private void QueryStat()
		{
			SendCommandLine("STAT");
			int end = ResponseText.IndexOf(' ', 5);
			this.MessageCount = int.Parse(TextCodec3.SubstringRange(ResponseText, 4, end));
			state.TotalSize = long.Parse(TextCodec3.SubstringFrom(ResponseText, end + 1));
		}

		/// <summary>
		/// Runs before every action: it calls ReadOutputBytes, resets the text decoder and
		/// reapplies the stored charset.
		/// </summary>
		internal void GetLevel()
		{
			this.ReadOutputBytes();
			((BufferDefaults)this).TextDecoder.Reset();
			((BufferDefaults)this).TextDecoder.SetCharset(this.charset);
		}

		public bool GetBuffer()
		{
			return CurrentAction == 0;
		}

		public void StartAction(int action)
		{
			this.PerformAction(action);
		}

		/// <summary>
		/// Action 0 closes directly, without the busy check. Any other action fails with
		/// BusyErrorCode while CurrentAction is nonzero, and CurrentAction is set under the lock
		/// before any I/O. The finally block always clears CurrentAction and calls
		/// ReleaseConnection, even when a command throws.
		/// </summary>
		private void PerformAction(int action)
		{
			object syncRoot;
			if (action == 0)
			{
				Close();
				return;
			}
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (CurrentAction != 0)
				{
					throw new PgpException(BusyErrorCode, "Busy performing current action.");
				}
				GetLevel();
				CurrentAction = action;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			try
			{
				switch (action)
				{
					// Login: the client connects if needed, then authenticates by Status. 0 sends
					// USER/PASS, 1 CRAM-MD5, 2 NTLM, 3 APOP, 4 PLAIN, 5 DIGEST-MD5 and 6 GSSAPI;
					// any other value sends no login. STAT then runs to fill MessageCount and
					// TotalSize.
					case 1:
					{
						if (!IsConnected2())
						{
							ConnectToServer();
						}
						switch (base.Status)
						{
							case 0:
							{
								SendCommandLine("USER " + state.User);
								SendCommandLine("PASS " + password);
								break;
							}

							case 1:
							{
								SendCommandLine("AUTH CRAM-MD5");
								// The challenge is the reply text after its first space; it is
								// turned into bytes for ComputeCramMd5Response.
								string challenge = TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ') + 1);
								object response = ComputeCramMd5Response(TextCodec3.EncodeDefault(challenge), state.User, password);
								SendCommandLine(TextCodec3.DecodeDefaultText((byte[])response));
								break;
							}

							case 2:
							{
								SendCommandLine("AUTH NTLM");
								// NTLM takes two rounds: the first token is built with an empty
								// challenge, and the second from the text after the first space of
								// the server's reply.
								SendCommandLine(BuildSaslToken("NTLM", state.User, password, GetRemoteHost(), ""));
								SendCommandLine(BuildSaslToken("NTLM", state.User, password, GetRemoteHost(), TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ') + 1)));
								break;
							}

							case 3:
							{
								SendCommandLine("APOP " + state.User + " " + ComputeApopDigest());
								break;
							}

							case 4:
							{
								NullSeparatedAuthenticator plain = new NullSeparatedAuthenticator();
								plain.SetMode(1);
								SendCommandLine("AUTH PLAIN " + plain.BuildAuthorization(state.User, password, state.AuthorizationIdentity));
								break;
							}

							case 5:
							{
								AuthenticatorBase authenticator = new DigestAuthenticator2();
								((DigestAuthenticator2)authenticator).SetMode(1);
								((DigestAuthenticator2)authenticator).SetDigestUri("pop/" + GetLocalHost2());
								SendCommandLine("AUTH DIGEST-MD5");
								((DigestAuthenticator2)authenticator).ProcessChallenge(TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ') + 1));
								string digestResponse = ((DigestAuthenticator2)authenticator).BuildAuthorization(state.User, password, state.AuthorizationIdentity);
								SendCommandLine(digestResponse + "\r\n");
								break;
							}

							case 6:
							{
								string servicePrincipal = GetKerberosSpn();
								// With no configured Kerberos SPN, the name is built as "POP3/"
								// followed by the remote host.
								if (!(servicePrincipal != null && servicePrincipal.Length != 0))
								{
									servicePrincipal = "POP3/" + GetRemoteHost();
								}
								SendCommandLine("AUTH GSSAPI");
								SendCommandLine(BuildSaslToken("Kerberos", state.User, password, servicePrincipal, ""));
								SendCommandLine(BuildGssapiResponse(TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ') + 1), state.User));
								break;
							}

							default:
							{
								break;
							}

						}
						QueryStat();
						break;
					}

					case 2:
					{
						if (IsConnected2())
						{
							// Sends QUIT and logs a forced disconnection. SetConnection(false) is
							// in finally, so the connection is dropped even when QUIT fails or
							// gets a non-"+" reply.
							try
							{
								Monitor.Enter(syncRoot = SyncRoot);
								try
								{
									WriteLog(2, "Forcing disconnection from POP server.");
								}
								finally
								{
									Monitor.Exit(syncRoot);
								}
								SendCommandLine("QUIT");
							}
							finally
							{
								SetConnection(false);
							}
						}
						break;
					}

					case 5:
					{
						SendCommandLine("RSET");
						break;
					}

					case 4:
					{
						// After DELE, STAT runs again so MessageCount and TotalSize reflect the
						// deletion.
						SendCommandLine("DELE " + state.MessageIndex);
						QueryStat();
						break;
					}

					case 3:
					{
						// Recipients and the previous message are cleared first. The command is
						// then picked from topLines (-1, 0 or positive) under the lock.
						string command = null;
						state.Recipients.Clear();
						Monitor.Enter(syncRoot = SyncRoot);
						try
						{
							ResetMessage();
							switch (this.topLines)
							{
								case -1:
								{
									command = "TOP " + state.MessageIndex + " 0";
									break;
								}

								case 0:
								{
									command = "RETR " + state.MessageIndex;
									break;
								}

								default:
								{
									command = "TOP " + state.MessageIndex + " " + this.topLines;
									break;
								}

							}
						}
						finally
						{
							Monitor.Exit(syncRoot);
						}
						SendCommandLine(command);
						// ParseState 1 makes OnReceived treat the following lines as headers;
						// bytesReceived restarts at 0 for progress.
						state.ParseState = 1;
						bytesReceived = 0;
						// When headers are included, the target file is truncated and the
						// start-transfer event fires now, so header lines are written too.
						// Otherwise BeginBody does this at the header/body boundary. A truncation
						// error is reported and raised but does not stop the retrieve.
						if (includeHeaders)
						{
							if (TargetPath.Length != 0)
							{
								try
								{
									SetLength(0L);
								}
								catch (PgpException ex)
								{
									ReportError(ex);
									RaiseError(ex);
								}
							}
							OpenMime(1);
						}
						// Reads the whole reply; ParseHeaderFields then copies the collected
						// headers into the field accessors.
						ReadMultiline();
						ParseHeaderFields();
						break;
					}

					case 7:
					{
						SendCommandLine("LIST");
						// Each "number size" line goes to NotifyCount until a line fails to parse.
						state.ParseState = 3;
						ReadMultiline();
						break;
					}

					case 8:
					{
						SendCommandLine("UIDL");
						state.ParseState = 4;
						ReadMultiline();
						break;
					}

					case 9:
					{
						QueryStat();
						break;
					}

					// "LIST n" and "UIDL n" are single-line replies; GetListedSize and GetUniqueId
					// read ResponseText afterwards.
					case 10:
					{
						SendCommandLine("LIST " + state.MessageIndex);
						break;
					}

					case 11:
					{
						SendCommandLine("UIDL " + state.MessageIndex);
						break;
					}

					case 6:
					{
						// Runs the command set by SendCustomCommand; an empty command sends
						// nothing.
						if (customCommand.Length > 0)
						{
							SendCommandLine(customCommand);
						}
						break;
					}

				}
			}
			finally
			{
				Monitor.Enter(syncRoot = SyncRoot);
				try
				{
					try
					{
						if (PendingError != null)
						{
							// For a pending error with code 201, Abort(false, true) runs and any
							// PgpException it throws is ignored.
							if (PendingError.GetCode() == 201)
							{
								try
								{
									Abort(false, true);
								}
								catch (PgpException)
								{
								}
							}
							((BufferDefaults)this).IsFlagSet();
						}
					}
					finally
					{
						CurrentAction = 0;
						ReleaseConnection();
					}
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		internal override void OverrideProtocolVersion()
		{
			ProtocolVersion = 3;
		}

		/// <summary>
		/// Resets the count, size and APOP timestamp, connects, and selects message 1. Connection
		/// state 1 starts the secure layer at once. State 2 reads the greeting, sends STLS and then
		/// starts it. State 0 does the same as 2 on port 110 and starts it at once on other ports.
		/// The greeted flag stops the greeting from being read twice.
		/// </summary>
		private void ConnectToServer()
		{
			bool greeted = false;
			this.MessageCount = 0;
			state.TotalSize = 0;
			state.ApopTimestamp = null;
			WriteLog(2, "Connecting to mail server.");
			base.ReceiveAll();
			SelectMessage(1);
			greeted = false;
			switch (GetConnectionState())
			{
				case 0:
				{
					if (GetRemotePort() == 110)
					{
						goto case 2;
					}
					StartSslDefault();
					break;
				}

				case 2:
				{
					ReadGreeting();
					greeted = true;
					SendCommandLine("STLS");
					StartSslDefault();
					break;
				}

				case 1:
				{
					StartSslDefault();
					break;
				}

			}
			if (!greeted)
			{
				ReadGreeting();
			}
		}

		/// <summary>
		/// Reads the server greeting. If the reply text contains '&lt;', the text from there to the
		/// end is kept as the APOP timestamp.
		/// </summary>
		private void ReadGreeting()
		{
			SendCommandLine((string)null);
			int start = ResponseText.IndexOf('<');
			if (start > -1)
			{
				state.ApopTimestamp = (string)TextCodec3.SubstringFrom(ResponseText, start);
			}
		}

		/// <summary>
		/// A null timestamp means the greeting had no '&lt;', and it fails with code 10000.
		/// Otherwise the timestamp followed by the password is passed through TextCodec3.Encode
		/// twice.
		/// </summary>
		private string ComputeApopDigest()
		{
			if (state.ApopTimestamp == null)
			{
				throw new PgpException(10000, "APOP timestamp not found.");
			}
			return (string)TextCodec3.Encode(8, TextCodec3.Encode(6, state.ApopTimestamp + password));
		}

		public int GetState()
		{
			return CurrentAction;
		}

		public void SetActive(bool value)
		{
			state.AutoDecodeHeaders = value;
		}

		public bool GetPopulateMessageText()
		{
			return state.AutoDecodeHeaders;
		}

		public TaggedValue2 GetRecipient(int index)
		{
			EnsureRecipient(index);
			return (TaggedValue2)state.Recipients.GetItem(index);
		}

		/// <summary>
		/// The index must lie in 0 to count-1, or the call fails with code 202. An empty slot is
		/// filled with a new TaggedValue2, so GetRecipient never returns null.
		/// </summary>
		internal void EnsureRecipient(int index)
		{
			if (!(index >= 0 && index < state.Recipients.ItemCount()))
			{
				throw new PgpException(202, "Invalid MessageRecipientIndex.");
			}
			if (state.Recipients.GetItem(index) == null)
			{
				state.Recipients.SetItem((object)new TaggedValue2(), index);
			}
		}

		public NamespaceList GetRecipientList()
		{
			return (NamespaceList)state.Recipients;
		}

		public int GetRecipientCount()
		{
			return state.Recipients.ItemCount();
		}

		/// <summary>
		/// Truncates the recipient list to count entries; negative counts are ignored.
		/// </summary>
		public void RemoveRecipient(int count)
		{
			if (count >= 0)
			{
				state.Recipients.TruncateTo(count);
			}
		}

		public string GetLocalHost2()
		{
			return (string)GetRemoteHost();
		}

		public void ProcessRawLine(string host)
		{
			SetRemoteHost(host);
		}

		public int GetActionResult()
		{
			return GetRemotePort();
		}

		public void SetTimeout3(int port)
		{
			SetRemotePort(port);
		}

		public string GetUserName()
		{
			return state.User;
		}

		public void SetPassword(string user)
		{
			state.User = (user == null) ? "" : user;
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword3(string value)
		{
			password = (value == null) ? "" : value;
		}

		/// <summary>
		/// Returns "" when not connected. Otherwise it sends "UIDL n" once and caches the reply
		/// text after the first space found from index 4; for "+OK 2 abc" it caches "abc". Errors
		/// are raised as events and "" is returned.
		/// </summary>
		public string GetUniqueId()
		{
			if (!IsConnected2())
			{
				return "";
			}
			if (uniqueId == null)
			{
				try
				{
					this.PerformAction(11);
					uniqueId = TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ', 4) + 1);
				}
				catch (Exception ex)
				{
					RaiseError(new PgpException(ex));
					return "";
				}
			}
			return uniqueId;
		}

		public int GetMessageCount()
		{
			return this.MessageCount;
		}

		/// <summary>
		/// Sends STAT on every call, so the total is current. On error the event is raised and the
		/// last stored total is returned.
		/// </summary>
		public long GetTotalSize()
		{
			try
			{
				this.PerformAction(9);
			}
			catch (Exception ex)
			{
				RaiseError(new PgpException(ex));
			}
			return state.TotalSize;
		}

		public int GetMessageIndex()
		{
			return state.MessageIndex;
		}

		/// <summary>
		/// Indexes below 1 become 1. The cached headers, body, size and UID are cleared so the
		/// accessors re-query the newly selected message.
		/// </summary>
		public void SelectMessage(int index)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				state.MessageIndex = (index < 1) ? 1 : index;
				state.Headers.Clear();
				state.Body = null;
				state.MessageSize = 0;
				uniqueId = null;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Parses "+OK 2 4096" as 4096 and caches it. A size of 0 counts as not yet fetched, so a
		/// zero-size reply is requested again on the next call.
		/// </summary>
		public int GetListedSize()
		{
			if (!IsConnected2())
			{
				return 0;
			}
			if (state.MessageSize == 0)
			{
				try
				{
					this.PerformAction(10);
					state.MessageSize = int.Parse(TextCodec3.SubstringFrom(ResponseText, ResponseText.IndexOf(' ', 4) + 1));
				}
				catch (Exception ex)
				{
					RaiseError(new PgpException(ex));
				}
			}
			return state.MessageSize;
		}

		public int GetTopLines()
		{
			return topLines;
		}

		public void SetTopLines(int lines)
		{
			this.topLines = (lines > 0) ? lines : 0;
		}

		public bool GetIncludeHeaders()
		{
			return includeHeaders;
		}

		public void SetIncludeHeaders(bool value)
		{
			includeHeaders = value;
		}

		public void SendCustomCommand(string command)
		{
			customCommand = (command == null) ? "" : command;
			this.PerformAction(6);
		}

		public NamespaceList GetHeaderList()
		{
			object syncRoot;
			object headers = null;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				headers = state.Headers;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			return headers as NamespaceList;
		}

		/// <summary>
		/// The body is decoded with its charset; if that throws a PgpException, it falls back to
		/// Latin-1 text.
		/// </summary>
		public string GetBody()
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (state.Body == null)
				{
					return "";
				}
				try
				{
					return state.Body.GetText();
				}
				catch (PgpException)
				{
					return state.Body.GetLatin1Text();
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Builds one "Name: value" line ending in CRLF for each header; an item with an empty name
		/// yields only " value".
		/// </summary>
		public string GetHeaderText()
		{
			string text = "";
			for (int i = 0; i < state.Headers.ItemCount(); ++i)
			{
				if (((TokenBuilder)state.Headers.GetItem(i)).GetOsMajor().Length > 0)
				{
					text = text + ((TokenBuilder)state.Headers.GetItem(i)).GetOsMajor() + ":";
				}
				text = text + " " + ((TokenBuilder)state.Headers.GetItem(i)).GetValue() + "\r\n";
			}
			return text;
		}

		public void AddHeader(string text)
		{
			HeaderParser.Parse(state.Headers, text);
		}

		internal void AppendBody(byte[] data)
		{
			if (state.Body == null)
			{
				state.Body = new ByteBuffer3();
			}
			state.Body.AppendBytes(data);
		}

		public byte[] GetBodyBytes()
		{
			return (state.Body == null) ? BufferDefaults.NoBytes : state.Body.ToArray();
		}

		public string GetSubject()
		{
			return subject;
		}

		public string GetFrom()
		{
			return from;
		}

		public string GetDate()
		{
			return date;
		}

		public string GetCc()
		{
			return cc;
		}

		public string GetReplyTo()
		{
			return state.ReplyTo;
		}

		public string GetTo()
		{
			return to;
		}

		public override void OnMessageEvent(string message, int code, string description, string extra)
		{
			if (eventSink != null)
			{
				eventSink.FireMessageEvent(message, code, description);
			}
		}

		public override void OnConnected(int code, string description)
		{
			if (code == 0)
			{
				WriteLog(2, "Connected.");
			}
			else
			{
				RaiseError(new PgpException(172, "Error communicating with server."));
			}
		}

		public override void OnDisconnected(int code, string description)
		{
			if (code == 0)
			{
				WriteLog(2, "Disconnected.");
			}
			else
			{
				RaiseError(new PgpException(172, "Error communicating with server."));
			}
		}

		/// <summary>
		/// Switches to body parsing. The target file is truncated here only when headers were not
		/// already written. AtLineStart is set so a leading "." on the first body line is checked,
		/// and the header-continuation state is cleared.
		/// </summary>
		private void BeginBody()
		{
			if (!includeHeaders)
			{
				if (TargetPath.Length != 0)
				{
					try
					{
						SetLength(0L);
					}
					catch (PgpException ex)
					{
						ReportError(ex);
						RaiseError(ex);
					}
				}
			}
			state.AtLineStart = true;
			state.ParseState = 2;
			OpenMime(1);
			lastHeaderIndex = -1;
			lastRawValue = "";
		}

		public override void OnReceived(byte[] data, bool endOfLine)
		{
			// A lone "." while reading headers means the reply had no body, as with TOP n 0.
			// BeginBody switches to state 2, and the same line then ends the message in the body
			// branch below.
			if (state.ParseState == 1 && endOfLine && data.Length == 1 && data[0] == '.')
			{
				BeginBody();
			}
			switch (state.ParseState)
			{
				case 0:
				{
					base.OnReceived(data, endOfLine);
					break;
				}

				case 1:
				{
					// With IncludeHeaders on, raw header lines go to the local output and, when
					// PopulateMessageText is on, to the body buffer.
					if (includeHeaders)
					{
						try
						{
							WriteLocal(data, endOfLine ? BufferDefaults.LineEnd : BufferDefaults.NoBytes);
						}
						catch (PgpException ex)
						{
							ReportError(ex);
							RaiseError(ex);
						}
						if (state.Body != null && state.PopulateText)
						{
							state.Body.Write(data).WriteTerminator(endOfLine ? BufferDefaults.LineEnd : BufferDefaults.NoBytes);
						}
					}
					if (endOfLine)
					{
						if (data.Length == 0)
						{
							// Each header line takes its length plus the line-end length off the
							// expected size, but only when that would not go below 0. The body
							// percentage is then measured against the remaining size.
							if (!(Buffers[1].ExpectedSize < GetHttpPolicy().Length))
							{
								Buffers[1].ExpectedSize -= GetHttpPolicy().Length;
							}
							BeginBody();
						}
						else
						{
							if (!(Buffers[1].ExpectedSize < data.Length + GetHttpPolicy().Length))
							{
								Buffers[1].ExpectedSize -= data.Length + GetHttpPolicy().Length;
							}
							string line = TextCodec3.DecodeAsciiOrLatin1(data);
							string name = HeaderParser.ExtractName(line);
							string value = HeaderParser.ExtractValue(line);
							string rawValue = value;
							if (state.AutoDecodeHeaders)
							{
								value = ((BufferDefaults)this).TextDecoder.DecodeHeader(value);
							}
							AddParsedHeader(name, value, rawValue);
							// A To or Cc header replaces the recipient entries of its kind (0 for
							// To, 1 for Cc) from the decoded value.
							if (name.Length > 0)
							{
								if (TextCodec3.EqualsIgnoreCase(name, RecipientTo))
								{
									LineParser.ReplaceEntries(state.Recipients, value, 0);
								}
								else if (TextCodec3.EqualsIgnoreCase(name, RecipientCc))
								{
									LineParser.ReplaceEntries(state.Recipients, value, 1);
								}
							}
							else if (value.Length > 0 && lastHeaderIndex > -1)
							{
								try
								{
									TokenBuilder header = (TokenBuilder)state.Headers.GetItem(lastHeaderIndex);
									if (TextCodec3.EqualsIgnoreCase(RecipientTo, header.GetOsMajor()))
									{
										LineParser.ReplaceEntries(state.Recipients, header.GetValue(), 0);
									}
									else if (TextCodec3.EqualsIgnoreCase(RecipientCc, header.GetOsMajor()))
									{
										LineParser.ReplaceEntries(state.Recipients, header.GetValue(), 1);
									}
								}
								catch (PgpException ex)
								{
									ReportError(ex);
									RaiseError(ex);
								}
							}
							if (name.Length > 0)
							{
								state.LastHeaderName = name;
							}
							// LastHeaderName persists across continuation lines, so each
							// Content-Type line, including continuations, passes its own value to
							// the decoder and updates the body charset.
							if (TextCodec3.EqualsIgnoreCase(state.LastHeaderName, "Content-Type"))
							{
								((BufferDefaults)this).TextDecoder.SetContentType(value);
								if (state.Body != null)
								{
									state.Body.SetCharset(((BufferDefaults)this).TextDecoder.GetCharset());
								}
							}
						}
					}
					break;
				}

				case 2:
				{
					int length = data.Length;
					// Dot-unstuffing: "..abc" becomes ".abc". A lone "." ends the message unless
					// AllowTerminationOctetInBody and lenient parsing are both on. With
					// AllowTerminationOctetInBody on, a lone "." that does not end the message is
					// kept as it is.
					if (state.AtLineStart && length > 0 && data[0] == '.')
					{
						length--;
						if (length == 0 && !(allowTerminationOctet && SocketEnvironment.IsLenientParsing()))
						{
							// End of message: streams close, the end-transfer event fires,
							// ParseState 0 stops ReadMultiline, and SyncRoot is signalled.
							this.CloseStreams();
							CloseMime(1);
							state.ParseState = 0;
							HashtableUtil.Signal(SyncRoot);
							break;
						}
						if (!(allowTerminationOctet && !(length > 0)))
						{
							byte[] original = data;
							data = new byte[length];
							ArrayCopier.Copy(original, 1, data, 0, length);
						}
					}
					state.AtLineStart = endOfLine;
					bytesReceived += length;
					if (endOfLine)
					{
						bytesReceived += 2L;
					}
					try
					{
						WriteLocal(data, endOfLine ? BufferDefaults.LineEnd : BufferDefaults.NoBytes);
					}
					catch (PgpException ex)
					{
						ReportError(ex);
						RaiseError(ex);
					}
					if (state.Body != null && state.PopulateText)
					{
						state.Body.Write(data).WriteTerminator(endOfLine ? BufferDefaults.LineEnd : BufferDefaults.NoBytes);
					}
					// The local output and body buffer keep the raw bytes. Only the data passed to
					// the transfer event is decoded through the charset, when one is known.
					if (((BufferDefaults)this).TextDecoder.GetCharset().Length > 0)
					{
						data = TextCodec3.EncodeDefault(((BufferDefaults)this).TextDecoder.Decode(data));
					}
					NotifyData(1, bytesReceived, data, endOfLine);
					break;
				}

				case 3:
				{
					// Parses "number size" lines such as "1 1200". Any line that does not parse,
					// such as the closing ".", sets ParseState to 0 and ends the read.
					string line = ((BufferDefaults)this).TextDecoder.Decode(data);
					int space = line.IndexOf(' ');
					try
					{
						int number = int.Parse(TextCodec3.SubstringRange(line, 0, space));
						int size = int.Parse(TextCodec3.SubstringFrom(line, space + 1));
						NotifyCount(number, size);
					}
					catch (Exception)
					{
						state.ParseState = 0;
					}
					break;
				}

				case 4:
				{
					// Parses "number uid" lines the same way; the closing "." ends the read.
					string line = ((BufferDefaults)this).TextDecoder.Decode(data);
					int space = line.IndexOf(' ');
					try
					{
						int number = int.Parse(TextCodec3.SubstringRange(line, 0, space));
						string uid = TextCodec3.SubstringFrom(line, space + 1);
						NotifyString(number, uid);
					}
					catch (Exception)
					{
						state.ParseState = 0;
					}
					break;
				}

			}
		}

		public override void OpenMime(int direction)
		{
			if (eventSink != null)
			{
				eventSink.FireStartTransfer(direction);
			}
		}

		/// <summary>
		/// The percentage comes from the direction's buffer, using the expected size set by
		/// GetCompressionLevel and reduced by header lines.
		/// </summary>
		public void NotifyData(int direction, long bytesTransferred, byte[] data, bool endOfLine)
		{
			if (eventSink != null)
			{
				eventSink.FireTransfer(direction, bytesTransferred, Buffers[direction].GetPercent(bytesTransferred), data, endOfLine);
			}
		}

		public override void NotifyBytes(int direction, long bytesTransferred, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.FireTransfer(direction, bytesTransferred, Buffers[direction].GetPercent(bytesTransferred), data, false);
			}
		}

		public override void CloseMime(int direction)
		{
			if (eventSink != null)
			{
				eventSink.FireEndTransfer(direction);
			}
		}

		public override void ReportMessage(int code, string description)
		{
			if (eventSink != null)
			{
				eventSink.FireError(code, description);
			}
		}

		public virtual void NotifyCount(int messageNumber, int messageSize)
		{
			if (eventSink != null)
			{
				eventSink.FireMessageList(messageNumber, "", messageSize);
			}
		}

		public virtual void NotifyString(int messageNumber, string messageUid)
		{
			if (eventSink != null)
			{
				eventSink.FireMessageList(messageNumber, messageUid, 0);
			}
		}

		public override void WriteLog(int direction, string message)
		{
			if (eventSink != null)
			{
				eventSink.FireLog(direction, message);
			}
		}

		public virtual void AddParsedHeader(string name, string value, string rawValue)
		{
			// A line with no name is a folded continuation and is added to the last header; once
			// a header is dropped by the MaxHeaders cap, its continuations are dropped with it.
			if (!(name.Length != 0 || (state.MaxHeaders != -1 && lastHeaderIndex == -1)))
			{
				TokenBuilder header = (TokenBuilder)state.Headers.GetLast();
				rawValue = rawValue.Trim();
				// Adjacent encoded words, where the previous raw value ends with "?=" and this one
				// starts with "=?", are joined with no separator. Other continuations are added
				// through AppendToken.
				if (state.AutoDecodeHeaders && lastRawValue.EndsWith("?=") && rawValue.StartsWith("=?"))
				{
					header.SetValue(header.GetValue() + value);
				}
				else
				{
					header.AppendToken(value);
				}
			}
			else if (!(state.MaxHeaders != -1 && !(state.Headers.ItemCount() < state.MaxHeaders)))
			{
				state.Headers.AddItem(new TokenBuilder(name, value));
				lastHeaderIndex = state.Headers.ItemCount() - 1;
			}
			else
			{
				lastHeaderIndex = -1;
			}
			lastRawValue = rawValue;
			// The sink gets every header line, including lines dropped by the cap and continuation
			// lines with an empty name.
			if (eventSink != null)
			{
				eventSink.FireHeader(name, value);
			}
		}
		protected internal static byte[] PlusBytes = TextCodec3.EncodeAsciiOrLatin1Bytes("+");
		protected internal static byte[] StlsCommandBytes = TextCodec3.EncodeAsciiOrLatin1Bytes("STLS\r\n");
	}
}
