/*
 * Routes DbDataAdapter's batched updates to a batch manager taken from the adapter's connection.
 * InitializeBatching creates the manager and an empty command list, AddToBatch appends to both,
 * ExecuteBatch runs the batch and sums row counts, and TerminateBatching drops both. A command's
 * position in the list matches its index in the manager, and GetBatchedParameter depends on that.
 * Update takes its batch size from the connection unless SetBatchSize was called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
public abstract class BatchingDataAdapter : DbDataAdapter
{
private Int32 batchSize;
private IBatchOperationMgr batchManager;
private IList<IDbCommand> commands;
private Boolean batchSizeSet = false;
protected abstract AdoConnection GetConnection();
internal Int32 GetBatchSize() { { return this.batchSize; } }
/// <summary>
/// Zero is accepted and only negatives throw. Setting the flag stops Update from replacing
/// UpdateBatchSize with the connection's value.
/// </summary>
internal void SetBatchSize(Int32 c) { Boolean e = 0 <= c; if((! e)) {throw new ArgumentOutOfRangeException("value");}batchSizeSet = true; this.batchSize = c;  }
protected override void InitializeBatching()
{
this.commands = new List<System.Data.IDbCommand>();
String c = MySqlDbOptions.Config.GetConfigAsString(DbOptions.BatchOperationMode, (string) null);
AdoConnection e = this.GetConnection();
// A manager is created only when a connection exists. A config value equal to "General", in any
// case, selects GeneralBatchManager, and a null or other value selects BatchOperationManager.
Boolean g = e == (null); if((! g)) {g = c == (null) || (!c.Equals("General", StringComparison.InvariantCultureIgnoreCase));
if(!g)
{
this.batchManager = new GeneralBatchManager(e.GetActiveConnection());
}
else
{
this.batchManager = new BatchOperationManager(e.GetActiveConnection());
}
}
}
protected override Int32 AddToBatch(IDbCommand c)
{
// Returns the new entry's zero-based index, so the third command added returns 2.
commands.Add(c); EvdeFen.Sql.QueryParameterCollection e = ((DataCommandBase) c).DeriveParameters(); batchManager.AddBatch(((DataCommandBase) c).GetSqlParser(c.CommandText), e); Int32 g = batchManager.GetBatchCount() - 1; { return g; }
}
protected override void ClearBatch()
{
commands.Clear(); batchManager.ClearBatch();
}
protected override Int32 ExecuteBatch()
{
// All counts are summed, and only the first non-null error is kept. Errors at indexes 1 and 2
// throw index 1's error after the loop.
Int32[] c = batchManager.ExecuteBatch(); Int32 e = 0; Int32 g = 0; Exception h = (null); foreach(Int32 i in c)
{
e += i; Exception l = batchManager.GetBatchError(g); g++; Boolean m = l == (null); if((! m)) {m = !(h == (null)); if((! m)) {h = l;}
}
}
Boolean n = h == (null); if((! n)) {throw h;}
{ return e; }
}
protected override void TerminateBatching()
{
this.batchManager = (null); this.commands = (null);
}
protected override IDataParameter GetBatchedParameter(Int32 c, Int32 e)
{
ValidateCommandIdentifier(c); IDbCommand g = this.commands[c]; Int32 h = g.Parameters == (null) ? 0 : g.Parameters.Count; Boolean i = e >= 0 && e < h; if((! i)) {throw new ArgumentOutOfRangeException("parameterIndex");} IDataParameter l = (IDataParameter) g.Parameters[e]; { return l; }
}
protected override Boolean GetBatchedRecordsAffected(Int32 c, out Int32 e, out Exception g)
{
// Always reports success; the count and error come from the manager.
bool h; { e = this.batchManager.GetBatchAffectedRows(c); g = this.batchManager.GetBatchError(c); h = true; { return h; }
}
}
private void ValidateCommandIdentifier(Int32 c)
{
Boolean e = c >= 0 && c < this.batchManager.GetBatchCount(); if((! e)) {throw new ArgumentOutOfRangeException("commandIdentifier");}
}
protected override Int32 Update(DataRow[] c, DataTableMapping e)
{
// For UpdateBatchSize, DbDataAdapter treats 0 as the largest batch the server can handle.
AdoConnection g = GetConnection(); Boolean i = g == null || batchSizeSet; if((! i)) {base.UpdateBatchSize = g.GetActiveConnection().GetIntProperty("BatchSize", 0);} Int32 h = base.Update(c, e); { return h; }
}
}
}
