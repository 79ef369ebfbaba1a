/*
 * Represents a column that is read from a table in the query. It is built from an SqlColumn, or by
 * copying another plug operand. FeedBy lets a path from another nesting level take over this
 * column's source column and table, and it raises an ambiguity when both paths sit at the same
 * level. AppendIdentifier writes the bracketed SQL reference for the column.
 */
using EvdeFen.Sql;
using MelmeTro;
namespace execmodel
{
    /// <summary>
    /// Represents a "storable" source column that plugs a source and feeds it to a target
    /// Plugable interface  denotes a component that can be associated with a node of a source tree.
    /// </summary>
    public partial class SourcePath : SourceColumn
    {
        /// <summary>
        /// dstTable is null here, so the recordset reference falls back to the source table alias.
        /// The pseudo-source flag is taken from the column metadata only when that metadata is an
        /// SqlColumnMeta holding a ColumnInfo.
        /// </summary>
        public SourcePath(SqlColumn feedingColumn, IOperator parentOperator, SqlTable sourceTable) : this(feedingColumn, feedingColumn.GetValueExpr(), feedingColumn.GetColumnName(), sourceTable, feedingColumn.GetAlias(), null as string, parentOperator)
        {
            object meta = feedingColumn.GetMetadata();
            if (meta as SqlColumnMeta != null)
            {
                object info = ((SqlColumnMeta)meta).GetInfo();
                if (info as ColumnInfo != null)
                    SetIsPseudoSrc(Utilities.EqualsIgnoreCase__((info as ColumnInfo).GetExtraInfo("ISPSEUDOCOLUMN"), "true"));
            }
        }
        /// <summary>
        /// After the base fields, the target position, rank and pseudo flag are copied. The rank is
        /// forwarded to the copied parent when there is one.
        /// </summary>
        protected SourcePath(IPlugOperand feedingOperand): this( feedingOperand.GetSqlPrimitive(), feedingOperand.ValueExpression(), feedingOperand.SourcColumn(), feedingOperand.SourceTable(), feedingOperand.TargetName(), feedingOperand.TargetRecordset(), feedingOperand.Parent())
        {
            SetTargetPosition(feedingOperand.GetTargetPosition());
            SetTargetRank(feedingOperand.GetTargetRank());
            SetIsPseudoSrc(feedingOperand.IsPseudoSrc());
        }

        protected SourcePath(SqlExpression sqlPrimitive, SqlExpression feedingExpression, string srcName, SqlTable srcTable, string srcAlias, string dstTableName, IOperator parentOperator) : base(sqlPrimitive, feedingExpression, srcName, srcTable, srcAlias, dstTableName, parentOperator)
        {
        }
        public override void FeedBy(IPlugOperand path)
        {
            // Criteria paths never feed this column.
            if (path.IsCriteria())
                return;
            // Two feeds at the same nesting level call SelectStatement.RaiseAmbiguousColumn with
            // this column's current name and table.
            if (NestedLevel() == path.NestedLevel())
                SelectStatement.RaiseAmbiguousColumn(SourcColumn(), SourceTable());
            // The nesting level, column and table are adopted from the feeding path.
            // SetSourceTable keeps the old recordset reference unless the new table has a usable
            // alias.
            SetNestedLevel(path.NestedLevel());
            SetSourceColumn(path.SourcColumn());
            SetSourceTable(path.SourceTable());
        }

        protected override SourceColumn OnMakeCopy()
        {
            return new SourcePath(this);
        }
        public override string ToString()
        {
            // Joins the source column, source table and recordset inside angle brackets, separated
            // by colons.
            return Asn1Codec.ColumnLookup.ConcatAll(new object[]
            {
                "<",
                SourcColumn(),
                ":",
                SourceTable(),
                ":",
                TargetRecordset(),
                ">",
            }, '\u01E0', 489);
        }
        public override Asn1Codec.TextBuilder AppendIdentifier(Asn1Codec.TextBuilder collector)
        {
            // The recordset qualifier is added only when it is non-empty. For recordset t and
            // column id this gives [t].[id], provided Escape leaves those names unchanged.
            if (!Utilities.IsNullOrEmpty__(TargetRecordset()))
            {
                collector = AppendSqlIdentifier(collector, TargetRecordset()).Append(".");
            }
            return (AppendSqlIdentifier(collector, SourcColumn()));
        }
        public static Asn1Codec.TextBuilder AppendSqlIdentifier(Asn1Codec.TextBuilder builder, string name)
        {
            // The name is escaped against the bracket characters before being wrapped in them.
            name = Asn1Codec.IdentifierEscaper.Escape(name, "[", "]");
            builder.Append("[").Append(name).Append("]");
            return builder;
        }
    }
}
