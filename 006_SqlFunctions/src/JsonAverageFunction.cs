/*
 * Averages the non-null values that JsonSumFunction.BuildPathValues selects from the document by
 * the optional path, and returns null when none are selected. Any exception from
 * Utilities.ParseDouble becomes a not-numeric error that names the value.
 */
namespace SqlFunctions
{
	using System;

	internal class JsonAverageFunction : ValidatedFunctionBase
	{
	  public JsonAverageFunction() : base("JSON_AVG", 8, 1, 2)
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
		double sum = 0;
		// Only non-null entries raise n1, so the values 2, null and 4 give (2 + 4) / 2 = 3.
		int n1 = 0;
		foreach (object o in list)
		{
		  if (o != null)
		  {
			n1++;
			string oVal = (string)o;
			try
			{
			  sum += Utilities.ParseDouble(oVal, 0);
			}
			catch (Exception)
			{
			  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The value {0} is not a numeric.", new object[]{oVal}), new object[0]);
			}
		  }
		}

		object val;
		if (n1 == 0)
		{
		  val = null;
		}
		else
		{
		  val = sum / n1;
		}
		return val;
	  }
	}

}
