/*
 * Runs an IMAP session as a set of numbered actions. Each public operation stores its arguments in
 * fields and calls DoAction, and PerformAction turns the action into one or more tagged commands
 * sent through SendCommand. SendCommand reads replies until the tagged one and sends each untagged
 * line to a parser chosen by the action code in Pn and by responseContext. Those parsers fill the
 * message, envelope, part, mailbox and header state that the getters return, and they raise events
 * on the listener held in settings.b. PerformAction refuses a new action while Pn is non-zero,
 * except to end a running custom IDLE, and clears Pn in its finally block.
 */
using System;

namespace kwo170n {
    /// <summary>
    /// Protocol engine that lists, retrieves, stores and deletes messages on an IMAP server.
    /// </summary>
    internal sealed class ImapEngine : RdH {
        /// <summary>
        /// Error codes this class puts into CodedException: ErrorProtocol for a rejected tagged
        /// reply or a failed login, ErrorBusy when an action is requested while another runs, and
        /// the rest for argument, mailbox-state, encoding and output-file checks.
        /// </summary>
        public const int ErrorProtocol = 311;
        public const int ErrorBusy = 312;
        public const int ErrorUnexpected = 313;
        public const int ErrorNoMailboxSelected = 314;
        public const int ErrorInvalidArgument = 315;
        public const int ErrorUnknownEncoding = 317;
        public const int ErrorFileExists = 318;

        /// <summary>
        /// Action codes held in Pn while PerformAction runs. SendCommand switches on them to pick
        /// the parser for each untagged line, and zero means no action is running, which is what
        /// IsReady reports.
        /// </summary>
        private const int ActionNone = 0;
        private const int ActionNoop = 1;
        private const int ActionConnect = 2;
        private const int ActionDisconnect = 3;
        private const int ActionSelect = 4;
        private const int ActionExamine = 5;
        private const int ActionCreateMailbox = 6;
        private const int ActionDeleteMailbox = 7;
        private const int ActionRenameMailbox = 8;
        private const int ActionSearch = 9;
        private const int ActionAppend = 10;
        private const int ActionCopy = 11;
        private const int ActionCheck = 12;
        private const int ActionExpunge = 13;
        private const int ActionClose = 14;
        private const int ActionList = 15;
        private const int ActionListSubscribed = 16;
        private const int ActionSubscribe = 17;
        private const int ActionUnsubscribe = 18;
        private const int ActionFetchInfo = 19;
        private const int ActionFetchHeaders = 20;
        private const int ActionFetchText = 21;
        private const int ActionFetchPart = 22;
        private const int ActionSetFlags = 23;
        private const int ActionAddFlags = 24;
        private const int ActionDeleteFlags = 25;
        private const int ActionMove = 26;
        private const int ActionMarkDeleted = 27;
        private const int ActionCustom = 28;
        /// <summary>
        /// These two values go into responseContext, not Pn, and take priority in SendCommand's
        /// routing: ContextSort hands untagged lines to the SORT handling, and ContextSearchFetch
        /// makes replies during a search parse as FETCH data.
        /// </summary>
        private const int ContextSearchFetch = 29;
        private const int ContextSort = 30;
        private const int ActionGetAcl = 31;
        private const int ActionDeleteAcl = 32;
        private const int ActionSetAcl = 33;
        /// <summary>
        /// ActionIdling is assigned directly by StartIdle, not run through PerformAction's switch;
        /// Yk and StopIdle test for it.
        /// </summary>
        private const int ActionFetchPartHeaders = 50;
        private const int ActionFetchMimeHeaders = 51;
        private const int ActionIdleCommand = 52;
        private const int ActionIdling = 53;
        private const int ActionCapability = 54;

        /// <summary>
        /// Values accepted by db and read back as base.A in the Connect step, where each picks one
        /// LOGIN or AUTHENTICATE branch; AuthPlainCompat and AuthSaslPlain share the PLAIN branch.
        /// </summary>
        public const int AuthUserPassword = 0;
        public const int AuthCramMd5 = 1;
        public const int AuthNtlm = 2;
        public const int AuthPlainCompat = 3;
        public const int AuthSaslPlain = 4;
        public const int AuthDigestMd5 = 5;
        public const int AuthKerberos = 6;
        public const int AuthXOAuth2 = 7;

        /// <summary>
        /// The Connect step compares the current port with DefaultPort when it chooses how to start
        /// the session, and ResetState puts the port back to it.
        /// </summary>
        internal const int DefaultPort = 143;
        internal const int DefaultSslPort = 993;
        internal const string OpenParenthesis = "(";
        internal const string CloseParenthesis = ")";

        private string aclIdentifier;
        private string aclRights;
        /// <summary>
        /// Zero, ContextSort or ContextSearchFetch. PerformAction sets it to zero when an action
        /// starts and again in its finally block, and PerformSort and the search step change it
        /// only for the commands they send.
        /// </summary>
        private int responseContext;
        private string contentEncoding;
        private string messageContentType;
        private string messageDate;
        private string messageInternalDate;
        private string messageId;
        private string envelopeMessageId;
        private string messageReplyTo;
        private string messageSet;
        private string gmailMessageId;
        private long messageSize;
        /// <summary>
        /// Flat array of pairs: an even index holds an alias charset name and the next odd index
        /// holds the name used instead. Null when no aliases are set; slots of pieces that failed
        /// to split stay null.
        /// </summary>
        private string[] charsetAliases;
        private string newMailboxName;
        private string partId;
        private string password;
        private string sortCriteria;
        private string capabilities;
        private bool enableIdle;
        private bool suppressMessageEvents;
        private bool useUid;
        private bool peekMode;
        private bool mailboxSelected;
        private long startByte;
        private bool ignoreEmptyHeaderFields;
        private bool autoDecodeText;
        private bool autoDecodeHeaders;
        private string uidValidity;
        /// <summary>
        /// -1 stores every message info entry, a positive value caps how many are stored, and 0
        /// stores none; settings.s for parts and settings.h for mailboxes follow the same rule in
        /// AddMessagePart and AddMailbox.
        /// </summary>
        private int messageInfoLimit;
        private ObjectVector messageInfoList;
        private bool utf7MailboxNames;
        /// <summary>
        /// A single Rpi instance: EncodeMailboxName and DecodeMailboxName pass names through its nX
        /// and nu, and DecodeContent also uses it, setting O, X and vp before each decode.
        /// </summary>
        private Rpi mailboxNameCodec;
        /// <summary>
        /// When storeDataItem is non-empty, BuildStoreArgument sends this item name with
        /// storeDataValue in place of FLAGS and the message flags.
        /// </summary>
        protected internal string storeDataItem;
        protected internal string storeDataValue;
        private bool includeHeaders;
        /// <summary>
        /// Holds much of the shared state: mailbox name (l), recipients (M), parts (F), headers
        /// (I), message bytes (t) and their charset (U), the mailbox list (V), the limits, and the
        /// listener b that every Fire method calls.
        /// </summary>
        private FgZ.c settings;

        /// <summary>
        /// The owner becomes the event listener only when it is an RaZ; otherwise settings.b is not
        /// assigned here. ResetState must come after settings is created because it writes into it.
        /// </summary>
        public ImapEngine(object owner, object context) : base(owner, context) {
            settings = new FgZ.c();
            gju = false;
            charsetAliases = null;
            if (owner is RaZ) {
                settings.b = (RaZ)owner;
            }
            ResetState();
        }

        /// <summary>
        /// Returns the engine to its initial state by running ResetState.
        /// </summary>
        public override void bp() {
            ResetState();
        }

        /// <summary>
        /// Clears the message, mailbox, search and authentication state and restores the defaults:
        /// mailbox "Inbox", the default FETCH item list in fY, header decoding on, UTF-7 mailbox
        /// names on, the attachment NAME parameter used, limits at -1, and the port at DefaultPort.
        /// </summary>
        private void ResetState() {
            aclIdentifier = "";
            aclRights = "";
            Pn = 0;
            responseContext = 0;
            settings.A = "";
            settings.l = "Inbox";
            settings.x = "";
            contentEncoding = "";
            settings.e = "";
            messageContentType = "";
            Pa = 0;
            messageDate = "";
            messageInternalDate = "";
            imapMessageFlags = "";
            settings.jec = "";
            // -1 means AddHeader keeps every header line; any other value caps the stored headers.
            PR = -1;
            settings.I = new ObjectVector();
            messageId = "";
            settings.R = "";
            envelopeMessageId = "";
            messageReplyTo = "";
            c = "";
            messageSet = "";
            gmailMessageId = "";
            settings.Y = "";
            this.M = "";
            messageSize = 0L;
            settings.k = 0L;
            gjt = "";
            settings.t = new ByteArrayBuilder();
            settings.U = "";
            newMailboxName = "";
            partId = "";
            password = "";
            PY = 0;
            fP = "";
            fW = "";
            sortCriteria = "";
            capabilities = "";
            fV = "";
            // Default items for FetchMessageInfo and for the FETCH commands sent after a search.
            // The FetchOption setting replaces it, and GetFetchItems may add UID to it.
            fY = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            enableIdle = false;
            useUid = false;
            peekMode = false;
            fo = "";
            fb = null;
            mailboxSelected = false;
            settings.W = false;
            suppressMessageEvents = false;
            startByte = 0L;
            settings.p = 0L;
            ignoreEmptyHeaderFields = false;
            settings.n = false;
            autoDecodeText = false;
            autoDecodeHeaders = true;
            settings.o = false;
            uidValidity = "";
            settings.q = false;
            settings.G = "";
            settings.d = "";
            settings.j = "";
            Pu = 0;
            // -1 in the part, message info and mailbox limits means no cap, as checked in
            // AddMessagePart, AddMessageInfo and AddMailbox.
            settings.s = -1;
            messageInfoLimit = -1;
            settings.h = -1;
            settings.M = new ObjectVector();
            settings.F = new ObjectVector();
            messageInfoList = new ObjectVector();
            settings.V = new ObjectVector();
            utf7MailboxNames = true;
            mailboxNameCodec = new Rpi(null, new object());
            settings.z = "";
            settings.lA = true;
            storeDataItem = "";
            storeDataValue = "";
            includeHeaders = false;
            Fr(ComponentCore.U);
            mailboxNameCodec.vI(true);
            // A CodedException from FP is swallowed, and base.k is set to DefaultPort either way.
            try {
                FP(DefaultPort);
            } catch (CodedException) {
            }
            base.k = DefaultPort;
        }

        /// <summary>
        /// Same RaZ check as the constructor, so replacing the owner also replaces the event
        /// listener before the base records the owner.
        /// </summary>
        public override void dp(object owner) {
            if (owner is RaZ) {
                settings.b = (RaZ)owner;
            }
            base.dp(owner);
        }

        /// <summary>
        /// Choosing Kerberos also sets U on the RdL view of this object before the base records the
        /// mechanism.
        /// </summary>
        public override void db(int mechanism) {
            if (mechanism == AuthKerberos) {
                ((RdL)this).U = true;
            }
            base.db(mechanism);
        }

        /// <summary>
        /// Mode 1 sets ISO-2022-JP on gfz and mode 0 clears it with null; any other mode leaves gfz
        /// as it was after the base call.
        /// </summary>
        public override void dA(int mode) {
            base.dA(mode);
            if (mode == 0) {
                gfz.w(null);
            } else if (mode == 1) {
                gfz.w("ISO-2022-JP");
            }
        }

