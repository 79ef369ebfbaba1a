/*
 * Runs one SSL/TLS connection endpoint for SSL3 through TLS 1.3. It acts as client when hzm.j is
 * true and as server otherwise, and covers record framing, record encryption and the handshake.
 * Received bytes enter through cs, are cut into records by fl and E, and are decrypted by fr
 * inside fE. fE then dispatches by content type: K/fj for handshake messages, fI for alerts, SN
 * for change cipher spec, and S for application data handed to the hzm.a sink. Outgoing data runs
 * ln → K → i → fh → fV, and handshake messages run fY → fW → w → i; fV buffers into hzm.L while
 * ST/SX collect a flight, or writes to the sink. Shared state is hyw (handshake stage), hzm.M
 * (context being negotiated), hyv (context applied to records), hyx (handshake transcript) and hzi
 * (TLS 1.3 negotiated), while the nested Fs class lists trusted root names and checks peer chains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;

namespace kwo170n
{
    /// <summary>
    /// Connection engine. A sink must be attached with sd before data moves, because every output
    /// path ends in hzm.a and fV drops bytes when there is neither a sink nor a flight buffer.
    /// </summary>
    internal sealed class RwZ : Rwu
	{
        /// <summary>
        /// q picks the role: true is the client, as every later check of hzm.j assumes. z goes to
        /// hzm.o, whose top bit lets NK skip the host name check. Every other option gets its
        /// default here: all protocol bits enabled, the wildcard cipher filter, 1024-bit DH size,
        /// and the default signature, group and key-share lists.
        /// </summary>
        public RwZ(bool q, int z)
        {
            hzm = new Fpa.T();
            // hzm.j and hzm.o are first set to fixed values and overwritten at the end by the
            // constructor arguments.
            bool ab = true;
            hzm.j = ab;
            hyt = new object();
            hyu = new object();
            System.Array ac = null;
            hzm.t = (object)ac as byte[];
            hyv = null;
            object ae = null;
            hzm.M = ae as RwM;
            hyw = 0;
            hyx = null;
            bool af = false;
            hzm.x = af;
            hyy = null;
            object ah = null;
            hzm.P = (TlsSessionEntry)ah;
            bool al = true;
            hzm.u = al;
            bool am = false;
            hzm.c = am;
            hyz = false;
            hza = null;
            // 65535 sets every bit tested by SS, SD, SA, Sk and Sc, so all protocol versions start
            // enabled.
            hzb = 65535;
            hzc = null;
            object ao = null;
            hzm.L = ao as Rvp;
            System.Collections.Generic.IEnumerable<char> aq = "*";
            hzm.i = (object)aq as string;
            System.Array ar = null;
            hzm.s = (object)ar as byte[];
            hzd = null;
            int @as = 0;
            hzm.o = @as;
            bool at = true;
            hzm.V = at;
            hze = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
            System.IComparable ax = "";
            hzm.r = (object)ax as string;
            hzf = "";
            hzg = false;
            // Bit size for DH parameters that Dk generates as a server.
            hzh = 1024;
            System.Collections.Generic.IEnumerable<char> ay = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            hzm.n = (string)(object)ay;
            bool az = false;
            hzm.Q = az;
            hzi = false;
            hzj = new ObjectVector();
            hzk = new ObjectVector();
            System.Collections.IEnumerable ba = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
            hzm.y = (string)(object)ba;
            System.IComparable<string> bb = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            hzm.f = (object)bb as string;
            // hzl names the groups for which Sm really generates key shares; the wider hzm.f list
            // is only advertised as supported groups.
            hzl = F;
            object bc = new ObjectVector();
            hzm.b = (ObjectVector)bc;
            System.Collections.ArrayList bd = new ObjectVector();
            hzm.d = (object)bd as ObjectVector;
            long be = 0L;
            hzm.H = be;
            long bf = hys;
            hzm.k = bf;
            object bg = "";
            hzm.E = (string)bg;
            A = null;
            object bh = null;
            hzm.a = (RHB)bh;
            G = null;
            bool bi = q;
            hzm.j = bi;
            int bj = z;
            hzm.o = bj;
        }
		/// <summary>
		/// t through b are the values hyw takes: 0 ClientHello sent, 1 ServerHello taken, 2 server
		/// awaiting a ClientHello, 3 certificate requested, 4 peer certificate taken, 8 keys
		/// exchanged and Finished awaited, 10 established, 20 closed. 30 and 31 are the TLS 1.3
		/// client stages after ServerHello and after EncryptedExtensions.
		/// </summary>
		public const int t = 0;
        public const int hyg = 1;
        public const int hyh = 2;
        public const int W = 3;
        public const int hyi = 4;
        public const int h = 8;
        public const int V = 10;
        public const int Y = 20;
        public const int o = 30;
        public const int b = 31;
        /// <summary>
        /// hyj is the largest plaintext fragment per record; K splits application data by it, and
        /// ST sizes the flight buffer with the same 16384.
        /// </summary>
        public const int hyj = 16384;
        public const int x = 19456;
        public const int hyk = 276;
        public const int l = 278;
        public const int hyl = 279;
        /// <summary>
        /// Codes given to CodedException. 276 marks protocol-order and verification errors and 278
        /// negotiation failures. 279 is used when our chain cannot be fetched and I (280) for
        /// certificate checks. 286 covers record decryption, MAC and padding, Finished and
        /// received-fatal-alert failures.
        /// </summary>
        public const int I = 280;
        public const int j = 286;
        public const int hym = 12;
        /// <summary>
        /// c, hyn, n, s and M are two-bit masks over hzb, tested by SS, SD, SA, Sk and Sc, which DX
        /// reports as SSL3.0, TLS1.0, TLS1.1, TLS1.2 and TLS1.3. n doubles as the version number
        /// 768 in Pb, Ph and DT, and c as the 48-byte pre-master and master secret length.
        /// </summary>
        public const int c = 48;
        public const int hyn = 192;
        public const int n = 768;
        public const int s = 3072;
        public const int M = 12288;
        /// <summary>
        /// Default lists: e holds the certificate signature algorithms accepted in hze, hyo the
        /// signature schemes, hyp the pre-1.3 ECDHE curves and hyq every TLS 1.3 group. F is the
        /// subset of hyq that receives key shares.
        /// </summary>
        public const string e = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
        public const string hyo = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
        public const string hyp = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        public const string hyq = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        public const string F = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        /// <summary>
        /// Point format codes sent in extension 11; the static constructor makes it a single zero.
        /// </summary>
        public static int[] hyr;
        /// <summary>
        /// Static default copied into hzm.k by every constructor.
        /// </summary>
        private static long hys;
        /// <summary>
        /// hyt serialises senders in ln. hyu serialises the join of leftover and new input in cs,
        /// so only one caller at a time rebuilds the receive buffer.
        /// </summary>
        private object hyt;
        private object hyu;
        /// <summary>
        /// Context applied to records: its hxq side encrypts what fh writes and its hxp side
        /// decrypts what fr reads. Records go out in clear while it is null or hyv.g() is false.
        /// </summary>
        private RwM hyv;
        /// <summary>
        /// Handshake stage, one of the t..b values; most message handlers check it first and call
        /// fQ when a message arrives out of order.
        /// </summary>
        private int hyw;
        /// <summary>
        /// Raw handshake messages in order of sending and receipt. DR returns it for
        /// CertificateVerify and Finished hashes, and TLS 1.3 retry paths rewrite its start.
        /// </summary>
        private Rvp hyx;
		/// <summary>
		/// Our certificate with its key; null means an empty Certificate message is sent and Do
		/// skips CertificateVerify.
		/// </summary>
		private RSS hyy;
        /// <summary>
        /// True when the current handshake resumed a cached session, which reverses which side
        /// sends ChangeCipherSpec and Finished first.
        /// </summary>
        private bool hyz;
        /// <summary>
        /// Server-side cache consulted by Po for resumption and filled by PY after
        /// ChangeCipherSpec.
        /// </summary>
        private TlsSessionCache hza;
        /// <summary>
        /// Version enable bits tested through the c, hyn, n, s and M masks.
        /// </summary>
        private int hzb;
        /// <summary>
        /// Peer host name: sent as server name when PE accepts it, matched against the server
        /// certificate in NK, and used to key stored sessions.
        /// </summary>
        private string hzc;
        /// <summary>
        /// A handshake message cut off at the end of a record, kept whole from its type byte; fE
        /// prefixes it to the next record body.
        /// </summary>
        private byte[] hzd;
        /// <summary>
        /// Allowed certificate signature algorithms in hash-sig form, checked by NK and advertised
        /// by Sm before TLS 1.3.
        /// </summary>
        private string hze;
        /// <summary>
        /// Text from the peer's extension 16, filled by fo or NN.
        /// </summary>
        private string hzf;
        /// <summary>
        /// When true, relaxes suite choice in RwO.x and RwO.m and lifts the 1024-bit floor NO puts
        /// on the server's DH prime.
        /// </summary>
        private bool hzg;
        private int hzh;
        /// <summary>
        /// True once TLS 1.3 is negotiated; selects the 1.3 record format and message layouts
        /// throughout.
        /// </summary>
        private bool hzi;
        /// <summary>
        /// hzj and hzk record the versions and cipher suites this client offered, so NT can reject
        /// a ServerHello choosing anything else.
        /// </summary>
        private ObjectVector hzj;
        private ObjectVector hzk;
        /// <summary>
        /// Groups that get key shares in Sm; defaults to F.
        /// </summary>
        private string hzl;
        /// <summary>
        /// Last error handed to an RdL handler by fP.
        /// </summary>
        protected internal CodedException A;
        /// <summary>
        /// Receives log text (ff), error reports (T, ft) and the certificate decision (f); what it
        /// gets depends on its concrete type.
        /// </summary>
        private Ewa G;
        /// <summary>
        /// Per-connection options and state. It holds the role j, sink a, pending context M,
        /// session entry P, flight buffer L, leftover input t and undelivered application data s.
        /// It also holds the group, scheme and cipher lists and the debug flag Q.
        /// </summary>
        private Fpa.T hzm;
        /// <summary>
        /// True for the client role.
        /// </summary>
        public bool S()
        {
            bool q = hzm.j;
            return q;
        }
        public void sh(RSS q)
        {
            hyy = q;
        }
        public void ss(bool q)
        {
            RwZ ab = this;
            bool z = q;
            ab.hzm.x = z;
        }
        public object MM()
        {
            object q = hzm.P;
            return q;
        }
        /// <summary>
        /// Only a TlsSessionEntry is stored; anything else, including null, leaves the current
        /// entry as it was.
        /// </summary>
        public void sM(object q)
        {
            bool z = !(q is TlsSessionEntry);
            if (!z)
            {
                RwZ ac = this;
                object ab = (TlsSessionEntry)q;
                ac.hzm.P = ab as TlsSessionEntry;
            }
        }
        public void sV(TlsSessionCache q)
        {
            hza = q;
        }
        /// <summary>
        /// Any mask is accepted; one with none of the five version bits makes DT throw when a
        /// client starts.
        /// </summary>
        public void sF(int q)
        {
            hzb = q;
        }
        /// <summary>
        /// D and f read and write the pre-1.3 ECDHE curve list hzm.n, used for the supported groups
        /// sent by Sm and matched in v.
        /// </summary>
        public string D()
        {
            System.IEquatable<string> q = hzm.n;
            return (string)(object)q;
        }
        public void f(string q)
        {
            RwZ ab = this;
            System.IEquatable<string> z = q;
            ab.hzm.n = (object)z as string;
        }
        /// <summary>
        /// v and P read and write hze, the certificate signature algorithms list.
        /// </summary>
        public string v()
        {
            System.Collections.IEnumerable q = hze;
            return (string)(object)q;
        }
        public void P(string q)
        {
            hze = q;
        }
        /// <summary>
        /// T and D read and write the signature scheme list; L filters it by our key and Sm sends
        /// it under TLS 1.3.
        /// </summary>
        public string T()
        {
            System.Collections.Generic.IEnumerable<char> q = hzm.y;
            return (object)q as string;
        }
        public void D(string q)
        {
            RwZ ab = this;
            System.Collections.IEnumerable z = q;
            ab.hzm.y = (string)(object)z;
        }
        /// <summary>
        /// X and E read and write the TLS 1.3 group list hzm.f.
        /// </summary>
        public string X()
        {
            System.IComparable<string> q = hzm.f;
            return (string)(object)q;
        }
        public void E(string q)
        {
            RwZ ab = this;
            System.Collections.IEnumerable z = q;
            ab.hzm.f = (string)(object)z;
        }
        /// <summary>
        /// y and r read and write hzl, the groups that receive key shares.
        /// </summary>
        public string y()
        {
            System.Collections.IEnumerable q = hzl;
            return (object)q as string;
        }
        public void r(string q)
        {
            hzl = q;
        }
        /// <summary>
        /// N and a read and write the comma list sent as extension 16 by Sm.
        /// </summary>
        public string N()
        {
            System.Collections.IEnumerable q = hzm.r;
            return (string)(object)q;
        }
        public void a(string q)
        {
            RwZ ab = this;
            System.IEquatable<string> z = q;
            ab.hzm.r = (string)(object)z;
        }
        /// <summary>
        /// Text the peer returned in extension 16.
        /// </summary>
        public string L()
        {
            System.IEquatable<string> q = hzf;
            return (object)q as string;
        }
        public bool u()
        {
            bool q = hzg;
            return q;
        }
        public void K(bool q)
        {
            hzg = q;
        }
        public int m()
        {
            int q = hzh;
            return q;
        }
        public void u(int q)
        {
            hzh = q;
        }
        /// <summary>
        /// SR and Q read and write hzm.E, the location string passed to Fs.K during chain checks.
        /// </summary>
        public string SR()
        {
            System.IConvertible q = hzm.E;
            return (object)q as string;
        }
        public void Q(string q)
        {
            RwZ ab = this;
            System.IComparable<string> z = q;
            ab.hzm.E = (object)z as string;
        }
        /// <summary>
        /// Each of these returns whether hzb has any bit of one version mask set; for example hzb =
        /// 3072 makes only Sk true.
        /// </summary>
        public bool SS()
        {
            bool q = !((hzb & c) == 0);
            return q;
        }
        public bool SD()
        {
            bool q = !((hzb & 192) == 0);
            return q;
        }
        public bool SA()
        {
            bool q = !((hzb & n) == 0);
            return q;
        }
        public bool Sk()
        {
            bool q = !((hzb & s) == 0);
            return q;
        }
        public bool Sc()
        {
            bool q = !((hzb & RwZ.M) == 0);
            return q;
        }
        public void sb(string q)
        {
            hzc = q;
        }
        public string Sj()
        {
            object q = hzm.i;
            return (string)q;
        }
        /// <summary>
        /// Null, or empty as measured by aR.h, falls back to the wildcard "*". The value then
        /// passes through ResultColumn.F and becomes the cipher filter used by RwO.m and RwO.x.
        /// </summary>
        public void sj(string q)
        {
            bool z = q != null && aR.h<string>(q, 'Ƀ', 'Ȧ') != 0;
            if (!z)
            {
                q = "*";
            }
            RwZ ae = this;
            System.IConvertible ab = ResultColumn.F<string>(q, 196, 'ù');
            ae.hzm.i = (object)ab as string;
        }
        /// <summary>
        /// hzm.u allows DG to reuse a stored session for resumption.
        /// </summary>
        public bool SW()
        {
            bool q = hzm.u;
            return q;
        }
        public void sz(bool q)
        {
            RwZ ab = this;
            bool z = q;
            ab.hzm.u = z;
        }
        /// <summary>
        /// hzm.c decides whether Np reads the whole certificate chain or stops after the first
        /// certificate.
        /// </summary>
        public bool Sv()
        {
            bool q = hzm.c;
            return q;
        }
        public void hA(bool q)
        {
            RwZ ab = this;
            bool z = q;
            ab.hzm.c = z;
        }
        /// <summary>
        /// hzm.V allows renegotiation; r and v refuse it with alert 1/100 when false.
        /// </summary>
        public void hx(bool q)
        {
            RwZ ab = this;
            bool z = q;
            ab.hzm.V = z;
        }
        public bool Sq()
        {
            bool q = hzm.V;
            return q;
        }
        public bool So()
        {
            bool q = hyz;
            return q;
        }
        /// <summary>
        /// True while a handshake is running, meaning any state but 10 (established) and 20
        /// (closed). ln and K spin on Se until it turns false.
        /// </summary>
        public bool SG()
        {
            bool q = hyw != 10 && !(hyw == 20);
            return q;
        }
        public object MF()
        {
            object q = null;
            return q;
        }
        /// <summary>
        /// Attaches the sink and starts. Pending contexts and the extension 16 text are cleared; a
        /// client then sends its hello through Sh, while a server moves to state 2 to await a
        /// ClientHello. Any failure is reported through ft and rethrown wrapped.
        /// </summary>
        public void sd(RHB q)
        {
            RwZ ah = this;
            object z, ab;
            bool ac;
            object ae = q;
            ah.hzm.a = ae as RHB;
            try
            {
                RwZ al = this;
                RwZ am = this;
                ab = null;
                object af = null;
                am.hzm.M = af as RwM;
                al.hyv = ab as RwM;
                hzf = "";
                ac = !hzm.j;
                if (!ac)
                {
                    Sh();
                }
                else
                {
                    hyw = 2;
                }
            }
            catch (System.Exception ao)
            {
                z = ao;
                ft((System.Exception)z);
                throw new CodedException((System.Exception)z);
            }
        }
        /// <summary>
        /// Closes. Unless already closed, it sends alert level 1 description 0, ignoring send
        /// errors, and enters state 20. A second call detaches the sink instead.
        /// </summary>
        public void MV()
		{
			System.Runtime.Serialization.ISerializable q;
			bool z = hyw == 20;
			if (!z)
			{
				try
				{
					NI(1, 0);
				}
				catch (System.Exception ac)
				{
					q = ac;
				}
				hyw = 20;
			}
			else
			{
				RwZ ae = this;
				object ab = null;
				ae.hzm.a = (RHB)ab;
			}
		}
		/// <summary>
		/// True when application data the sink refused is still buffered for cb.
		/// </summary>
		public bool Mh()
        {
            bool q = !(hzm.s == null);
            return q;
        }
        /// <summary>
        /// Lets the caller pull data the sink refused earlier. It copies from the front of hzm.s no
        /// more than the room left in q after z, the requested ab, and what is buffered, then trims
        /// or clears hzm.s. Example: 10 buffered, q.Length 8, z 2, ab 100 copies 6 and keeps 4.
        /// </summary>
        public int cb(byte[] q, int z, int ab)
		{
			ab = MathMinProxy.j(q.Length - z, ab, 86, 36);
			ab = MathMinProxy.j(hzm.s.Length, ab, 614, 532);
			RMO.y(hzm.s, 0, q, z, ab);
			int ac;
			bool ae = ab >= hzm.s.Length;
			if (!ae)
			{
				RwZ al = this;
				System.Array af = TextByteUtil.S(hzm.s, ab, hzm.s.Length - ab);
				al.hzm.s = (byte[])(object)af;
			}
			else
			{
				RwZ am = this;
				object ah = null;
				am.hzm.s = ah as byte[];
			}
			ac = ab;
			return ac;
		}
		/// <summary>
		/// Feeds bytes from the transport. Zero length does nothing. Otherwise, under hyu, the
		/// leftover partial record hzm.t and the new bytes become one buffer that fl parses.
		/// </summary>
		public void cs(byte[] q, int z, int ab)
		{
			object ac, ae;
			int af;
			System.Runtime.Serialization.ISerializable ah;
			bool al = !(ab == 0);
			if (!al)
			{
			}
			else
			{
				ac = null;
				ae = null;
				object am;
				// Held only while building the joined buffer; fl runs after release.
				Yd.w<object>(am = hyu, 293, 274);
				try
				{
					af = hzm.t != null ? hzm.t.Length : 0;
					ae = new Rvp(af + ab);
					al = af <= 0;
					if (!al)
					{
						(ae as Rvp).uu(hzm.t);
					}
					(ae as Rvp).w(q, z, ab);
				}
				finally
				{
					MonitorExitProxy.e<object>(am, 393, 'ǽ');
				}
				// Parse failures are reported through ft, then thrown as CodedException; an
				// existing CodedException is rethrown as is.
				try
				{
					fl(ae as Rvp);
				}
				catch (System.Exception ar)
				{
					ah = ar;
					ac = (object)ah as System.Exception;
				}
				al = ac as System.Exception == null;
				if (!al)
				{
					ft(ac as System.Exception);
					al = !((object)(ac as System.Exception) is CodedException);
					if (!al)
					{
						throw (CodedException)(object)(ac as System.Exception);
					}
					throw new CodedException(ac as System.Exception);
				}
				// Once a close alert has moved the state to 20, the sink is told through jF(true).
				al = hyw != 20 || hzm.a == null;
				if (!al)
				{
					hzm.a.jF(true);
				}
			}
		}
		/// <summary>
		/// Sends application data under hyt. After close (state 20) the bytes go straight to the
		/// sink's lp with no record framing. Otherwise it waits, pumping the sink through Se, until
		/// the handshake is done, then K splits and sends.
		/// </summary>
		public void ln(byte[] q, int z, int ab, int ac)
		{
			System.Runtime.InteropServices._Exception ae;
			object af;
			Yd.w<object>(af = hyt, 198, 241);
			try
			{
				bool ah = hyw != 20 || hzm.a == null;
				if (!ah)
				{
					hzm.a.lp(q, z, ab, ac, ab);
					return;
				}
				goto L1;
				L0: ;
				Se();
				L1: ;
				ah = SG();
				if (ah)
				{
					goto L0;
				}
				try
				{
					// Errors are reported through ft; a CodedException is rethrown unchanged and
					// anything else is wrapped.
					K(q, z, ab, ac);
				}
				catch (System.Exception ao)
				{
					ae = ao;
					ft((System.Exception)(object)ae);
					ah = !((object)(System.Exception)(object)ae is CodedException);
					if (!ah)
					{
						throw;
					}
					throw new CodedException((System.Exception)(object)ae);
				}
			}
			finally
			{
				MonitorExitProxy.e<object>(af, 915, 'ϧ');
			}
		}
		public void hl(Ewa q)
		{
			G = q;
		}
		/// <summary>
		/// Picks the hash factory. EZd.ya is used when hyv, or failing that hzm.M, reports u() true
		/// with K() and S() false; otherwise EZd.yW. Both take names such as "SHA1" or "MD5SHA1".
		/// </summary>
		private System.Security.Cryptography.HashAlgorithm g(string q)
		{
			bool z = hyv != null && hyv.u() && !hyv.K() && !hyv.S();
			object ab;
			bool ac = z;
			if (!ac)
			{
				z = hzm.M != null && hzm.M.u() && !hzm.M.K() && !hzm.M.S();
			}
			ac = !z;
			if (!ac)
			{
				ab = EZd.ya(q);
			}
			else
			{
				ab = EZd.yW(q);
			}
			return ab as System.Security.Cryptography.HashAlgorithm;
		}
		/// <summary>
		/// Reports an error without changing state: to the sink through jM and, when G is a
		/// ComponentCore, through YI.
		/// </summary>
		private void T(int q, string z)
		{
			object ab;
			bool ac = hzm.a == null;
			if (!ac)
			{
				hzm.a.jM(new CodedException(q, z));
			}
			ac = G == null;
			if (!ac)
			{
				ab = (object)G as ComponentCore;
				ac = ab as ComponentCore == null;
				if (!ac)
				{
					((ComponentCore)ab).YI(q, z);
				}
			}
		}
		/// <summary>
		/// Central error path. It wraps a plain exception in CodedException and tells the sink and
		/// a ComponentCore handler. Unless the state is 10 (established), it also ends the
		/// handshake through fP, so errors after establishment are only reported.
		/// </summary>
		private void ft(System.Exception q)
		{
			object z, ab;
			bool ac = !((object)q is CodedException);
			if (!ac)
			{
				z = (CodedException)(object)q;
			}
			else
			{
				z = new CodedException(q);
			}
			ac = hzm.a == null;
			if (!ac)
			{
				hzm.a.jM((CodedException)z);
			}
			ac = G == null;
			if (!ac)
			{
				ab = (object)G as ComponentCore;
				ac = ab as ComponentCore == null;
				if (!ac)
				{
					(ab as ComponentCore).YI(((CodedException)z).T(), EYR.T<System.Exception>(q, 369, 'đ'));
				}
			}
			ac = hyw == 10;
			if (!ac)
			{
				fP(z as CodedException);
			}
		}
		private void ff(string q)
		{
			bool z = G == null;
			if (!z)
			{
				G.nU(q);
			}
		}
		/// <summary>
		/// Asks G whether verdict ab may stand. The handler gets a one-element bool array preset to
		/// whether ab is the success code RwX.hwq and may flip it. A failure code is prefixed to
		/// the message as "[code] ". Without G the verdict stands unchanged.
		/// </summary>
		private bool f(byte[] q, RSS z, uint ab, string ac)
		{
			object ae;
			bool af;
			bool ah = G == null;
			if (!ah)
			{
				System.Array al = new bool[1];
				((bool[])(object)al)[0] = ab == RwX.hwq;
				ae = (bool[])(object)al;
				ah = ab == RwX.hwq;
				if (!ah)
				{
					ac = FL.t<string, string, string, string>("[", TextByteUtil.HL((int)ab), "] ", ac, 126, '*');
				}
				G.j(q, z.DG(), z.DP(), ac, ae as bool[]);
				af = (ae as bool[])[0];
			}
			else
			{
				af = ab == RwX.hwq;
			}
			return af;
		}
		/// <summary>
		/// Signals the end of a handshake attempt. An RdL handler gets q, which is null after
		/// success in Su, and q is kept in A; then the sink's sM is called.
		/// </summary>
		private void fP(CodedException q)
		{
			RdS z;
			bool ab = G == null;
			if (!ab)
			{
				ab = !((object)G is RdL);
				if (!ab)
				{
					z = (RdL)(object)G;
					A = q;
					((object)z as RdL).jh(q);
				}
			}
			ab = hzm.a == null;
			if (!ab)
			{
				hzm.a.sM();
			}
		}
		/// <summary>
		/// Gives the sink a turn while a sender waits; the wait loops in ln and K call it
		/// repeatedly.
		/// </summary>
		private void Se()
		{
			bool q = hzm.a == null;
			if (!q)
			{
				hzm.a.sF();
			}
		}
		/// <summary>
		/// Starts collecting a flight; while hzm.L is set, fV appends records there instead of
		/// writing them.
		/// </summary>
		private void ST()
		{
			RwZ z = this;
			object q = new Rvp(16384);
			z.hzm.L = q as Rvp;
		}
		/// <summary>
		/// hzm.L is cleared before the collected bytes go to fV, so they reach the sink in one lp
		/// call instead of being appended to themselves. Callers run this in finally, so a failure
		/// still flushes.
		/// </summary>
		private void SX()
		{
			object q = hzm.L;
			RwZ ab = this;
			object z = null;
			ab.hzm.L = (Rvp)z;
			fV((Rvp)q);
		}
		/// <summary>
		/// Splits application data into records of at most 16384 bytes, waiting before each one for
		/// any handshake that started meanwhile. Example: 40000 bytes go as 16384, 16384 and 7232.
		/// Mode ac 2 also hands a copy of each chunk to the sink's jh; mode 3 calls jh(null).
		/// </summary>
		private void K(byte[] q, int z, int ab, int ac)
		{
			int ae = ab;
			goto L3;
			L0: ;
			int af = MathMinProxy.j(16384, ae, 1021, 911);
			goto L2;
			L1: ;
			Se();
			L2: ;
			System.Array ah;
			bool al = SG();
			if (al)
			{
				goto L1;
			}
			// Content type 23 with hyv.x, the version of the context in force.
			this.i(23, hyv.x, q, z, af);
			al = ac != 2 || hzm.a == null;
			if (!al)
			{
				ah = TextByteUtil.S(q, z, af);
				hzm.a.jh((byte[])(object)ah);
			}
			else
			{
				al = ac != 3 || hzm.a == null;
				if (!al)
				{
					hzm.a.jh(null);
				}
			}
			z += af;
			ae -= af;
			L3: ;
			al = ae > 0;
			if (al)
			{
				goto L0;
			}
		}
		/// <summary>
		/// Sends the whole of ab as one record of content type q.
		/// </summary>
		private void w(byte q, short z, Rvp ab)
		{
			this.i(q, z, ab.J(), 0, ab.se());
		}
		/// <summary>
		/// Builds one record: header from H, 2-byte length, payload. Under TLS 1.3 the header
		/// version becomes 771 or 769 depending on RwM.C(z, 32533).
		/// </summary>
		private void i(byte q, short z, byte[] ab, int ac, int ae)
		{
			object af;
			bool ah = !hzi;
			if (!ah)
			{
				ah = !RwM.C((int)z, 32533);
				if (!ah)
				{
					z = 771;
				}
				else
				{
					z = 769;
				}
			}
			af = H(q, z);
			((Rvp)af).uY(ae);
			(af as Rvp).w(ab, ac, ae);
			// Records are encrypted by fh once hyv.g() reports the write side active; the position
			// is rewound first because fh re-reads from the type byte.
			ah = hyv == null || !hyv.g();
			if (!ah)
			{
				((Rvp)af).u();
				fh((Rvp)af);
			}
			else
			{
				fV(af as Rvp);
			}
		}
		/// <summary>
		/// Sends a finished handshake message. It patches the 3-byte length, appends the message to
		/// hyx so the transcript follows sending order, then wraps it in a handshake record (22)
		/// with the pending version.
		/// </summary>
		private void fW(Rvp q)
		{
			fD(q);
			hyx.uu(q.J());
			w((byte)22, hzm.M.x, q);
		}
		/// <summary>
		/// Writes the body length (total minus the 4-byte header) at offset 1, over the zero fY
		/// left. Example: a 52-byte message gets 48.
		/// </summary>
		private void fD(Rvp q)
		{
			int z = q.se() - 4;
			q.X(1, z);
		}
		/// <summary>
		/// Sends a fatal alert (level 2) with description q, then aborts with message z.
		/// </summary>
		private void N(int q, string z)
		{
			NI(2, q);
			throw new CodedException(z);
		}
		/// <summary>
		/// Encrypts one plaintext record q (type, version, length, body) and sends the result
		/// through fV.
		/// </summary>
		private void fh(Rvp q)
		{
			byte z = q.P();
			byte ab = z;
			short ac = q.L();
			int ae;
			object af;
			int ah;
			object al, am;
			long ao;
			System.Array aq;
			object ar;
			int @as;
			System.Array at;
			int ax;
			object ay, az, ba;
			int bb, bc;
			// Under TLS 1.3 the outer type is always 23 and the real type ab goes inside the
			// encrypted payload. The version becomes 769 when RwM.m(hyv.x, 32534) holds.
			bool bd = !hzi;
			if (!bd)
			{
				bd = !RwM.m((int)hyv.x, 32534);
				if (!bd)
				{
					ac = 769;
				}
				z = 23;
			}
			ae = q.L();
			af = new Rvp();
			ah = hyv.hxq.i.u();
			// AEAD path: builds nonce and additional data, initialises the cipher, then encrypts
			// the body in one call.
			bd = !hyv.hxq.i.fh();
			if (!bd)
			{
				al = new Rvp();
				am = new Rvp();
				ao = hyv.hxq.m();
				bd = !hzi;
				// In TLS 1.3 the nonce is the write IV with the sequence number XORed in by B.
				// Earlier versions use the implicit IV plus the 8-byte sequence number, with
				// additional data of sequence number, type, version and plaintext length.
				if (!bd)
				{
					aq = hyv.hxq.v();
					(al as Rvp).uu(B((byte[])(object)aq, ao));
				}
				else
				{
					(al as Rvp).uu(hyv.hxq.v());
					((Rvp)al).uF(ao);
					(am as Rvp).uF(ao);
					((Rvp)am).uP(z);
					(am as Rvp).uk(ac);
					(am as Rvp).uY(ae);
				}
				hyv.hxq.i.m(((Rvp)al).r(), ((Rvp)am).r(), (byte[])null);
				NW("AEAD encrypt Nonce", (al as Rvp).r());
				NW("AEAD encrypt additional_data", ((Rvp)am).r());
				NW("AEAD encrypt Key", hyv.hxq.i.ft());
				ar = q.uh(ae);
				bd = !hzi;
				// TLS 1.3 inner plaintext: body, then the real type byte, then @as zero bytes of
				// padding, which is zero here.
				if (!bd)
				{
					NW("AEAD plainText", (byte[])ar);
					@as = 0;
					at = new byte[(ar as byte[]).Length + 1 + @as];
					RMO.y((byte[])ar, 0, (object)at as byte[], 0, (ar as byte[]).Length);
					((byte[])(object)at)[((byte[])ar).Length] = ab;
					ax = 0;
					goto L1;
					L0: ;
					((byte[])(object)at)[(ar as byte[]).Length + ax + 1] = 0;
					ax++;
					L1: ;
					bd = ax < @as;
					if (bd)
					{
						goto L0;
					}
					ar = (byte[])(object)at;
					NW("AEAD plainTextWithPadding", (object)at as byte[]);
				}
				ay = hyv.hxq.i.O(ar as byte[]);
				NW("AEAD encrypted data+tag", (byte[])ay);
				// Before TLS 1.3 the 8-byte sequence number precedes the ciphertext as the
				// explicit nonce, and the length field counts it.
				az = H(z, ac);
				bd = !hzi;
				if (!bd)
				{
					((Rvp)az).uY((ay as byte[]).Length);
					((Rvp)az).uu(ay as byte[]);
				}
				else
				{
					(az as Rvp).uY(8 + (ay as byte[]).Length);
					((Rvp)az).uF(ao);
					(az as Rvp).uu(ay as byte[]);
				}
				fV((Rvp)az);
			}
			else
			{
				// Non-AEAD path. For a padded cipher (fD false) with hyv.X() true, a random block
				// of the cipher's block size is sent first as an explicit IV.
				bd = hyv.hxq.i.fD() || !hyv.X();
				if (!bd)
				{
					ba = EZd.yR(ah);
					((Rvp)af).uu(ba as byte[]);
				}
				ar = q.uh(ae);
				((Rvp)af).uu(ar as byte[]);
				ao = hyv.hxq.m();
				// The MAC over the body is appended after it (Q → d).
				Q((byte[])ar, (Rvp)af, ao, z);
				bd = hyv.hxq.i.fD();
				if (!bd)
				{
					// Pads to a block multiple. bc = ah − (length + 1) % ah, reduced to 0 when it
					// equals ah, and bc + 1 bytes of value bc are written. Example: block 16 and
					// 37 bytes so far give 38 % 16 = 6 and bc = 10, so 11 bytes make 48.
					bb = (af as Rvp).se();
					bc = ah - (bb + 1) % ah;
					bd = !(bc == ah);
					if (!bd)
					{
						bc = 0;
					}
					ax = 0;
					goto L3;
					L2: ;
					(af as Rvp).uE(bc);
					ax++;
					L3: ;
					bd = ax < bc;
					if (bd)
					{
						goto L2;
					}
					(af as Rvp).uE(bc);
				}
				ay = hyv.hxq.i.O(((Rvp)af).r());
				az = H(z, ac);
				((Rvp)az).uY((ay as byte[]).Length);
				(az as Rvp).uu(ay as byte[]);
				fV(az as Rvp);
			}
		}
		/// <summary>
		/// Routes an encoded record: into hzm.L while ST has set it, otherwise to the sink's lp;
		/// with neither, it is dropped.
		/// </summary>
		private void fV(Rvp q)
		{
			object z = q.J();
			int ab = q.se();
			bool ac = !(hzm.L == null);
			if (!ac)
			{
				ac = hzm.a == null;
				if (!ac)
				{
					hzm.a.lp((byte[])z, 0, ab, 1, ab);
				}
			}
			else
			{
				hzm.L.w(z as byte[], 0, ab);
			}
		}
		/// <summary>
		/// Record prefix of content type and version; callers add the 2-byte length.
		/// </summary>
		private Rvp H(byte q, short z)
		{
			object ab = new Rvp();
			(ab as Rvp).uP(q);
			(ab as Rvp).uk(z);
			object ac = ab as Rvp;
			return (Rvp)ac;
		}
		/// <summary>
		/// Handshake prefix of type q and a 3-byte zero length that fD patches later.
		/// </summary>
		private Rvp fY(byte q)
		{
			object z = new Rvp();
			((Rvp)z).uP(q);
			((Rvp)z).ux(0);
			object ab = z as Rvp;
			return (Rvp)ab;
		}
		/// <summary>
		/// Reads a length-prefixed list of fixed-size integers: a z-byte length, then ab-byte items
		/// added to ac until the length is used. It returns the bytes consumed including the
		/// prefix. Example: 00 04 00 17 00 18 with 2, 2 adds 23 and 24 and returns 6. Sizes outside
		/// 1–4 throw.
		/// </summary>
		private static int E(Rvp q, int z, int ab, ObjectVector ac)
		{
			int ae = 0;
			int af = 0;
			int ah, al;
			int am = z;
			switch (am)
			{
				case 1:
				af = q.P();
				break;
				case 2:
				af = q.L();
				break;
				case 3:
				af = q.K();
				break;
				case 4:
				af = q.m();
				break;
				default:
				throw new CodedException(ConcatProxy.K<object, object>("Invalid sizeBytes=", (object)z, '°', 'Ï'));
			}
			goto L1;
			L0: ;
			am = ab;
			switch (am)
			{
				case 1:
				ah = q.P();
				ListAddProxy.R<object, System.Collections.ArrayList>(ac, (object)ah, 145, 242);
				ae += ab;
				break;
				case 2:
				ah = q.L();
				ListAddProxy.R<object, System.Collections.ArrayList>(ac, (object)ah, 368, 275);
				ae += ab;
				break;
				case 3:
				ah = q.K();
				ListAddProxy.R<object, System.Collections.ArrayList>(ac, (object)ah, 228, 135);
				ae += ab;
				break;
				case 4:
				ah = q.m();
				ListAddProxy.R<object, System.Collections.ArrayList>(ac, (object)ah, 829, 862);
				ae += ab;
				break;
				default:
				ae += ab;
				throw new CodedException(ConcatProxy.K<object, object>("Invalid intSize=", (object)ab, 'Ɓ', 'Ǿ'));
			}
			L1: ;
			bool ao = ae < af;
			if (ao)
			{
				goto L0;
			}
			al = ae + z;
			return al;
		}
		/// <summary>
		/// Reads a vector of typed, length-prefixed items, the layout of extension blocks. It takes
		/// a z-byte total, then per item an ab-byte type into ae (none when ab is 0) and an ac-byte
		/// length with its bytes into af. It returns the bytes consumed. Example with 2, 2, 2: 00
		/// 06 00 2B 00 02 03 04 gives type 43, item 03 04, and returns 8.
		/// </summary>
		private static int f(Rvp q, int z, int ab, int ac, ObjectVector ae, ObjectVector af)
		{
			int ah = 0;
			int al = 0;
			int am, ao;
			System.Array aq;
			int ar;
			int @as = z;
			switch (@as)
			{
				case 1:
				al = q.P();
				break;
				case 2:
				al = q.L();
				break;
				case 3:
				al = q.K();
				break;
				case 4:
				al = q.m();
				break;
				default:
				throw new CodedException(ConcatProxy.K<object, object>("Invalid sizeBytes=", (object)z, 'ǳ', 'ƌ'));
			}
			ah += z;
			goto L1;
			L0: ;
			am = 0;
			@as = ab;
			switch (@as)
			{
				case 0:
				break;
				case 1:
				am = q.P();
				ListAddProxy.R<object, System.Collections.ArrayList>(ae, (object)am, 245, 150);
				break;
				case 2:
				am = q.L();
				ListAddProxy.R<object, System.Collections.ArrayList>(ae, (object)am, 954, 985);
				break;
				case 3:
				am = q.K();
				ListAddProxy.R<object, System.Collections.ArrayList>(ae, (object)am, 549, 582);
				break;
				case 4:
				am = q.m();
				ListAddProxy.R<object, System.Collections.ArrayList>(ae, (object)am, 378, 281);
				break;
				default:
				throw new CodedException(ConcatProxy.K<object, object>("Invalid typeSize=", (object)ab, 'ϴ', '\u038B'));
			}
			ah += ab;
			ao = 0;
			@as = ac;
			switch (@as)
			{
				case 1:
				ao = q.P();
				break;
				case 2:
				ao = q.L();
				break;
				case 3:
				ao = q.K();
				break;
				case 4:
				ao = q.m();
				break;
				default:
				throw new CodedException(ConcatProxy.K<object, object>("Invalid itemLenSize=", (object)ac, 'ʿ', 'ˀ'));
			}
			ah += ac;
			aq = q.uh(ao);
			ah += ao;
			af.Add((object)(byte[])(object)aq);
			L1: ;
			// Continues until the consumed count reaches the declared length plus the z prefix
			// bytes.
			bool at = ah < al + z;
			if (at)
			{
				goto L0;
			}
			ar = ah;
			return ar;
		}
		/// <summary>
		/// Client parsing of TLS 1.3 EncryptedExtensions. Types 0, 10 and 16 are read. Every other
		/// type, including 1, 14, 15, 19 and 42, draws alert 47 through N. Success moves the state
		/// to 31, where Certificate or CertificateRequest may follow.
		/// </summary>
		private int fo(Rvp q)
		{
			object z = new ObjectVector();
			System.Collections.ArrayList ab = new ObjectVector();
			int ac = f(q, 2, 2, 2, (ObjectVector)z, (object)ab as ObjectVector);
			int ae = 0;
			goto L9;
			L0: ;
			int af = (int)(z as ObjectVector).r(ae);
			object ah, al;
			int am, ao, aq;
			System.Array ar;
			object @as;
			System.Collections.ArrayList at;
			int ax, ay;
			int az = af;
			if (az <= 16)
			{
				switch (az)
				{
					case 0:
					goto L1;
					case 1:
					goto L2;
					case 10:
					goto L3;
					case 11:
					goto L7;
					case 12:
					goto L7;
					case 13:
					goto L7;
					case 14:
					goto L4;
					case 15:
					goto L5;
					case 16:
					goto L6;
				}
				goto L7;
			}
			switch (az)
			{
				case 19:
				N(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
				goto L8;
				case 42:
				N(47, "Unsupported extension: EXT_EARLY_DATA");
				goto L8;
				default:
				goto L7;
			}
			// Type 0 with content is read (list length, entry type, 2-byte name) and discarded;
			// empty content is accepted.
			L1: ;
			ah = (byte[])((object)ab as ObjectVector).r(ae);
			bool ba = ((byte[])ah).Length <= 0;
			if (!ba)
			{
				al = new Rvp((byte[])ah);
				am = (al as Rvp).L();
				ao = ((Rvp)al).P();
				aq = (al as Rvp).L();
				ar = (al as Rvp).uh(aq);
			}
			goto L8;
			L2: ;
			N(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
			goto L8;
			L3: ;
			ah = (byte[])((ObjectVector)(object)ab).r(ae);
			@as = new Rvp((byte[])ah);
			at = new ObjectVector();
			ax = E((Rvp)@as, 2, 2, (object)at as ObjectVector);
			// The supported groups list must use exactly the extension's bytes, or alert 50
			// follows.
			ba = ax == ((byte[])ah).Length;
			if (!ba)
			{
				N(50, "Invalid EXT_SUPPORTED_GROUPS size.");
			}
			goto L8;
			L4: ;
			N(47, "Unsupported extension: EXT_USE_SRTP");
			goto L8;
			L5: ;
			N(47, "Unsupported extension: EXT_HEARTBEAT");
			goto L8;
			L6: ;
			// Skips the 2-byte list length and takes one 1-byte-length entry as the text stored in
			// hzf.
			@as = new Rvp((byte[])((ObjectVector)(object)ab).r(ae));
			((Rvp)@as).L();
			hzf = Asn1Codec.PemEncodingHelper.DecodeAsciiText(((Rvp)@as).uh(((Rvp)@as).P()));
			goto L8;
			L7: ;
			N(47, ConcatProxy.K<object, object>("Unsupported extension: ", (object)af, 'ŝ', 'Ģ'));
			L8: ;
			ae++;
			L9: ;
			ba = ae < (z as ObjectVector).v();
			if (ba)
			{
				goto L0;
			}
			hyw = 31;
			ay = ac;
			return ay;
		}
		/// <summary>
		/// Measures a NEW_SESSION_TICKET body. It reads two 4-byte fields, a 1-byte-length field
		/// when RwM.C(hzm.M.x, 32532) holds, a 2-byte-length ticket and an extension block. Nothing
		/// is kept; the count lets fj check the declared length.
		/// </summary>
		private int fb(Rvp q)
		{
			int z = 0;
			int ab = q.m();
			z += 4;
			int ac = q.m();
			z += 4;
			int ae;
			System.Array af;
			int ah;
			object al, am;
			System.Collections.ArrayList ao;
			int aq;
			bool ar = !RwM.C((int)hzm.M.x, 32532);
			if (!ar)
			{
				ae = q.P();
				z++;
				af = q.uh(ae);
				z += ae;
			}
			ah = q.L();
			z += 2;
			al = q.uh(ah);
			z += (al as byte[]).Length;
			am = new ObjectVector();
			ao = new ObjectVector();
			z += f(q, 2, 2, 2, am as ObjectVector, (object)ao as ObjectVector);
			aq = z;
			return aq;
		}
		/// <summary>
		/// Handles one complete record. In state 20 the whole record is passed to the sink as
		/// application data. Otherwise it decrypts when the read side is active, joins any stored
		/// fragment, and dispatches on content type.
		/// </summary>
		private void fE(Rvp q)
		{
			object z = q;
			byte ab;
			int ac, ae;
			object af;
			bool ah = !(hyw == 20);
			if (!ah)
			{
				Q(((Rvp)z).J(), 0, ((Rvp)z).se());
			}
			else
			{
				ab = ((Rvp)z).E(0);
				// hyv.w() tells whether reading is encrypted yet; under TLS 1.3 only type 23
				// records are decrypted and other types arrive in clear.
				ah = hyv == null || !hyv.w();
				if (!ah)
				{
					ah = hzi && !(ab == 23);
					if (!ah)
					{
						z = fr(z as Rvp);
					}
				}
				// Default version for the joined-fragment case, which has no header of its own.
				ac = hyv != null ? hyv.x : hzm.M != null ? hzm.M.x : DT();
				ae = 0;
				// The stored fragment plus this record's body (past the 5-byte header) is parsed
				// as one handshake stream of type 22, and the fragment is consumed.
				ah = hzd == null;
				if (!ah)
				{
					af = RwX.y(hzd, (z as Rvp).S(5));
					z = new Rvp(af as byte[]);
					ab = 22;
					ae = ((byte[])af).Length;
					hzd = null;
				}
				else
				{
					ab = (z as Rvp).P();
					ac = ((Rvp)z).L();
					ae = (z as Rvp).L();
				}
				byte al = ab;
				switch (al)
				{
					case 22:
					K((Rvp)z, ae);
					break;
					case 21:
					fI(z as Rvp);
					break;
					case 20:
					SN();
					break;
					case 23:
					S((Rvp)z, ae);
					break;
					// Any other type is legal only for a server still awaiting its first hello
					// (state 2), where it is read as an SSL2-format ClientHello.
					default:
					ah = !(hyw == 2);
					if (!ah)
					{
						fx(q);
					}
					else
					{
						throw new CodedException(278, "SSL data packet with unknown Content Type");
					}
					break;
				}
			}
		}
		/// <summary>
		/// Parses an SSL2-format record: a 2-byte length with the top bit masked off, then a
		/// message type that must be 1. The transcript restarts with the bytes after the length,
		/// and fc parses the hello.
		/// </summary>
		private void fx(Rvp q)
		{
			q.u();
			int z = q.L() & 32767;
			byte ab = q.P();
			byte ac = ab;
			if (ac != 1)
			{
			}
			else
			{
				hyx = new Rvp();
				w(ab, q, 2, z);
				fc(q);
				goto L0;
			}
			throw new CodedException(278, "SSL 2.0 not supported");
			L0: ;
		}
		private void w(byte q, Rvp z, int ab, int ac)
		{
			bool ae = !(q == 0);
			if (!ae)
			{
			}
			else
			{
				hyx.w(z.J(), ab, ac);
			}
		}
		/// <summary>
		/// TLS 1.3 per-record nonce: copies the IV and XORs the big-endian 64-bit sequence z into
		/// its last 8 bytes. Example: an IV ending 00 00 with z = 0x0102 ends in 01 02.
		/// </summary>
		internal byte[] B(byte[] q, long z)
		{
			System.Array ab = TextByteUtil.J(q);
			int ac = 0;
			goto L1;
			L0: ;
			((object)ab as byte[])[((object)ab as byte[]).Length - ac - 1] ^= (byte)(z >> ac * 8 & 255L);
			ac++;
			L1: ;
			object ae;
			bool af = ac < 8;
			if (af)
			{
				goto L0;
			}
			ae = (byte[])(object)ab;
			return ae as byte[];
		}
		/// <summary>
		/// Decrypts and authenticates one received record and returns a plaintext record (type,
		/// version, length, body) rewound for reading. Any failure sends a fatal alert and throws
		/// CodedException 286.
		/// </summary>
		private Rvp fr(Rvp q)
		{
			object z = new Rvp();
			byte ab = q.P();
			short ac = q.L();
			int ae = q.L();
			object af, ah;
			System.Array al, am, ao;
			long aq;
			System.Array ar;
			int @as;
			System.Array at;
			int ax, ay;
			byte az;
			object ba;
			int bb, bc, bd, be, bf;
			System.Array bg;
			object bh;
			bool bi = !hyv.hxp.i.fh();
			if (!bi)
			{
				af = new Rvp();
				ah = new Rvp();
				al = ComponentCore.gfr;
				am = ComponentCore.gfr;
				bi = !hzi;
				if (!bi)
				{
					// TLS 1.3: the record must be longer than the tag length fP(). The nonce comes
					// from B, the ciphertext is all but the last fP() bytes, the tag is the rest,
					// and the additional data stays empty.
					bi = ae > hyv.hxp.i.fP();
					if (!bi)
					{
						NI(2, 50);
						throw new CodedException(286, "AEAD encrypted packet is too short.");
					}
					ao = hyv.hxp.v();
					aq = hyv.hxp.m();
					((Rvp)af).uu(B((byte[])(object)ao, aq));
					al = q.uh(q.T() - hyv.hxp.i.fP());
					am = q.uh(hyv.hxp.i.fP());
				}
				else
				{
					// Earlier versions need 8 explicit nonce bytes plus the tag. The nonce is the
					// implicit IV ff() plus those 8 bytes. The additional data is sequence number,
					// type, version and plaintext length @as = record length − 8 − tag.
					bi = ae >= 8 + hyv.hxp.i.fP();
					if (!bi)
					{
						NI(2, 50);
						throw new CodedException(286, "AEAD encrypted packet is too short.");
					}
					aq = hyv.hxp.m();
					ar = q.uh(8);
					@as = ae - 8 - hyv.hxp.i.fP();
					(af as Rvp).uu(hyv.hxp.i.ff());
					((Rvp)af).uu((byte[])(object)ar);
					(ah as Rvp).uF(aq);
					(ah as Rvp).uP(ab);
					((Rvp)ah).uk(ac);
					(ah as Rvp).uY(@as);
					al = q.uh(@as);
					am = q.uh(hyv.hxp.i.fP());
				}
				try
				{
					hyv.hxp.i.m((af as Rvp).r(), (ah as Rvp).r(), (object)am as byte[]);
					NW("AEAD decrypt Nonce", ((Rvp)af).r());
					NW("AEAD decrypt additional_data", ((Rvp)ah).r());
					NW("AEAD decrypt tag", (byte[])(object)am);
					NW("AEAD encrypt Key", hyv.hxp.i.ft());
					NW("AEAD encrypted data", (byte[])(object)al);
					at = hyv.hxp.i.K((object)al as byte[]);
					bi = !hzi;
					// Strips TLS 1.3 inner padding: zero bytes are counted from the end, the first
					// non-zero byte is the real type and the bytes before it are the body.
					// Example: 68 69 17 00 00 gives type 0x17 and body 68 69.
					if (!bi)
					{
						ax = 0;
						ay = ((byte[])(object)at).Length - 1;
						goto L1;
						L0: ;
						bi = ((object)at as byte[])[ay] == 0;
						if (!bi)
						{
							goto L2;
						}
						ax++;
						ay--;
						L1: ;
						bi = ay >= 0;
						if (bi)
						{
							goto L0;
						}
						L2: ;
						az = ((byte[])(object)at)[((object)at as byte[]).Length - ax - 1];
						Pa(ConcatProxy.K<object, object>("Data realContentType:", (object)az, 'Ɖ', 'Ƕ'));
						at = TextByteUtil.S((byte[])(object)at, 0, ((byte[])(object)at).Length - ax - 1);
						((Rvp)z).uP(az);
					}
					else
					{
						((Rvp)z).uP(ab);
					}
					((Rvp)z).uk(ac);
					NW("AEAD decrypt plaintext", (byte[])(object)at);
					((Rvp)z).uY(((object)at as byte[]).Length);
					(z as Rvp).uu((byte[])(object)at);
				}
				catch (System.Exception bj)
				{
					ba = bj;
					Pa(RvB.J<string, string, string>("AEAD decrypt failed. (", CodedException.P(ba as System.Exception), ")", '͑', 871));
					NI(2, 20);
					throw new CodedException(286, "AEAD decrypt failed.");
				}
			}
			else
			{
				((Rvp)z).uP(ab);
				(z as Rvp).uk(ac);
				// Non-AEAD path: decrypts the whole body, then locates data, MAC and padding.
				al = q.uh(ae);
				at = hyv.hxp.i.K((byte[])(object)al);
				bb = ((object)at as byte[]).Length;
				bc = 0;
				bd = 0;
				bi = hyv.hxp.i.fD();
				if (!bi)
				{
					// For a padded cipher the last byte is the padding length bc and must be below
					// the plaintext length. With an explicit IV (hyv.X()) the first block is
					// skipped as bd.
					bc = ((object)at as byte[])[bb - 1];
					bi = bc >= 0 && bc < bb;
					if (!bi)
					{
						NI(2, 20);
						throw new CodedException(286, "Invalid padding found in encrypted packet");
					}
					bi = !hyv.X();
					if (!bi)
					{
						bd += hyv.hxp.i.u();
					}
				}
				// bf marks where data ends and the MAC starts. Example: 48 bytes, a 16-byte IV, a
				// 20-byte MAC and bc = 3 give bf = 48 − 20 − 4 = 24, so data is 16..24, MAC 24..44
				// and padding 44..48.
				be = hyv.hxp.i.E();
				bf = bb - be - (hyv.hxp.i.fD() ? 0 : bc + 1);
				aq = hyv.hxp.m();
				bg = this.d(hyv.hxp, (object)at as byte[], bd, bf - bd, aq, ab);
				bi = hyv.hxp.i.fD();
				if (!bi)
				{
					// Every padding byte must equal bc, but this is only checked when hyv.u() is
					// true.
					bi = !hyv.u();
					if (!bi)
					{
						ay = bb - 2;
						goto L4;
						L3: ;
						bi = ((object)at as byte[])[ay] == (byte)bc;
						if (!bi)
						{
							NI(2, 20);
							throw new CodedException(286, "Invalid padding found in encrypted packet");
						}
						ay--;
						L4: ;
						bi = ay > bb - 1 - bc;
						if (bi)
						{
							goto L3;
						}
					}
				}
				// Compares the received MAC with the one recomputed over the data and aborts at
				// the first differing byte.
				ay = 0;
				goto L6;
				L5: ;
				bi = ((byte[])(object)at)[bf + ay] == ((object)bg as byte[])[ay];
				if (!bi)
				{
					NI(2, 20);
					throw new CodedException(286, "Invalid MAC found in encrypted packet");
				}
				ay++;
				L6: ;
				bi = ay < be;
				if (bi)
				{
					goto L5;
				}
				((Rvp)z).uY(bf - bd);
				((Rvp)z).w((object)at as byte[], bd, bf - bd);
			}
			((Rvp)z).u();
			bh = (Rvp)z;
			return bh as Rvp;
		}
		/// <summary>
		/// Keeps the unparsed tail from offset z as hzm.t for the next cs call, or clears it when
		/// nothing is left.
		/// </summary>
		private void O(Rvp q, int z)
		{
			int ab = q.se() - z;
			bool ac = !(ab == 0);
			if (!ac)
			{
				RwZ ah = this;
				object ae = null;
				ah.hzm.t = ae as byte[];
			}
			else
			{
				RwZ al = this;
				object af = q.S(z);
				al.hzm.t = (byte[])af;
			}
		}
		/// <summary>
		/// Cuts the next complete record from q at offset z, or saves the tail and returns null
		/// when it is incomplete. When RwX.y accepts the first byte, a 5-byte header with the
		/// 16-bit length at offset 3 is used; example 16 03 03 00 30 needs 53 bytes. Otherwise a
		/// server reads an SSL2 header whose masked length excludes its own 2 bytes, and a client
		/// throws.
		/// </summary>
		private Rvp E(Rvp q, int z)
		{
			int ab = q.se() - z;
			byte ac;
			int ae, af;
			object ah;
			bool al = ab >= 5;
			if (!al)
			{
				this.O(q, z);
				ah = null;
			}
			else
			{
				ac = q.E(z);
				al = !RwX.y(ac);
				if (!al)
				{
					ae = q.P(z + 3);
					al = ab >= ae + 5;
					if (!al)
					{
						this.O(q, z);
						ah = null;
					}
					else
					{
						af = ae + 5;
						ah = new Rvp(q.J(), z, af);
					}
				}
				else
				{
					al = !hzm.j;
					if (!al)
					{
						throw new CodedException(276, "Unrecognized SSL packet data received.");
					}
					ae = q.P(0) & 32767;
					al = ab >= ae + 2;
					if (!al)
					{
						this.O(q, z);
						ah = null;
					}
					else
					{
						ah = new Rvp(q.J(), z, ae + 2);
					}
				}
			}
			return ah as Rvp;
		}
		/// <summary>
		/// Walks the buffer record by record from offset 0, passing each to fE, until E reports an
		/// incomplete tail or yields nothing.
		/// </summary>
		private void fl(Rvp q)
		{
			int z = 0;
			bool ab = true;
			goto L1;
			L0: ;
			object ac = this.E(q, z);
			bool ae = !(ac is Rvp) || ((Rvp)ac).se() == 0;
			if (!ae)
			{
				z += ((Rvp)ac).se();
				fE(ac as Rvp);
			}
			else
			{
				ab = false;
			}
			L1: ;
			ae = ab;
			if (ae)
			{
				goto L0;
			}
		}
		/// <summary>
		/// Delivers decrypted application data to the sink. Data refused earlier (hzm.s) is offered
		/// first; if it still cannot all go, the new body is queued behind it to keep order.
		/// Otherwise the new body is offered and any refused tail becomes hzm.s. Without a sink
		/// nothing is kept.
		/// </summary>
		private void S(Rvp q, int z)
		{
			int ab, ac;
			System.Array ae;
			object af;
			bool ah = hzm.a == null;
			if (!ah)
			{
				ab = 0;
				ac = q.g();
				ae = q.J();
				ah = hzm.s == null;
				if (!ah)
				{
					ab = Q(hzm.s, 0, hzm.s.Length);
					ah = ab >= hzm.s.Length;
					if (!ah)
					{
						af = new Rvp(hzm.s.Length - ab + z);
						(af as Rvp).w(hzm.s, ab, hzm.s.Length - ab);
						(af as Rvp).w((byte[])(object)ae, ac, z);
						RwZ aq = this;
						System.Array al = ((Rvp)af).J();
						aq.hzm.s = (byte[])(object)al;
						goto L0;
					}
				}
				ab = Q((byte[])(object)ae, ac, z);
				ah = ab >= z;
				if (!ah)
				{
					RwZ ar = this;
					System.Array am = TextByteUtil.S((object)ae as byte[], ac + ab, z - ab);
					ar.hzm.s = (object)am as byte[];
				}
				else
				{
					RwZ @as = this;
					object ao = null;
					@as.hzm.s = (byte[])ao;
				}
			}
			L0: ;
		}
		/// <summary>
		/// Returns how many bytes the sink's co took; without a sink everything counts as taken.
		/// </summary>
		private int Q(byte[] q, int z, int ab)
		{
			int ac;
			bool ae = hzm.a == null;
			if (!ae)
			{
				ac = hzm.a.co(q, z, ab);
			}
			else
			{
				ac = ab;
			}
			return ac;
		}
		/// <summary>
		/// Offers pending undelivered data once more; fI calls it when the peer closes.
		/// </summary>
		private void Sy()
		{
			bool q = hzm.a == null || hzm.s == null;
			if (!q)
			{
				Q(hzm.s, 0, hzm.s.Length);
			}
		}
		/// <summary>
		/// Appends a received alert body to the transcript hyx as a type 21 entry.
		/// </summary>
		private void fa(Rvp q)
		{
			w((byte)21, q, 0, q.se());
		}
		/// <summary>
		/// Handles an alert with level z and description ab. Description 0 flushes pending data,
		/// answers 1/0 unless already closed, and enters state 20. Otherwise level 2 ends the
		/// connection through ft with code 286, and other levels are only logged. Under TLS 1.3,
		/// description 1 is also added to the transcript.
		/// </summary>
		private void fI(Rvp q)
		{
			byte z = q.P();
			byte ab = q.P();
			System.Collections.IEnumerable ac = RwX.P((int)ab, hzi);
			System.Exception ae;
			bool af = !hzi || !(ab == 1);
			if (!af)
			{
				fa(q);
			}
			af = !(ab == 0);
			if (!af)
			{
				Sy();
				ff("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				af = hyw == 20;
				if (!af)
				{
					try
					{
						NI(1, 0);
					}
					catch (CodedException al)
					{
						ae = al;
					}
				}
				hyw = 20;
			}
			else
			{
				af = !(z == 2);
				if (!af)
				{
					ft(new CodedException(286, TwoPartConcatProxy.B<string, string>("Received fatal alert: ", (string)(object)ac, 'Â', 210)));
				}
				else
				{
					ff(TwoPartConcatProxy.B<string, string>("Warning Alert: ", (string)(object)ac, 'J', 90));
				}
			}
		}
		/// <summary>
		/// ChangeCipherSpec received: the pending read context becomes current with a fresh
		/// sequence counter, and the rest of the pending context is then copied into hyv.
		/// </summary>
		private void SN()
		{
			hyv.hxp = hzm.M.hxp;
			hyv.hxp.S();
			ff("ChangeCipherSpec message received. Switching read context");
			hyv.u(hzm.M);
			hyv.r();
		}
		/// <summary>
		/// Splits a record body of z bytes into handshake messages, using the 3-byte length after
		/// each type byte plus the 4-byte header. A message filling the rest is parsed in place,
		/// one that fits is copied out, and one running past the end is saved in hzd. Example: z =
		/// 100 with a first length of 40 parses 44 bytes and leaves 56.
		/// </summary>
		private void K(Rvp q, int z)
		{
			goto L1;
			L0: ;
			int ab = q.g();
			int ac = q.Q(ab + 1);
			int ae = ac + 4;
			object af;
			bool ah = !(ae == z);
			if (!ah)
			{
				fj(q);
				hzd = null;
				z -= ae;
			}
			else
			{
				ah = ae >= z;
				if (!ah)
				{
					af = new Rvp(q.uh(ae));
					fj((Rvp)af);
					hzd = null;
					z -= ae;
				}
				else
				{
					hzd = q.S(ab);
					z = 0;
				}
			}
			L1: ;
			ah = z > 0;
			if (ah)
			{
				goto L0;
			}
		}
		/// <summary>
		/// Dispatches one handshake message by type. Most messages are added to the transcript (w)
		/// before parsing. CertificateVerify (15) and Finished (20) are verified first and added
		/// afterwards, because their checks hash the transcript without themselves.
		/// NEW_SESSION_TICKET (4) never enters it.
		/// </summary>
		private void fj(Rvp q)
		{
			int z = q.g();
			byte ab = q.P();
			int ac = q.K();
			int ae = ac + 4;
			int af;
			byte ah = ab;
			bool al;
			switch (ah)
			{
				case 4:
				NW("NEW_SESSION_TICKET", q.T(z, ae));
				af = fb(q);
				al = af == ac;
				if (!al)
				{
					N(50, "Invalid NEW_SESSION_TICKET length.");
				}
				break;
				case 8:
				NW("EncryptedExtensions", q.T(z, ae));
				w(ab, q, z, ae);
				af = fo(q);
				al = af == ac;
				if (!al)
				{
					N(50, "Invalid Encrypted Extensions length.");
				}
				break;
				case 1:
				// A ClientHello restarts the transcript, except the second one after a TLS 1.3
				// retry, whose transcript must continue.
				al = !hzi || hzm.M == null || !hzm.M.hxt;
				if (!al)
				{
				}
				else
				{
					hyx = new Rvp();
				}
				w(ab, q, z, ae);
				NW("ClientHello", q.T(z, ae));
				v(q, ac);
				break;
				case 2:
				NW("ServerHello", q.T(z, ae));
				w(ab, q, z, ae);
				NT(q, ac);
				break;
				case 11:
				NW("CERTIFICATE", q.T(z, ae));
				w(ab, q, z, ae);
				Np(q, ac);
				break;
				case 12:
				w(ab, q, z, ae);
				Nd(q, ac);
				break;
				case 13:
				w(ab, q, z, ae);
				al = !hzi;
				if (!al)
				{
					NF(q, ac);
				}
				else
				{
					NB(q, ac);
				}
				break;
				case 15:
				NW("CERTIFICATE_VERIFY", q.T(z, ae));
				Nc(q, ac);
				w(ab, q, z, ae);
				break;
				case 14:
				w(ab, q, z, ae);
				fs(ac);
				break;
				case 16:
				w(ab, q, z, ae);
				Nj(q, ac);
				// ClientKeyExchange completes the pre-master secret, so the key block is derived
				// right after it.
				PD(hzm.M);
				break;
				case 20:
				NW("FINISHED", q.T(z, ae));
				NS(q, ac);
				w(ab, q, z, ae);
				// TLS 1.3 Finished. A client derives application secrets, sends Certificate and
				// CertificateVerify if requested, then its own Finished. Both roles then install
				// the application keys through Pt.
				al = !hzi;
				if (!al)
				{
					al = !hzm.M.h;
					if (!al)
					{
						fK(false);
						al = !hzm.M.b;
						if (!al)
						{
							DS();
							Do();
						}
						fz(hzm.M);
					}
					Pt(hzm.M);
				}
				else
				{
					// Before TLS 1.3 the side that has not yet sent Finished answers now: a
					// resuming client (hyz) or a server in a full handshake. Either way Su
					// completes the handshake.
					al = (!hzm.j || !hyz) && (hzm.j || hyz);
					if (!al)
					{
						Sz();
						fz(hzm.M);
					}
				}
				this.Su();
				break;
				case 0:
				r(q, ac);
				break;
				case 6:
				NW("Tls_1_3_HELLO_RETRY_REQUEST", q.T(z, ae));
				w(ab, q, z, ae);
				X(q, ac);
				break;
				default:
				ff(ConcatProxy.K<object, object>("Unexpected Handshake message: ", (object)ab, 'ω', 'ζ'));
				break;
			}
		}
		/// <summary>
		/// Derives TLS 1.3 application secrets from hyv.hxl and h4, the hash of the whole
		/// transcript. It produces client and server traffic secrets, an export secret, and key and
		/// IV for each side. x == 32530 selects the alternative labels and RwX.pQ in place of
		/// RwX.pp; q goes to hyv.f to choose the cipher object.
		/// </summary>
		private void fK(bool q)
		{
			object z = DR();
			NW("data for h4, hsMessages", z as byte[]);
			System.Array ab = hyv.w((byte[])z);
			NW("h4", (byte[])(object)ab);
			bool ac = hyv.x == 32530;
			object ae = hyv.f(q);
			System.Array af = RwO.L((ae as RwO).fx(), hyv.hxl, ac ? RwX.hwz : RwX.hxh, (object)ab as byte[], ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ClientTrafficSecret", (object)af as byte[]);
			System.Array ah = RwO.L((ae as RwO).fx(), hyv.hxl, ac ? RwX.hxa : RwX.hxi, (object)ab as byte[], ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ServerTrafficSecret", (byte[])(object)ah);
			hyv.P = RwO.L(((RwO)ae).fx(), hyv.hxl, RwX.hxb, (object)ab as byte[], ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ExportSecret", hyv.P);
			hyv.n = RwO.y((ae as RwO).fx(), (byte[])(object)af, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key"), ComponentCore.gfr, (ae as RwO).a(), ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ClientTrafficKey", hyv.n);
			hyv.U = RwO.y((ae as RwO).fx(), (byte[])(object)af, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("iv"), ComponentCore.gfr, ((RwO)ae).u(), ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ClientTrafficIV", hyv.U);
			hyv.q = RwO.y((ae as RwO).fx(), (object)ah as byte[], Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key"), ComponentCore.gfr, (ae as RwO).a(), ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ServerTrafficKey", hyv.q);
			hyv.t = RwO.y(((RwO)ae).fx(), (object)ah as byte[], Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("iv"), ComponentCore.gfr, ((RwO)ae).u(), ac ? RwX.pQ : RwX.pp);
			NW("context.Tls13_ServerTrafficIV", hyv.t);
		}
		/// <summary>
		/// HelloRequest is ignored during a handshake. Once established it is refused with alert
		/// 1/100 when renegotiation is off, and otherwise answered with a new ClientHello.
		/// </summary>
		private void r(Rvp q, int z)
		{
			ff("HelloRequest message received; server wants to renegotiate connection");
			bool ab = hyw == 10;
			if (!ab)
			{
			}
			else
			{
				ab = Sq();
				if (!ab)
				{
					ff("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					NI(1, 100);
				}
				else
				{
					Sb();
				}
			}
		}
		/// <summary>
		/// Client side of a TLS 1.3 HelloRetryRequest sent as type 6; a second one aborts. The
		/// group is read from extension 51 or 40, must be one of the hyq groups, and is stored in
		/// hxu so the ClientHello from Sb offers a key share only for it.
		/// </summary>
		private void X(Rvp q, int z)
		{
			int ab, ac;
			object ae, af;
			int ah, al, am;
			System.Array ao;
			bool aq;
			object ar;
			System.ICloneable @as;
			int at;
			bool ax = !hzm.M.hxt;
			if (!ax)
			{
				N(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			hzm.M.hxt = true;
			ab = q.L();
			ac = 2;
			ae = new ObjectVector();
			af = new ObjectVector();
			ac += f(q, 2, 2, 2, (ObjectVector)ae, af as ObjectVector);
			ax = ac == z;
			if (!ax)
			{
				N(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			ah = 0;
			al = 0;
			goto L1;
			L0: ;
			am = (int)(ae as ObjectVector).r(al);
			// The first key share extension wins; its first two bytes give the group id
			// big-endian, so 00 17 is 23.
			ax = am != 51 && !(am == 40);
			if (!ax)
			{
				ao = (byte[])(af as ObjectVector).r(al);
				ah = ((byte[])(object)ao)[0] & 255;
				ah <<= 8;
				ah |= ((object)ao as byte[])[1] & 255;
				goto L2;
			}
			al++;
			L1: ;
			ax = al < ((ObjectVector)ae).v();
			if (ax)
			{
				goto L0;
			}
			L2: ;
			ax = !(ah == 0);
			if (!ax)
			{
				N(50, "Cannot find group id in HELLO_RETRY_REQUEST");
			}
			aq = false;
			ar = TextByteUtil.g("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
			al = 0;
			goto L4;
			L3: ;
			@as = ((string[])ar)[al];
			at = RwX.yx((string)(object)@as);
			ax = !(at == ah);
			if (!ax)
			{
				aq = true;
				goto L5;
			}
			al++;
			L4: ;
			ax = al < ((string[])ar).Length;
			if (ax)
			{
				goto L3;
			}
			L5: ;
			ax = aq;
			if (!ax)
			{
				N(50, ConcatProxy.K<object, object>("Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: ", (object)ah, 'ʍ', '˲'));
			}
			hzm.M.hxu = ah;
			Sb();
		}
		/// <summary>
		/// Server handling of a ClientHello. It checks state and renegotiation, settles version,
		/// session and suite, and collects groups, key shares and signature schemes from the
		/// extensions. It then either sends a HelloRetryRequest or prepares key agreement and sends
		/// the server flight through fn.
		/// </summary>
		private void v(Rvp q, int z)
		{
			ff("ClientHello message received");
			short ab;
			object ac, ae;
			int af;
			System.Array ah;
			int al;
			System.Array am;
			int ao;
			System.Collections.ArrayList aq;
			object ar;
			int @as, at;
			object ax, ay, az, ba;
			int bb, bc;
			System.Array bd;
			object be;
			int bf, bg;
			System.Runtime.InteropServices._Exception bh;
			object bi;
			int bj;
			System.Array bk, bl;
			int bm, bn, bo;
			object bp;
			int bq;
			object br;
			int bs, bt;
			object bu;
			int bv;
			System.Collections.ArrayList bw;
			int bx;
			object by;
			System.Array bz;
			object ca;
			int cc, cd;
			object ce, cf;
			RwC cg;
			int ch;
			// A ClientHello after establishment is a renegotiation; when disabled it is refused
			// with alert 1/100.
			bool ci = hyw != 10 || Sq();
			if (!ci)
			{
				ff("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				NI(1, 100);
			}
			else
			{
				ci = hyw == 10 || hyw == 2;
				if (!ci)
				{
					fQ("ClientHello");
				}
				ff(DX());
				// A fresh pending context is created, except for the second ClientHello of a TLS
				// 1.3 retry, which continues the first.
				ci = !hzi || hzm.M == null || !hzm.M.hxt;
				int cj;
				if (!ci)
				{
				}
				else
				{
					RwZ co = this;
					object ck = DG();
					co.hzm.M = ck as RwM;
				}
				// The offered version is kept in hxj, which the RSA pre-master check compares
				// against, and is clamped by Pb into x.
				ab = q.L();
				hzm.M.hxj = ab;
				ab = Pb(ab);
				hzm.M.x = ab;
				hzm.M.k = q.uh(32);
				ac = q.uh(q.P());
				// A session id found in the cache enables resumption; otherwise a fresh 32-byte id
				// from De is used.
				ae = Po(ac as byte[]);
				ci = !(ae as TlsSessionEntry == null);
				if (!ci)
				{
					ac = De();
				}
				// Suites take 2 bytes each, so a 6-byte list holds 3 codes.
				af = q.L() / 2;
				ah = new int[af];
				al = 0;
				goto L1;
				L0: ;
				((int[])(object)ah)[al] = q.L() & 65535;
				al++;
				L1: ;
				ci = al < af;
				if (ci)
				{
					goto L0;
				}
				ff(Pr((int[])(object)ah));
				// The loop only looks for method 0; without it ao stays −1 and the hello is
				// refused with alert 2/40.
				am = q.uh(q.P());
				ao = -1;
				al = 0;
				goto L3;
				L2: ;
				ci = !(((object)am as byte[])[al] == 0);
				if (!ci)
				{
					ao = ((byte[])(object)am)[al];
					goto L4;
				}
				al++;
				L3: ;
				ci = al < ((byte[])(object)am).Length;
				if (ci)
				{
					goto L2;
				}
				L4: ;
				ci = ao == 0;
				if (!ci)
				{
					NI(2, 40);
					throw new CodedException(278, "Could not agree on a compression method");
				}
				aq = new ObjectVector();
				ar = new ObjectVector();
				@as = q.T();
				ci = @as <= 0;
				if (!ci)
				{
					at = f(q, 2, 2, 2, (object)aq as ObjectVector, (ObjectVector)ar);
					ci = at == @as;
					if (!ci)
					{
						N(50, "Invalid Extensions.");
					}
				}
				ax = new ObjectVector();
				ay = new ObjectVector();
				az = new ObjectVector();
				ba = new ObjectVector();
				bb = 0;
				al = 0;
				goto L32;
				L5: ;
				bc = (int)((ObjectVector)(object)aq).r(al);
				bd = (byte[])((ObjectVector)ar).r(al);
				cj = bc;
				if (cj <= 13)
				{
					switch (cj)
					{
						case 0:
						goto L22;
						case 10:
						goto L12;
						case 13:
						goto L24;
					}
					goto L31;
				}
				if (cj <= 40)
				{
					switch (cj)
					{
						case 16:
						goto L23;
						case 40:
						goto L21;
					}
					goto L31;
				}
				// Supported versions: 772 is skipped. The first other version that is a TLS 1.3
				// version while 1.3 is enabled, or that Pb accepts, becomes x and sets hzi;
				// versions Pb rejects are passed over.
				switch (cj)
				{
					case 43:
					be = new ObjectVector();
					E(new Rvp((byte[])(object)bd), 1, 2, (ObjectVector)be);
					bf = 0;
					goto L8;
					L6: ;
					bg = (int)((ObjectVector)be).r(bf);
					ab = (short)(bg & 65535);
					ci = !(ab == 772);
					if (!ci)
					{
					}
					else
					{
						try
						{
							ci = !RwM.E(ab) || !Sc();
							if (!ci)
							{
							}
							else
							{
								ab = Pb(ab);
							}
							hzi = RwM.E(ab);
							hzm.M.x = ab;
						}
						catch (System.Exception cq)
						{
							bh = cq;
							goto L7;
						}
						goto L9;
					}
					L7: ;
					bf++;
					L8: ;
					ci = bf < ((ObjectVector)be).v();
					if (ci)
					{
						goto L6;
					}
					L9: ;
					goto L31;
					case 51:
					goto L21;
					case 45:
					// PSK modes are only checked for consistent length: a 1-byte count, that many
					// bytes, and nothing left.
					br = new Rvp((object)bd as byte[]);
					bs = ((Rvp)br).P();
					goto L11;
					L10: ;
					bt = ((Rvp)br).P();
					bs--;
					L11: ;
					ci = bs > 0;
					if (ci)
					{
						goto L10;
					}
					ci = ((Rvp)br).T() == 0;
					if (!ci)
					{
						N(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
					}
					goto L31;
					case 44:
					goto L31;
					default:
					goto L31;
				}
				// Each offered group goes into az if it is in the TLS 1.3 list hzm.f and into ba
				// if it is in the curve list hzm.n, keeping the client's order.
				L12: ;
				bi = new ObjectVector();
				bj = E(new Rvp((object)bd as byte[]), 2, 2, (ObjectVector)bi);
				ci = bj == ((object)bd as byte[]).Length;
				if (!ci)
				{
					N(50, "Invalid EXT_SUPPORTED_GROUPS");
				}
				bk = TextByteUtil.g(hzm.f, ",", true, false);
				bl = TextByteUtil.g(hzm.n, ",", true, false);
				bf = 0;
				goto L20;
				L13: ;
				bm = (int)((ObjectVector)bi).r(bf);
				bn = 0;
				goto L15;
				L14: ;
				bo = RwX.yx(((object)bk as string[])[bn]);
				ci = !(bo == bm);
				if (!ci)
				{
					ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)az, (object)bm, 751, 652);
					goto L16;
				}
				bn++;
				L15: ;
				ci = bn < ((object)bk as string[]).Length;
				if (ci)
				{
					goto L14;
				}
				L16: ;
				bn = 0;
				goto L18;
				L17: ;
				bo = RwX.yx(((object)bl as string[])[bn]);
				ci = !(bo == bm);
				if (!ci)
				{
					ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)ba, (object)bm, 577, 546);
					goto L19;
				}
				bn++;
				L18: ;
				ci = bn < ((object)bl as string[]).Length;
				if (ci)
				{
					goto L17;
				}
				L19: ;
				bf++;
				L20: ;
				ci = bf < ((ObjectVector)bi).v();
				if (ci)
				{
					goto L13;
				}
				goto L31;
				// Key share: group ids go to ax and key bytes to ay, aligned by index.
				L21: ;
				bp = new Rvp((object)bd as byte[]);
				bq = f(bp as Rvp, 2, 2, 2, (ObjectVector)ax, (ObjectVector)ay);
				ci = bq == ((object)bd as byte[]).Length;
				if (!ci)
				{
					N(50, "Invalid EXT_KEY_SHARE");
				}
				goto L31;
				L22: ;
				goto L31;
				L23: ;
				goto L31;
				// The first client scheme our certificate supports (per L) becomes both the peer's
				// scheme hxr and ours hxs.
				L24: ;
				bu = new ObjectVector();
				bv = E(new Rvp((object)bd as byte[]), 2, 2, bu as ObjectVector);
				ci = bv == ((byte[])(object)bd).Length;
				if (!ci)
				{
					N(50, "Invalid EXT_SIG_ALG");
				}
				bw = L(hyy, hzm.y);
				bf = 0;
				goto L29;
				L25: ;
				bx = (int)((ObjectVector)bu).r(bf);
				bn = 0;
				goto L27;
				L26: ;
				ci = !(bx == (int)((ObjectVector)(object)bw).r(bn));
				if (!ci)
				{
					hzm.M.hxr = bx;
					bb = bx;
					goto L28;
				}
				bn++;
				L27: ;
				ci = bn < ((ObjectVector)(object)bw).v();
				if (ci)
				{
					goto L26;
				}
				L28: ;
				ci = bb == 0;
				if (!ci)
				{
					hzm.M.hxs = bb;
					goto L30;
				}
				bf++;
				L29: ;
				ci = bf < ((ObjectVector)bu).v();
				if (ci)
				{
					goto L25;
				}
				L30: ;
				Pa(TwoPartConcatProxy.B<string, string>("Selected Tls13_PeerSignatureScheme:", RwX.m(hzm.M.hxr), 'ʕ', 645));
				Pa(TwoPartConcatProxy.B<string, string>("Selected Tls13_OurSignatureScheme:", RwX.m(hzm.M.hxs), 'ɨ', 632));
				L31: ;
				al++;
				L32: ;
				ci = al < ((ObjectVector)(object)aq).v();
				if (ci)
				{
					goto L5;
				}
				// With only the TLS 1.3 bit enabled the hello must have reached 1.3, or alert 2/40
				// follows.
				ci = hzb != RwZ.M || hzi;
				if (!ci)
				{
					NI(2, 40);
					throw new CodedException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
				}
				// TLS 1.3 needs a shared signature scheme. RwO.x then picks the suite from the
				// client's list, our certificate, the 1.3 or ECDHE group list, the filter, client
				// authentication and hzg.
				ci = !hzi || bb != 0;
				if (!ci)
				{
					N(40, "Cannot find a matching signature scheme.");
				}
				by = RwO.x((int[])(object)ah, hyy, hzi ? az as ObjectVector : ba as ObjectVector, hzm.i, hzm.x, hzg, hzi);
				ci = !((RwO)by == null);
				if (!ci)
				{
					NI(2, 40);
					throw new CodedException(278, "Could not agree on a cipher suite");
				}
				ff(Pl(ab));
				ff(ConcatProxy.K<object, object>("Selected Cipher Suite: ", by as RwO, 'ɟ', 'Ƞ'));
				// When TLS 1.3 is enabled but an older version was chosen, the tail of the server
				// random is overwritten with RwX.pu for 771 or RwX.pt for 770. NT on a client
				// looks for these values.
				ci = !Sc() || RwM.E(ab) || hzi;
				if (!ci)
				{
					bz = null;
					ci = !(ab == 771);
					if (!ci)
					{
						bz = RwX.pu;
					}
					else
					{
						ci = !(ab == 770);
						if (!ci)
						{
							bz = RwX.pt;
						}
					}
					ci = (object)bz as byte[] == null;
					if (!ci)
					{
						RMO.y((byte[])(object)bz, 0, hzm.M.F, hzm.M.F.Length - ((object)bz as byte[]).Length, ((object)bz as byte[]).Length);
					}
				}
				// TLS 1.3: take the first client key share whose group is also in az.
				ci = !hzi;
				if (!ci)
				{
					ca = null;
					cc = 0;
					al = 0;
					goto L37;
					L33: ;
					cd = (int)((ObjectVector)ax).r(al);
					bf = 0;
					goto L35;
					L34: ;
					ci = !((int)((ObjectVector)az).r(bf) == cd);
					if (!ci)
					{
						ca = (byte[])((ObjectVector)ay).r(al);
						cc = cd;
						goto L36;
					}
					bf++;
					L35: ;
					ci = bf < (az as ObjectVector).v();
					if (ci)
					{
						goto L34;
					}
					L36: ;
					ci = (byte[])ca == null;
					if (!ci)
					{
						goto L38;
					}
					al++;
					L37: ;
					ci = al < (ay as ObjectVector).v();
					if (ci)
					{
						goto L33;
					}
					L38: ;
					ff(TwoPartConcatProxy.B<string, string>("Selected Group: ", RwX.yy(cc), 'ɺ', 618));
					// Without a usable share, if az is non-empty and no retry happened, a
					// HelloRetryRequest for az[0] is sent and processing stops. After a retry it
					// is an error.
					ci = !(ca as byte[] == null);
					if (!ci)
					{
						ci = (az as ObjectVector).v() <= 0 || hzm.M.hxt;
						if (!ci)
						{
							// For the RwM.C(x, 32533) form the transcript is replaced by a type
							// 254 entry holding the hash of the first ClientHello, matching what
							// NT does on the client.
							ci = !RwM.C((int)hzm.M.x, 32533);
							if (!ci)
							{
								hzm.M.hxk = (byte[])ac;
								hzm.M.hxp.g(by as RwO);
								hzm.M.hxp.S(ao);
								hzm.M.r();
								ce = hzm.M.w(hyx.J());
								hyx.H();
								hyx.uE(254);
								hyx.uu(new byte[2]);
								hyx.uE((ce as byte[]).Length);
								hyx.uu((byte[])ce);
							}
							this.C(hzm.M, ((RwO)by).fr(), (int)(az as ObjectVector).r(0));
							goto L39;
						}
						N(50, "Invalid key share for DHE group.");
					}
					// Groups 23–25 (PI) use the EC key class and others the finite-field class;
					// the client's share is then loaded with so.
					ci = !PI(cc);
					if (!ci)
					{
						cf = RwC.D();
						cg = (Rwi)(object)(RwC)cf;
						((object)cg as Rwi).m(cc, true);
						((Rwi)(object)cg).r();
					}
					else
					{
						cf = RwC.a();
						(cf as RwC).f(false, cc, true);
					}
					hzm.M.j = (RwC)cf;
					NW("selectedKeyShare", (byte[])ca);
					hzm.M.j.so((byte[])ca);
				}
				else
				{
					// Before TLS 1.3 an ECDHE suite needs a curve: our EC certificate's curve when
					// fc() is true, else the client's first listed curve.
					ci = !((RwO)by).fK();
					if (!ci)
					{
						ci = !((RwO)by).fc();
						if (!ci)
						{
							ch = Rwi.v(((EcKeyParameters)RSv.Q(hyy)).K);
						}
						else
						{
							ch = (int)((ObjectVector)ba).r(0);
						}
						ff(TwoPartConcatProxy.B<string, string>("Selected Group: ", RwX.yy(ch), 'ϧ', 1015));
						cf = RwC.D();
						((Rwi)(object)(cf as RwC)).m(ch, false);
						hzm.M.j = (RwC)cf;
					}
				}
				// Both directions get the chosen suite and compression, with the write side using
				// the fs() variant of the suite.
				hzm.M.hxk = ac as byte[];
				hzm.M.hxp.g(by as RwO);
				hzm.M.hxp.S(ao);
				hzm.M.hxq.g(((RwO)by).fs());
				hzm.M.hxq.S(ao);
				hzm.M.r();
				fn((TlsSessionEntry)ae);
			}
			L39: ;
		}
		/// <summary>
		/// Filters scheme list z to what certificate q can sign with. Key type 1 keeps only 1025,
		/// 1281, 1537, 2052, 2053 and 2054. Key type 3 keeps 1027, 1283 or 1539 when the curve
		/// index K is 0, 1 or 2, plus 2055 and 2056. Other key types, or no certificate, give an
		/// empty list.
		/// </summary>
		private static ObjectVector L(RSS q, string z)
		{
			object ab = TextByteUtil.g(z, ",", true, false);
			System.Array ac = new int[(ab as string[]).Length];
			int ae = 0;
			goto L1;
			L0: ;
			((object)ac as int[])[ae] = RwX.C((ab as string[])[ae]);
			ae++;
			L1: ;
			object af;
			int ah, al, am, ao;
			System.Collections.ArrayList aq;
			bool ar = ae < ((string[])ab).Length;
			if (ar)
			{
				goto L0;
			}
			af = new ObjectVector();
			ah = 0;
			ar = q == null;
			if (!ar)
			{
				ah = q.Dv();
			}
			ar = !(ah == 1);
			if (!ar)
			{
				al = 0;
				goto L4;
				L2: ;
				am = ((object)ac as int[])[al];
				bool @as;
				switch (am)
				{
					case 1025:
					break;
					case 1281:
					break;
					case 1537:
					break;
					case 2052:
					break;
					default:
					if (am != 2053)
					{
						@as = !(am == 2054);
						goto L3;
					}
					break;
				}
				@as = false;
				L3: ;
				ar = @as;
				if (!ar)
				{
					ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)af, (object)am, 895, 796);
				}
				al++;
				L4: ;
				ar = al < ((int[])(object)ac).Length;
				if (ar)
				{
					goto L2;
				}
			}
			else
			{
				ar = !(ah == 3);
				if (!ar)
				{
					ao = ((EcKeyParameters)RSv.Q(q)).K;
					al = 0;
					goto L6;
					L5: ;
					am = ((object)ac as int[])[al];
					ar = ao != 0 || !(am == 1027);
					if (!ar)
					{
						ListAddProxy.R<object, System.Collections.ArrayList>(af as ObjectVector, (object)am, 529, 626);
					}
					else
					{
						ar = ao != 1 || !(am == 1283);
						if (!ar)
						{
							ListAddProxy.R<object, System.Collections.ArrayList>(af as ObjectVector, (object)am, 479, 444);
						}
						else
						{
							ar = ao != 2 || !(am == 1539);
							if (!ar)
							{
								ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)af, (object)am, 763, 664);
							}
						}
					}
					ar = am != 2055 && !(am == 2056);
					if (!ar)
					{
						ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)af, (object)am, 517, 614);
					}
					al++;
					L6: ;
					ar = al < ((int[])(object)ac).Length;
					if (ar)
					{
						goto L5;
					}
				}
			}
			aq = af as ObjectVector;
			return (object)aq as ObjectVector;
		}
		/// <summary>
		/// Sends a HelloRetryRequest for group ab and suite z. When RwM.C(x, 32533) holds it takes
		/// ServerHello form: version 771, the fixed random RwX.pF that NT checks, session id and
		/// compression, plus a supported versions extension. Otherwise it is type 6 carrying x. hxt
		/// records the retry.
		/// </summary>
		private void C(RwM q, int z, int ab)
		{
			object ac = null;
			object ae;
			bool af = !RwM.C((int)q.x, 32533);
			if (!af)
			{
				ac = fY(2);
				(ac as Rvp).uY(771);
				(ac as Rvp).uu(RwX.pF);
				((Rvp)ac).uE(q.hxk.Length);
				(ac as Rvp).uu(q.hxk);
				(ac as Rvp).uY(z);
				((Rvp)ac).uE(q.hxp.L());
			}
			else
			{
				ac = fY(6);
				((Rvp)ac).uk(q.x);
			}
			ae = new Rvp();
			(ae as Rvp).uY(RwM.C((int)q.x, 32534) ? 51 : 40);
			((Rvp)ae).uY(2);
			(ae as Rvp).uY(ab);
			af = !RwM.C((int)q.x, 32533);
			if (!af)
			{
				(ae as Rvp).uY(43);
				(ae as Rvp).uY(2);
				(ae as Rvp).uk(q.x);
			}
			((Rvp)ac).uY((ae as Rvp).se());
			((Rvp)ac).uu((ae as Rvp).r());
			fW((Rvp)ac);
			ff("HelloRetryRequest message sent");
			q.hxt = true;
		}
		/// <summary>
		/// Server parsing of an SSL2-format ClientHello. It reads a version of at least 768,
		/// clamped by Pb, 3-byte cipher specs and the session id, which is then replaced by a fresh
		/// one, so this path never resumes. A challenge of at least 16 bytes becomes the 32-byte
		/// client random.
		/// </summary>
		private void fc(Rvp q)
		{
			ff("ClientHello (SSL2) message received");
			short z = q.L();
			int ab, ac, ae;
			object af;
			int ah;
			object al, am;
			System.Array ao, aq;
			bool ar = z >= n;
			if (!ar)
			{
				throw new CodedException(278, "SSL2 not supported");
			}
			RwZ at = this;
			object @as = DG();
			at.hzm.M = (RwM)@as;
			hzm.M.hxj = z;
			z = Pb(z);
			hzm.M.x = z;
			ab = q.L() / 3;
			ac = q.L();
			ae = q.L();
			af = new int[ab];
			ah = 0;
			goto L1;
			L0: ;
			((int[])af)[ah] = q.K();
			ah++;
			L1: ;
			ar = ah < ab;
			if (ar)
			{
				goto L0;
			}
			ff(Pr((int[])af));
			al = RwO.x((int[])af, hyy, null, hzm.i, hzm.x, hzg, false);
			ar = !((RwO)al == null);
			if (!ar)
			{
				NI(2, 40);
				throw new CodedException(278, "Could not agree on a cipher suite");
			}
			ff(Pl(z));
			ff(ConcatProxy.K<object, object>("Selected Cipher Suite: ", al as RwO, 'g', '\u0018'));
			am = q.uh(ac);
			am = De();
			ao = q.uh(ae);
			ar = ae >= 16;
			if (!ar)
			{
				throw new CodedException(278, "SSL2 ClientHello challenge too short");
			}
			// A 16–31 byte challenge is right-aligned in 32 zero bytes, so 16 bytes fill positions
			// 16–31. A longer one keeps its last 32 bytes, and exactly 32 is used unchanged.
			ar = ae < 16 || !(ae < 32);
			if (!ar)
			{
				aq = new byte[32];
				RMO.y((object)ao as byte[], 0, (byte[])(object)aq, ((byte[])(object)aq).Length - ae, ae);
				ao = (object)aq as byte[];
			}
			else
			{
				ar = ae <= 32;
				if (!ar)
				{
					aq = new byte[32];
					RMO.y((byte[])(object)ao, ((object)ao as byte[]).Length - ((object)aq as byte[]).Length, (object)aq as byte[], 0, ((byte[])(object)aq).Length);
					ao = (object)aq as byte[];
				}
			}
			hzm.M.hxk = am as byte[];
			hzm.M.k = (byte[])(object)ao;
			hzm.M.hxp.g((RwO)al);
			hzm.M.hxq.g(al as RwO);
			hzm.M.hxp.S(0);
			hzm.M.hxq.S(0);
			hzm.M.r();
			fn(null);
		}
		/// <summary>
		/// Sends EncryptedExtensions with an empty extension block.
		/// </summary>
		private void fu(RwM q)
		{
			object z = fY(8);
			object ab = new Rvp();
			((Rvp)z).uY(((Rvp)ab).se());
			(z as Rvp).uu((ab as Rvp).r());
			fW(z as Rvp);
			ff("Encrypted Extensions message sent");
		}
		/// <summary>
		/// Sends the server flight after a ClientHello. TLS 1.3 sends ServerHello, runs the key
		/// schedule, then sends EncryptedExtensions, an optional CertificateRequest, Certificate,
		/// CertificateVerify and Finished, and derives application secrets. Before 1.3 a cached
		/// session is resumed from its master secret with ChangeCipherSpec and Finished. Otherwise
		/// Certificate (unless anonymous), ServerKeyExchange, an optional CertificateRequest and
		/// ServerHelloDone follow ServerHello as one write.
		/// </summary>
		private void fn(TlsSessionEntry q)
		{
			fg(hzm.M);
			bool z = !hzi;
			if (!z)
			{
				this.SL();
				fu(hzm.M);
				z = !hzm.M.b;
				if (!z)
				{
					SI();
				}
				DS();
				Do();
				fz(hzm.M);
				fK(true);
				// State 8: the client's Finished comes next.
				hyw = 8;
			}
			else
			{
				hyw = 8;
				z = !(hyv == null);
				if (!z)
				{
					hyv = DG();
				}
				z = q == null;
				if (!z)
				{
					hzm.M.hxl = q.f();
					hyz = true;
					PD(hzm.M);
					Sz();
					fz(hzm.M);
				}
				else
				{
					this.ST();
					try
					{
						z = hyy == null || hzm.M.hxp.i.fl();
						if (!z)
						{
							DS();
						}
						DD();
						z = !hzm.x || hzm.M.hxp.i.fl();
						if (!z)
						{
							SI();
						}
						this.Sp();
					}
					finally
					{
						this.SX();
					}
				}
			}
		}
		/// <summary>
		/// TLS 1.3 handshake key schedule, run once the peer's share is in hzm.M.j. It computes the
		/// shared secret, then the early secret from the PSK, or from a fresh array of hash length
		/// when none is set. From these come the handshake secret, the traffic secrets over h2 and
		/// both sides' keys and IVs. The master secret and finished keys follow; all go into hzm.M,
		/// which then becomes current in hyv.
		/// </summary>
		private void SL()
		{
			hzm.M.s = null;
			hzm.M.j.Ms();
			System.Array q = hzm.M.j.Md();
			NW("dhSecret", (byte[])(object)q);
			hzm.M.r();
			object z = hzm.M.hxp.i;
			System.Array ab = new byte[(z as RwO).E()];
			object ac;
			System.Array ae;
			object af;
			bool ah;
			System.Array al;
			object am, ao, aq;
			System.Array ar, @as;
			object at, ax;
			System.Array ay, az, ba;
			bool bb = !(hzm.M.s == null);
			if (!bb)
			{
				hzm.M.s = (byte[])(object)ab;
			}
			NW("PSK", hzm.M.s);
			ac = RwO.N(((RwO)z).fx(), hzm.M.s, (byte[])(object)ab);
			NW("Tls13_EarlySecret", (byte[])ac);
			ae = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.yW(((RwO)z).fE()), ComponentCore.gfr, 312, 302);
			NW("h0", (object)ae as byte[]);
			af = ac as byte[];
			// When ah (x == 32530) is true the extra derive step is left out: the early secret
			// feeds the handshake extraction directly, and the handshake secret replaces ay when
			// extracting the master secret.
			ah = hzm.M.x == 32530;
			bb = ah;
			if (!bb)
			{
				af = RwO.L(((RwO)z).fx(), (byte[])ac, RwX.pi, (byte[])(object)ae, ah ? RwX.pQ : RwX.pp);
			}
			NW("preHandshakeSecret", (byte[])af);
			al = RwO.N(((RwO)z).fx(), (byte[])af, (object)q as byte[]);
			NW("Tls13_HandshakeSecret", (byte[])(object)al);
			NW("h2 bytes:", hyx.r());
			am = hzm.M.w(hyx.r());
			NW("h2", (byte[])am);
			ao = RwO.L((z as RwO).fx(), (object)al as byte[], ah ? RwX.hwx : RwX.S, am as byte[], ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ClientHandshakeTrafficSecret", ao as byte[]);
			aq = RwO.L((z as RwO).fx(), (byte[])(object)al, ah ? RwX.hwy : RwX.hxg, am as byte[], ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ServerHandshakeTrafficSecret", (byte[])aq);
			ar = RwO.y(((RwO)z).fx(), (byte[])ao, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key"), ComponentCore.gfr, (z as RwO).a(), ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ClientHandshakeKey", (object)ar as byte[]);
			@as = RwO.y(((RwO)z).fx(), (byte[])ao, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("iv"), ComponentCore.gfr, (z as RwO).u(), ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ClientHandshakeIV", (object)@as as byte[]);
			at = RwO.y(((RwO)z).fx(), aq as byte[], Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("key"), ComponentCore.gfr, (z as RwO).a(), ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ServerHandshakeKey", (byte[])at);
			ax = RwO.y((z as RwO).fx(), aq as byte[], Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("iv"), ComponentCore.gfr, ((RwO)z).u(), ah ? RwX.pQ : RwX.pp);
			NW("Tls13_ServerHandshakeIV", (byte[])ax);
			ay = RwO.L(((RwO)z).fx(), (byte[])(object)al, RwX.pi, (byte[])(object)ae, ah ? RwX.pQ : RwX.pp);
			hzm.M.hxl = RwO.N((z as RwO).fx(), ah ? (object)al as byte[] : (object)ay as byte[], (byte[])(object)ab);
			NW("MasterSecret", hzm.M.hxl);
			hzm.M.r((byte[])(object)ar, (byte[])(object)@as);
			hzm.M.D((byte[])at, (byte[])ax);
			az = RwO.y((z as RwO).fx(), (byte[])ao, RwX.hxd, ComponentCore.gfr, (z as RwO).E(), ah ? RwX.pQ : RwX.pp);
			NW("client_finished_key", (byte[])(object)az);
			ba = RwO.y(((RwO)z).fx(), (byte[])aq, RwX.hxd, ComponentCore.gfr, (z as RwO).E(), ah ? RwX.pQ : RwX.pp);
			NW("server_finished_key", (byte[])(object)ba);
			hzm.M.B((object)az as byte[], (object)ba as byte[]);
			hzm.M.y((object)@as as byte[], ax as byte[]);
			// Both handshake directions start fresh sequence counters.
			hzm.M.hxp.S();
			hzm.M.hxq.S();
			bb = !(hyv == null);
			if (!bb)
			{
				hyv = hzm.M;
			}
			else
			{
				hyv.u(hzm.M);
			}
		}
		/// <summary>
		/// Client handling of a ServerHello, or of a HelloRetryRequest sent in ServerHello form.
		/// </summary>
		private void NT(Rvp q, int z)
		{
			bool ab = false;
			ff("ServerHello message received");
			short ac;
			System.Array ae, af;
			bool ah;
			int al;
			short am;
			bool ao;
			int aq;
			byte ar;
			int @as;
			short at, ax;
			System.Array ay;
			int az, ba;
			bool bb;
			int bc;
			object bd, be;
			int bf;
			System.Array bg;
			int bh;
			System.Array bi, bj;
			System.Collections.IEnumerable bk;
			int bl, bm;
			byte bn;
			bool bo = hyw == 0;
			if (!bo)
			{
				fQ("ServerHello");
			}
			ac = q.L();
			// The server's version must be enabled here (Ph), or the handshake stops with 276.
			bo = Ph(ac);
			if (!bo)
			{
				throw new CodedException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			z -= 2;
			hzm.M.F = q.uh(32);
			NW("ServerRandom", hzm.M.F);
			// A server random equal to RwX.pF marks a retry, and only one is allowed.
			bo = !TextByteUtil.Bx(hzm.M.F, RwX.pF);
			if (!bo)
			{
				bo = !hzm.M.hxt;
				if (!bo)
				{
					N(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				ab = true;
				hzm.M.hxt = true;
			}
			z -= 32;
			hzm.M.x = ac;
			ae = null;
			// 771 may stand in for TLS 1.3: NH peeks at the supported versions extension without
			// moving the read position and replaces the version if one is found.
			bo = !(ac == 771);
			if (!bo)
			{
				object bp = new int[1];
				(bp as int[])[0] = ac;
				af = (int[])bp;
				bo = !NH(q, (object)af as int[]);
				if (!bo)
				{
					ac = (short)(((object)af as int[])[0] & 65535);
					hzm.M.x = ac;
				}
			}
			hzi = RwM.E(ac);
			bo = !hzi;
			// TLS 1.3: version and suite must be among those offered (hzj from Sm, hzk from Sb),
			// else alert 70 or 47.
			if (!bo)
			{
				ah = false;
				al = 0;
				goto L1;
				L0: ;
				bo = !(ac == (int)hzj.r(al));
				if (!bo)
				{
					ah = true;
					goto L2;
				}
				al++;
				L1: ;
				bo = al < hzj.v();
				if (bo)
				{
					goto L0;
				}
				L2: ;
				bo = ah;
				if (!bo)
				{
					N(70, "Invalid version.");
				}
				bo = !RwM.C((int)ac, 32533);
				if (!bo)
				{
					hzm.M.hxk = q.uh(q.P());
					z -= hzm.M.hxk.Length + 1;
				}
				am = q.L();
				z -= 2;
				ao = false;
				aq = 0;
				goto L4;
				L3: ;
				bo = !(am == (int)hzk.r(aq));
				if (!bo)
				{
					ao = true;
					goto L5;
				}
				aq++;
				L4: ;
				bo = aq < hzk.v();
				if (bo)
				{
					goto L3;
				}
				L5: ;
				bo = ao;
				if (!bo)
				{
					N(47, "Cipher suite invalid.");
				}
				hzm.M.hxp.E(am);
				hzm.M.hxq.E(am);
				bo = !RwM.C((int)ac, 32533);
				if (!bo)
				{
					ar = q.P();
					z--;
					hzm.M.hxp.S((int)ar);
					hzm.M.hxq.S((int)ar);
				}
				bo = z <= 0;
				if (!bo)
				{
					@as = q.L();
					at = 0;
					ax = 0;
					ay = null;
					goto L13;
					L6: ;
					az = q.L();
					ba = q.L();
					int bq = az;
					switch (bq)
					{
						case 40:
						case 51:
						// In a retry, the key share extension names only a group, which must be
						// one of the hyq groups; it is stored in hxu.
						bo = !ab;
						if (!bo)
						{
							bb = false;
							bc = q.L();
							bd = TextByteUtil.g("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
							al = 0;
							goto L8;
							L7: ;
							bo = !(bc == RwX.yx(((string[])bd)[al]));
							if (!bo)
							{
								bb = true;
								goto L9;
							}
							al++;
							L8: ;
							bo = al < (bd as string[]).Length;
							if (bo)
							{
								goto L7;
							}
							L9: ;
							bo = bb;
							if (!bo)
							{
								N(50, ConcatProxy.K<object, object>("Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: ", (object)bc, 'Ś', 'ĥ'));
							}
							hzm.M.hxu = bc;
						}
						else
						{
							// Otherwise the server's share must match one of the key pairs made in
							// Sm (hzm.b), and only one entry is allowed.
							bo = hzm.M.j == null;
							if (!bo)
							{
								N(47, "The server sent more than one server_share entry.");
							}
							at = q.L();
							ff(TwoPartConcatProxy.B<string, string>("Selected Group: ", RwX.yy(at), '\u0081', 145));
							ax = q.L();
							ay = q.uh(ax);
							NW("group_key", (object)ay as byte[]);
							al = 0;
							goto L11;
							L10: ;
							be = (RwC)hzm.b.r(al);
							bo = !(((RwC)be).w() == at);
							if (!bo)
							{
								hzm.M.j = be as RwC;
								goto L12;
							}
							al++;
							L11: ;
							bo = al < hzm.b.v();
							if (bo)
							{
								goto L10;
							}
							L12: ;
							bo = !(hzm.M.j == null);
							if (!bo)
							{
								N(47, "No matching group found.");
							}
						}
						break;
						case 41:
						bf = q.L();
						N(47, "Unsupported EXT_PRE_SHARED_KEY.");
						break;
						case 44:
						// A cookie (44) is kept so Sm echoes it in the next ClientHello.
						hzm.M.hxv = q.uh(q.L());
						break;
						default:
						q.uh(ba);
						break;
					}
					// Each extension costs 4 header bytes plus its body.
					@as -= 4 + ba;
					L13: ;
					bo = @as > 0;
					if (bo)
					{
						goto L6;
					}
					// A real ServerHello completes key agreement: the server's share is loaded and
					// SL derives handshake keys.
					bo = ab;
					if (!bo)
					{
						NW("group_key", (object)ay as byte[]);
						hzm.M.j.so((object)ay as byte[]);
						this.SL();
					}
				}
				// For a retry, everything in the transcript before this message is hashed into a
				// type 254 entry, the retry message bytes are appended again, and a new
				// ClientHello goes out.
				bo = !ab;
				if (!bo)
				{
					hzm.M.hxk = null;
					hzm.M.r();
					bo = !RwM.C((int)ac, 32533);
					if (!bo)
					{
						bg = hyx.J();
						bh = ((object)bg as byte[]).Length - (q.se() - 4 - 1);
						bi = hzm.M.w(hyx.T(0, bh));
						hyx.H();
						hyx.uE(254);
						hyx.uu(new byte[2]);
						hyx.uE(((byte[])(object)bi).Length);
						hyx.uu((byte[])(object)bi);
						hyx.w((object)bg as byte[], bh, ((object)bg as byte[]).Length - bh);
					}
					Sb();
				}
				else
				{
					// State 30: EncryptedExtensions is expected next.
					hyw = 30;
				}
			}
			else
			{
				// Before TLS 1.3, with 1.3 enabled here, a server random ending in the RwX.pu or
				// RwX.pt value means the server chose an older version although both ends allow
				// more. The tail is compared from the end, and a full match aborts with alert 47.
				bo = !Sc();
				if (!bo)
				{
					bj = null;
					bk = "";
					bo = !(ac == 771);
					if (!bo)
					{
						bj = RwX.pu;
						bk = "tls 1.2 downgrade attack detected.";
					}
					else
					{
						bj = RwX.pt;
						bk = "tls 1.1 downgrade attack detected.";
					}
					bo = (byte[])(object)bj == null;
					if (!bo)
					{
						bl = hzm.M.F.Length - ((byte[])(object)bj).Length;
						al = ((byte[])(object)bj).Length - 1;
						goto L15;
						L14: ;
						bo = ((byte[])(object)bj)[al] == hzm.M.F[bl + al];
						if (!bo)
						{
							goto L16;
						}
						al--;
						L15: ;
						bo = al >= 0;
						if (bo)
						{
							goto L14;
						}
						L16: ;
						bo = !(al < 0);
						if (!bo)
						{
							N(47, (object)bk as string);
						}
					}
				}
				ae = q.uh(q.P());
				z -= ((byte[])(object)ae).Length + 1;
				bm = q.L() & 65535;
				bn = q.P();
				z -= 3;
				hzm.M.hxk = (byte[])(object)ae;
				hzm.M.hxp.E(bm);
				hzm.M.hxp.S((int)bn);
				hzm.M.hxq.E(bm);
				hzm.M.hxq.S((int)bn);
				hzm.M.r();
				bo = z <= 0;
				if (!bo)
				{
					@as = q.L();
					NN(q, @as);
				}
				ff(Pl(hzm.M.x));
				ff(StringConcatProxy.K<object, object, object>("Selected ", hzm.M.hxp.i, " cipher suite", 'ͽ', 813));
				hyw = 1;
				hyz = false;
				// Resumption: when the stored entry hzm.P accepts the echoed session id, keys come
				// from its master secret. The state jumps to 8 and hyz is set, so the server's
				// Finished precedes ours.
				bo = hzm.P == null || !(((byte[])(object)ae).Length > 0);
				if (!bo)
				{
					bo = !hzm.P.T((object)ae as byte[]);
					if (!bo)
					{
						hyw = 8;
						PD(hzm.M);
						bo = !(hyv == null);
						if (!bo)
						{
							hyv = hzm.M;
						}
						else
						{
							hyv.u(hzm.M);
						}
						hyz = true;
						ff("Resuming previous SSL session.");
					}
				}
			}
		}
		/// <summary>
		/// Walks pre-1.3 ServerHello extensions, reading only type 16 entries (1-byte length each)
		/// into hzf and skipping the rest by length.
		/// </summary>
		private void NN(Rvp q, int z)
		{
			goto L4;
			L0: ;
			int ab = q.L();
			int ac = q.L();
			int ae, af;
			int ah = ab;
			bool al;
			if (ah != 16)
			{
			}
			else
			{
				ae = q.L();
				goto L2;
				L1: ;
				af = q.P();
				al = aR.h<string>(hzf, '̞', 'ͻ') <= 0;
				if (!al)
				{
					hzf = TwoPartConcatProxy.B<string, string>(hzf, ",", '¾', 174);
				}
				hzf = Asn1Codec.PemEncodingHelper.DecodeAsciiText(q.uh(af));
				ae -= af + 1;
				L2: ;
				al = ae > 0;
				if (al)
				{
					goto L1;
				}
				goto L3;
			}
			q.uh(ac);
			L3: ;
			z -= 4 + ac;
			L4: ;
			al = z > 0;
			if (al)
			{
				goto L0;
			}
		}
		/// <summary>
		/// Peeks at extension 43 in the rest of a ServerHello. It skips session id, suite and
		/// compression, scans the extensions, and puts the first 2-byte version in z[0]. A read
		/// error yields false, and finally always restores the position.
		/// </summary>
		private bool NH(Rvp q, int[] z)
		{
			int ab = q.g();
			int ac, ae, af, ah;
			System.Runtime.Serialization.ISerializable al;
			bool am;
			try
			{
				q.uh(q.P());
				q.L();
				q.P();
				ac = q.L();
				ae = ac + q.g();
				goto L1;
				L0: ;
				af = q.L();
				ah = q.L();
				bool ao = !(af == 43);
				if (!ao)
				{
					z[0] = q.L();
					am = true;
					goto L2;
				}
				q.uh(ah);
				L1: ;
				ao = q.g() < ae;
				if (ao)
				{
					goto L0;
				}
				am = false;
				goto L2;
			}
			catch (System.Exception aq)
			{
				al = aq;
				am = false;
				goto L2;
			}
			finally
			{
				q.w(ab);
			}
			L2: ;
			return am;
		}
        /// <summary>
        /// Handles the peer's Certificate message: collects the chain, validates it with NK, and
        /// keeps the leaf in hxm.
        /// </summary>
        private void Np(Rvp q, int z)
		{
			ff("Certificate message received");
			int ab, ac;
			System.Array ae;
			object af;
			int ah, al, am;
			object ao;
			int aq;
			System.Collections.ArrayList ar;
			object @as;
			int at;
			object ax;
			RwC ay;
			object az;
			bool ba = !hzi;
			if (!ba)
			{
				ba = hyw == 3 || hyw == 31;
				if (!ba)
				{
					fQ("Certificate");
				}
			}
			else
			{
				// Before TLS 1.3 a client expects it in state 1 and a server in state 3 after
				// sending CertificateRequest.
				ba = (!hzm.j || hyw == 1) && (hzm.j || hyw == 3);
				if (!ba)
				{
					fQ("Certificate");
				}
			}
			ab = 0;
			ba = !hzi;
			if (!ba)
			{
				ac = q.P();
				ab++;
				ae = q.uh(ac);
				ab += ac;
			}
			af = new ObjectVector();
			ah = q.K();
			ab += 3;
			al = 0;
			goto L1;
			L0: ;
			// Each entry is a 3-byte length with DER bytes; TLS 1.3 adds an extension block
			// checked against its own length. Unless Sv() is true only the first certificate is
			// read.
			am = q.K();
			al += 3;
			ba = am <= 0;
			if (!ba)
			{
				ao = q.uh(am);
				ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)af, (byte[])ao, 796, 895);
				al += am;
				ba = !hzi;
				if (!ba)
				{
					aq = q.L();
					al += 2;
					ba = aq <= 0;
					if (!ba)
					{
						ar = new ObjectVector();
						@as = new ObjectVector();
						at = f(q, 2, 2, 2, (ObjectVector)(object)ar, @as as ObjectVector);
						al += at;
						ba = aq == at;
						if (!ba)
						{
							N(50, "Invalid contentLen");
						}
					}
				}
				ba = this.Sv();
				if (!ba)
				{
					goto L2;
				}
			}
			L1: ;
			ba = al < ah;
			if (ba)
			{
				goto L0;
			}
			L2: ;
			ba = (af as ObjectVector).v() <= 0;
			if (!ba)
			{
				hzm.M.hxm = new RSS((byte[])(af as ObjectVector).r(0));
			}
			ba = !(hzm.M.hxm == null);
			if (!ba)
			{
				// A server requiring client certificates (hzm.x) aborts when none came.
				ba = hzm.j || !hzm.x;
				if (!ba)
				{
					throw new CodedException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
				}
			}
			NK(hzm.M.hxm, (ObjectVector)af);
			// Key exchange kinds 13 and 14 take the key agreement key from the peer certificate's
			// EC parameters.
			ba = hzm.M.hxp.i.Q() != 13 && !(hzm.M.hxp.i.Q() == 14);
			if (!ba)
			{
				ax = RwC.D();
				ay = (Rwi)(object)(RwC)ax;
				az = (EcKeyParameters)RSv.Q(hzm.M.hxm);
				((object)ay as Rwi).D((az as EcKeyParameters).K);
				((object)ay as Rwi).K(((EcKeyParameters)az).t, (az as EcKeyParameters).M);
				hzm.M.j = ax as RwC;
			}
			// A pre-1.3 client stays in state 1 for ServerKeyExchange; otherwise state 4 awaits
			// CertificateVerify or ClientKeyExchange.
			ba = hzm.j && !hzi;
			if (!ba)
			{
				hyw = 4;
			}
		}
		/// <summary>
		/// Server check of the client's CertificateVerify over the transcript before this message,
		/// which fj appends afterwards.
		/// </summary>
		private void Nc(Rvp q, int z)
		{
			ff("CertificateVerify message received");
			System.Array ab, ac;
			bool ae;
			System.IConvertible af;
			System.Array ah;
			bool al = hyw == 4;
			if (!al)
			{
				fQ("CertificateVerify");
			}
			al = !hzm.M.S() && !hzm.M.v();
			if (!al)
			{
				hzm.M.hxr = q.L();
				Pa(TwoPartConcatProxy.B<string, string>("Selected Tls13_PeerSignatureScheme:", RwX.m(hzm.M.hxr), '̰', 800));
			}
			ab = q.uh(q.L());
			NW("signature", (byte[])(object)ab);
			ac = DR();
			NW("data for h2 : hsMessages", (object)ac as byte[]);
			// Hash choice is MD5SHA1 for certificate type 1 and SHA1 otherwise, raised to SHA256
			// or SHA384 for type 1 when hxn is 1 or 2. TLS 1.3 takes it from the announced scheme
			// instead.
			ae = hzm.M.hxm.Dv() == 1;
			af = ae ? "MD5SHA1" : "SHA1";
			al = !ae || !(hzm.M.hxn == 1);
			if (!al)
			{
				af = "SHA256";
			}
			al = !ae || !(hzm.M.hxn == 2);
			if (!al)
			{
				af = "SHA384";
			}
			ah = null;
			al = !hzm.M.K();
			if (!al)
			{
				ah = u((byte[])null, hzm.M.hxl, (object)ac as byte[]);
			}
			else
			{
				al = !hzm.M.v();
				if (!al)
				{
					af = RwX.B(hzm.M.hxr);
					ah = hzm.M.g((object)ac as byte[], false);
				}
				else
				{
					ah = hzm.M.hxm.Dv() == 1 ? hzm.M.w((byte[])(object)ac) : ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.ya("SHA1"), (object)ac as byte[], 604, 586);
				}
				NW("toVerify", (byte[])(object)ah);
			}
			al = hzm.M.m((byte[])(object)ah, (object)ab as byte[], (object)af as string);
			if (!al)
			{
				ff("Could not validate client certificate verify message");
				throw new CodedException(276, "Could not verify certificate verify signature");
			}
			hyw = 8;
		}
		/// <summary>
		/// Dispatches ServerKeyExchange by the suite's kind: 1–2 ephemeral RSA, 11, 12 and 15
		/// ECDHE, 13–14 must not send one, and anything else DHE.
		/// </summary>
		private void Nd(Rvp q, int z)
		{
			ff("ServerKeyExchange message received");
			bool ab = hyw == 1;
			if (!ab)
			{
				fQ("ServerKeyExchange");
			}
			switch (hzm.M.hxp.i.Q())
			{
				case 1:
				case 2:
				NE(q, z);
				break;
				case 11:
				case 12:
				case 15:
				NG(q, z);
				break;
				case 13:
				case 14:
				fQ("ServerKeyExchange");
				break;
				default:
				NO(q, z);
				break;
			}
		}
		/// <summary>
		/// TLS 1.3 CertificateRequest on a client. It reads the context and a 2-byte scheme list,
		/// and picks the first scheme our certificate supports. Alert 40 follows if we support none
		/// at all, alert 109 if none match. Two more extension-style blocks are then consumed.
		/// </summary>
		private void NF(Rvp q, int z)
		{
			ff("CertificateRequest message received");
			byte ab;
			object ac;
			int ae, af;
			System.Collections.ArrayList ah;
			int al, am, ao;
			System.Collections.ArrayList aq;
			object ar, @as;
			System.Collections.ArrayList at;
			bool ax = hyw == 31;
			if (!ax)
			{
				fQ("CertificateRequest");
			}
			ab = q.P();
			z--;
			hzm.M.W = q.uh(ab);
			z -= ab;
			ac = new ObjectVector();
			ae = E(q, 2, 2, ac as ObjectVector);
			z -= ae;
			af = 0;
			ah = L(hyy, hzm.y);
			ax = !(((object)ah as ObjectVector).v() == 0);
			if (!ax)
			{
				N(40, TwoPartConcatProxy.B<string, string>("Invalid signature schemes: ", hzm.y, 'Ͼ', 1006));
			}
			al = 0;
			goto L4;
			L0: ;
			am = (int)(ac as ObjectVector).r(al);
			ao = 0;
			goto L2;
			L1: ;
			ax = !(am == (int)((ObjectVector)(object)ah).r(ao));
			if (!ax)
			{
				af = am;
				goto L3;
			}
			ao++;
			L2: ;
			ax = ao < ((object)ah as ObjectVector).v();
			if (ax)
			{
				goto L1;
			}
			L3: ;
			al++;
			L4: ;
			ax = al < ((ObjectVector)ac).v();
			if (ax)
			{
				goto L0;
			}
			ax = !(af == 0);
			if (!ax)
			{
				N(109, "No matching signature scheme.");
			}
			Pa(TwoPartConcatProxy.B<string, string>("Selected Tls13_OurSignatureScheme:", RwX.m(af), 'ű', 353));
			hzm.M.hxs = af;
			ax = z <= 0;
			if (!ax)
			{
				aq = new ObjectVector();
				ar = new ObjectVector();
				ae = f(q, 2, 0, 2, (object)aq as ObjectVector, ar as ObjectVector);
				z -= ae;
			}
			ax = z <= 0;
			if (!ax)
			{
				@as = new ObjectVector();
				at = new ObjectVector();
				ae = f(q, 2, 2, 2, @as as ObjectVector, (object)at as ObjectVector);
				z -= ae;
			}
			ax = z <= 0;
			if (!ax)
			{
				N(50, "Invalid ServerCertRequest size.");
			}
			hyw = 3;
			hzm.M.b = true;
		}
		/// <summary>
		/// Pre-1.3 CertificateRequest: certificate types and CA names are read and ignored, and
		/// only hzm.M.b is set so the client later sends Certificate and CertificateVerify.
		/// </summary>
		private void NB(Rvp q, int z)
		{
			ff("CertificateRequest message received");
			int ab;
			System.Array ac;
			int ae, af;
			bool ah = hyw == 1;
			if (!ah)
			{
				fQ("CertificateRequest");
			}
			ab = q.P() & 65535;
			ac = new int[ab];
			ae = 0;
			goto L1;
			L0: ;
			((int[])(object)ac)[ae] = q.P();
			ae++;
			L1: ;
			ah = ae < ab;
			if (ah)
			{
				goto L0;
			}
			af = q.L();
			q.uh(af);
			hzm.M.b = true;
		}
		/// <summary>
		/// ECDHE ServerKeyExchange. Only curve type 3 is accepted. The group id and point load a
		/// new EC key, and the bytes from the curve type to after the point are what the signature
		/// covers.
		/// </summary>
		private void NG(Rvp q, int z)
		{
			object ab = RwC.D();
			int ac = q.g();
			byte ae = q.P();
			int af;
			object ah;
			RwC al;
			int am, ao;
			System.Array aq;
			object ar;
			int @as;
			bool at = !(ae == 3);
			if (!at)
			{
				af = q.L() & 65535;
				ff(TwoPartConcatProxy.B<string, string>("Selected Group: ", RwX.yy(af), 'ĝ', 269));
				ah = q.uh(q.P() & 255);
				al = (Rwi)(object)(RwC)ab;
				((object)al as Rwi).m(af, false);
				((object)al as Rwi).so((byte[])ah);
			}
			else
			{
				throw new CodedException(ConcatProxy.K<object, object>("Unsupported curve type: ", (object)ae, 'ą', 'ź'));
			}
			am = q.g();
			ao = am - ac;
			aq = q.T(ac, ao);
			// Signed unless the suite is anonymous (fl()). TLS 1.2 reads a hash byte 1–6 (MD5
			// through SHA512) and a signature byte; earlier versions use MD5SHA1 or SHA1.
			at = hzm.M.hxp.i.fl();
			if (!at)
			{
				ar = hzm.M.hxp.i.fa() ? "MD5SHA1" : "SHA1";
				at = !hzm.M.S();
				if (!at)
				{
					@as = q.P();
					q.P();
					at = !(@as == 1);
					if (!at)
					{
						ar = "MD5";
					}
					else
					{
						at = !(@as == 2);
						if (!at)
						{
							ar = "SHA1";
						}
						else
						{
							at = !(@as == 3);
							if (!at)
							{
								ar = "SHA224";
							}
							else
							{
								at = !(@as == 4);
								if (!at)
								{
									ar = "SHA256";
								}
								else
								{
									at = !(@as == 5);
									if (!at)
									{
										ar = "SHA384";
									}
									else
									{
										at = !(@as == 6);
										if (!at)
										{
											ar = "SHA512";
										}
									}
								}
							}
						}
					}
				}
				this.a((object)aq as byte[], q, (string)ar);
			}
			hzm.M.j = (RwC)ab;
		}
		/// <summary>
		/// DHE ServerKeyExchange: p, g and the server value, each with a 2-byte length. A p shorter
		/// than 1024 bits is refused with alert 2/47 unless hzg is set; a 128-byte p has 1024 bits
		/// and passes.
		/// </summary>
		private void NO(Rvp q, int z)
		{
			object ab = RwC.K();
			int ac = q.g();
			((RwC)ab).H(q.uh(q.L()));
			((RwC)ab).K(q.uh(q.L()));
			((RwC)ab).so(q.uh(q.L()));
			int ae, af;
			object ah, al;
			int am;
			bool ao = hzg || !(((RwC)ab).C().Length * 8 < 1024);
			if (!ao)
			{
				NI(2, 47);
				throw new CodedException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			ae = q.g();
			af = ae - ac;
			ah = q.T(ac, af);
			ao = hzm.M.hxp.i.fl();
			if (!ao)
			{
				al = hzm.M.hxp.i.fa() ? "MD5SHA1" : "SHA1";
				ao = !hzm.M.S();
				if (!ao)
				{
					// TLS 1.2 scheme codes: 513 selects SHA1, 1025 SHA256 and 1537 SHA512; other
					// codes keep the suite default.
					am = q.L();
					ao = !hzm.M.hxp.i.fa();
					if (!ao)
					{
						al = "SHA256";
						ao = !(hzm.M.hxn == 2);
						if (!ao)
						{
							al = "SHA384";
						}
					}
					ao = !(am == 513);
					if (!ao)
					{
						al = "SHA1";
					}
					ao = !(am == 1025);
					if (!ao)
					{
						al = "SHA256";
					}
					ao = !(am == 1537);
					if (!ao)
					{
						al = "SHA512";
					}
				}
				this.a(ah as byte[], q, al as string);
			}
			hzm.M.j = (RwC)ab;
		}
		/// <summary>
		/// Ephemeral RSA ServerKeyExchange: modulus and exponent are signature-checked with the
		/// same hash rules as NO, then kept in hzm.M to encrypt the pre-master secret.
		/// </summary>
		private void NE(Rvp q, int z)
		{
			System.Security.Cryptography.RSAParameters ab;
			ab = default(System.Security.Cryptography.RSAParameters);
			int ac = q.g();
			ab.Modulus = q.uh(q.L());
			ab.Exponent = q.uh(q.L());
			int ae = q.g();
			System.Array af = q.T(ac, ae - ac);
			System.IConvertible ah = hzm.M.hxp.i.fa() ? "MD5SHA1" : "SHA1";
			int al;
			bool am = !hzm.M.S();
			if (!am)
			{
				al = q.L();
				am = !hzm.M.hxp.i.fa();
				if (!am)
				{
					ah = "SHA256";
					am = !(hzm.M.hxn == 2);
					if (!am)
					{
						ah = "SHA384";
					}
				}
				am = !(al == 513);
				if (!am)
				{
					ah = "SHA1";
				}
				am = !(al == 1025);
				if (!am)
				{
					ah = "SHA256";
				}
				am = !(al == 1537);
				if (!am)
				{
					ah = "SHA512";
				}
			}
			this.a((byte[])(object)af, q, (object)ah as string);
			hzm.M.K(ab);
		}
		/// <summary>
		/// ServerHelloDone on a client. It sends the whole client flight as one write: Certificate
		/// if requested, ClientKeyExchange, CertificateVerify if requested, then ChangeCipherSpec
		/// and Finished. The state becomes 8.
		/// </summary>
		private void fs(int q)
		{
			ff("ServerHelloDone message received");
			hyw = 8;
			this.ST();
			try
			{
				bool z = !hzm.M.b;
				if (!z)
				{
					DS();
				}
				Dj();
				z = !hzm.M.b;
				if (!z)
				{
					Do();
				}
				Sz();
				fz(hzm.M);
			}
			finally
			{
				this.SX();
			}
		}
		/// <summary>
		/// Checks the peer's Finished against the value computed with the peer label (v(false))
		/// over the transcript before it; a mismatch sends alert 2/40.
		/// </summary>
		private void NS(Rvp q, int z)
		{
			object ab;
			System.Array ac;
			object ae;
			bool af = hyw == 8;
			if (!af)
			{
				fQ("Finished");
			}
			ab = q.uh(z);
			NW("theirVerify", ab as byte[]);
			ac = hyv.v(false);
			NW("label", (object)ac as byte[]);
			ae = N(hyv, (byte[])(object)ac, false);
			NW("ourVerify", ae as byte[]);
			af = TextByteUtil.Bx((byte[])ae, (byte[])ab);
			if (!af)
			{
				NI(2, 40);
				throw new CodedException(286, "Could not verify the Finished message received");
			}
			ff("Finished message received and verified successfully");
		}
		/// <summary>
		/// Dispatches ClientKeyExchange by kind: 1–2 RSA, 11–15 EC, others DH.
		/// </summary>
		private void Nj(Rvp q, int z)
		{
			bool ab = hyw == 8 || hyw == 4;
			if (!ab)
			{
				fQ("ClientKeyExchange");
			}
			switch (hzm.M.hxp.i.Q())
			{
				case 1:
				case 2:
				Nq(q, z);
				break;
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				fM(q);
				break;
				default:
				NM(q, z);
				break;
			}
		}
		/// <summary>
		/// RSA ClientKeyExchange; TLS prefixes a 2-byte length (M.u()). If the decrypted pre-master
		/// does not start with the client's offered version, 48 random bytes replace it and no
		/// alert is sent, so a wrong value only shows as a Finished mismatch. The secret is wiped
		/// after use.
		/// </summary>
		private void Nq(Rvp q, int z)
		{
			ff("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int ab = z;
			System.Array ac;
			object ae;
			short af, ah;
			bool al = !hzm.M.u();
			if (!al)
			{
				ab = q.L();
			}
			ac = q.uh(ab);
			ae = hzm.M.Q((byte[])(object)ac);
			af = (byte)(hzm.M.hxj >> 8);
			ah = (byte)(hzm.M.hxj & 255);
			al = ((byte[])ae)[0] == af && (ae as byte[])[1] == ah;
			if (!al)
			{
				ae = EZd.yR(c);
				ff("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			Pf(ae as byte[]);
			PV((byte[])ae);
		}
		/// <summary>
		/// DH ClientKeyExchange; an empty public value, which would mean certificate-based DH, is
		/// refused.
		/// </summary>
		private void NM(Rvp q, int z)
		{
			ff("ClientKeyExchange with client's diffie-hellman public key received");
			System.Array ab = q.uh(q.L());
			System.Array ac;
			bool ae = ((byte[])(object)ab).Length == 0;
			if (!ae)
			{
				hzm.M.j.so((byte[])(object)ab);
			}
			else
			{
				ae = !(hzm.M.hxm == null);
				if (!ae)
				{
					throw new CodedException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new CodedException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			ac = hzm.M.j.MG();
			Pf(RwM.m((byte[])(object)ac));
			PV((object)ac as byte[]);
		}
		/// <summary>
		/// ECDH ClientKeyExchange; for kinds 13 and 14 our certificate's EC key becomes the private
		/// half.
		/// </summary>
		private void fM(Rvp q)
		{
			ff("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			int z = q.P() & 255;
			object ab = q.uh(z);
			object ac;
			System.Array ae;
			bool af = (ab as byte[]).Length == 0;
			if (!af)
			{
				hzm.M.j.so(ab as byte[]);
			}
			else
			{
				af = !(hzm.M.hxm == null);
				if (!af)
				{
					throw new CodedException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new CodedException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			af = hzm.M.hxp.i.Q() != 14 && !(hzm.M.hxp.i.Q() == 13);
			if (!af)
			{
				ac = (EcKeyParameters)RSv.Q(hyy);
				((Rwi)(object)hzm.M.j).S(ac as EcKeyParameters);
			}
			ae = hzm.M.j.MG();
			Pf((object)ae as byte[]);
			PV((object)ae as byte[]);
		}
		/// <summary>
		/// Completes a handshake: logs the negotiated parameters, drops the transcript, enters
		/// state 10, clears the retry flag and signals success through fP(null).
		/// </summary>
		private void Su()
		{
			System.Collections.IEnumerable q = "Negotiated SSL parameters:";
			q = TwoPartConcatProxy.B<string, string>((string)(object)q, " Protocol: ", 'ŵ', 357);
			object z;
			short ab = hyv.x;
			switch (ab)
			{
				case 768:
				q = TwoPartConcatProxy.B<string, string>((string)(object)q, "SSL3", '§', 183);
				break;
				case 769:
				q = TwoPartConcatProxy.B<string, string>((object)q as string, "TLS1", 'Θ', 904);
				break;
				case 770:
				q = TwoPartConcatProxy.B<string, string>((string)(object)q, "TLS1.1", 'ʆ', 662);
				break;
				case 771:
				q = TwoPartConcatProxy.B<string, string>((string)(object)q, "TLS1.2", '\u000E', 30);
				break;
			}
			z = hyv.hxp.i;
			object ac = (string)(object)q;
			object ae = new object[5];
			(ae as object[])[0] = ac;
			((object[])ae)[1] = " Cipher: ";
			(ae as object[])[2] = ((RwO)z).D();
			((object[])ae)[3] = " Cipher strength: ";
			((object[])ae)[4] = ((RwO)z).a() * 8;
			q = SystemCertificateStore.B(ae as object[], 'Ω', 909);
			bool af = (z as RwO).fh();
			if (!af)
			{
				q = RvB.J<string, string, string>((string)(object)q, " Hash: ", (z as RwO).fE(), 'Ƒ', 423);
				q = RvB.J<string, string, string>((object)q as string, " Hash Strength: ", TextByteUtil.Bq(((RwO)z).E(), 4), 'Ǉ', 497);
			}
			q = RvB.J<string, string, string>((object)q as string, " Key exchange: ", (z as RwO).g(), 'Ĵ', 258);
			q = string.Concat((object)(string)(object)q, (object)" Key exchange strength: ", (object)hyv.Q());
			ff((string)(object)q);
			hyx = null;
			hyw = 10;
			hyv.hxt = false;
			fP(null);
		}
		/// <summary>
		/// Out-of-order message: sends alert 2/10, logs, and aborts with 276.
		/// </summary>
		private void fQ(string q)
		{
			NI(2, 10);
			ff(RvB.J<string, string, string>("Unexpected ", q, " message received from peer. Aborting.", 'ʸ', 654));
			throw new CodedException(276, q);
		}
		/// <summary>
		/// Client start: the SSL2-format hello when SSL3 is enabled and TLS 1.3 is not, otherwise
		/// the normal ClientHello.
		/// </summary>
		private void Sh()
		{
			bool q = !this.SS() || Sc();
			if (!q)
			{
				this.SF();
			}
			else
			{
				Sb();
			}
		}
		/// <summary>
		/// Builds an SSL2-format ClientHello with 3-byte cipher specs and the session id. The
		/// challenge is the second half of the client random, and the first 16 bytes of the random
		/// are zeroed, which matches how fc right-aligns a 16-byte challenge.
		/// </summary>
		private void SF()
		{
			hyw = 0;
			hzd = null;
			hyx = new Rvp();
			RwZ al = this;
			object q, z, ab;
			int ac, ae;
			bool af;
			object ah = DG();
			al.hzm.M = ah as RwM;
			q = new Rvp();
			((Rvp)q).uY(0);
			(q as Rvp).uP(1);
			hzm.M.hxj = DT();
			(q as Rvp).uk(hzm.M.hxj);
			ff(DX());
			z = RwO.m(hzm.i, (int)hzm.M.hxj, hzg, hzb);
			ab = hzm.M.hxk;
			af = !((byte[])ab == null);
			if (!af)
			{
				ab = ComponentCore.gfr;
			}
			((Rvp)q).uY((z as int[]).Length * 3);
			(q as Rvp).uY((ab as byte[]).Length);
			((Rvp)q).uY(16);
			ac = 0;
			goto L1;
			L0: ;
			(q as Rvp).ux(((int[])z)[ac]);
			ac++;
			L1: ;
			af = ac < ((int[])z).Length;
			if (af)
			{
				goto L0;
			}
			ff(Pr(z as int[]));
			((Rvp)q).uu((byte[])ab);
			ac = 0;
			goto L3;
			L2: ;
			hzm.M.k[ac] = 0;
			ac++;
			L3: ;
			af = ac < 16;
			if (af)
			{
				goto L2;
			}
			((Rvp)q).w(hzm.M.k, 16, 16);
			ae = ((Rvp)q).se() - 2;
			// The 2-byte header is the length after itself with the top bit set, so 39 bytes give
			// 0x8027.
			ae = ae & 32767 | 32768;
			((Rvp)q).v(0, ae);
			hyx.w(((Rvp)q).J(), 2, (q as Rvp).se() - 2);
			fV((Rvp)q);
			ff("ClientHello (SSL2) message sent");
		}
		/// <summary>
		/// Sends a TLS ClientHello. A TLS 1.3 retry keeps the pending context and transcript;
		/// otherwise both are recreated. The version is DT's highest enabled one. Suites come from
		/// RwO.m, with 772 when 1.3 is enabled, and are kept in hzk for NT; compression offers
		/// method 0 only, and Sm adds extensions.
		/// </summary>
		private void Sb()
		{
			hyw = 0;
			hzd = null;
			object q, z;
			int ab;
			object ac;
			bool ae = hyx != null && Sc() && (hzm.M == null || hzm.M.hxt);
			if (!ae)
			{
				hyx = new Rvp();
				RwZ al = this;
				object af = DG();
				al.hzm.M = (RwM)af;
			}
			q = fY(1);
			hzm.M.hxj = DT();
			ae = hzi || hzm.M.hxt;
			if (!ae)
			{
				hzm.M.x = hzm.M.hxj;
			}
			((Rvp)q).uk(hzm.M.hxj);
			((Rvp)q).uu(hzm.M.k);
			ff(DX());
			ae = hzm.M.hxk == null;
			if (!ae)
			{
				((Rvp)q).uE(hzm.M.hxk.Length);
				(q as Rvp).uu(hzm.M.hxk);
			}
			else
			{
				((Rvp)q).uE(0);
			}
			string ao = hzm.i;
			int aq;
			if (!Sc())
			{
				aq = hzm.M.hxj;
			}
			else
			{
				aq = 772;
			}
			z = RwO.m(ao, aq, hzg, hzb);
			((Rvp)q).uY((z as int[]).Length * 2);
			RXH.a<System.Collections.ArrayList>(hzk, 620, 528);
			ab = 0;
			goto L1;
			L0: ;
			(q as Rvp).uY(((int[])z)[ab]);
			ListAddProxy.R<object, System.Collections.ArrayList>(hzk, (object)((int[])z)[ab], 761, 666);
			ab++;
			L1: ;
			ae = ab < ((int[])z).Length;
			if (ae)
			{
				goto L0;
			}
			ff(Pr(z as int[]));
			((Rvp)q).uE(1);
			((Rvp)q).uE(0);
			ac = Sm();
			ae = (ac as Rvp).se() <= 0;
			if (!ae)
			{
				(q as Rvp).uY((ac as Rvp).se());
				((Rvp)q).uu((ac as Rvp).r());
			}
			NW("ClientHello", (q as Rvp).r());
			fW(q as Rvp);
			ff("ClientHello message sent");
		}
		/// <summary>
		/// Writes one extension: 2-byte type, 2-byte body length, then ab behind a 1- or 2-byte
		/// length chosen by ac. Example: type 45, ab = 01, ac = 1 writes 00 2D 00 02 01 01.
		/// </summary>
		private void v(Rvp q, int z, byte[] ab, int ac)
		{
			q.uY(z);
			q.uY(ab.Length + ac);
			bool ae = !(ac == 1);
			if (!ae)
			{
				q.uE(ab.Length);
			}
			else
			{
				q.uY(ab.Length);
			}
			q.uu(ab);
		}
		/// <summary>
		/// Builds the ClientHello extension block; every part appends to q, and an empty result
		/// means the hello carries no extension block.
		/// </summary>
		private Rvp Sm()
		{
			object q = new Rvp();
			object z, ab, ac;
			System.Array ae;
			int af;
			object ah;
			int al;
			bool am;
			object ao, aq;
			System.Array ar, @as;
			object at;
			bool ax;
			System.Array ay, az, ba;
			object bb;
			// TLS 1.3 supported versions: 772, then 32535 down to 32530, then each enabled older
			// version, all kept in hzj for checking the ServerHello.
			bool bc = !Sc();
			if (!bc)
			{
				z = new Rvp();
				RXH.a<System.Collections.ArrayList>(hzj, 552, 596);
				((Rvp)z).uY(772);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)772, 151, 244);
				(z as Rvp).uY(32535);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32535, 489, 394);
				(z as Rvp).uY(32534);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32534, 692, 727);
				(z as Rvp).uY(32533);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32533, 583, 548);
				((Rvp)z).uY(32532);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32532, 638, 541);
				((Rvp)z).uY(32531);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32531, 974, 941);
				(z as Rvp).uY(32530);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)32530, 721, 690);
				bc = !this.Sk();
				if (!bc)
				{
					(z as Rvp).uY(771);
					ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)771, 1007, 908);
				}
				bc = !SA();
				if (!bc)
				{
					((Rvp)z).uY(770);
					ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)770, 485, 390);
				}
				bc = !SD();
				if (!bc)
				{
					((Rvp)z).uY(769);
					ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)769, 96, 3);
				}
				bc = !this.SS();
				if (!bc)
				{
					((Rvp)z).uY(n);
					ListAddProxy.R<object, System.Collections.ArrayList>(hzj, (object)n, 155, 248);
				}
				v(q as Rvp, 43, ((Rvp)z).r(), 1);
				ab = new Rvp();
				ac = new Rvp();
				ae = TextByteUtil.g(hzm.f, ",", true, false);
				RXH.a<System.Collections.ArrayList>(hzm.b, 1001, 917);
				RXH.a<System.Collections.ArrayList>(hzm.d, 343, 299);
				af = 0;
				goto L1;
				L0: ;
				ah = ((string[])(object)ae)[af];
				al = RwX.yx((string)ah);
				ListAddProxy.R<object, System.Collections.ArrayList>(hzm.d, (object)al, 968, 939);
				(ab as Rvp).uY(al);
				// Groups named in hzl get a key pair whose public part joins the key share; in a
				// retry only hxu's group does, and the loop stops there. All generated pairs stay
				// in hzm.b for NT.
				am = FRH.f<string, string>(hzl, (string)ah, 73, '\u0016');
				bc = !hzm.M.hxt;
				if (!bc)
				{
					am = al == hzm.M.hxu;
				}
				bc = !am;
				if (!bc)
				{
					bc = !PI(al);
					if (!bc)
					{
						ao = RwC.D();
						aq = (Rwi)(object)(RwC)ao;
						((Rwi)aq).m(al, true);
						((Rwi)aq).r();
					}
					else
					{
						ao = RwC.K();
						(ao as RwC).f(false, al, true);
					}
					ListAddProxy.R<object, System.Collections.ArrayList>(hzm.b, (RwC)ao, 782, 877);
					(ac as Rvp).uY(al);
					ar = ((RwC)ao).Mb();
					((Rvp)ac).uY(((object)ar as byte[]).Length);
					((Rvp)ac).uu((byte[])(object)ar);
					NW("send keyshare pbk", (byte[])(object)ar);
					bc = !hzm.M.hxt;
					if (!bc)
					{
						goto L2;
					}
				}
				af++;
				L1: ;
				bc = af < ((string[])(object)ae).Length;
				if (bc)
				{
					goto L0;
				}
				L2: ;
				v(q as Rvp, 10, (ab as Rvp).r(), 2);
				// After a retry the key share type is 51 or 40 depending on RwM.C(x, 32534).
				bc = !hzm.M.hxt || !RwM.C((int)hzm.M.x, 32534);
				if (!bc)
				{
					v(q as Rvp, 51, (ac as Rvp).r(), 2);
				}
				else
				{
					v(q as Rvp, 40, (ac as Rvp).r(), 2);
				}
				bc = !Sc() || !hzm.M.hxt || hzm.M.hxv == null;
				if (!bc)
				{
					v(q as Rvp, 44, hzm.M.hxv, 2);
				}
				z = new Rvp();
				ab = new Rvp();
				(ab as Rvp).uE(1);
				v(q as Rvp, 45, (ab as Rvp).r(), 1);
			}
			// Server name (type 0) only when PE accepts hzc: 2-byte list length, name type 0,
			// 2-byte name length, then the name.
			bc = !PE(hzc);
			if (!bc)
			{
				@as = TextByteUtil.HW(hzc);
				(q as Rvp).uY(0);
				((Rvp)q).uY(((byte[])(object)@as).Length + 1 + 2 + 2);
				((Rvp)q).uY(((byte[])(object)@as).Length + 1 + 2);
				((Rvp)q).uE(0);
				((Rvp)q).uY(((object)@as as byte[]).Length);
				((Rvp)q).uu((byte[])(object)@as);
			}
			bc = !Sc();
			if (!bc)
			{
				ab = new Rvp();
				at = TextByteUtil.g(hzm.y, ",", true, false);
				af = 0;
				goto L4;
				L3: ;
				(ab as Rvp).uY(RwX.C(((string[])at)[af]));
				af++;
				L4: ;
				bc = af < (at as string[]).Length;
				if (bc)
				{
					goto L3;
				}
				v(q as Rvp, 13, ((Rvp)ab).r(), 2);
			}
			else
			{
				// Before TLS 1.3 curves and point formats are offered only when some offered suite
				// needs them (RwO.gS).
				ax = RwO.gS(hzk);
				bc = !ax;
				if (!bc)
				{
					ab = new Rvp();
					ae = TextByteUtil.g(hzm.n, ",", true, false);
					af = 0;
					goto L6;
					L5: ;
					al = RwX.yx(((string[])(object)ae)[af]);
					(ab as Rvp).uY(al);
					af++;
					L6: ;
					bc = af < ((string[])(object)ae).Length;
					if (bc)
					{
						goto L5;
					}
					v(q as Rvp, 10, (ab as Rvp).r(), 2);
					(ab as Rvp).H();
					af = 0;
					goto L8;
					L7: ;
					((Rvp)ab).uE(hyr[af]);
					af++;
					L8: ;
					bc = af < hyr.Length;
					if (bc)
					{
						goto L7;
					}
					v((Rvp)q, 11, (ab as Rvp).r(), 1);
				}
				bc = !this.Sk() || TextByteUtil.ca(hze);
				if (!bc)
				{
					ay = Px(hze);
					bc = ((object)ay as byte[]).Length <= 0;
					if (!bc)
					{
						(q as Rvp).uY(13);
						(q as Rvp).uY(((byte[])(object)ay).Length + 2);
						(q as Rvp).uY(((byte[])(object)ay).Length);
						(q as Rvp).uu((byte[])(object)ay);
					}
				}
			}
			// Extension 16 lists the names from hzm.r, each behind a 1-byte length; names longer
			// than 255 are left out.
			bc = TextByteUtil.ca(hzm.r);
			if (!bc)
			{
				az = TextByteUtil.Bv(hzm.r, ",");
				bc = ((string[])(object)az).Length <= 0;
				if (!bc)
				{
					z = new Rvp();
					af = 0;
					goto L10;
					L9: ;
					bc = aR.h<string>(((string[])(object)az)[af], 'J', '/') <= 255;
					if (!bc)
					{
					}
					else
					{
						((Rvp)z).uP((byte)(aR.h<string>(((string[])(object)az)[af], 'ɖ', 'ȳ') & 255));
						((Rvp)z).uu(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(((object)az as string[])[af]));
					}
					af++;
					L10: ;
					bc = af < ((object)az as string[]).Length;
					if (bc)
					{
						goto L9;
					}
					ba = ((Rvp)z).r();
					((Rvp)q).uY(16);
					((Rvp)q).uY(((object)ba as byte[]).Length + 2);
					(q as Rvp).uY(((byte[])(object)ba).Length);
					((Rvp)q).uu((byte[])(object)ba);
				}
			}
			bb = (Rvp)q;
			return bb as Rvp;
		}
		/// <summary>
		/// Builds and sends ServerHello. Under TLS 1.3 it adds our key share (51 or 40), and for
		/// the RwM.C(x, 32533) form also supported versions, the 771 legacy version, session id and
		/// compression byte. Earlier versions add point formats when RwO.gn says the suite needs
		/// them.
		/// </summary>
		private void fg(RwM q)
		{
			bool z = RwM.C((int)q.x, 32533);
			object ab = fY(2);
			int ac;
			object ae, af;
			System.Array ah;
			int al, am;
			bool ao = !z;
			if (!ao)
			{
				(ab as Rvp).uY(771);
			}
			else
			{
				((Rvp)ab).uk(q.x);
			}
			((Rvp)ab).uu(q.F);
			ao = hzi && !z;
			if (!ao)
			{
				((Rvp)ab).uE(q.hxk.Length);
				((Rvp)ab).uu(q.hxk);
			}
			ac = q.hxp.i.fr();
			(ab as Rvp).uY(ac);
			ae = new Rvp();
			ao = !hzi;
			if (!ao)
			{
				ao = !z;
				if (!ao)
				{
					((Rvp)ab).uE(q.hxp.L());
				}
				((Rvp)ae).uY(RwM.C((int)q.x, 32534) ? 51 : 40);
				af = new Rvp();
				((Rvp)af).uY(q.j.w());
				ah = q.j.Mb();
				((Rvp)af).uY(((byte[])(object)ah).Length);
				((Rvp)af).uu((byte[])(object)ah);
				((Rvp)ae).uY(((Rvp)af).se());
				((Rvp)ae).uu((af as Rvp).r());
				(af as Rvp).H();
				ao = !z;
				if (!ao)
				{
					(af as Rvp).uk(q.x);
					(ae as Rvp).uY(43);
					(ae as Rvp).uY(((Rvp)af).se());
					((Rvp)ae).uu((af as Rvp).r());
				}
			}
			else
			{
				((Rvp)ab).uE(q.hxp.L());
				ao = !RwO.gn(ac);
				if (!ao)
				{
					af = new Rvp();
					al = 0;
					goto L1;
					L0: ;
					(af as Rvp).uE(hyr[al]);
					al++;
					L1: ;
					ao = al < hyr.Length;
					if (ao)
					{
						goto L0;
					}
					v(ae as Rvp, 11, (af as Rvp).r(), 1);
				}
			}
			am = ((Rvp)ae).se();
			ao = am <= 0;
			if (!ao)
			{
				((Rvp)ab).uY(am);
				(ab as Rvp).uu(((Rvp)ae).r());
			}
			fW((Rvp)ab);
			ff("ServerHello message sent");
		}
		private void Sp()
		{
			object q = fY(14);
			fW(q as Rvp);
			ff("ServerHelloDone message sent");
		}
		/// <summary>
		/// Sends CertificateRequest: types 1 and 2, TLS 1.2 pairs for sha256-rsa and sha1-dsa, then
		/// the trusted root names from Fs.T, stopping before 16384 bytes. The 2-byte total is
		/// patched after the loop, and the state becomes 3.
		/// </summary>
		private void SI()
		{
			object q = fY(13);
			(q as Rvp).uE(2);
			(q as Rvp).uE(1);
			(q as Rvp).uE(2);
			System.Array z;
			object ab;
			System.Collections.ArrayList ac;
			int ae, af, ah;
			object al;
			bool am = !hzm.M.S();
			if (!am)
			{
				z = Px("sha256-rsa,sha1-dsa");
				((Rvp)q).uY(((object)z as byte[]).Length);
				((Rvp)q).uu((object)z as byte[]);
			}
			ab = new RwZ.Fs();
			ac = (ab as RwZ.Fs).T();
			ae = ((Rvp)q).g();
			((Rvp)q).uY(0);
			af = 0;
			ah = 0;
			goto L1;
			L0: ;
			al = (byte[])((ObjectVector)(object)ac).r(ah);
			am = ((Rvp)q).g() + (al as byte[]).Length + 2 <= 16384;
			if (!am)
			{
				ff("CA certificates list exceeds 16K. The list will be truncated.");
				goto L2;
			}
			((Rvp)q).uY((al as byte[]).Length);
			((Rvp)q).uu(al as byte[]);
			af += ((byte[])al).Length + 2;
			ah++;
			L1: ;
			am = ah < ((object)ac as ObjectVector).v();
			if (am)
			{
				goto L0;
			}
			L2: ;
			((Rvp)q).v(ae, af);
			fW((Rvp)q);
			hyw = 3;
			ff("CertificateRequest message sent");
		}
		/// <summary>
		/// Sends ChangeCipherSpec and switches writing to the pending write context with a new
		/// sequence counter. A client keeps the session in hzm.P tagged with hzc, while a server
		/// stores it in the cache.
		/// </summary>
		private void Sz()
		{
			object q = new Rvp();
			(q as Rvp).uE(1);
			w((byte)20, hzm.M.x, (Rvp)q);
			bool z = !hzm.j;
			if (!z)
			{
				RwZ ac = this;
				object ab = hzm.M.C();
				ac.hzm.P = ab as TlsSessionEntry;
				hzm.P.L(hzc);
			}
			else
			{
				PY(hzm.M.C());
			}
			// A client that already has a context keeps it and swaps only the write side; a
			// server, or a client without one, adopts hzm.M whole.
			z = hzm.j && hyv != null;
			if (!z)
			{
				hyv = hzm.M;
			}
			hyv.hxq = hzm.M.hxq;
			hyv.hxq.S();
			ff("ChangeCipherSpec message sent. Switching write context");
		}
		/// <summary>
		/// Sends Finished computed with our own label (v(true)).
		/// </summary>
		private void fz(RwM q)
		{
			System.Array z = q.v(true);
			object ab = fY(20);
			((Rvp)ab).uu(N(q, (object)z as byte[], true));
			fW((Rvp)ab);
			ff("Finished message sent");
		}
		/// <summary>
		/// Installs the TLS 1.3 application keys and IVs from fK in both directions and restarts
		/// both sequence counters.
		/// </summary>
		private void Pt(RwM q)
		{
			q.hxp.E(q.hxp.i.fr());
			q.hxq.E(q.hxq.i.fr());
			q.r(q.n, q.U);
			q.D(q.q, q.t);
			q.y(q.U, q.t);
			q.hxp.S();
			q.hxq.S();
		}
		/// <summary>
		/// Sends an alert record of level q and description z, using the pending context's version
		/// when one exists, else the active one's.
		/// </summary>
		private void NI(int q, int z)
		{
			object ab = new Rvp(2);
			(ab as Rvp).uE(q);
			(ab as Rvp).uE(z);
			short ac = hzm.M != null ? hzm.M.x : hyv.x;
			w((byte)21, ac, (Rvp)ab);
		}
		private byte[] DR()
		{
			System.Array q = hyx.r();
			return (object)q as byte[];
		}
		/// <summary>
		/// Sends our Certificate message, using the chain from hyy.B() or just hyy after reporting
		/// a failure. A chain of more than one certificate is sent without its last entry. Entries
		/// are 3-byte-length DER; TLS 1.3 adds a request context and an empty extension block per
		/// entry, and with no certificate the list is empty.
		/// </summary>
		private void DS()
		{
			object q = fY(11);
			object z;
			System.Array ab;
			System.Exception ac;
			int ae;
			System.Array af;
			int ah;
			bool al = !hzi;
			if (!al)
			{
				((Rvp)q).uE(hzm.M.W == null ? 0 : hzm.M.W.Length);
				al = hzm.M.W == null;
				if (!al)
				{
					(q as Rvp).uu(hzm.M.W);
				}
			}
			al = !(hyy == null);
			if (!al)
			{
				((Rvp)q).ux(0);
			}
			else
			{
				z = new Rvp();
				ab = null;
				try
				{
					ab = hyy.B();
				}
				catch (CodedException ar)
				{
					ac = ar;
					this.T(279, "Could not get certificate chain for our certificate");
					System.Array am = new RSS[1];
					((RSS[])(object)am)[0] = hyy;
					ab = (RSS[])(object)am;
				}
				ae = 0;
				goto L1;
				L0: ;
				al = ae != ((RSS[])(object)ab).Length - 1 || !(ae > 0);
				if (!al)
				{
					goto L2;
				}
				af = ((object)ab as RSS[])[ae].DA();
				al = (byte[])(object)af == null || !(((object)af as byte[]).Length > 0);
				if (!al)
				{
					(z as Rvp).ux(((byte[])(object)af).Length);
					(z as Rvp).uu((byte[])(object)af);
					al = !hzi;
					if (!al)
					{
						ah = 0;
						((Rvp)z).uY(ah);
					}
				}
				ae++;
				L1: ;
				al = ae < ((RSS[])(object)ab).Length;
				if (al)
				{
					goto L0;
				}
				L2: ;
				((Rvp)q).ux(((Rvp)z).se());
				((Rvp)q).w(((Rvp)z).J(), 0, (z as Rvp).se());
			}
			fW((Rvp)q);
			ff("Certificate sent to peer");
		}
		/// <summary>
		/// Server key exchange by kind: 2 sends ephemeral RSA only when M.Z(), 5–10 DHE, 11, 12 and
		/// 15 ECDHE; other kinds send nothing.
		/// </summary>
		private void DD()
		{
			int q = hzm.M.hxp.i.Q();
			switch (q)
			{
				case 2:
				bool z = !hzm.M.Z();
				if (!z)
				{
					DA();
				}
				break;
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
				case 10:
				Dk();
				break;
				case 11:
				case 12:
				case 15:
				Dc();
				break;
			}
		}
		/// <summary>
		/// Generates a temporary RSA key and sends its modulus and exponent, signed over both
		/// randoms and the parameters.
		/// </summary>
		private void DA()
		{
			System.Security.Cryptography.RSAParameters q = RwM.Ke();
			object z = RwM.m(q.Modulus);
			object ab = RwM.m(q.Exponent);
			hzm.M.K(q);
			object ac = new Rvp(((byte[])z).Length + ((byte[])ab).Length + 4);
			(ac as Rvp).uY(((byte[])z).Length);
			((Rvp)ac).uu((byte[])z);
			((Rvp)ac).uY(((byte[])ab).Length);
			(ac as Rvp).uu(ab as byte[]);
			System.Array ae = (ac as Rvp).r();
			object af = fY(12);
			((Rvp)af).uu((object)ae as byte[]);
			bool ah = hzm.M.hxp.i.fa();
			System.IEquatable<string> al = ah ? "MD5SHA1" : "SHA1";
			System.IEquatable<string> am;
			System.Array ao;
			bool aq = !hzm.M.S();
			if (!aq)
			{
				am = "sha1";
				aq = !ah || !(hzm.M.hxn == 1);
				if (!aq)
				{
					am = "sha256";
					al = "SHA256";
				}
				aq = !ah || !(hzm.M.hxn == 2);
				if (!aq)
				{
					am = "sha384";
					al = "SHA384";
				}
				((Rvp)af).uu(Px(TwoPartConcatProxy.B<string, string>((string)(object)am, ah ? "-rsa" : "-dsa", 'Ĵ', 292)));
			}
			ao = NU((byte[])(object)ae, (object)al as string);
			(af as Rvp).uY(((byte[])(object)ao).Length);
			(af as Rvp).uu((object)ao as byte[]);
			fW(af as Rvp);
			ff("ServerKeyExchange message with ephemeral RSA keys sent");
		}
		/// <summary>
		/// Generates DH parameters from fj() and hzh, then sends p, g and our public value, signed
		/// unless the suite is anonymous.
		/// </summary>
		private void Dk()
		{
			object q = RwC.a();
			(q as RwC).f(hzm.M.hxp.i.fj(), hzh, false);
			object z = RwM.m((q as RwC).C());
			object ab = (q as RwC).Q();
			object ac = RwM.m((q as RwC).Mj());
			object ae = new Rvp(((byte[])z).Length + (ab as byte[]).Length + ((byte[])ac).Length + 6);
			((Rvp)ae).uY(((byte[])z).Length);
			((Rvp)ae).uu((byte[])z);
			((Rvp)ae).uY((ab as byte[]).Length);
			((Rvp)ae).uu((byte[])ab);
			(ae as Rvp).uY((ac as byte[]).Length);
			((Rvp)ae).uu((byte[])ac);
			object af = ((Rvp)ae).r();
			object ah = fY(12);
			((Rvp)ah).uu((byte[])af);
			bool al;
			System.ICloneable am;
			object ao;
			System.Array aq;
			bool ar = hzm.M.hxp.i.fl();
			if (!ar)
			{
				al = hzm.M.hxp.i.fa();
				am = al ? "MD5SHA1" : "SHA1";
				ar = !hzm.M.S();
				if (!ar)
				{
					ao = "sha1";
					ar = !al || !(hzm.M.hxn == 1);
					if (!ar)
					{
						ao = "sha256";
						am = "SHA256";
					}
					ar = !al || !(hzm.M.hxn == 2);
					if (!ar)
					{
						ao = "sha384";
						am = "SHA384";
					}
					((Rvp)ah).uu(Px(TwoPartConcatProxy.B<string, string>(ao as string, al ? "-rsa" : "-dsa", 'ź', 362)));
				}
				aq = NU((byte[])af, (object)am as string);
				(ah as Rvp).uY(((byte[])(object)aq).Length);
				((Rvp)ah).uu((object)aq as byte[]);
			}
			hzm.M.j = (RwC)q;
			fW((Rvp)ah);
			ff("ServerKeyExchange message with Diffie-Hellman keys sent");
		}
		/// <summary>
		/// Sends the prepared EC key as curve type 3, curve id and point. TLS 1.2 puts a hash byte
		/// (4, 5, or 2 for hxn 1, 2 or other) and a signature byte (3 for kind 11, else 1) before
		/// the signature.
		/// </summary>
		private void Dc()
		{
			object q = (Rwi)(object)hzm.M.j;
			((Rwi)q).r();
			object z = (q as Rwi).Mj();
			object ab = new Rvp();
			(ab as Rvp).uE(3);
			(ab as Rvp).uY((q as Rwi).D());
			(ab as Rvp).uE(((byte[])z).Length);
			((Rvp)ab).uu(z as byte[]);
			System.Array ac = ((Rvp)ab).r();
			object ae = fY(12);
			(ae as Rvp).uu((byte[])(object)ac);
			System.Collections.Generic.IEnumerable<char> af;
			int ah, al;
			System.Array am;
			bool ao = hzm.M.hxp.i.fl();
			if (!ao)
			{
				af = hzm.M.hxp.i.fa() ? "MD5SHA1" : "SHA1";
				ao = !hzm.M.S();
				if (!ao)
				{
					ao = !(hzm.M.hxn == 1);
					if (!ao)
					{
						ah = 4;
						af = "sha256";
					}
					else
					{
						ao = !(hzm.M.hxn == 2);
						if (!ao)
						{
							ah = 5;
							af = "sha384";
						}
						else
						{
							ah = 2;
							af = "sha1";
						}
					}
					ao = !(hzm.M.hxp.i.Q() == 11);
					if (!ao)
					{
						al = 3;
					}
					else
					{
						al = 1;
					}
					(ae as Rvp).uE(ah);
					(ae as Rvp).uE(al);
				}
				am = NU((object)ac as byte[], (object)af as string);
				(ae as Rvp).uY(((byte[])(object)am).Length);
				((Rvp)ae).uu((byte[])(object)am);
			}
			fW((Rvp)ae);
			ff("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}
		/// <summary>
		/// Client key exchange chosen by the write suite's kind, then the key block from the new
		/// master secret.
		/// </summary>
		private void Dj()
		{
			switch (hzm.M.hxq.i.Q())
			{
				case 1:
				case 2:
				DW();
				break;
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				Dv();
				break;
				default:
				Dq();
				break;
			}
			PD(hzm.M);
		}
		/// <summary>
		/// 48 random bytes with the offered version in the first two form the pre-master, which M.S
		/// encrypts into the message; it is turned into the master secret, then wiped.
		/// </summary>
		private void DW()
		{
			System.Array q = EZd.yR(c);
			((byte[])(object)q)[0] = (byte)(hzm.M.hxj >> 8);
			((object)q as byte[])[1] = (byte)(hzm.M.hxj & 255);
			Pf((object)q as byte[]);
			object z = fY(16);
			hzm.M.S((object)q as byte[], (Rvp)z);
			fW(z as Rvp);
			ff("ClientKeyExchange message with encrypted pre-master-secret sent");
			PV((byte[])(object)q);
		}
		/// <summary>
		/// ECDH ClientKeyExchange: new key pair, point behind a 1-byte length, shared secret into
		/// the master secret, then wiped.
		/// </summary>
		private void Dv()
		{
			hzm.M.j.N();
			object q = hzm.M.j.Mj();
			int z = (q as byte[]).Length;
			object ab = fY(16);
			((Rvp)ab).uE(z);
			(ab as Rvp).uu(q as byte[]);
			fW(ab as Rvp);
			ff("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
			object ac = hzm.M.j.MG();
			Pf((byte[])ac);
			PV((byte[])ac);
		}
		private void Dq()
		{
			hzm.M.j.N();
			object q = hzm.M.j.Mj();
			object z = fY(16);
			System.Array ab;
			// A public value of odd length is sent without its first byte.
			bool ac = (((byte[])q).Length & 1) == 0;
			if (!ac)
			{
				((Rvp)z).uY((q as byte[]).Length - 1);
				((Rvp)z).w(q as byte[], 1, (q as byte[]).Length - 1);
			}
			else
			{
				(z as Rvp).uY(((byte[])q).Length);
				(z as Rvp).uu((byte[])q);
			}
			fW((Rvp)z);
			ff("ClientKeyExchange message with Diffie-Hellman public key sent");
			ab = hzm.M.j.MG();
			Pf(RwM.m((byte[])(object)ab));
			PV((object)ab as byte[]);
		}
		/// <summary>
		/// Sends CertificateVerify only when we have a certificate. It signs a transcript hash made
		/// by u when M.K() holds, by g(…, true) under TLS 1.3, or else by MD5SHA1 or SHA1. TLS 1.2
		/// prefixes the hash/signature pair, TLS 1.3 our scheme hxs.
		/// </summary>
		private void Do()
		{
			object q, z;
			System.Array ab, ac;
			bool ae;
			System.Collections.IEnumerable af;
			bool ah = !(hyy == null);
			if (!ah)
			{
				return;
			}
			q = fY(15);
			z = DR();
			NW("Calc certificate verify, hsMessages:", z as byte[]);
			ab = null;
			ah = !hzm.M.K();
			if (!ah)
			{
				ab = u((byte[])null, hzm.M.hxl, (byte[])z);
			}
			else
			{
				ah = !hzm.M.v();
				if (!ah)
				{
					ab = hzm.M.g((byte[])z, true);
				}
				else
				{
					ab = hzm.M.hxo.Dv() == 1 ? hzm.M.w((byte[])z) : ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EZd.ya("SHA1"), (byte[])z, 345, 335);
				}
			}
			NW("Calc certificate verify, toVerify:", (byte[])(object)ab);
			ac = hzm.M.g((byte[])(object)ab);
			NW("Calc certificate verify, signature:", (object)ac as byte[]);
			ah = !hzm.M.S();
			if (!ah)
			{
				ae = hzm.M.hxo.Dv() == 1;
				af = "sha1";
				ah = !ae || !(hzm.M.hxn == 1);
				if (!ah)
				{
					af = "sha256";
				}
				ah = !ae || !(hzm.M.hxn == 2);
				if (!ah)
				{
					af = "sha384";
				}
				(q as Rvp).uu(Px(TwoPartConcatProxy.B<string, string>((string)(object)af, ae ? "-rsa" : "-dsa", 'Ĕ', 260)));
			}
			else
			{
				ah = !hzm.M.v();
				if (!ah)
				{
					((Rvp)q).uY(hzm.M.hxs);
				}
			}
			((Rvp)q).uY(((byte[])(object)ac).Length);
			((Rvp)q).uu((byte[])(object)ac);
			fW(q as Rvp);
		}
		/// <summary>
		/// Finished verify data for label z. It uses u when q.K() holds. Under TLS 1.3 it applies
		/// RwO.E of the cipher chosen by q.f(ab) to the transcript hash. Otherwise hyv.v derives it
		/// from master secret, label and transcript hash at the suite's fn() length.
		/// </summary>
		private byte[] N(RwM q, byte[] z, bool ab)
		{
			object ac = q.hxl;
			object ae = DR();
			NW("masterSecret", (byte[])ac);
			NW("data for hsMessages", ae as byte[]);
			System.Array af;
			object ah, al, am;
			bool ao = !q.K();
			if (!ao)
			{
				am = u(z, ac as byte[], ae as byte[]);
			}
			else
			{
				ao = !q.v();
				if (!ao)
				{
					af = q.w(ae as byte[]);
					NW("hash", (object)af as byte[]);
					ah = q.f(ab);
					NW("cipher hmac base key", ((RwO)ah).fW());
					am = (ah as RwO).E((byte[])(object)af);
				}
				else
				{
					al = q.w((byte[])ae);
					ah = q.hxq.i;
					ao = !(ah as RwO == null);
					if (!ao)
					{
						ah = q.hxp.i;
					}
					am = hyv.v(ac as byte[], z, al as byte[], ((RwO)ah).fn());
				}
			}
			return (byte[])am;
		}
		/// <summary>
		/// Two hash chains joined by RwX.y, MD5 then SHA1. Each inner hash covers transcript ab,
		/// label q if present, master z and pad RwO.huj or huk. Each outer hash covers z, pad hul
		/// or hum, and the inner result.
		/// </summary>
		private byte[] u(byte[] q, byte[] z, byte[] ab)
		{
			System.Security.Cryptography.ICryptoTransform ac = EnR.Q<string>("MD5", 895, 832);
			System.IDisposable ae = EnR.Q<string>("SHA1", 940, 915);
			object af = new Rvp();
			((Rvp)af).uu(ab);
			if (q != null)
			{
				((Rvp)af).uu(q);
			}
			((Rvp)af).uu(z);
			System.Array ah = u((object)ac as System.Security.Cryptography.HashAlgorithm, z, RwO.hul, K((object)ac as System.Security.Cryptography.HashAlgorithm, ((Rvp)af).r(), RwO.huj));
			object al = u((object)ae as System.Security.Cryptography.HashAlgorithm, z, RwO.hum, K((System.Security.Cryptography.HashAlgorithm)(object)ae, ((Rvp)af).r(), RwO.huk));
			object am = RwX.y((object)ah as byte[], al as byte[]);
			return am as byte[];
		}
		/// <summary>
		/// Master secret from pre-master q: PP adds label RwX.i when M.u(), PW uses none; both
		/// produce 48 bytes over client random then server random.
		/// </summary>
		private void Pf(byte[] q)
		{
			NW("pre-master-secret", q);
			hzm.M.hxl = hzm.M.u() ? PP(q) : PW(q);
			NW("master-secret", hzm.M.hxl);
			ff("Master Secret Key generated");
		}
		private byte[] PP(byte[] q)
		{
			object z = RwX.i;
			System.Array ab = hzm.M.k;
			NW("client-random", (object)ab as byte[]);
			System.Array ac = hzm.M.F;
			NW("server-random", (byte[])(object)ac);
			System.Array ae = RwX.y(z as byte[], (object)ab as byte[], (object)ac as byte[]);
			object af = hzm.M.K(q, (object)ae as byte[], c);
			return (byte[])af;
		}
		private byte[] PW(byte[] q)
		{
			object z = hzm.M.k;
			NW("client-random", (byte[])z);
			object ab = hzm.M.F;
			NW("server-random", ab as byte[]);
			object ac = RwX.y((byte[])z, ab as byte[]);
			System.Array ae = hzm.M.K(q, ac as byte[], c);
			return (byte[])(object)ae;
		}
		private byte[] K(System.Security.Cryptography.HashAlgorithm q, byte[] z, byte[] ab)
		{
			RSn.x<System.Security.Cryptography.HashAlgorithm>(q, 943, 987);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(q, z, 0, z.Length, z, 0, 'Ƙ', 413);
			RYO.l<System.Security.Cryptography.HashAlgorithm>(q, ab, 0, ab.Length, '̋', 781);
			object ac = EZd.yP(q);
			return ac as byte[];
		}
		private byte[] u(System.Security.Cryptography.HashAlgorithm q, byte[] z, byte[] ab, byte[] ac)
		{
			RSn.x<System.Security.Cryptography.HashAlgorithm>(q, 203, 191);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(q, z, 0, z.Length, z, 0, 'ɰ', 629);
			ETd.W<System.Security.Cryptography.HashAlgorithm>(q, ab, 0, ab.Length, ab, 0, '3', 54);
			q.TransformFinalBlock(ac, 0, ac.Length);
			object ae = EZd.yP(q);
			return (byte[])ae;
		}
		/// <summary>
		/// Creates a pending context with our role, version 769 until negotiated, and our
		/// certificate. It copies the current session id, peer certificate and master secret. A
		/// stored entry that is valid, allowed by hzm.u and matches hzc supplies id and master for
		/// resumption. The random is RMO.v()/1000 followed by uQ(28), stored by role.
		/// </summary>
		private RwM DG()
		{
			object q = new RwM();
			((RwM)q).h = hzm.j;
			((RwM)q).x = 769;
			((RwM)q).hxo = hyy;
			object z, ab;
			bool ac = hyv == null;
			if (!ac)
			{
				(q as RwM).hxk = hyv.hxk;
				(q as RwM).hxm = hyv.hxm;
				(q as RwM).hxl = hyv.hxl;
			}
			ac = hzm.P == null || !hzm.P.w();
			if (!ac)
			{
				ac = !hzm.u || !hzm.P.E(hzc);
				if (!ac)
				{
					((RwM)q).hxk = hzm.P.T();
					(q as RwM).hxl = hzm.P.f();
				}
			}
			z = new Rvp();
			((Rvp)z).ua(RMO.v() / 1000L);
			(z as Rvp).uQ(28);
			ac = !hzm.j;
			if (!ac)
			{
				(q as RwM).k = (z as Rvp).r();
			}
			else
			{
				((RwM)q).F = (z as Rvp).r();
			}
			ab = q as RwM;
			return (RwM)ab;
		}
		/// <summary>
		/// Expands the master secret into the key block over server random then client random, with
		/// label RwX.hwk or empty when q.K(). AEAD suites take 2 × (key + 4) bytes, both keys then
		/// two 4-byte implicit IVs, so 40 for 16-byte keys. Others take 256: MAC keys, keys and
		/// IVs, re-derived with hwl, hwm and hwn for fj() suites.
		/// </summary>
		private void PD(RwM q)
		{
			System.Array z = q.hxl;
			object ab = q.hxp.i;
			object ac = q.K() ? ComponentCore.gfr : RwX.hwk;
			System.Array ae = RwX.y(q.F, q.k);
			System.Array af;
			object ah, al, am, ao, aq;
			System.Array ar, @as;
			object at, ax;
			bool ay = !((RwO)ab).fh();
			if (!ay)
			{
				af = q.v((object)z as byte[], ac as byte[], (object)ae as byte[], 2 * (((RwO)ab).a() + 4));
				NW("Key Block", (object)af as byte[]);
				ah = new Rvp((object)af as byte[]);
				al = (ah as Rvp).uh((ab as RwO).a());
				am = (ah as Rvp).uh(((RwO)ab).a());
				ao = (ah as Rvp).uh(4);
				aq = ((Rvp)ah).uh(4);
				q.r(al as byte[], ComponentCore.gfr);
				q.D((byte[])am, ComponentCore.gfr);
				q.y((byte[])ao, aq as byte[]);
			}
			else
			{
				af = q.v((byte[])(object)z, ac as byte[], (object)ae as byte[], 256);
				NW("Key Block", (object)af as byte[]);
				ah = new Rvp((object)af as byte[]);
				ar = (ah as Rvp).uh(((RwO)ab).E());
				NW("Client MAC Key", (byte[])(object)ar);
				@as = ((Rvp)ah).uh(((RwO)ab).E());
				NW("Server MAC Key", (object)@as as byte[]);
				al = (ah as Rvp).uh(((RwO)ab).a());
				am = (ah as Rvp).uh(((RwO)ab).a());
				ay = !((RwO)ab).fj();
				if (!ay)
				{
					ae = RwX.y(q.k, q.F);
					al = q.v((byte[])al, RwX.hwl, (object)ae as byte[], (ab as RwO).K());
					am = q.v(am as byte[], RwX.hwm, (object)ae as byte[], ((RwO)ab).K());
					ah = new Rvp(q.v(ComponentCore.gfr, RwX.hwn, (object)ae as byte[], 2 * (ab as RwO).u()));
				}
				at = ((Rvp)ah).uh(((RwO)ab).u());
				ax = (ah as Rvp).uh((ab as RwO).u());
				NW("Client Encryption Key", (byte[])al);
				NW("Server Encryption Key", am as byte[]);
				NW("Client IV", (byte[])at);
				NW("server IV", (byte[])ax);
				q.B((object)ar as byte[], (object)@as as byte[]);
				q.r(al as byte[], at as byte[]);
				q.D((byte[])am, ax as byte[]);
			}
		}
		/// <summary>
		/// Accepts a server-chosen version when it is enabled; with TLS 1.3 enabled, 771 and any
		/// TLS 1.3 version also pass.
		/// </summary>
		private bool Ph(short q)
		{
			bool z;
			bool ab = q != n || !this.SS();
			if (!ab)
			{
				z = true;
			}
			else
			{
				ab = q != 769 || !SD();
				if (!ab)
				{
					z = true;
				}
				else
				{
					ab = q != 770 || !SA();
					if (!ab)
					{
						z = true;
					}
					else
					{
						ab = q != 771 || !this.Sk();
						if (!ab)
						{
							z = true;
						}
						else
						{
							ab = !Sc();
							if (!ab)
							{
								z = RwM.E(q) || q == 771;
							}
							else
							{
								z = false;
							}
						}
					}
				}
			}
			return z;
		}
		/// <summary>
		/// Validates a peer chain: validity period, then chaining to a trusted root via Fs.K. A
		/// client also checks the host name unless hzm.o's top bit is set, and under TLS 1.2 the
		/// leaf's signature algorithm against hze. Failures are reported; G may override through f,
		/// and a rejection sends alert 2/46 and throws.
		/// </summary>
		private bool NK(RSS q, ObjectVector z)
		{
			uint ab = RwX.hwq;
			System.Collections.Generic.IEnumerable<char> ac = "OK";
			int ae = q.Dt();
			System.IComparable af;
			int ah;
			object al, am;
			RSd ao;
			System.Runtime.InteropServices._Exception aq;
			System.Collections.IEnumerable ar;
			bool @as;
			System.IConvertible at;
			object ax;
			bool ay, az;
			bool ba = ae == 0;
			if (!ba)
			{
				ac = "A required certificate is not within its validity period.";
				ab = RwX.hwr;
			}
			af = "";
			ah = 0;
			goto L1;
			L0: ;
			al = (byte[])z.r(ah);
			// All certificates are joined as text (TextByteUtil.r with "CERTIFICATE",
			// CRLF-separated) so a longer chain reaches RSS as one string.
			ba = aR.h<string>((object)af as string, 'ʮ', 'ˋ') <= 0;
			if (!ba)
			{
				af = TwoPartConcatProxy.B<string, string>((object)af as string, "\r\n", 'ȵ', 549);
			}
			af = TwoPartConcatProxy.B<string, string>((string)(object)af, Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r((byte[])al, "CERTIFICATE")), 'ò', 226);
			ah++;
			L1: ;
			ba = ah < z.v();
			if (ba)
			{
				goto L0;
			}
			try
			{
				am = new RwZ.Fs();
				ao = q;
				ba = z.v() <= 1 || !(aR.h<string>((string)(object)af, 'Ķ', 'œ') > 0);
				if (!ba)
				{
					ao = new RSS(9, (string)(object)af, "", q.DG());
				}
				ba = ((RwZ.Fs)am).K((object)ao as RSS, hzm.E) == 0;
				if (!ba)
				{
					ab = RwX.hws;
					ac = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
				}
			}
			catch (System.Exception bd)
			{
				aq = bd;
				this.T(I, ConcatProxy.K<object, object>("Error verifying certificate chain: ", (object)aq as System.Exception, 'ι', 'φ'));
				ab = RwX.hws;
				ac = "Error verifying certificate chain.";
			}
			ba = !hzm.j;
			if (!ba)
			{
				ba = (hzm.o & 2147483648L) != 0L || (RwX.a(q.DG(), hzc) || RwX.L(q.De(), hzc));
				if (!ba)
				{
					ab = 275u;
					ac = "Server name does not match server certificate";
				}
				// Each known algorithm name maps to a hash and signature pair that D looks up in
				// hze; an unknown name aborts.
				ba = TextByteUtil.ca(hze) || !hzm.M.S() || q == null || q.AA() == null;
				if (!ba)
				{
					ar = SE.V<string>(q.AA(), 453, 501);
					@as = true;
					ba = !TextByteUtil.Be((object)ar as string, "sha1RSA");
					if (!ba)
					{
						@as = D(hze, "sha1", "rsa");
					}
					else
					{
						ba = !TextByteUtil.Be((string)(object)ar, "DATA_STRUCTURE");
						if (!ba)
						{
							@as = D(hze, "sha1", "dsa");
						}
						else
						{
							ba = !TextByteUtil.Be((object)ar as string, "dsa-with-sha256");
							if (!ba)
							{
								@as = D(hze, "sha256", "dsa");
							}
							else
							{
								ba = !TextByteUtil.Be((object)ar as string, "RSA_MD5");
								if (!ba)
								{
									@as = D(hze, "md5", "rsa");
								}
								else
								{
									ba = !TextByteUtil.Be((object)ar as string, "RSA_MD5RSA");
									if (!ba)
									{
										@as = D(hze, "md5", "rsa");
									}
									else
									{
										ba = !TextByteUtil.Be((object)ar as string, "RSA_SHA1RSA");
										if (!ba)
										{
											@as = D(hze, "sha1", "rsa");
										}
										else
										{
											ba = !TextByteUtil.Be((string)(object)ar, "RSA_SHA256RSA");
											if (!ba)
											{
												@as = D(hze, "sha256", "rsa");
											}
											else
											{
												ba = !TextByteUtil.Be((string)(object)ar, "RSA_SHA384RSA");
												if (!ba)
												{
													@as = D(hze, "sha384", "rsa");
												}
												else
												{
													ba = !TextByteUtil.Be((object)ar as string, "RSA_SHA512RSA");
													if (!ba)
													{
														@as = D(hze, "sha512", "rsa");
													}
													else
													{
														ba = !TextByteUtil.Be((object)ar as string, "RSA_SHA224RSA");
														if (!ba)
														{
															@as = D(hze, "sha224", "rsa");
														}
														else
														{
															ba = !TextByteUtil.Be((object)ar as string, "ECDSA_SHA1");
															if (!ba)
															{
																@as = D(hze, "sha1", "ecdsa");
															}
															else
															{
																ba = !TextByteUtil.Be((object)ar as string, "ECDSA_SHA224");
																if (!ba)
																{
																	@as = D(hze, "sha224", "ecdsa");
																}
																else
																{
																	ba = !TextByteUtil.Be((string)(object)ar, "ECDSA_SHA256");
																	if (!ba)
																	{
																		@as = D(hze, "sha256", "ecdsa");
																	}
																	else
																	{
																		ba = !TextByteUtil.Be((string)(object)ar, "ECDSA_SHA384");
																		if (!ba)
																		{
																			@as = D(hze, "sha384", "ecdsa");
																		}
																		else
																		{
																			ba = !TextByteUtil.Be((string)(object)ar, "ECDSA_SHA512");
																			if (!ba)
																			{
																				@as = D(hze, "sha512", "ecdsa");
																			}
																			else
																			{
																				ac = RvB.J<string, string, string>("Unrecognized server certificate signature algorithm (", (object)ar as string, ").", '\u007F', 73);
																				ff((object)ac as string);
																				throw new CodedException(I, (object)ac as string);
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					ba = @as;
					if (!ba)
					{
						ac = FL.t<string, string, string, string>("Unsupported certificate signature algorithm (", (string)(object)ar, "). Supported signature algorithms: ", hze, 56, 'l');
						ff((object)ac as string);
						throw new CodedException(I, (string)(object)ac);
					}
				}
			}
			at = hzm.j ? "Server" : "Client";
			ba = ab == RwX.hwq;
			if (!ba)
			{
				System.Array bb = new string[6];
				((string[])(object)bb)[0] = "Error verifying ";
				((object)bb as string[])[1] = (object)at as string;
				((object)bb as string[])[2] = " certificate: ";
				((string[])(object)bb)[3] = TextByteUtil.SD(ab, 4, true);
				((string[])(object)bb)[4] = " ";
				((string[])(object)bb)[5] = (object)ac as string;
				ax = EkR.f((string[])(object)bb, 'Ƿ', 465);
				ff((string)ax);
				this.T(I, (string)ax);
			}
			ay = this.f(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin((object)af as string), q, ab, (string)(object)ac);
			ba = ay;
			if (!ba)
			{
				NI(2, 46);
				ff(((object)at as string) + " certificate validation failed. Aborting connection...");
				throw new CodedException(I, (string)(object)at + " certificate validation failed. Connection aborted.");
			}
			az = ay;
			return az;
		}
		/// <summary>
		/// Appends the MAC of body q with sequence ab and type ac, computed with the write context.
		/// </summary>
		private void Q(byte[] q, Rvp z, long ab, byte ac)
		{
			System.Array ae = this.d(hyv.hxq, q, 0, q.Length, ab, ac);
			z.uu((byte[])(object)ae);
		}
		/// <summary>
		/// MAC form: r when hyv.u(), else X.
		/// </summary>
		private byte[] d(RYk q, byte[] z, int ab, int ac, long ae, byte af)
		{
			System.Array ah;
			bool al = !hyv.u();
			if (!al)
			{
				ah = r(q, z, ab, ac, ae, af);
			}
			else
			{
				ah = X(q, z, ab, ac, ae, af);
			}
			return (byte[])(object)ah;
		}
		/// <summary>
		/// MAC input is the 8-byte sequence, type, version hyv.x, 2-byte length and data (13 + ac
		/// bytes), processed by the cipher's E.
		/// </summary>
		private byte[] r(RYk q, byte[] z, int ab, int ac, long ae, byte af)
		{
			object ah = new Rvp(13 + ac);
			((Rvp)ah).uF(ae);
			((Rvp)ah).uP(af);
			((Rvp)ah).uk(hyv.x);
			((Rvp)ah).uY(ac);
			(ah as Rvp).w(z, ab, ac);
			System.Array al = q.i.E(((Rvp)ah).r());
			return (byte[])(object)al;
		}
		/// <summary>
		/// Two-pass MAC: hash of secret, pad fo(), sequence, type, length and data, then hash of
		/// secret, pad fb() and that result; no version field.
		/// </summary>
		private byte[] X(RYk q, byte[] z, int ab, int ac, long ae, byte af)
		{
			object ah = q.i;
			object al = ((RwO)ah).fW();
			System.Array am = (ah as RwO).fo();
			object ao = new Rvp(((byte[])al).Length + 8 + 1 + 2 + ac + ((byte[])(object)am).Length);
			((Rvp)ao).uu((byte[])al);
			((Rvp)ao).uu((object)am as byte[]);
			((Rvp)ao).uF(ae);
			((Rvp)ao).uP(af);
			(ao as Rvp).uY(ac);
			((Rvp)ao).w(z, ab, ac);
			object aq = ((RwO)ah).fE();
			System.Array ar = Nr(aq as string, (ao as Rvp).r());
			System.Array @as = RwX.y((byte[])al, (ah as RwO).fb(), (object)ar as byte[]);
			object at = Nr(aq as string, (object)@as as byte[]);
			return (byte[])at;
		}
		private static byte[] Nr(string q, byte[] z)
		{
			System.Array ab = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(EnR.Q<string>(q, 396, 435), z, 603, 589);
			return (byte[])(object)ab;
		}
		/// <summary>
		/// Checks a ServerKeyExchange signature over client random, server random and parameters q
		/// against the 2-byte-length signature that follows in z. Failure sends alert 1/40 and
		/// throws.
		/// </summary>
		private void a(byte[] q, Rvp z, string ab)
		{
			System.Array ac = RwX.y(hzm.M.k, hzm.M.F, q);
			object ae = this.g(ab);
			ac = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>((System.Security.Cryptography.HashAlgorithm)ae, (object)ac as byte[], 377, 367);
			object af = z.uh(z.L());
			bool ah = hzm.M.m((object)ac as byte[], (byte[])af, ab);
			if (!ah)
			{
				NI(1, 40);
				throw new CodedException(276, "Failed to verify key exchange signature");
			}
		}
		/// <summary>
		/// Signs client random, server random and q with our key, using the hash named by z.
		/// </summary>
		private byte[] NU(byte[] q, string z)
		{
			System.Array ab = RwX.y(hzm.M.k, hzm.M.F, q);
			ab = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(this.g(z), (object)ab as byte[], 990, 968);
			System.Array ac = hzm.M.g((object)ab as byte[]);
			return (object)ac as byte[];
		}
		/// <summary>
		/// Random 32-byte session id.
		/// </summary>
		private byte[] De()
		{
			System.Array q = EZd.yR(32);
			return (byte[])(object)q;
		}
		/// <summary>
		/// Overwrites secret material with zeros once it is no longer needed.
		/// </summary>
		private void PV(byte[] q)
		{
			int z = 0;
			goto L1;
			L0: ;
			q[z] = 0;
			z++;
			L1: ;
			bool ab = z < q.Length;
			if (ab)
			{
				goto L0;
			}
		}
		private void PY(TlsSessionEntry q)
		{
			bool z = hza == null;
			if (!z)
			{
				hza.C(q);
			}
		}
		private TlsSessionEntry Po(byte[] q)
		{
			object z;
			bool ab = hza == null;
			if (!ab)
			{
				z = hza.N(q);
			}
			else
			{
				z = null;
			}
			return z as TlsSessionEntry;
		}
		/// <summary>
		/// Highest enabled version: 771 when TLS 1.2 or 1.3 is on, then 770, 769 and 768; with none
		/// enabled it throws.
		/// </summary>
		private short DT()
		{
			short q;
			bool z = !this.Sk() && !Sc();
			if (!z)
			{
				q = 771;
			}
			else
			{
				z = !SA();
				if (!z)
				{
					q = 770;
				}
				else
				{
					z = !SD();
					if (!z)
					{
						q = 769;
					}
					else
					{
						z = !this.SS();
						if (!z)
						{
							q = n;
						}
						else
						{
							throw new CodedException(278, "No supported protocol versions enabled");
						}
					}
				}
			}
			return q;
		}
		/// <summary>
		/// Lowers a peer version to the highest enabled one at or below it; below 768 it throws. A
		/// result of 768 with SSL3 off sends alert 2/40 and throws. Example: 771 with only TLS1.0
		/// enabled drops to 770, then to 769.
		/// </summary>
		private short Pb(short q)
		{
			short z;
			bool ab = q >= n;
			if (!ab)
			{
				throw new CodedException(278, "SSL 2.0 not supported");
			}
			ab = q <= 771;
			if (!ab)
			{
				q = 771;
			}
			ab = q <= 770 || this.Sk() || Sc();
			if (!ab)
			{
				q = 770;
			}
			ab = q <= 769 || SA() || this.Sk() || Sc();
			if (!ab)
			{
				q = 769;
			}
			ab = q <= n || SD() || SA() || this.Sk() || Sc();
			if (!ab)
			{
				q = n;
			}
			ab = q != n || this.SS();
			if (!ab)
			{
				NI(2, 40);
				throw new CodedException(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			z = q;
			return z;
		}
		/// <summary>
		/// True only for non-empty text on which ngd.b throws; decides whether hzc goes out as a
		/// server name.
		/// </summary>
		internal static bool PE(string q)
		{
			bool z;
			bool ab = q != null && aR.h<string>(q, 'Ñ', '´') != 0;
			if (!ab)
			{
				z = false;
			}
			else
			{
				try
				{
					ngd.b<string>(q, 656, 'ʓ');
					z = false;
				}
				catch
				{
					z = true;
				}
			}
			return z;
		}
		/// <summary>
		/// Turns "hash-sig" entries into byte pairs. Hash codes are none 0, md5 1, sha1 2, sha224
		/// 3, sha256 4, sha384 5, sha512 6 and all 255; signature codes are anonymous 0, rsa 1, dsa
		/// 2, ecdsa 3 and all 255. Malformed or unknown entries are skipped; "sha256-rsa" gives 04
		/// 01.
		/// </summary>
		internal static byte[] Px(string q)
		{
			System.Array z = TextByteUtil.g(q, ",", true, true);
			object ab = new ByteArrayBuilder();
			int ac = 0;
			goto L1;
			L0: ;
			object ae = TextByteUtil.g(((string[])(object)z)[ac], "-", true, true);
			int af, ah;
			object al, am, ao;
			bool aq = !(((string[])ae).Length == 2);
			if (!aq)
			{
				af = -1;
				ah = -1;
				al = Http2ConnectionState.T<string>(SE.V<string>((ae as string[])[0], 668, 684), 736, 'ˇ');
				am = Http2ConnectionState.T<string>(SE.V<string>(((string[])ae)[1], 977, 993), 378, 'ŝ');
				aq = !StringEqualsProxy.Q<string, string>(al as string, "none", 644, 702);
				if (!aq)
				{
					af = 0;
				}
				else
				{
					aq = !StringEqualsProxy.Q<string, string>(al as string, "md5", 210, 232);
					if (!aq)
					{
						af = 1;
					}
					else
					{
						aq = !StringEqualsProxy.Q<string, string>((string)al, "sha1", 90, 96);
						if (!aq)
						{
							af = 2;
						}
						else
						{
							aq = !StringEqualsProxy.Q<string, string>(al as string, "sha224", 327, 381);
							if (!aq)
							{
								af = 3;
							}
							else
							{
								aq = !StringEqualsProxy.Q<string, string>((string)al, "sha256", 304, 266);
								if (!aq)
								{
									af = 4;
								}
								else
								{
									aq = !StringEqualsProxy.Q<string, string>(al as string, "sha384", 206, 244);
									if (!aq)
									{
										af = 5;
									}
									else
									{
										aq = !StringEqualsProxy.Q<string, string>((string)al, "sha512", 1007, 981);
										if (!aq)
										{
											af = 6;
										}
										else
										{
											aq = !StringEqualsProxy.Q<string, string>((string)al, "all", 586, 624);
											if (!aq)
											{
												af = 255;
											}
										}
									}
								}
							}
						}
					}
				}
				aq = !StringEqualsProxy.Q<string, string>((string)am, "anonymous", 836, 894);
				if (!aq)
				{
					ah = 0;
				}
				else
				{
					aq = !StringEqualsProxy.Q<string, string>((string)am, "rsa", 584, 626);
					if (!aq)
					{
						ah = 1;
					}
					else
					{
						aq = !StringEqualsProxy.Q<string, string>((string)am, "dsa", 127, 69);
						if (!aq)
						{
							ah = 2;
						}
						else
						{
							aq = !StringEqualsProxy.Q<string, string>(am as string, "ecdsa", 162, 152);
							if (!aq)
							{
								ah = 3;
							}
							else
							{
								aq = !StringEqualsProxy.Q<string, string>(am as string, "all", 499, 457);
								if (!aq)
								{
									ah = 255;
								}
							}
						}
					}
				}
				aq = af < 0 || ah < 0;
				if (!aq)
				{
					ByteArrayBuilder at = (ByteArrayBuilder)ab;
					object ar = new byte[2];
					(ar as byte[])[0] = (byte)af;
					(ar as byte[])[1] = (byte)ah;
					at.m(ar as byte[]);
				}
			}
			ac++;
			L1: ;
			aq = ac < ((string[])(object)z).Length;
			if (aq)
			{
				goto L0;
			}
			ao = (ab as ByteArrayBuilder).D();
			return ao as byte[];
		}
		/// <summary>
		/// True when some entry of q matches hash z and signature ab, with "all" matching anything
		/// on either side; entries are split on "-" as in Px.
		/// </summary>
		internal static bool D(string q, string z, string ab)
		{
			System.Array ac = TextByteUtil.g(q, ",", true, true);
			bool ae = false;
			bool af = false;
			int ah = 0;
			goto L1;
			L0: ;
			System.Array al = TextByteUtil.g(((object)ac as string[])[ah], "-", true, true);
			System.Collections.Generic.IEnumerable<char> am;
			System.IComparable<string> ao;
			bool aq;
			bool ar = !(((string[])(object)al).Length == 2);
			if (!ar)
			{
				am = Http2ConnectionState.T<string>(SE.V<string>(((string[])(object)al)[0], 294, 278), 375, 'Ő');
				ao = Http2ConnectionState.T<string>(SE.V<string>(((object)al as string[])[1], 263, 311), 756, '˓');
				ar = ae;
				if (!ar)
				{
					ar = !StringEqualsProxy.Q<string, string>((object)am as string, "none", 775, 829) || !StringEqualsProxy.Q<string, string>((object)am as string, z, 4, 62);
					if (!ar)
					{
						ae = true;
					}
					else
					{
						ar = !StringEqualsProxy.Q<string, string>((string)(object)am, "md5", 1010, 968) || !StringEqualsProxy.Q<string, string>((string)(object)am, z, 596, 622);
						if (!ar)
						{
							ae = true;
						}
						else
						{
							ar = !StringEqualsProxy.Q<string, string>((object)am as string, "sha1", 804, 798) || !StringEqualsProxy.Q<string, string>((object)am as string, z, 1015, 973);
							if (!ar)
							{
								ae = true;
							}
							else
							{
								ar = !StringEqualsProxy.Q<string, string>((string)(object)am, "sha224", 98, 88) || !StringEqualsProxy.Q<string, string>((string)(object)am, z, 881, 843);
								if (!ar)
								{
									ae = true;
								}
								else
								{
									ar = !StringEqualsProxy.Q<string, string>((string)(object)am, "sha256", 783, 821) || !StringEqualsProxy.Q<string, string>((string)(object)am, z, 992, 986);
									if (!ar)
									{
										ae = true;
									}
									else
									{
										ar = !StringEqualsProxy.Q<string, string>((string)(object)am, "sha384", 294, 284) || !StringEqualsProxy.Q<string, string>((string)(object)am, z, 651, 689);
										if (!ar)
										{
											ae = true;
										}
										else
										{
											ar = !StringEqualsProxy.Q<string, string>((object)am as string, "sha512", 258, 312) || !StringEqualsProxy.Q<string, string>((string)(object)am, z, 303, 277);
											if (!ar)
											{
												ae = true;
											}
											else
											{
												ar = !StringEqualsProxy.Q<string, string>((string)(object)am, "all", 725, 751);
												if (!ar)
												{
													ae = true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				ar = af;
				if (!ar)
				{
					ar = !StringEqualsProxy.Q<string, string>((object)ao as string, "anonymous", 809, 787) || !StringEqualsProxy.Q<string, string>((string)(object)ao, ab, 865, 859);
					if (!ar)
					{
						af = true;
					}
					else
					{
						ar = !StringEqualsProxy.Q<string, string>((string)(object)ao, "rsa", 1009, 971) || !StringEqualsProxy.Q<string, string>((string)(object)ao, ab, 867, 857);
						if (!ar)
						{
							af = true;
						}
						else
						{
							ar = !StringEqualsProxy.Q<string, string>((string)(object)ao, "dsa", 624, 586) || !StringEqualsProxy.Q<string, string>((string)(object)ao, ab, 221, 231);
							if (!ar)
							{
								af = true;
							}
							else
							{
								ar = !((object)ao as string).Equals("ecdsa") || !((object)ao as string).Equals(ab);
								if (!ar)
								{
									af = true;
								}
								else
								{
									ar = !((object)ao as string).Equals("all");
									if (!ar)
									{
										af = true;
									}
								}
							}
						}
					}
				}
				ar = !ae || !af;
				if (!ar)
				{
					goto L2;
				}
			}
			ah++;
			L1: ;
			ar = ah < ((object)ac as string[]).Length;
			if (ar)
			{
				goto L0;
			}
			L2: ;
			aq = !ae ? false : af;
			return aq;
		}
		/// <summary>
		/// Log text listing each suite name from RwO.v, one per row.
		/// </summary>
		internal static string Pr(int[] q)
		{
			object z = new Riw();
			((Riw)z).Fz("Cipher Suites:\r\n    ");
			int ab = 0;
			goto L1;
			L0: ;
			object ac;
			bool ae = ab <= 0;
			if (!ae)
			{
				((Riw)z).Fz(";\r\n    ");
			}
			((Riw)z).Fz(RwO.v(q[ab]));
			ab++;
			L1: ;
			ae = ab < q.Length;
			if (ae)
			{
				goto L0;
			}
			ac = ((Riw)z).B();
			return ac as string;
		}
		/// <summary>
		/// Log text naming a version; TLS 1.3 versions are recognised through RwM.E.
		/// </summary>
		internal static string Pl(int q)
		{
			object z = new Riw();
			((Riw)z).Fz("Selected TLS Version: ");
			System.IEquatable<string> ab;
			int ac = q;
			switch (ac)
			{
				case 771:
				(z as Riw).Fz("TLS1.2");
				break;
				case 770:
				((Riw)z).Fz("TLS1.1");
				break;
				case 769:
				((Riw)z).Fz("TLS1.0");
				break;
				case 768:
				((Riw)z).Fz("SSL3.0");
				break;
				default:
				bool ae = !RwM.E((short)(q & 65535));
				if (!ae)
				{
					((Riw)z).Fz("TLS1.3");
				}
				else
				{
					((Riw)z).Fz(StringConcatProxy.K<object, object, object>("Unknown (", (object)q, ")", 'β', 994));
				}
				break;
			}
			ab = (z as Riw).B();
			return (object)ab as string;
		}
		/// <summary>
		/// Log text listing the enabled versions from highest to lowest.
		/// </summary>
		internal string DX()
		{
			object q = new Riw();
			(q as Riw).Fz("Enabling TLS versions: ");
			object z;
			bool ab = !Sc();
			if (!ab)
			{
				(q as Riw).Fz("TLS1.3 ");
			}
			ab = !this.Sk();
			if (!ab)
			{
				((Riw)q).Fz("TLS1.2 ");
			}
			ab = !SA();
			if (!ab)
			{
				(q as Riw).Fz("TLS1.1 ");
			}
			ab = !SD();
			if (!ab)
			{
				((Riw)q).Fz("TLS1.0 ");
			}
			ab = !this.SS();
			if (!ab)
			{
				((Riw)q).Fz("SSL3.0");
			}
			z = (q as Riw).B();
			return z as string;
		}
		/// <summary>
		/// Debug log, only when hzm.Q is on.
		/// </summary>
		internal void Pa(string q)
		{
			bool z = hzm.Q;
			if (!z)
			{
			}
			else
			{
				ff(TwoPartConcatProxy.B<string, string>("==", q, '\u0095', 133));
			}
		}
		/// <summary>
		/// Debug hex dump when hzm.Q is on: a header with the byte count, then 16 bytes per row as
		/// hex pairs with their printable ASCII (others as '.'). A short final row is padded with
		/// three spaces per missing byte so the text column stays aligned.
		/// </summary>
		internal void NW(string q, byte[] z)
		{
			System.IConvertible ab;
			object ac;
			System.ICloneable ae;
			int af;
			bool ah = hzm.Q;
			if (!ah)
			{
			}
			else
			{
				object al = new object[5];
				((object[])al)[0] = "==";
				(al as object[])[1] = q;
				(al as object[])[2] = "==(";
				((object[])al)[3] = z.Length;
				(al as object[])[4] = " bytes)\r\n";
				ab = SystemCertificateStore.B(al as object[], 'Ϯ', 970);
				ac = "0123456789ABCDEF";
				ae = "";
				af = 0;
				goto L1;
				L0: ;
				al = new object[4];
				(al as object[])[0] = (object)ab as string;
				(al as object[])[1] = RBg.m<string>((string)ac, (z[af] & 255) >> 4, 'Ϋ', 'Χ');
				((object[])al)[2] = RBg.m<string>((string)ac, z[af] & 15, 'Ą', 'Ĉ');
				(al as object[])[3] = " ";
				ab = SystemCertificateStore.B((object[])al, 'ǋ', 495);
				ah = z[af] >= 32 && !(z[af] > 126);
				if (!ah)
				{
					ae = ConcatProxy.K<object, object>((string)(object)ae, (object)'.', 'ő', 'Į');
				}
				else
				{
					ae = ConcatProxy.K<object, object>((string)(object)ae, (object)(char)z[af], 'Đ', 'ů');
				}
				ah = !((af + 1) % 16 == 0);
				if (!ah)
				{
					ab = FL.t<string, string, string, string>((object)ab as string, "    ", (string)(object)ae, "\r\n", 103, '3');
					ae = "";
				}
				af++;
				L1: ;
				ah = af < z.Length;
				if (ah)
				{
					goto L0;
				}
				ah = aR.h<string>((object)ae as string, '\u0007', 'b') <= 0;
				if (!ah)
				{
					af = 0;
					goto L3;
					L2: ;
					ab = TwoPartConcatProxy.B<string, string>((object)ab as string, "   ", 'ʝ', 653);
					af++;
					L3: ;
					ah = af < 16 - ((string)(object)ae).Length;
					if (ah)
					{
						goto L2;
					}
					ab = (string)(object)ab + "    " + (string)(object)ae;
				}
				ff((string)(object)ab);
			}
		}
        /// <summary>
        /// Groups 23, 24 and 25 use the EC key class in v and Sm.
        /// </summary>
        public static bool PI(int q)
		{
			bool z = q == 23 || q == 24 || q == 25;
			return z;
		}
		/// <summary>
		/// Point formats become the single code 0 and hys becomes 1 &lt;&lt; 30.
		/// </summary>
		static RwZ()
		{
            System.Array q = new int[1];
            hyr = (object)q as int[];
            hys = 1073741824L;
        }
		/// <summary>
		/// Certificate store helper: checks chains through RCL and lists trusted root names. RCL
		/// calls back into x and d, which record results in f.
		/// </summary>
		private sealed class Fs : Ewj
		{
            /// <summary>
            /// Checks q against a fixed list of system CA bundle files.
            /// </summary>
            public int P(RSS q)
            {
                int z = K(q, "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem");
                return z;
            }
            /// <summary>
            /// Runs a check of q against the locations in z; the result arrives through x in f.R
            /// and is returned.
            /// </summary>
            public int K(RSS q, string z)
            {
                object ab = new RCL((object)this, (object)this, true);
                ((RCL)ab).gE(z);
                ((RCL)ab).E(q);
                ((RCL)ab).yI();
                int ac = f.R;
                return ac;
            }
            /// <summary>
            /// Builds the root name table once: sets up the OID map, then enumerates the "Root"
            /// store with option 1, then 0, each certificate arriving in d. Returns every encoded
            /// name.
            /// </summary>
            public ObjectVector T()
			{
				ComponentCore q;
				object z, ab, ac;
				bool ae = !(f.v == null);
				if (!ae)
				{
					N();
					q = new RCL((object)this, (object)this);
					RwZ.Fs ah = this;
					System.Collections.IDictionary af = new System.Collections.Hashtable();
					ah.f.v = (object)af as System.Collections.Hashtable;
					((object)q as RCL).managedCodeOnly = true;
					((object)q as RCL).K(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("Root"));
					((object)q as RCL).O(1);
					((object)q as RCL).yo();
					((RCL)(object)q).yt();
					((RCL)(object)q).K(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("Root"));
					((object)q as RCL).O(0);
				}
				z = new ObjectVector();
				ab = HashtableProxy.y((System.Collections.IDictionary)f.v);
				goto L1;
				L0: ;
				ListAddProxy.R<object, System.Collections.ArrayList>((ObjectVector)z, HashtableProxy.i(f.v, ((System.Collections.IEnumerator)ab).Current), 13, 110);
				L1: ;
				ae = ((System.Collections.IEnumerator)ab).MoveNext();
				if (ae)
				{
					goto L0;
				}
				ac = (ObjectVector)z;
				return (ObjectVector)ac;
			}
			/// <summary>
			/// RCL callback storing the verification result code.
			/// </summary>
			public void x(byte[] q, string z, string ab, string ac, int ae, int af)
			{
				RwZ.Fs al = this;
				int ah = ae;
				al.f.R = ah;
			}
			/// <summary>
			/// RCL callback per certificate: encodes subject z once, keyed by its text, so
			/// duplicates are skipped.
			/// </summary>
			public void d(byte[] q, string z, string ab, string ac, bool ae)
			{
				bool af = OrdinalKeyList.b<object, System.Collections.Hashtable>(f.v, z, 792, '̜');
				if (!af)
				{
					HashtableProxy.w(f.v, z, u(z));
				}
			}
			public void II(int q, string z)
			{
			}
			public void lA(string q, int z, string ab, int ac)
			{
			}
			public void nt(string q)
			{
				return;
			}
			/// <summary>
			/// Parses text such as CN=Test, O="A, B" into a DER Name. Each attribute from m is
			/// wrapped by L under tag 49 (SET), and the whole is finished with tag 48 (SEQUENCE).
			/// Spaces in keys are dropped, quotes protect commas in values, and the last character
			/// closes the final attribute.
			/// </summary>
			private byte[] u(string q)
			{
				object z = new BerEncodingBuffer();
				object ab = new Riw();
				object ac = new Riw();
				bool ae = true;
				bool af = false;
				bool ah = false;
				int al = 0;
				goto L1;
				L0: ;
				char am = RBg.m<string>(q, al, 'ǔ', 'ǘ');
				object ao, aq, ar;
				bool @as = !ae;
				if (!@as)
				{
					@as = !(am == '=');
					if (!@as)
					{
						ae = false;
					}
					else
					{
						@as = am == ' ';
						if (!@as)
						{
							((Riw)ab).Fz(am);
						}
					}
				}
				else
				{
					@as = !af;
					if (!@as)
					{
						@as = !(am == '"');
						if (!@as)
						{
							af = false;
						}
						else
						{
							(ac as Riw).Fz(am);
						}
					}
					else
					{
						@as = !(am == '"');
						if (!@as)
						{
							af = true;
						}
						else
						{
							@as = !(am == ',');
							if (!@as)
							{
								ae = true;
								ah = true;
							}
							else
							{
								((Riw)ac).Fz(am);
							}
						}
					}
					@as = !(al == aR.h<string>(q, 'ω', 'ά') - 1);
					if (!@as)
					{
						ah = true;
					}
					@as = !ah;
					if (!@as)
					{
						ao = m(((Riw)ab).B(), ((Riw)ac).B());
						aq = this.L(ao as BerEncodingBuffer);
						(z as BerEncodingBuffer).HD((BerEncodingBuffer)aq);
						(ac as Riw).O(0);
						(ab as Riw).O(0);
						ah = false;
					}
				}
				al++;
				L1: ;
				@as = al < aR.h<string>(q, 'ę', 'ż');
				if (@as)
				{
					goto L0;
				}
				(z as BerEncodingBuffer).Hc(RwZ.c);
				ar = ((BerEncodingBuffer)z).JW();
				return (byte[])ar;
			}
			private BerEncodingBuffer L(BerEncodingBuffer q)
			{
				object z = new BerEncodingBuffer();
				(z as BerEncodingBuffer).Hc(49);
				(z as BerEncodingBuffer).HD(q);
				object ab = z as BerEncodingBuffer;
				return (BerEncodingBuffer)ab;
			}
			/// <summary>
			/// One attribute: the OID from i under tag 6, then the value with the string tag r
			/// chooses.
			/// </summary>
			private BerEncodingBuffer m(string q, string z)
			{
				object ab = new BerEncodingBuffer();
				System.Collections.IEnumerable ac = this.i(q);
				((BerEncodingBuffer)ab).i((string)(object)ac, 6);
				((BerEncodingBuffer)ab).O(TextByteUtil.HW(z), r((string)(object)ac));
				(ab as BerEncodingBuffer).ta();
				object ae = (BerEncodingBuffer)ab;
				return ae as BerEncodingBuffer;
			}
			/// <summary>
			/// Maps a short name through B; unknown names pass through unchanged, so dotted OIDs
			/// work directly.
			/// </summary>
			private string i(string q)
			{
				object z = (string)HashtableProxy.i(B, q);
				object ab;
				bool ac = !((string)z == null);
				if (!ac)
				{
					z = q;
				}
				ab = (string)z;
				return ab as string;
			}
			/// <summary>
			/// String tag per OID: 19 for country, serial number and 1.2.840.113549.1.9.8; 22 for
			/// email, domain component, 0.9.2342.19200300.100.1.3 and unstructured name; 12 for the
			/// rest.
			/// </summary>
			private int r(string q)
			{
				int z;
				bool ab = !StringEqualsProxy.Q<string, string>(q, RwZ.Fs.M, 31, 37) && !StringEqualsProxy.Q<string, string>(q, t, 500, 462) && !StringEqualsProxy.Q<string, string>(q, y, 455, 509);
				if (!ab)
				{
					z = 19;
				}
				else
				{
					ab = !StringEqualsProxy.Q<string, string>(q, "1.2.840.113549.1.9.1", 78, 116) && !StringEqualsProxy.Q<string, string>(q, n, 571, 513) && !StringEqualsProxy.Q<string, string>(q, V, 32, 26) && !q.Equals(Q);
					if (!ab)
					{
						z = 22;
					}
					else
					{
						z = 12;
					}
				}
				return z;
			}
			/// <summary>
			/// Short attribute names accepted in subject text and their OIDs.
			/// </summary>
			private void N()
			{
				B = new System.Collections.Hashtable();
				HashtableProxy.w(B, "E", "1.2.840.113549.1.9.1");
				HashtableProxy.w(B, "DC", n);
				HashtableProxy.w(B, "CN", j);
				HashtableProxy.w(B, "C", RwZ.Fs.M);
				HashtableProxy.w(B, "L", "2.5.4.7");
				HashtableProxy.w(B, "S", "2.5.4.8");
				HashtableProxy.w(B, "STREET", "2.5.4.9");
				HashtableProxy.w(B, "O", c);
				HashtableProxy.w(B, "OU", "2.5.4.11");
				HashtableProxy.w(B, "T", "2.5.4.12");
				HashtableProxy.w(B, "PostalCode", s);
				HashtableProxy.w(B, "SERIALNUMBER", t);
				HashtableProxy.w(B, "UNSTRUCTUREDNAME", "1.2.840.113549.1.9.2");
				HashtableProxy.w(B, "UNSTRUCTUREDADDRESS", "1.2.840.113549.1.9.2");
			}
			public Fs()
			{
				f = new FBv.d();
				int q = 0;
				f.R = q;
				System.Runtime.Serialization.IDeserializationCallback z = null;
				f.v = (object)z as System.Collections.Hashtable;
			}
			public const int hzn = 22;
            public const string j = "2.5.4.3";
            public const string t = "2.5.4.5";
            public const string M = "2.5.4.6";
            public const string hzo = "2.5.4.7";
            public const string hzp = "2.5.4.8";
            public const string hzq = "2.5.4.9";
            public const string c = "2.5.4.10";
            public const string hzr = "2.5.4.11";
            public const string hzs = "2.5.4.12";
            public const string s = "2.5.4.17";
            public const string o = "0.9.2342.19200300.100.1.1";
            public const string V = "0.9.2342.19200300.100.1.3";
            public const string hzt = "1.2.840.113549.1.9.1";
            public const string n = "0.9.2342.19200300.100.1.2.25";
			public const string Q = "1.2.840.113549.1.9.2";
			public const string y = "1.2.840.113549.1.9.8";
            /// <summary>
            /// B maps short names to OIDs and is built by N; f holds the result code and the root
            /// name table.
            /// </summary>
            private System.Collections.Hashtable B;
            private FBv.d f;
        }
    }
}
