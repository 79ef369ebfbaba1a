 /*
  * Compiles a statement tree into a single CompilationResult kept in a holder object. The base
  * constructor calls OnInit, which creates a fresh result and marks it not compiled. Visiting the
  * root makes the statement compile its sources into that result. Visiting any other Statement
  * element makes it collect its sources into the same result. Every visit returns that one shared
  * result.
  */
 using EvdeFen.Sql;


 namespace execmodel
 {
  public partial class StatementCompiler : StatementVisitor<ICompilationResult, IDataConnection>
  {
   /// <summary>
   /// Initialized inline because C# runs field initializers before the base constructor, and the
   /// base constructor calls OnInit, which writes into this holder.
   /// </summary>
   private CompilationHolder holder = new CompilationHolder();

    internal sealed class CompilationHolder
    {
      internal CompilationResult Result;

      internal CompilationHolder()
      {
      }
    }

   internal StatementCompiler(IDataConnection connection) : base(connection)
   {
   }

   protected override void OnInit(IDataConnection connection)
   {
     this.holder.Result = new CompilationResult();

     // SetCompiled reaches the result through Result(), so it must come after the assignment
     // above.
     SetCompiled(false);
   }

   public override ICompilationResult Result()
   {
     return this.holder.Result;
   }
   private void SetCompiled(bool compiled)
   {
     Result().SetCompiled(compiled);
   }
   protected override ICompilationResult OnVisitStatementElement(IElement<IDataConnection> element, IDataConnection connection)
   {
     // Elements that are not Statements add nothing, but the caller still gets the shared result.
     if (element is Statement<IDataConnection>) {
       ((Statement<IDataConnection>)element).CollectSources(Result());
     }

     return Result();
   }

   protected override ICompilationResult OnVisitStatementRoot(Statement<IDataConnection> statement, IDataConnection connection)
   {
     statement.CompileSources(Result());

     return Result();
   }

 }
 }
