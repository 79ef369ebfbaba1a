/*
 * Rewrites a query-cache statement into a local SQLite-dialect SELECT and runs it through a cache
 * manager. PrepareParser must run before CreateResultSet. It fetches the manager once per instance
 * into cacheState, parses the wrapped query, picks cacheMode from the statement kind, and replaces
 * OriginalParser with the rewritten query. CreateResultSet then executes that parser with this
 * statement's connection and parameters through the manager.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec {
	internal sealed class QueryCacheCommand : BaseDataStatement {
		private string cachePrefix;
		private int cacheMode;
		private ConnectionComparer.ComparerState cacheState;

		public QueryCacheCommand() {
			this.cacheState = new ConnectionComparer.ComparerState();
			this.cacheState.Settings = null;
			this.cachePrefix = "LocalCache:";
		}

		protected internal override void PrepareParser() {
			SqlStatement statement;
			string query;
			SqlStatement inner;
			if (this.cacheState.Settings == null) {
				// The manager is fetched only while none is held, using a key built from
				// cachePrefix and the connection's Bs(true) value.
				object manager = CacheManager.GetOrCreate(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.cachePrefix, this.ConnectionContext.Bs(true), 833, '\u0378'));
				this.cacheState.Settings = (CacheManager)manager;
			}
			// Expiry is reset on every prepare, even when the manager was already held.
			this.cacheState.Settings.SetExpiry(-1);
			statement = this.Parser.GetStatement();
			if (statement is SqlQueryCacheStatement) {
				query = ((SqlQueryCacheStatement)statement).GetQuery();
				inner = SqlParser.Parse(query).GetStatement();
				// A cache statement drops the cached table of the statement it wraps, then
				// reselects the whole table with no WHERE. Select, update and delete keep their
				// criteria and set cacheMode to 0, 2 and 3.
				if (inner is SqlCacheStatement) {
					inner = (SqlStatement)((SqlCacheStatement)inner).GetCacheStatement();
					this.cacheState.Settings.DropTableQuietly(inner.GetTable().GetName());
					this.cacheMode = 0;
					query = this.BuildLocalQuery(inner, false, this.cacheMode);
				} else {
					if (inner is SqlSelectStatement) {
						this.cacheMode = 0;
						query = this.BuildLocalQuery(inner, true, this.cacheMode);
					} else {
						if (inner is SqlUpdateStatement) {
							this.cacheMode = 2;
							query = this.BuildLocalQuery(inner, true, this.cacheMode);
						} else {
							if (inner is SqlDeleteStatement) {
								this.cacheMode = 3;
								query = this.BuildLocalQuery(inner, true, this.cacheMode);
							} else {
								throw new MelmeTro.MIRORELException("QueryCacheStatement", "Not Implemented.");
							}
						}
					}
				}
			} else {
				throw new MelmeTro.MIRORELException("QueryCacheStatement", "Not Implemented.");
			}
			this.OriginalParser = SqlParser.Parse(query);
		}

		protected internal override IResultSet CreateResultSet() {
			StandardStatement statement;
			object result;
			IResultSet resultSet;
			statement = new StandardStatement();
			statement.Parser = this.OriginalParser;
			statement.ConnectionContext = this.ConnectionContext;
			statement.CommandType = 1;
			statement.SetBehavior(0);
			statement.NormalizeDateParameters(this.Parameters);
			result = this.cacheState.Settings.ExecuteInternal(this.cacheMode, statement);
			// A result that isn't an IResultSet, null included, is replaced by an empty set with
			// count 0.
			resultSet = result as IResultSet == null ? new EmptyResultSet(0) : result as IResultSet;
			return resultSet;
		}

		/// <summary>
		/// Only the table name goes into FROM. Catalog and schema are used just for the column
		/// lookup.
		/// </summary>
		private string BuildLocalQuery(SqlStatement statement, bool withCriteria, int mode) {
			SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
			SqlTable table = statement.GetTable();
			TextBuilder sql = new TextBuilder();
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			sql.Append("SELECT ");
			SqlColumn selected;
			// Explicit columns are kept only in mode 0, and only when the list isn't a lone
			// wildcard. Update, delete and SELECT * instead list every visible column from the
			// connection's metadata.
			bool explicitColumns = (statement.GetColumns().Size() != 1 || !(statement.GetColumns().Get(0) is SqlWildcardColumn)) && mode == 0;
			if (!explicitColumns) {
				ColumnInfo[] infos = this.ConnectionContext.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				foreach (ColumnInfo info in infos) {
					// Hidden columns, and those whose IsPseudoColumn extra info StringUtil.rg
					// treats as true, are left out.
					bool visible = !info.GetIsHidden() && !StringUtil.rg(info.GetExtraInfo("IsPseudoColumn"), false);
					if (!visible) {
						continue;
					}
					selected = new SqlGeneralColumn(info.GetColumnName());
					columns.Add(selected);
				}
			} else {
				SqlCollectionEnum<SqlColumn> enumerator = statement.GetColumns().GetEnumerator();
				try {
					while (enumerator.MoveNext()) {
						SqlColumn column = enumerator.Current;
						// Formula columns matched to ISNULL are rebuilt as IFNULL with the same
						// alias and parameters, and other formulas pass unchanged. Plain columns
						// keep only their name, not their alias.
						if (column is SqlFormulaColumn) {
							if (StringUtil.ru("ISNULL", column.GetColumnName())) {
								selected = new SqlFormulaColumn("IFNULL", column.GetAlias(), ((SqlFormulaColumn)column).GetParameters());
							} else {
								selected = column;
							}
						} else {
							selected = new SqlGeneralColumn(column.GetColumnName());
						}
						columns.Add(selected);
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			sql.Append(builder.BuildColumns(columns));
			sql.Append(" FROM ");
			sql.Append(builder.BuildTable(new SqlTable(table.GetName())));
			// The WHERE clause is added only when criteria are wanted and the built criteria text
			// is non-empty.
			if (withCriteria) {
				string criteria = builder.BuildCriteria(statement.GetCriteria());
				if (ValueHelper.MeasureStringLength<string>(criteria, 412, 393) > 0) {
					sql.Append(" WHERE ");
					sql.Append(criteria);
				}
			}
			return ValueHelper2.ConvertToString<object>(sql, 'ʪ', 649);
		}
	}
}
