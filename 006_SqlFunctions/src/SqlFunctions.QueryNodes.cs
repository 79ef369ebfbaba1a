/*
 * Models the columns, literals, parameters and sub-queries of a SQL select as nodes that bind once
 * and then give a value for each row, plus the grouping and ordering node and the sorted maps used
 * with them. QueryNode3 holds a node's column, table and alias names, an optional value expression
 * and several row indexes. Prepare must run before GetResult: it turns a parameter or literal into
 * a ConstantValue with matching column metadata, while plain columns read the row slot at
 * columnIndex each time. SubQueryNode runs its statement through DataAccessBase4 when a result is
 * requested and may cache the outcome. CorrelatedSubQuery first copies outer column values into a
 * SqlValueCache that goes with each run, and yields true or false depending on whether a row came
 * back. ExpressionMap keys rows by the structure of an ExpressionGroup.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Holds the state shared by column, constant and sub-query nodes. A non-null valueExpr makes
    /// the node an expression whose value is fixed by Prepare. Without one, GetResult reads the
    /// current row at columnIndex.
    /// </summary>
    internal abstract class QueryNode3 : BaseQueryNode, Expression, ColumnSource, IQueryMember, DynamicValue
    {
        private ColumnSource parent;
        private DynamicValue value;
        /// <summary>
        /// Literal or parameter expression. HasExpression tests it for null, and Prepare evaluates
        /// it or resolves it as a parameter.
        /// </summary>
        private EvdeFen.Sql.SqlExpression valueExpr;
        private string name;
        private string alias;
        private string tableAlias;
        private EvdeFen.Sql.SqlTable table;
        private EvdeFen.Sql.ColumnInfo columnInfo;
        /// <summary>
        /// Compared by reference in ContainsReference and in SubQueryNode.Compare, so it identifies
        /// the node's source expression and is not treated as a value.
        /// </summary>
        private EvdeFen.Sql.SqlExpression columnExpr;
        private SelectResolver.ColumnNodeMap.NodeGroup scope;
        /// <summary>
        /// Slot in the incoming row; -1 means unmapped, and then GetResult returns
        /// ConstantValue.Null for non-expression nodes.
        /// </summary>
        private int columnIndex = -1;
        /// <summary>
        /// Slot in the aggregate row read by Aggregate; set through SetWidth and read back through
        /// GetWidth.
        /// </summary>
        private int resultIndex = -1;
        /// <summary>
        /// Stored only when the node has no parent, because SetLimit forwards to the parent
        /// otherwise.
        /// </summary>
        private int rank = -1;
        /// <summary>
        /// Makes Prepare run its binding work only once per instance.
        /// </summary>
        private bool bound = false;
        private bool pseudoColumn = false;
        /// <summary>
        /// Compared in ColumnNode.CopyFrom to catch a column copied onto itself; CloneWithScope
        /// assigns it.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Used both as the name of the shared constant table and as the source name of every
        /// ConstantNode.
        /// </summary>
        public static string ConstantMarker = "@Const@";

        public abstract void CopyFrom(BaseQueryNode source);
        public abstract TextBuilder AppendSql(TextBuilder builder);
        protected abstract QueryNode3 CreateClone();

        /// <summary>
        /// The source alias is taken from the explicit str3 when given, else from the table's own
        /// alias, else null. Example: str3 null and a table aliased "t" gives source name "t".
        /// </summary>
        protected QueryNode3(EvdeFen.Sql.SqlExpression SQLExpression, EvdeFen.Sql.SqlExpression SQLExpression2, string str, EvdeFen.Sql.SqlTable SQLTable, string str2, string str3, ColumnSource parentNode)
        {
            valueExpr = SQLExpression2;
            columnExpr = SQLExpression;
            name = str;
            table = SQLTable;
            alias = str2;
            tableAlias = (str3 == null) ? ((SQLTable == null) ? null : SQLTable.GetAlias()) : str3;
            parent = parentNode;
        }

        /// <summary>
        /// Copies the value, both row indexes, the rank and columnExpr onto the subclass's clone,
        /// then applies the new position and scope. The bound flag is not copied, so the clone
        /// binds again on its next Prepare.
        /// </summary>
        public BaseQueryNode CloneWithScope(int newPosition, SelectResolver.ColumnNodeMap.NodeGroup nodeGroup)
        {
            QueryNode3 clone = CreateClone();
            clone.value = value;
            clone.resultIndex = resultIndex;
            clone.rank = rank;
            clone.columnIndex = columnIndex;
            clone.columnExpr = columnExpr;
            clone.position = newPosition;
            clone.scope = nodeGroup;
            BaseQueryNode result = clone;
            return result;
        }

        /// <summary>
        /// Builds minimal metadata for an expression node: the given name, type and size, with this
        /// node's alias as the column alias.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo CreateColumnInfo(string columnName, int dataType, int size)
        {
            EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo("", "", columnName, GetAlias(), dataType, size);
            return info;
        }

        public void AddReference(object item)
        {
        }

        /// <summary>
        /// Matches only the exact columnExpr instance; a null item never matches.
        /// </summary>
        public bool ContainsReference(object item)
        {
            bool flag = item != null && (object)columnExpr == item;
            return flag;
        }

        /// <summary>
        /// True as soon as any item of the list matches by reference; a null list gives false.
        /// </summary>
        public bool ContainsReference(ExpressionList<object> items)
        {
            if (items == null)
            {
                return false;
            }
            using (ItemEnumerator<object> enumerator = items.GetCursor())
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    if (ContainsReference(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Decided by Asn1Codec.IntParser.B on valueExpr. When true, Prepare casts valueExpr to
        /// SqlValueExpression and resolves its parameter name.
        /// </summary>
        public bool IsConstant()
        {
            bool flag = Asn1Codec.IntParser.B(valueExpr);
            return flag;
        }

        public EvdeFen.Sql.SqlExpression GetColumnExpr()
        {
            EvdeFen.Sql.SqlExpression sqlExpression = columnExpr;
            return sqlExpression;
        }

        public void SetParent(ColumnSource parentNode)
        {
            parent = parentNode;
        }

        protected void SetName(string str)
        {
            name = str;
        }

        /// <summary>
        /// The source name is replaced only when the new table has a non-empty alias, so an
        /// explicit alias from the constructor survives a table without one.
        /// </summary>
        public void SetTable(EvdeFen.Sql.SqlTable SQLTable)
        {
            table = SQLTable;
            if (SQLTable != null && SQLTable.GetAlias() != null && SQLTable.GetAlias().Length > 0)
            {
                tableAlias = SQLTable.GetAlias();
            }
        }

        public string GetName2()
        {
            string text = name;
            return text;
        }

        public EvdeFen.Sql.SqlTable GetTable()
        {
            EvdeFen.Sql.SqlTable sqlTable = table;
            return sqlTable;
        }

        public string GetAlias()
        {
            string text = alias;
            return text;
        }

        public string GetSourceName()
        {
            string text = tableAlias;
            return text;
        }

        /// <summary>
        /// This and the other Is… checks below all delegate to the parent source and give false
        /// when there is no parent.
        /// </summary>
        public virtual bool HasNoRows()
        {
            bool flag = GetSource() != null && GetSource().HasNoRows();
            return flag;
        }

        public bool IsGrouped()
        {
            bool flag = GetSource() != null && GetSource().IsGrouped();
            return flag;
        }

        public bool IsSorted()
        {
            bool flag = GetSource() != null && GetSource().IsSorted();
            return flag;
        }

        public virtual bool HasExpression()
        {
            bool flag = valueExpr != null;
            return flag;
        }

        public bool IsComputed()
        {
            bool flag = GetSource() != null && GetSource().IsComputed();
            return flag;
        }

        public bool IsSimple()
        {
            bool flag = GetSource() != null && GetSource().IsSimple();
            return flag;
        }

        public bool IsAggregateColumn()
        {
            bool flag = GetSource() != null && GetSource().IsAggregateColumn();
            return flag;
        }

        public ColumnSource GetSource()
        {
            ColumnSource columnSource = parent;
            return columnSource;
        }

        public object GetValue()
        {
            object result = value.GetValue();
            return result;
        }

        public void SetValue(object item)
        {
        }

        /// <summary>
        /// Resolves a placeholder against the binding's parameters and throws when the collection
        /// is null or empty, or when no name matches. A name starting with '@', or with '?' and
        /// longer than one character, goes through StringUtil.u with 1. Each candidate gets the
        /// same treatment before the case-insensitive comparison, so "NAME" matches "name".
        /// </summary>
        private EvdeFen.Sql.QueryParameter FindParameter(string parameterName, ParameterSource source)
        {
            EvdeFen.Sql.QueryParameterCollection parameters = source.GetParameters();
            if (parameters == null || parameters.Size() == 0)
            {
                throw new Exception("Parameters not assigned");
            }
            // The length check leaves a lone "?" unchanged, so it is compared as written.
            if (parameterName[0] == '@' || (parameterName[0] == '?' && parameterName.Length > 1))
            {
                parameterName = StringUtil.u(parameterName, 1);
            }
            using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.QueryParameter> sqlCollectionEnum = parameters.GetEnumerator())
            {
                while (sqlCollectionEnum.MoveNext())
                {
                    EvdeFen.Sql.QueryParameter queryParameter = sqlCollectionEnum.Current;
                    string candidateName = queryParameter.GetName();
                    if (candidateName[0] == '@' || (candidateName[0] == '?' && candidateName.Length > 1))
                    {
                        candidateName = StringUtil.u(candidateName, 1);
                    }
                    if (StringHelpers.AreEqualIgnoreCase(parameterName, candidateName))
                    {
                        return queryParameter;
                    }
                }
            }
            // The message carries the name after the prefix handling above.
            throw new Exception("Parameter '" + parameterName + "' not found");
        }

        public void WriteBack(object item)
        {
        }

        /// <summary>
        /// Binds the node once. For a parameter it copies the value, text and type of the matching
        /// QueryParameter. For a literal it evaluates valueExpr now and stores a typed
        /// ConstantValue. Plain columns only get the pseudo-column check. Later calls return at
        /// once.
        /// </summary>
        public virtual void Prepare(IBindingSource bindingSource)
        {
            if (bound)
            {
                return;
            }
            if (HasExpression())
            {
                // The parameter is looked up in the ParameterSource that bindingSource.Uv()
                // returns, so this branch needs a non-null binding source.
                if (IsConstant())
                {
                    EvdeFen.Sql.SqlValueExpression sqlValueExpression = (EvdeFen.Sql.SqlValueExpression)valueExpr;
                    string parameterName = sqlValueExpression.GetParameterName();
                    EvdeFen.Sql.QueryParameter queryParameter = FindParameter(parameterName, bindingSource.Uv());
                    ConstantValue constantValue = new ConstantValue(queryParameter.GetOriginalValue(), queryParameter.GetValueAsString(), queryParameter.GetDataType());
                    value = constantValue;
                    string text = constantValue.ToString();
                    // The column size is the length of the value's text. Example: a value whose
                    // text is "2024" gets size 4.
                    columnInfo = CreateColumnInfo(queryParameter.GetName(), queryParameter.GetDataType(), text.Length);
                }
                else
                {
                    // Literal values are evaluated without a row. Null text is rendered as
                    // "<null>" for naming, and each type keeps a null original value as null
                    // instead of taking the converter's default.
                    EvdeFen.Sql.SqlValue sqlValue = valueExpr.Evaluate();
                    string text = sqlValue.GetValueAsString("<null>");
                    if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN)
                    {
                        value = new ConstantValue(sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsBool(false), text);
                    }
                    else if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.DATETIME)
                    {
                        value = new ConstantValue(sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsDate(null), text);
                    }
                    else if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER)
                    {
                        // Numbers are read with 0d as the fallback, but the null check above keeps
                        // a missing value null rather than 0.
                        value = new ConstantValue(sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsNumber((object)0d), text);
                    }
                    else if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.NULL)
                    {
                        value = ConstantValue.Null;
                    }
                    else if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.STRING)
                    {
                        value = new ConstantValue((object)sqlValue.GetValueAsString((string)null), text);
                    }
                    else
                    {
                        value = new ConstantValue(sqlValue.GetOriginalValue(), text);
                    }
                    // An unaliased literal is named by its own text. Example: literal 5 with no
                    // alias gives column name "5" and size 1.
                    string columnName = GetAlias();
                    if (columnName == null || columnName.Length == 0)
                    {
                        columnName = text;
                    }
                    columnInfo = CreateColumnInfo(columnName, sqlValue.GetDataType(), text.Length);
                }
            }
            // The flag only grows: it stays true if a constructor set it, and otherwise it becomes
            // true when the column metadata's ISPSEUDOCOLUMN entry equals "true" in any case.
            pseudoColumn = pseudoColumn || (columnInfo != null && StringHelpers.AreEqualIgnoreCase(columnInfo.GetExtraInfo("ISPSEUDOCOLUMN"), "true"));
            bound = true;
        }

        /// <summary>
        /// Pseudo-columns without a row slot yield Null. Stored columns read the row at columnIndex
        /// and keep it in value, so GetValue and Compare then see the last row read. Expression
        /// nodes return what Prepare bound.
        /// </summary>
        public virtual DynamicValue GetResult(DataRow2 row)
        {
            if (IsPseudoColumn() && columnIndex < 0)
            {
                return ConstantValue.Null;
            }
            if (!HasExpression())
            {
                if (columnIndex < 0)
                {
                    return ConstantValue.Null;
                }
                value = row.GetAt(columnIndex);
            }
            DynamicValue result = value;
            return result;
        }

        /// <summary>
        /// Gives null when no aggregate slot is set, the row is null, or the slot lies past the
        /// row's end. Example: resultIndex 3 with a row of count 3 gives null.
        /// </summary>
        public virtual DynamicValue Aggregate(DataRow2 row)
        {
            DynamicValue result = (resultIndex < 0 || row == null || row.GetCount() <= resultIndex) ? null : row.GetAt(resultIndex);
            return result;
        }

        /// <summary>
        /// Orders an unbound value before any non-null other (-int.MaxValue) and after a null other
        /// (int.MaxValue); two nulls compare equal.
        /// </summary>
        public virtual int Compare(DynamicValue other)
        {
            int result = (value == null) ? ((other == null) ? 0 : -int.MaxValue) : ((other == null) ? int.MaxValue : value.Compare(other));
            return result;
        }

        public void SetColumnIndex(int index)
        {
            columnIndex = index;
        }

        public int GetColumnIndex()
        {
            int result = columnIndex;
            return result;
        }

        public void SetWidth(int index)
        {
            resultIndex = index;
        }

        public int GetWidth()
        {
            int result = resultIndex;
            return result;
        }

        /// <summary>
        /// With a parent the limit goes to the parent and this node's rank stays unchanged, so
        /// GetLimit here shows only a limit set while parentless.
        /// </summary>
        public void SetLimit(int newRank)
        {
            if (GetSource() != null)
            {
                GetSource().SetLimit(newRank);
            }
            else
            {
                rank = newRank;
            }
        }

        public int GetLimit()
        {
            int result = rank;
            return result;
        }

        public bool IsNull()
        {
            bool flag = value == null || value.IsNull();
            return flag;
        }

        /// <summary>
        /// An unbound node reports the ordinal of ValueKind.Null instead of failing.
        /// </summary>
        public int GetKindIndex()
        {
            int result = (value == null) ? ValueBase.ValueKind.Null.GetOrdinal() : value.GetKindIndex();
            return result;
        }

        /// <summary>
        /// -99 marks a node whose value has not been set by Prepare or GetResult.
        /// </summary>
        public int GetTypeCode()
        {
            int result = (value == null) ? -99 : value.GetTypeCode();
            return result;
        }

        public virtual void ReplaceOperand(Expression original, Expression replacement)
        {
        }

        public virtual ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> expressionList = null;
            return expressionList;
        }

        /// <summary>
        /// Constant nodes are never equivalent. Expression nodes are equivalent when their bound
        /// values compare equal. Column nodes need matching names and table aliases in any case.
        /// Other sources are matched by name only. Every case that passes these checks is finally
        /// decided by ColumnExpressionBase.AreEquivalent.
        /// </summary>
        public bool IsEquivalentTo(ColumnSource other)
        {
            if (other is BaseQueryNode)
            {
                BaseQueryNode node = (BaseQueryNode)other;
                if (IsConstant() || node.IsConstant())
                {
                    return false;
                }
                if (HasExpression() ^ node.HasExpression())
                {
                    return false;
                }
                if (HasExpression())
                {
                    // Constants have already returned false, so the null binding source only
                    // reaches the literal evaluation branch of Prepare.
                    Prepare(null);
                    node.Prepare(null);
                    return Compare(node) == 0;
                }
                // Both nodes must have a table here, since each table's alias is read directly.
                if (!(StringHelpers.AreEqualIgnoreCase(GetName2(), node.GetName2()) && StringHelpers.AreEqualIgnoreCase(GetTable().GetAlias(), node.GetTable().GetAlias())))
                {
                    return false;
                }
            }
            else if (!StringHelpers.AreEqualIgnoreCase(GetName(), other.GetName()))
            {
                return false;
            }
            bool flag = ColumnExpressionBase.AreEquivalent(this, other);
            return flag;
        }

        public string GetName()
        {
            string text = GetName2();
            return text;
        }

        public EvdeFen.Sql.SqlExpression GetValueExpr()
        {
            EvdeFen.Sql.SqlExpression sqlExpression = valueExpr;
            return sqlExpression;
        }

        public ColumnSource[] GetSourceColumns()
        {
            ColumnSource[] array = new ColumnSource[] { this };
            return array;
        }

        /// <summary>
        /// Copies the bound metadata under a caller-chosen ordinal, leaving the stored copy
        /// unchanged.
        /// </summary>
        public virtual EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal)
        {
            EvdeFen.Sql.ColumnInfo result = new EvdeFen.Sql.ColumnInfo(ordinal, columnInfo);
            return result;
        }

        /// <summary>
        /// Merges the metadata of a resolved result column into this node. A "*" node takes its
        /// real name and alias from the metadata first. The row slot becomes index. Union wildcard
        /// sources take the table names from the metadata, other nodes keep their own table and
        /// source name. Every other attribute is copied across.
        /// </summary>
        public void ApplyColumnInfo(int index, EvdeFen.Sql.ColumnInfo info)
        {
            if (StringHelpers.AreEqualIgnoreCase(GetName2(), "*"))
            {
                name = info.GetColumnName();
                alias = info.GetColumnAlias();
            }
            columnIndex = index;
            string tableName;
            string tableAliasName;
            if (this is UnionSelectBuilder.UnionWildcardSource)
            {
                tableName = info.GetTableName();
                tableAliasName = info.GetTableAlias();
            }
            else
            {
                tableName = GetTable().GetName();
                tableAliasName = GetSourceName();
            }
            columnInfo = new EvdeFen.Sql.ColumnInfo(info.GetOrdinal(), info.GetId(), info.GetCatalogName(), info.GetSchemaName(), tableName, tableAliasName, GetName(), GetAlias(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetDataTypeName(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), info.GetExtraInfo());
        }

        public virtual bool IsPseudoColumn()
        {
            bool flag = pseudoColumn;
            return flag;
        }

        protected void SetPseudoColumn(bool flag)
        {
            pseudoColumn = flag;
        }

        /// <summary>
        /// Always false for these nodes.
        /// </summary>
        public virtual bool IsDerived()
        {
            bool flag = false;
            return flag;
        }

        public int GetPosition()
        {
            int result = position;
            return result;
        }

        protected void SetPosition(int newPosition)
        {
            position = newPosition;
        }

        public SelectResolver.ColumnNodeMap.NodeGroup GetScope()
        {
            SelectResolver.ColumnNodeMap.NodeGroup nodeGroup = scope;
            return nodeGroup;
        }
    }

    /// <summary>
    /// A reference to a stored or aliased column, written out as bracket-quoted SQL.
    /// </summary>
    internal class ColumnNode : QueryNode3
    {

        /// <summary>
        /// The source name comes from the table, since no explicit one is passed. The pseudo-column
        /// flag is taken from the column's metadata when it has any.
        /// </summary>
        public ColumnNode(EvdeFen.Sql.SqlColumn SQLColumn, ColumnSource parent, EvdeFen.Sql.SqlTable table) : this(SQLColumn, SQLColumn.GetValueExpr(), SQLColumn.GetColumnName(), table, SQLColumn.GetAlias(), null, parent)
        {
            EvdeFen.Sql.SqlColumnMeta sqlColumnMeta = SQLColumn.GetMetadata();
            if (sqlColumnMeta != null)
            {
                EvdeFen.Sql.ColumnInfo at = sqlColumnMeta.GetInfo();
                if (at != null)
                {
                    SetPseudoColumn(StringHelpers.AreEqualIgnoreCase(at.GetExtraInfo("ISPSEUDOCOLUMN"), "true"));
                }
            }
        }

        /// <summary>
        /// Clone constructor. With a parent, SetLimit passes the source's limit on to that parent
        /// rather than storing it here.
        /// </summary>
        protected ColumnNode(BaseQueryNode source) : this(source.GetColumnExpr(), source.GetValueExpr(), source.GetName2(), source.GetTable(), source.GetAlias(), source.GetSourceName(), source.GetSource())
        {
            SetWidth(source.GetWidth());
            SetLimit(source.GetLimit());
            SetPseudoColumn(source.IsPseudoColumn());
        }

        protected ColumnNode(EvdeFen.Sql.SqlExpression SQLExpression, EvdeFen.Sql.SqlExpression SQLExpression2, string str, EvdeFen.Sql.SqlTable SQLTable, string str2, string str3, ColumnSource parent) : base(SQLExpression, SQLExpression2, str, SQLTable, str2, str3, parent)
        {
        }

        /// <summary>
        /// Takes over another node's position, name and table. Sources reporting no rows are
        /// skipped, so copying from a CorrelatedSubQuery, whose HasNoRows is always true, leaves
        /// this node as it was. An identical position is passed to
        /// SelectResolver.ThrowDuplicateColumn before anything is overwritten.
        /// </summary>
        public override void CopyFrom(BaseQueryNode source)
        {
            if (source.HasNoRows())
            {
                return;
            }
            if (GetPosition() == source.GetPosition())
            {
                SelectResolver.ThrowDuplicateColumn(GetName2(), GetTable());
            }
            SetPosition(source.GetPosition());
            SetName(source.GetName2());
            SetTable(source.GetTable());
            return;
        }

        protected override QueryNode3 CreateClone()
        {
            ColumnNode columnNode = new ColumnNode(this);
            return columnNode;
        }

        /// <summary>
        /// Debug form, for example "&lt;id:" + table + ":t&gt;" for column id with source name t.
        /// </summary>
        public override string ToString()
        {
            return "<" + GetName2() + ":" + GetTable() + ":" + GetSourceName() + ">";
        }

        /// <summary>
        /// A non-empty source name is quoted first, followed by ".", and then the quoted column
        /// name comes after it, giving the shape [source].[name].
        /// </summary>
        public override TextBuilder AppendSql(TextBuilder builder)
        {
            if (!StringHelpers.IsNullOrEmpty(GetSourceName()))
            {
                builder = AppendQuoted(builder, GetSourceName()).TO(".");
            }
            TextBuilder builder2 = AppendQuoted(builder, GetName2());
            return builder2;
        }

        /// <summary>
        /// The text from BracketWrapper.o is written between '[' and ']'. The same builder is
        /// returned so calls can be chained.
        /// </summary>
        public static TextBuilder AppendQuoted(TextBuilder builder, string str)
        {
            str = BracketWrapper.o(str, "[", "]");
            builder.TO("[").TO(str).TO("]");
            TextBuilder builder2 = builder;
            return builder2;
        }
    }

    /// <summary>
    /// A literal or parameter shown as a column. It uses one shared table named by the marker, has
    /// the marker as its source name, and uses the expression as both column and value expression,
    /// so HasExpression is true.
    /// </summary>
    internal class ConstantNode : ColumnNode
    {
        /// <summary>
        /// The one string serves as both the column name and the alias.
        /// </summary>
        internal ConstantNode(EvdeFen.Sql.SqlValueExpression SQLValueExpression, ColumnSource parent, string str) : this(SQLValueExpression, parent, str, str)
        {
        }

        protected ConstantNode(EvdeFen.Sql.SqlExpression SQLExpression, ColumnSource parent, string str, string str2) : base(SQLExpression, SQLExpression, str, ConstantNode.constantTable, str2, QueryNode3.ConstantMarker, parent)
        {
        }

        private ConstantNode(ConstantNode source) : base(source)
        {
        }

        protected override QueryNode3 CreateClone()
        {
            ConstantNode constantNode = new ConstantNode(this);
            return constantNode;
        }

        /// <summary>
        /// Shared by all constant nodes, so they all report the same table.
        /// </summary>
        private static readonly EvdeFen.Sql.SqlTable constantTable = new EvdeFen.Sql.SqlTable(QueryNode3.ConstantMarker);
    }

    /// <summary>
    /// A column whose value comes from running a sub-query at result time. HasExpression is always
    /// true, Prepare only keeps the parameter source, and GetResult executes through
    /// DataAccessBase4. With cacheResult false the stored result is dropped on each call, so the
    /// query runs again for every row.
    /// </summary>
    internal abstract class SubQueryNode : ConstantNode
    {
        private readonly EvdeFen.Sql.SqlSubQueryExpression subQuery;
        private readonly EvdeFen.Sql.IDataConnection connection;
        private readonly DataAccessBase4 dataAccess;
        private DynamicValue cachedValue;
        private readonly string columnName;
        private readonly bool cacheResult;
        private ParameterSource parameterSource;
        /// <summary>
        /// Lets each subclass build a clone of its own type, used by CreateClone.
        /// </summary>
        protected abstract QueryNode3 CreateSubNode(EvdeFen.Sql.SqlSubQueryExpression sqlSubQueryExpression, string str, ColumnSource parent, DataAccessBase4 access, EvdeFen.Sql.IDataConnection dataConnection);
        protected abstract bool HasRows(EvdeFen.Sql.IResultSet ResultSet);
        protected abstract DynamicValue ReadValue(EvdeFen.Sql.IResultSet ResultSet);
        /// <summary>
        /// The name also becomes the alias, and the marker table comes from ConstantNode.
        /// </summary>
        internal SubQueryNode(EvdeFen.Sql.SqlSubQueryExpression SQLSubQueryExpression, string str, ColumnSource parent, DataAccessBase4 access, EvdeFen.Sql.IDataConnection dataConnection, bool cacheable) : base(SQLSubQueryExpression, parent, str, str)
        {
            subQuery = SQLSubQueryExpression;
            dataAccess = access;
            connection = dataConnection;
            columnName = str;
            cacheResult = cacheable;
        }

        /// <summary>
        /// Renders only the sub-query expression through a fresh SqlBuilder.
        /// </summary>
        protected virtual string BuildSql(QueryPlanner planner)
        {
            string str = EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildExpr(subQuery);
            return str;
        }

        /// <summary>
        /// Adds one QueryParameter for each parameter expression of the statement, keeping its
        /// name, type and value. The base returns no value cache; CorrelatedSubQuery supplies one.
        /// </summary>
        protected virtual SqlValueCache AddParameters(EvdeFen.Sql.SqlQueryStatement sqlQueryStatement, EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
        {
            foreach (EvdeFen.Sql.SqlValueExpression sqlValueExpression in sqlQueryStatement.GetParameterList())
            {
                EvdeFen.Sql.QueryParameter queryParameter = new EvdeFen.Sql.QueryParameter(sqlValueExpression.GetParameterName(), sqlValueExpression.GetParameterDataType(), sqlValueExpression.GetParameterValue());
                queryParameterCollection.Add(queryParameter);
            }
            SqlValueCache cache = null;
            return cache;
        }

        /// <summary>
        /// Returns the cached result if present. Otherwise it gathers parameters, runs the
        /// statement and lets HasRows decide whether the result is usable. If not, it throws with
        /// the rebuilt SQL text. On success it reads and caches the value. The result set is closed
        /// in the finally block, even when reading or checking throws.
        /// </summary>
        protected DynamicValue ExecuteSubQuery(QueryPlanner planner)
        {
            if (cachedValue != null)
            {
                DynamicValue value = cachedValue;
                return value;
            }
            EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
            SqlValueCache parameterValues = CollectParameters(queryParameterCollection);
            EvdeFen.Sql.IResultSet ResultSet = null;
            try
            {
                EvdeFen.Sql.SqlQueryStatement query = subQuery.GetQuery();
                ResultSet = dataAccess.ExecuteWithProvider(query, queryParameterCollection, 0, planner, parameterValues);
                if (!CheckRows(ResultSet))
                {
                    EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                    string str = sqlBuilder.Build(query);
                    throw new Exception("Sub-query is wrong or not supported: " + str);
                }
                cachedValue = ReadResult(ResultSet);
                DynamicValue value2 = cachedValue;
                return value2;
            }
            finally
            {
                if (ResultSet != null)
                {
                    ResultSet.Close();
                }
            }

        }

        public override void ReplaceOperand(Expression original, Expression replacement)
        {
            return;
        }

        public override ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> expressionList = null;
            return expressionList;
        }

        public override bool HasExpression()
        {
            bool flag = true;
            return flag;
        }

        /// <summary>
        /// Sub-query nodes are equal only to another SubQueryNode built on the same column
        /// expression instance. Every other case, including an exception, gives -1, so they never
        /// sort after anything.
        /// </summary>
        public override int Compare(DynamicValue other)
        {
            int num;
            try
            {
                if (!(other is SubQueryNode))
                {
                    num = -1;
                }
                else if (GetColumnExpr() != ((SubQueryNode)other).GetColumnExpr())
                {
                    num = -1;
                }
                else
                {
                    num = 0;
                }
            }
            catch (Exception)
            {
                num = -1;
            }
            return num;
        }

        /// <summary>
        /// Does not call the base Prepare, so no value is bound here. A null binding source leaves
        /// any earlier parameter source in place. GetResult needs a prior call with a non-null
        /// source, since it reads the planner from that source.
        /// </summary>
        public override void Prepare(IBindingSource bindingSource)
        {
            if (bindingSource == null)
            {
                return;
            }
            parameterSource = bindingSource.Uv();
            return;
        }

        public override DynamicValue GetResult(DataRow2 row)
        {
            if (!cacheResult)
            {
                cachedValue = null;
            }
            if (cachedValue == null)
            {
                cachedValue = ExecuteSubQuery(parameterSource.GetPlanner());
            }
            DynamicValue value = cachedValue;
            return value;
        }

        /// <summary>
        /// Sub-query nodes supply no aggregate value.
        /// </summary>
        public override DynamicValue Aggregate(DataRow2 row)
        {
            DynamicValue value = null;
            return value;
        }

        /// <summary>
        /// The clone is built through CreateSubNode, so it starts with an empty result cache and no
        /// parameter source.
        /// </summary>
        protected override QueryNode3 CreateClone()
        {
            QueryNode3 node = CreateSubNode(subQuery, columnName, GetSource(), dataAccess, connection);
            return node;
        }

        /// <summary>
        /// Both name and alias are the column name given at construction. If building that fails,
        /// the node's current name and alias are used instead.
        /// </summary>
        public override EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal)
        {
            EvdeFen.Sql.ColumnInfo result;
            try
            {
                result = new EvdeFen.Sql.ColumnInfo(columnName, columnName);
            }
            catch (Exception)
            {
                result = new EvdeFen.Sql.ColumnInfo(GetName(), GetAlias());
            }
            return result;
        }

        /// <summary>
        /// This and the wrappers below route through the overridable hooks, so subclasses change
        /// behaviour only by overriding AddParameters, BuildSql, HasRows and ReadValue.
        /// </summary>
        private SqlValueCache CollectParameters(EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
        {
            SqlValueCache result;
            try
            {
                result = AddParameters(subQuery.GetQuery(), queryParameterCollection);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        public string GetSql(QueryPlanner planner)
        {
            string result;
            try
            {
                result = BuildSql(planner);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private bool CheckRows(EvdeFen.Sql.IResultSet ResultSet)
        {
            bool result;
            try
            {
                result = HasRows(ResultSet);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private DynamicValue ReadResult(EvdeFen.Sql.IResultSet ResultSet)
        {
            DynamicValue result;
            try
            {
                result = ReadValue(ResultSet);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
    }

    /// <summary>
    /// A sub-query whose outcome is true when it returns at least one row and false otherwise. Its
    /// correlated columns are evaluated against each outer row and passed along as parameter
    /// values. Caching is enabled only when there are no correlated columns, because otherwise the
    /// result depends on the row.
    /// </summary>
    internal class CorrelatedSubQuery : SubQueryNode
    {
        private readonly EvdeFen.Sql.SqlSelectStatement selectStatement;
        private readonly ExpressionList<Expression> correlatedColumns;
        private readonly EvdeFen.Sql.ColumnInfo[] columnInfos;
        private readonly ExpressionList<Expression> dummyColumns;
        /// <summary>
        /// Filled per row in GetResult, keyed by column node, and handed to the data access layer
        /// through AddParameters.
        /// </summary>
        private SqlValueCache parameterValues;

        /// <summary>
        /// Every correlated column is reparented to this node, so its limit and row-state queries
        /// go through here.
        /// </summary>
        public CorrelatedSubQuery(EvdeFen.Sql.SqlSelectStatement SQLSelectStatement, EvdeFen.Sql.SqlSubQueryExpression SQLSubQueryExpression, ExpressionList<BaseQueryNode> columns, string str, ColumnSource parent, DataAccessBase4 access, EvdeFen.Sql.IDataConnection dataConnection) : base(SQLSubQueryExpression, str, parent, access, dataConnection, columns == null || columns.GetCount() == 0)
        {
            selectStatement = SQLSelectStatement;
            correlatedColumns = new ExpressionList<Expression>();
            if (columns != null)
            {
                // Sized to the column count and filled by Prepare, one entry per correlated column
                // in list order.
                columnInfos = new EvdeFen.Sql.ColumnInfo[columns.GetCount()];
                using (ItemEnumerator<BaseQueryNode> enumerator = columns.GetCursor())
                {
                    while (enumerator.MoveNext())
                    {
                        BaseQueryNode column = enumerator.Current;
                        column.SetParent(this);
                        correlatedColumns.Add(column);
                    }
                }
            }
            // Without correlated columns, one dummy formula column is used so GetOperands still
            // returns a non-empty list.
            if (correlatedColumns.GetCount() == 0)
            {
                dummyColumns = new ExpressionList<Expression>();
                dummyColumns.Add(new FormulaColumnItem(new EvdeFen.Sql.SqlFormulaColumn("dummy", new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>()), this, new EvdeFen.Sql.SqlTable("dummy")));
            }
        }

        /// <summary>
        /// Only BaseQueryNode replacements are accepted. The first entry identical to the original
        /// is swapped, searching correlated columns first and then the dummy list, and the search
        /// stops at the first hit.
        /// </summary>
        public override void ReplaceOperand(Expression original, Expression replacement)
        {
            if (!(replacement is BaseQueryNode))
            {
                return;
            }
            int i = 0;
            while (i < correlatedColumns.GetCount())
            {
                if (original == correlatedColumns.GetAt(i))
                {
                    correlatedColumns.SetAt(i, replacement);
                    return;
                }
                else
                {
                    i += 1;
                }
            }
            if (dummyColumns != null)
            {
                for (int i2 = 0; i2 < dummyColumns.GetCount(); i2 += 1)
                {
                    if (original == dummyColumns.GetAt(i2))
                    {
                        dummyColumns.SetAt(i2, replacement);
                        break;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Returns the correlated columns when there are any, otherwise the one-item dummy list.
        /// </summary>
        public override ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> expressionList = (correlatedColumns.GetCount() <= 0) ? dummyColumns : correlatedColumns;
            return expressionList;
        }

        /// <summary>
        /// The clone gets the same column node objects, and its constructor reparents them. After
        /// cloning, those shared nodes report the clone as their source.
        /// </summary>
        protected override QueryNode3 CreateSubNode(EvdeFen.Sql.SqlSubQueryExpression SQLSubQueryExpression, string str, ColumnSource parent, DataAccessBase4 access, EvdeFen.Sql.IDataConnection dataConnection)
        {
            ExpressionList<BaseQueryNode> columns = new ExpressionList<BaseQueryNode>();
            if (correlatedColumns != null)
            {
                using (ItemEnumerator<Expression> enumerator = correlatedColumns.GetCursor())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression expression = enumerator.Current;
                        columns.Add((BaseQueryNode)expression);
                    }
                }
            }
            QueryNode3 node = new CorrelatedSubQuery(selectStatement, SQLSubQueryExpression, columns, str, parent, access, dataConnection);
            return node;
        }

        /// <summary>
        /// Always true, which makes ColumnNode.CopyFrom ignore this node as a source.
        /// </summary>
        public override bool HasNoRows()
        {
            bool flag = true;
            return flag;
        }

        /// <summary>
        /// After the base stores the parameter source, each correlated column's metadata is
        /// captured with ordinal -1. The outer columns listed by bindingSource.Uv().Uv(null) are
        /// then searched for an entry whose alias and source name pair passes StringUtil.n, and on
        /// a hit the metadata is taken again and the search stops. With correlated columns present
        /// this needs a non-null binding source.
        /// </summary>
        public override void Prepare(IBindingSource bindingSource)
        {
            base.Prepare(bindingSource);
            int num = 0;
            while (num < correlatedColumns.GetCount())
            {
                ColumnSource column = correlatedColumns.GetAt(num);
                columnInfos[num] = column.GetColumnInfo(-1);
                string uG = column.GetAlias();
                string us = column.GetSourceName();
                bool flag = true;
                using (ItemEnumerator<BaseQueryNode> enumerator = bindingSource.Uv().Uv(null).GetCursor())
                {
                    while (enumerator.MoveNext())
                    {
                        BaseQueryNode outerColumn = enumerator.Current;
                        string uG2 = outerColumn.GetAlias();
                        string us2 = outerColumn.GetSourceName();
                        if (StringUtil.n(uG, uG2) && StringUtil.n(us, us2))
                        {
                            flag = true;
                            columnInfos[num] = column.GetColumnInfo(-1);
                            break;
                        }
                    }
                }
                if (!flag)
                {
                    throw new Exception("Unknown correlated column '" + us + "." + uG + "'");
                }
                num += 1;
            }
        }

        /// <summary>
        /// For the current outer row, each correlated column's result is wrapped in a SqlValue
        /// typed from the metadata captured by Prepare and stored under that column node. The base
        /// then runs the query with this cache. Prepare must have filled the metadata array first.
        /// </summary>
        public override DynamicValue GetResult(DataRow2 row)
        {
            if (correlatedColumns != null)
            {
                if (parameterValues == null)
                {
                    parameterValues = new SqlValueCache();
                }
                int i = 0;
                while (i < correlatedColumns.GetCount())
                {
                    ColumnSource column = correlatedColumns.GetAt(i);
                    DynamicValue value = column.GetResult(row);
                    EvdeFen.Sql.ColumnInfo ColumnInfo = columnInfos[i];
                    EvdeFen.Sql.SqlValue val = new EvdeFen.Sql.SqlValue(ColumnInfo.GetDataType(), value.GetValue(), (string[])null);
                    parameterValues.Store(column, val);
                    i += 1;
                }
            }
            DynamicValue value2 = base.GetResult(row);
            return value2;
        }

        /// <summary>
        /// Keeps the base's parameter copying but returns the per-row value cache, so
        /// ExecuteWithProvider receives the outer row's values.
        /// </summary>
        protected override SqlValueCache AddParameters(EvdeFen.Sql.SqlQueryStatement sqlQueryStatement, EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
        {
            base.AddParameters(sqlQueryStatement, queryParameterCollection);
            SqlValueCache cache = parameterValues;
            return cache;
        }

        /// <summary>
        /// Any non-null result set counts as usable, so an empty result gives false instead of an
        /// error.
        /// </summary>
        protected override bool HasRows(EvdeFen.Sql.IResultSet ResultSet)
        {
            bool flag = ResultSet != null;
            return flag;
        }

        /// <summary>
        /// Only the first row is looked at. Example: a sub-query matching three rows gives True,
        /// and one matching none gives False.
        /// </summary>
        protected override DynamicValue ReadValue(EvdeFen.Sql.IResultSet ResultSet)
        {
            DynamicValue value;
            if (ResultSet.Next())
            {
                value = TruthValue.True;
            }
            else
            {
                value = TruthValue.False;
            }
            return value;
        }
    }

    /// <summary>
    /// Represents a GROUP BY list, an ORDER BY list or both, and keeps the ordering specs with
    /// their per-item sort direction. Grouping and ordering work lives in an ExpressionGroup that
    /// is created on the first ReplaceOperand call, so the methods that use it depend on that call
    /// having happened.
    /// </summary>
    internal sealed class GroupOrderNode : ColumnExpressionBase, ColumnSource, IQueryMember
    {
        /// <summary>
        /// Named "ORDER BY" when no grouping collection is given, otherwise "GROUP". Grouping
        /// counts only for a non-empty collection, and ordering specs are copied into this node's
        /// own list only when there is at least one.
        /// </summary>
        public GroupOrderNode(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> SQLCollection, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> SQLCollection2) : base((SQLCollection == null) ? "ORDER BY" : "GROUP", null)
        {
            hasGroupBy = (SQLCollection != null && SQLCollection.Size() > 0);
            if (SQLCollection2 != null && SQLCollection2.Size() > 0)
            {
                orderSpecs = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>();
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlOrderSpec> sqlCollectionEnum = SQLCollection2.GetEnumerator())
                {
                    while (sqlCollectionEnum.MoveNext())
                    {
                        EvdeFen.Sql.SqlOrderSpec sqlOrderSpec = sqlCollectionEnum.Current;
                        orderSpecs.Add(sqlOrderSpec);
                    }
                }
            }
            // IsSimple is true only when the ordering list was copied above, so the enumeration
            // never sees a null list.
            if (IsSimple())
            {
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlOrderSpec> sqlCollectionEnum2 = orderSpecs.GetEnumerator())
                {
                    while (sqlCollectionEnum2.MoveNext())
                    {
                        EvdeFen.Sql.SqlOrderSpec sqlOrderSpec2 = sqlCollectionEnum2.Current;
                        AddReference(sqlOrderSpec2);
                    }
                }
            }
            if (hasGroupBy)
            {
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlExpression> sqlCollectionEnum3 = SQLCollection.GetEnumerator())
                {
                    while (sqlCollectionEnum3.MoveNext())
                    {
                        EvdeFen.Sql.SqlExpression sqlExpression = sqlCollectionEnum3.Current;
                        AddReference(sqlExpression);
                    }
                }
            }
        }

        public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderSpecs()
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> sqlCollection = orderSpecs;
            return sqlCollection;
        }

        /// <summary>
        /// Returns the group's children, which reflect the replacements made so far.
        /// </summary>
        public override ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> expressionList = group.GetChildren();
            return expressionList;
        }

        /// <summary>
        /// No metadata of its own; it does not appear as a result column.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo()
        {
            EvdeFen.Sql.ColumnInfo columnInfo = null;
            return columnInfo;
        }

        /// <summary>
        /// Creates the group on first use and swaps the child. When the original was mapped to an
        /// ordering spec, that spec is moved to the replacement's key so later RemoveItem calls
        /// still find it.
        /// </summary>
        public override void ReplaceOperand(Expression original, Expression replacement)
        {
            if (group == null)
            {
                group = new ExpressionGroup(GetName(), this, hasGroupBy, null);
            }
            group.ReplaceChild(original, replacement);
            if (original != null && orderMap != null && orderMap.ContainsKey(original))
            {
                EvdeFen.Sql.SqlOrderSpec sqlOrderSpec = orderMap.Get(original);
                orderMap.Take((ColumnSource)original);
                orderMap.Replace(replacement, sqlOrderSpec);
            }
            return;
        }

        /// <summary>
        /// For ordering nodes, one weight per spec is set in list order: -1 for descending and 1
        /// otherwise. Example: ORDER BY a DESC, b gives weights [-1, 1]. The group then applies its
        /// weights with the binding source.
        /// </summary>
        public override void Prepare(IBindingSource bindingSource)
        {
            if (IsSimple())
            {
                int[] array = new int[orderSpecs.Size()];
                int num = 0;
                using (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlOrderSpec> sqlCollectionEnum = orderSpecs.GetEnumerator())
                {
                    while (sqlCollectionEnum.MoveNext())
                    {
                        EvdeFen.Sql.SqlOrderSpec sqlOrderSpec = sqlCollectionEnum.Current;
                        array[num++] = (sqlOrderSpec.GetOrder().Equals(EvdeFen.Sql.SortOrder.Desc) ? -1 : 1);
                    }
                }
                group.SetWeights(array);
            }
            group.ApplyWeights(bindingSource);
        }

        /// <summary>
        /// Both per-row results come from the group: Aggregate through CloneSubtree, GetResult
        /// through ResolveCopy with false.
        /// </summary>
        public override DynamicValue Aggregate(DataRow2 row)
        {
            DynamicValue value = group.CloneSubtree(row);
            return value;
        }

        public override DynamicValue GetResult(DataRow2 row)
        {
            DynamicValue value = group.ResolveCopy(row, false);
            return value;
        }

        /// <summary>
        /// True when the group reports itself fully valid.
        /// </summary>
        public override bool HasAggregate()
        {
            bool flag = group.IsFullyValid();
            return flag;
        }

        /// <summary>
        /// Counts as computed only when a non-empty GROUP BY was given.
        /// </summary>
        public override bool IsComputed()
        {
            bool flag = hasGroupBy;
            return flag;
        }

        /// <summary>
        /// True while at least one ordering spec remains; RemoveItem turns it false when the last
        /// one is removed.
        /// </summary>
        public override bool IsSimple()
        {
            bool flag = orderSpecs != null;
            return flag;
        }

        /// <summary>
        /// Has neither an alias nor a source name.
        /// </summary>
        public override string GetAlias()
        {
            string text = null;
            return text;
        }

        public override string GetSourceName()
        {
            string text = null;
            return text;
        }

        /// <summary>
        /// Width and limit are both int.MaxValue for this node.
        /// </summary>
        public override int GetWidth()
        {
            int result = 2147483647;
            return result;
        }

        public override int GetLimit()
        {
            int result = 2147483647;
            return result;
        }

        /// <summary>
        /// Moves to the front of the group the first member that is the item itself or one of its
        /// ancestors. The walk stops at the first node with no source, and that top node is never
        /// compared. Example: item → P → R, where R has no parent, checks item and P only.
        /// </summary>
        internal void ReorderItem(Expression item)
        {
            if (group == null)
            {
                return;
            }
            int i = 0;
            while (i < group.GetCount())
            {
                DynamicValue member = group.GetAt(i);
                for (ColumnSource node = item; node.GetSource() != null; node = node.GetSource())
                {
                    if (member == node)
                    {
                        DynamicValue moved = group.GetAt(i);
                        group.RemoveAt(i);
                        group.InsertAt(0, moved);
                        return;
                    }
                }
                i += 1;
            }
            return;
        }

        public override ColumnSource[] GetSourceColumns()
        {
            ColumnSource[] array = group.GetAllNodes();
            return array;
        }

        /// <summary>
        /// Acts only on ordering nodes with an order map whose key includes the item. It drops the
        /// item from the group, its spec from the list and the spec's reference. An emptied list
        /// becomes null, so IsSimple turns false and Prepare no longer sets weights.
        /// </summary>
        public void RemoveItem(Expression item)
        {
            if (!IsSimple() || orderMap == null)
            {
                return;
            }
            if (!orderMap.ContainsKey(item))
            {
                return;
            }
            EvdeFen.Sql.SqlOrderSpec sqlOrderSpec = orderMap.Get(item);
            group.Remove(item);
            orderSpecs.Remove(sqlOrderSpec);
            if (orderSpecs.Size() == 0)
            {
                orderSpecs = null;
            }
            RemoveReference(sqlOrderSpec);
            return;
        }

        /// <summary>
        /// The map links each operand node to its ordering spec and must be set before
        /// ReplaceOperand or RemoveItem can move or drop specs.
        /// </summary>
        public void SetOrderMap(TypedHashtable<ColumnSource, EvdeFen.Sql.SqlOrderSpec> map)
        {
            orderMap = map;
            return;
        }

        private ExpressionGroup group;
        private readonly bool hasGroupBy;
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderSpecs;
        private TypedHashtable<ColumnSource, EvdeFen.Sql.SqlOrderSpec> orderMap;
    }

    /// <summary>
    /// SortedDictionary with overwrite-style insertion and a key count.
    /// </summary>
    internal class SortedStore<TKey, TValue> : SortedDictionary<TKey, TValue>
    {

        public SortedStore()
        {
        }

        public SortedStore(IComparer<TKey> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Removing first lets Add succeed whether or not the key was already present, so the new
        /// value replaces any old one.
        /// </summary>
        public void Replace(TKey key, TValue ObjectValue)
        {
            base.Remove(key);
            base.Add(key, ObjectValue);
            return;
        }

        /// <summary>
        /// Uses the dictionary indexer, so a missing key throws KeyNotFoundException.
        /// </summary>
        public TValue GetByKey(TKey key)
        {
            TValue result = base[key];
            return result;
        }

        public int GetCount()
        {
            int result = base.Keys.Count;
            return result;
        }
    }

    /// <summary>
    /// Passes an optional key comparer through to SortedStore.
    /// </summary>
    internal class ComparerStore<TKey, TValue> : SortedStore<TKey, TValue>
    {
        public ComparerStore()
        {
        }

        public ComparerStore(IComparer<TKey> comparer) : base(comparer)
        {
        }
    }

    /// <summary>
    /// Maps groups to rows, ordered and matched by KeyComparer, so two groups whose structure
    /// compares equal share one entry. A null key is mapped to the shared PseudoNull key, since the
    /// sorted dictionary cannot hold null keys.
    /// </summary>
    internal class ExpressionMap : ComparerStore<ExpressionGroup, DataRow2>
    {
        private static readonly ExpressionGroup PseudoNull = new ExpressionMap.PseudoNullKey();
        public ExpressionMap() : base(new ExpressionMap.KeyComparer())
        {
        }

        /// <summary>
        /// Keeps the first row stored for a key; later rows for a structurally equal key are
        /// ignored.
        /// </summary>
        public void AddIfMissing(ExpressionGroup key, DataRow2 ObjectValue2)
        {
            if (key == null)
            {
                key = PseudoNull;
            }
            if (!ContainsKey(key))
            {
                Replace(key, ObjectValue2);
            }
            return;
        }

        /// <summary>
        /// The ContainsKey result is passed to Assertions.W before the read. A missing key would
        /// still make GetByKey throw KeyNotFoundException.
        /// </summary>
        public DataRow2 LookupValue(ExpressionGroup key)
        {
            if (key == null)
            {
                key = PseudoNull;
            }
            Assertions.W(ContainsKey(key));
            DataRow2 result = GetByKey(key);
            return result;
        }

        /// <summary>
        /// The one group used for null keys; its hash code is fixed at 0, while ordering inside the
        /// map comes from KeyComparer.
        /// </summary>
        private sealed class PseudoNullKey : ExpressionGroup
        {
            public PseudoNullKey() : base("pseudonull", null)
            {
            }

            public override int GetHashCode()
            {
                int result = 0;
                return result;
            }
        }

        public sealed class KeyComparer : IComparer<ExpressionGroup>
        {
            /// <summary>
            /// Sorts a null first before any group (-int.MaxValue). Otherwise the order comes from
            /// first.CompareStructure(second).
            /// </summary>
            public int Compare(ExpressionGroup first, ExpressionGroup second)
            {
                int result = (first == null) ? ((second == null) ? 0 : -int.MaxValue) : first.CompareStructure(second);
                return result;
            }
        }
    }

    internal sealed class CaseInsensitiveComparer : IComparer<string>
    {
        /// <summary>
        /// Case-insensitive comparison using the current culture, so "abc" and "ABC" compare as 0.
        /// </summary>
        public int Compare(string x, string y)
        {
            int result = string.Compare(x, y, true);
            return result;
        }
    }
}
