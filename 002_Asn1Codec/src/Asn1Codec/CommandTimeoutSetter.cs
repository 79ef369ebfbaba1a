/*
 * Writes a result set into a database table and, when asked, first prepares that table's schema.
 * Write keeps or resets a WriteFlags record and calls BackupAndGetColumns to back up, create or
 * column-sync the table. It then calls ExecuteCache, which may truncate the table, picks the
 * effective write mode and hands the rows to a writer chosen by CreateWriter. The WriteFlags in
 * `state` is shared by all these steps and also carries over to a later Write that does not set
 * mode bit 1. Each schema change is built as one SQL statement and run through dataAccess.
 */
using System;
using EvdeFen.Sql;
using dbops;
using System.Data;

namespace Asn1Codec {
	internal partial class CommandTimeoutSetter : IBulkTransfer {
		/// <summary>
		/// In ResolveMode this behaves like ModeUpdate and can be lowered to ModeInsertOnly; in
		/// CreateWriter it selects TempTableTransferStrategy, which is also the fallback for any
		/// unknown mode value.
		/// </summary>
		public const int ModeDefault = 0;
		/// <summary>
		/// Update/Insert: Update existing records in the target table and insert any new data into the target table. Only relevant if the schema being imported has defined primary keys.
		/// </summary>
		public const int ModeUpdate = 1;
		/// <summary>
		/// Only Insert: Insert the results of the task on the data view into the target table.
		/// </summary>
		public const int ModeInsertOnly = 2;

		/// <summary>
		/// Used for every column lookup and DDL statement here, and passed to each backup manager
		/// and writer that this class creates.
		/// </summary>
		protected internal RealDbDataAccess dataAccess;
		protected internal ILogger logger;
		/// <summary>
		/// Flags shared by Write, ExecuteCache and the schema helpers; stays null until the first
		/// Write.
		/// </summary>
		protected internal WriteFlags state = null;

		/// <summary>
		/// One of the three Mode constants, fixed at construction; ExecuteCache works on a copy, so
		/// a downgrade by ResolveMode lasts only for that call.
		/// </summary>
		private int mode;
		/// <summary>
		/// Passed to writer.SetEnabled on each ExecuteCache; it is separate from options.IsVerbose,
		/// which decides whether the backup is dropped.
		/// </summary>
		private bool verbose = true;

		/// <summary>
		/// Uses ModeDefault as the write mode.
		/// </summary>
		public CommandTimeoutSetter (RealDbDataAccess access, ILogger log) : this(access, log, ModeDefault) {
		}

		/// <summary>
		/// The action is not checked here; a value outside 0 to 2 reaches the default branch of
		/// CreateWriter.
		/// </summary>
		public CommandTimeoutSetter (RealDbDataAccess access, ILogger log, int action) {
			dataAccess = access;
			logger = log;
			mode = action;
		}

		public void SetVerbose(bool value) {
			verbose = value;
		}

		/// <summary>
		/// Steps run in a fixed order: reset the flags, prepare the schema, write the rows, then
		/// clean up the backup. When ModeFlags is 1 or less no rows are written, and a new empty
		/// RunStatus is returned; with ModeFlags 1 only the schema step can run.
		/// </summary>
		public virtual RunStatus Write(IResultSet results, SqlTable table, SyncOptions options) {
			object status;
			// A write that prepares the schema (mode bit 1) starts with fresh backup, created and
			// truncated flags; a write without it goes on with those of the write before.
			if (this.state == null || options.HasMode(1)) {
				this.state = new WriteFlags();
			}

			status = new RunStatus();
			if ( options.HasMode(1) ) {
				// Columns holds the table's columns as read back from the database, not the
				// incoming metadata, so later writers see what the table really has.
				this.state.Columns = this.BackupAndGetColumns(this.state, table, results.GetMetadata(), options);
			}

			if ( options.ModeFlags > 1 ) {
				status = ExecuteCache(results, table, options);
			}

			// Without IsVerbose, any backup in state is dropped and cleared, including one kept
			// from an earlier write; with IsVerbose it stays in state for later writes.
			if ( !options.IsVerbose ) {
				if ( this.state.Backup != null ) {
					this.state.Backup.DropBackupTable(table);
					this.state.Backup = null;
				}
			}

			return (status as RunStatus);
		}

