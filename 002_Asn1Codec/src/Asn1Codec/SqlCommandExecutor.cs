using System;
using MelmeTro.help.odata.pg_iistrouble_rst;

namespace Asn1Codec{
	/// <summary>
	/// Builds the input values of write operations from parsed SQL statements.
	/// </summary>
	public class SqlCommandExecutor
	{
		/// <summary>
		/// Connection implementation
		/// </summary>
		private ApiServerConnectionBase connection;

		/// <summary>
		/// Counter appended to "mappedname" keys when mapped input is on; reset to 1 for each
		/// statement so keys start at mappedname1.
		/// </summary>
		private int mappedIndex;

		private ObjectHashtable result;

		private ParseContext context;

		/// <summary>
		/// Constructor implementation
		/// </summary>
		/// <param name="connImpl">Connection used for accessing command functionality.</param>
		public SqlCommandExecutor(ApiServerConnectionBase connImpl)
		{
			context = new ParseContext();
			result = new ObjectHashtable();
			context.TableColumns = new TypedHashtable<string, ColumnInfoCollection>();
			connection = connImpl;
		}

		/// <summary>
		/// Parses and prepares the input SQL for further execution
		/// </summary>
		/// <param name="sql">Input SQL as SqlParser object</param>
		/// <param name="queryType">Type of the SQL statement.</param>
		/// <param name="parameters"><see cref="EvdeFen.Sql.QueryParameterCollection"/> collection which contains the parameters of <see cref="EvdeFen.Sql.SqlParser"/> object.</param>
		/// <returns>Returns the collection of column names and their values.</returns>
		public ObjectHashtable BuildParameters(EvdeFen.Sql.SqlParser sql, int queryType, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			int opType;

			context.Parser = sql;
			// Reset per call so the mapped names of one statement never continue the numbering of
			// the previous one.
			mappedIndex = 1;
			// A fresh table per call, so columns from an earlier statement never leak into this
			// result.
			result = new ObjectHashtable();
			opType = 0;
			// Query type 4 or a parsed stored-procedure call takes the procedure path, and no
			// column metadata is loaded for it.
			if(queryType == 4 || context.Parser.IsStoredProcedure())
			{
				result = BuildProcedureParameters(parameters);
			}
			else
			{
				if(context.Parser.GetStatement() != null)
				{
					// Column metadata is optional here; on failure the previous TableColumns stay
					// and PopulateColumn falls back to a default column info.
					try
					{
						context.TableColumns = this.connection.CollectStatementColumns(context.Parser.GetStatement());
					}
					catch(Exception)
					{
					}
				}
				// Checked after the metadata lookup, so an unparsed statement still throws even if
				// that lookup ran.
				if(context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.UNPARSED)
				{
					throw ErrorFactory2.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
				}
				// opType stays 0 for any other statement type, which makes PopulateStatement skip
				// the column list and handle only criteria.
				if(context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
				{
					opType = 2;
				}
				else if(context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT || context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT)
				{
					opType = 1;
				}
				else if(context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
				{
					opType = 3;
				}
				else if(context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.GETDELETED)
				{
					opType = 4;
				}
				if(context.Parser.GetStatement() != null)
				{
					PopulateStatement(result, context.Parser.GetStatement(), parameters, opType);
				}
			}

			return result;
		}

		/// <summary>
		/// Fills the settings collection from the input SQL statement
		/// </summary>
		/// <param name="settings">Collection receiving the column names and values.</param>
		/// <param name="stmt">Having parsed object</param>
		/// <param name="parameters"><see cref="EvdeFen.Sql.QueryParameterCollection"/> collection which is the parameters of <see cref="EvdeFen.Sql.SqlParser"/> object.</param>
		/// <param name="opType">
		/// Specifies the type of query for example:
		/// 1 - Insert
		/// 2 - Update
		/// 3 - Delete
		/// 4 - GetDeleted
		/// </param>
		private void PopulateStatement(ObjectHashtable settings, EvdeFen.Sql.SqlStatement stmt, EvdeFen.Sql.QueryParameterCollection parameters, int opType)
		{
			bool hasSubSelect;
			bool hasSubSelectUpdate;
			bool hasSubSelectDelete;
			object cols;
			EvdeFen.Sql.SqlTable table;

			hasSubSelect = stmt is EvdeFen.Sql.SqlInsertStatement && ((EvdeFen.Sql.SqlInsertStatement)stmt).GetSelect() != null;
			hasSubSelectUpdate = stmt is EvdeFen.Sql.SqlUpdateStatement && ((EvdeFen.Sql.SqlUpdateStatement)stmt).GetSelect() != null;
			hasSubSelectDelete = stmt is EvdeFen.Sql.SqlDeleteStatement && ((EvdeFen.Sql.SqlDeleteStatement)stmt).GetSelect() != null;

			// Statements fed by a sub-select have no literal values to collect, so nothing is
			// added for them.
			if(hasSubSelect || hasSubSelectUpdate || hasSubSelectDelete)
			{
				return;
			}

			if(stmt.GetColumns() != null && opType != 0)
			{
				cols = null;
				foreach(EvdeFen.Sql.SqlColumn col in stmt.GetColumns())
				{
					if(opType == 2)
					{
						// Column checks run only for updates and only when the flexible-schema
						// option is off; the column info is loaded once, on the first column.
						if(!AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false))
						{
							if(cols == null)
							{
								table = stmt.GetTable();

								// fetch the column info
								cols = this.connection.LoadColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), false, true);
							}
							ValidateColumn(this.connection, col, (ColumnInfoCollection)(cols));
						}
					}
					// Columns that are not general columns are passed over without error.
					if(col is EvdeFen.Sql.SqlGeneralColumn)
					{
						PopulateColumn(settings, ((EvdeFen.Sql.SqlGeneralColumn)col), null, parameters, true);
					}
				}
			}
			// WHERE criteria are collected for every opType, including 0, with isInsert false so a
			// repeated key overwrites the earlier value.
			if(stmt.GetCriteria() != null)
			{
				PopulateCriteria(settings, stmt.GetCriteria(), parameters);
			}
		}

