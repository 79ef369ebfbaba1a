/*
 * Builds DNS queries, sends them to a name server and parses the replies into three record lists
 * (answer, authority, additional) held in base.Records, with SetSource choosing which list is
 * read. RunQuery either hands the query to QueryDnsRecords, whose callback AddRecord fills the
 * lists, or encodes a query packet itself and passes it to SendPacket. The reply arrives through
 * OnDataReceived, which decodes the header and records, writes an optional protocol log and
 * reports through NotifyResult to the owner's IMessageSink. Queries run under a lock on SyncRoot,
 * and while a timeout is set the caller waits until the status text becomes non-empty. When
 * MaxAttempts is 0, a truncated reply switches to the s.d sending path and the query is repeated
 * from the finally block.
 */
#pragma warning disable 1591

namespace Asn1Codec
{
	using System;
	using System.Collections;
	using MelmeTro;
	
	internal sealed partial class DnsClient : DnsResolver
	{
		
		/// <summary>
		/// Error codes carried by OpmlException; the methods below throw the same values as
		/// literals, for example 220 from GetRecordValue and 222 from SetSource.
		/// </summary>
		protected internal const int ErrorInvalidQueryType = 223;
		
		protected internal const int ErrorInvalidSource = 222;
		
		protected internal const int ErrorIndexOutOfRange = 220;
		
		protected internal const int ErrorNone = 0;
		
		protected internal const int ErrorReserved2 = 221;
		
		protected internal const int ErrorServerUnknown = 224;
		
		protected internal const int ErrorParseAddress = 225;
		
		/// <summary>
		/// Indexes into base.Records, which always holds three lists; AddRecord and OnDataReceived
		/// file records under these values, and SetSource picks one for reading.
		/// </summary>
		public const int AnswerSection = 0;
		
		public const int AdditionalSection = 2;
		
		public const int AuthoritySection = 1;
		
		/// <summary>
		/// Set to 1 by Reset and ClearResults, and otherwise changed only through SetPhase.
		/// </summary>
		private int phase;
		
		/// <summary>
		/// Holds a copy of the latest reply so ReadName can follow compression pointers that refer
		/// back to earlier offsets in the same packet.
		/// </summary>
		private ByteBuilder packetBuffer;
		
		/// <summary>
		/// Captured once in the constructor from the owner; Reset leaves it alone, so ResetOptions
		/// keeps reporting to the same sink. It is null when the owner does not implement
		/// IMessageSink, and then results and errors are dropped.
		/// </summary>
		private IMessageSink messageSink;
		
		/// <summary>
		/// Set only through the UseDNSAPIDLL configuration property; when true, RunQuery skips
		/// packet building and calls QueryDnsRecords instead. Reset does not clear it.
		/// </summary>
		private bool useDnsApi;
		
		public DnsClient(object owner, object context) : 
				base(owner, context)
		{
			// These assignments are repeated by Reset, which the constructor calls last and which
			// also creates the socket and the message channel.
			s = new ClientState();
			this.Domain = "";
			TypeCode = 1;
			s.l = true;
			phase = 1;
			Length = 0;
			Ttl = 0;
			s.h = "";
			packetBuffer = new ByteBuilder();
			base.Records = new EntryList[3];
			IsRecursive = false;
			IsConnected = false;
			s.i = new TextBuilder2();
			messageSink = null;
			Socket = null;
			base.Sender = null;
			s.d = false;
			base.MaxAttempts = 1;
			useDnsApi = false;
			if ((owner is IMessageSink))
			{
				messageSink = ((IMessageSink)(owner));
			}
			this.Reset();
		}
		
		public override void ResetOptions()
		{
			this.Reset();
		}
		
		/// <summary>
		/// Returns every query option to its default and builds a fresh ProxySocket and
		/// TcpMessageChannel sharing SyncRoot. Records, status and log from earlier queries are
		/// lost because the lists and the log builder are replaced. A failure from
		/// SetConnected(true) is swallowed, so resetting never throws it.
		/// </summary>
		private void Reset()
		{
			this.Domain = "";
			TypeCode = 1;
			s.l = true;
			phase = 1;
			Length = 0;
			Ttl = 0;
			s.h = "";
			packetBuffer = new ByteBuilder();
			base.Records = new EntryList[3];
			IsRecursive = false;
			IsConnected = false;
			s.i = new TextBuilder2();
			Socket = null;
			base.Sender = null;
			s.d = false;
			base.MaxAttempts = 1;
			// Socket and Sender were nulled just above; the channel must exist before
			// AssignCallbacks so the socket has something to report into.
			Socket = new ProxySocket(null, SyncRoot);
			base.Sender = new TcpMessageChannel(this, Socket);
			Socket.AssignCallbacks(base.Sender);
			{
				// Each section gets an empty list, so readers never see a null entry.
				int index = 0;
				for (
				; (index < base.Records.Length); 
				index = (index + 1))
				{
					base.Records[index] = new EntryList();
				}
			}
			// Recursion desired is the default, so the third header byte of each query is 1 unless
			// this is changed.
			SetRecursionDesired(true);
			this.ClearResults();
			try
			{
				base.SetConnected(true);
			}
			catch (OpmlException)
			{
			}
		}
		
