using System.Linq;

namespace kwo170n
{
	/// <summary>
	/// Returns the starting position of the specified expression in a character string (or -1 if the expression is not found). If start is specified, the search begins at the start position in expressionToSearch; otherwise, the search will begin from the first character of expressionToSearch.
	/// </summary>
	public class EkT : TemplateFunctionBase, iw
	{        private static ETi Y = new ETi();

		public string Iq()
		{
			object a19a5e8a = @"<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";

			return a19a5e8a as string;
		}

		public override string Wq (string[] args)
		{
                        bool cgr = args.Length >= 2;
                        
			if (!cgr)
				throw SqlFunctionMessages.f(StringTools.FA(this), "You must set at least two parameters.");
			
                        cgr = args.Length <= 3;

			if (!cgr)
				throw SqlFunctionMessages.f(StringTools.FA(this), "You can set at most three parameters.");
			
                        cgr = args.Length != 2;

			if (cgr == false) 			
				return (string)Y.lW(args [0], new string[] { args [1] });
			
			return (string)Y.lW(args [0], new string[] { args [1], args [2] });
		}
	}
}