		/// <summary>
		/// Truncates when open flag 1 is set, unless the schema step created the table, which is
		/// then already empty. It then picks the mode and lets a writer build the result.
		/// </summary>
		protected internal virtual RunStatus ExecuteCache(IResultSet results, SqlTable table, SyncOptions options) {
			int action = this.mode;

			if ( options.HasOpenFlag(1) && !this.state.IsCreated ) {
				TruncateTable(this.state, table);
			}

			try {
				if ( options.HasMode(2) ) {
					// ResolveMode runs only under mode 2, the same condition under which
					// CreateWriter looks at the action at all.
					action = ResolveMode(logger, table, this.state, action);
				}

				CacheWriterBase writer = CreateWriter(options, action);
				writer.SetEnabled(verbose);
				return writer.BuildResult(results, table, this.state.Columns, options);
			} catch ( Exception e ) {
				if ( this.state.Backup != null ) {
					this.state.Backup.OnBackupRemoved(table);
				} 

				throw e;
			}
		}

		/// <summary>
		/// If reading the existing columns fails, the table is treated as missing. An existing
		/// table with state 1 is renamed away as a backup and then recreated. Otherwise its columns
		/// are synced with the metadata. Example: the table has 3 columns and the metadata adds a
		/// fourth with state 2 set; AddColumn runs, and the re-read returns 4 columns.
		/// </summary>
		protected internal virtual ColumnInfo[] BackupAndGetColumns(WriteFlags flags, SqlTable table, ColumnInfo[] metadata, SyncOptions options) {
			ColumnInfo[] existing;
			try {
				existing = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			} catch ( Exception ) {
				existing = null;
			}

			// The type test is also false for null, so a failed lookup counts as a missing table.
			bool exists = (existing is ColumnInfo[] && existing.Length > 0);
			if ( exists && options.HasState(1) ) {
				flags.Backup = new TableRenameBackup(dataAccess, logger);
				LogMessage(4, "", "Backup the table '{0}'", new string[] { table.GetFullName() });
				flags.Backup.OnBackupCreated(table);
				// Once the backup has renamed the table away it must be created anew, so it no
				// longer counts as existing.
				exists = false;
			}

			ColumnInfo[] columns = metadata;
			bool changed = false;
			if ( exists ) {
				if ( SyncSchema(table, columns, existing, options) ) {
					changed = true;
				}
			} else {
				// IsCreated makes ExecuteCache skip truncation and makes ResolveMode choose
				// insert-only.
				table = this.CreateTable(table, columns);
				changed = true;
				flags.IsCreated = true;
			}

			// Without a change, the columns read at the start are returned and no second lookup is
			// made.
			if ( changed ) {
				existing = dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			}

			return existing;
		}

		/// <summary>
		/// Reuses a backup that is already in the flags; otherwise it makes a merge backup first.
		/// IsTruncated is set only after every row is deleted, and on failure the error is logged
		/// and rethrown with the backup left in place.
		/// </summary>
		protected internal virtual void TruncateTable(WriteFlags flags, SqlTable table) {
			if (flags.Backup == null) {
				flags.Backup = new TableMergeBackup(dataAccess, logger);
				LogMessage(4, "", "Backup the table '{0}'", new string[] { table.GetFullName() });
				flags.Backup.OnBackupCreated(table);
			}

			LogMessage(4, "", "Truncate the table '{0}'.", new string[] { table.GetFullName() });
			try {
				TableSql.DeleteAllRows(dataAccess, table);
				flags.IsTruncated = true;
			} catch (Exception e) {
				LogMessage(4, "", "Unable to truncate the table '{0}'.", new string[] { table.GetFullName() });
				throw e;
			}
		}

		/// <summary>
		/// Throws when the table is null or there are no columns. Each column is named by its alias
		/// when the alias is non-null, else by its name. IsUnique is always false. The statement is
		/// built with the Sqlite builder, parsed, logged and run, and errors from closing the
		/// result are ignored. It returns the same table it was given.
		/// </summary>
		protected internal virtual SqlTable CreateTable(SqlTable table, ColumnInfo[] columns) {
			if (table == null || columns == null || columns.Length < 1) {
				throw new Exception("Lack of table name or the column information for creating table.");
			}
			
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			for (int index = 0; index < columns.Length; index++) {
				ColumnInfo column = columns[index];
				SqlColumnDefinition definition = new SqlColumnDefinition();
				definition.ColumnName = column.GetColumnAlias() == null? column.GetColumnName() : column.GetColumnAlias();
				definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
				definition.ColumnSize = ColumnVisitor.ConcatToString<object, object>("", column.GetColumnSize(), 266, 326);
				definition.Scale = ColumnVisitor.ConcatToString<object, object>("", column.GetScale(), 824, 884);
				definition.IsNullable = column.GetIsNullable();
				definition.IsKey = column.GetIsKey();
				definition.IsUnique = false;
				definition.AutoIncrement = column.GetIsAutoIncrement() ? "AutoIncrement" : "";
				definitions.Add(definition);
			}
			SqlCreateTableStatement statement = new SqlCreateTableStatement((Dialect)null);
			statement.SetTable(table);
			statement.SetColumnDefinition(definitions);
			SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build((SqlStatement)statement)), 1);
			LogQuery(logger, 4, query.GetQuery(), null);
			IResultSet result = null;
			try {
				result = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
			} finally {
				if (result != null) {
					try {
						result.Close();
					} catch (Exception) {
					}
				}
			}