		/// <summary>
		/// Empties the three record lists and resets the status code, status text and phase before
		/// each query. RunQuery relies on the status text being empty so that its wait loop blocks
		/// until OnDataReceived fills it. The protocol log is cleared only while logging
		/// (IsConnected) is on.
		/// </summary>
		private void ClearResults()
		{
			Ttl = 0;
			s.h = "";
			phase = 1;
			{
				int index = 0;
				for (
				; (index < base.Records.Length); 
				index = (index + 1))
				{
					TableInfoCollection.ClearList(base.Records[index], 181, 146);
				}
			}
			if (IsConnected)
			{
				s.i.SetLength(0);
			}
		}
		
		/// <summary>
		/// Stops the active base-class path if it is running, then passes the server to
		/// AddNameServer; no query is sent here.
		/// </summary>
		public void Lookup(string server)
		{
			if (this.IsActive())
			{
				this.SetMasterThreadEnabled(false);
			}
			this.AddNameServer(server);
		}
		
		/// <summary>
		/// Returns the record list chosen by SetSource; this defaults to the answer list because
		/// Length starts at 0.
		/// </summary>
		public EntryList IsAbsoluteTimeout()
		{
			return base.Records[Length];
		}
		
		/// <summary>
		/// Reads one field of a record in the selected list. The index must be between 0 and
		/// count-1 or OpmlException 220 is thrown, so an empty list rejects every index.
		/// </summary>
		public string GetRecordValue(int index, string field)
		{
			EntryList entries = this.IsAbsoluteTimeout();
			if ((index < 0) || (index >= entries.GetCount()))
			{
				throw new OpmlException(220, "Invalid record index (out of range).");
			}
			return BufferHelper.Us(((DnsResourceRecord)(entries.GetItem(index))).GetFieldBytes(field));
		}
		
		/// <summary>
		/// RunQuery treats the value 100 as a reverse lookup: it is rejected with 223 on the
		/// QueryDnsRecords path and otherwise becomes a type 12 (PTR) query for the name built by
		/// ToReverseName.
		/// </summary>
		public void SetQueryType(int queryType)
		{
			TypeCode = queryType;
		}
		
		public int AcquireMasterThread()
		{
			return TypeCode;
		}
		
		public string GetQosFlags()
		{
			return this.Domain;
		}
		
		public void SetRecursionDesired(bool value)
		{
			s.l = value;
		}
		
		public bool IsMasterThreadEnabled()
		{
			return s.l;
		}
		
		/// <summary>
		/// Ttl holds the last response code, or 100 when nothing was found or QueryDnsRecords
		/// failed.
		/// </summary>
		public int IsRunningOnMono()
		{
			return Ttl;
		}
		
		/// <summary>
		/// Status text: empty while a query is outstanding, "OK" on success, or an error
		/// description.
		/// </summary>
		public string GetThreadCulture()
		{
			return s.h;
		}
		
		public int GetRecordFile()
		{
			return phase;
		}
		
		public void SetPhase(int value)
		{
			phase = value;
		}
		
		public int GetPollInterval()
		{
			return Length;
		}
		
		/// <summary>
		/// Selects which list IsAbsoluteTimeout and GetRecordValue read; values below 0 or above 3
		/// raise OpmlException 222.
		/// </summary>
		public void SetSource(int source)
		{
			if (((source < 0) 
						|| (source > 3)))
			{
				throw new OpmlException(222, "Invalid record source.");
			}
			Length = source;
		}
		
		/// <summary>
		/// Raises the interrupt on this object and, in s.d mode, also interrupts the socket when it
		/// is not connected.
		/// </summary>
		public void Connect()
		{
			this.RaiseInterrupted();
			if ((s.d 
						&& (Socket.IsConnected() == false)))
			{
				Socket.Interrupt();
			}
		}
		
		/// <summary>
		/// Forwards the same wait to both the base class and the socket.
		/// </summary>
		internal override void WaitForMilliseconds(int milliseconds)
		{
			base.WaitForMilliseconds(milliseconds);
			Socket.WaitForMilliseconds(milliseconds);
		}
		
