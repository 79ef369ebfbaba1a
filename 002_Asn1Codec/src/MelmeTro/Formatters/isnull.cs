/*
 * Returns the first parameter unless it is null or empty, and otherwise returns the second.
 * Exactly two parameters are required.
 */
using System;
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: isnull
 * 
 * Description: Replaces null with the specified replacement value
 *
 * -------------------------------------------------------------------
 */

public partial class isnull : function, MIRORELFormatter
{
	public String Info()
	{
		string returnString = "<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>";
		return returnString; 
	}

	public override String Format(string[] param)
	{
		// Both one and three parameters fail here, even though only the first is inspected when it
		// is non-empty.
		if (param.Length != 2)
		{
			throw MessageFactory.CreateException("isnull", "Two parameters are required.", new object[0]);
		}

		String returnValue;

		// An empty string counts as null. ("", "x") returns "x", while ("a", "x") returns "a".
		if (param[0] != null && param[0].Length > 0)
		{
			returnValue = param[0];
		}
		else
		{
			// The replacement is returned unchanged, so a null replacement yields null.
			returnValue = param[1];
		}

		return returnValue;
	}

}
}
