/*
 * Runs the connection's operations through named .rsd scripts: transaction control, metadata
 * listing (catalogs, schemas, tables, views, columns, indexes, procedures and their parameters),
 * query execution, and connect, test and disconnect. Each operation first checks for its script,
 * either by StringTools.Kj on the path joined from j.mR() or by this.a().B on the bare name, and
 * passes the path and an nk of named parameters to C or base.o. When the script is absent, most
 * operations forward the same call to Y if it is set, and some metadata lists merge Y's results
 * with the script rows. Script rows are read field by field through YY and turned into description
 * objects, and GetSpecificValues copies each row's remaining non-null values into them. The
 * GenerateSchemaFiles connection property can also make GetColumns or Connect write per-table
 * schema files through a CreateSchema script, and isCreatingSchemaFile stops that from starting
 * again while it is already running.
 */
namespace kwo170n {
using System;
using System.Collections;

internal class nQZ:nTv{
public const string f="Never";// Never create schema file.
public const string d="OnUse";// Create schema file when columns are requested.
public const string dkk="OnStart";// Always Create schema file after connecting.

/// <summary>
/// Set before schema-file generation and cleared in a finally block in both GetColumns and Connect.
/// While it is true, a nested GetColumns or Connect skips generation, but it still returns its own
/// result.
/// </summary>
private bool isCreatingSchemaFile=false;// In creating schema file.
public nQZ(nvp connection):base(connection){ }

/// <summary>
/// When the transaction script is found, Y is not consulted at all. The first returned row's
/// autocommit value is read through FV with a default of true. The result is also true when the
/// script returns no rows, and when there is no script and Y is null.
/// </summary>
public override bool GetAutoCommit(){
string scriptName="sys_transaction.rsd";// Transaction script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","GETAUTOCOMMIT");
string scriptPath=StringTools.T(j.mR(),scriptName);
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;
if(rows!=null&&rows.h()>0){return StringTools.FV(rows.Get(0).YY("autocommit"),true);}
}else if(this.Y!=null){
return this.Y.GetAutoCommit();
}
return true;
}// GetAutoCommit

/// <summary>
/// The flag travels to the script as the literal strings "true" or "false" under AutoCommit. With
/// no script and no Y, the call does nothing.
/// </summary>
public override void SetAutoCommit(bool autoCommit){
string scriptName="sys_transaction.rsd";// Transaction script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","SETAUTOCOMMIT");
parameters.R("AutoCommit",autoCommit?"true":"false");
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,parameters,0,nTF.H);
}else if(this.Y!=null){
this.Y.SetAutoCommit(autoCommit);
}
}// SetAutoCommit

/// <summary>
/// Same script check and fallback as SetAutoCommit, with only the Verb changed; CommitTransaction
/// and RollbackTransaction below follow the same pattern.
/// </summary>
public override void BeginTransaction(){
string scriptName="sys_transaction.rsd";// Transaction script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","BEGIN");
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,parameters,0,nTF.H);
}else if(this.Y!=null){
this.Y.BeginTransaction();
}
}// BeginTransaction

public override void CommitTransaction(){
string scriptName="sys_transaction.rsd";// Transaction script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","COMMIT");
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,parameters,0,nTF.H);
}else if(this.Y!=null){
this.Y.CommitTransaction();
}
}// CommitTransaction

public override void RollbackTransaction(){
string scriptName="sys_transaction.rsd";// Transaction script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","ROLLBACK");
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,parameters,0,nTF.H);
}else if(this.Y!=null){
this.Y.RollbackTransaction();
}
}// RollbackTransaction

/// <summary>
/// The transaction script is never asked for the level, so without Y this returns -1 even when
/// SetIsolationLevel went through the script.
/// </summary>
public override int GetIsolationLevel(){
int level;
if(this.Y!=null){level=this.Y.GetIsolationLevel();}else{level=-1;}
return level;
}// GetIsolationLevel

public override void SetIsolationLevel(int level){
string scriptName="sys_transaction.rsd";// Isolation level script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
parameters.R("Verb","SETISOLATIONLEVEL");
// The System.Data.IsolationLevel value is mapped to the SQL phrase the script receives. For
// example, (int)IsolationLevel.Serializable sends "SERIALIZABLE", and Unspecified is treated the
// same as RepeatableRead.
switch(level){
case (int)System.Data.IsolationLevel.ReadUncommitted:
parameters.R("IsolationLevel","READ UNCOMMITTED");
break;
case (int)System.Data.IsolationLevel.Unspecified:
case (int)System.Data.IsolationLevel.RepeatableRead:
parameters.R("IsolationLevel","REPEATABLE READ");
break;
case (int)System.Data.IsolationLevel.ReadCommitted:
parameters.R("IsolationLevel","READ COMMITTED");
break;
case (int)System.Data.IsolationLevel.Serializable:
parameters.R("IsolationLevel","SERIALIZABLE");
break;
// Any other level, such as Chaos or Snapshot, throws here before the script runs.
default: throw new ua("ConnectionException",ProviderMessages.f("Feature is not supported.",new object[]{""}));
}//switch
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,parameters,0,nTF.H);
}else if(this.Y!=null){
this.Y.SetIsolationLevel(level);
}
}// SetIsolationLevel

/// <summary>
/// Reset does nothing and is not forwarded to Y.
/// </summary>
public override void Reset(){}

