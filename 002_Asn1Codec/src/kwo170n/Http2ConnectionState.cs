/*
 * Keeps the client side of one HTTP/2 connection: its negotiated limits, two RHL tables (one
 * reached through K and one through E), the current stream and the transport it writes to. The
 * constructor stores the transport and calls lK to load defaults. lE then writes the connection
 * preface, a SETTINGS frame and a WINDOW_UPDATE frame, and marks the connection started. K opens
 * each new request stream, and the data and end calls forward to that stream. Most getters and
 * setters read or write fields of the shared session object, so every stream built from this state
 * sees a value once it is set here.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Net.Sockets;
using System.Net.Security;
using System.Data.Common;
using System.Management;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
namespace kwo170n{
internal sealed partial class Http2ConnectionState
{
		public const int b = -1;

		public const int gxn = 62;

		/// <summary>
		/// Written as text by lE before any frame is sent; RLM.gxx holds the same string.
		/// </summary>
		private const string ConnectionPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";


	private RHL decoderTable;

	private int initialWindowSize;
	private int peerInitialWindowSize;
	public int n;
	public int gxr;
	private string neverIndexedHeaders;

	private FdC.d session;

	public RHd f()
	{
		return session.L as RHd;
	}

	public RHL K()
	{
			return session.h as RHL;
	}

	public RHL E()
	{
			return decoderTable as RHL;
	}

	public int w()
	{
				return session.G.Eh();
	}

	public int v()
	{
			return session.X;
	}

	public int u()
	{
			return session.m;
	}

	public int Q()
	{
			return session.j;
	}

	public int g()
	{
					return initialWindowSize;
	}

	public int m()
	{
					return peerInitialWindowSize;
	}

	public int J()
	{
				return session.R;
	}

	public int a()
	{
				return session.n;
	}

	public string Z()
	{
		return neverIndexedHeaders as string;
	}

	public void K(int value)
	{
				session.X = value;
	}

	public void m(int value)
	{
				session.m = value;
	}

	public void f(int value)
	{
				session.j = value;
	}

	public void C(int value)
	{
			initialWindowSize = value;
	}

	public void S(int value)
	{
			peerInitialWindowSize = value;
	}

	public void v(int value)
	{
				session.R = value;
	}

	public void O(int value)
	{
				session.n = value;
	}

	public void L(string value)
	{
			neverIndexedHeaders = value;
	}

	public bool lf()
	{
				return session.e;
	}

	/// <summary>
	/// Every -1 set below is overwritten by lK before the constructor returns, and the transport is
	/// stored in session.G before that call.
	/// </summary>
	internal Http2ConnectionState(Rdp transport)
	{
		session = new FdC.d();

		session.G = null as Rdp;
		session.h = new RHL();

		decoderTable = new RHL();


		session.L = null as RHd;
		session.e = false;
		session.S = 1;
		session.X = -1;
		session.m = -1;
		session.j = -1;
		initialWindowSize = -1;
		peerInitialWindowSize = -1;
		session.R = -1;
		session.n = -1;
		n = 65535;
		gxr = 65535;
		neverIndexedHeaders = "";
		RdH connection = transport;
		session.G = (Rdp)connection;
		lK();
	}

	/// <summary>
	/// Drops the current stream, clears both tables through L, and sets e to false and the next
	/// stream id to 1. After a reset, lf therefore reports false until lE runs again. The defaults
	/// set here include 4096, 100 concurrent (session.j), 65535 for both windows, 16384 and 32768.
	/// </summary>
	public void lK()
	{
				session.L = null as RHd;
		session.h.L();
		((RHL)decoderTable).L();
		session.X = 4096;
		session.m = 0;
		session.j = 100;
		initialWindowSize = 65535;
		peerInitialWindowSize = 65535;
		session.R = 16384;
		session.n = 32768;
		session.e = false;
		session.S = 1;
		n = 65535;
		gxr = 65535;
	}

	/// <summary>
	/// The order of steps matters. The preface goes out first. Next comes SETTINGS built from
	/// session.j (setting 3) and initialWindowSize (setting 4); the other four settings stay -1, so
	/// RHk.sh leaves them out. The WINDOW_UPDATE carries initialWindowSize, and n grows by the same
	/// amount, for example 65535 + 65535 = 131070 after defaults. Setting e last makes lf true only
	/// after all three writes have been handed to the transport.
	/// </summary>
	public void lE()
	{
		((RdH)session.G).J(ConnectionPreface);

		RLM settings = new RHk();
		(settings as RHk).f(session.j);
		((RHk)settings).C(initialWindowSize);
		this.i(((RHk)settings).sh());

		object windowUpdate = new RHF();
		((RHF)windowUpdate).P(initialWindowSize);
		this.i(((RHF)windowUpdate).sh());

		n += initialWindowSize;
		session.e = true;
	}

	/// <summary>
	/// Replaces any previous stream with a new RHd, gives it the id in session.S and then advances
	/// the id by 2. With S reset to 1, streams get ids 1, 3, 5 and so on, which are the odd ids
	/// HTTP/2 uses for client-opened streams.
	/// </summary>
	public void K(ObjectVector headers, bool endStream)
	{
		session.L = new RHd(this);
		session.L.v(session.S);
		session.L.m(headers, endStream);
		session.S += 2;
	}

	/// <summary>
	/// Data is forwarded only when session.L.L() is non-null; otherwise it is dropped without
	/// error. session.L must already have been set by K, because it is dereferenced here.
	/// </summary>
	public void f(byte[] buffer, int offset, int count, bool endStream)
	{
		if (!(session.L.L() == null))
		{
			session.L.T(buffer, offset, count, endStream);
		}
	}

	public void lw()
	{
		if (!(session.L.L() == null))
		{
			session.L.i();
		}
	}

	public void lv()
	{
			lK();
	}

	public void lu()
	{
		session.G.tK();
	}

	public void u(byte[] data, bool endStream)
	{
		if (!(session.L.L() == null))
		{
			session.L.K(data, endStream);
		}
	}

	/// <summary>
	/// Every frame built in lE goes to the transport through this one call.
	/// </summary>
	public void i(byte[] frame)
	{
		session.G.N(frame);
	}

	public void P(byte[] buffer, int offset, int count, int value)
	{
		session.G.D(buffer, offset, count, value);
	}

	public void X(int code, object argument)
	{
		session.G.vn(code, argument);
	}

	public void S(string name, string value)
	{
		session.G.vO(name, value);
	}

	public void v(string name, string value)
	{
		session.G.vt(name, value);
	}

	/// <summary>
	/// Runs a state loop. In case 9 the operation is chosen by (key ^ selector) - 39 ^ step: 0
	/// lower-cases, 2 takes the full path, 3 upper-cases, 4 drops the extension, 1 follows a
	/// table-derived state, and any other value yields null. Several other transitions take their
	/// next state from static tables. For RLi's call with key 400 and selector 'Ʒ' (439), 400 ^ 439
	/// = 39, so the choice reduces to step.
	/// </summary>
	internal static string T<TValue>(TValue value, short key, char selector) where TValue : class
	{
		object result = null;
		int sum = 0;
		int step = 0;
		byte[] table1 = Mj.Du;
		char[] table2 = FYH.A;
		byte[] table3 = FvF.e;
		char[] table4 = npL.P;
		char[] table5 = nXQ.DK;
		byte[] table6 = MelmeTro.AppOps.GetUsers.DH;
		int state = 6;
		while (true)
		{
			switch (state)
			{
			case 0:
			case 4:
			case 13:
				return (string)result;
			case 1:
			case 11:
				result = Path.GetDirectoryName((string)(object)value);
				state = table3[20] - 218;
				break;
			case 3:
				result = null;
				state = 5;
				break;
			case 5:
				step++;
				// key * key + key is the product of two consecutive integers, so it is even for
				// every short key, and case 15 takes its else branch.
				sum = key * key;
				sum = key + sum;
				state = 15;
				break;
			case 7:
				result = Path.GetFullPath((string)(object)value);
				state = table4[314] - 32427;
				break;
			case 8:
				result = Path.GetFileNameWithoutExtension((string)(object)value);
				state = table5[64] - 57525;
				break;
			case 9:
				switch ((key ^ selector) - 39 ^ step)
				{
				case 0:
					state = 14;
					break;
				case 1:
					state = table2[211] - 47534;
					break;
				case 2:
					state = 7;
					break;
				case 3:
					state = 10;
					break;
				case 4:
					state = 8;
					break;
				default:
					state = 3;
					break;
				}
				break;
			case 10:
				result = ((string)(object)value).ToUpperInvariant();
				state = 5;
				break;
			case 12:
				state = table6[69] - 238;
				break;
			case 14:
				result = ((string)(object)value).ToLower();
				state = 5;
				break;
			case 15:
				if (sum % 2 != 0)
				{
					state = 9;
				}
				else
				{
					state = table4[226] - 8669;
				}
				break;
			default:
				step = 0;
				state = table1[96] - 20;
				break;
			}
		}
	}

	/// <summary>
	/// When (key ^ selector) - 86 ^ step is 0, the next state is table2[323] - table2[323], which
	/// is 0, and that state reads socket.AddressFamily. Any other value gives
	/// AddressFamily.Unspecified. The exit state comes from static tables.
	/// </summary>
	internal static AddressFamily s<TSocket>(TSocket socket, char key, int selector) where TSocket : Socket
	{
		AddressFamily result = default(AddressFamily);
		int step = 0;
		char[] table1 = ndg.Dc;
		char[] table2 = FYH.A;
		char[] table3 = nnu.DF;
		char[] table4 = npL.P;
		int state = 5;
		while (true)
		{
			switch (state)
			{
			case 0:
			case 7:
				result = socket.AddressFamily;
				state = 4;
				break;
			case 3:
				state = table4[143] - 26940;
				break;
			case 4:
				step++;
				if ((key * key + key) % 2 == 0)
				{
					state = table3[26] - 1082;
				}
				else
				{
					state = 3;
				}
				break;
			case 5:
				step = 0;
				state = 6;
				break;
			case 6:
				switch ((key ^ selector) - 86 ^ step)
				{
				case 0:
					state = table2[323] - table2[323];
					break;
				default:
					state = 8;
					break;
				}
				break;
			case 8:
				result = AddressFamily.Unspecified;
				state = 4;
				break;
			case 9:
				state = 6;
				break;
			case 11:
				return result;
			default:
				state = table1[33] - 41069;
				break;
			}
		}
	}

}

}