        /// <summary>
        /// Named-setting dispatcher. For each known name, setting.a() true means a read, which
        /// returns the current value as text; otherwise the setting's value is stored and an empty
        /// string is returned. Unknown names go to the base. PrivateSimpleSearch returns a search
        /// result on read, and FetchMessageMIMEPartHeaders runs a fetch on write, so those two do
        /// work instead of storing a value.
        /// </summary>
        protected internal override string dx(RTZ setting) {
            if (setting.y("AlwaysReturnUIDs")) {
                if (setting.a()) return "" + settings.o;
                settings.o = setting.B();
            } else if (setting.y("PrivateSimpleSearch")) {
                if (setting.a()) return SimpleSearch();
            } else if (setting.y("FetchOption")) {
                if (setting.a()) return fY;
                fY = setting.C();
            } else if (setting.y("EnableIMAPIDLE")) {
                if (setting.a()) return "" + enableIdle;
                enableIdle = setting.B();
            } else if (setting.y("MessagePartLimit")) {
                if (setting.a()) return "" + settings.s;
                settings.s = setting.yx();
            } else if (setting.y("MessageInfoLimit")) {
                if (setting.a()) return "" + messageInfoLimit;
                messageInfoLimit = setting.yx();
            } else if (setting.y("MailboxLimit")) {
                if (setting.a()) return "" + settings.h;
                settings.h = setting.yx();
            } else if (setting.y("HeaderLimit")) {
                if (setting.a()) return "" + PR;
                PR = setting.yx();
            } else if (setting.y("IgnoreEmptyHeaderFields")) {
                if (setting.a()) return "" + ignoreEmptyHeaderFields;
                ignoreEmptyHeaderFields = setting.B();
            } else if (setting.y("AuthorizationIdentity")) {
                if (setting.a()) return "" + settings.G;
                settings.G = setting.C();
            } else if (setting.y("AutoDecodeText")) {
                if (setting.a()) return "" + autoDecodeText;
                autoDecodeText = setting.B();
            } else if (setting.y("AutoDecodeHeaders")) {
                if (setting.a()) return "" + GetAutoDecodeHeaders();
                SetAutoDecodeHeaders(setting.B());
            } else if (setting.y("FetchAfterSearch")) {
                // settings.q true means search results are not followed by FETCH commands, the
                // opposite of the setting's name, so both the read and the write negate the value.
                if (setting.a()) return "" + !settings.q;
                settings.q = !setting.B();
            } else if (setting.y("MessageSizeLong")) {
                if (setting.a()) return "" + settings.k;
                settings.k = setting.yy();
            } else if (setting.y("FetchMessageMIMEPartHeaders")) {
                // Writing a part id runs an immediate BODY[part.MIME] fetch and returns the header
                // text captured in fP; reading returns an empty string.
                if (setting.a()) return "";
                FetchMimePartHeaders(setting.m());
                return fP;
            } else if (setting.y("UTF7MailboxNames")) {
                if (setting.a()) return "" + utf7MailboxNames;
                utf7MailboxNames = setting.B();
            } else if (setting.y("AppendToMailboxDateTime")) {
                if (setting.a()) return settings.z;
                settings.z = setting.C();
            } else if (setting.y("UseAttachmentNameParam")) {
                if (setting.a()) return "" + settings.lA;
                settings.lA = setting.B();
            } else if (setting.y("AuthMechanism")) {
                if (setting.a()) return "" + r();
                db(setting.yx());
            } else if (setting.y("IncludeHeaders")) {
                if (setting.a()) return "" + includeHeaders;
                includeHeaders = setting.B();
            } else if (setting.y("CharsetAlias")) {
                if (setting.a()) return GetCharsetAliases();
                SetCharsetAliases(setting.C());
            } else if (setting.y("FetchMessageInfoResp")) {
                // Writing parses the given text as a FETCH response with message and part events
                // muted; reading returns the last FETCH response text kept in fV.
                if (setting.a()) return GetLastMessageInfoResponse();
                ParseMessageInfoResponse(setting.C());
            } else {
                return base.dx(setting);
            }
            return "";
        }

