using System;
using System.Runtime.InteropServices;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	public partial class SIGN : DbFunction
	{
		public SIGN() : base("SIGN", 11, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			// Null raises an error instead of returning null.
			if (parameters[0] == null) {
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}

			// Converted with a default of 1, so any value that fails conversion reports a sign of
			// 1.
			double value = DbFunction.Converter.GetValueAsDouble(parameters[0], 1);

			// Check if the value is zero
			if (value == 0)
				return 0;
		
			// Check if the value is less than zero
			if (value < 0)
				return -1;
		
			// If neither zero nor less than zero, it must be greater than zero
			return 1;
		}

		/// <summary>
		/// Auto layout lets the runtime order fields. This struct is not referenced by Evaluate.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct ConditionHolder
		{
			internal SqlConditionNode Condition;
		}
	}
}
