using SqlFunctions;
using System;
using System.Collections.Generic;

namespace SqlFunctions
{

	/// <summary>
	/// Replicate Data Access Class.
	/// </summary>
	internal sealed class ReplicateCommand : StatementBase
	{

		/// <summary>
		/// A dummy column that represent the replicateTimeCheck column. This column
		/// is used for lastModified time throling replicate.
		/// </summary>
		private static readonly EvdeFen.Sql.SqlGeneralColumn NoTimeColumn = new EvdeFen.Sql.SqlGeneralColumn((string)null);

		/// <summary>
		/// The logger.
		/// </summary>
		private EvdeFen.Sql.ILogger logger;

		/// <summary>
		/// An array of Replicate Representators.
		/// </summary>
		private Replicator[] replicators;

		/// <summary>
		/// The specified start date or <tt>null</tt> if not specfified.
		/// </summary>
		private DateValue startDate;

		/// <summary>
		/// The specified end date or <tt>null</tt> if not specfified.
		/// </summary>
		private DateValue endDate;

		/// <summary>
		/// The number of altered records.
		/// </summary>
		private int alteredCount;

		/// <summary>
		/// The number of deleted records.
		/// </summary>
		private int deletedCount;

		/// <summary>
		/// The source data access object.
		/// </summary>
		private EvdeFen.Sql.IDataAccess sourceAccess;

		/// <summary>
		/// The cache data access object.
		/// </summary>
		private EvdeFen.Sql.IDataAccess cacheAccess;

		/// <summary>
		/// Holder for execption that might happen in the prepare.
		/// </summary>
		private Exception prepareError;

		/// <summary>
		/// The replicate statement object.
		/// </summary>
		public ProviderOptions Settings;

