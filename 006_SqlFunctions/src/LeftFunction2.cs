/*
 * Returns the leading part of the first argument, of the length the second gives. Null text
 * returns null and a negative count raises an error.
 */
namespace SqlFunctions
{
	internal class LeftFunction2 : ValidatedFunctionBase
	{
	  public LeftFunction2() : base("LEFT", 16, 2, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		if (parms[0] == null)
		{
		  return null;
		}

		string val = converter.W(parms[0], null);
		int format = -1;
		format = converter.t(parms[1], 0);
		if (format < 0)
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The count value requires a positive number.", new object[0]), new object[0]);
		}
		// The end passed to StringUtil.h is capped at the text length, so a count of 5 on "abc"
		// uses 3.
		string returnValue = StringUtil.h(val, 0, System.Math.Min(val.Length, format));
		return returnValue;
	  }
	}

}
