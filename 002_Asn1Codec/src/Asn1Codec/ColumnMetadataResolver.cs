/*
 * Assigns column metadata to parsed SQL statements through the query visitor, and builds simple
 * SELECT parsers from a schema. Visit(SqlStatement) stores the statement in state.Content and
 * Visit(SqlColumn) reads it without a null check, so the statement must be visited before its
 * columns. Each column is handed to a resolver chosen by its runtime type, which looks up table
 * schemas kept in state.Digest under table-name keys. CompleteMetadata then derives the column's
 * OriginalName and its formula and constant flags. A subquery column re-enters the visitor for its
 * inner query, and the outer statement is restored afterwards.
 */
using System;
using System.Collections;
using EvdeFen.Functions;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.Formatters;
using MelmeTro.help.odata;
using MelmeTro.includes;

namespace Asn1Codec
{
  public partial class ColumnMetadataResolver : ISqlQueryVisitor
  {
    /// <summary>
    /// Read for the "defaultcolumnsize" connection property; when null, CompleteMetadata skips the
    /// internal-column-name substitution.
    /// </summary>
    private ApiServerConnectionBase provider;
    private FormulaLookup formulas;
    private string providerName;
    private string providerNamespace;
    private string defaultTableName;
    /// <summary>
    /// Read by CompleteMetadata: when it holds the normalized alias, the mapped value becomes the
    /// column's OriginalName.
    /// </summary>
    private TypedHashtable<string, string> aliasMap = new TypedHashtable<string, string>();
    /// <summary>
    /// Shared visit state: Digest maps table keys to their schemas, Content is the statement whose
    /// columns are being resolved.
    /// </summary>
    private ContentTypeChoice.ContentTypeFields state = new ContentTypeChoice.ContentTypeFields();

    /// <summary>
    /// Uses the caller's schema map as the lookup table for every column, so its keys must match
    /// the names columns resolve to.
    /// </summary>
    public ColumnMetadataResolver(ApiServerConnectionBase pProv, FormulaLookup frmMgr, string pName, string pNamespace, string tabName, TypedHashtable<string, ColumnInfoCollection> tablSchemas)
    {
      this.provider = pProv;
      this.formulas = frmMgr;
      this.providerName = pName;
      this.providerNamespace = pNamespace;
      this.defaultTableName = tabName;
      this.state.Digest = tablSchemas;
    }

    /// <summary>
    /// Wraps a single schema in a one-entry map. The default table name starts as "dummy" and is
    /// replaced by the first entry's table name when that name is non-empty.
    /// </summary>
    public ColumnMetadataResolver(ApiServerConnectionBase pProv, FormulaLookup frmMgr, ColumnInfoCollection schema)
    {
      this.provider = pProv;
      this.formulas = frmMgr;
      this.providerName = (string) null;
      this.providerNamespace = (string) null;
      this.defaultTableName = "dummy";
      // Guards TableNameAt(0) against an empty schema; an empty schema keeps "dummy" and is still
      // stored.
      if (schema.Count() > 0)
      {
        try
        {
          // A MIRORELException from this lookup is swallowed, so the table name stays "dummy".
          string name = schema.TableNameAt(0);
          if (!StringUtil.IsNullOrEmpty(name))
            this.defaultTableName = name;
        }
        catch (MIRORELException)
        {
        }
      }
      this.state.Digest = new TypedHashtable<string, ColumnInfoCollection>();
      // The key goes through infoModal_rst.GetPathPart, as Visit and ResolveMultiTableColumn also
      // pass table names through it before searching.
      this.state.Digest.Put(infoModal_rst.GetPathPart<string>(this.defaultTableName, 796, 811), schema);
    }

