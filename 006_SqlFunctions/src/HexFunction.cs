/*
 * Renders the single argument as upper-case hexadecimal. Numbers become one base-16 value, strings
 * become the hex code of each character in turn, and null becomes "NULL"; any other type raises an
 * error.
 */
namespace SqlFunctions
{
	using System;

	internal class HexFunction : ValidatedFunctionBase
	{
	  public HexFunction() : base("HEX", 16, 1, 1)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);
		string valStr = "";

		if (parms[0] == null)
		{
		  valStr = "null";
		}
		else if (parms[0] is long || parms[0] is int || parms[0] is double)
		{
		  long val = converter.E(parms[0], 0L);
		  // The long is written in base 16, so 255 gives "ff", which is then upper-cased to "FF".
		  valStr = Convert.ToString(val, 16);
		}
		else if (parms[0] is string)
		{
		  string val = converter.W(parms[0], null);
		  for (int i = 0; i < val.Length; i++)
		  {
			// Codes are not padded, so 'A' gives "41" but a tab gives only "9".
			valStr += string.Format("{0:X}", (int)val[i]);
		  }
		}
		else
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}
		return valStr.ToUpper();
	  }
	}

}
