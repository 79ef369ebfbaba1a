/*
 * Implements an SMS client on a socket base class that speaks one of two protocols, chosen by ie:
 * 0 builds SMPP PDUs with a 16-byte header, and 1 builds CIMD packets whose ends are marked by
 * byte 3. Settings arrive through the setter methods or ApplyConfigProperty. B binds, SendText
 * submits text and can cut it into numbered parts, and LB unbinds. P and Exchange send a request
 * and then wait while RaiseDataReceived, fed by the socket, matches the reply or queues CIMD
 * packets for ReadPacket. Incoming messages and status reports are parsed into MessageIn fields,
 * answered, and handed to an IQuerySink owner when there is one.
 */
using System;
using System.Collections;
using Asn1Codec;

namespace kwo170n
{
    internal sealed class SmppClient : ProxySocket
    {
        #region Constants

        /// <summary>
        /// The values 620 to 628 are the same numbers the methods below pass to OpmlException as
        /// literals. For example, 621 is used when credentials or the version change while
        /// connected, 622 when the server disconnects before responding, 625 for bodies that are
        /// too long and 626 for a protocol mismatch.
        /// </summary>
        public const int hqo = 620;
        public const int x = 621;
        public const int hqp = 622;
        public const int hqq = 623;
        public const int R = 624;
        public const int M = 625;
        public const int G = 626;
        public const int Y = 627;
        public const int hqr = 628;
        public const int s = 0;
        public const int F = 1;
        public const int hqu = 2;
        public const int e = 0;
        public const int h = 1;
        public const int hqv = 2;
        public const int hqw = 3;
        public const int hqx = 4;
        public const int hqy = 5;
        public const int hqz = 6;
        public const int hra = 7;
        public const int p = 0;
        public const int z = 1;
        public const int hrb = 2;
        public const int xx = 3;
        public const int xQ = 4;
        public const int hrc = 5;
        public const int xR = 6;
        public const int xM = 0;
        public const int xG = 1;
        public const int xY = 3;
        public const int xi = 4;
        public const int xw = 6;
        public const int xb = 8;
        public const int hrd = 9;
        public const int xj = 10;
        public const int xs = 14;
        public const int xF = 18;
        public const int xe = 0;
        public const int xh = 1;
        public const int hrf = 0;
        public const int xa = 1;
        public const int xD = 2;
        public const int hrg = 3;
        public const int hri = 0;
        public const int xp = 1;
        public const int xz = 2;
        public const int Qx = 0;
        public const int QQ = 1;
        public const int QN = 2;
        public const int QR = 3;
        public const int QG = 0;
        public const int QY = 1;
        public const int Qi = 2;
        public const int Qw = 3;
        public const int Qu = 0;
        public const int Qj = 1;
        public const int Qs = 2;
        public const int QF = 3;
        public const int QO = 0;
        public const int Qe = 1;
        public const int Qh = 2;
        public const int QT = 3;
        public const int Qa = 0;
        public const int QD = 1;
        public const int Qv = 2;
        public const int QL = 3;
        public const int YM = 1;
        public const int YG = 2;
        public const int hrp = 3;
        public const int Yi = 4;
        public const int Yw = 5;
        public const int Yb = 6;
        public const int Yu = 20;
        public const int Yj = 23;
        public const int Ys = 8;
        public const int YF = 9;
        public const int hrq = 40;
        public const int Ye = 98;
        public const int Yh = 99;
        public const int YT = 10;
        public const int Ya = 11;
        public const int YD = 12;
        public const int Yv = 21;
        public const int YL = 23;
        public const int hrr = 30;
        public const int Yp = 32;
        public const int Yz = 33;
        public const int iC = 34;
        public const int ix = 44;
        public const int iQ = 50;
        public const int iN = 51;
        public const int iR = 52;
        public const int iM = 53;
        public const int iG = 54;
        public const int iY = 56;
        public const int ii = 59;
        public const int iw = 60;
        public const int ib = 61;
        public const int iu = 62;
        public const int ij = 63;
        public const int @is = 67;
        /// <summary>
        /// 900 is the same number SubmitCimd reads and HandleCimdRequest writes as the CIMD error
        /// parameter.
        /// </summary>
        public const int iF = 900;
        public const int iO = 901;

        /// <summary>
        /// This is the high bit that marks a command id as a response. P waits for command |
        /// ResponseFlag, and CommandName strips it with int.MaxValue before the lookup. For
        /// example, 4 | ResponseFlag is -2147483644.
        /// </summary>
        private const int ResponseFlag = int.MinValue;

        #endregion

        #region Fields

        /// <summary>
        /// Entry n is the character code that K encodes as the single byte n. The static
        /// constructor fills it with 128 entries.
        /// </summary>
        public static int[] hrs;
        /// <summary>
        /// This is a second table of 128 slots, of which only the slots assigned in the static
        /// constructor are non-zero. K encodes a character found at slot n as the two bytes 27, n.
        /// Zero slots never match because K requires a positive entry.
        /// </summary>
        public static int[] hrt;
        /// <summary>
        /// Sent with gir in the SMPP bind and in the CIMD login as parameter 11. The g setter
        /// refuses changes while connected.
        /// </summary>
        private string password;
        /// <summary>
        /// Indexed by state.b, which P(int) keeps within 0 to 2, matching the three entries here.
        /// xr writes the selected byte into the bind body.
        /// </summary>
        public static byte[] hru;
        /// <summary>
        /// True from a completed B until LB or RaiseClosed. It is separate from the socket's
        /// IsConnected, which B and LB check on their own.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Names written as the service type field of SMPP submits, data messages and cancels. iT
        /// selects the entry, and HY keeps it inside the array bounds.
        /// </summary>
        public static string[] hrv;
        private string systemType;
        /// <summary>
        /// Destination NPI, written right after the destination TON (iD) for type-0 recipients. It
        /// starts at 1.
        /// </summary>
        private int destinationNpi;
        public static int[] hrw;
        /// <summary>
        /// Low two bits of the ESM class; Ha checks the range 0 to 3. DecodeEsmClass overwrites it
        /// from every incoming SMPP message, which is why RaiseDataReceived restores it afterwards.
        /// </summary>
        private int messageMode;
        public static int[] hrx;
        /// <summary>
        /// Bits 3-4 of the ESM class, in the range 0 to 3. Like messageMode, it is overwritten by
        /// DecodeEsmClass.
        /// </summary>
        private int ansiFeatures;
        /// <summary>
        /// Written as the validity field of SMPP submits. For CIMD, AddValidityPeriod sends it.
        /// </summary>
        private string validityPeriod;
        /// <summary>
        /// SubmitCimd replaces its binary flag with this value whenever a non-zero data coding (wM)
        /// is set.
        /// </summary>
        private bool binaryDataCoding;
        /// <summary>
        /// Id text from the last synchronous submit or data send. For a split message it holds the
        /// part ids joined with spaces. For CIMD it holds address:timestamp pairs.
        /// </summary>
        private string lastMessageId;
        /// <summary>
        /// Raw bytes of the most recently stored SMPP reply. RaiseDataReceived sets it, and P wraps
        /// it in a new CimdWriter.
        /// </summary>
        private byte[] responseBuffer;
        /// <summary>
        /// Number of bytes collected for the PDU being received. They go into state.e while state.P
        /// is 0 and into state.v while it is 1. It is reset to 0 after each complete PDU or a
        /// length error.
        /// </summary>
        private int receiveIndex;
        /// <summary>
        /// P and Exchange set this before sending. It is cleared when the matching reply arrives,
        /// by Exchange's finally, by a CIMD error packet in HandleCimdRequest, or by an allowed
        /// disconnect in ReadPacket. T returns its negation.
        /// </summary>
        private bool waitingForResponse;
        private string addressRange;
        /// <summary>
        /// 0 binds as command 9, 1 as command 2 and 2 as command 1, which CommandName names
        /// transceiver, transmitter and receiver.
        /// </summary>
        private int bindMode;
        /// <summary>
        /// These MessageIn fields are filled by ParseDeliverSm from each incoming SMPP message.
        /// messageInDataCoding is also set by CIMD deliveries in HandleCimdRequest.
        /// </summary>
        private byte messageInSourceNpi;
        private byte messageInDestinationTon;
        private byte messageInPriority;
        private string messageInValidityPeriod;
        private byte messageInRegisteredDelivery;
        private bool messageInReplaceIfPresent;
        private byte messageInDataCoding;
        /// <summary>
        /// 0 puts a 6-byte part header in front of each part. On SMPP, any other value sends parts
        /// without that header and builds the TLV block in state.G instead. SubmitSmpp appends that
        /// block only when this value is 1.
        /// </summary>
        private int splitMessageMethod;
        /// <summary>
        /// CIMD length limit that triggers splitting; it starts at 160. SendText halves it for
        /// binary content.
        /// </summary>
        private int cimdMaxLength;
        private SessionState state;
        /// <summary>
        /// gir is the user id. messageInServiceType, SR (text), SS (CIMD timestamp) and SD
        /// (receipted id) hold values from the last incoming message. SA is extra TLV text that
        /// every submit appends when it is non-empty.
        /// </summary>
        private string gir, messageInServiceType, SR, SS, SD, SA;
        /// <summary>
        /// ie selects the protocol, iT indexes hrv, iD is the destination TON and iv the source
        /// NPI. wC, wx, wQ, wN, wR, wM, wh, wT and wa hold GSMSpecificFeatures, MC receipt, SME
        /// acknowledgement, priority, ProtocolId, DataCoding, SubAddr, StatusReportRequest and
        /// MaxSMSLength. wi, ww, wj and wu track the last status, the matched sequence, the
        /// expected reply id and the next sequence. we is the split reference counter.
        /// </summary>
        private int ie, iT, iD, iv, wC, wx, wQ, wN, wR, wM, wi, ww, wu, wj, we, wh, wT, wa;
        /// <summary>
        /// Source TON of the last incoming SMPP message.
        /// </summary>
        private byte gis;
        /// <summary>
        /// SendSubmitPDU flag. When it is false, submits return their encoded request instead of
        /// sending it, and SendSegment does not bind on its own.
        /// </summary>
        private bool git;

        /// <summary>
        /// Groups further session values that share the same lifetime as the client.
        /// </summary>
        private struct SessionState
        {
            /// <summary>
            /// a is the source TON, b the version index into hru, d MessageInError, h the message
            /// type index into hrx, n the command id of the last received PDU, and P the receive
            /// state from 0 to 2.
            /// </summary>
            internal int a, b, d, h, n, P;
            /// <summary>
            /// i is intermediate notification (bit 4 of registered delivery), k is
            /// SplitLargeMessages, r is synchronous sending, aa is GSM 7-bit packing and ab is
            /// DetectCIMDUDH.
            /// </summary>
            internal bool i, k, r, aa, ab;
            /// <summary>
            /// f is the source address, J and m are the incoming destination and source addresses,
            /// Q is the incoming scheduled delivery, W is the outgoing scheduled delivery, and z is
            /// the WaitForBanner text.
            /// </summary>
            internal string f, J, m, Q, W, z;
            /// <summary>
            /// Bytes from the incoming message: c is the protocol id, s the default message id, t
            /// the ESM class and U the destination NPI.
            /// </summary>
            internal byte c, s, t, U;
            /// <summary>
            /// e is the 16-byte SMPP header buffer, v is the PDU being received, and G is the TLV
            /// block for a split submit.
            /// </summary>
            internal byte[] e, G, v;
            /// <summary>
            /// L is the recipient list, and X holds CIMD packets waiting for ReadPacket.
            /// </summary>
            internal ObjectVector L, X;
            /// <summary>
            /// Collects the bytes of the CIMD packet being received until byte 3 arrives.
            /// </summary>
            internal ByteArrayBuilder O;
            /// <summary>
            /// Writer for the request currently being built. SMPP replies are also read through
            /// CimdWriter instances.
            /// </summary>
            internal CimdWriter y;
            /// <summary>
            /// Sink for every notification method in the Events region. It stays null when neither
            /// the constructor owner nor an AssignCallbacks owner implements IQuerySink.
            /// </summary>
            internal IQuerySink aL;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the lookup tables once, before any instance exists. The hrt assignments after the
        /// array is created mark the only slots K can match in the second table.
        /// </summary>
        static SmppClient()
        {
            hrs = new int[]
            {
                64, 163, 36, 165, 232, 233, 249, 236, 242, 199, 10, 216, 248, 13, 197, 229,
                916, 95, 934, 915, 923, 937, 928, 936, 931, 920, 926, 27, 198, 230, 223, 201,
                32, 33, 34, 35, 164, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47,
                48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63,
                161, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79,
                80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 196, 214, 209, 220, 167,
                191, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111,
                112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 228, 246, 241, 252, 224
            };
            hrt = new int[128];
            hru = new byte[] { 80, 52, 51 };
            hrv = new string[] { "", "CMT", "CPT", "VMN", "VMA", "WAP", "USSD", "CBS" };
            hrw = new int[] { 1, 2 };
            hrx = new int[] { 0, 4, 32 };
            // These assignments are the only slots that become non-zero, so K's second loop can
            // only return a 27-prefixed pair for these indices. For example, K(8364) returns {27,
            // 101}.
            hrt[10] = 12;
            hrt[13] = 512;
            hrt[20] = 94;
            hrt[27] = 142;
            hrt[40] = 123;
            hrt[41] = 125;
            hrt[47] = 92;
            hrt[60] = 91;
            hrt[61] = 126;
            hrt[62] = 93;
            hrt[64] = 124;
            hrt[101] = 8364;
        }

