namespace SqlFunctions
{
	internal class JsonCountFunction : ValidatedFunctionBase
	{
	  public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2)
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
		  // Null arguments become "", so the null check below tests the original argument.
		  arr[i] = converter.W(o, "");
		  i++;
		}

		// Missing arguments give null; a single argument is accepted, as registered.
		if (arr.Length < 1)
		{
		  return null;
		}

		if (parms[0] == null)
		{
		  return null;
		}

		ObjectList list = JsonSumFunction.BuildPathValues(arr);

		int itemCount = 0;
		foreach (object o in list)
		{
		  if (o != null)
		  {
			itemCount++;
		  }
		}

		return itemCount;
	  }
	}

}
