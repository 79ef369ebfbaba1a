/*
 * Runs a POP3 client session over a line-based connection: it connects, optionally switches to
 * TLS, logs in with one of several mechanisms and runs mailbox commands. Public commands and
 * property readers funnel into RunAction, which takes the lock on ComponentCore.A, refuses to
 * start while vQ holds another action, sends the command and, for multi-line replies, sets state.n
 * and blocks in WaitForReceive. Incoming lines arrive in Yk, which uses state.n to parse headers,
 * the dot-stuffed body, LIST lines or UIDL lines, and sets state.n back to ReceiveNone to release
 * the waiting action. Parsed headers go into state.P and To/Cc addresses into state.k. Progress
 * and results are reported through an optional EYS target.
 */
namespace kwo170n
{

using System;

// POP3 session.
internal sealed class Rjv : RdH
{

// Error codes.
public const int t = 171;
/// <summary>
/// Raised through B when a connect or disconnect notification (YY, YU) carries a nonzero code.
/// </summary>
public const int hng = 172;
public const int hnh = 173;
/// <summary>
/// Raised by RunAction when vQ already holds an action other than B.
/// </summary>
public const int U = 174;
/// <summary>
/// Raised by ApopDigest when the greeting held no '&lt;', so no APOP timestamp is known.
/// </summary>
public const int w = 10000;

// Private Class Constants.
internal const int hni = 110;
internal const int d = 995;
/// <summary>
/// Values of state.n that tell Yk how to treat each incoming line; WaitForReceive loops until the
/// value returns to ReceiveNone.
/// </summary>
private const int ReceiveNone = 0;
private const int ReceiveHeaders = 1;
private const int ReceiveBody = 2;
private const int ReceiveList = 3;
private const int ReceiveUids = 4;
/// <summary>
/// Compared with header names to route addresses into state.k, passing type 0 for To and 1 for Cc
/// to RYY.i.
/// </summary>
private const string ToHeader = "TO";
private const string CcHeader = "CC";

// Session actions.
internal const int K = 0;
/// <summary>
/// Action codes passed to T and switched on in RunAction; K alone skips the busy check and calls
/// be().
/// </summary>
internal const int Y = 1;
internal const int hnn = 2;
internal const int G = 3;
internal const int hno = 4;
internal const int A = 5;
internal const int hnp = 6;
internal const int x = 7;
internal const int hnq = 8;
internal const int c = 9;
internal const int hnr = 10;
internal const int hns = 11;

/// <summary>
/// B means no action is running: vQ holds it when idle, X() compares against it and RunAction
/// restores it in its finally block.
/// </summary>
public const int B = 0;
public const int Z = 1;
public const int vt = 2;
public const int vv = 3;
public const int vP = 4;
public const int vU = 5;
public const int vw = 6;

// Global Variables:
private string apopTimestamp;
private long mailboxSize;
/// <summary>
/// Message number used by DELE, RETR, TOP, LIST n and UIDL n; SA keeps it at 1 or more.
/// </summary>
private int messageIndex;
private bool includeHeaders;
/// <summary>
/// Running count of body bytes for progress events, reset at each retrieve; a line adds its length
/// after dot removal plus 2 for the CRLF.
/// </summary>
private long bytesTransferred;
private string customCommand;
private string user;
private string authorizationIdentity;
private ByteArrayBuilder messageText;
/// <summary>
/// True when the next body chunk begins a new line, so a leading '.' is only examined at line
/// starts.
/// </summary>
private bool atLineStart;
private bool getMessageSize;
/// <summary>
/// Trimmed raw value of the previous header line; m uses it to decide whether an encoded word split
/// across lines is joined without a separator.
/// </summary>
private string lastRawValue;
private string messageCc;
private string messageTo;
private EYS events;
private bool populateMessageText;
private HH.y state;

// Public Constructor.
public Rjv(object owner, object context)
    : base(owner, context)
{
    // Setup initial Variables.
    apopTimestamp = "";
    vQ = B;
    state.n = ReceiveNone;
    state.u = 0;
    mailboxSize = 0;
    messageIndex = 1;
    vi = 0;
    includeHeaders = false;
    customCommand = "";
    user = "";
    state.t = "";
    authorizationIdentity = "";
    state.d = true;
    state.E = "";
    state.P = new ObjectVector();
    messageText = null;
    vl = 0;
    state.Y = null;
    atLineStart = false;
    getMessageSize = false;
    // -1 turns off the header cap enforced in m.
    vf = -1;
    state.k = new ObjectVector();
    state.r = -1;
    lastRawValue = "";
    state.x = "";
    state.I = "";
    state.a = "";
    messageCc = "";
    state.F = "";
    messageTo = "";
    state.G = "";
    state.Q = false;
    events = null;
    populateMessageText = true;

    // When the owner is not an EYS, events stays null and every event method here does nothing
    // until dp supplies one.
    if (owner is EYS)
    {
        events = (EYS)owner;
    }

    // Set parent operation.
    Fr(ComponentCore.U);

    // A failure to set the default port is ignored; base.k is still set to 110 below.
    try
    {
        // Set default receive port.
        FP(hni);
    }
    catch (CodedException)
    {
    }

    // Setup default port.
    base.k = hni;
}

// Set an object state on which events are fired onto.
public override void dp(object target)
{
    if (target is EYS)
    {
        events = (EYS)target;
    }
    base.dp(target);
}

// Set the SessionState.
public override void db(int newState)
{
    if (newState == 6)
    {
        ((RdL)this).U = true;
    }

    base.db(newState);
}

// Retrieve values for this transport configuration.
protected internal override string dx(RTZ setting)
{
    // Each branch follows one pattern: when setting.a() is true the current value is returned as
    // text, otherwise the value is taken from the setting and an empty string is returned.
    if (setting.y("MaxHeaders"))
    {
        if (setting.a())
        {
            return Convert.ToString(vf);
        }

        // -1 removes the cap; any other value limits how many new headers m stores.
        vf = setting.yx();
    }
    else if (setting.y("IncludeHeaders"))
    {
        if (setting.a())
        {
            return Convert.ToString(includeHeaders);
        }

        includeHeaders = setting.B();
    }
    else if (setting.y("GetMessageSize"))
    {
        if (setting.a())
        {
            return Convert.ToString(getMessageSize);
        }

        getMessageSize = setting.B();
    }
    else if (setting.y("AuthorizationIdentity"))
    {
        if (setting.a())
        {
            return "" + authorizationIdentity;
        }

        authorizationIdentity = setting.C();
    }
    else if (setting.y("AutoDecodeHeaders"))
    {
        if (setting.a())
        {
            return Convert.ToString(this.ai());
        }

        this.y(setting.B());
    }
    else if (setting.y("PopulateMessageText"))
    {
        if (setting.a())
        {
            return Convert.ToString(populateMessageText);
        }

        populateMessageText = setting.B();
    }
    else if (setting.y("charset") || setting.y("encoding"))
    {
        // The charset is only stored on writes, and both reads and writes still go on to base.dx;
        // O() later passes state.G to gfz.P.
        if (!setting.a())
        {
            state.G = setting.m();
        }

        return base.dx(setting);
    }
    else if (setting.y("AllowTerminationOctetInBody"))
    {
        if (setting.a())
        {
            return Convert.ToString(state.Q);
        }

        state.Q = setting.B();
    }
    else
    {
        return base.dx(setting);
    }

    return "";
}

// #########################################################################################################################
// #################################################### Connection ##########################################################
// #########################################################################################################################

// Connect - Command.
public void a()
{
    // Each command method only maps to an action code; the busy check, sending and waiting all
    // happen in RunAction.
    T(Y);
}

// Delete - Command.
public void L()
{
    T(hno);
}

// Disconnect - Command
public void i()
{
    T(hnn);
}

// Reset - Command
public override void bp()
{
    T(A);
    // With state.G cleared, the next O() call passes an empty charset to gfz.P.
    state.G = "";
}

public override void bx()
{
    // Taking the lock keeps Yk from acting on the old receive state; setting state.n to
    // ReceiveNone ends any loop in WaitForReceive.
    lock (((ComponentCore)this).A)
    {
        base.bx();
        state.n = ReceiveNone;
    }
}

// #########################################################################################################################
// #################################################### MessageFunctions ####################################################
// #########################################################################################################################

// Retrieve - Command.
public void f()
{
    // The size must be fetched before T(G) because aJ runs its own action (LIST n), which would be
    // refused as busy once G is registered; without getMessageSize the counter starts at 0.
    gja[1].q = getMessageSize ? aJ() : 0;
    T(G);
}

// Retrieve headers only - Command.
public void v()
{
    // Force headers only.
    int previousMaxLines = vi;
    // -1 makes RunAction send "TOP n 0"; the previous value is restored in finally even when the
    // retrieve throws.
    vi = -1;

    try
    {
        T(G);
    }
    finally
    {
        vi = previousMaxLines;
    }
}

// Listing - Command.
public void y()
{
    T(x);
}

// RetrieveUniqueIds - Command
public void P()
{
    T(hnq);
}

public string S(string value)
{
    return RdQ.N(value);
}

public void D(StreamWrapperBase error)
{
    B(error);
    if (localOutputStream != null)
    {
        localOutputFile = "";
    }
}

// #########################################################################################################################
// #################################################### Connection - Private ###############################################
// #########################################################################################################################

// Send Command.
private void SendCommand(string command)
{
    // ReadGreeting passes null, so nothing is traced as sent and only the reply is checked and
    // traced.
    if (command != null)
    {
        lock (((ComponentCore)this).A)
        {
            YW(0, command);
        }
    }

    Q(command, "\r\n");
    lock (((ComponentCore)this).A)
    {
        YW(1, b);
    }

    // Any reply not starting with '+' becomes an exception with code t carrying the reply text, so
    // "-ERR" lines abort the action while SASL "+ " continuations pass.
    if (!b.StartsWith("+"))
    {
        throw new CodedException(t, "POP protocol error. " + b + ".");
    }
}

// Pick the common fields out of the message headers.
private void ExtractHeaderFields()
{
    // Each match overwrites the field, so when a header name repeats, the last occurrence is kept.
    for (int index = 0; index < state.P.v(); index++)
    {
        RLj header = (RLj)state.P.r(index);

        if (header.w("subject"))
        {
            state.x = header.v();
        }

        else if (header.w("from"))
        {
            state.I = header.v();
        }

        else if (header.w("date"))
        {
            state.a = header.v();
        }

        else if (header.w("cc"))
        {
            messageCc = header.v();
        }

        else if (header.w("reply-to"))
        {
            state.F = header.v();
        }

        else if (header.w("to"))
        {
            messageTo = header.v();
        }
    }
}

/// <summary>
/// messageText gets a new non-null builder here, so Yk appends header and body lines to it during
/// the retrieve.
/// </summary>
private void ResetMessage()
{
    // Clear current processing headers variables.
    state.x = "";
    state.I = "";
    state.a = "";
    messageCc = "";
    state.F = "";
    messageTo = "";
    state.E = "";

    // Clear headers.
    state.P.Clear();
    messageText = new ByteArrayBuilder();
}

private void WaitForReceive()
{
    // The lock is held while tK() is called repeatedly; the loop ends only when Yk resets state.n,
    // at the body's terminating '.' or at a LIST/UIDL line that fails to parse.
    lock (((ComponentCore)this).A)
    {
        // Freeze this variable so that the task manager does not move to next task.
        Fh(true);

        while (state.n != ReceiveNone)
        {
            tK();
        }
    }

    Fh(false);
}

private void RefreshStatus()
{
    // Send "STAT"
    SendCommand("STAT");

    // For the reply "+OK 12 3000" the space found from index 5 is at index 6; the count is read
    // from index 4 up to it (12) and the size from just after it (3000). Starting the search at 5
    // relies on the count's first digit being at index 4.
    int separator = b.IndexOf(' ', 5);

    state.u = Convert.ToInt32(TextByteUtil.Sk(b, 4, separator));

    mailboxSize = long.Parse(TextByteUtil.BI(b, separator + 1));
}

/// <summary>
/// Runs under the lock at the start of every action except K, before vQ is set, passing the charset
/// stored through dx to gfz.P.
/// </summary>
internal void O()
{
    u();

    gfz.P();
    gfz.P(state.G);
}

// #########################################################################################################################
// #################################################### Actions ############################################################
// #########################################################################################################################

// Query whether the session is idle.
public bool X()
{
    //  Set returned value.
    bool result = (vQ == B);

    return result;
}

// Perform a POP3 action.
public void T(int action)
{
    RunAction(action);
}

private void RunAction(int action)
{
    // K runs be() directly, with no lock, no busy check and no change to vQ.
    if (action == K)
    {
        be();
    }
    else
    {
        // The check and the write of vQ share one lock, so two callers cannot both register an
        // action.
        lock (((ComponentCore)this).A)
        {
            // Check if object is busy executing an action.
            if (vQ != B)
            {
                throw new CodedException(U, "Busy performing current action.");
            }

            O();

            // Register the action.
            vQ = action;
        }

        try
        {
            switch (action)
            {

            case Y:
            {
                // An already open connection is reused, so Connect on a live session only repeats
                // authentication and STAT.
                if (!mI())
                {
                    OpenConnection();
                }

                // base.A picks the login mechanism; a value outside 0–6 sends no login but STAT
                // still runs.
                switch (base.A)
                {

                case 0:
                {
                    // Password USER/PASS
                    SendCommand("USER " + user);
                    SendCommand("PASS " + state.t);
                    break;
                }

                case 1:
                {
                    // The text after the first space of the continuation reply goes through HP to
                    // D with user and password, and the byte[] result is encoded by Hi and sent as
                    // one line.
                    SendCommand("AUTH CRAM-MD5");
                    string challenge = TextByteUtil.BI(b, b.IndexOf(' ') + 1);

                    object response = D(TextByteUtil.HP(challenge), user, state.t);
                    SendCommand(TextByteUtil.Hi(response as byte[]));
                    break;
                }

                case 2:
                {
                    // Two round trips: the first B call passes an empty challenge, the second
                    // passes the text after the first space of the server's continuation.
                    SendCommand("AUTH NTLM");
                    SendCommand(B("NTLM", user, state.t, mV(), ""));
                    SendCommand(B("NTLM", user, state.t, mV(), TextByteUtil.BI(b, b.IndexOf(' ') + 1)));
                    break;
                }

                case 3:
                {
                    // Needs a timestamp captured by ReadGreeting; ApopDigest throws code w
                    // otherwise.
                    SendCommand("APOP " + user + " " + ApopDigest());
                    break;
                }

                case 4:
                {
                    SaslPlainMechanism plainAuthenticator = new SaslPlainMechanism();
                    plainAuthenticator.a(1);
                    SendCommand("AUTH PLAIN " + plainAuthenticator.cj(user, state.t, authorizationIdentity));
                    break;
                }

                case 5:
                {
                    Rwv digestAuthenticator = new Rwv();
                    digestAuthenticator.a(1);
                    // The digest service name is "pop/" followed by the server name from av().
                    digestAuthenticator.P("pop/" + av());
                    SendCommand("AUTH DIGEST-MD5");
                    digestAuthenticator.a(TextByteUtil.BI(b, b.IndexOf(' ') + 1));
                    string credentials = digestAuthenticator.cj(user, state.t, authorizationIdentity);

                    // Line breaks are stripped so the whole response is sent as a single command
                    // line.
                    SendCommand(credentials.Replace("\r\n", ""));
                    break;
                }

                case 6:
                {
                    // When bO() gives no non-empty string, the service name falls back to "POP3/"
                    // plus the server name.
                    object serverName = bO();
                    if (!(serverName is string) || (TextByteUtil.i((string)serverName) == 0))
                    {
                        serverName = "POP3/" + mV();
                    }

                    SendCommand("AUTH GSSAPI");
                    SendCommand(B("Kerberos", user, state.t, (string)serverName, ""));
                    SendCommand(this.a(TextByteUtil.BI(b, b.IndexOf(' ') + 1), user));
                    break;
                }
                }

                // After login, STAT fills state.u and mailboxSize, so ar() is correct right after
                // Connect.
                RefreshStatus();
                break;
            }

            case hnn:
            {
                // QUIT is only sent while connected; Ft(false) runs in finally, so the connection
                // is dropped even when QUIT fails.
                if (mI())
                {
                    try
                    {
                        lock (((ComponentCore)this).A)
                        {
                            YW(2, "Forcing disconnection from POP server.");
                        }

                        SendCommand("QUIT");
                    }
                    finally
                    {
                        Ft(false);
                    }
                }

                break;
            }

            case A:
            {
                SendCommand("RSET");
                break;
            }

            case hno:
            {
                SendCommand("DELE " + messageIndex);
                // STAT is refreshed after DELE so ar() and mailboxSize follow the server's counts
                // after the deletion.
                RefreshStatus();
                break;
            }

            case G:
            {
                // Part 1: Setup.
                state.k.Clear();

                string command;

                // Part 2: Build command.
                lock (((ComponentCore)this).A)
                {
                    ResetMessage();

                    // vi of -1 sends "TOP n 0", 0 sends "RETR n", and a positive value such as 20
                    // sends "TOP n 20"; Sk clamps to 0 or more, so -1 only comes from v().
                    switch (vi)
                    {

                    case -1:
                    {
                        command = "TOP " + messageIndex + " 0";
                        break;
                    }

                    case 0:
                    {
                        command = "RETR " + messageIndex;
                        break;
                    }

                    default:
                    {
                        command = "TOP " + messageIndex + " " + vi;
                        break;
                    }
                    }
                }

                SendCommand(command);

                // Part 3: Setup.
                state.n = ReceiveHeaders;
                bytesTransferred = 0;

                // Part 4: If includeheaders are on.
                if (includeHeaders)
                {
                    // With includeHeaders the output target is opened before any header line
                    // arrives so headers reach it; otherwise EndHeaders opens it. Errors here go
                    // to dl and B instead of aborting the retrieve.
                    if (TextByteUtil.i(localOutputFile) != 0)
                    {
                        try
                        {
                            this.O(0);
                        }
                        catch (CodedException e)
                        {
                            dl(e);
                            B(e);
                        }
                    }

                    ds(1);
                }

                // Part 5: Wait for the message.
                WaitForReceive();

                // Part 6: Retrieve headers.
                ExtractHeaderFields();

                break;
            }

            // Listing - Command.
            case x:
            {
                // Send Listing command.
                SendCommand("LIST");

                // Setup a receive operation and wait until completed.
                state.n = ReceiveList;
                // Each "id size" line is passed to E by Yk until a line fails to parse.
                WaitForReceive();

                break;
            }

            // RetrieveUniqueIds
            case hnq:
            {
                SendCommand("UIDL");
                state.n = ReceiveUids;

                WaitForReceive();
                break;
            }

            // Mailbox status.
            case c:
            {
                RefreshStatus();

                break;
            }

            // Size of an individual message.
            case hnr:
            {
                // Single-line reply; aJ reads the size from it after RunAction returns.
                SendCommand("LIST " + messageIndex);
                break;
            }

            // UIDL for an individual message.
            case hns:
            {
                SendCommand("UIDL " + messageIndex);
                break;
            }

            // Custom command.
            case hnp:
            {
                // An empty command sends nothing, but still went through the busy check.
                if (TextByteUtil.i(customCommand) > 0)
                {
                    SendCommand(customCommand);
                }

                break;
            }
            }
        }
        finally
        {
            lock (((ComponentCore)this).A)
            {
                try
                {
                    // Check whether the server disconnected us.
                    if (gga != null)
                    {
                        // When gga.T() reports 201 the session disconnects, and any error from
                        // that is swallowed so the cleanup continues.
                        if (gga.T() == 201)
                        {
                            try
                            {
                                // Disconnect.
                                v(false, true);
                            }
                            catch (CodedException)
                            {
                            }
                        }

                        ((ComponentCore)this).B();
                    }
                }
                finally
                {
                    // Done with the operation.
                    vQ = B;

                    // Inform the task that the operation is done.
                    bN();
                }
            }
        }
    }
}

// Setup Object for handling connections.
internal override void bn()
{
    hi = 3;
}

private void OpenConnection()
{
    bool greetingRead;
    int connectionType;

    // No messages yet.
    state.u = 0;

    // No mailbox size yet.
    mailboxSize = 0;

    // No timestamp data yet.
    apopTimestamp = null;

    // Inform user that we are Connecting.
    YW(2, "Connecting to mail server.");

    // Set state.
    base.v();

    // Start new connection.
    SA(1);

    // Greeting not read yet.
    greetingRead = false;

    // Check for a specified connection type.
    connectionType = br();

    // Type 0 reads the greeting and sends STLS only when the port equals hni (110) before calling
    // mg(); type 2 always does; type 1 calls mg() with no STLS; other values do neither.
    switch (connectionType)
    {
        case 0:
        {
            // Negotiate TLS on the standard pop port.
            if (mK() == hni)
            {
                ReadGreeting();
                greetingRead = true;
                SendCommand("STLS");
            }

            mg();
            break;
        }

        case 2:
        {
            ReadGreeting();
            greetingRead = true;
            SendCommand("STLS");
            mg();
            break;
        }

        case 1:
        {
            mg();
            break;
        }
    }

    // Read the greeting if not done yet.
    if (!(greetingRead))
    {
        ReadGreeting();
    }
}

// Read the greeting. Look for timestamps.
private void ReadGreeting()
{
    // Don't need response code.
    SendCommand(null);

    // For a greeting like "+OK ready <123.456@host>" everything from the '<' to the end of the
    // line is kept, including any text after '>'.
    int start = b.IndexOf('<');

    // Check if strings were found.
    if (start > -1)
    {
        apopTimestamp = TextByteUtil.BI(b, start);
    }
}

// APOP digest.
private string ApopDigest()
{
    // Check for timestamp.
    if (apopTimestamp == null)
    {
        throw new CodedException(w, "APOP timestamp not found.");
    }

    // Generate response.
    object response = TextByteUtil.J(8, TextByteUtil.J(6, apopTimestamp + state.t));

    return (string)response;
}

// Return state of current operation.
public int ah()
{

    // Set return value to operation.
    int result = vQ;

    return result;
}

// Set whether headers are decoded automatically.
public void y(bool value)
{
    // state.d controls both header decoding in Yk and the joining of split encoded words in m.
    state.d = value;
}

// Retrieve whether headers are decoded automatically.
public bool ai()
{

    // Return value.
    bool result = state.d;

    return result;
}

// Retrieve Recipent Object.
public RpQ N(int index)
{
    // L validates the index and fills an empty slot with a new RpQ, so the cast never sees null.
    L(index);

    object result = state.k.i(index);

    return (RpQ)result;
}

// Check the recipient index.
internal void L(int index)
{
    // Valid indexes run from 0 to af()-1; anything else throws code 202.
    if (index < 0 || index >= state.k.v())
    {
        throw new CodedException(202, "Invalid MessageRecipientIndex.");
    }

    // Check if blank.
    if (state.k.i(index) == null)
    {
        state.k.f(new RpQ(), index);
    }
}

// Retrieve collection of recipents.
public ObjectVector aW()
{
    // The same vector that every retrieve clears and refills, not a snapshot.
    object result = state.k;

    return (ObjectVector)result;
}

// Query - Count of recipients
public int af()
{
    // Set return value to size of recipent collection.
    int result = state.k.v();

    return result;
}

public void u(int index)
{
    // Negative indexes are ignored without an error.
    if (index >= 0)
    {
        state.k.P(index);
    }
}

// Server name.
public string av()
{
    string result = mV();

    return result;
}

// Login - Property - Write (Set)
public void m(string value)
{
    Fk(value);
}

// Port - Property - Read (GET)
public int ae()
{
    int result = mK();

    return result;
}

// Port - Property - Write (SET)
public void SR(int value)
{
    FP(value);
}

// User - Property - Read (GET)
public string ay()
{
    object result = user;

    return (string)result;
}

// User - Property - Write (SET)
public void SS(string value)
{
    // Null becomes an empty string, so USER, APOP and the SASL calls never get null.
    user = value != null ? value : "";
}

// Password - Property - Read (GET)
public string an()
{
    object result;

    result = state.t;

    return (string)result;
}

// Password - Property - Write (SET)
public void SD(string value)
{
    state.t = value != null ? value : "";
}

// MessageUid - Read (GET)
public string aP()
{
    string result;
    // Returns "" when not connected. The UIDL reply is fetched once and cached in state.Y until SA
    // clears it. On failure the error goes to B and "" is returned without caching, so the next
    // read tries again.
    if (!(mI()))
    {
        result = "";
    }
    else
    {
        if (state.Y == null)
        {
            try
            {
                RunAction(hns);
                // For "+OK 3 abc" the space searched from index 4 is at index 5, and "abc" after
                // it becomes the uid.
                state.Y = TextByteUtil.BI(b, b.IndexOf(' ', 4) + 1);
            }
            catch (Exception e)
            {
                B(new CodedException(e));
                return "";
            }
        }

        result = state.Y;
    }

    return result;
}

// MessageCount - Read (GET)
public int ar()
{
    // Value from the last STAT; 0 before a connection or after OpenConnection resets it.
    int result = state.u;
    return result;
}

// MailboxSize - Read (GET)
public long am()
{
    // Refresh the mailbox status.
    try
    {
        // Every read sends STAT. On failure the error goes to B and the last known size is
        // returned.
        RunAction(c);
    }
    catch (Exception e)
    {
        B(new CodedException(e));
    }

    long result = mailboxSize;
    return result;
}

// MessageIndex - Property - Read (GET)
public int aU()
{
    int result = messageIndex;
    return result;
}

// MessageIndex - Property - Write (SET)
public void SA(int nValue)
{
    lock (((ComponentCore)this).A)
    {
        // Values below 1 become 1. Clearing headers, text, vl and state.Y makes the size and uid
        // of the newly selected message be fetched again.
        messageIndex = nValue < 1 ? 1 : nValue;

        // Reset headers.
        state.P.Clear();

        // Reset message text.
        messageText = null;

        vl = 0;
        state.Y = null;
    }
}

// MessageSize - Read (GET)
public int aJ()
{
    int result;
    if (!(mI()))
    {
        result = 0;
    }
    else
    {
        // vl of 0 means not fetched yet, so a message whose size really is 0 is asked for again on
        // each read; on failure vl stays 0 and 0 is returned.
        if (vl == 0)
        {
            try
            {
                RunAction(hnr);
                // For "+OK 3 1200" the space after the message number is at index 5, giving 1200.
                vl = Convert.ToInt32(TextByteUtil.BI(b, b.IndexOf(' ', 4) + 1));
            }
            catch (Exception er)
            {
                B(new CodedException(er));
            }
        }

        result = vl;
    }

    return result;
}

// MaxLines - Read (GET)
public int at()
{
    int result = vi;

    return result;
}

// MaxLines - Write (SET)
public void Sk(int value)
{
    // Negative values become 0 (RETR); -1 is only set temporarily by v().
    vi = value > 0 ? value : 0;
}

// IncludeHeaders - Read (GET)
public bool ac()
{
    // Set return value as headers state.
    bool result = includeHeaders;

    return result;
}

// IncludeHeaders - Write (SET)
public void Sc(bool value)
{
    includeHeaders = value;
}

// Command - Write (SET)
public void Sj(string value)
{
    // Setting the command runs it at once; an empty string still goes through RunAction and fails
    // if another action is busy.
    customCommand = value != null ? value : "";
    RunAction(hnp);
}

// MessageHeaders - Read (GET)
public ObjectVector aQ()
{
    // Returns the live vector, which the next retrieve or SA clears.
    lock (((ComponentCore)this).A)
    {
        object result = state.P;

        return (ObjectVector)result;
    }
}

// MessageText - Read (GET)
public string @as()
{
    lock (((ComponentCore)this).A)
    {
        string result;

        if (messageText == null)
        {
            result = "";
        }
        else
        {
            try
            {
                // If H() throws a CodedException, f() is used instead, so a read never fails on
                // text that H() rejects.
                result = messageText.H();
            }
            catch (CodedException)
            {
                result = messageText.f();
            }
        }

        return result;
    }
}

// MessageHeadersString - Read (GET)
public string ad()
{
    string result = "";
    // A header ("Subject", "Hi") yields "Subject: Hi\r\n"; a header with an empty name yields only
    // " Hi\r\n".
    for (int i = 0; i < state.P.v(); i++)
    {
        if (TextByteUtil.i(((RLj)state.P.i(i)).T()) > 0)
        {
            result += ((RLj)state.P.i(i)).T() + ":";
        }

        result += " " + ((RLj)state.P.i(i)).v() + "\r\n";
    }

    return result;
}

public void SW(string value)
{
    RjM.w(state.P, value);
}

// Store message text.
internal void Sv(byte[] data)
{
    // Lazily created so data can be stored before any retrieve has run.
    if (messageText == null)
    {
        messageText = new ByteArrayBuilder();
    }
    messageText.J(data);
}

// Retrieve message text.
public byte[] ak()
{
    object result = messageText == null ? ComponentCore.gfr : messageText.D();
    return (byte[])result;
}

// MessageSubject - Read (GET)
public string aG()
{
    // Header fields are filled by ExtractHeaderFields after a retrieve and cleared by ResetMessage
    // when the next one starts.
    string result = state.x;
    return result;
}

// MessageFrom - Read (GET)
public string aO()
{
    string result = state.I;
    return result;
}

// MessageDate - Read (GET)
public string aX()
{
    string result = state.a;
    return result;
}

// MessageCc - Read (GET)
public string az()
{
    string result = messageCc;
    return result;
}

// MessageReplyTo - Read (GET)
public string Lb()
{
    string result = state.F;
    return result;
}

// MessageTo - Read (GET)
public string La()
{
    string result = messageTo;
    return result;
}

public override void lY(string al, int ao, string aq, string ax)
{
    if (events != null)
    {
        events.ex(al, ao, aq);
    }
}

// Connected.
public override void YY(int code, string description)
{
    // A nonzero code is reported through B as hng instead of being thrown.
    if (code == 0)
    {
        YW(2, "Connected.");
    }
    else
    {
        B(new CodedException(hng, "Error communicating with server."));
    }
}

// Disconnected.
public override void YU(int code, string description)
{
    if (code == 0)
    {
        YW(2, "Disconnected.");
    }
    else
    {
        B(new CodedException(hng, "Error communicating with server."));
    }
}

// End of the headers.
private void EndHeaders()
{
    // When headers are not included, the output target is opened only now so that it receives just
    // the body.
    if (!includeHeaders)
    {
        if (TextByteUtil.i(localOutputFile) != 0)
        {
            try
            {
                this.O(0);
            }
            catch (CodedException e)
            {
                dl(e);
                B(e);
            }
        }
    }

    // Switching to ReceiveBody with atLineStart true lets the next line be checked for a leading
    // '.'; clearing state.r and lastRawValue keeps body lines from extending a header.
    atLineStart = true;
    state.n = ReceiveBody;
    ds(1);
    state.r = -1;
    lastRawValue = "";
}

// Incoming data.
public override void Yk(byte[] theContent, bool endOfLine)
{
    // A lone "." while still reading headers means the reply ended with no blank line; EndHeaders
    // switches to ReceiveBody, so the switch below treats the same "." as the terminator and ends
    // the receive.
    if (state.n == ReceiveHeaders && endOfLine && theContent.Length == 1 && theContent[0] == '.')
    {
        EndHeaders();
    }

    switch (state.n)
    {
        case ReceiveNone:
        {
            base.Yk(theContent, endOfLine);
            break;
        }

        case ReceiveHeaders:
        {
            // With includeHeaders, header lines are written to the output and, if
            // populateMessageText is set, also to messageText.
            if (includeHeaders)
            {
                try
                {
                    u(theContent, endOfLine ? ComponentCore.U : ComponentCore.gfr);
                }
                catch (CodedException e)
                {
                    dl(e);
                    B(e);
                }

                if (messageText != null && populateMessageText)
                {
                    messageText.N(theContent).m(endOfLine ? ComponentCore.U : ComponentCore.gfr);
                }
            }

            if (endOfLine)
            {
                if (theContent.Length == 0)
                {
                    // The counter gja[1].q, which f() set to the message size, is reduced by each
                    // header line's length plus mZ().Length, but only when the result stays at 0
                    // or above.
                    if (gja[1].q >= mZ().Length)
                    {
                        gja[1].q -= mZ().Length;
                    }

                    EndHeaders();
                }
                else
                {
                    if (gja[1].q >= (theContent.Length + mZ().Length))
                    {
                        gja[1].q -= theContent.Length + mZ().Length;
                    }

                    // convert header line to text.
                    string line = Asn1Codec.PemEncodingHelper.DecodeAsciiText(theContent);

                    // Get header name.
                    string headerName = RjM.v(line);

                    // Get header value.
                    string headerValue = RjM.g(line);

                    // Keep the raw value.
                    string rawValue = headerValue;

                    // The raw value is kept undecoded so m can detect encoded words ending in "?="
                    // and beginning with "=?".
                    if (state.d)
                    {
                        // Decode header value.
                        headerValue = gfz.i(headerValue);
                    }

                    // Add Message Element
                    m(headerName, headerValue, rawValue);

                    // Add to recipent's list.
                    if (TextByteUtil.i(headerName) > 0)
                    {
                        if (TextByteUtil.Be(headerName, ToHeader))
                        {
                            RYY.i(state.k, headerValue, 0);
                        }
                        else if (TextByteUtil.Be(headerName, CcHeader))
                        {
                            RYY.i(state.k, headerValue, 1);
                        }
                    }
                    else if (TextByteUtil.i(headerValue) > 0 && state.r > -1)
                    {
                        try
                        {
                            // Continuation of the previous header.
                            RLj msgElement = (RLj)state.P.i(state.r);

                            if (TextByteUtil.Be(ToHeader, msgElement.T()))
                            {
                                RYY.i(state.k, msgElement.v(), 0);
                            }
                            else if (TextByteUtil.Be(CcHeader, msgElement.T()))
                            {
                                RYY.i(state.k, msgElement.v(), 1);
                            }
                        }
                        catch (CodedException e)
                        {
                            dl(e);
                            B(e);
                        }
                    }

                    // Set header name
                    if (TextByteUtil.i(headerName) > 0)
                    {
                        state.E = headerName;
                    }

                    // Identify mime headers and parse accordingly.
                    if (TextByteUtil.Be(state.E, "Content-Type"))
                    {
                        // Set mime specs for processing message body.
                        gfz.O(headerValue);

                        // The body builder is given gfz.E() from the Content-Type just parsed.
                        if (messageText != null)
                        {
                            messageText.T(gfz.E());
                        }
                    }
                }
            }

            break;
        }

        // Message body.
        case ReceiveBody:
        {
            int bytesCount = theContent.Length;
            // Dot handling at line starts: ".." becomes ".", ".abc" becomes "abc", and a lone "."
            // ends the message unless state.Q is set and ghv.MA() is true, in which case the "."
            // is kept as content.
            if (atLineStart && bytesCount > 0 && theContent[0] == '.')
            {
                bytesCount--;

                // Check for the end of the transaction.
                if (bytesCount == 0 && !(state.Q && ghv.MA()))
                {
                    // The terminator is neither counted nor passed on; setting ReceiveNone
                    // releases WaitForReceive.
                    w();
                    dh(1);
                    state.n = ReceiveNone;
                    HashtableProxy.S(((ComponentCore)this).A);
                    break;
                }

                // Remove the stuffed dot.
                if (!state.Q || bytesCount > 0)
                {
                    byte[] content = theContent;
                    theContent = new byte[bytesCount];
                    Array.Copy(content, 1, theContent, 0, bytesCount);
                }
            }

            // A chunk without endOfLine is part of a longer line, so a '.' at the start of the
            // next chunk is not treated as stuffing.
            atLineStart = endOfLine;
            // For "..abc" followed by CRLF, bytesCount is 4 after the dot is removed, and the
            // total grows by 6.
            bytesTransferred += bytesCount;

            // Count the line terminator.
            if (endOfLine)
            {
                bytesTransferred += 2;
            }

            try
            {
                u(theContent, endOfLine ? ComponentCore.U : ComponentCore.gfr);
            }
            catch (CodedException e)
            {
                dl(e);
                B(e);
            }

            if (messageText != null && populateMessageText)
            {
                messageText.N(theContent).m(endOfLine ? ComponentCore.U : ComponentCore.gfr);
            }

            // Decode the content if needed.
            if (TextByteUtil.i(gfz.E()) > 0)
            {
                theContent = TextByteUtil.HP(gfz.K(theContent));
            }

            J(1, bytesTransferred, theContent, endOfLine);

            break;
        }

        case ReceiveList:
        {
            // "1 320" calls E(1, 320); a line that fails to parse, such as the final ".", lands in
            // the catch and ends the listing.
            string message = gfz.K(theContent);

            int separator = message.IndexOf(' ');

            try
            {
                int messageId = int.Parse(TextByteUtil.Sk(message, 0, separator));
                int messageSize = int.Parse(TextByteUtil.BI(message, separator + 1));
                E(messageId, messageSize);
            }
            catch (Exception)
            {
                // End of the listing.
                state.n = ReceiveNone;
            }

            break;
        }

        case ReceiveUids:
        {
            // "1 abc" calls g(1, "abc"); the first line that fails to parse ends the listing.
            string message = gfz.K(theContent);

            int separator = message.IndexOf(' ');

            try
            {
                int messageId = int.Parse(TextByteUtil.Sk(message, 0, separator));
                string uid = TextByteUtil.BI(message, separator + 1);
                g(messageId, uid);
            }
            catch (Exception)
            {
                // End of the listing.
                state.n = ReceiveNone;
            }

            break;
        }
    }
}

public override void ds(int value)
{
    if (events != null)
    {
        events.nh(value);
    }
}

public void J(int channel, long bytes, byte[] data, bool endOfLine)
{
    if (events != null)
    {
        // gja[channel].u(bytes) is computed only when an event target exists.
        events.b(channel, bytes, gja[channel].u(bytes), data, endOfLine);
    }
}

public override void cc(int channel, long bytes, byte[] data)
{
    if (events != null)
    {
        events.b(channel, bytes, gja[channel].u(bytes), data, false);
    }
}

public override void dh(int value)
{
    if (events != null)
    {
        events.nM(value);
    }
}

public override void YI(int code, string description)
{
    if (events != null)
    {
        events.Ih(code, description);
    }
}

// Message id and size from a listing.
public void E(int messageId, int messageSize)
{
    // E and g raise the same ee event: a listing passes an empty uid, and a uid listing passes
    // size 0.
    if (events != null)
    {
        events.ee(messageId, "", messageSize);
    }
}

// Message id and unique id from a listing.
public void g(int messageId, string uid)
{
    if (events != null)
    {
        events.ee(messageId, uid, 0);
    }
}

// Protocol trace.
public override void YW(int direction, string text)
{
    // Direction 0 traces commands sent, 1 replies and 2 status text, as used in this class.
    if (events != null)
    {
        events.Is(direction, text);
    }
}

// Add a header line.
public void m(string name, string value, string rawValue)
{
    // An empty name means a continuation line; once a header is dropped because of vf, its
    // continuations are dropped along with it.
    if (TextByteUtil.i(name) == 0 && !(vf != -1 && state.r == -1)) // continuation of the previous header.
    {
        // Example with vf = 2: the third header sets state.r to -1, and its continuation lines
        // then fall to the else branch and are dropped, since the count is not below vf.
        RLj msgElement = (RLj)state.P.g();

        rawValue = rawValue.Trim();

        // Join encoded words that were split across lines.
        if (state.d && lastRawValue.EndsWith("?=") && rawValue.StartsWith("=?"))
        {
            msgElement.f(msgElement.v() + value);
        }
        else
        {
            msgElement.Q(value);
        }
    }
    else
    {
        if (vf == -1 || state.P.v() < vf) // maximum header count not reached.
        {
            // New header.
            state.P.u(new RLj(name, value));
            state.r = state.P.v() - 1;
        }
        else
        {
            state.r = -1;
        }
    }

    // Updated on every line, including dropped ones, so the join test always compares with the
    // line just before.
    lastRawValue = rawValue;

    if (events != null)
    {
        // The event gets the decoded value and fires for continuation lines and dropped headers
        // too.
        events.Ib(name, value);
    }
}

// Constants.
protected internal static byte[] j = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("+");
/// <summary>
/// Byte form of the STLS command line including CRLF; like j above, it is built once per type.
/// </summary>
protected internal static byte[] hnt = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("STLS\r\n");

}

}
