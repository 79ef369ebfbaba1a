/*
 * Replays a recorded exchange in place of a live socket. Records whose K is 1 are handed out to
 * readers, and the lines of every other record become expected lines that data passed to xG must
 * match. A read is served only after all earlier expected lines are matched and no flush timer is
 * running. Until then it waits in queue o for CompletePendingReads to retry it. The record index
 * f, offset Q, queues h and o and the partial lines are guarded by sync in M, xG and OnFlushTimer.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using kwo170n;

namespace kwo170n {
internal sealed class RuY : RCM  {
private Ruw source;
private bool expectedBlankLineSeen;
private bool blocking;
private Rup currentRecord;
private Timer flushTimer;
private readonly object sync = new object();
private MelmeTro.OdataOps.SaveSPSchema.R state;
/// <summary>
/// Takes the record list from recording.S() and the strict flag, then loads records up to the first
/// readable one, so the expected lines are queued before any send.
/// </summary>
internal RuY(Ruw recording, bool strict) : base((object)null) {
state = new MelmeTro.OdataOps.SaveSPSchema.R();
ijz = new string[] {
" ",
"--boundary",
"message-id: ",
"authorization: ",
"date: ",
"content-type: ",
"content-length: ",
"helo",
"ehlo"
};
state.t = false;
state.f = false;
expectedBlankLineSeen = false;
blocking = true;
h = new System.Collections.ArrayList();
state.W = new byte[0];
S = new byte[0];
o = new System.Collections.Queue(1);
v = 0;
state.P = (ArrayList)recording.S();
state.t = strict;
LoadNextRecords();
}
public override void Fs(EndPoint endPoint) {
}
public override void Fb(EndPoint endPoint) {
}
/// <summary>
/// Completes at once through ZY.J without using the endpoint, and marks the socket connected so
/// that B reports true.
/// </summary>
public override System.IAsyncResult Rb(EndPoint endPoint, System.AsyncCallback callback, object asyncState) {
AsyncReadResult result = new AsyncReadResult(asyncState);
result.ihr = result.y = true;
X = true;
ZY.J(callback, result as AsyncReadResult, 'f', 120);
return result as System.IAsyncResult;
}
public override void FM(System.IAsyncResult asyncResult) {
}
public override bool B {
get     {
bool connected = X;
return connected;
}
}
/// <summary>
/// Each line keeps its line feed, and a trailing fragment without one becomes the last line. For
/// example, "ab\ncd" over 0..5 gives "ab\n" and "cd", and an empty range gives an empty list.
/// </summary>
private ArrayList SplitLines(byte[] data, int start, int end) {
ArrayList lines = new System.Collections.ArrayList();
for (int index = start; index < end; index++) {
if (data[index] == 10 || index + 1 == end)         {
byte[] line = new byte[index + 1 - start];
nFj.x(data, start, line, 0, line.Length, 154, 202);
start = index + 1;
ListAddProxy.R(lines, line, 962, 929);
}
}
return lines;
}
/// <summary>
/// When first is empty, second itself is returned rather than a copy, so the result shares that
/// array.
/// </summary>
private byte[] Concat(byte[] first, byte[] second) {
byte[] combined;
if (first.Length != 0)         {
combined = new byte[first.Length + second.Length];
nFj.x(first, 0, combined, 0, first.Length, 303, 383);
nFj.x(second, 0, combined, first.Length, second.Length, 441, 489);
}
else         {
combined = second;
}
return combined;
}
private bool AreEqual(byte[] first, byte[] second) {
int common = CommonPrefixLength(first, second);
bool equal = common == first.Length && common == second.Length;
return equal;
}
private bool StartsWith(byte[] prefix, byte[] data) {
int common = CommonPrefixLength(prefix, data);
bool starts = (common == prefix.Length);
return starts;
}
/// <summary>
/// Takes the suffix first; a suffix longer than data yields false instead of reading past the
/// start.
/// </summary>
private bool EndsWith(byte[] suffix, byte[] data) {
int offset = data.Length - suffix.Length;
int index;
if (offset < 0)         {
return false;
}
for (index = suffix.Length - 1; index >= 0; index--) {
if (suffix[index] != data[offset + index])             {
return false;
}
}
return true;
}
private int CommonPrefixLength(byte[] first, byte[] second) {
int index = 0;
for (; index < first.Length && index < second.Length; index++) {
if (first[index] != second[index])         {
break;
}
}
return index;
}
/// <summary>
/// True only for "\n" or "\r\n".
/// </summary>
private bool IsBlankLine(byte[] line) {
if (line[line.Length - 1] != 10)     {
return false;
}
if (line.Length == 1 || (line.Length == 2 && line[0] == 13))     {
return true;
}
else     {
return false;
}
}
private string Decode(byte[] data) {
System.IComparable<string> text = DesEvents.S(RiZ.y(557, 'ɼ'), data, 0, data.Length, 196, 159);
return (string)text;
}
/// <summary>
/// Advances only when the current readable record is used up, no expected lines remain and no timer
/// runs. It returns false when one of these guards stops it, and true otherwise, even if nothing
/// became readable. Lines of records that are not readable are appended to h. It stops at the first
/// readable record and takes it only when h is empty, so reads cannot overtake expected sends.
/// </summary>
private bool LoadNextRecords() {
if (f == aR.O(state.P, '̼', '͙'))     {
return false;
}
if (currentRecord != null && Q != currentRecord.t.Length)     {
return false;
}
if (aR.O(h, '˫', 'ʎ') != 0)     {
return false;
}
if (flushTimer != null)     {
return false;
}
while (f != state.P.Count) {
Rup record = (Rup)MM.E(state.P, f, 524, 514);
if (record.K == 1)         {
if (aR.O(h, 'K', '.') == 0)             {
Q = 0;
currentRecord = record;
f++;
}
break;
}
FvC.t(h, SplitLines(record.t, 0, record.t.Length), 59, 'o');
f++;
}
return true;
}
/// <summary>
/// Reports done when bytes were copied, or when nothing is expected and no timer runs; the second
/// case completes the read with zero bytes.
/// </summary>
private bool FillRead(AsyncReadResult read) {
if (read.Position != read.End)     {
bool available = currentRecord != null && Q != currentRecord.t.Length;
if (!available && LoadNextRecords())         {
available = currentRecord != null && Q != currentRecord.t.Length;
}
if (available)         {
// With 10 bytes of room and 4 left in the record, 4 bytes are copied and Q reaches the record's
// end.
int count = MathMinProxy.j(read.End - read.Position, currentRecord.t.Length - Q, 735, 685);
nFj.x(currentRecord.t, Q, read.Buffer, read.Position, count, 720, 640);
Q += count;
read.Position += count;
}
}
bool done = flushTimer == null && aR.O(h, 'ν', 'Ϙ') == 0 || read.Position != read.Offset;
return done;
}
/// <summary>
/// Completes the read at once if FillRead reports it done, after finishing any queued reads that
/// can now be served; otherwise it is queued in o.
/// </summary>
public override System.IAsyncResult M(byte[] buffer, int offset, int size, SocketFlags flags, System.AsyncCallback callback, object asyncState) {
AsyncReadResult read = new AsyncReadResult(callback, asyncState, buffer, offset, size);
lock (sync) {
if (this.FillRead(read))     {
this.CompletePendingReads();
read.ihr = read.y = true;
ZY.J(callback, read as AsyncReadResult, 'æ', 248);
}
else     {
nvT.f(o, read as AsyncReadResult, 199, '¤');
}
}
return read as System.IAsyncResult;
}
public override int FF(System.IAsyncResult asyncResult) {
AsyncReadResult read = (AsyncReadResult)asyncResult;
return read.Position - read.Offset;
}
/// <summary>
/// Ticks every 100 ms while reads are held because the received partial line is shorter than the
/// expected one. After 30 ticks (about 3 seconds), or once W is at least as long as S, it stops the
/// timer through FnF.y, clears it and releases the queued reads.
/// </summary>
private void OnFlushTimer(object timerState) {
lock (sync) {
if (flushTimer == null)     {
return;
}
v++;
if (v == 30 || state.W.Length >= S.Length)     {
FnF.y(flushTimer, 526, 522);
flushTimer = null;
v = 0;
this.CompletePendingReads();
}
}
}
/// <summary>
/// Visits only the reads queued at entry, so a read put back in this pass is not retried until the
/// next call.
/// </summary>
private void CompletePendingReads() {
int count = nvd.t(o, 387, 443);
while (count > 0) {
if (nvd.t(o, 144, 168) == 0)     {
break;
}
AsyncReadResult pending = (AsyncReadResult)TwofishEvents.y(o, 3, 'X');
if (pending.End != pending.Offset && !this.FillRead(pending))     {
nvT.f(o, pending, 257, 'Ţ');
}
else     {
pending.y = true;
ZY.J(pending.Callback, pending, '\u000C', 18);
}
count--;
}
}
/// <summary>
/// Returns the number of bytes consumed, which can be fewer than size when nothing more is
/// expected.
/// </summary>
public override int xG(byte[] buffer, int offset, int size, SocketFlags flags) {
lock (sync) {
int start = offset;
int end = offset + size;
ArrayList sentLines = SplitLines(buffer, offset, end);
while (offset != end) {
bool pendingComplete;
// With no expected lines queued, something is still left to match only if the carried-over
// expected line is complete.
if (aR.O(h, 'ű', 'Ĕ') == 0)     {
pendingComplete = EndsWith(new byte[] {
10
}, S);
}
else     {
pendingComplete = true;
}
// Pulls in further records; if there is still nothing to compare against, the rest of the buffer
// stays unsent.
if (!pendingComplete)     {
LoadNextRecords();
if (aR.O(h, 'ʗ', '˲') == 0 && S.Length == 0)         {
break;
}
}
byte[] received = state.W;
state.W = new byte[0];
// Builds one received line from the carry-over plus sent lines until it ends in a line feed,
// counting the consumed bytes in offset.
while (!EndsWith(new byte[] {
10
}, received) && aR.O(sentLines, '\u009C', 'ù') != 0)     {
received = this.Concat(received, (byte[])MM.E(sentLines, 0, 967, 969));
offset += ((byte[])MM.E(sentLines, 0, 935, 937)).Length;
RHn.j(sentLines, 0, 559, 'Ȧ');
}
byte[] expected = S;
S = new byte[0];
// Builds the matching expected line the same way from h.
while (!EndsWith(new byte[] {
10
}, expected) && aR.O(h, 'ŷ', 'Ē') != 0)     {
expected = this.Concat(expected, (byte[])MM.E(h, 0, 36, 42));
RHn.j(h, 0, 541, 'Ȕ');
}
if (!state.f)     {
state.f = this.IsBlankLine(received);
}
if (!expectedBlankLineSeen)     {
expectedBlankLineSeen = this.IsBlankLine(expected);
}
// On a mismatch of two complete lines, the pair is ignored when both start with the same listed
// prefix after Http2ConnectionState.T; otherwise strict mode throws with both texts.
if (!AreEqual(received, expected))     {
if (received[received.Length - 1] == 10 && expected[expected.Length - 1] == 10)         {
string receivedText = Decode(received);
string expectedText = Decode(expected);
receivedText = Http2ConnectionState.T(receivedText, 474, 'ǽ');
expectedText = Http2ConnectionState.T(expectedText, 214, 'ñ');
foreach (string prefix in ijz) {
if (Fwa.K(receivedText, prefix, 'Τ', 999) && Fwa.K(expectedText, prefix, 'Ĳ', 369))                 {
receivedText = null;
break;
}
}
if ((receivedText is string) && (state.t))             {
throw new System.Exception(EkR.f(new string[] {
"Expected:  <",
Decode(expected),
">. Received:  <",
Decode(received),
">."
}, 'X', 126));
}
continue;
}
// When the lines differ and at least one is incomplete, both are kept in W and S for the next
// send, and a complete received line ends the loop. Equal lines never reach this point and are
// simply dropped.
state.W = received;
S = expected;
if (received[received.Length - 1] == 10)         {
break;
}
}
}
// A running timer is ticked now. Otherwise a timer starts when the received carry-over is shorter
// than the expected one, and it holds reads back until it stops.
if (flushTimer != null)     {
this.OnFlushTimer(null);
}
else if (!(state.W.Length >= S.Length))     {
flushTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnFlushTimer), null, 100, 100);
}
this.CompletePendingReads();
int sent = offset - start;
return sent;
}
}
public override bool T {
get     {
bool value = blocking;
return value;
}
set     {
blocking = value;
}
}
public override object pI(SocketOptionLevel level, SocketOptionName name) {
object value = null;
return value;
}
public override EndPoint x {
get     {
EndPoint endPoint = null;
return endPoint;
}
}
/// <summary>
/// Always reports ready, whatever the mode or timeout.
/// </summary>
public override bool pR(int microSeconds, SelectMode mode) {
bool ready = true;
return ready;
}
public override EndPoint j {
get     {
EndPoint endPoint = null;
return endPoint;
}
}
public override void Rs(SocketOptionLevel level, SocketOptionName name, int value) {
}
public override void Rs(SocketOptionLevel level, SocketOptionName name, object value) {
}
/// <summary>
/// Closing and shutdown only mark the socket as disconnected for B.
/// </summary>
public override void Fp() {
X = false;
}
public override void FV(SocketShutdown how) {
X = false;
}
}
}