/// <summary>
/// Y's catalogs come first and the script's BaseCatalogName values are appended after them, with no
/// removal of duplicates. If the catalogs script is missing, the method throws even when Y already
/// returned catalogs.
/// </summary>
public override string[] GetCatalogs(){
ng<string> catalogs=new ng<string>();
if(this.Y!=null){
string[] lowerCatalogs=this.Y.GetCatalogs() as string[];
if(lowerCatalogs!=null){
for(int index=0;index<lowerCatalogs.Length;index++){catalogs.Add(lowerCatalogs[index]);}
}
}
string scriptName="sys_catalogs.rsd";// Catalog(Database) script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,null,0,nTF.O) as ng<IScriptItem>;
if(rows!=null){
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
catalogs.Add(row.YY("BaseCatalogName"));
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
}
}else{
throw ProviderMessages.T("ConnectionException","Invalid object name '{0}'.",new object[]{scriptName});
}
return catalogs.p(typeof(string)) as string[];
}// GetCatalogs

/// <summary>
/// Built like GetCatalogs: Y's schemas come first, then one SchemaDescription per script row
/// carrying all of that row's non-null values. CatalogName is sent only when catalog is non-null,
/// so a null catalog lets the script choose its own scope.
/// </summary>
public override SchemaDescription[] GetSchemas(string catalog){
ng<SchemaDescription> schemas=new ng<SchemaDescription>();
if(this.Y!=null){
SchemaDescription[] lowerSchemas=this.Y.GetSchemas(catalog) as SchemaDescription[];
if(lowerSchemas!=null){
for(int index=0;index<lowerSchemas.Length;index++){schemas.Add(lowerSchemas[index]);}
}
}
string scriptName="sys_schemas.rsd";// Schema script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
if(catalog!=null){parameters.R("CatalogName",catalog);}
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.O) as ng<IScriptItem>;
if(rows!=null){
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
nk specificValues=GetSpecificValues(row);
schemas.Add(new SchemaDescription(row.YY("BaseCatalogName"),row.YY("BaseSchemaName"),specificValues));
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
}
}else{
throw ProviderMessages.T("ConnectionException","Invalid object name '{0}'.",new object[]{scriptName});
}
return schemas.p(typeof(SchemaDescription)) as SchemaDescription[];
}// GetSchemas

/// <summary>
/// GetTableViews returns null only when the tables script is missing, and only then are Y or an
/// empty array used. A script that returns zero rows gives an empty array and Y is not asked.
/// </summary>
public override TableDescription[] GetTables(string catalog,string schema,string table){
TableDescription[] tables=GetTableViews(catalog,schema,table,nYR.l);
if(tables==null){
if(this.Y!=null){tables=this.Y.GetTables(catalog,schema,table);}
else{tables=new TableDescription[0];}
}
return tables;
}// GetTables

public override TableDescription[] GetViews(string catalog,string schema,string table){
TableDescription[] views=GetTableViews(catalog,schema,table,nYR.K);
if(views==null){
if(this.Y!=null){views=this.Y.GetViews(catalog,schema,table);}
else{views=new TableDescription[0];}
}
return views;
}// GetViews

/// <summary>
/// Columns are fetched before any schema file is generated, so a file written during this call does
/// not affect the array returned here. A null result from both the script and Y becomes an empty
/// array, never null.
/// </summary>
public override ColumnDescription[] GetColumns(string catalog,string schema,string table){
ColumnDescription[] columns=this.GetScriptColumns(catalog,schema,table);
if(columns==null&&this.Y!=null){columns=this.Y.GetColumns(catalog,schema,table);}
if(!isCreatingSchemaFile){
try{
isCreatingSchemaFile=true;
string generateSchemaFiles=j.GetConnectionProperty("GenerateSchemaFiles");//only OnUse case.
bool ignoreGenerate=j.m("_ignore_generateschemafiles",false);
// Generation for one table happens only when GenerateSchemaFiles matches the OnUse constant under
// Fg and the _ignore_generateschemafiles property is not set.
if(StringTools.Fg(d,generateSchemaFiles)&&!ignoreGenerate){GetSchemaFile(catalog,schema,table);}
}finally{
isCreatingSchemaFile=false;
}
}
if(columns!=null){return columns;}
return new ColumnDescription[0];
}// GetColumns

/// <summary>
/// Each script row becomes one ESv entry for one column of one index. Without the indexes script
/// this throws instead of falling back to Y.
/// </summary>
public override ESv[] GetIndexes(string catalog,string schema,string table){
ng<ESv> indexes=new ng<ESv>();
string scriptName="sys_indexes.rsd";// Index script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
if(catalog!=null){parameters.R("CatalogName",catalog);}
if(schema!=null){parameters.R("SchemaName",schema);}
if(table!=null){parameters.R("TableName",table);}
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;
bool supportsSchema=ProcessOptions.A.i(OptionKey.QR);
bool supportsCatalog=ProcessOptions.A.i(OptionKey.QF);
nn<string,int> indexCounts=new nn<string,int>();
int ordinal=0;
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
// Catalog and schema start from the connection's values and are replaced by the row's only when
// the QR or QF options are enabled. The schema is replaced only under QR.
string catalogName=j.GetCatalogName();
string schemaName=j.GetSchemaName();
if(supportsSchema||supportsCatalog){
if(row.YY("BaseCatalogName")!=null){catalogName=row.YY("BaseCatalogName");}
if(supportsSchema&&row.YY("BaseSchemaName")!=null){schemaName=row.YY("BaseSchemaName");}
}
// The table parameter is overwritten by a row's TableName, and that value carries over to later
// rows that have none.
if(row.YY("TableName")!=null){table=row.YY("TableName");}
string columnName=row.YY("ColumnName");
string indexName=row.YY("IndexName");
// When IndexType is missing, the type defaults to 3 through FK.
int indexType=StringTools.FK(row.YY("IndexType"),3);
bool isKey=StringTools.FV(row.YY("IsKey"),false);
bool isUnique=StringTools.FV(row.YY("IsUnique"),false);
// An index with no name gets one built by TwoPartConcatProxy.B from the column name and "_Index",
// so each unnamed column forms its own index.
if(StringTools.jd(indexName)){indexName=TwoPartConcatProxy.B<string,string>(columnName,"_Index",'ā',273);}
// Counts are kept per index name, so interleaved rows are numbered separately. For example, rows
// for IX_A, IX_B, IX_A give ordinals 1, 1, 2.
if(OrdinalKeyList.b<object,Hashtable>(indexCounts,indexName,189,'¸')){ordinal=indexCounts.e(indexName)+1;}
else{ordinal=1;}
indexCounts.t(indexName,ordinal);
nk specificValues=new nk();
// The stored ordinal is the count, so the first column of an index is recorded as 1 and the
// second as 2.
indexes.Add(new ESv(base.f(catalogName),this.v(schemaName),table,indexName,columnName,isUnique,isKey,indexType,"A",ordinal,specificValues));
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
}else{
throw new nYL("Get_indexes is not supported.");
}
return indexes.p(typeof(ESv)) as ESv[];
}// GetIndexes

