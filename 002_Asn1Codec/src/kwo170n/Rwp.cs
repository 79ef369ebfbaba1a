/*
 * Builds and parses CIMD messages. The framing is byte 2, a two-digit operation, ':', a
 * three-digit sequence number and a tab, then fields written as a code, ':', the value and a tab.
 * A message closes with a checksum and byte 3. The parsing constructor checks the header and scans
 * the fields, keeping error code 900 in h and error text 901 in gri. It then rewinds grg so
 * callers can read the fields again with r and the field readers. Response operation codes are the
 * request code plus 50; w builds such a response and K(Rwp) tests for one.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class Rwp : Rvp
	{
		/// <summary>
		/// Frame bytes: 2 starts a message, 3 ends it, 58 (':') separates a field code from its
		/// value, and 9 (tab) ends each field.
		/// </summary>
		public const byte hsl = 2;

		public const byte W = 3;

		public const byte Y = 58;

		public const byte F = 9;

		/// <summary>
		/// Operation code; a response uses its request code plus 50.
		/// </summary>
		private int operation;

		/// <summary>
		/// Writes the header; for example, Rwp(3, 7) gives byte 2, "03", ':', "007", tab. h = -1
		/// and gri = null mean no error recorded.
		/// </summary>
		public Rwp(int i, int j)
		{
			this.operation = 0;
			this.grh = 0;
			this.h = -1;
			this.gri = null;
			this.operation = i;
			this.grh = j;
			this.uP(2);
			this.WriteNumber(i, 2);
			this.uP(58);
			this.WriteNumber(j, 3);
			this.uP(9);
		}

		public Rwp(byte[] b)
            : base(b)
		{
			this.operation = 0;
			this.grh = 0;
			this.h = -1;
			this.gri = null;
			// Checks the fixed header bytes; any mismatch throws 627.
			this.Expect(this.P(), 2);
			this.operation = this.ParseNumber(this.uh(2));
			this.Expect(this.P(), 58);
			this.grh = this.ParseNumber(this.uh(3));
			this.Expect(this.P(), 9);
			// The scan keeps only fields 900 and 901 and skips the rest; grg is restored
			// afterwards to the first field.
			int grg = this.grg;
			while (this.Q())
			{
				switch (this.r())
				{
				case 900:
					this.h = this.Z();
					break;
				case 901:
					this.gri = this.Ke();
					break;
				default:
					this.ReadField();
					break;
				}
			}
			this.grg = grg;
		}

		public int K()
		{
			int _int = this.operation;
			return _int;
			
		}

		public string u()
		{
			// Codes above 50 name the request plus " Response", so 53 gives "Submit message
			// Response"; unlisted codes give "Unknown".
			string val = (this.operation <= 50) ? OperationName(this.operation) : (OperationName(this.operation - 50) + " Response");
			return (val as string);
			
		}

		public int X()
		{
			int _grh = this.grh;
			return _grh;
		}

		public int S()
		{
			int _int = this.h;
			return _int;
		}

		public string v()
		{
			// Prefers the text of field 901 when present and non-empty, otherwise the standard
			// text for h; with h at -1 that is an empty string.
			object val = (((this.gri != null ? (this.gri.CompareTo("") > 0 ? 1 : 0) : 0) != 0) ? (this.gri) : f(this.h));
			return ((string)val);
		}

		public static string f(int i)
		{
			string result;
			switch (i)
			{
			case 0:
				result = "No error";
				break;
			case 1:
				result = "Unexpected operation";
				break;
			case 2:
				result = "Syntax error";
				break;
			case 3:
				result = "Unsupported parameter error";
				break;
			case 4:
				result = "Connection to SMS Center lost";
				break;
			case 5:
				result = "No response from SMS Center";
				break;
			case 6:
				result = "General system error";
				break;
			case 7:
				result = "Cannot find information";
				break;
			case 8:
				result = "Parameter formatting error";
				break;
			case 9:
				result = "Requested operation failed";
				break;
			case 10:
				result = "Temporary congestion error";
				break;
			case 100:
				result = "Invalid login";
				break;
			case 101:
				result = "Incorrect access type";
				break;
			case 102:
				result = "Too many users with this login ID";
				break;
			case 103:
				result = "Login refused by SMS Center";
				break;
			case 104:
				result = "Invalid window size";
				break;
			case 105:
				result = "Windowing disabled";
				break;
			case 106:
				result = "Virtual SMS Center-based barring";
				break;
			case 107:
				result = "Invalid subaddr";
				break;
			case 108:
				result = "Alias account, login refused";
				break;
			case 300:
				result = "Incorrect destination address";
				break;
			case 301:
				result = "Incorrect number of destination addresses";
				break;
			case 302:
				result = "Syntax error in user data parameter";
				break;
			case 303:
				result = "Incorrect bin/head/normal user data parameter combination";
				break;
			case 304:
				result = "Incorrect dcs parameter usage";
				break;
			case 305:
				result = "Incorrect validity period parameters usage";
				break;
			case 306:
				result = "Incorrect originator address usage";
				break;
			case 307:
				result = "Incorrect PID parameter usage";
				break;
			case 308:
				result = "Incorrect first delivery parameter usage";
				break;
			case 309:
				result = "Incorrect reply path usage";
				break;
			case 310:
				result = "Incorrect status report request parameter usage";
				break;
			case 311:
				result = "Incorrect cancel enabled parameter usage";
				break;
			case 312:
				result = "Incorrect priority parameter usage";
				break;
			case 313:
				result = "Incorrect tariff class parameter usage";
				break;
			case 314:
				result = "Incorrect service description parameter usage";
				break;
			case 315:
				result = "Incorrect transport type parameter usage";
				break;
			case 316:
				result = "Incorrect message type parameter usage";
				break;
			case 318:
				result = "Incorrect MMs parameter usage";
				break;
			case 319:
				result = "Incorrect operation timer parameter usage";
				break;
			case 320:
				result = "Incorrect dialogue ID parameter usage";
				break;
			case 321:
				result = "Incorrect alpha originator address usage";
				break;
			case 322:
				result = "Invalid data for alpha numeric originator";
				break;
			case 400:
				result = "Incorrect address parameter usage";
				break;
			case 401:
				result = "Incorrect scts parameter usage";
				break;
			case 500:
				result = "Incorrect scts parameter usage";
				break;
			case 501:
				result = "Incorrect mode parameter usage";
				break;
			case 502:
				result = "Incorrect parameter combination";
				break;
			case 600:
				result = "Incorrect scts parameter usage";
				break;
			case 601:
				result = "Incorrect address parameter usage";
				break;
			case 602:
				result = "Incorrect mode parameter usage";
				break;
			case 603:
				result = "Incorrect parameter combination";
				break;
			case 800:
				result = "Changing password failed";
				break;
			case 801:
				result = "Changing password not allowed";
				break;
			case 900:
				result = "Unsupported item requested";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}

		public bool g()
		{
			// h stays -1 when no 900 field was parsed or set, so such messages count as
			// error-free, as does 0.
			bool _bool = this.h > 0;
			return _bool;
		}

		public bool K(Rwp b)
		{
			// A response matches when its code is this code plus 50 and the sequence number is
			// equal, e.g. request 3/007 and response 53/007.
			bool val = b != null && b.K() == this.K() + 50 && b.X() == this.X();
			return val;
		}
		
		public Rwp w()
		{
			Rvp val = new Rwp(this.K() + 50, this.X());
			return (val as Rwp);
		}

		public bool Q()
		{
			bool result;
			// Stops at the 3 terminator. At position se() - 3 it also stops when the byte two
			// further on is 3, which is where the two checksum characters written by Ku sit before
			// the terminator.
			if (base.E(base.g()) == 3)
			{
				result = false;
			}
			else if (base.g() == this.se() - 3)
			{
				result = (base.E(base.g() + 2) != 3);
			}
			else
			{
				result = true;
			}
			return result;
		}

		public int r()
		{
			// Field codes are always three digits.
			int _int = this.ParseNumber(this.uh(3));
			return _int;
			
		}

		private byte[] ReadField()
		{
			ByteArrayBuilder val = new ByteArrayBuilder();
			// The first byte is dropped when it is ':' or a tab, so the separator left after r is
			// skipped; bytes are then collected up to, but not including, the next tab.
			byte b = this.P();
			if (b != 58 && b != 9)
			{
				val.r(b);
			}
			while ((b = this.P()) != 9)
			{
				val.r(b);
			}
            Array _sess = val.D();
			return (byte[])(_sess);
			
		}

		public int Z()
		{
			// An empty field parses as 0.
			int _int = this.ParseNumber(this.ReadField());
			return _int;
			
		}

        public string Ke()
		{
			object val = Asn1Codec.PemEncodingHelper.DecodeAsciiText(this.ReadField());
			return ((string)val);
		}

		public byte[] KK()
		{
			Array val = TextByteUtil.v(8, this.ReadField());
			return (byte[])((Array)val);
		}

		public void Kj()
		{
			this.ReadField();
		}

		private void WriteNumber(int i, int j)
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			fpd.T(i);
			// Pads on the left with zeros to width j. For example, 7 at width 3 gives num = 2, so
			// the buffer is cleared and refilled with "00" then "7", making "007". When the text
			// is longer, Sz is called with the excess count.
			int num = checked(j - fpd.O());
			if (num > 0)
			{
				fpd.D();
				fpd.uu(num, '0');
				fpd.T(i);
			}
			else if (num < 0)
			{
				fpd.Sz(-num);
			}
			this.uu(fpd.w());
		}

		public void E(byte[] b)
		{
			this.uu(b);
		}

		public void D(int i, byte[] j)
		{
			// Writes one field: a three-digit code, ':', the value bytes and a tab.
			this.WriteNumber(i, 3);
			this.uP(58);
			this.uu(j);
			this.uP(9);
		}

		public void B(int i, string c)
		{
			// Setting field 901 also updates gri, so v describes messages built here as well as
			// parsed ones.
			if (i == 901)
			{
				this.gri = c;
			}
			this.D(i, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(c));
		}

		public void y(int i, int j)
		{
			// Setting field 900 also updates h, so g and v see the code; the value is written in
			// decimal.
			if (i == 900)
			{
				this.h = j;
			}
			this.B(i, Conversions.ToString(j));
		}

		public void Ku()
		{
			// Adds every byte returned by base.r() modulo 256; for example, a sum of 266 leaves
			// 10. HL formats the sum, with a leading 0 below 16, so it always takes two
			// characters, and byte 3 then closes the message. It must therefore be called after
			// all fields.
			byte b = 0;
			object val = base.r();
			int num = 0;
			while (num < ((byte[])val).Length)
			{
				b = (byte)((b + ((byte[])val)[num]) & 255);
				num++;
			}
			string val2 = (b < 16) ? "0" : "";
			val2 = val2 + TextByteUtil.HL(b);
			this.uu(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(val2));
			this.uP(3);
		}

		private static string OperationName(int i)
		{
			string result;
			switch (i)
			{
			case 0:
				result = "Unknown";
				break;
			case 1:
				result = "Login";
				break;
			case 2:
				result = "Logout";
				break;
			case 3:
				result = "Submit message";
				break;
			case 4:
				result = "Enquire message status";
				break;
			case 5:
				result = "Delivery request";
				break;
			case 6:
				result = "Cancel message";
				break;
			case 20:
				result = "Deliver message";
				break;
			case 23:
				result = "Deliver status report";
				break;
			case 40:
				result = "Alive";
				break;
			case 98:
				result = "General error response";
				break;
			case 99:
				result = "Nack";
				break;
			case 9:
				result = "Get";
				break;
			case 8:
				result = "Set";
				break;
			default:
				result = "Unknown";
				break;
			}
			return result;
		}

		private void Expect(byte b, byte c)
		{
			if (b != c)
			{
				// Any header byte other than the expected one rejects the whole message with code
				// 627.
				throw new CodedException(627, "Invalid CIMD message.");
			}
		}

		private int ParseNumber(byte[] b)
		{
			int result;
			// Null or empty input gives 0 instead of reaching HK.
			if (b == null || b.Length == 0)
			{
				result = 0;
			}
			else
			{
				result = TextByteUtil.HK(Asn1Codec.PemEncodingHelper.DecodeAsciiText(b));
			}
			return result;
		}
	}
}
