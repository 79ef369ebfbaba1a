/*
 * Builds and parses HTTP/2 SETTINGS frames (type 4). Each of the six settings, ids 1 to 6, is kept
 * in its own or an inherited field, with -1 meaning not set. sh writes only the set settings as
 * id/value pairs before RLM.sh adds the frame header. js reads pairs back until the payload runs
 * out.
 */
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
internal sealed class RHk : RLM
{
	public new const int gyh = 1;

	public const int d = 1;

	public const int r = 2;

	public const int gyi = 3;

	public const int q = 4;

	public const int gyj = 5;

	public const int gyk = 6;

	public const int n = -1;

	private int headerTableSize;

	private int enablePush;

	/// <summary>
	/// Holds setting 4 in its A field; the constructor creates it before A is assigned.
	/// </summary>
	private JsonWriterState.q initialWindowSize;

	public int v()
	{
				return headerTableSize;
	}

	public int X()
	{
				return enablePush;
	}

	public int T()
	{
				return E;
	}

	public int L()
	{
				return initialWindowSize.A;
	}

	public int P()
	{
				return j;
	}

	public int D()
	{
				return V;
	}

	public void K(int value)
	{
			headerTableSize = value;
	}

	public void m(int value)
	{
				enablePush = value;
	}

	public void f(int value)
	{
		E = value;
	}

	public void C(int value)
	{
		RHk frame = this;
		int windowSize = value;
		frame.initialWindowSize.A = windowSize;
	}

	public void S(int value)
	{
				j = value;
	}

	public void v(int value)
	{
				V = value;
	}

	/// <summary>
	/// Flag bit 1 is the SETTINGS acknowledgement flag; a sets it while keeping the other flags.
	/// </summary>
	public bool f()
	{
		return (base.L() & 1) == 1;
	}

	public void a()
	{
		u(base.L() | 1);
	}

	/// <summary>
	/// Pairs are written in a fixed order by id, 1 to 6. For example, after Http2ConnectionState.lE
	/// sets E to 100 and setting 4 to 65535, the payload holds two pairs: (3, 100), then (4,
	/// 65535).
	/// </summary>
	public override byte[] sh()
	{
		object obj = new Rvp();
		if (this.headerTableSize != -1)
		{
			(obj as Rvp).uY(1);
			(obj as Rvp).uI(this.headerTableSize);
		}
		if (enablePush != -1)
		{
			(obj as Rvp).uY(2);
			(obj as Rvp).uI(enablePush);
		}
		if (E != -1)
		{
			(obj as Rvp).uY(3);
			(obj as Rvp).uI(E);
		}
		if (this.initialWindowSize.A != -1)
		{
			(obj as Rvp).uY(4);
			(obj as Rvp).uI(this.initialWindowSize.A);
		}
		if (j != -1)
		{
			(obj as Rvp).uY(5);
			(obj as Rvp).uI(j);
		}
		if (V != -1)
		{
			(obj as Rvp).uY(6);
			(obj as Rvp).uI(V);
		}
		P(4);
		i((obj as Rvp).r());
		return base.sh() as byte[];
	}

	/// <summary>
	/// A pair with an unknown id still has its value read, so the next id is read from the right
	/// place. Only ids 1 to 6 change a field, and settings absent from the frame keep their earlier
	/// values (-1 on a new instance).
	/// </summary>
	public override void js(byte[] frame)
	{
		base.js(frame);
		object obj = new Rvp(base.v());
		while ((obj as Rvp).T() > 0)
		{
			int num = (obj as Rvp).L();
			switch (num)
			{
			case 1:
				this.headerTableSize = (int)(obj as Rvp).m();
				break;
			case 2:
				enablePush = (int)(obj as Rvp).m();
				break;
			case 3:
				this.E = (int)(obj as Rvp).m();
				break;
			case 4:
				this.initialWindowSize.A = (int)(obj as Rvp).m();
				break;
			case 5:
				j = (int)(obj as Rvp).m();
				break;
			case 6:
				V = (int)(obj as Rvp).m();
				break;
			default:
				(obj as Rvp).m();
				break;
			}
		}
	}

	public RHk()
	{
		initialWindowSize = new JsonWriterState.q();
		this.headerTableSize = -1;
		enablePush = -1;
		this.E = -1;
		this.initialWindowSize.A = -1;
		j = -1;
		V = -1;
	}}}
