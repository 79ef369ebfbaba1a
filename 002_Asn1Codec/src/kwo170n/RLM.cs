/*
 * Base HTTP/2 frame holding type, flags, stream id and payload. Each subclass's sh builds its own
 * payload, sets the type with P, stores the payload with i and then calls base.sh, which puts the
 * header in front. Each subclass's js calls base.js first and then reads its fields from v().
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Net.Sockets;
using System.Net.Security;
using System.Data.Common;
using System.Management;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
namespace kwo170n{
internal class RLM
{
	/// <summary>
	/// Frame type numbers. Subclasses pass 0 (RLC), 1 (RLi), 2 (RLu), 3 (RLZ) and 4 (RHk) to P,
	/// matching the HTTP/2 DATA, HEADERS, PRIORITY, RST_STREAM and SETTINGS types.
	/// </summary>
	public const int Q = 0;

	public const int W = 1;

	public const int t = 2;

	public const int J = 3;

	public const int gxt = 4;

	public const int U = 5;

	public const int gxu = 6;

	public const int F = 7;

	public const int R = 8;

	public const int gxv = 9;

	public const int n = 9;

	public const int e = 8;

	public const int c = 4;

	/// <summary>
	/// Values 0 to 13 follow the HTTP/2 error code numbering; elsewhere, CodedException is raised
	/// with 1 for PROTOCOL_ERROR and 9 for COMPRESSION_ERROR.
	/// </summary>
	public const int M = 0;

	public const int x = 1;

	public const int k = 2;

	public const int O = 3;

	public const int p = 4;

	public const int S = 5;

	public const int Y = 6;

	public const int h = 7;

	public const int a = 8;

	public const int G = 9;

	public const int d = 10;

	public const int gxw = 11;

	public const int z = 12;

	public const int WQ = 13;

	public const string gxx = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";

	private int frameType = 0;

	private int flags = 0;

	private int streamId = 0;



	private EnQ.adg payload;

	/// <summary>
	/// RLZ keeps its error code value here.
	/// </summary>
	internal int gxy;



	/// <summary>
	/// E, j and V hold SETTINGS ids 3, 5 and 6 for RHk; inside RLi, j is hidden by the constant
	/// 128.
	/// </summary>
	internal int E;
	internal int j;


	internal int V;

	internal RHd f;

	public int T()
	{
			return payload.j;
	}

	public int B()
	{
						return frameType;
	}

	public int L()
	{
						return flags;
	}

	public int u()
	{
						return streamId;
	}

	public byte[] v()
	{
					return payload.t as byte[];
	}

	public void P(int value)
	{
				frameType = value;
	}

	public void u(int value)
	{
				flags = value;
	}

	public void L(int value)
	{
				streamId = value;
	}

	public void i(byte[] value)
	{
			payload.t = value;
	}

	/// <summary>
	/// Writes the header fields in HTTP/2 order (length, type, flags, stream id), then the payload.
	/// X is called at position 0 with the payload length only after the payload has been added; a
	/// null payload gives 0.
	/// </summary>
	public virtual byte[] sh()
	{
		object obj = new Rvp();
		(obj as Rvp).ux(0);
		(obj as Rvp).uP((byte)frameType);
		(obj as Rvp).uP((byte)flags);
		(obj as Rvp).uI(streamId);
		if (!(payload.t == null))
		{
			(obj as Rvp).uu(payload.t);
		}
		(obj as Rvp).X(0, (payload.t == null) ? 0 : payload.t.Length);
		return (obj as Rvp).r() as byte[];
	}

	/// <summary>
	/// Reads length, type, flags and stream id, then takes exactly that many bytes as the payload,
	/// so a subclass's js sees only its own frame body.
	/// </summary>
	public virtual void js(byte[] frame)
	{
		object obj = new Rvp(frame);
		payload.j = (obj as Rvp).K();
		frameType = (obj as Rvp).P();
		flags = (obj as Rvp).P();
		streamId = (obj as Rvp).m();
		payload.t = (obj as Rvp).uh(payload.j) as byte[];
	}

	public RLM()
	{
		payload = new EnQ.adg();
		payload.j = 0;
		frameType = 0;
		flags = 0;
		streamId = 0;
		payload.t = null as byte[];
	}}
}
