/*
 * Remainder of the first argument by the second. If either is a double, both go through
 * converter.S and the result is a double; otherwise both go through converter.t as ints. The sign
 * follows the dividend, so -7 mod 3 is -1. An int divisor of 0 throws DivideByZeroException.
 */
namespace SqlFunctions
{
	internal class ModFunction : ValidatedFunctionBase
	{
	  public ModFunction() : base("MOD", 11, 2, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		if ((parms[0] == null) || (parms[1] == null))
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}

		object val;
		if ((parms[0] is double) || (parms[1] is double))
		{
		  double val1 = converter.S(parms[0], 0d);
		  double val2 = converter.S(parms[1], 0d);
		  val = (val1 % val2);
		}
		else
		{
		  int val1 = converter.t(parms[0], 0);
		  int val2 = converter.t(parms[1], 0);
		  val = (val1 % val2);
		}

		return val;
	  }
	}

}
