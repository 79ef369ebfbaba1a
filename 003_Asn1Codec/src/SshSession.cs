/*
 * Runs an SSH-2 transport over the proxy socket it extends. It covers the version-line exchange,
 * KEXINIT negotiation, fixed Diffie-Hellman groups, the exchange hash and key derivation,
 * per-packet framing, MAC, encryption and zlib compression, and channels, keepalives and rekeying.
 * OnConnected resets all crypto state, calls ExchangeVersions and then BeginKeyExchange, which
 * blocks until an incoming NEWKEYS sets KexStateComplete. Incoming bytes pass through the
 * RaiseDataReceived state machine into HandleUserAuthMessage, and packets it declines queue in
 * state.processors for ReceivePacket and WaitForMessage. Senders take turns through SyncRoot and
 * the state.isReady flag.
 */
namespace Asn1Codec
{
    using System;
    using System.Collections;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using Org.BouncyCastle.Crypto.Parameters;

    /// <summary>
    /// Base for concrete sessions, which supply the key-exchange arithmetic, NEWKEYS handling,
    /// algorithm choice and channel callbacks through the abstract members below.
    /// </summary>
    internal abstract class SshSession : ProxySocket
    {
        /// <summary>
        /// Codes carried by OpmlException. This class throws ErrorSendFailed, ErrorNotConnected,
        /// ErrorBadVersion, ErrorNegotiationFailed, ErrorKeyGeneration, ErrorSignatureVerification,
        /// ErrorExchangeHash, ErrorKeyCalculation, ErrorSigning, ErrorEncryption,
        /// ErrorPacketVerification, ErrorCompression, ErrorChannelOpen, ErrorInvalidChannelId and
        /// ErrorInvalidChannelMessage. Out-of-order KEXINIT or NEWKEYS messages use the literal
        /// 13003 instead.
        /// </summary>
        public const int ErrorSendFailed = 1000;
        public const int ErrorNotConnected = 1001;
        public const int ErrorBadVersion = 1002;
        public const int ErrorNegotiationFailed = 1003;
        public const int ErrorCode1004 = 1004;
        public const int ErrorCode1005 = 1005;
        public const int ErrorKeyGeneration = 1006;
        public const int ErrorSignatureVerification = 1010;
        public const int ErrorExchangeHash = 1011;
        public const int ErrorKeyCalculation = 1012;
        public const int ErrorSigning = 1013;
        public const int ErrorEncryption = 1014;
        public const int ErrorPacketVerification = 1015;
        public const int ErrorCompression = 1016;
        public const int ErrorChannelOpen = 1020;
        public const int ErrorInvalidChannelId = 1021;
        public const int ErrorCode1022 = 1022;
        public const int ErrorInvalidChannelMessage = 1023;
        public const int ErrorCode1024 = 1024;
        public const int ErrorCode1025 = 1025;
        public const int ErrorCode1026 = 1026;
        public const int ErrorCode1027 = 1027;
        public const int ErrorCode1098 = 1098;
        public const int ChannelMessageMaxSize = 1131;
        public const int KeyMessageMaxSize = 1141;
        /// <summary>
        /// Progress held in KexState. SendAlgorithmList resets it to KexStateIdle and reading the
        /// peer's KEXINIT sets KexStateNegotiated. NEWKEYS is accepted only in
        /// KexStateAwaitingNewKeys and moves it to KexStateComplete, which IsKeyExchangeComplete,
        /// WritePacket and BeginKeyExchange wait for. RaiseClosed sets it back to idle.
        /// </summary>
        public const int KexStateIdle = 0;
        public const int KexStateNegotiated = 1;
        public const int KexStateExchanging = 2;
        public const int KexStateAwaitingNewKeys = 3;
        public const int KexStateComplete = 4;
        private const int LengthFieldSize = 4;
        /// <summary>
        /// Smallest packet length RaiseDataReceived accepts. A packet's payload begins after the
        /// four length bytes and the padding-length byte, at offset 5, both when sending and when
        /// receiving.
        /// </summary>
        private const int PacketHeaderSize = 5;
        private const int BlockAlignment = 16;
        private const int GcmTagLength = 16;
        private const int DefaultBlockSize = 8;
        private const int DefaultPacketSize = 32768;
        private const int MillisecondsPerSecond = 1000;
        private const int MinPaddingLength = 4;
        /// <summary>
        /// Steps of the incoming-packet state machine in RaiseDataReceived. Start clears the
        /// counters, Header gathers enough bytes to read the length, and Body gathers the rest of
        /// the packet. Mac gathers the trailing MAC bytes, which are kept apart from readBuffer.
        /// </summary>
        private const int ReadStateStart = 0;
        private const int ReadStateHeader = 1;
        private const int ReadStateBody = 2;
        private const int ReadStateMac = 3;
        /// <summary>
        /// Pattern that IsValidVersion applies through versionMatcher, both for SetRemoteVersion
        /// and for lines read in ExchangeVersions.
        /// </summary>
        protected internal const string VersionRegex = "SSH-(1.99|2.0)-(.*)";
        /// <summary>
        /// Sizes the first readBuffer, the socket send buffer and the zlib buffers. It also caps
        /// the text gathered before a version line, and with MaxPacketSize it bounds the packet
        /// length RaiseDataReceived accepts.
        /// </summary>
        private const int ReadBufferSize = 65536;
        /// <summary>
        /// Most characters ExchangeVersions asks for per line while looking for the version line.
        /// </summary>
        private const int VersionLineLimit = 1024;
        protected internal const int DefaultBufferSize = 1024;
        protected internal const int NoneFlag = 0;
        protected internal const int DefaultCompressionLevel = 5;

        /// <summary>
        /// Two bytes put ahead of the first compressed output after compression is set up;
        /// compressHeaderSent records that they went out.
        /// </summary>
        private static byte[] ZlibHeader;
        private static AlgorithmNameRegex versionMatcher;

        /// <summary>
        /// The FailOnBadSSHVersion setting. When true, ExchangeVersions throws on a malformed SSH-
        /// line; when false, it reports the error and keeps reading lines.
        /// </summary>
        protected internal bool AcceptAnyVersion;
        /// <summary>
        /// The identification line ExchangeVersions sends. SetRemoteVersion accepts only strings
        /// that pass IsValidVersion, and Initialize clears it to null.
        /// </summary>
        protected internal string RemoteVersion;
        /// <summary>
        /// Names selected by ReadAlgorithmList; InitDhGroup and ComputeExchangeHash branch on
        /// KexAlgorithm.
        /// </summary>
        protected internal string KexAlgorithm;
        protected internal string HostKeyAlgorithm;
        /// <summary>
        /// Open channels keyed by the decimal string of their local index. AllocateChannel and
        /// AcceptChannelOpen store them under that key, and GetMessageChannel looks them up from
        /// the int32 at the head of channel messages.
        /// </summary>
        protected internal Hashtable Channels;
        /// <summary>
        /// Where the next free-slot search begins. After AllocateChannel or AcceptChannelOpen it
        /// holds the index just taken, which HandleUserAuthMessage and CloseCurrentChannel rely on.
        /// </summary>
        protected internal int NextChannelIndex;
        protected internal int KexState;
        /// <summary>
        /// Limits given to channels made by AllocateChannel. SendWindowAdjust tops a channel back
        /// up to MaxWindowSize, and MaxPacketSize also widens the packet-length limit in
        /// RaiseDataReceived.
        /// </summary>
        protected internal int MaxWindowSize;
        protected internal int MaxPacketSize;
        /// <summary>
        /// MAC byte counts per direction, 0 for none. OutMacLength bytes follow every sent packet.
        /// InMacLength bytes are gathered into receivedMac, and InMacIndex counts how many have
        /// arrived for the current packet.
        /// </summary>
        protected internal int OutMacLength;
        protected internal int InMacLength;
        protected internal int InMacIndex;
        /// <summary>
        /// How many keepalives SendKeepAlive may send with no packet arriving in between. Once
        /// KeepAliveCount passes it, the connection goes to ProcessConnection instead; 0 or less
        /// removes the limit.
        /// </summary>
        protected internal int KeepAliveCountMax;
        /// <summary>
        /// Applied by HandleUserAuthMessage to each accepted incoming channel when positive.
        /// </summary>
        protected internal int DefaultChannelIdleTimeout;
        /// <summary>
        /// The SendLocalKeysAfterRemoteKeys setting; when true, the NEWKEYS handler calls
        /// SendNewKeys right after ReceiveNewKeys.
        /// </summary>
        protected internal bool RekeyRequested;
        /// <summary>
        /// Set by ReadAlgorithmList when the peer says a guessed key-exchange packet follows, but
        /// its first key-exchange or host-key name differs from the one selected.
        /// </summary>
        protected internal bool KeyAlgorithmMismatch;
        /// <summary>
        /// Bytes counted after keying before RaiseDataReceived starts a renegotiation. The default
        /// 1073741824 is 2^30, and 0 or less turns the check off.
        /// </summary>
        private long rekeyThreshold;
        private bool logPackets;
        private bool logPacketBytes;
        private bool logDebug;
        /// <summary>
        /// Read and written in this class only through the OpenSSHCompatible setting and its
        /// getter.
        /// </summary>
        private bool openSshCompatible;
        /// <summary>
        /// Local preference lists for the KEXINIT fields, earliest first. Every setter, and
        /// OnConnected, passes them through the matching SshAlgorithms.Negotiate call before they
        /// are used.
        /// </summary>
        private string[] kexAlgorithms;
        private string[] publicKeyAlgorithms;
        private string[] cipherAlgorithms;
        private string[] macAlgorithms;
        /// <summary>
        /// Diffie-Hellman values. InitDhGroup sets DhPrime, DhGenerator and the random
        /// LocalExchangeValue. SessionIdValue, RemoteCookie and LocalCookie close the exchange-hash
        /// input in that order, and LocalCookie also leads every DeriveKey input as the secret.
        /// </summary>
        protected internal BigNumber DhPrime;
        protected internal BigNumber DhGenerator;
        protected internal BigNumber LocalExchangeValue;
        protected internal BigNumber LocalCookie;
        protected internal BigNumber SessionIdValue;
        protected internal BigNumber RemoteCookie;
        protected internal BigNumber ExtraValue;
        /// <summary>
        /// Group-exchange sizes written into the exchange hash for group-exchange algorithms; with
        /// UseOldGexRequest only GexPreferredBits is written.
        /// </summary>
        protected internal int GexPreferredBits;
        protected internal int GexMinBits;
        protected internal int GexMaxBits;
        protected internal bool UseOldGexRequest;
        /// <summary>
        /// Hash used for both the exchange hash and key derivation; InitDhGroup sets SHA1 for the
        /// two fixed groups.
        /// </summary>
        protected internal HashAlgorithm ExchangeHashAlgorithm;
        /// <summary>
        /// SessionId holds the hash of the latest key exchange. ExchangeHash takes that value only
        /// while it is still null, so it keeps the first exchange's hash across rekeys; DeriveKey
        /// appends it after the key letter.
        /// </summary>
        protected internal byte[] SessionId;
        protected internal byte[] ExchangeHash;
        protected internal string LocalIdentification;
        protected internal string RemoteIdentification;
        /// <summary>
        /// Written as byte arrays into the exchange hash after the two identification strings, in
        /// this order.
        /// </summary>
        protected internal byte[] LocalKexInit;
        protected internal byte[] RemoteKexInit;
        protected internal byte[] ServerHostKeyBlob;
        /// <summary>
        /// True while WaitForMessage looks for a reply; RaiseInterrupted waits for it to clear.
        /// </summary>
        private bool waitingForMessage;
        /// <summary>
        /// Set by RaiseInterrupted while it waits for pending sends and waits to finish, so a
        /// nested call skips the waiting.
        /// </summary>
        protected internal bool KeyExchangeInProgress;
        /// <summary>
        /// Negotiated per-direction names and derived key material. DeriveAllKeys fills the keys
        /// and IVs, and InitEncryption and InitDecryption take them as arguments. MAC keys stay
        /// unset for GCM ciphers.
        /// </summary>
        protected internal string ClientCipherName;
        protected internal byte[] ClientKey;
        protected internal byte[] ClientIv;
        protected internal string ClientMacName;
        protected internal byte[] ClientMacKey;
        /// <summary>
        /// Running counters for the incoming and outgoing ciphers. They are copies of the IV for
        /// CTR and GCM names and null for CBC, and null makes TransformBlocks hand the whole range
        /// to the transform in one call.
        /// </summary>
        protected internal byte[] ReadIv;
        protected internal byte[] WriteIv;
        public string ClientCompression;
        protected internal string ServerCipherName;
        protected internal byte[] ServerKey;
        protected internal byte[] ServerIv;
        protected internal string ServerMacName;
        protected internal byte[] ServerMacKey;
        protected internal EccParameters Keys;
        public string ServerCompression;
        /// <summary>
        /// Incoming cipher transform, null until keys are set. A StringFinder instance marks GCM
        /// for IsDecryptorGcm.
        /// </summary>
        private ICryptoTransform decryptor;
        /// <summary>
        /// Holds the packet being read, from its length field on. RaiseDataReceived swaps in a
        /// larger array when a packet doesn't fit and keeps using the larger one.
        /// </summary>
        private byte[] readBuffer;
        private int readState;
        /// <summary>
        /// MAC bytes of the current incoming packet, sized to InMacLength by InitDecryption.
        /// </summary>
        private byte[] receivedMac;
        /// <summary>
        /// Outgoing zlib state, null while compression is off; compressBuffer receives its output,
        /// which is then placed into the outgoing packet.
        /// </summary>
        private DeflateEngine compressor;
        private byte[] compressBuffer;
        private bool compressHeaderSent;
        /// <summary>
        /// The UseBugCompatibleHMAC setting, passed to SshKeyLengths.O when DeriveAllKeys sizes the
        /// MAC keys.
        /// </summary>
        private bool bugCompatibleHmac;
        /// <summary>
        /// True from the moment RaiseDataReceived starts a threshold rekey until the peer's KEXINIT
        /// arrives. Meanwhile WritePacket holds back ordinary sends, and channel messages are
        /// declined so they queue.
        /// </summary>
        protected internal bool KeyRenegotiating;
        /// <summary>
        /// Value of ArrayCopier2.x() after which SendKeepAlive may send again. Every incoming
        /// packet pushes it out by the interval times 1000.
        /// </summary>
        protected internal long NextKeepAliveTicks;
        protected internal int KeepAliveCount;
        /// <summary>
        /// Guards SendKeepAlive against running again while a keepalive is being sent.
        /// </summary>
        private bool sendingKeepAlive;
        /// <summary>
        /// Modulus of the channel-slot search, so wrapped indexes stay within 0 to maxChannelCount
        /// - 1.
        /// </summary>
        private int maxChannelCount;
        internal string SocksProxyHost;
        internal int SocksProxyPort;
        internal bool SocksProxyKrb4Direct;
        internal int SocksProxyType;
        internal int SocksProxyTimeout;
        internal string SocksProxyUser;
        /// <summary>
        /// Shared transfer state: processors queues packets HandleUserAuthMessage declined, and
        /// isReady marks a send in progress. transform and width are the outgoing cipher and its
        /// block size, and offset is the incoming block size. depth, endPosition and index count
        /// bytes read, bytes decrypted and the expected packet length. bufferSize and outputCount
        /// are the outgoing and incoming sequence numbers, and byteCount counts bytes since keying.
        /// macAlgorithm and hmacAlgorithm are the two MACs, reader and buffer inflate input, names
        /// lists compression algorithms, input is the certificate and total the keepalive interval.
        /// </summary>
        private XmlTransform.CryptoState state;

        /// <summary>
        /// Receives DhGenerator^LocalExchangeValue mod DhPrime each time SetLocalExchangeValue
        /// runs.
        /// </summary>
        public abstract void SetSessionId(BigNumber value);
        public abstract void SetKeySet(BigNumber value);
        /// <summary>
        /// Called by ExchangeVersions with RemoteVersion just before that line is sent.
        /// </summary>
        public abstract void SetServerVersion(string version);
        /// <summary>
        /// Called by ExchangeVersions with everything read up to and including the accepted version
        /// line, earlier lines joined by CRLF.
        /// </summary>
        public abstract void SetClientVersion(string version);
        public abstract string GetClientVersion();
        /// <summary>
        /// Receives the local KEXINIT from its message-type byte on, as SendAlgorithmList builds
        /// it. SetServerKexInit receives the peer's KEXINIT buffer in ReadAlgorithmList.
        /// </summary>
        public abstract void SetClientKexInit(byte[] payload);
        public abstract void SetServerKexInit(byte[] payload);
        /// <summary>
        /// Called first by ComputeExchangeHash, before any hash input is written.
        /// </summary>
        public abstract void ComputeKeys();
        /// <summary>
        /// Called from the NEWKEYS branch of HandleUserAuthMessage only when RekeyRequested is set;
        /// ReceiveNewKeys below runs there on every accepted NEWKEYS.
        /// </summary>
        protected internal abstract void SendNewKeys();
        protected internal abstract void ReceiveNewKeys();
        /// <summary>
        /// Chooses one name from the local and remote lists; NegotiateOrThrow treats a null result
        /// as a failed negotiation.
        /// </summary>
        protected internal abstract string NegotiateAlgorithm(string[] local, string[] remote);
        /// <summary>
        /// Called from the CHANNEL_CLOSE (97) branch after the channel has been closed and logged.
        /// </summary>
        protected internal abstract void OnChannelEof(ArmorStates channel);
        /// <summary>
        /// Gets CHANNEL_DATA packets, positioned after the channel id, when the channel's j() value
        /// is not positive.
        /// </summary>
        protected internal abstract void OnChannelData(ArmorStates channel, ByteBuffer packet);
        /// <summary>
        /// Called by AcceptChannelOpen with the new channel's id, its type and the bytes after the
        /// fixed open fields. Setting accepted[0] to true accepts the open; leaving it false denies
        /// it.
        /// </summary>
        protected internal abstract void OnSignature(string channelId, string channelType, byte[] data, bool[] accepted);
        /// <summary>
        /// Called after a channel open succeeds, both for opens this side starts and for opens it
        /// accepts.
        /// </summary>
        protected internal abstract void OnChannelClosed(ArmorStates channel);
        /// <summary>
        /// Handles CHANNEL_REQUEST types that HandleUserAuthMessage doesn't answer itself. Setting
        /// handled[0] picks a success reply and leads to OnChannelExtendedData.
        /// </summary>
        protected internal abstract void OnChannelRequest(ArmorStates channel, string requestType, ByteBuffer packet, bool[] handled);
        /// <summary>
        /// Called after a CHANNEL_REQUEST other than keepalive that was marked handled, after any
        /// reply step.
        /// </summary>
        protected internal abstract void OnChannelExtendedData(ArmorStates channel, string requestType, ByteBuffer packet);
        /// <summary>
        /// Sink for every log line this class writes, packet dumps and debug text included.
        /// </summary>
        protected internal abstract void LogMessage(string message);

