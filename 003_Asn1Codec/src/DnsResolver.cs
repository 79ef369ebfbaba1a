/*
 * Runs DNS lookups and collects the resulting records into three lists: answer, authority and
 * additional. A query either goes through a callback-based system lookup when the UseDNSAPIDLL
 * setting is on, or is built as a DNS wire message and sent over UDP or over TCP with a two-byte
 * length prefix. Replies come back through OnDataReceived, which parses the header, skips the
 * questions and stores each resource record, decoding compressed names with ReadName and
 * AppendName. The state field is shared between these paths: it holds the status text, the busy
 * flag and the TCP switch. In ConnectionMode 0 a truncated UDP reply switches to TCP and the query
 * is sent again.
 */
using System;
using System.Collections;
using System.Threading;

using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {

/// <summary>
/// Keeps one query in flight at a time; the record lists and status always describe the most recent
/// query.
/// </summary>
internal sealed class DnsResolver : DnsMxClient {

/// <summary>
/// Codes carried by the OpmlException instances this class throws; ErrorNone is the zero value.
/// </summary>
protected internal const int ErrorNone = 0;
protected internal const int ErrorInvalidRecordIndex = 220;
protected internal const int ErrorInvalidRecordSource = 221;
protected internal const int ErrorInvalidQueryType = 222;
protected internal const int ErrorNoDnsServer = 223;
protected internal const int ErrorDnsServerUnknown = 224;
protected internal const int ErrorAddressParse = 225;
public const int SourceDefault = 0;
public const int SourceCache = 1;
public const int SourceNetwork = 2;

/// <summary>
/// Sent as the RD bit in every outgoing header, and true after each reset.
/// </summary>
private bool recursionDesired;
private int retryCount;
/// <summary>
/// Holds a copy of the last reply, so that compression pointers in names can be followed by
/// absolute offset.
/// </summary>
private ByteBuffer3 responseBuffer;
private bool logEnabled;
/// <summary>
/// Set only when the owner passed to the constructor implements IEventWriter; otherwise results and
/// messages are dropped.
/// </summary>
private IEventWriter events;

/// <summary>
/// Built again by clearAll on every reset; tcpReader writes the framing and passes replies back to
/// this resolver.
/// </summary>
private FirewallClient tcpClient;
private TcpResponseReader tcpReader;
/// <summary>
/// Shared query state: i selects the record list to read, x is the status text, f holds the three
/// record lists, n is true while a reply is being delivered, q is the protocol log and g selects
/// TCP.
/// </summary>
private FileNode.c state;

/// <summary>
/// Sets the fields directly and then calls clearAll, which repeats them and also creates the TCP
/// objects and the record lists.
/// </summary>
public DnsResolver(object owner, object container) : base(owner, container) {
  Tag = "";
  Mode = 1;
  recursionDesired = true;
  retryCount = 1;
  state.i = 0;
  Flags = 0;
  state.x = "";
  responseBuffer = new ByteBuffer3();
  state.f = new EntryList[3];
  state.n = false;
  logEnabled = false;
  state.q = new TextBuilder2();
  events = null;
  tcpClient = null;
  tcpReader = null;
  state.g = false;
  Limit = 1;
  Flag = false;
  if (owner is IEventWriter) {
    events = (IEventWriter)owner;
  }
  // Must come after the events capture above, because clearAll does not touch events.
  clearAll();
}

public override void Reset() {
    clearAll();
}

/// <summary>
/// Also turns protocol logging off, so a Reset drops any DNSProtocolLog setting made earlier.
/// </summary>
private void clearAll() {
  Tag = "";
  Mode = 1;
  recursionDesired = true;
  retryCount = 1;
  state.i = 0;
  Flags = 0;
  state.x = "";
  responseBuffer = new ByteBuffer3();
  state.f = new EntryList[3];
  state.n = false;
  logEnabled = false;
  state.q = new TextBuilder2();
  tcpClient = null;
  tcpReader = null;
  state.g = false;
  Limit = 1;
  tcpClient = new FirewallClient(null, aqf);
  tcpReader = new TcpResponseReader(this, tcpClient);
  tcpClient.SetHandlers(tcpReader);

  // Fills each slot with an empty list so that later Clear, Add and ItemCount calls never meet a
  // null slot.
  for (int NN = 0; NN < state.f.Length; NN++) {
    state.f[NN] = new EntryList();
  }

  SetRecursionDesired(true);
  clearRecords();
  // An OpmlException here is swallowed, so a reset still completes when SetConnected fails.
  try {
     ((UdpSocket)this).SetConnected(true);

  } catch (OpmlException) {
  }
}

/// <summary>
/// An empty status string is the signal that doQuery's synchronous wait uses to know no reply has
/// arrived yet.
/// </summary>
private void clearRecords() {
  Flags = 0;
  state.x = "";
  retryCount = 1;
  for (int i = 0; i < state.f.Length; i++) {
    state.f[i].Clear();
  }
  // The log text is kept across queries while logging is off and is cleared only when logging is
  // on.
  if (logEnabled) {
    state.q.SetLength(0);
  }

}

public void BeginLookup(string query) {
  if (GetQuoteChar()) {
    SetActive(false);
  }
  SetComment(query);
}

/// <summary>
/// Returns the list picked by state.i: 0 answer, 1 authority, 2 additional.
/// </summary>
public EntryList IsConnected() {
  return state.f[state.i];
}

/// <summary>
/// Checks the index against the selected list, then decodes the named field's bytes as text.
/// </summary>
public string GetRecordField(int index, string field) {
  EntryList records = IsConnected();
  if ((index < 0) || (index >= records.ItemCount())) {
    throw new OpmlException(ErrorInvalidRecordIndex, "Invalid record index (out of range).");
  }
  return PemEncodingHelper.DecodeDefaultText(((DnsRecord)records.GetItem(index)).GetFieldBytesByName(field));
}

public void SetQueryType(int value) {
  Mode = value;
}

public int EndAllElements() {
  return Mode;
}

public string GetHeaders() {
  return Tag;
}

public void SetRecursionDesired(bool value) {
  recursionDesired = value;
}

public bool GetRecursionDesired() {
  return recursionDesired;
}

public int GetPasswordString() {
  return Flags;
}

public string GetLevel() {
    return state.x;
}

public int GetRetryCount() {
  return retryCount;
}

public void SetRetryCount(int value) {
  retryCount = value;
}

public int GetAlgorithm() {
  return state.i;
}

/// <summary>
/// Picks the list that IsConnected and GetRecordField read from; values below 0 or above 3 throw.
/// </summary>
public void SetOutBufferSize(int value) {
  if (value < 0 || value > 3) {
    throw new OpmlException(ErrorInvalidQueryType, "Invalid record source.");
  }
  state.i = value;
}

/// <summary>
/// The TCP session is closed only when TCP mode is on and the client reports it is connected.
/// </summary>
public void Continue() {
  Close();
  if (state.g && tcpClient.IsConnected2())   {
    tcpClient.CloseSession();

  }
}

/// <summary>
/// Waits on the UDP side first and then on the TCP client, each with the same timeout.
/// </summary>
internal override void WaitForData( int timeout)
{
  base.WaitForData(timeout);
  tcpClient.WaitForData(timeout);
}

/// <summary>
/// Clears any earlier TCP error; in TCP mode it opens a connection only if none is up, using the
/// base timeout, host and port; otherwise it makes sure the UDP side is active.
/// </summary>
private void SendStartTrail() {
  tcpClient.ReportError(null);
  if (state.g) {
    if (!tcpClient.IsConnected2()) {

      tcpClient.SetTimeout(((ScriptSession)this).IsConnected());
      tcpClient.SetRemoteHost(GetRemoteHostName());
      tcpClient.SetRemotePort(GetRemotePort());
      tcpClient.O(true, true);
    }
  } else {
    if (!GetQuoteChar()) {
      SetActive(true);
    }
  }
}

private void doQueryAbort()
{
  SetActive(false);

  tcpClient.O(false, true);
}

/// <summary>
/// Holds the monitor on aqf for the whole query; the finally block exits it on every path,
/// including throws.
/// </summary>
private void doQuery(string q)
{
  object syncRoot;
  HmacMd5.ReleaseResources<object>(syncRoot = aqf, 349, 'Ż');

  try
  {
    // A reply may still be mid-delivery in OnDataReceived, so this spins on StartSession until it
    // finishes before the lists are cleared.
    while (state.n)
      StartSession();
    clearRecords();

    Tag = PemEncodingHelper.NullToEmptyText(q);

    // System lookup path: each record arrives through AddRecord, and the outcome is set from the
    // list counts rather than from a network reply.
    if (Flag)
    {
      if (Mode == 100)
        throw new OpmlException(ErrorNoDnsServer, "Invalid QueryType.");

      try
      {
        ZipEntry.v<CDNSAPIDLL.DNSEntryCallback, string>(q, Mode, new CDNSAPIDLL.DNSEntryCallback(AddRecord), 162, '\u008F');
      }
      catch (Exception e)
      {
        Flags = 100;
        state.x = "Internal error: " + AttributeCodec.ExtractErrorMessage<Exception>(e, 198, 148);
      }

      // Status 100 means no record landed in any of the three lists.
      if (
        (state.f[0].ItemCount() <= 0) &&
        (state.f[1].ItemCount() <= 0) &&
        (state.f[2].ItemCount() <= 0))
      {
        Flags = 100;
        state.x = "No records were found.";
      }
      else
      {
        Flags = 0;
        state.x = "OK";

      }


      return;
    }

    // An empty query sends nothing and only stops the transports.
    if (Tag.Length == 0)
    {
      doQueryAbort();
      return;
    }

    // A null or empty server address from IsFlagSet stops the query before anything is sent.
    if (string.IsNullOrEmpty(IsFlagSet()))
      throw new OpmlException(ErrorDnsServerUnknown, "Could not determine DNS Server address. Please supply in DNSServer property.");

    SendStartTrail();

    int i;

    i = Mode;
    string name = Tag;

    // QueryType 100 is a reverse lookup, so the address is rewritten into an arpa name and sent as
    // type 12 (PTR).
    switch (i)
    {
      case 100:
        name = BuildReverseName(Tag);
        i = 12;
        break;
    }

    ByteBuffer3 m_Header = new ByteBuffer3();

    // The 12-byte header begins with the 16-bit request ID, high byte first.
    m_Header.u((byte) ((RequestId & 65280) >> 8));
    m_Header.u((byte) (RequestId & 255));
    // In the first flags byte, value 1 is the RD bit; every other flag and the opcode are sent as
    // zero.
    m_Header.u((byte) ((recursionDesired) ? 1 : 0));
    m_Header.u((byte) 0);

      

    // QDCOUNT is 1, because exactly one question follows.
    m_Header.u((byte) 0);
    m_Header.u((byte) 1);

    //# of Answers.
    m_Header.u((byte) 0);
    m_Header.u((byte) 0);

    //# of Authority Records
    m_Header.u((byte) 0);
    m_Header.u((byte) 0);


    //# of Additional Records
    m_Header.u((byte) 0);
    m_Header.u((byte) 0);

    int TempCount = 0;
    byte[] Temp = PemEncodingHelper.EncodeDefault(name);
    byte LocalStart;

    for (; TempCount < Temp.Length; TempCount++)
    {
      LocalStart = (byte) TempCount;
      while ((TempCount < Temp.Length) && (Temp[TempCount] != '.'))
        TempCount++;

      m_Header.u((byte) (TempCount - LocalStart));
      m_Header.j(Temp, LocalStart, TempCount);

      if (TempCount < Temp.Length)
        TempCount++;
    }


    // This zero-length root label ends the name; QTYPE follows as 0 and i, so only types below 256
    // can be sent, then QCLASS 1 (IN).
    m_Header.u((byte) 0);
    m_Header.u((byte) 0);
    m_Header.u((byte) i);
    m_Header.u((byte) 0);
    m_Header.u((byte) 1);

    // Keeps the ID in 15 bits, so after 32767 the next query uses 0.
    RequestId++;
    RequestId = RequestId & 32767;

    BT();
    tcpClient.BT();
    SendPayload(m_Header.r());
    // A positive timeout makes the call synchronous: it spins until a status text is set and no
    // reply is mid-delivery.
    if (((ScriptSession)this).IsConnected() > 0)
    {
      while (state.x.Length == 0 || state.n)
        StartSession();
    }
  }
  finally
  {
    Monitor.Exit(syncRoot);
  }

}

/// <summary>
/// Callback for the system lookup path. Any section name other than "answer" or "authority" goes to
/// the additional list.
/// </summary>
public void AddRecord(string name, int type, int recordClass, int ttl, string section, string host, string data, ArrayList fields)
{
  int recordType = 2;
  if (PemEncodingHelper.EqualsIgnoreCase("additional", section))
    recordType = 2;
  else if (PemEncodingHelper.EqualsIgnoreCase("authority", section))
    recordType = 1;
  else if (PemEncodingHelper.EqualsIgnoreCase("answer", section))
    recordType = 0;

  state.f[recordType].Add(new DnsRecord(fields, ttl, name, recordClass, type));
}


/// <summary>
/// TCP mode goes through tcpReader, which adds the length prefix; otherwise the bytes go out as one
/// UDP packet.
/// </summary>
private void SendPayload(byte[] payload)
{
  if (state.g)
  {
    tcpReader.SendTcp(payload);
  }
  else
  {
    SendPacket(payload);
  }
}

/// <summary>
/// ConnectionMode 2 forces TCP. Other modes start on UDP, and mode 0 may switch to TCP after a
/// truncated reply.
/// </summary>
public void SetPassword(string query)
{
  state.g = false;
  if (Limit == 2)
    state.g = true;
  doQuery(query);
}

/// <summary>
/// Tries IPv4 first and falls back to IPv6 only when that attempt throws or leaves nothing.
/// </summary>
private string BuildReverseName(string address)
{
  PathBase st = new LineReader2(address, ".");
  int i;
  string Message = "";

  try
  {
    for (i = 0; i < 4; i++)
    {
      int temp = PemEncodingHelper.ParsePositiveInt(((LineReader2)st).P());
      Message = temp + "." + Message;
    }

    Message = Message + "in-addr.arpa";
  }

  catch (Exception)
  {
    // Any failure during the IPv4 parse empties the result, which sends control to the IPv6
    // branch.
    Message = "";
  }


  if (Message.Length == 0)
  {
    string[] parts = PemEncodingHelper.H(address, ":", true, true);
    int len = 0;
    int j;
    try
    {
      // Counts the groups that are present, so that an empty group between two others can be
      // widened to fill eight groups.
      for (i = 0; i < parts.Length; i++)
      {
        if (parts[i].Length > 0)
        {
          len++;
        }
      }

      for (i = 0; i < parts.Length; i++)
      {
        if (parts[i].Length == 0)
        {
          // An empty group at either end adds no zeros; an inner one adds 8 - len zero groups of
          // four nibbles each.
          if ((i != 0) && (i != parts.Length - 1))
          {
            for (j = 0; j < 8 - len; j++)
              Message = "0.0.0.0." + Message;
          }

        }
        else
        {
          for (j = 4 - parts[i].Length; j > 0; j--)
            Message = "0." + Message;

          for (j = 0; j < parts[i].Length; j++)
            Message = parts[i][j] + "." + Message;
        }
      }

      Message = Message + "ip6.arpa";
    }
    catch (Exception)
    {
      Message = "";
    }
  }

  // Both attempts failed, so the address is rejected with ErrorAddressParse.
  if (Message.Length == 0)
    throw new OpmlException(ErrorAddressParse, "Could not parse address <" + address + ">.");
  return Message;
}


/// <summary>
/// Handles a complete DNS message from either UDP or tcpReader. It parses the header and counts,
/// skips the question section, files every resource record by section, and then raises
/// NotifyResult.
/// </summary>
public override void OnDataReceived(byte[] data, string host, int port)
{

  // The finally block still runs when a reply shorter than the 12-byte header returns early.
  try {
  state.x = "OK";
  ByteBuffer3 name = new ByteBuffer3();
  int TempCount = 0;

  // if not enough data, quit
  if (data.Length < 12)
    return;

  // read in header information
  d("Got answer:").d("\r\n");
  d("\tHEADER:").d("\r\n");
  int ID = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));

  int FLAGS = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
  // Bit 10 of the flags is AA (authoritative), which is passed on to NotifyResult.
  int inAA = (FLAGS & 1024) >> 10;

  // The low four bits are RCODE; 0 means no error.
  Flags = FLAGS & 15;
  // In ConnectionMode 0 the TC bit (512) decides whether the finally block repeats the query over
  // TCP.
  if (Limit == 0)
    if ((FLAGS & 512) != 0)

      state.g = true;
    else

      state.g = false;

  // Mask 30720 isolates flag bits 11 to 14, the opcode.
  d("\t\topcode = ").d(opcode((FLAGS & 30720) >> 11));
  d(", id = ").d("" + ID);
  d(", rcode = ").d(rcode(Flags)).d("\r\n");
  d("\t\theader flags: ").d(flags(FLAGS)).d("\r\n");

  int QueryCount = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
  int AnswerCount = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
  int AuthorityCount = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
  int AdditionalCount = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));

  d("\t\tquestions = ").d("" + QueryCount);
  d(", answers = ").d("" + AnswerCount);
  d(", authority records = ").d("" + AuthorityCount);
  d(", additional = ").d("" + AdditionalCount).d("\r\n").d("\r\n");

  // The copy is needed because ReadName works on the buffer, while the fixed fields are read
  // straight from data.
  responseBuffer.r(data, data.Length);
  int dt;

  // Question entries are only read past and logged; each one is a name, a type and a class.
  for (int i = 0; i < QueryCount; i++)
  {
    TempCount = ReadName(responseBuffer, TempCount, name);

    int QType = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
    int QClass = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));

    if (i == 0)
      d("\tQUESTIONS:").d("\r\n");
    d("\t\t").d(name.u()).d(", type = ").d(iQType(QType));
    d(", class = ").d(iQClass(QClass)).d("\r\n");

  }

  // A non-zero RCODE replaces "OK" with its text.
  if (Flags != 0)
  {
    state.x = rcode(Flags);
  }

  // Status 100 is set when there are no answer or authority records, even if additional records
  // exist.
  if ((AnswerCount == 0) && (AuthorityCount == 0))
  {
    Flags = 100;
    state.x = "No records were found.";
  }

  // At most 256 records are stored from a single reply.
  for (int j = 0; j < AnswerCount + AuthorityCount + AdditionalCount; j++)
  {
    if (j >= 256) break;
    ByteBuffer3 name2 = new ByteBuffer3();
    TempCount = ReadName(responseBuffer, TempCount, name2);

    int QType2 = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
    long QClass2 = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));

    // Four bytes, big-endian: the TTL.
    dt = ((data[TempCount++] & 255) * 256 * 256 * 256 + (data[TempCount++] & 255) * 256 * 256 + (data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));

    int RRLen = ((data[TempCount++] & 255) * 256 + (data[TempCount++] & 255));
    int PlaceholderIndex;

    // The record's position in the combined count decides its section; for example, with 2 answers
    // and 1 authority record, j = 2 goes to list 1.
    if (j < AnswerCount)
      PlaceholderIndex = 0;
    else if (j < AnswerCount + AuthorityCount)
      PlaceholderIndex = 1;
    else if (j < AnswerCount + AuthorityCount + AdditionalCount)
      PlaceholderIndex = 2;
    else
      PlaceholderIndex = 0;

    state.f[PlaceholderIndex].Add(new DnsRecord(data, TempCount, RRLen, name2.u(), dt, QType2));


    // Skips RDATA so that the next record's name starts at the correct offset.
    TempCount = TempCount + RRLen;
  }

  // Logging happens after all records are stored, and empty sections get no heading.
  for (int i = 0; i < 3 && logEnabled; i++)
  {
    if (state.f[i].ItemCount() <= 0) continue;
    if (i == 0)
      d("\tANSWERS:").d("\r\n");
    else if (i == 1)
      d("\tAUTHORITY RECORDS:").d("\r\n");
    else if (i == 2)
      d("\tADDITIONAL RECORDS:").d("\r\n");

    for (int j = 0; j < state.f[i].ItemCount(); j++)
    {
      LogRecord((DnsRecord)(state.f[i].GetItemAt(j)));
    }
  }

  // Tells doQuery to wait while the result event runs; the finally block clears the flag.
  state.n = true;
  NotifyResult(ID, name.u(), Flags, state.x, inAA != 0);

  }
  finally {
     // When o is positive and a status exists, the transports are stopped; errors from this are
     // ignored.
     if ((((ScriptSession)this).o > 0) && (state.x.Length > 0)) {
      try {
        doQueryAbort();
      } catch (OpmlException) {}
    }
    state.n = false;
    // The repeat over TCP normally returns a reply without TC, which sets state.g back to false
    // and ends the retries.
    if ((Limit == 0) && state.g) {
      try {
        doQuery(Tag);
      } catch (OpmlException e) {
        ReportError(e);
      }
    }
    HashtableUtil.K(aqf);
  }
}

