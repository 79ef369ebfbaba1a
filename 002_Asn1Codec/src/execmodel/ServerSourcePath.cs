/*
 * Represents a source column evaluated on the server. It reports itself as a server function and
 * writes its identifier as the column SQL a SqlBuilder builds from its formula column. Its copies
 * are of the same subclass, so they keep the server flag.
 */
namespace execmodel
{
    using EvdeFen.Sql;

    public partial class ServerSourcePath : SourcePath, IPlugOperand, IOperand, IOperator, IProjectedSqlCollection, IValue
    {
        public ServerSourcePath(SqlFormulaColumn column, IOperator parentOperator, SqlTable sourceTable) : base(column, parentOperator, sourceTable)
        {
        }

        protected ServerSourcePath(ServerSourcePath feedingOperand) : base(feedingOperand)
        {
        }

        public override Asn1Codec.TextBuilder AppendIdentifier(Asn1Codec.TextBuilder collector)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            // The cast throws InvalidCastException if the SQL primitive is not a SqlFormulaColumn.
            columns.Add((SqlFormulaColumn)GetSqlPrimitive());
            return collector.Append(builder.BuildColumns(columns));
        }

        public override bool IsServerFunc()
        {
            return true;
        }

        protected override SourceColumn OnMakeCopy()
        {
            // Copying through the protected constructor keeps the copy a ServerSourcePath, so
            // IsServerFunc stays true on it.
            return new ServerSourcePath(this) as SourceColumn;
        }

        internal sealed class PathDescriptor
        {
            internal int Ordinal;
            internal string Name;
            internal string Alias;
            internal string Schema;
            internal string Path;
        }
    }
}
