using System;
using System.Collections;
using System.IO;
using nsoftware.core;

namespace Asn1Codec
{
    internal sealed partial class FtpSession : FileTransferClient
    {
        /// <summary>
        /// Regex fragments that are joined into the three built-in listing patterns below; only the
        /// parenthesized parts without '?:' become capture groups, and ParseDirLine depends on
        /// their numbering.
        /// </summary>
        private const string WhiteSpace = "\\s+";
        private const string RestOfLine = "(.*)";
        /// <summary>
        /// Group 1 captures the entry type as 'd', 'l' or '-', followed by exactly three rwx
        /// triplets in which each position is either its letter or '-'.
        /// </summary>
        private const string UnixPermissions = "([dl\\-])(?:(?:[r\\-][w\\-][x\\-]){3})";
        private const string DayOfMonth = "[ \\d]\\d";
        /// <summary>
        /// Three-letter month name whose letters may also fall in the range U+00C0 to U+00FF, so
        /// accented month abbreviations still match.
        /// </summary>
        private const string MonthName = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";
        private const string ShortDay = "\\d?\\d";
        private const string DayMonth = DayOfMonth + WhiteSpace + MonthName;
        private const string MonthDay = MonthName + WhiteSpace + DayOfMonth;
        /// <summary>
        /// Third date form: two numbers, each followed by one word character and separated by white
        /// space.
        /// </summary>
        private const string OrdinalDayMonth = ShortDay + "\\w" + WhiteSpace + DayOfMonth + "\\w";
        /// <summary>
        /// A date is day-then-month, month-then-day, or the ordinal form above, tried in that
        /// order.
        /// </summary>
        private const string DatePart = "(?:(?:" + DayMonth + ")|(?:" + MonthDay + ")|(?:" + OrdinalDayMonth + "))";
        private const string YearPart = "(?:\\d\\d\\d\\d\\w?)";
        private const string TimePart = "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)";
        /// <summary>
        /// Capture group for the date: a date form followed either by a four-digit year with an
        /// optional trailing word character or by an H:MM or HH:MM time with optional AM/PM.
        /// </summary>
        private const string DateTimeGroup = "(" + DatePart + WhiteSpace + "(?:" + YearPart + "|" + TimePart + "))";
        private const string LinkCount = "\\d*";
        /// <summary>
        /// One to three non-space tokens, so listings that omit the group column or add an extra
        /// column still line up with the size.
        /// </summary>
        private const string OwnerAndGroup = "(?:\\S+\\s+){0,2}\\S+";
        private const string SizeGroup = "(\\d+)";
        /// <summary>
        /// Full Unix line; ParseDirLine reads group 1 as type, 2 as size, 3 as date and 4 as name,
        /// and because the name is the rest of the line, names containing spaces stay whole.
        /// </summary>
        private const string UnixListing = UnixPermissions + WhiteSpace + LinkCount + WhiteSpace + OwnerAndGroup + WhiteSpace + SizeGroup + WhiteSpace + DateTimeGroup + WhiteSpace + RestOfLine;
        /// <summary>
        /// Group 1 for NT-style dates: two-digit month, day and year (or a four-digit year), then
        /// HH:MM with AM or PM attached directly.
        /// </summary>
        private const string NtDateGroup = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)";
        /// <summary>
        /// Group 2 holds either the literal &lt;DIR&gt; marker or a run of digits giving the size.
        /// </summary>
        private const string NtSizeGroup = "(<DIR>|\\d+)";
        private const string NtListing = NtDateGroup + WhiteSpace + NtSizeGroup + WhiteSpace + RestOfLine;
        /// <summary>
        /// OS/400-style line: ParseDirLine takes group 1 as the size, group 2 as a month-day-time
        /// date and group 3 as the name, and always treats the entry as a file.
        /// </summary>
        private const string As400Listing = "[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)";

        /// <summary>
        /// Error codes carried by the OpmlException values this class throws or reports;
        /// ProtocolErrorCode covers negative or unexpected replies and malformed PASV or EPSV
        /// replies.
        /// </summary>
        public const int ProtocolErrorCode = 141;
        public const int PreserveTimeErrorCode = 142;
        public const int BusyErrorCode = 143;
        public const int CommandErrorCode = 144;
        public const int LocalFileErrorCode = 145;
        public const int RemoteFileErrorCode = 146;
        public const int TransferErrorCode = 147;
        public const int LocalFileExistsErrorCode = 148;

        /// <summary>
        /// Action codes for PerformAction and currentAction; 0 means nothing is running, and while
        /// an action runs only abort (1) and idle (0) are accepted.
        /// </summary>
        private const int ActionIdle = 0;
        private const int ActionAbort = 1;
        private const int ActionLogon = 2;
        private const int ActionLogoff = 3;
        private const int ActionDownload = 4;
        private const int ActionUpload = 5;
        private const int ActionDeleteFile = 6;
        private const int ActionRenameFile = 7;
        private const int ActionListNames = 8;
        private const int ActionListDetails = 9;
        private const int ActionMakeDirectory = 10;
        private const int ActionRemoveDirectory = 11;
        private const int ActionAppend = 12;
        private const int ActionStoreUnique = 13;
        private const int ActionTypeAscii = 14;
        private const int ActionTypeBinary = 15;
        private const int ActionChangeDirectory = 16;
        private const int ActionRawCommand = 17;
        private const int ActionGetFileSize = 18;
        private const int ActionGetFileTime = 19;
        private const int ActionModeZ = 20;
        private const int ActionModeStream = 21;
        private const int ActionModeZLevel = 22;
        private const int ActionNoop = 23;
        private const int ActionReset = 24;

        public const int TransferTypeUnspecified = 0;
        public const int TransferTypeAscii = 1;
        public const int TransferTypeBinary = 2;

        /// <summary>
        /// Modes passed to dataChannel.SetState; PerformAction picks one per data action and puts
        /// the channel back to 0 when the action ends or fails.
        /// </summary>
        public const int DataModeNone = 0;
        public const int DataModeDownloadEvents = 1;
        public const int DataModeUpload = 2;
        public const int DataModeDownloadStream = 3;
        public const int DataModeNameList = 4;
        public const int DataModeList = 5;
        public const int DataModeMachineList = 6;

        /// <summary>
        /// Connection modes compared with GetConnectionMode; in StartControlConnection, automatic
        /// behaves as explicit on port 21 and as implicit on any other port.
        /// </summary>
        public const int SslAutomatic = 0;
        public const int SslImplicit = 1;
        private const int SslExplicit = 2;
        private const int SslNone = 3;

        internal const int DefaultPort = 21;
        internal const int ImplicitSslPort = 990;

        /// <summary>
        /// When set, logon sends PBSZ 0 and PROT P for implicit connections and for automatic mode
        /// on a port other than 21.
        /// </summary>
        private bool useProtWhenImplicit;
        private bool reuseSslSessionInDataChannel;
        private bool reusePiSslSession;
        /// <summary>
        /// Secondary connection used for every transfer and data listing; it shares SyncRoot with
        /// this session and OpenDataConnection reconfigures it before each use.
        /// </summary>
        private LocalFileTransfer dataChannel;
        /// <summary>
        /// Current transfer type; SetTransferType and the TYPE actions keep it in step with what
        /// the server has been told.
        /// </summary>
        internal int transferType;
        /// <summary>
        /// Lines whose lower-cased text matches one of these (through MatchStrings) are dropped by
        /// ParseDirLine before any parsing.
        /// </summary>
        private string[] ignoredEntries;
        /// <summary>
        /// Three-character reply codes that ReadResponse does not raise as errors; PerformAction
        /// empties this list at the end of every action, so a setting covers one action.
        /// </summary>
        private string[] ignorableErrors;
        /// <summary>
        /// When set, Login keeps reading after USER until a reply begins with a digit, skipping
        /// banner lines that do not.
        /// </summary>
        private bool multilineBanner;
        private string proxyUser;
        private string proxyPassword;
        private string currentDirectory;
        /// <summary>
        /// Remote path used as the argument of file, directory and listing commands, and replaced
        /// by the methods that take a name.
        /// </summary>
        private string remoteFile;
        /// <summary>
        /// Passed as acceptPreliminary for raw commands, so a 1xx reply ends the wait instead of
        /// waiting for the final reply.
        /// </summary>
        private bool singleLineCommandResponse;
        /// <summary>
        /// False from the moment a command is written until ReadResponse has read its reply;
        /// PerformAction reads one more reply at the end while it is still false.
        /// </summary>
        private bool responseComplete;
        /// <summary>
        /// When set, downloads append to the local file, which must then already exist.
        /// </summary>
        private bool appendToLocalFile;
        private bool useEpsv;
        private bool useEprt;
        private bool useRemoteHostAddressForPassive;
        /// <summary>
        /// PORT or EPRT argument used exactly as given; when empty, OpenDataConnection builds one
        /// from the data channel's local address and port.
        /// </summary>
        private string activeModePortAddress;
        /// <summary>
        /// Group numbers in customDirPattern for the file date and the name; -1 leaves that field
        /// at its default.
        /// </summary>
        private int dirEntryFileDateIndex;
        private int dirEntryNameIndex;
        private AlgorithmNameRegex ntListingPattern;
        private AlgorithmNameRegex as400ListingPattern;
        /// <summary>
        /// Queue of events raised on threads other than WorkerThread; DispatchPendingEvents blocks
        /// until the worker thread has emptied it.
        /// </summary>
        private PendingCall pendingActions;
        /// <summary>
        /// When set, listing and progress events raised on a thread other than WorkerThread are
        /// queued and delivered on the worker thread.
        /// </summary>
        private bool synchronizeDirEvents;
        /// <summary>
        /// Entries gathered by the last listing; cleared at the start of each listing and whenever
        /// the directory changes.
        /// </summary>
        private EntryList dirEntries;
        private bool useMlsd;
        /// <summary>
        /// When set, ParseDirLine drops lines beginning with 'total'.
        /// </summary>
        private bool checkTotalEntry;
        /// <summary>
        /// Lines between the first and the closing line of the last multi-line reply, each followed
        /// by CRLF; MLST reads its fact line from here.
        /// </summary>
        private string multilineResponse;
        /// <summary>
        /// Action now running, or 0; PerformAction sets it after its busy check and clears it in
        /// its final cleanup.
        /// </summary>
        private int currentAction;
        private string userName;
        private string password;
        private string accountName;
        /// <summary>
        /// Set at the end of Login; the logon action clears it first and then calls Login only when
        /// StartControlConnection has not already done so.
        /// </summary>
        private bool loggedIn;
        /// <summary>
        /// With value 1 and a proxy user set, Login sends a second USER and PASS pair for the
        /// proxy.
        /// </summary>
        private int proxyType;
        /// <summary>
        /// New name for the rename action; RNTO receives it after RNFR has sent remoteFile.
        /// </summary>
        private string renameTarget;
        /// <summary>
        /// Raw command text that the raw-command action sends as it is.
        /// </summary>
        private string remoteFilePattern;
        /// <summary>
        /// Cap on stored listing entries: -1 stores all, 0 stores none and a positive value stores
        /// up to that many; entry events are raised either way.
        /// </summary>
        private int maxDirEntries;
        /// <summary>
        /// Output format for ParseFileTime; when empty, the server's MDTM text is returned
        /// unchanged.
        /// </summary>
        private string fileTimeFormat;
        private AlgorithmNameRegex unixListingPattern;
        /// <summary>
        /// Optional user regex from SetDirEntryFormat, tried before the ListingParser and the
        /// built-in patterns.
        /// </summary>
        private AlgorithmNameRegex customDirPattern;
        /// <summary>
        /// Group number holding the size in customDirPattern, or -1.
        /// </summary>
        private int dirEntrySizeIndex;
        /// <summary>
        /// Group whose text, compared with dataIpFilter, marks an entry as a directory, or -1 to
        /// skip that test.
        /// </summary>
        private int dirEntryDateIndex;
        /// <summary>
        /// Text that the group at dirEntryDateIndex must equal for an entry to count as a
        /// directory.
        /// </summary>
        private string dataIpFilter;
        private int dataLocalPort;
        private string virtualHostName;
        /// <summary>
        /// When set, logon sends MODE Z with the compression level, and OpenDataConnection passes
        /// both to the data channel.
        /// </summary>
        private bool modeZEnabled;
        private bool disconnectDataOnSslComplete;

        /// <summary>
        /// When set, logon sends CCC after login and resets the TLS handshake, so the control
        /// channel continues in clear text.
        /// </summary>
        private bool useSslForData;
        /// <summary>
        /// When set, the data channel runs without SSL and logon sends PBSZ 0 and PROT C.
        /// </summary>
        private bool useClearDataChannel;
        /// <summary>
        /// Selects AUTH SSL over AUTH TLS; with AUTH SSL, StartControlConnection skips HOST, login
        /// and PROT, leaving login to the logon action.
        /// </summary>
        private bool useAuthSsl;
        private bool stopSslBeforeDisconnecting;
        /// <summary>
        /// Restart offset kept as text; PerformAction parses it into the data channel offset and
        /// sends REST whenever it is not '0'.
        /// </summary>
        private string startByte;
        /// <summary>
        /// Selects PASV or EPSV when set, and PORT or EPRT otherwise.
        /// </summary>
        private bool usePassiveMode;
        /// <summary>
        /// When false, a download refuses to replace an existing local file unless it appends.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// When set, a passive data connection must be fully established before the transfer
        /// command is sent.
        /// </summary>
        private bool connectDataFirst;
        /// <summary>
        /// When set, the address in a PASV reply goes through ChoosePassiveAddress.
        /// </summary>
        private bool autoSelectDataIp;
        /// <summary>
        /// Address used in a built PORT or EPRT argument instead of the data channel's local host.
        /// </summary>
        private string activeModeIp;
        /// <summary>
        /// Optional ListingParser from DirEntryFormat, used when no custom regex matched the line.
        /// </summary>
        private ListingParser dirEntryParser;
        private string dirEntryPattern;
        /// <summary>
        /// Receiver of all events; remains null unless the owner implements IJobSink, and every
        /// event method checks it.
        /// </summary>
        private IJobSink eventSink;
        /// <summary>
        /// When set, transfers first learn the total size (from SIZE or from the local length) so
        /// data events can carry a percentage.
        /// </summary>
        private bool calculatePercentDone;
        /// <summary>
        /// When set, the file time is copied after a download with MDTM and after an upload with
        /// MFMT.
        /// </summary>
        private bool preserveFileTime;
        private int modeZCompressionLevel;
        /// <summary>
        /// When MLSD is off, makes listings use MLST over the control connection instead of a data
        /// connection.
        /// </summary>
        private bool useMlst;

