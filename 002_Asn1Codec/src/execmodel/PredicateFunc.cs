using System;
using EvdeFen.Sql;
using MelmeTro;
using EvdeFen;
using Asn1Codec;

namespace execmodel
{
	/// <summary>
	/// This operator evaluates provided predicate-function on each call to Exec
	/// </summary>
	/// <remarks>
	///     Predicate function accumulates some kind of evaluation state across the whole result-set.
	/// 
	/// 	Such predicates should be mapped to aggregated-formula columns, whilst target column
	/// 	is exactly the same as for a correspondent row-base predicate.
	/// </remarks>
	public class PredicateFunc : BaseOperand
	{
        /// <summary>
        /// Predicate function arguments
        /// </summary>
		private TypedList<IOperand> pfuncArgs;

        /// <summary>
        /// predicate function evaluation delegate
        /// </summary>
        private FunctionEvaluator predx;

        /// <summary>
        /// holds the target column meta data
        /// </summary>
        private ColumnHolder targetColType = new ColumnHolder();

        internal sealed class ColumnHolder
        {
            internal ColumnHolder()
            {
            }


            internal EvdeFen.Sql.ColumnInfo ColumnInfo;
        }

        /// <summary>
        /// Construct the predicate function
        /// </summary>
        internal PredicateFunc(SqlFormulaColumn owner, String sourceQueryColumnName, IOperator parent, IFunction predicate)
			:base( sourceQueryColumnName, parent ) 
		{
            // Only a source column name of CAST, compared ordinally and ignoring case, gets the
            // typed evaluator; every other name uses the plain evaluator.
            predx = ByteConverter.EqualsOrdinalIgnoreCase(sourceQueryColumnName, "CAST") ? new TypedFunctionEvaluator(predicate) : new FunctionEvaluator(predicate); 
			AddSqlElement ( owner );
		}

		/// <summary>
		/// The return type comes from the evaluator, which may look at the child operands, so the
		/// children must already be in place when this runs.
		/// </summary>
		protected ColumnInfo  PrepareMetaData() 
		{
            int typeCode = predx.GetReturnType(Children());
            ColumnInfo col = new ColumnInfo(Name(), TargetName(), typeCode, SchemaInfo2.GetDefaultSize(typeCode));
		   return col;
		}

		protected override ColumnInfo  CollectTargetMetaData() 
		{
            // Before Prepare has run, this falls back to metadata holding only the name and target
            // name, with no type.
            return targetColType.ColumnInfo != null ? targetColType.ColumnInfo : new ColumnInfo(Name(), TargetName());
		}

		/// <summary>
		/// A null oldChild means append, which is how arguments are added. Otherwise only the first
		/// child that matches by reference is replaced, and if none matches nothing changes.
		/// </summary>
		public override void ReplaceChild(IOperand oldChild, IOperand newChild) 
		{
			TypedList<IOperand> myChildren = Children();

			if(oldChild == null) 
			{
				myChildren.Add(newChild);
				return;
			}
			
			for(int i = 0; i < myChildren.GetCount(); i ++) 
			{
                IValue current = myChildren.Get(i);
                if ((IOperand)current == oldChild)
                {
					myChildren.SetAt(i, newChild);
					break;
				}
			}
		}

		public override TypedList<IOperand> Children() 
		{
			// The argument list is created on first access, so Children never returns null.
			if(pfuncArgs == null) 
			{
				pfuncArgs = new TypedList<IOperand>();
			}

			return pfuncArgs;
		}

		/// <summary>
		/// The value is static only when every child is static; with no children it is static.
		/// </summary>
		public override bool IsStaticValue()
		{
			using (TypedEnumerator<IOperand> children = Children().GetTypedEnumerator())
			{
				while (children.MoveNext())
				{
	                // Every child is cast to IOperator here, so each child has to implement it.
	                if (!((IOperator)children.Current).IsStaticValue())
	                   return false;
				}
			}
		   return true;
        }

		public override void  Prepare(ICompilationResult queryCompilationResult) 
		{
			using (TypedEnumerator<IOperand> children = Children().GetTypedEnumerator())
			{
				while (children.MoveNext())
				{
					children.Current.Prepare(queryCompilationResult);
				}
			}

            // Argument metadata must be prepared first, since the target type is computed from the
            // prepared children.
            targetColType.ColumnInfo = PrepareMetaData();
		}

		public override IValue Exec(IRow source)
		{
			TypedList<object> values  = new TypedList<object>();

			using (TypedEnumerator<IOperand> children = Children().GetTypedEnumerator())
			{
				while (children.MoveNext())
				{
					// A DateTime is wrapped in FlexDate before it reaches the function; every
					// other value, null included, passes through unchanged.
					object value = children.Current.Exec(source).GetValue();
					if (value != null && value is System.DateTime)
						value = new FlexDate((DateTime)value);
					values.Add(value);
				}
			}

            // If Prepare has not run, the result carries the type code -99 in place of a real
            // type.
            return new Value(predx.Evaluate2(values.ToArrayOf(typeof(object))), targetColType.ColumnInfo == null ? -99 : targetColType.ColumnInfo.GetDataType());
		}

		/// <summary>
		/// Called at the end of query processing. Should be called only once per query.
		/// The class uses this method to complete its operation and return proper result.
		/// </summary>
		/// <param name="target">Result-row</param>
		/// <returns>Result of function execution.</returns>
		public override IValue Finalize(IRow target)
		{
			TypedList<object> values  = new TypedList<object>();

			using (TypedEnumerator<IOperand> children = Children().GetTypedEnumerator())
			{
				while (children.MoveNext())
				{
	                // A child whose Finalize gives no value still adds a null, so argument
	                // positions stay aligned with the children.
	                IValue value = ((IOperator)children.Current).Finalize(target);
	                if (value != null)
	                {
	                    object v = value.GetValue();
	                    if (v != null && v is System.DateTime)
	                        v = new FlexDate((DateTime)v);
	                    values.Add(v);
	                }
	                else
	                    values.Add(null);
				}
			}

            // Uses the same -99 type fallback as Exec.
            return new Value(predx.Evaluate2(values.ToArrayOf(typeof(object))), targetColType.ColumnInfo == null ? -99 : targetColType.ColumnInfo.GetDataType());
		}
	}
}
