/*
 * Builds and parses CIMD-style text messages. A header is byte 2, the operation code at width 2,
 * byte 58, the sequence number at width 3 and byte 9; each parameter is a width-3 code, byte 58, a
 * value and byte 9. The parsing constructor checks the header, scans the parameters once to pick
 * up error code 900 into J and error text 901 into F, then rewinds so callers can read parameters
 * in order with ReadCommandCode and the Read*Field methods. Responses use the request code plus 50
 * with the same sequence number, and WriteChecksum closes an outgoing message.
 */
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class CimdMessage : PacketBuffer
	{
		public const byte StartMarker = 2;

		public const byte FieldSeparator = 3;

		public const byte EndMarker = 58;

		public const byte TerminatorMarker = 9;

		/// <summary>
		/// Operation code from the header; values above 50 are treated as responses by
		/// GetCommandName and IsResponseTo.
		/// </summary>
		private int operationCode;

		public CimdMessage(int i, int j)
		{
			operationCode = 0;
			q = 0;
			// J starts at -1 so a message without parameter 900 reports no error in HasError.
			J = -1;
			F = null;
			operationCode = i;
			q = j;
			yN(2);
			WriteNumber(i, 2);
			yN(58);
			WriteNumber(j, 3);
			yN(9);
		}

		public CimdMessage(byte[] a) : base(a)
		{
			operationCode = 0;
			q = 0;
			J = -1;
			F = null;
			// Each fixed header byte goes through Expect, which throws PgpException 627 on any
			// mismatch.
			Expect(base.GetSequence(), 2);
			operationCode = ParseNumber(yq(2));
			Expect(base.GetSequence(), 58);
			q = ParseNumber(yq(3));
			Expect(base.GetSequence(), 9);
			// Cursor saved just past the header and restored after the scan, so reading starts
			// again at the first parameter.
			int e = bek;
			while (HasValidTerminator())
			{
				// Unrecognized codes still have their value consumed by ReadField so the scan
				// stays aligned on the next parameter.
				switch (ReadCommandCode())
				{
				case 900:
					J = ReadErrorCode();
					break;
				case 901:
					F = ReadStringField();
					break;
				default:
					ReadField();
					break;
				}
			}
			bek = e;
		}

		public int GetCommand()
		{
			int result = operationCode;
			return result;
		}

		public string GetCommandName()
		{
			// Codes above 50 are named from the request code plus a suffix, e.g. 53 gives "Submit
			// message Response" while 3 gives "Submit message".
			string result = ((operationCode <= 50) ? GetOperationName(operationCode) : (GetOperationName(operationCode - 50) + " Response"));
			return result;
		}

		public int GetSequence()
		{
			int result = q;
			return result;
		}

		public int GetErrorCode()
		{
			int result = J;
			return result;
		}

		public string GetErrorText()
		{
			// Prefers the text carried in parameter 901 when F is set and passes the
			// StringLengthHelper.J check; otherwise falls back to the table entry for J.
			string result = ((F != null && StringLengthHelper.J(F, 634, 601) > 0) ? F : GetErrorMessage(J));
			return result;
		}

		/// <summary>
		/// 317 and any unlisted code give an empty string.
		/// </summary>
		public static string GetErrorMessage(int i)
		{
			string result;
			switch (i)
			{
			case 0:
				result = "No error";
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
			case 317:
				result = "";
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

		public bool HasError()
		{
			bool result = J > 0;
			return result;
		}

		public bool IsResponseTo(CimdMessage other)
		{
			// Called on the request with the candidate response: request 3 with sequence 7 is
			// matched only by command 53 with sequence 7.
			bool result = other != null && other.GetCommand() == GetCommand() + 50 && other.GetSequence() == GetSequence();
			return result;
		}

		public CimdMessage CreateResponse()
		{
			CimdMessage result = new CimdMessage(GetCommand() + 50, GetSequence());
			return result;
		}

		public bool HasValidTerminator()
		{
			// Loop condition for the parameter scan in the parsing constructor, comparing against
			// byte 3.
			bool result = m(base.e()) != 3 && (base.e() != GetPayloadLength() - 3 || m(base.e() + 2) != 3);
			return result;
		}

		public int ReadCommandCode()
		{
			int result = ParseNumber(yq(3));
			return result;
		}

		/// <summary>
		/// Reads a parameter value up to the next byte 9. A leading 58 or 9 is dropped, so after
		/// ReadCommandCode the bytes ":123" followed by 9 yield "123"; the closing 9 is consumed
		/// but not returned.
		/// </summary>
		private byte[] ReadField()
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			byte b = base.GetSequence();
			if (b != 58 && b != 9)
			{
				buffer.u(b);
			}
			while ((b = base.GetSequence()) != 9)
			{
				buffer.u(b);
			}
			byte[] result = buffer.r();
			return result;
		}

		public int ReadErrorCode()
		{
			int result = ParseNumber(ReadField());
			return result;
		}

		public string ReadStringField()
		{
			string result = TextCodec3.DecodeAsciiOrLatin1(ReadField());
			return result;
		}

		public byte[] ReadBinaryField()
		{
			byte[] result = TextCodec3.V(8, ReadField());
			return result;
		}

		public void SkipField()
		{
			ReadField();
		}

		/// <summary>
		/// Used for the width-2 operation code, the width-3 sequence and width-3 parameter codes; a
		/// positive shortfall from width is passed to fI with '0', a surplus to jT.
		/// </summary>
		private void WriteNumber(int i, int width)
		{
			ByteBuffer2 digits = new ByteBuffer2();
			digits.S(i);
			int num;
			if ((num = width - digits.S()) > 0)
			{
				digits.K();
				digits.fI(num, '0');
				digits.S(i);
			}
			else if (num < 0)
			{
				digits.jT(-num);
			}
			j(digits.j());
		}

		public void WriteRawBytes(byte[] a)
		{
			j(a);
		}

		/// <summary>
		/// Emits the parameter layout the parser reads back: code at width 3, then 58, the value
		/// bytes and 9.
		/// </summary>
		public void WriteCommandFrame(int i, byte[] a)
		{
			WriteNumber(i, 3);
			yN(58);
			j(a);
			yN(9);
		}

		public void WriteStringCommand(int i, string s)
		{
			// Keeps the 901 text in F so GetErrorText also works on outgoing messages.
			if (i == 901)
			{
				F = s;
			}
			WriteCommandFrame(i, TextCodec3.EncodeAsciiOrLatin1Bytes(s));
		}

		public void WriteNumericCommand(int i, int j)
		{
			// Likewise records the 900 code in J before sending the number as text through
			// WriteStringCommand.
			if (i == 900)
			{
				J = j;
			}
			WriteStringCommand(i, NumberBlock.JoinPair<object, object>(string.Empty, (object)j, 960, 901));
		}

		/// <summary>
		/// Sums every byte returned by V() with wraparound at 256 and appends the sum as two hex
		/// characters, padding values below 16 with a leading '0', then byte 3; anything written
		/// after this call is not covered by the sum.
		/// </summary>
		public void WriteChecksum()
		{
			byte[] value = V();
			byte b = 0;
			for (int i = 0; i < value.Length; i++)
			{
				b += value[i];
				b = (byte)(b & 0xFF);
			}
			j(TextCodec3.EncodeAsciiOrLatin1Bytes(((b < 16) ? "0" : "") + TextCodec3.FormatIntHex(b)));
			yN(3);
		}

		/// <summary>
		/// Request codes only; unlisted codes give "Unknown".
		/// </summary>
		private static string GetOperationName(int i)
		{
			string result;
			switch (i)
			{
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
			case 8:
				result = "Set";
				break;
			case 9:
				result = "Get";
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
			default:
				result = "Unknown";
				break;
			}
			return result;
		}

		private void Expect(byte a, byte b)
		{
			if (a != b)
			{
				throw new PgpException(627, "Invalid CIMD message.");
			}
		}

		private int ParseNumber(byte[] a)
		{
			// Null or empty input gives 0; other input is decoded as text and handed to
			// ParseIntOrThrow.
			int result = ((a != null && a.Length != 0) ? TextCodec3.ParseIntOrThrow(TextCodec3.DecodeAsciiOrLatin1(a)) : 0);
			return result;
		}
	}
}
