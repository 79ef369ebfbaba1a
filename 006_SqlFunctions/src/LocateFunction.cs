/*
 * Unlike INDEXOF, the second argument is the formatter's subject and the first is the search
 * argument, with an optional third passed after it. The result from converter.t (fallback -1) is
 * raised by 1, so the fallback becomes 0. Null first or second arguments raise an error.
 */
namespace SqlFunctions
{
	internal class LocateFunction : ValidatedFunctionBase
	{
	  private static IndexOfFormatter formatter = new IndexOfFormatter();

	  public LocateFunction() : base("LOCATE", 11, 2, 3)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		if (parms[0] == null || parms[1] == null)
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}
		string str1 = converter.W(parms[0], null);
		string str = converter.W(parms[1], null);
		string pos;
		if (str1 == null || str == null)
		{
		  return null;
		}
		else
		{
		  if (parms.Length == 2)
		  {
			pos = formatter.Evaluate(str, new string[]{str1});
		  }
		  else
		  {
			string strPos = converter.W(parms[2], null);
			pos = formatter.Evaluate(str, new string[]{str1, strPos});
		  }
		}

		return converter.t(pos, -1) + 1;
	  }
	}

}
