/*
 * HTTP/2 PRIORITY frame (type 2) whose payload is the stream dependency followed by one weight
 * byte; sh writes them and js reads them back in the same order. The weight lives in the A field
 * of a JsonWriterState.q created in the constructor. sh casts it to a byte, so only its low 8 bits
 * are sent; for example, 300 is sent as 44.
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
internal sealed class RLu : RLM
{
	private int streamDependency;

	private JsonWriterState.q weight;

	public void r(int value)
	{
				streamDependency = value;
	}

	public void D(int value)
	{
		RLu frame = this;
		int newWeight = value;
		frame.weight.A = newWeight;
	}

	public int i()
	{
				return streamDependency;
	}

	public int Q()
	{
				return weight.A;
	}

	public override byte[] sh()
	{
		object obj = new Rvp();
		(obj as Rvp).uI(streamDependency);
		(obj as Rvp).uP((byte)weight.A);
		P(2);
		i((obj as Rvp).r());
		return base.sh() as byte[];
	}

	public override void js(byte[] frame)
	{
		base.js(frame);
		object obj = new Rvp(v());
		streamDependency = (obj as Rvp).m();
		weight.A = (int)(obj as Rvp).P();
	}

	public RLu()
	{
		weight = new JsonWriterState.q();
		streamDependency = 0;
		weight.A = 0;
	}}
}