/// <summary>
/// Empties rr before decoding, so each name starts fresh.
/// </summary>
private int ReadName(ByteBuffer3 UDPStream, int TempCount, ByteBuffer3 rr)
{
  rr.O();

  return AppendName(UDPStream, TempCount, rr);
}

private int AppendName(ByteBuffer3 UDPStream, int ID, ByteBuffer3 rr)
{
  return AppendName(UDPStream, ID, rr, ID);
}

/// <summary>
/// Returns the offset just past the name at ID; limit is the offset where the outermost name began.
/// </summary>
private int AppendName(ByteBuffer3 UDPStream, int ID, ByteBuffer3 rr, int limit)
{
  int length = UDPStream.j();
  // Running past the end stops decoding and returns the buffer length.
  if (ID >= length)
  {
    return length;
  }

  byte[] TempNames = UDPStream.r();

  // A zero length byte is the root label and ends the name.
  if (TempNames[ID] == 0)
  {
    ID++;
  }
  else if ((TempNames[ID] & 192) != 0) // Check for compressed record
  {
    if (ID + 1 >= length)
    {
      return length;
    }

    // Any length byte with either of its top two bits set is read as a 14-bit pointer; for example
    // C0 0C points to offset 12.
    int localInt = 256 * (TempNames[ID] & 63) + (TempNames[ID + 1] & 255);

    // compression pointers must refer to data that precedes the current name
    if (localInt < limit)
    {
      // The pointed-to offset becomes the new limit, so each jump goes strictly backward and
      // decoding always ends.
      AppendName(UDPStream, localInt, rr, localInt);
    }

    // A pointer always ends the name in place, so the caller resumes two bytes past it.
    ID = ID + 2;
  }
  else if (TempNames[ID] == 0) // No name
  {
    ID++;
  }
  else
  {
    // A plain label; one whose length runs past the buffer stops decoding.
    int end = ID + 1 + (TempNames[ID] & 255);
    if (end > length)
    {
      return length;
    }

    // Labels are joined with dots, and the first one gets no leading dot.
    if (rr.j() > 0)
      rr.u((byte) '.');

    rr.j(TempNames, ID + 1, end);

    // The next label is decoded with the same limit.
    ID = AppendName(UDPStream, end, rr, limit);
  }

  return ID;
}