        /// <summary>
        /// Assigns every default, takes event handlers from the owner, then lets Initialize build
        /// the data channel; most of these defaults are assigned again in ResetProperties and
        /// Initialize, so a changed default must be changed in all three places.
        /// </summary>
        public FtpSession(object owner, object context) : base(owner, context)
        {
            useSslForData = false;
            useClearDataChannel = false;
            useAuthSsl = false;
            useProtWhenImplicit = true;
            stopSslBeforeDisconnecting = false;
            disconnectDataOnSslComplete = false;
            reuseSslSessionInDataChannel = true;
            reusePiSslSession = true;
            remoteFilePattern = "";
            dataChannel = null;
            currentAction = 0;
            transferType = 0;
            startByte = "0";
            ignoredEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            usePassiveMode = false;
            userName = "";
            proxyUser = "";
            proxyPassword = "";
            proxyType = 0;
            password = "";
            accountName = "";
            loggedIn = false;
            currentDirectory = "";
            remoteFile = "";
            renameTarget = "";
            singleLineCommandResponse = false;
            responseComplete = false;
            overwrite = true;
            appendToLocalFile = false;
            useEpsv = false;
            useEprt = false;
            connectDataFirst = false;
            useRemoteHostAddressForPassive = false;
            autoSelectDataIp = true;
            activeModePortAddress = "";
            maxDirEntries = -1;
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";
            dirEntryParser = null;
            customDirPattern = null;
            dirEntryPattern = "";
            dirEntrySizeIndex = -1;
            dirEntryFileDateIndex = -1;
            dirEntryNameIndex = -1;
            dirEntryDateIndex = -1;
            dataIpFilter = "";
            // The listing regexes are built from the composed constants above.
            unixListingPattern = new AlgorithmNameRegex(UnixListing, 5);
            ntListingPattern = new AlgorithmNameRegex(NtListing, 5);
            as400ListingPattern = new AlgorithmNameRegex(As400Listing, 5);
            eventSink = null;
            pendingActions = null;
            synchronizeDirEvents = true;
            dirEntries = new EntryList();
            calculatePercentDone = true;
            preserveFileTime = false;
            modeZEnabled = false;
            modeZCompressionLevel = 7;
            useMlsd = false;
            useMlst = false;
            checkTotalEntry = true;
            multilineResponse = "";
            virtualHostName = "";
            dataLocalPort = 0;
            AssignCallbacks(owner);
            Initialize();
        }

        /// <summary>
        /// Keeps the owner as eventSink only when it implements IJobSink, then lets the base class
        /// pick up its own handlers from the same object.
        /// </summary>
        public override void AssignCallbacks(object handlers)
        {
            if (handlers is IJobSink)
            {
                eventSink = (IJobSink)handlers;
            }
            base.AssignCallbacks(handlers);
        }

        /// <summary>
        /// Creates the event queue and the data channel on the shared SyncRoot, sets port 21, CRLF
        /// line endings and single-line reads, restores connection flags and properties, then
        /// clears URL-derived values. The reset action calls it again, so it must leave the object
        /// as if newly built.
        /// </summary>
        private void Initialize()
        {
            pendingActions = new PendingCall(this, SyncRoot);
            dataChannel = new LocalFileTransfer(this, SyncRoot);
            SetRemotePort(DefaultPort);
            SetSendPayload(SessionBase.CrLfBytes);
            SetSingleLineMode(true);
            currentAction = 0;
            transferType = 0;
            usePassiveMode = false;
            overwrite = true;
            useAuthSsl = false;
            useProtWhenImplicit = true;
            useEprt = false;
            useEpsv = false;
            connectDataFirst = false;
            autoSelectDataIp = true;
            useRemoteHostAddressForPassive = false;
            loggedIn = false;
            singleLineCommandResponse = false;
            ResetProperties();
            ConnectToUrl("");
        }

