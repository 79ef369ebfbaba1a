/*
 * Checks the argument count for INDEXOF and delegates the search itself to a shared lfind
 * formatter. The searched string goes as lfind's first argument, and the find expression plus an
 * optional start position go in the array.
 */
using System;
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: indexof
 * 
 * Description: Returns the starting position of an expression in a string
 *
 * -------------------------------------------------------------------
 */

public class indexof : function, MIRORELFormatter
{
	/// <summary>
	/// One static instance serves every indexof object and call, so lfind is never created per
	/// request.
	/// </summary>
	private static lfind searcher=new lfind();

	
	public String Info()
	{
		string returnString = "<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
		return returnString; 
	}

	public override String Format(string[] param)
	{
		// Fewer than two or more than three parameters are rejected before any search, so the
		// branch below only sees lengths 2 or 3.
		if (param.Length < 2)
		{
			throw MessageFactory.CreateException(StringUtil.FunctionName(this), "You must set at least two parameters.", new object[0]);
		}

		if (param.Length > 3)
		{
			throw MessageFactory.CreateException(StringUtil.FunctionName(this), "You can set at most three parameters.", new object[0]);
		}
		
		String returnValue;
		
		if(param.Length==2)
		{
			// With two parameters only the find expression is forwarded. lfind then applies its
			// own default start.
			returnValue = searcher.Format(param[0], new string[] { param[1] });
		}else
		{
			// The start location is forwarded as a string, exactly as given; no number check
			// happens here.
			returnValue = searcher.Format(param[0], new string[] { param[1], param[2] });
		}
		
		return returnValue;
	}

}
}
