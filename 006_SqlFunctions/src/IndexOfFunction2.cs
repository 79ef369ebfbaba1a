/*
 * Implements INDEXOF. It checks for two or three arguments and hands the search to a shared
 * IndexOfFormatter, with the string to search as the subject and the remaining arguments as its
 * parameters.
 */
namespace SqlFunctions
{
	internal class IndexOfFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 2;
			if (!flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set at least two parameters.", new object[0]);
			}
			flag = (args.Length > 3);
			if (flag)
			{
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You can set at most three parameters.", new object[0]);
			}
			// The formatter receives one parameter for a plain search, or two when a start
			// location is given. For ("abcabc", "c", "4") it gets the subject "abcabc" and the
			// parameters ["c", "4"].
			flag = (args.Length == 2);
			string result;
			if (flag)
			{
				result = IndexOfFunction2.formatter.Evaluate(args[0], new string[]
				{
					args[1]
				});
			}
			else
			{
				result = IndexOfFunction2.formatter.Evaluate(args[0], new string[]
				{
					args[1],
					args[2]
				});
			}
			return result;
		}
		/// <summary>
		/// One static formatter serves every instance and every call.
		/// </summary>
		private static IndexOfFormatter formatter = new IndexOfFormatter();
	}
}
