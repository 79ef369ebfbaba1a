/*
 * Implements an FTP and FTPS client. Settings live in fields and the shared state struct and can
 * be changed through typed accessors or the string-keyed dx handler. Most operations go through
 * PerformAction, which marks the component busy in ym, logs on first when needed and drives the
 * control connection with SendCommand and ReadReply. Transfers and listings use a second
 * connection held in state.D, which OpenDataConnection negotiates in passive (PASV/EPSV) or active
 * (PORT/EPRT) form; after each action that connection is drained and closed and any pending final
 * reply is read. Listing lines are parsed by u into name, size, time and directory flag and handed
 * to f, which stores them in dirEntries and raises them on listener. Events raised off the ggl
 * thread can be queued in eventQueue, which is created with the same lock object ComponentCore.A
 * as state.D, and the raising thread waits until the queue drains.
 */
namespace kwo170n {
    internal sealed class RLS : RdH {
        /// <summary>
        /// These are the building blocks of the listing patterns. Their text is repeated verbatim
        /// inside DatePattern, DateTimePattern and UnixListPattern, so editing a piece here does
        /// not change the composed patterns; both places must be edited together.
        /// </summary>
        private const string WhitespacePattern = "\\s+";
        private const string RestPattern = "(.*)";
        /// <summary>
        /// The captured first character is the entry type, 'd', 'l' or '-', followed by three rwx
        /// triplets. UnixListPattern keeps it as group 1, which u compares with "d".
        /// </summary>
        private const string PermissionsPattern = "([dl\\-])(?:(?:[r\\-][w\\-][x\\-]){3})";
        private const string DayPattern = "[ \\d]\\d";
        private const string MonthPattern = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";
        private const string ShortDayPattern = "\\d?\\d";
        private const string DayMonthPattern = "[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";
        private const string MonthDayPattern = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d";
        private const string OrdinalDayPattern = "\\d?\\d\\w\\s+[ \\d]\\d\\w";
        private const string DatePattern = "(?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))";
        private const string YearPattern = "(?:\\d\\d\\d\\d\\w?)";
        private const string TimePattern = "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)";
        /// <summary>
        /// Captures a whole date-time: a day-month, month-day or ordinal-day pair, then either a
        /// four-digit year (with one optional trailing word character) or a clock time with
        /// optional AM/PM.
        /// </summary>
        private const string DateTimePattern = "((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))";
        private const string LinkCountPattern = "\\d*";
        private const string OwnerGroupPattern = "(?:\\S+\\s+){0,2}\\S+";
        private const string SizePattern = "(\\d+)";
        /// <summary>
        /// Matches a Unix long-listing line. Group 1 is the type flag, group 2 the size, group 3
        /// the date-time and group 4 the rest as the name. The link count and one to three
        /// owner/group tokens are matched but not captured, so "-rw-r--r-- 1 u g 1024
        /// &lt;date-time&gt; readme.txt" yields size 1024 and name readme.txt.
        /// </summary>
        private const string UnixListPattern = "([dl\\-])(?:(?:[r\\-][w\\-][x\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)";
        private const string DosDateTimePattern = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)";
        private const string DosSizePattern = "(<DIR>|\\d+)";
        /// <summary>
        /// Matches a DOS-style listing line. Group 1 is a date in dd-dd-dd or dd-dd-dddd form plus
        /// a time with optional AM/PM, group 2 is the literal &lt;DIR&gt; or a size, and group 3 is
        /// the name.
        /// </summary>
        private const string DosListPattern = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)";
        /// <summary>
        /// Third fallback format: a nine-position flag field, each position a fixed letter or '-',
        /// then -TCP or -FTP, the letter A and two more tokens. Group 1 is the size, group 2 a
        /// month-day time and group 3 the name.
        /// </summary>
        private const string AltListPattern = "[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)";
        /// <summary>
        /// gvg through gvn hold 141 to 148. The codes raised in this class fall in that range: 141
        /// for protocol errors, 142 when preserving file times fails, 143 when busy, 145 and 146
        /// for a missing local or remote file, and 148 when an existing local file may not be
        /// overwritten.
        /// </summary>
        public const int gvg = 141;
        public const int gvh = 142;
        public const int gvi = 143;
        public const int gvj = 144;
        public const int gvk = 145;
        public const int gvl = 146;
        public const int gvm = 147;
        public const int gvn = 148;
        /// <summary>
        /// These action codes are stored in ym while an operation runs. ActionIdle (0) doubles as
        /// the not-busy value tested by nE and PerformAction. ActionReset never reaches ym because
        /// PerformAction returns right after reinitialising.
        /// </summary>
        private const int ActionIdle = 0;
        private const int ActionAbort = 1;
        private const int ActionLogon = 2;
        private const int ActionLogoff = 3;
        private const int ActionDownload = 4;
        private const int ActionUpload = 5;
        private const int ActionDeleteFile = 6;
        private const int ActionRenameFile = 7;
        private const int ActionListDirectory = 8;
        private const int ActionListDirectoryLong = 9;
        private const int ActionMakeDirectory = 10;
        private const int ActionRemoveDirectory = 11;
        private const int ActionAppend = 12;
        private const int ActionStoreUnique = 13;
        private const int ActionSetAscii = 14;
        private const int ActionSetBinary = 15;
        private const int ActionChangeDirectory = 16;
        private const int ActionCommand = 17;
        private const int ActionGetSize = 18;
        private const int ActionGetTime = 19;
        private const int ActionModeZ = 20;
        private const int ActionModeStream = 21;
        private const int ActionModeZLevel = 22;
        private const int ActionReserved = 23;
        private const int ActionReset = 24;
        public const int yU = 0;
        public const int yq = 1;
        public const int yt = 2;
        public const int yW = 0;
        public const int ya = 1;
        public const int yj = 2;
        public const int yo = 3;
        public const int yR = 4;
        public const int yL = 5;
        public const int yI = 6;
        public const int yG = 0;
        public const int yh = 1;
        /// <summary>
        /// Compared with br() in StartSession and OpenDataConnection. A value of 2 forces explicit
        /// AUTH negotiation, and 3 makes the data connection use YX(3), the same as the
        /// clear-data-channel option. A br() of 0 picks explicit negotiation only when the port is
        /// ye.
        /// </summary>
        private const int SslStartExplicit = 2;
        private const int SslStartNone = 3;
        internal const int ye = 21;
        internal const int yV = 990;
        /// <summary>
        /// When true, AUTH SSL is sent instead of AUTH TLS. StartSession then skips its
        /// HOST/login/PROT sequence, leaving the login to the logon action.
        /// </summary>
        private bool useAuthSsl;
        /// <summary>
        /// Checked at logoff: when it is set and hn is 3, mm() is called before the connection is
        /// dropped.
        /// </summary>
        private bool stopSslBeforeDisconnecting;
        private bool disconnectDataWhenSslComplete;
        private bool reuseSslSessionInData;
        internal int yB;
        /// <summary>
        /// Listing lines that Fwa.K matches against any entry are dropped by u before parsing. Both
        /// sides pass through the same Http2ConnectionState.T transform first.
        /// </summary>
        private string[] ignoreEntries;
        /// <summary>
        /// Three-digit reply codes that ReadReply must not turn into an exception. PerformAction
        /// resets the list to empty when every action ends, so the IgnorableErrors setting covers
        /// only the next operation.
        /// </summary>
        private string[] ignorableErrors;
        /// <summary>
        /// When true, Login keeps reading after USER past lines whose first character
        /// KeyDerivationComponent.d rejects, so banner continuation lines without a code prefix are
        /// skipped.
        /// </summary>
        private bool multilineBanner;
        private string user;
        private string account;
        private string remoteFile;
        private bool useEpsv;
        private bool useEprt;
        private bool connectDataFirst;
        private bool autoSelectDataIp;
        /// <summary>
        /// -1 stores every parsed entry, a positive value caps dirEntries at that count, and 0
        /// stores none. listener still receives each entry in all three cases (see f).
        /// </summary>
        private int maxDirEntries;
        /// <summary>
        /// Used by vw: when non-empty, the MDTM stamp is converted to local time and formatted with
        /// this pattern; when empty, the raw stamp is returned.
        /// </summary>
        private string fileTimeFormat;
        private string activeModeIp;
        /// <summary>
        /// Optional user-described listing parser. u tries it after the DirEntryPattern regex and
        /// before the built-in Unix, DOS and alternate patterns.
        /// </summary>
        private DirectoryListingParser dirEntryFormat;
        /// <summary>
        /// Regex group whose text, compared with base.yt, decides the directory flag for
        /// DirEntryPattern matches. -1 disables the check, just as -1 in ky, kk and kF disables
        /// size, time and name.
        /// </summary>
        private int dirFlagGroup;
        /// <summary>
        /// Third built-in matcher, tried only when the Unix and DOS matchers in state.c and state.u
        /// both fail.
        /// </summary>
        private Rjd altListRegex;
        /// <summary>
        /// Receives errors, log lines, connection, transfer and directory-entry callbacks. dp sets
        /// it only when the owner is a Rau; otherwise every callback that checks it is skipped.
        /// </summary>
        private Rau listener;
        private RLv eventQueue;
        /// <summary>
        /// When true, ds, cc, dh and f calls raised on a thread other than ggl are queued, and the
        /// raising thread waits for the queue to drain.
        /// </summary>
        private bool synchronizeDataEvents;
        /// <summary>
        /// Entries gathered by the listing actions. RXH.a is applied to it before each listing, on
        /// every directory change and after vb.
        /// </summary>
        private ObjectVector dirEntries;
        private bool useModeZ;
        private bool useMlsd;
        /// <summary>
        /// When true, listing lines that Fwa.K matches against "total" are skipped before any
        /// parsing.
        /// </summary>
        private bool checkTotalEntry;
        private int dataLocalPort;
        /// <summary>
        /// Shared settings struct read and written throughout this class. For example, state.D is
        /// the data connection object, state.h the start byte text, and state.r whether the last
        /// command's final reply has been consumed.
        /// </summary>
        private IssuerAndSerialNumberElement.R state;
        /// <summary>
        /// Assigns every default, attaches the owner through dp, then runs Initialize. Initialize
        /// creates eventQueue and the data connection and applies most of the same defaults again
        /// through ResetSettings. The Reset action runs only Initialize, so those defaults must
        /// stay in step with the ones here.
        /// </summary>
        public RLS(object owner, object lockObject) : base(owner, lockObject) {
            state.t = false;
            state.f = false;
            useAuthSsl = false;
            state.P = true;
            stopSslBeforeDisconnecting = false;
            disconnectDataWhenSslComplete = false;
            reuseSslSessionInData = true;
            state.W = true;
            base.e = "";
            state.D = null;
            ym = 0;
            yB = 0;
            state.h = "0";
            ignoreEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            state.V = false;
            user = "";
            state.Y = "";
            state.o = "";
            yz = 0;
            state.b = "";
            account = "";
            state.E = false;
            base.yk = "";
            remoteFile = "";
            base.ys = "";
            state.x = false;
            state.r = false;
            state.l = true;
            state.a = false;
            useEpsv = false;
            useEprt = false;
            connectDataFirst = false;
            state.I = false;
            autoSelectDataIp = true;
            base.yP = "";
            maxDirEntries = -1;
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";
            dirEntryFormat = null;
            state.j = null;
            state.K = "";
            ky = -1;
            kk = -1;
            kF = -1;
            dirFlagGroup = -1;
            base.yt = "";
            state.c = new Rjd(UnixListPattern, 5);
            state.u = new Rjd(DosListPattern, 5);
            altListRegex = new Rjd(AltListPattern, 5);
            listener = null;
            eventQueue = null;
            synchronizeDataEvents = true;
            dirEntries = new ObjectVector();
            state.n = true;
            state.s = false;
            useModeZ = false;
            kP = 7;
            useMlsd = false;
            state.M = false;
            checkTotalEntry = true;
            base.yW = "";
            base.ya = "";
            dataLocalPort = 0;
            this.dp(owner);
            Initialize();
        }
        /// <summary>
        /// Keeps the owner as listener when it is a Rau, then lets the base class record it as
        /// well.
        /// </summary>
        public override void dp(object owner) {
            if (owner is Rau) {
                listener = (Rau)owner;
            }
            base.dp(owner);
        }
        /// <summary>
        /// Runs at construction and again for ActionReset. It builds a new eventQueue and a new
        /// state.D, both bound to ComponentCore.A, then resets the connection-mode flags before
        /// ResetSettings. The closing D("") hands an empty string to Fk; ParseUrl then returns
        /// false because there is no scheme, so no URL pieces are applied.
        /// </summary>
        private void Initialize() {
            eventQueue = new RLv(this, ((ComponentCore)this).A);
            state.D = new RLH(this, ((ComponentCore)this).A);
            FP(ye);
            Fr(ComponentCore.U);
            WN(true);
            ym = 0;
            yB = 0;
            state.V = false;
            state.l = true;
            useAuthSsl = false;
            state.P = true;
            useEprt = false;
            useEpsv = false;
            connectDataFirst = false;
            autoSelectDataIp = true;
            state.I = false;
            state.E = false;
            state.x = false;
            ResetSettings();
            D("");
        }
        /// <summary>
        /// Disposes the data connection before the base cleanup. state.D is created in Initialize,
        /// so it is normally non-null here.
        /// </summary>
        public override void GV(bool disposing) {
            if (state.D != null) {
                state.D.Dispose();
            }
            base.GV(disposing);
        }
        /// <summary>
        /// Returns "" when TextByteUtil.ca accepts the input, otherwise runs it through
        /// GrowableByteBuffer m, v and i. ParseUrl applies it only after splitting, so the searches
        /// for '@', ':', '/' and ';' see the raw text.
        /// </summary>
        private string DecodeUrlPart(string value) {
            if (TextByteUtil.ca(value)) {
                return "";
            }
            GrowableByteBuffer decoder = new GrowableByteBuffer();
            decoder.m(value);
            decoder.v();
            return decoder.i();
        }
        private bool ParseUrl(string url) {
            bool secure = false;
            bool ipv6 = false;
            string userPart = "";
            string passwordPart = "";
            string hostPart = "";
            int port = ye;
            string pathPart = "";
            string filePart = "";
            string typePart = "";
            try {
                url = SE.V<string>(url, 489, 473);
                // The scheme decides the default port (ye or yV) and the secure flag later passed
                // to YD. An explicit :port further on overrides the port.
                if (Fwa.K<string, string>(url, "ftp://", '΅', 966)) {
                    url = TextByteUtil.BI(url, aR.h<string>("ftp://", 'Ƚ', 'ɘ'));
                    port = ye;
                } else if (Fwa.K<string, string>(url, "ftps://", 'æ', 165)) {
                    url = TextByteUtil.BI(url, aR.h<string>("ftps://", 'Ȑ', 'ɵ'));
                    secure = true;
                    port = yV;
                } else {
                    return false;
                }
                int index;
                // The credentials are everything before "@", split on ":". A value that splits
                // into more than two parts rejects the URL, and a missing password part leaves the
                // password empty.
                if (FRH.f<string, string>(url, "@", 56, 'g')) {
                    index = MelmeTro.OdataOps.DeleteTable.t<string, string>(url, "@", 615, 557);
                    string credentials = TextByteUtil.Sk(url, 0, index);
                    url = SE.V<string>(TextByteUtil.BI(url, index + 1), 806, 790);
                    string[] credentialParts = TextByteUtil.Bv(credentials, ":");
                    if (credentialParts.Length != 2 && credentialParts.Length != 1) {
                        return false;
                    }
                    userPart = credentialParts[0];
                    passwordPart = credentialParts.Length > 1 ? credentialParts[1] : "";
                }
                if (FRH.f<string, string>(url, "/", 160, 'ÿ')) {
                    index = MelmeTro.OdataOps.DeleteTable.t<string, string>(url, "/", 752, 698);
                    string hostAndPort = TextByteUtil.Sk(url, 0, index);
                    url = TextByteUtil.BI(url, index);
                    // The ':' found by Ekp.x counts as the port separator only when it lies after
                    // any ']'. So "[::1]:2121" gives port 2121, while the colons inside the
                    // brackets are ignored.
                    index = Ekp.x<string, string>(hostAndPort, ":", 937, 914);
                    int bracketIndex = Ekp.x<string, string>(hostAndPort, "]", 636, 583);
                    if (index > 0 && index > bracketIndex) {
                        string portText = TextByteUtil.BI(hostAndPort, index + 1);
                        hostAndPort = TextByteUtil.Sk(hostAndPort, 0, index);
                        port = aR.h<string>(portText, 'Ļ', 'ŝ');
                    }
                    hostAndPort = SE.V<string>(hostAndPort, 898, 946);
                    // A host in brackets is taken as an IPv6 literal: the brackets are removed and
                    // Wr(true) is applied later, so "[::1]" becomes "::1".
                    if (Fwa.K<string, string>(hostAndPort, "[", 'ͷ', 820) && FRC.F<string, string>(hostAndPort, "]", 986, 992)) {
                        hostPart = TextByteUtil.Sk(hostAndPort, 1, aR.h<string>(hostAndPort, 'ę', 'ż') - 1);
                        ipv6 = true;
                    } else {
                        hostPart = hostAndPort;
                    }
                }
                // An optional ";type=X" suffix is split off before the path is parsed. Text after
                // ';' that does not start with "type" followed by "=" rejects the URL, and
                // anything from a '+' in the value onward is dropped.
                if (FRH.f<string, string>(url, ";", 795, '\u0344')) {
                    index = Ekp.x<string, string>(url, ";", 968, 1011);
                    typePart = SE.V<string>(TextByteUtil.BI(url, index + 1), 710, 758);
                    url = SE.V<string>(TextByteUtil.Sk(url, 0, index), 186, 138);
                    if (!Fwa.K<string, string>(typePart, "type", '\u0095', 214)) {
                        return false;
                    }
                    typePart = SE.V<string>(TextByteUtil.BI(typePart, 4), 357, 341);
                    if (!Fwa.K<string, string>(typePart, "=", 'ʢ', 737)) {
                        return false;
                    }
                    typePart = SE.V<string>(TextByteUtil.BI(typePart, 1), 567, 519);
                    index = MelmeTro.OdataOps.DeleteTable.t<string, string>(typePart, "+", 1006, 932);
                    if (index >= 0) {
                        typePart = TextByteUtil.Sk(typePart, 0, index);
                    }
                    typePart = Http2ConnectionState.T<string>(typePart, 858, 'ͽ');
                }
                // Path and file are split at the "/" found by Ekp.x. Index 0 means a file directly
                // under the root, so "/file.txt" gives path "/" and file file.txt, while
                // "/pub/file.txt" gives path /pub.
                index = Ekp.x<string, string>(url, "/", 140, 183);
                if (index == 0) {
                    pathPart = "/";
                    filePart = TextByteUtil.BI(url, 1);
                } else {
                    pathPart = TextByteUtil.Sk(url, 0, index);
                    filePart = TextByteUtil.BI(url, index + 1);
                }
            } catch (System.Exception) {
                return false;
            }
            // Decoded values are applied only after the whole URL has parsed. wp, wl and wX store
            // user, password and remote file; wS stores the directory, throws when busy and issues
            // CWD at once if already connected.
            Wr(ipv6);
            YD(secure);
            this.wp(DecodeUrlPart(userPart));
            wl(DecodeUrlPart(passwordPart));
            this.Fk(DecodeUrlPart(hostPart));
            FP(port);
            this.wS(DecodeUrlPart(pathPart));
            this.wX(DecodeUrlPart(filePart));
            // Only the value "i" is acted on, switching to binary through wf(2); any other type
            // value is accepted but has no effect.
            if (typePart.Equals("i")) {
                wf(2);
            }
            return true;
        }
        /// <summary>
        /// Hands the raw string to Fk first, so a string that ParseUrl rejects for lacking a scheme
        /// still reaches Fk. A valid URL then overwrites the pieces.
        /// </summary>
        public void D(string url) {
            this.Fk(url);
            ParseUrl(url);
        }
        /// <summary>
        /// Enabling also writes GracefullyShutDownSSL=true into the component configuration. The
        /// logon action reads state.t to send CCC and call mm() after login.
        /// </summary>
        public void O(bool value) {
            state.t = value;
            if (value) {
                ((ComponentCore)this).m("GracefullyShutDownSSL=true");
            }
        }
        public bool O() {
            return state.t;
        }
        /// <summary>
        /// state.f asks for a clear data channel: logon sends PROT C instead of PROT P,
        /// StartSession skips PROT P, and OpenDataConnection gives the data connection YX(3).
        /// </summary>
        public void a(bool value) {
            state.f = value;
        }
        public bool g() {
            return state.f;
        }
        public void C(bool value) {
            useAuthSsl = value;
        }
        public bool u() {
            return useAuthSsl;
        }
        public bool X() {
            return disconnectDataWhenSslComplete;
        }
        public void T(bool value) {
            disconnectDataWhenSslComplete = value;
        }
        public bool w() {
            return reuseSslSessionInData;
        }
        public void S(bool value) {
            reuseSslSessionInData = value;
        }
        /// <summary>
        /// state.W is checked in OpenDataConnection: when the data connection reports bZ() and this
        /// is true, a passive host equal to mh() is replaced by mV().
        /// </summary>
        public bool Q() {
            return state.W;
        }
        public void X(bool value) {
            state.W = value;
        }
        /// <summary>
        /// Reset is refused while mI() holds; otherwise every setting is reinitialised.
        /// </summary>
        public override void bp() {
            PerformAction(ActionReset);
        }
        /// <summary>
        /// Abort is one of only two actions that PerformAction serves while another action is
        /// running.
        /// </summary>
        public void E() {
            PerformAction(ActionAbort);
        }
        public void vR() {
            PerformAction(ActionAppend);
        }
        /// <summary>
        /// This and the other path-taking helpers store the path as the remote file before running
        /// the action, replacing any earlier remote file.
        /// </summary>
        public void H(string remotePath) {
            this.wX(remotePath);
            PerformAction(ActionDeleteFile);
        }
        public void vv() {
            PerformAction(ActionDownload);
        }
        public override void bx() {
            be();
        }
        public void vn() {
            PerformAction(ActionListDirectory);
        }
        public void vp() {
            PerformAction(ActionListDirectoryLong);
        }
        public void vY() {
            PerformAction(ActionLogoff);
        }
        public void vd() {
            PerformAction(ActionLogon);
        }
        public void f(string remotePath) {
            this.wX(remotePath);
            PerformAction(ActionMakeDirectory);
        }
        public void v(string remotePath) {
            this.wX(remotePath);
            PerformAction(ActionRemoveDirectory);
        }
        /// <summary>
        /// The source name is the current remote file set with wX; base.ys carries the new name for
        /// RNTO.
        /// </summary>
        public void g(string newName) {
            base.ys = newName;
            PerformAction(ActionRenameFile);
        }
        public void vO() {
            PerformAction(ActionStoreUnique);
        }
        public void vF() {
            PerformAction(ActionUpload);
        }
        /// <summary>
        /// A non-null stream clears localOutputFile, so PerformAction uses the stream instead of
        /// opening a local file. A null stream leaves localOutputFile unchanged.
        /// </summary>
        public void K(StreamWrapperBase stream) {
            u(stream);
            if (stream != null) {
                localOutputFile = "";
            }
        }
        /// <summary>
        /// Wraps the bytes in RiB and routes them through K, so localOutputFile is cleared here
        /// too.
        /// </summary>
        public void wi(byte[] data) {
            K(new RiB(data));
        }
        public void ww(StreamWrapperBase stream) {
            B(stream);
            if (stream != null) {
                localOutputFile = "";
            }
        }
        /// <summary>
        /// Reads or writes one named setting. When setting.a() holds, the current value is returned
        /// as text; otherwise the new value from B(), yx(), C(), m() or yy() is stored and "" is
        /// returned. Names not handled here fall through to the base class.
        /// </summary>
        protected internal override string dx(RTZ setting) {
            // BlockConnectOnPASV and ConnectDIFirst are two names for one flag. With it set,
            // passive setup waits until the data connection is up before the transfer command is
            // sent.
            if (setting.y("BlockConnectOnPASV") || setting.y("ConnectDIFirst")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", GetConnectDataFirst(), 'ǔ', 'ƫ');
                }
                SetConnectDataFirst(setting.B());
            } else if (setting.y("MultilineBanner")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", multilineBanner, 'Ȼ', 'Ʉ');
                }
                multilineBanner = setting.B();
            } else if (setting.y("FTPProxyType")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", yz, 'ɭ', 'Ȓ');
                }
                // A value of 1 makes Login send a second USER/PASS pair with the FTPProxyUser and
                // FTPProxyPassword values after the main login.
                yz = setting.yx();
            } else if (setting.y("FTPProxyUser")) {
                if (setting.a()) {
                    return state.Y;
                }
                state.Y = setting.m();
            } else if (setting.y("FTPProxyPassword")) {
                if (setting.a()) {
                    return state.o;
                }
                state.o = setting.m();
            } else if (setting.y("PortRange")) {
                // The port range is kept on the data connection object rather than in a field
                // here.
                if (setting.a()) {
                    return TwoPartConcatProxy.B<string, string>("", state.D.L(), 'ϟ', 975);
                }
                state.D.u(setting.m());
            } else if (setting.y("UseRemoteHostAddressForPassive")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.I, '*', 'U');
                }
                state.I = setting.B();
            } else if (setting.y("ActiveModePORTAddress")) {
                if (setting.a()) {
                    return TwoPartConcatProxy.B<string, string>("", base.yP, 'ǋ', 475);
                }
                base.yP = setting.C();
            } else if (setting.y("MaxDirEntries")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", maxDirEntries, 'ĭ', 'Œ');
                }
                maxDirEntries = setting.yx();
            } else if (setting.y("UseClearChannel") || setting.y("UseClearCommandChannel")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", this.O(), 'Ί', 'ϵ');
                }
                this.O(setting.B());
            } else if (setting.y("UseClearDataChannel")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", this.g(), 'ȥ', 'ɚ');
                }
                this.a(setting.B());
            } else if (setting.y("IgnorableErrors")) {
                if (setting.a()) {
                    return TextByteUtil.Bz(ignorableErrors, ",");
                }
                ignorableErrors = TextByteUtil.Bv(setting.C(), ",");
            } else if (setting.y("IgnoreDISSLHandshakeErrors")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", false, '¹', 'Æ');
                }
            } else if (setting.y("StopSSLBeforeDisconnecting")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", stopSslBeforeDisconnecting, 'd', '\u001B');
                }
                stopSslBeforeDisconnecting = setting.B();
            } else if (setting.y("")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", u(), 'ğ', 'Š');
                }
                this.C(setting.B());
            } else if (setting.y("DisconnectDIWhenSSLComplete")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", X(), '˼', 'ʃ');
                }
                this.T(setting.B());
            } else if (setting.y("ReuseSSLSessionInDI")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", w(), '\u001A', 'e');
                }
                S(setting.B());
            } else if (setting.y("ReusePISSLSessionInDI")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", this.Q(), 'ʪ', '˕');
                }
                X(setting.B());
            } else if (setting.y("UseProtWhenImplicit")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.P, 'ͮ', '̑');
                }
                state.P = setting.B();
            } else if (setting.y("UseEPSV")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", useEpsv, '\u0380', 'Ͽ');
                }
                useEpsv = setting.B();
            } else if (setting.y("UseEPRT")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", useEprt, 'j', '\u0015');
                }
                useEprt = setting.B();
            } else if (setting.y("SingleLineCommandResponse")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.x, 'v', '\t');
                }
                state.x = setting.B();
            } else if (setting.y("DirEntryFormat")) {
                if (setting.a()) {
                    return dirEntryFormat != null ? dirEntryFormat.f() : "";
                }
                // Each write builds a fresh DirectoryListingParser from the text. Reading returns
                // that parser's f(), or "" when none is set.
                dirEntryFormat = new DirectoryListingParser(setting.C());
            } else if (setting.y("DirEntryPattern")) {
                if (setting.a()) {
                    return this.vM();
                }
                // wa parses the value in the layout "name,size,time,dirgroup[=value]|regex".
                this.wa(setting.C());
            } else if (setting.y("IgnoreEntries")) {
                if (setting.a()) {
                    return TextByteUtil.Bz(ignoreEntries, ",");
                }
                ignoreEntries = TextByteUtil.g(setting.C(), ",", true, false);
            } else if (setting.y("CheckTotalEntry")) {
                if (setting.a()) {
                    return checkTotalEntry ? "True" : "False";
                }
                checkTotalEntry = setting.B();
            } else if (setting.y("SynchronizeDIEvents")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", synchronizeDataEvents, 'ô', '\u008B');
                }
                synchronizeDataEvents = setting.B();
            } else if (setting.y("CalculatePercentDone")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", vt(), '\n', 'u');
                }
                wD(setting.B());
            } else if (setting.y("PreserveFileTime")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", this.vg(), 'Ⱥ', 'Ʌ');
                }
                wU(setting.B());
            } else if (setting.y("FileTimeFormat")) {
                if (setting.a()) {
                    return fileTimeFormat;
                }
                fileTimeFormat = setting.C();
            } else if (setting.y("UseModeZ")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", nv(), 'ˎ', 'ʱ');
                }
                we(setting.B());
            } else if (setting.y("ModeZCompressionLevel")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", nO(), '\r', 'r');
                }
                wq(setting.yx());
            } else if (setting.y("DILinger")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.gj(), 'Ʌ', 'Ⱥ');
                }
                state.D.Fv(setting.B());
            } else if (setting.y("DILingerTime")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.gU(), '5', 'J');
                }
                state.D.FC(setting.yx());
            } else if (setting.y("DIMaxLineLength")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.gg(), 'Ϥ', 'Λ');
                }
                state.D.FG(setting.yx());
            } else if (setting.y("RealTimeUpload")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.E(), 'ă', 'ż');
                }
                state.D.u(setting.B());
            } else if (setting.y("RealTimeUploadAgeLimit")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.r(), 'ɰ', 'ȏ');
                }
                state.D.a(setting.yx());
            } else if (setting.y("MaxTransferRate")) {
                if (setting.a()) {
                    return ConcatProxy.K<object, object>("", state.D.gh(), 'ͷ', '̈');
                }
                state.D.je(setting.yy());
            } else if (setting.y("AppendToLocalFile")) {
                if (setting.a()) {
                    return state.a ? "True" : "False";
                }
                state.a = setting.B();
            } else if (setting.y("UseMLSD")) {
                if (setting.a()) {
                    return useMlsd ? "True" : "False";
                }
                useMlsd = setting.B();
            } else if (setting.y("UseMLST")) {
                if (setting.a()) {
                    return state.M ? "True" : "False";
                }
                state.M = setting.B();
            } else if (setting.y("ActiveModeIP")) {
                if (setting.a()) {
                    return TwoPartConcatProxy.B<string, string>("", activeModeIp, 'ʍ', 669);
                }
                activeModeIp = setting.C();
            } else if (setting.y("DILocalPort")) {
                if (setting.a()) {
                    return string.Concat("", dataLocalPort);
                }
                dataLocalPort = setting.yx();
            } else if (setting.y("VirtualHostName")) {
                if (setting.a()) {
                    return base.ya;
                }
                base.ya = setting.C();
            } else if (setting.y("AutoSelectDataIP")) {
                if (setting.a()) {
                    return autoSelectDataIp ? "True" : "False";
                }
                autoSelectDataIp = setting.B();
            } else {
                return base.dx(setting);
            }
            return "";
        }
        /// <summary>
        /// After T, a non-empty localOutputFile clears base.t, so a file path takes precedence over
        /// an earlier upload stream.
        /// </summary>
        public void wj(string localFile) {
            this.T(localFile);
            if (aR.h<string>(localOutputFile, 'ʵ', 'ː') != 0) {
                base.t = null;
            }
        }
        public bool vt() {
            return state.n;
        }
        public void wD(bool value) {
            state.n = value;
        }
        public bool vg() {
            return state.s;
        }
        public void wU(bool value) {
            state.s = value;
        }
        private bool GetConnectDataFirst() {
            return connectDataFirst;
        }
        private void SetConnectDataFirst(bool value) {
            connectDataFirst = value;
        }
        /// <summary>
        /// Forwards the value to the data connection and then to the base class while holding the
        /// shared lock. dq and dG do the same but call the base first and do not check state.D for
        /// null.
        /// </summary>
        public override void de(int value) {
            object syncRoot;
            Yd.w<object>(syncRoot = ((ComponentCore)this).A, 140, 187);
            try {
                if (state.D != null) {
                    state.D.de(value);
                }
                base.de(value);
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 258, 'Ŷ');
            }
        }
        public override void dq(int value) {
            object syncRoot;
            Yd.w<object>(syncRoot = ((ComponentCore)this).A, 373, 322);
            try {
                base.dq(value);
                state.D.dq(value);
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 529, 'ɥ');
            }
        }
        public override void dG(int value) {
            object syncRoot;
            Yd.w<object>(syncRoot = ((ComponentCore)this).A, 122, 77);
            try {
                base.dG(value);
                state.D.dG(value);
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 951, 'σ');
            }
        }
        /// <summary>
        /// Restores every user-facing default, including fresh Unix, DOS and alternate matchers and
        /// a new entry list. It does not touch state.V, useEpsv, useEprt, yB or ym; Initialize
        /// resets those itself.
        /// </summary>
        private void ResetSettings() {
            remoteFile = "";
            base.yk = "";
            localOutputFile = "";
            account = "";
            state.b = "";
            user = "";
            state.n = true;
            state.s = false;
            state.t = false;
            state.f = false;
            stopSslBeforeDisconnecting = false;
            disconnectDataWhenSslComplete = false;
            reuseSslSessionInData = true;
            state.W = true;
            base.e = "";
            state.h = "0";
            ignoreEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            state.Y = "";
            state.o = "";
            yz = 0;
            base.ys = "";
            state.r = false;
            state.a = false;
            base.yP = "";
            maxDirEntries = -1;
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";
            dirEntryFormat = null;
            state.j = null;
            state.K = "";
            ky = -1;
            kk = -1;
            kF = -1;
            dirFlagGroup = -1;
            base.yt = "";
            state.c = new Rjd(UnixListPattern, 5);
            state.u = new Rjd(DosListPattern, 5);
            altListRegex = new Rjd(AltListPattern, 5);
            synchronizeDataEvents = true;
            dirEntries = new ObjectVector();
            useModeZ = false;
            kP = 7;
            useMlsd = false;
            state.M = false;
            checkTotalEntry = true;
            base.yW = "";
            base.ya = "";
            dataLocalPort = 0;
        }
        public void wb(bool value) {
            state.l = value;
        }
        public bool vI() {
            return state.l;
        }
        public string vM() {
            return state.K;
        }
        /// <summary>
        /// Parses "name,size,time,dirgroup[=value]|regex". The four comma fields before the first
        /// "|" are regex group numbers for kF, ky, kk and dirFlagGroup, the optional "=value" is
        /// the text that marks a directory, and everything after "|" becomes the Rjd in state.j. So
        /// "4,2,3,1=d|..." takes the name from group 4, size from 2, time from 3, and marks a
        /// directory when group 1 equals "d". Null or empty clears only the regex and keeps the old
        /// group numbers.
        /// </summary>
        public void wa(string pattern) {
            if (pattern == null || aR.h<string>(pattern, 'ɸ', 'ȝ') == 0) {
                state.j = null;
            } else {
                int separator = MelmeTro.OdataOps.DeleteTable.t<string, string>(pattern, "|", 971, 897);
                string[] groups = TextByteUtil.SR(TextByteUtil.Sk(pattern, 0, separator), ",", true);
                kF = aR.h<string>(groups[0], 'ˢ', 'ʄ');
                ky = aR.h<string>(groups[1], 'ό', 'Ϊ');
                kk = aR.h<string>(groups[2], 'ǜ', 'ƺ');
                string[] dirGroup = TextByteUtil.SR(groups[3], "=", true);
                dirFlagGroup = aR.h<string>(dirGroup[0], '¤', 'Â');
                base.yt = "";
                // Without an "=value" part, base.yt stays "", so only a group that captured empty
                // text marks a directory.
                if (dirGroup.Length > 1) {
                    base.yt = dirGroup[1];
                }
                state.j = new Rjd(TextByteUtil.BI(pattern, separator + 1), 5);
            }
            state.K = pattern;
        }
        /// <summary>
        /// Checks a remote path by listing it. The path temporarily replaces the remote file, and
        /// the previous value is restored even when vb fails.
        /// </summary>
        public bool wC(string remotePath) {
            string previousRemoteFile = this.vk();
            this.wX(remotePath);
            try {
                return vb();
            } finally {
                this.wX(previousRemoteFile);
            }
        }
        /// <summary>
        /// Logs on if needed, runs the short listing on the current remote file and reports whether
        /// dirEntries.v() is positive; any exception gives false. The entry cap is lifted during
        /// the check so a MaxDirEntries of 0 cannot hide entries, and dirEntries is reset with
        /// RXH.a afterwards.
        /// </summary>
        public bool vb() {
            if (!mI()) {
                this.vd();
            }
            int previousMaxDirEntries = maxDirEntries;
            maxDirEntries = -1;
            try {
                tK();
                this.vn();
                return dirEntries.v() > 0;
            } catch (System.Exception) {
                return false;
            } finally {
                dl(null);
                RXH.a<System.Collections.ArrayList>(dirEntries, 695, 715);
                maxDirEntries = previousMaxDirEntries;
            }
        }
        private void SendCommand(string command) {
            SendCommand(command, null, false, true);
        }
        private void SendCommand(string command, string argument) {
            SendCommand(command, argument, false, true);
        }
        private void SendCommand(string command, string argument, bool acceptPreliminary) {
            SendCommand(command, argument, acceptPreliminary, true);
        }
        /// <summary>
        /// Builds "COMMAND argument" and logs it at level 0, masking the PASS argument. It then
        /// sets state.r to false to mark the reply as pending, sends the line with CRLF and reads
        /// the reply when readReply is set. Callers that pass false (USER in Login, ABOR) must read
        /// the reply themselves; otherwise PerformAction reads it at the end.
        /// </summary>
        private void SendCommand(string command, string argument, bool acceptPreliminary, bool readReply) {
            string line = command;
            // CR and LF are removed from the argument so a value such as a file name cannot end
            // the command line and start a second command.
            if (argument != null) {
                argument = argument.Replace("\r", "").Replace("\n", "");
            }
            // A null or empty argument sends the bare verb, so SendCommand("CWD", "") puts only
            // CWD on the line.
            if (argument != null && aR.h<string>(argument, 'ʱ', '˔') > 0) {
                line = RvB.J<string, string, string>(line, " ", argument, 'ό', 1018);
            }
            YW(0, command == "PASS" && line != command ? "PASS ********" : line);
            state.r = false;
            J(TwoPartConcatProxy.B<string, string>(line, "\r\n", '\u007F', 111));
            if (readReply) {
                ReadReply(acceptPreliminary);
            }
        }
        protected internal override string ce(byte[] buffer, int offset, int count) {
            return (string)gfz.B(buffer, offset, count);
        }
        private void ReadReply(bool acceptPreliminary) {
            ReadReply(acceptPreliminary, true);
        }
        /// <summary>
        /// Reads lines until it has a final reply. Blank lines are skipped. A line whose fourth
        /// character is '-' opens a multi-line reply, and inner lines go to base.yW until the
        /// closing line. The first digit of the final line decides the outcome: 1 keeps reading
        /// unless acceptPreliminary is set, 2 and 3 finish, 4 and 5 close the data connection and
        /// raise code 141 unless ignored, and any other digit raises an unexpected-response error.
        /// </summary>
        private void ReadReply(bool acceptPreliminary, bool throwOnError) {
            // Holds the three-digit code of an open multi-line reply followed by a space; a '\0'
            // in the first slot means none is open. For "230-Hello" the slots become '2','3','0','
            // '.
            char[] multilineCode = new char[5];
            bool done = false;
            CodedException error = null;
            while (!done) {
                // bj() fills base.b with the next line, and each line is logged at level 1.
                do {
                    bj();
                    YW(1, base.b);
                } while (aR.h<string>(base.b, 'ɉ', 'Ȭ') == 0);
                if (multilineCode[0] == '\0') {
                    if (aR.h<string>(base.b, 'Ƃ', 'ǧ') > 3 && RBg.m<string>(base.b, 3, '͠', 'ͬ') == '-') {
                        multilineCode[0] = RBg.m<string>(base.b, 0, 'Ɲ', 'Ƒ');
                        multilineCode[1] = RBg.m<string>(base.b, 1, '̭', '̡');
                        multilineCode[2] = RBg.m<string>(base.b, 2, 'ʈ', 'ʄ');
                        multilineCode[3] = ' ';
                        multilineCode[4] = '\0';
                        // yW is emptied at the start of each multi-line reply, so afterwards it
                        // holds only the inner lines of the last one, each followed by CRLF. The
                        // MLST handling in PerformAction depends on this.
                        base.yW = "";
                        continue;
                    }
                } else {
                    // The closing line must repeat the opening code followed by a space, or RBg.m
                    // must give '\0' at position 3. So "230 Done" closes "230-Hello", while
                    // "230-more" or plain text is appended to yW and reading continues.
                    bool isLastLine = multilineCode[0] == RBg.m<string>(base.b, 0, '¬', '\u00A0') && multilineCode[1] == RBg.m<string>(base.b, 1, 'Ι', 'Ε') && multilineCode[2] == RBg.m<string>(base.b, 2, 'ͬ', '͠') && (RBg.m<string>(base.b, 3, 'ɟ', 'ɓ') == '\0' || multilineCode[3] == RBg.m<string>(base.b, 3, 'Ɗ', 'Ɔ'));
                    if (!isLastLine) {
                        base.yW = RvB.J<string, string, string>(base.yW, base.b, "\r\n", 'ς', 1012);
                        continue;
                    }
                    multilineCode[0] = '\0';
                }
                switch (RBg.m<string>(base.b, 0, 'Ƕ', 'Ǻ')) {
                // A 1xx reply is passed on to the data connection through state.D.P(). With
                // acceptPreliminary false, the loop goes on to the final 2xx–5xx line.
                case '1':
                    state.D.P();
                    if (acceptPreliminary) {
                        done = true;
                    }
                    break;
                case '2':
                case '3':
                    done = true;
                    break;
                // On a failure code the data connection is drained and closed first, and it is
                // reset with B(0) when it is not connected, so no transfer is left half open
                // behind the error.
                case '4':
                case '5':
                    while (state.D.mP()) {
                        state.D.tK();
                    }
                    state.D.v(false, false);
                    if (!state.D.mI()) {
                        state.D.B(0);
                    }
                    // Matching against IgnorableErrors uses only the first three characters, so
                    // "550 No such file" is not thrown when the list contains "550".
                    string code = TextByteUtil.Sk(base.b, 0, 3);
                    if (TextByteUtil.BA(ignorableErrors, code)) {
                        throwOnError = false;
                    }
                    if (throwOnError) {
                        error = new CodedException(141, TwoPartConcatProxy.B<string, string>("FTP protocol error: ", base.b, ':', 42));
                    }
                    done = true;
                    break;
                default:
                    if (throwOnError) {
                        error = new CodedException(141, "Unexpected server response: " + base.b);
                    }
                    done = true;
                    break;
                }
            }
            // state.r is set even when an error is about to be thrown; PerformAction checks it to
            // decide whether a reply is still pending.
            state.r = true;
            if (throwOnError && error != null) {
                throw error;
            }
        }
        /// <summary>
        /// Null becomes "" here and in the other string setters, so later checks never meet a null
        /// user, password, account or remote file.
        /// </summary>
        public void wp(string value) {
            user = value != null ? value : "";
        }
        public string vc() {
            return user;
        }
        public void wl(string value) {
            state.b = value != null ? value : "";
        }
        public string vl() {
            return state.b;
        }
        public void wT(string value) {
            account = value != null ? value : "";
        }
        public string vh() {
            return account;
        }
        /// <summary>
        /// Throws while an action runs, and a null path becomes "". When connected, the change runs
        /// at once as ActionChangeDirectory (CWD, or CDUP for ".."); otherwise the path is kept and
        /// sent at the next logon.
        /// </summary>
        public void wS(string path) {
            if (ym != 0) {
                throw new CodedException(143, "Busy performing current action.");
            }
            if (path == null) {
                path = "";
            }
            base.yk = path;
            if (mI()) {
                PerformAction(ActionChangeDirectory);
            }
        }
        /// <summary>
        /// When connected, sends PWD and takes the text between the first two double quotes, so the
        /// reply 257 "/pub" is current gives /pub. Without a quote the result is empty. When not
        /// connected, it returns the last value set or read.
        /// </summary>
        public string vu() {
            if (mI()) {
                base.yk = "";
                SendCommand("PWD");
                int start = 0;
                while (start < aR.h<string>(base.b, 'ˋ', 'ʮ')) {
                    if (RBg.m<string>(base.b, start++, 'ę', 'ĕ') == '"') {
                        break;
                    }
                }
                int end = start;
                while (end < aR.h<string>(base.b, 'Ƕ', 'Ɠ')) {
                    if (RBg.m<string>(base.b, end, 'Ȝ', 'Ȑ') == '"') {
                        break;
                    }
                    end++;
                }
                base.yk = TextByteUtil.Sk(base.b, start, end);
            }
            return base.yk;
        }
        public void wX(string value) {
            remoteFile = value != null ? value : "";
        }
        public string vk() {
            return remoteFile;
        }
        /// <summary>
        /// Expects the MDTM layout yyyyMMddHHmmss with an optional .fraction. The fraction is
        /// parsed separately as milliseconds and stays 0 if it does not parse. The digits are then
        /// cut at fixed offsets 0, 4, 6, 8, 10 and 12, and the result is formatted with
        /// fileTimeFormat. A stamp too short for these offsets throws, which vX turns into "".
        /// </summary>
        private string FormatFileTime(string value) {
            int milliseconds = 0;
            int dot = StringIndexOfProxy.V<string>(value, '.', 'd', 41);
            if (dot > 0) {
                string fraction = TextByteUtil.BI(value, dot + 1);
                try {
                    milliseconds = (int)TextByteUtil.Ha(fraction);
                } catch (System.Exception) {
                }
                value = TextByteUtil.Sk(value, 0, dot);
            }
            System.DateTime time = new System.DateTime(aR.h<string>(Rpj.t<string>(value, 0, 4, 413, 'ƅ'), 'ʾ', '˘'), aR.h<string>(Rpj.t<string>(value, 4, 2, 92, 'D'), '͇', '̡'), aR.h<string>(Rpj.t<string>(value, 6, 2, 933, 'ν'), 'ȫ', 'ɍ'), int.Parse(Rpj.t<string>(value, 8, 2, 237, 'õ')), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12)), milliseconds);
            // The DateTime built above has unspecified kind, which ToLocalTime treats as UTC, so
            // the server stamp is read as UTC and shown in local time.
            return RdQ.r(time.ToLocalTime(), fileTimeFormat);
        }
        public string vX() {
            try {
                return this.vw();
            } catch (System.Exception) {
                return "";
            }
        }
        /// <summary>
        /// Runs MDTM on the remote file and drops the first four characters of the reply (the code
        /// and a space). Formatting applies only when fileTimeFormat is non-empty. vX wraps this
        /// and returns "" on any error; vQ does the same for vE's SIZE, returning 0.
        /// </summary>
        public string vw() {
            PerformAction(ActionGetTime);
            string value = TextByteUtil.BI(base.b, 4);
            if (fileTimeFormat != null && aR.h<string>(fileTimeFormat, 'ȕ', 'ɰ') > 0) {
                return FormatFileTime(value);
            }
            return value;
        }
        public long vQ() {
            try {
                return this.vE();
            } catch (System.Exception) {
                return 0L;
            }
        }
        public long vE() {
            PerformAction(ActionGetSize);
            return FFZ.t<string>(TextByteUtil.BI(base.b, 4), 43, 96);
        }
        public void wY(bool value) {
            state.V = value;
        }
        public bool vs() {
            return state.V;
        }
        /// <summary>
        /// Modes 1 and 2 are sent to a connected server at once; otherwise they take effect at the
        /// next logon. Any other value, such as 0, is stored but sends no command.
        /// </summary>
        public void wf(int mode) {
            if (mI()) {
                if (mode == 1) {
                    PerformAction(ActionSetAscii);
                } else if (mode == 2) {
                    PerformAction(ActionSetBinary);
                }
            }
            yB = mode;
        }
        public int vz() {
            return yB;
        }
        /// <summary>
        /// Sends MODE Z or MODE S when connected. The flag is also re-sent at logon and passed with
        /// the level kP to the data connection.
        /// </summary>
        public void we(bool enable) {
            if (mI()) {
                PerformAction(enable ? ActionModeZ : ActionModeStream);
            }
            useModeZ = enable;
        }
        public bool nv() {
            return useModeZ;
        }
        /// <summary>
        /// The level is stored first so that the OPTS MODE Z LEVEL command sent when connected
        /// carries the new value.
        /// </summary>
        public void wq(int level) {
            kP = level;
            if (mI()) {
                PerformAction(ActionModeZLevel);
            }
        }
        public int nO() {
            return kP;
        }
        public string ng() {
            return state.h;
        }
        /// <summary>
        /// A null or empty start byte becomes "0". PerformAction parses the value, and REST is sent
        /// only for values other than "0".
        /// </summary>
        public void wv(string startByte) {
            state.h = startByte == null || aR.h<string>(startByte, '\u001A', '\u007F') == 0 ? "0" : startByte;
        }
        /// <summary>
        /// Does nothing unless ((RdS)this).C() is non-empty. Otherwise it passes state.D.D that
        /// value with "_port_" and RMO.v() inserted before its dot, or appended when there is no
        /// dot; "x.log" with port 5001 becomes "x_5001_" + RMO.v() + ".log". In active mode the
        /// port comes from the address, and an address that cannot be parsed skips the call.
        /// </summary>
        private void ConfigureDataLog(int port, string address, bool extended) {
            if (aR.h<string>(((RdS)this).C(), 'ɩ', 'Ȍ') <= 0) {
                return;
            }
            if (!TextByteUtil.ca(address)) {
                if (extended) {
                    string[] parts = TextByteUtil.g(address, "|", true, true);
                    if (parts.Length < 4) {
                        return;
                    }
                    try {
                        port = aR.h<string>(parts[3], 'İ', 'Ŗ');
                    } catch (System.FormatException) {
                        return;
                    }
                } else {
                    // PORT form: the two fields after the four octets are the port bytes, so
                    // "10,0,0,2,19,137" gives (0*256+19)*256+137 = 5001.
                    string[] parts = TextByteUtil.SR(address, ",", true);
                    if (parts.Length < 6) {
                        return;
                    }
                    try {
                        for (int i = 0; i < 2; i++) {
                            port *= 256;
                            port += aR.h<string>(parts[4 + i], '̗', 'ͱ');
                        }
                    } catch (System.FormatException) {
                        return;
                    }
                }
            }
            int dot = Ekp.x<string, string>(((RdS)this).C(), ".", 0, 59);
            if (dot > 0) {
                state.D.D(SystemCertificateStore.B(new object[] { Rpj.t<string>(((RdS)this).C(), 0, dot, 877, '͵'), "_", port, "_", RMO.v(), RjB.m<string>(((RdS)this).C(), dot, 727, 740) }, '\u00AD', 137));
            } else {
                state.D.D(string.Concat(new object[] { ((RdS)this).C(), "_", port, "_", RMO.v() }));
            }
        }
        /// <summary>
        /// Prepares state.D for one transfer. It closes any previous data connection and waits for
        /// it, sets plain or TLS mode with copies of this connection's security settings, then
        /// negotiates an address: PASV/EPSV when state.V is set, PORT/EPRT otherwise. Callers set
        /// the connection kind with state.D.B first and send the transfer command afterwards. Any
        /// failure resets the data connection with B(0) and is rethrown as a CodedException.
        /// </summary>
        private void OpenDataConnection() {
            state.D.v(false, false);
            // Pumps tK and waits with dI(20) until ml() reports the previous data connection
            // finished.
            while (!state.D.ml()) {
                tK();
                state.D.dI(20);
            }
            state.D.mq();
            // A br() of 3, or the clear-data option, makes the data connection plain with YX(3).
            // Otherwise it gets YX(2) and copies of this connection's certificate and TLS
            // settings, including the SSLSecurityFlags and SSLAlgorithmList configuration strings.
            if (br() == 3 || state.f) {
                state.D.YX(3);
            } else {
                state.D.YX(2);
                state.D.dR(bc());
                state.D.dY(bI());
                state.D.dk(bR());
                state.D.YN(mj());
                state.D.dW(bW());
                state.D.YP(this);
                ((ComponentCore)state.D).m(TwoPartConcatProxy.B<string, string>("SSLSecurityFlags=", ((ComponentCore)this).m("SSLSecurityFlags"), '\u0006', 22));
                ((ComponentCore)state.D).m(TwoPartConcatProxy.B<string, string>("SSLAlgorithmList=", ((ComponentCore)this).m("SSLAlgorithmList"), 'Đ', 256));
                state.D.Q(((RdL)this).O());
                state.D.N(P());
                state.D.WP(bm());
                state.D.WB(bg());
                state.D.WX(bT());
            }
            state.D.Yr(true);
            state.D.r(N());
            // EPSV/EPRT are used when enabled, and always when bC() holds, in which case Wr(true)
            // is also applied to the data connection.
            bool extendedPassive = useEpsv;
            bool extendedActive = useEprt;
            if (bC()) {
                extendedPassive = extendedActive = true;
                state.D.Wr(true);
            }
            // A non-empty W binds the data connection to bo(); the passive path retries without
            // that binding if connecting with it fails.
            if (!TextByteUtil.ca(((RdL)this).W)) {
                state.D.dn(bo());
            }
            state.D.K(useModeZ, kP);
            state.D.@do(dataLocalPort);
            try {
                if (state.V) {
                    if (extendedPassive) {
                        SendCommand("EPSV");
                    } else {
                        SendCommand("PASV");
                    }
                    // Only replies beginning with "22" are parsed. Any other reply is reported
                    // through YI with code 141, and no data address is applied.
                    if (RBg.m<string>(base.b, 0, '\u03A2', 'ή') == '2' && RBg.m<string>(base.b, 1, 'Ȳ', 'Ⱦ') == '2') {
                        // The firewall settings are cloned for the data connection, so later
                        // changes on this side do not reach it. If the clone fails, Fe is not
                        // called at all.
                        if (firewallConfig == null) {
                            state.D.Fe(null);
                        } else {
                            try {
                                state.D.Fe((RLg)firewallConfig.Clone());
                            } catch (System.Exception) {
                            }
                        }
                        // The address text lies between "(" and ")". For PASV without parentheses
                        // the scan starts after the reply code, and the span is trimmed to the
                        // first and last characters KeyDerivationComponent.d accepts. So "227
                        // Entering Passive Mode (192,168,1,5,19,137)." yields
                        // "192,168,1,5,19,137".
                        int start = MelmeTro.OdataOps.DeleteTable.t<string, string>(base.b, "(", 128, 202) + 1;
                        int end = EZn.y<string, string>(base.b, ")", start, 425, 474);
                        if (!extendedPassive) {
                            if (start == 0) {
                                start = 4;
                            }
                            if (end == -1) {
                                end = aR.h<string>(base.b, 'ʝ', '˸');
                            }
                            while (start < aR.h<string>(base.b, 'ƈ', 'ǭ') && !KeyDerivationComponent.d(RBg.m<string>(base.b, start, 'ȹ', 'ȵ'), 553, 612)) {
                                start++;
                            }
                            while (end > start && !KeyDerivationComponent.d(RBg.m<string>(base.b, end - 1, 'Ɗ', 'Ɔ'), 602, 535)) {
                                end--;
                            }
                        }
                        string reply = TextByteUtil.Sk(base.b, start, end);
                        int port = 0;
                        string host = "";
                        // EPSV text has the form |proto|host|port|. With empty fields kept,
                        // "|||6446|" has an empty protocol field, so the control host mV() is used
                        // with port 6446. Fewer than four fields or a non-numeric port raises code
                        // 141.
                        if (extendedPassive) {
                            string[] parts = TextByteUtil.g(reply, "|", true, true);
                            if (parts.Length < 4) {
                                throw new CodedException(141, "FTP protocol error: invalid server response to EPSV command.");
                            }
                            if (aR.h<string>(parts[1], '˴', 'ʑ') > 0) {
                                host = parts[2];
                            } else {
                                host = mV();
                            }
                            try {
                                port = aR.h<string>(parts[3], 'ͪ', '̌');
                            } catch (System.FormatException ex) {
                                throw new CodedException(141, RvB.J<string, string, string>("FTP protocol error: cannot parse port (", CodedException.P(ex), ").", 'ʐ', 678));
                            }
                        } else {
                            string[] parts = TextByteUtil.SR(reply, ",", true);
                            if (parts.Length < 6) {
                                throw new CodedException(141, "FTP protocol error: invalid server response to PASV command.");
                            }
                            try {
                                for (int i = 0; i < 2; i++) {
                                    port *= 256;
                                    port += aR.h<string>(parts[4 + i], 'Ņ', 'ģ');
                                }
                            } catch (System.FormatException ex) {
                                throw new CodedException(141, RvB.J<string, string, string>("FTP protocol error: cannot parse port (", CodedException.P(ex), ").", 'ə', 623));
                            }
                            // With autoSelectDataIp, a private address in the reply is replaced by
                            // the control host (see SelectPassiveHost). Otherwise
                            // UseRemoteHostAddressForPassive (state.I) always uses the control
                            // host, and with neither set the reply's address is used as given.
                            if (autoSelectDataIp) {
                                host = SelectPassiveHost(mV(), TextByteUtil.C(".", parts, 0, 4));
                            } else if (state.I) {
                                host = mV();
                            } else {
                                host = TextByteUtil.C(".", parts, 0, 4);
                            }
                        }
                        // When the data connection reports bZ() and ReusePISSLSessionInDI is on, a
                        // host equal to mh() becomes mV(), unless mV() itself equals mh().
                        if (state.D.bZ() && this.Q()) {
                            if (StringEqualsProxy.Q<string, string>(host, mh(), 628, 590) && !StringEqualsProxy.Q<string, string>(mV(), mh(), 407, 429)) {
                                host = mV();
                            }
                        }
                        state.D.Fk(host);
                        state.D.FP(port);
                        ConfigureDataLog(port, null, false);
                        // If connecting from the bound interface throws, the error is reported
                        // through YI, dn("") clears the binding and the connection is tried once
                        // more.
                        try {
                            state.D.f();
                        } catch (CodedException ex) {
                            YI(ex.T(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            state.D.dn("");
                            state.D.f();
                        }
                        // With ConnectDIFirst, tK is pumped until the data connection is up, so
                        // the caller's transfer command is sent only after that.
                        if (connectDataFirst) {
                            while (!state.D.mI()) {
                                tK();
                            }
                        }
                    } else {
                        YI(141, "Unexpected server reply.");
                    }
                } else {
                    state.D.jp(true);
                    string address = base.yP;
                    // An ActiveModePORTAddress setting is sent verbatim. Otherwise the address is
                    // built from the data connection's bq() port and activeModeIp, or bo() when
                    // activeModeIp is empty.
                    if (address == null || aR.h<string>(address, 'Ƃ', 'ǧ') == 0) {
                        int port = state.D.bq();
                        string host = TextByteUtil.ca(activeModeIp) ? state.D.bo() : activeModeIp;
                        if (extendedActive) {
                            int protocol = 1;
                            if (bC()) {
                                protocol = 2;
                                int zoneIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(host, "%", 652, 710);
                                if (zoneIndex > -1) {
                                    host = TextByteUtil.Sk(host, 0, zoneIndex);
                                }
                            }
                            address = SystemCertificateStore.B(new object[] { "|", protocol, "|", host, "|", port, "|" }, '·', 931);
                        } else {
                            string[] octets = TextByteUtil.SR(host, ".", true);
                            address = string.Concat(new object[] { TextByteUtil.Bu(",", octets), ",", port / 256, ",", port % 256 });
                        }
                    }
                    ConfigureDataLog(0, address, extendedActive);
                    if (extendedActive) {
                        SendCommand("EPRT", address);
                    } else {
                        SendCommand("PORT", address);
                    }
                }
            } catch (System.Exception ex) {
                // Resetting the data connection before rethrowing keeps a failed setup from
                // leaving it open for the next action.
                state.D.B(0);
                throw new CodedException(ex);
            }
        }
        /// <summary>
        /// After the base wait, a call on the ggl thread runs eventQueue.S() whenever
        /// eventQueue.D() is false. Threads blocked in WaitForQueuedEvents keep looping until D()
        /// turns true.
        /// </summary>
        internal override void dI(int timeout) {
            try {
                base.dI(timeout);
            } finally {
                if ((object)HashtableProxy.H() == (object)ggl && !eventQueue.D()) {
                    eventQueue.S();
                }
            }
        }
        /// <summary>
        /// Called by the raising thread right after it queues an event. While holding the shared
        /// lock, it calls HashtableProxy.S, loops with HashtableProxy.P(…, 20) until eventQueue.D()
        /// is true, then calls S once more.
        /// </summary>
        private void WaitForQueuedEvents() {
            object syncRoot;
            Yd.w<object>(syncRoot = ((ComponentCore)this).A, 871, 848);
            try {
                HashtableProxy.S(((ComponentCore)this).A);
                while (!eventQueue.D()) {
                    HashtableProxy.P(((ComponentCore)this).A, 20);
                }
                HashtableProxy.S(((ComponentCore)this).A);
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 588, 'ȸ');
            }
        }
        private string SelectPassiveHost(string controlHost, string passiveHost) {
            if (StringEqualsProxy.Q<string, string>(controlHost, passiveHost, 24, 34)) {
                return controlHost;
            }
            string[] octets = TextByteUtil.SR(passiveHost, ".", true);
            int first = TextByteUtil.HK(octets[0]);
            int second = TextByteUtil.HK(octets[1]);
            bool isPrivate = first == 10 || (first == 172 && second > 15 && second < 32) || (first == 192 && second == 168);
            return isPrivate ? controlHost : passiveHost;
        }
        internal override void bn() {
            hi = 3;
        }
        /// <summary>
        /// Opens the control session after base.v(). In explicit mode (br() 2, or 0 on port ye) the
        /// greeting is read first, then AUTH TLS or AUTH SSL is sent before mg(); with TLS, HOST,
        /// login and PBSZ 0/PROT P follow at once on the secured channel. In modes 0 and 1
        /// otherwise, mg() runs before the greeting is read; mode 3 never calls mg().
        /// </summary>
        private void StartSession() {
            base.v();
            bool replyRead = false;
            bool hostSent = false;
            int sslStartMode = br();
            if (sslStartMode == SslStartExplicit || (sslStartMode == 0 && mK() == ye)) {
                ReadReply(false);
                replyRead = true;
                SendCommand("AUTH", useAuthSsl ? "SSL" : "TLS");
                mg();
                if (!useAuthSsl) {
                    if (!TextByteUtil.ca(base.ya)) {
                        SendCommand("HOST", base.ya);
                        hostSent = true;
                    }
                    Login();
                    // PROT P is skipped when a clear data channel was requested; the logon action
                    // then sends PROT C instead.
                    if (!state.f) {
                        SendCommand("PBSZ 0");
                        SendCommand("PROT P");
                    }
                }
            } else if (sslStartMode == 0 || sslStartMode == 1) {
                mg();
            }
            // A greeting already read in explicit mode is not read twice, and HOST is sent only if
            // the explicit path did not send it.
            if (!replyRead) {
                ReadReply(false);
            }
            if (!hostSent && !TextByteUtil.ca(base.ya)) {
                SendCommand("HOST", base.ya);
            }
        }
        /// <summary>
        /// Sends USER and reads its reply by hand so it can spot a proxy. A reply beginning "220-"
        /// is treated as a proxy banner, and USER is sent again with FTPProxyUser or, when that is
        /// empty, the user name up to "@" (user@host gives user). A multi-line reply is finished
        /// with ReadReply, and a single-line one is marked consumed. PASS, an optional proxy login
        /// and ACCT follow, and state.E records that login ran.
        /// </summary>
        private void Login() {
            if (aR.h<string>(user, ')', 'L') > 0) {
                SendCommand("USER", user, false, false);
                // Skips empty lines and, with multilineBanner, lines whose first character
                // KeyDerivationComponent.d rejects, so the loop stops at the first line that looks
                // like a reply.
                do {
                    bj();
                    Fh(false);
                    YW(1, base.b);
                } while (aR.h<string>(base.b, 'ͼ', '̙') == 0 || multilineBanner && !KeyDerivationComponent.d(RBg.m<string>(base.b, 0, 'Š', 'Ŭ'), 265, 324));
                if (Fwa.K<string, string>(base.b, "220-", 'ɚ', 537)) {
                    string proxyUser = state.Y;
                    if (aR.h<string>(proxyUser, 'Ϝ', 'ι') == 0) {
                        int atIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(user, "@", 715, 641);
                        if (atIndex > -1) {
                            proxyUser = TextByteUtil.Sk(user, 0, atIndex);
                        } else {
                            proxyUser = user;
                        }
                    }
                    SendCommand("USER", proxyUser, false, true);
                } else if (RBg.m<string>(base.b, 3, 'œ', 'ş') == '-') {
                    ReadReply(false);
                } else {
                    state.r = true;
                }
            }
            // PASS is sent when a password is set, and also with an empty one when the server
            // answered 331, because that reply asks for a password.
            if (aR.h<string>(state.b, 'ê', '\u008F') > 0 || Fwa.K<string, string>(base.b, "331", '˛', 664)) {
                SendCommand("PASS", state.b);
            }
            // FTPProxyType 1 adds a second login with the proxy credentials after the main one;
            // its PASS is sent only when a proxy password is set.
            if (yz == 1 && aR.h<string>(state.Y, 'Ź', 'Ĝ') > 0) {
                SendCommand("USER", state.Y, false, true);
                if (aR.h<string>(state.o, 'Ɣ', 'Ǳ') > 0) {
                    SendCommand("PASS", state.o);
                }
            }
            if (account.Length > 0) {
                SendCommand("ACCT", account);
            }
            // Tells the logon action that login already ran inside StartSession, so it is not
            // repeated.
            state.E = true;
        }
        /// <summary>
        /// true connects and starts the session only when not already connected, logging host and
        /// port at level 2 first. false is handed to Ft, and the data connection is closed.
        /// </summary>
        public void wg(bool connect) {
            if (connect) {
                if (!mI()) {
                    YW(2, SystemCertificateStore.B(new object[] { "Connecting to FTP server at ", mV(), ":", mK(), "." }, 'Ȗ', 562));
                    jW(true);
                    StartSession();
                }
            } else {
                Ft(connect);
                state.D.v(false, false);
            }
        }
        /// <summary>
        /// Stores the raw command in base.e and runs ActionCommand; an empty command only reads a
        /// reply.
        /// </summary>
        public void wn(string command) {
            base.e = command != null ? command : "";
            PerformAction(ActionCommand);
        }
        internal override void be() {
            PerformAction(ActionIdle);
        }
        public bool nE() {
            return ym == 0;
        }
        public int pv() {
            return ym;
        }
        public void wK(int action) {
            PerformAction(action);
        }
        /// <summary>
        /// Runs one action end to end. Holding the lock, it rejects a new action while ym is
        /// non-zero (Abort and Idle are served instead), handles Reset, and calls base.u(). Then it
        /// logs on automatically, records the action in ym, resolves the local file and start byte,
        /// and runs the command sequence under the lock. Cleanup drains and closes the data
        /// connection, closes owned streams, optionally preserves file times, reads any pending
        /// reply, sets ym back to 0 and reports the first error through dl.
        /// </summary>
        private void PerformAction(int action) {
            object syncRoot;
            Yd.w<object>(syncRoot = ((ComponentCore)this).A, 140, 187);
            try {
                // While busy, only Abort and Idle are served. Abort also waits for the running
                // action to clear ym, then reads the ABOR reply.
                if (ym != 0) {
                    if (action != ActionAbort && action != ActionIdle) {
                        throw new CodedException(143, "Busy performing current action.");
                    }
                    bool waitForIdle = action == ActionAbort;
                    bool abortSent = false;
                    // Fz(true) and FQ send the interrupt bytes before ABOR, and ABOR's reply is
                    // read only after the running action has finished. If sending fails, the abort
                    // is reduced to an idle request.
                    if (action == ActionAbort) {
                        try {
                            byte[] interrupt = new byte[] { 255, 244, 255, 242 };
                            Fz(true);
                            this.FQ(interrupt);
                            SendCommand("ABOR", null, false, false);
                            abortSent = true;
                        } catch (CodedException ex) {
                            YI(141, TwoPartConcatProxy.B<string, string>("Failed to send ABOR command: ", CodedException.P(ex), 'ľ', 302));
                            action = ActionIdle;
                        }
                    }
                    // Idle, including a reduced abort, calls base.be() and closes the data
                    // connection, which lets the running action's transfer loop end.
                    if (action == ActionIdle) {
                        base.be();
                        state.D.v(false, false);
                    }
                    if (waitForIdle) {
                        HashtableProxy.S(((ComponentCore)this).A);
                        // The deadline is ggi*ggj when ggi is positive, otherwise 10000. If ym is
                        // still non-zero when it passes, code 201 "Timeout." is thrown.
                        RdQ deadline = new RdQ().m(ggi > 0 ? ggi * ggj : 10000);
                        while (ym != 0) {
                            if (deadline.vt(RdQ.T()) < 0) {
                                throw new CodedException(201, "Timeout.");
                            }
                            HashtableProxy.P(((ComponentCore)this).A, 20);
                        }
                    }
                    if (abortSent) {
                        ReadReply(false);
                    }
                    return;
                }
                if (action == ActionIdle || action == ActionAbort) {
                    return;
                }
                // Reset is refused while connected; otherwise Initialize restores every default
                // and builds a new data connection.
                if (action == ActionReset) {
                    if (mI()) {
                        throw new CodedException(143, "Busy performing current action.");
                    }
                    Initialize();
                    return;
                }
                base.u();
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 312, 'Ō');
            }
            // Any action other than logon or logoff first logs on if not connected. The nested
            // call runs its own full cycle and returns with ym back at 0, which is why ym is set
            // only after it.
            if (!mI() && action != ActionLogon && action != ActionLogoff) {
                PerformAction(ActionLogon);
            }
            ym = action;
            StreamWrapperBase uploadStream = null;
            StreamWrapperBase downloadStream = null;
            RMM localFile = null;
            // A non-empty localOutputFile selects file I/O; otherwise downloads write to
            // localOutputStream and uploads read base.t.
            if (aR.h<string>(localOutputFile, 'Ŗ', 'ĳ') > 0) {
                localFile = new RMM(localOutputFile);
            }
            // closeStreams starts from closeStreamsAfterTransfer and is forced true for streams
            // opened here on the local file.
            bool closeStreams = closeStreamsAfterTransfer;
            long startByte = 0L;
            try {
                // The start byte text is parsed once per action. A non-numeric value fails with
                // code 202 before anything is sent, and the number is handed to the data
                // connection with K.
                if (state.h != null && aR.h<string>(state.h, 'ǡ', 'Ƅ') > 0) {
                    startByte = FFZ.t<string>(state.h, 104, 35);
                }
            } catch (System.FormatException ex) {
                throw new CodedException(202, TwoPartConcatProxy.B<string, string>("Invalid StartByte: ", CodedException.P(ex), 'ͺ', 874));
            }
            state.D.K(startByte);
            CodedException error = null;
            try {
                // The switch runs while holding ComponentCore.A, the same object locked by de, dq,
                // dG, WaitForQueuedEvents and the cleanup below.
                Yd.w<object>(syncRoot = ((ComponentCore)this).A, 33, 22);
                try {
                    switch (action) {
                    case ActionLogon:
                        // state.E is cleared so that Login runs here whenever StartSession did not
                        // already log in, that is outside explicit TLS mode or with AUTH SSL.
                        state.E = false;
                        this.wg(true);
                        if (!state.E) {
                            Login();
                        }
                        // PROT C is sent for a clear data channel. Otherwise PROT P is sent when
                        // UseProtWhenImplicit (state.P) is on and the session used the
                        // non-explicit path (br() 1, or 0 on a port other than ye).
                        if (state.f) {
                            SendCommand("PBSZ 0");
                            SendCommand("PROT C");
                        } else if (state.P && (br() == 1 || (br() == 0 && mK() != ye))) {
                            SendCommand("PBSZ 0");
                            SendCommand("PROT P");
                        }
                        // CCC drops protection on the control connection after login, and mm() is
                        // then called.
                        if (state.t) {
                            SendCommand("CCC");
                            mm();
                        }
                        // The remembered transfer type, MODE Z with its level, and the directory
                        // are re-sent after every logon. dirEntries is reset whenever a directory
                        // is set.
                        if (yB == 1) {
                            SendCommand("TYPE", "A");
                        } else if (yB == 2) {
                            SendCommand("TYPE", "I");
                        }
                        if (useModeZ) {
                            SendCommand("MODE", "Z");
                            SendCommand("OPTS MODE Z LEVEL", ConcatProxy.K<object, object>("", kP, 'Ǐ', 'ư'));
                        }
                        if (aR.h<string>(base.yk, 'Ė', 'ų') != 0) {
                            if (StringEqualsProxy.Q<string, string>(base.yk, "..", 869, 863)) {
                                SendCommand("CDUP");
                            } else {
                                SendCommand("CWD", base.yk);
                            }
                            RXH.a<System.Collections.ArrayList>(dirEntries, 51, 79);
                        }
                        break;
                    case ActionChangeDirectory:
                        if (StringEqualsProxy.Q<string, string>(base.yk, "..", 869, 863)) {
                            SendCommand("CDUP");
                        } else {
                            SendCommand("CWD", base.yk);
                        }
                        RXH.a<System.Collections.ArrayList>(dirEntries, 51, 79);
                        break;
                    case ActionLogoff:
                        // A failing QUIT is recorded through dl instead of thrown, and code 301 is
                        // also logged as a forced disconnection. In every case the finally block
                        // disconnects, calling mm() first when StopSSLBeforeDisconnecting applies.
                        if (mI()) {
                            try {
                                try {
                                    SendCommand("QUIT");
                                } catch (CodedException ex) {
                                    if (ex.T() == 301) {
                                        YW(2, "Forcing disconnection from FTP server.");
                                    }
                                    dl(ex);
                                }
                            } finally {
                                if (stopSslBeforeDisconnecting && hn == 3) {
                                    mm();
                                }
                                this.wg(false);
                            }
                        }
                        break;
                    case ActionDownload:
                        // Download preconditions: with Overwrite (state.l) off, code 148 is raised
                        // when localFile.i() holds, unless appending. A remote file is required.
                        // Resuming (start byte > 0) or appending also requires localFile.i() to
                        // hold.
                        if (!state.l && localFile != null && localFile.i() && !state.a) {
                            throw new CodedException(148, "LocalFile already exists and Overwrite is False.");
                        }
                        if (remoteFile == null || aR.h<string>(remoteFile, 'Ť', 'ā') == 0) {
                            throw new CodedException(146, "Please specify a remote file for download.");
                        }
                        if (localFile != null) {
                            if (startByte > 0L && !localFile.i()) {
                                throw new CodedException(145, "Local file does not exist and StartByte > 0");
                            }
                            if (state.a && !localFile.i()) {
                                throw new CodedException(145, "Local file does not exist and AppendToLocalFile=True");
                            }
                            // The local file is opened in append mode when resuming or appending,
                            // wrapped in RiM and RCd, and owned here, so cleanup closes it.
                            downloadStream = (StreamWrapperBase)(System.IO.Stream)new RCd((System.IO.Stream)(StreamWrapperBase)new RiM(localFile, startByte > 0L || state.a));
                            closeStreams = true;
                        } else {
                            downloadStream = localOutputStream;
                        }
                        // gja[1] and gja[0] hold the expected totals that cc passes through u for
                        // the two directions. SIZE fills the download total only when
                        // CalculatePercentDone (state.n) is on, and a failing SIZE simply leaves
                        // 0.
                        gja[1].q = 0L;
                        if (state.n) {
                            try {
                                SendCommand("SIZE", remoteFile);
                                gja[1].q = FFZ.t<string>(TextByteUtil.BI(base.b, 4), 396, 455);
                            } catch (CodedException) {
                            }
                        }
                        // B selects the data connection kind: 3 for a download into a stream and 1
                        // otherwise, 2 for uploads, 4 for NLST, 5 for LIST and 6 for MLSD.
                        state.D.B(downloadStream != null ? 3 : 1);
                        OpenDataConnection();
                        state.D.f(downloadStream);
                        // REST is sent only for a start byte other than "0", after the data
                        // connection is prepared and before RETR. tK is then pumped until the data
                        // connection's D() reaches 0.
                        if (aR.h<string>(state.h, 'ƻ', 'Ǟ') > 0 && !StringEqualsProxy.Q<string, string>(state.h, "0", 239, 213)) {
                            SendCommand("REST", state.h);
                        }
                        SendCommand("RETR", remoteFile);
                        while (state.D.D() != 0) {
                            tK();
                        }
                        break;
                    case ActionUpload:
                    case ActionAppend:
                    case ActionStoreUnique:
                        // STOU may run without a remote file name, while STOR and APPE need one.
                        // Every upload needs either localOutputFile or a stream in base.t.
                        if (action != ActionStoreUnique && (remoteFile == null || aR.h<string>(remoteFile, 'Ʀ', 'ǃ') == 0)) {
                            throw new CodedException(146, "Please specify a remote file for upload.");
                        }
                        if (localFile == null && base.t == null) {
                            throw new CodedException(145, "Please specify a local file for upload.");
                        }
                        uploadStream = base.t;
                        gja[1].q = 0L;
                        // A local file is opened through RiX and RCg and owned here, and its Y
                        // supplies the upload total. A caller's stream reports the total through
                        // bh(), and an IOException leaves it unset.
                        if (uploadStream == null) {
                            uploadStream = (StreamWrapperBase)(System.IO.Stream)new RCg((System.IO.Stream)(StreamWrapperBase)new RiX(localFile));
                            closeStreams = true;
                            if (state.n) {
                                gja[0].q = localFile.Y;
                            }
                        } else if (state.n) {
                            try {
                                gja[0].q = base.t.bh();
                            } catch (System.IO.IOException) {
                            }
                        }
                        // A non-zero start byte seeks the upload source with jI, matching the REST
                        // offset sent to the server.
                        if (startByte != 0L) {
                            uploadStream.jI(startByte);
                        }
                        state.D.B(2);
                        OpenDataConnection();
                        state.D.L(uploadStream);
                        if (aR.h<string>(state.h, '\u0017', 'r') > 0 && !StringEqualsProxy.Q<string, string>(state.h, "0", 432, 394)) {
                            SendCommand("REST", state.h);
                        }
                        if (action == ActionUpload) {
                            SendCommand("STOR", remoteFile);
                        } else if (action == ActionAppend) {
                            SendCommand("APPE", remoteFile);
                        } else {
                            SendCommand("STOU", remoteFile);
                        }
                        while (state.D.D() != 0) {
                            tK();
                        }
                        break;
                    case ActionDeleteFile:
                        SendCommand("DELE", remoteFile);
                        break;
                    case ActionRenameFile:
                        SendCommand("RNFR", remoteFile);
                        SendCommand("RNTO", base.ys);
                        break;
                    case ActionListDirectory:
                        RXH.a<System.Collections.ArrayList>(dirEntries, 362, 278);
                        // With UseMLST on and UseMLSD off, the entry comes from the MLST control
                        // reply instead of a data connection. The inner line in yW, which starts
                        // with a space, loses that space and its trailing CRLF and is parsed as
                        // facts (type 6).
                        if (state.M && !useMlsd) {
                            SendCommand("MLST", remoteFile);
                            if (aR.h<string>(base.yW, 'ɼ', 'ș') > 3 && RBg.m<string>(base.yW, 0, '}', 'q') == ' ') {
                                u(TextByteUtil.Sk(base.yW, 1, aR.h<string>(base.yW, '˵', 'ʐ') - aR.h<string>("\r\n", 'ǽ', 'Ƙ')), 6);
                            }
                        } else {
                            // Otherwise a data connection of kind 6 (MLSD) or 4 (NLST) is
                            // prepared, the listing command is sent, and tK is pumped until D()
                            // reaches 0. The long listing below does the same with kind 5 and
                            // LIST.
                            state.D.B(useMlsd ? 6 : 4);
                            OpenDataConnection();
                            SendCommand(useMlsd ? "MLSD" : "NLST", remoteFile);
                            while (state.D.D() != 0) {
                                tK();
                            }
                        }
                        break;
                    case ActionListDirectoryLong:
                        RXH.a<System.Collections.ArrayList>(dirEntries, 228, 152);
                        if (state.M && !useMlsd) {
                            SendCommand("MLST", remoteFile);
                            if (aR.h<string>(base.yW, 'z', '\u001F') > 3 && RBg.m<string>(base.yW, 0, 'ɯ', 'ɣ') == ' ') {
                                u(TextByteUtil.Sk(base.yW, 1, aR.h<string>(base.yW, 'ͬ', '̉') - aR.h<string>("\r\n", 'ţ', 'Ć')), 6);
                            }
                        } else {
                            state.D.B(useMlsd ? 6 : 5);
                            OpenDataConnection();
                            SendCommand(useMlsd ? "MLSD" : "LIST", remoteFile);
                            while (state.D.D() != 0) {
                                tK();
                            }
                        }
                        break;
                    case ActionMakeDirectory:
                        SendCommand("MKD", remoteFile);
                        break;
                    case ActionRemoveDirectory:
                        SendCommand("RMD", remoteFile);
                        break;
                    case ActionSetAscii:
                        SendCommand("TYPE", "A");
                        yB = 1;
                        break;
                    case ActionSetBinary:
                        SendCommand("TYPE", "I");
                        yB = 2;
                        break;
                    case ActionGetSize:
                        SendCommand("SIZE", remoteFile);
                        break;
                    case ActionGetTime:
                        SendCommand("MDTM", remoteFile);
                        break;
                    case ActionModeZ:
                        SendCommand("MODE", "Z");
                        break;
                    case ActionModeStream:
                        SendCommand("MODE", "S");
                        break;
                    case ActionModeZLevel:
                        SendCommand("OPTS MODE Z LEVEL", ConcatProxy.K<object, object>("", kP, 'ȁ', 'ɾ'));
                        break;
                    case ActionCommand:
                        // With SingleLineCommandResponse (state.x) set, a preliminary reply is
                        // accepted as the answer to a custom command. An empty command only reads
                        // the next reply.
                        if (base.e != null && aR.h<string>(base.e, '\u0016', 's') > 0) {
                            SendCommand(base.e, null, state.x);
                        } else {
                            ReadReply(state.x);
                        }
                        break;
                    }
                } finally {
                    MonitorExitProxy.e<object>(syncRoot, 510, 'Ɗ');
                }
            } catch (System.IO.IOException ex) {
                // Errors are wrapped instead of thrown so the cleanup below always runs. An
                // IOException from the local file gets code ComponentCore.c.
                error = new CodedException(ComponentCore.c, TwoPartConcatProxy.B<string, string>("Could not open LocalFile: ", CodedException.P(ex), '̢', 818));
            } catch (CodedException ex) {
                error = new CodedException((System.Exception)ex);
            } catch (System.Exception ex) {
                error = new CodedException(ex, 0, TwoPartConcatProxy.B<string, string>("Unknown error: ", CodedException.P(ex), ',', 60));
            }
            // When nothing was thrown, a failure reported by N() during the action is used
            // instead.
            if (error == null) {
                error = ((ComponentCore)this).N() as CodedException;
            }
            dl(null);
            try {
                try {
                    Yd.w<object>(syncRoot = ((ComponentCore)this).A, 399, 440);
                    try {
                        // The data connection is drained with tK while mP() holds, closed, told
                        // D(), and waited on until its D() is 0. An error here is kept only when
                        // none was recorded earlier.
                        while (state.D.mP()) {
                            tK();
                        }
                        state.D.v(false, false);
                        ((RLL)state.D).D();
                        while (state.D.D() != 0) {
                            tK();
                        }
                    } finally {
                        MonitorExitProxy.e<object>(syncRoot, 28, 'h');
                    }
                } catch (System.Exception ex) {
                    if (error == null) {
                        error = new CodedException(ex);
                    }
                }
            } finally {
                // Only streams opened here or covered by closeStreamsAfterTransfer are closed, and
                // close failures are ignored.
                if (downloadStream != null && closeStreams) {
                    try {
                        downloadStream.bF();
                    } catch (System.IO.IOException) {
                    }
                    downloadStream = null;
                }
                try {
                    if (uploadStream != null && closeStreams) {
                        uploadStream.bF();
                    }
                    uploadStream = null;
                } catch (System.Exception) {
                }
                try {
                    // PreserveFileTime: after a download, MDTM gives yyyyMMddHHmmss[.fraction]. A
                    // 14-character stamp is parsed, measured from the Unix epoch through EHi.f and
                    // FpB.K, has the fraction added, and is passed to localFile.f. After an
                    // upload, localFile.N() is formatted with RdQ.S and sent as MFMT "time path".
                    // Any failure only reports code 142 through YI.
                    if (action == ActionDownload && localFile != null && state.s) {
                        SendCommand("MDTM", remoteFile);
                        string modified = TextByteUtil.BI(base.b, 4);
                        int dot = MelmeTro.OdataOps.DeleteTable.t<string, string>(modified, ".", 209, 155);
                        int milliseconds = 0;
                        if (dot > 0) {
                            milliseconds = aR.h<string>(TextByteUtil.BI(modified, dot + 1), 'Ǵ', 'ƒ');
                            modified = TextByteUtil.Sk(modified, 0, dot);
                        }
                        if (aR.h<string>(modified, 'ɺ', 'ȟ') == 14) {
                            System.DateTime modifiedTime = nuO.S<string, string, System.IFormatProvider>(modified, "yyyyMMddHHmmss", null, '̬', ';');
                            System.TimeSpan sinceEpoch = EHi.f(ref modifiedTime, new System.DateTime(1970, 1, 1, 0, 0, 0), 718, 'ˮ');
                            localFile.f((long)(FpB.K(ref sinceEpoch, 549, 636) + milliseconds));
                        }
                    }
                    if (action == ActionUpload && localFile != null && state.s) {
                        long localTime = localFile.N();
                        RdQ time = new RdQ(localTime);
                        string formattedTime = time.S("");
                        SendCommand("MFMT", RvB.J<string, string, string>(formattedTime, " ", remoteFile, 'Ɠ', 421), true, true);
                    }
                } catch (System.Exception ex) {
                    YI(142, TwoPartConcatProxy.B<string, string>("Failed to preserve file time. Error: ", CodedException.P(ex), 'Ǫ', 506));
                }
            }
            if (error != null) {
                // After a failed download to a local file, localFile.X() is called when
                // localFile.Y is 0.
                if (action == ActionDownload && localFile != null && localFile.Y == 0L) {
                    localFile.X();
                }
                // Code 301 is reworded as "Interrupted." while still connected and "Timeout." once
                // the connection is gone.
                if (error.T() == 301) {
                    error = new CodedException((System.Exception)error, error.T(), mI() ? "Interrupted." : "Timeout.");
                }
            }
            if (error == null) {
                error = ((ComponentCore)this).N() as CodedException;
            }
            dl(null);
            try {
                try {
                    // If the last command's final reply was not consumed, as after a transfer
                    // command, it is read now. It throws only when no earlier error exists, so an
                    // earlier failure is not replaced.
                    if (!state.r && mI()) {
                        ReadReply(false, error == null);
                    }
                } catch (System.Exception ex) {
                    if (error == null) {
                        error = new CodedException(ex);
                    }
                }
            } finally {
                // Always runs: bN(), clearing IgnorableErrors, resetting the data connection kind
                // to 0 and marking the component idle so the next action is accepted.
                bN();
                ignorableErrors = new string[0];
                state.D.B(0);
                ym = 0;
            }
            // A failed logon that left the connection up is disconnected, so the next logon starts
            // from scratch.
            if (error != null && action == ActionLogon && mI()) {
                this.wg(false);
            }
            // The final error, or null, goes to dl, and B() runs last.
            dl(error);
            ((ComponentCore)this).B();
        }
        public ObjectVector pO() {
            return dirEntries;
        }
        public int pg() {
            return dirEntries.v();
        }
        /// <summary>
        /// jw checks the index and fills an empty slot with a blank RvB, so the returned entry is
        /// never null.
        /// </summary>
        public RvB ji(int index) {
            this.jw(index);
            return (RvB)dirEntries.i(index);
        }
        /// <summary>
        /// Indexes outside 0..count-1 raise code 202. A null slot is filled with a blank RvB in
        /// place.
        /// </summary>
        internal void jw(int index) {
            if (index < 0 || index >= dirEntries.v()) {
                throw new CodedException(202, "Invalid DirEntry index.");
            }
            if (dirEntries.i(index) == null) {
                dirEntries.f(new RvB(), index);
            }
        }
        /// <summary>
        /// Parses one listing line. dataType 4 takes the whole line as a name, 6 reads MLSD/MLST
        /// facts, and any other type tries the DirEntryPattern regex, the DirEntryFormat parser,
        /// then the Unix, DOS and alternate patterns in turn. Lines matched by IgnoreEntries, or by
        /// "total" when CheckTotalEntry is on, are dropped. If nothing matches, the entry goes out
        /// with an empty name.
        /// </summary>
        public void u(string line, int dataType) {
            for (int i = 0; i < ignoreEntries.Length; i++) {
                if (Fwa.K<string, string>(Http2ConnectionState.T<string>(line, 241, 'Ö'), Http2ConnectionState.T<string>(ignoreEntries[i], 304, 'ė'), 'Ʋ', 497)) {
                    return;
                }
            }
            try {
                if (Fwa.K<string, string>(Http2ConnectionState.T<string>(line, 133, '¢'), "total", ' ', 99) && checkTotalEntry) {
                    return;
                }
                string fileName = "";
                string fileTime = "";
                long fileSize = 0L;
                bool isDirectory = false;
                RjS match = null;
                if (dataType == 4) {
                    fileName = line;
                } else if (dataType == 6) {
                    string facts = line;
                    int separator;
                    // Facts are consumed one "name=value;" at a time until no ';' remains or the
                    // rest starts with a space; the text after its first character is the file
                    // name. So "type=dir;modify=X; docs" gives a directory, time X and name docs.
                    // Facts without '=' are skipped, and names are compared after
                    // Http2ConnectionState.T.
                    do {
                        separator = MelmeTro.OdataOps.DeleteTable.t<string, string>(facts, ";", 646, 716);
                        if (separator < 0 || RBg.m<string>(facts, 0, 'Ȧ', 'Ȫ') == ' ') {
                            fileName = TextByteUtil.BI(facts, 1);
                            break;
                        }
                        string fact = TextByteUtil.Sk(facts, 0, separator);
                        facts = TextByteUtil.BI(facts, separator + 1);
                        int equalsIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(fact, "=", 801, 875);
                        if (equalsIndex > 0) {
                            string factName = TextByteUtil.Sk(fact, 0, equalsIndex);
                            string factValue = TextByteUtil.BI(fact, equalsIndex + 1);
                            factName = Http2ConnectionState.T<string>(factName, 161, '\u0086');
                            factValue = Http2ConnectionState.T<string>(factValue, 63, '\u0018');
                            if (StringEqualsProxy.Q<string, string>(factName, "type", 61, 7)) {
                                isDirectory = StringEqualsProxy.Q<string, string>(factValue, "dir", 670, 676);
                            } else if (StringEqualsProxy.Q<string, string>(factName, "modify", 948, 910)) {
                                fileTime = factValue;
                            } else if (StringEqualsProxy.Q<string, string>(factName, "size", 79, 117)) {
                                fileSize = FFZ.t<string>(factValue, ComponentCore.c, 356);
                            }
                        }
                    } while (separator >= 0);
                } else {
                    bool noPatternMatch;
                    // A DirEntryPattern regex takes priority. A group index of -1 leaves that
                    // field at its default, and size text goes through Rjd.K(…, ",", "") before
                    // parsing.
                    if (state.j != null) {
                        match = state.j.D(line);
                        noPatternMatch = !match.i();
                    } else {
                        noPatternMatch = true;
                    }
                    if (!noPatternMatch) {
                        if (dirFlagGroup != -1) {
                            // The directory flag is an exact comparison of the configured group's
                            // text with base.yt.
                            isDirectory = StringEqualsProxy.Q<string, string>(match.r(dirFlagGroup), base.yt, 435, 393);
                        }
                        if (ky != -1) {
                            string sizeText = match.r(ky);
                            if (sizeText != null && aR.h<string>(sizeText, '\u0004', 'a') > 0) {
                                fileSize = FFZ.t<string>(Rjd.K(sizeText, ",", ""), 836, 783);
                            }
                        }
                        if (kk != -1) {
                            fileTime = match.r(kk);
                        }
                        if (kF != -1) {
                            fileName = match.r(kF);
                        }
                    } else if (dirEntryFormat != null) {
                        dirEntryFormat.P(line);
                        isDirectory = dirEntryFormat.r();
                        fileSize = dirEntryFormat.X();
                        fileTime = dirEntryFormat.L();
                        fileName = dirEntryFormat.m();
                    } else {
                        // Unix pattern groups: 1 is the type flag ("d" marks a directory), 2 the
                        // size, 3 the date-time and 4 the name.
                        match = state.c.D(line);
                        if (match.i()) {
                            isDirectory = TextByteUtil.Be(match.r(1), "d");
                            fileSize = FFZ.t<string>(match.r(2), 901, 974);
                            fileTime = match.r(3);
                            fileName = match.r(4);
                        } else {
                            // DOS pattern groups: 1 is the date-time, 2 is "<DIR>" or a size
                            // (parsed only for files), and 3 is the name.
                            match = state.u.D(line);
                            if (match.i()) {
                                fileTime = match.r(1);
                                isDirectory = TextByteUtil.Be(match.r(2), "<DIR>");
                                if (!isDirectory) {
                                    fileSize = FFZ.t<string>(Rjd.K(match.r(2), ",", ""), 180, 255);
                                }
                                fileName = match.r(3);
                            } else {
                                // Alternate pattern groups: 3 is the name, 1 the size and 2 the
                                // time; entries from this pattern are always files.
                                match = altListRegex.D(line);
                                if (match.i()) {
                                    fileName = match.r(3);
                                    string sizeText = match.r(1);
                                    if (sizeText != null && sizeText.Length > 0) {
                                        fileSize = long.Parse(Rjd.K(sizeText, ",", ""));
                                    }
                                    fileTime = match.r(2);
                                    isDirectory = false;
                                }
                            }
                        }
                    }
                }
                f(line, fileName, isDirectory, fileSize, fileTime);
            } catch (System.Exception) {
                // A line that makes any parser throw is still reported, with the line itself as
                // the name, size 0 and no time, so no listing line is lost.
                f(line, line, false, 0L, "");
            }
        }
        /// <summary>
        /// Only source, code and message reach the listener; detail is not passed on.
        /// </summary>
        public override void lY(string source, int code, string message, string detail) {
            if (listener != null) {
                listener.II(source, code, message);
            }
        }
        /// <summary>
        /// ds, cc and dh follow one rule: with synchronizeDataEvents on and ggl set, an event
        /// raised on another thread is queued and that thread waits until the queue drains.
        /// Otherwise the listener is called directly, if there is one.
        /// </summary>
        public override void ds(int connectionType) {
            if (synchronizeDataEvents && ggl != null && (object)HashtableProxy.H() != (object)ggl) {
                eventQueue.w(connectionType);
                WaitForQueuedEvents();
            } else if (listener != null) {
                listener.hF(connectionType);
            }
        }
        public override void cc(int direction, long bytesTransferred, byte[] data) {
            if (synchronizeDataEvents && ggl != null && (object)HashtableProxy.H() != (object)ggl) {
                eventQueue.r(direction, bytesTransferred, data);
                WaitForQueuedEvents();
            } else if (listener != null) {
                // The third argument is gja[direction].u(bytesTransferred) only when
                // CalculatePercentDone is on, and 0 otherwise.
                listener.lM(direction, bytesTransferred, state.n ? gja[direction].u(bytesTransferred) : 0, data);
            }
        }
        public override void dh(int direction) {
            if (synchronizeDataEvents && ggl != null && (object)HashtableProxy.H() != (object)ggl) {
                eventQueue.Q(direction);
                WaitForQueuedEvents();
            } else if (listener != null) {
                listener.hV(direction);
            }
        }
        public override void YI(int code, string message) {
            if (listener != null) {
                listener.kF(code, message);
            }
        }
        public override void YW(int level, string message) {
            if (listener != null) {
                listener.kM(level, message);
            }
        }
        /// <summary>
        /// Entries raised off the ggl thread are queued like other events. On the dispatching
        /// thread the entry is stored subject to MaxDirEntries (-1 stores all, n &gt; 0 the first
        /// n, 0 none) and then sent to the listener whatever the cap.
        /// </summary>
        public void f(string line, string fileName, bool isDirectory, long fileSize, string fileTime) {
            if (synchronizeDataEvents && ggl != null && (object)HashtableProxy.H() != (object)ggl) {
                eventQueue.P(line, fileName, isDirectory, fileSize, fileTime);
                WaitForQueuedEvents();
            } else {
                if (maxDirEntries == -1 || (maxDirEntries > 0 && dirEntries.v() < maxDirEntries)) {
                    dirEntries.u(new RvB(line, fileName, isDirectory, fileSize, fileTime));
                }
                if (listener != null) {
                    listener.lG(line, fileName, isDirectory, fileSize, fileTime);
                }
            }
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct aie {
            internal EFZ t;
        }
    }
}