        /// <summary>
        /// Runs CAPABILITY, fails unless the reply mentions IDLE, selects the mailbox, sends IDLE
        /// without waiting for a reply and leaves Pn at ActionIdling so that Yk passes server lines
        /// to the listener. gju is true when base.mI() was false on entry, the same test
        /// PerformAction uses to decide to connect first; StopIdle reads it later.
        /// </summary>
        public void StartIdle() {
            if (Pn != 0) {
                throw new CodedException(ErrorBusy, "Busy performing current action.");
            }
            gju = !base.mI();
            try {
                DoAction(ActionCapability);
                // capabilities holds the last untagged line seen during CAPABILITY, so this is a
                // plain substring test on that line.
                if (!capabilities.Contains("IDLE")) {
                    throw new CodedException(ErrorProtocol, "The IMAP server does not support IDLE.");
                }
                DoAction(ActionSelect);
                // With waitForResponse false, SendCommand returns right after writing; while Pn is
                // ActionIdling, Yk is the code here that hands later lines to FireIdleInfo.
                SendCommand("IDLE", null, null, null, false);
                Fh(true);
                Pn = ActionIdling;
            } finally {
                // True only when idling did not start, base.mI() is true, and gju was set on
                // entry; in that case v(false, false) runs and its errors are ignored.
                if (!(Pn == ActionIdling || !base.mI() || !gju)) {
                    try {
                        v(false, false);
                    } catch (CodedException) {
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no action is running, and throws while an action other than idling is
        /// in progress. Sends DONE without waiting for the tagged reply, clears Pn, and calls
        /// v(false, false) if StartIdle had set gju.
        /// </summary>
        public void StopIdle() {
            if (Pn == 0) return;
            if (Pn != ActionIdling) {
                throw new CodedException(ErrorProtocol, "IDLE has not yet started. Please wait and retry the action.");
            }
            SendCommand("DONE", null, null, null, false);
            Fh(false);
            Pn = 0;
            if (gju) {
                try {
                    v(false, false);
                } catch (CodedException) {
                }
            }
        }

        public void AppendToMailbox() {
            DoAction(ActionAppend);
        }

        public void CheckMailbox() {
            DoAction(ActionCheck);
        }

        public void CloseMailbox() {
            DoAction(ActionClose);
        }

        public void Connect() {
            DoAction(ActionConnect);
        }

        public void CopyToMailbox() {
            DoAction(ActionCopy);
        }

        public void CreateMailbox() {
            DoAction(ActionCreateMailbox);
        }

        public void DeleteMailbox() {
            DoAction(ActionDeleteMailbox);
        }

        public void DeleteFromMailbox() {
            DoAction(ActionMarkDeleted);
        }

        /// <summary>
        /// The identifier goes into a field because PerformAction takes only an action code; the
        /// ACL case reads it from there.
        /// </summary>
        public void DeleteMailboxACL(string identifier) {
            aclIdentifier = identifier;
            DoAction(ActionDeleteAcl);
        }

        public void GetMailboxACL() {
            DoAction(ActionGetAcl);
        }

        /// <summary>
        /// The ACL step sends identifier and rights as one argument joined by a space.
        /// </summary>
        public void SetMailboxACL(string identifier, string rights) {
            aclIdentifier = identifier;
            aclRights = rights;
            DoAction(ActionSetAcl);
        }

        /// <summary>
        /// Runs SearchMailbox with fetching turned off (settings.q true), then returns the text of
        /// fb after its second space, skipping the first two tokens: for fb "* SEARCH 4 9 12" the
        /// result is "4 9 12". Returns empty when fb has fewer than two spaces; settings.q is set
        /// to false in the finally block.
        /// </summary>
        private string SimpleSearch() {
            settings.q = true;
            try {
                SearchMailbox(fW);
                int index = fb.IndexOf(" ");
                if (index == -1) return "";
                index = fb.IndexOf(" ", index + 1);
                if (index == -1) return "";
                return TextByteUtil.BI(fb, index + 1);
            } finally {
                settings.q = false;
            }
        }

        public void Disconnect() {
            DoAction(ActionDisconnect);
        }

        public void ExamineMailbox() {
            DoAction(ActionExamine);
        }

        public void ExpungeMailbox() {
            DoAction(ActionExpunge);
        }

        public void FetchMessageHeaders() {
            DoAction(ActionFetchHeaders);
        }

        /// <summary>
        /// Clears the body charset (settings.e) and the part charset (settings.j) so that values
        /// from an earlier message are not picked up by ParseTextResponse.
        /// </summary>
        public void FetchMessageInfo() {
            settings.e = "";
            settings.j = "";
            DoAction(ActionFetchInfo);
        }

        /// <summary>
        /// With Overwrite off, an existing LocalFile (RMM(...).i() true) stops the call before any
        /// command. If T() and IncludeHeaders are both true, the part's MIME headers are fetched
        /// and written first; O(0L) runs beforehand when a local file is set, and its errors are
        /// reported through dl and B without stopping the fetch. base.w() runs in the finally block
        /// in every case.
        /// </summary>
        public void FetchMessagePart(string part) {
            if (!settings.W && localOutputFile.Length > 0) {
                if (new RMM(localOutputFile).i()) {
                    throw new CodedException(ErrorFileExists, "LocalFile already exists and Overwrite is False.");
                }
            }
            SetPartId(part);
            // With AutoDecodeParts on, a BODY[part.MIME] fetch first records the part's transfer
            // encoding in settings.d and its charset in settings.j, which WriteMessageData and
            // ParseTextResponse then use.
            if (settings.n) {
                settings.d = "";
                settings.j = "";
                DoAction(ActionFetchPartHeaders);
            }
            try {
                if (T() && includeHeaders) {
                    try {
                        if (localOutputFile.Length != 0) {
                            O(0L);
                        }
                    } catch (CodedException e) {
                        dl(e);
                        B(e);
                    }
                    PerformAction(ActionFetchMimeHeaders, part);
                }
                DoAction(ActionFetchPart);
            } finally {
                base.w();
            }
        }

        /// <summary>
        /// Same pattern as FetchMessagePart: the Overwrite check, then, with T() and
        /// IncludeHeaders, a header fetch whose lines ProcessHeaders writes out before the body,
        /// then the text fetch itself, with base.w() in finally.
        /// </summary>
        public void FetchMessageText() {
            if (!settings.W && localOutputFile.Length > 0) {
                if (new RMM(localOutputFile).i()) {
                    throw new CodedException(ErrorFileExists, "LocalFile already exists and Overwrite is False.");
                }
            }
            try {
                if (T() && includeHeaders) {
                    try {
                        if (localOutputFile.Length != 0) {
                            O(0L);
                        }
                    } catch (CodedException e) {
                        dl(e);
                        B(e);
                    }
                    DoAction(ActionFetchHeaders);
                }
                DoAction(ActionFetchText);
            } finally {
                base.w();
            }
        }

        public void ListMailboxes() {
            DoAction(ActionList);
        }

        public void ListSubscribedMailboxes() {
            DoAction(ActionListSubscribed);
        }

        public string LocalizeDate(string date) {
            return (string)RdQ.N(date);
        }

        public void MoveToMailbox() {
            DoAction(ActionMove);
        }

        public void Noop() {
            DoAction(ActionNoop);
        }

        public void RenameMailbox(string newName) {
            newMailboxName = newName;
            DoAction(ActionRenameMailbox);
        }

        public void StoreMessageFlags() {
            DoAction(ActionSetFlags);
        }

        /// <summary>
        /// A null criteria becomes empty. The search step replaces empty criteria with ALL only
        /// when sort criteria are set; a plain SEARCH is sent with it as is.
        /// </summary>
        public void SearchMailbox(string criteria) {
            fW = criteria != null ? criteria : "";
            DoAction(ActionSearch);
        }

        public void SelectMailbox() {
            DoAction(ActionSelect);
        }

        /// <summary>
        /// The flags go into imapMessageFlags first because BuildStoreArgument reads them there and
        /// prefixes '+'; when a store data item is set, storeDataValue is sent instead.
        /// </summary>
        public void AddMessageFlags(string flags) {
            imapMessageFlags = flags;
            DoAction(ActionAddFlags);
        }

        public void SubscribeMailbox() {
            DoAction(ActionSubscribe);
        }

        public void DeleteMessageFlags() {
            DoAction(ActionDeleteFlags);
        }

        public void UnsubscribeMailbox() {
            DoAction(ActionUnsubscribe);
        }

        /// <summary>
        /// Reports the error through B and, when an output stream is attached, clears
        /// localOutputFile.
        /// </summary>
        public void HandleError(StreamWrapperBase error) {
            B(error);
            if (localOutputStream != null) {
                localOutputFile = "";
            }
        }

        public void FetchMimePartHeaders(string part) {
            PerformAction(ActionFetchMimeHeaders, part);
        }

        public bool GetPeekMode() {
            return peekMode;
        }

        public void SetPeekMode(bool value) {
            peekMode = value;
        }

        public string GetAuthorizationIdentity() {
            return settings.G;
        }

        public void SetAuthorizationIdentity(string value) {
            settings.G = value;
        }

        public int GetCurrentAction() {
            return Pn;
        }

        public void SetStartByte(long value) {
            startByte = value;
        }

        public long GetStartByte() {
            return startByte;
        }

        public void SetEndByte(long value) {
            settings.p = value;
        }

        public long GetEndByte() {
            return settings.p;
        }

        public void SetStoreDataItem(string value) {
            storeDataItem = value;
        }

        public void SetStoreDataValue(string value) {
            storeDataValue = value;
        }

        /// <summary>
        /// Only with EnableIMAPIDLE on and a command matching IDLE through TextByteUtil.Be does
        /// this run ActionIdleCommand. While that action runs, the next action call sends DONE
        /// instead of starting. Other commands, including IDLE when the option is off, go through
        /// ActionCustom and wait for the tagged reply.
        /// </summary>
        public void SendCustomCommand(string command) {
            settings.A = command != null ? command : "";
            if (enableIdle && TextByteUtil.Be(command, "IDLE")) {
                DoAction(ActionIdleCommand);
            } else {
                DoAction(ActionCustom);
            }
        }

        public string GetMailbox() {
            return settings.l;
        }

        public void SetMailbox(string value) {
            settings.l = value != null ? value : "";
        }

        public string GetMailboxFlags() {
            return settings.x;
        }

        /// <summary>
        /// EnsureRecipient checks the index and fills a null slot with a blank RpQ before the cast.
        /// </summary>
        public RpQ GetRecipient(int index) {
            EnsureRecipient(index);
            return (RpQ)settings.M.i(index);
        }

        /// <summary>
        /// Valid indexes run from 0 to count minus 1; any other value throws code 202.
        /// </summary>
        internal void EnsureRecipient(int index) {
            if (!(index >= 0 && index < settings.M.v())) {
                throw new CodedException(202, "Invalid RecipientIndex.");
            }
            if (settings.M.i(index) == null) {
                settings.M.f(new RpQ(), index);
            }
        }

        public ObjectVector GetRecipients() {
            return settings.M;
        }

        /// <summary>
        /// The 0 here and the 1 in GetMessageCc are the same values ParseEnvelope gives To and Cc
        /// recipients through N.
        /// </summary>
        public string GetMessageTo() {
            return RYY.f(settings.M, 0);
        }

        public string GetMessageCc() {
            return RYY.f(settings.M, 1);
        }

        public int GetRecipientCount() {
            return settings.M.v();
        }

        /// <summary>
        /// Negative counts are ignored. A smaller count truncates the list with P, and a larger one
        /// appends blank RpQ entries: going from 2 entries to 5 adds three.
        /// </summary>
        public void SetRecipientCount(int count) {
            if (count < 0) return;
            if (count <= settings.M.v()) {
                settings.M.P(count);
            } else {
                for (int i = settings.M.v(); i < count; i++) {
                    settings.M.Add(new RpQ());
                }
            }
        }

        public ObjectVector GetMessageInfoList() {
            return messageInfoList;
        }

        public int GetMessageInfoCount() {
            return messageInfoList.v();
        }

        public ObjectVector GetMessageParts() {
            return settings.F;
        }

        public int GetMessagePartCount() {
            return settings.F.v();
        }

        /// <summary>
        /// EnsureMailboxInfo applies the same range check and null filling as EnsureRecipient, with
        /// a blank Rpw.
        /// </summary>
        public Rpw GetMailboxInfo(int index) {
            EnsureMailboxInfo(index);
            return (Rpw)settings.V.i(index);
        }

        internal void EnsureMailboxInfo(int index) {
            if (!(index >= 0 && index < settings.V.v())) {
                throw new CodedException(202, "Invalid MailboxIndex.");
            }
            if (settings.V.i(index) == null) {
                settings.V.f(new Rpw(), index);
            }
        }

        public ObjectVector GetMailboxList() {
            return settings.V;
        }

        public int GetMailboxListCount() {
            return settings.V.v();
        }

        /// <summary>
        /// Same rules as SetRecipientCount, filling with blank Rpw entries.
        /// </summary>
        public void SetMailboxListCount(int count) {
            if (count < 0) return;
            if (count <= settings.V.v()) {
                settings.V.P(count);
            } else {
                for (int i = settings.V.v(); i < count; i++) {
                    settings.V.Add(new Rpw());
                }
            }
        }

        public int GetRemotePort() {
            return mK();
        }

        public void SetRemotePort(int port) {
            FP(port);
        }

        public string GetRemoteHost() {
            return base.mV();
        }

        public void SetRemoteHost(string host) {
            this.Fk(host);
        }

        public string GetMessageContentEncoding() {
            return contentEncoding;
        }

        public string GetMessageContentType() {
            return messageContentType;
        }

        public int GetMessageCount() {
            return Pa;
        }

        public string GetMessageDate() {
            return messageDate;
        }

        public string GetMessageInternalDate() {
            return messageInternalDate;
        }

        public string GetMessageFlags() {
            return imapMessageFlags;
        }

        public void SetMessageFlags(string flags) {
            imapMessageFlags = flags != null ? flags : "";
        }

        public string GetMessageFrom() {
            return settings.jec;
        }

        public ObjectVector GetMessageHeaders() {
            return settings.I;
        }

        public string GetMessageHeadersString() {
            return FormatHeaders(false);
        }

        public void SetMessageHeadersString(string headers) {
            RjM.w(settings.I, headers);
        }

        public string GetMessageId() {
            return messageId;
        }

        public string GetMessageInReplyTo() {
            return settings.R;
        }

        public string GetEnvelopeMessageId() {
            return envelopeMessageId;
        }

        public string GetMessageReplyTo() {
            return messageReplyTo;
        }

        public string GetMessageSender() {
            return c;
        }

        public string GetMessageSet() {
            return messageSet;
        }

        /// <summary>
        /// A null value, or any value different from the current set, clears the part transfer
        /// encoding in settings.d and the body encoding, so decoding details from another message
        /// are not reused. Setting the same non-null value again keeps them.
        /// </summary>
        public void SetMessageSet(string value) {
            if (!(value != null && value == messageSet)) {
                settings.d = "";
                contentEncoding = "";
            }
            messageSet = value != null ? value : "";
        }

        public long GetMessageSize() {
            return messageSize;
        }

        public string GetMessageSubject() {
            return gjt;
        }

        /// <summary>
        /// Decodes the stored bytes with the charset in settings.U after alias mapping, or through
        /// gfz.K when no charset is recorded. If decoding throws, the error goes to YI and the
        /// bytes are decoded again with a null charset.
        /// </summary>
        public string GetMessageText() {
            try {
                if (settings.U.Length > 0) {
                    return TextByteUtil.BO(settings.t.D(), ResolveCharsetAlias(settings.U));
                }
                return gfz.K(settings.t.D());
            } catch (Exception e) {
                CodedException error = new CodedException(e);
                YI(error.T(), error.B());
                return TextByteUtil.BO(settings.t.D(), null);
            }
        }

        /// <summary>
        /// Stores the text encoded with gfz.S and clears the recorded charset, so GetMessageText
        /// decodes it back through gfz.
        /// </summary>
        public void SetMessageText(string text) {
            settings.t.J(gfz.S(text != null ? text : ""));
            settings.U = "";
        }

        /// <summary>
        /// Turns on both part decoding (settings.n) and text decoding. WriteMessageData decodes
        /// text fetches only when both are on, and decodes part fetches whenever settings.n is on.
        /// </summary>
        public void SetAutoDecodeParts(bool value) {
            settings.n = value;
            autoDecodeText = value;
        }

        public bool GetAutoDecodeParts() {
            return settings.n;
        }

        public void SetAutoDecodeHeaders(bool value) {
            autoDecodeHeaders = value;
        }

        public bool GetAutoDecodeHeaders() {
            return autoDecodeHeaders;
        }

        public bool GetOverwrite() {
            return settings.W;
        }

        public void SetOverwrite(bool value) {
            settings.W = value;
        }

        public string GetPartId() {
            return partId;
        }

        public void SetPartId(string value) {
            partId = value != null ? value : "";
        }

        public string GetPassword() {
            return password;
        }

        public void SetPassword(string value) {
            password = value != null ? value : "";
        }

        public int GetRecentMessageCount() {
            return PY;
        }

        public string GetSortCriteria() {
            return sortCriteria;
        }

        /// <summary>
        /// Strips outer parentheses repeatedly so the field holds a bare list; PerformSort and the
        /// search step add one pair back. "((DATE))" becomes "(DATE)" and then "DATE". A leading
        /// '(' with no closing ')' loses only that first character, so "(DATE" becomes "DATE".
        /// </summary>
        public void SetSortCriteria(string value) {
            if (value == null) {
                value = "";
            }
            while (value.StartsWith("(")) {
                int length = value.Length;
                if (value[length - 1] == ')') {
                    length--;
                }
                value = TextByteUtil.Sk(value, 1, length);
            }
            sortCriteria = value;
        }

        public bool GetUseUid() {
            return useUid;
        }

        public string GetUidValidity() {
            return uidValidity;
        }

        public void SetUseUid(bool value) {
            useUid = value;
        }

        public string GetUser() {
            return fo;
        }

        public void SetUser(string value) {
            fo = value != null ? value : "";
        }

        protected internal override string ce(byte[] data, int offset, int count) {
            return gfz.B(data, offset, count);
        }

        protected internal override int jz() {
            return 0;
        }

        /// <summary>
        /// Returns the criteria unchanged; the search step calls it for plain SEARCH only, not for
        /// SORT.
        /// </summary>
        protected internal string PrepareSearchCriteria(string criteria) {
            return criteria;
        }

        protected internal void SetFetchOption(string value) {
            fY = value;
        }

        /// <summary>
        /// Reads one complete response. For text and part fetches it defers to base.bj, and
        /// ParseTextResponse then reads any literal line by line. Otherwise, after each base.bj, a
        /// line ending in '}' gives a literal length, CRLF is added, that many characters are read
        /// from base.j and appended, and the next line is read; this repeats until a line does not
        /// end in '}'. The joined text replaces base.b, so "* 1 FETCH (BODY[HEADER] {12}", 12
        /// characters and ")" become one string.
        /// </summary>
        internal override void bj() {
            try {
                ghv.bR(true);
                if (Pn == ActionFetchText || Pn == ActionFetchPart) {
                    base.bj();
                    return;
                }
                Riw response = new Riw();
                while (true) {
                    base.bj();
                    response.Fz(base.b);
                    // The number between the last '{' and the closing '}' is the literal length
                    // that follows the CRLF.
                    if (!base.b.EndsWith("}")) break;
                    int start = base.b.LastIndexOf("{") + 1;
                    int size = int.Parse(TextByteUtil.Sk(base.b, start, base.b.Length - 1));
                    response.Fz("\r\n");
                    // gja[1].q receives the literal size before the transfer events, and
                    // FireTransfer computes its progress argument with gja[direction].u.
                    gja[1].q = size;
                    if (size > 0) {
                        // Transfer start, progress and end events are skipped while fetching
                        // message info, so only content fetches report them.
                        if (Pn != ActionFetchInfo) {
                            ds(1);
                        }
                        Fr(ComponentCore.gfr);
                        lock (((ComponentCore)this).A) {
                            int read = 0;
                            // Calls tK until base.j has data and takes at most the remaining count
                            // each pass (Math.Min), so the loop reads no more than the announced
                            // literal length.
                            while (read < size) {
                                int remaining = size - read;
                                ghv.bI(remaining);
                                Fh(true);
                                tK();
                                if (base.j.X() > 0) {
                                    int count = Math.Min(remaining, base.j.X());
                                    read += count;
                                    string chunk = (string)base.j.L(0, count);
                                    base.j.w(0, count);
                                    if (Pn != ActionFetchInfo) {
                                        FireTransfer(1, read, chunk);
                                    }
                                    response.Fz(chunk);
                                }
                            }
                            Fh(false);
                        }
                        if (Pn != ActionFetchInfo) {
                            dh(1);
                        }
                        ghv.bI(0);
                        Fr(ComponentCore.U);
                    }
                }
                // Replaces base.b with the joined text; the finally block resets ghv.bR even when
                // reading throws.
                base.b = response.B();
            } finally {
                ghv.bR(false);
            }
        }

        /// <summary>
        /// Any parse failure, null included, gives 0 instead of an exception; ParseLong below does
        /// the same with 0L.
        /// </summary>
        internal static int ParseInt(string value) {
            try {
                return int.Parse(value);
            } catch (Exception) {
                return 0;
            }
        }

        internal static long ParseLong(string value) {
            try {
                return long.Parse(value);
            } catch (Exception) {
                return 0L;
            }
        }

        /// <summary>
        /// Walks a parameter list as alternating name and value tokens and returns the decoded
        /// value of the first name that TextByteUtil.Be matches. No match, or a name with no value
        /// after it, gives an empty string.
        /// </summary>
        private string FindParameter(string parameters, string name) {
            ImapTokenizer tokenizer = new ImapTokenizer(parameters, true);
            while (tokenizer.D()) {
                string key = tokenizer.i();
                if (!tokenizer.D()) return "";
                string value = tokenizer.i();
                if (TextByteUtil.Be(key, name)) {
                    return DecodeHeaderValue(value);
                }
            }
            return "";
        }

        /// <summary>
        /// Skips the leading tokens that start with '(' (the child parts of a multipart
        /// BODYSTRUCTURE) and writes the first token that does not, the multipart subtype, into the
        /// builder through ImapTokenizer.S.
        /// </summary>
        private string ReadMultipartSubtype(string body) {
            string token = null;
            Riw result = new Riw();
            ImapTokenizer tokenizer = new ImapTokenizer(body, true);
            while (tokenizer.D() && (token == null || token.StartsWith("("))) {
                token = tokenizer.P(false);
            }
            if (token != null) {
                ImapTokenizer.S(token, 0, result);
            }
            return result.B();
        }

        /// <summary>
        /// Handles one untagged SELECT, EXAMINE, NOOP or custom IDLE line by its second and third
        /// tokens. "* FLAGS (...)" stores the flag list, "* 23 EXISTS" sets the message count to
        /// 23, "* 2 RECENT" sets the recent count, and an OK line may carry UIDVALIDITY. Other
        /// lines are ignored.
        /// </summary>
        private void ParseSelectResponse() {
            ImapTokenizer tokenizer = new ImapTokenizer(base.b);
            tokenizer.i();
            string first = tokenizer.i();
            string second = tokenizer.i();
            if (TextByteUtil.Be(first, "FLAGS")) {
                settings.x = second;
            } else if (TextByteUtil.Be(second, "EXISTS")) {
                Pa = ParseInt(first);
            } else if (TextByteUtil.Be(second, "RECENT")) {
                PY = ParseInt(first);
            } else if (TextByteUtil.Be(first, "OK")) {
                // The keyword is searched in a lowercased copy, so it matches in any case, and the
                // indexes are then used on the original text: "* OK [UIDVALIDITY 42] ok" stores
                // "42" after trimming.
                int start = base.b.ToLower().IndexOf("uidvalidity");
                if (start == -1) return;
                start += "uidvalidity".Length;
                int end = base.b.IndexOf("]", start);
                if (end == -1) return;
                uidValidity = TextByteUtil.Sk(base.b, start, end).Trim();
            }
        }

        /// <summary>
        /// EXISTS, RECENT and EXPUNGE lines that arrive during LIST or LSUB are taken by
        /// TryHandleMailboxStatus. Otherwise "* LIST (\HasNoChildren) "/" INBOX" gives flags,
        /// delimiter and name as the third, fourth and fifth tokens, and the name goes through
        /// DecodeMailboxName.
        /// </summary>
        private void ParseListResponse() {
            if (TryHandleMailboxStatus()) return;
            ImapTokenizer tokenizer = new ImapTokenizer(base.b);
            tokenizer.i();
            tokenizer.i();
            string flags = tokenizer.i();
            string delimiter = tokenizer.i();
            string name = DecodeMailboxName(tokenizer.i());
            AddMailbox(name, delimiter, flags);
        }

        /// <summary>
        /// Parses "alias=target,alias2=target2" into the pair array. An empty value, or one without
        /// '=', clears the aliases. Each comma piece fills pair slot i; a piece with no '=' maps
        /// its name to an empty target, and a piece that splits into more than two parts leaves its
        /// slots null.
        /// </summary>
        private void SetCharsetAliases(string value) {
            if (!TextByteUtil.ca(value) && value.Contains("=")) {
                string[] pairs = (string[])TextByteUtil.g(value, ",", true, false);
                charsetAliases = new string[pairs.Length * 2];
                for (int i = 0; i < pairs.Length; i++) {
                    string[] pair = (string[])TextByteUtil.g(pairs[i], "=", true, false);
                    if (pair.Length == 2 || (pair.Length == 1 && !TextByteUtil.ca(pair[0]))) {
                        charsetAliases[i * 2] = pair[0];
                        charsetAliases[i * 2 + 1] = pair.Length == 2 ? pair[1] : "";
                    }
                }
            } else {
                charsetAliases = null;
            }
        }

        /// <summary>
        /// Rebuilds comma-separated alias=target text from the pair array, writing nothing for
        /// pairs whose alias TextByteUtil.ca rejects; returns empty when no pair is set.
        /// </summary>
        private string GetCharsetAliases() {
            if (charsetAliases == null || charsetAliases.Length < 2) return "";
            string result = "";
            for (int i = 0; i < charsetAliases.Length - 1; i += 2) {
                if (result.Length > 0) {
                    result = result + ",";
                }
                if (!TextByteUtil.ca(charsetAliases[i])) {
                    result = result + charsetAliases[i];
                    result = result + "=";
                    result = result + charsetAliases[i + 1];
                }
            }
            return result;
        }

        /// <summary>
        /// Message and part events are muted while the supplied text is parsed, and unmuted in
        /// finally even when parsing throws.
        /// </summary>
        private void ParseMessageInfoResponse(string response) {
            suppressMessageEvents = true;
            try {
                ParseFetchResponse(response);
            } finally {
                suppressMessageEvents = false;
            }
        }

        private string GetLastMessageInfoResponse() {
            return fV;
        }

        /// <summary>
        /// Returns the target of the first alias equal to charset by exact, case-sensitive string
        /// comparison, or charset itself when nothing matches or no aliases are set.
        /// </summary>
        private string ResolveCharsetAlias(string charset) {
            if (!(charsetAliases != null && charsetAliases.Length >= 2 && charset != null)) return charset;
            for (int i = 0; i < charsetAliases.Length - 1; i += 2) {
                if (charset == charsetAliases[i]) {
                    return charsetAliases[i + 1];
                }
            }
            return charset;
        }

        /// <summary>
        /// Reads an IMAP address structure (name, route, mailbox, host): the route is skipped and
        /// mailbox and host are joined with '@', so ("Ann" NIL "user" "host") gives name Ann and
        /// address user@host.
        /// </summary>
        private RpQ ParseAddress(string address) {
            ImapTokenizer tokenizer = new ImapTokenizer(address, true);
            string name = DecodeHeaderValue(tokenizer.i());
            tokenizer.i();
            string mailbox = tokenizer.i() + "@" + tokenizer.i();
            return new RpQ(name, mailbox, "", 0);
        }

        /// <summary>
        /// NIL and "()" both give an empty string. Otherwise each parenthesized address is rendered
        /// with RpQ.y and joined with ", " until the tokenizer returns an empty token.
        /// </summary>
        private string ParseAddressListString(string list) {
            list = NilToEmpty(list);
            if (!(list.Length > 0 && list != "()")) return "";
            ImapTokenizer tokenizer = new ImapTokenizer(list, true);
            string item = tokenizer.P(false);
            Riw result = new Riw(ParseAddress(item).y());
            while ((item = tokenizer.P(false)).Length > 0) {
                result.Fz(", ").Fz(ParseAddress(item).y());
            }
            return result.B();
        }

        /// <summary>
        /// Same walk as ParseAddressListString but keeps the RpQ objects, so ParseEnvelope can tag
        /// each with its recipient kind.
        /// </summary>
        private ObjectVector ParseAddressList(string list) {
            ObjectVector result = new ObjectVector();
            list = NilToEmpty(list);
            if (!(list.Length > 0 && list != "()")) return result;
            ImapTokenizer tokenizer = new ImapTokenizer(list, true);
            string item = tokenizer.P(false);
            result.u(ParseAddress(item));
            while ((item = tokenizer.P(false)).Length > 0) {
                result.u(ParseAddress(item));
            }
            return result;
        }

        /// <summary>
        /// Reads the ENVELOPE fields in their fixed order: date, subject, from, sender, reply-to,
        /// to, cc, bcc, in-reply-to, message-id. To, Cc and Bcc recipients are appended to
        /// settings.M with N(0), N(1) and N(2); ParseMessageInfo gives settings.M a new list before
        /// calling this, so recipients of an earlier message are not kept.
        /// </summary>
        private void ParseEnvelope(string envelope) {
            ImapTokenizer tokenizer = new ImapTokenizer(envelope, true);
            messageDate = NilToEmpty(tokenizer.i());
            gjt = DecodeHeaderValue(tokenizer.i());
            settings.jec = ParseAddressListString(tokenizer.P(false));
            c = ParseAddressListString(tokenizer.P(false));
            messageReplyTo = ParseAddressListString(tokenizer.P(false));
            ObjectVector to = ParseAddressList(tokenizer.P(false));
            for (int i = 0; i < to.v(); i++) {
                RpQ recipient = (RpQ)to.i(i);
                recipient.N(0);
                settings.M.Add(recipient);
            }
            ObjectVector cc = ParseAddressList(tokenizer.P(false));
            for (int i = 0; i < cc.v(); i++) {
                RpQ recipient = (RpQ)cc.i(i);
                recipient.N(1);
                settings.M.Add(recipient);
            }
            ObjectVector bcc = ParseAddressList(tokenizer.P(false));
            for (int i = 0; i < bcc.v(); i++) {
                RpQ recipient = (RpQ)bcc.i(i);
                recipient.N(2);
                settings.M.Add(recipient);
            }
            settings.R = NilToEmpty(tokenizer.i());
            envelopeMessageId = NilToEmpty(tokenizer.i());
        }

        private bool TryHandleMailboxStatus() {
            return TryHandleMailboxStatus("");
        }

        /// <summary>
        /// Takes untagged "* n EXISTS" and "* n RECENT" lines by updating the counts, accepts "* n
        /// EXPUNGE" without change, and accepts any keyword found in extraKeywords by substring
        /// search. A true result tells the caller to skip its own parsing; the search step passes
        /// "FETCH" so that unsolicited FETCH lines are not taken as search results.
        /// </summary>
        private bool TryHandleMailboxStatus(string extraKeywords) {
            ImapTokenizer tokenizer = new ImapTokenizer(base.b);
            tokenizer.i();
            string value = tokenizer.i();
            string keyword = tokenizer.i();
            if (TextByteUtil.Be(keyword, "EXISTS")) {
                Pa = ParseInt(value);
                return true;
            }
            if (TextByteUtil.Be(keyword, "RECENT")) {
                PY = ParseInt(value);
                return true;
            }
            if (TextByteUtil.Be(keyword, "EXPUNGE")) {
                return true;
            }
            // With extraKeywords non-empty, an empty third token also matches here, because
            // IndexOf of an empty string returns 0.
            if (!TextByteUtil.ca(extraKeywords) && extraKeywords.IndexOf(keyword) >= 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the part list and looks at the first token. A '(' means a multipart body: the
        /// content type becomes multipart/&lt;subtype&gt; and the children are parsed as parts 1,
        /// 2, 3 and so on, so ((text plain ...)(image png ...) mixed) gives multipart/mixed with
        /// parts 1 and 2. Otherwise a single-part body sets content type, charset, transfer
        /// encoding and size directly and adds no part entry.
        /// </summary>
        private void ParseBodyStructure(string structure) {
            ImapTokenizer tokenizer = new ImapTokenizer(structure, true);
            settings.F.Clear();
            string token = tokenizer.P(false);
            if (token.StartsWith("(")) {
                string subtype = ReadMultipartSubtype(structure);
                messageContentType = "multipart/" + subtype;
                int index = 1;
                while (token.StartsWith("(")) {
                    ParseBodyPart(token, "" + index++, subtype);
                    token = tokenizer.P(false);
                }
            } else {
                messageContentType = token + "/" + tokenizer.i();
                settings.e = FindParameter(tokenizer.i(), "CHARSET");
                tokenizer.i();
                tokenizer.i();
                contentEncoding = tokenizer.i();
                string size = tokenizer.i();
                long parsedSize;
                settings.k = parsedSize = ParseLong(size);
                messageSize = parsedSize;
            }
        }

        /// <summary>
        /// Recursive. A part that is itself multipart is not added; its children get ids with ".n"
        /// appended, so the second child of part 2 becomes 2.2. A leaf reads type, subtype,
        /// parameters, content id, description, encoding and size, then the extension fields, whose
        /// position depends on the type.
        /// </summary>
        private void ParseBodyPart(string part, string id, string multipartSubtype) {
            ImapTokenizer tokenizer = new ImapTokenizer(part, true);
            string token = tokenizer.P(false);
            if (token.StartsWith("(")) {
                string subtype = ReadMultipartSubtype(part);
                int index = 1;
                while (token.StartsWith("(")) {
                    string prefix = id.Length != 0 ? id + "." : id;
                    ParseBodyPart(token, prefix + index++, subtype);
                    token = tokenizer.P(false);
                }
                return;
            }
            string contentType = token.ToLower() + "/" + tokenizer.i().ToLower();
            string parameters = tokenizer.i();
            string contentId = NilToEmpty(tokenizer.i());
            tokenizer.i();
            string encoding = tokenizer.i();
            long size = ParseLong(tokenizer.i());
            string disposition = "";
            // message/rfc822 parts carry an envelope, a nested body structure and a line count
            // after the size, and the disposition follows the optional MD5. The part is added
            // before its nested structure is parsed.
            if (TextByteUtil.Be(contentType, "message/rfc822")) {
                tokenizer.i();
                string nested = tokenizer.P(false);
                tokenizer.i();
                if (tokenizer.D()) {
                    tokenizer.i();
                }
                if (tokenizer.D()) {
                    disposition = NilToEmpty(tokenizer.i());
                }
                AddMessagePart(id, size, contentType, "", encoding, parameters, multipartSubtype, contentId, disposition);
                if (nested.Length == 0) return;
                // The nested structure keeps the same id when it is multipart (second character
                // '('), otherwise it becomes id.1, so the body of a forwarded single-part message
                // in part 3 is 3.1.
                string nestedId = nested.Length <= 1 || nested[1] == '(' ? id : id + ".1";
                ParseBodyPart(nested, nestedId, "");
            } else {
                string parameterList = "";
                try {
                    // The parameters without their outer parentheses; if Sk throws, an empty list
                    // is used.
                    parameterList = TextByteUtil.Sk(parameters, 1, parameters.Length - 1);
                } catch (Exception) {
                }
                // text parts have a line count after the size, which is skipped before the MD5 and
                // disposition fields.
                if (contentType.StartsWith("text/")) {
                    tokenizer.i();
                }
                if (tokenizer.D()) {
                    tokenizer.i();
                }
                if (tokenizer.D()) {
                    disposition = NilToEmpty(tokenizer.i());
                }
                string filename = FindParameter(parameterList, "NAME");
                // The disposition filename is looked up when UseAttachmentNameParam is off, or
                // when NAME is empty and a disposition exists. The first pass tries FILENAME and
                // the second FILENAME*, whose charset'language'value form is decoded when header
                // decoding is on. A name found this way replaces the NAME value.
                if (!settings.lA || filename.Length == 0 && disposition.Length > 0) {
                    string dispositionName = "";
                    for (int pass = 0; pass < 2; pass++) {
                        bool extended = pass == 1;
                        ImapTokenizer dispositionTokens = new ImapTokenizer(disposition, true);
                        while (dispositionTokens.D() && dispositionName.Length == 0) {
                            dispositionName = FindParameter(dispositionTokens.i(), "FILENAME" + (extended ? "*" : ""));
                        }
                        if (dispositionName.Length > 0) {
                            if (extended && autoDecodeHeaders) {
                                dispositionName = DecodeExtendedParameter(dispositionName);
                            }
                            break;
                        }
                    }
                    if (dispositionName.Length > 0) {
                        filename = dispositionName;
                    }
                }
                AddMessagePart(id, size, contentType, filename, encoding, parameters, multipartSubtype, contentId, disposition);
            }
        }

        /// <summary>
        /// Splits an extended parameter value at its first and last apostrophes: the text before
        /// the first is the charset and the text after the last is the encoded value. With fewer
        /// than two apostrophes the whole value is decoded with an empty charset. The decoded bytes
        /// are turned into text with that charset, so utf-8''a%41 is decoded with charset utf-8.
        /// </summary>
        private string DecodeExtendedParameter(string value) {
            if (TextByteUtil.ca(value)) return value;
            int first = value.IndexOf("'");
            int last = value.LastIndexOf("'");
            string charset = "";
            if (!(first == last || first == -1 || last == -1)) {
                charset = TextByteUtil.Sk(value, 0, first);
                value = TextByteUtil.BI(value, last + 1);
            }
            if (TextByteUtil.ca(value)) return value;
            byte[] raw = TextByteUtil.BK(value, gfz.E());
            ByteArrayBuilder decoded = new ByteArrayBuilder();
            for (int i = 0; i < raw.Length; i++) {
                byte current = raw[i];
                // Byte 37 followed by at least two more bytes: those two bytes go to
                // TextByteUtil.Hs and the low eight bits of the result become one output byte;
                // every other byte is copied.
                if (current == 37 && i + 2 < raw.Length) {
                    decoded.r((byte)(TextByteUtil.Hs(gfz.B(raw, i + 1, 2)) & 255L));
                    i += 2;
                } else {
                    decoded.r(current);
                }
            }
            return TextByteUtil.BO(decoded.D(), charset);
        }

        private void ParseFetchResponse() {
            ParseFetchResponse(base.b);
        }

        /// <summary>
        /// Status lines are taken first. Otherwise the full text is kept in fV, the message number
        /// is the second token, and the parenthesized item list is parsed. During
        /// ActionFetchPartHeaders the items go to ParsePartMimeHeaders; otherwise ParseMessageInfo
        /// builds a message entry.
        /// </summary>
        private void ParseFetchResponse(string response) {
            if (TryHandleMailboxStatus()) return;
            fV = response;
            ImapTokenizer tokenizer = new ImapTokenizer(response);
            tokenizer.i();
            string id = tokenizer.i();
            tokenizer.i();
            ImapTokenizer items = new ImapTokenizer(tokenizer.P(false), true);
            if (Pn == ActionFetchPartHeaders) {
                ParsePartMimeHeaders(items);
            } else {
                // When the requested items include BODY but this reply has none, the line is
                // skipped, so replies carrying only, for example, FLAGS add no entry.
                if (fY.Contains("BODY") && !response.Contains("BODY")) return;
                ParseMessageInfo(id, items);
            }
        }

        /// <summary>
        /// Only with AutoDecodeParts on, and only for the item BODY[&lt;partId&gt;.MIME], are the
        /// headers scanned. Content-Transfer-Encoding goes to settings.d and a charset parameter of
        /// Content-Type to settings.j; a later matching header overwrites an earlier one.
        /// </summary>
        private void ParsePartMimeHeaders(ImapTokenizer items) {
            string item;
            while ((item = items.i()).Length > 0) {
                string value = items.P(false);
                if (settings.n && TextByteUtil.Be(item, "BODY[" + partId + ".MIME]")) {
                    RjM headers = new RjM(value);
                    for (int i = 0; i < headers.r(); i++) {
                        string name = headers.X(i);
                        if (TextByteUtil.Be(name, "Content-Transfer-Encoding")) {
                            settings.d = headers.S(i);
                        } else if (TextByteUtil.Be(name, "Content-Type")) {
                            ObjectVector parameters = (ObjectVector)RLw.E(headers.S(i));
                            for (int k = 0; k < parameters.v(); k++) {
                                RLw parameter = (RLw)parameters.i(k);
                                if (parameter.r("charset")) {
                                    settings.j = parameter.N();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the header list and stops at the first item whose name starts with BODY; its
        /// trimmed text is kept in fP and parsed into headers through ProcessHeaders.
        /// </summary>
        private void ParseMimeHeadersResponse() {
            settings.I.Clear();
            ImapTokenizer response = new ImapTokenizer(base.b);
            response.i();
            response.i();
            response.i();
            ImapTokenizer items = new ImapTokenizer(response.P(false), true);
            string item;
            while ((item = items.i()).Length > 0) {
                if (item.StartsWith("BODY")) {
                    string value = items.P(false);
                    fP = value.Trim();
                    ProcessHeaders(fP);
                    return;
                }
            }
        }

        /// <summary>
        /// Resets the per-message fields and gives settings.M a new list, so values from the
        /// previous FETCH line do not carry over, then fills them from the item pairs. A UID item
        /// replaces the sequence number as the message id. One info entry is added and the listener
        /// notified for each FETCH line.
        /// </summary>
        private void ParseMessageInfo(string id, ImapTokenizer items) {
            messageId = id;
            gjt = "";
            messageContentType = "";
            contentEncoding = "";
            settings.R = "";
            envelopeMessageId = "";
            imapMessageFlags = "";
            settings.jec = "";
            c = "";
            messageReplyTo = "";
            messageDate = "";
            messageInternalDate = "";
            settings.t = new ByteArrayBuilder();
            settings.U = "";
            gmailMessageId = "";
            settings.Y = "";
            this.M = "";
            settings.I.Clear();
            messageSize = 0L;
            settings.M = new ObjectVector();
            string item;
            while ((item = items.i()).Length > 0) {
                string value = items.P(false);
                if (TextByteUtil.Be(item, "UID")) {
                    messageId = value;
                } else if (TextByteUtil.Be(item, "FLAGS")) {
                    imapMessageFlags = NilToEmpty(value);
                } else if (TextByteUtil.Be(item, "INTERNALDATE")) {
                    messageInternalDate = NilToEmpty(value);
                } else if (TextByteUtil.Be(item, "RFC822.SIZE")) {
                    long size;
                    settings.k = size = ParseLong(value);
                    messageSize = size;
                } else if (TextByteUtil.Be(item, "ENVELOPE")) {
                    ParseEnvelope(value);
                } else if (TextByteUtil.Be(item, "BODY") || TextByteUtil.Be(item, "BODYSTRUCTURE")) {
                    ParseBodyStructure(value);
                } else if (TextByteUtil.Be(item, "X-GM-THRID")) {
                    settings.Y = NilToEmpty(value);
                } else if (TextByteUtil.Be(item, "X-GM-MSGID")) {
                    gmailMessageId = NilToEmpty(value);
                } else if (TextByteUtil.Be(item, "X-GM-LABELS")) {
                    this.M = DecodeMailboxName(NilToEmpty(value));
                }
            }
            AddMessageInfo(messageId, gjt, messageDate, settings.jec, imapMessageFlags, messageSize, gmailMessageId, settings.Y, this.M);
        }

        /// <summary>
        /// Item names are uppercased before comparison. UID replaces the message id, and any
        /// BODY... or RFC822... item is parsed as header text. The header list is cleared on each
        /// FETCH line, so with several messages only the headers of the last one remain.
        /// </summary>
        private void ParseHeadersResponse() {
            if (TryHandleMailboxStatus()) return;
            settings.I.Clear();
            ImapTokenizer tokenizer = new ImapTokenizer(base.b);
            tokenizer.i();
            tokenizer.i();
            tokenizer.i();
            tokenizer = new ImapTokenizer(tokenizer.P(false), true);
            string item;
            while ((item = tokenizer.i().ToUpper()).Length > 0) {
                string value = tokenizer.P(false);
                if (item == "UID") {
                    messageId = value;
                } else if (item.StartsWith("BODY") || item.StartsWith("RFC822")) {
                    ProcessHeaders(value.Trim());
                }
            }
        }

        /// <summary>
        /// Unfolds the header block with TextByteUtil.i, splits it at CRLF and gives each line to
        /// AddHeader as a name and value. With IncludeHeaders on and T() true, each line and a
        /// closing blank line are also written out with u and reported as transfer progress, the
        /// expected size being the text length plus 4.
        /// </summary>
        private void ProcessHeaders(string headers) {
            int position = 0;
            if (includeHeaders && T()) {
                gja[1].q = headers.Length + 4;
                ds(1);
            }
            string unfolded = TextByteUtil.i(headers);
            string[] lines = TextByteUtil.Bv(unfolded, "\r\n");
            for (int i = 0; i < lines.Length; i++) {
                if (includeHeaders && T()) {
                    try {
                        u(TextByteUtil.BK(lines[i], gfz.E()), ComponentCore.U);
                    } catch (CodedException e) {
                        dl(e);
                        B(e);
                    }
                    position += lines[i].Length + 2;
                    FireTransfer(1, position, lines[i] + "\r\n");
                }
                string name = "";
                string value = lines[i];
                // A line starting with whitespace, or one with no colon, keeps an empty name;
                // AddHeader then uses the entry from settings.I.g() instead of adding a new one.
                if (!char.IsWhiteSpace(lines[i][0])) {
                    int colon = lines[i].IndexOf(":");
                    if (colon > 0) {
                        name = TextByteUtil.Sk(value, 0, colon);
                        value = TextByteUtil.BI(value, colon + 1);
                    } else if (colon == 0 && ignoreEmptyHeaderFields) {
                        name = TextByteUtil.BI(value, colon + 1).Trim();
                        value = "";
                    }
                }
                string decoded = DecodeHeaderValue(value);
                // The third argument tells AddHeader whether decoding left the trimmed value
                // unchanged.
                AddHeader(name, decoded, decoded == value.Trim());
            }
            if (includeHeaders && T()) {
                try {
                    u(ComponentCore.gfr, ComponentCore.U);
                } catch (CodedException e) {
                    dl(e);
                    B(e);
                }
                position += 2;
                FireTransfer(1, position, "\r\n");
                dh(1);
            }
        }

        /// <summary>
        /// Code 1 is handled by TextByteUtil.P directly; any other code goes through
        /// mailboxNameCodec with vp set to that code. A CodedException from the codec returns
        /// ComponentCore.gfr instead. WriteMessageData passes 1 for base64 and 2 for
        /// quoted-printable.
        /// </summary>
        private byte[] DecodeContent(int encoding, string text) {
            if (encoding == 1) {
                return TextByteUtil.P(text);
            }
            mailboxNameCodec.O(false);
            mailboxNameCodec.X(gfz.S(text));
            mailboxNameCodec.vp(encoding);
            try {
                mailboxNameCodec.g();
            } catch (CodedException) {
                return ComponentCore.gfr;
            }
            return mailboxNameCodec.u();
        }

        /// <summary>
        /// Picks a transfer encoding only when AutoDecodeParts is on: for text fetches the body
        /// encoding, and only with AutoDecodeText also on; for part fetches the encoding from the
        /// part MIME headers. Quoted-printable and base64 are decoded; 7bit, 8bit and binary pass
        /// through unchanged. A CodedException during decoding is reported through B and dl and the
        /// line is not written.
        /// </summary>
        private void WriteMessageData(string text, int position) {
            byte[] data = null;
            bool appendLineBreak = true;
            try {
                string encoding = "";
                if (settings.n) {
                    if (Pn == ActionFetchText) {
                        if (autoDecodeText) {
                            encoding = contentEncoding;
                        }
                    } else {
                        encoding = settings.d;
                    }
                }
                if (encoding != null && encoding.Length > 0) {
                    if (TextByteUtil.Be(encoding, "quoted-printable")) {
                        data = DecodeContent(2, text);
                        // A quoted-printable line ending in '=' is a soft break, so no CRLF is
                        // added and the next line continues it; base64 lines never get a CRLF.
                        appendLineBreak = !text.EndsWith("=");
                    } else if (TextByteUtil.Be(encoding, "base64")) {
                        data = DecodeContent(1, text);
                        appendLineBreak = false;
                    } else if (!(TextByteUtil.Be(encoding, "7bit") || TextByteUtil.Be(encoding, "8bit") || TextByteUtil.Be(encoding, "binary"))) {
                        // YI reports the unknown name; if it returns, the line is then written
                        // undecoded.
                        YI(ErrorUnknownEncoding, "Unknown content encoding \"" + encoding + "\".");
                    }
                }
            } catch (CodedException e) {
                B(e);
                dl(e);
                return;
            }
            if (data == null) {
                data = gfz.S(text);
            }
            if (appendLineBreak) {
                byte[] withLineBreak = new byte[data.Length + 2];
                Array.Copy(data, 0, withLineBreak, 0, data.Length);
                Array.Copy(ComponentCore.U, 0, withLineBreak, data.Length, 2);
                data = withLineBreak;
                text = text + "\r\n";
            }
            // T() decides where the bytes go: through u to the output, or appended to settings.t
            // for GetMessageText and GetMessageBytes.
            if (T()) {
                try {
                    u(data, ComponentCore.gfr);
                } catch (CodedException e) {
                    dl(e);
                    B(e);
                }
            } else {
                settings.t.N(data);
            }
            FireTransfer(1, position, text);
        }

        /// <summary>
        /// Finds the body in a FETCH reply. With a trailing {n}, the body is an n-character literal
        /// read line by line below. Otherwise parentheses outside quotes are counted; when they
        /// balance, the token from ImapTokenizer.w is written alone, but only if a quote precedes
        /// it in the line, and the reply is ignored otherwise. When they do not balance, the whole
        /// line is written.
        /// </summary>
        private void ParseTextResponse() {
            if (TryHandleMailboxStatus()) return;
            int size = -1;
            int position = 0;
            if (base.b.EndsWith("}")) {
                size = int.Parse(TextByteUtil.Sk(base.b, base.b.LastIndexOf("{") + 1, base.b.Length - 1));
            } else {
                int depth = 0;
                bool quoted = false;
                for (int i = 0; i < base.b.Length; i++) {
                    char current = base.b[i];
                    if (current == '"') {
                        quoted = !quoted;
                    } else if (quoted && current == '\\') {
                        i++;
                    } else if (current == '(') {
                        depth++;
                    } else if (current == ')') {
                        depth--;
                    }
                }
                ImapTokenizer tokenizer = new ImapTokenizer(base.b);
                string rest = tokenizer.w();
                // Balanced parentheses mean the whole reply, body included, is on this one line.
                if (depth == 0) {
                    if (TextByteUtil.ca(rest)) return;
                    int index = base.b.LastIndexOf(rest);
                    if (index > 0 && base.b[index - 1] == '"') {
                        base.b = rest;
                    } else {
                        return;
                    }
                }
            }
            settings.t = new ByteArrayBuilder();
            // O(0L) resets the output file here only when headers are not written ahead of the
            // body; with IncludeHeaders, FetchMessageText and FetchMessagePart have already called
            // it.
            if (T() && !includeHeaders) {
                try {
                    if (localOutputFile.Length != 0) {
                        O(0L);
                    }
                } catch (CodedException e) {
                    dl(e);
                    B(e);
                }
            }
            // size stays -1 for a body found on the reply line itself.
            gja[1].q = size;
            ds(1);
            if (size < 0) {
                WriteMessageData(base.b, position);
            } else {
                // Each line adds its length plus 2 for the CRLF, and a line that would pass the
                // literal size is cut. For {10} with two 6-character lines, position becomes 8
                // after the first, and the second is cut to 2 characters.
                while (position < size) {
                    // bj here is the override, which for text and part fetches reads one line at a
                    // time without joining literals.
                    bj();
                    if (position + base.b.Length > size) {
                        base.b = TextByteUtil.Sk(base.b, 0, size - position);
                    }
                    position += base.b.Length + 2;
                    WriteMessageData(base.b, position);
                }
            }
            dh(1);
            // The charset recorded for GetMessageText comes from the body structure for text
            // fetches and from the part MIME headers for decoded part fetches; otherwise it is
            // cleared.
            if (Pn == ActionFetchText && settings.e.Length > 0) {
                settings.U = settings.e;
            } else if (settings.n && settings.j.Length > 0) {
                settings.U = settings.j;
            } else {
                settings.U = "";
            }
        }

        /// <summary>
        /// An ACL line holds the mailbox name and then identifier and rights pairs, and each pair
        /// raises FireMailboxACL: "* ACL INBOX user lrswi" raises one event.
        /// </summary>
        private void ParseAclResponse() {
            if (TryHandleMailboxStatus()) return;
            ImapTokenizer tokenizer = new ImapTokenizer(base.b);
            tokenizer.i();
            tokenizer.i();
            string mailbox = DecodeMailboxName(tokenizer.i());
            while (tokenizer.D()) {
                string identifier = tokenizer.i();
                string rights = tokenizer.i();
                FireMailboxACL(mailbox, identifier, rights);
            }
        }

        /// <summary>
        /// Logs and writes one SASL response line with CRLF, then logs base.b. With checkResult
        /// set, base.b must begin with the tag number Pu followed by " OK ", otherwise
        /// ErrorProtocol is thrown with the server text.
        /// </summary>
        private void SendAuthResponse(string response, bool checkResult) {
            YW(0, response);
            Q(response, "\r\n");
            YW(1, base.b);
            if (checkResult && !base.b.StartsWith(Pu + " OK ")) {
                throw new CodedException(ErrorProtocol, "IMAP protocol error. " + base.b + ".");
            }
        }

        /// <summary>
        /// Builds "&lt;tag&gt; &lt;command&gt; [arg1] [arg2] [{n}]", where Pu is incremented for
        /// each command to make the tag. With waiting on, the first reply is read before any
        /// literal is written. The loop then routes untagged '*' lines, returns on a '+'
        /// continuation only during Connect, returns on this tag's OK, and throws ErrorProtocol on
        /// any other line with this tag. Lines matching none of these are read past.
        /// </summary>
        private void SendCommand(string command, string argument1, string argument2, string literal, bool waitForResponse) {
            Riw line = new Riw();
            Pu = Pu + 1;
            string tag = TextByteUtil.HL(Pu);
            line.Fz(tag).Fz(' ');
            line.Fz(command);
            if (argument1 != null) {
                // An empty argument is sent as a quoted empty string so the command keeps its
                // argument count.
                line.Fz(" ").Fz(argument1.Length > 0 ? argument1 : "\"\"");
            }
            if (argument2 != null) {
                line.Fz(" ").Fz(argument2.Length > 0 ? argument2 : "\"\"");
            }
            if (literal != null) {
                // The {n} count is the byte length after gfz.S encoding, not the character count.
                int literalLength = gfz.S(literal).Length;
                line.Fz(" {").Fz(literalLength.ToString()).Fz("}");
            }
            string text = line.B();
            YW(0, text);
            J(text + "\r\n");
            if (waitForResponse) {
                bj();
            }
            // The literal is written after the server's first reply, followed by the CRLF bytes in
            // ComponentCore.U.
            if (literal != null) {
                YW(1, base.b);
                YW(0, literal);
                J(literal);
                v(ComponentCore.U);
            }
            while (waitForResponse) {
                YW(1, base.b);
                if (base.b.StartsWith("*")) {
                    // While PerformSort runs, a search keeps the raw SORT line in fb. Other
                    // actions turn "* SORT 3 1 2" into the message set "3,1,2", and any other
                    // untagged line empties the message set.
                    if (responseContext == ContextSort) {
                        if (Pn == ActionSearch) {
                            fb = base.b;
                        } else {
                            SetMessageSet(base.b.StartsWith("* SORT ") ? TextByteUtil.BI(base.b, 7).Replace(' ', ',') : "");
                        }
                    } else {
                        switch (Pn) {
                            case ActionNoop:
                            case ActionSelect:
                            case ActionExamine:
                            case ActionIdleCommand:
                                ParseSelectResponse();
                                break;
                            case ActionSearch:
                                // Once the search step starts sending FETCH for each hit, replies
                                // are parsed as message info. Before that, status lines and
                                // unsolicited FETCH lines are skipped, and any other untagged line
                                // is kept in fb as the search result.
                                if (responseContext == ContextSearchFetch) {
                                    ParseFetchResponse();
                                } else if (!TryHandleMailboxStatus("FETCH")) {
                                    fb = base.b;
                                }
                                break;
                            case ActionList:
                            case ActionListSubscribed:
                                ParseListResponse();
                                break;
                            case ActionFetchInfo:
                            case ActionFetchPartHeaders:
                                ParseFetchResponse();
                                break;
                            case ActionFetchHeaders:
                                ParseHeadersResponse();
                                break;
                            case ActionFetchText:
                            case ActionFetchPart:
                                ParseTextResponse();
                                break;
                            case ActionGetAcl:
                                ParseAclResponse();
                                break;
                            case ActionFetchMimeHeaders:
                                ParseMimeHeadersResponse();
                                break;
                            case ActionCapability:
                                capabilities = base.b;
                                break;
                        }
                    }
                } else if (base.b.StartsWith("+")) {
                    // A continuation ends the wait only during Connect, where the authentication
                    // branch then answers it from base.b; for other actions it is read past.
                    if (Pn == ActionConnect) return;
                } else if (base.b.StartsWith(tag)) {
                    // Only this command's tag ends the loop; lines with other tags fall through to
                    // the next read.
                    if (base.b.StartsWith(tag + " OK ")) return;
                    throw new CodedException(ErrorProtocol, "IMAP protocol error. " + base.b + ".");
                }
                bj();
            }
        }

        private void SendCommand(string command) {
            SendCommand(command, null, null, null);
        }

        private void SendCommand(string command, string argument) {
            SendCommand(command, argument, null, null);
        }

        private void SendCommand(string command, string argument1, string argument2) {
            SendCommand(command, argument1, argument2, null);
        }

        /// <summary>
        /// Each of these overloads waits for the tagged reply; only the IDLE and DONE calls in
        /// StartIdle and StopIdle pass false.
        /// </summary>
        private void SendCommand(string command, string argument1, string argument2, string literal) {
            SendCommand(command, argument1, argument2, literal, true);
        }

        /// <summary>
        /// mailboxSelected is set only after the server accepts SELECT or EXAMINE, and cleared when
        /// Connect opens a new connection.
        /// </summary>
        internal void CheckMailboxSelected() {
            if (!mailboxSelected) {
                throw new CodedException(ErrorNoMailboxSelected, "Please select a mailbox first.");
            }
        }

        /// <summary>
        /// With sort criteria set, PerformSort first replaces the message set with the sorted ids;
        /// the set must then be non-empty.
        /// </summary>
        private void CheckMessageSet() {
            PerformSort();
            if (messageSet.Length == 0) {
                throw new CodedException(ErrorInvalidArgument, "MessageSet cannot be empty for this Action.");
            }
        }

        /// <summary>
        /// Adds parentheses unless the value already starts with '(': "\Seen" becomes "(\Seen)".
        /// </summary>
        private string Parenthesize(string value) {
            if (value.StartsWith("(")) return value;
            return "(" + value + ")";
        }

        /// <summary>
        /// With AlwaysReturnUIDs on (settings.o) and no UID in the list, UID is added inside the
        /// closing parenthesis, so "(FLAGS ENVELOPE)" becomes "(FLAGS ENVELOPE UID)"; a list
        /// without a closing ')' gets " UID)" appended.
        /// </summary>
        private string GetFetchItems() {
            if (!settings.o) return fY;
            if (fY.IndexOf("UID") != -1) return fY;
            string items = fY;
            if (items.EndsWith(")")) {
                items = TextByteUtil.Sk(items, 0, items.Length - 1);
            }
            return items + " UID)";
        }

        public bool IsReady() {
            return Pn == 0;
        }

        /// <summary>
        /// Public entry point that accepts any action code; ActionNone calls be() instead of
        /// sending a command.
        /// </summary>
        public void DoAction(int action) {
            PerformAction(action);
        }

        internal override void bn() {
            hi = 3;
        }

        private void PerformAction(int action) {
            PerformAction(action, "");
        }

        /// <summary>
        /// Under the lock on A, throws ErrorBusy while another action runs; if the custom IDLE
        /// action is running, it writes DONE and returns without running the new action. It
        /// connects first when base.mI() is false, except for Connect and Disconnect themselves,
        /// then records the action in Pn. The switch sends the commands, and the finally block
        /// clears Pn and the context and calls bN.
        /// </summary>
        private void PerformAction(int action, string mimePartId) {
            // ActionNone skips the busy check, the connection test and the finally block entirely.
            if (action == ActionNone) {
                be();
                return;
            }
            lock (((ComponentCore)this).A) {
                if (!(Pn == 0 || action == ActionNone || Pn == ActionIdleCommand)) {
                    throw new CodedException(ErrorBusy, "Busy performing current action.");
                }
                if (Pn == ActionIdleCommand) {
                    J("DONE\r\n");
                    YW(0, "DONE");
                    return;
                }
                base.u();
                // The nested Connect runs as an action of its own; the lock can be re-entered by
                // the same thread, and its finally block has cleared Pn before this action is
                // recorded.
                if (!(base.mI() || action == ActionConnect || action == ActionDisconnect)) {
                    PerformAction(ActionConnect);
                }
                Pn = action;
                responseContext = 0;
            }
            try {
                string item;
                string fetchItems;
                switch (action) {
                    case ActionNoop:
                        SendCommand("NOOP");
                        break;
                    case ActionIdleCommand: {
                        // Saves the value of H(), calls de(0) while IDLE waits for its tagged
                        // reply, and afterwards restores both that value and the previous ggl
                        // thread; bN runs before sending.
                        int timeout = ((RdS)this).H();
                        de(0);
                        System.Threading.Thread previousThread = ggl as System.Threading.Thread;
                        bN();
                        try {
                            SendCommand("IDLE");
                        } finally {
                            de(timeout);
                            C(previousThread);
                        }
                        break;
                    }
                    case ActionConnect:
                        if (!base.mI()) {
                            YW(2, "Connecting to IMAP server.");
                            mailboxSelected = false;
                            v();
                            bool greetingRead = false;
                            // When br() gives 0 and the port is DefaultPort, mode 2 is used: the
                            // greeting is read first, an empty command is sent and its OK awaited,
                            // then mg() runs. Modes 0 and 1 call mg() first and read the greeting
                            // afterwards.
                            int sslStartMode = br();
                            if (sslStartMode == 0 && mK() == DefaultPort) {
                                sslStartMode = 2;
                            }
                            switch (sslStartMode) {
                                case 0:
                                case 1:
                                    mg();
                                    break;
                                case 2:
                                    bj();
                                    greetingRead = true;
                                    YW(1, base.b);
                                    SendCommand("");
                                    mg();
                                    break;
                            }
                            if (!greetingRead) {
                                bj();
                                YW(1, base.b);
                            }
                        }
                        // The authentication branch runs on every Connect action, including when
                        // the connection was already open and no greeting was read.
                        switch (base.A) {
                            case AuthUserPassword:
                                // User and password are formatted by ImapTokenizer.T before being
                                // sent as the two LOGIN arguments.
                                SendCommand("LOGIN", ImapTokenizer.T(fo, true), ImapTokenizer.T(password, false));
                                break;
                            case AuthCramMd5: {
                                SendCommand("AUTHENTICATE CRAM-MD5");
                                // The challenge is the text after the first space of the
                                // continuation line; it becomes bytes through TextByteUtil.HP, D
                                // combines it with user and password, and DecodeAsciiText turns
                                // the result into the line sent back.
                                string challenge = TextByteUtil.BI(base.b, base.b.IndexOf(" ") + 1);
                                string response = Asn1Codec.PemEncodingHelper.DecodeAsciiText(D(TextByteUtil.HP(challenge), fo, password));
                                SendAuthResponse(response, true);
                                break;
                            }
                            case AuthNtlm:
                                SendCommand("AUTHENTICATE NTLM");
                                // NTLM takes two rounds: the first message is sent without
                                // checking the reply, and the second is built from the
                                // continuation text from its first space onward, then must get the
                                // tagged OK.
                                SendAuthResponse(B("NTLM", fo, password, base.mV(), ""), false);
                                SendAuthResponse(B("NTLM", fo, password, base.mV(), TextByteUtil.BI(base.b, base.b.IndexOf(" "))), true);
                                break;
                            case AuthPlainCompat:
                            case AuthSaslPlain: {
                                SendCommand("AUTHENTICATE PLAIN");
                                // The PLAIN response is built from user, password and the
                                // authorization identity in settings.G.
                                SaslPlainMechanism plain = new SaslPlainMechanism();
                                plain.a(1);
                                SendAuthResponse(plain.cj(fo, password, settings.G), true);
                                break;
                            }
                            case AuthXOAuth2: {
                                SaslXOAuth2Mechanism oauth = new SaslXOAuth2Mechanism();
                                oauth.a(1);
                                // The XOAUTH2 token goes as the command argument. A '+ ' reply
                                // instead of OK carries an error detail, which is decoded,
                                // answered with an empty line, and thrown as ErrorProtocol.
                                SendCommand("AUTHENTICATE XOAUTH2", oauth.cj(fo, password, settings.G));
                                if (base.b.StartsWith("+ ")) {
                                    string detail = TextByteUtil.BI(base.b, 2);
                                    detail = detail.Trim();
                                    detail = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.P(detail));
                                    SendAuthResponse("\r\n", false);
                                    throw new CodedException(ErrorProtocol, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
                                }
                                break;
                            }
                            case AuthDigestMd5: {
                                // DIGEST-MD5 uses the service name imap/<host> and reads the
                                // challenge after the first space of the continuation. Its
                                // response is sent with CRLFs removed and without checking, then
                                // an empty line is sent and the tagged OK expected.
                                Rwv digest = new Rwv();
                                digest.a(1);
                                digest.P("imap/" + GetRemoteHost());
                                SendCommand("AUTHENTICATE DIGEST-MD5");
                                digest.a(TextByteUtil.BI(base.b, base.b.IndexOf(" ") + 1));
                                string response = digest.cj(fo, password, settings.G);
                                SendAuthResponse(response.Replace("\r\n", ""), false);
                                SendAuthResponse("", true);
                                break;
                            }
                            case AuthKerberos: {
                                SendCommand("AUTHENTICATE GSSAPI");
                                // When bO() gives no service principal, IMAP4/<remote host> is
                                // used.
                                string servicePrincipal = bO();
                                if (servicePrincipal == null || servicePrincipal.Length == 0) {
                                    servicePrincipal = "IMAP4/" + base.mV();
                                }
                                SendAuthResponse(B("Kerberos", fo, password, servicePrincipal, ""), false);
                                SendAuthResponse(a(TextByteUtil.BI(base.b, base.b.IndexOf(" ") + 1), fo), true);
                                break;
                            }
                        }
                        break;
                    case ActionDisconnect:
                        // Ft(false) runs only after LOGOUT gets its tagged OK; an error from
                        // LOGOUT skips it.
                        if (base.mI()) {
                            SendCommand("LOGOUT");
                            YW(2, "Forcing disconnection from IMAP server.");
                            Ft(false);
                        }
                        break;
                    case ActionSelect:
                        // Counts, flags and UIDVALIDITY are cleared before SELECT so the untagged
                        // replies refill them, and mailboxSelected is set only after the tagged
                        // OK.
                        settings.x = "";
                        Pa = PY = 0;
                        uidValidity = "";
                        SendCommand("SELECT", EncodeMailboxName(settings.l));
                        mailboxSelected = true;
                        break;
                    // EXAMINE clears the counts and flags but keeps the stored UIDVALIDITY value.
                    case ActionExamine:
                        settings.x = "";
                        Pa = PY = 0;
                        SendCommand("EXAMINE", EncodeMailboxName(settings.l));
                        mailboxSelected = true;
                        break;
                    case ActionCreateMailbox:
                        SendCommand("CREATE", EncodeMailboxName(settings.l));
                        break;
                    case ActionDeleteMailbox:
                        SendCommand("DELETE", EncodeMailboxName(settings.l));
                        break;
                    case ActionRenameMailbox:
                        SendCommand("RENAME", EncodeMailboxName(settings.l), EncodeMailboxName(newMailboxName));
                        break;
                    // Uses SORT when sort criteria are set, with the charset from bl() (UTF-8 when
                    // empty) and ALL when no criteria were given; otherwise it uses SEARCH. The
                    // untagged result line ends up in fb.
                    case ActionSearch: {
                        CheckMailboxSelected();
                        fb = "";
                        messageInfoList.Clear();
                        string command = "";
                        string criteria = fW;
                        if (sortCriteria.Length > 0) {
                            string charset = bl();
                            if (charset.Length == 0) {
                                charset = "UTF-8";
                            }
                            command = "SORT (" + sortCriteria + ") " + charset;
                            if (criteria.Length == 0) {
                                criteria = "ALL";
                            }
                        } else {
                            command = "SEARCH";
                            criteria = PrepareSearchCriteria(criteria);
                        }
                        // UID is prefixed when either UseUid or AlwaysReturnUIDs is on, so the
                        // returned ids are UIDs, and the follow-up fetches below use UID FETCH to
                        // match.
                        if (useUid || settings.o) {
                            command = "UID " + command;
                        }
                        SendCommand(command, criteria);
                        string id;
                        // With fetching off, the message fields are cleared and each id becomes a
                        // bare info entry with only the id filled in; messageId is emptied again
                        // at the end.
                        if (settings.q) {
                            this.M = "";
                            settings.Y = "";
                            gmailMessageId = "";
                            messageInternalDate = "";
                            messageDate = "";
                            messageReplyTo = "";
                            c = "";
                            settings.jec = "";
                            imapMessageFlags = "";
                            envelopeMessageId = "";
                            settings.R = "";
                            messageId = "";
                            contentEncoding = "";
                            messageContentType = "";
                            gjt = "";
                            SetMessageText("");
                            messageSize = 0L;
                            settings.I.Clear();
                            settings.M.Clear();
                            // fb holds a line such as "* SEARCH 4 9": the first two tokens are
                            // skipped and each remaining token is an id.
                            ImapTokenizer results = new ImapTokenizer(fb);
                            results.i();
                            results.i();
                            while ((id = results.i()).Length > 0) {
                                messageId = id;
                                AddMessageInfo(messageId, "", "", "", "", 0L, "", "", "");
                            }
                            messageId = "";
                        } else {
                            // responseContext changes to ContextSearchFetch before the FETCH
                            // commands, so their replies go to ParseFetchResponse instead of
                            // overwriting fb; one FETCH with the items in fY is sent per id.
                            ImapTokenizer results = new ImapTokenizer(fb);
                            results.i();
                            results.i();
                            responseContext = ContextSearchFetch;
                            string fetchCommand = useUid || settings.o ? "UID FETCH" : "FETCH";
                            while ((id = results.i()).Length > 0) {
                                SendCommand(fetchCommand, id, fY);
                            }
                        }
                        break;
                    }
                    // The message is the folded headers, a blank line and the body text, or the
                    // text alone when no headers are set, and it is sent as a literal after the
                    // mailbox name. Flags are parenthesized and the AppendToMailboxDateTime value
                    // follows them in quotes, so flag \Seen and a date D give (\Seen) "D".
                    case ActionAppend: {
                        CheckMailboxSelected();
                        string message = (settings.I.v() > 0 ? FormatHeaders(true) + "\r\n" : "") + GetMessageText();
                        string flags = null;
                        if (imapMessageFlags != null && imapMessageFlags.Length > 0) {
                            flags = Parenthesize(imapMessageFlags);
                        }
                        if (settings.z != null && settings.z.Length > 0) {
                            if (flags != null && flags.Length > 0) {
                                flags = flags + " ";
                            } else {
                                flags = "";
                            }
                            // Quotes are added only where the configured date-time lacks them.
                            if (!settings.z.StartsWith("\"")) {
                                flags = flags + "\"";
                            }
                            flags = flags + settings.z;
                            if (!settings.z.EndsWith("\"")) {
                                flags = flags + "\"";
                            }
                        }
                        SendCommand("APPEND", EncodeMailboxName(settings.l), flags, message);
                        break;
                    }
                    case ActionCopy:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(settings.l));
                        break;
                    // Copies the set and then marks the same set \Deleted; nothing is expunged
                    // here, so the originals stay until an expunge.
                    case ActionMove:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(settings.l));
                        SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        break;
                    case ActionMarkDeleted:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        break;
                    case ActionCheck:
                        CheckMailboxSelected();
                        SendCommand("CHECK");
                        break;
                    case ActionExpunge:
                        CheckMailboxSelected();
                        SendCommand("EXPUNGE");
                        break;
                    case ActionClose:
                        CheckMailboxSelected();
                        SendCommand("CLOSE");
                        break;
                    // Only LIST clears the stored mailbox list first; LSUB adds to whatever
                    // entries are there. The mailbox field is the pattern, with an empty reference
                    // name.
                    case ActionList:
                        settings.V.Clear();
                        SendCommand("LIST \"\"", EncodeMailboxName(settings.l));
                        break;
                    case ActionListSubscribed:
                        SendCommand("LSUB \"\"", EncodeMailboxName(settings.l));
                        break;
                    case ActionSubscribe:
                        SendCommand("SUBSCRIBE", EncodeMailboxName(settings.l));
                        break;
                    case ActionUnsubscribe:
                        SendCommand("UNSUBSCRIBE", EncodeMailboxName(settings.l));
                        break;
                    // The info list is cleared before the mailbox and message-set checks, so a
                    // failed check still leaves it empty.
                    case ActionFetchInfo:
                        messageInfoList.Clear();
                        CheckMailboxSelected();
                        CheckMessageSet();
                        fetchItems = GetFetchItems();
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, fetchItems);
                        break;
                    case ActionFetchHeaders:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        item = peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
                        if (settings.o) {
                            item = "(" + item + " UID)";
                        }
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, item);
                        break;
                    case ActionFetchText:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        // A byte range switches to BODY.PEEK[]<offset.count> over the whole
                        // message. StartByte counts from 1, so StartByte 101 and EndByte 200
                        // request <100.100>; with EndByte 0 the count sent is 0.
                        if (startByte > 0L || settings.p > 0L) {
                            item = string.Concat(new object[] {
                                "BODY.PEEK[]<",
                                startByte == 0L ? 0L : startByte - 1L,
                                ".",
                                settings.p > 0L ? settings.p - startByte + 1L : 0L,
                                ">"
                            });
                        } else {
                            item = peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
                        }
                        if (settings.o) {
                            item = "(" + item + " UID)";
                        }
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, item);
                        break;
                    case ActionFetchPartHeaders:
                        CheckMailboxSelected();
                        // A part id is required, and an EndByte below StartByte is rejected with
                        // the same error.
                        if (partId.Length == 0 || settings.p < startByte) {
                            throw new CodedException(ErrorInvalidArgument, "A valid PartId is required for this Action.");
                        }
                        item = "BODY[" + partId + ".MIME]";
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, item);
                        break;
                    case ActionFetchPart:
                        CheckMailboxSelected();
                        if (partId.Length == 0 || settings.p < startByte) {
                            throw new CodedException(ErrorInvalidArgument, "A valid PartId is required for this Action.");
                        }
                        // PeekMode adds .PEEK, and a byte range is appended with the same offset
                        // and count rules as the text fetch.
                        item = string.Concat(new string[] { "BODY", peekMode ? ".PEEK" : "", "[", partId, "]" });
                        if (startByte > 0L || settings.p > 0L) {
                            item = string.Concat(new object[] {
                                item,
                                "<",
                                startByte == 0L ? 0L : startByte - 1L,
                                ".",
                                settings.p > 0L ? settings.p - startByte + 1L : 0L,
                                ">"
                            });
                        }
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, item);
                        break;
                    case ActionSetFlags:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionSetFlags));
                        break;
                    case ActionAddFlags:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionAddFlags));
                        break;
                    case ActionDeleteFlags:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(ActionDeleteFlags));
                        break;
                    case ActionGetAcl:
                        SendCommand("GETACL", EncodeMailboxName(settings.l));
                        break;
                    case ActionDeleteAcl:
                        SendCommand("DELETEACL", EncodeMailboxName(settings.l), aclIdentifier);
                        break;
                    case ActionSetAcl:
                        // Identifier and rights are joined by a space into one argument.
                        SendCommand("SETACL", EncodeMailboxName(settings.l), aclIdentifier + " " + aclRights);
                        break;
                    case ActionFetchMimeHeaders:
                        CheckMailboxSelected();
                        CheckMessageSet();
                        fP = "";
                        // Uses the part id passed to PerformAction, not the PartId field.
                        item = "BODY[" + mimePartId + ".MIME]";
                        SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, item);
                        break;
                    case ActionCustom:
                        SendCommand(settings.A);
                        break;
                    case ActionCapability:
                        SendCommand("CAPABILITY");
                        break;
                }
            } finally {
                // Runs after every action, including a failed one, under the same lock as the busy
                // check, so a new action can start only after Pn is cleared here.
                lock (((ComponentCore)this).A) {
                    Pn = 0;
                    bN();
                    responseContext = 0;
                    // When gga is set, v(false, false) runs first if gga.T() is 201, its errors
                    // are ignored, and B() is then called on the component.
                    if (gga != null) {
                        if (gga.T() == 201) {
                            try {
                                v(false, false);
                            } catch (CodedException) {
                            }
                        }
                        ((ComponentCore)this).B();
                    }
                    // base.w() runs here for text and part fetches; FetchMessageText and
                    // FetchMessagePart also call it in their own finally blocks.
                    if (action == ActionFetchText || action == ActionFetchPart) {
                        base.w();
                    }
                }
            }
        }

