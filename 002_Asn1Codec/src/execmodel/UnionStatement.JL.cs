 /*
  * A union output column that reads a named column of the union's source table at a fixed target
  * position. Prepare does nothing. Exec sets isResolved only while the base evaluates the row, and
  * finally clears it even when an exception is thrown, so IsStaticValue reports false only during
  * that evaluation. OnMakeCopy builds a new column with the same position, names and table.
  */
 using EvdeFen.Sql;


 namespace execmodel
 {
  public partial class UnionStatement
  {
   internal sealed partial class UnionSourceColumn : ExpressionSourceColumn
   {
    /// <summary>
    /// The union's column at a target position, read from the source table's column.
    /// </summary>
    internal UnionSourceColumn(int position, string sourceColumn, string targetName, SqlTable sourceTable)
      : base(new SqlGeneralColumn(sourceTable, sourceColumn), null, sourceColumn, targetName)
    {
     SetSourceTable(sourceTable);
     SetTargetPosition(position);
    }

    public override void Prepare(ICompilationResult compilation)
    {
    }

    public override IValue Exec(IRow row)
    {
     IValue result;

     try {
       isResolved = true;

       result = base.Exec(row);
     } finally {
       isResolved = false;
     }

     IValue value = result;

     return value;
    }

    public override bool IsStaticValue()
    {
      bool isStatic = !this.isResolved;

      return isStatic;
    }

    protected override SourceColumn OnMakeCopy()
    {
      return new UnionSourceColumn(GetTargetPosition(), SourcColumn(), TargetName(), SourceTable()) as SourceColumn;
    }
   }
  }
 }
