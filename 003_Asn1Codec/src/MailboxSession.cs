/*
 * Runs an IMAP client session. Public methods store their parameters in fields and call RunAction
 * with an action code. ExecuteAction marks the session busy in gF, connects and authenticates when
 * needed, then sends tagged commands through ExecuteCommand. ExecuteCommand reads responses until
 * the tagged result and hands each untagged line to a parser picked by gF, or by state.ServerPort
 * while a SORT or post-search FETCH runs; ReceiveUntilDone first joins any {n} literal onto the
 * line. The parsers fill per-message fields and the message, part, recipient, mailbox and header
 * lists, and report items through the IEventSink held in state.SecurityStatus, while IDLE runs
 * from GetPasswordString through RaiseDataReceived to GetLevel.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using nsoftware.core;

namespace Asn1Codec
{
	/// <summary>
	/// IMAP client session.
	/// </summary>
	internal class MailboxSession : FileTransferClient
	{
		/// <summary>
		/// Error codes exposed to callers. Of these, only ErrorProtocol is used by name in this
		/// class: WriteDecodedChunk reports it for an unknown content transfer encoding. Every
		/// throw below uses a literal number.
		/// </summary>
		public const int ErrorBusy = 311;
		public const int ErrorMailboxNotSelected = 312;
		public const int ErrorMessageSetEmpty = 313;
		public const int ErrorIdleNotStarted = 314;
		public const int ErrorInvalidIndex = 315;
		public const int ErrorProtocol = 317;
		public const int ErrorLocalFileExists = 318;
		/// <summary>
		/// Action codes kept in gF while an action runs. ExecuteAction's switch and
		/// ExecuteCommand's response dispatch test many of these values as plain literals, so a
		/// value here cannot change unless those case labels change with it.
		/// </summary>
		private const int ActionNone = 0;
		private const int ActionNoop = 1;
		private const int ActionConnect = 2;
		private const int ActionLogout = 3;
		private const int ActionSelect = 4;
		private const int ActionExamine = 5;
		private const int ActionCreate = 6;
		private const int ActionDelete = 7;
		private const int ActionRename = 8;
		private const int ActionSearch = 9;
		private const int ActionAppend = 10;
		private const int ActionCopy = 11;
		private const int ActionCheck = 12;
		private const int ActionExpunge = 13;
		private const int ActionCloseMailbox = 14;
		private const int ActionList = 15;
		private const int ActionLsub = 16;
		private const int ActionSubscribe = 17;
		private const int ActionUnsubscribe = 18;
		private const int ActionFetchInfo = 19;
		private const int ActionFetchHeaders = 20;
		private const int ActionFetchPart = 21;
		private const int ActionFetchMimePart = 22;
		private const int ActionStoreFlags = 23;
		private const int ActionAddFlags = 24;
		private const int ActionRemoveFlags = 25;
		private const int ActionMoveMessage = 26;
		private const int ActionDeleteMessage = 27;
		private const int ActionRaw = 28;
		private const int ActionFetchSearchResults = 29;
		private const int ActionSort = 30;
		private const int ActionGetAcl = 31;
		private const int ActionDeleteAcl = 32;
		private const int ActionSetAcl = 33;
		private const int ActionOther = 34;
		/// <summary>
		/// Internal actions with no public counterpart: BODY[part.MIME] fetch for decoding (50),
		/// MIME header fetch (51), IDLE sent as a raw command (52), IDLE waiting for pushed lines
		/// (53) and CAPABILITY (54).
		/// </summary>
		private const int ActionFetchPartHeaders = 50;
		private const int ActionFetchMimeHeaders = 51;
		private const int ActionIdleStart = 52;
		private const int ActionIdleWait = 53;
		private const int ActionCapability = 54;
		/// <summary>
		/// Public constants. Values 2, 3, 4 and 7 match the Stage cases in the connect step (NTLM,
		/// PLAIN, PLAIN and XOAUTH2). The other names do not match how their values are used in
		/// this class.
		/// </summary>
		public const int StateDisconnected = 0;
		public const int ConnectionNotSet = 1;
		public const int AuthNtlm = 2;
		public const int AuthPlain = 3;
		public const int AuthSaslPlain = 4;
		public const int ActionClose = 5;
		public const int ActionIdle = 6;
		public const int AuthXoauth2 = 7;
		private const int ResponseList = 0;
		private const int ResponseLsub = 1;
		private const int ResponseFetch = 2;
		private const int ResponseSearch = 3;
		/// <summary>
		/// IMAP port.
		/// </summary>
		internal const int DefaultPort = 143;
		/// <summary>
		/// IMAP over SSL port.
		/// </summary>
		internal const int DefaultSslPort = 993;
		internal const string OpenParen = "(";
		internal const string CloseParen = ")";
		private const int StepStart = 0;
		private const int StepChunk = 1;
		private const int StepEnd = 2;
		private string aclIdentifier;
		private string rawCommand;
		private string messageEncoding;
		private string messageCharset;
		private string messageContentType;
		private string messageDate;
		private string messageFlags;
		private string messageFrom;
		/// <summary>
		/// -1 means no limit. Otherwise AddHeader stops adding headers once this many are stored.
		/// </summary>
		private int headerLimit;
		/// <summary>
		/// Set when AddHeader drops a header because of headerLimit, so the folded continuation
		/// lines of that header are dropped too instead of being joined onto the previous header.
		/// </summary>
		private bool headerDropped;
		private EntryList headers;
		private string messageUid;
		private string messageInReplyTo;
		private string messageId;
		private string messageReplyTo;
		private string threadId;
		private string messageLabels;
		private long messageSize;
		/// <summary>
		/// Body bytes that HandleBody keeps when nothing is streaming, or bytes set through
		/// SetDataText and AppendMessageBytes. APPEND sends them, and GetDataText decodes them with
		/// the charset in aux.
		/// </summary>
		private ByteBuffer3 messageText;
		/// <summary>
		/// Flat array of pairs: an even index holds a charset name and the next odd index holds the
		/// name to use instead. For example "a=b,c=d" becomes [a, b, c, d]. Null means no aliases.
		/// </summary>
		private string[] charsetAliases;
		private string partId;
		private string mimePartHeaders;
		private string sortCriteria;
		private bool quietMessageInfo;
		private bool useUid;
		private bool mailboxSelected;
		private bool ignoreEmptyHeaderFields;
		private bool partDecoding;
		/// <summary>
		/// -1 stores every body part. 0 stores none, and n stores only the first n parts in
		/// state.ServerContext. Events are raised either way.
		/// </summary>
		private int messagePartLimit;
		private EntryList mailboxes;
		private bool useAttachmentNameParam;
		protected internal string searchCharset;
		protected internal string searchFilter;
		private bool includeHeaders;
		/// <summary>
		/// Holds many session values under names unrelated to their use. BindingName is the mailbox
		/// name, EndpointName the message set, ContextFlags the tag counter and SecurityStatus the
		/// event sink. ClientContext, ServerContext and ChannelContext hold recipients, parts and
		/// message infos. IsMutual is AlwaysReturnUIDs, IsConfidential is the inverse of
		/// FetchAfterSearch, and HasChannelBinding is UTF7MailboxNames.
		/// </summary>
		private SspiTokenHelper2.CredentialState state;
		/// <summary>
		/// gF is the running action code, and 0 means idle. mailboxLimit caps the stored LIST
		/// entries. existsCount holds the number from the last untagged RECENT line.
		/// </summary>
		private int gF, mailboxLimit, existsCount;
		/// <summary>
		/// Uses shown below: nR and nn are the two LOGIN and SASL credentials, nv the authorization
		/// identity, and no the search criteria. na holds the FETCH items used for message info, nI
		/// the last untagged SEARCH or SORT line, and nM and nU the transfer encoding and charset
		/// of the selected part. nw is the UIDVALIDITY text, aux the charset for decoding
		/// messageText, and auw the X-GM-MSGID value.
		/// </summary>
		private string nn, nv, no, nU, na, nR, nI, aux, nM, nw, auw;
		/// <summary>
		/// Inclusive end position for partial body fetches. It pairs with state.CreatedTicks, the
		/// 1-based start position, and 0 means no end.
		/// </summary>
		private long auz;
		/// <summary>
		/// When auy is set, header and text fetches use BODY.PEEK items instead of the RFC822 ones.
		/// autoDecodeText lets full-text fetches decode by the message's transfer encoding.
		/// enableIdle sends a raw "IDLE" command down the IDLE path.
		/// </summary>
		private bool auy, autoDecodeText, enableIdle;
		/// <summary>
		/// Codec that converts mailbox names to and from modified UTF-7 and that DecodeContent uses
		/// for non-base64 transfer decoding.
		/// </summary>
		private TextCodec2 codec;

		/// <summary>
		/// Creates a new IMAP instance.
		/// </summary>
		public MailboxSession(object owner, object context) : base(owner, context)
		{
			// The constructor sets the same defaults that ResetMembers sets and then calls it.
			// ResetMembers does not touch charsetAliases, state.IsAuthenticated or
			// state.SecurityStatus, so only the constructor initializes those three.
			aclIdentifier = "";
			state.ServerName = "";
			this.gF = 0;
			state.ServerPort = 0;
			rawCommand = "";
			state.BindingName = "Inbox";
			state.ManagedUser = "";
			messageEncoding = "";
			messageCharset = "";
			messageContentType = "";
			state.TokenLength = 0;
			messageDate = "";
			state.HostName = "";
			messageFlags = "";
			messageFrom = "";
			this.headerLimit = -1;
			headers = new EntryList();
			messageUid = "";
			messageInReplyTo = "";
			messageId = "";
			messageReplyTo = "";
			state.NetworkName = "";
			state.EndpointName = "";
			auw = "";
			threadId = "";
			messageLabels = "";
			messageSize = 0L;
			state.ExpiryTicks = 0L;
			state.PackageName = "";
			messageText = new ByteBuffer3();
			aux = "";
			charsetAliases = null;
			state.ContextName = "";
			partId = "";
			this.nn = "";
			mailboxLimit = 0;
			existsCount = 0;
			mimePartHeaders = "";
			this.no = "";
			this.sortCriteria = "";
			state.KeyName = "";
			state.ServicePrincipal = "";
			// Default FETCH items for message info. GetFetchItems adds UID to this list when
			// AlwaysReturnUIDs is set, and each per-number FETCH after a SEARCH sends it
			// unchanged.
			na = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			state.IsAuthenticated = false;
			quietMessageInfo = false;
			useUid = false;
			auy = false;
			nR = "";
			nI = null;
			mailboxSelected = false;
			state.IsServerSide = false;
			state.CreatedTicks = 0L;
			auz = 0L;
			ignoreEmptyHeaderFields = false;
			autoDecodeText = false;
			partDecoding = false;
			state.IsDelegated = true;
			state.IsMutual = false;
			nw = "";
			state.IsConfidential = false;
			this.nv = "";
			state.IsIntegrity = false;
			nM = "";
			this.nU = "";
			state.ContextFlags = 0;
			state.SecurityStatus = null;
			this.messagePartLimit = -1;
			state.ExtendedFlags = -1;
			mailboxLimit = -1;
			state.ClientContext = new EntryList();
			state.ServerContext = new EntryList();
			state.ChannelContext = new EntryList();
			mailboxes = new EntryList();
			state.HasChannelBinding = true;
			codec = new TextCodec2(null, new object());
			state.ChannelBindingData = "";
			useAttachmentNameParam = true;
			searchCharset = "";
			searchFilter = "";
			includeHeaders = false;
			// An owner that implements IEventSink receives every event this session raises.
			// AssignCallbacks can replace it later.
			if (owner is IEventSink)
			{
				state.SecurityStatus = (IEventSink)owner;
			}

			// ResetMembers also sets up the send payload, modified UTF-7 and the default port,
			// which the field assignments above do not do.
			ResetMembers();
		}

		/// <summary>
		/// Resets per-session state while keeping the event sink and the charset aliases, because
		/// ResetMembers does not assign those.
		/// </summary>
		public override void ResetState()
		{
			ResetMembers();
		}

		private void ResetMembers()
		{
			aclIdentifier = "";
			state.ServerName = "";
			this.gF = 0;
			state.ServerPort = 0;
			rawCommand = "";
			state.BindingName = "Inbox";
			state.ManagedUser = "";
			messageEncoding = "";
			messageCharset = "";
			messageContentType = "";
			state.TokenLength = 0;
			messageDate = "";
			state.HostName = "";
			messageFlags = "";
			messageFrom = "";
			this.headerLimit = -1;
			headers = new EntryList();
			messageUid = "";
			messageInReplyTo = "";
			messageId = "";
			messageReplyTo = "";
			state.NetworkName = "";
			state.EndpointName = "";
			auw = "";
			threadId = "";
			messageLabels = "";
			messageSize = 0L;
			state.ExpiryTicks = 0L;
			state.PackageName = "";
			messageText = new ByteBuffer3();
			aux = "";
			state.ContextName = "";
			partId = "";
			this.nn = "";
			existsCount = 0;
			mimePartHeaders = "";
			this.no = "";
			this.sortCriteria = "";
			state.KeyName = "";
			state.ServicePrincipal = "";
			na = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
			enableIdle = false;
			useUid = false;
			auy = false;
			nR = "";
			nI = null;
			mailboxSelected = false;
			state.IsServerSide = false;
			quietMessageInfo = false;
			state.CreatedTicks = 0L;
			auz = 0L;
			ignoreEmptyHeaderFields = false;
			partDecoding = false;
			autoDecodeText = false;
			state.IsDelegated = true;
			state.IsMutual = false;
			nw = "";
			state.IsConfidential = false;
			this.nv = "";
			state.IsIntegrity = false;
			nM = "";
			this.nU = "";
			state.ContextFlags = 0;
			this.messagePartLimit = -1;
			state.ExtendedFlags = -1;
			mailboxLimit = -1;
			state.ClientContext = new EntryList();
			state.ServerContext = new EntryList();
			state.ChannelContext = new EntryList();
			mailboxes = new EntryList();
			state.HasChannelBinding = true;
			codec = new TextCodec2(null, new object());
			state.ChannelBindingData = "";
			useAttachmentNameParam = true;
			searchCharset = "";
			searchFilter = "";
			includeHeaders = false;
			// CRLF is the normal send payload. ReceiveUntilDone switches to an empty payload while
			// it reads literal bytes and puts CRLF back afterwards, so the two must stay in step.
			SetSendPayload(SessionBase.CrLfBytes);
			// Mailbox names go over the wire in modified UTF-7 whenever UTF7MailboxNames
			// (state.HasChannelBinding) is on. The codec must be set for this before
			// EncodeMailboxName runs.
			codec.SetUseModifiedUTF7(true);
			// A failure from setting the port is swallowed so that a reset can never throw.
			// ExpectedCode then gets the same default port value.
			try
			{
				SetRemotePort(DefaultPort);
			}
			catch (OpmlException)
			{
			}

			ExpectedCode = DefaultPort;
		}

		/// <summary>
		/// A handler that is not an IEventSink leaves the earlier sink in place. The base class
		/// receives the handler in both cases.
		/// </summary>
		public override void AssignCallbacks(object handler)
		{
			if (handler is IEventSink)
			{
				state.SecurityStatus = (IEventSink)handler;
			}

			base.AssignCallbacks(handler);
		}

		/// <summary>
		/// Mechanism 6 is the GSSAPI case of the connect step, so choosing it also sets
		/// useSystemSspi before the base class records the stage.
		/// </summary>
		public override void SetStage(int mechanism)
		{
			if (mechanism == 6)
			{
				useSystemSspi = true;
			}

			base.SetStage(mechanism);
		}

		/// <summary>
		/// Value 0 clears the charset in Settings and 1 selects ISO-2022-JP. Any other value keeps
		/// the current charset and only passes the value to the base class.
		/// </summary>
		public override void SetTimeout(int charset)
		{
			base.SetTimeout(charset);
			if (charset == 0)
			{
				Settings.SetCharset(null);
			}
			else if (charset == 1)
			{
				Settings.SetCharset("ISO-2022-JP");
			}
		}

		/// <summary>
		/// Every branch follows one pattern. When IsFlagOnly is true it returns the current value
		/// as text; otherwise it parses and stores the new value and the method returns "".
		/// FetchMessageMIMEPartHeaders and PrivateSimpleSearch run server commands at once. Keys
		/// not handled here go to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader setting)
		{
			if (setting.MatchesKey("AlwaysReturnUIDs"))
			{
				if (setting.IsFlagOnly())
				{
					// AlwaysReturnUIDs is kept in state.IsMutual. When true, SEARCH and SORT
					// become UID commands, and the info, header and text fetches ask for UID as
					// well.
					return NumberBlock.JoinPair<object, object>("", state.IsMutual, 12, 73);
				}

				state.IsMutual = setting.ParseBool();
			}
			else if (setting.MatchesKey("PrivateSimpleSearch"))
			{
				if (setting.IsFlagOnly())
				{
					// Reading PrivateSimpleSearch runs a search with the current criteria, without
					// fetching each match, and returns the numbers from the result line.
					return RunSimpleSearch();
				}
			}
			else if (setting.MatchesKey("FetchOption"))
			{
				if (setting.IsFlagOnly())
				{
					return na;
				}

				na = setting.GetValue();
			}
			else if (setting.MatchesKey("EnableIMAPIDLE"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", enableIdle, 74, ActionList);
				}

				enableIdle = setting.ParseBool();
			}
			else if (setting.MatchesKey("MessagePartLimit"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", this.messagePartLimit, 158, 219);
				}

				this.messagePartLimit = setting.ParseInt();
			}
			else if (setting.MatchesKey("MessageInfoLimit"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", state.ExtendedFlags, 196, 129);
				}

				state.ExtendedFlags = setting.ParseInt();
			}
			else if (setting.MatchesKey("MailboxLimit"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", mailboxLimit, 246, 179);
				}

				mailboxLimit = setting.ParseInt();
			}
			else if (setting.MatchesKey("HeaderLimit"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", this.headerLimit, 723, 662);
				}

				this.headerLimit = setting.ParseInt();
			}
			else if (setting.MatchesKey("IgnoreEmptyHeaderFields"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", ignoreEmptyHeaderFields, 200, 141);
				}

				ignoreEmptyHeaderFields = setting.ParseBool();
			}
			else if (setting.MatchesKey("AuthorizationIdentity"))
			{
				if (setting.IsFlagOnly())
				{
					return AtomFeed.ConcatValues<string, string>("", this.nv, 212, 237);
				}

				this.nv = setting.GetValue();
			}
			else if (setting.MatchesKey("AutoDecodeText"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", autoDecodeText, 316, 377);
				}

				autoDecodeText = setting.ParseBool();
			}
			else if (setting.MatchesKey("AutoDecodeHeaders"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", GetIncludeAttachments(), 818, 887);
				}

				SetAutoDecode(setting.ParseBool());
			}
			else if (setting.MatchesKey("FetchAfterSearch"))
			{
				if (setting.IsFlagOnly())
				{
					// FetchAfterSearch is stored inverted. A true IsConfidential makes action 9
					// report only the matching numbers instead of sending a FETCH for each one.
					return NumberBlock.JoinPair<object, object>("", !state.IsConfidential, 195, 134);
				}

				state.IsConfidential = !setting.ParseBool();
			}
			else if (setting.MatchesKey("MessageSizeLong"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", state.ExpiryTicks, 820, 881);
				}

				// MessageSizeLong shares state.ExpiryTicks with the size parsers, so each
				// RFC822.SIZE or single-part body size overwrites a value set here.
				state.ExpiryTicks = setting.ParseLong();
			}
			else if (setting.MatchesKey("FetchMessageMIMEPartHeaders"))
			{
				if (setting.IsFlagOnly())
				{
					return "";
				}

				// Setting FetchMessageMIMEPartHeaders fetches BODY[value.MIME] at once and returns
				// the captured header text. Reading it always returns "".
				WriteString(setting.GetValue());
				return mimePartHeaders;
			}
			else if (setting.MatchesKey("UTF7MailboxNames"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", state.HasChannelBinding, 390, 451);
				}

				state.HasChannelBinding = setting.ParseBool();
			}
			else if (setting.MatchesKey("AppendToMailboxDateTime"))
			{
				if (setting.IsFlagOnly())
				{
					return state.ChannelBindingData;
				}

				// AppendToMailboxDateTime is added, in double quotes, after the flags of each
				// APPEND command. An empty value leaves it out.
				state.ChannelBindingData = setting.GetValue();
			}
			else if (setting.MatchesKey("UseAttachmentNameParam"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", useAttachmentNameParam, 451, 390);
				}

				useAttachmentNameParam = setting.ParseBool();
			}
			else if (setting.MatchesKey("AuthMechanism"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", GetTls13KeyShareGroups(), 396, 457);
				}

				// AuthMechanism goes through SetStage so that mechanism 6 also switches on
				// useSystemSspi. Reading it returns GetTls13KeyShareGroups().
				SetStage(setting.ParseInt());
			}
			else if (setting.MatchesKey("IncludeHeaders"))
			{
				if (setting.IsFlagOnly())
				{
					return NumberBlock.JoinPair<object, object>("", includeHeaders, 553, 620);
				}

				includeHeaders = setting.ParseBool();
			}
			else if (setting.MatchesKey("CharsetAlias"))
			{
				if (setting.IsFlagOnly())
				{
					return GetCharsetAliases();
				}

				this.SetCharsetAliases(setting.GetValue());
			}
			else if (setting.MatchesKey("FetchMessageInfoResp"))
			{
				if (setting.IsFlagOnly())
				{
					return this.GetLastFetchResponse();
				}

				// Setting FetchMessageInfoResp parses the given FETCH line as if the server had
				// sent it, but raises no events. Reading it returns the last FETCH line that
				// HandleFetchResponse processed.
				RaiseFetchMessageInfo(setting.GetValue());
			}
			else
			{
				return base.ApplyConfigProperty(setting);
			}

			return "";
		}

		/// <summary>
		/// Starts IDLE.
		/// </summary>
		public void GetPasswordString()
		{
			// IDLE cannot start while another action runs. After success gF stays at
			// ActionIdleWait until GetLevel ends IDLE.
			if (this.gF != 0)
			{
				throw new OpmlException(312, "Busy performing current action.");
			}

			// Records whether this call had to connect. The finally block then calls
			// ProcessConnection only for a connection opened here, and only when IDLE failed to
			// start.
			state.IsAuthenticated = !IsConnected();
			try
			{
				// CAPABILITY (action 54) stores its untagged line in state.KeyName, and that line
				// is checked for IDLE before anything else is sent.
				this.RunAction(54);
				if (!TripleDesHelper.MatchStrings<string, string>(state.KeyName, "IDLE", 671, 686))
				{
					throw new OpmlException(311, "The IMAP server does not support IDLE.");
				}

				// Action 4 selects the mailbox named in state.BindingName, because IDLE applies to
				// the selected mailbox.
				this.RunAction(4);
				// IDLE is sent without waiting for responses. From here on, lines arrive through
				// RaiseDataReceived, which passes them to OnIdleInfo.
				ExecuteCommand("IDLE", null, null, null, false);
				SetReadEnabled(true);
				this.gF = ActionIdleWait;
			}
			finally
			{
				if (this.gF != ActionIdleWait && IsConnected() && state.IsAuthenticated)
				{
					try
					{
						ProcessConnection(false, false);
					}
					catch (OpmlException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Ends IDLE.
		/// </summary>
		public void GetLevel()
		{
			// Returns quietly when nothing is running, but throws while a normal action is in
			// progress. DONE is sent without waiting for the tagged reply, and then gF goes back
			// to 0.
			if (this.gF == 0)
			{
				return;
			}

			if (this.gF != ActionIdleWait)
			{
				throw new OpmlException(311, "IDLE has not yet started. Please wait and retry the action.");
			}

			ExecuteCommand("DONE", null, null, null, false);
			SetReadEnabled(false);
			this.gF = 0;
			// Only a connection that GetPasswordString opened itself goes through
			// ProcessConnection here, and errors from it are ignored.
			if (state.IsAuthenticated)
			{
				try
				{
					ProcessConnection(false, false);
				}
				catch (OpmlException)
				{
				}
			}
		}

		/// <summary>
		/// Action 10: APPEND the stored headers and message text to the mailbox named in
		/// state.BindingName.
		/// </summary>
		public void IsIndenting()
		{
			this.RunAction(10);
		}

		public void ReadOutputBytes()
		{
			this.RunAction(12);
		}

		public void Verify()
		{
			this.RunAction(14);
		}

		/// <summary>
		/// Action 2: connect if needed, then authenticate with the mechanism set by SetStage.
		/// </summary>
		public void GetConnectionTimeout()
		{
			this.RunAction(2);
		}

		public void GetQuoteChar()
		{
			this.RunAction(11);
		}

		public void IsFlagSet()
		{
			this.RunAction(6);
		}

		public void GetSignerCertificate()
		{
			this.RunAction(7);
		}

		/// <summary>
		/// Action 27: STORE +FLAGS (\Deleted) on the current message set. Nothing is expunged here.
		/// </summary>
		public void GetTargetPath()
		{
			this.RunAction(ActionDeleteMessage);
		}

		/// <summary>
		/// Action 32 sends DELETEACL for this identifier on the mailbox in state.BindingName.
		/// Action 33 in SetAclRights sends SETACL with the rights in state.ServerName.
		/// </summary>
		public void SetSourcePath(string identifier)
		{
			aclIdentifier = identifier;
			this.RunAction(32);
		}

		public void GetAlgorithm()
		{
			this.RunAction(31);
		}

		public void SetAclRights(string identifier, string rights)
		{
			aclIdentifier = identifier;
			state.ServerName = rights;
			this.RunAction(33);
		}

		/// <summary>
		/// Runs action 9 with FetchAfterSearch off and returns the text after the second space of
		/// the saved SEARCH line. For example "* SEARCH 3 5 9" has its first space at 1 and its
		/// second at 8, so the result is "3 5 9". It returns "" when the line has fewer than two
		/// spaces.
		/// </summary>
		private string RunSimpleSearch()
		{
			state.IsConfidential = true;
			try
			{
				this.SetComment(this.no);
				int index;
				index = CHTTPContextWrapper.IndexOfString<string, string>(nI, " ", 163, '\u0088');
				if (-1 == index)
				{
					return "";
				}

				index = ArticleInfo.FindIndex<string, string>(nI, " ", index + 1, 'ʳ', '˃');
				if (-1 == index)
				{
					return "";
				}

				return PemEncodingHelper.SubstringFrom(nI, index + 1);
			}
			finally
			{
				// Always resets IsConfidential to false, whatever FetchAfterSearch had set before
				// the call.
				state.IsConfidential = false;
			}
		}

		public void EndAllElements()
		{
			this.RunAction(3);
		}

		public void CheckCommand()
		{
			this.RunAction(5);
		}

		public void CloseStreams()
		{
			this.RunAction(13);
		}

		public void CloseCommand()
		{
			this.RunAction(20);
		}

		/// <summary>
		/// Clears the stored charset and the part charset before fetching message info (action 19),
		/// so decoding does not reuse values from an earlier message.
		/// </summary>
		public void ListCommand()
		{
			messageCharset = "";
			this.nU = "";
			this.RunAction(19);
		}

		public void SetInputString(string part)
		{
			// Unless overwriting is allowed (state.IsServerSide), a non-empty OutputPath naming an
			// existing local file stops the fetch before any command is sent.
			if (!state.IsServerSide && StringLengthHelper.LengthOf<string>(OutputPath, 826, 793) > 0)
			{
				if (new FileNode(OutputPath).IsAccessible())
				{
					throw new OpmlException(318, "LocalFile already exists and Overwrite is False.");
				}
			}

			SetEnvelopeBody(part);
			// With part decoding on, BODY[part.MIME] is fetched first (action 50) so that
			// ParsePartHeaders can fill nM and nU. WriteDecodedChunk and HandleBody then decode
			// the part with them.
			if (partDecoding)
			{
				nM = "";
				this.nU = "";
				this.RunAction(ActionFetchPartHeaders);
			}

			try
			{
				// When streaming output and IncludeHeaders is set, the output is opened here and
				// the part's MIME headers are written before the body. HandleBody opens the output
				// itself only when IncludeHeaders is off, so the body is not written over the
				// headers.
				if (IsMasterThreadEnabled() && includeHeaders)
				{
					try
					{
						if (StringLengthHelper.LengthOf<string>(OutputPath, 989, 1022) != 0)
						{
							OpenForWriting(0L);
						}
					}
					catch (OpmlException ex)
					{
						ReportError(ex);
						SetError(ex);
					}

					this.ExecuteAction(51, part);
				}

				this.RunAction(ActionFetchMimePart);
			}
			finally
			{
				IsSslEnabled();
			}
		}

		/// <summary>
		/// Fetches the message text (action 21). When streaming with IncludeHeaders, it opens the
		/// output and runs the header fetch (action 20) first, so the headers land before the body.
		/// </summary>
		public void AppendCommand()
		{
			if (!state.IsServerSide && StringLengthHelper.LengthOf<string>(OutputPath, 509, 478) > 0)
			{
				if (new FileNode(OutputPath).IsAccessible())
				{
					throw new OpmlException(318, "LocalFile already exists and Overwrite is False.");
				}
			}

			try
			{
				if (IsMasterThreadEnabled() && includeHeaders)
				{
					try
					{
						if (StringLengthHelper.LengthOf<string>(OutputPath, 415, 444) != 0)
						{
							OpenForWriting(0L);
						}
					}
					catch (OpmlException ex)
					{
						ReportError(ex);
						SetError(ex);
					}

					this.RunAction(20);
				}

				this.RunAction(ActionFetchPart);
			}
			finally
			{
				IsSslEnabled();
			}
		}

		public void ListMailboxes()
		{
			this.RunAction(ActionList);
		}

		public void LsubCommand()
		{
			this.RunAction(16);
		}

		public string ParseDateText(string text)
		{
			return (string)(object)DateValue.ParseAndFormatLocal(text);
		}

		/// <summary>
		/// Action 26 copies the message set to the mailbox in state.BindingName and then marks the
		/// originals \Deleted. They stay in the mailbox until an expunge.
		/// </summary>
		public void DeleteMessages()
		{
			this.RunAction(ActionMoveMessage);
		}

		public void NoopCommand()
		{
			this.RunAction(1);
		}

		public void SetFileHashAlgorithm(string newName)
		{
			state.ContextName = newName;
			this.RunAction(8);
		}

		public void ExpungeAllCommand()
		{
			this.RunAction(23);
		}

		/// <summary>
		/// Null criteria become "". Action 9 then sends SEARCH, or SORT when sort criteria are set,
		/// with these criteria.
		/// </summary>
		public void SetComment(string criteria)
		{
			this.no = criteria != null ? criteria : "";
			this.RunAction(9);
		}

		/// <summary>
		/// Action 4 sends SELECT for state.BindingName, resets the mailbox counters first and marks
		/// a mailbox as selected.
		/// </summary>
		public void FetchHeaders()
		{
			this.RunAction(4);
		}

		public void AddFlags(string flags)
		{
			messageFlags = flags;
			this.RunAction(ActionAddFlags);
		}

		public void UnsubscribeCommand()
		{
			this.RunAction(17);
		}

		public void SetChunkFlag()
		{
			this.RunAction(ActionRemoveFlags);
		}

		public void SetAutoExpunge()
		{
			this.RunAction(ActionUnsubscribe);
		}

		/// <summary>
		/// A non-null stream replaces the output file, so OutputPath is cleared and the later
		/// existence checks have nothing to test.
		/// </summary>
		public void RetrieveTo(StreamAdapter stream)
		{
			SetLocalStream(stream);
			if (LocalStream != null)
			{
				OutputPath = "";
			}
		}

		/// <summary>
		/// Runs action 51 for the given part. HandleMimeHeaders stores the returned header block in
		/// mimePartHeaders and in the header list.
		/// </summary>
		public void WriteString(string part)
		{
			this.ExecuteAction(51, part);
		}

		public bool IsAutoExpunge()
		{
			return auy;
		}

		/// <summary>
		/// Selects BODY.PEEK items instead of RFC822 ones for header and text fetches. Partial
		/// full-body fetches always use BODY.PEEK regardless of this flag.
		/// </summary>
		public void SendAndAwaitResponse(bool peek)
		{
			auy = peek;
		}

		public string GetSearchCharsetValue()
		{
			return this.nv;
		}

		public void SetSearchText(string identity)
		{
			this.nv = identity;
		}

		public int GetCurrentState()
		{
			return this.gF;
		}

		/// <summary>
		/// 1-based start position for partial fetches. ExecuteAction sends it as start-1 in the
		/// &lt;offset.length&gt; suffix.
		/// </summary>
		public void SetStartPosition(long position)
		{
			state.CreatedTicks = position;
		}

		public long GetMessageSizeValue()
		{
			return state.CreatedTicks;
		}

		public void SetEndPosition(long position)
		{
			auz = position;
		}

		public long GetPartSizeValue()
		{
			return auz;
		}

		/// <summary>
		/// When non-empty, BuildStoreItems uses this as the STORE item name in place of FLAGS, with
		/// SetPassword's value in parentheses as its argument.
		/// </summary>
		public void SetFlagItem(string item)
		{
			searchCharset = item;
		}

		public void SetPassword(string value)
		{
			searchFilter = value;
		}

		/// <summary>
		/// A raw "IDLE" (any case) goes through action 52 only when EnableIMAPIDLE is set, so
		/// another action can end it by sending DONE. Every other command goes through action 28,
		/// whose untagged responses are logged but not parsed.
		/// </summary>
		public void SetText(string command)
		{
			rawCommand = command != null ? command : "";
			if (enableIdle && PemEncodingHelper.EqualsIgnoreCase(command, "IDLE"))
			{
				this.RunAction(ActionIdleStart);
			}
			else
			{
				this.RunAction(28);
			}
		}

		public string GetLength()
		{
			return state.BindingName;
		}

		public void SetBodyText(string mailbox)
		{
			state.BindingName = mailbox != null ? mailbox : "";
		}

		public string GetSubject()
		{
			return state.ManagedUser;
		}

		public FilterCondition2 GetRecipient(int index)
		{
			EnsureRecipientEntry(index);
			return (FilterCondition2)state.ClientContext.GetItem(index);
		}

		/// <summary>
		/// Throws code 202 for an index outside the list. A null slot is filled with an empty
		/// recipient so the caller always gets an object back.
		/// </summary>
		internal void EnsureRecipientEntry(int index)
		{
			if (index < 0 || index >= state.ClientContext.GetCount())
			{
				throw new OpmlException(202, "Invalid RecipientIndex.");
			}

			if (state.ClientContext.GetItem(index) == null)
			{
				state.ClientContext.InsertAtIndex(new FilterCondition2(), index);
			}
		}

		public EntryList GetRecipientsGroup()
		{
			return state.ClientContext;
		}

		public string GetFirstHeader()
		{
			return HeaderParser.JoinValues(state.ClientContext, 0);
		}

		public string GetSecondHeader()
		{
			return HeaderParser.JoinValues(state.ClientContext, 1);
		}

		public int GetRecipientTotal()
		{
			return state.ClientContext.GetCount();
		}

		/// <summary>
		/// Negative counts are ignored. Growing the list appends empty recipients up to count, and
		/// shrinking it truncates to count.
		/// </summary>
		public void ResizeRecipients(int count)
		{
			if (count < 0)
			{
				return;
			}

			if (count > state.ClientContext.GetCount())
			{
				for (int index = state.ClientContext.GetCount(); index < count; index++)
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(state.ClientContext, new FilterCondition2(), 'Í', 221);
				}
			}
			else
			{
				state.ClientContext.TruncateTo(count);
			}
		}

		public EntryList GetMessageList()
		{
			return state.ChannelContext;
		}

		public int GetMessageLimitCount()
		{
			return state.ChannelContext.GetCount();
		}

		public EntryList GetRecipientList()
		{
			return state.ServerContext;
		}

		public int GetMessageCount()
		{
			return state.ServerContext.GetCount();
		}

		public NamedPair GetMailbox(int index)
		{
			EnsureMailboxEntry(index);
			return (NamedPair)mailboxes.GetItem(index);
		}

		/// <summary>
		/// Same rule as EnsureRecipientEntry: code 202 outside the range, and a new empty entry in
		/// a null slot.
		/// </summary>
		internal void EnsureMailboxEntry(int index)
		{
			if (index < 0 || index >= mailboxes.GetCount())
			{
				throw new OpmlException(202, "Invalid MailboxIndex.");
			}

			if (mailboxes.GetItem(index) == null)
			{
				mailboxes.InsertAtIndex(new NamedValue(), index);
			}
		}

		public EntryList GetMailboxList()
		{
			return mailboxes;
		}

		public int GetMailboxCount()
		{
			return mailboxes.GetCount();
		}

		public void ResizeMailboxes(int count)
		{
			if (count < 0)
			{
				return;
			}

			if (count > mailboxes.GetCount())
			{
				for (int index = mailboxes.GetCount(); index < count; index++)
				{
					DavLockEntry.AddAndGetIndex<ArrayList, object>(mailboxes, new NamedValue(), 'Ζ', 902);
				}
			}
			else
			{
				mailboxes.TruncateTo(count);
			}
		}

		public int GetRecipientCount()
		{
			return GetRemotePort();
		}

		public void ReconnectAt(int port)
		{
			SetRemotePort(port);
		}

		public string GetGssapiHost()
		{
			return (string)(object)GetRemoteHost();
		}

		public void SetRawCommand(string host)
		{
			SetRemoteHost(host);
		}

		public string GetCharset()
		{
			return messageEncoding;
		}

		public string GetDisplayName()
		{
			return messageContentType;
		}

		public int GetPendingState()
		{
			return state.TokenLength;
		}

		public string GetThreadRoot()
		{
			return messageDate;
		}

		public string GetPartIdentifier()
		{
			return state.HostName;
		}

		public string GetCharsetValue()
		{
			return messageFlags;
		}

		public void SetMessageSet(string flags)
		{
			messageFlags = flags != null ? flags : "";
		}

		public string GetMimeType()
		{
			return messageFrom;
		}

		public EntryList GetHeaderList()
		{
			return headers;
		}

		public string GetHeaderText()
		{
			return this.BuildHeaderText(false);
		}

		public void SetHeaderList(string text)
		{
			HeaderCollection.ParseInto(headers, text);
		}

		public string GetUid()
		{
			return messageUid;
		}

		public string GetBodyLiteral()
		{
			return messageInReplyTo;
		}

		public string GetMessageBody()
		{
			return messageId;
		}

		public string GetBodyText()
		{
			return messageReplyTo;
		}

		public string GetUserLabel()
		{
			return state.NetworkName;
		}

		public string GetRawFetchText()
		{
			return state.EndpointName;
		}

		/// <summary>
		/// Choosing a different message set, or null, clears the stored part and message transfer
		/// encodings so decoding never reuses values from another set. Null is stored as "".
		/// </summary>
		public void SetSearchResults(string messageSet)
		{
			if (messageSet == null || !XmlName.AreEqual<string, string>(messageSet, state.EndpointName, 140, 251))
			{
				nM = "";
				messageEncoding = "";
			}

			state.EndpointName = messageSet != null ? messageSet : "";
		}

		public long GetMessageSize()
		{
			return messageSize;
		}

		public string GetMessageSubject()
		{
			return state.PackageName;
		}

		/// <summary>
		/// When a charset was recorded for the last fetched body (aux), the bytes are decoded with
		/// it after alias mapping; otherwise the default Settings charset is used. A decoding
		/// failure raises an error event and falls back to decoding with a null charset.
		/// </summary>
		public string GetDataText()
		{
			try
			{
				if (StringLengthHelper.LengthOf<string>(aux, 642, 673) > 0)
				{
					return PemEncodingHelper.DecodeWithCharset(messageText.r(), this.ResolveCharset(aux));
				}

				return Settings.BytesToText(messageText.r());
			}
			catch (Exception ex)
			{
				OpmlException error = new OpmlException(ex);
				OnErrorReported(error.GetCode(), error.FormatMessage());
				return PemEncodingHelper.DecodeWithCharset(messageText.r(), null);
			}
		}

		public void SetDataText(string text)
		{
			// Clearing aux makes GetDataText decode these bytes with the default charset instead
			// of a charset left from an earlier fetch.
			messageText.SetBytes(Settings.TextToBytes(text != null ? text : ""));
			aux = "";
		}

		public void SetAppendMode(bool value)
		{
			// One switch controls both decoding paths: part decoding (nM) and full-text decoding
			// by the message's own transfer encoding.
			partDecoding = value;
			autoDecodeText = value;
		}

		public bool IsAppendMode()
		{
			return partDecoding;
		}

		public void SetAutoDecode(bool value)
		{
			state.IsDelegated = value;
		}

		public bool GetIncludeAttachments()
		{
			return state.IsDelegated;
		}

		public bool GetAutoDecodeFlag()
		{
			return state.IsServerSide;
		}

		public void SetOverwrite2(bool value)
		{
			state.IsServerSide = value;
		}

		public string GetFetchOptionsText()
		{
			return partId;
		}

		public void SetEnvelopeBody(string part)
		{
			partId = part != null ? part : "";
		}

		public string GetSearchCharsetText()
		{
			return this.nn;
		}

		public void SetLocalFileName(string password)
		{
			this.nn = password != null ? password : "";
		}

		public int GetExistsCount()
		{
			return existsCount;
		}

		public string GetSortCriteria()
		{
			return this.sortCriteria;
		}

		/// <summary>
		/// Strips outer parentheses as long as the text starts with one. For example "((ARRIVAL))"
		/// becomes "(ARRIVAL)" and then "ARRIVAL". The closing character is dropped only when it is
		/// ")". ApplySort and action 9 add the parentheses back when they build the command.
		/// </summary>
		public void SetSearchCharset(string criteria)
		{
			if (criteria == null)
			{
				criteria = "";
			}

			while (TripleDesHelper.MatchStrings<string, string>(criteria, "(", 310, 286))
			{
				int end;
				end = StringLengthHelper.LengthOf<string>(criteria, 583, 612);
				if (TripleDesCore.GetCharAt<string>(criteria, end - 1, 986, 1009) == ')')
				{
					end--;
				}

				criteria = PemEncodingHelper.SubstringRange(criteria, 1, end);
			}

			this.sortCriteria = criteria;
		}

		public bool IsIdleMode()
		{
			return useUid;
		}

		public string GetNamedItem()
		{
			return nw;
		}

		public void SetUseUid(bool value)
		{
			useUid = value;
		}

		public string GetFlagList()
		{
			return nR;
		}

		public void SetPartId(string user)
		{
			nR = user != null ? user : "";
		}

		protected internal override string DecodeText(byte[] data, int offset, int length)
		{
			return Settings.DecodeBytes(data, offset, length);
		}

		protected internal override int DetectShiftJis()
		{
			return 0;
		}

		/// <summary>
		/// Hook for subclasses to rewrite the criteria of a plain SEARCH. SORT criteria do not pass
		/// through it.
		/// </summary>
		protected internal virtual string ApplySearchFilter(string criteria)
		{
			return criteria;
		}

		protected internal void SetFetchOption(string option)
		{
			this.na = option;
		}

		/// <summary>
		/// Reads a response line, collecting literal data that follows it.
		/// </summary>
		internal override void ReceiveUntilDone()
		{
			try
			{
				// Body fetches read one plain line at a time, because HandleBody counts the
				// literal bytes itself and joining them here would break that count.
				if (this.gF == ActionFetchPart || this.gF == ActionFetchMimePart)
				{
					base.ReceiveUntilDone();
					return;
				}

				TextBuilder2 builder = new TextBuilder2();
				while (true)
				{
					base.ReceiveUntilDone();
					builder.Append(ResponseText);
					// A line ending in "}" announces a literal. For "* 1 FETCH (BODY[HEADER]
					// {342}", the digits between the last "{" and the final character give 342
					// bytes to read before the response continues.
					if (!Poly1305Mac.EndsWithText<string, string>(ResponseText, "}", ';', '\u0013'))
					{
						break;
					}

					int start = StringFinder.LastIndexOf<string, string>(ResponseText, "{", 'ɭ', 620) + 1;
					int length = SshCertificateStore.LookupTableIndex<string>(PemEncodingHelper.SubstringRange(ResponseText, start, StringLengthHelper.LengthOf<string>(ResponseText, 454, 485) - 1), 'û', 142);
					// A CRLF is inserted between the line and the literal so that parsers such as
					// ParseHeaders see the literal start on its own line.
					builder.Append("\r\n");
					Segments[1].E = length;
					if (length > 0)
					{
						// Progress and data events are left out for message-info fetches (action
						// 19), so their literals are not reported as transfer data.
						if (this.gF != 19)
						{
							OnProgress(1);
						}

						// The empty payload is swapped in before any literal byte is read and
						// swapped back after the loop. The two must stay paired.
						SetSendPayload(SessionBase.EmptyBytes);
						object lockObject;
						HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 441, 'Ɵ');
						try
						{
							int received = 0;
							while (received < length)
							{
								// Each read is limited to the bytes still owed, so text that
								// follows the literal stays in Buffer for the next line read.
								int remaining = length - received;
								SetReadLimit(remaining);
								SetReadEnabled(true);
								WaitUntilDeadline();
								if (Buffer.GetLength() > 0)
								{
									int chunk = ClampHelper.d(remaining, Buffer.GetLength(), 'ˮ', 711);
									received += chunk;
									object segment = Buffer.SubstringText(0, chunk);
									Buffer.RemoveRange(0, chunk);
									if (this.gF != 19)
									{
										WriteDebugEvent(1, received, (string)segment);
									}

									builder.Append(segment as string);
								}
							}

							SetReadEnabled(false);
						}
						finally
						{
							CipherBlock2048.ExitLock<object>(lockObject, 626, 'ɼ');
						}

						if (this.gF != 19)
						{
							OnFinished(1);
						}

						SetReadLimit(0);
						SetSendPayload(SessionBase.CrLfBytes);
					}
				}

				// The loop repeats while a joined piece again ends in "{n}", so a response with
				// several literals becomes one ResponseText for the parsers.
				ResponseText = builder.ToText();
			}
			finally
			{
			}
		}

		/// <summary>
		/// Any parse failure yields 0, so a malformed EXISTS or RECENT count reads as zero instead
		/// of throwing. ParseLong does the same for sizes.
		/// </summary>
		internal static int ParseInt(string text)
		{
			try
			{
				return SshCertificateStore.LookupTableIndex<string>(text, '4', 65);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		internal static long ParseLong(string text)
		{
			try
			{
				return ExponentPart.ToInt64<string>(text, 227, 'Õ');
			}
			catch (Exception)
			{
				return 0L;
			}
		}

		/// <summary>
		/// Looks up a parameter value in a parenthesized name/value list.
		/// </summary>
		private string FindParameter(string list, string name)
		{
			ValueReader tokens = new ValueReader(list, true);
			while (tokens.HasMore())
			{
				string key = tokens.ReadValue();
				if (!tokens.HasMore())
				{
					return "";
				}

				string value = tokens.ReadValue();
				if (PemEncodingHelper.EqualsIgnoreCase(key, name))
				{
					return this.DecodeHeaderValue(value);
				}
			}

			return "";
		}

		/// <summary>
		/// Skips nested lists until it reaches the first string token that does not start with "(",
		/// and returns that token without its quotes. For a multipart structure ("TEXT"
		/// ...)("IMAGE" ...) "MIXED" ..., it returns MIXED.
		/// </summary>
		private string GetSubtype(string text)
		{
			object token = null;
			TextBuilder2 builder = new TextBuilder2();
			ValueReader tokens = new ValueReader(text, true);
			while (tokens.HasMore() && (!(token is string) || TripleDesHelper.MatchStrings<string, string>((string)token, "(", 266, 313)))
			{
				token = tokens.ReadItem(false);
			}

			if (token as string != null)
			{
				ValueReader.CopyQuotedChars(token as string, 0, builder);
			}

			return builder.ToText();
		}

		/// <summary>
		/// Handles untagged lines during SELECT, EXAMINE, NOOP and raw IDLE. "* FLAGS (...)" sets
		/// state.ManagedUser, "* 23 EXISTS" sets state.TokenLength to 23, and "* 2 RECENT" sets
		/// existsCount to 2. For an OK line, the text between "uidvalidity" (found in a lower-cased
		/// copy) and the next "]" is trimmed and stored in nw.
		/// </summary>
		private void HandleMailboxResponse()
		{
			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			string first = tokens.ReadValue();
			string second = tokens.ReadValue();
			if (PemEncodingHelper.EqualsIgnoreCase(first, "FLAGS"))
			{
				state.ManagedUser = second;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(second, "EXISTS"))
			{
				state.TokenLength = ParseInt(first);
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(second, "RECENT"))
			{
				existsCount = ParseInt(first);
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(first, "OK"))
			{
				int start;
				start = CHTTPContextWrapper.IndexOfString<string, string>(LocalFileTransfer.ToLowerText<string>(ResponseText, 123, 'w'), "uidvalidity", 89, 'r');
				if (-1 == start)
				{
					return;
				}

				start += StringLengthHelper.LengthOf<string>("uidvalidity", 783, 812);
				int end;
				end = ArticleInfo.FindIndex<string, string>(ResponseText, "]", start, '˗', 'ʧ');
				if (-1 == end)
				{
					return;
				}

				nw = PemEncodingHelper.SubstringRange(ResponseText, start, end).Trim();
			}
		}

		/// <summary>
		/// EXISTS, RECENT and EXPUNGE lines are counted and skipped. For "* LIST (\HasNoChildren)
		/// "/" Sent", the third to fifth tokens give the flags, the delimiter and the decoded name,
		/// in that order.
		/// </summary>
		private void HandleListResponse()
		{
			if (this.IsUntaggedStatus())
			{
				return;
			}

			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			tokens.ReadValue();
			string flags = tokens.ReadValue();
			string delimiter = tokens.ReadValue();
			string name = this.DecodeMailboxName(tokens.ReadValue());
			this.OnMailboxList(name, delimiter, flags);
		}

		/// <summary>
		/// Takes comma-separated name=alias entries. An entry with exactly one "=" gives both
		/// slots, a bare non-empty name gets "" as its alias, and any other entry leaves its two
		/// slots null. An empty value or one failing the "=" test clears all aliases.
		/// </summary>
		private void SetCharsetAliases(string text)
		{
			if (PemEncodingHelper.IsNullOrZeroLength(text) || !TripleDesHelper.MatchStrings<string, string>(text, "=", 3, ActionFetchPartHeaders))
			{
				this.charsetAliases = null;
				return;
			}

			string[] entries = PemEncodingHelper.SplitString(text, ",", true, false);
			this.charsetAliases = new string[entries.Length * 2];
			for (int index = 0; index < entries.Length; index++)
			{
				string[] pair = PemEncodingHelper.SplitString(entries[index], "=", true, false);
				if (pair.Length == 2 || (pair.Length == 1 && !PemEncodingHelper.IsNullOrZeroLength(pair[0])))
				{
					this.charsetAliases[index * 2] = pair[0];
					this.charsetAliases[index * 2 + 1] = pair.Length > 1 ? pair[1] : "";
				}
			}
		}

		/// <summary>
		/// Rebuilds the name=alias text from the pair array. Slots with an empty or null name add
		/// no pair.
		/// </summary>
		private string GetCharsetAliases()
		{
			if (this.charsetAliases == null || this.charsetAliases.Length < 2)
			{
				return "";
			}

			string text = "";
			for (int index = 0; index < this.charsetAliases.Length - 1; index += 2)
			{
				if (StringLengthHelper.LengthOf<string>(text, 229, 198) > 0)
				{
					text = AtomFeed.ConcatValues<string, string>(text, ",", 101, 92);
				}

				if (!PemEncodingHelper.IsNullOrZeroLength(this.charsetAliases[index]))
				{
					text = AtomFeed.ConcatValues<string, string>(text, this.charsetAliases[index], 690, 651);
					text = AtomFeed.ConcatValues<string, string>(text, "=", 336, 361);
					text = AtomFeed.ConcatValues<string, string>(text, this.charsetAliases[index + 1], 844, 885);
				}
			}

			return text;
		}

		/// <summary>
		/// Parses a FETCH line supplied by the caller. The flag stops events for message info and
		/// parts, but the parsed values still reach the lists.
		/// </summary>
		private void RaiseFetchMessageInfo(string response)
		{
			quietMessageInfo = true;
			try
			{
				this.HandleFetchResponse(response);
			}
			finally
			{
				quietMessageInfo = false;
			}
		}

		private string GetLastFetchResponse()
		{
			return state.ServicePrincipal;
		}

		/// <summary>
		/// Returns the alias of the first pair whose name equals the charset. The charset is
		/// returned unchanged when no aliases are set or none match.
		/// </summary>
		private string ResolveCharset(string charset)
		{
			if (this.charsetAliases == null || this.charsetAliases.Length < 2 || charset == null)
			{
				return charset;
			}

			for (int index = 0; index < this.charsetAliases.Length - 1; index += 2)
			{
				if (XmlName.AreEqual<string, string>(charset, charsetAliases[index], 440, 463))
				{
					return this.charsetAliases[index + 1];
				}
			}

			return charset;
		}

		private FilterCondition2 ParseAddress(string text)
		{
			ValueReader tokens = new ValueReader(text, true);
			string name = this.DecodeHeaderValue(tokens.ReadValue());
			tokens.ReadValue();
			string address = MessageBuilder.Format<string, string, string>(tokens.ReadValue(), "@", tokens.ReadValue(), 559, 'Ɏ');
			return new FilterCondition2(name, address, "", 0);
		}

		/// <summary>
		/// NIL, an empty value or "()" gives "". Otherwise every address's display form is joined
		/// with ", ".
		/// </summary>
		private string FormatAddressList(string text)
		{
			text = this.NilToEmpty(text);
			if (StringLengthHelper.LengthOf<string>(text, 223, 252) <= 0 || XmlName.AreEqual<string, string>(text, "()", 550, 593))
			{
				return "";
			}

			ValueReader tokens = new ValueReader(text, true);
			string address = tokens.ReadItem(false);
			TextBuilder2 builder = new TextBuilder2(this.ParseAddress(address).ToDisplayString());
			while (StringLengthHelper.LengthOf<string>(address = tokens.ReadItem(false), 190, 157) > 0)
			{
				builder.Append(", ").Append(this.ParseAddress(address).ToDisplayString());
			}

			return builder.ToText();
		}

		private EntryList ParseAddressList(string text)
		{
			EntryList list = new EntryList();
			text = this.NilToEmpty(text);
			if (StringLengthHelper.LengthOf<string>(text, 527, 556) <= 0 || XmlName.AreEqual<string, string>(text, "()", 682, 733))
			{
				return list;
			}

			ValueReader tokens = new ValueReader(text, true);
			string address = tokens.ReadItem(false);
			list.AddItem(this.ParseAddress(address));
			while (StringLengthHelper.LengthOf<string>(address = tokens.ReadItem(false), 960, 995) > 0)
			{
				list.AddItem(this.ParseAddress(address));
			}

			return list;
		}

		/// <summary>
		/// Reads the ENVELOPE fields in protocol order: date, subject, from, sender, reply-to, to,
		/// cc, bcc, in-reply-to and message-id. The sender goes to state.NetworkName. To, Cc and
		/// Bcc recipients are appended to state.ClientContext with flags 0, 1 and 2, which
		/// ParseMessageInfo empties first.
		/// </summary>
		private void ParseEnvelope(string text)
		{
			ValueReader tokens = new ValueReader(text, true);
			messageDate = this.NilToEmpty(tokens.ReadValue());
			state.PackageName = this.DecodeHeaderValue(tokens.ReadValue());
			messageFrom = this.FormatAddressList(tokens.ReadItem(false));
			state.NetworkName = this.FormatAddressList(tokens.ReadItem(false));
			messageReplyTo = this.FormatAddressList(tokens.ReadItem(false));
			EntryList to = this.ParseAddressList(tokens.ReadItem(false));
			for (int index = 0; index < to.GetCount(); index++)
			{
				FilterCondition2 recipient = (FilterCondition2)to.GetItem(index);
				recipient.SetFlags(0);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(state.ClientContext, recipient, 'Į', 318);
			}

			EntryList cc = this.ParseAddressList(tokens.ReadItem(false));
			for (int index = 0; index < cc.GetCount(); index++)
			{
				FilterCondition2 recipient = (FilterCondition2)cc.GetItem(index);
				recipient.SetFlags(1);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(state.ClientContext, recipient, 'z', 106);
			}

			EntryList bcc = this.ParseAddressList(tokens.ReadItem(false));
			for (int index = 0; index < bcc.GetCount(); index++)
			{
				FilterCondition2 recipient = (FilterCondition2)bcc.GetItem(index);
				recipient.SetFlags(2);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(state.ClientContext, recipient, 'A', 81);
			}

			messageInReplyTo = this.NilToEmpty(tokens.ReadValue());
			messageId = this.NilToEmpty(tokens.ReadValue());
		}

		private bool IsUntaggedStatus()
		{
			return HandleUntaggedStatus("");
		}

		/// <summary>
		/// Returns true for the status lines EXISTS, RECENT and EXPUNGE, storing the counts of the
		/// first two, or when the keyword occurs in expected. Callers use it to skip lines that
		/// carry no content. With expected "FETCH", a "* 4 FETCH" line during a search is skipped,
		/// so nI keeps the SEARCH line.
		/// </summary>
		private bool HandleUntaggedStatus(string expected)
		{
			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			string number = tokens.ReadValue();
			string keyword = tokens.ReadValue();
			if (PemEncodingHelper.EqualsIgnoreCase(keyword, "EXISTS"))
			{
				state.TokenLength = ParseInt(number);
				return true;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(keyword, "RECENT"))
			{
				existsCount = ParseInt(number);
				return true;
			}
			else if (PemEncodingHelper.EqualsIgnoreCase(keyword, "EXPUNGE"))
			{
				return true;
			}
			else if (!PemEncodingHelper.IsNullOrZeroLength(expected))
			{
				if (CHTTPContextWrapper.IndexOfString<string, string>(expected, keyword, 641, 'ʪ') >= 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Clears the part list first. When the first item is itself a list, the body is multipart:
		/// the content type becomes multipart/&lt;subtype&gt; and each child is parsed as part 1,
		/// 2, 3 and so on. Otherwise the single part's type, CHARSET parameter, transfer encoding
		/// and size are stored directly, and no part event is raised.
		/// </summary>
		private void ParseBodyStructure(string text)
		{
			ValueReader tokens = new ValueReader(text, true);
			TableInfoCollection.ClearArrayList<ArrayList>(state.ServerContext, 275, 368);
			string token = tokens.ReadItem(false);
			if (TripleDesHelper.MatchStrings<string, string>(token, "(", 46, 29))
			{
				string subtype = GetSubtype(text);
				messageContentType = AtomFeed.ConcatValues<string, string>("multipart/", subtype, 719, 758);
				int index = 1;
				while (TripleDesHelper.MatchStrings<string, string>(token, "(", 350, 365))
				{
					ParseBodyPart(token, NumberBlock.JoinPair<object, object>("", index++, 598, 531), subtype);
					token = tokens.ReadItem(false);
				}
			}
			else
			{
				messageContentType = MessageBuilder.Format<string, string, string>(token, "/", tokens.ReadValue(), 138, 'ë');
				messageCharset = FindParameter(tokens.ReadValue(), "CHARSET");
				tokens.ReadValue();
				tokens.ReadValue();
				messageEncoding = tokens.ReadValue();
				token = tokens.ReadValue();
				state.ExpiryTicks = messageSize = ParseLong(token);
			}
		}

		/// <summary>
		/// Numbers nested parts by appending ".n" to the parent, so the children of part "2" become
		/// "2.1" and "2.2". Non-list parts raise OnMessagePart with their type (lower-cased),
		/// parameters, content id, encoding, size and disposition.
		/// </summary>
		private void ParseBodyPart(string text, string partNumber, string parentSubtype)
		{
			ValueReader tokens = new ValueReader(text, true);
			string token = tokens.ReadItem(false);
			if (TripleDesHelper.MatchStrings<string, string>(token, "(", 58, 9))
			{
				string subtype = this.GetSubtype(text);
				int index = 1;
				while (TripleDesHelper.MatchStrings<string, string>(token, "(", 1011, 960))
				{
					string prefix = StringLengthHelper.LengthOf<string>(partNumber, 709, 742) != 0 ? AtomFeed.ConcatValues<string, string>(partNumber, ".", 911, 950) : partNumber;
					ParseBodyPart(token, NumberBlock.JoinPair<object, object>(prefix, index++, 634, 575), subtype);
					token = tokens.ReadItem(false);
				}
			}
			else
			{
				string contentType = TemplateFormatter.X<object, object, object>(LocalFileTransfer.ToLowerText<string>(token, 378, 'Ŷ'), '/', LocalFileTransfer.ToLowerText<string>(tokens.ReadValue(), 700, 'ʲ'), 899, 1020) as string;
				string parameters = tokens.ReadValue();
				string contentId = NilToEmpty(tokens.ReadValue());
				tokens.ReadValue();
				string encoding = tokens.ReadValue();
				long size = ParseLong(tokens.ReadValue());
				string disposition = "";
				// A message/rfc822 part carries an envelope, a nested body and a line count after
				// its size. A nested single-part body is numbered "<part>.1", while a nested
				// multipart passes its children to the recursion under the same number.
				if (PemEncodingHelper.EqualsIgnoreCase(contentType, "message/rfc822"))
				{
					tokens.ReadValue();
					string nested = tokens.ReadItem(false);
					tokens.ReadValue();
					if (tokens.HasMore())
					{
						tokens.ReadValue();
					}

					if (tokens.HasMore())
					{
						disposition = NilToEmpty(tokens.ReadValue());
					}

					OnMessagePart(partNumber, size, contentType, "", encoding, parameters, parentSubtype, contentId, disposition);
					if (StringLengthHelper.LengthOf<string>(nested, 749, 718) == 0)
					{
						return;
					}

					string nestedPart = StringLengthHelper.LengthOf<string>(nested, 711, 740) > 1 && TripleDesCore.GetCharAt<string>(nested, 1, 171, 128) != TripleDesCore.GetCharAt<string>("(", 0, 673, 650) ? AtomFeed.ConcatValues<string, string>(partNumber, ".1", 9, 48) : partNumber;
					ParseBodyPart(nested, nestedPart, "");
				}
				else
				{
					string parameterList = "";
					try
					{
						// Strips the outer parentheses from the parameter list. If that fails, for
						// example on a value shorter than two characters, the list stays "".
						parameterList = PemEncodingHelper.SubstringRange(parameters, 1, StringLengthHelper.LengthOf<string>(parameters, 1014, 981) - 1);
					}
					catch (Exception)
					{
					}

					if (TripleDesHelper.MatchStrings<string, string>(contentType, "text/", 238, 221))
					{
						tokens.ReadValue();
					}

					if (tokens.HasMore())
					{
						tokens.ReadValue();
					}

					if (tokens.HasMore())
					{
						disposition = NilToEmpty(tokens.ReadValue());
					}

					string name = FindParameter(parameterList, "NAME");
					// The file name comes from the disposition when the NAME parameter is turned
					// off, or when NAME is empty and a disposition exists. FILENAME is tried first
					// and then FILENAME*, which is decoded as an extended parameter only when
					// AutoDecodeHeaders (state.IsDelegated) is on. The loop runs at most twice.
					if (!this.useAttachmentNameParam || (StringLengthHelper.LengthOf<string>(name, 101, 70) == 0 && StringLengthHelper.LengthOf<string>(disposition, 870, 837) > 0))
					{
						string fileName = "";
						bool extended = false;
						while (true)
						{
							ValueReader dispositionTokens = new ValueReader(disposition, true);
							while (dispositionTokens.HasMore() && StringLengthHelper.LengthOf<string>(fileName, 397, 430) == 0)
							{
								fileName = FindParameter(dispositionTokens.ReadValue(), AtomFeed.ConcatValues<string, string>("FILENAME", extended ? "*" : "", 562, 523));
							}

							if (StringLengthHelper.LengthOf<string>(fileName, 928, 899) > 0)
							{
								if (extended && state.IsDelegated)
								{
									fileName = DecodeExtendedParameter(fileName);
								}

								break;
							}
							else if (extended)
							{
								break;
							}

							extended = true;
						}

						if (fileName.Length > 0)
						{
							name = fileName;
						}
					}

					OnMessagePart(partNumber, size, contentType, name, encoding, parameters, parentSubtype, contentId, disposition);
				}
			}
		}

		/// <summary>
		/// Decodes an RFC 2231 extended parameter value.
		/// </summary>
		private string DecodeExtendedParameter(string value)
		{
			// Splits off the charset before the first quote and the value after the last quote,
			// then turns each %XX into a byte. For example utf-8''a%20b gives charset utf-8 and
			// the bytes of "a b". With fewer than two quotes the whole value is decoded and the
			// charset stays "".
			if (PemEncodingHelper.IsNullOrZeroLength(value))
			{
				return value;
			}

			int first;
			first = CHTTPContextWrapper.IndexOfString<string, string>(value, "'", 60, '\u0017');
			int last;
			last = StringFinder.LastIndexOf<string, string>(value, "'", 'Ϊ', 939);
			string charset = "";
			if (first != last && first != -1 && last != -1)
			{
				charset = PemEncodingHelper.SubstringRange(value, 0, first);
				value = PemEncodingHelper.SubstringFrom(value, last + 1);
			}

			if (PemEncodingHelper.IsNullOrZeroLength(value))
			{
				return value;
			}

			byte[] bytes = PemEncodingHelper.EncodeWithCharset(value, Settings.GetCharset());
			ByteBuffer3 decoded = new ByteBuffer3();
			for (int index = 0; index < bytes.Length; ++index)
			{
				byte current = bytes[index];
				// A '%' counts as an escape only when at least two more bytes follow it. Otherwise
				// it is copied through as a literal byte.
				if (current == '%' && index + 2 < bytes.Length)
				{
					decoded.AppendByte((byte)(PemEncodingHelper.ParseHexLong(Settings.DecodeBytes(bytes, index + 1, 2)) & 255L));
					index += 2;
				}
				else
				{
					decoded.AppendByte(current);
				}
			}

			return PemEncodingHelper.DecodeWithCharset(decoded.r(), charset);
		}

		private void HandleFetch()
		{
			this.HandleFetchResponse(ResponseText);
		}

		private void HandleFetchResponse(string response)
		{
			if (this.IsUntaggedStatus())
			{
				return;
			}

			// The raw line is kept before any filtering so that FetchMessageInfoResp can return it
			// even when the line is then skipped.
			state.ServicePrincipal = response;
			ValueReader tokens = new ValueReader(response);
			tokens.ReadValue();
			string number = tokens.ReadValue();
			tokens.ReadValue();
			ValueReader items = new ValueReader(tokens.ReadItem(false), true);
			// The line layout is "* n FETCH (items)". During action 50 only the part's MIME
			// headers are read, and every other action parses full message info.
			if (this.gF != ActionFetchPartHeaders)
			{
				if (TripleDesHelper.MatchStrings<string, string>(na, "BODY", 45, 28) && !TripleDesHelper.MatchStrings<string, string>(response, "BODY", 643, 690))
				{
					return;
				}

				this.ParseMessageInfo(number, items);
			}
			else
			{
				this.ParsePartHeaders(items);
			}
		}

		/// <summary>
		/// Reads only the BODY[partId.MIME] item, and only when part decoding is on. It stores the
		/// Content-Transfer-Encoding value in nM and the charset parameter of Content-Type in nU
		/// for WriteDecodedChunk and HandleBody.
		/// </summary>
		private void ParsePartHeaders(ValueReader tokens)
		{
			string name;
			while (StringLengthHelper.LengthOf<string>(name = tokens.ReadValue(), 120, 91) > 0)
			{
				string value = tokens.ReadItem(false);
				if (partDecoding && PemEncodingHelper.EqualsIgnoreCase(name, MessageBuilder.Format<string, string, string>("BODY[", partId, ".MIME]", 758, 'ʗ')))
				{
					HeaderCollection parser = new HeaderCollection(value);
					for (int index = 0; index < parser.GetCount(); ++index)
					{
						string headerName = parser.GetNameAt(index);
						if (PemEncodingHelper.EqualsIgnoreCase(headerName, "Content-Transfer-Encoding"))
						{
							nM = parser.GetValueAt(index);
						}
						else if (PemEncodingHelper.EqualsIgnoreCase(headerName, "Content-Type"))
						{
							ObjectStack2 parameters = KeyValueEntry.Parse(parser.GetValueAt(index));
							for (int item = 0; item < parameters.GetCount(); ++item)
							{
								KeyValueEntry parameter = (KeyValueEntry)parameters.GetAt(item);
								if (parameter.MatchesKey("charset"))
								{
									this.nU = parameter.GetValue();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the header list, then stores the first item whose name matches BODY, trimmed, in
		/// mimePartHeaders and parses it into the headers.
		/// </summary>
		private void HandleMimeHeaders()
		{
			TableInfoCollection.ClearArrayList<ArrayList>(headers, 232, 139);
			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			tokens.ReadValue();
			tokens.ReadValue();
			ValueReader items = new ValueReader(tokens.ReadItem(false), true);
			string name;
			while ((name = items.ReadValue()).Length > 0)
			{
				if (TripleDesHelper.MatchStrings<string, string>(name, "BODY", 457, 506))
				{
					string value = items.ReadItem(false);
					this.mimePartHeaders = CHTTPContextWrapper.TrimString<string>(value, '͆', 879);
					this.ParseHeaders(this.mimePartHeaders);
					break;
				}
			}
		}

		/// <summary>
		/// Clears every per-message field first so values from an earlier message cannot carry over
		/// into this one; that includes the recipient list and any fetched body. The message number
		/// is the default UID until a UID item replaces it. Item names are matched without regard
		/// to case, and unknown items are skipped.
		/// </summary>
		private void ParseMessageInfo(string number, ValueReader tokens)
		{
			messageUid = number;
			state.PackageName = "";
			messageContentType = "";
			messageEncoding = "";
			messageInReplyTo = "";
			messageId = "";
			messageFlags = "";
			messageFrom = "";
			state.NetworkName = "";
			messageReplyTo = "";
			messageDate = "";
			state.HostName = "";
			messageText = new ByteBuffer3();
			aux = "";
			auw = "";
			threadId = "";
			messageLabels = "";
			TableInfoCollection.ClearArrayList<ArrayList>(headers, 754, 657);
			messageSize = 0L;
			state.ClientContext = new EntryList();
			string name;
			while (StringLengthHelper.LengthOf<string>(name = tokens.ReadValue(), 992, 963) > 0)
			{
				string value = tokens.ReadItem(false);
				if (PemEncodingHelper.EqualsIgnoreCase(name, "UID"))
				{
					messageUid = value;
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "FLAGS"))
				{
					messageFlags = NilToEmpty(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "INTERNALDATE"))
				{
					state.HostName = NilToEmpty(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "RFC822.SIZE"))
				{
					state.ExpiryTicks = messageSize = ParseLong(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "ENVELOPE"))
				{
					this.ParseEnvelope(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "BODY") || PemEncodingHelper.EqualsIgnoreCase(name, "BODYSTRUCTURE"))
				{
					ParseBodyStructure(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "X-GM-THRID"))
				{
					threadId = NilToEmpty(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "X-GM-MSGID"))
				{
					auw = NilToEmpty(value);
				}
				else if (PemEncodingHelper.EqualsIgnoreCase(name, "X-GM-LABELS"))
				{
					messageLabels = this.DecodeMailboxName(NilToEmpty(value));
				}
			}

			OnMessageInfo(messageUid, state.PackageName, messageDate, messageFrom, messageFlags, messageSize, auw, threadId, messageLabels);
		}

		/// <summary>
		/// Handles header fetches. The item names are upper-cased, a UID item sets messageUid, and
		/// the text of a BODY[HEADER] or RFC822.HEADER item is trimmed and parsed into the header
		/// list.
		/// </summary>
		private void HandleHeaders()
		{
			if (this.IsUntaggedStatus())
			{
				return;
			}

			TableInfoCollection.ClearArrayList<ArrayList>(headers, 476, 447);
			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			tokens.ReadValue();
			tokens.ReadValue();
			tokens = new ValueReader(tokens.ReadItem(false), true);
			string name;
			while ((name = tokens.ReadValue().ToUpper()).Length > 0)
			{
				string value = tokens.ReadItem(false);
				if (XmlName.AreEqual<string, string>(name, "UID", 887, 856))
				{
					messageUid = value;
				}
				else if (TripleDesHelper.MatchStrings<string, string>(name, "BODY", 994, 977) || TripleDesHelper.MatchStrings<string, string>(name, "RFC822", 689, 642))
				{
					this.ParseHeaders(CHTTPContextWrapper.TrimString<string>(value, 'ʣ', 650));
				}
			}
		}

		/// <summary>
		/// When streaming with IncludeHeaders, each header line is written to the output with CRLF,
		/// followed by a blank line, and progress and data events report the running byte count.
		/// Every line also goes through AddHeader whether or not it is written.
		/// </summary>
		private void ParseHeaders(string text)
		{
			int written = 0;
			if (includeHeaders && IsMasterThreadEnabled())
			{
				Segments[1].E = StringLengthHelper.LengthOf<string>(text, 958, 925) + 4;
				OnProgress(1);
			}

			string trimmed = PemEncodingHelper.TrimTrailingNewlines(text);
			string[] lines = PemEncodingHelper.SplitDefault(trimmed, "\r\n");
			for (int index = 0; index < lines.Length; ++index)
			{
				if (includeHeaders && IsMasterThreadEnabled())
				{
					try
					{
						SendRawBytes(PemEncodingHelper.EncodeWithCharset(lines[index], Settings.GetCharset()), SessionBase.CrLfBytes);
					}
					catch (OpmlException ex)
					{
						ReportError(ex);
						SetError(ex);
					}

					written += StringLengthHelper.LengthOf<string>(lines[index], 829, 798) + 2;
					WriteDebugEvent(1, written, AtomFeed.ConcatValues<string, string>(lines[index], "\r\n", 598, 623));
				}

				string name = "";
				string value = lines[index];
				// Lines starting with a character that passes this test keep an empty name and are
				// joined onto the previous header by AddHeader. For other lines, a colon after
				// position 0 splits the name from the value.
				if (!CharClassifier.j(TripleDesCore.GetCharAt<string>(lines[index], 0, 868, 847), '̟', 871))
				{
					int colon = CHTTPContextWrapper.IndexOfString<string, string>(lines[index], ":", 315, 'Đ');
					if (colon > 0)
					{
						name = PemEncodingHelper.SubstringRange(value, 0, colon);
						value = PemEncodingHelper.SubstringFrom(value, colon + 1);
					}
					else if (colon == 0 && ignoreEmptyHeaderFields)
					{
						name = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(value, colon + 1), '̢', 779);
						value = "";
					}
				}

				string decoded = DecodeHeaderValue(value);
				// The last argument tells AddHeader whether decoding left the trimmed value
				// unchanged.
				AddHeader(name, decoded, XmlName.AreEqual<string, string>(decoded, CHTTPContextWrapper.TrimString<string>(value, 'ϣ', 970), 789, 866));
			}

			if (includeHeaders && IsMasterThreadEnabled())
			{
				try
				{
					SendRawBytes(SessionBase.EmptyBytes, SessionBase.CrLfBytes);
				}
				catch (OpmlException ex)
				{
					ReportError(ex);
					SetError(ex);
				}

				written += 2;
				WriteDebugEvent(1, written, "\r\n");
				OnFinished(1);
			}
		}

		/// <summary>
		/// Operation 1 decodes base64 directly. Any other value is passed to the codec, and
		/// ExecuteAction's quoted-printable path uses 2. A codec failure yields an empty array, so
		/// the chunk writes nothing instead of aborting the fetch.
		/// </summary>
		private byte[] DecodeContent(int operation, string text)
		{
			if (operation == 1)
			{
				return PemEncodingHelper.Base64DecodeToBytes(text);
			}

			codec.SetHandleProgress(false);
			codec.SetInputBytes(Settings.TextToBytes(text));
			codec.SetProgressState(operation);
			try
			{
				codec.Decode();
			}
			catch (OpmlException)
			{
				return SessionBase.EmptyBytes;
			}

			return codec.GetOutputBytes();
		}

		/// <summary>
		/// Decodes one body line and writes it out. Without part decoding the bytes pass through
		/// unchanged. With it, a full-text fetch (action 21) uses the message encoding only when
		/// AutoDecodeText is set, and a part fetch uses nM. The result goes to the output when
		/// streaming, or otherwise to messageText.
		/// </summary>
		private void WriteDecodedChunk(string text, int position)
		{
			byte[] data = null;
			bool appendLineBreak = true;
			try
			{
				string encoding = "";
				if (partDecoding)
				{
					if (this.gF == ActionFetchPart)
					{
						if (autoDecodeText)
						{
							encoding = messageEncoding;
						}
					}
					else
					{
						encoding = nM;
					}
				}

				if (encoding != null && StringLengthHelper.LengthOf<string>(encoding, 669, 700) > 0)
				{
					if (PemEncodingHelper.EqualsIgnoreCase(encoding, "quoted-printable"))
					{
						data = DecodeContent(2, text);
						// A quoted-printable line ending in "=" is a soft break, so no CRLF is
						// added and the next line continues it. Base64 output never gets a line
						// break added.
						appendLineBreak = !Poly1305Mac.EndsWithText<string, string>(text, "=", '9', '\u0011');
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(encoding, "base64"))
					{
						data = DecodeContent(1, text);
						appendLineBreak = false;
					}
					else if (!PemEncodingHelper.EqualsIgnoreCase(encoding, "7bit") && !PemEncodingHelper.EqualsIgnoreCase(encoding, "8bit") && !PemEncodingHelper.EqualsIgnoreCase(encoding, "binary"))
					{
						// Encodings other than quoted-printable, base64, 7bit, 8bit and binary
						// raise an error event, and the line is then written undecoded.
						OnErrorReported(ErrorProtocol, MessageBuilder.Format<string, string, string>("Unknown content encoding \"", encoding, "\".", 90, ';'));
					}
				}
			}
			catch (OpmlException ex)
			{
				SetError(ex);
				ReportError(ex);
				return;
			}

			if (data == null)
			{
				data = Settings.TextToBytes(text);
			}

			if (appendLineBreak)
			{
				byte[] extended = new byte[data.Length + 2];
				ArrayCopier.F(data, 0, extended, 0, data.Length);
				ArrayCopier.F(SessionBase.CrLfBytes, 0, extended, data.Length, 2);
				data = extended;
				text = AtomFeed.ConcatValues<string, string>(text, "\r\n", 410, 419);
			}

			if (IsMasterThreadEnabled())
			{
				try
				{
					SendRawBytes(data, SessionBase.EmptyBytes);
				}
				catch (OpmlException ex)
				{
					ReportError(ex);
					SetError(ex);
				}
			}
			else
			{
				this.messageText.Append(data);
			}

			this.WriteDebugEvent(1, position, text);
		}

		/// <summary>
		/// Finds where the body is. A line ending "{n}" gives n bytes to read as the following
		/// lines. Otherwise the parentheses outside quotes are counted: a balanced line (depth 0)
		/// keeps only its last quoted string as the body, and an unbalanced line is written whole.
		/// </summary>
		private void HandleBody()
		{
			if (this.IsUntaggedStatus())
			{
				return;
			}

			int total = -1;
			int received = 0;
			if (Poly1305Mac.EndsWithText<string, string>(ResponseText, "}", '®', '\u0086'))
			{
				total = SshCertificateStore.LookupTableIndex<string>(PemEncodingHelper.SubstringRange(ResponseText, StringFinder.LastIndexOf<string, string>(ResponseText, "{", '¶', 183) + 1, StringLengthHelper.LengthOf<string>(ResponseText, 234, 201) - 1), 'È', 189);
			}
			else
			{
				int depth = 0;
				bool quoted = false;
				for (int index = 0; index < StringLengthHelper.LengthOf<string>(ResponseText, 77, 110); ++index)
				{
					char current = TripleDesCore.GetCharAt<string>(ResponseText, index, 461, 486);
					if (current == '"')
					{
						quoted = !quoted;
					}
					else if (quoted && current == '\\')
					{
						index++;
					}
					else if (current == '(')
					{
						depth++;
					}
					else if (current == ')')
					{
						depth--;
					}
				}

				ValueReader tokens = new ValueReader(ResponseText);
				string last = tokens.ReadQuoted();
				if (depth == 0)
				{
					if (PemEncodingHelper.IsNullOrZeroLength(last))
					{
						return;
					}

					int position = StringFinder.LastIndexOf<string, string>(ResponseText, last, '_', 94);
					// The quoted string is used only when a double quote sits right before its
					// last occurrence in the line. Otherwise the response holds no body and
					// nothing is written.
					if (position > 0 && TripleDesCore.GetCharAt<string>(ResponseText, position - 1, 681, 642) == '"')
					{
						ResponseText = last;
					}
					else
					{
						return;
					}
				}
			}

			this.messageText = new ByteBuffer3();
			// The output is opened here only when IncludeHeaders is off. With it on,
			// SetInputString or AppendCommand already opened the output and wrote the headers.
			if (IsMasterThreadEnabled() && !includeHeaders)
			{
				try
				{
					if (StringLengthHelper.LengthOf<string>(OutputPath, 260, 295) != 0)
					{
						OpenForWriting(0L);
					}
				}
				catch (OpmlException ex)
				{
					ReportError(ex);
					SetError(ex);
				}
			}

			Segments[1].E = total;
			OnProgress(1);
			if (total < 0)
			{
				this.WriteDecodedChunk(ResponseText, received);
			}
			else
			{
				// Each line counts its length plus 2 for the CRLF that line reading removed, and a
				// line running past the literal is cut to the bytes still owed. With total 10, a
				// 12-character line is cut to 10 characters and received becomes 12, which ends
				// the loop.
				while (received < total)
				{
					ReceiveUntilDone();
					if (received + StringLengthHelper.LengthOf<string>(ResponseText, 900, 935) > total)
					{
						ResponseText = PemEncodingHelper.SubstringRange(ResponseText, 0, total - received);
					}

					received += StringLengthHelper.LengthOf<string>(ResponseText, 839, 868) + 2;
					WriteDecodedChunk(ResponseText, received);
				}
			}

			OnFinished(1);
			// Chooses the charset that GetDataText will use. A full-text fetch uses the message's
			// CHARSET, a part fetch with part decoding uses the part's charset from nU, and
			// anything else clears it back to the default.
			if (this.gF == ActionFetchPart && StringLengthHelper.LengthOf<string>(messageCharset, 146, 177) > 0)
			{
				aux = messageCharset;
			}
			else if (partDecoding && this.nU.Length > 0)
			{
				aux = this.nU;
			}
			else
			{
				aux = "";
			}
		}

		/// <summary>
		/// An ACL line is "* ACL mailbox id rights id rights ...". Each identifier/rights pair
		/// raises OnRawLine with the decoded mailbox name.
		/// </summary>
		private void HandleAclResponse()
		{
			if (this.IsUntaggedStatus())
			{
				return;
			}

			ValueReader tokens = new ValueReader(ResponseText);
			tokens.ReadValue();
			tokens.ReadValue();
			string mailbox = this.DecodeMailboxName(tokens.ReadValue());
			while (tokens.HasMore())
			{
				string identifier = tokens.ReadValue();
				string rights = tokens.ReadValue();
				this.OnRawLine(mailbox, identifier, rights);
			}
		}

		/// <summary>
		/// Sends a continuation line and optionally checks for a tagged OK.
		/// </summary>
		private void SendLine(string line, bool checkResult)
		{
			// Any non-empty line is logged as "********" because these lines carry authentication
			// data.
			this.OnStatus(0, line.Length > 0 ? "********" : line);
			this.SendText(line, "\r\n");
			this.OnStatus(1, ResponseText);
			// With checkResult, anything other than an OK for the current tag counter raises error
			// 311 and includes the server text.
			if (checkResult && !TripleDesHelper.MatchStrings<string, string>(ResponseText, NumberBlock.JoinPair<object, object>(state.ContextFlags, " OK ", 196, 129), 14, 61))
			{
				throw new OpmlException(311, "IMAP protocol error. " + ResponseText + ".");
			}
		}

		/// <summary>
		/// Sends a tagged command and processes the responses until the tagged result.
		/// </summary>
		private void ExecuteCommand(string command, string argument1, string argument2, string literal, bool awaitResponse)
		{
			// Tags come from a counter in state.ContextFlags that increases by one for every
			// command and is formatted with FormatHex. SendLine builds the tag it checks from the
			// same counter.
			TextBuilder2 builder = new TextBuilder2();
			int tagNumber = state.ContextFlags + 1;
			state.ContextFlags = tagNumber;
			string tag = PemEncodingHelper.FormatHex(tagNumber);
			builder.Append(tag).Append(' ');
			builder.Append(command);
			// An argument given as "" is sent as "" in quotes, so the server still sees an empty
			// argument. A null argument is left out completely.
			if (argument1 != null)
			{
				builder.Append(" ").Append(StringLengthHelper.LengthOf<string>(argument1, 1018, 985) > 0 ? argument1 : "\"\"");
			}

			if (argument2 != null)
			{
				builder.Append(" ").Append(StringLengthHelper.LengthOf<string>(argument2, 742, 709) > 0 ? argument2 : "\"\"");
			}

			if (literal != null)
			{
				// The literal length is counted in bytes after encoding with the Settings charset,
				// because the server counts bytes, not characters.
				int length = Settings.TextToBytes(literal).Length;
				builder.Append(" {").Append((object)length).Append("}");
			}

			string text = builder.ToText();
			string logText = text;
			// Status events never show a password. LOGIN shows only the user, and AUTHENTICATE
			// with an initial response shows the mechanism name.
			if (argument2 != null && command == "LOGIN")
			{
				logText = tag + " LOGIN " + argument1 + " ********";
			}
			else if (argument1 != null && command.StartsWith("AUTHENTICATE ", StringComparison.Ordinal))
			{
				logText = tag + " " + command + " ********";
			}

			this.OnStatus(0, logText);
			SetTls13SupportedGroups(AtomFeed.ConcatValues<string, string>(text, "\r\n", 758, 719));
			if (awaitResponse)
			{
				this.ReceiveUntilDone();
			}

			// The first response read above is expected to be the "+" continuation. Only after it
			// are the literal text and the closing CRLF sent.
			if (literal != null)
			{
				this.OnStatus(1, ResponseText);
				this.OnStatus(0, literal);
				SetTls13SupportedGroups(literal);
				this.SendBytes2(SessionBase.CrLfBytes);
			}

			while (awaitResponse)
			{
				this.OnStatus(1, ResponseText);
				if (TripleDesHelper.MatchStrings<string, string>(ResponseText, "*", 794, 809))
				{
					// While state.ServerPort is 30 (a SORT run by ApplySort), every untagged line
					// is treated as sort output. During a search it is kept in nI. Otherwise "*
					// SORT 4 2 7" becomes the message set "4,2,7", and any other line clears the
					// set.
					if (state.ServerPort == ActionSort)
					{
						if (this.gF == 9)
						{
							nI = ResponseText;
						}
						else
						{
							this.SetSearchResults(TripleDesHelper.MatchStrings<string, string>(ResponseText, "* SORT ", 109, 94) ? PemEncodingHelper.SubstringFrom(ResponseText, 7).Replace(' ', ',') : "");
						}
					}
					else
					{
						switch (this.gF)
						{
							case 1:
							case 4:
							case 5:
							case 52:
							{
								this.HandleMailboxResponse();
								break;
							}

							case 9:
							{
								// After a search, action 9 sets state.ServerPort to 29 for its
								// per-number FETCH commands, so those replies are parsed as
								// message info instead of being taken as the search result.
								if (state.ServerPort == 29)
								{
									this.HandleFetch();
								}
								else if (!HandleUntaggedStatus("FETCH"))
								{
									nI = ResponseText;
								}

								break;
							}

							case 15:
							case 16:
							{
								HandleListResponse();
								break;
							}

							case 19:
							case 50:
							{
								this.HandleFetch();
								break;
							}

							case 20:
							{
								this.HandleHeaders();
								break;
							}

							case 21:
							case 22:
							{
								HandleBody();
								break;
							}

							case 31:
							{
								this.HandleAclResponse();
								break;
							}

							case 51:
							{
								HandleMimeHeaders();
								break;
							}

							case 54:
							{
								state.KeyName = ResponseText;
								break;
							}
						}
					}
				}
				else if (TripleDesHelper.MatchStrings<string, string>(ResponseText, "+", 521, 570))
				{
					// A "+" continuation ends the wait only during connect (action 2), where the
					// AUTHENTICATE exchange continues through SendLine. In every other action the
					// loop keeps reading.
					if (this.gF == 2)
					{
						return;
					}
				}
				else if (TripleDesHelper.MatchStrings<string, string>(ResponseText, tag, 148, 167))
				{
					// A tagged OK ends the command. Any other tagged reply, NO or BAD, raises
					// error 311 that includes the server text.
					if (ResponseText.StartsWith(AtomFeed.ConcatValues<string, string>(tag, " OK ", 17, 40)))
					{
						return;
					}

					throw new OpmlException(311, "IMAP protocol error. " + ResponseText + ".");
				}

				this.ReceiveUntilDone();
			}
		}

		private void ExecuteCommand(string command)
		{
			this.ExecuteCommand(command, null, null, null);
		}

		private void ExecuteCommand(string command, string argument1)
		{
			this.ExecuteCommand(command, argument1, null, null);
		}

		private void ExecuteCommand(string command, string argument1, string argument2)
		{
			this.ExecuteCommand(command, argument1, argument2, null);
		}

		/// <summary>
		/// Every overload waits for the tagged reply. Only the IDLE and DONE sends elsewhere pass
		/// false, so their responses are left to RaiseDataReceived.
		/// </summary>
		private void ExecuteCommand(string command, string argument1, string argument2, string literal)
		{
			this.ExecuteCommand(command, argument1, argument2, literal, true);
		}

		internal void RequireMailboxSelected()
		{
			// The flag is set only by SELECT and EXAMINE and cleared when a new connection starts.
			// Commands that need a selected mailbox fail with code 314 before anything is sent.
			if (!this.mailboxSelected)
			{
				throw new OpmlException(314, "Please select a mailbox first.");
			}
		}

		private void RequireMessageSet()
		{
			// ApplySort runs first and can replace the message set with the sorted result, so the
			// empty check applies to the set that will be used.
			this.ApplySort();
			if (StringLengthHelper.LengthOf<string>(state.EndpointName, 924, 959) == 0)
			{
				throw new OpmlException(315, "MessageSet cannot be empty for this Action.");
			}
		}

		/// <summary>
		/// Adds parentheses unless the text already starts with "(", so "\Seen" becomes "(\Seen)"
		/// and "(\Seen)" is left unchanged.
		/// </summary>
		private string WrapInParens(string text)
		{
			if (TripleDesHelper.MatchStrings<string, string>(text, "(", 538, 553))
			{
				return text;
			}

			return MessageBuilder.Format<string, string, string>("(", text, ")", 56, 'Y');
		}

		/// <summary>
		/// With AlwaysReturnUIDs on and no UID in the items, the closing parenthesis is removed and
		/// " UID)" is added. The default items thus become "(FLAGS INTERNALDATE RFC822.SIZE
		/// ENVELOPE BODYSTRUCTURE UID)".
		/// </summary>
		private string GetFetchItems()
		{
			if (!state.IsMutual)
			{
				return na;
			}
			else if (CHTTPContextWrapper.IndexOfString<string, string>(na, "UID", 769, '̪') != -1)
			{
				return na;
			}

			string items = this.na;
			if (Poly1305Mac.EndsWithText<string, string>(items, ")", '\u0087', '¯'))
			{
				items = PemEncodingHelper.SubstringRange(items, 0, StringLengthHelper.LengthOf<string>(items, 56, ActionDeleteMessage) - 1);
			}

			return items + " UID)";
		}

		public bool IsIdleState()
		{
			return this.gF == 0;
		}

		public void RunAction(int action)
		{
			this.PerformAction(action);
		}

		internal override void UpdateEffectiveMode()
		{
			effectiveMode = 3;
		}

		private void PerformAction(int action)
		{
			this.ExecuteAction(action, "");
		}

		/// <summary>
		/// Performs an IMAP action.
		/// </summary>
		private void ExecuteAction(int action, string part)
		{
			if (action == 0)
			{
				// Action 0 means interrupt. It returns before the busy check, so it can be issued
				// while another action runs.
				RaiseInterrupted();
				return;
			}

			object lockObject;
			HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 924, 'κ');
			try
			{
				// Only one action may run at a time. A session that is in a raw IDLE (action 52)
				// accepts the next action as a request to end IDLE instead.
				if (this.gF != 0 && action != 0 && this.gF != ActionIdleStart)
				{
					throw new OpmlException(312, "Busy performing current action.");
				}

				if (this.gF == ActionIdleStart)
				{
					// Sends DONE to end the raw IDLE and returns. The IDLE command's own response
					// loop then receives the tagged reply and finishes action 52.
					SetTls13SupportedGroups("DONE\r\n");
					this.OnStatus(0, "DONE");
					return;
				}

				base.ThrowPendingErrors();
				// Every action except connect and logout first connects and authenticates. The
				// nested call resets gF to 0 in its finally block, so the assignment below marks
				// the action this call requested.
				if (!IsConnected() && action != 2 && action != 3)
				{
					this.PerformAction(2);
				}

				this.gF = action;
				state.ServerPort = 0;
			}
			finally
			{
				CipherBlock2048.ExitLock<object>(lockObject, 89, 'W');
			}

			try
			{
				switch (action)
				{
					case 1:
					{
						this.ExecuteCommand("NOOP");
						break;
					}

					case 52:
					{
						// The timeout is set to 0 while IDLE waits for pushed lines, and the
						// earlier timeout and worker thread are restored afterwards even if IDLE
						// fails.
						int timeout = ((ScriptSession)this).IsRunningOnMono();
						SetTimeoutValue(0);
						object idleThread = ((ScriptSession)this).WorkerThread;
						FinishConnectCleanup();
						try
						{
							this.ExecuteCommand("IDLE");
						}
						finally
						{
							SetTimeoutValue(timeout);
							SetWorkerThread(idleThread as Thread);
						}

						break;
					}

					case 2:
					{
						if (!IsConnected())
						{
							this.OnStatus(2, "Connecting to IMAP server.");
							this.mailboxSelected = false;
							GetThreadUICulture();
							bool greetingRead = false;
							// Mode 0 on the default port 143 is handled as mode 2: read the
							// greeting, send STARTTLS, then start SSL. Mode 0 on other ports and
							// mode 1 start SSL before the greeting, and mode 3 does neither.
							int security = GetConnectionMode();
							if (security == 0 && GetRemotePort() == DefaultPort)
							{
								security = 2;
							}

							switch (security)
							{
								case 0:
								{
									StartSsl();
									break;
								}

								case 2:
								{
									ReceiveUntilDone();
									greetingRead = true;
									this.OnStatus(1, ResponseText);
									this.ExecuteCommand("STARTTLS");
									StartSsl();
									break;
								}

								case 1:
								{
									StartSsl();
									break;
								}

								case 3:
								{
									break;
								}
							}

							// The greeting is read only once. Mode 2 has already read it before
							// STARTTLS.
							if (!greetingRead)
							{
								ReceiveUntilDone();
								this.OnStatus(1, ResponseText);
							}
						}

						switch (this.Stage)
						{
							case 0:
							{
								// The user (nR) and password (nn) are escaped and quoted as LOGIN
								// arguments.
								this.ExecuteCommand("LOGIN", ValueReader.EscapeAndQuote(nR, true), ValueReader.EscapeAndQuote(this.nn, false));
								break;
							}

							case 1:
							{
								this.ExecuteCommand("AUTHENTICATE CRAM-MD5");
								// The text after the first space of the "+" line is the server
								// challenge. It is answered with a signature over user and
								// password.
								string challenge = PemEncodingHelper.SubstringFrom(ResponseText, CHTTPContextWrapper.IndexOfString<string, string>(ResponseText, " ", 63, '\u0014') + 1);
								string response = PemEncodingHelper.DecodeAsciiText(EncodeSignature(PemEncodingHelper.EncodeDefault(challenge), nR, this.nn));
								this.SendLine(response, true);
								break;
							}

							case 2:
							{
								this.ExecuteCommand("AUTHENTICATE NTLM");
								// NTLM takes two round trips. The first token is sent without a
								// challenge, and the second is built from the text of the server's
								// "+" line. Only the final line is checked for a tagged OK.
								this.SendLine(GenerateNtlmToken("NTLM", nR, this.nn, GetRemoteHost(), ""), false);
								this.SendLine(GenerateNtlmToken("NTLM", nR, this.nn, GetRemoteHost(), PemEncodingHelper.SubstringFrom(ResponseText, CHTTPContextWrapper.IndexOfString<string, string>(ResponseText, " ", 141, '¦'))), true);
								break;
							}

							case 3:
							case 4:
							{
								this.ExecuteCommand("AUTHENTICATE PLAIN");
								PlainAuthenticator plain = new PlainAuthenticator();
								plain.SetHandle(1);
								this.SendLine(plain.ComputeResponse(nR, this.nn, this.nv), true);
								break;
							}

							case 7:
							{
								BearerAuthenticator bearer = new BearerAuthenticator();
								bearer.SetHandle(1);
								// XOAUTH2 sends its token as an initial response. A "+ " reply
								// carries base64 error details; the client sends an empty line to
								// end the exchange and throws 311 with the decoded details.
								this.ExecuteCommand("AUTHENTICATE XOAUTH2", bearer.ComputeResponse(nR, this.nn, this.nv));
								if (TripleDesHelper.MatchStrings<string, string>(ResponseText, "+ ", 100, 87))
								{
									string error = PemEncodingHelper.SubstringFrom(ResponseText, 2);
									error = CHTTPContextWrapper.TrimString<string>(error, 'ʘ', 689);
									error = PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.Base64DecodeToBytes(error));
									this.SendLine("\r\n", false);
									throw new OpmlException(311, MessageBuilder.Format<string, string, string>("IMAP protocol error.  Invalid SASL XOAUTH2 credentials. ", error, ".", 572, 'ɝ'));
								}

								break;
							}

							case 5:
							{
								DigestAuthenticator digest = new DigestAuthenticator();
								digest.SetHandle(1);
								// The digest URI is "imap/" plus the remote host. After the
								// response, an empty line answers the server's final challenge,
								// and that answer must end in a tagged OK.
								digest.SetUri(AtomFeed.ConcatValues<string, string>("imap/", GetGssapiHost(), 719, 758));
								this.ExecuteCommand("AUTHENTICATE DIGEST-MD5");
								digest.ParseChallenge(PemEncodingHelper.SubstringFrom(ResponseText, CHTTPContextWrapper.IndexOfString<string, string>(ResponseText, " ", 275, 'ĸ') + 1));
								string response = digest.ComputeResponse(nR, this.nn, this.nv);
								this.SendLine(MessageBuilder.Format<string, string, string>(response, "\r\n", "", 426, 'ǈ'), false);
								this.SendLine("", true);
								break;
							}

							case 6:
							{
								this.ExecuteCommand("AUTHENTICATE GSSAPI");
								string servicePrincipal = GetKerberosSpn();
								if (servicePrincipal == null || StringLengthHelper.LengthOf<string>(servicePrincipal, 899, 928) == 0)
								{
									// With no Kerberos SPN configured, "IMAP4/" plus the remote
									// host is used.
									servicePrincipal = AtomFeed.ConcatValues<string, string>("IMAP4/", GetRemoteHost(), 539, 546);
								}

								this.SendLine(GenerateNtlmToken("Kerberos", nR, this.nn, servicePrincipal, ""), false);
								this.SendLine(CompareNormalized(PemEncodingHelper.SubstringFrom(ResponseText, CHTTPContextWrapper.IndexOfString<string, string>(ResponseText, " ", 1018, 'ϑ') + 1), nR), true);
								break;
							}
						}

						break;
					}

					case 3:
					{
						if (IsConnected())
						{
							// LOGOUT has to get its tagged OK before the connection is forcibly
							// closed here.
							this.ExecuteCommand("LOGOUT");
							this.OnStatus(2, "Forcing disconnection from IMAP server.");
							StartConnection(false);
						}

						break;
					}

					case 4:
					{
						// Counters, flags and UIDVALIDITY are cleared before SELECT so that only
						// the untagged lines of this SELECT fill them.
						state.ManagedUser = "";
						existsCount = 0;
						state.TokenLength = 0;
						nw = "";
						this.ExecuteCommand("SELECT", this.EncodeMailboxName(state.BindingName));
						mailboxSelected = true;
						break;
					}

					case 5:
					{
						state.ManagedUser = "";
						existsCount = 0;
						state.TokenLength = 0;
						this.ExecuteCommand("EXAMINE", this.EncodeMailboxName(state.BindingName));
						mailboxSelected = true;
						break;
					}

					case 6:
					{
						this.ExecuteCommand("CREATE", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 7:
					{
						this.ExecuteCommand("DELETE", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 8:
					{
						this.ExecuteCommand("RENAME", this.EncodeMailboxName(state.BindingName), this.EncodeMailboxName(state.ContextName));
						break;
					}

					case 9:
					{
						this.RequireMailboxSelected();
						nI = "";
						TableInfoCollection.ClearArrayList<ArrayList>(state.ChannelContext, 697, 730);
						string command = "";
						string criteria = this.no;
						// With sort criteria set, SORT is sent instead of SEARCH, with
						// GetCharset() or UTF-8 when that is empty, and with ALL when no search
						// criteria are given. AlwaysReturnUIDs or UseUid add the UID prefix.
						if (StringLengthHelper.LengthOf<string>(this.sortCriteria, 953, 922) > 0)
						{
							string charset = GetCharset();
							if (StringLengthHelper.LengthOf<string>(charset, 808, 779) == 0)
							{
								charset = "UTF-8";
							}

							command = ErrorCodes3.JoinStrings<string, string, string, string>("SORT (", this.sortCriteria, ") ", charset, 695, 722);
							if (StringLengthHelper.LengthOf<string>(criteria, 675, 640) == 0)
							{
								criteria = "ALL";
							}
						}
						else
						{
							command = "SEARCH";
							criteria = ApplySearchFilter(criteria);
						}

						if (this.useUid || state.IsMutual)
						{
							command = AtomFeed.ConcatValues<string, string>("UID ", command, 196, 253);
						}

						this.ExecuteCommand(command, criteria);
						// In numbers-only mode every message field is cleared and OnMessageInfo is
						// raised once per number in the saved line, for example twice for "*
						// SEARCH 4 7", with only the number set.
						if (state.IsConfidential)
						{
							this.messageLabels = this.threadId = this.auw = state.HostName = this.messageDate = this.messageReplyTo = state.NetworkName = this.messageFrom = this.messageFlags = this.messageId = this.messageInReplyTo = this.messageUid = this.messageEncoding = this.messageContentType = state.PackageName = "";
							SetDataText("");
							messageSize = 0L;
							TableInfoCollection.ClearArrayList<ArrayList>(headers, 807, 836);
							TableInfoCollection.ClearArrayList<ArrayList>(state.ClientContext, 252, 159);
							ValueReader tokens = new ValueReader(nI);
							tokens.ReadValue();
							tokens.ReadValue();
							string number;
							while (StringLengthHelper.LengthOf<string>(number = tokens.ReadValue(), 70, 101) > 0)
							{
								this.messageUid = number;
								this.OnMessageInfo(messageUid, "", "", "", "", 0L, "", "", "");
							}

							this.messageUid = "";
						}
						else
						{
							// Otherwise each number gets its own FETCH with the stored items.
							// state.ServerPort 29 makes ExecuteCommand parse the replies as
							// message info.
							ValueReader tokens = new ValueReader(nI);
							tokens.ReadValue();
							tokens.ReadValue();
							state.ServerPort = 29;
							string fetchCommand = this.useUid || state.IsMutual ? "UID FETCH" : "FETCH";
							string number;
							while (StringLengthHelper.LengthOf<string>(number = tokens.ReadValue(), 883, 848) > 0)
							{
								this.ExecuteCommand(fetchCommand, number, na);
							}
						}

						break;
					}

					case 10:
					{
						this.RequireMailboxSelected();
						// The message is the encoded header list followed by a blank line, when
						// headers exist, and then the text from GetDataText. It goes as a literal,
						// so the server's "+" must arrive before it is sent.
						string message = AtomFeed.ConcatValues<string, string>(headers.GetCount() > 0 ? AtomFeed.ConcatValues<string, string>(this.BuildHeaderText(true), "\r\n", 994, 987) : "", this.GetDataText(), 732, 741);
						string flags = null;
						if (messageFlags != null && StringLengthHelper.LengthOf<string>(messageFlags, 873, 842) > 0)
						{
							flags = this.WrapInParens(messageFlags);
						}

						// The date value is added after the flags with a space and wrapped in
						// double quotes unless it already has them. Without flags it stands alone.
						if (state.ChannelBindingData != null && StringLengthHelper.LengthOf<string>(state.ChannelBindingData, 7, 36) > 0)
						{
							if (flags != null && StringLengthHelper.LengthOf<string>(flags, 141, 174) > 0)
							{
								flags = AtomFeed.ConcatValues<string, string>(flags, " ", 375, 334);
							}
							else
							{
								flags = "";
							}

							if (!TripleDesHelper.MatchStrings<string, string>(state.ChannelBindingData, "\"", 684, 671))
							{
								flags = AtomFeed.ConcatValues<string, string>(flags, "\"", 429, 404);
							}

							flags = AtomFeed.ConcatValues<string, string>(flags, state.ChannelBindingData, 373, 332);
							if (!Poly1305Mac.EndsWithText<string, string>(state.ChannelBindingData, "\"", 'ϗ', 'Ͽ'))
							{
								flags = AtomFeed.ConcatValues<string, string>(flags, "\"", 585, 624);
							}
						}

						this.ExecuteCommand("APPEND", this.EncodeMailboxName(state.BindingName), flags, message);
						break;
					}

					case 11:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.ExecuteCommand(this.useUid ? "UID COPY" : "COPY", state.EndpointName, this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 26:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						// COPY and STORE run as two separate commands, so if STORE fails the copy
						// has already been made.
						this.ExecuteCommand(this.useUid ? "UID COPY" : "COPY", state.EndpointName, this.EncodeMailboxName(state.BindingName));
						this.ExecuteCommand(this.useUid ? "UID STORE" : "STORE", state.EndpointName, "+FLAGS (\\Deleted)");
						break;
					}

					case 27:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.ExecuteCommand(this.useUid ? "UID STORE" : "STORE", state.EndpointName, "+FLAGS (\\Deleted)");
						break;
					}

					case 12:
					{
						this.RequireMailboxSelected();
						this.ExecuteCommand("CHECK");
						break;
					}

					case 13:
					{
						this.RequireMailboxSelected();
						this.ExecuteCommand("EXPUNGE");
						break;
					}

					case 14:
					{
						this.RequireMailboxSelected();
						this.ExecuteCommand("CLOSE");
						break;
					}

					case 15:
					{
						// The stored mailbox list is cleared first, so it holds only this LIST's
						// results, up to MailboxLimit.
						TableInfoCollection.ClearArrayList<ArrayList>(mailboxes, 359, 260);
						this.ExecuteCommand("LIST \"\"", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 16:
					{
						this.ExecuteCommand("LSUB \"\"", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 17:
					{
						this.ExecuteCommand("SUBSCRIBE", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 18:
					{
						this.ExecuteCommand("UNSUBSCRIBE", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 19:
					{
						TableInfoCollection.ClearArrayList<ArrayList>(state.ChannelContext, 811, 840);
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						string items = GetFetchItems();
						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 20:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						// With AlwaysReturnUIDs set, UID is added to the items. HandleHeaders then
						// reads it into messageUid.
						string items = this.auy ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
						if (state.IsMutual)
						{
							items = MessageBuilder.Format<string, string, string>("(", items, " UID)", 776, 'ͩ');
						}

						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 21:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						string items;
						// Partial fetch uses <offset.length> built from the 1-based start and
						// inclusive end. For start 1 and end 100 this gives BODY.PEEK[]<0.100>.
						if (state.CreatedTicks > 0L || auz > 0L)
						{
							object[] parts = new object[] { "BODY.PEEK[]<", state.CreatedTicks == 0L ? 0L : state.CreatedTicks - 1L, ".", auz > 0L ? auz - state.CreatedTicks + 1L : 0L, ">" };
							items = TextValue2.JoinStrings(parts, ActionFetchPart, '\u0004');
						}
						else
						{
							items = this.auy ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
						}

						if (state.IsMutual)
						{
							items = MessageBuilder.Format<string, string, string>("(", items, " UID)", 108, '\r');
						}

						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 50:
					{
						this.RequireMailboxSelected();
						// Fails with code 315 when no part is set or the end position lies before
						// the start position.
						if (StringLengthHelper.LengthOf<string>(partId, 421, 390) == 0 || auz < state.CreatedTicks)
						{
							throw new OpmlException(315, "A valid PartId is required for this Action.");
						}

						string items = MessageBuilder.Format<string, string, string>("BODY[", partId, ".MIME]", 446, 'ǟ');
						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 22:
					{
						this.RequireMailboxSelected();
						if (StringLengthHelper.LengthOf<string>(partId, 1008, 979) == 0 || auz < state.CreatedTicks)
						{
							throw new OpmlException(315, "A valid PartId is required for this Action.");
						}

						string[] itemParts = new string[] { "BODY", auy ? ".PEEK" : "", "[", partId, "]" };
						string items = NamespaceXmlWriter.JoinStrings(itemParts, 489, 'ƻ') as string;
						if (state.CreatedTicks > 0L || auz > 0L)
						{
							object[] parts = new object[] { items, "<", state.CreatedTicks == 0L ? 0L : state.CreatedTicks - 1L, ".", auz > 0L ? auz - state.CreatedTicks + 1L : 0L, ">" };
							items = TextValue2.JoinStrings(parts, 366, 'ſ') as string;
						}

						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 23:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.ExecuteCommand(this.useUid ? "UID STORE" : "STORE", state.EndpointName, this.BuildStoreItems(23));
						break;
					}

					case 24:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.ExecuteCommand(this.useUid ? "UID STORE" : "STORE", state.EndpointName, this.BuildStoreItems(ActionAddFlags));
						break;
					}

					case 25:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.ExecuteCommand(this.useUid ? "UID STORE" : "STORE", state.EndpointName, this.BuildStoreItems(ActionRemoveFlags));
						break;
					}

					case 31:
					{
						this.ExecuteCommand("GETACL", this.EncodeMailboxName(state.BindingName));
						break;
					}

					case 32:
					{
						this.ExecuteCommand("DELETEACL", this.EncodeMailboxName(state.BindingName), aclIdentifier);
						break;
					}

					case 33:
					{
						this.ExecuteCommand("SETACL", this.EncodeMailboxName(state.BindingName), aclIdentifier + " " + state.ServerName);
						break;
					}

					case 51:
					{
						this.RequireMailboxSelected();
						this.RequireMessageSet();
						this.mimePartHeaders = "";
						// Unlike action 22, this uses the part passed in by the caller, not
						// partId, so WriteString and SetInputString can fetch headers for any
						// part.
						string items = "BODY[" + part + ".MIME]";
						this.ExecuteCommand(this.useUid ? "UID FETCH" : "FETCH", state.EndpointName, items);
						break;
					}

					case 28:
					{
						// Untagged replies to a raw command reach only the status events, because
						// no parser handles action 28.
						this.ExecuteCommand(rawCommand);
						break;
					}

					case 54:
					{
						this.ExecuteCommand("CAPABILITY");
						break;
					}
				}
			}
			finally
			{
				Monitor.Enter(lockObject = SyncRoot);
				try
				{
					// gF is reset under the lock whether the action succeeded or threw, so the
					// next action never sees a stale busy state.
					this.gF = 0;
					this.FinishConnectCleanup();
					state.ServerPort = 0;
					if (PendingError != null)
					{
						// On a timeout the connection is processed first, with its errors ignored,
						// and then the pending error is thrown to the caller.
						if (PendingError.GetCode() == SessionBase.TimeoutErrorCode)
						{
							try
							{
								ProcessConnection(false, false);
							}
							catch (OpmlException)
							{
							}
						}

						ThrowPendingErrors();
					}

					switch (action)
					{
						case 21:
						case 22:
						{
							IsSslEnabled();
							break;
						}
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Builds the STORE argument: "+FLAGS (\Seen)" to add, "-FLAGS (\Seen)" to remove, and
		/// "FLAGS (\Seen)" to replace. When searchCharset is set it replaces the FLAGS name and
		/// searchFilter gives the values, so "+NAME (a b)" is sent for an add.
		/// </summary>
		private string BuildStoreItems(int kind)
		{
			string items = "";
			if (kind == ActionAddFlags)
			{
				items = AtomFeed.ConcatValues<string, string>(items, "+", 226, 219);
			}
			else if (kind == ActionRemoveFlags)
			{
				items = AtomFeed.ConcatValues<string, string>(items, "-", 872, 849);
			}

			if (StringLengthHelper.LengthOf<string>(searchCharset, 575, 540) == 0)
			{
				items = MessageBuilder.Format<string, string, string>(items, "FLAGS ", WrapInParens(messageFlags), 493, 'ƌ');
			}
			else
			{
				items = items + searchCharset + " " + WrapInParens(searchFilter);
			}

			return items;
		}

		/// <summary>
		/// The name is escaped and quoted first and then encoded to modified UTF-7 when
		/// UTF7MailboxNames is on. Codec IOExceptions become OpmlException.
		/// </summary>
		private string EncodeMailboxName(string name)
		{
			name = ValueReader.EscapeAndQuote(name, true);
			if (state.HasChannelBinding)
			{
				try
				{
					name = codec.EncodeModifiedUTF7(name);
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
			}

			return name;
		}

		private string DecodeMailboxName(string name)
		{
			if (state.HasChannelBinding)
			{
				try
				{
					name = codec.DecodeModifiedUTF7(name);
				}
				catch (IOException ex)
				{
					throw new OpmlException(ex);
				}
			}

			return name;
		}

		/// <summary>
		/// Sorts the mailbox when sort criteria are set and stores the result as the message set.
		/// </summary>
		private void ApplySort()
		{
			if (StringLengthHelper.LengthOf<string>(this.sortCriteria, 111, 76) > 0)
			{
				this.RequireMailboxSelected();
				nI = "";
				string criteria = MessageBuilder.Format<string, string, string>(TripleDesHelper.MatchStrings<string, string>(this.GetSortCriteria(), "(", 64, 115) ? "" : "(", this.sortCriteria, Poly1305Mac.EndsWithText<string, string>(this.GetSortCriteria(), ")", '͖', ';') ? "" : ")", 405, 'Ǵ');
				string charset = StringLengthHelper.LengthOf<string>(GetCharset(), 516, 551) > 0 ? GetCharset() : "UTF-8";
				string search = StringLengthHelper.LengthOf<string>(this.GetRawFetchText(), 351, 380) > 0 ? state.EndpointName : StringLengthHelper.LengthOf<string>(this.no, 828, 799) > 0 ? this.no : "ALL";
				state.ServerPort = ActionSort;
				this.ExecuteCommand(useUid ? "UID SORT" : "SORT", string.Concat(new string[] { criteria, " ", charset, " ", search }));
				state.ServerPort = 0;
			}
		}

		/// <summary>
		/// With encode true, each header is encoded by Settings with line length 72 for APPEND.
		/// Otherwise the headers are joined as plain "Name: value" lines, each ending in CRLF.
		/// </summary>
		internal string BuildHeaderText(bool encode)
		{
			string text = "";
			for (int index = 0; index < headers.GetCount(); index++)
			{
				TextAccumulator header = (TextAccumulator)this.headers.GetItem(index);
				if (encode)
				{
					text = MessageBuilder.Format<string, string, string>(text, Settings.EncodeWithCharset(AtomFeed.ConcatValues<string, string>(header.GetName(), ": ", 879, 854), header.GetValue(), 72), "\r\n", 229, '\u0084');
				}
				else
				{
					string[] parts = new string[] { text, header.GetName(), ": ", header.GetValue(), "\r\n" };
					text = NamespaceXmlWriter.JoinStrings(parts, 54, 'd') as string;
				}
			}

			return text;
		}

		/// <summary>
		/// NIL and empty values give "". When AutoDecodeHeaders (state.IsDelegated) is on, encoded
		/// words are decoded and the folded lines are joined.
		/// </summary>
		private string DecodeHeaderValue(string value)
		{
			value = this.NilToEmpty(value);
			if (StringLengthHelper.LengthOf<string>(value, 424, 395) <= 0)
			{
				return "";
			}
			else if (state.IsDelegated)
			{
				return HeaderCollection.Unfold(Settings.DecodeHeader(value));
			}

			return value;
		}

		public void WriteBytes(byte[] data)
		{
			this.AppendMessageBytes(data, true);
		}

		/// <summary>
		/// Replaces the buffered body with these bytes, which is not an append. Clearing aux makes
		/// GetDataText use the default charset.
		/// </summary>
		public void AppendMessageBytes(byte[] data, bool resetCharset)
		{
			this.messageText.SetBytes(data);
			if (resetCharset)
			{
				aux = "";
			}
		}

		public byte[] GetDataBytes()
		{
			return this.messageText.r();
		}

		/// <summary>
		/// While IDLE waits, each received line goes to OnIdleInfo, and ResponseText is cleared so
		/// the line is not handled twice. If the handler sets done[0], IDLE ends through GetLevel;
		/// otherwise reading is switched on again for the next line.
		/// </summary>
		public override void RaiseDataReceived(byte[] data, bool last)
		{
			base.RaiseDataReceived(data, last);
			if (this.gF == ActionIdleWait)
			{
				if (ResponseText != null)
				{
					bool[] done = new bool[1];
					try
					{
						OnIdleInfo(ResponseText, done);
					}
					finally
					{
						ResponseText = null;
						if (done[0])
						{
							this.GetLevel();
						}
						else
						{
							SetReadEnabled(true);
						}
					}
				}
			}
		}

		public virtual void OnIdleInfo(string message, bool[] done)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventFlags(message, done);
			}
		}

		public override void RaiseStatus(string direction, int code, string text, string extra)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventNamed(direction, code, text);
			}
		}

		public override void OnProgress(int channel)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventCount(channel);
			}
		}

		public override void OnFinished(int channel)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventNumber(channel);
			}
		}

		public virtual void OnFlagChanged(string name, string value)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventPair(name, value);
			}
		}

		/// <summary>
		/// A line with no name is joined onto the last stored header unless that header was dropped
		/// or the limit is already exceeded. A named line is stored only while below headerLimit.
		/// With a limit of 2, the third header and its continuation lines are all dropped.
		/// OnFlagChanged fires for every line either way.
		/// </summary>
		private void AddHeader(string name, string value, bool unchanged)
		{
			if (StringLengthHelper.LengthOf<string>(name, 238, 205) == 0 && !(this.headerLimit != -1 && headers.GetCount() > this.headerLimit) && !this.headerDropped)
			{
				((TextAccumulator)this.headers.GetLastItem()).AppendSegment(value, unchanged);
			}
			else if (this.headerLimit == -1 || this.headers.GetCount() < this.headerLimit)
			{
				this.headers.AddItem(new TextAccumulator(name, value));
				this.headerDropped = false;
			}
			else
			{
				this.headerDropped = true;
			}

			OnFlagChanged(name, value);
		}

		/// <summary>
		/// RefreshDeadline(0) is called on every status line, before the sink is notified.
		/// </summary>
		public override void OnStatus(int level, string text)
		{
			RefreshDeadline(0);
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventTag(level, text);
			}
		}

		public void OnRawLine(string mailbox, string identifier, string rights)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventTriple(mailbox, identifier, rights);
			}
		}

		/// <summary>
		/// MailboxLimit -1 stores every mailbox, 0 stores none, and n stores the first n. The event
		/// is raised in all cases.
		/// </summary>
		public virtual void OnMailboxList(string name, string delimiter, string flags)
		{
			if (mailboxLimit == -1 || (mailboxLimit > 0 && GetMailboxCount() < mailboxLimit))
			{
				this.mailboxes.AddItem(new NamedPair(name, delimiter, flags));
			}

			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventRecord(name, delimiter, flags);
			}
		}

		public virtual void OnMessageInfo(string uid, string subject, string date, string from, string flags, long size, string messageIdentifier, string thread, string labels)
		{
			// MessageInfoLimit, kept in state.ExtendedFlags, caps the stored list the same way as
			// MailboxLimit. The event is left out only for quiet parses from FetchMessageInfoResp.
			if (state.ExtendedFlags == -1 || (state.ExtendedFlags > 0 && GetMessageLimitCount() < state.ExtendedFlags))
			{
				state.ChannelContext.AddItem(new RecordEntry(uid, subject, date, from, flags, size, messageIdentifier, thread, labels));
			}

			if (state.SecurityStatus != null && !quietMessageInfo)
			{
				state.SecurityStatus.WriteEventTimed(uid, subject, date, from, flags, size);
			}
		}

		public virtual void OnMessagePart(string partIdentifier, long size, string contentType, string name, string encoding, string parameters, string parentSubtype, string contentId, string disposition)
		{
			if (this.messagePartLimit == -1 || (this.messagePartLimit > 0 && GetMessageCount() < this.messagePartLimit))
			{
				state.ServerContext.AddItem(new ServiceRecord(partIdentifier, size, contentType, name, encoding, parameters, parentSubtype, contentId, disposition));
			}

			if (state.SecurityStatus != null && !quietMessageInfo)
			{
				state.SecurityStatus.WriteEventFull(partIdentifier, size, contentType, name, encoding, parameters, parentSubtype, contentId, disposition);
			}
		}

		public virtual void WriteDebugEvent(int channel, int position, string text)
		{
			if (state.SecurityStatus != null)
			{
				state.SecurityStatus.WriteEventLarge(channel, position, Segments[channel].S(position), text);
			}
		}

		/// <summary>
		/// A null value or NIL in any case becomes "", so parsers can test length instead of
		/// checking for NIL.
		/// </summary>
		private string NilToEmpty(string value)
		{
			return value == null || PemEncodingHelper.EqualsIgnoreCase(value, "NIL") ? "" : value;
		}

		internal sealed class ActionState
		{
			internal int Action;
			internal StreamAdapter Stream;
			internal string Name;

			internal ActionState()
			{
			}
		}
	}
}
