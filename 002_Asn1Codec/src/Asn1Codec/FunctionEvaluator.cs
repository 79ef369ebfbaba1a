/*
 * Wraps a SQL function so that callers can evaluate it on an argument array and ask for its return
 * type. The typed variant always evaluates through a new CastFunction. Its return type is worked
 * out from the cast's second argument instead of being taken from the function.
 */
using System;

using EvdeFen.Sql;

namespace Asn1Codec
{
   internal class FunctionEvaluator
   {
       /// <summary>
       /// syslevel function implementation
       /// </summary>
       private EvdeFen.Functions.EXPR.FunctionHolder holder;

       public FunctionEvaluator(EvdeFen.Sql.IFunction fnc)
       {
           holder.Function = fnc;
       }

        /// <summary>
        /// call the predicate function implementation
        /// </summary>
        public object Evaluate2(object[] parameters)
       {
            return holder.Function.Evaluate(parameters);
       }

       /// <summary>
       /// The base version ignores Args and returns the function's declared return data type.
       /// </summary>
       public virtual Int32 GetReturnType(TypedList<execmodel.IOperand> Args)
       {
           return holder.Function.GetReturnDataType();
       }

   }

   internal sealed partial class TypedFunctionEvaluator : FunctionEvaluator
   {
       public TypedFunctionEvaluator(EvdeFen.Sql.IFunction predicate) : base(new CastFunction())
       {
       }

       /// <summary>
       /// Get the length of varchar, returns -1 for non-varchar types. 
       /// </summary>
       private Int32 GetCastedVarcharSize(String type)
       {
           return CastFunction.GetTypeSize(type);
       }

       public override Int32 GetReturnType(TypedList<execmodel.IOperand> Args)
       {
            // Only the second argument is inspected. Args must hold at least two entries.
            Object arg = Args.Get(1);
            // The value -1 stays as the result whenever the argument is not a static plug operand
            // with an evaluatable expression.
            Int32 val = -1;
            if ((arg as execmodel.IOperator).IsStaticValue() &&
                (arg as execmodel.IOperator) is execmodel.IPlugOperand)
            {
                EvdeFen.Sql.SqlExpression e = ((execmodel.IPlugOperand)(arg as execmodel.IOperator)).ValueExpression();
                if (e.IsEvaluatable())
                {
                    val = GetCastedVarcharSize(e.Evaluate().GetValueAsString("varchar"));
                }
            }
            return val;
       }
   }
}
