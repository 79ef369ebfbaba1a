/*
 * Returns the natural logarithm: Math.Log(x) divided by Math.Log of e, which is about 1, so LOG(1)
 * is 0. Null raises an error, and 0 gives negative infinity.
 */
namespace SqlFunctions
{
	using Math = System.Math;

	internal class LogFunction2 : ValidatedFunctionBase
	{
	  public LogFunction2() : base("LOG", 8, 1, 1)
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

		double divisor = 2.718281828459045d; // Math.E;
		return Math.Log(pVal) / Math.Log(divisor);
	  }
	}

}
