/*
 * Returns the length of the argument's converter.W text, or 0 when Utilities.IsNullOrEmpty holds
 * for it.
 */
namespace SqlFunctions
{
	internal class LengthFunction : ValidatedFunctionBase
	{
	  public LengthFunction() : base("LEN", 11, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		string val = converter.W(parms[0], null);

		object lenVal;
		if (Utilities.IsNullOrEmpty(val))
		{
		  lenVal = 0;
		}
		else
		{
		  lenVal = val.Length;
		}

		return lenVal;
	  }
	}

}