public void NotifyResult(int ID, string q, int RCode, string Message, bool inAA)
{
  if (events != null)
    events.X(ID, q, RCode, Message, inAA);
}

public override void ReportMessage(int ID, string Message)
{
  if (events != null)
    events.M(ID, Message);
}

/// <summary>
/// Covers DNSProtocolLog, ConnectionMode and UseDNSAPIDLL. When setting.t() is true, the current
/// value is returned as text; otherwise the new value is stored and "" is returned. Any other name
/// goes to the base class.
/// </summary>
protected internal override string ApplySetting(IConfigReader setting) 
{
  if (setting.X("DNSProtocolLog"))
  {
    if (setting.t())
      return state.q.ToText();
    else
      logEnabled = setting.u();
  }
  else if (setting.X("ConnectionMode"))
  {
    // Limit is read by SetPassword and OnDataReceived: 0 chooses the transport from the reply, and
    // 2 forces TCP.
    if (setting.t())
      return "" + Limit;
    else
      Limit = setting.C();
  }
  else if (setting.X("UseDNSAPIDLL"))
  {
    if (setting.t())
      return "" + Flag;
    else
      Flag = setting.u();
  }
  else
    return base.ApplySetting(setting);
  return "";
}

/// <summary>
/// Returns this so that log pieces can be chained; when logging is off every piece is dropped.
/// </summary>
private DnsResolver d(string DNS_LOG_MESSAGE)
{
  if (logEnabled)
    state.q.Append(DNS_LOG_MESSAGE);
  return this;
}