        /// <summary>
        /// Used for both the configured and the received version lines; the result is whatever
        /// versionMatcher reports.
        /// </summary>
        public static bool IsValidVersion(string version)
        {
            return versionMatcher.IsMatch(version);
        }

        /// <summary>
        /// Creates a session with no socket yet, through the socket overload.
        /// </summary>
        public SshSession(object owner, object context) : this(owner, (Socket)null, context)
        {
        }

        /// <summary>
        /// Assigns every default. Initialize then repeats them and also sets the base socket
        /// options, and last the virtual OnInitialized hook runs. As with any C# constructor
        /// calling a virtual member, an override runs before the subclass constructor's own body.
        /// </summary>
        public SshSession(object owner, Socket socket, object context) : base(owner, socket, context)
        {
            // Created first because most of the defaults below live in it.
            this.state = new XmlTransform.CryptoState();
            this.state.processors = new EntryList();
            this.AcceptAnyVersion = true;
            this.RemoteVersion = null;
            this.KexAlgorithm = "";
            this.HostKeyAlgorithm = "";
            this.Channels = new Hashtable();
            this.NextChannelIndex = 0;
            this.MaxWindowSize = SessionBase.MaxBufferSize;
            this.MaxPacketSize = DefaultPacketSize;
            this.KexState = KexStateIdle;
            this.RekeyRequested = false;
            this.KeyAlgorithmMismatch = false;
            this.rekeyThreshold = 1073741824L;
            this.state.byteCount = 0L;
            this.logPackets = false;
            this.logPacketBytes = true;
            this.logDebug = false;
            this.state.isFinal = true;
            this.openSshCompatible = true;
            this.kexAlgorithms = SshAlgorithms.KexAlgorithms;
            this.publicKeyAlgorithms = SshAlgorithms.PublicKeyAlgorithms;
            this.cipherAlgorithms = SshAlgorithms.CipherAlgorithms;
            this.macAlgorithms = SshAlgorithms.MacAlgorithms;
            this.state.names = SshAlgorithms.CompressionAlgorithms;
            this.state.input = null;
            this.DhPrime = null;
            this.DhGenerator = null;
            this.LocalExchangeValue = null;
            this.LocalCookie = null;
            this.SessionIdValue = null;
            this.RemoteCookie = null;
            this.ExtraValue = null;
            this.GexPreferredBits = 0;
            this.GexMinBits = 1024;
            this.GexMaxBits = 8192;
            this.UseOldGexRequest = false;
            this.ExchangeHashAlgorithm = null;
            this.SessionId = null;
            this.ExchangeHash = null;
            this.LocalIdentification = "";
            this.RemoteIdentification = "";
            this.LocalKexInit = null;
            this.RemoteKexInit = null;
            this.ServerHostKeyBlob = null;
            this.state.isReady = false;
            this.waitingForMessage = false;
            this.KeyExchangeInProgress = false;
            this.ClientCipherName = null;
            this.ClientKey = null;
            this.ClientIv = null;
            this.ClientMacName = null;
            this.ClientMacKey = null;
            this.ReadIv = null;
            this.WriteIv = null;
            this.ClientCompression = null;
            this.ServerCipherName = null;
            this.ServerKey = null;
            this.ServerIv = null;
            this.ServerMacName = null;
            this.ServerMacKey = null;
            this.Keys = null;
            this.ServerCompression = null;
            this.state.transform = null;
            this.state.width = 0;
            this.decryptor = null;
            this.state.offset = 0;
            this.readBuffer = new byte[ReadBufferSize];
            this.readState = ReadStateStart;
            this.state.index = 0;
            this.state.depth = 0;
            this.state.endPosition = 0;
            this.state.macAlgorithm = null;
            this.state.hmacAlgorithm = null;
            this.OutMacLength = 0;
            this.InMacLength = 0;
            this.receivedMac = SessionBase.EmptyBytes;
            this.InMacIndex = 0;
            this.state.bufferSize = 0;
            this.state.outputCount = 0;
            this.compressor = null;
            this.compressBuffer = SessionBase.EmptyBytes;
            this.compressHeaderSent = false;
            this.state.reader = null;
            this.state.buffer = SessionBase.EmptyBytes;
            this.state.isComplete = false;
            this.state.isOpen = false;
            this.bugCompatibleHmac = false;
            this.KeyRenegotiating = false;
            this.state.isValid = true;
            this.state.isDirty = false;
            this.state.total = 0;
            this.KeepAliveCountMax = 5;
            this.NextKeepAliveTicks = 0L;
            this.KeepAliveCount = 0;
            this.sendingKeepAlive = false;
            this.maxChannelCount = 1024;
            this.DefaultChannelIdleTimeout = 0;
            this.Initialize();
            this.OnInitialized();
        }

        /// <summary>
        /// Restores every default, shared by the constructor and ResetState. Besides the fields, it
        /// calls SetReuseConnection(false), SetSendBufferSize(ReadBufferSize),
        /// SetReadEnabled(false), SetTcpNoDelay(true) and SetTimeoutValue(60). Unlike the
        /// constructor, it leaves Keys as it is.
        /// </summary>
        private void Initialize()
        {
            this.state.processors = new EntryList();
            this.AcceptAnyVersion = true;
            this.RemoteVersion = null;
            this.KexAlgorithm = "";
            this.HostKeyAlgorithm = "";
            this.Channels = new Hashtable();
            this.NextChannelIndex = 0;
            this.MaxWindowSize = SessionBase.MaxBufferSize;
            this.MaxPacketSize = DefaultPacketSize;
            this.KexState = KexStateIdle;
            this.RekeyRequested = false;
            this.KeyAlgorithmMismatch = false;
            this.rekeyThreshold = 1073741824L;
            this.state.byteCount = 0L;
            this.logPackets = false;
            this.logPacketBytes = true;
            this.logDebug = false;
            this.state.isFinal = true;
            this.openSshCompatible = true;
            this.kexAlgorithms = SshAlgorithms.KexAlgorithms;
            this.publicKeyAlgorithms = SshAlgorithms.PublicKeyAlgorithms;
            this.cipherAlgorithms = SshAlgorithms.CipherAlgorithms;
            this.macAlgorithms = SshAlgorithms.MacAlgorithms;
            this.state.names = SshAlgorithms.CompressionAlgorithms;
            this.state.input = null;
            this.DhPrime = null;
            this.DhGenerator = null;
            this.LocalExchangeValue = null;
            this.LocalCookie = null;
            this.SessionIdValue = null;
            this.RemoteCookie = null;
            this.ExtraValue = null;
            this.GexPreferredBits = 0;
            this.GexMinBits = 1024;
            this.GexMaxBits = 8192;
            this.UseOldGexRequest = false;
            this.ExchangeHashAlgorithm = null;
            this.SessionId = null;
            this.ExchangeHash = null;
            this.LocalIdentification = "";
            this.RemoteIdentification = "";
            this.LocalKexInit = null;
            this.RemoteKexInit = null;
            this.ServerHostKeyBlob = null;
            this.state.isReady = false;
            this.waitingForMessage = false;
            this.KeyExchangeInProgress = false;
            this.ClientCipherName = null;
            this.ClientKey = null;
            this.ClientIv = null;
            this.ClientMacName = null;
            this.ClientMacKey = null;
            this.ReadIv = null;
            this.WriteIv = null;
            this.ClientCompression = null;
            this.ServerCipherName = null;
            this.ServerKey = null;
            this.ServerIv = null;
            this.ServerMacName = null;
            this.ServerMacKey = null;
            this.ServerCompression = null;
            this.state.transform = null;
            this.state.width = 0;
            this.decryptor = null;
            this.state.offset = 0;
            this.readBuffer = new byte[ReadBufferSize];
            this.readState = ReadStateStart;
            this.state.index = 0;
            this.state.depth = 0;
            this.state.endPosition = 0;
            this.state.macAlgorithm = null;
            this.state.hmacAlgorithm = null;
            this.OutMacLength = 0;
            this.InMacLength = 0;
            this.receivedMac = SessionBase.EmptyBytes;
            this.InMacIndex = 0;
            this.state.bufferSize = 0;
            this.state.outputCount = 0;
            this.compressor = null;
            this.compressBuffer = SessionBase.EmptyBytes;
            this.compressHeaderSent = false;
            this.state.reader = null;
            this.state.buffer = SessionBase.EmptyBytes;
            this.state.isComplete = false;
            this.state.isOpen = false;
            this.bugCompatibleHmac = false;
            this.KeyRenegotiating = false;
            this.state.isValid = true;
            this.state.isDirty = false;
            this.SetReuseConnection(false);
            this.SetSendBufferSize(ReadBufferSize);
            // Reading stays off until BeginKeyExchange turns it on, after the local KEXINIT is
            // sent.
            this.SetReadEnabled(false);
            this.SetTcpNoDelay(true);
            this.SetTimeoutValue(60);
            this.NextKeepAliveTicks = 0L;
            this.state.total = 0;
            this.KeepAliveCountMax = 5;
            this.KeepAliveCount = 0;
            this.sendingKeepAlive = false;
            this.maxChannelCount = 1024;
            this.DefaultChannelIdleTimeout = 0;
        }

        /// <summary>
        /// The interval lives in state.total; 0 or less disables keepalives in WaitForMilliseconds.
        /// </summary>
        public int GetKeepAliveInterval()
        {
            return this.state.total;
        }

        public int GetKeepAliveCountMax()
        {
            return this.KeepAliveCountMax;
        }

        public string GetAutoReconnect()
        {
            return this.GetRemoteHost();
        }

        public int IsAuthenticated()
        {
            return this.GetRemotePort();
        }

        /// <summary>
        /// Comma-joined compression list from state.names, which the SSHCompressionAlgorithms
        /// setting reads back.
        /// </summary>
        public string GetFingerprintHashAlgorithm()
        {
            return PemEncodingHelper.JoinWithSeparator(",", this.state.names);
        }

        /// <summary>
        /// Comma-joined cipher list, which the SSHEncryptionAlgorithms setting reads back.
        /// </summary>
        public string GetSessionMode()
        {
            return PemEncodingHelper.JoinWithSeparator(",", this.cipherAlgorithms);
        }

        public string GetKexAlgorithmList()
        {
            return PemEncodingHelper.JoinWithSeparator(",", this.kexAlgorithms);
        }

        public string GetMacAlgorithmList()
        {
            return PemEncodingHelper.JoinWithSeparator(",", this.macAlgorithms);
        }

        public string GetPublicKeyAlgorithmList()
        {
            return PemEncodingHelper.JoinWithSeparator(",", this.publicKeyAlgorithms);
        }

        /// <summary>
        /// Returns the compression array object itself, so a caller changing its elements changes
        /// what SendAlgorithmList sends; the array getters below behave the same way.
        /// </summary>
        public string[] GetGssapiMechanisms()
        {
            return this.state.names;
        }

        public string[] GetCipherAlgorithmArray()
        {
            return this.cipherAlgorithms;
        }

        public string[] GetMaxRetryCount()
        {
            return this.kexAlgorithms;
        }

        public string[] GetMacAlgorithmArray()
        {
            return this.macAlgorithms;
        }

        public string[] HandleRetry()
        {
            return this.publicKeyAlgorithms;
        }

        /// <summary>
        /// The certificate from SetCertificate, used for signing and for host-key blobs; null until
        /// set.
        /// </summary>
        public Certificate GetClientCertificate()
        {
            return this.state.input;
        }

        public string GetRemoteVersion()
        {
            return this.RemoteVersion;
        }

        public Hashtable GetChannels()
        {
            return this.Channels;
        }

        public int GetMaxPacketSize()
        {
            return this.MaxPacketSize;
        }

        public int GetMaxWindowSize()
        {
            return this.MaxWindowSize;
        }

        public bool GetLogPackets()
        {
            return this.logPackets;
        }

        public bool GetOpenSshCompatible()
        {
            return this.openSshCompatible;
        }

        public bool IsSending()
        {
            return this.state.isReady;
        }

        public int GetMaxChannelCount()
        {
            return this.maxChannelCount;
        }

        public int GetDefaultChannelIdleTimeout()
        {
            return this.DefaultChannelIdleTimeout;
        }

        /// <summary>
        /// Takes effect on the next WaitForMilliseconds pass; the deadline arithmetic multiplies it
        /// by 1000.
        /// </summary>
        public void SetKeepAliveInterval(int interval)
        {
            this.state.total = interval;
        }

        public void SetKeepAliveCountMax(int count)
        {
            this.KeepAliveCountMax = count;
        }

        public void SetHost(string host)
        {
            this.SetRemoteHost(host);
        }

        public void SetPort(int port)
        {
            this.SetRemotePort(port);
        }

        /// <summary>
        /// The string setters split a comma list with PemEncodingHelper.SplitWithOptions and pass
        /// the parts to the matching array setter.
        /// </summary>
        public void SetCompressionAlgorithms(string algorithms)
        {
            this.SetCompressionAlgorithmArray(PemEncodingHelper.SplitWithOptions(algorithms, ",", true));
        }

        public void SetCipherAlgorithms(string algorithms)
        {
            this.SetCipherAlgorithmArray(PemEncodingHelper.SplitWithOptions(algorithms, ",", true));
        }

        public void SetKexAlgorithms(string algorithms)
        {
            this.SetKexAlgorithmArray(PemEncodingHelper.SplitWithOptions(algorithms, ",", true));
        }

        public void SetMacAlgorithms(string algorithms)
        {
            this.SetMacAlgorithmArray(PemEncodingHelper.SplitWithOptions(algorithms, ",", true));
        }

        public void SetPublicKeyAlgorithms(string algorithms)
        {
            this.SetPublicKeyAlgorithmArray(PemEncodingHelper.SplitWithOptions(algorithms, ",", true));
        }

        public void SetMaxChannelCount(int count)
        {
            this.maxChannelCount = count;
        }

        public void SetDefaultChannelIdleTimeout(int timeout)
        {
            this.DefaultChannelIdleTimeout = timeout;
        }

        /// <summary>
        /// Each array setter filters the list through the matching SshAlgorithms call before
        /// storing it; OnConnected runs the same calls again when a connection starts.
        /// </summary>
        public void SetCompressionAlgorithmArray(string[] algorithms)
        {
            this.state.names = SshAlgorithms.NegotiateCompression(algorithms);
        }

        public void SetCipherAlgorithmArray(string[] algorithms)
        {
            this.cipherAlgorithms = SshAlgorithms.NegotiateCipher(algorithms);
        }

        public void SetKexAlgorithmArray(string[] algorithms)
        {
            this.kexAlgorithms = SshAlgorithms.NegotiateKeyExchange(algorithms);
        }

        public void SetMacAlgorithmArray(string[] algorithms)
        {
            this.macAlgorithms = SshAlgorithms.NegotiateMac(algorithms);
        }

        public void SetPublicKeyAlgorithmArray(string[] algorithms)
        {
            this.publicKeyAlgorithms = SshAlgorithms.NegotiatePublicKey(algorithms);
        }

        /// <summary>
        /// Null clears the certificate. A non-null one is rejected with code 223 unless its fS()
        /// returns true, the case the message words as lacking a private key.
        /// </summary>
        public void SetCertificate(Certificate certificate)
        {
            if (!(certificate == null || certificate.fS()))
            {
                throw new OpmlException(223, "SSHCert must have a private key.");
            }
            this.state.input = certificate;
        }

        /// <summary>
        /// A string failing IsValidVersion throws ErrorBadVersion and leaves the old value in
        /// place.
        /// </summary>
        public void SetRemoteVersion(string version)
        {
            if (!IsValidVersion(version))
            {
                throw new OpmlException(ErrorBadVersion, AtomFeed.ConcatValues<string, string>("Unrecognized remote SSH version string format: ", version, 42, 19));
            }
            this.RemoteVersion = version;
        }

        /// <summary>
        /// After the base reset, Initialize puts every field and socket option back to its default.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            this.Initialize();
        }