    /// <summary>
    /// Builds SELECT text from the record's attribute names and parses it. For attributes id and
    /// name this gives "[id], [name]" as the column list, and the FROM clause uses the table's full
    /// name bracketed with '[' and ']'. A null record throws.
    /// </summary>
    public static SqlParser CreateSelectParser(MIRORELItem rec, SqlTable tab)
    {
      if (rec == null)
        throw ErrorFactory2.CreateError("MetadataSchemaMgr", "Unable to get schema.");
      TextBuilder cs = new TextBuilder();
      Array attrs = rec.ListAttrs();
      // ListAttrs must return a string array, since the cast throws InvalidCastException for any
      // other array type.
      for (int index = 0; index < ((string[]) attrs).Length; ++index)
      {
        string attr = ((string[]) attrs)[index];
        // Adds a separator only before the second and later names, so the list has no leading
        // comma.
        if (cs.Length > 0)
          cs.Append(", ");
        cs.Append("[").Append(attr).Append("]");
      }
      return SqlParser.Parse(ParameterHandlerBase.ConcatStrings<string, string, string, string>("SELECT ", ValueHelper2.ConvertToString<object>(cs, '\u02CA', 745), " FROM ", tab.GetFullName('[', ']'), '\u00B9', 144));
    }

    public static SqlParser CreateParser(ColumnInfoCollection schema, string tablename, bool addColFlag)
    {
      // Passes a null statement, so no generated column is qualified with a table alias.
      return ColumnMetadataResolver.BuildSelectParser(schema, tablename, addColFlag, (SqlStatement) null);
    }

    /// <summary>
    /// Builds the statement object directly instead of parsing text. It takes every schema column,
    /// or only key columns when addColFlag is set. When a statement is given, each column is
    /// qualified with the alias of the table it resolves to.
    /// </summary>
    public static SqlParser BuildSelectParser(
      ColumnInfoCollection schema,
      string tablename,
      bool addColFlag,
      SqlStatement stmt)
    {
      // Null and empty schemas both throw the same "Unable to get schema." error.
      if (schema == null || schema.IsEmpty())
        throw ErrorFactory2.CreateError("MetadataSchemaMgr", "Unable to get schema.");
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      for (int index = 0; index < schema.Count(); ++index)
      {
        // This reduces to !addColFlag || IsKeyAt(index). With addColFlag true and three columns of
        // which only the first is a key, one column is emitted.
        if (!addColFlag || addColFlag && schema.IsKeyAt(index))
        {
          SqlTable table = (SqlTable) null;
          // A column's table is left unqualified when there is no statement, its schema entry has
          // no table name, or the name does not resolve in the statement.
          if (stmt != null && !StringUtil.IsNullOrEmpty(schema.TableNameAt(index)))
          {
            SqlTable resolvedTable = stmt.GetResolvedTable(schema.TableNameAt(index));
            if (resolvedTable != null)
              table = new SqlTable(resolvedTable.GetAlias());
          }
          object obj1 = schema.ColumnNameAt(index);
          object obj2 = schema.ColumnAliasAt(index);
          // The alias is dropped when StringsEqual reports it equal to the column name, so an
          // entry named id with alias id yields a plain column.
          SqlGeneralColumn column = MelmeTro.unauth_rst.StringsEqual<string, string>(obj1 as string, (string) obj2, 663, 746) ? new SqlGeneralColumn(table, obj1 as string) : new SqlGeneralColumn(table, obj1 as string, obj2 as string);
          columns.Add((SqlColumn) column);
        }
      }
      // Only the column list and the FROM table are set; conditions, ordering, grouping and the
      // other clauses are passed as null or false.
      return new SqlParser((SqlStatement) new SqlSelectStatement(columns, (SqlConditionNode) null, (SqlConditionNode) null, (SqlCollection<SqlOrderSpec>) null, (SqlCollection<SqlExpression>) null, false, new SqlTable(tablename), (SqlCollection<SqlValueExpression>) null, false, (SqlExpression) null, (SqlExpression) null, false, (Dialect) null));
    }

    public static SqlParser CreateDummyParser(ColumnInfoCollection schema)
    {
      // Uses the literal table name "DUMMY" and includes all columns, not only keys.
      return ColumnMetadataResolver.CreateParser(schema, "DUMMY", false);
    }

    /// <summary>
    /// Tables need no handling here; Visit(SqlColumn) finds a column's table through
    /// GetResolvedTable on the current statement.
    /// </summary>
    public void Visit(SqlTable table)
    {
    }

    public void Visit(SqlStatement stmt)
    {
      // Every later column visit reads this statement for ordinals, resolved tables and the join
      // check.
      this.state.Content = stmt;
    }

