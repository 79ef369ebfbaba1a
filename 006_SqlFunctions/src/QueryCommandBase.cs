/*
 * Query commands that use CacheCommand's path selection and fall back to direct execution through
 * the context's data access. PrepareQuery adds literal and pseudo-column rewriting after the base
 * preparation. OnPrepare rejects joins unless join support is configured. ApplyRewrites simplifies
 * constant criteria and normalizes the query, and Normalize can expand asterisk columns.
 * WrapResult attaches the result to the ResultState kept on the context, creating one if none is
 * there.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	
	internal class QueryCommandBase : CacheCommand
	{
		
		public QueryCommandBase()
		{
			return;
		}
		
		protected internal override void PrepareQuery()
		{
			base.PrepareQuery();
			// Rewriting applies only when the query is a SELECT, INSERT, UPDATE, DELETE, UPSERT or
			// GetDeleted statement.
			bool hasStatement = !(this.ParsedQuery.GetSelect() == null && this.ParsedQuery.GetInsert() == null && this.ParsedQuery.GetUpdate() == null && this.ParsedQuery.GetDelete() == null && this.ParsedQuery.GetUpsert() == null && this.ParsedQuery.GetGetDeleted() == null);
			if (hasStatement)
			{
				new CriteriaLiteralModifier(this.Context).Modify(this.ParsedQuery);
				EvdeFen.Sql.IDataAccess access = this.Context.GetDataAccess();
				EvdeFen.Sql.ColumnInfo[] columns = null;
				// Walks the data access chain through GetNext and stops at the first
				// ConnectionProxy. Columns are fetched through a new proxy bound to the context.
				// Any failure leaves columns null, and PseudoColumnModifier still runs with it.
				while (access != null) {
					if (access is ConnectionProxy) {
						try {
							ConnectionProxy proxy = new ConnectionProxy(null);
							proxy.SetConnection(this.Context);
							EvdeFen.Sql.SqlTable table = this.ParsedQuery.GetStatement().GetTable();
							if (table != null) {
								columns = proxy.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
							}
						} catch (System.Exception) {}
						break;
					}
					access = access.GetNext();
				}
				new PseudoColumnModifier(columns).Modify(this.ParsedQuery);
			}
			return;
		}
		
		protected internal override void OnPrepare()
		{
			base.OnPrepare();
			// A SELECT with joins passes only when IsJoinSupport is configured. Statements other
			// than SELECT always pass.
			bool supported = this.ParsedQuery.GetSelect() == null || this.ParsedQuery.GetSelect().GetJoins().Size() <= 0 || MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.IsJoinSupport);
			if (!supported)
			{
				throw ErrorMessages7.CreateException(402);
			}
			return;
		}
		
		protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet results)
		{
			EvdeFen.Sql.IResultSet wrapped = base.WrapResult(results);
			ResultState state = this.Context.GetContext();
			// An existing state is reused and only its result set is replaced. Otherwise a new one
			// is created and stored on the context.
			if (state == null)
			{
				state = new ResultState(this.Context, this.Table, this.ParsedQuery);
				this.Context.SetContext(state);
			}
			state.SetResultSet(wrapped);
			return wrapped;
		}
		
		protected internal override EvdeFen.Sql.IResultSet ExecuteDirect()
		{
			EvdeFen.Sql.IDataAccess access = this.Context.GetDataAccess();
			return access.ExecuteQuery(new EvdeFen.Sql.SQLQuery(this.ParsedQuery, this.GetCommandType()), this.Parameters, this.GetBehavior());
		}
		
		public override bool ApplyRewrites()
		{
			// The base return value is dropped, so the result reports only the changes made here.
			base.ApplyRewrites();
			bool rewritten = false;
			if (this.ParsedQuery.GetSelect() != null) {
				EvdeFen.Sql.SqlUtilities.CheckTableReference(this.ParsedQuery.GetSelect());
			}
			if (this.ParsedQuery.GetSelect() != null) {
				Asn1Codec.SqlQueryRewriter.RebuildAliasedColumns(this.ParsedQuery.GetSelect().GetColumns());
			}
			// A criteria that evaluates to boolean false sets Behavior to 2 and keeps the query.
			// One equal to true is removed, and the SELECT is rebuilt and reparsed without a WHERE
			// clause.
			if (!this.Context.ShouldParseSql() && MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.AllowEvaluateCriteria, true) && this.ParsedQuery.GetSelect() != null && this.ParsedQuery.GetSelect().GetCriteria() != null && this.ParsedQuery.GetSelect().GetCriteria().IsEvaluatable()) {
				EvdeFen.Sql.SqlValue value = this.ParsedQuery.GetSelect().GetCriteria().Evaluate();
				if (value.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN && !value.GetValueAsBool(true)) {
					this.Behavior = 2;
				} else if (value.Equals((object)true)) {
					EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					builder.SetStatement(this.ParsedQuery.GetSelect());
					builder.SetCriteria(null);
					this.ReplaceQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()));
					rewritten = true;
				}
			}
			EvdeFen.Sql.SqlStatement statement = this.ParsedQuery.GetStatement();
			this.Normalize(this.ParsedQuery);
			// A reference comparison detects whether Normalize replaced the statement. Date
			// formats are then applied again to the new one.
			if ((object)statement != (object)this.ParsedQuery.GetStatement())
			{
				rewritten = true;
				this.ApplyDateFormats();
			}
			return rewritten;
		}
		
		public override void Normalize(EvdeFen.Sql.SqlParser parser)
		{
			base.Normalize(parser);
			try {
				// Expansion needs ExpandAsteriskColumn on, ShouldParseSql off and a named table.
				// Any exception is recorded as a level-2 warning instead of failing the prepare.
				bool skip = this.Context.ShouldParseSql() || !MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ExpandAsteriskColumn, false) || this.Table == null || Utilities.IsNullOrEmpty(this.Table.GetName());
				if (!skip) {
					EvdeFen.Sql.SqlParser expanded = WildcardExpander.ExpandParser(parser, this);
					if (!expanded.Equals((object)parser)) {
						parser.GetStatement().SetColumns(expanded.GetStatement().GetColumns());
					}
				}
			} catch (System.Exception ex) {
				this.Context.SetAttribute(MessageCatalog.Format("Warning: {0}", new object[] { Utilities.GetMessage(ex) }), 2);
			}
			return;
		}
	}
}
