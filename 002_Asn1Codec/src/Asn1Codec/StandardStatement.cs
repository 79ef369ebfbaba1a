/*
 * Runs cacheable statements against the connection's data access chain and adjusts their parse
 * tree for the provider. PrepareParser adds statement and pseudo-column rewrites, and
 * ApplyProviderModifications simplifies constant criteria and expands asterisks. Both report
 * changes through the shared Parser.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
namespace Asn1Codec
{
internal class StandardStatement : CacheableStatement
{
protected internal override void PrepareParser()
{
base.PrepareParser();
// Only select, insert, update, delete, upsert and GetDeleted statements get the rewrites below.
bool e = Parser.GetSelect() == null && Parser.GetInsert() == null && Parser.GetUpdate() == null && Parser.GetDelete() == null && Parser.GetUpsert() == null && Parser.GetGetDeleted() == null;
if (!e)
{
new StatementModifier(ConnectionContext).Modify(Parser);
object f = ConnectionContext.GetDataAccess();
System.Array j = null;
// Only the first ForwardingConnection in the chain is used to fetch the table's columns; a failure
// is swallowed and leaves the column list null for PseudoColumnModifier.
for (; (f as EvdeFen.Sql.IDataAccess) != null; f = (f as EvdeFen.Sql.IDataAccess).GetNext())
{
if (f is ForwardingConnection)
{
try
{
ForwardingConnection n = new ForwardingConnection(null);
n.SetConnection(ConnectionContext);
EvdeFen.Sql.ISqlElement p = Parser.GetStatement().GetTable();
e = (EvdeFen.Sql.SqlTable)(object)p == null;
if (!e)
{
j = n.GetColumns(((EvdeFen.Sql.SqlTable)(object)p).GetCatalog(), ((EvdeFen.Sql.SqlTable)(object)p).GetSchema(), ((EvdeFen.Sql.SqlTable)(object)p).GetName());
}
}
catch (System.Exception)
{
}
break;
}
}
new PseudoColumnModifier((object)j as EvdeFen.Sql.ColumnInfo[]).Modify(Parser);
}
}
protected internal override void OnInitialize()
{
base.OnInitialize();
bool e = Parser.GetSelect() == null || Parser.GetSelect().GetJoins().Size() <= 0 || AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.IsJoinSupport);
if (!e)
{
// A join without join support is refused here.
throw SqlErrors.CreateException(402);
}
}
protected internal override IResultSet WrapResultSet(IResultSet e)
{
e = base.WrapResultSet(e);
// One ResultSetWrapper per connection is kept as the active session, created on first use and
// handed each new reader.
object f = ConnectionContext.GetActiveSession();
bool n = !(f as ResultSetWrapper == null);
if (!n)
{
f = new ResultSetWrapper(ConnectionContext, Table, Parser);
ConnectionContext.SetActiveSession((ResultSetWrapper)f);
}
((ResultSetWrapper)f).SetReader(e);
return e;
}
protected internal override IResultSet ExecuteSelect()
{
object e = ConnectionContext.GetDataAccess();
object f = new SQLQuery(Parser, GetCommandType());
int j = GetBehavior();
return (e as IDataAccess).ExecuteQuery(f as SQLQuery, Parameters, j);
}
public override bool ApplyProviderModifications()
{
bool e = false;
object f;
object j;
object n;
bool p;
bool z = Parser.GetSelect() == null;
if (!z)
{
EvdeFen.Sql.SqlUtilities.CheckTableReference(Parser.GetSelect());
}
z = Parser.GetSelect() == null;
if (!z)
{
SqlQueryRewriter.RebuildAliasedColumns(Parser.GetSelect().GetColumns());
}
// A constant criteria is folded: boolean false sets Behavior to 2, and a value equal to true drops
// the criteria by rebuilding and reparsing the select.
z = ConnectionContext.IsPassthroughQuery() || !AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowEvaluateCriteria, true) || Parser.GetSelect() == null || Parser.GetSelect().GetCriteria() == null || !Parser.GetSelect().GetCriteria().IsEvaluatable();
if (!z)
{
f = Parser.GetSelect().GetCriteria().Evaluate();
z = ((SqlValue)f).GetValueType() != EvdeFen.Sql.SqlValueType.BOOLEAN || ((SqlValue)f).GetValueAsBool(true);
if (!z)
{
Behavior = 2;
}
else
{
z = !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>((SqlValue)f, (object)true, 441, 454);
if (!z)
{
j = EvdeFen.Sql.SqlBuilder.CreateBuilder();
((EvdeFen.Sql.SqlBuilder)j).SetStatement((SqlStatement)Parser.GetSelect());
((EvdeFen.Sql.SqlBuilder)j).SetCriteria(null);
ReplaceParser(EvdeFen.Sql.SqlParser.Parse(((EvdeFen.Sql.SqlBuilder)j).Build()));
e = true;
}
}
}
n = Parser.GetStatement();
Normalize(Parser);
// Normalize may swap the statement object, and that counts as a change that also triggers the date
// format step.
z = (object)(n as SqlStatement) == (object)Parser.GetStatement();
if (!z)
{
e = true;
this.ApplyDateFormat();
}
e |= base.ApplyProviderModifications();
p = e;
return p;
}
public override void Normalize(SqlParser e)
{
base.Normalize(e);
object f = null;
try
{
// Asterisk expansion needs ExpandAsteriskColumn, a non-passthrough query and a named table; an
// expansion error is only logged as a warning.
bool n = ConnectionContext.IsPassthroughQuery() || !AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ExpandAsteriskColumn, false) || Table == null || StringUtil.IsNullOrEmpty(Table.GetName());
if (!n)
{
f = AsteriskExpander.RewriteParser(e, this);
n = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(f as SqlParser, e, 335, 304);
if (!n)
{
e.GetStatement().SetColumns(((SqlParser)f).GetStatement().GetColumns());
}
}
}
catch (System.Exception ac)
{
ApiServerConnectionBase ad = ConnectionContext;
string af = "Warning: {0}";
object p = new object[1];
((object[])p)[0] = StringUtil.GetErrorMessage(ac);
ad.LogMessage(TraceMessages.FormatMessage(af, p as object[]), 2);
}
}
}
}
