/*
 * Answers metadata and query requests for a connection from schema script files (.rsd and
 * .mirorel) in a directory and from embedded schemas, and otherwise forwards the request to this.Y
 * when it is set. ListSchemaFiles reads each file's header attributes, and GetSchemaItems filters
 * those items, plus the embedded ones, by the method type that ParseMethodType derives from each
 * script. GetTablesOrViews and GetProcedures cross the items with the catalog and schema pairs
 * from GetCatalogsAndSchemas, then append this.Y's results. For tables and views, entries already
 * known by their GetTableKey are not added again. ExecuteQuery either runs a matching schema
 * script through base.o or passes the query on to this.Y.
 */
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
namespace kwo170n { 
/// <summary>
/// Each connection-level override checks this.Y for null first; with no this.Y, most return a fixed
/// default, an empty array or null, and only GetCatalogs and GetSchemas throw.
/// </summary>
internal class nQu : nTv {
public nQu(nvp da) : base(da) {
}

public override bool  GetAutoCommit() {
if (this.Y != null) {
return this.Y.GetAutoCommit();
}
else {
// With no this.Y there is nothing to ask, so callers always see auto-commit as on.
return true; // default in ADO.NET.
}
}


/// <summary>
/// The transaction and isolation setters are silently ignored when this.Y is null, so a caller gets
/// no error and no effect.
/// </summary>
public override void  SetAutoCommit(bool autoCommit) {
if (this.Y != null) {
this.Y.SetAutoCommit(autoCommit);
}
}


public override void  BeginTransaction() {
if (this.Y != null) {
this.Y.BeginTransaction();
}
}


public override void  CommitTransaction() {
if (this.Y != null) {
this.Y.CommitTransaction();
}
}


public override void  RollbackTransaction() {
if (this.Y != null) {
this.Y.RollbackTransaction();
}
}


public override int  GetIsolationLevel() {
if (this.Y != null) {
return this.Y.GetIsolationLevel();
}
// -1 marks "unknown" when there is no this.Y to report a real isolation level.
return -1;
}


public override void  SetIsolationLevel(int isolationLevel) {
if (this.Y != null) {
this.Y.SetIsolationLevel(isolationLevel);
}
}


/// <summary>
/// Reset is deliberately empty here; no state of this class needs clearing.
/// </summary>
public override void  Reset() {
}

/// <summary>
/// Unlike most methods here, a missing this.Y is an error rather than an empty result: a
/// ConnectionException naming "Catalog" is thrown.
/// </summary>
public override string[] GetCatalogs() {
string[] catalogs;
if (this.Y != null) {
catalogs = this.Y.GetCatalogs();
}
else {
throw ProviderMessages.T("ConnectionException", "Invalid object name '{0}'.", new object[] { "Catalog" });
}
return catalogs;
}

public override SchemaDescription[]  GetSchemas(string catalog) {
SchemaDescription[] schemas;
if (this.Y != null) {
schemas = this.Y.GetSchemas(catalog);
}
else {
throw ProviderMessages.T("ConnectionException", "Invalid object name '{0}'.", new object[] { "Schema" });
}
return schemas;
}

/// <summary>
/// Tables and views share one code path; nYR.l selects the "TABLE" items and nYR.K the "VIEW" items
/// in GetTablesOrViews and ParseMethodType.
/// </summary>
public override TableDescription[] GetTables(string catalog,string schema,string tablename) {
TableDescription[] result = this.GetTablesOrViews(catalog,schema,tablename,nYR.l);
return result;
}

public override TableDescription[] GetViews(string catalog,string schema,string viewname) {
TableDescription[] result = this.GetTablesOrViews(catalog,schema,viewname,nYR.K);
return result;
}

/// <summary>
/// Columns come from the schema script when nwZ.P reports nYE.j for this table; otherwise this.Y is
/// asked, and with neither an empty array is returned.
/// </summary>
public override ColumnDescription[]  GetColumns(string catalog,string schema,string tableName) {
object obj = j.GetConnectionProperty("GenerateSchemaFiles");
bool flag = j.m("_ignore_generateschemafiles", false);
// A GenerateSchemaFiles value that StringTools.jd flags, or the _ignore_generateschemafiles flag,
// is treated exactly like "Never".
if (StringTools.jd((string) obj) || flag) {
obj = "Never";
}
bool useCachedSchema = false;
if (!StringTools.Fg("Never", (string) obj)) {
useCachedSchema = true;
}
if (useCachedSchema) {
// nTv.dfp.oG() must be paired with nTv.dfp.od(); the finally block below makes the pair hold even
// when this.f or BuildColumns throws.
nTv.dfp.oG();
}
nYE methodstatus = nwZ.P(j.mR(), this.a(), tableName);
try {
if (methodstatus == nYE.j) {
ng<IScriptItem> cache_schemas = this.f(tableName, true);
ColumnDescription[] columns = this.BuildColumns(tableName, cache_schemas);
return columns;
}
}
finally {
if (useCachedSchema) {
nTv.dfp.od();
}
}
// Reached when the status was not nYE.j; the finally block has already run by this point.
if (this.Y != null) {
ColumnDescription[] columns2 = this.Y.GetColumns(catalog,schema,tableName);
return columns2;
}
return new ColumnDescription[0];

}

public override ESv[] GetIndexes(string catalog,string schema,string tableName) {
if (this.Y != null) {
ESv[] indexes = this.Y.GetIndexes(catalog,schema,tableName);
return indexes;
}
else {
return new ESv[0];
}
}

/// <summary>
/// Procedures are built from the script items of type nYR.f, once for each catalog and schema pair,
/// then this.Y's procedures are appended without any de-duplication.
/// </summary>
public override ProcedureDescription[] GetProcedures(string catalog ,string schema ,string procName) {
ng<ProcedureDescription> procs = new ng<ProcedureDescription>();
ng<IScriptItem> cache_schemas = this.GetSchemaItems(nYR.f, null);
SchemaDescription[] catalogsandschemas = this.GetCatalogsAndSchemas(catalog,schema);
foreach (SchemaDescription cs in catalogsandschemas) {
string tcat = cs.m();
string tschm = cs.r();
using (nS<IScriptItem> items = cache_schemas.x()) {
while (items.MoveNext()) {
IScriptItem item = items.i;
string btcat = item.YY("BaseCatalogName");
// An item with no BaseCatalogName or BaseSchemaName inherits the catalog or schema of the pair
// being walked, so one item can be reported under several pairs.
if (StringTools.jd(btcat)) {
btcat = tcat;
}
string btschm = item.YY("BaseSchemaName");
if (StringTools.jd(btschm)) {
btschm = tschm;
}
string tableName = item.YY("TableName");
string desc = item.YY("Description");
nk properties = new nk();
properties.R("Properties", item.YY("Properties"));
// A null filter argument, or a null base name, counts as a match; only when both sides are set is
// Ek.p used to compare them.
bool r = catalog == null || btcat == null || Ek.p(catalog, btcat);
bool s = schema == null || btschm == null || Ek.p(schema, btschm);
if (r && s) {
procs.Add(new ProcedureDescription(btcat, btschm, tableName, "PROCEDURE", desc, properties));
}
}
}
}

if (this.Y != null) {
object procs2 = this.Y.GetProcedures(catalog,schema,procName);
// Only a ProcedureDescription[] result is merged; any other object returned by this.Y is ignored.
if (procs2 is ProcedureDescription[]) {
 ProcedureDescription[] procs3 = (ProcedureDescription[]) procs2;
foreach (ProcedureDescription proc3 in procs3) {
procs.Add(proc3);
}
}
}
 return (ProcedureDescription[]) procs.p(typeof(ProcedureDescription));

}

/// <summary>
/// Parameters come from the procedure's script items; if that yields none, this.Y is asked, and
/// with no this.Y an empty array is returned.
/// </summary>
public override ProcedureParameterDescription[] GetProcedureParameters(string catalog,string schema,string procName) {
ng<IScriptItem> cache_schemas = this.GetSchemaItems(nYR.f, null);
// Collects the transformed TableName of every procedure script so that procName can be tested
// against the same form below.
ng<string> tableNames = new ng<string>();
using (nS<IScriptItem> items = cache_schemas.x()) {
while (items.MoveNext()) {
IScriptItem item = items.i;
string proc = item.YY("TableName");
if (!StringTools.jd(proc)) {
tableNames.Add(ResultColumn.F<string>(proc, 479, 'Ǣ'));
}
}
}
ng<IScriptItem> schemaInfos;
// A known procedure script is read through this.f(procName, false), any other name through this.a;
// any exception here leaves an empty item list, which falls through to this.Y.
try {
if (tableNames.Contains(ResultColumn.F<string>(procName, 622, 'ɓ'))) {
schemaInfos = this.f(procName, false);
}
else {
schemaInfos = (ng<IScriptItem>) this.a(procName);
}
}
catch (Exception) {
schemaInfos = new ng<IScriptItem>();
}
ng<ProcedureParameterDescription> cparams = new ng<ProcedureParameterDescription>();
string currentTable = procName;
int ordinal = 0;
using (nS<IScriptItem> items2 = schemaInfos.x()) {
while (items2.MoveNext()) {
IScriptItem item2 = items2.i;
string infotype = item2.YY("info:type");
// A "summary" item carries no parameter; its info:title becomes the procedure name for the
// parameters that follow it.
if (infotype != null && Ek.p(infotype, "summary")) {
currentTable = item2.YY("info:title");
}
else {
string name = item2.YY("info:name");
string dtype = item2.YY("info:datatype");
string desc = item2.YY("info:description");
// Items whose name passes the "*" test are skipped; names passing the "#" test lose their final
// character.
if (StringEqualsProxy.Q<string, string>(name, "*", 0, 58)) {
continue;
}
else if (FRC.F<string, string>(name, "#", 730, 736)) {
name = Ek.M(name, 0, aR.h<string>(name, 'ā', 'Ť') - 1);
}
string colSize = item2.YY("info:columnsize");
// A column size that is null or has no length defaults to "2000".
if (colSize == null || aR.h<string>(colSize, '\u0093', 'ö') <= 0) {
colSize = "2000";
}
// Only a type that becomes "input" after the transform is IN; every other type, a null info:type
// included, becomes OUT.
string direction = infotype == null ? null : ResultColumn.F<string>(infotype, 194, 'ÿ');
if (Ek.p(direction, "input")) {
direction = "IN";
}
else {
direction = "OUT";
}
nk itemheaders3 = new nk();
string[] others = item2.Yt("other:*");
foreach (string element in others) {
itemheaders3.R(element,item2.YY(element));
}
// The caller's catalog and schema are replaced by the connection's own names when they are empty
// or when option QF or QR is off.
if (StringTools.jd(catalog) || !ProcessOptions.A.f(OptionKey.QF, false)) {
catalog = j.GetCatalogName();
}
if (StringTools.jd(schema) || !ProcessOptions.A.f(OptionKey.QR, false)) {
schema = j.GetSchemaName();
}
// ordinal counts only the parameters actually added, so the first one is 0 and skipped "*" items
// leave no gaps.
cparams.Add(nwZ.x(catalog, schema, currentTable, name, direction, dtype, colSize, null, desc, ordinal++, itemheaders3));
}
}
}
if (cparams.h() > 0) {
return (ProcedureParameterDescription[]) cparams.p(typeof(ProcedureParameterDescription));
}
else {
if (this.Y != null) {
 return this.Y.GetProcedureParameters(catalog,schema,procName);
}
return new ProcedureParameterDescription[]{};
}
}

/// <summary>
/// Runs a query either through a schema script found for the resolved name or through this.Y; it
/// returns null when neither applies.
/// </summary>
public override IResultCursor ExecuteQuery(ESa query,StatementParameterList connectionProperties,int methodtype) {
EFX sc = query.y() as EFX;
// Runs before anything else, so an update aimed at a view throws before any script or this.Y is
// touched.
this.CheckUpdatableView(sc);
// Unless ColumnFlagBits.K accepts methodtype, nLj.D is applied to the statement using the Rx date
// format option, with its default pattern used when the option is unset.
if (!ColumnFlagBits.K(methodtype)) {
nLj.D(sc, connectionProperties, ProcessOptions.A.L(OptionKey.Rx, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
}
int rst = query.P();
string name = nTv.E(sc,rst);
if (Egp.y(name)){
name = nwZ.w(name);
}

// A single-table statement (rst == 1 and !sc.u()) looks for name.rsd; every other case looks for
// name.mirorel.
bool type1 = (rst == 1 && !sc.u());
string schemaFullpath = RvB.J<string, string, string>(name, ".", type1 ? "rsd" : "mirorel", '͛', 877);
string fullpath = StringTools.T(j.mR(), schemaFullpath);
bool standardschema = StringTools.Kj(fullpath);
// A script is used when StringTools.Kj accepts the path in the directory from j.mR(), or when the
// session's B accepts the file name.
bool useCachedSchema = standardschema || this.a().B(schemaFullpath);
if (useCachedSchema) {
bool runScript = true;
// A .rsd file on disk that declares no mirorel:methods is not run as a script. Its set:* attributes
// are handed to the query as add-ons instead, with "set:a:b" stored under "b".
if(type1 && standardschema) {
// Any exception while reading the headers is swallowed; runScript keeps its last value, which is
// true unless the header item was already read.
try {
IScriptItem sysschemah = this.ReadScriptHeaders(fullpath);
if (sysschemah != null) {
runScript = !StringTools.jd(sysschemah.YY("mirorel:methods"));
}
if (!runScript) {
nn<string, object> addons = new nn<string, object>();
string[] attrs = sysschemah.Yt("set:*");
foreach (string key in attrs) {
string skey = key;
int pos = MelmeTro.OdataOps.DeleteTable.t<string, string>(key, ":", 259, 329);
if (pos != -1) {
skey = Ek.n(key, pos + 1);
}
object values;
// An attribute with several values is passed on as a string array, and one with a single value as
// a plain string.
int count = sysschemah.Yk(key);
if (count > 1) {
string[] valueArray = new string[count];
for (int i = 0; i < count; i++) {
valueArray[i] = sysschemah.xV(key,i);
}
values = valueArray;
}
else {
values = sysschemah.YY(key);
}
addons.t(skey,values);
}
// query.y(addons) receives the attributes, and control then falls through to this.Y, since the
// script itself is not run.
query.y(addons);
}
}
catch (Exception) {
}
}
// The njY built from j supplies the headers that base.o needs together with the script path to run
// it.
if (runScript) {
njY sys = new njY(j);
nk sysHeaders = (nk) sys.K(sc,rst,connectionProperties);
IResultCursor schema = base.o(query,connectionProperties,methodtype,fullpath,sysHeaders) as IResultCursor;
return schema;
}
}
if (this.Y != null) {
IResultCursor ret = this.Y.ExecuteQuery(query,connectionProperties,methodtype);
return ret;
}
// Without a script and without this.Y there is no result, and null is returned rather than an
// exception.
return null;
}

public override void  TestConnection() {
if (this.Y != null) {
this.Y.TestConnection();
}
}


public override void  Connect() {
if (this.Y != null) {
this.Y.Connect();
}
}


public override void  Disconnect() {
if (this.Y != null) {
this.Y.Disconnect();
}
}



/// <summary>
/// Throws "Views cannot be updated." when the statement has any of Z, Fw, FF or O set and the
/// table's .rsd script lists methods that pass the "get" test.
/// </summary>
private void CheckUpdatableView(EFX part) {
if (part.Z() != null || part.Fw() != null || part.FF() != null || part.O() != null) {
string methods = "";
// Any failure finding or reading the script leaves methods as the empty string, so the check
// passes and nothing is thrown.
try {
string tableName = part.Q().E();
string schemaFile = TwoPartConcatProxy.B<string, string>(tableName, ".rsd", 'o', 127);
string schemaPath = StringTools.T(j.mR(), schemaFile);
if (StringTools.Kj(schemaPath) || this.a().B(schemaFile)) {
IScriptItem info = this.f(schemaFile, true).Get(0);
methods = info.YY("info:methods");
}
}
catch (Exception) {
}
if (methods != null && aR.h<string>(methods, '˚', 'ʿ') > 0 && StringEqualsProxy.Q<string, string>("get", Http2ConnectionState.T<string>(methods, 740, '˃'), 1017, 963)) {
throw ProviderMessages.T("ExecutionException", "Views cannot be updated.", new object[0]);
}
}
}

/// <summary>
/// Turns the script items of one table into ColumnDescription objects, keeping the item order.
/// </summary>
private ColumnDescription[] BuildColumns(string tableNameArg, ng<IScriptItem> cache_schemas) {
ng<ColumnDescription> returnCols = new ng<ColumnDescription>();
int pos = 0;
bool Normalizeschema = j.m("Normalizeschema", false);
for(int i=0;i<cache_schemas.h();i++) {
string islist = "false";
IScriptItem itemheaders = cache_schemas.Get(i);
bool col_isPsuedo = false;
string infotype = ResultColumn.F<string>(itemheaders.YY("info:type"), 774, '̻');
// SUMMARY items are skipped, OUTPUT and DATA become normal columns, INPUT becomes a pseudo-column
// flagged IsPseudoColumn, and any other type is skipped.
if (StringEqualsProxy.Q<string, string>(infotype, "SUMMARY", 351, 357)) {
continue;
}
if (!(StringEqualsProxy.Q<string, string>(infotype, "OUTPUT", 410, 416) || StringEqualsProxy.Q<string, string>(infotype, "DATA", 411, 417))) {
if (!StringEqualsProxy.Q<string, string>(infotype, "INPUT", 372, 334)) {
continue;
}
col_isPsuedo = true;
}
string columnName = itemheaders.YY("info:name");
// The "rows@next" entry is not a column and is dropped.
if (Ek.p(columnName, "rows@next")) {
continue;
}
else if (FRC.F<string, string>(columnName, "#", 165, 159)) {
columnName = Ek.M(columnName, 0, aR.h<string>(columnName, 'Ƭ', 'ǉ') - 1);
islist = "true";
}
string datatype = itemheaders.YY("info:datatype");
// A missing or empty datatype defaults to "string" before this.L maps it.
if (datatype == null || StringEqualsProxy.Q<string, string>(datatype, "", 539, 545)) {
datatype = "string";
}
datatype = this.L(datatype);
bool isKey = StringTools.FV(itemheaders.YY("info:iskey"),false);
bool isReadonly = StringTools.FV(itemheaders.YY("info:isreadonly"),false);
string isNullable = itemheaders.YY("info:isnullable");
string description = itemheaders.YY("info:description");
// A missing or empty description falls back to the column name.
if (description == null || aR.h<string>(description, 'Ϳ', '̚') <= 0) {
description = columnName;
}
string properties = itemheaders.YY("info:properties");
string colSize = itemheaders.YY("info:columnsize");
colSize = this.w(colSize, datatype);
string scale = itemheaders.YY("info:scale");
scale = nTv.f(colSize, scale, datatype);

// With Normalizeschema on, an item is kept only when info:normalized is empty by StringTools.jd or
// passes StringTools.FV with default true.
if (Normalizeschema) {
string normalized = itemheaders.YY("info:normalized");
if (!(StringTools.jd(normalized) || StringTools.FV(normalized,true))) {
continue;
}
}
if (j.mH()) {
columnName = ResultColumn.F<string>(columnName, 811, '̖');
}
nk headers = new nk();
headers.R("islist",islist);
headers.R("info:type",infotype);
if (col_isPsuedo) {
headers.R("IsPseudoColumn","true");
}
string csource = itemheaders.YY("info:other");
if (csource != null) {
headers.R("other",csource);
}
string aliasrt = itemheaders.YY("info:alias");
if (aliasrt != null) {
headers.R("alias",aliasrt);
}
string required = itemheaders.YY("info:required");
if (required != null) {
headers.R("required",required);
}
// Every info:* attribute is copied into the headers; several values are joined with "," into one
// string, so values a and b give "a,b".
string[] infoarr = itemheaders.Yt("info:*");
foreach (string info in infoarr) {
string infovalue;
int cnt = itemheaders.Yk(info);
if (cnt > 1) {
EF possvalues = new EF();
for (int i1=0; i1<cnt;i1++) {
if (possvalues.x > 0) {
possvalues.l(",");
}
possvalues.l(itemheaders.xV(info,i1));
}
infovalue = nXk.Y<object>(possvalues, 776, 'ͅ');
}
else {
infovalue = itemheaders.YY(info);
}
headers.R(info,infovalue);
}
string[] otherarr = itemheaders.Yt("other:*");
foreach (string other2 in otherarr) {
headers.R(other2,itemheaders.YY(other2));
}

string referencesrt = itemheaders.YY("info:references");
// pos rises only for kept columns, so ordinals run 0, 1, 2 with no gaps for skipped items.
ColumnDescription column = nwZ.x(j.GetCatalogName(),j.GetSchemaName(),tableNameArg,columnName,colSize,pos++,datatype,isKey,isReadonly,isNullable,description, properties,scale,false,null,false,false,referencesrt, headers);
returnCols.Add(column);
}
return (ColumnDescription[]) returnCols.p(typeof(ColumnDescription));
}

/// <summary>
/// Picks the schema path for a table; usesyscached acts as an out flag and must have at least one
/// element.
/// </summary>
private string ResolveSchemaPath(string tableName,bool matcheffective,bool[] usesyscached) {
string schemaFullpath = TwoPartConcatProxy.B<string, string>(tableName, ".rsd", '\u0379', 873);
string fullpath = StringTools.T(j.mR(), schemaFullpath);
bool useCachedSchema = StringTools.Kj(fullpath) || this.a().B(schemaFullpath);
string schemafullpath;
if (!useCachedSchema && matcheffective && nwZ.u(j.mR(),this.a())) {
usesyscached[0] = true;
schemafullpath = StringTools.T(j.mR(),"sys_data.rsd");
}
else {
usesyscached[0] = false;
schemafullpath = this.K(tableName,matcheffective);
}
return schemafullpath;
}


/// <summary>
/// nkB needs a() called before its contents are read, so every reader is opened through here.
/// </summary>
private nkB OpenReader(string f) {
nkQ rsbreader = new nkB(f);
((nkB)rsbreader).a();
nkB reader = (nkB) rsbreader;
return reader;
}

/// <summary>
/// Builds one header item from a script: the header fields go under mirorel:*, the extra attributes
/// under other:&lt;key&gt;, and each nEZ entry inside an nEC block under set:&lt;attr&gt;.
/// </summary>
private IScriptItem ReadScriptHeaders(string f) {
IScriptItem result = nBk.y();
nkB reader = this.OpenReader(f);
Object rsbheaders = reader.csn.P();
// A header that is not an nnS leaves the mirorel:* and other:* keys unset; ExecuteQuery then
// treats the script as having no methods.
if(rsbheaders is nnS) {
result.xz("mirorel:methods", ((nnS) rsbheaders).allowedMethods);
result.xz("mirorel:properties", ((nnS) rsbheaders).ctg);
result.xz("mirorel:description", ((nnS) rsbheaders).I);
if (((nnS) rsbheaders).OtherAttributes != null && ((nnS) rsbheaders).OtherAttributes.x() > 0) {
a othr = (a) ((nnS) rsbheaders).OtherAttributes.k();
while (othr.l()) {
string key = (string) othr.A();
result.xz(TwoPartConcatProxy.B<string, string>("other:", key, 'ɛ', 587), (string) ((nnS) rsbheaders).OtherAttributes.K(key));
}
}
}
if(reader.u != null) {
for(int i = 0; i < reader.u.z(); i++) {
ST beh = reader.u.Fj(i);
if(beh is vj && ((vj)beh).t is nEC) {
vj behavior = (vj) beh;
for(int k = 0; k < behavior.z(); k++) {
vj meth = behavior.Fj(k) as vj;
if (meth != null && meth.t is nEZ) {
string attr_key = null;
string attr_value = null;
foreach (object attr in meth.B) {
if (attr is vH) {
vH attribute = (vH) attr;
if (StringTools.Fb("attr", attribute.K())) {
attr_key = attribute.C();
}
else if (StringTools.Fb("value", attribute.K())) {
attr_value = attribute.C();
}
}
}
// An entry is recorded only when its attr name is non-empty and its value is not null; a later
// entry with the same attr goes to the same set: key.
if (!StringTools.jd(attr_key) && attr_value != null) {
result.xz(TwoPartConcatProxy.B<string, string>("set:", attr_key, 'ğ', 271), attr_value);
}
}
}
}
}
}
return result;
}
 /// <summary>
 /// Lists the script files in the data directory and reads the header attributes of each one.
 /// </summary>
 private ng<IScriptItem> ListSchemaFiles() {
object datapath = j.mF();
object currentPath = "";
// The directory comes from j.mR() when j.mF() is set, and from j.mV() otherwise.
if (!StringTools.jd((string) datapath)) {
currentPath = StringTools.Kv(j.mR());
}
else {
currentPath = StringTools.Kv(j.mV());
}
ng<IScriptItem> csns = new ng<IScriptItem>();
if (currentPath is string && !StringEqualsProxy.Q<string, string>((string) currentPath, "", 420, 414)) {
DirectoryInfo dirinfo = new DirectoryInfo((string)currentPath);
FileInfo[] fileList = Edd.G<DirectoryInfo, string>(dirinfo, "*.*", 225, 240);
foreach (FileInfo file in fileList) {
string filename = Http2ConnectionState.T<string>(FgO.x<FileSystemInfo>(file, 508, 'Ƕ'), 402, 'Ƶ');
// Only .mirorel and .rsd files are listed, and names beginning with sys_ are left out.
if ((FRC.F<string, string>(filename, ".mirorel", 791, 813) || FRC.F<string, string>(filename, ".rsd", 802, 792)) && !Fwa.K<string, string>(filename, "sys_", 'ǘ', 411)) {
IScriptItem csn = nBk.y();
csn.xz("mirorel:fullpath", Ekp.K<FileSystemInfo>(file, 839, 864));
csn.xz("mirorel:filename", FgO.x<FileSystemInfo>(file, 473, 'Ǔ'));
csns.Add(csn);
}
}
// Each listed file is opened here; a file that cannot be read throws, and the exception reaches
// the caller.
using (nS<IScriptItem> items = csns.x()) {
while (items.MoveNext()) {
IScriptItem item = items.i;
string fullpath = item.YY("mirorel:fullpath");
nkB reader = this.OpenReader(fullpath);
Object rsbheaders = reader.csn.P();
if(rsbheaders is nnS) {
item.xz("mirorel:methods", ((nnS) rsbheaders).allowedMethods);
item.xz("mirorel:properties", ((nnS) rsbheaders).ctg);
item.xz("mirorel:description", ((nnS) rsbheaders).I);
if (((nnS) rsbheaders).OtherAttributes != null && ((nnS) rsbheaders).OtherAttributes.x() > 0) {
a othr = (a) ((nnS) rsbheaders).OtherAttributes.k();
while (othr.l()) {
string key = (string) othr.A();
item.xz(TwoPartConcatProxy.B<string, string>("other:", key, 'Ȧ', 566), (string) ((nnS) rsbheaders).OtherAttributes.K(key));
}
}
}
}
}
}
 return csns;
}
private string NormalizeName(string s) {
return Http2ConnectionState.T<string>(s, 529, 'Ⱥ');
}

/// <summary>
/// Builds the table or view list from matching scripts for every catalog and schema pair, then adds
/// this.Y's entries whose keys are still unused.
/// </summary>
private TableDescription[] GetTablesOrViews(string catalog,string schema,string tablename,nYR methodtype) {
ng<TableDescription> tables = new ng<TableDescription>();
SchemaDescription[] catalogsandschemas = this.GetCatalogsAndSchemas(catalog,schema);

nn<string, TableDescription> sresult = new nn<string, TableDescription>();
// For tables only, view script keys are recorded but not returned, so a table from this.Y that
// shares a key with a script view is hidden.
if (methodtype == nYR.l) {
ng<IScriptItem> table_cache_schemas = this.GetSchemaItems(nYR.K, null);
foreach (SchemaDescription cs in catalogsandschemas) {
string tcat = cs.m();
string tschm = cs.r();
using (nS<IScriptItem> items = table_cache_schemas.x()) {
while (items.MoveNext()) {
IScriptItem item = items.i;
string btcat = item.YY("BaseCatalogName");
if (StringTools.jd(btcat)) {
btcat = tcat;
}
string btschm = item.YY("BaseSchemaName");
if (StringTools.jd(btschm)) {
btschm = tschm;
}
string tableName = item.YY("TableName");
TableDescription content = new TableDescription(btcat,btschm,tableName,null,null,null,false,null);
sresult.t(nQu.GetTableKey(content), content);
}
}
}
}
ng<IScriptItem> cache_schemas = this.GetSchemaItems(methodtype, null);
foreach (SchemaDescription cs in catalogsandschemas) {
string tcat = cs.m();
string tschm = cs.r();
using (nS<IScriptItem> items = cache_schemas.x()) {
while (items.MoveNext()) {
IScriptItem item = items.i;
string btcat = item.YY("BaseCatalogName");
if (StringTools.jd(btcat)) {
btcat = tcat;
}
string btschm = item.YY("BaseSchemaName");
if (StringTools.jd(btschm)) {
btschm = tschm;
}
string tableName = item.YY("TableName");
string ecat = item.YY("Properties");
string desc = item.YY("Description");
string[] remarr = item.Yt("other:*");
nk remheaders = new nk();
foreach (string element in remarr) {
remheaders.R(element,item.YY(element));
}
bool hidden = StringTools.FV(item.YY("IsHidden"),false);
// A null filter or a null base name counts as a match, as in GetProcedures.
bool r = catalog == null || btcat == null || Ek.p(catalog, btcat);
bool s = schema == null || btschm == null || Ek.p(schema, btschm);
if (r && s) {
string schemaName = (methodtype == nYR.l) ?  "TABLE" : "VIEW";
TableDescription content = new TableDescription(btcat,btschm,tableName,schemaName,ecat,desc,hidden,remheaders);
tables.Add(content);
sresult.t(nQu.GetTableKey(content), content);
}
}
}
}
if (this.Y != null) {
TableDescription[] tables2;
if (methodtype == nYR.K) {
tables2 = this.Y.GetViews(catalog,schema,tablename);
}
else {
tables2 = this.Y.GetTables(catalog,schema,tablename);
}
if (null != tables2) {
foreach (TableDescription table2 in tables2) {
// Entries from this.Y are added only when OrdinalKeyList.b reports their key as absent from
// sresult, so script entries take precedence.
if (OrdinalKeyList.b<object, Hashtable>(sresult,nQu.GetTableKey(table2),37,'!')==false) {
tables.Add(table2);
sresult.t(nQu.GetTableKey(table2),table2);
}
}
}
}
return (TableDescription[]) tables.p(typeof(TableDescription));
}

/// <summary>
/// Builds a lowercase key from the two non-empty name parts, each with a "." added, followed by the
/// table name, so matching ignores case.
/// </summary>
private static string GetTableKey(TableDescription tab) {
EF tablerepr = new EF();
if (!StringTools.jd(tab.w())) {
tablerepr.l(TwoPartConcatProxy.B<string, string>(tab.w(), ".", 'ɝ', 589));
}
if (!StringTools.jd(tab.Q())) {
tablerepr.l(TwoPartConcatProxy.B<string, string>(tab.Q(), ".", 'Ͷ', 870));
}
// An InternalTableName property takes precedence over the plain name when set.
string tabName = tab.w("InternalTableName");
if (tabName == null) {
tabName =  tab.C();
}
tablerepr.l(tabName);
return tablerepr.ToString().ToLower();

}
/// <summary>
/// Returns null for null input and "" when there is no dot; otherwise it returns the text from the
/// dot found by CharIndexOfProxy.o, dot included.
/// </summary>
private static string GetExtension(string fullname) {
if (fullname == null) {
return null;
}
int idx = CharIndexOfProxy.o<string>(fullname, '.', 476, 489);
if (idx == -1) {
return "";
}
return Ek.M(fullname, idx, aR.h<string>(fullname, 'ϼ', 'Ι'));
}

private static string GetNormalizedExtension(string mpath) {
string schemaname = null;
schemaname = nQu.GetExtension(mpath);
string tablename = (schemaname is string) ? Http2ConnectionState.T<string>(schemaname, 304, 'ė') : schemaname;
return tablename;
}
/// <summary>
/// Compares the transformed extension with ".rsd"; names without a dot give "" and are not .rsd.
/// </summary>
private static bool IsRsdFile(string mpath) {
bool endswith = StringEqualsProxy.Q<string, string>(nQu.GetNormalizedExtension(mpath), ".rsd", 542, 548);
return endswith;
}
/// <summary>
/// Maps a script's methods list to a method type; missing or empty methods give nYR.K (views).
/// </summary>
private static nYR ParseMethodType(string method) {

p comb = new p();
if (method == null || FRC.F<string, string>(method, "", 15, 54)) {
return nYR.K;
}
else if (!FRH.f<string, string>(method, ",", 896, 'ϟ')) {
if (Ek.p(method,"GET")) {
return nYR.K;
}
throw ProviderMessages.T("ConnectionException", "Invalid method {0} found in the script.", new object[] { method });
}

foreach (string meth in StringTools.lZ(method,true,", ")) {
ListAddProxy.R<object, ArrayList>(comb, ResultColumn.F<string>(meth, 805, '̘'), 630, 533);
}
if (RXu.K<ArrayList, object>(comb, "GET", 'Ǧ', 464)) {
if (comb.R() > 1) {
return nYR.l;
}
return nYR.K;
}
throw ProviderMessages.T("ConnectionException", "Invalid method {0} found in the script.", new object[] { method });
}
/// <summary>
/// Yields the catalog and schema pairs to report, chosen by whether options QF and QR are on.
/// </summary>
private SchemaDescription[] GetCatalogsAndSchemas(string catalog,string schema) {
ng<SchemaDescription> catalogsandschemas = new ng<SchemaDescription>();

string currentCatalog = j.GetCatalogName();
string currentSchema = j.GetSchemaName();
// With both options on, each catalog from j.C() passing the filter contributes all its schemas,
// and no schema filter is applied; if j.C() is not a string[], one pass runs with a null catalog.
if (ProcessOptions.A.i(OptionKey.QF) && ProcessOptions.A.i(OptionKey.QR)) {
string[] catalogs = j.C() as string[];
int jMax = (catalogs == null) ? 1 : catalogs.Length;
for (int k=0; k<jMax; k++) {
string tcatalog = null;
if (catalogs != null) {
tcatalog = catalogs[k];
if (!(catalog == null || StringTools.Fb(catalog, tcatalog))) {
continue;
}
}
SchemaDescription[] schemas = j.B(tcatalog) as SchemaDescription[];
for(int i=0; schemas != null && i<schemas.Length; i++) {
SchemaDescription schem = schemas[i];
if (schem.m() == null) {
schem = new SchemaDescription(tcatalog,schem.r(),schem.a());
}
catalogsandschemas.Add(schem);
}
}
}
else if (ProcessOptions.A.i(OptionKey.QF)) {
string[] catalogs = j.C() as string[];
if (catalogs != null && catalogs.Length > 0) {
foreach (string tcatalog in catalogs) {
if (catalog != null && !StringTools.Fb(catalog, tcatalog)) {
continue;
}
catalogsandschemas.Add(new SchemaDescription(tcatalog,currentSchema,null));
}
}
}
else if (ProcessOptions.A.i(OptionKey.QR)) {
string tcatalog = currentCatalog;
SchemaDescription[] schemas = j.B(currentCatalog) as SchemaDescription[];
 for (int i = 0; schemas != null && i < schemas.Length; i++) {
SchemaDescription schem = schemas[i];
if (schem.m() == null) {
schem = new SchemaDescription(tcatalog,schem.r(),schem.a());
}
if (schema != null && !StringTools.Fb(schema, schem.r())) {
continue;
}
catalogsandschemas.Add(schem);
}
}
else {
// With neither option on, the result is just the current catalog and schema.
catalogsandschemas.Add(new SchemaDescription(currentCatalog,currentSchema,null));
}

return (SchemaDescription[]) catalogsandschemas.m();
}
/// <summary>
/// Collects one info item for each schema name from the session, adding a file-style "embeddedname"
/// ending in .RSD or .MIROREL.
/// </summary>
private ng<IScriptItem> GetEmbeddedSchemas(string fname) {
nk headers = new nk();
FOg session = this.a() as FOg;
ng<IScriptItem> connschemas = new ng<IScriptItem>();
string[] allcataloglist = session.T() as string[];
headers.R("@info","1");
bool hasFilter = !StringTools.jd(fname);
foreach (string tcatalog in allcataloglist) {
string tschmcatalog = this.NormalizeName(tcatalog);
// With a filter given, names failing the comparison are skipped and the loop stops after the first
// match.
if (hasFilter && !StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(tschmcatalog, 613, 'ɂ'), Http2ConnectionState.T<string>(fname, 735, '˸'), 341, 367)) {
continue;
}

ng<IScriptItem> schema_cache_schemas = (ng<IScriptItem>) this.C(null,null,0,tcatalog,headers,1,nTF.b);
IScriptItem info;
if (schema_cache_schemas.h() > 0) {
info = schema_cache_schemas.Get(0);
}
else {
// A schema that yields no info item is an error rather than being skipped.
throw ProviderMessages.T("ConnectionException", "Unable to get the info item.", new object[0]);
}
string embeddedname = info.YY("info:name");
embeddedname = jO.G<string, string, string>(embeddedname, " ", "", 727, 'ˈ');
if (FRC.F<string, string>(tcatalog, ".RSD", 774, 828)) {
embeddedname = TwoPartConcatProxy.B<string, string>(embeddedname, ".RSD", '«', 187);
}
else {
embeddedname = TwoPartConcatProxy.B<string, string>(embeddedname, ".MIROREL", 'ͧ', 887);
}
info.xz("embeddedname", embeddedname);
connschemas.Add(info);
if (hasFilter) {
break;
}
}
return connschemas;
}
/// <summary>
/// Gathers the table, view or procedure items that match the method type from files first, then
/// from embedded schemas.
/// </summary>
private ng<IScriptItem> GetSchemaItems(nYR methodtype,string name) {
// result is false only for procedures (nYR.f), which come from non-.rsd scripts; tables and views
// come from .rsd scripts.
bool result = methodtype != nYR.f;
ng<string> table_names = new ng<string>();
ng<IScriptItem> tablemeta = new ng<IScriptItem>();
ng<IScriptItem> csns = new ng<IScriptItem>();
if (!StringTools.jd(j.mV())) {
csns = this.ListSchemaFiles();
}
bool mquery_match = false;
bool hasName = !StringTools.jd(name);
for (int i=0;i<csns.h();i++) {
IScriptItem csn = csns.Get(i);
string tablename = this.NormalizeName(csn.YY("mirorel:filename"));
// With a name given, only the file with that name is considered.
if (hasName && !StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(tablename, 831, '̘'), Http2ConnectionState.T<string>(name, 1015, 'ϐ'), 1008, 970)) {
continue;
}
if (tablename != null && j.mH()) {
tablename = ResultColumn.F<string>(tablename, 500, 'ǉ');
}
bool isrsd = nQu.IsRsdFile(csn.YY("mirorel:filename"));
// A .rsd file is kept only when ParseMethodType on its methods equals the type requested; an
// invalid methods list throws from here.
if (result && isrsd) {
nYR mtype = nQu.ParseMethodType(csn.YY("mirorel:methods"));
IScriptItem nschemah = nBk.y();
if (methodtype == mtype) {
table_names.Add(ResultColumn.F<string>(tablename, 85, 'h'));
nschemah.xz("TableName", tablename);
nschemah.xz("Properties", csn.YY("mirorel:properties"));
nschemah.xz("Description", csn.YY("mirorel:description"));
string[] csource = csn.Yt("other:*");
foreach (string element in csource) {
nschemah.xz(element,csn.YY(element));
}
tablemeta.Add(nschemah);
}
}
else if ((result || isrsd)==false) {
IScriptItem nschemah = nBk.y();
table_names.Add(ResultColumn.F<string>(tablename, 703, 'ʂ'));
nschemah.xz("TableName", tablename);
nschemah.xz("Properties", csn.YY("mirorel:properties"));
nschemah.xz("Description", csn.YY("mirorel:description"));
string[] csource = csn.Yt("other:*");
foreach (string element in csource) {
nschemah.xz(element,csn.YY(element));
}
tablemeta.Add(nschemah);
}
// When a name is given, the loop ends after the first matching file, even one that was not kept,
// and embedded schemas are then skipped.
if (hasName) {
mquery_match = true;
break;
}
}
// Embedded schemas are searched unless a named file already matched or ExcludeEmbeddedSchemas is
// set.
if (mquery_match == false && j.m("ExcludeEmbeddedSchemas", false) == false) {
ng<IScriptItem> embedschemas = this.GetEmbeddedSchemas(name);
for (int i = 0; i < embedschemas.h(); i++) {
string tablename = embedschemas.Get(i).YY("embeddedname");
string tablename1 = this.NormalizeName(tablename);
if (tablename1 != null && j.mH()) {
tablename1 = ResultColumn.F<string>(tablename1, 308, 'ĉ');
}
// A name already collected from the files takes precedence over the embedded copy.
if (table_names.Contains(this.NormalizeName(ResultColumn.F<string>(tablename, 939, 'Ζ')))) {
continue;
}
// Embedded names starting with SYS_ are never listed, matching the sys_ exclusion for files.
if (Fwa.K<string, string>(ResultColumn.F<string>(tablename, 220, 'á'), "SYS_", 'ǣ', 416)) {
continue;
}
// The embedded entries follow the same .rsd rule as the files, using info:methods, and they carry
// no Description.
if (result && FRC.F<string, string>(tablename, ".RSD", 452, 510)) {
IScriptItem nschemah = nBk.y();
nYR mtype = nQu.ParseMethodType(embedschemas.Get(i).YY("info:methods"));
if (methodtype == mtype) {
table_names.Add(ResultColumn.F<string>(this.NormalizeName(tablename), 1020, 'ρ'));
nschemah.xz("TableName", tablename1);
nschemah.xz("Properties", embedschemas.Get(i).YY("info:properties"));
tablemeta.Add(nschemah);
}
}
else if ((result == false) && (FRC.F<string, string>(tablename, ".RSD", 862, 868)==false)) {
IScriptItem nschemah = nBk.y();
table_names.Add(ResultColumn.F<string>(this.NormalizeName(tablename), 369, 'Ō'));
nschemah.xz("TableName", tablename1);
nschemah.xz("Properties", embedschemas.Get(i).YY("info:properties"));
tablemeta.Add(nschemah);
}
}
}
return tablemeta;
}
}
}
