/*
 * Tests whether the first argument parses as a date. It uses DateValue.ParseExact when a non-empty
 * format is given as the second argument, and DateValue.Parse otherwise. Success gives 1 and any
 * exception while parsing gives 0.
 */
namespace SqlFunctions
{
	using System;

	internal class IsDateFunction : ValidatedFunctionBase
	{

	  public IsDateFunction() : base("ISDATE", 11, 1, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		if (parms[0] == null)
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}

		string dVal = converter.W(parms[0], null);
		string format = "";
		if (parms.Length > 1)
		{
		  format = converter.W(parms[1], null);
		}

		object val = null;
		if (dVal == null || dVal.Length <= 0)
		{
		  // Empty text returns the string "0", not the integer 0 that the parsing path returns.
		  val = "0";
		}
		else
		{
		  int result = 0;
		  try
		  {
			if (!(format == null) && format.Length > 0)
			{
			  DateValue.ParseExact(dVal, format);
			}
			else
			{
			  DateValue.Parse(dVal);
			}
			result = 1;
		  }
		  catch (Exception)
		  {
			result = 0;
		  }

		  val = result;
		}
		return val;
	  }
	}

}