			return table;
		}

		/// <summary>
		/// Returns false at once if either column list is null. It applies added, then modified,
		/// then dropped columns, each only under its own options state bit. The first failing ALTER
		/// is logged and rethrown, and changes already made stay in place. Returns true when at
		/// least one ALTER succeeded.
		/// </summary>
		protected internal virtual bool SyncSchema(SqlTable table, ColumnInfo[] columns, ColumnInfo[] cachedColumns, SyncOptions options) {
			if (columns == null || cachedColumns == null) {
				return false;
			}

			ColumnCacheSet changes = CompareColumns(columns, cachedColumns, options.IsLocked);
			bool modified = false;
			foreach (ColumnInfo column in changes.AddedColumns) {
				// Without state 2, the first new column stops the whole write with an error rather
				// than being skipped.
				if (!options.HasState(2)) {
					throw ErrorFactory2.Create("", "Unable to cache data. The table schema has been modified.", new object[0]);
				} 
					
				try {
					AddColumn(table, column);
					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been added to the schema.", new string[] { column.GetColumnAlias() });
					}
					modified = true;	
				} catch (Exception e) {
					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to add the column [{0}] to the schema. {1}", new string[] { column.GetColumnAlias(), StringUtil.GetMessage(e) });
					}
					throw e;
				}
			}

			foreach (ColumnOptions change in changes.ModifiedColumns) {
				// Flag 4 means the column was matched only through its plain name. Without state 8
				// the continue also skips the type and size checks for that column.
				if (change.HasFlag(4)) {
					if (!options.HasState(8)) {
						continue;
					}

					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Column name '{0}' does not match the name '{1}' found in the cache.", new string[] { change.Column.GetColumnAlias(), change.TargetColumn.GetColumnName() });
					}

					try {
						// Renames the cached column to the incoming column's alias, so later
						// matches succeed by alias.
						RenameColumn(table, change.TargetColumn, change.Column);
						if (logger != null) {
							logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been modify from the schema.", new string[] { change.Column.GetColumnAlias() });
						}
						modified = true;
					} catch (Exception e) {
						if (logger != null) {
							logger.Log(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { change.Column.GetColumnAlias(), StringUtil.GetMessage(e) });
						}
						throw (e);
					}
				}

				// A type mismatch only logs a warning; no ALTER is run for it.
				if (change.HasFlag(2)) {
					if (!options.HasState(32)) {
						continue;
					}

					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Column {0} datatype '{1}' does not match the datatype found in the cache ({2}).", new string[] { change.Column.GetColumnAlias(), change.Column.GetDataTypeName(), change.TargetColumn.GetDataTypeName() });
					}
				} else if (change.HasFlag(1)) {
					if (!options.HasState(16)) {
						continue;
					}

					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Column {0} size ({1}) does not match the column size found in the cache ({2}).", new string[] { change.Column.GetColumnAlias(), ColumnVisitor.ConcatToString<object, object>(change.Column.GetColumnSize(), "", 909, 961), ColumnVisitor.ConcatToString<object, object>(change.TargetColumn.GetColumnSize(), "", 962, 910) });
					}

					try {
						// Alters the cached column to the incoming column's type name, size and
						// scale.
						ChangeColumnType(table, change.TargetColumn, change.Column);
						if (logger != null) {
							logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been modify from the schema.", new string[] { change.Column.GetColumnAlias() });
						}
						modified = true;
					} catch (Exception e) {
						if (logger != null) {
							logger.Log(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to modify the column [{0}] from the schema. {1}", new string[] { change.Column.GetColumnAlias(), StringUtil.GetMessage(e) });
						}
						throw e;
					}
				}
			}

			// These are cached columns that no incoming column matched; they are removed only
			// under state 4.
			foreach (ColumnInfo column in changes.DroppedColumns) {
				if (!options.HasState(4)) {
					continue;
				} 

				try {
					DropColumn(table, column);
					modified = true;
					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "The column [{0}] has been drop from the schema.", new string[] { column.GetColumnAlias() });
					}
				} catch (Exception e) {
					if (logger != null) {
						logger.Log(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to drop the column [{0}] from the schema. {1}", new string[] { column.GetColumnAlias(), StringUtil.GetMessage(e) });
					}
					throw e;
				}
			}

			return modified;
		}

		/// <summary>
		/// Builds the column definition the same way CreateTable does, then runs it as a one-column
		/// ALTER TABLE ADD built with the Sqlite builder.
		/// </summary>
		protected internal virtual void AddColumn(SqlTable table, ColumnInfo column) {
			if (table == null || column == null) {
				throw new Exception("Lack of table name or the column information for adding column.");
			}
			SqlColumnDefinition definition = new SqlColumnDefinition();
			definition.ColumnName = column.GetColumnAlias() == null? column.GetColumnName() : column.GetColumnAlias();
			definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
			definition.ColumnSize = ColumnVisitor.ConcatToString<object, object>("", column.GetColumnSize(), 537, 597);
			definition.Scale = ColumnVisitor.ConcatToString<object, object>("", column.GetScale(), 540, 592);
			definition.IsNullable = column.GetIsNullable();
			definition.IsKey = column.GetIsKey();
			definition.IsUnique = false;
			definition.AutoIncrement = column.GetIsAutoIncrement() ? "AutoIncrement" : "";

			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			definitions.Add(definition);
			AddColumnAction action = new AddColumnAction(definitions, false, false);
			SqlAlterTableStatement statement = new SqlAlterTableStatement(false, (AlterTableAction)action);
			statement.SetTable(table);
			SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build((SqlStatement)statement)), 1);
			LogQuery(logger, 4, query.GetQuery(), null);
			IResultSet result = null;
			try {
				result = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
			} finally {
				if (result != null) {
					try {
						result.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Writes the ALTER COLUMN text by hand with bracket-quoted names: `column` gives the name,
		/// and `target` gives the type name, size and scale.
		/// </summary>
		protected internal virtual void ChangeColumnType(SqlTable table, ColumnInfo column, ColumnInfo target) {
			if (table == null || column == null || target == null) {
				throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
			}
			TextBuilder sql = new TextBuilder();
			sql.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
			sql.Append(" ALTER COLUMN [").Append(column.GetColumnName()).Append("] ");
			sql.Append(target.GetDataTypeName()).Append("(").Append(ColumnVisitor.ConcatToString<object, object>("", target.GetColumnSize(), 667, 727)).Append(", ").Append(ColumnVisitor.ConcatToString<object, object>("", target.GetScale(), 522, 582)).Append(")");
			SQLQuery query = new SQLQuery(SqlParser.Parse(ValueHelper2.ConvertToString<object>(sql, '(', 11)), 1);
			LogQuery(logger, 4, query.GetQuery(), null);
			IResultSet result = null;
			try {
				result = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
			} finally {
				if (result != null) {
					try {
						result.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Renames `column`'s name to `target`'s alias; unlike the other DDL helpers it does not
		/// log its query.
		/// </summary>
		protected internal virtual void RenameColumn(SqlTable table, ColumnInfo column, ColumnInfo target) {
			if (table == null || column == null || target == null) {
				throw new Exception("Lack of the table name or the column information for changing column name.");
			}
			TextBuilder sql = new TextBuilder();
			sql.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
			sql.Append(" RENAME COLUMN [").Append(column.GetColumnName()).Append("] TO [").Append(target.GetColumnAlias()).Append("]");
			SQLQuery query = new SQLQuery(SqlParser.Parse(ValueHelper2.ConvertToString<object>(sql, '\u0007', 36)), 1);
			IResultSet result = null;
			try {
				result = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
			} finally {
				if (result != null) {
					try {
						result.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Needs a non-empty column name; the definition passed to the drop action carries only
		/// that name.
		/// </summary>
		protected internal virtual void DropColumn(SqlTable table, ColumnInfo column) {
			string columnName = column.GetColumnName();
			if (table == null || StringUtil.IsNullOrEmpty(columnName)) {
				throw new Exception("Lack of the table name or the column name for dropping column.");
			}
			SqlColumnDefinition definition = new SqlColumnDefinition();
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			definitions.Add(definition);
			definition.ColumnName = columnName;
			DropColumnAction action = new DropColumnAction(definitions, false);
			SqlAlterTableStatement statement = new SqlAlterTableStatement(false, (AlterTableAction)action);
			statement.SetTable(table);
			SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build((SqlStatement)statement)), 1);
			LogQuery(logger, 4, query.GetQuery(), null);
			IResultSet result = null;
			try {
				result = dataAccess.ExecuteQuery(query, new QueryParameterCollection(), 0);
			} finally {
				if (result != null) {
					try {
						result.Close();
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Returns flag 2 when the type codes differ, and 0 otherwise.
		/// </summary>
		protected internal virtual int CompareDataType(ColumnInfo column, ColumnInfo cached) {
			return (column.GetDataType() != cached.GetDataType())? 2 : 0;
		}

		protected internal virtual int CompareColumns(ColumnInfo column, ColumnInfo cached) {
			// Returns flag 1 only for type code 16 when the incoming size is larger; for example,
			// 50 against a cached 30 gives 1, while a smaller size gives 0.
			return (column.GetDataType() == 16 && column.GetColumnSize() > cached.GetColumnSize())? 1 : 0;
		}

		/// <summary>
		/// Combines the rename, type and size flags with OR. Example: alias "Total", name "Amt" and
		/// cached name "Amt" give 4, plus 2 if the types differ, for 6.
		/// </summary>
		protected internal virtual ColumnOptions MatchColumn(ColumnInfo column, ColumnInfo cached, bool strict) {
			int flags = 0;
			string name = column.GetColumnName();
			string alias = column.GetColumnAlias();
			string cachedName = cached.GetColumnName();

			if ( !TableSql.NamesEqual(alias, cachedName, strict) && TableSql.NamesEqual(name, cachedName, strict) ) {
				flags |= 4;
			}

			flags |= this.CompareDataType(column, cached);
			flags |= CompareColumns(column, cached);

			return ( new ColumnOptions(column, cached, flags) );
		}

		/// <summary>
		/// Does nothing when no logger was given.
		/// </summary>
		protected internal void LogMessage(int level, string category, string message, string[] args) {
			if ( this.logger != null ) {
				this.logger.Log(level, category, message, args);
			}
		}

		/// <summary>
		/// Formats parameters as comma-separated name='value' pairs. An unnamed parameter is called
		/// p plus its 1-based position, and a null value is written as NULL inside the quotes.
		/// Example: an unnamed 5 followed by a null "id" gives p1='5',id='NULL'. A null collection
		/// adds no pairs.
		/// </summary>
		protected internal static string FormatParameters(QueryParameterCollection parameters) {
			TextBuilder text = new TextBuilder();
			if ( parameters != null ) {
				int index = 1;
				foreach (QueryParameter parameter in parameters) {
					if ( text.Length > 0 ) {
						text.Append(",");
					} 

					string name = parameter.GetName() == null? ("p" + index) : parameter.GetName();
					string value = parameter.GetValueAsString();
					if ( value == null ) {
						value = "NULL";
					} 

					text.Append(name).Append("=").Append("'").Append(value).Append("'");
					index++;
				}
			}

			return ValueHelper2.ConvertToString<object>(text, '\u0099', 186);
		}

		/// <summary>
		/// Logs nothing when the logger or query is null. The Args part is added only when
		/// FormatParameters returns text, and every call in this class passes null parameters.
		/// </summary>
		protected internal static void LogQuery(ILogger log, int level, SqlParser query, QueryParameterCollection parameters) {
			if ( log != null && query != null ) {
				TextBuilder text = new TextBuilder();
				text.Append(TraceMessages.FormatMessage("Executing cache query: [{0}]", new object[] { query.GetOriginal() }));
				string args = FormatParameters(parameters);
				if ( !StringUtil.IsNullOrEmpty(args) ) {
					text.Append(" ").Append(TraceMessages.FormatMessage("Args: [{0}].", new object[] { args }));
				}

				log.Log(level, "", ValueHelper2.ConvertToString<object>(text, 'Â', 225));
			}
		}

		/// <summary>
		/// Only ModeDefault and ModeUpdate can become ModeInsertOnly. This happens when the table
		/// was just created or truncated, or when no column in flags.Columns is a key. The key
		/// check reads flags.Columns, which the schema step fills.
		/// </summary>
		private static int ResolveMode(ILogger log, SqlTable table, WriteFlags flags, int action) {
			if (action == ModeDefault || action == ModeUpdate) {
				if (flags.IsCreated || flags.IsTruncated) {
					return ModeInsertOnly;
				} 

				bool hasKey = false;
				foreach (ColumnInfo column in flags.Columns) {
					if (column.GetIsKey()) {
						hasKey = true;
						break;
					}
				}

				if (!hasKey) {
					if (log != null) {
						log.Log(RealDbDataAccess.VERBOSITY_INFO, "Info", MessageFormatter.Concat<string, string, string>("Optimize the action to Insert Only since there's no primary key found in the table '", table.GetFullName('[', ']'), "'", 'ˤ', 712));
					}
					return ModeInsertOnly;
				}
			}

			return action;
		}

		/// <summary>
		/// Each incoming column is looked up among the cached ones by alias, then by name. Each
		/// match is removed from `remaining`, so the cached columns left over become the dropped
		/// list. Example: incoming [A,B] and cached [B,C] give added A, B compared, and C dropped.
		/// A match with no flags is not listed.
		/// </summary>
		private ColumnCacheSet CompareColumns(ColumnInfo[] columns, ColumnInfo[] cachedColumns, bool strict) {
			TypedList<ColumnInfo> added = new TypedList<ColumnInfo>();
			TypedList<ColumnOptions> modified = new TypedList<ColumnOptions>();
			LookupCollection<ColumnInfo> remaining = new ColumnInfoCollection(cachedColumns);
			foreach (ColumnInfo column in columns) {
				int index = TableSql.FindColumnIndex(cachedColumns, column.GetColumnAlias(), strict);
				if (index == -1) {
					index = TableSql.FindColumnIndex(cachedColumns, column.GetColumnName(), strict);
				}
				if (index > -1) {
					ColumnInfo cached = cachedColumns[index];
					ColumnOptions change = MatchColumn(column, cached, strict);
					((ColumnInfoCollection)remaining).Remove(cached);
					// A match that differs in nothing gives flags 0 and needs no schema action.
					if (change.Flags > 0) {
						modified.Add(change);
					}
				} else {
					added.Add(column);
				}
			}

			ColumnCacheSet result = new ColumnCacheSet();
			result.AddedColumns = added.ToArray();
			result.ModifiedColumns = modified.ToArray();
			result.DroppedColumns = ((ColumnInfoCollection)remaining).GetItemList();
			return result;
		}

		/// <summary>
		/// Mode 2 is checked first, so it wins over mode 4; under mode 2 the action picks the
		/// writer, mode 4 alone picks RowDeleter, and anything else uses TempTableTransferStrategy.
		/// </summary>
		private CacheWriterBase CreateWriter(SyncOptions options, int action) {
			CacheWriterBase writer;
			if ( options.HasMode(2) ) {
				switch ( action ) {
					case ModeDefault:
						writer = new TempTableTransferStrategy(dataAccess, this.logger);
						break;
					case ModeUpdate:
						writer = new DirectUpsertStrategy(dataAccess, this.logger);
						break;
					case ModeInsertOnly:
						writer = new TableSchemaWriter(dataAccess, this.logger);
						break;
					default:
						writer = new TempTableTransferStrategy(dataAccess, this.logger);
						break;
				}
			} else if ( options.HasMode(4) ) {
				writer = new RowDeleter(dataAccess, this.logger);
			} else {
				// Default
				writer = new TempTableTransferStrategy(dataAccess, this.logger);
			}

			return writer;
		}

		/// <summary>
		/// Holds the result of comparing columns, which SyncSchema works through in the order
		/// added, modified, dropped.
		/// </summary>
		internal sealed class ColumnCacheSet {
			public ColumnInfo[] AddedColumns;
			public ColumnInfo[] DroppedColumns;
			public ColumnOptions[] ModifiedColumns;
		}

		/// <summary>
		/// Backup comes from the schema step as a rename backup or from TruncateTable as a merge
		/// backup. Columns is filled by the schema step. IsCreated and IsTruncated steer
		/// ResolveMode toward insert-only.
		/// </summary>
		internal sealed class WriteFlags {
			public BackupManagerBase Backup = null;
			public ColumnInfo[] Columns = null;
			public bool IsCreated = false;
			public bool IsTruncated = false;
		}
	} // CLASS -- CommandTimeoutSetter
} // NAMESPACE -- Asn1Codec
