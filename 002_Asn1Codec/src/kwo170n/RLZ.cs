/*
 * HTTP/2 RST_STREAM frame (type 3) whose payload is the single value gxy, written with uI and read
 * back with m; it starts at 0, and S and T set and return it.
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
internal sealed class RLZ : RLM
{
	public void S(int value)
	{
		gxy = value;
	}

	public int T()
	{
			return gxy;
	}

	public override byte[] sh()
	{
		object obj = new Rvp();
		(obj as Rvp).uI(gxy);
		P(3);
		i((obj as Rvp).r());
		return base.sh() as byte[];
	}

	public override void js(byte[] frame)
	{
		base.js(frame);
		object obj = new Rvp(v());
		gxy = (obj as Rvp).m();
	}

	public RLZ()
	{
		gxy = 0;
	}
}

}