        /// <summary>
        /// Upkeep after the base wait, done only when keys are complete and the socket is
        /// connected: a keepalive check when an interval is set, then closing of idle channels.
        /// </summary>
        internal override void WaitForMilliseconds(int timeout)
        {
            base.WaitForMilliseconds(timeout);
            if (!this.IsKeyExchangeComplete() || !this.IsConnected())
            {
                return;
            }
            if (this.GetKeepAliveInterval() > 0)
            {
                lock (this.SyncRoot)
                {
                    this.SendKeepAlive();
                }
            }
            lock (this.SyncRoot)
            {
                // Channels are gathered first and closed in a second loop, so the Hashtable
                // enumeration is over before any close runs.
                IEnumerator keys = HashtableUtil.X(this.Channels);
                EntryList idleChannels = new EntryList();
                long now = ArrayCopier2.x();
                while (keys.MoveNext())
                {
                    object channel = HashtableUtil.d(this.Channels, keys.Current);
                    // A channel is picked when K() and Q() are both positive and ArrayCopier2.x()
                    // has passed Q().
                    if (channel is ArmorStates && ((ArmorStates)channel).K() > 0 && ((ArmorStates)channel).Q() > 0L && now > ((ArmorStates)channel).Q())
                    {
                        DavLockEntry.AddAndGetIndex<ArrayList, object>(idleChannels, channel, 'ʲ', 674);
                    }
                }
                for (int i = 0; i < idleChannels.GetCount(); i++)
                {
                    // A failure closing one channel is reported, and the remaining channels are
                    // still handled.
                    try
                    {
                        this.CloseChannelIfNeeded((ArmorStates)idleChannels.PeekItem(i));
                    }
                    catch (OpmlException ex)
                    {
                        this.ReportError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Sends at most one keepalive per interval, and none while one is already being sent. Each
        /// call past the deadline check raises KeepAliveCount, which any incoming packet resets to
        /// 0 in HandleUserAuthMessage. With KeepAliveCountMax 5 and a silent peer, calls one to
        /// five send a request and the sixth calls ProcessConnection(false, false) instead. Errors
        /// go to OnErrorReported and are not thrown.
        /// </summary>
        private void SendKeepAlive()
        {
            if (this.sendingKeepAlive || !(ArrayCopier2.x() > this.NextKeepAliveTicks))
            {
                return;
            }
            // The deadline moves before the send, so a failing send is not retried on every wait
            // pass.
            this.NextKeepAliveTicks = ArrayCopier2.x() + this.GetKeepAliveInterval() * 1000;
            this.sendingKeepAlive = true;
            this.KeepAliveCount++;
            try
            {
                try
                {
                    if (this.GetKeepAliveCountMax() > 0 && this.KeepAliveCount > this.GetKeepAliveCountMax())
                    {
                        this.ProcessConnection(false, false);
                    }
                    else
                    {
                        ByteBuffer packet = CreatePacket(80);
                        packet.WriteString("keepalive@openssh.com");
                        packet.WriteBool(true);
                        this.SendPacket(packet);
                    }
                }
                catch (Exception ex)
                {
                    this.OnErrorReported(OpmlException.GetErrorCode(ex), OpmlException.GetErrorText(ex));
                }
            }
            finally
            {
                this.sendingKeepAlive = false;
            }
        }

        /// <summary>
        /// Reads or writes a named setting. A flag-only entry returns the current value as text;
        /// otherwise the value is parsed, stored, and "" is returned. Unknown keys go to the base
        /// class. SSHKeyRenegotiate and SSHHostIP act only in flag-only form; other forms of them
        /// fall through to the base.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader entry)
        {
            // X holds LocalExchangeValue as hex; setting it goes through SetLocalExchangeValue,
            // which needs DhGenerator and DhPrime already set.
            if (entry.MatchesKey("X"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetPendingString();
                }
                this.SetRemoteExchangeValue(entry.GetValue());
            }
            else if (entry.MatchesKey("SendLocalKeysAfterRemoteKeys"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.GetCompressionFlag(), 292, 353);
                }
                this.SetCompressionFlag(entry.ParseBool());
            }
            else if (entry.MatchesKey("FailOnBadSSHVersion"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.AcceptAnyVersion, 836, 769);
                }
                this.AcceptAnyVersion = entry.ParseBool();
            }
            else if (entry.MatchesKey("SSHVersion"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetRemoteVersion();
                }
                this.SetRemoteVersion(entry.GetValue());
            }
            else if (entry.MatchesKey("KeyRenegotiationThreshold"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.GetRekeyThreshold(), 1009, 948);
                }
                this.SetRekeyThreshold(entry.ParseLong());
            }
            else if (entry.MatchesKey("MaxWindowSize"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.MaxWindowSize, 651, 718);
                }
                this.MaxWindowSize = entry.ParseInt();
            }
            else if (entry.MatchesKey("MaxPacketSize"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.MaxPacketSize, 623, 554);
                }
                this.MaxPacketSize = entry.ParseInt();
            }
            else if (entry.MatchesKey("SSHKeyRenegotiate") && entry.IsFlagOnly())
            {
                // Starts a new key exchange and blocks until it completes.
                this.BeginKeyExchange();
            }
            else if (entry.MatchesKey("SSHEncryptionAlgorithms"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetSessionMode();
                }
                this.SetCipherAlgorithms(entry.GetValue());
            }
            else if (entry.MatchesKey("SSHMacAlgorithms"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetMacAlgorithmList();
                }
                this.SetMacAlgorithms(entry.GetValue());
            }
            else if (entry.MatchesKey("SSHCompressionAlgorithms"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetFingerprintHashAlgorithm();
                }
                this.SetCompressionAlgorithms(entry.GetValue());
            }
            else if (entry.MatchesKey("SSHKeyExchangeAlgorithms"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetKexAlgorithmList();
                }
                this.SetKexAlgorithms(entry.GetValue());
            }
            else if (entry.MatchesKey("SSHPublicKeyAlgorithms"))
            {
                if (entry.IsFlagOnly())
                {
                    return this.GetPublicKeyAlgorithmList();
                }
                this.SetPublicKeyAlgorithms(entry.GetValue());
            }
            else if (entry.MatchesKey("PuttyCompatible"))
            {
                // Backed by state.isFinal, which decides how a winadj channel request is treated
                // in HandleUserAuthMessage.
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.state.isFinal, 232, 173);
                }
                this.state.isFinal = entry.ParseBool();
            }
            else if (entry.MatchesKey("OpenSSHCompatible"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.openSshCompatible, 330, 271);
                }
                this.openSshCompatible = entry.ParseBool();
            }
            else if (entry.MatchesKey("LogSSHPackets"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.logPackets, 391, 450);
                }
                this.logPackets = entry.ParseBool();
            }
            else if (entry.MatchesKey("LogSSHPacketsBytes"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.logPacketBytes, 776, 845);
                }
                this.logPacketBytes = entry.ParseBool();
            }
            else if (entry.MatchesKey("LogDebug"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.logDebug, 226, 167);
                }
                this.logDebug = entry.ParseBool();
            }
            else if (entry.MatchesKey("ExpectRawSignature"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.state.isOpen, 783, 842);
                }
                this.state.isOpen = entry.ParseBool();
            }
            else if (entry.MatchesKey("UseBugCompatibleHMAC"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.bugCompatibleHmac, 543, 602);
                }
                this.bugCompatibleHmac = entry.ParseBool();
            }
            else if (entry.MatchesKey("SSHHostIP") && entry.IsFlagOnly())
            {
                return this.GetSocketInfo();
            }
            else if (entry.MatchesKey("SendEOFBeforeCloseChannel"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.state.isValid, 689, 756);
                }
                this.state.isValid = entry.ParseBool();
            }
            else if (entry.MatchesKey("IgnoreInvalidPackets"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.state.isDirty, 628, 561);
                }
                this.state.isDirty = entry.ParseBool();
            }
            else if (entry.MatchesKey("RecordLength") && !PemEncodingHelper.IsNullOrZeroLength(entry.GetText()))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.GetChannel(entry.GetText()).j(), 254, 187);
                }
                this.GetChannel(entry.GetText()).W(entry.ParseInt());
            }
            else if (entry.MatchesKey("SSHKeepAliveInterval"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.state.total, 320, 261);
                }
                this.state.total = entry.ParseInt();
            }
            else if (entry.MatchesKey("SSHKeepAliveCountMax"))
            {
                if (entry.IsFlagOnly())
                {
                    return NumberBlock.JoinPair<object, object>("", (object)this.KeepAliveCountMax, 983, 914);
                }
                this.KeepAliveCountMax = entry.ParseInt();
            }
            else if (entry.MatchesKey("MaxChannelCount"))
            {
                if (entry.IsFlagOnly())
                {
                    return string.Concat("", this.maxChannelCount);
                }
                this.maxChannelCount = entry.ParseInt();
            }
            else if (entry.MatchesKey("DefaultChannelIdleTimeout"))
            {
                if (entry.IsFlagOnly())
                {
                    return string.Concat("", this.DefaultChannelIdleTimeout);
                }
                this.DefaultChannelIdleTimeout = entry.ParseInt();
            }
            else
            {
                return base.ApplyConfigProperty(entry);
            }
            return "";
        }

        /// <summary>
        /// Throws ErrorInvalidChannelId for an unknown id; otherwise sends data in chunks, blocking
        /// while the channel's P() is 0.
        /// </summary>
        public void WriteToChannel(string channelId, byte[] data)
        {
            this.SendChannelData(this.GetChannel(channelId), data);
        }

        public void SendChannelClose(string channelId)
        {
            this.CloseChannelIfNeeded(this.GetChannel(channelId));
        }

        /// <summary>
        /// An empty algorithm skips the algorithm-name check in VerifySignatureWithKey.
        /// </summary>
        public bool VerifySignature(byte[] key, byte[] signature, byte[] data)
        {
            return this.VerifySignature(key, "", signature, data);
        }

        public byte[] EncodeKeyBytes(byte[] data, string format)
        {
            return SshTextEncodings.m(data, format);
        }

        public string EncodeKeyText(byte[] data, string format)
        {
            return SshTextEncodings.X(data, format);
        }

        public byte[] EncodeKeyWithPassword(byte[] data, string format, string password)
        {
            return SshTextEncodings.P(data, format, password);
        }

        public string DecodeBytesToString(byte[] data)
        {
            return SshTextEncodings.O(data);
        }

        public byte[] EncodeStringToBytes(string text)
        {
            return SshTextEncodings.j(text);
        }

        /// <summary>
        /// Builds a packet of any type. For a non-empty channelId the channel's a() value is
        /// written first, the same int32 that leads the data and window-adjust packets; GetChannel
        /// throws for an unknown id.
        /// </summary>
        public void SendRawMessage(string channelId, int messageType, byte[] payload)
        {
            ByteBuffer packet = CreatePacket((byte)messageType);
            if (!XmlName.AreEqual<string, string>(channelId, "", 248, 143))
            {
                ArmorStates channel = this.GetChannel(channelId);
                packet.WriteInt32(channel.a());
            }
            packet.WriteBytes(payload);
            this.SendPacket(packet);
        }

        /// <summary>
        /// Reserves four length bytes and a padding-length byte, all zero, ahead of the type byte,
        /// so the payload starts at offset 5. WritePacket rebuilds the header in a new array, and
        /// SendAlgorithmList copies the payload from offset 5.
        /// </summary>
        public static ByteBuffer CreatePacket(byte messageType)
        {
            ByteBuffer packet = new ByteBuffer();
            packet.WriteInt32(0);
            packet.WriteUByte(0);
            packet.WriteByte(messageType);
            return packet;
        }

        /// <summary>
        /// Hook run at the end of the constructor, after Initialize.
        /// </summary>
        protected internal virtual void OnInitialized()
        {
        }

        /// <summary>
        /// For ordinary traffic: blocks until keys are complete and no renegotiation is running.
        /// </summary>
        protected internal void SendPacket(ByteBuffer packet)
        {
            this.WritePacket(packet, false);
        }

        /// <summary>
        /// True only in KexStateComplete; subclasses may widen this.
        /// </summary>
        protected internal virtual bool IsKeyExchangeComplete()
        {
            return this.KexState == KexStateComplete;
        }

        /// <summary>
        /// Frames, compresses, MACs, encrypts and writes one packet. Under SyncRoot it waits for
        /// any other send (state.isReady) and, unless duringKeyExchange is set, for finished keys
        /// with no renegotiation. duringKeyExchange lets KEXINIT go out before keys exist. The lock
        /// is released while the packet is built and taken again for the write, so isReady is what
        /// keeps sends one at a time.
        /// </summary>
        protected internal void WritePacket(ByteBuffer packet, bool duringKeyExchange)
        {
            lock (this.SyncRoot)
            {
                while (this.state.isReady)
                {
                    this.WaitUntilDeadline();
                }
                if (!duringKeyExchange)
                {
                    while (!this.IsKeyExchangeComplete() || this.KeyRenegotiating)
                    {
                        this.WaitUntilDeadline();
                    }
                }
                this.state.isReady = true;
            }
            // Logged before compression or encryption, so the dump shows the plain payload.
            this.LogPacket(packet, true);
            byte[] output = null;
            int length = packet.GetWrittenLength();
            int total = 0;
            int padding = 0;
            try
            {
                if (this.compressor != null)
                {
                    int compressed = 0;
                    // The ZlibHeader bytes precede only the first compressed output after
                    // InitEncryption or ResetReadState; later packets continue the same stream.
                    if (!this.compressHeaderSent)
                    {
                        ArrayCopier.F(ZlibHeader, 0, this.compressBuffer, 0, ZlibHeader.Length);
                        compressed += ZlibHeader.Length;
                        this.compressHeaderSent = true;
                    }
                    byte[] raw = packet.GetRawArray();
                    // Only the payload, from offset 5 on, is compressed; the header is rebuilt
                    // below.
                    this.compressor.j(raw, 5, length - 5);
                    do
                    {
                        this.compressor.Q();
                        compressed += this.compressor.DF(this.compressBuffer, compressed, this.compressBuffer.Length - compressed);
                    } while (!this.compressor.b());
                    compressed += this.compressor.K(this.compressBuffer, compressed, this.compressBuffer.Length - compressed);
                    // From here length counts the five header bytes plus the compressed payload,
                    // as if the packet held the compressed bytes.
                    length = 5 + compressed;
                }
                if (this.IsEncryptorGcm())
                {
                    // For GCM, total is the four length bytes, the padded part and a 16-byte tag,
                    // and the length field leaves out both the first four bytes and the tag. If
                    // total is 52, the field holds 32, and a length of 21 leaves padding 52 - 21 -
                    // 16 = 15.
                    total = 4 + PemEncodingHelper.RoundUpToMultiple(IdeaAlgorithm.I(length + 4, 16, 665, 'ˌ'), this.state.width) + 16;
                    padding = total - length - 16;
                    output = new byte[total];
                    PemEncodingHelper.WriteBigEndian(total - 4 - 16, output, 0, 4);
                    output[4] = (byte)padding;
                    if (this.compressor != null)
                    {
                        ArrayCopier.F(this.compressBuffer, 0, output, 5, length - 5);
                    }
                    else
                    {
                        packet.CopyWithPadding(5, length - 5, output, 5);
                    }
                    // Random padding fills the bytes between the payload and the tag before the
                    // whole array goes through the GCM transform with WriteIv.
                    CryptoHelper.FillRandom(output, total - padding - 16, padding);
                    ((StringFinder)this.state.transform).A(this.WriteIv, output, 0, output.Length, output, 0);
                }
                else
                {
                    // Without GCM, total is the whole padded packet with its length field, and the
                    // MAC goes after it. If total is 32 for a length of 20, padding is 12 and the
                    // length field holds 28.
                    total = PemEncodingHelper.RoundUpToMultiple(IdeaAlgorithm.I(length + 4, 16, 836, '̑'), this.state.width);
                    padding = total - length;
                    output = new byte[total + this.OutMacLength];
                    PemEncodingHelper.WriteBigEndian(total - 4, output, 0, 4);
                    output[4] = (byte)padding;
                    if (this.compressor != null)
                    {
                        ArrayCopier.F(this.compressBuffer, 0, output, 5, length - 5);
                    }
                    else
                    {
                        packet.CopyWithPadding(5, length - 5, output, 5);
                    }
                    CryptoHelper.FillRandom(output, total - padding, padding);
                    // The MAC covers the outgoing sequence number state.bufferSize as four bytes
                    // and then the unencrypted total bytes. It stays in clear because only the
                    // first total bytes are encrypted below.
                    if (this.state.macAlgorithm != null)
                    {
                        HashInitializer.InitializeHash<HashAlgorithm>(this.state.macAlgorithm, 116, 8);
                        byte[] sequence = PemEncodingHelper.ToBytes32(this.state.bufferSize);
                        TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(this.state.macAlgorithm, sequence, 0, sequence.Length, sequence, 0, 'Ř', 296);
                        TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(this.state.macAlgorithm, output, 0, total, output, 0, '̥', 853);
                        BufferedStream.TransformData<HashAlgorithm>(this.state.macAlgorithm, new byte[0], 0, 0, 612, 597);
                        // Only OutMacLength bytes of the hash are kept, which trims a -96 MAC to
                        // 12 bytes.
                        ArrayCopier.F(CryptoHelper.GetHashValue(this.state.macAlgorithm), 0, output, total, this.OutMacLength);
                    }
                    // A null transform means no keys yet, and the packet goes out in plain form; a
                    // non-null WriteIv makes TransformBlocks run in counter mode.
                    if (this.state.transform != null)
                    {
                        this.TransformBlocks(this.state.transform, this.WriteIv, output, 0, total, output, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // A build or encryption failure closes the connection and frees isReady for other
                // senders, then is rethrown as ErrorEncryption.
                string message = AtomFeed.ConcatValues<string, string>("Error encrypting packet: ", OpmlException.GetErrorText(ex), 963, 1018);
                try
                {
                    this.ProcessConnection(false, false);
                }
                finally
                {
                    lock (this.SyncRoot)
                    {
                        this.state.isReady = false;
                        SocketHelper.J(this.SyncRoot);
                    }
                }
                throw new OpmlException(ex, ErrorEncryption, message);
            }
            lock (this.SyncRoot)
            {
                try
                {
                    // Packet and MAC are written in one call.
                    this.WriteSized(output, 0, total + this.OutMacLength, 1);
                }
                catch (Exception ex)
                {
                    // A write failure also closes the connection and clears isReady before
                    // ErrorSendFailed is thrown.
                    try
                    {
                        this.ProcessConnection(false, false);
                    }
                    finally
                    {
                        this.state.isReady = false;
                    }
                    string message = AtomFeed.ConcatValues<string, string>("Error sending packet: ", OpmlException.GetErrorText(ex), 544, 537);
                    throw new OpmlException(ex, ErrorSendFailed, message);
                }
                // The sequence number rises only after a successful write, and the next packet's
                // MAC uses the new value.
                this.state.bufferSize++;
                this.state.isReady = false;
                // Outgoing bytes count toward rekeyThreshold only after keying, and the count
                // excludes the MAC; the threshold itself is checked on the receive side in
                // RaiseDataReceived.
                if (this.KexState == KexStateComplete)
                {
                    this.state.byteCount += total;
                }
                SocketHelper.J(this.SyncRoot);
            }
        }

        /// <summary>
        /// When connected, waits before the base interrupt until no send is in progress and no
        /// WaitForMessage is running. It skips that wait when KeyExchangeInProgress shows another
        /// call is already waiting, and clears the flag afterward.
        /// </summary>
        internal override void RaiseInterrupted()
        {
            if (!this.IsConnected())
            {
                return;
            }
            lock (this.SyncRoot)
            {
                if (!this.KeyExchangeInProgress)
                {
                    this.KeyExchangeInProgress = true;
                    while (this.state.isReady || this.waitingForMessage)
                    {
                        this.WaitUntilDeadline();
                    }
                }
                base.RaiseInterrupted();
                this.KeyExchangeInProgress = false;
                SocketHelper.J(this.SyncRoot);
            }
        }

        /// <summary>
        /// Takes the oldest packet HandleUserAuthMessage declined, waiting while the queue is
        /// empty; throws ErrorNotConnected if the peer disconnects during the wait. The head is
        /// removed in finally, after the return value has been read.
        /// </summary>
        protected internal ByteBuffer ReceivePacket()
        {
            lock (this.SyncRoot)
            {
                while (this.state.processors.GetCount() == 0)
                {
                    this.WaitUntilDeadline();
                    if (!this.IsConnected())
                    {
                        throw new OpmlException(ErrorNotConnected, "Encountered error while waiting for packet: remote end disconnected.");
                    }
                }
                try
                {
                    return (ByteBuffer)this.state.processors.GetItem(0);
                }
                finally
                {
                    this.state.processors.RemoveAtIndex(0);
                }
            }
        }

        /// <summary>
        /// Sends DISCONNECT (1) with the reason code, description and an empty language tag, then
        /// closes through ProcessConnection. Because it uses SendPacket, it blocks while keys are
        /// incomplete.
        /// </summary>
        protected internal void Disconnect(int reasonCode, string description)
        {
            this.LogMessage(TextValue2.JoinStrings(new object[] { "Disconnecting: [", reasonCode, "] ", description }, 706, '˓'));
            ByteBuffer packet = CreatePacket(1);
            packet.WriteInt32(reasonCode);
            packet.WriteString(description);
            packet.WriteString("");
            this.SendPacket(packet);
            this.ProcessConnection(false, false);
        }

        /// <summary>
        /// Wraps the raw public-key blob in a Certificate and checks the signature with it.
        /// </summary>
        protected internal bool VerifySignature(byte[] key, string algorithm, byte[] signature, byte[] data)
        {
            return this.VerifySignatureWithKey(new Certificate(10, key, "", ""), algorithm, signature, data);
        }

        /// <summary>
        /// Checks an SSH signature blob against data. Normally the blob is an algorithm name
        /// followed by length-prefixed signature bytes; with ExpectRawSignature the whole input is
        /// the signature. A found name that differs from a non-empty algorithm throws
        /// ErrorSignatureVerification. SHA1 is used unless the key is EC, where curve types 0, 1
        /// and 2 pick SHA256, SHA384 and SHA512.
        /// </summary>
        protected internal bool VerifySignatureWithKey(Certificate key, string algorithm, byte[] signature, byte[] data)
        {
            ByteBuffer reader = new ByteBuffer(signature);
            byte[] rawSignature = null;
            if (this.state.isOpen)
            {
                rawSignature = signature;
            }
            else
            {
                string foundAlgorithm = reader.ReadDefaultString();
                if (StringLengthHelper.LengthOf<string>(algorithm, 532, 567) > 0 && !XmlName.AreEqual<string, string>(algorithm, foundAlgorithm, 23, 96))
                {
                    throw new OpmlException(ErrorSignatureVerification, NamespaceXmlWriter.JoinStrings(new string[] { "Cannot verify signature: found public key algorithm \"", foundAlgorithm, "\" while parsing signature blob; expected \"", algorithm, "\"." }, 397, 'ǟ'));
                }
                rawSignature = reader.ReadPrefixedBytes();
            }
            // Public parts only, since verification needs no private key.
            object keyParameters = GetKeyParameters(key, true);
            string hashName = "SHA1";
            if (keyParameters is EccParameters)
            {
                EccParameters ecKey = (EccParameters)keyParameters;
                if (ecKey.CurveType == 0)
                {
                    hashName = "SHA256";
                }
                else if (ecKey.CurveType == 1)
                {
                    hashName = "SHA384";
                }
                else if (ecKey.CurveType == 2)
                {
                    hashName = "SHA512";
                }
                // An EC signature holds two length-prefixed integers. Each is padded to the
                // curve's byte length, and the two are joined into one fixed-width value for
                // CryptoHelper.VerifyData.
                ByteBuffer signatureReader = new ByteBuffer(rawSignature);
                ByteBuffer3 encoded = new ByteBuffer3();
                encoded.Append(CryptoEngine.PadToLength(signatureReader.ReadPrefixedBytes(), CryptoEngine.CurveByteLength(ecKey.CurveType)));
                encoded.Append(CryptoEngine.PadToLength(signatureReader.ReadPrefixedBytes(), CryptoEngine.CurveByteLength(ecKey.CurveType)));
                rawSignature = encoded.r();
            }
            return CryptoHelper.VerifyData(keyParameters, rawSignature, data, hashName);
        }

        /// <summary>
        /// Drops one leading zero byte, the sign byte of a positive value, so 00 80 01 becomes 80
        /// 01; null stays null.
        /// </summary>
        private static byte[] ToUnsignedBytes(BigNumber value)
        {
            if (value == null)
            {
                return null;
            }
            byte[] bytes = value.ToByteArray();
            if (bytes[0] == 0)
            {
                bytes = PemEncodingHelper.CopyRange(bytes, 1, bytes.Length - 1);
            }
            return bytes;
        }

        /// <summary>The magnitude of a key number of the certificate (BouncyCastle), without a sign byte.</summary>
        private static byte[] ToUnsignedBytes(Org.BouncyCastle.Math.BigInteger value)
        {
            return value == null ? null : value.ToByteArrayUnsigned();
        }

        /// <summary>
        /// An EC key of the certificate as the EC engine takes it: the curve (0 P-256, 1 P-384,
        /// 2 P-521, by its field size), the private scalar and the public point, each padded to the
        /// curve's length, in the engine's fields (PointX the private scalar, PointY the point's x,
        /// PrivateScalar its y).
        /// </summary>
        private static EccParameters BuildEcParameters(ECPrivateKeyParameters privateKey, ECPublicKeyParameters publicKey)
        {
            // Curve data comes from the private key when present, else from the public key, so at
            // least one must be non-null.
            ECDomainParameters domain = privateKey != null ? privateKey.Parameters : publicKey.Parameters;
            int fieldSize = domain.Curve.FieldSize;
            EccParameters result = new EccParameters();
            result.CurveType = fieldSize <= 256 ? 0 : (fieldSize <= 384 ? 1 : 2);
            int length = CryptoEngine.CurveByteLength(result.CurveType);
            if (privateKey != null)
            {
                result.PointX = CryptoEngine.PadToLength(privateKey.D.ToByteArrayUnsigned(), length);
            }
            // Without a public key, the point is computed from the private scalar as G times D, so
            // a private-only key still yields both coordinates.
            Org.BouncyCastle.Math.EC.ECPoint point = publicKey != null ? publicKey.Q.Normalize() : domain.G.Multiply(privateKey.D).Normalize();
            result.PointY = CryptoEngine.PadToLength(point.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), length);
            result.PrivateScalar = CryptoEngine.PadToLength(point.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), length);
            return result;
        }

        /// <summary>
        /// Writes a big-endian magnitude so it reads as positive: when the first byte's top bit is
        /// set, a zero byte goes in front, so 80 01 is written as 00 80 01. An empty array throws
        /// on value[0].
        /// </summary>
        private static void WriteMpInt(ByteBuffer packet, byte[] value)
        {
            if (value[0] > 127)
            {
                byte[] padded = new byte[value.Length + 1];
                ArrayCopier.F(value, 0, padded, 1, value.Length);
                padded[0] = 0;
                value = padded;
            }
            packet.WriteByteArray(value);
        }

        /// <summary>
        /// Turns the certificate's BouncyCastle key into what CryptoHelper signs and verifies with.
        /// It returns a boxed RSAParameters when fh() is 1, EccParameters when it is 3, and a boxed
        /// DSAParameters otherwise. publicOnly skips the private key, and null comes back when
        /// neither half is available.
        /// </summary>
        public static object GetKeyParameters(Certificate key, bool publicOnly)
        {
            if (key.fh() == 1)
            {
                RsaKeyParameters privateKey = null;
                if (!publicOnly)
                {
                    privateKey = key.PrivateKey as RsaKeyParameters;
                }
                RsaKeyParameters publicKey = key.PublicKey as RsaKeyParameters;
                if (privateKey == null && publicKey == null)
                {
                    return null;
                }
                RSAParameters rsa = default(RSAParameters);
                if (publicKey != null)
                {
                    rsa.Modulus = ToUnsignedBytes(publicKey.Modulus);
                    rsa.Exponent = ToUnsignedBytes(publicKey.Exponent);
                }
                // Private values are set after the public ones and replace the modulus; a CRT key
                // also supplies the public exponent and the CRT factors.
                if (privateKey != null)
                {
                    rsa.Modulus = ToUnsignedBytes(privateKey.Modulus);
                    rsa.D = ToUnsignedBytes(privateKey.Exponent);
                    if (privateKey is RsaPrivateCrtKeyParameters)
                    {
                        RsaPrivateCrtKeyParameters crtKey = (RsaPrivateCrtKeyParameters)privateKey;
                        rsa.Exponent = ToUnsignedBytes(crtKey.PublicExponent);
                        rsa.P = ToUnsignedBytes(crtKey.P);
                        rsa.Q = ToUnsignedBytes(crtKey.Q);
                        rsa.DP = ToUnsignedBytes(crtKey.DP);
                        rsa.DQ = ToUnsignedBytes(crtKey.DQ);
                        rsa.InverseQ = ToUnsignedBytes(crtKey.QInv);
                    }
                }
                return rsa;
            }
            if (key.fh() == 3)
            {
                ECPrivateKeyParameters privateKey = null;
                if (!publicOnly)
                {
                    privateKey = key.PrivateKey as ECPrivateKeyParameters;
                }
                ECPublicKeyParameters publicKey = key.PublicKey as ECPublicKeyParameters;
                if (privateKey == null && publicKey == null)
                {
                    return null;
                }
                return BuildEcParameters(privateKey, publicKey);
            }
            DsaPrivateKeyParameters dsaPrivate = null;
            if (!publicOnly)
            {
                dsaPrivate = key.PrivateKey as DsaPrivateKeyParameters;
            }
            DsaPublicKeyParameters dsaPublic = key.PublicKey as DsaPublicKeyParameters;
            if (dsaPrivate == null && dsaPublic == null)
            {
                return null;
            }
            DSAParameters dsa = default(DSAParameters);
            object domain = null;
            if (dsaPublic != null)
            {
                dsa.Y = ToUnsignedBytes(dsaPublic.Y);
                domain = dsaPublic.Parameters;
            }
            // Domain parameters come from the public key when there is one, else from the private
            // key.
            if (dsaPrivate != null)
            {
                dsa.X = ToUnsignedBytes(dsaPrivate.X);
                if (dsaPublic == null)
                {
                    domain = dsaPrivate.Parameters;
                }
            }
            if (domain is DsaParameters)
            {
                DsaParameters group = (DsaParameters)domain;
                dsa.P = ToUnsignedBytes(group.P);
                dsa.G = ToUnsignedBytes(group.G);
                dsa.Q = ToUnsignedBytes(group.Q);
            }
            return dsa;
        }

        /// <summary>
        /// Signs data with the certificate's private key and appends an outer int32 length, the
        /// key-type name and the signature bytes. The hash follows the curve type as in
        /// VerifySignatureWithKey. The outer length adds 8 to the name and signature sizes, so a
        /// 7-character name with a 256-byte signature gives 271.
        /// </summary>
        protected internal void SignData(ByteBuffer packet, byte[] data, string algorithmName)
        {
            try
            {
                byte[] signature = null;
                object keyParameters = null;
                string hashName = "SHA1";
                try
                {
                    keyParameters = GetKeyParameters(this.state.input, false);
                    if (keyParameters is EccParameters)
                    {
                        EccParameters ecKey = (EccParameters)keyParameters;
                        if (ecKey.CurveType == 0)
                        {
                            hashName = "SHA256";
                        }
                        else if (ecKey.CurveType == 1)
                        {
                            hashName = "SHA384";
                        }
                        else if (ecKey.CurveType == 2)
                        {
                            hashName = "SHA512";
                        }
                    }
                    signature = CryptoHelper.SignData(keyParameters, data, hashName);
                    // An EC signature from CryptoHelper is split into two equal halves, and each
                    // goes out as its own byte array after AddLeadingZero, the two-integer form
                    // VerifySignatureWithKey reads.
                    if (keyParameters is EccParameters)
                    {
                        ByteBuffer encoded = new ByteBuffer();
                        int half = signature.Length / 2;
                        encoded.WriteByteArray(CryptoHelper.AddLeadingZero(PemEncodingHelper.CopyRange(signature, 0, half)));
                        encoded.WriteByteArray(CryptoHelper.AddLeadingZero(PemEncodingHelper.CopyRange(signature, half, half)));
                        signature = encoded.ToArray();
                    }
                }
                catch (CryptographicException ex)
                {
                    // Without PlatformSecurityEnabled the original error propagates unchanged.
                    if (!SessionBase.PlatformSecurityEnabled)
                    {
                        throw;
                    }
                    try
                    {
                        keyParameters = GetKeyParameters(this.state.input, true);
                        // The fallback signs through the certificate's QD() handle with
                        // ArchiveProcessor.ComputeSignature when KeyRing2.CompareHandles reports
                        // true for it against IntPtr.Zero. Any failure there rethrows the first
                        // CryptographicException.
                        if (KeyRing2.CompareHandles(this.state.input.QD(), IntPtr.Zero, 'Π', 934))
                        {
                            signature = ArchiveProcessor.ComputeSignature(data, this.state.input.QD(), 32772, 748, 666);
                        }
                    }
                    catch
                    {
                        throw ex;
                    }
                }
                // RSA and DSA take the caller's algorithmName when one is given, with ssh-rsa and
                // ssh-dss as defaults; EC names always follow the curve type.
                string keyType = "";
                if (keyParameters is RSAParameters)
                {
                    keyType = PemEncodingHelper.IsNullOrZeroLength(algorithmName) ? "ssh-rsa" : algorithmName;
                }
                else if (keyParameters is EccParameters)
                {
                    EccParameters ecKey = (EccParameters)keyParameters;
                    if (ecKey.CurveType == 0)
                    {
                        keyType = "ecdsa-sha2-nistp256";
                    }
                    else if (ecKey.CurveType == 1)
                    {
                        keyType = "ecdsa-sha2-nistp384";
                    }
                    else if (ecKey.CurveType == 2)
                    {
                        keyType = "ecdsa-sha2-nistp521";
                    }
                }
                else
                {
                    keyType = PemEncodingHelper.IsNullOrZeroLength(algorithmName) ? "ssh-dss" : algorithmName;
                }
                packet.WriteInt32(StringLengthHelper.LengthOf<string>(keyType, 696, 667) + signature.Length + 8);
                packet.WriteString(keyType);
                packet.WriteByteArray(signature);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorSigning, "Cannot sign data: " + OpmlException.GetErrorText(ex));
            }
        }

        /// <summary>
        /// Splits data into CHANNEL_DATA (94) packets. Before each chunk it waits while the
        /// channel's P() is 0, throwing ErrorNotConnected if the socket drops or QU() turns true.
        /// The chunk is bounded through ClampHelper.d against N() minus 48, and through
        /// EcdhKeyExchange.MinOfLongs against P(), then passed to i(). SyncRoot is taken per chunk,
        /// so other senders can run between chunks.
        /// </summary>
        protected internal virtual void SendChannelData(ArmorStates channel, byte[] data, int offset, int count)
        {
            int sent = 0;
            while (sent < count)
            {
                while (channel.P() == 0L)
                {
                    this.WaitUntilDeadline();
                    if (!this.IsConnected() || channel.QU())
                    {
                        throw new OpmlException(ErrorNotConnected, "Cannot send channel data: remote end disconnected before adjusting window.");
                    }
                }
                lock (this.SyncRoot)
                {
                    int chunk = ClampHelper.d(count - sent, channel.N() - 48, 'Ͽ', 982);
                    chunk = (int)EcdhKeyExchange.MinOfLongs(chunk, channel.P(), 'ȓ', 571);
                    ByteBuffer packet = CreatePacket(94);
                    packet.WriteInt32(channel.a());
                    packet.WritePrefixedBytes(data, offset + sent, chunk);
                    this.SendPacket(packet);
                    channel.i(chunk);
                    // When K() is positive, X() is updated the same way HandleUserAuthMessage does
                    // when data arrives on the channel.
                    if (channel.K() > 0)
                    {
                        channel.X(ArrayCopier2.x() + channel.K() * MillisecondsPerSecond);
                    }
                    sent += chunk;
                }
            }
        }

        protected internal void SendChannelData(ArmorStates channel, byte[] data)
        {
            this.SendChannelData(channel, data, 0, data.Length);
        }

        /// <summary>
        /// Pulls queued packets until one has a type in messageTypes and returns it; an empty array
        /// accepts the first packet. Every other packet goes back through HandleUserAuthMessage,
        /// and whatever it declines is not queued again. waitingForMessage is set before SyncRoot
        /// is taken and cleared in finally, even when ReceivePacket throws.
        /// </summary>
        protected internal ByteBuffer WaitForMessage(byte[] messageTypes)
        {
            this.waitingForMessage = true;
            ByteBuffer packet = null;
            lock (this.SyncRoot)
            {
                try
                {
                    while (this.waitingForMessage)
                    {
                        packet = this.ReceivePacket();
                        if (packet != null)
                        {
                            for (int i = 0; i < messageTypes.Length && this.waitingForMessage; i++)
                            {
                                // The scan stops at the first matching type; GetMessageType reads
                                // byte 0, so the read position doesn't matter.
                                this.waitingForMessage = !(GetMessageType(packet) == messageTypes[i]);
                            }
                            if (messageTypes.Length == 0)
                            {
                                this.waitingForMessage = false;
                            }
                            if (this.waitingForMessage)
                            {
                                this.HandleUserAuthMessage(packet);
                            }
                        }
                    }
                }
                finally
                {
                    this.waitingForMessage = false;
                    SocketHelper.J(this.SyncRoot);
                }
            }
            return packet;
        }

        protected internal ByteBuffer WaitForMessage(byte messageType)
        {
            return this.WaitForMessage(new byte[] { messageType });
        }

        protected internal ByteBuffer SendAndWait(ByteBuffer packet, byte messageType)
        {
            return this.SendAndWait(packet, new byte[] { messageType });
        }

        protected internal ByteBuffer SendAndWait(ByteBuffer packet, byte[] messageTypes)
        {
            ByteBuffer reply;
            lock (this.SyncRoot)
            {
                this.SendPacket(packet);
                reply = this.WaitForMessage(messageTypes);
            }
            return reply;
        }

        /// <summary>
        /// Starts a connection from a clean transport. The algorithm lists are filtered again, and
        /// cipher, MAC and compression go back to none with 8-byte blocks. Sequence numbers and
        /// read counters return to 0, key-exchange values and channels are cleared, and the packet
        /// queue is emptied. It then exchanges version lines and returns only once a full key
        /// exchange reaches KexStateComplete.
        /// </summary>
        protected internal virtual void OnConnected()
        {
            this.kexAlgorithms = SshAlgorithms.NegotiateKeyExchange(this.kexAlgorithms);
            this.publicKeyAlgorithms = SshAlgorithms.NegotiatePublicKey(this.publicKeyAlgorithms);
            this.cipherAlgorithms = SshAlgorithms.NegotiateCipher(this.cipherAlgorithms);
            this.macAlgorithms = SshAlgorithms.NegotiateMac(this.macAlgorithms);
            this.state.names = SshAlgorithms.NegotiateCompression(this.state.names);
            this.state.bufferSize = 0;
            this.state.outputCount = 0;
            this.state.transform = null;
            this.decryptor = null;
            this.state.macAlgorithm = null;
            this.state.hmacAlgorithm = null;
            this.OutMacLength = 0;
            this.InMacLength = 0;
            this.InMacIndex = 0;
            this.compressBuffer = SessionBase.EmptyBytes;
            this.state.buffer = SessionBase.EmptyBytes;
            this.receivedMac = SessionBase.EmptyBytes;
            this.compressor = null;
            this.state.reader = null;
            this.compressHeaderSent = false;
            this.state.isComplete = false;
            this.readState = ReadStateStart;
            this.state.index = 0;
            this.state.depth = 0;
            this.state.endPosition = 0;
            // Eight-byte blocks in both directions while no cipher is set: WritePacket pads to
            // width, and RaiseDataReceived reads offset bytes before it knows a packet's length.
            this.state.width = 8;
            this.state.offset = 8;
            this.DhPrime = null;
            this.DhGenerator = null;
            this.LocalExchangeValue = null;
            this.SessionIdValue = null;
            this.RemoteCookie = null;
            this.LocalCookie = null;
            this.ExchangeHashAlgorithm = null;
            this.SessionId = null;
            this.ExchangeHash = null;
            this.LocalIdentification = "";
            this.RemoteIdentification = "";
            this.LocalKexInit = null;
            this.RemoteKexInit = null;
            this.ServerHostKeyBlob = null;
            this.NextChannelIndex = 0;
            StringPair.ClearHashtable<Hashtable>(this.Channels, '\u0344', '̈');
            TableInfoCollection.ClearArrayList<ArrayList>(this.state.processors, 992, 899);
            this.GetSyncRoot();
            this.ExchangeVersions();
            this.BeginKeyExchange();
        }

        /// <summary>
        /// Sends RemoteVersion as one line after passing it to SetServerVersion, then reads lines
        /// until a version line is accepted. Lines not starting with SSH- are collected, joined by
        /// CRLF, into the text given to SetClientVersion. Once that text reaches ReadBufferSize
        /// characters, the next such line goes to the version check instead. An SSH- line that
        /// doesn't match is thrown when AcceptAnyVersion is true; otherwise it is reported and
        /// reading goes on.
        /// </summary>
        protected internal void ExchangeVersions()
        {
            this.SetServerVersion(this.RemoteVersion);
            this.LogMessage(MessageBuilder.Format<string, string, string>("Sending local version: \"", this.RemoteVersion, "\".", 689, 'ː'));
            this.SendLine(this.RemoteVersion);
            this.SetSendPayload(SessionBase.CrLfBytes);
            // RaiseDataReceived returns at once in single-line mode, so the version text never
            // reaches the packet parser; both settings are undone after the loop.
            this.SetSingleLineMode(true);
            string line = null;
            string received = "";
            while (true)
            {
                line = this.ReadString(VersionLineLimit);
                received = AtomFeed.ConcatValues<string, string>(received, line, 752, 713);
                if (!TripleDesHelper.MatchStrings<string, string>(line, "SSH-", 490, 473) && StringLengthHelper.LengthOf<string>(received, 239, 204) < ReadBufferSize)
                {
                    received = AtomFeed.ConcatValues<string, string>(received, "\r\n", 307, 266);
                    continue;
                }
                if (IsValidVersion(line))
                {
                    break;
                }
                OpmlException error = new OpmlException(ErrorBadVersion, AtomFeed.ConcatValues<string, string>("Unrecognized remote SSH version string format: ", line, 542, 551));
                if (this.AcceptAnyVersion)
                {
                    throw error;
                }
                this.ReportError(error);
            }
            this.LogMessage("Read remote version string: \"" + line + "\".");
            this.SetClientVersion(received);
            this.SetSingleLineMode(false);
            this.SetSendPayload(SessionBase.EmptyBytes);
        }

        /// <summary>
        /// Builds and sends the local KEXINIT (20). It holds 16 cookie bytes, then name lists for
        /// key exchange, host key, ciphers, MACs and compression, with each direction given the
        /// same list. Two empty language lists, a false guess flag and an empty reserved field
        /// follow. The payload from offset 5 goes to SetClientKexInit, KexState drops to idle, and
        /// duringKeyExchange is true because ordinary sends would wait for the exchange this
        /// starts.
        /// </summary>
        protected internal void SendAlgorithmList()
        {
            this.LogMessage("Preparing algorithm negotiation.");
            ByteBuffer packet = CreatePacket(20);
            packet.WriteZeros(16);
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.kexAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.publicKeyAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.cipherAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.cipherAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.macAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.macAlgorithms, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.state.names, ","));
            packet.WriteString(PemEncodingHelper.JoinWithLastSeparator(this.state.names, ","));
            packet.WriteString("");
            packet.WriteString("");
            packet.WriteBool(false);
            packet.WriteByteArray(SessionBase.EmptyBytes);
            this.SetClientKexInit(packet.CopyFrom(5));
            this.KexState = KexStateIdle;
            this.LogMessage("Sending local enabled algorithm list.");
            this.WritePacket(packet, true);
        }

        public void SetServerHostKeyBlob(byte[] blob)
        {
            this.ServerHostKeyBlob = blob;
        }

        public BigNumber GetRemoteCookie()
        {
            return this.SessionIdValue;
        }

        public BigNumber GetLocalCookie()
        {
            return this.RemoteCookie;
        }

        public BigNumber GetLocalCookieAlt()
        {
            return this.LocalCookie;
        }

        /// <summary>
        /// Parses hex into the local private value and recomputes the public value through
        /// SetLocalExchangeValue; the X setting writes through here.
        /// </summary>
        public void SetRemoteExchangeValue(string hexValue)
        {
            this.SetLocalExchangeValue(new BigNumber(hexValue, 16));
        }

        /// <summary>
        /// Hex of LocalExchangeValue, or "" before one is set; the X setting reads back through
        /// here.
        /// </summary>
        public string GetPendingString()
        {
            return this.LocalExchangeValue != null ? this.LocalExchangeValue.ToRadixString(16) : "";
        }

        /// <summary>
        /// For the two fixed-group names, sets the fixed prime, generator 2 and SHA1. It then draws
        /// a random private value of bits/8 bytes, read as a positive number: 128 bytes for the
        /// 1024-bit group and 256 for the 2048-bit one. For other names, DhPrime and DhGenerator
        /// keep their current values and bits stays 0.
        /// </summary>
        public void InitDhGroup()
        {
            int bits = 0;
            try
            {
                if (XmlName.AreEqual<string, string>(this.KexAlgorithm, SshAlgorithms.KexGroup1Sha1, 555, 604))
                {
                    this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
                    this.DhGenerator = new BigNumber("2", 10);
                    bits = 1024;
                    this.ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA1");
                }
                else if (XmlName.AreEqual<string, string>(this.KexAlgorithm, SshAlgorithms.KexGroup14Sha1, 812, 859))
                {
                    this.DhPrime = new BigNumber("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    this.DhGenerator = new BigNumber("2", 10);
                    bits = 2048;
                    this.ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA1");
                }
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorKeyGeneration, AtomFeed.ConcatValues<string, string>("Cannot generate X: ", OpmlException.GetErrorText(ex), 902, 959));
            }
            // SetLocalExchangeValue also computes the public value from it.
            this.SetLocalExchangeValue(new BigNumber(1, CryptoHelper.GenerateRandomBytes(bits / 8)));
        }

        /// <summary>
        /// Stores x and passes DhGenerator^x mod DhPrime to SetSessionId; DhGenerator and DhPrime
        /// must already be set.
        /// </summary>
        public void SetLocalExchangeValue(BigNumber value)
        {
            this.LocalExchangeValue = value;
            this.SetSessionId(this.DhGenerator.modPow(this.LocalExchangeValue, this.DhPrime));
        }

        /// <summary>
        /// Parses the peer's KEXINIT and selects one algorithm per field with NegotiateOrThrow,
        /// which throws ErrorNegotiationFailed when a field has no match. The packet goes to
        /// SetServerKexInit first, and the 16-byte cookie is skipped. For a GCM cipher the MAC list
        /// is read but ignored and the MAC is none. The language lists are read and dropped.
        /// </summary>
        protected internal virtual void ReadAlgorithmList(ByteBuffer packet)
        {
            this.LogMessage("Reading remote enabled algorithm list.");
            this.SetServerKexInit(packet.ToArray());
            packet.ReadBytes(16);
            string[] remoteKex = PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ",");
            string[] remoteHostKey = PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ",");
            this.KexAlgorithm = this.NegotiateOrThrow(this.kexAlgorithms, remoteKex, "key exchange");
            this.HostKeyAlgorithm = this.NegotiateOrThrow(this.publicKeyAlgorithms, remoteHostKey, "server host key");
            this.ClientCipherName = this.NegotiateOrThrow(this.cipherAlgorithms, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "client encryption");
            this.ServerCipherName = this.NegotiateOrThrow(this.cipherAlgorithms, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "server encryption");
            if (this.IsGcmCipher(this.ClientCipherName))
            {
                packet.ReadDefaultString();
                this.ClientMacName = "none";
            }
            else
            {
                this.ClientMacName = this.NegotiateOrThrow(this.macAlgorithms, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "client MAC");
            }
            if (this.IsGcmCipher(this.ServerCipherName))
            {
                packet.ReadDefaultString();
                this.ServerMacName = "none";
            }
            else
            {
                this.ServerMacName = this.NegotiateOrThrow(this.macAlgorithms, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "server MAC");
            }
            this.ClientCompression = this.NegotiateOrThrow(this.state.names, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "client compression");
            this.ServerCompression = this.NegotiateOrThrow(this.state.names, PemEncodingHelper.SplitDefault(packet.ReadDefaultString(), ","), "server compression");
            packet.ReadDefaultString();
            packet.ReadDefaultString();
            this.KeyAlgorithmMismatch = false;
            // When the peer says a guessed packet follows, the guess stands only if its first
            // key-exchange and host-key names both equal the selected ones, ignoring case;
            // otherwise KeyAlgorithmMismatch is set.
            bool guessFollows = packet.ReadBool();
            if (guessFollows)
            {
                if (!(PemEncodingHelper.EqualsIgnoreCase(this.KexAlgorithm, remoteKex[0]) && PemEncodingHelper.EqualsIgnoreCase(this.HostKeyAlgorithm, remoteHostKey[0])))
                {
                    this.KeyAlgorithmMismatch = true;
                }
            }
            this.LogMessage("Algorithm negotiation complete.");
        }

        /// <summary>
        /// Stores the SendLocalKeysAfterRemoteKeys setting in RekeyRequested.
        /// </summary>
        public void SetCompressionFlag(bool value)
        {
            this.RekeyRequested = value;
        }

        public bool GetCompressionFlag()
        {
            return this.RekeyRequested;
        }

        /// <summary>
        /// Byte count that triggers rekeying from RaiseDataReceived; 0 or less turns it off.
        /// </summary>
        public void SetRekeyThreshold(long threshold)
        {
            this.rekeyThreshold = threshold;
        }

        public long GetRekeyThreshold()
        {
            return this.rekeyThreshold;
        }

        /// <summary>
        /// Sends KEXINIT, turns reading on and blocks under SyncRoot until KexState reaches
        /// complete, checking the connection on each wake; the incoming handlers move the states in
        /// between. Throws ErrorNotConnected before starting or if the peer disconnects meanwhile.
        /// </summary>
        protected internal void BeginKeyExchange()
        {
            if (!this.IsConnected())
            {
                throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
            }
            lock (this.SyncRoot)
            {
                this.LogMessage("Beginning key exchange.");
                this.SendAlgorithmList();
                this.SetReadEnabled(true);
                while (this.KexState != KexStateComplete)
                {
                    if (!this.IsConnected())
                    {
                        throw new OpmlException(ErrorNotConnected, "Other end disconnected during key negotiation.");
                    }
                    this.WaitUntilDeadline();
                }
            }
        }

        /// <summary>
        /// Drops text before the first SSH- in an identification string, so preamble lines gathered
        /// by ExchangeVersions stay out of the exchange hash. The position is found in
        /// GeneralSettings.A(version) and cut from version itself; an index not above 0 returns the
        /// string unchanged.
        /// </summary>
        private string StripVersionPrefix(string version)
        {
            int index = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(GeneralSettings.A<string>(version, 'Ô', 138), "SSH-", 857, 'Ͳ');
            return index > 0 ? PemEncodingHelper.SubstringFrom(version, index) : version;
        }

        /// <summary>
        /// Hashes, with ExchangeHashAlgorithm, the two identification strings, both KEXINIT
        /// payloads and the host-key blob. For group-exchange algorithms the size request, DhPrime
        /// and DhGenerator follow. It ends with SessionIdValue, RemoteCookie and LocalCookie.
        /// ComputeKeys runs first, and the result replaces SessionId every time.
        /// </summary>
        protected internal void ComputeExchangeHash()
        {
            this.ComputeKeys();
            ByteBuffer buffer = new ByteBuffer();
            buffer.WriteString(this.StripVersionPrefix(this.LocalIdentification));
            buffer.WriteString(this.StripVersionPrefix(this.RemoteIdentification));
            buffer.WriteByteArray(this.LocalKexInit);
            buffer.WriteByteArray(this.RemoteKexInit);
            buffer.WriteByteArray(this.ServerHostKeyBlob);
            if (SshAlgorithms.IsGroupExchangeKex(this.KexAlgorithm))
            {
                // With UseOldGexRequest only the preferred size is hashed, not the minimum and
                // maximum.
                if (!this.UseOldGexRequest)
                {
                    buffer.WriteInt32(this.GexMinBits);
                }
                buffer.WriteInt32(this.GexPreferredBits);
                if (!this.UseOldGexRequest)
                {
                    buffer.WriteInt32(this.GexMaxBits);
                }
                buffer.WriteByteArray(this.DhPrime.ToByteArray());
                buffer.WriteByteArray(this.DhGenerator.ToByteArray());
                buffer.WriteByteArray(this.SessionIdValue.ToByteArray());
                buffer.WriteByteArray(this.RemoteCookie.ToByteArray());
                buffer.WriteByteArray(this.LocalCookie.ToByteArray());
            }
            else
            {
                buffer.WriteByteArray(this.SessionIdValue.ToByteArray());
                buffer.WriteByteArray(this.RemoteCookie.ToByteArray());
                buffer.WriteByteArray(this.LocalCookie.ToByteArray());
            }
            try
            {
                this.SessionId = Asn1DigestReader.ComputeDigest<HashAlgorithm>(this.ExchangeHashAlgorithm, buffer.ToArray(), 865, 774);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorExchangeHash, AtomFeed.ConcatValues<string, string>("Failed to generate exchange hash: ", OpmlException.GetErrorText(ex), 76, 117));
            }
            // Only the first exchange sets ExchangeHash; later rekeys leave it, and DeriveKey
            // keeps using it.
            if (this.ExchangeHash == null)
            {
                this.ExchangeHash = this.SessionId;
            }
        }

        /// <summary>
        /// Computes the exchange hash on first use; DeriveKey calls this for every key it builds.
        /// </summary>
        public byte[] GetSessionId()
        {
            if (this.SessionId == null)
            {
                this.ComputeExchangeHash();
            }
            return this.SessionId;
        }

        /// <summary>
        /// Computed on first use like GetSessionId; afterward it keeps the first exchange's hash.
        /// </summary>
        public byte[] GetExchangeHash()
        {
            if (this.ExchangeHash == null)
            {
                this.ComputeExchangeHash();
            }
            return this.ExchangeHash;
        }

        public byte[] GetServerHostKeyBlob()
        {
            return this.ServerHostKeyBlob;
        }

        /// <summary>
        /// Derives each direction's material with letters A to F: A and B for IVs, C and D for
        /// keys, E and F for MAC keys, client before server. Lengths come from SshKeyLengths for
        /// the negotiated names; GCM ciphers get no MAC key.
        /// </summary>
        protected internal void DeriveAllKeys()
        {
            this.ClientIv = this.DeriveKey('A', SshKeyLengths.Y(this.ClientCipherName));
            this.ClientKey = this.DeriveKey('C', SshKeyLengths.Q(this.ClientCipherName));
            if (!this.IsGcmCipher(this.ClientCipherName))
            {
                this.ClientMacKey = this.DeriveKey('E', SshKeyLengths.O(this.ClientMacName, this.bugCompatibleHmac));
            }
            this.ServerIv = this.DeriveKey('B', SshKeyLengths.Y(this.ServerCipherName));
            this.ServerKey = this.DeriveKey('D', SshKeyLengths.Q(this.ServerCipherName));
            if (!this.IsGcmCipher(this.ServerCipherName))
            {
                this.ServerMacKey = this.DeriveKey('F', SshKeyLengths.O(this.ServerMacName, this.bugCompatibleHmac));
            }
        }

        /// <summary>
        /// Builds a key of length bytes. The first block hashes the secret (LocalCookie, added with
        /// WriteByteArray), SessionId, the letter and ExchangeHash. Each further block hashes the
        /// secret, SessionId and all key bytes so far, and filled grows by a whole digest per
        /// round. With a 20-byte digest, two rounds cover a 32-byte key. A CryptographicException
        /// becomes ErrorKeyCalculation naming the letter.
        /// </summary>
        public byte[] DeriveKey(char letter, int length)
        {
            try
            {
                byte[] key = new byte[length];
                byte[] hash = this.GetSessionId();
                byte[] secret = this.LocalCookie.ToByteArray();
                ByteBuffer buffer = new ByteBuffer();
                buffer.WriteByteArray(secret);
                buffer.WriteBytes(hash);
                buffer.WriteByte((byte)letter);
                buffer.WriteBytes(this.ExchangeHash);
                byte[] digest = Asn1DigestReader.ComputeDigest<HashAlgorithm>(this.ExchangeHashAlgorithm, buffer.ToArray(), 862, 825);
                int filled = ClampHelper.d(digest.Length, length, '\u0082', 171);
                ArrayCopier.F(digest, 0, key, 0, filled);
                while (filled < key.Length)
                {
                    buffer = new ByteBuffer();
                    buffer.WriteByteArray(secret);
                    buffer.WriteBytes(hash);
                    buffer.WriteBytesRange(key, 0, filled);
                    digest = Asn1DigestReader.ComputeDigest<HashAlgorithm>(this.ExchangeHashAlgorithm, buffer.ToArray(), 277, 370);
                    ArrayCopier.F(digest, 0, key, filled, ClampHelper.d(length - filled, digest.Length, 'ʫ', 642));
                    filled += digest.Length;
                }
                return key;
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorKeyCalculation, string.Concat(new object[] { "Failed to calculate key '", letter, "': ", OpmlException.GetErrorText(ex) }));
            }
        }

        /// <summary>
        /// Sets up the outgoing direction from the negotiated names: the cipher transform and its
        /// block size in state.width, the MAC and OutMacLength, and compression. WriteIv is cleared
        /// first and set again by CreateCipherTransform only for counter and GCM ciphers. A
        /// CryptographicException becomes ErrorKeyGeneration.
        /// </summary>
        protected internal void InitEncryption(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName)
        {
            try
            {
                this.WriteIv = null;
                this.state.transform = this.CreateCipherTransform(cipherName, 1, key, iv);
                this.state.width = CryptoHelper.GetOutputBlockSize(this.state.transform);
                // For arcfour128 and arcfour256, 1536 zero bytes are run through the new transform
                // and the output discarded, so data starts later in the keystream; a failure here
                // is ignored.
                if (XmlName.AreEqual<string, string>(cipherName, "arcfour128", 44, 91) || XmlName.AreEqual<string, string>(cipherName, "arcfour256", 48, 71))
                {
                    try
                    {
                        this.state.transform.TransformBlock(new byte[1536], 0, 1536, new byte[1536], 0);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (XmlName.AreEqual<string, string>(macName, "none", 25, 110))
                {
                    this.state.macAlgorithm = null;
                    this.OutMacLength = 0;
                }
                else
                {
                    // The first two dash-separated parts form the hash name, so hmac-sha1 gives
                    // hmacsha1. hmac-sha2 names then take their third part: hmac-sha2-512 gives
                    // hmacsha512, and hmac-sha2-256 or a bare hmac-sha2 gives hmacsha256.
                    string[] parts = PemEncodingHelper.SplitDefault(macName, "-");
                    string hashName = PemEncodingHelper.JoinRange("", parts, 0, 2);
                    if (XmlName.AreEqual<string, string>(hashName, "hmacsha2", 812, 859))
                    {
                        if (parts.Length >= 3 && !XmlName.AreEqual<string, string>(parts[2], "256", 637, 522))
                        {
                            hashName = AtomFeed.ConcatValues<string, string>("hmacsha", parts[2], 840, 881);
                        }
                        else
                        {
                            hashName = "hmacsha256";
                        }
                    }
                    this.state.macAlgorithm = null;
                    // With DefaultCryptoProvider2 as default provider, a checked keyed hash is
                    // tried first; any failure falls back to CreateKeyedHashAlgorithm.
                    if ((object)CryptoProviderBase2.GetDefaultProvider() is DefaultCryptoProvider2)
                    {
                        try
                        {
                            this.state.macAlgorithm = CryptoHelper.CreateKeyedHashAlgorithmChecked(hashName, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (this.state.macAlgorithm == null)
                    {
                        this.state.macAlgorithm = CryptoHelper.CreateKeyedHashAlgorithm(hashName);
                    }
                    CryptoHelper.SetHmacKey((KeyedHashAlgorithm)this.state.macAlgorithm, macKey);
                    // The hash size is divided by 8, and a name containing -96 is cut to 96 before
                    // dividing, so hmac-sha1-96 sends 12 MAC bytes.
                    this.OutMacLength = CryptoHelper.GetHashSize(this.state.macAlgorithm);
                    int truncated = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(macName, "-96", 464, 'ǻ');
                    if (truncated > -1)
                    {
                        this.OutMacLength = 96;
                    }
                    this.OutMacLength /= 8;
                }
                // Only the exact name zlib turns compression on; anything else turns it off and
                // drops the buffer.
                if (XmlName.AreEqual<string, string>(compressionName, "zlib", 569, 590))
                {
                    this.compressor = new DeflateEngine();
                    this.compressBuffer = new byte[ReadBufferSize];
                }
                else
                {
                    this.compressor = null;
                    this.compressBuffer = null;
                }
                // The header bytes go out again with the first compressed packet after new keys.
                this.compressHeaderSent = false;
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorKeyGeneration, "Error calculating encryption keyset: " + OpmlException.GetErrorText(ex));
            }
        }

        protected internal ICryptoTransform CreateCipherTransform(string cipherName, int direction, byte[] key, byte[] iv)
        {
            SymmetricAlgorithm algorithm = null;
            bool counterMode = false;
            byte[] transformIv = iv;
            ICryptoTransform transform;
            if (Poly1305Mac.EndsWithText<string, string>(cipherName, "-gcm@openssh.com", 'Η', 'ο') && TripleDesHelper.MatchStrings<string, string>(cipherName, "aes", 888, 843))
            {
                if (SessionBase.FipsCompliant)
                {
                    throw new OpmlException(SessionBase.PlatformUnavailableCode, MessageBuilder.Format<string, string, string>("Could not create symmetric algorithm: ", cipherName, ". Not supported in FIPS mode.", 225, '\u0080'));
                }
                if (direction == 0)
                {
                    this.ReadIv = (byte[])ValueCloner.CloneValue<Array>(iv, 453, 428);
                }
                else
                {
                    this.WriteIv = (byte[])ValueCloner.CloneValue<Array>(iv, 696, 721);
                }
                transform = (ICryptoTransform)new StringFinder(key, transformIv, 128, direction != 0);
            }
            else
            {
                if (Poly1305Mac.EndsWithText<string, string>(cipherName, "-ctr", 'd', 'L'))
                {
                    // The four characters of -ctr are cut, so aes128-ctr becomes aes128.
                    cipherName = PemEncodingHelper.SubstringRange(cipherName, 0, StringLengthHelper.LengthOf<string>(cipherName, 914, 945) - 4);
                    if ((object)CryptoProviderBase2.GetDefaultProvider() is DefaultCryptoProvider2)
                    {
                        try
                        {
                            algorithm = CryptoHelper.CreateSymmetricAlgorithmChecked(cipherName, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (algorithm == null)
                    {
                        algorithm = CryptoHelper.CreateSymmetricAlgorithm(cipherName);
                    }
                    CryptoHelper.SetCipherMode(algorithm, CipherMode.ECB);
                    transformIv = null;
                    counterMode = true;
                }
                else
                {
                    if ((object)CryptoProviderBase2.GetDefaultProvider() is DefaultCryptoProvider2)
                    {
                        try
                        {
                            algorithm = CryptoHelper.CreateSymmetricAlgorithmChecked(cipherName, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (algorithm == null)
                    {
                        algorithm = CryptoHelper.CreateSymmetricAlgorithm(cipherName);
                    }
                    CryptoHelper.SetCipherMode(algorithm, CipherMode.CBC);
                }
                CryptoHelper.SetPadding(algorithm, PaddingMode.None);
                if (direction == 0)
                {
                    if (counterMode)
                    {
                        this.ReadIv = (byte[])ValueCloner.CloneValue<Array>(iv, 254, 151);
                        transform = (ICryptoTransform)CryptoTransformFactory.a<SymmetricAlgorithm>(algorithm, key, transformIv, 201, 204);
                    }
                    else
                    {
                        this.ReadIv = null;
                        transform = (ICryptoTransform)ByteBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(algorithm, key, transformIv, 1008, 957);
                    }
                }
                else
                {
                    // Clone keeps the caller's iv unchanged while the counter advances.
                    this.WriteIv = counterMode ? (byte[])iv.Clone() : null;
                    transform = algorithm.CreateEncryptor(key, transformIv);
                }
            }
            return transform;
        }

        /// <summary>
        /// Mirror of InitEncryption for incoming packets. It sets the decryptor and its block size
        /// in state.offset, the incoming MAC and InMacLength with receivedMac sized to match, and
        /// an inflater for zlib. isComplete goes false, so the zlib header of the next compressed
        /// packet is checked.
        /// </summary>
        protected internal void InitDecryption(string cipherName, byte[] iv, byte[] key, string macName, byte[] macKey, string compressionName)
        {
            try
            {
                this.ReadIv = null;
                this.decryptor = this.CreateCipherTransform(cipherName, 0, key, iv);
                this.state.offset = CryptoHelper.GetOutputBlockSize(this.decryptor);
                if (XmlName.AreEqual<string, string>(cipherName, "arcfour128", 441, 462) || XmlName.AreEqual<string, string>(cipherName, "arcfour256", 53, 66))
                {
                    try
                    {
                        this.decryptor.TransformBlock(new byte[1536], 0, 1536, new byte[1536], 0);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (XmlName.AreEqual<string, string>(macName, "none", 848, 807))
                {
                    this.state.hmacAlgorithm = null;
                    this.InMacLength = 0;
                }
                else
                {
                    string[] parts = PemEncodingHelper.SplitDefault(macName, "-");
                    string hashName = PemEncodingHelper.JoinRange("", parts, 0, 2);
                    if (XmlName.AreEqual<string, string>(hashName, "hmacsha2", 942, 985))
                    {
                        if (parts.Length >= 3 && !XmlName.AreEqual<string, string>(parts[2], "256", 585, 574))
                        {
                            hashName = AtomFeed.ConcatValues<string, string>("hmacsha", parts[2], 68, 125);
                        }
                        else
                        {
                            hashName = "hmacsha256";
                        }
                    }
                    this.state.hmacAlgorithm = null;
                    if ((object)CryptoProviderBase2.GetDefaultProvider() is DefaultCryptoProvider2)
                    {
                        try
                        {
                            this.state.hmacAlgorithm = CryptoHelper.CreateKeyedHashAlgorithmChecked(hashName, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (this.state.hmacAlgorithm == null)
                    {
                        this.state.hmacAlgorithm = CryptoHelper.CreateKeyedHashAlgorithm(hashName);
                    }
                    CryptoHelper.SetHmacKey(this.state.hmacAlgorithm, macKey);
                    this.InMacLength = CryptoHelper.GetHashSize(this.state.hmacAlgorithm);
                    int truncated = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(macName, "-96", 979, 'ϸ');
                    if (truncated > -1)
                    {
                        this.InMacLength = 96;
                    }
                    this.InMacLength /= 8;
                }
                this.receivedMac = new byte[this.InMacLength];
                if (XmlName.AreEqual<string, string>(compressionName, "zlib", 587, 572))
                {
                    this.state.reader = new Inflater();
                    this.state.buffer = new byte[ReadBufferSize];
                }
                else
                {
                    this.state.reader = null;
                    this.state.buffer = null;
                }
                this.state.isComplete = false;
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ErrorKeyGeneration, "Error calculating decryption keyset: " + OpmlException.GetErrorText(ex));
            }
        }

        /// <summary>
        /// With no counter, one TransformBlock call handles the whole range, which is the CBC case.
        /// With a counter it runs CTR: each counter block is encrypted into keyStream, XORed with
        /// the next input block, and then stepped by IncrementSequence. Only whole counter-sized
        /// blocks are handled, so count must be a multiple of the counter length, as WritePacket
        /// and AppendAndDecrypt ensure. Returns count.
        /// </summary>
        protected internal int TransformBlocks(ICryptoTransform transform, byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            if (counter == null)
            {
                return transform.TransformBlock(input, inputOffset, count, output, outputOffset);
            }
            int remaining = count;
            byte[] keyStream = new byte[counter.Length];
            while (remaining > 0)
            {
                transform.TransformBlock(counter, 0, counter.Length, keyStream, 0);
                for (int i = 0; i < counter.Length; i++)
                {
                    output[outputOffset + i] = (byte)(keyStream[i] ^ input[inputOffset + i]);
                }
                outputOffset += counter.Length;
                inputOffset += counter.Length;
                remaining -= counter.Length;
                IncrementSequence(counter);
            }
            return count;
        }

        /// <summary>
        /// Adds one to the counter read as big-endian 32-bit words, carrying from the last word
        /// toward the front; the loop stops before offset 0, so the first word never changes. For a
        /// 16-byte counter ending in FF FF FF FF, the last word wraps to 0 and the word at offset 8
        /// rises by one.
        /// </summary>
        public static void IncrementSequence(byte[] counter)
        {
            for (int offset = counter.Length - 4; offset > 0; offset -= 4)
            {
                long value = PemEncodingHelper.ReadBigEndianValue(counter, offset, 4);
                value++;
                if (value <= 4294967295L)
                {
                    PemEncodingHelper.WriteBigEndian(value, counter, offset, 4);
                    return;
                }
                PemEncodingHelper.WriteBigEndian(0L, counter, offset, 4);
            }
        }

        /// <summary>
        /// Returns the certificate's fh() only when a certificate is set and its fS() is true, else
        /// 0. GetHostKeyBlob treats 3, the value GetKeyParameters routes to its EC branch, like the
        /// RSA and DSA names.
        /// </summary>
        protected internal int GetKeyType()
        {
            if (this.state.input != null && this.state.input.fS())
            {
                return this.state.input.fh();
            }
            return 0;
        }

        /// <summary>
        /// Public-key blob from the certificate. RSA writes ssh-rsa, then exponent and modulus,
        /// each through BigNumber(1, …) so it reads as positive. EC parameters go to yh.S, and the
        /// last branch writes the DSA p, q, g and y.
        /// </summary>
        protected internal byte[] BuildRsaOrDsaBlob()
        {
            ByteBuffer blob = new ByteBuffer();
            object keyParameters = GetKeyParameters(this.state.input, true);
            if (keyParameters is RSAParameters)
            {
                RSAParameters rsa = (RSAParameters)keyParameters;
                blob.WriteString("ssh-rsa");
                blob.WriteByteArray(new BigNumber(1, rsa.Exponent).ToByteArray());
                blob.WriteByteArray(new BigNumber(1, rsa.Modulus).ToByteArray());
            }
            else if (keyParameters is EccParameters)
            {
                yh.S((EccParameters)keyParameters, blob);
            }
            else
            {
                DSAParameters dsa = (DSAParameters)keyParameters;
                blob.WriteString("");
                blob.WriteByteArray(new BigNumber(1, dsa.P).ToByteArray());
                blob.WriteByteArray(new BigNumber(1, dsa.Q).ToByteArray());
                blob.WriteByteArray(new BigNumber(1, dsa.G).ToByteArray());
                blob.WriteByteArray(new BigNumber(1, dsa.Y).ToByteArray());
            }
            return blob.ToArray();
        }

        /// <summary>
        /// The RSA and DSA names and key type 3 use BuildRsaOrDsaBlob; any other algorithm takes
        /// the certificate's g() result.
        /// </summary>
        protected internal byte[] GetHostKeyBlob(string algorithm)
        {
            if (PemEncodingHelper.EqualsIgnoreCase("ssh-rsa", algorithm) || PemEncodingHelper.EqualsIgnoreCase("ssh-dss", algorithm) || this.GetKeyType() == 3)
            {
                return this.BuildRsaOrDsaBlob();
            }
            return this.GetClientCertificate().g();
        }

        /// <summary>
        /// Allocates a direct-tcpip channel and opens it to host and port with the originator
        /// given. Blocks until the peer answers and throws ErrorChannelOpen on refusal.
        /// </summary>
        public ArmorStates CreateTcpipChannel(string host, int port, string originatorHost, int originatorPort)
        {
            ArmorStates channel = this.OpenDirectTcpipChannel();
            this.OpenTcpipChannel(channel, host, port, originatorHost, originatorPort);
            return channel;
        }

        public void OpenTcpipChannel(ArmorStates channel, string host, int port, string originatorHost, int originatorPort)
        {
            this.ProcessChannelOpen(channel, new object[] { host, port, originatorHost, originatorPort });
        }

        protected internal ArmorStates OpenChannel(string channelType)
        {
            return this.OpenChannelWithArgs(channelType, null);
        }

        /// <summary>
        /// Allocates and then opens a channel. For direct-tcpip or forwarded-tcpip types,
        /// ProcessChannelOpen reads four entries from args, so the null args from OpenChannel would
        /// throw for those types.
        /// </summary>
        protected internal ArmorStates OpenChannelWithArgs(string channelType, object[] args)
        {
            ArmorStates channel = this.AllocateChannel(channelType);
            this.ProcessChannelOpen(channel, args);
            return channel;
        }

        /// <summary>
        /// Sends CHANNEL_OPEN (90) with the channel type and three int32 values from the channel.
        /// For direct-tcpip and forwarded-tcpip it adds host, port, originator host and originator
        /// port, so args must hold string, int, string, int. It waits for 91 or 92. On 91 the
        /// reply's channel gets the next three fields through r(...) and OnChannelClosed is called.
        /// On 92, Channels and the channel's W() go to Qmj.c and ErrorChannelOpen is thrown.
        /// </summary>
        public void ProcessChannelOpen(ArmorStates channel, object[] args)
        {
            if (!this.IsConnected())
            {
                throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
            }
            string channelType = channel.X();
            ByteBuffer packet = CreatePacket(90);
            packet.WriteString(channelType);
            packet.WriteInt32(channel.S());
            packet.WriteInt32(channel.b());
            packet.WriteInt32(channel.t());
            if (PemEncodingHelper.EqualsIgnoreCase(channelType, "direct-tcpip") || PemEncodingHelper.EqualsIgnoreCase(channelType, "forwarded-tcpip"))
            {
                packet.WriteString((string)args[0]);
                packet.WriteInt32((int)args[1]);
                packet.WriteString((string)args[2]);
                packet.WriteInt32((int)args[3]);
            }
            ByteBuffer reply = this.SendAndWait(packet, new byte[] { 91, 92 });
            switch (GetMessageType(reply))
            {
                case 91:
                    // The channel is looked up again from the reply; with IgnoreInvalidPackets
                    // set, an unknown id ends the method without error.
                    channel = this.GetMessageChannel(reply, false);
                    if (channel == null)
                    {
                        break;
                    }
                    channel.r(reply.ReadInt32(), reply.ReadSized(4), reply.ReadInt32());
                    this.LogMessage(NamespaceXmlWriter.JoinStrings(new string[] { "Successfully opened \"", channel.X(), "\" channel [", channel.W(), "]." }, 358, 'Ĵ'));
                    this.OnChannelClosed(channel);
                    break;
                case 92:
                    channel = this.GetMessageChannel(reply, false);
                    if (channel == null)
                    {
                        break;
                    }
                    Qmj.c<object, Hashtable>(this.Channels, channel.W(), '}', '#');
                    throw new OpmlException(ErrorChannelOpen, "Could not open channel.");
            }
        }

        /// <summary>
        /// Only allocates and registers the channel; nothing is sent until OpenTcpipChannel.
        /// </summary>
        public ArmorStates OpenDirectTcpipChannel()
        {
            return this.AllocateChannel("direct-tcpip");
        }

        /// <summary>
        /// Probes Channels for a free index from NextChannelIndex upward, wrapping at
        /// maxChannelCount, and throws ErrorChannelOpen after a full lap. With maxChannelCount 4,
        /// NextChannelIndex 3 and slots 3 and 0 taken, index 1 is used. The channel gets
        /// MaxWindowSize and MaxPacketSize and is stored under the index string. A maxChannelCount
        /// of 0 throws DivideByZeroException once the first probed slot is in use.
        /// </summary>
        public virtual ArmorStates AllocateChannel(string channelType)
        {
            int index = this.NextChannelIndex;
            while (HashtableUtil.d(this.Channels, NumberBlock.JoinPair<object, object>("", (object)index, 689, 756)) != null)
            {
                index = (index + 1) % this.GetMaxChannelCount();
                if (index == this.NextChannelIndex)
                {
                    throw new OpmlException(ErrorChannelOpen, "No channels available.");
                }
            }
            this.NextChannelIndex = index;
            this.LogMessage(TextValue2.JoinStrings(new object[] { "Attempting to open \"", channelType, "\" channel [", index, "]." }, 727, 'ˆ'));
            ArmorStates channel = this.CreateChannel(this, channelType, NumberBlock.JoinPair<object, object>("", (object)index, 874, 815));
            channel.O(index, this.MaxWindowSize, this.MaxPacketSize);
            HashtableUtil.Y(this.Channels, string.Concat("", index), channel);
            return channel;
        }

        /// <summary>
        /// Handles a peer CHANNEL_OPEN. It takes a free index as AllocateChannel does, reads type,
        /// sender channel, initial window and maximum packet, and passes the remaining bytes to
        /// OnSignature. A denial answers CHANNEL_OPEN_FAILURE (92). Acceptance stores a new channel
        /// made with SessionBase.MaxBufferSize and DefaultPacketSize, calls OnChannelClosed and
        /// answers CHANNEL_OPEN_CONFIRMATION (91). NextChannelIndex ends on the chosen index in
        /// both cases.
        /// </summary>
        protected internal virtual void AcceptChannelOpen(ByteBuffer packet)
        {
            int index = this.NextChannelIndex;
            while (HashtableUtil.d(this.Channels, NumberBlock.JoinPair<object, object>("", (object)index, 650, 719)) != null)
            {
                index = (index + 1) % this.GetMaxChannelCount();
                if (index == this.NextChannelIndex)
                {
                    throw new OpmlException(ErrorChannelOpen, "No channels available.");
                }
            }
            this.NextChannelIndex = index;
            string channelType = packet.ReadDefaultString();
            int senderChannel = packet.ReadInt32();
            long initialWindow = packet.ReadInt32();
            int maxPacket = packet.ReadInt32();
            byte[] extraData = packet.GetBytes(packet.GetPosition(), packet.GetWrittenLength() - packet.GetPosition());
            bool[] accepted = new bool[1];
            this.OnSignature(NumberBlock.JoinPair<object, object>("", (object)index, 772, 833), channelType, extraData, accepted);
            if (!accepted[0])
            {
                packet = CreatePacket(92);
                packet.WriteInt32(senderChannel);
                packet.WriteInt32(2);
                packet.WriteString("Connection denied by software.");
                packet.WriteString("");
            }
            else
            {
                ArmorStates channel = this.CreateChannel(this, channelType, NumberBlock.JoinPair<object, object>("", (object)index, 619, 558));
                channel.O(this.NextChannelIndex, SessionBase.MaxBufferSize, DefaultPacketSize);
                channel.r(senderChannel, initialWindow, maxPacket);
                HashtableUtil.Y(this.Channels, NumberBlock.JoinPair<object, object>("", (object)index, 791, 850), channel);
                packet = CreatePacket(91);
                packet.WriteInt32(channel.a());
                packet.WriteInt32(channel.S());
                packet.WriteInt32(channel.b());
                packet.WriteInt32(channel.t());
                this.OnChannelClosed(channel);
            }
            this.SendPacket(packet);
        }

        /// <summary>
        /// Factory a subclass may override to supply its own channel type; the id is the decimal
        /// index string.
        /// </summary>
        protected internal virtual ArmorStates CreateChannel(SshSession session, string channelType, string channelId)
        {
            return new ArmorStates(session, channelType, AtomFeed.ConcatValues<string, string>("", channelId, 918, 943));
        }

        /// <summary>
        /// Throws ErrorInvalidChannelId when the id isn't a key of Channels.
        /// </summary>
        protected internal ArmorStates GetChannel(string channelId)
        {
            if (!NameValueAttribute.HasKey<object, Hashtable>(this.Channels, channelId, 762, 'ʘ'))
            {
                throw new OpmlException(ErrorInvalidChannelId, "Invalid channel id.");
            }
            return (ArmorStates)HashtableUtil.d(this.Channels, channelId);
        }

        /// <summary>
        /// Reads the int32 at the current position as the local channel id and looks it up. Unknown
        /// ids return null with IgnoreInvalidPackets set and otherwise throw
        /// ErrorInvalidChannelMessage. With consumeWindow, the whole payload length, type byte and
        /// id included, goes to t(). When b() is 0 or less, keys are complete and QK() is true, a
        /// window adjust goes out at once.
        /// </summary>
        protected internal ArmorStates GetMessageChannel(ByteBuffer packet, bool consumeWindow)
        {
            string channelId = NumberBlock.JoinPair<object, object>("", (object)packet.ReadInt32(), 925, 984);
            if (!NameValueAttribute.HasKey<object, Hashtable>(this.Channels, channelId, 825, '͛'))
            {
                if (this.state.isDirty)
                {
                    return null;
                }
                throw new OpmlException(ErrorInvalidChannelMessage, "Received channel message with an invalid channel id.");
            }
            ArmorStates channel = (ArmorStates)HashtableUtil.d(this.Channels, channelId);
            if (consumeWindow)
            {
                int length = packet.GetWrittenLength();
                channel.t(length);
                if (channel.b() <= 0 && this.IsKeyExchangeComplete() && channel.QK())
                {
                    this.SendWindowAdjust(channel);
                }
            }
            return channel;
        }

        /// <summary>
        /// Sends CHANNEL_WINDOW_ADJUST (93) for MaxWindowSize minus the channel's b(), then passes
        /// that increment to f(); with MaxWindowSize 65536 and b() at -100 the increment is 65636.
        /// </summary>
        protected internal void SendWindowAdjust(ArmorStates channel)
        {
            int increment = this.MaxWindowSize - channel.b();
            ByteBuffer packet = CreatePacket(93);
            packet.WriteInt32(channel.a());
            packet.WriteInt32(increment);
            this.SendPacket(packet);
            channel.f(increment);
        }

        /// <summary>
        /// Closes the channel at NextChannelIndex, the index most recently allocated or accepted;
        /// throws ErrorInvalidChannelId if nothing is stored there.
        /// </summary>
        public void CloseCurrentChannel()
        {
            this.CloseChannelIfNeeded(this.GetChannel(NumberBlock.JoinPair<object, object>("", (object)this.NextChannelIndex, 382, 315)));
        }

        /// <summary>
        /// QY() runs first only with SendEOFBeforeCloseChannel on, and Qi() runs in every case.
        /// </summary>
        public void CloseChannelIfNeeded(ArmorStates channel)
        {
            if (this.state.isValid)
            {
                channel.QY();
            }
            channel.Qi();
        }

        /// <summary>
        /// Sends SERVICE_REQUEST (5) and blocks until SERVICE_ACCEPT (6); packets of other types
        /// that arrive meanwhile go through HandleUserAuthMessage.
        /// </summary>
        protected internal void RequestService(string serviceName)
        {
            this.LogMessage(MessageBuilder.Format<string, string, string>("Requesting service: \"", serviceName, "\".", 826, '͛'));
            ByteBuffer packet = CreatePacket(5);
            packet.WriteString(serviceName);
            this.SendAndWait(packet, (byte)6);
            this.LogMessage(MessageBuilder.Format<string, string, string>("Service request \"", serviceName, "\" accepted.", ErrorCode1005, 'Ό'));
        }

        /// <summary>
        /// Logs the selected name; with no match it throws ErrorNegotiationFailed listing what the
        /// peer offered.
        /// </summary>
        private string NegotiateOrThrow(string[] local, string[] remote, string description)
        {
            string selected = this.NegotiateAlgorithm(local, remote);
            if (selected == null)
            {
                throw new OpmlException(ErrorNegotiationFailed, NamespaceXmlWriter.JoinStrings(new string[] { "Could not negotiate ", description, " algorithm. Remote host supports the following algorithms: \"", PemEncodingHelper.JoinWithLastSeparator(remote, ","), "\"." }, 705, 'ʓ'));
            }
            this.LogMessage(NamespaceXmlWriter.JoinStrings(new string[] { "Selected ", description, " algorithm: \"", selected, "\"." }, 947, 'ϡ'));
            return selected;
        }

        /// <summary>
        /// Returns the first local name found anywhere in the remote list, ignoring case, so local
        /// order decides. Local {aes256-ctr, aes128-ctr} against remote {aes128-ctr, aes256-ctr}
        /// gives aes256-ctr. Null when nothing matches or either list is empty.
        /// </summary>
        protected internal static string FindCommonAlgorithm(string[] local, string[] remote)
        {
            for (int i = 0; i < local.Length; i++)
            {
                for (int j = 0; j < remote.Length; j++)
                {
                    if (PemEncodingHelper.EqualsIgnoreCase(local[i], remote[j]))
                    {
                        return local[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Byte 0 of the buffer, whatever the read position.
        /// </summary>
        public static int GetMessageType(ByteBuffer packet)
        {
            return packet.GetByte(0);
        }

        /// <summary>
        /// Called for CHANNEL_WINDOW_ADJUST with the peer's increment; subclasses may override.
        /// </summary>
        protected internal virtual void HandleChannelData(ArmorStates channel, int increment)
        {
            channel.r(increment);
        }

        /// <summary>
        /// Central dispatcher for incoming packets: returns true when it consumed the packet and
        /// false to leave it for the queue or a waiter. Every packet first moves the keepalive
        /// deadline and zeroes KeepAliveCount. Channel messages return false while
        /// KeyRenegotiating, so they queue and are replayed by ProcessQueuedPackets after NEWKEYS.
        /// </summary>
        protected internal virtual bool HandleUserAuthMessage(ByteBuffer packet)
        {
            ArmorStates channel = null;
            this.NextKeepAliveTicks = ArrayCopier2.x() + this.GetKeepAliveInterval() * 1000;
            this.KeepAliveCount = 0;
            // The peer's KEXINIT ends a threshold rekey this side started: KexState goes to idle,
            // so the KEXINIT branch reads the packet without sending another list.
            if (this.KeyRenegotiating && GetMessageType(packet) == 20)
            {
                this.KexState = KexStateIdle;
                this.KeyRenegotiating = false;
            }
            switch (GetMessageType(packet))
            {
                case 1:
                    {
                        int reason = packet.ReadInt32();
                        string description = packet.ReadDefaultString();
                        packet.ReadDefaultString();
                        this.LogMessage(TextValue2.JoinStrings(new object[] { "Disconnected: [", reason, "] ", description }, 909, 'Μ'));
                        this.ProcessConnection(false, false);
                        break;
                    }
                case 2:
                    break;
                case 20:
                    // A KEXINIT while keyed is a peer-started rekey, so the local list goes out
                    // first; one in the middle of an exchange is protocol error 13003.
                    if (this.KexState == KexStateComplete)
                    {
                        this.LogMessage("Server requested renegotiation of SSH session keys. Beginning key exchange.");
                        this.SendAlgorithmList();
                    }
                    else if (this.KexState != KexStateIdle)
                    {
                        throw new OpmlException(13003, "Received unexpected message SSH_MSG_KEXINIT during kex exchange.");
                    }
                    this.ReadAlgorithmList(packet);
                    this.KexState = KexStateNegotiated;
                    break;
                case 21:
                    {
                        // NEWKEYS counts only in KexStateAwaitingNewKeys; anywhere else it is
                        // protocol error 13003.
                        if (this.KexState != KexStateAwaitingNewKeys)
                        {
                            throw new OpmlException(13003, "Received unexpected message SSH_MSG_NEWKEYS.");
                        }
                        this.ReceiveNewKeys();
                        if (this.RekeyRequested)
                        {
                            this.SendNewKeys();
                        }
                        this.LogMessage("Key exchange complete.");
                        this.KexState = KexStateComplete;
                        // Once keys are in place, the rekey byte count restarts, and channels
                        // whose b() reached 0 or less get the window adjust held back during the
                        // exchange. Queued packets are then replayed.
                        this.state.byteCount = 0L;
                        IEnumerator openChannels = (IEnumerator)HashtableUtil.l((ICollection)StringTokenizer.GetHashtableValues<Hashtable>(this.Channels, 223, 219));
                        while (openChannels.MoveNext())
                        {
                            ArmorStates openChannel = (ArmorStates)openChannels.Current;
                            if (openChannel.b() <= 0)
                            {
                                this.SendWindowAdjust(openChannel);
                            }
                        }
                        this.ProcessQueuedPackets();
                        break;
                    }
                case 80:
                    {
                        int position = packet.GetPosition();
                        string requestName = packet.ReadDefaultString();
                        bool wantReply = packet.ReadBool();
                        if (PemEncodingHelper.EqualsIgnoreCase(requestName, "keepalive@openssh.com"))
                        {
                            if (wantReply)
                            {
                                this.SendPacket(CreatePacket(82));
                            }
                            break;
                        }
                        packet.SetPosition(position);
                        return false;
                    }
                case 90:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    this.AcceptChannelOpen(packet);
                    // AcceptChannelOpen left NextChannelIndex on the chosen index. After a denied
                    // open nothing is stored there, so GetChannel throws and the error is only
                    // reported.
                    if (this.GetDefaultChannelIdleTimeout() > 0)
                    {
                        try
                        {
                            channel = this.GetChannel(NumberBlock.JoinPair<object, object>((object)this.NextChannelIndex, "", 856, 797));
                            channel.m(this.GetDefaultChannelIdleTimeout());
                            channel.X(ArrayCopier2.x() + channel.K() * MillisecondsPerSecond);
                        }
                        catch (OpmlException ex)
                        {
                            this.ReportError(ex);
                        }
                    }
                    // Runs with that index whether the open was accepted or denied.
                    this.OnIncomingChannelOpened(NumberBlock.JoinPair<object, object>("", (object)this.NextChannelIndex, 50, 119));
                    break;
                case 93:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    channel = this.GetMessageChannel(packet, false);
                    if (channel != null)
                    {
                        this.HandleChannelData(channel, packet.ReadInt32());
                    }
                    break;
                case 94:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    channel = this.GetMessageChannel(packet, true);
                    if (channel != null)
                    {
                        // When K() is positive, X() is updated as SendChannelData does. A positive
                        // j(), the RecordLength setting, sends the data bytes to N() instead of
                        // OnChannelData.
                        if (channel.K() > 0)
                        {
                            channel.X(ArrayCopier2.x() + channel.K() * MillisecondsPerSecond);
                        }
                        if (channel.j() > 0)
                        {
                            channel.N(packet.ReadPrefixedBytes());
                        }
                        else
                        {
                            this.OnChannelData(channel, packet);
                        }
                    }
                    break;
                case 95:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    channel = this.GetMessageChannel(packet, true);
                    if (channel != null)
                    {
                        this.OnChannelRequest(channel, packet);
                    }
                    break;
                case 96:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    channel = this.GetMessageChannel(packet, false);
                    if (channel == null)
                    {
                        break;
                    }
                    this.LogMessage(MessageBuilder.Format<string, string, string>("Reached end of data channel [", channel.W(), "].", 733, 'ʼ'));
                    this.OnChannelOpened(channel);
                    break;
                case 97:
                    if (this.KeyRenegotiating)
                    {
                        return false;
                    }
                    channel = this.GetMessageChannel(packet, false);
                    if (channel == null)
                    {
                        break;
                    }
                    this.CloseChannelIfNeeded(channel);
                    Qmj.c<object, Hashtable>(this.Channels, NumberBlock.JoinPair<object, object>("", (object)channel.S(), 817, 884), '~', ' ');
                    this.LogMessage(MessageBuilder.Format<string, string, string>("SSH channel [", channel.W(), "] closed.", 487, 'Ɔ'));
                    this.OnChannelEof(channel);
                    break;
                case 98:
                    {
                        if (this.KeyRenegotiating)
                        {
                            return false;
                        }
                        channel = this.GetMessageChannel(packet, false);
                        if (channel == null)
                        {
                            break;
                        }
                        string requestType = packet.ReadDefaultString();
                        bool wantReply = packet.ReadBool();
                        bool[] handled = new bool[1];
                        bool isKeepAlive = PemEncodingHelper.EqualsIgnoreCase(requestType, "keepalive@openssh.com");
                        if (this.state.isFinal && PemEncodingHelper.EqualsIgnoreCase(requestType, "winadj@putty.projects.tartarus.org"))
                        {
                            this.rekeyThreshold = 0L;
                        }
                        else if (isKeepAlive)
                        {
                            handled[0] = true;
                        }
                        else
                        {
                            this.OnChannelRequest(channel, requestType, packet, handled);
                        }
                        // The success (99) or failure (100) reply carries the channel's a() value
                        // and goes to the channel's j(ByteBuffer).
                        if (wantReply)
                        {
                            ByteBuffer reply = handled[0] ? CreatePacket(99) : CreatePacket(100);
                            reply.WriteInt32(channel.a());
                            channel.j(reply);
                        }
                        if (handled[0] && !isKeepAlive)
                        {
                            this.OnChannelExtendedData(channel, requestType, packet);
                        }
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replays queued packets in order until one is declined. The head is removed in finally,
        /// so a declined packet leaves the queue too, and the packets after it stay for
        /// ReceivePacket.
        /// </summary>
        private void ProcessQueuedPackets()
        {
            lock (this.SyncRoot)
            {
                while (this.state.processors.GetCount() > 0)
                {
                    try
                    {
                        ByteBuffer queued = (ByteBuffer)this.state.processors.GetItem(0);
                        if (!this.HandleUserAuthMessage(queued))
                        {
                            return;
                        }
                    }
                    finally
                    {
                        this.state.processors.RemoveAtIndex(0);
                    }
                }
            }
        }

        /// <summary>
        /// Starts fresh zlib streams in both directions with new 65536-byte buffers, arming both
        /// the outgoing header and the incoming header check.
        /// </summary>
        protected internal void ResetReadState()
        {
            this.state.reader = new Inflater();
            this.state.buffer = new byte[ReadBufferSize];
            this.state.isComplete = false;
            this.compressor = new DeflateEngine();
            this.compressBuffer = new byte[ReadBufferSize];
            this.compressHeaderSent = false;
        }

        /// <summary>
        /// Appends received bytes to readBuffer at depth and decrypts as far as possible, tracking
        /// decrypted bytes in endPosition. Copy failures, such as data past the buffer's end,
        /// become ErrorPacketVerification. For GCM every undecrypted byte goes to the
        /// StringFinder's A, and endPosition grows by its result. Other ciphers take whole blocks
        /// only: with 16-byte blocks, depth 37 and endPosition 16, one block is decrypted and
        /// endPosition becomes 32.
        /// </summary>
        private void AppendAndDecrypt(byte[] data, int offset, int count)
        {
            try
            {
                ArrayCopier.F(data, offset, this.readBuffer, this.state.depth, count);
            }
            catch (Exception ex)
            {
                throw new OpmlException(ex, ErrorPacketVerification, AtomFeed.ConcatValues<string, string>("Packet processing failed: ", OpmlException.GetErrorText(ex), 958, 903));
            }
            this.state.depth += count;
            if (this.IsDecryptorGcm())
            {
                this.state.endPosition += ((StringFinder)this.decryptor).A(this.ReadIv, this.readBuffer, this.state.endPosition, this.state.depth - this.state.endPosition, this.readBuffer, this.state.endPosition);
            }
            else if (this.decryptor != null)
            {
                int blockBytes = (this.state.depth - this.state.endPosition) / this.state.offset * this.state.offset;
                if (blockBytes > 0)
                {
                    try
                    {
                        this.state.endPosition += this.TransformBlocks(this.decryptor, this.ReadIv, this.readBuffer, this.state.endPosition, blockBytes, this.readBuffer, this.state.endPosition);
                    }
                    catch (Exception ex)
                    {
                        throw new OpmlException(ErrorPacketVerification, AtomFeed.ConcatValues<string, string>("Packet decryption failed: ", OpmlException.GetErrorText(ex), 233, 208));
                    }
                }
            }
        }

        /// <summary>
        /// Parses the incoming byte stream into packets. Each call advances a state machine that
        /// may finish several packets or stop mid-packet and resume on the next call: the length
        /// block, the body, the MAC bytes, then verification, padding removal, inflation and
        /// dispatch. It does nothing in single-line mode. Every exception is stored with
        /// SetSecondaryError, and none reaches the caller.
        /// </summary>
        public override void RaiseDataReceived(byte[] data, bool flag)
        {
            try
            {
                if (this.logDebug)
                {
                    this.LogDebug(TextValue2.JoinStrings(new object[] { "Received ", data.Length, " bytes:\r\n", this.ToHex(data) }, 1008, 'ϡ'));
                    this.LogDebug(TextValue2.JoinStrings(new object[]
                    {
                        "Parameters:\r\n  SingleLineMode:  ", this.IsSingleLineMode(),
                        "\r\n  ProcessState:    ", this.readState,
                        "\r\n  InRead:          ", this.state.depth,
                        "\r\n  InDecrypted:     ", this.state.endPosition,
                        "\r\n  InPacketLength:  ", this.state.index,
                        "\r\n  BlockSize:       ", this.state.offset,
                        "\r\n  InMacLength:     ", this.InMacLength,
                        "\r\n  InMacIndex:      ", this.InMacIndex,
                        "\r\n"
                    }, 582, 'ɗ'));
                }
                if (this.IsSingleLineMode())
                {
                    return;
                }
                int remaining = data.Length;
                int position = 0;
                while (remaining > 0)
                {
                    int chunk = 0;
                    if (this.readState == ReadStateStart)
                    {
                        this.InMacIndex = 0;
                        this.state.endPosition = 0;
                        this.state.depth = 0;
                        this.state.index = 0;
                        this.readState = ReadStateHeader;
                    }
                    if (this.readState == ReadStateHeader)
                    {
                        // Without GCM the length is encrypted, so a whole first block is needed;
                        // GCM needs only the four length bytes.
                        int headerLength = this.IsDecryptorGcm() ? 4 : this.state.offset;
                        chunk = ClampHelper.d(remaining, headerLength - this.state.depth, '˩', 704);
                        this.AppendAndDecrypt(data, position, chunk);
                        position += chunk;
                        remaining -= chunk;
                        if (this.state.depth < headerLength)
                        {
                            continue;
                        }
                        // Length on the wire plus its four bytes, plus the 16-byte tag for GCM. It
                        // must cover what is already read, be at least PacketHeaderSize, and not
                        // exceed the larger of ReadBufferSize and MaxPacketSize plus
                        // ReadBufferSize. With MaxPacketSize 32768 the limit is 131072.
                        long packetLength = (long)PemEncodingHelper.ReadInt32(this.readBuffer, 0) + 4 + (this.IsDecryptorGcm() ? 16 : 0);
                        if (packetLength < this.state.depth || packetLength < PacketHeaderSize || packetLength > (long)Math.Max(ReadBufferSize, this.MaxPacketSize) + ReadBufferSize)
                        {
                            throw new OpmlException(ErrorPacketVerification, TemplateFormatter.X<object, object, object>("SSH packet verification failed: invalid packet length (", (object)packetLength, ").", 867, 796));
                        }
                        this.state.index = (int)packetLength;
                        if (this.logDebug)
                        {
                            this.LogDebug(TextValue2.JoinStrings(new object[] { "Header Read(", this.state.depth, ") bytes, Decrypted(", this.state.endPosition, ") bytes:\r\n", this.ToHex(this.readBuffer, 0, this.state.depth), "\r\nPacket Length: ", this.state.index }, 92, 'M'));
                        }
                        // readBuffer grows to fit a large packet and stays at that size.
                        if (this.state.index > this.readBuffer.Length)
                        {
                            byte[] larger = new byte[this.state.index];
                            ArrayCopier.F(this.readBuffer, 0, larger, 0, this.state.depth);
                            this.readBuffer = larger;
                        }
                        this.readState = ReadStateBody;
                    }
                    if (this.readState == ReadStateBody)
                    {
                        chunk = ClampHelper.d(remaining, this.state.index - this.state.depth, 'Ť', 333);
                        this.AppendAndDecrypt(data, position, chunk);
                        position += chunk;
                        remaining -= chunk;
                        if (this.logDebug)
                        {
                            this.LogDebug(TextValue2.JoinStrings(new object[] { "Body Read(", this.state.depth, ") bytes, Decrypted(", this.state.endPosition, ") bytes:\r\n", this.ToHex(this.readBuffer, 0, this.state.depth) }, 1010, 'ϣ'));
                        }
                        if (this.state.depth < this.state.index)
                        {
                            continue;
                        }
                        this.readState = ReadStateMac;
                    }
                    // MAC bytes go to receivedMac, not readBuffer. readState stays at ReadStateMac
                    // across calls until all InMacLength bytes arrive, because the steps above are
                    // skipped in that state.
                    if (this.InMacLength > 0)
                    {
                        chunk = ClampHelper.d(remaining, this.InMacLength - this.InMacIndex, 'Ɍ', 613);
                        ArrayCopier.F(data, position, this.receivedMac, this.InMacIndex, chunk);
                        this.InMacIndex += chunk;
                        position += chunk;
                        remaining -= chunk;
                    }
                    if (this.InMacIndex < this.InMacLength)
                    {
                        continue;
                    }
                    // HMAC over the four-byte incoming sequence number and the index bytes of the
                    // decrypted packet, compared byte by byte with the received MAC; a mismatch
                    // throws ErrorPacketVerification.
                    if (this.state.hmacAlgorithm != null)
                    {
                        HashInitializer.InitializeHash<HashAlgorithm>(this.state.hmacAlgorithm, 336, 300);
                        byte[] sequence = PemEncodingHelper.ToBytes32(this.state.outputCount);
                        TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(this.state.hmacAlgorithm, sequence, 0, sequence.Length, sequence, 0, 'å', 149);
                        TeaSymmetricAlgorithm.TransformHashBlock<HashAlgorithm>(this.state.hmacAlgorithm, this.readBuffer, 0, this.state.index, this.readBuffer, 0, 'K', 59);
                        BufferedStream.TransformData<HashAlgorithm>(this.state.hmacAlgorithm, SessionBase.EmptyBytes, 0, 0, 202, 251);
                        byte[] expectedMac = CryptoHelper.GetHashValue(this.state.hmacAlgorithm);
                        for (int i = 0; i < this.InMacLength; i++)
                        {
                            if (expectedMac[i] != this.receivedMac[i])
                            {
                                throw new OpmlException(ErrorPacketVerification, TemplateFormatter.X<object, object, object>("SSH packet verification failed: HMAC mismatch (sequence number ", (object)this.state.outputCount, ").", 867, 796));
                            }
                        }
                    }
                    // The sequence number rises for every packet, with or without a MAC.
                    this.state.outputCount++;
                    // Payload is the bytes after the five header bytes, less the padding length at
                    // byte 4 and any GCM tag; index 32 with padding 10 and no GCM leaves 17 bytes.
                    byte[] payload = PemEncodingHelper.CopyRange(this.readBuffer, 5, this.state.index - 5 - this.readBuffer[4] - (this.IsDecryptorGcm() ? 16 : 0));
                    int payloadOffset = 0;
                    if (this.state.reader != null)
                    {
                        // The first compressed packet must open with a valid zlib header: method
                        // 8, window field 7 or less, no preset dictionary, and the two bytes as a
                        // number divisible by 31. Those two bytes are skipped, and later packets
                        // start at offset 0.
                        if (!this.state.isComplete)
                        {
                            string error = null;
                            int cmf = payload[payloadOffset++] & 255;
                            int flg = payload[payloadOffset++] & 255;
                            if ((cmf & 15) != 8)
                            {
                                error = "Unsupported compression algorithm, or stream is not in zlib format.";
                            }
                            else if (cmf > 127)
                            {
                                error = "Unsupported LZ77 window size.";
                            }
                            else if ((flg & 32) == 32)
                            {
                                error = "Dictionaries are not supported.";
                            }
                            else if (((cmf << 8) + flg) % 31 != 0)
                            {
                                error = "FCHECK value is incorrect.";
                            }
                            if (error != null)
                            {
                                throw new OpmlException(ErrorCompression, error);
                            }
                            this.state.isComplete = true;
                        }
                        this.state.reader.AddInput(payload, payloadOffset, payload.Length - payloadOffset);
                        int inflated = 0;
                        // Inflates into state.buffer until the inflater reports no output left;
                        // the result replaces the payload.
                        do
                        {
                            inflated += this.state.reader.Inflate(this.state.buffer, inflated, this.state.buffer.Length - inflated);
                        } while (this.state.reader.GetOutputAvailable() > 0);
                        payload = PemEncodingHelper.CopyRange(this.state.buffer, 0, inflated);
                    }
                    this.readState = ReadStateStart;
                    ByteBuffer received = new ByteBuffer(payload);
                    // The type byte is skipped so handlers start at the first field, while
                    // GetMessageType still reads byte 0.
                    received.ReadByte();
                    this.LogPacket(received, false);
                    // A declined packet queues for ReceivePacket or WaitForMessage.
                    if (!this.HandleUserAuthMessage(received))
                    {
                        this.state.processors.AddItem(received);
                    }
                    SocketHelper.J(this.SyncRoot);
                    // After keying, each packet's length adds to the byte count. Reaching
                    // rekeyThreshold, when it is positive and no rekey is running, sends a new
                    // KEXINIT and sets KeyRenegotiating. KexState goes back to complete after
                    // SendAlgorithmList set it idle, so the session counts as keyed until the
                    // peer's KEXINIT arrives. WritePacket still holds ordinary sends on
                    // KeyRenegotiating.
                    if (this.KexState == KexStateComplete)
                    {
                        this.state.byteCount += this.state.index;
                        if (!(this.state.byteCount < this.rekeyThreshold || this.rekeyThreshold <= 0L || this.KeyRenegotiating))
                        {
                            this.LogMessage("Key renegotiation threshold exceeded. Beginning key renegotiation.");
                            this.SendAlgorithmList();
                            this.KeyRenegotiating = true;
                            this.KexState = KexStateComplete;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.SetSecondaryError(ex is OpmlException ? (OpmlException)ex : new OpmlException(ex));
            }
        }

        /// <summary>
        /// GCM is recognized by the transform type, StringFinder, which CreateCipherTransform
        /// builds only for the aes GCM names.
        /// </summary>
        private bool IsEncryptorGcm()
        {
            return this.state.transform is StringFinder;
        }

        private bool IsDecryptorGcm()
        {
            return this.decryptor is StringFinder;
        }

        /// <summary>
        /// Name check used during negotiation and key derivation, before any transform exists; only
        /// these two exact names count.
        /// </summary>
        private bool IsGcmCipher(string cipherName)
        {
            return XmlName.AreEqual<string, string>(cipherName, "aes128-gcm@openssh.com", 0, 365) || XmlName.AreEqual<string, string>(cipherName, "aes256-gcm@openssh.com", 615, 528);
        }

        /// <summary>
        /// With LogSSHPackets on, logs the message type number and name. With LogSSHPacketsBytes
        /// also on, it adds a hex dump of 16 bytes per row with a printable column. Outgoing
        /// packets are dumped from offset 5, past the reserved header, incoming ones from 0.
        /// </summary>
        private void LogPacket(ByteBuffer packet, bool outgoing)
        {
            if (!this.logPackets)
            {
                return;
            }
            TextBuilder2 line = new TextBuilder2();
            TextBuilder2 printable = new TextBuilder2();
            line.Append("[SSH] ");
            line.Append(outgoing ? "Outgoing" : "Incoming");
            line.Append(" packet type ");
            int start = outgoing ? 5 : 0;
            byte[] raw = packet.GetRawArray();
            int length = packet.GetWrittenLength() - start;
            // Rows cover the length rounded up to the next 16, so 20 bytes make two rows, the
            // second filled out with blanks.
            int paddedLength = length + (16 - length % 16);
            line.Append(TemplateFormatter.X<object, object, object>("(", (object)raw[start], ")", 415, 480));
            string typeName = "Unknown";
            switch (raw[start])
            {
                case 1: typeName = "SSH_MSG_DISCONNECT"; break;
                case 2: typeName = "SSH_MSG_IGNORE"; break;
                case 3: typeName = "SSH_MSG_UNIMPLEMENTED"; break;
                case 4: typeName = "SSH_MSG_DEBUG"; break;
                case 5: typeName = "SSH_MSG_SERVICE_REQUEST"; break;
                case 6: typeName = "SSH_MSG_SERVICE_ACCEPT"; break;
                case 20: typeName = "SSH_MSG_KEXINIT"; break;
                case 21: typeName = "SSH_MSG_NEWKEYS"; break;
                case 30: typeName = "SSH_MSG_KEXDH_INIT"; break;
                case 31: typeName = "SSH_MSG_KEXDH_REPLY"; break;
                case 32: typeName = "SSH_MSG_KEX_DH_GEX_INIT"; break;
                case 33: typeName = "SSH_MSG_KEX_DH_GEX_REPLY"; break;
                case 34: typeName = "SSH_MSG_KEX_DH_GEX_REQUEST"; break;
                case 50: typeName = "SSH_MSG_USERAUTH_REQUEST"; break;
                case 51: typeName = "SSH_MSG_USERAUTH_FAILURE"; break;
                case 52: typeName = "SSH_MSG_USERAUTH_SUCCESS"; break;
                case 53: typeName = "SSH_MSG_USERAUTH_BANNER"; break;
                case 60: typeName = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)"; break;
                case 61: typeName = "SSH_MSG_USERAUTH_INFO_RESPONSE"; break;
                case 63: typeName = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE"; break;
                case 64: typeName = "SSH_MSG_USERAUTH_GSSAPI_ERROR"; break;
                case 65: typeName = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK"; break;
                case 66: typeName = "SSH_MSG_USERAUTH_GSSAPI_MIC"; break;
                case 80: typeName = "SSH_MSG_GLOBAL_REQUEST"; break;
                case 81: typeName = "SSH_MSG_REQUEST_SUCCESS"; break;
                case 82: typeName = "SSH_MSG_REQUEST_FAILURE"; break;
                case 90: typeName = "SSH_MSG_CHANNEL_OPEN"; break;
                case 91: typeName = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION"; break;
                case 92: typeName = "SSH_MSG_CHANNEL_OPEN_FAILURE"; break;
                case 93: typeName = "SSH_MSG_CHANNEL_WINDOW_ADJUST"; break;
                case 94: typeName = "SSH_MSG_CHANNEL_DATA"; break;
                case 95: typeName = "SSH_MSG_CHANNEL_EXTENDED_DATA"; break;
                case 96: typeName = "SSH_MSG_CHANNEL_EOF"; break;
                case 97: typeName = "SSH_MSG_CHANNEL_CLOSE"; break;
                case 98: typeName = "SSH_MSG_CHANNEL_REQUEST"; break;
                case 99: typeName = "SSH_MSG_CHANNEL_SUCCESS"; break;
                case 100: typeName = "SSH_MSG_CHANNEL_FAILURE"; break;
            }
            line.Append(typeName);
            line.Append(".");
            if (this.logPacketBytes)
            {
                int index = 0;
                while (index < paddedLength)
                {
                    line.Append("\r\n");
                    line.Append(PemEncodingHelper.LongToTextFlag((long)index, 4, true));
                    line.Append("  ");
                    printable.SetLength(0);
                    for (int column = 0; column < 16; column++, index++)
                    {
                        char character;
                        if (index < length)
                        {
                            byte value = raw[start + index];
                            line.Append(PemEncodingHelper.LongToTextFlag((long)value, 1, true));
                            // Bytes 32 to 126 print as themselves; all others show as a dot.
                            character = (value >= 32 && value <= 126) ? (char)value : '.';
                        }
                        else
                        {
                            line.Append("  ");
                            character = ' ';
                        }
                        line.Append(' ');
                        printable.Append(character);
                    }
                    line.Append("  ").Append(printable.ToText());
                }
            }
            this.LogMessage(line.ToText());
        }

        /// <summary>
        /// Only with LogDebug on; adds a trailing CRLF when missing and a [Debug] prefix.
        /// </summary>
        private void LogDebug(string message)
        {
            if (!this.logDebug)
            {
                return;
            }
            if (!Poly1305Mac.EndsWithText<string, string>(message, "\r\n", 'ʀ', 'ʨ'))
            {
                message = AtomFeed.ConcatValues<string, string>(message, "\r\n", 161, 152);
            }
            this.LogMessage("[Debug] " + message);
        }

        private string ToHex(byte[] data)
        {
            return this.ToHex(data, 0, data.Length);
        }

        /// <summary>
        /// Hex of data from offset, 16 bytes per line, stopping at count bytes or the end of data.
        /// </summary>
        private string ToHex(byte[] data, int offset, int count)
        {
            TextBuilder2 text = new TextBuilder2();
            int index = offset;
            int end = ClampHelper.d(data.Length, offset + count, 'Ħ', 271);
            while (index < end)
            {
                for (int column = 0; column < 16 && index < data.Length; column++, index++)
                {
                    text.Append(PemEncodingHelper.LongToTextFlag((long)data[index], 1, true));
                    text.Append(" ");
                }
                text.Append("\r\n");
            }
            return text.ToText();
        }

        /// <summary>
        /// True only for the two x509v3 names, ignoring case; null or empty is false.
        /// </summary>
        protected internal static bool IsX509Algorithm(string algorithm)
        {
            if (PemEncodingHelper.IsNullOrZeroLength(algorithm))
            {
                return false;
            }
            return PemEncodingHelper.EqualsIgnoreCase(algorithm, "x509v3-sign-rsa") || PemEncodingHelper.EqualsIgnoreCase(algorithm, "x509v3-sign-dss");
        }

        /// <summary>
        /// Keepalive counting restarts, and KexState returns to idle, so sends wait for a new key
        /// exchange after reconnecting.
        /// </summary>
        public override void RaiseClosed(int code, string description)
        {
            base.RaiseClosed(code, description);
            this.KeepAliveCount = 0;
            this.KexState = KexStateIdle;
        }

        /// <summary>
        /// Keepalive counting restarts after a connection error.
        /// </summary>
        public override void RaiseConnectionError(int code, string description)
        {
            base.RaiseConnectionError(code, description);
            this.KeepAliveCount = 0;
        }

        /// <summary>
        /// Called for CHANNEL_EOF (96); empty unless overridden.
        /// </summary>
        protected internal virtual void OnChannelOpened(ArmorStates channel)
        {
        }

        /// <summary>
        /// Called for CHANNEL_EXTENDED_DATA (95) with the packet positioned after the channel id;
        /// empty unless overridden.
        /// </summary>
        protected internal virtual void OnChannelRequest(ArmorStates channel, ByteBuffer packet)
        {
        }

        /// <summary>
        /// Called after each incoming CHANNEL_OPEN with NextChannelIndex as text; empty unless
        /// overridden.
        /// </summary>
        protected internal virtual void OnIncomingChannelOpened(string channelId)
        {
        }

        /// <summary>
        /// Creates the header bytes for the first compressed output and the version matcher used by
        /// IsValidVersion.
        /// </summary>
        static SshSession()
        {
            ZlibHeader = new byte[] { 120, 156 };
            versionMatcher = new AlgorithmNameRegex(VersionRegex, 4);
        }
    }
}