/// <summary>
/// Unlike tables, procedures from the script and from Y are merged, with script rows first. A
/// missing script is not an error here.
/// </summary>
public override ProcedureDescription[] GetProcedures(string catalog,string schema,string procedure){
ng<ProcedureDescription> procedures=new ng<ProcedureDescription>();
string scriptName="sys_sps.rsd";// StoreProcedure script file.
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
if(catalog!=null){parameters.R("CatalogName",catalog);}
if(schema!=null){parameters.R("SchemaName",schema);}
if(procedure!=null){parameters.R("ProcedureName",procedure);}
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
string catalogName=row.YY("BaseCatalogName");
string schemaName=row.YY("BaseSchemaName");
string procedureName=row.YY("ProcedureName");
string procedureType=row.YY("ProcedureType");
// An empty ProcedureType is reported as PROCEDURE.
if(StringTools.jd(procedureType)){procedureType="PROCEDURE";}
string description=row.YY("Description");
// A filter matches when either side is null, so rows without BaseCatalogName or BaseSchemaName
// always pass. Otherwise Ek.p decides the match.
bool catalogMatches=catalog==null||catalogName==null||Ek.p(catalog,catalogName);
bool schemaMatches=schema==null||schemaName==null||Ek.p(schema,schemaName);
if(catalogMatches&&schemaMatches){
nk specificValues=GetSpecificValues(row);
procedures.Add(new ProcedureDescription(base.f(catalogName),this.v(schemaName),procedureName,procedureType,description,specificValues));
}
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
}
if(this.Y!=null){
ProcedureDescription[] lowerProcedures=this.Y.GetProcedures(catalog,schema,procedure) as ProcedureDescription[];
if(lowerProcedures!=null){
for(int index=0;index<lowerProcedures.Length;index++){procedures.Add(lowerProcedures[index]);}
}
}
return procedures.p(typeof(ProcedureDescription)) as ProcedureDescription[];
}// GetProcedures

/// <summary>
/// Exactly one source is used: the script, then Y, then an empty array. Script and Y results are
/// never merged.
/// </summary>
public override ProcedureParameterDescription[] GetProcedureParameters(string catalog,string schema,string procedure){
string scriptName="sys_sps.rsd";// StoreProcedure script file.
Array result;
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
nk parameters=new nk();
object listing=nBk.y();
((IScriptItem)listing).xz("description","Stored procedure listing from sys script.");
string scriptPath=StringTools.T(j.mR(),scriptName);
// ProcedureName is always sent, even when it is null, while catalog and schema are sent only when
// they are non-null.
parameters.R("ProcedureName",procedure);
if(catalog!=null){parameters.R("CatalogName",catalog);}
if(schema!=null){parameters.R("SchemaName",schema);}
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;
int ordinal=0;
ng<ProcedureParameterDescription> procedureParameters=new ng<ProcedureParameterDescription>();
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
string catalogName=row.YY("BaseCatalogName");
string schemaName=row.YY("BaseSchemaName");
string procedureName=row.YY("ProcedureName");
// Rows with an empty ProcedureName are skipped, and they do not use up an ordinal, so the kept
// parameters are numbered 0, 1, 2 in row order.
if(!StringTools.jd(procedureName)){
string parameterName=row.YY("ParameterName");
string direction=row.YY("Direction");
string dataType=row.YY("SystemDataType");
string columnSize=row.YY("ColumnSize");
// A parameter with no ColumnSize is given the size "2000".
if(StringTools.jd(columnSize)){columnSize="2000";}
string scale=row.YY("NumericScale");
string description=row.YY("Description");
nk specificValues=GetSpecificValues(row);
procedureParameters.Add(nwZ.x(base.f(catalogName),this.v(schemaName),procedureName,parameterName,direction,dataType,columnSize,scale,description,ordinal++,specificValues));
}
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
result=procedureParameters.p(typeof(ProcedureParameterDescription));
}else if(this.Y!=null){
result=this.Y.GetProcedureParameters(catalog,schema,procedure);
}else{
result=new ProcedureParameterDescription[0];
}
return result as ProcedureParameterDescription[];
}// GetProcedureParameters

