 /*
  * Adapts select-statement compilation to a UNION, treating the union's two queries as one source
  * table. Column collection first checks that both sides list the same number of expressions when
  * both lists exist. It then builds a wildcard-named union column over the first table and
  * resolves each plugged operand that column expands to. Grouping, HAVING and explicit joins are
  * skipped. Implicit joins return the root table unchanged. Limit and offset are copied from the
  * union statement into the compilation result.
  */
 using System;
 using EvdeFen.Sql;


 namespace execmodel
 {
  public partial class UnionStatement : SelectStatement
  {

   internal UnionStatement(IDataConnection connection, IDataAccessExt dataAccess, SqlSelectUnionStatement sql, Statement<IDataConnection> parent) : base(connection, dataAccess, sql, parent)
   {
   }
   protected override void OnCollectColumnListSources(SqlCollection<SqlColumn> columns, Asn1Codec.TypedList<SqlTable> tables)
   {
     SqlSelectUnionStatement sqlSelectUnionStatement = (SqlSelectUnionStatement)GetSqlStatement();

     SqlCollection<SqlColumn> columns2 = sqlSelectUnionStatement.GetLeft().GetColumns();

     SqlCollection<SqlColumn> columns3 = sqlSelectUnionStatement.GetRight().GetColumns();

     // If either side has no column list, the check is skipped; 3 columns against 2 throws.
     if (columns2 != null && columns3 != null && columns2.Size() != columns3.Size()) {
       throw new Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
     }

     // The first table is used without a check, so the list must hold at least one table.
     SqlTable sqlTable = tables.Get(0);

     SqlWildcardColumn sqlExpression = new SqlWildcardColumn(sqlTable);


     // A single union column at position 0, named after the wildcard's column name and alias,
     // stands for every column of the union table.
     UnionSourceColumn sourceColumn = new UnionSourceColumn(0, sqlExpression.GetColumnName(), sqlExpression.GetAlias(), sqlTable);


     // The union column is expanded into the plugged operands that each need resolving against the
     // tables.
     Asn1Codec.TypedList<IPlugOperand> sC = ExtractSourcePluggedOperands((IOperand)sourceColumn, null, null, false, tables);


     Asn1Codec.TypedEnumerator<IPlugOperand> enumerator = sC.GetTypedEnumerator();
     try {
       while (enumerator.MoveNext()) {
         IPlugOperand op = enumerator.Current;
         ResolvePluggedOperand((IPlugOperand)op, tables);
       }
     } finally {
       // The enumerator is disposed even when resolving an operand throws.
       if (enumerator != null) {
         ((IDisposable)enumerator).Dispose();
       }
     }
   }
   protected override void OnTreatGroups(SqlStatement sql, Asn1Codec.TypedList<SqlTable> tables)
   {
   }
   protected override void OnTreatHaving(SqlStatement sql, Asn1Codec.TypedList<SqlTable> tables)
   {
   }
   protected override SqlTable OnTreatImplicitJoins(SqlStatement sql, SqlTable rootTable)
   {
     return (SqlTable)(object)rootTable;
   }
   protected override void OnTreatExplicitJoins(Asn1Codec.TypedList<SqlTable> sourceTables)
   {
   }
   protected override void OnTreatOffsetLimit(SqlStatement sql, ICompilationResult compilationResult)
   {
     SqlSelectUnionStatement sqlSelectUnionStatement = (SqlSelectUnionStatement)sql;

     compilationResult.SetLimit(sqlSelectUnionStatement.GetLimit());

     compilationResult.SetOffset(sqlSelectUnionStatement.GetOffset());
   }
  }
 }
