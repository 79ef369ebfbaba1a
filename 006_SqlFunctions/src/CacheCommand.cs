/*
 * Chooses, per execution, how a statement is answered. The options are an empty result carrying
 * only column metadata, the query cache, a local one-row result for table-less SELECTs, direct
 * execution with results streamed into a cache database, or replication of the source tables
 * followed by a query against the local copy. CacheMode drives the choice. Initialize sets it to 3
 * or 2 from the autocache and CacheQueryResult properties, unless SetCacheMode already gave a
 * non-zero value. Subclasses supply ExecuteDirect, the plain backend call used when no other path
 * applies. CacheResultSet wraps a result in a proxy whose callbacks make the cache database save
 * the result and end caching.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	
	internal abstract class CacheCommand : StatementBase
	{
		/// <summary>
		/// While this is 0, Initialize applies the autocache rules. Mode 1 skips the query cache in
		/// CreateResultSet. Modes 2 and 3 select the replication and cache-on-read paths.
		/// </summary>
		protected internal int CacheMode = 0;
		
		protected CacheCommand()
		{
		}
		
		protected internal abstract EvdeFen.Sql.IResultSet ExecuteDirect();
		
		public override void Initialize(CacheDataConnection connection, EvdeFen.Sql.SqlParser parser, int flags)
		{
			// Example: with autocache true, a SELECT with CacheQueryResult false gets mode 2, and
			// any other statement gets mode 3. A GetDeleted statement, or a mode already set, is
			// left untouched.
			bool skipAutoCache = this.CacheMode != 0 || !connection.GetBooleanProperty("autocache", false) || parser.GetGetDeleted() != null;
			if (!skipAutoCache)
			{
				this.CacheMode = 3;
				if (parser.GetSelect() != null && !connection.GetBooleanProperty("CacheQueryResult", false))
				{
					this.CacheMode = 2;
				}
			}
			base.Initialize(connection, parser, flags);
		}
		
		public void SetCacheMode(int mode)
		{
			this.CacheMode = mode;
			return;
		}
		
		protected internal override void BeforeExecute()
		{
			// A missing context and a closed context are rejected with different error codes
			// before execution.
			if (this.Context == null)
			{
				throw ErrorMessages7.CreateException(240);
			}
			if (!this.Context.IsOpen())
			{
				throw ErrorMessages7.CreateException(201);
			}
		}
		
		protected internal override void PrepareQuery()
		{
			// Mode 2 is allowed only when the ReplicationTimeCheckColumns config array is
			// non-empty. Otherwise the message is recorded on the context at level 1 and then
			// thrown.
			bool supported = this.CacheMode != 2 || MySqlDbOptions.optionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, new string[0]).Length != 0;
			if (!supported)
			{
				this.Context.SetAttribute(ErrorFactory.f("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.", new object[0]), 1);
				throw new NamedException("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
			}
			base.PrepareQuery();
		}
		
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
		{
			EvdeFen.Sql.SqlParser parser;
			// The behavior-flag case, unless SupportSchemaOnlyQuery is on, and the IsReady case
			// both return an empty PagedResultSet. Its statement carries column metadata from
			// BuildCacheParser, and the backend is never called.
			if (CacheFlags.HasBitTwo(this.Behavior) && !MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false))
			{
				parser = this.BuildCacheParser();
				return new PagedResultSet(new ExpressionList<Binding>(), parser.GetStatement(), this.Context, (StatementBase)this);
			}
			if (this.IsReady)
			{
				parser = this.BuildCacheParser();
				return new PagedResultSet(new ExpressionList<Binding>(), parser.GetStatement(), this.Context, (StatementBase)this);
			}
			// A failure in the query cache is recorded on the context at level 1, and execution
			// falls through to the remaining paths instead of failing.
			if (this.CacheMode != 1 && this.CanUseCache())
			{
				try
				{
					return this.ExecuteCachedQuery();
				}
				catch (System.Exception ex)
				{
					this.Context.SetAttribute(MessageCatalog.Format("Cache failed: {0}", new object[] { Utilities.GetMessage(ex) }), 1);
				}
			}
			// With SupportNoTableQuery off, a SELECT whose table name is "" is answered locally
			// with one row whose field X is "X". Its columns are resolved with the "Disable"
			// function source.
			if (!MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false) && this.ParsedQuery.GetSelect() != null && this.ParsedQuery.GetSelect().GetTableName().Equals(""))
			{
				ExpressionList<Binding> rows = new ExpressionList<Binding>();
				Binding row = ReaderFactory.CreateReader();
				row.SetStringField("X", "X");
				rows.Add(row);
				parser = this.ExpandParserColumns("Disable");
				return new WrapperResultSet((EvdeFen.Sql.IResultSet)new PagedResultSet(rows, parser.GetStatement(), this.Context, (StatementBase)this), parser.GetStatement(), this.Context);
			}
			if (this.CacheMode == 3)
			{
				EvdeFen.Sql.IResultSet results = this.ExecuteDirect();
				// The direct result goes through CacheResultSet except for SqlSelectStatement
				// queries that pass the check on this line, which are returned uncached.
				if (!(this.ParsedQuery.GetStatement() is EvdeFen.Sql.SqlSelectStatement) || !ExpressionChecker.V((EvdeFen.Sql.SqlSelectStatement)this.ParsedQuery.GetSelect()))
				{
					results = this.CacheResultSet(this.Context.GetSchemaCache().CacheDatabase, results);
				}
				return results;
			}
			if (this.CacheMode == 2)
			{
				// The referenced tables are replicated first. A clone of the query is then
				// rewritten to the cached column and table names and run by a JsonQueryCommand
				// against the cache data access, leaving ParsedQuery itself unchanged.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(this.ParsedQuery.GetStatement());
				this.ReplicateTables(tables);
				JsonQueryCommand command = new JsonQueryCommand();
				EvdeFen.Sql.SqlParser rewritten = (EvdeFen.Sql.SqlParser)this.ParsedQuery.Clone();
				ProviderOptions options = ProviderOptions.FromConnectionString(this.Context.GetConnectionString(false));
				int tableCount = tables.Size();
				TypedHashtable<string, string> columnNames = new TypedHashtable<string, string>();
				ColumnRewriter columnRewriter = new ColumnRewriter();
				for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
				{
					EvdeFen.Sql.SqlTable table = tables.Get(tableIndex);
					ColumnInfoCollection columns = SchemaHelper.WrapColumns(this.Context, table.GetCatalog(), table.GetSchema(), table.GetName());
					int columnCount = columns.Count();
					for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
					{
						EvdeFen.Sql.ColumnInfo column = ((SearchableList<EvdeFen.Sql.ColumnInfo>)columns).GetAt(columnIndex);
						// Aliases are generated against columnNames, the map of aliases already
						// issued, within ColumnNameMaxSize. The key is the lowercased full table
						// name plus "[column]", e.g. full name Sales.Orders and column Id give
						// "sales.orders[id]".
						string alias = ColumnAliasRewriter.GenerateColumnName(columnNames, table, column.GetColumnName(), options.ColumnNameMaxSize, !options.ColumnNameIncludeVowels);
						string key = Utilities.ToLowerInvariant(table.GetFullName() + "[" + column.GetColumnName() + "]");
						columnNames.Replace(key, alias);
						columnRewriter.AddAliasRule(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName());
						columnRewriter.AddRenameRule(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetColumnName(), alias);
					}
				}
				// Column renaming is applied to the clone before table names are rewritten.
				columnRewriter.Modify(rewritten);
				TableNameRewriter tableRewriter = new TableNameRewriter();
				tableRewriter.SetMatchFlags(1);
				tableRewriter.Modify(rewritten);
				command.Initialize(this.Context, rewritten, 1);
				command.SetDataAccess(this.Context.CreateCacheDataAccess(false));
				return command.Execute(this.Parameters);
			}
			// Reached by modes other than 2 and 3 that no earlier branch answered, including mode
			// 1.
			return this.ExecuteDirect();
		}
		
		public override void Normalize(EvdeFen.Sql.SqlParser parser)
		{
			base.Normalize(parser);
		}
		
		private void ReplicateTables(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables)
		{
			EvdeFen.Sql.SqlReplicateStatement statement = new EvdeFen.Sql.SqlReplicateStatement((EvdeFen.Sql.Dialect)null);
			statement.SetIncludedTables(tables);
			ReplicateCommand command = new ReplicateCommand();
			command.Initialize(this.Context, new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)statement), 1);
			// The tolerance defaults to 600 when CacheTolerance is unset. Both provider settings
			// are filled from the schema cache only when both are empty.
			command.ToleranceSeconds = this.Context.GetIntProperty("CacheTolerance", 600);
			if (Utilities.IsNullOrEmpty(command.Settings.CacheProvider) && Utilities.IsNullOrEmpty(command.Settings.CacheStatusProvider))
			{
				command.Settings.CacheStatusProvider = this.Context.GetSchemaCache().GetCacheProviderName();
				command.Settings.CacheProvider = this.Context.GetSchemaCache().GetCacheProviderName();
			}
			command.Execute(new EvdeFen.Sql.QueryParameterCollection());
			return;
		}
		
		protected internal EvdeFen.Sql.IResultSet CacheResultSet(CacheDataAccess cache, EvdeFen.Sql.IResultSet results)
		{
			CacheCallbacks callbacks = new CacheCallbacks();
			callbacks.Owner = cache;
			// The result is returned unwrapped when there is no cache database, no SELECT, or an
			// empty table name.
			if (callbacks.Owner == null || this.ParsedQuery.GetSelect() == null || Utilities.IsNullOrEmpty(this.ParsedQuery.GetSelect().GetTableName()))
			{
				return results;
			}
			string tableName = SqlMetadataHelper.StripTableSuffix(this.ParsedQuery.GetSelect().GetTableName());
			EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
			EvdeFen.Sql.SqlParser expanded = WildcardExpander.ExpandParser(this.ParsedQuery, this);
			// Metadata entry i is attached to the i-th expanded column, so the expanded column
			// list must be at least as long as the result metadata.
			select.SetColumns((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)expanded.GetSelect().GetColumns().Clone());
			select.SetTable(new EvdeFen.Sql.SqlTable(tableName));
			EvdeFen.Sql.SqlParser selectParser = new EvdeFen.Sql.SqlParser((string)null, (EvdeFen.Sql.SqlStatement)select, EvdeFen.Sql.StatementType.SELECT);
			EvdeFen.Sql.ColumnInfo[] metadata = results.GetMetadata();
			for (int index = 0; index < metadata.Length; index++)
			{
				EvdeFen.Sql.SqlColumn column = selectParser.GetSelect().GetColumns().Get(index);
				column.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(metadata[index]));
			}
			bool dropExisting = callbacks.Owner.GetSettings().DropExisting;
			bool autoCommit = callbacks.Owner.GetSettings().AutoCommit;
			bool alterSchema = callbacks.Owner.GetSettings().AlterSchema;
			// With DropExisting the table is dropped before BeginCache recreates it from the
			// select statement and metadata.
			if (dropExisting)
			{
				callbacks.Owner.DropTable(new EvdeFen.Sql.SqlTable(tableName));
			}
			callbacks.Owner.BeginCache(new EvdeFen.Sql.SqlTable(tableName), selectParser.GetStatement(), metadata, alterSchema, autoCommit);
			try
			{
				// The proxy drives the callbacks. If building it throws, caching is ended with
				// false and the original results are returned.
				System.Action<EvdeFen.Sql.IResultSet> onResult = new System.Action<EvdeFen.Sql.IResultSet>(callbacks.HandleResultSet);
				System.Action<bool> onComplete = new System.Action<bool>(callbacks.HandleCompletion);
				return new Asn1Codec.ProxyResultSet(results, onResult, onComplete);
			}
			catch (System.Exception)
			{
				callbacks.Owner.EndCaching(false);
			}
			return results;
		}
		
		protected internal EvdeFen.Sql.IResultSet ExecuteCachedQuery()
		{
			return this.Context.GetSchemaCache().QueryCacheSettings.Execute((StatementBase)this);
		}
		
		protected internal EvdeFen.Sql.SqlParser BuildCacheParser()
		{
			return this.ExpandParserColumns((string)null);
		}
		
		protected internal EvdeFen.Sql.SqlParser ExpandParserColumns(string functionSource)
		{
			// Called before TableCache is read further down.
			this.GetTableCache();
			EvdeFen.Sql.SqlParser parser = this.ParsedQuery;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = this.ParsedQuery.GetStatement().GetColumns();
			// Only an asterisk query is replaced by its expanded parser. The first-column metadata
			// check below still looks at the original statement's columns.
			if (this.ParsedQuery.GetSelect() != null && this.ParsedQuery.GetSelect().IsAsteriskQuery())
			{
				parser = WildcardExpander.ExpandParser(this.ParsedQuery, this);
			}
			if (columns.Size() > 0 && columns.Get(0).GetMetadata() == null)
			{
				EvdeFen.Sql.SqlTable table = base.Table;
				if (table == null)
				{
					table = new EvdeFen.Sql.SqlTable("");
				}
				// A null Table is treated as a table named "", which still passes this check. The
				// visitor then fills column metadata on the possibly expanded statement.
				if (table.GetName() != null)
				{
					ColumnResolver resolver = new ColumnResolver(this.Context);
					resolver.SetFunctionSource(functionSource);
					resolver.Resolve(this.ParsedQuery, this.TableCache);
					ColumnMetadataVisitor visitor = new ColumnMetadataVisitor(this.Context, (FormulaResolverBase)resolver, table.GetCatalog(), table.GetSchema(), table.GetName(), this.TableCache);
					parser.GetStatement().Accept(visitor);
				}
			}
			return parser;
		}
		
		protected internal bool CanUseCache()
		{
			bool offline = this.Context.GetBooleanProperty("offline", false);
			CacheManager2 cache = this.Context.GetSchemaCache();
			// Only a SELECT can use the cache. The cache is not used when offline, for schema-only
			// requests, or when the query has joins.
			return cache.QueryCacheSettings != null && !offline && !CacheFlags.HasBitTwo(this.Behavior) && this.ParsedQuery.GetSelect() != null && !(this.ParsedQuery.GetSelect().GetJoins().Size() > 0);
		}
		
		/// <summary>
		/// Holds the cache data access so the proxy's delegates reach it: HandleResultSet calls
		/// SaveResult, and HandleCompletion calls EndCaching with the proxy's success flag.
		/// </summary>
		private sealed class CacheCallbacks
		{
			public CacheDataAccess Owner;
			
			public CacheCallbacks()
			{
			}
			
			public void HandleResultSet(EvdeFen.Sql.IResultSet results)
			{
				this.Owner.SaveResult(results);
			}
			
			public void HandleCompletion(bool success)
			{
				this.Owner.EndCaching(success);
			}
		}
	}
}
