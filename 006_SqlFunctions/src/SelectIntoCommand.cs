using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	
	internal sealed class SelectIntoCommand : QueryCommandBase
	{
		/// <summary>
		/// These fields are set by PrepareQuery and read by CreateResultSet, so preparation must
		/// run first. An empty exportProvider means no export.
		/// </summary>
		private EvdeFen.Sql.SqlTable targetTable;
		private string targetDatabase;
		private string exportProvider;
		private string exportConnectionString;
		
		public SelectIntoCommand()
		{
			return;
		}
		
		protected internal override void PrepareQuery()
		{
			EvdeFen.Sql.SqlSelectIntoStatement selectInto = this.ParsedQuery.GetSelectInto();
			this.targetTable = selectInto.GetSelectIntoTable();
			this.targetDatabase = selectInto.GetSelectIntoDatabase();
			string target = this.targetDatabase;
			if (Utilities.IsNullOrEmpty(target)) {
				target = this.targetTable.GetCatalog();
			}
			if (Utilities.IsNullOrEmpty(target)) {
				target = this.targetTable.GetSchema();
			}
			if (Utilities.IsNullOrEmpty(target)) {
				target = this.targetTable.GetName();
			}
			string[] parts = SelectIntoCommand.SplitDatabaseUrl(target);
			if ((parts != null) && (parts.Length == 2)) {
				this.exportProvider = parts[0];
				this.exportConnectionString = parts[1];
			}
			if (!(Utilities.IsNullOrEmpty(this.exportProvider))) {
				EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(MySqlDbOptions.optionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.Dialect));
				// Only the inner SELECT is kept for the source side. Table creation and inserts at
				// the target are done in CreateResultSet.
				this.ParsedQuery = EvdeFen.Sql.SqlParser.Parse(builder.Build((EvdeFen.Sql.SqlStatement)selectInto.GetSelectStatement()));
			}
			base.PrepareQuery();
			return;
		}
		
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
		{
			EvdeFen.Sql.IResultSet results = base.CreateResultSet();
			if (Utilities.IsNullOrEmpty(this.exportProvider))
			{
				return results;
			}
			EvdeFen.Sql.IDataAccess access = SelectIntoCommand.CreateExportAccess(this.exportProvider, this.exportConnectionString);
			// Disconnect is in the finally block, so the export connection is released even when
			// creation or an insert throws.
			access.Connect();
			try {
			EvdeFen.Sql.ColumnInfo[] columns = results.GetMetadata();
			EvdeFen.Sql.SqlParser createParser = EvdeFen.Sql.SqlParser.Parse(SelectIntoCommand.BuildCreateTableSql(this.targetTable, columns));
			access.ExecuteQuery(new EvdeFen.Sql.SQLQuery(createParser, 1), null, 0);
			EvdeFen.Sql.SqlParser insertParser = EvdeFen.Sql.SqlParser.Parse(SelectIntoCommand.BuildInsertSql(this.targetTable, columns));
			EvdeFen.Sql.SQLQuery insertQuery = new EvdeFen.Sql.SQLQuery(insertParser, 1);
			access.PrepareQuery(insertQuery);
			EvdeFen.Sql.QueryParameterCollection parameters = SelectIntoCommand.BuildParameters(columns);
			int rowsAffected = 0;
			// Parameters are filled by position, so parameter i takes result column i. The counts
			// reported by each insert are summed.
			while (results.Next()) {
				int index = 0;
				while (index < parameters.Size()) {
					parameters.Get(index).SetValue(results.GetValue(index));
					index++;
				}
				rowsAffected += access.ExecuteQuery(insertQuery, parameters, 0).GetRowsAffected();
			}
			return new EmptyDataReader(rowsAffected);
			} finally {
				access.Disconnect();
			}
		}
		
		private static string BuildCreateTableSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetCreateStatement(new EvdeFen.Sql.SqlCreateTableStatement((EvdeFen.Sql.Dialect)null));
			builder.SetTable(table);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
			int index = 0;
			while (index < columns.Length) {
				EvdeFen.Sql.ColumnInfo column = columns[index];
				EvdeFen.Sql.SqlColumnDefinition definition = new EvdeFen.Sql.SqlColumnDefinition();
				definition.ColumnName = column.GetColumnAlias();
				// Size and scale are turned into text. A null type name becomes "".
				definition.ColumnSize = new System.Text.StringBuilder().Append(column.GetColumnSize()).ToString();
				definition.Scale = new System.Text.StringBuilder().Append(column.GetScale()).ToString();
				definition.DataType = column.GetDataTypeName() ?? "";
				definition.IsKey = column.GetIsKey();
				definitions.Add(definition);
				index++;
			}
			builder.SetCreateColumns(definitions);
			return builder.Build();
		}
		
		private static string BuildInsertSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetStatement(new EvdeFen.Sql.SqlInsertStatement((EvdeFen.Sql.Dialect)null));
			builder.SetTable(table);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> values = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			int index = 0;
			while (index < columns.Length) {
				// The same list serves as both the column list and the values: each alias is
				// paired with a "?" placeholder, in the order BuildParameters uses.
				values.Add(new EvdeFen.Sql.SqlGeneralColumn(columns[index].GetColumnAlias(), new EvdeFen.Sql.SqlValueExpression("?")));
				index++;
			}
			builder.SetColumns(values);
			builder.SetValues(values);
			return builder.Build();
		}
		
		private static EvdeFen.Sql.QueryParameterCollection BuildParameters(EvdeFen.Sql.ColumnInfo[] columns)
		{
			EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
			int index = 0;
			while (index < columns.Length) {
				EvdeFen.Sql.ColumnInfo column = columns[index];
				parameters.Add(new EvdeFen.Sql.QueryParameter(column.GetColumnAlias(), column.GetDataType(), (object)null));
				index++;
			}
			return parameters;
		}
		
		private static EvdeFen.Sql.IDataAccess CreateExportAccess(string provider, string connectionString)
		{
			EvdeFen.Sql.IDataAccess access;
			if (StringUtil.EqualsIgnoreCase(provider, "csv")) {
				access = new DelimitedFileAccess(null);
			} else {
				// Any provider other than "csv" (case-insensitive) is rejected.
				throw new NamedException("", ErrorFactory.f("Invalid database URL: '{0}'", new object[] { provider }));
			}
			CacheDataConnection connection = new PooledConnection("Data Export Provider");
			connection.SetConnectionProperty("_connection", connectionString);
			ConnectionStringParser reader = new ConnectionStringParser(connectionString);
			// Pairs become connection properties until the parser returns null or throws. A parse
			// error stops reading and keeps the pairs already read, alongside the whole string
			// stored under "_connection".
			while (true) {
				try {
					ConnectionStringToken token = reader.ReadNextPair();
					if (token == null) {
						break;
					}
					connection.SetConnectionProperty(token.RawKey, token.Value);
				} catch (System.Exception) {
					break;
				}
			}
			access.SetConnection(connection);
			return access;
		}
		
		private static string[] SplitDatabaseUrl(string value)
		{
			string[] parts;
			if (value == null) {
				parts = null;
			} else {
				string lower = value.ToLower();
				// Splits at the first "://", keeping the original case in both parts. Returns null
				// for a null value or when the separator is absent.
				int index = lower.IndexOf("://");
				if (index <= -1) {
					parts = null;
				} else {
					parts = new string[] { StringUtil.SliceOf(value, 0, index), StringUtil.SliceOf(value, (index + 3), value.Length) };
				}
			}
			return parts;
		}
	}
}