/// <summary>
/// Uses the record's field cursor: SetFieldIndex picks a field, and GetTag and GetDnTag then read
/// its name and value.
/// </summary>
private DnsResolver LogRecord(DnsRecord record)
{
  d("\t->\t").d(record.GetNetVersion()).d("\r\n");
  d("\t\ttype\t= ").d("" + record.GetTypeName()).d("\r\n");
  d("" + record.GetDataLength()).d("\r\n");
  for (int i = 0; i < record.GetFieldCount(); i++)
  {
    record.SetFieldIndex(i);
    d("\t\t").d(record.GetTag()).d("\t= ");
    d(record.GetDnTag()).d("\r\n");

  }
  return this;
}

/// <summary>
/// Opcode names as defined by the DNS standard; values above 2 print UNKNOWN.
/// </summary>
private static string opcode(int o)
{
  switch(o)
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
/// RCODE texts for 0 to 5; anything else gives "Unknown Error".
/// </summary>
private static string rcode(int i)
{
  switch(i)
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

/// <summary>
/// Names the QR, AA, TC, RD and RA bits of the 16-bit header flags.
/// </summary>
private static string flags(int flags)
{
  string fStr = ((flags & 32768) != 0) ? "response" : "query";
  if ((flags & 1024) != 0)
    fStr += ", authoritative answer";
  if ((flags & 512) != 0)
    fStr += ", truncated cation";
  if ((flags & 256) != 0)
    fStr += ", recursion desired";
  if ((flags & 128) != 0)
    fStr += ", recursion available";

  return fStr + ".";
}

/// <summary>
/// Maps the standard RR type numbers to their mnemonics for the log only.
/// </summary>
private static string iQType(int t)
{
  switch(t)
  {
    case 1 :
      return "A";
    case 2 :
      return "NS";
    case 3 :
      return "MD";
    case 4 :
      return "MF";
    case 5 :
      return "CNAME";
    case 6 :
      return "SOA";
    case 7 :
      return "MB";
    case 8 :
      return "MG";
    case 9 :
      return "MR";
    case 10 :
      return "NULL";
    case 11 :
      return "WKS";
    case 12 :
      return "PTR";
    case 13 :
      return "HINFO";
    case 14 :
      return "MINFO";
    case 15 :
      return "MX";
    case 16 :
      return "TXT";
    case 17 :
      return "RP";
    case 18 :
      return "AFSDB";
    case 19 :
      return "X25";
    case 20 :
      return "ISDN";
    case 21 :
      return "RT";
    case 28 :
      return "AAAA";
    case 33 :
      return "SRV";
    case 35 :
      return "NAPTR";
    case 37 :
      return "CERT";
    case 38 :
      return "A6";
    case 39 :
      return "DNAME";
    case 252 :
      return "AXFR";
    case 253 :
      return "MAILB";
    case 254 :
      return "MAILA";
    case 255 :
      return "*";
    default:
      return "UNKNOWN";
  }
}

private static string iQClass(int c)
{
  switch(c)
  {
    case 1 :
      return "IN";
    case 2 :
      return "CS";
    case 3 :
      return "CH";
    case 4 :
      return "HS";
    case 255 :
      return "*";
    default:
      return "UNKNOWN";
  }
}

}


/// <summary>
/// Adds and strips the two-byte length prefix that DNS uses over TCP, connecting the FirewallClient
/// to the resolver.
/// </summary>
internal sealed class TcpResponseReader : IDataSink, IFileSink
{

private DnsResolver resolver;
private FirewallClient client;
/// <summary>
/// remaining is the length still expected from the prefix; lengthBytes counts how many prefix bytes
/// have been read, 0 to 2.
/// </summary>
private int remaining;
private int lengthBytes;


public TcpResponseReader(DnsResolver owner, FirewallClient tcp) {
  resolver = owner;
  client = tcp;
  remaining = 0;
  lengthBytes = 0;
}



/// <summary>
/// Resets the prefix state for the next reply, then sends the message behind its length, high byte
/// first.
/// </summary>
public void SendTcp(byte[] h)
{
  remaining = 0;
  lengthBytes = 0;

  ByteBuffer3 pA = new ByteBuffer3();
  pA.u((byte) ((int) ((uint) h.Length >> 8) & 255));
  pA.u((byte) (h.Length & 255));
  pA.K(h);

  client.SendBytes(pA.r());
}

public void OnProgress(int code, string text)
{
}

public void OnDebugInfo(string a, int d, string f)
{
}

public void SetLinesFromText(string text)
{
}

public void VerifyRecord(byte[] b, string d, string f, string g, bool[] d2)
{
}

/// <summary>
/// The two prefix bytes can arrive split across chunks. Each later chunk is passed to
/// OnDataReceived as it arrives, and the count is reduced by its length.
/// </summary>
public void ReceiveData(byte[] h, bool b)
{
  int position = 0;

  // The first byte is shifted by 8 and the second by 0, so 01 2C gives 300.
  while ((lengthBytes < 2) && (position < h.Length))
  {
    lengthBytes++;
    remaining = remaining | ((255 & h[position]) << 8 * (2 - lengthBytes));
    position++;
  }

  // A chunk that holds only prefix bytes is not passed on.
  if (lengthBytes == 2 && position < h.Length)
  {
    if (position > 0)
    {
      byte[] hh = new byte[h.Length - position];
      HashtableUtil.t(h, position, hh, 0, hh.Length);
      h = hh;
    }

    resolver.OnDataReceived(h, client.GetRemoteHost(), client.GetRemotePort());
    remaining = remaining - h.Length;

    // Once the announced length has been delivered, the TCP connection is shut, and any error from
    // that is ignored.
    if (remaining <= 0)
    {
      try
      {
        client.O(false, false);
      }
      catch (OpmlException)
      {
      }
    }
  }
}

public void OnWarning(int code, string text)
{
}


/// <summary>
/// Only error codes are forwarded; the other callbacks are ignored.
/// </summary>
public void OnErrorCode(int code, string text)
{
  resolver.ReportMessage(code, text);
}


public void OnComplete()
{
}

/// <summary>
/// Plain field container with an empty constructor, so every field starts at its default value.
/// </summary>
internal sealed class DecodeState
{
  internal char[] chars;
  internal int[] offsets;
  internal short[] shorts;
  internal int position;
  internal IByteSink tree;
  internal int count;
  internal bool done;
  internal int flags;

  internal DecodeState()
  {
  }
}

/// <summary>
/// Plain field container with an empty constructor, so every field starts at its default value.
/// </summary>
internal sealed class ConnectionState
{
  internal ByteBuffer2 first;
  internal int offset;
  internal ByteBuffer2 second;
  internal ByteBuffer2 third;
  internal long startTicks;
  internal long endTicks;
  internal bool active;
  internal ITimedWriter pending;
  internal bool closed;
  internal bool aborted;

  internal ConnectionState()
  {
  }
}

}
}
