/*
 * Runs a replicate statement. When the statement names tables, or asks for all of them, it is
 * split into one single-table replicate per table. Each piece is rebuilt as SQL text, parsed again
 * and run through ReplicateCommand, and the rows-affected counts are summed. Otherwise the
 * original parsed statement is run as a whole. A cache key is taken before the work starts and
 * always removed afterwards.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace Asn1Codec {

	internal sealed class ReplicateStatementHandler : BaseDataStatement {

	protected internal override void UpdateTimestamp() {
	}

	protected internal IResultSet WrapResultSet (IResultSet resultSet) {
		return ((IResultSet) resultSet);
	}

	protected internal override IResultSet CreateResultSet () {
		// The key identifies this run in ResultCacheManager. Each per-table run shares this same
		// key.
		string queryKey = ResultCacheManager.GetCachedKey (this, FlexDate.Empty ());

		try {
			SqlCacheStatement statement = Parser.GetReplicate ();
			int rowsAffected = 0;

			// The per-table path is used only for replicate-all or a non-empty included-table
			// list. Any other statement falls through to the single run below.
			if (((SqlReplicateStatement) statement).IsReplicateAllQuery () || ((SqlReplicateStatement) statement).GetIncludedTables ().Size () > 0) {
				TypedHashtable<string, SqlCollection<SqlColumn>> excludedColumns = GroupColumnsByTable (((SqlReplicateStatement) statement).GetExcludedColumns ());
				// Excluded columns are grouped by table first, so each per-table statement can
				// receive just the columns for its own table.
				SqlCollection<SqlTable> tables = GetReplicateTables (ConnectionContext, ((SqlReplicateStatement) statement).IsReplicateAllQuery (), ((SqlReplicateStatement) statement).GetIncludedTables (), ((SqlReplicateStatement) statement).GetExcludedTables ());
				for (int i = 0; i < tables.Size (); i++) {
					SqlTable table = tables.Get (i);
					string tableName = table.GetName ();
					// Each per-table statement copies every option flag from the outer statement.
					// It clears the table lists, the cache statement and the replicate-all flag,
					// so that re-running it names only the one table set next.
					SqlCacheStatement tableStatement = new SqlReplicateStatement ((Dialect) null);

					(tableStatement as SqlReplicateStatement).SetAlterSchema (((SqlReplicateStatement) statement).IsAlterSchema ());
					(tableStatement as SqlReplicateStatement).SetAutoCommit (((SqlReplicateStatement) statement).IsAutoCommit ());
					(tableStatement as SqlReplicateStatement).SetCommitTransaction (((SqlReplicateStatement) statement).IsCommitTransaction ());
					(tableStatement as SqlReplicateStatement).SetContinueOnError (((SqlReplicateStatement) statement).IsContinueOnError ());
					(tableStatement as SqlReplicateStatement).SetDropExisting (((SqlReplicateStatement) statement).IsDropExisting ());
					(tableStatement as SqlReplicateStatement).SetKeepSchema (((SqlReplicateStatement) statement).IsKeepSchema ());
					(tableStatement as SqlReplicateStatement).SetSchemaOnly (((SqlReplicateStatement) statement).IsSchemaOnly ());
					(tableStatement as SqlReplicateStatement).SetIncludedTables (null);
					(tableStatement as SqlReplicateStatement).SetExcludedTables (null);
					(tableStatement as SqlReplicateStatement).SetCacheStatement (null);
					(tableStatement as SqlReplicateStatement).SetReplicateAllQuery (false);

					(tableStatement as SqlReplicateStatement).SetTable (new EvdeFen.Sql.SqlTable (table.GetName ()));

					// Excluded columns are matched through the GetPathPart form of the table name,
					// the same form GroupColumnsByTable used for the map keys.
					if (AttributeEncoder.ContainsItem<object, Hashtable> (excludedColumns, MelmeTro.includes.infoModal_rst.GetPathPart<string> (tableName, 872, 863), 623, '\u0234')) {
						object tableExcludedColumns = excludedColumns.Get2 (MelmeTro.includes.infoModal_rst.GetPathPart<string> (tableName, 469, 482));
						(tableStatement as SqlReplicateStatement).SetExcludedColumns ((SqlCollection<SqlColumn>) tableExcludedColumns);
					}

					SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder ();
					builder.SetStatement ((EvdeFen.Sql.SqlReplicateStatement) tableStatement);

					// The statement is turned into SQL text and parsed again because Replicate
					// takes a parser rather than a statement object.
					IResultSet tableResult = Replicate (queryKey,
						EvdeFen.Sql.SqlParser.Parse (builder.Build ()));
					rowsAffected += tableResult.GetRowsAffected ();
				}

				object emptyResult = new EmptyResultSet (rowsAffected);
				return (EvdeFen.Sql.IResultSet) emptyResult;
			}

			// A statement with neither replicate-all nor included tables is passed unchanged to a
			// single ReplicateCommand.
			object result = Replicate (queryKey, Parser);
			return (EvdeFen.Sql.IResultSet) result;

		} finally {
			// Runs whether replication succeeds or throws, so the cache key never outlives this
			// call.
			ResultCacheManager.Remove (queryKey);
		}
	}

		private IResultSet Replicate (string queryKey, SqlParser parser) {
			object command = new ReplicateCommand (ConnectionContext, parser);
			return (EvdeFen.Sql.IResultSet) (command as ReplicateCommand).RunReplicate (queryKey);
		}

		/// <summary>
		/// Builds the list of tables to replicate. With replicateAll, the passed list is replaced
		/// by every table and then every view the connection reports, minus the excluded ones. The
		/// configured skip list is applied in both cases.
		/// </summary>
		private SqlCollection<SqlTable> GetReplicateTables (ApiServerConnectionBase connection, bool replicateAll, SqlCollection<SqlTable> tables, SqlCollection<SqlTable> excludedTables) {
			if (replicateAll) {
				tables = new SqlCollection<SqlTable> ();
				EvdeFen.Sql.TableInfo[] tableInfos = (EvdeFen.Sql.TableInfo[]) (object) connection.GetTables (null, null, null);
				EvdeFen.Sql.TableInfo[] viewInfos;
				viewInfos = (EvdeFen.Sql.TableInfo[]) (object) connection.GetViews (null, null, null);
				for (int i = 0; i < tableInfos.Length; i++) {
					SqlTable table = new SqlTable (tableInfos[i].GetCatalogName (),
											tableInfos[i].GetSchemaName (),
											tableInfos[i].GetTableName ());
					if (!IsExcluded (excludedTables, table))
						tables.Add (table);
				}
				for (int i = 0; i < viewInfos.Length; i++) {
					SqlTable table = new SqlTable (viewInfos[i].GetCatalogName (), viewInfos[i].GetSchemaName (), viewInfos[i].GetTableName ());
					if (!IsExcluded (excludedTables, table)) {
						tables.Add (table);
					}
				}
			}

			// Names in the ReplicationSkipTables setting are removed by bare table name, ignoring
			// case. Catalog and schema are not compared. A missing setting gives an empty array.
			object skipTables = AppConfig.ConfigReader.GetConfigAsStringArray (EvdeFen.Sql.DbOptions.ReplicationSkipTables, new string[0]);

			// Walking backwards lets RemoveAt drop an entry without shifting any entry not yet
			// checked. For example, with [A, B, C] and B skipped: C at 2 is kept, B at 1 is
			// removed, and A at 0 is kept.
			for (int i = tables.Size () - 1; i >= 0; i--)
			{
				SqlTable table = tables.Get (i);
				for (int k = 0; k < (skipTables as string[]).Length; k++)
				{
					if (StringUtil.EqualsIgnoreCase (table.GetName (), ((string[]) skipTables)[k]))
					{
						tables.RemoveAt (i);
						break;
					}
				}
			}

			return tables;
		}

		private bool IsExcluded (SqlCollection<SqlTable> excludedTables, SqlTable table) {
			object enumerator = excludedTables.GetEnumerator ();
			try
			{
				while (((SqlCollectionEnum<SqlTable>) enumerator).MoveNext ())
				{
					SqlTable excluded = ((SqlCollectionEnum<SqlTable>) enumerator).Current as SqlTable;
					// An excluded entry matches when its name equals the table's name ignoring
					// case, and its catalog and schema are each either null or equal ignoring
					// case. So an entry giving only schema and name matches that table in any
					// catalog.
					if (!((excluded.GetCatalog () != null
								&& !StringUtil.EqualsIgnoreCase (table.GetCatalog (), excluded.GetCatalog ()))
									|| (excluded.GetSchema () != null
									&& !StringUtil.EqualsIgnoreCase (table.GetSchema (), excluded.GetSchema ()))
									|| !StringUtil.EqualsIgnoreCase (table.GetName (), excluded.GetName ())))
					{
						return true;
					}
				}
			} finally
			{
				if ((enumerator) is IDisposable)
					((IDisposable) enumerator).Dispose ();
			}
			return false;
		}

		/// <summary>
		/// Maps each column's table, in its GetPathPart form, to the columns listed for it. Columns
		/// naming the same table share one collection, in input order.
		/// </summary>
		private TypedHashtable<string, SqlCollection<SqlColumn>> GroupColumnsByTable (SqlCollection<SqlColumn> columns) {
			TypedHashtable<string, SqlCollection<SqlColumn>> columnsByTable = new TypedHashtable<string, SqlCollection<SqlColumn>> ();
			for (int i = 0; i < columns.Size (); i++)
			{
				SqlColumn column = columns.Get (i) as SqlColumn;
				// A column without a table name cannot be assigned to a per-table statement, so it
				// stops the whole replicate with an error.
				if (StringUtil.IsNullOrEmpty (column.GetTableName ())) {
					throw new MelmeTro.MIRORELException ("ReplicateStatement", String.Format ("The column '{0}' in the include expression must contain a table name, such as Table1.Column1", column.GetColumnName ()));
				}

				string tableKey = MelmeTro.includes.infoModal_rst.GetPathPart<string> (column.GetTableName (), 227, 212);
				SqlCollection<SqlColumn> tableColumns;
				if (AttributeEncoder.ContainsItem<object, Hashtable> (columnsByTable, tableKey, 348, '\u0107'))
					tableColumns = (SqlCollection<SqlColumn>) columnsByTable.Get2 (tableKey);
				else {
					tableColumns = new SqlCollection<SqlColumn> ();
					columnsByTable.Put (tableKey, tableColumns);
				}
				tableColumns.Add (column);
			}
			return columnsByTable;
		}

	}
	}
