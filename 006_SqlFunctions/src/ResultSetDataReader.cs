/*
 * Adapts an IResultSet to DbDataReader. AdvanceToNextResult prepares each result: it pre-fetches
 * the first row, updates the affected-row total, builds the column type codes and a lowercase
 * alias-to-ordinal table, and raises the stored-procedure event. GetValue and GetOrdinal depend on
 * that table and those codes. Read hands out the pre-fetched row before calling Next again. Typed
 * getters ask the result set for a type code and throw error 401 on null. Close runs the close
 * handler once, releases the cache connection, closes the result set and nulls it, which marks the
 * reader closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using EvdeFen.Sql;
namespace SqlFunctions
{
public abstract class ResultSetDataReader : DbDataReader
{
private EvdeFen.Sql.IResultSet resultSet;
private String tableName;
private Int32[] columnTypes;
private Hashtable ordinals;
private Boolean endOfData = false;
private Int32 recordsAffected = 0;
/// <summary>
/// True when the latest result reported a negative affected-row count.
/// </summary>
private Boolean affectedUnknown = false;
/// <summary>
/// With firstRead, shows that AdvanceToNextResult already moved to the first row, so the first Read
/// must not call Next.
/// </summary>
private Boolean hasPendingRow = false;
private Boolean firstRead = true;
private CacheDataAccess cacheDataAccess = null; internal System.EventHandler closeHandler;
internal ResultSetDataReader(EvdeFen.Sql.IResultSet c, String e) { resultSet = c; tableName = e; }
/// <summary>
/// Close nulls closeHandler and resultSet after use, so running it again from the finalizer skips
/// both.
/// </summary>
~ResultSetDataReader() { Close(); }
public override void Close()
{
Boolean c = this.closeHandler != null; if(c) {this.closeHandler(this, EventArgs.Empty); this.closeHandler = null;}
c = (cacheDataAccess != null); if(c) {cacheDataAccess.ReleaseConnection();}
bool e = this.resultSet != (null); if(e) {this.resultSet.Close();this.resultSet = (null);}
}
private EventHandler storedProcedureHandler;
/// <summary>
/// Synchronized locks the instance while the delegate is combined.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
internal void AddStoredProcedureHandler(EventHandler c)
{
storedProcedureHandler += c;
}
public override Boolean NextResult()
{
// Only an IMultipleResultSet can advance. On success, the first row of the new result is
// pre-fetched; a single result returns false.
Boolean m = IsClosed2(); if(m) {throw ErrorMessages3.CreateDbException(500, "" + "Invalid attempt to call NextResult when reader is closed." + "", new Object[0]);} m = this.resultSet is IMultipleResultSet; if(m) {EvdeFen.Sql.IMultipleResultSet c = this.resultSet as IMultipleResultSet; m = c.NextResult(); if(m) {AdvanceToNextResult();return true ;} else { return false ;}} { return false ;}
}
public override Boolean Read()
{
// Rows A, B: AdvanceToNextResult sits on A. The first Read returns A without Next, the second
// calls Next for B, the third sets endOfData, and later calls return false without reading. A
// MultipleResultSet whose current result is an EmptyDataReader is first moved on with NextResult.
bool c; Boolean e = this.resultSet == null; if(e) {throw ErrorMessages3.CreateDbException(300, (null), (null));} e = this.resultSet is MultipleResultSet && ((MultipleResultSet) this.resultSet).GetCurrentResultSet() is EmptyDataReader; if(e) {NextResult();} e = this.endOfData; if(e) {c = false; } else {e = this.hasPendingRow && this.firstRead; if(e) {this.firstRead = false; this.endOfData = false;}else{ this.endOfData = !this.resultSet.Next();}c = !this.endOfData; } { return c; }
}
public override IEnumerator GetEnumerator()
{
IEnumerator c = new System.Data.Common.DbEnumerator(this); { return c; }
}
public override String GetName(Int32 c)
{
string e; Boolean m = !(this.resultSet.GetMetadata() == (null)); if((! m)) {e = string.Empty;} else {e = this.resultSet.GetMetadata()[c].GetColumnAlias();} { return e; }
}
public override Int32 GetOrdinal(String c)
{
// Matching ignores case through lowercasing. Without an ordinal table the result is -1, and an
// unknown name throws.
int m; String e = c.ToLower(); Boolean n = !(this.ordinals == (null)); if((! n)) {m = -1; } else {n = this.ordinals.ContainsKey(e); if(n) {m = (int) this.ordinals[e]; } else {throw ErrorFactory.W("" + "DataException" + "" + "", "" + "The column [{0}] does not exist" + "", new Object[] { c });} } { return m; }
}
public override DataTable GetSchemaTable()
{
try
{
// Any failure is reported as error 400 with the original message.
DataTable c = SchemaHelper2.BuildColumnSchemaTable(this.resultSet.GetMetadata(), this.tableName); { return c; }
}
catch(Exception c)
{
throw ErrorMessages3.CreateDbException(400, c.Message, (null));
}
}
public override Object GetValue(Int32 c)
{
// Requires a current row, and null becomes DBNull. Codes 5 and 6 convert to DateTime, 17 to
// TimeSpan and 9 to Guid; every other code returns the value unchanged.
EnsureRowAvailable(); Object e = this.resultSet.GetValue(c); Int32 m; Object n; Boolean p = !(e == null); if((! p)) {n = DBNull.Value;} else {m = this.columnTypes[c]; int r = m; switch(r)
{
case 5: case 6:
{
e = SchemaHelper2.ToDateTime(e);
break;
}
case 17:
{
e = SchemaHelper2.ToTimeSpan(e);
break;
}
case 9:
{
e = SchemaHelper2.ToGuid(e);
break;
}
case 7:
{
break;
}
case 8:
{
break;
}
} n = e;} { return n; }
}
public override Int32 GetValues(Object[] c)
{
// Copies min(array length, FieldCount) values: a 3-slot array over 5 columns fills 3 and returns
// 3.
Int32 e; Int32 m; Int32 n; Boolean p = !(c == null); if((! p)) {throw new ArgumentNullException(ErrorFactory.f("" + "DataReader values are null." + "", new Object[0]));} EnsureRowAvailable(); e = Math.Min(c.Length, this.FieldCount); m = 0; for(; m < e; m++)
{
c[m] = GetValue(m);
}
n = e; { return n; }
}
public override bool IsDBNull(Int32 c)
{
Boolean e = GetValue(c) is System.DBNull; { return e; }
}
public override System.Type GetFieldType(Int32 c)
{
System.Type e = SchemaHelper2.ToClrType(this.columnTypes[c]); { return e; }
}
public override string GetDataTypeName(Int32 c)
{
// Returns the CLR type's assembly-qualified name, or null when no type maps.
System.Type e = GetFieldType(c); String m; Boolean n = e == (null); if((! n)) {m = e.AssemblyQualifiedName;} else {m = (null);} { return m; }
}
public override Boolean GetBoolean(Int32 c)
{
// Unlike GetValue, the typed getters do not call EnsureRowAvailable. Each casts the result set's
// value for its code directly.
Object e = this.resultSet.GetValue(c, 3); Boolean m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (bool) e; { return m; }
}
public override Byte GetByte(Int32 c)
{
Object e = this.resultSet.GetValue(c, 2); Byte m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (byte) e; { return m; }
}
public override char GetChar(Int32 c)
{
// The value comes as a byte, so characters range over 0-255.
Object e = this.resultSet.GetValue(c, 2); char m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (char)(byte) e; { return m; }
}
public override DateTime GetDateTime(Int32 c)
{
Object e = this.resultSet.GetValue(c, 6); DateTime m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = SchemaHelper2.ToDateTime(e); { return m; }
}
public override Decimal GetDecimal(Int32 c)
{
Object e = this.resultSet.GetValue(c, 7); Decimal m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (decimal) e; { return m; }
}
public override Double GetDouble(Int32 c)
{
Object e = this.resultSet.GetValue(c, 8); Double m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (double) e; { return m; }
}
public override Single GetFloat(Int32 c)
{
Object e = this.resultSet.GetValue(c, 15); Single m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (float) e; { return m; }
}
public override Guid GetGuid(Int32 c)
{
// Asks for the same code as GetString and parses the text. A parse failure is reported as the
// null-value error 401.
Object e = this.resultSet.GetValue(c, 16); Guid p; Boolean r = !(e == null); if((! r)) {ThrowNullValueError();}try {String m = (string) (e); p = new System.Guid(m);} catch(Exception) {ThrowNullValueError(); p = System.Guid.Empty;} { return p; }
}
public override Int16 GetInt16(Int32 c)
{
Object e = this.resultSet.GetValue(c, 10); Int16 m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (short) e; { return m; }
}
public override Int32 GetInt32(Int32 c)
{
Object e = this.resultSet.GetValue(c, 11); Int32 m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (int) e; { return m; }
}
public override Int64 GetInt64(Int32 c)
{
Object e = this.resultSet.GetValue(c, 12); Int64 m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (long) e; { return m; }
}
public override String GetString(Int32 c)
{
Object e = this.resultSet.GetValue(c, 16); String m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = (string) e; { return m; }
}
public override Int64 GetBytes(Int32 c, Int64 e, Byte[] m, Int32 n, Int32 p)
{
// A null buffer returns the full data length. Otherwise bufferOffset must fall inside the buffer
// with room for length, and dataOffset must fall inside the data (any offset passes when the data
// is empty). The copy is clipped to the remaining data: 10 bytes from offset 6 with length 8
// copies 4 and returns 4.
byte[] r = (byte[]) this.resultSet.GetValue(c, 1); Int64 u; Boolean v = !(r == null); if((! v)) {ThrowNullValueError();} v = !(m == null); if((! v)) {u = r.Length;}else {v = n < m.Length && !(n < 0); if((! v)) {throw new IndexOutOfRangeException("bufferOffset");} v = m.Length >= n + p; if((! v)) {throw new IndexOutOfRangeException("bufferOffset");} v = e >= 0 && !(e >= r.Length & r.Length > 0); if((! v)) {throw new IndexOutOfRangeException("dataOffset");} v = r.Length >= e + p; if((! v)) {p = (int) (r.Length - e);} System.Buffer.BlockCopy(r, (int) e, m, n, p); u = p;} { return u; }
}
public override Int64 GetChars(Int32 c, Int64 e, Char[] m, Int32 n, Int32 p)
{
// A null buffer throws, and a null or empty string returns 0. The count is min(remaining chars,
// buffer room, length): "hello" from offset 1 with length 3 copies "ell" and returns 3.
Int64 z; Boolean ag = !(m == (null)); if((! ag)) {throw new ArgumentNullException(ErrorFactory.f("" + "DataReader buffer is null." + "", new Object[0]));} String r = GetString(c); ag = !string.IsNullOrEmpty(r); if((! ag)) {z = 0;} else {Int32 u = r.Length; Int32 v = Math.Min(u - (int) e, m.Length - n); v = Math.Min(v, p); Int32 w = 0; for(; w < v; w++)
{
m[w + n] = r[w + (int) e];
}
z = v;} { return z; }
}
/// <summary>
/// EnsureRowAvailable raises error 300 once the reader is closed and error 302 after the data has
/// ended. GetColumnCount is 0 without metadata.
/// </summary>
internal TimeSpan GetTimeSpan2(Int32 c) { Object e = this.resultSet.GetValue(c, 17); TimeSpan m; Boolean n = !(e == null); if((! n)) {ThrowNullValueError();} m = SchemaHelper2.ToTimeSpan(e); { return m; }}private void EnsureRowAvailable() { Boolean c = !(resultSet == null); if((! c)) {throw ErrorMessages3.CreateDbException(300, (null), (null));} c = !endOfData; if((! c)) {throw ErrorMessages3.CreateDbException(302, (null), (null));} }internal Int32 GetColumnCount() { Int32 c; Boolean e = !(this.resultSet.GetMetadata() == (null)); if((! e)) {c = 0; } else {c = this.resultSet.GetMetadata().Length; } { return c; }}
internal Int32 GetRecordsAffected() { Int32 c = this.recordsAffected; { return c; }}
internal Int32 GetDepth() { Int32 c = 0; { return c; }}
/// <summary>
/// Reflects whether the current result's first Next succeeded.
/// </summary>
internal Boolean HasRows2() { Boolean c = this.hasPendingRow; { return c; }}
internal Boolean IsClosed2() { Boolean c = resultSet == null; { return c; }}private void ThrowNullValueError() { throw ErrorMessages3.CreateDbException(401, (null), (null)); }
internal void AdvanceToNextResult()
{
// Totals add across known counts, so 3 then 2 gives 5. After 3, a -1 leaves 3. A first -1 stores
// -1, and the next count starts over: -1 then 4 gives 4. With no result set, only hasPendingRow is
// cleared.
Boolean c; if(this.resultSet == (null)) {this.hasPendingRow = false;}else {Boolean e = this.resultSet.Next(); if(e) {this.hasPendingRow = true; this.firstRead = true;} else {this.hasPendingRow = false;}c = this.affectedUnknown; if(c) {this.recordsAffected = 0;} Int32 m; e = this.resultSet != (null); if(e) {m = this.resultSet.GetRowsAffected();}else {m = 0;}this.affectedUnknown = m < 0; e = this.affectedUnknown && !(this.recordsAffected > 0); if(e) {this.recordsAffected = m;}else{ c = this.affectedUnknown; if((! c)) {this.recordsAffected += m;} }
// Without metadata, both tables are null, so GetOrdinal returns -1.
this.endOfData = false; EvdeFen.Sql.ColumnInfo[] n = this.resultSet.GetMetadata(); e = !(n == (null)); if((! e)) {this.columnTypes = (null); this.ordinals = (null);} else {this.columnTypes = new int[n.Length]; this.ordinals = new Hashtable(); Int32 p = 0; for(; p < n.Length; p++)
{
// Aliases equal apart from case keep the first ordinal.
this.columnTypes[p] = n[p].GetDataType(); String r = n[p].GetColumnAlias().ToLower(); e = !this.ordinals.ContainsKey(r); if(e) {this.ordinals.Add(r, p);} }
}
// The event fires only for ISPResultSet results, with the result set as sender.
e = this.storedProcedureHandler != (null); if(e) {e = this.resultSet is ISPResultSet; if(e) {this.storedProcedureHandler(this.resultSet, new EventArgs()); }}
}
}
}
}
