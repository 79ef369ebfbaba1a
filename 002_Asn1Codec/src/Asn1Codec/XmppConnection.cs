/*
 * Implements an XMPP client session on top of FileTransferClient. It opens the XML stream and
 * negotiates TLS, then SASL or legacy IQ authentication, then compression, resource binding and
 * the IM session. After login it exchanges messages, presence, roster changes, registration
 * requests and in-band file transfers. Outgoing text goes through SendXml, which echoes it into
 * one stream parser and writes the bytes, deflated when compression is active; incoming bytes go
 * through RaiseDataReceived into a second parser whose callbacks HandleStreamOpened,
 * HandleIncomingElement and HandleStreamClosed dispatch each stanza. Request/reply calls use
 * SendAndWait: ExpectReply records the expected reply tags, and HandleIncomingElement clears
 * state.IsExportable when a matching element arrives, which ends the wait loop. Per-stream flags
 * live in fields and in the shared state object, and ResetStreams must run before every new stream
 * header.
 */
using System;
using System.Collections;
using System.Data;
using System.Configuration;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    /// <summary>
    /// Implements IPathSink because state.IssuerKey is built with this object as its sink, so the
    /// Write* methods at the end receive the pieces of an HTML body while SetBody converts it into
    /// plainBody and htmlBody.
    /// </summary>
    internal sealed class XmppConnection : FileTransferClient, IPathSink
    {
        #region XmppConstants
        // ----------------------------------------
        // XMPP agent error codes

        public const int ProtocolError = 600;
        /// <summary>
        /// These codes are carried by OpmlException or passed to event callbacks;
        /// ServerDisconnected is what SendAndWait throws when the link drops while a reply is still
        /// awaited and the caller did not ask to tolerate that.
        /// </summary>
        public const int ServerDisconnected = 601;
        public const int InvalidState = 602;
        public const int InvalidXml = 603;
        public const int InvalidServerResponse = 604;
        /// <summary>
        /// Thrown by ParseFeatures when the server marks starttls as required but the base class
        /// reports the mode inactive or the connection mode is SslNoneMode.
        /// </summary>
        public const int TlsRequired = 605;
        /// <summary>
        /// Thrown by ConnectToServer when the mode calls for starttls after the stream opens but
        /// ParseFeatures never saw a usable starttls feature.
        /// </summary>
        public const int SslRequired = 606;
        public const int AuthenticationFailed = 607;
        /// <summary>
        /// NoFileSource is thrown by SendFile2 when neither a local file path nor a send stream is
        /// set; FileTransferFailed covers file read, write and naming failures.
        /// </summary>
        public const int NoFileSource = 610;
        public const int FileTransferFailed = 611;
        public const int UnknownFileSession = 612;
        public const int FileTransferClosed = 613;

        public const int StateIdle7 = 0;
        public const int StateConnecting2 = 1;
        public const int StateOpening = 2;
        public const int StateSecured = 3;

        /// <summary>
        /// Matched against the starttls feature in ParseFeatures and against the proceed reply that
        /// StartTls waits for before switching to TLS.
        /// </summary>
        private const String TlsNamespace = "urn:ietf:params:xml:ns:xmpp-tls";

        /// <summary>
        /// Every SASL element sent and awaited uses this namespace, and every namespace entry of
        /// the SASL reply arrays built in the static constructor is this value.
        /// </summary>
        private const String SaslNamespace = "urn:ietf:params:xml:ns:xmpp-sasl";

        private const String BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";

        private const String SessionNamespace = "urn:ietf:params:xml:ns:xmpp-session";

        /// <summary>
        /// Paired with the stream:error tag in StreamErrorNamespaces, which SendAndWait recognizes
        /// by reference to skip its disconnect check.
        /// </summary>
        private const String StreamsNamespace = "http://etherx.jabber.org/streams";

        // ----------------------------------------
        // Supported XMPP Protocol Extensions

        private const String IqAuthNamespace = "jabber:iq:auth";

        private const String RegisterNamespace = "jabber:iq:register";

        private const String RosterNamespace = "jabber:iq:roster";

        private const String DataFormsNamespace = "jabber:x:data";

        private const String CompressNamespace = "http://jabber.org/features/compress";

        private const String PingNamespace = "urn:xmpp:ping";

        private const String DiscoInfoNamespace = "http://jabber.org/protocol/disco#info";

        private const String SiNamespace = "http://jabber.org/protocol/si";

        /// <summary>
        /// In-band bytestreams are the only stream method this class offers in an SI file offer and
        /// the only one it accepts in an incoming offer.
        /// </summary>
        private const String IbbNamespace = "http://jabber.org/protocol/ibb";

        /// <summary>
        /// Delivery receipts are requested, answered and advertised in disco#info only while the
        /// EnableMessageDeliveryReceipts setting (state.IsTrusted) is true.
        /// </summary>
        private const String ReceiptsNamespace = "urn:xmpp:receipts";

        private const String DelayNamespace = "urn:xmpp:delay";

        /// <summary>
        /// FirstIndex is the start of array scans; SecondIndex is 1 because the child selectors
        /// built as "[n]" or "mechanism[n]" count from 1.
        /// </summary>
        private const int FirstIndex = 0;

        private const int SecondIndex = 1;

        // ----------------------------------------
        // SSL start modes

        private const int SslAutoMode = 0;

        /// <summary>
        /// Connection modes compared with GetConnectionMode in ConnectToServer: implicit starts SSL
        /// right after the socket connects, explicit requires starttls after the stream opens, auto
        /// chooses by port (DefaultPort means starttls, any other port means implicit), and none
        /// makes a required starttls fail in ParseFeatures.
        /// </summary>
        private const int SslImplicitMode = 1;

        private const int SslExplicitMode = 2;

        private const int SslNoneMode = 3;

        /// <summary>
        /// Index of "error" in MessageTypeNames; HandleMessage compares the parsed type index with
        /// it to decide whether to read the error child.
        /// </summary>
        private const int ErrorMessageType = 4;
        #endregion

        #region Constants
        // All of these tags are actually SASL Extensions
        // that allow the user to authenticate a variety
        // of different ways.
        private const String MechDigestMd5 = "SASL/DIGEST-MD5";

        /// <summary>
        /// Mechanism strings use the same "SASL/" prefix that ParseFeatures puts in front of each
        /// offered mechanism name, so Authenticate can compare configured and offered entries
        /// directly.
        /// </summary>
        private const String MechPlain = "SASL/PLAIN";

        private const String MechNtlm = "SASL/NTLM";

        private const String MechGssapi = "SASL/GSSAPI";

        private const String MechFacebook = "SASL/X-FACEBOOK-PLATFORM";

        private const String MechMessengerOAuth = "SASL/X-MESSENGER-OAUTH2";

        private const String MechExternal = "SASL/EXTERNAL";

        /// <summary>
        /// The two AuthIQ entries never come from a mechanisms list; ParseFeatures adds both when
        /// the server offers the iq-auth feature, and HandleStreamOpened adds both for streams
        /// without version 1.0.
        /// </summary>
        private const String IqDigest = "AuthIQ/Digest";

        private const String IqPlaintext = "AuthIQ/Plaintext";

        /// <summary>
        /// Besides being the initial port, DefaultPort decides auto mode in ConnectToServer: on
        /// this port the client uses starttls, on any other port it starts SSL implicitly.
        /// </summary>
        private const int DefaultPort = 5222;

        private const int SslPort = 5223;

        internal const int ModeAuto = 0;
        internal const int ModeSasl = 1;
        internal const int ModeIq = 2;
        internal const int ModeTls = 3;
        internal const int ModeCompressed = 4;

        // ----------------------------------------
        // XML entities

        private const char EntityLt = '\u0001';

        /// <summary>
        /// Private marker characters: WritePathList hands them to the HTML parser in place of the
        /// five named entities, so WriteText and WritePathTriple can tell an escaped character from
        /// real markup and emit the entity again in htmlBody.
        /// </summary>
        private const char EntityGt = '\u0002';

        private const char EntityAmp = '\u0003';

        private const char EntityNbsp = '\u0004';

        private const char EntityQuot = '\u0005';

        // ----------------------------------------
        // Presence states

        public const int LogOutgoing = 0;
        /// <summary>
        /// Direction values passed to OnStatus: outgoing XML, incoming XML, plain status lines.
        /// LogIncoming (1) also serves as the initial presence code, which indexes "chat" in
        /// ShowValues.
        /// </summary>
        public const int LogIncoming = 1;
        public const int LogStatus = 2;
        public const int LogWarning = 3;
        public const int LogError = 4;
        #endregion

        #region Variables

        /// <summary>
        /// Closing tag sent by CloseXmlStreams to end the outgoing stream.
        /// </summary>
        private static String StreamEnd;

        private static byte[] StreamEndBytes;

        /// <summary>
        /// True between sending the stream header in OpenXmlStreams and sending the closing tag;
        /// DisconnectFromServer does the orderly shutdown only while it is set.
        /// </summary>
        private bool streamOpen;

        /// <summary>
        /// Empty expectation arrays passed by SendIq; with no tags to match, HandleIncomingElement
        /// ends the wait on the iq result whose id equals lastId or on any non-iq element.
        /// </summary>
        private static String[] EmptyTags;

        /// <summary>
        /// Each reply tag array pairs index by index with its namespace array, and
        /// HandleIncomingElement matches a reply only when both the namespace and the tag at the
        /// same index agree.
        /// </summary>
        private static String[] DigestReplyTags;

        private static String[] DigestReplyNamespaces;

        private static String[] SaslReplyTags;

        private static String[] SaslReplyNamespaces;

        private static String[] NtlmReplyTags;

        private static String[] NtlmReplyNamespaces;

        private static String[] GssapiReplyTags;

        private static String[] GssapiReplyNamespaces;

        /// <summary>
        /// SendAndWait compares these two arrays by reference, not content, to learn that the
        /// caller is waiting for a stream error.
        /// </summary>
        private static String[] StreamErrorTags;

        private static String[] StreamErrorNamespaces;

        /// <summary>
        /// Set by ParseFeatures when the server lists the session feature; ConnectToServer then
        /// sends the session iq after binding.
        /// </summary>
        private bool sessionRequired;

        private bool mechanismsDone;

        /// <summary>
        /// When true (the default), ConnectToServer requests the roster after login; changed
        /// through the RetrieveRoster setting.
        /// </summary>
        private bool retrieveRoster;

        /// <summary>
        /// When true, ConnectToServer negotiates compression after authentication, provided the
        /// server listed at least one compression method.
        /// </summary>
        private bool useCompression;

        /// <summary>
        /// Set only when the server offers starttls and the base class reports its mode active;
        /// reset for every new stream.
        /// </summary>
        private bool tlsAvailable;

        /// <summary>
        /// The account address: HostPart is sent as the username, PathPart is the resource and
        /// FullAddress is used as the from attribute.
        /// </summary>
        private ResourceAddress jid;

        /// <summary>
        /// Records that the server domain was filled in by SetServerDomain, so a later host change
        /// can clear it again without touching a domain the user set explicitly.
        /// </summary>
        private bool domainFromHost;

        /// <summary>
        /// Holds the value DigestAuthenticator.GetResponseAuth returns after the second DIGEST-MD5
        /// challenge.
        /// </summary>
        private String responseAuth;

        /// <summary>
        /// Both arrays are indexed by the presence code 0 to 4: ShowValues gives the text of the
        /// show element, PresenceDescriptions the default status text.
        /// </summary>
        private static String[] ShowValues;

        private static String[] PresenceDescriptions;

        /// <summary>
        /// Every recognized authentication method, in the order Authenticate tries them when the
        /// configured list is this array.
        /// </summary>
        private static String[] AllAuthMethods;

        /// <summary>
        /// Kept only for the DefaultAuthMethods setting; it is parsed with ParseAuthMethods like
        /// the main list.
        /// </summary>
        private String[] defaultAuthMethods;

        internal static String[] SubscriptionNames;

        /// <summary>
        /// Plain-text and HTML parts of the next outgoing message; SetBody fills them and
        /// SendMessage clears them after building the stanza.
        /// </summary>
        private String plainBody;

        private String htmlBody;

        /// <summary>
        /// Non-null only while SetBody converts an HTML body; AppendText and AppendChar skip a null
        /// builder, so the sink callbacks do nothing outside that conversion.
        /// </summary>
        private TextBuilder2 htmlBuilder;

        /// <summary>
        /// True between a PRE start tag and its end tag, which keeps WriteText from collapsing
        /// whitespace in the plain-text output.
        /// </summary>
        private bool inPreformatted;

        private static String[] MessageTypeNames;

        /// <summary>
        /// The most recent id from NextIqId or NextMessageId; HandleIncomingElement ends an iq wait
        /// only when the result carries this id.
        /// </summary>
        private String lastId;

        /// <summary>
        /// Namespaces of the reply SendAndWait is waiting for, paired index by index with
        /// state.AlternativeNames; both are cleared once a match arrives.
        /// </summary>
        private String[] expectedNamespaces;

        /// <summary>
        /// Non-null after StartCompression; SendXml deflates through it and RaiseDataReceived
        /// inflates through it until the stream closes.
        /// </summary>
        private DeflateCodec compressor;

        /// <summary>
        /// The owner when it implements IFullSink; every Notify, Raise and On method checks it for
        /// null, so without it all events are dropped.
        /// </summary>
        private IFullSink events;

        private String downloadDirectory;

        /// <summary>
        /// Source stream for SendFile2; when set it takes precedence and SetSendStream clears the
        /// local file path.
        /// </summary>
        private StreamAdapter sendStream;

        private bool overwrite;

        /// <summary>
        /// Bytes read per in-band data chunk in SendNextChunk and the block-size announced in the
        /// IBB open request; defaults to 4096.
        /// </summary>
        private int blockSize;

        /// <summary>
        /// Shared state object whose fields hold XMPP data: PublicKey lists offered authentication
        /// methods, PrivateKey offered compression methods, Signer the roster, CertificateChain the
        /// active transfers, Properties the registration fields and IsExportable whether a reply is
        /// pending.
        /// </summary>
        private SetOfObjectEncoder.CertificateRequestState state;
        #endregion

        /// <summary>
        /// Turns a comma list into known method names; "*" selects every method. Only entries equal
        /// to a name in AllAuthMethods are kept, so for the parts SASL/PLAIN and bogus the result
        /// holds only SASL/PLAIN.
        /// </summary>
        public static String[] ParseAuthMethods(String methods)
        {
            String[] result;

            // Returns the shared static array itself rather than a copy, which lets
            // GetAuthMethodsText recognize "*" by reference.
            if (String.Equals(methods, "*"))
            {
                result = XmppConnection.AllAuthMethods;
            }
            else
            {
                String[] parts = BufferHelper.Y(methods, ",", true);
                EntryList list = new EntryList();

                // The result follows the input order, not AllAuthMethods order, so the caller's
                // order becomes the preference order in Authenticate; a name listed twice is kept
                // twice.
                for (int index = 0; index < parts.Length; index++)
                {
                    for (int known = 0; known < XmppConnection.AllAuthMethods.Length; known++)
                    {
                        if (BufferHelper.EqualsOrdinal(parts[index], XmppConnection.AllAuthMethods[known]))
                        {
                            list.Add(XmppConnection.AllAuthMethods[known]);
                        }
                    }
                }

                result = (String[])list.ToArray(typeof(String));
            }

            return result;
        }

        /// <summary>
        /// Sets every field to its idle value, builds the four parsers and applies defaults through
        /// Initialize; the base constructor runs first with the same owner and context.
        /// </summary>
        public XmppConnection(object owner, object context) : base(owner, context)
        {
            state = new SetOfObjectEncoder.CertificateRequestState();

            streamOpen = false;
            state.PublicKey = new EntryList();
            state.SubjectName = null;
            state.IssuerName = null;
            state.SubjectKey = null;
            state.IssuerKey = null;
            state.IsCa = false;
            state.PathLength = 0;
            state.IsSigned = false;
            state.PrivateKey = new EntryList();
            sessionRequired = false;
            mechanismsDone = false;
            state.IsValid = false;
            retrieveRoster = true;
            useCompression = false;
            tlsAvailable = false;
            jid = new ResourceAddress("", "", "");
            state.Properties = new System.Collections.Hashtable();
            state.CommonName = "";
            RemoteName = "";
            LocalName = "";
            domainFromHost = false;
            state.Signer = new EntryList();
            Extension = "";
            state.EmailAddress = "";
            responseAuth = "";
            Encoding = "";
            // Initial presence is code 1, so a fresh connection announces show "chat" with the
            // status "Available for Chat."
            ReplyCode = XmppConnection.LogIncoming;
            state.OrganizationName = XmppConnection.PresenceDescriptions[XmppConnection.LogIncoming];
            state.HasExtensions = false;
            // Stored by reference, so until SetAuthMethods is called GetAuthMethodsText reports
            // "*".
            state.KeyUsages = XmppConnection.AllAuthMethods;
            // Default methods are IQ digest before IQ plaintext; this list is only exposed through
            // the DefaultAuthMethods setting.
            defaultAuthMethods = new String[] { XmppConnection.IqDigest, XmppConnection.IqPlaintext };
            state.Issuer = new TextBuilder2();
            ReplyText = "";
            state.Subject = "";
            plainBody = "";
            htmlBody = "";
            state.Thumbprint = "";
            state.FriendlyName = "";
            state.Parent = null;
            htmlBuilder = null;
            state.IsRoot = false;
            inPreformatted = false;
            state.SerialText = "";
            state.KeySize = 0;
            state.KeyType = 0;
            ErrorCode = 0;
            lastId = "";
            state.HasPrivateKey = false;
            state.IsExportable = false;
            state.AlternativeNames = null;
            expectedNamespaces = null;
            state.IsCritical = true;
            compressor = null;
            events = null;
            ErrorText = "";
            Username = "";
            state.IsEncoded = true;
            Passphrase = "";
            downloadDirectory = "";
            sendStream = null;
            Salt = "";
            state.KeyFormat = null;
            overwrite = false;
            state.CertificateChain = new EntryList();
            blockSize = 4096;
            state.IsTrusted = false;
            Nonce = "";
            state.ValidityDays = 0;

            // Events are raised only if the owner implements IFullSink; AssignCallbacks can supply
            // another owner later.
            if (owner is IFullSink)
            {
                events = (IFullSink)owner;
            }

            Settings.c("utf-8");
            Settings.w("utf-8");

            // SubjectName receives a copy of every outgoing string in SendXml; IssuerName is fed
            // incoming bytes and reports to this object; SubjectKey builds a tree of each incoming
            // stanza for the XPath reads; IssuerKey parses HTML bodies for SetBody.
            state.SubjectName = new StreamParser(null, context);
            state.SubjectName.SetIgnoreEntities(false);

            state.IssuerName = new StreamParser(this, context);
            state.IssuerName.SetIgnoreEntities(false);

            state.SubjectKey = new XmlParser(null, context);
            state.SubjectKey.SetIgnoreEntities(false);

            state.IssuerKey = new XmlParser(this, context);
            state.IssuerKey.SetIgnoreEntities(false);

            // An OpmlException from applying the defaults is swallowed, so construction always
            // completes even if some defaults were not applied.
            try
            {
                this.Initialize();
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Restores the per-stream parser state and flags without touching configuration.
        /// </summary>
        public override void ResetState()
        {
            this.ResetStreams();
        }

        /// <summary>
        /// Rebinds the event sink when the owner changes, then lets the base class record the owner
        /// as well.
        /// </summary>
        public override void AssignCallbacks(object owner)
        {
            if (owner is IFullSink)
            {
                events = (IFullSink)owner;
            }

            base.AssignCallbacks(owner);
        }

        /// <summary>
        /// Disposes the four parsers created in the constructor before the base class releases its
        /// own resources.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (state.SubjectName != null)
            {
                state.SubjectName.Dispose();
            }

            if (state.IssuerName != null)
            {
                state.IssuerName.Dispose();
            }

            if (state.SubjectKey != null)
            {
                state.SubjectKey.Dispose();
            }

            if (state.IssuerKey != null)
            {
                state.IssuerKey.Dispose();
            }

            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// Looks up a registration field in state.Properties; with create set, a missing field is
        /// added with an empty value so UpdateRegistration can fill it.
        /// </summary>
        public NamedValue2 GetRosterItem(String name, bool create)
        {
            KeyBase item = (NamedValue2)SocketHelper.g(state.Properties, name);

            if (!(item is NamedValue2) && create)
            {
                item = new NamedValue2(name, "");
                SocketHelper.S(state.Properties, name, (NamedValue2)item);
            }

            return (NamedValue2)item;
        }

        /// <summary>
        /// Returns the live registration field table, not a copy; callers that change it change
        /// what UpdateRegistration sends.
        /// </summary>
        public System.Collections.Hashtable IsSecurityBypassed()
        {
            return state.Properties;
        }

        public String GetSessionObject()
        {
            return state.CommonName;
        }

        public void SetTls12SupportedGroups(String value)
        {
            state.CommonName = value;
        }

        /// <summary>
        /// Builds the authentication identity: the user part plus "@" and the first domain found in
        /// this order: an explicit host, a resource name that differs from GetServer, a server name
        /// that differs from the default domain. With the user "user" and none of these set, the
        /// result is just "user".
        /// </summary>
        public String GetError()
        {
            String address = jid.HostPart;
            String domain = "";

            if (!String.IsNullOrEmpty(Extension))
            {
                domain = Extension;
            }
            else if (!BufferHelper.EqualsOrdinal(RemoteName, this.GetServer()))
            {
                domain = RemoteName;
            }
            else if (!BufferHelper.EqualsOrdinal(LocalName, this.GetDefaultDomain()))
            {
                domain = LocalName;
            }

            if (!String.IsNullOrEmpty(domain))
            {
                address = address + "@" + domain;
            }

            return address;
        }

        public String AcquireMasterThread()
        {
            return jid.HostPart;
        }

        /// <summary>
        /// The user part cannot change while connected; the host and resource are passed back
        /// unchanged to ReconfigureJid.
        /// </summary>
        public void SetAuthHeader(String user)
        {
            if (IsConnected())
            {
                throw new OpmlException(602, "Cannot change User while connected.");
            }

            ReconfigureJid(user, IsAbsoluteTimeout(), GetSyncRoot());
        }

        /// <summary>
        /// Returns the value set by SetResource when non-empty, otherwise the domain of the parsed
        /// address.
        /// </summary>
        public String IsWindowsPlatform()
        {
            String domain;

            if (!String.IsNullOrEmpty(RemoteName))
            {
                domain = RemoteName;
            }
            else
            {
                domain = jid.DomainPart;
            }

            return domain;
        }

        public void SetResource(String value)
        {
            RemoteName = value != null ? value : "";
        }

        /// <summary>
        /// An explicit server name wins; otherwise the remote host set through SetServerDomain is
        /// used, so the stream header targets the host itself.
        /// </summary>
        public String GetServer()
        {
            String server;

            if (!String.IsNullOrEmpty(LocalName))
            {
                server = LocalName;
            }
            else
            {
                server = this.GetDefaultDomain();
            }

            return server;
        }

        /// <summary>
        /// An explicit server name clears domainFromHost, so a later SetServerDomain call cannot
        /// overwrite it.
        /// </summary>
        public void SetServer(String value)
        {
            LocalName = value != null ? value : "";
            domainFromHost = false;
        }

        public String IsAbsoluteTimeout()
        {
            return Extension;
        }

        public void SetHost(String value)
        {
            Extension = value != null ? value : "";
        }

        public String GetRecordFile()
        {
            return state.EmailAddress;
        }

        public void SetPassword(String value)
        {
            state.EmailAddress = value;
        }

        public String GetSyncRoot()
        {
            return jid.PathPart;
        }

        /// <summary>
        /// The resource can only change while disconnected; the user and domain are kept.
        /// </summary>
        public void SetTls13SupportedGroups(String resource)
        {
            if (IsConnected())
            {
                throw new OpmlException(602, "Cannot change Resource while connected.");
            }

            ReconfigureJid(this.AcquireMasterThread(), this.IsWindowsPlatform(), resource);
        }

        /// <summary>
        /// Parses an address relative to the current domain, so a bare name is completed with it.
        /// </summary>
        public ResourceAddress CreateJabberId(String address)
        {
            return new ResourceAddress(address, this.IsWindowsPlatform());
        }

        public String GetPollInterval()
        {
            return jid.FullAddress;
        }

        /// <summary>
        /// Clears the old address before parsing, so parts that are empty in the new call do not
        /// keep earlier values.
        /// </summary>
        public void ReconfigureJid(String user, String domain, String resource)
        {
            jid.ResetFields();
            jid.Parse(user, domain, resource);
        }

        public int GetTls13KeyShareGroups()
        {
            return ReplyCode;
        }

        /// <summary>
        /// The code must be 0 to 4 because it indexes PresenceDescriptions here and ShowValues in
        /// SendPresence.
        /// </summary>
        public void SetPresenceCode(int code)
        {
            SetPresence(code, PresenceDescriptions[code]);
        }

        public bool ThrowPendingErrors()
        {
            return state.HasExtensions;
        }

        /// <summary>
        /// Sends presence only when connected and IgnorePresence (state.IsValid) is false. Going
        /// available sends a bare presence followed by the show and status presence; going
        /// unavailable sends an unavailable presence only if the session was available. The flag is
        /// stored either way.
        /// </summary>
        public void SetAvailable(bool available)
        {
            if (IsConnected() && !state.IsValid)
            {
                if (available)
                {
                    this.SendXml("<presence/>");
                    SetPresence(ReplyCode, state.OrganizationName);
                }
                else if (state.HasExtensions)
                {
                    this.SendXml("<presence type='unavailable'/>");
                }
            }

            state.HasExtensions = available;
        }

        public String GetStatusText()
        {
            return state.OrganizationName;
        }

        public void SetStatusText(String text)
        {
            SetPresence(ReplyCode, text);
        }

        /// <summary>
        /// A reference check against AllAuthMethods reports "*"; any other list is joined with
        /// commas.
        /// </summary>
        public String GetAuthMethodsText()
        {
            String text;

            if (state.KeyUsages == AllAuthMethods)
            {
                text = "*";
            }
            else
            {
                text = BufferHelper.hP(state.KeyUsages, ",");
            }

            return text;
        }

        /// <summary>
        /// Replaces the preferred method list and throws when nothing in the input was recognized.
        /// </summary>
        public void SetAuthMethods(String methods)
        {
            String[] parsed = XmppConnection.ParseAuthMethods(methods);
            state.KeyUsages = parsed;

            if (state.KeyUsages.Length == 0)
            {
                String message = "Invalid argument: authentication method list contained no recognizable methods.";
                throw new OpmlException(202, message);
            }
        }

        public String GetDefaultAuthMethods()
        {
            return BufferHelper.hP(defaultAuthMethods, ",");
        }

        public void SetDefaultAuthMethods(String methods)
        {
            defaultAuthMethods = XmppConnection.ParseAuthMethods(methods);
        }

        /// <summary>
        /// The default domain is simply the remote host.
        /// </summary>
        public String GetDefaultDomain()
        {
            return GetRemoteHost();
        }

        /// <summary>
        /// For the two listed host names the server domain is set to a fixed value and marked as
        /// derived; switching to another host clears that derived value, while a domain set with
        /// SetServer is left alone.
        /// </summary>
        public void SetServerDomain(String host)
        {
            SetRemoteHost(host);

            if (BufferHelper.EqualsOrdinal(host, "talk.google.com") || BufferHelper.EqualsOrdinal(host, "talkx.l.google.com"))
            {
                this.SetServer("gmail.com");
                domainFromHost = true;
            }
            else if (domainFromHost)
            {
                this.SetServer("");
                domainFromHost = false;
            }
        }

        public int GetPortNumber()
        {
            return this.GetRemotePort();
        }

        public void SetPortNumber(int port)
        {
            this.SetRemotePort(port);
        }

        public String GetRawXml()
        {
            return state.Issuer.ToText();
        }

        /// <summary>
        /// Raw XML appended verbatim to the next message; it is replaced under the lock and cleared
        /// by SendMessage.
        /// </summary>
        public void SetRawXml(String xml)
        {
            lock (this.SyncRoot)
            {
                state.Issuer.SetLength(0);
                state.Issuer.Append((xml == null ? "" : xml));
            }
        }

        public String GetThreadId()
        {
            return ReplyText;
        }

        /// <summary>
        /// Thread, subject, type and raw XML are changed under SyncRoot so they cannot change while
        /// SendMessage is building a stanza.
        /// </summary>
        public void SetThreadId(String thread)
        {
            lock (this.SyncRoot)
            {
                ReplyText = thread;
            }
        }

        public String GetSubject()
        {
            return state.Subject;
        }

        public void SetSubject(String subject)
        {
            lock (this.SyncRoot)
            {
                state.Subject = (subject);
            }
        }

        public int GetMessageType()
        {
            return state.KeySize;
        }

        /// <summary>
        /// The type indexes MessageTypeNames in SendMessage, so only 0 to 4 produce a stanza.
        /// </summary>
        public void SetMessageType(int type)
        {
            lock (this.SyncRoot)
            {
                state.KeySize = type;
            }
        }

        public String GetMessageBody()
        {
            return plainBody;
        }

        public void SetMessageBodyText(String text)
        {
            plainBody = text;
        }

        public String GetRawBody()
        {
            return htmlBody;
        }

        /// <summary>
        /// With ParseHTML (state.IsRoot) enabled the body is parsed as HTML: htmlBuilder collects
        /// the markup again and state.Parent collects a plain-text rendering through the sink
        /// callbacks; otherwise the text is stored as the HTML part unchanged.
        /// </summary>
        public void SetBody(String body)
        {
            if (state.IsRoot)
            {
                htmlBuilder = new TextBuilder2();
                state.Parent = new TextBuilder2();

                // Parsing runs the Write* callbacks of this class, which fill the two builders
                // created just above.
                state.IssuerKey.WriteTextString(body);
                htmlBody = (htmlBuilder.ToText());
                plainBody = (state.Parent.ToText());
            }
            else
            {
                htmlBody = body;
            }
        }

        public String GetLastRawTag()
        {
            return state.Thumbprint;
        }

        public String GetDelayStamp()
        {
            return state.FriendlyName;
        }

        public String GetLocalFilePath()
        {
            return Passphrase;
        }

        public void SetLocalFilePath(String path)
        {
            Passphrase = path;
        }

        public String GetSaveDirectory()
        {
            return downloadDirectory;
        }

        public void SetSaveDirectory(String path)
        {
            downloadDirectory = path;
        }

        /// <summary>
        /// Returns the roster entry at the index, first creating an empty entry if the slot is
        /// null.
        /// </summary>
        public ConnectionSettings GetBuddy(int index)
        {
            this.EnsureBuddy(index);
            return (ConnectionSettings)state.Signer.GetItem(index);
        }

        private void SetBuddy(int index, ConnectionSettings buddy)
        {
            this.EnsureBuddy(index);
            state.Signer[index] = (object)(buddy);
        }

        /// <summary>
        /// Throws for an index outside the roster and fills a null slot with a new
        /// ConnectionSettings, so callers never see null.
        /// </summary>
        private void EnsureBuddy(int index)
        {
            if (!(index >= 0 && index < state.Signer.GetCount()))
            {
                throw new OpmlException(202, "Invalid XMPPBuddyIndex.");
            }

            if (state.Signer.GetItem(index) == null)
            {
                state.Signer[index] = (object)(new ConnectionSettings(this));
            }
        }

        public EntryList GetBuddyList()
        {
            return state.Signer;
        }

        public int GetBuddyCount()
        {
            return state.Signer.GetCount();
        }

        /// <summary>
        /// Sends the entry's address, name and groups through UpdateBuddy, which merges the groups
        /// into any matching entry and pushes the result to the server.
        /// </summary>
        public void PublishBuddy(ConnectionSettings buddy)
        {
            UpdateBuddy(buddy.GetAddressText(), buddy.GetDivFlag(), buddy.GetToken());
        }

        /// <summary>
        /// Removing by index sends a roster remove for that entry's address, since empty groups
        /// mean a full removal in RemoveBuddy.
        /// </summary>
        public void RemoveBuddyAt(int index)
        {
            this.RemoveBuddy(GetBuddy(index).GetAddressText(), "", "");
        }

        /// <summary>
        /// Handles named settings: for each, when config.i() is true the current value is returned
        /// as text, otherwise the new value is stored and an empty string is returned at the end.
        /// Unknown names go to the base class.
        /// </summary>
        protected internal override String ApplyConfigProperty(IConfigReader config)
        {
            if (config.r("MessageXML"))
            {
                if (config.i())
                {
                    return this.GetLastRawTag();
                }
            }
            else if (config.r("ParseHTML"))
            {
                if (config.i())
                {
                    return "" + state.IsRoot;
                }

                state.IsRoot = config.a();
            }
            else if (config.r("AuthorizationIdentity"))
            {
                if (config.i())
                {
                    return this.GetSessionObject();
                }

                this.SetTls12SupportedGroups(config.K());
            }
            else if (config.r("DefaultAuthMethods"))
            {
                if (config.i())
                {
                    return this.GetDefaultAuthMethods();
                }

                this.SetDefaultAuthMethods(config.K());
            }
            else if (config.r("IgnorePresence"))
            {
                if (config.i())
                {
                    return "" + state.IsValid;
                }

                state.IsValid = config.a();
            }
            else if (config.r("RetrieveRoster"))
            {
                if (config.i())
                {
                    return "" + retrieveRoster;
                }

                retrieveRoster = config.a();
            }
            else if (config.r("UseCompression"))
            {
                if (config.i())
                {
                    return "" + useCompression;
                }

                useCompression = config.a();
            }
            else if (config.r("SendSubscriptionResponse"))
            {
                if (config.i())
                {
                    return "" + state.IsCritical;
                }

                state.IsCritical = config.a();
            }
            else if (config.r("FireAsMessage"))
            {
                if (config.i())
                {
                    // The stored list carries a comma at both ends, which is removed again before
                    // it is returned.
                    return (!String.IsNullOrEmpty(state.SerialText)) ? BufferHelper.o(state.SerialText, 1, state.SerialText.Length - 1) : state.SerialText;
                }

                // Wrapping the list in commas lets HandleMessage look for ",code," without
                // matching part of a longer code; the value 500,503 is stored as ",500,503,".
                state.SerialText = "," + config.K() + ",";
            }
            else if (config.r("FacebookAccessToken") || config.r("AccessToken"))
            {
                if (config.i())
                {
                    return this.ErrorText;
                }

                this.ErrorText = config.K();
            }
            else if (config.r("FacebookAppId") || config.r("ClientId"))
            {
                // The client id goes into Username, which the X-FACEBOOK-PLATFORM mechanism sends
                // as api_key.
                if (config.i())
                {
                    return this.Username;
                }

                this.Username = config.K();
            }
            else if (config.r("EscapeNameAndGroup"))
            {
                if (config.i())
                {
                    return "" + state.IsEncoded;
                }

                state.IsEncoded = config.a();
            }
            else if (config.r("Overwrite"))
            {
                if (config.i())
                {
                    return "" + overwrite;
                }

                overwrite = config.a();
            }
            else if (config.r("BlockSize"))
            {
                if (config.i())
                {
                    return "" + blockSize;
                }

                blockSize = config.c();
            }
            else if (config.r("EnableMessageDeliveryReceipts"))
            {
                if (config.i())
                {
                    return "" + state.IsTrusted;
                }

                state.IsTrusted = config.a();
            }
            else if (config.r("MessageDeliveryReceiptId"))
            {
                // Read-only: the receipt id is set by HandleMessage and cleared after the message
                // event, so a write is ignored.
                if (config.i())
                {
                    return this.Nonce;
                }
            }
            else if (config.r("MessageId"))
            {
                // ErrorCode is the counter NextMessageId increments, so setting it chooses the
                // seed for later message ids.
                if (config.i())
                {
                    return "" + ErrorCode;
                }

                ErrorCode = config.c();
            }
            else if (config.r("MessageDelayTimestamp"))
            {
                if (config.i())
                {
                    return this.GetDelayStamp();
                }
            }
            else
            {
                return base.ApplyConfigProperty(config);
            }

            return "";
        }

        /// <summary>
        /// Clears the domain part, sets the user and password, starts a new deadline and connects;
        /// on failure it disconnects before rethrowing, so no half-open session remains.
        /// </summary>
        public void LoginWithCredentials(String user, String password)
        {
            jid.DomainPart = "";
            SetAuthHeader(user);
            SetPassword(password);
            UpdateDeadline();

            try
            {
                this.ConnectToServer();
            }
            catch (OpmlException error)
            {
                this.DisconnectFromServer();
                throw error;
            }
        }

        /// <summary>
        /// Applies defaults: the resource string, linger, a timeout of 20, connection mode 3 (the
        /// SslNoneMode value) and DefaultPort, then clears the stream state.
        /// </summary>
        private void Initialize()
        {
            SetTls13SupportedGroups("IP*Works! XMPP Agent");
            SetLinger(true);
            SetTimeoutValue(20);

            preferredMode = (2);

            // An empty host also clears any server domain that an earlier host had supplied.
            SetServerDomain("");
            SetConnectionMode(3);
            SetPortNumber(XmppConnection.DefaultPort);

            this.ResetStreams();
        }

        /// <summary>
        /// Restores the parsers and per-stream flags for a new stream. It must run before each new
        /// stream header (at connect, after TLS, after SASL success and after compression), because
        /// XMPP restarts the stream there and the old features, ids and parser state no longer
        /// apply.
        /// </summary>
        private void ResetStreams()
        {
            state.IssuerName.CloseDocument();
            state.IssuerName.SetBuildDomFlag(false);
            state.IssuerName.SetDocumentFlag(true);
            state.SubjectName.CloseDocument();
            state.SubjectName.SetBuildDomFlag(false);
            state.SubjectName.SetDocumentFlag(true);
            state.SubjectKey.ResetDocument();
            state.SubjectKey.SetContentCapture(true);
            state.SubjectKey.SetBuildDomFlag(true);
            Encoding = "";
            state.PathLength = 0;
            state.IsSigned = false;
            sessionRequired = false;
            tlsAvailable = false;
            mechanismsDone = false;
            state.HasPrivateKey = false;
            state.KeyType = 0;
            lastId = "";
            ResponseText = "";
            state.IsExportable = false;
            streamOpen = false;
            state.IsCa = false;
            // Offered authentication and compression methods are cleared so the next features
            // element starts an empty list.
            state.PublicKey.TruncateTo(0);
            state.PrivateKey.TruncateTo(0);
        }

        /// <summary>
        /// Connecting always runs the full login; disconnecting goes through StartConnection(false)
        /// and only while connected.
        /// </summary>
        public void ToggleConnection(bool connect)
        {
            if (connect)
            {
                ConnectToServer();
            }
            else if (IsConnected())
            {
                StartConnection(false);
            }
        }

        /// <summary>
        /// Runs the whole login under SyncRoot: socket, optional implicit SSL, stream open,
        /// optional starttls, authentication, optional compression, bind, session, roster and
        /// initial presence. Each step waits for its reply, so the order matters: authentication
        /// needs the features that arrive after the stream opens, and bind needs the stream
        /// reopened after SASL success.
        /// </summary>
        public void ConnectToServer()
        {
            lock (this.SyncRoot)
            {
                try
                {
                    this.ResetStreams();

                    handshakeStep = 0;

                    // Implicit SSL applies in SslImplicitMode, or in SslAutoMode on any port other
                    // than DefaultPort; with mode 0 and port 5223 the value is true.
                    bool implicitSsl = GetConnectionMode() == XmppConnection.SslImplicitMode || (GetConnectionMode() == XmppConnection.SslAutoMode && !(GetRemotePort() == XmppConnection.DefaultPort));

                    OnStatus(XmppConnection.LogStatus, "Connecting to server.");

                    // Seeds the ValidityDays counter that RaiseConnectionError uses to decide
                    // which code-0 connection events reach the owner: 1 with implicit SSL, 0
                    // without.
                    state.ValidityDays = implicitSsl ? 1 : 0;

                    ProcessConnection(true, true);

                    int mode = GetConnectionMode();

                    if (mode == XmppConnection.SslImplicitMode || (mode == XmppConnection.SslAutoMode && GetRemotePort() != XmppConnection.DefaultPort))
                    {
                        // SSL has to be up before the stream header, since in this mode the server
                        // expects TLS from the first byte.
                        StartSsl();
                    }

                    OnStatus(XmppConnection.LogStatus, "Opening XML streams.");

                    // Returns only after the server's stream header and its features have been
                    // processed.
                    this.OpenXmlStreams();

                    mode = GetConnectionMode();

                    // Explicit mode, or auto mode on DefaultPort, needs starttls; without an
                    // offered starttls the login stops with SslRequired.
                    if (mode == XmppConnection.SslExplicitMode || (mode == XmppConnection.SslAutoMode && GetRemotePort() == XmppConnection.DefaultPort))
                    {
                        if (tlsAvailable)
                        {
                            StartTls();
                        }
                        else
                        {
                            throw new OpmlException(XmppConnection.SslRequired, "User requires SSL, but the server does not support it.");
                        }
                    }

                    this.Authenticate();

                    // Compression is attempted only when it was requested and the features listed
                    // at least one method.
                    if (useCompression && state.PrivateKey.GetCount() > 0)
                    {
                        StartCompression();
                    }

                    // The server listed the bind feature, so the resource is bound now.
                    if (state.IsSigned)
                    {
                        OnStatus(XmppConnection.LogStatus, "Binding resource.");

                        this.IsModeActive();
                    }

                    if (sessionRequired)
                    {
                        OnStatus(XmppConnection.LogStatus, "Initiating IM session.");

                        this.GetRecvBufferSize();
                    }

                    if (retrieveRoster)
                    {
                        this.GetCachedSslCertificate();
                    }

                    OnStatus(XmppConnection.LogStatus, "Setting status to 'available'.");

                    // Going available sends the initial presence and stores the available flag.
                    this.SetAvailable(true);

                    OnStatus(XmppConnection.LogStatus, "Login complete.");
                }
                finally
                {
                    // Cleanup runs whether login succeeds or throws.
                    FinishConnectCleanup();
                }
            }
        }

        /// <summary>
        /// Ends the session in order: a new deadline, close transfers, unavailable presence,
        /// closing tag; the socket is then closed in the finally block even when one of those steps
        /// throws. Nothing happens unless a stream is open and the socket connected.
        /// </summary>
        public void DisconnectFromServer()
        {
            lock (this.SyncRoot)
            {
                if (streamOpen && IsConnected())
                {
                    try
                    {
                        UpdateDeadline();

                        this.CloseTransfers();

                        SetAvailable(false);

                        this.CloseXmlStreams();
                    }
                    finally
                    {
                        this.BeginDisconnect();

                        // Waits for the socket to report disconnected before resetting the
                        // deadline.
                        while (IsConnected())
                        {
                            WaitUntilDeadline();
                        }

                        DeadlineTicks = (0L);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the stream header and waits until HandleStreamOpened has set state.IsCa and the
        /// features are processed (state.HasPrivateKey). For a server without version 1.0 both are
        /// set by HandleStreamOpened alone.
        /// </summary>
        public void OpenXmlStreams()
        {
            String header = "<?xml version='1.0'?><stream:stream to='" + (this.GetServer()) + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
            SendXml(header);

            streamOpen = true;

            lock (this.SyncRoot)
            {
                while (!state.IsCa || !state.HasPrivateKey)
                {
                    WaitUntilDeadline();
                }
            }
        }

        /// <summary>
        /// Ends the document state in both parsers before sending the closing tag, then drops the
        /// compressor so later data is neither deflated nor inflated.
        /// </summary>
        public void CloseXmlStreams()
        {
            if (streamOpen)
            {
                state.SubjectName.SetDocumentFlag(false);
                state.IssuerName.SetDocumentFlag(false);

                SendXml(XmppConnection.StreamEnd);
                streamOpen = false;

                if (compressor != null)
                {
                    compressor.CloseStreams();
                    compressor = null;
                }
            }
        }

        /// <summary>
        /// Asks the server for its registration form; when not connected it opens a temporary
        /// stream to the given host and disconnects afterwards even if the request fails. The reply
        /// fields are stored by ParseRegistrationFields through HandleIq.
        /// </summary>
        public void SendRegisterRequest(String host)
        {
            bool notConnected;
            String request;

            lock (this.SyncRoot)
            {
                notConnected = !IsConnected();

                if (notConnected)
                {
                    this.ResetStreams();
                    UpdateDeadline();
                    SetServerDomain(host);
                    ProcessConnection(true, true);
                    this.OpenXmlStreams();
                }

                // The to attribute is added only when a server name was set explicitly; otherwise
                // the request has no to attribute.
                request = "<iq type='get' id='" + (NextIqId()) + ("'");

                if (!String.IsNullOrEmpty(LocalName))
                {
                    request = request + (" to='") + ((this.GetServer())) + ("'");
                }

                request = request + ("><query xmlns='") + (XmppConnection.RegisterNamespace) + ("'/></iq>");

                try
                {
                    this.SendAndWait(request, "iq", "", false);
                }
                finally
                {
                    if (notConnected)
                    {
                        this.DisconnectFromServer();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the registration table with the children of the query, keyed by element name;
        /// instructions and the data form are skipped. Parser errors are rethrown as InvalidXml.
        /// </summary>
        private void ParseRegistrationFields()
        {
            int count, index;
            String name;

            try
            {
                state.Properties.Clear();
                state.SubjectKey.CheckXPath("/iq/query");

                count = state.SubjectKey.GetChildNodes().GetCount();

                // Children are read by 1-based position, matching the "[n]" selector.
                for (index = 1; index <= count; index++)
                {
                    state.SubjectKey.CheckXPath("/iq/query/[" + (index) + ("]"));

                    name = state.SubjectKey.GetNodeValueText();

                    if (!(BufferHelper.EqualsOrdinal(name, "instructions") || IsElement("x", XmppConnection.DataFormsNamespace)))
                    {
                        SocketHelper.S(state.Properties, name, new NamedValue2(name, state.SubjectKey.GetNodeNamespace()));
                    }
                }
            }
            catch (OpmlException error)
            {
                String message = "XML data is invalid: " + (OpmlException.GetErrorText(error));
                throw new OpmlException(XmppConnection.InvalidXml, message);
            }
        }

        public void AddRosterEntry(String name, String value)
        {
            SocketHelper.S(state.Properties, name, new NamedValue2(name, jid.Origin));
        }

        /// <summary>
        /// Submits the registration form, opening a temporary stream when not connected. Empty
        /// username and password fields are filled from the current user and password, and only
        /// fields with a non-empty value are sent as elements.
        /// </summary>
        public void UpdateRegistration(String host)
        {
            bool notConnected;
            NamedValue2 user;
            NamedValue2 password;
            TextBuilder2 fields;
            System.Collections.IEnumerator keys;
            String request;

            lock (this.SyncRoot)
            {
                notConnected = !IsConnected();

                if (notConnected)
                {
                    this.ResetStreams();
                    UpdateDeadline();
                    SetServerDomain(host);
                    ProcessConnection(true, true);
                    this.OpenXmlStreams();
                }

                user = this.GetRosterItem("username", true);

                if (String.IsNullOrEmpty(user.ContributorUri()))
                {
                    user.SetValue(jid.HostPart);
                }

                password = this.GetRosterItem("password", true);

                if (String.IsNullOrEmpty(password.ContributorUri()))
                {
                    password.SetValue(state.EmailAddress);
                }

                fields = new TextBuilder2();

                // SocketHelper.S with one argument yields an enumerator over the keys of the
                // table, consumed with MoveNext.
                keys = SocketHelper.S(state.Properties);

                while (keys.MoveNext())
                {
                    NamedValue2 field = (NamedValue2)SocketHelper.g(state.Properties, keys.Current);

                    if (!String.IsNullOrEmpty(field.Value))
                    {
                        fields.Append("<" + field.Key + ">" + field.Value + "</" + field.Key + ">");
                    }
                }

                // Field values are inserted without escaping, so they must already be valid XML
                // text.
                request = "<iq type='set' to='" + (this.GetServer()) + ("' id='") + (NextIqId()) + ("'><query xmlns='") + (XmppConnection.RegisterNamespace) + ("'>") + (fields.ToText()) + ("</query></iq>");

                try
                {
                    this.SendAndWait(request, "iq", "", false);
                }
                finally
                {
                    if (notConnected)
                    {
                        this.DisconnectFromServer();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the account removal request and waits for a stream error rather than a result;
        /// passing StreamErrorTags by reference skips the disconnect check in SendAndWait, and the
        /// session is then closed.
        /// </summary>
        public void RemoveRegistration()
        {
            String request;

            request = "<iq type='set' id='" + (NextIqId()) + ("'><query xmlns='") + (XmppConnection.RegisterNamespace) + ("'><remove/></query></iq>");

            this.SendAndWait(request, StreamErrorTags, StreamErrorNamespaces, true);
            this.DisconnectFromServer();
        }

        /// <summary>
        /// Legacy authentication: asks the server which fields it needs, checks that an allowed
        /// method is offered, then answers every field of the form. useDigest chooses a digest
        /// answer; usePlaintext allows the password answer when no digest is offered.
        /// </summary>
        public void AuthenticateWithIq(bool useDigest, bool usePlaintext)
        {
            String request;
            bool digestOffered, passwordOffered;
            TextBuilder2 reply;

            request = "<iq type='get' id='" + NextIqId() + "'><query xmlns='" + XmppConnection.IqAuthNamespace + "'><username>" + (this.AcquireMasterThread()) + "</username></query></iq>";
            this.SendIq(request);

            // Moves to the query of the reply, which HandleIncomingElement has just parsed into
            // SubjectKey.
            state.SubjectKey.CheckXPath("/iq/query/");

            digestOffered = state.SubjectKey.HasXPathNode("digest");
            passwordOffered = state.SubjectKey.HasXPathNode("password");

            if (!(digestOffered || passwordOffered))
            {
                throw new OpmlException(XmppConnection.AuthenticationFailed, "Cannot authenticate using known IQ authentication methods.");
            }

            // Plaintext not allowed and no digest offered: nothing usable remains.
            if (!usePlaintext && !digestOffered)
            {
                throw new OpmlException(XmppConnection.AuthenticationFailed, "Cannot authenticate using digest IQ authentication.");
            }

            // Digest not chosen and no password field offered: nothing usable remains.
            if (!useDigest && !passwordOffered)
            {
                throw new OpmlException(XmppConnection.AuthenticationFailed, "Cannot authenticate using plaintext IQ authentication.");
            }

            int count = state.SubjectKey.GetChildNodes().GetCount();

            reply = new TextBuilder2();

            reply.Append("<iq type='set' id='" + (NextIqId()) + ("'>"));
            reply.Append("<query xmlns='" + XmppConnection.IqAuthNamespace + "'>");

            // Each field of the form is answered by position; a digest or password field that was
            // not chosen is left out, and any other field with a value is echoed back with that
            // value.
            for (int index = 1; index <= count; index++)
            {
                state.SubjectKey.CheckXPath("[" + (index) + ("]"));

                if (IsTag("resource"))
                {
                    if (!String.IsNullOrEmpty(GetSyncRoot()))
                    {
                        reply.Append("<resource>" + GetSyncRoot() + "</resource>");
                    }
                    else
                    {
                        reply.Append("<resource/>");
                    }
                }
                else if (IsTag("username"))
                {
                    reply.Append("<username>" + this.AcquireMasterThread() + "</username>");
                }
                else if (IsTag("digest") && useDigest)
                {
                    reply.Append("<digest>" + ComputeDigest() + "</digest>");
                }
                else if (IsTag("password") && !useDigest)
                {
                    reply.Append("<password>" + GetRecordFile() + "</password>");
                }
                else if (!String.IsNullOrEmpty(state.SubjectKey.GetNodeNamespace()))
                {
                    String tag = state.SubjectKey.GetNodeValueText();
                    reply.Append("<" + tag + ">" + state.SubjectKey.GetNodeNamespace() + "</" + tag + ">");
                }

                // Returns to the query element so the next "[n]" selector is relative to it.
                state.SubjectKey.CheckXPath("..");
            }

            reply.Append("</query>");
            reply.Append("</iq>");

            this.SendIq(reply.ToText());
        }

        /// <summary>
        /// Runs one SASL mechanism until the server answers success or failure. Success restarts
        /// the stream, because the server expects a new stream header after SASL; failure throws
        /// AuthenticationFailed, and any other final element throws InvalidServerResponse.
        /// </summary>
        private void AuthenticateSasl(String method)
        {
            this.OnStatus(XmppConnection.LogStatus, "Authenticating using " + method + ".");

            if (BufferHelper.EqualsOrdinal(method, "SASL/PLAIN"))
            {
                AuthenticatorBase authenticator = new PlainAuthenticator();
                // PLAIN sends the authentication identity, the password and the authorization
                // identity from state.CommonName in a single auth element.
                String token = BufferHelper.B(1, ((PlainAuthenticator)authenticator).ComputeResponse(this.GetError(), GetRecordFile(), state.CommonName));
                this.SendAndWait("<auth xmlns='" + XmppConnection.SaslNamespace + "' mechanism='PLAIN'>" + token + "</auth>", XmppConnection.SaslReplyTags, XmppConnection.SaslReplyNamespaces, false);
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/DIGEST-MD5"))
            {
                String response;

                // DIGEST-MD5 opens with an empty auth and waits for the challenge, whose value the
                // authenticator parses before computing the response.
                SendAndWait("<auth xmlns='" + (XmppConnection.SaslNamespace) + ("' mechanism='DIGEST-MD5'/>"), "challenge", XmppConnection.SaslNamespace, false);

                DigestAuthenticator authenticator = new DigestAuthenticator();

                authenticator.SetHandle(1);
                authenticator.SetUri("xmpp/" + (this.GetServer()));
                authenticator.ParseChallenge(state.SubjectKey.GetNodeNamespace());

                response = authenticator.ComputeResponse(this.AcquireMasterThread(), GetRecordFile(), state.CommonName);
                this.SendAndWait("<response xmlns='" + (XmppConnection.SaslNamespace) + ("'>") + (response.Replace("\r\n", "")) + ("</response>"), XmppConnection.DigestReplyTags, XmppConnection.DigestReplyNamespaces, false);

                // A second challenge is parsed for its response-auth value, stored in
                // responseAuth, and answered with an empty response to get the final success.
                if (IsElement("challenge", XmppConnection.SaslNamespace))
                {
                    authenticator.ParseChallenge(state.SubjectKey.GetNodeNamespace());
                    responseAuth = authenticator.GetResponseAuth();

                    this.SendAndWait("<response xmlns='" + (XmppConnection.SaslNamespace) + ("'/>"), XmppConnection.SaslReplyTags, XmppConnection.SaslReplyNamespaces, false);
                }
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/NTLM"))
            {
                SendAndWait("<auth xmlns='" + (XmppConnection.SaslNamespace) + ("' mechanism='NTLM'/>"), "challenge", XmppConnection.SaslNamespace, false);

                // NTLM can take several rounds; each challenge gets a new token until the server
                // sends success or failure.
                while (IsElement("challenge", XmppConnection.SaslNamespace))
                {
                    String challenge = state.SubjectKey.GetNodeNamespace();

                    // A challenge of "=" stands for an empty challenge and is passed on as an
                    // empty string.
                    if (String.Equals(challenge, "="))
                    {
                        challenge = "";
                    }

                    String token = GenerateNtlmToken("NTLM", this.AcquireMasterThread(), GetRecordFile(), this.GetServer(), challenge);

                    this.SendAndWait("<response xmlns='" + (XmppConnection.SaslNamespace) + ("'>") + (token) + ("</response>"), XmppConnection.NtlmReplyTags, XmppConnection.NtlmReplyNamespaces, false);
                }
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/GSSAPI"))
            {
                String spn;

                // The service principal comes from GetKerberosSpn and defaults to "XMPP/" plus the
                // remote host when empty.
                spn = GetKerberosSpn();

                if ((spn == null) || spn.Length == 0)
                {
                    spn = "XMPP/" + (GetRemoteHost());
                }

                String token = GenerateNtlmToken("Kerberos", this.AcquireMasterThread(), GetRecordFile(), spn, "");

                SendAndWait("<auth xmlns='" + (XmppConnection.SaslNamespace) + ("' mechanism='GSSAPI'>") + ((token)) + ("</auth>"), "challenge", XmppConnection.SaslNamespace, false);

                if (IsElement("challenge", XmppConnection.SaslNamespace))
                {
                    // The first challenge is answered with "=" (an empty response); a second
                    // challenge is answered with the token CompareNormalized computes from it and
                    // the user part.
                    this.SendAndWait("<response xmlns='" + (XmppConnection.SaslNamespace) + ("'>=</response>"), XmppConnection.GssapiReplyTags, XmppConnection.GssapiReplyNamespaces, false);

                    if (IsElement("challenge", XmppConnection.SaslNamespace))
                    {
                        token = this.CompareNormalized(state.SubjectKey.GetNodeNamespace(), this.AcquireMasterThread());

                        this.SendAndWait("<response xmlns='" + (XmppConnection.SaslNamespace) + ("'>") + ((token)) + ("</response>"), XmppConnection.GssapiReplyTags, XmppConnection.GssapiReplyNamespaces, false);
                    }
                }
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/X-FACEBOOK-PLATFORM"))
            {
                // The challenge is combined with access_token from ErrorText and api_key from
                // Username through ByteBuffer3 helpers before being sent as the response.
                SendAndWait("<auth xmlns='" + (XmppConnection.SaslNamespace) + ("' mechanism='X-FACEBOOK-PLATFORM'/>"), "challenge", XmppConnection.SaslNamespace, false);

                ByteBuffer3 buffer = new ByteBuffer3();

                buffer.x((BufferHelper.d(1, state.SubjectKey.GetNodeNamespace())));
                buffer.hV('&');
                buffer.Y('&');
                buffer.l("access_token=");
                buffer.l((BufferHelper.r(3, ErrorText)));
                buffer.Y('&');
                buffer.l("api_key=");
                buffer.l((BufferHelper.r(3, Username)));

                String token = BufferHelper.r(1, buffer.o());
                String response = "<response xmlns='" + (XmppConnection.SaslNamespace) + ("'>") + (token) + ("</response>");
                this.SendAndWait(response, XmppConnection.SaslReplyTags, XmppConnection.SaslReplyNamespaces, false);
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/X-MESSENGER-OAUTH2"))
            {
                // The access token from ErrorText is sent directly inside the auth element; this
                // request uses double quotes for its attributes.
                String request = "<auth xmlns=\"" + (XmppConnection.SaslNamespace) + ("\" mechanism=\"X-MESSENGER-OAUTH2\">") + (ErrorText) + ("</auth>");
                this.SendAndWait(request, XmppConnection.SaslReplyTags, XmppConnection.SaslReplyNamespaces, false);
            }
            else if (BufferHelper.EqualsOrdinal(method, "SASL/EXTERNAL"))
            {
                // EXTERNAL sends only the authentication identity.
                String request = "<auth xmlns='" + (XmppConnection.SaslNamespace) + ("' mechanism='EXTERNAL'>") + (BufferHelper.B(1, GetError())) + ("</auth>");
                this.SendAndWait(request, XmppConnection.SaslReplyTags, XmppConnection.SaslReplyNamespaces, false);
            }

            // The final element is whatever matched the last SendAndWait, still held in
            // SubjectKey.
            if (IsElement("failure", XmppConnection.SaslNamespace))
            {
                throw new OpmlException(XmppConnection.AuthenticationFailed, "SASL authentication failed.");
            }

            if (IsElement("success", XmppConnection.SaslNamespace))
            {
                OnStatus(XmppConnection.LogStatus, "SASL authentication succeeded. Reopening XML streams.");

                this.ResetStreams();
                this.OpenXmlStreams();
            }
            else
            {
                throw new OpmlException(XmppConnection.InvalidServerResponse, "Invalid server response during SASL authentication.");
            }
        }

        /// <summary>
        /// Picks the first configured method, in configured order, that the server offered, and
        /// runs it. When none match but an IQ method is configured, legacy authentication is still
        /// tried; otherwise AuthenticationFailed is thrown. Example: configured order
        /// SASL/DIGEST-MD5 then SASL/PLAIN with both offered selects DIGEST-MD5.
        /// </summary>
        private void Authenticate()
        {
            for (int method = XmppConnection.FirstIndex; method < state.KeyUsages.Length; method++)
            {
                for (int offered = XmppConnection.FirstIndex; offered < state.PublicKey.GetCount(); offered++)
                {
                    if (BufferHelper.EqualsOrdinal(state.KeyUsages[method], (String)(state.PublicKey.GetItem(offered))))
                    {
                        if (BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechDigestMd5) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechPlain) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechNtlm) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechGssapi) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechFacebook) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechMessengerOAuth) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.MechExternal))
                        {
                            this.AuthenticateSasl(state.KeyUsages[method]);
                        }
                        else if (BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqDigest) || BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqPlaintext))
                        {
                            AuthenticateWithIq(BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqDigest), BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqPlaintext));
                        }

                        // Returns after the first match, so later configured methods are never
                        // tried, even if the chosen one throws.
                        return;
                    }
                }
            }

            // Fallback: the server offered nothing matching, so legacy IQ authentication is tried
            // with whichever IQ variants are configured.
            bool digest = false;
            bool plaintext = false;

            for (int method = XmppConnection.FirstIndex; method < state.KeyUsages.Length; method++)
            {
                if (BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqDigest))
                {
                    digest = true;
                }
                else if (BufferHelper.EqualsOrdinal(state.KeyUsages[method], XmppConnection.IqPlaintext))
                {
                    plaintext = true;
                }
            }

            if (!(digest || plaintext))
            {
                String message = "Cannot authenticate using current AuthMethods.";
                throw new OpmlException(XmppConnection.AuthenticationFailed, message);
            }

            AuthenticateWithIq(digest, plaintext);
        }

        /// <summary>
        /// Looks for zlib among the offered compression methods; on a match it sends the compress
        /// request, switches to DeflateCodec and restarts the stream, since the server expects a
        /// new stream header once compression starts.
        /// </summary>
        private void StartCompression()
        {
            for (int index = 0; index < state.PrivateKey.GetCount(); index++)
            {
                if (BufferHelper.EqualsOrdinal("zlib", (String)(state.PrivateKey.GetItem(index))))
                {
                    SendIq("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");

                    compressor = new DeflateCodec();

                    this.ResetStreams();
                    this.OpenXmlStreams();
                }
            }
        }

        /// <summary>
        /// Binds the configured resource, or asks the server to choose one when none is set;
        /// HandleIq stores the address returned in the bind reply.
        /// </summary>
        public void IsModeActive()
        {
            String start = "<iq type='set' id='" + (NextIqId()) + ("'>");
            String bind = "";
            String resource = GetSyncRoot();

            if (!String.IsNullOrEmpty(resource))
            {
                bind = "<bind xmlns='" + (XmppConnection.BindNamespace) + ("'><resource>") + ((resource)) + ("</resource></bind>");
            }
            else
            {
                bind = "<bind xmlns='" + (XmppConnection.BindNamespace) + ("'/>");
            }

            SendIq(start + bind + "</iq>");
        }

        /// <summary>
        /// Starts the IM session the server asked for in its features.
        /// </summary>
        public void GetRecvBufferSize()
        {
            String request = "<iq type='set' id ='" + (NextIqId()) + ("'>") + ((("<session xmlns='" + (XmppConnection.SessionNamespace) + ("'/>")))) + ("</iq>");
            SendIq(request);
        }

        /// <summary>
        /// Requests the roster; HandleRoster replaces the buddy list when the result arrives.
        /// </summary>
        public void GetCachedSslCertificate()
        {
            this.OnStatus(XmppConnection.LogStatus, "Retrieving roster (buddy list).");

            String request = "<iq id='" + (NextIqId()) + ("' type='get'>") + ((("<query xmlns='" + (XmppConnection.RosterNamespace) + ("'/>")))) + ("</iq>");
            SendIq(request);
        }

        /// <summary>
        /// Builds a message from the pending thread, subject, bodies, raw XML and receipt request,
        /// clears those fields, and sends it. When not connected it logs in first, sends, waits
        /// once and disconnects. Returns the message id.
        /// </summary>
        public String SendMessage(String to)
        {
            bool notConnected;
            String id;

            lock (this.SyncRoot)
            {
                notConnected = !IsConnected();
                String toAttribute = " to='" + (CreateJabberId(to).FullAddress) + ("'");
                String fromAttribute = " from='" + (this.GetPollInterval()) + ("'");
                // state.KeySize must be 0 to 4 because it indexes MessageTypeNames.
                String typeAttribute = " type='" + (XmppConnection.MessageTypeNames[state.KeySize]) + ("'");
                id = "XMPPMessage" + (NextMessageId());
                String thread = "";
                String subject = "";
                String body = "";
                String receipt = "";

                if (!String.IsNullOrEmpty(ReplyText))
                {
                    thread = "<thread>" + (ReplyText) + ("</thread>");
                }

                if (!String.IsNullOrEmpty(state.Subject))
                {
                    subject = "<subject>" + (state.Subject) + ("</subject>");
                }

                // Plain text is escaped into the body; with only an HTML part an empty body
                // element is sent so the stanza still has a body.
                if (!String.IsNullOrEmpty(plainBody))
                {
                    body = "<body>" + ((EscapeXml(plainBody))) + ("</body>");
                }
                else if (!String.IsNullOrEmpty(htmlBody))
                {
                    body = "<body/>";
                }

                if (state.IsTrusted)
                {
                    receipt = "<request xmlns='" + (XmppConnection.ReceiptsNamespace) + ("'/>");
                }

                // htmlBody and the raw XML are inserted unescaped, so they must already be valid
                // XML.
                String message = "<message" + (toAttribute) + (fromAttribute) + (typeAttribute) + (" id='") + (id) + ("'>") + (thread) + (subject) + (body) + (htmlBody) + (state.Issuer.ToText()) + (receipt) + ("</message>");

                // The fields are cleared before sending, so a failed send does not leave them for
                // the next message.
                ReplyText = "";
                state.Subject = "";
                htmlBody = "";
                plainBody = "";

                state.Issuer.SetLength(0);

                if (notConnected)
                {
                    this.ConnectToServer();
                }

                this.SendXml(message);

                if (notConnected)
                {
                    WaitUntilDeadline();
                    this.DisconnectFromServer();
                }
            }

            return id;
        }

        public void SendRawXml(String xml)
        {
            this.SendXml(xml);
        }

        /// <summary>
        /// Accepts a subscription by sending subscribed, then sends a directed presence so the new
        /// contact sees the current state.
        /// </summary>
        public void ApproveSubscription(String address)
        {
            address = EscapeXml(CreateJabberId(address).Origin);
            this.SendXml("<presence to='" + (address) + ("' type='subscribed'/>"));
            this.SendXml("<presence to='" + (address) + ("'/>"));
        }

        public void RejectSubscription(String address)
        {
            this.SendXml("<presence to='" + (EscapeXml(CreateJabberId(address).Origin)) + ("' type='unsubscribed'/>"));
        }

        public void RequestSubscription(String address)
        {
            this.SendXml("<presence to='" + (CreateJabberId(address).Origin) + ("' type='subscribe'/>"));
        }

        public void CancelSubscription(String address)
        {
            this.SendXml("<presence to='" + (CreateJabberId(address).Origin) + ("' type='unsubscribe'/>"));
        }

        /// <summary>
        /// Sends a roster set for the entry with one group element per comma-separated group. With
        /// EscapeNameAndGroup (state.IsEncoded) true, groups, name and nickname are XML-escaped;
        /// otherwise they are inserted as given.
        /// </summary>
        public void PushRosterItem(ConnectionSettings buddy)
        {
            TextBuilder2 groups = new TextBuilder2();

            if (!String.IsNullOrEmpty(buddy.Token))
            {
                StringTokenizer tokens = new StringTokenizer(buddy.Token, ",");

                while (tokens.HasMoreTokens())
                {
                    String group = tokens.NextToken();

                    if (state.IsEncoded)
                    {
                        group = EscapeXml(group);
                    }

                    groups.Append("<group>" + group + "</group>");
                }
            }

            String request = "<iq from='" + (this.GetPollInterval()) + ("' type='set' id='") + (NextIqId()) + ("'><query xmlns='") + (XmppConnection.RosterNamespace) + ("'><item jid='") + (buddy.Address.Origin) + ("'") + ((!String.IsNullOrEmpty(buddy.Label)) ? (" name='" + ((state.IsEncoded ? EscapeXml(buddy.Label) : buddy.Label)) + ("'")) : "") + ((!String.IsNullOrEmpty(buddy.Identifier)) ? (" nickname='" + ((state.IsEncoded ? EscapeXml(buddy.Identifier) : buddy.Identifier)) + ("'")) : "") + (">") + (groups.ToText()) + ("</item></query></iq>");
            SendIq(request);
        }

        /// <summary>
        /// Linear scan of the roster; GetBuddy fills any empty slot it passes. Returns null when
        /// nothing matches.
        /// </summary>
        private ConnectionSettings FindBuddy(ResourceAddress address)
        {
            for (int index = 0; index < this.GetBuddyCount(); index++)
            {
                if (object.Equals(GetBuddy(index), address))
                {
                    return GetBuddy(index);
                }
            }

            return null;
        }

        /// <summary>
        /// Adds groups to a contact, creating a local entry with the given name when none matches.
        /// Existing groups come first, then new ones, without duplicates: if BufferHelper.hh yields
        /// Friends, Work and then Work, Family, the merged list is Friends, Work, Family. The
        /// result is pushed to the server.
        /// </summary>
        public void UpdateBuddy(String address, String name, String groups)
        {
            ResourceAddress resource = CreateJabberId(address);
            ConnectionSettings buddy = FindBuddy(resource);

            if (buddy == null)
            {
                buddy = new ConnectionSettings(this);
                buddy.Address = resource;
                buddy.Label = name;
            }

            String[] existing = BufferHelper.hh(buddy.GetToken(), ",");
            String[] added = BufferHelper.hh(groups, ",");

            EntryList merged = new EntryList();

            for (int index = 0; index < existing.Length; index++)
            {
                if (merged.IndexOf(existing[index]) < 0)
                {
                    merged.Add(existing[index]);
                }
            }

            for (int index = 0; index < added.Length; index++)
            {
                if (merged.IndexOf(added[index]) < 0)
                {
                    merged.Add(added[index]);
                }
            }

            buddy.Token = BufferHelper.hP((String[])merged.ToArray(typeof(String)), ",");
            PushRosterItem(buddy);
        }

        /// <summary>
        /// Does nothing for an unknown contact. Without groups the contact is removed from the
        /// roster; with groups only those groups are taken out of its group list and the updated
        /// entry is pushed.
        /// </summary>
        public void RemoveBuddy(String address, String name, String groups)
        {
            ResourceAddress resource = CreateJabberId(address);
            ConnectionSettings buddy = FindBuddy(resource);

            if (buddy == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(groups))
            {
                String request = "<iq from ='" + (this.GetPollInterval()) + ("' type='set' id='") + (NextIqId()) + ("'><query xmlns='") + (XmppConnection.RosterNamespace) + ("'><item jid='") + (resource.Origin) + ("' subscription='remove'/></query></iq>");
                this.SendIq(request);
                return;
            }

            String[] existing = BufferHelper.hh(buddy.GetToken(), ",");
            String[] removed = BufferHelper.hh(groups, ",");

            EntryList remaining = new EntryList();

            for (int index = 0; index < existing.Length; index++)
            {
                if (remaining.IndexOf(existing[index]) < 0)
                {
                    remaining.Add(existing[index]);
                }
            }

            for (int index = 0; index < removed.Length; index++)
            {
                remaining.Remove(removed[index]);
            }

            buddy.Token = BufferHelper.hP((String[])remaining.ToArray(typeof(String)), ",");
            PushRosterItem(buddy);
        }

        /// <summary>
        /// Sends a password change for the current user through the register namespace; the
        /// password is inserted without escaping.
        /// </summary>
        public void ChangePassword(String password)
        {
            String request = "<iq from='" + (this.GetPollInterval()) + ("' type='set' id='") + (NextIqId()) + ("'><query xmlns='") + (XmppConnection.RegisterNamespace) + ("'><username>") + (jid.HostPart) + ("</username><password>") + (password) + ("</password></query></iq>");
            SendIq(request);
        }

        /// <summary>
        /// Stores the presence code and status, and sends them at once only while connected;
        /// otherwise they are sent by the next SetAvailable(true).
        /// </summary>
        public void SetPresence(int code, String status)
        {
            ReplyCode = code;
            state.OrganizationName = status;

            if (IsConnected())
            {
                SendPresence();
            }
        }

        public void SendPresenceProbe(String address)
        {
            SendXml("<presence type='probe' to='" + (CreateJabberId(address).FullAddress) + "'/>");
        }

        /// <summary>
        /// Offers a file to a contact over stream initiation with in-band bytestreams. It throws
        /// when there is neither a local path nor a stream, lets the owner accept or rename the
        /// file, then sends the offer and registers the transfer so the later result can be
        /// matched.
        /// </summary>
        public void SendFile2(String address)
        {
            FileTransfer transfer;
            bool[] accept;
            String[] names;

            if ((Passphrase == null || Passphrase.Length <= 0) && sendStream == null)
            {
                throw new OpmlException(XmppConnection.NoFileSource, "LocalFile and SendStream cannot both empty.");
            }

            String toAttribute = " to='" + (CreateJabberId(address).FullAddress) + ("'");
            String fromAttribute = " from='" + (this.GetPollInterval()) + ("'");

            // Direction 0 marks an outgoing transfer; FindTransfer and HandleStreamInitiation
            // filter on it.
            transfer = new FileTransfer(0);
            // Label holds the iq id used to match replies; MimeType holds the stream session id
            // sent as the SI and IBB sid.
            transfer.Label = NextIqId();
            transfer.MimeType = NextIqId();

            try
            {
                transfer.Attach(Passphrase, sendStream, Salt);
            }
            catch (System.IO.IOException error)
            {
                transfer.SafeClose(((ProxySocket)(this)).maintainConnection);
                throw new OpmlException(XmppConnection.FileTransferFailed, "Cannot send file: " + (OpmlException.GetErrorText(error)));
            }

            accept = new bool[] { true };
            names = new String[] { transfer.FileName };

            // The name and accept arrays are out-parameters: the owner may decline or replace the
            // file name.
            NotifyFileStatus(transfer.BufferSize, transfer.MimeType, address, names, transfer.Timestamp, transfer.total, accept);

            transfer.FileName = names[0];

            // A declined offer or an empty name closes the transfer without sending anything; only
            // the empty name also throws.
            if (!accept[0] || String.IsNullOrEmpty(transfer.FileName))
            {
                CloseTransfer(transfer, (String)null, false, false);

                if (String.IsNullOrEmpty(transfer.FileName))
                {
                    throw new OpmlException(XmppConnection.FileTransferFailed, "Cannot send file: filename cannot be empty.");
                }
            }
            else
            {
                String file = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
                file = file + (" name='") + (EscapeXml(transfer.FileName)) + ("'");

                if (!String.IsNullOrEmpty(transfer.Timestamp))
                {
                    file = file + (" date='") + (transfer.Timestamp) + ("'");
                }

                file = file + (" size='") + (transfer.total) + ("'/>");

                String request = "<iq type='set' id='" + transfer.Label + "'" + toAttribute + fromAttribute + "><si xmlns='" + XmppConnection.SiNamespace + "' id='" + transfer.MimeType + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + file + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='" + XmppConnection.DataFormsNamespace + "' type='form'><field var='stream-method' type='list-single'><option><value>" + XmppConnection.IbbNamespace + "</value></option></field></x></feature></si></iq>";

                try
                {
                    this.SendXml(request);

                    // The transfer joins the active list only after the offer was sent; if sending
                    // throws, it is closed and the error rethrown.
                    lock (this.SyncRoot)
                    {
                        state.CertificateChain.Add(transfer);
                    }
                }
                catch (OpmlException error)
                {
                    CloseTransfer(transfer, (String)null, false, false);
                    throw error;
                }
            }
        }

        /// <summary>
        /// A non-null stream replaces the local path; name is kept in Salt and passed to
        /// FileTransfer.Attach in SendFile2.
        /// </summary>
        public void SetSendStream(StreamAdapter stream, String name)
        {
            sendStream = stream;
            Salt = name;

            if (sendStream != null)
            {
                Passphrase = "";
            }
        }

        public void SetReceiveStream(StreamAdapter stream)
        {
            state.KeyFormat = stream;
        }
        #region EventOverrides

        /// <summary>
        /// Open transfers are closed before the base interrupt so they are not left open.
        /// </summary>
        public override void Interrupt()
        {
            this.CloseTransfers();
            base.Interrupt();
        }
        #endregion

        /// <summary>
        /// Closes every active transfer's streams and empties the list; no IBB close is sent to
        /// peers.
        /// </summary>
        private void CloseTransfers()
        {
            for (int index = 0; index < state.CertificateChain.GetCount(); index++)
            {
                ((FileTransfer)(state.CertificateChain.PeekItem(index))).SafeClose(((ProxySocket)(this)).maintainConnection);
            }

            state.CertificateChain.Clear();
        }

        /// <summary>
        /// Records what reply to wait for and marks a reply as pending; must run before SendXml so
        /// a fast reply is not missed.
        /// </summary>
        private void ExpectReply(String[] tags, String[] namespaces)
        {
            state.AlternativeNames = tags;
            expectedNamespaces = namespaces;

            state.IsExportable = true;
            UpdateDeadline();
        }

        /// <summary>
        /// Throws when the current stanza is an iq of type error; a result or any other element
        /// passes.
        /// </summary>
        private void CheckIqResult()
        {
            state.SubjectKey.CheckXPath("/");

            if (this.IsTag("iq"))
            {
                String type = state.SubjectKey.GetAttributeText("type");

                if (BufferHelper.EqualsOrdinal(type, "result"))
                {
                    return;
                }
                else if (BufferHelper.EqualsOrdinal(type, "error"))
                {
                    this.ThrowIqError();
                }
            }
        }

        /// <summary>
        /// Increments the iq counter (reset to 0 by ResetStreams) and converts it with BufferHelper
        /// helpers into the id; the id is also kept in lastId for reply matching.
        /// </summary>
        private String NextIqId()
        {
            int counter = state.KeyType = state.KeyType + 1;
            String id = BufferHelper.Us(BufferHelper.x(8, BufferHelper.UM(counter)));
            lastId = id;

            return id;
        }

        /// <summary>
        /// Same scheme as NextIqId but driven by the ErrorCode counter, which the MessageId setting
        /// can change.
        /// </summary>
        private String NextMessageId()
        {
            byte[] counter = BufferHelper.UM(ErrorCode = ErrorCode + 1);
            String id = BufferHelper.Us(BufferHelper.x(8, counter));
            lastId = id;

            return id;
        }

        private void SendAndWait(String xml, String tag, String ns, bool tolerateDisconnect)
        {
            this.SendAndWait(xml, new String[] { tag }, new String[] { ns }, tolerateDisconnect);
        }

        /// <summary>
        /// Sends a request and waits under SyncRoot until HandleIncomingElement clears
        /// state.IsExportable or the connection drops. After a drop, the last stanza is inspected
        /// for a stream error or iq error first; then, with tolerateDisconnect, the stream state is
        /// reset instead of throwing ServerDisconnected.
        /// </summary>
        private void SendAndWait(String xml, String[] tags, String[] namespaces, bool tolerateDisconnect)
        {
            lock (this.SyncRoot)
            {
                ExpectReply(tags, namespaces);
                SendXml(xml);

                while (state.IsExportable && IsConnected())
                {
                    WaitUntilDeadline();
                }
            }

            // The disconnect check is skipped when the caller waits for a stream error, because
            // then the drop is expected.
            if (!IsConnected() && tags != XmppConnection.StreamErrorTags && namespaces != XmppConnection.StreamErrorNamespaces)
            {
                state.SubjectKey.CheckXPath("/");

                if (this.IsTag("stream:error"))
                {
                    this.HandleStreamError(true);
                }
                else
                {
                    this.CheckIqResult();
                }

                if (tolerateDisconnect)
                {
                    this.ResetStreams();
                }
                else
                {
                    throw new OpmlException(XmppConnection.ServerDisconnected, "Server disconnected.");
                }
            }

            // Resets the deadline so the next operation starts with a fresh timeout.
            DeadlineTicks = (0L);
        }

        /// <summary>
        /// Waits for the iq result carrying lastId (or any non-iq element), as the empty
        /// expectation arrays tell HandleIncomingElement.
        /// </summary>
        private void SendIq(String xml)
        {
            this.SendAndWait(xml, XmppConnection.EmptyTags, XmppConnection.EmptyTags, false);
        }

        /// <summary>
        /// Any error stored earlier by the receive side is thrown first, so a failure surfaces on
        /// the next send. The text is then written to the outgoing parser and, when connected,
        /// logged and sent, deflated if compression is active.
        /// </summary>
        private void SendXml(String xml)
        {
            ((SessionBase)this).ThrowPendingErrors();

            lock (this.SyncRoot)
            {
                try
                {
                    state.SubjectName.WriteRaw(xml);
                }
                finally
                {
                    state.SubjectName.CloseDocument();
                }

                if (IsConnected())
                {
                    OnStatus(XmppConnection.LogOutgoing, xml);
                    ResponseText = "";

                    if (this.compressor != null)
                    {
                        this.SendBytesIfAny(compressor.CompressBytes(Settings.h(xml)));
                    }
                    else
                    {
                        this.SendBytesIfAny(Settings.h(xml));
                    }
                }
            }
        }

        /// <summary>
        /// Sends the stored presence; ReplyCode must be 0 to 4 to index ShowValues, and the status
        /// text is inserted without escaping.
        /// </summary>
        private void SendPresence()
        {
            String presence = "<presence><show>" + (ShowValues[ReplyCode]) + ("</show><status>") + (state.OrganizationName) + ("</status></presence>");
            this.SendXml(presence);
        }

        /// <summary>
        /// Builds a ProtocolError from a stream error: the name of its first child, followed by the
        /// text child when present. The error is stored and reported, and thrown at once only when
        /// throwNow is set.
        /// </summary>
        private void HandleStreamError(bool throwNow)
        {
            int code = XmppConnection.ProtocolError;
            String message = "XMPP protocol error.";

            state.SubjectKey.CheckXPath("/");

            if (state.SubjectKey.GetChildNodes().GetCount() > 0)
            {
                state.SubjectKey.CheckXPath("[1]");
                message = state.SubjectKey.GetNodeValueText();
                state.SubjectKey.CheckXPath("..");
            }

            if (state.SubjectKey.HasXPathNode("str:text"))
            {
                state.SubjectKey.CheckXPath("str:text");
                message = ((!String.IsNullOrEmpty(message)) ? (message + ": ") : "") + (state.SubjectKey.GetNodeNamespace());
                state.SubjectKey.CheckXPath("..");
            }

            this.SetError(new OpmlException(code, message));
            this.ReportError(PendingError);

            if (throwNow)
            {
                ((SessionBase)this).ThrowPendingErrors();
            }
        }

        private void ThrowIqError()
        {
            HandleIqError(true);
        }

        /// <summary>
        /// Builds a ProtocolError message from the error child: the numeric code when present,
        /// otherwise, for a cancel error with a single child, that child's label, followed by the
        /// text when there is one. Failures while reading become InvalidXml. throwNow chooses
        /// between throwing and reporting.
        /// </summary>
        private void HandleIqError(bool throwNow)
        {
            String message = "XMPP protocol error";
            OpmlException error = null;
            String code;
            String type;
            String text;

            try
            {
                state.SubjectKey.CheckXPath("error");

                code = state.SubjectKey.GetAttributeText("code");
                type = state.SubjectKey.GetAttributeText("type");

                if (!String.IsNullOrEmpty(code))
                {
                    message = message + (" (") + (code) + (")");
                }
                else if (String.Equals(type, "cancel") && state.SubjectKey.GetNodeCount() == 1)
                {
                    PathNode2 node = (PathNode2)state.SubjectKey.GetChildNodes().ReadAt(0);
                    message = message + " (" + node.GetDotNetVersionLabel() + ")";
                }

                if (state.SubjectKey.HasXPathNode("text"))
                {
                    state.SubjectKey.CheckXPath("text");
                }

                text = state.SubjectKey.GetNodeNamespace();

                if (!String.IsNullOrEmpty(text))
                {
                    message = message + (": ") + (text);
                }
                else
                {
                    message = message + ".";
                }

                error = new OpmlException(XmppConnection.ProtocolError, message);
            }
            catch (OpmlException parseError)
            {
                message = "XML data is invalid: " + (OpmlException.GetErrorText(parseError));
                error = new OpmlException((System.Exception)parseError, XmppConnection.InvalidXml, message);
            }

            if (throwNow)
            {
                throw error;
            }
            else
            {
                this.ReportError(error);
            }
        }

        /// <summary>
        /// Records what the server's features offer, then marks the features as processed, which
        /// releases the wait in OpenXmlStreams. state.PathLength is 1 only for version 1.0 streams,
        /// so older servers skip the scan.
        /// </summary>
        private void ParseFeatures()
        {
            if (state.PathLength >= 1)
            {
                // Feature children are addressed by 1-based position relative to the features
                // element.
                for (int feature = XmppConnection.SecondIndex; feature <= state.SubjectKey.GetChildNodes().GetCount(); feature++)
                {
                    state.SubjectKey.CheckXPath("[" + (feature) + ("]"));

                    if (IsElement("mechanisms", XmppConnection.SaslNamespace))
                    {
                        // Each offered mechanism is stored as "SASL/" plus its name, the form
                        // Authenticate compares against.
                        for (int mechanism = XmppConnection.SecondIndex; mechanism <= state.SubjectKey.GetChildNodes().GetCount() && !mechanismsDone; mechanism++)
                        {
                            state.SubjectKey.CheckXPath("mechanism[" + (mechanism) + "]");
                            state.PublicKey.Add("SASL/" + (state.SubjectKey.GetNodeNamespace()));
                            state.SubjectKey.CheckXPath("..");
                        }
                    }
                    else if (IsElement("auth", XmppConnection.IqAuthNamespace))
                    {
                        state.PublicKey.Add(XmppConnection.IqPlaintext);
                        state.PublicKey.Add(XmppConnection.IqDigest);
                    }
                    else if (IsElement("bind", XmppConnection.BindNamespace))
                    {
                        state.IsSigned = true;
                    }
                    else if (IsElement("session", XmppConnection.SessionNamespace))
                    {
                        sessionRequired = true;
                    }
                    else if (IsElement("starttls", XmppConnection.TlsNamespace))
                    {
                        // A required starttls that cannot be honored stops the login here, before
                        // authentication.
                        if (state.SubjectKey.HasXPathNode("required"))
                        {
                            if (!base.IsModeActive())
                            {
                                throw new OpmlException(XmppConnection.TlsRequired, "TLS required but component is operating in plaintext mode.");
                            }

                            if (GetConnectionMode() == XmppConnection.SslNoneMode)
                            {
                                throw new OpmlException(XmppConnection.TlsRequired, "TLS required but SSL has been disabled.");
                            }
                        }

                        // starttls counts as available only when the base class reports its mode
                        // active.
                        if (base.IsModeActive())
                        {
                            tlsAvailable = true;
                        }
                    }
                    else if (IsElement("compression", XmppConnection.CompressNamespace))
                    {
                        for (int method = XmppConnection.SecondIndex; method <= state.SubjectKey.GetChildNodes().GetCount(); method++)
                        {
                            state.SubjectKey.CheckXPath("method[" + (method) + "]");
                            state.PrivateKey.Add(state.SubjectKey.GetNodeNamespace());
                            state.SubjectKey.CheckXPath("..");
                        }
                    }

                    state.SubjectKey.CheckXPath("..");
                }
            }

            // Set even when nothing was parsed, so OpenXmlStreams never waits for features that
            // will not come.
            state.HasPrivateKey = true;
        }

        private bool IsTag(String name)
        {
            return IsElement(name, "");
        }

        /// <summary>
        /// An empty namespace matches any namespace, so IsTag compares only the element name.
        /// </summary>
        private bool IsElement(String name, String ns)
        {
            return (String.IsNullOrEmpty(ns) || String.Equals(state.SubjectKey.GetNodeData(), ns)) && state.SubjectKey.GetNodeValueText().Equals(name);
        }

        private bool HasNamespace(String ns)
        {
            return String.Equals(state.SubjectKey.GetNodeData(), ns);
        }

        /// <summary>
        /// Asks the server to start TLS, waits for proceed, runs the handshake on the socket and
        /// opens a fresh stream over the encrypted link.
        /// </summary>
        private void StartTls()
        {
            String request = "<starttls xmlns='" + (XmppConnection.TlsNamespace) + ("'/>");

            this.SendAndWait(request, "proceed", XmppConnection.TlsNamespace, false);

            this.OnStatus(XmppConnection.LogStatus, "Starting TLS negotiation.");

            this.StartSslNow();

            this.OnStatus(XmppConnection.LogStatus, "TLS negotiation succeeded. Reopening XML streams.");

            this.ResetStreams();
            this.OpenXmlStreams();
        }

        /// <summary>
        /// The effective mode is always 3, whatever the configuration.
        /// </summary>
        internal override void UpdateEffectiveMode()
        {
            effectiveMode = 3;
        }

        /// <summary>
        /// Handles an incoming presence: errors are reported without throwing, subscription
        /// requests go to the owner when SendSubscriptionResponse (state.IsCritical) is on, and
        /// everything else becomes a presence event with a code and status text.
        /// </summary>
        private void HandlePresence()
        {
            String from = state.SubjectKey.GetAttributeText("from");
            String to = state.SubjectKey.GetAttributeText("to");
            String type = state.SubjectKey.GetAttributeText("type");

            if (BufferHelper.EqualsOrdinal(type, "error"))
            {
                this.HandleIqError(false);
            }
            else if (BufferHelper.EqualsOrdinal(type, "subscribe") && state.IsCritical)
            {
                // accept starts false, so with no event sink or a handler that leaves it unchanged
                // the request is rejected.
                bool[] accept = new bool[1];

                this.NotifySubscriptionRequest(from, accept);

                if (accept[0])
                {
                    this.ApproveSubscription(from);
                }
                else
                {
                    this.RejectSubscription(from);
                }
            }
            else
            {
                // A presence without type starts at code 1 (chat); any other type, such as
                // unavailable, starts at 0 (offline). A show child then replaces the code.
                int presence = String.IsNullOrEmpty(type) ? 1 : 0;
                String status = "";
                int count;

                count = state.SubjectKey.GetChildNodes().GetCount();

                for (int child = 1; child <= count; child++)
                {
                    state.SubjectKey.CheckXPath("[" + (child) + ("]"));

                    if (BufferHelper.EqualsOrdinal(state.SubjectKey.GetNodeValueText(), "show"))
                    {
                        String show = state.SubjectKey.GetNodeNamespace();

                        for (int index = 0; index < ShowValues.Length; index++)
                        {
                            if (BufferHelper.EqualsOrdinal(show, ShowValues[index]))
                            {
                                presence = index;

                                // A status child seen earlier wins over the default text for the
                                // show value.
                                if (String.IsNullOrEmpty(status))
                                {
                                    status = PresenceDescriptions[index];
                                }
                            }
                        }
                    }
                    else if (BufferHelper.EqualsOrdinal(state.SubjectKey.GetNodeValueText(), "status"))
                    {
                        status = state.SubjectKey.GetNodeNamespace();
                    }

                    state.SubjectKey.CheckXPath("..");
                }

                // Falls back to the default text for the code; a bare available presence yields
                // "Available for Chat."
                if (String.IsNullOrEmpty(status))
                {
                    status = PresenceDescriptions[presence];
                }

                this.NotifyBuddyPresence(from, presence, status);
            }
        }

        /// <summary>
        /// Handles an incoming message: finds its type index, reports error messages, then, unless
        /// an error code is filtered out, collects body, thread, subject, HTML and other children
        /// and raises the message event. Receipt requests are answered along the way.
        /// </summary>
        private void HandleMessage()
        {
            String from = state.SubjectKey.GetAttributeText("from");
            String to = state.SubjectKey.GetAttributeText("to");
            String id = state.SubjectKey.GetAttributeText("id");
            String type = state.SubjectKey.GetAttributeText("type");
            int typeIndex = XmppConnection.FirstIndex;

            // An unknown or missing type keeps index 0, so it is treated as normal.
            for (int index = XmppConnection.FirstIndex; index < MessageTypeNames.Length; index++)
            {
                if (BufferHelper.EqualsOrdinal(type, (MessageTypeNames[index])))
                {
                    typeIndex = index;
                    break;
                }
            }

            String errorKey = "";

            // For an error message the code attribute is read, with 700 when it does not parse as
            // an integer, and the error is reported.
            if (typeIndex == XmppConnection.ErrorMessageType)
            {
                state.SubjectKey.CheckXPath("error");

                int code = 700;

                try
                {
                    code = int.Parse(state.SubjectKey.GetAttributeText("code"));
                }
                catch (System.FormatException)
                {
                }

                String text = state.SubjectKey.GetNodeBaseName();
                this.OnErrorReported(code, text);

                errorKey = "," + (code) + (",");
            }

            // Non-error messages always raise the message event; error messages do so only when
            // ",code," occurs in the FireAsMessage list. With the list ",500,503,", code 503 also
            // arrives as a message and code 404 only as an error.
            if (!(typeIndex == XmppConnection.ErrorMessageType && (String.IsNullOrEmpty(errorKey) || state.SerialText.IndexOf(errorKey) < 0)))
            {
                String subject = "";
                String thread = "";
                String body = "";
                String html = "";
                TextBuilder2 other = new TextBuilder2();
                int count;

                count = state.SubjectKey.GetChildNodes().GetCount();

                for (int child = 1; child <= count; child++)
                {
                    // The path is absolute from the message root, since the error branch may have
                    // moved the parser into the error child.
                    state.SubjectKey.CheckXPath("/message/[" + (child) + "]");

                    String name = (state.SubjectKey.GetNodeValueText());

                    if (BufferHelper.EqualsOrdinal(name, "body"))
                    {
                        body = (state.SubjectKey.GetNodeNamespace());
                    }
                    else if (BufferHelper.EqualsOrdinal(name, "thread"))
                    {
                        thread = (state.SubjectKey.GetNodeNamespace());
                    }
                    else if (BufferHelper.EqualsOrdinal(name, "html"))
                    {
                        html = state.SubjectKey.GetNodeQName();
                    }
                    else if (BufferHelper.EqualsOrdinal(name, "subject"))
                    {
                        subject = (state.SubjectKey.GetNodeNamespace());
                    }
                    else if (state.IsTrusted && IsElement("received", XmppConnection.ReceiptsNamespace))
                    {
                        // Records the id of a delivery receipt so the owner can read it through
                        // MessageDeliveryReceiptId during the event.
                        Nonce = state.SubjectKey.GetAttributeText("id");
                    }
                    else if (state.IsTrusted && IsElement("request", XmppConnection.ReceiptsNamespace))
                    {
                        // Answers a receipt request by swapping the to and from addresses and
                        // echoing the original message id.
                        SendXml("<message from='" + EscapeXml(to) + "' to='" + EscapeXml(from) + "' id='XMPPMessage" + NextMessageId() + "'><received xmlns='" + XmppConnection.ReceiptsNamespace + "' id='" + EscapeXml(id) + "'/></message>");
                    }
                    else if (IsElement("delay", XmppConnection.DelayNamespace))
                    {
                        state.FriendlyName = state.SubjectKey.GetAttributeText("stamp");
                    }
                    else
                    {
                        // Unrecognized children are kept as XML and passed to the event as extra
                        // content.
                        other.Append(state.SubjectKey.GetNodeQName());
                    }
                }

                // The raw stanza and delay stamp are readable only during the event and cleared
                // afterwards together with the receipt id.
                lock (this.SyncRoot)
                {
                    state.Thumbprint = (ResponseText);

                    this.NotifyFileRequest(id, from, typeIndex, subject, thread, body, html, (other.ToText()));

                    state.Thumbprint = ("");
                    Nonce = ("");
                    state.FriendlyName = ("");
                }
            }
        }

        /// <summary>
        /// Handles an incoming iq: the owner may claim it first; otherwise errors close the
        /// matching transfer and throw, and the first child chooses the handler. A result may
        /// trigger the next file chunk, and an unanswered set gets an empty result.
        /// </summary>
        private void HandleIq()
        {
            String id = state.SubjectKey.GetAttributeText("id");
            String type = state.SubjectKey.GetAttributeText("type");
            String from = state.SubjectKey.GetAttributeText("from");
            bool[] handled = new bool[1];

            // handled is an out-parameter; when the owner sets it, nothing else is done with the
            // stanza.
            NotifySubscription(ResponseText, id, from, type, handled);

            if (!handled[0])
            {
                // An error reply closes any transfer whose iq id matches, without notifying the
                // peer, before the error is thrown.
                if (BufferHelper.EqualsOrdinal(type, "error"))
                {
                    CloseTransfer(this.FindTransfer(id, false, -1), from, false, false, false);
                    this.ThrowIqError();
                }

                bool answered = false;

                try
                {
                    if (state.SubjectKey.GetChildNodes().GetCount() > 0)
                    {
                        state.SubjectKey.CheckXPath("[1]");

                        if (IsElement("query", XmppConnection.RosterNamespace))
                        {
                            HandleRoster(type);
                        }
                        else if (IsElement("query", XmppConnection.RegisterNamespace))
                        {
                            this.ParseRegistrationFields();
                        }
                        else if (IsElement("bind", XmppConnection.BindNamespace))
                        {
                            // The bound address in the reply replaces the whole local address.
                            state.SubjectKey.CheckXPath("jid");

                            ReconfigureJid(state.SubjectKey.GetNodeNamespace(), "", "");
                        }
                        else if (IsElement("query", XmppConnection.DiscoInfoNamespace))
                        {
                            this.HandleDiscoInfo(id, type, from);
                        }
                        else if (IsElement("ping", XmppConnection.PingNamespace))
                        {
                            // answered marks stanzas whose reply is sent here, so no empty result
                            // is added below.
                            answered = true;

                            String reply = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (EscapeXml((!String.IsNullOrEmpty(from)) ? from : this.GetServer())) + ("' id='") + (EscapeXml(id)) + ("' type='result'/>");
                            this.SendXml(reply);
                        }
                        else if (IsElement("si", XmppConnection.SiNamespace))
                        {
                            answered = true;
                            this.HandleStreamInitiation(id, type, from);
                        }
                        else if (HasNamespace(XmppConnection.IbbNamespace))
                        {
                            answered = true;
                            this.HandleIbb(id, from);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while handling a set with an id gets a bare error reply, so the
                    // sender is not left waiting; the stanza is then dropped.
                    if (BufferHelper.EqualsOrdinal(type, "set") && !String.IsNullOrEmpty(id))
                    {
                        String reply = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (this.GetServer()) + ("' id='") + (EscapeXml(id)) + ("' type='error'/>");
                        this.SendXml(reply);
                    }

                    return;
                }

                // Send back the appropriate response iq if the packet is a
                // reply to one of our requests
                if (BufferHelper.EqualsOrdinal(type, "result"))
                {
                    if (!answered)
                    {
                        // A result for an outgoing transfer's last iq id acknowledges the previous
                        // chunk, so the next chunk goes out only after each acknowledgment.
                        FileTransfer transfer = this.FindTransfer(id, false, 0);

                        if (transfer != null)
                        {
                            this.SendNextChunk(transfer, from);
                        }
                    }
                }
                else if (!answered && BufferHelper.EqualsOrdinal(type, "set") && !String.IsNullOrEmpty(id))
                {
                    // Every other set with an id is acknowledged with an empty result.
                    String reply = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (this.GetServer()) + ("' id='") + (EscapeXml(id)) + ("' type='result'/>");
                    this.SendXml(reply);
                }
            }
        }

        /// <summary>
        /// Reads up to blockSize bytes and sends them as an IBB data iq with a new id. With
        /// blockSize 4096, reads of 4096, 4096 and 1808 bytes go out with seq 0, 1 and 2; the next
        /// result reads 0 and closes the transfer as a success.
        /// </summary>
        private void SendNextChunk(FileTransfer transfer, String to)
        {
            byte[] buffer = new byte[blockSize];
            int read;

            try
            {
                read = transfer.Read(buffer);

                if (read > 0)
                {
                    bool[] cancel = new bool[1];

                    this.NotifyFileChunk(transfer.BufferSize, transfer.MimeType, transfer.FileName, transfer.BytesTransferred, transfer.Reset(), SessionBase.EmptyBytes, cancel);

                    // The owner may cancel from the chunk event; the transfer is then closed as
                    // failed and the peer told.
                    if (cancel[0])
                    {
                        CloseTransfer(transfer, to, false, true);
                        return;
                    }

                    // A new iq id per chunk lets HandleIq match the acknowledgment to this
                    // transfer.
                    transfer.Label = (NextIqId());
                    String request = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (EscapeXml(!String.IsNullOrEmpty(to) ? to : this.GetServer())) + ("' id='") + (transfer.Label) + ("' type='set'><data xmlns='") + (XmppConnection.IbbNamespace) + ("' sid='") + (EscapeXml(transfer.MimeType)) + ("' seq='") + (transfer.RetryCount) + ("'>") + (BufferHelper.Us(BufferHelper.i(buffer, 0, read, false))) + ("</data></iq>");
                    // seq counts the chunks sent, starting from the transfer's initial RetryCount.
                    transfer.RetryCount++;
                    this.SendXml(request);
                }
                else
                {
                    this.CloseTransfer(transfer, to, true, true);
                }
            }
            catch (System.IO.IOException error)
            {
                // A read failure closes the transfer, notifies the peer and reports error 611
                // instead of throwing.
                this.CloseTransfer(transfer, to, false, true);
                this.OnErrorReported(611, "Read file error: " + (OpmlException.GetErrorText(error)));
            }
        }

        /// <summary>
        /// Handles an incoming IBB open, data or close for a transfer we accepted: open creates the
        /// target, data is decoded and written, close finishes the transfer as a success. Each step
        /// is acknowledged; unknown sessions and failures get an error reply.
        /// </summary>
        private void HandleIbb(String id, String from)
        {
            FileTransfer transfer;

            if (from == null || from.Length <= 0)
            {
                from = this.GetServer();
            }

            // Incoming transfers (direction 1) are found by their sid rather than by iq id.
            transfer = this.FindTransfer(state.SubjectKey.GetAttributeText("sid"), true, 1);

            if (transfer == null)
            {
                this.OnErrorReported(612, "XMPP file transfer protocol error: Unknown file transfer session.");
                this.SendIqError(id, from, "item-not-found");
                return;
            }

            if (this.IsTag("open"))
            {
                try
                {
                    transfer.OpenTarget(downloadDirectory, state.KeyFormat, overwrite);
                }
                catch (OpmlException error)
                {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    this.OnErrorReported(error.GetCode(), error.FormatMessage());
                    return;
                }
            }
            else if (this.IsTag("data"))
            {
                byte[] data = BufferHelper.N((state.SubjectKey.GetNodeNamespace()));

                bool[] cancel = new bool[1];
                // The decoded bytes go to the owner only when the transfer has no output target;
                // otherwise an empty array is passed and the bytes are written below.
                NotifyFileChunk(transfer.BufferSize, transfer.MimeType, transfer.FileName, (transfer.BytesTransferred + data.Length), ((ProgressCounter)transfer).ComputePercent(transfer.BytesTransferred + data.Length), (transfer.Output == null) ? data : SessionBase.EmptyBytes, cancel);

                if (cancel[0])
                {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    return;
                }

                try
                {
                    transfer.Write(data);
                }
                catch (System.IO.IOException error)
                {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    this.OnErrorReported(611, "Write file error: " + (OpmlException.GetErrorText(error)));
                    return;
                }
            }
            else if (this.IsTag("close"))
            {
                CloseTransfer(transfer, from, true, true);
            }

            // Reached after open, data, close or any other IBB element; failures returned earlier
            // with an error reply instead.
            String reply = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (EscapeXml(from)) + ("' id='") + (EscapeXml(id)) + ("' type='result'/>");
            this.SendXml(reply);
        }

        private void CloseTransfer(FileTransfer transfer, String to, bool success, bool throwOnError)
        {
            this.CloseTransfer(transfer, to, success, throwOnError, true);
        }

        /// <summary>
        /// Closes a transfer once: a pending IBB session (Closed set after our open) is first
        /// closed at the peer when notifyPeer is set, send failures ignored. Then the streams are
        /// closed and the owner told whether every byte arrived, and the transfer leaves the active
        /// list. Null does nothing.
        /// </summary>
        private void CloseTransfer(FileTransfer transfer, String to, bool success, bool throwOnError, bool notifyPeer)
        {
            if (transfer != null)
            {
                try
                {
                    if (transfer.Closed)
                    {
                        // The flag is cleared before sending, so a second call does not send
                        // another close.
                        transfer.Closed = false;
                        transfer.Label = NextIqId();

                        if (notifyPeer)
                        {
                            String request = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (EscapeXml(!String.IsNullOrEmpty(to) ? to : this.GetServer())) + ("' id='") + (transfer.Label) + ("' type='set'><close xmlns='") + (XmppConnection.IbbNamespace) + ("' sid='") + (EscapeXml(transfer.MimeType)) + ("'/></iq>");
                            this.SendXml(request);
                        }
                    }
                }
                catch (OpmlException)
                {
                }

                try
                {
                    try
                    {
                        transfer.CloseStreams(((ProxySocket)(this)).maintainConnection);
                    }
                    catch (System.IO.IOException error)
                    {
                        success = false;

                        if (throwOnError)
                        {
                            throw new OpmlException((System.Exception)(error));
                        }
                    }
                }
                finally
                {
                    // Success requires the caller's verdict, no close failure and at least total
                    // bytes transferred.
                    this.NotifyFileDone(transfer.BufferSize, transfer.MimeType, transfer.FileName, success && !((transfer.BytesTransferred < transfer.total)));

                    lock (this.SyncRoot)
                    {
                        if (state.CertificateChain.Contains(transfer))
                        {
                            state.CertificateChain.RemoveItemIfPresent((transfer));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds an active transfer by iq id (Label) or, with bySession, by sid (MimeType);
        /// direction -1 accepts both directions, 0 only outgoing and 1 only incoming.
        /// </summary>
        private FileTransfer FindTransfer(String id, bool bySession, int direction)
        {
            for (int index = 0; index < state.CertificateChain.GetCount(); index++)
            {
                FileTransfer transfer = (FileTransfer)(state.CertificateChain.PeekItem(index));

                if (!bySession && String.Equals(transfer.Label, id) && (direction == -1 || transfer.BufferSize == direction))
                {
                    return transfer;
                }

                if (bySession && String.Equals(transfer.MimeType, id) && (direction == -1 || transfer.BufferSize == direction))
                {
                    return transfer;
                }
            }

            return null;
        }

        /// <summary>
        /// A set is an incoming file offer: it is checked for an IBB stream method, put to the
        /// owner and accepted or refused. A result means our offer was accepted: the outgoing
        /// transfer is matched by iq id and an IBB open is sent with the block size.
        /// </summary>
        private void HandleStreamInitiation(String id, String type, String from)
        {
            FileTransfer transfer;

            if (from == null || from.Length <= 0)
            {
                from = this.GetServer();
            }

            transfer = null;

            if (BufferHelper.EqualsOrdinal(type, "set"))
            {
                // Direction 1 marks an incoming transfer; the sid from the si element becomes its
                // session id.
                transfer = new FileTransfer(1);
                transfer.MimeType = state.SubjectKey.GetAttributeText("id");

                if (!state.SubjectKey.SelectAndSetNode("/iq/si/file"))
                {
                    this.SendIqError(id, from, "");
                    return;
                }

                transfer.FileName = state.SubjectKey.GetAttributeText("name");
                transfer.Timestamp = state.SubjectKey.GetAttributeText("date");
                transfer.Label = id;
                transfer.total = BufferHelper.UR(state.SubjectKey.GetAttributeText("size"));

                if (!state.SubjectKey.SelectAndSetNode("/iq/si/feature/x/field"))
                {
                    this.OnErrorReported(611, "XMPP file transfer protocol error: Miss field element.");
                    this.SendIqError(id, from, "");
                    return;
                }

                // The field element's XML must mention the IBB namespace, since that is the only
                // stream method this class accepts.
                if (state.SubjectKey.GetNodeQName().IndexOf(XmppConnection.IbbNamespace) < 0)
                {
                    this.OnErrorReported(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
                    this.SendIqError(id, from, "service-unavailable");
                    return;
                }

                String[] names = new String[] { transfer.FileName };
                bool[] accept = new bool[] { true };

                // The owner may refuse the offer or change the file name through the arrays.
                this.NotifyFileStatus(transfer.BufferSize, transfer.MimeType, from, names, transfer.Timestamp, transfer.total, accept);
                transfer.FileName = names[0];

                if (!accept[0] || String.IsNullOrEmpty(transfer.FileName))
                {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);

                    if (String.IsNullOrEmpty(transfer.FileName))
                    {
                        throw new OpmlException(XmppConnection.FileTransferFailed, "Cannot send file: filename cannot be empty.");
                    }
                }
                else
                {
                    String reply = "<iq type='result' id='" + (EscapeXml(id)) + ("' to='") + (EscapeXml(from)) + ("' from='") + (this.GetPollInterval()) + ("'>") + ("<si xmlns='" + (XmppConnection.SiNamespace) + ("'>"));
                    reply = reply + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='" + XmppConnection.DataFormsNamespace + "' type='submit'><field var='stream-method'><value>" + XmppConnection.IbbNamespace + "</value></field></x></feature></si></iq>";

                    this.SendXml(reply);

                    lock (this.SyncRoot)
                    {
                        // The transfer becomes findable by sid only after the acceptance was sent.
                        state.CertificateChain.Add(transfer);
                    }
                }
            }
            else if (BufferHelper.EqualsOrdinal(type, "result"))
            {
                transfer = this.FindTransfer(id, false, 0);

                if (transfer == null)
                {
                    this.OnErrorReported(612, "XMPP file transfer protocol error: Unknown file transfer session.");
                    this.SendIqError(id, from, "item-not-found");
                    return;
                }

                if (!state.SubjectKey.SelectAndSetNode("/iq/si/feature/x/field") || state.SubjectKey.GetNodeQName().IndexOf(XmppConnection.IbbNamespace) < 0)
                {
                    this.SendIqError(id, from, "service-unavailable");
                    this.OnErrorReported(611, "Unsupported file transfer protocol.");
                    this.CloseTransfer(transfer, from, false, true);
                    return;
                }

                // A fresh iq id lets the result of the open request trigger the first data chunk
                // in HandleIq.
                transfer.Label = NextIqId();
                String request;

                request = "<iq type='set' id='" + (transfer.Label) + ("' to='") + (EscapeXml(from)) + ("' from='") + (this.GetPollInterval()) + ("'>") + ("<open xmlns='" + (XmppConnection.IbbNamespace) + ("'"));
                request = request + (" sid='") + (EscapeXml(transfer.MimeType)) + ("'") + (" block-size='") + (blockSize) + ("'/></iq>");

                this.SendXml(request);
                // Marks the session as open at the peer, so CloseTransfer will send an IBB close.
                transfer.Closed = true;
            }
        }

        /// <summary>
        /// Sends an error iq; with a condition name it adds a cancel error with that condition,
        /// otherwise the error body is empty.
        /// </summary>
        private void SendIqError(String id, String to, String condition)
        {
            String reply;

            reply = "<iq from='" + (this.GetPollInterval()) + ("' to='") + (EscapeXml(to)) + ("' id='") + (EscapeXml(id)) + ("' type='error'>");

            if (!String.IsNullOrEmpty(condition))
            {
                reply = reply + ("<error type='cancel'>") + ("<" + (condition)) + (" xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>");
            }

            reply = reply + ("</iq>");

            this.SendXml(reply);
        }

        /// <summary>
        /// Answers disco#info get requests with the supported features; the receipts feature is
        /// listed only while receipts are enabled. Other types get no reply here.
        /// </summary>
        private void HandleDiscoInfo(String id, String type, String from)
        {
            if (BufferHelper.EqualsOrdinal(type, "get"))
            {
                String reply;

                reply = "<iq type='result' id='" + (EscapeXml(id)) + ("' to='") + (EscapeXml(!String.IsNullOrEmpty(from) ? from : this.GetServer())) + ("' from='") + (this.GetPollInterval()) + ("'><query xmlns='");
                reply = reply + (XmppConnection.DiscoInfoNamespace) + ("'>") + ("<feature var='" + (XmppConnection.DiscoInfoNamespace) + ("'/>")) + ("<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>") + ("<feature var='" + (XmppConnection.IbbNamespace) + ("'/>")) + ("<feature var='urn:xmpp:jingle:1'/>");

                if (state.IsTrusted)
                {
                    reply = reply + ("<feature var='" + (XmppConnection.ReceiptsNamespace) + ("'/>"));
                }

                reply = reply + ("</query></iq>");

                this.SendXml(reply);
            }
        }

        /// <summary>
        /// A result replaces the whole roster with the items received; a set applies each item as a
        /// push. The owner is notified once after either.
        /// </summary>
        private void HandleRoster(String type)
        {
            int count = state.SubjectKey.GetChildNodes().GetCount();

            if (BufferHelper.EqualsOrdinal(type, "result"))
            {
                state.Signer.Clear();
            }

            for (int index = 0; index < count; index++)
            {
                ConnectionSettings item = ParseRosterItem(index);

                if (BufferHelper.EqualsOrdinal(type, "result"))
                {
                    state.Signer.Add(item);
                }
                else if (BufferHelper.EqualsOrdinal(type, "set"))
                {
                    ApplyRosterPush(item);
                }
            }

            NotifyRosterLoaded();
        }

        /// <summary>
        /// Reads the item at a 0-based index as a ConnectionSettings with address, name, ask value,
        /// nickname, subscription ordinal and comma-joined groups; any child other than item or
        /// group throws InvalidXml.
        /// </summary>
        private ConnectionSettings ParseRosterItem(int index)
        {
            ConnectionSettings item = new ConnectionSettings(this);

            // The index is raised by one because XPath children count from 1.
            state.SubjectKey.CheckXPath("[" + ((index = index + 1)) + ("]"));

            if (!(IsTag("item")))
            {
                String message = "XML data is invalid: expected \"item\" tag but found \"" + (state.SubjectKey.GetNodeValueText()) + ("\".");
                throw new OpmlException(XmppConnection.InvalidXml, message);
            }

            item.Address = CreateJabberId(state.SubjectKey.GetAttributeText("jid"));
            item.Label = state.SubjectKey.GetAttributeText("name");
            item.Text = state.SubjectKey.GetAttributeText("ask");
            item.Identifier = state.SubjectKey.GetAttributeText("nickname");

            String subscription = state.SubjectKey.GetAttributeText("subscription");

            // The ordinal is the position in SubscriptionNames; an unknown value leaves the
            // default of the new entry.
            for (int name = 0; name < XmppConnection.SubscriptionNames.Length; name++)
            {
                if (BufferHelper.EqualsOrdinal(subscription, (SubscriptionNames[name])))
                {
                    item.Ordinal = (name);
                }
            }

            int count;

            count = state.SubjectKey.GetChildNodes().GetCount();

            for (int group = 1; group <= count; group++)
            {
                state.SubjectKey.CheckXPath("[" + ((group)) + ("]"));

                if (!(IsTag("group")))
                {
                    String message = "XML data is invalid: expected \"group\" tag but found \"" + (state.SubjectKey.GetNodeValueText()) + ("\".");
                    throw new OpmlException(XmppConnection.InvalidXml, message);
                }

                item.Token = item.Token + ((group > 1) ? "," : "") + (state.SubjectKey.GetNodeNamespace());
                state.SubjectKey.CheckXPath("..");
            }

            state.SubjectKey.CheckXPath("..");

            return item;
        }

        /// <summary>
        /// Applies one roster push: any subscription other than remove (ordinal 4) updates the
        /// matching entry or appends a new one; remove notifies with the entry in place, then
        /// deletes it, so the handler can still read it by index.
        /// </summary>
        private void ApplyRosterPush(ConnectionSettings item)
        {
            int index;

            for (index = 0; index < this.GetBuddyCount(); index++)
            {
                if (object.Equals(GetBuddy(index), item))
                {
                    break;
                }
            }

            if (item.Ordinal != 4)
            {
                if (index == this.GetBuddyCount())
                {
                    state.Signer.Add(new ConnectionSettings(this));
                }

                SetBuddy(index, item);
                NotifyBuddyIndex(index);
            }
            else
            {
                // A remove for an entry not in the list is ignored.
                if (index == state.Signer.GetCount())
                {
                    return;
                }

                SetBuddy(index, item);

                NotifyBuddyIndex(index);

                state.Signer.RemoveAtIndex(index);
            }
        }

        /// <summary>
        /// The digest input is the stream id saved by HandleStreamOpened followed by the password,
        /// run through BufferHelper conversions.
        /// </summary>
        private String ComputeDigest()
        {
            return BufferHelper.Us(BufferHelper.x(8, BufferHelper.x(7, BufferHelper.Ux(Encoding + state.EmailAddress))));
        }

        /// <summary>
        /// Inflates incoming bytes when compression is active and feeds the text to the incoming
        /// parser, whose callbacks handle complete elements. Parse errors are stored with SetError
        /// and surface on the next send.
        /// </summary>
        public override void RaiseDataReceived(byte[] data, bool last)
        {
            try
            {
                if (compressor != null)
                {
                    data = compressor.DecompressBytes(data, 0, data.Length);
                }

                state.IssuerName.WriteRaw(Settings.x(data));
            }
            catch (OpmlException error)
            {
                this.SetError(error);
            }
        }

        /// <summary>
        /// Called when the server's stream header arrives: saves the stream id for IQ digests and
        /// marks the stream open. Version 1.0 streams wait for features; older streams get both IQ
        /// methods and count as having their features.
        /// </summary>
        public void HandleStreamOpened(String xml)
        {
            this.OnStatus(XmppConnection.LogIncoming, xml);

            Encoding = state.IssuerName.GetAttributeText("id");

            if (String.Equals(state.IssuerName.GetAttributeText("version"), "1.0"))
            {
                state.PathLength = 1;
            }
            else
            {
                state.PublicKey.Add("AuthIQ/Plaintext");
                state.PublicKey.Add(XmppConnection.IqDigest);

                state.HasPrivateKey = true;
            }

            state.IsCa = true;
        }

        /// <summary>
        /// The server closed its stream, so ours is closed too.
        /// </summary>
        public void HandleStreamClosed(String xml)
        {
            this.OnStatus(XmppConnection.LogIncoming, xml);
            this.CloseXmlStreams();
        }

        /// <summary>
        /// Called for every complete incoming element: saves the raw XML, parses it into
        /// SubjectKey, decides whether it answers the pending SendAndWait, and dispatches it by
        /// name. Errors go to SetError when the element was the awaited reply and to ReportError
        /// otherwise. A match clears the expectation, ending the wait.
        /// </summary>
        public void HandleIncomingElement(String xml)
        {
            String name;
            String type;
            String ns;
            bool matched = false;

            // Kept so the owner can read the raw stanza through NotifySubscription and the
            // MessageXML setting.
            ResponseText = xml;

            this.OnStatus(XmppConnection.LogIncoming, xml);

            state.SubjectKey.ParseElement(xml, true);

            name = state.SubjectKey.GetNodeValueText();
            type = state.SubjectKey.GetNodeInfo();
            ns = state.SubjectKey.GetNodeData();

            if (state.IsExportable)
            {
                // With expected tags, a reply matches when its namespace and name equal the pair
                // at the same index.
                if (state.AlternativeNames != null && state.AlternativeNames.Length > 0 || expectedNamespaces != null && expectedNamespaces.Length > 0)
                {
                    for (int index = 0; index < expectedNamespaces.Length && !matched; index++)
                    {
                        if (BufferHelper.EqualsOrdinal(ns, expectedNamespaces[index]))
                        {
                            matched = BufferHelper.EqualsOrdinal(name, state.AlternativeNames[index]);
                        }
                    }
                }
                else
                {
                    // Without expected tags (SendIq), only an iq result carrying lastId or any
                    // non-iq element counts as the reply.
                    state.SubjectKey.CheckXPath("/");

                    if (IsTag("iq"))
                    {
                        String id = state.SubjectKey.GetAttributeText("id");
                        String iqType = state.SubjectKey.GetAttributeText("type");
                        matched = (BufferHelper.EqualsOrdinal(id, lastId) && BufferHelper.EqualsOrdinal(iqType, "result"));
                    }
                    else
                    {
                        matched = true;
                    }
                }
            }

            try
            {
                if (BufferHelper.EqualsOrdinal(name, "stream:features"))
                {
                    this.ParseFeatures();
                }
                else if (BufferHelper.EqualsOrdinal(name, "presence"))
                {
                    this.HandlePresence();
                }
                else if (BufferHelper.EqualsOrdinal(name, "message"))
                {
                    this.HandleMessage();
                }
                else if (BufferHelper.EqualsOrdinal(name, "iq"))
                {
                    this.HandleIq();
                }
                else if (BufferHelper.EqualsOrdinal(name, "stream:error") && !matched)
                {
                    // An awaited stream error is left to SendAndWait, which inspects it after the
                    // connection drops.
                    this.HandleStreamError(false);
                }
                else if (BufferHelper.EqualsOrdinal(type, "stream:stream"))
                {
                    // Any other element not known under the stream root is stored as InvalidXml.
                    String message = "XML data is invalid: encountered unknown root element tag \"" + (state.SubjectKey.GetNodeValueText()) + ("\".");
                    SetError(new OpmlException(XmppConnection.InvalidXml, message));
                }
            }
            catch (OpmlException error)
            {
                if (matched)
                {
                    SetError(error);
                }
                else
                {
                    this.ReportError(error);
                }
            }

            // The expectation is cleared only by a match, so unrelated stanzas handled meanwhile
            // do not end the wait.
            if (state.IsExportable && matched)
            {
                this.expectedNamespaces = null;
                this.state.AlternativeNames = null;
                state.IsExportable = false;
            }

            SocketHelper.J(SyncRoot);
        }

        public void NotifyBuddyIndex(int index)
        {
            if (events != null)
            {
                events.WriteFullCount(index);
            }
        }

        public override void RaiseStatus(String host, int port, String status, String detail)
        {
            if (events != null)
            {
                events.WriteFullNamed(host, port, status);
            }
        }

        /// <summary>
        /// Filters code-0 connection events with the ValidityDays counter: from 0 the event is
        /// forwarded and the counter goes to 3; from 1 (implicit SSL) it goes to 2 and is dropped;
        /// from 2 it goes to 3 and is forwarded; at 3 all are dropped. Other codes are always
        /// forwarded.
        /// </summary>
        public override void RaiseConnectionError(int code, String description)
        {
            if (code == 0)
            {
                switch (state.ValidityDays)
                {
                    case 0:
                        state.ValidityDays = 3;
                        break;
                    case 2:
                        state.ValidityDays = 3;
                        break;
                    case 1:
                        state.ValidityDays = 2;
                        return;
                    case 3:
                        return;
                }
            }

            if (events != null)
            {
                events.WriteFullTag(code, description);
            }
        }

        /// <summary>
        /// Drops the compressor when the connection closes, so a new connection starts
        /// uncompressed.
        /// </summary>
        public override void RaiseClosed(int code, String description)
        {
            if (compressor != null)
            {
                compressor.CloseStreams();
                compressor = null;
            }

            if (events != null)
            {
                events.WriteFullKey(code, description);
            }
        }

        public override void RaiseDisconnectRequested()
        {
            if (events != null)
            {
                events.FlushFull();
            }
        }

        public override void OnErrorReported(int code, String description)
        {
            if (events != null)
            {
                events.WriteFullValue(code, description);
            }
        }

        /// <summary>
        /// Splits the sender address into user, domain and resource for the message event.
        /// </summary>
        public void NotifyFileRequest(String id, String from, int type, String subject, String thread, String body, String html, String other)
        {
            ResourceAddress address;

            if (events != null)
            {
                address = new ResourceAddress(from);
                events.WriteFullRecord(id, address.HostPart, address.DomainPart, address.PathPart, type, subject, thread, body, html, other);
            }
        }

        public override void OnStatus(int direction, String text)
        {
            if (events != null)
            {
                events.WriteFullEntry(direction, text);
            }
        }

        public void NotifySubscription(String xml, String id, String from, String type, bool[] handled)
        {
            if (events != null)
            {
                events.WriteFullBinary(xml, id, from, type, handled);
            }
        }

        public void NotifyRosterLoaded()
        {
            if (events != null)
            {
                events.ResetFull();
            }
        }

        public void NotifyBuddyPresence(String from, int presence, String status)
        {
            ResourceAddress address;

            if (events != null)
            {
                address = new ResourceAddress(from);
                events.WriteFullShort(address.HostPart, address.DomainPart, address.PathPart, presence, status);
            }
        }

        public void NotifySubscriptionRequest(String from, bool[] accept)
        {
            ResourceAddress address;

            if (events != null)
            {
                address = new ResourceAddress(from);
                events.WriteFullFlags(address.HostPart, address.DomainPart, accept);
            }
        }

        public void NotifyFileStatus(int direction, String id, String from, String[] names, String date, long size, bool[] accept)
        {
            ResourceAddress address;

            if (events != null)
            {
                address = new ResourceAddress(from);
                events.WriteFullLongRecord(direction, id, address.HostPart, address.DomainPart, address.PathPart, names, date, size, accept);
            }
        }

        public void NotifyFileChunk(int direction, String id, String name, long transferred, int percent, byte[] data, bool[] cancel)
        {
            if (events != null)
            {
                events.WriteFullBlockRecord(direction, id, name, transferred, percent, data, cancel);
            }
        }

        public void NotifyFileDone(int direction, String id, String name, bool success)
        {
            if (events != null)
            {
                events.WriteFullFlagged(direction, id, name, success);
            }
        }

        /// <summary>
        /// Escapes the five XML special characters; null becomes an empty string.
        /// </summary>
        private String EscapeXml(String text)
        {
            if (text == null)
            {
                return "";
            }

            TextBuilder2 builder = new TextBuilder2();

            for (int index = 0; index < text.Length; index++)
            {
                char current = text[index];

                switch (current)
                {
                    case '<':
                        builder.Append("&lt;");
                        break;
                    case '>':
                        builder.Append("&gt;");
                        break;
                    case '\'':
                        builder.Append("&apos;");
                        break;
                    case '"':
                        builder.Append("&quot;");
                        break;
                    case '&':
                        builder.Append("&amp;");
                        break;
                    default:
                        builder.Append((current));
                        break;
                }
            }

            return builder.ToText();
        }

        private static void AppendText(TextBuilder2 builder, String text)
        {
            if (builder != null)
            {
                builder.Append(text);
            }
        }

        private static void AppendChar(TextBuilder2 builder, char value)
        {
            if (builder != null)
            {
                builder.Append(value);
            }
        }

        /// <summary>
        /// Adds HTML text to both outputs: htmlBuilder keeps the characters (entity markers become
        /// entities again), while state.Parent gets the plain text with runs of whitespace
        /// collapsed to one space outside PRE. Outside PRE, "a  \n b" becomes "a b" in the plain
        /// text.
        /// </summary>
        public void WriteText(String text)
        {
            bool lastWasSpace = false;

            if (!String.IsNullOrEmpty(plainBody))
            {
                char last = plainBody[plainBody.Length - 1];

                if (last == ' ' || last == '\n')
                {
                    lastWasSpace = true;
                }
            }

            // lastWasSpace starts from the last character of plainBody, so a space is not doubled
            // across calls.
            for (int index = 0; index < text.Length; index++)
            {
                char current = text[index];

                switch (current)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        XmppConnection.AppendChar(htmlBuilder, current);

                        if (inPreformatted)
                        {
                            XmppConnection.AppendChar(state.Parent, current);
                        }
                        else
                        {
                            if (lastWasSpace)
                            {
                                break;
                            }
                            XmppConnection.AppendChar(state.Parent, ' ');
                        }

                        lastWasSpace = true;

                        break;
                    case XmppConnection.EntityLt:
                        XmppConnection.AppendChar(state.Parent, '<');

                        lastWasSpace = false;

                        XmppConnection.AppendText(htmlBuilder, "&lt;");

                        break;
                    case XmppConnection.EntityGt:
                        XmppConnection.AppendChar(state.Parent, '>');

                        lastWasSpace = false;

                        XmppConnection.AppendText(htmlBuilder, "&gt;");

                        break;
                    case XmppConnection.EntityAmp:
                        XmppConnection.AppendChar(state.Parent, '&');

                        lastWasSpace = false;

                        XmppConnection.AppendText(htmlBuilder, "&amp;");

                        break;
                    case XmppConnection.EntityNbsp:
                        XmppConnection.AppendChar(state.Parent, ' ');

                        lastWasSpace = true;

                        XmppConnection.AppendText(htmlBuilder, "&nbsp;");

                        break;
                    case XmppConnection.EntityQuot:
                        XmppConnection.AppendChar(state.Parent, '"');

                        lastWasSpace = false;

                        XmppConnection.AppendText(htmlBuilder, "&quot;");

                        break;
                    default:
                        XmppConnection.AppendChar(state.Parent, current);
                        lastWasSpace = false;
                        XmppConnection.AppendChar(htmlBuilder, current);
                        break;
                }
            }
        }

        public void WritePathText(String name, String value)
        {
        }

        public void WritePathRoot(String text)
        {
        }

        public void WriteRaw(String text)
        {
            // Adds a space to the plain text unless plainBody already ends in a space or newline;
            // the text itself goes only to htmlBuilder.
            if (!String.IsNullOrEmpty(plainBody))
            {
                char last = plainBody[plainBody.Length - 1];

                if (!(last == ' ' || last == '\n'))
                {
                    XmppConnection.AppendChar(state.Parent, ' ');
                }
            }

            XmppConnection.AppendText(htmlBuilder, text);
        }

        /// <summary>
        /// Maps the five entity names to the marker characters; any other entity leaves the result
        /// slot unchanged.
        /// </summary>
        public void WritePathList(String entity, String[] result)
        {
            if (BufferHelper.EqualsOrdinal(entity, "lt"))
            {
                result[XmppConnection.FirstIndex] = "" + XmppConnection.EntityLt;
            }
            else if (BufferHelper.EqualsOrdinal(entity, "gt"))
            {
                result[XmppConnection.FirstIndex] = "" + XmppConnection.EntityGt;
            }
            else if (BufferHelper.EqualsOrdinal(entity, "amp"))
            {
                result[XmppConnection.FirstIndex] = "" + XmppConnection.EntityAmp;
            }
            else if (BufferHelper.EqualsOrdinal(entity, "nbsp"))
            {
                result[XmppConnection.FirstIndex] = "" + XmppConnection.EntityNbsp;
            }
            else if (BufferHelper.EqualsOrdinal(entity, "quot"))
            {
                result[XmppConnection.FirstIndex] = "" + XmppConnection.EntityQuot;
            }
        }

        /// <summary>
        /// Writes a start tag to htmlBuilder with its attributes and entity markers restored, and
        /// adds layout to the plain text: a blank line for P, a line break for block and list tags,
        /// two spaces for cells and list items. PRE turns whitespace collapsing off.
        /// </summary>
        public void WritePathTriple(String ns, String localName, String tag, bool empty)
        {
            XmppConnection.AppendText(htmlBuilder, "<" + (tag));

            int index;

            if (BufferHelper.EqualsOrdinal(tag, "PRE"))
            {
                inPreformatted = true;
            }

            for (index = 0; index < state.IssuerKey.GetAttributeCount(); index++)
            {
                String name = state.IssuerKey.GetAttributeValue(index);
                String value = state.IssuerKey.GetAttributeName(index);

                XmppConnection.AppendText(htmlBuilder, " " + (name));

                if (!String.IsNullOrEmpty(value))
                {
                    // Values containing a double quote after their first character are quoted with
                    // single quotes.
                    char quote = (value.IndexOf("\"") > 0) ? '\'' : '"';

                    XmppConnection.AppendText(htmlBuilder, "=" + (quote));

                    char[] chars = value.ToCharArray();

                    for (int position = 0; position < chars.Length; position++)
                    {
                        switch (chars[position])
                        {
                            case XmppConnection.EntityLt:
                                XmppConnection.AppendText(htmlBuilder, "&lt;");
                                break;
                            case XmppConnection.EntityGt:
                                XmppConnection.AppendText(htmlBuilder, "&gt;");
                                break;
                            case XmppConnection.EntityAmp:
                                XmppConnection.AppendText(htmlBuilder, "&amp;");
                                break;
                            case XmppConnection.EntityNbsp:
                                XmppConnection.AppendText(htmlBuilder, "&nbsp;");
                                break;
                            case XmppConnection.EntityQuot:
                                XmppConnection.AppendText(htmlBuilder, "&quot;");
                                break;
                            default:
                                XmppConnection.AppendChar(htmlBuilder, chars[position]);
                                break;
                        }
                    }

                    XmppConnection.AppendChar(htmlBuilder, (quote));
                }
            }

            XmppConnection.AppendText(htmlBuilder, ">");

            if (BufferHelper.EqualsOrdinal(tag, "P"))
            {
                XmppConnection.AppendText(state.Parent, "\r\n\r\n");
            }
            else if (BufferHelper.EqualsOrdinal(tag, "BR") || BufferHelper.EqualsOrdinal(tag, "LI") || BufferHelper.EqualsOrdinal(tag, "DT") || BufferHelper.EqualsOrdinal(tag, "DD") || BufferHelper.EqualsOrdinal(tag, "UL") || BufferHelper.EqualsOrdinal(tag, "H1") || BufferHelper.EqualsOrdinal(tag, "H2") || BufferHelper.EqualsOrdinal(tag, "H3") || BufferHelper.EqualsOrdinal(tag, "H4") || BufferHelper.EqualsOrdinal(tag, "H5") || BufferHelper.EqualsOrdinal(tag, "H6") || BufferHelper.EqualsOrdinal(tag, "H7") || BufferHelper.EqualsOrdinal(tag, "H8") || BufferHelper.EqualsOrdinal(tag, "H9") || BufferHelper.EqualsOrdinal(tag, "DIV") || BufferHelper.EqualsOrdinal(tag, "OL") || BufferHelper.EqualsOrdinal(tag, "TR"))
            {
                XmppConnection.AppendText(state.Parent, "\r\n");
            }

            if (BufferHelper.EqualsOrdinal(tag, "TD") || BufferHelper.EqualsOrdinal(tag, "TH") || BufferHelper.EqualsOrdinal(tag, "LI") || BufferHelper.EqualsOrdinal(tag, "DT") || BufferHelper.EqualsOrdinal(tag, "DD"))
            {
                XmppConnection.AppendText(state.Parent, "  ");
            }
        }

        /// <summary>
        /// Ends preformatted mode at the closing PRE and writes the end tag to the HTML output.
        /// </summary>
        public void WritePathFlagged(String ns, String localName, String tag, bool empty)
        {
            if (BufferHelper.EqualsOrdinal(tag, "PRE"))
            {
                inPreformatted = false;
            }

            XmppConnection.AppendText(htmlBuilder, "</" + (tag) + ">");
        }

        public void WritePathMarked(String text)
        {
            XmppConnection.AppendText(htmlBuilder, "<?" + (text) + ">");
        }

        public void WritePathPart(String text)
        {
            XmppConnection.AppendText(htmlBuilder, "<!--" + (text) + "-->");
        }

        public void WritePathPair(String name, String text)
        {
            XmppConnection.AppendText(htmlBuilder, "<![ " + (name) + " [" + (text) + "]]>");
        }

        public void WritePathQuoted(String text)
        {
            XmppConnection.AppendText(htmlBuilder, "<!" + (text) + ">");
        }

        /// <summary>
        /// Fills the static tables once per process; the reply tag and namespace arrays must keep
        /// equal lengths, since HandleIncomingElement pairs them by index.
        /// </summary>
        static XmppConnection()
        {
            XmppConnection.StreamEnd = "</stream:stream>";
            XmppConnection.StreamEndBytes = BufferHelper.Ux(XmppConnection.StreamEnd);
            XmppConnection.EmptyTags = new String[0];
            // DIGEST-MD5, NTLM and GSSAPI replies may be another challenge, so their arrays
            // include it; PLAIN and the others expect only success or failure.
            XmppConnection.DigestReplyTags = new String[] { "success", "challenge", "failure" };
            XmppConnection.DigestReplyNamespaces = new String[] { XmppConnection.SaslNamespace, XmppConnection.SaslNamespace, XmppConnection.SaslNamespace };
            XmppConnection.SaslReplyTags = new String[] { "success", "failure" };
            XmppConnection.SaslReplyNamespaces = new String[] { XmppConnection.SaslNamespace, XmppConnection.SaslNamespace };
            XmppConnection.NtlmReplyTags = new String[] { "success", "challenge", "failure" };
            XmppConnection.NtlmReplyNamespaces = new String[] { XmppConnection.SaslNamespace, XmppConnection.SaslNamespace, XmppConnection.SaslNamespace };
            XmppConnection.GssapiReplyTags = new String[] { "success", "challenge", "failure" };
            XmppConnection.GssapiReplyNamespaces = new String[] { XmppConnection.SaslNamespace, XmppConnection.SaslNamespace, XmppConnection.SaslNamespace };
            XmppConnection.StreamErrorTags = new String[] { "stream:error" };
            XmppConnection.StreamErrorNamespaces = new String[] { XmppConnection.StreamsNamespace };
            XmppConnection.ShowValues = new String[] { "offline", "chat", "away", "xa", "dnd" };
            XmppConnection.PresenceDescriptions = new String[] { "Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb." };
            // This order is the preference order Authenticate follows when the method list is "*".
            XmppConnection.AllAuthMethods = new String[] { "SASL/DIGEST-MD5", XmppConnection.IqDigest, "SASL/PLAIN", XmppConnection.IqPlaintext, "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", XmppConnection.MechMessengerOAuth, "SASL/EXTERNAL" };
            XmppConnection.SubscriptionNames = new String[] { "none", "to", "from", "both", "remove" };
            XmppConnection.MessageTypeNames = new String[] { "normal", "chat", "groupchat", "headline", "error" };
        }
    }
}
