/*
 * Wraps one OAuthClient, kept in holder.t, behind a flat set of get, set, add and clear methods.
 * The constructor creates that client and seeds it with empty strings, phase 0, ic(0) and a
 * timeout value of 60. Most members reach the client, or an object it hands out, and forward a
 * single value. Those objects are the GetFirewallSettings object, the fW object, the lists from QU
 * and GetParameters, and the three certificate holders from GetClientCertificate, GetOwner and
 * GetCachedSslCertificate. Enum-like settings are held as integer codes, with paired methods that
 * turn codes into upper-case names and names back into codes. Notifications come back through the
 * IColumnSink and IBaseSink Write* methods, which forward to an optional listener; Dispose
 * releases the client, and after that any member that reads holder.t dereferences null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Asn1Codec {
    /// <summary>
    /// Owns the client for its whole lifetime, so callers should dispose each instance. It also
    /// implements both sink interfaces, which is why the constructor can hand the instance itself
    /// to the client as the target for the Write* callbacks at the end of the class.
    /// </summary>
    public class DataProviderConnection: IColumnSink, IBaseSink, IDisposable {
        /// <summary>
        /// Codes 0 to 5 match the names GetApplicationType returns and SetApplicationType accepts.
        /// For example, KindDevice is 2, which reads back as DEVICE and is also what
        /// SetApplicationType("DEVICE") stores.
        /// </summary>
        public const int KindApplication = 0;
        public const int KindWebServer = 1;
        public const int KindDevice = 2;
        public const int KindMobile = 3;
        public const int KindBrowser = 4;
        public const int KindJwt = 5;
        /// <summary>
        /// Codes 0 to 2 line up with the strings NEVER, ALWAYS and SAME_SCHEME that GetFirewallType
        /// produces and SetFirewallTypeByName accepts. RedirectSameScheme, 2, is the code sent
        /// through ic when that method is given "SAME_SCHEME".
        /// </summary>
        public const int RedirectNever = 0;
        public const int RedirectAlways = 1;
        public const int RedirectSameScheme = 2;
        /// <summary>
        /// May be null. Each Write* forwarder checks it before calling, so with no listener every
        /// notification is silently dropped rather than throwing.
        /// </summary>
        private IEventListener3 listener;
        /// <summary>
        /// Its t member holds the only client reference. Dispose sets t to null, and every other
        /// member dereferences it without a check.
        /// </summary>
        private DeflateDecoder.ConnectionHolder holder;
        #region Constructors
        
        /// <summary>
        /// Chains to the main constructor with no listener, so events are dropped until SetListener
        /// supplies one.
        /// </summary>
        public DataProviderConnection () : this ((IEventListener3) null) {
        }
        /// <summary>
        /// Stores the listener first and then builds and seeds the client. Callbacks the client
        /// raises on this instance already find the listener in place.
        /// </summary>
        public DataProviderConnection (IEventListener3 f) {
            listener = null;
            listener = f;
            // The seeding runs in a single try block. If one setter throws OpmlException, the
            // empty catch below ends the sequence, every later default is skipped, and
            // construction still succeeds with a partly seeded client.
            try {
                // The same instance goes in both argument positions. The client thereby keeps a
                // reference back to this object, and its sink calls reach the Write* methods
                // below.
                holder.t = new OAuthClient (this, this);
                holder.t.SetAccessToken ("");
                holder.t.SetScope ("");
                holder.t.SetClientId ("");
                // Phase 0 is the code GetApplicationType spells APPLICATION, matching
                // KindApplication.
                holder.t.SetPhase (0);
                holder.t.SetClientSecret ("");
                // This is the same call SetFirewallTypeCode makes. Here it passes 0, the code
                // GetFirewallType names NEVER and RedirectNever holds.
                holder.t.ic (0);
                holder.t.SetRefreshToken ("");
                holder.t.SetRedirectUri ("");
                holder.t.SetServerAuthUrl ("");
                holder.t.SetServerTokenUrl ("");
                // SetConnectionState writes through this same SetTimeoutValue call, so 60 is the
                // starting value that method overrides.
                holder.t.SetTimeoutValue (60);
            } catch (OpmlException) {
            }
        }
        #endregion
        #region Common
        /// <summary>
        /// The null check makes a second Dispose a no-op. Every other member still dereferences
        /// holder.t, so any call after Dispose throws NullReferenceException.
        /// </summary>
        public void Dispose () {
            if (holder.t != null) {
                holder.t.Dispose ();
                holder.t = null;
            }
        }
        /// <summary>
        /// Replacing the listener affects only later callbacks. Passing null turns all forwarding
        /// off without touching the client.
        /// </summary>
        public void SetListener (IEventListener3 p) {
            listener = p;
        }
        #endregion
        #region ApiServer
        /// <summary>
        /// Reads the access token, which SetPassword writes. Like the other plain getters, it does
        /// not translate exceptions, so a failure here surfaces as whatever the client throws.
        /// </summary>
        public string GetUser () {
            return holder.t.GetAccessToken ();
        }
        /// <summary>
        /// Writes the access token that GetUser reads back. The catch below turns an OpmlException
        /// into AgentWrapperException, which is the pattern almost every setter in this class
        /// follows.
        /// </summary>
        public void SetPassword (string value) {
            try {
                holder.t.SetAccessToken (value);
            } catch (OpmlException ex) {
                // Copying ex into e only renames it. The original exception becomes the argument
                // of AgentWrapperException, so callers handle a single wrapper type from every
                // wrapping member.
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the authorization code, the value SetServer writes through SetAuthorizationCode.
        /// </summary>
        public string GetServer () {
            return holder.t.GetAuthorizationCode ();
        }
        /// <summary>
        /// Any string is forwarded unchanged. Validation, if any, happens inside
        /// SetAuthorizationCode, and an OpmlException from it arrives wrapped.
        /// </summary>
        public void SetServer (string value) {
            try {
                holder.t.SetAuthorizationCode (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the scope. The constructor seeds it with an empty string, and SetDatabase replaces
        /// it.
        /// </summary>
        public string GetDatabase () {
            return holder.t.GetScope ();
        }
        /// <summary>
        /// Forwards to SetScope, the same call the constructor makes during seeding.
        /// </summary>
        public void SetDatabase (string value) {
            try {
                holder.t.SetScope (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the client id, which SetSchema writes and the constructor first sets to an empty
        /// string.
        /// </summary>
        public string GetSchema () {
            return holder.t.GetClientId ();
        }
        /// <summary>
        /// Forwards to SetClientId and wraps any OpmlException.
        /// </summary>
        public void SetSchema (string value) {
            try {
                holder.t.SetClientId (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns the raw phase code with no range check. Values 0 to 5 have names, and anything
        /// else makes GetApplicationType throw.
        /// </summary>
        public int GetApplicationTypeCode () {
            return holder.t.GetPhase ();
        }
        /// <summary>
        /// Maps the phase code to its name. For example, code 3 returns "MOBILE" and code 5 returns
        /// "JWT"; code 9 reaches the default branch.
        /// </summary>
        public string GetApplicationType () {
            int code;
            try {
                code = GetApplicationTypeCode ();
                switch (code) {
                    case 0:
                        return "APPLICATION";
                    case 1:
                        return "WEB_SERVER";
                    case 2:
                        return "DEVICE";
                    case 3:
                        return "MOBILE";
                    case 4:
                        return "BROWSER";
                    case 5:
                        return "JWT";
                    default:
                        // This throw sits inside the try, so the catch below immediately rewraps
                        // it. Callers see AgentWrapperException carrying the message "The Enum
                        // value '9' is invalid." rather than an OpmlException.
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// This method does no range check of its own. A code outside 0 to 5 is passed to SetPhase
        /// as it stands, and GetApplicationType will later reject it.
        /// </summary>
        public void SetApplicationTypeCode (int value) {
            try {
                holder.t.SetPhase (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Resolves an upper-case name to a phase code and stores it through
        /// SetApplicationTypeCode. Null and unknown names both end in AgentWrapperException.
        /// </summary>
        public void SetApplicationType (string value) {
            try {
                // Null is rejected before normalizing. The resulting OpmlException is caught by
                // this method's own catch and rethrown as AgentWrapperException.
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                // The result is typed only as IComparable, so the check below must confirm it is a
                // string before it can be used as a dictionary key.
                IComparable name = MelmeTro.unauth_rst.NormalizeName<string> (value, 624, 550);
                // A result that is not a string skips the lookup and falls through to the
                // invalid-value throw at the end.
                if (name is System.String) {
                    // The table is built on first use and stored in a static EnumCache field, so
                    // later calls on any instance reuse it instead of rebuilding it.
                    if (EnumCache.YN == null) {
                        EnumCache.YN = new Dictionary<string, int> (6) {
                            {
                                "APPLICATION",
                                0
                            },
                            {
                                "WEB_SERVER",
                                1
                            },
                            {
                                "DEVICE",
                                2
                            },
                            {
                                "MOBILE",
                                3
                            },
                            {
                                "BROWSER",
                                4
                            },
                            {
                                "JWT",
                                5
                            }
                        };
                    }
                    // Dictionary<string,int> created without a comparer matches keys exactly and
                    // case-sensitively. Only a normalized name spelled like "WEB_SERVER" finds
                    // entry 1; "web_server" reaches the throw unless NormalizeName changed it.
                    if (EnumCache.YN.TryGetValue (name as string, out int index)) {
                        // Each case passes its own index, so the stored code always equals the
                        // dictionary value. An entry added to the table without a matching case
                        // here would fall out of the switch to the throw.
                        switch (index) {
                            case 0:
                                SetApplicationTypeCode (0);
                                return;
                            case 1:
                                SetApplicationTypeCode (1);
                                return;
                            case 2:
                                SetApplicationTypeCode (2);
                                return;
                            case 3:
                                SetApplicationTypeCode (3);
                                return;
                            case 4:
                                SetApplicationTypeCode (4);
                                return;
                            case 5:
                                SetApplicationTypeCode (5);
                                return;
                        }
                    }
                }
                // The message quotes the caller's original value, not the normalized one, so the
                // caller can see exactly what was passed.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cast through object compiles whatever GetClientSecret is declared to return. If the
        /// value is neither a string nor null, it fails with InvalidCastException at run time.
        /// </summary>
        public string GetCatalog () {
            return (string) (object) holder.t.GetClientSecret ();
        }
        /// <summary>
        /// Forwards to SetClientSecret, whose empty-string default the constructor applied.
        /// </summary>
        public void SetCatalog (string value) {
            try {
                holder.t.SetClientSecret (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads oG. Its writer counterpart, SetUseSsl, calls StartConnection with the value.
        /// </summary>
        public bool GetUseSsl () {
            return holder.t.oG ();
        }
        /// <summary>
        /// The flag goes to StartConnection unchanged, and an OpmlException from that call is
        /// wrapped like any other setter's.
        /// </summary>
        public void SetUseSsl (bool value) {
            try {
                holder.t.StartConnection (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Hands the QU list and value to RemoveEntryAt. No OpmlException handling is done, so
        /// errors reach the caller unconverted, unlike the wrapping setters.
        /// </summary>
        public void AddPort (int value) {
            MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList> (holder.t.QU (), value, '\u0316', 825);
        }
        /// <summary>
        /// Works on the same QU list that AddHeader fills and the GetHeader* readers index, so
        /// whatever ClearList does is seen by all of them.
        /// </summary>
        public void ClearPorts () {
            TableInfoCollection.ClearList<ArrayList> (holder.t.QU (), 296, 271);
        }
        /// <summary>
        /// The QU list holds Cookie objects. Every reader below casts its item back to Cookie, so
        /// adding anything else would make those casts throw.
        /// </summary>
        public void AddDefaultHeader () {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object> (holder.t.QU (), new Cookie (), 90, 'L');
        }
        /// <summary>
        /// The two strings go straight to the Cookie(f, j) constructor. Which Cookie fields they
        /// fill is decided there, and the header readers then expose them by index.
        /// </summary>
        public void AddHeader (string f, string j) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object> (holder.t.QU (), new Cookie (f, j), 250, '\u00EC');
        }
        /// <summary>
        /// The count from CountItems gives the index range the GetHeader* readers expect, normally
        /// 0 to count minus one.
        /// </summary>
        public int GetHeaderCount () {
            return ColumnVisitor.CountItems<ArrayList> (holder.t.QU (), '\u00E0', '\u008F');
        }
        /// <summary>
        /// Reads the item's GetDomain. The as-cast yields null instead of throwing when that value
        /// is not a string.
        /// </summary>
        public string GetHeaderName (int index) {
            object domain = ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, 'c', 6)).GetDomain ();
            return domain as string;
        }
        /// <summary>
        /// Unlike GetHeaderName, this uses a hard cast, so a non-string expiry value throws
        /// InvalidCastException instead of yielding null.
        /// </summary>
        public string GetHeaderValue (int index) {
            object expires = ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u00F7', 146)).GetExpires ();
            return (string) expires;
        }
        /// <summary>
        /// Reads GetDivFlag of the Cookie at index. The item cast throws InvalidCastException if
        /// the list entry is not a Cookie.
        /// </summary>
        public string GetHeaderKind (int index) {
            return ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u02F8', 669)).GetDivFlag ();
        }
        /// <summary>
        /// Only OpmlException is wrapped. An InvalidCastException from the Cookie cast, or any
        /// other exception from GetListItem, passes through unchanged.
        /// </summary>
        public void SetHeaderValue (int index, string value) {
            try {
                ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u0353', 822)).SetName (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the Cookie's GetPath for the entry at index, with no exception translation.
        /// </summary>
        public string GetHeaderLabel (int index) {
            return ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u02CF', 682)).GetPath ();
        }
        /// <summary>
        /// Returns the Cookie's IsSecure flag for the entry at index. This class has no setter for
        /// that flag.
        /// </summary>
        public bool IsHeaderEnabled (int index) {
            return ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u01D7', 434)).IsSecure ();
        }
        /// <summary>
        /// Reads GetValue, the field SetHeaderExtra writes through SetValue on the same entry.
        /// </summary>
        public string GetHeaderExtra (int index) {
            return ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, '\u0179', 284)).GetValue ();
        }
        /// <summary>
        /// Fetches the Cookie at index and calls SetValue on it. Only an OpmlException from that
        /// path is wrapped.
        /// </summary>
        public void SetHeaderExtra (int index, string value) {
            try {
                ((Cookie) FileAttachment.GetListItem<ArrayList> (holder.t.QU (), index, 'I', 44)).SetValue (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Passes null as the firewall settings. All the Proxy* accessors below go through
        /// GetFirewallSettings, so they depend on an object being installed again, for example by
        /// AddCookieJar.
        /// </summary>
        public void ClearCookies () {
            try {
                holder.t.SetFirewallSettings (null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Installs a fresh default FirewallSettings, replacing whatever was there. Proxy values
        /// set earlier on the old object do not carry over.
        /// </summary>
        public void AddCookieJar () {
            try {
                holder.t.SetFirewallSettings (new FirewallSettings ());
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetAutoDetect from the current firewall settings object, without translating
        /// exceptions.
        /// </summary>
        public bool GetProxyEnabled () {
            return holder.t.GetFirewallSettings ().GetAutoDetect ();
        }
        /// <summary>
        /// Calls SetAutoDetect on the current settings object. Replacing that object later through
        /// AddCookieJar or ClearCookies discards the flag.
        /// </summary>
        public void SetProxyEnabled (bool value) {
            try {
                holder.t.GetFirewallSettings ().SetAutoDetect (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns the raw GetFirewallType code. Codes 0 to 3 have names in GetProxyType.
        /// </summary>
        public int GetProxyTypeCode () {
            return holder.t.GetFirewallSettings ().GetFirewallType ();
        }
        /// <summary>
        /// Turns the code into a name. For example, 2 gives "SOCKS4" and 3 gives "SOCKS5"; any
        /// other code ends in a wrapped OpmlException.
        /// </summary>
        public string GetProxyType () {
            int code;
            try {
                code = GetProxyTypeCode ();
                switch (code) {
                    case 0:
                        return "NONE";
                    case 1:
                        return "TUNNEL";
                    case 2:
                        return "SOCKS4";
                    case 3:
                        return "SOCKS5";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// No range check is done here. Any integer reaches SetFirewallType, and GetProxyType
        /// rejects codes it cannot name.
        /// </summary>
        public void SetProxyTypeCode (int value) {
            try {
                holder.t.GetFirewallSettings ().SetFirewallType (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Resolves a name by trying StringsEqual against NONE, TUNNEL, SOCKS4 and SOCKS5 in that
        /// order. The first match decides the code, with no dictionary involved.
        /// </summary>
        public void SetProxyTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IConvertible name = MelmeTro.unauth_rst.NormalizeName<string> (value, 265, 351);
                // A normalized result that is not a string skips all four comparisons and lands on
                // the invalid-value throw.
                if (name is System.String) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((string) name, "NONE", 640, 766)) {
                        SetProxyTypeCode (0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((name as string), "TUNNEL", 858, 804)) {
                        SetProxyTypeCode (1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((string) name, "SOCKS4", 168, 214)) {
                        SetProxyTypeCode (2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((string) name, "SOCKS5", 205, 179)) {
                        SetProxyTypeCode (3);
                        return;
                    }
                }
                // Reached when nothing matched. The message carries the caller's value, and the
                // catch below wraps it.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetHost from the current firewall settings object.
        /// </summary>
        public string GetProxyServer () {
            return holder.t.GetFirewallSettings ().GetHost ();
        }
        /// <summary>
        /// Writes the host on the current settings object. Whether it also needs a port is left to
        /// that object.
        /// </summary>
        public void SetProxyServer (string value) {
            try {
                holder.t.GetFirewallSettings ().SetHost (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetPassword2. The counterpart writer, SetProxyUser, calls SetPassword on the same
        /// object.
        /// </summary>
        public string GetProxyUser () {
            return holder.t.GetFirewallSettings ().GetPassword2 ();
        }
        /// <summary>
        /// Forwards to SetPassword on the settings object. GetProxyUser reads the setting back
        /// through GetPassword2.
        /// </summary>
        public void SetProxyUser (string value) {
            try {
                holder.t.GetFirewallSettings ().SetPassword (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetRoot from the settings object, the value SetProxyPort writes through SetPort.
        /// </summary>
        public int GetProxyPort () {
            return holder.t.GetFirewallSettings ().GetRoot ();
        }
        /// <summary>
        /// No range check is done here. The integer goes to SetPort as given.
        /// </summary>
        public void SetProxyPort (int value) {
            try {
                holder.t.GetFirewallSettings ().SetPort (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetUser from the settings object. SetProxyPassword writes through SetUser.
        /// </summary>
        public string GetProxyPassword () {
            return holder.t.GetFirewallSettings ().GetUser ();
        }
        /// <summary>
        /// Forwards to SetUser on the current firewall settings object.
        /// </summary>
        public void SetProxyPassword (string value) {
            try {
                holder.t.GetFirewallSettings ().SetUser (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the code through QJ. The constructor's ic(0) and SetFirewallTypeCode are the
        /// writers on this class.
        /// </summary>
        public int GetFirewallTypeCode () {
            return holder.t.QJ ();
        }
        /// <summary>
        /// Names the code, for example 2 becomes "SAME_SCHEME". Note that these codes run 0 NEVER,
        /// 1 ALWAYS, 2 SAME_SCHEME, while GetSslMode uses 1 for ALWAYS and 2 for NEVER.
        /// </summary>
        public string GetFirewallType () {
            int code;
            try {
                code = GetFirewallTypeCode ();
                switch (code) {
                    case 0:
                        return "NEVER";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "SAME_SCHEME";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Sends the code through ic, the same call the constructor makes with 0. No range check is
        /// done before it.
        /// </summary>
        public void SetFirewallTypeCode (int value) {
            try {
                holder.t.ic (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Compares the normalized name with NEVER, ALWAYS and SAME_SCHEME in order. The first
        /// match sends 0, 1 or 2 through SetFirewallTypeCode.
        /// </summary>
        public void SetFirewallTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IConvertible name = MelmeTro.unauth_rst.NormalizeName<string> (value, 554, 636);
                // A non-string normalization result skips every comparison and ends in the
                // invalid-value throw.
                if (name is System.String) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((name as string), "NEVER", 397, 499)) {
                        SetFirewallTypeCode (0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((string) name, "ALWAYS", 357, 283)) {
                        SetFirewallTypeCode (1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((name as string), "SAME_SCHEME", 781, 883)) {
                        SetFirewallTypeCode (2);
                        return;
                    }
                }
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads ff. This class offers no setter for it, so it only reports whatever the client
        /// holds.
        /// </summary>
        public bool GetFirewallEnabled () {
            return holder.t.ff ();
        }
        /// <summary>
        /// Reads GetLocalHost, which SetFirewallServer writes.
        /// </summary>
        public string GetFirewallServer () {
            return holder.t.GetLocalHost ();
        }
        /// <summary>
        /// Forwards to SetLocalHost and wraps any OpmlException from it.
        /// </summary>
        public void SetFirewallServer (string value) {
            try {
                holder.t.SetLocalHost (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads QP. Its writer counterpart here is SetFirewallUser, which calls iA.
        /// </summary>
        public string GetFirewallUser () {
            return holder.t.QP ();
        }
        /// <summary>
        /// Forwards the value to iA, wrapping OpmlException like the other setters.
        /// </summary>
        public void SetFirewallUser (string value) {
            try {
                holder.t.iA (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Mirrors AddPort, but against the GetParameters list that the firewall filter methods
        /// share. Errors are not translated.
        /// </summary>
        public void AddFirewallPort (int value) {
            MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList> (holder.t.GetParameters (), value, '\u00DF', 240);
        }
        /// <summary>
        /// Hands the GetParameters list to ClearList. That list is the one AddFirewallFilter fills
        /// and the filter readers index.
        /// </summary>
        public void ClearFirewallPorts () {
            TableInfoCollection.ClearList<ArrayList> (holder.t.GetParameters (), 540, 571);
        }
        /// <summary>
        /// Entries in the GetParameters list are TextValue objects. The filter readers cast each
        /// item back to TextValue.
        /// </summary>
        public void AddDefaultFirewallFilter () {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object> (holder.t.GetParameters (), new TextValue (), 998, '\u03F0');
        }
        /// <summary>
        /// f and j go to the TextValue(f, j) constructor, and the new item is appended through
        /// AddToList.
        /// </summary>
        public void AddFirewallFilter (string f, string j) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object> (holder.t.GetParameters (), new TextValue (f, j), 890, '\u036C');
        }
        /// <summary>
        /// The count sets the valid index range for the filter readers and writers below.
        /// </summary>
        public int GetFirewallFilterCount () {
            return ColumnVisitor.CountItems<ArrayList> (holder.t.GetParameters (), '\u03AE', '\u03C1');
        }
        /// <summary>
        /// Reads ToText of the TextValue at index, the same text SetFirewallFilterName writes
        /// through SetText.
        /// </summary>
        public string GetFirewallFilterName (int index) {
            return ((TextValue) FileAttachment.GetListItem<ArrayList> (holder.t.GetParameters (), index, '\u0112', 375)).ToText ();
        }
        /// <summary>
        /// Only OpmlException is wrapped. A bad cast or index error from GetListItem passes through
        /// as its own exception type.
        /// </summary>
        public void SetFirewallFilterName (int index, string value) {
            try {
                ((TextValue) FileAttachment.GetListItem<ArrayList> (holder.t.GetParameters (), index, '\u01A3', 454)).SetText (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetInner of the indexed TextValue, which SetFirewallFilterValue writes through
        /// SetInner.
        /// </summary>
        public string GetFirewallFilterValue (int index) {
            return ((TextValue) FileAttachment.GetListItem<ArrayList> (holder.t.GetParameters (), index, '\u0391', 1012)).GetInner ();
        }
        /// <summary>
        /// Updates the item in place through SetInner, so the list itself and its count stay the
        /// same.
        /// </summary>
        public void SetFirewallFilterValue (int index, string value) {
            try {
                ((TextValue) FileAttachment.GetListItem<ArrayList> (holder.t.GetParameters (), index, '\u01B8', 477)).SetInner (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Passes null to hp. The GetAuth* and SetAuth* methods below all go through the object fW
        /// returns.
        /// </summary>
        public void ClearAuthSettings () {
            try {
                holder.t.hp (null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Installs a new default AuthSettings through hp, replacing any settings given earlier.
        /// </summary>
        public void AddDefaultAuthSettings () {
            try {
                holder.t.hp (new AuthSettings ());
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Builds AuthSettings from a string and an integer. Their meaning is fixed by that
        /// constructor, not here.
        /// </summary>
        public void AddAuthSettings (string f, int j) {
            try {
                holder.t.hp (new AuthSettings (f, j));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The four-argument form of AddAuthSettings. Each call replaces the whole settings object
        /// instead of updating fields.
        /// </summary>
        public void AddAuthSettingsFull (string f, int j, string k, string n) {
            try {
                holder.t.hp (new AuthSettings (f, j, k, n));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetScheme from the fW object. Codes 0 to 5 are named by GetAuthType.
        /// </summary>
        public int GetAuthTypeCode () {
            return holder.t.fW ().GetScheme ();
        }
        /// <summary>
        /// Names the scheme code. For example, 4 returns "NTLM" and 3 returns "NONE"; codes outside
        /// 0 to 5 end in a wrapped OpmlException.
        /// </summary>
        public string GetAuthType () {
            int code;
            try {
                code = GetAuthTypeCode ();
                switch (code) {
                    case 0:
                        return "BASIC";
                    case 1:
                        return "DIGEST";
                    case 2:
                        return "PROPRIETARY";
                    case 3:
                        return "NONE";
                    case 4:
                        return "NTLM";
                    case 5:
                        return "NEGOTIATE";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// No range check is done here. The integer is passed to SetScheme as given.
        /// </summary>
        public void SetAuthTypeCode (int value) {
            try {
                holder.t.fW ().SetScheme (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Works like SetApplicationType, but on the Ys table, which maps BASIC through NEGOTIATE
        /// to 0 through 5.
        /// </summary>
        public void SetAuthTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IComparable name = MelmeTro.unauth_rst.NormalizeName<string> (value, 267, 349);
                if (name is System.String) {
                    // Built once on first use and shared through a static field, separate from the
                    // other EnumCache tables.
                    if (EnumCache.Ys == null) {
                        EnumCache.Ys = new Dictionary<string, int> (6) {
                            {
                                "BASIC",
                                0
                            },
                            {
                                "DIGEST",
                                1
                            },
                            {
                                "PROPRIETARY",
                                2
                            },
                            {
                                "NONE",
                                3
                            },
                            {
                                "NTLM",
                                4
                            },
                            {
                                "NEGOTIATE",
                                5
                            }
                        };
                    }
                    // The lookup is exact and case-sensitive on the normalized string. For
                    // example, "DIGEST" gives 1, which the switch passes to SetAuthTypeCode.
                    if (EnumCache.Ys.TryGetValue (name as string, out int index)) {
                        switch (index) {
                            case 0:
                                SetAuthTypeCode (0);
                                return;
                            case 1:
                                SetAuthTypeCode (1);
                                return;
                            case 2:
                                SetAuthTypeCode (2);
                                return;
                            case 3:
                                SetAuthTypeCode (3);
                                return;
                            case 4:
                                SetAuthTypeCode (4);
                                return;
                            case 5:
                                SetAuthTypeCode (5);
                                return;
                        }
                    }
                }
                // Reached for any name missing from the table or any non-string normalization
                // result. The message quotes the original value.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads IsOptionsFlagSet on the fW object. SetAuthEnabled writes the same flag through
        /// SetOptionsFlag.
        /// </summary>
        public bool GetAuthEnabled () {
            return holder.t.fW ().IsOptionsFlagSet ();
        }
        /// <summary>
        /// Forwards the flag to SetOptionsFlag and wraps any OpmlException.
        /// </summary>
        public void SetAuthEnabled (bool value) {
            try {
                holder.t.fW ().SetOptionsFlag (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetPassword3 from the fW object. Its writer here is SetAuthDomain, which calls
        /// SetPassword.
        /// </summary>
        public string GetAuthDomain () {
            return holder.t.fW ().GetPassword3 ();
        }
        /// <summary>
        /// Forwards to SetPassword on the fW object.
        /// </summary>
        public void SetAuthDomain (string value) {
            try {
                holder.t.fW ().SetPassword (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns the integer GetPassword gives on the fW object. SetAuthRealmCode writes through
        /// SetPort.
        /// </summary>
        public int GetAuthRealmCode () {
            return holder.t.fW ().GetPassword ();
        }
        /// <summary>
        /// No range check is done. The integer goes to SetPort on the fW object unchanged.
        /// </summary>
        public void SetAuthRealmCode (int value) {
            try {
                holder.t.fW ().SetPort (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetHostName on the fW object. SetAuthRealm writes it through SetHostName.
        /// </summary>
        public string GetAuthRealm () {
            return holder.t.fW ().GetHostName ();
        }
        /// <summary>
        /// Forwards to SetHostName, wrapping OpmlException.
        /// </summary>
        public void SetAuthRealm (string value) {
            try {
                holder.t.fW ().SetHostName (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetOptionsMode on the fW object. Codes 0 to 3 are named by GetSslMode.
        /// </summary>
        public int GetSslModeCode () {
            return holder.t.fW ().GetOptionsMode ();
        }
        /// <summary>
        /// Maps 0 AUTOMATIC, 1 ALWAYS, 2 NEVER, 3 TUNNEL. The same words carry different codes in
        /// GetFirewallType and GetProxyType, so a code must not be reused across these settings.
        /// </summary>
        public string GetSslMode () {
            int code;
            try {
                code = GetSslModeCode ();
                switch (code) {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "NEVER";
                    case 3:
                        return "TUNNEL";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Forwards the integer to SetOptionsMode without a range check.
        /// </summary>
        public void SetSslModeCode (int value) {
            try {
                holder.t.fW ().SetOptionsMode (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Tries AUTOMATIC, ALWAYS, NEVER and TUNNEL in order. For example, "NEVER" sends 2 here,
        /// although the same word sends 0 in SetFirewallTypeByName.
        /// </summary>
        public void SetSslModeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IComparable name = MelmeTro.unauth_rst.NormalizeName<string> (value, 979, 901);
                if (name is System.String) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> (name as string, "AUTOMATIC", 898, 1020)) {
                        SetSslModeCode (0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> (name as string, "ALWAYS", 397, 499)) {
                        SetSslModeCode (1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> (name as string, "NEVER", 334, 304)) {
                        SetSslModeCode (2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string> ((string) name, "TUNNEL", 1022, 896)) {
                        SetSslModeCode (3);
                        return;
                    }
                }
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetUserName on the fW object, the value SetSslCertificate writes through
        /// SetUserName.
        /// </summary>
        public string GetSslCertificate () {
            return holder.t.fW ().GetUserName ();
        }
        /// <summary>
        /// Forwards to SetUserName on the fW object, wrapping OpmlException.
        /// </summary>
        public void SetSslCertificate (string value) {
            try {
                holder.t.fW ().SetUserName (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the client's refresh token, which the constructor seeded with an empty string.
        /// </summary>
        public string GetSslCertificateBody () {
            return holder.t.GetRefreshToken ();
        }
        /// <summary>
        /// Writes through SetRefreshToken, the same setter the constructor called during seeding.
        /// </summary>
        public void SetSslCertificateBody (string value) {
            try {
                holder.t.SetRefreshToken (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the client's redirect URI, seeded empty by the constructor.
        /// </summary>
        public string GetSslKey () {
            return holder.t.GetRedirectUri ();
        }
        /// <summary>
        /// Forwards to SetRedirectUri, which GetSslKey reads back.
        /// </summary>
        public void SetSslKey (string value) {
            try {
                holder.t.SetRedirectUri (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetServerAuthUrl from the client.
        /// </summary>
        public string GetSslKeyBody () {
            return holder.t.GetServerAuthUrl ();
        }
        /// <summary>
        /// Forwards to SetServerAuthUrl, wrapping OpmlException.
        /// </summary>
        public void SetSslKeyBody (string value) {
            try {
                holder.t.SetServerAuthUrl (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads GetServerTokenUrl from the client.
        /// </summary>
        public string GetSslPassword () {
            return holder.t.GetServerTokenUrl ();
        }
        /// <summary>
        /// Forwards to SetServerTokenUrl, the last string the constructor seeds before the timeout.
        /// </summary>
        public void SetSslPassword (string value) {
            try {
                holder.t.SetServerTokenUrl (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Passes null to SetClientCertificate. That holder is the one every GetSshKey* and
        /// GetKeyStore* method reads through GetClientCertificate.
        /// </summary>
        public void ClearSslSettings () {
            try {
                holder.t.SetClientCertificate (null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Installs a default CertificateHolder, replacing the previous one, so values set on the
        /// old holder do not carry over.
        /// </summary>
        public void AddDefaultSslSettings () {
            try {
                holder.t.SetClientCertificate (new CertificateHolder ());
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The bool overload of CertificateHolder is chosen by the argument's static type. The
        /// string and byte[] forms below are separate constructors.
        /// </summary>
        public void AddSslSettingsFlag (bool f) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Uses the single-string CertificateHolder constructor and installs the result as the
        /// client certificate.
        /// </summary>
        public void AddSslSettingsName (string f) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Uses the string-and-bool constructor, replacing any existing client certificate holder.
        /// </summary>
        public void AddSslSettingsNameFlag (string f, bool j) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// A null array is passed straight to the constructor. Only a non-null one goes through
        /// CloneValue and is cast back to byte[].
        /// </summary>
        public void AddSslSettingsBytes (byte[] f) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f != null ? (byte[]) EncryptingStream.CloneValue<Array> (f, 805, 866) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same null handling as AddSslSettingsBytes, with the flag added as a second argument.
        /// </summary>
        public void AddSslSettingsBytesFlag (byte[] f, bool j) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f != null ? (byte[]) EncryptingStream.CloneValue<Array> (f, 654, 713) : null, j));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Uses the constructor taking an integer and three strings. Which string fills which field
        /// is fixed by CertificateHolder.
        /// </summary>
        public void AddSslSettingsFull (int f, string j, string k, string n) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j, k, n));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same as AddSslSettingsFull with a trailing flag.
        /// </summary>
        public void AddSslSettingsFullFlag (int f, string j, string k, string n, bool o) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j, k, n, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Only the fourth argument is an array, so only n gets the null-checked CloneValue
        /// treatment. The two strings pass unchanged.
        /// </summary>
        public void AddSslSettingsKeyBytes (int f, string j, string k, byte[] n) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 351, 280) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The key-bytes form with a flag. A null n reaches the constructor as null.
        /// </summary>
        public void AddSslSettingsKeyBytesFlag (int f, string j, string k, byte[] n, bool o) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 661, 722) : null, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Here the array is the second argument. j is run through CloneValue when it is non-null,
        /// and k and n pass unchanged.
        /// </summary>
        public void AddSslSettingsCertBytes (int f, byte[] j, string k, string n) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 47, 104) : null, k, n));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cert-bytes form with a trailing flag, with the same null rule for j.
        /// </summary>
        public void AddSslSettingsCertBytesFlag (int f, byte[] j, string k, string n, bool o) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 308, 371) : null, k, n, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Both arrays are handled independently. A null j with a non-null n, for example, sends
        /// null and the CloneValue result of n.
        /// </summary>
        public void AddSslSettingsBothBytes (int f, byte[] j, string k, byte[] n) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 1009, 950) : null, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 984, 927) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same as AddSslSettingsBothBytes with the flag added.
        /// </summary>
        public void AddSslSettingsBothBytesFlag (int f, byte[] j, string k, byte[] n, bool o) {
            try {
                holder.t.SetClientCertificate (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 269, 330) : null, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 865, 806) : null, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Wc on the client certificate holder. GetCertificateFingerprint and
        /// GetCertificateStoreRaw read the same accessor on the owner and cached holders.
        /// </summary>
        public string GetSshKeyFingerprint () {
            return holder.t.GetClientCertificate ().Wc ();
        }
        /// <summary>
        /// The no-argument P overload returns bytes. SetKeyStoreFlags calls the integer overload
        /// P(int) on the same holder.
        /// </summary>
        public byte[] GetSshKeyBytes () {
            return holder.t.GetClientCertificate ().P ();
        }
        /// <summary>
        /// A non-null array is passed through CloneValue before K receives it. A null goes to K as
        /// null.
        /// </summary>
        public void SetSshKeyBytes (byte[] value) {
            try {
                holder.t.GetClientCertificate ().K (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 980, 915) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// f, j and k go to BufferHelper.F unchanged, with no null check here, and its result is
        /// handed to K.
        /// </summary>
        public void SetSshKeyRange (byte[] f, int j, int k) {
            try {
                holder.t.GetClientCertificate ().K (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The string goes through BufferHelper.Ux, and that result is written through K, the same
        /// call the byte forms use.
        /// </summary>
        public void SetSshKeyText (string value) {
            try {
                holder.t.GetClientCertificate ().K (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Wo on the client certificate holder. GetCertificateStoreRawHash reads the same
        /// accessor on the cached holder.
        /// </summary>
        public string GetSshKeyAlgorithm () {
            return holder.t.GetClientCertificate ().Wo ();
        }
        /// <summary>
        /// Reads WB on the client certificate holder.
        /// </summary>
        public string GetSshKeyComment () {
            return holder.t.GetClientCertificate ().WB ();
        }
        /// <summary>
        /// Passes the string to l on the client certificate holder, wrapping OpmlException.
        /// </summary>
        public void SetSshKeyPath (string value) {
            try {
                holder.t.GetClientCertificate ().l (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tg on the client certificate holder.
        /// </summary>
        public string GetSshKeyPassphrase () {
            return holder.t.GetClientCertificate ().Tg ();
        }
        /// <summary>
        /// Reads WP on the client certificate holder.
        /// </summary>
        public string GetSshKeyHost () {
            return holder.t.GetClientCertificate ().WP ();
        }
        /// <summary>
        /// Reads TQ on the client certificate holder.
        /// </summary>
        public string GetSshKeyUser () {
            return holder.t.GetClientCertificate ().TQ ();
        }
        /// <summary>
        /// Reads Wz on the client certificate holder.
        /// </summary>
        public bool IsSshKeyEncrypted () {
            return holder.t.GetClientCertificate ().Wz ();
        }
        /// <summary>
        /// Reads WF on the client certificate holder.
        /// </summary>
        public string GetSshKeyFormat () {
            return holder.t.GetClientCertificate ().WF ();
        }
        /// <summary>
        /// Reads TW, the accessor SetSshKeyPublic writes through J.
        /// </summary>
        public string GetSshKeyPublic () {
            return holder.t.GetClientCertificate ().TW ();
        }
        /// <summary>
        /// Reads TB on the client certificate holder. This class offers no matching setter.
        /// </summary>
        public string GetSshKeyPrivate () {
            return holder.t.GetClientCertificate ().TB ();
        }
        /// <summary>
        /// Forwards the string to J on the client certificate holder.
        /// </summary>
        public void SetSshKeyPublic (string value) {
            try {
                holder.t.GetClientCertificate ().J (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tm, returned as an integer, from the client certificate holder.
        /// </summary>
        public int GetSshKeyBits () {
            return holder.t.GetClientCertificate ().Tm ();
        }
        /// <summary>
        /// Reads Ta on the client certificate holder.
        /// </summary>
        public string GetSshKeyDescription () {
            return holder.t.GetClientCertificate ().Ta ();
        }
        /// <summary>
        /// Reads Tc on the client certificate holder.
        /// </summary>
        public string GetSshKeyLabel () {
            return holder.t.GetClientCertificate ().Tc ();
        }
        /// <summary>
        /// The no-argument c overload returns bytes. The c(byte[]) overload is what the three
        /// SetSshKeyData* methods call.
        /// </summary>
        public byte[] GetSshKeyData () {
            return holder.t.GetClientCertificate ().c ();
        }
        /// <summary>
        /// A non-null array goes through CloneValue before reaching c. A null is passed as null.
        /// </summary>
        public void SetSshKeyData (byte[] value) {
            try {
                holder.t.GetClientCertificate ().c (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 959, 1016) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The range arguments go unchanged to BufferHelper.F, and its result is written through c.
        /// </summary>
        public void SetSshKeyDataRange (byte[] f, int j, int k) {
            try {
                holder.t.GetClientCertificate ().c (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The text goes through BufferHelper.Ux, and the result is written through c.
        /// </summary>
        public void SetSshKeyDataText (string value) {
            try {
                holder.t.GetClientCertificate ().c (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads o with no arguments. SetSshKeyHash writes through F, while o(string) is what
        /// SetKeyStoreSubject calls.
        /// </summary>
        public string GetSshKeyHash () {
            return holder.t.GetClientCertificate ().o ();
        }
        /// <summary>
        /// Forwards to F on the client certificate holder.
        /// </summary>
        public void SetSshKeyHash (string value) {
            try {
                holder.t.GetClientCertificate ().F (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the integer from r. GetKeyStoreType names codes 0 to 17.
        /// </summary>
        public int GetKeyStoreTypeCode () {
            return holder.t.GetClientCertificate ().r ();
        }
        /// <summary>
        /// Maps the code from r to one of 18 names. For example, 6 gives "PEMKEY_FILE" and 17 gives
        /// "XMLBLOB"; 18 or more, or any negative code, ends in a wrapped OpmlException.
        /// </summary>
        public string GetKeyStoreType () {
            int code;
            try {
                code = GetKeyStoreTypeCode ();
                switch (code) {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Sends the code to a(value) with no range check.
        /// </summary>
        public void SetKeyStoreTypeCode (int value) {
            try {
                holder.t.GetClientCertificate ().a (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Resolves one of 18 store names through the YM table. The switch below sends the matching
        /// code through SetKeyStoreTypeCode.
        /// </summary>
        public void SetKeyStoreTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IConvertible name = MelmeTro.unauth_rst.NormalizeName<string> (value, 428, 506);
                if (name is System.String) {
                    // Built lazily into a static field. The owner and cached-certificate groups
                    // keep their own tables, Yf and Yz, with the same entries.
                    if (EnumCache.YM == null) {
                        EnumCache.YM = new Dictionary<string, int> (18) {
                            {
                                "USER",
                                0
                            },
                            {
                                "MACHINE",
                                1
                            },
                            {
                                "PFXFILE",
                                2
                            },
                            {
                                "PFXBLOB",
                                3
                            },
                            {
                                "JKSFILE",
                                4
                            },
                            {
                                "JKSBLOB",
                                5
                            },
                            {
                                "PEMKEY_FILE",
                                6
                            },
                            {
                                "PEMKEY_BLOB",
                                7
                            },
                            {
                                "PUBLIC_KEY_FILE",
                                8
                            },
                            {
                                "PUBLIC_KEY_BLOB",
                                9
                            },
                            {
                                "SSHPUBLIC_KEY_BLOB",
                                10
                            },
                            {
                                "P7BFILE",
                                11
                            },
                            {
                                "P7BBLOB",
                                12
                            },
                            {
                                "SSHPUBLIC_KEY_FILE",
                                13
                            },
                            {
                                "PPKFILE",
                                14
                            },
                            {
                                "PPKBLOB",
                                15
                            },
                            {
                                "XMLFILE",
                                16
                            },
                            {
                                "XMLBLOB",
                                17
                            }
                        };
                    }
                    // The lookup is exact and case-sensitive. For example, "PPKFILE" finds 14, and
                    // the switch sends 14 through SetKeyStoreTypeCode.
                    if (EnumCache.YM.TryGetValue ((string) name, out int index)) {
                        switch (index) {
                            case 0:
                                SetKeyStoreTypeCode (0);
                                return;
                            case 1:
                                SetKeyStoreTypeCode (1);
                                return;
                            case 2:
                                SetKeyStoreTypeCode (2);
                                return;
                            case 3:
                                SetKeyStoreTypeCode (3);
                                return;
                            case 4:
                                SetKeyStoreTypeCode (4);
                                return;
                            case 5:
                                SetKeyStoreTypeCode (5);
                                return;
                            case 6:
                                SetKeyStoreTypeCode (6);
                                return;
                            case 7:
                                SetKeyStoreTypeCode (7);
                                return;
                            case 8:
                                SetKeyStoreTypeCode (8);
                                return;
                            case 9:
                                SetKeyStoreTypeCode (9);
                                return;
                            case 10:
                                SetKeyStoreTypeCode (10);
                                return;
                            case 11:
                                SetKeyStoreTypeCode (11);
                                return;
                            case 12:
                                SetKeyStoreTypeCode (12);
                                return;
                            case 13:
                                SetKeyStoreTypeCode (13);
                                return;
                            case 14:
                                SetKeyStoreTypeCode (14);
                                return;
                            case 15:
                                SetKeyStoreTypeCode (15);
                                return;
                            case 16:
                                SetKeyStoreTypeCode (16);
                                return;
                            case 17:
                                SetKeyStoreTypeCode (17);
                                return;
                        }
                    }
                }
                // Names absent from YM, and non-string normalization results, end here with the
                // caller's original value in the message.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cast through object accepts any declared return type of Wx, and throws
        /// InvalidCastException at run time for a non-string value.
        /// </summary>
        public string GetKeyStoreLocation () {
            return (string) (object) holder.t.GetClientCertificate ().Wx ();
        }
        /// <summary>
        /// Passes the string to Y on the client certificate holder.
        /// </summary>
        public void SetKeyStoreLocation (string value) {
            try {
                holder.t.GetClientCertificate ().Y (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads WT on the client certificate holder.
        /// </summary>
        public string GetKeyStorePassword () {
            return holder.t.GetClientCertificate ().WT ();
        }
        /// <summary>
        /// Reads TE on the client certificate holder.
        /// </summary>
        public string GetKeyStoreAlias () {
            return holder.t.GetClientCertificate ().TE ();
        }
        /// <summary>
        /// Reads TD on the client certificate holder.
        /// </summary>
        public string GetKeyStoreSecret () {
            return holder.t.GetClientCertificate ().TD ();
        }
        /// <summary>
        /// Reads To with no arguments. SetKeyStoreSubject writes through o(string), not through To.
        /// </summary>
        public string GetKeyStoreSubject () {
            return holder.t.GetClientCertificate ().To ();
        }
        /// <summary>
        /// Reads Tr on the client certificate holder.
        /// </summary>
        public string GetKeyStoreThumbprint () {
            return holder.t.GetClientCertificate ().Tr ();
        }
        /// <summary>
        /// Forwards to the o(string) overload, distinct from the no-argument o that GetSshKeyHash
        /// reads.
        /// </summary>
        public void SetKeyStoreSubject (string value) {
            try {
                holder.t.GetClientCertificate ().o (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads TH. SetKeyStoreFlags writes through the integer P overload.
        /// </summary>
        public int GetKeyStoreFlags () {
            return holder.t.GetClientCertificate ().TH ();
        }
        /// <summary>
        /// Calls P(int). The byte-returning P() that GetSshKeyBytes uses is a different overload.
        /// </summary>
        public void SetKeyStoreFlags (int value) {
            try {
                holder.t.GetClientCertificate ().P (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tu on the client certificate holder.
        /// </summary>
        public string GetKeyStoreExtra () {
            return holder.t.GetClientCertificate ().Tu ();
        }
        /// <summary>
        /// Passes null to SetOwner. That holder, separate from the client certificate, backs every
        /// GetCertificate* and GetCertificateStore* method.
        /// </summary>
        public void ClearClientCertificate () {
            try {
                holder.t.SetOwner (null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Installs a default CertificateHolder as the owner, replacing any previous one.
        /// </summary>
        public void AddDefaultClientCertificate () {
            try {
                holder.t.SetOwner (new CertificateHolder ());
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same constructor choice as AddSslSettingsFlag, but the result goes through SetOwner.
        /// </summary>
        public void AddClientCertificateFlag (bool f) {
            try {
                holder.t.SetOwner (new CertificateHolder (f));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Uses the single-string constructor, stored as the owner.
        /// </summary>
        public void AddClientCertificateName (string f) {
            try {
                holder.t.SetOwner (new CertificateHolder (f));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The string-and-flag constructor, stored through SetOwner.
        /// </summary>
        public void AddClientCertificateNameFlag (string f, bool j) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// A null array reaches the constructor as null. A non-null one is passed through
        /// CloneValue first.
        /// </summary>
        public void AddClientCertificateBytes (byte[] f) {
            try {
                holder.t.SetOwner (new CertificateHolder (f != null ? (byte[]) EncryptingStream.CloneValue<Array> (f, 333, 266) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same null handling, with the flag as the second argument.
        /// </summary>
        public void AddClientCertificateBytesFlag (byte[] f, bool j) {
            try {
                holder.t.SetOwner (new CertificateHolder (f != null ? (byte[]) EncryptingStream.CloneValue<Array> (f, 9, 78) : null, j));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Uses the integer-and-three-strings constructor for the owner holder.
        /// </summary>
        public void AddClientCertificateFull (int f, string j, string k, string n) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j, k, n));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same as AddClientCertificateFull with a trailing flag.
        /// </summary>
        public void AddClientCertificateFullFlag (int f, string j, string k, string n, bool o) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j, k, n, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Only n is an array here, so only n is null-checked and passed through CloneValue.
        /// </summary>
        public void AddClientCertificateKeyBytes (int f, string j, string k, byte[] n) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 596, 531) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The key-bytes form with a flag, with the same null rule for n.
        /// </summary>
        public void AddClientCertificateKeyBytesFlag (int f, string j, string k, byte[] n, bool o) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 32, 103) : null, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The array is the second argument. j is run through CloneValue only when non-null.
        /// </summary>
        public void AddClientCertificateCertBytes (int f, byte[] j, string k, string n) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 280, 351) : null, k, n));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cert-bytes form with a trailing flag.
        /// </summary>
        public void AddClientCertificateCertBytesFlag (int f, byte[] j, string k, string n, bool o) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 731, 668) : null, k, n, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Each array is null-checked separately, so either one may reach the constructor as null.
        /// </summary>
        public void AddClientCertificateBothBytes (int f, byte[] j, string k, byte[] n) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 446, 505) : null, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 227, 164) : null));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same as AddClientCertificateBothBytes with the flag added.
        /// </summary>
        public void AddClientCertificateBothBytesFlag (int f, byte[] j, string k, byte[] n, bool o) {
            try {
                holder.t.SetOwner (new CertificateHolder (f, j != null ? (byte[]) EncryptingStream.CloneValue<Array> (j, 446, 505) : null, k, n != null ? (byte[]) EncryptingStream.CloneValue<Array> (n, 831, 888) : null, o));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Wc on the owner holder, with an explicit string cast that throws
        /// InvalidCastException for a non-string value.
        /// </summary>
        public string GetCertificateFingerprint () {
            return (string) holder.t.GetOwner ().Wc ();
        }
        /// <summary>
        /// Returns P() from the owner holder, the byte form written by SetCertificateBytes.
        /// </summary>
        public byte[] GetCertificateBytes () {
            return holder.t.GetOwner ().P ();
        }
        /// <summary>
        /// A non-null array is passed through CloneValue, then written through K on the owner
        /// holder.
        /// </summary>
        public void SetCertificateBytes (byte[] value) {
            try {
                holder.t.GetOwner ().K (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 535, 592) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The range arguments go to BufferHelper.F, and the result goes to K.
        /// </summary>
        public void SetCertificateRange (byte[] f, int j, int k) {
            try {
                holder.t.GetOwner ().K (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The text goes through BufferHelper.Ux and is then written through K.
        /// </summary>
        public void SetCertificateText (string value) {
            try {
                holder.t.GetOwner ().K (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Wo on the owner holder.
        /// </summary>
        public string GetCertificateAlgorithm () {
            return holder.t.GetOwner ().Wo ();
        }
        /// <summary>
        /// Reads WB on the owner holder.
        /// </summary>
        public string GetCertificateComment () {
            return holder.t.GetOwner ().WB ();
        }
        /// <summary>
        /// Forwards to l on the owner holder.
        /// </summary>
        public void SetCertificatePath (string value) {
            try {
                holder.t.GetOwner ().l (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tg on the owner holder.
        /// </summary>
        public string GetCertificatePassphrase () {
            return holder.t.GetOwner ().Tg ();
        }
        /// <summary>
        /// Reads WP on the owner holder.
        /// </summary>
        public string GetCertificateHost () {
            return holder.t.GetOwner ().WP ();
        }
        /// <summary>
        /// Reads TQ on the owner holder.
        /// </summary>
        public string GetCertificateUser () {
            return holder.t.GetOwner ().TQ ();
        }
        /// <summary>
        /// Reads Wz on the owner holder.
        /// </summary>
        public bool IsCertificateEncrypted () {
            return holder.t.GetOwner ().Wz ();
        }
        /// <summary>
        /// Reads WF on the owner holder.
        /// </summary>
        public string GetCertificateFormat () {
            return holder.t.GetOwner ().WF ();
        }
        /// <summary>
        /// Reads TW. SetCertificatePublic writes through J.
        /// </summary>
        public string GetCertificatePublic () {
            return holder.t.GetOwner ().TW ();
        }
        /// <summary>
        /// Reads TB on the owner holder.
        /// </summary>
        public string GetCertificatePrivate () {
            return holder.t.GetOwner ().TB ();
        }
        /// <summary>
        /// Forwards to J on the owner holder.
        /// </summary>
        public void SetCertificatePublic (string value) {
            try {
                holder.t.GetOwner ().J (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tm on the owner holder.
        /// </summary>
        public int GetCertificateBits () {
            return holder.t.GetOwner ().Tm ();
        }
        /// <summary>
        /// Reads Ta on the owner holder.
        /// </summary>
        public string GetCertificateDescription () {
            return holder.t.GetOwner ().Ta ();
        }
        /// <summary>
        /// Reads Tc on the owner holder.
        /// </summary>
        public string GetCertificateLabel () {
            return holder.t.GetOwner ().Tc ();
        }
        /// <summary>
        /// Returns c() from the owner holder.
        /// </summary>
        public byte[] GetCertificateData () {
            return holder.t.GetOwner ().c ();
        }
        /// <summary>
        /// A non-null array is passed through CloneValue before c(byte[]) receives it.
        /// </summary>
        public void SetCertificateData (byte[] value) {
            try {
                holder.t.GetOwner ().c (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 419, 484) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The range is passed to BufferHelper.F, and the result goes to c.
        /// </summary>
        public void SetCertificateDataRange (byte[] f, int j, int k) {
            try {
                holder.t.GetOwner ().c (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The text goes through BufferHelper.Ux, and the result goes to c.
        /// </summary>
        public void SetCertificateDataText (string value) {
            try {
                holder.t.GetOwner ().c (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the no-argument o on the owner holder. SetCertificateHash writes through F.
        /// </summary>
        public string GetCertificateHash () {
            return holder.t.GetOwner ().o ();
        }
        /// <summary>
        /// Forwards to F on the owner holder.
        /// </summary>
        public void SetCertificateHash (string value) {
            try {
                holder.t.GetOwner ().F (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads r on the owner holder, using the same 0 to 17 code set as the key store type.
        /// </summary>
        public int GetCertificateStoreTypeCode () {
            return holder.t.GetOwner ().r ();
        }
        /// <summary>
        /// Same mapping as GetKeyStoreType, applied to the owner holder. For example, 11 gives
        /// "P7BFILE".
        /// </summary>
        public string GetCertificateStoreType () {
            int code;
            try {
                code = GetCertificateStoreTypeCode ();
                switch (code) {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Sends the code to a(value) on the owner holder without a range check.
        /// </summary>
        public void SetCertificateStoreTypeCode (int value) {
            try {
                holder.t.GetOwner ().a (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Resolves names through the Yf table, which has the same 18 entries as YM but lives in
        /// its own static field.
        /// </summary>
        public void SetCertificateStoreTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IComparable name = MelmeTro.unauth_rst.NormalizeName<string> (value, 651, 733);
                if (name is System.String) {
                    // Built on first use of this method, independently of YM and Yz.
                    if (EnumCache.Yf == null) {
                        EnumCache.Yf = new Dictionary<string, int> (18) {
                            {
                                "USER",
                                0
                            },
                            {
                                "MACHINE",
                                1
                            },
                            {
                                "PFXFILE",
                                2
                            },
                            {
                                "PFXBLOB",
                                3
                            },
                            {
                                "JKSFILE",
                                4
                            },
                            {
                                "JKSBLOB",
                                5
                            },
                            {
                                "PEMKEY_FILE",
                                6
                            },
                            {
                                "PEMKEY_BLOB",
                                7
                            },
                            {
                                "PUBLIC_KEY_FILE",
                                8
                            },
                            {
                                "PUBLIC_KEY_BLOB",
                                9
                            },
                            {
                                "SSHPUBLIC_KEY_BLOB",
                                10
                            },
                            {
                                "P7BFILE",
                                11
                            },
                            {
                                "P7BBLOB",
                                12
                            },
                            {
                                "SSHPUBLIC_KEY_FILE",
                                13
                            },
                            {
                                "PPKFILE",
                                14
                            },
                            {
                                "PPKBLOB",
                                15
                            },
                            {
                                "XMLFILE",
                                16
                            },
                            {
                                "XMLBLOB",
                                17
                            }
                        };
                    }
                    // An exact, case-sensitive lookup. For example, "XMLFILE" finds 16, which the
                    // switch sends through SetCertificateStoreTypeCode.
                    if (EnumCache.Yf.TryGetValue ((string) name, out int index)) {
                        switch (index) {
                            case 0:
                                SetCertificateStoreTypeCode (0);
                                return;
                            case 1:
                                SetCertificateStoreTypeCode (1);
                                return;
                            case 2:
                                SetCertificateStoreTypeCode (2);
                                return;
                            case 3:
                                SetCertificateStoreTypeCode (3);
                                return;
                            case 4:
                                SetCertificateStoreTypeCode (4);
                                return;
                            case 5:
                                SetCertificateStoreTypeCode (5);
                                return;
                            case 6:
                                SetCertificateStoreTypeCode (6);
                                return;
                            case 7:
                                SetCertificateStoreTypeCode (7);
                                return;
                            case 8:
                                SetCertificateStoreTypeCode (8);
                                return;
                            case 9:
                                SetCertificateStoreTypeCode (9);
                                return;
                            case 10:
                                SetCertificateStoreTypeCode (10);
                                return;
                            case 11:
                                SetCertificateStoreTypeCode (11);
                                return;
                            case 12:
                                SetCertificateStoreTypeCode (12);
                                return;
                            case 13:
                                SetCertificateStoreTypeCode (13);
                                return;
                            case 14:
                                SetCertificateStoreTypeCode (14);
                                return;
                            case 15:
                                SetCertificateStoreTypeCode (15);
                                return;
                            case 16:
                                SetCertificateStoreTypeCode (16);
                                return;
                            case 17:
                                SetCertificateStoreTypeCode (17);
                                return;
                        }
                    }
                }
                // Reached for unknown names or non-string normalization results.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cast through object throws InvalidCastException at run time if Wx yields a
        /// non-string value.
        /// </summary>
        public string GetCertificateStoreLocation () {
            return (string) (object) holder.t.GetOwner ().Wx ();
        }
        /// <summary>
        /// Forwards to Y on the owner holder.
        /// </summary>
        public void SetCertificateStoreLocation (string value) {
            try {
                holder.t.GetOwner ().Y (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads WT on the owner holder.
        /// </summary>
        public string GetCertificateStorePassword () {
            return holder.t.GetOwner ().WT ();
        }
        /// <summary>
        /// Reads TE on the owner holder.
        /// </summary>
        public string GetCertificateStoreAlias () {
            return holder.t.GetOwner ().TE ();
        }
        /// <summary>
        /// Reads TD on the owner holder.
        /// </summary>
        public string GetCertificateStoreSecret () {
            return holder.t.GetOwner ().TD ();
        }
        /// <summary>
        /// Reads To. SetCertificateStoreSubject writes through o(string).
        /// </summary>
        public string GetCertificateStoreSubject () {
            return holder.t.GetOwner ().To ();
        }
        /// <summary>
        /// Reads Tr on the owner holder.
        /// </summary>
        public string GetCertificateStoreThumbprint () {
            return holder.t.GetOwner ().Tr ();
        }
        /// <summary>
        /// Forwards to o(string) on the owner holder.
        /// </summary>
        public void SetCertificateStoreSubject (string value) {
            try {
                holder.t.GetOwner ().o (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads TH. SetCertificateStoreFlags writes through P(int).
        /// </summary>
        public int GetCertificateStoreFlags () {
            return holder.t.GetOwner ().TH ();
        }
        /// <summary>
        /// Calls the integer P overload on the owner holder.
        /// </summary>
        public void SetCertificateStoreFlags (int value) {
            try {
                holder.t.GetOwner ().P (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tu on the owner holder.
        /// </summary>
        public string GetCertificateStoreExtra () {
            return holder.t.GetOwner ().Tu ();
        }
        /// <summary>
        /// Reads Wc on the holder from GetCachedSslCertificate. This class never installs that
        /// holder, so these methods act on whatever object the client keeps there.
        /// </summary>
        public string GetCertificateStoreRaw () {
            return holder.t.GetCachedSslCertificate ().Wc ();
        }
        /// <summary>
        /// Returns P() from the cached holder.
        /// </summary>
        public byte[] GetCertificateStoreRawBytes () {
            return holder.t.GetCachedSslCertificate ().P ();
        }
        /// <summary>
        /// A non-null array is passed through CloneValue, then written through K on the cached
        /// holder.
        /// </summary>
        public void SetCertificateStoreRawBytes (byte[] value) {
            try {
                holder.t.GetCachedSslCertificate ().K (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 293, 354) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The range goes to BufferHelper.F, and the result goes to K on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawRange (byte[] f, int j, int k) {
            try {
                holder.t.GetCachedSslCertificate ().K (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The text goes through BufferHelper.Ux, and the result goes to K.
        /// </summary>
        public void SetCertificateStoreRawText (string value) {
            try {
                holder.t.GetCachedSslCertificate ().K (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Wo, the accessor that GetSshKeyAlgorithm and GetCertificateAlgorithm read on the
        /// other two holders.
        /// </summary>
        public string GetCertificateStoreRawHash () {
            return holder.t.GetCachedSslCertificate ().Wo ();
        }
        /// <summary>
        /// Reads WB, the accessor the other two groups expose as their Comment getters.
        /// </summary>
        public string GetCertificateStoreRawAlgorithm () {
            return holder.t.GetCachedSslCertificate ().WB ();
        }
        /// <summary>
        /// Calls l, the setter the other two groups expose as SetSshKeyPath and SetCertificatePath.
        /// </summary>
        public void SetCertificateStoreRawAlgorithmText (string value) {
            try {
                holder.t.GetCachedSslCertificate ().l (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tg, which the other groups expose as their Passphrase getters.
        /// </summary>
        public string GetCertificateStoreRawComment () {
            return holder.t.GetCachedSslCertificate ().Tg ();
        }
        /// <summary>
        /// Reads WP, which the other groups expose as their Host getters.
        /// </summary>
        public string GetCertificateStoreRawPath () {
            return holder.t.GetCachedSslCertificate ().WP ();
        }
        /// <summary>
        /// Reads TQ, which the other groups expose as their User getters.
        /// </summary>
        public string GetCertificateStoreRawPassphrase () {
            return holder.t.GetCachedSslCertificate ().TQ ();
        }
        /// <summary>
        /// Reads Wz on the cached holder.
        /// </summary>
        public bool IsCertificateStoreRawEncrypted () {
            return holder.t.GetCachedSslCertificate ().Wz ();
        }
        /// <summary>
        /// Reads WF on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawFormat () {
            return holder.t.GetCachedSslCertificate ().WF ();
        }
        /// <summary>
        /// Reads TW. SetCertificateStoreRawPublic writes through J.
        /// </summary>
        public string GetCertificateStoreRawPublic () {
            return holder.t.GetCachedSslCertificate ().TW ();
        }
        /// <summary>
        /// Reads TB on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawPrivate () {
            return holder.t.GetCachedSslCertificate ().TB ();
        }
        /// <summary>
        /// Forwards to J on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawPublic (string value) {
            try {
                holder.t.GetCachedSslCertificate ().J (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tm on the cached holder.
        /// </summary>
        public int GetCertificateStoreRawBits () {
            return holder.t.GetCachedSslCertificate ().Tm ();
        }
        /// <summary>
        /// Reads Ta on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawDescription () {
            return holder.t.GetCachedSslCertificate ().Ta ();
        }
        /// <summary>
        /// Reads Tc on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawLabel () {
            return holder.t.GetCachedSslCertificate ().Tc ();
        }
        /// <summary>
        /// Returns c() from the cached holder.
        /// </summary>
        public byte[] GetCertificateStoreRawData () {
            return holder.t.GetCachedSslCertificate ().c ();
        }
        /// <summary>
        /// A non-null array is passed through CloneValue before c(byte[]) receives it.
        /// </summary>
        public void SetCertificateStoreRawDataBytes (byte[] value) {
            try {
                holder.t.GetCachedSslCertificate ().c (value != null ? (byte[]) EncryptingStream.CloneValue<Array> (value, 832, 775) : null);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The range goes to BufferHelper.F, and the result goes to c.
        /// </summary>
        public void SetCertificateStoreRawDataRange (byte[] f, int j, int k) {
            try {
                holder.t.GetCachedSslCertificate ().c (BufferHelper.F (f, j, k));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The text goes through BufferHelper.Ux, and the result goes to c.
        /// </summary>
        public void SetCertificateStoreRawDataText (string value) {
            try {
                holder.t.GetCachedSslCertificate ().c (BufferHelper.Ux (value));
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads the no-argument o. The paired setter below writes through F.
        /// </summary>
        public string GetCertificateStoreRawHashValue () {
            return holder.t.GetCachedSslCertificate ().o ();
        }
        /// <summary>
        /// Forwards to F on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawHashValue (string value) {
            try {
                holder.t.GetCachedSslCertificate ().F (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads r on the cached holder, which uses the same 18 codes.
        /// </summary>
        public int GetCertificateStoreRawTypeCode () {
            return holder.t.GetCachedSslCertificate ().r ();
        }
        /// <summary>
        /// Same mapping again, applied to the cached holder. For example, 0 gives "USER" and 1
        /// gives "MACHINE".
        /// </summary>
        public string GetCertificateStoreRawType () {
            int code;
            try {
                code = GetCertificateStoreRawTypeCode ();
                switch (code) {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    default:
                        throw new OpmlException ("The Enum value '" + code + "' is invalid.");
                }
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Sends the code to a(value) on the cached holder without a range check.
        /// </summary>
        public void SetCertificateStoreRawTypeCode (int value) {
            try {
                holder.t.GetCachedSslCertificate ().a (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Resolves names through the Yz table, the third copy of the 18-entry store map.
        /// </summary>
        public void SetCertificateStoreRawTypeByName (string value) {
            try {
                if (value == null) {
                    throw new OpmlException ("The Enum string value can't be null.");
                }
                IComparable name = MelmeTro.unauth_rst.NormalizeName<string> (value, 556, 634);
                if (name is System.String) {
                    // Filled on first use and kept in its own static field.
                    if (EnumCache.Yz == null) {
                        EnumCache.Yz = new Dictionary<string, int> (18) {
                            {
                                "USER",
                                0
                            },
                            {
                                "MACHINE",
                                1
                            },
                            {
                                "PFXFILE",
                                2
                            },
                            {
                                "PFXBLOB",
                                3
                            },
                            {
                                "JKSFILE",
                                4
                            },
                            {
                                "JKSBLOB",
                                5
                            },
                            {
                                "PEMKEY_FILE",
                                6
                            },
                            {
                                "PEMKEY_BLOB",
                                7
                            },
                            {
                                "PUBLIC_KEY_FILE",
                                8
                            },
                            {
                                "PUBLIC_KEY_BLOB",
                                9
                            },
                            {
                                "SSHPUBLIC_KEY_BLOB",
                                10
                            },
                            {
                                "P7BFILE",
                                11
                            },
                            {
                                "P7BBLOB",
                                12
                            },
                            {
                                "SSHPUBLIC_KEY_FILE",
                                13
                            },
                            {
                                "PPKFILE",
                                14
                            },
                            {
                                "PPKBLOB",
                                15
                            },
                            {
                                "XMLFILE",
                                16
                            },
                            {
                                "XMLBLOB",
                                17
                            }
                        };
                    }
                    // An exact, case-sensitive lookup. For example, "JKSBLOB" finds 5, which the
                    // switch sends through SetCertificateStoreRawTypeCode.
                    if (EnumCache.Yz.TryGetValue ((string) name, out int index)) {
                        switch (index) {
                            case 0:
                                SetCertificateStoreRawTypeCode (0);
                                return;
                            case 1:
                                SetCertificateStoreRawTypeCode (1);
                                return;
                            case 2:
                                SetCertificateStoreRawTypeCode (2);
                                return;
                            case 3:
                                SetCertificateStoreRawTypeCode (3);
                                return;
                            case 4:
                                SetCertificateStoreRawTypeCode (4);
                                return;
                            case 5:
                                SetCertificateStoreRawTypeCode (5);
                                return;
                            case 6:
                                SetCertificateStoreRawTypeCode (6);
                                return;
                            case 7:
                                SetCertificateStoreRawTypeCode (7);
                                return;
                            case 8:
                                SetCertificateStoreRawTypeCode (8);
                                return;
                            case 9:
                                SetCertificateStoreRawTypeCode (9);
                                return;
                            case 10:
                                SetCertificateStoreRawTypeCode (10);
                                return;
                            case 11:
                                SetCertificateStoreRawTypeCode (11);
                                return;
                            case 12:
                                SetCertificateStoreRawTypeCode (12);
                                return;
                            case 13:
                                SetCertificateStoreRawTypeCode (13);
                                return;
                            case 14:
                                SetCertificateStoreRawTypeCode (14);
                                return;
                            case 15:
                                SetCertificateStoreRawTypeCode (15);
                                return;
                            case 16:
                                SetCertificateStoreRawTypeCode (16);
                                return;
                            case 17:
                                SetCertificateStoreRawTypeCode (17);
                                return;
                        }
                    }
                }
                // Reached for unknown names or non-string normalization results, quoting the
                // caller's value.
                throw new OpmlException ("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// The cast through object throws InvalidCastException for a non-string value from Wx.
        /// </summary>
        public string GetCertificateStoreRawLocation () {
            return (string) (object) holder.t.GetCachedSslCertificate ().Wx ();
        }
        /// <summary>
        /// Forwards to Y on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawLocation (string value) {
            try {
                holder.t.GetCachedSslCertificate ().Y (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Same cast through object, here over WT.
        /// </summary>
        public string GetCertificateStoreRawPassword () {
            return (string) (object) holder.t.GetCachedSslCertificate ().WT ();
        }
        /// <summary>
        /// Reads TE on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawAlias () {
            return holder.t.GetCachedSslCertificate ().TE ();
        }
        /// <summary>
        /// Reads TD on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawSecret () {
            return holder.t.GetCachedSslCertificate ().TD ();
        }
        /// <summary>
        /// Reads To. SetCertificateStoreRawSubject writes through o(string).
        /// </summary>
        public string GetCertificateStoreRawSubject () {
            return holder.t.GetCachedSslCertificate ().To ();
        }
        /// <summary>
        /// Reads Tr on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawThumbprint () {
            return holder.t.GetCachedSslCertificate ().Tr ();
        }
        /// <summary>
        /// Forwards to o(string) on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawSubject (string value) {
            try {
                holder.t.GetCachedSslCertificate ().o (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads TH. The setter below uses P(int).
        /// </summary>
        public int GetCertificateStoreRawFlags () {
            return holder.t.GetCachedSslCertificate ().TH ();
        }
        /// <summary>
        /// Calls the integer P overload on the cached holder.
        /// </summary>
        public void SetCertificateStoreRawFlags (int value) {
            try {
                holder.t.GetCachedSslCertificate ().P (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Reads Tu on the cached holder.
        /// </summary>
        public string GetCertificateStoreRawExtra () {
            return holder.t.GetCachedSslCertificate ().Tu ();
        }
        /// <summary>
        /// Casts the client to ScriptSession, which throws InvalidCastException if holder.t is not
        /// one, and returns its IsRunningOnMono result.
        /// </summary>
        public int GetConnectionState () {
            return ((ScriptSession) holder.t).IsRunningOnMono ();
        }
        /// <summary>
        /// Writes through SetTimeoutValue, the call whose initial value of 60 the constructor set.
        /// </summary>
        public void SetConnectionState (int value) {
            try {
                holder.t.SetTimeoutValue (value);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns the bytes from Qo without translating exceptions.
        /// </summary>
        public byte[] GetConnectionData () {
            return holder.t.Qo ();
        }
        /// <summary>
        /// Returns the string from QS without translating exceptions.
        /// </summary>
        public string GetConnectionName () {
            return holder.t.QS ();
        }
        /// <summary>
        /// Both strings go to U unchanged, and an OpmlException is wrapped.
        /// </summary>
        public void SetConnectionPair (string f, string j) {
            try {
                holder.t.U (f, j);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Forwards a name and value pair to SetParameter, wrapping OpmlException.
        /// </summary>
        public void SetConnectionOption (string f, string j) {
            try {
                holder.t.SetParameter (f, j);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Unlike most getters, this one wraps OpmlException. The cast through object throws
        /// InvalidCastException for a non-string result, and that exception is not wrapped.
        /// </summary>
        public string GetConnectionValue (string f) {
            try {
                return (string) (object) holder.t.QueryProperty (f);
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Calls WaitBriefly on the client and wraps any OpmlException.
        /// </summary>
        public void ResetConnection () {
            try {
                holder.t.WaitBriefly ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns GetAuthorizationHeader through an object cast. Only OpmlException is converted.
        /// </summary>
        public string GetConnectionInfo () {
            try {
                return (string) (object) holder.t.GetAuthorizationHeader ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Returns BuildAuthorizationUrl through an object cast, wrapping OpmlException.
        /// </summary>
        public string GetConnectionDetails () {
            try {
                return (string) (object) holder.t.BuildAuthorizationUrl ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Calls Interrupt on the client, wrapping OpmlException.
        /// </summary>
        public void ConnectConnection () {
            try {
                holder.t.Interrupt ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Calls BeginDisconnect on the client, wrapping OpmlException.
        /// </summary>
        public void DisconnectConnection () {
            try {
                holder.t.BeginDisconnect ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Calls StartLoopbackServer. EndConnection calls the matching StopLoopbackServer.
        /// </summary>
        public void BeginConnection () {
            try {
                holder.t.StartLoopbackServer ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Calls StopLoopbackServer, wrapping OpmlException.
        /// </summary>
        public void EndConnection () {
            try {
                holder.t.StopLoopbackServer ();
            } catch (OpmlException ex) {
                OpmlException e = ex;
                throw new AgentWrapperException (e);
            }
        }
        /// <summary>
        /// Forwards to OnConnected. The method is virtual, so an override that skips the base call
        /// stops the listener from hearing this event.
        /// </summary>
        public virtual void WriteColumnTag (int e, string m) {
            if (listener != null) listener.OnConnected (e, m);
        }
        /// <summary>
        /// Forwards the status text, code and message to OnConnectionStatus in the same order.
        /// </summary>
        public virtual void WriteColumnNamed (string s, int e, string m) {
            if (listener != null) listener.OnConnectionStatus (s, e, m);
        }
        /// <summary>
        /// Forwards to OnDisconnected when a listener is set.
        /// </summary>
        public virtual void WriteColumnKey (int e, string o) {
            if (listener != null) listener.OnDisconnected (e, o);
        }
        /// <summary>
        /// Forwards the count to OnEndTransfer when a listener is set.
        /// </summary>
        public virtual void WriteColumnCount (int e) {
            if (listener != null) listener.OnEndTransfer (e);
        }
        /// <summary>
        /// Forwards the code and text to OnError. With no listener the error is dropped, not
        /// thrown.
        /// </summary>
        public virtual void WriteColumnValue (int e, string o) {
            if (listener != null) listener.OnError (e, o);
        }
        /// <summary>
        /// Forwards one name and value pair to OnHeader.
        /// </summary>
        public virtual void WriteColumnText (string u, string v) {
            if (listener != null) listener.OnHeader (u, v);
        }
        /// <summary>
        /// Passes both arrays by reference to OnHeaders, so the listener sees the caller's own
        /// array objects.
        /// </summary>
        public virtual void WriteColumnPairs (string[] n, string[] v) {
            if (listener != null) listener.OnHeaders (n, v);
        }
        /// <summary>
        /// Forwards three values to OnLog in the same order.
        /// </summary>
        public virtual void WriteColumnRange (int e, string m, string p) {
            if (listener != null) listener.OnLog (e, m, p);
        }
        /// <summary>
        /// The bool array is passed by reference. Elements the listener sets in OnRedirect are
        /// visible to the caller after this returns.
        /// </summary>
        public virtual void WriteColumnFlags (string t, bool[] r) {
            if (listener != null) listener.OnRedirect (t, r);
        }
        /// <summary>
        /// Forwards two strings and two arrays to OnMessage, passing the arrays by reference.
        /// </summary>
        public virtual void WriteColumnMap (string u, string t, string[] m, string[] c) {
            if (listener != null) listener.OnMessage (u, t, m, c);
        }
        /// <summary>
        /// Forwards six values to OnSetCookie in the order received.
        /// </summary>
        public virtual void WriteColumnRecord (string i, string h, string u, string q, string w, bool s) {
            if (listener != null) listener.OnSetCookie (i, h, u, q, w, s);
        }
        /// <summary>
        /// The bool array is passed by reference, so elements the listener sets in
        /// OnSSLServerAuthentication are visible to the caller afterwards.
        /// </summary>
        public virtual void WriteBaseBinary (byte[] c, string v, string i, string o, bool[] a) {
            if (listener != null) listener.OnSSLServerAuthentication (c, v, i, o, a);
        }
        /// <summary>
        /// Forwards a single string to OnSSLStatus.
        /// </summary>
        public virtual void WriteBase (string e) {
            if (listener != null) listener.OnSSLStatus (e);
        }
        /// <summary>
        /// Forwards the size to OnStartTransfer.
        /// </summary>
        public virtual void WriteColumnSize (int e) {
            if (listener != null) listener.OnStartTransfer (e);
        }
        /// <summary>
        /// Forwards three values to OnStatus in the same order.
        /// </summary>
        public virtual void WriteColumnEntry (string v, int e, string r) {
            if (listener != null) listener.OnStatus (v, e, r);
        }
        /// <summary>
        /// Forwards the block arguments to OnTransfer. The byte array is passed by reference, not
        /// rebuilt.
        /// </summary>
        public virtual void WriteColumnBlock (int m, long e, int h, byte[] r) {
            if (listener != null) listener.OnTransfer (m, e, h, r);
        }
        #endregion
    }
}
