/*
 * Models one column in a query plan and the path between where its value is read and where it is
 * written. Static columns take their value once in Prepare, either from a query parameter or from
 * evaluating their expression. Other columns read the row slot that SetSourceMetaData assigned, on
 * each Exec call. Finalize reads the target row, and the criteria, group-by and order-by tests ask
 * the parent operator. Subclasses supply copying, identifier text and FeedBy. MakeCopy clones the
 * per-run state onto the copy that OnMakeCopy returns.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;
namespace execmodel
{
    /// <summary>
    /// Represents a "storable" source column that plugs a source and feeds it to a target
    /// Plugable interface  denotes a component that can be associated with a node of a source tree.
    /// </summary>
    public abstract class SourceColumn : IPlugOperand
    {
        /// <summary>
        /// Takes over the source of the given path to prepare for operation.
        /// </summary>
        /// <param name="path">The path that feeds into this entity</param>
        public abstract void FeedBy(IPlugOperand path);

        /// <summary>
        /// Used as the table name and recordset reference for columns that come from expressions
        /// rather than tables.
        /// </summary>
        public static string ConstantReference = "@Const@";
        /// <summary>
        /// A value of -1 means no row slot is assigned. In that case Exec returns
        /// Constant.NullValue instead of reading the row.
        /// </summary>
        private int sourcePosition = -1;
        /// <summary>
        /// A value of -1 makes Finalize return null.
        /// </summary>
        private int targetPosition = -1;
        private int writableRank = -1;
        /// <summary>
        /// Stays null until Prepare, Exec or MakeCopy fills it. GetValue dereferences it without a
        /// check.
        /// </summary>
        private IValue currentValue = null;
        private string recordsetRef = null;
        private SqlTable sqlTable = null;
        /// <summary>
        /// Makes Prepare run only once per instance. MakeCopy does not carry it over, so a copy
        /// prepares again.
        /// </summary>
        private bool isPrepared = false;
        private SqlExpression sqlProjectedPrimitiveExpression = null;
        SelectStatement.SourceMap.SourceNode sourceNode = null;
        /// <summary>
        /// The signature used to combine this column with its source table to form an identifier
        /// as an argument to SQL query
        /// </summary>
        public abstract Asn1Codec.TextBuilder AppendIdentifier(Asn1Codec.TextBuilder collector);
        private ColumnState columnState;

        /// <summary>
        /// Groups the per-column values. Position holds the nested level, IsDescending holds the
        /// pseudo-source flag that IsPseudoSrc reads, and Column holds the metadata built by
        /// Prepare or SetSourceMetaData.
        /// </summary>
        internal sealed class ColumnState
        {
            internal IOperator Operator;
            internal EvdeFen.Sql.SqlExpression Expression;
            internal string Text;
            internal string Alias;
            internal EvdeFen.Sql.ColumnInfo Column;
            internal bool IsDescending;
            internal int Position;
        }
        /// <summary>
        /// The signature used to make a copy of this instance when prepares for operation
        /// </summary>
        protected abstract SourceColumn OnMakeCopy();
        /// <summary>
        /// The copy keeps the source and target positions, the rank, the cached value and the
        /// projected primitive. Its nested level is replaced by nestedLevel and it gets the given
        /// source node. The Column metadata is not copied, and neither is the prepared flag, so
        /// both start fresh on the copy.
        /// </summary>
        public IPlugOperand MakeCopy(int nestedLevel, SelectStatement.SourceMap.SourceNode associatedNode)
        {
            IOperand result = OnMakeCopy();
            ((SourceColumn)result).currentValue = currentValue;
            ((SourceColumn)result).targetPosition = targetPosition;
            ((SourceColumn)result).writableRank = writableRank;
            ((SourceColumn)result).sourcePosition = sourcePosition;
            ((SourceColumn)result).sqlProjectedPrimitiveExpression = sqlProjectedPrimitiveExpression;
            ((SourceColumn)result).columnState.Position = nestedLevel;
            ((SourceColumn)result).sourceNode = associatedNode;
            return (result as IPlugOperand);
        }
        /// <summary>
        /// Starts every position and the rank at -1 and the nested level at -1. The ColumnState is
        /// new to each instance.
        /// </summary>
        protected SourceColumn(SqlExpression sqlFeed, SqlExpression feedingExpression, string srcColumn, SqlTable srcTable, string dstColumn, string dstTable, IOperator parentOperator)
        {
            columnState = new ColumnState();
            sourcePosition = targetPosition = writableRank = -1;
            isPrepared = false;
            columnState.IsDescending = false;
            columnState.Position = -1;
            columnState.Expression = feedingExpression;
            sqlProjectedPrimitiveExpression = sqlFeed;
            columnState.Text = srcColumn;
            sqlTable = srcTable;
            columnState.Alias = dstColumn;
            // The recordset reference prefers dstTable, then the alias of srcTable, then null. For
            // example, with a null dstTable and a srcTable aliased t, the reference becomes t.
            recordsetRef = (dstTable != null ? dstTable : (srcTable != null ? srcTable.GetAlias() : null));
            columnState.Operator = parentOperator;
        }
        /// <summary>
        /// Obtains the native ColumnInfo of the feeding column
        /// </summary>
        /// <returns>The ColumnInfo of the feeding column</returns>
        private ColumnInfo MakeValueMeta(string name, int sqlType, int length)
        {
            // Builds metadata for a value column from two empty strings, the given name, this
            // column's alias, the SQL type and the length.
            return new ColumnInfo("", "", name, TargetName(), sqlType, length);
        }
        public void AddSqlElement(object sqlObject) { }
        public bool ContainsNonPushableSqlElement(object sqlObject)
        {
            // Reports true only when sqlObject is the very same object as the projected primitive,
            // which is a reference comparison. A null argument yields false.
            return sqlObject != null && sqlProjectedPrimitiveExpression == sqlObject;
        }
        /// <summary>
        /// Determines if the query mechanism determines there's any element impossible push into the underlying data service
        /// </summary>
        /// <param name="sqlObjects">List of distinct SqlObjects to be checked if there are elements impossible push into the underlying data service</param>
        /// <returns>true if any element of the given SqlObjects cannot be push into the underlying data service; false otherwise.</returns>
        public bool ContainsNonPushableSqlElement(Asn1Codec.TypedList<object> sqlObjects)
        {
            // A null list means nothing to check.
            if (sqlObjects == null)
                return false;
            Asn1Codec.TypedEnumerator<object> items = sqlObjects.GetTypedEnumerator();
            try
            {
                // Stops at the first element that matches the projected primitive.
                while (items.MoveNext())
                {
                    if (ContainsNonPushableSqlElement(items.Current))
                        return true;
                }
            }
            finally
            {
                // The enumerator is disposed even on an early return.
                if (items != null)
                    ((IDisposable)items).Dispose();
            }
            return false;
        }
        public bool IsParameterValue()
        {
            // Prepare and EqualsToGroup rely on this result. When it is true, Prepare casts the
            // expression to SqlValueExpression to read a parameter name.
            return Asn1Codec.IntParser.B(columnState.Expression);
        }
        /// <summary>
        /// Returns the SqlPrimitive of the SourcePath projected
        /// </summary>
        public SqlExpression GetSqlPrimitive()
        {
            return sqlProjectedPrimitiveExpression;
        }

        /// <summary>
        /// Set the path's parent entity
        /// </summary>
        /// <param name="parent">The parent entity that uses the path</param>
        public void SetParentOperator(IOperator parent)
        {
            columnState.Operator = parent;
        }
        protected void SetSourceColumn(string srcColumn)
        {
            columnState.Text = srcColumn;
        }
        public void SetSourceTable(SqlTable srcTable)
        {
            sqlTable = srcTable;
            // sqlTable is always replaced. The recordset reference changes only when the new table
            // has a non-null alias whose MeasureStringLength result is above zero, so otherwise
            // the earlier reference, such as a dstTable given at construction, is kept.
            if (srcTable != null && srcTable.GetAlias() != null && Asn1Codec.ValueHelper.MeasureStringLength<string>(srcTable.GetAlias(), 58, 47) > 0)
                recordsetRef = srcTable.GetAlias();
        }
        protected IOperator GetParentOperator()
        {
            return columnState.Operator;
        }
        /// <summary>
        /// Obtains name of the source column of this path
        /// </summary>
        /// <returns>name of the source column of this path</returns>
        public string SourcColumn()
        {
            return columnState.Text;
        }
        /// <summary>
        /// Obtains the SqlTable of this path
        /// </summary>
        /// <returns>the SqlTable of this path</returns>
        public SqlTable SourceTable()
        {
            return sqlTable;
        }
        public string TargetName()
        {
            return columnState.Alias;
        }
        public string TargetRecordset()
        {
            return recordsetRef;
        }

        /// <summary>
        /// Returns true if the path is a criteria; false otherwise
        /// </summary>
        public virtual bool IsCriteria()
        {
            // With no parent operator, this and the other context tests below return false.
            return Parent() != null && Parent().IsCriteria();
        }
        /// <summary>
        /// Returns true if the path is a children of a having criteria; false otherwise
        /// </summary>
        public bool IsHavingCriteria()
        {
            return Parent() != null && Parent().IsHavingCriteria();
        }
        /// <summary>
        /// Returns true if the path is a children of a join criteria; false otherwise
        /// </summary>
        public bool IsJoinCriteria()
        {
            return Parent() != null && Parent().IsJoinCriteria();
        }

        public virtual bool IsStaticValue()
        {
            // Any non-null feeding expression counts as a static value. Such columns take their
            // value in Prepare and ignore the row in Exec.
            return columnState.Expression != null;
        }
        /// <summary>
        /// Returns true if the path is a children of a group by; false otherwise
        /// </summary>
        public bool IsGroupBy()
        {
            return Parent() != null && Parent().IsGroupBy();
        }
        /// <summary>
        /// Returns true if the path is a children of a order by; false otherwise
        /// </summary>
        public bool IsOrderBy()
        {
            return Parent() != null && Parent().IsOrderBy();
        }
        public bool IsAggregatable()
        {
            return Parent() != null && Parent().IsAggregatable();
        }
        /// <summary>
        /// Returns the set parent of the path
        /// </summary>
        /// <returns>The parent</returns>
        public IOperator Parent()
        {
            return columnState.Operator;
        }

        /// <summary>
        /// Obtains the current source value 
        /// </summary>
        /// <returns>The current source value</returns>
        public object GetValue()
        {
            // Throws if called before currentValue has been set.
            return currentValue.GetValue();
        }
        public void SetValue(object value)
        {
        }
        private QueryParameter FindParameterValue(string parameterName, IQueryContext queryContext)
        {
            // An empty or missing parameter collection is an error, not a miss.
            QueryParameterCollection params0 = queryContext.GetQueryParameters();
            if (params0 == null || params0.Size() == 0)
                throw new Exception("Parameters not assigned");
            // Normalizes the requested name by dropping its first character. This happens when
            // ReadCharAt at index 0 returns '@', or returns '?' and MeasureStringLength exceeds 1.
            if (Asn1Codec.ColumnVisitor.ReadCharAt<string>(parameterName, 0, '\u0393', '\u03FC') == '@' || (Asn1Codec.ColumnVisitor.ReadCharAt<string>(parameterName, 0, '\u01B4', '\u01DB') == '?' && Asn1Codec.ValueHelper.MeasureStringLength<string>(parameterName, 385, 404) > 1))
                parameterName = Asn1Codec.ByteConverter.SubstringFrom(parameterName, 1);
            foreach (QueryParameter queryParameter in params0)
            {
                string ordName = queryParameter.GetName();
                // Each stored parameter name gets the same normalization, so the two sides compare
                // on equal terms.
                if (Asn1Codec.ColumnVisitor.ReadCharAt<string>(ordName, 0, '\u004D', '\u0022') == '@' || (Asn1Codec.ColumnVisitor.ReadCharAt<string>(ordName, 0, '\u0263', '\u020C') == '?' && Asn1Codec.ValueHelper.MeasureStringLength<string>(ordName, 183, 162) > 1))
                    ordName = Asn1Codec.ByteConverter.SubstringFrom(ordName, 1);
                // Names are matched case-insensitively, and the first match in collection order
                // wins.
                if (Utilities.EqualsIgnoreCase__(parameterName, ordName))
                    return queryParameter;
            }
            // The message carries the normalized name, not the one the caller passed.
            throw new Exception("Parameter '" + parameterName + "' not found");
        }
        public void FixConstant(object value)
        {
        }
        /// <summary>
        /// queryCompilationResult is read only on the parameter branch. EqualsToGroup passes null,
        /// and it does so only for non-parameter values.
        /// </summary>
        public virtual void Prepare(ICompilationResult queryCompilationResult)
        {
            if (isPrepared)
                return;
            if (IsStaticValue())
            {
                if (IsParameterValue())
                {
                    // Relies on IsParameterValue being true only for SqlValueExpression instances.
                    var sqlValue = columnState.Expression as SqlValueExpression;
                    var paramName = sqlValue.GetParameterName();
                    var queryParameter = FindParameterValue(paramName, queryCompilationResult.GetQueryContext());

                    // The constant keeps the parameter's original value, its string form and its
                    // declared data type.
                    currentValue = new Constant(queryParameter.GetOriginalValue(), queryParameter.GetValueAsString(), queryParameter.GetDataType());

                    string strVal = Asn1Codec.ValueHelper2.ConvertToString<object>(currentValue, '\u0205', 550);
                    // The metadata is named after the parameter. Its length comes from
                    // MeasureStringLength applied to the string made from the constant.
                    columnState.Column = MakeValueMeta(queryParameter.GetName(), queryParameter.GetDataType(), Asn1Codec.ValueHelper.MeasureStringLength<string>(strVal, 477, 456));
                }
                else
                {
                    SqlValue sqlValue = columnState.Expression.Evaluate();
                    // Null values give the text <null>. That text is still used for the name and
                    // length below.
                    string valueAsString = sqlValue.GetValueAsString("<null>");
                    // A BOOLEAN, DATETIME or NUMBER whose original value is null becomes a
                    // Constant with a null payload that keeps its text. A NULL type uses the
                    // shared Constant.NullValue instead.
                    if (sqlValue.GetValueType() == SqlValueType.BOOLEAN)
                        currentValue = new Constant((sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsBool(false)), valueAsString);
                    else if (sqlValue.GetValueType() == SqlValueType.DATETIME)
                        currentValue = new Constant((sqlValue.GetOriginalValue() == null ? null : sqlValue.GetValueAsDate(null)), valueAsString);
                    else if (sqlValue.GetValueType() == SqlValueType.NUMBER)
                        currentValue = new Constant((sqlValue.GetOriginalValue() == null ? null : sqlValue.GetValueAsNumber(0d)), valueAsString);
                    else if (sqlValue.GetValueType() == SqlValueType.NULL)
                        currentValue = Constant.NullValue;
                    else if (sqlValue.GetValueType() == SqlValueType.STRING)
                        currentValue = new Constant((sqlValue.GetValueAsString(null)), valueAsString);
                    else
                        currentValue = new Constant(sqlValue.GetOriginalValue(), valueAsString);
                    string name = TargetName();
                    // A literal without an alias is named by its own string form. For example, an
                    // unaliased null literal gets the name <null>.
                    if (name == null || Asn1Codec.ValueHelper.MeasureStringLength<string>(name, 1012, 993) == 0)
                        name = valueAsString;
                    columnState.Column = MakeValueMeta(name, sqlValue.GetDataType(), Asn1Codec.ValueHelper.MeasureStringLength<string>(valueAsString, 599, 578));
                }
            }
            // The pseudo-source flag only ever switches on here. It becomes true if it was already
            // set, or if the Column metadata marks ISPSEUDOCOLUMN as true, ignoring case. For
            // non-static columns, Column is whatever SetSourceMetaData stored earlier, or null.
            columnState.IsDescending = (columnState.IsDescending || (columnState.Column != null && Utilities.EqualsIgnoreCase__(columnState.Column.GetExtraInfo("ISPSEUDOCOLUMN"), "true")));
            this.isPrepared = true;
        }

        public virtual IValue Exec(IRow source)
        {
            // A pseudo-source column with no row slot yields null. This check runs before the
            // static one, so it applies to static pseudo columns as well.
            if (IsPseudoSrc() && sourcePosition < 0)
            {
                return (Constant.NullValue);
            }
            if (IsStaticValue())
                return this.currentValue;

            // Reading the row also caches the value. GetValue, CompareTo, GetIsNull and the type
            // queries then reflect the most recent row.
            if (sourcePosition >= 0)
            {
                currentValue = source.Get(sourcePosition);
            }
            else
            {
                // With no slot, currentValue is left unchanged.
                return (Constant.NullValue);
            }
            return (this.currentValue);
        }
        public virtual IValue Finalize(IRow target)
        {
            // Returns null instead of throwing when the position is unset or beyond the row. For
            // example, a targetPosition of 3 with target.Count of 3 gives null.
            return ((targetPosition < 0 || target == null || target.Count <= targetPosition) ? null : target.Get(targetPosition));
        }
        public virtual int CompareTo(IValue value)
        {
            // Two nulls compare equal. A null on this side sorts lowest with -2147483647 and a
            // null argument sorts highest with 2147483647. Otherwise the comparison is delegated
            // to the current value.
            return currentValue == null ? value == null ? 0 : -2147483647 : value == null ? 2147483647 : currentValue.CompareTo(value);
        }
        public void SetSourcePosition(int position)
        {
            sourcePosition = position;
        }
        public int GetSourcePosition()
        {
            return sourcePosition;
        }
        public void SetTargetPosition(int index)
        {
            targetPosition = index;
        }
        public int GetTargetPosition()
        {
            return targetPosition;
        }
        public void SetTargetRank(int index)
        {
            // When a parent exists, the rank goes to the parent and is not stored here.
            // GetTargetRank then keeps returning the earlier value, which is -1 unless a copy set
            // it.
            if (Parent() != null)
            {
                Parent().SetTargetRank(index);
                return;
            }
            writableRank = index;
        }
        public int GetTargetRank()
        {
            return writableRank;
        }
        public bool GetIsNull()
        {
            return (currentValue == null || currentValue.GetIsNull());
        }
        public int SystemType()
        {
            // Without a value, the type is the rank of TUnknown, and EvdefenType below returns
            // -99.
            return (currentValue == null ? BaseValue.InternalType.TUnknown.Rank() : currentValue.SystemType());
        }
        public int EvdefenType()
        {
            return (currentValue == null ? -99 : currentValue.EvdefenType());
        }
        public virtual void ReplaceChild(IOperand oldChild, IOperand newChild)
        {
        }
        public virtual Asn1Codec.TypedList<IOperand> Children()
        {
            return null as Asn1Codec.TypedList<IOperand>;
        }
        public bool EqualsToGroup(IOperator g)
        {
            if (g is IPlugOperand)
            {
                IPlugOperand path = (IPlugOperand)g;
                // Parameter values never match a group entry, and this also keeps the
                // Prepare(null) calls below away from the parameter lookup.
                if (IsParameterValue() || path.IsParameterValue())
                    return false;
                // A static column and a table-backed column never match.
                if (IsStaticValue() ^ path.IsStaticValue())
                    return false;
                if (IsStaticValue())
                {
                    // Both sides are prepared so their constants exist before CompareTo. Two
                    // literals match when their values compare as 0.
                    Prepare(null);
                    path.Prepare(null);
                    return 0 == CompareTo(path);
                }
                // Table-backed columns match on column name and source table alias, both compared
                // case-insensitively.
                if (!Utilities.EqualsIgnoreCase__(SourcColumn(), path.SourcColumn()) || !Utilities.EqualsIgnoreCase__(SourceTable().GetAlias(), path.SourceTable().GetAlias()))
                    return false;
            }
            else
            {
                // Operators that are not plug operands are compared by name, which for this class
                // is the source column text.
                if (!Utilities.EqualsIgnoreCase__(Name(), g.Name()))
                    return false;
            }
            // Whichever branch passes, the structural comparison decides the final result.
            return BaseOperator.IsSameStructure(this, g);
        }
        public string Name()
        {
            return SourcColumn();
        }

        public SqlExpression ValueExpression()
        {
            return columnState.Expression;
        }
        public IOperator[] GetResultDimensions()
        {
            // A column is its own single result dimension.
            return new IOperator[] { this };
        }
        /// <summary>
        /// Obtains the ColumnInfo of the resulting column of this path
        /// </summary>
        /// <returns>the ColumnInfo of the resulting column of this path</returns>
        public virtual ColumnInfo GetTargetMetaData(int expectedOrdinal)
        {
            // Copies the stored Column under the ordinal the caller expects. It depends on Prepare
            // or SetSourceMetaData having set Column first.
            return new ColumnInfo(expectedOrdinal, columnState.Column);
        }
        public void SetSourceMetaData(int feedingPosition, ColumnInfo meta)
        {
            object tableName;
            IConvertible tableAlias;
            // A * column takes on the concrete column name and alias from the metadata. Because
            // Name() is read later in this method, the new ColumnInfo carries the expanded name.
            if (Utilities.EqualsIgnoreCase__(SourcColumn(), "*"))
            {
                columnState.Text = meta.GetColumnName();
                columnState.Alias = meta.GetColumnAlias();
            }
            sourcePosition = feedingPosition;
            // Union source columns take the table name and alias from the incoming metadata. Other
            // columns use their own source table name and recordset reference.
            if (this is UnionStatement.UnionSourceColumn)
            {
                tableName = meta.GetTableName();
                tableAlias = meta.GetTableAlias();
            }
            else
            {
                tableName = SourceTable().GetName();
                tableAlias = TargetRecordset();
            }
            // Every property comes from meta except the table name, the table alias, the column
            // name and the column alias.
            columnState.Column = new ColumnInfo(meta.GetOrdinal(), meta.GetId(), meta.GetCatalogName(), meta.GetSchemaName(), (string)tableName, (tableAlias as string), Name(), TargetName(), meta.GetDataType(), meta.GetColumnSize(), meta.GetPrecision(), meta.GetScale(), meta.GetDataTypeName(), meta.GetIsDbGenerated(), meta.GetIsOwnedByDB(), meta.GetIsHidden(), meta.GetIsNullable(), meta.GetIsReadonly(), meta.GetIsKey(), meta.GetIsAutoIncrement(), meta.GetDescription(), meta.GetReference(), meta.GetExtraInfo());
        }
        public virtual bool IsPseudoSrc()
        {
            // The pseudo-source flag is kept in ColumnState.IsDescending, and Prepare may also set
            // it.
            return columnState.IsDescending;
        }
        protected void SetIsPseudoSrc(bool isPseudo)
        {
            columnState.IsDescending = isPseudo;
        }
        public virtual bool IsServerFunc()
        {
            return false;
        }
        public int NestedLevel()
        {
            // The nested level is kept in ColumnState.Position. MakeCopy and FeedBy overwrite it.
            return columnState.Position;
        }
        protected void SetNestedLevel(int level)
        {
            columnState.Position = level;
        }
        public SelectStatement.SourceMap.SourceNode AssociatedNode()
        {
            return sourceNode;
        }
    }
}
