/*
 * Lower-cases the argument's converter.W text with the current culture's ToLower; null stays null.
 */
namespace SqlFunctions
{
	internal class LowerFunction2 : ValidatedFunctionBase
	{
	  public LowerFunction2() : base("LOWER", 16, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		object val;
		if (parms[0] == null)
		{
		  val = null;
		}
		else
		{
		  val = converter.W(parms[0], "").ToLower();
		}

		return val;
	  }
	}

}
