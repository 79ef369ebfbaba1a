/*
 * Defines three abstract handler bases whose virtual callbacks all have empty bodies. A subclass
 * overrides only the notifications it needs, and every other call does nothing. ResultHandlerBase
 * and ParameterHandlerBase receive records and fields through the interfaces they implement.
 * CommandHandlerBase receives command, connection, transaction and error events. The bases keep no
 * state of their own: the nested sealed classes only group fields, and CommandHandlerBase adds a
 * helper that gets a command from an ADO.NET connection.
 */
using System.Data.Common;

namespace Asn1Codec {

public abstract class ResultHandlerBase : IRecordWriter
{
/// <summary>
/// A derived writer that does not override this method drops named values without raising an error.
/// </summary>
public virtual void WriteNamedValue(string name, int index, string value) {
}
public virtual void WriteCount(int count) {
}
public virtual void WriteTagText(int tag, string text) {
}
public virtual void WriteKeyText(int key, string text) {
}
public virtual void WriteBinaryRecord(byte[] data, string name, string type, string value, bool[] flags) {
}
public virtual void WriteText(string text) {
}
public virtual void WriteNumber(int number) {
}
public virtual void WriteLargeNumber(int index, long number, int length) {
}
protected ResultHandlerBase() {
}

/// <summary>
/// This holder has no logic, and its four fields stay null until the code that creates it assigns
/// them.
/// </summary>
internal sealed class ResultHandlerState
{
internal PgpKeyRing Kernel;
internal ByteBuffer3 Header;
internal SenderBase Info;
internal KeyOptions Data;
internal ResultHandlerState() {
}
}
}

public abstract partial class ParameterHandlerBase : IFieldSink
{
/// <summary>
/// Like every callback in this class, this body is empty, so an overriding sink receives only the
/// fields it chooses to handle.
/// </summary>
public virtual void WriteFieldTag(int tag, string text) {
}
public virtual void WriteFieldNamed(string name, int index, string value) {
}
public virtual void WriteFieldKey(int key, string text) {
}
public virtual void WriteFieldCount(int count) {
}
public virtual void WriteFieldValue(int index, string value) {
}
public virtual void WriteFieldPair(string name, string value) {
}
public virtual void WriteFieldMarked(int index, string name, string value) {
}
public virtual void WriteFieldFlags(string name, bool[] flags) {
}
public virtual void WriteFieldRecord(string name, string type, string value, string format, string source, bool required) {
}
public virtual void WriteFieldBinary(byte[] data, string name, string type, string value, bool[] flags) {
}
public virtual void WriteFieldText(string text) {
}
public virtual void WriteFieldNumber(int number) {
}
public virtual void WriteFieldEntry(string name, int index, string value) {
}
public virtual void WriteFieldBlock(int index, long offset, int length, byte[] data) {
}
protected ParameterHandlerBase() {
}

}

public abstract partial class CommandHandlerBase
{
public virtual void OnTransactionBegin(string name, int level, string value) {
}
public virtual void OnCommandStart(int id) {
}
public virtual void OnParameterAdded(int index, string name) {
}
public virtual void OnCommandText(string name, string text) {
}
public virtual void OnFlagsSet(string name, bool[] flags) {
}
public virtual void OnConnectionOpened(string name, string source, string user) {
}
public virtual void OnConnectionClosed(string name, string source, string user) {
}
public virtual void OnErrorRaised(string code, string message, string source, string detail, string state, long number) {
}
public virtual void OnStateChanged(string name, long id, string state, string source, string user, string detail, string value, string type, string info) {
}
public virtual void OnCommit(int id, string name) {
}
public virtual void OnBufferWritten(byte[] data, string name, string type, string value, bool[] flags) {
}
public virtual void OnRollback(string name) {
}
public virtual void OnTimeout(int seconds) {
}
public virtual void OnResultFetched(int index, long rows, int count, string name) {
}
protected CommandHandlerBase() {
}

/// <summary>
/// Delegates to DbConnection.CreateCommand, so the command comes from the connection's provider and
/// is bound to that connection. The generic constraint lets callers pass a provider-specific
/// connection type without casting.
/// </summary>
internal static DbCommand CreateCommand<T0>(T0 connection, int first, int second) where T0 : DbConnection
{
return connection.CreateCommand();
}

/// <summary>
/// Indexes starts as null, so a caller must assign an array before reading from it.
/// </summary>
internal sealed class IndexTable
{
internal int[] Indexes;
internal IndexTable() {
}
}

/// <summary>
/// A new instance starts with Position 0, IsOpen false and Source null until a caller sets them.
/// </summary>
internal sealed class CursorState
{
internal CursorSource Source;
internal int Position;
internal bool IsOpen;
internal CursorState() {
}
}
}
}
