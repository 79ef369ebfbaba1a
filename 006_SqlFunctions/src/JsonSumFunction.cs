/*
 * Sums the non-null values that BuildPathValues selects; an empty selection returns null, not 0.
 * BuildPathValues is also used by the average, count, minimum and maximum functions. It splits a
 * path with at most one bracket index into a parent path and a sibling path, reads the document
 * with JsonReader, and collects the text of each chosen element.
 */
namespace SqlFunctions
{
	using System;

	internal class JsonSumFunction : ValidatedFunctionBase
	{
	  public JsonSumFunction() : base("JSON_SUM", 8, 1, 2)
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

		ObjectList list = BuildPathValues(arr);
		object val = null;
		double sum = 0;
		foreach (object o in list)
		{
		  if (o != null)
		  {
			string oStr = (string)o;
			try
			{
			  sum += Utilities.ParseDouble(oStr, 0);
			}
			catch (Exception)
			{
			  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The value {0} is not a numeric.", new object[]{oStr}), new object[0]);
			}
			// val is set only after a value is parsed, which is what makes a selection with no
			// values return null.
			val = sum;
		  }
		}
		return val;
	  }

	  /// <summary>
	  /// Returns one entry per selected element, with null where the sibling path finds nothing. An
	  /// empty document gives an empty list, and any exception is rethrown as a function error.
	  /// </summary>
	  public static ObjectList BuildPathValues(string[] args)
	  {
		try
		{
		  string jsonObj = args[0];
		  if (Utilities.IsNullOrEmpty(jsonObj))
		  {
			return new ObjectList();
		  }

		  string xpath = "";
		  if (args.Length >= 2)
		  {
			xpath = args[1];
		  }

		  bool isResultList = false;
		  // isResultList is true for paths without a leading "/". It is passed to
		  // reader.SetOneBased and also decides whether candidate positions below count from 0
		  // (true) or from 1 (false).
		  if (!xpath.StartsWith("/"))
		  {
			isResultList = true;
		  }

		  if (xpath.StartsWith("$"))
		  {
			xpath = StringUtil.u(xpath, 1);
		  }

		  TextBuilder pathBuilder = new TextBuilder();
		  TextBuilder siblingBuilder = new TextBuilder();
		  string index = "";
		  pathBuilder.TO("/json/");

		  /// pathBuilder 안에 들어갈 문자열 생성
		  int S1 = xpath.IndexOf("[");
		  int S2 = xpath.IndexOf("]");
		  // Only the part before the first bracket becomes the array path, with dots turned into
		  // slashes, so "$.a.b[1].c" gives "/json/a/b/"; without brackets the whole path does.
		  string value = (S1 != -1 && S2 != -1 ? StringUtil.h(xpath, 0, S1) : xpath).Replace('.', '/');
		  pathBuilder.TO(value);
		  if (!value.EndsWith("/"))
		  {
			if (value.Length > 0)
			{
			  pathBuilder.TO("/");
			}
		  }
		  if (S1 != -1 && S2 != -1)
		  {
			// The text after ']' becomes the sibling path, so "[1].c" gives the sibling "/c" and
			// the index "1".
			string siblingPath = StringUtil.u(xpath, S2 + 1).Replace('.', '/');
			if (!siblingPath.StartsWith("/"))
			{
			  if (siblingPath.Length > 0)
			  {
				siblingBuilder.TO("/");
			  }
			}
			siblingBuilder.TO(siblingPath);
			index = StringUtil.h(xpath, S1 + 1, S2);
		  }

		  bool bAll = false; //그냥 배열상태로 사용자가 요구데이터가 포함되는 경우.
		  bool bRange = false; //연속된 데이터가 요구되는 경우.
		  int startIdx = -1;
		  int endIdx = -1;
		  try
		  {
			if (index.Length > 0)
			{
			  int idx = index.IndexOf("..");
			  if (idx > -1)
			  {
				// "2..4" selects positions 2 through 4. An end that parses to the fallback -1, as
				// in "2..", leaves the range open above.
				bRange = true;
				string strSIdx = StringUtil.h(index, 0, idx);
				startIdx = Utilities.ParseInt(strSIdx, -1);
				string strEIdx = StringUtil.u(index, idx + 2);
				endIdx = Utilities.ParseInt(strEIdx, -1);
			  }
			  else
			  {
				if (StringUtil.n(index, "x"))
				{
				  bAll = true;
				}
				else
				{
				  // A single number selects only that position. A fallback of -1 matches nothing,
				  // since positions start at 0 or 1.
				  startIdx = Utilities.ParseInt(index, -1);
				}
			  }
			}
			else
			{//모든 정보를 요구한다고 가정
			  bAll = true;
			}
		  }
		  catch (NamedException e)
		  {
			throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid path :{0}, {1}.", new object[]{xpath, ErrorFormatter.k(e)}), new object[0]);
		  }

		  JsonReader reader = new JsonReader(null, new object());
		  reader.SetStreaming(true);
		  reader.AppendInput(jsonObj);
		  reader.SetOneBased(isResultList);

		  ObjectList arr = new ObjectList();
		  // The node at the parent path bounds the candidate positions through GetChildCount.
		  JsonNode2 pObj = reader.SelectNode(pathBuilder.ToString());
		  if (pObj != null)
		  {
			int iSize = pObj.GetChildCount();
			for (int i = 0; i < iSize; i++)
			{
			  int sIndex = (isResultList) ? i : i + 1;
			  bool bInsert = false;
			  if (bRange)
			  {
				if (sIndex >= startIdx)
				{
				  if (sIndex <= endIdx || endIdx == -1)
				  {
					bInsert = true;
				  }
				}
			  }
			  else if (bAll)
			  {
				bInsert = true;
			  }
			  else
			  {
				if (sIndex == startIdx)
				{
				  bInsert = true;
				}
			  }

			  if (bInsert)
			  {
				string value = null;
				// Each chosen position is queried again by parent path plus "[n]" plus the sibling
				// path. A miss adds null, so the list still has one entry per chosen position.
				JsonNode2 pVal = reader.SelectNode(pathBuilder.ToString() + "[" + sIndex + "]" + siblingBuilder.ToString());
				if (pVal != null)
				{
				  value = pVal.GetText();
				}
				arr.Add(value);
			  }
			}
		  }
		  return arr;
		}
		catch (Exception ex)
		{
		  // Every failure, including the path error raised above, is rewrapped here with the text
		  // from ErrorFormatter.k(ex).
		  throw ErrorMessages.CreateError("Function", ErrorFormatter.k(ex), new object[0]);
		}
	  }
	}

}
