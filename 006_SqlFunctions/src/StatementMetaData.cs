using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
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
					innerTableName=serverColumns.GetAt(idx).GetString("TableName");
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
					String label = serverColumns.GetAt(i).GetString("BaseColumnName");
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
