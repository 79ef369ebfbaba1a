/*
 * Returns the smallest value that JsonSumFunction.BuildPathValues selects, as a boxed double, or
 * null when no non-empty value exists. Null and empty values are skipped. Any exception from
 * converter.S becomes a not-numeric error that names the value.
 */
namespace SqlFunctions
{
	using System;

	internal class JsonMinFunction : ValidatedFunctionBase
	{
	  public JsonMinFunction() : base("JSON_MIN", 8, 1, 2)
	  {
	  }

	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		string[] arr = new string[parms.Length];
		int i = 0;
		while (i < parms.Length)
		{
		  object o = parms[i];
		  arr[i] = converter.W(o, null);
		  i++;
		}


		ObjectList list = JsonSumFunction.BuildPathValues(arr);
		object min = null;
		foreach (object o in list)
		{
		  string oStr = (string)o;
		  if (!Utilities.IsNullOrEmpty(oStr))
		  {
			try
			{
			  double val = converter.S(oStr, 0);
			  if (min == null)
			  {
				min = val;
			  }
			  else
			  {
				if (val < (double) min)
				{
				  min = val;
				}
			  }
			}
			catch (Exception)
			{
			  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The value {0} is not a numeric.", new object[]{oStr}), new object[0]);
			}
		  }
		}

		return min;
	  }
	}

}
