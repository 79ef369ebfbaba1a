/*
 * Rewrites a parsed SQL statement as a visitor over its tables and columns. It strips table
 * markers from table names, and turns literal values in the COLUMNS clause into named @paramN
 * parameters. Each new parameter is added to the collection given to the constructor, and its
 * value is typed from the literal and, for strings, from the table's column metadata.
 */
using EvdeFen.Sql;
using System;

namespace Asn1Codec
{
    internal sealed partial class SqlParameterizer : EvdeFen.Sql.SqlModifier {
        private ConnectionFlags2.Slot slot;

		public SqlParameterizer(ApiServerConnectionBase connection, QueryParameterCollection parameters)
		{
			slot.State = connection;
			this.J = parameters;
			dgi = new TypedList<string>();
			// Seeds the used-name list with the existing parameter names so generated names avoid
			// them; a null collection leaves the list empty.
			if (this.J != null)
				for (int index = 0; index < parameters.Size(); dgi.Add(parameters.Get(index).GetName()), index++) ;
		}

		protected override SqlTable Visit(SqlTable table)
		{
			string name;
			string strippedName;
			string alias;

			name = table.GetName();
			// The table is rebuilt with the stripped name only when stripping changes the name,
			// with its catalog, schema, joins, query and function copied. An alias tied to the old
			// name becomes the stripped name.
			if (!StringUtil.aR(name)) {
				strippedName = SqlMetadataHelper.StripTableMarkers(name);
				if (!StringUtil.ru(name, strippedName)) {
					alias = table.GetAlias();
					if (StringUtil.ru(name, alias))
						alias = strippedName;
					return new SqlTable(table.GetCatalog(), table.GetSchema(), strippedName, alias, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
				}
			}
			return base.Visit(table);
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			ColumnInfoCollection columns = null;
			SqlValue value;
			SqlValueType valueType;
			SqlGeneralColumn parameterColumn;
			string parameterName;
			string columnName;
			QueryParameter parameter;
			int dataType;

			// Only general columns in the COLUMNS clause that are not already parameters are
			// replaced. A NULL literal stays inline.
			if (_clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn && !column.IsValueParameter())
			{
				value = column.EvaluateValue();
				valueType = value.GetValueType();
				if (valueType == SqlValueType.NULL)
					return column;

				parameterName = GetUniqueName("param", dgi, 0);
				if (column.HasAlias())
					parameterColumn = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), new SqlValueExpression("@" + parameterName));
				else
					parameterColumn = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), new SqlValueExpression("@" + parameterName));
				dgi.Add(parameterName);
				// Booleans and numbers get fixed type codes. Strings take code 16 unless the
				// table's column metadata, looked up by stripped table name, gives a type. Codes 5
				// and 6 bind the value as a date.
				if (valueType == SqlValueType.BOOLEAN)
					parameter = new QueryParameter(parameterName, 3, value.GetValueAsBool(false));
				else if (valueType == SqlValueType.NUMBER)
					parameter = new QueryParameter(parameterName, 8, value.GetValueAsDouble(0d));
				else if (valueType == SqlValueType.STRING)
				{
					dataType = 16;
					if (columns == null)
						columns = slot.State.FindColumns(null, null, SqlMetadataHelper.StripTableMarkers(_statement.GetTableName()));
					columnName = column.GetColumnName();
					if (columns.Q(columnName))
						dataType = columns.DataTypeByName(columnName);
					if (dataType == 5 || dataType == 6)
						parameter = new QueryParameter(parameterName, dataType, value.GetValueAsDate(FlexDate.Empty()));
					else
						parameter = new QueryParameter(parameterName, dataType, value.GetValueAsString(""));
				}
				else
					parameter = new QueryParameter(parameterName, value.GetOriginalValue());
				J.Add(parameter);
				return parameterColumn;
			}
			else
				return base.Visit(column);
		}

		/// <summary>
		/// Counts up from index until the name is free. With param0 and param1 taken, it returns
		/// param2.
		/// </summary>
		private static string GetUniqueName(string prefix, TypedList<string> usedNames, int index)
		{
			while (usedNames.Contains(prefix + index))
				index++;
			return prefix + index;
		}
	}
}