        /// <summary>
        /// '+' adds and '-' removes, and SetFlags has no prefix. AddFlags with flags \Seen gives
        /// "+FLAGS (\Seen)"; with store data item X-GM-LABELS and value Work it gives "+X-GM-LABELS
        /// (Work)".
        /// </summary>
        private string BuildStoreArgument(int action) {
            string argument = "";
            if (action == ActionAddFlags) {
                argument = argument + "+";
            } else if (action == ActionDeleteFlags) {
                argument = argument + "-";
            }
            if (storeDataItem.Length == 0) {
                argument = argument + "FLAGS " + Parenthesize(imapMessageFlags);
            } else {
                argument = argument + storeDataItem + " " + Parenthesize(storeDataValue);
            }
            return argument;
        }

        /// <summary>
        /// The name is formatted by ImapTokenizer.T and then, with UTF7MailboxNames on, passed
        /// through the codec's nX; an IOException becomes a CodedException.
        /// </summary>
        private string EncodeMailboxName(string name) {
            name = ImapTokenizer.T(name, true);
            if (utf7MailboxNames) {
                try {
                    name = mailboxNameCodec.nX(name);
                } catch (System.IO.IOException e) {
                    throw new CodedException(e);
                }
            }
            return name;
        }

        /// <summary>
        /// Received names go through the codec's nu only when UTF7MailboxNames is on, so the option
        /// must match on both sides.
        /// </summary>
        private string DecodeMailboxName(string name) {
            if (utf7MailboxNames) {
                try {
                    name = mailboxNameCodec.nu(name);
                } catch (System.IO.IOException e) {
                    throw new CodedException(e);
                }
            }
            return name;
        }

