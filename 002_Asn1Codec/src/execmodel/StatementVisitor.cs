 /*
  * Base for visitors that walk a statement tree with a parameter and return a result. The
  * constructor calls OnInit, so subclass field initializers have run but subclass constructor
  * bodies have not. Visit returns the default for a null element. An element with no parent is
  * cast to Statement and sent to OnVisitStatementRoot. Every other element goes to
  * OnVisitStatementElement.
  */
 using System;
 using EvdeFen.Sql;


 namespace execmodel
 {

   public abstract class StatementVisitor<R, P> : IVisitor<R, P>
   {
    public abstract R Result();

     protected abstract R OnVisitStatementElement(IElement<P> element, P statementParameter);

     protected abstract R OnVisitStatementRoot(Statement<P> statement, P statementParameter);

     protected abstract void OnInit(P p);

     protected StatementVisitor(P p)
     {
       Initialize(p);
     }
     private R VisitElement(IElement<P> element, P parameter)
     {
       try {
         return OnVisitStatementElement(element, parameter);
       } catch (Exception ex) {
         throw ex;
       }
     }
     private R VisitRoot(Statement<P> element, P parameter)
     {
       try {
         return OnVisitStatementRoot(element, parameter);
       } catch (Exception ex) {
         throw ex;
       }
     }

     public R Visit(IElement<P> element, P parameter)
     {
       if (element == null) return default(R);

       // A parentless element that is not a Statement<P> throws InvalidCastException here.
       if (element.Parent() == null) return VisitRoot((Statement<P>)element, parameter);

       return VisitElement(element, parameter);
     }

     private void Initialize(P p)
     {
       OnInit(p);
     }
   }
 }
