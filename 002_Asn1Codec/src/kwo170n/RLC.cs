/*
 * Builds and parses HTTP/2 DATA frames (type 0) with optional padding. sh writes the pad length,
 * the body and zero padding, setting flag 8 when padLength is positive. js strips the pad length
 * byte and the padding and keeps the body in content.R.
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
internal sealed class RLC : RLM
{
	public new const int t = 1;

	public const int gxz = 8;

	private int padLength = 0;



	private RME.H content;

	public void K(int value)
	{
		padLength = value;
	}

	public void u(byte[] value)
	{
				content.R = value;
	}


	public void r(byte[] buffer, int offset, int count)
	{
		content.R = new byte[count];
		RMO.y(buffer, offset, content.R, 0, count);
	}

	public int f()
	{
						return padLength;
	}

	public byte[] Q()
	{
						return content.R as byte[];
	}

	/// <summary>
	/// Flag bit 1 marks the end of the stream; N sets it.
	/// </summary>
	public bool v()
	{
		return (L() & 1) == 1;
	}

	public void N()
	{
		u(L() | 1);
	}

	public override byte[] sh()
	{
		object obj = new Rvp();
		if (this.padLength > 0)
		{
			(obj as Rvp).uP((byte)this.padLength);
			// Flag 8 is set only here, so a frame with padLength 0 goes out unpadded and without
			// the flag.
			u(L() | 8);
		}
		(obj as Rvp).uu(content.R);
		if (this.padLength > 0)
		{
			(obj as Rvp).uu(new byte[padLength]);
		}
		P(0);
		i((obj as Rvp).r());
		return base.sh() as byte[];
	}

	/// <summary>
	/// When flag 8 is set, the body length is the payload length minus the pad length byte minus
	/// the padding; a 20-byte payload with pad length 5 leaves 14 bytes. A pad length at or above
	/// the payload length raises CodedException with code 1.
	/// </summary>
	public override void js(byte[] frame)
	{
		base.js(frame);
		object obj = new Rvp(base.v());
		int num = T();
		if ((L() & 8) == 8)
		{
			padLength = (obj as Rvp).P();
			num--;
			num -= padLength;
			if (f() >= T())
			{
				throw new CodedException(1, SystemCertificateStore.B(new object[]
				{
					"PROTOCOL_ERROR: Receive Data Frame with PadLength ",
					f(),
					" more than dataLen ",
					num,
					"."
				}, 'Ĉ', 300));
			}
		}
		content.R = ((obj as Rvp).uh(num) as byte[]);
	}

	public RLC()
	{
		padLength = 0;
		content.R = null as byte[];
	}
}

}
