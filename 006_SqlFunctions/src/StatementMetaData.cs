using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A statement pass that gives output columns unique, length-limited names.
	/// </summary>
	internal class ColumnAliasRewriter : SqlModifier {
		/// <summary>
		/// Strip vowels from long column names.
		/// </summary>
		private bool doRemoveVowels;
		/// <summary>
		/// Maximum length of an output column name.
		/// </summary>
		private int maxLength;
		/// <summary>
		/// Known output column names.
		/// </summary>
		private TypedHashtable<string, string> columnNames;
		
		public ColumnAliasRewriter() {
			columnNames = new TypedHashtable<string, string>();
		}

		/// <summary>
		/// Sets the maximum length of an output column name.
		/// </summary>
		public void SetMaxNameLength(int maxLength) {
			this.maxLength = maxLength;
		}

		/// <summary>
		/// Enable vowel removal for shortening column names that go beyond the max length.
		/// </summary>
		public void SetRemoveVowels(bool doRemoveVowels) {
			this.doRemoveVowels = doRemoveVowels;
		}

		/// <summary>
		/// Visit a column during traversal.
		/// </summary>
		/// <param name="c">The column to visit.</param>
		protected override SqlColumn Visit(SqlColumn c) {
			SqlColumn result;
			if (c is SqlGeneralColumn) {
				var gct = (SqlGeneralColumn) c;
				var tDef = gct.GetTable();
				tDef = _statement.GetResolvedTable(tDef == null?null:tDef.GetName());
				string serverName = gct.GetColumnName();
				// The key is "fulltable[column]", lower-cased. InUse relies on this prefix form to
				// find names already given to the same table.
				string qualifiedTable = Utilities.ToLowerInvariant(tDef.GetFullName() + "[" + serverName + "]");
				string normalizedName;
				// The same table column always gets the same generated name, however often it is
				// visited.
				if(columnNames.ContainsKey(qualifiedTable)){
					normalizedName = columnNames.Get(qualifiedTable);
				}
				else {
					normalizedName = GenerateColumnName(columnNames, tDef, serverName, maxLength, doRemoveVowels);
					columnNames.Replace(qualifiedTable, normalizedName);
				}

				// The alias is kept only for columns in the select list; columns used elsewhere
				// are rebuilt without one.
				if(this._statement.GetColumns().IndexOf(c)>-1){
					result = new SqlGeneralColumn(c.GetTable(), normalizedName, c.GetAlias(), c.GetValueExpr());
				}
				else result = new SqlGeneralColumn(c.GetTable(), normalizedName, c.GetValueExpr());
			} else if(c is SqlSubQueryColumn){
				var src = (SqlSubQueryExpression)c.GetExpr();
				// The subquery is rewritten on a clone and substituted only if Modify reports a
				// change, so the source statement is left as it was.
				var clonedQuery = (SqlQueryStatement)src.GetQuery().Clone();
				bool done = this.Modify(new SqlParser((SqlStatement)clonedQuery));
				if(done){
					result = new SqlSubQueryColumn(c.GetAlias(), new SqlSubQueryExpression(clonedQuery));
				}else{
					result = c;
				}
			}
			else {
				result = base.Visit(c);
			}
			return result;
		}

		/// <summary>
		/// Normalize the column name.
		/// </summary>
		/// <param name="columnNames">Known output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="serverName">Server side column name.</param>
		/// <param name="maxLength">Maximum length of column name.</param>
		/// <param name="removeVowels">True if vowel removal is allowed, false otherwise.</param>
		/// <returns>A normalized column name.</returns>
		public static string GenerateColumnName(TypedHashtable<string, string> columnNames, SqlTable table, string serverName,
			int maxLength, bool removeVowels) {
			string started = serverName;
			if (removeVowels) {
				foreach(string vowel in vowels){
					started = started.Replace(vowel, "");
				}
			}
			// One character is held back so a numeric suffix can be added. For example, a max of
			// 10 truncates names to 9 characters. A max of 0 or 1 disables truncation.
			maxLength--;	// room for a suffix
			if ((maxLength > 0) && (started.Length > maxLength)) {
				started = StringUtil.Substring(started, 0, maxLength);
			}
			// A name counts as taken only if it is already used for the same table. Other tables
			// may reuse it.
			if (InUse(columnNames, table, started)) {
				started = GetNextName(columnNames, table, started, maxLength);
				if (started == null) {
					string repeated = "ColumnNameNormalizer";
					string detail = "Can not resolve the conflicted column '{0}'.";
					string[] arguments = new string[]{serverName};
					throw new NamedException(repeated, Utilities.FormatWith(detail, arguments));
				}
			}
			string resolvedName = started;
			return resolvedName;
		}

		/// <summary>
		/// Search known output column names.
		/// </summary>
		/// <param name="columnNames">The output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="name">The column name to search.</param>
		/// <returns>True found, false otherwise.</returns>
		private static bool InUse(TypedHashtable<string, string> columnNames, SqlTable table, string name) {
		    bool inUse = false;
			bool proceed = columnNames != null;
			if (proceed) {
			    string tableName = Utilities.ToLowerInvariant(table.GetFullName() + "[");
				ListEnumerator keys = columnNames.GetKeyList();
				while (keys.HasMore()) {
					string columnName = (string) keys.NextItem();
					bool res3 = Utilities.EqualsIgnoreCase(name, columnNames.Get(columnName));
					// The length check makes sure the key is longer than the "table[" prefix
					// before its start is compared.
					if (res3 && (columnName.Length>tableName.Length))
					{
						string sub = StringUtil.Substring(columnName, 0, tableName.Length);
						bool res2 = Utilities.EqualsIgnoreCase(tableName, sub);
						if (res2)
						{
							inUse = true;
							break;
						}
					}
				}
			}
			bool exist = inUse;
			return exist;
		}

		/// <summary>
		/// Generate the next name in the queue.
		/// </summary>
		/// <param name="columnNames">Output column names.</param>
		/// <param name="table">The table.</param>
		/// <param name="name">The name to start from.</param>
		/// <param name="maxLength">Maximum length of a column name.</param>
		/// <returns>A string value that is the name.</returns>
		private static string GetNextName(TypedHashtable<string, string> columnNames, SqlTable table, string name, int maxLength) {
		    string nextName;
			// Null is returned once the stem is used up. GenerateColumnName turns that into a
			// conflict error.
			if (Utilities.IsNullOrEmpty(name)) {
				nextName = null;
				return nextName;
			}
			// One more character is dropped to make room for the suffix. The digits 0, 1, 2… are
			// tried in turn. For example, with maxLength 9, "abcdefghi" is tried as "abcdefgh0" to
			// "abcdefgh9". When the digits no longer fit, the stem is shortened again and the
			// search recurses.
			string started = StringUtil.Substring(name, 0, name.Length - 1);
			int allowed = maxLength - started.Length;
			int i = 0;
			while(true){
				if (string.Concat(i).Length > allowed) {
					nextName = GetNextName(columnNames, table, started, maxLength);
					break;
				}
				if (!InUse(columnNames, table, started + i)) {
					nextName = started + i;
					break;
				} else {
					i++;
				}
			}
			return nextName;
		}
		/// <summary>
		/// "y" counts as a vowel here, both upper and lower case.
		/// </summary>
		private static String[] vowels = new String[]{"a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y"};
	}

	/// <summary>
	/// Metadata visitor.
	/// </summary>
	internal class SchemaMetadataVisitor : ISqlQueryVisitor {
		/// <summary>
		/// Columns of the table in table def order.
		/// </summary>
		private ExpressionList<Binding> bestColumns;
		private String tableName;
		protected internal ColumnInfoCollection ColumnInfos;

		public SchemaMetadataVisitor(CacheDataConnection connection, string dbTableName, ExpressionList<Binding> bestColumns, ExpressionList<Binding> serverColumns) {
			this.bestColumns = bestColumns;
			String innerTableName=null;
			if(serverColumns!=null){
				// The first non-null TableName in the server columns is used. An empty value also
				// stops the search and then falls back to dbTableName.
				for(int idx=0;idx<serverColumns.GetCount();idx++){
					if(innerTableName!=null){
						break;
					}
					innerTableName=serverColumns.GetAt(idx).GetPropertyString("TableName");
				}
				if(Utilities.IsNullOrEmpty(innerTableName)) innerTableName=dbTableName;
				SysCatalogConnection schemaMgr = new SysCatalogConnection(null);
				schemaMgr.SetConnection(connection);
				// metadata is matched to serverColumns by position, so BuildColumnInfos must
				// return one entry per server column in order.
				ColumnInfo[] metadata = schemaMgr.BuildColumnInfos(innerTableName, serverColumns, false);
				ColumnInfo[] metadata2 = new ColumnInfo[metadata.Length];
				for (int i = 0; i < metadata.Length; i++) {
					ColumnInfo current = metadata[i];
					// BaseColumnName is preferred as the label, so aliased server columns still
					// map to their base column.
					String label = serverColumns.GetAt(i).GetPropertyString("BaseColumnName");
					if(label==null){
						label = current.GetColumnName();
					}
					metadata2[i] = new ColumnInfo(i, current.GetTableName(),
						current.GetTableAlias(), label, current.GetColumnAlias(), current);
				}
				ColumnInfos = new ColumnInfoCollection(metadata2);
			}
			this.tableName = innerTableName;
		}
		public ColumnInfoCollection GetColumnInfos(){
			ColumnInfoCollection ret = ColumnInfos;
			return ret;
		}
	

		/// <summary>
		/// Visit a table.
		/// </summary>
		/// <param name="node">The table to visit.</param>
		public virtual void Visit(SqlTable node) {
		}

		/// <summary>
		/// Visit a statement.
		/// </summary>
		/// <param name="node">The statement to visit.</param>
		public virtual void Visit(SqlStatement node) {
		}

		/// <summary>
		/// Visit a column.
		/// </summary>
		/// <param name="node">The column to visit.</param>
		public virtual void Visit(SqlColumn node) {
			SetupColumn(node, ColumnInfos);
			// SetupColumn always sets metadata, so this check guards against SqlColumnMeta
			// behaviour that is not shown here.
			bool res = node.GetMetadata() == null;
			if(res){
				string deligate = "MetadataSchemaMgr";
				string detail = "Unrecognized column [{0}] in query for table [{1}].";
				object[] arguments = new object[]{node.GetColumnName(), ""};
				throw ErrorFactory.Create(deligate,detail,arguments);
			}
		}

		/// <summary>
		/// Visit a conditional node.
		/// </summary>
		/// <param name="node">The conditional node.</param>
		public virtual void Visit(SqlConditionNode node) {
		}

		/// <summary>
		/// Setup meta-data for a column.
		/// </summary>
		/// <param name="node">The column to install/setup.</param>
		/// <param name="table">The table meta-data.</param>
		private void SetupColumn(SqlColumn node, ColumnInfoCollection table) {
		    string originalName = node.GetColumnName();
		    string Alias = node.GetAlias();
		    // A column that is missing from the collection gets bare metadata built from its name
		    // and alias instead of failing.
		    bool isCreaet = table == null || !table.ContainsColumn(originalName, Alias);
			node.SetMetadata(isCreaet?new SqlColumnMeta(new ColumnInfo(originalName, node.GetAlias())):SetColumn(originalName, Alias, table));			
		}

		/// <summary>
		/// Find and setup appropriate column meta-data.
		/// </summary>
		/// <param name="originalName">The original column name.</param>
		/// <param name="alias">The column alias.</param>
		/// <param name="table">The table def.</param>
		/// <returns>Statement column meta-data.</returns>
		private SqlColumnMeta SetColumn(string originalName, string alias, ColumnInfoCollection table) {
		    ColumnInfo info = table.FindColumn(originalName, alias);
			SqlColumnMeta theColMeta = new SqlColumnMeta(info);
			theColMeta.OriginalName = info.GetColumnAlias();
			SqlColumnMeta ret = theColMeta;
			return ret;
		}
	}

	/// <summary>
	/// Build column metadata based on a result set meta-data.
	/// </summary>
	internal sealed class DataReaderSchemaVisitor : SchemaMetadataVisitor {
		/// <summary>
		/// The result set.
		/// </summary>
		private IDataReader resultSet;

		public DataReaderSchemaVisitor(CacheDataConnection connection, IDataReader resultSet, string tableName)
			: base(connection, tableName, null, null) {
			this.resultSet = resultSet;
			ExpressionList<ColumnInfo> metadata;
	    		try {
				metadata = BuildMetadata(resultSet);
			    }
			    catch (Exception ex) {
				throw new NamedException("CacheSchemaMgr", ErrorFormatter.GetMessage(ex));
			    }
			ColumnInfos = new ColumnInfoCollection(metadata.ToTypedArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Statements need no handling here.
		/// </summary>
		/// <param name="node">The statement to visit.</param>
		public override void  Visit(SqlStatement node) {
		}

		/// <summary>
		/// Convert an object value into an integer, or return a default.
		/// </summary>
		/// <param name="o">The object.</param>
		/// <param name="def">Default to return if the object cannot be converted.</param>
		/// <returns>An integer value.</returns>
		private int GetValueAsInteger(object o, int def) {
			int ret = (o != null && o != DBNull.Value) ? Convert.ToInt32(o) : def;
			return ret;
		}

		/// <summary>
		/// Convert an object value into a boolean, or return a default.
		/// </summary>
		/// <param name="o">The object.</param>
		/// <param name="def">Default to return if the object cannot be converted.</param>
		/// <returns>A boolean value.</returns>
		private bool GetValueAsBoolean(object o, bool def) {
			bool ret = (o != null && o != DBNull.Value) ? Convert.ToBoolean(o) : def;
			return ret;
		}

		/// <summary>
		/// Build metadata from a result set.
		/// </summary>
		/// <returns>Metadata from a result set.</returns>
		private ExpressionList<ColumnInfo> BuildMetadata(IDataReader resultSet) {
			DataTable table = resultSet.GetSchemaTable();
		    ExpressionList<ColumnInfo> paramMetadata = new ExpressionList<ColumnInfo>();
			for (int i = 0; i < table.Rows.Count; i++) {
				DataRow theRow = table.Rows[i];
				Type dataType = (Type)(((DataRow)theRow)["DataType"]);
				bool hasPrimaryKeyFlag=false;
				hasPrimaryKeyFlag = table.Columns.IndexOf("IsKey") > -1 ? GetValueAsBoolean(((DataRow)theRow)["IsKey"], false) : false;
				// When no nullability is reported, a key column is taken as non-null and any other
				// column as nullable.
				bool isNullable = table.Columns.IndexOf("IsNullable") > -1 ? GetValueAsBoolean(((DataRow)theRow)["IsNullable"], !hasPrimaryKeyFlag) : !hasPrimaryKeyFlag;
			  	bool isReadOnly = table.Columns.IndexOf("IsReadOnly") > -1 ? GetValueAsBoolean(((DataRow)theRow)["IsReadOnly"], false) : false;
			  	bool isAutoInc = table.Columns.IndexOf("IsAutoIncrement") > -1 ? GetValueAsBoolean(((DataRow)theRow)["IsAutoIncrement"], false) : false;
			  	int numPrec = table.Columns.IndexOf("NumericPrecision") > -1 ? GetValueAsInteger(((DataRow)theRow)["NumericPrecision"], 0) : 0;
			  	int numScale = table.Columns.IndexOf("NumericScale") > -1 ? GetValueAsInteger(((DataRow)theRow)["NumericScale"], 0) : 0;
				int columnSize = table.Columns.IndexOf("ColumnSize") > -1 ? GetValueAsInteger(((DataRow)theRow)["ColumnSize"], 0) : 0;
				// A missing or null Ordinal falls back to the schema row position.
				int ordinalPosition = table.Columns.IndexOf("Ordinal") > -1 ? GetValueAsInteger(((DataRow)theRow)["Ordinal"], i) : i;
				int dataTypeValueFromTypesTable = (int)SchemaHelper.ToDbType(dataType);
			  	string dataTypeNameForQuery = SchemaHelper.ToTypeName((DbType)dataTypeValueFromTypesTable);
			  	string catalogName;
				try{
					// Some providers lack these schema columns; reading a missing one throws, so
					// the value is left empty or null.
					catalogName = ((DataRow)theRow)["BaseCatalogName"] as string;
				}catch{
					catalogName = "";
				}
				string baseSchemaName = ((DataRow)theRow)["BaseSchemaName"] as string;
				string tableNameInQuery = null;
				try {
					// TableName is preferred, and BaseTableName is used only when TableName is
					// absent or null.
					tableNameInQuery = tableNameInQuery == null ? ((DataRow)theRow)["TableName"] as string : tableNameInQuery;
				}catch(Exception){}
				try {
					tableNameInQuery = tableNameInQuery == null ? ((DataRow)theRow)["BaseTableName"] as string : tableNameInQuery;
				}catch(Exception){}
				string columnNameForQuery = ((DataRow)theRow)["ColumnName"] as string;
				// When the provider reports its own type name, these names replace the type codes
				// derived from the CLR type.
				if(resultSet is IDataTypeNameSource){
					string nameParts2 = ((IDataTypeNameSource)resultSet).GetDataTypeName(i);
					if(Utilities.EqualsIgnoreCase("tinyint", nameParts2)){
			  			dataTypeNameForQuery = nameParts2;
			  			dataTypeValueFromTypesTable = 2;
					}
					else if(Utilities.EqualsIgnoreCase("integer", nameParts2)){
			  			dataTypeNameForQuery = nameParts2;
			  			dataTypeValueFromTypesTable = 11;
					}
					else if(Utilities.EqualsIgnoreCase("bigint", nameParts2)){
			  			dataTypeNameForQuery = nameParts2;
			  			dataTypeValueFromTypesTable = 12;
					}
					else if(Utilities.EqualsIgnoreCase("double", nameParts2)){
			  			dataTypeNameForQuery = nameParts2;
			  			dataTypeValueFromTypesTable = 8;
					}
					else if(Utilities.EqualsIgnoreCase("decimal", nameParts2)){
			  			dataTypeNameForQuery = nameParts2;
			  			dataTypeValueFromTypesTable = 7;
					}
				}
				paramMetadata.Add(new ColumnInfo(ordinalPosition, Utilities.FormatWith("[{0}][{1}]", new string[]{tableNameInQuery, columnNameForQuery}),
					catalogName, baseSchemaName, tableNameInQuery, tableNameInQuery, columnNameForQuery, columnNameForQuery,
					dataTypeValueFromTypesTable, columnSize,
					numPrec, numScale, dataTypeNameForQuery, false,
               		false, false, isNullable, isReadOnly, hasPrimaryKeyFlag, isAutoInc, (string)null, (string)null, (ExtraInfoMap)null));
			}
			ExpressionList<ColumnInfo> metadata = paramMetadata;
			return metadata;
		}
	}
}