		/// <summary>
		/// Populates query container from <see cref="EvdeFen.Sql.SqlExpression"/>
		/// </summary>
		/// <param name="se">SqlExpression</param>
		private void PopulateCriteria(ObjectHashtable settings, EvdeFen.Sql.SqlExpression se, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			// Walks NOT, comparison and AND/OR nodes; only comparisons whose left side is a column
			// add a value, and other nodes are ignored.
			if(se is EvdeFen.Sql.SqlConditionNot)
			{
				PopulateCriteria(settings, ((EvdeFen.Sql.SqlConditionNot)se).GetCondition(), parameters);
			}
			else if(se is EvdeFen.Sql.SqlCriteria)
			{
				if(((EvdeFen.Sql.SqlCriteria)se).GetLeft() is EvdeFen.Sql.SqlGeneralColumn)
				{
					PopulateColumn(settings, ((EvdeFen.Sql.SqlGeneralColumn)((EvdeFen.Sql.SqlCriteria)se).GetLeft()), ((EvdeFen.Sql.SqlCriteria)se).GetRight(), parameters, false);
				}
			}
			else if(se is EvdeFen.Sql.SqlCondition)
			{
				PopulateCriteria(settings, ((EvdeFen.Sql.SqlCondition)se).GetLeft(), parameters);
				PopulateCriteria(settings, ((EvdeFen.Sql.SqlCondition)se).GetRight(), parameters);
			}
		}

		/// <summary>
		/// Populates SQL INSERT &amp; UPDATE container using <see cref="EvdeFen.Sql.SqlGeneralColumn"/>
		/// </summary>
		/// <param name="settings">Output settings hashtable</param>
		/// <param name="gc">Input column</param>
		/// <param name="value">SQL expression</param>
		/// <param name="parameters">Input parameters</param>
		/// <param name="isInsert">Is INSERT statement</param>
		private void PopulateColumn(ObjectHashtable settings, EvdeFen.Sql.SqlGeneralColumn gc, EvdeFen.Sql.SqlExpression value, EvdeFen.Sql.QueryParameterCollection parameters, bool isInsert)
		{
			string tableName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(context.Parser.GetStatement().GetTableName(), 0, 0);
			string columnName = gc.GetColumnName();
			string colName;
			object colValue;
			string colValueStr;
			EvdeFen.Sql.QueryParameter param;
			object originalValue;

			// A null value means the column came from an INSERT or SET list, so its own value
			// expression is used.
			if(value == null)
			{
				value = gc.GetValueExpr();
			}

			colName = columnName;
			// With internal names on, the key becomes the "internalcolumnname" entry of the column
			// info, falling back to the SQL name when that is missing or empty.
			if(AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName))
			{
				ColumnInfoCollection extendedColInfo;
				string realName;

				// get column info
				extendedColInfo = this.connection.LoadColumns(null, null, tableName, false, true);
				realName = GetRealColumnName(columnName);
				if(extendedColInfo.ContainsKey(realName))
				{
					colName = extendedColInfo.GetKeyName(realName, "internalcolumnname");
				}

				// validate column name...if empty set it to original column name
				if(colName == null || colName.Length <= 0)
				{
					colName = columnName;
				}
			}