    /// <summary>
    /// Resolves one column's metadata. It takes the column's table alias or the default table, maps
    /// an alias to the table's valid name, and looks up that table's schema by key. It then
    /// dispatches on the column type and fails if no metadata was produced.
    /// </summary>
    public void Visit(SqlColumn col)
    {
      string tableName = col.GetTable() != null ? col.GetTable().GetAlias() : (string) null;
      if (StringUtil.IsNullOrEmpty(tableName))
        tableName = this.defaultTableName;
      // The ordinal is the column's position in the current statement's column list and is stored
      // in the resolved ColumnInfo.
      int ordinal = this.state.Content.GetColumns().IndexOf(col);
      ColumnInfoCollection schema = (ColumnInfoCollection) null;
      if (!StringUtil.IsNullOrEmpty(tableName))
      {
        SqlTable resolvedTable = this.state.Content.GetResolvedTable(tableName);
        if (resolvedTable != null)
          tableName = resolvedTable.GetValidName();
        string key = infoModal_rst.GetPathPart<string>(tableName, 624, 583);
        // The schema stays null when Digest is missing or lacks the key. Only general columns
        // treat that as an error; formula resolution accepts a null schema.
        if (this.state.Digest != null && uiInputBox_rst.HasKey<Hashtable, object>(this.state.Digest, key, 121, 70))
          schema = this.state.Digest.Get2(key);
      }
      if (col is SqlGeneralColumn)
      {
        if (schema == null)
          throw ErrorFactory2.CreateError("MetadataSchemaMgr", "Unable to retrieve columns for table [{0}].", tableName);
        // A SELECT without joins resolves against the single looked-up schema. Joined selects, and
        // any non-SELECT statement, search the whole Digest so each column can use its own table's
        // schema.
        if (this.state.Content is SqlSelectStatement && (((SqlSelectStatement) this.state.Content).GetJoins() == null || ((SqlSelectStatement) this.state.Content).GetJoins().Size() < 1))
          this.ResolveSingleTableColumn(ordinal, col, schema);
        else
          this.ResolveMultiTableColumn(ordinal, col, this.state.Digest);
      }
      else if (col is SqlFormulaColumn)
        this.ResolveFormulaColumn(ordinal, col, schema);
      else if (col is SqlConstantColumn)
        this.ResolveConstantColumn(ordinal, col);
      else if (col is SqlOperationColumn)
      {
        // Operation columns use only their expression, not the schema.
        this.ResolveOperationColumn(ordinal, col);
      }
      else
      {
        if (col is SqlSubQueryColumn)
        {
          if (((SqlSubQueryColumn) col).GetExpr() is SqlSubQueryExpression)
          {
            // Visiting the inner query can replace state.Content, so the outer statement is saved
            // and restored in finally. This keeps it current for CompleteMetadata and for later
            // columns, even when the inner visit throws.
            var outerContent = this.state.Content;
            try
            {
              (((SqlSubQueryColumn) col).GetExpr() as SqlSubQueryExpression).GetQuery().Accept((ISqlQueryVisitor) this);
            }
            catch (Exception ex)
            {
              // Any failure inside the subquery is rethrown as MIRORELException carrying the text
              // from GetExceptionText.
              throw new MIRORELException("", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {
              this.state.Content = outerContent;
            }
          }
          // Every subquery column gets generic metadata with type code -99, the code the formula
          // path turns into "DATA_TYPE_NOT_SPECIFIED", and a size of 2000.
          col.SetMetadata(new SqlColumnMeta(new ColumnInfo(col.GetColumnName(), col.GetAlias(), -99, 2000)));
        }
      }
      // Resolvers can leave metadata unset: a formula or constant not found in the lookup, a table
      // key missing in a join, or an unhandled column type. Each of these ends here with an error.
      if (col.GetMetadata() == null)
        throw ErrorFactory2.CreateError("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", col.GetColumnName(), tableName);
      this.CompleteMetadata(col, schema);
    }

    public void Visit(SqlConditionNode query)
    {
    }

    /// <summary>
    /// Derives OriginalName in steps, each able to override the one before: the info's column name,
    /// then the alias map, then the internal column name, then the formula alias, then the source
    /// alias. Reordering the steps changes which name wins.
    /// </summary>
    private void CompleteMetadata(SqlColumn c, ColumnInfoCollection schema)
    {
      SqlColumnMeta meta = c.GetMetadata();
      meta.OriginalName = meta.GetInfo().GetColumnName();
      if (StringUtil.IsNullOrEmpty(meta.OriginalName))
        meta.OriginalName = "";
      string alias = c.GetAlias();
      if (StringUtil.IsNullOrEmpty(alias))
        alias = "";
      // This normalized alias is the key for both the alias map and the formula and constant
      // lookups below.
      alias = infoModal_rst.GetPathPart<string>(alias, 141, 186);
      if (this.aliasMap.GetCount() > 0 && uiInputBox_rst.HasKey<Hashtable, object>(this.aliasMap, alias, 790, 809))
        meta.OriginalName = this.aliasMap.Get2(alias);
      string tableName = meta.GetInfo().GetTableName();
      // Columns without a table name in their info fall back to the statement's table name.
      if (StringUtil.IsNullOrEmpty(tableName))
        tableName = this.state.Content.GetTableName();
      if (this.provider != null && !StringUtil.IsNullOrEmpty(tableName) && ConfigReader.Instance.GetConfigAsBoolean(DbOptions.UseInternalName))
      {
        // Table names beginning "sys_" keep their name. Otherwise the name is swapped only when
        // the schema knows the column and gives a non-empty "internalcolumnname" value.
        if (!CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(infoModal_rst.GetPathPart<string>(tableName, 628, 579), "sys_", 728, 752) && schema != null && schema.ContainsKey(meta.OriginalName) && schema.GetKeyName(meta.OriginalName, "internalcolumnname") is string str && !StringUtil.IsNullOrEmpty(str))
          meta.OriginalName = str;
      }
      if (this.formulas != null)
      {
        // EvaluateFormula is true for a found formula unless its function reports server-side
        // evaluation; it is false when no formula matches.
        meta.Formula = this.formulas.FindFormula(alias);
        if (meta.Formula != null)
        {
          meta.EvaluateFormula = true;
          IFunction function = meta.Formula.GetFunction();
          if (function != null && function.IsEvaluatedOnServer())
            meta.EvaluateFormula = false;
        }
        else
          meta.EvaluateFormula = false;
        // EvaluateConstant simply records whether a constant exists for the alias.
        meta.SqlConstant = this.formulas.FindValue(alias);
        if (meta.SqlConstant != null)
          meta.EvaluateConstant = true;
        else
          meta.EvaluateConstant = false;
        // A formula column is named by its alias, overriding any internal column name found above.
        if (meta.Formula != null)
          meta.OriginalName = alias;
      }
      // The alias becomes the final name only when SourceResolvesAliases is enabled, a statement
      // is present, its table is not a system table, and the column has an alias.
      if (!ConfigReader.Instance.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false) || this.state.Content == null || SqlMetadataHelper.IsSystemTable(this.state.Content.GetTableName()) || !c.HasAlias())
        return;
      meta.OriginalName = alias;
    }

    /// <summary>
    /// A column found in the schema gets that schema's info, with the select ordinal, the table
    /// alias and the select alias added. An unknown column still receives bare name-and-alias
    /// metadata, so this path never leaves metadata null.
    /// </summary>
    private void ResolveSingleTableColumn(int ordinal, SqlColumn col, ColumnInfoCollection schema)
    {
      string columnName = col.GetColumnName();
      string tableAlias = (string) null;
      SqlTable table = col.GetTable();
      if (table != null)
        tableAlias = table.GetAlias();
      if (schema != null && schema.ContainsKey(columnName))
      {
        ColumnInfo info = schema.ColumnByName(columnName);
        col.SetMetadata(new SqlColumnMeta(new ColumnInfo(ordinal, info.GetTableName(), tableAlias, info.GetColumnName(), col.GetAlias(), info)));
      }
      else
        col.SetMetadata(new SqlColumnMeta(new ColumnInfo(columnName, col.GetAlias())));
    }

    /// <summary>
    /// Repeats the table resolution from Visit, because the column's own table may differ from the
    /// one Visit looked up. A table key absent from the map returns without metadata, which makes
    /// Visit report an unrecognized column.
    /// </summary>
    private void ResolveMultiTableColumn(int ordinal, SqlColumn col, TypedHashtable<string, ColumnInfoCollection> tabs)
    {
      string tableName = col.GetTable() != null ? col.GetTable().GetAlias() : (string) null;
      if (StringUtil.IsNullOrEmpty(tableName))
        tableName = this.defaultTableName;
      SqlTable resolvedTable = this.state.Content.GetResolvedTable(tableName);
      if (resolvedTable != null)
        tableName = resolvedTable.GetValidName();
      string key = infoModal_rst.GetPathPart<string>(tableName, 723, 740);
      string tableAlias = (string) null;
      SqlTable table = col.GetTable();
      if (table != null)
        tableAlias = table.GetAlias();
      if (!uiInputBox_rst.HasKey<Hashtable, object>(tabs, key, 473, 486))
        return;
      object obj = tabs.Get2(key);
      string colName = col.GetColumnName();
      if (obj is ColumnInfoCollection schema && schema.ContainsKey(colName))
      {
        ColumnInfo info = schema.ColumnByName(colName);
        ColumnInfo resolved;
        // A join query copies every schema attribute, keeps the schema's own ordinal instead of
        // the select position, and passes a literal true in place of one flag. Other statements
        // use the shorter form with the select ordinal.
        if (this.state.Content != null && this.state.Content.IsJoinQuery())
          resolved = new ColumnInfo(info.GetOrdinal(), info.GetId(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, info.GetColumnName(), col.GetAlias(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetDataTypeName(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), true, info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), info.GetExtraInfo());
        else
          resolved = new ColumnInfo(ordinal, info.GetTableName(), tableAlias, info.GetColumnName(), col.GetAlias(), info);
        col.SetMetadata(new SqlColumnMeta(resolved));
      }
      else
        col.SetMetadata(new SqlColumnMeta(new ColumnInfo(colName, col.GetAlias())));
    }

    /// <summary>
    /// Acts only when the formula lookup returns an IFormula for the column's alias. It starts from
    /// the default column size, a scale of 6 and the function's return type, then refines these by
    /// function kind before building generated metadata.
    /// </summary>
    private void ResolveFormulaColumn(int ordinal, SqlColumn c, ColumnInfoCollection schema)
    {
      object obj1 = this.formulas != null ? (object) this.formulas.FindFormula(c.GetAlias()) : (object) null;
      if (obj1 is IFormula)
      {
        IFunction function = ((IFormula) obj1).GetFunction();
        string columnSize = ColumnVisitor.ConcatToString<string, object>("", (object) this.GetDefaultColumnSize(), 933, 1001);
        ColumnInfo columnInfo = (ColumnInfo) null;
        ObjectHashtable extraProps = new ObjectHashtable();
        // A schema entry named by the alias supplies the column size and any InternalTableName,
        // which is carried into the final info as an extra property.
        if (schema != null && schema.HasColumn((string) null, c.GetAlias()))
        {
          columnInfo = schema.FindColumn((string) null, c.GetAlias());
          columnSize = ColumnVisitor.ConcatToString<string, object>("", (object) columnInfo.GetColumnSize(), 667, 727);
          string internalTableName = columnInfo.GetExtraInfo("InternalTableName");
          if (!StringUtil.IsNullOrEmpty(internalTableName))
            extraProps.Put("InternalTableName", internalTableName);
        }
        string scale = ColumnVisitor.ConcatToString<string, object>("", (object) 6, 733, 657);
        bool isKey = false;
        int kColType = function.GetReturnDataType();
        if (function is CastFunction)
        {
          SqlFormulaColumn formulaColumn = (SqlFormulaColumn) c;
          SqlCollection<SqlExpression> parameters = formulaColumn.GetParameters();
          // The array has one slot per parameter. Slot 0 stays null and slots 1 to 3 are filled
          // only when present, so a two-parameter cast fills just slot 1.
          object[] objArray = new object[parameters.Size()];
          try
          {
            if (parameters.Size() >= 2)
              objArray[1] = (object) parameters.Get(1).Evaluate().GetValueAsString((string) null);
            if (parameters.Size() >= 3)
              objArray[2] = (object) parameters.Get(2).Evaluate().GetValueAsInt(-1);
            if (parameters.Size() >= 4)
              objArray[3] = (object) parameters.Get(3).Evaluate().GetValueAsInt(-1);
            kColType = CastFunction.GetDataTypeCode(objArray);
            int decimalPrecision = CastFunction.ExtractPrecision(objArray);
            // Precision and scale replace the defaults only when extracted as zero or more; a
            // result of -1 keeps the size and the scale "6".
            if (decimalPrecision > -1)
              columnSize = ColumnVisitor.ConcatToString<string, object>("", (object) decimalPrecision, 591, 515);
            int scaleVal = CastFunction.ExtractScale(objArray);
            if (scaleVal > -1)
              scale = ColumnVisitor.ConcatToString<string, object>("", (object) scaleVal, 177, 253);
          }
          catch (Exception ex)
          {
            throw new MIRORELException("", MimeCodecException.GetExceptionText(ex));
          }
          // The formula's first parameter, when it is a column known to the schema, decides
          // whether the cast result is marked as a key.
          object obj2 = ((IFormula) obj1).GetColumn().GetParameters().Get(0);
          if (obj2 is SqlColumn)
          {
            SqlColumn sourceColumn = (SqlColumn) obj2;
            if (schema != null && schema.ContainsKey(sourceColumn.GetColumnName()))
              isKey = schema.IsKeyByName(sourceColumn.GetColumnName());
          }
        }
        else if (function is EXPR)
        {
          SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn) c).GetParameters();
          if (parameters != null)
          {
            if (parameters.Size() == 3 && parameters.Get(0) is SqlValueExpression)
            {
              SqlValueExpression valueExpression = (SqlValueExpression) parameters.Get(0);
              try
              {
                // Concatenation maps to type code 16 and any other operation to 8, the same
                // mapping ResolveOperationColumn uses.
                kColType = EXPR.GetOperationType(valueExpression.GetParameterValueAsString()) != SqlOperationType.CONCAT ? 8 : 16;
              }
              catch (Exception ex)
              {
                throw new MIRORELException("", StringUtil.GetExceptionMessage(ex));
              }
            }
            else if (parameters.Size() > 0 && parameters.Get(0) is SqlOperationExpression)
            {
              SqlOperationExpression operationExpression = (SqlOperationExpression) parameters.Get(0);
              kColType = operationExpression.GetOperator() != SqlOperationType.CONCAT ? 8 : 16;
            }
          }
        }
        else if (function is CaseFunction)
        {
          try
          {
            kColType = CaseFunction.ResolveColumnType((SqlFormulaColumn) c, this.state.Digest, schema);
          }
          catch (Exception)
          {
            // If CASE type resolution fails for any reason, code 16 is used instead of failing the
            // query.
            kColType = 16;
          }
        }
        else if (kColType == -99 && (function is AggregateFunction || function is DummyAggregate || function is ColumnTypeFunction))
        {
          // Used only while the type is still -99. It fills missing metadata on the formula column
          // and on its first argument from the schema, recursing with ordinal -1 for a nested
          // formula, then asks the function for a type based on that argument.
          SqlFormulaColumn key = (SqlFormulaColumn) c;
          if (key.GetMetadata() == null && schema != null && schema.ContainsKey(key.GetAlias()))
          {
            SqlColumnMeta columnMeta = new SqlColumnMeta(schema.ColumnByName(key.GetAlias()));
            key.SetMetadata(columnMeta);
          }
          SqlCollection<SqlExpression> parameters = key.GetParameters();
          if (parameters.Size() > 0)
          {
            SqlExpression paramX = parameters.Get(0);
            if (paramX is SqlGeneralColumn)
            {
              SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn) paramX;
              if (sqlGeneralColumn.GetMetadata() == null && schema != null && schema.ContainsKey(sqlGeneralColumn.GetColumnName()))
              {
                SqlColumnMeta columnMeta = new SqlColumnMeta(schema.ColumnByName(sqlGeneralColumn.GetColumnName()));
                sqlGeneralColumn.SetMetadata(columnMeta);
              }
            }
            else if (paramX is SqlFormulaColumn)
              this.ResolveFormulaColumn(-1, (SqlColumn) paramX, schema);
            if (function is ColumnTypeFunction)
              kColType = ((ColumnTypeFunction) function).GetFormulaDataType(key, paramX);
            else if (function is DummyAggregate)
              kColType = ((DummyAggregate) function).DetectReturnDataType(key, paramX);
            else if (function is AggregateFunction)
              kColType = ((AggregateFunction) function).GetColumnDataType(key, paramX);
          }
        }
        string typeName;
        // A type still -99 takes the schema column's type when known; otherwise the literal
        // "DATA_TYPE_NOT_SPECIFIED" is used.
        if (kColType == -99)
          typeName = columnInfo == null || columnInfo.GetDataType() == -99 ? "DATA_TYPE_NOT_SPECIFIED" : SqlMetadataHelper.TypeNameFromCode(columnInfo.GetDataType());
        else
          typeName = SqlMetadataHelper.TypeNameFromCode(kColType);
        // The generated info has empty catalog, schema and table names, and a description naming
        // the formula's function.
        ColumnInfo generatedInfo = SqlMetadataHelper.CreateColumnInfoFull("", "", "", c.GetColumnName(), columnSize, -1, typeName, isKey, true, (string) null, smalldatetimefromparts.ConcatPair<string, string>("This column is automatically generated and maps to the formula ", function.GetName(), 721, '\u02E8'), (string) null, scale, false, (string) null, false);
        string alias = c.GetAlias();
        ColumnInfo aliasedInfo = new ColumnInfo(ordinal, (string) null, (string) null, generatedInfo.GetColumnName(), alias, generatedInfo);
        // The ordinal and alias are layered on first, then the collected extra properties, and the
        // result is stored on the column.
        ColumnInfo finalInfo = new ColumnInfo(aliasedInfo, extraProps);
        c.SetMetadata(new SqlColumnMeta(finalInfo));
      }
    }