        /// <summary>
        /// Does nothing without sort criteria. Sends "SORT (criteria) charset set", where the set
        /// is the message set, else the search criteria, else ALL. Under ContextSort, SendCommand
        /// replaces the message set with the sorted ids: criteria DATE, no charset and message set
        /// 1:5 send "SORT (DATE) UTF-8 1:5".
        /// </summary>
        private void PerformSort() {
            if (sortCriteria.Length <= 0) return;
            CheckMailboxSelected();
            fb = "";
            string criteria = (GetSortCriteria().StartsWith("(") ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")") ? "" : ")");
            string charset = bl().Length > 0 ? bl() : "UTF-8";
            string searchSet = GetMessageSet().Length > 0 ? messageSet : fW.Length > 0 ? fW : "ALL";
            responseContext = ContextSort;
            string command = useUid ? "UID SORT" : "SORT";
            SendCommand(command, string.Concat(new string[] { criteria, " ", charset, " ", searchSet }));
            responseContext = 0;
        }

        /// <summary>
        /// With fold set, each header goes through gfz.T with width 72, as used for APPEND;
        /// otherwise each is written as "Name: value" on one line. Every header ends with CRLF.
        /// </summary>
        internal string FormatHeaders(bool fold) {
            string result = "";
            for (int i = 0; i < settings.I.v(); i++) {
                RLj header = (RLj)settings.I.i(i);
                if (fold) {
                    result = result + gfz.T(header.T() + ": ", header.v(), 72) + "\r\n";
                } else {
                    result = string.Concat(new string[] { result, header.T(), ": ", header.v(), "\r\n" });
                }
            }
            return result;
        }

