/*
 * Returns the hour of the argument as converter.D yields it, with a new DateValue as the fallback.
 */
namespace SqlFunctions
{
	internal class HourFunction : ValidatedFunctionBase
	{
	  public HourFunction() : base("HOUR", 12, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		DateValue dtVal = converter.D(parms[0], new DateValue());
		return dtVal.Hour();
	  }
	}

}
