/*
 * Returns the second argument unchanged when the first is null or converter.W gives it zero
 * length; otherwise returns the first.
 */
namespace SqlFunctions
{
	internal class IsNullFunction : ValidatedFunctionBase
	{
	  public IsNullFunction() : base("ISNULL", -1, 2, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		object val;
		if (parms[0] == null || converter.W(parms[0], null).Length <= 0)
		{
		  val = parms[1];
		}
		else
		{
		  val = parms[0];
		}

		return val;
	  }
	}

}