        /// <summary>
        /// Null, NIL and empty all give an empty string. With AutoDecodeHeaders on, the value goes
        /// through gfz.i and then RjM.Q; otherwise it is returned as is.
        /// </summary>
        private string DecodeHeaderValue(string value) {
            value = NilToEmpty(value);
            if (value.Length <= 0) return "";
            if (autoDecodeHeaders) {
                return RjM.Q(gfz.i(value));
            }
            return value;
        }

        public void SetMessageBytes(byte[] data) {
            SetMessageBytes(data, true);
        }

        /// <summary>
        /// With resetCharset false, the charset recorded by the last fetch is kept, so
        /// GetMessageText still decodes the new bytes with it.
        /// </summary>
        public void SetMessageBytes(byte[] data, bool resetCharset) {
            settings.t.J(data);
            if (resetCharset) {
                settings.U = "";
            }
        }

        public byte[] GetMessageBytes() {
            return settings.t.D();
        }

        /// <summary>
        /// While idling, text the base left in base.b goes to the listener, which can set stop[0].
        /// base.b is then cleared, and the finally block either ends IDLE through StopIdle or calls
        /// Fh(true) again, even when the listener throws.
        /// </summary>
        public override void Yk(byte[] data, bool last) {
            base.Yk(data, last);
            if (Pn == ActionIdling && base.b != null) {
                bool[] stop = new bool[1];
                try {
                    FireIdleInfo(base.b, stop);
                } finally {
                    base.b = null;
                    if (stop[0]) {
                        StopIdle();
                    } else {
                        Fh(true);
                    }
                }
            }
        }