        /// <summary>
        /// Disposes the data channel before the base class releases the control connection.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (dataChannel != null)
            {
                dataChannel.Dispose();
            }
            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// Decodes one URL component by passing it through ByteBuffer2.Decode; null or zero-length
        /// input skips the buffer entirely.
        /// </summary>
        private string DecodeUrlPart(string value)
        {
            if (PemEncodingHelper.IsNullOrZeroLength(value))
            {
                return "";
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.AppendText(value);
            buffer.Decode();
            return buffer.ToText();
        }

        private bool ParseUrl(string url)
        {
            bool implicitSsl = false;
            bool ipv6 = false;
            string user = "";
            string pass = "";
            string host = "";
            int port = DefaultPort;
            string directory = "";
            string file = "";
            string type = "";
            int index;
            try
            {
                url = CHTTPContextWrapper.TrimString<string>(url, '"', 11);
                if (TripleDesHelper.MatchStrings<string, string>(url, "ftp://", 306, 257))
                {
                    url = PemEncodingHelper.SubstringFrom(url, StringLengthHelper.LengthOf<string>("", 876, 847));
                    port = DefaultPort;
                }
                else if (TripleDesHelper.MatchStrings<string, string>(url, "ftps://", 1005, 990))
                {
                    url = PemEncodingHelper.SubstringFrom(url, StringLengthHelper.LengthOf<string>("", 118, 85));
                    implicitSsl = true;
                    port = ImplicitSslPort;
                }
                else
                {
                    return false;
                }

                // The credentials are the text before the first '@'; they split on ':' into a user
                // and an optional password, and any other number of parts, such as a password
                // containing ':', rejects the URL.
                if (TripleDesHelper.MatchStrings<string, string>(url, "@", 20, 37))
                {
                    index = CHTTPContextWrapper.IndexOfString<string, string>(url, "@", 812, '̇');
                    string credentials = PemEncodingHelper.SubstringRange(url, 0, index);
                    url = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(url, index + 1), 'ǂ', 491);
                    string[] parts = PemEncodingHelper.SplitDefault(credentials, ":");
                    if (parts.Length != 2 && parts.Length != 1)
                    {
                        return false;
                    }
                    user = parts[0];
                    pass = parts.Length > 1 ? parts[1] : "";
                }

                // The host and optional port are the text before the first '/'; the rest, starting
                // with that slash, remains as the path.
                if (TripleDesHelper.MatchStrings<string, string>(url, "/", 407, 422))
                {
                    index = CHTTPContextWrapper.IndexOfString<string, string>(url, "/", 452, 'ǯ');
                    string hostPart = PemEncodingHelper.SubstringRange(url, 0, index);
                    url = PemEncodingHelper.SubstringFrom(url, index);
                    index = StringFinder.LastIndexOf<string, string>(hostPart, ":", 's', 114);
                    int bracket = StringFinder.LastIndexOf<string, string>(hostPart, "]", 'Ͽ', 1022);
                    // A ':' counts as the port separator only after the last ']', so colons inside
                    // a bracketed IPv6 address are left alone: [::1]:2121 gives port 2121, while
                    // [::1] keeps the default port.
                    if (index > 0 && index > bracket)
                    {
                        string portText = PemEncodingHelper.SubstringFrom(hostPart, index + 1);
                        hostPart = PemEncodingHelper.SubstringRange(hostPart, 0, index);
                        port = SshCertificateStore.LookupTableIndex<string>(portText, 'ə', 556);
                    }
                    hostPart = CHTTPContextWrapper.TrimString<string>(hostPart, 'ͣ', 842);
                    // Brackets are removed and mark the host as IPv6, which later makes
                    // OpenDataConnection use EPSV and EPRT.
                    if (TripleDesHelper.MatchStrings<string, string>(hostPart, "[", 280, 299) && Poly1305Mac.EndsWithText<string, string>(hostPart, "]", 'Ɵ', 'Ʒ'))
                    {
                        host = PemEncodingHelper.SubstringRange(hostPart, 1, StringLengthHelper.LengthOf<string>(hostPart, 821, 790) - 1);
                        ipv6 = true;
                    }
                    else
                    {
                        host = hostPart;
                    }
                }

                // The suffix after the last ';' must match 'type' followed by '='; the value is
                // cut at any '+' and lower-cased, and anything else rejects the URL.
                if (TripleDesHelper.MatchStrings<string, string>(url, ";", 253, 204))
                {
                    index = StringFinder.LastIndexOf<string, string>(url, ";", 'ͤ', 869);
                    type = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(url, index + 1), '`', 73);
                    url = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(url, 0, index), 'ơ', 392);
                    if (!TripleDesHelper.MatchStrings<string, string>(type, "type", 252, 207))
                    {
                        return false;
                    }
                    type = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(type, 4), '\u0004', 45);
                    if (!TripleDesHelper.MatchStrings<string, string>(type, "=", 810, 793))
                    {
                        return false;
                    }
                    type = CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(type, 1), 'ή', 903);
                    index = CHTTPContextWrapper.IndexOfString<string, string>(type, "+", 207, 'ä');
                    if (index >= 0)
                    {
                        type = PemEncodingHelper.SubstringRange(type, 0, index);
                    }
                    type = LocalFileTransfer.ToLowerText<string>(type, 312, 'Ĵ');
                }

                // The last '/' divides directory from file: /pub/docs/a.txt gives /pub/docs and
                // a.txt, and /a.txt gives / and a.txt.
                index = StringFinder.LastIndexOf<string, string>(url, "/", 'µ', 180);
                if (index == 0)
                {
                    directory = "/";
                    file = PemEncodingHelper.SubstringFrom(url, 1);
                }
                else
                {
                    directory = PemEncodingHelper.SubstringRange(url, 0, index);
                    file = PemEncodingHelper.SubstringFrom(url, index + 1);
                }
            }
            catch (Exception)
            {
                return false;
            }

            SetIPv6Enabled(ipv6);
            SetModeActive(implicitSsl);
            SetUserName(DecodeUrlPart(user));
            SetPassword6(DecodeUrlPart(pass));
            SetRemoteHost(DecodeUrlPart(host));
            SetRemotePort(port);
            SetCurrentDirectoryPath(DecodeUrlPart(directory));
            SetRemoteFileName(DecodeUrlPart(file));
            if (type.Equals("i"))
            {
                SetTransferType(TransferTypeBinary);
            }
            return true;
        }

        /// <summary>
        /// Stores the text as the host first, so a plain host name without a scheme still works; a
        /// URL that parses then replaces the host and fills in the other fields.
        /// </summary>
        public void ConnectToUrl(string url)
        {
            SetRemoteHost(url);
            ParseUrl(url);
        }

        /// <summary>
        /// Sets the flag that makes logon send CCC, and when turning it on also sets
        /// GracefullyShutDownSSL=true through QueryProperty.
        /// </summary>
        public void SendAndAwaitResponse(bool value)
        {
            useSslForData = value;
            if (value)
            {
                ((SessionBase)this).QueryProperty("GracefullyShutDownSSL=true");
            }
        }

        public bool GetSyncFlag()
        {
            return useSslForData;
        }

        public void SetUseClearDataChannel(bool value)
        {
            useClearDataChannel = value;
        }

        public bool IsIndenting()
        {
            return useClearDataChannel;
        }

        public void SetUseAuthSsl(bool value)
        {
            useAuthSsl = value;
        }

        public bool GetCompressionId()
        {
            return useAuthSsl;
        }

        public bool GetResponseText()
        {
            return disconnectDataOnSslComplete;
        }

        public void SetActive(bool value)
        {
            disconnectDataOnSslComplete = value;
        }

        public bool GetBuffer()
        {
            return reuseSslSessionInDataChannel;
        }

        public void SetReuseSslSession(bool value)
        {
            reuseSslSessionInDataChannel = value;
        }

        public bool IsReusePiSslSession()
        {
            return reusePiSslSession;
        }

        public void SetAllowNulls(bool value)
        {
            reusePiSslSession = value;
        }

        /// <summary>
        /// Runs the reset action, which throws while connected and otherwise calls Initialize
        /// again.
        /// </summary>
        public override void ResetState()
        {
            PerformAction(ActionReset);
        }

        /// <summary>
        /// Runs the abort action: while another action runs it sends ABOR and waits for that action
        /// to end; with nothing running it returns at once.
        /// </summary>
        public void ReceiveAll()
        {
            PerformAction(ActionAbort);
        }

        /// <summary>
        /// Appends the local file or upload stream to remoteFile with APPE.
        /// </summary>
        public void GetTargetPath()
        {
            PerformAction(ActionAppend);
        }

        /// <summary>
        /// Sets the remote name and deletes that file with DELE.
        /// </summary>
        public void SendCommandAndWait(string fileName)
        {
            SetRemoteFileName(fileName);
            PerformAction(ActionDeleteFile);
        }

        /// <summary>
        /// Downloads remoteFile into OutputPath or into the download stream.
        /// </summary>
        public void EndAllElements()
        {
            PerformAction(ActionDownload);
        }

        /// <summary>
        /// Interrupts through RaiseInterrupted, which runs the idle action: the running action is
        /// stopped without sending ABOR.
        /// </summary>
        public override void Interrupt()
        {
            RaiseInterrupted();
        }

        /// <summary>
        /// Lists names into dirEntries with NLST, MLSD or MLST, chosen by the UseMLSD and UseMLST
        /// flags.
        /// </summary>
        public void GetCompressionLevel()
        {
            PerformAction(ActionListNames);
        }

        /// <summary>
        /// Lists full entries with LIST, MLSD or MLST, chosen by the same flags.
        /// </summary>
        public void RequestRename()
        {
            PerformAction(ActionListDetails);
        }

        /// <summary>
        /// Runs the logoff action, which sends QUIT and closes the connection.
        /// </summary>
        public void RequestMkdir()
        {
            PerformAction(ActionLogoff);
        }

        /// <summary>
        /// Runs the logon action, which connects and logs in.
        /// </summary>
        public void RequestRmdir()
        {
            PerformAction(ActionLogon);
        }

        /// <summary>
        /// Creates a directory with MKD; the name travels through remoteFile and replaces it.
        /// </summary>
        public void GetAttributeValue(string directory)
        {
            SetRemoteFileName(directory);
            PerformAction(ActionMakeDirectory);
        }

        /// <summary>
        /// Removes a directory with RMD; the name also replaces remoteFile.
        /// </summary>
        public void SetFileHashAlgorithm(string directory)
        {
            SetRemoteFileName(directory);
            PerformAction(ActionRemoveDirectory);
        }

        /// <summary>
        /// Renames remoteFile to the given name with RNFR followed by RNTO.
        /// </summary>
        public void SendText(string newName)
        {
            renameTarget = newName;
            PerformAction(ActionRenameFile);
        }

        /// <summary>
        /// Uploads with STOU, which unlike STOR and APPE does not require a remote name.
        /// </summary>
        public void RequestSetTransferModeZ()
        {
            PerformAction(ActionStoreUnique);
        }

        /// <summary>
        /// Uploads the local file or upload stream to remoteFile with STOR.
        /// </summary>
        public void RequestGetFileTime()
        {
            PerformAction(ActionUpload);
        }

        /// <summary>
        /// A non-null upload stream clears OutputPath, so the stream rather than a local file is
        /// sent.
        /// </summary>
        public void SetUploadStream(StreamAdapter stream)
        {
            SetInputStream(stream);
            if (stream != null)
            {
                OutputPath = "";
            }
        }

        /// <summary>
        /// Wraps a byte array in a ByteStream2 and makes it the upload stream.
        /// </summary>
        public void SetUploadBytes(byte[] data)
        {
            SetUploadStream(new ByteStream2(data));
        }

        /// <summary>
        /// A non-null download stream clears OutputPath, so received data goes to the stream rather
        /// than a local file.
        /// </summary>
        public void SetDownloadStream(StreamAdapter stream)
        {
            SetLocalStream(stream);
            if (stream != null)
            {
                OutputPath = "";
            }
        }

        /// <summary>
        /// Reads or writes one named setting: a query returns the current value as text, a write
        /// stores the new value and returns an empty string, and any key not listed here goes to
        /// the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader entry)
        {
            // Two key names for the same setting.
            if (entry.MatchesKey("BlockConnectOnPASV") || entry.MatchesKey("ConnectDIFirst"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)IsConnectDataFirst(), 620, 553);
                }
                SetConnectDataFirst(entry.GetBool());
            }
            else if (entry.MatchesKey("MultilineBanner"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)multilineBanner, 626, 567);
                }
                multilineBanner = entry.GetBool();
            }
            else if (entry.MatchesKey("FTPProxyType"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)proxyType, 310, 371);
                }
                proxyType = entry.GetInt();
            }
            else if (entry.MatchesKey("FTPProxyUser"))
            {
                if (entry.IsQuery())
                {
                    return proxyUser;
                }
                proxyUser = entry.GetValue();
            }
            else if (entry.MatchesKey("FTPProxyPassword"))
            {
                if (entry.IsQuery())
                {
                    return proxyPassword;
                }
                proxyPassword = entry.GetValue();
            }
            else if (entry.MatchesKey("PortRange"))
            {
                if (entry.IsQuery())
                {
                    // The port range is kept by the data channel, read back through
                    // GetThreadCulture and written through ParseInteger.
                    return AtomFeed.ConcatValues<string, string>("", dataChannel.GetThreadCulture(), 368, 329);
                }
                dataChannel.ParseInteger(entry.GetValue());
            }
            else if (entry.MatchesKey("UseRemoteHostAddressForPassive"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)useRemoteHostAddressForPassive, 431, 490);
                }
                useRemoteHostAddressForPassive = entry.GetBool();
            }
            else if (entry.MatchesKey("ActiveModePORTAddress"))
            {
                if (entry.IsQuery())
                {
                    return AtomFeed.ConcatValues<string, string>("", activeModePortAddress, 137, 176);
                }
                activeModePortAddress = entry.GetString();
            }
            else if (entry.MatchesKey("MaxDirEntries"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)maxDirEntries, 837, 'ȿ');
                }
                // -1 means no limit; AddDirEntry applies the value.
                maxDirEntries = entry.GetInt();
            }
            else if (entry.MatchesKey("UseClearChannel") || entry.MatchesKey("UseClearCommandChannel"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)GetSyncFlag(), 102, 35);
                }
                SendAndAwaitResponse(entry.GetBool());
            }
            else if (entry.MatchesKey("UseClearDataChannel"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)IsIndenting(), 390, 451);
                }
                SetUseClearDataChannel(entry.GetBool());
            }
            else if (entry.MatchesKey("IgnorableErrors"))
            {
                if (entry.IsQuery())
                {
                    return PemEncodingHelper.JoinWithLastSeparator(ignorableErrors, ",");
                }
                // Comma-separated reply codes that ReadResponse compares with the first three
                // characters of an error reply; PerformAction empties the list after the next
                // action.
                ignorableErrors = PemEncodingHelper.SplitDefault(entry.GetString(), ",");
            }
            else if (entry.MatchesKey("IgnoreDISSLHandshakeErrors"))
            {
                // The query always answers false, and a written value is accepted and ignored.
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)false, 291, 358);
                }
            }
            else if (entry.MatchesKey("StopSSLBeforeDisconnecting"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)stopSslBeforeDisconnecting, 499, 438);
                }
                stopSslBeforeDisconnecting = entry.GetBool();
            }
            else if (entry.MatchesKey(""))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)GetCompressionId(), 888, 829);
                }
                SetUseAuthSsl(entry.GetBool());
            }
            else if (entry.MatchesKey("DisconnectDIWhenSSLComplete"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)GetResponseText(), 849, 788);
                }
                SetActive(entry.GetBool());
            }
            else if (entry.MatchesKey("ReuseSSLSessionInDI"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)GetBuffer(), 369, 308);
                }
                SetReuseSslSession(entry.GetBool());
            }
            else if (entry.MatchesKey("ReusePISSLSessionInDI"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)IsReusePiSslSession(), 969, 908);
                }
                SetAllowNulls(entry.GetBool());
            }
            else if (entry.MatchesKey("UseProtWhenImplicit"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)useProtWhenImplicit, 878, 362);
                }
                useProtWhenImplicit = entry.GetBool();
            }
            else if (entry.MatchesKey("UseEPSV"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)useEpsv, 748, 681);
                }
                useEpsv = entry.GetBool();
            }
            else if (entry.MatchesKey("UseEPRT"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)useEprt, 779, 846);
                }
                useEprt = entry.GetBool();
            }
            else if (entry.MatchesKey("SingleLineCommandResponse"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)singleLineCommandResponse, 901, 960);
                }
                singleLineCommandResponse = entry.GetBool();
            }
            else if (entry.MatchesKey("DirEntryFormat"))
            {
                // DirEntryFormat builds a ListingParser from the text, while DirEntryPattern below
                // sets the group-index regex through SetDirEntryFormat.
                if (entry.IsQuery())
                {
                    return dirEntryParser != null ? dirEntryParser.GetListingText() : "";
                }
                dirEntryParser = new ListingParser(entry.GetString());
            }
            else if (entry.MatchesKey("DirEntryPattern"))
            {
                if (entry.IsQuery())
                {
                    return GetDirEntryFormat();
                }
                SetDirEntryFormat(entry.GetString());
            }
            else if (entry.MatchesKey("IgnoreEntries"))
            {
                if (entry.IsQuery())
                {
                    return PemEncodingHelper.JoinWithLastSeparator(ignoredEntries, ",");
                }
                // Stored as given; ParseDirLine lower-cases both sides when it compares.
                ignoredEntries = PemEncodingHelper.SplitString(entry.GetString(), ",", true, false);
            }
            else if (entry.MatchesKey("CheckTotalEntry"))
            {
                if (entry.IsQuery())
                {
                    return checkTotalEntry ? "True" : "False";
                }
                checkTotalEntry = entry.GetBool();
            }
            else if (entry.MatchesKey("SynchronizeDIEvents"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)synchronizeDirEvents, 551, 610);
                }
                synchronizeDirEvents = entry.GetBool();
            }
            else if (entry.MatchesKey("CalculatePercentDone"))
            {
                if (entry.IsQuery())
                {
                    // The query reads calculatePercentDone through IsSynchronizeDirEvents.
                    return NumberBlock.JoinPair<object, object>("", (object)IsSynchronizeDirEvents(), 916, 977);
                }
                SetCalculatePercentDone(entry.GetBool());
            }
            else if (entry.MatchesKey("PreserveFileTime"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)IsPreserveFileTime(), 602, 543);
                }
                SetPreserveFileTime(entry.GetBool());
            }
            else if (entry.MatchesKey("FileTimeFormat"))
            {
                if (entry.IsQuery())
                {
                    return fileTimeFormat;
                }
                fileTimeFormat = entry.GetString();
            }
            else if (entry.MatchesKey("UseModeZ"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)IsTransferModeZ(), 239, 170);
                }
                SetTransferModeZ(entry.GetBool());
            }
            else if (entry.MatchesKey("ModeZCompressionLevel"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)GetModeZCompressionLevel(), 381, 312);
                }
                SetModeZCompressionLevel(entry.GetInt());
            }
            else if (entry.MatchesKey("DILinger"))
            {
                // The settings with DI in their names, and the upload and rate settings after
                // them, are forwarded to the data channel.
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.IsLinger(), 892, 825);
                }
                dataChannel.SetLinger(entry.GetBool());
            }
            else if (entry.MatchesKey("DILingerTime"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.GetLingerTime(), 10, 79);
                }
                dataChannel.SetLingerTime(entry.GetInt());
            }
            else if (entry.MatchesKey("DIMaxLineLength"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.GetSendBufferSize(), 941, 1000);
                }
                dataChannel.SetSendBufferSize(entry.GetInt());
            }
            else if (entry.MatchesKey("RealTimeUpload"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.IsAbsoluteTimeout(), 850, 791);
                }
                dataChannel.SetAbsoluteTimeout(entry.GetBool());
            }
            else if (entry.MatchesKey("RealTimeUploadAgeLimit"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.UpdateDeadline(), 252, 185);
                }
                dataChannel.SetRetryCount(entry.GetInt());
            }
            else if (entry.MatchesKey("MaxTransferRate"))
            {
                if (entry.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)dataChannel.GetMaxTransferRate(), 82, 23);
                }
                dataChannel.SetMaxTransferRate(entry.ParseLong());
            }
            else if (entry.MatchesKey("AppendToLocalFile"))
            {
                if (entry.IsQuery())
                {
                    return appendToLocalFile ? "True" : "False";
                }
                appendToLocalFile = entry.GetBool();
            }
            else if (entry.MatchesKey("UseMLSD"))
            {
                if (entry.IsQuery())
                {
                    return useMlsd ? "True" : "False";
                }
                useMlsd = entry.GetBool();
            }
            else if (entry.MatchesKey("UseMLST"))
            {
                if (entry.IsQuery())
                {
                    return useMlst ? "True" : "False";
                }
                useMlst = entry.GetBool();
            }
            else if (entry.MatchesKey("ActiveModeIP"))
            {
                if (entry.IsQuery())
                {
                    return AtomFeed.ConcatValues<string, string>("", activeModeIp, 9, 48);
                }
                activeModeIp = entry.GetString();
            }
            else if (entry.MatchesKey("DILocalPort"))
            {
                if (entry.IsQuery())
                {
                    return string.Concat("", dataLocalPort);
                }
                dataLocalPort = entry.GetInt();
            }
            else if (entry.MatchesKey("VirtualHostName"))
            {
                if (entry.IsQuery())
                {
                    return virtualHostName;
                }
                virtualHostName = entry.GetString();
            }
            else if (entry.MatchesKey("AutoSelectDataIP"))
            {
                if (entry.IsQuery())
                {
                    return autoSelectDataIp ? "True" : "False";
                }
                autoSelectDataIp = entry.GetBool();
            }
            else
            {
                return base.ApplyConfigProperty(entry);
            }
            return "";
        }

        /// <summary>
        /// Passes the path to ParseInteger, and when OutputPath is then non-empty clears
        /// InputStream, because uploads prefer InputStream over a local file.
        /// </summary>
        public void SetCurrentDirectory(string path)
        {
            ParseInteger(path);
            if (StringLengthHelper.LengthOf<string>(OutputPath, 934, 901) != 0)
            {
                InputStream = null;
            }
        }

        /// <summary>
        /// Returns calculatePercentDone.
        /// </summary>
        public bool IsSynchronizeDirEvents()
        {
            return calculatePercentDone;
        }

        public void SetCalculatePercentDone(bool value)
        {
            calculatePercentDone = value;
        }

        public bool IsPreserveFileTime()
        {
            return preserveFileTime;
        }

        public void SetPreserveFileTime(bool value)
        {
            preserveFileTime = value;
        }

        private bool IsConnectDataFirst()
        {
            return connectDataFirst;
        }

        private void SetConnectDataFirst(bool value)
        {
            connectDataFirst = value;
        }

        /// <summary>
        /// Applies the timeout to both connections while holding SyncRoot, so the change waits
        /// until no action step holds the lock.
        /// </summary>
        public override void SetTimeoutValue(int value)
        {
            object lockObject;
            HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 748, 'ˊ');
            try
            {
                if (dataChannel != null)
                {
                    dataChannel.SetTimeoutValue(value);
                }
                base.SetTimeoutValue(value);
            }
            finally
            {
                CipherBlock2048.ExitLock<object>(lockObject, 631, 'ɹ');
            }
        }

        /// <summary>
        /// Applies the receive buffer size to both connections under SyncRoot.
        /// </summary>
        public override void SetInBufferSize(int value)
        {
            object lockObject;
            HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 853, 'ͳ');
            try
            {
                base.SetInBufferSize(value);
                dataChannel.SetInBufferSize(value);
            }
            finally
            {
                CipherBlock2048.ExitLock<object>(lockObject, 820, '̺');
            }
        }

        /// <summary>
        /// Applies the send buffer size to both connections under SyncRoot.
        /// </summary>
        public override void SetOutBufferSize(int value)
        {
            object lockObject;
            HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 141, '«');
            try
            {
                base.SetOutBufferSize(value);
                dataChannel.SetOutBufferSize(value);
            }
            finally
            {
                CipherBlock2048.ExitLock<object>(lockObject, 809, '̧');
            }
        }

        /// <summary>
        /// Restores user-visible settings and per-session state to their defaults, including new
        /// listing regexes and an empty entry list; passive mode, EPSV, EPRT and the other
        /// connection flags are reset by Initialize instead.
        /// </summary>
        private void ResetProperties()
        {
            remoteFile = "";
            currentDirectory = "";
            OutputPath = "";
            accountName = "";
            password = "";
            userName = "";
            calculatePercentDone = true;
            preserveFileTime = false;
            useSslForData = false;
            useClearDataChannel = false;
            stopSslBeforeDisconnecting = false;
            disconnectDataOnSslComplete = false;
            reuseSslSessionInDataChannel = true;
            reusePiSslSession = true;
            remoteFilePattern = "";
            startByte = "0";
            ignoredEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            proxyUser = "";
            proxyPassword = "";
            proxyType = 0;
            renameTarget = "";
            responseComplete = false;
            appendToLocalFile = false;
            activeModePortAddress = "";
            maxDirEntries = -1;
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";
            dirEntryParser = null;
            customDirPattern = null;
            dirEntryPattern = "";
            dirEntrySizeIndex = -1;
            dirEntryFileDateIndex = -1;
            dirEntryNameIndex = -1;
            dirEntryDateIndex = -1;
            dataIpFilter = "";
            unixListingPattern = new AlgorithmNameRegex(UnixListing, 5);
            ntListingPattern = new AlgorithmNameRegex(NtListing, 5);
            as400ListingPattern = new AlgorithmNameRegex(As400Listing, 5);
            synchronizeDirEvents = true;
            dirEntries = new EntryList();
            modeZEnabled = false;
            modeZCompressionLevel = 7;
            useMlsd = false;
            useMlst = false;
            checkTotalEntry = true;
            multilineResponse = "";
            virtualHostName = "";
            dataLocalPort = 0;
        }

        /// <summary>
        /// Sets the overwrite flag that downloads check before replacing an existing local file.
        /// </summary>
        public void SetDirEntryFilterDisabled(bool value)
        {
            overwrite = value;
        }

        public bool IsDirEntryFilterDisabled()
        {
            return overwrite;
        }

        public string GetDirEntryFormat()
        {
            return dirEntryPattern;
        }

        /// <summary>
        /// Parses 'name,size,date,dirgroup[=dirvalue]|regex'. Example: '5,3,4,1=d|regex' makes
        /// group 5 the name, group 3 the size and group 4 the date, and marks an entry as a
        /// directory when group 1 equals 'd'. Null or zero-length text drops only the regex and
        /// keeps the earlier group numbers, and the text is stored either way for
        /// GetDirEntryFormat.
        /// </summary>
        public void SetDirEntryFormat(string value)
        {
            if (value == null || StringLengthHelper.LengthOf<string>(value, 592, 627) == 0)
            {
                customDirPattern = null;
            }
            else
            {
                int separator = CHTTPContextWrapper.IndexOfString<string, string>(value, "|", 424, 'ƃ');
                string[] parts = PemEncodingHelper.SplitWithOptions(PemEncodingHelper.SubstringRange(value, 0, separator), ",", true);
                dirEntryNameIndex = SshCertificateStore.LookupTableIndex<string>(parts[0], '\u001D', 104);
                dirEntrySizeIndex = SshCertificateStore.LookupTableIndex<string>(parts[1], 'Ä', 177);
                dirEntryFileDateIndex = SshCertificateStore.LookupTableIndex<string>(parts[2], '\u0019', 108);
                string[] dirItem = PemEncodingHelper.SplitWithOptions(parts[3], "=", true);
                dirEntryDateIndex = SshCertificateStore.LookupTableIndex<string>(dirItem[0], 'ȑ', 612);
                dataIpFilter = "";
                if (dirItem.Length > 1)
                {
                    dataIpFilter = dirItem[1];
                }
                // The regex is everything after the first '|', so a '|' inside the regex stays
                // part of it.
                customDirPattern = new AlgorithmNameRegex(PemEncodingHelper.SubstringFrom(value, separator + 1), 5);
            }
            dirEntryPattern = value;
        }

        /// <summary>
        /// Runs the existence check for another remote name, and restores the previous remoteFile
        /// even when the check throws.
        /// </summary>
        public bool SendCommandWithRestore(string fileName)
        {
            string previous = GetRemoteFileName();
            SetRemoteFileName(fileName);
            try
            {
                return ExecuteQueuedCommands();
            }
            finally
            {
                SetRemoteFileName(previous);
            }
        }

        /// <summary>
        /// Reports whether a name listing of remoteFile returns at least one entry. It logs on
        /// first when disconnected and lifts the entry cap so a MaxDirEntries of 0 cannot hide
        /// results. Any failure counts as false, and in every case the stored error and the entries
        /// are cleared and maxDirEntries is restored.
        /// </summary>
        public bool ExecuteQueuedCommands()
        {
            if (!IsConnected())
            {
                RequestRmdir();
            }
            int previousMax = maxDirEntries;
            maxDirEntries = -1;
            try
            {
                try
                {
                    WaitUntilDeadline();
                    GetCompressionLevel();
                    return dirEntries.GetCount() > 0;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                SetError(null);
                TableInfoCollection.ClearArrayList<ArrayList>(dirEntries, 729, 698);
                maxDirEntries = previousMax;
            }
            return false;
        }

        /// <summary>
        /// Sends a command and waits for its final reply, throwing on a 4xx or 5xx reply.
        /// </summary>
        private void SendFtpCommand(string command)
        {
            WriteFtpCommand(command, null, false, true);
        }

        private void SendFtpCommand(string command, string argument)
        {
            WriteFtpCommand(command, argument, false, true);
        }

        /// <summary>
        /// Same, but a 1xx reply ends the wait when acceptPreliminary is set.
        /// </summary>
        private void SendFtpCommand(string command, string argument, bool acceptPreliminary)
        {
            WriteFtpCommand(command, argument, acceptPreliminary, true);
        }

        /// <summary>
        /// Writes one command line and, when waitForResponse is set, reads its reply through
        /// ReadResponse.
        /// </summary>
        private void WriteFtpCommand(string command, string argument, bool acceptPreliminary, bool waitForResponse)
        {
            string line = command;
            if (argument != null && StringLengthHelper.LengthOf<string>(argument, 1003, 968) > 0)
            {
                // CR and LF are removed so an argument cannot end the line early and start a
                // second command.
                argument = argument.Replace("\r", "").Replace("\n", "");
                line = MessageBuilder.Format<string, string, string>(line, " ", argument, 270, 'ů');
            }
            // The status event shows PASS with a masked argument; every other command is shown in
            // full.
            OnStatus(0, command == "PASS" ? command + " ********" : line);
            // Cleared before sending so that PerformAction can tell at the end whether this
            // command's reply was ever read.
            responseComplete = false;
            // Sends the line with CRLF appended through SetTls13SupportedGroups.
            SetTls13SupportedGroups(AtomFeed.ConcatValues<string, string>(line, "\r\n", 22, 47));
            // Login passes false here and reads the USER reply in its own loop.
            if (waitForResponse)
            {
                ReadResponse(acceptPreliminary);
            }
        }

        /// <summary>
        /// Decodes received bytes with the text decoding configured in the session settings.
        /// </summary>
        protected internal override string DecodeText(byte[] data, int offset, int length)
        {
            return ((SessionBase)this).Settings.DecodeBytes(data, offset, length);
        }

        /// <summary>
        /// Reads one complete reply and throws on an error reply.
        /// </summary>
        private void ReadResponse(bool acceptPreliminary)
        {
            ReadResponse(acceptPreliminary, true);
        }

        /// <summary>
        /// Reads lines until one completes a reply, then acts on its first digit: 1xx ends the wait
        /// only when acceptPreliminary is set, 2xx and 3xx succeed, 4xx and 5xx close the data
        /// channel and raise a protocol error unless the code is ignorable, and any other start
        /// raises an 'unexpected response' error. Errors are raised only when throwOnError is set,
        /// and only after responseComplete has been set true.
        /// </summary>
        private void ReadResponse(bool acceptPreliminary, bool throwOnError)
        {
            // Holds the three-digit code and a space while inside a multi-line reply; a zero first
            // character means no multi-line reply is open.
            char[] multilineCode = new char[5];
            bool done = false;
            Exception error = null;
            while (!done)
            {
                ReceiveUntilDone();
                OnStatus(1, ResponseText);
                // Empty lines are skipped without changing any state.
                if (StringLengthHelper.LengthOf<string>(ResponseText, 262, 293) == 0)
                {
                    continue;
                }

                if (multilineCode[0] == '\0')
                {
                    // A line such as '230-Welcome' opens a multi-line reply: its code plus a space
                    // becomes the terminator, multilineResponse is cleared, and this first line is
                    // not kept.
                    if (StringLengthHelper.LengthOf<string>(ResponseText, 724, 759) > 3 && TripleDesCore.GetCharAt<string>(ResponseText, 3, 45, 6) == '-')
                    {
                        // First line of a multi-line reply
                        multilineCode[0] = TripleDesCore.GetCharAt<string>(ResponseText, 0, 162, 137);
                        multilineCode[1] = TripleDesCore.GetCharAt<string>(ResponseText, 1, 330, 353);
                        multilineCode[2] = TripleDesCore.GetCharAt<string>(ResponseText, 2, 785, 826);
                        multilineCode[3] = ' ';
                        multilineCode[4] = '\0';
                        multilineResponse = "";
                        continue;
                    }
                }
                else
                {
                    // Inside a multi-line reply, only a line starting with the same three digits
                    // followed by a space, or by a zero character, closes it; every other line,
                    // including one with the same code and '-', is appended to multilineResponse
                    // with CRLF. Example: '211-Features', ' MDTM', '211 End' leaves ' MDTM' plus
                    // CRLF in multilineResponse and handles '211 End' as the reply.
                    bool isLastLine = multilineCode[0] == TripleDesCore.GetCharAt<string>(ResponseText, 0, 289, 266)
                        && multilineCode[1] == TripleDesCore.GetCharAt<string>(ResponseText, 1, 18, 57)
                        && multilineCode[2] == TripleDesCore.GetCharAt<string>(ResponseText, 2, 386, 425)
                        && (TripleDesCore.GetCharAt<string>(ResponseText, 3, 953, 914) == 0 || multilineCode[3] == TripleDesCore.GetCharAt<string>(ResponseText, 3, 461, 486));
                    if (!isLastLine)
                    {
                        multilineResponse = MessageBuilder.Format<string, string, string>(multilineResponse, ResponseText, "\r\n", 420, 'ǅ');
                        continue;
                    }
                    // Leaves multi-line state; the closing line falls through to the code switch
                    // below.
                    multilineCode[0] = '\0';
                }

                switch (TripleDesCore.GetCharAt<string>(ResponseText, 0, 259, 296))
                {
                    case '1':
                        // A preliminary reply first raises any error the data channel has already
                        // stored.
                        dataChannel.ThrowPendingErrors();
                        if (acceptPreliminary)
                        {
                            done = true;
                        }
                        break;
                    case '2':
                    case '3':
                        done = true;
                        break;
                    case '4':
                    case '5':
                        // Waits out a pending data connection attempt before closing the channel;
                        // if it is not connected afterward, its state is reset to 0.
                        while (dataChannel.IsConnecting())
                        {
                            dataChannel.WaitUntilDeadline();
                        }
                        dataChannel.ProcessConnection(false, false);
                        if (!dataChannel.IsConnected())
                        {
                            dataChannel.SetState(0);
                        }
                        string code = PemEncodingHelper.SubstringRange(ResponseText, 0, 3);
                        // Example: with IgnorableErrors set to '550', a '550 No such file' reply
                        // ends the wait without raising anything.
                        if (PemEncodingHelper.ContainsObject(ignorableErrors, code))
                        {
                            throwOnError = false;
                        }
                        if (throwOnError)
                        {
                            error = new OpmlException(ProtocolErrorCode, AtomFeed.ConcatValues<string, string>("FTP protocol error: ", ResponseText, 971, 1010));
                        }
                        done = true;
                        break;
                    default:
                        if (throwOnError)
                        {
                            error = new OpmlException(ProtocolErrorCode, "Unexpected server response: " + ResponseText);
                        }
                        done = true;
                        break;
                }
            }
            responseComplete = true;
            // The error is raised only after the whole reply has been consumed, so the next
            // command starts at a fresh reply.
            if (throwOnError && error is OpmlException)
            {
                throw (OpmlException)error;
            }
        }

        /// <summary>
        /// Null is stored as an empty string, as in the other text setters of this class.
        /// </summary>
        public void SetUserName(string value)
        {
            userName = value != null ? value : "";
        }

        public string GetUserName()
        {
            return userName;
        }

        public void SetPassword6(string value)
        {
            password = value != null ? value : "";
        }

        public string GetPassword()
        {
            return password;
        }

        public void SetAccountName(string value)
        {
            accountName = value != null ? value : "";
        }

        public string GetAccountName()
        {
            return accountName;
        }

        /// <summary>
        /// Stores the directory and, when connected, changes to it at once (CWD, or CDUP for '..');
        /// otherwise the logon action changes to it after login. Throws BusyErrorCode while another
        /// action runs.
        /// </summary>
        public void SetCurrentDirectoryPath(string path)
        {
            if (currentAction != 0)
            {
                throw new OpmlException(BusyErrorCode, "Busy performing current action.");
            }
            if (path == null)
            {
                path = "";
            }
            currentDirectory = path;
            if (IsConnected())
            {
                PerformAction(ActionChangeDirectory);
            }
        }

        /// <summary>
        /// When connected, asks the server with PWD and takes the text between the first two double
        /// quotes, so '257 "/pub" is current' gives /pub; a reply without quotes gives an empty
        /// result. While disconnected it returns the stored path.
        /// </summary>
        public string GetCurrentDirectory()
        {
            if (IsConnected())
            {
                currentDirectory = "";
                SendFtpCommand("PWD");
                // The loop stops just past the first quote, so start already indexes the first
                // character of the path.
                int start = 0;
                while (start < StringLengthHelper.LengthOf<string>(ResponseText, 308, 279))
                {
                    if (TripleDesCore.GetCharAt<string>(ResponseText, start++, 874, 833) == '"')
                    {
                        break;
                    }
                }
                int end = start;
                while (end < StringLengthHelper.LengthOf<string>(ResponseText, 588, 623) && TripleDesCore.GetCharAt<string>(ResponseText, end, 243, 216) != '"')
                {
                    end++;
                }
                currentDirectory = PemEncodingHelper.SubstringRange(ResponseText, start, end);
            }
            return currentDirectory;
        }

        public void SetRemoteFileName(string fileName)
        {
            remoteFile = fileName != null ? fileName : "";
        }

        public string GetRemoteFileName()
        {
            return remoteFile;
        }

        /// <summary>
        /// Turns an MDTM value 'yyyyMMddHHmmss[.fraction]' into text in fileTimeFormat. The digits
        /// after the dot are parsed as one whole number and used as milliseconds, and a fraction
        /// that fails to parse is ignored. The fixed-position fields build a DateTime of
        /// unspecified kind, which ToLocalTime treats as UTC, so the result is shown in local time.
        /// </summary>
        private string FormatFileTime(string value)
        {
            int milliseconds = 0;
            int dot = EntryAttributes.IndexOfChar<string>(value, '.', 139, '\u0092');
            if (dot > 0)
            {
                string fraction = PemEncodingHelper.SubstringFrom(value, dot + 1);
                try
                {
                    milliseconds = (int)PemEncodingHelper.ParseLong(fraction);
                }
                catch (Exception)
                {
                }
                value = PemEncodingHelper.SubstringRange(value, 0, dot);
            }
            DateTime time = new DateTime(
                SshCertificateStore.LookupTableIndex<string>(ZipEntry.ExtractSubstring<string>(value, 0, 4, 218, 'æ'), 'Ȝ', 617),
                SshCertificateStore.LookupTableIndex<string>(ZipEntry.ExtractSubstring<string>(value, 4, 2, 149, '©'), '¡', 212),
                SshCertificateStore.LookupTableIndex<string>(ZipEntry.ExtractSubstring<string>(value, 6, 2, 962, 'Ͼ'), '»', 206),
                int.Parse(ZipEntry.ExtractSubstring<string>(value, 8, 2, 476, 'Ǡ')),
                int.Parse(value.Substring(10, 2)),
                int.Parse(value.Substring(12)),
                milliseconds);
            return DateValue.FormatDate(time.ToLocalTime(), fileTimeFormat);
        }

        /// <summary>
        /// Same as ParseFileTime, but any failure, including a server error reply, gives an empty
        /// string instead of an exception.
        /// </summary>
        public string GetFileTimeSafe()
        {
            try
            {
                return ParseFileTime();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sends MDTM for remoteFile and drops the first four characters of the reply, the code and
        /// its space, before formatting.
        /// </summary>
        public string ParseFileTime()
        {
            PerformAction(ActionGetFileTime);
            string value = PemEncodingHelper.SubstringFrom(ResponseText, 4);
            if (fileTimeFormat != null && StringLengthHelper.LengthOf<string>(fileTimeFormat, 521, 554) > 0)
            {
                return FormatFileTime(value);
            }
            return value;
        }

        /// <summary>
        /// Same as ParseFileSize, but any failure gives 0 instead of an exception.
        /// </summary>
        public long GetFileSizeSafe()
        {
            try
            {
                return ParseFileSize();
            }
            catch (Exception)
            {
                return 0L;
            }
        }

        /// <summary>
        /// Sends SIZE for remoteFile and parses everything after the code and its space as a long,
        /// so '213 1048576' gives 1048576.
        /// </summary>
        public long ParseFileSize()
        {
            PerformAction(ActionGetFileSize);
            return ExponentPart.ToInt64<string>(PemEncodingHelper.SubstringFrom(ResponseText, 4), 720, '˦');
        }

        /// <summary>
        /// Sets usePassiveMode, which selects PASV or EPSV over PORT or EPRT.
        /// </summary>
        public void SetLoggedInFlag(bool value)
        {
            usePassiveMode = value;
        }

        /// <summary>
        /// Returns usePassiveMode.
        /// </summary>
        public bool IsLoggedIn()
        {
            return usePassiveMode;
        }

        public void SetTransferType(int value)
        {
            if (IsConnected())
            {
                if (value == TransferTypeAscii)
                {
                    PerformAction(ActionTypeAscii);
                }
                else if (value == TransferTypeBinary)
                {
                    PerformAction(ActionTypeBinary);
                }
            }
            transferType = value;
        }

        public int GetTransferType()
        {
            return transferType;
        }

        /// <summary>
        /// When connected, switches at once with MODE Z or MODE S; the stored flag also drives the
        /// next logon and each data connection.
        /// </summary>
        public void SetTransferModeZ(bool value)
        {
            if (IsConnected())
            {
                PerformAction(value ? ActionModeZ : ActionModeStream);
            }
            modeZEnabled = value;
        }

        public bool IsTransferModeZ()
        {
            return modeZEnabled;
        }

        /// <summary>
        /// The level is stored first so that the action sent while connected carries the new value.
        /// </summary>
        public void SetModeZCompressionLevel(int value)
        {
            modeZCompressionLevel = value;
            if (IsConnected())
            {
                PerformAction(ActionModeZLevel);
            }
        }

        public int GetModeZCompressionLevel()
        {
            return modeZCompressionLevel;
        }

        public string GetStartByte()
        {
            return startByte;
        }

        /// <summary>
        /// Null or empty text sets the offset back to '0', which also stops REST from being sent.
        /// </summary>
        public void SetStartByte(string value)
        {
            startByte = value == null || StringLengthHelper.LengthOf<string>(value, 577, 610) == 0 ? "0" : value;
        }

        /// <summary>
        /// When the session records to a file, gives the data channel its own record file named
        /// from that file, the data port and the current time in milliseconds: trace.log with port
        /// 5001 becomes trace_5001_&lt;millis&gt;.log, and a name without a dot just gets the
        /// suffix. For an active-mode argument the port is read from that argument, and a malformed
        /// argument leaves the data channel's record file unchanged.
        /// </summary>
        private void SetDataLogFile(int port, string portArgument, bool extended)
        {
            if (StringLengthHelper.LengthOf<string>(((ScriptSession)this).GetRecordFile(), 734, 765) <= 0)
            {
                return;
            }

            if (!PemEncodingHelper.IsNullOrZeroLength(portArgument))
            {
                if (extended)
                {
                    // The EPRT form '|1|addr|5001|' keeps the port in field 3 once the split keeps
                    // its empty first field.
                    string[] fields = PemEncodingHelper.SplitString(portArgument, "|", true, true);
                    if (fields.Length < 4)
                    {
                        return;
                    }
                    try
                    {
                        port = SshCertificateStore.LookupTableIndex<string>(fields[3], 'ʣ', 726);
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                }
                else
                {
                    // The PORT form 'h1,h2,h3,h4,19,137' gives 19*256+137 = 5001, building on the
                    // port passed in, which is 0 for this path.
                    string[] fields = PemEncodingHelper.SplitWithOptions(portArgument, ",", true);
                    if (fields.Length < 6)
                    {
                        return;
                    }
                    try
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            port *= 256;
                            port += SshCertificateStore.LookupTableIndex<string>(fields[4 + i], 'ΐ', 997);
                        }
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                }
            }

            int dot = StringFinder.LastIndexOf<string, string>(((ScriptSession)this).GetRecordFile(), ".", '˼', 765);
            // A dot at position 0 does not count, so such a name keeps its suffix at the end.
            if (dot > 0)
            {
                object[] parts = new object[6];
                parts[0] = ZipEntry.ExtractSubstring<string>(((ScriptSession)this).GetRecordFile(), 0, dot, 893, '́');
                parts[1] = "_";
                parts[2] = port;
                parts[3] = "_";
                parts[4] = Clock.CurrentTimeMillis();
                parts[5] = PaddedBlock.SliceFrom<string>(((ScriptSession)this).GetRecordFile(), dot, 'Ɍ', 535);
                dataChannel.SetRecordFile(TextValue2.JoinStrings(parts, 566, 'ȧ'));
            }
            else
            {
                object[] parts = new object[5];
                parts[0] = ((ScriptSession)this).GetRecordFile();
                parts[1] = "_";
                parts[2] = port;
                parts[3] = "_";
                parts[4] = Clock.CurrentTimeMillis();
                dataChannel.SetRecordFile(string.Concat(parts));
            }
        }

        /// <summary>
        /// Prepares the data channel for one transfer and tells the server where it is. It closes
        /// any earlier data connection and waits for it to go idle, copies the SSL setup from the
        /// control connection unless either side runs without SSL, then sends PASV or EPSV and
        /// starts connecting to the address in the reply, or listens locally and sends PORT or
        /// EPRT. Callers send REST and the transfer command afterward. Any failure resets the data
        /// channel state to 0 and is rethrown as OpmlException.
        /// </summary>
        private void OpenDataConnection()
        {
            dataChannel.ProcessConnection(false, false);
            // Polls every 20 ms while still honoring the session deadline through
            // WaitUntilDeadline.
            while (!dataChannel.IsIdle())
            {
                WaitUntilDeadline();
                dataChannel.WaitForMilliseconds(20);
            }

            dataChannel.CloseForReconnect();
            // No SSL on the data channel when the control connection has none or a clear data
            // channel was requested; otherwise explicit SSL with the control connection's
            // certificate, owner, flags, algorithm list, TLS settings and receive buffer size.
            if (GetConnectionMode() == SslNone || useClearDataChannel)
            {
                dataChannel.SetConnectionMode(SslNone);
            }
            else
            {
                dataChannel.SetConnectionMode(SslExplicit);
                dataChannel.SetLabel(GetLabel());
                dataChannel.SetPriority(GetPriority());
                dataChannel.SetWeight(GetWeight());
                dataChannel.SetClientCertificate(GetCachedSslCertificate());
                dataChannel.SetOwner(GetOwner());
                dataChannel.CopySslSettings(this);
                ((SessionBase)dataChannel).QueryProperty(AtomFeed.ConcatValues<string, string>("SSLSecurityFlags=", ((SessionBase)this).QueryProperty("SSLSecurityFlags"), 28, 37));
                ((SessionBase)dataChannel).QueryProperty(AtomFeed.ConcatValues<string, string>("SSLAlgorithmList=", ((SessionBase)this).QueryProperty("SSLAlgorithmList"), 951, 910));
                dataChannel.SetTls12SignatureAlgorithms(((ProxySocket)this).GetThreadCulture());
                dataChannel.SetTls12SupportedGroups(((ProxySocket)this).IsMasterThreadEnabled());
                dataChannel.SetAlpnExtension(base.GetAlpnExtension());
                dataChannel.SetAllowWeakDhKeys(GetAllowWeakDhKeys());
                dataChannel.SetInBufferSize(GetRecvBufferSize());
            }

            dataChannel.SetSslClientMode(true);
            dataChannel.SetSynchronizeEvents(((ProxySocket)this).IsSslEnabled());
            bool extendedPassive = useEpsv;
            bool extendedPort = useEprt;
            // IPv6 forces EPSV and EPRT, since PASV and PORT carry only four-part IPv4 addresses.
            if (IsIPv6Enabled())
            {
                extendedPassive = extendedPort = true;
                dataChannel.SetIPv6Enabled(true);
            }
            // The data channel binds to the same local host as the control connection when one is
            // configured.
            if (!PemEncodingHelper.IsNullOrZeroLength(localHost))
            {
                dataChannel.SetLocalHost(GetLocalHost());
            }
            // Hands the data channel the MODE Z flag and level, and the configured local port,
            // before it connects or listens.
            dataChannel.SetProgress(modeZEnabled, modeZCompressionLevel);
            dataChannel.SetLocalPort(dataLocalPort);

            try
            {
                if (usePassiveMode)
                {
                    if (extendedPassive)
                    {
                        SendFtpCommand("EPSV");
                    }
                    else
                    {
                        SendFtpCommand("PASV");
                    }

                    // Only a reply beginning with '22', as 227 or 229 do, is used; any other reply
                    // is reported as an error event and no data address is set.
                    if (TripleDesCore.GetCharAt<string>(ResponseText, 0, 604, 631) == '2' && TripleDesCore.GetCharAt<string>(ResponseText, 1, 987, 1008) == '2')
                    {
                        // The data channel gets its own copy of the firewall settings, and a
                        // failed clone is ignored.
                        if (firewallSettings == null)
                        {
                            dataChannel.SetFirewallSettings(null);
                        }
                        else
                        {
                            try
                            {
                                dataChannel.SetFirewallSettings((FirewallSettings)firewallSettings.Clone());
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // The arguments sit between the parentheses. For PASV without them,
                        // parsing starts after the four-character code prefix and runs to the end
                        // of the line, and both ends are trimmed to digits, so '227 Entering
                        // Passive Mode (h1,h2,h3,h4,19,137)' yields the six numbers.
                        int start = CHTTPContextWrapper.IndexOfString<string, string>(ResponseText, "(", 341, 'ž') + 1;
                        int end = ArticleInfo.FindIndex<string, string>(ResponseText, ")", start, '͂', '̲');
                        if (!extendedPassive)
                        {
                            if (start == 0)
                            {
                                start = 4;
                            }
                            if (end == -1)
                            {
                                end = StringLengthHelper.LengthOf<string>(ResponseText, 433, 402);
                            }
                            while (start < StringLengthHelper.LengthOf<string>(ResponseText, 212, 247) && !CharClassifier.IsDigitChar(TripleDesCore.GetCharAt<string>(ResponseText, start, 348, 375), 'Ü', 171))
                            {
                                start++;
                            }
                            while (end > start && !CharClassifier.IsDigitChar(TripleDesCore.GetCharAt<string>(ResponseText, end - 1, 165, 142), '\\', 43))
                            {
                                end--;
                            }
                        }

                        string arguments = PemEncodingHelper.SubstringRange(ResponseText, start, end);
                        int port = 0;
                        string address = "";
                        if (extendedPassive)
                        {
                            // The EPSV reply '(|||5001|)' splits into empty, empty, empty, '5001'
                            // and empty fields, so field 3 is the port; the address comes from
                            // field 2 only when field 1 is non-empty, otherwise the control host
                            // is reused.
                            string[] fields = PemEncodingHelper.SplitString(arguments, "|", true, true);
                            if (fields.Length < 4)
                            {
                                throw new OpmlException(ProtocolErrorCode, "FTP protocol error: invalid server response to EPSV command.");
                            }
                            // The data address is the control address unless the server names one
                            if (StringLengthHelper.LengthOf<string>(fields[1], 346, 377) > 0)
                            {
                                address = fields[2];
                            }
                            else
                            {
                                address = GetRemoteHost();
                            }
                            try
                            {
                                port = SshCertificateStore.LookupTableIndex<string>(fields[3], 'ˤ', 657);
                            }
                            catch (FormatException ex)
                            {
                                throw new OpmlException(ProtocolErrorCode, MessageBuilder.Format<string, string, string>("FTP protocol error: cannot parse port (", OpmlException.GetErrorText(ex), ").", 678, 'ż'));
                            }
                        }
                        else
                        {
                            // PASV numbers 'h1,h2,h3,h4,19,137' give port 19*256+137 = 5001 and a
                            // four-part address from the first four numbers.
                            string[] fields = PemEncodingHelper.SplitWithOptions(arguments, ",", true);
                            if (fields.Length < 6)
                            {
                                throw new OpmlException(ProtocolErrorCode, "FTP protocol error: invalid server response to PASV command.");
                            }
                            try
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    port *= 256;
                                    port += SshCertificateStore.LookupTableIndex<string>(fields[4 + i], '\u008C', 249);
                                }
                            }
                            catch (FormatException ex)
                            {
                                throw new OpmlException(ProtocolErrorCode, MessageBuilder.Format<string, string, string>("FTP protocol error: cannot parse port (", OpmlException.GetErrorText(ex), ").", 863, '̾'));
                            }

                            // With AutoSelectDataIP the reported address is used unless
                            // ChoosePassiveAddress finds it private; otherwise
                            // UseRemoteHostAddressForPassive selects the control host; otherwise
                            // the four reported numbers are used as given.
                            if (autoSelectDataIp)
                            {
                                address = ChoosePassiveAddress(GetRemoteHost(), PemEncodingHelper.JoinRange(".", fields, 0, 4));
                            }
                            else if (useRemoteHostAddressForPassive)
                            {
                                address = GetRemoteHost();
                            }
                            else
                            {
                                address = PemEncodingHelper.JoinRange(".", fields, 0, 4);
                            }
                        }

                        // With the data channel in active mode and ReusePISSLSessionInDI on, an
                        // address equal to GetSocketInfo() is replaced by the control host when
                        // the control host differs from it.
                        if (dataChannel.IsModeActive() && IsReusePiSslSession())
                        {
                            if (XmlName.AreEqual<string, string>(address, GetSocketInfo(), 52, 67) && !XmlName.AreEqual<string, string>(GetRemoteHost(), GetSocketInfo(), 531, 612))
                            {
                                address = GetRemoteHost();
                            }
                        }

                        dataChannel.SetRemoteHost(address);
                        dataChannel.SetRemotePort(port);
                        // In passive mode the record file name takes the port straight from the
                        // reply.
                        SetDataLogFile(port, null, false);
                        // If the first call to IsWindowsPlatform throws an OpmlException, the
                        // failure is reported as an event and the call is repeated once with the
                        // local host binding cleared.
                        try
                        {
                            dataChannel.IsWindowsPlatform();
                        }
                        catch (OpmlException ex)
                        {
                            OnErrorReported(ex.GetCode(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            dataChannel.SetLocalHost("");
                            dataChannel.IsWindowsPlatform();
                        }

                        // With connectDataFirst, the caller's transfer command waits until the
                        // data connection is established.
                        if (connectDataFirst)
                        {
                            while (!dataChannel.IsConnected())
                            {
                                WaitUntilDeadline();
                            }
                        }
                    }
                    else
                    {
                        OnErrorReported(ProtocolErrorCode, "Unexpected server reply.");
                    }
                }
                else
                {
                    // In active mode the data channel starts listening first, so its local port is
                    // known before the argument is built.
                    dataChannel.Activate(true);
                    string portArgument = activeModePortAddress;
                    if (portArgument == null || StringLengthHelper.LengthOf<string>(portArgument, 112, 83) == 0)
                    {
                        int port = dataChannel.GetLocalPort();
                        string address = PemEncodingHelper.IsNullOrZeroLength(activeModeIp) ? dataChannel.GetLocalHost() : activeModeIp;
                        // EPRT argument '|family|address|port|' with family 1, or 2 for IPv6 with
                        // any '%zone' suffix removed, for example '|1|addr|5001|'.
                        if (extendedPort)
                        {
                            int family = 1;
                            if (IsIPv6Enabled())
                            {
                                family = 2;
                                int zone = CHTTPContextWrapper.IndexOfString<string, string>(address, "%", 562, 'ș');
                                if (zone > -1)
                                {
                                    address = PemEncodingHelper.SubstringRange(address, 0, zone);
                                }
                            }
                            object[] parts = new object[7];
                            parts[0] = "|";
                            parts[1] = family;
                            parts[2] = "|";
                            parts[3] = address;
                            parts[4] = "|";
                            parts[5] = port;
                            parts[6] = "|";
                            portArgument = TextValue2.JoinStrings(parts, 123, 'j');
                        }
                        else
                        {
                            // PORT argument: the address's dots become commas and the port splits
                            // into high and low bytes, so 5001 ends in ',19,137'.
                            string[] octets = PemEncodingHelper.SplitWithOptions(address, ".", true);
                            object[] parts = new object[5];
                            parts[0] = PemEncodingHelper.JoinWithSeparator(",", octets);
                            parts[1] = ",";
                            parts[2] = port / 256;
                            parts[3] = ",";
                            parts[4] = port % 256;
                            portArgument = string.Concat(parts);
                        }
                    }

                    // The record file name comes from the port inside the argument.
                    SetDataLogFile(0, portArgument, extendedPort);
                    if (extendedPort)
                    {
                        SendFtpCommand("EPRT", portArgument);
                    }
                    else
                    {
                        SendFtpCommand("PORT", portArgument);
                    }
                }
            }
            catch (Exception ex)
            {
                // Resets the data channel state before the error propagates, so PerformAction
                // never waits on a channel that was never set up.
                dataChannel.SetState(0);
                throw new OpmlException(ex);
            }
        }

        /// <summary>
        /// After each wait, a call on the worker thread delivers events that other threads queued,
        /// which is what lets DispatchPendingEvents return.
        /// </summary>
        internal override void WaitForMilliseconds(int timeout)
        {
            try
            {
                base.WaitForMilliseconds(timeout);
            }
            finally
            {
                if ((object)HashtableUtil.CurrentThread() == (object)((ScriptSession)this).WorkerThread && !pendingActions.IsIdle())
                {
                    pendingActions.Dispatch();
                }
            }
        }

        /// <summary>
        /// Called on a non-worker thread after it has queued an event: it wakes waiters on SyncRoot
        /// and waits in 20 ms steps until the queue is empty, so the event has been handled before
        /// the caller continues.
        /// </summary>
        private void DispatchPendingEvents()
        {
            object lockObject;
            HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 998, 'π');
            try
            {
                HashtableUtil.PulseAll(SyncRoot);
                while (!pendingActions.IsIdle())
                {
                    HashtableUtil.Wait(SyncRoot, 20);
                }
                HashtableUtil.PulseAll(SyncRoot);
            }
            finally
            {
                CipherBlock2048.ExitLock<object>(lockObject, 877, 'ͣ');
            }
        }

        /// <summary>
        /// Replaces a private address reported by the server with the control host: first octet 10,
        /// 172 with a second octet from 16 to 31, or 192 with 168. Any other address, and one equal
        /// to the control host, comes back unchanged.
        /// </summary>
        private string ChoosePassiveAddress(string remoteHost, string reportedAddress)
        {
            if (XmlName.AreEqual<string, string>(remoteHost, reportedAddress, 263, 368))
            {
                return remoteHost;
            }
            string[] octets = PemEncodingHelper.SplitWithOptions(reportedAddress, ".", true);
            int first = PemEncodingHelper.ParseIntFromField(octets[0]);
            int second = PemEncodingHelper.ParseIntFromField(octets[1]);
            // A private address reported by the server is replaced by the control address
            bool isPrivate = first == 10 || (first == 172 && second > 15 && second < 32) || (first == 192 && second == 168);
            return isPrivate ? remoteHost : reportedAddress;
        }

        /// <summary>
        /// Sets effectiveMode to the same fixed value whatever mode is configured.
        /// </summary>
        internal override void UpdateEffectiveMode()
        {
            effectiveMode = 3;
        }

        /// <summary>
        /// Opens the control connection according to the SSL mode, reads the greeting and sends
        /// HOST when a virtual host is set; on the explicit TLS path it also logs in and protects
        /// the data channel.
        /// </summary>
        private void StartControlConnection()
        {
            base.GetThreadUICulture();
            bool responseRead = false;
            bool hostSent = false;
            switch (GetConnectionMode())
            {
                case SslAutomatic:
                    // Automatic mode on port 21 takes the explicit path; on any other port it
                    // starts SSL at once, as implicit mode does.
                    if (GetRemotePort() == DefaultPort)
                    {
                        goto case SslExplicit;
                    }
                    StartSsl();
                    break;
                case SslExplicit:
                    // Explicit mode reads the greeting in clear text, sends AUTH and starts SSL
                    // only after the AUTH reply.
                    ReadResponse(false);
                    responseRead = true;
                    SendFtpCommand("AUTH", useAuthSsl ? "SSL" : "TLS");
                    StartSsl();
                    // With AUTH TLS, HOST, login and PROT P happen here inside the protected
                    // channel; with AUTH SSL they are left to the logon action.
                    if (!useAuthSsl)
                    {
                        if (!PemEncodingHelper.IsNullOrZeroLength(virtualHostName))
                        {
                            SendFtpCommand("HOST", virtualHostName);
                            hostSent = true;
                        }
                        Login();
                        if (!useClearDataChannel)
                        {
                            SendFtpCommand("PBSZ 0");
                            SendFtpCommand("PROT P");
                        }
                    }
                    break;
                case SslImplicit:
                    StartSsl();
                    break;
                case SslNone:
                    break;
            }

            // The other modes read the greeting only now, after any SSL start.
            if (!responseRead)
            {
                ReadResponse(false);
            }
            // HOST is sent once, here unless the explicit TLS path has already sent it.
            if (!hostSent && !PemEncodingHelper.IsNullOrZeroLength(virtualHostName))
            {
                SendFtpCommand("HOST", virtualHostName);
            }
        }

        /// <summary>
        /// Sends USER, PASS, the optional proxy login and ACCT according to the stored values, then
        /// marks the session as logged in even when no USER was needed.
        /// </summary>
        private void Login()
        {
            if (StringLengthHelper.LengthOf<string>(userName, 593, 626) > 0)
            {
                // USER is written without waiting so the loop below can skip blank lines and, with
                // MultilineBanner, banner lines that do not begin with a digit.
                WriteFtpCommand("USER", userName, false, false);
                do
                {
                    ReceiveUntilDone();
                    SetReadEnabled(false);
                    OnStatus(1, ResponseText);
                }
                while (StringLengthHelper.LengthOf<string>(ResponseText, 465, 498) == 0 || (multilineBanner && !CharClassifier.IsDigitChar(TripleDesCore.GetCharAt<string>(ResponseText, 0, 676, 655), 'Ţ', 277)));

                // A '220-' reply means greeting banner text arrived in place of the USER reply;
                // USER is sent again with the proxy user if set, or else with the part of the user
                // name before any '@'.
                if (TripleDesHelper.MatchStrings<string, string>(ResponseText, "220-", 527, 572))
                {
                    string user = proxyUser;
                    if (StringLengthHelper.LengthOf<string>(user, 680, 651) == 0)
                    {
                        int at = CHTTPContextWrapper.IndexOfString<string, string>(userName, "@", 389, 'Ʈ');
                        if (at > -1)
                        {
                            user = PemEncodingHelper.SubstringRange(userName, 0, at);
                        }
                        else
                        {
                            user = userName;
                        }
                    }
                    WriteFtpCommand("USER", user, false, true);
                }
                else if (TripleDesCore.GetCharAt<string>(ResponseText, 3, 421, 398) == '-')
                {
                    ReadResponse(false);
                }
                else
                {
                    // A single-line reply has already been read in full.
                    responseComplete = true;
                }
            }

            // PASS is sent when a password is set or when the server asked for one with 331, even
            // if the password is empty.
            if (StringLengthHelper.LengthOf<string>(password, 322, 353) > 0 || TripleDesHelper.MatchStrings<string, string>(ResponseText, "331", 316, 271))
            {
                SendFtpCommand("PASS", password);
            }

            // Proxy type 1 adds a second login for the proxy user after the server login.
            if (proxyType == 1 && StringLengthHelper.LengthOf<string>(proxyUser, 357, 326) > 0)
            {
                WriteFtpCommand("USER", proxyUser, false, true);
                if (StringLengthHelper.LengthOf<string>(proxyPassword, 1007, 972) > 0)
                {
                    SendFtpCommand("PASS", proxyPassword);
                }
            }

            if (accountName.Length > 0)
            {
                SendFtpCommand("ACCT", accountName);
            }

            loggedIn = true;
        }

        /// <summary>
        /// With true, connects and runs StartControlConnection unless already connected; with
        /// false, passes false to StartConnection and closes the data channel.
        /// </summary>
        public void SetControlConnectionState(bool connect)
        {
            if (connect)
            {
                if (!IsConnected())
                {
                    object[] parts = new object[5];
                    parts[0] = "Connecting to FTP server at ";
                    parts[1] = GetRemoteHost();
                    parts[2] = ":";
                    parts[3] = GetRemotePort();
                    parts[4] = ".";
                    OnStatus(2, TextValue2.JoinStrings(parts, 161, '°'));
                    SetTcpKeepAlive(true);
                    StartControlConnection();
                }
            }
            else
            {
                StartConnection(connect);
                dataChannel.ProcessConnection(false, false);
            }
        }

        /// <summary>
        /// Stores a raw command and runs the raw-command action; with empty text that action only
        /// reads one reply.
        /// </summary>
        public void SetRenameSource(string command)
        {
            remoteFilePattern = command != null ? command : "";
            PerformAction(ActionRawCommand);
        }

        /// <summary>
        /// Routes interrupts to the idle action, which stops a running action without sending ABOR.
        /// </summary>
        internal override void RaiseInterrupted()
        {
            PerformAction(ActionIdle);
        }

        public bool IsIdle()
        {
            return currentAction == 0;
        }

        public int GetCurrentAction()
        {
            return currentAction;
        }

        public void StartAction(int action)
        {
            PerformAction(action);
        }

        /// <summary>
        /// Runs one action from start to finish on the calling thread. Under SyncRoot it rejects a
        /// second action (abort and idle excepted), handles abort, idle and reset, and raises
        /// pending errors; it then logs on if needed, runs the action's commands under SyncRoot,
        /// waits for the data channel, closes owned streams, copies file times, reads any unread
        /// reply and clears currentAction. Every error is collected into one OpmlException raised
        /// at the very end, so cleanup always runs first.
        /// </summary>
        private void PerformAction(int action)
        {
            object lockObject;
            HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 900, '\u03A2');
            try
            {
                // Another action is running, so only abort and idle get through.
                if (currentAction != 0)
                {
                    if (action != ActionAbort && action != ActionIdle)
                    {
                        throw new OpmlException(BusyErrorCode, "Busy performing current action.");
                    }

                    bool aborting = action == ActionAbort;
                    bool abortSent = false;
                    if (action == ActionAbort)
                    {
                        try
                        {
                            // Sends this fixed byte sequence with OOB-inline mode on, then writes
                            // ABOR without waiting; its reply is read after the running action has
                            // ended.
                            byte[] interrupt = new byte[] { 255, 244, 255, 242 };
                            SetOobInline(true);
                            SendFirewallBytes(interrupt);
                            WriteFtpCommand("ABOR", null, false, false);
                            abortSent = true;
                        }
                        catch (OpmlException ex)
                        {
                            // If sending fails, the abort falls back to the idle path.
                            OnErrorReported(ProtocolErrorCode, AtomFeed.ConcatValues<string, string>("Failed to send ABOR command: ", OpmlException.GetErrorText(ex), 736, 729));
                            action = ActionIdle;
                        }
                    }

                    if (action == ActionIdle)
                    {
                        // Idle stops the control connection's current operation and closes the
                        // data channel.
                        base.RaiseInterrupted();
                        dataChannel.ProcessConnection(false, false);
                    }

                    // Waits for the running action to clear currentAction in 20 ms waits on
                    // SyncRoot; the limit is TimeoutValue times TimeoutMilliseconds, or 10000 ms
                    // when TimeoutValue is 0 or less, after which a timeout error is thrown.
                    if (aborting)
                    {
                        HashtableUtil.PulseAll(SyncRoot);
                        DateValue deadline = new DateValue().AddMilliseconds(((ScriptSession)this).TimeoutValue > 0 ? ((ScriptSession)this).TimeoutValue * ((ScriptSession)this).TimeoutMilliseconds : 10000);
                        while (currentAction != 0)
                        {
                            if (deadline.CompareTo2(DateValue.CreateDefault()) < 0)
                            {
                                throw new OpmlException(SessionBase.TimeoutErrorCode, "Timeout.");
                            }
                            HashtableUtil.Wait(SyncRoot, 20);
                        }
                    }

                    if (abortSent)
                    {
                        ReadResponse(false);
                    }
                    return;
                }

                // With nothing running, abort and idle do nothing.
                if (action == ActionIdle || action == ActionAbort)
                {
                    return;
                }

                // Reset rebuilds the session only while disconnected.
                if (action == ActionReset)
                {
                    if (IsConnected())
                    {
                        throw new OpmlException(BusyErrorCode, "Busy performing current action.");
                    }
                    Initialize();
                    return;
                }

                ThrowPendingErrors();
            }
            finally
            {
                CipherBlock2048.ExitLock<object>(lockObject, 739, '˭');
            }

            // Outside the lock, any action other than logon and logoff first logs on through a
            // nested call, which runs as a complete action of its own and clears currentAction
            // before this one sets it.
            if (!IsConnected())
            {
                switch (action)
                {
                    case ActionLogon:
                    case ActionLogoff:
                        break;
                    default:
                        PerformAction(ActionLogon);
                        break;
                }
            }

            currentAction = action;
            StreamAdapter uploadStream = null;
            StreamAdapter downloadStream = null;
            FileNode localFile = null;
            // A non-empty OutputPath selects a local file; otherwise the caller's download or
            // upload stream is used.
            if (StringLengthHelper.LengthOf<string>(OutputPath, 973, 1006) > 0)
            {
                localFile = new FileNode(OutputPath);
            }
            // Streams passed in by the caller are closed afterward only when maintainConnection is
            // set; streams opened here on a local file are always closed.
            bool closeStreams = maintainConnection;
            long offset = 0L;
            try
            {
                // An invalid StartByte stops the action with error 202 before anything is sent;
                // the parsed offset goes to the data channel for every action.
                if (startByte != null && StringLengthHelper.LengthOf<string>(startByte, 614, 581) > 0)
                {
                    offset = ExponentPart.ToInt64<string>(startByte, 15, '9');
                }
            }
            catch (FormatException ex)
            {
                throw new OpmlException(202, AtomFeed.ConcatValues<string, string>("Invalid StartByte: ", OpmlException.GetErrorText(ex), 271, 310));
            }
            dataChannel.SetOffset(offset);

            Exception error = null;
            try
            {
                HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 478, 'Ǹ');
                try
                {
                    switch (action)
                    {
                        case ActionLogon:
                            // Cleared so that Login runs below unless StartControlConnection
                            // already logged in on the explicit TLS path.
                            loggedIn = false;
                            SetControlConnectionState(true);
                            if (!loggedIn)
                            {
                                Login();
                            }
                            // PROT C when the data channel must stay clear; PROT P for implicit
                            // connections when UseProtWhenImplicit is set, using the same implicit
                            // test as StartControlConnection.
                            if (useClearDataChannel)
                            {
                                SendFtpCommand("PBSZ 0");
                                SendFtpCommand("PROT C");
                            }
                            else if (useProtWhenImplicit && (GetConnectionMode() == SslImplicit || (GetConnectionMode() == SslAutomatic && GetRemotePort() != DefaultPort)))
                            {
                                SendFtpCommand("PBSZ 0");
                                SendFtpCommand("PROT P");
                            }
                            // CCC returns the control channel to clear text after login, and the
                            // handshake state is reset to match.
                            if (useSslForData)
                            {
                                SendFtpCommand("CCC");
                                ResetHandshake();
                            }
                            // The transfer type and MODE Z chosen before connecting are applied
                            // now.
                            if (transferType == TransferTypeAscii)
                            {
                                SendFtpCommand("TYPE", "A");
                            }
                            else if (transferType == TransferTypeBinary)
                            {
                                SendFtpCommand("TYPE", "I");
                            }
                            if (modeZEnabled)
                            {
                                SendFtpCommand("MODE", "Z");
                                SendFtpCommand("OPTS MODE Z LEVEL", NumberBlock.JoinPair<object, object>("", (object)modeZCompressionLevel, 373, 304));
                            }
                            // A directory set before connecting falls into the change-directory
                            // case.
                            if (StringLengthHelper.LengthOf<string>(currentDirectory, 860, 895) != 0)
                            {
                                goto case ActionChangeDirectory;
                            }
                            break;

                        case ActionChangeDirectory:
                            // '..' uses CDUP and any other path CWD; cached entries are cleared
                            // because they came from the previous directory.
                            if (XmlName.AreEqual<string, string>(currentDirectory, "..", 448, 439))
                            {
                                SendFtpCommand("CDUP");
                            }
                            else
                            {
                                SendFtpCommand("CWD", currentDirectory);
                            }
                            TableInfoCollection.ClearArrayList<ArrayList>(dirEntries, 534, 629);
                            break;

                        case ActionLogoff:
                            // QUIT errors are stored with SetError rather than thrown, and the
                            // connection is closed in every case; when stopSslBeforeDisconnecting
                            // is set and handshakeStep is 3, the handshake is reset first.
                            if (IsConnected())
                            {
                                try
                                {
                                    try
                                    {
                                        SendFtpCommand("QUIT");
                                    }
                                    catch (OpmlException ex)
                                    {
                                        if (ex.GetCode() == SessionBase.TimeoutErrorCode)
                                        {
                                            OnStatus(2, "Forcing disconnection from FTP server.");
                                        }
                                        SetError(ex);
                                    }
                                }
                                finally
                                {
                                    if (stopSslBeforeDisconnecting && handshakeStep == 3)
                                    {
                                        ResetHandshake();
                                    }
                                    SetControlConnectionState(false);
                                }
                            }
                            break;

                        case ActionDownload:
                            // The overwrite check comes first, and appending bypasses it.
                            if (!overwrite && localFile != null && localFile.IsAccessible() && !appendToLocalFile)
                            {
                                throw new OpmlException(LocalFileExistsErrorCode, "LocalFile already exists and Overwrite is False.");
                            }
                            if (remoteFile == null || StringLengthHelper.LengthOf<string>(remoteFile, 48, 19) == 0)
                            {
                                throw new OpmlException(RemoteFileErrorCode, "Please specify a remote file for download.");
                            }
                            if (localFile != null)
                            {
                                // Resuming with StartByte above 0, or appending, needs an existing
                                // local file, and only in those cases is the file opened in append
                                // mode.
                                if (offset > 0L && !localFile.IsAccessible())
                                {
                                    throw new OpmlException(LocalFileErrorCode, "Local file does not exist and StartByte > 0");
                                }
                                if (appendToLocalFile && !localFile.IsAccessible())
                                {
                                    throw new OpmlException(LocalFileErrorCode, "Local file does not exist and AppendToLocalFile=True");
                                }
                                downloadStream = (StreamAdapter)(Stream)new WriteOnlyStreamAdapter(new FileOutputStream(localFile, offset > 0L || appendToLocalFile));
                                closeStreams = true;
                            }
                            else
                            {
                                downloadStream = LocalStream;
                            }

                            // The total starts at 0 and comes from SIZE when percentages are
                            // wanted; a failed SIZE is ignored and leaves progress without a
                            // total.
                            Segments[1].SetTotal(0L);
                            if (calculatePercentDone)
                            {
                                try
                                {
                                    SendFtpCommand("SIZE", remoteFile);
                                    Segments[1].SetTotal(ExponentPart.ToInt64<string>(PemEncodingHelper.SubstringFrom(ResponseText, 4), 711, '˱'));
                                }
                                catch (OpmlException)
                                {
                                }
                            }

                            // The data mode tells the channel whether to write into a stream or
                            // only raise data events.
                            dataChannel.SetState(downloadStream != null ? DataModeDownloadStream : DataModeDownloadEvents);
                            // Data connection setup with PASV or PORT must come before REST and
                            // RETR.
                            OpenDataConnection();
                            dataChannel.SetSource(downloadStream);
                            if (StringLengthHelper.LengthOf<string>(startByte, 362, 329) > 0 && !XmlName.AreEqual<string, string>(startByte, "0", 475, 428))
                            {
                                SendFtpCommand("REST", startByte);
                            }
                            SendFtpCommand("RETR", remoteFile);
                            // Waits until the data channel's AcquireMasterThread reports 0,
                            // honoring the session deadline meanwhile.
                            while (dataChannel.AcquireMasterThread() != 0)
                            {
                                WaitUntilDeadline();
                            }
                            break;

                        case ActionUpload:
                        case ActionAppend:
                            // Upload and append need a remote name and then share the unique-store
                            // code below.
                            if (remoteFile != null && StringLengthHelper.LengthOf<string>(remoteFile, 1012, 983) != 0)
                            {
                                goto case ActionStoreUnique;
                            }
                            throw new OpmlException(RemoteFileErrorCode, "Please specify a remote file for upload.");

                        case ActionStoreUnique:
                            if (localFile == null && InputStream == null)
                            {
                                throw new OpmlException(LocalFileErrorCode, "Please specify a local file for upload.");
                            }
                            // An upload stream takes precedence over the local file; the file size
                            // or the stream length becomes the progress total, and a stream that
                            // cannot report its length leaves the total unset.
                            uploadStream = InputStream;
                            Segments[1].SetTotal(0L);
                            if (uploadStream == null)
                            {
                                uploadStream = (StreamAdapter)(Stream)new ReadOnlyStreamAdapter(new FileStreamReader(localFile));
                                closeStreams = true;
                                if (calculatePercentDone)
                                {
                                    Segments[0].SetTotal(localFile.Size);
                                }
                            }
                            else if (calculatePercentDone)
                            {
                                try
                                {
                                    Segments[0].SetTotal(InputStream.GetLength());
                                }
                                catch (IOException)
                                {
                                }
                            }

                            // A restart offset skips that many bytes of the source, matching the
                            // REST sent below.
                            if (offset != 0L)
                            {
                                uploadStream.Seek(offset);
                            }
                            dataChannel.SetState(DataModeUpload);
                            OpenDataConnection();
                            dataChannel.SetStream(uploadStream);
                            if (StringLengthHelper.LengthOf<string>(startByte, 955, 920) > 0 && !XmlName.AreEqual<string, string>(startByte, "0", 935, 976))
                            {
                                SendFtpCommand("REST", startByte);
                            }
                            // The action decides between STOR, APPE and STOU after the shared
                            // setup.
                            switch (action)
                            {
                                case ActionUpload:
                                    SendFtpCommand("STOR", remoteFile);
                                    break;
                                case ActionAppend:
                                    SendFtpCommand("APPE", remoteFile);
                                    break;
                                case ActionStoreUnique:
                                    SendFtpCommand("STOU", remoteFile);
                                    break;
                            }
                            while (dataChannel.AcquireMasterThread() != 0)
                            {
                                WaitUntilDeadline();
                            }
                            break;

                        case ActionDeleteFile:
                            SendFtpCommand("DELE", remoteFile);
                            break;

                        case ActionRenameFile:
                            SendFtpCommand("RNFR", remoteFile);
                            SendFtpCommand("RNTO", renameTarget);
                            break;

                        case ActionListNames:
                            TableInfoCollection.ClearArrayList<ArrayList>(dirEntries, 750, 653);
                            // MLST answers over the control connection: its fact line sits inside
                            // the multi-line reply, begins with a space and is parsed in fact
                            // format 6. With MLSD, or with neither flag, a data connection carries
                            // MLSD or NLST output instead.
                            if (useMlst && !useMlsd)
                            {
                                SendFtpCommand("MLST", remoteFile);
                                if (StringLengthHelper.LengthOf<string>(multilineResponse, 723, 752) > 3 && TripleDesCore.GetCharAt<string>(multilineResponse, 0, 772, 815) == ' ')
                                {
                                    ParseDirLine(PemEncodingHelper.SubstringRange(multilineResponse, 1, StringLengthHelper.LengthOf<string>(multilineResponse, 369, 338) - StringLengthHelper.LengthOf<string>("", 781, 814)), 6);
                                }
                            }
                            else
                            {
                                dataChannel.SetState(useMlsd ? DataModeMachineList : DataModeNameList);
                                OpenDataConnection();
                                SendFtpCommand(useMlsd ? "MLSD" : "NLST", remoteFile);
                                while (dataChannel.AcquireMasterThread() != 0)
                                {
                                    WaitUntilDeadline();
                                }
                            }
                            break;

                        case ActionListDetails:
                            TableInfoCollection.ClearArrayList<ArrayList>(dirEntries, 958, 989);
                            // Same choice as for name listings, with LIST as the plain data
                            // command.
                            if (useMlst && !useMlsd)
                            {
                                SendFtpCommand("MLST", remoteFile);
                                if (StringLengthHelper.LengthOf<string>(multilineResponse, 799, 828) > 3 && TripleDesCore.GetCharAt<string>(multilineResponse, 0, 515, 552) == ' ')
                                {
                                    ParseDirLine(PemEncodingHelper.SubstringRange(multilineResponse, 1, StringLengthHelper.LengthOf<string>(multilineResponse, 800, 771) - StringLengthHelper.LengthOf<string>("", 645, 678)), 6);
                                }
                            }
                            else
                            {
                                dataChannel.SetState(useMlsd ? DataModeMachineList : DataModeList);
                                OpenDataConnection();
                                SendFtpCommand(useMlsd ? "MLSD" : "LIST", remoteFile);
                                while (dataChannel.AcquireMasterThread() != 0)
                                {
                                    WaitUntilDeadline();
                                }
                            }
                            break;

                        case ActionMakeDirectory:
                            SendFtpCommand("MKD", remoteFile);
                            break;

                        case ActionRemoveDirectory:
                            SendFtpCommand("RMD", remoteFile);
                            break;

                        case ActionTypeAscii:
                            SendFtpCommand("TYPE", "A");
                            // The stored type changes only after the server has accepted TYPE.
                            transferType = TransferTypeAscii;
                            break;

                        case ActionTypeBinary:
                            SendFtpCommand("TYPE", "I");
                            transferType = TransferTypeBinary;
                            break;

                        case ActionGetFileSize:
                            SendFtpCommand("SIZE", remoteFile);
                            break;

                        case ActionGetFileTime:
                            SendFtpCommand("MDTM", remoteFile);
                            break;

                        case ActionModeZ:
                            SendFtpCommand("MODE", "Z");
                            break;

                        case ActionModeStream:
                            SendFtpCommand("MODE", "S");
                            break;

                        case ActionModeZLevel:
                            SendFtpCommand("OPTS MODE Z LEVEL", NumberBlock.JoinPair<object, object>("", (object)modeZCompressionLevel, 23, 82));
                            break;

                        case ActionRawCommand:
                            // A raw command gets its reply with acceptPreliminary taken from
                            // SingleLineCommandResponse.
                            if (remoteFilePattern != null && StringLengthHelper.LengthOf<string>(remoteFilePattern, 469, 502) > 0)
                            {
                                SendFtpCommand(remoteFilePattern, null, singleLineCommandResponse);
                            }
                            else
                            {
                                ReadResponse(singleLineCommandResponse);
                            }
                            break;
                    }
                }
                finally
                {
                    CipherBlock2048.ExitLock<object>(lockObject, 951, 'ι');
                }
            }
            catch (IOException ex)
            {
                // IO failures become a local-file error, OpmlException values are wrapped, and
                // anything else becomes 'Unknown error' with code 0.
                error = new OpmlException(SessionBase.RecordFileErrorCode, AtomFeed.ConcatValues<string, string>("Could not open LocalFile: ", OpmlException.GetErrorText(ex), 165, 156));
            }
            catch (OpmlException ex)
            {
                error = new OpmlException((Exception)ex);
            }
            catch (Exception ex)
            {
                error = new OpmlException(ex, 0, AtomFeed.ConcatValues<string, string>("Unknown error: ", OpmlException.GetErrorText(ex), 662, 687));
            }

            // An error stored during the action, for example by a failed QUIT, is used when
            // nothing was thrown, and the stored slot is then cleared.
            if (error == null)
            {
                error = ((SessionBase)this).GetError();
            }
            SetError(null);

            try
            {
                try
                {
                    HmacMd5.ReleaseResources<object>(lockObject = SyncRoot, 175, '\u0089');
                    try
                    {
                        // Lets the data channel finish: waits out a pending connect, closes it and
                        // waits for its worker; an error here is kept only when none was recorded
                        // earlier.
                        while (dataChannel.IsConnecting())
                        {
                            WaitUntilDeadline();
                        }
                        dataChannel.ProcessConnection(false, false);
                        ((SocketServer)dataChannel).AreEventsSynchronized();
                        while (dataChannel.AcquireMasterThread() != 0)
                        {
                            WaitUntilDeadline();
                        }
                    }
                    finally
                    {
                        CipherBlock2048.ExitLock<object>(lockObject, 825, '̷');
                    }
                }
                catch (Exception ex)
                {
                    if (error as OpmlException == null)
                    {
                        error = new OpmlException(ex);
                    }
                }
            }
            finally
            {
                // Owned streams are closed, and close failures are ignored.
                if (downloadStream != null && closeStreams)
                {
                    try
                    {
                        downloadStream.Close();
                    }
                    catch (IOException)
                    {
                    }
                    downloadStream = null;
                }

                try
                {
                    if (uploadStream != null && closeStreams)
                    {
                        uploadStream.Close();
                    }
                    uploadStream = null;
                }
                catch (Exception)
                {
                }

                try
                {
                    // After a download, copies the MDTM time onto the local file: the 14-character
                    // yyyyMMddHHmmss part becomes milliseconds since the Unix epoch, digits after
                    // a dot are added as a whole number of milliseconds, and a value of any other
                    // length is skipped.
                    if (action == ActionDownload && localFile != null && preserveFileTime)
                    {
                        SendFtpCommand("MDTM", remoteFile);
                        string timestamp = PemEncodingHelper.SubstringFrom(ResponseText, 4);
                        int dot = CHTTPContextWrapper.IndexOfString<string, string>(timestamp, ".", 396, 'Ƨ');
                        int milliseconds = 0;
                        if (dot > 0)
                        {
                            milliseconds = SshCertificateStore.LookupTableIndex<string>(PemEncodingHelper.SubstringFrom(timestamp, dot + 1), 'ɥ', 528);
                            timestamp = PemEncodingHelper.SubstringRange(timestamp, 0, dot);
                        }
                        if (StringLengthHelper.LengthOf<string>(timestamp, 516, 551) == 14)
                        {
                            DateTime modified = Asn1DateTimeReader.ParseDateTime<string, IFormatProvider, string>(timestamp, "yyyyMMddHHmmss", null, 'ϖ', 'Ϧ');
                            TimeSpan sinceEpoch = NotationPacket.Subtract(ref modified, new DateTime(1970, 1, 1, 0, 0, 0), 26, '\u0001');
                            localFile.TrySetModified((long)(CharBuffer.ToMilliseconds(ref sinceEpoch, 876, '͆') + milliseconds));
                        }
                    }

                    // After an upload, sends MFMT with the formatted local modified time and the
                    // remote name, accepting a preliminary reply.
                    if (action == ActionUpload && localFile != null && preserveFileTime)
                    {
                        // MFMT sets the remote modification time
                        long modifiedTime = localFile.GetModifiedTicks();
                        DateValue modifiedValue = new DateValue(modifiedTime);
                        string formatted = modifiedValue.FormatRaw("");
                        WriteFtpCommand("MFMT", MessageBuilder.Format<string, string, string>(formatted, " ", remoteFile, 524, 'ɭ'), true, true);
                    }
                }
                catch (Exception ex)
                {
                    // File-time failures are only reported as an event with PreserveTimeErrorCode
                    // and never fail the transfer.
                    OnErrorReported(PreserveTimeErrorCode, AtomFeed.ConcatValues<string, string>("Failed to preserve file time. Error: ", OpmlException.GetErrorText(ex), 556, 533));
                }
            }

            if (error != null)
            {
                // An empty downloaded file is removed when the transfer failed
                if (action == ActionDownload && localFile != null && localFile.Size == 0L)
                {
                    // Only a local file that is still empty is removed.
                    localFile.TryRemove();
                }
                // A timeout is reworded: 'Interrupted.' while the connection is still up,
                // 'Timeout.' once it is gone.
                if ((error as OpmlException).GetCode() == SessionBase.TimeoutErrorCode)
                {
                    string message = IsConnected() ? "Interrupted." : "Timeout.";
                    error = new OpmlException((Exception)(error as OpmlException), (error as OpmlException).GetCode(), message);
                }
            }

            if (error == null)
            {
                error = ((SessionBase)this).GetError();
            }
            SetError(null);

            try
            {
                try
                {
                    // A command whose reply was never read, such as a transfer command after a
                    // failure, has it read now so the next command starts at a fresh reply; this
                    // reply raises an error only when no other error exists.
                    if (!responseComplete && IsConnected())
                    {
                        ReadResponse(false, error == null);
                    }
                }
                catch (Exception ex)
                {
                    if (error as OpmlException == null)
                    {
                        error = new OpmlException(ex);
                    }
                }
            }
            finally
            {
                // Always clears the per-action state: the ignorable codes, the data channel mode
                // and currentAction.
                FinishConnectCleanup();
                ignorableErrors = new string[0];
                dataChannel.SetState(0);
                currentAction = 0;
            }

            // Closes the connection after a failed logon.
            if (error != null && action == ActionLogon && IsConnected())
            {
                SetControlConnectionState(false);
            }
            // Stores the final error and lets ThrowPendingErrors raise it.
            SetError((OpmlException)error);
            ((SessionBase)this).ThrowPendingErrors();
        }

        public EntryList GetDirEntries()
        {
            return dirEntries;
        }

        public int GetDirEntryCount()
        {
            return dirEntries.GetCount();
        }

        /// <summary>
        /// Returns the entry at the index, first filling a null slot with a blank ItemRecord; an
        /// index outside the list throws error 202.
        /// </summary>
        public ItemRecord GetDirEntry(int index)
        {
            EnsureDirEntry(index);
            return (ItemRecord)dirEntries.GetItem(index);
        }

        internal void EnsureDirEntry(int index)
        {
            if (index < 0 || index >= dirEntries.GetCount())
            {
                throw new OpmlException(202, "Invalid DirEntry index.");
            }
            if (dirEntries.GetItem(index) == null)
            {
                dirEntries.InsertAtIndex(new ItemRecord(), index);
            }
        }

        /// <summary>
        /// Turns one listing line into an entry for AddDirEntry. Ignored and 'total' lines are
        /// dropped; format 4 takes the line as a name, format 6 reads MLSD or MLST facts, and any
        /// other format tries the custom regex, then the ListingParser, then the Unix, NT and
        /// OS/400 patterns in that order.
        /// </summary>
        public void ParseDirLine(string line, int format)
        {
            // Both the line and each ignored entry are lower-cased before matching.
            for (int i = 0; i < ignoredEntries.Length; i++)
            {
                if (TripleDesHelper.MatchStrings<string, string>(LocalFileTransfer.ToLowerText<string>(line, 856, '͔'), LocalFileTransfer.ToLowerText<string>(ignoredEntries[i], 350, 'Œ'), 437, 390))
                {
                    return;
                }
            }

            try
            {
                // 'total N' summary lines from LIST are dropped when CheckTotalEntry is set.
                if (TripleDesHelper.MatchStrings<string, string>(LocalFileTransfer.ToLowerText<string>(line, 521, 'ȅ'), "total", 329, 378) && checkTotalEntry)
                {
                    return;
                }

                string fileName = "";
                string fileDate = "";
                long fileSize = 0L;
                bool isDir = false;
                AsnNode match = null;

                // Format 4 takes the whole line as the name, with size 0 and no date.
                if (format == 4)
                {
                    fileName = line;
                }
                else if (format == 6)
                {
                    // MLSD/MLST facts: fact=value;fact=value; name
                    string facts = line;
                    // Walks 'fact=value;' pairs until a part begins with a space or no ';'
                    // remains; the name is what follows, minus its first character. Example:
                    // 'type=file;size=120;modify=X; a.txt' gives a 120-byte file named a.txt. Fact
                    // names and values are lower-cased, while the name keeps its case.
                    int index;
                    do
                    {
                        index = CHTTPContextWrapper.IndexOfString<string, string>(facts, ";", 385, 'ƪ');
                        if (index < 0 || TripleDesCore.GetCharAt<string>(facts, 0, 536, 563) == ' ')
                        {
                            fileName = PemEncodingHelper.SubstringFrom(facts, 1);
                            break;
                        }
                        string fact = PemEncodingHelper.SubstringRange(facts, 0, index);
                        facts = PemEncodingHelper.SubstringFrom(facts, index + 1);
                        int equals = CHTTPContextWrapper.IndexOfString<string, string>(fact, "=", 560, 'ț');
                        if (equals > 0)
                        {
                            string factName = PemEncodingHelper.SubstringRange(fact, 0, equals);
                            string factValue = PemEncodingHelper.SubstringFrom(fact, equals + 1);
                            factName = LocalFileTransfer.ToLowerText<string>(factName, 79, 'C');
                            factValue = LocalFileTransfer.ToLowerText<string>(factValue, 399, 'ƃ');
                            if (XmlName.AreEqual<string, string>(factName, "type", 439, 448))
                            {
                                isDir = XmlName.AreEqual<string, string>(factValue, "dir", 977, 934);
                            }
                            else if (XmlName.AreEqual<string, string>(factName, "modify", 183, 192))
                            {
                                fileDate = factValue;
                            }
                            else if (XmlName.AreEqual<string, string>(factName, "size", 938, 989))
                            {
                                fileSize = ExponentPart.ToInt64<string>(factValue, 553, 'ȟ');
                            }
                        }
                    }
                    while (index >= 0);
                }
                else
                {
                    bool useDefaults;
                    // The custom regex is tried first, and a line it does not match falls through
                    // to the ListingParser or the built-in patterns.
                    if (customDirPattern != null)
                    {
                        AsnNode customMatch = customDirPattern.Match(line);
                        match = customMatch;
                        useDefaults = !customMatch.IsMatch();
                    }
                    else
                    {
                        useDefaults = true;
                    }

                    if (!useDefaults)
                    {
                        if (dirEntryDateIndex != -1)
                        {
                            // An entry is a directory when the chosen group equals dataIpFilter;
                            // sizes lose their commas before parsing, so '1,024' gives 1024.
                            isDir = XmlName.AreEqual<string, string>(match.Group(dirEntryDateIndex), dataIpFilter, 765, 650);
                        }
                        if (dirEntrySizeIndex != -1)
                        {
                            string size = match.Group(dirEntrySizeIndex);
                            if (size != null && StringLengthHelper.LengthOf<string>(size, 553, 522) > 0)
                            {
                                fileSize = ExponentPart.ToInt64<string>(AlgorithmNameRegex.Replace(size, ",", ""), 191, '\u0089');
                            }
                        }
                        if (dirEntryFileDateIndex != -1)
                        {
                            fileDate = match.Group(dirEntryFileDateIndex);
                        }
                        if (dirEntryNameIndex != -1)
                        {
                            fileName = match.Group(dirEntryNameIndex);
                        }
                    }
                    else if (dirEntryParser != null)
                    {
                        // The ListingParser is used only when no custom regex is set or the regex
                        // did not match.
                        dirEntryParser.ParseRow(line);
                        isDir = dirEntryParser.HasHeader();
                        fileSize = dirEntryParser.GetFileSize();
                        fileDate = dirEntryParser.GetFileTime();
                        fileName = dirEntryParser.GetFileName();
                    }
                    else
                    {
                        // Unix listing
                        AsnNode unixMatch = unixListingPattern.Match(line);
                        match = unixMatch;
                        // Example: '-rw-r--r-- 1 owner group 1024 <month day time> a b.txt' gives
                        // a 1024-byte file named 'a b.txt'; a leading 'd' marks a directory.
                        if (unixMatch.IsMatch())
                        {
                            isDir = PemEncodingHelper.EqualsIgnoreCase(match.Group(1), "d");
                            fileSize = ExponentPart.ToInt64<string>(match.Group(2), 276, 'Ģ');
                            fileDate = match.Group(3);
                            fileName = match.Group(4);
                        }
                        else
                        {
                            // NT/OS2 listing
                            AsnNode ntMatch = ntListingPattern.Match(line);
                            match = ntMatch;
                            // Example: '<date time> <DIR> docs' gives a directory named docs; a
                            // numeric size has its commas removed first.
                            if (ntMatch.IsMatch())
                            {
                                fileDate = match.Group(1);
                                isDir = PemEncodingHelper.EqualsIgnoreCase(match.Group(2), "<DIR>");
                                if (!isDir)
                                {
                                    fileSize = ExponentPart.ToInt64<string>(AlgorithmNameRegex.Replace(match.Group(2), ",", ""), 546, 'Ȕ');
                                }
                                fileName = match.Group(3);
                            }
                            else
                            {
                                // OS/400 listing
                                AsnNode as400Match = as400ListingPattern.Match(line);
                                match = as400Match;
                                // OS/400 entries always count as files, with commas removed from
                                // the size.
                                if (as400Match.IsMatch())
                                {
                                    fileName = match.Group(3);
                                    string size = match.Group(1);
                                    if (size != null && size.Length > 0)
                                    {
                                        fileSize = long.Parse(AlgorithmNameRegex.Replace(size, ",", ""));
                                    }
                                    fileDate = match.Group(2);
                                    isDir = false;
                                }
                            }
                        }
                    }
                }

                // A line that matched no pattern is still added, with the default name, size and
                // date.
                AddDirEntry(line, fileName, isDir, fileSize, fileDate);
            }
            catch (Exception)
            {
                // Any parsing failure adds the raw line as a file name with size 0 rather than
                // losing the line.
                AddDirEntry(line, line, false, 0L, "");
            }
        }

        /// <summary>
        /// Forwards to the sink's WriteJobNamed when a sink is set; the last argument is not passed
        /// on.
        /// </summary>
        public override void RaiseStatus(string direction, int code, string message, string unused)
        {
            if (eventSink != null)
            {
                eventSink.WriteJobNamed(direction, code, message);
            }
        }

        /// <summary>
        /// A progress event raised on a thread other than WorkerThread is queued and this thread
        /// waits until the worker has delivered it; on the worker thread, or with
        /// SynchronizeDIEvents off, it goes straight to the sink.
        /// </summary>
        public override void OnProgress(int direction)
        {
            if (synchronizeDirEvents && ((ScriptSession)this).WorkerThread != null && (object)HashtableUtil.CurrentThread() != (object)((ScriptSession)this).WorkerThread)
            {
                pendingActions.QueueRelease(direction);
                DispatchPendingEvents();
            }
            else if (eventSink != null)
            {
                eventSink.WriteJobCount(direction);
            }
        }

        /// <summary>
        /// Same routing; the direct path adds a percentage from the segment total only when
        /// CalculatePercentDone is set, and 0 otherwise.
        /// </summary>
        public override void OnDataWritten(int direction, long bytesTransferred, byte[] text)
        {
            if (synchronizeDirEvents && ((ScriptSession)this).WorkerThread != null && (object)HashtableUtil.CurrentThread() != (object)((ScriptSession)this).WorkerThread)
            {
                pendingActions.QueueWrite(direction, bytesTransferred, text);
                DispatchPendingEvents();
            }
            else if (eventSink != null)
            {
                eventSink.WriteJobBlock(direction, bytesTransferred, calculatePercentDone ? Segments[direction].ComputePercent(bytesTransferred) : 0, text);
            }
        }

        /// <summary>
        /// Same routing for the end-of-transfer event.
        /// </summary>
        public override void OnFinished(int direction)
        {
            if (synchronizeDirEvents && ((ScriptSession)this).WorkerThread != null && (object)HashtableUtil.CurrentThread() != (object)((ScriptSession)this).WorkerThread)
            {
                pendingActions.QueueDelete(direction);
                DispatchPendingEvents();
            }
            else if (eventSink != null)
            {
                eventSink.WriteJobNumber(direction);
            }
        }

        /// <summary>
        /// Forwards error reports to the sink's WriteJobTag when a sink is set.
        /// </summary>
        public override void OnErrorReported(int code, string message)
        {
            if (eventSink != null)
            {
                eventSink.WriteJobTag(code, message);
            }
        }

        /// <summary>
        /// Forwards status text to the sink's WriteJobKey when a sink is set.
        /// </summary>
        public override void OnStatus(int level, string message)
        {
            if (eventSink != null)
            {
                eventSink.WriteJobKey(level, message);
            }
        }

        /// <summary>
        /// Queues the entry when called off the worker thread, as the progress events do. On the
        /// worker thread it stores the entry within the MaxDirEntries limit and always raises the
        /// entry event, so with a limit of 2 the third entry is reported but not stored.
        /// </summary>
        public void AddDirEntry(string line, string fileName, bool isDir, long fileSize, string fileDate)
        {
            if (synchronizeDirEvents && ((ScriptSession)this).WorkerThread != null && (object)HashtableUtil.CurrentThread() != (object)((ScriptSession)this).WorkerThread)
            {
                pendingActions.QueueLoad(line, fileName, isDir, fileSize, fileDate);
                DispatchPendingEvents();
            }
            else
            {
                if (maxDirEntries == -1 || (maxDirEntries > 0 && dirEntries.GetCount() < maxDirEntries))
                {
                    ItemRecord entry = new ItemRecord(line, fileName, isDir, fileSize, fileDate);
                    dirEntries.AddItem(entry);
                }
                if (eventSink != null)
                {
                    eventSink.WriteJobRecord(line, fileName, isDir, fileSize, fileDate);
                }
            }
        }
    }
}
