/*
 * Wraps a DnsClient so that callers set query options, run lookups and read results through one
 * object, and every OpmlException the client raises in the guarded calls reaches the caller as an
 * AgentWrapperException. The constructor creates the client, passing this instance as both
 * constructor arguments, and sets a 60 timeout. The per-record accessors take a record index,
 * fetch the collection returned by client.IsAbsoluteTimeout() on each call, and cast the element
 * at that index to DnsResourceRecord. Messages from the client arrive through WriteMessageText and
 * WriteMessageRecord and are passed on to the ConnectionHandle2 kept in state, which is set by the
 * constructor or by SetConnection.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Asn1Codec {
	public partial class DnsRecordProxy : IMessageSink, IDisposable {
		/// <summary>
		/// Record type codes; GetRecordTypeName and SetRecordTypeFromName map these same numbers to
		/// and from names, and SetRecordType passes a code to the client unchanged.
		/// </summary>
		public const int RecordAddress = 1;
		public const int RecordNs = 2;
		public const int RecordMd = 3;
		public const int RecordMf = 4;
		public const int RecordCname = 5;
		public const int RecordSoa = 6;
		public const int RecordMailBox = 7;
		public const int RecordMailGroup = 8;
		public const int RecordMr = 9;
		public const int RecordNull = 10;
		public const int RecordWks = 11;
		public const int RecordPointer = 12;
		public const int RecordHostInfo = 13;
		public const int RecordMailInfo = 14;
		public const int RecordMx = 15;
		public const int RecordText = 16;
		public const int RecordRp = 17;
		public const int RecordAfsdb = 18;
		public const int RecordX25 = 19;
		public const int RecordIsdn = 20;
		public const int RecordRt = 21;
		public const int RecordAaaa = 28;
		public const int RecordSrv = 33;
		public const int RecordNaptr = 35;
		public const int RecordCert = 37;
		public const int RecordRevLookup = 100;
		/// <summary>
		/// Section codes that GetSectionName and SetSectionFromName map to and from names.
		/// </summary>
		public const int SectionAnswer = 0;
		public const int SectionNameServer = 1;
		public const int SectionAdditionalRecords = 2;
		/// <summary>
		/// Null after Dispose, or when the constructor's attempt to create the client threw.
		/// </summary>
		private DnsClient client;
		/// <summary>
		/// Holds the connection that WriteMessageText and WriteMessageRecord forward to; while it
		/// is null, messages are dropped.
		/// </summary>
		private MelmeTro.FeedOps.Filter.ConnectionState2 state;

		/// <summary>
		/// Starts with no connection, so client messages are discarded until SetConnection supplies
		/// one.
		/// </summary>
		public DnsRecordProxy() : this((ConnectionHandle2) null) {}

		public DnsRecordProxy(ConnectionHandle2 connection) {
			// Set before the try block so that a failed construction leaves the field null and
			// Dispose returns early.
			client = null;
			state.connection = connection;

			// An OpmlException during setup is swallowed here rather than wrapped, so construction
			// itself does not throw it.
			try {
				client = new DnsClient(this, this);
				// Initial timeout; SetTimeout can change it later through the same client call.
				client.SetTimeoutValue(60);
			}
			catch(OpmlException) {
			}
		}

		/// <summary>
		/// Can be called more than once: after the first call client is null and later calls return
		/// at once.
		/// </summary>
		public void Dispose() {
			if (client == null) return;
			client.Dispose();
			client = null;
		}

		public void SetConnection(ConnectionHandle2 connection) {
			state.connection = connection;
		}
		
		public int GetRecordCount() {
			return ((DnsResolver)client).GetSyncRoot();
		}

		public void SetValue(int n) {
			try {
				client.SetInBufferSize(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}
		
		public string ReadString() {
			return ((DnsResolver)client).IsMasterThreadEnabled();
		}

		public void WriteString(string n) {
			try {
				client.Lookup(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public bool IsEnabled() {
			return ((DnsResolver)client).IsAbsoluteTimeout();
		}

		public string GetName() {
			return client.GetLocalHost();
		}

		public void SetName(string s) {
			try {
				client.SetLocalHost(s);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public int GetRecordType() {
			return client.AcquireMasterThread();
		}

		/// <summary>
		/// Maps the client's current type code back to a name, e.g. 28 gives "AAAA"; any unlisted
		/// code, such as 22, throws an OpmlException, which the catch turns into
		/// AgentWrapperException.
		/// </summary>
		public string GetRecordTypeName() {
			int s;
			string r;
			
			try {
				s = GetRecordType();
				switch (s) {
					case 1: r = "ADDRESS"; break;
					case 2: r = "NS"; break;
					case 3: r = "MD"; break;
					case 4: r = "MF"; break;
					case 5: r = "CNAME"; break;
					case 6: r = "SOA"; break;
					case 7: r = "MAIL_BOX"; break;
					case 8: r = "MAIL_GROUP"; break;
					case 9: r = "MR"; break;
					case 10: r = "NULL"; break;
					case 11: r = "WKS"; break;
					case 12: r = "POINTER"; break;
					case 13: r = "HOST_INFO"; break;
					case 14: r = "MAIL_INFO"; break;
					case 15: r = "MX"; break;
					case 16: r = "TEXT"; break;
					case 17: r = "RP"; break;
					case 18: r = "AFSDB"; break;
					case 19: r = "X25"; break;
					case 20: r = "ISDN"; break;
					case 21: r = "RT"; break;
					case 28: r = "AAAA"; break;
					case 33: r = "SRV"; break;
					case 35: r = "NAPTR"; break;
					case 37: r = "CERT"; break;
					case 100: r = "REV_LOOKUP"; break;
					default: throw new OpmlException("The Enum value '" + s + "' is invalid.");
				}
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
			return r;
		}

		public void SetRecordType(int n) {
			try {
				client.SetQueryType(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Names must match exactly, since the switch compares strings ordinally, so "MX" works and
		/// "mx" is rejected; a null or unknown name throws an OpmlException that is wrapped below.
		/// </summary>
		public void SetRecordTypeFromName(string s) {
			try {
				if (s == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				
				switch (s) {
					// SetRecordType does its own wrapping, so a client failure here reaches the
					// caller as AgentWrapperException from that call.
					case "ADDRESS": SetRecordType(1); break;
					case "NS": SetRecordType(2); break;
					case "MD": SetRecordType(3); break;
					case "MF": SetRecordType(4); break;
					case "CNAME": SetRecordType(5); break;
					case "SOA": SetRecordType(6); break;
					case "MAIL_BOX": SetRecordType(7); break;
					case "MAIL_GROUP": SetRecordType(8); break;
					case "MR": SetRecordType(9); break;
					case "NULL": SetRecordType(10); break;
					case "WKS": SetRecordType(11); break;
					case "POINTER": SetRecordType(12); break;
					case "HOST_INFO": SetRecordType(13); break;
					case "MAIL_INFO": SetRecordType(14); break;
					case "MX": SetRecordType(15); break;
					case "TEXT": SetRecordType(16); break;
					case "RP": SetRecordType(17); break;
					case "AFSDB": SetRecordType(18); break;
					case "X25": SetRecordType(19); break;
					case "ISDN": SetRecordType(20); break;
					case "RT": SetRecordType(21); break;
					case "AAAA": SetRecordType(28); break;
					case "SRV": SetRecordType(33); break;
					case "NAPTR": SetRecordType(35); break;
					case "CERT": SetRecordType(37); break;
					case "REV_LOOKUP": SetRecordType(100); break;
					default: throw new OpmlException("The Enum string value '" + s + "' is invalid.");
				}
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// The count of the collection that the per-record accessors below index into, so valid
		/// indexes run from 0 to this value minus one.
		/// </summary>
		public int GetRecordTotal() {
			return client.IsAbsoluteTimeout().Count;
		}

		/// <summary>
		/// Like every per-record accessor, this fetches the collection again and casts element i,
		/// so it sees the client's current results.
		/// </summary>
		public string GetRecordString(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetText2();
		}

		public int GetRecordNumber(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetFieldCount();
		}

		public int GetRecordFieldIndex(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetFieldIndex();
		}

		/// <summary>
		/// The first argument selects the record and the second is passed to SelectField on that
		/// record.
		/// </summary>
		public void SetRecordNumber(int n, int i) {
			try {
				((DnsResourceRecord)client.IsAbsoluteTimeout()[n]).SelectField(i);
			}
			catch (OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetRecordText(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetFieldName();
		}

		public byte[] GetRecordBytes(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetCurrentFieldBytes();
		}

		/// <summary>
		/// Decodes the current field bytes to text with the client's charset; an OpmlException from
		/// the charset or decoding is wrapped.
		/// </summary>
		public string GetRecordData(int i) {
			string u;
			try {
				u = TextBytes.B(((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetCurrentFieldBytes(), client.GetCharset());
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}

			return u;
		}

		public byte[] GetRecordRawBytes(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetRawData(); 
		}

		/// <summary>
		/// Same decoding as GetRecordData, but applied to the record's raw data instead of the
		/// current field.
		/// </summary>
		public string GetRecordDecodedText(int i) {
			string u;
			
			try {
				u = TextBytes.B(((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetRawData(), client.GetCharset());
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
			return u;
		}

		public int GetRecordLength(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetRecordType();
		}

		public string GetRecordLabel(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetTypeName(); 
		}

		public int GetRecordTtl(int i) {
			return ((DnsResourceRecord)client.IsAbsoluteTimeout()[i]).GetPosition();
		}

		public int GetSectionIndex() {
			return client.GetPollInterval(); 
		}

		/// <summary>
		/// Maps the client's section code to a name, e.g. 1 gives "NAME_SERVER_SECTION"; any code
		/// other than 0, 1 or 2 throws and is wrapped.
		/// </summary>
		public string GetSectionName() {
			int i; 	string r; 			try {
				i = GetSectionIndex();

				switch (i) {
					case 0: r = "ANSWER_SECTION"; break;
					case 1: r = "NAME_SERVER_SECTION"; break;
					case 2: r = "ADDITIONAL_RECORDS_SECTION"; break;
					default: throw new OpmlException("The Enum value '" + i + "' is invalid.");
				}
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}

			return r;
		}

		public void SetSectionIndex(int n) {
			try {
				client.SetSource(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Exact-match names only; null or an unknown name throws an OpmlException that is wrapped,
		/// and SetSectionIndex wraps client failures itself.
		/// </summary>
		public void SetSectionFromName(string s) {
			try {
				if (s == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				
				switch (s) {
					case "ANSWER_SECTION": SetSectionIndex(0); break;
					case "NAME_SERVER_SECTION": SetSectionIndex(1); break;
					case "ADDITIONAL_RECORDS_SECTION": SetSectionIndex(2); break;
					default: throw new OpmlException("The Enum string value '" + s + "' is invalid.");
				}
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public bool HasValue() {
			return client.IsMasterThreadEnabled();
		}

		public void SetEnabled(bool n) {
			try {
				client.SetRecursionDesired(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public int GetLimit() {
			return ((DnsResolver)client).IsRunningOnMono();
		}

		public void SetLimit(int n) {
			try {
				((DnsResolver)client).SetRequestId(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetLabel() {
			return client.GetThreadCulture();
		}

		public int GetPosition() {
			return client.IsRunningOnMono(); 
		}

		public int GetOffset() {
			return ((ScriptSession)client).IsRunningOnMono();
		}

		public void SetTimeout(int n) {
			try {
				client.SetTimeoutValue(n);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string GetValueByName(string s) {
			string r;
			try {
				r = ((SessionBase)client).QueryProperty(s);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
			return r;
		}

		public void Flush() {
			try {
				client.WaitBriefly();
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public string ReadRecord(int n, string s) {
			string r;
			try {
				r = client.GetRecordValue(n, s);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
			return r;
		}

		public void Reset() {
			try {
				client.Connect();
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public void Load(string s) {
			try {
				client.ResolveHost(s);
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		public void Commit() {
			try {
				client.ResetOptions();
			}
			catch(OpmlException e) {
				throw new AgentWrapperException(e);
			}
		}

		/// <summary>
		/// Forwards a code and message from the client to the connection's OnError; nothing happens
		/// when no connection is set.
		/// </summary>
		public virtual void WriteMessageText(int code, string message) {		if (state.connection != null) state.connection.OnError(code, message); }


		/// <summary>
		/// Passes all five values unchanged to the connection's OnEndpoint, again only when a
		/// connection is set.
		/// </summary>
		public virtual void WriteMessageRecord(int code, string message, int detailCode, string detail, bool flag) {			if (state.connection != null) state.connection.OnEndpoint(code, message, detailCode, detail, flag); 		}


    }
}