        public void FireIdleInfo(string message, bool[] stop) {
            if (settings.b != null) {
                settings.b.tl(message, stop);
            }
        }

        /// <summary>
        /// Forwards description, code and message to the listener; the extra argument is not passed
        /// on.
        /// </summary>
        public override void lY(string description, int code, string message, string extra) {
            if (settings.b != null) {
                settings.b.IR(description, code, message);
            }
        }

        public override void ds(int direction) {
            if (settings.b != null) {
                settings.b.hz(direction);
            }
        }

        public override void dh(int direction) {
            if (settings.b != null) {
                settings.b.MA(direction);
            }
        }

        public void FireHeader(string name, string value) {
            if (settings.b != null) {
                settings.b.kV(name, value);
            }
        }

        /// <summary>
        /// When PR is not -1 it caps the stored headers: a named header is added only while fewer
        /// than PR are stored, and a line with an empty name is applied to settings.I.g() only
        /// while the count is at most PR. FireHeader runs for every line regardless of the cap.
        /// </summary>
        private void AddHeader(string name, string value, bool unchanged) {
            if (name.Length == 0 && !(PR != -1 && settings.I.v() > PR)) {
                ((RLj)settings.I.g()).r(value, unchanged);
            } else if (!(PR != -1 && settings.I.v() >= PR)) {
                settings.I.u(new RLj(name, value));
            }
            FireHeader(name, value);
        }