/// <summary>
/// CREATE, DROP and ALTER TABLE statements go to the table-script helpers. Every other statement is
/// sent to either sys_data.rsd or sys_call.rsd through base.o.
/// </summary>
public override IResultCursor ExecuteQuery(ESa query,StatementParameterList parameters,int options){
object result=null;
object statement=query.y();
// Parameter values are bound into the statement unless ColumnFlagBits.K(options) says otherwise; dates are
// formatted with the configured pattern, or an ISO-like pattern with an offset by default.
if(!ColumnFlagBits.K(options)){nLj.D(statement as EFX,parameters,ProcessOptions.A.L(OptionKey.Rx,"yyyy-MM-dd'T'HH:mm:ss.fffzzz"));}
// Only one DDL kind is handled per statement, checked in the order create, drop, alter.
if((statement as EFX).E()!=null){
result=SendTableCreate(query);
}else if((statement as EFX).T()!=null){
result=SendTableDrop(query);
}else if((statement as EFX).FV()!=null){
result=SendTableAlter(query);
}else{
// A query of kind 1 whose statement reports false from u() counts as a read and uses sys_data.rsd.
// Everything else, including kind 1 when u() is true, goes to sys_call.rsd.
int kind=query.P();
string table=nTv.E((EFX)statement,kind);
if(Egp.y(table)){table=nwZ.w(table);}
bool isSelect=kind==1&&!((EFX)statement).u();
string scriptPath;
if(isSelect){scriptPath=StringTools.T(j.mR(),"sys_data.rsd");}
else{scriptPath=StringTools.T(j.mR(),"sys_call.rsd");}
// The njY-built parameter table is then given a Table entry with the resolved table name, so the
// script receives both the statement's parameters and the target table.
Hashtable scriptParameters=new njY(j).K(statement as EFX,kind,parameters);
((nk)scriptParameters).R("Table",table);
result=base.o(query,parameters,options,scriptPath,(nk)scriptParameters);
}
// Any path that produced no IResultCursor, including the table DDL paths, is retried on the lower provider
// when one exists.
if(result as IResultCursor==null&&this.Y!=null){result=this.Y.ExecuteQuery(query,parameters,options);}
return result as IResultCursor;
}// ExecuteQuery

/// <summary>
/// Y is tested first, so its failure propagates before the script check. If Y passes but
/// sys_connect.rsd is missing, the call still throws error 600.
/// </summary>
public override void TestConnection(){
if(this.Y!=null){this.Y.TestConnection();}// TestLowLevelProvider
string scriptName="sys_connect.rsd";
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,null,0,nTF.O);
}else{
throw ProviderMessages.T("600","This provider does not support testing connections.",new object[0]);
}
}// TestConnection

/// <summary>
/// The connect script runs only when ProcessOptions reports the Qh capability, and only after the lower
/// provider has connected.
/// </summary>
public override void Connect(){
if(this.Y!=null){this.Y.Connect();}
if(ProcessOptions.A.i(OptionKey.Qh)){
string scriptName="sys_connect.rsd";
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
this.C(null,null,0,scriptPath,null,0,nTF.O);
}
}
// Schema-file generation for every table and view runs only when GenerateSchemaFiles matches the
// OnStart constant and _ignore_generateschemafiles is not set. The same re-entry guard as in
// GetColumns is used.
if(!isCreatingSchemaFile){
try{
isCreatingSchemaFile=true;
string generateSchemaFiles=j.GetConnectionProperty("GenerateSchemaFiles");
bool ignoreGenerate=j.m("_ignore_generateschemafiles",false);
if(StringTools.Fg(dkk,generateSchemaFiles)&&!ignoreGenerate){this.GetSchemaFiles(null,null);}
}finally{
isCreatingSchemaFile=false;
}
}
}// Connect

/// <summary>
/// Y disconnects first, and any exception from it propagates. Failures from the disconnect script
/// are only passed to j.et and are not rethrown.
/// </summary>
public override void Disconnect(){
if(this.Y!=null){this.Y.Disconnect();}
try{
string scriptName="sys_disconnect.rsd";
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
this.C(null,null,0,scriptPath,parameters,0,nTF.Y);
}
}catch(Exception ex){
j.et(vk.L(ex),0);
}
}// Disconnect

/// <summary>Internal used for sub Providers.</summary>
protected virtual IResultCursor o(ESa query,StatementParameterList parameters,int options,string scriptPath,nk scriptParameters){
// The direct cast means a non-null result that is not an IResultCursor throws InvalidCastException
// instead of becoming null. ExecuteQuery calls base.o itself, so overriding this method does not
// change ExecuteQuery.
object result=base.o(query,parameters,options,scriptPath,scriptParameters);
return (IResultCursor)result;
}// SendQuery

