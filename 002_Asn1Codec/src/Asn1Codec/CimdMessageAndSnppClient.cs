using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Asn1Codec
{
	// Token: 0x020000F5 RID: 245
	internal sealed class CimdWriter : ByteBuffer
	{
		// Token: 0x06001221 RID: 4641 RVA: 0x00090C7C File Offset: 0x0008EE7C
		public CimdWriter() : base()
		{
			base.WriteInt32(0);
			base.WriteInt32(0);
			base.WriteInt32(0);
			base.WriteInt32(0);
		}

		// Token: 0x06001224 RID: 4644 RVA: 0x00090CA7 File Offset: 0x0008EEA7
		public CimdWriter(byte[] m) : base(m)
		{
			base.ReadInt32();
			base.ReadInt32();
			base.ReadInt32();
			base.ReadInt32();
		}

		// Token: 0x06001225 RID: 4645 RVA: 0x00090CD0 File Offset: 0x0008EED0
		public override int GetWrittenLength()
		{
			return this.Limit - 16;
		}

		// Token: 0x06001226 RID: 4646 RVA: 0x00090CEB File Offset: 0x0008EEEB
		public bool Reset()
		{
			return this.Position < this.Limit;
		}

		// Token: 0x06001228 RID: 4648 RVA: 0x00090D13 File Offset: 0x0008EF13
		public override void WriteByteArray(byte[] alc)
		{
			// The length prefix is a single byte, so only the low 8 bits of the length are stored.
			// Arrays of 256 bytes or more are not matched by their prefix.
			this.WriteUByte(alc.Length & 255);
			this.WriteBytesRange(alc, 0, alc.Length);
		}

		// Token: 0x06001229 RID: 4649 RVA: 0x00090D32 File Offset: 0x0008EF32
		public override byte[] ReadPrefixedBytes()
		{
			return base.ReadBytes((int)base.ReadByte() & 255) as byte[];
		}

		// Token: 0x0600122B RID: 4651 RVA: 0x00090D5B File Offset: 0x0008EF5B
		public void WriteBlock(int alc, byte[] alq)
		{
			// Block layout is a 16-bit tag, a 16-bit length, then the bytes.
			base.WriteUInt16(alc);
			base.WriteUInt16(alq.Length);
			this.WriteBytesRange(alq, 0, alq.Length);
		}

		// Token: 0x0600122E RID: 4654 RVA: 0x00090D7D File Offset: 0x0008EF7D
		public void SkipBytes(int alc)
		{
			base.EnsureAvailable(alc);
			this.Position += alc;
		}

		// Token: 0x04000781 RID: 1921
		public const int BufferSize = 1060;

		// Token: 0x04000782 RID: 1922
		public const int MinSize = 30;

		// Token: 0x04000783 RID: 1923
		public const int PayloadLimit = 524;

		// Token: 0x04000784 RID: 1924
		public const int ReadLimit = 526;

		// Token: 0x04000785 RID: 1925
		public const int WriteLimit = 527;
	}

	// Token: 0x020000F7 RID: 247
	internal sealed class CimdMessage : ByteBuffer
	{
		// Token: 0x0600123D RID: 4669 RVA: 0x000921D0 File Offset: 0x000903D0
		public CimdMessage(int ali, int alj)
		{
			this.errorHolder = new FtpSession.ScratchHolder();
			this.operation = 0;
			this.sequence = 0;
			this.Marker = -1;
			this.errorHolder.Payload = null;
			this.operation = ali;
			this.sequence = alj;
			base.WriteByte(2);
			this.WritePadded(ali, 2);
			base.WriteByte(58);
			this.WritePadded(alj, 3);
			base.WriteByte(9);
		}

		// Token: 0x0600123F RID: 4671 RVA: 0x00092240 File Offset: 0x00090440
		public CimdMessage(byte[] alc) : base(alc)
		{
			this.errorHolder = new FtpSession.ScratchHolder();
			this.operation = 0;
			this.sequence = 0;
			this.Marker = -1;
			this.errorHolder.Payload = null;
			// Inbound header layout is STX, two-digit operation, ':', three-digit sequence, TAB.
			// Any mismatch in the fixed bytes throws "Invalid CIMD message.".
			this.Expect(base.ReadByte(), 2);
			this.operation = this.ParseNumber(base.ReadBytes(2));
			this.Expect(base.ReadByte(), 58);
			this.sequence = this.ParseNumber(base.ReadBytes(3));
			this.Expect(base.ReadByte(), 9);
			// The parameter scan below only picks out the error code (900) and error text (901).
			// Position is restored afterwards so that callers read the parameters again from the
			// first one.
			int start = this.Position;
			while (this.IsTerminated())
			{
				// Each parameter starts with a three-digit code. ReadField then skips the ':' that
				// follows it and reads up to the TAB.
				int num = this.GetRemaining();
				if (num == 900)
				{
					this.Marker = this.ReadInt();
				}
				else if (num == 901)
				{
					this.errorHolder.Payload = this.ReadString2();
				}
				else
				{
					this.ReadField();
				}
			}
			this.Position = start;
		}

		// Token: 0x06001243 RID: 4675 RVA: 0x000923FC File Offset: 0x000905FC
		public int GetRawArray()
		{
			return this.operation;
		}

		// Token: 0x06001244 RID: 4676 RVA: 0x00092414 File Offset: 0x00090614
		public string GetOperationName()
		{
			// Response operations are the request operation plus 50. For example, 53 is named
			// "Submit message Response".
			bool flag = this.operation > 50;
			string result;
			if (flag)
			{
				result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(CimdMessage.GetOperationText(this.operation - 50), " Response", 803, '̚');
			}
			else
			{
				result = CimdMessage.GetOperationText(this.operation);
			}
			return result;
		}

		// Token: 0x06001245 RID: 4677 RVA: 0x00092458 File Offset: 0x00090658
		public int GetSequenceNumber()
		{
			return this.sequence;
		}

		// Token: 0x06001246 RID: 4678 RVA: 0x00092470 File Offset: 0x00090670
		public int GetErrorCode()
		{
			return this.Marker;
		}

		// Token: 0x06001247 RID: 4679 RVA: 0x00092488 File Offset: 0x00090688
		public string Rewind()
		{
			// Error text sent by the peer in the message takes precedence. Otherwise the text
			// comes from the built-in table for the error code.
			bool flag = this.errorHolder.Payload != null && ValueHelper.MeasureStringLength<string>(this.errorHolder.Payload, 528, 517) > 0;
			object result;
			if (flag)
			{
				result = this.errorHolder.Payload;
			}
			else
			{
				result = CimdMessage.GetErrorMessage(this.Marker);
			}
			return result as string;
		}

		// Token: 0x06001248 RID: 4680 RVA: 0x000924E0 File Offset: 0x000906E0
		public static string GetErrorMessage(int c)
		{
			switch (c)
			{
			case 0:
				return "No error";
			case 1:
				return "Unexpected operation";
			case 2:
				return "Syntax error";
			case 3:
				return "Unsupported parameter error";
			case 4:
				return "Connection to SMS Center lost";
			case 5:
				return "No response from SMS Center";
			case 6:
				return "General system error";
			case 7:
				return "Cannot find information";
			case 8:
				return "Parameter formatting error";
			case 9:
				return "Requested operation failed";
			case 10:
				return "Temporary congestion error";
			case 100:
				return "Invalid login";
			case 101:
				return "Incorrect access type";
			case 102:
				return "Too many users with this login ID";
			case 103:
				return "Login refused by SMS Center";
			case 104:
				return "Invalid window size";
			case 105:
				return "Windowing disabled";
			case 106:
				return "Virtual SMS Center-based barring";
			case 107:
				return "Invalid subaddr";
			case 108:
				return "Alias account, login refused";
			case 300:
				return "Incorrect destination address";
			case 301:
				return "Incorrect number of destination addresses";
			case 302:
				return "Syntax error in user data parameter";
			case 303:
				return "Incorrect bin/head/normal user data parameter combination";
			case 304:
				return "Incorrect dcs parameter usage";
			case 305:
				return "Incorrect validity period parameters usage";
			case 306:
				return "Incorrect originator address usage";
			case 307:
				return "Incorrect PID parameter usage";
			case 308:
				return "Incorrect first delivery parameter usage";
			case 309:
				return "Incorrect reply path usage";
			case 310:
				return "Incorrect status report request parameter usage";
			case 311:
				return "Incorrect cancel enabled parameter usage";
			case 312:
				return "Incorrect priority parameter usage";
			case 313:
				return "Incorrect tariff class parameter usage";
			case 314:
				return "Incorrect service description parameter usage";
			case 315:
				return "Incorrect transport type parameter usage";
			case 316:
				return "Incorrect message type parameter usage";
			case 318:
				return "Incorrect MMs parameter usage";
			case 319:
				return "Incorrect operation timer parameter usage";
			case 320:
				return "Incorrect dialogue ID parameter usage";
			case 321:
				return "Incorrect alpha originator address usage";
			case 322:
				return "Invalid data for alpha numeric originator";
			case 400:
				return "Incorrect address parameter usage";
			case 401:
				return "Incorrect scts parameter usage";
			case 500:
				return "Incorrect scts parameter usage";
			case 501:
				return "Incorrect mode parameter usage";
			case 502:
				return "Incorrect parameter combination";
			case 600:
				return "Incorrect scts parameter usage";
			case 601:
				return "Incorrect address parameter usage";
			case 602:
				return "Incorrect mode parameter usage";
			case 603:
				return "Incorrect parameter combination";
			case 800:
				return "Changing password failed";
			case 801:
				return "Changing password not allowed";
			case 900:
				return "Unsupported item requested";
			default:
				return "";
			}
		}

		// Token: 0x06001249 RID: 4681 RVA: 0x000931BC File Offset: 0x000913BC
		public bool HasError()
		{
			// Marker starts at -1 and 0 means "No error", so only positive codes count as errors.
			return this.Marker > 0;
		}

		// Token: 0x0600124A RID: 4682 RVA: 0x000931D4 File Offset: 0x000913D4
		public bool IsAckOf(CimdMessage alc)
		{
			// A reply matches a request when its operation is this one plus 50 and both carry the
			// same sequence number.
			return alc != null && alc.GetRawArray() == this.GetRawArray() + 50 && alc.GetSequenceNumber() == this.GetSequenceNumber();
		}

		// Token: 0x0600124B RID: 4683 RVA: 0x00093210 File Offset: 0x00091410
		public CimdMessage ToArray()
		{
			// Builds the empty reply frame for this message: operation plus 50, same sequence
			// number.
			return new CimdMessage(this.GetRawArray() + 50, this.GetSequenceNumber());
		}

		// Token: 0x0600124C RID: 4684 RVA: 0x00093238 File Offset: 0x00091438
		public bool IsTerminated()
		{
			bool flag = this.GetByte(this.GetPosition()) == 3;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// A frame ends at ETX (3). The second test lets parsing stop three bytes short of
				// the end when the byte two ahead is ETX, so the two checksum characters written
				// by WriteChecksum before ETX are never read as a parameter code.
				bool flag2 = this.GetPosition() == this.GetWrittenLength() - 3 && this.GetByte(this.GetPosition() + 2) == 3;
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		// Token: 0x0600124D RID: 4685 RVA: 0x000092A0 File Offset: 0x000090A0
		public int GetRemaining()
		{
			return this.ParseNumber(base.ReadBytes(3));
		}

		// Token: 0x0600124E RID: 4686 RVA: 0x000932B0 File Offset: 0x000914B0
		private byte[] ReadField()
		{
			// Returns the bytes up to the next TAB. A leading ':' or TAB is dropped, so this works
			// whether or not the separator after the code was already consumed. Reading past the
			// buffer end is left to ByteBuffer.ReadByte.
			ByteBuilder crZ = new ByteBuilder();
			byte b = base.ReadByte();
			if (b != 58 && b != 9)
			{
				crZ.AppendByte(b);
			}
			while ((b = base.ReadByte()) != 9)
			{
				crZ.AppendByte(b);
			}
			return crZ.ToArray();
		}

		// Token: 0x06001250 RID: 4688 RVA: 0x000932F4 File Offset: 0x000914F4
		public int ReadInt()
		{
			return this.ParseNumber(this.ReadField());
		}

		// Token: 0x06001251 RID: 4689 RVA: 0x00093318 File Offset: 0x00091518
		public string ReadString2()
		{
			return BufferHelper.ToAsciiString(this.ReadField());
		}

		// Token: 0x06001252 RID: 4690 RVA: 0x00093378 File Offset: 0x00091578
		public byte[] ReadBytes()
		{
			return (byte[])BufferHelper.DecodeBytes(8, this.ReadField());
		}

		// Token: 0x0600125B RID: 4699 RVA: 0x000928F4 File Offset: 0x00090AF4
		public void SkipField()
		{
			this.ReadField();
		}

		// Token: 0x0600125C RID: 4700 RVA: 0x000076C8 File Offset: 0x000058C8
		private void WritePadded(int ali, int alj)
		{
			ByteBuffer3 text = new ByteBuffer3();
			text.AppendInt(ali);
			int padding = alj - text.GetLength();
			if (padding > 0)
			{
				text.Clear();
				text.AppendRepeated(padding, '0');
				text.AppendInt(ali);
			}
			else if (padding < 0)
			{
				text.RemoveChars(-padding);
			}
			byte[] bytes = text.ToBytes();
			this.WriteBytesRange(bytes, 0, bytes.Length);
		}

		// Token: 0x0600125D RID: 4701 RVA: 0x00092418 File Offset: 0x00090618
		public void WriteBytes2(byte[] alc)
		{
			this.WriteBytesRange(alc, 0, alc.Length);
		}

		// Token: 0x0600125E RID: 4702 RVA: 0x00093404 File Offset: 0x00091604
		public void WriteField(int ali, byte[] alq)
		{
			this.WritePadded(ali, 3);
			base.WriteByte(58);
			this.WriteBytesRange(alq, 0, alq.Length);
			base.WriteByte(9);
		}

		// Token: 0x0600125F RID: 4703 RVA: 0x00093424 File Offset: 0x00091624
		public void WriteText(int ali, string alq)
		{
			// Code 901 is the error text and code 900 (in WriteIntField) the error code. Both are
			// also cached so that a built message reports the same values as a parsed one.
			bool flag = ali == 901;
			if (flag)
			{
				this.errorHolder.Payload = alq;
			}
			this.WriteField(ali, BufferHelper.ToAsciiBytes(alq));
		}

		// Token: 0x06001260 RID: 4704 RVA: 0x00093454 File Offset: 0x00091654
		public void WriteIntField(int ali, int alq)
		{
			bool flag = ali == 900;
			if (flag)
			{
				this.Marker = alq;
			}
			this.WriteText(ali, ColumnVisitor.ConcatToString<object, object>(string.Empty, (object)alq, 807, 875));
		}

		// Token: 0x06001261 RID: 4705 RVA: 0x00093480 File Offset: 0x00091680
		public void WriteChecksum()
		{
			byte[] array = base.ToArray();
			byte b = 0;
			for (int i = 0; i < array.Length; i++)
			{
				b += array[i];
				b &= 255;
			}
			// Hex values below 16 come back as a single digit, so a leading "0" is added to keep
			// the checksum exactly two characters wide.
			string s = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((b < 16) ? "0" : "", BufferHelper.Uq(b), 597, 'ɬ');
			byte[] bytes = BufferHelper.ToAsciiBytes(s);
			this.WriteBytesRange(bytes, 0, bytes.Length);
			base.WriteByte(3);
		}

		// Token: 0x06001262 RID: 4706 RVA: 0x000934E4 File Offset: 0x000916E4
		private static string GetOperationText(int ali)
		{
			switch (ali)
			{
			case 1:
				return "Login";
			case 2:
				return "Logout";
			case 3:
				return "Submit message";
			case 4:
				return "Enquire message status";
			case 5:
				return "Delivery request";
			case 6:
				return "Cancel message";
			case 8:
				return "Set";
			case 9:
				return "Get";
			case 20:
				return "Deliver message";
			case 23:
				return "Deliver status report";
			case 40:
				return "Alive";
			case 98:
				return "General error response";
			case 99:
				return "Nack";
			default:
				return "Unknown";
			}
		}

		// Token: 0x06001263 RID: 4707 RVA: 0x00093614 File Offset: 0x00091814
		private void Expect(byte c, byte alc)
		{
			bool flag = c != alc;
			if (flag)
			{
				throw new OpmlException(627, "Invalid CIMD message.");
			}
		}

		// Token: 0x06001264 RID: 4708 RVA: 0x00093650 File Offset: 0x00091850
		private int ParseNumber(byte[] alc)
		{
			// An empty or null field counts as 0 rather than failing to parse.
			bool flag = alc == null || alc.Length == 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = BufferHelper.ParseInt(BufferHelper.ToAsciiString(alc));
			}
			return result;
		}

		// Token: 0x04000786 RID: 1926
		public const byte StartByte = 2;

		// Token: 0x04000787 RID: 1927
		public const byte EndByte = 3;

		// Token: 0x04000788 RID: 1928
		public const byte FieldSeparator = 58;

		// Token: 0x04000789 RID: 1929
		public const byte FieldTerminator = 9;

		// Token: 0x0400078A RID: 1930
		private int operation;

		// Token: 0x0400078B RID: 1931
		private int sequence;

		// Token: 0x0400078C RID: 1932
		private FtpSession.ScratchHolder errorHolder;

		// Token: 0x02000378 RID: 888
		[StructLayout(LayoutKind.Auto)]
		internal struct ResponseRecord
		{
			// Token: 0x04001054 RID: 4180
			internal bool IsPresent;

			// Token: 0x04001055 RID: 4181
			internal string Label;

			// Token: 0x04001056 RID: 4182
			internal string Value;

			// Token: 0x04001057 RID: 4183
			internal int Width;

			// Token: 0x04001058 RID: 4184
			internal int Offset;

			// Token: 0x04001059 RID: 4185
			internal string Tag;

			// Token: 0x0400105A RID: 4186
			internal string Suffix;
		}
	}

	// Token: 0x020000F6 RID: 246
	internal sealed partial class QueuedFileMatcher : IFilterCheck
	{
		// Token: 0x06001266 RID: 4710 RVA: 0x0004909C File Offset: 0x0004729C
		public bool Matches(FileNode c, string cKg)
		{
			return AuthenticatedAesStream.CheckSuffix<string, string>(cKg, ".queued", 511, 448);
		}

		public QueuedFileMatcher()
		{
		}
	}

	// Token: 0x020000F8 RID: 248
	internal sealed partial class SnppPagerClient : FileTransferClient
	{
		// Token: 0x06001273 RID: 4723 RVA: 0x0009121C File Offset: 0x0008F41C
		public SnppPagerClient(object obj, object logger) : base(obj, logger)
		{
			this.state = new EvdeFen.Functions.STR.FormatState();
			this.state.Precision = 0;
			this.state.Sign = "";
			this.state.Integer = "";
			this.loginId = "";
			this.state.Fraction = "";
			this.state.Digits = "";
			this.singleLineMessage = false;
			this.state.Options = null;
			bool flag = obj is ProxyBase;
			if (flag)
			{
				this.state.Options = (ProxyBase)obj;
			}
			this.SetSendPayload(SessionBase.CrLfBytes);
			this.SetSingleLineMode(true);
			// Failure to apply the default port 444 is ignored, so construction still succeeds.
			try
			{
				this.SetRemotePort(444);
			}
			catch (OpmlException value)
			{
			}
			this.ClearFields();
		}

		// Token: 0x06001274 RID: 4724 RVA: 0x00092308 File Offset: 0x00090508
		public override void AssignCallbacks(object cKI)
		{
			bool flag = cKI is ProxyBase;
			if (flag)
			{
				this.state.Options = (ProxyBase)cKI;
			}
			base.AssignCallbacks(cKI);
		}

		// Token: 0x06001277 RID: 4727 RVA: 0x00093B84 File Offset: 0x00091D84
		protected internal override string ApplyConfigProperty(IConfigReader cKI)
		{
			object result;
			if (cKI.r("SingleLineMessage"))
			{
				if (cKI.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>(string.Empty, (object)this.singleLineMessage, 260, 328);
				}
				else
				{
					this.singleLineMessage = cKI.a();
					result = "";
				}
			}
			else if (cKI.r("LoginId"))
			{
				if (cKI.i())
				{
					result = this.loginId;
				}
				else
				{
					this.loginId = cKI.K();
					result = "";
				}
			}
			else
			{
				result = base.ApplyConfigProperty(cKI);
			}
			return result as string;
		}

		// Token: 0x06001278 RID: 4728 RVA: 0x00093C58 File Offset: 0x00091E58
		public void GetAuthHeader()
		{
			this.RunAction(1);
		}

		// Token: 0x06001279 RID: 4729 RVA: 0x000934A0 File Offset: 0x000916A0
		public void GetError()
		{
			this.RunAction(2);
		}

		// Token: 0x0600127A RID: 4730 RVA: 0x000926CC File Offset: 0x000908CC
		public override void ResetState()
		{
			this.RunAction(4);
		}

		// Token: 0x0600127B RID: 4731 RVA: 0x000934B8 File Offset: 0x000916B8
		public void AcquireMasterThread()
		{
			this.RunAction(3);
		}

		// Token: 0x0600127C RID: 4732 RVA: 0x00093C7C File Offset: 0x00091E7C
		internal void SetRecordFile(string yMB)
		{
			bool flag = yMB != null;
			if (flag)
			{
				this.OnStatus(0, yMB);
			}
			this.SendText(yMB, "\r\n");
			bool flag2 = false;
			// Reads SNPP replies until one of them ends the command. Replies starting with '1' and
			// "214" help lines are informational and lead to another read. Other '2' replies, and
			// replies starting with '3', '8' or '9', return. An empty reply or any other leading
			// digit throws a protocol error with code 321.
			while (true)
			{
				this.OnStatus(1, this.ResponseText);
				int num = ValueHelper.MeasureStringLength<string>(this.ResponseText, 610, 631);
				bool flag3 = num > 0;
				if (flag3)
				{
					switch (ColumnVisitor.ReadCharAt<string>(this.ResponseText, 0, 'ϲ', 'Ν'))
					{
					case '1':
						break;
					case '2':
						if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.ResponseText, "214", 935, 911))
						{
							return;
						}
						break;
					case '3':
					case '8':
					case '9':
						return;
					default:
						flag2 = true;
						break;
					}
				}
				else
				{
					flag2 = true;
				}
				bool flag4 = flag2;
				if (flag4)
				{
					throw new OpmlException(321, MessageFormatter.FormatMessage<string, string, string>("SNPP protocol error. ", this.ResponseText, ".", 'Ÿ', 340));
				}
				this.ReceiveUntilDone();
			}
		}

		// Token: 0x0600127F RID: 4735 RVA: 0x00093E98 File Offset: 0x00092098
		private void SendPage()
		{
			// A page needs a pager id. Without one, code 324 is thrown before anything is sent.
			bool flag = ValueHelper.MeasureStringLength<string>(this.state.Digits, 866, 887) == 0;
			if (flag)
			{
				throw new OpmlException(324, "Please specify a pagerId.");
			}
			this.SetRecordFile(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("PAGE ", this.state.Digits, 205, 'ô'));
			// In single-line mode the text goes in one MESS command. Otherwise DATA is used, and
			// the text is followed by a line holding only "." to end it.
			bool flag2 = this.singleLineMessage;
			if (flag2)
			{
				this.SetRecordFile(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("MESS ", this.state.Fraction, 329, 'Ű'));
			}
			else
			{
				this.SetRecordFile("DATA");
				this.SetRecordFile(this.state.Fraction + "\r\n.");
			}
			this.SetRecordFile("SEND");
		}

		// Token: 0x06001280 RID: 4736 RVA: 0x00093F70 File Offset: 0x00092170
		private void ClearFields()
		{
			this.state.Digits = (this.state.Fraction = (this.state.Integer = (this.state.Sign = "")));
		}

		// Token: 0x06001281 RID: 4737 RVA: 0x00093FC4 File Offset: 0x000921C4
		private void Connect()
		{
			bool flag = !this.IsConnected();
			if (flag)
			{
				this.OnStatus(2, "Connecting to SNPP server.");
				this.GetThreadUICulture();
				try
				{
					// A null command sends nothing. It only reads the server's greeting after
					// connecting.
					this.SetRecordFile(null);
					bool flag2 = ValueHelper.MeasureStringLength<string>(this.loginId, 241, 228) > 0;
					if (flag2)
					{
						this.SetRecordFile(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("LOGI ", this.loginId, 945, 'Έ'));
					}
					bool flag3 = ValueHelper.MeasureStringLength<string>(this.state.Integer, 936, 957) > 0;
					if (flag3)
					{
						this.SetRecordFile(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("CALL ", this.state.Integer, 495, 'ǖ'));
					}
				}
				catch (OpmlException ex)
				{
					// Teardown failures during a failed login are swallowed so that the original
					// error reaches the caller.
					OpmlException ex2 = ex;
					try
					{
						this.Disconnect();
					}
					catch (OpmlException value)
					{
					}
					throw ex2;
				}
			}
		}

		// Token: 0x06001282 RID: 4738 RVA: 0x000940B0 File Offset: 0x000922B0
		private void Disconnect()
		{
			bool flag = this.IsConnected();
			if (flag)
			{
				try
				{
					this.OnStatus(2, "Forcing disconnection from SNPP server.");
					this.SetRecordFile("QUIT");
				}
				finally
				{
					this.StartConnection(false);
				}
			}
		}

		// Token: 0x06001283 RID: 4739 RVA: 0x0004909C File Offset: 0x0004729C
		public bool ReceiveLoop()
		{
			return this.state.Precision == 0;
		}

		public void RunAction(int ali)
		{
			this.ExecuteAction(ali);
		}

		// Token: 0x06001285 RID: 4741 RVA: 0x00093850 File Offset: 0x00091A50
		private void ExecuteAction(int ali)
		{
			bool flag = ali == 0;
			if (flag)
			{
				// Action 0 only raises the interruption and does not take the busy slot.
				this.RaiseInterrupted();
			}
			else
			{
				object syncRoot;
				// Only one action runs at a time. Precision holds the action in progress, and it
				// is claimed under the lock before any I/O. A second caller throws code 323
				// instead of interleaving commands on the socket.
				ItemForwarder.EnterLock<object>(syncRoot = this.SyncRoot, 'ʨ', 704);
				try
				{
					bool flag2 = this.state.Precision != 0;
					if (flag2)
					{
						throw new OpmlException(323, "Busy performing current action.");
					}
					this.ThrowPendingErrors();
					this.state.Precision = ali;
				}
				finally
				{
					MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 841, 833);
				}
				try
				{
					switch (ali)
					{
					case 1:
						this.Connect();
						break;
					case 2:
						this.Disconnect();
						break;
					case 3:
						this.Connect();
						this.SendPage();
						break;
					case 4:
						this.ClearFields();
						break;
					case 5:
						bool flag3 = ValueHelper.MeasureStringLength<string>(this.state.Sign, 779, 798) > 0;
						if (flag3)
						{
							this.SetRecordFile(this.state.Sign);
						}
						break;
					}
				}
				finally
				{
					// Precision is always cleared here, even if the action failed, so that the
					// client can accept a new action. Code 201 causes the connection to be dropped
					// before pending errors are rethrown.
					ItemForwarder.EnterLock<object>(syncRoot = this.SyncRoot, 'Ρ', 969);
					try
					{
						try
						{
							if (this.PendingError != null)
							{
								bool flag4 = this.PendingError.GetCode() == 201;
								if (flag4)
								{
									try
									{
										this.ProcessConnection(false, false);
									}
									catch (OpmlException value)
									{
									}
								}
								this.ThrowPendingErrors();
							}
						}
						finally
						{
							this.state.Precision = 0;
							this.FinishConnectCleanup();
						}
					}
					finally
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}

		// Token: 0x06001286 RID: 4742 RVA: 0x00094008 File Offset: 0x00092208
		public int GetTimeout2()
		{
			return this.state.Precision;
		}

		// Token: 0x06001287 RID: 4743 RVA: 0x00095B68 File Offset: 0x00093D68
		public string GetSessionObject()
		{
			return this.GetRemoteHost();
		}

		// Token: 0x06001288 RID: 4744 RVA: 0x000925E8 File Offset: 0x000907E8
		public void WriteRaw(string mOo)
		{
			try
			{
				this.SetRemoteHost(mOo);
			}
			catch (OpmlException ex)
			{
				OpmlException ex2 = ex;
				throw ex2;
			}
		}

		// Token: 0x06001289 RID: 4745 RVA: 0x00094020 File Offset: 0x00092220
		public int GetRecordFile()
		{
			return this.GetRemotePort();
		}

		// Token: 0x0600128A RID: 4746 RVA: 0x00092670 File Offset: 0x00090870
		public void SetConnectTimeout(int ali)
		{
			this.SetRemotePort(ali);
		}

		// Token: 0x0600128B RID: 4747 RVA: 0x00095B84 File Offset: 0x00093D84
		public string AreEventsSynchronized()
		{
			return this.state.Digits;
		}

		// Token: 0x0600128C RID: 4748 RVA: 0x00095BA4 File Offset: 0x00093DA4
		public void SetPagerId(string mOo)
		{
			// Null inputs are kept as empty strings, so the length checks before sending never see
			// null.
			this.state.Digits = (mOo ?? "");
		}

		// Token: 0x0600128D RID: 4749 RVA: 0x00095BC0 File Offset: 0x00093DC0
		public string GetThreadCulture()
		{
			return this.state.Fraction;
		}

		// Token: 0x0600128E RID: 4750 RVA: 0x00095BE0 File Offset: 0x00093DE0
		public void ParseInteger(string mOo)
		{
			this.state.Fraction = (mOo ?? "");
		}

		// Token: 0x0600128F RID: 4751 RVA: 0x00095BFC File Offset: 0x00093DFC
		public string IsRunningOnMono()
		{
			return this.state.Integer;
		}

		// Token: 0x06001290 RID: 4752 RVA: 0x00095C1C File Offset: 0x00093E1C
		public void SetCallerId(string mOo)
		{
			this.state.Integer = (mOo ?? "");
		}

		// Token: 0x06001291 RID: 4753 RVA: 0x00095C38 File Offset: 0x00093E38
		public void ToCharSequence(string mOo)
		{
			// Stores the raw command and sends it at once through action 5. An empty command sends
			// nothing.
			this.state.Sign = (mOo ?? "");
			this.ExecuteAction(5);
		}

		// Token: 0x06001296 RID: 4758 RVA: 0x00094038 File Offset: 0x00092238
		public override void RaiseStatus(string yMB, int ali, string alq, string
			alc)
		{
			bool flag = this.state.Options != null;
			if (flag)
			{
				this.state.Options.NotifyStatus(yMB, ali, alq);
			}
		}

		// Token: 0x06001299 RID: 4761 RVA: 0x00095E14 File Offset: 0x00094014
		public override void RaiseConnectionError(int ali, string alq)
		{
			bool flag = ali == 0;
			if (flag)
			{
				this.OnStatus(2, "Connected.");
			}
			else
			{
				this.ReportError(new OpmlException(322, "Error communicating with server."));
			}
		}

		// Token: 0x0600129C RID: 4764 RVA: 0x00095E54 File Offset: 0x00094054
		public override void RaiseClosed(int ali, string alq)
		{
			bool flag = ali == 0;
			if (flag)
			{
				this.OnStatus(2, "Disconnected.");
			}
			else
			{
				this.ReportError(new OpmlException(322, "Error communicating with server."));
			}
		}

		// Token: 0x0600129F RID: 4767 RVA: 0x0008E2F8 File Offset: 0x0008C4F8
		public override void OnStatus(int ali, string alq)
		{
			bool flag = this.state.Options != null;
			if (flag)
			{
				this.state.Options.NotifyMessage(ali, alq);
			}
		}

		// Token: 0x060012A0 RID: 4768 RVA: 0x000925B4 File Offset: 0x000907B4
		public override void OnErrorReported(int ali, string alq)
		{
			bool flag = this.state.Options != null;
			if (flag)
			{
				this.state.Options.NotifyProgress(ali, alq);
			}
		}

		// Token: 0x0400078D RID: 1933
		public const int ProtocolError2 = 321;

		// Token: 0x0400078E RID: 1934
		public const int ConnectionError = 322;

		// Token: 0x0400078F RID: 1935
		public const int BusyError = 323;

		// Token: 0x04000790 RID: 1936
		public const int MissingPagerId = 324;

		// Token: 0x04000791 RID: 1937
		private const int ActionNone = 0;

		// Token: 0x04000792 RID: 1938
		private const int ActionConnect = 1;

		// Token: 0x04000793 RID: 1939
		private const int ActionDisconnect = 2;

		// Token: 0x04000794 RID: 1940
		private const int ActionSend = 3;

		// Token: 0x04000795 RID: 1941
		private const int ActionReset = 4;

		// Token: 0x04000796 RID: 1942
		private const int ActionCommand = 5;

		// Token: 0x04000797 RID: 1943
		private const int StatusRequest = 0;

		// Token: 0x04000798 RID: 1944
		private const int StatusResponse = 1;

		// Token: 0x04000799 RID: 1945
		private const int StatusInfo = 2;

		// Token: 0x0400079A RID: 1946
		private const int DefaultPort = 444;

		// Token: 0x0400079B RID: 1947
		private string loginId;

		// Token: 0x0400079C RID: 1948
		private bool singleLineMessage;

		// Token: 0x0400079D RID: 1949
		// Made before the base constructor runs, which hands the owner to AssignCallbacks.
		private EvdeFen.Functions.STR.FormatState state = new EvdeFen.Functions.STR.FormatState();
	}
}