        /// <summary>
        /// Each log line first calls dc(0) and then goes to the listener's kz; in this class's
        /// calls 0 marks lines sent, 1 lines received and 2 status messages.
        /// </summary>
        public override void YW(int direction, string message) {
            dc(0);
            if (settings.b != null) {
                settings.b.kz(direction, message);
            }
        }

        public void FireMailboxACL(string mailbox, string identifier, string rights) {
            if (settings.b != null) {
                settings.b.IY(mailbox, identifier, rights);
            }
        }

        /// <summary>
        /// The listener hears about every mailbox, even when MailboxLimit keeps it out of the
        /// stored list.
        /// </summary>
        public void AddMailbox(string name, string delimiter, string flags) {
            if (settings.h == -1 || (settings.h > 0 && GetMailboxListCount() < settings.h)) {
                settings.V.u(new Rpw(name, delimiter, flags));
            }
            if (settings.b != null) {
                settings.b.Ik(name, delimiter, flags);
            }
        }

        /// <summary>
        /// Storage follows MessageInfoLimit, while the listener is told about each entry unless
        /// events are muted by ParseMessageInfoResponse; the listener call does not receive the
        /// Gmail fields.
        /// </summary>
        public void AddMessageInfo(string id, string subject, string date, string from, string flags, long size, string gmailId, string gmailThreadId, string labels) {
            if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageInfoCount() < messageInfoLimit)) {
                messageInfoList.u(new RpY(id, subject, date, from, flags, size, gmailId, gmailThreadId, labels));
            }
            if (settings.b != null && !suppressMessageEvents) {
                settings.b.U(id, subject, date, from, flags, size);
            }
        }

        /// <summary>
        /// Storage follows MessagePartLimit in settings.s, and the listener is told about each part
        /// unless events are muted.
        /// </summary>
        public void AddMessagePart(string id, long size, string contentType, string filename, string encoding, string parameters, string multipartMode, string contentId, string disposition) {
            if (settings.s == -1 || (settings.s > 0 && GetMessagePartCount() < settings.s)) {
                settings.F.u(new Rpa(id, size, contentType, filename, encoding, parameters, multipartMode, contentId, disposition));
            }
            if (settings.b != null && !suppressMessageEvents) {
                settings.b.x(id, size, contentType, filename, encoding, parameters, multipartMode, contentId, disposition);
            }
        }

        /// <summary>
        /// The progress argument passed to the listener comes from gja[direction].u applied to the
        /// byte count.
        /// </summary>
        public void FireTransfer(int direction, int bytesTransferred, string text) {
            if (settings.b != null) {
                settings.b.lF(direction, bytesTransferred, gja[direction].u(bytesTransferred), text);
            }
        }

        /// <summary>
        /// Null and the atom NIL, as TextByteUtil.Be compares it, both become an empty string.
        /// </summary>
        private string NilToEmpty(string value) {
            return value == null || TextByteUtil.Be(value, "NIL") ? "" : value;
        }
    }
}