		/// <summary>
		/// Clears any earlier socket error, then readies the chosen transport. With s.d set, the
		/// socket is connected to the remote host and port using the current timeout unless it is
		/// already connected; otherwise the base-class path used by SendBytes is enabled if it is
		/// not active.
		/// </summary>
		private void PrepareConnection()
		{
			Socket.SetError(null);
			if (s.d)
			{
				if ((Socket.IsConnected() == false))
				{
					Socket.SetTimeoutValue(((ScriptSession)this).IsRunningOnMono());
					Socket.SetRemoteHost(this.GetRemoteHost());
					Socket.SetRemotePort(this.GetRemotePort());
					Socket.ProcessConnection(true, true);
				}
			}
			else
			{
				if ((this.IsActive() == false))
				{
					this.SetMasterThreadEnabled(true);
				}
			}
		}
		
		/// <summary>
		/// Stops both transports: the base-class path and the socket.
		/// </summary>
		private void CloseConnection()
		{
			this.SetMasterThreadEnabled(false);
			Socket.ProcessConnection(false, true);
		}
		
		/// <summary>
		/// Runs one query under the lock on SyncRoot; Monitor.Exit in finally pairs with the
		/// EnterLock call on every exit path. It first waits out any reply still being handled
		/// (IsRecursive), then clears old results and stores the host as Domain.
		/// </summary>
		private void RunQuery(string host)
		{
			object lockObject = SyncRoot;
			ItemForwarder.EnterLock(lockObject, 'ʄ', 748);
			try
			{
				while (IsRecursive)
				{
					this.WaitUntilDeadline();
				}
				this.ClearResults();
				this.Domain = BufferHelper.U(host);
				if (useDnsApi)
				{
					if ((TypeCode == 100))
					{
						throw new OpmlException(ErrorInvalidQueryType, "Invalid QueryType.");
					}
					try
					{
						MaxFunction.QueryDnsRecords(host, TypeCode, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(this.AddRecord), 901, 'Ϲ');
					}
					catch (System.Exception ex)
					{
						Ttl = 100;
						s.h = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Internal error: ", OperationDispatcher.GetExceptionMessage(ex, 'ȩ', 518), 868, '͝');
					}
					// The section counts are checked right after the call, so any record added by
					// AddRecord counts as success and overrides the status set by an earlier
					// exception.
					if ((ColumnVisitor.CountItems(base.Records[0], 'ρ', 'ή') > 0) 
								|| (ColumnVisitor.CountItems(base.Records[1], 'ŉ', 'Ħ') > 0) 
								|| (ColumnVisitor.CountItems(base.Records[2], 'ɗ', 'ȸ') > 0))
					{
						Ttl = 0;
						s.h = "OK";
					}
					else
					{
						Ttl = 100;
						s.h = "No records were found.";
					}
					return;
				}
				// An empty host closes both transports and sends nothing.
				if ((ValueHelper.MeasureStringLength(this.Domain, 882, 871) == 0))
				{
					this.CloseConnection();
					return;
				}
				// base.IsMasterThreadEnabled() yields the server address string here; if it is
				// empty there is nowhere to send, and error 224 is raised.
				if ((ValueHelper.MeasureStringLength(base.IsMasterThreadEnabled(), 510, 491) == 0))
				{
					string message = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new OpmlException(224, message);
				}
				this.PrepareConnection();
				int queryType = TypeCode;
				string queryName = this.Domain;
				switch (queryType)
				{
					case 100:
						queryName = this.ToReverseName(this.Domain);
						queryType = 12;
						break;
				}
				// The 12-byte header holds the request id as high and low bytes, then a flags byte
				// whose low bit is the recursion desired bit, then a zero byte, a question count
				// of 1, and zero answer, authority and additional counts. For example, RequestId
				// 0x1234 with recursion on starts 12 34 01 00 00 01.
				ByteBuilder packet = new ByteBuilder();
				packet.AppendByte((byte)((base.RequestId & 65280) 
							>> 8));
				packet.AppendByte((byte)(base.RequestId 
							& 255));
				packet.AppendByte((byte)(s.l ? 1 : 0));
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)1);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				int end = 0;
				byte[] nameBytes = BufferHelper.Ux(queryName);
				while ((end < nameBytes.Length))
				{
					int start = end;
					for (
					; ((end < nameBytes.Length) 
								&& (nameBytes[end] != 46)); 
					end = (end + 1))
					{
					}
					packet.AppendByte((byte)(end - start));
					packet.AppendSegment(nameBytes, start, end);
					if ((end < nameBytes.Length))
					{
						end = (end + 1);
					}
				}
				// A zero byte closes the name. Then comes the type as two bytes, of which only the
				// low byte carries queryType, and then class 0 1 (IN).
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)queryType);
				packet.AppendByte((byte)0);
				packet.AppendByte((byte)1);
				// The id advances and is kept within 15 bits, so 32767 wraps to 0.
				base.RequestId++;
				base.RequestId &= 32767;
				((ScriptSession)this).UpdateDeadline();
				((ScriptSession)Socket).UpdateDeadline();
				//  Send data to the DNS server
				this.SendPacket(packet.ToArray());
				// When this value, the one PrepareConnection passes to SetTimeoutValue, is
				// positive, the call blocks until OnDataReceived sets the status and finishes.
				// With 0 it returns at once, and the result arrives through the sink.
				if ((((ScriptSession)this).IsRunningOnMono() > 0))
				{
					while (((s.h.Length == 0) 
								|| IsRecursive))
					{
						this.WaitUntilDeadline();
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		
		/// <summary>
		/// Callback for QueryDnsRecords: files a record built from the supplied fields into the
		/// list named by sectionName. Any unrecognised name falls into the additional list (2).
		/// </summary>
		public void AddRecord(string domain, int recordType, int ttl, int dataLength, string sectionName, string typeName, string text, ArrayList fields)
		{
			int section = 2;
			if (BufferHelper.EqualsOrdinal("additional", sectionName))
			{
				section = 2;
			}
			else
			{
				if (BufferHelper.EqualsOrdinal("authority", sectionName))
				{
					section = 1;
				}
				else
				{
					if (BufferHelper.EqualsOrdinal("answer", sectionName))
					{
						section = 0;
					}
				}
			}
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(base.Records[section], new DnsResourceRecord(fields, dataLength, domain, ttl, recordType), 635, 'ɭ');
		}
		
		/// <summary>
		/// With s.d set the packet goes through the TcpMessageChannel; otherwise it goes through
		/// the base class's SendBytes.
		/// </summary>
		private void SendPacket(byte[] data)
		{
			if (s.d)
			{
				base.Sender.SendMessage(data);
			}
			else
			{
				this.SendBytes(data);
			}
		}
		
		/// <summary>
		/// MaxAttempts 2 forces the s.d path from the start; any other value starts on the other
		/// path, and with 0, OnDataReceived may switch over when a reply has the truncation bit.
		/// </summary>
		public void ResolveHost(string host)
		{
			s.d = false;
			if ((base.MaxAttempts == 2))
			{
				s.d = true;
			}
			this.RunQuery(host);
		}
		
		/// <summary>
		/// First reads exactly four dot-separated octets into an in-addr.arpa name, ignoring any
		/// further tokens. Any exception leaves the result empty, and the IPv6 branch is then
		/// tried.
		/// </summary>
		private string ToReverseName(string address)
		{
			StringTokenizer tokenizer = new StringTokenizer(address, ".");
			string result = "";
			try
			{
				int index = 0;
				for (
				; (index < 4); 
				index = (index + 1))
				{
					int octet = BufferHelper.F(tokenizer.NextToken());
					result = MessageFormatter2.r(octet, ".", result, 'έ', 'Τ');
				}
				result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "in-addr.arpa", 89, '`');
			}
			catch (System.Exception)
			{
				result = "";
			}
			if ((ValueHelper.MeasureStringLength(result, UdpControl.ErrorGeneric, 294) == 0))
			{
				// Splits at ':' and writes each hex digit as its own label, adding to the front of
				// the result, before ip6.arpa is appended.
				string[] groups = BufferHelper.a(address, ":", true, true);
				try
				{
					// Non-empty groups are counted so that one empty group can stand for the 8 -
					// groupCount missing ones, each adding four zero labels. For example,
					// "2001:db8::1" has three non-empty groups, so its inner empty entry yields
					// five zero groups, provided the split keeps empty entries.
					int groupCount = 0;
					int index = 0;
					for (
					; (index < groups.Length); 
					index = (index + 1))
					{
						if ((ValueHelper.MeasureStringLength(groups[index], 345, 332) > 0))
						{
							groupCount = (groupCount + 1);
						}
					}
					index = 0;
					for (
					; (index < groups.Length); 
					index = (index + 1))
					{
						string group = groups[index];
						if ((ValueHelper.MeasureStringLength(group, 340, 321) == 0))
						{
							// Empty entries at either end come from a leading or trailing "::" and
							// are skipped, so only an inner empty entry inserts the zero groups.
							if (((index == 0) 
										|| (index >= (groups.Length - 1))))
							{
								continue;
							}
							for (int fill = 0; (fill < (8 - groupCount)); fill = (fill + 1))
							{
								result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("0.0.0.0.", result, 83, 'j');
							}
						}
						else
						{
							//  Print leading zeros
							int digit = (4 - ValueHelper.MeasureStringLength(group, 606, 587));
							for (
							; (digit > 0); 
							digit = (digit - 1))
							{
								result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("0.", result, 590, 'ɷ');
							}
							// After padding, each digit of the group is added, so "db8"
							// contributes one padding 0 and then d, b and 8.
							digit = 0;
							for (
							; (digit < ValueHelper.MeasureStringLength(group, 727, 706)); 
							digit = (digit + 1))
							{
								result = MessageFormatter2.r(ColumnVisitor.ReadCharAt(group, digit, 'Ą', 'ū'), ".", result, 'Ǣ', 'ǫ');
							}
						}
					}
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "ip6.arpa", 876, '͕');
				}
				catch (System.Exception)
				{
					result = "";
				}
			}
			// Neither form parsed, so OpmlException 225 names the input.
			if ((result.Length == 0))
			{
				string message = "Could not parse address <" 
						+ (address + ">.");
				throw new OpmlException(225, message);
			}
			return result;
		}
		
		/// <summary>
		/// Decodes a reply: the header, the questions, then up to 256 resource records filed by
		/// section, logging everything while IsConnected, and finally passes the id, question name,
		/// response code and status to NotifyResult. Status is set to "OK" first, so even a reply
		/// shorter than the 12-byte header, which is otherwise ignored, ends RunQuery's wait.
		/// </summary>
		public override void OnDataReceived(byte[] data, string host, int port)
		{
			try
			{
				s.h = "OK";
				ByteBuilder name = new ByteBuilder();
				int position = 0;
				if (data.Length < 12)
				{
					return;
				}
				this.Log("Got answer:").Log("\r\n");
				this.Log("\tHEADER:").Log("\r\n");
				// Header fields are big-endian 16-bit values, so bytes 12 34 give 0x1234.
				int id = (((data[position++] & 255) 
							* 256) 
								+ (data[position++] & 255));
				int flags = (((data[position++] & 255) 
								* 256) 
								+ (data[position++] & 255));
				// AA is bit 10, and the response code is the low four bits, stored in Ttl; for
				// example, flags 0x8583 give authoritative 1 and code 3.
				int authoritative = ((flags 
							& 1024) >> 10);
				Ttl = (flags & 15);
				// In ConnectionMode 0 the truncation bit decides s.d, which the finally block uses
				// to repeat the query.
				if ((base.MaxAttempts == 0))
				{
					if (((flags & 512) != 0))
					{
						s.d = true;
					}
					else
					{
						s.d = false;
					}
				}
				// The opcode is bits 11 to 14 of the flags.
				this.Log("\t\topcode = ").Log(DnsClient.GetOpcodeText(((flags 
								& 30720) >> 11)));
				this.Log(", id = ").Log(ColumnVisitor.ConcatToString("", id, 751, 675));
				this.Log(", rcode = ").Log(DnsClient.GetResponseCodeText(Ttl)).Log("\r\n");
				this.Log("\t\theader flags: ").Log(DnsClient.GetFlagsText(flags)).Log("\r\n");
				int questionCount = (((data[position++] & 255) 
							* 256) 
								+ (data[position++] & 255));
				int answerCount = (((data[position++] & 255) 
							* 256) 
								+ (data[position++] & 255));
				int authorityCount = (((data[position++] & 255) 
							* 256) 
								+ (data[position++] & 255));
				int additionalCount = (((data[position++] & 255) 
							* 256) 
								+ (data[position++] & 255));
				this.Log("\t\tquestions = ").Log(ColumnVisitor.ConcatToString("", questionCount, 891, 823));
				this.Log(", answers = ").Log(ColumnVisitor.ConcatToString("", answerCount, 811, 871));
				this.Log(", authority records = ").Log(ColumnVisitor.ConcatToString("", authorityCount, 114, 62));
				this.Log(", additional = ").Log(ColumnVisitor.ConcatToString("", additionalCount, 466, 414)).Log("\r\n").Log("\r\n");
				// The whole reply is copied so that compressed names can be resolved against any
				// earlier offset.
				packetBuffer.AssignPrefix(data, data.Length);
				int index = 0;
				for (
				; (index < questionCount); 
				index = (index + 1))
				{
					// Only the last question's name is kept in name and later reported to
					// NotifyResult.
					position = this.ReadName(packetBuffer, position, name);
					//  QUESTIONS' type and class
					int questionType = (((data[position++] & 255) 
								* 256) + (data[position++] & 255));
					int questionClass = (((data[position++] & 255) 
								* 256) 
								+ (data[position++] & 255));
					if ((index == 0))
					{
						this.Log("\tQUESTIONS:").Log("\r\n");
					}
					this.Log("\t\t").Log(name.ToRawString()).Log(", type = ").Log(DnsClient.GetTypeText(questionType));
					this.Log(", class = ").Log(DnsClient.GetClassText(questionClass)).Log("\r\n");
				}
				// A non-zero code replaces "OK" with its text. With no answer or authority
				// records, the status becomes 100 and "No records were found." even if additional
				// records follow.
				if ((Ttl != 0))
				{
					s.h = DnsClient.GetResponseCodeText(Ttl);
				}
				if (((answerCount 
							+ authorityCount) == 0))
				{
					Ttl = 100;
					s.h = "No records were found.";
				}
				int section = 0;
				index = 0;
				// Records are numbered across all three sections in order, so the index picks the
				// section: below answerCount is answer, then authority, then additional. Parsing
				// stops after 256 records.
				for (
				; (index < ((answerCount + authorityCount) + additionalCount)); 
				index = (index + 1))
				{
					if ((index >= 256))
					{
						break;
					}
					ByteBuilder recordName = new ByteBuilder();
					position = this.ReadName(packetBuffer, position, recordName);
					//  Type, class, and time to live
					int recordType = (((data[position++] & 255) 
								* 256) 
								+ (data[position++] & 255));
					long recordClass = (((data[position++] 
								& 255) 
								* 256) 
								+ (data[position++] 
								& 255));
					// The TTL is a big-endian 32-bit value; a top byte of 128 or more gives a
					// negative int.
					int recordTtl = (((((data[position++] & 255) 
								* 256) 
								* 256) 
								* 256) + (((data[position++] & 255) 
								* 256) 
								* 256) + ((data[position++] & 255) 
								* 256) + (data[position++] & 255));
					int dataLength = (((data[position++] & 255) 
								* 256) 
								+ (data[position++] & 255));
					if ((index < answerCount))
					{
						section = 0;
					}
					else
					{
						if ((index < (answerCount 
									+ authorityCount)))
						{
							section = 1;
						}
						else
						{
							if ((index < ((answerCount 
											+ authorityCount) 
											+ additionalCount)))
							{
								section = 2;
							}
						}
					}
					// The record receives the whole packet and the offset of its data; position
					// then skips dataLength bytes to the next record. A packet shorter than its
					// counts claim throws IndexOutOfRangeException from these array reads, after
					// which the finally block still runs.
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(base.Records[section], new DnsResourceRecord(data, position, dataLength, recordName.ToRawString(), recordTtl, recordType), 184, '®');
					position = (position + dataLength);
				}
				// Log output is grouped by section and written only while logging is on.
				index = 0;
				for (
				; ((index < 3) && IsConnected); 
				index = (index + 1))
				{
					if ((base.Records[index].GetCount() > 0))
					{
						if ((index == 0))
						{
							this.Log("\tANSWERS:").Log("\r\n");
						}
						else
						{
							if ((index == 1))
							{
								this.Log("\tAUTHORITY RECORDS:").Log("\r\n");
							}
							else
							{
								if ((index == 2))
								{
									this.Log("\tADDITIONAL RECORDS:").Log("\r\n");
								}
							}
						}
						int item = 0;
						for (
						; (item < base.Records[index].GetCount()); 
						item = (item + 1))
						{
							this.LogRecord((DnsResourceRecord)(base.Records[index].PeekItem(item)));
						}
					}
				}
				// IsRecursive stays true while NotifyResult runs, keeping RunQuery's wait loops
				// waiting until the finally block clears it.
				IsRecursive = true;
				this.NotifyResult(id, name.ToRawString(), Ttl, s.h, (authoritative != 0));
			}
			finally
			{
				// With a timeout set and a status present, the connection is closed once the reply
				// is handled; errors from closing are ignored.
				if ((TimeoutValue > 0))
				{
					if ((ValueHelper.MeasureStringLength(s.h, 165, 176) > 0))
					{
						try
						{
							this.CloseConnection();
						}
						catch (OpmlException)
						{
						}
					}
				}
				IsRecursive = false;
				// Repeats the query on the s.d path when a truncated reply set it in
				// ConnectionMode 0; an error there goes to SetError instead of propagating.
				if ((base.MaxAttempts == 0))
				{
					if (s.d)
					{
						try
						{
							this.RunQuery(this.Domain);
						}
						catch (OpmlException ex)
						{
							this.SetError(ex);
						}
					}
				}
				SocketHelper.J(SyncRoot);
			}
		}
		
		/// <summary>
		/// Clears name and fills it with the dotted name found at offset, returning the offset just
		/// past that name in the packet.
		/// </summary>
		private int ReadName(ByteBuilder buffer, int offset, ByteBuilder name)
		{
			int next = 0;
			name.Reset();
			next = this.ReadLabels(buffer, offset, name);
			return next;
		}
		
		/// <summary>
		/// Walks labels from offset, joining them with '.'; a byte with either top bit set starts a
		/// two-byte pointer whose low 14 bits give a new offset. The first pointer fixes the return
		/// value at its offset + 2, so C0 0C at offset 40 jumps to 12 and returns 42. The steps
		/// counter, capped at the packet length, stops pointer loops, and an offset outside the
		/// packet ends the name.
		/// </summary>
		private int ReadLabels(ByteBuilder buffer, int offset, ByteBuilder name)
		{
			int pointer = 0;
			if ((offset >= buffer.GetLength()))
			{
				return buffer.GetLength();
			}
			byte[] bytes = buffer.ToArray();
			int length = buffer.GetLength();
			if ((length > bytes.Length))
			{
				length = bytes.Length;
			}
			int next = -1;
			int steps = 0;
			while (true)
			{
				if (((offset < 0) || (offset >= length) || (steps > length)))
				{
					return ((next >= 0) ? next : length);
				}
				steps = (steps + 1);
				if ((bytes[offset] == 0))
				{
					return ((next >= 0) ? next : (offset + 1));
				}
				if ((bytes[offset] 
							& 192) != 0)
				{
					if (((offset + 1) >= length))
					{
						return ((next >= 0) ? next : length);
					}
					pointer = (256 
							* (bytes[offset] & 63));
					pointer = (pointer + (bytes[(offset 
									+ 1)] & 255));
					if ((next < 0))
					{
						next = (offset + 2);
					}
					offset = pointer;
					continue;
				}
				if ((name.GetLength() > 0))
				{
					name.AppendByte((byte)46);
				}
				// A label longer than the remaining bytes is cut at the packet end.
				int end = ((offset + 1) 
							+ (bytes[offset] & 255));
				if ((end > length))
				{
					end = length;
				}
				name.AppendSegment(bytes, (offset + 1), end);
				offset = ((offset + 1) 
							+ (bytes[offset] & 255));
			}
		}
		
		/// <summary>
		/// Reports a handled reply to the sink; does nothing without one.
		/// </summary>
		public void NotifyResult(int requestId, string domain, int statusCode, string description, bool authoritative)
		{
			if ((messageSink != null))
			{
				messageSink.WriteMessageRecord(requestId, domain, statusCode, description, authoritative);
			}
		}
		
		/// <summary>
		/// Forwards errors to the sink as a code and a text.
		/// </summary>
		public override void OnErrorReported(int code, string description)
		{
			if ((messageSink != null))
			{
				messageSink.WriteMessageText(code, description);
			}
		}
		
		/// <summary>
		/// Handles DNSProtocolLog (logging flag IsConnected, or the log text), ConnectionMode
		/// (MaxAttempts) and UseDNSAPIDLL (useDnsApi). When reader.i() is true, the current value
		/// is returned as text; otherwise a new value is stored and "" is returned. Other names go
		/// to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader reader)
		{
			if ((reader.r("DNSProtocolLog") 
						== true))
			{
				if ((reader.i() == true))
				{
					return s.i.ToText();
				}
				else
				{
					IsConnected = reader.a();
				}
			}
			else
			{
				if ((reader.r("ConnectionMode") 
							== true))
				{
					if ((reader.i() == true))
					{
						return ColumnVisitor.ConcatToString("", base.MaxAttempts, 175, 227);
					}
					else
					{
						base.MaxAttempts = reader.c();
					}
				}
				else
				{
					if ((reader.r("UseDNSAPIDLL") 
								== true))
					{
						if ((reader.i() == true))
						{
							return ColumnVisitor.ConcatToString("", useDnsApi, 845, 769);
						}
						else
						{
							useDnsApi = reader.a();
						}
					}
					else
					{
						return base.ApplyConfigProperty(reader);
					}
				}
			}
			return "";
		}
		
		/// <summary>
		/// Appends to the protocol log only while logging is on, and returns this so that calls can
		/// be chained.
		/// </summary>
		private DnsClient Log(string text)
		{
			if ((IsConnected == true))
			{
				s.i.Append(text);
			}
			return this;
		}
		
		/// <summary>
		/// Writes the record's text, its type name, the GetPosition value shown as ttl, and then
		/// every field; each field is selected first because GetFieldName and GetFieldText read the
		/// selected one.
		/// </summary>
		private DnsClient LogRecord(DnsResourceRecord record)
		{
			this.Log("\t->\t").Log(record.GetText2()).Log("\r\n");
			this.Log("\t\ttype\t= ").Log(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", record.GetTypeName(), 719, '˶')).Log("\r\n");
			this.Log("\t\tttl\t= ").Log(ColumnVisitor.ConcatToString("", record.GetPosition(), 995, 943)).Log("\r\n");
			int field = 0;
			for (
			; (field < record.GetFieldCount()); 
			field = (field + 1))
			{
				record.SelectField(field);
				this.Log("\t\t").Log(record.GetFieldName()).Log("\t= ");
				this.Log(record.GetFieldText()).Log("\r\n");
			}
			return this;
		}
		
		/// <summary>
		/// Maps the four-bit opcode to a name; codes above 2 show UNKNOWN.
		/// </summary>
		private static string GetOpcodeText(int opcode)
		{
			switch (opcode)
			{
				case 0:
					return "QUERY";
				case 1:
					return "IQUERY";
				case 2:
					return "STATUS";
				default:
					return "UNKNOWN";
			}
		}
		
		/// <summary>
		/// Gives the text for the code kept in Ttl; it is also used as the status text when the
		/// code is non-zero.
		/// </summary>
		private static string GetResponseCodeText(int responseCode)
		{
			switch (responseCode)
			{
				case 0:
					return "No error";
				case 1:
					return "Format error";
				case 2:
					return "Server failure";
				case 3:
					return "Name error";
				case 4:
					return "Not implemented";
				case 5:
					return "Refused";
				default:
					return "Unknown Error";
			}
		}
		
		//  QR flag
		private static string GetFlagsText(int flags)
		{
			// Builds a comma-separated list of the set flag bits, ending with a period; bit 15
			// chooses the first word.
			string text = ((flags & 32768) != 0 
						? "query" : "response");
			//  AA flag
			if (((flags & 1024) != 0))
			{
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, ", authoritative answer", 744, 'ˑ');
			}
			//  TC flag
			if (((flags & 512) != 0))
			{
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, ", truncated cation", 999, 'Ϟ');
			}
			//  RD flag
			if (((flags & 256) != 0))
			{
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, ", recursion desired", 525, 'ȴ');
			}
			//  RA flag
			if (((flags & 128) != 0))
			{
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, ", recursion available", 329, 'Ű');
			}
			return (text + ".");
		}
		
		/// <summary>
		/// Gives names for record types in log lines; any unlisted code shows UNKNOWN.
		/// </summary>
		private static string GetTypeText(int recordType)
		{
			switch (recordType)
			{
				case 1:
					return "A";
				case 2:
					return "NS";
				case 3:
					return "MD";
				case 4:
					return "MF";
				case 5:
					return "CNAME";
				case 6:
					return "SOA";
				case 7:
					return "MB";
				case 8:
					return "MG";
				case 9:
					return "MR";
				case 10:
					return "NULL";
				case 11:
					return "WKS";
				case 12:
					return "PTR";
				case 13:
					return "HINFO";
				case 14:
					return "MINFO";
				case 15:
					return "MX";
				case 16:
					return "TXT";
				case 17:
					return "RP";
				case 18:
					return "AFSDB";
				case 19:
					return "X25";
				case 20:
					return "ISDN";
				case 21:
					return "RT";
				case 28:
					return "AAAA";
				case 33:
					return "SRV";
				case 35:
					return "NAPTR";
				case 37:
					return "CERT";
				case 38:
					return "A6";
				case 39:
					return "DNAME";
				case 252:
					return "AXFR";
				case 253:
					return "MAILB";
				case 254:
					return "MAILA";
				case 255:
					return "*";
				default:
					return "UNKNOWN";
			}
		}
		
		/// <summary>
		/// Gives class names for question log lines; 1 (IN) is the class every built query sends.
		/// </summary>
		private static string GetClassText(int recordClass)
		{
			switch (recordClass)
			{
				case 1:
					return "IN";
				case 2:
					return "CS";
				case 3:
					return "CH";
				case 4:
					return "HS";
				case 255:
					return "*";
				default:
					return "UNKNOWN";
			}
		}		
	}
}
#pragma warning restore 1591
