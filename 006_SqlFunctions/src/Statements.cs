using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {

	/// <summary>
	/// Base class for statements that load data through the cache.
	/// </summary>
	internal abstract class CacheLoaderBase : StatementBase {
		/// <summary>
		/// Opens a reader over the given SQL text.
		/// </summary>
		/// <param name="protocol">The data access to use.</param>
		/// <param name="crunchedSql">The SQL text.</param>
		/// <param name="resultSetType">The desired result set type.</param>
		protected internal System.Data.IDataReader OpenReader(CacheDataAccess protocol, String crunchedSql, int resultSetType) {
			try {
				protocol.OpenConnection();
				// KeyInfo is always added so that the schema table carries key and base table
				// details.
				System.Data.IDataReader resultSet = protocol.ExecuteReader(crunchedSql, SchemaHelper.ToCommandBehavior(resultSetType) | System.Data.CommandBehavior.KeyInfo, Parameters);
				return resultSet;
			}
			catch (Exception exn) {
				// The connection is released only on failure. On success the reader keeps it open.
				protocol.ReleaseConnection();
				throw ErrorMessages7.AsException(exn);
			}
		}//method end

		protected internal override IResultSet WrapResult(IResultSet originalResultSet) {
			originalResultSet = base.WrapResult(originalResultSet);
			// The result state is registered on the context, so later calls on this context see
			// this result set.
			ResultState watcher = new ResultState(Context, GetTable2(), ParsedQuery);
			watcher.SetResultSet(originalResultSet);
			Context.SetContext(watcher);
			IResultSet result = originalResultSet;
			return result;
		}

		/// <summary>
		/// Build a result set from the reader returned by the query.
		/// </summary>
		/// <param name="protocol">The data access used to perform the query.</param>
		/// <param name="queryText">The table name or query text.</param>
		/// <param name="resultSet">The reader returned by the query.</param>
		/// <returns>A result set over the reader.</returns>
		protected internal IResultSet CreateResultSet(CacheDataAccess protocol, String queryText, System.Data.IDataReader resultSet) {
			try {
				return new DataReaderResultSet(resultSet, -1, (dbops.RealDbDataAccess)null);
			}
			catch (Exception exn) {
				protocol.ReleaseConnection();
				throw ErrorMessages7.AsException(exn);
			}
		}

		protected CacheLoaderBase() {
		}
	}//class end

	/// <summary>
	/// Loads the result of a memory query into the cache.
	/// </summary>
	internal sealed class OfflineCacheLoader : CacheLoaderBase {
		protected internal override IResultSet CreateResultSet() {
			CacheManager2 sessionEnvironment;
			CacheDataAccess protocol;
			IResultSet result;
			bool res1 = Context.GetBooleanProperty("offline", false);
			// In offline mode there is no source to load from, so an empty result is returned.
			if(res1){
				result = new EmptyDataReader(0);
			}
			else {
				sessionEnvironment = Context.GetSchemaCache();
				if(Context.GetBooleanProperty("autocache", false)){
					protocol = sessionEnvironment.CacheDatabase;
				}
				else {
					protocol = new CacheDataAccess(sessionEnvironment.GetCacheProviderName(), sessionEnvironment.GetCacheConnectionString());
					protocol.SetConnection(Context);
				}
				protocol.Logger = Context;
				if(Context.GetVerbosity() > 10){
					protocol.closeWhenIdle = false;
				}
				// The chosen access becomes the session's primary database, which
				// OnlineCacheLoader reads when not offline or autocaching.
				sessionEnvironment.PrimaryDatabase = protocol;
				// TRUNCATE replaces the cached table's contents with the query result rather than
				// adding to them.
				SqlParser statement = SqlParser.Parse("CACHE WITH TRUNCATE " + ParsedQuery.GetLoadMemoryQuery().GetQuery());
				result = sessionEnvironment.ExecuteTransactionStatement((string)null, protocol, statement.GetCache(), Parameters!=null?Parameters:new QueryParameterCollection());
			}
			return result;
		}

		public OfflineCacheLoader() {
		}
	}//class end

	/// <summary>
	/// Reads the result of a memory query from the cache or the primary database.
	/// </summary>
	internal sealed class OnlineCacheLoader : CacheLoaderBase {
		protected internal override IResultSet CreateResultSet() {
			CacheManager2 sessionEnvironment = Context.GetSchemaCache();
			CacheDataAccess protocol=null;
			// Offline or autocache reads go to the cache database; otherwise to the primary set by
			// OfflineCacheLoader, which must already have run.
			if(Context.GetBooleanProperty("offline", false) || Context.GetBooleanProperty("autocache", false)){
				protocol = sessionEnvironment.CacheDatabase;
			}else{
				protocol = sessionEnvironment.PrimaryDatabase;
			}
			SqlParser statement = GetQuery();

			IResultSet result;
			try {
				String table_name_ = statement.GetMemoryQuery().GetTableName();
				Behavior = 0;
				IDataReader resultSet = OpenReader(protocol, statement.GetMemoryQuery().GetQuery(), Behavior);
				result = CreateResultSet(protocol, table_name_, resultSet);
			}
			catch (Exception exn) {
				protocol.ReleaseConnection();
				throw ErrorMessages7.AsException(exn);
			}
			return result;
		}

		public OnlineCacheLoader() {
		}
	}//class end
}
