/*
 * Implements FLOOR by parsing its one argument as a double, rounding toward negative infinity, and
 * returning the result converted to a 64-bit integer as text.
 */
using System;
namespace SqlFunctions
{
	internal class FloorFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException("FLOOR", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = !NumericHelper.TryParseDouble(args[0], array);
			if (flag)
			{
				NumericHelper.ThrowCastNumber("FLOOR", args[0]);
			}
			// Math.Floor rounds down rather than toward zero: 3.7 gives 3 and -2.5 gives -3. The
			// integer conversion means the text carries no decimal part.
			return string.Concat(NumericHelper.ToInt64(Math.Floor(array[0])));
		}
	}
}
