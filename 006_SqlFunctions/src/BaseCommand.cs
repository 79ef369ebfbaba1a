/*
 * Runs a statement through the context's data access and turns the backend result into an
 * in-memory EmptyDataReader of string-valued rows plus an affected-row count. PrepareQuery applies
 * date formats and rewrites. It re-resolves the target table when a rewrite changed the query.
 * CreateResultSet then executes the prepared or parsed query, removes the target table from the
 * query cache and closes the backend result. WrapResult records the outcome in a ResultState
 * stored on the context. For INSERT ... SELECT it can swap the rows for those of the
 * LastResultInfo table, annotated with batch, operation and message fields.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	
	internal class BaseCommand : StatementBase
	{
		/// <summary>
		/// Set by CreateResultSet from the backend result, or 0 when the backend returned null, and
		/// passed into the EmptyDataReader built there.
		/// </summary>
		private int rowsAffected = 0;
		
		public BaseCommand()
		{
			return;
		}
		
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
		{
			// With the readonly connection property set, execution is refused unless
			// ShouldParseSql is true, and the check comes before any data access is fetched.
			if (this.Context.GetBooleanProperty("readonly", false) && !this.Context.ShouldParseSql()) {
				throw ErrorFactory.W("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
			EvdeFen.Sql.IDataAccess access = this.Context.GetDataAccess();
			EvdeFen.Sql.IResultSet results;
			// A prepared query runs as-is. Otherwise Table is refreshed first, so
			// InvalidateQueryCache below sees the current target, and the parsed query is wrapped
			// with the command type.
			if (this.PreparedQuery == null) {
				base.Table = this.GetTable2();
				results = access.ExecuteQuery(new EvdeFen.Sql.SQLQuery(this.ParsedQuery, this.CommandType), this.Parameters, this.Behavior);
			} else {
				results = access.ExecuteQuery(this.PreparedQuery, this.Parameters, this.Behavior);
			}
			this.rowsAffected = results == null ? 0 : results.GetRowsAffected();
			// Must follow the Table assignment above, because InvalidateQueryCache reads
			// base.Table.
			this.InvalidateQueryCache();
			EvdeFen.Sql.IResultSet result;
			try {
				// Rows are copied into the reader before the finally block closes the backend
				// result. Any exception from Close is discarded, so it cannot replace the returned
				// reader or an exception already in flight.
				result = new EmptyDataReader(results == null ? new ExpressionList<Binding>() : this.ToBindings(results), this.rowsAffected);
			} finally {
				try {
					results.Close();
				} catch (System.Exception) {}
			}
			return result;
		}
		
		protected internal override void PrepareQuery()
		{
			base.ApplyDateFormats();
			// Table is re-resolved only when ApplyRewrites reports that the query changed.
			if (this.ApplyRewrites()) {
				base.Table = this.GetTable2();
			}
			return;
		}
		
		protected internal override void OnPrepare()
		{
			base.OnPrepare();
			return;
		}
		
		protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet results)
		{
			results = base.WrapResult(results);
			// Built before any row replacement, so it captures this command's table and parsed
			// query.
			ResultState state = new ResultState(this.Context, base.Table, this.ParsedQuery);
			// Row replacement happens only for an INSERT with a source SELECT whose result is
			// already an EmptyDataReader, and only when a LastResultInfo table exists.
			if (this.HasSourceSelect() && (results is EmptyDataReader)) {
				BulkRowsTable bulkRows = this.Context.GetCommandFactory();
				if (bulkRows.TableExists("LastResultInfo")) {
					ExpressionList<Binding> rows = new ExpressionList<Binding>();
					Binding[] resultRows = this.Context.GetCommandFactory().QueryRows("LastResultInfo");
					if (resultRows != null) {
						int index = 0;
						while (index < resultRows.Length) {
							Binding row = resultRows[index];
							// Read again for each row. When the variable is null, the Batch field
							// is left as the row had it.
							object batchId = this.GetVariable("batchid");
							if (batchId != null) {
								row.SetStringField("Batch", batchId.ToString());
							}
							row.SetStringField("Operation", this.GetOperationName());
							row.SetStringField("Message", this.GetResultMessage(row));
							rows.Add(row);
							index++;
						}
					}
					// The original affected-row count is kept while the rows are swapped.
					results = new EmptyDataReader(rows, results.GetRowsAffected());
				}
			}
			if ((results is EmptyDataReader)) {
				// Only EmptyDataReader results are recorded as the last result set, through a new
				// reader built from the returned one.
				state.SetLastResultSet(new EmptyDataReader((EmptyDataReader)results));
			}
			this.Context.SetContext(state);
			return results;
		}
		
		public override bool ApplyRewrites()
		{
			// The literal modifier runs only when ShouldParseSql is false, and ReplaceQuery only
			// when Modify returns true. The return value comes from the base call alone.
			bool skip = this.Context.ShouldParseSql() || !new CriteriaLiteralModifier(this.Context).Modify(this.ParsedQuery);
			if (!skip) {
				this.ReplaceQuery(this.ParsedQuery);
			}
			return base.ApplyRewrites();
		}
		
		protected internal virtual bool HasSourceSelect()
		{
			return this.ParsedQuery != null && this.ParsedQuery.GetInsert() != null && this.ParsedQuery.GetInsert().GetSelect() != null;
		}
		
		private ExpressionList<Binding> ToBindings(EvdeFen.Sql.IResultSet results)
		{
			ExpressionList<Binding> bindings;
			// A PagedResultSet already holds bindings. Any other result is read row by row, with
			// metadata fetched for each row, values stored as text or null, and names passed
			// through ToSnakeCase.
			if ((results is PagedResultSet)) {
				bindings = ((PagedResultSet)results).GetRows();
			} else {
				ExpressionList<Binding> rows = new ExpressionList<Binding>();
				while (results.Next()) {
					Binding row = ReaderFactory.CreateReader();
					EvdeFen.Sql.ColumnInfo[] columns = results.GetMetadata();
					int index = 0;
					while (index < columns.Length) {
						EvdeFen.Sql.ColumnInfo column = columns[index];
						object value = results.GetValue(column.GetOrdinal());
						string name = column.GetColumnName();
						string text = null;
						if (value != null) {
							text = value.ToString();
						}
						row.SetStringField(Utilities.ToSnakeCase(name), text);
						index++;
					}
					rows.Add(row);
				}
				bindings = rows;
			}
			return bindings;
		}
		
		private void InvalidateQueryCache()
		{
			CacheManager2 cache = this.Context.GetSchemaCache();
			if (cache.QueryCacheSettings != null) {
				// Only this table's entry is removed, and only when query caching is configured.
				cache.QueryCacheSettings.RemoveTable(base.Table.GetName());
			}
			return;
		}
		
		private string GetOperationName()
		{
			// The default for any type not matched below, including BaseCommand itself.
			string operation = "INSERTED";
			if ((this is CachedUpdateCommand)) {
				operation = "UPDATED";
			} else if ((this is CacheDeleteCommand)) {
				operation = "DELETED";
			} else if ((this is CacheUpsertCommand)) {
				operation = "UPSERTED";
			}
			return operation;
		}
		
		private string GetResultMessage(Binding row)
		{
			string message = "";
			string success = row.GetString("Success");
			string errorMessage = row.GetString("ErrorMessage");
			string errorStatusCode = row.GetString("ErrorStatusCode");
			// Example: Success "false", ErrorStatusCode "404", ErrorMessage "Not found" gives
			// "404:Not found". Success "false" with no status code gives "FAILED". A non-empty
			// ErrorMessage counts as failure even when Success is not "false". Otherwise the
			// message is "".
			if ((Utilities.EqualsIgnoreCase("false", success)) || !(Utilities.IsNullOrEmpty(errorMessage))) {
				if (Utilities.IsNullOrEmpty(errorStatusCode)) {
					message = "FAILED";
				} else {
					message = errorStatusCode + ":" + errorMessage;
				}
			}
			return message;
		}
	}
}