        /// <summary>
        /// Puts every field into its starting state. state.b 1 selects hru[1] for the bind, wu 1 is
        /// the first sequence number, and state.r true makes sends wait for replies. git true makes
        /// submits reach the server, and wa 140 and cimdMaxLength 160 are the SMPP and CIMD lengths
        /// above which splitting starts.
        /// </summary>
        public SmppClient(object owner, object context) : base(owner, context)
        {
            gir = "";
            password = "";
            ie = 0;
            state.b = 1;
            connected = false;
            iT = 0;
            systemType = "";
            state.a = 0;
            iD = 0;
            iv = 1;
            destinationNpi = 1;
            state.L = new ObjectVector();
            messageMode = 0;
            state.h = 0;
            ansiFeatures = 0;
            wC = 0;
            wx = 0;
            wQ = 0;
            state.i = false;
            validityPeriod = "";
            state.W = "";
            state.f = "";
            wN = 1;
            wR = 0;
            wM = 0;
            binaryDataCoding = true;
            lastMessageId = "";
            state.v = ComponentCore.gfr;
            responseBuffer = ComponentCore.gfr;
            state.e = new byte[16];
            receiveIndex = 0;
            state.n = 0;
            wi = 0;
            ww = 0;
            state.P = 0;
            wu = 1;
            state.r = true;
            waitingForResponse = false;
            wj = 0;
            addressRange = "";
            bindMode = 0;
            messageInServiceType = "";
            gis = 0;
            messageInSourceNpi = 0;
            state.m = "";
            messageInDestinationTon = 0;
            state.U = 0;
            state.J = "";
            state.t = 0;
            state.c = 0;
            messageInPriority = 0;
            state.Q = "";
            messageInValidityPeriod = "";
            messageInRegisteredDelivery = 0;
            messageInReplaceIfPresent = false;
            messageInDataCoding = 0;
            state.s = 0;
            SR = "";
            state.d = 0;
            SS = "";
            SD = "";
            SA = "";
            state.k = false;
            splitMessageMethod = 0;
            we = 0;
            git = true;
            state.G = ComponentCore.gfr;
            wh = 0;
            state.O = new ByteArrayBuilder();
            state.X = new ObjectVector();
            state.z = "";
            wT = 0;
            wa = 140;
            cimdMaxLength = 160;
            state.ab = false;
            state.aa = false;
            state.aL = null;
            // An OpmlException from ResetDefaults does not stop construction, and the values
            // assigned above stay in place.
            try
            {
                ResetDefaults();
            }
            catch (OpmlException)
            {
            }
            // The owner becomes the notification sink only when it implements IQuerySink.
            // Otherwise the Events methods skip their sink calls.
            if (owner is IQuerySink)
            {
                state.aL = (IQuerySink)owner;
            }
        }

        /// <summary>
        /// Reapplies the socket defaults through ResetDefaults. Session settings such as
        /// credentials and recipients are left as they are.
        /// </summary>
        public override void ResetState()
        {
            ResetDefaults();
        }

        /// <summary>
        /// Replaces the sink only when the new owner implements IQuerySink, so a non-sink owner
        /// leaves an earlier sink in place. The base implementation then runs with the same owner.
        /// </summary>
        public override void AssignCallbacks(object owner)
        {
            if (owner is IQuerySink)
            {
                state.aL = (IQuerySink)owner;
            }
            base.AssignCallbacks(owner);
        }

        #endregion

        #region GSM Alphabet

        /// <summary>
        /// Encodes one character code. A match in hrs gives the single byte of its index; otherwise
        /// a positive match in hrt gives byte 27 followed by its index. No match returns
        /// ComponentCore.gfr, which PackSeptets rejects when it is null or has length 0. hrs is
        /// searched first, so a code found there never takes the two-byte form.
        /// </summary>
        public static byte[] K(int character)
        {
            for (int index = 0; index < hrs.Length; index++)
            {
                if (character == hrs[index])
                {
                    return new byte[] { (byte)(index & 255) };
                }
            }
            for (int index = 0; index < hrt.Length; index++)
            {
                if (hrt[index] > 0 && character == hrt[index])
                {
                    return new byte[] { 27, (byte)(index & 255) };
                }
            }
            return ComponentCore.gfr;
        }

        #endregion

        #region Properties

        /// <summary>
        /// true binds with the stored gir and password through B. false unbinds through LB only
        /// while the socket reports IsConnected.
        /// </summary>
        public void H(bool connect)
        {
            if (connect)
            {
                B(gir, password);
            }
            else if (IsConnected())
            {
                this.LB();
            }
        }

        /// <summary>
        /// True when no request is waiting for its reply.
        /// </summary>
        public bool T()
        {
            return !waitingForResponse;
        }

        /// <summary>
        /// Stores the user id for the next bind. It throws 621 while connected.
        /// </summary>
        public void O(string userId)
        {
            if (connected)
            {
                throw new OpmlException(621, "You cannot change UserId while connected.");
            }
            gir = userId;
        }

        public string B()
        {
            return gir;
        }

        public void g(string value)
        {
            if (connected)
            {
                throw new OpmlException(621, "You cannot change Password while connected.");
            }
            password = value;
        }

        public string L()
        {
            return password;
        }

        public void J(string value)
        {
            this.SetRemoteHost(value);
        }

        public string u()
        {
            return GetRemoteHost();
        }

        public void a(int value)
        {
            SetRemotePort(value);
        }

        public int v()
        {
            return GetRemotePort();
        }

        /// <summary>
        /// Accepts 0, 1 or 2 and throws 202 for anything else. xr maps the value to bind commands
        /// 9, 2 and 1.
        /// </summary>
        public void i(int value)
        {
            if (!(value >= 0 && value < 3))
            {
                throw new OpmlException(202, "BindMode must be between 0 and 2.");
            }
            bindMode = value;
        }

        public int J()
        {
            return bindMode;
        }

        /// <summary>
        /// true selects transmitter mode (1). false sets 0, which also cancels receiver mode if it
        /// was set.
        /// </summary>
        public void D(bool value)
        {
            if (value)
            {
                bindMode = 1;
            }
            else
            {
                bindMode = 0;
            }
        }

        public bool N()
        {
            return bindMode == 1;
        }

        /// <summary>
        /// true selects receiver mode (2). false sets 0, which also cancels transmitter mode.
        /// </summary>
        public void u(bool value)
        {
            if (value)
            {
                bindMode = 2;
            }
            else
            {
                bindMode = 0;
            }
        }

        public bool C()
        {
            return bindMode == 2;
        }

        /// <summary>
        /// Only 0 to 2 are accepted, the index range of hru that xr reads. Changing the value while
        /// connected throws 621.
        /// </summary>
        public void P(int version)
        {
            if (connected)
            {
                throw new OpmlException(621, "You cannot change SMPPVersion while connected.");
            }
            if (!(version >= 0 && version <= 2))
            {
                throw new OpmlException(624, "Unsupported SMPPVersion.");
            }
            state.b = version;
        }

        public int O()
        {
            return state.b;
        }

        /// <summary>
        /// MC receipt setting in the range 0 to 3. RegisteredDelivery places it in bits 0-1.
        /// </summary>
        public void r(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("MC receipt must be between 0 and ", 3, ".", 'ɷ', 551));
            }
            wx = value;
        }

        public int K()
        {
            return wx;
        }