/// <summary>
/// Turns column script rows into ColumnDescription objects. Visible columns are numbered first in
/// row order, and hidden ones are appended after them. For example, rows A (visible), H (hidden), B
/// (visible) give A=0, B=1, H=2.
/// </summary>
internal ColumnDescription[] S(string tableName,ng<IScriptItem> rows,bool includeHidden){
ng<ColumnDescription> columns=new ng<ColumnDescription>();
ng<ColumnDescription> hiddenColumns=new ng<ColumnDescription>();
int ordinal=0;
bool supportsSchema=ProcessOptions.A.i(OptionKey.QR);//Supported schema.
bool supportsCatalog=ProcessOptions.A.i(OptionKey.QF);//Supported catalog.
bool normalizeSchema=j.m("Normalizeschema",false);
for(int index=0;index<rows.h();index++){
IScriptItem row=rows.Get(index);
string dataType=row.YY("SystemDataType");
// The data type is passed through base.L before ColumnSize and NumericScale are adjusted against
// it, so w and nTv.f see the converted type.
dataType=base.L(dataType);
string scale=row.YY("NumericScale");
if(scale==null){scale=row.YY("NumericScale");}
if(scale==null){scale=row.YY("decimal_digits");}
if(scale==null){scale=row.YY("scale");}
string columnSize=row.YY("ColumnSize");
columnSize=w(columnSize,dataType);
scale=nTv.f(columnSize,scale,dataType);
// IsNullable falls back to the lower-case is_nullable field when the first name is absent.
string isNullable=row.YY("IsNullable");
if(isNullable==null){isNullable=row.YY("is_nullable");}
string normalizedTableName;
// When the QR or QF options are enabled, the row's own TableName is preferred, and the tableName
// argument is used only when that field is empty.
if(supportsSchema||supportsCatalog){
normalizedTableName=row.YY("TableName");
if(StringTools.jd(normalizedTableName)){normalizedTableName=tableName;}
}else{
normalizedTableName=tableName;
}
string ownedByDb=row.YY("IsOwnedByDB");
bool isHidden=StringTools.FV(row.YY("IsHidden"),false);
// With Normalizeschema on, a column that is not already hidden becomes hidden when its Normalized
// field is non-empty and FV, with a default of true, returns false for it.
if(!isHidden&&normalizeSchema){
string normalized=row.YY("Normalized");// Only true and false used.
if(!StringTools.jd(normalized)&&!StringTools.FV(normalized,true)){isHidden=true;}
}
// With includeHidden false, hidden columns are dropped entirely and never reach the appended list.
if(includeHidden||!isHidden){
string columnName=row.YY("ColumnName");
// When j.mH() is true, column and table names are passed through ResultColumn.F before use.
if(j.mH()){
if(columnName!=null){columnName=ResultColumn.F<string>(columnName,897,'μ');}
if(normalizedTableName!=null){normalizedTableName=ResultColumn.F<string>(normalizedTableName,283,'Ħ');}
}
string catalogName=j.GetCatalogName();
string schemaName=j.GetSchemaName();
if(supportsSchema||supportsCatalog){
if(row.YY("BaseCatalogName")!=null){catalogName=row.YY("BaseCatalogName");}
if(supportsSchema&&row.YY("BaseSchemaName")!=null){schemaName=row.YY("BaseSchemaName");}
}
// As in GetIndexes, a row's TableName replaces tableName for this row and for later rows that lack
// one.
if(row.YY("TableName")!=null){tableName=row.YY("TableName");}
bool isKey=StringTools.FV(row.YY("IsKey"),false);
bool isReadOnly=StringTools.FV(row.YY("IsReadOnly"),false);
bool isDbGenerated=StringTools.FV(row.YY("IsDBGenerated"),false);
bool isAutoIncrement=StringTools.FV(row.YY("IsAutoIncrement"),false);
string description=row.YY("Description");
string properties=row.YY("Properties");
string references=row.YY("references");
nk specificValues=GetSpecificValues(row);
if(isHidden){
// Hidden entries are created with ordinal 0 for now and get their real ordinal when they are
// rebuilt after the loop.
hiddenColumns.Add(nwZ.x(catalogName,schemaName,tableName,columnName,columnSize,0,dataType,isKey,isReadOnly,isNullable,description,properties,scale,isDbGenerated,ownedByDb,isHidden,isAutoIncrement,references,specificValues) as ColumnDescription);
}else{
columns.Add(nwZ.x(catalogName,schemaName,tableName,columnName,columnSize,ordinal++,dataType,isKey,isReadOnly,isNullable,description,properties,scale,isDbGenerated,ownedByDb,isHidden,isAutoIncrement,references,specificValues) as ColumnDescription);
}
}
}
nS<ColumnDescription> enumerator=hiddenColumns.x();
try{
while(enumerator.MoveNext()){
ColumnDescription hidden=enumerator.i;
// Each hidden column is rebuilt from its own getters with the next ordinal, an empty Properties
// string and the hidden flag forced to true.
columns.Add(nwZ.x(hidden.i(),hidden.f(),hidden.v(),hidden.P(),StringTools.KZ(hidden.Q()),ordinal++,StringTools.KZ(hidden.m()),hidden.af(),hidden.aW(),StringTools.KC(hidden.ai()),hidden.ae(),"",StringTools.KZ(hidden.X()),hidden.aa(),StringTools.KC(hidden.aL()),true,hidden.av(),hidden.ay(),hidden.an()) as ColumnDescription);
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
return (ColumnDescription[])columns.p(typeof(ColumnDescription));
}// GetSchemaColumns

/// <summary>
/// Returns null only when sys_tablecolumns.rsd is missing, which is what lets GetColumns fall back
/// to Y.
/// </summary>
private ColumnDescription[] GetScriptColumns(string catalog,string schema,string table){
ng<IScriptItem> rows=new ng<IScriptItem>();
string scriptName="sys_tablecolumns.rsd";// Table Columns script.
ColumnDescription[] columns;
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
parameters.R("TableName",table);
if(catalog!=null){parameters.R("CatalogName",catalog);}
if(schema!=null){parameters.R("SchemaName",schema);}
// With the offline property set, C is not called and S receives an empty list. The result is then
// an empty array rather than null, so GetColumns does not fall back to Y.
if(rows.h()==0&&!j.m("offline",false)){rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;}
columns=S(table,rows,true);
}else{
columns=null;
}
return columns;
}// GetColumns

/// <summary>
/// Shared by GetTables and GetViews. kind nYR.K selects the views script and VIEW type, and any
/// other kind selects the tables script and TABLE type.
/// </summary>
private TableDescription[] GetTableViews(string catalog,string schema,string table,nYR kind){
string scriptName;
string tableType;
if(kind==nYR.K){scriptName="sys_views.rsd";tableType="VIEW";}
else{scriptName="sys_tables.rsd";tableType="TABLE";}
TableDescription[] result;
if(StringTools.Kj(StringTools.T(j.mR(),scriptName))||this.a().B(scriptName)){
string scriptPath=StringTools.T(j.mR(),scriptName);
nk parameters=new nk();
if(catalog!=null){parameters.R("CatalogName",catalog);}
if(schema!=null){parameters.R("SchemaName",schema);}
if(table!=null){parameters.R("TableName",table);}
ng<TableDescription> tables=new ng<TableDescription>();
ng<IScriptItem> rows=this.C(null,null,0,scriptPath,parameters,0,nTF.H) as ng<IScriptItem>;
nk deletedUnsupported=new nk();
// Names from the RR option go into a lookup keyed by their transformed form. Tables found in it
// are reported with SupportGetDeleted false.
string[] names=ProcessOptions.A.J(OptionKey.RR) as string[];
for(int index=0;index<names.Length;index++){
deletedUnsupported.R(Http2ConnectionState.T<string>(names[index],220,'û'),(object)true);
}
nS<IScriptItem> enumerator=rows.x();
try{
while(enumerator.MoveNext()){
IScriptItem row=enumerator.i;
string catalogName=row.YY("BaseCatalogName");
string schemaName=row.YY("BaseSchemaName");
string tableName=row.YY("TableName");
string description=row.YY("Description");
bool isHidden=StringTools.FV(row.YY("IsHidden"),false);
bool catalogMatches=catalog==null||catalogName==null||Ek.p(catalog,catalogName);
bool schemaMatches=schema==null||schemaName==null||Ek.p(schema,schemaName);
if(catalogMatches&&schemaMatches){
nk specificValues=GetSpecificValues(row);
// SupportGetDeleted defaults to true when the row lacks it. A row's explicit false is kept, and
// the RR lookup can only turn true into false.
bool supportGetDeleted=StringTools.FV(row.YY("SupportGetDeleted"),true);
if(supportGetDeleted){
string key=StringTools.Kb(tableName);
if(OrdinalKeyList.b<object,Hashtable>(deletedUnsupported,key,457,'Ǎ')){supportGetDeleted=false;}
}
// The final SupportGetDeleted value is written into specificValues after the row values are
// copied, as the string "true" or "false".
specificValues.R(Http2ConnectionState.T<string>("SupportGetDeleted",506,'ǝ'),supportGetDeleted?"true":"false");
tables.Add(new TableDescription(base.f(catalogName),this.v(schemaName),tableName,tableType,null,description,isHidden,specificValues));
}
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
result=tables.p(typeof(TableDescription)) as TableDescription[];
}else{
result=null;
}
return result;
}// GetTableViews

/// <summary>
/// When the table script is missing, this returns null, and ExecuteQuery then tries Y. Otherwise it
/// returns nTM when nothing was sent, or nBB(0) after the script runs with operation code 1.
/// </summary>
private nHj SendTableCreate(ESa command){
object query=command.y();// Table
string scriptName="sys_tables.rsd";// Table script.
string scriptPath=StringTools.T(j.mR(),scriptName);
object result=null;
if(new L(scriptPath).P()||this.a().B(scriptName)){
ERu createTable=(ERu)(object)((EFX)query).E();
nk parameters=new nk();
parameters.R("table",createTable.E());
parameters.R("query",((EFX)query).C());
SpecifyColumns(parameters,createTable.B(),false);
bool supported=false;
// CREATE counts as supported when any RR entry, after SE.V, matches CREATE or FULL under Fb. If
// the option is not set, {"FULL"} is passed as the default.
string[] operations=ProcessOptions.A.i(OptionKey.RR,new string[]{"FULL"}) as string[];
for(int index=0;index<operations.Length;index++){
string operation=SE.V<string>(operations[index],762,714);
if(StringTools.Fb("CREATE",operation)||StringTools.Fb("FULL",operation)){supported=true;break;}
}
// When CREATE is not listed, the script's info:methods must pass the FRH.f check against "post",
// or the statement is rejected. Only in this branch is the table's existence checked before the
// script runs.
if(!supported){
IScriptItem info=base.f(scriptName,true).Get(0);
string methods=info.YY("info:methods");
if(!(methods!=null&&FRH.f<string,string>(Http2ConnectionState.T<string>(methods,948,'Γ'),"post",994,'ν'))){
throw ProviderMessages.T("ExecuteException","The query cannot be executed: [CREATE TABLE] is not supported.",new object[0]);
}
object existing=j.P((string)null,(string)null,createTable.E());
if(((nBT)existing).y()>0){
// An existing table is an error unless createTable.T() is true, in which case nTM is returned and
// the script is not run.
if(!createTable.T()){
throw ProviderMessages.T("ExecuteException","The table [{0}] already exists.",new object[]{createTable.E()});
}
result=new nTM();
}
}
if(result==null){
// The operation code passed to C is 1 for create, 2 for alter and 3 for drop, and the scripts must
// keep to these codes.
this.C(new ESa((EFX)query,1),null,0,scriptName,parameters,1,nTF.c);
result=new nBB(0);
}
}
return (nHj)result;
}// SendTableCreate

/// <summary>
/// Same flow as SendTableCreate, with DROP or FULL in RR, "delete" checked in info:methods, and
/// operation code 3. Here a missing table is the error, and dropTable.P() lets it pass with nTM.
/// </summary>
private nHj SendTableDrop(ESa command){
object query=command.y();
string scriptName="sys_tables.rsd";// Table script.
string scriptPath=StringTools.T(j.mR(),scriptName);
object result=null;
if(new L(scriptPath).P()||this.a().B(scriptName)){
EFk dropTable=(EFk)(object)((EFX)query).T();
nk parameters=new nk();
parameters.R("table",dropTable.E());
parameters.R("query",((EFX)query).C());
bool supported=false;
string[] operations=ProcessOptions.A.i(OptionKey.RR,new string[]{"FULL"}) as string[];
for(int index=0;index<operations.Length;index++){
string operation=SE.V<string>(operations[index],230,214);
if(StringTools.Fb("DROP",operation)||StringTools.Fb("FULL",operation)){supported=true;break;}
}
if(!supported){
IScriptItem info=base.f(scriptName,true).Get(0);
string methods=info.YY("info:methods");
if(!(methods!=null&&FRH.f<string,string>(Http2ConnectionState.T<string>(methods,650,'ʭ'),"delete",591,'Ȑ'))){
throw ProviderMessages.T("ExecuteException","The query cannot be executed: [DROP TABLE] is not supported.",new object[0]);
}
object tableName=dropTable.nk();
object existing=j.P(((StatementTable)tableName).y(),((StatementTable)tableName).v(),((StatementTable)tableName).f());
if(!(((nBT)existing).y()>0)){
if(!dropTable.P()){
throw ProviderMessages.T("ExecuteException","The table [{0}] does not exist.",new object[]{dropTable.E()});
}
result=new nTM();
}
}
if(result==null){
this.C(new ESa((EFX)query,1),null,0,scriptName,parameters,3,nTF.c);
result=new nBB(0);
}
}
return (nHj)result;
}// SendTableDrop

/// <summary>
/// Same flow as SendTableCreate, with ALTER or FULL in RR, "merge" checked in info:methods, and
/// operation code 2. A missing table fails unless alterTable.T() is true.
/// </summary>
private nHj SendTableAlter(ESa command){
object query=command.y();
string scriptName="sys_tables.rsd";// Table script.
string scriptPath=StringTools.T(j.mR(),scriptName);
object result=null;
if(new L(scriptPath).P()||this.a().B(scriptName)){
ERR alterTable=(ERR)(object)((EFX)query).FV();
nk parameters=new nk();
parameters.R("table",alterTable.E());
parameters.R("query",((EFX)query).C());
AlterTableActionClause alteration=(AlterTableActionClause)(object)alterTable.N();
AlterTableActionKind alterOption=alteration.S();
// The alteroption value is set only for the three handled action kinds. Any other kind reaches the
// script without it.
switch(alterOption){
case AlterTableActionKind.y: parameters.R("alteroption","ADD COLUMN");break;
case AlterTableActionKind.u: parameters.R("alteroption","ALTER COLUMN");break;
case AlterTableActionKind.B: parameters.R("alteroption","DROP COLUMN");break;
}
// For DROP COLUMN the column's mirorel data type is not resolved, so a null entry is sent and its
// failure cannot occur there.
SpecifyColumns(parameters,alteration.K(),alteration.S()==AlterTableActionKind.B);
bool supported=false;
string[] operations=ProcessOptions.A.i(OptionKey.RR,new string[]{"FULL"}) as string[];
for(int index=0;index<operations.Length;index++){
string operation=SE.V<string>(operations[index],926,942);
if(StringTools.Fb("ALTER",operation)||StringTools.Fb("FULL",operation)){supported=true;break;}
}
if(!supported){
IScriptItem info=base.f(scriptName,true).Get(0);
string methods=info.YY("info:methods");
if(!(methods!=null&&FRH.f<string,string>(Http2ConnectionState.T<string>(methods,689,'ʖ'),"merge",200,'\u0097'))){
throw ProviderMessages.T("ExecuteException","The query cannot be executed: [ALTER TABLE] is not supported.",new object[0]);
}
object tableName=alterTable.nk();
object existing=j.P(((StatementTable)tableName).y(),((StatementTable)tableName).v(),((StatementTable)tableName).f());
if(!(((nBT)existing).y()>0)){
if(!alterTable.T()){
throw ProviderMessages.T("ExecuteException","The table [{0}] does not exist.",new object[]{alterTable.E()});
}
result=new nTM();
}
}
if(result==null){
this.C(new ESa((EFX)query,1),null,0,scriptName,parameters,2,nTF.c);
result=new nBB(0);
}
}
return (nHj)result;
}// SendTableAlter

/// <summary>
/// Writes nine parallel lists, one entry per column in declaration order, so the same index in
/// every list refers to the same column. A null columns argument adds no entries at all.
/// </summary>
private static void SpecifyColumns(nk parameters,CloneableList<ColumnDeclaration> columns,bool isDropColumn){
if(columns!=null){
ng<string> columnNames=new ng<string>();
ng<string> dataTypes=new ng<string>();
ng<string> mirorelDataTypes=new ng<string>();
ng<string> isKeys=new ng<string>();
ng<string> columnSizes=new ng<string>();
ng<string> scales=new ng<string>();
ng<string> isNullables=new ng<string>();
ng<string> columnDefaults=new ng<string>();
ng<string> autoIncrements=new ng<string>();
CloneableListEnumerator<ColumnDeclaration> enumerator=columns.g();
try{
while(enumerator.MoveNext()){
ColumnDeclaration column=enumerator.i;
columnNames.Add(column.R);
dataTypes.Add(column.p);
object mirorelDataType=null;
if(!isDropColumn){
// An exception from w() is rethrown as ua with an empty first argument, which stops the whole
// statement before the script runs.
try{mirorelDataType=column.w();}
catch(Exception ex){throw new ua("",vk.L(ex));}
}
mirorelDataTypes.Add(mirorelDataType as string);
// Boolean flags are stored as the strings "true" or "false", while sizes, scales, defaults and
// autoincrement values are passed through unchanged.
isKeys.Add(column.H?"true":"false");
columnSizes.Add(column.v);
scales.Add(column.n);
isNullables.Add(column.K?"true":"false");
columnDefaults.Add(column.Y);
autoIncrements.Add(column.d);
}
}finally{
if(enumerator!=null){((IDisposable)enumerator).Dispose();}
}
parameters.R("columnname",columnNames);
parameters.R("datatype",dataTypes);
parameters.R("rsbdatatype",mirorelDataTypes);
parameters.R("iskey",isKeys);
parameters.R("columnsize",columnSizes);
parameters.R("scale",scales);
parameters.R("isnullable",isNullables);
parameters.R("columndefault",columnDefaults);
parameters.R("autoincrement",autoIncrements);
}
}// SpecifyColumn

/// <summary>
/// Copies every field of the row whose xV(key, 0) value is non-null, so null-valued fields are
/// missing from the result rather than stored as null.
/// </summary>
private static nk GetSpecificValues(IScriptItem row){
nk values=new nk();
string[] keys=row.YY() as string[];
for(int index=0;index<keys.Length;index++){
string key=keys[index];
if(row.xV(key,0)!=null){values.R(key,row.xV(key,0));}
}
return values;
}// GetSpecificValues

/// <summary>
/// A null methods string, or one matching "" through FRC.F, gives nYR.K. A single method must be
/// GET under Ek.p, or the call throws.
/// </summary>
private static nYR CheckSchemaType(string methods){
p methodList=new p();
nYR schemaType;
if(methods==null||FRC.F<string,string>(methods,"",862,871)){
schemaType=nYR.K;
}else if(!FRH.f<string,string>(methods,",",74,'\u0015')){
if(Ek.p(methods,"GET")){schemaType=nYR.K;}
else{throw ProviderMessages.T("ConnectionException","Invalid method {0} found in the script.",new object[]{methods});}
}else{
// For a comma list, the method throws unless GET is among the entries. GET alone gives nYR.K and
// anything longer gives nYR.l; for example, "GET, POST" has two entries and gives nYR.l.
string[] parts=StringTools.lZ(methods,true,", ") as string[];
for(int index=0;index<parts.Length;index++){
ListAddProxy.R<object,ArrayList>(methodList,ResultColumn.F<string>(parts[index],94,'c'),872,779);
}
if(RXu.K<ArrayList,object>(methodList,"GET",'\'',17)){
if(methodList.R()<=1){schemaType=nYR.K;}
else{schemaType=nYR.l;}
}else{
throw ProviderMessages.T("ConnectionException","Invalid method {0} found in the script.",new object[]{methods});
}
}
return schemaType;
}// CheckSchemaType

/// <summary>
/// A null name gives null and a name with no dot gives "". Otherwise the result is what Ek.M
/// returns from the dot position onward.
/// </summary>
private static string GetTableNameByFieldName(string fieldName){
string tableName;
if(fieldName==null){
tableName=null;
}else{
int dotIndex=CharIndexOfProxy.o<string>(fieldName,'.',129,180);
if(dotIndex==-1){tableName="";}
else{tableName=Ek.M(fieldName,dotIndex,aR.h<string>(fieldName,'ʹ','˜'));}
}
return tableName;
}// GetTableNameByFieldName

private static string ToTableCase(string fieldName){
string tableName=GetTableNameByFieldName(fieldName);
// Null passes through unchanged, and every other value, including "", goes through
// Http2ConnectionState.T.
return tableName!=null?Http2ConnectionState.T<string>(tableName,351,'Ÿ'):tableName;
}// ToTableCase

/// <summary>Create the table schema file for a table by running the CreateSchema script.</summary>
/// <param name="table">TableName </param>
private void GetSchemaFile(string catalog,string schema,string table){
string scriptName="CreateSchema";
string fileName=TwoPartConcatProxy.B<string,string>(table,".rsd",'Ġ',304);
try{
// If nwZ.P reports nYE.j, no file is written. An exception from this check is swallowed, and
// generation goes ahead anyway.
nYE state=nwZ.P(j.mR(),this.a(),table);
if(state==nYE.j){return;}
}catch(Exception){
}
nk parameters=new nk();
string fileNameKey="FileName";
parameters.R("TableName",table);
// FileName holds the .rsd path built from the table name and joined under j.mR().
parameters.R(fileNameKey,StringTools.T(j.mR(),fileName));
if(ProcessOptions.A.i(OptionKey.QR)){// SupportedSchema
// When the schema or catalog argument is empty, it is filled from the connection property of the
// same name. The value is sent only when its QR or QF option is enabled.
if(StringTools.jd(schema)){schema=j.GetConnectionProperty("schema");}
parameters.R("SchemaName",schema);
}
if(ProcessOptions.A.i(OptionKey.QF)){// SupportedCatalog
if(StringTools.jd(catalog)){catalog=j.GetConnectionProperty("catalog");}
parameters.R("CatalogName",catalog);
}
try{
try{
// oj() runs inside the try so that ob() in the finally block always pairs with it. Script failures
// are only passed to j.et, so one table's failure does not stop the callers.
nTv.dfp.oj();
this.C(null,null,0,TwoPartConcatProxy.B<string,string>(scriptName,".mirorel",'ͻ',875),parameters,1,nTF.c);
}catch(Exception ex){
j.et(StringTools.FK(ex),0);
}
}finally{
nTv.dfp.ob();
}
}// GetSchemaFile

/// <summary>Creates the schema files for all tables and views.</summary>
/// <param name="schema">SchemaName.</param>
private void GetSchemaFiles(string catalog,string schema){
// Starting both lists as empty arrays means a failed GetTables or GetViews, which is only passed
// to j.et, leaves nothing to iterate instead of stopping Connect.
TableDescription[] tables=new TableDescription[0];
TableDescription[] views=new TableDescription[0];
try{tables=j.GetTables(catalog,schema,null);}
catch(Exception ex){j.et(StringTools.FK(ex),0);}
try{views=j.GetViews(catalog,schema,null);}
catch(Exception ex){j.et(StringTools.FK(ex),0);}
for(int index=0;index<tables.Length;index++){
TableDescription tableInfo=tables[index];
// Only entries whose type from N() matches TABLE or VIEW under Fg get a file, and each file is
// generated separately through GetSchemaFile.
if(StringTools.Fg("TABLE",tableInfo.N())){GetSchemaFile(tableInfo.w(),tableInfo.Q(),tableInfo.C());}
}
for(int index=0;index<views.Length;index++){
TableDescription viewInfo=views[index];
if(StringTools.Fg("VIEW",viewInfo.N())){GetSchemaFile(viewInfo.w(),viewInfo.Q(),viewInfo.C());}
}
}// GetSchemaFiles
}// ArterySpecialized
}