    /// <summary>
    /// Types a constant found for the alias: "int" when its text passes ParseInt, "double" when
    /// ParseInt throws, "bool" for booleans, and "string" otherwise. A result that is not a
    /// SqlValue leaves metadata null, so Visit throws.
    /// </summary>
    private void ResolveConstantColumn(int ordinal, SqlColumn c)
    {
      object obj1 = this.formulas != null ? (object) this.formulas.FindValue(c.GetAlias()) : (object) null;
      if (!(obj1 is SqlValue))
        return;
      string typeName = "string";
      if ((obj1 as SqlValue).GetValueType() == SqlValueType.NUMBER)
      {
        try
        {
          ParameterBinder.ParseInt((obj1 as SqlValue).GetValueAsString((string) null));
          typeName = "int";
        }
        catch (Exception)
        {
          typeName = "double";
        }
      }
      else if ((obj1 as SqlValue).GetValueType() == SqlValueType.BOOLEAN)
        typeName = "bool";
      object obj2 = (object) SqlMetadataHelper.CreateColumnInfoWithExtra("", "", "", c.GetAlias(), -1, typeName, false, true, "This column ia automatically generated and maps to a constant.");
      c.SetMetadata(new SqlColumnMeta((ColumnInfo) obj2));
    }

    /// <summary>
    /// Unlike constants, operation columns carry the provider name, namespace and default table.
    /// The expression is cast directly, so it must be a SqlOperationExpression.
    /// </summary>
    private void ResolveOperationColumn(int ordinal, SqlColumn c)
    {
      SqlOperationExpression operationExpression = (SqlOperationExpression) (c as SqlOperationColumn).GetExpr();
      int col_typ = operationExpression.GetOperator() != SqlOperationType.CONCAT ? 8 : 16;
      object obj = (object) SqlMetadataHelper.TypeNameFromCode(col_typ);
      object info = (object) SqlMetadataHelper.CreateColumnInfoWithExtra(this.providerName, this.providerNamespace, this.defaultTableName, c.GetAlias(), -1, (string) obj, false, false, "This column ia automatically generated and maps to a operation column.");
      c.SetMetadata(new SqlColumnMeta(info as ColumnInfo));
    }

    /// <summary>
    /// Reads the "defaultcolumnsize" connection property. A value that is not a string, or whose
    /// length is zero or less, falls back to "2000", which gives 2000; a configured "4000" gives
    /// 4000.
    /// </summary>
    private int GetDefaultColumnSize()
    {
      object configProperty = this.provider.GetConnectionProperty("defaultcolumnsize");
      if (!(configProperty is string) || ValueHelper.MeasureStringLength<string>(configProperty as string, 311, 290) <= 0)
        configProperty = (object) "2000";
      return ParameterBinder.ParseInt(configProperty as string);
    }
  }
}
