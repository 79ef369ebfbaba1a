/*
 * Delegates the search to the shared IndexOfFormatter. The first argument is the formatter's
 * subject and the second, plus an optional third, form its argument list. The string it returns
 * goes through converter.t with -1 as the fallback. A null first or second argument raises an
 * error.
 */
namespace SqlFunctions
{
	internal class IndexOfFunction : ValidatedFunctionBase
	{
	  public IndexOfFunction() : base("INDEXOF", 11, 2, 3)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		if (parms[0] == null || parms[1] == null)
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
		}
		string find;
		if (parms.Length == 2)
		{
		  find = formatter.Evaluate(converter.W(parms[0], null), new string[]{converter.W(parms[1], null)});
		}
		else
		{
		  find = formatter.Evaluate(converter.W(parms[0], null), new string[]{converter.W(parms[1], null), converter.W(parms[2], null)});
		}

		object val = converter.t(find, -1);
		return val;
	  }
	  /// <summary>
	  /// One formatter instance is shared by every IndexOfFunction.
	  /// </summary>
	  private static IndexOfFormatter formatter = new IndexOfFormatter();
	}
}
