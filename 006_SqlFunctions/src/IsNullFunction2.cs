/*
 * Implements ISNULL over strings. It requires exactly two arguments and returns the second when
 * the first is null or empty, otherwise the first.
 */
namespace SqlFunctions
{
	internal class IsNullFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length != 2;
			if (flag)
			{
				// The error is tagged with the literal name isnull rather than the type name.
				throw ErrorMessages2.CreateException("isnull", "Two parameters are required.", new object[0]);
			}
			// An empty string counts as null here, so ("", "x") returns "x" while (" ", "x")
			// returns " ".
			flag = (args[0] == null || args[0].Length <= 0);
			string result;
			if (flag)
			{
				result = args[1];
			}
			else
			{
				result = args[0];
			}
			return result;
		}
	}
}
