/*
 * Builds the result of a cacheable select by choosing among several sources: an empty schema-only
 * result, a one-row table-less result, the offline cache, a live query that copies its rows into a
 * cache table, or a query rewritten to read replicated cache tables. Initialize fixes the cache
 * mode once from connection settings, PrepareParser rejects the replicated-result mode unless
 * replication time columns are configured, and CreateResultSet then tries each source in a fixed
 * order. Subclasses supply ExecuteSelect, which is the live query every non-cached path falls back
 * to.
 */
using MelmeTro;
using EvdeFen.Sql;
using System;
using System.Linq;
namespace Asn1Codec
{
internal abstract class CacheableStatement : BaseDataStatement
{
public const int Unset = 0;
public const int Passthrough = 1;
public const int CachedResult = 2;
public const int CachedQuery = 3;
/// <summary>
/// Holds one of the four constants above and stays Unset until Initialize or SetCacheMode assigns
/// it.
/// </summary>
protected internal int CacheMode = 0;
protected CacheableStatement()
{
}
protected internal abstract IResultSet ExecuteSelect();
public override void Initialize(ApiServerConnectionBase e, SqlParser f, int j)
{
// A mode is chosen only when none was set, "autocache" is on and the statement is not a
// GetDeleted; for example, with autocache on, CacheQueryResult off and a select present, the mode
// becomes CachedResult.
bool n = CacheMode != Unset || !e.GetConnectionBool("autocache", false) || f.GetGetDeleted() != null;
if (!n)
{
CacheMode = CachedQuery;
n = f.GetSelect() == null || e.GetConnectionBool("CacheQueryResult", false);
if (!n)
{
CacheMode = CachedResult;
}
}
base.Initialize(e, f, j);
}
public void SetCacheMode(int e)
{
CacheMode = e;
}
protected internal override void OnBeforeExecute()
{
bool e = !(ConnectionContext == null);
if (!e)
{
throw SqlErrors.CreateException(240);
}
e = ConnectionContext.IsConnected();
if (!e)
{
throw SqlErrors.CreateException(201);
}
}
protected internal override void PrepareParser()
{
// Replicated-result caching relies on ReplicationTimeCheckColumns; without any configured column
// the statement fails here, before the base parser preparation runs.
bool e = CacheMode != CachedResult || AppConfig.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, new string[0]).Length != 0;
if (!e)
{
ConnectionContext.LogMessage(ErrorFactory2.Format("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.", new object[0]), 1);
throw new MelmeTro.MIRORELException("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
}
base.PrepareParser();
}
protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
{
SqlParser e;
// Schema-only behavior without provider support, and batch mode below, both return an empty paged
// result that carries only the statement and no rows.
bool bn = !CacheOptionFlags.IsOptionAlpha(Behavior) || AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false);
if (!bn)
{
e = GetParser();
return new PagedResultSet(new TypedList<MelmeTro.MIRORELItem>(), e.GetStatement(), ConnectionContext, (BaseDataStatement)this);
}
if (BatchMode)
{
e = GetParser();
return new PagedResultSet(new TypedList<MelmeTro.MIRORELItem>(), e.GetStatement(), ConnectionContext, (BaseDataStatement)this);
}
// A cache failure is logged and not rethrown, so control falls through to the live paths below.
bn = CacheMode == Passthrough || !ShouldCache();
if (!bn)
{
try
{
return FetchFromCache();
}
catch (System.Exception f)
{
ApiServerConnectionBase bx = ConnectionContext;
string bz = "Cache failed: {0}";
object[] bp = { StringUtil.GetErrorMessage(f) };
bx.LogMessage(TraceMessages.FormatMessage(bz, bp), 1);
}
}
// Without no-table query support, a select with no table name is answered locally with one
// synthetic row holding the column X.
bn = AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false) || Parser.GetSelect() == null || !MelmeTro.unauth_rst.StringsEqual<string, string>(Parser.GetSelect().GetTableName(), "", 670, 739);
if (!bn)
{
TypedList<MelmeTro.MIRORELItem> rows = new TypedList<MelmeTro.MIRORELItem>();
MelmeTro.MIRORELItem row = RowFactory.CreateRow();
row.SetAttr("X", "X");
rows.Add(row);
e = PrepareParser("Disable");
return new NumberParser((EvdeFen.Sql.IResultSet)new PagedResultSet(rows, e.GetStatement(), ConnectionContext, (BaseDataStatement)this), e.GetStatement(), ConnectionContext);
}
if (CacheMode == CachedQuery)
{
EvdeFen.Sql.IResultSet p = ExecuteSelect();
// Results whose rows are rows of their table are copied into the cache table; a select that
// joins, groups or is DISTINCT returns the source result unchanged.
bn = !((object)Parser.GetStatement() is EvdeFen.Sql.SqlSelectStatement) || !SqlFunctions.ExpressionChecker.V((EvdeFen.Sql.SqlSelectStatement)(object)Parser.GetSelect());
if (bn)
{
p = WrapResultSet(ConnectionContext.GetSchemaCache().cacheAccess, p);
}
return p;
}
if (CacheMode == CachedResult)
{
// Source tables are replicated into the cache first, so the rewritten query below finds current
// data there.
EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(Parser.GetStatement());
ReplicateTables(tables);
QueryRewriter rewriter = new QueryRewriter();
// The rewrite works on a clone, so Parser itself keeps the original table and column names.
SqlParser cloned = (EvdeFen.Sql.SqlParser)Parser.Clone();
CacheConfig config = CacheConfig.ParseConfig(ConnectionContext.GetConnectionString(false));
int tableCount = tables.Size();
TypedHashtable<string, string> columnNames = new TypedHashtable<string, string>();
ColumnRuleRewriter rules = new ColumnRuleRewriter();
for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
{
EvdeFen.Sql.SqlTable table = tables.Get(tableIndex);
LookupCollection<EvdeFen.Sql.ColumnInfo> columns = ParameterBinder.GetColumns(ConnectionContext, table.GetCatalog(), table.GetSchema(), table.GetName());
int columnCount = ((ColumnInfoCollection)(object)columns).Count();
for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
{
EvdeFen.Sql.ColumnInfo column = ((ColumnInfoCollection)(object)columns).GetAt(columnIndex);
// Each alias is resolved against the names already registered in columnNames and is limited by the
// configured maximum length and vowel setting; the entry under "table[column]" then records it for
// later columns.
string alias = (string)(object)ColumnResolver.ResolveColumnName(columnNames, table, column.GetColumnName(), config.ColumnNameMaxLength, !config.ColumnNameIncludesVowels);
string key = (string)(object)StringUtil.ToKey(ParameterHandlerBase.ConcatStrings<string, string, string, string>(table.GetFullName(), "[", column.GetColumnName(), "]", 'š', 328));
columnNames.Put(key, alias);
rules.AddPatternRule(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName());
rules.AddRenameRule(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName(), alias);
}
}
// Pattern and rename rules move every column reference to its cache alias, and the table rewriter
// then renames tables, before the clone runs against the cache data access.
rules.Modify(cloned);
TableNameRewriter tableRewriter = new TableNameRewriter();
tableRewriter.SetFlags(1);
tableRewriter.Modify(cloned);
rewriter.Initialize(ConnectionContext, cloned, 1);
rewriter.SetDataAccess(ConnectionContext.CreateCacheDataAccess(false));
return rewriter.ExecuteQuery2(Parameters);
}
return ExecuteSelect();
}
public override void Normalize(SqlParser e)
{
base.Normalize(e);
}
/// <summary>
/// Runs a replicate command over the given tables with a CacheTolerance defaulting to 600; the
/// schema cache's provider fills both provider options only when neither was set.
/// </summary>
private void ReplicateTables(SqlCollection<SqlTable> e)
{
SqlReplicateStatement f = new SqlReplicateStatement((Dialect)null);
f.SetIncludedTables(e);
ReplicateCommand2 j = new ReplicateCommand2();
j.Initialize(ConnectionContext, new SqlParser((SqlStatement)f), 1);
j.cacheTolerance = ConnectionContext.GetConnectionInt("CacheTolerance", 600);
bool n = !StringUtil.IsNullOrEmpty(j.options.CacheProvider) || !StringUtil.IsNullOrEmpty(j.options.CacheStatusProvider);
if (!n)
{
j.options.CacheStatusProvider = ConnectionContext.GetSchemaCache().GetCacheProvider();
j.options.CacheProvider = ConnectionContext.GetSchemaCache().GetCacheProvider();
}
j.ExecuteQuery2(new QueryParameterCollection());
}
protected internal IResultSet WrapResultSet(CacheDataAccess e, IResultSet f)
{
CacheableStatement.ResultCallbacks ax = new CacheableStatement.ResultCallbacks();
ax.Target = e;
// Passes the live result through untouched when there is no cache target or the select has no
// table name.
bool bc = ax.Target == null || Parser.GetSelect() == null || StringUtil.IsNullOrEmpty(Parser.GetSelect().GetTableName());
if (bc)
{
return f;
}
string j = (string)(object)SqlMetadataHelper.StripTableMarkers(Parser.GetSelect().GetTableName());
EvdeFen.Sql.SqlSelectStatement n = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
// The cache table's columns come from the asterisk-expanded parser, and the result metadata is
// attached to them by position, so the expanded select must have at least as many columns as the
// result has metadata entries.
EvdeFen.Sql.SqlParser p = AsteriskExpander.RewriteParser(Parser, this);
n.SetColumns(p.GetSelect().GetColumns().Clone());
n.SetTable(new EvdeFen.Sql.SqlTable(j));
EvdeFen.Sql.SqlParser z = new EvdeFen.Sql.SqlParser((string)null, (EvdeFen.Sql.SqlStatement)n, EvdeFen.Sql.StatementType.SELECT);
EvdeFen.Sql.ColumnInfo[] ac = (EvdeFen.Sql.ColumnInfo[])(object)f.GetMetadata();
for (int ad = 0; ad < ac.Length; ad++)
{
EvdeFen.Sql.SqlColumn af = z.GetSelect().GetColumns().Get(ad);
af.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(ac[ad]));
}
bool an = ax.Target.GetOptions().DropExistingEnabled;
bool ap = ax.Target.GetOptions().AutoCommitEnabled;
bool @as = ax.Target.GetOptions().AlterSchemaEnabled;
if (an)
{
ax.Target.DropTable(new EvdeFen.Sql.SqlTable(j));
}
// The cache table is created, or dropped first when DropExisting is on, before any row is read.
ax.Target.CacheStatement(new EvdeFen.Sql.SqlTable(j), z.GetStatement(), ac, @as, ap);
try
{
System.Action<EvdeFen.Sql.IResultSet> bj = new System.Action<EvdeFen.Sql.IResultSet>(ax.HandleResult);
System.Action<bool> aw = new System.Action<bool>(ax.ApplyFlag);
// The proxy passes each result set to ApplyResultSet and the final flag to FinishChangeSet; if
// building it throws, the change set is closed as failed and the unwrapped result is returned.
return new ProxyResultSet(f, bj, aw);
}
catch (System.Exception)
{
ax.Target.FinishChangeSet(false);
}
return f;
}
protected internal IResultSet FetchFromCache()
{
object e = ConnectionContext.GetSchemaCache();
object f = ((SqlCacheManager)e).schemaCache;
return (f as CacheManager).ExecuteCached(this);
}
protected internal SqlParser GetParser()
{
return PrepareParser(null);
}
/// <summary>
/// Returns the asterisk-expanded parser for a star select and otherwise Parser itself; the function
/// source e is handed to the formula registry.
/// </summary>
protected internal SqlParser PrepareParser(string e)
{
BuildColumnMap();
EvdeFen.Sql.ISqlCloneable f = Parser;
object j = Parser.GetStatement().GetColumns();
object n;
object p;
ColumnMetadataResolver z;
bool ad = Parser.GetSelect() == null || !Parser.GetSelect().IsAsteriskQuery();
if (!ad)
{
f = AsteriskExpander.RewriteParser(Parser, this);
}
// Metadata is resolved only when the first column of the original statement has none; an unnamed
// empty table stands in when Table is null.
ad = (j as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Size() <= 0 || (j as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Get(0).GetMetadata() != null;
if (!ad)
{
n = Table;
ad = !(n as EvdeFen.Sql.SqlTable == null);
if (!ad)
{
n = new EvdeFen.Sql.SqlTable("");
}
ad = !(n is EvdeFen.Sql.SqlTable) || (n as EvdeFen.Sql.SqlTable).GetName() == null;
if (!ad)
{
p = new FormulaRegistry(ConnectionContext);
((FormulaRegistry)p).SetFunctionSource(e);
((FormulaRegistry)p).ResolveParser(Parser, ColumnMap);
z = new ColumnMetadataResolver(ConnectionContext, (FormulaLookup)(FormulaRegistry)p, (n as EvdeFen.Sql.SqlTable).GetCatalog(), ((EvdeFen.Sql.SqlTable)n).GetSchema(), (n as EvdeFen.Sql.SqlTable).GetName(), ColumnMap);
((EvdeFen.Sql.SqlParser)(object)f).GetStatement().Accept(z);
}
}
return (EvdeFen.Sql.SqlParser)(object)f;
}
protected internal bool ShouldCache()
{
// Caching needs a schema cache, an online connection, a behavior other than the alpha option and a
// select with no joins.
bool e = ConnectionContext.GetConnectionBool("offline", false);
object f = ConnectionContext.GetSchemaCache();
// Only a select statement can use the cache.
bool j = (f as SqlCacheManager).schemaCache != null && !e && !CacheOptionFlags.IsOptionAlpha(Behavior) && Parser.GetSelect() != null && !(Parser.GetSelect().GetJoins().Size() > 0);
return j;
}
/// <summary>
/// Holds the cache target so the proxy's two callbacks can reach it.
/// </summary>
private sealed class ResultCallbacks
{
public CacheDataAccess Target;
public ResultCallbacks()
{
}
public void HandleResult(EvdeFen.Sql.IResultSet e)
{
this.Target.ApplyResultSet(e);
}
public void ApplyFlag(bool e)
{
this.Target.FinishChangeSet(e);
}
}
}
}
