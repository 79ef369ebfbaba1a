/*
 * Returns the base-10 logarithm of the argument as converter.S gives it, with 1.0 as fallback;
 * null raises an error. Math.Log10 gives NaN for negatives and negative infinity for 0.
 */
namespace SqlFunctions
{
	using Math = System.Math;

	internal class Log10Function2 : ValidatedFunctionBase
	{
	  public Log10Function2() : base("LOG10", 8, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		if ((parms[0] == null))
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}

		double pVal = converter.S(parms[0], 1.0d);
		return Math.Log10(pVal);
	  }
	}

}
