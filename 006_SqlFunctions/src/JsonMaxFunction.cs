namespace SqlFunctions
{
	using System;

	/*
	 * * JSON_MAX(doc/$, expr)
	 *   doc데이터 중 maximum 값 추출.
	 *   JSON_MAX(x.arr, '/json/arr[*]') 'arr' 의 모든 요소중 최대값 찾기.
	 */
	internal class JsonMaxFunction : ValidatedFunctionBase
	{
	  public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2)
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
		object max = null;
		foreach (object o in list)
		{
		  // This cast assumes BuildPathValues returns only strings or nulls.
		  string oStr = (string)o;
		  // Null and empty entries are skipped, so an empty selection returns null, not zero.
		  if (!Utilities.IsNullOrEmpty(oStr))
		  {
			try
			{
			  // A value that cannot be read as a number is expected to throw here, so the catch
			  // below reports it as not numeric.
			  double val = converter.S(oStr, 0);
			  if (max == null)
			  {
				max = val;
			  }
			  else
			  {
				// The maximum is boxed as a double, so this cast is always valid.
				if (val > (double) max)
				{//지금까지 max 보다 val 값이 더 큰 경우 val 이 max 값이 됨.
				  max = val;
				}
			  }
			}
			catch (Exception)
			{
			  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The value {0} is not a numeric.", new object[]{oStr}), new object[0]);
			}
		  }
		}

		return max;
	  }
	}

}