		/// <summary>
		/// Indicates the max time span in seconds that the server's datetime can
		/// vary from the system datetime.
		/// </summary>
		public int ToleranceSeconds;

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void Initialize(CacheDataConnection connection, EvdeFen.Sql.SqlParser parser, int behavior)
		{
			try
			{
				this.Settings = ProviderOptions.FromConnectionString(connection.GetConnectionString(false));
				this.Settings.CacheDriver = connection.GetSchemaCache().I();
				this.ToleranceSeconds = 0;
			}
			catch (Exception ex)
			{
				// Errors here are kept and rethrown from PrepareQuery, so base initialization
				// still runs.
				this.prepareError = ex;
			}
			base.Initialize(connection, parser, behavior);
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override void OnPrepare()
		{
			// do nothing
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override void PrepareQuery()
		{
			if (this.prepareError == null)
			{
				// A cache location without a provider is rejected. Having neither of them passes
				// this check.
				if (Utilities.IsNullOrEmpty(this.Settings.CacheProvider) && !Utilities.IsNullOrEmpty(this.Settings.CacheLocation))
				{
					throw ErrorFactory.W("Replicate", "The CacheProvider property is required for REPLICATE commands.", new object[0]);
				}
				this.logger = this.Context.GetLogger();
				this.replicators = this.CreateReplicators(this.ParsedQuery.GetReplicate());
				this.startDate = null;
				if (!Utilities.IsNullOrEmpty(this.Settings.ReplicateStartDate))
				{
					try
					{
						this.startDate = DateValue.Parse(this.Settings.ReplicateStartDate);
					}
					catch (Exception ex)
					{
						string message = ErrorFactory.f("Failed to parse ReplicateStartDate.", new object[0]);
						string format = "Error parsing date value [{0}].";
						System.Exception error = new System.Exception(message + ErrorFactory.f(format, new object[] { this.Settings.ReplicateStartDate }), ex);
						throw error;
					}
				}
				if (!Utilities.IsNullOrEmpty(this.Settings.ReplicateEndDate))
				{
					try
					{
						this.endDate = DateValue.Parse(this.Settings.ReplicateEndDate);
					}
					catch (Exception ex)
					{
						string message = ErrorFactory.f("Failed to parse ReplicateEndDate.", new object[0]);
						string format = "Error parsing date value [{0}].";
						System.Exception error = new System.Exception(message + ErrorFactory.f(format, new object[] { this.Settings.ReplicateEndDate }), ex);
						throw error;
					}
				}
				// With no configured end date, the end is the time of preparation, so slicing
				// stops at "now" as of that moment.
				if (this.endDate == null)
				{
					this.endDate = DateValue.CreateNow();
				}
				// The bounds are converted to UTC here so that they match the column values when
				// convertdatetimetogmt is on.
				if (this.Context.GetBooleanProperty("convertdatetimetogmt", false))
				{
					if (this.startDate != null)
					{
						this.startDate = this.startDate.ToUtcValue();
					}
					if (this.endDate != null)
					{
						this.endDate = this.endDate.ToUtcValue();
					}
				}
				if (this.ParsedQuery.GetCache().IsSkipDeleted())
				{
					this.Settings.SkipDeleted = true;
				}
				EvdeFen.Sql.IDataAccess access = this.Context.CreateCacheDataAccess(true);
				// A provider that allows several connections gets a connected, dedicated cache
				// access. Otherwise the shared access is used, and it is left open in ClearState.
				if (access.GetDbOption().AllowMultipleConnections)
				{
					this.cacheAccess = access;
					this.cacheAccess.Connect();
				}
				else
				{
					this.cacheAccess = this.Context.CreateCacheDataAccess(false);
				}
				// With no separate status provider or connection, status records are written
				// through the cache access itself.
				if (Utilities.IsNullOrEmpty(this.Settings.CacheStatusProvider) && Utilities.IsNullOrEmpty(this.Settings.CacheStatusConnection))
				{
					this.sourceAccess = this.cacheAccess;
				}
				else if (Utilities.EqualsIgnoreCase(this.Settings.CacheStatusProvider, this.Settings.CacheProvider) && Utilities.EqualsIgnoreCase(this.Settings.CacheStatusConnection, this.Settings.CacheDriver))
				{
					if (this.cacheAccess.GetDbOption().AllowMultipleConnections)
					{
						ExtraInfoMap options = new ExtraInfoMap();
						options.a("providername", this.Settings.CacheStatusProvider);
						options.a("connectionstring", this.Settings.CacheStatusConnection);
						this.sourceAccess = new dbops.RealDbDataContextFactory(this.logger).Create(this.Settings.CacheStatusProvider, options);
						this.sourceAccess.Connect();
					}
					else
					{
						this.sourceAccess = this.cacheAccess;
					}
				}
				else
				{
					// Any missing status provider or connection value falls back to the cache
					// value before the separate access is created.
					if (Utilities.IsNullOrEmpty(this.Settings.CacheStatusProvider))
					{
						this.Settings.CacheStatusProvider = this.Settings.CacheProvider;
					}
					if (Utilities.IsNullOrEmpty(this.Settings.CacheStatusConnection))
					{
						this.Settings.CacheStatusConnection = this.Settings.CacheDriver;
					}
					ExtraInfoMap options = new ExtraInfoMap();
					options.a("providername", this.Settings.CacheStatusProvider);
					options.a("connectionstring", this.Settings.CacheStatusConnection);
					this.sourceAccess = new dbops.RealDbDataContextFactory(this.logger).Create(this.Settings.CacheStatusProvider, options);
					this.sourceAccess.Connect();
				}
			}
			else
			{
				throw this.prepareError;
			}
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override void MarkStart()
		{
			base.MarkStart();
			if (this.logger != null)
			{
				this.logger.Log(2, "", MessageCatalog.Format("Executing query: [{0}].", new object[1]
				{
					this.ParsedQuery.GetOriginal()
				}));
			}
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
		{
			string cacheId = null;

			this.alteredCount = 0;
			this.deletedCount = 0;

			try
			{
				///////////////////////////////
				// Register a cache entry for this process
				///////////////////////////////
				cacheId = QueryCache.GetOrAddId(this, DateValue.CreateNow());

				///////////////////////////////
				// Enable the cache entry
				///////////////////////////////
				QueryCache.SetEnabled(cacheId, true);

				Replicator[] list = this.replicators;
				int index = 0;
				// Tables are processed one at a time, each under its own lock. A table that is
				// locked elsewhere is logged and skipped, and its counts still add in as zero.
				while (index < list.Length)
				{
					Replicator replicator = list[index];
					StatusSink tableLock = null;

					try
					{
						tableLock = this.AcquireLock(replicator.GetDestinationTable());
						replicator.Execute(cacheId);
					}
					catch (ReplicateBusyException)
					{
						if (this.logger != null)
						{
							this.logger.Log(1, "", MessageCatalog.Format("The [{0}] cache table is locked.", new object[1]
							{
								replicator.GetDestinationTable().GetName()
							}));
						}
					}
					finally
					{
						this.ReleaseLock(tableLock);
					}
					// Counts are read after the lock is released, and they also cover a replicator
					// that was skipped or whose counters were reset.
					this.alteredCount += replicator.GetAlteredCount();
					this.deletedCount += replicator.GetDeletedCount();
					index++;
				}

				return new EmptyDataReader(this.alteredCount);
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, "", "Replication Failed. Error: " + ErrorFormatter.k(ex));
				}
				throw ex;
			}
			finally
			{
				///////////////////////////////
				// Remove the cache entry for this process
				///////////////////////////////
				QueryCache.Remove(cacheId);
			}
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet result)
		{
			if (this.logger != null)
			{
				string message = MessageCatalog.Format("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[4]
				{
					this.ParsedQuery.GetOriginal(),
					this.deletedCount,
					this.alteredCount,
					SystemHelper.NowUnixMillis() - this.StartTime
				});
				this.logger.Log(1, "", message);
			}
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override void ClearState()
		{
			// The status access is disconnected only when it is a separate object. When it is
			// shared, the cache access below owns the connection.
			if (this.sourceAccess != null && this.cacheAccess != this.sourceAccess)
			{
				try
				{
					this.sourceAccess.Disconnect();
				}
				catch (Exception)
				{
				}
				this.sourceAccess = null;
			}
			if (this.cacheAccess.GetDbOption().AllowMultipleConnections)
			{
				this.cacheAccess.Disconnect();
				this.cacheAccess = null;
			}
			base.ClearState();
		}

		/// <summary>
		/// Returns an array of columns that is required for replication time validation.
		/// </summary>
		/// <param name="table">The table that holds the columns.</param>
		/// <returns>An array of columns that is required for replication time validation.</returns>
		protected internal string[] GetTimeCheckColumns(EvdeFen.Sql.SqlTable table)
		{
			string configured = Utilities.ValueOrDefault(this.Context.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
			string shared = Utilities.JoinStrings(";", MySqlDbOptions.optionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.SharedTimestampColumns, new string[1]
			{
				""
			}));
			ExpressionList<string> columns = new ExpressionList<string>();
			try
			{
				// Configured columns come before shared ones, and the first column present in the
				// table wins. A parse error is logged, and only the columns added before it are
				// returned.
				ExpressionList<string> configuredColumns = ParseColumnList(configured, table.GetName(), ',');
				ExpressionList<string> sharedColumns = ParseColumnList(shared, table.GetName(), ';');
				columns.AddRange(configuredColumns);
				columns.AddRange(sharedColumns);
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(2, "", MessageCatalog.Format("Warning: {0}", new object[1]
					{
						Utilities.GetMessage(ex)
					}));
				}
			}
			return columns.ToTypedArray(typeof(string));
		}

		/// <summary>
		/// Utility method for executing a select query on a cache data access object with specific query parameters.
		/// </summary>
		/// <param name="executor">The cache data access object.</param>
		/// <param name="parameters">The query parameter collection.</param>
		/// <returns>The result set.</returns>
		protected internal EvdeFen.Sql.IResultSet ExecuteCache(CacheStatementExecutor executor, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			EvdeFen.Sql.IResultSet result = executor.Execute(parameters);
			return result;
		}

		/// <summary>
		/// Validates the result produced by a replicate row.
		/// </summary>
		/// <param name="table">The replicated table.</param>
		/// <param name="request">The replicate execution information.</param>
		/// <param name="rows">The number of affected rows.</param>
		/// <param name="time">The time that gets marked in the replicate status table.</param>
		private void SaveStatus(EvdeFen.Sql.SqlTable table, ReplicateRequest request, int rows, DateValue time)
		{
			SyncStatusStore status = new SyncStatusStore(this.sourceAccess);
			// The last modification time is chosen in this order: the time reported by the
			// replicate, then the slice's upper bound, then the run time. The run time is used
			// only when time-check columns are configured and rows were affected.
			if (Utilities.IsNullOrEmpty(request.ErrorMessage))
			{
				if (request.PickedTime != null)
				{
					status.LastModTime = request.PickedTime;
				}
				if (status.LastModTime == null)
				{
					if (request.MaxTime != null)
					{
						status.LastModTime = request.MaxTime;
					}
				}
				if (status.LastModTime == null)
				{
					string[] columns = this.GetTimeCheckColumns(table);
					if (columns.Length > 0 && request.AffectedRows > 0)
					{
						status.LastModTime = time;
					}
				}
				// An "S" status stores the row count in Info. An "E" status stores the error text
				// instead.
				status.Status = "S";
				status.Info = "Records affected: " + rows;
			}
			else
			{
				status.Status = "E";
				status.Info = request.ErrorMessage;
			}
			status.syncKey = table.GetName();
			// rows is the running total across all slices of this replicator, not just the last
			// slice.
			status.AffectedRows = rows;
			status.LastRunTime = time;
			status.Save();
		}

		/// <summary>
		/// Retrieves the replicate metadata of the specified table.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <returns>The replicate metadata of the table.</returns>
		private SyncStatusStore LoadStatus(EvdeFen.Sql.SqlTable table)
		{
			SyncStatusStore status = new SyncStatusStore(this.sourceAccess);
			status.syncKey = table.GetName();
			status.Load();
			return status;
		}

		/// <summary>
		/// Returns an array of required Replicate Representators.
		/// </summary>
		/// <param name="statement">The replicate statement.</param>
		/// <returns>Returns an array of required Replicate Representators.</returns>
		private Replicator[] CreateReplicators(EvdeFen.Sql.SqlReplicateStatement statement)
		{
			ExpressionList<Replicator> list = new ExpressionList<Replicator>();
			EvdeFen.Sql.SqlTable table;
			// Replicate-all takes every table and view from the context. An explicit include list
			// or a query is used otherwise, and a single table is used only when neither is given.
			if (statement.IsReplicateAllQuery())
			{
				EvdeFen.Sql.TableInfo[] tables = this.Context.GetTables(null, null, null);
				if (tables != null)
				{
					int index = 0;
					while (index < tables.Length)
					{
						EvdeFen.Sql.TableInfo info = tables[index];
						table = new EvdeFen.Sql.SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
						list.Add(new TableReplicator(this, table));
						index++;
					}
				}
				EvdeFen.Sql.TableInfo[] views = this.Context.GetViews(null, null, null);
				if (views != null)
				{
					int index = 0;
					while (index < views.Length)
					{
						EvdeFen.Sql.TableInfo info = views[index];
						table = new EvdeFen.Sql.SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
						list.Add(new TableReplicator(this, table));
						index++;
					}
				}
			}
			else if (statement.GetIncludedTables().Size() > 0)
			{
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> included = statement.GetIncludedTables().GetEnumerator())
				{
					while (included.MoveNext())
					{
						EvdeFen.Sql.SqlTable includedTable = included.Current;
						list.Add(new TableReplicator(this, includedTable));
					}
				}
			}
			else if (statement.GetCacheStatement() != null)
			{
				list.Add(new QueryReplicator(this, statement.GetTableName(), statement.GetCacheStatement()));
			}
			else if (statement.GetCacheStatement() == null)
			{
				list.Add(new TableReplicator(this, statement.GetTable()));
			}
			// Replicators are initialized before exclusions are applied, because column exclusion
			// needs each replicator's column list.
			using (ItemEnumerator<Replicator> cursor = list.GetCursor())
			{
				while (cursor.MoveNext())
				{
					cursor.Current.Initialize();
				}
			}
			// Each configured skip entry is split into catalog, schema and name parts, and it is
			// removed the same way as a table excluded in the statement.
			string[] skipTables = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationSkipTables);
			if (skipTables != null && skipTables.Length > 0)
			{
				int index = 0;
				while (index < skipTables.Length)
				{
					string skipTable = skipTables[index];
					string[] parts = Asn1Codec.IntParser.SplitName(new EvdeFen.Sql.SqlTokenizer(skipTable));
					this.ExcludeTable(list, new EvdeFen.Sql.SqlTable(parts[0], parts[1], parts[2]));
					index++;
				}
			}
			if (statement.GetExcludedTables().Size() > 0)
			{
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> excluded = statement.GetExcludedTables().GetEnumerator())
				{
					while (excluded.MoveNext())
					{
						EvdeFen.Sql.SqlTable excludedTable = excluded.Current;
						this.ExcludeTable(list, excludedTable);
					}
				}
			}
			if (statement.GetExcludedColumns().Size() > 0)
			{
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> excluded = statement.GetExcludedColumns().GetEnumerator())
				{
					while (excluded.MoveNext())
					{
						EvdeFen.Sql.SqlColumn column = excluded.Current;
						EvdeFen.Sql.SqlTable columnTable = column.GetTable();
						// An excluded column must be qualified with its table. An unqualified one
						// fails the whole statement. A qualified column whose table is not
						// replicated is ignored.
						if (columnTable != null && !Utilities.IsNullOrEmpty(columnTable.GetName()))
						{
							ReplicateCommand.Replicator replicator = ReplicateCommand.FindReplicator(list, columnTable);
							if (replicator != null)
							{
								replicator.ExcludeColumn(column.GetColumnName());
							}
						}
						else
						{
							string category = "ReplicateStatement";
							string format = "The '{0}' column name in include expression MUST contains tableName. Such as Table1.Column1";
							string[] arguments = new string[1]
							{
								column.GetColumnName()
							};
							throw new NamedException(category, Utilities.FormatWith(format, arguments));
						}
					}
				}
			}
			ReplicateCommand.Replicator[] result = list.ToArray();
			return result;
		}

		/// <summary>
		/// Lists the columns for the table.
		/// </summary>
		/// <param name="table">The listed table.</param>
		/// <returns>The listed columns of the table.</returns>
		private ColumnInfoCollection ListColumns(EvdeFen.Sql.SqlTable table)
		{
			ColumnInfoCollection columns = new ColumnInfoCollection(this.Context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()));
			return columns;
		}

		/// <summary>
		/// Returns information for all available columns that are referenced by the
		/// specified select statement.
		/// </summary>
		/// <param name="statement">The statement whose columns are needed.</param>
		/// <returns>An information of all avaialble column references by the specified statement.</returns>
		private TypedHashtable<string, ColumnInfoCollection> ListStatementColumns(EvdeFen.Sql.SqlStatement statement)
		{
			TypedHashtable<string, ColumnInfoCollection> columns = this.Context.GetStatementColumns(statement);
			return columns;
		}

		/// <summary>
		/// Returns metadata information for the specified table.
		/// </summary>
		/// <param name="table">The referenced table.</param>
		/// <returns>Metadata information for the specified table of <tt>null</tt> if no such table is found.</returns>
		private EvdeFen.Sql.TableInfo FindTableInfo(EvdeFen.Sql.SqlTable table)
		{
			EvdeFen.Sql.TableInfo[] tables = this.Context.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName());

			if (tables != null && tables.Length > 0)
			{
				return tables[0];
			}
			else
			{
				EvdeFen.Sql.TableInfo[] views = this.Context.GetViews(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (views != null && views.Length > 0)
				{
					return views[0];
				}
				string category = "ListTables";
				string format = "A table could not be found that matches {0}.";
				object[] arguments = new object[1]
				{
					table.GetFullName()
				};
				throw ErrorFactory.W(category, format, arguments);
			}
		}

		/// <summary>
		/// Excludes the specified table from the replicate process.
		/// </summary>
		/// <param name="list">The replicated tables</param>
		/// <param name="table">The table to be excluded from the replicate process.</param>
		private void ExcludeTable(ExpressionList<Replicator> list, EvdeFen.Sql.SqlTable table)
		{
			Replicator replicator = ReplicateCommand.FindReplicator(list, table);
			if (replicator != null)
			{
				list.Remove(replicator);
				if (this.logger != null)
				{
					this.logger.Log(4, "", "Exclude the table '" + table.GetFullName('[', ']') + "'");
				}
			}
			else
			{
				if (this.logger != null)
				{
					this.logger.Log(2, "Warning", "Unable to exclude the table '" + table.GetFullName('[', ']') + "'. No such table included in the current Replication.");
				}
			}
		}

		/// <summary>
		/// Retrieves the minimum common key that is appropriate for the given replicated
		/// statement.
		/// </summary>
		/// <param name="replicator">The replicated statement.</param>
		/// <returns>The minimum common key that is appropriate for the given replicated
		/// 		statement.</returns>
		private DateValue QueryMinTime(Replicator replicator)
		{
			EvdeFen.Sql.SqlColumn column = replicator.GetTimeColumn();
			// Reference comparison with the shared NoTimeColumn marker means that no time column
			// was found for this replicator.
			if ((object)column == (object)NoTimeColumn)
			{
				return null;
			}
			// If no minimum function is configured, the query is not run and the replicate starts
			// with no lower bound.
			string function = MySqlDbOptions.optionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null);
			if (Utilities.IsNullOrEmpty(function))
			{
				return null;
			}
			TextBuilder sql = new TextBuilder();
			sql.TO("SELECT ").TO(function).TO("([").TO(column.GetColumnName()).TO("]) AS [Min] FROM ");
			sql.TO(replicator.GetSourceStatement().GetTable().GetFullName('[', ']'));
			QueryCommandBase command = null;
			EvdeFen.Sql.IResultSet result = null;
			DateValue minTime = null;
			try
			{
				command = new QueryCommandBase();
				command.Initialize(this.Context, EvdeFen.Sql.SqlParser.Parse(sql.ToString()), 1);
				result = this.ExecuteCacheQuery(command);
				if (result.Next())
				{
					minTime = (DateValue)result.GetValue(0, 6);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(2, "", Utilities.GetMessage(ex));
				}
			}
			finally
			{
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (Exception)
					{
					}
				}
				if (command != null)
				{
					try
					{
						command.ClearState();
					}
					catch (Exception)
					{
					}
				}
			}
			return minTime;
		}

		/// <summary>
		/// Validates replicate time tolerance using the given lastModified time of the
		/// replicated table.
		/// </summary>
		/// <param name="last">The last modified time of the replicated table tobe validated in milliseconds</param>
		/// <returns><tt>true</tt> if the time is valid or tolerance checking is not enabled.
		/// 		Otherwise <tt>false</tt> is returned.</returns>
		private bool CanReplicate(DateValue last)
		{
			if (this.Settings.DropExisting || this.Settings.WithTruncate)
			{
				return true;
			}
			if (last == null)
			{
				return true;
			}
			try
			{
				// A difference that cannot be computed allows the replicate to run.
				long difference = DateValue.CreateNow().DifferenceIn(last, 3);
				// Example: with ToleranceSeconds at 0, no difference in seconds is below it, so
				// the check never blocks. It takes effect only when a caller sets a positive
				// value.
				if (difference < (long)this.ToleranceSeconds)
				{
					return false;
				}
			}
			catch (Exception)
			{
			}
			return true;
		}

		/// <summary>
		/// Retrieves the min time stamp issued by the specified replicated statement.
		/// </summary>
		/// <param name="replicator">The replicated statement.</param>
		/// <returns>The min time stamp issued by the replicated statement.</returns>
		private DateValue GetStartTime(Replicator replicator)
		{
			EvdeFen.Sql.SqlColumn column = replicator.GetTimeColumn();
			if ((object)column == (object)NoTimeColumn)
			{
				return null;
			}
			return this.startDate;
		}

		/// <summary>
		/// Returns the max time stamp that should be replicated.
		/// </summary>
		/// <param name="min">The min time stamp.</param>
		/// <param name="minutes">
		/// The time in minutes that the min time stamp issued long.
		/// </param>
		/// <returns>The max time stamp.</returns>
		private DateValue GetIntervalEnd(DateValue min, int minutes)
		{
			if (minutes > 0 && min != null)
			{
				DateValue end = new DateValue(min.ToDateTime());
				end.AddMinutes(minutes);
				// The slice end is returned only while it is strictly before endDate. Otherwise
				// null means the slice runs to the open end, and no further slice follows.
				if (end.CompareTo(this.endDate) < 0)
				{
					return end;
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Executes the given select statement on the specifid statement.
		/// </summary>
		/// <param name="command">The select statement to be executed.</param>
		/// <returns>The query result.</returns>
		private EvdeFen.Sql.IResultSet ExecuteCacheQuery(StatementBase command)
		{
			try
			{
				if (this.logger != null)
				{
					this.logger.Log(1, "", MessageCatalog.Format("Executing cache query: [{0}]", new object[] { command.GetQuery().GetOriginal() }));
				}
				long start = SystemHelper.NowUnixMillis();
				if (command is CacheCommand)
				{
					((CacheCommand)command).SetCacheMode(1);
				}
				EvdeFen.Sql.IResultSet result = command.Execute(new EvdeFen.Sql.QueryParameterCollection());
				if (this.logger != null)
				{
					this.logger.Log(1, "", MessageCatalog.Format("Success: ({0} ms).", new object[] { SystemHelper.NowUnixMillis() - start }));
				}
				return result;
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(1, "", MessageCatalog.Format("Error: {0}", new object[] { Utilities.GetMessage(ex) }));
				}
				throw ex;
			}
		}

		/// <summary>
		/// Executes the actual replicate command.
		/// </summary>
		/// <param name="cacheId">The cache entry of this process.</param>
		/// <param name="request">The replicate execution statement.</param>
		/// <returns>The number of affected records.</returns>
		private int ExecuteDelete(string cacheId, ReplicateRequest request)
		{
			CacheStatementExecutor executor = this.CreateCacheExecutor();
			executor.Initialize(this.Context, request.Query, 1);
			executor.Options.a = false;
			executor.Options.asw = cacheId;
			EvdeFen.Sql.IResultSet result = null;
			try
			{
				result = ExecuteCache(executor, request.CreateParameters());
				ReplicateResult output = new ReplicateResult(result);
				output.Read();
				request.AffectedRows = output.AffectedRows;
				request.ErrorMessage = output.ErrorMessage;
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(1, "", Utilities.GetMessage(ex));
				}
				// When IgnoreDeletedErrors is set, a failed deletion pass is only logged, the
				// count stays at the request's default of 0, and replication goes on.
				if (!this.Settings.IgnoreDeletedErrors)
				{
					throw ex;
				}
			}
			finally
			{
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (Exception)
					{
					}
				}
				try
				{
					executor.ClearState();
				}
				catch (Exception)
				{
				}
			}
			return request.AffectedRows;
		}

		/// <summary>
		/// Executes the actual replicate command using the specified data access.
		/// </summary>
		/// <param name="executor">The execution underlying db access.</param>
		/// <param name="request">The replicate execution information.</param>
		/// <returns>The number of affected rows.</returns>
		private int ExecuteReplicate(CacheStatementExecutor executor, ReplicateRequest request)
		{
			EvdeFen.Sql.IResultSet result = null;
			try
			{
				result = ExecuteCache(executor, request.CreateParameters());
				ReplicateResult output = new ReplicateResult(result);
				output.Read();
				request.PickedTime = output.LastModified;
				request.AffectedRows = output.AffectedRows;
				request.ErrorMessage = output.ErrorMessage;
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(1, "", Utilities.GetMessage(ex));
				}
				throw ex;
			}
			finally
			{
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return request.AffectedRows;
		}

		/// <summary>
		/// Grabs a replication lock for the specified table.
		/// </summary>
		/// <param name="table">The replicated table.</param>
		/// <returns>the lock object.</returns>
		private StatusSink AcquireLock(EvdeFen.Sql.SqlTable table)
		{
			string name = table.GetFullName();
			// The lock is named after the destination's full name, so two replicates into the same
			// cache table are serialized.
			StatusSink tableLock = ReplicateFactory.Create(name, default(ReplicateKind));
			// The wait defaults to 1,200,000 ms (20 minutes) when ReplicateWaitTime is missing or
			// cannot be parsed.
			int waitTime = Utilities.ParseInt(this.Context.GetConnectionProperty("ReplicateWaitTime"), 1200000);
			tableLock.Report(waitTime);
			return tableLock;
		}

		/// <summary>
		/// Releases the given lock.
		/// </summary>
		/// <param name="tableLock">The lock object to be released.</param>
		private void ReleaseLock(StatusSink tableLock)
		{
			if (tableLock != null)
			{
				tableLock.Reset();
			}
		}

		/// <summary>
		/// Creates and returns a new cache executor bound to the cache data access.
		/// </summary>
		/// <returns>A cache executor.</returns>
		private CacheStatementExecutor CreateCacheExecutor()
		{
			CacheStatementExecutor executor = new CacheStatementExecutor();
			if (this.cacheAccess != null)
			{
				executor.SetDataAccess(this.cacheAccess);
			}
			return executor;
		}

		/// <summary>
		/// Parses the given string into a set of internal representators using the specified
		/// delimeter.
		/// </summary>
		/// <param name="text">The string to be parsed.</param>
		/// <param name="tableName">The name of the default table.</param>
		/// <param name="delimiter">The column delimeter.</param>
		/// <returns>An array of internal representators.</returns>
		private static ExpressionList<string> ParseColumnList(string text, string tableName, char delimiter)
		{
			ExpressionList<string> columns = new ExpressionList<string>();
			ConnectionStringParser parser = new ConnectionStringParser(text);
			parser.SetStrictMode(true);
			parser.SetPairSeparator(delimiter);
			ConnectionStringToken token;
			for (token = parser.ReadNextPair(); token != null; token = parser.ReadNextPair())
			{

				// A bare entry applies to every table. A "table=col" entry applies only when the
				// key equals the table name case-insensitively, and its value may list several
				// columns separated by commas.
				if (token.Value == null)
				{
					columns.Add(token.RawKey);
				}
				else if (Utilities.EqualsIgnoreCase(tableName, token.RawKey))
				{
					if (token.Value.Contains(","))
					{
						string[] names = Utilities.SplitString(token.Value, true, ",");

						if (names != null)
						{
							for (int index = 0; index < names.Length; index++)
							{
								columns.Add(names[index]);
							}
						}
					}
					else
					{
						columns.Add(token.Value);
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// Searches the array for the representator for the specified table.
		/// </summary>
		/// <param name="list">The representators array.</param>
		/// <param name="table">The table for which the representator is geing searched.</param>
		/// <returns>The required representator.</returns>
		private static Replicator FindReplicator(ExpressionList<Replicator> list, EvdeFen.Sql.SqlTable table)
		{
			using (ItemEnumerator<Replicator> cursor = list.GetCursor())
			{
				while (cursor.MoveNext())
				{
					Replicator replicator = cursor.Current;
					EvdeFen.Sql.SqlTable candidate = replicator.Table;
					// A null catalog or schema on the searched table acts as a wildcard. The name
					// must always match, case-insensitively, and the first match wins.
					if (table.GetCatalog() != null && !Utilities.EqualsIgnoreCase(table.GetCatalog(), candidate.GetCatalog()) || table.GetSchema() != null && !Utilities.EqualsIgnoreCase(table.GetSchema(), candidate.GetSchema()) || !Utilities.EqualsIgnoreCase(table.GetName(), candidate.GetName()))
					{
						continue;
					}
					else
					{
						return replicator;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Utility class for a replicate process about a given entity.
		/// </summary>
		internal abstract class Replicator
		{
			/// <summary>
			/// The important table of the current replicate process.
			/// </summary>
			public EvdeFen.Sql.SqlTable Table;

			/// <summary>
			/// The replicated table.
			/// </summary>
			protected EvdeFen.Sql.SqlTable SourceTable;

			/// <summary>
			/// The destination table.
			/// </summary>
			protected EvdeFen.Sql.SqlTable DestinationTable;

			/// <summary>
			/// The replicated columns collection.
			/// </summary>
			protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> Columns;

			/// <summary>
			/// The parent class.
			/// </summary>
			protected ReplicateCommand owner;

			/// <summary>
			/// Logger that is participating in the replicate process.
			/// </summary>
			protected EvdeFen.Sql.ILogger logger;

			/// <summary>
			/// The setting object.
			/// </summary>
			protected ProviderOptions settings;

			/// <summary>
			/// The count of ADDED or ALTERED records.
			/// </summary>
			protected int alteredCount;

			/// <summary>
			/// The count of DELETED records.
			/// </summary>
			protected int deletedCount;

			/// <summary>
			/// The column name of the modificationTime. In the case of <tt>null</tt> it
			/// indicates that modificationTime is not supported.
			/// </summary>
			protected EvdeFen.Sql.SqlColumn timeColumn;

			/// <summary>
			/// The parser of the tolerance checking statement.
			/// </summary>
			private EvdeFen.Sql.SqlParser toleranceQuery;

			/// <summary>
			/// Excludes the specified column from the replicate process.
			/// </summary>
			/// <param name="name">The column name.</param>
			public abstract void ExcludeColumn(string name);

			/// <summary>
			/// Returns the table from which deleted records are retrieved.
			/// </summary>
			/// <returns>The table or <tt>null</tt>.</returns>
			public abstract EvdeFen.Sql.SqlTable GetDeletedSourceTable();

			/// <summary>
			/// Returns the statement that selects the replicated rows.
			/// </summary>
			/// <returns>The source statement.</returns>
			public abstract EvdeFen.Sql.SqlStatement GetSourceStatement();

			/// <summary>
			/// Returns the destination table.
			/// </summary>
			/// <returns>The destination table.</returns>
			public abstract EvdeFen.Sql.SqlTable GetDestinationTable();

			/// <summary>
			/// Returns the column used for the modification time.
			/// </summary>
			/// <returns>The modification time column.</returns>
			public abstract EvdeFen.Sql.SqlColumn GetTimeColumn();

			/// <summary>
			/// Returns the column metadata for the specified table.
			/// </summary>
			/// <param name="table">The table.</param>
			/// <returns>The column metadata.</returns>
			protected abstract ColumnInfoCollection GetTableColumns(EvdeFen.Sql.SqlTable table);

			/// <summary>
			/// Constructor for this class.
			/// </summary>
			/// <param name="owner">The parent class.</param>
			/// <param name="table">The important table.</param>
			protected Replicator(ReplicateCommand owner, EvdeFen.Sql.SqlTable table)
			{
				this.owner = owner;
				Table = table;
				logger = this.owner.Context.GetLogger();
				settings = this.owner.Settings;
			}

			/// <summary>
			/// Returns the number of altered (ADDED or UPDATED) records.
			/// </summary>
			/// <returns>The number of the altered records.</returns>
			public int GetAlteredCount()
			{
				int count = alteredCount;
				return count;
			}

			/// <summary>
			/// Returns the number of deleted records.
			/// </summary>
			/// <returns>The number of deleted records.</returns>
			public int GetDeletedCount()
			{
				int count = deletedCount;
				return count;
			}

			/// <summary>
			/// Initializes this replicator.
			/// </summary>
			public virtual void Initialize()
			{
				// The destination is always the bare table name, without catalog or schema.
				this.DestinationTable = new EvdeFen.Sql.SqlTable(Table.GetName());
				this.alteredCount = 0;
				this.deletedCount = 0;
				this.timeColumn = null;
			}

			/// <summary>
			/// Actually executes the REPLICATE Statement on the specified source and
			/// destination.
			/// </summary>
			/// <param name="cacheId">The cache entry of this process.</param>
			/// <returns>The number of altered rows.</returns>
			public int Execute(string cacheId)
			{
				this.alteredCount = 0;
				this.deletedCount = 0;

				EvdeFen.Sql.SqlTable table = this.GetDestinationTable();
				SyncStatusStore status = this.owner.LoadStatus(table);
				DateValue lastModified = status.LastModTime;
				// The tolerance check uses the last run time, not the last modification time. A
				// table that ran fewer than ToleranceSeconds ago is skipped unless DropExisting or
				// WithTruncate is set.
				if (!this.owner.CanReplicate(status.LastRunTime))
				{
					if (this.logger != null)
					{
						this.logger.Log(2, "", "LastModifiedTime, '" + (status.LastModTime == null ? "" : status.LastRunTime.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.");
					}
					return 0;
				}
				// Deleted rows are synced before the replicate step and against the last
				// modification time loaded from the status record, so the delete window is based
				// on the previous run and not on times picked during this one.
				ReplicateRequest deleteRequest = this.CreateDeleteRequest(lastModified);
				if (deleteRequest != null)
				{
					this.deletedCount = this.owner.ExecuteDelete(cacheId, deleteRequest);
				}
				ReplicateRequest request = this.CreateReplicateRequest(lastModified);
				// The status time is taken before each slice runs and is taken again for every
				// later slice, so each saved run time marks the start of the slice it describes.
				DateValue time = DateValue.CreateNow();
				CacheStatementExecutor executor = this.owner.CreateCacheExecutor();
				executor.SetTransform(this.owner.Context.GetConnectionOwner());

				// Only the first request keeps the executor's initial options. Later slices clear
				// the lowest bit of F and g in ConfigureExecutor, so the steps done on the first
				// pass are not repeated.
				this.ConfigureExecutor(executor, cacheId, request, true);
				try
				{
					// The loop continues while each finished slice reports HasMore. A slice whose
					// interval end would reach or pass endDate has no upper bound and ends the
					// loop.
					while (request != null)
					{
						this.alteredCount += this.owner.ExecuteReplicate(executor, request);
						if (!Utilities.IsNullOrEmpty(request.ErrorMessage))
						{
							throw new Exception(request.ErrorMessage);
						}
						// Status is saved after every slice, not once at the end. If a later slice
						// fails, the stored time still reflects the slices already written, and
						// the next run resumes from there.
						this.owner.SaveStatus(table, request, this.alteredCount, time);
						if (request.HasMore)
						{
							request = this.CreateNextRequest(request);
							time = DateValue.CreateNow();
							this.ConfigureExecutor(executor, cacheId, request, false);
						}
						else
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// On failure the error text is stored as an error status with the rows counted
					// so far, and then the exception is rethrown to the caller.
					request.ErrorMessage = Utilities.GetMessage(ex);
					this.owner.SaveStatus(table, request, this.alteredCount, time);
					throw ex;
				}
				finally
				{
					try
					{
						executor.ClearState();
					}
					catch (Exception)
					{
					}
				}
				return this.alteredCount;
			}

			/// <summary>
			/// Returns the transformed source table considering the fact that database,
			/// schema or other replicate settings might affect the given replicate
			/// operation.
			/// </summary>
			/// <param name="table">The table sit is being replicated.</param>
			/// <returns>The new table to be replicated.</returns>
			protected EvdeFen.Sql.SqlTable ResolveSourceTable(EvdeFen.Sql.SqlTable table)
			{
				string catalog = null;
				string schema = null;
				if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false))
				{
					catalog = table.GetCatalog();
				}
				if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
				{
					schema = table.GetSchema();
				}
				EvdeFen.Sql.SqlTable result = new EvdeFen.Sql.SqlTable(catalog, schema, table.GetName());
				return result;
			}

			/// <summary>
			/// Checks whether the replicateTimeCheck column has been specified or not.
			/// </summary>
			/// <returns><tt>true</tt> if the table connected to this repesnetor
			/// 		has replicateTimeCheck column otherwise <tt>false</tt> is returned.</returns>
			private bool UsesInterval()
			{
				// Time slicing is skipped when there is no time column, or when the single source
				// table is listed in IgnoreIntervalsOnInitialReplicate. Multi-table selects always
				// use slicing when a time column exists.
				EvdeFen.Sql.SqlColumn column = this.GetTimeColumn();
				if ((object)column == (object)ReplicateCommand.NoTimeColumn)
				{
					return false;
				}
				EvdeFen.Sql.SqlStatement statement = this.GetSourceStatement();
				if (statement is EvdeFen.Sql.SqlSelectStatement)
				{
					if (((EvdeFen.Sql.SqlSelectStatement)statement).GetTables().Size() > 1)
					{
						return true;
					}
				}
				EvdeFen.Sql.SqlTable table = statement.GetTable();
				// The ignore list is matched case-insensitively against the source table name
				// only, without catalog or schema.
				string name = table.GetName().ToLower();
				string[] ignored = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate);
				if (ignored != null)
				{
					for (int index = 0; index < ignored.Length; index++)
					{
						string ignoredName = ignored[index];
						if (ignoredName.ToLower().Equals(name))
						{
							return false;
						}
					}
				}
				return true;
			}

			/// <summary>
			/// Returns a delete statement object that allows deleted records to be
			/// established.
			/// </summary>
			/// <param name="last">The last known modification time.</param>
			/// <returns>The delete statement.</returns>
			private ReplicateCommand.ReplicateRequest CreateDeleteRequest(DateValue last)
			{
				// Deleted rows are fetched only after a previous run has stored a modification
				// time. A first run copies rows but does not look for deletions.
				if (last == null)
				{
					return null;
				}
				/////////////////////////////
				// CHECK MySQL Database Option Setting
				/////////////////////////////
				if (!MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationSupportDeleted, false))
				{
					return null;
				}
				/////////////////////////////
				// CHECK whether deleted records are skipped
				/////////////////////////////
				if (this.settings.SkipDeleted)
				{
					return null;
				}
				/////////////////////////////
				// CHECK whether a modification time column is available
				/////////////////////////////
				EvdeFen.Sql.SqlColumn column = this.GetTimeColumn();
				if ((object)column == (object)ReplicateCommand.NoTimeColumn)
				{
					return null;
				}
				/////////////////////////////
				// CREATE a getDeleted statement using the available column
				/////////////////////////////
				EvdeFen.Sql.SqlTable table = this.GetDeletedSourceTable();
				if (table == null)
				{
					return null;
				}
				EvdeFen.Sql.TableInfo info = this.owner.FindTableInfo(table);
				// A table whose metadata reports SupportGetDeleted as false is left out. A missing
				// value counts as supported.
				if (info != null && !Utilities.ParseBool(info.GetExtraInfo("SupportGetDeleted"), true))
				{
					return null;
				}
				// The deleted-row window starts at the stored last modification time but never
				// reaches back more than 28 days before now. Example: a last time 40 days ago is
				// clamped to 28 days ago, while one 3 days ago is used as is.
				DateValue since = new DateValue(last.ToDateTime());
				DateValue limit = DateValue.CreateNow();
				limit.AddDays(-28);
				if (since.CompareTo(limit) < 0)
				{
					since = limit;
				}
				EvdeFen.Sql.SqlGetDeletedStatement deleted = new EvdeFen.Sql.SqlGetDeletedStatement(null);
				deleted.SetTable(table);
				EvdeFen.Sql.SqlCriteria criteria = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, new EvdeFen.Sql.SqlValueExpression("@p1"));
				deleted.SetCriteria(criteria);
				EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				EvdeFen.Sql.SqlCacheStatement cache = new EvdeFen.Sql.SqlCacheStatement(null);
				// The delete request reuses the destination table, so deleted rows found at the
				// source are applied to the same cache table the replicate step fills.
				cache.SetTable(this.GetDestinationTable());
				cache.SetCacheStatement(deleted);
				builder.SetStatement(cache);
				ReplicateCommand.ReplicateRequest request = new ReplicateCommand.ReplicateRequest(EvdeFen.Sql.SqlParser.Parse(builder.Build()), since, null, false);
				return request;
			}

			/// <summary>
			/// Returns a replicate statement object that allows modified records
			/// to be returned.
			/// </summary>
			/// <param name="last">The last known modification time.</param>
			/// <returns>The replicate statement.</returns>
			private ReplicateCommand.ReplicateRequest CreateReplicateRequest(DateValue last)
			{
				// A source with no columns, for example a table whose columns were all excluded,
				// makes no request and copies nothing.
				if (this.GetSourceStatement().GetColumns().Size() == 0)
				{
					return null;
				}
				DateValue maxTime = null;
				bool hasMore = false;
				// BIGGER is used when resuming from a stored or configured time, so a row exactly
				// at that time is not copied twice. BIGGER_EQUAL is used only when the start comes
				// from the source minimum, so the oldest row is included.
				EvdeFen.Sql.ComparisonType comparison = EvdeFen.Sql.ComparisonType.BIGGER;
				DateValue minTime;
				// Without time slicing, the whole range after the last time is fetched in one
				// request, and there is no upper bound or second slice.
				if (this.UsesInterval())
				{
					minTime = last;
					if (minTime == null)
					{
						minTime = this.owner.GetStartTime(this);
						if (minTime == null)
						{
							// A null result leaves minTime null, so the request carries no lower
							// bound and copies every row.
							minTime = this.owner.QueryMinTime(this);
							comparison = EvdeFen.Sql.ComparisonType.BIGGER_EQUAL;
						}
					}
					if (minTime != null)
					{
						// Example: with minTime at 10:00 and 60 interval minutes, the first slice
						// covers times above 10:00 up to 11:00, provided 11:00 is still before
						// endDate.
						DateValue intervalEnd = this.owner.GetIntervalEnd(minTime, this.settings.GetIntervalMinutes());
						if (intervalEnd != null)
						{
							hasMore = true;
							maxTime = intervalEnd;
						}
					}
				}
				else
				{
					minTime = last;
				}
				EvdeFen.Sql.SqlCacheStatement cache = new EvdeFen.Sql.SqlCacheStatement(null);
				cache.SetTable(this.GetDestinationTable());
				cache.SetUseTempTable(this.settings.UseTempTable);
				EvdeFen.Sql.SqlStatement source = (EvdeFen.Sql.SqlStatement)this.GetSourceStatement().Clone();
				EvdeFen.Sql.SqlConditionNode lower = null;
				EvdeFen.Sql.SqlConditionNode upper = null;
				EvdeFen.Sql.SqlColumn column = this.GetTimeColumn();
				if ((object)column != (object)ReplicateCommand.NoTimeColumn)
				{
					// The time column may not appear in the user's own WHERE clause. CheckCriteria
					// throws in that case, because the replicate adds its own bounds on that
					// column.
					this.CheckCriteria(this.GetSourceStatement().GetCriteria(), column.GetColumnName());
					if (minTime != null)
					{
						lower = new EvdeFen.Sql.SqlCriteria(column, comparison, new EvdeFen.Sql.SqlValueExpression("@p1"));
						if (maxTime != null)
						{
							upper = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, new EvdeFen.Sql.SqlValueExpression("@p2"));
						}
					}
					EvdeFen.Sql.SqlConditionNode criteria = source.GetCriteria();
					if (lower != null && upper != null)
					{
						if (criteria == null)
						{
							criteria = new EvdeFen.Sql.SqlCondition(lower, EvdeFen.Sql.SqlLogicalOperator.And, upper);
						}
						else
						{
							criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCondition(lower, EvdeFen.Sql.SqlLogicalOperator.And, upper));
						}
					}
					else if (lower != null)
					{
						if (criteria == null)
						{
							criteria = lower;
						}
						else
						{
							criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, lower);
						}
					}
					else if (upper != null)
					{
						if (criteria == null)
						{
							criteria = upper;
						}
						else
						{
							criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, upper);
						}
					}
					// The time bounds are set on a copy of the source statement, so the original
					// keeps only the user's own criteria.
					source.SetCriteria(criteria);
				}
				cache.SetCacheStatement(source);
				EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				builder.SetStatement(cache);
				EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(builder.Build());
				ReplicateCommand.ReplicateRequest request = new ReplicateCommand.ReplicateRequest(parser, minTime, maxTime, hasMore);
				return request;
			}

			/// <summary>
			/// Generates replicate statement for tolerance checking
			/// </summary>
			/// <param name="previous">The replicate statement marker.</param>
			/// <returns>The next replicate statement.</returns>
			private ReplicateCommand.ReplicateRequest CreateNextRequest(ReplicateCommand.ReplicateRequest previous)
			{
				EvdeFen.Sql.SqlColumn column = this.GetTimeColumn();
				if ((object)column == (object)ReplicateCommand.NoTimeColumn)
				{
					return null;
				}
				if (!previous.HasMore)
				{
					return null;
				}
				// The next slice starts at the previous slice's upper bound and uses a strict
				// lower comparison, so rows exactly on a boundary go to only one slice.
				DateValue minTime = previous.MaxTime;
				DateValue intervalEnd = this.owner.GetIntervalEnd(minTime, this.settings.GetIntervalMinutes());
				DateValue maxTime = null;
				bool hasMore = false;
				if (intervalEnd != null)
				{
					hasMore = true;
					maxTime = intervalEnd;
				}
				EvdeFen.Sql.SqlParser parser;
				if (minTime != null && maxTime != null)
				{
					// The two-bound statement is built once and cached per replicator. Later
					// slices change only the @p1 and @p2 values, not the SQL.
					if (this.toleranceQuery == null)
					{
						EvdeFen.Sql.SqlCriteria lower = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.BIGGER, new EvdeFen.Sql.SqlValueExpression("@p1"));
						EvdeFen.Sql.SqlCriteria upper = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, new EvdeFen.Sql.SqlValueExpression("@p2"));
						EvdeFen.Sql.SqlCondition condition = new EvdeFen.Sql.SqlCondition(lower, EvdeFen.Sql.SqlLogicalOperator.And, upper);
						this.toleranceQuery = this.BuildQuery(previous, condition);
					}
					parser = this.toleranceQuery;
				}
				else if (minTime != null)
				{
					EvdeFen.Sql.SqlCriteria lower = new EvdeFen.Sql.SqlCriteria(column, EvdeFen.Sql.ComparisonType.BIGGER, new EvdeFen.Sql.SqlValueExpression("@p1"));
					parser = this.BuildQuery(previous, lower);
				}
				else
				{
					parser = this.BuildQuery(previous, null);
				}
				// The slice times come from the previous upper bound and endDate, which are
				// already in the converted zone, so they are used as they are.
				ReplicateCommand.ReplicateRequest request = new ReplicateCommand.ReplicateRequest(parser, minTime, maxTime, hasMore);
				return request;
			}

			/// <summary>
			/// Fills in the CACHE expression with the given CRITERIA expression.
			/// </summary>
			/// <param name="request">The replicate expression.</param>
			/// <param name="criteria">The criteria expression.</param>
			/// <returns>The resulting statement.</returns>
			private EvdeFen.Sql.SqlParser BuildQuery(ReplicateCommand.ReplicateRequest request, EvdeFen.Sql.SqlConditionNode criteria)
			{
				// The cache statement is cloned so that replacing its criteria does not change the
				// previous request's query.
				EvdeFen.Sql.SqlCacheStatement cache = (EvdeFen.Sql.SqlCacheStatement)((EvdeFen.Sql.SqlStatement)request.Query.GetCache()).Clone();
				EvdeFen.Sql.SqlConditionNode filter = this.GetSourceStatement().GetCriteria();
				if (filter != null)
				{
					if (criteria == null)
					{
						criteria = filter;
					}
					else
					{
						criteria = new EvdeFen.Sql.SqlCondition(filter, EvdeFen.Sql.SqlLogicalOperator.And, criteria);
					}
				}
				cache.GetCacheStatement().SetCriteria(criteria);
				cache.SetUseTempTable(this.settings.UseTempTable);
				EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
				builder.SetStatement(cache);
				EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(builder.Build());
				return parser;
			}

			/// <summary>
			/// Fills the specified query exec information with the required arguments.
			/// </summary>
			/// <param name="executor">The query exec.</param>
			/// <param name="cacheId">The temporary cache name.</param>
			/// <param name="request">The replicate exec information.</param>
			/// <param name="first">Whether this is the first request of the run.</param>
			private void ConfigureExecutor(CacheStatementExecutor executor, string cacheId, ReplicateCommand.ReplicateRequest request, bool first)
			{
				if (request != null)
				{
					executor.Initialize(this.owner.Context, request.Query, 1);
					executor.Options.asw = cacheId;
					executor.Options.asz = request.HasMore;
					EvdeFen.Sql.SqlColumn column = this.GetTimeColumn();
					if ((object)column != (object)ReplicateCommand.NoTimeColumn)
					{
						executor.Options.asx = column.GetColumnName();
					}
					if (!first)
					{
						executor.Options.F &= -2;
						executor.Options.g &= -2;
					}
				}
			}

			/// <summary>
			/// Checks whether the given value has not been specified in the WHERE
			/// clause of the statement in the first place.
			/// </summary>
			/// <param name="expression">The parsed WHERE clause of the replicate statement.</param>
			/// <param name="name">The name of the column that might have been specified.</param>
			private void CheckCriteria(EvdeFen.Sql.SqlExpression expression, string name)
			{
				if (expression != null)
				{
					if (expression is EvdeFen.Sql.SqlCondition)
					{
						EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
						this.CheckCriteria(condition.GetLeft(), name);
						this.CheckCriteria(condition.GetRight(), name);
					}
					else if (expression is EvdeFen.Sql.SqlConditionNot)
					{
						EvdeFen.Sql.SqlConditionNot negation = (EvdeFen.Sql.SqlConditionNot)expression;
						this.CheckCriteria(negation.GetCondition(), name);
					}
					else if (expression is EvdeFen.Sql.SqlCriteria)
					{
						EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
						this.CheckColumn(criteria.GetLeft(), name);
						this.CheckColumn(criteria.GetRight(), name);
					}
				}
			}

			/// <summary>
			/// Checks whether or not the specified expression has modification time
			/// column is in the expression or not.
			/// </summary>
			/// <param name="expression">The checked expression.</param>
			/// <param name="name">The modType column name.</param>
			private void CheckColumn(EvdeFen.Sql.SqlExpression expression, string name)
			{
				if (expression != null && expression is EvdeFen.Sql.SqlColumn && Utilities.EqualsIgnoreCase(((EvdeFen.Sql.SqlColumn)expression).GetColumnName(), name))
				{
					throw new NamedException("ReplicationException", "The " + name + " column is not allowed in the WHERE clause");
				}
			}
		}

		/// <summary>
		/// An integral part of a replicate process about a given TABLE.
		/// </summary>
		internal sealed class TableReplicator : ReplicateCommand.Replicator
		{
			/// <summary>
			/// The metadata regarding table.
			/// </summary>
			private ColumnInfoCollection columnInfo;

			/// <summary>
			/// The select statement by which rows are gathered from the source.
			/// </summary>
			private EvdeFen.Sql.SqlSelectStatement selectStatement;

			/// <summary>
			/// Constructor for this class.
			/// </summary>
			/// <param name="owner">The parent class.</param>
			/// <param name="table">The important table.</param>
			public TableReplicator(ReplicateCommand owner, EvdeFen.Sql.SqlTable table) : base(owner, table)
			{
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override void Initialize()
			{
				this.columnInfo = this.owner.ListColumns(this.Table);
				this.SourceTable = ResolveSourceTable(Table);
				this.Columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				EvdeFen.Sql.ColumnInfo[] infos = this.columnInfo.ToColumnArray();
				for (int index = 0; index < infos.Length; index++)
				{
					EvdeFen.Sql.ColumnInfo info = infos[index];
					// Columns are qualified with the resolved source table. Catalog and schema are
					// kept only when the options report support for them.
					this.Columns.Add(new EvdeFen.Sql.SqlGeneralColumn(ResolveSourceTable(this.Table), info.GetColumnName()));
				}
				this.selectStatement = new EvdeFen.Sql.SqlSelectStatement(null);
				this.selectStatement.SetTable(this.SourceTable);
				this.selectStatement.SetColumns(this.Columns);
				base.Initialize();
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override void ExcludeColumn(string name)
			{
				EvdeFen.Sql.SqlColumn column = this.FindColumn(name);
				if (column != null)
				{
					this.Columns.Remove(column);
				}
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlTable GetDeletedSourceTable()
			{
				EvdeFen.Sql.SqlTable table = this.SourceTable;
				return table;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlStatement GetSourceStatement()
			{
				EvdeFen.Sql.SqlStatement statement = this.selectStatement;
				return statement;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlTable GetDestinationTable()
			{
				EvdeFen.Sql.SqlTable table = this.DestinationTable;
				return table;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlColumn GetTimeColumn()
			{
				if (this.timeColumn == null)
				{
					string[] names = this.owner.GetTimeCheckColumns(this.Table);
					ColumnInfoCollection columns = this.GetTableColumns(null);
					for (int index = 0; index < names.Length; index++)
					{
						string name = names[index];
						// The first configured name that exists in the table becomes the time
						// column, and the result is cached. NoTimeColumn marks that no match was
						// found, so the lookup is not repeated.
						if (columns.Contains(name))
						{
							this.timeColumn = new EvdeFen.Sql.SqlGeneralColumn(name);
							break;
						}
					}
					if (this.timeColumn == null)
					{
						this.timeColumn = NoTimeColumn;
					}
				}
				return this.timeColumn;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			protected override ColumnInfoCollection GetTableColumns(EvdeFen.Sql.SqlTable table)
			{
				ColumnInfoCollection columns = this.columnInfo;
				return columns;
			}

			/// <summary>
			/// Searches the replicated columns for the specified column.
			/// </summary>
			/// <param name="name">The replicate column name.</param>
			/// <returns>The column or <tt>null</tt>.</returns>
			private EvdeFen.Sql.SqlColumn FindColumn(string name)
			{
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columns = this.Columns.GetEnumerator())
				{
					while (columns.MoveNext())
					{
						EvdeFen.Sql.SqlColumn column = columns.Current;
						if (Utilities.EqualsIgnoreCase(name, column.GetColumnName()))
						{
							return column;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// An integral part of a replicate process about a given
		/// SQlCacheStatement.
		/// </summary>
		internal sealed class QueryReplicator : ReplicateCommand.Replicator
		{
			/// <summary>
			/// The Replicate statement.
			/// </summary>
			private EvdeFen.Sql.SqlStatement sourceStatement;

			/// <summary>
			/// Metadata about tables that are references by the select statement.
			/// </summary>
			private TypedHashtable<string, ColumnInfoCollection> tableColumns;

			/// <summary>
			/// Constructor for this class.
			/// </summary>
			/// <param name="owner">The parent class.</param>
			/// <param name="table">The important table name.</param>
			/// <param name="source">The query that should be considered to be the source.</param>
			public QueryReplicator(ReplicateCommand owner, string table, EvdeFen.Sql.SqlStatement source) : base(owner, new EvdeFen.Sql.SqlTable(table))
			{
				this.sourceStatement = source;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override void Initialize()
			{
				this.tableColumns = this.owner.ListStatementColumns(this.sourceStatement);
				this.Columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columns = this.sourceStatement.GetColumns().GetEnumerator())
				{
					while (columns.MoveNext())
					{
						EvdeFen.Sql.SqlColumn column = columns.Current;
						this.Columns.Add((EvdeFen.Sql.SqlColumn)column.Clone());
					}
				}
				base.Initialize();
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override void ExcludeColumn(string name)
			{
				// do nothing
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlTable GetDeletedSourceTable()
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables;
				if (this.sourceStatement is EvdeFen.Sql.SqlSelectStatement)
				{
					tables = ((EvdeFen.Sql.SqlSelectStatement)this.sourceStatement).GetTables();
					// Deleted rows are synced only for single-table queries, because a join has no
					// single table to read deletions from.
					if (tables.Size() <= 1)
					{
						EvdeFen.Sql.SqlTable table = this.sourceStatement.GetTable();
						return table;
					}
					return null;
				}
				else
				{
					EvdeFen.Sql.SqlTable table = this.sourceStatement.GetTable();
					return table;
				}
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlStatement GetSourceStatement()
			{
				EvdeFen.Sql.SqlStatement statement = this.sourceStatement;
				return statement;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlTable GetDestinationTable()
			{
				EvdeFen.Sql.SqlTable table = this.DestinationTable;
				return table;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			public override EvdeFen.Sql.SqlColumn GetTimeColumn()
			{
				if (this.timeColumn == null)
				{
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables;
					EvdeFen.Sql.SqlStatement statement = this.GetSourceStatement();
					if (statement is EvdeFen.Sql.SqlSelectStatement)
					{
						tables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
					}
					else
					{
						tables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
						tables.Add(statement.GetTable());
					}
					using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> cursor = tables.GetEnumerator())
					{
						while (cursor.MoveNext())
						{
							EvdeFen.Sql.SqlTable table = cursor.Current;
							string[] names = this.owner.GetTimeCheckColumns(table);
							ColumnInfoCollection columns = this.GetTableColumns(table);
							for (int index = 0; index < names.Length; index++)
							{
								string name = names[index];
								if (columns.Contains(name))
								{
									// A time column that is named in the select list is cloned as
									// it is resolved. One reached only through a wildcard is built
									// from metadata, and it is qualified with its table only when
									// there are several tables.
									EvdeFen.Sql.SqlColumn resolved = statement.GetResolvedColumn(table.GetAlias(), name);
									if (resolved != null)
									{
										this.timeColumn = (EvdeFen.Sql.SqlColumn)resolved.Clone();
									}
									else if (this.SelectsAllColumns(statement, table))
									{
										try
										{
											string columnName = columns.IndexOf(name);
											this.timeColumn = new EvdeFen.Sql.SqlGeneralColumn(tables.Size() > 1 ? table : null, columnName);
										}
										catch (NamedException ex)
										{
											if (this.logger != null)
											{
												this.logger.Log(2, "", Utilities.GetMessage(ex));
											}
										}
									}
									// The search stops at the first configured name found in each
									// table's metadata, even if it could not be resolved. Later
									// tables can still set the column.
									break;
								}
							}

						}
					}
					if (this.timeColumn == null)
					{
						this.timeColumn = NoTimeColumn;
					}
				}
				return this.timeColumn;
			}

			/// <summary>
			/// {@inheritDoc}
			/// </summary>
			protected override ColumnInfoCollection GetTableColumns(EvdeFen.Sql.SqlTable table)
			{
				// Table metadata is keyed by the lowercased table name. An unknown table returns
				// null.
				string name = table.GetName().ToLower();
				if (this.tableColumns.ContainsKey(name))
				{
					return this.tableColumns.Get(name);
				}
				return null;
			}

			/// <summary>
			/// Determines whether or not the specified select statement references all
			/// of the columns available in the given table.
			/// </summary>
			/// <param name="statement">The select statement.</param>
			/// <param name="table">The table whose columns might be referenved by the select statement.</param>
			/// <returns><tt>true</tt> if all columns are reference.
			/// 		Otherwise <tt>false</tt> is returned.</returns>
			private bool SelectsAllColumns(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table)
			{
				using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns().GetEnumerator())
				{
					while (columns.MoveNext())
					{
						EvdeFen.Sql.SqlColumn column = columns.Current;
						// Only a wildcard column counts. An unqualified * matches any table, and a
						// qualified one matches after its alias is resolved.
						if (column is EvdeFen.Sql.SqlWildcardColumn)
						{
							EvdeFen.Sql.SqlTable columnTable = column.GetTable();
							if (columnTable == null)
							{
								return true;
							}
							EvdeFen.Sql.SqlTable resolved = statement.GetResolvedTable(columnTable.GetName());
							if (Utilities.EqualsIgnoreCase(resolved.GetName(), table.GetName()))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Executes replicate statments.
		/// </summary>
		internal sealed class ReplicateRequest
		{
			/// <summary>
			/// The stataement that replicates to and from back end dbms.
			/// </summary>
			public readonly EvdeFen.Sql.SqlParser Query;

			/// <summary>
			/// The min time stamp of the rows to be replicated.
			/// </summary>
			public readonly DateValue MinTime;

			/// <summary>
			/// The max time stamp of the rows to be replicated.
			/// </summary>
			public readonly DateValue MaxTime;

			/// <summary>
			/// Whether or not multiple replication are required.
			/// </summary>
			public readonly bool HasMore;

			/// <summary>
			/// Indicates whether or not the replicate difference is analysed for this process.
			/// </summary>
			public bool Analysed;

			/// <summary>
			/// The marker that has actually been picked.
			/// </summary>
			public DateValue PickedTime;

			/// <summary>
			/// The number of ADDED/UPDATED/DELETED rows.
			/// </summary>
			public int AffectedRows;

			/// <summary>
			/// The error message. In the case of <tt>null</tt> it indicates
			/// success.
			/// </summary>
			public string ErrorMessage;

			/// <summary>
			/// Constructor for this class.
			/// </summary>
			/// <param name="query">The replicate statement.</param>
			/// <param name="minTime">The min time stamp.</param>
			/// <param name="maxTime">The max time stamp.</param>
			/// <param name="hasMore">Whether or not multiple replication are required.</param>
			public ReplicateRequest(EvdeFen.Sql.SqlParser query, DateValue minTime, DateValue maxTime, bool hasMore)
			{
				this.Query = query;
				this.MinTime = minTime;
				this.MaxTime = maxTime;
				this.HasMore = hasMore;
				this.Analysed = false;
				this.PickedTime = null;
				this.AffectedRows = 0;
				this.ErrorMessage = null;
			}

			/// <summary>
			/// Create a parameter collection instance out of this information.
			/// </summary>
			/// <returns>The query parameter collection.</returns>
			public EvdeFen.Sql.QueryParameterCollection CreateParameters()
			{
				EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
				// @p2 is added only together with @p1. A request with only an upper bound would
				// carry no parameters.
				if (this.MinTime != null)
				{
					parameters.Add(new EvdeFen.Sql.QueryParameter("p1", 6, this.MinTime));
					if (this.MaxTime != null)
					{
						parameters.Add(new EvdeFen.Sql.QueryParameter("p2", 6, this.MaxTime));
					}
				}
				return parameters;
			}
		}

		/// <summary>
		/// Replicate Statement class.
		/// </summary>
		internal sealed class ReplicateResult
		{
			/// <summary>
			/// The lastModified time.
			/// </summary>
			public DateValue LastModified;

			/// <summary>
			/// The number of executed records.
			/// </summary>
			public int AffectedRows;

			/// <summary>
			/// The Error message.
			/// </summary>
			public string ErrorMessage;

			/// <summary>
			/// The result set to access.
			/// </summary>
			private EvdeFen.Sql.IResultSet resultSet;


			/// <summary>
			/// Constructor for this class.
			/// </summary>
			/// <param name="resultSet">The result set.</param>
			public ReplicateResult(EvdeFen.Sql.IResultSet resultSet)
			{
				this.resultSet = resultSet;
			}

			/// <summary>
			/// Extracts the required information from the REPLICATE output.
			/// </summary>
			public void Read()
			{
				// Only the first row is read. Columns that are missing leave the defaults: a null
				// time, 0 rows and a null error.
				if (resultSet.Next())
				{
					ColumnInfoCollection columns = new ColumnInfoCollection(this.resultSet.GetMetadata());
					int index = columns.FindColumnIndex("LAST_RECORD_MAX_TIME", null);
					if (index > -1)
					{
						object value = this.resultSet.GetValue(index, 6);
						if (value != null)
						{
							this.LastModified = (DateValue)value;
						}
					}
					index = columns.FindColumnIndex("AFFECTED_ROWS", null);
					if (index > -1)
					{
						object value = this.resultSet.GetValue(index, 11);
						if (value != null)
						{
							this.AffectedRows = (int)value;
						}
					}
					index = columns.FindColumnIndex("LAST_ERROR_MESSAGE", null);
					if (index > -1)
					{
						this.ErrorMessage = (string)this.resultSet.GetValue(index, 16);
					}
				}
			}
		}
	}

}
