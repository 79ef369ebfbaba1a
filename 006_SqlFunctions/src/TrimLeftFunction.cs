/*
 * Returns the argument's converter.W text, with null as fallback, after Utilities.TrimLeading.
 */
namespace SqlFunctions
{
	internal class TrimLeftFunction : ValidatedFunctionBase
	{
	  public TrimLeftFunction() : base("LTRIM", 16, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		object val = Utilities.TrimLeading(converter.W(parms[0], null));
		return val;
	  }
	}

}
