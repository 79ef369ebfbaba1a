using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// A result set that maps the columns of a statement onto a wrapped result set.
	/// </summary>
	internal class WrapperResultSet : ResultSetBase, IPageResult
	{
		/// <summary>
		/// Data type value that means "not specified".
		/// </summary>
		private const int NoValue = -99;

		/// <summary>
		/// The wrapped result set.
		/// </summary>
	    protected internal IResultSet InnerResultSet;

		/// <summary>
		/// Holds index and name mappings as pairs.
		/// </summary>
		protected internal ColumnMapping[] ColumnMappings;
		
		private bool useColumnAliasAsName;
		/// <summary>
		/// Creates a new wrapper result set.
		/// </summary>
		/// <param name="resultSet">The result set</param>
		/// <param name="statement">The SQL statement</param>
		/// <param name="connection">The connection</param>
		public WrapperResultSet(IResultSet resultSet, SqlStatement statement, CacheDataConnection connection)
			: this(resultSet, statement, connection, false)
		{
		}

		/// <summary>
		/// Current index of the result set.
		/// </summary>
		protected internal int RowNumber = -1;

		public WrapperResultSet(IResultSet resultSet, SqlStatement statement, CacheDataConnection connection, bool useColumnAliasAsName)
			: base(statement, connection, (StatementBase)null)
		{
			this.useColumnAliasAsName = useColumnAliasAsName;
			this.InnerResultSet = resultSet;
			BuildColumnMappings();
		}

		public override void AddNextPageWatcher(INextPageWatcher watcher){
			InnerResultSet.AddNextPageWatcher(watcher);
		}
		
		
		/// <summary>
		/// Gets the value at the given column index.
		/// </summary>
		/// <param name="columnIndex">Index of the column to get the value of.</param>
		/// <returns>The value for the column.</returns>
		public override object GetColumnValue(int columnIndex) {
		    // A column that is not specified falls back to the column metadata's data type when
		    // metadata is present, or else to the wrapped result set's own typing.
		    object val = ReadValue(columnIndex, NoValue);
		    return val;
		}

		/// <summary>
		/// Gets the value at the given column index.
		/// </summary>
		/// <param name="columnIndex">Index of the column to get the value of.</param>
		/// <param name="dataType">COLUMN DATA TYPE</param>
		/// <returns>The value for the column.</returns>
		public override object GetTypedValue(int columnIndex, int dataType) {
			object val = ReadValue(columnIndex, dataType);
			return val;
		}

		/// <summary>
		/// Moves to the previous position.
		/// </summary>
		/// <returns>False if past the beginning, true if on a row.</returns> 
		public override bool Previous() {
			bool res;
		    try {
				res = InnerResultSet.Previous();
				// RowNumber moves only on a successful step, so a failed move leaves it on the
				// last row reached. Read before the first Next, it stays -1.
				if (res) {RowNumber--;}
				return res;
		    }
		    catch (Exception e) {
		        throw new NamedException("WrapperResultSet", ErrorFormatter.GetMessage(e));
		    }
		}

		/// <summary>
		/// Moves to the next position.
		/// </summary>
		/// <returns>False if past the end, true if on a row.</returns>
		public override bool Next() {
		    bool res;
			try {
				res = InnerResultSet.Next();
				// RowNumber starts at -1, so the first successful Next makes it 0 and it counts
				// rows read from zero.
				if (res) {RowNumber++;}
				return res;
			}
			catch (Exception e) {
				throw new NamedException("WrapperResultSet", ErrorFormatter.GetMessage(e));
			}
		}

		/// <summary>
		/// Moves to an absolute row position.
		/// </summary>
		/// <param name="i">Row to move to.</param>
		/// <returns>True if there is a valid row.</returns>
		public override bool Absolute(int i) {
			bool res;
			try {
				res = InnerResultSet.Absolute(i);
				// RowNumber takes the requested position as is; it follows the wrapped set's own
				// numbering and is not recounted.
				if (res) {RowNumber=i;}
				return res;
			}
			catch (Exception e) {
				throw new NamedException("WrapperResultSet", ErrorFormatter.GetMessage(e));
			}
		}

		/// <summary>
		/// Closes the result set and deallocates resources.
		/// </summary>
		public override void Close() {
			try {
			    InnerResultSet.Close();
			}
			catch (Exception e) {
				throw new NamedException("WrapperResultSet", ErrorFormatter.GetMessage(e));
			}
		}

		/// <summary>
		/// Gets the index of the current row.
		/// </summary>
		/// <returns>The row index.</returns>
		public override int GetRowCount() {
		    // Despite the name, this returns the current row position and not a total: -1 before
		    // the first row, 0 on the first.
		    int row = RowNumber;
			return row;
		}

		/// <summary>
		/// Gets the number of rows affected by this result set.
		/// This method only applies to result sets generated from
		/// updateable statements.
		/// </summary>
		/// <returns>Number of rows affected.</returns>
		public override int GetRowsAffected() {
			int affected;
			bool res0 = (InnerResultSet) != null;
			if(res0){
				affected = InnerResultSet.GetRowsAffected();
			}
			else{
				// Without a wrapped result set, -1 means the affected count is not known.
				affected = -1;
			}
			return affected;
		}

		// IPageResult Implementation
		public bool SetIndexWithinPage(int i) {
			bool res;
			// Paging is passed through only when the wrapped set supports it. The other paging
			// calls throw in that case rather than guessing a value.
			bool res0 = InnerResultSet is IPageResult;
			if(res0){
				res = ((IPageResult)InnerResultSet).SetIndexWithinPage(i);
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"setIndexWithinPage"}));
			}
			return res;
		}

		public void SetCacheSize(int i) {
			bool res0 = InnerResultSet is IPageResult;
			if(res0){
				((IPageResult)InnerResultSet).SetCacheSize(i);
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"setCacheSize"}));
			}
		}

		public int GetRowsInPage() {
			int rows;
			bool res = InnerResultSet is IPageResult;
			if(res){
				rows = ((IPageResult)InnerResultSet).GetRowsInPage();
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"getRowsInPage"}));
			}
			return rows;
		}

		public int GetCacheSize() {
			int size;
			bool res = InnerResultSet is IPageResult;
			if(res){
				size = ((IPageResult)InnerResultSet).GetCacheSize();
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"getCacheSize"}));
			}
			return size;
		}

		public bool MoveToFirstPage() {
			bool res;
			bool res0 = InnerResultSet is IPageResult;
			if(res0){
				res = ((IPageResult)InnerResultSet).MoveToFirstPage();
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"moveToFirstPage"}));
			}
			return res;
		}

		public bool NextPage() {
			bool res;
			bool res0 = InnerResultSet is IPageResult;
			if(res0){
				res = ((IPageResult)InnerResultSet).NextPage();
			}
			else{
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("The method '{0}' is not supported yet.", new object[]{"nextPage"}));
			}
			return res;
		}

		public bool IsPagingSupport() {
			// Unlike the other paging members this never throws; a wrapped set without paging just
			// reports false.
			bool support = InnerResultSet is IPageResult && ((IPageResult)InnerResultSet).IsPagingSupport();
			return support;
		}
		// End of IPageResult Implementation

		/// <summary>
		/// Gets the value of a column at the current row with a given datatype.
		/// Server-side columns are read from the wrapped result set; client-side
		/// formulas and constants are evaluated locally. If the data type is not
		/// specified, the column metadata is consulted to deduce it.
		/// </summary>
		/// <param name="cindex">Index of the column.</param>
		/// <param name="dataType">The requested data type.</param>
		private object ReadValue(int cindex, int dataType){
			// Reading before the first successful Next or Absolute is refused, because no row is
			// current yet.
			if(RowNumber == -1){
				throw new NamedException("WrapperResultSet", ErrorFactory.FormatMessage("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}
			SqlColumn col = Statement.GetColumns().Get(cindex);
			SqlColumnMeta colMeta = col.GetMetadata();
			bool res0 = (colMeta != null) && (InnerResultSet != null) && (RowNumber != -1);
			if(!res0){
				return null;
			}
			// ColumnMappings is indexed by statement column, so it must be built for the same
			// column list that Statement.GetColumns returns here.
			ColumnMapping pair = ColumnMappings[cindex];
			int index = pair.GetColumnIndex();	// the server's index
			object retVal = null;
			// A mapped index of zero or more points at a server column; -1 means the value has to
			// be computed here from a formula or constant.
			if (index > -1) {		// server-side column
				try {
					if(dataType == NoValue){
						ColumnInfo info = colMeta.GetInfo();
						bool res1 = info != null;
						if(res1){
							retVal = InnerResultSet.GetValue(index, info.GetDataType());
						}
						else retVal = InnerResultSet.GetValue(index);
					}
					else retVal = InnerResultSet.GetValue(index, dataType);
				}
				catch (Exception ex){
					throw new NamedException("WrapperResultSet",ErrorFormatter.GetMessage(ex));
				}
			}
			else {			// client-side formula
				// Formula columns are evaluated against the wrapped set's current row, so any
				// server columns the formula uses must be in that set.
				bool res2 = colMeta.Formula != null && colMeta.EvaluateFormula;
				if(res2){
					bool res3 = (dataType == NoValue);
					if(res3){
						ColumnInfo info = colMeta.GetInfo();
						bool res4 = info != null;
						if(res4){
							dataType = info.GetDataType();		// use the expected column metadata
						}
					}
					IFunction f = colMeta.Formula.GetFunction();
					int def;
					bool res5 = (f != null);
					if(res5){
						// def is the type the formula yields as it stands. For aggregates the
						// column metadata's type is taken instead, because that is what the
						// evaluated value already has.
						def = f.GetReturnDataType();
						bool res6 = (f is ValidatedFunctionBase) && ((ValidatedFunctionBase)f).IsAggregate();
						if(res6){
							ColumnInfo info = colMeta.GetInfo();
							bool res7 = info != null;
							if(res7){
								def = info.GetDataType();	// use the expected column metadata
							}
						}
					}
					else def = 16;
					try{
						retVal = colMeta.Formula.Evaluate(InnerResultSet);
					}
					catch (Exception e){
						throw new NamedException("WrapperResultSet",ErrorFormatter.GetMessage(e));
					}
					try {
						ColumnInfo info = colMeta.GetInfo();
						// Conversion runs only when a type was asked for, or found in metadata,
						// and it differs from def. It goes through a string form and uses the
						// metadata scale, or no scale when the column has no metadata.
						bool needsConversion = (dataType != NoValue && dataType != def);
						if(needsConversion){
							retVal = ValueConverter2.Instance.FormatValue(retVal);
							int scale = info != null ? info.GetScale() : 0;
							retVal = ValueConverter2.Instance.ConvertValue((string)retVal, dataType, scale);
						}
					}
					catch (Exception e){
						// For types marked as ignored, a failed conversion is recorded on the
						// context and read as null instead of failing the read.
						if(IsTypeIgnored(dataType)){
							if(this.Context != null){
								this.Context.SetAttribute(ErrorFormatter.GetMessage(e), 0);
							}
							return null;
						}
						throw e;
					}
				}
				else if(colMeta.SqlConstant != null && colMeta.EvaluateConstant) {
					retVal = colMeta.SqlConstant.GetValueAsString((string)null);
					ColumnInfo info = colMeta.GetInfo();
					// A constant read without a type converts to the metadata's type.
					if(dataType == -1 || dataType == NoValue){
						dataType = info.GetDataType();
					}
					int scale = info.GetScale();
					retVal = ValueFormat.ConvertValue((string)retVal, dataType, scale);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Gets the page index of the wrapped result set.
		/// </summary>
		/// <returns>The page index, or -1 if the wrapped result set is not paged.</returns>
		public override int GetPageIndex() {
		    int pageIndex;
			bool res = InnerResultSet is PagedResultSet;
			if(res){
				pageIndex = ((PagedResultSet)InnerResultSet).GetPageIndex();
			}
			else{
				pageIndex = -1;
			}
			return pageIndex;
		}

		/// <summary>
		/// Duplicating is not supported; always returns null.
		/// </summary>
		/// <returns>Always null.</returns>
		public override ResultSetBase Duplicate() {
			ResultSetBase nxt = null;
			return nxt;
		}

		/// <summary>
		/// Initialize column mappings.
		/// </summary>
		protected internal virtual void BuildColumnMappings() {

			ExtraInfoMap colNameLookup = null;
			// In a join the same column name can come from several tables, so lookup keys are
			// qualified as "table.column".
			bool res0 = Statement.IsJoinQuery();
			if (InnerResultSet != null) {
				try {
					ColumnInfo[] columnMap = InnerResultSet.GetMetadata();
					bool res = (columnMap != null) && (columnMap.Length > 0);
					if(res){
						colNameLookup = new ExtraInfoMap();
						int i = 0;
						foreach(ColumnInfo ci in columnMap) {
							// Keys are lower-cased here and at each lookup, so matching ignores
							// case.
							string serverColLabelName = ci.GetColumnAlias().ToLower();
							if (res0) {
								// An internal table name wins over the table alias, and the
								// statement's own table alias is the last resort. The same order
								// has to be kept in the lookup below, or no key will match.
								string tableId = ci.GetExtraInfo("InternalTableName");
								string tableName;
								if(!Utilities.IsNullOrEmpty(tableId)){
									tableName = tableId;
								}
								else {
									tableName = ci.GetTableAlias();
									if(Utilities.IsNullOrEmpty(tableName)){
									  	SqlTable st = Statement.GetTable();
										tableName = (st != null) ? st.GetAlias() : null;
									}
								}
								string key;
								if(Utilities.IsNullOrEmpty(tableName)){
									key = serverColLabelName;
								}
								else {
									key = tableName.ToLower() + "." + serverColLabelName;
								}
								// When labels repeat, the first server column keeps the key. For
								// example, two "id" columns with no table map both statement
								// columns to server index 0.
								if(!colNameLookup.ContainsKey(key)){
									colNameLookup.Put(key, i);
								}
							}
							else {
								if (!colNameLookup.ContainsKey(serverColLabelName)) {
									colNameLookup.Put(serverColLabelName, i);
								}
							}
							i++;
						}// end foreach
					}
				} catch (Exception sqlex) {
				    throw new NamedException("WrapperResultSet", ErrorFormatter.GetMessage(sqlex));
				}
			}
			
			SqlTable tableDef = Statement.GetTable();
			ColumnMappings = new ColumnMapping[Statement.GetColumns().Size()];
			for (int i = 0;i < Statement.GetColumns().Size();i++) {
				Object idxObj = null;
				SqlColumn column = Statement.GetColumns().Get(i);
				SqlColumnMeta meta = column.GetMetadata();
				string columnId = null;
				if(meta != null && meta.GetInfo() != null){
					columnId = meta.GetInfo().GetExtraInfo("InternalTableName");
				}
				string serverName = column.GetColumnName();
				bool res1 = colNameLookup != null;
				if(res1){
					bool res2 = column is SqlGeneralColumn;
					if(res2){
						// Formula columns evaluated on the client get no server index; ReadValue
						// computes them instead.
						bool res3 = meta != null && meta.EvaluateFormula && meta.Formula != null;
						if(res3){
							idxObj = null;
						}
						else {
							// The alias is matched when the constructor flag asks for it, because
							// the server then labels its columns by alias.
							string colName = (this.useColumnAliasAsName ? column.GetAlias() : column.GetColumnName());
							bool res4 = res0;
							if(res4){
								bool res5 = Utilities.IsNullOrEmpty(columnId);
								if(res5){
									SqlTable table = column.GetTable();
									bool res6 = (table == null);
									if(res6){
										table = tableDef;
									}
									bool res7 = (table != null);
									if(res7){
										string tableNameAlias = table.GetAlias();
										bool res8 = !Utilities.IsNullOrEmpty(tableNameAlias);
										if(res8){
											colName = tableNameAlias.ToLower() + "." + colName;
										}
									}
								}
								else {
									colName = columnId.ToLower() + "." + colName;
								}
							}
							bool res9 = colName != null;
							if(res9){
								idxObj = colNameLookup.Get(colName.ToLower());
							}
						}
					}
					else if(column is SqlConstantColumn){
						string colName = column.GetAlias();
						if(colName != null){
							idxObj = colNameLookup.Get(colName.ToLower());
						}
					}
					else if(column is SqlFormulaColumn){
						// A formula column is looked up on the server only when its function runs
						// there, or when no function is known.
						bool lookUp = meta == null || meta.Formula == null || meta.Formula.GetFunction() == null || meta.Formula.GetFunction().IsEvaluatedOnServer();
						if(!lookUp){
							idxObj = null;
						}
						else {
							string colName = column.GetAlias();
							if(res0){
								if(Utilities.IsNullOrEmpty(columnId)){
									if(tableDef != null){
										string tableNameAlias = tableDef.GetAlias();
										if(!Utilities.IsNullOrEmpty(tableNameAlias)){
											colName = tableNameAlias.ToLower() + "." + colName;
										}
									}
								}
								else {
									colName = columnId.ToLower() + "." + colName;
								}
							}
							idxObj = colNameLookup.Get(colName.ToLower());
						}
					}
					else {
						bool res10 = column is SqlSubQueryColumn;
						if(res10){
							string colName = column.GetAlias();
							idxObj = colNameLookup.Get(colName.ToLower());
						}
					}
				}
				// Statement columns with no match keep -1 and are treated as client-side in
				// ReadValue.
				int index = -1;
				if (idxObj != null)	// ok, we have local column (not a formula)
					index = (int)idxObj;
				ColumnMappings[i] = new ColumnMapping(index, serverName);
			}
		}
		
		/// <summary>
		/// A simple data holder class that holds two value as a pair.
		/// </summary>
		protected internal sealed class ColumnMapping {
			private readonly int index;
			private readonly string name;
			public ColumnMapping(int i, string name) {
				this.index = i;
				this.name = name;
			}
			public int GetColumnIndex() {
			    int idx = this.index;
			    return idx;
			}

		}
	}
	
	internal sealed class NonFormulaResultSet : WrapperResultSet
	{
		public NonFormulaResultSet(IResultSet resultSet, SqlStatement statement, CacheDataConnection connection)
			: base(resultSet, statement, connection, true)
		{
		}

		/// <summary>
		/// Initialize column name mappings.
		/// </summary>
		protected internal override void BuildColumnMappings() {
		    SqlCollection<SqlColumn> columns = Statement.GetColumns();
		    ColumnMappings = new ColumnMapping[columns.Size()];
		    int i = 0;
		    int size = columns.Size();
		    while(i<size){
			    SqlColumn column = columns.Get(i);
			    if (column is SqlFormulaColumn) {
				    // Here statement column i maps to server column i, so the wrapped set must
				    // return the non-formula columns in the same positions. Formula columns get -1
				    // and are evaluated locally.
				    ColumnMappings[i] = new ColumnMapping(-1, column.GetColumnName());
			    }
			    else {
				    ColumnMappings[i] = new ColumnMapping(i, column.GetColumnName());
			    }
			    i++;
		    }	
		}
	}
}
