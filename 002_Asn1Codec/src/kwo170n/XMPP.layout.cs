/*
 * Implements an XMPP client on top of the RdH connection base. Outgoing stanzas are built as
 * strings and pass through SendXml, while incoming data is fed by Yk into the state.l parser,
 * whose callbacks CM (stream header), CQ (each top-level stanza) and Ch (stream end) drive the
 * Process* handlers. Kb runs login in a fixed order: open the stream with KI, optional StartTls,
 * Authenticate, optional compression, resource bind, session, roster and presence. Blocking
 * requests go through SendAndWait, which records the expected reply in awaitingResponse and
 * expectedTags and keeps calling tK until CQ clears the flag or mI() turns false. File transfer
 * pairs an SI offer with IBB blocks tracked in transferSessions, and the parser callbacks at the
 * bottom split HTML bodies into HTML and plain text for lQ.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Web;

namespace kwo170n {
/// <summary>   The XMPP component (implements XMPP instant messaging client).  </summary>

internal sealed class RaH:RdH, IXmlParseListener
{
  /// <summary>
  /// Error codes raised through CodedException and YI. The literals used further down follow the
  /// same numbering: 600 (R) for stream and stanza errors, 601 for a lost server, 603 for invalid
  /// XML, 604 for an unexpected SASL reply, 605 and 606 for TLS/SSL conflicts, 607 for
  /// authentication failure, and 610 to 612 for file transfer.
  /// </summary>
  public const int R = 600;
  public const int idz = 601;
  public const int n = 602;
  public const int p = 603;
  public const int Y = 604;
  public const int d = 605;
  public const int iea = 606;
  public const int F = 607;
  public const int t = 610;
  public const int ieb = 611;
  public const int A = 612;
  public const int j = 613;
  public const int I = 0;
  public const int M = 1;
  public const int b = 2;
  public const int c = 3;

  /// <summary>
  /// Namespace URIs that IsElement and IsNamespace compare with state.p.pi() when dispatching
  /// incoming stanzas and stream features.
  /// </summary>
  private const string TlsNamespace = "urn:ietf:params:xml:ns:xmpp-tls";
  private const string SaslNamespace = "urn:ietf:params:xml:ns:xmpp-sasl";
  private const string BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";
  private const string SessionNamespace = "urn:ietf:params:xml:ns:xmpp-session";
  private const string StreamsNamespace = "http://etherx.jabber.org/streams";
  private const string AuthNamespace = "jabber:iq:auth";
  private const string RegisterNamespace = "jabber:iq:register";
  private const string RosterNamespace = "jabber:iq:roster";
  private const string DataFormsNamespace = "jabber:x:data";
  private const string CompressFeatureNamespace = "http://jabber.org/features/compress";
  private const string PingNamespace = "urn:xmpp:ping";
  private const string DiscoInfoNamespace = "http://jabber.org/protocol/disco#info";
  private const string SiNamespace = "http://jabber.org/protocol/si";
  private const string IbbNamespace = "http://jabber.org/protocol/ibb";
  private const string ReceiptsNamespace = "urn:xmpp:receipts";
  private const string DelayNamespace = "urn:xmpp:delay";

  /// <summary>
  /// Direction values carried by Raj sessions. CR creates outgoing sessions with new Raj(0), and
  /// ProcessStreamInitiation creates incoming ones with new Raj(1). FindSession filters on the same
  /// numbers, with -1 meaning either.
  /// </summary>
  private const int TransferSend = 0;
  private const int TransferReceive = 1;

  /// <summary>
  /// Positions in the ify array. ParseRosterItem stores the matching index in a buddy's f field,
  /// and UpdateBuddy treats SubscriptionRemove (the "remove" entry) as a request to drop the buddy
  /// from the list.
  /// </summary>
  private const int SubscriptionNone = 0;
  private const int SubscriptionTo = 1;
  private const int SubscriptionFrom = 2;
  private const int SubscriptionBoth = 3;
  private const int SubscriptionRemove = 4;

  /// <summary>
  /// Method names as kept in state.H and serverAuthMethods. ProcessStreamFeatures prefixes each
  /// advertised mechanism with "SASL/", so a server offering PLAIN yields the same text as
  /// SaslPlain and Authenticate can match the two lists entry by entry.
  /// </summary>
  private const string SaslDigestMd5 = "SASL/DIGEST-MD5";
  private const string SaslPlain = "SASL/PLAIN";
  private const string SaslNtlm = "SASL/NTLM";
  private const string SaslGssapi = "SASL/GSSAPI";
  private const string SaslFacebook = "SASL/X-FACEBOOK-PLATFORM";
  private const string SaslMessengerOAuth2 = "SASL/X-MESSENGER-OAUTH2";
  private const string SaslExternal = "SASL/EXTERNAL";
  private const string AuthIqDigest = "AuthIQ/Digest";
  private const string AuthIqPlaintext = "AuthIQ/Plaintext";

  /// <summary>
  /// Kb compares the configured port with DefaultPort. When br() is 0, any other port is handed to
  /// mg() right after connecting, while the default port goes through StartTLS negotiation instead.
  /// </summary>
  private const int DefaultPort = 5222;
  private const int SslPort = 5223;

  /// <summary>
  /// Indices into PresenceShowValues and PresenceStatusTexts. vA holds one of them, and the
  /// constructor starts at vR, which selects "chat" and "Available for Chat.".
  /// </summary>
  internal const int z = 0;
  internal const int vR = 1;
  internal const int vv = 2;
  internal const int vn = 3;
  internal const int vp = 4;
  /// <summary>
  /// Placeholders that YG returns for the entities lt, gt, amp, nbsp and quot while lQ parses HTML.
  /// jo and lW turn them back into literal characters for the text body and into re-escaped
  /// entities for the HTML body, so escaped and literal markup stay distinguishable.
  /// </summary>
  private const char LtMarker = '\x0001';
  private const char GtMarker = '\x0002';
  private const char AmpMarker = '\x0003';
  private const char NbspMarker = '\x0004';
  private const char QuotMarker = '\x0005';
  /// <summary>
  /// Indices into MessageTypeNames. vj selects the outgoing type in jQ, and ProcessMessage compares
  /// the incoming index with vt, the "error" entry.
  /// </summary>
  public const int vY = 0;
  public const int vd = 1;
  public const int vO = 2;
  public const int vF = 3;
  public const int vt = 4;

  /// <summary>
  /// Closing tag written by Kp when the stream opened by KI is shut down.
  /// </summary>
  private static string StreamClose = 
    "</stream:stream>";

  private static byte[] StreamCloseBytes = 
    TextByteUtil.HP(RaH.StreamClose);

  /// <summary>
  /// Receives every outgoing string in SendXml through hU before anything is written, with Fe
  /// called in a finally block, so an exception from hU stops the send.
  /// </summary>
  private RaT sendValidator = null;
  /// <summary>
  /// An empty list sends CQ into its fallback match: any non-iq stanza ends the wait, and so does
  /// an iq whose id equals WL and whose type is "result".
  /// </summary>
  private static string[] NoResponses = 
      new string[0];
  /// <summary>
  /// Tag and namespace arrays are paired by index. CQ walks the namespace array and reads the tag
  /// at the same position, so each pair must have equal length.
  /// </summary>
  private static string[] DigestResponses = 
      new string[3] {"success", "challenge", "failure"};
  private static string[] DigestNamespaces = 
      new string[3] {SaslNamespace, SaslNamespace, SaslNamespace};
  private static string[] SaslResults = 
      new string[2] {"success", "failure"};
  private static string[] SaslResultNamespaces = 
      new string[2] {SaslNamespace, SaslNamespace};
  private static string[] NtlmResponses = 
      new string[3] {"success", "challenge", "failure"};
  private static string[] NtlmNamespaces = 
      new string[3] {SaslNamespace, SaslNamespace, SaslNamespace};
  private static string[] GssapiResponses = 
      new string[3] {"success", "challenge", "failure"};
  private static string[] GssapiNamespaces = 
      new string[3] {SaslNamespace, SaslNamespace, SaslNamespace};
  /// <summary>
  /// SendAndWait tests these two instances by reference and skips its disconnect handling when
  /// either is passed. KZ relies on this because it waits for the stream itself to end.
  /// </summary>
  private static string[] StreamErrorTags = 
      new string[1] {"stream:error"};
  private static string[] StreamErrorNamespaces = 
      new string[1] {"http://etherx.jabber.org/streams"};
  /// <summary>
  /// Set by ProcessStreamFeatures when starttls is advertised and bZ() is true. When Kb needs
  /// StartTLS and this is still false, it stops with code 606.
  /// </summary>
  private bool tlsAvailable;
  private string userDomain;
  /// <summary>
  /// True only while WY holds the value lD set for one of its two recognised host names. B clears
  /// it, so a domain the caller assigned is never overwritten when lD later selects a different
  /// server.
  /// </summary>
  private bool domainAutoSet;
  /// <summary>
  /// Holds digest.r() once a second DIGEST-MD5 challenge has arrived.
  /// </summary>
  private string saslServerResponse;
  private static string[] PresenceShowValues = 
      new string[5] {"offline", "chat", "away", "xa", "dnd"};
  private static string[] PresenceStatusTexts = 
      new string[5] {"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."};
  /// <summary>
  /// The last value handed to Q, stored even when nothing is sent. Q(false) emits an unavailable
  /// presence only when this was true.
  /// </summary>
  private bool presenceAvailable;
  /// <summary>
  /// The order matters: when state.H is this array, Authenticate tries methods in this order, so
  /// DIGEST-MD5 wins over PLAIN if the server offers both. Kj compares state.H with this very
  /// instance to report "*".
  /// </summary>
  private static string[] AllAuthMethods = 
      new string[9] {
      SaslDigestMd5, 
      AuthIqDigest, 
      SaslPlain, 
      AuthIqPlaintext, 
      SaslNtlm, 
      SaslGssapi, 
      SaslFacebook, 
      SaslMessengerOAuth2, 
      SaslExternal};
  /// <summary>
  /// Filled from the stream features by ProcessStreamFeatures, or with the two IQ methods by CM for
  /// pre-1.0 streams. It is handed to P(0) in ResetSession before each new stream.
  /// </summary>
  private ObjectVector serverAuthMethods;
  private ObjectVector buddies;
  internal static string[] ify = 
      new string[5] {"none", "to", "from", "both", "remove"};
  /// <summary>
  /// Raw XML that jQ inserts unchanged after the body and then resets, so it applies to one message
  /// only.
  /// </summary>
  private Riw messageOtherData;
  private string messageThread;
  /// <summary>
  /// Both writers are created only by lQ, for the duration of one HTML parse. AppendText and
  /// AppendChar skip a null writer, so parser callbacks at any other time write nothing.
  /// </summary>
  private Riw textWriter;
  private Riw htmlWriter;
  private static string[] MessageTypeNames = 
      new string[5] {"normal", "chat", "groupchat", "headline", "error"};
  /// <summary>
  /// Reset by ResetSession, so iq ids restart with every new stream. NextIqId increments it before
  /// formatting.
  /// </summary>
  private int iqIdCounter;
  /// <summary>
  /// KI keeps calling tK until this and state.e are both true. ProcessStreamFeatures sets it, or CM
  /// sets it directly for streams without version 1.0.
  /// </summary>
  private bool featuresReceived;
  /// <summary>
  /// Set by ExpectResponse together with expectedTags and expectedNamespaces, and cleared by CQ
  /// when a matching stanza arrives. SendAndWait loops on it.
  /// </summary>
  private bool awaitingResponse;
  private string[] expectedTags;
  private string[] expectedNamespaces;
  /// <summary>
  /// When false, incoming subscribe presences skip the accept/decline event and fall through to the
  /// ordinary status handling in ProcessPresence.
  /// </summary>
  private bool sendSubscriptionResponse;
  /// <summary>
  /// Set only when the container is an EYj. Every forwarder near the end checks for null, so
  /// without a sink all events are dropped.
  /// </summary>
  private EYj eventSink;
  /// <summary>
  /// Outgoing data source for CR when WQ is empty. i() clears WQ when a stream is assigned, so the
  /// stream takes precedence.
  /// </summary>
  private StreamWrapperBase sendStream;
  private bool overwrite;
  /// <summary>
  /// Active Raj transfer sessions. Additions and removals happen inside base.A regions.
  /// </summary>
  private ObjectVector transferSessions;
  private Raj.S state = new Raj.S();


  /// <summary>   Convert CSV Authentication Methods to array format for use in .NET applications.  </summary>

  public static string[] i(string methods)
  {
    // For "*" this returns the shared AllAuthMethods instance, and Kj depends on that identity.
    // Otherwise each entry that TextByteUtil.SR produces from methods with ',' is kept only when
    // TextByteUtil.Be accepts it against a known name, so the result follows the caller's order,
    // leaves out unknown entries and keeps duplicates.
    if (StringEqualsProxy.Q<string, string>(methods, "*", 448, 506))
    {
      return RaH.AllAuthMethods;
    }

    string[] requested = TextByteUtil.SR(methods, ",", true);

    ObjectVector result = new ObjectVector();
    for (int requestedIndex = 0; requestedIndex < requested.Length; requestedIndex++)
    {
      for (int knownIndex = 0; knownIndex < RaH.AllAuthMethods.Length; knownIndex++)
      {
        if (TextByteUtil.Be(requested[requestedIndex], RaH.AllAuthMethods[knownIndex]))
        {
          ListAddProxy.R<object, ArrayList>(result, RaH.AllAuthMethods[knownIndex], 362, 265);
        }
      }
    }
    // Always a new array, possibly empty. lC rejects an empty result; lN accepts it.
    return (string[]) result.ToArray(typeof(string));
  }


  /// <summary>   Constructor for XMPP component.  </summary>

  public RaH(object container, object runtimeLicense):base(container, runtimeLicense)
  {
    // Every field gets a neutral value before any helper object is created, so ResetSession and
    // InitializeDefaults later run on fully initialised state.
    this.state.l = null;
    this.state.p = null;
    this.state.Y = null;

    this.state.d = false;
    this.state.e = false;

    this.vg = 0;

    this.state.o = false;
    this.state.x = false;

    this.state.b = false;

    this.state.V = false;

    this.state.A = true;
    this.state.M = false;

    this.tlsAvailable = false;
    this.state.r = new Rap("", "", "");
    this.WS = "";  // user's authorization identity.
    this.userDomain = "";
    this.WY = "";
    this.domainAutoSet = false;
    this.WF = "";
    this.state.s = "";
    this.saslServerResponse = "";
    this.state.C = "";
    this.vA = RaH.vR;
    this.state.I = RaH.PresenceStatusTexts[RaH.vR];
    this.presenceAvailable = false;
    this.state.H = RaH.AllAuthMethods;
    this.state.k = new string[2] {AuthIqDigest, AuthIqPlaintext};
    this.serverAuthMethods = new ObjectVector();
    this.state.W = new ObjectVector();
    this.state.J = new Hashtable();
    this.buddies = new ObjectVector();
    this.messageOtherData = new Riw();
    this.messageThread = "";
    this.state.G = "";
    this.WB = "";
    this.state.f = "";
    this.WD = "";
    this.state.Q = "";
    this.textWriter = null;
    this.htmlWriter = null;
    this.state.U = false;
    this.state.t = false;
    this.Wr = "";

    this.vj = 0;
    this.iqIdCounter = 0;
    this.vM = 0;
    this.WL = "";
    this.featuresReceived = false;
    this.awaitingResponse = false;
    this.expectedTags = null;
    this.expectedNamespaces = null;
    this.sendSubscriptionResponse = true;
    this.state.n = null;
    this.eventSink = null;
    this.state.Z = "";
    this.Wo = "";
    this.state.pl = true;
    this.WQ = "";
    this.state.pp = "";
    this.sendStream = null;
    this.WG = "";
    this.state.pY = null;
    this.overwrite = false;
    this.transferSessions = new ObjectVector();
    this.vb = 4096;
    this.state.pd = false;
    this.WN = "";
    this.state.pe = 0;

    // A container that is an EYj becomes the event sink; dp repeats the same check when the
    // container changes.
    if (container is EYj)
    {
      this.eventSink = (EYj) container;
    }

    gfz.w("utf-8");
    gfz.Q("utf-8");

    // Creates four helper objects: sendValidator and state.p have no owner, while state.l and
    // state.Y have this. Yk feeds incoming data to state.l, CQ reloads each stanza into state.p,
    // lQ runs HTML through state.Y, and SendXml passes outgoing text through sendValidator.
    this.sendValidator = new RaT(null, runtimeLicense);
    this.sendValidator.m(false);

    this.state.l = new RaT(this, runtimeLicense);
    this.state.l.m(false);

    this.state.p = new RYQ(null, runtimeLicense);
    this.state.p.m(false);

    this.state.Y = new RYQ(this, runtimeLicense);
    this.state.Y.m(false);

    // A CodedException from any default setter is swallowed, so construction never fails because
    // of a default. Settings applied before the throw stay in effect.
    try
    {
      this.InitializeDefaults();
    }
    catch (CodedException)
    {
    }
  }


  /// <summary>
  /// Overrides the base hook with ResetSession, clearing all per-stream flags and lists.
  /// </summary>
  public override void bp()
  {
    this.ResetSession();
  }


  /// <summary>
  /// Keeps the previous sink when the new container is not an EYj, then lets the base class record
  /// the container.
  /// </summary>
  public override void dp(object container)
  {
    if (container is EYj)
    {
      this.eventSink = (EYj) container;
    }

    base.dp(container);
  }


  /// <summary>
  /// Disposes the four helpers created in the constructor before the base class releases its own
  /// resources.
  /// </summary>
  public override void GV(bool disposing)
  {
    if (this.sendValidator != null)
    {
      this.sendValidator.Dispose();
    }

    if (this.state.l != null)
    {
      this.state.l.Dispose();
    }

    if (this.state.p != null)
    {
      this.state.p.Dispose();
    }

    if (this.state.Y != null)
    {
      this.state.Y.Dispose();
    }

    base.GV(disposing);
  }


  public RaY a(string name, bool create)
  {
    // Registration fields live in state.J, keyed by name. With create true, a missing name gets an
    // RaY with an empty value; otherwise null is returned for it.
    RaY field = (RaY) HashtableProxy.i(this.state.J, name);
    if (field == null && create)
    {
      field = new RaY(name, "");
      HashtableProxy.w(this.state.J, name, field);
    }
    return field;
  }


  /// <summary>
  /// Returns the live table, not a copy, so the caller's changes are what jE later submits.
  /// </summary>
  public Hashtable K()
  {
    return this.state.J;
  }


  public string u()
  {
    return this.WS;
  }


  public void C(string val)
  {
    this.WS = val;
  }


  /// <summary>
  /// Builds the identity used by PLAIN and EXTERNAL from the user part of state.r, joined by RvB.J
  /// with "@" and a domain. The domain is WF when aR.h of it is positive, else userDomain when
  /// TextByteUtil.Be does not match it to g(), else WY when Be does not match it to KF(). With no
  /// domain, the bare user is returned.
  /// </summary>
  public string X()
  {
    string identity = this.state.r.M;
    string domain = "";
    if (aR.h<string>(this.WF, 'ȇ', 'ɢ') > 0)
      domain = this.WF;
    else if (!TextByteUtil.Be(this.userDomain, this.g()))
      domain = this.userDomain;
    else if (!TextByteUtil.Be(this.WY, this.KF()))
      domain = this.WY;

    if (aR.h<string>(domain, 'Y', '<') > 0)
      identity = RvB.J<string, string, string>(identity, "@", domain, '̏', 825);

    return identity;
  }


  public string S()
  {
    return this.state.r.M;
  }


  /// <summary>
  /// Refuses the change while mI() holds. Otherwise it rebuilds the address through T with the new
  /// user, w() as domain and the current r() resource.
  /// </summary>
  public void N(string val)
  {
    if (this.mI())
    {
      throw new CodedException(n, "Cannot change User while connected.");
    }

    this.T(val, this.w(), this.r());
  }


  public string v()
  {
    // Prefers userDomain when aR.h of it is positive, and otherwise falls back to the x field of
    // state.r.
    if (aR.h<string>(this.userDomain, 'Ɩ', 'ǳ') > 0)
      return this.userDomain;

    return this.state.r.x;
  }


  public void D(string val)
  {
    this.userDomain = (val == null ? "" : val);
  }


  public string g()
  {
    // Prefers WY when aR.h of it is positive, else KF(), which returns mV(). KI uses this as the
    // stream's to attribute, and many replies use it when a from address is missing.
    if (aR.h<string>(this.WY, 'Ɠ', 'Ƕ') > 0)
      return this.WY;

    return this.KF();
  }


  public void B(string val)
  {
    // Null becomes an empty string. Clearing domainAutoSet marks the value as chosen by the
    // caller, so lD leaves it alone.
    this.WY = (val == null ? "" : val);

    this.domainAutoSet = false;
  }


  public string w()
  {
    return this.WF;
  }


  public void w(string val)
  {
    this.WF = (val == null ? "" : val);
  }


  public string Q()
  {
    return this.state.s;
  }


  public void f(string val)
  {
    this.state.s = val;
  }


  public string r()
  {
    return this.state.r.P;
  }


  public void y(string val)
  {
    if (this.mI())
    {
      throw new CodedException(n, "Cannot change Resource while connected.");
    }

    this.T(this.S(), this.v(), val);
  }


  public Rap E(string user)
  {
    return new Rap(user, this.v());
  }


  public string C()
  {
    return this.state.r.t;
  }


  public void T(string aUser, string aDomain, string aResource)
  {
    // All address changes pass through here: N, y and the bind result in ProcessIq. state.r.w()
    // runs before L receives the new parts.
    this.state.r.w();
    this.state.r.L(aUser, aDomain, aResource);
  }


  public int Z()
  {
    return this.vA;
  }


  public void a(int status)
  {
    // Uses the default text for the index, so status must lie within 0..4 or the array lookup
    // throws IndexOutOfRangeException.
    this.S(status, RaH.PresenceStatusTexts[status]);
  }


  public bool Ke()
  {
    return this.presenceAvailable;
  }


  public void Q(bool val)
  {
    // Sends nothing unless mI() holds and IgnorePresence (state.V) is off. A true value sends a
    // bare presence and then the current show and status via S; false sends unavailable only if
    // presence was on. The flag itself is stored in every case.
    if (this.mI() && !this.state.V)
    {
      if (val)
      {
        this.SendXml("<presence/>");
        this.S(this.vA, this.state.I);
      }
      else if (this.presenceAvailable)
        this.SendXml("<presence type='unavailable'/>");
    }

    this.presenceAvailable = val;
  }


  public string KK()
  {
    return this.state.I;
  }


  public void li(string status)
  {
    this.S(this.vA, status);
  }


  public string Kj()
  {
    // Reports "*" only when state.H is the AllAuthMethods instance itself, as set by the
    // constructor or by i("*"). An explicit list naming every method prints as that list.
    if (this.state.H == RaH.AllAuthMethods)
      return "*";

    return TextByteUtil.Bz(this.state.H, ",");
  }


  public void lC(string val)
  {
    // An input in which no entry is recognised raises code 202. Recognised entries are kept in the
    // order given.
    this.state.H = RaH.i(val);

    if (this.state.H.Length == 0)
    {
      throw new CodedException(202, "Invalid argument: authentication method list contained no recognizable methods.");
    }
  }


  public string Ku()
  {
    return TextByteUtil.Bz(this.state.k, ",");
  }


  public void lN(string val)
  {
    // Unlike lC, an empty result is accepted without error.
    this.state.k = RaH.i(val);
  }


  public string KF()
  {
    return this.mV();
  }


  public void lD(string val)
  {
    // Fk stores the server before the domain rule runs. For the two listed host names WY is set
    // and flagged as automatic. For any other host, a previously automatic WY is cleared, and a
    // domain the caller set through B stays.
    this.Fk(val);

    // If the user is using GTalk, set the login domain.
    if (TextByteUtil.Be(val, "talk.google.com") || TextByteUtil.Be(val, "talkx.l.google.com"))
    {
      this.B("gmail.com");
      this.domainAutoSet = true;
    }
    else if (this.domainAutoSet)
    {
      this.B("");
      this.domainAutoSet = false;
    } // if
  }


  public int Kd()
  {
    return this.mK();
  }


  public void lB(int val)
  {
    this.FP(val);
  }


  public string Ko()
  {
    return this.messageOtherData.B();
  }


  public void lw(string val)
  {
    // Runs inside a base.A region, like jQ while it reads and clears the message fields, so this
    // setter does not interleave with message building.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 554, 541);
    try
    {
      this.messageOtherData.O(0);
      this.messageOtherData.Fz(val == null ? "" : val);
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 881, '̅');
    }
  }


  public string KY()
  {
    return this.messageThread;
  }


  public void lf(string val)
  {
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 124, 75);
    try
    {
      this.messageThread = val;
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 254, '\u008A');
    }
  }


  public string KM()
  {
    return this.state.G;
  }


  public void ly(string val)
  {
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 484, 467);
    try
    {
      this.state.G = val;
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 933, 'ϑ');
    }
  }


  public int KX()
  {
    return this.vj;
  }


  public void lE(int val)
  {
    // vj indexes MessageTypeNames in jQ, so a value outside 0..4 is accepted here and only fails
    // when the next message is built.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 654, 697);
    try
    {
      this.vj = val;
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 691, 'ˇ');
    }
  }


  public string KS()
  {
    return this.WB;
  }


  public void la(string val)
  {
    this.WB = val;
  }


  public string Kh()
  {
    return this.state.f;
  }


  public void lQ(string val)
  {
    // If parsing HTML, derive the plain text body from the HTML.
    if (this.state.U)
    {
      this.htmlWriter = new Riw();
      this.textWriter = new Riw();

      this.state.Y.hU(val);

      this.state.f = this.htmlWriter.B();
      this.WB = this.textWriter.B();
    }
    else
    {
      this.state.f = val;
    }
  }


  public string Kv()
  {
    return this.WD;
  }


  public string Kl()
  {
    return this.state.Q;
  }


  public string Kt()
  {
    return this.WQ;
  }


  public void ji(string val)
  {
    this.WQ = val;
  }


  public string Kg()
  {
    return this.state.pp;
  }


  public void jC(string val)
  {
    this.state.pp = val;
  }


  public Raw jN(int buddyIndex)
  {
    // EnsureBuddy rejects indexes outside the list with code 202 and fills an empty slot with a
    // new Raw, so the result is never null.
    this.EnsureBuddy(buddyIndex);

    return (Raw) this.buddies.i(buddyIndex);
  }


  private void SetBuddy(int buddyIndex, Raw buddyXMPP)
  {
    this.EnsureBuddy(buddyIndex);
    this.buddies.f(buddyXMPP, buddyIndex);
  }


  private void EnsureBuddy(int buddyIndex)
  {
    // Slots may hold null, so the first access creates a placeholder Raw owned by this component.
    if (!(buddyIndex >= 0 && buddyIndex < this.buddies.v()))
    {
      throw new CodedException(202, "Invalid XMPPBuddyIndex.");
    }

    if (this.buddies.i(buddyIndex) == null)
    {
      this.buddies.f(new Raw(this), buddyIndex);
    }
  }


  public ObjectVector KA()
  {
    return this.buddies;
  }


  public int Kn()
  {
    return this.buddies.v();
  }


  public void jB(Raw xmppBuddy)
  {
    // Adds or updates the roster entry on the server through B, using the buddy's own id, name and
    // groups.
    this.B(xmppBuddy.H(), xmppBuddy.O(), xmppBuddy.N());
  }


  public void jw(int buddyIndex)
  {
    // Passes empty groups to L, which removes the whole roster item rather than editing its
    // groups.
    this.L(this.jN(buddyIndex).H(), "", "");
  }


  protected internal override string dx(RTZ xmlObject)
  {
    // Configuration entry point. Each branch is picked by xmlObject.y(name); a true xmlObject.a()
    // returns the current value as text, and otherwise the new value is read from xmlObject.
    // Written entries and read-only names return "", and unknown names go to the base class.
    if (xmlObject.y("MessageXML"))
    {
      if (xmlObject.a())
      {
        return this.Kv();
      }
    }
    else if (xmlObject.y("ParseHTML"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.U, '͘', '̧');
      }

      this.state.U = xmlObject.B();
    }
    else if (xmlObject.y("AuthorizationIdentity"))
    {
      if (xmlObject.a())
      {
        return this.u();
      }

      this.C(xmlObject.C());
    }
    else if (xmlObject.y("DefaultAuthMethods"))
    {
      if (xmlObject.a())
      {
        return this.Ku();
      }

      this.lN(xmlObject.C());
    }
    else if (xmlObject.y("IgnorePresence"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.V, 'Ǘ', 'ƨ');
      }

      this.state.V = xmlObject.B();
    }
    else if (xmlObject.y("RetrieveRoster"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.A, ':', 'E');
      }

      this.state.A = xmlObject.B();
    }
    else if (xmlObject.y("UseCompression"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.M, 'ʶ', 'ˉ');
      }

      this.state.M = xmlObject.B();
    }
    else if (xmlObject.y("SendSubscriptionResponse"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.sendSubscriptionResponse, 'ȳ', 'Ɍ');
      }

      this.sendSubscriptionResponse = xmlObject.B();
    }
    else if (xmlObject.y("FireAsMessage"))
    {
      if (xmlObject.a())
      {
        // The write branch below stores FireAsMessage wrapped in commas, and this read branch
        // strips the wrapping again. Example: setting "404,503" stores ",404,503,". ProcessMessage
        // searches for ",code,", so only whole entries match: ",40," does not occur in
        // ",404,503,".
        return aR.h<string>(this.Wr, '\u0003', 'f') > 0 ? 
                TextByteUtil.Sk(this.Wr, 1, aR.h<string>(this.Wr, 'ϰ', 'Ε') - 1) : 
                this.Wr;
      }

      this.Wr = 
          RvB.J<string, string, string>(",", xmlObject.C(), ",", 'ď', 313);
    }
    else if (xmlObject.y("FacebookAccessToken") || xmlObject.y("AccessToken"))
    {
      if (xmlObject.a())
      {
        return this.state.Z;
      }

      this.state.Z = xmlObject.C();
    }
    else if (xmlObject.y("FacebookAppId") || xmlObject.y("ClientId"))
    {
      if (xmlObject.a())
      {
        return this.Wo;
      }

      this.Wo = xmlObject.C();
    }
    else if (xmlObject.y("EscapeNameAndGroup"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.pl, 'Ä', '»');
      }

      this.state.pl = xmlObject.B();
    }
    else if (xmlObject.y("Overwrite"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.overwrite, 'ͯ', '̐');
      }

      this.overwrite = xmlObject.B();
    }
    else if (xmlObject.y("BlockSize"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.vb, 'Ύ', 'ϱ');
      }

      // BlockSize feeds vb, which sets both the size of each read in SendNextBlock and the
      // block-size announced in the IBB open.
      this.vb = xmlObject.yx();
    }
    else if (xmlObject.y("EnableMessageDeliveryReceipts"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.state.pd, 'ε', 'ϊ');
      }

      this.state.pd = xmlObject.B();
    }
    else if (xmlObject.y("MessageDeliveryReceiptId"))  // read only
    {
      if (xmlObject.a())
      {
        return this.WN;
      }
    }
    else if (xmlObject.y("MessageId"))
    {
      if (xmlObject.a())
      {
        return ConcatProxy.K<object, object>("", this.vM, '̌', 'ͳ');
      }

      this.vM = xmlObject.yx();
    }
    else if (xmlObject.y("MessageDelayTimestamp"))
    {
      if (xmlObject.a())
      {
        return this.Kl();
      }
    }
    else
    {
      return base.dx(xmlObject);
    }

    return "";
  }


  public void w(string user, string password)
  {
    // Clears the domain field of state.r, stores user and password, then logs in with Kb. Any
    // CodedException from login triggers Kr for an orderly close before it is rethrown.
    this.state.r.x = "";
    this.N(user);
    this.f(password);

    this.O();
    try
    {
      this.Kb();
    }
    catch (CodedException ex)
    {
      this.Kr();

      throw ex;
    }
  }


  private void InitializeDefaults()
  {
    // lB(DefaultPort) selects 5222, so when br() is 0, Kb negotiates StartTLS rather than calling
    // mg(). The method ends with ResetSession so the first login starts from clean stream state.
    this.y("IP*Works! XMPP Agent");
    this.Fv(true);
    this.de(20);
    this.hq = 2;
    this.lD("");
    this.YX(3);
    this.lB(DefaultPort);

    this.ResetSession();
  }


  private void ResetSession()
  {
    // Clears everything tied to one XML stream: parser state, the stream id later used by
    // ComputeDigest, the version flag vg, bind/session/TLS availability, features, the iq counter
    // and WL, the expected-reply state and the server's method lists. It runs before every new
    // stream header (login, after StartTLS, after SASL success, after compression) because each
    // new stream sends its features again. state.n is not touched, so compression survives the
    // restart that StartCompression performs.
    this.state.l.Fe();
    this.state.l.DK(false);
    this.state.l.Dv(true);

    this.sendValidator.Fe();
    this.sendValidator.DK(false);
    this.sendValidator.Dv(true);

    this.state.p.Fe();
    this.state.p.Du(true);
    this.state.p.DK(true);

    this.state.C = "";
    this.vg = 0;
    this.state.o = false;
    this.state.x = false;

    this.tlsAvailable = false;

    this.state.b = false;

    this.featuresReceived = false;
    this.iqIdCounter = 0;
    this.WL = "";

    base.b = "";

    this.awaitingResponse = false;

    this.state.d = false;
    this.state.e = false;

    this.serverAuthMethods.P(0);
    this.state.W.P(0);
  }


  public void jf(bool val)
  {
    // true logs in through Kb. false calls Ft(false) only while mI() holds and does nothing
    // otherwise.
    if (val)
    {
      this.Kb();
    }
    else if (this.mI())
      this.Ft(false);
  }


  public void Kb()
  {
    // Runs the whole login inside the base.A region, and bN() runs in the inner finally whichever
    // step throws.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 224, 215);
    try
    {
      try
      {
        this.ResetSession();

        this.hn = 0;

        // useSsl is true when br() is 1, or when br() is 0 with any port other than 5222. It only
        // sets state.pe to 1, which makes YY hide one more outgoing log line; the switch below
        // decides whether mg() runs.
        bool useSsl = 
            this.br() == 1 || (this.br() == 0 && this.mK() != DefaultPort);

        this.YW(2, "Connecting to server.");
        this.state.pe = (useSsl ? 1 : 0);
        this.v(true, true);
        switch (this.br())
        {
          case 0:
            if (this.mK() != DefaultPort)
            {
              this.mg();
            }
            break;

          case 1:
            this.mg();
            break;
        }

        this.YW(2, "Opening XML streams.");
        this.KI();
        // After the first stream is open, br() 2 always requires StartTLS, and br() 0 on the
        // default port jumps to the same case. In both cases the login ends with 606 if
        // ProcessStreamFeatures did not set tlsAvailable.
        switch (this.br())
        {
          case 0:
            if (this.mK() == DefaultPort)
              goto case 2;

            break;

          case 2:
            if (this.tlsAvailable)
            {
              this.StartTls();
            }
            else
            {
              throw new CodedException(606, "User requires SSL, but the server does not support it.");
            }
            break;
        }

        // After SASL success Authenticate leaves a fresh stream, so the compression list, state.o
        // and state.x tested below come from that stream's features.
        this.Authenticate();

        // Compression
        if (this.state.M && this.state.W.v() > 0)
        {
          this.StartCompression();
        }

        // Bind
        if (this.state.o)
        {
          this.YW(2, "Binding resource.");
          this.jX();
        }

        // IM session
        if (this.state.x)
        {
          this.YW(2, "Initiating IM session.");
          this.jS();
        }

        // Roster
        if (this.state.A)
        {
          this.jv();
        }

        // Start of the session.
        this.YW(2, "Setting status to 'available'.");
        // Q(true) sends the initial presence and then the configured show and status.
        this.Q(true);
        this.YW(2, "Login complete.");
      }
      finally
      {
        this.bN();
      }
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 724, 'ʠ');
    }
  }


  public void Kr()
  {
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 962, 1013);
    try
    {
      // Acts only when a stream was opened (state.d) and mI() holds. It ends transfers, sends
      // unavailable presence and the stream close, and in finally calls me() and keeps calling tK
      // until mI() turns false before zeroing base.j.
      if (this.state.d && this.mI())
      {
        try
        {
          this.O();

          // Abort transfers.
          this.AbortTransfers();

          this.Q(false);
          this.Kp();
        }
        finally
        {
          this.me();

          while (this.mI())
          {
            this.tK();
          }

          base.j = 0;
        }
      }
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 811, '͟');
    }
  }


  public void KI()
  {
    // The to attribute comes from g(), so a domain set through B or lD overrides the server name.
    string header = 
        RvB.J<string, string, string>("<?xml version='1.0'?><stream:stream to='", 
                                       this.g(), 
                                       "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>", 
                                       'Ν', 
                                       939);
    this.SendXml(header);

    // state.d tells Kp and Kr that a closing tag is owed.
    this.state.d = true;

    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 413, 426);
    try
    {
      // Waits until CM has seen the stream header (state.e) and the features are in. For pre-1.0
      // streams, CM sets both at once.
      while (!this.state.e || !this.featuresReceived)
      {
        this.tK();
      }
    }
    finally
    {
      Monitor.Exit(sync);
    }
  }


  public void Kp()
  {
    // Sends the closing tag at most once per stream, because state.d guards it and is cleared
    // here. Both parsers get Dv(false) before the tag is written, and the compressor is released
    // only after SendXml has passed the tag through it.
    if (this.state.d)
    {
      this.sendValidator.Dv(false);
      this.state.l.Dv(false);
      this.SendXml(RaH.StreamClose);
      this.state.d = false;

      if (this.state.n != null)
      {
        this.state.n.y();
        this.state.n = null;
      }
    }
  }


  public void jy(string server)
  {
    // Asks for the registration form. Without a live connection it opens a temporary one to server
    // (ResetSession, O, lD, v, KI) and closes it with Kr in finally. ProcessIq parses the reply
    // into state.J through ParseRegistrationFields.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 13, 58);
    try
    {
      bool shouldReconnect = !this.mI();

      if (shouldReconnect)
      {
        this.ResetSession();
        this.O();
        this.lD(server);
        this.v(true, true);
        this.KI();
      }

      string request = 
          TwoPartConcatProxy.B<string, string>("<iq type='get' id='", this.NextIqId(), 'ͦ', 886);
      // The to attribute is added only when aR.h of WY is positive, that is, when a domain was set
      // through B or by lD.
      if (this.WY != null && aR.h<string>(this.WY, '7', 'R') > 0)
      {
        request = 
            RvB.J<string, string, string>(request, "' to='", this.g(), 'ɼ', 586);
      }

      request = TwoPartConcatProxy.B<string, string>(request, "'><query xmlns='jabber:iq:register'/></iq>", '.', 62);

      try
      {
        this.SendAndWait(request, "iq", "", false);
      }
      finally
      {
        if (shouldReconnect)
        {
          this.Kr();
        }
      }
    }
    finally
    {
      Monitor.Exit(sync);
    }
  }


  private void ParseRegistrationFields()
  {
    // Rebuilds state.J from the children of /iq/query, skipping "instructions" and the
    // jabber:x:data form. Each other child becomes an RaY holding its name and text. Any
    // CodedException while walking becomes code 603 with the original message appended.
    try
    {
      FLS.K<Hashtable>(this.state.J, 19, 100);

      this.state.p.XX("/iq/query");

      int count = this.state.p.bJ().v();

      // Child paths are 1-based, and each iteration uses an absolute path, so no '..' step is
      // needed.
      for (int i = 1; i <= count; i++)
      {
        this.state.p.XX(StringConcatProxy.K<object, object, object>("/iq/query/[", i, "]", 'ä', 180));

        string name = this.state.p.pw();

        if (!(TextByteUtil.Be(name, "instructions") || this.IsElement("x", DataFormsNamespace)))
        {
          HashtableProxy.w(this.state.J, name, new RaY(name, this.state.p.UE()));
        }
      }
    }
    catch (CodedException ex)
    {
      throw new CodedException(603, TwoPartConcatProxy.B<string, string>("XML data is invalid: ", CodedException.P(ex), 'Ϣ', 1010));
    }
  }


  public void O(string key, string value)
  {
    HashtableProxy.w(this.state.J, key, new RaY(key, value));
  }


  public void jE(string server)
  {
    // Submits the registration; without a live connection it opens a temporary one as jy does.
    // username and password are filled from state.r and state.s when aR.h of their N() value is 0.
    // Every entry whose d value has a positive aR.h is sent as an element named after its f field.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 488, 479);
    try
    {
      bool shouldReconnect = !this.mI();

      if (shouldReconnect)
      {
        this.ResetSession();
        this.O();
        this.lD(server);
        this.v(true, true);
        this.KI();
      }

      RaY usernameField = this.a("username", true);
      if (aR.h<string>(usernameField.N(), '͘', '̽') == 0)
      {
        usernameField.J(this.state.r.M);
      }

      RaY passwordField = this.a("password", true);
      if (aR.h<string>(passwordField.N(), 'Ý', '¸') == 0)
      {
        passwordField.J(this.state.s);
      }

      Riw registrationVarValues = new Riw();
      IEnumerator enumKeys = HashtableProxy.y(this.state.J);

      // Entries come out in Hashtable enumeration order, which is unspecified, so the field order
      // in the request need not match the order in which fields were added.
      while (enumKeys.MoveNext())
      {
        RaY registrationVar = (RaY) HashtableProxy.i(this.state.J, enumKeys.Current);
        if (aR.h<string>(registrationVar.d, '̳', '͖') > 0)
        {
          registrationVarValues.Fz(
              EkR.f(new string[] { "<", 
                                   registrationVar.f, 
                                   ">", 
                                   registrationVar.d, 
                                   "</", 
                                   registrationVar.f, 
                                   ">"  }, 
                    'ȇ', 
                    545));
        }
      } // while

      string request = 
          EkR.f(new string[] { "<iq type='set' to='", this.g(), 
                               "' id='", this.NextIqId(), 
                               "'><query xmlns='jabber:iq:register'>", 
                               registrationVarValues.B(), 
                               "</query></iq>"  }, 
                '-', 
                11);

      try
      {
        this.SendAndWait(request, "iq", "", false);
      }
      finally
      {
        if (shouldReconnect)
        {
          this.Kr();
        }
      }
    }
    finally
    {
      Monitor.Exit(sync);
    }
  }


  public void KZ()
  {
    // Removes the account. It waits for a stream:error instead of an iq result and passes
    // allowDisconnect true with the StreamErrorTags instance, so the connection ending does not
    // raise 601. Kr then closes whatever remains.
    string request = 
        RvB.J<string, string, string>("<iq type='set' id='", this.NextIqId(), "'><query xmlns='jabber:iq:register'><remove/></query></iq>", 
                                       'Ȫ', 
                                       540);

    this.SendAndWait(request, RaH.StreamErrorTags, RaH.StreamErrorNamespaces, true);

    this.Kr();
  }


  public void f(bool digest, bool plaintext)
  {
    // IQ authentication first asks which fields the server wants for this user, then answers with
    // the same field list. digest and plaintext say which variants the caller allows. If the
    // server offers neither element, or only the one the caller excluded, code 607 is raised
    // before anything else is sent.
    string query = 
        EkR.f(new string[] { "<iq type='get' id='", this.NextIqId(), 
                             "'><query xmlns='jabber:iq:auth'><username>", 
                             this.S(), 
                             "</username></query></iq>"  }, 
              '˙', 767);
    this.SendAndWaitResult(query);

    this.state.p.XX("/iq/query/");

    bool foundDigest = this.state.p.Xy("digest");
    bool foundPassword = this.state.p.Xy("password");
    if (!foundDigest && !foundPassword)
    {
      throw new CodedException(607, "Cannot authenticate using known IQ authentication methods.");
    }

    if (!plaintext && !foundDigest)
    {
      throw new CodedException(607, "Cannot authenticate using digest IQ authentication.");
    }

    if (!digest && !foundPassword)
    {
      throw new CodedException(607, "Cannot authenticate using plaintext IQ authentication.");
    }

    int count = this.state.p.bJ().v();

    Riw request = new Riw();

    request.Fz(RvB.J<string, string, string>("<iq type='set' id='", this.NextIqId(), "'>", 'č', 315));
    request.Fz("<query xmlns='jabber:iq:auth'>");

    // Each server-listed field is echoed in order. resource gets r() or an empty element, and
    // username gets the user. digest gets ComputeDigest when digest is true, password gets the
    // password when digest is false, and any other field with text is copied back unchanged.
    for (int i = 1; i <= count; i++)
    {
      this.state.p.XX(StringConcatProxy.K<object, object, object>("[", i, "]", '1', 97));
      if (this.IsElement("resource"))
      {
        if (aR.h<string>(this.r(), 'Ɇ', 'ȣ') > 0)
        {
          request.Fz(RvB.J<string, string, string>("<resource>", this.r(), "</resource>", 'Ü', 234));
        }
        else
        {
          request.Fz("<resource/>");
        }
      }
      else if (this.IsElement("username"))
      {
        request.Fz(RvB.J<string, string, string>("<username>", this.S(), "</username>", '×', 225));
      }
      else if (this.IsElement("digest") && digest)
      {
        request.Fz(RvB.J<string, string, string>("<digest>", this.ComputeDigest(), "</digest>", 'ȝ', 555));
      }
      else if (this.IsElement("password") && !digest)
      {
        request.Fz(RvB.J<string, string, string>("<password>", this.Q(), "</password>", 'Ϧ', 976));
      }
      else if (aR.h<string>(this.state.p.UE(), 'ǻ', 'ƞ') > 0)
      {
        string name = this.state.p.pw();
        request.Fz(EkR.f(new string[] { "<", 
                                        name, 
                                        ">", 
                                        this.state.p.UE(), 
                                        "</", 
                                        name, 
                                        ">"  }, 
                         'ë', 
                         205));
      }

      // '..' returns to the query element, so the next '[i]' is resolved from the same parent.
      this.state.p.XX("..");
    }

    request.Fz("</query>");
    request.Fz("</iq>");

    this.SendAndWaitResult(request.B());
  }


  private void AuthenticateSasl(string mechanism)
  {
    // Each SASL branch leaves the server's last reply in state.p. The shared check at the end
    // turns failure into 607 and success into a fresh stream via ResetSession and KI. Anything
    // else, including a challenge left unanswered, becomes 604.
    this.YW(2, RvB.J<string, string, string>("Authenticating using ", mechanism, ".", 'Ν', 939));

    // Check to see which mechanism we are using.
    if (TextByteUtil.Be(mechanism, SaslPlain))
    {
      // Authenticate using the PLAIN mechanism.

      SaslPlainMechanism plain = new SaslPlainMechanism();

      // The PLAIN data comes from SaslPlainMechanism.cj with the full identity X(), the password
      // and the authorization identity WS, converted with TextByteUtil.J(1, ...).
      string plainData = TextByteUtil.J(1, plain.cj(this.X(), this.Q(), this.WS));
      this.SendAndWait(
          RvB.J<string, string, string>("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>", 
                                         plainData, 
                                         "</auth>", 
                                         'ȋ', 
                                         573), 
          RaH.SaslResults, 
          RaH.SaslResultNamespaces, 
          false);
    }
    else if (TextByteUtil.Be(mechanism, SaslDigestMd5))
    {
      // Authenticate using the DIGEST-MD5 mechanism.

      this.SendAndWait(
          "<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", 
          "challenge", 
          SaslNamespace, 
          false);

      // Rwv is given the value "xmpp/" plus g() and the first challenge text before cj builds the
      // response from user, password and WS.
      Rwv digest = new Rwv();
      digest.a(1);
      digest.P(TwoPartConcatProxy.B<string, string>("xmpp/", this.g(), '˹', 745));
      digest.a(this.state.p.UE());

      string response = digest.cj(this.S(), this.Q(), this.WS);

      // Respond to challenge.
      this.SendAndWait(
          RvB.J<string, string, string>("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>", 
                                         jO.G<string, string, string>(response, "\r\n", "", 345, 'ņ'), 
                                         "</response>", 
                                         'S', 
                                         101), 
          RaH.DigestResponses, 
          RaH.DigestNamespaces, 
          false);

      // A second challenge is recorded through digest.r() into saslServerResponse and acknowledged
      // with an empty response before the final success or failure.
      if (this.IsElement("challenge", SaslNamespace))
      {
        digest.a(this.state.p.UE());
        this.saslServerResponse = digest.r();

        this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>",
                         RaH.SaslResults, RaH.SaslResultNamespaces, false);
      }
    }
    else if (TextByteUtil.Be(mechanism, SaslNtlm))
    {
      // Authenticate using the NTLM mechanism.

      this.SendAndWait(
          "<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", 
          "challenge", 
          SaslNamespace, 
          false);

      // NTLM may take several rounds, and each challenge is answered until the reply is no longer
      // a challenge. A challenge of "=" is passed on as an empty string.
      while (this.IsElement("challenge", SaslNamespace))
      {
        string challenge = this.state.p.UE();
        if (StringEqualsProxy.Q<string, string>(challenge, "=", 86, 108))
        {
          challenge = "";
        }

        string response = B("NTLM", this.S(), this.Q(), this.g(), challenge);

        this.SendAndWait(RvB.J<string, string, string>("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>", 
                                                        response, 
                                                        "</response>", 
                                                        'Ĝ', 
                                                        298),
                         RaH.NtlmResponses,
                         RaH.NtlmNamespaces, 
                         false);
      }
    }
    else if (TextByteUtil.Be(mechanism, SaslGssapi))
    {
      // Authenticate using the GSSAPI mechanism.

      string servicePrincipal = this.bO() as string;
      // The service principal comes from bO() when that is a string with non-zero aR.h, otherwise
      // it is "XMPP/" plus mV().
      if (!(servicePrincipal != null && aR.h<string>(servicePrincipal, 'ɍ', 'Ȩ') != 0))
      {
        servicePrincipal = TwoPartConcatProxy.B<string, string>("XMPP/", this.mV(), 'ȷ', 551);
      }

      string token = B("Kerberos", this.S(), this.Q(), servicePrincipal, "");

      this.SendAndWait(
          RvB.J<string, string, string>("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>", 
                                         token, 
                                         "</auth>", 
                                         'Ɉ', 
                                         638), 
          "challenge", 
          SaslNamespace, 
          false);
      // The first challenge is answered with "=", and a second one with the value a() computes
      // from its text and the user.
      if (this.IsElement("challenge", SaslNamespace))
      {
        // Respond empty to first challenge.
        this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>",
                         RaH.GssapiResponses,
                         RaH.GssapiNamespaces, 
                         false);

        if (this.IsElement("challenge", SaslNamespace))
        {
          // Respond to second challenge.
          string response = this.a(this.state.p.UE(), this.S());

          this.SendAndWait(RvB.J<string, string, string>("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>", 
                                                          response, 
                                                          "</response>", 
                                                          'ͧ', 
                                                          849),
                           RaH.GssapiResponses, 
                           RaH.GssapiNamespaces, 
                           false);
        }
      } // issued challenge
    }
    else if (TextByteUtil.Be(mechanism, SaslFacebook))
    {
      // Authenticate using the X-FACEBOOK-PLATFORM mechanism.

      this.SendAndWait(
          "<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", 
          "challenge", 
          SaslNamespace, 
          false);

      // The response is built from the first challenge after TextByteUtil.u(1, ...). access_token
      // (state.Z) and api_key (Wo) parameters follow, each converted with TextByteUtil.N(3, ...),
      // and the whole buffer is converted again with TextByteUtil.N(1, ...).
      GrowableByteBuffer query = new GrowableByteBuffer();
      query.m(TextByteUtil.u(1, this.state.p.UE()));
      query.Su('&');
      query.SD('&');
      query.S("access_token=");
      query.S(TextByteUtil.N(3, this.state.Z));
      query.SD('&');
      query.S("api_key=");
      query.S(TextByteUtil.N(3, this.Wo));

      this.SendAndWait(RvB.J<string, string, string>("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>", 
                                                      TextByteUtil.N(1, query.i()), 
                                                      "</response>", 
                                                      '̰', 
                                                      774), 
                       RaH.SaslResults, 
                       RaH.SaslResultNamespaces, 
                       false);
    }
    else if (TextByteUtil.Be(mechanism, SaslMessengerOAuth2))
    {
      // Sends the token in state.Z unchanged inside the initial auth element, with no challenge
      // round.
      this.SendAndWait(RvB.J<string, string, string>("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">", 
                                                      this.state.Z, 
                                                      "</auth>", 
                                                      'κ', 
                                                      908), 
                       RaH.SaslResults, 
                       RaH.SaslResultNamespaces, false);
    }
    else if (TextByteUtil.Be(mechanism, SaslExternal))
    {
      // EXTERNAL carries only the identity from X(), converted the same way as the PLAIN data.
      this.SendAndWait(RvB.J<string, string, string>("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>", 
                                                      TextByteUtil.J(1, this.X()), 
                                                      "</auth>", 
                                                      'ϊ', 
                                                      1020), 
                       RaH.SaslResults, 
                       RaH.SaslResultNamespaces, false);
    }

    if (this.IsElement("failure", SaslNamespace))
    {
      throw new CodedException(607, "SASL authentication failed.");
    }
    else if (this.IsElement("success", SaslNamespace))
    {
      this.YW(2, "SASL authentication succeeded. Reopening XML streams.");
      this.ResetSession();
      this.KI();
    }
    else
    {
      throw new CodedException(604, "Invalid server response during SASL authentication.");
    }
  }


  private void Authenticate()
  {
    // Select an authentication method from the server that we support.
    for (int i = 0; i < this.state.H.Length; ++i)
    {
      for (int j = 0; j < this.serverAuthMethods.v(); ++j)
      {
        if (TextByteUtil.Be(this.state.H[i], (string) this.serverAuthMethods.i(j)))
        {
          if (TextByteUtil.Be(this.state.H[i], SaslDigestMd5) || 
              TextByteUtil.Be(this.state.H[i], SaslPlain) || 
              TextByteUtil.Be(this.state.H[i], SaslNtlm) || 
              TextByteUtil.Be(this.state.H[i], SaslGssapi) || 
              TextByteUtil.Be(this.state.H[i], SaslFacebook) || 
              TextByteUtil.Be(this.state.H[i], SaslMessengerOAuth2) || 
              TextByteUtil.Be(this.state.H[i], SaslExternal))
          {
            this.AuthenticateSasl(this.state.H[i]);
          }
          else if (TextByteUtil.Be(this.state.H[i], AuthIqDigest) || 
                   TextByteUtil.Be(this.state.H[i], AuthIqPlaintext))
          {
            this.f(TextByteUtil.Be(this.state.H[i], AuthIqDigest), 
                   TextByteUtil.Be(this.state.H[i], AuthIqPlaintext));
          }
          return;
        }  // if supported mechanism

      } // for j
    } // for i

    // When no method is shared, IQ authentication is still tried if state.H allows either AuthIQ
    // variant, even when the server did not advertise it. Otherwise the result is 607.
    bool supportsDigestAuthentication = false;
    bool supportsPlaintextAuthentication = false;

    for (int a = 0; a < this.state.H.Length; ++a)
    {
      if (TextByteUtil.Be(this.state.H[a], AuthIqDigest))
      {
        supportsDigestAuthentication = true;
      }
      else if (TextByteUtil.Be(this.state.H[a], AuthIqPlaintext))
      {
        supportsPlaintextAuthentication = true;
      }
    } // for a

    if (!(supportsDigestAuthentication || supportsPlaintextAuthentication))
    {
      throw new CodedException(607, "Cannot authenticate using current AuthMethods.");
    }

    this.f(supportsDigestAuthentication, 
           supportsPlaintextAuthentication);
  }


  private void StartCompression()
  {
    // For a "zlib" entry in the server's compression list, this waits for the reply, installs FSp
    // as state.n and restarts the stream. From then on SendXml and Yk route data through state.n.
    for (int i = 0; i < this.state.W.v(); ++i)
    {
      if (TextByteUtil.Be("zlib", (string) this.state.W.i(i)))
      {
        this.SendAndWaitResult("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
        this.state.n = new FSp();

        this.ResetSession();

        this.KI();
      }
    }
  }


  public void jX()
  {
    string head = 
        RvB.J<string, string, string>("<iq type='set' id='", this.NextIqId(), "'>", 'ʕ', 675);

    string bind = "";
    string resource = this.r();
    // The resource element is included only when r() has a positive aR.h; otherwise the server is
    // left to choose. ProcessIq stores the returned jid through T.
    if (aR.h<string>(resource, 'ī', 'Ŏ') > 0)
    {
      bind = 
          RvB.J<string, string, string>("<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>", 
                                         resource, 
                                         "</resource></bind>", 
                                         'B', 
                                         116);
    }
    else
    {
      bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
    }

    this.SendAndWaitResult(head + bind + "</iq>");
  }


  public void jS()
  {
    // Sent only when the stream features listed session support (state.x).
    string request = 
        RvB.J<string, string, string>("<iq type='set' id ='", this.NextIqId(), "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>", 'ƀ', 438);

    this.SendAndWaitResult(request);
  }


  public void jv()
  {
    // The reply reaches ProcessRoster with type "result", which rebuilds the buddy list and fires
    // uo().
    this.YW(2, "Retrieving roster (buddy list).");
    string request = 
        RvB.J<string, string, string>("<iq id='", this.NextIqId(), "' type='get'><query xmlns='jabber:iq:roster'/></iq>", 
                                       'Ǎ', 
                                       507);

    this.SendAndWaitResult(request);
  }


  public string jQ(string user)
  {
    // Builds one message stanza from the pending fields, clears them, and returns its id. When
    // mI() is false on entry it logs in with Kb first, then afterwards calls tK once and Kr, so a
    // message can be sent without an existing session.
    string messageId;
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 60, 11);
    try
    {
      bool disconnected = !this.mI();

      string to = RvB.J<string, string, string>(" to='", this.E(user).t, "'", '.', 24);
      string from = RvB.J<string, string, string>(" from='", this.C(), "'", 'Ś', 364);
      // vj indexes MessageTypeNames, so 0..4 map to normal, chat, groupchat, headline and error.
      string type = RvB.J<string, string, string>(" type='", RaH.MessageTypeNames[this.vj], "'", 'Ο', 937);
      messageId = TwoPartConcatProxy.B<string, string>("XMPPMessage", this.NextMessageId(), 'à', 240);

      string thread = "";
      string subject = "";
      string body = "";
      string receiptRequest = "";

      // put together the thread element
      if (aR.h<string>(this.messageThread, 'Ʋ', 'Ǘ') > 0)
      {
        // Thread and subject elements are added only when their source field has a positive aR.h,
        // so empty fields produce no tags.
        thread = 
            RvB.J<string, string, string>("<thread>", this.messageThread, "</thread>", 'Œ', 356);
      }

      // put together the subject element
      if (aR.h<string>(this.state.G, 'Φ', 'σ') > 0)
      {
        subject = 
            RvB.J<string, string, string>("<subject>", this.state.G, "</subject>", 'č', 315);
      }

      // put together the body element
      if (aR.h<string>(this.WB, 'ʥ', 'ˀ') > 0)
      {
        // The plain body is escaped with EscapeXml. When only HTML (state.f) is set, an empty body
        // element is still sent. state.f and messageOtherData are inserted without escaping.
        body = 
            RvB.J<string, string, string>("<body>", this.EscapeXml(this.WB), "</body>", 'þ', 200);
      }
      else if (aR.h<string>(this.state.f, 'ɫ', 'Ȏ') > 0)
      {
        body = "<body/>";
      }

      // With delivery receipts enabled, every message asks the peer for a receipt. ProcessMessage
      // stores the id of the answer in WN.
      if (this.state.pd)
      {
        receiptRequest = "<request xmlns='urn:xmpp:receipts'/>";
      }

      string message = 
          EkR.f(new string[] { "<message", 
                               to, 
                               from, 
                               type, 
                               " id='", 
                               messageId, 
                               "'>", 
                               thread, 
                               subject, 
                               body, 
                               this.state.f, 
                               this.messageOtherData.B(), 
                               receiptRequest, 
                               "</message>"  }, 
                '\u0383', 
                933);

      // Fields are cleared before sending, so they are reset even if the login or send below
      // throws.
      this.messageThread = "";
      this.state.G = "";
      this.state.f = "";
      this.WB = "";
      this.messageOtherData.O(0);

      if (disconnected)
      {
        this.Kb();
      }

      this.SendXml(message);

      if (disconnected)
      {
        this.tK();
        this.Kr();
      }
    }
    finally
    {
      Monitor.Exit(sync);
    }

    return messageId;
  }


  public void Ci(string xml)
  {
    // Sends caller-supplied XML unchanged, though it still passes through sendValidator inside
    // SendXml.
    this.SendXml(xml);
  }


  public void Cl(string recipient)
  {
    // Accepts a subscription by confirming it and then sending directed presence to the same
    // address.
    recipient = this.E(recipient).j;

    this.SendXml(RvB.J<string, string, string>("<presence to='", recipient, "' type='subscribed'/>", 'ʅ', 691));
    this.SendXml(RvB.J<string, string, string>("<presence to='", recipient, "'/>", 'ŋ', 381));
  }


  public void Cj(string recipient)
  {
    this.SendXml(RvB.J<string, string, string>("<presence to='", this.E(recipient).j, "' type='unsubscribed'/>", '¤', 146));
  }


  public void CC(string recipient)
  {
    this.SendXml(RvB.J<string, string, string>("<presence to='", this.E(recipient).j, "' type='subscribe'/>", 'ǣ', 469));
  }


  public void Ck(string recipient)
  {
    this.SendXml(RvB.J<string, string, string>("<presence to='", this.E(recipient).j, "' type='unsubscribe'/>", 'Ǎ', 507));
  }


  public void CV(Raw xmppBuddy)
  {
    // Writes one roster item. The buddy's x field is split on commas by StringTokenizer into group
    // elements. With EscapeNameAndGroup (state.pl) on, groups, name and nickname are escaped. The
    // name and nickname attributes appear only when their aR.h is positive.
    Riw groupsXML = new Riw();

    if (aR.h<string>(xmppBuddy.x, 'ˉ', 'ʬ') > 0)
    {
      Asn1Codec.StringTokenizer groups = new Asn1Codec.StringTokenizer(xmppBuddy.x, ",");

      while (groups.HasMoreTokens())
      {
        string group = groups.NextToken();
        if (this.state.pl)
        {
          group = this.EscapeXml(group);
        }

        groupsXML.Fz(RvB.J<string, string, string>("<group>", group, "</group>", 'ŏ', 377));
      } // while
    } // if  xmppBuddy has groups

    string request = 
        string.Concat(new string[] { "<iq from='", this.C(), 
                                     "' type='set' id='", this.NextIqId(), 
                                     "'><query xmlns='jabber:iq:roster'><item jid='", 
                                     xmppBuddy.igs.j, 
                                     "'", 
                                     aR.h<string>(xmppBuddy.A, 'ʂ', '˧') > 0 ? 
                                       RvB.J<string, string, string>(" name='", 
                                                                      this.state.pl ? 
                                                                        this.EscapeXml(xmppBuddy.A) : 
                                                                        xmppBuddy.A, 
                                                                      "'", 
                                                                      'λ', 
                                                                      909) : 
                                       "", 
                                     aR.h<string>(xmppBuddy.l, 'ŋ', 'Į') > 0 ? 
                                       RvB.J<string, string, string>(" nickname='", 
                                                                      this.state.pl ? 
                                                                        this.EscapeXml(xmppBuddy.l) : 
                                                                        xmppBuddy.l, 
                                                                      "'", 
                                                                      'Ϗ', 
                                                                      1017) : 
                                       "", 
                                     ">",
                                     groupsXML.B(), 
                                     "</item></query></iq>"  });

    this.SendAndWaitResult(request);
  }


  private Raw FindBuddy(Rap user)
  {
    // Linear search that compares each entry with user through EwT.t. jN creates placeholder
    // entries for empty slots as it scans.
    for (int i = 0; i < this.Kn(); ++i)
    {
      if (EwT.t<object, object>(this.jN(i), user, 397, 432))
      {
        return this.jN(i);
      } // if
    } // for

    return null;
  }


  public void B(string user, string name, string groups)
  {
    // Adds groups to a roster item, creating an item with name when user is not found. Existing
    // groups come first and duplicates are dropped, so current "Friends,Work" plus "Work,Family"
    // gives "Friends,Work,Family". name is applied only to a new item, and a new item is not added
    // to the local list here.
    Rap contact = this.E(user);
    Raw xmppBuddy = this.FindBuddy(contact);
    if (xmppBuddy == null)
    {
      xmppBuddy = new Raw(this);
      xmppBuddy.igs = contact;
      xmppBuddy.A = name;
    }

    string[] groupList = TextByteUtil.Bv(xmppBuddy.N(), ",");
    string[] newGroupList = TextByteUtil.Bv(groups, ",");
    ObjectVector mergedGroupList = new ObjectVector();

    for (int i = 0; i < groupList.Length; ++i)
    {
      if (ListIndexOfProxy.w<object, ArrayList>(mergedGroupList, groupList[i], 645, 'ˋ') < 0)
      {
        ListAddProxy.R<object, ArrayList>(mergedGroupList, groupList[i], 922, 1017);
      }
    } // for

    for (int i = 0; i < newGroupList.Length; ++i)
    {
      if (ListIndexOfProxy.w<object, ArrayList>(mergedGroupList, newGroupList[i], 480, 'Ʈ') < 0)
      {
        ListAddProxy.R<object, ArrayList>(mergedGroupList, newGroupList[i], 86, 53);
      }
    } // for

    xmppBuddy.x = 
        TextByteUtil.Bz((string[]) mergedGroupList.ToArray(typeof(string)), ",");
    this.CV(xmppBuddy);
  }


  public void L(string user, string name, string groups)
  {
    // Without a matching buddy nothing is sent. With empty groups the whole item is removed from
    // the roster; otherwise each listed group is taken out of the buddy's groups and the item is
    // written back through CV.
    Rap contact = this.E(user);
    Raw xmppBuddy = this.FindBuddy(contact);
    if (xmppBuddy == null)
    {
      return;
    }

    if (groups == null || aR.h<string>(groups, 'ϥ', '\u0380') == 0)
    {
      string request = 
          EkR.f(new string[] { "<iq from ='", this.C(), 
                               "' type='set' id='", this.NextIqId(), 
                               "'><query xmlns='jabber:iq:roster'><item jid='", 
                               contact.j, 
                               "' subscription='remove'/></query></iq>"  }, 
                'κ', 
                924);

      this.SendAndWaitResult(request);
    }
    else
    {
      string[] groupList = TextByteUtil.Bv(xmppBuddy.N(), ",");
      string[] removedGroupList = TextByteUtil.Bv(groups, ",");
      ObjectVector mergedGroupList = new ObjectVector();

      for (int i = 0; i < groupList.Length; ++i)
      {
        if (ListIndexOfProxy.w<object, ArrayList>(mergedGroupList, groupList[i], 35, 'm') < 0)
        {
          ListAddProxy.R<object, ArrayList>(mergedGroupList, groupList[i], 22, 117);
        }
      } // for

      for (int i = 0; i < removedGroupList.Length; ++i)
      {
        nZi.K<ArrayList, object>(mergedGroupList, removedGroupList[i], 471, 468);
      } // for

      xmppBuddy.x = 
          TextByteUtil.Bz((string[]) mergedGroupList.ToArray(typeof(string)), ",");
      this.CV(xmppBuddy);
    }
  }


  public void Co(string password)
  {
    // Changes the account password through the register namespace with the current user name,
    // placing password in the request as given.
    string request = 
        EkR.f(new string[] { "<iq from='", this.C(), 
                             "' type='set' id='", this.NextIqId(), 
                             "'><query xmlns='jabber:iq:register'><username>", 
                             this.state.r.M, 
                             "</username><password>", 
                             password, 
                             "</password></query></iq>"  }, 
              'ƴ', 
              402);
    this.SendAndWaitResult(request);
  }


  public void S(int status, string status_message)
  {
    // Stores both values even while mI() is false, so they are used at the next login when Q(true)
    // calls this method again.
    this.vA = status;
    this.state.I = status_message;
    if (this.mI())
    {
      this.SendPresence();
    }
  }


  public void Ct(string recipient)
  {
    // Asks the server for the current presence of recipient.
    this.SendXml(
        RvB.J<string, string, string>("<presence type='probe' to='", this.E(recipient).t, "'/>", '\u0083', 181));
  }


  public void CR(string buddy)
  {
    // Offers a file. The data source is WQ when its aR.h is positive; otherwise sendStream must be
    // set, or 610 is raised. Two fresh iq ids become the offer's iq id (f) and the SI session id
    // (l). The f event may rename or reject the file; a rejection or an empty name ends the
    // session, and an empty name also raises 611.
    bool hasSource;
    if (this.WQ == null || aR.h<string>(this.WQ, 'ɛ', 'Ⱦ') <= 0)
    {
      hasSource = this.sendStream != null;
    }
    else
    {
      hasSource = true;
    }

    if (!hasSource)
    {
      throw new CodedException(610, "LocalFile and SendStream cannot both empty.");
    }

    string to = RvB.J<string, string, string>(" to='", this.E(buddy).t, "'", 'ʥ', 659);
    string from = RvB.J<string, string, string>(" from='", this.C(), "'", 'ǎ', 504);

    Raj sessionData = new Raj(0);
    sessionData.f = this.NextIqId();
    sessionData.l = this.NextIqId();

    try
    {
      sessionData.H(this.WQ, this.sendStream, this.WG);
    }
    catch (IOException ex)
    {
      sessionData.v(closeStreamsAfterTransfer);
      throw new CodedException(611, 
                    TwoPartConcatProxy.B<string, string>("Cannot send file: ", 
                                          EYR.T<Exception>(ex, 879, '̏'), 
                                          '̐', 
                                          xi));
    } // catch

    // accept and fileName are one-element arrays, so the event handler can change them in place.
    bool[] accept = new bool[] { true };
    string[] fileName = new string[] { sessionData.transferFileName };
    this.f(sessionData.igq,
           sessionData.l, 
           buddy, 
           fileName, 
           sessionData.E, 
           sessionData.q, 
           accept);
    sessionData.transferFileName = fileName[0];

    if (!(accept[0] && sessionData.transferFileName != null && aR.h<string>(sessionData.transferFileName, '÷', '\u0092') > 0))
    {
      this.EndTransfer(sessionData, null, false, false);

      if (!(sessionData.transferFileName != null && aR.h<string>(sessionData.transferFileName, '\u038B', 'Ϯ') > 0))
      {
        throw new CodedException(611, "Cannot send file: filename cannot be empty.");
      }
    }
    else
    {
      string file = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";

      // The name is escaped, date is added only when present, and size is written from session.q.
      file = kwo170n.FL.t<string, string, string, string>(file, " name='", this.EscapeXml(sessionData.transferFileName), "'", 871, '̳');
      if (!(sessionData.E == null || aR.h<string>(sessionData.E, 'Ļ', 'Ş') <= 0))
      {
        file = kwo170n.FL.t<string, string, string, string>(file, " date='", sessionData.E, "'", 111, ';');
      }

      file = SystemCertificateStore.B(new object[] { file, " size='", sessionData.q, "'/>" }, 'Ώ', 939);
      string request = 
          EkR.f(new string[] { "<iq type='set' id='", sessionData.f, "'", 
                               to, 
                               from, 
                               "><si xmlns='http://jabber.org/protocol/si' id='", 
                               sessionData.l, "' profile='http://jabber.org/protocol/si/profile/file-transfer'>", 
                               file, 
                               "<feature xmlns='http://jabber.org/protocol/feature-neg'>" 
                             + "<x xmlns='jabber:x:data' type='form'>" 
                             + "<field var='stream-method' type='list-single'>" 
                             + "<option><value>http://jabber.org/protocol/ibb</value></option>" 
                             + "</field>" 
                             + "</x>" 
                             + "</feature>" 
                             + "</si>" 
                             + "</iq>"  }, 
                't', 
                82);

      // The session is listed only after the offer was sent. ProcessStreamInitiation later finds
      // it by the iq id in f with direction 0.
      try
      {
        this.SendXml(request);

        lock (base.A)
        {
          this.transferSessions.Add(sessionData);
        }
      }
      catch (CodedException ex)
      {
        this.EndTransfer(sessionData, null, false, false);
        throw ex;
      }
    } // else
  }


  public void i(StreamWrapperBase stream, string tag)
  {
    // Assigning a stream clears WQ so that CR reads from the stream; passing null leaves WQ as it
    // is.
    this.sendStream = stream;
    this.WG = tag;

    if (this.sendStream != null)
    {
      this.WQ = "";
    }
  }


  public void Cp(StreamWrapperBase stream)
  {
    // Stream handed to session.K when an IBB open arrives in ProcessIbb.
    this.state.pY = stream;
  }


  public override void bx()
  {
    // Transfers are abandoned before the base class handles bx.
    this.AbortTransfers();

    base.bx();
  }


  private void AbortTransfers()
  {
    // Each session is handed to its own v method, and the list is then passed to RXH.a. The
    // end-of-transfer event v of this class is not fired here.
    for (int i = 0; i < this.transferSessions.v(); ++i)
    {
      ((Raj) this.transferSessions.r(i)).v(closeStreamsAfterTransfer);
    }

    RXH.a<ArrayList>(this.transferSessions, 527, 627);
  }


  private void ExpectResponse(string[] tags, string[] namespaces)
  {
    // Must run before the request is written, so a reply processed during the send already finds
    // awaitingResponse set.
    this.expectedTags = tags;
    this.expectedNamespaces = namespaces;

    this.awaitingResponse = true;

    this.O();
  }


  private void CheckIqError()
  {
    // Raises the stanza error of the current stanza when the root is an iq of type "error"; other
    // stanzas pass through.
    this.state.p.XX("/");
    if (this.IsElement("iq"))
    {
      string type = this.state.p.Dy("type");

      if (!TextByteUtil.Be(type, "result") && TextByteUtil.Be(type, "error"))
      {
        this.ThrowStanzaError();
      }
    }
  }


  private string NextIqId()
  {
    // The counter is incremented first, so the first id of a stream is formed from 1. The id is
    // recorded in WL, which CQ compares against when a caller waits for a plain result.
    this.iqIdCounter += 1;

    string id = TextByteUtil.Hi(TextByteUtil.K(8, TextByteUtil.HH(this.iqIdCounter)));
    this.WL = id;

    return id;
  }


  private string NextMessageId()
  {
    // Uses the separate counter vM but also writes WL, like NextIqId.
    this.vM += 1;

    string id = TextByteUtil.Hi(TextByteUtil.K(8, TextByteUtil.HH(this.vM)));
    this.WL = id;

    return id;
  }


  private void SendAndWait(string xmlData, string xmlTag, string xmlNamespace, bool allowDisconnect)
  {
    this.SendAndWait(xmlData, 
                     new string[] { xmlTag }, 
                     new string[] { xmlNamespace }, 
                     allowDisconnect);
  }


  private void SendAndWait(string xmlData, 
                           string[] messages, 
                           string[] namespaces, 
                           bool allowDisconnect)
  {
    // Blocking request: ExpectResponse, SendXml and the tK loop run inside the base.A region, and
    // the loop ends when CQ marks a matching stanza or mI() turns false. After a disconnect
    // (unless waiting for a stream error), the last stanza decides the outcome. A stream:error
    // goes through HandleStreamError and an iq error throws from CheckIqError; otherwise
    // allowDisconnect chooses between ResetSession and code 601.
    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 862, 873);
    try
    {
      this.ExpectResponse(messages, namespaces);

      this.SendXml(xmlData);

      while (this.awaitingResponse && this.mI())
      {
        this.tK();
      }
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 185, 'Í');
    }

    // messages and namespaces are compared by reference, so only the StreamErrorTags and
    // StreamErrorNamespaces instances skip this block, not an equal array.
    if (!(this.mI() || 
          messages == RaH.StreamErrorTags || 
          namespaces == RaH.StreamErrorNamespaces))
    {
      this.state.p.XX("/");
      if (this.IsElement("stream:error"))
      {
        this.HandleStreamError(true);
      }
      else
      {
        this.CheckIqError();
      }

      if (allowDisconnect)
      {
        this.ResetSession();
      }
      else
      {
        throw new CodedException(601, "Server disconnected.");
      }
    }

    base.j = 0;
  }


  private void SendAndWaitResult(string xmlData)
  {
    // Waits for an iq carrying the last generated id with type result, or for any non-iq stanza,
    // as CQ's fallback match decides.
    this.SendAndWait(xmlData, RaH.NoResponses, RaH.NoResponses, false);
  }


  private void SendXml(string xmlData)
  {
    // Every outgoing stanza passes here. Data is written only while mI() holds and is dropped
    // otherwise after the hU pass. Written data is logged with direction 0, base.b is cleared, and
    // state.n compresses it when compression is active.
    this.B();

    object sync = base.A;
    kwo170n.Yd.w<object>(sync, 868, 851);
    try
    {
      try
      {
        this.sendValidator.hU(xmlData);
      }
      finally
      {
        this.sendValidator.Fe();
      }

      if (this.mI())
      {
        this.YW(0, xmlData);
        base.b = "";

        if (this.state.n != null)
        {
          this.FU(this.state.n.O(gfz.S(xmlData)));
        }
        else
        {
          this.FU(gfz.S(xmlData));
        }
      }
    }
    finally
    {
      MonitorExitProxy.e<object>(sync, 444, 'ǈ');
    }
  }


  private void SendPresence()
  {
    // vA indexes PresenceShowValues, so 0 sends "offline" as the show value. The status element
    // carries state.I.
    this.SendXml(EkR.f(new string[] { "<presence><show>", 
                                      RaH.PresenceShowValues[this.vA], 
                                      "</show><status>", 
                                      this.state.I, 
                                      "</status></presence>" }, 
                       '\u001A', 
                       60));
  }


  private void HandleStreamError(bool closeConnection)
  {
    // Builds code R (600) from the stream error. The first child's name is the message, and a
    // str:text child appends its text, so a first child conflict with text "Replaced" gives
    // "conflict: Replaced". The error goes to dl and then B(gga), and closeConnection adds a call
    // to B().
    int errorCode = R;
    string errorMessage = "XMPP protocol error.";

    this.state.p.XX("/");
    if (this.state.p.bJ().v() > 0)
    {
      this.state.p.XX("[1]");
      errorMessage = this.state.p.pw();
      this.state.p.XX("..");
    }

    if (this.state.p.Xy("str:text"))
    {
      this.state.p.XX("str:text");
      errorMessage = 
          TwoPartConcatProxy.B<string, string>(aR.h<string>(errorMessage, 'ͱ', '̔') > 0 ? 
                                  TwoPartConcatProxy.B<string, string>(errorMessage, ": ", 'n', 126) : "", 
                                this.state.p.UE(), 
                                '˹', 
                                745);
      this.state.p.XX("..");
    }

    this.dl(new CodedException(errorCode, errorMessage));
    this.B(gga);

    if (closeConnection)
    {
      this.B();
    }
  }


  private void ThrowStanzaError()
  {
    this.ProcessStanzaError(true);
  }


  private void ProcessStanzaError(bool throwError)
  {
    // Builds "XMPP protocol error" plus " (code)" when the error has a code attribute, or plus the
    // J() of the only child for type cancel. It then adds ": text" or a final period. Example:
    // code 404 with text "Not found" gives "XMPP protocol error (404): Not found". A
    // CodedException while reading becomes code 603, and throwError chooses between throwing and
    // handing the error to B.
    string errorMessage = "XMPP protocol error";
    CodedException error = null;
    try
    {
      this.state.p.XX("error");
      string code = this.state.p.Dy("code");
      string type = this.state.p.Dy("type");

      if (aR.h<string>(code, 'Ė', 'ų') > 0)
      {
        errorMessage = 
            kwo170n.FL.t<string, string, string, string>(errorMessage, " (", code, ")", 540, 'Ɉ');
      }
      else if (StringEqualsProxy.Q<string, string>(type, "cancel", 549, 543) && this.state.p.pX() == 1)
      {
        RaF condition = (RaF) this.state.p.bJ().r(0);

        // append error condition
        errorMessage = 
            kwo170n.FL.t<string, string, string, string>(errorMessage, " (", condition.J(), ")", 477, 'Ɖ');
      }

      if (this.state.p.Xy("text"))
      {
        this.state.p.XX("text");
      }

      // append server-provided message
      string text = this.state.p.UE();
      if (aR.h<string>(text, 'ϓ', 'ζ') > 0)
      {
        errorMessage = 
            RvB.J<string, string, string>(errorMessage, ": ", text, 'θ', 910);
      }
      else
      {
        errorMessage = 
            TwoPartConcatProxy.B<string, string>(errorMessage, ".", 'ƫ', 443);
      }

      error = new CodedException(R, errorMessage);
    }
    catch (CodedException ex) 
    { 
      errorMessage = 
          TwoPartConcatProxy.B<string, string>("XML data is invalid: ", CodedException.P(ex), '̴', 804);
      error = new CodedException(ex, 603, errorMessage);
    }

    if (throwError)
    {
      throw error;
    }

    this.B(error);
  }


  private void ProcessStreamFeatures()
  {
    // Features are read only for version 1.0 streams (vg at least 1, set by CM). SASL mechanisms
    // are added with a "SASL/" prefix while state.b is false; IQ auth adds both AuthIQ methods;
    // bind and session set state.o and state.x. starttls sets tlsAvailable when bZ() allows it,
    // and compression methods go to state.W. featuresReceived is set in every case so KI can
    // return.
    if (this.vg >= 1)
    {
      for (int i = 1; i <= this.state.p.bJ().v(); ++i)
      {
        this.state.p.XX(StringConcatProxy.K<object, object, object>("[", i, "]", '[', 11));

        // SASL authentication
        if (this.IsElement("mechanisms", SaslNamespace))
        {
          for (int j = 1; j <= this.state.p.bJ().v() && !this.state.b; ++j)
          {
            this.state.p.XX(StringConcatProxy.K<object, object, object>("mechanism[", j, "]", 'Ƙ', 456));

            ListAddProxy.R<object, ArrayList>(
                this.serverAuthMethods, 
                TwoPartConcatProxy.B<string, string>("SASL/", this.state.p.UE(), 'ǁ', 465), 
                323, 
                288);

            this.state.p.XX("..");
          }
        }
        // IQ authentication
        else if (this.IsElement("auth", AuthNamespace))
        {
          ListAddProxy.R<object, ArrayList>(this.serverAuthMethods, AuthIqPlaintext, 171, 200);

          ListAddProxy.R<object, ArrayList>(this.serverAuthMethods, AuthIqDigest, 560, 595);
        }
        // Bind
        else if (this.IsElement("bind", BindNamespace))
        {
          this.state.o = true;
        }
        // Session
        else if (this.IsElement("session", SessionNamespace))
        {
          this.state.x = true;
        }
        // StartTLS
        else if (this.IsElement("starttls", TlsNamespace))
        {
          // A server that marks starttls as required ends the login with 605 when bZ() is false or
          // br() is 3.
          if (this.state.p.Xy("required"))
          {
            if (!this.bZ())
            {
              throw new CodedException(605, "TLS required but component is operating in plaintext mode.");
            }

            if (this.br() == 3)
            {
              throw new CodedException(605, "TLS required but SSL has been disabled.");
            }
          }

          if (this.bZ())
          {
            this.tlsAvailable = true;
          }
        }
        // Compression
        else if (this.IsElement("compression", CompressFeatureNamespace))
        {
          for (int j = 1; j <= this.state.p.bJ().v(); ++j)
          {
            this.state.p.XX(StringConcatProxy.K<object, object, object>("method[", j, "]", '́', 785));

            ListAddProxy.R<object, ArrayList>(this.state.W, this.state.p.UE(), 97, 2);

            this.state.p.XX("..");
          }
        }

        this.state.p.XX("..");
      }
    }

    this.featuresReceived = true;
  }


  private bool IsElement(string xmlTag)
  {
    return this.IsElement(xmlTag, "");
  }


  private bool IsElement(string xmlTag, string xmlNamespace)
  {
    // An empty namespace (aR.h not positive) matches any namespace. The tag is compared with pw()
    // through string.Equals, which is ordinal and case-sensitive.
    if (aR.h<string>(xmlNamespace, '͙', '̼') <= 0 || 
        StringEqualsProxy.Q<string, string>(this.state.p.pi(), xmlNamespace, 633, 579))
    {
      return this.state.p.pw().Equals(xmlTag);
    }

    return false;
  }


  private bool IsNamespace(string xmlNamespace)
  {
    return StringEqualsProxy.Q<string, string>(this.state.p.pi(), xmlNamespace, 596, 622);
  }


  private void StartTls()
  {
    // Waits for proceed and calls mb(). It then resets and opens a new stream, whose features
    // replace the earlier ones.
    this.SendAndWait("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", 
                     "proceed", 
                     TlsNamespace, 
                     false);

    this.YW(2, "Starting TLS negotiation.");
    this.mb();
    this.YW(2, "TLS negotiation succeeded. Reopening XML streams.");

    this.ResetSession();
    this.KI();
  }


  internal override void bn()
  {
    this.hi = 3;
  }


  private void ProcessPresence()
  {
    // Handles one presence. Errors go to ProcessStanzaError without throwing. Subscribe requests
    // ask the sink through Z and are answered with Cl or Cj. Everything else becomes a status
    // index and text for the C event.
    string from = this.state.p.Dy("from");
    string type = this.state.p.Dy("type");

    if (TextByteUtil.Be(type, "error"))
    {
      this.ProcessStanzaError(false);
    }
    else if (TextByteUtil.Be(type, "subscribe") && this.sendSubscriptionResponse)
    {
      // accept starts false, so without an event sink every subscribe request is declined through
      // Cj.
      bool[] accept = new bool[1];

      this.Z(from, accept);

      if (accept[0])
      {
        this.Cl(from);
      }
      else
      {
        this.Cj(from);
      }
    }
    else
    {
      // An empty type (aR.h not positive) counts as index 1 and any other type as 0, and a show
      // value then overrides it. Type unavailable with no children gives 0 and "Offline."; show
      // "away" without a status gives 2 and "Away.".
      int receivedStatus = aR.h<string>(type, 'ϻ', 'Ξ') <= 0 ? 1 : 0;
      string status = "";

      int count = this.state.p.bJ().v();
      for (int i = 1; i <= count; i++)
      {
        this.state.p.XX(StringConcatProxy.K<object, object, object>("[", i, "]", 'ǆ', 406));
        string name = this.state.p.pw();

        if (TextByteUtil.Be(name, "show"))
        {
          string show = this.state.p.UE();
          for (int j = 0; j < RaH.PresenceShowValues.Length; j++)
          {
            if (TextByteUtil.Be(show, RaH.PresenceShowValues[j]))
            {
              receivedStatus = j;

              // A show value supplies default text only if no status text was read yet. A status
              // element therefore wins when it comes first, and also when it comes later, because
              // it overwrites.
              if (aR.h<string>(status, '˾', 'ʛ') == 0)
              {
                status = RaH.PresenceStatusTexts[j];
              }
            }
          } // for
        }
        else if (TextByteUtil.Be(name, "status"))
        {
          status = this.state.p.UE();
        }

        this.state.p.XX("..");
      } // for

      if (aR.h<string>(status, 'Ÿ', 'ĝ') == 0)
      {
        status = RaH.PresenceStatusTexts[receivedStatus];
      }

      this.C(from, receivedStatus, status);
    } // else
  }


  private void ProcessMessage()
  {
    // Handles one message stanza, counting unknown or missing types as normal (0). Error messages
    // fire YI with their code and are delivered as messages only when that code is listed in
    // FireAsMessage.
    string from = this.state.p.Dy("from");
    string to = this.state.p.Dy("to");
    string id = this.state.p.Dy("id");
    string type = this.state.p.Dy("type");

    int messageTypeIndex = 0;
    for (int i = 0; i < RaH.MessageTypeNames.Length; ++i)
    {
      if (TextByteUtil.Be(type, RaH.MessageTypeNames[i]))
      {
        messageTypeIndex = i;
        break;
      }
    }

    string errorCodes = "";
    if (messageTypeIndex == vt)  // error
    {
      this.state.p.XX("error");

      int code = ComponentCore.V;
      try
      {
        // A FormatException leaves the code at ComponentCore.V.
        code = aR.h<string>(this.state.p.Dy("code"), '\u0379', '̟');
      }
      catch (FormatException)
      {
      }

      this.YI(code, this.state.p.pO());

      // Wrapping the code in commas means it matches only whole entries of Wr, which the
      // FireAsMessage setter wraps the same way.
      errorCodes = StringConcatProxy.K<object, object, object>(",", code, ",", 'Φ', 1014);
    }

    // Non-error messages always pass. An error passes only when errorCodes is non-empty and is
    // found in Wr.
    if (!(messageTypeIndex == vt && 
          (aR.h<string>(errorCodes, 'Ϻ', 'Ο') <= 0 || 
           MelmeTro.OdataOps.DeleteTable.t<string, string>(this.Wr, errorCodes, 129, 203) < 0)))
    {
      string subject = "";
      string thread = "";
      string body = "";
      string html = "";
      Riw rawMessage = new Riw();

      int count = this.state.p.bJ().v();
      for (int i = 1; i <= count; i++)
      {
        this.state.p.XX(StringConcatProxy.K<object, object, object>("/message/[", i, "]", 'ʳ', 739));

        string name = this.state.p.pw();
        if (TextByteUtil.Be(name, "body"))
        {
          body = this.state.p.UE();
        }
        else if (TextByteUtil.Be(name, "thread"))
        {
          thread = this.state.p.UE();
        }
        else if (TextByteUtil.Be(name, "html"))
        {
          html = this.state.p.pg();
        }
        else if (TextByteUtil.Be(name, "subject"))
        {
          subject = this.state.p.UE();
        }
        else if (this.state.pd && this.IsElement("received", ReceiptsNamespace))
        {
          // Receipts are handled only with EnableMessageDeliveryReceipts (state.pd). A received
          // element stores its id in WN. A request is answered at once with a received element
          // sent back to the sender, echoing the incoming message id.
          this.WN = this.state.p.Dy("id");
        }
        else if (this.state.pd && this.IsElement("request", ReceiptsNamespace))
        {
          // Respond that we received the message.
          this.SendXml(
              EkR.f(new string[] { "<message from='", to, 
                                   "' to='", 
                                   from, 
                                   "' id='XMPPMessage", 
                                   this.NextMessageId(), 
                                   "'><received xmlns='urn:xmpp:receipts' id='", 
                                   id, 
                                   "'/></message>"  }, 
                    'n', 
                    72));
        }
        else if (this.IsElement("delay", DelayNamespace))
        {
          this.state.Q = this.state.p.Dy("stamp");
        }
        else
        {
          // Unrecognised children are collected as raw XML and passed to the event as its last
          // argument.
          rawMessage.Fz(this.state.p.pg());
        } // else

        this.state.p.XX("..");
      } // for

      object sync = base.A;
      kwo170n.Yd.w<object>(sync, 658, 677);
      try
      {
        // WD (MessageXML), WN and state.Q hold meaningful values only while the K event runs, and
        // they are cleared right after it inside the same base.A region.
        this.WD = base.b;

        this.K(id, 
               from, 
               messageTypeIndex, 
               subject, 
               thread, 
               body, 
               html, 
               rawMessage.B());

        this.WD = "";
        this.WN = "";
        this.state.Q = "";
      }
      finally
      {
        Monitor.Exit(sync);
      }
    } // if
  }


  private void ProcessIq()
  {
    // Handles one iq stanza. The sink may claim it as a system message through r(); otherwise an
    // error closes any transfer with this id and throws, and the first child selects the handler.
    string id = this.state.p.Dy("id");
    string type = this.state.p.Dy("type");
    string from = this.state.p.Dy("from");

    bool[] isSystemMessage = new bool[1];
    this.r(base.b, 
           id, 
           from, 
           type, 
           isSystemMessage);
    if (!isSystemMessage[0])
    {
      if (TextByteUtil.Be(type, "error"))
      {
        // Sessions in any direction (-1) are searched, and no IBB close is sent because the last
        // argument is false.
        this.CloseTransfer(this.FindSession(id, false, -1), 
                           from, false, false, false);
        this.ThrowStanzaError();
      }

      bool handled = false;
      try
      {
        if (this.state.p.bJ().v() > 0)
        {
          this.state.p.XX("[1]");

          if (this.IsElement("query", RosterNamespace))
          {
            this.ProcessRoster(type);
          }
          else if (this.IsElement("query", RegisterNamespace))
          {
            this.ParseRegistrationFields();
          }
          else if (this.IsElement("bind", BindNamespace))
          {
            this.state.p.XX("jid");
            this.T(this.state.p.UE(), "", "");
          }
          else if (this.IsElement("query", DiscoInfoNamespace))
          {
            this.ProcessDiscoInfo(id, type, from);
          }
          else if (this.IsElement("ping", PingNamespace))
          {
            handled = true;
            this.SendXml(
                EkR.f(new string[] { "<iq from='", this.C(), 
                                     "' to='", aR.h<string>(from, '\\', '9') > 0 ? from : this.g(), 
                                     "' id='", id, 
                                     "' type='result'/>" }, 
                      'ʙ', 
                      703));
          }
          else if (this.IsElement("si", SiNamespace))
          {
            handled = true;
            this.ProcessStreamInitiation(id, type, from);
          }
          else if (this.IsNamespace(IbbNamespace))
          {
            handled = true;
            this.ProcessIbb(id, from);
          }
        } // if
      }
      catch (Exception)
      {
        // A handler failure on a set request with an id is answered with a bare error iq, and the
        // stanza is then dropped.
        if (TextByteUtil.Be(type, "set") && aR.h<string>(id, 'Ŷ', 'ē') > 0)
        {
          this.SendXml(
              EkR.f(new string[] { "<iq from='", this.C(), 
                                   "' to='", this.g(), 
                                   "' id='", id, 
                                   "' type='error'/>"  }, 
                    'ǭ', 459));
        }

        return;
      }

      // An unhandled result counts as the acknowledgement of an IBB step, so the session whose f
      // holds this id (direction 0) sends its next block. An unhandled set with an id gets an
      // empty result.
      if (TextByteUtil.Be(type, "result"))
      {
        if (!handled)
        {
          Raj session = this.FindSession(id, false, 0);
          if (session != null)
          {
            this.SendNextBlock(session, from);
          }
        }
      }
      else if (!handled && TextByteUtil.Be(type, "set") && aR.h<string>(id, '®', 'Ë') > 0)
      {
        this.SendXml(
            string.Concat(new string[] { "<iq from='", this.C(), 
                                         "' to='", this.g(), 
                                         "' id='", id, 
                                         "' type='result'/>"  }));
      }
    }
  }


  private void SendNextBlock(Raj session, string messageID)
  {
    // Write out file data.
    byte[] buffer = new byte[this.vb];
    // Sends one IBB data block of up to vb bytes read by session.J. A positive count fires the
    // progress event, which can cancel; otherwise the block is sent under a new iq id stored in f,
    // so the next result finds the session. With vb 4096 and a 10000-byte source, blocks of 4096,
    // 4096 and 1808 go out, and the fourth result reads 0 and ends the transfer as successful.
    try
    {
      int numberOfBytes = session.J(buffer);

      if (numberOfBytes > 0)
      {
        bool[] cancel = new bool[1];

        this.Q(session.igq, 
               session.l, 
               session.transferFileName, 
               session.t,
               session.v(), 
               ComponentCore.gfr, 
               cancel);

        if (cancel[0])
        {
          this.EndTransfer(session, messageID, false, true);
          return;
        }

        session.f = this.NextIqId();
        string data = 
            SystemCertificateStore.B(new object[] { "<iq from='", this.C(), 
                                 "' to='", aR.h<string>(messageID, '\u0012', 'w') > 0 ? messageID : this.g(), 
                                 "' id='", session.f, 
                                 "' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='", session.l, 
                                 "' seq='", session.igp, 
                                 "'>", 
                                 TextByteUtil.Hi(TextByteUtil.r(buffer, 0, numberOfBytes, false)), 
                                 "</data></iq>" }, 
                  'Ϸ', 
                  979);
        // The seq value is embedded before the increment, so consecutive blocks carry consecutive
        // numbers.
        session.igp++;

        this.SendXml(data);
      }
      else
      {
        this.EndTransfer(session, messageID, true, true);
      }
    } // try
    catch (IOException ex)
    {
      // A read failure ends the transfer unsuccessfully and reports 611 through YI instead of
      // throwing into ProcessIq.
      this.EndTransfer(session, messageID, false, true);
      this.YI(611, 
              TwoPartConcatProxy.B<string, string>("Read file error: ", CodedException.P(ex), 'Ɓ', 401));
    }
  }


  private void ProcessIbb(string messageID, string from)
  {
    // Initialize from attribute.
    if (!(from != null && aR.h<string>(from, '̯', '͊') > 0))
    {
      from = this.g();
    }

    Raj session = this.FindSession(this.state.p.Dy("sid"), true, 1);
    if (session == null)
    {
      this.YI(612, 
              "XMPP file transfer protocol error: Unknown file transfer session.");
      this.SendIqError(messageID, from, "item-not-found");
      return;
    }

    if (this.IsElement("open"))
    {
      // session.K receives state.pp, state.pY and overwrite. If it refuses, the peer gets
      // not-acceptable, the session ends, and its code is reported through YI.
      try
      {
        session.K(this.state.pp, 
                  this.state.pY, 
                  this.overwrite);
      }
      catch (CodedException ex)
      {
        this.SendIqError(messageID, from, "not-acceptable");
        this.EndTransfer(session, from, false, false);
        this.YI(ex.T(), ex.B());
        return;
      }
    }
    else if (this.IsElement("data"))
    {
      // The progress event gets the data itself only when session.ign is null, otherwise
      // ComponentCore.gfr. The position passed is session.t plus the new block length.
      byte[] data = TextByteUtil.P(this.state.p.UE());

      bool[] cancel = new bool[1];

      this.Q(session.igq, 
             session.l, 
             session.transferFileName, 
             session.t + data.Length,
             session.u(session.t + data.Length), 
             session.ign == null ? data : ComponentCore.gfr, 
             cancel);
      if (cancel[0])
      {
        this.SendIqError(messageID, from, "not-acceptable");
        this.EndTransfer(session, from, false, false);
        return;
      }

      try
      {
        session.Q(data);
      }
      catch (IOException ex)
      {
        this.SendIqError(messageID, from, "not-acceptable");
        this.EndTransfer(session, from, false, false);
        this.YI(611, 
                TwoPartConcatProxy.B<string, string>("Write file error: ", CodedException.P(ex), 'ē', 259));
        return;
      }
    }
    else if (this.IsElement("close"))
    {
      this.EndTransfer(session, from, true, true);
    }

    this.SendXml(
        string.Concat(new string[] { "<iq from='", this.C(), 
                                     "' to='", from, 
                                     "' id='", messageID, 
                                     "' type='result'/>"  }));
  }


  private void EndTransfer(Raj session, 
                           string messageID, 
                           bool result, 
                           bool checkError)
  {
    // Shorthand for CloseTransfer with the IBB close enabled.
    this.CloseTransfer(session, messageID, result, checkError, true);
  }


  private void CloseTransfer(Raj session, 
                             string messageID, 
                             bool result, 
                             bool checkError, 
                             bool sendIBBClose)
  {
    // Ends a session. If an IBB open was sent (igr), the flag is cleared and a close goes out
    // under a new id, with send errors ignored. session.i is then called; an IOException marks the
    // transfer failed and is rethrown only when checkError is set. The finally block always fires
    // the v event, reporting success only when result holds and session.t has reached session.q,
    // and removes the session from transferSessions.
    if (session != null)
    {
      try
      {
        if (session.igr)
        {
          session.igr = false;
          session.f = this.NextIqId();

          if (sendIBBClose)
          {
            this.SendXml(
                EkR.f(new string[] { "<iq from='", this.C(), 
                                     "' to='", aR.h<string>(messageID, 'ɖ', 'ȳ') > 0 ? messageID : this.g(), 
                                     "' id='", session.f, 
                                     "' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='", session.l, 
                                     "'/></iq>" }, 
                      'd', 
                      66));
          }
        }
      }
      catch (CodedException)
      {
      }

      try
      {
        try
        {
          session.i(closeStreamsAfterTransfer);
        }
        catch (IOException ex)
        {
          result = false;
          if (checkError)
          {
            throw new CodedException(ex);
          }
        } // catch
      }
      finally
      {
        this.v(session.igq, 
               session.l,
               session.transferFileName, 
               result && session.t >= session.q);

        object sync = base.A;
        kwo170n.Yd.w<object>(sync, 309, 258);
        try
        {
          if (RXu.K<ArrayList, object>(this.transferSessions, session, '˖', 736))
          {
            this.transferSessions.jx(session);
          } // if
        }
        finally
        {
          Monitor.Exit(sync);
        }
      }
    } // if
  }


  private Raj FindSession(string id, bool bySessionId, int direction)
  {
    // bySessionId chooses between the SI session id (l) and the current iq id (f), and direction
    // -1 accepts either direction. The first match wins.
    for (int i = 0; i < this.transferSessions.v(); ++i)
    {
      Raj session = (Raj) this.transferSessions.r(i);

      if (!bySessionId && 
          StringEqualsProxy.Q<string, string>(session.f, id, 473, 483) && 
          (direction == -1 || session.igq == direction))
      {
        return session;
      }

      if (bySessionId && 
          StringEqualsProxy.Q<string, string>(session.l, id, 818, 776) && 
          (direction == -1 || session.igq == direction))
      {
        return session;
      }
    } // for

    return null;
  }


  private void ProcessStreamInitiation(string id, string type, string from)
  {
    // Handles SI for file transfer. A set is an incoming offer: it needs a file element and an IBB
    // option, asks the sink through f, and is answered with a result selecting IBB or with an
    // error. A result is the peer's answer to an offer from CR; if IBB was chosen, an IBB open
    // with block-size vb is sent and igr records that a close is due later.
    if (!(from != null && aR.h<string>(from, 'Ģ', 'Ň') > 0))
    {
      from = this.g();
    }

    // Offer file transfer.
    if (TextByteUtil.Be(type, "set"))
    {
      Raj session = new Raj(1);
      session.l = this.state.p.Dy("id");
      if (!this.state.p.XC("/iq/si/file"))
      {
        this.SendIqError(id, from, "");
      }
      else
      {
        // The name offered by the peer is reduced to its last path component before the sink sees
        // it.
        session.transferFileName = RaH.FileNameOnly(this.state.p.Dy("name"));
        session.E = this.state.p.Dy("date");
        session.f = id;
        session.q = TextByteUtil.Ha(this.state.p.Dy("size"));
        if (!this.state.p.XC("/iq/si/feature/x/field"))
        {
          this.YI(611, "XMPP file transfer protocol error: Miss field element.");
          this.SendIqError(id, from, "");
        }
        else if (MelmeTro.OdataOps.DeleteTable.t<string, string>(this.state.p.pg(), IbbNamespace, 351, 277) < 0)
        {
          // The field's raw XML must contain the IBB namespace, otherwise the offer is answered
          // with service-unavailable.
          this.YI(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
          this.SendIqError(id, from, "service-unavailable");
        }
        else
        {
          string[] fileName = new string[] { session.transferFileName };
          bool[] accept = new bool[] { true };

          this.f(session.igq, 
                 session.l, 
                 from, 
                 fileName, 
                 session.E, 
                 session.q, 
                 accept);

          session.transferFileName = fileName[0];

          // A rejected offer or an emptied name is answered with not-acceptable, and an empty name
          // also throws 611.
          if (!(accept[0] && session.transferFileName != null && aR.h<string>(session.transferFileName, 'Ǯ', 'Ƌ') > 0))
          {
            this.SendIqError(id, from, "not-acceptable");
            this.EndTransfer(session, from, false, false);
            if (!(session.transferFileName != null && aR.h<string>(session.transferFileName, '̵', '͐') > 0))
            {
              throw new CodedException(611, "Cannot send file: filename cannot be empty.");
            } // if
          } // if
          else
          {
            string response = 
                EkR.f(new string[] { "<iq type='result' id='", id, 
                                     "' to='", from, 
                                     "' from='", this.C(), 
                                     "'><si xmlns='http://jabber.org/protocol/si'>" 
                                   + "<feature xmlns='http://jabber.org/protocol/feature-neg'>" 
                                   + "<x xmlns='jabber:x:data' type='submit'>" 
                                   + "<field var='stream-method'><value>" 
                                   + "http://jabber.org/protocol/ibb" 
                                   + "</value></field></x></feature></si></iq>" }, 
                      'ʭ', 
                      651);

            this.SendXml(response);

            object sync = base.A;
            kwo170n.Yd.w<object>(sync, 501, 450);
            try
            {
              ListAddProxy.R<object, ArrayList>(this.transferSessions, session, 163, 192);
            }
            finally
            {
              MonitorExitProxy.e<object>(sync, 148, 'à');
            }
          } // else
        } // else
      } // else
    } // if
    else if (TextByteUtil.Be(type, "result"))
    {
      Raj session = this.FindSession(id, false, 0);
      if (session == null)
      {
        this.YI(612, 
                "XMPP file transfer protocol error: Unknown file transfer session.");
        this.SendIqError(id, from, "item-not-found");
      } // if
      else
      {
        if (this.state.p.XC("/iq/si/feature/x/field") && 
            MelmeTro.OdataOps.DeleteTable.t<string, string>(this.state.p.pg(), IbbNamespace, 360, 290) >= 0)
        {
          session.f = this.NextIqId();
          this.SendXml(
              string.Concat(new object[] { "<iq type='set' id='", session.f, 
                                           "' to='", from, 
                                           "' from='", this.C(), 
                                           "'><open xmlns='http://jabber.org/protocol/ibb' sid='", session.l, 
                                           "' block-size='", this.vb, 
                                           "'/></iq>" }));

          session.igr = true;
        }
        else
        {
          this.SendIqError(id, from, "service-unavailable");
          this.YI(611, "Unsupported file transfer protocol.");
          this.EndTransfer(session, from, false, true);
        }
      } // else
    } // if
  }


  private static string FileNameOnly(string name)
  {
    // Keeps only the text after the last '/', '\\' or ':' and maps "." and ".." to an empty
    // string, which the callers treat as a rejected name. Example: "C:\\docs\\a.txt" gives
    // "a.txt", and "dir/.." gives "".
    if (name == null)
    {
      return null;
    }

    int index = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
    string fileName = index >= 0 ? name.Substring(index + 1) : name;

    if (fileName == "." || fileName == "..")
    {
      return "";
    }

    return fileName;
  }


  private void SendIqError(string id, string user, string result)
  {
    string response = 
        EkR.f(new string[] { "<iq from='", this.C(), 
                             "' to='", user, 
                             "' id='", id, 
                             "' type='error'>"  }, 
              '˱', 
              727);

    // result names a stanza error condition. When its aR.h is not positive, a bare error iq
    // without a condition is sent.
    if (!(result == null || aR.h<string>(result, '\u009B', 'þ') <= 0))
    {
      response = TwoPartConcatProxy.B<string, string>(response, "<error type='cancel'><", '̕', 773);
      response = TwoPartConcatProxy.B<string, string>(response, result, 'ȧ', 567);
      response = response + " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
    }

    response = response + "</iq>";
    this.SendXml(response);
  }


  private void ProcessDiscoInfo(string id, string type, string to)
  {
    // Answers only get requests, listing the supported features, and adds the receipts feature
    // only when state.pd is on. Results and other types are ignored.
    if (TextByteUtil.Be(type, "get"))
    {
      string response = 
          EkR.f(new string[] { "<iq type='result' id='", id, 
                               "' to='", aR.h<string>(to, 'r', '\u0017') > 0 ? to : this.g(), 
                               "' from='", this.C(), 
                               "'><query xmlns='http://jabber.org/protocol/disco#info'>" 
                             + "<feature var='http://jabber.org/protocol/disco#info'/>" 
                             + "<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>" 
                             + "<feature var='http://jabber.org/protocol/ibb'/>" 
                             + "<feature var='urn:xmpp:jingle:1'/>" }, 
                '˥', 
                707);

      if (this.state.pd)
      {
        response = TwoPartConcatProxy.B<string, string>(response, "<feature var='urn:xmpp:receipts'/>", '̗', 775);
      }

      response = response + "</query></iq>";
      this.SendXml(response);
    }
  }


  private void ProcessRoster(string type)
  {
    // A result replaces the whole buddy list, while a set updates entries one by one. In both
    // cases uo() fires afterwards.
    int count = this.state.p.bJ().v();

    if (TextByteUtil.Be(type, "result"))
    {
      RXH.a<ArrayList>(this.buddies, 732, 672);
    }

    // Indexes here are 0-based; ParseRosterItem adds 1 for its 1-based path.
    for (int i = 0; i < count; i++)
    {
      Raw buddy = this.ParseRosterItem(i);

      if (TextByteUtil.Be(type, "result"))
      {
        ListAddProxy.R<object, ArrayList>(this.buddies, buddy, 469, 438);
      }
      else if (TextByteUtil.Be(type, "set"))
      {
        this.UpdateBuddy(buddy);
      }
    } // for

    this.uo();
  }


  private Raw ParseRosterItem(int n)
  {
    // Reads the n-th child as a roster item; a child that is not an item, or a grandchild that is
    // not a group, raises 603. The subscription index is found by matching against ify and stays
    // unchanged when nothing matches. Groups are joined with every later one preceded by ','.
    Raw xmppBuddy = new Raw(this);

    this.state.p.XX(StringConcatProxy.K<object, object, object>("[", n + 1, "]", 'ş', 271));

    if (!this.IsElement("item"))
    {
      throw new CodedException(603, 
                    RvB.J<string, string, string>("XML data is invalid: expected \"item\" tag but found \"", 
                                                   this.state.p.pw(), 
                                                   "\".", 
                                                   '̧', 785));
    }

    xmppBuddy.igs = this.E(this.state.p.Dy("jid"));
    xmppBuddy.A = this.state.p.Dy("name");
    xmppBuddy.e = this.state.p.Dy("ask");
    xmppBuddy.l = this.state.p.Dy("nickname");

    string subscription = this.state.p.Dy("subscription");
    for (int i = 0; i < RaH.ify.Length; i++)
    {
      if (TextByteUtil.Be(subscription, RaH.ify[i]))
      {
        xmppBuddy.f = i;
      }
    } // for

    int number_of_groups = this.state.p.bJ().v();
    for (int i = 1; i <= number_of_groups; i++)
    {
      this.state.p.XX(StringConcatProxy.K<object, object, object>("[", i, "]", '\u000C', 92));

      if (!this.IsElement("group"))
      {
        throw new CodedException(603, 
                      RvB.J<string, string, string>("XML data is invalid: expected \"group\" tag but found \"", 
                                                     this.state.p.pw(), 
                                                     "\".", 
                                                     'ˊ', 764));
      }

      xmppBuddy.x = 
          RvB.J<string, string, string>(xmppBuddy.x, 
                                         i > 1 ? "," : "", 
                                         this.state.p.UE(), 
                                         'ƾ', 
                                         392);
      this.state.p.XX("..");
    } // for

    this.state.p.XX("..");

    return xmppBuddy;
  }


  private void UpdateBuddy(Raw buddy)
  {
    // Finds the buddy's index, or Kn() when it is absent. A non-remove push appends a placeholder
    // if needed, stores the buddy there and fires CU. A remove push for a known buddy stores it
    // and fires CU while it is still at index i, then calls je(i).
    int i;
    for (i = 0; i < this.Kn(); i++)
    {
      if (EwT.t<object, object>(this.jN(i), buddy, 714, 759))
      {
        break;
      }
    }

    if (buddy.f != SubscriptionRemove)
    {
      // Add the buddy if it is not in the list yet, then update it.
      if (i == this.Kn())
      {
        ListAddProxy.R<object, ArrayList>(this.buddies, new Raw(this), 77, 46);
      }
      this.SetBuddy(i, buddy);
      this.CU(i);
    }
    else
    {
      // Remove buddy from the list.
      if (i != this.buddies.v())
      {
        this.SetBuddy(i, buddy);
        this.CU(i);
        this.buddies.je(i);
      }
    }
  }


  private string ComputeDigest()
  {
    // Concatenates the stream id from CM (state.C) with the password, so it gives the intended
    // value only after KI has received the header. The bytes then pass through TextByteUtil.K
    // twice and Hi.
    byte[] digest = TextByteUtil.HP(TwoPartConcatProxy.B<string, string>(this.state.C, this.state.s, 'ƻ', 427));

    digest = TextByteUtil.K(7, digest);

    digest = TextByteUtil.K(8, digest);

    return TextByteUtil.Hi(digest);
  }


  public override void Yk(byte[] data, bool checkError)
  {
    // When compression is active, incoming data passes through state.n.m before state.l parses it.
    // A CodedException is passed to dl rather than thrown.
    try
    {
      if (this.state.n != null)
      {
        data = this.state.n.m(data, 0, data.Length);
      }

      this.state.l.hU(gfz.K(data));
    }
    catch (CodedException ex)
    {
      this.dl(ex);
    } // catch
  }


  public void CM(string xml)
  {
    // Stream header callback: stores the stream id for ComputeDigest and sets state.e, which ends
    // the first half of KI's wait. A version of "1.0" sets vg so that stream features are
    // expected. Any other version registers the IQ methods and sets featuresReceived here, so KI
    // does not wait for features.
    this.YW(1, xml);

    // identify connection id
    this.state.C = this.state.l.Dy("id");

    // determine XML version
    string version = this.state.l.Dy("version");

    if (StringEqualsProxy.Q<string, string>(version, "1.0", 815, 789))
    {
      this.vg = 1;
    }
    else
    {
      // Forces JabberServer to use non-SASL authentication.
      // Add authentication methods.
      ListAddProxy.R<object, ArrayList>(this.serverAuthMethods, AuthIqPlaintext, 307, 336);

      ListAddProxy.R<object, ArrayList>(this.serverAuthMethods, AuthIqDigest, 265, 362);
      this.featuresReceived = true;
    }

    this.state.e = true;
  }


  public void Ch(string xml)
  {
    // The peer's closing tag is answered by closing this side through Kp.
    this.YW(1, xml);
    this.Kp();
  }


  public void CQ(string xml)
  {
    // Called for each complete stanza. It records the raw text in base.b, reparses it into
    // state.p, decides whether it answers the pending SendAndWait, dispatches by root name, and
    // clears the waiting state afterwards. Handler exceptions go to dl when the stanza was the
    // awaited reply, and to B otherwise.
    base.b = xml;

    this.YW(1, xml);

    this.state.p.J(xml, true);

    string messageName = this.state.p.pw();
    string parentName = this.state.p.pJ();
    string messageNamespace = this.state.p.pi();

    bool response = false;
    if (this.awaitingResponse)
    {
      if (!((this.expectedTags == null || this.expectedTags.Length <= 0) && 
            (this.expectedNamespaces == null || this.expectedNamespaces.Length <= 0)))
      {
        // The namespace at index i is checked first, and the tag at the same index decides.
        // Example: while waiting on DigestResponses, a challenge in the SASL namespace matches at
        // index 1.
        for (int i = 0; i < this.expectedNamespaces.Length && !response; i++)
        {
          if (TextByteUtil.Be(messageNamespace, this.expectedNamespaces[i]))
          {
            response = TextByteUtil.Be(messageName, this.expectedTags[i]);
          }
        }
      }
      else
      {
        this.state.p.XX("/");
        if (this.IsElement("iq"))
        {
          string iqId = this.state.p.Dy("id");
          string iqType = this.state.p.Dy("type");

          response = TextByteUtil.Be(iqId, this.WL) && TextByteUtil.Be(iqType, "result");
        }
        else
        {
          response = true;
        }
      }
    }

    try
    {
      if (TextByteUtil.Be(messageName, "stream:features"))
      {
        this.ProcessStreamFeatures();
      }
      else if (TextByteUtil.Be(messageName, "presence"))
      {
        this.ProcessPresence();
      }
      else if (TextByteUtil.Be(messageName, "message"))
      {
        this.ProcessMessage();
      }
      else if (TextByteUtil.Be(messageName, "iq"))
      {
        this.ProcessIq();
      }
      else if (TextByteUtil.Be(messageName, "stream:error") && !response)
      {
        // An expected stream:error is left to SendAndWait, which inspects it after the disconnect.
        this.HandleStreamError(false);
      }
      else if (TextByteUtil.Be(parentName, "stream:stream"))
      {
        this.dl(new CodedException(603, 
                        RvB.J<string, string, string>("XML data is invalid: encountered unknown root element tag \"", 
                                                       this.state.p.pw(), 
                                                       "\".", 
                                                       'Ƶ', 387)));
      }
    }
    catch (CodedException ex)
    {
      if (response)
      {
        this.dl(ex);
      }
      else
      {
        this.B(ex);
      }
    } // catch

    // The waiting state is cleared only after dispatch, so the handler's result, such as a roster
    // rebuilt by ProcessRoster, is in place when SendAndWait returns.
    if (this.awaitingResponse && response)
    {
      this.expectedNamespaces = null;
      this.expectedTags = null;
      this.awaitingResponse = false;
    }

    HashtableProxy.S(base.A);
  }


  public void CU(int index)
  {
    // This and the forwarders below pass events to eventSink and do nothing when no sink is set.
    if (this.eventSink != null)
    {
      this.eventSink.oA(index);
    }
  }


  public override void lY(string systemMessage, 
                          int errorCode, 
                          string description, 
                          string value)
  {
    // value is not forwarded to the sink.
    if (this.eventSink != null)
    {
      this.eventSink.eR(systemMessage, errorCode, description);
    } // if
  }


  public override void YY(int direction, string text)
  {
    // Filters outgoing log lines (direction 0) with state.pe. Starting from 0, the first line is
    // forwarded and later ones are suppressed. Starting from 1, as Kb sets when useSsl is true,
    // the first is suppressed, the second forwarded and the rest suppressed. Other directions
    // always pass.
    if (direction == 0)
    {
      switch (this.state.pe)
      {
        case 0:
          this.state.pe = 3;
          break;
        case 2:
          this.state.pe = 3;
          break;
        case 1:
          this.state.pe = 2;
          return;
        case 3:
          return;
      }
    }

    if (this.eventSink != null)
    {
      this.eventSink.IV(direction, text);
    } // if
  }


  public override void YU(int errorCode, string description)
  {
    // The compressor is released before the sink is told, so the next stream starts uncompressed.
    if (this.state.n != null)
    {
      this.state.n.y();
      this.state.n = null;
    }

    if (this.eventSink != null)
    {
      this.eventSink.Iz(errorCode, description);
    } // if
  }


  public override void bd()
  {
    if (this.eventSink != null)
    {
      this.eventSink.qn();
    } // if
  }


  public override void YI(int errorCode, string description)
  {
    if (this.eventSink != null)
    {
      this.eventSink.RA(errorCode, description);
    } // if
  }


  public void K(string id, 
                string from, 
                int type, 
                string subject, 
                string thread, 
                string body, 
                string html, 
                string rawMessage)
  {
    // from is split by a new Rap, and three of its fields go to the sink instead of the full
    // address.
    if (this.eventSink != null)
    {
      Rap sender = new Rap(from);

      this.eventSink.x(id, 
                       sender.M, 
                       sender.x, 
                       sender.P, 
                       type, 
                       subject, 
                       thread, 
                       body, 
                       html, 
                       rawMessage);
    } // if
  }


  public override void YW(int direction, string text)
  {
    if (this.eventSink != null)
    {
      this.eventSink.Rl(direction, text);
    } // if
  }


  public void r(string messageID, 
                string requestID, 
                string from, 
                string messageType, 
                bool[] systemMessage)
  {
    if (this.eventSink != null)
    {
      this.eventSink.h(messageID, 
                       requestID, 
                       from, 
                       messageType, 
                       systemMessage);
    } // if
  }


  public void uo()
  {
    if (this.eventSink != null)
    {
      this.eventSink.qo();
    } // if
  }


  public void C(string user, 
                int status, 
                string statusMessage)
  {
    if (this.eventSink != null)
    {
      Rap contact = new Rap(user);
      this.eventSink.s(contact.M, 
                       contact.x, 
                       contact.P, 
                       status, 
                       statusMessage);
    } // if
  }


  public void Z(string user, bool[] illegalStatus)
  {
    // illegalStatus is passed through, so the handler's answer reaches ProcessPresence in the same
    // array.
    if (this.eventSink != null)
    {
      Rap contact = new Rap(user);
      this.eventSink.eY(contact.M, 
                        contact.x, 
                        illegalStatus);
    } // if
  }


  public void f(int direction, 
                string sessionID, 
                string partnerUser, 
                string[] filename, 
                string modificationDate, 
                long size, 
                bool[] force)
  {
    // filename and force are one-element arrays that the handler may change; CR and
    // ProcessStreamInitiation read them back afterwards.
    if (this.eventSink != null)
    {
      Rap partner = new Rap(partnerUser);
      this.eventSink.A(direction, 
                       sessionID, 
                       partner.M, 
                       partner.x, 
                       partner.P, 
                       filename, 
                       modificationDate, 
                       size, 
                       force);
    } // if
  }


  public void Q(int direction, 
                string sessionID, 
                string filename, 
                long position, 
                int n, 
                byte[] buffer, 
                bool[] force)
  {
    if (this.eventSink != null)
    {
      this.eventSink.A(direction, 
                       sessionID, 
                       filename, 
                       position, 
                       n, 
                       buffer, 
                       force);
    } // if
  }


  public void v(int direction, 
                string sessionID, 
                string filename, 
                bool result)
  {
    if (this.eventSink != null)
    {
      this.eventSink.lx(direction, 
                        sessionID, 
                        filename, 
                        result);
    } // if
  }


  private string EscapeXml(string text)
  {
    // Replaces the five XML special characters with entity references and copies every other
    // character, so "a<b & 'c'" becomes "a&lt;b &amp; &apos;c&apos;".
    Riw writer = new Riw();

    for (int i = 0; i < aR.h<string>(text, 'ȣ', 'Ɇ'); i++)
    {
      char ch = RBg.m<string>(text, i, 'Ƙ', 'Ɣ');
      switch (ch)
      {
        case '<':
          writer.Fz("&lt;");
          break;
        case '>':
          writer.Fz("&gt;");
          break;
        case '\'':
          writer.Fz("&apos;");
          break;
        case '\"':
          writer.Fz("&quot;");
          break;
        case '&':
          writer.Fz("&amp;");
          break;
        default:
          writer.Fz(ch);
          break;
      } // switch
    } // for

    return writer.B();
  }


  private static void AppendText(Riw writer, string text)
  {
    // The writers are null outside lQ, and this check makes parser callbacks write nothing then.
    if (writer != null)
    {
      writer.Fz(text);
    }
  }


  private static void AppendChar(Riw writer, char character)
  {
    if (writer != null)
    {
      writer.Fz(character);
    }
  }


  public void jo(string text)
  {
    // Text callback during lQ. Inside PRE (state.t), whitespace is copied to both writers.
    // Elsewhere the HTML writer keeps it, but in the text writer a run collapses to one space, and
    // none is added after a space or newline. Example: "a \n b" gives text "a b" and HTML "a \n
    // b". Marker characters from YG become the literal character in text and the entity in HTML.
    bool ignoreNewLine = false;

    if (aR.h<string>(this.WB, 'ģ', 'ņ') > 0)
    {
      char last = RBg.m<string>(this.WB, aR.h<string>(this.WB, '\u0011', 't') - 1, 'ɗ', 'ɛ');
      if (last == ' ' || last == '\n')
      {
        ignoreNewLine = true;
      }
    }

    for (int i = 0; i < text.Length; i++)
    {
      char ch = RBg.m<string>(text, i, 'ε', 'ι');
      switch (ch)
      {
        // xml whitespace
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          RaH.AppendChar(this.htmlWriter, ch);

          if (this.state.t)
          {
            RaH.AppendChar(this.textWriter, ch);
          }
          else if (ignoreNewLine)
          {
            break;
          }
          else
          {
            RaH.AppendChar(this.textWriter, ' ');
          }
          ignoreNewLine = true;
          break;

        case '\x0001':  // '<'
          RaH.AppendChar(this.textWriter, '<');
          ignoreNewLine = false;
          RaH.AppendText(this.htmlWriter, "&lt;");
          break;

        case '\x0002':  // '>'
          RaH.AppendChar(this.textWriter, '>');
          ignoreNewLine = false;
          RaH.AppendText(this.htmlWriter, "&gt;");
          break;

        case '\x0003':  // '&'
          RaH.AppendChar(this.textWriter, '&');
          ignoreNewLine = false;
          RaH.AppendText(this.htmlWriter, "&amp;");
          break;

        case '\x0004':  // &nbsp;
          RaH.AppendChar(this.textWriter, ' ');
          ignoreNewLine = true;
          RaH.AppendText(this.htmlWriter, "&nbsp;");
          break;

        case '\x0005':  // &quot;
          RaH.AppendChar(this.textWriter, '\"');
          ignoreNewLine = false;
          RaH.AppendText(this.htmlWriter, "&quot;");
          break;

        default:
          RaH.AppendChar(this.textWriter, ch);
          ignoreNewLine = false;
          RaH.AppendChar(this.htmlWriter, ch);
          break;
      } // switch

    } // for
  }


  /// <summary>
  /// Entity declarations produce no output in either writer.
  /// </summary>
  public void Yj(string entityName, string entityValue)
  {
  }


  public void jG(string encoding)
  {
  }


  public void jd(string text)
  {
    // Appends text to the HTML output unchanged, and adds a space to the text writer unless WB
    // already ends with a space or newline.
    if (aR.h<string>(this.WB, 'ō', 'Ĩ') > 0)
    {
      char last = RBg.m<string>(this.WB, 
                                aR.h<string>(this.WB, '\u0092', '÷') - 1, 
                                '\u0019', 
                                '\u0015');
      if (!(last == ' ' || last == '\n'))
      {
        RaH.AppendChar(this.textWriter, ' ');
      }
    }

    RaH.AppendText(this.htmlWriter, text);
  }


  public void YG(string entityName, string[] entityValue)
  {
    // Resolves only lt, gt, amp, nbsp and quot, each to its marker; other entity names leave
    // entityValue[0] as given.
    if (TextByteUtil.Be(entityName, "lt"))
    {
      entityValue[0] = ConcatProxy.K<object, object>("", '\x0001', 'ɷ', 'Ȉ');
    }
    else if (TextByteUtil.Be(entityName, "gt"))
    {
      entityValue[0] = ConcatProxy.K<object, object>("", '\x0002', 'ǿ', 'ƀ');
    }
    else if (TextByteUtil.Be(entityName, "amp"))
    {
      entityValue[0] = ConcatProxy.K<object, object>("", '\x0003', '3', 'L');
    }
    else if (TextByteUtil.Be(entityName, "nbsp"))
    {
      entityValue[0] = ConcatProxy.K<object, object>("", '\x0004', '¨', '×');
    }
    else if (TextByteUtil.Be(entityName, "quot"))
    {
      entityValue[0] = "\x0005";
    }
  }


  public void lW(string namespaceURI, 
                 string localName, 
                 string qName, 
                 bool emptyElement)
  {
    // Open tag.
    RaH.AppendText(this.htmlWriter, TwoPartConcatProxy.B<string, string>("<", qName, 'ǣ', 499));

    if (TextByteUtil.Be(qName, "PRE"))
    {
      this.state.t = true;
    }

    // Attributes.
    for (int i = 0; i < this.state.Y.elementAttributes.v(); ++i)
    {
      Rak attribute = (Rak) this.state.Y.elementAttributes.i(i);
      string attributeName = attribute.y();
      string attributeValue = attribute.C();

      RaH.AppendText(this.htmlWriter, TwoPartConcatProxy.B<string, string>(" ", attributeName, 'ͨ', 888));

      if (aR.h<string>(attributeValue, '«', 'Î') > 0)
      {
        // The delimiter becomes a single quote when the search for '"' in the value returns a
        // positive position, and a double quote otherwise. Markers inside the value are written
        // back as entities.
        char delimiter = 
            MelmeTro.OdataOps.DeleteTable.t<string, string>(attributeValue, "\"", 784, 858) > 0 ? '\'' : '\"';

        RaH.AppendText(this.htmlWriter, ConcatProxy.K<object, object>("=", delimiter, '̲', '͍'));

        char[] valueChars = MelmeTro.AppOps.WebEnd.j<string>(attributeValue, 576, 529);
        for (int j = 0; j < valueChars.Length; j++)
        {
          switch (valueChars[j])
          {
            case '\x0001':  // '<'
              RaH.AppendText(this.htmlWriter, "&lt;");
              break;
            case '\x0002':  // '>'
              RaH.AppendText(this.htmlWriter, "&gt;");
              break;
            case '\x0003':  // '&'
              RaH.AppendText(this.htmlWriter, "&amp;");
              break;
            case '\x0004':  // &nbsp;
              RaH.AppendText(this.htmlWriter, "&nbsp;");
              break;
            case '\x0005':  // &quot;
              RaH.AppendText(this.htmlWriter, "&quot;");
              break;
            default:
              RaH.AppendChar(this.htmlWriter, valueChars[j]);
              break;
          }
        }

        RaH.AppendChar(this.htmlWriter, delimiter);
      }
    }

    // Close tag.
    RaH.AppendText(this.htmlWriter, ">");

    // Basic plain text handling.
    if (TextByteUtil.Be(qName, "P"))
    {
      // P adds two CRLF pairs and the listed block tags add one. TD, TH, LI, DT and DD also add
      // two spaces, so LI gives a line break followed by indentation.
      RaH.AppendText(this.textWriter, "\x000d\x000a\x000d\x000a");
    }
    else if (TextByteUtil.Be(qName, "BR") || 
             TextByteUtil.Be(qName, "LI") || 
             TextByteUtil.Be(qName, "DT") || 
             TextByteUtil.Be(qName, "DD") || 
             TextByteUtil.Be(qName, "UL") || 
             TextByteUtil.Be(qName, "H1") || 
             TextByteUtil.Be(qName, "H2") || 
             TextByteUtil.Be(qName, "H3") || 
             TextByteUtil.Be(qName, "H4") || 
             TextByteUtil.Be(qName, "H5") || 
             TextByteUtil.Be(qName, "H6") || 
             TextByteUtil.Be(qName, "H7") || 
             TextByteUtil.Be(qName, "H8") || 
             TextByteUtil.Be(qName, "H9") || 
             TextByteUtil.Be(qName, "DIV") || 
             TextByteUtil.Be(qName, "OL") || 
             TextByteUtil.Be(qName, "TR"))
    {
      RaH.AppendText(this.textWriter, "\x000d\x000a");
    }

    // HTML frame-set handling.
    if (TextByteUtil.Be(qName, "TD") || 
        TextByteUtil.Be(qName, "TH") || 
        TextByteUtil.Be(qName, "LI") || 
        TextByteUtil.Be(qName, "DT") || 
        TextByteUtil.Be(qName, "DD"))
    {
      RaH.AppendText(this.textWriter, "  ");
    }
  }


  public void lU(string namespaceURI, 
                 string localName, 
                 string qName, 
                 bool emptyElement)
  {
    // Leaving PRE restores whitespace collapsing in jo before the end tag is written.
    if (TextByteUtil.Be(qName, "PRE"))
    {
      this.state.t = false;
    }

    // Close tag.
    RaH.AppendText(this.htmlWriter, RvB.J<string, string, string>("</", qName, ">", '̚', 812));
  }


  public void jb(string data)
  {
    // Processing instructions, comments and declarations are copied into the HTML output only; the
    // plain text receives nothing from them.
    RaH.AppendText(this.htmlWriter, RvB.J<string, string, string>("<?", data, ">", 'Ő', 358));
  }


  public void jq(string text)
  {
    RaH.AppendText(this.htmlWriter, RvB.J<string, string, string>("<!--", text, "-->", 'ͺ', 844));
  }


  public void Yd(string dTypeName, string dTypeValue)
  {
    RaH.AppendText(this.htmlWriter, 
                   EkR.f(new string[] { "<![ ", dTypeName, " [", dTypeValue, "]]>" }, 'ő', 375));
  }


  public void jj(string name)
  {
    RaH.AppendText(this.htmlWriter, RvB.J<string, string, string>("<!", name, ">", '˾', 712));
  }
}
}