        /// <summary>
        /// SME acknowledgement setting in the range 0 to 3. RegisteredDelivery places it in bits
        /// 2-3.
        /// </summary>
        public void L(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("SME acknowledgement receipt must be between 0 and ", 3, ".", '˵', 677));
            }
            this.wQ = value;
        }

        public int g()
        {
            return this.wQ;
        }

        /// <summary>
        /// Intermediate notification flag. RegisteredDelivery places it in bit 4.
        /// </summary>
        public void Z(bool value)
        {
            state.i = value;
        }

        public bool H()
        {
            return state.i;
        }

        /// <summary>
        /// Validity period text. SMPP submits write it as-is, and CIMD sends it through
        /// AddValidityPeriod.
        /// </summary>
        public void HK(string value)
        {
            validityPeriod = value;
        }

        public string r()
        {
            return validityPeriod;
        }

        /// <summary>
        /// Scheduled delivery text for outgoing messages. SubmitSmpp writes it before the validity
        /// field, and CIMD sends it through AddFirstDeliveryTime.
        /// </summary>
        public void HH(string value)
        {
            state.W = value;
        }

        public string BT()
        {
            return state.W;
        }

        /// <summary>
        /// Priority in the range 0 to 3. SMPP writes it directly, while CIMD maps it in
        /// AddPriority.
        /// </summary>
        public void Hc(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("Message Priority must be between 0 and ", 3, ".", '\u0007', 87));
            }
            wN = value;
        }

        public int BB()
        {
            return wN;
        }

        public string Bx()
        {
            return lastMessageId;
        }

        /// <summary>
        /// The bounds check against hrv.Length lets SubmitSmpp, SendDataSm and cg index hrv[iT]
        /// without checking again.
        /// </summary>
        public void HY(int value)
        {
            if (!(value >= 0 && value < hrv.Length))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("Service type must be between 0 and ", hrv.Length - 1, ".", 'ɦ', 566));
            }
            this.iT = value;
        }

        public int BL()
        {
            return this.iT;
        }

        /// <summary>
        /// Rejects a value when aR.h of it exceeds 12.
        /// </summary>
        public void HO(string value)
        {
            if (aR.h<string>(value, 'ï', '\u008A') > 12)
            {
                throw new OpmlException(623, "System type cannot be longer than 12 bytes.");
            }
            systemType = value;
        }

        public string Bd()
        {
            return systemType;
        }

        /// <summary>
        /// Returns the recipient at index. HV first throws 202 for an index outside the list and
        /// puts a new SmsRecipient into a null slot.
        /// </summary>
        public SmsRecipient Hb(int index)
        {
            HV(index);
            return (SmsRecipient)state.L.i(index);
        }

        /// <summary>
        /// The bound check uses state.L.v(). Creating a recipient in place means callers of Hb
        /// never receive null.
        /// </summary>
        internal void HV(int index)
        {
            if (!(index >= 0 && index < state.L.v()))
            {
                throw new OpmlException(202, "Invalid SMPPRecipientIndex.");
            }
            if (state.L.i(index) == null)
            {
                state.L.f(new SmsRecipient(), index);
            }
        }

        public ObjectVector Bu()
        {
            return state.L;
        }

        public void He(SmsRecipient recipient)
        {
            ListAddProxy.R<object, ArrayList>(state.L, recipient, 985, 954);
        }

        public void Hg(int index)
        {
            state.L.je(index);
        }

        /// <summary>
        /// Calls RXH.a on the recipient list and then adds one recipient of type 0 for address.
        /// </summary>
        public void HJ(string address)
        {
            RXH.a<ArrayList>(state.L, 930, 990);
            state.L.Add(new SmsRecipient(address, 0));
        }

        /// <summary>
        /// Goes through Hb(0), so it throws 202 when there is no first recipient.
        /// </summary>
        public string Bv()
        {
            return Hb(0).g();
        }

        /// <summary>
        /// Message mode in the range 0 to 3; it becomes the low bits of the ESM class.
        /// </summary>
        public void Ha(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("MessageMode must be between 0 and ", 3, ".", 'ʮ', 766));
            }
            messageMode = value;
        }

        public int BJ()
        {
            return messageMode;
        }

        /// <summary>
        /// Message type in the range 0 to 2. It indexes hrx, whose three entries EncodeEsmClass ORs
        /// into the ESM class.
        /// </summary>
        public void Hx(int value)
        {
            if (!(value >= 0 && value <= 2))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("MessageType must be between 0 and ", 2, ".", 'Ϟ', 910));
            }
            state.h = value;
        }

        public int BA()
        {
            return state.h;
        }

        public int BY()
        {
            return this.wC;
        }

        public void Ht(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("GSMSpecificFeatures must be between 0 and ", 3, ".", 'ʙ', 713));
            }
            this.wC = value;
        }

        public int Bq()
        {
            return ansiFeatures;
        }

        public void Hn(int value)
        {
            if (!(value >= 0 && value <= 3))
            {
                throw new OpmlException(623, StringConcatProxy.K<object, object, object>("ANSISpecificFeatures must be between 0 and ", 3, ".", 'ɕ', 517));
            }
            ansiFeatures = value;
        }

        /// <summary>
        /// Returns the source address, but when TextByteUtil.Be matches it against "localhost" it
        /// returns GetLocalHost() instead. Every submit, query, cancel and replace sends this
        /// value.
        /// </summary>
        public string BN()
        {
            if (TextByteUtil.Be(state.f, "localhost"))
            {
                return GetLocalHost();
            }
            return state.f;
        }

        /// <summary>
        /// A null address is stored as "" so later reads and writes of the source address do not
        /// see null.
        /// </summary>
        public void Hq(string address)
        {
            state.f = address != null ? address : "";
        }

        public string BC()
        {
            return addressRange;
        }

        public void Hi(string value)
        {
            addressRange = value;
        }

        public int BI()
        {
            return state.a;
        }

        public void HD(int value)
        {
            state.a = value;
        }

        public int Be()
        {
            return this.iv;
        }

        public void Hu(int value)
        {
            this.iv = value;
        }

        public int BW()
        {
            return iD;
        }

        public void HP(int value)
        {
            iD = value;
        }

        public int BM()
        {
            return destinationNpi;
        }

        public void Hr(int value)
        {
            destinationNpi = value;
        }

        public int Bp()
        {
            return this.wM;
        }

        public void HW(int value)
        {
            this.wM = value;
        }

        public int BO()
        {
            return this.wR;
        }

        public void HL(int value)
        {
            this.wR = value;
        }

        public string BK()
        {
            return messageInServiceType;
        }

        public byte Bg()
        {
            return gis;
        }

        public byte Bs()
        {
            return messageInSourceNpi;
        }

        public string BH()
        {
            return state.m;
        }

        public byte BF()
        {
            return messageInDestinationTon;
        }

        public byte Br()
        {
            return state.U;
        }

        public string Bz()
        {
            return state.J;
        }

        public byte xT()
        {
            return state.t;
        }

        public byte xB()
        {
            return state.c;
        }

        public byte xL()
        {
            return messageInPriority;
        }

        public string xu()
        {
            return state.Q;
        }

        public string xv()
        {
            return messageInValidityPeriod;
        }

        public byte xJ()
        {
            return messageInRegisteredDelivery;
        }

        public bool xN()
        {
            return messageInReplaceIfPresent;
        }

        public byte xC()
        {
            return messageInDataCoding;
        }

        public byte xO()
        {
            return state.s;
        }

        public string xK()
        {
            return this.SR;
        }

        /// <summary>
        /// Protocol selector. 0 takes the SMPP paths and 1 the CIMD paths. CheckProtocol also lets
        /// -1 through, and then the dispatching methods take neither branch.
        /// </summary>
        public int xg()
        {
            return ie;
        }

        public void Hs(int value)
        {
            ie = value;
        }

        public bool xH()
        {
            return state.aa;
        }

        public void HF(bool value)
        {
            state.aa = value;
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Handles named settings. Each branch is picked by setting.r(name). When setting.i() is
        /// true, the branch returns the current value as text; otherwise it stores setting.K(), c()
        /// or a(), mostly through the matching setter so its range check applies, and returns "".
        /// Names not matched here go to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting)
        {
            if (setting.r("AddressRange"))
            {
                if (setting.i())
                {
                    return this.BC();
                }
                this.Hi(setting.K());
                return "";
            }
            if (setting.r("SourceTON"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", BI(), '͚', '̥');
                }
                HD(setting.c());
                return "";
            }
            if (setting.r("SourceNPI"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", Be(), 'Ɋ', 'ȵ');
                }
                this.Hu(setting.c());
                return "";
            }
            if (setting.r("DestinationTON"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", BW(), 'Q', '.');
                }
                HP(setting.c());
                return "";
            }
            if (setting.r("DestinationNPI"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.BM(), 'ƥ', 'ǚ');
                }
                Hr(setting.c());
                return "";
            }
            if (setting.r("ANSISpecificFeatures"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", Bq(), 'È', '·');
                }
                this.Hn(setting.c());
                return "";
            }
            if (setting.r("GSMSpecificFeatures"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.BY(), '½', 'Â');
                }
                Ht(setting.c());
                return "";
            }
            // MessageInError (state.d) is the status for answering the next incoming message. Both
            // answer paths clear it after one use.
            if (setting.r("MessageInError"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", state.d, 'ȭ', 'ɒ');
                }
                state.d = setting.c();
                return "";
            }
            if (setting.r("MessageMode"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", BJ(), '+', 'T');
                }
                this.Ha(setting.c());
                return "";
            }
            if (setting.r("MessageType"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", BA(), '̤', '͛');
                }
                Hx(setting.c());
                return "";
            }
            if (setting.r("ProtocolId"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.BO(), 'ώ', 'α');
                }
                this.HL(setting.c());
                return "";
            }
            if (setting.r("DataCoding"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.Bp(), '˿', 'ʀ');
                }
                HW(setting.c());
                return "";
            }
            if (setting.r("HexString"))
            {
                if (setting.i())
                {
                    return "";
                }
                // Writing HexString sends the decoded value as binary text with UDH detection and
                // returns the resulting message ids. Reading it gives "".
                return SendText(TextByteUtil.Hi(BufferHelper.DecodeBytes(8, TextByteUtil.HP(setting.K()))), true, true);
            }
            if (setting.r("MCReceipt"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.K(), 'ʷ', 'ˈ');
                }
                r(setting.c());
                return "";
            }
            if (setting.r("SMEAcknowledgement"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.g(), 'ǯ', 'Ɛ');
                }
                this.L(setting.c());
                return "";
            }
            if (setting.r("IntermediateNotification"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", H(), 'Ø', '§');
                }
                this.Z(setting.a());
                return "";
            }
            if (setting.r("BindAsTransmitter"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", N(), 'ń', 'Ļ');
                }
                D(setting.a());
                return "";
            }
            if (setting.r("BindAsReceiver"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.C(), 'B', '=');
                }
                u(setting.a());
                return "";
            }
            // Both names address state.r, which decides whether submits and raw commands wait for
            // their replies.
            if (setting.r("SynchronousSendMessage") || setting.r("SynchronousSendCommand"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", state.r, 'Ɖ', 'Ƕ');
                }
                state.r = setting.a();
                return "";
            }
            // The MessageIn names only answer reads. A write to one of them fails every remaining
            // test and reaches the base class.
            if (setting.r("MessageInServiceType") && setting.i())
            {
                return messageInServiceType;
            }
            if (setting.r("MessageInSourceAddressTON") && setting.i())
            {
                return ConcatProxy.K<object, object>("", gis, 'ϧ', 'Θ');
            }
            if (setting.r("MessageInSourceAddressNPI") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInSourceNpi, 'Ȼ', 'Ʉ');
            }
            if (setting.r("MessageInSourceAddress") && setting.i())
            {
                return state.m;
            }
            if (setting.r("MessageInDestinationAddressTON") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInDestinationTon, 'Ŵ', 'ċ');
            }
            if (setting.r("MessageInDestinationAddressNPI") && setting.i())
            {
                return ConcatProxy.K<object, object>("", state.U, 'σ', 'μ');
            }
            if (setting.r("MessageInDestinationAddress") && setting.i())
            {
                return state.J;
            }
            if (setting.r("MessageInESMClass") && setting.i())
            {
                return ConcatProxy.K<object, object>("", state.t, 'Ÿ', 'ć');
            }
            if (setting.r("MessageInProtID") && setting.i())
            {
                return ConcatProxy.K<object, object>("", state.c, '\u00AD', 'Ò');
            }
            if (setting.r("MessageInPriority") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInPriority, '˘', 'ʧ');
            }
            if (setting.r("messageInScheduledDelivery") && setting.i())
            {
                return state.Q;
            }
            if (setting.r("MessageInValidityPeriod") && setting.i())
            {
                return messageInValidityPeriod;
            }
            if (setting.r("MessageInRegisteredDelivery") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInRegisteredDelivery, 'Ϩ', 'Η');
            }
            if (setting.r("MessageInReplaceIfPresent") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInReplaceIfPresent, 'Ɔ', 'ǹ');
            }
            if (setting.r("MessageInDataCoding") && setting.i())
            {
                return ConcatProxy.K<object, object>("", messageInDataCoding, 'ϩ', 'Ζ');
            }
            if (setting.r("MessageInSMDefaultMsgId") && setting.i())
            {
                return ConcatProxy.K<object, object>("", state.s, 'ȹ', 'Ɇ');
            }
            if (setting.r("MessageInMessage") && setting.i())
            {
                return this.SR;
            }
            if (setting.r("MessageInTimestamp") && setting.i())
            {
                return this.SS;
            }
            if (setting.r("MessageInReceiptedMessageId") && setting.i())
            {
                return SD;
            }
            if (setting.r("CustomTLV"))
            {
                if (setting.i())
                {
                    return SA;
                }
                SA = setting.K();
                return "";
            }
            if (setting.r("SplitLargeMessages"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", state.k, 'ɇ', 'ȸ');
                }
                state.k = setting.a();
                return "";
            }
            // Only writes are handled here. It returns SplitMessage's part list for the given text
            // without sending anything.
            if (setting.r("DoSplitLargeMessages") && !setting.i())
            {
                return SplitMessage(setting.K());
            }
            if (setting.r("SplitMessageMethod"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", splitMessageMethod, 'ʠ', '˟');
                }
                splitMessageMethod = setting.c();
                return "";
            }
            if (setting.r("ParseIncomingMessagePDU"))
            {
                if (!setting.i())
                {
                    // The decoded PDU goes through ParseDeliverSm as if it had been received. That
                    // updates the MessageIn fields and also the outgoing ESM settings via
                    // DecodeEsmClass, with no restore afterwards.
                    ParseDeliverSm(BufferHelper.DecodeBytes(8, TextByteUtil.HP(setting.K())));
                }
                return "";
            }
            if (setting.r("SendSubmitPDU"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", git, 'Ÿ', 'ć');
                }
                // Turning SendSubmitPDU off makes SubmitSmpp and SubmitCimd return the encoded
                // request and keeps SendSegment from binding on its own.
                git = setting.a();
                return "";
            }
            if (setting.r("SubAddr"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", wh, 'ū', 'Ĕ');
                }
                wh = setting.c();
                return "";
            }
            if (setting.r("WaitForBanner"))
            {
                if (setting.i())
                {
                    return state.z;
                }
                state.z = setting.K();
                return "";
            }
            if (setting.r("StatusReportRequest"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.wT, 'ʾ', 'ˁ');
                }
                this.wT = setting.c();
                return "";
            }
            if (setting.r("MaxSMSLength"))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", this.wa, '^', '!');
                }
                this.wa = setting.c();
                return "";
            }
            // This branch reads and writes cimdMaxLength, the CIMD limit used by SendText and
            // SplitMessage.
            if (setting.r(""))
            {
                if (setting.i())
                {
                    return ConcatProxy.K<object, object>("", cimdMaxLength, 'Ó', '¬');
                }
                cimdMaxLength = setting.c();
                return "";
            }
            if (setting.r("DetectCIMDUDH"))
            {
                if (setting.i())
                {
                    return string.Concat("", state.ab);
                }
                state.ab = setting.a();
                return "";
            }
            if (setting.r("UseGSM7bitEncoding"))
            {
                if (setting.i())
                {
                    return string.Concat("", state.aa);
                }
                state.aa = setting.a();
                return "";
            }
            if (setting.r("binaryDataCoding"))
            {
                if (setting.i())
                {
                    return string.Concat("", binaryDataCoding);
                }
                binaryDataCoding = setting.a();
                return "";
            }
            // Names not handled above, including writes to the MessageIn names, are passed to the
            // base implementation.
            return base.ApplyConfigProperty(setting);
        }

        #endregion

        #region Recipients

        /// <summary>
        /// Adds a recipient of the given type. Refusing a 256th entry keeps the count within the
        /// single byte SubmitSmpp writes for command 33.
        /// </summary>
        public void T(int recipientType, string address)
        {
            if (state.L.v() >= 255)
            {
                throw new OpmlException(623, "Cannot add recipient: already reached max recipient count.");
            }
            ListAddProxy.R<object, ArrayList>(state.L, new SmsRecipient(address, recipientType), 714, 681);
        }

        #endregion

        #region Connection

        /// <summary>
        /// Binds the session. The credentials are stored first, so they are kept even if the bind
        /// fails. connected becomes true only after the protocol login returns, so a failed login
        /// leaves it false. The code-0 notice then reaches the sink because RaiseConnectionError
        /// requires connected.
        /// </summary>
        public void B(string userId, string userPassword)
        {
            CheckProtocol(-1);
            gir = userId;
            password = userPassword;
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 439, 384);
            try
            {
                if (!connected)
                {
                    if (!IsConnected())
                    {
                        this.wu = 1;
                        // wu restarts at 1 only when a new socket is opened, so SMPP sequences and
                        // CIMD packet numbers begin again on each connection.
                        StartConnection(true);
                    }
                    // For ie 0 it runs the SMPP bind xr, and for ie 1 the CIMD login. Any other
                    // value marks the session bound without a login.
                    if (ie == 0)
                    {
                        xr();
                    }
                    else if (ie == 1)
                    {
                        LoginCimd();
                    }
                    connected = true;
                    this.RaiseConnectionError(0, "OK.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 934, 'ϒ');
            }
        }

        /// <summary>
        /// Writes the SMPP bind body in order: user id, password, system type, the hru byte chosen
        /// by state.b, source TON, source NPI and address range. It then sends the body with the
        /// command chosen from bindMode and waits through u.
        /// </summary>
        public void xr()
        {
            CheckProtocol(0);
            state.y = new CimdWriter();
            state.y.WriteCString(gir);
            state.y.WriteCString(password);
            state.y.WriteCString(systemType);
            state.y.WriteByte(hru[state.b]);
            state.y.WriteUByte(state.a);
            state.y.WriteUByte(this.iv);
            state.y.WriteCString(addressRange);
            switch (bindMode)
            {
                case 0:
                    u(9, state.y);
                    break;
                case 1:
                    u(2, state.y);
                    break;
                case 2:
                    u(1, state.y);
                    break;
            }
        }

        /// <summary>
        /// Sends command 6 with no body. allowDisconnect is true, so a server that closes instead
        /// of replying does not cause a throw.
        /// </summary>
        public void LT()
        {
            CheckProtocol(0);
            P(6, null, true);
        }

        /// <summary>
        /// Unbinds with the protocol's logout when connected, then closes the socket. The inner
        /// finally closes even when the logout throws.
        /// </summary>
        public void LB()
        {
            CheckProtocol(-1);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 577, 630);
            try
            {
                try
                {
                    if (connected)
                    {
                        if (ie == 0)
                        {
                            this.LT();
                        }
                        else if (ie == 1)
                        {
                            LogoutCimd();
                        }
                    }
                }
                finally
                {
                    if (IsConnected())
                    {
                        // connected is cleared here only while the socket is still up. A closed
                        // socket reaches RaiseClosed, which clears it too.
                        connected = false;
                        StartConnection(false);
                    }
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 355, 'ė');
            }
        }

        /// <summary>
        /// Keep-alive. SMPP sends command 21 and waits for the reply, while CIMD sends operation 40
        /// through AliveCimd.
        /// </summary>
        public void Lx()
        {
            CheckProtocol(-1);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 823, FlagMask768);
            try
            {
                if (ie == 0)
                {
                    u(21, null);
                }
                else if (ie == 1)
                {
                    AliveCimd();
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 169, 'Ý');
            }
        }

        #endregion

        #region SMPP Commands

        /// <summary>
        /// Sends an arbitrary command with a caller-supplied body. On SMPP it returns the reply
        /// bytes when state.r is set, or sends without waiting and returns ComponentCore.gfr. CIMD
        /// delegates to SendCimdCommand.
        /// </summary>
        public byte[] L(int command, byte[] body)
        {
            CheckProtocol(-1);
            if (ie == 0)
            {
                if (state.r)
                {
                    return u(command, new CimdWriter(body)).ToArray();
                }
                v(command, new CimdWriter(body));
            }
            else if (ie == 1)
            {
                return SendCimdCommand(command, body);
            }
            return ComponentCore.gfr;
        }

        /// <summary>
        /// Synchronous send that throws 622 if the server disconnects first.
        /// </summary>
        protected internal CimdWriter u(int command, CimdWriter body)
        {
            return P(command, body, false);
        }

        /// <summary>
        /// Sends an SMPP request and blocks until RaiseDataReceived stores a reply with the same
        /// sequence or the socket disconnects. The return value wraps responseBuffer.
        /// </summary>
        protected internal CimdWriter P(int command, CimdWriter body, bool allowDisconnect)
        {
            CheckProtocol(0);
            waitingForResponse = true;
            // Expected reply id; for example, command 9 becomes 9 | ResponseFlag = -2147483639.
            // RaiseDataReceived compares incoming command ids against this value.
            this.wj = command | ResponseFlag;
            CloseForReconnect();
            // ww is set to -1 so that a sequence left from an earlier reply does not match this
            // request.
            this.ww = -1;
            // sequence is read before u increments wu, so it is the number this request carries.
            // RaiseDataReceived checks wu - 1, which is the same value.
            int sequence = this.wu;
            u(command, 0, body);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 220, 235);
            try
            {
                while (waitingForResponse && IsConnected())
                {
                    WaitUntilDeadline();
                    // The loop ends once RaiseDataReceived has copied this request's sequence into
                    // ww.
                    waitingForResponse = this.ww != sequence;
                    SocketHelper.J(SyncRoot);
                }
                // A disconnect also ends the loop. It throws 622 unless allowDisconnect was
                // requested, as LT does.
                if (!IsConnected() && !allowDisconnect)
                {
                    throw new OpmlException(622, "Server disconnected before responding.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 151, 'ã');
            }
            // After an allowed disconnect, the returned reader wraps whatever responseBuffer held
            // before the request.
            return new CimdWriter(responseBuffer);
        }

        /// <summary>
        /// Sends without waiting and uses the next sequence number with status 0.
        /// </summary>
        protected internal void v(int command, CimdWriter body)
        {
            this.i(command, this.wu++, 0, body);
        }

        /// <summary>
        /// Same as v but with a caller-chosen status; P uses it with status 0.
        /// </summary>
        protected internal void u(int command, int status, CimdWriter body)
        {
            this.i(command, this.wu++, status, body);
        }

        /// <summary>
        /// Completes and writes one SMPP PDU. BufferHelper.F is called at offsets 0, 4, 8 and 12
        /// with width 4 for length, command id, status and sequence. RaiseDataReceived reads the
        /// same four offsets back.
        /// </summary>
        protected internal void i(int command, int sequence, int status, CimdWriter body)
        {
            // Without a body, a 16-byte array holds just the header, as in the replies to command
            // 21.
            byte[] pdu = body != null ? body.ToArray() : new byte[16];
            BufferHelper.F((long)pdu.Length, pdu, 0, 4);
            BufferHelper.F((long)command, pdu, 4, 4);
            BufferHelper.F((long)status, pdu, 8, 4);
            BufferHelper.F((long)sequence, pdu, 12, 4);
            // The PDU is reported to the sink with direction 0 before it is written to the socket.
            b(0, pdu, pdu.Length, command, CommandName(command), StatusText(status), sequence);
            this.WriteWithDefault(pdu, 2);
        }

        #endregion

        #region Sending

        /// <summary>
        /// Sends text through SendText as non-binary. DetectCIMDUDH (state.ab) decides whether a
        /// leading part header is recognised on CIMD.
        /// </summary>
        public string HM(string text)
        {
            return SendText(text, false, state.ab);
        }

        /// <summary>
        /// Turns count characters from start into codes with K and throws for any character K
        /// cannot encode, then packs the codes into bytes. A positive fillBits first shifts up to
        /// fillBits leading codes left, and index records how many codes that step consumed.
        /// SplitMessage and SendText derive fillBits from the length of their part header.
        /// </summary>
        private byte[] PackSeptets(string text, int start, int count, int fillBits)
        {
            GrowableByteBuffer septets = new GrowableByteBuffer();
            for (int position = start; position < aR.h<string>(text, 'Ǩ', 'ƍ') && position < start + count; position++)
            {
                byte[] code = K(RBg.m<string>(text, position, 'ͷ', 'ͻ'));
                if (code == null || code.Length == 0)
                {
                    throw new OpmlException(ConcatProxy.K<object, object>("Can not encode char in 7 bits:", RBg.m<string>(text, position, '=', '1'), 'ȗ', 'ɨ'));
                }
                septets.Append(code);
            }
            GrowableByteBuffer packed = new GrowableByteBuffer();
            int index = 0;
            if (fillBits > 0)
            {
                int bits = fillBits;
                byte carry = 0;
                // Each pass shifts the current code left by the remaining bit count and lowers
                // that count by one. With fillBits 1, only the first code is shifted, by one bit.
                while (index < septets.O() && bits > 0)
                {
                    byte current = septets.w()[index];
                    byte shifted = (byte)(current << bits & 255);
                    byte value = (byte)((shifted | carry << 8 - bits >> 8 - bits) & 255);
                    packed.S(ConcatProxy.K<object, object>((char)value, "", 'ͅ', '̺'));
                    carry = (byte)(current >> 8 - bits & 255);
                    bits--;
                    index++;
                }
            }
            for (int offset = 0; offset + index < septets.O(); offset++)
            {
                byte current = septets.w()[offset + index];
                byte next = 0;
                if (index + offset < septets.O() - 1)
                {
                    next = septets.w()[offset + index + 1];
                }
                int position = offset;
                // Offsets that are multiples of 7 but not of 8 add no byte. Every other offset
                // emits the current code shifted right by offset % 8, ORed with the next code
                // shifted left by 7 minus that. Among offsets 0 to 7, only 0 to 6 emit, so eight
                // codes give seven bytes.
                if (position % 7 != 0 || position % 8 == 0)
                {
                    position %= 8;
                    byte low = (byte)(current >> position & 255);
                    byte high = (byte)(next << 7 - position & 255);
                    byte value = (byte)((low | high) & 255);
                    packed.S(ConcatProxy.K<object, object>((char)value, "", 'ͷ', '̈'));
                }
            }
            return packed.w();
        }

        /// <summary>
        /// Produces CIMD text. Each code point listed in the switch becomes its underscore
        /// sequence, and every other character is appended through SD. end is exclusive.
        /// </summary>
        private byte[] EncodeCimdText(string text, int start, int end)
        {
            GrowableByteBuffer encoded = new GrowableByteBuffer();
            for (int position = start; position < end; position++)
            {
                char character = RBg.m<string>(text, position, 'Ș', 'Ȕ');
                switch ((int)character)
                {
                    case 27: encoded.S("_XX"); break;
                    case 34: encoded.S("_qq"); break;
                    case 64: encoded.S("_Oa"); break;
                    case 91: encoded.S("_XX<"); break;
                    case 92: encoded.S("_XX/"); break;
                    case 93: encoded.S("_XX>"); break;
                    case 94: encoded.S("_XX_gl"); break;
                    case 95: encoded.S("_--"); break;
                    case 123: encoded.S("_XX("); break;
                    case 124: encoded.S("_XX_!!"); break;
                    case 125: encoded.S("_XX)"); break;
                    case 126: encoded.S("_XX="); break;
                    case 161: encoded.S("_!!"); break;
                    case 163: encoded.S("_L-"); break;
                    case 164: encoded.S("_ox"); break;
                    case 165: encoded.S("_Y-"); break;
                    case 167: encoded.S("_so"); break;
                    case 191: encoded.S("_??"); break;
                    case 196: encoded.S("_A\""); break;
                    case 197: encoded.S("_A*"); break;
                    case 198: encoded.S("_AE"); break;
                    case 199: encoded.S("_C,"); break;
                    case 201: encoded.S("_E'"); break;
                    case 209: encoded.S("_N~"); break;
                    case 214: encoded.S("_O\""); break;
                    case 216: encoded.S("_O/"); break;
                    case 220: encoded.S("_U\""); break;
                    case 223: encoded.S("_ss"); break;
                    case 224: encoded.S("_a`"); break;
                    case 228: encoded.S("_a\""); break;
                    case 229: encoded.S("_a*"); break;
                    case 230: encoded.S("_ae"); break;
                    case 232: encoded.S("_e`"); break;
                    case 233: encoded.S("_e'"); break;
                    case 236: encoded.S("_i`"); break;
                    case 241: encoded.S("_n~"); break;
                    case 242: encoded.S("_o`"); break;
                    case 246: encoded.S("_o\""); break;
                    case 248: encoded.S("_o/"); break;
                    case 249: encoded.S("_u`"); break;
                    case 252: encoded.S("_u\""); break;
                    case 915: encoded.S("_gg"); break;
                    case 916: encoded.S("_gd"); break;
                    case 920: encoded.S("_gt"); break;
                    case 923: encoded.S("_gl"); break;
                    case 926: encoded.S("_gx"); break;
                    case 928: encoded.S("_gp"); break;
                    case 931: encoded.S("_gs"); break;
                    case 934: encoded.S("_gf"); break;
                    case 936: encoded.S("_gi"); break;
                    case 937: encoded.S("_go"); break;
                    case 8364: encoded.S("_XXe"); break;
                    default: encoded.SD(character); break;
                }
            }
            return encoded.w();
        }

        /// <summary>
        /// Picks the encoding by precedence. GSM 7-bit packing (state.aa) applies to both
        /// protocols, CIMD text escaping applies next for non-binary content, and TextByteUtil.HP
        /// handles everything else.
        /// </summary>
        private byte[] EncodeText(bool binary, string text)
        {
            if (state.aa)
            {
                return PackSeptets(text, 0, aR.h<string>(text, 'ʢ', 'ˇ'), 0);
            }
            if (ie == 1 && !binary)
            {
                return EncodeCimdText(text, 0, aR.h<string>(text, 'Ǉ', 'Ƣ'));
            }
            return TextByteUtil.HP(text);
        }

        /// <summary>
        /// Computes, without sending, how text would be cut into parts. Each part is written as its
        /// header text, a comma and its body text, with semicolons between parts. The result is ""
        /// when the encoded text fits within the limit.
        /// </summary>
        private string SplitMessage(string text)
        {
            byte[] data = EncodeText(false, text);
            int maxLength = ie == 1 ? cimdMaxLength : this.wa;
            if (data.Length <= maxLength)
            {
                return "";
            }
            byte reference = (byte)NextReference();
            byte[] header = new byte[6];
            // With wa 140, the 6-byte header leaves 134 bytes per part. Then 300 encoded bytes
            // give 300 / 134 + 1 = 3 parts.
            int partCount = data.Length / (maxLength - header.Length) + 1;
            // 48 header bits leave 48 % 7 = 6 over a septet boundary, so fillBits is 7 - 6 = 1.
            int fillBits = 7 - header.Length * 8 % 7;
            int septetsPerPart = 0;
            if (state.aa)
            {
                // For packed text, 134 bytes are 1072 bits, so septetsPerPart is (1072 - 1) / 7 =
                // 153. partCount is recomputed from bits as data.Length * 8 / 1072 + 1.
                int bitsPerPart = (maxLength - header.Length) * 8;
                septetsPerPart = (bitsPerPart - fillBits) / 7;
                partCount = data.Length * 8 / bitsPerPart + 1;
            }
            // The part count has to fit the single header byte header[4].
            if (partCount > 255)
            {
                throw new OpmlException(625, "Message part count cannot be longer than 0x0FF.");
            }
            GrowableByteBuffer result = new GrowableByteBuffer();
            int offset = 0;
            for (int part = 0; part < partCount; part++)
            {
                int length = MathMinProxy.j(data.Length - offset, maxLength - header.Length, 342, 292);
                if (state.aa)
                {
                    length = MathMinProxy.j(aR.h<string>(text, '˷', 'ʒ') - offset, septetsPerPart, 400, 482);
                }
                // Bytes 0-5 are 5, 0, 3, the reference, the part count and the 1-based part
                // number. SubmitCimd and HandleCimdRequest read these same positions back.
                header[0] = 5;
                header[1] = 0;
                header[2] = 3;
                header[3] = reference;
                header[4] = (byte)partCount;
                header[5] = (byte)(part + 1);
                result.S(Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.K(8, header)));
                result.S(",");
                if (state.aa)
                {
                    byte[] packed = PackSeptets(text, offset, length, fillBits);
                    result.S(Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.K(8, packed)));
                }
                else
                {
                    result.S(Asn1Codec.PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.RunTransformSegment(8, data, offset, length)));
                }
                if (part != partCount - 1)
                {
                    result.S(";");
                }
                offset += length;
            }
            return result.i();
        }

        /// <summary>
        /// Encodes text and, when SplitLargeMessages (state.k) and SendSubmitPDU (git) are set and
        /// the encoding is longer than the limit, sends it in numbered parts through SendSegment.
        /// Otherwise it sends the text whole through SendBytes. Split ids are joined with spaces
        /// into the return value and lastMessageId.
        /// </summary>
        private string SendText(string text, bool binary, bool detectUdh)
        {
            CheckProtocol(-1);
            byte[] data = EncodeText(binary, text);
            string messageIds = "";
            // state.G is reset to ComponentCore.gfr, the value SubmitSmpp checks before appending,
            // so a block from an earlier split is not reused.
            state.G = ComponentCore.gfr;
            // CIMD binary text gets half of cimdMaxLength, which is 80 with the default 160. SMPP
            // uses wa for both kinds of text.
            int maxLength = ie == 1 ? (binary ? cimdMaxLength / 2 : cimdMaxLength) : this.wa;
            if (state.k && git && data.Length > maxLength)
            {
                int gsmFeatures = 0;
                // gsmFeatures 1 reaches EncodeEsmClass, which shifts it into bits 6-7 and adds 64
                // to the ESM class. This happens only for SMPP parts that carry the 6-byte header.
                if (ie == 0 && splitMessageMethod == 0)
                {
                    gsmFeatures = 1;
                }
                byte reference = (byte)NextReference();
                // CIMD always uses the in-band header, while SMPP uses it only with
                // splitMessageMethod 0.
                bool useUdh = ie == 1 || splitMessageMethod == 0;
                int headerLength = useUdh ? 6 : 0;
                int partCount = data.Length / (maxLength - headerLength) + 1;
                // Without a header, headerLength 0 gives fillBits 7 - 0 = 7.
                int fillBits = 7 - headerLength * 8 % 7;
                int septetsPerPart = 0;
                if (state.aa)
                {
                    int bitsPerPart = (maxLength - headerLength) * 8;
                    septetsPerPart = (bitsPerPart - fillBits) / 7;
                    partCount = data.Length * 8 / bitsPerPart + 1;
                }
                if (partCount > 255)
                {
                    throw new OpmlException(625, "Message part count cannot be longer than 0x0FF.");
                }
                if (!useUdh)
                {
                    // Builds three tag-length-value entries: tag 524 with the reference, 526 with
                    // the part count and 527 with a part number. Each TextByteUtil.g call takes a
                    // value and a width, matching how ParseDeliverSm reads 524 with ReadInt16 and
                    // 526 and 527 with ReadByte.
                    ByteArrayBuilder tlvs = new ByteArrayBuilder();
                    tlvs.m(TextByteUtil.g(524, 2));
                    tlvs.m(TextByteUtil.g(2, 2));
                    tlvs.m(TextByteUtil.g((int)reference, 2));
                    tlvs.m(TextByteUtil.g(526, 2));
                    tlvs.m(TextByteUtil.g(1, 2));
                    tlvs.m(TextByteUtil.g(partCount, 1));
                    tlvs.m(TextByteUtil.g(527, 2));
                    tlvs.m(TextByteUtil.g(1, 2));
                    tlvs.m(TextByteUtil.g(0, 1));
                    state.G = tlvs.D();
                }
                int offset = 0;
                for (int part = 0; part < partCount; part++)
                {
                    int length = MathMinProxy.j(data.Length - offset, maxLength - headerLength, 495, 413);
                    if (state.aa)
                    {
                        length = MathMinProxy.j(aR.h<string>(text, 'ĝ', 'Ÿ') - offset, septetsPerPart, 463, 445);
                    }
                    byte[] segment = new byte[length + headerLength];
                    if (useUdh)
                    {
                        segment[0] = 5;
                        segment[1] = 0;
                        segment[2] = 3;
                        segment[3] = reference;
                        segment[4] = (byte)partCount;
                        segment[5] = (byte)(part + 1);
                    }
                    else
                    {
                        // The last byte of state.G is the value of the 527 entry. It is rewritten
                        // to the 1-based part number before each part is sent.
                        state.G[state.G.Length - 1] = (byte)(part + 1);
                    }
                    if (state.aa)
                    {
                        // Packed parts are built from the original text, not from data, so offset
                        // and length count characters here, at most septetsPerPart per part.
                        byte[] packed = PackSeptets(text, offset, length, fillBits);
                        byte[] combined = new byte[packed.Length + headerLength];
                        ArrayCopier2.CopyArray(segment, 0, combined, 0, headerLength);
                        ArrayCopier2.CopyArray(packed, 0, combined, headerLength, packed.Length);
                        segment = combined;
                    }
                    else
                    {
                        // Unpacked parts are copied from data at part * (maxLength -
                        // headerLength). For example, the third SMPP part with a 6-byte header
                        // starts at byte 268.
                        ArrayCopier2.CopyArray(data, part * (maxLength - headerLength), segment, headerLength, segment.Length - headerLength);
                    }
                    messageIds = TwoPartConcatProxy.B<string, string>(messageIds, SendSegment(segment, binary, true, gsmFeatures), '͑', 833);
                    if (part != partCount - 1)
                    {
                        messageIds = TwoPartConcatProxy.B<string, string>(messageIds, " ", 'Ã', 211);
                    }
                    offset += length;
                }
                lastMessageId = messageIds;
            }
            else
            {
                messageIds = SendBytes(data, binary, detectUdh);
            }
            return messageIds;
        }

        /// <summary>
        /// Returns the next split reference in the range 0 to 255. From 0 it returns 1, and after
        /// 255 it wraps to 0. The counter update happens between Yd.w and MonitorExitProxy.e on
        /// SyncRoot.
        /// </summary>
        private int NextReference()
        {
            int reference;
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 963, 1012);
            try
            {
                we++;
                if (we > 255)
                {
                    we = 0;
                }
                reference = we;
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 400, 'Ǥ');
            }
            return reference;
        }

        private string SendBytes(byte[] data, bool binary, bool detectUdh)
        {
            return SendSegment(data, binary, detectUdh, 0);
        }

        /// <summary>
        /// Submits one block of bytes with the current protocol. When not bound and git is set, it
        /// binds first and unbinds in the finally. A split message sent while unbound therefore
        /// binds and unbinds once per part.
        /// </summary>
        private string SendSegment(byte[] data, bool binary, bool detectUdh, int gsmFeatures)
        {
            CheckProtocol(-1);
            bool autoConnect = !connected;
            try
            {
                if (autoConnect && git)
                {
                    B(gir, password);
                }
                if (ie == 0)
                {
                    return SubmitSmpp(data, gsmFeatures);
                }
                if (ie == 1)
                {
                    return SubmitCimd(data, binary, detectUdh);
                }
            }
            finally
            {
                if (autoConnect && git)
                {
                    this.LB();
                }
            }
            return "";
        }

        /// <summary>
        /// Builds the SMPP submit body in field order: service type, source TON, NPI and address,
        /// destinations, ESM class, protocol id, priority, schedule, validity, registered delivery,
        /// a false flag, data coding, a zero byte and the data, followed by optional TLVs. Data
        /// over 254 bytes throws 625 before anything is written.
        /// </summary>
        private string SubmitSmpp(byte[] data, int gsmFeatures)
        {
            CheckProtocol(0);
            if (data.Length > 254)
            {
                throw new OpmlException(625, StringConcatProxy.K<object, object, object>("Message body too long: cannot be longer than ", 254, ".", '\u0083', 211));
            }
            int command;
            state.y = new CimdWriter();
            state.y.WriteCString(hrv[this.iT]);
            state.y.WriteUByte(state.a);
            state.y.WriteUByte(this.iv);
            state.y.WriteCString(BN());
            // A single recipient of type 0 goes as command 4, with iD and destinationNpi before
            // its address. Otherwise the request goes as command 33 with a count, and each
            // recipient gets flag 1 plus TON, NPI and address for type 0, or flag 2 plus the
            // address alone.
            if (state.L.v() == 1 && Hb(0).h() == 0)
            {
                command = 4;
                state.y.WriteUByte(iD);
                state.y.WriteUByte(destinationNpi);
                state.y.WriteCString(Hb(0).g());
            }
            else
            {
                command = 33;
                state.y.WriteUByte(state.L.v());
                for (int index = 0; index < state.L.v(); index++)
                {
                    if (Hb(index).h() == 0)
                    {
                        state.y.WriteUByte(1);
                        state.y.WriteUByte(iD);
                        state.y.WriteUByte(destinationNpi);
                        state.y.WriteCString(Hb(index).g());
                    }
                    else
                    {
                        state.y.WriteUByte(2);
                        state.y.WriteCString(Hb(index).g());
                    }
                }
            }
            state.y.WriteUByte(EncodeEsmClass(gsmFeatures));
            state.y.WriteUByte(this.BO());
            state.y.WriteUByte(wN);
            state.y.WriteCString(state.W);
            state.y.WriteCString(validityPeriod);
            state.y.WriteByte(RegisteredDelivery());
            state.y.WriteBool(false);
            state.y.WriteUByte(this.wM);
            state.y.WriteUByte(0);
            state.y.WriteByteArray(data);
            // The split TLV block from SendText is appended only for splitMessageMethod 1.
            if (splitMessageMethod == 1 && state.G != null && state.G.Length > 0)
            {
                state.y.WriteBytes(state.G);
            }
            if (aR.h<string>(SA, 'Ȱ', 'ɕ') > 0)
            {
                state.y.WriteBytes(TextByteUtil.HP(PemEncodingHelper.TransformUtf8ToText(8, SA)));
            }
            // With SendSubmitPDU off, nothing is sent. The sequence counter wu still advances, and
            // the text made by TextByteUtil.K and Hi from the request is returned in place of a
            // message id.
            if (!git)
            {
                byte[] pdu = state.y.ToArray();
                BufferHelper.F((long)pdu.Length, pdu, 0, 4);
                BufferHelper.F((long)command, pdu, 4, 4);
                int sequence = this.wu++;
                BufferHelper.F((long)sequence, pdu, 12, 4);
                return TextByteUtil.Hi(TextByteUtil.K(8, state.y.ToArray()));
            }
            // In asynchronous mode (state.r false), the sequence number is returned as text, and
            // the reply is not waited for.
            if (!state.r)
            {
                int sequence = this.wu;
                u(command, 0, state.y);
                return ConcatProxy.K<object, object>("", sequence, 'Ɠ', 'Ǭ');
            }
            CimdWriter response = u(command, state.y);
            // If the wait ended in a disconnect, the reader holds no written bytes, and 622 is
            // thrown.
            if (response.GetWrittenLength() == 0)
            {
                throw new OpmlException(622, "Server disconnected before responding.");
            }
            lastMessageId = response.ReadString();
            // A command 33 reply lists failed destinations. Each entry's two bytes, address and
            // status are read and reported through OnErrorReported with code 620, and the message
            // id is still returned.
            if (command == 33)
            {
                int failedCount = response.ReadByte();
                for (int index = 0; index < failedCount; index++)
                {
                    response.ReadByte();
                    response.ReadByte();
                    string address = response.ReadString();
                    int status = response.ReadInt32();
                    string failure = string.Concat(new string[] { "Message submission failed for \"", address, "\": ", StatusText(status), "." });
                    OnErrorReported(620, failure);
                }
            }
            return lastMessageId;
        }

        /// <summary>
        /// Sends a data message through SendDataSm or SendCimdData. It binds first when not
        /// connected and unbinds afterwards in the inner finally. Unlike SendSegment, it binds
        /// whether or not git is set.
        /// </summary>
        public string cK(byte[] data)
        {
            CheckProtocol(-1);
            bool autoConnect = false;
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 422, 401);
            try
            {
                try
                {
                    autoConnect = !connected;
                    if (autoConnect)
                    {
                        B(gir, password);
                    }
                    if (ie == 0)
                    {
                        return SendDataSm(data);
                    }
                    if (ie == 1)
                    {
                        return SendCimdData(data);
                    }
                }
                finally
                {
                    if (autoConnect)
                    {
                        this.LB();
                    }
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 112, '\u0004');
            }
            return "";
        }

        /// <summary>
        /// Builds SMPP command 259 with the source, the first recipient, the current ESM class,
        /// registered delivery and a constant byte 2. It adds any SA TLV, places data in block 1060
        /// and waits through u. Data over 65535 bytes throws 625. The finally uses Monitor.Exit on
        /// syncRoot.
        /// </summary>
        private string SendDataSm(byte[] data)
        {
            if (data.Length > 65535)
            {
                throw new OpmlException(625, StringConcatProxy.K<object, object, object>("Data body too long: cannot be longer than ", 65535, ".", 'ʚ', 714));
            }
            string result;
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 757, 706);
            try
            {
                state.y = new CimdWriter();
                state.y.WriteCString(hrv[this.iT]);
                state.y.WriteUByte(state.a);
                state.y.WriteUByte(this.iv);
                state.y.WriteCString(BN());
                state.y.WriteUByte(iD);
                state.y.WriteUByte(destinationNpi);
                state.y.WriteCString(Hb(0).g());
                // CurrentEsmClass uses wC rather than a split flag, so no part bit is added here.
                state.y.WriteUByte(CurrentEsmClass());
                state.y.WriteByte(RegisteredDelivery());
                state.y.WriteUByte(2);
                if (aR.h<string>(SA, 'Ǔ', 'ƶ') > 0)
                {
                    state.y.WriteBytes(TextByteUtil.HP(PemEncodingHelper.TransformUtf8ToText(8, SA)));
                }
                state.y.WriteBlock(1060, data);
                CimdWriter response = u(259, state.y);
                lastMessageId = response.ReadString();
                result = lastMessageId;
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
            return result;
        }

        /// <summary>
        /// Queries one message and reports the result through L. SMPP command 3 returns message id,
        /// final date, state and error code in that order. The CIMD branch needs an id in the form
        /// the exception text gives and reads parameters 61, 62 and 63 from the reply.
        /// </summary>
        public void cO(string messageId)
        {
            CheckProtocol(-1);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 326, 369);
            try
            {
                string finalDate = "";
                int messageState = 0;
                int errorCode = 0;
                if (ie == 0)
                {
                    state.y = new CimdWriter();
                    state.y.WriteCString(messageId);
                    state.y.WriteUByte(state.a);
                    state.y.WriteUByte(this.iv);
                    state.y.WriteCString(BN());
                    CimdWriter response = u(3, state.y);
                    messageId = response.ReadString();
                    finalDate = response.ReadString();
                    messageState = response.ReadByte();
                    errorCode = response.ReadByte();
                }
                else if (ie == 1)
                {
                    if (!(messageId != null && MelmeTro.OdataOps.DeleteTable.t<string, string>(messageId, ":", 366, 292) > 0))
                    {
                        throw new OpmlException(628, "Invalid CIMD2 message id. Format is <Destination address>:<Service centre time stamp>.");
                    }
                    CimdMessage request = new CimdMessage(4, NextPacketNumber());
                    int separator = MelmeTro.OdataOps.DeleteTable.t<string, string>(messageId, ":", 574, 628);
                    // TextByteUtil.Sk(messageId, 0, separator) goes as parameter 21 and
                    // TextByteUtil.BI(messageId, separator + 1) as parameter 60, the same pair
                    // SubmitCimd builds into message ids.
                    request.WriteText(21, TextByteUtil.Sk(messageId, 0, separator));
                    request.WriteText(60, TextByteUtil.BI(messageId, separator + 1));
                    CimdMessage response = Exchange(request, false);
                    CheckResponse(response, true);
                    // The loop runs while IsTerminated() is true and takes each parameter number
                    // from GetRemaining(). Parameters it does not use are skipped with SkipField.
                    while (response.IsTerminated())
                    {
                        int parameter = response.GetRemaining();
                        if (parameter == 61)
                        {
                            messageState = response.ReadInt();
                        }
                        else if (parameter == 62)
                        {
                            errorCode = response.ReadInt();
                        }
                        else if (parameter == 63)
                        {
                            finalDate = response.ReadString2();
                        }
                        else
                        {
                            response.SkipField();
                        }
                    }
                }
                this.L(messageId, messageState, errorCode, finalDate);
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Cancels a message. SMPP sends command 8 with service type, id, source and the first
        /// recipient, and CIMD goes through CancelCimd.
        /// </summary>
        public void cg(string messageId)
        {
            CheckProtocol(-1);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 721, 742);
            try
            {
                if (ie == 0)
                {
                    state.y = new CimdWriter();
                    state.y.WriteCString(hrv[this.iT]);
                    state.y.WriteCString(messageId);
                    state.y.WriteUByte(state.a);
                    state.y.WriteUByte(this.iv);
                    state.y.WriteCString(BN());
                    state.y.WriteUByte(iD);
                    state.y.WriteUByte(destinationNpi);
                    state.y.WriteCString(Hb(0).g());
                    u(8, state.y);
                }
                else if (ie == 1)
                {
                    CancelCimd(messageId);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 248, '\u008C');
            }
        }

        /// <summary>
        /// SMPP only: replaces the text of a stored message with command 7. It is refused with 625
        /// when aR.h of text exceeds 255. The two empty strings take the place of schedule and
        /// validity.
        /// </summary>
        public void C(string messageId, string text)
        {
            CheckProtocol(0);
            if (aR.h<string>(text, 'ί', 'ϊ') > 255)
            {
                throw new OpmlException(625, StringConcatProxy.K<object, object, object>("Message body too long: cannot be longer than ", 255, ".", '͡', 817));
            }
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 925, 938);
            try
            {
                state.y = new CimdWriter();
                state.y.WriteCString(messageId);
                state.y.WriteUByte(state.a);
                state.y.WriteUByte(this.iv);
                state.y.WriteCString(BN());
                state.y.WriteCString("");
                state.y.WriteCString("");
                state.y.WriteByte(RegisteredDelivery());
                state.y.WriteBool(false);
                state.y.WriteByteArray(TextByteUtil.HP(text));
                u(7, state.y);
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Runs from the constructor and ResetState. It passes ComponentCore.gfr to SetSendPayload,
        /// sets timeout 10, sets the remote host to "" and the port to 2775, calls RXH.a on the
        /// CIMD packet queue, turns 7-bit packing off and turns binaryDataCoding back on.
        /// </summary>
        private void ResetDefaults()
        {
            SetSendPayload(ComponentCore.gfr);
            SetTimeoutValue(10);
            J("");
            this.a(2775);
            RXH.a<ArrayList>(state.X, 878, 786);
            state.aa = false;
            binaryDataCoding = true;
        }

        #endregion

        #region Receiving

        /// <summary>
        /// Socket callback for received bytes. CIMD bytes collect until byte 3 ends a packet. SMPP
        /// runs a state machine in state.P: 0 gathers the 16-byte header into state.e, 1 fills the
        /// body into state.v, and 2 dispatches the complete PDU. The state persists between calls,
        /// so a PDU split across reads is finished later, and one read can complete several PDUs.
        /// </summary>
        public override void RaiseDataReceived(byte[] data, bool flag)
        {
            int offset = 0;
            int remaining = data.Length;
            if (ie == 1 && remaining > 0)
            {
                for (offset = 0; offset < remaining; offset++)
                {
                    state.O.r(data[offset]);
                    // Every byte, including the 2 and 3 markers, goes to state.O.r. On byte 3 the
                    // collected bytes become a CimdMessage, which is reported with direction 1,
                    // and state.O.y() runs before the packet is dispatched.
                    if (data[offset] == 3)
                    {
                        CimdMessage packet = new CimdMessage(state.O.D());
                        b(1, state.O.D(), state.O.X(), packet.GetRawArray(), packet.GetOperationName(), packet.Rewind(), packet.GetSequenceNumber());
                        state.O.y();
                        // Packets whose operation HandleCimdRequest does not handle go to state.X,
                        // where ReadPacket picks them up as replies.
                        if (!HandleCimdRequest(packet))
                        {
                            state.X.u(packet);
                        }
                    }
                    else if (data[offset] == 2)
                    {
                        // Byte 2 triggers FlushOtherData, which reports bytes gathered before it
                        // as Other Data.
                        FlushOtherData();
                    }
                }
                return;
            }
            while (remaining > 0)
            {
                int count;
                if (state.P == 0 && remaining > 0)
                {
                    count = MathMinProxy.j(state.e.Length - receiveIndex, remaining, 641, 755);
                    RMO.y(data, offset, state.e, receiveIndex, count);
                    receiveIndex += count;
                    offset += count;
                    remaining -= count;
                    if (receiveIndex == state.e.Length)
                    {
                        int length = TextByteUtil.u(state.e, 0, 4);
                        // A declared length below 16 cannot hold its own header. The receiver
                        // returns to state 0, records error 620 and drops the rest of this read.
                        if (length < state.e.Length)
                        {
                            state.P = 0;
                            receiveIndex = 0;
                            SetError(new OpmlException(620, "SMPP protocol error: invalid command length."));
                            return;
                        }
                        // The body buffer is sized by the declared length and starts with the 16
                        // header bytes already read. For a 16-byte PDU, receiveIndex already
                        // equals state.v.Length, and that moves it to state 2 without waiting for
                        // more data.
                        state.v = new byte[length];
                        RMO.y(state.e, 0, state.v, 0, receiveIndex);
                        state.P = 1;
                    }
                }
                if (state.P == 1 && remaining > 0)
                {
                    count = MathMinProxy.j(state.v.Length - receiveIndex, remaining, 701, 719);
                    RMO.y(data, offset, state.v, receiveIndex, count);
                    receiveIndex += count;
                    offset += count;
                    remaining -= count;
                }
                if (receiveIndex == state.v.Length)
                {
                    state.P = 2;
                }
                if (state.P == 2)
                {
                    // Length is read at offset 0, the command id at 4 (kept in state.n), the
                    // status at 8 (kept in wi) and the sequence at 12.
                    int length = TextByteUtil.u(state.v, 0, 4);
                    state.n = TextByteUtil.u(state.v, 4, 4);
                    this.wi = TextByteUtil.u(state.v, 8, 4);
                    int sequence = TextByteUtil.u(state.v, 12, 4);
                    b(1, state.v, length, state.n, CommandName(state.n), StatusText(this.wi), sequence);
                    try
                    {
                        // A non-zero status is recorded with SetError and is not matched to a
                        // waiting request.
                        if (this.wi != 0)
                        {
                            SetError(new OpmlException(620, RvB.J<string, string, string>("SMPP protocol error: ", StatusText(this.wi), ".", '±', 135)));
                        }
                        else if (waitingForResponse && state.n == this.wj && sequence == this.wu - 1)
                        {
                            this.ww = sequence;
                            responseBuffer = TextByteUtil.J(state.v);
                            SocketHelper.J(SyncRoot);
                        }
                        else if (state.n == 5)
                        {
                            int savedEsmClass = CurrentEsmClass();
                            try
                            {
                                int status = ParseDeliverSm(state.v);
                                state.y = new CimdWriter();
                                state.y.WriteUByte(0);
                                // The answer status comes from MessageInError (state.d) when it is
                                // set, and state.d is then cleared so it affects one message only.
                                // Otherwise the status is the one ParseDeliverSm returned from the
                                // sink.
                                if (state.d == 0 && status == 0)
                                {
                                    this.i(-2147483643, sequence, 0, state.y);
                                }
                                else
                                {
                                    int error = state.d;
                                    state.d = 0;
                                    if (error == 0)
                                    {
                                        error = status;
                                    }
                                    this.i(-2147483643, sequence, error, state.y);
                                }
                                SetError(null);
                            }
                            finally
                            {
                                // ParseDeliverSm overwrites wC, ansiFeatures, state.h and
                                // messageMode through DecodeEsmClass. Restoring savedEsmClass puts
                                // the outgoing settings back even if parsing throws.
                                DecodeEsmClass(savedEsmClass);
                            }
                        }
                        else if (state.n == 21)
                        {
                            // Command 21 is answered with 21 | ResponseFlag, which is -2147483627,
                            // and a bare 16-byte header.
                            this.i(-2147483627, sequence, 0, null);
                        }
                        else
                        {
                            // Any other PDU still records its sequence in ww and its bytes in
                            // responseBuffer. P accepts it only if that sequence is the one it
                            // sent.
                            this.ww = sequence;
                            responseBuffer = TextByteUtil.J(state.v);
                        }
                    }
                    catch (OpmlException ex)
                    {
                        // Errors raised while handling a PDU are recorded through SetError instead
                        // of propagating out of the socket callback.
                        SetError(ex);
                    }
                    // Resets the state for the next PDU in this read or a later one.
                    state.P = 0;
                    receiveIndex = 0;
                }
            }
        }

        /// <summary>
        /// Reads an SMPP message body field by field into the MessageIn fields and decodes its ESM
        /// class into the outgoing settings. It reads the text either with a part header or as a
        /// plain string, then walks the TLVs. Everything goes to the sink through K, and the status
        /// the sink leaves in result[0] is returned.
        /// </summary>
        private int ParseDeliverSm(byte[] pdu)
        {
            CimdWriter reader = new CimdWriter(pdu);
            messageInServiceType = reader.ReadString();
            gis = reader.ReadByte();
            messageInSourceNpi = reader.ReadByte();
            state.m = reader.ReadString();
            messageInDestinationTon = reader.ReadByte();
            state.U = reader.ReadByte();
            state.J = reader.ReadString();
            state.t = reader.ReadByte();
            state.c = reader.ReadByte();
            messageInPriority = reader.ReadByte();
            state.Q = reader.ReadString();
            messageInValidityPeriod = reader.ReadString();
            messageInRegisteredDelivery = reader.ReadByte();
            messageInReplaceIfPresent = reader.ReadBool();
            messageInDataCoding = reader.ReadByte();
            state.s = reader.ReadByte();
            DecodeEsmClass(state.t);
            int partNumber = 0;
            int partCount = 0;
            int reference = 0;
            // wC was just set from bits 6-7 of the incoming ESM class, so an ESM class of 64 gives
            // 1 and selects this path. Only a message starting 5, 0, 3 yields reference, count and
            // part number from bytes 3-5, with the text taken from byte 6 on.
            if (this.wC == 1)
            {
                byte[] message = reader.ReadPrefixedBytes();
                if (message != null && message.Length >= 6 && message[0] == 5 && message[1] == 0 && message[2] == 3)
                {
                    reference = message[3];
                    partCount = message[4];
                    partNumber = message[5];
                    this.SR = TextByteUtil.Sc(message, 6, message.Length - 6);
                }
            }
            else
            {
                this.SR = reader.ReadDefaultString();
            }
            // Tag 1060 supplies the text only when aR.h of SR is 0, and tag 30 goes to SD. Tags
            // 524, 526 and 527 override the reference, part count and part number. Any other tag
            // is skipped by its length.
            while (reader.Reset())
            {
                short tag = reader.ReadInt16();
                short length = reader.ReadInt16();
                if (aR.h<string>(this.SR, '˔', 'ʱ') == 0 && tag == 1060)
                {
                    this.SR = TextByteUtil.Hi(reader.ReadBytes(length));
                }
                else if (tag == 30)
                {
                    SD = TextByteUtil.Hi(reader.ReadBytes(length));
                }
                else if (tag == 524)
                {
                    reference = reader.ReadInt16();
                }
                else if (tag == 527)
                {
                    partNumber = reader.ReadByte();
                }
                else if (tag == 526)
                {
                    partCount = reader.ReadByte();
                }
                else
                {
                    reader.SkipBytes(length);
                }
            }
            // result starts at 0, or at 254 when PendingError is set. It is passed to the sink,
            // which can change it before it is returned.
            int[] result = new int[1];
            if (PendingError != null)
            {
                result[0] = 254;
            }
            this.K(state.m, state.Q, messageInValidityPeriod, this.SR, partNumber, partCount, reference, state.J, result);
            return result[0];
        }

        #endregion

        #region Events

        /// <summary>
        /// Forwards a status message, code and description to the sink; extra is not passed on.
        /// </summary>
        public override void RaiseStatus(string message, int code, string description, string extra)
        {
            if (state.aL != null)
            {
                state.aL.WriteQueryNamed(message, code, description);
            }
        }

        /// <summary>
        /// Reports only while connected. B sets connected before calling this with code 0, so its
        /// OK reaches the sink.
        /// </summary>
        public override void RaiseConnectionError(int code, string description)
        {
            if (state.aL != null && connected)
            {
                state.aL.WriteQueryTag(code, description);
            }
        }

        /// <summary>
        /// Marks the session unbound whether or not a sink exists. The next SendSegment or cK then
        /// binds again.
        /// </summary>
        public override void RaiseClosed(int code, string description)
        {
            connected = false;
            if (state.aL != null)
            {
                state.aL.WriteQueryKey(code, description);
            }
        }

        public override void RaiseDisconnectRequested()
        {
            if (state.aL != null)
            {
                state.aL.FlushQuery();
            }
        }

        public override void OnErrorReported(int code, string description)
        {
            if (state.aL != null)
            {
                state.aL.WriteQueryValue(code, description);
            }
        }

        /// <summary>
        /// Reports a PDU or packet to the sink. direction is 0 for data being sent (i, SendPacket)
        /// and 1 for data received (RaiseDataReceived, FlushOtherData).
        /// </summary>
        public void b(int direction, byte[] pdu, int length, int command, string commandName, string statusText, int sequence)
        {
            if (state.aL != null)
            {
                state.aL.WriteQueryBlock(direction, pdu, length, command, commandName, statusText, sequence);
            }
        }

        /// <summary>
        /// Hands an incoming message to the sink. result is a one-element array the sink can write
        /// a status into, and that status is used in the reply to the server.
        /// </summary>
        public void K(string sourceAddress, string scheduledDelivery, string validity, string message, int partNumber, int partCount, int reference, string destinationAddress, int[] result)
        {
            if (state.aL != null)
            {
                state.aL.WriteQueryRecord(sourceAddress, scheduledDelivery, validity, message, partNumber, partCount, reference, destinationAddress, result);
            }
        }

        /// <summary>
        /// Reports a message state, error code and final date, from a query result or an incoming
        /// CIMD status report.
        /// </summary>
        public void L(string messageId, int messageState, int errorCode, string finalDate)
        {
            if (state.aL != null)
            {
                state.aL.WriteQuerySpan(messageId, messageState, errorCode, finalDate);
            }
        }

        #endregion

        #region CIMD2

        /// <summary>
        /// Logs in over CIMD. When WaitForBanner (state.z) is set, it first waits until state.O.Z
        /// of that text is no longer negative. It then calls RXH.a on the packet queue and sends
        /// operation 1 with user id (10), password (11) and SubAddr (12), checking the reply for
        /// errors.
        /// </summary>
        private void LoginCimd()
        {
            CheckProtocol(1);
            if (state.z != null && aR.h<string>(state.z, 'ά', 'ω') > 0)
            {
                ((ScriptSession)this).UpdateDeadline();
                while (state.O.Z(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(state.z)) < 0)
                {
                    WaitUntilDeadline();
                }
            }
            RXH.a<ArrayList>(state.X, 410, 486);
            CimdMessage request = new CimdMessage(1, NextPacketNumber());
            request.WriteText(10, gir);
            request.WriteText(11, password);
            request.WriteIntField(12, wh);
            CheckResponse(Exchange(request, false), true);
        }

        /// <summary>
        /// Calls ThrowPendingErrors before looking at the reply. A null reply throws 620. With
        /// checkError, a reply that reports HasError throws 620 with its error code and text.
        /// </summary>
        private void CheckResponse(CimdMessage response, bool checkError)
        {
            ((SessionBase)this).ThrowPendingErrors();
            if (response == null)
            {
                throw new OpmlException(620, "No response from server.");
            }
            if (checkError && response.HasError())
            {
                throw new OpmlException(620, StringConcatProxy.K<object, object, object>(response.GetErrorCode(), ": ", response.Rewind(), 'ǌ', 412));
            }
        }

        /// <summary>
        /// Sends operation 2 with allowDisconnect set. A server that closes without replying gives
        /// null, and that is accepted.
        /// </summary>
        private void LogoutCimd()
        {
            CheckProtocol(1);
            CimdMessage response = SendCimdRequest(2, true);
            if (response != null)
            {
                CheckResponse(response, true);
            }
        }

        /// <summary>
        /// Sends operation 40 and requires a reply without an error. HandleCimdRequest answers the
        /// server's own operation 40 in the same way.
        /// </summary>
        private void AliveCimd()
        {
            CheckProtocol(1);
            CheckResponse(SendCimdRequest(40, false), true);
        }

        /// <summary>
        /// Builds CIMD operation 3 in this order: source (23) when present, one 21 per type-0
        /// recipient, protocol id (52), priority, first delivery time, validity, status report
        /// request (56), an optional part header (32) with last-part flag (44), data coding (30),
        /// and then text (33) or encoded binary (34). Recipients of other types are left out.
        /// </summary>
        private string SubmitCimd(byte[] data, bool binary, bool detectUdh)
        {
            CheckProtocol(1);
            CimdMessage request = new CimdMessage(3, NextPacketNumber());
            if (BN() != null && aR.h<string>(BN(), 'ʔ', '˱') > 0)
            {
                request.WriteText(23, BN());
            }
            for (int index = 0; index < state.L.v(); index++)
            {
                if (Hb(index).h() == 0)
                {
                    request.WriteText(21, Hb(index).g());
                }
            }
            request.WriteIntField(52, this.BO());
            AddPriority(request);
            AddFirstDeliveryTime(request);
            AddValidityPeriod(request);
            request.WriteIntField(56, this.wT);
            byte[] userData = null;
            bool hasHeader = false;
            // data[0] is taken as a header length, and the loop steps over each element's id and
            // length bytes. For 05 00 03 07 02 01, position goes 1 to 2, then 2 + 3 + 1 = 6, and
            // after the final decrement it is 5. That equals data[0], so a header is recognised.
            if (detectUdh && data.Length > data[0] && data[0] > 0)
            {
                int position = 1;
                while (position < data[0])
                {
                    position++;
                    position += data[position] + 1;
                }
                position--;
                hasHeader = position >= 2 && position == data[0];
            }
            // The data[0] + 1 header bytes go as encoded parameter 32, and the remaining bytes
            // become the user data.
            if (hasHeader && data.Length > data[0])
            {
                byte[] header = new byte[data[0] + 1];
                ArrayCopier2.CopyArray(data, 0, header, 0, header.Length);
                userData = new byte[data.Length - header.Length];
                ArrayCopier2.CopyArray(data, header.Length, userData, 0, userData.Length);
                request.WriteField(32, TextByteUtil.K(8, header));
                int position = 1;
                while (position < header.Length)
                {
                    if (header[position] == 0)
                    {
                        // For element 0, parameter 44 is 1 when the part count equals the part
                        // number. With count 3, part 3 sends 1 and parts 1 and 2 send 0.
                        request.WriteIntField(44, header[position + 3] == header[position + 4] ? 1 : 0);
                        break;
                    }
                    position += header[position + 1] + 1;
                    position++;
                }
            }
            else
            {
                userData = data;
            }
            // A non-zero data coding is sent as parameter 30 and replaces binary with
            // binaryDataCoding. With its default of true, SendCimdData's coding 245 leads to
            // parameter 34.
            if (this.wM != 0)
            {
                request.WriteIntField(30, this.wM);
                binary = binaryDataCoding;
            }
            if (binary)
            {
                request.WriteField(34, TextByteUtil.K(8, userData));
            }
            else
            {
                request.WriteField(33, userData);
            }
            if (aR.h<string>(SA, 'ũ', 'Č') > 0)
            {
                request.WriteBytes(TextByteUtil.HP(PemEncodingHelper.TransformUtf8ToText(8, SA)));
            }
            // With SendSubmitPDU off, the encoded request is returned and nothing is sent.
            if (!git)
            {
                return TextByteUtil.Hi(TextByteUtil.K(8, ((ByteBuffer)request).ToArray()));
            }
            // In asynchronous mode the packet number is returned as text, and the reply is left to
            // the receive path.
            if (!state.r)
            {
                int packetNumber = request.GetSequenceNumber();
                SendPacket(request);
                return ConcatProxy.K<object, object>("", packetNumber, '\u0007', 'x');
            }
            CimdMessage response = Exchange(request, false);
            CheckResponse(response, false);
            lastMessageId = "";
            // Each parameter 21 is followed by either 900, an error for that address reported with
            // code 620, or 60, a timestamp joined as address:timestamp plus a space into
            // lastMessageId. A 900 that does not follow a 21 throws.
            while (response.IsTerminated())
            {
                int parameter = response.GetRemaining();
                if (parameter == 21)
                {
                    string address = response.ReadString2();
                    parameter = response.GetRemaining();
                    if (parameter == 900)
                    {
                        string failure = string.Concat(new string[] { "Message submission failed for \"", address, "\": ", CimdMessage.GetErrorMessage(response.ReadInt()), "." });
                        OnErrorReported(620, failure);
                    }
                    else if (parameter == 60)
                    {
                        lastMessageId = string.Concat(new string[] { lastMessageId, address, ":", response.ReadString2(), " " });
                    }
                    else
                    {
                        response.SkipField();
                    }
                }
                else
                {
                    if (parameter == 900)
                    {
                        throw new OpmlException(620, StringConcatProxy.K<object, object, object>(response.GetErrorCode(), ": ", response.Rewind(), 'C', 19));
                    }
                    response.SkipField();
                }
            }
            if (aR.h<string>(lastMessageId, 'ͩ', '̌') > 0)
            {
                lastMessageId = lastMessageId.Trim();
            }
            return lastMessageId;
        }

        /// <summary>
        /// Sends the scheduled delivery text (state.W) as parameter 54 when aR.h of it exceeds 3,
        /// and as 53 otherwise. Nothing is sent when it is null or aR.h gives 0.
        /// </summary>
        private void AddFirstDeliveryTime(CimdMessage request)
        {
            if (this.BT() != null && aR.h<string>(this.BT(), 'ʝ', '˸') > 0)
            {
                if (aR.h<string>(this.BT(), '\u0002', 'g') > 3)
                {
                    request.WriteText(54, this.BT());
                }
                else
                {
                    request.WriteText(53, this.BT());
                }
            }
        }

        /// <summary>
        /// Same rule for the validity period: 51 when aR.h exceeds 3 and 50 otherwise. Nothing is
        /// sent when it is null or aR.h gives 0.
        /// </summary>
        private void AddValidityPeriod(CimdMessage request)
        {
            if (r() != null && aR.h<string>(r(), '˨', 'ʍ') > 0)
            {
                if (aR.h<string>(r(), 'Ɔ', 'ǣ') > 3)
                {
                    request.WriteText(51, r());
                }
                else
                {
                    request.WriteText(50, r());
                }
            }
        }

        /// <summary>
        /// Maps priority to parameter 67: 0 becomes 9, 2 becomes 3 and 3 becomes 1. Priority 1, the
        /// default, sends no parameter.
        /// </summary>
        private void AddPriority(CimdMessage request)
        {
            switch (this.BB())
            {
                case 0:
                    request.WriteIntField(67, 9);
                    break;
                case 2:
                    request.WriteIntField(67, 3);
                    break;
                case 3:
                    request.WriteIntField(67, 1);
                    break;
            }
        }

        /// <summary>
        /// Sends data as binary with UDH detection, with data coding forced to 245 and synchronous
        /// mode forced on. The finally restores both settings even when sending throws.
        /// </summary>
        private string SendCimdData(byte[] data)
        {
            int savedDataCoding = this.wM;
            bool savedSynchronous = state.r;
            string result;
            try
            {
                this.wM = 245;
                state.r = true;
                result = SendBytes(data, true, true);
            }
            finally
            {
                this.wM = savedDataCoding;
                state.r = savedSynchronous;
            }
            return result;
        }

        /// <summary>
        /// Parameter 59 selects the cancel mode. 1 is sent with no id, and 2 is sent for an id
        /// containing ':' with the same 21/60 split as cO. 0 is sent for any other id, with the
        /// whole id as parameter 21.
        /// </summary>
        private void CancelCimd(string messageId)
        {
            CimdMessage request = new CimdMessage(6, NextPacketNumber());
            if (!(messageId != null && aR.h<string>(messageId, '!', 'D') > 0))
            {
                request.WriteIntField(59, 1);
            }
            else if (MelmeTro.OdataOps.DeleteTable.t<string, string>(messageId, ":", 204, 134) > 0)
            {
                request.WriteIntField(59, 2);
                int separator = MelmeTro.OdataOps.DeleteTable.t<string, string>(messageId, ":", 450, 392);
                request.WriteText(21, TextByteUtil.Sk(messageId, 0, separator));
                request.WriteText(60, TextByteUtil.BI(messageId, separator + 1));
            }
            else
            {
                request.WriteIntField(59, 0);
                request.WriteText(21, messageId);
            }
            CheckResponse(Exchange(request, false), true);
        }

        /// <summary>
        /// Sends a raw CIMD operation, with the body added through WriteBytes2. In synchronous mode
        /// the reply's bytes are returned, and a missing reply is allowed only for operation 2. In
        /// asynchronous mode the packet is just sent, and ComponentCore.gfr is returned.
        /// </summary>
        private byte[] SendCimdCommand(int command, byte[] body)
        {
            CimdMessage request = new CimdMessage(command, NextPacketNumber());
            if (body != null)
            {
                request.WriteBytes2(body);
            }
            if (state.r)
            {
                CimdMessage response = Exchange(request, command == 2);
                if (response != null)
                {
                    return ((ByteBuffer)response).ToArray();
                }
            }
            else
            {
                SendPacket(request);
            }
            return ComponentCore.gfr;
        }

        private CimdMessage SendCimdRequest(int command, bool allowDisconnect)
        {
            return Exchange(new CimdMessage(command, NextPacketNumber()), allowDisconnect);
        }

        /// <summary>
        /// Sends one CIMD request and reads queued packets until the acknowledgement of this
        /// request arrives. Packets read meanwhile, such as deliveries, go through
        /// HandleCimdRequest.
        /// </summary>
        private CimdMessage Exchange(CimdMessage request, bool allowDisconnect)
        {
            waitingForResponse = true;
            CimdMessage response = null;
            CloseForReconnect();
            SendPacket(request);
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 157, 170);
            try
            {
                try
                {
                    while (waitingForResponse)
                    {
                        response = ReadPacket(allowDisconnect);
                        if (response != null)
                        {
                            // An error packet handled by HandleCimdRequest clears
                            // waitingForResponse, so the loop stops and that packet becomes the
                            // returned response.
                            if (request.IsAckOf(response))
                            {
                                break;
                            }
                            HandleCimdRequest(response);
                        }
                    }
                }
                finally
                {
                    // This finally clears waitingForResponse on every exit, including a throw from
                    // ReadPacket. It then calls SocketHelper.J(SyncRoot).
                    waitingForResponse = false;
                    SocketHelper.J(SyncRoot);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 193, 'µ');
            }
            return response;
        }

        /// <summary>
        /// WriteChecksum runs before ToArray, so the bytes taken include whatever it adds.
        /// FlushOtherData reports stray received bytes first, then the packet is reported with
        /// direction 0 and written.
        /// </summary>
        private void SendPacket(CimdMessage packet)
        {
            packet.WriteChecksum();
            byte[] bytes = ((ByteBuffer)packet).ToArray();
            FlushOtherData();
            b(0, bytes, bytes.Length, packet.GetRawArray(), packet.GetOperationName(), packet.Rewind(), packet.GetSequenceNumber());
            this.WriteWithDefault(bytes, 2);
        }

        /// <summary>
        /// When state.O.X() is above 1 and state.O.TT(0) is not 2, it scans from index 0 to the
        /// first TT value of 2, or to X(). It reports the bytes before that point through b as
        /// Other Data with command and sequence -1, then calls state.O.w(0, index).
        /// </summary>
        private void FlushOtherData()
        {
            if (state.O.X() > 1 && state.O.TT(0) != 2)
            {
                int index = 0;
                while (index < state.O.X())
                {
                    if (state.O.TT(index) == 2)
                    {
                        break;
                    }
                    index++;
                }
                b(1, state.O.f(0, index), index, -1, "Other Data", "", -1);
                state.O.w(0, index);
            }
        }

        /// <summary>
        /// Waits with WaitUntilDeadline while state.X.v() is 0. On a lost connection it returns
        /// null and clears waitingForResponse when allowDisconnect is set, and throws 622
        /// otherwise. It then takes state.X.i(0), and je(0) runs in a finally even if the cast
        /// fails.
        /// </summary>
        private CimdMessage ReadPacket(bool allowDisconnect)
        {
            CimdMessage packet;
            object syncRoot = SyncRoot;
            Yd.w<object>(syncRoot, 86, 97);
            try
            {
                while (state.X.v() == 0)
                {
                    WaitUntilDeadline();
                    if (!IsConnected())
                    {
                        if (allowDisconnect)
                        {
                            waitingForResponse = false;
                            return null;
                        }
                        throw new OpmlException(622, "Server disconnected before responding.");
                    }
                }
                try
                {
                    packet = (CimdMessage)state.X.i(0);
                }
                finally
                {
                    state.X.je(0);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 289, 'ŕ');
            }
            return packet;
        }

        /// <summary>
        /// Handles packets the server sends on its own and returns true when it has dealt with
        /// them: 20 carries a message, 23 a status report, 98 and 99 errors, and 40 an alive
        /// request. Any other operation returns false, and RaiseDataReceived then queues it as a
        /// reply.
        /// </summary>
        private bool HandleCimdRequest(CimdMessage packet)
        {
            switch (packet.GetRawArray())
            {
                case 20:
                    {
                        int partNumber = 0;
                        int partCount = 0;
                        int reference = 0;
                        messageInDataCoding = 0;
                        byte[] userData = null;
                        while (packet.IsTerminated())
                        {
                            // Parameter numbers match those SubmitCimd uses for recipient (21) and
                            // source (23), so 21 fills the incoming destination and 23 the
                            // incoming source.
                            int parameter = packet.GetRemaining();
                            if (parameter == 21)
                            {
                                state.J = packet.ReadString2();
                            }
                            else if (parameter == 23)
                            {
                                state.m = packet.ReadString2();
                            }
                            else if (parameter == 60)
                            {
                                this.SS = packet.ReadString2();
                            }
                            else if (parameter == 32)
                            {
                                byte[] header = packet.ReadBytes();
                                // The last four header bytes must start with 3, and the final
                                // three give reference, part count and part number. For example,
                                // header 05 00 03 07 02 01 yields reference 7, count 2 and part 1.
                                if (header != null && header.Length >= 6 && header[header.Length - 4] == 3)
                                {
                                    reference = header[header.Length - 3];
                                    partCount = header[header.Length - 2];
                                    partNumber = header[header.Length - 1];
                                }
                            }
                            else if (parameter == 33)
                            {
                                this.SR = packet.ReadString2();
                            }
                            else if (parameter == 34)
                            {
                                userData = packet.ReadBytes();
                            }
                            else if (parameter == 52)
                            {
                                state.c = (byte)packet.ReadInt();
                            }
                            else if (parameter == 30)
                            {
                                messageInDataCoding = (byte)packet.ReadInt();
                            }
                            else
                            {
                                packet.SkipField();
                            }
                        }
                        if (userData != null)
                        {
                            // Binary user data replaces any parameter 33 text. Data coding 8
                            // decodes it as UTF-16, and any other coding decodes it through
                            // TextByteUtil.Hi.
                            if (messageInDataCoding == 8)
                            {
                                this.SR = BufferHelper.DecodeString(userData, "UTF-16");
                            }
                            else
                            {
                                this.SR = TextByteUtil.Hi(userData);
                            }
                        }
                        int[] result = new int[1];
                        this.K(state.m, "", "", this.SR, partNumber, partCount, reference, state.J, result);
                        CimdMessage reply = packet.ToArray();
                        // MessageInError (state.d) takes precedence and is cleared after one use.
                        // Otherwise a non-zero sink result is sent as parameter 900 in the reply.
                        if (state.d != 0 || result[0] != 0)
                        {
                            int error = state.d;
                            state.d = 0;
                            if (error == 0)
                            {
                                error = result[0];
                            }
                            reply.WriteIntField(900, error);
                        }
                        SendPacket(reply);
                        return true;
                    }
                case 23:
                    {
                        string finalDate = "";
                        int messageState = 0;
                        int errorCode = 0;
                        string messageId = "";
                        while (packet.IsTerminated())
                        {
                            int parameter = packet.GetRemaining();
                            if (parameter == 21)
                            {
                                // Parameters 21 and 60 are combined into messageId through RvB.J,
                                // with a space and a ':' as the respective separators.
                                messageId = RvB.J<string, string, string>(messageId, " ", packet.ReadString2(), 'Ν', 939);
                            }
                            else if (parameter == 60)
                            {
                                messageId = RvB.J<string, string, string>(messageId, ":", packet.ReadString2(), 'ţ', 341);
                            }
                            else if (parameter == 61)
                            {
                                messageState = packet.ReadInt();
                            }
                            else if (parameter == 62)
                            {
                                errorCode = packet.ReadInt();
                            }
                            else if (parameter == 63)
                            {
                                finalDate = packet.ReadString2();
                            }
                            else
                            {
                                packet.SkipField();
                            }
                        }
                        this.L(SE.V<string>(messageId, 482, 466), messageState, errorCode, finalDate);
                        CimdMessage reply = packet.ToArray();
                        // Only MessageInError can add an error to a status report reply, and it is
                        // cleared after use.
                        if (state.d != 0)
                        {
                            reply.WriteIntField(900, state.d);
                            state.d = 0;
                        }
                        SendPacket(reply);
                        return true;
                    }
                // Error packets end the wait in Exchange by clearing waitingForResponse and record
                // an error with SetError. CheckResponse calls ThrowPendingErrors before it
                // inspects the reply.
                case 98:
                    waitingForResponse = false;
                    SetError(new OpmlException(620, StringConcatProxy.K<object, object, object>(packet.GetErrorCode(), ": ", packet.Rewind(), '}', 45)));
                    return true;
                case 99:
                    waitingForResponse = false;
                    SetError(new OpmlException(620, TwoPartConcatProxy.B<string, string>("Nack error: ", packet.ReadString2(), 'ʠ', 688)));
                    return true;
                // The server's alive request is answered by sending packet.ToArray() back.
                case 40:
                    SendPacket(packet.ToArray());
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns odd packet numbers from 1 to 255 taken from the shared counter wu. When wu is
        /// 128 it returns 255 and wu becomes 129; the next call resets wu to 1 and returns 1.
        /// </summary>
        private int NextPacketNumber()
        {
            if (this.wu > 128 || this.wu < 1)
            {
                this.wu = 1;
            }
            int current = this.wu++;
            return current * 2 - 1;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// required -1 accepts either protocol, while 0 or 1 demands that protocol. Throws 626 when
        /// ie lies outside -1 to 1 or does not match.
        /// </summary>
        private void CheckProtocol(int required)
        {
            if (!(ie >= -1 && ie < 2))
            {
                throw new OpmlException(626, "Invalid protocol.");
            }
            if (required != -1 && ie != required)
            {
                throw new OpmlException(626, "This feature is not supported for current protocol.");
            }
        }

        private int CurrentEsmClass()
        {
            return EncodeEsmClass(0);
        }

        /// <summary>
        /// Builds the ESM class from its parts. messageMode 1, state.h 2 (hrx value 32),
        /// ansiFeatures 0 and features 1 give 1 | 32 | 0 | 64 = 97. A positive gsmFeatures
        /// overrides wC for that one call.
        /// </summary>
        private int EncodeEsmClass(int gsmFeatures)
        {
            int features = gsmFeatures > 0 ? gsmFeatures : this.wC;
            return messageMode | hrx[state.h] | ansiFeatures << 3 | features << 6;
        }

        /// <summary>
        /// Reverses EncodeEsmClass, so 97 gives wC 1, ansiFeatures 0, state.h 2 and messageMode 1.
        /// A message-type value not found in hrx, such as 36, leaves state.h unchanged.
        /// </summary>
        private void DecodeEsmClass(int esmClass)
        {
            this.wC = (esmClass & 192) >> 6;
            ansiFeatures = (esmClass & 24) >> 3;
            int messageType = esmClass & 36;
            for (int index = 0; index < hrx.Length; index++)
            {
                if (messageType == hrx[index])
                {
                    state.h = index;
                    break;
                }
            }
            messageMode = esmClass & 3;
        }

        /// <summary>
        /// MC receipt fills bits 0-1, SME acknowledgement bits 2-3 and intermediate notification
        /// bit 4. For example, 1, 2 and true give 1 | 8 | 16 = 25.
        /// </summary>
        private byte RegisteredDelivery()
        {
            byte value = (byte)(wx & 3);
            value |= (byte)((this.wQ & 3) << 2);
            value |= (byte)((state.i ? 1 : 0) << 4);
            return value;
        }

        /// <summary>
        /// Turns an SMPP status into text for logging through b and for error messages. Numbers not
        /// listed, such as 9 or 16, give the default text.
        /// </summary>
        private string StatusText(int status)
        {
            switch (status)
            {
                case 0: return "no error";
                case 1: return "message length is invalid";
                case 2: return "command length is invalid";
                case 3: return "command id is invalid";
                case 4: return "invalid bind status";
                case 5: return "already bound";
                case 6: return "invalid priority value";
                case 7: return "invalid registered delivery value";
                case 8: return "MC error (system unavailable)";
                case 10: return "invalid source address";
                case 11: return "invalid destination address";
                case 12: return "invalid message id";
                case 13: return "bind operation failed";
                case 14: return "invalid password";
                case 15: return "invalid user id";
                case 17: return "cancel operation failed";
                case 19: return "replace operation failed";
                case 20: return "message queue full";
                case 21: return "invalid service type";
                case 51: return "invalid number of recipients";
                case 52: return "invalid distribution list name";
                case 64: return "invalid recipient type";
                case 66: return "submit with replace option invalid";
                case 67: return "invalid esm class";
                case 68: return "cannot submit to distribution list";
                case 69: return "submit operation failed";
                case 72: return "invalid source TON (Type Of Number)";
                case 73: return "invalid source NPI (Numbering Plan Indicator)";
                case 80: return "invalid destination TON (Type Of Number)";
                case 81: return "invalid destination NPI (Numbering Plan Indicator)";
                case 83: return "invalid system type";
                case 84: return "invalid replace if present value";
                case 85: return "invalid number of messages";
                case 88: return "message throttled (exceeded message limit)";
                case 97: return "invalid scheduled delivery value";
                case 98: return "invalid expiration date";
                case 99: return "invalid message id";
                case 100: return "receiver temporary application error (retry message)";
                case 101: return "receiver permanent application error (do not retry message)";
                case 102: return "receiver reject errpr (message rejected)";
                case 103: return "query operation failed";
                case 192: return "error in TLV options";
                case 193: return "TLV not allowed for this PDU";
                case 194: return "invalid TLV length";
                case 195: return "missing an expected TLV";
                case 196: return "invalid TLV value";
                case 254: return "delivery failure";
                case 255: return "unknown error";
                case 256: return "unauthorized use of service type";
                case 257: return "operation prohibited due to use";
                case 258: return "service type unavailable";
                case 259: return "service type denied due to use";
                case 260: return "invalid data coding scheme";
                case 261: return "invalid source address sub unit";
                case 262: return "invalid destination address sub unit";
                case 263: return "invalid broadcast frequency interval";
                case 264: return "invalid broadcast alias name";
                case 265: return "invalid broadcast area format";
                case 266: return "invalid number of broadcast areas";
                case 267: return "invalid broadcast content type";
                case 268: return "invalid broadcast message class";
                case 269: return "broadcast operation failed";
                case 270: return "query broadcast operation failed";
                case 271: return "cancel broadcast operation failed";
                default: return "no error description available";
            }
        }

        /// <summary>
        /// Names a command id for logging. A response id has its high bit removed before the lookup
        /// and gets " Response" added through TwoPartConcatProxy.B, so 4 | ResponseFlag is named
        /// from case 4.
        /// </summary>
        private string CommandName(int command)
        {
            bool isResponse = (command & ResponseFlag) == ResponseFlag;
            if (isResponse)
            {
                command &= int.MaxValue;
            }
            string name;
            switch (command)
            {
                case 0:
                    name = "No Operation";
                    break;
                case 1:
                    name = "Bind As Receiver";
                    break;
                case 2:
                    name = "Bind As Transmitter";
                    break;
                case 3:
                    name = "Query SM";
                    break;
                case 4:
                    name = "Submit SM";
                    break;
                case 5:
                    name = "Deliver SM";
                    break;
                case 6:
                    name = "Unbind";
                    break;
                case 7:
                    name = "Replace SM";
                    break;
                case 8:
                    name = "Cancel SM";
                    break;
                case 9:
                    name = "Bind As Transceiver";
                    break;
                case 21:
                    name = "Enquire Link";
                    break;
                case 33:
                    name = "Submit Multi";
                    break;
                case 259:
                    name = "Data SM";
                    break;
                default:
                    name = "Unrecognized command";
                    break;
            }
            if (isResponse)
            {
                name = TwoPartConcatProxy.B<string, string>(name, " Response", 'ȇ', 535);
            }
            return name;
        }

        #endregion
    }
}
