/*
 * Holds a parameter's fields behind internal get/set pairs, and infers a DbType from each assigned
 * value unless the type was set explicitly. A type is explicit once SetDbType is called.
 * ResetDbType restores defaults, and the name helpers handle an optional "@" prefix.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using System.IO;
namespace SqlFunctions
{
public abstract class DataParameterBase : DbParameter
{
internal DbType dbType;
internal ParameterDirection direction;
internal Boolean isNullable;
internal String parameterName;
internal Int32 size;
internal String sourceColumn;
internal Boolean sourceNullMapping;
internal DataRowVersion sourceVersion;
internal Object paramValue;
internal Boolean dbTypeExplicit = false;
public DataParameterBase() {}
internal DbType GetDbType() { DbType c = this.dbType; { return c; }}
internal void SetDbType(DbType c) { this.SetDbTypeWithFlag(c, true);}
/// <summary>
/// Passing false lets a caller set the type and still leave it open to inference by AssignValue.
/// </summary>
internal void SetDbTypeWithFlag(DbType c, Boolean e) { this.dbType = c; this.dbTypeExplicit = e;}
internal ParameterDirection GetDirection() { ParameterDirection c = this.direction; { return c; }}
internal void SetDirection(ParameterDirection c) { this.direction = c;}
internal Boolean GetNullable() { Boolean c = this.isNullable; { return c; }}
internal void SetNullable(Boolean c) { this.isNullable = c;}
internal String GetParameterName() { String c = this.parameterName; { return c; }}
internal void SetParameterName(String c) { this.parameterName = c;}
internal Int32 GetSize() { Int32 c = this.size; { return c; }}
internal void SetSize(Int32 c) { this.size = c;}
internal String GetSourceColumn() { String c = this.sourceColumn; { return c; }}
internal void SetSourceColumn(String c) { this.sourceColumn = c;}
internal Boolean GetSourceNullMapping() { Boolean c = this.sourceNullMapping; { return c; }}
internal void SetSourceNullMapping(Boolean c) { this.sourceNullMapping = c;}
internal DataRowVersion GetSourceVersion() { DataRowVersion c = this.sourceVersion; { return c; }}
internal void SetSourceVersion(DataRowVersion c) { this.sourceVersion = c;}
internal Object GetParameterValue() { Object c = paramValue; { return c; }}
/// <summary>
/// Resets the value, name and source column, sets the type to Object, nullable to true, the version
/// to Current and the direction to Input.
/// </summary>
public override void ResetDbType() { this.paramValue = (null); this.dbType = System.Data.DbType.Object; this.ParameterName = (null); this.SourceColumn = (null); ((DbParameter) this).IsNullable = true; this.SourceVersion = System.Data.DataRowVersion.Current; this.Direction = System.Data.ParameterDirection.Input; }
/// <summary>
/// Null or empty names throw instead of returning false.
/// </summary>
internal static Boolean HasAtPrefix(String c) { Boolean e; Boolean l = !(String.IsNullOrEmpty(c)); if((! l)) {throw new ArgumentNullException("name");} e = c.StartsWith("@"); { return e; }}
internal String GetBareParameterName()
{
// Removes one leading "@": "@id" gives "id", "id" stays as it is, and null or empty is returned
// unchanged.
string c; Boolean e = ! (String.IsNullOrEmpty(this.ParameterName)); if((! e)) {c = this.ParameterName;}else { e = !(this.ParameterName.StartsWith("@")); if((!e)) {c = this.ParameterName.Substring(1);} else {c = this.ParameterName;}}
 {return c;}
}
/// <summary>
/// Truncation happens even when the type is explicit, but only inference wraps the array. With size
/// 4, a 6-byte array keeps its first 4 bytes and becomes a Binary StreamWrapper. Other values map
/// through SchemaHelper.ToDbType on their runtime type.
/// </summary>
internal void AssignValue(Object c)
{
// Byte arrays are first cut to the parameter size when a size is set and they are longer; otherwise
// they are kept whole. The type is inferred only when not set explicitly: null gives Object, Stream or byte
// array gives Binary, and byte arrays get wrapped in a StreamWrapper.
byte[] e; Boolean n = !(c == (null) || (! (c is byte[]))); if(n) {e = (byte[]) c; n = this.size <= 0 || e.Length <= this.size; if((!n)) {System.Array.Resize<byte>(ref e, this.size); c = e;} }this.paramValue = c; n = this.dbTypeExplicit; if((!n)) { n = !(c == (null)); if((!n)) {this.dbType = System.Data.DbType.Object;} else { n = c is Stream; if(n) {this.dbType = System.Data.DbType.Binary;} else { n = c is byte[]; if(n) {this.dbType = System.Data.DbType.Binary; this.paramValue = new StreamWrapper((byte[]) c); } else {this.dbType = SchemaHelper.ToDbType(c.GetType());} } } }}
}
}