			// get the column info for the column and set the database datatype for the column here
			var formatter = this.connection.GetSqlDialect();
			var converter = this.connection.GetSqlEngine();
			ColumnInfoCollection colInfo;
			if(gc.GetTable() != null)
			{
				colInfo = context.TableColumns.Get2(gc.GetTable().GetValidName());
			}
			else
			{
				colInfo = context.TableColumns.Get2(tableName);
			}
			// Default used when no metadata is known for the column: data type 16 with size 2000.
			EvdeFen.Sql.ColumnInfo colInfoObj = new EvdeFen.Sql.ColumnInfo(gc.GetColumnName(), 16, 2000);

			// if there is column info for particular column use that
			if(colInfo != null && colInfo.ContainsKey(gc.GetColumnName()))
			{
				colInfoObj = colInfo.ColumnByName(gc.GetColumnName());
			}

			// A parameter value is used only when it is bound to a non-null value and the column
			// has no entry yet, so the first binding wins.
			if(IntParser.IsParameter(value))
			{
				param = GetParameter(parameters, ((EvdeFen.Sql.SqlValueExpression)value).GetParameterName());

				if(param != null && param.GetOriginalValue() != null && !settings.ContainsKey(columnName))
				{
					originalValue = param.GetOriginalValue();

					if(originalValue is string)
					{
						// Only these data type codes are converted and reformatted by the dialect;
						// other strings pass through as given.
						if(7 == colInfoObj.GetDataType() || 8 == colInfoObj.GetDataType() || 15 == colInfoObj.GetDataType() || 6 == colInfoObj.GetDataType() || 5 == colInfoObj.GetDataType())
						{
							colValue = converter.ConvertValue((string)originalValue, colInfoObj.GetDataType(), colInfoObj.GetScale());
							colValueStr = formatter.FormatAsString(colValue);
						}
						else
						{
							colValueStr = (string)originalValue;
						}
					}
					else
					{
						colValueStr = formatter.FormatAsString(param.GetOriginalValue());
					}

					SetValue(settings, colName, colValueStr, isInsert);
				}
			}
			else if(value is EvdeFen.Sql.SqlExpressionList)
			{
				// An IN-style list becomes one text value such as "(1,'a','b')", with strings and
				// datetimes quoted.
				TextBuilder sb = new TextBuilder();
				foreach(EvdeFen.Sql.SqlExpression val in ((EvdeFen.Sql.SqlExpressionList)value).GetExprList())
				{
					if(sb.Length > 0)
					{
						sb.Append(",");
					}

					string valueText;
					EvdeFen.Sql.SqlValueType variType;

					variType = EvdeFen.Sql.SqlValueType.UNKNOWN;
					valueText = "";

					if(IntParser.IsParameter(val))
					{
						param = GetParameter(parameters, ((EvdeFen.Sql.SqlValueExpression)val).GetParameterName());

						// An unbound or null parameter still adds an empty item, so the list keeps
						// its item count.
						if(param != null && param.GetOriginalValue() != null && !settings.ContainsKey(columnName))
						{
							variType = ParameterBinder.ToValueType(colInfoObj.GetDataType());
							originalValue = param.GetOriginalValue();

							if(originalValue is string)
							{
								// A numeric column's value is parsed and written back as a number, as a
								// numeric literal is below.
								if(7 == colInfoObj.GetDataType() || 8 == colInfoObj.GetDataType() || 15 == colInfoObj.GetDataType() || 6 == colInfoObj.GetDataType() || 5 == colInfoObj.GetDataType() || variType == EvdeFen.Sql.SqlValueType.NUMBER)
								{
									colValue = converter.ConvertValue((string)originalValue, colInfoObj.GetDataType(), colInfoObj.GetScale());
									valueText = formatter.FormatAsString(colValue);
								}
								else
								{
									valueText = (string)originalValue;
								}
							}
							else
							{
								valueText = formatter.FormatAsString(originalValue);
							}
						}
					}
					else
					{
						var evaluated = val.Evaluate();
						variType = evaluated.GetValueType();

						string evaluatedText = evaluated.GetValueAsString("");

						if(EvdeFen.Sql.SqlValueType.NUMBER == variType)
						{
							colValue = SqlValueConverter.Default.ConvertValue(evaluatedText, colInfoObj.GetDataType(), colInfoObj.GetScale());
							valueText = formatter.FormatAsString(colValue);
						}
						else
						{
							valueText = evaluatedText;
						}
					}

					if(variType == EvdeFen.Sql.SqlValueType.STRING || variType == EvdeFen.Sql.SqlValueType.DATETIME)
					{
						sb.Append("'").Append(valueText).Append("'");
					}
					else
					{
						sb.Append(valueText);
					}
				}

				SetValue(settings, colName, "(" + sb.ToString() + ")", isInsert);
			}
			else if(value is EvdeFen.Sql.SqlValueExpression)
			{
				// SQL NULL literals and non-value results are skipped, so such a column gets no
				// entry.
				Object variValue = value == null ? null : value.Evaluate();

				if(variValue is EvdeFen.Sql.SqlValue && ((EvdeFen.Sql.SqlValue)variValue).GetValueType() != EvdeFen.Sql.SqlValueType.NULL)
				{
					if(7 == colInfoObj.GetDataType() || 8 == colInfoObj.GetDataType() || 15 == colInfoObj.GetDataType())
					{
						if(((EvdeFen.Sql.SqlValue)variValue).GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER)
						{
							colValue = SqlValueConverter.Default.ConvertValue(((EvdeFen.Sql.SqlValue)variValue).GetValueAsString((string)null), colInfoObj.GetDataType(), colInfoObj.GetScale());
							colValueStr = formatter.FormatAsString(colValue);
						}
						else
						{
							colValue = converter.ConvertValue(((EvdeFen.Sql.SqlValue)variValue).GetValueAsString((string)null), colInfoObj.GetDataType(), colInfoObj.GetScale());
							colValueStr = formatter.FormatAsString(colValue);
						}
					}
					else if(6 == colInfoObj.GetDataType() || 5 == colInfoObj.GetDataType())
					{
						colValue = converter.ConvertValue(((EvdeFen.Sql.SqlValue)variValue).GetValueAsString((string)null), colInfoObj.GetDataType(), colInfoObj.GetScale());
						colValueStr = formatter.FormatAsString(colValue);
					}
					else
					{
						colValueStr = ((EvdeFen.Sql.SqlValue)variValue).GetValueAsString((string)null);
					}

					SetValue(settings, colName, colValueStr, isInsert);
				}
			}
		}

		/// <summary>
		/// Validate the <see cref="EvdeFen.Sql.SqlColumn"/>
		/// </summary>
		/// <param name="conn">Represents the API Connection</param>
		/// <param name="column">Sql column</param>
		/// <param name="columns">Column collection containing <see cref="EvdeFen.Sql.SqlColumn"/> details.</param>
		private static void ValidateColumn(ApiServerConnectionBase conn, EvdeFen.Sql.SqlColumn column, ColumnInfoCollection columns)
		{
			// The column must exist in the table, and it may be read-only only when the connection
			// allows read-only columns in updates.
			if(!columns.ContainsKey(column.GetColumnName()))
			{
				throw ErrorFactory2.Create("ColumnDoesNotExistException", "The column [{0}] does not exist", new Object[] {column.GetColumnName()});
			}

			if(!conn.GetConnectionBool("allowreadonlycolumnsinupdate", false) && columns.IsReadonlyByName(column.GetColumnName()))
			{
				throw ErrorFactory2.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new Object[] {column.GetColumnName()});
			}
		}

		/// <summary>
		/// Returns query parameter based on name.
		/// </summary>
		/// <param name="c"><see cref="EvdeFen.Sql.QueryParameterCollection"/> collection contains all the parameters of query.</param>
		/// <param name="a">Name of the parameter.</param>
		/// <returns>Returns <see cref="EvdeFen.Sql.QueryParameter"/> object.</returns>
		private static EvdeFen.Sql.QueryParameter GetParameter(EvdeFen.Sql.QueryParameterCollection c, String a)
		{
			return ParameterBinder.GetParameter(c, a) as EvdeFen.Sql.QueryParameter;
		}

		/// <summary>
		/// Returns real column name
		/// </summary>
		/// <param name="c">column name, to be extracted.</param>
		/// <returns>Returns column name as string.</returns>
		private static String GetRealColumnName(String c)
		{
			string name, a;

			// Takes the part before the first "#"; when that part is empty, as in "#a", every "#"
			// becomes "_".
			if(c.Contains("#"))
			{
				name = ByteConverter.Substring(c, 0, c.IndexOf('#'));
				if(StringUtil.IsNullOrEmpty(name))
				{
					name = StringUtil.Replace(c, "#", "_");
				}
				a = name;
			}
			else
			{
				a = c;
			}
			return a;
		}

		/// <summary>
		/// Builds the parameter values for executing a stored procedure.
		/// </summary>
		/// <param name="c">Query parameters collection.</param>
		/// <returns>Returns constructed parameter hashtable.</returns>
		private ObjectHashtable BuildProcedureParameters(EvdeFen.Sql.QueryParameterCollection c)
		{
			var a = new ObjectHashtable();
			var formatter = this.connection.GetSqlDialect();
			var converter = this.connection.GetSqlEngine();

			// For a plain SP statement the original text is taken as the procedure name, and
			// otherwise the statement's table is used.
			var table = context.Parser.GetStatementType() == EvdeFen.Sql.StatementType.SP ? new EvdeFen.Sql.SqlTable(context.Parser.GetOriginal()) : context.Parser.GetStatement().GetTable();
			var procParams = new EvdeFen.Sql.SpParameterInfo[0];
			var inputParams = new TypedList<EvdeFen.Sql.SpParameterInfo>();

			// If the lookup fails, procParams stays empty and every value uses the defaults of
			// data type 16 with scale 255.
			try
			{
				procParams = this.connection.GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch(System.Exception)
			{
			}

			for(int i = 0; i < procParams.Length; i++)
			{
				var procParam = procParams[i];
				// Only parameter types 1 and 2 are kept, and the query parameters are matched to
				// them by position, not by name.
				if(procParam.GetParamType() == 1 || procParam.GetParamType() == 2){
					inputParams.Add(procParam);
				}
			}

			for(int index = 0; c != null && index < c.Size(); index++)
			{
				var param = c.Get(index);
				int dataType = 16;
				int scale = 255;

				if(index < inputParams.GetCount())
				{
					dataType = inputParams.Get(index).GetDataType();
					scale = inputParams.Get(index).GetScale();
				}

				// Unnamed or null-valued parameters are left out of the result.
				if(param.GetName() == null || param.GetOriginalValue() == null)
				{
					continue;
				}

				var originalValue = param.GetOriginalValue();
				string valueText = originalValue.ToString();

				if(originalValue is String)
				{
					if(7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType)
					{
						try
						{
							var converted = converter.ConvertValue((String)originalValue, dataType, scale);
							valueText = formatter.FormatAsString(converted);
						}
						catch(System.Exception)
						{
						}
					}
					else
					{
						valueText = (String)originalValue;
					}
				}
				else
				{
					valueText = formatter.FormatAsString(param.GetOriginalValue());
				}

				a.Put(param.GetName(), valueText);
			}

			return a;
		}

		/// <summary>
		/// This method populates settings container with column name and value
		/// </summary>
		/// <param name="settings">Hashtable containing columns and original values</param>
		/// <param name="cName"> column name</param>
		/// <param name="cVal">value of a column</param>
		/// <param name="isInsert">True/False depending on whether the operation is insert</param>
		private void SetValue(ObjectHashtable settings, String cName, String cVal, bool isInsert)
		{
			String key;
			Object variObj;

			// When the same key is written again on insert, the values gather in a list; e.g. "a"
			// then "b" gives ["a","b"].
			key = AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema) ? cName : GetRealColumnName(cName);
			if(AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseMappedInput))
			{
				// Stores the real name under "map:mappednameN" and the value under "mappednameN";
				// each call uses a new N, so mapped keys never collect into lists.
				settings.Put("map:mappedname" + mappedIndex, key);
				key = "mappedname" + mappedIndex++;
			}

			if(settings.ContainsKey(key) && isInsert)
			{
				variObj = settings.Get(key);
				if(variObj is TypedList<string>)
				{
					((TypedList<string>)variObj).Add(cVal);
				}
				else
				{
					string colVal = (String)variObj;
					settings.RemoveAndReturn(key);
					TypedList<string> q = new TypedList<string>();
					q.Add(colVal);
					q.Add(cVal);
					settings.Put(key, q);
				}
			}
			else
			{
				settings.Put(key, cVal);
			}
		}
	}
}
